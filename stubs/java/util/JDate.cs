// Stand-in for java.util.Date: an instant as milliseconds since 1970-01-01 00:00 UTC.
namespace java.util
{
    public class JDate
    {
        private readonly long time_;

        public JDate(long time)
        {
            time_ = time;
        }

        public long GetTime()
        {
            return time_;
        }
    }
}
