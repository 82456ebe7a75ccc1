/*
 * Side bit flags plus named combinations of them.
 */
using System;

namespace Telranix.SolneVo.Controls.Converters;

[Flags]
public enum ThicknessFilterKind
{
    None = 0,

    Top = 1,
    Right = 2,
    Bottom = 4,
    Left = 8,
    
    All = Top | Right | Bottom | Left,
    
    TopLeft = Top | Left,
    TopRight = Top | Right,
    BottomLeft = Bottom | Left,
    BottomRight = Bottom | Right,

    /// <summary>
    /// Each AllBut value clears one bit from All; for example, AllButLeft is 15 &amp; ~8 = 7, which
    /// is Top | Right | Bottom.
    /// </summary>
    AllButLeft = All & ~Left,
    AllButTop = All & ~Top,
    AllButRight = All & ~Right,
    AllButBottom = All & ~Bottom,
}
