/*
 * Event data for a button click, carrying a Cancel flag handlers may set.
 */
using System;

namespace Telranix.SolneVo.Controls
{
  public sealed class TeachingTipButtonClickEventArgs : EventArgs
  {
    public bool Cancel { get; set; }
  }
}
