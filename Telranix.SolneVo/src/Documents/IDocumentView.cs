/*
 * A view bound to one document.
 */
using System;
namespace Telranix.SolneVo.Documents
{
    public interface IDocumentView : IView, IDisposable
    {
        IDocument Document { get; }
    }
}
