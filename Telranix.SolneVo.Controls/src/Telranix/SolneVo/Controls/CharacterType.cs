/*
 * Four character categories; Other comes first and so is the zero default.
 */
namespace Telranix.SolneVo.Controls;

public enum CharacterType
{
	Other,
	Standard,
	Symbolic,
	Glyph
}
