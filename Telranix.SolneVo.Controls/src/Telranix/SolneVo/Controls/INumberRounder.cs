/*
 * A single method that maps one double to another, with the rounding left to the implementer.
 */
namespace Telranix.SolneVo.Controls
{
    public interface INumberRounder
    {
        double RoundDouble(double value);
    }
}
