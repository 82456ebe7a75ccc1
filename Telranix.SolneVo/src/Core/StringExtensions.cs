namespace Telranix.SolneVo.Core;

using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

using Telranix.SolneVo.Core.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// String helpers. Diacritic removal works through a lookup table that is built once, in the static
/// constructor.
/// </summary>
public static class StringExtensions
{
	/// <summary>
	/// Join non empty given strings with the given separator.
	/// </summary>
	/// <param name="separator">Separator to use between non empty strings</param>
	/// <param name="values">List of strings to join</param>
	/// <returns>The joint strings or null if there were no strings to join</returns>
	public static string SmartJoin(string separator, params string[] values)
	{
		// Null and whitespace-only values are skipped, the rest are trimmed, and the separator
		// goes only between kept values. Example: (", ", " a ", null, "", "b") gives "a, b".
		var builder = new StringBuilder();
		for (var i = 0; i < values.Length; i++)
		{
			if (string.IsNullOrWhiteSpace(values[i]))
				continue;

			if (builder.Length > 0)
				builder.Append(separator);

			builder.Append(values[i].Trim());
		}

		// Returns null rather than an empty string when every value was skipped.
		if (builder.Length > 0)
			return builder.ToString();

		return null;
	}

	/// <summary>
	///  Is then a regular ASCII caracter
	/// </summary>
	/// <param name="ch"> caracter to check</param>
	/// <returns></returns>
	public static bool IsAscii(this char ch)
	{
		// True only for code points 0 to 127.
		return ch <= sbyte.MaxValue;
	}

	/// <summary>
	/// Returns a translated key gestures for print.
	/// </summary>
	/// <param name="keyGestures">The key gestures.</param>
	/// <returns></returns>
	public static string GetKeyDisplayString(this string keyGestures)
	{
		if (keyGestures is null)
			return null;

		// keyGestures is in the form of Ctrl+Alt+Del
		var builder = new StringBuilder();
		// Matching is case sensitive and only whole parts are translated; anything else is copied
		// as is. Empty parts are kept, so "Ctrl++" comes back as the translated Ctrl followed by
		// "++".
		foreach (var key in keyGestures.Split('+'))
		{
			if (builder.Length > 0)
				builder.Append("+");

			if (key == "Ctrl")
				builder.Append(StringTable.Key_Ctrl);
			else if (key == "Shift")
				builder.Append(StringTable.Key_Shift);
			else if (key == "Alt")
				builder.Append(StringTable.Key_Alt);
			else if (key == "Del")
				builder.Append(StringTable.Key_Del);
			else
				builder.Append(key);
		}
		return builder.ToString();
	}

	#region Diacritics

	/// <summary>
	/// Convert a bunch of characters (&quot;abc...&quot;) into a list of tuples
	/// with first item from the string and second item the given replacement char.
	/// </summary>
	/// <param name="chars">List of character to convert to tuples</param>
	/// <param name="c"></param>
	/// <returns></returns>
	private static List<Tuple<char, char>> CharsToList(string chars, char c)
	{
		// Each source char is added in both its invariant lower and upper form, mapped to the
		// matching case of the replacement, so 'é' maps to 'e' and 'É' to 'E'.
		var list = new List<Tuple<char, char>>();

		var lowerC = c.ToString().ToLowerInvariant()[0];
		var upperC = c.ToString().ToUpperInvariant()[0];

		var s = chars.ToLowerInvariant();
		for (var i = 0; i < s.Length; i++)
		{
			var key = s[i];
			list.Add(new Tuple<char, char>(key, lowerC));
		}

		s = chars.ToUpperInvariant();
		for (var i = 0; i < s.Length; i++)
		{
			var key = s[i];
			list.Add(new Tuple<char, char>(key, upperC));
		}
		return list;
	}

	// Check for upper and lower case variation of uncommon chars
	private static readonly List<Tuple<char, char>> DiactritcsMap = CharsToList("ÀÁÂÃÄÅ", 'A')
		.Concat(CharsToList("Ç", 'C'))
		.Concat(CharsToList("ÈÉÊË", 'E'))
		.Concat(CharsToList("ÌÍÎÏ", 'I'))
		.Concat(CharsToList("ÒÓÔÕÖ", 'O'))
		.Concat(CharsToList("ÙÚÛÜ", 'U'))
		.OrderBy(c => c.Item1)
		.ToList();

	/// <summary>
	/// Static field initializers run in declaration order before the static constructor, so the
	/// sorted map must stay declared above these bounds. Sorting makes First and Last the lowest
	/// and highest mapped chars.
	/// </summary>
	private static readonly int BitMapFrom = DiactritcsMap.First().Item1;
	private static readonly int BitMapTo = DiactritcsMap.Last().Item1;
	private static readonly char[] DiacriticsBitMap = new char[BitMapTo - BitMapFrom + 1];

	static StringExtensions()
	{
		// Fills a direct lookup table over that whole range. Unmapped chars inside the range map
		// to themselves, so a lookup needs only a subtraction.
		for (var charCode = BitMapFrom; charCode <= BitMapTo; ++charCode)
		{
			var tuple = DiactritcsMap.FirstOrDefault(t => t.Item1 == charCode);
			if (tuple != null)
				DiacriticsBitMap[charCode - BitMapFrom] = tuple.Item2;
			else
				DiacriticsBitMap[charCode - BitMapFrom] = (char)charCode;
		}
	}

	/// <summary>
	/// Replaces diacritics by the standard ASCII characters.
	/// </summary>
	/// <param name="s">String to replace from.</param>
	/// <returns>String without diacritics.</returns>
	public static string RemoveDiacritics(this string s)
	{
		// The output can be longer than the input, since two of the cases append two letters.
		var stringBuilder = new StringBuilder(s.Length);

		foreach (var item in s)
		{
			if (item == 8217)
				stringBuilder.Append('\'');
			else if (item == 198)
				stringBuilder.Append("AE");
			else if (item == 230)
				stringBuilder.Append("ae");
			else if (item >= BitMapFrom && item <= BitMapTo)
				stringBuilder.Append(DiacriticsBitMap[item - BitMapFrom]);
			else
				stringBuilder.Append(item);
		}

		return stringBuilder.ToString();
	}
	#endregion

	#region Singularize and Pluralize
	public static bool IsPlural(this string word)
	{
		return word.EndsWith("s", StringComparison.OrdinalIgnoreCase);
	}

	public static bool IsSingular(this string word)
	{
		return !word.EndsWith("s", StringComparison.OrdinalIgnoreCase);
	}

	public static string Pluralize(this string word)
	{
		return IsPlural(word) ? word : word + "s";
	}

	public static string Singularize(this string word)
	{
		return IsPlural(word) ? word.TrimEnd('s') : word;
	}
	#endregion

	/// <summary>
	/// Compress a string and encode it in base64
	/// </summary>
	/// <param name="uncompressedString"></param>
	/// <returns></returns>
	public static string Compress(this string uncompressedString)
	{
		byte[] compressBase64;
		// Produces raw Deflate data with no header, which Decompress reads back.
		using (var uncompressedStream = new MemoryStream(Encoding.UTF8.GetBytes(uncompressedString)))
		{
			using (var compressedStream = new MemoryStream())
			{
				// leaveOpen is true so the compressed stream survives disposing the deflate
				// stream. Disposal flushes the final block, so ToArray must run after this using
				// ends.
				using (var deflateStream = new DeflateStream(compressedStream, CompressionLevel.Fastest, true))
				{
					uncompressedStream.CopyTo(deflateStream);
				}
				compressBase64 = compressedStream.ToArray();
			}
		}
		return Convert.ToBase64String(compressBase64);
	}

	/// <summary>
	/// Uncompress a Compressed 64 base string.
	/// </summary>
	/// <param name="compressedString">Compressed 64 base string.</param>
	/// <returns></returns>
	public static string Decompress(this string compressedString)
	{
		byte[] decompressBase64;
		// Throws FormatException for invalid base64 and InvalidDataException for data that is not
		// valid Deflate.
		using (var decompressionStream = new DeflateStream(new MemoryStream(Convert.FromBase64String(compressedString)), CompressionMode.Decompress))
		{
			using (var destinationStream = new MemoryStream())
			{
				decompressionStream.CopyTo(destinationStream);
				decompressBase64 = destinationStream.ToArray();
			}
		}
		return Encoding.UTF8.GetString(decompressBase64);
	}
}
