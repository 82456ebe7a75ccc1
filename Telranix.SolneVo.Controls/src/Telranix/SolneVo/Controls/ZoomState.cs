/*
 * Five zoom states, from Normal at value 0 to Center at value 4.
 */
namespace Telranix.SolneVo.Controls;

public enum ZoomState
{
    Normal,
    Fit,
    FitCoerced,
    Fill,
    Center
}
