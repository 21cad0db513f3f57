// Stand-in for the framework's string helpers in java.lang: Java's length(), charAt() and
// substring() on C# strings (CharAt and SubstringJ are also called as extension methods).
namespace java.lang
{
    public static class StringEx
    {
        public static int Length(string s)
        {
            return s.Length;
        }

        public static char CharAt(this string s, int index)
        {
            return s[index];
        }

        // Java substring(begin): from begin to the end.
        public static string SubstringJ(this string s, int begin)
        {
            return s.Substring(begin);
        }

        // Java substring(begin, end): end is exclusive, not a length.
        public static string SubstringJ(this string s, int begin, int end)
        {
            return s.Substring(begin, end - begin);
        }
    }
}
