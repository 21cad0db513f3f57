// Stand-in for the framework's ResourceManager: a sprite-sheet pack whose sheets (seb) and images
// (img) are blank placeholders; the pack data itself is never decoded.
namespace kairo.unity.ui
{
    public class ResourceManager
    {
        private const int SEB_COUNT = 1024;
        private const int IMAGE_COUNT = 256;
        private const int SOUND_COUNT = 64;

        public Seb[] seb;
        public Image[] img;
        public SoundBase[] sound;

        // The framework's seven loader arguments; every caller passes null and nothing here reads them.
        public ResourceManager(object a1, object a2, object a3, object a4, object a5, object a6, object a7)
        {
            MakePlaceholders();
        }

        // Loads a pack: the placeholders stand in for its contents.
        public void Load(byte[] data, int option)
        {
            MakePlaceholders();
        }

        public void Dispose()
        {
            DisposeJarImages();
        }

        // Lets the pack's images go (between scenes); LoadJarImages brings them back.
        public void DisposeJarImages()
        {
            for (int i = 0; i < img.Length; i++)
            {
                if (img[i] != null) img[i].Dispose();
                img[i] = null;
            }
        }

        public void LoadJarImages()
        {
            for (int i = 0; i < img.Length; i++)
            {
                if (img[i] == null) img[i] = Image.CreateImage(16, 16, Image.Format.ARGB_8888);
            }
        }

        public void DrawSeb(Graphics g, float x, float y, int sebId)
        {
            DrawSeb(g, x, y, sebId, 0);
        }

        public void DrawSeb(Graphics g, float x, float y, int sebId, int frame)
        {
            seb[sebId].DrawFrame(g, x, y, img, frame);
        }

        public void DrawSebAnchor(Graphics g, float x, float y, int sebId, int anchor)
        {
            DrawSebAnchor(g, x, y, sebId, 0, anchor);
        }

        // Draws the frame with its bounding rectangle anchored at x,y.
        public void DrawSebAnchor(Graphics g, float x, float y, int sebId, int frame, int anchor)
        {
            short[] rect = seb[sebId].GetBoundingRect(frame);
            float[] pos = Graphics.GetAnchorPositionF(x, y, rect[2], rect[3], anchor);
            DrawSeb(g, pos[0] - rect[0], pos[1] - rect[1], sebId, frame);
        }

        private void MakePlaceholders()
        {
            seb = new Seb[SEB_COUNT];
            for (int i = 0; i < seb.Length; i++) seb[i] = new Seb(this);
            img = new Image[IMAGE_COUNT];
            LoadJarImages();
            sound = new SoundBase[SOUND_COUNT];
            for (int i = 0; i < sound.Length; i++) sound[i] = new SoundBase("sound" + i + ".ogg");
        }
    }
}
