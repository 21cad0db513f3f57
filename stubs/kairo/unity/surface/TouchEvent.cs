// Stand-in for the framework's TouchEvent: a touch that hit a touch area (component), with its
// type, position and the movement since the touch began.
namespace kairo.unity.surface
{
    public class TouchEvent
    {
        public TouchComponent component;
        public int type;
        public int x;
        public int y;
        public int dx;
        public int dy;

        public TouchEvent(TouchComponent component, int type, int x, int y, int dx, int dy)
        {
            this.component = component;
            this.type = type;
            this.x = x;
            this.y = y;
            this.dx = dx;
            this.dy = dy;
        }
    }
}
