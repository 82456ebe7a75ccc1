/*
 * Picks whether a background reaches the inner or the outer border edge.
 */
namespace Telranix.SolneVo.Controls;

public enum BackgroundSizing
{
	InnerBorderEdge,
	OuterBorderEdge
}
