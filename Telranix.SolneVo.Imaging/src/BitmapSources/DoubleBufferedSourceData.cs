/*
 * Wraps a WriteableBitmap with a nesting lock count and a record of the areas changed while it is
 * locked. Callers lock it, write through Buffer or WritePixels, register changed areas with
 * AddDirtyRect, and unlock. When the outermost Unlock finds at least one recorded area, it raises
 * Changing, clears the record, releases the bitmap's lock and then raises Changed. The WritePixels
 * and SetImageData overloads each run that same lock, mark and unlock cycle for the area they
 * write, so every write is reported unless an outer Lock holds the report back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class DoubleBufferedSourceData
    {
        /// <summary>
        /// The wrapped bitmap, which every pixel property and write goes through.
        /// </summary>
        private WriteableBitmap _source;
        /// <summary>
        /// Nesting depth of Lock and TryLock calls, lowered by each Unlock; only the call that
        /// brings it back to zero can raise the events, so every Lock must be paired with exactly
        /// one Unlock.
        /// </summary>
        private uint _backBufferCounter;

        /// <summary>
        /// Keep a list to determine if change all image is necessary
        /// </summary>
        private readonly List<Int32Rect> _dirtyRects;

        /// <summary>
        /// Dirty all rectangle (calculated when adding an rectangle to the dirty rect list.
        /// </summary>
        private Int32Rect _dirtyAll;

        /// <summary>
        /// Copies only the current pixels of the other instance's bitmap; the dirty list, lock
        /// count and event handlers start fresh.
        /// </summary>
        public DoubleBufferedSourceData(DoubleBufferedSourceData mask)
        {
            this._dirtyRects=new List<Int32Rect>();
            this._source = mask.Source.CloneCurrentValue();
        }

        public DoubleBufferedSourceData(BitmapSource bitmapSource)
        {
            this._dirtyRects=new List<Int32Rect>();
            // Copies the given source's pixels into a new writable bitmap, so later writes never
            // touch the source.
            this._source = new WriteableBitmap(bitmapSource);
        }

        public DoubleBufferedSourceData(int pixelWidth, int pixelHeight, PixelFormat pixelFormat)
        {
            this._dirtyRects=new List<Int32Rect>();
            // Creates a blank bitmap at 96 DPI with no palette.
            this._source = new WriteableBitmap(pixelWidth, pixelHeight, 96, 96, pixelFormat, null);
        }

        public int PixelWidth
        {
            get { return this._source.PixelWidth; }
        }

        public int PixelHeight
        {
            get { return this._source.PixelHeight; }
        }

        public void Lock()
        {
            this._source.Lock();
            this._backBufferCounter++;
        }

        /// <summary>
        /// The counter only goes up when the lock is actually taken. If the lock is not taken in
        /// time a TimeoutException is thrown, and no Unlock must follow.
        /// </summary>
        public void TryLock(Duration timeout)
        {
            if (!this._source.TryLock(timeout)) throw new TimeoutException("The bitmap could not be locked within the timeout.");
            this._backBufferCounter++;
        }

        public void Unlock(bool skipChanging = false)
        {
            bool changing = false;

            this._backBufferCounter--;
            if ((this._backBufferCounter == 0) && this._dirtyRects.Count > 0)
            {
                if (!skipChanging) OnChanging();
                changing = true;
                this._dirtyRects.Clear();
                this._dirtyAll = Int32Rect.Empty;
            }

            this._source.Unlock();

            if (changing ) OnChanged();
        }


        public PixelFormat Format
        {
            get { return this._source.Format; }
        }

        public IntPtr Buffer
        {
            get { return this._source.BackBuffer; }

        }

        public int BufferSize
        {
            // Rows are padded to the stride, so the size is stride times height, e.g. stride 400
            // and height 300 give 120000 bytes.
            get { return this._source.BackBufferStride * this._source.PixelHeight; }

        }

        public int BufferStride
        {
            get { return this._source.BackBufferStride; }

        }

        /// <summary>
        /// Must run while the bitmap is locked, because WriteableBitmap.AddDirtyRect throws
        /// otherwise; the rect is also kept so the outermost Unlock knows a change is pending.
        /// </summary>
        public void AddDirtyRect(Int32Rect dirtyRect)
        {
            this._source.AddDirtyRect(dirtyRect);
            this._dirtyRects.Add(dirtyRect);
            if (this._dirtyRects.Count == 1)
            {
                this._dirtyAll = dirtyRect;
            }
            else
            {
                this._dirtyAll = this._dirtyAll.Union(dirtyRect);
            }
        }

        public WriteableBitmap Source
        {
            get { return this._source; }
        }

        public event EventHandler Changing;

        public event EventHandler Changed;

        /// <summary>
        /// Raises Changed alone, without Changing and without touching the lock count or the dirty
        /// list.
        /// </summary>
        public void RaiseChanged()
        {
            OnChanged();
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void OnChanging()
        {
            Changing?.Invoke(this, EventArgs.Empty);
        }

        public DoubleBufferedSourceData Clone()
        {
            return new DoubleBufferedSourceData(this);
        }

        /// <summary>
        /// Copies the pixels first and then registers the change with its own Lock and Unlock pair.
        /// The dirty area keeps the source rect's size but moves to the destination, e.g.
        /// sourceRect (5,5,10,10) written at (100,50) marks (100,50,10,10). If an outer Lock is
        /// held, the events wait for the outer Unlock.
        /// </summary>
        public void WritePixels(Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
        {
            this._source.WritePixels(sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY);

            Lock();
            var dirty = sourceRect;
            dirty.X = destinationX;
            dirty.Y = destinationY;
            AddDirtyRect(dirty);
            Unlock();
        }

        public void WritePixels(Int32Rect sourceRect, WriteableBitmap writeableBitmap, int destinationX, int destinationY)
        {
            // The other bitmap is locked so its BackBuffer pointer can be read and passed on for
            // the copy; its size is taken as stride times height.
            writeableBitmap.Lock();
            WritePixels(sourceRect, writeableBitmap.BackBuffer, writeableBitmap.BackBufferStride * writeableBitmap.PixelHeight,
                        writeableBitmap.BackBufferStride, destinationX, destinationY);
            writeableBitmap.Unlock();
        }

        public void WritePixels(Int32Rect sourceRect, BitmapSource bitmapSource, int destinationX, int destinationY)
        {
            // A source that is not writable is first copied into a new WriteableBitmap.
            var src = bitmapSource as WriteableBitmap ?? new WriteableBitmap(bitmapSource);
            WritePixels(sourceRect, src, destinationX, destinationY);
        }

        public ImageData GetImageData(Int32Rect sourceRect, PixelFormat pixelFormat)
        {
            return _source.GetImageData(sourceRect, pixelFormat);
        }

        public void SetImageData(Int32Rect sourceRect, ImageData imageData, int destinationX, int destinationY)
        {
            // When the formats differ, the data is converted to this bitmap's format and passed
            // back in, and the converted copy is disposed once that call returns.
            if(imageData.Format != this._source.Format)
            {
                using (var convertedData = imageData.Convert(this._source.Format))
                    SetImageData(sourceRect, convertedData, destinationX, destinationY);
            }
            else
            {
                this.WritePixels(sourceRect, imageData.Buffer, imageData.BufferSize, imageData.Stride, destinationX, destinationY);
            }
        }

        public Int32Rect Bounds
        {
            get { return new Int32Rect(0, 0, this.PixelWidth, this.PixelHeight); }
        }
    }
}
