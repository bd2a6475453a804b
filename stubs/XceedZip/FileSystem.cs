// Replacement for the file-system part (Xceed.FileSystem) of the Xceed zip library, which no
// registry here serves. Only the members that the add-in calls, written on System.IO.
using System;
using System.IO;

namespace Xceed.FileSystem
{
    /// <summary>
    /// A file in a folder or in an archive.
    /// </summary>
    public abstract class AbstractFile
    {
        public abstract DateTime LastWriteDateTime { get; }

        public abstract long Size { get; }

        public abstract Stream OpenRead();
    }

    /// <summary>
    /// A file on disk, such as a zip archive.
    /// </summary>
    public class DiskFile
    {
        public DiskFile(string fullName)
        {
            FullName = Path.GetFullPath(fullName);
        }

        public string FullName { get; }
    }

    /// <summary>
    /// A folder on disk.
    /// </summary>
    public class DiskFolder
    {
        public DiskFolder(string fullName)
        {
            FullName = Path.GetFullPath(fullName);
        }

        public string FullName { get; }

        /// <summary>
        /// Adds every file below the folder to the archive, named by its path relative to the
        /// folder with '/' between folders. The archive file is created when it does not exist.
        /// </summary>
        public void CopyFilesTo(Xceed.Zip.ZipArchive archive, bool recursive, bool replace)
        {
            string root = FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            SearchOption option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            using (var zip = System.IO.Compression.ZipFile.Open(archive.File.FullName, System.IO.Compression.ZipArchiveMode.Update))
            {
                foreach (string file in Directory.GetFiles(FullName, "*", option))
                {
                    string name = file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/');
                    var entry = zip.GetEntry(name);
                    if (entry != null)
                    {
                        if (!replace)
                        {
                            continue;
                        }
                        entry.Delete();
                    }
                    System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zip, file, name);
                }
            }
        }
    }
}
