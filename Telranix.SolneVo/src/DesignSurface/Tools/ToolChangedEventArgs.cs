/*
 * Event data for a completed tool switch, holding the tool being replaced and the one replacing
 * it; either reference is kept exactly as passed, including null.
 */
using System;

namespace Telranix.SolneVo.DesignSurface.Tools
{
    public class ToolChangedEventArgs : EventArgs
    {
        #region Variables

        private ITool m_newTool;
        private ITool m_oldTool;

        #endregion

        #region Construction

        public ToolChangedEventArgs(ITool oldTool, ITool newTool)
        {
            m_oldTool = oldTool;
            m_newTool = newTool;
        }

        #endregion

        #region Properties

        public ITool NewTool
        {
            get { return m_newTool; }
        }

        public ITool OldTool
        {
            get { return m_oldTool; }
        }

        #endregion
    }
}
