/*
 * Event data type that adds no members to EventArgs.
 */
using System;

namespace Telranix.SolneVo.Controls;

public sealed class PipsPagerSelectedIndexChangedEventArgs : EventArgs
{
    public PipsPagerSelectedIndexChangedEventArgs()
    {
    }
}
