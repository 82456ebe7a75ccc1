using System;

namespace Telranix.SolneVo.Controls.Helpers;

/// <summary>
/// Provides extension methods for ennums.
/// </summary>
public static class EnumHelper
{
	/// <summary>
	/// Converts a string into a nullable enum value.
	/// </summary>
	/// <typeparam name="T">Type of the enum</typeparam>
	/// <param name="value">Value</param>
	/// <returns>Enum reference</returns>
	public static T? Parse<T>(object value) where T : struct
	{
		// Enum.TryParse also accepts numeric strings and comma-separated flag names. Input that is
		// not a string always returns null.
		if (value is string stringValue && Enum.TryParse(stringValue, out T result))
		{
			return result;
		}

		return null;
	}
}
