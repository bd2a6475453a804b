/*
 * Backs a WPF control that lists local packages, loads one into a grid with a status for each
 * file, and lets the user add, remove, rename, delete and export. Package names and folders come
 * from the XML list kept by XmlWorkspaceInfo and from a scan of the workspace root; both feed
 * m_dicWrkspsName_FldrPath, which drives the open-package menu. Opening a package runs
 * loadWorkspaceInGrid, then enumAddedFileRefs before enumAddedFiles, then updateUICount. The
 * current package, folder paths, resource helper and status strings are static, so every instance
 * shares them. The constructor must fill the status strings before any package loads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using Label = System.Windows.Controls.Label;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Mouse = System.Windows.Input.Mouse;
using Panel = System.Windows.Controls.Panel;

namespace sld3DExpExchangeAddin
{
    public partial class MainWindowWpf : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// A static label used as a signal: any change to its IsEnabled fires
        /// LblTempUiUpdater_IsEnabledChanged, which reloads the open package. Because it is public
        /// and static, no instance of this control is needed to raise it. UserControl_Loaded
        /// subscribes the handler and UserControl_Unloaded removes it.
        /// </summary>
        public static Label lblTempUiUpdater = new Label();
        /// <summary>
        /// Routed commands for the three split buttons. Their names match the SplitButton..._Button
        /// handlers further down, which run the folder browse, add-file and open-folder actions.
        /// </summary>
        public static RoutedUICommand SplitButtonOpenWorkspaceCommand = new RoutedUICommand("Split Button", "SplitButtonOpenWorkspaceCommand", typeof(MainWindowWpf));
        public static RoutedUICommand SplitButtonAddFilesCommand = new RoutedUICommand("Add Files", "SplitButtonAddFilesCommand", typeof(MainWindowWpf));
        public static RoutedUICommand SplitButtonPackageFolderCommand = new RoutedUICommand("Package Button", "SplitButtonPackageFolderCommand", typeof(MainWindowWpf));
        /// <summary>
        /// Package names shown in the open menu. enumXMLWorkspaces rebuilds the list from the
        /// dictionary keys each time it runs, and SplitButtonOpenWorkspaceCommand_Button appends to
        /// it.
        /// </summary>
        readonly List<string> m_listWSfolders = new List<string>();
        /// <summary>
        /// Maps each known package name to its folder and is the central registry here; its Count
        /// becomes ImportPackageCount. Keys use the default, case-sensitive comparer.
        /// enumXMLWorkspaces never clears it, so entries collect across calls, and only the delete
        /// paths remove them.
        /// </summary>
        readonly Dictionary<string, string> m_dicWrkspsName_FldrPath = new Dictionary<string, string>();
        /// <summary>
        /// Thumbnail cache keyed by the lower-cased file path, filled by cell_MouseEnter.
        /// closePackage and a successful reloadWorkspace clear it, so thumbnails of files that were
        /// replaced are fetched again.
        /// </summary>
        readonly Dictionary<string, BitmapImage> m_Dictionary_FilePath_Image = new Dictionary<string, BitmapImage>();
        /// <summary>
        /// Name of the open package. The open handlers compare it with the chosen name to refuse
        /// opening the same package twice, and rename uses it as the old name.
        /// </summary>
        public static string WrkspaceName;
        /// <summary>
        /// Set from the registry value "beta" in UserControl_Loaded; it decides whether the Update
        /// and Insert Into menu items are visible.
        /// </summary>
        static bool betaTest = false;
        /// <summary>
        /// Set from the registry value "DragDrop"; when false, dgvSelectedWrkSpc_PreviewMouseDown
        /// starts no drag.
        /// </summary>
        static bool m_DragDrop = true;
        static int m_importPackageCount = 0;

        /// <summary>
        /// Path of the row under the pointer, recorded by cell_MouseEnter and sent as the drag
        /// payload by dgvSelectedWrkSpc_PreviewMouseDown. Leaving a cell does not clear it.
        /// </summary>
        private string cell_MouseEnterFilePath = "";
        /// <summary>
        /// Static, so the static helpers (registry, folder and MD5 methods) can fetch localized
        /// message text. The constructor assigns it before anything else reads it.
        /// </summary>
        public static ResourceStringsHelper ResString
        {
            get { return m_resString; }
            set { m_resString = value; }
        }
        /// <summary>
        /// Localized status and label texts, filled once in the constructor.
        /// loadFilePathAndMD5InGrid writes these exact strings into the Status column, and other
        /// code compares Status against them, so matching depends on both sides using the same
        /// resource lookup.
        /// </summary>
        public static string FOR_EDIT;
        public static string ADDED;
        public static string UNCHANGED;
        public static string MODIFIED;
        public static string MODIFIEDSTAR;
        public static string READONLY;
        public static string DELETED;
        public static string ADDEDREF;
        public static string RENAME;
        public static string FILENAME;
        public static string STATUS;
        public static string CANCEL;
        public static string SEARCH;
        public static string UPDATE;
        public static string DELETE;
        public static string CLOSE;
        public static string EXPORT;
        public static string REVISION;
        public static string OPEN;
        public static string OpenContainFolder;
        public static string Check_References;
        public static string Remove;
        public static string InFolder;
        public static string Comment;
        public static string EXCLUDED;
        /// <summary>
        /// Initial items of the open-package menu, added when OpenWorkspaceMenu is first read.
        /// enumXMLWorkspaces clears the menu's Items before adding the real package names, so these
        /// entries last only until its first run.
        /// </summary>
        private readonly List<XcdMenuItem> _list = new List<XcdMenuItem>
        {
            new XcdMenuItem
            {
                Header = "Recent Workspace",
                ReturnData = "Recent",
            },
            new XcdMenuItem
            {
                Header = "ws2",
                ReturnData = "ws2"
            },
        };

        private readonly List<XcdMenuItem> _listSWFiles = new List<XcdMenuItem>
        {
            new XcdMenuItem
            {
                Header = "Recent Files",
                ReturnData = "Recent"
            },
            new XcdMenuItem
            {
                Header = "ws2",
                ReturnData = "ws2"
            },
        };

        /// <summary>
        /// Created only when the hosting process has no WPF Application yet. OnExplicitShutdown
        /// keeps that Application alive when its windows close, so dialogs opened later can still
        /// run.
        /// </summary>
        private Application m_App = null;
        private static ResourceStringsHelper m_resString = null;
        /// <summary>
        /// Both menus are created lazily by the OpenWorkspaceMenu and AddFilesMenu getters. Code
        /// that reads these fields directly needs the getter to have run first.
        /// </summary>
        private ContextMenu m_openWorkspaceMenu = null;
        private ContextMenu m_AddFilesMenu = null;
        /// <summary>
        /// Root folder that holds the packages. getWorkspaceFolder sets it when the folder exists
        /// or was just created, and setWorkspaceFolder sets it too. getWorksXMLPath builds the XML
        /// path from it.
        /// </summary>
        private static string m_workspaceFolderpath = null;
        private static string m_workspaceXmlPath = null;
        /// <summary>
        /// The open package; null means none is open and the top panel is shown. It is static,
        /// exposed through CurrentWS, and every handler that acts on rows checks it for null first.
        /// </summary>
        private static Workspace m_curWrkSpc;
        private BackDialogStyle m_backDlgStyle;
        /// <summary>
        /// Owner window for Notifier dialogs. UserControl_Loaded and UserControl_MouseEnter fill it
        /// lazily from Application.Current.MainWindow.
        /// </summary>
        public Window m_parentWindow;
        /// <summary>
        /// Order matters here. The status strings are resolved before InitializeComponent;
        /// getresourceStrings must come after it because it writes to named controls. The workspace
        /// root and the XML list are then prepared before the Loaded event enumerates packages.
        /// </summary>
        public MainWindowWpf()
        {
            ResString = new ResourceStringsHelper(this);
            ADDED = ResString.GetResourceString(ResourceStrings.Added);
            UNCHANGED = ResString.GetResourceString(ResourceStrings.Unchanged);
            MODIFIED = ResString.GetResourceString(ResourceStrings.Modified);
            // Marks a file that is open in the CAD session with unsaved changes, e.g. "Modified"
            // becomes "Modified*". updateUICount counts no status under this text.
            MODIFIEDSTAR = ResString.GetResourceString(ResourceStrings.Modified) + "*";
            READONLY = ResString.GetResourceString(ResourceStrings.ReadOnly);
            DELETED = ResString.GetResourceString(ResourceStrings.Deleted);
            ADDEDREF = ResString.GetResourceString(ResourceStrings.Added_Reference);
            RENAME = ResString.GetResourceString(ResourceStrings.ToolTip_RenameOK);
            FILENAME = ResString.GetResourceString(ResourceStrings.FileName);
            STATUS = ResString.GetResourceString(ResourceStrings.Status);
            CANCEL = ResString.GetResourceString(ResourceStrings.ToolTip_RenameCancel);
            SEARCH = ResString.GetResourceString(ResourceStrings.Search);
            UPDATE = ResString.GetResourceString(ResourceStrings.Update);
            DELETE = ResString.GetResourceString(ResourceStrings.Delete);
            CLOSE = ResString.GetResourceString(ResourceStrings.Close);
            EXPORT = ResString.GetResourceString(ResourceStrings.Export);
            REVISION = ResString.GetResourceString(ResourceStrings.Revision);
            Check_References = ResString.GetResourceString(ResourceStrings.Check_References);
            Remove = ResString.GetResourceString(ResourceStrings.Remove);
            OPEN = ResString.GetResourceString(ResourceStrings.Open);
            OpenContainFolder = ResString.GetResourceString(ResourceStrings.Open_Containing_Folder);
            InFolder = ResString.GetResourceString(ResourceStrings.InFolder);
            Comment = ResString.GetResourceString(ResourceStrings.Comment);
            EXCLUDED = ResString.GetResourceString(ResourceStrings.Excluded);
            InitializeComponent();
            // Binding paths in the markup resolve against this control, for example the
            // OpenWorkspaceMenu and AddFilesMenu properties.
            DataContext = this;
            getresourceStrings();
            ToolTip = null;
            // The returned path is not used. The call is made for its effects: the registry
            // default is written when missing, the root folder is created and
            // m_workspaceFolderpath is set.
            getWorkspaceFolder();
            var xmlWorkspaceInfo = new XmlWorkspaceInfo();
            // XmlWorkspaceInfo returns the path of the package list file, creating it when needed.
            // enumXMLWorkspaces loads from this path.
            m_workspaceXmlPath = xmlWorkspaceInfo.createWorkspaceListXML();
            if (Application.Current == null)
            {
                m_App = new Application();
                m_App.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }
        }

        #region DropDownCodeStub
        /// <summary>
        /// Rebuilds the open-package menu. It merges the XML entries into the dictionary and
        /// removes XML entries whose folder is gone. Names already in the dictionary keep the
        /// folder recorded first. It then prunes empty subfolders of the root and adds one menu
        /// item per dictionary key, followed by the browse item.
        /// </summary>
        private void enumXMLWorkspaces()
        {
            OpenWorkspaceMenu.Items.Clear();
            m_listWSfolders.Clear();
            try
            {
                var _xmlDoc_ws = new XmlDocument();
                _xmlDoc_ws.Load(m_workspaceXmlPath);
                foreach (XmlNode _xmlnode_main in _xmlDoc_ws.DocumentElement.ChildNodes)
                {
                    // A missing attribute yields null through ?. instead of throwing. A null
                    // folder path fails Directory.Exists below, so such an entry is deleted by
                    // name.
                    string strName = _xmlnode_main.Attributes["Name"]?.InnerText;
                    string strpath = _xmlnode_main.Attributes["FolderPath"]?.InnerText;
                    // The XML entry is dropped while the loop walks the document that was already
                    // loaded. The current pass just skips it, and the dictionary is not touched.
                    if (!Directory.Exists(strpath))
                    {
                        //Delete node from XML
                        var xmlWorkspaceInfo = new XmlWorkspaceInfo();
                        xmlWorkspaceInfo.deleteWorkspace(strName);
                        continue;
                    }

                    if (!m_dicWrkspsName_FldrPath.ContainsKey(strName))
                    {
                        try
                        {
                            m_dicWrkspsName_FldrPath.Add(strName, strpath);
                        }
                        catch (ArgumentException)
                        {
                            MessageBox.Show(strName + ResString.GetResourceString(ResourceStrings.Workspace_exists), ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange));
                        }
                    }
                }

                try
                {
                    // Runs on every enumeration. An exception here is reported on its own, so the
                    // XML merge above still counts as done.
                    removeEmptyDirectory(getWorkspaceFolder());
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange));
            }

            // The menu comes from the dictionary, not the XML alone. Packages added by
            // enumDiskWorkspaces or opened by path therefore appear too, even after the XML load
            // fails.
            foreach (var kvp in m_dicWrkspsName_FldrPath)
            {
                m_listWSfolders.Add(kvp.Key);
                addOpenWorkspaceMenu(kvp.Key, kvp.Key);
            }
            addOpenWorkspaceMenuBFF();
        }

        /// <summary>
        /// Returns the control to its no-package state, then refreshes the menu and shows the top
        /// panel. ItemsSource must be cleared before Items.Clear, because WPF throws
        /// InvalidOperationException when Items is changed while an ItemsSource is bound.
        /// </summary>
        private void closePackage()
        {
            m_Dictionary_FilePath_Image.Clear();
            dgvSelectedWrkSpc.ItemsSource = null;
            dgvSelectedWrkSpc.Items.Clear();
            m_curWrkSpc = null;
            tbWrkSpcName.Text = "";
            enumXMLWorkspaces();
            showTopPanel();
        }

        /// <summary>
        /// Rebuilds the open package from its folder and recomputes every status. It returns false
        /// when nothing is open, when the folder no longer loads (the package is then closed after
        /// an error dialog) or on any exception (message, then close). Every add, replace and
        /// export path calls it to refresh the grid.
        /// </summary>
        private bool reloadWorkspace()
        {
            var blnRet = false;
            if (m_curWrkSpc == null) return blnRet;
            // Captured before m_curWrkSpc is cleared below, since the reload needs the folder and
            // nothing else holds it.
            var folderpath = m_curWrkSpc.CurrentWSLocalFolder;

            //-reload the workspace
            dgvSelectedWrkSpc.ItemsSource = null;
            dgvSelectedWrkSpc.Items.Clear();
            m_curWrkSpc = null;
            try
            {
                if (!loadWorkspaceInGrid(folderpath))
                {

                    Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Invalid_PKG), ResString.GetResourceString(ResourceStrings.Invalid_PKG_MSG), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                    closePackage();
                    return blnRet;
                }

                // References come first. enumAddedFiles subtracts the reference dictionary that
                // this call fills, so a reference file would otherwise be listed as a plain Added
                // file.
                enumAddedFileRefs();
                enumAddedFiles();
                updateUICount();
                // Rebuilds the Add Files menu, so a file just copied into the package drops out of
                // the open-file list.
                addOpenFileNames();

                // Grid height is the available height less the 125 px top row and a further 65 px.
                // For example, an ActualHeight of 700 gives 510.
                dgvSelectedWrkSpc.Height = GridTop.ActualHeight - 125 - 65;
                SpTopOut.Visibility = Visibility.Collapsed;
                GridTop.RowDefinitions[0].Height = new GridLength(0);
                tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Status_updated);
                m_Dictionary_FilePath_Image.Clear();
                tslabel_StatusTop.Text = ResString.GetResourceString(ResourceStrings.Imported_Packages) + " : " + ImportPackageCount;
                blnRet = true;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                closePackage();
            }
            return blnRet;
        }
        #endregion
        /// <summary>
        /// Looks only at the immediate subfolders of startLocation. A subfolder with no files at
        /// any depth is deleted together with its empty children. A missing or empty startLocation
        /// throws, which enumXMLWorkspaces catches and shows.
        /// </summary>
        private static void removeEmptyDirectory(string startLocation)
        {
            foreach (var directory in Directory.GetDirectories(startLocation))
            {
                var files = Directory.GetFiles(directory, "*.*", SearchOption.AllDirectories).Select(x => Path.GetFullPath(x)).ToArray();
                if (files.Count() == 0)
                {
                    Directory.Delete(directory, true);
                }
            }
        }

        /// <summary>
        /// Null or empty gives false. Otherwise it is true when any character from
        /// Path.GetInvalidPathChars appears, e.g. a name containing '|'.
        /// </summary>
        private bool FilePathHasInvalidChars(string path)
        {
            return (!string.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) >= 0);
        }

        /// <summary>
        /// Returns the MD5 of the file's bytes as 32 upper-case hex digits, or "" after showing a
        /// message when the file cannot be read. FileShare.ReadWrite lets it read a file that
        /// another process holds open for writing. loadFilePathAndMD5InGrid treats "" as no hash.
        /// </summary>
        public static string calculateMD5(string filename)
        {
            var md5Hash = "";
            try
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // BitConverter gives pairs joined by dashes and Replace removes them; e.g. the
                    // bytes 0xAB, 0x01 become "AB-01" and then "AB01".
                    md5Hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ResString.GetResourceString(ResourceStrings.ReadFileError) + Path.GetFileName(filename) + " " + ex.Message, "  SOLIDWORKS");
            }
            return md5Hash;
        }

        /// <summary>
        /// Mirrors sourcePath into targetPath, overwriting files of the same name. Each target path
        /// is made by string Replace of sourcePath, e.g. C:\P\sub\a.sldprt becomes T\sub\a.sldprt.
        /// Directory.CreateDirectory also creates missing parents, so the target root comes into
        /// being with the first subfolder. Failures are shown and rethrown so the export stops.
        /// </summary>
        private static void CopyFilesRecursively(string sourcePath, string targetPath)
        {
            try
            {
                //Now Create all of the directories
                foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
                }
                //Copy all the files & Replaces any files with the same name
                foreach (string newPath in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
                {
                    File.Copy(newPath, newPath.Replace(sourcePath, targetPath), true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ResString.GetResourceString(ResourceStrings.Failed_to_copy), "SOLIDWORKS");
                throw;
            }
        }
        
        /// <summary>
        /// Refreshes the counter labels. Total is the row count of DtWSData; each other counter
        /// matches Status exactly against one localized string in m_dtWSData. New adds Added and
        /// Added reference together, so 2 Added plus 1 Added reference shows "Added: 3". Modified*,
        /// Deleted and Excluded rows count only toward Total.
        /// </summary>
        public void updateUICount()
        {
            if (m_curWrkSpc == null) return;
            var total = m_curWrkSpc.DtWSData.Rows.Count;
            tslabel_Total_Cnt.Text = ResString.GetResourceString(ResourceStrings.Total) + ": " + total;
            var strNew = ResString.GetResourceString(ResourceStrings.Added);
            var newCnt = m_curWrkSpc.m_dtWSData.AsEnumerable().Count(row => row.Field<string>("Status") == strNew);
            var Added_Ref = ResString.GetResourceString(ResourceStrings.Added_Reference);
            var AddedRef = m_curWrkSpc.m_dtWSData.AsEnumerable().Count(row => row.Field<string>("Status") == Added_Ref);
            newCnt = newCnt + AddedRef;
            tslabelNew.Text = strNew + ": " + newCnt;

            var strReadOnly = ResString.GetResourceString(ResourceStrings.ReadOnly);
            newCnt = m_curWrkSpc.m_dtWSData.AsEnumerable().Count(row => row.Field<string>("Status") == strReadOnly);
            tslabelReadOnly.Text = ResString.GetResourceString(ResourceStrings.ReadOnly) + ": " + newCnt;

            var strModified = ResString.GetResourceString(ResourceStrings.Modified);
            newCnt = m_curWrkSpc.m_dtWSData.AsEnumerable().Count(row => row.Field<string>("Status") == strModified);
            tslabelModified.Text = strModified + ": " + newCnt;

            var strUnchanged = ResString.GetResourceString(ResourceStrings.Unchanged);
            newCnt = m_curWrkSpc.m_dtWSData.AsEnumerable().Count(row => row.Field<string>("Status") == strUnchanged);
            tslabelUnchanged.Text = strUnchanged + ": " + newCnt;
        }

        /// <summary>
        /// Sets file attributes in one of two modes. With no folderPath and an open package, it
        /// touches the FilePath of each row whose permission equals strStatus. With a folderPath,
        /// it touches every part, assembly and drawing under that folder. SetAttributes replaces
        /// all attributes, so Normal also clears flags such as Hidden. Each failure or missing file
        /// raises its own message box.
        /// </summary>
        private void markFileFileAttributes(string strStatus, FileAttributes enfileAttribute, string folderPath = "")
        {
            // With no folderPath and no open package, control reaches the else branch, where
            // Directory.Exists("") is false, so nothing happens.
            if (string.IsNullOrEmpty(folderPath) && m_curWrkSpc != null)
            {
                foreach (DataRow dr in m_curWrkSpc.m_dtWSData.Rows)
                {
                    if (dr["permission"].ToString() == strStatus)
                    {
                        var filepath = dr["FilePath"].ToString();
                        if (File.Exists(filepath))
                        {
                            try
                            {
                                File.SetAttributes(filepath, enfileAttribute);
                            }
                            catch (Exception e1)
                            {
                                MessageBox.Show(e1.Message + ResString.GetResourceString(ResourceStrings.Failed_to_mark_readonly) + filepath, "SOLIDWORKS");
                            }
                        }
                        else
                        {
                            MessageBox.Show(filepath + ResString.GetResourceString(ResourceStrings.Failed_to_find_to_mark_readonly), "SOLIDWORKS");
                        }
                    }
                }
            }
            else
            {
                if (Directory.Exists(folderPath))
                {
                    // The pattern names the three extensions in both cases; how it is matched is
                    // up to Utils.GetFiles.
                    var filelist = Utils.GetFiles(folderPath, "\\.SLDPRT|\\.sldprt|\\.SLDASM|\\.sldasm|\\.SLDDRW|\\.slddrw", SearchOption.AllDirectories);
                    foreach (var file in filelist)
                    {
                        var filepath = file.ToString();
                        if (File.Exists(filepath))
                        {
                            try
                            {
                                File.SetAttributes(filepath, enfileAttribute);
                            }
                            catch (Exception e1)
                            {
                                MessageBox.Show(e1.Message + ResString.GetResourceString(ResourceStrings.Failed_to_mark_readonly) + filepath, "SOLIDWORKS");
                            }
                        }
                        else
                        {
                            MessageBox.Show(filepath + ResString.GetResourceString(ResourceStrings.Failed_to_find_to_mark_readonly), "SOLIDWORKS");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills paths and statuses in two passes. The first scans the package folder, keeps the
        /// first path found for each lower-cased file name, and writes it into the first grid row
        /// with that name (case-insensitive). The second walks the rows, records each name with its
        /// FilePath in Dictionary_PkgFileName_FilePath, and assigns Status. Rows with no match on
        /// disk keep the FilePath they were loaded with.
        /// </summary>
        private void loadFilePathAndMD5InGrid()
        {
            if (m_curWrkSpc == null) return;
            try
            {
                var filelist = Utils.GetFiles(m_curWrkSpc.CurrentWSLocalFolder, "\\.SLDPRT|\\.sldprt|\\.SLDASM|\\.sldasm|\\.SLDDRW|\\.slddrw", SearchOption.AllDirectories);
                foreach (var file in filelist)
                {
                    var filepath = file.ToString();
                    var filename = Path.GetFileName(filepath);
                    if (filename.Contains("~")) continue; //some drawing files may contains ~
                    var tempfilename = filename.ToLower();
                    // A file name met again in another subfolder is ignored, so only the first
                    // copy found sets a row's path.
                    if (!m_curWrkSpc.Dictionary_WSDirectory_FileName_FilePath.ContainsKey(tempfilename))
                    {
                        m_curWrkSpc.Dictionary_WSDirectory_FileName_FilePath.Add(tempfilename, filepath);
                        var rows = m_curWrkSpc.DtWSData.AsEnumerable().Where(x => string.Compare(x.Field<string>("fileName"), filename, StringComparison.OrdinalIgnoreCase) == 0);
                        if (rows != null)
                        {
                            foreach (DataRow row in rows)
                            {
                                row["FilePath"] = filepath;
                                // Only the first row with this name gets the disk path; any later
                                // duplicate rows keep their own FilePath.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "SOLIDWORKS");
            }

            // rowIndex follows the foreach position, so Rows[rowIndex] is the same row as row. It
            // is increased at the top of the loop, before any continue.
            var rowIndex = -1;

            foreach (DataRow row in m_curWrkSpc.DtWSData.Rows)
            {
                rowIndex++;
                // Cells are read by the position of a gridColumnNO member, so the DataTable's
                // column order must match that enum.
                var filename = row.ItemArray[Convert.ToInt32(gridColumnNO.fileName)].ToString();
                var filepath = m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.filePath)].ToString();
                var tempfilename = filename.ToLower();
                // A second row with an already recorded name is skipped whole, so its Status keeps
                // whatever it had.
                if (m_curWrkSpc.Dictionary_PkgFileName_FilePath.ContainsKey(tempfilename)) continue;
                m_curWrkSpc.Dictionary_PkgFileName_FilePath.Add(tempfilename, filepath);
                // Status precedence, in order: read-only permission, then missing file (Excluded
                // when purpose_key is "exclude", otherwise Deleted), then open with unsaved changes
                // (Modified*), then Added permission, then the MD5 comparison.
                if (m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.permission)].ToString() == READONLY)
                {
                    m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.Status)] = READONLY;
                    continue;
                }

                if (String.IsNullOrEmpty(filepath) || !File.Exists(filepath))
                {
                    if (string.Compare(m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.purpose_key)].ToString(), "exclude", StringComparison.OrdinalIgnoreCase) == 0) {
                        m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.Status)] = EXCLUDED;
                        continue;
                    }
                    m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.Status)] = DELETED;
                    continue;
                }

                // Asks the CAD session whether the file is open and unsaved, so a status can
                // change without any change on disk.
                if (!String.IsNullOrEmpty(filepath) && SwAddin.isFileOpenInSW(filepath) && SwAddin.isFileDirtyInSW(filepath))
                {
                    m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.Status)] = MODIFIEDSTAR;
                    continue;
                }
                if (m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.permission)].ToString() == ADDED)
                {
                    m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.Status)] = ADDED;
                    continue;
                }
                if (!string.IsNullOrEmpty(filepath) && File.Exists(filepath))
                {
                    var md5value = calculateMD5(filepath);
                    m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.MD5)] = md5value;
                    var hashvalue = m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.hashcode)].ToString();

                    // The hex comparison ignores case. An equal hash gives Unchanged and a
                    // different one Modified. An empty stored hashcode, or an MD5 read failure
                    // that returned "", gives Added.
                    if (!string.IsNullOrEmpty(md5value) && !string.IsNullOrEmpty(hashvalue))
                    {
                        if (string.Compare(md5value, hashvalue, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.Status)] = UNCHANGED;
                        }
                        else
                        {
                            m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.Status)] = MODIFIED;
                        }
                    }
                    else
                    {
                        m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.Status)] = ADDED;
                    }

                    continue;
                }
                m_curWrkSpc.DtWSData.Rows[rowIndex][Convert.ToInt32(gridColumnNO.Status)] = DELETED;
            }
        }

        /// <summary>
        /// Clears the reference dictionary and fills it from the components of the root assembly,
        /// the row whose rootnode is "Y". Keys are lower-cased file names and values full paths. It
        /// returns that component list, or null when no package is open, no row is a root or an
        /// exception occurs. A duplicate file name in the list makes Dictionary.Add throw; the
        /// message is shown and the dictionary stays partly filled.
        /// </summary>
        private object enumAllTopLevelAsmRef()
        {
            try
            {
                if (m_curWrkSpc == null) return null;
                var dr = m_curWrkSpc.DtWSData.AsEnumerable().Where(x => x.Field<string>("rootnode") == "Y");
                m_curWrkSpc.Dictionary_Referances_FileName_FilePath.Clear();
                foreach (var row in dr)//This executes only once as top level ASm will be one
                {
                    var componentList = SwAddin.getComponentInAssemblySW(row["FilePath"] as string);
                    if (componentList != null)
                    {
                        foreach (var component in componentList)
                        {
                            var file = Path.GetFileName(component);
                            m_curWrkSpc.Dictionary_Referances_FileName_FilePath.Add(file.ToLower(), component);
                        }
                    }

                    // Returning inside the loop means only the first root row is ever queried.
                    return componentList;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SOLIDWORKS");
            }

            return null;
        }

        /// <summary>
        /// Brings the root assembly of the open package forward in the CAD session: it is opened
        /// when not yet open and activated otherwise. Errors are shown, not thrown.
        /// </summary>
        private void openTopLevelAsmInSW()
        {
            if (m_curWrkSpc == null) return;
            try
            {
                var dr = m_curWrkSpc.DtWSData.AsEnumerable().Where(x => x.Field<string>("rootnode") == "Y");
                foreach (var file in dr) //This executes only once as top level ASm will be one
                {
                    var filepath = file["FilePath"] as string;
                    if (!SwAddin.isFileOpenInSW(filepath))
                    {
                        SwAddin.openFileInSW(filepath);
                    }
                    else
                    {
                        SwAddin.activateFileInSW(filepath);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SOLIDWORKS");
            }
        }

        /// <summary>
        /// A folder is a valid package only when it has a ".XCADExchange" subfolder holding exactly
        /// one MappingInfo.json at any depth. Zero or several return false.
        /// </summary>
        private bool loadWorkspaceInGrid(string strWSDir)
        {
            // Returns false silently when .XCADExchange is missing or MappingInfo.json is not
            // unique; a missing folder also shows a message. No false path changes m_curWrkSpc, so
            // callers that want a clean state clear it themselves, as reloadWorkspace and
            // createNewWorkspace_Click do. On success it sets statuses, marks read-only files and
            // binds the grid.
            bool blnRet = false;

            if (!Directory.Exists(strWSDir))
            {
                MessageBox.Show(ResString.GetResourceString(ResourceStrings.Invalid_path), ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange));
                return blnRet;
            }

            string _strWSAppDir = strWSDir + "\\.XCADExchange";
            if (!Directory.Exists(_strWSAppDir)) return blnRet;

            // The search reaches into subfolders, so .XCADExchange\x\MappingInfo.json counts too,
            // and two such files in different subfolders make the package invalid.
            var folder = Directory.GetFiles(_strWSAppDir, "MappingInfo.json", SearchOption.AllDirectories).Select(x => Path.GetFullPath(x)).ToArray();
            if (folder.Count() <= 0) return blnRet;

            if (folder.Length == 0) return blnRet;

            if (folder.Length > 1) return blnRet;

            if (folder.Length == 1)
            {
                // m_curWrkSpc is set before the status pass because loadFilePathAndMD5InGrid and
                // markFileFileAttributes read it rather than taking a parameter.
                m_curWrkSpc = new Workspace();
                m_curWrkSpc.setupWorkspace(folder[0]);
                // Must be set before loadFilePathAndMD5InGrid, which scans this folder for files
                // on disk.
                m_curWrkSpc.CurrentWSLocalFolder = strWSDir;
                loadFilePathAndMD5InGrid();
                // Files whose permission column holds the localized ReadOnly text get the
                // read-only attribute on disk.
                markFileFileAttributes(ResString.GetResourceString(ResourceStrings.ReadOnly), FileAttributes.ReadOnly);
                dgvSelectedWrkSpc.ItemsSource = m_curWrkSpc.DtWSView;
                blnRet = true;
                if (CurrentWS != null)
                {
                    // The integration type is matched exactly and with case: "SOLIDWORKSUPS" shows
                    // UES, "SOLIDWORKSConnected" shows Connected, and any other value shows NA.
                    if ("SOLIDWORKSUPS" == CurrentWS.IntegrationType)
                    {
                        tslabel_type.Text = ResString.GetResourceString(ResourceStrings.PackageType) + ": UES";
                    }
                    else if ("SOLIDWORKSConnected" == CurrentWS.IntegrationType)
                    {
                        tslabel_type.Text = ResString.GetResourceString(ResourceStrings.PackageType) + ": Connected";
                    }
                    else
                    {
                        tslabel_type.Text = ResString.GetResourceString(ResourceStrings.PackageType) + ": NA";
                    }
                }
            }
            return blnRet;
        }

        /// <summary>
        /// Static view of m_curWrkSpc. Assigning either one changes what the other returns.
        /// </summary>
        public static Workspace CurrentWS
        {
            get { return m_curWrkSpc; }
            set { m_curWrkSpc = value; }
        }

        public static bool BetaTest
        {
            get { return betaTest; }
            set { betaTest = value; }
        }


        /// <summary>
        /// Inside this class the name DragDrop means this property, so the code that starts a drag
        /// spells out System.Windows.DragDrop.
        /// </summary>
        public static bool DragDrop
        {
            get { return m_DragDrop; }
            set { m_DragDrop = value; }
        }

        /// <summary>
        /// Set to the dictionary count by showTopPanel, enumDiskWorkspaces and
        /// deleteWorkspaceFolder. A value of zero keeps btnEditPackage_Click from opening the menu.
        /// </summary>
        public static int ImportPackageCount
        {
            get { return m_importPackageCount; }
            set { m_importPackageCount = value; }
        }

        /// <summary>
        /// Writes localized captions and tool tips onto named controls; it must run after
        /// InitializeComponent. sbtnWorkspace.Content is assigned twice and the later Package
        /// string is the one that stays.
        /// </summary>
        private void getresourceStrings()
        {
            if (ResString != null)
            {
                btnEditPackage.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_OpenWorkspace);
                btnEditPackage.Text = ResString.GetResourceString(ResourceStrings.openWorkspace);

                sbtnAddFiles.Content = ResString.GetResourceString(ResourceStrings.AddFiles);
                sbtnWorkspace.Content = ResString.GetResourceString(ResourceStrings.Workspace);

                tslabelNew.Text = ResString.GetResourceString(ResourceStrings.New);
                tslabelReadOnly.Text = ResString.GetResourceString(ResourceStrings.ReadOnly);
                tslabel_Total_Cnt.Text = ResString.GetResourceString(ResourceStrings.Total);

                btncreateNewWorkspace.Content = ResString.GetResourceString(ResourceStrings.createNewWorkspace);
                btncreateNewWorkspace.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_createNewWorkspace);
                btnokRenameWS.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_RenameOK);
                btnCancelRename.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_RenameCancel);
                sbtnAddFiles.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_Addfiles);
                sbtnWorkspace.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_WorkspaceOptions);
                btnFilterParts.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_FilterParts);
                btnFilterAssembly.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_FilterAssembly);
                btnFilterDrawing.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_FilterDrawing);
                btnFilterTopAssembly.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_FilterTopAssembly);
                tbSearchdgv.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_Search);
                btnReload.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_RefreshWorkspace);
                lblWorkspace.Content = ResString.GetResourceString(ResourceStrings.Package_Name) + ":";
                sbtnAddFiles.Text = ResString.GetResourceString(ResourceStrings.AddFiles);
                sbtnWorkspace.Content = ResString.GetResourceString(ResourceStrings.Package);
                sbtnWorkspace.Text = ResString.GetResourceString(ResourceStrings.Package);
                menuItemCopyPath.Header = ResString.GetResourceString(ResourceStrings.Copy);
                btnSetting.ToolTip = ResString.GetResourceString(ResourceStrings.ToolTip_Setting);
            }
        }

        /// <summary>
        /// Layout for the no-package state: the 125 px top row comes back, the middle, bottom and
        /// status panels collapse, and the import count is recomputed from the dictionary.
        /// </summary>
        private void showTopPanel()
        {
            SpTopOut.Visibility = Visibility.Visible;
            GridTop.RowDefinitions[0].Height = new GridLength(125);
            SpMiddle.Visibility = Visibility.Collapsed;
            SpBottom.Visibility = Visibility.Collapsed;
            SpStatus.Visibility = Visibility.Collapsed;
            tslabel_Status.Text = "";
            spMainWindowStatus.Visibility = Visibility.Visible;
            ImportPackageCount = m_dicWrkspsName_FldrPath.Count;
            tslabel_StatusTop.Text = ResString.GetResourceString(ResourceStrings.Imported_Packages) + " : " + ImportPackageCount;
        }

        /// <summary>
        /// Switches to the open-package layout and records packageName both in the textbox and in
        /// WrkspaceName, which later open requests compare against.
        /// </summary>
        private bool showBottomPanel(string packageName)
        {
            bool updateEnable = false;

            tbWrkSpcName.Text = packageName;
            WrkspaceName = packageName;

            dgvSelectedWrkSpc.Height = GridTop.ActualHeight - 125 - 65;
            SpTopOut.Visibility = Visibility.Collapsed;
            GridTop.RowDefinitions[0].Height = new GridLength(0);
            SpMiddle.Visibility = Visibility.Visible;
            SpBottom.Visibility = Visibility.Visible;
            SpStatus.Visibility = Visibility.Visible;
            spMainWindowStatus.Visibility = Visibility.Hidden;

            
            return updateEnable;
        }

        /// <summary>
        /// Runs when the control enters the visual tree. If SwAddin.checkRevisionNumber is true,
        /// the create and edit buttons and dragging are disabled and a warning is shown. Otherwise
        /// the registry values are set up, packages are enumerated, menu handlers are hooked and
        /// the beta and drag options are applied.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            showTopPanel();
            if (m_parentWindow == null && Application.Current.MainWindow != null)
            {
                m_parentWindow = Application.Current.MainWindow;
            }

            if (SwAddin.checkRevisionNumber())
            {
                btncreateNewWorkspace.IsEnabled = false;
                btnEditPackage.IsEnabled = false;
                spMainWindowStatus.Visibility = Visibility.Visible;
                tslabel_StatusTop.Text = ResString.GetResourceString(ResourceStrings.CHK_VER_WARN_MSG);
                MainWindowWpf.DragDrop = false;
            }
            else
            {
                getWorkspaceFolderRegKey();
                // Writes "0" to beta and "1" to DragDrop just before they are read back below.
                // When both writes succeed, BetaTest reads false and DragDrop reads true.
                setRegKey("beta", "0");
                setRegKey("DragDrop", "1");
                // The first pass loads the XML entries, so the disk scan can skip folders that are
                // already known. enumDiskWorkspaces then registers any other package folders, and
                // the second pass rebuilds the menu with them. Reading OpenWorkspaceMenu in the
                // first pass also creates the menu, so addOpenWorkspaceMenu has something to add
                // to.
                enumXMLWorkspaces();
                enumDiskWorkspaces();
                enumXMLWorkspaces();
                // m_AddFilesMenu exists only after the AddFilesMenu getter has run; this line
                // needs that to have happened.
                m_AddFilesMenu.Loaded += M_AddFilesMenu_Loaded;
                OpenWorkspaceMenu.Loaded += OpenWorkspaceMenu_Loaded;
                dgvMainWindowContextMenu.Loaded += DgvMainWindowContextMenu_Loaded;
                // Loaded can fire more than once, so the handler is removed before it is added
                // again, which keeps it subscribed exactly once.
                lblTempUiUpdater.IsEnabledChanged -= LblTempUiUpdater_IsEnabledChanged;
                lblTempUiUpdater.IsEnabledChanged += LblTempUiUpdater_IsEnabledChanged;

                BetaTest = getRegKey("beta");
                if (BetaTest == true)
                {
                    menuItemUpdate.Visibility = Visibility.Visible;
                    menuItemInsertInto.Visibility = Visibility.Visible;
                }
                else
                {
                    menuItemUpdate.Visibility = Visibility.Collapsed;
                    menuItemInsertInto.Visibility = Visibility.Collapsed;
                }
                DragDrop = getRegKey("DragDrop");
                spMainWindowStatusBar.BorderThickness = new Thickness(0);
                tslabel_StatusTop.Text = ResString.GetResourceString(ResourceStrings.Imported_Packages) + " : " + ImportPackageCount;
                tslabel_StatusTop.ToolTip = ResString.GetResourceString(ResourceStrings.Imported_Packages_tooltip);
            }
        }

        /// <summary>
        /// Replaces the status text with a notice when no packages are known, each time the open
        /// menu loads.
        /// </summary>
        private void OpenWorkspaceMenu_Loaded(object sender, RoutedEventArgs e)
        {
            if (ImportPackageCount == 0)
            {
                tslabel_StatusTop.Text = ResString.GetResourceString(ResourceStrings.No_package_files_imported);
            }
        }

        /// <summary>
        /// Reloads on every IsEnabled change of the static label, both to true and to false.
        /// </summary>
        private void LblTempUiUpdater_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            reloadWorkspace();
        }

        private void DgvMainWindowContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the Add Files menu each time it loads, then appends the browse item. The count
        /// covers open documents that exist on disk, including those already in the package, so the
        /// Updated message can appear when no item was added.
        /// </summary>
        private void M_AddFilesMenu_Loaded(object sender, RoutedEventArgs e)
        {
            if (addOpenFileNames() > 0)
            {
                tslabel_Status.Text = "Updated list of Open files in SOLIDWORKS.";
            }
            else
            {
                tslabel_Status.Text = "No files are open in SOLIDWORKS outside of Workspace.";
            }
            addAddfilesMenuBFF();
        }

        /// <summary>
        /// Unsubscribing matters because the label is static: its event would otherwise keep this
        /// control reachable. The Application is then shut down whenever a main window exists.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            lblTempUiUpdater.IsEnabledChanged -= LblTempUiUpdater_IsEnabledChanged;
            if (Application.Current.MainWindow != null)
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Registers package folders that the XML list does not know. Each direct subfolder of the
        /// root is checked, and folders already in the dictionary (exact, case-sensitive path) are
        /// skipped. A folder counts when a MappingInfo.json exists at any depth; the name matched
        /// ignores case. The package takes the folder's name, and the first matching JSON ends the
        /// work for that folder.
        /// </summary>
        private void enumDiskWorkspaces()
        {
            var workspaceFolder = getWorkspaceFolder();
            if (Directory.Exists(workspaceFolder))
            {
                foreach (var directory in Directory.GetDirectories(workspaceFolder))
                {
                    // ContainsValue compares paths with case, so a known folder spelled
                    // differently in case gets past this check; the comparison below catches it.
                    if (m_dicWrkspsName_FldrPath.ContainsValue(directory)) continue;
                    var jsonFiles = Directory.GetFiles(directory, "*.json", SearchOption.AllDirectories).Select(x => Path.GetFullPath(x)).ToArray();
                    if (jsonFiles.Count() <= 0) continue;
                    foreach (var jsonFile in jsonFiles)
                    {
                        if (string.Compare(Path.GetFileName(jsonFile), "MappingInfo.json", StringComparison.OrdinalIgnoreCase) != 0) continue;
                        var wsName = Path.GetFileName(directory);
                        var xmlWorkspaceInfo = new XmlWorkspaceInfo();
                        if (m_dicWrkspsName_FldrPath.ContainsKey(wsName))
                        {
                            // The same folder already under this name is left alone. Otherwise the
                            // name is made unique by appending DateTime.Now.Ticks, e.g. "Pkg"
                            // followed by 18 digits. That name goes only into the XML, and the
                            // next enumXMLWorkspaces copies it into the dictionary.
                            if (string.Compare(m_dicWrkspsName_FldrPath[wsName], directory, StringComparison.OrdinalIgnoreCase) == 0)
                                break;
                            wsName += DateTime.Now.Ticks.ToString();
                            if (!xmlWorkspaceInfo.addWorkspace(wsName, directory))
                                break;
                            tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Updated_workspace_database) + "  " + wsName;
                            break;
                        }
                        // When the XML refuses the entry, the loop stops and the dictionary stays
                        // unchanged for this folder.
                        if (!xmlWorkspaceInfo.addWorkspace(wsName, directory))
                            break;
                        try
                        {
                            m_dicWrkspsName_FldrPath.Add(wsName, directory);
                        }
                        catch (ArgumentException)
                        {
                            MessageBox.Show(ResString.GetResourceString(ResourceStrings.Workspace_exists), ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange));
                        }
                        tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Updated_workspace_database) + "  " + wsName;
                        break;
                    }
                }
            }
            ImportPackageCount = m_dicWrkspsName_FldrPath.Count;
        }

        /// <summary>
        /// Writes a string value under the add-in's key in HKEY_CURRENT_USER, creating the key when
        /// missing. Only NullReferenceException is handled here; any other exception from the
        /// registry reaches the caller.
        /// </summary>
        private static void setRegKey(string keyName, string value)
        {
            try
            {
                const string subkey = @"SOFTWARE\SolidWorks\SOLIDWORKS 2026\Sld3dexpexchange";
                var _key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subkey, true);
                if (_key == null)
                {
                    _key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(subkey);
                    _key.SetValue(keyName, value);
                }
                else
                {
                    _key.SetValue(keyName, value);
                }
                _key.Close();
            }
            catch (NullReferenceException exception)
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.Faild_to_set_Workspace_Folder) + " " + exception.Message, "SOLIDWORKS");
            }
        }
        /// <summary>
        /// Returns the workspace root recorded in the registry, or Documents\3DEXPERIENCE_Workspace
        /// when none is stored. In the latter case it writes that default, both when the key is
        /// missing and when only the value is. An empty stored value is returned as it is, and
        /// getWorkspaceFolder then falls back to the default.
        /// </summary>
        private static string getWorkspaceFolderRegKey()
        {
            string wrkspaceDfltFldPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            wrkspaceDfltFldPath += "\\3DEXPERIENCE_Workspace";
            try
            {
                var subkey = @"SOFTWARE\SolidWorks\SOLIDWORKS 2026\Sld3dexpexchange";
                var _key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subkey, true);
                if (_key == null)
                {
                    _key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(subkey);
                    _key.SetValue("WorkspaceFolderPath", wrkspaceDfltFldPath);
                }
                else
                {
                    if (_key.GetValueNames().Contains("WorkspaceFolderPath"))
                    {
                        wrkspaceDfltFldPath = _key.GetValue("WorkspaceFolderPath").ToString();
                    }
                    else
                    {
                        _key.SetValue("WorkspaceFolderPath", wrkspaceDfltFldPath);
                    }
                }

                _key.Close();
            }
            catch (NullReferenceException exception)
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.ReadFileError) + " " + exception.Message);
            }
            return wrkspaceDfltFldPath;
        }

        /// <summary>
        /// True only when the value exists and its text equals "1"; "0", "true", other text or a
        /// missing value all give false. Any error is shown and gives false.
        /// </summary>
        private static bool getRegKey(string keyValueName)
        {
            var blnBetaRegSet = false;
            try
            {
                const string subkey = @"SOFTWARE\SolidWorks\SOLIDWORKS 2026\Sld3dexpexchange";
                var _key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subkey, true);
                if ((_key != null) && (_key.GetValueNames().Contains(keyValueName)))
                {
                    var val = _key.GetValue(keyValueName);
                    if (val != null)
                    {
                        string betaVal = val.ToString();
                        if (!string.IsNullOrEmpty(betaVal))
                        {
                            if (string.Compare(betaVal, "1", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                blnBetaRegSet = true;
                            }
                        }
                    }
                }
                _key.Close();
            }
            catch (Exception exceptions)
            {
                MessageBox.Show(exceptions.Message, "SOLIDWORKS");
            }
            return blnBetaRegSet;
        }

        /// <summary>
        /// Null or empty input is ignored. The registry is updated after the folder exists, whether
        /// it already did or was just created. If creation fails, two messages appear and the
        /// registry keeps its old value, but m_workspaceFolderpath still takes the new path until
        /// the next getWorkspaceFolder call replaces it from the registry.
        /// </summary>
        public static void setWorkspaceFolder(string strWorkSpceFolderIn)
        {
            if (!string.IsNullOrEmpty(strWorkSpceFolderIn))
            {
                if (!Directory.Exists(strWorkSpceFolderIn))
                {
                    try
                    {
                        Directory.CreateDirectory(strWorkSpceFolderIn);
                        setRegKey("WorkspaceFolderPath", strWorkSpceFolderIn);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ResString.GetResourceString(ResourceStrings.Faild_to_create_Workspace_Folder) + strWorkSpceFolderIn, "SOLIDWORKS");
                        MessageBox.Show(ex.Message, "SOLIDWORKS");
                    }
                }
                else
                {
                    setRegKey("WorkspaceFolderPath", strWorkSpceFolderIn);
                }

                m_workspaceFolderpath = strWorkSpceFolderIn;
            }
        }

        /// <summary>
        /// Returns the root folder, from the registry or the default under Documents, creating it
        /// when missing. On a creation failure it shows the error and returns "" without touching
        /// m_workspaceFolderpath. Callers such as removeEmptyDirectory and enumDiskWorkspaces get
        /// the "" in that case.
        /// </summary>
        public static string getWorkspaceFolder()
        {
            var wrkspaceDfltFldPath = getWorkspaceFolderRegKey(); ;
            if (string.IsNullOrEmpty(wrkspaceDfltFldPath))
            {
                wrkspaceDfltFldPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                wrkspaceDfltFldPath += "\\3DEXPERIENCE_Workspace";
            }
            if (!Directory.Exists(wrkspaceDfltFldPath))
            {
                try
                {
                    Directory.CreateDirectory(wrkspaceDfltFldPath);
                    m_workspaceFolderpath = wrkspaceDfltFldPath;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ResString.GetResourceString(ResourceStrings.Faild_to_create_Workspace_Folder) + wrkspaceDfltFldPath);
                    MessageBox.Show(ex.Message);
                    return "";
                }
            }
            else
            {
                m_workspaceFolderpath = wrkspaceDfltFldPath;
            }

            return m_workspaceFolderpath;
        }

        /// <summary>
        /// Prefers an existing workspaces.xml in the root and otherwise asks XmlWorkspaceInfo for
        /// the list path. It relies on m_workspaceFolderpath having been set by an earlier
        /// getWorkspaceFolder call.
        /// </summary>
        public static string getWorksXMLPath()
        {
            if (File.Exists(m_workspaceFolderpath + "\\workspaces.xml"))
            {
                m_workspaceXmlPath = m_workspaceFolderpath + "\\workspaces.xml";
            }
            else
            {
                var xmlWorkspaceInfo = new XmlWorkspaceInfo();
                m_workspaceXmlPath = xmlWorkspaceInfo.createWorkspaceListXML();
            }
            return m_workspaceXmlPath;
        }

        /// <summary>
        /// Returns the first direct subfolder whose last path segment contains "XCADExchange_", or
        /// "" when there is none. Directory.GetDirectories does not promise any order.
        /// </summary>
        private string getWorkSpaceInFolderName(string strWorkSpaceFolderName)
        {
            foreach (var folder in Directory.GetDirectories(strWorkSpaceFolderName))
            {
                if (folder.Substring(folder.LastIndexOf("\\") + 1).Contains("XCADExchange_"))
                {
                    return folder;
                }
            }

            return "";
        }

        /// <summary>
        /// Compares only file names, ignoring case, against every part, assembly and drawing in the
        /// package folder tree. A same-named file in any subfolder therefore counts as present. The
        /// folder is scanned again on each call, and addOpenFileNames calls it once per open
        /// document.
        /// </summary>
        private bool isFileInWorkspaceLocalFolder(string filePath)
        {
            var bolFound = false;
            if (CurrentWS == null) return bolFound;
            var filelist = Utils.GetFiles(m_curWrkSpc.CurrentWSLocalFolder, "\\.SLDPRT|\\.sldprt|\\.SLDASM|\\.sldasm|\\.SLDDRW|\\.slddrw", SearchOption.AllDirectories);
            foreach (var file in filelist)
            {
                var fileName_A = Path.GetFileName(filePath);
                var fileName_B = Path.GetFileName(file);
                if (string.Compare(fileName_A, fileName_B, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    bolFound = true;
                    break;
                }
            }

            return bolFound;
        }

        /// <summary>
        /// A name missing from the dictionary throws KeyNotFoundException; that and a failed
        /// delete are shown in a message.
        /// </summary>
        public void deleteWorkspaceFolder(string strWorkspacename)
        {
            // Looks up the folder by name, clears read-only flags, deletes the folder tree, then
            // removes the name from the dictionary and from the XML list. The notice is shown only
            // when the XML delete reports success.
            try
            {
                var strWSname = strWorkspacename;
                var folderpath = m_dicWrkspsName_FldrPath[strWSname];
                if (!Directory.Exists(folderpath))
                {
                    MessageBox.Show(ResString.GetResourceString(ResourceStrings.Invalid_path), ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange));
                    return;
                }

                var folderInfo = new DirectoryInfo(folderpath);
                // Clears read-only on the current package's read-only rows so the recursive delete
                // can remove them; this uses the open package, not the named one.
                markFileFileAttributes(ResString.GetResourceString(ResourceStrings.ReadOnly), FileAttributes.Normal);
                // If the recursive delete throws, control jumps to the catch before the dictionary
                // and XML are touched, so both still list the package.
                folderInfo.Delete(true);
                if (m_dicWrkspsName_FldrPath.ContainsKey(strWSname))
                {
                    m_dicWrkspsName_FldrPath.Remove(strWSname);
                    MainWindowWpf.ImportPackageCount = m_dicWrkspsName_FldrPath.Count;
                }

                var xmlWorkspaceInfo = new XmlWorkspaceInfo();
                if (xmlWorkspaceInfo.deleteWorkspace(strWSname))
                {
                    Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Deleted_package_folder), strWSname + " " + ResString.GetResourceString(ResourceStrings.Deleted_package_folder_msg), Notifier.Type.MSG, "SOLIDWORKS", BackDialogStyle.None);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SOLIDWORKS");
            }
        }

        /// <summary>
        /// Created on first read and seeded from _list. Every item, here and those added later,
        /// routes clicks to DynamicMenuItemClick with the package name or browse text in Tag.
        /// </summary>
        public ContextMenu OpenWorkspaceMenu
        {
            get
            {
                if (m_openWorkspaceMenu == null)
                {
                    m_openWorkspaceMenu = new ContextMenu();
                    foreach (var obj in _list)
                    {
                        MenuItem item = new MenuItem();
                        item.Click += DynamicMenuItemClick;
                        item.Header = obj.Header;
                        item.Tag = obj.ReturnData;
                        m_openWorkspaceMenu.Items.Add(item);
                    }
                }
                return m_openWorkspaceMenu;
            }
        }

        /// <summary>
        /// Appends a separator and the browse item to the Add Files menu.
        /// DynamicMenuItemClickAddFilesDropDown recognizes that item by comparing its Header with
        /// the same localized text.
        /// </summary>
        public void addAddfilesMenuBFF()
        {
            if (m_openWorkspaceMenu != null)
            {
                Separator sep = new Separator();
                m_AddFilesMenu.Items.Add(sep);
                MenuItem item = new MenuItem
                {
                    Header = ResString.GetResourceString(ResourceStrings.Browse_for_file),
                    Tag = ResString.GetResourceString(ResourceStrings.Browse_for_file),
                };
                item.Click += DynamicMenuItemClickAddFilesDropDown;

                m_AddFilesMenu.Items.Add(item);
            }
        }

        /// <summary>
        /// Rebuilds the Add Files menu from the documents open in the CAD session. A document gets
        /// an item only when it exists on disk and no same-named file is in the package, and its
        /// full path goes in the item's ToolTip for the click handler. The return value counts
        /// every open document that exists on disk, including those already in the package.
        /// </summary>
        private int addOpenFileNames()
        {
            int filesCount = 0;
            m_AddFilesMenu.Items.Clear();
            var openFileList = SwAddin.getOpenFileNames();
            foreach (string filename in openFileList)
            {
                if (File.Exists(filename) == true)
                {
                    filesCount++;
                    if (!isFileInWorkspaceLocalFolder(filename))
                    {
                        MenuItem item = new MenuItem();
                        item.Click += DynamicMenuItemClickAddFilesDropDown;
                        item.Header = Path.GetFileName(filename);
                        item.Tag = Path.GetFileName(filename);
                        item.ToolTip = filename;
                        m_AddFilesMenu.Items.Add(item);
                    }
                }
            }
            return filesCount;
        }

        public ContextMenu AddFilesMenu
        {
            get
            {
                if (m_AddFilesMenu == null)
                {
                    m_AddFilesMenu = new ContextMenu();

                }
                return m_AddFilesMenu;
            }
        }


        /// <summary>
        /// Inserts the selected grid file into the open assembly named by the clicked item, after a
        /// Yes answer, and reports the result on the status line. It does nothing when the assembly
        /// or the selected file does not exist on disk, which includes the "NA" item whose ToolTip
        /// is "NA".
        /// </summary>
        private void InsertIntoMenuItemClick(object sender, RoutedEventArgs e)
        {
            var menu = e.OriginalSource as MenuItem;
            if (menu != null)
            {
                MessageBox.Show(menu.Tag.ToString());
            }
            else return;
            // The full assembly path was stored in ToolTip by InsertMenuItem_Loaded; Tag holds
            // only the file name.
            string strassemblyFile = menu.ToolTip.ToString();
            var subassemblyFile = Path.GetFileName(strassemblyFile);
            var partFile = "";
            if (!(String.IsNullOrEmpty(strassemblyFile) || !File.Exists(strassemblyFile)))
            {
                if (dgvSelectedWrkSpc.SelectedItem == null) return;
                var row = dgvSelectedWrkSpc.SelectedItem as DataRowView;
                if (row != null)
                {
                    partFile = row.Row["FilePath"] as string;
                    if (String.IsNullOrEmpty(partFile) || !File.Exists(partFile))
                    {
                        return;
                    }
                }
                else return;
                try
                {
                    var bln = Notifier.ShowDialog("Insert File ", "Do you want to Insert " + Path.GetFileName(partFile) + "  into  " + subassemblyFile, Notifier.Type.QUESTION, "SOLIDWORKS", m_backDlgStyle, m_parentWindow);
                    if (bln == false)
                        return;
                    if (SwAddin.addComponenInASM(partFile, strassemblyFile))
                    {
                        tslabel_Status.Text = Path.GetFileName(partFile) + " is inserted into  " + subassemblyFile;
                    }
                    else
                    {
                        tslabel_Status.Text = "Failed to insert";
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, "SOLIDWORKS");
                }
            }
        }

        /// <summary>
        /// Handles the Add Files menu. The browse item opens a file dialog. Any other item takes
        /// the file path from its ToolTip; if a same-named file already sits in the package root,
        /// only the overwrite notice is shown and nothing is copied. Otherwise a confirmation leads
        /// to FindReferences in add-file mode, and a true result reloads the package.
        /// </summary>
        private void DynamicMenuItemClickAddFilesDropDown(object sender, RoutedEventArgs e)
        {
            var menu = e.OriginalSource as MenuItem;
            if (menu == null) return;
            if (string.Compare(menu.Header.ToString(), ResString.GetResourceString(ResourceStrings.Browse_for_file), StringComparison.OrdinalIgnoreCase) == 0)
            {
                browseforFile();
                return;
            }
            string filePath = menu.ToolTip.ToString();
            if (string.IsNullOrEmpty(filePath)) return;
            var option = Path.GetFileName(filePath);
            if (m_curWrkSpc == null) return;
            if (!(String.IsNullOrEmpty(filePath) || !File.Exists(filePath)))
            {
                try
                {
                    bool? bln = false;
                    //Logic to decide shal be add / overwrite / replace while adding promts
                    var packageFilePath = m_curWrkSpc.CurrentWSLocalFolder + "\\" + Path.GetFileName(filePath);
                    if (File.Exists(packageFilePath))
                    {
                        Notifier.ShowDialog("", packageFilePath, Notifier.Type.OVERWRITE, "SOLIDWORKS", m_backDlgStyle, m_parentWindow);
                        return;
                    }
                    else
                    {
                        bln = Notifier.ShowDialog("", option, Notifier.Type.ADDFILE, "SOLIDWORKS", m_backDlgStyle, m_parentWindow);
                    }

                    if (bln == true)
                    {
                        if ((!String.IsNullOrEmpty(filePath)) && (m_curWrkSpc != null))
                        {
                            var addrefence = new FindReferences();
                            addrefence.RootFilePath = filePath;
                            addrefence.ShowAsAddFileWindow = true;
                            bln = addrefence.ShowDialog();
                            if (bln == true)
                            {
                                if (m_curWrkSpc != null)
                                {
                                    reloadWorkspace();
                                    // After a successful add, the process working directory is set
                                    // to the package folder.
                                    Directory.SetCurrentDirectory(m_curWrkSpc.CurrentWSLocalFolder);
                                    tslabel_Status.Text = Path.GetFileName(option) + "  " + ResString.GetResourceString(ResourceStrings.Workspace_file_added);
                                }
                            }
                        }
                        else
                        {
                            Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Invalid_PKG), ResString.GetResourceString(ResourceStrings.Invalid_PKG_MSG), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, "SOLIDWORKS");
                }
            }
        }

        /// <summary>
        /// Adds a file chosen in a file dialog. A file name already present anywhere in the package
        /// stops with a notice. When the root already holds that name, the overwrite dialog
        /// decides; otherwise FindReferences runs in add-file mode. A true result reloads the
        /// package and reports either replaced or added. SplitButtonAddFilesCommand_Button follows
        /// the same steps.
        /// </summary>
        private void browseforFile()
        {
            try
            {
                if (m_curWrkSpc == null) return;

                var fileoptDialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Parts(*.sldprt;*.SLDPRT)|*.sldprt;*.SLDPRT|Assembly(*.sldasm;*.SLDASM)|*.sldasm;*.SLDASM)|Drawing(*.slddrw;*.SLDDRW)|*.slddrw;*.SLDDRW"
                };
                var rst = fileoptDialog.ShowDialog();
                string fileName;
                if (rst == true)
                {
                    fileName = fileoptDialog.FileName;
                }
                else return;

                if (isFileInWorkspaceLocalFolder(fileName.ToLower()))
                {
                    Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Workspace_file_present), Path.GetFileName(fileName) + "  " + ResString.GetResourceString(ResourceStrings.Workspace_file_present), Notifier.Type.MSG, "SOLIDWORKS", BackDialogStyle.None);
                    return;
                }

                bool? bln = false;
                var filePath = m_curWrkSpc.CurrentWSLocalFolder + "\\" + Path.GetFileName(fileName);
                var replaceFile = false;
                //Logic to decide shal be add / overwrite / replace while adding promts
                if (File.Exists(filePath))
                {
                    bln = Notifier.ShowDialog("", filePath, Notifier.Type.OVERWRITE, "SOLIDWORKS", m_backDlgStyle, m_parentWindow);
                    if (bln == false)
                        return;
                    replaceFile = true;
                }
                else
                {
                    var addrefence = new FindReferences();
                    addrefence.RootFilePath = fileName;
                    addrefence.ShowAsAddFileWindow = true;
                    bln = addrefence.ShowDialog();
                }

                if (bln == true)
                {
                    if (!String.IsNullOrEmpty(fileName))
                    {
                        reloadWorkspace();
                        if (replaceFile)
                        {
                            tslabel_Status.Text = Path.GetFileName(fileName) + " " + ResString.GetResourceString(ResourceStrings.File_replaced_in_ws);
                        }
                        else
                        {
                            tslabel_Status.Text = Path.GetFileName(fileName) + "  " + ResString.GetResourceString(ResourceStrings.Workspace_file_added);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "SOLIDWORKS");
            }
        }

        /// <summary>
        /// Adds one package entry to the open menu, but only after the menu has been created by its
        /// getter.
        /// </summary>
        public void addOpenWorkspaceMenu(string Header, string ReturnData, string Image = "")
        {
            if (m_openWorkspaceMenu != null)
            {
                MenuItem item = new MenuItem();
                item.Click += DynamicMenuItemClick;
                item.Header = Header;
                item.Tag = ReturnData;
                m_openWorkspaceMenu.Items.Add(item);

            }
        }

        /// <summary>
        /// Appends a separator and the Browse for folder item, which DynamicMenuItemClick matches
        /// by its Tag text.
        /// </summary>
        public void addOpenWorkspaceMenuBFF()
        {
            if (m_openWorkspaceMenu != null)
            {
                Separator sep = new Separator();
                m_openWorkspaceMenu.Items.Add(sep);
                MenuItem item = new MenuItem
                {
                    Header = ResString.GetResourceString(ResourceStrings.Browse_for_folder),
                    Tag = ResString.GetResourceString(ResourceStrings.Browse_for_folder),
                };
                item.Click += DynamicMenuItemClick;

                m_openWorkspaceMenu.Items.Add(item);
            }
        }

        /// <summary>
        /// Adds rows for files found on disk that are neither in the package mapping nor references
        /// of the root assembly. Except compares whole key-path pairs, so a name with a different
        /// path in the mapping still survives the subtraction, but no row is added because a row
        /// with that name already exists. A new row gets Added as both status and permission, root
        /// "N", version "NA" and resolution Skip.
        /// </summary>
        private void enumAddedFiles()
        {
            if (m_curWrkSpc == null) return;
            foreach (var badRef in m_curWrkSpc.Dictionary_WSDirectory_FileName_FilePath.Except(m_curWrkSpc.Dictionary_PkgFileName_FilePath).Except(m_curWrkSpc.Dictionary_Referances_FileName_FilePath))
            {
                var fileName = badRef.Key.ToString();
                var filePath = badRef.Value;
                // Every surviving file is recorded here, including names that get no new row
                // below. A key already present would make Add throw.
                m_curWrkSpc.Dictionary_Added_FileName_FilePath.Add(fileName.ToLower(), filePath);
                var rows = m_curWrkSpc.DtWSData.AsEnumerable().Where(x => string.Compare(x.Field<string>("fileName"), fileName, StringComparison.OrdinalIgnoreCase) == 0);
                var countRowsMatch = m_curWrkSpc.m_dtWSData.AsEnumerable().Count(x => string.Compare(x.Field<string>("fileName"), fileName, StringComparison.OrdinalIgnoreCase) == 0);
                if (countRowsMatch == 0)
                {
                    var exten = Path.GetExtension(fileName).ToLower();
                    var level = "";
                    string strStatus;
                    string Permission;
                    strStatus = ResString.GetResourceString(ResourceStrings.Added);
                    Permission = strStatus;
                    var rootNode = "N";
                    var versionnumber = "NA";
                    var md5Hash = "";
                    var comment = "";
                    var hashcode = "";
                    string resolution = ResString.GetResourceString(ResourceStrings.Skip);
                    var dispName = Path.GetFileName(filePath);
                    // Values are positional and must follow the DataTable's column order.
                    m_curWrkSpc.DtWSData.Rows.Add(dispName, "NA", strStatus, Permission, exten, filePath, rootNode, level, versionnumber, md5Hash, comment, false, hashcode, resolution, "", "");
                }
            }
        }

        /// <summary>
        /// Builds the reference dictionary from the root assembly, then adds a row for each
        /// reference whose name-path pair is missing from the package mapping and whose name has no
        /// row yet. The new row gets Added reference as both status and permission. enumAddedFiles
        /// depends on the reference dictionary filled here.
        /// </summary>
        private void enumAddedFileRefs()
        {
            enumAllTopLevelAsmRef();
            if (m_curWrkSpc == null) return;
            var strAddReference = ResString.GetResourceString(ResourceStrings.Added_Reference);
            foreach (var refFiles in m_curWrkSpc.Dictionary_Referances_FileName_FilePath.Except(m_curWrkSpc.Dictionary_PkgFileName_FilePath))
            {
                var fileName = refFiles.Key.ToString();
                var filePath = refFiles.Value;
                var countRowsMatch = m_curWrkSpc.m_dtWSData.AsEnumerable().Count(x => string.Compare(x.Field<string>("fileName"), fileName, StringComparison.OrdinalIgnoreCase) == 0);
                if (countRowsMatch == 0)
                {
                    string Permission;
                    Permission = strAddReference;
                    string exten = Path.GetExtension(fileName).ToLower();
                    string resolution = ResString.GetResourceString(ResourceStrings.Skip);

                    m_curWrkSpc.DtWSData.Rows.Add(Path.GetFileName(filePath), "NA", strAddReference, strAddReference, exten, filePath, "N", "", "", "", "", false, "", resolution, "");
                }

            }
        }
        #region onClick
        /// <summary>
        /// Opens the package picked from the menu, whose Tag holds its name. The browse item goes
        /// to browseforFoler. The open package (name compared without case against the textbox),
        /// unknown names and missing folders are refused. A folder that fails to load leads to an
        /// offer to delete it and then a close. On success the added rows are merged, the bottom
        /// panel is shown and the counters are set.
        /// </summary>
        private void DynamicMenuItemClick(object sender, RoutedEventArgs e)
        {
            var menu = e.OriginalSource as MenuItem;
            if (menu == null) return;
            string strWSorFolderName = menu.Tag.ToString();
            if (!string.IsNullOrEmpty(strWSorFolderName) && string.Compare(strWSorFolderName, ResString.GetResourceString(ResourceStrings.Browse_for_folder), StringComparison.OrdinalIgnoreCase) == 0)
            {
                browseforFoler();
                return;
            }
            if (string.Compare(strWSorFolderName, tbWrkSpcName.Text, StringComparison.OrdinalIgnoreCase) == 0)
            {
                MessageBox.Show(strWSorFolderName + " " + ResString.GetResourceString(ResourceStrings.Workspace_isopen), ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange));
                return;
            }
            if (!m_dicWrkspsName_FldrPath.ContainsKey(strWSorFolderName))
            {
                MessageBox.Show(strWSorFolderName + " " + ResString.GetResourceString(ResourceStrings.Workspace_details_not_found), ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange));
                return;
            }

            var folderpath = m_dicWrkspsName_FldrPath[strWSorFolderName];
            if (!Directory.Exists(folderpath))
            {
                Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Invalid_file_path), folderpath + " \n " + ResString.GetResourceString(ResourceStrings.Invalid_PKG_MSG), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                return;
            }

            // On failure loadWorkspaceInGrid leaves the previous package in m_curWrkSpc;
            // closePackage below clears it.
            if (!loadWorkspaceInGrid(folderpath))
            {
                bool? bln = false;
                bln = Notifier.ShowDialog(strWSorFolderName + " " + ResString.GetResourceString(ResourceStrings.Invalid_PKG), ResString.GetResourceString(ResourceStrings.Invalid_PKG_MSG) + " \n" + ResString.GetResourceString(ResourceStrings.Workspace_Q_delete_workspace), Notifier.Type.QUESTION_WARNING, "SOLIDWORKS", m_backDlgStyle, m_parentWindow);
                if (bln == true)
                {
                    deleteWorkspaceFolder(strWSorFolderName);
                }

                closePackage();
                return;
            }

            enumAddedFileRefs();
            enumAddedFiles();
            showBottomPanel(strWSorFolderName);
            updateUICount();
        }

        /// <summary>
        /// Opens a package from a folder chosen in a dialog. Inside the root (a substring test,
        /// with case), the name must be in the XML list and must not be the open package. Outside
        /// it, the user confirms, and the folder's own name becomes the package name without being
        /// added to the dictionary or the XML.
        /// </summary>
        private void browseforFoler()
        {
            string userSelectedPath = "";
            using (var folderDlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    userSelectedPath = folderDlg.SelectedPath;
                }
            }

            if (!string.IsNullOrEmpty(userSelectedPath))
            {
                var WrkSpceFolderPath = getWorkspaceFolder();

                string wsName;
                if (userSelectedPath.Contains(WrkSpceFolderPath))
                {
                    var xmlWorkspaceInfo = new XmlWorkspaceInfo();
                    wsName = xmlWorkspaceInfo.getWorkspceNameofFolder(userSelectedPath);
                    if (string.IsNullOrEmpty(wsName))
                    {
                        Notifier.ShowDialog("Edit package", "Selected folder is not present in workspace database", Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                        return;
                    }

                    if ((wsName == WrkspaceName) && (m_curWrkSpc != null))
                    {
                        Notifier.ShowDialog(WrkspaceName, ResString.GetResourceString(ResourceStrings.Workspace_isopen), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                        return;
                    }

                    if (!loadWorkspaceInGrid(userSelectedPath)) {
                        Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Invalid_PKG), ResString.GetResourceString(ResourceStrings.Invalid_PKG_MSG), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                        closePackage();
                        return;
                    }

                    tbWrkSpcName.Text = wsName;
                    WrkspaceName = wsName;
                    showBottomPanel(WrkspaceName);
                    enumAddedFileRefs();
                    enumAddedFiles();
                    updateUICount();
                }
                else
                {
                    bool? blnRet = false;
                    blnRet = Notifier.ShowDialog("Package Folder", "Package folder selected is out of workspace do you want to continue? ", Notifier.Type.QUESTION, "SOLIDWORKS", m_backDlgStyle, m_parentWindow);
                    if (blnRet == false)
                        return;

                    if (!loadWorkspaceInGrid(userSelectedPath)) {
                        Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Invalid_PKG), ResString.GetResourceString(ResourceStrings.Invalid_PKG_MSG), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                        closePackage();
                        return;
                    }

                    DirectoryInfo dirinfo = new DirectoryInfo(userSelectedPath);
                    tbWrkSpcName.Text = dirinfo.Name;
                    WrkspaceName = dirinfo.Name;
                    showBottomPanel(WrkspaceName);
                    enumAddedFileRefs();
                    enumAddedFiles();
                    updateUICount();
                }
            }
        }

        /// <summary>
        /// Turns the workspace options and filter buttons on or off; the filter strip turns dark
        /// blue when on and light grey when off.
        /// </summary>
        private void enabledLowerPanelContents(bool visible)
        {
            spworkspaceOptions.IsEnabled = visible;
            spfilterbtn.IsEnabled = visible;
            if (visible == true)
            {
                gridFilterBtn.Background = new SolidColorBrush(Color.FromArgb(255, 0, 86, 133));
            }
            else
            {
                gridFilterBtn.Background = new SolidColorBrush(Color.FromArgb(255, 228, 228, 228));
            }
        }

        private void openWorkspaceMenuItemClick(object sender, RoutedEventArgs e)
        {
            var menu = e.OriginalSource as MenuItem;
            if (menu != null)
            {
                MessageBox.Show(menu.Tag.ToString());
            }
        }

        /// <summary>
        /// Opens a package through a folder dialog. The XML list gives the name for the folder and
        /// then the folder for that name, and the folder from the XML is the one that loads. Before
        /// loading, the name is added to the list and the menu when missing, and the dictionary
        /// entry is set to the XML path, replacing any older path.
        /// </summary>
        private void SplitButtonOpenWorkspaceCommand_Button(object sender, ExecutedRoutedEventArgs e)
        {
            string workspaceFolder = "";
            using (var folderDlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    workspaceFolder = folderDlg.SelectedPath;
                }
            }

            if (!string.IsNullOrEmpty(workspaceFolder))
            {
                var xmlWorkspaceInfo = new XmlWorkspaceInfo();
                string wssName = xmlWorkspaceInfo.getWorkspceNameofFolder(workspaceFolder);
                if (string.IsNullOrEmpty(wssName))
                {
                    Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Invalid_path), workspaceFolder, Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                    return;
                }

                if ((wssName == WrkspaceName) && (m_curWrkSpc != null))
                {
                    Notifier.ShowDialog(WrkspaceName, ResString.GetResourceString(ResourceStrings.Workspace_isopen), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                    return;
                }

                string strFolder = xmlWorkspaceInfo.getFolderofWorkspace(wssName);
                if (!m_listWSfolders.Contains(wssName))
                {
                    m_listWSfolders.Add(wssName);
                }
                // Checking Tag avoids a second menu item for a package that is already listed.
                if (!OpenWorkspaceMenu.Items.OfType<MenuItem>().Any(item => (item.Tag as string) == wssName))
                {
                    addOpenWorkspaceMenu(wssName, wssName);
                }

                if (m_dicWrkspsName_FldrPath.ContainsKey(wssName))
                {
                    m_dicWrkspsName_FldrPath[wssName] = strFolder;
                }
                else
                {
                    try
                    {
                        m_dicWrkspsName_FldrPath.Add(wssName, strFolder);
                    }
                    catch (ArgumentException)
                    {
                        MessageBox.Show(ResString.GetResourceString(ResourceStrings.Workspace_exists), ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange));
                    }
                }


                if (!loadWorkspaceInGrid(strFolder)) {
                    Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Invalid_PKG), ResString.GetResourceString(ResourceStrings.Invalid_PKG_MSG), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                    closePackage();
                    return;
                }

                tbWrkSpcName.Text = wssName;
                WrkspaceName = wssName;
                showBottomPanel(WrkspaceName);
                enumAddedFileRefs();
                enumAddedFiles();
                updateUICount();
            }
        }

        /// <summary>
        /// Dispatches the package options menu by the clicked item's Tag. Close, Rename, Delete and
        /// Export compare against localized strings; "Update" is a fixed literal. The Tag is read
        /// without a null check, so the clicked source must be a MenuItem with a Tag.
        /// </summary>
        private void workspaceOpionsContextMenu_Click(object sender, RoutedEventArgs e)
        {
            string strMenuItemTitle = (e.OriginalSource as MenuItem).Tag.ToString();
            // Hides the rename buttons, then takes the same reset steps as closePackage, apart
            // from clearing the thumbnail cache.
            if (strMenuItemTitle == CLOSE)
            {
                btnokRenameWS.Visibility = Visibility.Hidden;
                btnCancelRename.Visibility = Visibility.Hidden;
                btnHelp2.Visibility = Visibility.Visible;
                dgvSelectedWrkSpc.ItemsSource = null;
                dgvSelectedWrkSpc.Items.Clear();
                m_curWrkSpc = null;
                tbWrkSpcName.Text = "";
                enumXMLWorkspaces();
                showTopPanel();
                return;
            }
            // Puts the name box into edit mode with the caret at the end; btnokRenameWS_Click or
            // Enter commits and btnCancelRename_Click or Escape cancels.
            if (strMenuItemTitle == RENAME)
            {
                btnHelp2.Visibility = Visibility.Hidden;
                tbWrkSpcName.IsReadOnly = false;
                tbWrkSpcName.CaretIndex = tbWrkSpcName.Text.Length;
                tbWrkSpcName.ScrollToEnd();
                tbWrkSpcName.Focus();
                btnokRenameWS.Visibility = Visibility.Visible;
                btnCancelRename.Visibility = Visibility.Visible;
                return;
            }
            // Deletes the open package after checking that its name is known and its recorded
            // folder exists. The folder removed is the open package's local folder, which is
            // cleared of read-only flags first. The control then returns to the top panel with
            // WrkspaceName cleared.
            if (strMenuItemTitle == DELETE)
            {
                btnokRenameWS.Visibility = Visibility.Hidden;
                btnCancelRename.Visibility = Visibility.Hidden;
                btnHelp2.Visibility = Visibility.Visible;
                if (m_curWrkSpc != null)
                {
                    var strWSname = tbWrkSpcName.Text;

                    if (!m_dicWrkspsName_FldrPath.ContainsKey(strWSname))
                    {
                        Notifier.ShowDialog(strWSname, ResString.GetResourceString(ResourceStrings.Workspace_details_not_found), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                        return;
                    }

                    var folderpath = m_dicWrkspsName_FldrPath[strWSname];
                    if (!Directory.Exists(folderpath))
                    {
                        Notifier.ShowDialog(strWSname, ResString.GetResourceString(ResourceStrings.Invalid_path), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                        return;
                    }

                    // The dictionary and XML entries are removed before the folder delete; a
                    // failed delete is shown and the package still closes.
                    bool? blnRet = Notifier.ShowDialog("", strWSname, Notifier.Type.DELPKG, "SOLIDWORKS", m_backDlgStyle, m_parentWindow);
                    if (blnRet == true)
                    {
                        if (m_dicWrkspsName_FldrPath.ContainsKey(strWSname))
                        {
                            m_dicWrkspsName_FldrPath.Remove(strWSname);
                            var xmlWorkspaceInfo = new XmlWorkspaceInfo();
                            xmlWorkspaceInfo.deleteWorkspace(strWSname);
                        }
                        try
                        {
                            var folderInfo = new DirectoryInfo(m_curWrkSpc.CurrentWSLocalFolder);
                            markFileFileAttributes(ResString.GetResourceString(ResourceStrings.ReadOnly), FileAttributes.Normal);
                            var folderName = folderInfo.Parent.ToString();
                            folderInfo.Delete(true);
                            tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Package_deleted);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "SOLIDWORKS");
                        }
                        dgvSelectedWrkSpc.ItemsSource = null;
                        dgvSelectedWrkSpc.Items.Clear();
                        m_curWrkSpc = null;
                        tbWrkSpcName.Text = "";
                        WrkspaceName = "";
                        enumXMLWorkspaces();
                        showTopPanel();
                    }
                }
            }
            else if (strMenuItemTitle == EXPORT)
            {
                btnokRenameWS.Visibility = Visibility.Hidden;
                btnCancelRename.Visibility = Visibility.Hidden;
                btnHelp2.Visibility = Visibility.Visible;
                if (m_curWrkSpc != null)
                {
                    bool bupdate = false;
                    bool? rstmsgb = false;
                    // Stops at the first open, unsaved file. Items follows the view's RowFilter,
                    // so only rows shown in the grid are checked.
                    for (int r = 0; r < dgvSelectedWrkSpc.Items.Count; r++)
                    {
                        var row = dgvSelectedWrkSpc.Items[r] as DataRowView;
                        if (row != null)
                        {
                            var filepath = row.Row["FilePath"] as string;
                            if (!(String.IsNullOrEmpty(filepath) || !File.Exists(filepath)))
                            {
                                if (SwAddin.isFileOpenInSW(filepath) && SwAddin.isFileDirtyInSW(filepath))
                                {
                                    bupdate = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (bupdate == true)
                    {
                        rstmsgb = Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Export_unsaved_files), ResString.GetResourceString(ResourceStrings.Export_unsaved_files_msg), Notifier.Type.QUESTION_WARNING_YES_NO, "SOLIDWORKS", m_backDlgStyle, m_parentWindow);
                        if (rstmsgb == false)
                            return;
                    }

                    // A failed reload has already closed the package, so the export stops here.
                    if (!reloadWorkspace()) return;

                    var exportForView = new Export();
                    exportForView.Width = GridTop.ActualWidth;
                    exportForView.Height = GridTop.ActualHeight;
                    rstmsgb = exportForView.ShowDialog();
                    if (rstmsgb == true)
                    {
                        var filedlg = new Microsoft.Win32.SaveFileDialog();
                        filedlg.FileName = WrkspaceName;
                        filedlg.DefaultExt = ".sldpkg";
                        filedlg.Filter = "sldpkg(*.sldpkg;*.SLDPKG)|*.sldpkg;*.SLDPKG|Zip files(*.zip;*.ZIP)|*.zip;*.ZIP)";
                        tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Exporting_file_please_wait);
                        rstmsgb = filedlg.ShowDialog();
                        if (rstmsgb == true)
                        {
                            Mouse.SetCursor(Cursors.Wait);
                            string outfilePatth = filedlg.FileName;
                            // The temporary folder is the temp path plus the output's base name
                            // plus a random name, e.g. %TEMP% + "MyPkg" + "k3vq0xz2.r1m", so
                            // repeated exports never collide.
                            string strfolderPath = Path.GetTempPath();
                            strfolderPath += Path.GetFileNameWithoutExtension(outfilePatth);
                            strfolderPath += Path.GetRandomFileName();
                            try
                            {
                                CopyFilesRecursively(m_curWrkSpc.CurrentWSLocalFolder, strfolderPath);
                                // Uses the folder mode, clearing flags on every part, assembly and
                                // drawing in the copy so the archive holds writable files and the
                                // copy can be deleted afterwards.
                                markFileFileAttributes("", FileAttributes.Normal, strfolderPath);
                                if (File.Exists(outfilePatth))
                                {
                                    try
                                    {
                                        File.Delete(outfilePatth);
                                    }
                                    catch (Exception exception)
                                    {
                                        MessageBox.Show(exception.Message);
                                    }
                                }
                                XcdZip.compress(strfolderPath, outfilePatth);
                                Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Package_exported), ResString.GetResourceString(ResourceStrings.Package_exported_msg), Notifier.Type.MSG, "SOLIDWORKS", BackDialogStyle.None);
                                tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Package_exported_msg);
                                Directory.Delete(strfolderPath, true);
                            }
                            catch (Exception exception)
                            {
                                Mouse.SetCursor(Cursors.Arrow);
                                MessageBox.Show(exception.Message + ResString.GetResourceString(ResourceStrings.Failed_to_export), "SOILDWORKS");
                            }
                        }
                        else
                        {
                            tslabel_Status.Text = ".";
                        }
                        // Mouse.SetCursor is a temporary override, so the arrow is set back on
                        // every path that leaves the save branch.
                        Mouse.SetCursor(Cursors.Arrow);
                        return;
                    }
                }
            }
            else if (strMenuItemTitle == "Update")
            {
                btnokRenameWS.Visibility = Visibility.Hidden;
                btnCancelRename.Visibility = Visibility.Hidden;
                btnHelp2.Visibility = Visibility.Visible;
                // Update needs an open name; a true result from UpdatePackage re-reads the menu
                // and reloads the package.
                if (string.IsNullOrEmpty(WrkspaceName)) { return; }
                var updateForView = new UpdatePackage();
                if (updateForView.ShowDialog() == true)
                {
                    enumXMLWorkspaces();
                    reloadWorkspace();
                }
            }
        }

        /// <summary>
        /// Copies a file into the package root, overwriting one of the same name, and returns true
        /// on success. A missing source shows an error and gives false. Only IOException is
        /// handled; other exceptions reach the caller.
        /// </summary>
        private bool addFileinWorkspace(string selectedFile)
        {
            bool blnRet = false;
            string selpart = selectedFile;
            if (!File.Exists(selpart))
            {
                Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.File_not_found), Path.GetFileName(selpart) + " " + ResString.GetResourceString(ResourceStrings.File_not_found), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                return blnRet;
            }
            else
            {
                if (m_curWrkSpc == null) return blnRet;
                var filepath = m_curWrkSpc.CurrentWSLocalFolder + "\\" + Path.GetFileName(selpart);
                try { File.Copy(selpart, filepath, true); blnRet = true; }
                catch (IOException iox) { MessageBox.Show(iox.Message, "SOLIDWORKS"); }
            }
            return blnRet;
        }
        #endregion

        #region splitButtonCommand
        /// <summary>
        /// Opens the package folder in Explorer. Appending a backslash and then taking
        /// GetDirectoryName yields the folder itself, e.g. "C:\P" becomes "C:\P\" and then "C:\P"
        /// again.
        /// </summary>
        private void SplitButtonPackageFolderCommand_Button(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_curWrkSpc == null) return;
            System.Diagnostics.Process.Start(Path.GetDirectoryName(m_curWrkSpc.CurrentWSLocalFolder + "\\"));
        }

        /// <summary>
        /// Command handler for the Add Files split button. It follows the same checks, dialogs and
        /// reload as browseforFile, and all errors are shown in a message box.
        /// </summary>
        private void SplitButtonAddFilesCommand_Button(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (m_curWrkSpc == null) return;
                var fileoptDialog = new Microsoft.Win32.OpenFileDialog { Filter = "Parts(*.sldprt;*.SLDPRT)|*.sldprt;*.SLDPRT|Assembly(*.sldasm;*.SLDASM)|*.sldasm;*.SLDASM)|Drawing(*.slddrw;*.SLDDRW)|*.slddrw;*.SLDDRW" };
                var rst = fileoptDialog.ShowDialog();
                string fileName;
                if (rst == true)
                {
                    fileName = fileoptDialog.FileName;
                }
                else return;
                if (isFileInWorkspaceLocalFolder(fileName.ToLower()))
                {
                    Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Workspace_file_present), Path.GetFileName(fileName) + "  " + ResString.GetResourceString(ResourceStrings.Workspace_file_present), Notifier.Type.MSG, "SOLIDWORKS", BackDialogStyle.None);
                    return;
                }

                bool? bln = false;
                var filePath = m_curWrkSpc.CurrentWSLocalFolder + "\\" + Path.GetFileName(fileName);
                var replaceFile = false;
                //Logic to decide shal be add / overwrite / replace while adding promts
                if (File.Exists(filePath))
                {
                    bln = Notifier.ShowDialog("", filePath, Notifier.Type.OVERWRITE, "SOLIDWORKS", m_backDlgStyle, m_parentWindow);
                    if (bln == false)
                        return;
                    replaceFile = true;
                }
                else
                {
                    var addrefence = new FindReferences();
                    addrefence.RootFilePath = fileName;
                    addrefence.ShowAsAddFileWindow = true;
                    bln = addrefence.ShowDialog();
                }

                if (bln == true)
                {
                    if (!String.IsNullOrEmpty(fileName))
                    {
                        reloadWorkspace();
                        if (replaceFile)
                        {
                            tslabel_Status.Text = Path.GetFileName(fileName) + " " + ResString.GetResourceString(ResourceStrings.File_replaced_in_ws);
                        }
                        else
                        {
                            tslabel_Status.Text = Path.GetFileName(fileName) + "  " + ResString.GetResourceString(ResourceStrings.Workspace_file_added);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "SOLIDWORKS");
            }
        }
        #endregion

        /// <summary>
        /// Imports a package through the ImportPackage dialog. When that dialog returns true and
        /// its folder exists, the grid is cleared and the folder loads like any other package.
        /// Name, bottom panel and lower-panel buttons follow. The menu is re-read whenever the
        /// dialog returns true, even if the folder check failed.
        /// </summary>
        private void createNewWorkspace_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ImportPackage importForView = new ImportPackage();
                bool? bln = importForView.ShowDialog();
                if (bln == true)
                {
                    if (Directory.Exists(importForView.currentWorkspaceFolder))
                    {
                        dgvSelectedWrkSpc.ItemsSource = null;
                        dgvSelectedWrkSpc.Items.Clear();
                        m_curWrkSpc = null;

                        if (!loadWorkspaceInGrid(importForView.currentWorkspaceFolder))
                        {
                            Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Invalid_PKG), ResString.GetResourceString(ResourceStrings.Invalid_PKG_MSG), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                            closePackage();
                            return;
                        }

                        enumAddedFileRefs();
                        enumAddedFiles();
                        updateUICount();

                        tbWrkSpcName.Text = importForView.currentWorkspaceName;
                        WrkspaceName = importForView.currentWorkspaceName;
                        showBottomPanel(WrkspaceName);
                        enabledLowerPanelContents(true);
                        tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Status) + ":" + ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange) + " Package imported";
                    }

                    //Update the Menu;
                    enumXMLWorkspaces();
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "SOLIDWORKS");
            }
        }

        /// <summary>
        /// Shows the settings dialog modally and ignores its result.
        /// </summary>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            Settings settingsView = new Settings();
            settingsView.ShowDialog();
        }

        /// <summary>
        /// Commits the rename. Empty names, path-invalid characters and names already in the
        /// dictionary are rejected. The last two return before the edit controls are reset, so the
        /// user can correct the name. An unchanged name, or no open package, just leaves edit mode.
        /// WrkspaceName takes the new name before the XML is updated, so it keeps it even when
        /// updateWorkspaceNameinXML reports failure.
        /// </summary>
        private void btnokRenameWS_Click(object sender, RoutedEventArgs e)
        {
            var oldName = WrkspaceName;
            var newName = tbWrkSpcName.Text;
            if (string.IsNullOrEmpty(newName))
            {
                Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Invalid_workspace_name), newName + "  " + ResString.GetResourceString(ResourceStrings.Invalid_workspace_name), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
            }
            else if (newName != oldName && m_curWrkSpc != null)
            {
                if (FilePathHasInvalidChars(newName))
                {
                    Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Invalid_workspace_name), newName + "  " + ResString.GetResourceString(ResourceStrings.Invalid_workspace_name), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                    return;
                }
                if (m_dicWrkspsName_FldrPath.ContainsKey(newName))
                {
                    Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Unable_to_Rename), newName + "  " + ResString.GetResourceString(ResourceStrings.Package_exists_specify_name), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                    return;
                }
                if (m_dicWrkspsName_FldrPath.ContainsKey(oldName))
                {
                    m_dicWrkspsName_FldrPath.renameKey(oldName, newName);
                    WrkspaceName = newName;
                    var xmlWorkspaceInfo = new XmlWorkspaceInfo();
                    if (xmlWorkspaceInfo.updateWorkspaceNameinXML(oldName, newName))
                    {
                        tslabel_Status.Text = newName + ",  " + ResString.GetResourceString(ResourceStrings.Workspace_name_updated);
                        enumXMLWorkspaces();
                    }
                    else
                    {
                        Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Unable_to_Rename), newName + "  " + ResString.GetResourceString(ResourceStrings.Package_exists_specify_name), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                    }
                }
                else
                {
                    Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Workspace_not_found), newName + "  " + ResString.GetResourceString(ResourceStrings.Workspace_not_found), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                }
            }
            tbWrkSpcName.IsReadOnly = true;
            btnCancelRename.Visibility = Visibility.Hidden;
            btnokRenameWS.Visibility = Visibility.Hidden;
            btnHelp2.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Leaves edit mode and puts back the name held in WrkspaceName, dropping whatever was
        /// typed.
        /// </summary>
        private void btnCancelRename_Click(object sender, RoutedEventArgs e)
        {
            btnHelp2.Visibility = Visibility.Visible;
            tbWrkSpcName.IsReadOnly = true;
            btnCancelRename.Visibility = Visibility.Hidden;
            btnokRenameWS.Visibility = Visibility.Hidden;
            tbWrkSpcName.Text = WrkspaceName;
        }

        /// <summary>
        /// The reload comes first, then the menu is rebuilt, so packages whose folders vanished
        /// drop out of the list.
        /// </summary>
        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            reloadWorkspace();
            enumXMLWorkspaces();
        }

        /// <summary>
        /// Builds a DataView filter in which each space-separated term must appear in fileName.
        /// "bolt m6" becomes "(fileName LIKE '%bolt%') AND (fileName LIKE '%m6%')". Empty text
        /// gives '%%', which matches every row with a file name. The assignment replaces any type
        /// filter set by the filter buttons.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_curWrkSpc == null) return;
            var searchString = "";
            var arrayStr = tbSearchdgv.Text.Split(' ');
            foreach (string item in arrayStr)
            {
                var escapedItem = EscapeLikeValue(item);
                if (searchString.Length == 0)
                    searchString = "(fileName LIKE '%" + escapedItem + "%')";
                else
                    searchString = searchString + " AND (fileName LIKE '%" + escapedItem + "%')";
            }
            m_curWrkSpc.DtWSView.RowFilter = searchString;
        }

        /// <summary>
        /// Makes a term literal inside a DataView LIKE pattern: *, %, [ and ] are wrapped in
        /// brackets, and a single quote is doubled to stay inside the string literal. For example,
        /// a%b's becomes a[%]b''s.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private void tbSearchdgv_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the placeholder text when it equals the localized Search word. Setting Text
            // raises TextChanged, so the filter is rebuilt at once.
            if (string.Compare(tbSearchdgv.Text, ResString.GetResourceString(ResourceStrings.Search), StringComparison.OrdinalIgnoreCase) == 0)
            {
                tbSearchdgv.Text = "";
                tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.ToolTip_Search);
            }
        }

        /// <summary>
        /// Enter commits the rename and Escape cancels it, through the same handlers as the
        /// buttons.
        /// </summary>
        private void tbWrkSpcName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return) //return key or Enter Key (same)
            {
                btnokRenameWS_Click(sender, e);
                return;
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                btnCancelRename_Click(sender, e);
            }
        }

        /// <summary>
        /// The four type filters act as exclusive toggles. Each click clears the row filter and
        /// points DtWSView back at DefaultView, which also drops any search filter, then flips its
        /// own flag. When the flag turns on, its filter is applied and the other three flags and
        /// buttons are cleared. For example, with Parts on, clicking Assembly shows only .sldasm
        /// rows.
        /// </summary>
        private bool m_filterParts;
        private void btnFilterParts_Click(object sender, RoutedEventArgs e)
        {
            if (m_curWrkSpc == null) return;
            m_curWrkSpc.DtWSView.RowFilter = string.Empty;
            var filterstr = "fileExtension = '.sldprt'";
            m_curWrkSpc.DtWSView = m_curWrkSpc.DtWSData.DefaultView;
            m_filterParts = !m_filterParts;
            if (m_filterParts == true)
            {
                m_curWrkSpc.DtWSView.RowFilter = filterstr;
                m_filterAssembly = false;
                m_filterDrawing = false;
                m_filterTopAssembly = false;
                btnFilterAssembly.IsChecked = false;
                btnFilterDrawing.IsChecked = false;
                btnFilterTopAssembly.IsChecked = false;
                tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Part_files);
            }
            else
            {
                m_curWrkSpc.DtWSView.RowFilter = string.Empty;
                tslabel_Status.Text = "";
            }
            dgvSelectedWrkSpc.ItemsSource = m_curWrkSpc.DtWSView;
        }

        private bool m_filterAssembly;
        private void btnFilterAssembly_Click(object sender, RoutedEventArgs e)
        {
            if (m_curWrkSpc == null) return;
            m_curWrkSpc.DtWSView.RowFilter = string.Empty;
            var filterstr = "fileExtension = '.sldasm'";
            m_curWrkSpc.DtWSView = m_curWrkSpc.DtWSData.DefaultView;
            m_filterAssembly = !m_filterAssembly;
            if (m_filterAssembly == true)
            {
                m_curWrkSpc.DtWSView.RowFilter = filterstr;
                m_filterParts = false;
                m_filterDrawing = false;
                m_filterTopAssembly = false;
                btnFilterParts.IsChecked = false;
                btnFilterDrawing.IsChecked = false;
                btnFilterTopAssembly.IsChecked = false;
                tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Assembly_files);
            }
            else
            {
                m_curWrkSpc.DtWSView.RowFilter = string.Empty;
                tslabel_Status.Text = "";
            }
            dgvSelectedWrkSpc.ItemsSource = m_curWrkSpc.DtWSView;
        }

        private bool m_filterDrawing;
        private void btnFilterDrawing_Click(object sender, RoutedEventArgs e)
        {
            if (m_curWrkSpc == null) return;
            m_curWrkSpc.DtWSView.RowFilter = string.Empty;
            var filterstr = "fileExtension = '.slddrw'";
            m_curWrkSpc.DtWSView = m_curWrkSpc.DtWSData.DefaultView;
            m_filterDrawing = !m_filterDrawing;
            if (m_filterDrawing == true)
            {
                m_curWrkSpc.DtWSView.RowFilter = filterstr;
                m_filterParts = false;
                m_filterAssembly = false;
                m_filterTopAssembly = false;
                btnFilterParts.IsChecked = false;
                btnFilterAssembly.IsChecked = false;
                btnFilterTopAssembly.IsChecked = false;
                tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Drawing_files);
            }
            else
            {
                m_curWrkSpc.DtWSView.RowFilter = string.Empty;
                tslabel_Status.Text = "";
            }
            dgvSelectedWrkSpc.ItemsSource = m_curWrkSpc.DtWSView;
        }

        private bool m_filterTopAssembly;
        private void btnFilterTopAssembly_Click(object sender, RoutedEventArgs e)
        {
            if (m_curWrkSpc == null) return;
            m_curWrkSpc.DtWSView.RowFilter = string.Empty;
            // Filters on the root marker instead of an extension, keeping only the row whose
            // rootnode is "Y".
            var filterstr = "rootnode = 'Y'";
            m_curWrkSpc.DtWSView = m_curWrkSpc.DtWSData.DefaultView;
            m_filterTopAssembly = !m_filterTopAssembly;
            if (m_filterTopAssembly == true)
            {
                m_curWrkSpc.DtWSView.RowFilter = filterstr;
                btnFilterParts.IsChecked = false;
                btnFilterAssembly.IsChecked = false;
                btnFilterDrawing.IsChecked = false;
                m_filterParts = false;
                m_filterAssembly = false;
                m_filterDrawing = false;
                tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Top_level_asm);
            }
            else
            {
                m_curWrkSpc.DtWSView.RowFilter = string.Empty;
                tslabel_Status.Text = "";
            }
            dgvSelectedWrkSpc.ItemsSource = m_curWrkSpc.DtWSView;
        }

        /// <summary>
        /// Opens the selected row's file in the CAD session and reports the result on the status
        /// line. A row without a path gets a not-found message, and its Status is set to Deleted
        /// only when it was empty.
        /// </summary>
        private void dgvRow_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (dgvSelectedWrkSpc.SelectedItem == null) return;
                var row = dgvSelectedWrkSpc.SelectedItem as DataRowView;
                Mouse.SetCursor(Cursors.Wait);
                if (row != null)
                {
                    var filepath = row.Row["FilePath"] as string;
                    if (!String.IsNullOrEmpty(filepath))
                    {
                        tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Openingfile_plswait);
                        bool bret = false;
                        try
                        {
                            bret = SwAddin.openFileInSW(filepath);
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message, "SOLIDWORKS");
                            return;
                        }
                        if (bret)
                        {
                            tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.fileopnedinSW);
                        }
                        else
                        {
                            tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Failed_to_open);
                        }
                    }
                    else
                    {
                        tslabel_Status.Text = Path.GetFileName(filepath) + ResString.GetResourceString(ResourceStrings.file_notfound_in_pkg);
                        if (String.IsNullOrEmpty(row.Row["Status"] as string))
                        {
                            row.Row["Status"] = ResString.GetResourceString(ResourceStrings.Deleted);
                        }
                    }
                }
                Mouse.SetCursor(Cursors.Arrow);
            }
            catch (Exception exception)
            {
                Mouse.SetCursor(Cursors.Arrow);
                MessageBox.Show(exception.Message, "SOLIDWORKS");
            }
        }

        /// <summary>
        /// Context-menu version of the double-click open, with the same checks and status handling
        /// but no cursor change.
        /// </summary>
        private void dgvContextMenuOpen(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgvSelectedWrkSpc.SelectedItem == null) return;
                var row = dgvSelectedWrkSpc.SelectedItem as DataRowView;
                if (row != null)
                {
                    var filepath = row.Row["FilePath"] as string;
                    if (!String.IsNullOrEmpty(filepath))
                    {
                        tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Openingfile_plswait);
                        bool bret = false;
                        try
                        {
                            bret = SwAddin.openFileInSW(filepath);
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message, ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange));
                            return;
                        }
                        if (bret)
                        {
                            tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.fileopnedinSW);
                        }
                        else
                        {
                            tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.Failed_to_open);
                        }
                    }
                    else
                    {
                        tslabel_Status.Text = Path.GetFileName(filepath) + " " + ResString.GetResourceString(ResourceStrings.file_notfound_in_pkg);
                        if (String.IsNullOrEmpty(row.Row["Status"] as string))
                        {
                            row.Row["Status"] = ResString.GetResourceString(ResourceStrings.Deleted);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "SOLIDWORKS");
            }
        }

        /// <summary>
        /// Copies the selected row's full path to the clipboard. A row without a path is handled as
        /// in the open handlers.
        /// </summary>
        private void dgvContextMenuCopyPath(object sender, RoutedEventArgs e)
        {
            if (dgvSelectedWrkSpc.SelectedItem == null) return;
            var row = dgvSelectedWrkSpc.SelectedItem as DataRowView;
            if (row != null)
            {
                var filepath = row.Row["FilePath"] as string;
                if (!String.IsNullOrEmpty(filepath))
                {
                    Clipboard.SetText(filepath);
                    tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.FilePath_CopiedtoCB);
                }
                else
                {
                    tslabel_Status.Text = Path.GetFileName(filepath) + " " + ResString.GetResourceString(ResourceStrings.file_notfound_in_pkg);
                    if (String.IsNullOrEmpty(row.Row["Status"] as string))
                    {
                        row.Row["Status"] = ResString.GetResourceString(ResourceStrings.Deleted);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the folder holding the selected row's file; when that folder is missing, nothing
        /// happens.
        /// </summary>
        private void dgvContextMenuOpenFolder(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgvSelectedWrkSpc.SelectedItem == null) return;
                var row = dgvSelectedWrkSpc.SelectedItem as DataRowView;
                if (row != null)
                {
                    var filepath = row.Row["FilePath"] as string;
                    if (!String.IsNullOrEmpty(filepath))
                    {
                        var dirpath = Path.GetDirectoryName(filepath);
                        if (Directory.Exists(dirpath))
                        {
                            dirpath = dirpath + "\\";
                            System.Diagnostics.Process.Start(dirpath); //opens Windows Explorer
                        }
                    }
                    else
                    {
                        tslabel_Status.Text = Path.GetFileName(filepath) + " " + ResString.GetResourceString(ResourceStrings.file_notfound_in_pkg);
                        if (String.IsNullOrEmpty(row.Row["Status"] as string))
                        {
                            row.Row["Status"] = ResString.GetResourceString(ResourceStrings.Deleted);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "SOLIDWORKS");
            }
        }

        /// <summary>
        /// Removes files that were added to the package. The selection is copied into a list first,
        /// because removing rows changes SelectedItems during iteration. Only rows whose Status is
        /// exactly Added can be removed; Added reference and mapped files get a notice instead.
        /// Each confirmed file is deleted from disk, then its row is removed and the grid rebound.
        /// </summary>
        private void dgvContextMenuRemove(object sender, RoutedEventArgs e)
        {
            if (dgvSelectedWrkSpc.SelectedItem == null) return;
            List<DataRowView> list = new List<DataRowView>();
            for (int r = 0; r < dgvSelectedWrkSpc.SelectedItems.Count; r++)
            {
                var row = dgvSelectedWrkSpc.SelectedItems[r] as DataRowView;
                list.Add(row);
            }

            foreach (var row in list)
            {
                if (row != null)
                {
                    var filepath = row.Row["FilePath"] as string;
                    if (!(String.IsNullOrEmpty(filepath)))
                    {
                        var strState = row.Row[Convert.ToInt32(gridColumnNO.Status)] as string;
                        if (strState != ResString.GetResourceString(ResourceStrings.Added))
                        {
                            Notifier.ShowDialog(ResString.GetResourceString(ResourceStrings.Unable_to_Delete), Path.GetFileName(filepath) + " " + ResString.GetResourceString(ResourceStrings.File_in_3DEXPERIENCE_package_cannot_deleted), Notifier.Type.MSG, "SOLIDWORKS", BackDialogStyle.None);
                            continue;
                        }
                        bool? bln = Notifier.ShowDialog("", filepath, Notifier.Type.DELFILE, "SOLIDWORKS", m_backDlgStyle, m_parentWindow);
                        if (bln == true && m_curWrkSpc != null)
                        {
                            try
                            {
                                File.Delete(filepath);
                                DataView objdv = (DataView)dgvSelectedWrkSpc.ItemsSource;
                                objdv.Table.Rows.Remove(row.Row);
                                m_curWrkSpc.DtWSView = objdv;
                                dgvSelectedWrkSpc.ItemsSource = objdv;                                
                                tslabel_Status.Text = Path.GetFileName(filepath) + " " + ResString.GetResourceString(ResourceStrings.File_removed_from_pkg);
                            }
                            catch (Exception exception)
                            {
                                MessageBox.Show(exception.Message + ResString.GetResourceString(ResourceStrings.Failed_to_delete), "SOLIDWORKS");
                            }
                        }
                    }
                    else
                    {
                        tslabel_Status.Text = Path.GetFileName(filepath) + " " + ResString.GetResourceString(ResourceStrings.file_notfound_in_pkg);
                        if (String.IsNullOrEmpty(row.Row["Status"] as string))
                        {
                            row.Row["Status"] = ResString.GetResourceString(ResourceStrings.Deleted);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A further chance to find the owner window for dialogs, in case MainWindow was not yet
        /// set when the control loaded.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (m_parentWindow == null && Application.Current.MainWindow != null)
            {
                m_parentWindow = Application.Current.MainWindow;
            }

        }

        /// <summary>
        /// Opens FindReferences for the selected file when it exists on disk, not in add-file mode,
        /// and reports when the references were updated.
        /// </summary>
        private void findreferencesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgvSelectedWrkSpc.SelectedItem == null) return;
                var row = dgvSelectedWrkSpc.SelectedItem as DataRowView;
                if (row != null)
                {
                    var filepath = row.Row["FilePath"] as string;
                    if (!(String.IsNullOrEmpty(filepath) || !File.Exists(filepath)))
                    {
                        if (!String.IsNullOrEmpty(filepath) && File.Exists(filepath))
                        {
                            var browseforview = new FindReferences();
                            browseforview.RootFilePath = filepath;

                            var aBln = browseforview.ShowDialog();
                            if (aBln == true)
                            {
                                tslabel_Status.Text = ResString.GetResourceString(ResourceStrings.References_updated);
                            }
                        }
                    }
                    else
                    {
                        tslabel_Status.Text = Path.GetFileName(filepath) + " " + ResString.GetResourceString(ResourceStrings.file_notfound_in_pkg);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "SOLIDWORKS");
            }
        }

        private void btnOpenWorkspace_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the Insert Into submenu each time it loads. It is enabled only for rows whose
        /// Status is Added and whose extension is .sldprt (any case), and lists open assemblies
        /// that exist on disk. When there are none, a single "NA" item with no click handler is
        /// shown. With no selection it is only cleared and keeps its previous enabled state.
        /// </summary>
        private void InsertMenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            menu.Items.Clear();
            if (dgvSelectedWrkSpc.SelectedItem == null) return;

            var row = dgvSelectedWrkSpc.SelectedItem as DataRowView;
            if (row != null)
            {
                string strState = row.Row["Status"] as string;
                string pathext = row.Row["fileExtension"] as string;
                var strAdded = ResString.GetResourceString(ResourceStrings.Added);
                if (strState == strAdded && (String.Compare(pathext, ".sldprt", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    menu.IsEnabled = true;
                    var count = 0;
                    var openFileList = SwAddin.getOpenFileNames();
                    foreach (string filename in openFileList)
                    {
                        if (String.Compare(Path.GetExtension(filename), ".sldasm", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (File.Exists(filename) == true)
                            {
                                count++;
                                MenuItem item = new MenuItem();
                                item.Click += InsertIntoMenuItemClick;
                                item.Header = Path.GetFileName(filename);
                                item.Tag = Path.GetFileName(filename);
                                item.ToolTip = filename;
                                menu.Items.Add(item);
                            }
                        }
                    }
                    if (count == 0)
                    {
                        MenuItem item = new MenuItem();
                        item.Header = "NA";
                        item.Tag = "NA";
                        item.ToolTip = "NA";                        
                        menu.Items.Add(item);
                    }
                }
                else
                {
                    menu.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Formats a byte count with one decimal in the largest fitting 1024-based unit. 1536 gives
        /// place 1 and 1.5, so "1.5KB"; 5,000,000 gives place 2 and 4.77, rounded to "4.8MB"; 0
        /// gives "0B". The sign is kept, and ToString follows the current culture, so the decimal
        /// mark may be a comma.
        /// </summary>
        private static string BytesToString(long byteCount)
        {
            string[] suf = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };
            if (byteCount == 0)
                return "0" + suf[0];
            long bytes = Math.Abs(byteCount);
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double num = Math.Round(bytes / Math.Pow(1024, place), 1);
            return (Math.Sign(byteCount) * num).ToString() + suf[place];
        }

        /// <summary>
        /// Fills the shared tool tip for a hovered cell with the cell text, a thumbnail, the size
        /// and the modified time. The row's path is remembered for dragging. Thumbnails are cached
        /// by lower-cased path, and a null result is cached too. A row whose file is missing gets
        /// no tool tip.
        /// </summary>
        private void cell_MouseEnter(object sender, MouseEventArgs e)
        {
            var cell = sender as DataGridCell;
            if (cell != null)
            {
                m_dgvToolTipUC.Visibility = Visibility.Visible;

                var tb = cell.Content as TextBlock;
                if (tb != null)
                {
                    tbTtdg.Text = tb.Text;
                }

                DataGridRow row = DataGridRow.GetRowContainingElement(cell);
                if (row != null)
                {
                    var rowView = row.DataContext as DataRowView;
                    if (rowView != null)
                    {
                        string filepath = "";
                        // Reads the path by gridColumnNO position, not by column name, so it
                        // relies on the same column order as the grid code.
                        filepath = rowView[Convert.ToInt32(gridColumnNO.filePath)].ToString();
                        if (!string.IsNullOrEmpty(filepath))
                        {
                            cell_MouseEnterFilePath = filepath;
                            if (System.IO.File.Exists(filepath))
                            {
                                string tempfilename = filepath.ToLower();
                                if (m_Dictionary_FilePath_Image.ContainsKey(tempfilename))
                                {
                                    var bitmap = m_Dictionary_FilePath_Image[tempfilename];
                                    ttImg.Source = bitmap;
                                }
                                else
                                {
                                    var bitmap = SwAddin.getThumbnail(filepath);
                                    ttImg.Source = bitmap;
                                    m_Dictionary_FilePath_Image.Add(tempfilename, bitmap);
                                }

                                var fileinfo = new System.IO.FileInfo(filepath);
                                ttSize.Text = ResString.GetResourceString(ResourceStrings.Size) + ": " + BytesToString(fileinfo.Length);
                                ttDateModified.Text = ResString.GetResourceString(ResourceStrings.Date_modified) + ": " + fileinfo.LastWriteTime;
                                cell.ToolTip = m_dgvToolTipUC;
                            }
                            else
                            {
                                cell.ToolTip = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops the tool tip and the image's reference to the bitmap. The thumbnail cache still
        /// holds it, so a later hover reuses it.
        /// </summary>
        private void cell_MouseLeave(object sender, MouseEventArgs e)
        {
            var cell = sender as DataGridCell;

            if (ttImg.Source != null)
            {
                ttImg.Source = null;
            }

            if (cell != null)
            {
                cell.ToolTip = null;
            }

            GC.Collect();

        }

        /// <summary>
        /// With no imported packages, the menu stays closed and a notice is shown; otherwise the
        /// menu opens directly below the button.
        /// </summary>
        private void btnEditPackage_Click(object sender, RoutedEventArgs e)
        {
            if (ImportPackageCount == 0)
            {
                tslabel_StatusTop.Text = ResString.GetResourceString(ResourceStrings.No_package_files_imported);
                OpenWorkspaceMenu.IsOpen = false;
                return;
            }

            OpenWorkspaceMenu.IsOpen = true;
        }

        /// <summary>
        /// Reads "Use Web Help" from the user's interface settings for the given product name. It
        /// returns 0 when the key or value is missing or on any error. Convert.ToInt32 accepts both
        /// a number and numeric text such as "1".
        /// </summary>
        private int getUseWebHelp(string productName)
        {
            int njUseWebHelpFlag = 0;
            try
            {
                var keyBasePath = "SOFTWARE\\SolidWorks\\" + productName + "\\User Interface\\Settings\\WebHelp";
                Microsoft.Win32.RegistryKey rsKey = null;
                object rsValue = null;
                rsKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyBasePath);
                if (rsKey != null)
                {
                    rsValue = rsKey.GetValue("Use Web Help");
                    if (rsValue != null)
                        njUseWebHelpFlag = Convert.ToInt32(rsValue);
                }

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            return njUseWebHelpFlag;
        }
        /// <summary>
        /// Shows help for a topic. A web-help flag of 1 opens the online page. Otherwise it looks
        /// for sldworks.chm under the host executable's folder in lang\ plus the helper's language
        /// folder, and falls back to the online page when the folder or file is missing. The
        /// product name comes from the host executable's version info.
        /// </summary>
        private void ShowHelp(string htmlpage)
        {
            try
            {
                System.Diagnostics.Process thisProc = System.Diagnostics.Process.GetCurrentProcess();
                if (thisProc != null)
                {
                    string productName = thisProc.MainModule.FileVersionInfo.ProductName;
                    if (getUseWebHelp(productName) == 1)
                    {
                        System.Diagnostics.Process.Start("http://help.solidworks.com/2022/English/SolidWorks/sldworks/HelpViewerDS.aspx?version=2022&prod=SolidWorks&lang=English&path=sldworks%2fc_Import_Export.htm");
                        return;
                    }

                    string strAppfolder = Path.GetDirectoryName(thisProc.MainModule.FileName);
                    string strAppletFolder = strAppfolder + "\\lang\\" + ResourceStringsHelper.langDIR;
                    if (Directory.Exists(strAppletFolder))
                    {
                        string strSwChmFile = strAppletFolder + "\\sldworks.chm";
                        if (File.Exists(strSwChmFile))
                        {
                            System.Windows.Forms.Help.ShowHelp(null, strSwChmFile, htmlpage);
                        }
                        else
                        {
                            System.Diagnostics.Process.Start("http://help.solidworks.com/2022/English/SolidWorks/sldworks/HelpViewerDS.aspx?version=2022&prod=SolidWorks&lang=English&path=sldworks%2fc_Import_Export.htm");
                        }
                    }
                    else
                    {
                        System.Diagnostics.Process.Start("http://help.solidworks.com/2022/English/SolidWorks/sldworks/HelpViewerDS.aspx?version=2022&prod=SolidWorks&lang=English&path=sldworks%2fc_Import_Export.htm");
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }
        /// <summary>
        /// Both help buttons open the same online page in the default browser.
        /// </summary>
        private void btnHelpPackage_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://help.solidworks.com/2022/English/SWConnected/swdotworks/c_3dexperience_exchange.htm?id=cb23dd31264d47e2b2d53b519f475ba2#Pg0");
        }
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://help.solidworks.com/2022/English/SWConnected/swdotworks/c_3dexperience_exchange.htm?id=cb23dd31264d47e2b2d53b519f475ba2#Pg0");
        }

        /// <summary>
        /// Starts a copy drag of the last hovered file when dragging is enabled, the file exists
        /// and the left button is down. The data is Unicode text: the "3DEXPERIENCE_EXCHANGE*"
        /// prefix followed by the full path. DoDragDrop blocks until the drop ends.
        /// </summary>
        private void dgvSelectedWrkSpc_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MainWindowWpf.DragDrop)
            {
                string strData = "3DEXPERIENCE_EXCHANGE*";
                if ((!String.IsNullOrEmpty(cell_MouseEnterFilePath)))
                {
                    if (System.IO.File.Exists(cell_MouseEnterFilePath))
                    {
                        strData += cell_MouseEnterFilePath;
                        DataObject data = new DataObject(System.Windows.DataFormats.UnicodeText, strData);
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            System.Windows.DragDrop.DoDragDrop(this.dgvSelectedWrkSpc, data, System.Windows.DragDropEffects.Copy);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the copy cursor for any data dragged over the control, whatever its format.
        /// </summary>
        private void UserControl_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            e.Effects = System.Windows.DragDropEffects.Copy;
        }

        /// <summary>
        /// The grid gets the same copy effect as the control around it.
        /// </summary>
        private void dgvSelectedWrkSpc_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            e.Effects = System.Windows.DragDropEffects.Copy;
        }
    }
}
