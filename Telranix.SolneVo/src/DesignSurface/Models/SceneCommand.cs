using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.Documents.Commands;
using System;

namespace Telranix.SolneVo.DesignSurface.Models
{
    /// <summary>
    /// Base class for <see cref="Command"/> related to <see cref="SceneViewModel"/>.
    /// </summary>
    public abstract class SceneCommand : Command, IDisposable
    {
        #region Members

        private SceneViewModel m_vm;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneCommand"/> class.
        /// </summary>
        /// <param name="vm">The view model.</param>
        protected SceneCommand(SceneViewModel vm)
        {
            m_vm = vm;
        }

        #endregion

        #region Command

        public override bool CanExecute(object parameter)
        {
            // No scene command can run while the document is undoing or redoing; derived commands
            // add their own conditions on top of this.
            return (!ViewModel.Document.IsUndoingOrRedoing);
        }

        #endregion

        #region IDisposable

        protected override void DisposeManagedResources()
        {
            // The view model reference is dropped before the base disposal runs.
            m_vm = null;
            base.DisposeManagedResources();
        }

        #endregion

        #region Helpers

        protected SceneViewModel ViewModel
        {
            get
            {
                // After disposal this throws instead of returning the cleared reference.
                ThrowIfDisposed("ViewModel");
                return m_vm;
            }
        }

        #endregion
    }
}
