/*
 * Supplies the match rule that copies only the primary selection's width, so an 80x40 element
 * matched to a 200x100 primary becomes 200x40 and keeps its own height.
 */
using System.Windows;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

public class MatchWidthCommand : MatchCommand
{
	protected override string UndoDescription => StringTable.UndoUnit_MatchWidth;

	public MatchWidthCommand(PhotomontageViewModel vm)
		: base(vm)
	{
	}

	protected override Size GetSize(Base2DElement element, Size primarySize)
	{
		return new Size(primarySize.Width, element.Height);
	}
}
