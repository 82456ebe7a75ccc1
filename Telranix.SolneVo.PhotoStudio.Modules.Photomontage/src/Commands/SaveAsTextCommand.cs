/*
 * Saves the selected rich text as a .txt file that holds its XAML, together with a PNG thumbnail
 * written next to it. CanExecute allows exactly one selected element that is rich text or a group.
 * Execute temporarily gives the node an identity transform, so both the XAML and the thumbnail are
 * free of the element's position, rotation or scale. It then serializes the node, renders it
 * off-screen into a bitmap and writes both files. On any failure it deletes whatever was written.
 * The original transform is restored in every case.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class SaveAsTextCommand : PhotomontageCommand
    {
        #region Constructor

        public SaveAsTextCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Overrides

        public override bool CanExecute(object parameter)
        {
            // A group passes this test, yet Execute below writes nothing unless the node behind
            // the selection is a RichTextDocumentNode.
            return base.CanExecute(parameter) && ViewModel.ElementSelectionSet.Count == 1 &&
                   (ViewModel.ElementSelectionSet.PrimarySelection is RichTextElement ||
                    ViewModel.ElementSelectionSet.PrimarySelection is GroupElement);
        }

        public override void Execute(object parameter)
        {
            string initialDirectory = Path.Combine(DirectoryHelper.ModulesDirectory, "Photomontage", "Assets", "Texts");
                
            SaveFileDialog dlg = new SaveFileDialog
            {
                InitialDirectory = initialDirectory,
                Filter = "Text Files|*.txt"

            };

            if (dlg.ShowDialog() == true)
            {
                Base2DElement element = ViewModel.ElementSelectionSet.PrimarySelection as Base2DElement;
                if (element != null)
                {
                    // Only a node behind the selection that is a rich text node is saved.
                    RichTextDocumentNode richTextDocumentNode = element.DocumentNode as RichTextDocumentNode;
                    if (richTextDocumentNode == null)
                        return;

                    // The transform is kept so that the finally block can put it back, whether the
                    // save succeeds or throws.
                    CompositeTransform prevTransform = richTextDocumentNode.RenderTransform;
                    try
                    {
                        // Serializing with the identity transform means a text reloaded later
                        // starts unrotated and unscaled at its own origin.
                        richTextDocumentNode.RenderTransform = new CompositeTransform();

                        string content = XamlWriter.Save(richTextDocumentNode);

                        FrameworkElement uiElement = richTextDocumentNode.ConvertToUIElement(null) as FrameworkElement;

                        // The element's size is rounded up before ComputeSize sees it, so 120.4 by
                        // 30.2 becomes 121 by 31; ComputeSize then turns that into the thumbnail's
                        // pixel size.
                        TextDataItem.ThumbnailSize.ComputeSize((int) Math.Ceiling(uiElement.Width), (int) Math.Ceiling(uiElement.Height), out int pixelWidth, out int pixelHeight);
                        // The Viewbox stretches the element to fill exactly the thumbnail pixel
                        // size, whatever its own size is.
                        Viewbox viewbox = new Viewbox
                        {
                            Child = uiElement,
                            Width = pixelWidth,
                            Height = pixelHeight
                        };

                        // At 96 DPI one device-independent unit equals one pixel, so the Viewbox
                        // size matches the bitmap.
                        RenderTargetBitmap render = new RenderTargetBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Default);
                        // The Viewbox is not part of any visual tree, so it must be measured and
                        // arranged by hand before Render; without layout it would render empty.
                        viewbox.Measure(new Size(render.PixelWidth, render.PixelHeight));
                        viewbox.Arrange(new Rect(0, 0, render.PixelWidth, render.PixelHeight));
                        render.Render(viewbox);

                        // Save image representation
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        BitmapFrame frame = BitmapFrame.Create(render);
                        encoder.Frames.Add(frame);

                        // The thumbnail path is the chosen file name with ThumbExtension appended,
                        // so the two files stay paired by name.
                        using (FileStream fs = new FileStream(dlg.FileName + DataItem.ThumbExtension, FileMode.Create, FileAccess.Write))
                        {
                            encoder.Save(fs);
                        }

                        // The text file is written only after the thumbnail, so a failure here
                        // still leaves a thumbnail, which the catch block removes.
                        File.WriteAllText(dlg.FileName, content);

                        // Reloading lets the text list show the new entry.
                        TextDataSource.Reload();
                    }
                    catch
                    {
                        // Any exception is swallowed here; both possible files are removed, so no
                        // half-written pair is left behind.
                        FileHelper.TryDelete(dlg.FileName, dlg.FileName + DataItem.ThumbExtension);
                    }
                    finally
                    {
                        richTextDocumentNode.RenderTransform = prevTransform;
                    }
                }
            }
        }

        #endregion
    }
}
