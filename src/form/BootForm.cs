using kairo.unity.graph;
using kairo.unity.ui;

namespace form
{
	/// <summary>
	/// 起動画面 (ロゴを見せてからタイトルへ)
	/// </summary>
	public class BootForm : MyFormBase
	{
		public const int FORM_ID = 1;

		// The logo fades in and out over FADE_FRAMES each and stays LOGO_FRAMES in all; the confirm
		// key skips it once it has faded in.
		private const int FADE_FRAMES = 10;
		private const int LOGO_FRAMES = 40;

		private int frame_;
		private bool finished_;

		public BootForm() : base(FORM_ID)
		{
		}

		public override string ToString()
		{
			return "BootForm:" + frame_;
		}

		public override bool Init()
		{
			base.Init();
			frame_ = 0;
			finished_ = false;
			SetSoftLabel(0, 0, -1, -1);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (!Active() || finished_)
			{
				return true;
			}
			frame_++;
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			if (frame_ >= LOGO_FRAMES || (frame_ > FADE_FRAMES && canvas_.CheckKeyPulse(1048576)))
			{
				return ToTitle();
			}
			return true;
		}

		private bool ToTitle()
		{
			finished_ = true;
			if (apdat_.frmTitle_ == null)
			{
				apdat_.frmTitle_ = new TitleForm();
			}
			return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			g.SetColor(255, 255, 255);
			g.FillRect(0f, 0f, w, h);
			// The logo is art the game does not ship; the screen only fades in and out.
			int alpha = Graph.Easing(255, 0, FADE_FRAMES, frame_, 0);
			if (frame_ > LOGO_FRAMES - FADE_FRAMES)
			{
				alpha = Graph.Easing(0, 255, FADE_FRAMES, frame_ - (LOGO_FRAMES - FADE_FRAMES), 0);
			}
			if (alpha > 0)
			{
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(0, 0, 0);
				g.FillRect(0f, 0f, w, h);
				g.SetRenderMode();
			}
			surface.GameView.AddTouch(2);
		}
	}
}
