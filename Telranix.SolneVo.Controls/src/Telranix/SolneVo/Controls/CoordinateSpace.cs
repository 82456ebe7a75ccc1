/*
 * Chooses whether coordinates are relative to the content or to the viewport.
 */
namespace Telranix.SolneVo.Controls;

public enum CoordinateSpace
{
	RelativeToContent,
	RelativeToViewport
}
