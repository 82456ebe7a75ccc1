/*
 * Spaces three or more selected elements so the vertical centers of their bounds fall at equal
 * intervals along Y, keeping the elements with the highest and lowest centers fixed. Only
 * TranslationY of the inner elements is changed, and each change is recorded as an undo unit in
 * the caller's edit transaction.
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
    public class DistributeVerticalCentersCommand : DistributeCommand
    {
        public DistributeVerticalCentersCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        protected override string UndoDescription
        {
            get
            {
                return Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable.UndoUnit_DistributeVerticalCenters;
            }
        }

        protected override void DistributeElements(ISceneEditTransaction transaction, List<SceneElement> selectedChildren)
        {
            selectedChildren.Sort(new ElementComparer());
            double min, max;

            // The span comes from the center Y of the first and last sorted elements.
            min = (selectedChildren[0] as Base2DElement).GetBoundsInParent().Center().Y;
            max = (selectedChildren[selectedChildren.Count - 1] as Base2DElement).GetBoundsInParent().Center().Y;
            for (int i = 1; i < selectedChildren.Count - 1; i++)
            {
                var element = selectedChildren[i] as Base2DElement;
                var bounds = element.GetBoundsInParent();

                // The division by Count-1 is reached only when the loop runs, which needs at least
                // three elements. For example, centers 10, 12, 14 and 40 give a step of 10, so i=1
                // moves by +8 and i=2 by +16.
                var offset = min + (max - min) / (selectedChildren.Count - 1) * i - bounds.Center().Y;
                var newY = Telranix.Core.RoundingHelper.RoundLength(element.TranslationY + offset);

                transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, element.DocumentNode, "TranslationY", element.TranslationY, newY));
            }
        }

        /// <summary>
        /// Compares the Y of each element's bounds center. Ties keep no guaranteed order.
        /// </summary>
        public class ElementComparer : IComparer<SceneElement>
        {
            public int Compare(SceneElement x, SceneElement y)
            {
                var e1 = ((Base2DElement)x).GetBoundsInParent();
                var e2 = ((Base2DElement)y).GetBoundsInParent();
                return e1.Center().Y.CompareTo(e2.Center().Y);
            }
        }
    }
}
