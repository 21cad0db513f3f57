// Stand-in for the framework's Seb (a sprite sheet): a blank placeholder of one frame holding one
// 16x16 sprite of image 0. Sprite rows are {0, image index, source x, source y, width, height,
// offset x, offset y}.
namespace kairo.unity.ui
{
    public class Seb
    {
        private const int SIZE = 16;

        private readonly ResourceManager manager_;
        private int frame_;

        internal Seb(ResourceManager manager)
        {
            manager_ = manager;
        }

        public ResourceManager GetManager()
        {
            return manager_;
        }

        public int GetMaxFrame()
        {
            return 1;
        }

        // Advances the sheet's own animation frame.
        public void Frame()
        {
            frame_ = (frame_ + 1) % GetMaxFrame();
        }

        public int[] GetSprite(int frame, int index)
        {
            return new int[] { 0, 0, 0, 0, SIZE, SIZE, 0, 0 };
        }

        public int[][] GetSprites(int frame)
        {
            return new int[][] { GetSprite(frame, 0) };
        }

        // {x, y, width, height} around every sprite of the sheet.
        public int[] GetBoundingRect()
        {
            return new int[] { 0, 0, SIZE, SIZE };
        }

        public short[] GetBoundingRect(int frame)
        {
            return new short[] { 0, 0, SIZE, SIZE };
        }

        // The frame's sprites grouped by depth: the placeholder has one group holding sprite 0.
        public DepthInfo[] GetDepthInfo(int frame, int depthRange, int depthBase)
        {
            return new DepthInfo[] { new DepthInfo(0, 0, 0) };
        }

        // Draws the current animation frame.
        public void Draw(Graphics g, float x, float y, Image[] images, int sprite)
        {
            DrawFrame(g, x, y, images, frame_, sprite);
        }

        public void DrawFrame(Graphics g, float x, float y, Image[] images, int frame)
        {
            DrawFrame(g, x, y, images, frame, -1);
        }

        // Draws one sprite of the frame, or all of them for sprite -1.
        public void DrawFrame(Graphics g, float x, float y, Image[] images, int frame, int sprite)
        {
            int[][] sprites = GetSprites(frame);
            for (int i = 0; i < sprites.Length; i++)
            {
                if (sprite != -1 && sprite != i) continue;
                int[] s = sprites[i];
                if (images == null || s[1] < 0 || s[1] >= images.Length || images[s[1]] == null) continue;
                g.DrawImage(images[s[1]], x + s[6], y + s[7], s[2], s[3], s[4], s[5]);
            }
        }
    }
}
