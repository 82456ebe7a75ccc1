/*
 * Holds on/off switches for popups, messages, watermarks, email collection and account UI, plus
 * the activation type; it has no behavior of its own.
 */
namespace Telranix.SolneVo.Core.Services;

public class BuildConfiguration
{
    public ActivationType ActivationType { get; set; }
    public bool CreateAccountPopupOnFirstLaunch { get; set; }
    public bool ExitPopup { get; set; }
    public bool MiniMessage { get; set; }
    public bool WatermarksForUnauthorizedUsers { get; set; }
    public bool EmailCollector { get; set; }
    public bool HideAccountIcon { get; set; }
    public bool ActivatePopup { get; set; }
}
