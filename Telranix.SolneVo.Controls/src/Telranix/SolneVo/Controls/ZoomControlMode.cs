/*
 * Three mouse-wheel modes; MouseWheel, value 0, is the default.
 */
namespace Telranix.SolneVo.Controls;

public enum ZoomControlMode
{
    MouseWheel,
    ControlMouseWheel,
    AltMouseWheel
}
