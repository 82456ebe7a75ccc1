using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors;

namespace EditViewModels
{
	/// <summary>
	/// Tool to perform the crop in the photo view.
	/// </summary>
	internal class CropTool : Tool
	{
		public CropTool(Telranix.SolneVo.DesignSurface.Tools.ToolContext context)
			: base(context)
		{

		}

		/// <summary>
		/// Every activation creates a new CropBehavior tied to the view context that is active at
		/// that moment.
		/// </summary>
		public override Telranix.SolneVo.DesignSurface.Tools.ToolBehaviorBase? CreateToolBehavior()
		{
			return new CropBehavior(GetActiveViewContext());
		}
	}
}
