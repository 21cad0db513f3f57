// Stand-in for the framework's ImageAtlas: one image that packed images share.
namespace kairo.unity.ui
{
    public class ImageAtlas
    {
        private readonly Image image_;

        internal ImageAtlas(Image image)
        {
            image_ = image;
        }

        public Image GetImage()
        {
            return image_;
        }

        // How full the atlas is: its width, the packing position (x, y), and how many images it
        // holds and how many were added. Nothing is packed in the stand-in.
        public void GetAtlasInfo(out int width, out int x, out int y, out int maxImageNum, out int addImageNum)
        {
            width = image_.GetWidth();
            x = 0;
            y = 0;
            maxImageNum = 0;
            addImageNum = 0;
        }

        // Packs the used areas together; the placeholder image has nothing to move.
        public void Compaction()
        {
        }
    }
}
