/*
 * Shows the files referenced by a root SOLIDWORKS document and lets the user copy chosen ones into
 * the current workspace's local folder. Window_Loaded asks SwAddin for the root's component list
 * and adds one row per reference to DtWSData, whose columns the constructor creates. Each row is
 * marked as inside or outside the workspace, and the grid is bound to the table's DefaultView.
 * That view is narrowed either by the search box or by one of three extension toggles, and each of
 * these overwrites the other's RowFilter. ShowAsAddFileWindow picks which action button is shown:
 * btnAdd_Click copies or saves-as the root and the selected references, while
 * btnAddtoWorkspce_Click closes the root in SOLIDWORKS, copies the files and then repoints the
 * root's references to the workspace copies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// Interaction logic for FindReferences.xaml
    /// </summary>
    public partial class FindReferences : Window
    {

        /// <summary>
        /// The ordinals are used as column indexes into DtWSData rows by the select-all handlers,
        /// so the members must stay in the same order as the Columns.Add calls in the constructor.
        /// </summary>
        private enum FIND_REF_COL
        {
            fileName = 0,
            fileExtension,
            filePath,
            inFolder,
            Comment,
            IsSelected

        }
        /// <summary>
        /// Holds one row per non-empty reference path, filled once in Window_Loaded. The IsSelected
        /// column decides which references the add handlers process.
        /// </summary>
        private DataTable dtWSData = new DataTable();

        /// <summary>
        /// Must be set before the window loads, because Window_Loaded reads it once to fill the
        /// table and both add handlers use it as the root document.
        /// </summary>
        public String RootFilePath
        {
            get { return m_rootFilePath; }
            set { m_rootFilePath = value; }

        }

        public DataView DtWSView
        {
            get { return m_dtWSView; }
            set { m_dtWSView = value; }

        }

        public DataTable DtWSData
        {
            get { return dtWSData; }
            set { dtWSData = value; }

        }

        /// <summary>
        /// Full paths of the referenced files. If SwAddin returns a non-null component list,
        /// Window_Loaded replaces any list the caller set here.
        /// </summary>
        public List<String> ReferencesList
        {
            get { return m_referencesList; }
            set { m_referencesList = value; }

        }
        /// <summary>
        /// Read only in Window_Loaded, so it has to be set before the window is shown to take
        /// effect.
        /// </summary>
        public bool ShowAsAddFileWindow
        {
            get { return m_ShowAsAddFileWindow; }
            set { m_ShowAsAddFileWindow = value; }

        }
        private String m_rootFilePath;
        private List<String> m_referencesList;
        /// <summary>
        /// Stays null unless Window_Loaded adds at least one row, and while it is null the search
        /// box and the filter buttons do nothing.
        /// </summary>
        private DataView m_dtWSView = null;
        private Boolean m_ShowAsAddFileWindow = false;


        /// <summary>
        /// Toggle states of the three extension buttons. Turning one on clears the other two, so at
        /// most one is true at a time.
        /// </summary>
        private bool m_filterParts = false;
        private bool m_filterAssembly = false;
        private bool m_filterDrawing = false;

        public FindReferences()
        {
            InitializeComponent();
            // The column order here is the order FIND_REF_COL relies on for index access.
            DtWSData.Columns.Add("fileName", typeof(String));
            DtWSData.Columns.Add("fileExtension", typeof(String));
            DtWSData.Columns.Add("filePath", typeof(String));
            DtWSData.Columns.Add("inFolder", typeof(String));
            DtWSData.Columns.Add("Comment", typeof(String));
            DtWSData.Columns.Add("IsSelected", typeof(Boolean));

            // Runs after InitializeComponent because it assigns to controls created from the XAML.
            getresourceStrings();

        }

        private void getresourceStrings()
        {
            if (MainWindowWpf.ResString != null)
            {
                btnFilterParts.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_FilterParts);
                btnFilterAssembly.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_FilterAssembly);
                btnFilterDrawing.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_FilterDrawing);
                tbSearchdgv.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_Search);
                lblFileName.Content = MainWindowWpf.ResString.GetResourceString(ResourceStrings.FileName) + ":";
                // The root-count label is fixed at 1, since there is a single root document.
                tslabel_Root_Cnt.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.FileName) + ":" + 1;
                tslabel_References_Cnt.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.References) + ":";

            }

        }

        /// <summary>
        /// Prepares one search word for a DataView LIKE expression. A single quote is doubled so it
        /// stays inside the quoted literal, and *, %, [ and ] are wrapped in brackets so they match
        /// literally instead of acting as wildcards. For example, o'k becomes o''k and 5%[a]
        /// becomes 5[%][[]a[]].
        /// </summary>
        private static String EscapeLikeValue(String value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '\'')
                    sb.Append("''");
                else if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Every space-separated word must occur somewhere in fileName. For example, "bolt m6"
        /// becomes (fileName LIKE '%bolt%') AND (fileName LIKE '%m6%'). An empty box or a double
        /// space produces LIKE '%%', which matches every non-null name.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (DtWSView != null)
            {
                String strFilter = "";
                String[] strfilters = tbSearchdgv.Text.Split(' ');
                foreach (String str in strfilters)
                {
                    String value = EscapeLikeValue(str);
                    if (strFilter.Length == 0)
                    {
                        strFilter = "(fileName" + " LIKE '%" + value + "%')";
                    }
                    else
                    {
                        strFilter = strFilter + " AND " + "(fileName" + " LIKE '%" + value + "%')";
                    }
                }

                // This replaces any extension filter set by the toggle buttons, but it leaves
                // their m_filter flags and IsChecked states unchanged.
                DtWSView.RowFilter = strFilter;

            }
        }

        /// <summary>
        /// Toggles a filter showing only .sldprt rows: the first click applies it and the next
        /// click clears it. Any search-box filter is dropped. The literal is lowercase because
        /// Window_Loaded lowercases every stored extension, so a file named A.SLDPRT still matches.
        /// </summary>
        private void btnFilterParts_Click(object sender, RoutedEventArgs e)
        {
            if (DtWSView != null)
            {
                DtWSView.RowFilter = string.Empty;
                String toFilter = "fileExtension = '.sldprt'";

                // DefaultView is the same view instance Window_Loaded bound to the grid, so this
                // reassignment keeps the grid and DtWSView pointing at one object.
                DtWSView = DtWSData.DefaultView;

                //  show button pressed
                m_filterParts = !m_filterParts;
                // update filter
                if (m_filterParts == true)
                {
                    // Turning parts on switches the other two toggles off in both their flags and
                    // their buttons, which keeps only one extension filter active.
                    DtWSView.RowFilter = toFilter;
                    m_filterAssembly = false;
                    m_filterDrawing = false;
                    btnFilterAssembly.IsChecked = false;
                    btnFilterDrawing.IsChecked = false;
                }
                else
                {
                    DtWSView.RowFilter = string.Empty;
                }
                dgvSelectedWrkSpc.ItemsSource = DtWSView;
            }
        }
        /// <summary>
        /// Works the same way as the parts toggle, but for .sldasm rows, and it switches off the
        /// parts and drawing toggles.
        /// </summary>
        private void btnFilterAssembly_Click(object sender, RoutedEventArgs e)
        {
            if (DtWSView != null)
            {

                DtWSView.RowFilter = string.Empty;
                String toFilter = "fileExtension = '.sldasm'";

                DtWSView = DtWSData.DefaultView;

                //  show button pressed
                m_filterAssembly = !m_filterAssembly;
                // update filter
                if (m_filterAssembly == true)
                {
                    DtWSView.RowFilter = toFilter;
                    m_filterParts = false;
                    m_filterDrawing = false;
                    btnFilterParts.IsChecked = false;
                    btnFilterDrawing.IsChecked = false;
                }
                else
                {
                    DtWSView.RowFilter = string.Empty;
                }
                dgvSelectedWrkSpc.ItemsSource = DtWSView;
            }
        }

        /// <summary>
        /// Works the same way as the parts toggle, but for .slddrw rows, and it switches off the
        /// parts and assembly toggles.
        /// </summary>
        private void btnFilterDrawing_Click(object sender, RoutedEventArgs e)
        {
            if (DtWSView != null)
            {

                DtWSView.RowFilter = string.Empty;
                String toFilter = "fileExtension = '.slddrw'";

                DtWSView = DtWSData.DefaultView;

                //  show button pressed
                m_filterDrawing = !m_filterDrawing;
                // update filter
                if (m_filterDrawing == true)
                {
                    DtWSView.RowFilter = toFilter;
                    m_filterParts = false;
                    m_filterAssembly = false;
                    btnFilterAssembly.IsChecked = false;
                    btnFilterParts.IsChecked = false;
                }
                else
                {
                    DtWSView.RowFilter = string.Empty;
                }
                dgvSelectedWrkSpc.ItemsSource = DtWSView;
            }

        }
        /// <summary>
        /// Writes a document into the workspace through SwAddin.FileSaveAs and is used when the
        /// source is open in SOLIDWORKS. It returns false if the source is missing (after an error
        /// dialog), if a file with that name already exists in the workspace, or if an IOException
        /// is raised (its message is shown). Otherwise it returns what FileSaveAs reports.
        /// </summary>
        bool saveAsFiletoWorkspace(String selectedFile)
        {
            Boolean rtnStatus = false;
            String fileToAdd = selectedFile;
            if (false == File.Exists(fileToAdd))
            {
                Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.File_not_found), Path.GetFileName(fileToAdd) + " " + MainWindowWpf.ResString.GetResourceString(ResourceStrings.File_not_found), Notifier.Type.ERROR,
                    "SOLIDWORKS", BackDialogStyle.None, null);

                return rtnStatus;
            }

            // The destination keeps only the file name, so the source's folder structure is
            // flattened. Two references with the same name from different folders map to one
            // destination, and the second is skipped by the check below.
            String destnFile = MainWindowWpf.CurrentWS.CurrentWSLocalFolder + "\\" + Path.GetFileName(fileToAdd);
            if (!File.Exists(destnFile))
            {
                try
                {
                    rtnStatus = SwAddin.FileSaveAs(fileToAdd, destnFile);
                }
                catch (IOException e)
                {

                    MessageBox.Show(e.Message, "SOLIDWORKS");
                }

            }


            return rtnStatus;

        }
        /// <summary>
        /// Works like saveAsFiletoWorkspace but uses File.Copy. Despite the overwrite flag, it
        /// never replaces an existing workspace file, because the copy runs only when the
        /// destination is absent. Exception types other than IOException are not caught here.
        /// </summary>
        bool copyFiletoWorkspace(String selectedFile)
        {
            Boolean rtnStatus = false;
            String fileToAdd = selectedFile;
            if (false == File.Exists(fileToAdd))
            {
                Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.File_not_found), Path.GetFileName(fileToAdd) + " " + MainWindowWpf.ResString.GetResourceString(ResourceStrings.File_not_found), Notifier.Type.ERROR,
                    "SOLIDWORKS", BackDialogStyle.None, null);

                return rtnStatus;
            }

            String destnFile = MainWindowWpf.CurrentWS.CurrentWSLocalFolder + "\\" + Path.GetFileName(fileToAdd);
            if (!File.Exists(destnFile))
            {
                try
                {
                    File.Copy(fileToAdd, destnFile, true);
                    rtnStatus = true;
                }
                catch (IOException e)
                {

                    MessageBox.Show(e.Message, "SOLIDWORKS");
                }

            }

            return rtnStatus;

        }

        /// <summary>
        /// Passes the root path, the original reference path and the workspace copy's path to
        /// SwAddin.SWReplaceReferencedDocument. It returns false without calling it unless all
        /// three files exist, so it is meant to run after the copy.
        /// </summary>
        bool replaceReferencedDocument(String selectedFile)
        {
            Boolean rtnStatus = false;
            String fileToAdd = selectedFile;
            String destnFile = MainWindowWpf.CurrentWS.CurrentWSLocalFolder + "\\" + Path.GetFileName(fileToAdd);


            if (File.Exists(RootFilePath) && File.Exists(fileToAdd) && File.Exists(destnFile))
            {
                try
                {
                    rtnStatus = SwAddin.SWReplaceReferencedDocument(RootFilePath, fileToAdd, destnFile);

                }
                catch (IOException e)
                {

                    MessageBox.Show(e.Message, "SOLIDWORKS");
                }

            }
            return rtnStatus;

        }

        /// <summary>
        /// Handles the Add to workspace button. If the root is open in SOLIDWORKS, the user must
        /// agree to close it. A declined prompt, or a root with unsaved changes, returns without
        /// closing the dialog.
        /// </summary>
        private void btnAddtoWorkspce_Click(object sender, RoutedEventArgs e)
        {
            Boolean? result;
            if (File.Exists(RootFilePath) && SwAddin.isFileOpenInSW(RootFilePath))
            {

                result = Notifier.ShowDialog(Path.GetFileName(RootFilePath) + " " + "File is Open", "Please close file before update" + ", " + "Do you want to close now?", Notifier.Type.QUESTION,
                   "SOLIDWORKS", BackDialogStyle.None, null);

                if (result == true)
                {
                    if (SwAddin.isFileDirtyInSW(RootFilePath))
                    {
                        Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.File_have_unsaved_changes), Path.GetFileName(RootFilePath) + " " + MainWindowWpf.ResString.GetResourceString(ResourceStrings.File_needs_saved_before_close), Notifier.Type.ERROR,
                          "SOLIDWORKS", BackDialogStyle.None, null);

                        return;
                    }
                    else
                    {
                        SwAddin.closeFileInSW(RootFilePath);

                    }

                }
                else
                    return;


            }

            // The root is copied only when no same-named file is already in the workspace.
            String destnFile = MainWindowWpf.CurrentWS.CurrentWSLocalFolder + "\\" + Path.GetFileName(RootFilePath);
            if (!File.Exists(destnFile))
            {
                copyFiletoWorkspace(RootFilePath);

            }

            if (ReferencesList != null)
            {
                foreach (String subfile in ReferencesList)
                {
                    String fileToAdd = Path.GetFileName(subfile);
                    // Defaults to true, so a reference with no matching row is still copied and
                    // replaced.
                    Boolean fileSelected = true;
                    EnumerableRowCollection<DataRow> query = from x in DtWSData.AsEnumerable()
                                                             where String.Compare(x.Field<String>("fileName"), fileToAdd, StringComparison.OrdinalIgnoreCase) == 0
                                                             select x;
                    // The query is never null; the loop only reads the IsSelected value of the
                    // first row whose name matches case-insensitively.
                    if (query != null)
                    {
                        foreach (DataRow row in query)
                        {
                            fileSelected = Convert.ToBoolean(row["IsSelected"]);
                            break;
                        }

                    }

                    if (true == fileSelected)
                    {
                        copyFiletoWorkspace(subfile);
                        // The replace step runs even when the copy returned false because the file
                        // was already present, since it checks for the workspace copy itself.
                        replaceReferencedDocument(subfile);
                    }


                }


            }
            // Setting DialogResult to true closes the window and reports success to the caller.
            DialogResult = true;


        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Checks only the rows whose Comment is "Outside Workspace", compared case-insensitively,
        /// and leaves in-workspace rows as they are. Because Comment holds a resource string, a row
        /// matches only when that resource's text equals this literal.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            if (DtWSData != null)
            {
                foreach (DataRow rec in DtWSData.Rows)
                {
                    String csvStatus = rec[Convert.ToInt32(FIND_REF_COL.Comment)].ToString();
                    if (String.Compare("Outside Workspace", csvStatus, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        rec[Convert.ToInt32(Convert.ToInt32(FIND_REF_COL.IsSelected))] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the select-all handler above and clears IsSelected on the same outside-workspace
        /// rows only.
        /// </summary>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (DtWSData != null)
            {
                foreach (DataRow rec in DtWSData.Rows)
                {
                    String csvStatus = rec[Convert.ToInt32(FIND_REF_COL.Comment)].ToString();
                    if (String.Compare("Outside Workspace", csvStatus, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        rec[Convert.ToInt32(Convert.ToInt32(FIND_REF_COL.IsSelected))] = false;
                    }
                }
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Enables the add button while at least one row is selected. With an empty table the count
        /// is 0, so the button is disabled.
        /// </summary>
        private void colchkSelect1_Checked(object sender, RoutedEventArgs e)
        {
            if (DtWSData.AsEnumerable().Count(row => row.Field<Boolean>("IsSelected"))>0)
                btnAddtoWs.IsEnabled = true;
            else
                btnAddtoWs.IsEnabled = false;
        }

       
        /// <summary>
        /// Uses the same rule as the checked handler, so the button state follows the last row that
        /// was toggled.
        /// </summary>
        private void colchkSelect1_Unchecked(object sender, RoutedEventArgs e)
        {
            if (DtWSData.AsEnumerable().Count(row => row.Field<Boolean>("IsSelected")) > 0)
                btnAddtoWs.IsEnabled = true;
            else
                btnAddtoWs.IsEnabled = false;
        }

        /// <summary>
        /// Fills the table and sets up the dialog. An empty or missing root path shows an error and
        /// returns, leaving the grid unbound.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lblRootFilePath.Text = RootFilePath;
            Int32 picCnt = 0;
            Boolean outSideWorkspace = false;

            if (string.IsNullOrEmpty(RootFilePath) || (!File.Exists(RootFilePath)))
            {
                Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Invalid_file_path), MainWindowWpf.ResString.GetResourceString(ResourceStrings.Invalid_file_path), Notifier.Type.ERROR,
                    "SOLIDWORKS", BackDialogStyle.None, null);
                return;

            }

            if (!string.IsNullOrEmpty(RootFilePath) && File.Exists(RootFilePath))
            {
                // The component list comes from SOLIDWORKS. ToList copies it, so later use of
                // ReferencesList does not depend on the list SwAddin returned.
                List<String> componentList = SwAddin.getComponentInAssemblySW(RootFilePath);
                if (componentList != null)
                {
                    ReferencesList = componentList.ToList();
                }
            }
            if (ShowAsAddFileWindow)
            {
                Title = "Add Files - Find references";
                btnAddtoWs.Visibility = Visibility.Hidden;
                btnAdd.Visibility = Visibility.Visible;
                btnCancel.Visibility = Visibility.Visible;
                btnOk.Visibility = Visibility.Hidden;
                colComment.Visibility = Visibility.Hidden;
                cbSelectCol.Visibility = Visibility.Visible;
            }

            if (MainWindowWpf.CurrentWS != null)
            {
                // Collects every part, assembly and drawing file under the workspace folder and
                // its subfolders, listing the extensions in both upper and lower case.
                IEnumerable<string> wsRefFilesCollection = Utils.GetFiles(MainWindowWpf.CurrentWS.CurrentWSLocalFolder, @"\.SLDPRT|\.sldprt|\.SLDASM|\.sldasm|\.SLDDRW|\.slddrw", SearchOption.AllDirectories);
                if (ReferencesList != null)
                {
                    foreach (String file in ReferencesList)
                    {
                        if (string.IsNullOrEmpty(file))
                            continue;
                        // picCnt counts only non-empty reference entries and becomes the
                        // References count.
                        picCnt++;
                        String fileName = Path.GetFileName(file);
                        String fileExtension = Path.GetExtension(fileName);
                        fileExtension = fileExtension.ToLower();
                        String stitempPath = file;
                        String subFileDir = Path.GetDirectoryName(file);
                        String comment = "";
                        Boolean IsUnChecked = false;
                        // A reference counts as in the workspace only when its full path string
                        // exactly matches one of the enumerated paths.
                        if (wsRefFilesCollection.Contains(stitempPath))
                        {
                            comment = MainWindowWpf.ResString.GetResourceString(ResourceStrings.In_Workspace);
                        }
                        else
                        {
                            comment = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Outside_Workspace);
                            outSideWorkspace = true;
                            // IsUnChecked is stored in the IsSelected column, so outside-workspace
                            // rows start selected and in-workspace rows start unselected.
                            IsUnChecked = true;
                        }
                        DtWSData.Rows.Add(fileName, fileExtension, stitempPath, subFileDir, comment, IsUnChecked);

                    }
                }


                // With no references the grid is never bound and DtWSView stays null, so the
                // search and filter controls do nothing.
                if (picCnt == 0)
                {
                    tslabel_Status.Text = "No References found";

                }
                else
                {
                    DtWSView = DtWSData.DefaultView;
                    dgvSelectedWrkSpc.ItemsSource = DtWSView;

                }


            }
            else
            {
                tslabel_Status.Text = "No References found";


            }
            // In the normal mode, the Add to workspace button and the selection column appear only
            // when at least one reference lies outside the workspace. Otherwise only OK is
            // offered.
            if (!ShowAsAddFileWindow)
            {
                if (outSideWorkspace)
                {
                    btnAddtoWs.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Visible;
                    btnOk.Visibility = Visibility.Hidden;
                    colComment.Visibility = Visibility.Visible;

                    cbSelectCol.Visibility = Visibility.Visible;
                }
                else
                {
                    btnAddtoWs.Visibility = Visibility.Hidden;
                    btnCancel.Visibility = Visibility.Hidden;
                    btnOk.Visibility = Visibility.Visible;
                    cbSelectCol.Visibility = Visibility.Hidden;
                    colComment.Visibility = Visibility.Visible;
                }



            }
            tslabel_References_Cnt.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.References) + ":" + picCnt;
            // The total adds one for the root document. For example, 3 references show
            // "References:3" and "Total: 4".
            picCnt++;

            tslabel_Total_Cnt.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Total) + ": " + picCnt;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Returns the IsSelected value of the first row whose fileName matches case-insensitively.
        /// If no row matches it returns false, which is the opposite of the default used in
        /// btnAddtoWorkspce_Click.
        /// </summary>
        private Boolean isFileSelected(String fileName)
        {
            Boolean rtnStatus = false;
            EnumerableRowCollection<DataRow> query = from x in DtWSData.AsEnumerable()
                                                     where String.Compare(x.Field<String>("fileName"), fileName, StringComparison.OrdinalIgnoreCase) == 0
                                                     select x;
            if (query != null)
            {
                foreach (DataRow row in query)
                {
                    rtnStatus = Convert.ToBoolean(row["IsSelected"]);
                    break;
                }

            }

            return rtnStatus;
        }
        /// <summary>
        /// Handles the Add button in add-file mode. DialogResult is set first, which closes the
        /// window, but the copying below still runs within this handler. The root and each
        /// selected, existing reference are saved-as when open in SOLIDWORKS and copied otherwise.
        /// No references are repointed on this path.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // Copy document to workspace
            if (File.Exists(RootFilePath) && SwAddin.isFileOpenInSW(RootFilePath))
            {
                saveAsFiletoWorkspace(RootFilePath);

            }
            else
            {
                copyFiletoWorkspace(RootFilePath);
            }
            if (ReferencesList != null)
            {
                foreach (String Refsubfile in ReferencesList)
                {
                    String fileToAdd = Path.GetFileName(Refsubfile);
                    // Selection is looked up by file name only, so references that share a name
                    // share one row's selection state.
                    if ((isFileSelected(fileToAdd)) && File.Exists(Refsubfile))
                    {
                        if (SwAddin.isFileOpenInSW(Refsubfile))
                        {
                            saveAsFiletoWorkspace(Refsubfile);
                        }
                        else
                        {
                            copyFiletoWorkspace(Refsubfile);
                        }

                    }


                }


            }


        }
    }
}
