/*
 * Holds the user's image export choices (format, quality, target size, file name and output
 * folder) as a bindable model, and saves part of them as JSON. The recent-folders list keeps
 * existing rooted folders at the front, a null entry as a separator, and two known-folder labels
 * at the end. Save keeps only real folders while serialising and then restores the tail, and
 * TryParse rebuilds it through ValidateFolders. SetImageSize must run after Thumbnail is set,
 * because it records the original pixel size that Reset, CanReset and the reset button visibility
 * compare against. GetOutputFileName combines the folder choice and the file name into the final
 * path.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Controls.Validators;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core.Properties;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    public class ImageExportSettings : ValidationNotificationObject
    {
        #region Fields
        /// <summary>
        /// Limit used by AddFolder, counted only against rooted paths in the list.
        /// </summary>
        public const int MaxRecentFolders = 4;

        BitmapSource _thumbnail;
        /// <summary>
        /// Default quality, which is also the value ValidateQuality restores when a loaded value is
        /// out of range.
        /// </summary>
        ImageExportQuality _quality = ImageExportQuality.High;
        ImageExportFormat _format;

        /// <summary>
        /// Original pixel size recorded by SetImageSize; Reset restores ImageSize to it and
        /// CanReset compares against it.
        /// </summary>
        int _originalWidth;
        int _originalHeight;

        int _minWidth;
        int _minHeight;
        int _maxWidth;
        int _maxHeight;

        private RelayCommand _browse;
        private RelayCommand _resetCommand;

        string _fileName = StringTable.ExportDialog_Unnamed;
        string _folderName = StringTable.ExportDialog_OriginalFolder;

        private string _originalFileName;
        private string _defaultFileName;
        private string _defaultFolder;

        Int32Size _imageSize;
        float _maxScaleFactor;

        bool _isImageSizeValid;

        /// <summary>
        /// Starts with just the two known-folder labels; real folders are later inserted at the
        /// front, and a null entry serves as a separator.
        /// </summary>
        readonly ObservableCollection<string> _recentFolders = new ObservableCollection<string>(new[] { StringTable.ExportDialog_OriginalFolder, StringTable.ExportDialog_MyPictures });
        #endregion

        #region Properties

        [JsonIgnore]
        public string OriginalFileName
        {
            get => _originalFileName;
            set => _originalFileName = value;
        }

        [JsonIgnore]
        public string DefaultFileName
        { 
            get => _defaultFileName;
            set => _defaultFileName = value;
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public ImageExportFormat Format
        {
            get { return _format; }
            set
            {
                // The extension is rewritten only when the setter reports a change, so assigning
                // the same format leaves a hand-edited file name alone.
                if (SetAndRaisePropertyChanged(ref _format, value))
                    UpdateExtension();
            }
        }

        /// <summary>
        /// Swaps the extension of FileName to match the format and keeps any directory part, so
        /// "shots\photo.png" with Jpeg becomes "shots\photo.jpg". Formats other than Jpeg and Png
        /// throw, so a new format needs a case here and in GetOutputFileName.
        /// </summary>
        void UpdateExtension()
        {
            if (!string.IsNullOrEmpty(FileName))
            {
                var directory = System.IO.Path.GetDirectoryName(FileName);
                var filename = System.IO.Path.GetFileNameWithoutExtension(FileName);

                switch (_format)
                {
                    case ImageExportFormat.Jpeg:
                        filename = System.IO.Path.Combine(directory, filename + ".jpg"); break;

                    case ImageExportFormat.Png:
                        filename = System.IO.Path.Combine(directory, filename + ".png"); break;

                    default:
                        throw new NotImplementedException();
                }

                FileName = filename;
            }
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public ImageExportQuality Quality
        {
            get { return _quality; }
            set { SetAndRaisePropertyChanged(ref _quality, value); }
        }

        [JsonIgnore]
        public BitmapSource Thumbnail
        {
            get { return _thumbnail; }
            set { SetAndRaisePropertyChanged(ref _thumbnail, value); }
        }

        /// <summary>
        /// Excluded from JSON, unlike FolderName, Format and Quality, so each export starts from a
        /// fresh name.
        /// </summary>
        [JsonIgnore]
        [Display(Name = "ExportDialog_FileName", ResourceType = typeof(StringTable))]
        [FileName(Extensions = "jpg,jpe,jpeg,png")]
        public string FileName
        {
            get { return _fileName; }
            set { SetAndRaisePropertyChanged(ref _fileName, value); }
        }

        public string FolderName
        {
            get { return _folderName; }
            set { SetAndRaisePropertyChanged(ref _folderName, value); }
        }

        public string DefaultFolder
        {
            get { return _defaultFolder; }
            set { SetAndRaisePropertyChanged(ref _defaultFolder, value); }
        }

        public int MinWidth
        {
            get { return _minWidth; }
            set { SetAndRaisePropertyChanged(ref _minWidth, value); }
        }

        public int MinHeight
        {
            get { return _minHeight; }
            set { SetAndRaisePropertyChanged(ref _minHeight, value); }
        }

        public int MaxWidth
        {
            get { return _maxWidth; }
            set { SetAndRaisePropertyChanged(ref _maxWidth, value); }
        }

        public int MaxHeight
        {
            get { return _maxHeight; }
            set { SetAndRaisePropertyChanged(ref _maxHeight, value); }
        }

        public Int32Size ImageSize
        {
            get { return _imageSize; }
            set
            {
                SetAndRaisePropertyChanged(ref _imageSize, value);
                // ResetButtonVisibility is computed from _imageSize, so it has to be raised again
                // whenever the size changes.
                RaisePropertyChanged(nameof(ResetButtonVisibility));
            }
        }

        public float MaxScaleFactor
        {
            get { return _maxScaleFactor; }
            set { SetAndRaisePropertyChanged(ref _maxScaleFactor, value); }
        }

        public bool IsImageSizeValid
        {
            get { return _isImageSizeValid; }
            set { SetAndRaisePropertyChanged(ref _isImageSizeValid, value); }
        }

        [JsonIgnore]
        public RelayCommand Browse => _browse;

        public ObservableCollection<string> RecentFolders => _recentFolders;
        #endregion

        /// <summary>
        /// Raised by QueryThumbnail; a handler that sets Cancel makes QueryThumbnail return false.
        /// </summary>
        public event CancelEventHandler ThumbnailRequested;

        #region Constructors
        public ImageExportSettings()
        {
            // Shows a folder picker owned by the main window; a confirmed choice goes through
            // AddFolder, which also makes it the current FolderName.
            _browse = new RelayCommand(() =>
            {
                FolderPicker picker = new FolderPicker
                {
                    Title = StringTable.ExportDialog_Browse,
                    Owner = Application.Current.MainWindow
                };

                if (picker.ShowDialog())
                {
                    AddFolder(picker.SelectedPath);
                }
            });

            // CanReset gates the command, so it is enabled only under the same condition that
            // shows the reset button.
            ResetCommand = new RelayCommand(Reset, CanReset);
        }
        #endregion

        [JsonIgnore]
        public RelayCommand ResetCommand
        {
            get { return _resetCommand; }
            set { SetAndRaisePropertyChanged(ref _resetCommand, value); }
        }

        public Visibility ResetButtonVisibility => GetResetButtonVisibility();

        protected Visibility GetResetButtonVisibility()
        {
            // Visible only when both width and height differ from the original; if only one
            // dimension changes, the button stays hidden.
            return _imageSize.Height != _originalHeight && _imageSize.Width != _originalWidth ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Restores the size recorded by SetImageSize; before SetImageSize has run, both recorded
        /// values are zero.
        /// </summary>
        public void Reset()
        {
            ImageSize = new Int32Size(_originalWidth, _originalHeight);
            RaisePropertyChanged(nameof(ImageSize));
            RaisePropertyChanged(nameof(ResetButtonVisibility));
        }

        public bool CanReset()
        {
            return _imageSize.Height != _originalHeight && _imageSize.Width != _originalWidth;
        }

        private void RemoveNullAndEmptyFolders()
        {
            // Prevent null or empty path
            int i = _recentFolders.Count;
            // Walks backwards so that RemoveAt does not shift items not yet visited. It drops
            // every entry that is null, not rooted or not an existing directory, which includes
            // the separator.
            while (i-- > 0)
            {
                if (_recentFolders[i] == null || !Path.IsPathRooted(_recentFolders[i]) || !Directory.Exists(_recentFolders[i]))
                {
                    _recentFolders.RemoveAt(i);
                }
            }
        }

        private void AddLastFolders()
        {
            // The separator is added only when real folders remain, so an emptied list becomes
            // just the two known labels.
            if (_recentFolders.Count > 0)
            {
                // Add a separator
                _recentFolders.Add(null);
            }

            // Add known folders (they can be duplicated)
            _recentFolders.Add(StringTable.ExportDialog_OriginalFolder);
            _recentFolders.Add(StringTable.ExportDialog_MyPictures);
        }

        /// <summary>
        /// While serialising, the list holds only existing rooted folders. The finally block puts
        /// the separator and labels back even when writing throws or fileName is null, and a null
        /// fileName returns false.
        /// </summary>
        public bool Save(string fileName)
        {
            try
            {
                RemoveNullAndEmptyFolders();

                if(fileName != null)
                {
                    var json = JsonConvert.SerializeObject(this);
                    File.WriteAllText(fileName, json);
                    return true;
                }
            }
            finally
            {
                AddLastFolders();
            }

            return false;
        }

        /// <summary>
        /// The Error handler marks each serialisation error as handled, so a bad member is skipped
        /// instead of stopping the read. Any exception, such as a missing file or a null result
        /// reaching the validate calls, gives false and null settings.
        /// </summary>
        public static bool TryParse(string fileName, out ImageExportSettings settings)
        {
            try
            {
                var jsonString = File.ReadAllText(fileName);
                // Disable error logging
                settings = JsonConvert.DeserializeObject<ImageExportSettings>(jsonString, new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.None,
                    Error = (se, ev) => ev.ErrorContext.Handled = true
                });

                settings.ValidateFolders();
                settings.ValidateQuality();

                return true;
            }
            catch (Exception)
            {
                settings = null;
                return false;
            }
        }

        /// <summary>
        /// Returns true when no handler is attached or no handler set Cancel.
        /// </summary>
        public bool QueryThumbnail()
        {
            var e = new CancelEventArgs();
            ThumbnailRequested?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// For example, "IMG_01.jpg" with suffix "_edit" and extension ".png" gives
        /// "IMG_01_edit.png", and a name that already ends in the suffix is not suffixed twice. The
        /// extension is appended as given, so it must include the dot; a null or empty original
        /// name is returned unchanged.
        /// </summary>
        public static string GetDefaultFileName(string originalFileName, string suffix, string extension)
        {
            if (!string.IsNullOrEmpty(originalFileName))
            {
                var filename = System.IO.Path.GetFileNameWithoutExtension(originalFileName);

                if (!string.IsNullOrEmpty(suffix) && !filename.EndsWith(suffix))
                    filename += suffix;

                return filename + extension;
            }

            return originalFileName;
        }

        /// <summary>
        /// Catches numeric enum values read from JSON that fall outside the Low to Maximum range.
        /// </summary>
        void ValidateQuality()
        {
            if (Quality < ImageExportQuality.Low || Quality > ImageExportQuality.Maximum)
            {
                Quality = ImageExportQuality.High;
            }
        }

        /// <summary>
        /// Moves a path already in the list to the front, or inserts a new one there, then selects
        /// it as FolderName.
        /// </summary>
        public void AddFolder(string path)
        {
            var index = _recentFolders.IndexOf(path);

            if (index != -1)
            {
                if (index != 0)
                {
                    _recentFolders.Move(index, 0);
                }
            }
            else
            {
                // When only one entry is left, a separator is placed before it, so the new path
                // ends up first and the separator second.
                if (_recentFolders.Count == 1)
                {
                    _recentFolders.Insert(0, null);
                }

                var count = _recentFolders.Where(f => Path.IsPathRooted(f)).Count();

                // When the number of rooted paths reaches MaxRecentFolders, the item at index
                // count - 2 is removed first; with the limit of 4 that is index 2.
                if (count == MaxRecentFolders)
                {
                    _recentFolders.RemoveAt(count - 2 /* an item for separator */);
                }

                _recentFolders.Insert(0, path);
            }

            FolderName = path;
        }

        /// <summary>
        /// After cleanup, the first entry is the most recent existing folder, or the
        /// original-folder label if none survive. That entry replaces any FolderName that is not an
        /// existing rooted directory.
        /// </summary>
        void ValidateFolders()
        {
            RemoveNullAndEmptyFolders();
            AddLastFolders();

            if (!Path.IsPathRooted(FolderName) || !Directory.Exists(FolderName))
            {
                FolderName = _recentFolders.First();
            }
        }

        /// <summary>
        /// A rooted FolderName is used as it is, the My Pictures label maps to the user's Pictures
        /// folder, and anything else, such as the original-folder label, means the source file's
        /// directory.
        /// </summary>
        public string GetOutputFileName(string path)
        {
            var folder = System.IO.Path.IsPathRooted(FolderName) ? FolderName :
                         FolderName == StringTable.ExportDialog_MyPictures ? Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) :
                         System.IO.Path.GetDirectoryName(path);

            var filename = FileName.Trim();
            // A blank or whitespace-only name falls back to the source file's name.
            filename = string.IsNullOrEmpty(filename) ? System.IO.Path.GetFileName(path) : filename;

            // True only when the name has no extension, so "photo" becomes "photo.png" for Png
            // while "photo.tif" is kept as typed.
            if (System.IO.Path.GetFileNameWithoutExtension(filename) == System.IO.Path.GetFileName(filename))
            {
                switch (_format)
                {
                    case ImageExportFormat.Jpeg:
                        filename += ".jpg"; break;

                    case ImageExportFormat.Png:
                        filename += ".png"; break;

                    default:
                        throw new NotImplementedException();
                }
            }

            return System.IO.Path.Combine(folder, filename);
        }

        /// <summary>
        /// Maps the quality level to a JPEG quality percentage; Maximum and any value not listed
        /// give 100.
        /// </summary>
        public int GetJpegQuality()
        {
            switch (Quality)
            {
                case ImageExportQuality.Low:
                    return 60;

                case ImageExportQuality.Medium:
                    return 75;

                case ImageExportQuality.High:
                    return 90;

                default:
                    return 100; // For ImageExportQuality.Maximum
            }
        }

        /// <summary>
        /// Requires Thumbnail to be a ThumbnailBitmap, otherwise the cast throws; Reset and
        /// CanReset depend on the sizes it records.
        /// </summary>
        public void SetImageSize()
        {
            var thb = (ThumbnailBitmap)Thumbnail;
            _originalHeight = thb.OriginalPixelHeight;
            _originalWidth = thb.OriginalPixelWidth;

            ImageSize = new Int32Size(_originalWidth, _originalHeight);
            // The scale factor is 30000 divided by the longer side, clamped to the range 1 to 2. A
            // 20000 px side gives 1.5, 4000 px gives 2 and 40000 px gives 1; a zero size divides
            // to infinity and also gives 2.
            MaxScaleFactor = (float)Math.Max(1f, Math.Min(2f, 30000f / Math.Max(_originalWidth, _originalHeight)));

            // Sets the minimum dimension to 1 pixel; this method leaves the maximums untouched.
            MinHeight = MinWidth = 1;
        }
    }
} // !Telranix.SolneVo.PhotoStudio.Core.Models
