using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Controls;

/// <summary>
///     Provides a map for binding back into a View Model (like buttons)
/// </summary>
public interface ICommandable
{
    /// <summary>
    ///     The command object that is invoked when the Command property is invoked or executed
    /// </summary>
    ICommand? Command { get; set; }

    /// <summary>
    ///     The parameter that is passed to the command when it is executed
    /// </summary>
    object? CommandParameter { get; set; }
}
