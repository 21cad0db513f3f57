// Stand-in for the framework's ImageAtlasManager: the atlases made so far. Images are never
// packed in the stand-in, so there are none.
using System.Collections.Generic;

namespace kairo.unity.ui
{
    public class ImageAtlasManager
    {
        private static readonly ImageAtlasManager instance_ = new ImageAtlasManager();

        private readonly List<ImageAtlas> atlases_ = new List<ImageAtlas>();

        public static ImageAtlasManager GetInstance()
        {
            return instance_;
        }

        public int GetAtlasCount()
        {
            return atlases_.Count;
        }

        public ImageAtlas GetAtlas(int index)
        {
            return atlases_[index];
        }
    }
}
