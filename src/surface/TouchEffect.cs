// Stand-in for the effect shown where the player touched (GameView.AddEffect): its type, its
// place in game coordinates and what it is about (arg_, set by the caller, e.g. the room object
// touched). Nothing draws it; the TouchEffectManager keeps it until its view is removed.
namespace surface
{
	public class TouchEffect
	{
		public int type_;
		public int x_;
		public int y_;
		public object arg_;

		public TouchEffect(int type, int x, int y)
		{
			type_ = type;
			x_ = x;
			y_ = y;
		}
	}
}
