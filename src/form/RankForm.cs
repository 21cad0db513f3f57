using kairo.unity.ui;
using kairo.unity.io;
using java.lang;

namespace form
{
	/// <summary>
	/// Netランキング (自分の記録とサーバーのランキング)
	/// </summary>
	public class RankForm : MyFormBase
	{
		public const int FORM_ID = 7;

		// arg_[0] (a JInteger) is the ranking: play points (the default, also without arg_) or the
		// challenge; with play points, arg_[1] may hold the ranking data already fetched (byte[]).
		public const int TYPE_PLAY_POINT = 0;
		public const int TYPE_CHALLENGE = 2;

		private const int LINE_H = 16;

		public object[] arg_;

		private int type_;
		private int frame_;
		private bool requested_;
		// The server's ranking: rows of team name and score.
		private string[] names_ = new string[0];
		private long[] scores_ = new long[0];

		public RankForm() : base(FORM_ID)
		{
		}

		public override string ToString()
		{
			return "RankForm:" + type_;
		}

		public override bool Init()
		{
			base.Init();
			frame_ = 0;
			type_ = TYPE_PLAY_POINT;
			if (arg_ != null && arg_.Length > 0 && arg_[0] is JInteger)
			{
				type_ = ((JInteger)arg_[0]).IntValue();
			}
			requested_ = false;
			if (arg_ != null && arg_.Length > 1 && arg_[1] is byte[])
			{
				ReadRanking((byte[])arg_[1]);
				requested_ = true;
			}
			SetSoftLabel(3, 0, -1, -1);
			return true;
		}

		// The ranking data as the server sends it (system.KairoService.ConnectRanking): the count,
		// then each row's team name and score.
		private void ReadRanking(byte[] data)
		{
			java.io.ByteArrayInputStream bi = new java.io.ByteArrayInputStream(data);
			names_ = new string[kairo.unity.util.StreamUtil.ReadInt(bi)];
			scores_ = new long[names_.Length];
			for (int i = 0; i < names_.Length; i++)
			{
				names_[i] = kairo.unity.util.StreamUtil.ReadString(bi);
				scores_[i] = kairo.unity.util.StreamUtil.ReadLong(bi);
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
			if (!requested_)
			{
				requested_ = true;
				return RequestRanking();
			}
			if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}

		// The ranking comes from the game server, which keeps the player's own record with it; a
		// failed request leaves the list empty and is told as for any failed request.
		private bool RequestRanking()
		{
			try
			{
				ReadRanking(system.KairoService.GetInstance().ConnectRanking(type_, OwnTeam(), OwnScore()));
				return true;
			}
			catch (System.IO.IOException)
			{
			}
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

		private string OwnTeam()
		{
			return type_ == TYPE_CHALLENGE ? apdat_.sysSave_.strs[12] : apdat_.sysSave_.strs[0];
		}

		private long OwnScore()
		{
			return type_ == TYPE_CHALLENGE ? (long)apdat_.sysSave_.lngs[4] : apdat_.GetHighScore();
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			g.SetColor(40, 60, 100);
			g.FillRect(0f, 0f, w, h);

			int y = 20;
			g.SetColor(255, 255, 255);
			g.DrawString(LT("rankform title"), w / 2, y, 34);
			y += LINE_H * 2;

			// The player's own record: the best play points (sent or not) or the furthest
			// challenge stage, with the team that made it.
			g.DrawString(OwnTeam() ?? string.Empty, 10, y, 32);
			g.DrawString(Comma(OwnScore()), w - 10, y, 4 | 32);
			y += LINE_H * 2;

			for (int i = 0; i < names_.Length && y < h - LINE_H; i++)
			{
				g.DrawString((i + 1) + ".", 10, y, 32);
				g.DrawString(names_[i], 40, y, 32);
				g.DrawString(Comma(scores_[i]), w - 10, y, 4 | 32);
				y += LINE_H;
			}
			surface.GameView.AddTouch(2);
		}
	}
}
