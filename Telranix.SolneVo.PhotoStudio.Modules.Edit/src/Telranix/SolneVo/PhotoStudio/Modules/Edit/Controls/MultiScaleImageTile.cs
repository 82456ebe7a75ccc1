/*
 * Holds one tile's placement together with its latest bitmap, timestamp and parallel options. Each
 * update is announced through TileUpdated, so a listening sub-image can copy the new pixels.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls
{
    public class MultiScaleImageTile
    {
        public int Index
        {
            get;
            set;
        }
        public int Level
        {
            get;
            set;
        }
        public System.Windows.Int32Rect SourceRect
        {
            get;
            set;
        }
        public Rect DestinationRect
        {
            get;
            set;
        }
        public int Timestamp
        {
            get;
            private set;
        }
        #region Options
        public ParallelOptions Options
        {
            get;
            private set;
        }
        #endregion
        #region Source
        public BitmapSource Source
        {
            get;
            private set;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Stores the values before raising the event, so a handler that reads the tile's
        /// properties sees the new ones. The method starts no work itself; isAsync is only passed
        /// on so that handlers choose the copy path.
        /// </summary>
        public void UpdateAsync(BitmapSource source, int timestamp, ParallelOptions options, bool isAsync = true)
        {
            Source = source;
            Timestamp = timestamp;
            Options = options;
            TileUpdated?.Invoke(this, new TileUpdatedEventArgs()
            {
                Source = source,
                Timestamp = timestamp,
                IsAsync = isAsync, 
                Options = options,
            });
        }
        #endregion
        /// <summary>
        /// Raised synchronously on the caller's thread by UpdateAsync. Nothing is called when no
        /// handler is subscribed.
        /// </summary>
        public event TileUpdatedEventHandler TileUpdated;
    }
}
