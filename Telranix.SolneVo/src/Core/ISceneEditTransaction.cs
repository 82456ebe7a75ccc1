/*
 * Contracts for editing a scene inside a transaction that can be committed or cancelled and can
 * carry undo units, created by a factory from a description and visibility options.
 */
using Telranix.SolneVo.Core.Undo;
using System;
namespace Telranix.SolneVo.Core
{
    public interface ISceneEditTransaction : IDisposable
    {
        /// <summary>
        /// By default the document is notified and these undo units are not merged with the
        /// preceding ones; pass true for the second argument to merge them.
        /// </summary>
        void Commit(bool notifyDocument = true, bool mergeUndoUnitsWithPreceding = false);
        void Cancel(bool notifyDocument = true);
        void Update();
        void AddUndoUnit(IUndoUnit undoUnit);
    }
    public interface ISceneEditTransactionFactory
    {
        bool IsUndoTargetReadOnly { get; }
        bool IsUndoingOrRedoing { get; }
        ISceneEditTransaction CreateEditTransaction(string description);
        ISceneEditTransaction CreateEditTransaction(string description, bool hidden, bool documentChange);
        /// <summary>
        /// The fullest overload also takes a SceneEditTransactionType, such as AutoCommitting or
        /// AutoCancelling.
        /// </summary>
        ISceneEditTransaction CreateEditTransaction(
            string description,
            bool hidden,
            bool documentChange,
            SceneEditTransactionType transactionType);
    }
}
