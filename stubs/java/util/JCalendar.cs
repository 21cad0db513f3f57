// Stand-in for java.util.Calendar (Gregorian, lenient): the local date and time of an instant in a
// time zone. As in Java, MONTH is 0-based, DAY_OF_WEEK is 1 (Sunday) .. 7 (Saturday), and Set
// only records the field; out-of-range values roll over when the time is next computed.
using System;

namespace java.util
{
    public class JCalendar
    {
        public const int YEAR = 1;
        public const int MONTH = 2;
        public const int DATE = 5;
        public const int DAY_OF_MONTH = 5;
        public const int DAY_OF_WEEK = 7;
        public const int HOUR_OF_DAY = 11;
        public const int MINUTE = 12;
        public const int SECOND = 13;
        public const int MILLISECOND = 14;

        private readonly TimeZoneInfo zone_;
        private readonly int[] fields_ = new int[15];
        private long time_;
        private bool dirty_;

        private JCalendar(TimeZoneInfo zone)
        {
            zone_ = zone;
            SetTimeInMillis(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        }

        public static JCalendar GetInstance(JTimeZone zone)
        {
            return new JCalendar(zone.GetTimeZoneInfo());
        }

        public void SetTime(JDate date)
        {
            SetTimeInMillis(date.GetTime());
        }

        public JDate GetTime()
        {
            return new JDate(GetTimeInMillis());
        }

        public long GetTimeInMillis()
        {
            Complete();
            return time_;
        }

        public void Set(int field, int value)
        {
            fields_[field] = value;
            dirty_ = true;
        }

        public int Get(int field)
        {
            Complete();
            return fields_[field];
        }

        private void SetTimeInMillis(long millis)
        {
            time_ = millis;
            DateTime utc = DateTime.UnixEpoch.AddTicks(millis * TimeSpan.TicksPerMillisecond);
            DateTime local = TimeZoneInfo.ConvertTimeFromUtc(utc, zone_);
            fields_[YEAR] = local.Year;
            fields_[MONTH] = local.Month - 1;
            fields_[DATE] = local.Day;
            fields_[DAY_OF_WEEK] = (int)local.DayOfWeek + 1;
            fields_[HOUR_OF_DAY] = local.Hour;
            fields_[MINUTE] = local.Minute;
            fields_[SECOND] = local.Second;
            fields_[MILLISECOND] = local.Millisecond;
            dirty_ = false;
        }

        // Turns the set fields back into an instant (rolling over out-of-range values) and
        // recomputes every field from it.
        private void Complete()
        {
            if (!dirty_)
            {
                return;
            }
            DateTime local = new DateTime(fields_[YEAR], 1, 1, 0, 0, 0, DateTimeKind.Unspecified)
                .AddMonths(fields_[MONTH])
                .AddDays(fields_[DATE] - 1)
                .AddHours(fields_[HOUR_OF_DAY])
                .AddMinutes(fields_[MINUTE])
                .AddSeconds(fields_[SECOND])
                .AddMilliseconds(fields_[MILLISECOND]);
            DateTime utc = local - zone_.GetUtcOffset(local);
            SetTimeInMillis((utc.Ticks - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerMillisecond);
        }
    }
}
