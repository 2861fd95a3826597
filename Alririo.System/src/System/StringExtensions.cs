using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System
{
	public static class StringExtensions
	{
		public static T ToEnum<T>(this string value, bool ignoreCase = false)
		{
			return (T) Enum.Parse(typeof(T), value, ignoreCase);
		}

		public static string Indent(this string self, Alririo.IIndent indent)
		{
			if (object.ReferenceEquals(indent, Alririo.Indent.Zero) || string.IsNullOrWhiteSpace(self))
			{
				return self;
			}

			// Multiline anchors prefix every line, including empty ones, with the indent's text.
			return Regex.Replace(self, "(^.*$)", indent + "$1", RegexOptions.Multiline);
		}

		/// <summary>
		/// Extract a substring from the specified start index up throughout the entire string.
		/// </summary>
		/// <returns>
		/// A substring from the start index or <c>null</c> if the index is beyond the string's length.
		/// </returns>
		/// <param name="self">The string to extract the substring from.</param>
		/// <param name="offset">The index of the character where the substring begins.</param>
		public static string SubstringSafe(this string self, int offset)
		{
			if (self == null) return null;
			// An offset past the end makes the length negative, which yields null: "abc" from 5
			// gives null.
			return SubstringSafeRaw(self, offset, self.Length - offset);
		}

		/// <summary>
		/// Extracts a substring starting at <paramref name="offset"/> with the specified <paramref name="length"/> in the original string.
		/// If the offset or length exceed the relative string length, the resulting substring only contains the available characters.
		/// </summary>
		/// <returns>
		/// A substring from the start index or <c>null</c> if the index is beyond the string's length.
		/// </returns>
		/// <param name="self">The string to extract the substring from.</param>
		/// <param name="offset">The index of the character where the substring begins.</param>
		/// <param name="length">The number of characters to obtain starting at <paramref name="offset"/>.</param>
		public static string SubstringSafe(this string self, int offset, int length)
		{
			if (self == null) return null;
			return SubstringSafeRaw(self, offset, length);
		}

		/// <summary>
		/// Extracts a substring starting at <paramref name="offset"/> with the specified <paramref name="length"/> in the first string found in the enumerated strings.
		/// If the offset or length exceed the relative string length, the resulting substring only contains the available characters.
		/// </summary>
		/// <returns>
		/// A substring from the start index or <c>null</c> if the index is beyond the string's length.
		/// </returns>
		/// <param name="self">The string to extract the substring from.</param>
		/// <param name="offset">The index of the character where the substring begins.</param>
		/// <param name="length">The number of characters to obtain starting at <paramref name="offset"/>.</param>
		public static string SubstringSafe(this IEnumerable<string> self, int offset, int length)
		{
			int index;
			return self.SubstringSafe(offset, length, out index);
		}

		/// <summary>
		/// Extracts a substring starting at <paramref name="offset"/> with the specified <paramref name="length"/> in the first string found in the enumerated strings.
		/// If the offset or length exceed the relative string length, the resulting substring only contains the available characters.
		/// </summary>
		/// <returns>
		/// A substring from the start index or <c>null</c> if the index is beyond the string's length.
		/// </returns>
		/// <param name="self">The string to extract the substring from.</param>
		/// <param name="offset">The index of the character where the substring begins.</param>
		/// <param name="length">The number of characters to obtain starting at <paramref name="offset"/>.</param>
		public static string SubstringSafe(this IEnumerable<string> self, int offset, int length, out int index)
		{
			if (length < 0) throw new ArgumentOutOfRangeException(nameof(length), "length should be greater or equal to zero");
			index = 0;
			// The offset runs across the non-empty strings as if they were concatenated, and index
			// counts the ones skipped. Example: ["ab", "cde"] at 3 gives "cde" from 1, index 1.
			// The result never runs into the next string.
			foreach (var s in self.NonNullNorEmpty())
			{
				if (offset < s.Length)
				{
					return s.SubstringSafe(offset, length);
				}
				offset -= s.Length;
				index ++;
			}
			return null;
		}

		/// <summary>
		/// Returns an enumeration of strings that are not <c>null</c> nor empty.
		/// </summary>
		/// <param name="self">The string enumeration to be filtered.</param>
		public static IEnumerable<string> NonNullNorEmpty(this IEnumerable<string> self)
		{
			// A null sequence is treated as empty.
			if (self == null) return Enumerable.Empty<string>();
			return self.Where(s => !string.IsNullOrEmpty(s));
		}

		public static IEnumerable<string> BestMatches(this IEnumerable<string> self, string regexPattern)
		{
			// Returns the matched text, not the candidate. ToArray runs every regex now, so a bad
			// pattern throws here.
			return self.Select(candidate => new MatchInfo(candidate, regexPattern)).BestMatches().ToArray();
		}

		public static IEnumerable<string> BestMatches(this IEnumerable<string> self, IEnumerable<string> regexPatterns)
		{
			// Results are grouped by pattern, in pattern order.
			return regexPatterns.SelectMany(regexPattern => self.Select(candidate => new MatchInfo(candidate, regexPattern))).BestMatches().ToArray();
		}

		private static IEnumerable<string> BestMatches(this IEnumerable<MatchInfo> self)
		{
			return (self
				.Select(info => Regex.Match(info.Candidate, info.Pattern, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase))
				.Where(x => x.Success)
				.Select(x => x.Value));
		}

		public static readonly char[] WildCards = new[] {'*', '?'};

		public static int IndexOfAnyWildcard(this string self)
		{
			return self.IndexOfAny(WildCards);
		}

		public static bool ContainsWildcards(this string self)
		{
			return self.IndexOfAnyWildcard() >= 0;
		}

		public static string Wildcard2RegexPattern(this string self, bool matchFromStart = false, bool matchToEnd = false)
		{
			var pattern = self.Wildcard2RegexMatchAnyPositionPattern();
			if (matchFromStart)
			{
				pattern = "^" + pattern;
			}
			if (matchToEnd)
			{
				pattern = pattern + "$";
			}
			return pattern;
		}

		private static string Wildcard2RegexMatchAnyPositionPattern(this string self)
		{
			if (string.IsNullOrEmpty(self)) return self;
			// Escaping first keeps every other character literal; only the escaped wildcards are
			// then turned back into regex: "a*b?" becomes "a(?:.*?)b(?:.)".
			return Regex.Escape(self).Replace("\\?", "(?:.)").Replace("\\*", "(?:.*?)");
		}

		private struct MatchInfo
		{
			public readonly string Candidate;
			public readonly string Pattern;

			public MatchInfo(string candidate, string pattern)
			{
				this.Candidate = candidate;
				this.Pattern = pattern;
			}
		}

		/// <summary>
		/// Adds double-quotes around the specified string if they contain white-space.
		/// </summary>
		public static string QuoteIfContainsWhiteSpace(this string self)
		{
			// Only spaces and tabs count as white space here.
			if (string.IsNullOrEmpty(self) || (!self.Contains(' ') && !self.Contains('\t'))) return self;
			return "\"" + self + "\"";
		}

		public static string TrimLeadingZeros(this string self)
		{
			// All-zero or empty input yields "0": "0042" gives "42" and "000" gives "0".
			self = self.TrimStart('0');
			if (!string.IsNullOrEmpty(self)) return self;
			return "0";
		}

		/// <summary>
		/// The quoted form is tried first, so `a "b c" d` gives a, b c, d. An escaped quote keeps
		/// its backslash in the token.
		/// </summary>
		private static readonly Regex tokenizeAndUnquoteRegex = new Regex("(?:(?:\\s*\"(?<arg>(?:\\\\\"|[^\"])*)\")|(?:\\s*(?<arg>\\S+)))", RegexOptions.Compiled | RegexOptions.CultureInvariant);

		public static IEnumerable<string> TokenizeAndUnquote(this string self)
		{
			return tokenizeAndUnquoteRegex.Matches(self).Cast<Match>().Where(m => m.Success).Select(m => m.Groups["arg"].Value);
		}

		const int MaxDebugStringLength = 120 + 240;

		public static string ToDebugString(this IEnumerable<byte> self, int offset = 0, int count = -1)
		{
			IEnumerable<byte> GetSegment()
			{
				if (offset > 0) self = self.Skip(offset);
				if (count >= 0) return self.Take(count);
				return self;
			}

			// Bytes print as hex pairs in braces, e.g. {0A FF}, then get shortened like any debug
			// string. A negative count takes everything to the end.
			return ("{" + string.Join(" ", GetSegment().Select(b => b.ToString("X2"))) + "}").ToDebugString();
		}

		public static string ToDebugString(this string self, int maxLength = -1)
		{
			// A negative value means the default of 360 characters.
			maxLength = maxLength < 0 ? MaxDebugStringLength : maxLength;
			var s = Regex.Replace(self, "\\s+", " ");
			if (s.Length > maxLength)
			{
				if (maxLength > 3)
				{
					int start, rem;
					// Keeps the head and tail around "...": a maximum of 10 leaves 7, split as 3
					// in front and 4 at the back.
					start = MathEx.DivRem(maxLength - 3, 2, out rem);
					var left = start + rem;
					s = s.Substring(0, start) + "..." + s.Substring(s.Length - left, left);
				}
				else
				{
					// There is no room for the ellipsis, so this is a plain cut.
					s = s.Substring(0, maxLength);
				}
			}
			return s;
		}

		/// <summary>
		/// changed is only ever set to true, so it accumulates across calls. Null stays null
		/// without being flagged.
		/// </summary>
		internal static string NullifyIfEmpty(this string self, ref bool changed)
		{
			if (string.IsNullOrEmpty(self) && self != null)
			{
				changed = true;
				return null;
			}

			return self;
		}

		private static string SubstringSafeRaw(this string self, int offset, int length)
		{
			if (length < 0) return null;
			// Handled up front so that an empty string at offset 0 gives an empty result rather
			// than null.
			if (self.Length == 0 && offset == 0) return string.Empty;

			var source = Alririo.Range.Create(0, self.Length);
			// Clips the requested span to the string, so only available characters come back.
			var byRange = Alririo.Range.Create(offset, offset + length).Intersect(source);
			if (Alririo.Range.IsEmpty(byRange))
			{
				// The overlap is empty: return empty text if the offset lies inside the string,
				// otherwise null.
				if (source.Contains(offset))
				{

					return string.Empty;
				}

				return null;
			}

			return self.Substring((int) byRange.Begin, (int) byRange.End - (int) byRange.Begin);
		}
	}
}
