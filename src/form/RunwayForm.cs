using System.Collections.Generic;
using kairo.unity.graph;
using kairo.unity.ui;
using data;
using game;
using main;

namespace form
{
	/// <summary>
	/// 滑走路 (新しい機体のお披露目 / 出撃する機体の離陸)
	/// </summary>
	public class RunwayForm : MyFormBase
	{
		public const int FORM_ID = 5;

		// mode_: a plane just acquired (airplane_) taxies in and is shown; the battle team takes
		// off and the sortie starts (the field, or the battle for an arena match).
		public const int MODE_NEW_AIRPLANE = 0;
		public const int MODE_SORTIE = 1;

		private const int FADE_FRAMES = 10;
		// New plane: frames it taxies in before the confirm key closes the form.
		private const int TAXI_FRAMES = 20;
		// Sortie: frames between two planes starting their run, the run before the wheels leave
		// the ground, and the frames after which the sortie starts even if a plane is still seen.
		private const int TAKEOFF_INTERVAL = 8;
		private const int LIFT_DISTANCE = 80;
		private const int SORTIE_FRAMES = 90;
		private const int START_X = 50;
		private const int PLANE_W = 48;
		private const int PLANE_H = 32;

		// Parallax layers of sprite 4 (far to near): speed in percent of the ground scroll and
		// height above the ground line.
		private static readonly int[] LAYER_SPEEDS = { 20, 25, 50, 50, 100 };
		private static readonly int[] LAYER_RISES = { 60, 40, 20, 20, 0 };

		public int mode_;
		public Airplane airplane_;

		private int frame_;
		private int scroll_;
		private bool started_;
		private Airplane[] planes_;

		public RunwayForm() : this(MODE_SORTIE)
		{
		}

		public RunwayForm(int mode) : base(FORM_ID)
		{
			mode_ = mode;
		}

		public override string ToString()
		{
			return "RunwayForm:" + mode_ + "," + frame_;
		}

		public override bool Init()
		{
			base.Init();
			frame_ = 0;
			scroll_ = 0;
			started_ = false;
			planes_ = mode_ == MODE_SORTIE ? GetTeamPlanes() : new Airplane[] { airplane_ };
			SetSoftLabel(0, 0, -1, -1);
			return true;
		}

		// The planes of the battle team, in team order (empty seats and pilots without a plane
		// are left out).
		private Airplane[] GetTeamPlanes()
		{
			List<Airplane> list = new List<Airplane>();
			Character[] team = apdat_.battleTeam_;
			for (int i = 0; team != null && i < team.Length; i++)
			{
				if (team[i] != null && team[i].plane_ != null)
				{
					list.Add(team[i].plane_);
				}
			}
			return list.ToArray();
		}

		public override bool Update()
		{
			base.Update();
			if (!Active() || started_)
			{
				return true;
			}
			frame_ = (frame_ + 1) % int.MaxValue;
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			apdat_.resCom_.seb[42].Frame();

			if (mode_ == MODE_NEW_AIRPLANE)
			{
				if (frame_ >= TAXI_FRAMES && (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)))
				{
					return Pop();
				}
				return true;
			}

			// The ground scrolls with the leading plane until it lifts off.
			scroll_ = AppData.ClampMax(GetRunDistance(0), LIFT_DISTANCE);
			if (frame_ >= SORTIE_FRAMES || AllTakenOff() || (frame_ > FADE_FRAMES && canvas_.CheckKeyPulse(1048576)))
			{
				return StartSortie();
			}
			return true;
		}

		// Leaves the home base for the sortie: the field is built from the stage and quest the
		// departure saved (ints[27], ints[28]); an arena match is fought on it at once, any other
		// sortie goes to the field.
		private bool StartSortie()
		{
			started_ = true;
			StageData stage = apdat_.stageData_[(int)apdat_.save_.ints[27]];
			apdat_.field_ = new game.field.Field();
			apdat_.field_.Init(stage.GetArea(), stage, apdat_.GetQuest((int)apdat_.save_.ints[28]), stage.GetLandform(), false);
			if (apdat_.battleArenaTeam_ != null)
			{
				// The battle opens by breaking up the runway as it is now (BattleForm.Draw, state 0).
				if (apdat_.imgOffScreen_ == null) apdat_.imgOffScreen_ = Image.CreateImage(view_.GetGameWidth(), view_.GetGameHeight(), Image.Format.ARGB8888_OPAQUE, Image.Filter.DEFAULT);
				kairo.unity.graphics.Offscreen.Render(apdat_.imgOffScreen_, (graphics, offscreen) => { Draw(graphics); return true; });
				return formMan_.ChangeCurrentForm(apdat_.frmBattle_, false);
			}
			return formMan_.ChangeCurrentForm(apdat_.frmField_, false);
		}

		// How far plane index has run: it starts TAKEOFF_INTERVAL frames after the one before and
		// speeds up (d = t*t/4).
		private int GetRunDistance(int index)
		{
			int t = frame_ - index * TAKEOFF_INTERVAL;
			if (t <= 0)
			{
				return 0;
			}
			return t * t / 4;
		}

		private bool AllTakenOff()
		{
			for (int i = 0; i < planes_.Length; i++)
			{
				if (GetPlaneX(i) < view_.GetGameWidth() + PLANE_W)
				{
					return false;
				}
			}
			return true;
		}

		private int GetPlaneX(int index)
		{
			if (mode_ == MODE_NEW_AIRPLANE)
			{
				return Graph.Easing(-PLANE_W, view_.GetGameWidth() / 2, TAXI_FRAMES, frame_, 80);
			}
			// Planes still waiting stand in a line behind the first.
			return START_X - index * (PLANE_W / 2) + GetRunDistance(index);
		}

		private int GetPlaneY(int index, int groundY)
		{
			if (mode_ == MODE_NEW_AIRPLANE)
			{
				return groundY - PLANE_H / 2;
			}
			return groundY - PLANE_H / 2 - AppData.ClampMin(GetRunDistance(index) - LIFT_DISTANCE, 0) / 3;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			int groundY = h / 2 + 40;

			g.SetColor(120, 180, 240);
			g.FillRect(0f, 0f, w, groundY);
			DrawLayers(g, w, groundY);

			for (int i = 0; i < planes_.Length; i++)
			{
				if (planes_[i] == null)
				{
					continue;
				}
				int x = GetPlaneX(i);
				int y = GetPlaneY(i, groundY);
				if (x + PLANE_W / 2 < 0 || x - PLANE_W / 2 > w)
				{
					continue;
				}
				apdat_.DrawIcon(g, x - PLANE_W / 2, y - PLANE_H / 2, planes_[i], mode_ == MODE_SORTIE && GetRunDistance(i) > LIFT_DISTANCE, false, false, PLANE_W, PLANE_H);
			}

			if (mode_ == MODE_NEW_AIRPLANE && airplane_ != null && frame_ >= TAXI_FRAMES)
			{
				g.SetColor(255, 255, 255);
				g.DrawStringBold(airplane_.GetName(), w / 2, groundY + 30, Graphics.GetColorOfRGB(0, 0, 0), 2);
				apdat_.resCom_.DrawSeb(g, w - 35, groundY + 50, 42);
				surface.GameView.AddTouch(2);
			}

			// Fade in at the start.
			int alpha = Graph.Easing(255, 0, FADE_FRAMES, frame_, 0);
			if (alpha > 0)
			{
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(0, 0, 0);
				g.FillRect(0f, 0f, w, h);
				g.SetRenderMode();
			}
		}

		// The runway scene of resRunway_: the sky (sprite 0) stands on the ground line, the ground
		// (sprite 3) and the layers of sprite 4 scroll with scroll_, the far ones slower.
		private void DrawLayers(Graphics g, int w, int groundY)
		{
			ResourceManager res = apdat_.resRunway_;
			int sebW = SebWidth(res, 0, 0);
			for (int dx = 0; dx < w; dx += sebW)
			{
				res.DrawSeb(g, dx, groundY, 0, 0);
			}
			for (int layer = 0; layer < LAYER_SPEEDS.Length; layer++)
			{
				sebW = SebWidth(res, 4, layer);
				int offset = scroll_ * LAYER_SPEEDS[layer] / 100 % sebW;
				for (int dx = -offset - sebW; dx < w; dx += sebW)
				{
					res.DrawSeb(g, dx, groundY - LAYER_RISES[layer], 4, layer);
				}
			}
			sebW = SebWidth(res, 3, 0);
			for (int dx = -(scroll_ % sebW) - sebW; dx < w; dx += sebW)
			{
				res.DrawSeb(g, dx, groundY, 3, 0);
			}
		}

		private static int SebWidth(ResourceManager res, int seb, int frame)
		{
			return AppData.ClampMin((int)res.seb[seb].GetBoundingRect(frame)[2], 1);
		}
	}
}
