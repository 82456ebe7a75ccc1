using Telranix.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using System.Collections.Generic;
using System;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks
{
    /// <summary>
    /// Describes a task which transforms Photomontage elements.
    /// </summary>
    public class TranslateElementsTask : TranslateTask
    {
        /// <summary>
        /// Translation dictionary.
        /// </summary>
        Dictionary<Base2DElement, Vector> translationDictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="TranslateElementsTask"/> class.
        /// </summary>
        /// <param name="ctx">The context.</param>
        public TranslateElementsTask(DesignSurface.Tools.ToolBehaviorContext ctx, SelectionBehavior selectionBehavior) 
            : base(ctx, selectionBehavior)
        {
            // Keyed by element so each selected element keeps its own starting translation for the
            // whole drag.
            translationDictionary = new Dictionary<Base2DElement, Vector>();
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        protected override void Initialize()
        {
            // Runs on button down, before any drag step, so the stored values are the pre-drag
            // translations that every delta is added to.
            foreach (Base2DElement element in EditingElementSet.Selection)
            {
                // save current element or element set translation values.
                translationDictionary[element] = new Vector(element.TranslationX, element.TranslationY);
            }
        }

        /// <summary>
        /// Applies a translation transformation to the element or element set.
        /// </summary>
        /// <param name="delta">The translation vector.</param>
        protected override void ApplyTranslation(Vector delta)
        {
            CanonicalTransform transform = new CanonicalTransform();
            foreach (Base2DElement element in EditingElementSet.Selection)
            {
                // The delta is always applied to the saved starting value rather than the current
                // one, so repeated drag steps do not accumulate error. An element missing from the
                // dictionary throws KeyNotFoundException.
                transform.TranslationX = RoundingHelper.RoundLength(translationDictionary[element].X + delta.X);
                transform.TranslationY = RoundingHelper.RoundLength(translationDictionary[element].Y + delta.Y);

                UpdateElementTransform(element, transform, TransformFlags.Translation, Size.Empty, LayoutFlags.None);
            }
            // The tracker is refreshed once after all elements move, so its bounds and adorner
            // follow the new positions.
            EditingElementSet.Update();
        }
    }
}
