namespace SolidWorks.Interop.swdocumentmgr
{
    /// <summary>
    /// The Guid ties this enum to the COM type library type, so values must
    /// match that library exactly.
    /// </summary>
    [System.Runtime.InteropServices.Guid("46AC2AEE-4EE9-4A29-9966-78300320C0F6")]
    public enum SwDmDocumentType
    {
        /// <summary>
        /// Values are fixed by the interop type; do not renumber or insert members.
        /// </summary>
        swDmDocumentUnknown = 0,
        swDmDocumentPart = 1,
        swDmDocumentAssembly = 2,
        swDmDocumentDrawing = 3,
    }
}

namespace SolidWorks.Interop.swdocumentmgr
{
    [System.Runtime.InteropServices.Guid("DFE025C8-3F62-4EBF-9DD9-7CE27AF2D2A9")]
    public enum SwDmPreviewError
    {
        /// <summary>
        /// Values 1, 2 and 4 are powers of two, so keep any added member on that pattern rather
        /// than filling gaps.
        /// </summary>
        swDmPreviewErrorNone = 0,
        swDmPreviewErrorFileOpen = 1,
        swDmPreviewErrorNoPreview = 2,
        swDmPreviewErrorMakeBmpFail = 4,
    }
}

namespace SolidWorks.Interop.swpublished
{
    /// <summary>
    /// Interop interface: the Guid and method order define the COM vtable, so methods must
    /// not be reordered, renamed or added.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("DA306A0D-EAC5-4406-8610-B1DA805D9270")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISwAddin
    {
        /// <summary>
        /// ThisSW is marshalled as IDispatch; Cookie is the add-in identifier passed in on connect.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool ConnectToSW([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object ThisSW, [System.Runtime.InteropServices.In()] int Cookie);

        /// <summary>
        /// Called when the host unloads the add-in; must stay second in the vtable after
        /// ConnectToSW.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool DisconnectFromSW();
    }
}
