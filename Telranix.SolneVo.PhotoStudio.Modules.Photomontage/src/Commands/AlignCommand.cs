/*
 * Moves every selected element other than the primary so that one edge or center of its bounding
 * box lines up with the primary's, and records each move as an undoable translation edit.
 * Subclasses supply only GetOffset, which turns the two boxes into a shift, and UndoDescription,
 * which labels the transaction. Execute handles the selection walk, the tolerance check, rounding
 * and the undo units.
 */
using System;
using System.Windows;
using Telranix.Core;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public abstract class AlignCommand : PhotomontageCommand
    {
        public AlignCommand(PhotomontageViewModel vm) : base(vm)
        {
        }

        public void OnSelectionChanged(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            // At least two elements are needed: the primary, which stays put, and one element to
            // move.
            return ViewModel.ElementSelectionSet.Count >= 2;
        }

        public sealed override void Execute(object parameter)
        {
            // The primary's bounds are read once before the loop, since the primary itself is
            // never moved.
            Base2DElement primaryElement = ViewModel.ElementSelectionSet.PrimarySelection as Base2DElement;
            Rect primaryBoundingBox = primaryElement.GetBoundsInParent();

            using (ISceneEditTransaction transaction = ViewModel.Document.CreateEditTransaction(UndoDescription))
            {
                // The foreach casts each selected item to Base2DElement, so the selection is
                // expected to hold only such elements.
                foreach (Base2DElement element in ViewModel.ElementSelectionSet.Selection)
                {
                    if (element != primaryElement)
                    {
                        Rect elementBoundingBox = element.GetBoundsInParent();
                        Point offset = GetOffset(primaryBoundingBox, elementBoundingBox);
                        // An element already within Tolerances.DistanceTolerance on both axes gets
                        // no undo units, so an aligned selection adds nothing to the transaction.
                        if ((System.Math.Abs(offset.X) > Tolerances.DistanceTolerance) || (System.Math.Abs(offset.Y) > Tolerances.DistanceTolerance))
                        {
                            double newValueX = RoundingHelper.RoundLength(element.TranslationX + offset.X);
                            double newValueY = RoundingHelper.RoundLength(element.TranslationY + offset.Y);
                            // Each moved element gets two units, one per axis, and each unit holds
                            // the old and new translation values so undo can restore them.
                            transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(
                                ViewModel, element.DocumentNode, nameof(element.TranslationX), element.TranslationX, newValueX));
                            transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(
                                ViewModel, element.DocumentNode, nameof(element.TranslationY), element.TranslationY, newValueY));
                        }
                    }
                }
                transaction.Commit(true);
            }

            // This runs after the transaction has been committed and disposed.
            ViewModel.RefreshSelection();
        }

        protected abstract Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox);

        protected abstract string UndoDescription
        {
            get;
        }
    }
}
