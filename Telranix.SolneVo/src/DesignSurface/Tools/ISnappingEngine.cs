/*
 * Snapping engine contract: start, stop, and SnapRect, which returns an offset for a rectangle's
 * chosen edges.
 */
using System.Windows;
namespace Telranix.SolneVo.DesignSurface.Tools
{
    public interface ISnappingEngine
    {
        bool IsStarted { get; }
        void Stop();
        void Start();
        Vector SnapRect(Rect rect, Vector offset, EdgeFlags edgeFlags);
    }
}
