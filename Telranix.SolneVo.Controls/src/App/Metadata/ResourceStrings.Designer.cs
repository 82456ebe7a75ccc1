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
            string value = ResourceStrings.resourceManager.GetString(resourceName);
            if (value == null)
            {
                value = ResourceStrings.resourceManager.GetString("Unavailable");
            }
            return value;
        }

        internal static string GetFormattedString(string resourceName, params object[] args)
        {
            string value = ResourceStrings.resourceManager.GetString(resourceName);
            if (value == null)
            {
                value = ResourceStrings.resourceManager.GetString("Unavailable");
                return value;
            }
            if (args != null && args.Length != 0)
            {
                value = string.Format(CultureInfo.CurrentCulture, value, args);
            }
            return value;
        }

        private static ResourceManager resourceManager;
    }
}
