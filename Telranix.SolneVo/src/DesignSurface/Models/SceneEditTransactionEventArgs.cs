using System;

namespace Telranix.SolneVo.DesignSurface.Models
{
    /// <summary>
    /// Event args passed to design environment when a <see cref="SceneEditTransaction"/> is created
    /// </summary>
    public class SceneEditTransactionEventArgs : EventArgs
    {
        #region Constructor

        /// <summary>
        /// Creates a instance of <see cref="SceneEditTransactionEventArgs"/> class
        /// </summary>
        /// <param name="transaction">
        /// <see cref="SceneEditTransaction"/> being created
        /// </param>
        /// <param name="designerShouldListen">
        /// Specifies if designer should listen to document changes or not
        /// </param>
        public SceneEditTransactionEventArgs(SceneEditTransaction transaction, bool designerShouldListen)
        {
            // Both values are fixed at construction. The private setters stop handlers from
            // changing them.
            this.Transaction = transaction;
            // The designerShouldListen parameter is stored as DesignSurfaceAware. Both names refer
            // to the same flag.
            this.DesignSurfaceAware = designerShouldListen;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the <see cref="SceneEditTransaction"/> being created
        /// </summary>
        public SceneEditTransaction Transaction
        {
            get;
            private set;
        }

        /// <summary>
        /// Specifies if designer should listen to document changes or not
        /// </summary>
        public bool DesignSurfaceAware
        {
            get;
            private set;
        }

        #endregion
    }
}
