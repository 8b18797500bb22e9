/*
 * Drives the whole app through typed commands, one scenario per test, and checks what each command
 * printed: first-password rules, unlocking, changing the password, naming keys, turning a shared
 * public key into a contact, text and file encryption for that contact, erasing after a
 * confirmation, and the help and rating links. Each Run starts the program afresh on the same data
 * folder, so a later Run in a test sees the password, keys and files an earlier one stored, while
 * the base constructor empties that folder, except .config, before every test. Screen k holds what
 * the k-th command printed, screen 0 being the one shown at start.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TALBEZO.Tests
{
    public class JobTests : AppTest
    {
        [Fact]
        public void FirstPasswordNeedsSixCharacters()
        {
            // Screens 1, 3 and 5 follow the three taps: with an empty field, with five characters
            // and with six.
            var screens = Run("tap btnNewPass", "type txtPass abcde", "tap btnNewPass", "type txtPass abcdef", "tap btnNewPass");

            Assert.Contains("==== PassNeed ====", screens[1]);
            // The five characters are gone and the field shows its placeholder, which now holds
            // the rule; Field prints a placeholder in brackets only when the text is empty.
            Assert.Contains("Entry txtPass: (Minimun of 06 characters!)", screens[3]);
            Assert.Contains("[toast] Password created!", screens[5]);
            // Brackets mark the current tab, so after the new password the Decrypt tab is the one
            // shown.
            Assert.Contains("Tabs: [Decrypt]  Encrypt", screens[5]);
        }

        [Fact]
        public void UnlockTakesOnlyTheStoredPassword()
        {
            // Stores abcdef as the password, so the next Run opens on the PassCheck page.
            Run(FirstStart);

            // Commands count as type 1, tap 2, back 3, then Unlock's two lines as 4 and 5, since
            // Run joins its lines with newlines and each line is one command.
            var screens = Run("type txtPass zzzzzz", "tap btnPassCheck", "back", Unlock);

            Assert.Contains("==== PassCheck ====", screens[0]);
            Assert.Contains("[toast] Wrong password!", screens[2]);
            // After back the wrong text is gone and the error stands as the field's placeholder.
            Assert.Contains("Entry txtPass: (Wrong password!)", screens[3]);
            Assert.Contains("[toast] Good to go!", screens[5]);
            Assert.Contains("Tabs: [Decrypt]  Encrypt", screens[5]);

            // A stored password that can't be read unlocks nothing.
            File.WriteAllText(Path.Combine(Home, ".securestorage"), "garbled\n");
            // Screen 2 is the tap, screen 1 being the type command; with the store file holding a
            // line that has no tab, even a fresh six-letter text is refused.
            Assert.Contains("[toast] Wrong password!", Run("type txtPass qqqqqq", "tap btnPassCheck")[2]);
        }

        [Fact]
        public void ChangingThePasswordNeedsTheCurrentOne()
        {
            // FirstStart takes screens 1 and 2, so the two btnPassNew taps are screens 6 and 8:
            // the first with zzzzzz as the current password, the second with abcdef.
            var screens = Run(FirstStart, "tap Settings", "type txtPass zzzzzz", "type txtPassNew ghijkl",
                "tap btnPassNew", "type txtPass abcdef", "tap btnPassNew");

            Assert.Contains("[toast] Wrong Existing Password!", screens[6]);
            Assert.Contains("[toast] Password changed!", screens[8]);
            // A fresh Run unlocks with the new password, so the change was stored.
            Assert.Contains("[toast] Good to go!", Run("type txtPass ghijkl", "tap btnPassCheck")[2]);
        }

        [Fact]
        public void KeysNeedANewName()
        {
            // As in KeysAndContact, a key is made by tap, type name, tap; here screen 4 is the
            // second tap with no name, 6 makes alice, 9 tries alice again and 11 makes bob.
            var screens = Run(FirstStart, "tap btnNewKey", "tap btnNewKey", "type txtKeyName alice", "tap btnNewKey",
                "tap btnNewKey", "type txtKeyName alice", "tap btnNewKey", "type txtKeyName bob", "tap btnNewKey");

            Assert.Contains("Entry txtKeyName: (You need to fill the key name!)", screens[4]);
            Assert.Contains("[toast] Key created!", screens[6]);
            Assert.Contains("[toast] You already has a key with this name!", screens[9]);
            var rows = screens[11];
            Assert.Contains("==== CPKeyList ====", rows);
            // The marker of row 2 falls between the two names, so alice holds row 1 and bob row 2.
            Assert.True(rows.IndexOf("alice") < rows.IndexOf("Row 2:") && rows.IndexOf("Row 2:") < rows.IndexOf("bob"));
        }

        [Fact]
        public void SharedKeyBecomesAContact()
        {
            // The share tap in row 1 prints the public key, and SharedKey picks it out three lines
            // below the share header.
            var publicKey = SharedKey(Run(FirstStart, "tap btnNewKey", "type txtKeyName alice", "tap btnNewKey", "row 1", "tap 1 btnShare"));

            // Screen 5 is a save with nothing pasted, 9 a save of the text notakey, 12 the save of
            // the real key, and 16 a second contact under the same name al.
            var screens = Run(Unlock, "tab Encrypt", "tap btnNewChanel", "tap btnNewChanel", "clip notakey", "tap btnPaste",
                "type txtChanelName al", "tap btnNewChanel", "clip " + publicKey, "tap btnPaste", "tap btnNewChanel",
                "tap btnNewChanel", "type txtChanelName al", "tap btnPaste", "tap btnNewChanel");

            Assert.Contains("Editor txtChanel: (You need to paste the Contact Key!)", screens[5]);
            Assert.Contains("[toast] This is an invalid Contact Key! Try again.", screens[9]);
            Assert.Contains("[toast] Contact Key Create!", screens[12]);
            // The contact list shows a row once the key is saved.
            Assert.Contains("Row 1:", screens[12]);
            Assert.Contains("[toast] You already have a Contact Key whit this name!", screens[16]);
        }

        [Fact]
        public void TextEncryptedForAContactDecryptsWithItsKey()
        {
            // Makes the key alice and the contact al, which holds alice's public key.
            KeysAndContact("alice");

            // A text that is no cipher for the key is refused; a cipher for another key is too, when Mono's
            // RSA refuses its padding (about two times in three).
            var screens = Run(Unlock, "tab Encrypt", "row 1", "tap 1 btnView", "type txtPlainText meet at noon",
                "tap btnTradutor", "tap btnCopy", "back", "tab Decrypt", "row 1", "tap 1 btnView", "tap btnTradutor",
                "tap btnPaste", "tap btnTradutor", "type txtEncriptado bWVldCBhdCBub29u", "tap btnTradutor");

            // Screen 7 encrypts for the contact, 13 decrypts with nothing pasted, 15 decrypts the
            // copied cipher back to the text and 17 tries an input that is no cipher for the key.
            Assert.Contains("[toast] Ecrypted!", screens[7]);
            Assert.Contains("(First paste some text in here!)", screens[13]);
            Assert.Contains("Editor txtPlainText: meet at noon (read-only)", screens[15]);
            Assert.Contains("Editor txtPlainText: This text was not written in the selected key. Try another key!", screens[17]);
        }

        [Fact]
        public void FilesEncryptedForAContactDecryptToTheSameBytes()
        {
            KeysAndContact("alice");
            var inputs = Directory.CreateDirectory(Path.Combine(Home, "inputs")).FullName;
            var notes = Path.Combine(inputs, "notes.txt");
            File.WriteAllText(notes, "line one\nline two\n");
            var photo = Path.Combine(inputs, "photo.png");
            // Each byte is i times 7 cut to eight bits, so i = 37 gives 259, stored as 3, and the
            // pattern repeats every 256 bytes.
            var bytes = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(photo, bytes);
            var encryptedNotes = Path.Combine(Home, "TALBEZOFileEncrypted.notes.txt");
            // The notes' cipher is expected in the home folder and the photo's in the cache
            // folder; both paths are picked later as inputs for decryption.
            var encryptedPhoto = Path.Combine(Home, ".cache", "TALBEZOFileEncrypted.photo.txt");

            // Leaving the page deletes its output; the plain scratch copy is gone already.
            Run(Unlock, "tab Encrypt", "row 1", "tap 1 btnDocumentEcripted", "tap btnfileSelect", notes, "tap btnTradutor", "back");
            Assert.False(File.Exists(Path.Combine(Home, "PARTIAL.txt")));
            Assert.False(File.Exists(encryptedNotes));

            // The path line after a btnfileSelect tap is read by the picker inside that tap, not
            // as a command, so it adds no screen: 10 is the share, 14 picks the plain photo, 17
            // views the notes, and 20 and 21 view and share the photo.
            var screens = Run(Unlock, "tab Encrypt", "row 1", "tap 1 btnDocumentEcripted",
                "tap btnfileSelect", notes, "tap btnTradutor", "tap btnfileSelect", photo, "tap btnTradutor", "tap btnShare",
                "tab Decrypt", "row 1", "tap 1 btnDocumentDecripted", "tap btnfileSelect", photo,
                "tap btnfileSelect", encryptedNotes, "tap btnTradutor", "tap btnFileView",
                "tap btnfileSelect", encryptedPhoto, "tap btnTradutor",
                "tap btnFileView", "tap btnShare");

            Assert.Contains($"[share] Share Encrypted File: {encryptedPhoto}", screens[10]);
            // Decryption takes only a .txt, so the plain photo is refused and the error shows as
            // the placeholder.
            Assert.Contains("Entry txtFilePath: (Wrong file format! .txt only)", screens[14]);
            // The 18 bytes are the two lines of nine characters each, newline included, and the
            // text is printed because the result ends in .txt.
            Assert.Contains($"[view] {Home}/.cache/TALBEZOFileDecrypted.notes.txt (18 bytes)\nline one\nline two\n", screens[17]);
            var decrypted = Path.Combine(Home, ".cache", "TALBEZOFileDecrypted.photo.png");
            Assert.Contains($"[view] {decrypted} (3000 bytes)", screens[20]);
            // On the decrypt page the share hands on the decrypted file.
            Assert.Contains($"[share] Share Encrypted File: {decrypted}", screens[21]);
            Assert.Equal(bytes, File.ReadAllBytes(decrypted));

            // A second press keeps nothing back from leaving the page, which deletes the result.
            Run(Unlock, "row 1", "tap 1 btnDocumentDecripted", "tap btnfileSelect", encryptedPhoto,
                "tap btnTradutor", "tap btnTradutor", "back");
            // Unlock leaves the Decrypt tab current, so row 1 is the contact there; after two
            // presses and back, the decrypted photo is deleted.
            Assert.False(File.Exists(decrypted));
        }

        [Fact]
        public void ErasingAKeyOrAContactAsksFirst()
        {
            KeysAndContact("alice");

            // Each No or Yes line answers the alert inside the tap before it, so screens 4 and 8
            // are refused erasures and 5 and 9 accepted ones; only Yes, the alert's accept button,
            // confirms.
            var screens = Run(Unlock, "row 1", "tap 1 btnErase", "No", "tap 1 btnErase", "Yes",
                "tab Encrypt", "row 1", "tap 1 btnErase", "No", "tap 1 btnErase", "Yes");

            Assert.Contains("[alert] Erase Key!: Would you like to erase this key? (Yes/No)", screens[4]);
            // After No the key alice is still listed.
            Assert.Contains("alice", screens[4]);
            Assert.DoesNotContain("Row 1:", screens[5]);
            Assert.Contains("[alert] Erase Contact Key!: Would you like to erase this contact key? (Yes/No)", screens[8]);
            Assert.Contains("Row 1:", screens[8]);
            Assert.DoesNotContain("Row 1:", screens[9]);
            // Screen 2 of a fresh Run shows no key row, so the erasure was stored.
            Assert.DoesNotContain("Row 1:", Run(Unlock)[2]);
        }

        [Fact]
        public void HelpAndStarOpenTheirAddresses()
        {
            // A tap by name finds a button with that StyleId or a toolbar item with that text;
            // screens 3 and 4 follow the two taps.
            var screens = Run(FirstStart, "tap Help", "tap Star");

            Assert.Contains("[browser] http://www.helpdesk.example/talbezo/", screens[3]);
            Assert.Contains("[toast] Please, helps us improve by rating the app.", screens[4]);
            // Star shows a toast and then opens the store page in the same step.
            Assert.Contains("[browser] https://play.google.com/store/apps/details?id=com.example.TALBEZO", screens[4]);
        }
    }
}
