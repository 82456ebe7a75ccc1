/*
 * Supplies the match rule that copies only the primary selection's height, so an 80x40 element
 * matched to a 200x100 primary becomes 80x100 and keeps its own width.
 */
using System.Windows;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

public class MatchHeightCommand : MatchCommand
{
	protected override string UndoDescription => StringTable.UndoUnit_MatchHeight;

	public MatchHeightCommand(PhotomontageViewModel vm)
		: base(vm)
	{
	}

	protected override Size GetSize(Base2DElement element, Size primarySize)
	{
		return new Size(element.Width, primarySize.Height);
	}
}
