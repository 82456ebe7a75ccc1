namespace SolneVo.Mathematics;

/// <summary>
/// Matrix kinds used by MatrixUtil, as flags: Scaling | Translation is a scale with an offset.
/// </summary>
[System.Flags]
internal enum MatrixTypes
{
	Identity = 0,
	Translation = 1,
	Scaling = 2,
	Unknown = 4
}
