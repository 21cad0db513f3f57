// Stand-in for the framework's TouchOption: how a touch area behaves, built by chaining
// (TouchOption.Create(flags).Margin(...).Keys(...)). The game view reads the fields.
namespace kairo.unity.surface
{
    public class TouchOption
    {
        public int flags;
        public int[] values;
        public bool drag;
        public int dragX;
        public int dragY;
        // Extra reach around the area: left, top, right, bottom.
        public int[] margin = new int[4];
        // Keys clicked when the area is tapped.
        public int keys;
        public int flag;

        public static TouchOption Create()
        {
            return new TouchOption();
        }

        public static TouchOption Create(int flags)
        {
            TouchOption option = new TouchOption();
            option.flags = flags;
            return option;
        }

        public static TouchOption Create(int[] values)
        {
            TouchOption option = new TouchOption();
            option.values = values;
            return option;
        }

        // An area that follows dragging, along x and/or y.
        public static TouchOption Drag(int x, int y)
        {
            TouchOption option = new TouchOption();
            option.drag = true;
            option.dragX = x;
            option.dragY = y;
            return option;
        }

        public TouchOption Margin(int left, int top, int right, int bottom)
        {
            margin = new int[] { left, top, right, bottom };
            return this;
        }

        public TouchOption Keys(int keys)
        {
            this.keys = keys;
            return this;
        }

        public TouchOption Flag(int flag)
        {
            this.flag = flag;
            return this;
        }
    }
}
