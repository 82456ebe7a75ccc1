/*
 * Flip flags in which the UpDown and LeftRight bits can combine, giving 3 when both are set.
 */
using System;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

[Flags]
public enum ImageSymmetry
{
    None = 0,
    UpDown = 0x1,
    LeftRight = 0x2
}
