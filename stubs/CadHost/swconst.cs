// Stands in for the CAD host's constants library (SolidWorks.Interop.swconst): only the members
// that the add-in uses. The values are the stand-in's own, distinct within each enum.
namespace SolidWorks.Interop.swconst
{
    public enum swDocumentTypes_e
    {
        swDocPART = 1,
        swDocASSEMBLY = 2,
        swDocDRAWING = 3
    }

    public enum swSaveAsOptions_e
    {
        swSaveAsOptions_SaveReferenced = 1
    }

    public enum swOpenDocOptions_e
    {
        swOpenDocOptions_Silent = 1
    }

    public enum swFileLoadWarning_e
    {
        swFileLoadWarning_ReadOnly = 1
    }

    public enum swRebuildOnActivation_e
    {
        swUserDecision = 1
    }

    public enum swAddComponentConfigOptions_e
    {
        swAddComponentConfigOptions_CurrentSelectedConfig = 1
    }

    public enum swSelectType_e
    {
        swSelCONFIGURATIONS = 1
    }

    public enum swRepaintNotifications_e
    {
        swRepaintNotify = 1,
        swRepaintRequestNotify = 2
    }
}
