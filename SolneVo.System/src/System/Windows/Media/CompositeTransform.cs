/*
 * Builds a 2D matrix from nine dependency properties (center, scale, skew, rotation and
 * translation) and caches it. Each property's change callback marks the cache dirty. The Value
 * getter rebuilds the matrix only when it is read while dirty, so any number of property sets cost
 * one rebuild. Inverse, TransformBounds, TryTransform and Transform all read Value, so they see
 * the current properties. The static constructor at the end registers the properties with their
 * defaults and attaches the shared callback.
 */
using System.Windows;

namespace System.Windows.Media
{
    public class CompositeTransform : GeneralTransform, ICompositeTransform
    {
        /// <summary>
        /// Assigned in the static constructor. Every one shares the same change callback; the
        /// scales default to 1 and the rest default to 0.
        /// </summary>
        public static readonly DependencyProperty CenterXProperty;
        public static readonly DependencyProperty CenterYProperty;
        public static readonly DependencyProperty ScaleXProperty;
        public static readonly DependencyProperty ScaleYProperty;
        public static readonly DependencyProperty TranslationXProperty;
        public static readonly DependencyProperty TranslationYProperty;
        public static readonly DependencyProperty SkewXProperty;
        public static readonly DependencyProperty SkewYProperty;
        public static readonly DependencyProperty RotationAngleProperty;

        /// <summary>
        /// Set by Invalidate and cleared by the Value getter after a rebuild. It starts false
        /// because the constructor's identity matrix already matches the default property values
        /// (scale 1, everything else 0).
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Last matrix built by Value; it is valid only while isDirty is false.
        /// </summary>
        private Matrix cachedValue;

        public CompositeTransform()
        {
            cachedValue = Matrix.Identity;
        }

        /// <summary>
        /// Shared change callback for all nine properties. The cast holds because every property is
        /// registered with CompositeTransform as its owner type.
        /// </summary>
        private static void OnTransformPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CompositeTransform)d).Invalidate(e.Property);
        }

        public double CenterX
        {
            get => (double)GetValue(CenterXProperty);
            set => SetValue(CenterXProperty, value);
        }

        public double CenterY
        {
            get => (double)GetValue(CenterYProperty);
            set => SetValue(CenterYProperty, value);
        }

        public double ScaleX
        {
            get => (double)GetValue(ScaleXProperty);
            set => SetValue(ScaleXProperty, value);
        }

        public double ScaleY
        {
            get => (double)GetValue(ScaleYProperty);
            set => SetValue(ScaleYProperty, value);
        }

        public double TranslationX
        {
            get => (double)GetValue(TranslationXProperty);
            set => SetValue(TranslationXProperty, value);
        }

        public double TranslationY
        {
            get => (double)GetValue(TranslationYProperty);
            set => SetValue(TranslationYProperty, value);
        }

        public double SkewX
        {
            get => (double)GetValue(SkewXProperty);
            set => SetValue(SkewXProperty, value);
        }

        public double SkewY
        {
            get => (double)GetValue(SkewYProperty);
            set => SetValue(SkewYProperty, value);
        }

        public double RotationAngle
        {
            get => (double)GetValue(RotationAngleProperty);
            set => SetValue(RotationAngleProperty, value);
        }

        /// <summary>
        /// Hides the base Clone to return the concrete type. The Freezable copy path calls
        /// CreateInstanceCore to get the new instance.
        /// </summary>
        new public CompositeTransform Clone() => (CompositeTransform)base.Clone();

        new public CompositeTransform CloneCurrentValue() => (CompositeTransform)base.CloneCurrentValue();

        /// <summary>
        /// The property argument is not consulted: a change to any of the nine properties forces a
        /// full rebuild on the next read of Value.
        /// </summary>
        internal void Invalidate(DependencyProperty property) => isDirty = true;

        public Matrix Value
        {
            get
            {
                // Runs the Freezable read check before any property is read.
                ReadPreamble();
                if (isDirty)
                {
                    // Starts from the default matrix, and each call below appends a step. A point
                    // is moved by minus the center, then scaled, skewed and rotated about the
                    // origin, moved back by the center and finally translated. Example: with
                    // CenterX 10 and ScaleX 2, the point (20,0) becomes (10,0), then (20,0), then
                    // (30,0), while (10,0) stays put.
                    cachedValue = default;
                    var scaleX = ScaleX;
                    var scaleY = ScaleY;
                    var skewX = SkewX;
                    var skewY = SkewY;
                    var rotationAngle = RotationAngle;
                    var translationX = TranslationX;
                    var translationY = TranslationY;
                    var centerX = CenterX;
                    var centerY = CenterY;
                    // The center steps are skipped when both coordinates are zero, since
                    // translating by zero changes nothing.
                    bool hasCenter = centerX != 0.0 || centerY != 0.0;
                    if (hasCenter)
                        cachedValue.Translate(-centerX, -centerY);
                    cachedValue.Scale(scaleX, scaleY);
                    cachedValue.Skew(skewX, skewY);
                    cachedValue.Rotate(rotationAngle);
                    if (hasCenter)
                        cachedValue.Translate(centerX, centerY);
                    cachedValue.Translate(translationX, translationY);
                    // Cleared only after every step, so later reads reuse cachedValue until a
                    // property callback sets the flag again.
                    isDirty = false;
                }
                return cachedValue;
            }
        }

        /// <summary>
        /// Used by the Freezable cloning path to create a fresh instance that the base class then
        /// fills in.
        /// </summary>
        protected override Freezable CreateInstanceCore() => new CompositeTransform();

        public override GeneralTransform Inverse
        {
            get
            {
                ReadPreamble();
                var matrix = Value;
                // A singular matrix, for example one with ScaleX set to 0, has no inverse, so null
                // is returned instead of a transform.
                if (!MatrixExtensions.HasInverse(matrix))
                    return null;
                matrix.Invert();
                // Wraps the inverted matrix in a plain MatrixTransform rather than a
                // CompositeTransform.
                return new MatrixTransform { Matrix = matrix };
            }
        }

        public override Rect TransformBounds(Rect rect)
        {
            // rect is a by-value parameter, so it is transformed in place and handed back as the
            // result.
            rect.Transform(Value);
            return rect;
        }

        public override bool TryTransform(Point inPoint, out Point result)
        {
            result = Value.Transform(inPoint);
            // Always reports success, because the forward mapping exists even when Value is
            // singular.
            return true;
        }

        /// <summary>
        /// Transforming a Vector leaves out the matrix offset, so TranslationX/Y and the center
        /// have no effect here; only scale, skew and rotation apply.
        /// </summary>
        public Vector Transform(Vector v) => Value.Transform(v);

        static CompositeTransform()
        {
            // Scales default to 1 and all other properties to 0, which makes a new instance the
            // identity and matches the constructor's cached matrix.
            CenterXProperty = DependencyProperty.Register(nameof(CenterX), typeof(double), typeof(CompositeTransform),
                new PropertyMetadata(0.0, new PropertyChangedCallback(OnTransformPropertyChanged)));
            CenterYProperty = DependencyProperty.Register(nameof(CenterY), typeof(double), typeof(CompositeTransform),
                new PropertyMetadata(0.0, new PropertyChangedCallback(OnTransformPropertyChanged)));
            ScaleXProperty = DependencyProperty.Register(nameof(ScaleX), typeof(double), typeof(CompositeTransform),
                new PropertyMetadata(1.0, new PropertyChangedCallback(OnTransformPropertyChanged)));
            ScaleYProperty = DependencyProperty.Register(nameof(ScaleY), typeof(double), typeof(CompositeTransform),
                new PropertyMetadata(1.0, new PropertyChangedCallback(OnTransformPropertyChanged)));
            TranslationXProperty = DependencyProperty.Register(nameof(TranslationX), typeof(double), typeof(CompositeTransform),
                new PropertyMetadata(0.0, new PropertyChangedCallback(OnTransformPropertyChanged)));
            TranslationYProperty = DependencyProperty.Register(nameof(TranslationY), typeof(double), typeof(CompositeTransform),
                new PropertyMetadata(0.0, new PropertyChangedCallback(OnTransformPropertyChanged)));
            SkewXProperty = DependencyProperty.Register(nameof(SkewX), typeof(double), typeof(CompositeTransform),
                new PropertyMetadata(0.0, new PropertyChangedCallback(OnTransformPropertyChanged)));
            SkewYProperty = DependencyProperty.Register(nameof(SkewY), typeof(double), typeof(CompositeTransform),
                new PropertyMetadata(0.0, new PropertyChangedCallback(OnTransformPropertyChanged)));
            RotationAngleProperty = DependencyProperty.Register(nameof(RotationAngle), typeof(double), typeof(CompositeTransform),
                new PropertyMetadata(0.0, new PropertyChangedCallback(OnTransformPropertyChanged)));
        }
    }
}
