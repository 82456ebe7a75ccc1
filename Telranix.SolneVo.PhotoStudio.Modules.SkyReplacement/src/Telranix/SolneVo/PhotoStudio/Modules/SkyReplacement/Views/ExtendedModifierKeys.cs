using System;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;

/// <summary>
/// Enabled modifier keys used to discover other tool behaviors.
/// </summary>
/// <remarks>
/// Tool behaviors can expose methods to create them from modifier keys here by proper tool implementation.
/// </remarks>
[Flags]
public enum ExtendedModifierKeys
{
	/// <summary>
	/// Each key is its own bit so keys combine, e.g. Control | Shift = 0x6.
	/// </summary>
	None = 0x0,
	Alt = 0x1,
	Control = 0x2,
	Shift = 0x4,
	Windows = 0x8,
	/// <summary>
	/// Shares bit 0x8 with Windows, so the two cannot be told apart in a value.
	/// </summary>
	Apple = 0x8,
	Space = 0x10
}
