// Stand-in for the game view (the surface the game is drawn on): the size of the game area and
// where it sits on the device, the touch areas the forms register while they draw (AddTouch,
// kept for the frame they were drawn in), and the taps the host feeds, hit-tested against the
// touch areas of the top form and handed to it as TouchEvents. Below the game area the device
// shows the soft keys (left, center, extra, right), which a tap there presses.
using System;
using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;

namespace surface
{
	public class GameView
	{
		// The game area: the forms lay out on a width of 240 (VIEW_W, centred on 120) and a height
		// of at least 240; 427 gives the 9:16 screen, on which the deepest menu (the system menu,
		// pushed at 39 + 25 * 6 with nine rows of 25) ends at 418.
		private const int GAME_WIDTH = 240;
		private const int GAME_HEIGHT = 427;

		// The soft-key bar under the game area: four keys of SOFTKEY_WIDTH, left to right the left,
		// center, extra and right soft keys (their indexes in Canvas.GetSoftLabel, and their keys).
		public const int SOFTKEY_WIDTH = 60;
		public const int SOFTKEY_HEIGHT = 24;
		public static readonly int[] SOFTKEY_ORDER = { 0, 2, 3, 1 };
		private static readonly int[] SOFTKEY_KEYS = { 0x200000, 0x400000, 0x800000, 0x1000000 };

		// Touch event types as the forms read them: 0 pressed, 1 released, 5 clicked (pressed
		// and released in place), 8 moved.
		private const int TOUCH_DOWN = 0;
		private const int TOUCH_UP = 1;
		private const int TOUCH_CLICK = 5;

		// Keys a tap clicks when the area names none: 27 and 28 are the left and right arrows,
		// every other area is the select key.
		private const int KEY_LEFT = 0x10000;
		private const int KEY_RIGHT = 0x40000;
		private const int KEY_SELECT = 0x100000;

		private static GameView instance_;

		// A touch area and the form that registered it.
		private class Area
		{
			public TouchComponent component;
			public FormBase owner;
		}

		private readonly List<Area> areas_ = new List<Area>();
		// The frame (loop counter) the areas were registered in.
		private int areaFrame_ = -1;

		// The area a touch is held on (-1 for none) and where the last touch was.
		private int touchId_ = -1;
		private int touchX_;
		private int touchY_;

		public static GameView GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new GameView();
			}
			return instance_;
		}

		public int GetGameWidth()
		{
			return GAME_WIDTH;
		}

		public int GetGameHeight()
		{
			return GAME_HEIGHT;
		}

		// Where the game area sits on the device and its scale: the whole device, unscaled.
		public int GetX()
		{
			return 0;
		}

		public int GetY()
		{
			return 0;
		}

		public int GetWidth()
		{
			return (int)(GAME_WIDTH * GetScaleRatio());
		}

		public int GetHeight()
		{
			return (int)(GAME_HEIGHT * GetScaleRatio());
		}

		public float GetScaleRatio()
		{
			return 1f;
		}

		#region touch areas
		// The whole game area.
		public static void AddTouch(int id)
		{
			GetInstance().Add(new TouchComponent(id, 0, 0, 0, GAME_WIDTH, GAME_HEIGHT, null));
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int width, int height)
		{
			AddTouch(g, id, x, y, width, height, 0, null);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int width, int height, int value)
		{
			AddTouch(g, id, x, y, width, height, value, null);
		}

		// The rectangle is in g's drawing coordinates; it is kept in game coordinates (through
		// g's matrices and origin).
		public static void AddTouch(Graphics g, int id, int x, int y, int width, int height, int value, TouchOption option)
		{
			float[] p = new float[] { x, y, x + width, y, x, y + height, x + width, y + height };
			if (g != null)
			{
				g.TransformPoints(p);
			}
			float x0 = Math.Min(Math.Min(p[0], p[2]), Math.Min(p[4], p[6]));
			float y0 = Math.Min(Math.Min(p[1], p[3]), Math.Min(p[5], p[7]));
			float x1 = Math.Max(Math.Max(p[0], p[2]), Math.Max(p[4], p[6]));
			float y1 = Math.Max(Math.Max(p[1], p[3]), Math.Max(p[5], p[7]));
			int ix = (int)Math.Round(x0);
			int iy = (int)Math.Round(y0);
			GetInstance().Add(new TouchComponent(id, value, ix, iy, (int)Math.Round(x1) - ix, (int)Math.Round(y1) - iy, option));
		}

		public static void AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value)
		{
			AddTouch(g, id, x, y, seb, frame, value, null);
		}

		// The area of a sprite: the bounding rectangle of seb's frame drawn at x,y.
		public static void AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value, TouchOption option)
		{
			short[] rect = seb.GetBoundingRect(frame);
			AddTouch(g, id, x + rect[0], y + rect[1], rect[2], rect[3], value, option);
		}

		// Areas are kept for the frame they are drawn in; the first one of a new frame clears the
		// old ones. An area drawn twice in a frame (a redraw) is kept once.
		private void Add(TouchComponent c)
		{
			int frame = form.FormManager.GetInstance().loopCounter_;
			if (frame != areaFrame_)
			{
				areas_.Clear();
				areaFrame_ = frame;
			}
			FormBase owner = form.FormManager.GetInstance().GetCurrentForm();
			foreach (Area a in areas_)
			{
				TouchComponent o = a.component;
				if (a.owner == owner && o.id == c.id && o.value == c.value && o.x == c.x && o.y == c.y
					&& o.width == c.width && o.height == c.height)
				{
					return;
				}
			}
			Area area = new Area();
			area.component = c;
			area.owner = owner;
			areas_.Add(area);
		}

		// The areas a tap can hit now: those the top form registered in the last frame, in the
		// order they were drawn.
		public TouchComponent[] GetTouchAreas()
		{
			List<TouchComponent> list = new List<TouchComponent>();
			form.FormManager manager = form.FormManager.GetInstance();
			if (areaFrame_ == manager.loopCounter_)
			{
				FormBase top = manager.GetTopForm();
				foreach (Area a in areas_)
				{
					if (a.owner == top) list.Add(a.component);
				}
			}
			return list.ToArray();
		}

		// Whether a touch is held on area id.
		public bool CheckTouch(int id)
		{
			return touchId_ != -1 && touchId_ == id;
		}

		// Whether the touch held now began on area id.
		public bool CheckFirstTouch(int id)
		{
			return touchId_ != -1 && touchId_ == id;
		}
		#endregion

		#region taps
		// A tap from the host at x,y in game coordinates. Under the game area it presses the soft
		// key there, if it has a label. Else the smallest area that holds the point gets it (a
		// button over a larger area it was drawn with; of two alike, the one drawn last; an area's
		// margins count only where no area holds the point): the top form is sent pressed,
		// released and clicked. A click
		// the form leaves unhandled (OnTouchEvent true) does what the area is for: its value
		// (type in the upper 16 bits, index in the lower) is set into the form, and its keys are
		// clicked. A scroll bar (an area with values) is only moved by dragging, which the host
		// does not feed. False when no area was hit.
		public bool Tap(int x, int y)
		{
			FormBase top = form.FormManager.GetInstance().GetTopForm();
			if (top == null) return false;
			if (y >= GAME_HEIGHT)
			{
				int index = SOFTKEY_ORDER[Math.Clamp(x / SOFTKEY_WIDTH, 0, SOFTKEY_ORDER.Length - 1)];
				if (Canvas.GetInstance().GetSoftLabel(index).Length == 0) return false;
				Canvas.GetInstance().KeyClick(SOFTKEY_KEYS[index]);
				return true;
			}
			TouchComponent[] list = GetTouchAreas();
			TouchComponent c = Smallest(list, x, y, false) ?? Smallest(list, x, y, true);
			if (c == null) return false;

			touchX_ = x;
			touchY_ = y;
			touchId_ = c.id;
			top.OnTouchEvent(new TouchEvent(c, TOUCH_DOWN, x, y, 0, 0));
			touchId_ = -1;
			top.OnTouchEvent(new TouchEvent(c, TOUCH_UP, x, y, 0, 0));
			if (!top.OnTouchEvent(new TouchEvent(c, TOUCH_CLICK, x, y, 0, 0))) return true;

			TouchOption option = c.option;
			if (option != null && option.values != null) return true;
			if ((c.value & unchecked((int)0xFFFF0000)) != 0 && top is form.MyFormBase)
			{
				((form.MyFormBase)top).SetTouchValue(c.value, c.value & 0xFFFF);
			}
			int keys = KEY_SELECT;
			if (option != null && option.keys != 0)
			{
				keys = option.keys;
			}
			else if (c.id == 27)
			{
				keys = KEY_LEFT;
			}
			else if (c.id == 28)
			{
				keys = KEY_RIGHT;
			}
			Canvas.GetInstance().KeyClick(keys);
			return true;
		}

		// The smallest of the areas that hold the point (with margins: grown by them), the last
		// drawn of equal ones.
		private static TouchComponent Smallest(TouchComponent[] list, int x, int y, bool margins)
		{
			TouchComponent found = null;
			foreach (TouchComponent c in list)
			{
				if (Hit(c, x, y, margins) && (found == null || (long)c.width * c.height <= (long)found.width * found.height))
				{
					found = c;
				}
			}
			return found;
		}

		// Inside the area, or inside it grown by its margins (left, top, right, bottom); a negative
		// margin does not take away any of the area itself.
		private static bool Hit(TouchComponent c, int x, int y, bool margins)
		{
			if (x >= c.x && x < c.x + c.width && y >= c.y && y < c.y + c.height) return true;
			if (!margins) return false;
			int[] m = c.option != null ? c.option.margin : new int[4];
			return x >= c.x - m[0] && x < c.x + c.width + m[2] && y >= c.y - m[1] && y < c.y + c.height + m[3];
		}
		#endregion

		#region touch effects
		// An effect of the given type at the last touch; the caller sets what it is about (arg_).
		public TouchEffect AddEffect(int type)
		{
			TouchEffect effect = new TouchEffect(type, touchX_, touchY_);
			TouchEffectManager.GetInstance().Add(this, effect);
			return effect;
		}
		#endregion
	}
}
