// Stand-in for the framework's Vector3D: a mutable 3D float vector.
using System;

namespace kairo.unity.m3d4.util3d
{
    /// <summary>
    /// Public fields x_, y_ and z_ hold the components, and Set, Add and Normalize change them in
    /// place, so every reference to one instance sees each change.
    /// </summary>
    public class Vector3D
    {
        public float x_;
        public float y_;
        public float z_;

        public Vector3D()
        {
        }

        public Vector3D(float x, float y, float z)
        {
            Set(x, y, z);
        }

        public void Set(float x, float y, float z)
        {
            x_ = x;
            y_ = y;
            z_ = z;
        }

        public float GetX() { return x_; }
        public float GetY() { return y_; }
        public float GetZ() { return z_; }

        public void SetX(float x) { x_ = x; }
        public void SetZ(float z) { z_ = z; }

        public void Add(Vector3D v)
        {
            Add(v.x_, v.y_, v.z_);
        }

        public void Add(float x, float y, float z)
        {
            x_ += x;
            y_ += y;
            z_ += z;
        }

        // Scales to length 1; a zero vector stays zero.
        public void Normalize()
        {
            float len = (float)Math.Sqrt(x_ * x_ + y_ * y_ + z_ * z_);
            if (len == 0f) return;
            x_ /= len;
            y_ /= len;
            z_ /= len;
        }
    }
}
