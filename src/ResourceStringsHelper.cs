using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// Reads the add-in's string table, shipped inside the DLL as Resources\&lt;langDIR&gt;.txt: one
    /// line per ResourceStrings member, holding its number, its name and its text, separated by
    /// tabs. Texts are looked up by the member's number.
    /// </summary>
    public class ResourceStringsHelper
    {
        /// <summary>
        /// The language of the string table, also the name of the host's language folder.
        /// </summary>
        public static string langDIR = "english";

        private readonly Dictionary<int, string> m_strings = new Dictionary<int, string>();

        /// <param name="owner">The panel that shows the texts; one table serves every panel.</param>
        public ResourceStringsHelper(MainWindowWpf owner)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("sld3DExpExchangeAddin.Resources." + langDIR + ".txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split(new[] { '\t' }, 3);
                    m_strings[int.Parse(fields[0])] = fields[2];
                }
            }
        }

        public string GetResourceString(ResourceStrings id)
        {
            return m_strings[(int)id];
        }
    }
}
