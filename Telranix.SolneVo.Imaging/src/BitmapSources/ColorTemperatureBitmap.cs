/*
 * Stores a color temperature for a chained bitmap and converts a Kelvin temperature into RGB
 * channel multipliers. _TemperatureToRGB clamps the temperature, approximates chromaticity x with
 * a cubic in 1/T, derives y from x, converts the resulting XYZ to RGB, and scales so the largest
 * channel is 1. A static counter gives each constructed instance its own version number, and
 * CopyCore carries only the temperature across.
 */
using System.Windows.Media;
using System;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// BitmapSource that performs color space temperature.
    /// </summary>
    public class ColorTemperatureBitmap : ChainedBitmap
    {
        #region Constants

        /// <summary>
        /// Limits for the clamp at the start of _TemperatureToRGB; values outside 2000 to 23000 use
        /// the nearest limit.
        /// </summary>
        static readonly float m_minTemperatureSupported = 2000.0f;
        static readonly float m_maxTemperatureSupported = 23000.0f;

        #endregion

        #region Fields

        /// <summary>
        /// Shared by all instances and incremented once for each instance built through the public
        /// constructor.
        /// </summary>
        private static int s_version;
        private int m_version;
        private double m_Temperature;

        #endregion

        #region Temperature scale

        /// <summary>
        /// Inputs outside the supported range are clamped, for example 1500 becomes 2000. Range
        /// boundaries are inclusive on the lower branch, so 4000 uses the first cubic and 7000 uses
        /// the second.
        /// </summary>
        private void _TemperatureToRGB(float temperature, out float clrR, out float clrG, out float clrB)
        {
            if (temperature < m_minTemperatureSupported)
            {
                temperature = m_minTemperatureSupported;
            }

            if (temperature > m_maxTemperatureSupported)
            {
                temperature = m_maxTemperatureSupported;
            }

            float x;

            if (temperature <= 4000.0f)
            {
                x = (2.7475e8f / (temperature * temperature * temperature))
                    - (9.85980e5f / (temperature * temperature))
                    + (1.17444e3f / (temperature))
                    + 0.145986f;
            }
            else if (temperature <= 7000.0f)
            {
                x = (-4.6070e9f / (temperature * temperature * temperature))
                    + (2.9678e6f / (temperature * temperature))
                    + (0.09911e3f / (temperature))
                    + 0.244063f;
            }
            else
            {
                x = (-2.0064e9f / (temperature * temperature * temperature))
                    + (1.9018e6f / (temperature * temperature))
                    + (0.24748e3f / (temperature))
                    + 0.237040f;
            }

            // Derives y from x with a quadratic. At 4000 the cubic gives x ≈ 0.3823, and this
            // gives y ≈ 0.3837.
            float y = ((-3.0f * (x) * (x)) + (2.870f * (x)) - 0.275f);

            // Scales to Y = 1. Continuing the 4000 example, X ≈ 0.3823 / 0.3837 ≈ 0.996 and Z ≈ (1
            // − 0.3823 − 0.3837) / 0.3837 ≈ 0.610.
            float X = x / y;
            float Y = 1.0f;
            float Z = (1.0f - x - y) / y;

            float maxChannel = 0.0f;

            var rgb = new RGB();

            ColorUtility.XyzToRgb(new XYZ(X, Y, Z), ref rgb);

            // Dividing each channel by the largest one makes the dominant channel exactly 1 and
            // the others fractions of it.
            maxChannel = (float)Math.Max(rgb.Red, Math.Max(rgb.Green, rgb.Blue));

            clrR = (float)(rgb.Red / maxChannel);
            clrG = (float)(rgb.Green / maxChannel);
            clrB = (float)(rgb.Blue / maxChannel);
        }

        #endregion

        #region Constructor

        protected ColorTemperatureBitmap()
        {
            HookUpEvents();
        }

        public ColorTemperatureBitmap(BitmapSource source, double temperature)
            : base(source)
        {
            HookUpEvents();

            // Takes the counter's value before the increment, so the first instance gets 0 and the
            // next gets 1.
            m_version = s_version++;
            m_Temperature = temperature;
        }

        #endregion

        #region Freezable

        /// <summary>
        /// Makes a clone of this instance, copying the <see cref="Freezable.IsFrozen"/> of the original instance.
        /// </summary>
        /// <seealso cref="Freezable.Clone"/>
        new public ColorTemperatureBitmap Clone()
        {
            return (ColorTemperatureBitmap)base.Clone();
        }

        /// <summary>
        /// Makes a clone of this instance, copying the <see cref="Freezable.IsFrozen"/> of the original instance.
        /// </summary>
        /// <seealso cref="Animatable.CloneCurrentValue"/>
        new public ColorTemperatureBitmap CloneCurrentValue()
        {
            return (ColorTemperatureBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Makes the instance a clone (deep copy) of the specified <see cref="Freezable"/> using base (non-animated) property values.
        /// </summary>
        /// <seealso cref="Freezable.CopyCore"/>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            var source = (ColorTemperatureBitmap)sourceBitmap;

            // Only the temperature is assigned here; m_version is not copied.
            m_Temperature = source.m_Temperature;
        }

        #endregion
    }
}
