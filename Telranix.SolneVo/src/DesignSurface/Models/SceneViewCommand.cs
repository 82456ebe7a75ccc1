/*
 * Base for commands bound to a SceneView: it keeps the view handed to its constructor, always
 * reports itself executable, and drops the view on disposal. Subclasses read the view through the
 * SceneView property, which goes through ThrowIfDisposed first.
 */
using Telranix.SolneVo.Documents.Commands;
using System;
using Telranix.SolneVo.DesignSurface.Views;

namespace Telranix.SolneVo.DesignSurface.Models
{
    public abstract class SceneViewCommand : Command, IDisposable
    {
        #region Members

        private SceneView m_view;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneViewCommand"/> class.
        /// </summary>
        /// <param name="view">The scene view.</param>
        protected SceneViewCommand(SceneView view)
        {
            m_view = view;
        }

        #endregion

        #region Command

        public override bool CanExecute(Object parameter)
        {
            // No precondition here, unlike SceneCommand, which refuses while an undo or redo is in
            // progress.
            return true;
        }

        #endregion

        #region IDisposable

        protected override void DisposeManagedResources()
        {
            // The reference is dropped before the base disposal runs.
            m_view = null;
            base.DisposeManagedResources();
        }

        #endregion

        #region Helpers

        protected SceneView SceneView
        {
            get
            {
                ThrowIfDisposed("SceneView");
                return m_view;
            }
        }

        #endregion
    }
}
