/*
 * Rejects non-string values, and strings holding three identical characters or three ascending
 * consecutive code points in a row.
 */
using System.ComponentModel.DataAnnotations;

namespace Telranix.SolneVo.PhotoStudio.Core.ValidationAttributes
{
	public class DoesNotContainIdenticalConsecutiveCharsAttribute : ValidationAttribute
	{
		public override bool IsValid(object value)
		{
			if (!(value is string text))
			{
				return false;
			}
			bool hasSequence = false;
			bool hasRepetition = false;
			for (int i = 0; i < text.Length; i++)
			{
				// For "x123", at i = 3 '3' equals '2' + 1 and '1' + 2, so validation fails.
				// Strings under three characters always pass.
				hasSequence |= i >= 2 && text[i] == text[i - 1] + 1 && text[i] == text[i - 2] + 2;
				hasRepetition |= i >= 2 && text[i] == text[i - 1] && text[i] == text[i - 2];
			}
			return !hasSequence && !hasRepetition;
		}

		public override string FormatErrorMessage(string name)
		{
			return string.Empty;
		}
	}
}
