/*
 * Checks the AES helper both ways: a text encrypted with one password comes back with that
 * password and not with another, and a random file written to a temporary folder comes back byte
 * for byte under a name that swaps Encrypted for Decrypted and takes the extension it is given.
 */
using System.IO;
using TALBEZO.Classes;
using Xunit;

namespace TALBEZO.Tests
{
    public class AesTests
    {
        [Fact]
        public void TextComesBackOnlyWithItsPassword()
        {
            var cipher = AES.Encrypt("meet me at noon", "alice");

            Assert.Equal("meet me at noon", AES.Decrypt(cipher, "alice"));
            Assert.NotEqual("meet me at noon", AES.Decrypt(cipher, "bob"));
        }

        [Fact]
        public void FileComesBackByteForByte()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "talbezo-aes")).FullName;
            // 4099 bytes is 256 blocks of 16 plus 3, so the file ends in a partial AES block and
            // its padding is covered too; the fixed seed 7 makes the bytes the same on every run.
            var original = new byte[4099];
            new System.Random(7).NextBytes(original);
            var source = Path.Combine(folder, "photo.png");
            File.WriteAllBytes(source, original);

            var cipher = AES.EncryptFile(source, "alice");
            // DecryptFile gets the original extension and the encrypted file's name, and builds
            // the output name from both, as the next assertion shows.
            var decrypted = AES.DecryptFile(cipher, ".png", "TALBEZOFileEncrypted.photo.txt", "alice");

            Assert.Equal("TALBEZOFileDecrypted.photo.png", Path.GetFileName(decrypted));
            Assert.Equal(original, File.ReadAllBytes(decrypted));
        }
    }
}
