/*
 * Moves the inner elements of a selection of three or more vertically so their top edges are
 * evenly spaced between the smallest and largest top, and the elements at both ends are not
 * touched. Every change becomes a TranslationY undo unit in the transaction that DistributeCommand
 * opens and commits.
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
    public class DistributeTopCommand : DistributeCommand
    {
        public DistributeTopCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        protected override string UndoDescription
        {
            get
            {
                return Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable.UndoUnit_DistributeTop;
            }
        }

        protected override void DistributeElements(ISceneEditTransaction transaction, List<SceneElement> selectedChildren)
        {
            // After sorting by top edge, index 0 and the last index are the fixed endpoints.
            selectedChildren.Sort(new ElementComparer());
            double min, max;

            min = (selectedChildren[0] as Base2DElement).GetBoundsInParent().Top;
            max = (selectedChildren[selectedChildren.Count - 1] as Base2DElement).GetBoundsInParent().Top;
            for (int i = 1; i < selectedChildren.Count - 1; i++)
            {
                var element = selectedChildren[i] as Base2DElement;
                var bounds = element.GetBoundsInParent();

                // For example, tops 0, 40, 45 and 60 give a step of 20. At i=1 the target is 20,
                // so the offset is -20. At i=2 the target is 40, so the offset is -5.
                var offset = min + (max - min) / (selectedChildren.Count - 1) * i - bounds.Top;
                var newY = Telranix.Core.RoundingHelper.RoundLength(element.TranslationY + offset);

                // A unit is added for every inner element, including one whose offset is 0.
                transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, element.DocumentNode, "TranslationY", element.TranslationY, newY));
            }
        }

        public class ElementComparer : IComparer<SceneElement>
        {
            public int Compare(SceneElement x, SceneElement y)
            {
                var e1 = ((Base2DElement)x).GetBoundsInParent();
                var e2 = ((Base2DElement)y).GetBoundsInParent();
                return e1.Top.CompareTo(e2.Top);
            }
        }
    }
}
