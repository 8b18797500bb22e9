/*
 * Password gate page. On appearing, it sends the user to PassNeed when SecureStorage has no "pass"
 * value. Otherwise a tap on the button hands the typed text to a ModalPopUp and waits for that
 * popup to send a bool on the "Hi" message. True clears the field and marks it red. False replaces
 * the main page with TabMain and closes all popups.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TALBEZO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PassCheck : ContentPage
    {
        public PassCheck()
        {
            InitializeComponent();

        }
        protected override void OnAppearing()
        {
            // Not awaited, so base.OnAppearing runs while the storage read is still pending.
            changePageAsync();
            base.OnAppearing();

        }

        private async Task changePageAsync()
        {
            // A missing key and a stored empty string both count as no password set.
            if (string.IsNullOrEmpty(await SecureStorage.GetAsync("pass")))
            {
                Application.Current.MainPage = new PassNeed();
            }
        }

        async void BtnPassCheck_Clicked(object sender, EventArgs e)
        {

            // An empty field only shakes and resets the controls, and no popup is opened.
            if (string.IsNullOrEmpty(txtPass.Text))
            {

                Animations.ShakeAnimation(this.txtPass);
                btnPassCheck.IsEnabled = true;
                espera.IsRunning = false;
            }
            else
            {
                btnPassCheck.IsEnabled = false;
                espera.IsRunning = true;
                espera.IsVisible = true;
                txtPass.PlaceholderColor = Color.LightGray;
                try
                {
                    string pass = this.txtPass.Text;
                    var modal = new ModalPopUp(1, "Checking Password...", pass);
                    await PopupNavigation.Instance.PushAsync(modal);
                    // The popup's reply arrives through MessagingCenter rather than a return
                    // value, so the outcome is handled in this callback after the click handler
                    // has already finished.
                    MessagingCenter.Subscribe<ModalPopUp, bool>(this, "Hi", async (popupSender, badPassword) =>
                    {


                        // Unsubscribing first means the handler reacts to one reply only, and the
                        // next click can subscribe again without stacking handlers.
                        MessagingCenter.Unsubscribe<ModalPopUp, bool>(this, "Hi");
                        if (badPassword)
                        {


                            DependencyService.Get<IToast>().Show("Wrong password!");
                            Animations.ShakeAnimation(txtPass);
                            txtPass.Text = string.Empty;
                            txtPass.Placeholder = "Wrong password!";
                            txtPass.PlaceholderColor = Color.Red;

                        }
                        else
                        {
                            DependencyService.Get<IToast>().Show("Good to go!");
                            Application.Current.MainPage = new TabMain();
                            await PopupNavigation.Instance.PopAllAsync(true);

                        }
                    }, null);



                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                finally
                {

                    // This runs as soon as the popup is pushed and the handler registered, not
                    // when the reply arrives.
                    espera.IsRunning = false;
                    espera.IsVisible = false;
                    btnPassCheck.IsEnabled = true;
                }





            }

        }
    }
}
