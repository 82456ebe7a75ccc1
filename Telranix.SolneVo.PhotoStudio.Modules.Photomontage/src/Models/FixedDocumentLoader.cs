/*
 * Collects image shapes while elements are built and fills them with bitmaps in a later pass.
 * AddImage groups each shape under its path. Load then resolves every distinct path once through
 * TryLoadImage and copies the image into each registered shape's existing ImageBrush. TryLoadImage
 * looks in an LRU cache of weak references first, then reads either a part inside a package file
 * or a thumbnail from the prop data search paths, and finally fixes the pixel format and shrinks
 * the result to the requested ImageLength. Only image registration is handled; the metafile, text,
 * path-text and render-target members throw NotImplementedException.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Caching;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
    public class FixedDocumentLoader : IDocumentLoader
    {
        /// <summary>
        /// Maps each image path to every shape that asked for it, so a path used by several nodes
        /// is loaded only once per Load.
        /// </summary>
        private Dictionary<string, List<Shape>> _images;

        public FixedDocumentLoader()
        {
            _images = new Dictionary<string, List<Shape>>();
        }

        private void UpdateImage(Shape shape, Brush other)
        {
            // Only the ImageSource is swapped into the shape's own brush, so the Stretch and
            // RelativeTransform set by ImageDocumentNode.ApplyProperties are kept; shapes whose
            // Fill is not an ImageBrush are left alone.
            if (shape.Fill is ImageBrush && other is ImageBrush)
                ((ImageBrush)shape.Fill).ImageSource = ((ImageBrush)other).ImageSource;
        }

        #region IDocumentLoader Members

        public void AddMetafile(Shape receiver, string url)
        {
            throw new NotImplementedException();
        }

        public void AddMetafile(ContentControl receiver, string url)
        {
            throw new NotImplementedException();
        }

        public void AddImage(Shape receiver, string path)
        {
            // Null or empty paths are ignored, so those shapes never get an image; registering the
            // same shape twice under one path adds it twice.
            if (!string.IsNullOrEmpty(path))
            {
                List<Shape> shapes;
                if (!_images.TryGetValue(path, out shapes))
                {
                    shapes = new List<Shape>();
                    _images.Add(path, shapes);
                }
                shapes.Add(receiver);
            }
        }

        public void AddTextBox(RichTextBox receiver, string xaml)
        {
            throw new NotImplementedException();
        }

        public void AddPathText(Canvas receiver, string xaml)
        {
            throw new NotImplementedException();
        }

        public void AddRenderTargetElement(UIElement receiver)
        {
            throw new NotImplementedException();
        }

        public static BitmapSource CheckCache(string uri)
        {
            if (uri != null)
            {
                LRUCache cache = LRUCache.Current;
                // Entries are weak references, so a bitmap can be collected while its key remains;
                // such stale entries are removed and treated as a miss, and a null uri is always a
                // miss.
                WeakReference reference = cache[uri] as WeakReference;
                if (reference != null)
                {
                    BitmapSource bitmap = reference.Target as BitmapSource;
                    if (bitmap != null)
                        return bitmap;
                    cache.Remove(uri);
                }
            }

            return null;
        }

        public static bool TryLoadImage(string path, ImageLength length, out BitmapSource bitmap)
        {
            // Expects a non-null path; Load passes only the non-empty keys collected by AddImage.
            bitmap = CheckCache(path);
            if (bitmap == null)
            {
                // The reserved MainImage and CutOutImage names are served only from the cache and
                // are never looked up on disk.
                if (path == ImageDocumentNode.MainImage || path == ImageDocumentNode.CutOutImage)
                {
                    bitmap = null;
                    return false;
                }

                // A path with a colon is split at its first colon into a package file and a part
                // name. For example, "frames.pack:img/a.png" opens frames.pack, found through the
                // template search paths, and reads part /img/a.png. If the part is missing, bitmap
                // stays null.
                if (path.Contains(':'))
                {
                    // Embedded resource
                    int index = path.IndexOf(':');
                    string container = DataItem.GetFullPath(path.Substring(0, index), TemplateDataItem.SearchPaths);
                    string url = path.Substring(index + 1);
                    using (Package package = Package.Open(container, FileMode.Open, FileAccess.Read))
                    {
                        Uri uri = PackUriHelper.CreatePartUri(new Uri(url, UriKind.Relative));
                        if (package.PartExists(uri))
                        {
                            using (Stream input = package.GetPart(uri).GetStream(FileMode.Open, FileAccess.Read))
                            {
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    // The part is copied into a MemoryStream and decoded with
                                    // OnLoad, so the whole image is read during EndInit, before
                                    // the part stream and the package are closed.
                                    input.CopyTo(stream);
                                    stream.Seek(0, SeekOrigin.Begin);
                                    BitmapImage b = new BitmapImage();
                                    b.BeginInit();
                                    b.CacheOption = BitmapCacheOption.OnLoad;
                                    b.StreamSource = stream;
                                    b.EndInit();
                                    BitmapSource src = b;
                                    // Palettized images are expanded to 32 bits per pixel: Bgra32
                                    // if any palette entry has alpha below 255, otherwise Bgr32,
                                    // so an alpha channel is kept only when the palette uses one.
                                    if (src.Format.IsPalettized())
                                    {
                                        bool hasTransparency = false;
                                        foreach (Color c in src.Palette.Colors)
                                        {
                                            if(c.A != 255)
                                            {
                                                hasTransparency = true;
                                                break;
                                            }
                                        }
                                        src = new FormatConvertedBitmap(src, hasTransparency ? PixelFormats.Bgra32 : PixelFormats.Bgr32, null, 0.0);
                                    }
                                    bitmap = new Telranix.SolneVo.Imaging.BitmapSources.IppMemoryBitmap(src);
                                    bitmap.Freeze();
                                    // The cache stores the full-size frozen bitmap under the
                                    // original path; the format change and resizing below run on
                                    // every call and are not cached.
                                    LRUCache.Current[path] = new WeakReference(bitmap);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Request from PropData deck
                    string path0 = DataItem.GetFullPath(path, PropDataItem.SearchPaths);
                    // Paths without a colon are resolved against the prop data search paths and
                    // loaded as a thumbnail sized by length, with super-sampling allowed.
                    bitmap = ThumbnailService.GetThumbnail(path0, length, ThumbnailOptions.AllowSuperSample);
                    if (bitmap != null)
                    {
                        bitmap.Freeze();
                        LRUCache.Current[path] = new WeakReference(bitmap);
                    }
                }
            }

            if (bitmap != null)
            {
                // Bitmaps that are still palettized or use more than one byte per channel, such as
                // 16-bit-per-channel images, are converted to Bgra32.
                if (bitmap.Format.IsPalettized() || bitmap.Format.BytesPerChannel() > 1)
                    bitmap = new FormatConvertedBitmap(bitmap, PixelFormats.Bgra32, null, 0.0);

                int maxWidth, maxHeight;
                length.ComputeSize(bitmap.PixelWidth, bitmap.PixelHeight, out maxWidth, out maxHeight);
                // Shrinks only, scaling each axis on its own to exactly maxWidth by maxHeight: a
                // 4000×3000 bitmap with limits 2000×1500 gets ratios 0.5 and 0.5 and becomes
                // 2000×1500, while a bitmap already inside the limits is returned as is.
                if(bitmap.PixelWidth > maxWidth || bitmap.PixelHeight > maxHeight)
                {
                    double ratioX = (double)maxWidth / (double)bitmap.PixelWidth;
                    double ratioY = (double)maxHeight / (double)bitmap.PixelHeight;
                    bitmap = new TransformedBitmap(bitmap, new ScaleTransform(ratioX, ratioY));
                }
            }

            return bitmap != null;
        }

        public void Load(ImageLength length)
        {
            // Must run after every ConvertToUIElement that registered shapes, because UpdateImage
            // needs each shape's ImageBrush Fill to exist.
            foreach (KeyValuePair<string, List<Shape>> pair in _images)
            {
                List<Shape> shapes = pair.Value;
                // An exception while loading one path is swallowed so the other paths still load;
                // shapes of the failed path keep their empty brush.
                try
                {
                    BitmapSource bitmap;
                    if (TryLoadImage(pair.Key, length, out bitmap))
                    {
                        // One frozen brush is built per path and only its ImageSource is copied
                        // into each shape, so all shapes for one path share the same bitmap.
                        ImageBrush other = new ImageBrush(bitmap);
                        other.Freeze();

                        foreach (Shape shape in shapes)
                            UpdateImage(shape, other);
                    }
                }
                catch (Exception) { }
            }
        }
        #endregion
    }
}
