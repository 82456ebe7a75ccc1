using System;
using System.Windows;
using SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public partial class Trimap
    {
        private SharedMatting? solver;

        private int OnSolverProgress(SharedMattingProgress stage, int iters, int expected, float time)
        {
            var args = new SharedMattingProgressEventArgs(stage, iters, expected, time);
            Progress?.Invoke(this, args);
            return args.Cancel ? 1 : 0;
        }

        /// <summary>
        /// Copies the 8-bit alpha matte of sourceRect, solved by shared matting over the image and
        /// the expanded trimap on the first call.
        /// </summary>
        public void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int stride)
        {
            if (solver == null)
            {
                solver = new SharedMatting(image.Buffer, image.Stride, matte.Buffer, matte.Stride, matte.Width, matte.Height, IPP.GetChannelCount(image.Format));
                solver.SetProgressCallback(OnSolverProgress);
            }
            solver.CopyPixels(sourceRect, buffer, stride);
        }
    }
}
