/*
 * Defines the key for a dialog window; its value equals the constant name through nameof.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Constants
{
    public static class DialogWindowNames
    {
        public const string LoginWindow = nameof(LoginWindow);
    }
}
