// Stand-in for the framework's SecureLong: a long kept masked in memory, converting to and from
// long implicitly (an int converts too, through long). default(SecureLong) is 0.
using System;

namespace kairo.unity.util
{
    public struct SecureLong : IEquatable<SecureLong>
    {
        private static long nextKey_ = Environment.TickCount64;

        private readonly long masked_;
        private readonly long key_;

        public SecureLong(long value)
        {
            key_ = System.Threading.Interlocked.Add(ref nextKey_, 0x5851F42D4C957F2DL);
            masked_ = value ^ key_;
        }

        private long Value { get { return masked_ ^ key_; } }

        public static implicit operator SecureLong(long v) { return new SecureLong(v); }
        public static implicit operator long(SecureLong s) { return s.Value; }

        public static SecureLong operator ++(SecureLong s) { return new SecureLong(s.Value + 1); }
        public static SecureLong operator --(SecureLong s) { return new SecureLong(s.Value - 1); }

        public bool Equals(SecureLong other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is SecureLong && Equals((SecureLong)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }
}
