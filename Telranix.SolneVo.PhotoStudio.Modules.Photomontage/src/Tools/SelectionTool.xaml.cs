using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools
{
    /// <summary>
    /// The Selection tool.
    /// </summary>
    public partial class SelectionTool : Tool, ISelectionTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionTool"/> class.
        /// </summary>
        /// <param name="toolContext">The tool context.</param>
        public SelectionTool(ToolContext toolContext)
            : base(toolContext)
        {
            // Builds the tool from its XAML part, which declares no content of its own.
            InitializeComponent();
        }

        /// <summary>
        /// Creates the selection tool behavior.
        /// </summary>
        /// <returns>The selection tool behavior.</returns>
        public override ToolBehaviorBase CreateToolBehavior()
        {
            // Each call creates a fresh behavior bound to the currently active view context.
            return new SelectionBehavior(GetActiveViewContext());
        }
    }
}
