using System;
using System.Globalization;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Core.Models.Lister
{
    /// <summary>
    /// Represents a photo entry
    /// </summary>
    public class ListerPhoto : ListerEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ListerPhoto"/> class
        /// </summary>
        /// <param name="path">The path of the entry</param>
        public ListerPhoto(string path)
            : base(path)
        { 
        }

        /// <summary>
        /// Gets date taken
        /// </summary>
        /// <remarks>Sugar property</remarks>
        public string DateMDYText
        {
            get
            {
                // Falls back to the creation date when no capture date is known, and prints the
                // date only, in the UI culture.
                return DateOnly.FromDateTime(DateTaken == default ? CreateDate : DateTaken).ToString(CultureInfo.CurrentUICulture);
            }
        }
        public string FileSizeText
        {
            get
            {
                // Length is 0 for directories, so they show the size of zero.
                return Telranix.SolneVo.Core.FileHelper.FormatSize((ulong)Length);
            }
        }


    }
}
