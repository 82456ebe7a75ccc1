/*
 * Twelve named formatter choices with explicit values 0 to 11, with Default first and
 * FactorPercentage last.
 */
namespace Telranix.SolneVo.Controls
{
    public enum NumberFormatterEnum
    {
        Default = 0,
        Int = 1,
        Percent = 2,
        Permille = 3,
        FontSize = 4,
        Length = 5,
        Exposure = 6,
        Alpha = 7,
        Angle = 8,
        ResolutionPpi = 9,
        ResolutionPpc = 10,
        FactorPercentage = 11
    }
}
