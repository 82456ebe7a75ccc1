/*
 * Event data for PaneClosing; a handler sets Cancel to true to keep the pane open.
 */
using System;
using System.Runtime.CompilerServices;

namespace Telranix.SolneVo.Controls;

public sealed class SplitViewPaneClosingEventArgs : EventArgs
{
	public bool Cancel { get; set; }
}
