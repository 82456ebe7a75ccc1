/*
 * Binds the generic SvgIcon control to RemoveBgSvgIconType and adds no members of its own.
 */
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Controls
{
    public class RemoveBgSvgIcon : SvgIcon<RemoveBgSvgIconType>
    {
    }
}
