/*
 * Holds a fixed set of tonal and color adjustment amounts for a masked source bitmap. The amounts
 * are stored as floats narrowed from the double constructor arguments. It also holds flags, an
 * alpha channel mode and a surface blur radius, which callers set through properties. The shown
 * logic reports which adjustments have local masks: GetLocalAdjustments walks a fixed list of mask
 * semantics and asks the inherited MaskHelper whether each one is an identity over the requested
 * region.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Bitmap that adjusts the content of a source bitmap.
    /// </summary>
    public class BasicAdjustmentsBitmap : MaskedBitmapEx
    {
        private float m_brightness;
        private float m_contrast;
        private float m_blacks;
        private float m_shadows;
        private float m_highlights;
        private float m_whites;
        private float m_clarity;
        private float m_saturation;
        private float m_hdr;
        /// <summary>
        /// When true, GetLocalAdjustments leaves the Saturation semantic out of the list it checks.
        /// </summary>
        private bool m_ignoreSaturation;
        private bool m_ignoreBrightness;
        private AlphaChannelUsage m_alphaChannelUsage;
        /// <summary>
        /// No constructor sets this, so it starts at 0 until the SurfaceBlurRadius setter is
        /// called.
        /// </summary>
        private double m_surfaceBlurRadius;

        /// <summary>
        /// Initializes an instance of this class.
        /// </summary>
        protected BasicAdjustmentsBitmap()
        {
            // Both constructors set the luminosity mask mode, so an instance starts with it
            // whichever constructor built it.
            m_alphaChannelUsage = AlphaChannelUsage.LuminosityMask;
        }

        public bool IgnoreSaturation
        {
            get
            {
                return m_ignoreSaturation;
            }
            set
            {
                m_ignoreSaturation = value;
            }
        }

        public bool IgnoreBrightness
        {
            get
            {
                return m_ignoreBrightness;
            }
            set
            {
                m_ignoreBrightness = value;
            }
        }

        #region Constructor


        /// <summary>
        /// Initializes an instance of this class, using a source bitmap.
        /// </summary>
        public BasicAdjustmentsBitmap(BitmapSource source, double brightness, double contrast, double blacks, double shadows, double highlights, double whites, double clarity, double saturation, double hdr = 0)
            : base(source)
        {
            m_alphaChannelUsage = AlphaChannelUsage.LuminosityMask;
            // Each amount is cast to float here, so double precision is lost; hdr is 0 when the
            // caller omits it.
            m_brightness = (float)brightness;
            m_contrast = (float)contrast;
            m_blacks = (float)blacks;
            m_shadows = (float)shadows;
            m_highlights = (float)highlights;
            m_whites = (float)whites;
            m_clarity = (float)clarity;
            m_saturation = (float)saturation;
            m_hdr = (float)hdr;
        }
        #endregion

        /// <summary>
        /// Gets or sets the AlphaChannelUsage property value.
        /// </summary>
        public AlphaChannelUsage AlphaChannelUsage
        {
            get
            {
                return m_alphaChannelUsage;
            }
            set
            {
                m_alphaChannelUsage = value;
            }
        }

        public double SurfaceBlurRadius
        {
            get
            {
                return m_surfaceBlurRadius;
            }
            set
            {
                m_surfaceBlurRadius = value;
            }
        }

        #region ILocalAdjustments Members
        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            var adjustments = new List<LocalAdjustment>();
            // Without a mask helper nothing is checked, and an empty list, not null, is returned.
            if (MaskHelper != null)
            {
                // The result follows this order, with Saturation last. For example, if only the
                // Contrast and Saturation masks differ from identity, the result is [Contrast,
                // Saturation], or just [Contrast] when IgnoreSaturation is true.
                var semantics = new List<MaskSemantic>() { MaskSemantic.Brightness, MaskSemantic.Contrast, MaskSemantic.Blacks, MaskSemantic.Shadows, MaskSemantic.Highlights, MaskSemantic.Whites, MaskSemantic.Clarity };
                if (!IgnoreSaturation)
                {
                    semantics.Add(MaskSemantic.Saturation);
                }
                foreach (var semantic in semantics)
                {
                    if (!MaskHelper.IsIdentity(sourceRect, semantic))
                    {
                        // Each entry's Region is the whole requested rectangle.
                        adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = semantic });
                    }
                }
            }
            return adjustments;
        }

        #endregion
    }
}
