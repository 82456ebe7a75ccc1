/*
 * Two overflow styles, named after the command bar and the toolbar.
 */
namespace Telranix.SolneVo.Controls;

public enum CommandBarOverflowStyle
{
	CommandBar,
	ToolBar
}
