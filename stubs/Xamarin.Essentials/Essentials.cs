// Stand-in for the device calls of Xamarin.Essentials, whose served netstandard build throws
// NotImplementedInReferenceAssemblyException for them. Secure storage is a file in the user's
// folder, the cache a folder beside it, the clipboard is kept in memory, and share and browser
// print what they are handed, as the phone's share sheet or browser would receive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static string StorePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".securestorage");

        static Dictionary<string, string> Read() =>
            File.Exists(StorePath)
                ? File.ReadAllLines(StorePath).Select(line => line.Split('\t'))
                    .ToDictionary(p => p[0], p => Encoding.UTF8.GetString(Convert.FromBase64String(p[1])))
                : new Dictionary<string, string>();

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            var values = Read();
            values[key] = value;
            // Each value is only base64-encoded in a plain file, whereas Xamarin.Essentials keeps
            // secure storage encrypted by the platform; every call here also rewrites the whole
            // file.
            File.WriteAllLines(StorePath,
                values.Select(p => p.Key + "\t" + Convert.ToBase64String(Encoding.UTF8.GetBytes(p.Value))));
            return Task.CompletedTask;
        }
    }

    public static class FileSystem
    {
        public static string CacheDirectory =>
            Directory.CreateDirectory(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".cache")).FullName;
    }

    public static class Clipboard
    {
        static string text;

        public static bool HasText => !string.IsNullOrEmpty(text);

        public static Task<string> GetTextAsync() => Task.FromResult(text);

        public static Task SetTextAsync(string text)
        {
            Clipboard.text = text;
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.Out.WriteLine($"[share] {request.Title}:{Environment.NewLine}{request.Text}");
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.Out.WriteLine($"[share] {request.Title}: {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Console.Out.WriteLine($"[browser] {uri}");
            return Task.CompletedTask;
        }
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Gives the machine's name, whereas Xamarin.Essentials gives the device's model.
        /// </summary>
        public static string Model => Environment.MachineName;
    }

    public static class ExperimentalFeatures
    {
        /// <summary>
        /// The names are dropped, whereas Xamarin.Essentials records which features are enabled.
        /// </summary>
        public static void Enable(params string[] featureNames)
        {
        }
    }
}
