using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace App.Metadata
{
    internal class ResourceStrings
    {
        static ResourceStrings()
        {
            ResourceStrings.resourceManager = new ResourceManager("Resources", typeof(ResourceStrings).Assembly);
        }

        internal static ResourceManager GetResourceManager()
        {
            return ResourceStrings.resourceManager;
        }

        internal static string GetString(string resourceName)
        {
            string text = ResourceStrings.resourceManager.GetString(resourceName);
            if (text == null)
            {
                text = ResourceStrings.resourceManager.GetString("Unavailable");
            }
            return text;
        }

        internal static string GetFormattedString(string resourceName, params object[] args)
        {
            string text = ResourceStrings.resourceManager.GetString(resourceName);
            if (text == null)
            {
                text = ResourceStrings.resourceManager.GetString("Unavailable");
                return text;
            }
            if (args != null && args.Length != 0)
            {
                text = string.Format(CultureInfo.CurrentCulture, text, args);
            }
            return text;
        }

        private static ResourceManager resourceManager;
    }
}
