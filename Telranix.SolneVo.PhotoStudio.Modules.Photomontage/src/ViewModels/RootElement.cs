/*
 * Exposes the template id stored on the root document node as a change-notifying property. The
 * setter writes to the node and raises PropertyChanged only when the value differs.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

public class RootElement : SceneElementEx
{
    public string TemplateId
    {
        get
        {
            return DocumentNode.TemplateId;
        }
        set
        {
            if (DocumentNode.TemplateId != value)
            {
                DocumentNode.TemplateId = value;
                RaisePropertyChanged("TemplateId");
            }
        }
    }

    private RootDocumentNode DocumentNode => (RootDocumentNode)base.DocumentNode;
}
