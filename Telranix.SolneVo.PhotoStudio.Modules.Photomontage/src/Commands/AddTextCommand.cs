/*
 * Adds one rich-text element to the active insertion point, sized to fit a placeholder text inside
 * the middle half of that parent, and then selects it. The placeholder is measured with WPF
 * FormattedText and fitted into a centred rectangle. The ratio between fitted and measured width
 * sets the font size written into the static default XAML before the element is created. The new
 * element is nudged diagonally until it no longer sits exactly on an existing text element of the
 * same size. All edits run inside one edit transaction labelled with the add-text undo string and
 * are committed at the end.
 */
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Ink;
using Telranix.SolneVo.Core.Undo;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class AddTextCommand : PhotomontageCommand
    {
        public AddTextCommand(PhotomontageViewModel vm) : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;
            return true;
        }

        public override void Execute(object parameter)
        {
            using (var tx = ViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_AddText))
            {
                // Get current group size
                Base2DElement parent = ViewModel.ActiveSceneInsertionPoint as Base2DElement;

                // Measures the placeholder at 14 pt and 96 DPI, wrapped at 200 units; only its
                // Width and Height are used below.
                var sampleText = new FormattedText(
                                    StringTable.ClickHereToEditText,
                                    System.Threading.Thread.CurrentThread.CurrentUICulture,
                                    FlowDirection.LeftToRight,
                                    new Typeface("Segoe UI"),
                                    14,
                                    Brushes.Black,
                                    96);
                sampleText.MaxTextWidth = 200;

                // Scale Text size inside PhotoPost design area
                Point pt = new Point(parent.Width * 0.25, parent.Height * 0.25);
                // The target box starts at a quarter of the parent's width and height and is half
                // its size, so an 800×600 parent gives a 400×300 box at (200,150).
                Size size = new Size(parent.Width * 0.5, parent.Height * 0.5);
                Rect rect = new Rect(new Point(pt.X, pt.Y), size);
                // The measured text extent, rounded up after adding 0.5, is fitted into that box
                // with uniform stretch, and bounds is the resulting rectangle used for size and
                // position.
                var bounds = rect.GetStretchedBounds(
                    new Rect(0, 0, Math.Ceiling(sampleText.Width + 0.5), Math.Ceiling(sampleText.Height + 0.5)), 
                    Stretch.Uniform);

                var adds = new List<SceneElement>();

                // Multiply size by default Font size, save XAML with those constants
                double size_by_2 = 14 * (bounds.Width / Math.Ceiling(sampleText.Width + 0.5));
                // The font size scales 14 by fitted width over measured width: a bounds 400 wide
                // and a measured width of 180 give ceil(180.5)=181 and 14*400/181≈30.9, passed to
                // AdjustFontSize as a factor of the initial font size. DefaultXaml is static, so
                // this value stays set after the command ends.
                RichTextDocumentNode.DefaultXaml = TextControl.AdjustFontSize(
                    RichTextDocumentNode.InitialXaml, size_by_2 / RichTextDocumentNode.InitialFontSize, PropertyValueAction.ScaleValue, 1 / 300.0, 1638);

                // Find other Label Elements with same Size
                List<RichTextElement> exist = ViewModel.ActiveSceneInsertionPoint.Children.OfType<RichTextElement>().Where(t => t.Width.IsClose(bounds.Width) && t.Height.IsClose(bounds.Height)).ToList();

                // Size of Label element is really equal Text extents. (has white space on right side and bottom)
                // Not loose text out of its container.. Hack for the beginning.
                double offsetX = Math.Min(bounds.Width, bounds.Height);
                // Only existing text elements with the same width and height as bounds are
                // checked. Each hit moves bounds down and right by the smaller side, so a 400×100
                // box at (200,150) moves to (300,250), and the check repeats until that spot is
                // free.
                while (exist.Any(t => t.TranslationX.IsClose(bounds.X) && t.TranslationY.IsClose(bounds.Y)))
                {
                    bounds.X += offsetX;
                    bounds.Y += offsetX;
                }
                var newRichText = ViewModel.CreateSceneElement(
                    ViewModel.ActiveSceneInsertionPoint, typeof(RichTextDocumentNode), -1) as RichTextElement;
                if (newRichText != null)
                {
                    // Size and position come from bounds after the nudging loop, and IsCustom is
                    // set on the underlying document node.
                    newRichText.Width = bounds.Width;
                    newRichText.Height = bounds.Height;
                    newRichText.TranslationX = bounds.X;
                    newRichText.TranslationY = bounds.Y;

                    var docNodeR = newRichText.DocumentNode as RichTextDocumentNode;
                    docNodeR.IsCustom = true;

                    adds.Add(newRichText);
                }

                // The previous selection is cleared before the new element becomes the selection,
                // passed with itself as the second argument.
                ViewModel.ElementSelectionSet.Clear(true);
                ViewModel.ElementSelectionSet.SetSelection(adds, adds[adds.Count - 1]);

                // Commit is reached only if every step above completes.
                tx.Commit(true);
            }
        }
    }
}
