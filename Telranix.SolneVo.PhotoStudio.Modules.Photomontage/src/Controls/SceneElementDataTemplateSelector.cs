/*
 * Chooses the data template for a scene element from the item's runtime type. Shape elements are
 * tested against rectangle, ellipse, polygon, path and line, and anything else against group, rich
 * text, image, metafile and page. The template property set for the first type that matches is
 * returned, and items matching none of these tests go to the base selector.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls
{
    using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
    using System.Windows;
    using System.Windows.Controls;

    public class SceneElementDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EllipseTemplate { get; set; }
        public DataTemplate RectangleTemplate { get; set; }
        public DataTemplate PolygonTemplate { get; set; }
        public DataTemplate BalloonTemplate { get; set; }
        public DataTemplate PanelTemplate { get; set; }
        public DataTemplate ZoneTemplate { get; set; }
        public DataTemplate PageTemplate { get; set; }
        public DataTemplate ImageTemplate { get; set; }
        public DataTemplate PlaceholderImageTemplate { get; set; }
        public DataTemplate MetafileTemplate { get; set; }
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate PathTemplate { get; set; }
        public DataTemplate LineTemplate { get; set; }
        public DataTemplate CalendarTemplate { get; set; }
        public DataTemplate GroupTemplate { get; set; }
        public DataTemplate BarcodeTemplate { get; set; }
        public DataTemplate Barcode2DTemplate { get; set; }
        public DataTemplate SurfaceTemplate { get; set; }

        public DataTemplate PhotoGridTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The tests run in order and the first match wins, so if one tested type derives from
            // another, the earlier test takes it. A null item fails every test and falls through
            // to the base call.
            if (item is ShapeElement)
            {
                if (item is RectangleElement) return this.RectangleTemplate;
                else if (item is EllipseElement) return this.EllipseTemplate;
                else if (item is PolygonElement) return this.PolygonTemplate;
                else if (item is PathElement) return this.PathTemplate;
                else if (item is LineElement) return this.LineTemplate;

            }
            else
            {
                if (item is GroupElement) return this.GroupTemplate;
                else if (item is RichTextElement) return this.TextTemplate;
                else if (item is ImageElement) return this.ImageTemplate;
                else if (item is MetafileElement) return this.MetafileTemplate;
                else if (item is PageElement) return this.PageTemplate;
            }
            // Reached by any item without a matching test, including a shape element of some other
            // kind. The base DataTemplateSelector returns null here.
            return base.SelectTemplate(item, container);
        }
    }
}
