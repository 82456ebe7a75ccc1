using System.Globalization;

namespace CanvaTool
{
	/// <summary>
	/// Conversions that give the same result whatever the culture.
	/// </summary>
	public static class Translators
	{
		/// <summary>
		/// The number a run of digits stands for; digits of any script count (char.IsDigit), NUL
		/// padding is ignored, and a run too long for a long gives long.MaxValue instead of
		/// throwing. Anything that is not a digit stops the reading.
		/// </summary>
		public static long ConvertStringToLongAlwaysInvariant(string value)
		{
			if (value == null)
				return 0;

			long result = 0;
			foreach (char c in value)
			{
				if (c == '\0')
					continue;
				if (!char.IsDigit(c))
					break;

				int digit = CharUnicodeInfo.GetDecimalDigitValue(c);
				if (result > (long.MaxValue - digit) / 10)
					return long.MaxValue;
				result = result * 10 + digit;
			}
			return result;
		}
	}
}
