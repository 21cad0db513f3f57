// Stand-in for java.lang.String's static ValueOf: the decimal text of a number, or a char as text.
using System.Globalization;

namespace java.lang
{
    public static class JString
    {
        public static string ValueOf(int v)
        {
            return v.ToString(CultureInfo.InvariantCulture);
        }

        public static string ValueOf(long v)
        {
            return v.ToString(CultureInfo.InvariantCulture);
        }

        public static string ValueOf(char c)
        {
            return c.ToString();
        }
    }
}
