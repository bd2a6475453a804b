/*
 * Reads and writes registry values under software\<root>\<version>\<subkey>. The root name comes
 * from an optional reg.ini next to the host executable, falls back to "solidworks", and is cached
 * in a static field shared by all instances. A read tries HKCU and then HKLM for version
 * "solidworks 2000", then tries HKCU alone for older versions from 2012 down to 2006, and returns
 * the first non-null value. GetIntValue parses that value as an integer, and SetValue always
 * writes to HKCU under the current version.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace sld3DExpExchangeAddin
{
    public class TbReg
    {
        /// <summary>
        /// These three parts build every registry path, and the constructor fixes _version to
        /// "solidworks 2000".
        /// </summary>
        private string _appname;
        private string _version;
        private string _subkey;

        public TbReg(string sSubKey)
        {
            _appname = getRootRegistryName();
            _version = "solidworks 2000";
            _subkey = sSubKey;
        }

        /// <summary>
        /// An empty value means the root is not resolved yet; once it is set, it stays non-empty,
        /// so the reg.ini lookup runs once per process.
        /// </summary>
        private static string sRootRegistryName = "";

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key,
        string def, StringBuilder retVal, int size, string filePath);

        private string getRootRegistryName()
        {
            if (String.IsNullOrEmpty(sRootRegistryName))
            {
                sRootRegistryName = "solidworks";
                Process process = Process.GetCurrentProcess();
                // MainModule is the host process's executable, so reg.ini is looked for beside it,
                // not beside the add-in assembly.
                string dirName = Path.GetDirectoryName(process.MainModule.FileName);
                string filePath = dirName + "\\reg.ini";

                if (File.Exists(filePath))
                {

                    StringBuilder outBuf = new StringBuilder(255);
                    // Reads OEMREGISTRYNAME from section OEMNAME; a value longer than the buffer
                    // comes back truncated.
                    GetPrivateProfileString("OEMNAME", "OEMREGISTRYNAME", "", outBuf, 255, filePath);

                    string rootName = outBuf.ToString();
                    // The empty default fails this length test, so a reg.ini without the key
                    // leaves "solidworks" as the root.
                    if (rootName.Length > 3)
                    {
                        sRootRegistryName = rootName;
                    }
                }
            }
            return sRootRegistryName;
        }

        /// <summary>
        /// Looks only in HKCU for the named older version. It returns true only when the value
        /// exists; if the key exists but the value does not, oKeyValue is set to null.
        /// </summary>
        bool GetPreviousVersionKey(string sPreviousVersion, string sKeyName, bool bReadOnly, ref object oKeyValue)
        {
            string sKey = "software\\" + _appname + "\\" + sPreviousVersion + "\\" + _subkey;
            string path = @sKey;
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(path, !bReadOnly);
            if (rk != null)
            {
                oKeyValue = rk.GetValue(@sKeyName);
                rk.Close();
                if (oKeyValue != null)
                {
                    return true;
                }
            }
            return false;
        }

        private object GetVersionKey(string sKeyName, bool bReadOnly)
        {
            RegistryKey rk = null;
            object oRes = null;

            string sKey = "software\\" + _appname + "\\" + _version + "\\" + _subkey;
            // Any exception, such as being refused access when opening a key for writing, is
            // caught here and the method returns null.
            try
            {
                string path = @sKey;
                rk = Registry.CurrentUser.OpenSubKey(path, !bReadOnly);
                if (rk != null)
                {
                    oRes = rk.GetValue(@sKeyName);
                    rk.Close();
                    if (oRes != null)
                    {
                        return oRes;
                    }
                }

                // HKLM is consulted only for the current version; the older versions below are
                // read from HKCU alone.
                rk = Registry.LocalMachine.OpenSubKey(path, !bReadOnly);
                if (rk != null)
                {
                    oRes = rk.GetValue(@sKeyName);
                    rk.Close();
                    if (oRes != null)
                    {
                        return oRes;
                    }
                }

                // Versions are tried newest first, so a value under "solidworks 2012" wins over
                // the same name under "solidworks 2011".
                if (GetPreviousVersionKey("solidworks 2012", sKeyName, bReadOnly, ref oRes))
                {
                    return oRes;
                }
                if (GetPreviousVersionKey("solidworks 2011", sKeyName, bReadOnly, ref oRes))
                {
                    return oRes;
                }
                if (GetPreviousVersionKey("solidworks 2010", sKeyName, bReadOnly, ref oRes))
                {
                    return oRes;
                }
                if (GetPreviousVersionKey("solidworks 2009", sKeyName, bReadOnly, ref oRes))
                {
                    return oRes;
                }
                if (GetPreviousVersionKey("solidworks 2008", sKeyName, bReadOnly, ref oRes))
                {
                    return oRes;
                }
                if (GetPreviousVersionKey("solidworks 2007", sKeyName, bReadOnly, ref oRes))
                {
                    return oRes;
                }
                if (GetPreviousVersionKey("solidworks 2006", sKeyName, bReadOnly, ref oRes))
                {
                    return oRes;
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        public bool GetIntValue(string sKeyName, ref int nValue)
        {
            object oVal = GetVersionKey(sKeyName, true);
            if (oVal != null)
            {
                try
                {
                    // For example, "42" sets nValue to 42 and returns true, while "abc" returns
                    // false and sets nValue to 0. If no value is found at all, nValue keeps the
                    // caller's value.
                    return Int32.TryParse(oVal.ToString(), out nValue);
                }
                catch (Exception ex)
                {
                }
            }
            return false;
        }

        public void SetValue(string sKeyName, string sValue)
        {
            string sKey = "software\\" + _appname + "\\" + _version + "\\" + _subkey;
            // Writes go only to HKCU under the current version, which is where reads look first,
            // so the next read returns this value instead of any HKLM or older-version value.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(sKey, true);
            if (rk == null)
            {
                rk = Registry.CurrentUser.CreateSubKey(sKey);
            }
            // The value is stored as a string; GetIntValue parses it back into an integer.
            rk.SetValue(@sKeyName, sValue);
            rk.Close();
        }
    }
}
