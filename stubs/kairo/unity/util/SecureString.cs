// Stand-in for the framework's SecureString: a string kept masked in memory; Get() gives it back.
using System;

namespace kairo.unity.util
{
    public class SecureString
    {
        private readonly char[] masked_;
        private readonly char key_;

        public SecureString(string value)
        {
            if (value == null) return;
            key_ = (char)(Environment.TickCount & 0xFFFF | 1);
            masked_ = new char[value.Length];
            for (int i = 0; i < value.Length; i++) masked_[i] = (char)(value[i] ^ key_);
        }

        // The string given to the constructor (null stays null).
        public string Get()
        {
            if (masked_ == null) return null;
            char[] c = new char[masked_.Length];
            for (int i = 0; i < c.Length; i++) c[i] = (char)(masked_[i] ^ key_);
            return new string(c);
        }

        public override string ToString()
        {
            return Get();
        }
    }
}
