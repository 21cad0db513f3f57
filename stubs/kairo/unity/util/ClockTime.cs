// Stand-in for the framework's ClockTime: the current time in milliseconds since 1970-01-01 UTC
// (the game's clock; there is no server to correct it).
using System;

namespace kairo.unity.util
{
    public static class ClockTime
    {
        public static long GetTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
