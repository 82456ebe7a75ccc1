/*
 * Document service contract: it opens and closes documents and tracks the active document and the
 * collection, with events for opening, closing, and the active document changing and changed.
 */
namespace Telranix.SolneVo.Documents
{
    public interface IDocumentService
    {
        event DocumentChangedEventHandler ActiveDocumentChanged;
        event DocumentChangedEventHandler ActiveDocumentChanging;
        event DocumentEventHandler DocumentClosed;
        event DocumentEventHandler DocumentOpened;
        void CloseDocument(IDocument document);
        void OpenDocument(IDocument document);
        IDocument ActiveDocument { get; set; }
        IDocumentCollection Documents { get; }
    }
}
