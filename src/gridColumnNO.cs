/*
 * Indexes grid columns from zero in declaration order, so fileName is 0 and purpose_key is 15.
 */
namespace sld3DExpExchangeAddin
{
    // Data grid column number
    enum gridColumnNO
    {
        fileName = 0,
        revision,
        permission,
        Status,
        fileExtension,
        filePath,
        rootnode,
        phid,
        cadid,
        hashcode,
        MD5,
        IsSelected,
        StatusOther,
        Action,
        Comment,
        purpose_key
    }
}
