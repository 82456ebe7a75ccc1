/*
 * Declares an event router that keeps a stack of tool behaviors, which are pushed and popped, and
 * reports the active behavior and the current mouse and modifier-key state; also declares the edge
 * flags that ISnappingEngine.SnapRect takes.
 */
using System;
namespace Telranix.SolneVo.DesignSurface.Tools
{
    public interface IEventRouter
    {
        int BehaviorStackCount { get; }
        void PopBehavior();
        ToolBehaviorBase ActiveBehavior { get; }
        bool IsDragging { get; }
        bool IsButtonDown { get; }
        bool IsAltDown { get; }
        bool IsShiftDown { get; }
        bool IsControlDown { get; }
        bool IsSpaceDown { get; }
        void PushBehavior(ToolBehaviorBase behavior);
        void PopAllBehaviors();
    }
    /// <summary>
    /// Left 1, Top 2, Right 4 and Bottom 8 are separate bits, so TopLeft is 3, BottomRight is 12
    /// and All is 15; TopOrBottom and LeftOrRight combine opposite edges.
    /// </summary>
    [Flags]
    public enum EdgeFlags
    {
        None = 0,
        Top = 2,
        Left = 1,
        Bottom = 8,
        Right = 4,
        TopLeft = Top | Left,
        TopRight = Top | Right,
        TopOrBottom = Top | Bottom,
        LeftOrRight = Left | Right,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right,
        All = Top | Left | Right | Bottom,
        /// <summary>
        /// Axis names for the same edges: Min is the left/top edge, Max the right/bottom edge.
        /// </summary>
        MinX = Left,
        MinY = Top,
        MaxX = Right,
        MaxY = Bottom
    }
}
