/*
 * Encrypts and decrypts strings and files with a password, and declares the SQLite row types and
 * plain data holders used around that work. Every encrypt or decrypt method rebuilds the same key
 * from the password, the fixed salt, the hash name and the iteration count through
 * PasswordDeriveBytes. It uses the fixed vector as the IV, sets CBC mode and passes the bytes
 * through a CryptoStream. Encrypt and EncryptFile return Base64 text, which Decrypt and
 * DecryptFile turn back. Decryption therefore needs the same password and algorithm type, and the
 * non-generic overloads all use AesManaged.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SQLite;
using Xamarin.Essentials;

#endregion

namespace TALBEZO.Classes
{
    public static class AES
    {
        /// <summary>
        /// Iteration count for PasswordDeriveBytes; changing it, or the salt, hash or key size,
        /// makes text encrypted earlier impossible to decrypt here.
        /// </summary>
        private static int _iterations = 2;

        /// <summary>
        /// Key length in bits; divided by 8 it asks PasswordDeriveBytes for 32 key bytes.
        /// </summary>
        private static int _keySize = 256;

        /// <summary>
        /// Hash algorithm name handed to PasswordDeriveBytes for key derivation.
        /// </summary>
        private static string _hash = "SHA1";

        /// <summary>
        ///     The Salt
        /// </summary>
        private static string _salt = "aselrias38490a32";

        /// <summary>
        ///     Initial Vector
        /// </summary>
        private static string _vector = "8947az34awl34kjq";

        public static string Encrypt(string value, string password)
        {
            return Encrypt<AesManaged>(value, password);
        }

        /// <summary>
        /// T may be any SymmetricAlgorithm with a parameterless constructor, but the 32-byte key
        /// and the vector must suit its key and block sizes.
        /// </summary>
        public static string Encrypt<T>(string value, string password)
            where T : SymmetricAlgorithm, new()
        {
            var vectorBytes = Encoding.UTF8.GetBytes(_vector);
            var saltBytes = Encoding.UTF8.GetBytes(_salt);
            // The plaintext is taken as UTF-8; Decrypt decodes with UTF-8 too, so non-ASCII text
            // round-trips.
            var valueBytes = Encoding.UTF8.GetBytes(value);
            byte[] encrypted;
            using (var cipher = new T())
            {
                var _passwordBytes =
                    new PasswordDeriveBytes(password, saltBytes, _hash, _iterations).GetBytes(_keySize / 8);
                cipher.Mode = CipherMode.CBC;

                using (var encryptor = cipher.CreateEncryptor(_passwordBytes, vectorBytes))
                {
                    using (var to = new MemoryStream())
                    {
                        using (var writer = new CryptoStream(to, encryptor, CryptoStreamMode.Write))
                        {
                            writer.Write(valueBytes, 0, valueBytes.Length);
                            // Writes the padded last block; without it the output would lack that
                            // block. With the default PKCS7 padding, 5 input bytes give 16 output
                            // bytes and 16 give 32.
                            writer.FlushFinalBlock();
                            encrypted = to.ToArray();
                        }
                    }
                }

                cipher.Clear();
            }

            // Base64 lets the ciphertext travel as text; Decrypt expects exactly this form.
            return Convert.ToBase64String(encrypted);
        }

        public static string EncryptFile(string filePath, string password)
        {
            return EncryptFile<AesManaged>(filePath, password);
        }

        /// <summary>
        /// Reads the whole file into memory and then encrypts the bytes just as Encrypt does, so
        /// the result suits DecryptFile.
        /// </summary>
        public static string EncryptFile<T>(string filePath, string password)
            where T : SymmetricAlgorithm, new()
        {
            var vectorBytes = Encoding.UTF8.GetBytes(_vector);
            var saltBytes = Encoding.UTF8.GetBytes(_salt);
            var mem = new MemoryStream();
            // FileMode.Open throws when the path does not exist, and nothing here catches it.
            using (FileStream sourceStream = new FileStream(filePath, FileMode.Open))
            {
                sourceStream.CopyTo(mem);
            }
            var valueBytes = mem.ToArray();

            byte[] encrypted;
            using (var cipher = new T())
            {
                var _passwordBytes =
                    new PasswordDeriveBytes(password, saltBytes, _hash, _iterations).GetBytes(_keySize / 8);
                cipher.Mode = CipherMode.CBC;

                using (var encryptor = cipher.CreateEncryptor(_passwordBytes, vectorBytes))
                {
                    using (var to = new MemoryStream())
                    {
                        using (var writer = new CryptoStream(to, encryptor, CryptoStreamMode.Write))
                        {
                            writer.Write(valueBytes, 0, valueBytes.Length);
                            writer.FlushFinalBlock();
                            encrypted = to.ToArray();
                        }

                        to.Close();
                    }
                }

                cipher.Clear();
            }


            return Convert.ToBase64String(encrypted);
        }

        public static string Decrypt(string value, string password)
        {
            return Decrypt<AesManaged>(value, password);
        }

        /// <summary>
        /// Reverses Encrypt with a single Read through a decrypting CryptoStream. A failure inside
        /// the try, such as a CryptographicException from bad padding, returns an empty string
        /// instead of throwing.
        /// </summary>
        public static string Decrypt<T>(string value, string password) where T : SymmetricAlgorithm, new()
        {
            var vectorBytes = Encoding.UTF8.GetBytes(_vector);
            var saltBytes = Encoding.UTF8.GetBytes(_salt);
            // Malformed Base64 throws FormatException here, outside the try, so it reaches the
            // caller.
            var valueBytes = Convert.FromBase64String(value);

            byte[] decrypted;
            int decryptedByteCount = 0;
            using (var cipher = new T())
            {
                var _passwordBytes =
                    new PasswordDeriveBytes(password, saltBytes, _hash, _iterations).GetBytes(_keySize / 8);

                cipher.Mode = CipherMode.CBC;

                try
                {
                    using (var decryptor = cipher.CreateDecryptor(_passwordBytes, vectorBytes))
                    {
                        using (var from = new MemoryStream(valueBytes))
                        {
                            using (var reader = new CryptoStream(from, decryptor, CryptoStreamMode.Read))
                            {
                                // CBC plaintext is never longer than its ciphertext, so this
                                // buffer size is enough; decryptedByteCount holds the real length.
                                decrypted = new byte[valueBytes.Length];
                                decryptedByteCount = reader.Read(decrypted, 0, decrypted.Length);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return string.Empty;
                }

                cipher.Clear();
            }

            // Only the bytes actually read are decoded, dropping the unused tail of the buffer.
            return Encoding.UTF8.GetString(decrypted, 0, decryptedByteCount);
        }

        public static string DecryptFile(string value, string extension, string finalPath, string password)
        {
            return DecryptFile<AesManaged>(value, extension, finalPath, password);
        }


        /// <summary>
        /// Writes the decrypted bytes to a file in the app cache directory and returns its full
        /// path, or an empty string when decryption fails.
        /// </summary>
        public static string DecryptFile<T>(string value, string extension, string finalPath, string password)
            where T : SymmetricAlgorithm, new()
        {
            var vectorBytes = Encoding.UTF8.GetBytes(_vector);
            var saltBytes = Encoding.UTF8.GetBytes(_salt);
            var valueBytes = Convert.FromBase64String(value);

            byte[] decrypted;
            int decryptedByteCount = 0;
            // Strips the markers, spaces and lower-cased extension, then appends the extension.
            // Example: "TALBEZOFileEncrypted.my doc.pdf.txt" with ".pdf" becomes "mydoc", then
            // "mydoc.pdf", then "TALBEZOFileDecrypted.mydoc.pdf".
            finalPath = finalPath.Replace(".txt", "")
                .Replace("TALBEZOFileDecrypted.", "")
                .Replace("TALBEZOFileEncrypted.", "")
                .Replace(" ", "")
                .Replace(extension.ToLower(), "");
            finalPath = string.Format("{0}{1}", finalPath, extension);
            var final = string.Format("TALBEZOFileDecrypted.{0}", finalPath);
            final = Path.Combine(FileSystem.CacheDirectory, final);

            if (File.Exists(final)) File.Delete(final);
            // The file is created before decrypting, so on failure a file can remain at this path
            // while an empty string is returned.
            using (var fs = new FileStream(final, FileMode.Create))
            {
                using (var cipher = new T())
                {
                    var _passwordBytes =
                        new PasswordDeriveBytes(password, saltBytes, _hash, _iterations).GetBytes(_keySize / 8);

                    cipher.Mode = CipherMode.CBC;


                    try
                    {
                        using (var decryptor = cipher.CreateDecryptor(_passwordBytes, vectorBytes))
                        {
                            using (var from = new MemoryStream(valueBytes))
                            {
                                using (var reader = new CryptoStream(from, decryptor, CryptoStreamMode.Read))
                                {
                                    try
                                    {
                                        decrypted = new byte[valueBytes.Length];
                                        decryptedByteCount = reader.Read(decrypted, 0, decrypted.Length);
                                        fs.Write(decrypted, 0, decryptedByteCount);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A read or write error is logged and the return value
                                        // becomes empty; the outer catch covers failures while
                                        // setting up the decryptor and streams.
                                        Console.WriteLine(ex.Message);
                                        final = string.Empty;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return string.Empty;
                    }

                    cipher.Clear();
                }
            }

            return final;
        }
    }

    /// <summary>
    /// Key row in table KESM, keyed by auto-incremented IdKey; AcessoBanco creates and edits these.
    /// </summary>
    [Table("KESM")]
    public class KeysEcryptedSM
    {
        [PrimaryKey]
        [AutoIncrement]
        [Column("IdKey")]
        public int IdKey { get; set; }

        public string Name { get; set; }

        public string KName { get; set; }

        public string AK { get; set; }

        public string PK { get; set; }

        public DateTime DateCreate { get; set; }
    }


    /// <summary>
    /// Channel row in table ChanelKey, keyed by auto-incremented IdChanel; AcessoBanco creates and
    /// edits these.
    /// </summary>
    [Table("ChanelKey")]
    public class MyChanel
    {
        [PrimaryKey]
        [AutoIncrement]
        [Column("IdChanel")]
        public int IdChanel { get; set; }

        public string UserKeyName { get; set; }

        public string Name { get; set; }

        public string PK { get; set; }

        public DateTime DateCreate { get; set; }
    }

    public class ChanelShare
    {
        
        [PrimaryKey]
        [AutoIncrement]
        [Column("IdChanel")]
        public int IdChanel { get; set; }

        public string Name { get; set; }

        public string PK { get; set; }
    }

    public class ChannelCreated
    {
        public string Erro { get; set; }
        public bool Created { get; set; }
    }

    /// <summary>
    /// Carries one document's encryption job: the picked file, channel, key, AES password, result,
    /// extension, stream and error state.
    /// </summary>
    public class DocumentoEncriptar
    {
        public Plugin.FilePicker.Abstractions.FileData Arquivo { get; set; }
        public MyChanel Channel { get; set; }
        public KeysEcryptedSM key { get; set; }
        public string AESPassword { get; set; }
        public string ErroMessage { get; set; }
        public bool Erro { get; set; }
        public bool Image { get; set; }
        public string resultFile { get; set; }
        public string extension { get; set; }
        public Stream DocStream { get; set; }
    }
}
