// Stand-in for java.lang.Math: Abs and Sqrt.
namespace java.lang
{
    public static class JMath
    {
        // Like Java, Abs(int.MinValue) stays int.MinValue instead of throwing.
        public static int Abs(int v)
        {
            return v < 0 ? -v : v;
        }

        public static long Abs(long v)
        {
            return v < 0 ? -v : v;
        }

        public static float Abs(float v)
        {
            return System.Math.Abs(v);
        }

        public static double Abs(double v)
        {
            return System.Math.Abs(v);
        }

        public static double Sqrt(double v)
        {
            return System.Math.Sqrt(v);
        }
    }
}
