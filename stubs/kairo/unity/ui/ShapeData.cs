// Stand-in for the framework's shape data (the outline of a sprite sheet read from a .bin file):
// a blank placeholder, like the sprites it belongs to.
namespace kairo.unity.ui
{
    public class ShapeData
    {
        public Seb seb_;

        public void Load(byte[] data)
        {
        }

        public void UpdateSeb(Seb seb)
        {
            seb_ = seb;
        }

        // Whether the shape only fits on land: a blank shape has no such part.
        public bool CheckExclusiveLand()
        {
            return false;
        }
    }
}
