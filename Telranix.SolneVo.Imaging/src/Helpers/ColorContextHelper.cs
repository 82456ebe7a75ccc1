/*
 * Resolves ICC profile paths for sRGB, Adobe RGB and ProPhoto RGB and lazily creates shared
 * ColorContext objects. The static constructor looks for each profile next to the running
 * executable and sets a path to null when its file is missing. On first read, the path getters
 * rebuild any null path: sRGB in the same executable folder, the other two in the entry assembly's
 * folder. Each ColorContext is created on first read and then reused.
 */
using System;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging.Helpers
{

    public static class ColorContextHelper
    {
        public static string sRgbProfilePath { get { return _sRgbProfilePath ?? (_sRgbProfilePath = System.IO.Path.Combine(_ClientFolderPath, "sRGB Color Space Profile.icm")); } }

        /// <summary>
        /// The retry uses the entry assembly's folder, while the constructor looked in the
        /// executable's folder.
        /// </summary>
        public static string AdobeRgbProfilePath { get { return _AdobeRgbProfilePath ?? (_AdobeRgbProfilePath = System.IO.Path.Combine(_ClientDataFolderPath, "AdobeRGB1998.icc")); } }

        public static string ProPhotoRgbProfilePath { get { return _ProPhotoRgbProfilePath ?? (_ProPhotoRgbProfilePath = System.IO.Path.Combine(_ClientDataFolderPath, "ProPhoto.icm")); } }

        /// <summary>
        /// The sRGB context is built from the Bgr24 pixel format, not from sRgbProfilePath.
        /// </summary>
        public static ColorContext sRgbColorContext { get { return _sRgbColorContext ?? (_sRgbColorContext = new ColorContext(PixelFormats.Bgr24)); } }

        /// <summary>
        /// The Uri comes from the path getter, so it may point into the entry assembly's folder
        /// when the file was not found next to the executable.
        /// </summary>
        public static ColorContext AdobeRgbColorContext { get { return _AdobeRgbColorContext ?? (_AdobeRgbColorContext = new ColorContext(new Uri(AdobeRgbProfilePath))); } }

        public static ColorContext ProPhotoRgbColorContext { get { return _ProPhotoRgbColorContext ?? (_ProPhotoRgbColorContext = new ColorContext(new Uri(ProPhotoRgbProfilePath))); } }

        static ColorContextHelper()
        {
            var executablePath = Environment.ProcessPath;
            var folder = System.IO.Path.GetDirectoryName(executablePath);
            _ClientFolderPath = folder;
            // The entry assembly's location can differ from the executable's folder, for example
            // when a host process runs the app.
            _ClientDataFolderPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            _AdobeRgbProfilePath = System.IO.Path.Combine(_ClientFolderPath, "AdobeRGB1998.icc");
            _sRgbProfilePath = System.IO.Path.Combine(_ClientFolderPath, "sRGB Color Space Profile.icm");
            _ProPhotoRgbProfilePath = System.IO.Path.Combine(_ClientFolderPath, "ProPhoto.icm");
            // A null path marks a missing file and makes the matching getter compute the path
            // again on first read.
            if (!System.IO.File.Exists(_AdobeRgbProfilePath)) { _AdobeRgbProfilePath = null; }
            if (!System.IO.File.Exists(_sRgbProfilePath)) { _sRgbProfilePath = null; }
            if (!System.IO.File.Exists(_ProPhotoRgbProfilePath)) { _ProPhotoRgbProfilePath = null; }
        }

        private static readonly string _ClientFolderPath;
        private static readonly string _ClientDataFolderPath;
        private static string _sRgbProfilePath = null;
        private static string _AdobeRgbProfilePath = null;
        private static string _ProPhotoRgbProfilePath = null;
        private static ColorContext _sRgbColorContext = null;
        private static ColorContext _AdobeRgbColorContext = null;
        private static ColorContext _ProPhotoRgbColorContext = null;
    }
}
