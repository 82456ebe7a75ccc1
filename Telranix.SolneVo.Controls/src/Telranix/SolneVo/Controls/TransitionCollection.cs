/*
 * A sealed list of Transition items that takes all its behavior from List<T>.
 */
using System.Collections.Generic;

namespace Telranix.SolneVo.Controls;

public sealed class TransitionCollection : List<Transition>
{
}
