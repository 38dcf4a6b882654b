using System;
using System.Globalization;

namespace Prinelix.Utilities
{
    public static class StringTools
    {
        /// <summary>
        /// Shared by every Truncate call, so SetTruncateLength changes it globally.
        /// </summary>
        public static int MAX_LENGTH = 500;

        /// <summary>
        /// A negative length makes Truncate throw on any non-empty input.
        /// </summary>
        public static void SetTruncateLength(int length)
        {
            MAX_LENGTH = length;
        }

        /// <summary>
        /// Truncates a string with more than MAX_LENGTH characters and adds a "..." to the end.
        /// </summary>
        /// <param name="input">The string to truncate.</param>
        /// <returns>The truncated string, postfixed with "..." or the original string if it does not exceed the limit.</returns>
        public static string Truncate(this string input)
        {
            // Null and empty input both return empty, never null.
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            // E.g. with MAX_LENGTH 500, a 600-character input becomes its first 500 characters
            // plus a newline and "...".
            if (input.Length > MAX_LENGTH)
            {
                string str = input.Substring(0, MAX_LENGTH);

                return str + "\n" + "...";
            }

            return input;
        }

        public static string ToTitleCase(this string s)
        {
            // Lowercasing first lets all-caps words convert too, e.g. "IRON AXE" gives "Iron Axe".
            // A null s throws.
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(s.ToLower());
        }

        /// <summary>
        /// Replaces the first found instance of the oldValue with the newValue given. Case-insensitive.
        /// </summary>
        public static string ReplaceFirst(this string str, string oldValue, string newValue)
        {
            if(string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }

            if(string.IsNullOrEmpty(oldValue))
            {
                return str;
            }

            if(string.IsNullOrEmpty(newValue))
            {
                newValue = string.Empty;
            }

            // The match ignores case, but the replacement goes in as given, e.g. replacing "stone"
            // with "rock" in "Stone stone" gives "rock stone".
            int i = str.IndexOf(oldValue, StringComparison.OrdinalIgnoreCase);
            if (i < 0)
            {
                return str;
            }

            return str.Remove(i, oldValue.Length).Insert(i, newValue);
        }
    }

    public static class string_safemethods
    {
        public static string Format(this string str, params object[] args)
        {
            try
            {
                // Only FormatException is caught. A malformed format is logged and the raw string
                // returned, so text still shows.
                return string.Format(str, args);
            }
            catch (FormatException e)
            {
                UnityEngine.Debug.LogError($"Invalid string format '{str}'\n\n" + e.Message);
                return str;
            }
        }
    }
}
