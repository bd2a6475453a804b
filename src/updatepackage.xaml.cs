/*
 * A WPF dialog opens a package archive (.sldpkg or .zip), extracts it to a temporary folder and
 * lists its part, assembly and drawing files in a grid, comparing each one against the main
 * window's current workspace. PackageSelected holds the opened package's table, which backs the
 * grid, and PackageWorkspace holds the local workspace's table; rows of the two are matched by
 * file name, ignoring case. Opening a package runs in order: delete the previous temp folder, read
 * the package mapping, set up its workspace, extract it, then fill in paths, hashes and statuses
 * before the counts are shown. The user then picks rows by hand, by select-all or by auto-select,
 * and Update copies the picked files into the workspace's local folder. The temporary folder is
 * removed on cancel, by the close handler and before the next package is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using Microsoft.Win32;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Automation.Text;

namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// Interaction logic for UpdatePackage.xaml
    /// </summary>
    public partial class UpdatePackage : Window
    {
        /// <summary>
        /// Reader for the package most recently chosen in btnBrowse_Click; it is replaced on each
        /// browse.
        /// </summary>
        private XcdZip m_CXcdZip;
        /// <summary>
        /// The main window's current workspace, taken in the constructor. It stays null when none
        /// is open, and then every package file gets StatusOther "NA".
        /// </summary>
        private Workspace m_packageWorkspace;
        /// <summary>
        /// The opened package's workspace. Its DtWSData rows back the grid and carry the selection
        /// and action chosen for each file. It is null until a package has been opened
        /// successfully.
        /// </summary>
        private Workspace m_packageSelected;
        /// <summary>
        /// Toggle state for the four type filters. Turning one on clears the other three, so at
        /// most one is true at a time.
        /// </summary>
        private bool m_filterParts;
        private bool m_filterAssembly;
        private bool m_filterDrawing;
        private bool m_filterTopAssembly;

        public Workspace PackageWorkspace
        {
            get { return m_packageWorkspace; }
            set { m_packageWorkspace = value; }
        }
        public Workspace PackageSelected
        {
            get { return m_packageSelected; }
            set { m_packageSelected = value; }
        }
        /// <summary>
        /// Takes the workspace from the main window and clears its view filter; the Status column
        /// header names that workspace. Tooltips are set whether or not a workspace is open.
        /// </summary>
        public UpdatePackage()
        {
            InitializeComponent();

            if(MainWindowWpf.CurrentWS != null)
            {
                PackageWorkspace = MainWindowWpf.CurrentWS;
                PackageWorkspace.DtWSView.RowFilter = "";
                colWSFileStats.Header = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Status) + "- " + MainWindowWpf.WrkspaceName;
            }
            btnFilterParts.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_FilterParts);
            btnFilterAssembly.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_FilterAssembly);
            btnFilterDrawing.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_FilterDrawing);
            btnFilterTopAssembly.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_FilterTopAssembly);
            tbSearchdgv.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_Search);
        }
        /// <summary>
        /// Formats a byte count with one decimal and a 1024-based suffix. The suffix index is the
        /// floor of log base 1024 of the absolute value: 1536 gives place 1 and 1536/1024 = 1.5, so
        /// "1.5KB"; 1048576 gives "1MB"; -2048 gives "-2KB". Zero is handled first because the
        /// logarithm of 0 is negative infinity.
        /// </summary>
        private static String BytesToString(long byteCount)
        {
            string[] suf = { "B", "KB", "MB", "GB", "TB", "PB", "EB" }; //Longs run out around EB
            if (byteCount == 0)
                return "0" + suf[0];
            long bytes = Math.Abs(byteCount);
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double num = Math.Round(bytes / Math.Pow(1024, place), 1);
            return (Math.Sign(byteCount) * num).ToString() + suf[place];
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Hashes the whole file with MD5 and returns it as 32 uppercase hex digits, with
        /// BitConverter's dashes removed. FileShare.ReadWrite lets the file be read while another
        /// process has it open for writing. On any failure a message names the file and the empty
        /// string is returned, which loadFilePathAndMD5InGrid treats as a missing hash and so marks
        /// the row Added.
        /// </summary>
        public static string calculateMD5(string filename)
        {
            string result = "";
            try
            {
                using (var md5 = MD5.Create())
                {
                    using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        result = BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(MainWindowWpf.ResString.GetResourceString(ResourceStrings.ReadFileError) + Path.GetFileName(filename) + " " + ex.Message, "  SOLIDWORKS");
            }
            return result;
        }

        /// <summary>
        /// Fills in the package rows from the extracted temp folder, so it must run after
        /// PackaDestTmpFolder is set. It first walks the extracted files and writes each file's
        /// path into the first package row with the same name. When a workspace is open, it also
        /// copies that workspace row's Status into StatusOther. It then walks every package row to
        /// decide its StatusOther and Status. All statuses are localized resource strings, so the
        /// later comparisons in this class match against the same strings.
        /// </summary>
        private bool loadFilePathAndMD5InGrid()
        {
            bool result = false;
            // The permission column holds these same localized words, so it is compared with them
            // directly further down.
            string addedString = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Added);
            string modifiedString = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Modified);
            string unchangedString = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unchanged);
            string readOnlyString = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ReadOnly);

            Dictionary<string, string> filePathlist = new Dictionary<string, string>();
            // The pattern names the part, assembly and drawing extensions in both upper and lower
            // case.
            foreach (string file in Utils.GetFiles(PackageSelected.PackaDestTmpFolder, "\\.SLDPRT|\\.sldprt|\\.SLDASM|\\.sldasm|\\.SLDDRW|\\.slddrw", SearchOption.AllDirectories))
            {
                string strFilePath = file.ToString();
                string filename = Path.GetFileName(strFilePath);
                // Names containing a tilde are skipped only for the path and row updates; the
                // workspace status copy below still runs for them.
                if (!filename.Contains("~"))
                {
                    string fileNameLower = filename.ToLower();
                    // The key is the lowercased file name. If two subfolders contain files with
                    // the same name, the later path replaces the earlier one.
                    filePathlist[fileNameLower] = strFilePath;
                    // Only the first matching row gets the path; other rows with the same name are
                    // left unchanged.
                    var rows = PackageSelected.DtWSData.AsEnumerable().Where(x => string.Compare(x.Field<string>("fileName"), filename, StringComparison.OrdinalIgnoreCase) == 0);
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            row["FilePath"] = strFilePath;
                            break;
                        }
                    }
                }
                // Copies the Status of the first workspace row with this name into StatusOther of
                // the first package row with this name. The second loop writes the same lookup
                // again through getWorkspaceFileStatus.
                if (PackageWorkspace != null)
                {
                    var ws_statusrows = PackageWorkspace.DtWSData.AsEnumerable().Where(x => string.Compare(x.Field<string>("fileName"), filename, StringComparison.OrdinalIgnoreCase) == 0);
                    if (ws_statusrows != null)
                    {
                        foreach (DataRow row in ws_statusrows)
                        {
                            string strStatusOther = row["Status"] as string;
                            var rowsD = PackageSelected.DtWSData.AsEnumerable().Where(x => string.Compare(x.Field<string>("fileName"), filename, StringComparison.OrdinalIgnoreCase) == 0);
                            foreach (DataRow rowD in rowsD)
                            {
                                rowD["StatusOther"] = strStatusOther;
                                break;
                            }
                            break;
                        }
                    }
                }
            }
            // counter tracks the index of the row being enumerated, so the writes through
            // Rows[counter] go to that same row.
            int counter = -1;
            foreach (DataRow row in PackageSelected.DtWSData.Rows)
            {
                counter++;
                string fileName = row.ItemArray[Convert.ToInt32(gridColumnNO.fileName)].ToString();
                fileName.ToLower();
                
                // A null or empty status means the file is not in the workspace and is stored as
                // "NA", which btnAutoSelect_Click treats as a file to copy.
                string status = getWorkspaceFileStatus(fileName);
                if (!(string.IsNullOrEmpty(status)))
                {
                    PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.StatusOther)] = status;
                }
                else
                {
                    PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.StatusOther)] = "NA";
                }
                string strReadonlyfile = readOnlyString;
                // Status is chosen in priority order: read-only permission, then added permission,
                // then a hash comparison of the extracted file, and last a not-found marker.
                if (PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.permission)].ToString() == strReadonlyfile)
                {
                    PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.Status)] = strReadonlyfile;
                }
                else
                {
                    if (PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.permission)].ToString() == addedString)
                    {
                        PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.Status)] = addedString;
                    }
                    else
                    {
                        string filePath = PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.filePath)].ToString();
                        // The fresh hash is stored in the MD5 column and compared, ignoring case,
                        // with the recorded hash in hashcode. Equal hashes give Unchanged and
                        // different ones give Modified. If either hash is empty, the row is marked
                        // Added.
                        if ((!String.IsNullOrEmpty(filePath)) && File.Exists(filePath))
                        {
                            string md5 = calculateMD5(filePath);
                            PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.MD5)] = md5;
                            string MD5User = PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.hashcode)].ToString();
                            if (!(string.IsNullOrEmpty(md5)) && !(string.IsNullOrEmpty(MD5User)))
                            {
                                if (string.Compare(md5, MD5User, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.Status)] = unchangedString;
                                }
                                else
                                {
                                    PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.Status)] = modifiedString;
                                }
                            }
                            else
                            {
                                PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.Status)] = addedString;
                            }
                        }
                        else if (!File.Exists(filePath)) 
                        {
                            string strNotfound = PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.Status)]?.ToString() + MainWindowWpf.ResString.GetResourceString(ResourceStrings.File_not_found);
                            PackageSelected.DtWSData.Rows[counter][Convert.ToInt32(gridColumnNO.Status)] 
                                = strNotfound;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the Status of the first workspace row whose name matches, ignoring case. Returns
        /// an empty string when nothing matches, fileName is empty or no local workspace is set.
        /// </summary>
        private string getWorkspaceFileStatus(string fileName)
        {
            string status = "";
            if (string.IsNullOrEmpty(fileName) || PackageWorkspace == null)
            {
                return status;
            }

            var rows = PackageWorkspace.DtWSData.AsEnumerable().Where(x =>
                                                             string.Compare(x.Field<string>("fileName"), fileName, StringComparison.OrdinalIgnoreCase) == 0);
            if (rows != null)
            {
                foreach (DataRow row in rows)
                {
                    // The as cast gives null for a DBNull Status cell, which the caller treats the
                    // same as no match.
                    status = row["Status"] as string;
                    break;
                }
            }
            return status;
        }
        /// <summary>
        /// Deletes the current package's extracted folder with all its contents. Errors are
        /// ignored, so a locked file leaves the folder behind without interrupting the caller.
        /// </summary>
        private void deleteTempFiles()
        {
            if (PackageSelected != null)
            {
                if (!String.IsNullOrEmpty(PackageSelected.PackaDestTmpFolder))
                {
                    try
                    {
                        if (Directory.Exists(PackageSelected.PackaDestTmpFolder))
                        {
                            Directory.Delete(PackageSelected.PackaDestTmpFolder, true);
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }

        }
        /// <summary>
        /// Opens a package chosen by the user and rebuilds the grid from it. The old temp folder is
        /// deleted first, while PackageSelected still refers to the previous package. Cancelling
        /// the file dialog returns before anything else changes.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            string filePath = "";
            deleteTempFiles();
            if (String.IsNullOrEmpty(filePath))
            {
                try
                {
                    OpenFileDialog dlg = new OpenFileDialog();
                    // The first filter entry lists .sldpkg and the second lists .zip, each in both
                    // cases.
                    dlg.Filter = "sldpkg(*.sldpkg;*.SLDPKG)|*.sldpkg;*.SLDPKG|Zip files(*.zip;*.ZIP)|*.zip;*.ZIP)";
                    if (dlg.ShowDialog() == true)
                    {
                        filePath = dlg.FileName;
                    }
                    else
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "SOLIDWORKS");
                }
            }
            try
            {
                tbzipFilePath.Text = filePath;
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                tslabel_Size.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Size) + ": " + BytesToString(fileInfo.Length);
                m_CXcdZip = new XcdZip();
                // A false mapping result only shows the invalid-package message; setupWorkspace
                // still runs and decides whether to stop.
                if (!m_CXcdZip.getMappingInfoAbstract(filePath))
                {
                    MessageBox.Show(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Invalid_package), "SOLIDWORKS");

                }
                if (!m_CXcdZip.setupWorkspace())
                {
                    MessageBox.Show(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Invalid_package), "SOLIDWORKS");
                    return;
                }
                PackageSelected = m_CXcdZip.CurrentWorkspace;
                tslabel_DateModified.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Date_modified) + ": " + fileInfo.LastWriteTime.ToString();
                tslabel_pkgName.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Package_Name) +": " + PackageSelected.PackageName;
                dgvSelectedPkg.ItemsSource = PackageSelected.DtWSView; 
                if (PackageSelected != null)
                {
                    //Here we extract the package.
                    string packageName = PackageSelected.PackageName;
                    string targetPath = System.IO.Path.GetTempPath();
                    // Extraction goes into the system temp folder, under the package name followed
                    // by the current tick count, so opening the same package again does not reuse
                    // a folder.
                    string packageDestFolder = m_CXcdZip.extractZip(targetPath + "\\", packageName + DateTime.Now.Ticks.ToString());
                    // The folder must be stored before loadFilePathAndMD5InGrid, which enumerates
                    // it, and before deleteTempFiles, which later removes it.
                    PackageSelected.PackaDestTmpFolder = packageDestFolder;
                    loadFilePathAndMD5InGrid();
                    spfilterbtn.IsEnabled = true;
                    dgvSelectedPkg.IsEnabled = true;
                    tslabel_Status.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Package_file_opned);
                    updateUICount();
                    // The Unchecked handler is detached while the box is reset; if it ran, it
                    // would rewrite every row's IsSelected and Action.
                    chkSelectAll.Unchecked -= new RoutedEventHandler(chkSelectAll_Unchecked);
                    chkSelectAll.IsChecked = false;
                    chkSelectAll.Unchecked += new RoutedEventHandler(chkSelectAll_Unchecked);

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "  SOLIDWORKS");
            }

        }
        /// <summary>
        /// Shows the total row count and how many rows have each Status value: Added, ReadOnly,
        /// Modified and Unchanged. It counts over the whole table, not the filtered view, so
        /// filters and search do not change the numbers. Rows with any other Status text appear
        /// only in the total.
        /// </summary>
        public void updateUICount()
        {
            if(PackageSelected == null) return;
            int newFileCount;
            string strFileCount;

            int rowCount = PackageSelected.DtWSData.Rows.Count;
            tslabel_Total_Cnt.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Total) + ": " + rowCount;

            string strNew = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Added);
            strFileCount = strNew;
            newFileCount = PackageSelected.m_dtWSData.AsEnumerable().Count(row => row.Field<string>("Status") == strNew);
            tslabelNew.Text = strFileCount + ": " + newFileCount;

            string strReadOnly = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ReadOnly);
            strFileCount = strReadOnly;
            newFileCount = PackageSelected.m_dtWSData.AsEnumerable().Count(row => row.Field<string>("Status") == strReadOnly);
            tslabelReadOnly.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ReadOnly)+ ": " + newFileCount;

            string strModified = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Modified);
            strFileCount = strModified;
            newFileCount = PackageSelected.m_dtWSData.AsEnumerable().Count(row => row.Field<string>("Status") == strModified);
            tslabelModified.Text = strFileCount + ": " + newFileCount;

            string strUnchanged = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unchanged);
            strFileCount = strUnchanged;
            newFileCount = PackageSelected.m_dtWSData.AsEnumerable().Count(row => row.Field<string>("Status") == strUnchanged);
            tslabelUnchanged.Text = strFileCount + ": " + newFileCount;
        }

        /// <summary>
        /// Toggles the part filter. The view is reset to the table's DefaultView and its filter is
        /// cleared. When the filter turns on, the extension filter is applied and the other three
        /// flags and buttons are switched off. Any search filter is replaced as well, and turning
        /// the toggle off shows all rows.
        /// </summary>
        private void btnFilterParts_Click(object sender, RoutedEventArgs e)
        {
            if (PackageSelected != null)
            {
                PackageSelected.DtWSView.RowFilter = string.Empty;
                string filterString = "fileExtension = '.sldprt'";
                PackageSelected.DtWSView = PackageSelected.DtWSData.DefaultView;
                m_filterParts = !m_filterParts;
                if (m_filterParts)
                {
                    PackageSelected.DtWSView.RowFilter = filterString;
                    m_filterAssembly = false;
                    m_filterDrawing = false;
                    m_filterTopAssembly = false;
                    btnFilterAssembly.IsChecked = false;
                    btnFilterDrawing.IsChecked = false;
                    btnFilterTopAssembly.IsChecked = false;
                    tslabel_Status.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Part_files);
                }
                else
                {
                    PackageSelected.DtWSView.RowFilter = string.Empty;
                    tslabel_Status.Text = "";
                }
                dgvSelectedPkg.ItemsSource = PackageSelected.DtWSView;
            }
        }

        /// <summary>
        /// Uses the same toggle pattern as the part filter, for the assembly extension.
        /// </summary>
        private void btnFilterAssembly_Click(object sender, RoutedEventArgs e)
        {
            if (PackageSelected != null)
            {
                PackageSelected.DtWSView.RowFilter = string.Empty;
                string filterString = "fileExtension = '.sldasm'";
                PackageSelected.DtWSView = PackageSelected.DtWSData.DefaultView;
                m_filterAssembly = !m_filterAssembly;
                if (m_filterAssembly)
                {
                    PackageSelected.DtWSView.RowFilter = filterString;
                    m_filterParts = false;
                    m_filterDrawing = false;
                    m_filterTopAssembly = false;
                    btnFilterParts.IsChecked = false;
                    btnFilterDrawing.IsChecked = false;
                    btnFilterTopAssembly.IsChecked = false;
                    tslabel_Status.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Assembly_files);
                }
                else
                {
                    PackageSelected.DtWSView.RowFilter = string.Empty;
                    tslabel_Status.Text = "";
                }
                dgvSelectedPkg.ItemsSource = PackageSelected.DtWSView;
            }
        }

        /// <summary>
        /// Uses the same toggle pattern as the part filter, for the drawing extension.
        /// </summary>
        private void btnFilterDrawing_Click(object sender, RoutedEventArgs e)
        {
            if (PackageSelected != null)
            {
                PackageSelected.DtWSView.RowFilter = string.Empty;
                string filterString = "fileExtension = '.slddrw'";
                PackageSelected.DtWSView = PackageSelected.DtWSData.DefaultView;
                m_filterDrawing = !m_filterDrawing;
                if (m_filterDrawing)
                {
                    PackageSelected.DtWSView.RowFilter = filterString;
                    m_filterParts = false;
                    m_filterAssembly = false;
                    m_filterTopAssembly = false;
                    btnFilterAssembly.IsChecked = false;
                    btnFilterParts.IsChecked = false;
                    btnFilterTopAssembly.IsChecked = false;
                    tslabel_Status.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Drawing_files);
                }
                else
                {
                    PackageSelected.DtWSView.RowFilter = string.Empty;
                    tslabel_Status.Text = "";
                }
                dgvSelectedPkg.ItemsSource = PackageSelected.DtWSView;
            }
        }

        /// <summary>
        /// Uses the same toggle pattern, but filters on rootnode = 'Y' rather than on an extension.
        /// </summary>
        private void btnFilterTopAssembly_Click(object sender, RoutedEventArgs e)
        {
            if (PackageSelected != null)
            {
                PackageSelected.DtWSView.RowFilter = string.Empty;
                string filterString = "rootnode = 'Y'";
                PackageSelected.DtWSView = PackageSelected.DtWSData.DefaultView;
                m_filterTopAssembly = !m_filterTopAssembly;
                if (m_filterTopAssembly)
                {
                    PackageSelected.DtWSView.RowFilter = filterString;
                    m_filterParts = false;
                    m_filterAssembly = false;
                    m_filterDrawing = false;
                    btnFilterAssembly.IsChecked = false;
                    btnFilterDrawing.IsChecked = false;
                    btnFilterParts.IsChecked = false;
                    tslabel_Status.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Top_level_asm);
                }
                else
                {
                    PackageSelected.DtWSView.RowFilter = string.Empty;
                    tslabel_Status.Text = "";
                }
                dgvSelectedPkg.ItemsSource = PackageSelected.DtWSView;
            }
        }

        /// <summary>
        /// Escapes a value for a LIKE pattern in a DataView RowFilter. The characters *, %, [ and ]
        /// are wrapped in brackets so they match literally, and a single quote is doubled so it
        /// cannot end the quoted string. For example, a%b's becomes a[%]b''s.
        /// </summary>
        private static string escapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder();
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

        /// <summary>
        /// Rebuilds the view's filter on each text change. Every space-separated word must appear
        /// somewhere in fileName, and the terms are joined with AND. Typing "bolt m6" gives
        /// (fileName LIKE '%bolt%') AND (fileName LIKE '%m6%'). Empty text or doubled spaces yield
        /// a '%%' term, which matches every non-null name. The search replaces any type filter
        /// without clearing the toggle flags.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (PackageSelected != null)
            {
                string srchWrd = "";
                string[] srchWrds = tbSearchdgv.Text.Split(' ');
                foreach (string word in srchWrds)
                {
                    if (srchWrd.Length == 0)
                    {
                        srchWrd = "(fileName" +
                                 " LIKE '%" + escapeLikeValue(word) + "%')";
                    }
                    else
                    {
                        srchWrd = srchWrd + " AND " + "(fileName" +
                                 " LIKE '%" + escapeLikeValue(word) + "%')";
                    }
                }
                PackageSelected.DtWSView.RowFilter = srchWrd;
            }

        }
        /// <summary>
        /// Closes the dialog without setting DialogResult and without copying anything; row
        /// selections are not applied.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {

            this.Close();
        }

        /// <summary>
        /// Deletes the extracted folder directly, ignoring errors, and closes without setting
        /// DialogResult.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (PackageSelected != null)
            {
                if (Directory.Exists(PackageSelected.PackaDestTmpFolder))
                {
                    try
                    {
                        Directory.Delete(PackageSelected.PackaDestTmpFolder, true);
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            this.Close();
        }

        /// <summary>
        /// Gives every row a default choice. Each row starts unselected with Skip. It is then
        /// selected with Copy when the file is absent from the workspace ("NA") or marked Deleted
        /// there. ReadOnly rows stay unselected, and Modified rows are selected with Overwrite.
        /// Added, Unchanged and all other rows stay at Skip. The Update button's enabled state is
        /// not changed here.
        /// </summary>
        private void btnAutoSelect_Click(object sender, RoutedEventArgs e)
        {
            if (PackageSelected != null)
            {
                string Added = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Added);
                string Modified = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Modified);
                string Unchanged = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unchanged);
                string ReadOnly = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ReadOnly);
                string Skip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Skip);
                string Deleted = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Deleted);
                string Copy = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Copy);
                string Overwrite = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Overwrite);

                foreach (DataRow row in PackageSelected.DtWSData.Rows)
                {
                    row[Convert.ToInt32(gridColumnNO.IsSelected)] = false;
                    row[Convert.ToInt32(gridColumnNO.Action)] = Skip;
                    // The workspace-side test comes first, so a file missing from the workspace is
                    // marked Copy even if its package Status is ReadOnly.
                    if ((row[Convert.ToInt32(gridColumnNO.StatusOther)].ToString() == "NA") ||
                        (row[Convert.ToInt32(gridColumnNO.StatusOther)].ToString() == Deleted))
                    {
                        row[Convert.ToInt32(gridColumnNO.IsSelected)] = true;
                        row[Convert.ToInt32(gridColumnNO.Action)] = Copy;

                    }
                    else if (row[Convert.ToInt32(gridColumnNO.Status)].ToString() == ReadOnly)
                    {
                        row[Convert.ToInt32(gridColumnNO.IsSelected)] = false;
                        row[Convert.ToInt32(gridColumnNO.Action)] = Skip;
                    }
                    else if (row[Convert.ToInt32(gridColumnNO.Status)].ToString() == Modified)
                    {
                        row[Convert.ToInt32(gridColumnNO.IsSelected)] = true;
                        row[Convert.ToInt32(gridColumnNO.Action)] = Overwrite;
                    }
                }
            }
            // The status text is set even when no package is open.
            tslabel_Status.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Auto_selected);
        }

        /// <summary>
        /// Marks every row of the table selected with Overwrite, including rows hidden by the
        /// current filter and rows whose file is not in the workspace; the per-row checkbox would
        /// give those rows Copy instead.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            if (PackageSelected != null)
            {
                string overwriteAction = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Overwrite);
                foreach (DataRow row in PackageSelected.DtWSData.Rows)
                {
                    row[Convert.ToInt32(gridColumnNO.IsSelected)] = true;
                    row[Convert.ToInt32(gridColumnNO.Action)] = overwriteAction;
                }
            }
        }

        /// <summary>
        /// Unselects every row of the table, hidden ones included, and sets each action to Skip.
        /// </summary>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (PackageSelected != null)
            {
                string skipAction = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Skip);
                foreach (DataRow row in PackageSelected.DtWSData.Rows)
                {
                    row[Convert.ToInt32(gridColumnNO.IsSelected)] = false;
                    row[Convert.ToInt32(gridColumnNO.Action)] = skipAction;
                }
            }
        }
        /// <summary>
        /// Returns true when at least one workspace row with the same name, ignoring case, has a
        /// FilePath that points to an existing file. A matching row whose file is gone does not
        /// count. PackageWorkspace must not be null here.
        /// </summary>
        private bool isFileExisitInWs(string fileName)
        {
            bool isFileExisit = false;
            var rowsW = PackageWorkspace.DtWSData.AsEnumerable().Where(x =>
                                                                       string.Compare(x.Field<string>("fileName"), fileName, StringComparison.OrdinalIgnoreCase) == 0);
            foreach (DataRow rowD in rowsW)
            {
                if (System.IO.File.Exists(rowD["FilePath"] as string))
                {
                    isFileExisit = true;
                    break;
                }
            }
            return isFileExisit;
        }
        /// <summary>
        /// Runs when a row's checkbox is ticked and works on the grid's SelectedItem, so it depends
        /// on the clicked row also being the selected one. The action becomes Overwrite when the
        /// file already exists in the workspace and Copy otherwise. Update is enabled while any row
        /// is selected.
        /// </summary>
        private void colchkSelect1_Checked(object sender, RoutedEventArgs e)
        {
            DataRowView selectedRow = dgvSelectedPkg.SelectedItem as DataRowView;
            string overwriteAction = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Overwrite);
            string copyAction = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Copy);
            if (selectedRow != null)
            {
                string fileName = selectedRow.Row[Convert.ToInt32(gridColumnNO.fileName)].ToString();
                if (isFileExisitInWs(fileName))
                {
                    selectedRow.Row[Convert.ToInt32(gridColumnNO.Action)] = overwriteAction;
                }
                else
                {
                    selectedRow.Row[Convert.ToInt32(gridColumnNO.Action)] = copyAction;
                }
            }
            // Counts selected rows over the whole table, not just the visible ones.
            int countofSelected = PackageSelected.m_dtWSData.AsEnumerable().Count(row => row.Field<bool>("IsSelected"));
            if(countofSelected > 0)
            {
                btnUpdate.IsEnabled = true;

            }
            else
            {
                btnUpdate.IsEnabled = false;
            }
            // When every row is selected, the select-all box is ticked with its Checked handler
            // detached; otherwise that handler would set every row's Action to Overwrite and
            // replace the Copy chosen for new files.
            if (PackageSelected.DtWSData.Rows.Count == countofSelected)
            {
                chkSelectAll.Checked -= new RoutedEventHandler(this.chkSelectAll_Checked);
                chkSelectAll.IsChecked = true;
                chkSelectAll.Checked += new RoutedEventHandler(this.chkSelectAll_Checked);
            }


        }

        /// <summary>
        /// Sets the unticked row's action to Skip. It then unticks select-all with its Unchecked
        /// handler detached, so the other rows keep their selection. Update stays enabled only
        /// while some row is still selected.
        /// </summary>
        private void colchkSelect1_Unchecked(object sender, RoutedEventArgs e)
        {
            string skipAction = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Skip);
            DataRowView selectedRow = dgvSelectedPkg.SelectedItem as DataRowView;
            if (selectedRow != null)
            {

                selectedRow.Row[Convert.ToInt32(gridColumnNO.Action)] = skipAction;

            }
            chkSelectAll.Unchecked -= new RoutedEventHandler(this.chkSelectAll_Unchecked);
            chkSelectAll.IsChecked = false;
            chkSelectAll.Unchecked += new RoutedEventHandler(this.chkSelectAll_Unchecked);
            int countofSelected = PackageSelected.m_dtWSData.AsEnumerable().Count(row => row.Field<bool>("IsSelected"));
            if (countofSelected > 0)
            {
                btnUpdate.IsEnabled = true;

            }
            else
            {
                btnUpdate.IsEnabled = false;
            }


        }

        /// <summary>
        /// Copies every selected package file into the workspace's local folder, overwriting any
        /// file with the same name. Only IsSelected is read, so the Action column does not change
        /// what happens. Each destination is the local folder plus the bare file name, so
        /// subfolders inside the package are flattened.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(tbzipFilePath.Text))
            {
                Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unable_to_Update),MainWindowWpf.ResString.GetResourceString(ResourceStrings.Validtion_Selectzip), Notifier.Type.ERROR, "SOLIDWORKS");

                return;
            }
            if (this.PackageSelected == null)
            {
                Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unable_to_Update), MainWindowWpf.ResString.GetResourceString(ResourceStrings.Validtion_Selectzip), Notifier.Type.ERROR, "SOLIDWORKS");
                return;
            }
            // A null dialog result is not equal to false, so only an explicit false cancels.
            bool? updateOrNot = Notifier.ShowDialog("Overwrite files in workspace?", "Selected files will overwrite workspace files. Action cannot be undone. Do you want to continue?",
                Notifier.Type.QUESTION_WARNING, "SOLIDWORKS");
            if (updateOrNot == false)
            {
                return;
            }
            foreach (DataRow row in this.PackageSelected.DtWSData.Rows)
            {
                if (Convert.ToBoolean(row.ItemArray[Convert.ToInt32(gridColumnNO.IsSelected)]))
                {
                    string sourceFile = row.ItemArray[Convert.ToInt32(gridColumnNO.filePath)].ToString();
                    string destFile = this.PackageWorkspace.CurrentWSLocalFolder + "\\" + Path.GetFileName(sourceFile);
                    try
                    {
                        // Rows whose extracted file is missing are skipped without a message.
                        if (File.Exists(sourceFile))
                        {
                            string strStatusOther = row.ItemArray[Convert.ToInt32(gridColumnNO.StatusOther)].ToString();
                            string strStatusMain = row.ItemArray[Convert.ToInt32(gridColumnNO.Status)].ToString();
                            string wsStatusReadOnly = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ReadOnly);
                            // When the file is read-only in both the package and the workspace,
                            // the read-only attribute is cleared for the copy and set again
                            // afterwards, because File.Copy cannot overwrite a read-only file.
                            // Setting ReadOnly replaces any other attributes the file had.
                            if (File.Exists(destFile) && (strStatusOther == strStatusMain && strStatusMain == wsStatusReadOnly))
                            {
                                File.SetAttributes(destFile, FileAttributes.Normal);
                                File.Copy(sourceFile, destFile, true);
                                File.SetAttributes(destFile, FileAttributes.ReadOnly);
                            }
                            else
                            {
                                File.Copy(sourceFile, destFile, true);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failed copy shows its message and the loop moves on to the next file;
                        // DialogResult is still set to true at the end.
                        MessageBox.Show(ex.Message, "SOLIDWORKS");
                    }
                }
            }
            this.DialogResult = true;
            this.Close();

        }

        /// <summary>
        /// Deletes the extracted temp folder once the window has closed. After Cancel this repeats
        /// a deletion already made, which does no harm because deleteTempFiles first checks that
        /// the folder exists.
        /// </summary>
        private void UpdatePackageWindow_Closed(object sender, EventArgs e)
        {
            deleteTempFiles();
        }
    }
}
