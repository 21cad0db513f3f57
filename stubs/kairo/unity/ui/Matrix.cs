// Stand-in for the framework's Matrix: a 2D affine transform (x' = a*x + c*y + tx, y' = b*x + d*y + ty).
// Post* operations apply after the current transform, as on Android.
using System;

namespace kairo.unity.ui
{
    public class Matrix
    {
        private float a = 1, b = 0, c = 0, d = 1, tx = 0, ty = 0;

        public Matrix()
        {
        }

        public static Matrix Scale(float sx, float sy, float px, float py)
        {
            Matrix m = new Matrix();
            m.SetScale(sx, sy, px, py);
            return m;
        }

        public static Matrix Translate(float dx, float dy)
        {
            Matrix m = new Matrix();
            m.SetTranslate(dx, dy);
            return m;
        }

        // A scale about 0,0 for one push; the graphics keeps its own copy of what is pushed.
        public static Matrix ScaleTemporary(float sx, float sy)
        {
            return Scale(sx, sy, 0, 0);
        }

        public void SetScale(float sx, float sy, float px, float py)
        {
            a = sx; b = 0; c = 0; d = sy;
            tx = px - sx * px;
            ty = py - sy * py;
        }

        public void SetTranslate(float dx, float dy)
        {
            a = 1; b = 0; c = 0; d = 1;
            tx = dx;
            ty = dy;
        }

        public void PostScale(float sx, float sy, float px, float py)
        {
            PostConcat(Scale(sx, sy, px, py));
        }

        public void PostRotate(float degrees, float px, float py)
        {
            double rad = degrees * Math.PI / 180.0;
            float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            Matrix r = new Matrix();
            r.a = cos; r.b = sin; r.c = -sin; r.d = cos;
            r.tx = px - cos * px + sin * py;
            r.ty = py - sin * px - cos * py;
            PostConcat(r);
        }

        public void PostTranslate(float dx, float dy)
        {
            tx += dx;
            ty += dy;
        }

        // Maps the x,y pairs of pts in place.
        public void MapPoints(float[] pts)
        {
            for (int i = 0; i + 1 < pts.Length; i += 2)
            {
                float x = pts[i], y = pts[i + 1];
                pts[i] = a * x + c * y + tx;
                pts[i + 1] = b * x + d * y + ty;
            }
        }

        // The inverse transform (identity when this one cannot be inverted).
        public Matrix Invert()
        {
            Matrix m = new Matrix();
            float det = a * d - b * c;
            if (det == 0) return m;
            m.a = d / det;
            m.b = -b / det;
            m.c = -c / det;
            m.d = a / det;
            m.tx = -(m.a * tx + m.c * ty);
            m.ty = -(m.b * tx + m.d * ty);
            return m;
        }

        internal Matrix Copy()
        {
            Matrix m = new Matrix();
            m.Set(this);
            return m;
        }

        internal void Set(Matrix o)
        {
            a = o.a; b = o.b; c = o.c; d = o.d; tx = o.tx; ty = o.ty;
        }

        // this = this followed by inner applied first: result maps p to this(inner(p)).
        internal void PreConcat(Matrix inner)
        {
            Multiply(this, inner);
        }

        // this = outer applied after this.
        private void PostConcat(Matrix outer)
        {
            Multiply(outer, this);
        }

        private void Multiply(Matrix outer, Matrix inner)
        {
            float na = outer.a * inner.a + outer.c * inner.b;
            float nb = outer.b * inner.a + outer.d * inner.b;
            float nc = outer.a * inner.c + outer.c * inner.d;
            float nd = outer.b * inner.c + outer.d * inner.d;
            float ntx = outer.a * inner.tx + outer.c * inner.ty + outer.tx;
            float nty = outer.b * inner.tx + outer.d * inner.ty + outer.ty;
            a = na; b = nb; c = nc; d = nd; tx = ntx; ty = nty;
        }
    }
}
