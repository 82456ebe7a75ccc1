/*
 * View service contract: it opens and closes views, optionally closing their document, holds two
 * active-view slots and the view collection, and raises matching events.
 */
namespace Telranix.SolneVo.Documents
{
    public interface IViewService
    {
        event ViewChangedEventHandler ActiveViewChanged;
        event ViewChangedEventHandler ActiveViewChanging;
        event ViewEventHandler ViewClosed;
        event ViewEventHandler ViewOpened;
        void CloseView(IView view, bool closeDocument);
        void OpenView(IView view);
        IView ActiveView { get; set; }
        IView ActiveView2 { get; set; }
        IViewCollection Views { get; }
    }
}
