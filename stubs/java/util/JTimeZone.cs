// Stand-in for java.util.TimeZone: a named zone backed by the system's TimeZoneInfo.
using System;

namespace java.util
{
    public class JTimeZone
    {
        private readonly TimeZoneInfo info_;

        private JTimeZone(TimeZoneInfo info)
        {
            info_ = info;
        }

        // Like TimeZone.getTimeZone: an id that is not known (or empty) gives GMT.
        public static JTimeZone GetTimeZone(string id)
        {
            TimeZoneInfo info = TimeZoneInfo.Utc;
            if (!string.IsNullOrEmpty(id))
            {
                try
                {
                    info = TimeZoneInfo.FindSystemTimeZoneById(id);
                }
                catch (Exception)
                {
                }
            }
            return new JTimeZone(info);
        }

        public TimeZoneInfo GetTimeZoneInfo()
        {
            return info_;
        }
    }
}
