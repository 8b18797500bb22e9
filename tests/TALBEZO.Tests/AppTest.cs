using System;
using System.IO;
using System.Linq;
using Rg.Plugins.Popup.Services;
using TALBEZO.Terminal;
using Xunit;

namespace TALBEZO.Tests
{
    /// <summary>
    /// Starts the program as TALBEZO.Terminal does, on typed commands, with an empty data folder
    /// (HOME, set to a scratch folder by test.runsettings).
    /// </summary>
    public abstract class AppTest
    {
        protected const string FirstStart = "type txtPass abcdef\ntap btnNewPass";
        protected const string Unlock = "type txtPass abcdef\ntap btnPassCheck";

        protected static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        protected AppTest()
        {
            Assert.Equal("talbezo-tests", Path.GetFileName(Home));
            // Mono keeps its key store (.config) open for the whole process: everything else goes.
            foreach (var entry in new DirectoryInfo(Directory.CreateDirectory(Home).FullName).GetFileSystemInfos())
                if (entry is DirectoryInfo folder && folder.Name != ".config")
                    folder.Delete(true);
                else if (entry is FileInfo file)
                    file.Delete();
            PopupNavigation.Instance.PopAllAsync();
            Xamarin.Essentials.Clipboard.SetTextAsync(null);
        }

        /// <summary>Runs the program on these lines, then quit; returns what each command printed,
        /// index 0 being the first screen.</summary>
        protected static string[] Run(params string[] lines)
        {
            var output = new StringWriter();
            var (stdin, stdout) = (Console.In, Console.Out);
            Console.SetIn(new StringReader(string.Join("\n", lines) + "\nquit\n"));
            Console.SetOut(output);
            try
            {
                Program.Main();
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
            }
            return output.ToString().Split(new[] { "\n> " }, StringSplitOptions.None);
        }

        /// <summary>The public key that the share sheet got.</summary>
        protected static string SharedKey(string[] screens) =>
            string.Concat(screens).Split('\n').SkipWhile(line => !line.StartsWith("[share] Share My Public Key")).ElementAt(3).Trim();

        /// <summary>Makes the keys, shares the first and adds it as the contact "al".</summary>
        protected static void KeysAndContact(params string[] keys)
        {
            var publicKey = SharedKey(Run(FirstStart, string.Concat(keys.Select(k => $"tap btnNewKey\ntype txtKeyName {k}\ntap btnNewKey\n")),
                "row 1", "tap 1 btnShare"));
            Run(Unlock, "tab Encrypt", "tap btnNewChanel", "clip " + publicKey, "tap btnPaste",
                "type txtChanelName al", "tap btnNewChanel");
        }
    }
}
