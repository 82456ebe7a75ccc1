using System.IO;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.Documents;

namespace Telranix.SolneVo.DesignSurface.Models;

/// <summary>
/// Document edited on a design surface. Every change goes through an edit transaction (one undo
/// step) created here; the transaction reports its life cycle back through the On* hooks.
/// </summary>
public abstract class SceneDocument : UndoDocumentBase, ISceneEditTransactionFactory
{
    protected SceneDocument(IDesignerContext designerContext, string path, bool isReadOnly)
        : base(path, null, isReadOnly)
    {
        DesignerContext = designerContext;
    }

    public IDesignerContext DesignerContext { get; }

    public bool IsUndoingOrRedoing => UndoService.IsUndoingOrRedoing;

    public bool IsUndoTargetReadOnly => IsReadOnly;

    public bool HasOpenTransaction => UndoService.HasOpenContainer;

    public virtual bool CanUndo => !HasOpenTransaction && UndoService.CanUndo;

    public virtual bool CanRedo => !HasOpenTransaction && UndoService.CanRedo;

    /// <summary>
    /// Undoes the last step or, given a container, every step down to and including it.
    /// </summary>
    public virtual void Undo(IUndoUnitContainer container = null)
    {
        UndoService.Undo(container == null ? null : c => c == container);
    }

    /// <summary>
    /// Redoes the next step or, given a container, every step up to and including it.
    /// </summary>
    public virtual void Redo(IUndoUnitContainer container = null)
    {
        UndoService.Redo(container == null ? null : c => c == container);
    }

    /// <summary>
    /// Applies the unit and records it in the open transaction.
    /// </summary>
    public void AddUndoUnit(IUndoUnit undoUnit)
    {
        UndoService.Add(undoUnit);
    }

    public SceneEditTransaction CreateEditTransaction(string description)
    {
        return CreateEditTransaction(description, false);
    }

    /// <summary>
    /// A hidden transaction is undone and redone together with the visible step next to it.
    /// </summary>
    public SceneEditTransaction CreateEditTransaction(string description, bool hidden)
    {
        return CreateEditTransaction(description, hidden, true);
    }

    public SceneEditTransaction CreateEditTransaction(string description, bool hidden, bool documentChange)
    {
        return CreateEditTransaction(description, hidden, documentChange, SceneEditTransactionType.Normal);
    }

    public SceneEditTransaction CreateEditTransaction(string description, bool hidden, bool documentChange, SceneEditTransactionType transactionType)
    {
        return new SceneEditTransaction(this, UndoService.CreateUndoTransaction(description, hidden));
    }

    ISceneEditTransaction ISceneEditTransactionFactory.CreateEditTransaction(string description) => CreateEditTransaction(description);

    ISceneEditTransaction ISceneEditTransactionFactory.CreateEditTransaction(string description, bool hidden, bool documentChange) => CreateEditTransaction(description, hidden, documentChange);

    ISceneEditTransaction ISceneEditTransactionFactory.CreateEditTransaction(string description, bool hidden, bool documentChange, SceneEditTransactionType transactionType) => CreateEditTransaction(description, hidden, documentChange, transactionType);

    protected internal virtual void OnCreateNewEditTransaction(bool designerShouldListen, SceneEditTransaction transaction)
    {
    }

    protected internal virtual void OnCompletingEditTransaction(bool notifyDocument, SceneEditTransaction transaction)
    {
    }

    protected internal virtual void OnCompletedEditTransaction(bool notifyDocument, SceneEditTransaction transaction)
    {
    }

    protected internal virtual void OnCanceledEditTransaction(bool notifyDocument, SceneEditTransaction transaction)
    {
    }

    protected internal virtual void OnUpdatedEditTransaction()
    {
    }

    /// <summary>
    /// A scene has no stream format of its own; documents that write one override this.
    /// </summary>
    protected override void SaveCore(Stream stream)
    {
    }
}
