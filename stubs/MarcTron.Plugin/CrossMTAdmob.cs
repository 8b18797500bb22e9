// Stand-in for the MarcTron.Plugin ad package (not served here): an ad service that loads no ad,
// so no interstitial is ever loaded or shown.
using System;

namespace MarcTron.Plugin
{
    public class CrossMTAdmob
    {
        public static CrossMTAdmob Current { get; } = new CrossMTAdmob();

        public event EventHandler OnInterstitialLoaded;

        public void LoadInterstitial(string adUnitId)
        {
        }

        public bool IsInterstitialLoaded() => false;

        public void ShowInterstitial()
        {
        }
    }
}
