/*
 * Spaces three or more selected elements so the horizontal centers of their bounds fall at equal
 * intervals along X, leaving the elements with the leftmost and rightmost centers in place. Only
 * TranslationX of the inner elements changes, and each change is added to the caller's edit
 * transaction as an undo unit.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class DistributeHorizontalCentersCommand : DistributeCommand
    {
        public DistributeHorizontalCentersCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        protected override string UndoDescription
        {
            get
            {
                return Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable.UndoUnit_DistributeHorizontalCenters;
            }
        }

        protected override void DistributeElements(ISceneEditTransaction transaction, List<SceneElement> selectedChildren)
        {
            selectedChildren.Sort(new ElementComparer());
            double min, max;

            // After sorting, the first and last centers give the fixed span, and the loop skips
            // both ends.
            min = (selectedChildren[0] as Base2DElement).GetBoundsInParent().Center().X;
            max = (selectedChildren[selectedChildren.Count - 1] as Base2DElement).GetBoundsInParent().Center().X;
            for (int i = 1; i < selectedChildren.Count - 1; i++)
            {
                var element = selectedChildren[i] as Base2DElement;
                var bounds = element.GetBoundsInParent();

                // For example, centers 0, 50, 60 and 90 give a step of 30. At i=1 the target is
                // 30, so the element shifts by -20. At i=2 the target is 60, so the offset is 0.
                var offset = min + (max - min) / (selectedChildren.Count - 1) * i - bounds.Center().X;
                var newX = Telranix.Core.RoundingHelper.RoundLength(element.TranslationX + offset);

                transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, element.DocumentNode, "TranslationX", element.TranslationX, newX));
            }
        }

        /// <summary>
        /// Compares the X of each element's bounds center. Ties keep no guaranteed order after
        /// List.Sort.
        /// </summary>
        public class ElementComparer : IComparer<SceneElement>
        {
            public int Compare(SceneElement x, SceneElement y)
            {
                var e1 = ((Base2DElement)x).GetBoundsInParent();
                var e2 = ((Base2DElement)y).GetBoundsInParent();
                return e1.Center().X.CompareTo(e2.Center().X);
            }
        }
    }
}
