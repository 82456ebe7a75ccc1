/*
 * Gives a panel container a white background from the start.
 */
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{

    public class PanelDocumentNode : ContainerDocumentNode
    {
        public PanelDocumentNode()
        {
            this.Background = Brushes.White;
        }
    }
}
