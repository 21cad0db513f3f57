// Stand-in for the framework's TouchComponent: a touch area registered for a frame, with the id
// and value the game gave it, its rectangle in game coordinates and its option.
namespace kairo.unity.surface
{
    public class TouchComponent
    {
        public int id;
        public int value;
        public int x;
        public int y;
        public int width;
        public int height;
        public TouchOption option;

        public TouchComponent(int id, int value, int x, int y, int width, int height, TouchOption option)
        {
            this.id = id;
            this.value = value;
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.option = option;
        }
    }
}
