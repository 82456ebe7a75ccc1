using System;
using System.IO;
using Telranix.SolneVo.Core.Undo;

namespace Telranix.SolneVo.Documents;

public abstract class UndoDocumentBase : DocumentBase
{
    private IUndoService m_UndoService;

    protected UndoDocumentBase(string path, IUndoService undoService, bool isReadOnly) : base(path, isReadOnly)
    {
        m_UndoService = undoService;
        // This goes through the property, so a null undoService argument is replaced by a new
        // UndoService before subscribing.
        UndoService.UndoStackChanged += OnUndoStackChanged;
    }

    protected override void Dispose(bool disposing)
    {
        // On n'efface pas le service d'Undo car il est censé etre réinitialisé
        // par la SaveOperation de l'application. Sinon ca bousille tout.
        // On le remet a "null" en cas de reinit dans UndoService, pas de perte de mémoire
        m_UndoService = null;
        base.Dispose(disposing);
    }

    protected abstract void SaveCore(Stream stream);

    #region UndoStackChanged

    private void OnUndoStackChanged(object sender, UndoStackChangedEventArgs e)
    {
        // Raised on every stack change, since pending undo steps count toward IsDirty.
        OnIsDirtyChanged(EventArgs.Empty);
    }

    #endregion

    #region UndoService

    public override bool IsDirty => base.IsDirty || (UndoService != null && UndoService.IsDirty);

    public virtual IUndoService UndoService
    {
        get
        {
            // This also creates a fresh service on access after Dispose has cleared the field.
            if (m_UndoService == null)
            {
                m_UndoService = new UndoService();
            }
            return m_UndoService;
        }
    }

    #endregion
}
