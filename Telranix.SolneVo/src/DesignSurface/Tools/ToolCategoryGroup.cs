/*
 * Groups tools under one ToolCategory and remembers which of them is current, so the group can
 * hand that tool to a ToolManager on request.
 */
namespace Telranix.SolneVo.DesignSurface.Tools
{
    /// <summary>
    /// Represent a group of tool in the same category. (Alignment, alpha, decorativeText etc.)
    /// </summary>
    public abstract class ToolCategoryGroup
    {
        #region Variables

        private ToolCategory m_category;
        private ITool m_activeTool;

        #endregion

        #region Construction

        protected ToolCategoryGroup(ToolCategory category)
        {
            m_category = category;
        }

        #endregion

        #region Methods

        public bool Activate(ToolManager toolManager)
        {
            // Gives false, changing nothing, when there is no manager or no current tool.
            if (toolManager == null || ActiveTool == null || this == null)
            {
                return false;
            }
            // The manager is switched only when the current tool reports IsActive; otherwise the
            // result is false and the manager is left unchanged.
            if (ActiveTool.IsActive)
            {
                toolManager.ActiveTool = ActiveTool;
                return true;
            }
            return false;
        }

        #endregion

        #region Properties

        public ITool ActiveTool
        {
            get { return m_activeTool; }
            set { m_activeTool = value; }
        }

        public ToolCategory Category
        {
            get { return m_category; }
        }

        #endregion
    }
}
