using System;

namespace Telranix.SolneVo.Documents;

/// <summary>
/// Provides data for the ViewChanged event.
/// </summary>
public sealed class ViewChangedEventArgs : EventArgs
{
    /// <summary>
    /// Set only in the constructor, so the arguments cannot change while handlers run.
    /// </summary>
    private IView m_NewView;
    private IView m_OldView;

    /// <summary>
    /// Initializes a new instance of the ViewChangedEventArgs class.
    /// </summary>
    public ViewChangedEventArgs(IView oldView, IView newView)
    {
        // Neither view is checked for null, and both are stored as given.
        OldView = oldView;
        NewView = newView;
    }

    /// <summary>
    /// Gets the new view that will be activated.
    /// </summary>
    public IView NewView
    {
        get { return m_NewView; }
        private set { m_NewView = value; }
    }

    /// <summary>
    /// Gets the old view that was active.
    /// </summary>
    public IView OldView
    {
        get { return m_OldView; }
        private set { m_OldView = value; }
    }
}
