/*
 * A page that takes plain text, encrypts it with the channel handed to its constructor, and lets
 * the user share or copy the result. The constructor stores the channel, shows its name, picks a
 * banner ad unit by platform, and starts loading an interstitial ad. Each text edit clears the
 * previous output and updates a byte counter against a 117-byte limit. The translate button runs
 * callTranslate, which validates the input, calls Encriptador.Criptografar and reveals the share
 * and copy buttons on success. Share and copy act only when there is output; otherwise they shake
 * the output field.
 */
using TALBEZO.Classes;
using System;
using System.Linq;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TALBEZO.Chanel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CPChanelWrite : ContentPage
    {
        /// <summary>
        /// Replaced in the constructor; callTranslate passes this channel to Criptografar.
        /// </summary>
        MyChanel chanel = new MyChanel();
        public CPChanelWrite(MyChanel chanel2)
        {
            InitializeComponent();
            
            chanel = chanel2;

            lblChanelName.Text = chanel.Name;

            // Only the Android and iOS strings set a banner unit here; on any other platform
            // AdUnitId is left unchanged by this code.
            if (Device.RuntimePlatform == "Android")
            {
                this.adMobView.AdUnitId = AdMobView.chanelWrite;
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                this.adMobView.AdUnitId = AdMobView.admobIOS;
            }

            // The load is requested first, and the subscribed handler shows the ad once the plugin
            // reports it loaded.
            MarcTron.Plugin.CrossMTAdmob.Current.LoadInterstitial(AdMobView.interstitialAndroid);
            MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
        }

        private void Current_OnInterstitialLoaded(object sender, EventArgs e)
        {
            // When the ad is ready at once, it is shown and the handler unsubscribes so later load
            // events do not show it again.
            if (MarcTron.Plugin.CrossMTAdmob.Current.IsInterstitialLoaded())
            {
                MarcTron.Plugin.CrossMTAdmob.Current.ShowInterstitial();
                MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
                return;
            }

            // Otherwise the ad is polled every 5 seconds; returning true keeps the timer running,
            // and returning false stops it after the ad is shown.
            Device.StartTimer(new TimeSpan(0, 0, 5), () =>
            {
                if (MarcTron.Plugin.CrossMTAdmob.Current.IsInterstitialLoaded())
                {
                    MarcTron.Plugin.CrossMTAdmob.Current.ShowInterstitial();
                    MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
                    return false;
                }

                return true;
            });
        }

        private async void BtnTradutor_Clicked(object sender, EventArgs e)
        {
            callTranslate();
        }

        private async void BtnShare_Clicked(object sender, EventArgs e)
        {
            ButtonShareRun();
        }

        private async void BtnCopy_Clicked(object sender, EventArgs e)
        {
            ButtonCopyRun();
        }

        private void TxtPlainText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Encoding.Unicode is UTF-16, so each character counts as two bytes; for example
            // "hello" gives 10.
            int byteCount = Encoding.Unicode.GetBytes(txtPlainText.Text).Count();

            // Any edit clears the old output, so the shown result must be regenerated from the
            // current text.
            txtEncrypetedText.Text = string.Empty;
            lblLenght.Text = string.Format("{0} of {1} bytes permitted.", byteCount, 117);

            // The opacity check keeps the fade-in from restarting on every keystroke while the
            // button is already visible.
            if (byteCount > 0 && btnClear.Opacity == 0)
            {
                btnClear.FadeTo(1, 2000);
            }
            else if (byteCount == 0)
            {
                btnClear.FadeTo(0, 1000);
            }

            // Colour bands: 0 to 60 gray, 61 to 100 olive, 101 to 116 crimson, exactly 117 dark
            // red with a shake, above 117 dark red with a warning.
            if (byteCount > 60 && byteCount <= 100)
            {
                lblLenght.TextColor = Color.FromHex("#999900");
            }
            else if (byteCount > 100 && byteCount < 117)
            {
                lblLenght.TextColor = Color.FromHex("#DC143C");
            }
            else if (byteCount == 117)
            {
                lblLenght.TextColor = Color.DarkRed;
                Animations.ShakeAnimation(txtPlainText);
                // Only index 1 (117) is used by the format, and byteCount is ignored.
                lblLenght.Text = string.Format("max of {1} achieved!", byteCount, 117);
            }
            else if (byteCount > 117)
            {
                lblLenght.TextColor = Color.DarkRed;
                Animations.ShakeAnimation(txtPlainText);
                lblLenght.Text = "Too large! Will not be encrypted.";
            }
            else
            {
                lblLenght.TextColor = Color.Gray;
            }
        }

        /// <summary>
        /// Emptying the text raises TextChanged, which sets the count to 0 and fades btnClear out;
        /// the share and copy stack is then hidden here.
        /// </summary>
        private async void BtnClear_Clicked(object sender, EventArgs e)
        {
            txtPlainText.Text = string.Empty;
            await stackButton.FadeTo(0, 200);
            stackButton.IsVisible = false;
        }

        private void callTranslate()
        {
            // The button is disabled and the busy indicator shown, and old share and copy buttons
            // are hidden before the input is checked.
            btnTradutor.IsEnabled = false;
            this.espera.IsVisible = true;
            this.espera.IsRunning = true;
            stackButton.IsVisible = false;
            stackButton.Opacity = 0;

            // Empty input restores the controls and returns without encrypting.
            if (string.IsNullOrEmpty(txtPlainText.Text))
            {
                txtPlainText.Placeholder = "You must write something to be encrypted!";
                Animations.ShakeAnimation(txtPlainText);
                btnTradutor.IsEnabled = true;
                this.espera.IsVisible = false;
                this.espera.IsRunning = false;
                stackButton.IsVisible = false;
                stackButton.FadeTo(0, 200);
                return;
            }

            Encriptador encriptador = new Encriptador();
            Encriptador.Cripto cripto = encriptador.Criptografar(txtPlainText.Text, this.chanel);

            // Output is shown only when erro is empty; on an error the output stays empty and no
            // message is shown, but the controls are restored either way.
            if (string.IsNullOrEmpty(cripto.erro))
            {
                this.txtEncrypetedText.Text = cripto.textoCripto;

                stackButton.IsVisible = true;
                stackButton.FadeTo(1, 200);

                DependencyService.Get<IToast>().Show("Ecrypted!");
            }
            btnTradutor.IsEnabled = true;
            this.espera.IsVisible = false;
            this.espera.IsRunning = false;
        }
        
        private async void ButtonShareRun()
        {
            if (!string.IsNullOrEmpty(this.txtEncrypetedText.Text))
            {
                // A fixed promotional line and two newlines go before the encrypted text.
                string text = "Encrypted text generated by TALBEZO. Download the app: https://download.example/app" + Environment.NewLine + Environment.NewLine + this.txtEncrypetedText.Text;
                await Share.RequestAsync(new ShareTextRequest
                {
                    Text = text,
                    Title = "Share Encrypted text"
                });
            }
            else
            {
                Animations.ShakeAnimation(this.txtEncrypetedText);
            }
        }
        
        private async void ButtonCopyRun()
        {
            if (!string.IsNullOrEmpty(this.txtEncrypetedText.Text))
            {
                // The clipboard gets the same combined text as the share sheet, followed by a
                // toast.
                await Clipboard.SetTextAsync("Encrypted text generated by TALBEZO. Download the app: https://download.example/app" + Environment.NewLine + Environment.NewLine + this.txtEncrypetedText.Text);
                DependencyService.Get<IToast>().Show("Copied!");
            }
            else
            {
                Animations.ShakeAnimation(this.txtEncrypetedText);
            }
        }
    }
}
