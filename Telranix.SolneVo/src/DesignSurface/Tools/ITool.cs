namespace Telranix.SolneVo.DesignSurface.Tools
{
    /// <summary>
    /// Represent a tool to manage a part of the SceneView.
    /// </summary>
    public interface ITool
    {
        #region Properties

        bool IsActive { get; }

        #endregion

        #region Methods

        void Activate(ToolManager toolManager);

        /// <summary>
        /// Activates with an extra, tool-specific parameter.
        /// </summary>
        void Activate(ToolManager toolManager, object parameter);

        #endregion
    }
}
