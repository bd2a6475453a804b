/*
 * Ties SOLIDWORKS part and assembly documents to add-in behaviour by subscribing to their events
 * and keeping a DocView for each open model view of the document. AttachEventHandlers subscribes
 * to the document events and then calls ConnectModelViews. When the document fires DestroyNotify,
 * OnDestroy runs DetachEventHandlers, which unsubscribes, disconnects every view and asks the
 * add-in to drop this handler. Saves toggle a shared label in MainWindowWpf. Deleting a
 * configuration consults MainWindowWpf.CurrentWS and can block the delete.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorksTools;

namespace sld3DExpExchangeAddin
{
    /// <summary>
    /// Base for the part and assembly handlers; its own Attach and Detach do nothing and return
    /// true, while the model-view bookkeeping below is shared by both subclasses.
    /// </summary>
    public class DocumentEventHandler
    {

        protected ISldWorks m_SwApp;
        protected ModelDoc2 m_document;//modDoc
        protected SwAddin m_userAddin; //addin
        /// <summary>
        /// Maps each model view object (key) to the DocView (value) that listens to it;
        /// ConnectModelViews checks keys here so a view never gets two DocViews.
        /// </summary>
        protected Hashtable m_openModelViews;

        public DocumentEventHandler(ModelDoc2 modDoc, SwAddin addin)
        {
            m_document = modDoc;
            m_userAddin = addin;
            m_SwApp = m_userAddin.SwApp;
            m_openModelViews = new Hashtable();
        }

        public virtual bool AttachEventHandlers()
        {
            return true;
        }

        public virtual bool DetachEventHandlers()
        {

            return true;

        }
        /// <summary>
        /// Walks the document's views through GetFirstModelView and GetNext, so calling it again
        /// only wraps views that are not yet tracked; it returns true even when the document has no
        /// views.
        /// </summary>
        public bool ConnectModelViews()
        {

            IModelView swModelView = (IModelView)m_document.GetFirstModelView();
            while (swModelView != null)
            {
                if (!m_openModelViews.Contains(swModelView))
                {
                    DocView docView = new DocView(m_userAddin, swModelView, this);
                    docView.AttachEventHandlers();
                    m_openModelViews.Add(swModelView, docView);
                }

                swModelView = (IModelView)swModelView.GetNext();

            }
            return true;
        }

        /// <summary>
        /// Returns false when no views are tracked, otherwise true after emptying the table.
        /// </summary>
        public bool DisconnectModelViews()
        {

            int numKeys = m_openModelViews.Count;
            if (numKeys == 0)
            {
                return false;
            }
            // The keys are copied first because each DocView.DetachEventHandlers calls back into
            // DetachModelViewEventHandler, which removes that key while the loop runs; enumerating
            // the Hashtable itself during that change would throw. The later Remove then finds no
            // key, which a Hashtable ignores.
            Object[] keys = new Object[numKeys];

            // Copy the list of model views to the array.  
            m_openModelViews.Keys.CopyTo(keys, 0);

            // Tell each model view to disconnect.  
            foreach (ModelView v in keys)
            {
                DocView docView = (DocView)m_openModelViews[v];
                docView.DetachEventHandlers();
                m_openModelViews.Remove(v);
            }
            return true;
        }

        /// <summary>
        /// Only drops the table entry and returns true whether or not the view was tracked; the
        /// DocView unsubscribes its own events before calling here.
        /// </summary>
        public bool DetachModelViewEventHandler(ModelView mView)
        {

            if (m_openModelViews.Contains(mView))
            {
                m_openModelViews.Remove(mView);
                mView = null;
            }
            return true;
        }
    }


    public class PartEventHandler : DocumentEventHandler
    {
        PartDoc m_PartDoc;
        ModelDoc2 m_modDocPart;
        public PartEventHandler(ModelDoc2 modDoc, SwAddin addin)
            :base( modDoc,  addin)
        {
            // The cast throws InvalidCastException when the document is not a part, so this
            // handler must only be built for part documents.
            m_PartDoc = (PartDoc)m_document;
            m_modDocPart = modDoc;
        }

        /// <summary>
        /// Each call adds another subscription to every event, so it is meant to be paired with one
        /// DetachEventHandlers.
        /// </summary>
        public override bool AttachEventHandlers()
        {
            m_PartDoc.FileSavePostNotify += M_PartDoc_FileSavePostNotify;
            m_PartDoc.DeleteSelectionPreNotify += Doc_DeleteSelectionPreNotify;
            m_PartDoc.DestroyNotify += OnDestroy;
            ConnectModelViews();
            return true;
        }

        public override bool DetachEventHandlers()
        {
            m_PartDoc.FileSavePostNotify -= M_PartDoc_FileSavePostNotify;
            m_PartDoc.DeleteSelectionPreNotify -= Doc_DeleteSelectionPreNotify;
            m_PartDoc.DestroyNotify -= OnDestroy;
            DisconnectModelViews();
            // Runs last, after the document and view events are released, so the add-in drops a
            // handler that no longer listens.
            m_userAddin.DetachModelEventHandler(m_document);
            return true;
        }

        int M_PartDoc_FileSavePostNotify(int saveType, string FileName)
        {

            // Toggles rather than sets the flag, so every save, including repeated ones, changes
            // the value seen by the UI side.
            MainWindowWpf.lblTempUiUpdater.IsEnabled = !MainWindowWpf.lblTempUiUpdater.IsEnabled;

            return 0;
        }
        /// <summary>
        /// Guards configuration deletion: a non-zero return from this pre-notify blocks the delete.
        /// Example: the document is C:\WS\Proj\a.sldprt, the workspace folder is c:\ws\, and
        /// "a.sldprt" is not a key in Dictionary_Added_FileName_FilePath, so the dialog is shown
        /// and 1 is returned; if the key exists, 0 lets the delete go on.
        /// </summary>
        int Doc_DeleteSelectionPreNotify()
        {

            SelectionMgr swSelMgr = (SelectionMgr)m_modDocPart.SelectionManager;
            // Only the first selected object is checked, so the guard applies when a configuration
            // is first in the selection.
            if ((swSelMgr.GetSelectedObjectType2(1) == (int)swSelectType_e.swSelCONFIGURATIONS))
            {
                string DCFilePath = m_document.GetPathName();
                // A document with no path yet, or no current workspace, is never blocked.
                if (MainWindowWpf.CurrentWS != null && !string.IsNullOrEmpty(DCFilePath))
                {
                    DCFilePath = DCFilePath.ToLower();
                    String FileName = System.IO.Path.GetFileName(DCFilePath);
                    string wsFilePath = MainWindowWpf.getWorkspaceFolder();
                    wsFilePath = wsFilePath.ToLower();
                    // Both strings are lower-cased, so the test is case-insensitive, and Contains
                    // matches the workspace path anywhere in the document path, not only at its
                    // start.
                    if (DCFilePath.Contains(wsFilePath) && MainWindowWpf.CurrentWS != null)
                    {
                        if (MainWindowWpf.CurrentWS.Dictionary_Added_FileName_FilePath.ContainsKey(FileName.ToLower()))
                        {
                            return 0;
                        }
                        else
                        {
                            Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unable_to_Delete), MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unable_to_delete_config), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                            return 1;
                        }
                    }
                }
            }
            return 0;
        }

        public int OnDestroy()
        {

            // Unsubscribes everything, including the DestroyNotify handler now running, and
            // removes this handler from the add-in.
            DetachEventHandlers();

            return 0;
        }
    }

    public class AssemblyEventHandler : DocumentEventHandler
    {
        AssemblyDoc m_AssemblyDoc;
        ModelDoc2 m_modDocAssembly;
        public AssemblyEventHandler(ModelDoc2 modDoc, SwAddin addin)
            : base(modDoc, addin)
        {
            // Throws InvalidCastException for documents that are not assemblies.
            m_AssemblyDoc = (AssemblyDoc)m_document;
            m_modDocAssembly = modDoc;
        }

        public override bool AttachEventHandlers()
        {
            // Same subscription pattern as the part handler, plus AddItemNotify; pair each call
            // with one DetachEventHandlers.
            m_AssemblyDoc.FileSavePostNotify += M_AssemblyDoc_FileSavePostNotify;
            m_AssemblyDoc.DeleteSelectionPreNotify += Doc_DeleteSelectionPreNotify;
            m_AssemblyDoc.DestroyNotify += OnDestroy;
            m_AssemblyDoc.AddItemNotify += M_AssemblyDoc_AddItemNotify;
            ConnectModelViews();
            return true;
        }

        public override bool DetachEventHandlers()
        {
            m_AssemblyDoc.FileSavePostNotify -= M_AssemblyDoc_FileSavePostNotify;
            m_AssemblyDoc.DeleteSelectionPreNotify -= Doc_DeleteSelectionPreNotify;
            m_AssemblyDoc.DestroyNotify -= OnDestroy;
            m_AssemblyDoc.AddItemNotify -= M_AssemblyDoc_AddItemNotify;
            DisconnectModelViews();
            m_userAddin.DetachModelEventHandler(m_document);
            return true;
        }


        int M_AssemblyDoc_FileSavePostNotify(int saveType, string FileName)
        {

            MainWindowWpf.lblTempUiUpdater.IsEnabled = !MainWindowWpf.lblTempUiUpdater.IsEnabled;

            return 0;

        }

        int M_AssemblyDoc_AddItemNotify(int EntityType, String itemName)
        {
            m_AssemblyDoc.GetComponentByName(itemName);

            return 0;

        }
        /// <summary>
        /// Same configuration-delete rule as the part handler, with the path taken from the
        /// assembly's ModelDoc2.
        /// </summary>
        int Doc_DeleteSelectionPreNotify()
        {
             
            SelectionMgr swSelMgr = (SelectionMgr)m_modDocAssembly.SelectionManager;
            if ((swSelMgr.GetSelectedObjectType2(1) == (int)swSelectType_e.swSelCONFIGURATIONS))
            {
                string DCFilePath = m_modDocAssembly.GetPathName();
                if (MainWindowWpf.CurrentWS != null && !string.IsNullOrEmpty(DCFilePath))
                {
                    DCFilePath = DCFilePath.ToLower();
                    String FileName = System.IO.Path.GetFileName(DCFilePath);
                    string wsFilePath = MainWindowWpf.getWorkspaceFolder();
                    wsFilePath = wsFilePath.ToLower();
                    if (DCFilePath.Contains(wsFilePath))
                    {
                        if (MainWindowWpf.CurrentWS.Dictionary_Added_FileName_FilePath.ContainsKey(FileName.ToLower()))
                        {
                            return 0;
                        }
                        else
                        {
                            Notifier.ShowDialog(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unable_to_Delete), MainWindowWpf.ResString.GetResourceString(ResourceStrings.Unable_to_delete_config), Notifier.Type.ERROR, "SOLIDWORKS", BackDialogStyle.None);
                            return 1;
                        }
                    }
                }
            }
            return 0;
        }

        public int OnDestroy()
        {
            DetachEventHandlers();
            return 0;
        }
    }
    /// <summary>
    /// Listens to one model view and keeps a reference to its owning DocumentEventHandler so that
    /// detaching also removes the view from the owner's table.
    /// </summary>
    public class DocView
    {
        ISldWorks m_SwApp;
        SwAddin m_userAddin;
        ModelView m_modelView;
        DocumentEventHandler m_DocEventHandler;

        public DocView(SwAddin addin, IModelView mv, DocumentEventHandler doc)
        {
            m_userAddin = addin;
            m_modelView = (ModelView)mv;
            m_SwApp = m_userAddin.SwApp;
            m_DocEventHandler = doc;
        }

        public bool AttachEventHandlers()
        {
            m_modelView.DestroyNotify2 += OnDestroy;
            m_modelView.RepaintNotify += OnRepaint;
            return true;
        }

        public bool DetachEventHandlers()
        {
            m_modelView.DestroyNotify2 -= OnDestroy;
            m_modelView.RepaintNotify -= OnRepaint;
            // Called after the view events are released, so the owner drops a view that no longer
            // notifies this object.
            m_DocEventHandler.DetachModelViewEventHandler(m_modelView);
            return true;
        }


        public int OnDestroy(int destroyType)
        {
            if (destroyType != 0)
            {
                return (0);
            }
            return 0;
        }

        /// <summary>
        /// Writes a debug trace naming the repaint kind and returns 0 for every repaint type.
        /// </summary>
        public int OnRepaint(int repaintType)
        {

            switch (repaintType)
            {
                case (int)swRepaintNotifications_e.swRepaintNotify:
                    Debug.Print("DocView.OnRepaint - EndPaint or EraseBackground");
                    break;
                case (int)swRepaintNotifications_e.swRepaintRequestNotify:
                    Debug.Print("DocView.OnRepaint - InvalidateRect");
                    break;
                default:
                    Debug.Print("DocView.OnRepaint - Error");
                    break;
            }
            return 0;
        }
    }
}
