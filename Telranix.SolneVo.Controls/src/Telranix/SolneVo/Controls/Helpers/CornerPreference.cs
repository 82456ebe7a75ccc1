/*
 * Four corner rounding choices; Default has value 0.
 */
namespace Telranix.SolneVo.Controls.Helpers;

public enum CornerPreference {
    Default,
    DoNotRound,
    Round,
    RoundSmall,
}
