/*
 * Service that reports whether a given WPF Key is currently down.
 */
using System.Windows.Input;

namespace Telranix.SolneVo.Controls
{
    public interface IStaAccessService
    {
        bool IsKeyDown(Key key);
    }
}
