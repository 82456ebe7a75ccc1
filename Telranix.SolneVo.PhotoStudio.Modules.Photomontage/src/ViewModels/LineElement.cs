/*
 * Shape element drawn as a straight line across its box from the top-left corner to (Width,
 * Height), with Stretch defaulting to None.
 */
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    public class LineElement : ShapeElement
    {
        private LineGeometry _definingGeometry;

        public override double StrokeThickness
        {
            get => base.StrokeThickness;
            set => base.StrokeThickness = value;
        }
        public override Brush Fill
        {
            get => base.Fill;
            set => base.Fill = value;
        }

        public LineElement()
        {
            // Force sub class's default to be None
            Stretch = Stretch.None;
        }

        protected override void OnPropertyChangedInternal(string propertyName)
        {
            base.OnPropertyChangedInternal(propertyName);

            // Also update defining geometry
            if (propertyName == "Width"
                || propertyName == "Height"
                || propertyName == "StrokeThickness"
                || propertyName == "Stroke")
            {
                // The cached line depends on size and stroke, so these changes announce
                // DefiningGeometry for redrawing.
                RaisePropertyChanged("DefiningGeometry");
            }
        }

        internal override void CacheDefiningGeometry()
        {
            // With offset 0 both ends sit on the box corners: a 120x40 element gives a line from
            // (0,0) to (120,40).
            var offset = 0.0;

            var begin = new Point(offset * 0.5, offset * 0.5);
            var end = new Point(Width - offset, Height - offset);
            _definingGeometry = new LineGeometry(begin, end);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // Null until CacheDefiningGeometry has run; later size changes show only after it
                // runs again.
                return _definingGeometry;
            }
        }

        /// <summary>
        /// Half the stroke on every side, so a thickness of 4 gives a margin of -2, letting the
        /// stroke reach past the box by half its width.
        /// </summary>
        public override Thickness ComputedMargin => new Thickness(-GetStrokeThickness() * 0.5);
    }
}
