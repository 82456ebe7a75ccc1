namespace Telranix.SolneVo.Controls;

/// <summary>
/// Disabled is zero, so zooming is off unless it is set.
/// </summary>
public enum ZoomMode
{
    Disabled,
    Enabled
}
