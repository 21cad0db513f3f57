// Stand-in for the framework's BitUtil: bit flags in an int or long, and packing two bytes into
// a short (two shorts into an int) and back.
namespace kairo.unity.util
{
    public static class BitUtil
    {
        // True when any bit of mask is set in bits.
        public static bool Check(int bits, int mask) { return (bits & mask) != 0; }
        public static bool Check(long bits, long mask) { return (bits & mask) != 0; }

        public static int On(int bits, int mask) { return bits | mask; }
        public static long On(long bits, long mask) { return bits | mask; }

        public static int Off(int bits, int mask) { return bits & ~mask; }
        public static long Off(long bits, long mask) { return bits & ~mask; }

        // hi in the upper byte, lo in the lower byte.
        public static short Join(sbyte hi, sbyte lo)
        {
            return (short)((hi << 8) | (lo & 0xFF));
        }

        // The two bytes of a short: { upper, lower } (the reverse of Join).
        public static sbyte[] Split(short v)
        {
            return new sbyte[] { (sbyte)(v >> 8), (sbyte)v };
        }

        // The two halves of an int: { upper 16 bits, lower 16 bits }.
        public static short[] Split(int v)
        {
            return new short[] { (short)(v >> 16), (short)v };
        }
    }
}
