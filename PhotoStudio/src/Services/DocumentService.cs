/*
 * Holds the open documents and which one is active, and raises events around each change.
 * OpenDocument adds a document, announces it, and then makes it active. CloseDocument first clears
 * the active document if it is the one being closed, then removes it, announces the close, and
 * disposes it.
 */
using System.Collections.Generic;
using Telranix.SolneVo.Documents;

namespace Telranix.SolneVo.PhotoStudio.Shell.Services
{
    /// <summary>
    /// The open documents of the editor; the shell opens the one a module's designer service
    /// creates and closes it when the editor leaves.
    /// </summary>
    public class DocumentService : IDocumentService
    {
        /// <summary>
        /// This private subclass gives the List the IDocumentCollection interface, so Documents
        /// hands out the live list itself.
        /// </summary>
        private sealed class DocumentList : List<IDocument>, IDocumentCollection
        {
        }

        private readonly DocumentList _documents = new DocumentList();
        private IDocument _activeDocument;

        public event DocumentChangedEventHandler ActiveDocumentChanged;
        public event DocumentChangedEventHandler ActiveDocumentChanging;
        public event DocumentEventHandler DocumentClosed;
        public event DocumentEventHandler DocumentOpened;

        public IDocumentCollection Documents => _documents;

        public IDocument ActiveDocument
        {
            get => _activeDocument;
            set
            {
                // Assigning the current document again, including null over null, raises no
                // events.
                if (_activeDocument == value)
                {
                    return;
                }
                var old = _activeDocument;
                // Changing fires before the field is updated, so its handlers still read the old
                // ActiveDocument; Changed fires after the update.
                ActiveDocumentChanging?.Invoke(this, new DocumentChangedEventArgs(old, value));
                _activeDocument = value;
                ActiveDocumentChanged?.Invoke(this, new DocumentChangedEventArgs(old, value));
            }
        }

        public void OpenDocument(IDocument document)
        {
            _documents.Add(document);
            // DocumentOpened is raised while the previous document is still active; the switch and
            // its two events follow.
            DocumentOpened?.Invoke(this, new DocumentEventArgs(document));
            ActiveDocument = document;
        }

        public void CloseDocument(IDocument document)
        {
            // The active document is cleared first, so the change events fire while the document
            // is still listed and not yet disposed.
            if (ActiveDocument == document)
            {
                ActiveDocument = null;
            }
            _documents.Remove(document);
            DocumentClosed?.Invoke(this, new DocumentEventArgs(document));
            // Dispose comes last, after the DocumentClosed handlers have run.
            document.Dispose();
        }
    }
}
