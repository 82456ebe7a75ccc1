using System;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Holds the settings for a non-local-means filter in the bitmap chain: template and search
    /// window sizes, the strength h, and the Gaussian sigma.
    /// </summary>
    public class NonLocalMeansBitmap : ChainedBitmap
    {
        #region Fields

        private int _templeteWindowSize;	// Templete window size
        private int _searchWindowSize;		// Search window size
        private double _h;					// Defines the strength of filter
        private double _sigma;				// Defines sigma parameter of the fixed gaussian kernel, if sigma <= 0 default value is applied 

        #endregion

        #region Constructors

        protected NonLocalMeansBitmap()
        { }

        // Use default sigma parameter
        public NonLocalMeansBitmap(BitmapSource source, int templeteWindowSize, int searchWindowSize, double h, double sigma = 0)
            : base(source)
        {
            // The template window must fit inside the search window. Equal sizes are allowed, and
            // only a larger template is rejected.
            if (templeteWindowSize > searchWindowSize)
                throw new ArgumentException("searchWindowSize should be larger than templeteWindowSize");

            _templeteWindowSize = templeteWindowSize;
            _searchWindowSize = searchWindowSize;
            _h = h;
            // The default of 0 leaves sigma unset. The field comment says a value of 0 or below
            // means the default is applied.
            _sigma = sigma;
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
        public new NonLocalMeansBitmap Clone()
        {
            return (NonLocalMeansBitmap)base.Clone();
        }


        /// <summary>
        /// Creates a modifiable clone of this <see cref="CustomBitmap"/> object, making deep copies of this object's current values.
        /// Resource references, data bindings, and animations are not copied, but their current values are.
        /// </summary>
        /// <returns>A modifiable clone of the current object. The cloned object's <see cref="Freezable.IsFrozen"/> property will be false
        /// even if the source's <see cref="Freezable.IsFrozen"/> property was true.</returns>
        public new NonLocalMeansBitmap CloneCurrentValue()
        {
            return (NonLocalMeansBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Makes the instance a clone (deep copy) of the specified <see cref="CustomBitmap"/> using base (non-animated) property values.
        /// </summary>
        /// <param name="sourceBitmap">The CustomBitmap to clone.</param>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            NonLocalMeansBitmap source = (NonLocalMeansBitmap)sourceBitmap;
            _templeteWindowSize = source._templeteWindowSize;
            _searchWindowSize = source._searchWindowSize;
            _h = source._h;
            _sigma = source._sigma;
        }

        #endregion
    }
}
