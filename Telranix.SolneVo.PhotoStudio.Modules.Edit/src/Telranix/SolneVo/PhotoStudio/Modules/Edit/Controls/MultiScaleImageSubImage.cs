/*
 * Displays one tile of a multi-scale image by copying pixels from the tile's bitmap into its own
 * WriteableBitmap Source. Prepare paints the tile's current bitmap and subscribes to TileUpdated.
 * Each later update is copied either straight into the back buffer or on a background task whose
 * result is written back on the caller's synchronization context. IsContentVisible drives two
 * visual states and hides the content while an asynchronous copy is pending.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using System.Diagnostics;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls
{
    public class MultiScaleImageSubImage : Control
    {
        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // State changes before this point are skipped, so the first state is applied here
            // without transitions and matches whatever IsContentVisible already holds.
            _initialized = true;
            UpdateVisualState(false);
        }

        private void UpdateVisualState(bool useTransitions = true)
        {
            if (!_initialized)
            {
                return;
            }
            VisualStateManager.GoToState(this, IsContentVisible ? "ContentVisible" : "ContentNotVisible", useTransitions);
        }

        #endregion Methods

        #region Properties

        public bool IsContentVisible
        {
            get { return (bool)GetValue(IsContentVisibleProperty); }
            set { SetValue(IsContentVisibleProperty, value); }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Defaults to false, so the content starts hidden. Each change of value calls
        /// OnIsContentVisibleChanged with the old and new values.
        /// </summary>
        public static readonly DependencyProperty IsContentVisibleProperty = DependencyProperty.Register("IsContentVisible", typeof(bool), typeof(MultiScaleImageSubImage),
                            new PropertyMetadata(false, (b, e) => ((MultiScaleImageSubImage)b).OnIsContentVisibleChanged((bool)e.OldValue, (bool)e.NewValue)));
        #endregion

        protected virtual void OnIsContentVisibleChanged(bool oldValue, bool newValue)
        {
            UpdateVisualState();
        }

        #region Fields

        private bool _initialized;

        #endregion

        static MultiScaleImageSubImage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiScaleImageSubImage), new FrameworkPropertyMetadata(typeof(MultiScaleImageSubImage)));
        }

        #region SourceProperty

        /// <summary>
        /// Must hold a WriteableBitmap whenever a tile update arrives, because both copy paths cast
        /// it.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(BitmapSource), typeof(MultiScaleImageSubImage),
            new PropertyMetadata(null));

        #endregion

        public void Prepare(MultiScaleImageTile tile)
        {
            // Paints with the tile's stored options, so the tile must have been updated once
            // already. If Options is still null, UpdateTile throws NullReferenceException.
            UpdateTile(tile, tile.Source, tile.Timestamp, tile.Options);

            tile.TileUpdated += tile_TileUpdated;
        }

        private void tile_TileUpdated(MultiScaleImageTile b, TileUpdatedEventArgs e)
        {
            // IsAsync picks the path: true queues a background copy, and false writes straight
            // into the back buffer on the calling thread.
            if (e.IsAsync)
            {
                UpdateTile(b, e.Source, e.Timestamp, e.Options);
            }
            else
            {
                UpdateTileSync(b, e.Source);
            }
        }

        /// <summary>
        /// Synchronous path: locks Source on the calling thread, copies the clipped region in
        /// place, and marks the content visible even when nothing overlaps.
        /// </summary>
        private void UpdateTileSync(MultiScaleImageTile b, BitmapSource e)
        {
            var sourceBounds = e.Bounds();
            var destBounds = Source.Bounds();
            var wantedBounds = b.SourceRect;

            var detail = default(Int32Thickness);
            // The requested source rectangle is intersected with the tile bitmap's bounds. Each
            // edge of destBounds is then moved inward by the matching side of detail, so the
            // destination shrinks along with the clipped source.
            wantedBounds = wantedBounds.IntersectDetail(sourceBounds, out detail);
            destBounds = destBounds.Inflate(-detail.Left, -detail.Top, -detail.Right, -detail.Bottom);

            if (destBounds.Width > 0 && destBounds.Height > 0)
            {
                var writableBitmap = (WriteableBitmap)Source;
                writableBitmap.Lock();
                // Gives the byte offset of the destination's top-left pixel: rows times stride,
                // plus columns times bytes per pixel, with bits rounded up to whole bytes. For
                // Y=4, X=10, a 4096-byte stride and 32 bits per pixel, the offset is 4*4096 + 10*4
                // = 16424.
                var offset = destBounds.Y * writableBitmap.BackBufferStride + destBounds.X * ((writableBitmap.Format.BitsPerPixel + 7) / 8);
                try
                {
                    // The size argument is the number of bytes left from the offset to the end of
                    // the back buffer, and the back buffer's stride is the row step.
                    e.CopyPixels(wantedBounds, writableBitmap.BackBuffer + offset,
                        writableBitmap.BackBufferStride * writableBitmap.PixelHeight - offset,
                        writableBitmap.BackBufferStride);
                }
                catch (System.AccessViolationException ex)
                {
                    System.Console.WriteLine(ex.Message);
                    // After a failed copy, the same region is filled with a solid colour instead:
                    // red for an access violation and green for any other exception.
                    new ColoredBitmap(e.PixelWidth, e.PixelHeight, Colors.Red, writableBitmap.Format)
                        .CopyPixels(wantedBounds, writableBitmap.BackBuffer + offset,
                        writableBitmap.BackBufferStride * writableBitmap.PixelHeight - offset,
                        writableBitmap.BackBufferStride);
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    new ColoredBitmap(e.PixelWidth, e.PixelHeight, Colors.Green, writableBitmap.Format)
                        .CopyPixels(wantedBounds, writableBitmap.BackBuffer + offset,
                        writableBitmap.BackBufferStride * writableBitmap.PixelHeight - offset,
                        writableBitmap.BackBufferStride);
                }
                writableBitmap.AddDirtyRect(destBounds);
                writableBitmap.Unlock();
            }

            IsContentVisible = true;
        }

        /// <summary>
        /// Asynchronous path: hides the content and copies the clipped region into a new buffer on
        /// the options' scheduler. It then writes that buffer into Source on the synchronization
        /// context current at the call. Such a context must exist, or
        /// FromCurrentSynchronizationContext throws.
        /// </summary>
        private void UpdateTile(MultiScaleImageTile b, BitmapSource e, int timestamp, ParallelOptions options)
        {
            IsContentVisible = false;

            var cancellationToken = options.CancellationToken;
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            var sourceBounds = e.Bounds();
            var destBounds = Source.Bounds();
            var wantedBounds = b.SourceRect;

            var format = e.Format;

            var scheduler = options.TaskScheduler;

            // The task uses the tile's own token, while the continuation uses the token from the
            // arguments. In Prepare and in UpdateAsync, both come from the same options.
            Task.Factory.StartNew(() =>
            {
                var sw = new Stopwatch();
                sw.Start();
                Int32Thickness detail = default;

                try
                {
                    wantedBounds = wantedBounds.IntersectDetail(sourceBounds, out detail);
                    // destBounds is a captured local, so the continuation writes to the shrunk
                    // rectangle computed here.
                    destBounds = destBounds.Inflate(-detail.Left, -detail.Top, -detail.Right, -detail.Bottom);

                    if (destBounds.Width > 0 && destBounds.Height > 0)
                    {
                        var outData = new IppMemoryBitmap(destBounds.Width, destBounds.Height, format, 0);
                        try
                        {
                            e.CopyPixels(wantedBounds, outData.Buffer, outData.BufferSize, outData.Stride);
                        }
                        catch (System.AccessViolationException ex)
                        {
                            // A failed copy leaves a solid fill instead: yellow for an access
                            // violation and blue for any other exception.
                            new ColoredBitmap(e.PixelWidth, e.PixelHeight, Colors.Yellow, outData.Format)
                                .CopyPixels(wantedBounds, outData.Buffer, outData.BufferSize, outData.Stride);
                            System.Console.WriteLine(ex.Message);
                        }
                        catch (System.Exception ex)
                        {
                            new ColoredBitmap(e.PixelWidth, e.PixelHeight, Colors.Blue, outData.Format)
                                .CopyPixels(wantedBounds, outData.Buffer, outData.BufferSize, outData.Stride);
                            System.Console.WriteLine(ex.Message);
                        }
                        outData.Freeze();
                        sw.Stop();
                        return outData;
                    }
                    return null;
                }
                finally
                {
                    sw.Stop();
                }
            }, b.Options.CancellationToken, TaskCreationOptions.None, scheduler).ContinueWith(antecedant =>
            {
                // Runs only when the copy task ran to completion and the token was not cancelled,
                // so a faulted or cancelled copy leaves the content hidden. A null result means
                // there was no overlap, and the content is shown without writing.
                var data = antecedant.Result;
                if (data != null)
                {
                    ((WriteableBitmap)Source).WritePixels(destBounds, data.Buffer, data.BufferSize, data.Stride);
                }

                IsContentVisible = true;

            }, cancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void Clear(MultiScaleImageTile tile)
        {
            tile.TileUpdated -= (tile_TileUpdated);
        }

        #region SourceProperty

        public BitmapSource Source
        {
            get { return (BitmapSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        #endregion
    }
}
