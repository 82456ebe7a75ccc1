/*
 * Two placements for a candidate window: default, or the bottom edge.
 */
namespace Telranix.SolneVo.Controls;

public enum CandidateWindowAlignment
{
	Default,
	BottomEdge
}
