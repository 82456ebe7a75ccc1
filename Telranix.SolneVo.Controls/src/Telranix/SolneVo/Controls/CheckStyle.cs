/*
 * Three check styles: none, a background, or a pipe; None is zero.
 */
namespace Telranix.SolneVo.Controls;

public enum CheckStyle
{
	None,
	Background,
	Pipe
}
