using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// Helpers that list files in a folder, either filtered by a regex on the extension or by one
    /// or more wildcard patterns.
    /// </summary>
    public static class Utils
    {
        // searchPatternExpression is a regular expression matched against the file extension.
        // Return an Empty collection if no file is matching the criteria
        public static IEnumerable<string> GetFiles(string path,
                               string searchPatternExpression = "",
                               SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // An empty pattern matches every extension, so the default lists all files. The regex
            // is unanchored, so "sld" also matches ".sldprt" and ".sldasm".
            Regex reSearchPattern = new Regex(searchPatternExpression, RegexOptions.IgnoreCase);
            return Directory.EnumerateFiles(path, "*", searchOption).Where(file =>
                      reSearchPattern.IsMatch(Path.GetExtension(file)));
        }

        // return files based on multiple search patterns files
        public static IEnumerable<string> GetFiles(string path, string[] searchPatterns,
                                      SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // Patterns run in parallel, so the result order is not stable. A file matching two
            // patterns appears twice.
            return searchPatterns.AsParallel()
                .SelectMany(searchPattern =>
                    Directory.EnumerateFiles(path, searchPattern, searchOption));
        }

    }
}
