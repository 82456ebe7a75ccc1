/*
 * An undo unit that holds other units, so containers can nest; it also has a description, an id
 * and a closed flag.
 */
using System;
namespace Telranix.SolneVo.Core.Undo
{
    public interface IUndoUnitContainer : IUndoUnit, IDisposable
    {
        void Add(IUndoUnit unit);
        string Description { get; }
        bool IsClosed { get; set; }
        bool IsEmpty { get; }
        int ContainerId { get; set; }
    }
}
