namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// The host's application events, joined to the handlers in SwAddin.cs.
    /// </summary>
    public partial class SwAddin
    {
        /// <summary>
        /// The panel's string table, for the static methods of SwAddin; made here when no panel
        /// has made it yet, as when the add-in is registered.
        /// </summary>
        static ResourceStringsHelper ResString
        {
            get { return MainWindowWpf.ResString ?? (MainWindowWpf.ResString = new ResourceStringsHelper(null)); }
        }

        public bool AttachSwEvents()
        {
            SwEventPtr.FileOpenPostNotify += FileOpenPostNotify;
            SwEventPtr.FileNewNotify2 += OnFileNew;
            SwEventPtr.ActiveDocChangeNotify += OnDocChange;
            SwEventPtr.DocumentLoadNotify2 += OnDocLoad;
            SwEventPtr.ActiveModelDocChangeNotify += OnModelChange;
            return true;
        }

        public bool DetachSwEvents()
        {
            SwEventPtr.FileOpenPostNotify -= FileOpenPostNotify;
            SwEventPtr.FileNewNotify2 -= OnFileNew;
            SwEventPtr.ActiveDocChangeNotify -= OnDocChange;
            SwEventPtr.DocumentLoadNotify2 -= OnDocLoad;
            SwEventPtr.ActiveModelDocChangeNotify -= OnModelChange;
            return true;
        }
    }
}
