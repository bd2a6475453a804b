/*
 * Plain data holder for a menu entry: header, return data, icon URI.
 */
namespace sld3DExpExchangeAddin
{
    class XcdMenuItem
    {
        public string Header { get; set; }
        public string ReturnData { get; set; }
        public string IconURI { get; set; }
    }
}
