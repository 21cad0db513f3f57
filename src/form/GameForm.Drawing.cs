/*
 * Turns key input into cursor and camera movement, builds layered draw lists, and paints the game
 * form's field scenes with their overlays and touch areas. Key measures the time since the
 * previous call, lets MoveCursor step the cursor or run the touch-scroll inertia, and on a confirm
 * pulse either talks to the object under the cursor or opens a sub form. MakeZObjects and the
 * InsertGameObject overloads feed objects into numbered draw lists, and the GetZListBits helpers
 * give the lists as a mask: bit 0 for the front clip and bit i+1 for back clip i. Draw wraps _draw
 * with fades, an opening stripe effect and errLine_ progress markers, and ChangeState resets
 * per-state counters before refreshing labels, cursor and offscreen.
 */
namespace form
{

	using AppData = main.AppData;
	using KairoPlugin = kairo.unity.native.KairoPlugin;
	using Log = kairo.unity.util.Log;
	using JRunnable = java.lang.JRunnable;
	using JSystem = java.lang.JSystem;
	using JMath = java.lang.JMath;
	using Vector = java.util.Vector;
	using ArenaLog = game.ArenaLog;
	using RoomObject = game.room.RoomObject;
	using ItemData = data.ItemData;
	using Character = data.Character;
	using Matrix = kairo.unity.ui.Matrix;
	using Graphics = kairo.unity.ui.Graphics;
	using ResourceManager = kairo.unity.ui.ResourceManager;
	using BitUtil = kairo.unity.util.BitUtil;
	using Util = main.Util;
	using Graph = kairo.unity.graph.Graph;
	using GameView = surface.GameView;
	using TouchOption = kairo.unity.surface.TouchOption;

	using global::kairo.unity.m3d4.util3d;

	public partial class GameForm : MyFormBase, JRunnable
	{
		public bool Key()
		{
			int sceneType = GetSceneType();
			long time = JSystem.CurrentTimeMillis();
			// The gap is kept between 0 and 1000 ms, and MoveCursor turns it into a speed factor.
			// A 100 ms gap gives clamp(100 / 50, 1, 2) = 2, which doubles every step.
			this.diffKeyTime_ = AppData.Clamp(time - this.lastKeyTime_, 0L, 1000L);
			this.lastKeyTime_ = time;
			// The cursor is moved before the confirm pulse is read, so this frame's movement is
			// applied first.
			this.MoveCursor();
			// A pulse counts only while keyInvalidWait_ is zero or below.
			bool checkKeyPulse = this.canvas_.CheckKeyPulse(1048576) && this.keyInvalidWait_ <= 0;
			if (checkKeyPulse)
			{
				RoomObject touchObject = this.GetTouchObject(false);
				
				// An object under the cursor takes priority over both scene-specific actions
				// below. Its flag 4 is cleared before it talks.
				if (touchObject != null)
				{
					touchObject.FlagOff(4);
					checkKeyPulse = false;
					touchObject.Talk();
				}
				else if (sceneType == 0 && this.cursor_[sceneType][1] < -10 && this.apdat_.airplanes_.Size() > 0)
				{
					// In scene 0 this needs the cursor above y = -10 and at least one entry in
					// airplanes_.
					this.apdat_.Push(new SubForm(26));
				}
				else if (sceneType == SCENE_HANGAR)
				{
					// A place with nothing on it: the floors that can be built.
					this.apdat_.Push(new SubForm(SubForm.TYPE_FLOOR_EDIT));
				}
			}
			
			// Labels are refreshed on every call, so SetStateSoftLabel can blank them while a fade
			// or an open wait is running.
			this.SetStateSoftLabel();
			return true;
		}

		public bool MoveCursor()
		{
			int sceneType = this.GetSceneType();
			// Step sizes below scale by this factor, and the hold-count thresholds shrink by it.
			// In scenes other than 0 with a factor of 2, the thresholds are 1 and 10, so the step
			// is 18 px, then 24, then 30.
			this.cursorAccel_ = AppData.Clamp((float)this.diffKeyTime_ / 50f, 1f, 2f);
			int x = 0;
			int y = 0;
			int num;
			int num2;
			if (sceneType == 0)
			{
				// In scene 0 with a factor of 1, hold counts 0 to 5 step 4 px, and after that 6
				// px.
				if (this.cursorPressCnt_ <= (int)(5f / this.cursorAccel_))
				{
					num = (int)(4f * this.cursorAccel_);
					num2 = (int)(4f * this.cursorAccel_);
				}
				else
				{
					num = (int)(6f * this.cursorAccel_);
					num2 = (int)(6f * this.cursorAccel_);
				}
			}
			else if (this.cursorPressCnt_ <= (int)(3f / this.cursorAccel_))
			{
				num = (int)(9f * this.cursorAccel_);
				num2 = (int)(9f * this.cursorAccel_);
			}
			else if (this.cursorPressCnt_ <= (int)(20f / this.cursorAccel_))
			{
				num = (int)(12f * this.cursorAccel_);
				num2 = (int)(12f * this.cursorAccel_);
			}
			else
			{
				num = (int)(15f * this.cursorAccel_);
				num2 = (int)(15f * this.cursorAccel_);
			}
			bool isUp = this.canvas_.CheckKeyState(131072);
			bool isDw = this.canvas_.CheckKeyState(524288);
			bool isRt = this.canvas_.CheckKeyState(65536);
			bool isLt = this.canvas_.CheckKeyState(262144);
			bool key = false;

			// Diagonals use the full step on x and half of it on y. With num2 = 12, left plus up
			// gives x = 12 and y = -6. Left yields a positive x and right a negative one.
			if (isLt && isUp)
			{
				x = num2 / 1;
				y = -num2 / 2;
			}
			else if (isLt && isDw)
			{
				x = num2 / 1;
				y = num2 / 2;
			}
			else if (isRt && isUp)
			{
				x = -num2 / 1;
				y = -num2 / 2;
			}
			else if (isRt && isDw)
			{
				x = -num2 / 1;
				y = num2 / 2;
			}
			else if (isUp)
			{
				y = -num;
			}
			else if (isDw)
			{
				y = num;
			}
			else if (isLt)
			{
				x = num;
			}
			else if (isRt)
			{
				x = -num;
			}
			// The old cursor position is kept so the result can report whether it changed.
			int x2 = this.cursor_[sceneType][0];
			int y2 = this.cursor_[sceneType][1];
			// With no direction held, the hold count restarts and any touch-scroll inertia in
			// touchCameraSpeed_ is played out instead.
			if (x == 0 && y == 0)
			{
				this.cursorPressCnt_ = 0;
				if (this.touchCameraSpeed_.GetX() != 0f || this.touchCameraSpeed_.GetZ() != 0f)
				{
					// Until touchCameraDelay_ reaches zero, it only counts down. After that, the
					// speed is added into touchCameraDecimal_ and divided by 1.75 each frame, and
					// each axis snaps to 0 below 0.5.
					if (this.touchCameraDelay_ <= 0)
					{
						float num3 = 1.75f;
						this.touchCameraDecimal_.Add(this.touchCameraSpeed_);
						this.touchCameraSpeed_.Set(this.touchCameraSpeed_.GetX() / num3, this.touchCameraSpeed_.GetY() / num3, this.touchCameraSpeed_.GetZ() / num3);
						if (JMath.Abs(this.touchCameraSpeed_.GetX()) < 0.5f)
						{
							this.touchCameraSpeed_.SetX(0f);
						}
						if (JMath.Abs(this.touchCameraSpeed_.GetZ()) < 0.5f)
						{
							this.touchCameraSpeed_.SetZ(0f);
						}
						// Only the whole-pixel part moves the camera. The fraction stays in
						// touchCameraDecimal_ for later frames. A speed of 7 on x moves the camera
						// 7, 4, 2, 1, 1 px and then stops.
						x = (int)this.touchCameraDecimal_.GetX();
						y = (int)this.touchCameraDecimal_.GetZ();
						this.touchCameraDecimal_.Add((float)(-(float)x), 0f, (float)(-(float)y));
						this.SetCameraPosition(this.cam_[sceneType][0] + x, this.cam_[sceneType][1] + y);
					}
					else
					{
						this.touchCameraDelay_--;
					}
					// The cursor hide wait restarts only once the inertia has fully stopped. While
					// scrolling continues it is held at 0.
					if (this.touchCameraSpeed_.GetX() == 0f && this.touchCameraSpeed_.GetZ() == 0f)
					{
						this.cursorHideWait_ = CURSOR_HIDE_WAIT;
					}
					else
					{
						this.cursorHideWait_ = 0;
					}
					// Returning here skips the cursor-change check at the end of the method.
					return true;
				}
			}
			else
			{
				this.cursorPressCnt_++;
				if (key)
				{
					int[] sceneView = this.GetSceneView();
					int num4 = sceneView[0] + sceneView[2];
					int num5 = sceneView[1] + sceneView[3];
					// The cursor stays within the scene view minus 6 px, and the camera stays
					// within the view minus the game size.
					this.cursor_[sceneType][0] = AppData.Clamp(this.cursor_[sceneType][0] + x, sceneView[0], num4 - 6);
					this.cursor_[sceneType][1] = AppData.Clamp(this.cursor_[sceneType][1] + y, sceneView[1], num5 - 6);
					this.cam_[sceneType][0] = AppData.Clamp(this.cam_[sceneType][0] + x, sceneView[0], num4 - this.GetGameWidth());
					this.cam_[sceneType][1] = AppData.ClampMin(this.cam_[sceneType][1] + y, sceneView[1]);
					this.cam_[sceneType][1] = AppData.ClampMax(this.cam_[sceneType][1], num5 - this.GetGameHeight());
				}
				else
				{
					// After touch use, the cursor is first moved back to the centre of the camera
					// view, once, and only then stepped.
					if (this.touchCursorRevision_)
					{
						this.cursor_[sceneType][0] = this.cam_[sceneType][0] + this.GetGameWidth() / 2;
						this.cursor_[sceneType][1] = this.cam_[sceneType][1] + this.GetGameHeight() / 2;
						this.touchCursorRevision_ = false;
					}
					this.SetCursor(this.cursor_[sceneType][0] + x, this.cursor_[sceneType][1] + y);
				}
				// Key movement cancels any touch inertia that is left.
				this.touchCameraSpeed_.Set(0f, 0f, 0f);
			}
			// True only when the cursor coordinates changed. A change restarts cursorHideWait_,
			// and otherwise it counts down to 0.
			bool result = x2 != this.cursor_[sceneType][0] || y2 != this.cursor_[sceneType][1];
			if (result)
			{
				this.cursorHideWait_ = CURSOR_HIDE_WAIT;
			}
			else
			{
				this.cursorHideWait_ = AppData.ClampMin(this.cursorHideWait_ - 1, 0);
			}
			return result;
		}

		public void MakeZObjects(int[] frontClips, int[][] backClips)
		{
			int sceneType = GetSceneType();
			int[] view = GetSceneView();
			bool nightTime = apdat_.CheckNightTime() && apdat_.IsTimeEffectEnable();
			bool flag2 = (int)apdat_.save_.ints[8] == AppData.QUALITY_HIGH;
			// Screen position of the world origin, used by the hangar and the 3D effects. Room
			// objects get the raw view origin and camera instead.
			int viewPositionX = VIEW_X - cam_[sceneType][0];
			int viewPositionY = VIEW_Y - cam_[sceneType][1];
			// errLine_ records progress, so Draw can log where a failure happened.
			this.errLine_ = 100;
			if (sceneType == 0)
			{
				// Scene 0 draws a distant backdrop first, and scene 1 draws the hangar into the
				// clip lists.
				this.RenderDistantView();
			}
			if (sceneType == 1)
			{
				this.apdat_.hangar_.Render(viewPositionX, viewPositionY, frontClips, backClips);
			}
			Vector objects = this.GetRoomObjects();
			int i = 0;
			while (i < objects.Size())
			{
				RoomObject room = (RoomObject)objects.ElementAt(i);
				room.Render(VIEW_X, VIEW_Y, this.cam_[sceneType][0], this.cam_[sceneType][1], frontClips, backClips);
				i++;
			}
			// i4_ is filled with the play-area rectangle: x, y, width and height.
			this.i4_[0] = VIEW_X;
			this.i4_[1] = VIEW_Y;
			this.i4_[2] = this.GetGameWidth();
			this.i4_[3] = this.GetGameHeight();
			this.apdat_.DrawEffect3D(GetViewport(), viewPositionX, viewPositionY);
		}

        /// <summary>
        /// Rectangles are {x, y, w, h}, and edges that only touch count as overlap. A clip
        /// {0,0,10,10} and a rect {10,5,4,4} give 1.
        /// </summary>
        public int GetZListBits(int[] frontClips, int[][] backClips, int[] rect)
        {
            int result = 0;
            if (frontClips[0] <= rect[0] + rect[2] && frontClips[1] <= rect[1] + rect[3] && frontClips[0] + frontClips[2] >= rect[0] && frontClips[1] + frontClips[3] >= rect[1])
            {
                result = 1;
            }
            return result;
        }

		public int GetZListBitsFront(int[] frontClips, int[] rect)
		{
			return this.GetZListBitsFront(frontClips, rect[0], rect[1],rect[2], rect[3]);
		}

        public int GetZListBitsFront(int[] frontClips, int x, int y, int width, int height)
        {
            int result = 0;
            if (frontClips[0] <= x + width && frontClips[1] <= y + height && frontClips[0] + frontClips[2] >= x && frontClips[1] + frontClips[3] >= y)
            {
                result = 1;
            }
            return result;
        }

		public int GetZListBitsBack(int[][] backClips, int[] rect)
		{
			return this.GetZListBitsBack(backClips, rect[0], rect[1], rect[2], rect[3]);
	    }

		/// <summary>
		/// A null clip list gives 0. Each back clip i that overlaps sets bit i+1. With two clips
		/// and a rect that hits only the second, the result is 4.
		/// </summary>
		public int GetZListBitsBack(int[][] backClips, int x, int y, int width, int height)
		{
			int num = 0;
			if (backClips != null)
			{
				for (int i = 0; i < backClips.Length; i++)
				{
					if (backClips[i][0] <= x + width && backClips[i][1] <= y + height && backClips[i][0] + backClips[i][2] >= x && backClips[i][1] + backClips[i][3] >= y)
					{
						num |= 1 << (1 + i & 31);
					}
				}
			}
			return num;
		}

		public int[] InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int layer)
		{
			return this.InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, 0, layer, 255);
		}

		public int[] InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer)
		{
			return this.InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, flag, layer, 255);
		}

		/// <summary>
		/// The returned array is a shared static buffer, reset to -1 on every call, so the next
		/// call overwrites what an earlier caller holds.
		/// </summary>
		public int[] InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int alpha)
		{
			Util.ArrayInit(GameForm.insertGameObjectLayer_result, -1);
			if (zlistBits == 0)
			{
				return GameForm.insertGameObjectLayer_result;
			}
			// Only bits 0 to 4 are read, and index i receives the handle from list i. A mask of 5
			// fills indices 0 and 2 and leaves the rest at -1.
			for (int i = 0; i < 5; i++)
			{
				if (BitUtil.Check(zlistBits, 1 << i))
				{
					GameForm.insertGameObjectLayer_result[i] = this.apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, layer, 100, 100, 0f, 0, 0, alpha, 0);
				}
			}
			return GameForm.insertGameObjectLayer_result;
		}

		public int[] InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y)
		{
			return this.InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, 0, 255);
		}

		public int[] InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag)
		{
			return this.InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, flag, 255);
		}

		public int[] InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int alpha)
		{
			Util.ArrayInit(GameForm.insertGameObject_result, -1);
			if (zlistBits == 0)
			{
				return GameForm.insertGameObject_result;
			}
			for (int i = 0; i < 5; i++)
			{
				if (BitUtil.Check(zlistBits, 1 << i))
				{
					// This variant passes -1 as the final argument instead of a layer.
					GameForm.insertGameObject_result[i] = this.apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, -1);
				}
			}
			return GameForm.insertGameObject_result;
		}

		/// <summary>
		/// The bounding rect comes from the resource's seb entry at the given frame. If it misses
		/// the front clip, the result is null and nothing is inserted.
		/// </summary>
		public int[] InsertGameObjectFront(int[] frontClips, int type, int id, int depth, int seb, int frame, int x, int y)
		{
			ResourceManager resource = this.apdat_.GetResource(type);
			int[] bRectSeb = this.apdat_.GetBRectSeb(resource.seb[seb], x, y, frame);
			int zListBitsFront = this.GetZListBitsFront(frontClips, bRectSeb);
			if (zListBitsFront != 0)
			{
				return this.InsertGameObject(zListBitsFront, type, id, depth, seb, frame, x, y);
			}
			return null;
		}

		/// <summary>
		/// Same as the front variant, but tested against every back clip, so one call can fill
		/// several lists.
		/// </summary>
		public int[] InsertGameObjectBack(int[][] backClips, int type, int id, int depth, int seb, int frame, int x, int y)
		{
			ResourceManager resource = this.apdat_.GetResource(type);
			int[] bRectSeb = this.apdat_.GetBRectSeb(resource.seb[seb], x, y, frame);
			int zListBitsBack = this.GetZListBitsBack(backClips, bRectSeb);
			if (zListBitsBack != 0)
			{
				return this.InsertGameObject(zListBitsBack, type, id, depth, seb, frame, x, y);
			}
			return null;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			// errFunc_ marks that drawing is in progress, and it is reset to -1 only at the normal
			// end of the method.
			this.errFunc_ = 2;
			this.errLine_ = 0;
			long num = JSystem.CurrentTimeMillis();
			this.UpdateGameViewSize();
			// Here only the cached field image is drawn, under a black overlay whose alpha comes
			// from Graph.Easing over initFrame_. The early return skips the connecting indicator
			// and the drawGUITime_ update.
			if (this.thState_ != 0 && this.thMode_ == 1)
			{
				try
				{
					if (this.imgFieldForm_ != null)
					{
						g.DrawImage(this.imgFieldForm_, 0f, 0f);
					}
				}
				catch (System.Exception)
				{
				}
				int num2 = Graph.Easing(0, 255, 10, this.initFrame_, 0);
				g.SetRenderMode(1, num2, 255 - num2);
				g.SetColor(0, 0, 0);
				g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
				g.SetRenderMode();
				return;
			}
			else
			{
				try
				{
					// A drawing failure is logged with errLine_ when Config.PRINT is set, and then
					// rethrown.
					this._draw(g);
				}
				catch (System.Exception)
				{
					if (kairo.common.cfg.Config.PRINT)
					{
						Log.Info("errLine=" + this.errLine_, null);
					}
					throw;
				}
				if (this.fadeType_ != -1)
				{
					int num3 = 0;
					// fadeType_ 1 eases the black overlay from 0 up to 255 over fadeFrame_. Any
					// other fade type eases it from 255 down. A value of 0 draws nothing.
					if (this.fadeType_ == 1)
					{
						num3 = Graph.Easing(0, 255, 6, this.fadeFrame_, 0);
					}
					else
					{
						num3 = Graph.Easing(255, 0, 6, this.fadeFrame_, 0);
					}
					if (num3 != 0)
					{
						g.SetRenderMode(1, num3, 255 - num3);
						g.SetColor(0, 0, 0);
						g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
						g.SetRenderMode(0, 255, 0);
					}
				}
				// State 0 plays an opening effect of 10-px black bands. It is skipped on weak draw
				// devices.
				if (this.state_ == 0)
				{
					int num4 = 150;
					if (!KairoPlugin.IsWeakDrawDevice())
					{
						int num5 = 10;
						int i = 0;
						while (i < this.view_.GetGameHeight())
						{
							// A row's easing input is |120 - i| + 90 - (openFrame_ - 12) * 45. At
							// openFrame_ 12, row 120 gets 90 and row 0 gets 210, and each later
							// frame lowers every input by 45.
							num4 = Graph.Easing(0, 150, 90, JMath.Abs(120 - i) + 60 - (this.openFrame_ - 12) * 45 + 30, 0);
							if (num4 > 0)
							{
								g.SetRenderMode(1, num4, 255 - num4);
								g.SetColor(0, 0, 0);
								g.FillRect(0f, (float)i, (float)this.view_.GetGameWidth(), (float)num5);
								g.SetRenderMode();
							}
							i += num5;
						}
						// Vertical 10-px stripes are added only for the first 10 opening frames,
						// and their input drops by 30 per frame.
						if (this.openFrame_ < 10)
						{
							int num6 = 10;
							int j = 0;
							while (j < this.view_.GetGameWidth())
							{
								num4 = Graph.Easing(0, 255, 90, JMath.Abs(120 - j) + 60 - this.openFrame_ * 30 + 30, 0);
								if (num4 > 0)
								{
									g.SetRenderMode(1, num4, 255 - num4);
									g.SetColor(0, 0, 0);
									g.FillRect((float)j, 0f, (float)num6, (float)this.view_.GetGameHeight());
									g.SetRenderMode();
								}
								j += num6;
							}
						}
					}
				}
			}
			if (this.thState_ != 0)
			{
				this.apdat_.DrawConnecting(g, this.view_.GetGameWidth() / 2, this.view_.GetGameHeight() / 2);
			}
			// The time spent drawing this frame is kept in drawGUITime_.
			this.drawGUITime_ = JSystem.CurrentTimeMillis() - num;
			this.errFunc_ = -1;
		}

		public void _draw(Graphics g)
		{
			int sceneType = this.GetSceneType();
			bool qualityHigh = (int)this.apdat_.save_.ints[8] == 1;
			bool active = this.Active();
			int viewPositionX = VIEW_X - this.cam_[sceneType][0];
			int viewPositionY = VIEW_Y - this.cam_[sceneType][1];
			this.errLine_ = 3;
			this.errLine_ = 5;
			int num = this.GetGameHeight();
			this.errLine_ = 6;
			// A prepared offscreen image is copied when one exists. Otherwise the scene is
			// rendered straight into g.
			if (this.offscreen_ != null)
			{
				g.DrawImage(this.offscreen_.Image, 0f, 0f, 0, 0, this.view_.GetGameWidth(), this.view_.GetGameHeight());
			}
			else
			{
				this.DynamicRender(g, null);
			}
			this.apdat_.DrawAuraGauge(g, 0, VIEW_Y, true);
			if (!MyFormBase.Jp())
			{
				// Stamina is drawn only when Jp() is false.
				this.apdat_.DrawStamina(g, 64, 3, 0);
			}
			// The money value turns red when it is negative.
			if (this.apdat_.save_.lngs[1] >= 0L)
			{
				g.SetColor(Graphics.GetColorOfRGB(252, 254, 254));
			}
			else
			{
				g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
			}
			g.DrawString(YEN(this.apdat_.save_.lngs[1]), 231f, 6f, 4);
			// Medal points are hidden while any form with id 6 is a sweep-item or repair-finish
			// SubForm.
			bool flag = true;
			for (int i = 0; i < this.formMan_.GetFormsNum(); i++)
			{
				kairo.unity.form.FormBase form2 = this.formMan_.GetForm(i);
				if (form2.GetId() == 6)
				{
					SubForm subForm = (SubForm)form2;
					if (subForm.type_ == SubForm.TYPE_SWEEP_ITEM || subForm.type_ == SubForm.TYPE_REPAIR_FINISH)
					{
						flag = false;
					}
				}
			}
			if (flag)
			{
				this.DrawMedalPoint(g);
			}
			// The arena panel needs this save flag, and it is not shown in state 0.
			if (this.apdat_.Check(281474976710656L) && this.state_ != 0)
			{
				int num2 = VIEW_Y + 11;
				ArenaLog arenaChallenger = this.apdat_.GetArenaChallenger();
				int num3;
				if (arenaChallenger != null)
				{
					num3 = 1;
				}
				else
				{
					num3 = 0;
				}
				int num4 = num3;
				bool flag2 = this.view_.CheckTouch(43);
				if (flag2)
				{
					g.PushBlendMode(1, 255, 255, 255, 128);
				}
				this.apdat_.resGame_.DrawSeb(g, 0f, (float)num2, 111, num4);
				this.apdat_.resCom_.DrawSeb(g, 1f, (float)num2, 223);
				this.apdat_.DrawNumImage(g, 224, (long)this.apdat_.GetArenaScore(), 20f, (float)(num2 + 2), 0, 0);
				// A new challenger id resets vsTime_ to -10. Because vsTime_ rises by one per
				// draw, the speech bubble appears 10 draws later and shows while vsTime_ is 0 to
				// 59.
				int num5 = (arenaChallenger == null) ? -1 : arenaChallenger.vsFriendid_;
				if (this.vsFriendId_ != num5)
				{
					this.vsFriendId_ = num5;
					this.vsTime_ = -10;
				}
				this.vsTime_++;
				if (arenaChallenger != null)
				{
					int num6 = 85;
					int num7 = num2 + 14;
					// The challenger figure is clipped to the 12-px strip of the panel.
					g.PushClip(0f, (float)(num2 + 1), 240f, 12f);
					this.apdat_.DrawHuman(g, num6, num7, 1, 2, arenaChallenger.members_[0], 0, 0, -1);
					g.PopClip();
					if (0 <= this.vsTime_ && this.vsTime_ < 60)
					{
						this.apdat_.DrawFukidashi(g, (float)num6, (float)(num7 - 11), AppData.FUKIDASHI_SYOUBU, this.vsTime_);
					}
				}
				if (flag2)
				{
					g.PopBlendMode();
				}
				if (this.apdat_.touchGuide_[30][0] == 1 && this.apdat_.IsTopForm(this))
				{
					this.apdat_.resCom_.DrawSeb(g, (float)(95 - this.loopCounter_ / 10 % 2), (float)(num2 + 5), 205, 0);
				}
				// The break leaves only the inner loop, but the flag stays set once any arena log
				// entry is new.
				bool flag3 = false;
				for (int j = 0; j < this.apdat_.arenaLog_.Length; j++)
				{
					for (int k = 0; k < this.apdat_.arenaLog_[j].Count; k++)
					{
						if (this.apdat_.arenaLog_[j][k].new_)
						{
							flag3 = true;
							break;
						}
					}
				}
				if (flag3)
				{
					this.apdat_.DrawNew(g, 37, num2 - 1, 0, 0.67f);
				}
				GameView.AddTouch(g, 43, 0, num2, (arenaChallenger == null) ? 50 : 100, 14, 1507328, TouchOption.Create(4).Margin(10, 10, 10, 10));
			}
			// Active items are drawn right to left, each 15 px left of the previous one. Time left
			// is array[2] minus the time since array[1], floored at 0. For example, 60000 minus
			// 20000 elapsed gives 40000.
			for (int l = this.apdat_.usingItems_.Count - 1; l >= 0; l--)
			{
				long[] array = (long[])this.apdat_.usingItems_[l];
				ItemData itemData = (ItemData)this.apdat_.itemData_[(int)array[0]];
				int num8 = VIEW_X + VIEW_W - 15 - l * 15;
				int num9 = VIEW_Y + 16;
				this.apdat_.DrawIcon(g, num8, num9, itemData, true);
				// The timer digits are drawn at half scale, between this push and the matching
				// pop.
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
				long time = AppData.ClampMin(array[2] - (AppData.GetTimeMillis() - array[1]), 0L);
				this.apdat_.DrawTimeDigital(g, num8 + 7, num9 + 10, time, 2, true);
				g.PopMatrix();
			}
			bool flag4 = false;
			// The icon at 218 appears if any active item has tool effect 9.
			for (int m = 0; m < this.apdat_.usingItems_.Count; m++)
			{
				long[] array2 = (long[])this.apdat_.usingItems_[m];
				ItemData itemData2 = (ItemData)this.apdat_.itemData_[(int)array2[0]];
				if (itemData2.toolUseEffect_[0] == 9)
				{
					flag4 = true;
					break;
				}
			}
			if (flag4)
			{
				this.apdat_.resCom_.DrawSeb(g, 87f, (float)(VIEW_Y - 5), 218);
			}
			if (this.state_ != 0)
			{
				// Once touch 20 has started, its drag area grows to a 2000 × 2000 square, so a
				// drag can continue outside the view.
				if (this.view_.CheckFirstTouch(20))
				{
					GameView.AddTouch(g, 20, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
				}
				else
				{
					GameView.AddTouch(g, 20, VIEW_X, VIEW_Y, this.GetGameWidth(), this.view_.GetGameHeight() - VIEW_Y - 24, 0, TouchOption.Drag(1, 1));
				}
				GameView.AddTouch(g, 6, VIEW_X, -200, this.GetGameWidth(), 200 + VIEW_Y + 10, 22, TouchOption.Create(32));
				if (this.state_ == 2)
				{
					// In state 2, object (5, 0) is drawn in a clipped 33 × 19 window with a border
					// and a touch area, centred on its position. The z-sort list is cleared before
					// Render and drawn right after, so only this object appears in it.
					RoomObject firstObject = this.GetRoomObject(5, 0);
					if (firstObject != null && this.apdat_.Check(16L))
					{
						int num10 = VIEW_X + 1;
						int num11 = VIEW_Y + 12;
						int num12 = 33;
						int num13 = 19;
						int num14 = (int)firstObject.x_ - 1;
						int num15 = (int)(firstObject.y_ - firstObject.h_);
						int x = num10 + num12 / 2;
						int y = num11 + 2 - 7;
						g.SetClip(num10, num11, num12, num13);
						this.apdat_.resPub_.DrawSeb(g, (float)(x + 120 - num14), (float)(y + 176 - num15), 9);
						this.apdat_.ClearZSortObjects();
						firstObject.Render(x, y, num14, num15, (int[])null, (int[][])null);
						this.apdat_.DrawZSortObjects(g, 0, false);
						g.ClearClip();
						g.SetColor(148, 182, 197);
						g.DrawRect2((float)(num10 - 1), (float)(num11 - 1), (float)(num12 + 2), (float)(num13 + 2));
						GameView.AddTouch(g, 2, num10, num11, num12, num13, 0, TouchOption.Create().Keys(67108864));
					}
				}
				// The bottom 24 px become three touch zones, at x 0-86, 86-180 and 180-240. They
				// are left out when the touched object has type 1 or is a type-0 character in
				// state 2.
				int num16 = this.view_.GetGameHeight() - 24;
				bool flag5 = true;
				RoomObject touchObject = this.GetTouchObject(false);
				if (touchObject != null)
				{
					if (touchObject.type_ == 1)
					{
						flag5 = false;
					}
					else if (touchObject.type_ == 0)
					{
						Character chara = touchObject.data_.GetChara();
						if (chara.state_ == 2)
						{
							flag5 = false;
						}
					}
				}
				if (flag5)
				{
					int num17 = num16;
					int num18 = this.view_.GetGameHeight() - num17;
					if (this.state_ == 1 || this.state_ == 2)
					{
						GameView.AddTouch(g, 3, 0, num17, 86, num18, 131072, TouchOption.Create(2048).Margin(0, 0, 0, 0).Keys(33554432));
					}
					if (this.state_ == 1 || this.state_ == 2)
					{
						GameView.AddTouch(g, 3, 86, num17, 94, num18, 131073, TouchOption.Create(2048).Margin(0, 0, 0, 0).Keys(33554432));
					}
					if (this.state_ == 1 || this.state_ == 2)
					{
						GameView.AddTouch(g, 3, 180, num17, 60, num18, 131074, TouchOption.Create(2048).Margin(0, 0, 0, 0).Keys(33554432));
					}
				}
				// Popup messages are clipped to the play area above the bar, and drawn only while
				// this form is on top and active.
				if (this.apdat_.IsTopForm(this) && active)
				{
					int num19 = this.view_.GetGameHeight() - 24;
					g.SetClip(VIEW_X, VIEW_Y, this.GetGameWidth(), num19 - VIEW_Y);
					this.apdat_.DrawPopupMessage(g, num19);
					g.ClearClip();
				}
			}
		}

		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		public override bool Finish()
		{
			// Finishing clears popups and effects, and disposes the offscreen image and drops it.
			base.Finish();
			this.apdat_.ClearPopupMessages();
			this.apdat_.effect_.RemoveAllElements();
			if (this.offscreen_ != null)
			{
				this.offscreen_.Dispose();
			}
			this.offscreen_ = null;
			return true;
		}

		public void ChangeState(int state)
		{
			// Labels are set from the new state before anything else changes.
			this.SetStateSoftLabel(state);
			// The old state and scene are read before state_ is assigned, so a scene change can be
			// detected by reading the scene again afterwards.
			int num = this.state_;
			int sceneType = this.GetSceneType();
			this.frame_ = 0;
			this.dialog_ = null;
			this.state_ = state;
			if (state == 0)
			{
				// Entering state 0 restarts the opening effect counters.
				this.openFrame_ = (this.openTask_ = 0);
			}
			if (num == 0 && state == 1)
			{
				// The hangar updates only when going from state 0 to state 1.
				this.apdat_.hangar_.Update();
			}
			int sceneType2 = this.GetSceneType();
			if (sceneType == 0 && sceneType2 == 1)
			{
				// Moving from scene 0 to scene 1 increments this saved counter.
				this.apdat_.save_.ints[102]++;
			}
			else if (sceneType == 1 && sceneType2 == 0)
			{
			}
			// The cursor goes back to the position stored for the new scene, and the offscreen
			// image is reset.
			this.SetCursor(this.cursor_[sceneType2][0], this.cursor_[sceneType2][1], true);
			this.ResetOffscreen();
		}

		public void SetStateSoftLabel()
		{
			this.SetStateSoftLabel(this.state_);
		}

		public void SetStateSoftLabel(int state)
		{
			// A null row for the state leaves the labels unchanged. Rows may give 2 to 4 values,
			// and missing ones become -1.
			int[] array = GameForm.softLabels_[state];
			if (array != null)
			{
				int num = array[0];
				int num2 = array[1];
				int num3 = (array.Length > 2) ? array[2] : -1;
				int num4 = (array.Length > 3) ? array[3] : -1;
				// While a fade or an open wait is active, every label is blanked to 0, 0, -1, -1.
				if (this.fadeType_ != -1)
				{
					num = 0;
					num2 = 0;
					num3 = (num4 = -1);
				}
				if (this.openWait_ > 0)
				{
					num = 0;
					num2 = 0;
					num3 = (num4 = -1);
				}
				this.SetSoftLabel(num, num2, num3, num4);
			}
		}
	}
}
