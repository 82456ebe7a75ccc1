/*
 * Event data pairing a fixed close reason from the constructor with a Cancel flag handlers may
 * set.
 */
using System;

namespace Telranix.SolneVo.Controls
{
  public sealed class TeachingTipClosingEventArgs : EventArgs
  {
    public TeachingTipClosingEventArgs(TeachingTipCloseReason reason)
    {
      Reason = reason;
    }

    public bool Cancel { get; set; }

    public TeachingTipCloseReason Reason { get; }
  }
}
