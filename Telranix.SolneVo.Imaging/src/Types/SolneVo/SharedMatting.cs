using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using Telranix.SolneVo.Imaging;

namespace SolneVo.Imaging
{
    /// <summary>
    /// Shared matting (Gastal and Oliveira) over a colour image and its 8-bit trimap. The pixels are
    /// copied at construction; the work runs in the native OpenCV library of the product
    /// (SharedExpandKnown, SharedMatting_8u_C3).
    /// </summary>
    public sealed unsafe class SharedMatting : IDisposable
    {
        private readonly int _width;
        private readonly int _height;
        private readonly int _imageStride;
        private readonly int _trimapStride;
        private IntPtr _image;
        private IntPtr _trimap;
        private IntPtr _alpha;
        private bool _solved;
        private SharedMattingProgressDelegate _progress;

        public SharedMatting(IntPtr image, int imageStride, IntPtr trimap, int trimapStride, int width, int height, int channels)
        {
            _width = width;
            _height = height;
            _imageStride = width * 3;
            _trimapStride = width;
            _image = (IntPtr)NativeMemory.Alloc((nuint)(_imageStride * height));
            _trimap = (IntPtr)NativeMemory.Alloc((nuint)(_trimapStride * height));
            _alpha = (IntPtr)NativeMemory.AllocZeroed((nuint)(_trimapStride * height));

            // The native routine reads 3 bytes per pixel; a 4-channel source loses its fourth byte.
            for (int y = 0; y < height; y++)
            {
                byte* src = (byte*)image + (long)y * imageStride;
                byte* dst = (byte*)_image + (long)y * _imageStride;
                for (int x = 0; x < width; x++, src += channels, dst += 3)
                {
                    dst[0] = src[0];
                    dst[1] = channels > 1 ? src[1] : src[0];
                    dst[2] = channels > 2 ? src[2] : src[0];
                }
                Buffer.MemoryCopy((byte*)trimap + (long)y * trimapStride, (byte*)_trimap + (long)y * _trimapStride, _trimapStride, _trimapStride);
            }
        }

        ~SharedMatting()
        {
            Free();
        }

        public void Dispose()
        {
            Free();
            GC.SuppressFinalize(this);
        }

        private void Free()
        {
            NativeMemory.Free((void*)_image);
            NativeMemory.Free((void*)_trimap);
            NativeMemory.Free((void*)_alpha);
            _image = _trimap = _alpha = IntPtr.Zero;
        }

        public void SetProgressCallback(SharedMattingProgressDelegate callback)
        {
            _progress = callback;
        }

        private bool Report(SharedMattingProgress stage, int iterations, int expected, Stopwatch sw)
        {
            return (_progress?.Invoke(stage, iterations, expected, sw.ElapsedMilliseconds) ?? 0) == 0;
        }

        /// <summary>
        /// Grows the known regions of the trimap into the unknown band where the colours match.
        /// </summary>
        public void ExpandKnown()
        {
            Stopwatch sw = Stopwatch.StartNew();
            if (!Report(SharedMattingProgress.ExpandKnown, 0, 1, sw))
                return;
            MyGlobalMatting.SharedExpandKnown(_image, _imageStride, _trimap, _trimapStride, new Int32Size(_width, _height));
            Report(SharedMattingProgress.ExpandKnown, 1, 1, sw);
        }

        /// <summary>
        /// Copies the alpha matte of <paramref name="sourceRect"/> (8 bits per pixel); the matte is
        /// solved on the first call.
        /// </summary>
        public void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int stride)
        {
            if (!_solved)
            {
                Stopwatch sw = Stopwatch.StartNew();
                if (!Report(SharedMattingProgress.Gathering, 0, 1, sw))
                    return;
                CV.SharedMatting_8u_C3(_image, _imageStride, _trimap, _trimapStride, _alpha, _trimapStride, new Int32Size(_width, _height));
                _solved = true;
                Report(SharedMattingProgress.LocalSmoothing, 1, 1, sw);
            }

            for (int y = 0; y < sourceRect.Height; y++)
            {
                byte* src = (byte*)_alpha + (long)(sourceRect.Y + y) * _trimapStride + sourceRect.X;
                Buffer.MemoryCopy(src, (byte*)buffer + (long)y * stride, stride, sourceRect.Width);
            }
        }
    }
}
