// Stand-in for UnityEngine.Color: an RGBA colour of floats with Unity's component-wise operators.
namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color operator +(Color x, Color y)
        {
            return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        }

        public static Color operator *(Color c, float k)
        {
            return new Color(c.r * k, c.g * k, c.b * k, c.a * k);
        }

        public static Color operator /(Color c, float k)
        {
            return new Color(c.r / k, c.g / k, c.b / k, c.a / k);
        }
    }
}
