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
        /// Commits into the preceding step of the undo stack, so both are undone together.
        /// </summary>
        void Commit(bool mergeWithPreceding);
    }
}
