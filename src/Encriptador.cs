/*
 * Creates RSA key pairs and encrypts and decrypts text with them. NewKey makes a key pair and
 * stores it through AcessoBanco: the private key XML is AES-encrypted with the password field, and
 * the public key XML is stored as Base64. Criptografar loads a channel's Base64 public key into
 * the shared RSA field and encrypts UTF-16 text. Descriptografar AES-decrypts the stored private
 * key, loads it into that same field and reverses the steps. Both methods replace the RSA field on
 * every call, and they report failures through the returned Cripto's erro instead of throwing.
 */
using System;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using TALBEZO.Classes;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TALBEZO
{
    public class Encriptador
    {
        /// <summary>
        /// Result holder for Criptografar and Descriptografar; when an exception is caught, only
        /// erro is set and every other property stays null.
        /// </summary>
        public class Cripto
        {
            public string TextoNormal { get; set; }
            public string textoCripto { get; set; }
            public byte[] ByteCripto {get; set;}
            public string privateKey { get; set; }
            public string publicString { get; set; }
            public string erro { get; set; }
        }

        public Encriptador()
        {

        }
        private UnicodeEncoding ByteConverter = new UnicodeEncoding();
        private RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
        string password = "<AES_PASSWORD>";
        private byte[] plaintext;
        private byte[] encryptedtext;
        private Cripto MasterCripto = new Cripto();

       /// <summary>
       /// Imports the key into a fresh provider that is disposed afterwards; a
       /// CryptographicException yields null, so callers must check for it, while other exceptions
       /// propagate.
       /// </summary>
       public static byte[] Encryption(byte[] Data, RSAParameters RSAKey, bool DoOAEPPadding)
        {
            try
            {
                byte[] encryptedData;
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    RSA.ImportParameters(RSAKey);
                    encryptedData = RSA.Encrypt(Data, DoOAEPPadding);
                }
                return encryptedData;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        public static byte[] Decryption(byte[] Data, RSAParameters RSAKey, bool DoOAEPPadding)
        {
            try
            {
                byte[] decryptedData;
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    RSA.ImportParameters(RSAKey);
                    decryptedData = RSA.Decrypt(Data, DoOAEPPadding);
                }
                return decryptedData;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns false if a key already exists under the given name or under the derived
        /// container name; otherwise it stores the new key and returns true.
        /// </summary>
        public async Task<bool> NewKey(string CONTAINER_NAME)
        {

            KeysEcryptedSM keysEcryptedSM = new KeysEcryptedSM();
            AcessoBanco bd = new AcessoBanco();
            String Model = DeviceInfo.Model;
            // Strips spaces and the characters $ & * % and then appends the device model, so "My
            // Key$" on model "X1" becomes "MyKeyX1".
            String c = CONTAINER_NAME.Replace(" ", "");
            c = c.Replace("$", "");
            c = c.Replace("&", "");
            c = c.Replace("*", "");
            c = c.Replace("%", "");
            c = String.Format("{0}{1}" ,c, Model);
            if (bd.GetKeybyName(CONTAINER_NAME) != null)
            {
                return false;
            }

            // Type 1 (PROV_RSA_FULL) is the type of the provider named below; the key keeps the
            // default 1024 bits, which the text page's 117-byte limit rests on.
            CspParameters cspParams = new CspParameters(1); 
            cspParams.ProviderName = "Microsoft Strong Cryptographic Provider"; 
            cspParams.KeyContainerName = c; 
            
            RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider(cspParams);
            // With persistence off, the provider's container is not kept; the key survives only in
            // the record written to the database.
            rsaKey.PersistKeyInCsp = false;
            keysEcryptedSM.KName = c;
            keysEcryptedSM.Name = CONTAINER_NAME;
            string privKey = rsaKey.ToXmlString(true);
            // Descriptografar must use this same password to recover the private key XML.
            keysEcryptedSM.AK = AES.Encrypt(privKey, password);
            keysEcryptedSM.PK = Base64Encode(rsaKey.ToXmlString(false));       
            keysEcryptedSM.DateCreate = DateTime.Now;
            // The first check used the raw name; this one uses the cleaned, model-suffixed name
            // stored in KName.
            if (bd.GetKeybyName(c) == null)
            {
                bd.InsertKey(keysEcryptedSM);
                return true;
            }

            return false;
        }

        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        public static int GetMaxDataLength(int keySize)
        {
            // For a 1024-bit key, (1024 - 384) / 8 + 37 = 117, which is the byte limit for PKCS#1
            // v1.5 padding (128 - 11).
            return (keySize - 384) / 8 + 37;
        }

        /// <summary>
        /// Indicates the key size is valid or not, keys must be multiples of 8
        /// </summary>
        /// <param name="keySize">Size of the key to check if is valid</param>
        public static bool IsKeySizeValid(int keySize)
        {
            // Accepts only sizes from 384 to 16384 bits.
            return keySize >= 384 && keySize <= 16384 && keySize % 8 == 0;
        }

        /// <summary>
        /// Loads the XML key into the shared RSA field and serializes its RSAParameters as XML,
        /// including private parts only when the key has them; DesConvertToRepress reads that XML
        /// back.
        /// </summary>
        public string ConvertToRepres(string keyString)
        {

            StringWriter stringWriter = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(RSAParameters));
            RSA.FromXmlString(keyString);
            serializer.Serialize(stringWriter,RSA.ExportParameters(!RSA.PublicOnly));

            return stringWriter.ToString();
        }
        public RSAParameters DesConvertToRepress(string keyString)
        {
            StringReader sr = new StringReader(keyString);
            XmlSerializer xs = new XmlSerializer(typeof(RSAParameters));
            return (RSAParameters)xs.Deserialize(sr);
        }

        public Cripto Criptografar(string texto, MyChanel chanel)
        {
            Cripto Data = new Cripto();
            try
            {
               RSA = new RSACryptoServiceProvider();
              RSA.FromXmlString(Base64Decode(chanel.PK));

                // UTF-16 uses two bytes per character, so a 1024-bit key with the 117-byte limit
                // takes at most 58 characters.
                byte[] PlainText = Encoding.Unicode.GetBytes(texto);

                // Passing false selects PKCS#1 v1.5 padding, which must match the Decrypt call in
                // Descriptografar.
                string encripto = Convert.ToBase64String(RSA.Encrypt(PlainText, false));

                Data.TextoNormal = texto;
                Data.publicString = chanel.PK;
                Data.privateKey = "NONE";
                // The Base64 cipher string is Base64-encoded again as UTF-8, so the text is
                // wrapped twice; Descriptografar removes the two layers in reverse order.
                Data.textoCripto = Base64Encode(encripto);
            }
            catch (Exception ex)
            {
                int n = texto.Length;
                Data.erro = ex.Message;
            }

            return Data;
        }
        public Cripto Descriptografar(string cypherText, KeysEcryptedSM keys)
        {
            Cripto Data = new Cripto();
            try
            {
                // Removes the outer layer to get the single Base64 string, then decodes that
                // string to the cipher bytes.
                cypherText = Base64Decode(cypherText);
                byte[] _cypherText = Convert.FromBase64String(cypherText);

                RSA = new RSACryptoServiceProvider();
                string privateKey = AES.Decrypt(keys.AK, password); 
                RSA.FromXmlString(privateKey);

                byte[] plainText = RSA.Decrypt(_cypherText, false);
                string ret = Encoding.Unicode.GetString(plainText);

                Data.TextoNormal = ret;
                Data.publicString = keys.PK;
                Data.privateKey = keys.AK;
                // Holds the single-layer Base64 string, unlike textoCripto from Criptografar,
                // which keeps both layers.
                Data.textoCripto = cypherText;

            }
            catch (Exception ex)
            {
                Data.erro = ex.Message;
            }

            return Data;
        }
    }
}
