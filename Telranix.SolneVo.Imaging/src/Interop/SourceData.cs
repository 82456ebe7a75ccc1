/*
 * Adds strongly typed cloning to BufferedBitmap, relying on Freezable's cloning to create each
 * copy through CreateInstanceCore.
 */
#pragma warning disable 1591, 1573, 0419, 1570, 1584, 1658
namespace Telranix.SolneVo.Imaging.Interop
{
    #region Usings

    using System.Windows;

    #endregion

    public class SourceData : BufferedBitmap
    {
        #region Constructors and Destructors

        /// <summary>
        /// Private, so outside code can't construct one directly.
        /// </summary>
        private SourceData()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returning SourceData here is what lets the casts in Clone and CloneCurrentValue succeed.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new SourceData();
        }

        #endregion

        #region Public Methods and Operators

        public new SourceData Clone()
        {
            return (SourceData)base.Clone();
        }

        public new SourceData CloneCurrentValue()
        {
            return (SourceData)base.CloneCurrentValue();
        }

        #endregion
    }
}
