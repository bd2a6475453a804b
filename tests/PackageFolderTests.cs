/*
 * Tests the search that lists a package's CAD files and the dictionary extension that renames a
 * package entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using sld3DExpExchangeAddin;
using Xunit;

namespace sld3DExpExchangeAddin.Tests
{
    /// <summary>
    /// Opening a package lists its CAD files; renaming a package moves its entry.
    /// </summary>
    public class PackageFolderTests
    {
        [Fact]
        public void OpenPackageFindsPartsAssembliesAndDrawingsInSubfolders()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "sub", "deeper"));
            try
            {
                // The text file and the JSON file sit among the CAD files to show they are
                // skipped, and a.SLDPRT checks an upper-case extension.
                foreach (string file in new[] { "a.SLDPRT", "sub/b.sldasm", "sub/deeper/c.slddrw", "notes.txt", "sub/MappingInfo.json" })
                {
                    File.WriteAllText(Path.Combine(folder, file), "");
                }

                // The pattern spells out both cases of each extension, and results are compared by
                // file name only, so full paths and order do not matter.
                var found = Utils.GetFiles(folder, "\\.SLDPRT|\\.sldprt|\\.SLDASM|\\.sldasm|\\.SLDDRW|\\.slddrw", SearchOption.AllDirectories);

                Assert.Equal(new[] { "a.SLDPRT", "b.sldasm", "c.slddrw" }, found.Select(Path.GetFileName).OrderBy(name => name));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RenameMovesTheValueToTheNewKey()
        {
            var packages = new Dictionary<string, string> { { "Pump", "C:\\ws\\Pump" }, { "Valve", "C:\\ws\\Valve" } };

            packages.renameKey("Pump", "Pump 2");

            // The old key must be gone and the other entry left as it was.
            Assert.Equal(new[] { "Pump 2", "Valve" }, packages.Keys.OrderBy(key => key));
            Assert.Equal("C:\\ws\\Pump", packages["Pump 2"]);
        }

        [Fact]
        public void RenameOfAMissingPackageThrowsAndChangesNothing()
        {
            var packages = new Dictionary<string, string> { { "Pump", "C:\\ws\\Pump" } };

            // Renaming a key that is absent must throw before the dictionary is touched; the next
            // lines check that the one existing entry survives unchanged.
            Assert.Throws<KeyNotFoundException>(() => packages.renameKey("Valve", "Valve 2"));
            Assert.Equal("C:\\ws\\Pump", packages.Single(pair => pair.Key == "Pump").Value);
            Assert.Single(packages);
        }
    }
}
