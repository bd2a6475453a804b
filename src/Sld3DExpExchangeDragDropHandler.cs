/*
 * Handles the host's drag-and-drop notifications so that a drop opens a file or brings it forward.
 * On entry and while hovering, the handler reports effect value 1, and on entry it also sets the
 * cookie to the add-in's ID. On drop, the text payload must hold exactly one asterisk, with the
 * command 3DEXPERIENCE_EXCHANGE in any letter case before it and an existing file path after it.
 * If the file is already open in the host it is activated, and otherwise it is opened; any other
 * input is ignored without error.
 */
using SWDSInternalLib;
using System;
using System.IO;

namespace sld3DExpExchangeAddin
{
    class Sld3DExpExchangeDragDropHandler : CustomDragCallbackHandler, ICustomDragCallbackHandler
    {
        public Sld3DExpExchangeDragDropHandler() : base() { }

        public void DragDropNotify(object NotifySource,
                                    int NotifySourceType,
                                    object inputArg,
                                    int Cookie,
                                    int DropEffect,
                                    double X,
                                    double Y)
        {
            // Input that is not a WPF DataObject makes the `as` cast return null, so nothing
            // happens.
            var dataObject = inputArg as System.Windows.DataObject;

            if (dataObject != null)
            {
                // A missing text payload becomes an empty string, which splits into one element
                // and fails the length test. Example: "3DEXPERIENCE_EXCHANGE*C:\parts\a.sldprt"
                // gives the command and the path, while a path that contains '*' splits into three
                // parts and is rejected.
                string[] splitText = Convert.ToString(dataObject.GetData(System.Windows.Forms.DataFormats.Text)).Split('*');

                if (splitText.Length == 2)
                {
                    string command = splitText[0];
                    string pathToOpen = splitText[1];
                    if (!String.IsNullOrEmpty(command) &&
                        !String.IsNullOrEmpty(pathToOpen) &&
                        String.Compare(command, "3DEXPERIENCE_EXCHANGE", StringComparison.OrdinalIgnoreCase) == 0 &&
                        File.Exists(pathToOpen))
                    {
                        // This check keeps a second copy of an open document from being opened;
                        // the file is brought forward instead.
                        if (!SwAddin.isFileOpenInSW(pathToOpen))
                        {
                            SwAddin.openFileInSW(pathToOpen);
                        }
                        else
                        {
                            SwAddin.activateFileInSW(pathToOpen);
                        }
                    }
                }
            }
        }

        public void DragEnterNotify(object NotifySource,
                                    int NotifySourceType,
                                    object DataObject,
                                    int GrfKeyState,
                                    double X,
                                    double Y,
                                    ref int Cookie,
                                    ref int DropEffect)
        {
            // DragOverNotify reports the same effect value, so the drop stays accepted for the
            // whole drag.
            Cookie = SwAddin.addinID;
            DropEffect = 1;
        }

        public void DragLeaveNotify(object NotifySource,
                                    int NotifySourceType)
        {
        }

        public void DragOverNotify(object NotifySource,
                                    int NotifySourceType,
                                    object DataObject,
                                    int GrfKeyState,
                                    double X,
                                    double Y,
                                    int Cookie,
                                    ref int DropEffect)
        {
            DropEffect = 1;
        }
    }
}
