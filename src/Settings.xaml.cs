/*
 * Shows and edits the workspace folder: the constructor fills the text box from the value
 * MainWindowWpf holds, and Browse and Set Default change the box. Only OK and Set Default write
 * the box back through MainWindowWpf.setWorkspaceFolder.
 */
using System.Windows;

namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        public Settings()
        {
            InitializeComponent();

            // Populate current settings
            string workspaceFolder = MainWindowWpf.getWorkspaceFolder();
            this.textBoxWSFolder.Text = workspaceFolder;

        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Handle button click
            string workingDir = "";
            // The folder dialog is disposed when the block ends; if it is cancelled, the text box
            // keeps its previous text.
            using (var fileDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    workingDir = fileDialog.SelectedPath;
                    this.textBoxWSFolder.Text = workingDir;
                }
            }

        }

        private void btnSetDefault_Click(object sender, RoutedEventArgs e)
        {
            // Set the default workspace folder to the user's Documents folder
            string defaultWorkspaceFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // For example, a Documents folder at C:\Users\Name\Documents gives
            // C:\Users\Name\Documents\3DEXPERIENCE_Workspace.
            defaultWorkspaceFolder += "\\3DEXPERIENCE_Workspace";
            this.textBoxWSFolder.Text = defaultWorkspaceFolder;
            // The default is stored at once, so pressing Cancel afterwards still leaves it set.
            MainWindowWpf.setWorkspaceFolder(defaultWorkspaceFolder);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The text is stored as typed, with no check that the folder exists.
            MainWindowWpf.setWorkspaceFolder(this.textBoxWSFolder.Text);
            this.DialogResult = true; // Close dialog and indicate OK
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close(); // Close without saving changes
        }
    }
}
