/*
 * Lets the user pick a .txt file, passes it with the chosen key to a popup that decrypts it, and
 * then offers viewing or sharing the decrypted output file. The page holds one current
 * DocumentoEncriptar with the picked file, its open stream and the result path. Picking a new file
 * deletes the old result and replaces that object, and the popup's MessagingCenter reply replaces
 * it again with the returned document. The apagarArquivo flag, cleared by button handlers and
 * checked in OnDisappearing, decides whether leaving the page deletes the result. Banner and
 * interstitial ads are set up when the page is built.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MarcTron.Plugin;
using TALBEZO.Classes;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;

using Xamarin.Essentials;


namespace TALBEZO.Keys {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CPKeyDocRead : ContentPage {
        /// <summary>
        /// Replaced by the constructor argument; documents built on a pick get this key.
        /// </summary>
        KeysEcryptedSM key = new KeysEcryptedSM();
        /// <summary>
        /// Starts as an empty document so handlers can read resultFile before any pick; it is
        /// replaced on each pick, on a successful popup reply and on a failed one.
        /// </summary>
        DocumentoEncriptar documento = new DocumentoEncriptar();
        /// <summary>
        /// Starts true, so a disappearance before any button press goes through the delete path in
        /// OnDisappearing.
        /// </summary>
        bool apagarArquivo = true;


        public CPKeyDocRead (KeysEcryptedSM key2) {
            InitializeComponent ();
            key = key2;

            lblKeyName.Text = key.Name;

            // The banner unit is chosen per platform; on any other platform the ad view keeps
            // whatever unit it already has.
            if (Device.RuntimePlatform == Device.Android) {
                // Anúncio
                adMobView.AdUnitId = AdMobView.keyDocRead;
            } else if (Device.RuntimePlatform == Device.iOS) {
                // Anúncio
                adMobView.AdUnitId = AdMobView.admobIOS;
            }

            // The handler is attached after the load request; it detaches itself once the ad has
            // been shown.
            CrossMTAdmob.Current.LoadInterstitial (AdMobView.interstitialAndroid);
            CrossMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
        }

        /// <summary>
        /// Shows the interstitial when the load event fires. If the ad does not yet report as
        /// loaded, it polls every five seconds until it does.
        /// </summary>
        private void Current_OnInterstitialLoaded (object sender, EventArgs e) {
            if (CrossMTAdmob.Current.IsInterstitialLoaded ()) {
                CrossMTAdmob.Current.ShowInterstitial ();
                CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
            } else {
                // Returning true keeps the timer running; false stops it once the ad has been
                // shown and the handler detached.
                Device.StartTimer (new TimeSpan (0, 0, 5), () => {
                    if (CrossMTAdmob.Current.IsInterstitialLoaded ()) {
                        CrossMTAdmob.Current.ShowInterstitial ();
                        CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
                        return false;
                    }
                    return true;
                });
            }
        }

        /// <summary>
        /// Clears the previous result and the UI before the picker opens, so even a cancelled pick
        /// leaves no old output on screen or on disk.
        /// </summary>
        async void BtnfileSelect_Clicked (object sender, EventArgs e) {
            // The picker covers the page, so the next disappearance must not count as leaving.
            apagarArquivo = false;
            await stackResult.FadeTo (0, 200);
            stackResult.IsVisible = false;
            await lblError.FadeTo (0, 200);
            lblError.IsVisible = false;
            // Disabled while the picker is open to block a second press; each exit path below
            // turns it back on.
            btnfileSelect.IsEnabled = false;
            txtFilePath.Text = string.Empty;


            if (!string.IsNullOrEmpty (documento.resultFile)) {
                if (File.Exists (documento.resultFile)) {
                    File.Delete (documento.resultFile);
                    documento.resultFile = string.Empty;
                }
            }
            // The old stream is released before the document is replaced; the null-conditional
            // covers the case where nothing was picked yet.
            documento.DocStream?.Dispose ();
            documento = new DocumentoEncriptar ();



            try {
                var file = await CrossFilePicker.Current.PickFile ();

                // A null result means the picker was cancelled. An empty FilePath is also ignored,
                // leaving the previous state cleared and the button enabled.
                if (file == null) {
                    btnfileSelect.IsEnabled = true;
                    return;
                } else {
                    if (!string.IsNullOrEmpty (file.FilePath)) {
                        // The extension is upper-cased before comparing, so "notes.Txt" gives
                        // ".TXT" and is accepted while "notes.pdf" is rejected.
                        if (Path.GetExtension (file.FilePath).ToUpper () == ".TXT") {
                            txtFilePath.Text = file.FileName;

                            documento = new DocumentoEncriptar ();
                            documento.key = key;
                            documento.Arquivo = file;
                            // This stream stays open inside the document until the next pick
                            // disposes it.
                            documento.DocStream = file.GetStream ();
                            documento.extension = Path.GetExtension (file.FilePath).ToUpper ();
                            documento.resultFile = string.Empty;

                            btnfileSelect.IsEnabled = true;
                        } else {
                            txtFilePath.Text = string.Empty;
                            txtFilePath.Placeholder = "Wrong file format! .txt only";
                            btnfileSelect.IsEnabled = true;
                        }
                    } else {
                        btnfileSelect.IsEnabled = true;
                    }
                }
            } catch (Exception ex) {
                // Picker failures are only logged; the page stays usable with the button
                // re-enabled.
                Console.WriteLine ("Exception choosing file: " + ex.ToString ());
                btnfileSelect.IsEnabled = true;
            }

        }

        /// <summary>
        /// Checks that a file was picked, then opens the popup with the document and waits for its
        /// "Hi" reply to show either the result area or the error label.
        /// </summary>
        async void BtnTradutor_Clicked (object sender, EventArgs e) {
            apagarArquivo = false;
            if (documento != null) {
                #region Verifica se marcou o arquivo para a leitura
                // The file name box serves as the marker of a valid pick, because it is filled
                // only when a .txt file is accepted and emptied on every reset or error.
                if (string.IsNullOrEmpty (txtFilePath.Text)) {
                    DependencyService.Get<IToast> ().Show ("Select a file!");

                    if (string.IsNullOrEmpty (txtFilePath.Text)) {
                        Animations.ShakeAnimation (txtFilePath);
                    }
                    return;
                }
                #endregion

                // A result already exists for this document, so decrypting again is ignored until
                // a new file is picked; nothing covers the page, so leaving it deletes the result.
                if (!string.IsNullOrEmpty (documento.resultFile)) {
                    apagarArquivo = true;
                    return;
                }

                await stackResult.FadeTo (0, 200);
                stackResult.IsVisible = false;
                await lblError.FadeTo (0, 200);
                lblError.IsVisible = false;


                // Checks the extension of the stored file again, since the text box only shows the
                // file name.
                if (Path.GetExtension (documento.Arquivo.FilePath).ToUpper () == ".TXT") {
                    ModalPopUp modal = new ModalPopUp (7, "Decrypting file...", documento);
                    await PopupNavigation.Instance.PushAsync (modal);

                    // The popup reports back through the "Hi" message; the handler removes itself so
                    // each press handles one answer.
                    MessagingCenter.Subscribe<ModalPopUp, DocumentoEncriptar>
                    (this, "Hi", async (sender2, documentoVolta) => {
                        MessagingCenter.Unsubscribe<ModalPopUp, DocumentoEncriptar> (this, "Hi");
                        // The popup lies over the page without hiding it, so the flag is re-armed here.
                        apagarArquivo = true;
                        // On success the returned document, with its resultFile path, becomes the
                        // current one. On error the document is reset and the name box emptied, so
                        // a new pick is needed before the next try.
                        if (!documentoVolta.Erro) {
                            documento = documentoVolta;
                            stackResult.IsVisible = true;
                            await stackResult.FadeTo (1, 200);
                            DependencyService.Get<IToast> ().Show ($"OK! {documento.resultFile}");
                        } else {
                            lblError.IsVisible = true;
                            await lblError.FadeTo (1, 200);
                            documento = new DocumentoEncriptar ();
                            txtFilePath.Text = string.Empty;
                        }
                    });

                } else {
                    txtFilePath.Text = string.Empty;
                    txtFilePath.Placeholder = "Wrong file format! .txt only";
                    DependencyService.Get<IToast> ().Show ("Only TXT files are allowed!");

                    if (string.IsNullOrEmpty (txtFilePath.Text)) {
                        Animations.ShakeAnimation (txtFilePath);
                    }
                }
            } else {
                DependencyService.Get<IToast> ().Show ("Select a correct file!");

                if (string.IsNullOrEmpty (txtFilePath.Text)) {
                    Animations.ShakeAnimation (txtFilePath);
                }
            }
        }

        /// <summary>
        /// Opens the viewer only when a result path exists; the flag is cleared because the viewer
        /// covers the page.
        /// </summary>
        void BtnFileView_Clicked (object sender, EventArgs e) {
            if (!string.IsNullOrEmpty (documento.resultFile)) {
                apagarArquivo = false;
                DependencyService.Get<ISave> ().View (documento.resultFile);
            }
        }

        /// <summary>
        /// Shares only if the result file is still on disk; otherwise it shows an error toast and
        /// keeps the current state.
        /// </summary>
        async void BtnShare_Clicked (object sender, EventArgs e) {
            apagarArquivo = false;
            if (!string.IsNullOrEmpty (documento.resultFile)) {
                if (File.Exists (documento.resultFile)) {
                    apagarArquivo = false;
                    DependencyService.Get<IToast> ().Show ("Sharing your file!");

                    // Enable experimental features
                    ExperimentalFeatures.Enable ("ShareFileRequest_Experimental");

                    // Share a file
                    await Share.RequestAsync (new ShareFileRequest {
                        Title = "Share Encrypted File",
                        File = new ShareFile (documento.resultFile)
                    });


                } else {
                    DependencyService.Get<IToast> ().Show ("File error, try again!");
                }
            }
        }

        /// <summary>
        /// The decrypted file is deleted only when apagarArquivo is still true. Every button
        /// handler clears it, so the first disappearance after any button press keeps the file and
        /// re-arms the flag; the popup's answer and a repeated decrypt press re-arm it too. This
        /// lets the picker, the popup, the viewer or the share sheet cover the page without losing
        /// the result.
        /// </summary>
        protected override void OnDisappearing () {
            if (apagarArquivo) {
                if (!string.IsNullOrEmpty (documento.resultFile)) {
                    if (File.Exists (documento.resultFile)) {
                        File.Delete (documento.resultFile);
                    }

                    // After the file is removed, the name box and both result areas are reset to
                    // hidden and transparent, so coming back shows the empty state.
                    txtFilePath.Text = String.Empty;
                    stackResult.Opacity = 0;
                    stackResult.IsVisible = false;
                    lblError.Opacity = 0;
                    lblError.IsVisible = false;
                }
            }
            apagarArquivo = true;


            base.OnDisappearing ();
        }
    }
}
