/*
 * Reads an exported package description in JSON into a DataTable and exposes that table's default
 * DataView. The table gets one row per node whose cadtype is assemblyFamily, componentFamily or
 * drawing, and can also get rows for .sldasm, .sldprt and .slddrw files found in the workspace's
 * UserFiles folder. Either setupWorkspace overload first builds sixteen columns with
 * setdatagridTable and then passes the JSON text to loadJsonInDataTable. That method deserializes
 * the text into the nested Root classes, fills rows, and records the package name and integration
 * type. Rows are added by position, so every Rows.Add call must list its values in the column
 * order set in setdatagridTable. parseAddedFilesInPackage relies on those columns, so it has to
 * run after a successful setup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;


using Newtonsoft.Json;
using Xceed.FileSystem;
using Xceed.Zip;

using sld3DExpExchangeAddin;

namespace sld3DExpExchangeAddin
{
    public class Workspace
    {
        private string m_currentWSLocalFolder;
        /// <summary>
        /// Set only by the stream overload of setupWorkspace, from the file's LastWriteDateTime
        /// formatted with the current culture, and read through strLastAccessTime.
        /// </summary>
        private string m_lastAccessTime;
        private string m_packageSize;
        private string m_packageName;
        private string m_packaDestTmpFolder;
        /// <summary>
        /// Filled from infra.integration at the end of loadJsonInDataTable.
        /// </summary>
        private string m_integrationType;  // CAD / NON-CAD

        private DataView m_dtWSView = null;
        private DataSet m_dtWSdataSet = null;
        /// <summary>
        /// Replaced on each call to loadJsonInDataTable.
        /// </summary>
        private Root m_JpkgInfo;    //jpkg infomraton in root and linked classes.
        /// <summary>
        /// After loading this is the table's DefaultView, a view over the same rows as DtWSData
        /// rather than a copy of them.
        /// </summary>
        public DataView DtWSView
        {
            get { return m_dtWSView; }
            set { m_dtWSView = value; }
        }
        /// <summary>
        /// Reads and writes the public field m_dtWSData, which is the same table that
        /// setdatagridTable and both loaders fill.
        /// </summary>
        public DataTable DtWSData
        {
            get { return m_dtWSData; }
            set { m_dtWSData = value; }
        }
        public string PackageName
        {
            get { return m_packageName; }
            set { m_packageName = value; }
        }
        public string CurrentWSLocalFolder
        {
            get { return m_currentWSLocalFolder; }
            set { m_currentWSLocalFolder = value; }
        }
        public string IntegrationType
        {
            get { return m_integrationType; }
            set { m_integrationType = value; }
        }
        public string PackaDestTmpFolder
        {
            get { return m_packaDestTmpFolder; }
            set { m_packaDestTmpFolder = value; }
        }
        public Dictionary<string, string > Dictionary_PkgFileName_FilePath
        {
            get { return m_Dictionary_pkgFileName_FilePath; }
            set { m_Dictionary_pkgFileName_FilePath = value; }
        }
        public Dictionary<string, string> Dictionary_WSDirectory_FileName_FilePath
        {
            get { return m_Dictionary_WSDirectory_FileName_FilePath; }
            set { m_Dictionary_WSDirectory_FileName_FilePath = value; }
        }
        public Dictionary<string, string> Dictionary_Added_FileName_FilePath
        {
            get { return m_Dictionary_Added_FileName_FilePath; }
            set { m_Dictionary_Added_FileName_FilePath = value; }
        }

        public Dictionary<string, string> Dictionary_Referances_FileName_FilePath
        {
            get { return m_Dictionary_Referances_FileName_FilePath; }
            set { m_Dictionary_Referances_FileName_FilePath = value; }

        }

        public string strLastAccessTime
        {
            get { return m_lastAccessTime; }
        }

        /// <summary>
        /// Starts with no columns; setdatagridTable defines them.
        /// </summary>
        public DataTable m_dtWSData = new DataTable();
        /// <summary>
        /// parseAddedFilesInPackage stores each added file here under its full path in lower case,
        /// with an empty value.
        /// </summary>
        public Dictionary<string, string> m_userFiles = new Dictionary<string, string>();//Key is "fileName", Value is "filePath"
        private HashSet<string> m_listDependencyFiles = new HashSet<string>();
        private HashSet<string> m_listAddedFiles = new HashSet<string>();
        private Dictionary<string, string> m_Dictionary_pkgFileName_FilePath = new Dictionary<string, string>();
        private Dictionary<string, string> m_Dictionary_WSDirectory_FileName_FilePath = new Dictionary<string, string>();
        private Dictionary<string, string> m_Dictionary_Added_FileName_FilePath = new Dictionary<string, string>();
        private Dictionary<string, string> m_Dictionary_Referances_FileName_FilePath = new Dictionary<string, string>();

        public Workspace()
        {
        }

        // In PDM case user added files will be in one location
        public void parseAddedFilesInPackage()
        {
            // Only the top level of UserFiles is scanned, and a missing folder leaves the table
            // unchanged.
            string strPath = CurrentWSLocalFolder + @"\UserFiles";
            if (!Directory.Exists(strPath))
                return;
            // GetFullPath makes each entry absolute, so the lowercase key stored in m_userFiles is
            // an absolute path.
            string[] fileEntries = Directory.GetFiles(strPath, "*.*", SearchOption.TopDirectoryOnly)
                                    .Select(x => Path.GetFullPath(x)).ToArray();
            foreach (string strFilePath in fileEntries)
            {
                string revision = "";
                string fileName = Path.GetFileName(strFilePath);
                string fileExtension = Path.GetExtension(fileName);
                fileExtension = fileExtension.ToLower();
                // The extension was lowercased above, so FILE.SLDPRT and file.sldprt both qualify;
                // files with any other extension are passed over.
                if (fileExtension == ".sldasm" ||
                    fileExtension == ".slddrw" ||
                    fileExtension == ".sldprt"
                    )
                {
                    string strPhid = "";
                    string status;
                    string action;
                    string comment;
                    status = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Skip);// "Skip";
                    action = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Added);//"Added";
                    comment = "";
                    string permissionForFileUpdate = "N";
                    string cadID = "";
                    string cad3DxmlHashCode = "";
                    string purpose_key = "";
                    // Values land by position: revision gets "NA", permission and Status both get
                    // the localized Added text, filePath gets the full path, rootnode gets "N",
                    // and Action gets the localized Skip text. A table without the sixteen columns
                    // makes this Rows.Add throw.
                    DtWSData.Rows.Add(fileName, "NA", action, action, fileExtension, strFilePath, permissionForFileUpdate,
                                strPhid, revision, cadID, cad3DxmlHashCode, false, "", status, comment, purpose_key);
                    string tmpKey = strFilePath.ToLower();
                    // Add throws ArgumentException when the path is already a key, for example
                    // when this method runs twice on one instance.
                    m_userFiles.Add(tmpKey, "");

                }
            }
            Array.Clear(fileEntries, 0, fileEntries.Length);
        }

        /// <summary>
        /// Case-insensitive match on three cadtype values: "Drawing" and "ASSEMBLYFAMILY" give
        /// true, while "component" gives false.
        /// </summary>
        private bool isUniqueCadTypeNode(string cadTypeIn)
        {
            bool bCheck = false;

            if (string.Compare(cadTypeIn, "assemblyFamily", StringComparison.OrdinalIgnoreCase) == 0)
            {
                bCheck = true;
            }
            if (string.Compare(cadTypeIn, "componentFamily", StringComparison.OrdinalIgnoreCase) == 0)
            {
                bCheck = true;
            }
            if (string.Compare(cadTypeIn, "drawing", StringComparison.OrdinalIgnoreCase) == 0)
            {
                bCheck = true;
            }
            return bCheck;
        }
        /// <summary>
        /// Walks every exportdata entry and every node in its mappinginfo. It adds one row per node
        /// whose cadtype passes isUniqueCadTypeNode and whose purpose key is not exclude. A null
        /// exportdata or nodes list throws here, and the setupWorkspace callers catch that and
        /// report it.
        /// </summary>
        private void loadJsonInDataTable(string jsonText)
        {
            m_JpkgInfo = JsonConvert.DeserializeObject<Root>(jsonText);
            PackageName = m_JpkgInfo.packagename;
            // Every JSON row gets this localized Skip text, which ends up in the Action column.
            string status = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Skip);
            foreach (Exportdata nodeData in m_JpkgInfo.exportdata)
            {
                foreach (Node node in nodeData.mappinginfo.nodes)
                {

                    string cadtype = node.info.cadtype;
                    // Nodes with no cadtype, or with any type other than the three accepted ones,
                    // get no row.
                    if (String.IsNullOrEmpty(cadtype) || !isUniqueCadTypeNode(cadtype))
                        continue;

                    string fileName = node.info.filename;
                    string perm = node.purpose;
                    string purpose_key = node.purposekey;
                    string revision = "";
                    // A filename without an extension gives an empty string here, so the row's
                    // fileExtension is empty.
                    string fileExtension = Path.GetExtension(fileName);
                    fileExtension = fileExtension.ToLower();

                    string rootNode = node.rootnode;
                    string filePath = "";
                    string phid = node.phid;
                    string cadID = node.info.cadid;
                    string cad3DxmlHashCode = node.info.hashcode;
                    string strStatusOther = "";
                    string actualRevision = node.info.rev;

                    //Updated the permissions to have purpose in Readonly, Edit.
                    if (!String.IsNullOrEmpty(purpose_key) && !String.IsNullOrEmpty(perm))
                    {
                        // The purpose key only counts when purpose is also non-empty, so a node
                        // with purposekey "exclude" but an empty purpose is kept. With purposekey
                        // "readonly" the permission becomes the localized ReadOnly text; any other
                        // key keeps purpose as it is.
                        string readonlyperm = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ReadOnly);// "Readonly";
                        if (string.Compare(purpose_key, "readonly", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            perm = readonlyperm;
                        }
                        else if (string.Compare(purpose_key, "exclude", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            continue;  // Not adding the "Exclude" purpose files in the package, 
                                       // these were causing the issue in post processing while preparing the package.
                        }
                    }

                    // Values land by position against setdatagridTable: node.info.rev goes to
                    // revision, purpose to permission, the empty revision variable to Status, the
                    // empty strStatusOther to MD5, and the Skip text to Action. filePath is always
                    // empty for these rows.
                    DtWSData.Rows.Add(fileName, actualRevision, perm, revision, fileExtension, filePath, rootNode,
                                phid, cadID, cad3DxmlHashCode, strStatusOther, false, "", status, "", purpose_key);
                }
            }
            DtWSView = DtWSData.DefaultView;
            // A DataTable can belong to only one DataSet, so a second load on the same instance
            // throws when the table is added to the new set.
            m_dtWSdataSet = new DataSet();
            m_dtWSdataSet.Tables.Add(DtWSData);
            // A null infra throws here, after the rows have already been added.
            IntegrationType = m_JpkgInfo.infra.integration;
        }

        /// <summary>
        /// Defines the sixteen columns in the order every Rows.Add call relies on. Adding a column
        /// name that already exists throws, so this runs once per Workspace; both setupWorkspace
        /// overloads call it before loading.
        /// </summary>
        private void setdatagridTable()
        {
            DtWSData.Columns.Add("fileName", typeof(string));
            DtWSData.Columns.Add("revision", typeof(string));//revision is empty if the version is "base" or "Latest" is used
            DtWSData.Columns.Add("permission", typeof(string)); //Ex: (Edit, Read).
            DtWSData.Columns.Add("Status", typeof(string));//Empty or Error or Success
            DtWSData.Columns.Add("fileExtension", typeof(string));
            DtWSData.Columns.Add("filePath", typeof(string)); //Ex: (Generic, SubCategory)
            DtWSData.Columns.Add("rootnode", typeof(string));
            DtWSData.Columns.Add("phid", typeof(string));
            DtWSData.Columns.Add("cadid", typeof(string));
            DtWSData.Columns.Add("hashcode", typeof(string));
            DtWSData.Columns.Add("MD5", typeof(string));
            DtWSData.Columns.Add("IsSelected", typeof(bool));
            DtWSData.Columns.Add("StatusOther", typeof(string));
            DtWSData.Columns.Add("Action", typeof(string));
            DtWSData.Columns.Add("Comment", typeof(string));
            DtWSData.Columns.Add("purpose_key", typeof(string));  //readonly, edit, exclude
        }
        /// <summary>
        /// Returns true once the mapping file has been read into the table; false when it is
        /// missing or cannot be loaded.
        /// </summary>
        public bool setupWorkspace(string filePathMappingInfo)
        {
            bool bReturn = false;

            // Returns before the columns are created, so a missing file leaves DtWSData with no
            // columns.
            if (!File.Exists(filePathMappingInfo))
                return bReturn;
            setdatagridTable();
            try
            {
                // Reads the text as UTF-8 unless a byte order mark names another encoding.
                StreamReader stgData = new StreamReader(filePathMappingInfo, Encoding.UTF8, true);
                string strDataFromJpgk = stgData.ReadToEnd();
                stgData.Close();
                loadJsonInDataTable(strDataFromJpgk);
                bReturn = true;
            }
            catch (Exception ex)
            {
                // The error is only shown to the user, and any rows added before it stay in the
                // table.
                System.Windows.Forms.MessageBox.Show(ex.Message,  "");
            }
            return bReturn;
        }
        /// <summary>
        /// Records the file's last write time and size, warns when the package version does not
        /// look like 1.0, and then loads the text the same way as the path overload.
        /// </summary>
        public bool setupWorkspace(AbstractFile jsonFileAbstract)
        {
            bool bReturn = false;

            Stream jsonStream = null;
            // These are recorded before the size check, so even an empty package updates
            // strLastAccessTime.
            m_lastAccessTime = jsonFileAbstract.LastWriteDateTime.ToString();
            m_packageSize = jsonFileAbstract.Size.ToString();
            jsonStream = jsonFileAbstract.OpenRead();
            // A zero-size package closes the stream and returns false before any columns are
            // created.
            if (jsonFileAbstract.Size == 0 || jsonStream == null)
            {
                jsonStream?.Close();
                return bReturn;
            }

            setdatagridTable();
            try
            {
                StreamReader streamReader = new StreamReader(jsonStream);
                string strDataFromJpgk = streamReader.ReadToEnd();
                streamReader.Close();

                // Empty text returns false with no message, and the columns stay defined.
                if (!String.IsNullOrEmpty(strDataFromJpgk))
                {
                    // The raw text is split on commas and scanned from the last fragment
                    // backwards, stopping at the first fragment that contains "version". The
                    // warning is skipped only if that fragment also contains "1.0". Text ending in
                    // "version": "1.0"} skips the warning, while "version": "2.0"} shows it, and
                    // so does text with no "version" at all.
                    string[] propertyStrings = strDataFromJpgk.Split(',');
                    bool bShowWarningMessageVersio = true;
                    for (int in_key = propertyStrings.Length - 1; in_key >= 0; in_key--)
                    {
                        propertyStrings[in_key] = propertyStrings[in_key].Trim();
                        string propertyName = propertyStrings[in_key];
                        if (propertyName.Contains("version"))
                        {
                            if (propertyName.Contains("1.0"))
                            {
                                bShowWarningMessageVersio = false;
                            }
                            break;
                        }
                    }
                    if (bShowWarningMessageVersio)
                    {
                        // A false answer stops the load and returns false; a true or null result
                        // goes on to loadJsonInDataTable.
                        bool? rest =
                        Notifier.ShowDialog(
                            MainWindowWpf.ResString.GetResourceString(ResourceStrings.WARN_HIGHER_PKG_VERSION),
                                                                MainWindowWpf.ResString.GetResourceString(ResourceStrings.WARN_HIGHER_PKG_VERSION_MSG),
                                                                Notifier.Type.QUESTION_WARNING, "SOLIDWORKS", BackDialogStyle.None);
                        if (rest == false)
                            return bReturn;
                    }


                    loadJsonInDataTable(strDataFromJpgk);
                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                // Read and load errors are shown in a message box, and the method then returns
                // false.
                System.Windows.Forms.MessageBox.Show(ex.Message, "SOLIDWORKS");
            }

            return bReturn;
        }
        #region json structure
        /// <summary>
        /// Properties match the JSON keys by name, and Json.NET leaves absent keys null. The loader
        /// reads cadid, rev, cadtype, hashcode and filename from this class.
        /// </summary>
        public class Info
        {
            public string cadid { get; set; }
            public string rev { get; set; }
            public string keyforfilesync { get; set; }
            public string macroceStamp { get; set; }
            public string cadtype { get; set; }
            public string hashcode { get; set; }
            public string ceStamp { get; set; }
            public string title { get; set; }
            public string type { get; set; }
            public string uuid { get; set; }
            public string familyid { get; set; }//Empty in case of Drawings
            public string filename { get; set; }

            public string relativefilepath { get; set; } //Empty in case of Document tree, contains context path on Collab Space.
            public string itemid { get; set; }     // empty in case of document tree
        }

        /// <summary>
        /// The loader reads purpose, purposekey, phid and rootnode, plus the nested info; a node
        /// without info throws when its cadtype is read.
        /// </summary>
        public class Node
        {
            public string purpose { get; set; }
            public string purposekey { get; set; }  // readonly, edit, exclude
            public string phid { get; set; }
            public string rootnode { get; set; }
            public Info info { get; set; }
        }

        public class Instance
        {
            public string parent { get; set; }
            public string phid { get; set; }
            public string rowid { get; set; }
        }

        public class Structure
        {
            public string parent { get; set; }
            public string phid { get; set; }
        }

        /// <summary>
        /// nodes holds the entries that loadJsonInDataTable turns into rows.
        /// </summary>
        public class Mappinginfo
        {
            public string mapping { get; set; }
            public List<Node> nodes { get; set; }
            public List<Instance> instances { get; set; }
            public List<string> additionallinks { get; set; }
            public List<Structure> structure { get; set; }
        }

        public class Item
        {
            public string displayName { get; set; }
            public string contextId { get; set; }
            public string serviceId { get; set; }
            public string objectId { get; set; }
        }

        public class Expandinput
        {
            public List<Item> items { get; set; }
        }

        public class Exportdata
        {
            public Mappinginfo mappinginfo { get; set; }
            public Expandinput expandinput { get; set; }
        }

        public class Infra
        {
            public string url3DSpace { get; set; }
            public string securitycontext { get; set; }
            public string integration { get; set; }
            public string tenantid { get; set; }
            public string lang { get; set; }
        }

        /// <summary>
        /// Top of the hierarchy: exportdata, then mappinginfo, then nodes, then info. packagename
        /// becomes PackageName and infra.integration becomes IntegrationType; the version warning
        /// in setupWorkspace scans the raw text rather than this property.
        /// </summary>
        public class Root
        {
            public List<Exportdata> exportdata { get; set; }
            public string folderpath { get; set; }
            public string packagename { get; set; }
            public Infra infra { get; set; }
            public string version { get; set; }
        }
        #endregion json structure
    }

}
