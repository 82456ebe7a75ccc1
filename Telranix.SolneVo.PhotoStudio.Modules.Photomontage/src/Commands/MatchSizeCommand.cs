/*
 * Supplies the match rule that copies both dimensions of the primary selection, so each other
 * selected element becomes exactly the primary's width and height, whatever its own size.
 */
using System.Windows;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

public class MatchSizeCommand : MatchCommand
{
	protected override string UndoDescription => StringTable.UndoUnit_MatchSize;

	public MatchSizeCommand(PhotomontageViewModel vm)
		: base(vm)
	{
	}

	protected override Size GetSize(Base2DElement element, Size primarySize)
	{
		return new Size(primarySize.Width, primarySize.Height);
	}
}
