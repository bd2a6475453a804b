/*
 * Tests the package archive code against real zip files kept in a per-instance temporary folder,
 * which the constructor creates and Dispose deletes with its contents; xUnit builds a new instance
 * for each test, so every test starts with an empty folder. The export test stages nested files,
 * compresses them and reads the result back with System.IO.Compression. The import tests build
 * packages with MakePackage and expect exactly one MappingInfo.json entry to be accepted, with its
 * path recorded.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using sld3DExpExchangeAddin;
using Xunit;

namespace sld3DExpExchangeAddin.Tests
{
    /// <summary>
    /// Export zips the staged package; import and update first check the chosen package file.
    /// </summary>
    public class PackageArchiveTests : IDisposable
    {
        /// <summary>
        /// A random name under the temporary path keeps parallel classes and runs from sharing a
        /// folder.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public PackageArchiveTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void CompressWritesEveryFileUnderItsRelativePath()
        {
            string staged = Path.Combine(m_folder, "staged");
            Directory.CreateDirectory(Path.Combine(staged, "sub", "deeper"));
            File.WriteAllText(Path.Combine(staged, "top.sldasm"), "assembly");
            File.WriteAllText(Path.Combine(staged, "sub", "deeper", "part.sldprt"), "part");
            string package = Path.Combine(m_folder, "out.sldpkg");

            XcdZip.compress(staged, package);

            using (var zip = ZipFile.OpenRead(package))
            {
                // Names are sorted because entry order is not part of the contract; the expected
                // names show that the staged folder itself is left out and that separators are
                // stored as '/'.
                Assert.Equal(new[] { "sub/deeper/part.sldprt", "top.sldasm" }, zip.Entries.Select(entry => entry.FullName).OrderBy(name => name));
                using (var reader = new StreamReader(zip.GetEntry("sub/deeper/part.sldprt").Open()))
                {
                    Assert.Equal("part", reader.ReadToEnd());
                }
            }
        }

        [Fact]
        public void PackageWithOneMappingInfoAndOtherJsonIsAccepted()
        {
            // Only one entry is named MappingInfo.json, so the other JSON file must not count as a
            // second one.
            string package = MakePackage(".XCADExchange/MappingInfo.json", "files/part.sldprt", "files/other.json");

            var zip = new XcdZip();

            Assert.True(zip.getMappingInfoAbstract(package));
            Assert.Equal(".XCADExchange/MappingInfo.json", zip.MappingInfoPath);
        }

        [Theory]
        [InlineData("files/part.sldprt")]
        [InlineData(".XCADExchange/MappingInfo.json", "old/MappingInfo.json")]
        public void PackageWithoutOrWithSeveralMappingInfosIsRefused(params string[] entries)
        {
            var zip = new XcdZip();

            Assert.False(zip.getMappingInfoAbstract(MakePackage(entries)));
            // After a refusal the path is expected to be an empty string, not null.
            Assert.Equal("", zip.MappingInfoPath);
        }

        private string MakePackage(params string[] entries)
        {
            // A random name lets one test make several packages in the same folder.
            string package = Path.Combine(m_folder, Path.GetRandomFileName() + ".sldpkg");
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                foreach (string entry in entries)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                    {
                        // Every entry gets the same small content because these tests only look at
                        // entry names.
                        writer.Write("{}");
                    }
                }
            }
            return package;
        }
    }
}
