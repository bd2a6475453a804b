namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// Turns a COM picture (IPictureDisp), such as a document preview, into a
    /// System.Drawing.Image through the framework's own conversion in AxHost.
    /// </summary>
    public class PictureDispConverter : System.Windows.Forms.AxHost
    {
        private PictureDispConverter()
            : base("")
        {
        }

        public static System.Drawing.Image Convert(object pictureDisp)
        {
            return GetPictureFromIPicture(pictureDisp);
        }
    }
}
