using System;
namespace Telranix.SolneVo.Core.Undo
{
    /// <summary>
    /// Ends with either Commit or Cancel, and disposing it releases the transaction.
    /// </summary>
    public interface IUndoTransaction : IDisposable
    {
        IUndoUnitContainer Container { get; }
        void Cancel();
        void Commit();
        /// <summary>
        /// Inside an open transaction the units join the units before them there, as any commit's
        /// do; at the top they are a step of their own. A closed step is a finished action and is
        /// never extended, so one Undo takes back one action.
        /// </summary>
        void Commit(bool mergeWithPreceding);
    }
}
