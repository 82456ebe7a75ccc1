/*
 * Connects the static DragAndDropManager to the photomontage scene for as long as this object
 * lives. On the drag side, a ListBoxItem holding a DataItem can start a drag, which builds a
 * stacked-thumbnail cue and sets the payload. On the drop side, only tree containers whose header
 * is a drop-target SceneElement are accepted. An accepted drop turns each dragged item into a
 * scene element, laid out in a grid centred on the drop point. All of this happens inside one edit
 * transaction, which also selects the new elements before it commits.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Linq;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Helpers;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;
using Grid = System.Windows.Controls.Grid;
using RectExtensions = System.Windows.RectExtensions;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Drawers
{
    // Implements drag and drop assets support
    internal class DragDropOperationUI : DisposableObject
    {
        /// <summary>
        /// Scene view whose view model receives dropped elements and whose DpiAwareZoomFactor
        /// converts the fixed cell size into scene units.
        /// </summary>
        PhotomontageView sceneView;
        /// <summary>
        /// Single shared generator for the random tilt and offset of drag-cue thumbnails.
        /// </summary>
        System.Random random;
        /// <summary>
        /// The four events are static on DragAndDropManager, so these handlers stay live until
        /// DisposeManagedResources removes them.
        /// </summary>
        public DragDropOperationUI(PhotomontageView a)
        {
            random = new System.Random();
            sceneView = a;
            DragAndDropManager.DragInfoEvent += OnDragInfo;
            DragAndDropManager.DragQueryEvent += OnDragQuery;
            DragAndDropManager.DropInfoEvent += OnDropInfo;
            DragAndDropManager.DropQueryEvent += OnDropQuery;
        }
        /// <summary>
        /// Detaches exactly the four handlers added in the constructor; without this a disposed
        /// instance would still react to every drag in the application.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            DragAndDropManager.DragInfoEvent -= OnDragInfo;
            DragAndDropManager.DragQueryEvent -= OnDragQuery;
            DragAndDropManager.DropInfoEvent -= OnDropInfo;
            DragAndDropManager.DropQueryEvent -= OnDropQuery;
        }
        /// <summary>
        /// Decides whether a hovered container may accept a drop: it starts rejected and becomes
        /// accepted only for a HeaderedItemsControl whose Header is a SceneElement with
        /// IsDropTarget set. OnDropInfo is stricter and needs a ContainerElement or PageElement
        /// header, so an accepted target with another header gets no elements.
        /// </summary>
        private void OnDropQuery(object sender, DragDropQueryEventArgs e)
        {
            e.QueryResult = false;
            var destinationContainer = sender as HeaderedItemsControl;
            if (destinationContainer != null)
            {
                var element = destinationContainer.Header as SceneElement;
                if (element != null && element.IsDropTarget)
                {
                    e.QueryResult = true;
                }
            }
        }
        /// <summary>
        /// Allows a drag to start only from a ListBoxItem inside a ListBox whose Content is a
        /// DataItem; for any other sender QueryResult is left as it was.
        /// </summary>
        private void OnDragQuery(object sender, DragDropQueryEventArgs e)
        {
            var item = sender as ListBoxItem;
            if (item != null)
            {
                // The ancestor search starts at the item's visual parent.
                var listBox = SharedHelpers.GetAncestorOfType<ListBox>(VisualTreeHelper.GetParent(item));
                e.QueryResult = listBox != null && item.Content is DataItem;
            }
        }
        /// <summary>
        /// Recursively flattens a drawing tree into its GeometryDrawing leaves, dropping every
        /// other drawing type. Each nested group's Transform is baked into its leaves' geometry, so
        /// a leaf two levels deep gets the inner transform first and then the outer one. The
        /// Transform of the group passed in is not applied. Leaves are changed in place by
        /// reassigning Geometry.
        /// </summary>
        private List<GeometryDrawing> GetGeometryDrawings(DrawingGroup drawingGroup)
        {
            List<GeometryDrawing> geometryDrawings = new List<GeometryDrawing>();
            foreach (var drawing in drawingGroup.Children)
            {
                var dg = drawing as DrawingGroup;
                if (dg != null)
                {
                    var gds = GetGeometryDrawings(dg);
                    // An identity transform would leave the geometry unchanged, so that rebuild is
                    // skipped.
                    if (!TransformHelper.IsIdentity(dg.Transform))
                    {
                        foreach (var gd in gds)
                        {
                            gd.Geometry = gd.Geometry.TransformGeometry(dg.Transform);
                        }
                    }
                    geometryDrawings.AddRange(gds);
                }
                else
                {
                    var gd = drawing as GeometryDrawing;
                    if (gd != null)
                    {
                        geometryDrawings.Add(gd);
                    }
                }
            }
            return geometryDrawings;
        }
        /// <summary>
        /// Runs when a drag ends over a target and creates one scene element per supported DataItem
        /// inside the destination container.
        /// </summary>
        private void OnDropInfo(object sender, DragDropEventArgs e)
        {
            // Cancelled or rejected drops leave the document untouched.
            if (e.Options.Status != DragStatus.Accepted)
            {
                return;
            }
            var scContainer = sender as HeaderedItemsControl;
            if (scContainer == null)
            {
                return;
            }
            // Uses a ContainerElement header first, then a PageElement header; any other header
            // ends the drop with no transaction opened.
            var destinationContainer = scContainer.Header as ContainerElement;
            if (destinationContainer == null)
            {
                destinationContainer = scContainer.Header as PageElement;
                if (destinationContainer == null)
                {
                    return;
                }
            }
            // Gathers every element actually created, so that the whole batch can be selected
            // after the loop.
            List<SceneElement> createdItems = new List<SceneElement>();
            // All creation and the selection change run inside one edit transaction named "Drop
            // Object(s)", which is committed at the end.
            using (var transaction = ((SceneDocument)sceneView.ViewModel.Document).CreateEditTransaction("Drop Object(s)"))
            {
                // OnDragInfo sets the payload as either the list box's SelectedItems or a one-item
                // list; if the payload is not an IList, or is empty, nothing is created but the
                // transaction still commits.
                var items = e.Options.DataObject as System.Collections.IList;
                if (items != null && items.Count > 0)
                {
                    // Each item gets a square cell of 160 divided by the zoom factor; for example,
                    // a factor of 2 gives cells of 80 scene units.
                    var itemSize = 160.0 / sceneView.DpiAwareZoomFactor;
                    // Converts the pointer position from root-visual coordinates into the drop
                    // destination's coordinates.
                    var dropPoint = ((Visual)DragAndDropManager.RootVisual).TransformToVisual(e.Options.Destination).Transform(e.Options.CurrentDragPoint);
                    // The number of columns is the rounded square root of the item count, with a
                    // minimum of 1; for example, 5 items give round(2.236) = 2 columns, laid out
                    // over 3 rows.
                    var perRow = (int)Math.Max(1, Math.Round(Math.Sqrt(items.Count)));
                    // Both offsets use the column count, so the grid is centred as if it were
                    // square; with 5 items and 160-unit cells, the first cell's corner sits 160
                    // left of and 160 above the drop point, and the third row extends below the
                    // centred block.
                    var offsetX = itemSize * perRow;
                    var offsetY = itemSize * perRow;
                    var bounds = new Rect(dropPoint.X - 0.5 * offsetX, dropPoint.Y - 0.5 * offsetY, itemSize, itemSize);
                    int i = 0;
                    foreach (DataItem dataItem in items)
                    {
                        var currentBounds = bounds;
                        // Item i goes in column i % perRow and row i / perRow; for example, with
                        // perRow 2, i = 3 lands in column 1, row 1.
                        currentBounds.Offset(itemSize * (i % perRow), itemSize * (i / perRow));
                        // Fits the item's own size into the cell with uniform stretch, keeping its
                        // aspect ratio, so one dimension may be smaller than itemSize.
                        var realBounds = RectExtensions.GetStretchedBounds(currentBounds, new Rect(dataItem.Size), Stretch.Uniform);
                        if (dataItem is PropDataItem)
                        {
                            var data = dataItem as PropDataItem;
                            // Props become image elements: the element is created from the node
                            // type and then sized, positioned and linked back to its data item
                            // through properties.
                            var imageElement = destinationContainer.ViewModel.CreateSceneElement((SceneElement)destinationContainer, typeof(ImageDocumentNode), -1) as ImageElement;
                            if (imageElement != null)
                            {
                                imageElement.Width = realBounds.Width;
                                imageElement.Height = realBounds.Height;
                                imageElement.TranslationX = realBounds.X;
                                imageElement.TranslationY = realBounds.Y;
                                imageElement.Path = data.FileName;
                                (imageElement.DocumentNode as Base2DDocumentNode).DataItemId = data.UniqueId;
                                (imageElement.DocumentNode as ImageDocumentNode).IsCustom = data.IsUser;
                                createdItems.Add(imageElement);
                            }
                        }
                        else if (dataItem is MetafileDataItem)
                        {
                            var data = dataItem as MetafileDataItem;

                            // Metafile items whose file name contains "Shapes" become editable
                            // vector shapes instead of metafile nodes, and their artwork is read
                            // as SVG from FullPath.
                            if (data.FileName.Contains("Shapes"))
                            {
                                // The exception to the rule: Wmf files that are "shapes" are converted into Rectangle, Ellipse or combination of geometries
                                var path = data.FullPath;
                                var sv = new SharpVectors.Converters.SvgViewbox
                                {
                                    UriSource = new Uri(path)
                                };
                                // Just get the first geometry which is the shape
                                var geometryDrawing = GetGeometryDrawings(sv.Drawings).First(g => BrushUtil.ToString(g.Brush, false) != "#FFFFFFFF");
                                // retain the colors in the svg
                                var defaultBorderBrush = Brushes.White;
                                // CloneCurrentValue gives a separate, modifiable copy of the
                                // shape's brush, so the new element does not share the brush
                                // inside the SVG drawing tree.
                                var defaultBrush = geometryDrawing.Brush.CloneCurrentValue();
                                // With a stroke thickness of 0 the white border brush is not drawn
                                // until the user gives it a thickness.
                                var defaultBorderThickness = 0;
                                // if rectangle
                                if (data.FileName.Contains("Shape 01"))
                                {
                                    // A name containing "Shape 01" becomes a rectangle and "Shape
                                    // 02" becomes an ellipse; both use only the fill colour, while
                                    // any other shape falls through to a path built from the
                                    // extracted geometry.
                                    var rectangleDocumentNode = new RectangleDocumentNode();
                                    rectangleDocumentNode.Width = realBounds.Width;
                                    rectangleDocumentNode.Height = realBounds.Height;
                                    rectangleDocumentNode.RenderTransform.TranslationX = realBounds.X;
                                    rectangleDocumentNode.RenderTransform.TranslationY = realBounds.Y;
                                    rectangleDocumentNode.Stroke = defaultBorderBrush;
                                    rectangleDocumentNode.StrokeThickness = defaultBorderThickness;
                                    rectangleDocumentNode.Fill = defaultBrush;
                                    rectangleDocumentNode.DataItemId = data.UniqueId;
                                    var rectangleElement = destinationContainer.ViewModel.CreateSceneElement((SceneElement)destinationContainer, rectangleDocumentNode, -1) as RectangleElement;
                                    if (rectangleElement != null)
                                    {
                                        createdItems.Add(rectangleElement);
                                    }
                                }
                                //if ellipse
                                else if (data.FileName.Contains("Shape 02"))
                                {
                                    var ellipseDocumentNode = new EllipseDocumentNode();
                                    ellipseDocumentNode.Width = realBounds.Width;
                                    ellipseDocumentNode.Height = realBounds.Height;
                                    ellipseDocumentNode.RenderTransform.TranslationX = realBounds.X;
                                    ellipseDocumentNode.RenderTransform.TranslationY = realBounds.Y;
                                    ellipseDocumentNode.Stroke = defaultBorderBrush;
                                    ellipseDocumentNode.StrokeThickness = defaultBorderThickness;
                                    ellipseDocumentNode.Fill = defaultBrush;
                                    ellipseDocumentNode.DataItemId = data.UniqueId;
                                    var ellipseElement = destinationContainer.ViewModel.CreateSceneElement((SceneElement)destinationContainer, ellipseDocumentNode, -1) as EllipseElement;
                                    if (ellipseElement != null)
                                    {
                                        createdItems.Add(ellipseElement);
                                    }
                                }
                                // or path
                                else
                                {
                                    // The path uses the first geometry whose brush is not opaque
                                    // white; First throws if the SVG has no such geometry.
                                    var pathDocumentNode = new PathDocumentNode();
                                    pathDocumentNode.Width = realBounds.Width;
                                    pathDocumentNode.Height = realBounds.Height;
                                    pathDocumentNode.RenderTransform.TranslationX = realBounds.X;
                                    pathDocumentNode.RenderTransform.TranslationY = realBounds.Y;
                                    pathDocumentNode.Stroke = defaultBorderBrush;
                                    pathDocumentNode.StrokeThickness = defaultBorderThickness;
                                    pathDocumentNode.Fill = defaultBrush;
                                    var geometry = new PathGeometry();
                                    geometry.AddGeometry(geometryDrawing.Geometry);
                                    // Freezing makes the wrapped geometry immutable before it is
                                    // stored on the node.
                                    geometry.Freeze();
                                    pathDocumentNode.PathGeometry = geometry;
                                    pathDocumentNode.DataItemId = data.UniqueId;
                                    var pathElement = destinationContainer.ViewModel.CreateSceneElement((SceneElement)destinationContainer, pathDocumentNode, -1) as PathElement;
                                    if (pathElement != null)
                                    {
                                        createdItems.Add(pathElement);
                                    }
                                }
                            }
                            else
                            {
                                // Ordinary metafiles stay metafile nodes that reference the file
                                // by name and keep the user flag.
                                var metafileDocumentNode = new MetafileDocumentNode();
                                metafileDocumentNode.Width = realBounds.Width;
                                metafileDocumentNode.Height = realBounds.Height;
                                metafileDocumentNode.RenderTransform.TranslationX = realBounds.X;
                                metafileDocumentNode.RenderTransform.TranslationY = realBounds.Y;
                                metafileDocumentNode.Path = data.FileName;
                                metafileDocumentNode.DataItemId = data.UniqueId;
                                metafileDocumentNode.IsCustom = data.IsUser;
                                var metafileElement = destinationContainer.ViewModel.CreateSceneElement((SceneElement)destinationContainer, metafileDocumentNode, -1) as MetafileElement;
                                if (metafileElement != null)
                                {
                                    createdItems.Add(metafileElement);
                                }
                            }
                        }
                        else if (dataItem is TextDataItem)
                        {
                            var data = dataItem as TextDataItem;
                            // Text items are XAML files parsed straight into a
                            // RichTextDocumentNode; a file whose root is another type is skipped,
                            // while read or parse errors propagate out of the handler.
                            var richTextDocumentNode = System.Windows.Markup.XamlReader.Parse(System.IO.File.ReadAllText(data.FullPath)) as RichTextDocumentNode;
                            if (richTextDocumentNode != null)
                            {
                                // The scale factor is the ratio of the target width to the stored
                                // width; for example, 400 stored and 200 target give 0.5, which
                                // then scales font sizes, border thickness and padding.
                                var factor = realBounds.Width / richTextDocumentNode.Width;
                                // Font sizes are scaled by the factor and bounded by the two
                                // numeric limits passed in.
                                var textFormat = Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls.TextControl.AdjustFontSize(richTextDocumentNode.Xaml, factor, Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls.PropertyValueAction.ScaleValue, 0.0033333333333333335, 1638.0);
                                // The scaled XAML is also written to the type-wide DefaultXaml,
                                // not only to this node.
                                RichTextDocumentNode.DefaultXaml = textFormat;
                                richTextDocumentNode.Xaml = textFormat;
                                richTextDocumentNode.Width = realBounds.Width;
                                richTextDocumentNode.Height = realBounds.Height;
                                richTextDocumentNode.RenderTransform.TranslationX = realBounds.X;
                                richTextDocumentNode.RenderTransform.TranslationY = realBounds.Y;
                                richTextDocumentNode.BorderThickness = new Thickness(richTextDocumentNode.BorderThickness.Left * factor, richTextDocumentNode.BorderThickness.Top * factor, richTextDocumentNode.BorderThickness.Right * factor, richTextDocumentNode.BorderThickness.Bottom * factor);
                                richTextDocumentNode.Padding = new Thickness(richTextDocumentNode.Padding.Left * factor, richTextDocumentNode.Padding.Top * factor, richTextDocumentNode.Padding.Right * factor, richTextDocumentNode.Padding.Bottom * factor);
                                richTextDocumentNode.DataItemId = data.UniqueId;
                                var richTextElement = destinationContainer.ViewModel.CreateSceneElement((SceneElement)destinationContainer, richTextDocumentNode, -1) as RichTextElement;
                                if (richTextElement != null)
                                {
                                    // After creation the element resizes to fit its text, so its
                                    // final size can differ from the computed cell bounds.
                                    richTextElement.AdjustSizeToText();
                                    createdItems.Add(richTextElement);
                                }
                            }
                        }
                        // The counter advances for every item, including unsupported or skipped
                        // ones, so those leave empty cells in the grid.
                        ++i;
                    }
                }
                if (createdItems.Count > 0)
                {
                    // Replaces the current selection with the dropped batch and makes the last
                    // created element the primary one.
                    sceneView.ViewModel.ElementSelectionSet.Clear(true);
                    sceneView.ViewModel.ElementSelectionSet.SetSelection(createdItems, createdItems[createdItems.Count - 1]);
                }
                // Commits even when nothing was created.
                transaction.Commit( true);
            }
        }
        /// <summary>
        /// Builds the drag payload and the visual cue; this happens on DragContinue, so it is
        /// rebuilt on each drag update rather than once at drag start.
        /// </summary>
        private void OnDragInfo(object sender, DragDropEventArgs e)
        {
            var item = sender as ListBoxItem;
            if (item != null)
            {
                var listBox = SharedHelpers.GetAncestorOfType<ListBox>(VisualTreeHelper.GetParent(item));
                // timing drag cue creation here (it seems on drag over and not drag start but nice to have something drawn straight away)
                if (e.Options.Status == DragStatus.DragContinue)
                {
                    // The cue is 160 pixels square, the same base size OnDropInfo uses for each
                    // cell before zoom scaling.
                    var dragCue = new Grid() { Width = 160, Height = 160 };
                    dragCue.Effect = new System.Windows.Media.Effects.DropShadowEffect { Opacity = 0.3 };
                    e.Options.DragCue = dragCue;
                    var items = new List<DataItem>();
                    // Dragging an item that is part of the selection carries the whole selection,
                    // but at most five thumbnails are drawn; dragging an unselected item carries
                    // only that item.
                    if (listBox.SelectedItems.Contains(item.Content))
                    {
                        e.Options.DataObject = listBox.SelectedItems;
                        items.AddRange(((System.Collections.IEnumerable)listBox.SelectedItems).OfType<DataItem>().Take(5));
                    }
                    else
                    {
                        e.Options.DataObject = new List<DataItem>(new DataItem[] { item.Content as DataItem });
                        items.Add((DataItem)item.Content);
                    }
                    for (int i = 0; i < items.Count; ++i)
                    {
                        var image = new Image()
                        {
                            Stretch = System.Windows.Media.Stretch.Uniform,
                            Source = items[i].Thumbnail,
                            Width = dragCue.Width,
                            Height = dragCue.Height
                        };
                        // Every thumbnail except the last gets a random offset of up to ±10 and a
                        // rotation of up to ±30 degrees about its centre. Later Grid children draw
                        // on top, so the last thumbnail sits upright above the scattered stack.
                        if (i != items.Count - 1)
                        {
                            image.RenderTransformOrigin = new Point(0.5, 0.5);
                            // NextDouble lies in [0, 1), so each r value lies in [-1, 1).
                            var r1 = (random.NextDouble() - 0.5) * 2;
                            var r2 = (random.NextDouble() - 0.5) * 2;
                            var r3 = (random.NextDouble() - 0.5) * 2;
                            var transform = new TransformGroup();
                            transform.Children.Add(new TranslateTransform(r2 * 10.0, r3 * 10.0));
                            transform.Children.Add(new RotateTransform(r1 * 30.0));
                            image.RenderTransform = transform;
                        }
                        dragCue.Children.Add(image);
                        if (i == 5)
                        {
                            break;
                        }
                    }
                }
            }
        }
    }
}
