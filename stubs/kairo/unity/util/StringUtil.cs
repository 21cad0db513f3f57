// Stand-in for the framework's StringUtil: fills <0>, <1>... placeholders, splits on a
// separator, pads numbers to a width.
using System;
using System.Text.RegularExpressions;

namespace kairo.unity.util
{
    public static class StringUtil
    {
        private static readonly Regex placeholder_ = new Regex("<([0-9]+)>");

        // Replaces each <n> in text with the n-th of the tab-separated args. A <n> with no such
        // argument, and everything when args is null, is left as it is.
        public static string Replace(string text, string args)
        {
            if (text == null || args == null) return text;
            string[] parts = args.Split('\t');
            return placeholder_.Replace(text, m =>
            {
                int n;
                if (int.TryParse(m.Groups[1].Value, out n) && n < parts.Length) return parts[n];
                return m.Value;
            });
        }

        // Every field is kept, empty ones included ("a\t\tb" gives three).
        public static string[] Split(string text, string separator)
        {
            return text.Split(new string[] { separator }, StringSplitOptions.None);
        }

        // Pads text on the left with spaces to at least width characters.
        public static string FormatString(string text, int width)
        {
            return FormatString(text, width, ' ');
        }

        // Pads text on the left with pad to at least width characters; longer text is kept whole.
        public static string FormatString(string text, int width, char pad)
        {
            return (text ?? string.Empty).PadLeft(width, pad);
        }
    }
}
