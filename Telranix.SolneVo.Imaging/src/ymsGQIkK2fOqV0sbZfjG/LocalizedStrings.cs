/*
 * Looks up text by name through reflection over the public static properties of
 * pwhaOFYJaaxVE1fhzCbF. When a name is missing it falls back to the entry named Unavailable, and
 * it can apply composite formatting in the current culture.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Resources;
using System.Xaml;
using System.Reflection;

namespace ymsGQIkK2fOqV0sbZfjG
{
	internal static class LocalizedStrings
	{
		internal static string GetString(string name)
		{
			// A missing property yields null. A property whose value is not a string throws
			// InvalidCastException, and a null name makes GetProperty throw ArgumentNullException.
			var property = typeof(pwhaOFYJaaxVE1fhzCbF).GetProperty(name, BindingFlags.Static | BindingFlags.Public);
			if (property != null) return (string)property.GetValue(null, null);
			return default(string);
		}
		internal static string GetStringOrUnavailable(string name)
		{
			var res = GetString(name);
			// The fallback itself is null when no Unavailable property exists.
			if (res == null) res = GetString("Unavailable");
			return res;
		}
		internal static string FormatString(string name, object[] args)
		{
			var res = GetString(name);
			// Only a resolved entry is formatted; the fallback text comes back as is. Placeholders
			// indexed beyond args throw FormatException.
			if (res == null) res = GetString("Unavailable");
			else if (args != null && args.Length > 0)
				res = string.Format(System.Globalization.CultureInfo.CurrentCulture, res, args);
			return res;
		}
		internal static string Format(string name, params object[] args)
		{
			var res = GetString(name);
			if (res == null) res = GetString("Unavailable");
			else if (args != null && args.Length > 0)
				res = string.Format(System.Globalization.CultureInfo.CurrentCulture, res, args);
			return res;
		}
	}
}
