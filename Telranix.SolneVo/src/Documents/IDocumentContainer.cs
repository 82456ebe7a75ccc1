/*
 * Callbacks a document container receives when a document save begins and when it completes.
 */
namespace Telranix.SolneVo.Documents
{
    public interface IDocumentContainer
    {
        void BeginDocumentSave(IDocument document);
        void DocumentSaveCompleted(IDocument document, bool saveSucceeded);
    }
}
