/*
 * Holds a Geometry in a dependency property and builds a new PathIcon from it and the inherited
 * Foreground whenever CreateIconElement is called.
 */
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public class PathIconSource : IconSource
    {
        /// <summary>
        /// Null by default, in which case the created icon gets null Data.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(Geometry), typeof(PathIconSource), new PropertyMetadata(null));

        public PathIconSource() { }

        public PathIconSource(Geometry data) => Data = data;

        public Geometry Data
        {
            get
            {
                return (Geometry)GetValue(DataProperty);
            }
            set
            {
                SetValue(DataProperty, value);
            }
        }

        public override PathIcon CreateIconElement()
        {
            return new PathIcon { Data = Data, Foreground = Foreground };
        }
    }
}
