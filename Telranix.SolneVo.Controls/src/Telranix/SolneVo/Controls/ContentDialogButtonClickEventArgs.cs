using System;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Arguments of a content dialog button click; set <see cref="Cancel"/> to keep the dialog open.
    /// </summary>
    public class ContentDialogButtonClickEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
