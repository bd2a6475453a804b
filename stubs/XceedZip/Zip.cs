// Replacement for the zip part (Xceed.Zip) of the Xceed zip library, which no registry here
// serves. Only the members that the add-in calls, written on System.IO.Compression. It is not
// the maker's library and checks no licence.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Xceed.FileSystem;

namespace Xceed.Zip
{
    /// <summary>
    /// Holds the licence key that the caller sets; nothing reads it.
    /// </summary>
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }

    /// <summary>
    /// The zip archive in a disk file. The file is created when files are first copied into it.
    /// Entry names are written with '/' and read with either separator.
    /// </summary>
    public class ZipArchive
    {
        public ZipArchive(DiskFile file)
        {
            File = file;
        }

        public DiskFile File { get; }

        /// <summary>
        /// Returns the entries whose file name matches the wildcard pattern ('*' and '?'), from
        /// the archive's root only or from every folder when recursive.
        /// </summary>
        public AbstractFile[] GetFiles(bool recursive, string pattern)
        {
            var found = new List<AbstractFile>();
            if (!System.IO.File.Exists(File.FullName))
            {
                return found.ToArray();
            }
            var wildcard = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
            using (var zip = ZipFile.OpenRead(File.FullName))
            {
                foreach (var entry in zip.Entries)
                {
                    string name = entry.FullName.Replace('\\', '/');
                    int slash = name.LastIndexOf('/');
                    if ((slash < 0 || recursive) && wildcard.IsMatch(name.Substring(slash + 1)))
                    {
                        found.Add(new ZippedFile(File, entry.FullName));
                    }
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Extracts the entries below the folder, keeping their folders; an existing file is
        /// replaced only when replace is set.
        /// </summary>
        public void CopyFilesTo(DiskFolder folder, bool recursive, bool replace)
        {
            using (var zip = ZipFile.OpenRead(File.FullName))
            {
                foreach (var entry in zip.Entries)
                {
                    string name = entry.FullName.Replace('\\', '/');
                    if (name.EndsWith("/") || (!recursive && name.Contains("/")))
                    {
                        continue;
                    }
                    string target = Path.Combine(folder.FullName, name.Replace('/', Path.DirectorySeparatorChar));
                    if (System.IO.File.Exists(target) && !replace)
                    {
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }

    /// <summary>
    /// One entry of a zip archive, named by its full name within the archive.
    /// </summary>
    public class ZippedFile : AbstractFile
    {
        private readonly DiskFile m_zipFile;
        private readonly string m_name;

        public ZippedFile(DiskFile zipFile, string name)
        {
            m_zipFile = zipFile;
            m_name = name;
        }

        public override DateTime LastWriteDateTime => Read(entry => entry.LastWriteTime.DateTime);

        public override long Size => Read(entry => entry.Length);

        /// <summary>
        /// Returns a copy of the entry's data, so the archive is closed again at once.
        /// </summary>
        public override Stream OpenRead()
        {
            return Read(entry =>
            {
                var data = new MemoryStream();
                using (Stream stream = entry.Open())
                {
                    stream.CopyTo(data);
                }
                data.Position = 0;
                return (Stream)data;
            });
        }

        public override string ToString()
        {
            return m_name;
        }

        private T Read<T>(Func<ZipArchiveEntry, T> read)
        {
            using (var zip = ZipFile.OpenRead(m_zipFile.FullName))
            {
                return read(zip.GetEntry(m_name));
            }
        }
    }
}
