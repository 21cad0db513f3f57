// Stand-in for java.lang.Long: parsing of decimal text.
using System.Globalization;

namespace java.lang
{
    public static class JLong
    {
        // Like Long.parseLong: an optional sign and decimal digits; anything else throws.
        public static long ParseLong(string s)
        {
            return long.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }
    }
}
