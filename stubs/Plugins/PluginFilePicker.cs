// Stand-in for Plugin.FilePicker (CrossFilePicker.Current): there is no file browser; it hands back the file a caller
// set, or null when none is set (the user cancelled), and records the types each pick allowed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData : IDisposable
    {
        public FileData(string filePath, string fileName)
        {
            FilePath = filePath;
            FileName = fileName;
        }

        public string FilePath { get; }

        public string FileName { get; set; }

        public byte[] DataArray => File.ReadAllBytes(FilePath);

        public Stream GetStream()
        {
            return File.OpenRead(FilePath);
        }

        /// <summary>
        /// Does nothing in this stub, unlike the real FileData, whose Dispose runs the dispose
        /// action given to its constructor.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }
}

namespace Plugin.FilePicker
{
    public class CrossFilePicker : IFilePicker
    {
        public static IFilePicker Current { get; set; } = new CrossFilePicker();

        // The file the user picks; null means the user cancels.
        public static string FileToPick { get; set; }

        // The allowed types of each pick, in order.
        public static List<string[]> Requests { get; } = new List<string[]>();

        public Task<FileData> PickFile(string[] allowedTypes = null)
        {
            lock (Requests)
            {
                Requests.Add(allowedTypes);
            }
            var path = FileToPick;
            return Task.FromResult(path == null ? null : new FileData(path, Path.GetFileName(path)));
        }
    }
}
