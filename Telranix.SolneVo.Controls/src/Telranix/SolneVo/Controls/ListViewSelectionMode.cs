/*
 * Four list selection modes, from Single to None, with explicit values 0 to 3.
 */
using System;

namespace Telranix.SolneVo.Controls
{
    public enum ListViewSelectionMode
    {
        Single = 0,
        Multiple = 1,
        Extended = 2,
        None = 3
    }
}
