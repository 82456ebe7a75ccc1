using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Applies a ColorMatrix to the source. CodePath selects the implementation and Saturate is
    /// passed along with them.
    /// </summary>
    public class ColorMatrixBitmap : ChainedBitmap
    {
        #region Constructor

        public ColorMatrixBitmap(BitmapSource source, ColorMatrix transform, CodePath codePath, bool saturate)
            : base(source)
        {
            _transform = transform;
            _codePath = codePath;
            _saturate = saturate;
        }

        #endregion

        #region ColorMatrixBitmap

        ColorMatrix _transform;
        public ColorMatrix Transform
        {
            get => _transform;
            set => _transform = value;
        }

        CodePath _codePath;
        public CodePath CodePath
        {
            get => _codePath;
            set => _codePath = value;
        }

        bool _saturate;
        public bool Saturate
        {
            get => _saturate;
            set => _saturate = value;
        }

        #endregion

        #region Freezable

        #region ColorMatrixBitmap

        public new ColorMatrixBitmap Clone()
        {
            return (ColorMatrixBitmap)base.Clone();
        }

        /// <summary>
        /// Creates a modifiable clone of this ColorMatrixBitmap object, making deep copies of this object's values.
        /// When copying this ColorMatrixBitmap the value for its CurrentValue
        /// property is copied as well.
        /// </summary>
        /// <returns>
        /// The modifiable clone of the current object. The cloned object's IsFrozen property
        /// will be false even if the source's IsFrozen property was true.
        /// </returns>
        public new ColorMatrixBitmap CloneCurrentValue()
        {
            return (ColorMatrixBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// This is the method that makes the copy. The clone method calls this.
        /// </summary>
        /// <param name="sourceBitmap">The ColorMatrixBitmap that will be cloned.</param>
        /// <param name="useCurrentValue">>If true, this method uses the source's "current" values instead of the source's base values.</param>
        /// <param name="willBeFrozen">If this object will be immutable after the copy is complete, pass true, else false.</param>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // The cast throws InvalidCastException if the types differ.
            ColorMatrixBitmap source = (ColorMatrixBitmap)sourceBitmap;

            // The matrix reference is shared, not deep-copied. _saturate is copied as well.
            _transform = source._transform;
            _codePath = source._codePath;
            _saturate = source._saturate;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Has the same fields, constructor and clone behaviour as ColorMatrixBitmap, as a separate
    /// type.
    /// </summary>
    public class ColorMatrixBitmap2 : ChainedBitmap
    {
        #region Constructor

        public ColorMatrixBitmap2(BitmapSource source, ColorMatrix transform, CodePath codePath, bool saturate)
            : base(source)
        {
            _transform = transform;
            _codePath = codePath;
            _saturate = saturate;
        }

        #endregion

        #region ColorMatrixBitmap2

        ColorMatrix _transform;
        public ColorMatrix Transform
        {
            get => _transform;
            set => _transform = value;
        }

        CodePath _codePath;
        public CodePath CodePath
        {
            get => _codePath;
            set => _codePath = value;
        }

        bool _saturate;
        public bool Saturate
        {
            get => _saturate;
            set => _saturate = value;
        }

        #endregion

        #region Freezable

        #region ColorMatrixBitmap

        public new ColorMatrixBitmap2 Clone()
        {
            return (ColorMatrixBitmap2)base.Clone();
        }

        /// <summary>
        /// Creates a modifiable clone of this ColorMatrixBitmap2 object, making deep copies of this object's values.
        /// When copying this ColorMatrixBitmap2 the value for its CurrentValue
        /// property is copied as well.
        /// </summary>
        /// <returns>
        /// The modifiable clone of the current object. The cloned object's IsFrozen property
        /// will be false even if the source's IsFrozen property was true.
        /// </returns>
        public new ColorMatrixBitmap2 CloneCurrentValue()
        {
            return (ColorMatrixBitmap2)base.CloneCurrentValue();
        }

        /// <summary>
        /// This is the method that makes the copy. The clone method calls this.
        /// </summary>
        /// <param name="sourceBitmap">The ColorMatrixBitmap that will be cloned.</param>
        /// <param name="useCurrentValue">>If true, this method uses the source's "current" values instead of the source's base values.</param>
        /// <param name="willBeFrozen">If this object will be immutable after the copy is complete, pass true, else false.</param>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            ColorMatrixBitmap2 source = (ColorMatrixBitmap2)sourceBitmap;

            // As above, the matrix reference is shared and _saturate is copied.
            _transform = source._transform;
            _codePath = source._codePath;
            _saturate = source._saturate;
        }

        #endregion

        #endregion
    }
}
