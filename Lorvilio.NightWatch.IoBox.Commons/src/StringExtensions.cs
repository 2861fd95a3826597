/*
 * String helpers that split text on a delimiter, pick the first non-blank value, and append or
 * prepend text only to non-blank strings. Blank means null, empty or whitespace, as tested by
 * IsNullOrWhiteSpace. Every helper except IsNullOrWhiteSpace itself runs that test before using
 * the value, so a null input is handed back or skipped rather than dereferenced.
 */
using System;
using System.Linq;

namespace Lorvilio.NightWatch.IoBox.Commons
{
    public static class StringExtensions
    {

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Returns null, not an empty array, when the value is blank or lacks the delimiter; blank
        /// segments are dropped, so "a||b|" split on "|" gives ["a", "b"].
        /// </summary>
        public static string[]? SplitLines(this string value, string lineDelimiter)
        {
            if (value.IsNullOrWhiteSpace())
            {
                return null;
            }

            if (!value.Contains(lineDelimiter))
            {
                return null;
            }

            return value
                .Split(new[] { lineDelimiter }, StringSplitOptions.RemoveEmptyEntries)
                .Where(s => !s.IsNullOrWhiteSpace())
                .ToArray();
        }

        /// <summary>
        /// Keeps the text after the last delimiter apart: with "|", "a|b|c" gives (["a", "b"], "c")
        /// and "a|b|" gives (["a", "b"], "").
        /// </summary>
        public static (string[]?, string) SplitLinesWithRemainder(
            this string value,
            string lineDelimiter)
        {
            var emptyResult = (null as string[], null as string);

            if (value.IsNullOrWhiteSpace())
            {
                return emptyResult;
            }

            if (!value.Contains(lineDelimiter))
            {
                return emptyResult;
            }

            var result = value.Split(lineDelimiter);

            if (result.Length == 0)
            {
                return emptyResult;
            }

            var remainder = string.Empty;

            var skipIdx = result.Length - 1;

            if (result[result.Length - 1] != string.Empty)
            {
                remainder = result[result.Length - 1];
                // Moving skipIdx back one keeps the remainder out of the returned lines; when the
                // text ends with the delimiter, the trailing empty element is dropped by the blank
                // filter instead.
                skipIdx = result.Length - 2;
            }

            return (result
                .Where((s, i) => i <= skipIdx && !s.IsNullOrWhiteSpace())
                .ToArray(), remainder);
        }

        public static string Coallesce(this string value, params string[] values)
        {
            if (!value.IsNullOrWhiteSpace())
            {
                return value;
            }

            // A null values array, or one with no non-blank entry, gives string.Empty rather than
            // null.
            return values?.FirstOrDefault(v => !v.IsNullOrWhiteSpace()) ?? string.Empty;
        }

        public static string NewLine(this string value)
        {
            // Because Append skips blank values, "".NewLine() stays empty instead of becoming a
            // bare line break.
            return value.Append(Environment.NewLine);
        }

        public static string PrependNewLine(this string value)
        {
            return value.Prepend(Environment.NewLine);
        }

        public static string Append(this string value, string str)
        {
            if (!value.IsNullOrWhiteSpace())
            {
                return value + str;
            }

            return value;
        }

        public static string AppendIfNotExists(this string value, string appendStr)
        {
            if (value.IsNullOrWhiteSpace())
            {
                return value;
            }

            // The suffix test ignores case, so "file.TXT" with ".txt" is returned unchanged.
            if (value.EndsWith(appendStr, StringComparison.InvariantCultureIgnoreCase))
            {
                return value;
            }

            return value.Append(appendStr);
        }

        public static string Prepend(this string value, string str)
        {
            if (!value.IsNullOrWhiteSpace())
            {
                return str + value;
            }

            return value;
        }

        public static string PrependIfNotExists(this string value, string prependStr)
        {
            if (value.IsNullOrWhiteSpace())
            {
                return value;
            }

            // As with the suffix check, the prefix match ignores case.
            if (value.StartsWith(prependStr, StringComparison.InvariantCultureIgnoreCase))
            {
                return value;
            }

            return value.Prepend(prependStr);
        }
    }
}
