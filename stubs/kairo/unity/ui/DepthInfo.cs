// Stand-in for the framework's DepthInfo: one depth group of a Seb frame, the sprites start..last
// (inclusive) drawn at depth.
namespace kairo.unity.ui
{
    public class DepthInfo
    {
        public int depth;
        public int start;
        private readonly int last_;

        internal DepthInfo(int depth, int start, int last)
        {
            this.depth = depth;
            this.start = start;
            last_ = last;
        }

        public int GetLast()
        {
            return last_;
        }
    }
}
