// Stands in for the CAD host (SolidWorks.Interop.sldworks), a whole CAD program that is not
// rebuilt. It keeps in memory the documents that it opens from their files and the components
// added to assemblies, raises the events that the add-in subscribes to, and shows the add-in's
// task pane in a plain WinForms window, whose menu opens, saves and closes documents and deletes a
// configuration. It has no geometry, no rebuild and no graphics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SolidWorks.Interop.swconst;
using SWDSInternalLib;

namespace SolidWorks.Interop.sldworks
{
    public interface ISldWorks
    {
        bool Visible { get; set; }

        ModelDoc2 GetOpenDocumentByName(string DocumentName);

        object ActivateDoc(string Name);

        void CloseDoc(string Name);

        string RevisionNumber();

        bool ReplaceReferencedDocument(string ReferencingDocument, string ReferencedDocument, string NewReference);

        int GetDocumentCount();

        object GetDocuments();

        object OpenDoc6(string FileName, int Type, int Options, string Configuration, ref int Errors, ref int Warnings);

        object GetDocumentDependencies2(string Document, bool Traverseflag, bool Searchflag, bool AddReadOnlyInfo);

        object ActivateDoc3(string Name, bool UseUserPreferences, int Option, ref int Errors);

        bool SetAddinCallbackInfo(int ModuleHandle, object AddinCallbacks, int Cookie);

        TaskpaneView CreateTaskpaneView2(string Bitmap, string ToolTip);

        object GetFirstDocument();
    }

    public interface ICommandManager
    {
    }

    /// <summary>
    /// The host application. Documents are found by their path, compared without regard to case.
    /// </summary>
    public class SldWorks : ISldWorks, SldWorksDSInternal
    {
        private const string Title = "CAD host stand-in";
        private readonly List<ModelDoc2> m_documents = new List<ModelDoc2>();
        private readonly Dictionary<string, List<string>> m_references = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<int, CustomDragCallbackHandler> m_dragHandlers = new Dictionary<int, CustomDragCallbackHandler>();
        private ModelDoc2 m_activeDoc;

        public SldWorks()
        {
            MainWindow = new Form { Text = Title, Width = 1000, Height = 700, AllowDrop = true };
            MainWindow.DragEnter += MainWindow_DragEnter;
            MainWindow.DragDrop += MainWindow_DragDrop;
            MainWindow.Menu = new MainMenu(new[]
            {
                new MenuItem("&File", new[]
                {
                    new MenuItem("&Open...", MenuOpen_Click),
                    new MenuItem("&Save", MenuSave_Click),
                    new MenuItem("&Close", MenuClose_Click)
                }),
                new MenuItem("&Edit", new[]
                {
                    new MenuItem("&Delete configuration", MenuDeleteConfiguration_Click)
                })
            });
        }

        public event Func<string, int> FileOpenPostNotify;

        public event Func<object, int, string, int> FileNewNotify2;

        public event Func<int> ActiveDocChangeNotify;

        public event Func<string, string, int> DocumentLoadNotify2;

        public event Func<int> ActiveModelDocChangeNotify;

        /// <summary>
        /// The host's window, where task panes are shown and files can be dropped.
        /// </summary>
        public Form MainWindow { get; }

        public bool Visible { get; set; }

        /// <summary>
        /// The host's revision, major.minor.service.
        /// </summary>
        public string RevisionNumber()
        {
            return "32.0.0";
        }

        public ModelDoc2 GetOpenDocumentByName(string DocumentName)
        {
            return m_documents.FirstOrDefault(doc => string.Equals(doc.GetPathName(), DocumentName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Opens an existing file as a document of the given swDocumentTypes_e type and makes it
        /// active; a document that is open already is only activated. A missing file gives
        /// Errors = 2 (file not found) and null; a read-only file opens with the ReadOnly warning.
        /// </summary>
        public object OpenDoc6(string FileName, int Type, int Options, string Configuration, ref int Errors, ref int Warnings)
        {
            Errors = 0;
            Warnings = 0;
            if (!File.Exists(FileName))
            {
                Errors = 2;
                return null;
            }
            if ((File.GetAttributes(FileName) & FileAttributes.ReadOnly) != 0)
            {
                Warnings = (int)swFileLoadWarning_e.swFileLoadWarning_ReadOnly;
            }
            ModelDoc2 doc = GetOpenDocumentByName(FileName);
            if (doc == null)
            {
                if (Type == (int)swDocumentTypes_e.swDocPART)
                {
                    doc = new PartDoc(this, FileName);
                }
                else if (Type == (int)swDocumentTypes_e.swDocASSEMBLY)
                {
                    doc = new AssemblyDoc(this, FileName);
                }
                else
                {
                    doc = new ModelDoc2(this, FileName, Type);
                }
                m_documents.Add(doc);
                DocumentLoadNotify2?.Invoke(Path.GetFileName(FileName), FileName);
                FileOpenPostNotify?.Invoke(FileName);
            }
            Activate(doc);
            return doc;
        }

        public object ActivateDoc(string Name)
        {
            ModelDoc2 doc = GetOpenDocumentByName(Name);
            if (doc != null)
            {
                Activate(doc);
            }
            return doc;
        }

        /// <summary>
        /// Activates an open document; null when it is not open.
        /// </summary>
        public object ActivateDoc3(string Name, bool UseUserPreferences, int Option, ref int Errors)
        {
            return ActivateDoc(Name);
        }

        /// <summary>
        /// Closes the document: its views and then the document itself are told that they are
        /// destroyed, and the host forgets it.
        /// </summary>
        public void CloseDoc(string Name)
        {
            ModelDoc2 doc = GetOpenDocumentByName(Name);
            if (doc == null)
            {
                return;
            }
            m_documents.Remove(doc);
            if (m_activeDoc == doc)
            {
                m_activeDoc = null;
                MainWindow.Text = Title;
            }
            doc.Destroy();
        }

        public int GetDocumentCount()
        {
            return m_documents.Count;
        }

        public object GetDocuments()
        {
            return m_documents.ToArray<object>();
        }

        public object GetFirstDocument()
        {
            return m_documents.FirstOrDefault();
        }

        /// <summary>
        /// The paths that the document references, and theirs in turn when Traverseflag is set.
        /// </summary>
        public object GetDocumentDependencies2(string Document, bool Traverseflag, bool Searchflag, bool AddReadOnlyInfo)
        {
            var found = new List<object>();
            AddDependencies(Document, Traverseflag, found);
            return found.ToArray();
        }

        /// <summary>
        /// Points the referencing document at NewReference where it referenced
        /// ReferencedDocument; false when it holds no such reference.
        /// </summary>
        public bool ReplaceReferencedDocument(string ReferencingDocument, string ReferencedDocument, string NewReference)
        {
            List<string> references;
            if (!m_references.TryGetValue(ReferencingDocument, out references))
            {
                return false;
            }
            int index = references.FindIndex(path => string.Equals(path, ReferencedDocument, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                return false;
            }
            references[index] = NewReference;
            return true;
        }

        public bool SetAddinCallbackInfo(int ModuleHandle, object AddinCallbacks, int Cookie)
        {
            return true;
        }

        public TaskpaneView CreateTaskpaneView2(string Bitmap, string ToolTip)
        {
            return new TaskpaneView(MainWindow);
        }

        public Token GetToken(string name, string[] interfaces)
        {
            return new Token();
        }

        public void RegisterCustomDragCallback(Token token, int cookie, CustomDragCallbackHandler handler)
        {
            m_dragHandlers[cookie] = handler;
        }

        public void UnregisterCustomDragCallback(Token token, int cookie, CustomDragCallbackHandler handler)
        {
            m_dragHandlers.Remove(cookie);
        }

        internal ModelDoc2 NextDocument(ModelDoc2 doc)
        {
            int next = m_documents.IndexOf(doc) + 1;
            return next > 0 && next < m_documents.Count ? m_documents[next] : null;
        }

        internal void AddReference(string document, string reference)
        {
            List<string> references;
            if (!m_references.TryGetValue(document, out references))
            {
                references = new List<string>();
                m_references[document] = references;
            }
            references.Add(reference);
        }

        internal void CopyReferences(string document, string copy)
        {
            List<string> references;
            if (m_references.TryGetValue(document, out references))
            {
                m_references[copy] = new List<string>(references);
            }
        }

        private void AddDependencies(string document, bool traverse, List<object> found)
        {
            List<string> references;
            if (!m_references.TryGetValue(document, out references))
            {
                return;
            }
            foreach (string reference in references.Where(path => !found.Contains(path)))
            {
                found.Add(reference);
                if (traverse)
                {
                    AddDependencies(reference, true, found);
                }
            }
        }

        private void Activate(ModelDoc2 doc)
        {
            if (m_activeDoc != doc)
            {
                m_activeDoc = doc;
                MainWindow.Text = Title + " - " + doc.GetPathName();
                ActiveDocChangeNotify?.Invoke();
                ActiveModelDocChangeNotify?.Invoke();
            }
            doc.Repaint();
        }

        /// <summary>
        /// File > Open: opens a part, an assembly or a drawing, its type told by its extension.
        /// </summary>
        private void MenuOpen_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Parts, assemblies and drawings|*.sldprt;*.sldasm;*.slddrw" })
            {
                if (dialog.ShowDialog(MainWindow) != DialogResult.OK)
                {
                    return;
                }
                string extension = Path.GetExtension(dialog.FileName).ToLowerInvariant();
                swDocumentTypes_e type = extension == ".sldasm" ? swDocumentTypes_e.swDocASSEMBLY
                    : extension == ".slddrw" ? swDocumentTypes_e.swDocDRAWING : swDocumentTypes_e.swDocPART;
                int errors = 0;
                int warnings = 0;
                OpenDoc6(dialog.FileName, (int)type, (int)swOpenDocOptions_e.swOpenDocOptions_Silent, "", ref errors, ref warnings);
            }
        }

        /// <summary>
        /// File > Save: saves the active document onto its own path.
        /// </summary>
        private void MenuSave_Click(object sender, EventArgs e)
        {
            m_activeDoc?.SaveAs3(m_activeDoc.GetPathName(), 0, 0);
        }

        /// <summary>
        /// File > Close: closes the active document.
        /// </summary>
        private void MenuClose_Click(object sender, EventArgs e)
        {
            if (m_activeDoc != null)
            {
                CloseDoc(m_activeDoc.GetPathName());
            }
        }

        /// <summary>
        /// Edit > Delete configuration: selects a configuration of the active document and deletes
        /// the selection.
        /// </summary>
        private void MenuDeleteConfiguration_Click(object sender, EventArgs e)
        {
            if (m_activeDoc != null)
            {
                ((SelectionMgr)m_activeDoc.SelectionManager).Select((int)swSelectType_e.swSelCONFIGURATIONS);
                m_activeDoc.DeleteSelection();
            }
        }

        /// <summary>
        /// Asks each registered drag handler whether it takes what is dragged over the window.
        /// </summary>
        private void MainWindow_DragEnter(object sender, DragEventArgs e)
        {
            foreach (var pair in m_dragHandlers)
            {
                int cookie = pair.Key;
                int effect = 0;
                (pair.Value as ICustomDragCallbackHandler)?.DragEnterNotify(this, 0, ToDataObject(e.Data), e.KeyState, e.X, e.Y, ref cookie, ref effect);
                if (effect == 1)
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
        }

        private void MainWindow_DragDrop(object sender, DragEventArgs e)
        {
            foreach (var pair in m_dragHandlers.ToList())
            {
                (pair.Value as ICustomDragCallbackHandler)?.DragDropNotify(this, 0, ToDataObject(e.Data), pair.Key, (int)e.Effect, e.X, e.Y);
            }
        }

        /// <summary>
        /// Hands the dragged text on as the host does, in a WPF data object.
        /// </summary>
        private static object ToDataObject(IDataObject data)
        {
            return new System.Windows.DataObject(System.Windows.DataFormats.Text, Convert.ToString(data.GetData(DataFormats.Text)));
        }
    }

    /// <summary>
    /// A task pane of the host's window.
    /// </summary>
    public class TaskpaneView
    {
        private readonly Form m_window;
        private Control m_control;

        internal TaskpaneView(Form window)
        {
            m_window = window;
        }

        /// <summary>
        /// Creates the control whose class carries [ProgId(ProgId)] among the loaded assemblies and
        /// shows it docked at the left of the host's window; null when no class carries it.
        /// </summary>
        public object AddControl(string ProgId, string LicenseKey)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes())
                .FirstOrDefault(candidate => candidate.GetCustomAttribute<ProgIdAttribute>()?.Value == ProgId);
            if (type == null)
            {
                return null;
            }
            m_control = (Control)Activator.CreateInstance(type);
            m_control.Dock = DockStyle.Left;
            m_window.Controls.Add(m_control);
            return m_control;
        }

        public bool DeleteView()
        {
            if (m_control == null)
            {
                return false;
            }
            m_window.Controls.Remove(m_control);
            m_control.Dispose();
            m_control = null;
            return true;
        }
    }

    /// <summary>
    /// An open document; parts and assemblies are the classes below, drawings are this class.
    /// </summary>
    public class ModelDoc2
    {
        protected readonly SldWorks m_app;
        protected bool m_saveFlag;
        private readonly int m_type;
        private readonly ModelView m_view = new ModelView();
        private readonly SelectionMgr m_selectionMgr = new SelectionMgr();
        private string m_path;

        internal ModelDoc2(SldWorks app, string path, int type)
        {
            m_app = app;
            m_path = path;
            m_type = type;
        }

        public event Func<int, string, int> FileSavePostNotify;

        public event Func<int> DeleteSelectionPreNotify;

        public event Func<int> DestroyNotify;

        public bool Visible { get; set; } = true;

        public object SelectionManager
        {
            get { return m_selectionMgr; }
        }

        public string GetPathName()
        {
            return m_path;
        }

        /// <summary>
        /// True when the document has changes that are not saved.
        /// </summary>
        public bool GetSaveFlag()
        {
            return m_saveFlag;
        }

        /// <summary>
        /// The document's swDocumentTypes_e type.
        /// </summary>
        public new int GetType()
        {
            return m_type;
        }

        public object GetNext()
        {
            return m_app.NextDocument(this);
        }

        /// <summary>
        /// A document has one view in the stand-in.
        /// </summary>
        public object GetFirstModelView()
        {
            return m_view;
        }

        /// <summary>
        /// Writes the document to NewName, which it then carries with its references; 0 when saved.
        /// </summary>
        public int SaveAs3(string NewName, int Version, int Options)
        {
            if (!string.Equals(Path.GetFullPath(NewName), Path.GetFullPath(m_path), StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(m_path, NewName, true);
                m_app.CopyReferences(m_path, NewName);
            }
            m_path = NewName;
            m_saveFlag = false;
            FileSavePostNotify?.Invoke(0, NewName);
            return 0;
        }

        /// <summary>
        /// Deletes what is selected unless a DeleteSelectionPreNotify handler returns 1, which
        /// cancels it; true when deleted.
        /// </summary>
        public bool DeleteSelection()
        {
            if (DeleteSelectionPreNotify != null && DeleteSelectionPreNotify.GetInvocationList().Cast<Func<int>>().Any(handler => handler() == 1))
            {
                return false;
            }
            m_selectionMgr.Select(0);
            m_saveFlag = true;
            return true;
        }

        internal void Repaint()
        {
            m_view.Repaint();
        }

        internal void Destroy()
        {
            m_view.Destroy();
            DestroyNotify?.Invoke();
        }
    }

    public class PartDoc : ModelDoc2
    {
        internal PartDoc(SldWorks app, string path)
            : base(app, path, (int)swDocumentTypes_e.swDocPART)
        {
        }
    }

    public class AssemblyDoc : ModelDoc2
    {
        private readonly List<Component2> m_components = new List<Component2>();

        internal AssemblyDoc(SldWorks app, string path)
            : base(app, path, (int)swDocumentTypes_e.swDocASSEMBLY)
        {
        }

        public event Func<int, string, int> AddItemNotify;

        /// <summary>
        /// Adds an existing file as a component named after it, e.g. "bracket-1"; null when the
        /// file is missing.
        /// </summary>
        public Component2 AddComponent5(string CompName, int ConfigOption, string NewConfigName, bool UseConfigForPartReferences, string ExistingConfigName, double X, double Y, double Z)
        {
            if (!File.Exists(CompName))
            {
                return null;
            }
            var component = new Component2(Path.GetFileNameWithoutExtension(CompName) + "-" + (m_components.Count + 1));
            m_components.Add(component);
            m_app.AddReference(GetPathName(), CompName);
            m_saveFlag = true;
            AddItemNotify?.Invoke(0, component.Name);
            return component;
        }

        public Component2 GetComponentByName(string CompName)
        {
            return m_components.FirstOrDefault(component => component.Name == CompName);
        }
    }

    public class Component2
    {
        internal Component2(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    public interface IModelView
    {
        object GetNext();
    }

    public class ModelView : IModelView
    {
        public event Func<int, int> DestroyNotify2;

        public event Func<int, int> RepaintNotify;

        /// <summary>
        /// A document has one view in the stand-in, so there is no next one.
        /// </summary>
        public object GetNext()
        {
            return null;
        }

        internal void Repaint()
        {
            RepaintNotify?.Invoke((int)swRepaintNotifications_e.swRepaintNotify);
        }

        internal void Destroy()
        {
            DestroyNotify2?.Invoke(0);
        }
    }

    public class SelectionMgr
    {
        private int m_selectedType;

        /// <summary>
        /// Selects an object of the given swSelectType_e type; 0 clears the selection.
        /// </summary>
        public void Select(int type)
        {
            m_selectedType = type;
        }

        /// <summary>
        /// The type of the selected object at the 1-based index; 0 when nothing is selected there.
        /// </summary>
        public int GetSelectedObjectType2(int Index)
        {
            return Index == 1 ? m_selectedType : 0;
        }
    }
}
