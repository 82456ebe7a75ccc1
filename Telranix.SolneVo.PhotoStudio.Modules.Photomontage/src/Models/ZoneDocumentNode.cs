/*
 * Zone container node. It carries horizontal and vertical snap lines, bleed and safe margins,
 * optional mask and crop geometries, and flags for enabled and back side.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

public class ZoneDocumentNode : ContainerDocumentNode
{
    /// <summary>
    /// The snap-line collections are created only here, because their setters are private.
    /// IsEnabled is set here to match its DefaultValue of true.
    /// </summary>
    public ZoneDocumentNode()
    {
        HorizontalSnapLines = new DoubleCollection();
        VerticalSnapLines   = new DoubleCollection();

        // Init default values because serializer cant create these instances.

        IsEnabled  = true;
        Background = Brushes.White;
    }

    public DoubleCollection HorizontalSnapLines { get; private set; }

    public DoubleCollection VerticalSnapLines { get; private set; }
        
    /// <summary>
    /// A zero Thickness is also the property's unset value, so a fresh zone already matches this
    /// default.
    /// </summary>
    [DefaultValue(typeof(Thickness), "0,0,0,0")]
    public Thickness BleedArea { get; set; }

    [DefaultValue(typeof(Thickness), "0,0,0,0")]
    public Thickness SafeArea { get; set; }

    [DefaultValue(null)]
    public Geometry BleedAreaMask { get; set; }

    [DefaultValue(null)]
    public Geometry SafeAreaMask { get; set; }
        
    [DefaultValue(null)]
    public Geometry CropMask { get; set; }

    [DefaultValue(true)]
    public bool IsEnabled { get; set; }

    [DefaultValue(false)]
    public bool IsBackSide { get; set; }
}
