/*
 * Runs one long operation in the background a second after the popup appears, picked by the
 * numeric tipo given to the constructor, and reports the outcome through MessagingCenter under the
 * message "Hi". The constructors store only the arguments that the chosen operation reads; the
 * other fields stay null. The file operations copy the incoming stream to a scratch file named
 * PARTIAL in the documents folder, encrypt or decrypt it, write the output, then fill the shared
 * DocumentoEncriptar and send it. The password operations read or write the SecureStorage entry
 * "pass" and send a bool. The channel operation validates an RSA public key and stores a MyChanel
 * row.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TALBEZO.Classes;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TALBEZO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModalPopUp
    {
        /// <summary>
        /// OnAppearing maps tipo to a method: 0 CriarSenha, 1 ChecarSenha, 2 MudarSenha, 3
        /// CriarChave, 4 CriarChannel, 5 CriptografarDocumentoTXT, 7 DescriptografarDocumentoTXT, 9
        /// CriptografarArquivo; any other value runs nothing and sends nothing.
        /// </summary>
        private readonly int tipo;
        private readonly string senha;
        private readonly string novaSenha;
        private readonly string channel;
        private readonly string channelName;
        /// <summary>
        /// Public result of ChecarSenha and MudarSenha and also the bool they send; true means the
        /// stored password did not match or the access threw.
        /// </summary>
        public bool badPassword = false;
        /// <summary>
        /// Holds the bool returned by Encriptador.NewKey in CriarChave, which is also the value
        /// sent.
        /// </summary>
        public bool keyCreated = false;
        /// <summary>
        /// Stays null until CriarChannel runs; that method replaces it with a fresh object, so its
        /// Erro and Created values describe only that run.
        /// </summary>
        public ChannelCreated channelCreated = null;
        /// <summary>
        /// The object shared with the receiver. The file methods write resultFile, Erro,
        /// ErroMessage, Image and sometimes AESPassword into it, then send this same instance back.
        /// </summary>
        public DocumentoEncriptar documentoEncriptografar = null;


        public ModalPopUp(int tipo, string textoCarregando)
        {
            InitializeComponent();
            this.lblStatus.Text = textoCarregando;
            this.tipo = tipo;
        }
        public ModalPopUp(int tipo, string textoCarregando, string senha)
        {
            InitializeComponent();
            this.lblStatus.Text = textoCarregando;
            this.tipo = tipo;
            this.senha = senha;
        }
        /// <summary>
        /// Supplies both the current and the replacement password that MudarSenha compares and
        /// stores.
        /// </summary>
        public ModalPopUp(int tipo, string textoCarregando, string senha, string novaSenha, bool tipoo)
        {
            InitializeComponent();
            this.lblStatus.Text = textoCarregando;
            this.tipo = tipo;
            this.senha = senha;
            this.novaSenha = novaSenha;
        }
        /// <summary>
        /// channel is Base64 text of a JSON ChanelShare that CriarChannel decodes, and channelName
        /// is the local name under which it is saved.
        /// </summary>
        public ModalPopUp(int tipo, string textoCarregando, string channel, string channelName)
        {
            InitializeComponent();
            this.lblStatus.Text = textoCarregando; 
            this.tipo = tipo;
            this.channel = channel;
            this.channelName = channelName;
        }

        /// <summary>
        /// The document overload used by tipo 5, 7 and 9; each of those methods reads and mutates
        /// doc.
        /// </summary>
        public ModalPopUp(int tipo, string textoCarregando, DocumentoEncriptar doc)
        {
            InitializeComponent();
            this.lblStatus.Text = textoCarregando;
            this.tipo = tipo;
            this.documentoEncriptografar = doc;
        }
        protected override void OnAppearing()
        {
            // The callback fires once after one second, because it returns false, and then starts
            // the chosen method. Those methods are async void, so the callback returns before
            // their work ends. OnAppearing runs on every appearance, so each appearance schedules
            // another run.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                switch (this.tipo)
                {
                    case 0:
                        CriarSenha(senha);
                        break;
                    case 1:
                        ChecarSenha(senha);
                        break;
                    case 2:
                        MudarSenha(senha, novaSenha); 
                        break;
                    case 3:
                        CriarChave(senha);
                        break;
                    case 4:
                        CriarChannel(channel, channelName);
                        break;
                    case 5:
                        CriptografarDocumentoTXT(documentoEncriptografar);
                        break;
                    case 7:
                        DescriptografarDocumentoTXT(documentoEncriptografar);
                        break;
                    case 9:
                        CriptografarArquivo(documentoEncriptografar);
                        break;
                    default:
                        break;
                }

                return false;
            });
        }

        /// <summary>
        /// Encrypts an arbitrary file. The stream is copied to a scratch file that keeps the source
        /// extension, and AES.EncryptFile encrypts it with AESPassword. Encriptador.Criptografar
        /// wraps that password with Channel, and a four-field record marked 1 is written to the
        /// cache folder. Every failure, including an empty file name, goes through
        /// ErroCriptografarDocumento.
        /// </summary>
        private async void CriptografarArquivo(DocumentoEncriptar documentoEncriptografar)
        {
            if (!string.IsNullOrEmpty(documentoEncriptografar.Arquivo.FileName))
            {
                // The short await yields once before the synchronous file work starts.
                await Task.Delay(100);
                try
                {
                    // For an extension of ".jpg" the scratch file is "PARTIAL.jpg", so
                    // AES.EncryptFile receives a path that still carries the original extension.
                    string strFile = "PARTIAL" + documentoEncriptografar.extension;
                    string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), strFile);
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    using (FileStream fs = new FileStream(path, FileMode.Create))
                    {
                        // CopyTo reads from the stream's current position, so only the bytes after
                        // that position reach the scratch file.
                        documentoEncriptografar.DocStream.CopyTo(fs);
                    }

                    string textoCriptoDoArquivo = AES.EncryptFile(path, documentoEncriptografar.AESPassword);

                    if (string.IsNullOrEmpty(textoCriptoDoArquivo))
                    {
                        ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
                        return;
                    }

                    Encriptador encriptador= new Encriptador();
                    // The AES password itself is encrypted with the Channel.
                    // DescriptografarDocumentoTXT later recovers it from field 2 with
                    // documentoEncriptografar.key.
                    Encriptador.Cripto cripto = encriptador.Criptografar(documentoEncriptografar.AESPassword,
                                                                                       documentoEncriptografar.Channel);

                    if (string.IsNullOrEmpty(cripto.textoCripto))
                    {
                        ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
                        return;
                    }

                    // The record fields are the format flag (1 here, 0 for typed text), the Base64
                    // of the lower-cased extension, the wrapped password and the ciphertext. They
                    // are joined by " @#$ ". The reader splits on "@#$" and trims the flag and the
                    // wrapped password.
                    string textoEncriptado = string.Format(@"{0} @#$ {1} @#$ {2} @#$ {3}",
                                                                            1,
                                                                            Encriptador.Base64Encode(documentoEncriptografar.extension.ToLower()), 
                                                                            cripto.textoCripto,
                                                                            textoCriptoDoArquivo);

                    // Strips earlier TALBEZO prefixes and the extension so re-encrypting an output
                    // does not stack prefixes; for example "TALBEZOFileDecrypted.photo.jpg" with
                    // extension ".jpg" becomes "TALBEZOFileEncrypted.photo.txt". Replace removes every
                    // occurrence, not just the suffix.
                    string docName = documentoEncriptografar.Arquivo.FileName.Replace("TALBEZOFileDecrypted.", "");
                    // The lower-cased extension is removed before the original-case one, so for
                    // ".JPG" both ".jpg" and ".JPG" are stripped. Replace also hits matches in the
                    // middle of the name.
                    docName = docName.Replace("TALBEZOFileEncrypted.", "").Replace("TALBEZOFileDecrypted.", "").Replace(documentoEncriptografar.extension.ToLower(), "").Replace(documentoEncriptografar.extension, "");

                    docName = string.Format("TALBEZOFileEncrypted.{0}.txt", docName);
                    // The output of this method goes to the cache folder. CriptografarDocumentoTXT
                    // writes its output to the documents folder instead.
                    var _saveFilePath = Path.Combine(FileSystem.CacheDirectory, docName);
                    if (File.Exists(_saveFilePath))
                    {
                        File.Delete(_saveFilePath);
                    }

                    using (StreamWriter sw = new StreamWriter(_saveFilePath, false))
                    {
                        // WriteLine appends a line terminator after the last field, so the
                        // ciphertext field ends with a newline in the file.
                        sw.WriteLine(textoEncriptado);
                    }

                    // The scratch copy is deleted only on success, and Image is set true here
                    // while both text paths set it false.
                    if (File.Exists(_saveFilePath))
                    {
                        File.Delete(path);
                        documentoEncriptografar.Image = true;
                        documentoEncriptografar.resultFile = _saveFilePath;
                        documentoEncriptografar.Erro = false;
                        // The popup is popped first and the message is sent after the pop
                        // completes.
                        await PopupNavigation.Instance.PopAsync(true);
                        MessagingCenter.Send(this, "Hi", documentoEncriptografar);
                    }
                    else
                    {
                        ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
                    }
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                    // The exception text becomes ErroMessage in place of the default message.
                    ErroCriptografarDocumento(documentoEncriptografar, e.Message);
                }
            }
            else
            {
                ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
            }
        }

       

        /// <summary>
        /// Reads a record written by either encrypt method and recovers the AES password from field
        /// 2 with the user's key. It accepts that password only if it equals key.Name. It then
        /// decrypts field 3 as a file (flag 1) or as text (flag 0), and sends the document with
        /// resultFile pointing at the output.
        /// </summary>
        private async void DescriptografarDocumentoTXT(DocumentoEncriptar documentoEncriptografar)
        {
            // Image is reset to false before any check, so even a failed run leaves it false.
            documentoEncriptografar.Image = false;
            if (!string.IsNullOrEmpty(documentoEncriptografar.Arquivo.FileName))
            {
                await Task.Delay(100);
                try
                {
                    string strFile = "PARTIAL.txt";
                    string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), strFile);
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    using (FileStream fs = new FileStream(path, FileMode.Create))
                    {
                        documentoEncriptografar.DocStream.CopyTo(fs);
                    }

                    // The whole scratch file is read into memory as one string.
                    string completeString = System.IO.File.ReadAllText(path);

                    string[] stringSeparators = new string[] { "@#$" };

                    string[] result;

                    // ESSE TEXTO CONTÉM
                    //
                    // PADRÃO DE CRIPTOGRAFIA: 0 => Somente textos digitados; 1 => somente arquivos.
                    // TEXTO CRIPTOGRAFADO DA EXTENSÃO DO ARQUIVO
                    // CHAVE NORMAL (senha do aes criptografada com a chave pulbica)
                    // TEXTO CRIPTOGRAFADO
                    result = completeString.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

                    // RemoveEmptyEntries drops only zero-length pieces. For example, "1 @#$ abc"
                    // gives 2 pieces and is rejected, while a fifth or later piece is ignored.
                    if (result.Count()<4)
                    {
                        ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
                        return;
                    }

                    if (string.IsNullOrEmpty(result[0]) || string.IsNullOrEmpty(result[1]) || string.IsNullOrEmpty(result[2]) || string.IsNullOrEmpty(result[3]))
                    {
                        ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
                        return;
                    }

                    Encriptador encriptador = new Encriptador();
                    Encriptador.Cripto cripto = encriptador.Descriptografar(result[2].Trim(), 
                                                                                             documentoEncriptografar.key);
                    // AESPassword is overwritten before the key check, so after a wrong-key
                    // failure it holds whatever Descriptografar returned.
                    documentoEncriptografar.AESPassword = cripto.TextoNormal;

                    // Passes only when the recovered text equals the key's Name. A null or empty
                    // result, or any mismatch, ends with "File not created! Wrong Key."
                    if(cripto.TextoNormal != documentoEncriptografar.key.Name || string.IsNullOrEmpty(cripto.TextoNormal))
                    {
                        ErroCriptografarDocumento(documentoEncriptografar, "File not created! Wrong Key.");
                        return;
                    }

                    string stringDescriptografada = string.Empty, filePath = string.Empty;

                    // Any flag other than "1" or "0" leaves both results empty and ends in the
                    // generic error below.
                    if (result[0].Trim() == "1")
                    {
                        // Field 1 is Base64-decoded back to the extension, and the output file
                        // path is taken from the return value of AES.DecryptFile.
                        filePath = AES.DecryptFile(result[3], Encriptador.Base64Decode(result[1]), 
                                                documentoEncriptografar.Arquivo.FileName, documentoEncriptografar.AESPassword);
                    }
                    else if (result[0].Trim() == "0")
                    {
                        stringDescriptografada = AES.Decrypt(result[3], 
                                                                          documentoEncriptografar.AESPassword);
                    }
                    

                    if (string.IsNullOrEmpty(stringDescriptografada) && string.IsNullOrEmpty(filePath))
                    {
                        ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
                        return;
                    }

                    // Decrypted text is saved under a "TALBEZOFileDecrypted." name in the cache
                    // folder, the same name pattern AES.DecryptFile uses.
                    if (!string.IsNullOrEmpty(stringDescriptografada))
                    {
                        var docName = documentoEncriptografar.Arquivo.FileName.Replace("TALBEZOFileDecrypted.", "");
                        // For example, an input "TALBEZOFileEncrypted.notes.txt" with extension
                        // ".txt" is reduced to "notes", and the next line makes it
                        // "TALBEZOFileDecrypted.notes.txt".
                        docName = docName.Replace("TALBEZOFileEncrypted.", "").Replace("TALBEZOFileDecrypted.", "").Replace(documentoEncriptografar.extension.ToLower(), "").Replace(documentoEncriptografar.extension, "");

                        docName = string.Format("TALBEZOFileDecrypted.{0}.txt", docName);
                        var _saveFilePath = Path.Combine(FileSystem.CacheDirectory, docName);
                        if (File.Exists(_saveFilePath))
                        {
                            System.IO.File.Delete(_saveFilePath);
                        }

                        using (StreamWriter sw = new StreamWriter(_saveFilePath, false))
                        {
                            // Write, not WriteLine, so the decrypted text is saved exactly, with
                            // no terminator added.
                            sw.Write(stringDescriptografada);
                        }
                        if (File.Exists(_saveFilePath))
                        {
                            documentoEncriptografar.resultFile = _saveFilePath;
                            documentoEncriptografar.Erro = false;
                            await PopupNavigation.Instance.PopAsync(true);
                            MessagingCenter.Send(this, "Hi", documentoEncriptografar);
                        }
                        else
                        {
                            ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
                        }
                    }
                    else if (!string.IsNullOrEmpty(filePath))
                    {
                        // The path from AES.DecryptFile is accepted only if a file actually exists
                        // there.
                        if (File.Exists(filePath))
                        {
                            documentoEncriptografar.resultFile = filePath;
                            documentoEncriptografar.Erro = false;
                            await PopupNavigation.Instance.PopAsync(true);
                            MessagingCenter.Send(this, "Hi", documentoEncriptografar);
                        }
                        else
                        {
                            ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                    ErroCriptografarDocumento(documentoEncriptografar, e.Message);
                }
            }
            else
            {
                ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
            }
        }

        /// <summary>
        /// The shared failure path. It clears resultFile, sets Erro, falls back to "File not
        /// created!" when the message is empty, pops the popup, and then sends the document.
        /// Callers invoke it without awaiting and return at once, so the pop and send finish after
        /// the caller has ended.
        /// </summary>
        private async void ErroCriptografarDocumento(DocumentoEncriptar documentoEncriptografar,string message)
        {
            documentoEncriptografar.resultFile = string.Empty;
            documentoEncriptografar.Erro = true;
            if (string.IsNullOrEmpty(message))
            {
                message = "File not created!";
            }
            documentoEncriptografar.ErroMessage = message;
            await PopupNavigation.Instance.PopAsync(true);
            MessagingCenter.Send(this, "Hi", documentoEncriptografar);
        }

        /// <summary>
        /// Encrypts a text document. The stream is copied to "PARTIAL.txt" and read back as a
        /// string, then AES.Encrypt encrypts it and the password is wrapped as in
        /// CriptografarArquivo. A record marked 0 is written to the documents folder.
        /// </summary>
        private async void CriptografarDocumentoTXT(DocumentoEncriptar documentoEncriptografar)
        {
            documentoEncriptografar.Image = false;
            if (!string.IsNullOrEmpty(documentoEncriptografar.Arquivo.FileName))
            {
                await Task.Delay(100);
                try
                {
                    string strFile = "PARTIAL.txt";
                    string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), strFile);
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    using (FileStream fs = new FileStream(path, FileMode.Create))
                    {
                        documentoEncriptografar.DocStream.CopyTo(fs);
                    }
                    // resultFile briefly points at the scratch file. It is later replaced by the
                    // output path on success, or cleared by ErroCriptografarDocumento.
                    documentoEncriptografar.resultFile = path;

                    string textoCriptoDoArquivo = AES.Encrypt(File.ReadAllText(documentoEncriptografar.resultFile), documentoEncriptografar.AESPassword);

                    if (string.IsNullOrEmpty(textoCriptoDoArquivo))
                    {
                        ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
                        return;
                    }

                    Encriptador encriptador = new Encriptador();
                    Encriptador.Cripto cripto = encriptador.Criptografar(documentoEncriptografar.AESPassword,
                                                                                       documentoEncriptografar.Channel);

                    if (string.IsNullOrEmpty(cripto.textoCripto))
                    {
                        ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
                        return;
                    }
                    //TEXTO CRIPTOGRAFADO DA EXTENSÃO DO ARQUIVO
                    //CHAVE NORMAL(SENHA)
                    //TEXTO CRIPTOGRAFADO
                    string textoEncriptado = string.Format(@"{0} @#$ {1} @#$ {2} @#$ {3}",
                                                                                0,
                                                                                Encriptador.Base64Encode(documentoEncriptografar.extension.ToLower()),
                                                                                cripto.textoCripto,
                                                                                textoCriptoDoArquivo);

                    string docName = documentoEncriptografar.Arquivo.FileName.Replace("TALBEZOFileDecrypted.", "");
                    docName = docName.Replace("TALBEZOFileEncrypted.", "").Replace("TALBEZOFileDecrypted.", "").Replace(documentoEncriptografar.extension.ToLower(), "").Replace(documentoEncriptografar.extension, "");

                    docName = string.Format("TALBEZOFileEncrypted.{0}.txt", docName);
                    // The output lands in the documents folder next to the "PARTIAL.txt" scratch
                    // file, which is deleted once the output exists.
                    var _saveFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), docName);
                    if (File.Exists(_saveFilePath))
                    {
                        File.Delete(_saveFilePath);
                    }

                    using (StreamWriter sw = new StreamWriter(_saveFilePath, false))
                    {
                        sw.WriteLine(textoEncriptado);
                    }
                    if (File.Exists(_saveFilePath))
                    {
                        File.Delete(path);
                        documentoEncriptografar.Image = false;
                        documentoEncriptografar.resultFile = _saveFilePath;
                        documentoEncriptografar.Erro = false;
                        await PopupNavigation.Instance.PopAsync(true);
                        MessagingCenter.Send(this, "Hi", documentoEncriptografar);
                    }
                    else
                    {
                        ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
                    }
                }
                catch (Exception e)
                {
                    // Unlike the other two file methods, this catch does not write the exception
                    // to the console; it only passes the message on.
                    ErroCriptografarDocumento(documentoEncriptografar, e.Message);
                }

            }
            else
            {
                ErroCriptografarDocumento(documentoEncriptografar, string.Empty);
            }
        }

        /// <summary>
        /// Adds a contact key. The channel argument is decoded from Base64 into a ChanelShare whose
        /// PK is itself Base64 XML of an RSA key. The key must load and contain only public
        /// parameters. A MyChanel row is then inserted unless the local name is already taken.
        /// Every outcome pops the popup and sends channelCreated.
        /// </summary>
        private async void CriarChannel(string channel, string channelName)
        {
            channelCreated = new ChannelCreated();
            try
            {
               string json = Encriptador.Base64Decode(channel);
               ChanelShare chanel = JsonConvert.DeserializeObject<ChanelShare>(json);

                try
                {
                    await Task.Delay(100);
                    System.Security.Cryptography.RSACryptoServiceProvider contactKey = new System.Security.Cryptography.RSACryptoServiceProvider();
                    contactKey.FromXmlString(Encriptador.Base64Decode(chanel.PK));
                    // A key XML that includes private parameters loads with PublicOnly false and
                    // is rejected with the same message as an unreadable key.
                    if (!contactKey.PublicOnly)
                    {
                        channelCreated.Erro = "This is an invalid Contact Key! Try again.";
                        channelCreated.Created = false;
                        await PopupNavigation.Instance.PopAsync(true);
                        MessagingCenter.Send(this, "Hi", channelCreated);
                        return ;
                    }
                }
                catch(Exception e)
                {
                    System.Console.WriteLine(e.Message);
                    channelCreated.Erro = "This is an invalid Contact Key! Try again.";
                    channelCreated.Created = false;
                    await PopupNavigation.Instance.PopAsync(true);
                    MessagingCenter.Send(this, "Hi", channelCreated);
                    return;
                }

                // UserKeyName keeps the name carried in the shared payload, while Name is the
                // local channelName, and the duplicate check runs on that local name.
                MyChanel mychanel= new MyChanel();
                mychanel.UserKeyName = chanel.Name;
                mychanel.PK = chanel.PK;
                mychanel.Name = channelName;
                mychanel.DateCreate = DateTime.Now;

                AcessoBanco acessoBanco = new AcessoBanco();
                if (acessoBanco.GetChanelbyName(mychanel.Name) == null)
                {
                    acessoBanco.InsertChanel(mychanel);
                    await Task.Delay(200);
                    channelCreated.Erro = "";
                    channelCreated.Created = true;
                    DependencyService.Get<IToast>().Show("Contact Key Create!");
                    await PopupNavigation.Instance.PopAsync(true);
                    MessagingCenter.Send(this, "Hi", channelCreated);
                }
                else
                {
                    channelCreated.Erro = "You already have a Contact Key whit this name!";
                    channelCreated.Created = false;
                    await PopupNavigation.Instance.PopAsync(true);
                    MessagingCenter.Send(this, "Hi", channelCreated);
                }

            }
            catch (Exception e)
            {
                // Bad Base64 or JSON in channel, and any exception from the database or toast
                // calls, all end here with the invalid-key message.
                System.Console.WriteLine(e.Message);
                channelCreated.Erro = "This is an invalid Contact Key! Try again.";
                channelCreated.Created = false;
                await PopupNavigation.Instance.PopAsync(true);
                MessagingCenter.Send(this, "Hi", channelCreated);
            }
        }

        /// <summary>
        /// Awaits Encriptador.NewKey with the password, stores the bool in keyCreated, pops the
        /// popup, and then sends that bool.
        /// </summary>
        private async void CriarChave(string senha)
        {
            await Task.Delay(100);
            this.keyCreated = await new Encriptador().NewKey(senha);
            await Task.Delay(100);
            await PopupNavigation.Instance.PopAsync(true);
            MessagingCenter.Send(this, "Hi", this.keyCreated);
        }

        /// <summary>
        /// Stores the password under "pass", replaces MainPage with TabMain, and then pops every
        /// popup; it sends no message. On an exception it only writes to the console, so neither
        /// the page change nor the pop happens.
        /// </summary>
        private async void CriarSenha(string senha)
        {
            try
            {
                await SecureStorage.SetAsync("pass", senha);
                DependencyService.Get<IToast>().Show("Password created!");
                // MainPage is replaced before the popup stack is cleared.
                Application.Current.MainPage = new TabMain();
                await PopupNavigation.Instance.PopAllAsync(true);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// A missing stored password gives null, which differs from any non-null input and so sets
        /// badPassword. An exception counts as a bad password; the finally block sends the result,
        /// but the popup is not closed here.
        /// </summary>
        private async void ChecarSenha(string senha)
        {
            try
            {
                string secret = await SecureStorage.GetAsync("pass");

                if (secret == senha)
                {
                    this.badPassword = false;
                }
                else
                {
                    this.badPassword = true;
                }

            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                this.badPassword = true;
            }
            finally
            {
                 MessagingCenter.Send(this, "Hi", this.badPassword);
            }
        }

        /// <summary>
        /// Replaces the stored password only when the current one matches, and sends badPassword
        /// from the finally block. Like ChecarSenha, it does not close the popup.
        /// </summary>
        private async void MudarSenha(string senha, string novaSenha)
        {
            // Reset first so that the value sent describes this call alone.
            this.badPassword = false;
            try
            {
                string secret = await SecureStorage.GetAsync("pass");

                if (secret == senha)
                {
                    // If storing the new password throws, the catch sets badPassword true even
                    // though the old password matched.
                    await SecureStorage.SetAsync("pass", novaSenha);
                    this.badPassword = false;
                }
                else
                {
                    this.badPassword = true;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                this.badPassword = true;
            }
            finally
            {
                MessagingCenter.Send(this, "Hi", this.badPassword);
            }
        }
    }
}
