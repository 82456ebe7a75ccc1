namespace Telranix.SolneVo.Controls;

/// <summary>
/// Close has no counterpart in ContentDialogResult, whose members otherwise match by value 0 to 3.
/// </summary>
public enum ContentDialogButton
{
	None,
	Primary,
	Secondary,
	Tertiary,
	Close,
	/// <summary>
	/// The first (primary) button, as PSContentDialog names it.
	/// </summary>
	First = Primary
}
