/*
 * Represents a directory entry in the lister, extending ListerEntry with a parent link and
 * collections of child directories, files and links. Refresh empties those three collections in
 * place instead of replacing them, so a caller still holding the collection returned by
 * Directories or Files sees it emptied too. IsDirectory is fixed to true, whatever attribute bits
 * the base class holds.
 */
using SolneVo.Controls;
using SolneVo.Core.MVVM;
using SolneVo.Dispatcher;
using SolneVo.Math;
using System.Collections.Concurrent;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace OneFix.ViewModels
{
    public class ListerDirectory : ListerEntry, IListerDirectory
    {
        #region Member variables

        private IListerDirectory _parent = null;

        private ListerDirectoryCollection _directories = null;

        private ListerEntryCollection _files = null;

        private ListerEntryCollection _links = null;

        private static CancellationTokenSource s_fileSizeCTS;
        private static readonly object s_fileSizeLock;
        private static TaskScheduler s_fileSizeTaskScheduler;

        private Regex s_pathRegex;

        public static ListerDirectory s_MyComputerDirectory;

        #endregion

        public ListerDirectory(string path) : base(path)
        {
        }

        #region Member properties

        public ListerDirectory MyComputerDirectory
        {
            get
            {
                return null;
            }
        }

        //
        // Return the parent directory.
        //
        public IListerDirectory Parent
        {
            // Read-only from outside; the parent can be changed only from inside this class.
            get => _parent;
        }

        //
        // Refresh the contents of the directory.
        //
        public void Refresh()
        {
            //
            // Clear existing content.
            //
            _directories.Clear();
            _files.Clear();
            _links.Clear();
        }

        //
        // Return the child directories.
        //
        public ListerDirectoryCollection Directories
        {
            get => _directories;
        }

        //
        // Return the files in the folder.
        //
        public ListerEntryCollection Files
        {
            get => _files;
        }

        /// <summary>
        /// Overrides the base attribute test, so a directory reports true even when its Directory
        /// attribute bit is clear.
        /// </summary>
        public override bool IsDirectory
        {
            get { return true; }
        }

        public override string ToString()
        {
            return null;
        }

        //
        // Return the thumbnail for the directory.
        //
        public new object Thumbnail
        {
            // Hides the base Thumbnail but returns the same stored value, so reading it through a
            // ListerDirectory or a ListerEntry reference gives the same result.
            get
            {
                return base.Thumbnail;
            }
        }

        #endregion
    }
}
