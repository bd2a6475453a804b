/*
 * Hosts a SOLIDWORKS add-in that SOLIDWORKS loads through COM, and gives the rest of the program
 * static helpers for open, active, dirty and saved documents and for assembly contents and
 * previews. Registration writes its registry keys, and ConnectToSW stores the application object
 * in a static field, adds the task pane, subscribes to events and registers drag-and-drop. The
 * static helpers all read that same field, so they work only between ConnectToSW and
 * DisconnectFromSW. Each open part or assembly gets an event handler kept in openDocs.
 * Disconnecting removes those handlers and releases the COM objects.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Drawing;
using System.Reflection;

using Microsoft.Win32;
using System.Windows;
using SolidWorks.Interop.sldworks;
using SolidWorksTools;
using SolidWorks.Interop.swconst;
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using Xceed.Zip;
using SWDSInternalLib;
using System.Text;
using System.IO;
using System.Collections.Generic;
using SolidWorks.Interop.swpublished;
using SolidWorks.Interop.swdocumentmgr;

namespace sld3DExpExchangeAddin
{
    [Guid("FB5AC345-200B-44D2-9FFA-69B7D44FC36F")]
    [ComVisible(true)]
    [SwAddin(
        Description = "Work with a package of content from a 3DEXPERIENCE source, such as SOLIDWORKS Connected or the Design with SOLIDWORKS app.",
        Title = "3DEXPERIENCE Exchange",
        LoadAtStartup = false
        )]

    public partial class SwAddin : ISwAddin
    {
        public const string SWtaskpaneProgID = "3DExperience_Xcad";
        // be unique from the other addins.
        public const string taskpaneProgID3DExperienceExchange = "3DExperience_Exchange";
        public static bool FEEDBACK_LOG = true;

        #region Local Variables 

        /// <summary>
        /// The same application object as iSwApp, cast to the internal interface; it is used only
        /// to get the token that registers and unregisters the drag-and-drop callback.
        /// </summary>
        SWDSInternalLib.SldWorksDSInternal _swDSInternal = default(SWDSInternalLib.SldWorksDSInternal);
        /// <summary>
        /// Static so the static file and assembly helpers can reach the running application; it is
        /// set in ConnectToSW and set back to null in DisconnectFromSW, so a helper called outside
        /// that window fails with a NullReferenceException.
        /// </summary>
        static ISldWorks iSwApp = null;
        /// <summary>
        /// The cookie SOLIDWORKS passes to ConnectToSW; it is handed back when callback info and
        /// the drag callback are registered and unregistered.
        /// </summary>
        public static int addinID = 0;
        ICommandManager iCmdMgr = null;
        /// <summary>
        /// Maps each tracked ModelDoc2 to its DocumentEventHandler; the document object is the key,
        /// so a document is tracked at most once.
        /// </summary>
        Hashtable openDocs = new Hashtable();

        // icon selection
        static string m_BmpIcon = "";

        // custome tooltip of task panel
        string m_toolTip;
        /// <summary>
        /// Passed as the licence key argument when the task pane control is added.
        /// </summary>
        string m_ctrlLicKey;

        // task panel addin Control
        public TaskpaneView m_swTaskPaneView = null;

        //Dragdrop support
        private CustomDragCallbackHandler m_Drag = new Sld3DExpExchangeDragDropHandler();

        /// <summary>
        /// The application object again, held as the SldWorks class type so its events can be
        /// subscribed.
        /// </summary>
        SldWorks SwEventPtr = null;

        #endregion

        #region Framework Version

        /// <summary>
        /// Maps the .NET Framework "Release" registry value to a version label by testing
        /// thresholds from highest to lowest, so the first one met wins. For example 461808 gives
        /// "4.7.2", and 394000 is below 394254 but at least 393295, so it gives "4.6".
        /// </summary>
        private static string CheckFor45PlusVersion(int releaseKey)
        {
            if (releaseKey >= 528040)
                return "4.8 or later";
            if (releaseKey >= 461808)
                return "4.7.2";
            if (releaseKey >= 461308)
                return "4.7.1";
            if (releaseKey >= 460798)
                return "4.7";
            if (releaseKey >= 394802)
                return "4.6.2";
            if (releaseKey >= 394254)
                return "4.6.1";
            if (releaseKey >= 393295)
                return "4.6";
            if (releaseKey >= 379893)
                return "4.5.2";
            if (releaseKey >= 378675)
                return "4.5.1";
            if (releaseKey >= 378389)
                return "4.5";
            return "No 4.5 or later version detected";
        }

        private static bool Get45or451FromRegistry()
        {
            // Reads the 32-bit registry view of HKLM; the using block disposes the key, and
            // OpenSubKey returns null when the key is absent.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                // A missing key and a missing Release value are treated alike and report no 4.5+
                // install; the value is cast to int because Release is stored as a DWORD.
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    Console.WriteLine(".NET Framework Version: " + CheckFor45PlusVersion((int)ndpKey.GetValue("Release")));
                    return true;
                }
                Console.WriteLine(".NET Framework Version 4.5 or later is not detected.");
                return false;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the static application object, so every instance of this class returns the same
        /// reference.
        /// </summary>
        public ISldWorks SwApp
        {
            get { return iSwApp; }
        }

        public ICommandManager CmdMgr
        {
            get { return iCmdMgr; }
        }

        public Hashtable OpenDocs
        {
            get { return openDocs; }
        }

        #endregion

        #region file commands

        /// <summary>
        /// Each constant is compared with the error code OpenDoc6 writes out in openFileInSW, and
        /// each match there selects one message box.
        /// </summary>
        public enum swFileLoadError
        {
            /// <summary>
            /// SOLIDWORKS read the file but discovered another error. For example, the file has become corrupted.
            /// </summary>
            swFileCriticalDataRepairError = 4194304,

            swFileNotFoundError = 2,
            swFileRequiresRepairError = 2097152,
            swFileWithSameTitleAlreadyOpen = 65536,
            swGenericError = 1,

            /// <summary>
            /// The document is a newer version than that currently used by SOLIDWORKS. 
            /// This is not a fatal error, because SOLIDWORKS opens documents from future versions with limited functionality.
            /// </summary>
            swFutureVersion = 8192,
            swAddinInteruptError = 1048576,
            swApplicationBusy = 8388608
        }

        /// <summary>
        /// Returns true only when the file exists on disk, is open in SOLIDWORKS and has unsaved
        /// changes; a missing file also shows a message box, and a file that exists but is not open
        /// simply returns false.
        /// </summary>
        public static bool isFileDirtyInSW(string strFilePath)
        {
            bool bRetval = false;
            if (!File.Exists(strFilePath))
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.Invalid_file_path));
                return bRetval;
            }
            // Makes the SOLIDWORKS window visible before the document lookup; the later helpers do
            // the same.
            iSwApp.Visible = true;
            ModelDoc2 modelDoc = iSwApp.GetOpenDocumentByName(strFilePath);
            if (modelDoc != null)
            {
                // GetSaveFlag reports whether the document has changed since it was last saved,
                // which is what "dirty" means here.
                bRetval = modelDoc.GetSaveFlag();
            }
            else
            {
                bRetval = false;
            }
            return bRetval;

        }

        /// <summary>
        /// Brings an already open document to the front; it does not open a closed file and returns
        /// false for one.
        /// </summary>
        public static bool activateFileInSW(string strFilePath)
        {
            bool bRetval = false;
            if (!File.Exists(strFilePath))
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.Invalid_file_path));
                return bRetval;
            }
            iSwApp.Visible = true;
            if (iSwApp.GetOpenDocumentByName(strFilePath) != null)
            {
                iSwApp.ActivateDoc(strFilePath);
                bRetval = true;
            }
            else
            {
                bRetval = false;
            }
            return bRetval;
        }

        /// <summary>
        /// Closes the document only when SOLIDWORKS reports it open, so a file that exists but is
        /// not loaded returns false without any call to CloseDoc.
        /// </summary>
        public static bool closeFileInSW(string strFilePath)
        {
            bool bRetval = false;
            if (!File.Exists(strFilePath))
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.Invalid_file_path));
                return bRetval;
            }
            iSwApp.Visible = true;
            if (iSwApp.GetOpenDocumentByName(strFilePath) != null)
            {
                iSwApp.CloseDoc(strFilePath);
                bRetval = true;
            }
            else
            {
                bRetval = false;
            }
            return bRetval;

        }

        /// <summary>
        /// Looks the document up by path, so the result depends on how SOLIDWORKS matches the given
        /// name; isFileOpenInSWEnum does a case-insensitive path scan instead.
        /// </summary>
        public static bool isFileOpenInSW(string strFilePath)
        {
            bool bRetval = false;
            if (!File.Exists(strFilePath))
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.Invalid_file_path));
                return bRetval;
            }
            iSwApp.Visible = true;
            ModelDoc2 modelDoc = iSwApp.GetOpenDocumentByName(strFilePath);
            if (modelDoc != null)
            {
                bRetval = true;
            }
            else
            {
                bRetval = false;
            }
            return bRetval;
        }


        /// <summary>
        /// Takes the part of the revision string before the first dot and returns true when it is
        /// 27 or lower; for example "26.1.0" gives 26 and true, and "28.0.0" gives false.
        /// </summary>
        public static bool checkRevisionNumber()
        {
            bool bRetval = false;
            string sRevision = "";

            sRevision = iSwApp.RevisionNumber();
            if (!string.IsNullOrEmpty(sRevision))
            {
                string[] strRes = sRevision.Split('.');
                if (strRes.Length > 0)
                {
                    string strVersion = strRes[0];
                    if (!string.IsNullOrEmpty(strVersion))
                    {
                        // Convert.ToInt32 throws FormatException if the leading part is not
                        // numeric; nothing here catches it, so the caller receives the exception.
                        int nRevisionNumber = Convert.ToInt32(strVersion);
                        if (nRevisionNumber <= 27)
                        {
                            bRetval = true;
                        }
                        else
                        {
                            bRetval = false;
                        }
                    }
                    else
                    {
                        bRetval = false;
                    }
                }
                else
                {
                    bRetval = false;
                }
            }
            else
            {
                bRetval = false;
            }

            return bRetval;
        }
        /// <summary>
        /// Saves an open document under a new path; a source file that is not open in SOLIDWORKS
        /// returns false without saving.
        /// </summary>
        public static bool FileSaveAs(string filePathSrc, string newFilePath)
        {
            bool bRetval = false;
            if (!File.Exists(filePathSrc))
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.Invalid_file_path));
                return bRetval;
            }
            ModelDoc2 modelDoc = null;
            modelDoc = (ModelDoc2)iSwApp.GetOpenDocumentByName(filePathSrc);
            if (modelDoc != null)
            {
                // SaveAs3 returns 0 on success; 0 is passed as the version argument, and the
                // SaveReferenced option also saves the documents this one references.
                if (modelDoc.SaveAs3(newFilePath, 0, (int)swSaveAsOptions_e.swSaveAsOptions_SaveReferenced) == 0)
                {
                    bRetval = true;
                }
            }
            else
            {
                bRetval = false;
            }

            return bRetval;
        }


        /// <summary>
        /// Checks that the new file and the referencing document exist, but not the old path, so
        /// oldFilePath may name a file no longer on disk; the bool comes straight from SOLIDWORKS.
        /// </summary>
        public static bool SWReplaceReferencedDocument(
                       string referencingDoc,
                       string oldFilePath,
                       string newFilePath)
        {
            bool bRetval = false;
            if (!File.Exists(newFilePath) || !File.Exists(referencingDoc))
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.Invalid_file_path));
                return bRetval;
            }
            bRetval = iSwApp.ReplaceReferencedDocument(referencingDoc, oldFilePath, newFilePath);
            return bRetval;
        }


        /// <summary>
        /// 
        /// Solidworks cannot open two instance of document but differnt configuration of doucument can be opned
        /// this function makes sure if the target file is already opened in SOLIDWORKS. 
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <returns></returns>
        public static bool isFileOpenInSWEnum(string strFilePath)
        {
            bool bRetval = false;
            if (!File.Exists(strFilePath))
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.Invalid_file_path));
                return bRetval;
            }
            // Scans every open document and compares full paths case-insensitively; a match sets
            // the result and later documents cannot clear it, so duplicates are harmless.
            if (iSwApp.GetDocumentCount() >= 1)
            {
                object[] docArray = (object[])iSwApp.GetDocuments();
                if (docArray.Length >= 1)
                {
                    foreach (object doc in docArray)
                    {
                        if (string.Compare((doc as ModelDoc2).GetPathName(), strFilePath, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            bRetval = true;
                        }
                    }
                }
            }
            return bRetval;
        }


        /// <summary>
        /// Opens a file silently with the document type chosen from its extension, activating it
        /// first if it is already open, and reports load failures through message boxes.
        /// </summary>
        public static bool openFileInSW(string strFilePath)
        {
            bool bRetval = false;
            if (!File.Exists(strFilePath))
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.Invalid_file_path));
                return bRetval;
            }
            iSwApp.Visible = true;
            ModelDoc2 swDoc = null;
            int res = 0, loadErrors = 0;
            // we can make sure the file is open in SW or not.
            if (isFileOpenInSW(strFilePath))
            {
                activateFileInSW(strFilePath);
            }
            bool bOpenDoc = false;
            // The extension is lower-cased before comparison, so ".SLDASM" and ".sldasm" both
            // choose the assembly type.
            if (Path.GetExtension(strFilePath).ToLower() == ".sldasm")
            {
                bOpenDoc = true;
                // In OpenDoc6 the first ref argument receives the error code and the second
                // receives warnings; only the error code is examined below.
                swDoc = (ModelDoc2)iSwApp.OpenDoc6(strFilePath,
                                                    (int)swDocumentTypes_e.swDocASSEMBLY,
                                                    (int)swOpenDocOptions_e.swOpenDocOptions_Silent,
                                                    "",
                                                    ref res,
                                                    ref loadErrors);
            }
            else if (Path.GetExtension(strFilePath).ToLower() == ".sldprt")
            {
                bOpenDoc = true;
                swDoc = (ModelDoc2)iSwApp.OpenDoc6(strFilePath,
                                                    (int)swDocumentTypes_e.swDocPART,
                                                    (int)swOpenDocOptions_e.swOpenDocOptions_Silent,
                                                    "",
                                                    ref res,
                                                    ref loadErrors);
            }
            else if (Path.GetExtension(strFilePath).ToLower() == ".slddrw")
            {
                bOpenDoc = true;
                swDoc = (ModelDoc2)iSwApp.OpenDoc6(strFilePath,
                                                   (int)(swDocumentTypes_e.swDocDRAWING),
                                                   (int)swOpenDocOptions_e.swOpenDocOptions_Silent,
                                                   "",
                                                   ref res,
                                                   ref loadErrors);
            }
            // Only a failed open is examined. Each case matches one exact code, so a result that
            // matches none of them shows no message and still returns false.
            if ((bOpenDoc == true) && (swDoc == null))
            {
                switch (res)
                {
                    case (int)swFileLoadError.swFutureVersion:
                        {
                            System.Windows.Forms.MessageBox.Show("The document was saved in a future version of SOLIDWORKS", "SOLIDWORKS");
                            break;
                        }
                    case (int)swFileLoadError.swAddinInteruptError:
                        {
                            System.Windows.Forms.MessageBox.Show("The user attempted to open a file, " +
                                          "and then interrupted the open-file routine to open a different file",
                                          "SOLIDWORKS");
                            break;
                        }
                    case (int)swFileLoadError.swApplicationBusy:
                        {
                            System.Windows.Forms.MessageBox.Show("Error SOLIDWORKS application is busy ",
                                          "SOLIDWORKS");
                            break;
                        }
                    case (int)swFileLoadError.swFileCriticalDataRepairError:
                        {
                            System.Windows.Forms.MessageBox.Show("A document has critical data corruption",
                                          "SOLIDWORKS");
                            break;
                        }
                    case (int)swFileLoadError.swFileNotFoundError:
                        {
                            System.Windows.Forms.MessageBox.Show("Unable to locate the file; the file is not loaded " +
                                          "or the referenced file (that is, component) is suppressed",
                                          "SOLIDWORKS");
                            break;
                        }
                    case (int)swFileLoadError.swFileRequiresRepairError:
                        {
                            System.Windows.Forms.MessageBox.Show("A document has non-critical custom property data corruption",
                                          "SOLIDWORKS");
                            break;
                        }
                    case (int)swFileLoadError.swFileWithSameTitleAlreadyOpen:
                        {
                            System.Windows.Forms.MessageBox.Show("A document with the same name is already open",
                                          "SOLIDWORKS");
                            break;
                        }
                    case (int)swFileLoadError.swGenericError:
                        {
                            System.Windows.Forms.MessageBox.Show("Another error was encountered",
                                          "SOLIDWORKS");
                            break;
                        }
                }
            }
            else
            {
                bRetval = true;
            }

            return bRetval;
        }

        #endregion

        #region Assembly Commands

        /// <summary>
        /// Reads an assembly's external references through the Document Manager API, which works on
        /// the file directly rather than through the running SOLIDWORKS session; it returns null
        /// when the manager or document cannot be obtained or an exception is caught.
        /// </summary>
        public static object getComponentInAssembly(string sourceFile)
        {
            var swDocMgrAssemblyObj = new SwDMClassFactory();
            try
            {
                ISwDMApplication swDocMgr = swDocMgrAssemblyObj.GetApplication(SwVersion.SwDocumentManagerLicenseKey());
                SwDMApplication4 swDocMgrExt = (SwDMApplication4)swDocMgrAssemblyObj.GetApplication(SwVersion.SwDocumentManagerLicenseKey());

                if (swDocMgr != null)
                {
                    SwDmDocumentOpenError ret;
                    // The true argument opens the assembly read-only; the open error written to
                    // ret is not examined, and a null document is the only failure test.
                    SwDMDocument18 swAssemblyDocument = (SwDMDocument18)swDocMgr.GetDocument(sourceFile, SwDmDocumentType.swDmDocumentAssembly,
                                                                                true, out ret);

                    if (swAssemblyDocument == null)
                    {
                        return null;
                    }
                    // The reference options take a search option object, the configuration named
                    // "Default" and NeedSuppress set to true before GetExternalFeatureReferences2
                    // fills them in.
                    SwDMExternalReferenceOption2 externalReferenceOption = swDocMgrExt.GetExternalReferenceOptionObject2();
                    SwDMSearchOption searchOption = swDocMgrExt.GetSearchOptionObject();
                    externalReferenceOption.SearchOption = searchOption;
                    externalReferenceOption.Configuration = "Default";
                    externalReferenceOption.NeedSuppress = true;
                    swAssemblyDocument.GetExternalFeatureReferences2(externalReferenceOption);
                    // The document is closed and the manager objects released before the
                    // references are returned; the result is read from the options object, not
                    // from the document.
                    swAssemblyDocument.CloseDoc();
                    Marshal.ReleaseComObject(swDocMgrExt);
                    Marshal.ReleaseComObject(swDocMgr);
                    return (externalReferenceOption.ExternalReferences);
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "SOLIDWORKS");
            }
            return null;
        }

        /// <summary>
        /// Lists the dependencies SOLIDWORKS reports for a file; a null array returns null, while
        /// an exception shows a message and returns whatever was collected until then.
        /// </summary>
        public static List<string> getComponentInAssemblySW(string sourceFile)
        {
            List<string> FilesDependency = new List<string>();
            try
            {
                // The three true flags are passed as the traverse, search and read-only-info
                // arguments of GetDocumentDependencies2.
                object[] arrDependencies = (object[])iSwApp.GetDocumentDependencies2(sourceFile, true, true, true);
                if (arrDependencies == null)
                {
                    return null;
                }
                foreach (var item in arrDependencies)
                {
                    // Only entries that name an existing file are kept, so anything in the array
                    // that is not a path on disk is dropped.
                    if (File.Exists(item.ToString()))
                    {
                        FilesDependency.Add(item.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "SOLIDWORKS");
            }
            return FilesDependency;
        }

        /// <summary>
        /// Adds component into target assebmly file using SOLIDWORKS API
        /// </summary>
        /// <param name="sourceFile">Component file to be inserted</param>
        /// <param name="targetFile">target assembly File to open</param>
        /// <returns>True on success, otherwise false </returns>
        public static bool addComponenInASM(string sourceFile, string targetFile)
        {
            bool bRetval = false;
            // The target must be a .sldasm path, and the assembly must already be open; neither
            // case opens it.
            if (Path.GetExtension(targetFile).ToLower() != ".sldasm")
            {
                return bRetval;
            }
            iSwApp.Visible = true;
            ModelDoc2 modeDoc2 = (ModelDoc2)iSwApp.GetOpenDocumentByName(targetFile);
            if (modeDoc2 == null)
            {
                System.Windows.Forms.MessageBox.Show(Path.GetFileName(targetFile) + " File is not opned in Solidworks");
                return bRetval;
            }
            AssemblyDoc assemblyDoc = null;
            ModelDoc2 swDocChild = null;

            if (modeDoc2 != null)
            {
                assemblyDoc = (AssemblyDoc)modeDoc2;
                if (assemblyDoc == null)
                {
                    return bRetval;
                }
                int res = 0, loadErrors = 0;
                // The component is opened silently as a part first, so it is loaded before
                // AddComponent5 uses it; the ref arguments again receive errors, then warnings.
                swDocChild = (ModelDoc2)iSwApp.OpenDoc6(sourceFile,
                                                        (int)swDocumentTypes_e.swDocPART,
                                                        (int)swOpenDocOptions_e.swOpenDocOptions_Silent,
                                                        "",
                                                        ref res,
                                                        ref loadErrors);
                // A read-only warning stops the insert and shows a message. The test needs the
                // warning value to be exactly the read-only flag, so with other warnings also set
                // it does not stop.
                if (loadErrors == (int)swFileLoadWarning_e.swFileLoadWarning_ReadOnly)
                {
                    System.Windows.Forms.MessageBox.Show(" Unable to insert " + ResString.GetResourceString(ResourceStrings.ReadOnly), "SOLIDWORKS");
                    return bRetval;
                }
                if (swDocChild == null)
                {
                    return bRetval;
                }

                // make sure the assembly is current
                if ((ModelDoc2)iSwApp.ActivateDoc3(targetFile, true, (int)swRebuildOnActivation_e.swUserDecision, ref res) == null)
                {
                    return bRetval;
                }
                // Inserts the component with its currently selected configuration at coordinates
                // (-1, -1, -1); a null component means failure.
                if (assemblyDoc.AddComponent5(sourceFile,
                                      (int)swAddComponentConfigOptions_e.swAddComponentConfigOptions_CurrentSelectedConfig,
                                       "", false, "", -1, -1, -1) == null)
                {
                    return bRetval;
                }
                bRetval = true;
            }
            return bRetval;
        }

        #endregion


        /// <summary>
        /// Only logs the detected .NET Framework version to the console; the add-in's real setup
        /// happens in ConnectToSW.
        /// </summary>
        public SwAddin()
        {
            Get45or451FromRegistry();
        }
        // Publish the setup information for your add-in.

        [ComRegisterFunction]
        public static void RegisterFunction(Type t)
        {
            // Reads this class's SwAddin attribute for the description, title and startup flag. If
            // it is absent, SWattr stays null and the first use throws the NullReferenceException
            // handled below.
            SwAddinAttribute SWattr = null;
            // Add Addin as SolidWorks- Add-ins in-process dll
            foreach (System.Attribute attr in typeof(SwAddin).GetCustomAttributes(false))
            {
                if (attr is SwAddinAttribute)
                {
                    SWattr = attr as SwAddinAttribute;
                    break;
                }
            }
            try
            {
                #region Register to SOLIDWORKS Addin
                // Register 
                Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser;

                // HKLM "Addins\{GUID}" is the key that lists the add-in in SOLIDWORKS; the GUID
                // comes from the Guid attribute on this class.
                string keyname = "SOFTWARE\\SolidWorks\\Addins\\{" + t.GUID.ToString() + "}";
                Microsoft.Win32.RegistryKey addinkey = hklm.CreateSubKey(keyname);
                // The key's default value is set to 0 before the description and title are
                // written.
                addinkey.SetValue(null, 0);

                addinkey.SetValue("Description", SWattr.Description);
                addinkey.SetValue("Title", SWattr.Title);

                // Add task pane icon
                System.Reflection.Assembly thisAssemb = Assembly.GetExecutingAssembly();
                if (thisAssemb != null)
                {
                    // The icon path is built from the assembly's folder and written only if the
                    // PNG is actually there.
                    m_BmpIcon = Path.GetDirectoryName(thisAssemb.Location);
                    m_BmpIcon = m_BmpIcon + "\\Resources\\3dexperience_exchange-20px.png";

                    if (File.Exists(m_BmpIcon))
                    {
                        addinkey.SetValue("Icon Path", m_BmpIcon);
                    }
                }

                // The per-user AddInsStartup key records whether the add-in loads at startup;
                // LoadAtStartup = false is stored as DWORD 0.
                keyname = "Software\\SolidWorks\\AddInsStartup\\{" + t.GUID.ToString() + "}";
                addinkey = hkcu.CreateSubKey(keyname);
                addinkey.SetValue(null, Convert.ToInt32(SWattr.LoadAtStartup), Microsoft.Win32.RegistryValueKind.DWord);

                #endregion
            }
            catch (NullReferenceException nl)
            {
                // Registration errors are shown to the user and not rethrown, so COM registration
                // itself is not reported as failed.
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.ERR_Register_dll) + " .\n\"" + nl.Message + "\"");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.ERR_Register_dll) + "  \n\"" + e.Message + "\"");
            }

        }

        /// <summary>
        /// Deletes the same two keys RegisterFunction creates. DeleteSubKey throws when a key is
        /// absent, so a second unregister shows the error message box.
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterFunction(Type t)
        {
            try
            {
                #region Unregister Addin
                //Remove 
                Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser;

                string keyname = "SOFTWARE\\SolidWorks\\Addins\\{" + t.GUID.ToString() + "}";
                hklm.DeleteSubKey(keyname);

                keyname = "Software\\SolidWorks\\AddInsStartup\\{" + t.GUID.ToString() + "}";
                hkcu.DeleteSubKey(keyname);
                #endregion
            }
            catch (NullReferenceException nl)
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.ERR_Unregister_dll) + " : \n\"" + nl.Message + "\"");
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(ResString.GetResourceString(ResourceStrings.ERR_Unregister_dll) + " : \n\"" + e.Message + "\"");
            }
        }

        /// <summary>
        /// Called by SOLIDWORKS when the add-in loads. The order matters: iSwApp and m_BmpIcon must
        /// be set before addTaskPane uses them, and openDocs is reset before event handlers are
        /// attached.
        /// </summary>
        public bool ConnectToSW(object ThisSW, int cookie)
        {
            iSwApp = (ISldWorks)ThisSW;
            addinID = cookie;
            _swDSInternal = (SWDSInternalLib.SldWorksDSInternal)iSwApp;
            // Registers this object with its cookie so SOLIDWORKS can call back into the add-in.
            iSwApp.SetAddinCallbackInfo(0, this, addinID);
            m_BmpIcon = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            m_BmpIcon = m_BmpIcon + "\\Resources\\3dexperience_exchange-20px.png";
            addTaskPane();// add task panel

            SwEventPtr = (SldWorks)iSwApp;
            // A fresh table means documents tracked in an earlier session are not carried over;
            // AttachEventHandlers then fills it from the documents open now.
            openDocs = new Hashtable();
            AttachEventHandlers();

            // Drag-and-drop is registered only when the UI's DragDrop flag is set. A failure there
            // shows a message but does not stop the add-in from connecting, since true is still
            // returned.
            if (MainWindowWpf.DragDrop == true)
            {
                try
                {
                    if (iSwApp != null)
                    {
                        string[] interfaces = new string[1];
                        interfaces[0] = "6836656F-BA68-46D7-BE54-3EF4F2AC3FE1";
                        Token token = _swDSInternal.GetToken("3DEXPERIENCE Exchange", interfaces);
                        _swDSInternal.RegisterCustomDragCallback(token, cookie, m_Drag);
                    }
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }

            }
            return true;
        }


        /// <summary>
        /// Called by SOLIDWORKS on unload: event handlers are removed first, while the application
        /// and document objects are still valid, and only then are the task pane and application
        /// released.
        /// </summary>
        public bool DisconnectFromSW()
        {
            DetachEventHandlers();


            if (MainWindowWpf.DragDrop == true)
            {
                string[] interfaces = new string[1];
                interfaces[0] = "281EE3DF-A42D-4399-AEDC-2487244D1AF7";
                Token token = _swDSInternal.GetToken(taskpaneProgID3DExperienceExchange, interfaces);
                _swDSInternal.UnregisterCustomDragCallback(token, addinID, m_Drag);
            }

            // Task-pane
            if (m_swTaskPaneView != null)
            {
                // DeleteView removes the pane from SOLIDWORKS, and FinalReleaseComObject drops
                // every runtime reference to it.
                m_swTaskPaneView.DeleteView();
                Marshal.FinalReleaseComObject(m_swTaskPaneView);
                m_swTaskPaneView = null;
            }

            iCmdMgr = null;

            // due to leakage issue release solidwork object manullay
            Marshal.ReleaseComObject(iSwApp);
            // After this, every static helper that uses iSwApp fails until the next ConnectToSW.
            iSwApp = null;
            //The addin _must_ call GC.Collect() here in order to retrieve all managed code pointers 
            GC.Collect();
            // Collecting twice with a wait for finalizers between lets objects freed by the first
            // pass of finalizers also be collected before SOLIDWORKS continues unloading.
            GC.WaitForPendingFinalizers();

            GC.Collect();
            GC.WaitForPendingFinalizers();
            return true;
        }


        /// <summary>
        /// Replaces any existing task pane view with a new one, so calling it more than once leaves
        /// only one pane.
        /// </summary>
        public void addTaskPane()
        {
            m_toolTip = "3DEXPERIENCE Exchange";
            m_ctrlLicKey = "";
            // old task pane  View
            if (m_swTaskPaneView != null)
            {
                m_swTaskPaneView.DeleteView();
                Marshal.FinalReleaseComObject(m_swTaskPaneView);
                m_swTaskPaneView = null;
            }
            // The pane uses m_BmpIcon as its icon and hosts the control registered under
            // taskpaneProgID3DExperienceExchange.
            m_swTaskPaneView = (TaskpaneView)iSwApp.CreateTaskpaneView2(m_BmpIcon, m_toolTip);
            m_swTaskPaneView.AddControl(taskpaneProgID3DExperienceExchange, m_ctrlLicKey);
        }



        //this function compare  whether passed project matches registered
        public bool CompareIDs(int[] storedIDs, int[] addinIDs)       //(storedIDs as the registered)
        {
            // Copies both arrays into lists and sorts them, so order is ignored but duplicates
            // count: {3,1,2} vs {1,2,3} is true, {1,1,2} vs {1,2,2} is false; a null array throws
            // ArgumentNullException.
            List<int> storedList = new List<int>(storedIDs);
            List<int> addinList = new List<int>(addinIDs);
            addinList.Sort();
            storedList.Sort();

            // Different lengths fail at once; otherwise the sorted lists are compared position by
            // position.
            if (addinList.Count != storedList.Count)        //mismatch in id count
                return false;
            else
            {
                for (int i = 0; i < addinList.Count; i++)   //check for mismatch of Id's
                {
                    if (addinList[i] != storedList[i])
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns paths of open documents that are visible, so documents loaded only in the
        /// background, such as assembly components, are left out.
        /// </summary>
        public static List<string> getOpenFileNames()
        {
            List<string> fileNames = new List<string>();
            int fileCount = iSwApp.GetDocumentCount();

            if (fileCount > 0)
            {
                object[] swDocs = (object[])iSwApp.GetDocuments();
                // The loop is bounded by GetDocumentCount and indexes the array from GetDocuments,
                // so it relies on both reporting the same number of documents.
                for (int i = 0; i < fileCount; i++)
                {
                    var modDoc = swDocs[i] as ModelDoc2;
                    string closedModelFile = modDoc.GetPathName();
                    if (modDoc.Visible)
                    {
                        fileNames.Add(closedModelFile);
                    }
                }
            }
            return fileNames;
        }

        /// <summary>
        /// Subscribes to application events first, then walks the documents already open so they
        /// also get handlers.
        /// </summary>
        public bool AttachEventHandlers()
        {
            AttachSwEvents();
            //Listen for events on all currently open docs
            AttachEventsToAllDocuments();
            return true;
        }


        /// <summary>
        /// Builds a WPF image of a file's stored preview through the Document Manager API; it
        /// returns null for a missing file, an extension other than the three SOLIDWORKS types, or
        /// any failure.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage getThumbnail(string filepath)
        {
            System.Drawing.Image image = null;
            if (File.Exists(filepath))
            {
                SwDmDocumentType documentType = SwDmDocumentType.swDmDocumentUnknown;
                SwDMDocument swDMDocument = null;
                SwDMDocument10 swDMDocumentNew = null;
                SwDmPreviewError retPreviewError = SwDmPreviewError.swDmPreviewErrorNone;
                //SOLIDWORKS Assembly (.sldasm)
                if (Path.GetExtension(filepath).ToLower() == ".sldasm")
                {
                    documentType = SwDmDocumentType.swDmDocumentAssembly;
                }
                else if (Path.GetExtension(filepath).ToLower() == ".sldprt")
                {
                    documentType = SwDmDocumentType.swDmDocumentPart;
                }
                else if (Path.GetExtension(filepath).ToLower() == ".slddrw")
                {
                    documentType = SwDmDocumentType.swDmDocumentDrawing;
                }
                else
                {
                    documentType = SwDmDocumentType.swDmDocumentUnknown;
                    return null;
                }
                SwDmDocumentOpenError nRetVal = SwDmDocumentOpenError.swDmDocumentOpenErrorNone;
                try
                {
                    var swDocMgrAssemblyObj = new SwDMClassFactory();
                    SolidWorks.Interop.swdocumentmgr.ISwDMApplication swDocMgr = swDocMgrAssemblyObj.GetApplication(SwVersion.SwDocumentManagerLicenseKey());
                    if (swDocMgr != null)
                    {
                        // The document is opened read-only, and the open error in nRetVal is not
                        // examined; a null document skips straight to releasing the manager.
                        swDMDocument = (SwDMDocument)swDocMgr.GetDocument(filepath, documentType, true, out nRetVal);
                        if (swDMDocument != null)
                        {
                            swDMDocumentNew = (SwDMDocument10)swDMDocument;
                            if (swDMDocumentNew != null)
                            {
                                // The preview comes back as a COM picture; PictureDispConverter
                                // turns it into a System.Drawing.Image, and the document is closed
                                // right after.
                                image = PictureDispConverter.Convert(swDMDocumentNew.GetPreviewBitmap(out retPreviewError));
                                swDMDocumentNew.CloseDoc();
                                if (image != null)
                                {
                                    // convert System.Drawing.Image to System.Windows.Media.ImageSource
                                    using (var memory = new System.IO.MemoryStream())
                                    {
                                        image.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                                        memory.Position = 0;

                                        var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                                        bitmapImage.BeginInit();
                                        // OnLoad makes the bitmap read all of the stream during
                                        // EndInit, so the image stays valid after the using block
                                        // disposes the memory stream.
                                        bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                                        bitmapImage.StreamSource = memory;
                                        bitmapImage.EndInit();
                                        image.Dispose();
                                        image = null;
                                        // On success the manager is released here because the
                                        // method returns early; the same release is repeated below
                                        // for the path without an image.
                                        Marshal.ReleaseComObject(swDocMgr);
                                        swDocMgr = null;
                                        swDMDocument = null;
                                        return bitmapImage;
                                    }
                                }
                            }
                        }
                        Marshal.ReleaseComObject(swDocMgr);
                        swDocMgr = null;
                    }
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message, "SOLIDWORKS");
                }
            }
            return null;
        }



        // Event attach
        public void AttachEventsToAllDocuments()
        {
            // Walks SOLIDWORKS's document list with GetFirstDocument and GetNext; untracked
            // documents get a new handler, and tracked ones only have their model views
            // reconnected.
            ModelDoc2 modDoc = (ModelDoc2)iSwApp.GetFirstDocument();
            while (modDoc != null)
            {
                if (!openDocs.Contains(modDoc))
                {
                    AttachModelDocEventHandler(modDoc);
                }
                else if (openDocs.Contains(modDoc))
                {
                    // A tracked document whose stored handler is null is skipped, not given a new
                    // handler.
                    DocumentEventHandler docHandler = (DocumentEventHandler)openDocs[modDoc];
                    if (docHandler != null)
                        docHandler.ConnectModelViews();
                }
                modDoc = (ModelDoc2)modDoc.GetNext();
            }
        }

        /// <summary>
        /// if the documnet is not processed already attach Document/Model Events. 
        /// SOLIDWORKS Model Doc Events are file specific.
        /// </summary>
        /// <param name="modDoc"></param>
        /// <returns></returns>
        public bool AttachModelDocEventHandler(ModelDoc2 modDoc)
        {
            if (modDoc == null)
                return false;

            DocumentEventHandler docHandler = null;

            if (!openDocs.Contains(modDoc))
            {
                // The document type picks the handler class. Only parts and assemblies are
                // handled, so a drawing or another type returns false and is never added to
                // openDocs.
                switch (modDoc.GetType())
                {
                    case (int)swDocumentTypes_e.swDocPART:
                        {
                            docHandler = new PartEventHandler(modDoc, this);
                            break;
                        }
                    case (int)swDocumentTypes_e.swDocASSEMBLY:
                        {
                            docHandler = new AssemblyEventHandler(modDoc, this);
                            break;
                        }
                    default:
                        return false; //Unsupported document type
                }
                // The handler is attached before it is stored, and a document already in the table
                // returns true without doing anything.
                docHandler.AttachEventHandlers();
                openDocs.Add(modDoc, docHandler);
            }
            return true;
        }

        /// <summary>
        /// It is removed from the Hashtable only when the document is closed
        /// </summary>
        /// <param name="modDoc"></param>
        /// <returns></returns>
        public bool DetachModelEventHandler(ModelDoc2 modDoc)
        {
            // Removing a document that is not in the table does nothing; Hashtable.Remove does not
            // throw for a missing key.
            openDocs.Remove(modDoc);
            modDoc = null;
            return true;
        }

        /// <summary>
        /// Application events are detached first, then every tracked document's handler detaches
        /// its own events.
        /// </summary>
        public bool DetachEventHandlers()
        {
            DetachSwEvents();
            //Close events on all currently open docs
            int numKeys = openDocs.Count;
            object[] keys = new Object[numKeys];
            //Remove all document event handlers
            openDocs.Keys.CopyTo(keys, 0);
            foreach (Object key in keys)
            {
                DocumentEventHandler doc = (DocumentEventHandler)openDocs[key];
                doc.DetachEventHandlers(); //This also removes the pair from the Hashtable
            }
            return true;
        }

        // Event Functionality 
        public int OnDocChange()
        {
            // Returns 0 and does no work.
            return 0;
        }

        public int OnDocLoad(string docTitle, string docPath)
        {
            return 0;
        }

        /// <summary>
        /// After a file opens, every open document is scanned again; the openDocs check skips ones
        /// already tracked, so only new documents get handlers.
        /// </summary>
        private int FileOpenPostNotify(String FileName)
        {
            AttachEventsToAllDocuments();

            return 0;
        }

        /// <summary>
        /// A new document is picked up through the same scan of all open documents that runs after
        /// a file opens.
        /// </summary>
        public int OnFileNew(object newDoc, int docType, string templateName)
        {
            AttachEventsToAllDocuments();
            return 0;
        }

        public int OnModelChange()
        {
            return 0;
        }


    }
}
