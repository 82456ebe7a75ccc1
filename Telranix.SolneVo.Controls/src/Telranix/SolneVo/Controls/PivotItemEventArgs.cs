/*
 * Event data that wraps one PivotItem, fixed by the internal constructor and exposed read-only.
 */
using System;

namespace Telranix.SolneVo.Controls;

public sealed class PivotItemEventArgs : EventArgs
{
    private readonly PivotItem _item;

    internal PivotItemEventArgs(PivotItem item)
    {
        _item = item;
    }

    public PivotItem Item
    {
        get { return _item; }
    }
}
