/*
 * View model for container elements that exposes the container node's background brush; the setter
 * writes to the node and notifies only when a different brush is assigned, and the property is
 * virtual so subclasses can change it.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    public class ContainerElement : Base2DElement
    {
        protected ContainerDocumentNode ContainerDocumentNode => DocumentNode as ContainerDocumentNode;

        public virtual Brush Background
        {
            get { return ContainerDocumentNode.Background; }
            set
            {
                if (ContainerDocumentNode.Background != value)
                {
                    ContainerDocumentNode.Background = value;
                    RaisePropertyChanged("Background");
                }
            }
        }
    }
}
