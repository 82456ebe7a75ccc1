namespace RemoveBgViewModels
{
    using System.Windows.Media.Imaging;

    using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

    using Prism.Events;

    /// <summary>
    /// Carries one writable bitmap between parts of the tool.
    /// </summary>
    class WriteableBitmapEvent : PubSubEvent<WriteableBitmapPayload>
    {
    }

    class WriteableBitmapPayload
    {
        private WriteableBitmap img;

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
    /// Event with no payload, used only as a signal.
    /// </summary>
    class SignalEvent : PubSubEvent
    {
    }

    class FlagEvent : PubSubEvent<FlagPayload>
    {
    }

    /// <summary>
    /// Its field is named canChangeBackground, so the flag it carries is read as whether the
    /// background may be changed.
    /// </summary>
    class FlagPayload
    {
        private bool canChangeBackground;

        public bool GetFlag()
        {
            return canChangeBackground;
        }

        public void SetFlag(bool value)
        {
            canChangeBackground = value;
        }
    }

    class BitmapSetEvent : PubSubEvent<BitmapSetPayload>
    {
    }

    /// <summary>
    /// Primary, secondary and tertiary map onto the fields foreground, background and integrated.
    /// </summary>
    class BitmapSetPayload
    {
        private BitmapSource foreground;
        private BitmapSource background;
        private BitmapSource integrated;

        public BitmapSource GetPrimary()
        {
            return foreground;
        }

        public void SetPrimary(BitmapSource value)
        {
            foreground = value;
        }

        public BitmapSource GetSecondary()
        {
            return background;
        }

        public void SetSecondary(BitmapSource value)
        {
            background = value;
        }

        public BitmapSource GetTertiary()
        {
            return integrated;
        }

        public void SetTertiary(BitmapSource value)
        {
            integrated = value;
        }
    }

    class BitmapEvent : PubSubEvent<BitmapPayload>
    {
    }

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

    class BitmapPairEvent : PubSubEvent<BitmapPairPayload>
    {
    }

    /// <summary>
    /// Two bitmaps, primary and secondary, with no fixed meaning in the type itself.
    /// </summary>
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
    /// Current maps onto the field ps and Previous onto fs; either may be left null, since nothing
    /// here checks them.
    /// </summary>
    class ImageSettingsPairPayload
    {
        private ImageSettings ps;
        private ImageSettings fs;

        public ImageSettings GetCurrent()
        {
            return ps;
        }

        public void SetCurrent(ImageSettings value)
        {
            ps = value;
        }

        public ImageSettings GetPrevious()
        {
            return fs;
        }

        public void SetPrevious(ImageSettings value)
        {
            fs = value;
        }
    }
}
