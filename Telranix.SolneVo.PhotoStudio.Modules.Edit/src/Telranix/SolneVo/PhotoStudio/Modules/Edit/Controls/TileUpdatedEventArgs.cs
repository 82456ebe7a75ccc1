/*
 * Carries a tile update to TileUpdated handlers: the new bitmap, its timestamp, and whether the
 * copy should be asynchronous. It also carries the parallel options whose scheduler and
 * cancellation token govern an asynchronous copy.
 */
using System;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls
{
    public class TileUpdatedEventArgs : EventArgs
    {
        #region Ctors
        public TileUpdatedEventArgs()
        { 
        }
        #endregion
        #region Properties

        public int Timestamp
        {
            get;
            set;
        }
        /// <summary>
        /// Defaults to true, so args built without setting it select the background copy.
        /// UpdateAsync always sets it explicitly.
        /// </summary>
        public bool IsAsync
        {
            get;
            set;
        } = true;
        #region Source
        public BitmapSource Source
        {
            get;
            set;
        }
        #endregion
        #region Options
        public ParallelOptions Options
        {
            get;
            set;
        }
        #endregion

        #endregion
    }
}

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls
{
    /// <summary>
    /// Raised by a tile when its bitmap changes.
    /// </summary>
    public delegate void TileUpdatedEventHandler(MultiScaleImageTile sender, TileUpdatedEventArgs e);
}
