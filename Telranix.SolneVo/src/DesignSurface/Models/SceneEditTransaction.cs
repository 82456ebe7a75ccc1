using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;

namespace Telranix.SolneVo.DesignSurface.Models
{
    /// <summary>
    /// Represents a transaction in a <see cref="SceneDocument"/>
    /// </summary>
    public class SceneEditTransaction : DisposableObject, ISceneEditTransaction
    {
        private SceneDocument document;
        private IUndoTransaction undoTransaction;

        #region Constructor

        /// <summary>
        /// Creates a transaction
        /// </summary>
        /// <remarks>
        /// This constructor is for internal use only and instances of this class can be created
        /// only by <see cref="SceneDocument">SceneDocument </see> itself
        /// </remarks>
        /// <param name="document">
        /// The <see cref="SceneDocument">SceneDocument</see> instance owning the transaction
        /// </param>
        /// <param name="undo">
        /// The <see cref="IUndoTransaction"/> associated with the transaction
        /// </param>
        internal SceneEditTransaction(SceneDocument document, IUndoTransaction undo)
        {
            this.document = document;
            this.undoTransaction = undo;

            // Every transaction announces itself to its document as soon as it is built, before
            // the caller can add any undo unit.
            document.OnCreateNewEditTransaction(true, this);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the <see cref="IUndoUnitContainer">undo unit container</see> associated with this
        /// transaction
        /// </summary>
        public IUndoUnitContainer Container
        {
            // This is null once the transaction has been committed or canceled, because both clear
            // the undo transaction.
            get { return this.undoTransaction != null ? this.undoTransaction.Container : null; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// User defined cleanup processing
        /// </summary>
        protected override void DisposeManagedResources()
        {
            // Disposing a transaction that was neither committed nor canceled cancels it and
            // notifies the document.
            if (this.undoTransaction != null)
            {
                Cancel(true);
            }

            base.DisposeManagedResources();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Commits this transaction.
        /// </summary>
        public void Commit(bool notifyDocument = true, bool mergeUndoUnitsWithPreceding = false)
        {
            if (this.undoTransaction != null)
            {
                // The completing hook runs while the undo transaction is still open. The field is
                // cleared before the completed hook, so a repeated Commit, Cancel or Dispose does
                // nothing.
                document.OnCompletingEditTransaction(notifyDocument, this);
                this.undoTransaction.Commit(mergeUndoUnitsWithPreceding);
                this.undoTransaction = null;
                document.OnCompletedEditTransaction(notifyDocument, this);
            }
        }

        /// <summary>
        /// Cancels this transaction.
        /// </summary>
        public void Cancel(bool notifyDocument = true)
        {
            if (this.undoTransaction != null)
            {
                // Unlike Commit, no hook runs before the undo transaction is canceled.
                this.undoTransaction.Cancel();
                this.undoTransaction = null;
                document.OnCanceledEditTransaction(notifyDocument, this);
            }
        }

        /// <summary>
        /// Update this transaction
        /// </summary>
        public void Update()
        {
            // This runs whether or not the transaction is still open.
            document.OnUpdatedEditTransaction();
        }

        /// <summary>
        /// Adds an undo unit to this transaction
        /// </summary>
        /// <param name="undoUnit">
        /// The undo unit to add
        /// </param>
        public void AddUndoUnit(IUndoUnit undoUnit)
        {
            // The unit goes through the document rather than straight to the undo transaction.
            this.document.AddUndoUnit(undoUnit);
        }

        #endregion
    }
}
