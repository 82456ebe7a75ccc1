/*
 * Non-generic SvgIcon whose Icon property takes CommonSvgIconType values.
 */
namespace Telranix.SolneVo.PhotoStudio.Controls.Icons;

public class CommonSvgIcon : SvgIcon<CommonSvgIconType>
{
}
