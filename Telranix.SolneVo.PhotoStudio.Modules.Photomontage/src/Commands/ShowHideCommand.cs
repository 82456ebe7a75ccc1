/*
 * Provides show and hide commands that set the IsVisible property of page elements, either for all
 * children of the view root or for the current selection. Each hide variant inherits its show
 * counterpart and only flips Show to false and changes the undo text. Execute records one
 * property-change undo unit per hideable element inside a single edit transaction. The commit then
 * makes the whole change one undo step.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class HideAllCommand : ShowAllCommand
    {
        #region Properties
        /// <summary>
        /// False here makes the inherited Execute write IsVisible = false to every hideable element
        /// on the page.
        /// </summary>
        public override bool Show
        {
            get
            {
                return false;
            }
        }
        #endregion Properties

        #region Constructors

        public HideAllCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Implementation

        protected override string UndoDescription
        {
            get
            {
                return StringTable.UndoUnit_HideAllObjects;
            }
        }

        #endregion
    }

    public class HideCommand : ShowCommand
    {
        #region Properties
        /// <summary>
        /// False here makes the inherited Execute write IsVisible = false to every hideable
        /// selected element.
        /// </summary>
        public override bool Show
        {
            get
            {
                return false;
            }
        }

        #endregion Properties

        #region Constructors

        public HideCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Implementation
        protected override string UndoDescription
        {
            get
            {
                return StringTable.UndoUnit_HideObjects;
            }
        }

        #endregion

    }

    /// <summary>
    /// Base for show and hide over every element of the page. Subclasses change only Show and
    /// UndoDescription.
    /// </summary>
    public class ShowAllCommand : FormatAllObjectsCommand
    {
        #region Properties

        /// <summary>
        /// Show is the target value written to IsVisible; subclasses override it rather than
        /// Execute.
        /// </summary>
        public virtual bool Show
        {
            get
            {
                return true;
            }
        }

        #endregion Properties

        #region Constructors

        public ShowAllCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Implementation

        protected virtual string UndoDescription
        {
            get
            {
                return StringTable.UndoUnit_ShowAllObjects;
            }
        }

        /// <summary>
        /// Only direct children of the view root are visited; elements nested inside them are not
        /// walked here.
        /// </summary>
        public override void Execute(object parameter)
        {
            using (ISceneEditTransaction transaction = ViewModel.Document.CreateEditTransaction(UndoDescription))
            {
                foreach (Base2DElement element in ViewModel.ViewRoot.GetChildren())
                {
                    if (element.CanHide)
                    {
                        // Each unit carries the element's current IsVisible as the old value and
                        // Show as the new one, so undo restores each element's own earlier state.
                        // Elements already in the target state still receive a unit.
                        transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this.ViewModel, element.DocumentNode, "IsVisible", element.IsVisible, this.Show));
                    }
                }
                // The transaction is committed even when no element qualified or the page was
                // empty.
                transaction.Commit(true);
            }
        }

        #endregion
    }
        
    public class ShowCommand : FormatSelectedObjectsCommand
    {
        #region Properties
        public virtual bool Show
        {
            get
            {
                return true;
            }
        }

        #endregion Properties

        #region Constructors

        public ShowCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Implementation
        /// <summary>
        /// An element counts as valid only if its visibility is the opposite of the target and it
        /// reports CanLock. Showing thus accepts only hidden elements, and hiding accepts only
        /// visible ones.
        /// </summary>
        protected override bool IsSelectedElementValid(SceneElement sceneNode)
        {
            return sceneNode.IsVisible == !this.Show && sceneNode.CanLock;
        }

        protected virtual string UndoDescription
        {
            get
            {
                return StringTable.UndoUnit_ShowObjects;
            }
        }

        /// <summary>
        /// Execute does not repeat the IsSelectedElementValid test; it filters the selection on
        /// CanHide alone.
        /// </summary>
        public override void Execute(object parameter)
        {
            SceneElementSelectionSet oSelectionSet = ViewModel.ElementSelectionSet;
            SceneDocument oSceneDocument = ViewModel.Document;

            using (ISceneEditTransaction transaction = oSceneDocument.CreateEditTransaction(UndoDescription))
            {
                foreach (Base2DElement element in oSelectionSet.Selection)
                {
                    if (element.CanHide)
                    {
                        transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this.ViewModel, element.DocumentNode, "IsVisible", element.IsVisible, this.Show));
                    }
                }
                // Committing after the loop groups all selected elements into one undo step; an
                // empty selection still commits.
                transaction.Commit(true);
            }
        }
        #endregion

    }
}
