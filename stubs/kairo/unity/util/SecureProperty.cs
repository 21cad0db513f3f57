// Stand-in for the framework's SecureProperty: the save data bag. It holds ints, lngs (masked
// values), strs, bins (byte blocks) and pros (nested bags), starts as a copy of the default
// layouts it is built on, and turns into bytes (ToByteArray) and back (Load).
// Byte layout, big-endian: magic "SPR1", then each section as an int count and its entries:
// ints (int each), lngs (long each), strs (int length, -1 for null, then UTF-8), bins (int
// length, -1 for null, then the bytes), pros (int length, -1 for null, then the nested bag's
// bytes). Load keeps the defaults for entries the data does not have and grows a section
// when the data has more entries.
using System;
using System.Text;
using java.io;

namespace kairo.unity.util
{
    public class SecureProperty
    {
        private const int MAGIC = 0x53505231; // "SPR1"

        public SecureProperty[] pros;
        public SecureInt[] ints;
        public SecureLong[] lngs;
        public string[] strs;
        public byte[][] bins;

        public SecureProperty(SecureProperty[] defPros, int[] defInts, long[] defLngs, string[] defStrs, byte[][] defBins)
        {
            pros = new SecureProperty[defPros == null ? 0 : defPros.Length];
            for (int i = 0; i < pros.Length; i++) pros[i] = defPros[i] == null ? null : defPros[i].Copy();
            ints = new SecureInt[defInts == null ? 0 : defInts.Length];
            for (int i = 0; i < ints.Length; i++) ints[i] = defInts[i];
            lngs = new SecureLong[defLngs == null ? 0 : defLngs.Length];
            for (int i = 0; i < lngs.Length; i++) lngs[i] = defLngs[i];
            strs = defStrs == null ? new string[0] : (string[])defStrs.Clone();
            bins = new byte[defBins == null ? 0 : defBins.Length][];
            for (int i = 0; i < bins.Length; i++) bins[i] = defBins[i] == null ? null : (byte[])defBins[i].Clone();
        }

        private SecureProperty Copy()
        {
            SecureProperty p = new SecureProperty(null, null, null, null, null);
            p.Load(ToByteArray());
            return p;
        }

        public byte[] ToByteArray()
        {
            ByteArrayOutputStream os = new ByteArrayOutputStream();
            StreamUtil.WriteInt(os, MAGIC);
            StreamUtil.WriteInt(os, ints.Length);
            for (int i = 0; i < ints.Length; i++) StreamUtil.WriteInt(os, ints[i]);
            StreamUtil.WriteInt(os, lngs.Length);
            for (int i = 0; i < lngs.Length; i++) StreamUtil.WriteLong(os, lngs[i]);
            StreamUtil.WriteInt(os, strs.Length);
            for (int i = 0; i < strs.Length; i++) StreamUtil.Write(os, strs[i] == null ? null : Encoding.UTF8.GetBytes(strs[i]), true);
            StreamUtil.WriteInt(os, bins.Length);
            for (int i = 0; i < bins.Length; i++) StreamUtil.Write(os, bins[i], true);
            StreamUtil.WriteInt(os, pros.Length);
            for (int i = 0; i < pros.Length; i++) StreamUtil.Write(os, pros[i] == null ? null : pros[i].ToByteArray(), true);
            return os.ToByteArray();
        }

        // Throws when the bytes are not a SecureProperty (or are cut short); the bag is then
        // left unchanged.
        public void Load(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            ByteArrayInputStream s = new ByteArrayInputStream(data);
            if (StreamUtil.ReadInt(s) != MAGIC) throw new System.IO.InvalidDataException("not SecureProperty data");

            int n = Count(s, data);
            SecureInt[] newInts = Grow(ints, n);
            for (int i = 0; i < n; i++) newInts[i] = StreamUtil.ReadInt(s);

            n = Count(s, data);
            SecureLong[] newLngs = Grow(lngs, n);
            for (int i = 0; i < n; i++) newLngs[i] = StreamUtil.ReadLong(s);

            n = Count(s, data);
            string[] newStrs = Grow(strs, n);
            for (int i = 0; i < n; i++)
            {
                byte[] b = ReadBlock(s);
                newStrs[i] = b == null ? null : Encoding.UTF8.GetString(b);
            }

            n = Count(s, data);
            byte[][] newBins = Grow(bins, n);
            for (int i = 0; i < n; i++) newBins[i] = ReadBlock(s);

            n = Count(s, data);
            SecureProperty[] newPros = Grow(pros, n);
            for (int i = 0; i < n; i++)
            {
                byte[] b = ReadBlock(s);
                SecureProperty p = null;
                if (b != null)
                {
                    p = newPros[i] != null ? newPros[i].Copy() : new SecureProperty(null, null, null, null, null);
                    p.Load(b);
                }
                newPros[i] = p;
            }

            ints = newInts;
            lngs = newLngs;
            strs = newStrs;
            bins = newBins;
            pros = newPros;
        }

        private static int Count(InputStream s, byte[] data)
        {
            int n = StreamUtil.ReadInt(s);
            if (n < 0 || n > data.Length) throw new System.IO.InvalidDataException("bad SecureProperty count " + n);
            return n;
        }

        private static T[] Grow<T>(T[] current, int count)
        {
            T[] a = new T[Math.Max(current.Length, count)];
            Array.Copy(current, a, current.Length);
            return a;
        }

        private static byte[] ReadBlock(InputStream s)
        {
            int len = StreamUtil.ReadInt(s);
            if (len < 0) return null;
            byte[] b = new byte[len];
            for (int i = 0; i < len; i++)
            {
                int c = s.Read();
                if (c < 0) throw new System.IO.EndOfStreamException();
                b[i] = (byte)c;
            }
            return b;
        }
    }
}
