/*
 * Shows the user's saved channels, read from the local database, in a list and lets them open,
 * encrypt documents for or erase each one. Every time the page appears, getChanels builds a new
 * collection and binds it to LV1. Each row's buttons carry their channel in CommandParameter,
 * which the click handlers cast back to MyChanel. Tapping a row shows its button panel, and
 * previousStack ensures that opening a panel hides the last one opened, so one panel is normally
 * open at a time.
 */
using TALBEZO.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace TALBEZO
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CPChanelList : ContentPage
	{
        /// <summary>
        /// Replaced with a new instance on each load, so LV1.ItemsSource has to be set again
        /// afterwards to follow it.
        /// </summary>
        public ObservableCollection<MyChanel> listaChanels = new ObservableCollection<MyChanel>();

        /// <summary>
        /// Starts as a detached layout, so the first tap can hide it without a null check.
        /// </summary>
        StackLayout previousStack = new StackLayout();

		public CPChanelList ()
		{
			InitializeComponent ();


            // On platforms other than these two, AdUnitId is left unset.
            if (Device.RuntimePlatform == "Android")
            {
                adMobView.AdUnitId = AdMobView.chanelList;
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                adMobView.AdUnitId = AdMobView.admobIOS;

            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            getChanels();
            LV1.ItemsSource = listaChanels;

            
        }

        private async void BtnNewChanel_Clicked(object sender, EventArgs e)
        {
            Button botao = (Button)sender;
            // Disabled while the modal page is pushed, so repeated taps cannot open it twice.
            botao.IsEnabled = false;

            await Navigation.PushModalAsync(new Chanel.CPNewChanel());
            botao.IsEnabled = true;
        }

        void getChanels()
        {
            IsBusy = true;
            listaChanels = new ObservableCollection<MyChanel>();
            AcessoBanco bd = new AcessoBanco();


            List<MyChanel> result = bd.GetAllChanels();
            if(result.Count > 0)
            {
                foreach (MyChanel chanel in result)
                {
                    // Contains relies on MyChanel's equality, so rows the database returns twice
                    // that count as equal are added once.
                    if (!listaChanels.Contains(chanel))
                    {
                        listaChanels.Add(chanel);
                    }
                }
            }

            this.LV1.ItemsSource = listaChanels;
            IsBusy = false;
        }

        async void BtnView_Clicked(object sender, EventArgs e)
        {
            Button botao = (Button)sender;
            botao.IsEnabled = false;
            try
            {
                
                // CommandParameter is bound to the row's channel, and the cast throws if it holds
                // anything else.
                MyChanel chanel = (MyChanel)botao.CommandParameter;
                 Chanel.CPChanelWrite chanelPage = new Chanel.CPChanelWrite(chanel) { Title = chanel.Name };
                await Navigation.PushAsync(chanelPage);

            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
            }
            finally
            {
                botao.IsEnabled = true;
            }
        }

        async void BtnDocumentEcripted_Clicked(object sender, EventArgs e)
        {
            Button botao = (Button)sender;
            botao.IsEnabled = false;
            try
            {
                MyChanel chanel = (MyChanel)botao.CommandParameter;
                 Chanel.CPChanelDocCripto chanelcp = new Chanel.CPChanelDocCripto(chanel) { Title = chanel.Name };
                await Navigation.PushAsync(chanelcp);

            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            finally
            {
                botao.IsEnabled = true;
            }

        }
        async void BtnErase_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Erase Contact Key!", "Would you like to erase this contact key?", "Yes", "No"))
            {
                MyChanel chanel = (MyChanel)((Button)sender).CommandParameter;
                // Removing from the bound collection takes the row off screen at once, and the
                // database delete follows.
                listaChanels.Remove(chanel);
                AcessoBanco banco = new AcessoBanco();
                banco.DeleteChanel(chanel);


            }
        }

        async void ViewCell_Tapped(System.Object sender, System.EventArgs e)
        {

            StackLayout stack = (StackLayout)((ViewCell)sender).FindByName("stackButtons");
            Label lblChannel = (Label)((ViewCell)sender).FindByName("lblChannelCell");

            await lblChannel.RotateTo(360, 300);
            // Resetting to 0 lets the next RotateTo(360) spin again, since a label already at 360
            // would not move.
            lblChannel.Rotation = 0;

            if (stack.IsVisible)
            {
                stack.Opacity = 0;
                stack.IsVisible = false;
            }
            else
            {
                // Opening a different row first hides the panel opened before it.
                if(previousStack != stack)
                {
                    previousStack.Opacity = 0;
                    previousStack.IsVisible = false;
                    previousStack = stack;

                }

                stack.IsVisible = true;
                // Set to 0 so the fade always starts from fully transparent.
                stack.Opacity = 0;
                await stack.FadeTo(1, 500);
                // Scrolls the tapped item into view so its newly shown buttons are not cut off at
                // the edge.
                LV1.ScrollTo(((ViewCell)sender).BindingContext, ScrollToPosition.MakeVisible, true);
            }

            ((ViewCell)sender).ForceUpdateSize();
        }


    }
}
