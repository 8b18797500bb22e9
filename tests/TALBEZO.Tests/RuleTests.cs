/*
 * Tests for decryption, contact import, key creation and lookup, driving the app through scripted
 * screen runs and through direct Encriptador and AcessoBanco calls. Run takes string commands and
 * returns captured screen text, which the assertions pick by index. Encrypted files are written
 * into Home, and decrypted output is checked under Home/.cache.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TALBEZO.Classes;
using Xunit;

namespace TALBEZO.Tests
{
    public class RuleTests : AppTest
    {
        [Fact]
        public void DecryptingRefusesFilesOutOfFormatOrForAnotherKey()
        {
            KeysAndContact("alice", "bob");
            var notes = Path.Combine(Home, "notes.txt");
            File.WriteAllText(notes, "line one\n");
            // Encrypts notes.txt for the contact in row 1, which creates the file read back as
            // forAlice.
            Run(Unlock, "tab Encrypt", "row 1", "tap 1 btnDocumentEcripted", "tap btnfileSelect", notes, "tap btnTradutor");
            var forAlice = Path.Combine(Home, "TALBEZOFileEncrypted.notes.txt");
            var fewParts = Path.Combine(Home, "few.txt");
            // Only three pieces split by " @#$ ", so the file is out of the expected format.
            File.WriteAllText(fewParts, "0 @#$ LnR4dA== @#$ abc");
            var otherFlag = Path.Combine(Home, "flag.txt");
            // Keeps the valid ciphertext and swaps only its first character for "2", so only the
            // leading flag is wrong.
            File.WriteAllText(otherFlag, "2" + File.ReadAllText(forAlice).Substring(1));

            // Tries forAlice with the row 2 key, then both broken files from row 1.
            var screens = Run(Unlock, "row 2", "tap 2 btnDocumentDecripted", "tap btnfileSelect", forAlice, "tap btnTradutor",
                "back", "row 1", "tap 1 btnDocumentDecripted", "tap btnfileSelect", fewParts, "tap btnTradutor",
                "tap btnfileSelect", otherFlag, "tap btnTradutor");

            foreach (var refused in new[] { screens[6], screens[11], screens[13] })
            {
                Assert.Contains("Error! Check the file and the key", refused);
                Assert.DoesNotContain("Sucess!", refused);
            }
            // A refused decryption must leave no decrypted copy in the cache folder.
            Assert.False(File.Exists(Path.Combine(Home, ".cache", "TALBEZOFileEncrypted.notes.txt")));
        }

        [Fact]
        public void ContactKeyHoldingAPrivatePartIsRefused()
        {
            // ToXmlString(true) includes the private parameters, which a shared contact key must
            // not carry.
            var privateKey = Encriptador.Base64Encode(new RSACryptoServiceProvider().ToXmlString(true));
            var share = Encriptador.Base64Encode(JsonConvert.SerializeObject(new ChanelShare { Name = "eve", PK = privateKey }));

            var screens = Run(FirstStart, "tab Encrypt", "tap btnNewChanel", "clip " + share, "tap btnPaste",
                "type txtChanelName eve", "tap btnNewChanel");

            Assert.Contains("[toast] This is an invalid Contact Key! Try again.", screens[8]);
            // The user stays on the new-contact screen after the refusal.
            Assert.Contains("==== CPNewChanel ====", screens[8]);
        }

        [Fact]
        public async Task NewKeyWrapsOnlyForItselfAndUpTo117Bytes()
        {
            Run();
            var encriptador = new Encriptador();
            Assert.True(await encriptador.NewKey("alice"));
            // A second key with an existing name is refused.
            Assert.False(await encriptador.NewKey("alice"));
            Assert.True(await encriptador.NewKey("bob"));
            var banco = new AcessoBanco();
            var alice = banco.GetKeybyName("alice");
            var contact = new MyChanel { Name = "al", PK = alice.PK };

            var wrapped = encriptador.Criptografar("alice", contact);

            Assert.Null(wrapped.erro);
            Assert.Equal("alice", encriptador.Descriptografar(wrapped.textoCripto, alice).TextoNormal);
            // Bob's key must not recover text wrapped for Alice's public key.
            Assert.NotEqual("alice", encriptador.Descriptografar(wrapped.textoCripto, banco.GetKeybyName("bob")).TextoNormal);
            // 58 characters pass and 59 fail, which fits two bytes per character: 116 bytes is
            // within 117 and 118 is not.
            Assert.Null(encriptador.Criptografar(new string('a', 58), contact).erro);
            Assert.NotNull(encriptador.Criptografar(new string('a', 59), contact).erro);
        }

        [Fact]
        public void KeysAndContactsAreFoundByTheirExactName()
        {
            Run();
            var banco = new AcessoBanco();
            banco.InsertKey(new KeysEcryptedSM { Name = "alice", DateCreate = DateTime.Now });
            banco.InsertChanel(new MyChanel { Name = "al", UserKeyName = "alice", DateCreate = DateTime.Now });
            banco.InsertChanel(new MyChanel { Name = "bo", UserKeyName = "bob", DateCreate = DateTime.Now });

            Assert.Equal("alice", banco.GetKeybyName("alice").Name);
            // "al" is a prefix of "alice", so a match here would mean partial matching.
            Assert.Null(banco.GetKeybyName("al"));
            Assert.Equal("bob", banco.GetChanelbyName("bo").UserKeyName);
            // Contacts are found by their own Name, not by UserKeyName.
            Assert.Null(banco.GetChanelbyName("alice"));
        }
    }
}
