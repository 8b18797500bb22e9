/*
 * Runs a password-change form: checks the current and new password fields, then passes both to a
 * ModalPopUp that does the check, and waits for its answer through MessagingCenter. Every field
 * that fails is shaken and given a red placeholder before any popup opens. If the change succeeds,
 * the page closes itself. If the current password is wrong, that field is cleared and flagged.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;

namespace TALBEZO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PassChange : ContentPage
    {
        #region CONSTRUCTORS

        public PassChange()
        {
            InitializeComponent();
        }

        #endregion CONSTRUCTORS

        #region CONTROLS EVENTS

        private async void BtnPassNew_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled until validation fails or the popup has been pushed, so
            // repeated taps cannot start overlapping attempts.
            btnPassNew.IsEnabled = false;

            espera.IsRunning = true;
            espera.IsVisible = true;

            // Resetting the placeholder colours clears the red marks left by a previous failed
            // attempt before the fields are checked again.
            txtPass.PlaceholderColor = Color.LightGray;
            txtPassNew.PlaceholderColor = Color.LightGray;

            // Validation records failures in a flag instead of returning at once, so both fields
            // can be flagged in a single tap.
            bool goodData = true;

            if (string.IsNullOrEmpty(txtPass.Text))
            {
                Animations.ShakeAnimation(txtPass);
                txtPass.PlaceholderColor = Color.Red;
                goodData = false;
            }

            if (string.IsNullOrEmpty(txtPassNew.Text))
            {
                Animations.ShakeAnimation(txtPassNew);
                txtPassNew.PlaceholderColor = Color.Red;
                goodData = false;
            }
            else
            {
                // For example, "abc12" has length 5 and is rejected. A null or empty value never
                // reaches this branch.
                if (txtPassNew.Text.Length < 6)
                {
                    Animations.ShakeAnimation(txtPassNew);
                    // Clearing the text is what makes the warning placeholder visible.
                    txtPassNew.Text = string.Empty;
                    txtPassNew.Placeholder = "Must be 06 at least characters!";
                    txtPassNew.PlaceholderColor = Color.Red;
                    goodData = false;
                }
            }

            if (!goodData)
            {
                // This return comes before the try block, so the finally never runs here and the
                // button must be re-enabled by hand.
                btnPassNew.IsEnabled = true;

                espera.IsRunning = false;

                return;
            }

            try
            {
                var oldPass = txtPass.Text;
                var newPass = txtPassNew.Text;
                var modal = new ModalPopUp(2,
                                           "Checking Password...",
                                           oldPass,
                                           newPass,
                                           true);
                await PopupNavigation.Instance.PushAsync(modal);

                // The popup reports its outcome by sending "Hi" with a bool that is true when the
                // current password was wrong; unsubscribing first keeps a later tap from handling
                // the same message twice. The handler closes the popup once the answer is in.
                MessagingCenter.Subscribe<ModalPopUp, bool>(this, "Hi", async (sender2, badPassword) =>
                {
                    MessagingCenter.Unsubscribe<ModalPopUp, bool>(this, "Hi");
                    await PopupNavigation.Instance.PopAllAsync();

                    if (!badPassword)
                    {
                        DependencyService.Get<IToast>().Show("Password changed!");

                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        DependencyService.Get<IToast>().Show("Wrong Existing Password!");

                        Animations.ShakeAnimation(txtPass);
                        txtPass.Text = string.Empty;
                        txtPass.Placeholder = "Wrong password!";
                        txtPass.PlaceholderColor = Color.Red;
                    }
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // This runs as soon as the popup is pushed and the handler is subscribed, not when
                // the popup's answer arrives.
                btnPassNew.IsEnabled = true;

                espera.IsRunning = false;
            }
        }

        private void TxtPass_Completed(object sender, EventArgs e)
        {
            // Pressing Enter in the current-password field moves focus on to the new-password
            // field.
            txtPassNew.Focus();
        }

        #endregion CONTROLS EVENTS
    }
}
