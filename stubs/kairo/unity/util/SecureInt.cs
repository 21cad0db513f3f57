// Stand-in for the framework's SecureInt: an int kept masked in memory (so a memory scanner does
// not find the plain value), converting to and from int implicitly. default(SecureInt) is 0.
using System;

namespace kairo.unity.util
{
    public struct SecureInt : IEquatable<SecureInt>
    {
        private static int nextKey_ = Environment.TickCount;

        private readonly int masked_;
        private readonly int key_;

        public SecureInt(int value)
        {
            key_ = System.Threading.Interlocked.Add(ref nextKey_, 0x3C6EF372);
            masked_ = value ^ key_;
        }

        private int Value { get { return masked_ ^ key_; } }

        public static implicit operator SecureInt(int v) { return new SecureInt(v); }
        public static implicit operator int(SecureInt s) { return s.Value; }

        public static SecureInt operator ++(SecureInt s) { return new SecureInt(s.Value + 1); }
        public static SecureInt operator --(SecureInt s) { return new SecureInt(s.Value - 1); }

        public bool Equals(SecureInt other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is SecureInt && Equals((SecureInt)obj); }
        public override int GetHashCode() { return Value; }
        public override string ToString() { return Value.ToString(); }
    }
}
