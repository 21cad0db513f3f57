// Stand-in for the framework's StreamUtil: reads and writes values on java.io streams,
// big-endian like Java's DataInputStream/DataOutputStream (strings as writeUTF: an unsigned
// 16-bit byte count, then UTF-8).
using System;
using System.Reflection;
using System.Text;
using java.io;

namespace kairo.unity.util
{
    public static class StreamUtil
    {
        public static void WriteByte(OutputStream os, int v)
        {
            os.Write(v & 0xFF);
        }

        public static void WriteBoolean(OutputStream os, bool v)
        {
            os.Write(v ? 1 : 0);
        }

        public static void WriteShort(OutputStream os, int v)
        {
            os.Write((v >> 8) & 0xFF);
            os.Write(v & 0xFF);
        }

        public static void WriteInt(OutputStream os, int v)
        {
            os.Write((v >> 24) & 0xFF);
            os.Write((v >> 16) & 0xFF);
            os.Write((v >> 8) & 0xFF);
            os.Write(v & 0xFF);
        }

        public static void WriteLong(OutputStream os, long v)
        {
            WriteInt(os, (int)(v >> 32));
            WriteInt(os, (int)v);
        }

        // A null string is written as an empty one.
        public static void WriteString(OutputStream os, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s ?? string.Empty);
            if (b.Length > 0xFFFF) throw new System.IO.IOException("string too long: " + b.Length + " bytes");
            WriteShort(os, b.Length);
            Write(os, b);
        }

        // The raw bytes, no length.
        public static void Write(OutputStream os, byte[] b)
        {
            for (int i = 0; i < b.Length; i++) os.Write(b[i]);
        }

        // With withLength, an int length (-1 for null) comes before the bytes.
        public static void Write(OutputStream os, byte[] b, bool withLength)
        {
            if (withLength) WriteInt(os, b == null ? -1 : b.Length);
            if (b != null) Write(os, b);
        }

        // Arrays are written as an int count (-1 for a null array) followed by the elements.
        public static void WriteArray(OutputStream os, int[] a)
        {
            WriteInt(os, a == null ? -1 : a.Length);
            if (a != null) foreach (int v in a) WriteInt(os, v);
        }

        public static void WriteArray(OutputStream os, long[] a)
        {
            WriteInt(os, a == null ? -1 : a.Length);
            if (a != null) foreach (long v in a) WriteLong(os, v);
        }

        public static void WriteArray(OutputStream os, int[][] a)
        {
            WriteInt(os, a == null ? -1 : a.Length);
            if (a != null) foreach (int[] v in a) WriteArray(os, v);
        }

        public static void WriteArray(OutputStream os, long[][] a)
        {
            WriteInt(os, a == null ? -1 : a.Length);
            if (a != null) foreach (long[] v in a) WriteArray(os, v);
        }

        // Arrays of game objects: each element is a presence flag, then, when present, what
        // the object's own Serialize(java.io.OutputStream) writes.
        public static void WriteArray<T>(OutputStream os, T[] a)
        {
            WriteInt(os, a == null ? -1 : a.Length);
            if (a == null) return;
            foreach (T v in a)
            {
                WriteBoolean(os, v != null);
                if (v == null) continue;
                MethodInfo m = v.GetType().GetMethod("Serialize", new Type[] { typeof(OutputStream) });
                if (m == null) throw new ArgumentException("StreamUtil.WriteArray: " + v.GetType() + " has no Serialize(OutputStream)");
                m.Invoke(v, new object[] { os });
            }
        }

        private static int Next(InputStream s)
        {
            int b = s.Read();
            if (b < 0) throw new System.IO.EndOfStreamException();
            return b;
        }

        public static sbyte ReadByte(InputStream s)
        {
            return (sbyte)Next(s);
        }

        public static bool ReadBoolean(InputStream s)
        {
            return Next(s) != 0;
        }

        public static short ReadShort(InputStream s)
        {
            int hi = Next(s);
            return (short)((hi << 8) | Next(s));
        }

        public static int ReadInt(InputStream s)
        {
            int v = 0;
            for (int i = 0; i < 4; i++) v = (v << 8) | Next(s);
            return v;
        }

        public static long ReadLong(InputStream s)
        {
            long hi = (uint)ReadInt(s);
            long lo = (uint)ReadInt(s);
            return (hi << 32) | lo;
        }

        public static string ReadString(InputStream s)
        {
            int len = ReadShort(s) & 0xFFFF;
            byte[] b = new byte[len];
            for (int i = 0; i < len; i++) b[i] = (byte)Next(s);
            return Encoding.UTF8.GetString(b);
        }

        // The raw bytes, no length (the reverse of Write(os, b)).
        public static byte[] ReadBytes(InputStream s, int length)
        {
            byte[] b = new byte[length];
            for (int i = 0; i < length; i++) b[i] = (byte)Next(s);
            return b;
        }

        // An int length (-1 for null), then the bytes (the reverse of Write(os, b, true)).
        public static byte[] ReadBytes(InputStream s)
        {
            int len = ReadInt(s);
            return len < 0 ? null : ReadBytes(s, len);
        }

        // The readers of WriteArray: an int count (-1: null array) followed by the elements.
        public static int[] ReadIntArray(InputStream s)
        {
            int n = ReadInt(s);
            if (n < 0) return null;
            int[] a = new int[n];
            for (int i = 0; i < n; i++) a[i] = ReadInt(s);
            return a;
        }

        public static long[] ReadLongArray(InputStream s)
        {
            int n = ReadInt(s);
            if (n < 0) return null;
            long[] a = new long[n];
            for (int i = 0; i < n; i++) a[i] = ReadLong(s);
            return a;
        }

        public static int[][] ReadIntArray2(InputStream s)
        {
            int n = ReadInt(s);
            if (n < 0) return null;
            int[][] a = new int[n][];
            for (int i = 0; i < n; i++) a[i] = ReadIntArray(s);
            return a;
        }

        public static long[][] ReadLongArray2(InputStream s)
        {
            int n = ReadInt(s);
            if (n < 0) return null;
            long[][] a = new long[n][];
            for (int i = 0; i < n; i++) a[i] = ReadLongArray(s);
            return a;
        }

        // Arrays of game objects (the reverse of WriteArray<T>): each element is a presence flag,
        // then, when present, an object made by create that reads itself with its own
        // Deserialize(java.io.InputStream). Absent elements stay null.
        public static T[] ReadArray<T>(InputStream s, Func<T> create) where T : class
        {
            int n = ReadInt(s);
            if (n < 0) return null;
            T[] a = new T[n];
            for (int i = 0; i < n; i++)
            {
                if (!ReadBoolean(s)) continue;
                T v = create();
                MethodInfo m = v.GetType().GetMethod("Deserialize", new Type[] { typeof(InputStream) });
                if (m == null) throw new ArgumentException("StreamUtil.ReadArray: " + v.GetType() + " has no Deserialize(InputStream)");
                m.Invoke(v, new object[] { s });
                a[i] = v;
            }
            return a;
        }
    }
}
