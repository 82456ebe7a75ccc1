/*
 * Validation is either Default, which is 0, or Disabled, which takes the value 1 implicitly.
 */
namespace Telranix.SolneVo.Controls
{
    public enum InputValidationMode
    {
        Default = 0,
        Disabled,
    }
}
