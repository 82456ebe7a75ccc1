using System;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Event data raised before an info bar closes; a handler sets Cancel to keep it open, and
    /// Reason is fixed at construction.
    /// </summary>
    public sealed class InfoBarClosingEventArgs : System.EventArgs
    {
        private bool m_isCancelled = false;
        // Summary:
        //     Gets or sets a value indicating whether the closing should be cancelled.
        //
        // Returns:
        //     true to keep the info bar shown; otherwise, false.
        public bool Cancel { get => m_isCancelled; set => m_isCancelled = value; }
        //
        // Summary:
        //     Gets the reason that the item is closing.
        //
        // Returns:
        //     The reason that the item is closing.
        public InfoBarCloseReason Reason { get => _reason; }

        /// <summary>
        /// Readonly so the reason cannot change while the event passes through several handlers.
        /// </summary>
        private readonly InfoBarCloseReason _reason;

        //
        // Summary:
        //     Initializes a new instance of the InfoBarClosingEventArgs class.
        public InfoBarClosingEventArgs(InfoBarCloseReason reason)
        {
            _reason = reason;
        }
    }
}
