using System.Windows.Media.Imaging;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Holds two filter settings in the bitmap chain. The value sigma and position sigma are
    /// narrowed to float when stored.
    /// </summary>
    public class NoiseBitmap : ChainedBitmap
    {
        #region Fields

        private float _posSigma;
        private float _valSigma;

        #endregion

        #region Constructors

        /// <summary>
        /// This parameterless constructor leaves both sigmas at zero.
        /// </summary>
        protected NoiseBitmap()
        { }


        public NoiseBitmap(BitmapSource source, double valSigma, double posSigma)
            : base(source)
        {
            // The constructor takes valSigma first and posSigma second, which is the reverse of
            // the field order. Callers must pass the arguments in that order.
            _posSigma = (float)posSigma;
            _valSigma = (float)valSigma;
        }

        #endregion

        #region Clone

        /// <summary>
        /// Creates a modifiable clone of this <see cref="CustomBitmap"/> object, making deep copies of this object's current values.
        /// When copying dependency properties, this method copies resource references and data bindings (but they might no longer
        /// resolve) but not animations or their current values.
        /// </summary>
        /// <returns>A modifiable clone of the current object. The cloned object's <see cref="IsFrozen"/> property will be false
        /// even if the source's <see cref="IsFrozen"/> property was true.</returns>
        public new NoiseBitmap Clone()
        {
            return (NoiseBitmap)base.Clone();
        }


        /// <summary>
        /// Creates a modifiable clone of this <see cref="CustomBitmap"/> object, making deep copies of this object's current values.
        /// Resource references, data bindings, and animations are not copied, but their current values are.
        /// </summary>
        /// <returns>A modifiable clone of the current object. The cloned object's <see cref="Freezable.IsFrozen"/> property will be false
        /// even if the source's <see cref="Freezable.IsFrozen"/> property was true.</returns>
        public new NoiseBitmap CloneCurrentValue()
        {
            return (NoiseBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Makes the instance a clone (deep copy) of the specified <see cref="CustomBitmap"/> using base (non-animated) property values.
        /// </summary>
        /// <param name="sourceBitmap">The CustomBitmap to clone.</param>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            NoiseBitmap source = (NoiseBitmap)sourceBitmap;
            _posSigma = source._posSigma;
            _valSigma = source._valSigma;
        }

        #endregion
    }
}
