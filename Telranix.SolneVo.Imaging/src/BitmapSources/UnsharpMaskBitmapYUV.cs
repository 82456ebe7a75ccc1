using System;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging.Memory;


namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Possible flags values for unshap mask
    /// </summary>
    [Flags]
    public enum UnsharpMaskFlag
    {
        /// <summary>
        /// Flags combine, so a value can select several channels at once. With none, no channel is
        /// selected.
        /// </summary>
        none = 0x00,
        /// <summary>
        ///  Apply unsharp mask only on luminance
        /// </summary>
        Y = 0x01,
        /// <summary>
        ///  Apply unsharp mask only on Chrominance red
        /// </summary>
        Cr = 0x02,
        /// <summary>
        ///  Apply unsharp mask only on Chrominance blue
        /// </summary>
        Cb = 0x04,
        YCr = Y | Cr,
        YCb = Y | Cb,
        YCrCb = Y | Cr | Cb,
        CrCb = Cr | Cb
    };
    /// <summary>
    /// Chained unshap mask filter bitmap source
    /// </summary>
    public class UnsharpMaskBitmapYUV : ChainedBitmap
    {
        #region Properties

        #endregion

        #region Fields
        private float m_edgeThreshold;
        private float m_edgeBlurRadius;
        /// <summary>
        /// Outer product of the 1-D kernel with itself, a square matrix of length x length stored
        /// row by row.
        /// </summary>
        private float[] m_matrix;
        /// <summary>
        /// Holds the full kernel length, not half of it. DesiredBorder halves it.
        /// </summary>
        private int m_khalf;
        private UnsharpMaskFlag m_flag;
        private float m_fadeAmount;
        #endregion


        #region Constructors
        /// <summary>
        /// Base constructor for changing source during bitmap life
        /// </summary>
        protected UnsharpMaskBitmapYUV()
            : base()
        {
        }


        /// <summary>
        /// Constructor with specified source and unshap mask
        /// </summary>
        /// <param name="source">Source bitmap.</param>
        /// <param name="unsharpMask">Horizontal separable kernel used for unsharp masking of sources</param>
        /// <param name="edgeThreshold">If gradient is greater than given threshold inverse mask is defined, safe blurring is applied. Valid range: 0..1</param>
        /// <param name="edgeBlurRadius">Radius (sigma) of gaussian blur. Valid range: 0..40</param>
        /// <param name="fadeAmount">Strength of the filter. Valid range: 0..1</param>
        /// <param name="flag">Define color channel on which unsharp mask should be applied</param>
        public UnsharpMaskBitmapYUV(BitmapSource source, float[] unsharpMask, double edgeThreshold, double edgeBlurRadius, double fadeAmount, UnsharpMaskFlag flag)
            : base(source)
        {
            m_fadeAmount = (float)fadeAmount;
            m_flag = flag;
            m_edgeThreshold = (float)edgeThreshold;
            m_edgeBlurRadius = (float)edgeBlurRadius;
            // Example: a 5-tap kernel gives m_khalf 5 and a 25-entry matrix.
            m_khalf = unsharpMask.Length;
            m_matrix = new float[unsharpMask.Length * unsharpMask.Length];
            for (int y = 0, n = 0; y < unsharpMask.Length; y++)
            {
                for (int x = 0; x < unsharpMask.Length; x++, n++)
                {
                    // Entry (x,y) is k[x]*k[y], so a symmetric 1-D kernel gives a symmetric 2-D
                    // kernel.
                    m_matrix[n] = unsharpMask[x] * unsharpMask[y];
                }
            }
            #endregion
        }
        #region Overridden Methods

        /// <summary>
        /// Borders around the tile in pixels.
        /// </summary>
        /// <seealso cref="Telranix.SolneVo.Imaging.BitmapSources.ITiledBitmapSource.DesiredBorder" />
        public override int DesiredBorder
        {
            get
            {
                // A zero threshold turns off the edge-aware path, together with the border it
                // would need.
                var usePreciseUnsharp = !m_edgeThreshold.IsZero();

                var unsharpBorder     = m_khalf / 2;
                var edgeThresholdBorder = usePreciseUnsharp ? 1 : 0;
                // Example: radius 1 gives ceil(1/0.45)=3 pixels.
                var gaussianBlurBorder  = usePreciseUnsharp ? (int)System.Math.Ceiling(m_edgeBlurRadius / 0.45) : 0;

                // Example: a 7-tap kernel needs 3 pixels and an edge path with radius 1 needs
                // 1+3=4, so the border is 4.
                return System.Math.Max(edgeThresholdBorder + gaussianBlurBorder, unsharpBorder);
            }
        }
        #endregion
        #region CustomBitmap inherited methods
        /// <summary>
        /// Creates a modifiable clone of this UnsharpMaskBitmap, making deep copies of this object's values.
        /// </summary>
        /// <returns>A modifiable clone of the current object. The cloned object's <see cref="System.Windows.Media.Animation.Animatable.IsFrozen" /> property will be false even if the source's <see cref="System.Windows.Media.Animation.Animatable.IsFrozen" /> property is true.</returns>
        public new UnsharpMaskBitmapYUV Clone()
        {
            // Returns the base clone cast to this type.
            return (UnsharpMaskBitmapYUV)base.Clone();
        }

        /// <summary>
        /// Returns a modifiable clone of the current object. The cloned object's <see cref="System.Windows.Freezable.IsFrozen" /> property will be false.
        /// </summary>
        /// <returns>A modifiable clone of the current object. The cloned object's <see cref="System.Windows.Freezable.IsFrozen" /> property will be false.</returns>
        public new UnsharpMaskBitmapYUV CloneCurrentValue()
        {
            return (UnsharpMaskBitmapYUV)base.CloneCurrentValue();
        }

        /// <summary>
        /// Makes this instance a deep copy of the specified <see cref="T:System.Windows.Freezable">Freezable</see>.
        /// </summary>
        /// <param name="sourceBitmap">The <see cref="T:System.Windows.Freezable">instance</see> to copy.</param>
        /// <param name="useCurrentValue">If true, get the current value of properties from source. If false, get the base value.</param>
        /// <param name="willBeFrozen">Is this new <see cref="T:System.Windows.Freezable">Freezable</see> will be frozen?</param>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            // The base copies the shared state; the fields of this class are copied after it.
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            UnsharpMaskBitmapYUV source = (UnsharpMaskBitmapYUV)sourceBitmap;
            m_edgeThreshold = source.m_edgeThreshold;
            m_edgeBlurRadius = source.m_edgeBlurRadius;
            m_matrix = source.m_matrix;
            m_khalf = source.m_khalf;
            m_flag = source.m_flag;
            m_fadeAmount = source.m_fadeAmount;

        }
        #endregion
    }
}
