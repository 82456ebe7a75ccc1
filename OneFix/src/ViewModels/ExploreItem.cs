/*
 * Holds the data for one explore entry (title, description, image location, path and metadata) as
 * plain fields, with no change notification. Thumbnail decodes the Image location into a bitmap on
 * its first read and caches it. Setting Image after that first read does not reset the cached
 * bitmap. SquareIcon builds a new circular progress control on every read, sized from the shared
 * static ImageHeight.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using SolneVo.UI.Control;
using OneFix.Helpers;
using System.Windows.Controls;
using System.Windows;
using System.IO;
using SolneVo.Core.Imaging;

namespace OneFix.ViewModels
{
    public class ExploreItem
    {
        #region Fields
        /// <summary>
        /// Shared by every instance and writable, so changing it resizes any SquareIcon built
        /// afterwards. With 450, integer division gives a size of 22 (450 / 20), a left and top
        /// margin of 214 ((450 - 22) / 2) and a border of 12 (450 / 35).
        /// </summary>
        public static int ImageHeight = 450;
        private ImageSource _thumbnail;
        private string _title;
        private string _description;
        private string _image;
        private string _path;
        private Dictionary<string, string> _metadata;
        #endregion

        #region Constructors
        public ExploreItem()
        {
        }
        #endregion

        #region Public Methods

        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }

        public ImageSource Thumbnail
        {
            get
            {
                // With no image location the getter returns null and tries again on the next read;
                // once a bitmap exists it is returned as is.
                if (this._thumbnail == null && !string.IsNullOrEmpty(this._image))
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile | BitmapCreateOptions.PreservePixelFormat;
                    // Only the height is set, so the decoder scales the width to keep the image's
                    // aspect ratio. This keeps memory use small for a 120-pixel-high preview.
                    bitmap.DecodePixelHeight = 120;
                    // RelativeOrAbsolute lets Image hold either a relative or an absolute
                    // location.
                    bitmap.UriSource = new Uri(this._image, UriKind.RelativeOrAbsolute);
                    bitmap.EndInit();
                    this._thumbnail = bitmap;
                }
                return this._thumbnail;
            }
        }

        public string Image
        {
            get
            {
                return this._image;
            }
            set
            {
                this._image = value;
            }
        }

        public string Path
        {
            get
            {
                return this._path;
            }
            set
            {
                this._path = value;
            }
        }

        public Dictionary<string, string> Metadata
        {
            get
            {
                return this._metadata;
            }
            set
            {
                this._metadata = value;
            }
        }

        /// <summary>
        /// Every explore entry can be removed, unlike the base PhotoItem.
        /// </summary>
        public bool CanRemove
        {
            get { return true; }
        }

        public UIElement SquareIcon
        {
            get
            {
                // A new control is made on each read because a WPF element can have only one
                // parent, so each consumer gets its own instance.
                ClassicCircularProgressBar progress = new ClassicCircularProgressBar();
                progress.Width = ImageHeight / 20;
                progress.Height = ImageHeight / 20;
                // Offsets the ring by half the leftover space so it sits in the middle of an
                // ImageHeight square.
                progress.Margin = new Thickness((ImageHeight - progress.Width) / 2, (ImageHeight - progress.Height) / 2, 0, 0);
                progress.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                progress.VerticalAlignment = VerticalAlignment.Center;
                progress.Stretch = Stretch.Fill;
                progress.InnerBorderThickness = ImageHeight / 20;
                progress.InnerBorderBrush = new SolidColorBrush(Color.FromArgb(255, 239, 239, 239));
                progress.BorderThickness = ImageHeight / 35;
                progress.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 107, 130));
                // Value 100 draws the ring fully filled.
                progress.Value = 100;
                return progress;
            }
        }
        #endregion
    }
}
