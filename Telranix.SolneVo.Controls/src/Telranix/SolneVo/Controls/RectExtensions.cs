/*
 * Shrinks a rectangle inward by a Thickness; a margin wider than the rectangle leaves its width or
 * height at zero rather than negative.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public static class RectExtensions
    {
        public static Rect Deflate(this Rect rt, Thickness thick)
        {
            return new Rect(rt.Left+ thick.Left, rt.Top + thick.Top, Math.Max(0,rt.Width - thick.Left - thick.Right), Math.Max(0, rt.Height - thick.Top - thick.Bottom));
        }
    }
}
