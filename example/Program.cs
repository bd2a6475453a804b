using System;
using SolidWorks.Interop.sldworks;

namespace sld3DExpExchangeAddin.Example
{
    /// <summary>
    /// Does the host's part in loading the add-in, with the host stand-in: registers the add-in as
    /// COM registration would, hands the host to ConnectToSW, runs the host's window until it is
    /// closed, then disconnects the add-in.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            SwAddin.RegisterFunction(typeof(SwAddin));
            var host = new SldWorks();
            var addin = new SwAddin();
            addin.ConnectToSW(host, 1);
            System.Windows.Forms.Application.Run(host.MainWindow);
            addin.DisconnectFromSW();
        }
    }
}
