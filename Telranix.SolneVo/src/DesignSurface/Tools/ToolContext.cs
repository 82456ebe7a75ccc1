namespace Telranix.SolneVo.DesignSurface.Tools 
{
    using Telranix.SolneVo.DesignSurface.Views;

    /// <summary>
    /// Represents a context for tools.
    /// </summary>
    public sealed class ToolContext
    {
        private IDesignerContext designerContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolContext"/> class.
        /// </summary>
        /// <param name="designerContext">The designer context.</param>
        public ToolContext(IDesignerContext designerContext)
        {
            // The designer context is the only state; every property reads through it.
            this.designerContext = designerContext;
        }

        /// <summary>
        /// Gets the tool manager.
        /// </summary>
        public ToolManager ToolManager
        {
            get
            {
                return this.designerContext.ToolManager;
            }
        }

        /// <summary>
        /// Gets the active view.
        /// </summary>
        public SceneView ActiveView
        {
            get
            {
                // Read on each access, so this returns whichever view is active now, not the one
                // active at construction.
                return this.designerContext.ActiveView;
            }
        }

        /// <summary>
        /// Gets the snapping engine.
        /// </summary>
        public ISnappingEngine SnappingEngine
        {
            get
            {
                return this.designerContext.SnappingEngine;
            }
        }
    }
}
