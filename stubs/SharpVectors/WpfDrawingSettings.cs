// Stands in for SharpVectors.Renderers.Wpf.WpfDrawingSettings (SharpVectors.Wpf): options of the
// SVG to WPF drawing conversion.
using System.Globalization;

namespace SharpVectors.Renderers.Wpf
{
    public sealed class WpfDrawingSettings
    {
        /// <summary>Culture used to read numbers; SVG numbers are invariant.</summary>
        public CultureInfo CultureInfo { get; set; } = CultureInfo.InvariantCulture;

        /// <summary>Fill used where an SVG paint cannot be drawn (gradients, patterns).</summary>
        public System.Windows.Media.Color FallbackFill { get; set; } = System.Windows.Media.Colors.Black;
    }
}
