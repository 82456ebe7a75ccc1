/*
 * Copies pixels from the source bitmap, then runs a 3D lookup table over the copied buffer in
 * place, with a strength amount; the table and amount come from the constructor or from the
 * settable properties.
 */
using Telranix.SolneVo.Imaging;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#nullable enable

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class LutBitmap : ChainedBitmap
    {
        private object? _tag = null;
        private Lut3D? _lut;
        private float _amount;

        protected LutBitmap() { }

        public LutBitmap(BitmapSource source, Lut3D lut, double amount = 1.0)
            : base(source)
        {
            // The lookup runs directly on the raw copied buffer, so only four-float RGBA sources
            // are accepted.
            if (source.Format != PixelFormats.Rgba128Float)
                throw new ArgumentOutOfRangeException("source.Format", "Rgba128Float expected.");

            Lut = lut ?? throw new ArgumentNullException("lut");
            Amount = (float)amount;
        }

        public object? Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public Lut3D? Lut
        {
            get { return _lut; }
            set { _lut = value; }
        }

        public float Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // For black-and-white tables the amount is capped at 1: an Amount of 1.5 becomes 1.0,
            // and other tables use Amount unchanged.
            float amount = Lut.IsBlackAndWhite ? System.Math.Min(Amount, 1.0f) : Amount;
            // The buffer holds only the copied region, so its rectangle is shifted to start at
            // 0,0.
            IPP.LUT3D_32f_AC4IR(buffer, stride, sourceRect.OffsetTo(0, 0), Lut.Data, Lut.Size, amount, true);
        }
    }
}
