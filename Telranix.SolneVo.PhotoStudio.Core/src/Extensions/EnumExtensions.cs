/*
 * Turns an enum value into display text. A DisplayAttribute on the member supplies the resource
 * key and resource type. Without one, the value's name and the caller's resourceType are used, and
 * ResourceManagerHelper provides the lookup.
 */
using Telranix.SolneVo.PhotoStudio.Core.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Telranix.SolneVo.PhotoStudio.Core.Extensions
{
    public static class EnumExtensions
    {
        public static string GetEnumValueTranslation(this Enum value, Type resourceType)
        {
            var displayAttr = value.GetType().GetMember(value.ToString()).First().GetCustomAttribute<DisplayAttribute>();
            
            var key = displayAttr?.Name ?? value.ToString();
            var type = displayAttr?.ResourceType ?? resourceType;
            if (key == null || type == null)
            {
                return value.ToString();
            }
            var resourceManager = type != null ? ResourceManagerHelper.GetResourceManager(type) : null;
            // If no resource manager or no string is found, the key itself is returned.
            return resourceManager?.GetString(key) ?? key;
        }
    }
}
