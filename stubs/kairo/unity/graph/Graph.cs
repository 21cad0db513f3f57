// Stand-in for the framework's Graph: the easing function the game animates with.
//
// Easing(start, end, duration, t, curve) as read from the callers (e.g. Easing(0, 255, 10,
// initFrame_, 0) fades in over 10 frames; Easing(180, 0, 5, f, 80) then Easing(0, 180, 5, f - 5,
// -80) closes a circle and opens it again; Easing(focus, target, 5, count, 80) moves a camera):
// the value goes from start (t <= 0) to end (t >= duration). curve bends the path: 0 is linear,
// a positive curve eases out (fast start, slow finish), a negative one eases in (slow start),
// and its size is the strength in percent (100 = quadratic). With r = t / duration the path is
// r + curve/100 * (r - r*r). The 4-argument form is linear. The int form truncates like integer
// arithmetic; duration <= 0 gives end.
namespace kairo.unity.graph
{
    public static class Graph
    {
        private static double Rate(double duration, double t, double curve)
        {
            if (duration <= 0 || t >= duration) return 1;
            if (t <= 0) return 0;
            double r = t / duration;
            return r + curve / 100.0 * (r - r * r);
        }

        public static int Easing(int start, int end, int duration, int t, int curve = 0)
        {
            return start + (int)((end - start) * Rate(duration, t, curve));
        }

        public static float Easing(float start, float end, float duration, float t, float curve = 0f)
        {
            return (float)(start + (end - start) * Rate(duration, t, curve));
        }
    }
}
