/*
 * Drives a dialog that imports a packaged workspace archive (a .sldpkg or .zip file) into a chosen
 * workspace folder and registers it under a user-supplied name. Picking a package creates the zip
 * helper, validates the package, fills in its workspace and suggests the package's own name.
 * Clicking Import checks the inputs against their placeholder prompts and then calls
 * createWorkspace, which rejects duplicate names, extracts the archive and records the name and
 * folder. Import therefore depends on a package having been picked first, because that step
 * creates m_CXcdZip and sets PackageWorkspace.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Media;
using Xceed.Zip;

namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// Interaction logic for ImportPackage.xaml
    /// </summary>
    public partial class ImportPackage : Window
    {
        /// <summary>
        /// Set from the zip helper's CurrentWorkspace only after setupWorkspace succeeds;
        /// createWorkspace does nothing while it is null.
        /// </summary>
        public Workspace PackageWorkspace
        {
            get { return m_packageWorkspace; }
            set { m_packageWorkspace = value; }
        }
        /// <summary>
        /// Created anew each time a package file is picked and later used by createWorkspace to
        /// extract that same archive.
        /// </summary>
        private XcdZip m_CXcdZip;
        /// <summary>
        /// Holds the folder path that extractZip returns, which can differ from the typed name when
        /// a tick-count suffix was added.
        /// </summary>
        public string currentWorkspaceFolder;
        public string currentWorkspaceName;
        private Workspace m_packageWorkspace = null;
        public ImportPackage()
        {
            this.InitializeComponent();
            // The folder box starts with the configured workspace folder, and the Settings and
            // Browse buttons can replace it later.
            string workspaceFolder = MainWindowWpf.getWorkspaceFolder();
            this.textBoxWSFolder.Text = workspaceFolder;
            // Fills labels and text boxes with localized text; the two text boxes get placeholder
            // prompts that later handlers compare against to tell untouched input apart.
            getresourceStrings();
        }
        private void getresourceStrings()
        {
            // With no resource strings loaded, the controls keep their XAML text.
            if (MainWindowWpf.ResString != null)
            {
                tbworspaceName.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Your_workspace_name);
                tbzipFilePath.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Select_zip_file);
                tslabel_Size.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Size) + ":";
                lblPkgName.Content = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Package_Name) + ":";
                this.Title = MainWindowWpf.ResString.GetResourceString(ResourceStrings.createNewWorkspace);
                lblWSFolder.Content = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Workspace_folder);
                lblPackageFile.Content = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Package_file);
                btnCancel.Content = MainWindowWpf.ResString.GetResourceString(ResourceStrings.ToolTip_RenameCancel);
                btnOk.Content = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Import);
            }
        }
        /// <summary>
        /// This method creates a new workspace.
        /// </summary>
        private bool createWorkspace()
        {
            bool isSuccess = false;
            XmlWorkspaceInfo xmlWSInfo = new XmlWorkspaceInfo();
            // A name already present in the workspace registry is refused before anything is
            // extracted.
            if (xmlWSInfo.isWorkspceNameAdded(tbworspaceName.Text))
            {
                Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unable_to_Import), tbworspaceName.Text + " " + MainWindowWpf.ResString.GetResourceString(ResourceStrings.Package_exists_specify_name), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                tbworspaceName.BorderBrush = Brushes.Red;
                return isSuccess;
            }
            else
                tbworspaceName.BorderBrush = Brushes.Black;
            //Extract zip file to the current workspace folder.
            if (PackageWorkspace != null)
            {
                currentWorkspaceName = tbworspaceName.Text;
                string workspaceFolder = this.textBoxWSFolder.Text;
                // Example: folder "C:\WS" and name "Parts" give "C:\WS\Parts".
                string newworspacePath = workspaceFolder + "\\" + currentWorkspaceName;
                // If that directory already exists, the current DateTime tick count is appended to
                // the extraction folder name, so the archive goes into a new folder such as
                // "Parts" followed by the tick digits instead of into the existing one. The
                // registry entry still uses the name as typed.
                if (System.IO.Directory.Exists(newworspacePath) == true)
                {
                    currentWorkspaceFolder = m_CXcdZip.extractZip(workspaceFolder + "\\", currentWorkspaceName + System.DateTime.Now.Ticks.ToString());
                }
                else
                    currentWorkspaceFolder = m_CXcdZip.extractZip(workspaceFolder + "\\", currentWorkspaceName);
                // The registry maps the typed name to the folder actually used, so a suffixed
                // folder can still be found by its plain name.
                xmlWSInfo.addWorkspace(tbworspaceName.Text, currentWorkspaceFolder);
                // Setting DialogResult on a dialog shown modally closes it with a true result.
                this.DialogResult = true;
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// This method takes file path as input and sets it to text box.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            string filepath = "";
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // Cancelling the folder dialog leaves the current folder text unchanged.
                    filepath = dialog.SelectedPath;
                    this.textBoxWSFolder.Text = filepath;
                }
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        /// <summary>
        /// This method takes path of zip file as input and extracts the zip file to the workspace folder.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // The zip path box counts as empty while it still shows its placeholder prompt,
            // compared without regard to case.
            if ((string.Compare(tbzipFilePath.Text, MainWindowWpf.ResString.GetResourceString(ResourceStrings.Select_zip_file), StringComparison.OrdinalIgnoreCase) == 0) || string.IsNullOrEmpty(tbzipFilePath.Text))
            {
                Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unable_to_Import), MainWindowWpf.ResString.GetResourceString(ResourceStrings.Validtion_Selectzip), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                tbzipFilePath.BorderBrush = Brushes.Red;
                tbzipFilePath.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
                return;
            }
            else
                tbzipFilePath.BorderBrush = Brushes.Black;
            // The name is trimmed before validation, so a name made only of spaces ends up empty
            // and is refused.
            this.tbworspaceName.Text = tbworspaceName.Text.Trim();
            if (string.IsNullOrEmpty(tbworspaceName.Text))
            {
                Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unable_to_Import), MainWindowWpf.ResString.GetResourceString(ResourceStrings.Validtion_addName), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                tbworspaceName.BorderBrush = Brushes.Red;
                tbworspaceName.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
                return;
            }
            else
                tbworspaceName.BorderBrush = Brushes.Black;
            // A name still equal to the placeholder prompt (compared without regard to case) is
            // refused.
            if (string.Compare(tbworspaceName.Text, MainWindowWpf.ResString.GetResourceString(ResourceStrings.Your_workspace_name), StringComparison.OrdinalIgnoreCase) == 0)
            {
                Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unable_to_Import), "Package with name " + tbworspaceName.Text + " alrady present, Please specify diffrent Package Name ", Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                tbworspaceName.BorderBrush = Brushes.Red;
                tbworspaceName.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
                return;
            }
            else
                tbworspaceName.BorderBrush = Brushes.Black;

            // A failed createWorkspace keeps the dialog open so the user can change the name and
            // try again.
            if (!createWorkspace())
                return;
            // The shared import counter only grows after a successful extraction and registration.
            MainWindowWpf.ImportPackageCount += 1;
            this.Close();
        }

        private void btnBrowsePackage_Click(object sender, RoutedEventArgs e)
        {
            string filepath = "";
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // Offers .sldpkg files as the first filter and .zip files as the second.
                openFileDialog.Filter = "sldpkg(*.sldpkg;*.SLDPKG)|*.sldpkg;*.SLDPKG|Zip files(*.zip;*.ZIP)|*.zip;*.ZIP)";
                // Cancelling the file dialog returns before any package state changes.
                if (openFileDialog.ShowDialog() == true)
                    filepath = openFileDialog.FileName;
                else 
                    return;
            }

            catch (Exception err)
            {
                System.Windows.MessageBox.Show(err.Message);
            }
            tbzipFilePath.Text = filepath;
            m_CXcdZip = new XcdZip();
            // Reads the package's mapping information; a false result leads to the invalid-package
            // message.
            bool isValidPackage = m_CXcdZip.getMappingInfoAbstract(filepath);
            string packageName = System.IO.Path.GetFileNameWithoutExtension(filepath);
            string strErrMsg = string.Format(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Invalid_package), packageName);
            if (!isValidPackage)
            {
                System.Windows.MessageBox.Show(strErrMsg, MainWindowWpf.ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange));
            }
            // setupWorkspace must succeed before the helper's workspace is used; on failure the
            // method returns and PackageWorkspace keeps its earlier value.
            bool checkPackage = m_CXcdZip.setupWorkspace();
            if (!checkPackage)
            {
                System.Windows.MessageBox.Show(strErrMsg, MainWindowWpf.ResString.GetResourceString(ResourceStrings.Title3DExperienceExchange));
                return;
            }
            this.PackageWorkspace = m_CXcdZip.CurrentWorkspace;
            // Suggests the package's own name as the workspace name, which the user may edit
            // before importing.
            this.tbworspaceName.Text = PackageWorkspace.PackageName;
            System.IO.FileInfo zipFileInfo = new System.IO.FileInfo(filepath);
            this.tslabel_Size.Text = MainWindowWpf.ResString.GetResourceString(ResourceStrings.Size) + ": " + BytesToString(zipFileInfo.Length);
            this.tbzipFilePath.BorderBrush = Brushes.Black;
            this.tbworspaceName.BorderBrush = Brushes.Black;
        }
        /// <summary>
        /// Scales a byte count by powers of 1024 to one decimal place; for example, 1536 gives
        /// floor(log1024 1536) = 1, then 1536 / 1024 = 1.5, so "1.5KB".
        /// </summary>
        static String BytesToString(long byteCount)
        {
            string[] suffix = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };
            // Zero is handled first because the logarithm of 0 is undefined.
            if (byteCount == 0)
                return "0" + suffix[0];
            // The magnitude is scaled and the sign applied afterwards, so a negative count gets
            // the same unit as its positive value.
            long bytes = Math.Abs(byteCount);
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double num = Math.Round(bytes / Math.Pow(1024, place), 1);
            return (Math.Sign(byteCount) * num).ToString() + suffix[place];
        }

        private void tbworspaceName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the placeholder prompt when the box gains focus, but keeps any name the user
            // has typed.
            if ((string.Compare(tbworspaceName.Text, MainWindowWpf.ResString.GetResourceString(ResourceStrings.Your_workspace_name), StringComparison.OrdinalIgnoreCase) == 0))
            {
                tbworspaceName.Text = "";
                return;
            }
        }

        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            var settingsDialog = new Settings();
            // The folder is re-read from settings only when the settings dialog is accepted.
            if (settingsDialog.ShowDialog()==true)
            {
                this.textBoxWSFolder.Text = MainWindowWpf.getWorkspaceFolder();
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://help.solidworks.com/2022/English/SWConnected/swdotworks/c_3dexperience_exchange.htm?id=cb23dd31264d47e2b2d53b519f475ba2#Pg0");
        }
    }
}
