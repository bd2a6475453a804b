//For more information on the ProgId attribute see:  http://msdn.microsoft.com/en-us/library/a5x6c47z(VS.71).aspx
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace sld3DExpExchangeAddin
{
    [System.Runtime.InteropServices.ProgId("3DExperience_Exchange")]
    public partial class MainPageForm : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Hosts the WPF control inside this Windows Forms control; it is created on Load and
        /// disposed when the handle is destroyed.
        /// </summary>
        private ElementHost m_elementHost = null;
        private MainWindowWpf m_userControl = null;
        public MainPageForm()
        {
            InitializeComponent();
        }

        private void MainPageForm_Load(object sender, EventArgs e)
        {
            this.m_elementHost = new ElementHost();
            this.m_elementHost.Dock = DockStyle.Fill;
            // The WPF main window control becomes the host's only child and fills the panel
            // through Dock.Fill.
            this.m_userControl = new MainWindowWpf();
            this.m_elementHost.Child = this.m_userControl;
            // The host is added to the panel, so OnHandleDestroyed removes it from that same
            // panel.
            panelMain.Controls.Add(this.m_elementHost);

        }

        /// <summary>
        /// Detaches the WPF host from the panel and disposes it before the base handle teardown
        /// runs.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            panelMain.Controls.Remove(this.m_elementHost);
            this.m_elementHost?.Dispose();
            base.OnHandleDestroyed(e);
        }

        private void panelMain_DragOver(object sender, DragEventArgs e)
        {
            // Both the panel and the control set the Copy effect, so the drag cursor shows copy
            // wherever it is over this control.
            e.Effect = System.Windows.Forms.DragDropEffects.Copy;
        }

        private void MainPageForm_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = System.Windows.Forms.DragDropEffects.Copy;
        }

    }
}
