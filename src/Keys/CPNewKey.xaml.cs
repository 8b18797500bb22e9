/*
 * Lets the user name a new key. The constructor picks ad unit ids per platform, and the button
 * handler passes the typed name to CreateNewKey. That method shows a ModalPopUp and waits for its
 * "Hi" message, which carries whether the key was created. It then shows a toast and closes the
 * page, or flags the name as taken.
 */
#region

using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace TALBEZO.Keys
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CPNewKey
    {
        public CPNewKey()
        {
            InitializeComponent();
            // On any other platform the ad unit ids stay unset.
            if (Device.RuntimePlatform == "Android")
            {
                adMobView.AdUnitId = AdMobView.keyNew1;
                adMobView2.AdUnitId = AdMobView.keyNew2;
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                adMobView.AdUnitId = AdMobView.admobIOS;
                adMobView2.AdUnitId = AdMobView.admobIOS2;
            }
        }

        private async void CreateNewKey(string keyName)
        {
            if (!string.IsNullOrEmpty(keyName))
            {
                // Disabled so a second tap cannot start a second creation; it is enabled again on
                // the duplicate-name path.
                btnNewKey.IsEnabled = false;
                var popup = new ModalPopUp(3, "Creating key...", keyName);
                await PopupNavigation.Instance.PushAsync(popup);
                MessagingCenter.Subscribe<ModalPopUp,
                    bool>(this, "Hi", async (sender, keyCreated) =>
                {
                    // Unsubscribes on the first reply, so a retry's new subscription does not run
                    // this handler twice.
                    MessagingCenter.Unsubscribe<ModalPopUp, bool>(this, "Hi");
                    if (keyCreated)
                    {
                        DependencyService.Get<IToast>().Show("Key created!");
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        DependencyService.Get<IToast>().Show("You already has a key with this name!");
                        Animations.ShakeAnimation(txtKeyName);
                        txtKeyName.Placeholder = "You already has a key with this name!";
                        btnNewKey.IsEnabled = true;
                    }
                });
            }
            else
            {
                Animations.ShakeAnimation(txtKeyName);
                txtKeyName.Placeholder = "You need to fill the key name!";
                btnNewKey.IsEnabled = true;
            }
        }

        private async void BtnNewKey_Clicked(object sender, EventArgs e)
        {
            var KeyName = txtKeyName.Text;
            // Null or empty text is handled inside CreateNewKey, which shakes the field and shows
            // a placeholder message.
            CreateNewKey(KeyName);
        }
    }
}
