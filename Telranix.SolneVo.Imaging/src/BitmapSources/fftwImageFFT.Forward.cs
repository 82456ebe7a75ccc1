using System;
using FFTWSharp;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public partial class fftwImageFFT
    {
        #region Constructors

        /// <summary>
        /// Forward real-to-complex transform of image. The spectrum keeps Width / 2 + 1 complex
        /// columns, the rest being the conjugate mirror; the real width is kept for FFTI. Plan
        /// creation is serialized by syncObject.
        /// </summary>
        public fftwImageFFT(fftwImage image, object syncObject)
            : base((image.Width / 2 + 1) * image.Height * 8)
        {
            _nwidth = image.Width;
            this.Width = image.Width / 2 + 1;
            this.Height = image.Height;

            lock (syncObject)
            {
                var plan = fftwf.dft_r2c_2d(this.Height, _nwidth, image.DangerousGetHandle(), this.DangerousGetHandle(), fftw_flags.Estimate);

                fftwf.execute(plan);

                fftwf.destroy_plan(plan);
            }
        }

        #endregion
    }
}
