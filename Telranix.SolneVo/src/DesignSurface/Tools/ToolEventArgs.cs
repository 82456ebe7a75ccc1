/*
 * Delegate and event data for events about a single tool, which is stored as passed and exposed
 * read-only.
 */
using System;

namespace Telranix.SolneVo.DesignSurface.Tools
{
    public delegate void ToolEventHandler(object sender, ToolEventArgs e);

    public sealed class ToolEventArgs : EventArgs
    {
        #region Variables

        private ITool m_tool;

        #endregion

        #region Construction

        public ToolEventArgs(ITool tool)
        {
            m_tool = tool;
        }

        #endregion

        #region Properties

        public ITool Tool
        {
            get { return m_tool; }
        }

        #endregion
    }
}
