/*
 * Shows a modal message or question dialog and reports the user's choice. ShowDialog first
 * rewrites the title and message for the path-based types from resource strings. It then derives
 * error, warning and question flags, which pick the icon, its colour and whether OK or Yes and No
 * appear. When a backdrop applies, a dimming Shade window is shown before the modal loop and
 * closed in a finally block once it returns.
 */
using System.Windows;
using System.Windows.Media;

namespace sld3DExpExchangeAddin
{
  public enum BackDialogStyle
  {
    None = 0,
    FadedScreen,
    FadedApplication
  }
}

namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// The add-in's message and question dialog (dialogbox.xaml).
    /// </summary>
    public partial class Notifier : Window
    {
        /// <summary>
        /// MSG and ERROR offer OK; the others ask Yes or No. OVERWRITE, ADDFILE, DELPKG and
        /// DELFILE take a path or a name as message and build their title and question around it.
        /// </summary>
        public enum Type
        {
            ERROR,
            MSG,
            QUESTION,
            QUESTION_WARNING,
            QUESTION_WARNING_YES_NO,
            OVERWRITE,
            ADDFILE,
            DELPKG,
            DELFILE
        }

        public Notifier()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog modally, over owner when one is given, with caption as its window
        /// title. Returns true for OK or Yes, and false for No or when it is closed without a
        /// choice.
        /// </summary>
        public static bool? ShowDialog(string title, string message, Type type, string caption, BackDialogStyle style = BackDialogStyle.None, Window owner = null)
        {
            ResourceStringsHelper res = MainWindowWpf.ResString;
            // For OVERWRITE, ADDFILE, DELPKG and DELFILE, the passed title is dropped and the
            // localized question is put above message with a blank line between. For example,
            // DELFILE with message a.sldprt becomes the delete question, two newlines, then
            // a.sldprt.
            switch (type)
            {
                case Type.OVERWRITE:
                    title = res.GetResourceString(ResourceStrings.Replace_file);
                    message = res.GetResourceString(ResourceStrings.Workspace_Q_overwrite) + "\n\n" + message;
                    break;
                case Type.ADDFILE:
                    title = res.GetResourceString(ResourceStrings.Add_file);
                    message = res.GetResourceString(ResourceStrings.Workspace_Q_add) + "\n\n" + message;
                    break;
                case Type.DELPKG:
                    title = res.GetResourceString(ResourceStrings.Delete_package);
                    message = res.GetResourceString(ResourceStrings.Delete_package_msg) + "\n\n" + message;
                    break;
                case Type.DELFILE:
                    title = res.GetResourceString(ResourceStrings.Delete_file);
                    message = res.GetResourceString(ResourceStrings.Workspace_Q_delete) + "\n\n" + message;
                    break;
            }
            bool error = type == Type.ERROR;
            bool warning = type == Type.QUESTION_WARNING || type == Type.QUESTION_WARNING_YES_NO;
            // Every type but ERROR and MSG counts as a question, so the four path types and both
            // warning types show Yes and No.
            bool question = !error && type != Type.MSG;

            var dialog = new Notifier();
            dialog.Title = caption;
            dialog.tbTitle.Text = title;
            dialog.tbMessage.Text = message;
            // Error wins over warning, which wins over question; questions and plain messages
            // share the SteelBlue colour below.
            dialog.tbIcon.Text = error ? "\u2716" : warning ? "\u26A0" : question ? "?" : "i";
            dialog.tbIcon.Foreground = error ? Brushes.Red : warning ? Brushes.DarkOrange : Brushes.SteelBlue;
            dialog.btnYes.Visibility = question ? Visibility.Visible : Visibility.Collapsed;
            // No copies Yes and OK takes the opposite, so either OK alone or Yes and No are shown.
            dialog.btnNo.Visibility = dialog.btnYes.Visibility;
            dialog.btnOk.Visibility = question ? Visibility.Collapsed : Visibility.Visible;
            dialog.Owner = owner;
            // Owner is assigned first because CenterOwner centres on it; without an owner the
            // dialog centres on the screen.
            dialog.WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;

            Window shade = null;
            // FadedApplication with no owner gets no shade, and the dialog shows without a
            // backdrop.
            if (style == BackDialogStyle.FadedScreen)
            {
                shade = Shade(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            }
            else if (style == BackDialogStyle.FadedApplication && owner != null)
            {
                shade = Shade(owner.Left, owner.Top, owner.ActualWidth, owner.ActualHeight);
                // Owning the shade keeps it above the owner window it covers.
                shade.Owner = owner;
            }
            // The shade is shown modelessly before ShowDialog, which blocks until the dialog
            // closes.
            shade?.Show();
            try
            {
                return dialog.ShowDialog();
            }
            finally
            {
                // Runs even if ShowDialog throws, so the backdrop does not outlive the dialog.
                shade?.Close();
            }
        }

        /// <summary>
        /// A borderless, half-transparent black window over the given area, which dims it.
        /// </summary>
        private static Window Shade(double left, double top, double width, double height)
        {
            // Alpha 128 of 255 gives about half opacity. Transparency needs the borderless style,
            // ShowActivated false leaves focus where it was, and Manual placement makes Left and
            // Top take effect.
            return new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)),
                ShowInTaskbar = false,
                ShowActivated = false,
                WindowStartupLocation = WindowStartupLocation.Manual,
                Left = left,
                Top = top,
                Width = width,
                Height = height
            };
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and becomes the value ShowDialog
            // returns.
            DialogResult = true;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
