using System;
using System.IO;
using TALBEZO.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(TALBEZO.Terminal.ToastTerminal))]
[assembly: Dependency(typeof(TALBEZO.Terminal.CaminhoBancoTerminal))]
[assembly: Dependency(typeof(TALBEZO.Terminal.SaveTerminal))]

namespace TALBEZO.Terminal
{
    /// <summary>The app's platform side on a terminal, as the Android project is on a phone.</summary>
    public static class Program
    {
        public static void Main()
        {
            Forms.Init();
            Forms.LoadApplication(new App());
        }
    }

    public class ToastTerminal : IToast
    {
        public void Show(string message) => Console.Out.WriteLine($"[toast] {message}");
    }

    public class CaminhoBancoTerminal : ICaminhoBanco
    {
        public string GetCaminho(string nomeArquivoBanco) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), nomeArquivoBanco);
    }

    public class SaveTerminal : ISave
    {
        public void Save(string filename, string contentType, MemoryStream stream, ref string path)
        {
            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
            File.WriteAllBytes(path, stream.ToArray());
        }

        /// <summary>Shows the file as a viewer would: its path and size, and the text of a .txt.</summary>
        public void View(string filename)
        {
            var file = new FileInfo(filename);
            Console.Out.WriteLine($"[view] {file.FullName} ({file.Length} bytes)");
            if (file.Extension.Equals(".txt", StringComparison.OrdinalIgnoreCase))
                Console.Out.WriteLine(File.ReadAllText(file.FullName));
        }
    }
}
