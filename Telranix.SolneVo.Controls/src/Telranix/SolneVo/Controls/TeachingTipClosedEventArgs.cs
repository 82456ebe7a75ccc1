/*
 * Immutable event data holding the close reason passed to its constructor.
 */
using System;

namespace Telranix.SolneVo.Controls
{
  public sealed class TeachingTipClosedEventArgs : EventArgs
  {
    public TeachingTipClosedEventArgs(TeachingTipCloseReason reason)
    {
      Reason = reason;
    }

    public TeachingTipCloseReason Reason { get; }
  }
}
