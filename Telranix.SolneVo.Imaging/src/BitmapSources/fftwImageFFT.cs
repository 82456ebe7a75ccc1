/*
 * Holds a complex frequency-domain buffer of 8 bytes per element and turns it back into a real
 * fftwImage with FFTW's 2-D complex-to-real transform. The syncObject overload allocates the
 * result, then runs planning, execution and plan destruction under a lock supplied by the caller,
 * because FFTW's planner is not thread-safe.
 */
using System;
using FFTWSharp;
using System.Numerics;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public partial class fftwImageFFT : fftwBuffer
    {
        #region Constructors

        public fftwImageFFT(int width, int height)
            : base(width * height * 8)
        {
            _nwidth = width;
            this.Width = width;
            this.Height = height;
        }
        #endregion

        #region Methods

        #region M:FFTF

        public unsafe void FFTI(fftwImage result)
        {
            // Plan dimensions are given as rows then columns. Estimate chooses a plan without
            // timing trial runs.
            var plan = fftwf.dft_c2r_2d(this.Height, _nwidth, this.DangerousGetHandle(), result.DangerousGetHandle(), fftw_flags.Estimate);

            fftwf.execute(plan);

            fftwf.destroy_plan(plan);

            float* pData = (float*)result.DangerousGetHandle();

            // FFTW's inverse transform is unnormalized, so the values come back multiplied by the
            // element count. For 256×128 the correction factor is 1/32768.
            float scal = 1.0f / (_nwidth * this.Height);

            for (int i = 0; i < _nwidth * this.Height; ++i)
                *pData++ *= scal;

        }
        #endregion

        #region M:FFTF
        public fftwImage FFTI(object syncObject)
        {
            fftwImage result = new fftwImage(_nwidth, this.Height);

            // Every thread that transforms must pass the same lock object, or planner calls can
            // overlap.
            lock (syncObject)
            {
                FFTI(result);
            }

            return result;
        }
        #endregion

        #endregion

        #region Properties

        #region P:Width

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        #endregion

        #region P:Height

        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        #endregion

        #region P:Buffer

        public unsafe System.Complex* Buffer
        {
            get { return (System.Complex*)this.DangerousGetHandle(); }
        }

        #endregion

        #endregion

        #region Fields

        private int _nwidth;
        private int _width;
        private int _height;

        #endregion
    }
}
