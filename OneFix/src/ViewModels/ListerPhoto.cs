/*
 * Photo entry in the lister that adds a creation date and a file length to ListerEntry. Both are
 * kept in nullable fields with private setters. Until set, CreateDate reads as
 * default(DateTimeOffset) and Length reads as 0.
 */
using SolneVo.Controls;
using SolneVo.Core.MVVM;
using SolneVo.Dispatcher;
using SolneVo.Math;
using System;
using System.Collections.Concurrent;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;
using System.Windows;

namespace OneFix.ViewModels
{
    public class ListerPhoto : ListerEntry
    {
        #region Member variables

        private DateTimeOffset? _createDate = null;

        private long? _length = null;

        #endregion
        #region Member properties

        //
        // Creation date
        //
        public DateTimeOffset CreateDate
        {
            // GetValueOrDefault returns a value without throwing when nothing is set, so callers
            // cannot tell an unset date from a default one.
            get => _createDate.GetValueOrDefault();
            private set => _createDate = value;
        }

        //
        // Return the length of the file, in bytes.
        //
        public long Length
        {
            get => _length.GetValueOrDefault();
            private set => _length = value;
        }

        #endregion

        public ListerPhoto(string path) : base(path)
        {
        }
    }

}
