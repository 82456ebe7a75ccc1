/*
 * Moves the inner elements of a selection of three or more sideways so their left edges are evenly
 * spaced between the smallest and largest left edge, and those two end elements stay put. Each
 * move is recorded as a TranslationX undo unit in the transaction that DistributeCommand supplies.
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
    public class DistributeLeftCommand : DistributeCommand
    {
        public DistributeLeftCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        protected override string UndoDescription
        {
            get
            {
                return Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable.UndoUnit_DistributeLeft;
            }
        }

        protected override void DistributeElements(ISceneEditTransaction transaction, List<SceneElement> selectedChildren)
        {
            // Sorting by left edge makes indices 0 and Count-1 the fixed endpoints.
            selectedChildren.Sort(new ElementComparer());
            double min, max;

            min = (selectedChildren[0] as Base2DElement).GetBoundsInParent().Left;
            max = (selectedChildren[selectedChildren.Count - 1] as Base2DElement).GetBoundsInParent().Left;
            for (int i = 1; i < selectedChildren.Count - 1; i++)
            {
                var element = selectedChildren[i] as Base2DElement;
                var bounds = element.GetBoundsInParent();
                // The offset is the target minus the current left edge, and it is added to
                // TranslationX. For example, lefts 0, 5, 8 and 30 give a step of 10, so i=1 moves
                // by +5 and i=2 by +12.
                var offset = min + (max - min) / (selectedChildren.Count - 1) * i - bounds.Left;
                var newX = Telranix.Core.RoundingHelper.RoundLength(element.TranslationX + offset);
                transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, element.DocumentNode, "TranslationX", element.TranslationX, newX));
            }
        }

        /// <summary>
        /// Orders elements by the left of their bounds in the parent. The casts throw for elements
        /// that are not Base2DElement.
        /// </summary>
        public class ElementComparer : IComparer<SceneElement>
        {
            public int Compare(SceneElement x, SceneElement y)
            {
                var e1 = ((Base2DElement)x).GetBoundsInParent();
                var e2 = ((Base2DElement)y).GetBoundsInParent();
                return e1.Left.CompareTo(e2.Left);
            }
        }
    }
}
