/*
 * Validation passes only for strings with at least one character that char.IsDigit accepts; null
 * and non-string values fail.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Telranix.SolneVo.PhotoStudio.Core.ValidationAttributes
{
	public sealed class ContainsDigitsAttribute : ValidationAttribute
	{
		public override bool IsValid(object value)
		{
			if (!(value is string text))
			{
				return false;
			}
			return text.Any(char.IsDigit);
		}

		public override string FormatErrorMessage(string name)
		{
			return string.Empty;
		}
	}
}
