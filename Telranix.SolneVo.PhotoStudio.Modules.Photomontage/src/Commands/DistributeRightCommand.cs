/*
 * Moves the inner elements of a selection of three or more sideways so their right edges are
 * evenly spaced between the smallest and largest right edge, and the two end elements keep their
 * place. Each change is added as a TranslationX undo unit to the transaction opened by
 * DistributeCommand.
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
    public class DistributeRightCommand : DistributeCommand
    {
        public DistributeRightCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        protected override string UndoDescription
        {
            get
            {
                return Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable.UndoUnit_DistributeRight;
            }
        }

        protected override void DistributeElements(ISceneEditTransaction transaction, List<SceneElement> selectedChildren)
        {
            selectedChildren.Sort(new ElementComparer());
            double min, max;

            // min and max are read once before the loop, and the loop bounds mean the two endpoint
            // elements are never moved.
            min = (selectedChildren[0] as Base2DElement).GetBoundsInParent().Right;
            max = (selectedChildren[selectedChildren.Count - 1] as Base2DElement).GetBoundsInParent().Right;
            for (int i = 1; i < selectedChildren.Count - 1; i++)
            {
                var element = selectedChildren[i] as Base2DElement;
                var bounds = element.GetBoundsInParent();

                // For example, rights 100, 110, 160 and 190 give a step of 30. At i=1 the target
                // is 130, so the offset is +20. At i=2 the target is 160, so the offset is 0.
                var offset = min + (max - min) / (selectedChildren.Count - 1) * i - bounds.Right;
                var newX = Telranix.Core.RoundingHelper.RoundLength(element.TranslationX + offset);

                transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, element.DocumentNode, "TranslationX", element.TranslationX, newX));
            }
        }

        /// <summary>
        /// Orders elements by the right of their bounds in the parent. Equal right edges have no
        /// fixed order.
        /// </summary>
        public class ElementComparer : IComparer<SceneElement>
        {
            public int Compare(SceneElement x, SceneElement y)
            {
                var e1 = ((Base2DElement)x).GetBoundsInParent();
                var e2 = ((Base2DElement)y).GetBoundsInParent();
                return e1.Right.CompareTo(e2.Right);
            }
        }
    }
}
