// Stand-in for java.lang.System: wall-clock milliseconds and array copying.
using System;

namespace java.lang
{
    public static class JSystem
    {
        // Milliseconds since 1970-01-01 00:00 UTC.
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        // Like System.arraycopy; overlapping ranges of one array copy correctly.
        public static void Arraycopy(Array src, int srcPos, Array dest, int destPos, int length)
        {
            Array.Copy(src, srcPos, dest, destPos, length);
        }
    }
}
