/*
 * Duplicates every selected element a given number of times into the active insertion point and
 * makes the copies the new selection. Each element is serialised to XAML once and parsed again for
 * each copy, so copies share no objects with the original or with each other. Each copy is
 * recorded as its own undo unit inside one edit transaction. Selection changes raise
 * CanExecuteChanged, so the command is enabled only while something is selected.
 */
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using System.Windows.Markup;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class DuplicateCommand : PhotomontageCommand
    {
        public DuplicateCommand(PhotomontageViewModel vm) : base(vm)
        {
            // Subscribed here and removed in DisposeManagedResources, so the selection set does
            // not keep a disposed command alive through this handler.
            ViewModel.ElementSelectionSet.Changed += ElementSelectionSet_Changed;
        }

        private void ElementSelectionSet_Changed(object a, EventArgs b)
        {
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            ViewModel.ElementSelectionSet.Changed -= ElementSelectionSet_Changed;
            base.DisposeManagedResources();
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;
            return !ViewModel.ElementSelectionSet.IsEmpty;
        }

        public override void Execute(object parameter)
        {
            // The copy count defaults to 1. A string parameter goes through int.Parse, which
            // throws on non-numeric text, and an int parameter is used as is.
            int iCopies = 1;

            if (parameter != null)
            {
                if (parameter is string str)
                    iCopies = int.Parse(str);
                else if (parameter is int int32)
                    iCopies = int32;
            }

            using (var tx = ViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_Duplicate))
            {
                // The selection is copied into a list before it is cleared, so the loop still sees
                // the elements that were selected.
                var lElm = ViewModel.ElementSelectionSet.Selection.ToList();
                
                ViewModel.ElementSelectionSet.Clear(true); // Clear selection!

                var lSelect = new List<SceneElement>();

                foreach (var elm in lElm)
                {
                    // Deep Copy DocumentNodes: 
                    string nodeXaml = XamlWriter.Save(elm.DocumentNode);

                    // Paste XAML. Add new element.
                    for (int idCopies = 0; idCopies < iCopies; ++idCopies)
                    {
                        // Create different copy from same XAML to have all unique instances.
                        var documentNode = XamlReader.Parse(nodeXaml) as DocumentNode;
                        (documentNode as Base2DDocumentNode).RenderTransform.TranslationX += 10;
                        (documentNode as Base2DDocumentNode).RenderTransform.TranslationY += 10;
                       
                        // Every copy of an element gets the same +10,+10 shift from the original's
                        // translation, so three copies of one element land on the same spot.
                        var sceneElement = ViewModel.GetSceneElement(documentNode);

                        lSelect.Add(sceneElement);

                        // The index is the insertion point's child count, read again on each pass,
                        // so each undo unit targets the end of the children with no old node and
                        // the copy as the new one.
                        int iIndex = ViewModel.ActiveSceneInsertionPoint.Children.Count;
                        tx.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(
                            ViewModel, 
                            ViewModel.ActiveSceneInsertionPoint.DocumentNode, 
                            iIndex, 
                            null, 
                            sceneElement.DocumentNode));
                    }
                }

                // The last copy made is passed as the second argument to SetSelection.
                ViewModel.ElementSelectionSet.SetSelection(lSelect, lSelect[lSelect.Count - 1]);
                tx.Commit(true);
            }
        }
    }
}
