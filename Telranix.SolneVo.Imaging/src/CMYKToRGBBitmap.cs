using System.Windows.Media.Imaging;


namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// A chained bitmap that converts a CMYK source to RGB. It has no settings of its own, so
    /// cloning only needs the base state.
    /// </summary>
    public class CMYKToRGBBitmap : ChainedBitmap
    {
        #region Constructor

        public CMYKToRGBBitmap(BitmapSource source)
            : base(source)
        {
        }

        #endregion

        #region Freezable

        #region CMYKToRGBBitmap

        public new CMYKToRGBBitmap Clone()
        {
            return (CMYKToRGBBitmap)base.Clone();
        }

        /// <summary>
        /// Creates a modifiable clone of this CMYKToRGBBitmap object, making deep copies of this object's values.
        /// When copying this CMYKToRGBBitmap the value for its CurrentValue
        /// property is copied as well.
        /// </summary>
        /// <returns>
        /// The modifiable clone of the current object. The cloned object's IsFrozen property
        /// will be false even if the source's IsFrozen property was true.
        /// </returns>
        public new CMYKToRGBBitmap CloneCurrentValue()
        {
            return (CMYKToRGBBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// This is the method that makes the copy. The clone method calls this.
        /// </summary>
        /// <param name="sourceBitmap">The CMYKToRGBBitmap that will be cloned.</param>
        /// <param name="useCurrentValue">>If true, this method uses the source's "current" values instead of the source's base values.</param>
        /// <param name="willBeFrozen">If this object will be immutable after the copy is complete, pass true, else false.</param>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // The cast checks that the source is of the same type and throws InvalidCastException
            // if it is not. There is no per-instance state to copy.
            _ = (CMYKToRGBBitmap)sourceBitmap;
        }

        #endregion

        #endregion
    }
}
