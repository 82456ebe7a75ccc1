/*
 * Event data for a tool switch about to happen; deriving from CancelEventArgs gives handlers a
 * Cancel flag alongside the old and new tools.
 */
using System.ComponentModel;

namespace Telranix.SolneVo.DesignSurface.Tools
{
    public sealed class ToolChangingEventArgs : CancelEventArgs
    {
        private ITool m_oldTool;
        private ITool m_newTool;

        public ToolChangingEventArgs(ITool oldTool, ITool newTool)
        {
            m_oldTool = oldTool;
            m_newTool = newTool;
        }

        public ITool NewTool
        {
            get { return m_newTool; }
        }

        public ITool OldTool
        {
            get { return m_oldTool; }
        }
    }
}
