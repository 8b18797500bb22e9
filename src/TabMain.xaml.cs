/*
 * Builds the main tabbed shell. It has two tabs, each wrapped in its own NavigationPage, which
 * places the bars at the bottom on Android and greets the user with a platform toast. Its click
 * handlers open the help page or the store listing in the browser, or show the password-change
 * page modally.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using TextAlignment = Xamarin.Forms.TextAlignment;

namespace TALBEZO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabMain : Xamarin.Forms.TabbedPage
    {
        public TabMain()
        {
            InitializeComponent();

            // Each tab is wrapped in a NavigationPage so the pages inside it can push further
            // pages with their own navigation bar.
            Children.Add(
                    new NavigationPage(new CPKeyList())
                    {
                        Title = "Decrypt",
                        IconImageSource = "key.png"
                    }
                );

            Children.Add(
                    new NavigationPage(new CPChanelList())
                    {
                        Title = "Encrypt",
                        IconImageSource = "eye.png"
                    }
                );

            // Only affects Android; other platforms ignore this platform-specific call.
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            // Resolves IToast through DependencyService, so each platform project must register an
            // implementation or this constructor call fails at runtime.
            DependencyService.Get<IToast>().Show("Developers also need to eat ... check the ads, please!");
        }


        async void Help_Clicked(object sender, EventArgs e)
        {
            await Xamarin.Essentials.Browser.OpenAsync("http://www.helpdesk.example/talbezo/");
        }

        async void Settings_Clicked(object sender, EventArgs e)
        {
            // Pushed modally, so the password-change page covers the tabs until it dismisses
            // itself.
            await Navigation.PushModalAsync(new PassChange());
        }

        async void Star_Clicked(object sender, EventArgs e)
        {
            DependencyService.Get<IToast>().Show("Please, helps us improve by rating the app.");
            await Xamarin.Essentials.Browser.OpenAsync("https://play.google.com/store/apps/details?id=com.example.TALBEZO");
        }
    }
}
