/*
 * Three close reasons; CloseButton is value 0 and therefore the default.
 */
namespace Telranix.SolneVo.Controls;

public enum TeachingTipCloseReason {
    CloseButton,
    LightDismiss,
    Programmatic
}
