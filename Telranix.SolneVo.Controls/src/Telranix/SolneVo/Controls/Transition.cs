/*
 * Declares an empty sealed type that holds no data and has no members.
 */
namespace Telranix.SolneVo.Controls;

public sealed class Transition
{
}
