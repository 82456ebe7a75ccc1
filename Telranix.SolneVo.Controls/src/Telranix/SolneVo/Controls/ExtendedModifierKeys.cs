/*
 * Bit flags for modifier keys that combine with OR; Windows and Apple share the value 8.
 */
using System;

namespace Telranix.SolneVo.Controls;

[Flags]
public enum ExtendedModifierKeys
{
	None = 0,
	Alt = 1,
	Control = 2,
	Shift = 4,
	Windows = 8,
	Apple = 8,
	Space = 0x10
}
