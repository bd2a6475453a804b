namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// Keys that the add-in hands to the host's libraries.
    /// </summary>
    public static class SwVersion
    {
        /// <summary>
        /// The Document Manager's licence key. That key is issued to the add-in's publisher and is
        /// not part of this source, so none is returned and the Document Manager refuses it: file
        /// previews and the Document Manager's reference lookup are then not available.
        /// </summary>
        public static string SwDocumentManagerLicenseKey()
        {
            return "";
        }
    }
}
