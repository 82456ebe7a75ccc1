/*
 * Defines the Prism publish-subscribe events this module sends through the event aggregator, and
 * the payload objects they carry. Each event class is an empty subclass that only fixes the
 * payload type. Each payload is a plain holder whose Set method stores a reference and whose Get
 * method returns it. A publisher fills a payload before publishing it, and a subscriber reads it
 * back with the matching Get calls.
 */
namespace RemoveBgViewModels
{
    using System.Windows.Media.Imaging;

    using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

    using Prism.Events;

    /// <summary>
    /// Carries one WriteableBitmap, while the other image events below carry the base BitmapSource
    /// type.
    /// </summary>
    class WriteableBitmapEvent : PubSubEvent<WriteableBitmapPayload>
    {
    }

    class WriteableBitmapPayload
    {
        private WriteableBitmap img;

        /// <summary>
        /// Returns null until SetBitmap has been called.
        /// </summary>
        public WriteableBitmap GetBitmap()
        {
            return img;
        }

        public void SetBitmap(WriteableBitmap value)
        {
            img = value;
        }
    }

    /// <summary>
    /// Carries no payload, so subscribers learn only that it was published.
    /// </summary>
    class SignalEvent : PubSubEvent
    {
    }

    class FlagEvent : PubSubEvent<FlagPayload>
    {
    }

    /// <summary>
    /// Whether the selection tool is active, so the editor lets the user select.
    /// </summary>
    class FlagPayload
    {
        private bool canSelect;

        /// <summary>
        /// Returns false until SetFlag is called, since a bool field starts false.
        /// </summary>
        public bool GetFlag()
        {
            return canSelect;
        }

        public void SetFlag(bool value)
        {
            canSelect = value;
        }
    }

    class BitmapSetEvent : PubSubEvent<BitmapSetPayload>
    {
    }

    /// <summary>
    /// Primary, secondary and tertiary hold the source, filtered and watermarked images.
    /// </summary>
    class BitmapSetPayload
    {
        private BitmapSource sourceImage;
        private BitmapSource filteredImage;
        private BitmapSource watermarkedImage;

        /// <summary>
        /// Each getter returns null for an image that was never set.
        /// </summary>
        public BitmapSource GetPrimary()
        {
            return sourceImage;
        }

        public void SetPrimary(BitmapSource value)
        {
            sourceImage = value;
        }

        public BitmapSource GetSecondary()
        {
            return filteredImage;
        }

        public void SetSecondary(BitmapSource value)
        {
            filteredImage = value;
        }

        public BitmapSource GetTertiary()
        {
            return watermarkedImage;
        }

        public void SetTertiary(BitmapSource value)
        {
            watermarkedImage = value;
        }
    }

    class BitmapEvent : PubSubEvent<BitmapPayload>
    {
    }

    /// <summary>
    /// Carries a single image of the base BitmapSource type, which also accepts a WriteableBitmap.
    /// </summary>
    class BitmapPayload
    {
        private BitmapSource bitmap;

        public BitmapSource GetBitmap()
        {
            return bitmap;
        }

        public void SetBitmap(BitmapSource value)
        {
            bitmap = value;
        }
    }

    /// <summary>
    /// Holds two images with no fixed meaning given here; publisher and subscribers must agree on
    /// which one is primary.
    /// </summary>
    class BitmapPairEvent : PubSubEvent<BitmapPairPayload>
    {
    }

    class BitmapPairPayload
    {
        private BitmapSource primary;
        private BitmapSource secondary;

        public BitmapSource GetPrimary()
        {
            return primary;
        }

        public void SetPrimary(BitmapSource value)
        {
            primary = value;
        }

        public BitmapSource GetSecondary()
        {
            return secondary;
        }

        public void SetSecondary(BitmapSource value)
        {
            secondary = value;
        }
    }

    class ImageSettingsEvent : PubSubEvent<ImageSettingsPairPayload>
    {
    }

    /// <summary>
    /// The settings before and after a change; either may be left null, since nothing here checks
    /// them.
    /// </summary>
    class ImageSettingsPairPayload
    {
        private ImageSettings oldSettings;
        private ImageSettings newSettings;

        public ImageSettings GetOld()
        {
            return oldSettings;
        }

        public void SetOld(ImageSettings value)
        {
            oldSettings = value;
        }

        public ImageSettings GetNew()
        {
            return newSettings;
        }

        public void SetNew(ImageSettings value)
        {
            newSettings = value;
        }
    }
}
