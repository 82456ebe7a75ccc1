using System.Collections.Generic;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Turns the message ids BitmapImageEx throws with into their text; an unknown id is returned
    /// as it is.
    /// </summary>
    internal static class ResourceIdExtensions
    {
        private static readonly Dictionary<string, string> s_messages = new Dictionary<string, string>
        {
            { "Image_SetPropertyOutsideBeginEndInit", "Properties can only be set between BeginInit and EndInit." },
            { "Image_InitializationIncomplete", "Initialization has not been completed: EndInit must be called after BeginInit." },
            { "Image_NotInitialized", "The image has not been initialized: BeginInit and EndInit must be called first." },
        };

        public static string Get(this string id)
        {
            return s_messages.TryGetValue(id, out var message) ? message : id;
        }
    }
}
