namespace SolneVo.Mathematics.Collision;

/// <summary>
/// How a volume relates to another one. The names come in two spellings: Inside is the same as
/// Contains (fully inside the volume) and Outside the same as Disjoint.
/// </summary>
public enum ContainmentType
{
	Disjoint,
	Contains,
	Intersects,
	DISJOINT = Disjoint,
	CONTAINS = Contains,
	INTERSECTS = Intersects,
	Outside = Disjoint,
	Inside = Contains
}
