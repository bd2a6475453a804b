using System;
using System.Linq;
using System.Windows;
using Xceed.Zip;
using Xceed.FileSystem;
using System.IO;

namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// Wraps one package archive. getMappingInfoAbstract must succeed first, since setupWorkspace
    /// and extractZip use the archive and mapping list it stores.
    /// </summary>
    public class XcdZip
    {

        private AbstractFile[] m_arrMappingInfo;
        private DiskFile m_zipDiskFile;
        private ZipArchive m_zipArchive=null;
        private ZippedFile m_ZippedFile;
        private string mappingInfoPath="";
        private Workspace m_currentWorkspace;

        public string MappingInfoPath
        {
            get { return mappingInfoPath; }
            set { this.mappingInfoPath = value;}
        }

        public Workspace CurrentWorkspace
        {
            get { return m_currentWorkspace; }
            set { m_currentWorkspace = value; }
        }
        /// <summary>
        /// Creates a zip file containing the files of the given folder
        /// </summary>
        /// <param name="strZipFolder">localworkspace</param>
        /// <param name="strZipFile">localworkspaceName</param>
        public static void compress(string strZipFolder, string strZipFile)
        {
            try
            {
                // The Xceed license key is set before any Xceed object is created. The same
                // assignment is repeated in getMappingInfoAbstract so either entry point can run
                // first.
                Licenser.LicenseKey = "XCEED-ZIP-LICENSE-KEY";

                DiskFolder sFldToZip = new DiskFolder(strZipFolder);
                ZipArchive newZip = new ZipArchive(new DiskFile(strZipFile));
                // Errors are shown in a message box and thrown on, so the caller does not go on
                // as if the archive was written.
                sFldToZip.CopyFilesTo(newZip, true, true);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "SOIDLWORKS");
                throw;
            }
        }

        /// <summary>
        /// Find the Mapping Info File and replace the MappingInfoPath with the abstractpath of mapping info file
        /// (If called from an abstract function the function will fetch the mapping info)
        /// </summary>
        /// <param name="strZipFile"> Sldpkg with absolute path </param>
        public bool getMappingInfoAbstract(String strZipFile)
        {
            bool retVal = false;
            Licenser.LicenseKey = "XCEED-ZIP-LICENSE-KEY";
            m_zipDiskFile = new DiskFile(strZipFile);
            
            // A constructor never returns null, so the else branch below never runs. Failures on
            // this line throw out of the method instead of returning false.
            m_zipArchive = new ZipArchive(m_zipDiskFile);
            if (m_zipArchive != null)
            {
                debugMessage("New Zip instance created for => " + strZipFile);
            }
            else
            {
                debugMessage("Zip instance null!");
                return retVal;
            }

            m_ZippedFile = new ZippedFile(m_zipDiskFile, strZipFile); 

            // The search is recursive and matches only files named MappingInfo.json, so other
            // JSON files in the package are not counted.
            m_arrMappingInfo = m_zipArchive.GetFiles(true, "MappingInfo.json");

            // Only exactly one match is accepted. Zero or several leave MappingInfoPath unchanged
            // and return false.
            if ((m_arrMappingInfo.Length == 0))
            {
                debugMessage("MappingInfo.json not available");
                return retVal;
            }

            else if ((m_arrMappingInfo.Length > 1))
            {
                // Found Multiple JSON files
                debugMessage("multiple MappingInfo.json found in package");
                return retVal;
            }
            else if ((m_arrMappingInfo.Length == 1))
            {
                // found one JSON, keep its path
                MappingInfoPath = m_arrMappingInfo[0].ToString();
                retVal = true;
            }
            
            return retVal;
        }


        /// <summary>
        /// Create Workspace root based on the folder structure and name passed
        /// </summary>
        /// <returns></returns>
        public bool setupWorkspace()
        {
            bool retVal = false;
            // This reads the array stored by getMappingInfoAbstract and throws
            // NullReferenceException if that method was never called. After a failed lookup the
            // length is not 1, so this returns false without creating a workspace.
            if ((m_arrMappingInfo.Length == 1))
            {
                CurrentWorkspace = new Workspace();

                retVal = CurrentWorkspace.setupWorkspace(m_arrMappingInfo[0]);//workspace name , parsing json to get the workspace name
            }
            return retVal;
        }

        /// <summary>
        /// Create Directory if doesnot exist along the path
        /// </summary>
        /// <param name="strDestFolderPath">Path to create Directory</param>
        /// <returns>true if success</returns>
        private bool createDir(String strDestFolderPath)
        {
            // An existing folder counts as success. Only a failed CreateDirectory returns false,
            // after two message boxes.
            bool retVal = true;
            // Create destination folder first
            if (!System.IO.Directory.Exists(strDestFolderPath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(strDestFolderPath);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Faild_to_create_Workspace_Folder) + " " + strDestFolderPath);
                    System.Windows.Forms.MessageBox.Show(ex.Message, "SOIDLWORKS");
                    retVal = false;
                }
            }

            return retVal;

        }
        /// <summary>
        /// Extacts the zip file in specific Workspace path
        /// </summary>
        /// <param name="workspaceFolder"> WorkspaceFolder : full path of the workspace folder </param>
        /// <param name="workspaceName"> Name of the Workspace, this will create the subfolder</param>
        /// <returns>The Outpath folder</returns>
        public string extractZip(string workspaceFolder, string workspaceName)
        {
            try
            {
                // The root folder is created first so a failure there is reported for the root
                // path, not for the combined path.
                if (!createDir(workspaceFolder))
                {
                    return "";
                }

                // Plain concatenation: workspaceFolder must end with a separator. For example
                // "C:\ws\" + "A" gives "C:\ws\A", but "C:\ws" + "A" gives "C:\wsA".
                string strOutpath = workspaceFolder + workspaceName;

                if (!createDir(strOutpath))
                {
                    return "";
                }

                // Extract all
                DiskFolder fldExtract = new DiskFolder(strOutpath);
                // Extraction overwrites existing files (the replace flag is true) and uses the
                // archive opened by getMappingInfoAbstract. Errors here are reported as an invalid
                // package and return "".
                m_zipArchive.CopyFilesTo(fldExtract, true, true);
                return strOutpath;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Selected SLDPKG is not valid : " + ex.Message, "SOIDLWORKS");
            }
            return "";
        }
        // Debug

        private static string m_strLogFileName = "";

        /// <summary>
        /// Logs only when SwAddin.FEEDBACK_LOG is set.
        /// </summary>
        private static void debugMessage(String DbgMsg)
        {
            if (SwAddin.FEEDBACK_LOG)
            {
                addLogEntry(DbgMsg);
            }
        }

        public static void addLogEntry(String strLogMsg)
        {
            try
            {
                StreamWriter sw = null;

                // A relative file name, so the log lands in the process's current directory.
                if (string.IsNullOrEmpty(m_strLogFileName))
                {
                    m_strLogFileName = "FeedbackClient.log";
                }

                // The file is opened in append mode for each message, so each entry is written and
                // closed right away. Any I/O error is silently ignored.
                sw = new StreamWriter(m_strLogFileName, true);
                if (null != sw)
                {
                    sw.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "> ");
                    sw.WriteLine(strLogMsg);
                    sw.Close();
                }
            }
            catch
            {
            }
        }

    }
}
