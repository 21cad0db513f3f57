// Stand-in for java.io.ByteArrayInputStream: reads the bytes of an array in order.
namespace java.io
{
    public class ByteArrayInputStream : InputStream
    {
        private readonly byte[] buf_;
        private int pos_;

        public ByteArrayInputStream(byte[] buf)
        {
            buf_ = buf;
        }

        public override int Read()
        {
            return pos_ < buf_.Length ? buf_[pos_++] : -1;
        }
    }
}
