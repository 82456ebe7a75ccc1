/*
 * Wraps caller-owned colour and trimap buffers as image views and passes each matting step on to
 * one MyGlobalMatting built over those views. The caller runs the steps in turn: init, boundaries,
 * samples, matting and copy-out. This wrapper adds no order checks of its own. Progress events
 * from the engine become calls to one optional callback, and a non-zero reply from it cancels the
 * run.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Telranix.SolneVo.Imaging;

namespace SolneVo.Imaging
{
    /// <summary>
    /// Global sampling matting over caller-owned buffers: an 8-bit colour image and its 8-bit
    /// trimap (0 background, 128 unknown, 255 foreground). Runs <see cref="MyGlobalMatting"/> on
    /// views of the two buffers, which must outlive this object.
    /// </summary>
    public sealed class MyFasterGlobalMatting : IDisposable
    {
        private readonly IppImage _image;
        private readonly IppImage _trimap;
        private readonly MyGlobalMatting _matting;
        private GlobalMattingProgressDelegate _progress;

        public MyFasterGlobalMatting(int width, int height, IntPtr image, int imageStride, IntPtr trimap, int trimapStride)
        {
            // The colour buffer carries 3 or 4 bytes per pixel; its stride tells which.
            IppFormat format = imageStride / Math.Max(width, 1) >= 4 ? IppFormat.ippFormat_8u_C4 : IppFormat.ippFormat_8u_C3;
            // Channel test above, worked: width 100 with stride 400 gives 4 and picks four
            // channels; stride 300, or a padded 304, gives 3 and picks three; Math.Max stops a
            // zero width from dividing by zero.
            _image = new IppImage(width, height, format, image, imageStride, default(Int32Thickness), true);
            _trimap = new IppImage(width, height, IppFormat.ippFormat_8u_C1, trimap, trimapStride, default(Int32Thickness), false);
            _matting = new MyGlobalMatting(_image, _trimap);
            // Subscribed once here and removed in Dispose, so the engine's event stops referring
            // to this wrapper before the views are disposed.
            _matting.Progress += OnProgress;
        }

        public void Dispose()
        {
            _matting.Progress -= OnProgress;
            _image.Dispose();
            _trimap.Dispose();
        }

        public void SetProgressCallback(GlobalMattingProgressDelegate callback)
        {
            // OnProgress reads this field at every event, so replacing or clearing the callback
            // takes effect at the next event.
            _progress = callback;
        }

        private void OnProgress(object sender, GlobalMattingProgressEventArgs e)
        {
            // With no callback the run goes on; otherwise stage, counts and time (narrowed to
            // float) are passed out, and any non-zero reply sets Cancel for the engine to read.
            if (_progress != null && _progress(e.Stage, e.Iterations, e.Expected, (float)e.Time) != 0)
                e.Cancel = true;
        }

        public bool Init(bool useOpenMP) => _matting.Init();

        public bool InitBoundaries() => _matting.InitBoundaries();

        public void AddRandomBackgroundAndForeground() => _matting.AddRandomBackgroundAndForeground();

        public void SortBoundariesByIntensity() => _matting.SortBoundariesByIntensity();

        public void InitSamples() => _matting.InitSamples();

        public void ComputeMatting(Int32Rect sourceRect, int iterations, int threads, bool patchLoop, bool fastSqrt)
        {
            // A zero or negative iteration count skips matting altogether; a thread count below 1
            // is raised to 1 so that ParallelOptions gets a valid degree.
            if (iterations > 0)
                _matting.ComputeMattingAlt(sourceRect, iterations, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(threads, 1) });
        }

        public void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int stride, int mode, float threshold)
            => _matting.CopyPixels(sourceRect, buffer, stride, mode, threshold);
    }
}
