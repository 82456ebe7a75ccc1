/*
 * Defines the keys used for navigation parameters such as an email, an image path or a target
 * view. Each key equals its constant name.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Constants
{
    public static class ViewNavigationParameters
    {
        public const string Email = nameof(Email);
        public const string ModuleViewNames = nameof(ModuleViewNames);
        public const string ImagePath = nameof(ImagePath);
        public const string SkipCheckEmailView = nameof(SkipCheckEmailView);
        public const string NavigateTo = nameof(NavigateTo);
    }
}
