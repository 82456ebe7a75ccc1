using System.Collections.Generic;

namespace Telranix.SolneVo.Documents;

/// <summary>
/// The open views of a view service.
/// </summary>
public interface IViewCollection : IReadOnlyList<IView>
{
    bool Contains(IView view);
}
