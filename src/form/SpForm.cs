/*
 * Support screen with two rows: send the inquiry data behind a yes/no question, or go back. The
 * answer to the question arrives in dialog_ on a later Update, where answer 0 runs SendInquiry.
 * Rows are chosen by keys, or by the touch areas Draw registers, which come back through
 * SetTouchValue.
 */
using kairo.unity.ui;
using kairo.unity.io;

namespace form
{
	/// <summary>
	/// サポート (お問合せデータの送信)。開く前にオートセーブされるので最新のデータが送られる。
	/// </summary>
	public class SpForm : MyFormBase
	{
		public const int FORM_ID = 9;

		private const int MENU_SEND = 0;
		private const int MENU_BACK = 1;
		private static readonly string[] MENU_NAMES = { "spform menu send", "spform menu back" };

		private const int MENU_Y = 60;
		private const int MENU_STEP = 24;
		private const int MENU_W = 160;

		private int select_;

		public SpForm() : base(FORM_ID)
		{
		}

		public override string ToString()
		{
			return "SpForm:" + select_;
		}

		public override bool Init()
		{
			base.Init();
			select_ = MENU_SEND;
			dialog_ = null;
			SetSoftLabel(3, 0, -1, -1);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (!Active())
			{
				return true;
			}
			// Wraps to 0 instead of running past int.MaxValue.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			// The only dialog asks before sending; 0 is yes.
			if (dialog_ != null)
			{
				SubForm closedDialog = dialog_;
				dialog_ = null;
				if (closedDialog.result_ == 0)
				{
					return SendInquiry();
				}
				return true;
			}
			if (canvas_.CheckKeyRepeat(131072))
			{
				// Key 131072 steps back and 524288 forward, wrapping over the two rows.
				select_ = (select_ - 1 + MENU_NAMES.Length) % MENU_NAMES.Length;
			}
			else if (canvas_.CheckKeyRepeat(524288))
			{
				select_ = (select_ + 1) % MENU_NAMES.Length;
			}
			if (canvas_.CheckKeyPulse(1048576))
			{
				if (select_ == MENU_SEND)
				{
					return Push(LT("お問合せデータを送信します\n個人情報は送信されません"), LT("はい\tいいえ"));
				}
				return Pop();
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}

		// The data goes to the game server. No request for it is known and the server is offline
		// (every request fails as with no network), so the failure is told as for any failed
		// request.
		private bool SendInquiry()
		{
			// Error code 2 brings its own text; code 0 and any other code get a fixed message.
			if (Http.GetErrorCode() == 0)
			{
				return Push(LT("エラーが発生しました"));
			}
			if (Http.GetErrorCode() == 2)
			{
				return Push(Http.GetErrorText());
			}
			return Push(LT("通信エラーが発生しました"));
		}

		public override int GetTouchValue(int type, int index)
		{
			if ((int)(type & 0xFFFF0000L) == 0x20000)
			{
				return select_;
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			if ((int)(type & 0xFFFF0000L) == 0x20000)
			{
				// Values outside the two rows are ignored, and the type is consumed either way.
				if (value >= 0 && value < MENU_NAMES.Length)
				{
					select_ = value;
				}
				return;
			}
			base.SetTouchValue(type, value);
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			g.SetColor(40, 60, 100);
			g.FillRect(0f, 0f, w, h);
			int y = MENU_Y;
			for (int i = 0; i < MENU_NAMES.Length; i++)
			{
				if (i == select_)
				{
					g.SetColor(255, 255, 255);
					g.FillRect(w / 2 - MENU_W / 2, y - MENU_STEP / 2 + 2, MENU_W, MENU_STEP - 4);
					g.SetColor(0, 0, 0);
				}
				else
				{
					g.SetColor(255, 255, 255);
				}
				g.DrawString(LT(MENU_NAMES[i]), w / 2, y, 34);
				// Each row registers a touch area whose value is 0x20000 plus the row, which
				// SetTouchValue turns into select_.
				surface.GameView.AddTouch(g, 13, w / 2 - MENU_W / 2, y - MENU_STEP / 2, MENU_W, MENU_STEP, 0x20000 | i);
				y += MENU_STEP;
			}
		}
	}
}
