/*
 * Partial part of the game data class that combines screen drawing helpers with game state rules
 * kept in the save_ arrays. The drawing helpers render gauges, money, ammo counts, reinforce slots
 * and decorations from sprite sheets. The state rules pick the guest character once per six-hour
 * slot, track storage overflow, pack items, parts and planes into one int, and play an effect when
 * an enchant is removed. UpdateStore writes the overflow flag and its start time, and
 * GetRemainingSweepTime reads them back, so UpdateStore must run first. UnpackElementsInfo hands
 * back one shared array that every call overwrites.
 */
using System;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.util;
using game;
using data;
using form;
using java.io;
using java.util;

namespace main
{
	/// <summary>
	/// ゲームデータを保持している。
	/// </summary>
	public partial class AppData : SaveRecorder {
		public void DrawAttributeGauge(Graphics g, int x, int y, int width, int value, int max, int attribute) {
			// Each attribute owns five consecutive frames of seb 52: left cap, tiled middle, right
			// cap, and the fill strip at +3.
			int index = attribute * 5;
			int[] s = resField_.seb[52].GetSprite(index, 0);
			int front = ClampMax(width - 1, s[4]);
			g.DrawImage(resField_.img[s[1]], x, y, s[2], s[3], front, s[5]);
			resField_.DrawSeb(g, x + width - 1, y, 52, index + 2);
			int right = x + width - 1;
			// The middle frame is tiled in chunks of at most 100 px between the left cap and the
			// right edge.
			for (int i = x + front; i < right; ) {
				int back = ClampMax(100, right - i);
				s = resField_.seb[52].GetSprite(index + 1, 0);
				g.DrawImage(resField_.img[s[1]], i + s[6], y + s[7], s[2], s[3], back, s[5]);
				i += back;
			}
			x += 1;
			width -= 2;
			
			// Fill end in pixels. With x=10, width=52, value=25, max=50: x becomes 11, width 50,
			// max2 = 11+25 = 36, right = 61, so one 25 px fill strip is drawn.
			int max2 = x + value * width / max;
			for (int i = x; i < right; ) {
				int back = ClampMax(100, right - i);
				int front2 = ClampMax(100, max2 - i);
				if (front2 > 0) {
					s = resField_.seb[52].GetSprite(index + 3, 0);
					g.DrawImage(resField_.img[s[1]], i + s[6], y + s[7] + 1, s[2], s[3], front2, s[5]);
				}
				i += back;
			}
		}

		public bool CheckCalendarBonus(int bonusId) {
			// One bit per bonus id, so bonusId must be 0–31; C# masks an int shift count to five
			// bits, so 32 would hit bit 0.
			return BitUtil.Check(calendarBonus_, 1 << bonusId);
		}

		public void SetCalendarBonus(int bonusId, bool enable) {
			if (enable) {
				calendarBonus_ = BitUtil.On(calendarBonus_, 1 << bonusId);
			} else {
				calendarBonus_ = BitUtil.Off(calendarBonus_, 1 << bonusId);
			}
		}

		public long GetLastGuestCharaTime() {
			// Start of the current guest slot in the time zone saved in sysSave_.strs[9]. Hours
			// 0–5 map to 0:00, 6–17 to 6:00 and 18–23 to 18:00; at 14:25 the result is 6:00 of the
			// same day.
			java.util.JTimeZone tz = java.util.JTimeZone.GetTimeZone(sysSave_.strs[9]);
			java.util.JCalendar cal = java.util.JCalendar.GetInstance(tz);
			cal.SetTime(new java.util.JDate(GetTimeMillis()));
			int timeZoneOffset = cal.Get(java.util.JCalendar.HOUR_OF_DAY);
			if (timeZoneOffset < 6) {
				timeZoneOffset = -6;
			} else if (timeZoneOffset < 18) {
				timeZoneOffset = 6;
			} else {
				timeZoneOffset = 18;
			}
			if (timeZoneOffset < 6) {
				timeZoneOffset = 0;
			} else if (timeZoneOffset < 12) {
				timeZoneOffset = 6;
			} else if (timeZoneOffset < 18) {
				timeZoneOffset = 12;
			} else {
				timeZoneOffset = 18;
			}
			if (timeZoneOffset < 0) {
				cal.Set(java.util.JCalendar.DATE, cal.Get(java.util.JCalendar.DATE) - 1);
				timeZoneOffset += 24;
			}
			cal.Set(java.util.JCalendar.MINUTE, 0);
			cal.Set(java.util.JCalendar.SECOND, 0);
			cal.Set(java.util.JCalendar.MILLISECOND, 0);
			cal.Set(java.util.JCalendar.HOUR_OF_DAY, timeZoneOffset);
			java.util.JDate d = cal.GetTime();
			return d.GetTime();
		}

		public void UpdateGuestChara(bool force = false) {
			//ゲストキャラの状態がわるそうなら次のキャラを選出する。
			bool changed = false;
			// With force, a reselection is allowed when the current guest has no emphasis object
			// and some unlocked guest is out of the room and has flag 8.
			if (force && save_.ints[64] != -1) {
				Character cother = characters_[save_.ints[64]];
				if (SearchRoomObjectEmphasis(0, 8, new DataPack(cother)) == -1) {
					foreach (long[] examples in GUESTCHARAS) {
						if (Check(examples[1]) && !characters_[examples[0]].isRoomAppearance_ && characters_[examples[0]].Check(8)) {
							changed = true;
						}
					}
				}
			}
			long t = GetLastGuestCharaTime();
			// save_.lngs[7] holds the slot start of the last selection, so outside a forced change
			// this runs at most once per slot.
			if (save_.lngs[7] == t && save_.ints[64] != -1 && !changed) {
				return;
			}
			save_.lngs[7] = t;
			if (save_.ints[64] != -1) {
				Character cother = characters_[save_.ints[64]];
				// A guest that still has an emphasis object is kept until it is gone.
				if (SearchRoomObjectEmphasis(0, 8, new DataPack(cother)) != -1) {
					return;
				}
			}
			// Counts reselections.
			save_.ints[65]++;

			//ゲストキャラを設定
			java.util.Vector charas = new java.util.Vector();
			foreach (long[] array in GUESTCHARAS) {
				int idx = (int)array[0];
				long id = array[1];

				// Only guests whose unlock id passes Check become candidates.
				if (Check(id)) {
					charas.AddElement(characters_[idx]);
				}
			}
			//書見台になにがしか置いている人に当選チャンスを確保し、残りのキャラは登場間隔を確保。
			java.util.Vector emphasisChara = new java.util.Vector();
			int[] abc = new int[charas.Size()];
			for (int i = 0; i < charas.Size(); i++) {
				Character c = (Character)charas.ElementAt(i);
				if (SearchRoomObjectEmphasis(0, 8, new DataPack(c)) != -1) {
					emphasisChara.AddElement(c);
				}
				if (c.unGuestCount_ < 0) {
					continue;
				}
				// Weight grows with the number of reselections a character has sat out: 0 gives
				// 100, 2 gives 200. Negative counts keep weight 0, so the last pick is excluded.
				abc[i] = 100 + c.unGuestCount_ * 50;
			}
			//最も届け人登場から期間が経たれている人を選ぶ。かぶらないように選ぶ。
			Character gchara = null;
			// A character with an emphasis object wins outright, chosen uniformly; otherwise the
			// pick is weighted by abc.
			if (emphasisChara.Size() > 0) {
				int val = Util.Random(emphasisChara.Size());
				gchara = (Character)emphasisChara.ElementAt(val);
			} else {
				int val = Util.RandomChoice(abc);
				if (val != -1) {
					gchara = (Character)charas.ElementAt(val);
				}
			}
			for (int i = 0; i < charas.Size(); i++) {
				Character c = (Character)charas.ElementAt(i);
				if (c != gchara) {
					// Every character not picked ages by one, including those with negative
					// counts.
					c.unGuestCount_++;
				}
			}

			if (gchara == null) {
				//特になければ元からゲストがいるから、それを継続する。
				if (save_.ints[64] != -1) {
					Character c = characters_[save_.ints[64]];
					// -2 keeps the character out for two reselections (-2 → -1 → 0) before it is
					// weighted again.
					c.unGuestCount_ = -2;
				}
			} else {
				SetGuestChara(gchara.id_, true);
				//ただし、ゲストキャラの状態に合わせて、喜ばしいお届け物対象
				if (!gchara.isRoomAppearance_ && gchara.Check(8)) {
					AddRoomObjectEmphasis(0, 8, new DataPack(gchara));
				}
				gchara.unGuestCount_ = -2;
			}
		}
		
		public void DrawPowerupGauge(Graphics g, int x, int y, int width, Character chara, int statusId) {
			int value = chara.powerupGauge_[statusId];
			// The stored gauge value is on a scale of 100 per point of cost.
			int max = chara.GetPowerupCost(statusId) * 100;
			DrawPowerupGauge(g, x, y, width, value, max);
		}
		
		public void DrawPowerupGauge(Graphics g, int x, int y, int width, int value, int max) {
			resCom_.DrawSeb(g, x - 1, y, RESCOM_POWERUP_GAUGE, 0);
			resCom_.DrawSeb(g, x + width, y, RESCOM_POWERUP_GAUGE, 2);
			// The end caps are drawn even at zero width; the body and fill are not.
			if (width <= 0) {
				return;
			}
			DrawSebRepeat(g, resCom_, x, y, RESCOM_POWERUP_GAUGE, 1, width);
			DrawSebRepeat(g, resCom_, x, y + 1, RESCOM_POWERUP_GAUGE, 3, value * width / max);
		}

		public void DrawLaboMessage(Graphics g, int x, int y, game.room.HangarFloor labo) {
			if (labo != null && labo.laboTask_.type_ != -1) {
				int rate = labo.laboTask_.GetProgressRatio();
				resGame_.DrawSeb(g, x - 40, y - 46, 73, 0);
				// rate is a percentage; it is scaled to the 0–1000 range passed as max, so 40%
				// becomes 400.
				DrawSeb(g, x - 40 + 1, y - 46 + 1, resGame_.seb[73], resGame_.img, 1, rate * 1000 / 100, 1000);
				DrawNumTime(g, x + 5 + 4 + 10, y - 46, labo.laboTask_.GetRemainingTime(), 4);
				resHangar_.DrawSeb(g, x, y - 35, 22);

				int iconIdx = -1;
				// Only task types 3 and 4 have an icon, at frames 0 and 1 of seb 47.
				if (labo.laboTask_.type_ == 3) {
					iconIdx = 0;
				}
				if (labo.laboTask_.type_ == 4) {
					iconIdx = 1;
				}
				if (iconIdx != -1) {
					resHangar_.DrawSebAnchor(g, x, y - 35 + 6, 47, iconIdx, 2);
				}
			}
		}

		public void DrawBuildMessage(Graphics g, int x, int y, game.room.HangarFloor floor) {
			if (floor != null && floor.state_ == 1) {
				long remainingTime = floor.buildTimeLength_ - (GetTimeMillis() - floor.buildTimeBegin_);
				// With length 600000 ms and 150000 ms elapsed, remaining is 450000 and rate is 100
				// - 75 = 25.
				int rate = (int) (100L - remainingTime * 100L / floor.buildTimeLength_);
				resGame_.DrawSeb(g, x - 40, y - 46, 73, 0);
				DrawSeb(g, x - 40 + 1, y - 46 + 1, resGame_.seb[73], resGame_.img, 1, rate * 1000 / 100, 1000);
				DrawNumTime(g, x + 5 + 4 + 10, y - 46, remainingTime, 4);
				resHangar_.DrawSeb(g, x, y - 35, 22);
				string str = floor.GetData().name_;
				g.SetColor(0, 0, 0);
				g.DrawText(str, x - 45, y - 35 + 6, 90, 2);
			}
		}
		
		public int GetStoreItemNum() {
			// Each part counts as one unit; for items, only stock of data flagged 512 counts.
			int num = parts_.Size();
			for (int i = 0; i < itemData_.Length; i++) {
				if (itemData_[i] == null || !itemData_[i].Check(512)) {
					continue;
				}
				for (int j = 0; j < itemTable_[i].Length; j++) {
					num += (int) itemTable_[i][j].GetStock();
				}
			}
			return num;
		}
		
		public int GetStoreItemMax() {
			int storeItemMax = 0;
			for (int x = 0; x < hangar_.floors_.Length; x++) {
				for (int y = 0; y < hangar_.floors_[x].Length; y++) {
					game.room.HangarFloor f = hangar_.floors_[x][y];
					// Only finished floors (state 0) whose data has flag 0x4 add data_[0][0] to
					// capacity.
					if (f == null || f.state_ != 0) {
						continue;
					}
					FloorData c = f.GetData();
					if (c.Check(0x4)) {
						storeItemMax += c.data_[0][0];
					}
				}
			}
			return storeItemMax;
		}
		
		public bool UpdateStore() {
			bool p = false;
			// ints[67] holds the stored count, ints[68] the capacity and ints[69] the overflow
			// flag.
			save_.ints[67] = GetStoreItemNum();
			save_.ints[68] = GetStoreItemMax();
			// Returns true only on the step into overflow, which also stamps save_.lngs[8] as the
			// sweep start.
			if (save_.ints[69] == 0 && save_.ints[67] > save_.ints[68]) {
				save_.ints[69] = 1;
				save_.lngs[8] = GetTimeMillis();
				p = true;
			}
			if (save_.ints[69] == 1 && save_.ints[67] <= save_.ints[68]) {
				save_.ints[69] = 0;
			}
			// Rebuilt on each call; left empty when storage fits.
			overflowGoods_.RemoveAllElements();
			if (save_.ints[67] > save_.ints[68]) {
				java.util.Vector v = new java.util.Vector();
				for (int i = 0; i < itemData_.Length; i++) {
					ItemData d = itemData_[i];
					if (d == null || !d.Check(512)) {
						continue;
					}
					for (int j = 0; j < itemTable_[d.id_].Length; j++) {
						Item ss = itemTable_[d.id_][j];
						if (ss.GetStock() <= 0) {
							continue;
						}
						// Lower scores are discarded first. Rank dominates, then price in
						// hundreds. Items outside category 2 and the item in ints[117] get
						// 1000000000 so they sort to the end.
						int point = ss.GetRank() * 10000000 + (int) ss.GetPurchasePrice() / 100;
						if (ss.GetCategoryId() != 2) {
							point = 1000000000;
						}
						if (ss.id_ == save_.ints[117]) {
							point = 1000000000;
						}
						v.AddElement(new int[] {ss.id_, point});
					}
				}
				for (int i = 0; i < parts_.Size(); i++) {
					Parts part = (Parts) parts_.ElementAt(i);
					int point = part.GetData().GetValue() * 10000000 + (int) (part.GetPurchasePrice() / 100);
					for (int x = 0; x < hangar_.floors_.Length; x++) {
						for (int y = 0; y < hangar_.floors_[x].Length; y++) {
							if (hangar_.floors_[x][y] != null && hangar_.floors_[x][y].laboTask_ != null) {
								game.room.LaboTask tk = hangar_.floors_[x][y].laboTask_;
								if (tk.type_ != -1 && tk.target_.data_ == part) {
									// A part that is the target of an active labo task gets the
									// highest possible score.
									point = int.MaxValue;
								}
							}
						}
					}
					// Parts are keyed 1000 + index to tell them from item ids, so item
					// ids must stay below 1000.
					v.AddElement(new int[] {1000 + i, point});
				}
				// Bubble sort by score, ascending.
				for (int i = 0; i < v.Size() - 1; i++) {
					for (int j = v.Size() - 1; j > i; j--) {
						int[] prev = (int[]) v.ElementAt(j - 1);
						int[] cur = (int[]) v.ElementAt(j);
						if (prev[1] > cur[1]) {
							Util.ArrayChange(v, j - 1, j);
						}
					}
				}
				// With count 105 and capacity 100, num is 5. An item with stock 3 takes 3, a part
				// takes 1, and an item with stock 4 takes the last 1.
				int num = save_.ints[67] - save_.ints[68];
				for (int i = 0; i < v.Size(); i++) {
					int[] data = (int[]) v.ElementAt(i);
					Item w = null;
					Parts x = null;
					if (data[0] < 1000) {
						w = items_[data[0]];
					} else {
						x = (Parts) parts_.ElementAt(data[0] - 1000);
					}
					int count = 0;
					if (w != null) {
						count = (int) ClampMax(w.GetStock(), num);
					} else {
						count = 1;
					}
					DataPack dt = new DataPack();
					if (w != null) {
						// The overflow entry holds a copy of the item, and its option carries the
						// count.
						dt.Init(new Item(w));
					} else {
						dt.Init(x);
					}
					dt.SetOption(count);
					overflowGoods_.AddElement(dt);
					num -= count;
					if (num <= 0) {
						break;
					}
				}
			}
			return p;
		}
		
		public void DrawMoney(Graphics g, int x, int y, int value) {
			// Defaults: anchor 17, frame set 23, yen mark shown.
			DrawMoney(g, x, y, value, 17, 23);
		}

		public int DrawMoney(Graphics g, int x, int y, int value, int anchor) {
			return DrawMoney(g, x, y, value, anchor, 23);
		}
		
		public int DrawMoney(Graphics g, int x, int y, int value, int anchor, int seb) {
			return DrawMoney(g, x, y, value, anchor, seb, true);
		}
		
		public int DrawMoney(Graphics g, int x, int y, int value, int anchor, int seb, bool yenMark) {
			int num = 0;
			if (yenMark) {
				num = 9;
			}
			int len = 0;
			int strcnt = 0;
			int num2 = value;
			// Digits are collected lowest first, with a comma code after each group of three. A
			// value of 0 gives no digits, and only the yen mark is drawn.
			while (num2 != 0) {
				if (len > 0 && len % 3 == 0) {
					drawMoney_tmp1[strcnt++] = 44;
				}
				drawMoney_tmp1[strcnt] = 48 + num2 % 10;
				num2 /= 10;
				len++;
				strcnt++;
			}
			for (int i = 0; i < strcnt; i++) {
				// Reversal gives reading order: 1234567 becomes "1,234,567".
				drawMoney_tmp2[i] = drawMoney_tmp1[strcnt - i - 1];
			}
			// Commas take no width: 9 px for the mark plus 8 px per digit, so 1234567 spans 65 px.
			num += len * 8;
			// Anchor bits are tested in order and only the first match applies: 2 centres, 4
			// right-aligns, 32 raises by 5, 64 raises by 10.
			if ((anchor & 2) != 0) {
				x -= num / 2;
			} else if ((anchor & 4) != 0) {
				x -= num;
			} else if ((anchor & 32) != 0) {
				y -= 5;
			} else if ((anchor & 64) != 0) {
				y -= 10;
			}
			if (yenMark) {
				resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, 11);
				x += 11;
			}
			// Returns the x where the digits begin, after the yen mark.
			int result = x;
			bool check = false;
			for (int i = 0; i < strcnt; i++) {
				char c = (char) drawMoney_tmp2[i];
				if (c == ',') {
					check = true;
				} else {
					resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, c - 48);
					// A comma is drawn as frame 10, 2 px left of the digit that follows it.
					if (check) {
						resCom_.seb[seb].DrawFrame(g, x - 2, y, resCom_.img, 10);
						check = false;
					}
					x += 8;
				}
			}
			return result;
		}

		public int DrawArmsShotNum(Graphics g, int x, int y, int shots) {
			return DrawArmsShotNum(g, x, y, shots, 17);
		}

		public int DrawArmsShotNum(Graphics g, int x, int y, int shots, int anchor) {
			g.BeginLocalCoordination(ref x, ref y);

			// Fixed box of 14 × 12: a 6 px icon plus one 8 px digit.
			int w = 2 + 4;
			w += 8;

			int[] r = Graphics.GetAnchorPosition(x, y, w, 12, anchor);

			resCom_.DrawSeb(g, r[0], r[1], 39, 10);

			r[0] += 6;
			if (shots < 10) {
				DrawNumImage(g, 39, shots, r[0], r[1]);
			} else {
				// Counts of ten or more use pre-drawn frames: 12 shots uses frame 22.
				resCom_.DrawSeb(g, r[0], r[1], 39, 20 + shots - 10);
			}

			g.EndLocalCoordination();

			return w;
		}

		public static long GetRandomTime(int[] hours) {
			// hours[0] hours plus, when a second bound is given, a random number of minutes drawn
			// over the span ({2, 4} draws over 120), all scaled by 1000.
			long time = hours[0] * 60 * 60 * 1000;
			int rnd = 0;
			// A single bound gives a fixed time. If the second bound is not above the first, the
			// random part is skipped.
			if (1 < hours.Length) {
				rnd = (hours[1] - hours[0]) * 60;
			}
			if (rnd > 0) {
				time += Util.Random(rnd) * 60 * 1000;
			}
			return time;
		}

		public void DrawWorkInfo(Graphics g, int x, int y, game.room.HangarFloor floor) {
			DrawWorkInfo(g, x, y, floor, 17);
		}

		public void DrawWorkInfo(Graphics g, int x, int y, game.room.HangarFloor floor, int anchor) {
			// The 47 × 16 box is anchored; the icon takes its left part and the 26 px gauge starts
			// 21 px in.
			int[] po = Graphics.GetAnchorPosition(x, y, 47, 16, anchor);
			x = po[0];
			y = po[1];
			if (floor.state_ == 1) {
				// Build progress is clamped to 0–100 percent of elapsed over total build time.
				int tg = (int) Clamp((GetTimeMillis() - floor.buildTimeBegin_) * 100 / floor.buildTimeLength_, 0, 100);
				resGame_.DrawSeb(g, x, y, 55, floor.GetWorkIcon());
				int p = x + 21;
				int q = y + 8;
				DrawWorkGauge(g, p, q, 26, tg, 100);
			} else if (floor.laboTask_.type_ != -1) {
				int tg = floor.laboTask_.GetProgressRatio();
				resGame_.DrawSeb(g, x, y, 55, floor.GetWorkIcon());
				int p = x + 21;
				int q = y + 8;
				DrawWorkGauge(g, p, q, 26, tg, 100);
			}
		}
		
		public void DrawWorkGauge(Graphics g, int x, int y, int width, int value, int max) {
			// The caps take 2 px each, so width 26 leaves 22 px; value 50 of 100 fills 11.
			int size = width - 4;
			resGame_.DrawSeb(g, x, y, 56, 0);
			DrawSebRepeat(g, resGame_, x + 2, y, 56, 1, size);
			resGame_.DrawSeb(g, x + width - 2, y, 56, 2);
			// A max of zero or less draws only the empty frame.
			if (0 < max) {
				size = value * size / max;
				if (0 < size) {
					DrawSebRepeat(g, resGame_, x + 2, y + 2, 56, 3, size);
				}
			}
		}
		
		public long GetRemainingSweepTime() {
			// Six hours (21600000 ms) from the overflow start stamped by UpdateStore, never below
			// 0.
			long ms = 21600000 - (GetTimeMillis() - save_.lngs[8]);
			return ClampMin(ms, 0);
		}

		public void DrawReinforceSlot(Graphics g, int x, int y, Parts.ReinforceSlot slot) {
			if (slot.bonus_ > 0) {
				// Glow tier by bonus: 10 → 60, 45 → 64, 80 and above → 72. The loop counter flips
				// the frame between the pair every two ticks.
				int idx = 60 + Clamp(slot.bonus_ / 20 - 1, 0, 3) * 4;
				resCom_.DrawSeb(g, x + 7, y + 14, 156, idx + FormManager.GetInstance().loopCounter_ / 2 % 2);
			}
			if (slot.bonus_ > 0) {
				g.SetRenderMode(1, 128, 128);
			}
			// Frame 0+type marks an empty slot and 10+type a filled one. A positive bonus tints
			// the frame, and a negative one tints the material below.
			resCom_.DrawSeb(g, x, y, 85, (slot.itemId_ == -1 ? 0 : 10) + slot.type_);
			if (slot.bonus_ > 0) {
				g.SetRenderMode();
			}
			
			if (slot.bonus_ < 0) {
				g.SetRenderMode(0, 128, 0);
			}
			DrawReinforceMaterial(g, x, y, slot, slot.itemId_, slot.quality_);
			if (slot.bonus_ < 0) {
				g.SetRenderMode();
			}
		}

		public void DrawReinforceSlot(Graphics g, int x, int y, Parts.ReinforceSlot slot, Item item) {
			if (item != null) {
				DrawReinforceSlot(g, x, y, slot, item.GetItemId(), item.GetQuality());
			} else {
				DrawReinforceSlot(g, x, y, slot, -1, 0);
			}
		}

		public void DrawReinforceMaterial(Graphics g, int x, int y, Parts.ReinforceSlot slot, Item item) {
			if (item != null) {
				DrawReinforceMaterial(g, x, y, slot, item.GetItemId(), item.GetQuality());
			} else {
				DrawReinforceMaterial(g, x, y, slot, -1, 0);
			}
		}

		public void DrawReinforceSlot(Graphics g, int x, int y, Parts.ReinforceSlot slot, int itemId, int quality) {
			resCom_.DrawSeb(g, x, y, 85, (itemId == -1 ? 0 : 10) + slot.type_);
			DrawReinforceMaterial(g, x, y, slot, itemId, quality);
		}

		public void DrawReinforceMaterial(Graphics g, int x, int y, Parts.ReinforceSlot slot, int itemId, int quality) {
			// -1 means an empty slot; nothing is drawn.
			if (itemId == -1) {
				return;
			}
			ItemData d = itemData_[itemId];
			if (slot.type_ == 0) {
				resCom_.DrawSeb(g, x, y, 9, d.icon_);
			} else {
				// Non-zero slot types clip the icon to the shape of frame 20 of seb 85.
				g.SetFigureClipBegin(true);
				resCom_.DrawSeb(g, x, y, 85, 20);
				g.SetFigureClipEnd();
				resCom_.DrawSeb(g, x, y, 9, d.icon_);
				g.ClearFigureClip();
			}
		}

		public bool DelEnchant(game.Fighter fighter, int skillId) {
			// Removes only the first enchant with a matching skill.
			for (int i = 0; i < fighter.enchants_.Size(); i++) {
				game.Fighter.Enchant et = (game.Fighter.Enchant) fighter.enchants_.ElementAt(i);
				if (et.skillId_ == skillId) {
					return DelEnchant(fighter, et);
				}
			}
			return false;
		}

		public bool DelEnchant(game.Fighter fighter, game.Fighter.Enchant enchant) {
			bool e = fighter.DelEnchant(enchant);
			// The effect plays only after the fighter has removed the enchant.
			if (!e) {
				return e;
			}
			FormManager fm = FormManager.GetInstance();
			int a, b, c, cc, d;
			game.field.FieldUnit baseUnit = fighter.unit_;
			game.Fighter rfighter = fighter;//こっちが編集される
			game.field.Viewport v = null;
			if (fm.GetCurrentForm() == frmField_) {
				FieldForm fbmf = frmField_;
				StatusBox e3 = baseUnit.GetStatusBox();
				a = e3.x_ + e3.GetWidth() / 2;
				b = e3.GetHeight() / 2;
				// On the field, the effect sits at the centre of the unit's status box. A null
				// render fighter shows the automatic speech bubble.
				c = 0;
				cc = 200000;
				d = c - 27;
				v = fbmf.viewScreen_;
				rfighter = null;//自動吹き出しを表示
			} else {
				BattleForm iii = frmBattle_;
				rfighter = iii.GetRenderFighter(baseUnit);
				int[] effectPos = iii.GetEffectPosition(baseUnit);
				if (effectPos == null) {
					// With no effect position the enchant is still removed and true is returned,
					// but no effect plays.
					return true;
				}
				a = effectPos[0];
				b = effectPos[1];
				c = effectPos[2];
				cc = effectPos[3];
				d = c - 27;
				v = iii.GetEffectView(baseUnit);
				if (iii.state_ == 5) {
					// In battle state 5, d is pushed 10000 above c.
					d = c - 10000;
				} else if (baseUnit.GetGroupType() == 1) {
					effectPos = baseUnit.token_.GetFukidashiPosition();
					a = effectPos[0];
					b = effectPos[1];
					c = effectPos[2];
					effectPos = iii.GetBattleMapUnitPosition(baseUnit);
					d = b - iii.unitCells_[baseUnit.index_][1] - BattleForm.CELL_H;
				} else if (iii.activeUnit_ == baseUnit) {
					effectPos = baseUnit.fighter_.GetFukidashiPosition();
					a = effectPos[0];
					b = effectPos[1];
					c = effectPos[2] - 10;
					d = c - 60;
				}
			}
			
			int skillId = -1;
			if (enchant.skillId_ != -1) {
				skillId = enchant.skillId_;
			} else if (enchant.itemId_ != -1) {
				// Item enchants are reported as 1000 + item id; -1 if neither id is set.
				skillId = 1000 + enchant.itemId_;
			}
			AddEffectEnchantLost(v, rfighter, a, b, c, cc, skillId, d, 0f, 0, 0);
			return true;
		}

		public int GetStaminaRatio() {
			return 100;
		}
		public void SetUpdateStore(bool enable) {
			updateStoreEnable_ = enable;
			// Enabling recomputes storage at once, so the counts and overflow list are current.
			if (enable) {
				UpdateStore();
			}
		}

		public DataPack UnpackElements(int value) {
			// Items take only a quality. Parts also take an attribute. For all three kinds, -1
			// leaves the field unset.
			int[] info = UnpackElementsInfo(value);
			if (info == null) {
				return null;
			}
			if (info[0] == 0) {
				Item item = new Item(itemData_[info[3]]);
				if (info[2] != -1) {
					item.SetQuality(info[2]);
				}
				return new DataPack(item);
			}
			if (info[0] == 1) {
				Parts parts = new Parts(partsData_[info[3]]);
				if (info[2] != -1) {
					parts.SetQuality(info[2]);
				}
				if (info[1] != -1) {
					parts.SetAttribute(info[1], true);
				}
				return new DataPack(parts);
			}
			if (info[0] == 2) {
				Airplane plane = new Airplane(airplaneData_[info[3]]);
				if (info[2] != -1) {
					plane.SetQuality(info[2]);
				}
				return new DataPack(plane);
			}
			return null;
		}

		public int PackElements(DataPack data) {
			if (data.type_ == 10) {
				Item item = data.GetItem();
				// Layout: bits 24–27 hold kind+1 (1 item, 2 part, 3 plane), 20–23 attribute+1,
				// 16–19 quality+1 and the low 16 bits the data id. Quality and attribute must stay
				// in 0–14 to round-trip through four bits.
				return 0x1000000 | (sbyte) (item.GetQuality() + 1) << 16 | item.GetItemId();
			}
			if (data.type_ == 0) {
				Parts parts = data.GetParts();
				return 0x2000000 | (sbyte) (parts.attribute_ + 1) << 20 | (sbyte) (parts.quality_ + 1) << 16 | parts.modelId_;
			}
			if (data.type_ == 2) {
				Airplane plane = data.GetPlane();
				return 0x3000000 | (sbyte) (plane.quality_ + 1) << 16 | plane.modelId_;
			}
			// -1 is also the value UnpackElementsInfo treats as empty.
			return -1;
		}

		public DataPack UnpackElements(int value, int randomQualityBonus, int randomAttributePriority) {
			return UnpackElements(value, randomQualityBonus, randomAttributePriority, -1);
		}

		public DataPack UnpackElements(int value, int randomQualityBonus, int randomAttributePriority, int randomAttributeRatio) {
			int[] info = UnpackElementsInfo(value);
			if (info == null) {
				return null;
			}
			if (info[0] == 0) {
				Item item = new Item(itemData_[info[3]]);
				if (info[2] != -1) {
					item.SetQuality(info[2]);
				}
				return new DataPack(item);
			}
			if (info[0] == 1) {
				Parts parts = new Parts(partsData_[info[3]]);
				if (info[2] != -1) {
					parts.SetQuality(info[2]);
				} else {
					// Unspecified quality is rolled for parts and planes; items keep their
					// default.
					parts.SetRandomQuality(randomQualityBonus);
				}
				if (info[1] != -1) {
					parts.SetAttribute(info[1], true);
				} else if (randomAttributeRatio != -1) {
					parts.SetRandomAttribute(randomAttributePriority, randomAttributeRatio);
				} else {
					parts.SetRandomAttribute(randomAttributePriority);
				}
				return new DataPack(parts);
			}
			if (info[0] == 2) {
				Airplane plane = new Airplane(airplaneData_[info[3]]);
				if (info[2] != -1) {
					plane.SetQuality(info[2]);
				} else {
					plane.SetRandomQuality(randomQualityBonus);
				}
				return new DataPack(plane);
			}
			return null;
		}

		public int[] UnpackElementsInfo(int value) {
			if (value == -1) {
				return null;
			}
			// The same array is returned every call, so a caller must copy it before unpacking
			// again. 0x02130005 gives kind 1 (part), attribute 0, quality 2, id 5.
			int[] info = _unpackElements_result;
			info[0] = (value >> 24 & 0xF) - 1;
			info[1] = (value >> 20 & 0xF) - 1;
			info[2] = (value >> 16 & 0xF) - 1;
			info[3] = value & 0xFFFF;
			return info;
		}

		public int GetAcquireDecorations() {
			int total = 0;
			for (int i = 0; i < decorationData_.Length; i++) {
				if (decorationData_[i] != null) {
					total += decorationData_[i].acquireRank_;
				}
			}
			return total;
		}

		public void UpdateAcquireDecoration() {
			// Decoration terms are updated only when FLAG_QUEST is set and ints[80] is positive;
			// CheckAcquireDecoration uses the same gate.
			if (!Check(FLAG_QUEST) || save_.ints[80] <= 0) {
				return;
			}
			for (int i = 0; i < decorationData_.Length; i++) {
				DecorationData deco = decorationData_[i];
				if (deco != null) {
					deco.UpdateAcquireTerms();
				}
			}
		}

		public bool CheckAcquireDecoration() {
			if (!Check(FLAG_QUEST) || save_.ints[80] <= 0) {
				return false;
			}
			for (int i = 0; i < decorationData_.Length; i++) {
				DecorationData deco = decorationData_[i];
				if (deco != null && deco.acquireOk_) {
					return true;
				}
			}
			return false;
		}

		public void DrawDecoration(Graphics g, int x, int y, DecorationData deco, int rank) {
			DrawDecoration(g, x, y, deco, rank, false, -1);
		}

		public void DrawDecoration(Graphics g, int x, int y, DecorationData deco, int rank, bool ribbon) {
			DrawDecoration(g, x, y, deco, rank, ribbon, -1);
		}

		public void DrawDecoration(Graphics g, int x, int y, DecorationData deco, int rank, bool ribbon, int shineFrame) {
			g.BeginLocalCoordination(ref x, ref y);
			try {
				// Rank picks the image, clamped to the list: rank 5 with three images uses index
				// 2, and rank 0 uses index 0 with no shine or ribbon.
				int image = deco.images_[Clamp(rank - 1, 0, deco.images_.Length - 1)];
				if (rank == 0) {
					shineFrame = -1;
				}
				if (ribbon && rank > 0) {
					resDeco_.DrawSeb(g, x, y, 1, image);
				}
				DrawSebShine(g, x, y, resDeco_.seb[0], image, shineFrame, 1f);
			} finally {
				g.EndLocalCoordination();
			}
		}

		public void DrawSebShine(Graphics g, float x, float y, Seb seb, int frame, int shineFrame, float shineScale = 1f) {
			ResourceManager rm = seb.GetManager();
			g.BeginLocalCoordination(ref x, ref y);
			seb.DrawFrame(g, x, y, rm.img, frame);
			if (shineFrame >= 0) {
				short[] rect = seb.GetBoundingRect(frame);
				int rectWidth = rect[2];
				// The shine band advances step px per frame over a 40-frame cycle. With width 100,
				// step is 5; at shineFrame 43 the band starts at 15 and spans 5 px.
				int step = ClampMin(rectWidth / 20, 2);
				foreach (int[] s in seb.GetSprites(frame)) {
					if (s[1] < 0) {
						continue;
					}
					int begin = shineFrame % 40 * step;
					int end = Clamp(begin + (int)(step * shineScale), 0, s[4] - 1);
					if (begin < 0) {
						begin = 0;
					}
					int len = end - begin;
					if (len > 0) {
						// The band is drawn additively and the mode is then set back.
						g.SetRenderMode(1, 255, 255);
						g.DrawImage(rm.img[s[1]], x + s[6] + begin, y + s[7], s[2] + begin, s[3], len, s[5]);
						g.SetRenderMode(0, 255, 0);
					}
				}
			}
			g.EndLocalCoordination();
		}

		public void DrawDecoCase(Graphics g, int x, int y, int height, bool front) {
			int caseWidth = 108;
			int top = y;
			if (!front) {
				resDeco_.DrawSeb(g, x, y, 2, 0);
			}
			// Bottom frame takes 25 px and the top 61 px. For y=0 and height 200, the body is
			// tiled in strips of 45, 45 and 24 to reach 175.
			int bottom = y + height - 25;
			y = ClampMax(y + 61, bottom);
			while (y < bottom) {
				int h = ClampMax(45, bottom - y);
				// The back pass draws the top and body. The front pass walks the same heights so
				// its bottom frame and side pieces land at the same y.
				if (!front) {
					foreach (int[] s in resDeco_.seb[2].GetSprites(1)) {
						g.DrawImage(resDeco_.img[s[1]], x + s[6], y + s[7], s[2], s[3], s[4], h);
					}
				}
				y += h;
			}
			if (front) {
				resDeco_.DrawSeb(g, x, y, 2, 2);
				g.SetRenderMode(1, 128, 255);
				resDeco_.DrawSeb(g, x, top, 3, 0);
				resDeco_.DrawSeb(g, x + caseWidth, y, 3, 1);
				g.SetRenderMode();
			}
		}
	}
}
