/*
 * Advances the game clock and its day and month counters on each call, and runs the timers,
 * one-shot events and resets tied to that clock. It also keeps a per-scene cursor and camera
 * inside the scene's view rectangle, and finds or adds room objects. Scene 0 uses
 * apdat_.pubObjects_ and every other scene uses apdat_.hangar_.roomObjects_. GetSceneView and
 * GetSceneCursor fill shared static arrays, so each call overwrites what the previous caller
 * received.
 */
namespace form
{
	using data;
	using game;
	using game.room;
	using kairo.unity.form;
	using kairo.unity.util;
	using main;
	using system;
	using system.friend;
	using java.lang;
    using java.util;
    using UnityEngine;
    using cfg;

	public partial class GameForm : MyFormBase, JRunnable
	{
		public void ProgressTime(int add, int frameCount)
		{
			int num = (int)apdat_.save_.ints[3];
			int time = apdat_.GetTime();
			// ints[0] and ints[1] are read before the clock advances, so the comparisons further
			// down can tell whether the advance changed them.
			int num2 = (int)apdat_.save_.ints[0];
			int num3 = (int)apdat_.save_.ints[1];
			int num4 = (int)apdat_.save_.ints[2];
			int hour = apdat_.GetHour();
			int minute = apdat_.GetMinute();
			MyFriend instance = MyFriend.GetInstance();
			instance.UpdatePlayTime();
			this.UpdateStamina();
			ItemData itemData = apdat_.itemData_[491];
			// While the invite term is still running, item 491 is found once Check(4L) holds,
			// ints[24] is at least 2 and the item is still in state 0. After the term, a state-1
			// item drops back to state 0 unless MyConfig.LTCHECK is set.
			if (AppData.GetTimeMillis() < apdat_.GetFriendInviteTerm())
			{
				if (apdat_.Check(4L) && (int)apdat_.save_.ints[24] >= 2 && itemData.state_ == 0)
				{
					itemData.Find(false);
				}
			}
			else if (itemData.state_ == 1 && !MyConfig.LTCHECK)
			{
				itemData.ChangeState(0);
			}
			if ((int)apdat_.save_.ints[158] == 1)
			{
				// The flag is cleared before event 600 runs, so the event fires only once per
				// setting of the flag.
				apdat_.save_.ints[158] = 0;
				apdat_.ExecEvent(600);
			}
			// Carry chain: ints[3] wraps at 86400 into ints[2], ints[2] wraps at 4 into ints[1],
			// and ints[1] wraps at 12 into ints[0]. For example, 86000 plus 1000 gives 87000, so
			// ints[2] goes up by one and ints[3] becomes 600. The while loop handles an add that
			// spans several wraps.
			apdat_.save_.ints[3] = (int)apdat_.save_.ints[3] + add;
			while ((int)apdat_.save_.ints[3] >= 86400)
			{
				apdat_.save_.ints[2]++;
				apdat_.save_.ints[3] = (int)apdat_.save_.ints[3] - 86400;
				if ((int)apdat_.save_.ints[2] >= 4)
				{
					apdat_.save_.ints[2] = 0;
					apdat_.save_.ints[1]++;
					if ((int)apdat_.save_.ints[1] >= 12)
					{
						apdat_.save_.ints[1] = 0;
						apdat_.save_.ints[0]++;
					}
				}
			}
			// For each slot i whose counter ints[16+i] is not positive, lngs[10+i] grows by 50 per
			// call. When it reaches 500, 5000 or 30000, the counter is set to 5, 10 or 15. For
			// example, slot 1 needs 100 calls. The next loop then decrements it in this same call.
			for (int i = 0; i < 3; i++)
			{
				if ((int)apdat_.save_.ints[16 + i] <= 0)
				{
					float num10 = 0f;
					if (i == 0)
					{
						num10 = 0.5f;
					}
					if (i == 1)
					{
						num10 = 5f;
					}
					if (i == 2)
					{
						num10 = 30f;
					}
					apdat_.save_.lngs[10 + i] = (long)apdat_.save_.lngs[10 + i] + 50L;
					if ((long)apdat_.save_.lngs[10 + i] >= num10 * 1000f)
					{
						apdat_.save_.ints[16 + i] = 5 + 5 * i;
					}
				}
			}
			// Counters count down once per call. At zero, checkScriptIndex_[2+i] is cleared and
			// lngs[10+i] is reset, so the accumulation above starts again on the next call.
			for (int i = 0; i < 3; i++)
			{
				if ((int)apdat_.save_.ints[16 + i] > 0)
				{
					if ((int)--apdat_.save_.ints[16 + i] <= 0)
					{
						apdat_.checkScriptIndex_[2 + i] = 0;
						apdat_.save_.lngs[10 + i] = 0;
					}
				}
			}
			// ints[19] and ints[20] count down the same way, clearing checkScriptIndex_[5] and
			// checkScriptIndex_[6] when they reach zero.
			if ((int)apdat_.save_.ints[19] > 0)
			{
				if ((int)--apdat_.save_.ints[19] <= 0)
				{
					apdat_.checkScriptIndex_[5] = 0;
				}
			}
			if ((int)apdat_.save_.ints[20] > 0)
			{
				if ((int)--apdat_.save_.ints[20] <= 0)
				{
					apdat_.checkScriptIndex_[6] = 0;
				}
			}
			// Counts consecutive calls in which lngs[1] is below 500 and Check(4L) holds. Any
			// other call resets the count.
			if ((long)apdat_.save_.lngs[1] < 500L && apdat_.Check(4L))
			{
				this.rackMoneyCount_++;
			}
			else
			{
				this.rackMoneyCount_ = 0;
			}
			// After 120 consecutive such calls, event 105 runs if it has not run before. It
			// receives 5000 both as YEN text and as a parameter, and the count restarts.
			if (!apdat_.CheckAlreadyEvent(105) && this.rackMoneyCount_ >= 120 && apdat_.Check(4L))
			{
				int num11 = 5000;
				apdat_.ExecEvent(105, YEN((long)num11), new int[] { num11 });
				this.rackMoneyCount_ = 0;
			}
			// GetSeason(num3) gives the season of the month before the advance. A season change
			// resets the offscreen drawing and seasonFrame_.
			if (apdat_.GetSeason(num3) != apdat_.GetSeason())
			{
				this.ResetOffscreen();
				this.seasonFrame_ = 0;
			}
			// A change in ints[1] clears every entry of recordReports_[0] and increments ints[13].
			// When ints[1] wraps from 11 to 0, ints[0] also changes, so the block below clears
			// recordReports_[1] as well.
			if (num3 != (int)apdat_.save_.ints[1])
			{
				for (int i = 0; i < apdat_.recordReports_[0].Length; i++)
				{
					for (int j = 0; j < apdat_.recordReports_[0][i].Length; j++)
					{
						apdat_.recordReports_[0][i][j] = 0L;
					}
				}
				apdat_.save_.ints[13]++;
			}
			if (num2 != (int)apdat_.save_.ints[0])
			{
				for (int i = 0; i < apdat_.recordReports_[1].Length; i++)
				{
					for (int j = 0; j < apdat_.recordReports_[1][i].Length; j++)
					{
						apdat_.recordReports_[1][i][j] = 0L;
					}
				}
			}
			if (apdat_.recruitRun_)
			{
				// Remaining time is the maximum minus the elapsed time. For example, a maximum of
				// 60000 with a start 10000 ms ago leaves 50000.
				long num12 = apdat_.recruitTimeMax_ - (AppData.GetTimeMillis() - apdat_.recruitBegin_);
				if (num12 <= 0L)
				{
					// Returning here skips event 274, the energy updates, the sweep and
					// UpdateUsingItems for this call.
					base.Push(new SubForm(SubForm.TYPE_RECRUIT_LIST));
					return;
				}
			}
			if (!apdat_.CheckAlreadyEvent(274) && (int)apdat_.save_.ints[71] > 0)
			{
				apdat_.ExecEvent(274);
			}
			for (int i = 0; i < apdat_.members_.Size(); i++)
			{
				Character character = (Character)apdat_.members_.ElementAt(i);
				character.UpdateEnergy();
			}
			// While ints[69] is 1 and no sweep time remains, sweepWait_ counts calls. On the tenth
			// call, overflow goods are removed from stock or parts.
			if ((int)apdat_.save_.ints[69] == 1 && apdat_.GetRemainingSweepTime() <= 0L)
			{
				this.sweepWait_++;
				if (this.sweepWait_ >= 10)
				{
					apdat_.UpdateStore();
					// Store updates stay off during the removals, and the finally block turns them
					// back on even if a removal throws.
					try
					{
						apdat_.SetUpdateStore(false);
						for (int i = 0; i < apdat_.overflowGoods_.Size(); i++)
						{
							DataPack dataPack = (DataPack)apdat_.overflowGoods_.ElementAt(i);
							// Type-10 packs subtract opt_[0] units of their item at its quality.
							// Every other type removes its parts from parts_.
							if (dataPack.type_ == 10)
							{
								Item item = dataPack.GetItem();
								apdat_.SubStockItem(item.GetItemId(), item.GetQuality(), (long)dataPack.opt_[0]);
							}
							else
							{
								apdat_.parts_.RemoveElement(dataPack.GetParts());
							}
						}
					}
					finally
					{
						apdat_.SetUpdateStore(true);
					}
					apdat_.AddPopupMessage(0, LT("倉庫外の持ち物が回収されました…"));
					this.sweepWait_ = 0;
				}
			}
			else
			{
				this.sweepWait_ = 0;
			}
			apdat_.UpdateUsingItems(true);
		}
		public void SetFade(int state)
		{
			// Fades out and then back in.
			this.SetFade(state, true, true);
		}
		/// <summary>
		/// With fadeOut, fade type 1 is used and fade type 2 is queued when fadeIn is also set.
		/// With only fadeIn, the state changes at once (unless it is -1) and fade type 2 runs. With
		/// neither, type 1 runs with nothing queued.
		/// </summary>
		public void SetFade(int state, bool fadeOut, bool fadeIn)
		{
			this.fadeType_ = 1;
			this.fadeFrame_ = 0;
			this.fadeState_ = state;
			this.fadeNext_ = -1;
			if (fadeOut)
			{
				this.fadeType_ = 1;
				if (fadeIn)
				{
					this.fadeNext_ = 2;
				}
			}
			else if (fadeIn)
			{
				if (state != -1)
				{
					this.ChangeState(state);
				}
				this.fadeType_ = 2;
			}
			base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0]);
		}
		public void SetCursor(int x, int y)
		{
			this.SetCursor(x, y, false);
		}
		/// <summary>
		/// Clamps the cursor inside the scene view, keeping 6 units clear at the right and 12 at
		/// the bottom. With init, the camera centers on the cursor. Otherwise the camera moves by
		/// the cursor's own delta on each axis, except on an axis where the clamped centered target
		/// already equals the camera. Both results are clamped so a full screen stays inside the
		/// view.
		/// </summary>
		public void SetCursor(int x, int y, bool init)
		{
			int sceneType = this.GetSceneType();
			int[] sceneView = this.GetSceneView();
			// Right and bottom edges: the view origin plus its size.
			int num = sceneView[0] + sceneView[2];
			int num2 = sceneView[1] + sceneView[3];
			int num3 = this.cursor_[sceneType][0];
			int num4 = this.cursor_[sceneType][1];
			this.cursor_[sceneType][0] = AppData.Clamp(x, sceneView[0], num - 6);
			this.cursor_[sceneType][1] = AppData.Clamp(y, sceneView[1], num2 - 12);
			int num5 = this.cursor_[sceneType][0] - num3;
			int num6 = this.cursor_[sceneType][1] - num4;
			int num7 = AppData.Clamp(this.cursor_[sceneType][0] - this.GetGameWidth() / 2, sceneView[0], num - this.GetGameWidth());
			int num8 = AppData.Clamp(this.cursor_[sceneType][1] - this.GetGameHeight() / 2, sceneView[1], num2 - this.GetGameHeight());
			if (init)
			{
				this.cam_[sceneType][0] = num7;
				this.cam_[sceneType][1] = num8;
			}
			else
			{
				if (num7 == this.cam_[sceneType][0])
				{
					num5 = 0;
				}
				if (num8 == this.cam_[sceneType][1])
				{
					num6 = 0;
				}
				this.cam_[sceneType][0] = AppData.Clamp(this.cam_[sceneType][0] + num5, sceneView[0], num - this.GetGameWidth());
				this.cam_[sceneType][1] = AppData.Clamp(this.cam_[sceneType][1] + num6, sceneView[1], num2 - this.GetGameHeight());
			}
		}
		public int[] GetSceneView()
		{
			return this.GetSceneView(this.GetSceneType());
		}
		/// <summary>
		/// Returns the shared static array, which is overwritten on each call. Scene 0 starts at y
		/// = -110 with height 324 - VIEW_Y. If the game height exceeds that height by 20, the top
		/// moves to -130 and the height grows by 20, so the view is never shorter than the screen.
		/// </summary>
		public int[] GetSceneView(int scene)
		{
			int[] array = GameForm.getSceneView_result;
			if (scene == 0)
			{
				array[0] = 0;
				array[1] = -110;
				array[2] = view_.GetGameWidth();
				array[3] = 214 - GameForm.VIEW_Y - array[1];
				int num = array[3];
				int num2 = this.GetGameHeight() - num;
				if (num2 > 0)
				{
					array[1] -= num2;
					array[3] += num2;
				}
			}
			else if (scene == 1)
			{
				int[] viewSize = apdat_.hangar_.GetViewSize();
				array[0] = 0;
				array[1] = 0;
				array[2] = viewSize[0];
				array[3] = viewSize[1] - array[1];
			}
			return array;
		}
		/// <summary>
		/// States 0 and 1 map to scene 0, and every other state maps to scene 1.
		/// </summary>
		public int GetSceneType()
		{
			if (this.state_ == 1 || this.state_ == 0)
			{
				return 0;
			}
			return 1;
		}
		public RoomObject AddRoomObject(int type, DataPack data, int x, int y, int flag, int[] var)
		{
			return this.AddRoomObject(type, data, x, y, 0, 0, 0, flag, var);
		}
		public RoomObject AddRoomObject(int type, DataPack data, int x, int y, int h, int flag, int[] var)
		{
			return this.AddRoomObject(type, data, x, y, h, 0, 0, flag, var);
		}
		public RoomObject AddRoomObject(int type, DataPack data, int x, int y, int seb, int frame, int flag, int[] var)
		{
			return this.AddRoomObject(type, data, x, y, 0, seb, frame, flag, var);
		}
		public RoomObject AddRoomViewObject(int viewObjId, int x, int y, int h, int dir, int scroll)
		{
			// Type 17 wraps the view object id in a DataPack. The direction and scroll are set
			// after Init.
			RoomObject roomObject = this.AddRoomObject(17, new DataPack(viewObjId), x, y, h, 0, 0, 0, null);
			roomObject.dir_ = dir;
			roomObject.scroll_ = scroll;
			return roomObject;
		}
		/// <summary>
		/// The new object is always added to pubObjects_, whatever the current scene. Packs of data
		/// type 3 start with a random count_.
		/// </summary>
		public RoomObject AddRoomObject(int type, DataPack data, int x, int y, int h, int seb, int frame, int flag, int[] var)
		{
			RoomObject roomObject = new RoomObject();
			roomObject.Init(0, type, data, x, y, h, seb, frame, flag, var);
			apdat_.pubObjects_.AddElement(roomObject);
			if (data != null && data.type_ == 3)
			{
				roomObject.count_ = Util.Random(20);
			}
			return roomObject;
		}
		/// <summary>
		/// Returns null while any camera touch point is pending. Otherwise it hit-tests at the
		/// current scene's cursor.
		/// </summary>
		public RoomObject GetTouchObject(bool ignoreTalkWait = false)
		{
			int sceneType = this.GetSceneType();
			if (this.touchCameraPoint_.Size() > 0)
			{
				return null;
			}
			return this.GetTouchObject(this.cursor_[sceneType][0], this.cursor_[sceneType][1], ignoreTalkWait);
		}
		/// <summary>
		/// Picks the hit with the smallest truncated square root of the CheckHit value, where -1
		/// means a miss. Ties keep the earlier object, so hits of 10 and 15 both give 3 and the
		/// first one is returned.
		/// </summary>
		public RoomObject GetTouchObject(int x, int y, bool ignoreTalkWait = false)
		{
			if (!this.Active())
			{
				return null;
			}
			this.GetSceneType();
			Vector roomObjects = this.GetRoomObjects();
			int num = 2147483647;
			RoomObject result = null;
			for (int i = 0; i < roomObjects.Size(); i++)
			{
				RoomObject roomObject = (RoomObject)roomObjects.ElementAt(i);
				int num2 = roomObject.CheckHit(x, y, ignoreTalkWait);
				if (num2 != -1)
				{
					num2 = (int)JMath.Sqrt((double)num2);
					if (num2 < num)
					{
						num = num2;
						result = roomObject;
					}
				}
			}
			return result;
		}
		public Vector GetRoomObjects()
		{
			int sceneType = this.GetSceneType();
			if (sceneType == 1)
			{
				return apdat_.hangar_.roomObjects_;
			}
			return apdat_.pubObjects_;
		}
		public bool ExistRoomObject(int type)
		{
			return this.GetRoomObject(type) != null;
		}
		public bool ExistRoomObject(int type, int scene)
		{
			return this.GetRoomObject(type, scene) != null;
		}
		public RoomObject GetRoomObject(int type)
		{
			return this.GetRoomObject(type, -1);
		}
		/// <summary>
		/// With scene -1, the current scene's list is searched first and then the other list. With
		/// an explicit scene, only that scene's list is searched, and any nonzero value means the
		/// hangar. The first object whose type matches is returned.
		/// </summary>
		public RoomObject GetRoomObject(int type, int scene)
		{
			int num = ((scene != -1) ? scene : this.GetSceneType());
			int num2 = ((scene != -1) ? 1 : 2);
			int num3 = ((num == 0) ? 0 : 1);
			for (int i = 0; i < num2; i++)
			{
				Vector vector;
				if (num3 == 0)
				{
					vector = apdat_.pubObjects_;
				}
				else
				{
					vector = apdat_.hangar_.roomObjects_;
				}
				for (int j = 0; j < vector.Size(); j++)
				{
					RoomObject roomObject = (RoomObject)vector.ElementAt(j);
					if (roomObject.type_ == type)
					{
						return roomObject;
					}
				}
				num3 = ((num3 + 1)) % 2;
			}
			return null;
		}
		public RoomObject[] GetRoomObjects(int type)
		{
			return this.GetRoomObjects(type, -1);
		}
		/// <summary>
		/// Uses the same search order as GetRoomObject but collects every match. The array is empty
		/// when nothing matches.
		/// </summary>
		public RoomObject[] GetRoomObjects(int type, int scene)
		{
			int num = ((scene != -1) ? scene : this.GetSceneType());
			int num2 = ((scene != -1) ? 1 : 2);
			int num3 = ((num == 0) ? 0 : 1);
			Vector vector = new Vector();
			for (int i = 0; i < num2; i++)
			{
				Vector vector2;
				if (num3 == 0)
				{
					vector2 = apdat_.pubObjects_;
				}
				else
				{
					vector2 = apdat_.hangar_.roomObjects_;
				}
				for (int j = 0; j < vector2.Size(); j++)
				{
					RoomObject roomObject = (RoomObject)vector2.ElementAt(j);
					if (roomObject.type_ == type)
					{
						vector.AddElement(roomObject);
					}
				}
				num3 = ((num3 + 1)) % 2;
			}
			RoomObject[] array = new RoomObject[vector.Size()];
			for (int k = 0; k < vector.Size(); k++)
			{
				array[k] = (RoomObject)vector.ElementAt(k);
			}
			return array;
		}
		public bool ExistRoomObject(int type, object data)
		{
			return this.GetRoomObject(type, data) != null;
		}
		public bool ExistRoomObject(int type, object data, int scene)
		{
			return this.GetRoomObject(type, data, scene) != null;
		}
		public RoomObject GetRoomObject(int type, object data)
		{
			return this.GetRoomObject(type, data, -1);
		}
		/// <summary>
		/// A type of -1 matches any type. Data is compared by reference against the pack's inner
		/// data_. A null argument matches objects without a pack, and also packs that hold null.
		/// </summary>
		public RoomObject GetRoomObject(int type, object data, int scene)
		{
			int num = ((scene != -1) ? scene : this.GetSceneType());
			int num2 = ((scene != -1) ? 1 : 2);
			int num3 = ((num == 0) ? 0 : 1);
			for (int i = 0; i < num2; i++)
			{
				Vector vector;
				if (num3 == 0)
				{
					vector = apdat_.pubObjects_;
				}
				else
				{
					vector = apdat_.hangar_.roomObjects_;
				}
				for (int j = 0; j < vector.Size(); j++)
				{
					RoomObject roomObject = (RoomObject)vector.ElementAt(j);
					if (type == -1 || roomObject.type_ == type)
					{
						if (roomObject.data_ == null && data == null)
						{
							return roomObject;
						}
						if (roomObject.data_ != null && data == roomObject.data_.data_)
						{
							return roomObject;
						}
					}
				}
				num3 = ((num3 + 1)) % 2;
			}
			return null;
		}
		public bool ExistRoomObject(object data)
		{
			return this.GetRoomObject(data) != null;
		}
		public bool ExistRoomObject(object data, int scene)
		{
			return this.GetRoomObject(data, scene) != null;
		}
		/// <summary>
		/// Only the first object of the type is checked. It counts as touchable when flag 1 is set
		/// and flag 8 is clear.
		/// </summary>
		public bool CheckTouchableRoomObject(int type)
		{
			RoomObject roomObject = this.GetRoomObject(type);
			return roomObject != null && roomObject.Check(1) && !roomObject.Check(8);
		}
		public bool CheckTouchableRoomObject(object data)
		{
			RoomObject roomObject = this.GetRoomObject(data);
			return roomObject != null && roomObject.Check(1) && !roomObject.Check(8);
		}
		public RoomObject GetRoomObject(object data)
		{
			return this.GetRoomObject(data, -1);
		}
		public RoomObject GetRoomObject(object data, int scene)
		{
			return this.GetRoomObject(-1, data, scene);
		}
		/// <summary>
		/// Fills the shared static array, so a later call overwrites the result.
		/// </summary>
		public int[] GetSceneCursor()
		{
			int[] array = GameForm.getSceneCursor_result;
			int sceneType = this.GetSceneType();
			array[0] = this.cursor_[sceneType][0];
			array[1] = this.cursor_[sceneType][1];
			return array;
		}
	}
}
