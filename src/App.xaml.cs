using Xamarin.Forms;

namespace TALBEZO
{
    public partial class App : Application
    {
        public App()
        {
            // Must run before the first page so the XAML resources exist when PassCheck loads.
            InitializeComponent();

     

            // The app always opens on the password check page.
            MainPage = new PassCheck();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
