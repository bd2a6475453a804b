/*
 * Registers SwAddin through its COM registration function, checks the add-in key under the machine
 * hive and the startup key under the user hive, both named by the class GUID, then unregisters and
 * expects both keys to be gone.
 */
using Microsoft.Win32;
using sld3DExpExchangeAddin;
using Xunit;

namespace sld3DExpExchangeAddin.Tests
{
    /// <summary>
    /// Registering the add-in as COM registration does, and removing it again. Mono keeps its
    /// registry in files; the test removes the host's keys that it made.
    /// </summary>
    public class RegistrationTests
    {
        [Fact]
        public void RegisterWritesTheAddinKeysAndUnregisterRemovesThem()
        {
            // The GUID is wrapped in braces to match the form used in the key names.
            string guid = "{" + typeof(SwAddin).GUID + "}";
            string addinKey = "SOFTWARE\\SolidWorks\\Addins\\" + guid;
            string startupKey = "Software\\SolidWorks\\AddInsStartup\\" + guid;
            // Recording whether the host keys existed beforehand lets the cleanup remove only
            // parent keys that this test created.
            bool hostInMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE\\SolidWorks") != null;
            bool hostInUser = Registry.CurrentUser.OpenSubKey("Software\\SolidWorks") != null;
            try
            {
                SwAddin.RegisterFunction(typeof(SwAddin));

                using (RegistryKey addin = Registry.LocalMachine.OpenSubKey(addinKey))
                using (RegistryKey startup = Registry.CurrentUser.OpenSubKey(startupKey))
                {
                    Assert.Equal("3DEXPERIENCE Exchange", addin.GetValue("Title"));
                    Assert.StartsWith("Work with a package of content", (string)addin.GetValue("Description"));
                    // The startup key's default value is expected to be 0.
                    Assert.Equal(0, startup.GetValue(null));
                }

                SwAddin.UnregisterFunction(typeof(SwAddin));

                Assert.Null(Registry.LocalMachine.OpenSubKey(addinKey));
                Assert.Null(Registry.CurrentUser.OpenSubKey(startupKey));
            }
            finally
            {
                if (!hostInMachine)
                {
                    // Passing false makes the delete quiet when the key is already missing.
                    Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\SolidWorks", false);
                }
                if (!hostInUser)
                {
                    Registry.CurrentUser.DeleteSubKeyTree("Software\\SolidWorks", false);
                }
            }
        }
    }
}
