/*
 * Shows the current workspace's file table in a dialog grid and prepares a package export from it.
 * The constructor checks each row for a same-named file under the local workspace folder. If any
 * row has none, the dialog opens in add-references mode; otherwise it opens in export mode. In
 * add-references mode, the add-to-workspace button copies the ticked outside references of each
 * root assembly into the local folder, repoints them through SwAddin, updates their rows, and then
 * switches the dialog to export mode. Filter toggles and the search box all change the RowFilter
 * of the same shared DtWSView.
 */
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// Interaction logic for exportpackage.xaml
    /// </summary>
    public partial class Export : Window
    {
        #region All Filed
        /// <summary>
        /// Number of rows for which updateComments found no same-named file under the local folder.
        /// Only updateComments changes it, and only by adding to it. The constructor reads it once
        /// to choose the dialog mode.
        /// </summary>
        private int m_filesOutOfWorkspace;
        private Workspace m_packageWorkspace;

        public Workspace PackageWorkspace
        {
            get { return m_packageWorkspace; }
            set { m_packageWorkspace = value; }
        }

        /// <summary>
        /// At most one of these four flags is true after any filter click. Each handler flips its
        /// own flag and, when that turns it on, clears the other three.
        /// </summary>
        private bool m_filterParts;
        private bool m_filterAssembly;
        private bool m_filterDrawing;
        private bool m_filterTopAssembly;
        #endregion
        /// <summary>
        /// Resource strings are loaded first, so the Export_Package title is already set. In
        /// add-references mode the Add_References title then overwrites it. updateComments must run
        /// before m_filesOutOfWorkspace is read, because that call is what fills the counter.
        /// </summary>
        public Export()
        {
            InitializeComponent();
            getresourceStrings();

            if (MainWindowWpf.CurrentWS != null)
            {
                PackageWorkspace = MainWindowWpf.CurrentWS;
                // Clears any filter left on the shared view, so the grid starts with every row.
                PackageWorkspace.DtWSView.RowFilter = "";
                dgvSelectedWrkSpc.ItemsSource = PackageWorkspace.DtWSView;
                updateComments();

                if (m_filesOutOfWorkspace > 0)
                {
                    btnAddtoWs.Visibility = Visibility.Visible;
                    Title = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Add_References);
                    colCBSEL.Visibility = Visibility.Visible;

                }
                else
                {
                    btnExport.Visibility = Visibility.Visible;
                    colCBSEL.Visibility = Visibility.Hidden;
                }

                chkSelectAll.IsChecked = true;
            }
        }
        /// <summary>
        /// When ResString is null the whole method is skipped, and the controls keep whatever text
        /// and tooltips they already have.
        /// </summary>
        private void getresourceStrings()
        {
            if (MainWindowWpf.ResString != null)
            {
                Title = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Export_Package);
                btnFilterParts.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_FilterParts);
                btnFilterAssembly.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_FilterAssembly);
                btnFilterDrawing.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_FilterDrawing);
                btnFilterTopAssembly.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_FilterTopAssembly);
                tbSearchdgv.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_Search);
                btnReload.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_RefreshWorkspace);
                btnAddtoWs.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Add_to_workspace_toolTip);
                btnAddtoWs.Content = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Add_to_workspace);
                btnExport.ToolTip = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Export_ToolTip);
            }
        }

        /// <summary>
        /// For each row with a non-empty path, it searches the local workspace folder and all its
        /// subfolders by file name alone. Rows without a match get the Outside_Workspace comment
        /// and are ticked, so they are picked for copying by default. Rows with a match get
        /// In_Workspace and are unticked. Rows with an empty path are left unchanged.
        /// </summary>
        private bool updateComments()
        {
            bool rc = false;

            if (PackageWorkspace == null)
            {
                return rc;
            }

            foreach (DataRow row in PackageWorkspace.DtWSData.Rows)
            {
                string fileNamePath = row.ItemArray[Convert.ToInt32(gridColumnNO.filePath)].ToString();

                if (!string.IsNullOrEmpty(fileNamePath))
                {
                    // Only the name is matched. For example, C:\ext\bolt.sldprt counts as in the
                    // workspace if any bolt.sldprt exists at any depth under the local folder.
                    string fileName = System.IO.Path.GetFileName(fileNamePath);

                    // Search the file in the local workspace, should be unique
                    string copyPath = Directory.GetFiles(PackageWorkspace.CurrentWSLocalFolder, fileName, SearchOption.AllDirectories).FirstOrDefault();

                    if (copyPath == null)
                    {
                        row["Comment"] = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Outside_Workspace);
                        row["IsSelected"] = true;
                        m_filesOutOfWorkspace++;
                    }
                    else
                    {
                        row["Comment"] = MainWindowWpf.ResString.GetResourceString(ResourceStrings.In_Workspace);
                        row["IsSelected"] = false;
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Takes the first row whose fileName equals the new file's name, ignoring case. If that
        /// row already holds the new path, it stops without changes. Otherwise it points FilePath
        /// at the new path, marks the row In_Workspace and unticks it. The break means later rows
        /// with the same name are never touched. The returned string is the empty value set at the
        /// start.
        /// </summary>
        private string updateDTFilePathfromRef(string newFilePath)
        {
            string newfileName = System.IO.Path.GetFileName(newFilePath);
            string AffectedAssembliesName = "";

            foreach (var dtRow in PackageWorkspace.DtWSData.AsEnumerable().Where(x => string.Compare(x.Field<string>("fileName"), newfileName, StringComparison.OrdinalIgnoreCase) == 0))
            {
                if (string.Compare(dtRow["FilePath"] as string, newFilePath, StringComparison.OrdinalIgnoreCase) == 0)
                    break;
                dtRow["FilePath"] = newFilePath;
                dtRow["Comment"] = MainWindowWpf.ResString.GetResourceString(ResourceStrings.In_Workspace);
                dtRow["IsSelected"] = false;
                break;
            }
            return AffectedAssembliesName;
        }

        /// <summary>
        /// Walks every root row. For each, it asks SwAddin for the references of that assembly
        /// file. Each reference that is not unticked and has no same-named copy under the local
        /// folder is copied to the top of the local folder, repointed in the root document, and
        /// updated in the table. For example, a root A.sldasm that references C:\ext\bolt.sldprt,
        /// with no bolt.sldprt locally, gets &lt;local&gt;\bolt.sldprt, the reference is replaced,
        /// and the bolt row's path is updated.
        /// </summary>
        private bool UpdateReferences()
        {
            bool rc = false;

            if (PackageWorkspace == null)
            {
                return rc;
            }

            string YES = "Y";
            // Root rows are those whose rootnode column is "Y", ignoring case. This is the same
            // column the top-assembly filter uses.
            foreach (DataRow row in PackageWorkspace.DtWSData.AsEnumerable().Where(x => string.Compare(x.Field<string>(gridColumnNO.rootnode.ToString()), YES, StringComparison.OrdinalIgnoreCase) == 0))
            {
                string filePathandName = (row["FilePath"] as string);
                List<string> reflist = SwAddin.getComponentInAssemblySW(filePathandName);
                if (reflist is null)
                {
                    //There is no reference in RootAssembly
                    continue;
                }
                
                foreach (string refPath in reflist)
                {
                    // Copy file from outside WorkSpace to WorkSpace
                    string fileName = System.IO.Path.GetFileName(refPath);
                    // A reference whose row the user unticked is neither copied nor repointed.
                    if (PackageWorkspace.DtWSData.AsEnumerable().Any(x => string.Compare(x.Field<string>("fileName"), fileName, StringComparison.OrdinalIgnoreCase) == 0 && !x.Field<bool>("IsSelected")))
                        continue;
                    // is there the copy already inside the local workspace ?
                    string copyPath = Directory.GetFiles(PackageWorkspace.CurrentWSLocalFolder, fileName, SearchOption.AllDirectories).FirstOrDefault();

                    // When a same-named copy is already somewhere in the workspace, nothing is
                    // copied and the reference in the root document is not repointed here.
                    if (copyPath == null)
                    {
                        // No file copy in Worspace, the file try to find another way to copy
                        string filedest = PackageWorkspace.CurrentWSLocalFolder + "\\" + fileName;
                        try
                        {
                            // Overwrite is on, so an existing file at the destination is replaced.
                            // An IOException shows a message, and the reference is left as it is.
                            System.IO.File.Copy(refPath, filedest, true);
                        }
                        catch (IOException ex)
                        {
                            MessageBox.Show(ex.Message);
                            continue;
                        }

                        // rc is overwritten on each replacement, so the method returns the result
                        // of the last replace call made. If no copy happened, it returns false.
                        rc = SwAddin.SWReplaceReferencedDocument(filePathandName, refPath, filedest);
                        // Now update the file path to the new file
                        updateDTFilePathfromRef(filedest);
                    }
                }
            }
            return rc;
        }

        // -------------------------------------
        // Filter Parts/Assembly/Drawings button
        // -------------------------------------
        #region FilterButton

        private void btnFilterParts_Click(object sender, RoutedEventArgs e)
        {
            if (PackageWorkspace == null)
            {
                return;
            }
            // Each filter handler follows the same steps. It clears the current filter, makes the
            // view the table's DefaultView, and flips its flag. Then it either applies its pattern
            // or leaves the view unfiltered. Clicking Parts once shows only rows with
            // fileExtension '.sldprt', and clicking it again shows all rows.
            PackageWorkspace.DtWSView.RowFilter = string.Empty;
            string pattern = "fileExtension = '.sldprt'";
            PackageWorkspace.DtWSView = PackageWorkspace.DtWSData.DefaultView;
            m_filterParts = !m_filterParts;

            if (m_filterParts)
            {
         
                // Turning this filter on clears the other flags and unchecks their toggle buttons.
                // This keeps the buttons in step with the single active category.
                PackageWorkspace.DtWSView.RowFilter = pattern;
                m_filterAssembly = false;
                m_filterDrawing = false;
                m_filterTopAssembly = false;
                btnFilterAssembly.IsChecked = false;
                btnFilterDrawing.IsChecked = false;
                btnFilterTopAssembly.IsChecked = false;

            }
            else
            {
                PackageWorkspace.DtWSView.RowFilter = string.Empty;
            }
            dgvSelectedWrkSpc.ItemsSource = PackageWorkspace.DtWSView;
        }

        /// <summary>
        /// Same toggle steps as the parts filter, using the '.sldasm' extension.
        /// </summary>
        private void btnFilterAssembly_Click(object sender, RoutedEventArgs e)
        {

            if (PackageWorkspace == null)
            {
                return;
            }
            PackageWorkspace.DtWSView.RowFilter = string.Empty;
            string pattern = "fileExtension = '.sldasm'";
            PackageWorkspace.DtWSView = PackageWorkspace.DtWSData.DefaultView;
            m_filterAssembly = !m_filterAssembly;

            if (m_filterAssembly)
            {
                PackageWorkspace.DtWSView.RowFilter = pattern;
                m_filterParts = false;
                m_filterDrawing = false;
                m_filterTopAssembly = false;
                btnFilterParts.IsChecked = false;
                btnFilterDrawing.IsChecked = false;
                btnFilterTopAssembly.IsChecked = false;

            }
            else
            {
                PackageWorkspace.DtWSView.RowFilter = string.Empty;
            }
            dgvSelectedWrkSpc.ItemsSource = PackageWorkspace.DtWSView;
        }

        /// <summary>
        /// Same toggle steps as the parts filter, using the '.slddrw' extension.
        /// </summary>
        private void btnFilterDrawing_Click(object sender, RoutedEventArgs e)
        {
            
            if (PackageWorkspace == null)
            {
                return;
            }
            PackageWorkspace.DtWSView.RowFilter = string.Empty;
            string pattern = "fileExtension = '.slddrw'";
            PackageWorkspace.DtWSView = PackageWorkspace.DtWSData.DefaultView;
            m_filterDrawing = !m_filterDrawing;

            if (m_filterDrawing)
            {
                
                PackageWorkspace.DtWSView.RowFilter = pattern;
                m_filterParts = false;
                m_filterAssembly = false;
                m_filterTopAssembly = false;
                btnFilterAssembly.IsChecked = false;
                btnFilterParts.IsChecked = false;
                btnFilterTopAssembly.IsChecked = false;
            }
            else
            {
                PackageWorkspace.DtWSView.RowFilter = string.Empty;
            }
            dgvSelectedWrkSpc.ItemsSource = PackageWorkspace.DtWSView;
        }

        /// <summary>
        /// Same toggle steps, but it matches root rows, where rootnode is 'Y', instead of an
        /// extension.
        /// </summary>
        private void btnFilterTopAssembly_Click(object sender, RoutedEventArgs e)
        {
            if (PackageWorkspace == null)
            {
                return;
            }
            PackageWorkspace.DtWSView.RowFilter = string.Empty;
            string pattern = "rootnode = 'Y'";
            PackageWorkspace.DtWSView = PackageWorkspace.DtWSData.DefaultView;
            m_filterTopAssembly = !m_filterTopAssembly;

            if (m_filterTopAssembly)
            {
                PackageWorkspace.DtWSView.RowFilter = pattern;
                m_filterParts = false;
                m_filterAssembly = false;
                m_filterDrawing = false;
                btnFilterAssembly.IsChecked = false;
                btnFilterDrawing.IsChecked = false;
                btnFilterParts.IsChecked = false;
            }
            else
            {
                PackageWorkspace.DtWSView.RowFilter = string.Empty;
            }
            dgvSelectedWrkSpc.ItemsSource = PackageWorkspace.DtWSView;
        }

        #endregion

        /// <summary>
        /// Builds one LIKE term per space-separated word and joins the terms with AND. It then sets
        /// the result as the view's RowFilter, which replaces any active category filter without
        /// changing the filter flags or buttons. For example, "bolt m8" becomes (fileName LIKE
        /// '%bolt%') AND (fileName LIKE '%m8%'). Empty text or doubled spaces produce an empty
        /// term, '%%', which does not narrow the match.
        /// </summary>
        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (PackageWorkspace == null)
            {
                return;
            }
            string pattern = "";
            foreach (string mStr in tbSearchdgv.Text.Split(' '))
            {
                string safeStr = escapeLikeValue(mStr);
                if (pattern.Length == 0)
                {
                    pattern = "(fileName LIKE '%" + safeStr + "%')";
                }
                else
                {
                    pattern = pattern + " AND (fileName LIKE '%" + safeStr + "%')";
                }
            }
            PackageWorkspace.DtWSView.RowFilter = pattern;
        }

        /// <summary>
        /// Makes user text safe inside a DataView LIKE literal. The wildcards * and %, and the
        /// brackets, are wrapped in brackets so they match literally, and a single quote is doubled
        /// to stay inside the string literal. For example, a%b becomes a[%]b and O'Neil becomes
        /// O''Neil.
        /// </summary>
        private static string escapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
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

        #region UpdatingUI

        /// <summary>
        /// Fills the status bar labels. The total is the row count, and every other count is the
        /// number of rows whose Status exactly equals a resource string. The Added count also
        /// includes rows whose Status is the fixed text in Added_Ref.
        /// </summary>
        public void updateUICount()
        {
            if (PackageWorkspace == null)
            {
                return;
            }
            int totalCount = PackageWorkspace.DtWSData.Rows.Count;
            tslabel_Total_Cnt.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Total) + ": " + totalCount.ToString();

            string strNew = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Added);
            int count = (from row in PackageWorkspace.m_dtWSData.AsEnumerable() where row.Field<string>(gridColumnNO.Status.ToString()) == strNew select row).Count();
            // This literal is matched as is, not looked up as a resource string, so it is counted
            // under Added in every language.
            string Added_Ref = "Added Reference";
            int countAdded = (from row in PackageWorkspace.m_dtWSData.AsEnumerable() where row.Field<string>(gridColumnNO.Status.ToString()) == Added_Ref select row).Count();
            count = count + countAdded;
            tslabelNew.Text = strNew + ": " + count.ToString();

            string strReadOnly = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ReadOnly);
            count = (from row in PackageWorkspace.m_dtWSData.AsEnumerable() where row.Field<string>(gridColumnNO.Status.ToString()) == strReadOnly select row).Count();
            tslabelReadOnly.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ReadOnly) + ": " + count.ToString();

            string strModified = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Modified);
            count = (from row in PackageWorkspace.m_dtWSData.AsEnumerable() where row.Field<string>(gridColumnNO.Status.ToString()) == strModified select row).Count();
            tslabelModified.Text = strModified + ": " + count.ToString();

            string strUnchanged = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unchanged);
            count = (from row in PackageWorkspace.m_dtWSData.AsEnumerable() where row.Field<string>(gridColumnNO.Status.ToString()) == strUnchanged select row).Count();
            tslabelUnchanged.Text = strUnchanged + ": " + count.ToString();
        }
        #endregion

        #region Button
        /// <summary>
        /// A DialogResult of true tells the code that opened the dialog to go on with the export.
        /// Cancel sets it to false.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Re-runs only the comment and tick pass over the rows. The button visibility and title
        /// chosen in the constructor stay as they are, and m_filesOutOfWorkspace is added to again.
        /// </summary>
        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            if (PackageWorkspace == null)
            {
                return;
            }
            updateComments();
        }

        #endregion

        #region WindowEvents
        /// <summary>
        /// The counts are computed once when the window loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            updateUICount();
        }

        #endregion
        #region CheckBoxEvents
        /// <summary>
        /// Ticks only rows whose comment marks them as outside the workspace. In-workspace rows are
        /// never ticked by this checkbox.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            if (PackageWorkspace == null)
            {
                return;
            }

            foreach (DataRow row in PackageWorkspace.DtWSData.Rows)
            {
                string cellBCVal = row[Convert.ToInt32(gridColumnNO.Comment)].ToString();

                // The comment is compared, ignoring case, with the same resource string that
                // updateComments writes.
                if (string.Compare(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Outside_Workspace), cellBCVal, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    row[Convert.ToInt32(gridColumnNO.IsSelected)] = true;
                }
            }
        }

        /// <summary>
        /// Unticks the outside rows. UpdateReferences then skips the references whose file name
        /// matches an unticked row, so they are neither copied nor repointed.
        /// </summary>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (PackageWorkspace == null)
            {
                return;
            }
            
            foreach (DataRow row in PackageWorkspace.DtWSData.Rows)
            {
                string cellBCVal = row[Convert.ToInt32(gridColumnNO.Comment)].ToString();

                if (string.Compare(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Outside_Workspace), cellBCVal, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    row[Convert.ToInt32(gridColumnNO.IsSelected)] = false;
                }
            }
        }

        private void colchkSelect1_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        private void colchkSelect1_Unchecked(object sender, RoutedEventArgs e)
        {
           
        }
        #endregion

        /// <summary>
        /// Whatever UpdateReferences returns, the dialog then switches to export mode. It hides the
        /// add button and the selection column, shows Export, reports the move in the status label,
        /// and restores the export title.
        /// </summary>
        private void btnAddtoWorkspce_Click(object sender, RoutedEventArgs e)
        {
            UpdateReferences();

            btnAddtoWs.Visibility = Visibility.Hidden;
            btnExport.Visibility = Visibility.Visible;
            colCBSEL.Visibility = Visibility.Hidden;
            tslabel_Status.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.MSG_Files_moved_to_WS);
            Title = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Export_Package);
        }
    }
}
