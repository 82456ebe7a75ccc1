/*
 * Pixel-copy helpers for WPF bitmaps: two routines that bound a source rectangle placed into a
 * destination, and a clone-stamp routine that blends a tiled source into a WriteableBitmap through
 * a brush mask. CloneStamp clips one shared width and height against three positions and the
 * bitmap sizes. It then walks each source tile the stamp covers and blends byte by byte through
 * three lookup tables. The caller's isLocked flag carries the bitmap's lock state across calls, so
 * several stamps can hold the back buffer locked until a final call releases it.
 */
using Telranix.SolneVo.Imaging.BitmapSources;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Helpers
{
  public static class PaintHelper
  {
    /// <summary>
    /// Returns true only when the copy fits. The rect origin and size must be non-negative, the
    /// size no larger than the destination, and the destination offset must leave room for the
    /// whole rect: a width of 100 with a rect width of 30 allows destinationX from 0 to 70.
    /// </summary>
    public static bool CheckOutOfRange(int destinationPixelWidth, int destinationPixelHeight, Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
    {
      if (sourceRect.X < 0)
      {
        return false;
      }

      if (sourceRect.Y < 0)
      {
        return false;
      }
      if (sourceRect.Width < 0)
      {
        return false;
      }
      if (sourceRect.Width > destinationPixelWidth)
      {
        return false;
      }
      if (sourceRect.Height < 0)
      {
        return false;
      }
      if (sourceRect.Height > destinationPixelHeight)
      {
        return false;
      }
      if (destinationX < 0)
      {
        return false;
      }
      if (destinationX > destinationPixelWidth - sourceRect.Width)
      {
        return false;
      }
      if (destinationY < 0)
      {
        return false;
      }
      if (destinationY > destinationPixelHeight - sourceRect.Height)
      {
        return false;
      }
      // A null buffer or a stride below 1 also makes the check fail.
      if (sourceBuffer == IntPtr.Zero)
      {
        return false;
      }
      if (sourceBufferStride < 1)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Clips instead of rejecting. A negative destination offset moves the source origin forward by
    /// that amount and shrinks the size, then any overhang past the right or bottom edge is cut.
    /// With destinationX -10, rect X 0 and width 50 in a 100-wide destination, the result is rect X
    /// 10, width 40, destinationX 0.
    /// </summary>
    public static bool FixOutOfRange(int destinationPixelWidth, int destinationPixelHeight, ref Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, ref int destinationX, ref int destinationY)
    {
      var newRect = sourceRect;
      if (destinationX < 0)
      {
        newRect.X += -destinationX;
        newRect.Width -= -destinationX;
        destinationX = 0;
      }

      if (destinationY < 0)
      {
        newRect.Y += -destinationY;
        newRect.Height -= -destinationY;
        destinationY = 0;
      }

      int possibleEndX = destinationX + newRect.Width;
      int possibbleEndY = destinationY + newRect.Height;

      if (possibleEndX > destinationPixelWidth)
      {
        int diff = possibleEndX - destinationPixelWidth;
        newRect.Width -= diff;
      }

      if (possibbleEndY > destinationPixelHeight)
      {
        int diff = possibbleEndY - destinationPixelHeight;
        newRect.Height -= diff;
      }

      sourceRect = newRect;

      // False means nothing is left to copy; sourceRect and the offsets have still been updated
      // through ref.
      if (sourceRect.Width <= 0 || sourceRect.Height <= 0)
      {
        return false;
      }

      return true;

    }

    /// <summary>
    /// The brush is read as one byte per pixel, while the source and destination use their own
    /// formats' bytes per pixel. Returns the destination rectangle that was written and marked
    /// dirty, or Int32Rect.Empty when clipping leaves no area.
    /// </summary>
    public static Int32Rect CloneStamp(TiledBitmap<WriteableBitmapTile, WriteableBitmapTileFactory> source, WriteableBitmap current, IppMemoryBitmap brush, Int32Point destinationPosition, Int32Point sourcePosition, Int32Point brushPosition, int width, int height, ref bool isLocked, bool dontUnlock)
    {
      var destinationBitmap = current;

      // Uses the most negative of the three X positions so all three shift together and stay
      // aligned. With source 5, destination -3 and brush 0, each moves by 3 and the width shrinks
      // by 3.
      int posDiffX = Math.Min(sourcePosition.X, Math.Min(destinationPosition.X, brushPosition.X));
      if (posDiffX < 0)
      {
        sourcePosition.X -= posDiffX;
        destinationPosition.X -= posDiffX;
        brushPosition.X -= posDiffX;
        width += posDiffX;
      }

      int posDiffY = Math.Min(sourcePosition.Y, Math.Min(destinationPosition.Y, brushPosition.Y));
      if (posDiffY < 0)
      {
        sourcePosition.Y -= posDiffY;
        destinationPosition.Y -= posDiffY;
        brushPosition.Y -= posDiffY;
        height += posDiffY;
      }

      // The right edge is cut by the largest overhang among source, destination and brush; both
      // source and destination are measured against current's size.
      int diffS = Math.Max(0, sourcePosition.X + width - current.PixelWidth);
      int diffD = Math.Max(0, destinationPosition.X + width - current.PixelWidth);
      int diffUs = Math.Max(0, brushPosition.X + width - brush.PixelWidth);
      int wdiff = Math.Max(diffS, Math.Max(diffD, diffUs));
      if (wdiff > 0)
      {
        width -= wdiff;
      }

      diffS = Math.Max(0, sourcePosition.Y + height - current.PixelHeight);
      diffD = Math.Max(0, destinationPosition.Y + height - destinationBitmap.PixelHeight);
      diffUs = Math.Max(0, brushPosition.Y + height - brush.PixelHeight);
      int hdiff = Math.Max(diffS, Math.Max(diffD, diffUs));
      if (hdiff > 0)
      {
        height -= hdiff;
      }
      if (width > 0 && height > 0)
      {
        int bppSource = source.Format.BytesPerPixel();
        int bppDestination = destinationBitmap.Format.BytesPerPixel();
        // Each destination byte becomes the LinearDodge table applied to the Multiply result of
        // source and brush and the Lighten result of destination and brush.
        var lutDodge = new Lut(BlendHelper.GetLut(BlendMode.LinearDodge));
        var lutMultiply = new Lut(BlendHelper.GetLut(BlendMode.Multiply));
        var lutLighten = new Lut(BlendHelper.GetLut(BlendMode.Lighten));
        // isLocked is passed back, so a later call that shares it skips Lock while the bitmap is
        // still locked (dontUnlock).
        if (!isLocked)
        {
          current.Lock();
          isLocked = true;
        }

        var destBuffer = destinationBitmap.BackBuffer;
        var brushBuffer = brush.Buffer;
        int destinationStride = destinationBitmap.BackBufferStride;
        int sourceStride = brush.Stride;


        // Moves both pointers to the stamp's top-left corner. The brush offset adds X without a
        // pixel size because the brush has one byte per pixel.
        destBuffer = IntPtr.Add(destBuffer, destinationPosition.X * bppDestination + destinationPosition.Y * destinationStride);
        brushBuffer = IntPtr.Add(brushBuffer, brushPosition.X + brushPosition.Y * sourceStride);

        Int32Rect src = new Int32Rect(sourcePosition.X, sourcePosition.Y, width, height);
        Int32Rect dest = new Int32Rect(destinationPosition.X, destinationPosition.Y, width, height);

        var stampRect = src;

        // Tile index ranges are inclusive. With a tile width of 256, a stamp at X 250 with width
        // 20 gives (250+20-1)/256 = 1, so tiles 0 through 1 are visited.
        int tileStartX = stampRect.X / source.TileWidth;
        int tileEndX = (stampRect.Right() - 1) / source.TileWidth;

        int tileStartY = stampRect.Y / source.TileHeight;
        int tileEndY = (stampRect.Bottom() - 1) / source.TileHeight;
        
        for (int tileY = tileStartY; tileY <= tileEndY; tileY++)
        {
          for (int tileX = tileStartX; tileX <= tileEndX; tileX++)
          {
            var tileImage = source.GetTile(tileX, tileY);

            var intersect = Int32RectExtensions.Intersect(stampRect, tileImage.SourceRect);
            // px and py place this tile's piece within the stamp and offset the destination and
            // brush pointers. The intersect is then made tile-local so it can index the tile's own
            // back buffer.
            int px = intersect.X - stampRect.X;
            int py = intersect.Y - stampRect.Y;

            intersect.X = intersect.X - tileImage.SourceRect.X;
            intersect.Y = intersect.Y - tileImage.SourceRect.Y;

            var destPixelRepeatOffset = px * bppDestination + py * destinationStride;
            var sourcePixelRepeatOffset = px + py * sourceStride;

            var destPixelOffset = destBuffer + destPixelRepeatOffset;
            var sourcePixelOffset = brushBuffer + sourcePixelRepeatOffset;

            // Tiles that are not loaded are skipped, leaving that part of the destination
            // unchanged, though it still lies inside the returned rectangle.
            if (tileImage.IsLoaded)
            {
              var srcWriteableBitmap = tileImage.Source!;
              unsafe
              {
                for (int row = 0; row < intersect.Height; row++)
                {
                  var t = (byte*)(srcWriteableBitmap.BackBuffer + (intersect.X * bppSource) + (intersect.Y + row) * srcWriteableBitmap.BackBufferStride);
                  var d = (byte*)(destPixelOffset + row * destinationStride);
                  var s = (byte*)(sourcePixelOffset + row * sourceStride);
                  for (int col = 0; col < intersect.Width; col++)
                  {
                    // This loop runs bppDestination times and advances the tile pointer on every
                    // byte, so source and destination are expected to share a pixel size. The
                    // brush pointer advances once per pixel.
                    for (int b = 0; b < bppDestination; b++)
                    {
                      *d = lutDodge.Get(lutMultiply.Get(*t, *s), lutLighten.Get(*d, *s));
                      d++;
                      t++;
                    }
                    s++;
                  }
                }
              }
            }
          }
        }

        var result = new Int32Rect(destinationPosition.X, destinationPosition.Y, width, height);

        destinationBitmap.AddDirtyRect(result);

        // With dontUnlock set, the lock is kept and isLocked stays true for the next call.
        if (!dontUnlock)
        {
          current.Unlock();
          isLocked = false;
        }
        return result;
      }

      return Int32Rect.Empty;
    }
  }
}
