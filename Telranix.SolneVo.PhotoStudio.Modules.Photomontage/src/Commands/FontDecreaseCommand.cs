/*
 * Shrinks the font of every selected rich-text element by calling ApplyFontSize with 10 and
 * DecreaseByPercentageValue on each. The command is available only when the selection holds at
 * least one RichTextElement.
 */
using System;
using System.Linq;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class FontDecreaseCommand : PhotomontageCommand
    {
        public FontDecreaseCommand(PhotomontageViewModel vm)
            : base(vm)
        {
            // CanExecuteChanged is raised on each selection change so the enabled state follows
            // the selection; DisposeManagedResources removes this handler.
            vm.SelectionChanged += VmOnSelectionChanged;
        }

        void VmOnSelectionChanged(object arg1, EventArgs arg2)
        {
            base.OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            ViewModel.SelectionChanged -= VmOnSelectionChanged;
            base.DisposeManagedResources();
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;
            return ViewModel.ElementSelectionSet.Selection.Any((SceneElement e) => e is RichTextElement);
        }

        public override void Execute(object parameter)
        {
            // OfType skips elements that are not RichTextElement, and ToList fixes the set of
            // items the loop resizes.
            var textItems = ViewModel.ElementSelectionSet.Selection.OfType<RichTextElement>().ToList();
            var count = textItems.Count;
            for (var i = 0; i < count; i++)
            {
                var textItem = textItems[i];
                textItem.ApplyFontSize(10, PropertyValueAction.DecreaseByPercentageValue);
            }
        }
    }
}
