/*
 * Pastes the document nodes returned by PasteHelper into the active insertion point and selects
 * what was pasted. Each node is recorded as an undo unit at the end of the children. CanExecute
 * follows PasteHelper.HasNodes, so the command is enabled when the clipboard holds any format that
 * helper recognises.
 */
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class PasteCommand : PhotomontageCommand
    {
        public PasteCommand(PhotomontageViewModel vm) : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;
            return PasteHelper.HasNodes;
        }

        public override void Execute(object parameter)
        {
            using (var tx = ViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_Paste))
            {
                // The selection is cleared even when the clipboard yields no nodes.
                ViewModel.ElementSelectionSet.Clear(true); // Clear selection!

                var lSelect = new List<SceneElement>();

                foreach (var nodes in PasteHelper.GetNodes())
                {
                    var sceneElement = ViewModel.GetSceneElement(nodes);

                    lSelect.Add(sceneElement);

                    int iIndex = ViewModel.ActiveSceneInsertionPoint.Children.Count;
                    tx.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(
                        ViewModel,
                        ViewModel.ActiveSceneInsertionPoint.DocumentNode,
                        iIndex,
                        null,
                        sceneElement.DocumentNode));
                }

                // This is guarded because GetNodes can return an empty list, and indexing its last
                // item would then fail.
                if (lSelect.Count > 0)
                    ViewModel.ElementSelectionSet.SetSelection(lSelect, lSelect[lSelect.Count - 1]);
                tx.Commit(true);
            }
        }
    }
}
