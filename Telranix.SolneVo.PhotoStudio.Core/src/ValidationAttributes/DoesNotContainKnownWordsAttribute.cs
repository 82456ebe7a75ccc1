/*
 * Passes only string values that contain none of the listed words anywhere, ignoring case under
 * the invariant culture; null and non-string values fail.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Telranix.SolneVo.PhotoStudio.Core.ValidationAttributes
{
	public class DoesNotContainKnownWordsAttribute : ValidationAttribute
	{
		public override bool IsValid(object value)
		{
			if (!(value is string text))
			{
				return false;
			}
			return !text.Contains("admin", StringComparison.InvariantCultureIgnoreCase) && !text.Contains("administrator", StringComparison.InvariantCultureIgnoreCase) && !text.Contains("password", StringComparison.InvariantCultureIgnoreCase);
		}

		public override string FormatErrorMessage(string name)
		{
			return string.Empty;
		}
	}
}
