/*
 * Event argument types that carry documents to handlers. One holds a single document, the other
 * holds a replaced document and its replacement. The constructor sets each value once, and callers
 * can only read it afterwards.
 */
using System;

namespace Telranix.SolneVo.Documents
{
    public class DocumentChangedEventArgs : EventArgs
    {
        public DocumentChangedEventArgs(IDocument oldDocument, IDocument newDocument)
            : base()
        {
            this.OldDocument = oldDocument;
            this.NewDocument = newDocument;
        }

        public IDocument NewDocument { get; private set; }
        public IDocument OldDocument { get; private set; }
    }

    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(IDocument document)
            : base()
        {
            this.Document = document;
        }

        public IDocument Document { get; private set; }
    }
}
