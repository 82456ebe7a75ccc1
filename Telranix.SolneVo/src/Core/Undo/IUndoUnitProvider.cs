/*
 * Contract exposing a mutable list of undo units.
 */
using System.Collections.Generic;
namespace Telranix.SolneVo.Core.Undo
{
    public interface IUndoUnitProvider
    {
        IList<IUndoUnit> Units { get; }
    }
}
