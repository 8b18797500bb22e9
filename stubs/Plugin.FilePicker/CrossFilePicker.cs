// Stand-in for the Plugin.FilePicker package (not served here): the picker asks for a file path
// on the console; an empty line, or a path with no file, cancels.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
        }

        public string FilePath { get; }

        public string FileName { get; }

        public Stream GetStream() => File.OpenRead(FilePath);
    }
}

namespace Plugin.FilePicker
{
    public class CrossFilePicker
    {
        public static CrossFilePicker Current { get; } = new CrossFilePicker();

        public Task<FileData> PickFile(string[] allowedTypes = null)
        {
            Console.Out.WriteLine("Pick a file (its path; an empty line cancels):");
            var path = Console.In.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(path))
                return Task.FromResult<FileData>(null);
            if (!File.Exists(path))
            {
                Console.Out.WriteLine($"No such file: {path}");
                return Task.FromResult<FileData>(null);
            }
            return Task.FromResult(new FileData(Path.GetFullPath(path)));
        }
    }
}
