// Stand-in for the manager of the touch effects: it keeps the effects of each view
// (GameView.AddEffect adds them, nothing draws them); RemoveSurface drops every effect of a view.
using System.Collections.Generic;

namespace surface
{
	public class TouchEffectManager
	{
		private static TouchEffectManager instance_;

		private readonly List<KeyValuePair<GameView, TouchEffect>> effects_ = new List<KeyValuePair<GameView, TouchEffect>>();

		public static TouchEffectManager GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new TouchEffectManager();
			}
			return instance_;
		}

		public void Add(GameView view, TouchEffect effect)
		{
			effects_.Add(new KeyValuePair<GameView, TouchEffect>(view, effect));
		}

		public void RemoveSurface(GameView view)
		{
			effects_.RemoveAll(e => e.Key == view);
		}
	}
}
