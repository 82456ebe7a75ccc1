using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Presents one channel of the source as an 8-bit grayscale bitmap. The channel, radius and
    /// factor are fixed at construction.
    /// </summary>
    public class ChannelBitmap : ChainedBitmap
    {
        #region Fields / Properties

        /// <summary>
        /// Set by the public constructor and carried over by the clone path below.
        /// </summary>
        BitmapChannel _channel;
        int _radius;
        float _factor;

        #endregion

        #region Constructors

        protected ChannelBitmap()
        {
        }

        public ChannelBitmap(BitmapSource source, BitmapChannel channel, int radius, double factor)
            : base(source)
        {
            _channel = channel;
            _radius = radius;
            // Stored as float, so a double factor loses precision beyond single precision.
            _factor = (float)factor;
        }

        #endregion


        #region CustomBitmap

        /// <summary>
        /// The output format is always Gray8, whatever the source format is.
        /// </summary>
        public override PixelFormat Format => PixelFormats.Gray8;

        #endregion

        #region ChannelBitmap

        public new ChannelBitmap Clone()
        {
            return (ChannelBitmap)base.Clone();
        }

        /// <summary>
        /// Creates a modifiable clone of this ChannelBitmap object, making deep copies of this object's values.
        /// When copying this ChannelBitmap the value for its CurrentValue
        /// property is copied as well.
        /// </summary>
        /// <returns>
        /// The modifiable clone of the current object. The cloned object's IsFrozen property
        /// will be false even if the source's IsFrozen property was true.
        /// </returns>
        public new ChannelBitmap CloneCurrentValue()
        {
            return (ChannelBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// This is the method that makes the copy. The clone method calls this.
        /// </summary>
        /// <param name="sourceBitmap">The ChannelBitmap that will be cloned.</param>
        /// <param name="useCurrentValue">>If true, this method uses the source's "current" values instead of the source's base values.</param>
        /// <param name="willBeFrozen">If this object will be immutable after the copy is complete, pass true, else false.</param>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // The cast throws InvalidCastException if the source is not a ChannelBitmap.
            ChannelBitmap source = (ChannelBitmap)sourceBitmap;
            _channel = source._channel;
            _radius = source._radius;
            _factor = source._factor;
        }
        #endregion
    }
}
