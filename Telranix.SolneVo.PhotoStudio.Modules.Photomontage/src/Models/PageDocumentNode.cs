/*
 * Gives a page container a white background by default; SetDefaults also sets its transform origin
 * to the top-left point (0,0).
 */
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
    public class PageDocumentNode : ContainerDocumentNode
    {
        public PageDocumentNode() : base()
        {
            this.Background = Brushes.White;
        }

        protected override void SetDefaults()
        {
            // The base defaults run first so that the page's own values override them.
            base.SetDefaults();
            this.Background = Brushes.White;
            this.RenderTransformOrigin = new Point();
        }

    }
}
