/*
 * Dialog outcomes: no button, or primary, secondary or tertiary; None is zero.
 */
namespace Telranix.SolneVo.Controls;

public enum ContentDialogResult
{
	None,
	Primary,
	Secondary,
	Tertiary
}
