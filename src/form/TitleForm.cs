using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;

namespace form
{
	/// <summary>
	/// タイトル画面 (続きから / はじめから を選んでゲーム画面へ)
	/// </summary>
	public class TitleForm : MyFormBase
	{
		public const int FORM_ID = 0;

		private const int STATE_OPEN = 0;
		private const int STATE_MENU = 1;
		private const int STATE_START = 2;

		private const int MENU_CONTINUE = 0;
		private const int MENU_NEW = 1;
		private static readonly string[] MENU_NAMES = { "title continue", "title new game" };

		private const int FADE_FRAMES = 10;
		private const int MENU_Y = 40;
		private const int MENU_STEP = 24;
		private const int MENU_W = 120;

		private int state_;
		private int frame_;
		private int select_;
		private int[] menu_;
		private int next_ = -1;

		public TitleForm() : base(FORM_ID)
		{
		}

		public override string ToString()
		{
			return "TitleForm:" + state_ + "," + select_;
		}

		public override bool Init()
		{
			base.Init();
			dialog_ = null;
			next_ = -1;
			// Continue is offered (and chosen first) only when the current slot holds a save.
			menu_ = HasSaveData() ? new int[] { MENU_CONTINUE, MENU_NEW } : new int[] { MENU_NEW };
			select_ = 0;
			ChangeState(STATE_OPEN);
			return true;
		}

		private void ChangeState(int state)
		{
			state_ = state;
			frame_ = 0;
			SetSoftLabel(0, 0, -1, -1);
		}

		// The game of the current slot is kept in record 1 + slot of record store 0
		// (AppData.OnSaveGame).
		private bool HasSaveData()
		{
			try
			{
				return RecordStore.ReadRecord(0, 1 + apdat_.currentSaveSlot_) != null;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		public override bool Update()
		{
			base.Update();
			if (!Active())
			{
				return true;
			}
			frame_ = (frame_ + 1) % int.MaxValue;
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;

			if (state_ == STATE_OPEN)
			{
				if (frame_ >= FADE_FRAMES || canvas_.CheckKeyPulse(1048576))
				{
					ChangeState(STATE_MENU);
				}
			}
			else if (state_ == STATE_MENU)
			{
				// The only dialog is the question before a new game replaces the save.
				if (dialog_ != null)
				{
					SubForm closedDialog = dialog_;
					dialog_ = null;
					if (closedDialog.result_ == 0)
					{
						Start(MENU_NEW);
					}
					return true;
				}
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + menu_.Length) % menu_.Length;
				}
				else if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % menu_.Length;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (menu_[select_] == MENU_NEW && HasSaveData())
					{
						return Push(LT("今のセーブデータは\n消えてしまいます"), LT("はい\tいいえ"), 1);
					}
					Start(menu_[select_]);
				}
			}
			else if (state_ == STATE_START)
			{
				if (frame_ >= FADE_FRAMES)
				{
					return StartGame();
				}
			}
			return true;
		}

		private void Start(int menu)
		{
			next_ = menu;
			ChangeState(STATE_START);
		}

		// After the fade out: readies the game chosen and changes to the game screen.
		private bool StartGame()
		{
			// The per-game forms and buffers are made anew first; the new or loaded game fills them
			// (a return to the title saved the game played on the way).
			apdat_.AllInit();
			if (next_ == MENU_NEW)
			{
				NewGame();
			}
			else
			{
				LoadGame();
			}
			// Coming from the title, the main screen opens the pub with its start-up tasks.
			apdat_.frmGame_.openPub_ = true;
			return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
		}

		// A new game starts from the tables as shipped and the save's default layouts.
		private void NewGame()
		{
			apdat_.LoadTables();
			apdat_.NewGame();
		}

		// Reads the saved game of the current slot back (the reverse of AppData.OnSaveGame).
		private void LoadGame()
		{
			apdat_.LoadGame();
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
				if (value >= 0 && value < menu_.Length)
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
			g.SetColor(120, 180, 240);
			g.FillRect(0f, 0f, w, h);

			if (state_ != STATE_OPEN)
			{
				int y = h / 2 + MENU_Y;
				for (int i = 0; i < menu_.Length; i++)
				{
					if (i == select_)
					{
						g.SetColor(255, 255, 255);
						g.FillRect(w / 2 - MENU_W / 2, y - MENU_STEP / 2 + 2, MENU_W, MENU_STEP - 4);
					}
					g.SetColor(0, 0, 0);
					g.DrawString(LT(MENU_NAMES[menu_[i]]), w / 2, y, 34);
					if (state_ == STATE_MENU)
					{
						surface.GameView.AddTouch(g, 13, w / 2 - MENU_W / 2, y - MENU_STEP / 2, MENU_W, MENU_STEP, 0x20000 | i);
					}
					y += MENU_STEP;
				}
			}

			int alpha = 0;
			if (state_ == STATE_OPEN)
			{
				alpha = Graph.Easing(255, 0, FADE_FRAMES, frame_, 0);
			}
			else if (state_ == STATE_START)
			{
				alpha = Graph.Easing(0, 255, FADE_FRAMES, frame_, 0);
			}
			if (alpha > 0)
			{
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(0, 0, 0);
				g.FillRect(0f, 0f, w, h);
				g.SetRenderMode();
			}
		}
	}
}
