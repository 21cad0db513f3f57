// Stand-in for the framework's FastMath: sine and cosine of an angle in degrees (the callers pass
// rotations such as 135f and 180f), and absolute value.
using System;

namespace kairo.unity.m3d4.util3d
{
    public static class FastMath
    {
        public static float Sin(float degrees)
        {
            return (float)Math.Sin(degrees * Math.PI / 180.0);
        }

        public static float Cos(float degrees)
        {
            return (float)Math.Cos(degrees * Math.PI / 180.0);
        }

        public static float Abs(float v)
        {
            return Math.Abs(v);
        }
    }
}
