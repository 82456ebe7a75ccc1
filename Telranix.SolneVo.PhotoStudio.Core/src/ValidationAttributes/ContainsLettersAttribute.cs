/*
 * Validation passes only for strings with at least one char.IsLetter character, non-Latin letters
 * included; null and non-string values fail.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Telranix.SolneVo.PhotoStudio.Core.ValidationAttributes
{
	public class ContainsLettersAttribute : ValidationAttribute
	{
		public override bool IsValid(object value)
		{
			if (!(value is string text))
			{
				return false;
			}
			return text.Any(char.IsLetter);
		}

		public override string FormatErrorMessage(string name)
		{
			return string.Empty;
		}
	}
}
