// Stands in for the CAD host's internal library (SWDSInternalLib) through which an add-in joins
// the host's drag and drop: the host calls each registered handler while something is dragged
// over its window and when it is dropped there.
namespace SWDSInternalLib
{
    public interface SldWorksDSInternal
    {
        Token GetToken(string name, string[] interfaces);

        void RegisterCustomDragCallback(Token token, int cookie, CustomDragCallbackHandler handler);

        void UnregisterCustomDragCallback(Token token, int cookie, CustomDragCallbackHandler handler);
    }

    /// <summary>
    /// What GetToken hands back to be passed on to the drag callback's registration.
    /// </summary>
    public class Token
    {
    }

    /// <summary>
    /// Base of an add-in's drag handler; the host calls it through ICustomDragCallbackHandler.
    /// </summary>
    public class CustomDragCallbackHandler
    {
    }

    public interface ICustomDragCallbackHandler
    {
        void DragDropNotify(object NotifySource, int NotifySourceType, object inputArg, int Cookie, int DropEffect, double X, double Y);

        void DragEnterNotify(object NotifySource, int NotifySourceType, object DataObject, int GrfKeyState, double X, double Y, ref int Cookie, ref int DropEffect);

        void DragLeaveNotify(object NotifySource, int NotifySourceType);

        void DragOverNotify(object NotifySource, int NotifySourceType, object DataObject, int GrfKeyState, double X, double Y, int Cookie, ref int DropEffect);
    }
}
