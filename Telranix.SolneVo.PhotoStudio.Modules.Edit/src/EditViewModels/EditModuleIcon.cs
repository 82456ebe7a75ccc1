using Telranix.SolneVo.PhotoStudio.Controls.Icons;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Icons;

namespace EditViewModels {
	// <summary>
	//     Defines the SVG Icon of Edit module
	// </summary>
	internal class EditModuleIcon: SvgIcon<EditModuleSvgIconType> {
	}
}
