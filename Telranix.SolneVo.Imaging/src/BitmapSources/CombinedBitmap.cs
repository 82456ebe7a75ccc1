/*
 * Pairs two bitmap sources with an ExpressionType and presents itself as a bitmap whose geometry
 * and metadata come from the first source. Every metadata override reads Source1 and falls back to
 * the CustomBitmap defaults while Source1 is null, so Source2 plays no part in size, format, DPI
 * or palette. The typed Clone and CloneCurrentValue hide the base methods only to cast their
 * result. CopyCore carries the two source references and the expression type over from another
 * instance.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class CombinedBitmap : CustomBitmap
    {
        #region Constructors

        /// <summary>
        /// Nothing checks that source2 matches source1 in size or format, and either one may be
        /// null.
        /// </summary>
        public CombinedBitmap(BitmapSource source1, BitmapSource source2, ExpressionType expressionType)
        {
            Source1 = source1;
            Source2 = source2;
            ExpressionType = expressionType;
        }

        /// <summary>
        /// Leaves both sources null, so every metadata property falls back to the base value until
        /// Source1 is set.
        /// </summary>
        protected CombinedBitmap()
        {
        }

        #endregion

        #region P:Source1

        public BitmapSource Source1
        {
            get { return _source1; }
            set { _source1 = value; }
        }

        #endregion

        #region P:Source2

        public BitmapSource Source2
        {
            get { return _source2; }
            set { _source2 = value; }
        }

        #endregion

        #region P:DpiX

        /// <summary>
        /// DPI, format, size and palette all follow Source1. A Source2 with another resolution or
        /// size is not reflected, so a 96-dpi Source1 gives 96 here whatever Source2 holds.
        /// </summary>
        public override double DpiX
        {
            get
            {
                if (Source1 == null)
                    return base.DpiX;

                return Source1.DpiX;
            }
        }

        #endregion

        #region P:DpiY

        public override double DpiY
        {
            get
            {
                if (Source1 == null)
                    return base.DpiY;

                return Source1.DpiY;
            }
        }

        #endregion

        #region P:Format

        public override PixelFormat Format
        {
            get
            {
                if (Source1 == null)
                    return base.Format;

                return Source1.Format;
            }
        }

        #endregion

        #region P:PixelWidth

        /// <summary>
        /// Width and height come from Source1 alone, so a larger Source2 does not widen the result.
        /// </summary>
        public override int PixelWidth
        {
            get
            {
                if (Source1 == null)
                    return base.PixelWidth;

                return Source1.PixelWidth;
            }
        }

        #endregion

        #region P:PixelHeight

        public override int PixelHeight
        {
            get
            {
                if (Source1 == null)
                    return base.PixelHeight;

                return Source1.PixelHeight;
            }
        }

        #endregion

        #region P:Palette

        public override BitmapPalette Palette
        {
            get
            {
                if (Source1 == null)
                    return base.Palette;

                return Source1.Palette;
            }
        }

        #endregion

        #region M:Clone2

        public new CombinedBitmap Clone()
        {
            return (CombinedBitmap)base.Clone();
        }

        #endregion

        #region M:CloneCurrentValue2

        public new CombinedBitmap CloneCurrentValue()
        {
            return (CombinedBitmap)base.CloneCurrentValue();
        }

        #endregion

        #region M:CopyCore

        /// <summary>
        /// sourceBitmap must be a CombinedBitmap, or the cast throws InvalidCastException. The base
        /// state is copied first. The two sources are then shared by reference rather than cloned,
        /// and the expression type is copied by value.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var combinedBitmap = (CombinedBitmap)sourceBitmap;
            _source1 = combinedBitmap._source1;
            _source2 = combinedBitmap._source2;
            _expressionType = combinedBitmap._expressionType;
        }

        #endregion

        #region P:ExpressionType

        /// <summary>
        /// Settable after construction like both sources, and carried along by CopyCore.
        /// </summary>
        public ExpressionType ExpressionType
        {
            get { return _expressionType; }
            set { _expressionType = value; }
        }

        #endregion

        #region F:_source1

        private BitmapSource _source1;

        #endregion

        #region F:_source2

        private BitmapSource _source2;

        #endregion

        #region F:_expressionType

        private ExpressionType _expressionType;

        #endregion
    }
}
