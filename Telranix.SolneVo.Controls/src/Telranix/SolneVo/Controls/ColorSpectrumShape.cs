/*
 * Two color spectrum shapes, box and ring; Box is the zero default.
 */
namespace Telranix.SolneVo.Controls;

public enum ColorSpectrumShape
{
	Box,
	Ring
}
