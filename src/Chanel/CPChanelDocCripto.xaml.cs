/*
 * Lets the user pick a file for a channel, encrypt it through a popup, and then view or share the
 * encrypted result. The file picker fills `documento` with the file's stream, upper-cased
 * extension and the channel's `UserKeyName` as password. The encrypt tap pushes a `ModalPopUp`,
 * mode 5 for .TXT and 9 otherwise, then waits for a "Hi" message carrying the processed
 * `DocumentoEncriptar`, whose `resultFile` path the share and view buttons use. The
 * `apagarArquivo` flag links every handler to `OnDisappearing`: buttons that may cover the page
 * clear it so the result survives, and any other disappearance deletes the result file. The
 * constructor also sets the banner ad and shows one interstitial once loaded.
 */
using TALBEZO.Classes;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

using MarcTron.Plugin;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Permissions;
using Xamarin.Forms;

namespace TALBEZO.Chanel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CPChanelDocCripto : ContentPage
    {
        /// <summary>
        /// Replaced by the constructor argument; the default instance is only a placeholder until
        /// then.
        /// </summary>
        MyChanel chanel = new MyChanel();
        /// <summary>
        /// Holds the current selection and, after a successful encryption, the returned result; an
        /// empty `resultFile` means no encrypted output exists yet.
        /// </summary>
        DocumentoEncriptar documento = new DocumentoEncriptar();

        /// <summary>
        /// When true, `OnDisappearing` deletes the result file and resets the view; handlers that
        /// may open a picker, share sheet or viewer set it false first.
        /// </summary>
        private bool apagarArquivo = true;

        public CPChanelDocCripto(MyChanel chanel2)
        {
            InitializeComponent();

            // Turns on the experimental Essentials flag that the `ShareFileRequest` in
            // `BtnShare_Clicked` relies on.
            Xamarin.Essentials.ExperimentalFeatures.Enable("ShareFileRequest_Experimental");

            chanel = chanel2;
            lblChanelName.Text = chanel.Name;

            // The banner unit is chosen per platform; on any other platform the ad view keeps its
            // XAML value.
            if (Device.RuntimePlatform == Device.Android)
            {
                adMobView.AdUnitId = AdMobView.chanelDocCripto;
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                adMobView.AdUnitId = AdMobView.admobIOS;
            }

            // The interstitial is requested with the Android unit id on every platform, and the
            // handler below shows it when the load event fires.
            CrossMTAdmob.Current.LoadInterstitial(AdMobView.interstitialAndroid);
            CrossMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
        }
        /// <summary>
        /// Shows the interstitial once. If the event arrives before `IsInterstitialLoaded` is true,
        /// a timer checks every five seconds and unsubscribes after showing.
        /// </summary>
        private void Current_OnInterstitialLoaded(object sender, EventArgs e)
        {
            if (CrossMTAdmob.Current.IsInterstitialLoaded())
            {
                CrossMTAdmob.Current.ShowInterstitial();
                CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
            }
            else
            {
                // Returning true keeps the timer running, so polling continues until an ad reports
                // loaded.
                Device.StartTimer(new TimeSpan(0, 0, 5), () =>
                {
                    if (CrossMTAdmob.Current.IsInterstitialLoaded())
                    {
                        CrossMTAdmob.Current.ShowInterstitial();
                        CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
                        return false;
                    }
                    return true;

                });
            }
        }

        /// <summary>
        /// Clears the previous selection and result before opening the picker, so a cancelled pick
        /// leaves nothing selected.
        /// </summary>
        private async void BtnfileSelect_Clicked(object sender, EventArgs e)
        {
            apagarArquivo = false;

            await stackResult.FadeTo(0, 200);
            stackResult.IsVisible = false;
            await lblError.FadeTo(0, 200);
            lblError.IsVisible = false;

            // Disposes the old selection's stream before the document is replaced, so it is not
            // left open.
            documento.DocStream?.Dispose();
            documento = new DocumentoEncriptar();
            txtFilePath.Text = String.Empty;

            // Disabled while the picker is open to prevent a second pick; every exit path below
            // re-enables it.
            btnfileSelect.IsEnabled = false;
            try
            {

                FileData fileData = await CrossFilePicker.Current.PickFile();
                if (fileData == null)
                {
                    btnfileSelect.IsEnabled = true; // user canceled file picking
                    return;
                }

                // A pick with no FilePath leaves the document empty and the button enabled.
                if (!string.IsNullOrEmpty(fileData.FilePath))
                {
                    txtFilePath.Text = fileData.FileName;
                    documento = new DocumentoEncriptar();

                    // The channel's `UserKeyName` becomes the AES password for this document.
                    documento.AESPassword = chanel.UserKeyName;
                    documento.Channel = chanel;
                    documento.Arquivo = fileData;
                    documento.DocStream = fileData.GetStream();
                    // Upper-cased extension, e.g. "notes.txt" gives ".TXT".
                    documento.extension = System.IO.Path.GetExtension(fileData.FilePath).ToUpper();
                    // An empty result marks the document as not yet encrypted, which is what
                    // `BtnTradutor_Clicked` checks.
                    documento.resultFile = String.Empty;

                    btnfileSelect.IsEnabled = true;

                }
                else
                {
                    btnfileSelect.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception choosing file: " + ex.ToString());
                btnfileSelect.IsEnabled = true;
            }
        }

        /// <summary>
        /// Starts encryption of the picked file through a modal popup and shows the result or error
        /// panel when the popup answers.
        /// </summary>
        private async void BtnTradutor_Clicked(object sender, EventArgs e)
        {
            apagarArquivo = false;
            // `Arquivo` is null when nothing was picked or the last pick had no file path.
            if (documento.Arquivo != null)
            {
                if (String.IsNullOrEmpty(txtFilePath.Text))
                {
                    DependencyService.Get<IToast>().Show("Select a correct file!");

                    if (String.IsNullOrEmpty(txtFilePath.Text))
                        Animations.ShakeAnimation(txtFilePath);

                    return;
                }

                // An existing result blocks a second encryption of the same selection; picking a
                // file again resets resultFile. Nothing covers the page, so the flag is re-armed.
                if (!String.IsNullOrEmpty(documento.resultFile))
                {
                    apagarArquivo = true;
                    return;
                }

                await stackResult.FadeTo(0, 200);
                stackResult.IsVisible = false;
                await lblError.FadeTo(0, 200);
                lblError.IsVisible = false;

                // The upper-cased comparison means "a.Txt" also takes the text mode (5); every
                // other extension uses mode 9.
                if (System.IO.Path.GetExtension(documento.Arquivo.FilePath).ToUpper() == ".TXT")
                {
                    var modal = new ModalPopUp(5, "Encrypting file...", documento);
                    await PopupNavigation.Instance.PushAsync(modal, true);

                    // The handler removes itself, so each encrypt tap handles one answer.
                    MessagingCenter.Subscribe<ModalPopUp, DocumentoEncriptar>(this, "Hi", async (sender2, documentoVolta) =>
                    {
                        MessagingCenter.Unsubscribe<ModalPopUp, DocumentoEncriptar>(this, "Hi");
                        // The popup lies over the page without hiding it, so the flag is re-armed here.
                        apagarArquivo = true;
                        if (!documentoVolta.Erro)
                        {
                            // Adopting the returned object makes its `resultFile` the path that
                            // share, view and deletion use.
                            documento = documentoVolta;

                            stackResult.IsVisible = true;
                            await stackResult.FadeTo(1, 200);
                        }
                        else
                        {
                            lblError.IsVisible = true;
                            await lblError.FadeTo(1, 200);
                            // A failed text encryption discards the selection, so the user must
                            // pick again.
                            documento = new DocumentoEncriptar();
                            txtFilePath.Text = String.Empty;
                        }
                    });
                }
                else
                {
                    var modal = new ModalPopUp(9, "Encrypting file...", documento);
                    await PopupNavigation.Instance.PushAsync(modal, true);

                    MessagingCenter.Subscribe<ModalPopUp, DocumentoEncriptar>(this, "Hi", async (sender2, documentoVolta) =>
                    {
                        MessagingCenter.Unsubscribe<ModalPopUp, DocumentoEncriptar>(this, "Hi");
                        // The popup lies over the page without hiding it, so the flag is re-armed here.
                        apagarArquivo = true;

                        if (!documentoVolta.Erro)
                        {
                            documento = documentoVolta;

                            stackResult.IsVisible = true;
                            await stackResult.FadeTo(1, 200);
                        }
                        else
                        {
                            // Unlike the text branch, a failure here keeps `documento` and the
                            // shown file name.
                            lblError.IsVisible = true;
                            await lblError.FadeTo(1, 200);
                        }

                    });
                }

            }
            else
            {
                DependencyService.Get<IToast>().Show("Select a file!");

                if (String.IsNullOrEmpty(txtFilePath.Text))
                    Animations.ShakeAnimation(txtFilePath);

                return;
            }
        }

        /// <summary>
        /// Shares the result only when a path is set and the file still exists; any exception is
        /// shown as a generic toast.
        /// </summary>
        private async void BtnShare_Clicked(object sender, EventArgs e)
        {
            apagarArquivo = false;
            try
            {
                if (!String.IsNullOrEmpty(documento.resultFile))
                {
                    if (File.Exists(documento.resultFile))
                    {
                        DependencyService.Get<IToast>().Show("Sharing your encrypted file!");
                        await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
                        {
                            Title = "Share Encrypted File",
                            File = new ShareFile(documento.resultFile)
                        });

                    }
                    else
                    {
                        DependencyService.Get<IToast>().Show("File error, try again!");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                DependencyService.Get<IToast>().Show("File error, try again!");
            }
        }

        /// <summary>
        /// Opens the result through the platform `ISave` service; nothing happens before encryption
        /// has produced a path.
        /// </summary>
        private void BtnFileView_Clicked(object sender, EventArgs e)
        {
            apagarArquivo = false;
            if (!String.IsNullOrEmpty(documento.resultFile))
                DependencyService.Get<ISave>().View(documento.resultFile);
        }

        /// <summary>
        /// When the flag is false, the disappearance came from a button's picker, share sheet or
        /// viewer, so the result is kept and only the flag is re-armed.
        /// </summary>
        protected override void OnDisappearing()
        {

            if (apagarArquivo && !String.IsNullOrEmpty(documento.resultFile))
            {
                if (File.Exists(documento.resultFile))
                {
                    File.Delete(documento.resultFile);
                }

                txtFilePath.Text = String.Empty;
                stackResult.Opacity = 0;
                stackResult.IsVisible = false;
                lblError.Opacity = 0;
                lblError.IsVisible = false;
            }

            // Re-armed on every disappearance, so the next departure not preceded by a button tap
            // deletes the result.
            apagarArquivo = true;

            base.OnDisappearing();
        }
    }
}
