/*
 * Base view whose lifecycle hooks do nothing and whose properties return neutral defaults: no
 * active editor, empty caption and tooltip, never dirty. Subclasses override only what they need,
 * as DocumentView does for caption, dirty state and tooltip.
 */
using Telranix.SolneVo.Core.Mvvm;

namespace Telranix.SolneVo.Documents;

public class View : DisposableNotificationObject, IView
{
    /// <summary>
    /// The constructor is protected, so only subclasses can create a View.
    /// </summary>
    protected View()
    {
    }

    #region Activated

    public virtual void Activated()
    {
    }

    #endregion

    #region Deactivated

    public virtual void Deactivated()
    {
    }

    #endregion

    #region Deactivating

    public virtual void Deactivating()
    {
    }

    #region ReturnFocus

    public virtual void ReturnFocus()
    {
    }

    #endregion

    #endregion

    #region Initialize

    public virtual void Initialize()
    {
    }

    #endregion

    #region ActiveEditor

    public virtual object ActiveEditor => null;

    #endregion

    #region Caption

    /// <summary>
    /// Gets the caption/title for this view.
    /// </summary>
    public virtual string Caption => string.Empty;

    #endregion

    #region IsDirty

    public virtual bool IsDirty => false;

    #endregion

    #region TabToolTip

    public virtual string TabToolTip => string.Empty;

    #endregion
}
