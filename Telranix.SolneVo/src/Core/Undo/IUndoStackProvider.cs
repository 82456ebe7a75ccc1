/*
 * Undo/redo stack contract: untyped collections of undo, redo and open containers, with one
 * factory method for each kind, each taking a description.
 */
using System.Collections;
using System.Collections.Generic;
namespace Telranix.SolneVo.Core.Undo
{
    public interface IUndoStackProvider
    {
        ICollection UndoContainers { get; }
        ICollection RedoContainers { get; }
        ICollection OpenContainers { get; }
        IUndoUnitContainer CreateUndoContainer(string description);
        IUndoUnitContainer CreateRedoContainer(string description);
        IUndoUnitContainer CreateOpenContainer(string description);
    }
}
