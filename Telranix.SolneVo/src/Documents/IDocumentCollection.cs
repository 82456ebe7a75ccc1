using System.Collections.Generic;

namespace Telranix.SolneVo.Documents;

/// <summary>
/// The open documents of a document service.
/// </summary>
public interface IDocumentCollection : IReadOnlyList<IDocument>
{
    bool Contains(IDocument document);
}
