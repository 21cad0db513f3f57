// Stand-in for the framework's Font: a fixed-width measure. Half-width characters (ASCII and
// half-width kana) are half the font size wide, every other character the full size.
using System.Collections.Generic;

namespace kairo.unity.ui
{
    public class Font
    {
        internal const int DEFAULT_SIZE = 12;

        private static readonly Stack<bool> localizeSettings_ = new Stack<bool>();

        private readonly int size_;

        public Font() : this(DEFAULT_SIZE)
        {
        }

        internal Font(int size)
        {
            size_ = size;
        }

        public int StringWidth(string str)
        {
            if (str == null) return 0;
            int width = 0;
            foreach (char c in str)
            {
                width += CharWidth(c);
            }
            return width;
        }

        public int GetHeight()
        {
            return size_;
        }

        internal int CharWidth(char c)
        {
            bool half = c < 0x80 || (0xff61 <= c && c <= 0xff9f);
            return half ? size_ / 2 : size_;
        }

        // Whether text is drawn with the language's own font settings; kept as a stack of flags.
        public static void PushLocalizeSetting(bool localize)
        {
            localizeSettings_.Push(localize);
        }

        public static void PopLocalizeSetting()
        {
            if (localizeSettings_.Count > 0) localizeSettings_.Pop();
        }
    }
}
