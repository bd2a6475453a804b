// Stands in for the CAD host's Document Manager (SolidWorks.Interop.swdocumentmgr), which reads
// documents without the host. It is licensed with a key that this source does not carry, so the
// class factory refuses every key and the other types are interfaces with the called members only.
namespace SolidWorks.Interop.swdocumentmgr
{
    public class SwDMClassFactory
    {
        /// <summary>
        /// Refuses every licence key: returns no application.
        /// </summary>
        public ISwDMApplication GetApplication(string LicenseKey)
        {
            return null;
        }
    }

    public enum SwDmDocumentOpenError
    {
        swDmDocumentOpenErrorNone = 0
    }

    public interface ISwDMApplication
    {
        SwDMDocument GetDocument(string FullPathName, SwDmDocumentType docType, bool allowReadOnly, out SwDmDocumentOpenError result);
    }

    public interface SwDMApplication4 : ISwDMApplication
    {
        SwDMExternalReferenceOption2 GetExternalReferenceOptionObject2();

        SwDMSearchOption GetSearchOptionObject();
    }

    public interface SwDMDocument
    {
        void CloseDoc();
    }

    public interface SwDMDocument10 : SwDMDocument
    {
        object GetPreviewBitmap(out SwDmPreviewError result);
    }

    public interface SwDMDocument18 : SwDMDocument10
    {
        int GetExternalFeatureReferences2(SwDMExternalReferenceOption2 pExtRefOption);
    }

    public interface SwDMSearchOption
    {
    }

    public interface SwDMExternalReferenceOption2
    {
        SwDMSearchOption SearchOption { get; set; }

        string Configuration { get; set; }

        bool NeedSuppress { get; set; }

        object ExternalReferences { get; }
    }
}
