/*
 * Five clipping choices, from default or none to bounds or border edges.
 */
namespace Telranix.SolneVo.Controls;

public enum ClipMode
{
	Default,
	None,
	Bounds,
	InnerBorder,
	OuterBorder
}
