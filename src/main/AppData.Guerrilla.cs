/*
 * Adds timed features to AppData: guerrilla areas that appear on set weekdays and leave after a
 * number of hours, timed item effects, a seven-slot trial challenge cycle kept in
 * save_.lngs[33..35], challenge tickets that refill every CHALLENGE_TIME, arena rewards, and a
 * fighter render cache kept per frame. Most state lives in the save_ arrays and in fields such as
 * usingItems_, trialEvents_ and fighterCache_. The Update methods read GetTimeMillis on each call
 * and act only on what has come due since the last call. UpdateGuerrillaField first hides expired
 * areas and resets their stages, then shows areas that are due and reshuffles their map events.
 * UpdateTrialEvents indexes trialEvents_, which StartTrialEvents allocates. Small drawing helpers
 * for the save icon, banners, timers and bars share the resCom_ and resGame_ resources.
 */
using System;
using System.IO;
using System.Collections.Generic;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;
using kairo.unity.graph;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/** 自動セーブ表示処理 */
		public void DrawAutoSave (Graphics g)
		{
			// Drawn only while showSave_ is set, and the flag clears itself once the animation has
			// played, so each time it is set the icon runs through once.
			if (!showSave_) return;

			surface.GameView view = surface.GameView.GetInstance ();

			g.ResetRender ();
			// Clips and scales to the game view so the icon is placed in game coordinates.
			g.SetRenderRect (view.GetX (), view.GetY (), view.GetWidth (), view.GetHeight ());
			g.Scale (view.GetScaleRatio ());

			form.FormManager manager = form.FormManager.GetInstance ();

			// The icon is anchored at the right edge of the game width. The id of the first form
			// picks the top offset. Under form id 2 the icon shifts left by one plus 15 per active
			// timed item, so two items move it 31 left.
			int x = view.GetGameWidth ();
			int y = 0;
			kairo.unity.form.FormBase current = manager.GetForm (0);
			if (current.GetId () == 2) {
				y = form.GameForm.VIEW_Y + 15;
				if (usingItems_.Count > 0) {
					x -= 1 + usingItems_.Count * 15;
				}
			}
			if (current.GetId () == 3) {
				y = form.FieldForm.VIEW_Y;
			}
			if (current.GetId () == 4) {
				y = form.BattleForm.VIEW_Y;
			}
			// An open form with id 7 anywhere in the stack resets the offset to the top,
			// overriding the choice above.
			for (int i = 0; i < manager.GetFormsNum (); i++) {
				current = manager.GetForm (i);
				if (current.GetId () == 7) {
					y = 0;
				}
			}

			// Drawn at half scale. The frame index is showSaveFrame_ / 2, so each frame is held
			// for two calls.
			g.PushMatrix (Matrix.Scale (0.5f, 0.5f, 0, 0));
			resCom_.DrawSebAnchor (g, x - 1, y + 1, RESCOM_SAVE, showSaveFrame_ / 2, 4);
			g.PopMatrix ();

			showSaveFrame_ ++;
			// Once the frame index reaches the sprite's frame count the icon is hidden, so a
			// 6-frame sprite stays up for 12 calls.
			if (showSaveFrame_ / 2 >= resCom_.seb[RESCOM_SAVE].GetMaxFrame ()) {
				showSave_ = false;
			}
		}

		public void SetTouchGuide (int id)
		{
			// touchGuide_[id] holds an active flag in slot 0 and, in slot 1, the number of times
			// it was set. Ids out of range are ignored.
			if (0 <= id && id < touchGuide_.Length) {
				touchGuide_[id][0] = 1;
				touchGuide_[id][1]++;
			}
		}
		public void ClearTouchGuide (int id)
		{
			// Clears only the active flag and keeps the count.
			if (0 <= id && id < touchGuide_.Length) {
				touchGuide_[id][0] = 0;
			}
		}

		/** チーム名を取得 */
		public string GetTeamName (string name = null)
		{
			// With no argument the stored team name in save_.strs[0] is used.
			if (name == null) {
				name = (string)save_.strs[0];
			}
			// First strips every wappen photograph code from anywhere in the name. It then
			// prepends the codes of owned wappens (HasGet), walking from the last index down, so
			// owned codes end up once each at the front in ascending index order and unowned codes
			// are gone.
			for (int i = 0; i < wappenData_.Length; i++) {
				if (wappenData_[i] == null) continue;
				name = name.Replace (wappenData_[i].GetPhotoGraphCode (), string.Empty);
			}
			for (int i = wappenData_.Length - 1; i >= 0; i--) {
				data.WappenData wappen = wappenData_[i];
				if (wappen != null && wappen.HasGet ()) {
					name = wappen.GetPhotoGraphCode () + name;
				}
			}
			return name;
		}

		/** 技術バーの表示 */
		public void DrawTechnologyBar (Graphics g, int x, int y, int level)
		{
			// Frame 0 is the empty bar and frame 1 is one segment. Segments step 9 pixels from a
			// 1-pixel inset, so level 3 draws segments at x+1, x+10 and x+19.
			resCom_.DrawSeb (g, x, y, 209, 0);
			for (int i = 0; i < level; i++) {
				resCom_.DrawSeb (g, x + 1 + 9 * i, y + 1, 209, 1);
			}
		}

		/** 回復コストを取得 */
		public int GetRecoveryCost ()
		{
			int count = save_.ints[SAVEI_RECOVERY_COUNT];
			int cost = 0;
			// The cost rises with the stored recovery count: 0 or below gives 2, 1 gives 4, and 2
			// or more gives 5.
			if (count <= 0) {
				cost = 2;
			} else if (count == 1) {
				cost = 4;
			} else {
				cost = 5;
			}
			return cost;
		}

		/** リトライコストの取得 */
		public int GetRetryCost ()
		{
			int cost = 10;
			return cost;
		}

		/** カードリセットコストの取得 */
		public int GetCardResetCost ()
		{
			int cost = 5;
			return cost;
		}

		/** アブ・ファラコラボの表示 */
		public void DrawAbfaraBanner (Graphics g)
		{
			// Drawn only after CheckAlreadyEvent(238) reports true.
			if (!CheckAlreadyEvent (238)) return;
			surface.GameView view = surface.GameView.GetInstance ();
			g.PushOrigin (0, 0, false);
			int x = 120, y = view.GetGameHeight () - 25;
			float scale = 0.5f;
			g.PushMatrix (Matrix.Scale (scale, scale, 0, 0));
			// The frame alternates between 0 and 1 every 10 loop counts, so the banner blinks.
			resCom_.DrawSeb (g, x, y, 210, form.FormManager.GetInstance ().loopCounter_ / 10 % 2);
			// While touch area 40 is pressed, the same frame is drawn again in render mode 1 as a
			// highlight.
			if (view.CheckTouch (40)) {
				g.SetRenderMode (1, 128, 255);
				resCom_.DrawSeb (g, x, y, 210, form.FormManager.GetInstance ().loopCounter_ / 10 % 2);
				g.SetRenderMode ();
			}
			g.PopMatrix ();
			// The touch area is added after PopMatrix, so the sprite's bounding rect is multiplied
			// by the same 0.5 scale by hand. The margin widens the hit area beyond the sprite.
			int[] rect = resCom_.seb[210].GetBoundingRect ();
			surface.GameView.AddTouch (g, 40, x + (int)(rect[0] * scale), y + (int)(rect[1] * scale), (int)(rect[2] * scale), (int)(rect[3] * scale), 0, TouchOption.Create ().Margin (10, 10, 5, 5));
			g.PopOrigin ();
		}

		/** パネル表示処理 */
		public void DrawRirekiBox (Graphics g, int x, int y, int width)
		{
			// Draws a three-piece box: a left cap (frame 0), frame 1 repeated across width - 20
			// starting 10 in, and a right cap (frame 2) at x + width - 10.
			resGame_.DrawSeb (g, x, y, 97, 0);
			DrawSebRepeat (g, resGame_, x + 10, y, 97, 1, width - 20);
			resGame_.DrawSeb (g, x + width - 10, y, 97, 2);
		}

		/** 受付可能なゴールドを取得 */
		public int GetLoginGoldMax ()
		{
			// The cap grows by 100 for each point of save_.ints[24] above 1, so 5 gives 1400.
			return 1000 + (save_.ints[24] - 1) * 100;
		}
		/** 受付可能なメダルを取得 */
		public int GetLoginMedalMax ()
		{
			// Gives 50 minus the amount already counted in save_.ints[132].
			return 1 * 50 - save_.ints[132];
		}
		/** 受付可能なポイントを取得 */
		public int GetLoginPointMax ()
		{
			// Uses integer division, so values 1 to 3 give 10 and 4 to 6 give 11.
			return 10 + (save_.ints[24] - 1) / 3;
		}

		/** 文字列から重複したワッペンを削除 */
		public string RemoveDoubleWappenPhotoGraph (string str)
		{
			// Works like GetTeamName but keeps the codes already present in str rather than the
			// owned ones. Each present code is removed everywhere and put back once at the front
			// in index order. For example, "BnameAB" with code A at index 0 and B at index 1
			// becomes "ABname".
			if (str == null) return str;
			bool[] validWappens = new bool[wappenData_.Length];
			for (int i = 0; i < wappenData_.Length; i++) {
				if (wappenData_[i] == null) continue;
				string wappenCode = wappenData_[i].GetPhotoGraphCode ();
				if (!str.Contains (wappenCode)) continue;
				validWappens[i] = true;
				str = str.Replace (wappenCode, string.Empty);
			}
			for (int i = wappenData_.Length - 1; i >= 0; i--) {
				data.WappenData wappen = wappenData_[i];
				if (wappen != null && validWappens[i]) {
					str = wappen.GetPhotoGraphCode () + str;
				}
			}
			return str;
		}

		/** 定期ゲリラ更新処理 */
		public void UpdateGuerrillaField (bool notice = true)
		{
			List<data.AreaData> hide, show;
			// Discards the hidden and shown lists.
			UpdateGuerrillaField (out hide, out show, notice);
		}

		/** 定期ゲリラ更新処理 */
		public void UpdateGuerrillaField (out List<data.AreaData> hide, out List<data.AreaData> show, bool notice = true)
		{
			long now = GetTimeMillis ();
			int[] now_cal = Util.ArrayCopy (GetCalendar (now));
			// Calendar element 3 is matched against area.guerrillaDay_ for appearance by weekday.
			int week = now_cal[3];

			hide = new List<data.AreaData> ();
			show = new List<data.AreaData> ();
			for (int index = 0; index < areaData_.Length; index++) {
				data.AreaData area = areaData_[index];
				// First pass: only guerrilla areas that are currently shown are checked for
				// expiry.
				if (area == null || !area.IsGuellira ()) continue;
				if (!area.IsAppear ()) continue;

				// guerrillaTime_ counts hours. With a value of 3, remainTime reaches 0 three hours
				// after guerrillaBeginTime_ and the area is hidden.
				long remainTime = area.guerrillaTime_ * 60L * 60L * 1000L - (GetTimeMillis () - area.guerrillaBeginTime_);
				if (remainTime > 0) continue;

				hide.Add (area);
				// Moves the area to state 3, then resets each of its stages: achievement ratio,
				// revealed map chips, drop items and map event states.
				area.ChangeState (3);

				for (int i = 0; i < area.stages_.Length; i++) {
					data.StageData stage = stageData_[area.stages_[i]];
					stage.achieveRatio_ = 0;
					for (int j = 0; j < stage.visibleMapChips_.Length; j++) {
						for (int k = 0; k < stage.visibleMapChips_[j].Length; k++) {
							stage.visibleMapChips_[j][k] = 0;
						}
					}
					stage.appearDropItems_ = new int[stage.dropItems_.Length];
					stage.fieldDropItems_ = new java.util.Vector ();
					stage.acquireDropItem_ = 0;
					for (int j = 0; j < stage.mapEvents_.Length; j++) {
						stage.mapEvents_[j].ChangeState (0);
					}
				}

				// If event 566 has not run yet, it starts with the first hidden area's name and
				// the method returns at once. Remaining areas and the appearance pass wait for a
				// later call, and no popup is queued.
				if (!CheckAlreadyEvent (566)) {
					ExecEvent (566, hide[0].name_);
					return;
				}
			}

			// Second pass: considers guerrilla areas that are not shown and whose term script
			// passes. With notice false, areas still in state 0 are skipped, so the
			// first-appearance event below cannot fire.
			for (int index = 0; index < areaData_.Length; index++) {
				data.AreaData area = areaData_[index];
				if (area == null || !area.IsGuellira ()) continue;
				if (area.IsAppear ()) continue;
				if (!notice && area.state_ == 0) continue;
				if (!CheckTermScript (area.termsScript_)) continue;

				bool appear = false, appearEgg = false;

				// Area 63 appears on a single chosen day rather than on every matching weekday.
				// The chosen day is kept in save_.lngs[30] and is re-picked when it is more than
				// three days old or falls in another month or year.
				if (area.id_ == 63) { // トキワ
					int[] prev_cal = GetCalendar (save_.lngs[30]);
					if (GetTimeMillis () - save_.lngs[30] > 3 * 24 * 60 * 60 * 1000
					    || now_cal[0] != prev_cal[0] || now_cal[1] != prev_cal[1]) {
						// Walks day by day from the 1st of this month, then of next month if this
						// one gave nothing. A week counter steps at each weekday-1 boundary after
						// the first day. A day qualifies only in even-numbered weeks, before it
						// has ended, and when its weekday is in guerrillaDay_. The walk stops
						// after the first run of qualifying days.
						List<long> futures = new List<long> ();
						for (int i = 0; i < 2; i++) {
							long tmp = GetCalendarTime (now_cal[0], now_cal[1] + i, 1, 0, 0, 0, 0);
							int tmp_month = GetCalendar (tmp)[1];

							int counter = 0;
							int prev_date = 0;
							while (true) {
								int[] tmp_cal = GetCalendar (tmp);
								if (tmp_cal[1] != tmp_month) break;

								if (tmp_cal[3] == 1 && prev_date > 0) {
									counter ++;
									prev_date = 0;
								}

								if (counter % 2 == 0
								    && now < tmp + 24 * 60 * 60 * 1000
								    && Util.Search (area.guerrillaDay_, tmp_cal[3], 0, -1) != -1) {
									futures.Add (tmp);
								} else if (futures.Count > 0) {
									break;
								}
								prev_date ++;
								tmp = tmp + 24 * 60 * 60 * 1000;
							}

							if (futures.Count > 0) break;
						}

						// No candidate in either month, so the area is skipped on this call.
						if (futures.Count <= 0) continue;

						// Seeding with the first candidate makes the pick repeatable for the same
						// set of candidates. Reseeding from the clock afterwards keeps later draws
						// from following that seed.
						Util.Randomize (futures[0]);

						save_.lngs[30] = futures[Util.Random (futures.Count)];

						Util.Randomize (java.lang.JSystem.CurrentTimeMillis ());
					}

					// The area appears during the 24 hours from the start of the chosen day.
					if (save_.lngs[30] <= now && now <= save_.lngs[30] + 24 * 60 * 60 * 1000) {
						appear = true;
					}
				} else if (area.id_ == 61) { // ランダムエンカウント
					// Area 61 waits until the cooldown stored in save_.lngs[31] has passed, then
					// follows the weekday table. It can also appear as an egg when
					// CheckPeriodicalGuerrillaEgg reports one.
					if (now < save_.lngs[31])
						continue;
					appear = (Util.Search (area.guerrillaDay_, week, 0, -1) != -1);
					if (CheckPeriodicalGuerrillaEgg (-1)) {
						appearEgg = true;
					}
				} else {
					appear = (Util.Search (area.guerrillaDay_, week, 0, -1) != -1);
				}

				if (!appear && !appearEgg) continue;

				if (appear) {
					bool isFirst = true;
					// An area that already began on the same calendar day, with the first three
					// fields equal, is not shown again by its weekday rule; only an egg can show
					// it again. On the first showing of the day the egg flag is dropped.
					if (area.guerrillaBeginTime_ != 0) {
						int[] area_cal = GetCalendar (area.guerrillaBeginTime_);
						if (now_cal[0] == area_cal[0] &&
						    now_cal[1] == area_cal[1] &&
						    now_cal[2] == area_cal[2]) {
							isFirst = false;
						}
					}
					if (isFirst) {
						appearEgg = false;
					} else if (!appearEgg) continue;
				}

				// For a state-0 area, event 565 runs and SubForm 60 is pushed for that area before
				// it is shown.
				if (area.state_ == 0) {
					ExecEvent (565, area.name_);
					form.SubForm subform = new form.SubForm (60);
					subform.area_ = area;
					Push (subform);
				}

				show.Add (area);
				area.ChangeState (1);

				// The start time restarts the expiry countdown checked in the first pass.
				area.guerrillaBeginTime_ = GetTimeMillis ();

				// ランダムエンカウントエリアの場合の処理
				if (area.id_ == 61) {
					// The cooldown ends 30 minutes after the appearance expires, so guerrillaTime_
					// 2 gives begin + 2.5 hours. An egg appearance also records its start in
					// save_.lngs[32], which CheckPeriodicalGuerrillaEgg compares by calendar day.
					save_.lngs[31] = area.guerrillaBeginTime_ + area.guerrillaTime_ * 60 * 60 * 1000 + 30 * 60 * 1000;
					if (appearEgg) {
						save_.lngs[32] = area.guerrillaBeginTime_;
					}
				}

				// ときわアリーナの場合の処理
				if (area.id_ == 63) {
					save_.ints[152] = 0;
				}

				for (int i = 0; i < area.stages_.Length; i++) {
					data.StageData stage = stageData_[area.stages_[i]];

					// If any stage is in state 2, the area moves to state 2 instead of 1.
					if (stage.state_ == 2) {
						area.ChangeState (2);
					}

					// ステージを初期状態に戻す
					stage.ResetLevel ();

					// マップイベント位置をシャッフル
					List<int[]> hots = new List<int[]> ();
					int[] target = null, appear_source = null;
					// Scans chips whose chip[1] is not -1. Values of 100 and above in chip[2] are
					// events placed earlier and are first cleared to -1, so each reshuffle starts
					// from empty. Values -1, 4, 5 and 6 become candidate spots with weight 100.
					// Value 3 is recorded as target, and 1 or 2 as appear_source; the last one
					// found wins.
					for (int y = 0; y < stage.mapchips_.Length; y++) {
						for (int x = 0; x < stage.mapchips_[y].Length; x++) {
							int[] chip = stage.mapchips_[y][x];
							if (chip[1] == -1)
								continue;
							if (chip[2] >= 100)
								chip[2] = -1;
							int value = chip[2];
							if (value == -1 || value == 4
							    || value == 6
							    || value == 5) {
								hots.Add (new int[]{ x, y, 100 });
							}
							if (value == 3) {
								target = new int[]{ x, y };
							}
							if (value == 2 || value == 1) {
								appear_source = new int[]{ x, y };
							}
						}
					}
					// 接近するとタイル値が下がる
					for (int hot_i = 0; hot_i < hots.Count; hot_i++) {
						// Lowers each candidate's weight by Graph.Easing over its squared distance
						// to target and to appear_source. The lowest value is kept.
						for (int term_i = 0; term_i < 2; term_i++) {
							int[] term = term_i == 0 ? target : appear_source;
							if (term == null)
								continue;

							int sx = hots[hot_i][0] - term[0];
							int sy = hots[hot_i][1] - term[1];

							int value = Graph.Easing (0, 100, 25, sx * sx + sy * sy, -80);
							if (value < hots[hot_i][2]) {
								hots[hot_i][2] = value;
							}
						}
					}
					// イベントを設定
					for (int i2 = 0; i2 < stage.mapEvents_.Length; i2++) {
						int max = 0;
						for (int j2 = 0; j2 < hots.Count; j2++) {
							max += hots[j2][2];
						}
						if (max <= 0)
							break;
						int ran = Util.Random (max);
						max = 0;
						int[] source = null;
						for (int j2 = 0; j2 < hots.Count; j2++) {
							max += hots[j2][2];
							if (ran < max) {
								source = hots[j2];
								break;
							}
						}
						if (source == null)
							break;

						// Stores 100 + the event id, which is the range the next reshuffle clears
						// back to -1.
						stage.mapchips_[source[1]][source[0]][2] = 100 + stage.mapEvents_[i2].id_;

						// Lowers weights around the chosen spot, with vertical distance counted
						// double and the lowest value kept, so spots near it are less likely to be
						// picked next.
						for (int j2 = 0; j2 < hots.Count; j2++) {
							int sx = hots[j2][0] - source[0];
							int sy = (hots[j2][1] - source[1]) * 2;

							int value = Graph.Easing (0, 100, 100, sx * sx + sy * sy, -80);
							if (value < hots[j2][2]) {
								hots[j2][2] = value;
							}
						}
					}
					// ResetMap runs after the new event positions have been written into
					// mapchips_.
					stage.ResetMap ();
				}
			}

			// "Left" popups are queued only when nothing appeared in the same call. An "appeared"
			// popup is queued for every shown area.
			if (hide.Count > 0 && show.Count == 0) {
				foreach (data.AreaData area in hide) {
					AddPopupScriptBuffer (null, 0, Language.LT ("<co=60,100,200><0></co>が去りました", area.name_));
				}
			}
			if (show.Count > 0) {
				foreach (data.AreaData area in show) {
					AddPopupScriptBuffer (null, 0, Language.LT ("<co=60,100,200><0></co>が出現!!", area.name_));
				}
			}
		}

		public List<data.AreaData> GetAppearGuerrilla ()
		{
			// Returns null rather than an empty list when no guerrilla area is shown.
			List<data.AreaData> result = null;
			for (int i = 0; i < areaData_.Length; i++) {
				data.AreaData area = areaData_[i];
				if (area != null && area.IsGuellira () && area.IsAppear ()) {
					if (result == null) result = new List<data.AreaData> ();
					result.Add (area);
				}
			}
			return result;
		}

		public void AddUsingItem (int itemId)
		{
			// Each entry is a long[10]: [0] item id, [1] start time, [2] total duration in ms.
			// Items with toolUseTime_ -1 are not tracked. Using an item that is already active
			// extends its duration from the first start, so two uses of a 30-minute item give
			// 3,600,000 ms.
			data.ItemData item = itemData_[itemId];
			if (item.toolUseTime_ == -1) return;
			long[] using_item = GetUsingItem (itemId);
			if (using_item == null) {
				using_item = new long[10];
				using_item[0] = itemId;
				using_item[1] = GetTimeMillis ();
				usingItems_.Add (using_item);
			}
			using_item[2] += item.toolUseTime_ * 60 * 1000;
		}
		public long[] GetUsingItem (int itemId)
		{
			// Linear search by item id; returns null when the item is not active.
			for (int i = 0; i < usingItems_.Count; i++) {
				if (usingItems_[i][0] == itemId) {
					return usingItems_[i];
				}
			}
			return null;
		}

		public void UpdateUsingItems (bool popup = true)
		{
			// Iterates backwards so RemoveAt does not skip entries. When an expiring item's id is
			// the one stored in SAVEI_GET_USETOOL, that slot is reset to -1.
			for (int i = usingItems_.Count - 1; i >= 0; i--) {
				long[] used = usingItems_[i];
				long elapseTime = GetTimeMillis () - used[1];
				if (elapseTime >= used[2]) {
					if (popup) AddPopupMessage (0, Language.LT ("<co=60,100,200><0></co>の効果が切れました", itemData_[used[0]].name_));
					if ((int)save_.ints[SAVEI_GET_USETOOL] == used[0]) save_.ints[SAVEI_GET_USETOOL] = -1;
					usingItems_.RemoveAt (i);
				}
			}
		}

		public void DrawTimeDigital (Graphics g, float x, float y, long time, int anchor = 0, bool mini = false)
		{
			// Formats milliseconds as s, m:ss or h:mm:ss. For example, 3,725,000 ms is 3725 s,
			// which becomes "1:02:05", and 45,000 ms gives "45".
			time /= 1000;

			string str = string.Empty;
			if (time < 60) {
				str = string.Empty + time;
			} else {
				str = ":" + StringUtil.FormatString ((time % 60).ToString (), 2, '0');
				time /= 60;
				if (time < 60) {
					str = time + str;
				} else {
					str = (time / 60) + ":" + StringUtil.FormatString ((time % 60).ToString (), 2, '0') + str;
				}
			}

			// Mini mode draws each character from the RESCOM_NUM33B sprite sheet. A digit advances
			// by sprite[4] - 1 and a colon by 2. The total width is measured first so that anchor
			// bit 2 centres the text and bit 4 right-aligns it; bits 32 and 64 move it up by half
			// or all of sprite[5].
			if (mini) {
				g.PushMatrix (null);

				int seb = RESCOM_NUM33B;
				int[] sprite = resCom_.seb[seb].GetSprite (0, 0);
				int deltaX = sprite[4] - 1;
				int deltaY = sprite[5];
				float w = 0;
				for (int i = 0; i < java.lang.StringEx.Length (str); i++) {
					if (str[i] == ':') {
						w += 2;
					} else {
						w += deltaX;
					}
				}
				// The given position is kept in tx and ty and passed to DrawFrame, while x and y
				// become running offsets applied through the matrix.
				float tx = x, ty = y;
				x = y = 0;
				if ((anchor & 2) != 0) {
					x -= w / 2;
				} else if ((anchor & 4) != 0) {
					x -= w;
				}
				if ((anchor & 32) != 0) {
					y -= (deltaY) / 2;
				} else if ((anchor & 64) != 0) {
					y -= (deltaY);
				}
				for (int i = 0; i < java.lang.StringEx.Length (str); i++) {
					char c = java.lang.StringEx.CharAt (str, i);
					if (c != ' ') {
						g.SetMatrix (Matrix.Translate (x, y));
						// The frame index is the character code minus 48, so '0' is frame 0 and
						// ':' is frame 10.
						resCom_.seb[seb].DrawFrame (g, tx, ty, resCom_.img, c - 48, -1);
					}
					if (c == ':') {
						x += 2;
					} else {
						x += deltaX;
					}
				}

				g.PopMatrix ();
			} else {
				DrawNumImage (g, 84, str, x, y, 0, anchor);
			}
		}

		public bool IsCampaign ()
		{
			// A campaign counts as running when its state_ is 1. GetPeriodCampaigns returns the
			// running ones in array order and may return an empty array.
			for (int i = 0; i < campaignData_.Length; i++) {
				data.CampaignData campaign = campaignData_[i];
				if (campaign != null && campaign.state_ == 1) return true;
			}
			return false;
		}
		public data.CampaignData[] GetPeriodCampaigns ()
		{
			List<data.CampaignData> list = new List<data.CampaignData> ();
			for (int i = 0; i < campaignData_.Length; i++) {
				data.CampaignData campaign = campaignData_[i];
				if (campaign != null && campaign.state_ == 1) list.Add (campaign);
			}
			return list.ToArray ();
		}
		public void UpdateCampaigns ()
		{
			for (int i = 0; i < campaignData_.Length; i++) {
				if (campaignData_[i] != null)
					campaignData_[i].Update ();
			}
		}

		/** トランク最大数を取得 */
		public int GetTrunkMax ()
		{
			// Capacity is 10 plus 5 per expansion, so the 8 expansions allowed by
			// GetTrunkExpandMax give 50.
			return 10 + save_.ints[SAVEI_TRUNK_EXPAND] * GetTrankExpandAdd();
		}
		/** トランク拡張回数の最大数を取得 */
		public int GetTrunkExpandMax ()
		{
			return 8;
		}
		/** トランク拡張コストを取得 */
		public int GetTrunkExpandCost ()
		{
			return 10;
		}
		/** トランク拡張容量を取得 */
		public int GetTrankExpandAdd()
		{
			return 5;
		}

		public bool CheckPeriodicalGuerrillaEgg (long utcNow = -1)
		{
			// Egg time falls on local days since the epoch whose count is even, from 12 hours into
			// the day. It also needs save_.lngs[32] to differ in year, month or day from the
			// calendar filled into the second buffer. Local 2 days + 13 h qualifies, while 3 days
			// + 13 h does not. The _tmp arrays are reused buffers.
			if (utcNow == -1) utcNow = GetTimeMillis ();
			long now = GetLocalTime (utcNow);

			int[] targetCalendar = GetCalendar (CheckPeriodicalGuerrillaEgg_tmp1, save_.lngs[32]);
			int[] nowCalendar = GetCalendar (CheckPeriodicalGuerrillaEgg_tmp2);

			long passTime = (int)(now / 86400000);
			long remainTime = now % 86400000;

			if (passTime % 2 == 0 && remainTime >= 12 * 60 * 60 * 1000) {
				if (targetCalendar[0] != nowCalendar[0]
				    || targetCalendar[1] != nowCalendar[1]
				    || targetCalendar[2] != nowCalendar[2]) {
					return true;
				}
			}
			return false;
		}

		public long GetLocalTime (long utcTime)
		{
			// Applies only the BaseUtcOffset of the time zone named in sysSave_.strs[9], so
			// daylight-saving shifts are not added.
			java.util.JTimeZone tz = java.util.JTimeZone.GetTimeZone ((string)sysSave_.strs[9]);
			TimeZoneInfo info = tz.GetTimeZoneInfo ();
			return utcTime + (long)info.BaseUtcOffset.TotalMilliseconds;
		}
		public long GetUtcTime (long localTime)
		{
			java.util.JTimeZone tz = java.util.JTimeZone.GetTimeZone ((string)sysSave_.strs[9]);
			TimeZoneInfo info = tz.GetTimeZoneInfo ();
			return localTime - (long)info.BaseUtcOffset.TotalMilliseconds;
		}

		/** チャットボタンの表示 */
		public void DrawChatButton (Graphics g, int x, int y)
		{
			// Hidden in English mode. Touch area 42 drives both the blend highlight and the hit
			// area, which is registered with a 10-unit margin.
			if (Language.English ()) return;

			surface.GameView view = surface.GameView.GetInstance ();
			bool touched = view.CheckTouch (42);
			if (touched) {
				g.PushBlendMode (1, 255, 255, 255, 128);
			}
			resGame_.DrawSeb (g, x, y, 105, form.FormManager.GetInstance ().loopCounter_ / 10 % 2);
			if (touched) {
				g.PopBlendMode ();
			}
			int[] rect = resGame_.seb[105].GetBoundingRect ();
			surface.GameView.AddTouch (g, 42, x + rect[0], y + rect[1], rect[2], rect[3], 0, TouchOption.Create ().Margin (10, 10, 10, 10));
		}

		/** スリランガ！Goの最大参加回数を取得 */
		public int GetFriendInviteMax ()
		{
			return 5;
		}
		/** スリランガ！Goの報酬メダル数を取得 */
		public int GetFriendInviteBonus ()
		{
			return 10;
		}
		/** スリランガ！Goの参加期限を取得 */
		public long GetFriendInviteTerm ()
		{
			return GetCalendarTime (2015, 12, 1, 0, 0, 0, 0);
		}
		/** スリランガ！Goの残り日数を取得 */
		public int GetFriendInviteRemainDays ()
		{
			long term = GetFriendInviteTerm ();
			
			int counter = 0;
			int[] cal = GetCalendar ();
			// Each 24-hour step from the start of today that is still before the term adds one, so
			// the term's own day is not counted. The result is 0 once the term has passed.
			for (long tmp = GetCalendarTime (cal[0], cal[1], cal[2], 0, 0, 0, 0); tmp < term; tmp += 24 * 60 * 60 * 1000) {
				counter ++;
			}
			return counter;
		}
		
		/** 修行チャレンジを開始 */
		public void StartTrialEvents ()
		{
			int[] now = GetCalendar ();
			// save_.lngs[33] is the cycle start at the beginning of the day, and lngs[34] = 1
			// marks the cycle as running. When calendar field 4 is 23 or more, the cycle starts on
			// the next day.
			save_.lngs[33] = GetCalendarTime (now[0], now[1], now[2], 0, 0, 0, 0);
			save_.lngs[34] = 1;
			if (now[4] >= 23) {
				save_.lngs[33] += 24 * 60 * 60 * 1000;
			}

			// Seven empty slots, one per day, which UpdateTrialEvents fills as each day begins.
			trialEvents_ = new game.TrialEvent[7];
			UpdateTrialEvents ();
		}
		/** 修行チャレンジを更新 */
		public void UpdateTrialEvents ()
		{
			long now = GetTimeMillis ();

			// In state -1 (finished), a new cycle is offered as state 0 only after all of these
			// pass: a day-of-month threshold, the cooldown in save_.lngs[35], save_.ints[24] of at
			// least 10, and a month or year that differs from the last cycle start.
			if (save_.lngs[34] == -1) {
				int[] cal = GetCalendar (now);
				if (cal[0] == 2015 && cal[1] == 11) {
					if (cal[2] < 7) return;
				} else {
					if (cal[2] < 14) return;
				}
				if (now < GetCalendarTime (2015, 11, 1, 0, 0, 0, 0)) return;
				if (now < save_.lngs[35]) return;
				if (save_.ints[24] < 10) return;
				int[] nowday = Util.ArrayCopy (GetCalendar ());
				int[] monday = GetCalendar (save_.lngs[33]);
				if (nowday[0] != monday[0] || nowday[1] != monday[1]) {
					save_.lngs[34] = 0;
				}
			}

			// Only a running cycle (state 1) goes on; state 0 returns here.
			if (save_.lngs[34] != 1) return;

			for (int i = 0; i < trialEvents_.Length; i++) {
				if (trialEvents_[i] == null || trialEvents_[i].achieve_) continue;
				// Trials whose count_ has reached terms_ are marked achieved once and pay their
				// medal_. The popup is shown only for today's trial.
				if (trialEvents_[i].count_ >= trialEvents_[i].terms_) {
					trialEvents_[i].achieve_ = true;
					trialEvents_[i].new_ = false;
					AddMedal (trialEvents_[i].medal_, 2);
					if (GetTodayTrial () == trialEvents_[i]) {
						AddPopupMessage (0, Language.LT ("今日の課題を達成しました!!", string.Empty));
					}
				}
			}

			// A finished week ends the trials; the medal man comes back once the wait allows.
			if (IsTrialFinish ()) {
				save_.lngs[34] = -1;
				// The cooldown ends seven days after the cycle start.
				save_.lngs[35] = save_.lngs[33] + trialEvents_.Length * 24L * 60 * 60 * 1000;
				return;
			}

			// Trial id 6 is offered only while some shop item with flag 256 is on sale.
			bool hasCoordItem = false;
			foreach (data.ItemData item in itemData_) {
				if (item != null && item.Check (256) && item.shopSale_) {
					hasCoordItem = true;
					break;
				}
			}

			long oneday = 24 * 60 * 60 * 1000;
			// Fills each empty slot whose day has begun, in order, stopping at the first day still
			// in the future.
			for (int i = 0; i < trialEvents_.Length; i++) {
				if (trialEvents_[i] != null) continue;

				long date = save_.lngs[33] + i * oneday;
				if (now < date) break;

				// Draws random trials until one passes its gate. With counts_[1] set, terms is
				// drawn from counts_[0] to counts_[1] inclusive (counts 3..7 give 3 to 7). When
				// medals_[1] is also set, medal is interpolated by Graph.Easing over where terms
				// falls in that range.
				while (true) {
					data.TrialData trial = trialData_[Util.Random (trialData_.Length)];
					if (trial.id_ == 2 && challengeArea_.state_ == 0) continue;
					if (trial.id_ == 6 && !hasCoordItem) continue;
					if (trial.id_ == 5 && !Check (FLAG_QUEST)) continue;

					int terms = trial.counts_[0];
					int medal = trial.medals_[0];
					if (trial.counts_[1] != -1) {
						terms += Util.Random (trial.counts_[1] - trial.counts_[0] + 1);
						if (trial.medals_[1] != -1) {
							medal = Graph.Easing (trial.medals_[0], trial.medals_[1], trial.counts_[1] - trial.counts_[0], terms - trial.counts_[0], 0);
						}
					}

					// duplicate stays true when no slot already holds the same id and terms. A
					// false value rejects the draw and draws again.
					bool duplicate = true;
					for (int j = 0; j < trialEvents_.Length; j++) {
						if (trialEvents_[j] != null && trialEvents_[j].id_ == trial.id_ && trialEvents_[j].terms_ == terms) {
							duplicate = false;
							break;
						}
					}
					if (!duplicate) continue;

					game.TrialEvent newTrial = new game.TrialEvent ();
					newTrial.id_ = trial.id_;
					newTrial.medal_ = medal;
					newTrial.terms_ = terms;
					newTrial.count_ = 0;
					newTrial.day_ = i;
					newTrial.new_ = true;
					trialEvents_[i] = newTrial;
					break;
				}
			}
		}
		/** 今日の修行チャレンジを取得 */
		public game.TrialEvent GetTodayTrial ()
		{
			// Day index since the cycle start, clamped at 0, so 2.5 days in gives slot 2. Returns
			// null past the last slot or when no cycle has been allocated.
			long week = ClampMin ((GetTimeMillis () - save_.lngs[33]) / (24 * 60 * 60 * 1000), 0);
			if (trialEvents_ == null || week < 0 || trialEvents_.Length <= week) return null;
			return trialEvents_[week];
		}
		/** 修行チャレンジを終了してるかどうか */
		public bool IsTrialFinish ()
		{
			// A running cycle is finished when more than seven days have passed or when the last
			// day's trial is achieved.
			if (trialEvents_ == null || trialEvents_.Length <= 0) return false;
			if (save_.lngs[34] != 1) return false;

			long diff = GetTimeMillis () - save_.lngs[33];
			if (diff > trialEvents_.Length * 24L * 60 * 60 * 1000) return true;

			game.TrialEvent lastTrial = trialEvents_[trialEvents_.Length - 1];
			if (lastTrial != null && lastTrial.achieve_) return true;

			return false;
		}

		public void TrialCountUp (int id)
		{
			// Counts only toward today's trial with a matching id, capped at terms_.
			game.TrialEvent trial = GetTodayTrial ();
			if (trial != null && trial.id_ == id) {
				trial.count_ = ClampMax (trial.count_ + 1, trial.terms_);
			}
		}

		public int GetChallengeTicketMax ()
		{
			return 2;
		}

		public void UpdateChallengeTicket ()
		{
			long now = GetTimeMillis ();
			// Below the cap, each whole CHALLENGE_TIME period since save_.lngs[36] adds a ticket,
			// and the timestamp advances by exactly those periods so partial progress is kept. For
			// example, 2.5 periods add 2 and leave half a period. At the cap the timestamp follows
			// now, so the next refill counts from the last update made at the cap.
			if (save_.ints[SAVEI_CHALLENGE_TICKET] < GetChallengeTicketMax ()) {
				long add = (now - save_.lngs[36]) / CHALLENGE_TIME;
				if (add < 0) add = 0;
				save_.lngs[36] += add * CHALLENGE_TIME;
				save_.ints[SAVEI_CHALLENGE_TICKET] = (int)ClampMax (save_.ints[SAVEI_CHALLENGE_TICKET] + add, GetChallengeTicketMax ());
			}
			if (save_.ints[SAVEI_CHALLENGE_TICKET] >= GetChallengeTicketMax ()) {
				save_.lngs[36] = now;
			}
		}

		public FighterCache GetFighterCache (data.AirplaneData data, game.Airplane plane, int coordType, int color, int pattern, data.Character pilot, int scale, bool shadow, int dir, bool renderArms)
		{
			// Looks up a cached render by data, or by plane when data is null, matching every
			// appearance parameter. A plane match also requires each entry of plane.parts_[1] to
			// equal cache.Arms. A hit refreshes LastAccess to the current frame; a miss creates
			// and stores a new entry.
			if (data != null) {
				for (int i = 0; i < fighterCache_.Count; i++) {
					FighterCache cache = fighterCache_[i];
					if (cache.Data == data && cache.CoordType == coordType && cache.Color == color && cache.Pattern == pattern && cache.Pilot == pilot && cache.Scale == scale && cache.Shadow == shadow && cache.Dir == dir && cache.RenderArms == renderArms) {
						cache.LastAccess = IApplication.GetCurrentApp ().GetTotalFrames ();
						return cache;
					}
				}
			} else {
				for (int i = 0; i < fighterCache_.Count; i++) {
					FighterCache cache = fighterCache_[i];
					if (cache.Airplane == plane && cache.CoordType == coordType && cache.Color == color && cache.Pattern == pattern && cache.Pilot == pilot && cache.Scale == scale && cache.Shadow == shadow && cache.Dir == dir && cache.RenderArms == renderArms) {
						bool check = true;
						for (int j = 0; j < plane.parts_[1].Length; j++) {
							if (!(cache.Arms != null && plane.parts_[1][j] == cache.Arms[j])) {
								check = false;
							}
						}
						if (check) {
							cache.LastAccess = IApplication.GetCurrentApp ().GetTotalFrames ();
							return cache;
						}
					}
				}
			}
			
			FighterCache newCache = new FighterCache (data, plane, coordType, color, pattern, pilot, scale, shadow, dir, renderArms);
			fighterCache_.Add (newCache);
			return newCache;
		}

		public void UpdateFighterCache ()
		{
			int now = IApplication.GetCurrentApp ().GetTotalFrames ();
			// Drops entries not accessed in the current or previous frame, so a fighter stays
			// cached only while it is requested every frame.
			for (int i = fighterCache_.Count - 1; i >= 0; i--) {
				if (now - fighterCache_[i].LastAccess > 1) {
					fighterCache_.RemoveAt (i);
				}
			}
		}

		public long GetArenaBonus (game.ArenaTeam team)
		{
			// The base is teamRank_ × LOW_MONEY, scaled by pilot count over 4. When the player has
			// an arena score, a Graph.Easing percentage from 10 to 100 lowers it. Above each
			// threshold the excess is halved, so 12000 becomes 8500. The result is rounded down to
			// a multiple of 50 with a floor of 500.
			long result = team.teamRank_ * LOW_MONEY;
			result = result * team.pilots_.Length / 4;
			if (GetArenaScore () > 0) {
				int tmp = Graph.Easing (10, 100, GetArenaScore (), team.score_, -40);
				if (tmp < 100) {
					result = result * tmp / 100;
				}
			}
			if (result > 5000) {
				result = 5000 + (result - 5000) / 2;
			}
			if (result > 10000) {
				result = 10000 + (result - 10000) / 2;
			}
			if (result > 20000) {
				result = 20000 + (result - 20000) / 2;
			}
			if (result > 50000) {
				result = 50000 + (result - 50000) / 2;
			}
			result = ClampMin (result / 50 * 50, 500);
			return result;
		}
		public int GetArenaCost (game.ArenaTeam team)
		{
			return 6;
		}

		public int GetArenaRate (game.ArenaTeam team)
		{
			// A team with fewer than 4 pilots has its score lowered by 30 per missing pilot. The
			// rate is 0 when the adjusted score is at least 50 below the player's, 2 when it is at
			// least 100 above, and 1 otherwise. A 3-pilot team scoring 1130 against 1000 adjusts
			// to 1100 and gives 2.
			int adjust = (4 - team.pilots_.Length) * 30;
			int self = GetArenaScore ();
			if (team.score_ - adjust <= self - 50) {
				return 0;
			}
			if (team.score_ - adjust >= self + 100) {
				return 2;
			}
			return 1;
		}

		public int[] GetArenaResultScores (game.ArenaTeam team, bool win)
		{
			// Returns the shared GetArenaScores_Result array, so a later call overwrites earlier
			// results. Index 0 is the player's new score. Index 1 is the opponent's, computed with
			// sides swapped, the opposite outcome, a count of 99 and 4 pilots.
			int[] result = GetArenaScores_Result;
			result[0] = GetArenaResultScore (GetArenaScore (), save_.ints[SAVEI_ARENA_COUNT], team.score_, team.pilots_.Length, win);
			result[1] = GetArenaResultScore (team.score_, 99, GetArenaScore (), 4, !win);
			return result;
		}
	}
}
