/*
 * Five actions: set a value, or raise or lower it by an absolute or a percentage amount.
 */
namespace Telranix.SolneVo.Controls;

public enum ZoomValueAction
{
    SetValue,
    IncreaseByAbsoluteValue,
    DecreaseByAbsoluteValue,
    IncreaseByPercentageValue,
    DecreaseByPercentageValue
}
