// Stand-in for java.lang.Integer: a boxed int, and parsing of decimal text.
using System.Globalization;

namespace java.lang
{
    public class JInteger
    {
        private readonly int value_;

        public JInteger(int value)
        {
            value_ = value;
        }

        public int IntValue()
        {
            return value_;
        }

        // Like Integer.parseInt: an optional sign and decimal digits; anything else throws.
        public static int ParseInt(string s)
        {
            return int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }
    }
}
