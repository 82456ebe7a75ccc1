/*
 * Spaces three or more selected elements so their bottom edges fall at equal intervals, while the
 * elements with the lowest and highest bottom stay where they are. DistributeCommand opens the
 * edit transaction and passes in a copy of the selection. This class sorts that copy by bottom
 * edge and records one TranslationY change per inner element as an undo unit.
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
    public class DistributeBottomCommand : DistributeCommand
    {
        public DistributeBottomCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        protected override string UndoDescription
        {
            get
            {
                return Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable.UndoUnit_DistributeBottom;
            }
        }

        protected override void DistributeElements(ISceneEditTransaction transaction, List<SceneElement> selectedChildren)
        {
            // Sorting puts the smallest and largest bottom edges at the two ends. List.Sort is not
            // stable, so elements with equal bottoms may come out in any order.
            selectedChildren.Sort(new ElementComparer());
            double min, max;

            min = (selectedChildren[0] as Base2DElement).GetBoundsInParent().Bottom;
            max = (selectedChildren[selectedChildren.Count - 1] as Base2DElement).GetBoundsInParent().Bottom;
            for (int i = 1; i < selectedChildren.Count - 1; i++)
            {
                var element = selectedChildren[i] as Base2DElement;
                var bounds = element.GetBoundsInParent();

                // The target bottom is min plus i equal steps. For example, bottoms 10, 15, 40 and
                // 70 give a step of 20, so the element at i=1 aims for 30 and moves by 15.
                var offset = min + (max - min) / (selectedChildren.Count - 1) * i - bounds.Bottom;
                var newY = Telranix.Core.RoundingHelper.RoundLength(element.TranslationY + offset);

                transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, element.DocumentNode, "TranslationY", element.TranslationY, newY));
            }
        }

        /// <summary>
        /// Orders elements by the bottom of their bounds in the parent. The casts throw for any
        /// element that is not a Base2DElement.
        /// </summary>
        public class ElementComparer : IComparer<SceneElement>
        {
            public int Compare(SceneElement x, SceneElement y)
            {
                var e1 = ((Base2DElement)x).GetBoundsInParent();
                var e2 = ((Base2DElement)y).GetBoundsInParent();
                return e1.Bottom.CompareTo(e2.Bottom);
            }
        }
    }
}
