/*
 * Overlay mode with three explicit values: Auto is 0, On is 1 and Off is 2.
 */
namespace Telranix.SolneVo.Controls
{ 
    public enum LightDismissOverlayMode
    {
        Auto = 0,
        On = 1,
        Off = 2
    }
}
