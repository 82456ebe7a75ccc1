/*
 * Defines the keys under which a dialog's title and message are passed; each key equals its
 * constant name.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Constants
{
    public static class ShowDialogParameters
    {
        public const string Title = nameof(Title);
        public const string Message = nameof(Message);
    }
}
