// Stand-in for the framework's KairoMath (formerly BririlinMath): rectangle and circle hit tests,
// point-in-polygon, 2D dot product, integer power, vector angle and line crossing.
using System;
using kairo.unity.m3d4.util3d;

namespace kairo.unity.math
{
    public static class KairoMath
    {
        // True when rectangles (x, y, w, h) overlap; touching edges do not count.
        public static bool CheckHitRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
        {
            return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
        }

        public static float DotProduct(float x1, float y1, float x2, float y2)
        {
            return x1 * x2 + y1 * y2;
        }

        // b to the power e for e >= 0 (1 for e <= 0).
        public static long Pow(int b, int e)
        {
            long r = 1;
            for (int i = 0; i < e; i++) r *= b;
            return r;
        }

        // True when (x, z) lies inside the polygon whose corners are the x and z of points
        // (even-odd rule).
        public static bool IsContainPoint(Vector3D[] points, float x, float z)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                float xi = points[i].x_, zi = points[i].z_;
                float xj = points[j].x_, zj = points[j].z_;
                if ((zi > z) != (zj > z) && x < (xj - xi) * (z - zi) / (zj - zi) + xi) inside = !inside;
            }
            return inside;
        }

        // True when point p lies within radius of center.
        public static bool CheckHitPointCircle(Vector3D p, Vector3D center, float radius)
        {
            float dx = p.x_ - center.x_, dy = p.y_ - center.y_, dz = p.z_ - center.z_;
            return dx * dx + dy * dy + dz * dz <= radius * radius;
        }

        // Direction of the vector (x, z) in degrees 0..360, measured from the +z axis toward
        // +x (atan2(x, z)); BattleForm rotates a domain by 90 - this angle so that a bullet
        // moving along (x, z) travels along +x.
        public static float VecToAngle(float x, float z)
        {
            double a = Math.Atan2(x, z) * 180.0 / Math.PI;
            if (a < 0) a += 360.0;
            return (float)a;
        }

        // The crossing point of the line through (x1, y1)-(x2, y2) with the line through
        // (x3, y3)-(x4, y4), as a Vector3D (x, y, 0); null when the lines are parallel.
        public static Vector3D GetCrossLine(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            float d = (x2 - x1) * (y4 - y3) - (y2 - y1) * (x4 - x3);
            if (d == 0f) return null;
            float t = ((x3 - x1) * (y4 - y3) - (y3 - y1) * (x4 - x3)) / d;
            return new Vector3D(x1 + t * (x2 - x1), y1 + t * (y2 - y1), 0f);
        }
    }
}
