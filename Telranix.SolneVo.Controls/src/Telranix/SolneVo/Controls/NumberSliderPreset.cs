/*
 * Six slider presets with explicit values 0 to 5, with Default first and Test last.
 */
namespace Telranix.SolneVo.Controls
{
    public enum NumberSliderPreset
    {
        Default = 0,
        Percent = 1,
        FontSize = 2,
        Exposure = 3,
        Resolution = 4,
        Test = 5
    }
}
