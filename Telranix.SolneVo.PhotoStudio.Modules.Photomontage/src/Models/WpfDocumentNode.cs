using System.ComponentModel;
using System.Windows.Markup;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

/// <summary>
/// Root document node for all Wpf Document node
/// </summary>
[ContentProperty("Children")]
public class WpfDocumentNode : DocumentNode
{
    /// <summary>
    /// Gets the children of this document node.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public override DocumentNodeChildrenCollection Children
    {
        get { return base.Children; }
    }

    /// <summary>
    /// Gets or sets the linked scene element.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override SceneElement SceneNode
    {
        get { return base.SceneNode; }
        set { base.SceneNode = value; }
    }
}
