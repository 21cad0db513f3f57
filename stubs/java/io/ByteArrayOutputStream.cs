// Stand-in for java.io.ByteArrayOutputStream: collects written bytes in memory.
using System.IO;

namespace java.io
{
    public class ByteArrayOutputStream : OutputStream
    {
        private readonly MemoryStream buf_ = new MemoryStream();

        public override void Write(int b)
        {
            buf_.WriteByte((byte)b);
        }

        // A copy of the bytes written since creation or the last Reset.
        public byte[] ToByteArray()
        {
            return buf_.ToArray();
        }

        public void Reset()
        {
            buf_.SetLength(0);
        }
    }
}
