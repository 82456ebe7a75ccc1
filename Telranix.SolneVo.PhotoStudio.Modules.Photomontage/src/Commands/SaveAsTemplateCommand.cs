/*
 * Saves the current document as a template file in a user-chosen location, after checking that the
 * page can serve as a template. The check runs only when the root's first child is a page node. It
 * rejects more than one cutout placeholder, or any in-memory image without a path. The first
 * failure found is shown in a dialog and the save is abandoned. After a successful save the
 * template data source is reloaded, so the new file appears in the template list.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class SaveAsTemplateCommand : PhotomontageCommand
    {
        #region Constructor

        public SaveAsTemplateCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Overrides

        public override void Execute(object parameter)
        {
            string initialDirectory = Path.Combine(DirectoryHelper.ModulesDirectory, "Photomontage", "Assets", "Templates");


            string errorMessage = null;

            // If the first child is not a page node, no validation runs and the save dialog opens
            // directly.
            if (Document.RootNode.Children[0] is PageDocumentNode root)
            {
                // Zero or one placeholder is accepted; only two or more fail.
                if (root.Children.OfType<Base2DDocumentNode>().Count(N => N.IsCutoutPlaceholder) > 1)
                {
                    errorMessage = "The document must contains only one placeholder element.";
                }

                // This runs only when the placeholder check passed, so at most one message is ever
                // reported.
                if (errorMessage == null)
                {
                    // A MemoryImageDocumentNode with a null Path has no file behind it, so such an
                    // image cannot be written into a template.
                    if (root.Children.OfType<MemoryImageDocumentNode>().Any(N => N.Path == null))
                    {
                        errorMessage = "You cannot save a template that contains an image that come from another module.";
                    }
                }

                if (errorMessage != null)
                {
                    ContentDialog.Show(Application.Current.MainWindow, errorMessage, "Invalid Template", MessageBoxButton.OK);
                    return;
                }
            }

            SaveFileDialog dlg = new SaveFileDialog
            {
                InitialDirectory = initialDirectory,
                Filter = "Template Files|*.zip;*.tpl"

            };

            // ShowDialog returns a nullable bool, and false or null means the user cancelled, so
            // nothing is saved or reloaded.
            if (dlg.ShowDialog() == true)
            {
                Document.SaveAsTemplate(dlg.FileName);
                TemplateDataSource.Reload();
            }
        }

        #endregion

    }
}
