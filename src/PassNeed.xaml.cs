/*
 * Collects a new password on a page and validates it before handing it on. Empty input or input
 * under six characters is rejected with a shake animation, a red placeholder and a re-enabled
 * button. Valid text is passed to a ModalPopUp pushed through the Rg popup navigation service.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TALBEZO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PassNeed : ContentPage
    {
        public PassNeed()
        {
            InitializeComponent();
        }

        async void BtnNewPass_Clicked(object sender, EventArgs e)
        {
            // Resets the placeholder colour so a red error highlight from an earlier attempt is
            // cleared before validating again.
            txtPass.PlaceholderColor = Color.LightGray;

            btnNewPass.IsEnabled = false;//para prevenir que se haga Clicked varias Veces
            espera.IsRunning = true;
            espera.IsVisible = true;

            // Null or empty text is rejected here, before any popup is shown.
            if (string.IsNullOrEmpty(txtPass.Text))
            {
                Animations.ShakeAnimation(txtPass);
                btnNewPass.IsEnabled = true;
                espera.IsRunning = false;
                txtPass.PlaceholderColor = Color.Red;
                return;
            }

            try
            {
                // A five-character entry such as "abc12" fails this check. The text is cleared so
                // the red warning placeholder becomes visible.
                if (txtPass.Text.Length < 6)
                {
                    Animations.ShakeAnimation(txtPass);
                    txtPass.Text = string.Empty;
                    txtPass.Placeholder = "Minimun of 06 characters!";
                    txtPass.PlaceholderColor = Color.Red;
                    btnNewPass.IsEnabled = true;
                    espera.IsRunning = false;
                    return;
                }

                string Pass = txtPass.Text;

                ModalPopUp popUp = new ModalPopUp(
                             0
                        , "Saving Password..."
                        , Pass);

                // The button is not re-enabled on this path after the push; only the spinner is
                // stopped.
                await PopupNavigation.Instance.PushAsync(popUp);

                espera.IsRunning = false;
            }
            catch (Exception ex)
            {
                // Errors from validation or the popup push are only written to the console and are
                // not shown to the user.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
