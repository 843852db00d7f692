// Stand-in for Plugin.FilePicker (the system file dialog): asks on the console for a path.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.FilePicker
{
    public class FileData
    {
        public string FileName { get; set; }
        public byte[] DataArray { get; set; }
    }

    public class CrossFilePicker
    {
        public static CrossFilePicker Current { get; } = new CrossFilePicker();

        /// <summary>An empty line cancels the dialog and gives null.</summary>
        public Task<FileData> PickFile()
        {
            Console.WriteLine("Pick a file (path, empty: cancel):");
            var path = Console.ReadLine();
            if (string.IsNullOrEmpty(path))
                return Task.FromResult<FileData>(null);
            return Task.FromResult(new FileData { FileName = Path.GetFileName(path), DataArray = File.ReadAllBytes(path) });
        }
    }
}
