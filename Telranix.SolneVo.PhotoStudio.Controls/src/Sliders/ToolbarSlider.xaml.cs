/*
 * Slider built on SliderBase that adds brushes for the two halves of the track and for the whole
 * track, plus a DefaultValue. The brushes are only stored here for the XAML to bind. The
 * double-click handler is the one piece of behaviour in code: it writes DefaultValue back into
 * Value.
 */
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Controls.Sliders;

/// <summary>
/// Logique d'interaction pour ToolbarSlider.xaml
/// </summary>
public partial class ToolbarSlider : SliderBase
{
    /// <summary>
    /// Both track-half brushes fall back to black when unset.
    /// </summary>
    public static readonly DependencyProperty TrackLeftPartColorProperty =
        DependencyProperty.Register("TrackLeftPartColor", typeof(Brush), typeof(ToolbarSlider), new PropertyMetadata(Brushes.Black));

    public static readonly DependencyProperty TrackRightPartColorProperty =
        DependencyProperty.Register("TrackRightPartColor", typeof(Brush), typeof(ToolbarSlider), new PropertyMetadata(Brushes.Black));

    /// <summary>
    /// The whole-track brushes have no metadata and start as null.
    /// </summary>
    public static readonly DependencyProperty WholeTrackBackgroundColorProperty =
        DependencyProperty.Register("WholeTrackBackgroundColor", typeof(Brush), typeof(ToolbarSlider));

    public static readonly DependencyProperty WholeTrackForegroundColorProperty =
        DependencyProperty.Register("WholeTrackForegroundColor", typeof(Brush), typeof(ToolbarSlider));

    /// <summary>
    /// No metadata, so DefaultValue is 0.0 unless set; a double-click then returns the slider to 0,
    /// for example from 35.
    /// </summary>
    public static readonly DependencyProperty DefaultValueProperty =
        DependencyProperty.Register("DefaultValue", typeof(double), typeof(ToolbarSlider));

    public ToolbarSlider()
    {
        InitializeComponent();
    }

    public Brush TrackLeftPartColor
    {
        get => (Brush)GetValue(TrackLeftPartColorProperty);
        set => SetValue(TrackLeftPartColorProperty, value);
    }

    public Brush TrackRightPartColor
    {
        get => (Brush)GetValue(TrackRightPartColorProperty);
        set => SetValue(TrackRightPartColorProperty, value);
    }

    public Brush WholeTrackBackgroundColor
    {
        get => (Brush)GetValue(WholeTrackBackgroundColorProperty);
        set => SetValue(WholeTrackBackgroundColorProperty, value);
    }

    public Brush WholeTrackForegroundColor
    {
        get => (Brush)GetValue(WholeTrackForegroundColorProperty);
        set => SetValue(WholeTrackForegroundColorProperty, value);
    }

    public double DefaultValue
    {
        get => (double)GetValue(DefaultValueProperty);
        set => SetValue(DefaultValueProperty, value);
    }

    /// <summary>
    /// Ignores sender and event arguments; each double-click assigns DefaultValue to Value, so with
    /// DefaultValue 50 a slider at 80 goes back to 50.
    /// </summary>
    private void SliderBase_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        Value = DefaultValue;
    }
}
