/*
 * View model for one photo file, identified by the path passed to the constructor. Thumbnail,
 * Title and Description raise change notifications through the NotificationObject base. The
 * thumbnail is loaded through LoadThumbnail on its first read and then cached. Refresh reloads it
 * and raises the notification so that bound images redraw. ThumbnailImage returns a new Image
 * control bound one way to Thumbnail, so the first load happens when that binding reads it. Folder
 * and Metadata are worked out from Path.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core.Mvvm;
using SolneVo.Core.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows;
using SolneVo.Core;
using SolneVo.UI.Control;
using OneFix.Helpers;
using System.Windows.Data;
using System.Windows.Controls;

namespace OneFix.ViewModels
{
    public class PhotoItem : NotificationObject
    {
        #region Fields
        public static int ImageHeight = 384;
        private BitmapSource _thumbnail;
        private string _path;
        private string _title;
        private string _description;
        private Dictionary<string, string> _metadata;
        #endregion

        #region Constructors

        /// <summary>
        /// The path is stored without any checks. Folder and Metadata depend on it being a real
        /// file path.
        /// </summary>
        public PhotoItem(string path)
        {
            this._path = path;
        }
        #endregion

        #region Public Methods



        public Image ThumbnailImage
        {
            get
            {
                Image image = new Image();
                image.Width = Defines.ItemThumbnailWidth;
                image.Height = Defines.ItemThumbnailHeight;
                image.Margin = new Thickness(0);
                image.Stretch = Stretch.UniformToFill;
                // Source = this ties the binding to this item rather than to the control's
                // DataContext. A "Thumbnail" change notification pushes a new bitmap into the
                // control.
                Binding binding = new Binding { Source = this, Path = new PropertyPath("Thumbnail"), Mode = BindingMode.OneWay };
                image.SetBinding(Image.SourceProperty, binding);
                return image;
            }
        }

        public BitmapSource Thumbnail
        {
            get
            {
                // If loading returned null, nothing is cached and the next read tries to load
                // again.
                if (this._thumbnail == null)
                {
                    this._thumbnail = this.LoadThumbnail();
                }
                return this._thumbnail;
            }
            set
            {
                this._thumbnail = value;
                // Notifies bindings here; the lazy load in the getter raises no notification,
                // because its caller receives the value directly.
                this.RaisePropertyChanged("Thumbnail");
            }
        }

        private BitmapSource LoadThumbnail()
        {
            // The width is the same one ThumbnailImage gives its control,
            // Defines.ItemThumbnailWidth.
            BitmapSource thumbnailImage = ImageUtils.LoadImageThumbnail(this.Path, (double)Defines.ItemThumbnailWidth, Defines.ThumbnailCacheOptions);
            if (thumbnailImage != null)
            {
                // Freezing makes the bitmap read-only and usable from other threads. The check
                // skips bitmaps the loader already froze.
                if (!thumbnailImage.IsFrozen)
                {
                    thumbnailImage.Freeze();
                }
            }
            return thumbnailImage;
        }

        internal void Refresh()
        {
            // Loads again without checking the cache, then raises the notification itself so bound
            // images update.
            this._thumbnail = this.LoadThumbnail();
            this.RaisePropertyChanged("Thumbnail");
        }

        public string Path
        {
            get { return this._path; }
            // Changing the path raises no notification and keeps any cached thumbnail and
            // metadata.
            set { this._path = value; }
        }

        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
                this.RaisePropertyChanged("Title");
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
                this.RaisePropertyChanged("Description");
            }
        }

        public string Folder
        {
            get
            {
                // For a path such as C:\Photos\Trip\a.jpg, GetDirectoryName gives C:\Photos\Trip
                // and Name gives Trip.
                return new DirectoryInfo(System.IO.Path.GetDirectoryName(this.Path)).Name;
            }
        }

        public Dictionary<string, string> Metadata
        {
            get
            {
                if (this._metadata != null)
                {
                    return this._metadata;
                }

                // Built only once, with the file name and file size under resource-string keys.
                // Later changes to Path are not reflected.
                this._metadata = new Dictionary<string, string>();
                this._metadata.Add(Properties.Resources.MetadataFileName, System.IO.Path.GetFileName(this.Path));
                this._metadata.Add(Properties.Resources.MetadataFileSize, ImageUtils.GetFileSize(this.Path));

                return this._metadata;
            }
        }

        /// <summary>
        /// Photos cannot be removed by default; subclasses such as RecentFile override this.
        /// </summary>
        public virtual bool CanRemove
        {
            get { return false; }
        }

        #endregion
    }
}
