/*
 * Lists the four edges, left, top, right and bottom, as animation directions.
 */
namespace Telranix.SolneVo.Controls;

public enum AnimationDirection
{
	Left,
	Top,
	Right,
	Bottom
}
