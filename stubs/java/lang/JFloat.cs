// Stand-in for java.lang.Float: the NaN test.
namespace java.lang
{
    public static class JFloat
    {
        public static bool IsNaN(float v)
        {
            return float.IsNaN(v);
        }
    }
}
