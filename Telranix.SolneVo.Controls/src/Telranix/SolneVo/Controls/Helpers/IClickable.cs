/*
 * Contract for types that accept a parameterless OnClick call.
 */
namespace Telranix.SolneVo.Controls.Helpers;

public interface IClickable
{
    void OnClick();
}
