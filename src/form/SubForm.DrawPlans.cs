/*
 * Draws one frame of a sub-form whose layout is chosen by type_. The screens are a status-point
 * allocation plan, an animated training scene, a lunch list, a fighter status page, the adventure
 * or arena team plan, and a news window; any other type goes to _draw5. Each branch calls
 * DrawWindow and reads the returned pos array, used here as top [6], right [7], bottom [8], left
 * [9], width [10] and height [11]. While drawing, it registers touch areas with
 * surface.GameView.AddTouch. Those ids are mostly 0x20000 or 0xF0000 combined with a row or slot
 * index. It reads state held by the class, such as list1_, qlist1_, select_, selects_, mode_ and
 * frame_, and writes some positions back into qlist2_, qlist3_ and value1_.
 */
namespace form {
  using System;
  using kairo;
  using game;
  using data;
  using main;

  using kairo.unity.ui;
  using kairo.unity.surface;
  using kairo.unity.util;
  using kairo.unity.graph;

  using java.util;

  public partial class SubForm : MyFormBase, java.lang.JRunnable {
	/// <summary>
	/// Each branch draws its whole window for the current frame and registers its touch areas as it
	/// goes, so the touch layout always matches what was just drawn.
	/// </summary>
	private void _draw4b(Graphics g) {
		if (type_ == TYPE_POWERUP_CHARA_PLAN) {
			// Window height grows by 2 for each main status. Rows below start at pos[6]+8 and are
			// spaced h=21 apart.
			int[] pos = DrawWindow(g, 218, 161 + data.Character.MAIN_STATUS.Length * 2,
				LT("特別指導"), 8, 24, 21, 4);
			int x = pos[9] + 10;
			int my = GetBoxHeaderY(pos[6]);
			my = GetBoxHeaderY(pos[6]);
			x = pos[9] + 8;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("鍛えたい能力へ割り振りましょう"), 120, my, 2);
			int tx = pos[6] + 8;
			int ox = pos[9] + 10;
			int h = 21;
			// The divider at sx=140 splits each row. Icon, name, current value, gauge and assigned
			// value sit to its left; the allocation counter and its arrows sit to its right.
			int sx = 140;
			g.SetColor(AppData.COLOR_LINE);
			g.DrawLine(sx, pos[6] + 4, sx, pos[8] - 5, 1);
			for (int i = 0; i < data.Character.MAIN_STATUS.Length; ++i) {
				int item = data.Character.MAIN_STATUS[i];
				// The gauge runs from ox to sx-8, so it stops just short of the divider line.
				apdat_.DrawPowerupGauge(g, ox, tx + 12 + 1, sx - 8 - ox, chara_, item);
				apdat_.resCom_.DrawSeb(g, (float)ox, (float)(tx - 1), 86, data.Character.STATUSICONS[item]);
				g.SetColor(60, 100, 200);
				g.DrawString(data.Character.STATUSNAME[item], ox + 18, tx);
				apdat_.DrawNumImage(g, 35, chara_.GetStatus(item), ox + 77, tx + 1, 0, 4);
				apdat_.DrawNumImage(g, 167, chara_.powerupStatus_[item], sx - 8, tx + 4, 0, 4);
				int x2 = 28;
				// The counter box is x2=28 wide and ends 18 px inside the right edge. For example,
				// pos[7]=228 gives px=182, a box spanning 182..210, and the value centred at 196.
				int px = pos[7] - 18 - x2;
				int py = tx + 3;

				if (select_ == i) {
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(px, py - 1, x2, 14);
				}
				apdat_.resCom_.DrawSebAnchor(g, sx + 8, py, 106, 0);
				// list1_ is indexed by status id, not by row. The left arrow appears only once
				// points are assigned to this status, and it wobbles one pixel every 5 frames
				// through loopCounter_/5%2.
				if (0 < list1_[item]) {
					surface.GameView.AddTouch(g, 27, px - 2 - loopCounter_ / 5 % 2, py + 5, apdat_.resCom_.seb[44], 0, 0x20000 | i);
				}
				// The right arrow appears only while save value ints[15] is above zero. Both
				// arrows put the row index i in the low bits of 0x20000|i, which lets a touch
				// identify its row.
				if (0 < apdat_.save_.ints[15]) {
					surface.GameView.AddTouch(g, 28, px + x2 + 2 + loopCounter_ / 5 % 2, py + 5, apdat_.resCom_.seb[44], 1, 0x20000 | i);
				}
				apdat_.DrawNumImage(g, 38, list1_[item], px + x2 / 2, py, 0, 2);
				tx += h;
			}
			my = GetBoxFooterY(pos[8]);
			apdat_.DrawResident(g, pos[9] + 1, my + 14, 2, loopCounter_ / 11 % 2, apdat_.characters_[11]);
			apdat_.DrawHuman(g, pos[7] - 1, my + 14, 3, apdat_.GetBodyFrame(3, loopCounter_), chara_, 0, 0, -1);
			// Total of all allocations. When it is zero, the start command is drawn grey and gets
			// no touch area, so it cannot be pressed. Selection index 8 stands for that command.
			int sum = 0;
			for (int i = 0; i < list1_.Length; ++i) {
				sum += list1_[i];
			}
			if (sum == 0) {
				g.SetColor(128, 128, 128);
			} else {
				g.SetColor(30, 30, 30);
			}
			int[] xy = DrawCommand(g, LT("スタート"), 120, my, 2, select_ == 8, 5, select_ == 8);
			if (sum > 0) {
				surface.GameView.AddTouch(g, 2, xy[0], xy[1], xy[2], xy[3],
					0x20000 | 8, TouchOption.Create(2));
			}
		} else if (type_ == TYPE_POWERUP_CHARA_EXEC) {
			// The training scene draws nothing unless this form is topmost.
			if (apdat_.IsTopForm(this) == false) {
				return;
			}

			int[] pos = DrawWindow(g, 218, 186, LT("特別指導"), 8, 8, 8, 0);
			int x = pos[9] + 10;
			int my = GetBoxHeaderY(pos[6]);
			my = GetBoxHeaderY(pos[6]);
			x = pos[9] + 10;

			// 背景
			int bgX = pos[9];
			int bgY = pos[6];
			int bgW = pos[10];
			int bgH = 80;
			// The clip limits everything to an 80-px strip, so tiled layers that start left of bgX
			// or run past the right edge are cut off.
			g.SetClip(bgX, bgY, bgW, bgH);
			int groundY = bgY + bgH + 176;
			// list1_[0] is the scroll distance that shifts the ground and the background layers.
			int scroll = list1_[0];
			int sebW = apdat_.resRunway_.seb[0].GetBoundingRect(0)[2];
			int dx;
			int dy;
			for (dx = bgX; dx < bgX + bgW; dx += sebW) {
				apdat_.resRunway_.DrawSeb(g, dx, bgY + bgH, 0, 0);
			}
			sebW = apdat_.resRunway_.seb[3].GetBoundingRect(0)[2];
			int layerBase = 67;
			// Starting one tile left of bgX - scroll % sebW keeps the strip covered at any scroll.
			// For example, sebW=64 and scroll=100 give 100%64=36, so the first tile starts at
			// bgX-100.
			for (dx = bgX - scroll % sebW - sebW; dx < bgX + bgW; dx += sebW) {
				apdat_.resRunway_.DrawSeb(g, dx, groundY, 3, 0);
			}
			// Layers further back move slower. The offset is scroll * speed / 100, so a
			// layer with speed 50 moves at half the ground rate, and
			// layers 0 to 2 are also raised to sit higher in the scene.
			for (int layer = 0; layer < 5; ++layer) {
				int speed = 100;
				dy = groundY - layerBase;
				if (layer == 0) {
					speed = 20;
					dy -= 52;
				} else if (layer == 1) {
					speed = 25;
					dy -= 40;
				} else if (layer == 2) {
					speed = 50;
					dy -= 20;
				} else if (layer == 3) {
					speed = 50;
					dy -= 20;
				} else if (layer == 4) {
					speed = 100;
				}
				// Adding 40 to layer 3's step leaves a 40-px gap between its repeated copies.
				sebW = apdat_.resRunway_.seb[4].GetBoundingRect(layer)[2];
				if (layer == 3) {
					sebW += 40;
				}
				// The multiplication happens before the integer division. For example, scroll=200,
				// speed=25 and sebW=80 give 5000/100=50 and 50%80=50, so drawing starts at
				// bgX-130.
				for (dx = bgX - scroll * speed / 100 % sebW - sebW; dx < bgX + bgW; dx += sebW) {
					apdat_.resRunway_.DrawSeb(g, dx, dy, 4, layer);
				}
			}

			// キャラと的
			int charaX = 120 + list1_[1];
			int targetX = 120 + list1_[2];
			int gain = list1_[3];
			int targetY = bgY + bgH - 5;
			apdat_.resGame_.DrawSeb(g, targetX, targetY, list2_[3], list2_[4]);
			int charaY = bgY + bgH - 5;
			apdat_.DrawHuman(g, charaX, charaY, list2_[0], list2_[1], chara_, 0, 0, -1);
			// The aura bubble shows only during the first 30 frames of mode 2, and only when
			// useAuraType_ is 1.
			if (mode_ == 2 && chara_.useAuraType_ == 1 && frame_ < 30) {
				apdat_.DrawFukidashi(g, charaX, charaY - 35, AppData.FUKIDASHI_AURA, frame_);
			}
			// A value of -1 in list1_[5] means no bubble over the target. Otherwise it is the
			// bubble id, and list1_[6] is its frame.
			if (list1_[5] != -1) {
				apdat_.DrawFukidashi(g, targetX, targetY - 40, list1_[5], list1_[6]);
			}
			// In mode 5, list1_[7] chooses the result bubble here, and the message further down.
			// The message code treats every value other than 0 and 1 like 2.
			if (mode_ == 5) {
				if (list1_[7] == 0) {
					apdat_.DrawFukidashi(g, charaX, charaY - 35, AppData.FUKIDASHI_TSUKARETA, frame_);
				} else if (list1_[7] == 1) {
					apdat_.DrawFukidashi(g, charaX, charaY - 35, AppData.FUKIDASHI_YATTA, frame_);
				} else if (list1_[7] == 2) {
					apdat_.DrawFukidashi(g, charaX, charaY - 35, AppData.FUKIDASHI_YOKUDEKITA, frame_);
				}
			}
			// The clip is cleared first because the border is drawn one pixel outside the strip.
			g.ClearClip();
			g.SetColor(71, 19, 21);
			g.DrawRect2(bgX - 1, bgY - 1, bgW + 2, bgH + 2);
			if (mode_ >= 1) {
				dy = bgY + 7;
				// In mode 1 the badge moves from dy+40 to dy-10 over the first 10 frames, then
				// from dy-10 back to dy over the next 5. Other modes keep it at bgY+7.
				if (mode_ == 1) {
					if (frame_ < 10) {
						dy = Graph.Easing(dy + 40, dy - 10, 10, frame_, 80);
					} else {
						dy = Graph.Easing(dy - 10, dy, 5, frame_ - 10, -80);
					}
				}
				// The badge, and the mode 3 effect below, show only when gain is positive.
				if (gain > 0) {
					int gy = dy;
					// From frame 5 of mode 2, while list1_[4] still differs from list1_[3], the
					// badge jumps 2 px on odd frames.
					if (mode_ == 2 && frame_ >= 5 && list1_[4] != list1_[3]) {
						gy -= frame_ % 2 * 2;
					}
					apdat_.resCom_.DrawSebAnchor(g, charaX - 2, gy, 106, 0, 4);
					apdat_.DrawNumImage(g, 38, gain, charaX, gy, 0, 0);
				}
				if (mode_ == 3) {
					int effectFrame = frame_ / 2;
					if (effectFrame < apdat_.resEffect_.seb[127].GetMaxFrame()) {
						apdat_.resEffect_.DrawSeb(g, charaX, dy + 5, 127, effectFrame);
					}
				}
				// The badge position is stored in qlist2_[8]. Status icon positions are stored in
				// qlist2_[item] below and are read back for the seb 78 effect.
				qlist2_[8][0] = charaX;
				qlist2_[8][1] = dy + 5;
			}

			// status
			pos[6] = bgY + bgH + 5;
			apdat_.DrawBox(g, pos[9], pos[6], pos[7], pos[8]);
			dy = pos[6] + 10;
			for (int i = 0; i < data.Character.MAIN_STATUS.Length; ++i) {
				int item = data.Character.MAIN_STATUS[i];
				// The statuses are split into equal columns across the box, and area[2] serves as
				// each column's centre x.
				int[] area = apdat_.GetEvenlyDivisionArea(pos[9] + 5, pos[7] - 5, 0, i, data.Character.MAIN_STATUS.Length);
				int iy = dy;
				apdat_.resCom_.DrawSebAnchor(g, area[2], iy - 1, 86, data.Character.STATUSICONS[item], 2);
				qlist2_[item][0] = area[2];
				qlist2_[item][1] = iy + 5;
				iy += 16;
				int ny = iy + 1;
				// qlist1_[item][3] is a per-status animation step. Step 1 lifts the number 2 px
				// and step 2 lifts it 1 px; both steps also redraw the number under render mode 1.
				if (qlist1_[item][3] != 0) {
					if (qlist1_[item][3] == 1) {
						ny -= 2;
					}
					if (qlist1_[item][3] == 2) {
						ny--;
					}
				}
				apdat_.DrawNumImage(g, 35, chara_.GetStatus(item), area[2], ny, 0, 2);
				if (qlist1_[item][3] != 0 && qlist1_[item][3] < 3) {
					g.SetRenderMode(1, 255, 255);
					apdat_.DrawNumImage(g, 35, chara_.GetStatus(item), area[2], ny, 0, 2);
					g.SetRenderMode();
				}
				iy += 12;
				int gaugeW = 20;
				apdat_.DrawPowerupGauge(g, area[2] - gaugeW / 2, iy, gaugeW, chara_, item);
				// qlist1_[item][1] counts effect frames starting at 1, with 0 meaning no effect.
				// The effect stops once value-1 reaches the frame count of seb 78.
				if (qlist1_[item][1] != 0) {
					int effectFrame = qlist1_[item][1] - 1;
					if (effectFrame < apdat_.resCom_.seb[78].GetMaxFrame()) {
						apdat_.resCom_.DrawSeb(g, qlist2_[item][0], qlist2_[item][1], 78, effectFrame);
					}
				}
				// Steps 1 to 4 draw seb 54 above the bottom edge, raised by min(step-1, 2). Step 1
				// gives 0 px, step 2 gives 1 px, and steps 3 and 4 give 2 px.
				if (qlist1_[item][3] != 0 && qlist1_[item][3] < 5) {
					apdat_.resCom_.DrawSebAnchor(g, area[2],
						pos[8] - 20 - AppData.ClampMax(qlist1_[item][3] - 1, 2), 54, 0, 2);
				}
			}
			for (int i = 0; i < ary1_.Size(); ++i) {
				// Each ary1_ entry is an int array with x at [1] and y at [2]. All entries share
				// one animation frame, loopCounter_ modulo the sprite's frame count.
				int[] bullet = (int[])ary1_.ElementAt(i);
				apdat_.resBullet_.DrawSebAnchor(g, bullet[1], bullet[2], 58,
					loopCounter_ % apdat_.resBullet_.seb[58].GetMaxFrame(), 34);
			}
			my = pos[8] - 20;
			if (mode_ == 5) {
				String message = "";
				if (list1_[7] == 0) {
					message = LT("経験を積みました");
				} else if (list1_[7] == 1) {
					message = LT("能力がアップしました!!");
				} else {
					message = LT("能力が大幅にアップしました!!");
				}
				g.SetColor(60, 100, 200);
				g.DrawString(message, 120, my, 2);
				apdat_.resCom_.seb[42].Frame();
				apdat_.resCom_.seb[42].Draw(g, pos[7] - 5, pos[8] + 5, apdat_.resCom_.img, -1);
			}
			surface.GameView.AddTouch(2);
		} else if (type_ == TYPE_LUNCH_SELECT) {
			int[] pos = DrawWindow(g, 218, 192, LT("お弁当の選択"), 8, 24, 21, 4);
			int x = pos[9] + 10;
			int my = GetBoxHeaderY(pos[6]);
			// The list shows five rows. Only rows scrollValue_ to scrollValue_+4 are drawn, and
			// the loop breaks at the end of list1_.
			DrawScroll(g, pos, list1_.Length, 5, 0, 0x20000);
			int h = 17;
			apdat_.DrawResident(g, pos[9] + 8, my + 14, 1, 1, apdat_.characters_[5]);
			g.SetColor(60, 100, 200);
			g.DrawString(LT("どれを持っていきますか？"), 120, my, 2);
			my = pos[6] + 8;
			for (int i = scrollValue_; i < scrollValue_ + 5; ++i) {
				if (i >= list1_.Length) {
					break;
				}
				ItemData item = null;
				// An entry of -1 in list1_ is the cancel row; any other value indexes itemData_.
				if (list1_[i] != -1) {
					item = apdat_.itemData_[list1_[i]];
				}
				bool selected = select_ == i;
				int color = selected ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
				if (selected) {
					int sx = x + 20;
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(sx - 1, my - 1, pos[7] - 10 - sx + 2, 14);
				}
				surface.GameView.AddTouch(g, 13, x + 20 - 1, my - 1, pos[7] - 10 - (x + 20) + 2, 14, 0x20000 | i);
				if (item == null) {
					g.SetColor(color);
					g.DrawString(LT("キャンセルする"), x + 20, my, 17);
				} else {
					apdat_.DrawIcon(g, x, my - 3, item, false);
					g.SetColor(color);
					g.DrawString(item.name_, x + 20, my, 17);
					// The right-hand label is chosen in this order: the currently chosen lunch,
					// state_ 4, the price when value3_ is 0, otherwise the ration icon. The price
					// turns red when the money check fails for the price plus value1_.
					if (item == itemData_) {
						if (!selected) {
							g.SetColor(0, 0, 255);
						}
						g.DrawString(LT("選択中"), pos[7] - 10, my, 4);
					} else if (item.state_ == 4) {
						g.SetColor(128, 128, 128);
						g.DrawString(LT("準備中"), pos[7] - 10, my, 4);
					} else if (value3_ == 0) {
						long price = item.GetPrice();
						if (apdat_.CheckMoney(price + value1_) == false) {
							g.SetColor(255, 0, 0);
						}
						g.DrawString(YEN(price), pos[7] - 10, my, 4);
					} else {
						// 一人前
						ItemData ration = apdat_.itemData_[5];
						apdat_.DrawIcon(g, pos[7] - 10 - 14, my - 1, ration, false);
					}
					if (item.new_) {
						apdat_.DrawNew(g, x - 6, my - 2, 0, 0.67f);
					}
					// Every item drawn in the visible rows is flagged read_ as a side effect of
					// drawing.
					item.read_ = true;
				}
				if (selected) {
					apdat_.resCom_.seb[2].Draw(g, x - 10, my + 6, apdat_.resCom_.img, -1);
				}
				my += h;
			}
			my = pos[8] - 21 - 18;
			g.SetColor(AppData.COLOR_RULED_LINE);
			g.DrawLine(pos[9] + 2, my, pos[7] - 3, my, 1);
			my += 4;
			// The explanation is shown only when select_ is inside the list and is not the cancel
			// row.
			if (select_ < list1_.Length && list1_[select_] != -1) {
				ItemData item = apdat_.itemData_[list1_[select_]];
				int th = 28;
				TextLayout.Draw(g, item.explain_, pos[9] + 5, my, pos[7] - pos[9] - 10, th,
					Graphics.GetColorOfRGB(30, 30, 30), 4, 34);
			}
			my = GetBoxFooterY(pos[8]);
			g.SetColor(60, 100, 200);
			g.DrawString(LT("タッチで設定します"), 120, my, 2);
		} else if (type_ == TYPE_FIGHTER_STATUS) {
			// page_ picks which fighter is shown, and the window is told how many pages exist.
			int[] pos = DrawWindow(g, 218, 186, LT("機体の状態"), 8, 24, 21, 4, page_, fighters_.Length);
			int my = GetBoxHeaderY(pos[6]);
			// The name, parts, plane header, pilot and 3D view come from fighters_[page_].
			Fighter fighter = fighters_[page_];
			Airplane airplane = fighter.airplane_;
			data.Character pilot = fighter.pilot_;
			apdat_.resCom_.DrawSeb(g, pos[9], my - 1, 118, airplane.GetPlaneType());
			g.SetColor(60, 100, 200);
			g.DrawText(airplane.GetName(), pos[9] + 20, my, 95, 0);
			if (fighter != null) {
				// Magazine parts come from parts_[1] and are drawn one icon every 23 px from
				// x=150.
				for (int i = 0; i < fighter.airplane_.parts_[1].Length; ++i) {
					Parts parts = fighter.airplane_.parts_[1][i];
					int px = 150 + i * 23;
					apdat_.DrawIconMagazine(g, px, my - 2, parts, true, true, true, null);
				}
			}
			DrawScroll(g, pos, fighter.enchants_.Size(), 4, 0, 0x20000);
			// 機体表示
			int vx = pos[9] + 3;
			int vy = pos[6] + 3;
			int vw = 100;
			int vh = 46;
			viewport_.SetViewportRect(vx, vy, vw, vh);
			int[] view = viewport_.GetViewRect();
			float[] camera = viewport_.GetCamera();
			// The origin is placed at the centre of the 100x46 view, shifted by the camera: ox
			// subtracts camera[0], and oy adds camera[2] minus camera[1].
			int ox = (int)(view[0] + view[2] / 2 - camera[0]);
			int oy = (int)(view[1] + view[3] / 2 + camera[2] - camera[1]);
			g.SetClip(vx, vy, vw, vh);
			// The z-sorted objects are cleared, filled with background, fighter and vapour,
			// sorted, and only then drawn inside the clip.
			apdat_.ClearZSortObjects();
			apdat_.RenderZBackGround(viewport_, apdat_.field_, loopCounter_);
			if (fighter != null) {
				fighter.Render(ox, oy);
			}
			apdat_.RenderVapour(viewport_, ox, oy);
			apdat_.Zsort(0);
			apdat_.DrawZSortObjects(g, 0, false);
			g.ClearClip();
			g.SetColor(AppData.COLOR_LINE);
			g.DrawLine(vx + vw, vy, vx + vw, vy + vh, 1);
			g.DrawLine(pos[9] + 2, vy + vh, pos[7] - 3, vy + vh, 1);
			// パイロット
			int sx = vx + vw + 8;
			int sy = vy + 8;
			apdat_.DrawHuman(g, sx + 8, sy + 12, 1, 2, pilot, 0, 0, -1);
			g.SetColor(60, 100, 200);
			g.DrawText(pilot.name_, sx + 20, sy, 72, 0);
			sy += 18;
			for (int i = 0; i < 2; ++i) {
				int status = StatusBox.STATUSTABLE[i];
				int current = fighter.GetStatus(status);
				int[] seb = StatusBox.STATUSSEB[i];
				int max = fighter.GetStatusLimit(status)[1];
				// For status 0, a current value at or below zero replaces the bar and number with
				// a durability gauge.
				if (status == 0 && current <= 0) {
					apdat_.DrawDurabilityGauge(g, pos[7] - 24, sy - 3, pos[7] - 24 - (sx + 3), fighter.airplane_, true, 4);
				} else {
					apdat_.resField_.DrawSeb(g, sx + 3, sy, seb[0]);
					StatusBox.DrawStatusBar(g, sx + 20, sy + 1, current, max, max, status);
					apdat_.DrawNumImage(g, seb[1], current, pos[7] - 24, sy, 0, 4);
				}
				sy += 10;
			}
			// 強化・弱体化
			sx = pos[9] + 10;
			sy = vy + vh + 8;
			if (fighter.enchants_.Size() == 0) {
				g.SetColor(60, 100, 200);
				TextLayout.Draw(g, LT("強化・弱体化の情報が\nここには表示されます"), pos[9], sy, pos[10], 28,
					Graphics.GetColorOfRGB(60, 100, 200), 4, 2);
			}
			for (int i = scrollValue_; i < scrollValue_ + 4; ++i) {
				if (i >= fighter.enchants_.Size()) {
					break;
				}
				Fighter.Enchant enchant = (Fighter.Enchant)fighter.enchants_.ElementAt(i);
				int color = select_ == i ? AppData.COLOR_SELECT_TEXT : AppData.COLOR_FONT_BLACK;
				apdat_.DrawEnchantIcon(g, sx, sy - 1, enchant);
				if (select_ == i) {
					int bx = sx + 20;
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(bx - 1, sy - 1, pos[7] - 10 - bx + 2, 14);
				}
				surface.GameView.AddTouch(g, 13, sx + 20 - 1, sy - 1, pos[7] - 10 - (sx + 20) + 2, 14, 0x20000 | i);
				String name = enchant.GetName();
				// Enchants that come from a skill use skillId_; the others use itemId_. The value
				// is appended in brackets for skills with flag 1024 and for items with a positive
				// lunchPotentValue_.
				if (enchant.skillId_ != -1) {
					SkillData skill = apdat_.skillData_[enchant.skillId_];
					if (skill.Check(1024)) {
						name = name + "(" + enchant.value_ + ")";
					}
				} else {
					ItemData item = apdat_.itemData_[enchant.itemId_];
					if (item.lunchPotentValue_ > 0) {
						name = name + "(" + enchant.value_ + ")";
					}
				}
				g.SetColor(color);
				g.DrawString(name, sx + 20, sy);
				// A turn_ of -1 means no turn count is shown, and bad-enchant skills hide it too.
				// The word before the number is drawn only when Jp() is true.
				if (enchant.turn_ != -1) {
					if (select_ != i) {
						g.SetColor(60, 100, 200);
					}
					if (enchant.skillId_ == -1 || apdat_.skillData_[enchant.skillId_].IsBadEnchant() == false) {
						if (Jp()) {
							g.DrawString(LT("残り"), pos[7] - 10 - 34, sy, 4);
						}
						g.DrawString(LT("ﾀｰﾝ"), pos[7] - 10, sy, 4);
						g.SetColor(color);
						g.DrawString((long)enchant.turn_, pos[7] - 10 - g.StringWidth(LT("ﾀｰﾝ")) - 5, sy, 4);
					}
				}
				if (select_ == i) {
					apdat_.resCom_.seb[2].Draw(g, sx - 10, sy + 6, apdat_.resCom_.img, -1);
				}
				sy += 16;
			}
			my = GetBoxFooterY(pos[8]);
			// The selected enchant's effect is found by removing it, recalculating, saving every
			// status, reinserting it at the same index and recalculating again. The list ends in
			// its original order, and each changed status is kept as {status, without, with}.
			if (select_ < fighter.enchants_.Size()) {
				g.SetColor(60, 100, 200);
				// 選択中の効果を外した時との差分
				Fighter.Enchant enchant = (Fighter.Enchant)fighter.enchants_.ElementAt(select_);
				fighter.enchants_.RemoveElementAt(select_);
				fighter.UpdateStatus(true);
				int[] without = new int[14];
				for (int i = 0; i < fighter.status_.Length; ++i) {
					without[i] = fighter.GetStatus(i);
				}
				fighter.enchants_.InsertElementAt(enchant, select_);
				fighter.UpdateStatus(true);
				Vector diffs = new Vector();
				for (int i = 0; i < fighter.status_.Length; ++i) {
					int current = fighter.GetStatus(i);
					if (current != without[i]) {
						diffs.AddElement(new int[] { i, without[i], current });
					}
				}
				// If removing the enchant changes no status, its text explanation is shown instead
				// of the differences.
				if (diffs.Size() == 0) {
					g.DrawString2(enchant.GetExplain(), 120, my, 2);
				} else {
					for (int i = 0; i < diffs.Size(); ++i) {
						int[] diff = (int[])diffs.ElementAt(i);
						int[] area = apdat_.GetEvenlyDivisionArea(pos[9], pos[7], 0, i, diffs.Size());
						int ax = area[2];
						int status = diff[0];
						int delta = diff[2] - diff[1];
						g.SetColor(30, 30, 30);
						g.DrawString(Fighter.STATUS_NAMES[status], ax, my, 4);
						g.SetColor(0, 0, 255);
						// Gains are blue and losses red, except status 13, which stays blue either
						// way. Zero never reaches this point, because only changed statuses were
						// recorded.
						if (status != 13 && delta < 0) {
							g.SetColor(255, 0, 0);
						}
						// Only positive values get a "+" prefix; negative values already carry
						// their own sign.
						g.DrawString((delta > 0 ? "+" : "") + delta, ax + 2, my);
					}
				}
			}
		} else if (type_ == TYPE_ADVENTURE_PLAN || type_ == TYPE_ARENA_PLAN) {
			int winW = 232;
			int winH = 252;
			String title = LT("探検準備");
			int titleOffset = 4;
			// Arena plans use a 248x186 window, which grows by 64 when the inventory row is
			// enabled. Adventure plans use 232x252.
			if (type_ == TYPE_ARENA_PLAN) {
				winW = 248;
				winH = 186;
				title = LT("対戦準備");
				titleOffset = 0;
				if (enableInventory_) {
					winH += 64;
				}
			}
			int[] pos = DrawWindow(g, winW, winH - 1, title, titleOffset, 17, 21, 4);
			int x = pos[9] + 10;
			int chU = GetBoxHeaderY(pos[6]);
			g.SetColor(60, 100, 200);
			g.DrawString(LT("機体・ﾊﾟｲﾛｯﾄをﾀｯﾁして編成しましょう"), 120, chU + 3, 2);
			chU = pos[6] + 5;
			// The hangar is 90 px tall, or 103 px in the arena when no inventory row is shown.
			int hangerH = 90;
			if (type_ == TYPE_ARENA_PLAN && !enableInventory_) {
				hangerH += 13;
			}
			// The default is 3 columns, or 2 for a challenge area; the arena always uses 4.
			int columns = 3;
			if (area_ != null && area_.IsChallenge()) {
				columns = 2;
			}
			if (type_ == TYPE_ARENA_PLAN) {
				columns = 4;
			}
			// Int32.MaxValue means no cursor. Whichever selected part is drawn last sets the
			// position, and the cursor is drawn once after all slots.
			int cursorX = Int32.MaxValue;
			int cursorY = Int32.MaxValue;
			int[] pilotGuide = null;
			int[] hangerGuide = null;

			for (int i = 0; i < qlist1_.Length; ++i) {
				// qlist1_[i] holds {character index, airplane index}, with -1 for an empty place.
				data.Character c = qlist1_[i][0] == -1 ? null : apdat_.characters_[qlist1_[i][0]];
				Airplane j = qlist1_[i][1] == -1 ? null : apdat_.airplanes_.ElementAt(qlist1_[i][1]) as Airplane;
				int[] wXY = apdat_.GetEvenlyDivisionArea(pos[9] + 5, pos[7] - 5, 2, i, columns);
				int iX = wXY[0];
				int ibX = wXY[1];
				g.SetColor(255, 255, 240);
				g.FillRect(iX - 1, chU - 1, ibX - iX + 2, hangerH + 2);
				g.SetColor(AppData.COLOR_LINE);
				g.DrawRect2(iX - 1, chU - 1, ibX - iX + 2, hangerH + 2);
				int cT = chU;
				int hy = chU + hangerH;
				g.SetClip(iX + 1, cT + 1, ibX - iX - 2, hy - cT - 2);
				// Planes and hangars are drawn at 80% with three or more columns, and full size
				// with two or fewer.
				int scale = 80;
				if (columns <= 2) {
					scale = 100;
				}
				int hs2 = hy - 25;
				DrawHanger(g, iX, cT, ibX - iX, hy - cT, hs2, scale / 100f, false);
				if (j != null) {
					apdat_.DrawAirplane(g, iX + (ibX - iX) / 2 + 4, hs2, 0, 2, j, 0, (data.Character)null, 3, scale, true, 0, false);
				}
				if (selects_[0] == i && selects_[1] == 0) {
					g.SetRenderMode(1, 64, 191);
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(iX, cT, ibX - iX, hy - cT);
					g.SetRenderMode();
				}
				// Touch ids combine 0xF0000 with BitUtil.Join(slot, part). Part 0 is hangar or
				// plane, 1 is pilot, 2 is an inventory or lunch slot, and 3 is the depart command.
				int touchMask = 0xF0000 | BitUtil.Join((sbyte)i, (sbyte)0);
				surface.GameView.AddTouch(g, 4, iX - 2, cT - 2, ibX - iX + 4, hy - cT + 4, touchMask, TouchOption.Create(2).Margin(5, 5, 5, 5));
				int pw = 16;
				int ph = 16;
				// status
				int px = iX;
				int py = cT;
				g.SetRenderMode(1, 128, 128);
				g.SetColor(0, 0, 0);
				g.FillRect(px, py, pw, ph);
				g.SetRenderMode();
				g.SetColor(255, 255, 240);
				g.DrawRect2(px, py, pw, ph);
				if (j != null) {
					apdat_.resCom_.DrawSeb(g, px + 1, py + 1, 118, j.GetPlaneType());
					apdat_.DrawDurabilityGauge(g, px + pw + 1, cT + 2, ibX - 2 - (px + pw + 1), j, true);
				}

				if (selects_[0] == i && selects_[1] == 0) {
					g.SetRenderMode(1, 128, 128);
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(px + 1, py + 1, pw - 2, ph - 2);
					g.SetRenderMode();
					cursorX = px - 5;
					cursorY = py + ph / 2;
				}
				// chara
				int cw = 24;
				int ci = 26;
				int cx = iX;
				int cy = hy - ci;
				g.SetRenderMode(1, 128, 128);
				g.SetColor(0, 0, 0);
				g.FillRect(cx, cy, cw, ci);
				g.SetRenderMode();
				g.SetColor(255, 255, 240);
				g.DrawRect2(cx, cy, cw, ci);
				if (c != null) {
					g.ClipRect(cx + 1, cy + 1, cw - 2, ci - 2, true);
					apdat_.DrawHuman(g, cx + cw / 2, cy + ci + 5, 2, apdat_.GetBodyFrame(2, loopCounter_), c.id_, 0, 0, -1);
					g.PopClip();
				}
				if (selects_[0] == i && selects_[1] == 1) {
					g.SetRenderMode(1, 128, 128);
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(cx + 1, cy + 1, cw - 2, ci - 2);
					g.SetRenderMode();
					cursorX = cx - 5;
					cursorY = cy + ci / 2;
				}
				g.ClearClip();
				// Guide arrows go only on slot 1's pilot and slot 0's hangar, and only when the
				// matching touchGuide_ flag is 1 and the form is topmost. They are drawn after
				// every slot so they sit on top.
				if (i == 1 && apdat_.touchGuide_[28][0] == 1 && apdat_.IsTopForm(this)) {
					pilotGuide = new int[] { cx + cw - 2 - loopCounter_ / 10 % 2, cy + ci / 2 };
				}
				if (i == 0 && apdat_.touchGuide_[29][0] == 1 && apdat_.IsTopForm(this)) {
					hangerGuide = new int[] { iX + (ibX - iX) / 2, chU + 30 + loopCounter_ / 10 % 2 };
				}
				touchMask = 0xF0000 | BitUtil.Join((sbyte)i, (sbyte)1);
				surface.GameView.AddTouch(g, 4, cx - 1, cy - 1, cw + 2, ci + 2, touchMask, TouchOption.Create(4).Margin(5, 15, 1, 10));
				// list
				int rx = iX;
				int ry = hy;
				int rw = ibX - iX;
				int rh = 20;
				// Arena slots step magazine icons by 19 px instead of 20 and start 2 px further
				// left.
				if (type_ == TYPE_ARENA_PLAN) {
					rh = rh - 1;
				}
				if (type_ == TYPE_ARENA_PLAN) {
					rx = rx - 2;
				}
				g.SetColor(AppData.COLOR_LINE);
				g.FillRect(rx, ry, rw, 1);
				// Three magazine icons are always drawn, with null for an empty plane or a missing
				// part.
				for (int j2 = 0; j2 < 3; ++j2) {
					apdat_.DrawIconMagazine(g, rx + 2 + j2 * rh, ry + 2,
						j == null || j2 >= j.parts_[1].Length ? null : j.parts_[1][j2], true, true, true, null);
				}
				if (j != null) {
					surface.GameView.AddTouch(g, 3, rx + 2 - 1, ry + 2 - 1, 63, 19, 0xF0000 | BitUtil.Join((sbyte)i, (sbyte)0), TouchOption.Create(0x800).Margin(0, 0, 0, 0).Keys(33554432));
				}
				// qlist3_[i] stores the slot centre and top, so the warning bubbles below can be
				// drawn after all slots without later slots painting over them.
				qlist3_[i][0] = iX + (ibX - iX) / 2;
				qlist3_[i][1] = py + 5;
			}

			for (int i = 0; i < qlist1_.Length; ++i) {
				Airplane j = qlist1_[i][1] == -1 ? null : apdat_.airplanes_.ElementAt(qlist1_[i][1]) as Airplane;
				if (j == null) {
					continue;
				}
				int fukidashi = -1;
				// A weight-over warning takes priority over the warning for durability 1.
				if (j.IsWeightOver()) {
					fukidashi = AppData.FUKIDASHI_WEIGHTOVER;
				} else if (j.durability_ == 1) {
					fukidashi = AppData.FUKIDASHI_WARN_DURA;
				}
				if (fukidashi != -1) {
					apdat_.DrawFukidashi(g, qlist3_[i][0], qlist3_[i][1] - loopCounter_ / 4 % 2, fukidashi, loopCounter_);
				}
			}
			if (pilotGuide != null) {
				apdat_.resCom_.DrawSeb(g, pilotGuide[0], pilotGuide[1],
					205, 0);
			}
			if (hangerGuide != null) {
				apdat_.resCom_.DrawSeb(g, hangerGuide[0], hangerGuide[1],
					205, 1);
			}
			// chU moves past the hangar and 34 px more to the inventory row.
			chU += hangerH + 8 + 12 + 14;
			if (enableInventory_) {
				float sc = 2.0f;
				// サイズ
				int w50 = (int)(14 * sc + 0.01f);
				int w51 = w50 + 5;
				int w52 = apdat_.resGame_.seb[96].GetBoundingRect(0)[2] / 2;
				int w53 = apdat_.resGame_.seb[96].GetBoundingRect(1)[2] / 2;
				// The width left after both headers is split into thirds to place the two columns.
				// For example, pos[10]=232, w52=40 and w53=30 give (232-70)/3 = 54.
				int w54 = (pos[10] - (w52 + w53)) / 3;
				int w55 = chU - 8;
				int w56 = 50;
				for (int wj = 0; wj < 2; wj++) {
					int w57;
					int w58;
					if (wj == 0) {
						w57 = w52;
						w58 = pos[9] + w54;
					} else {
						w57 = w53;
						w58 = pos[7] - w54 - w57;
					}
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
					apdat_.resGame_.DrawSebAnchor(g, w58 + w57 / 2, w55 - 5, 96, wj, 2);
					g.PopMatrix();
					int w59 = w55 + 15;
					if (wj == 0) {
						// inventory
						int w60 = w58 + w57 / 2 - ((adventureInventory_.Length - 1) * w51 + w50) / 2;
						for (int wk = 0; wk < adventureInventory_.Length; wk++) {
							int w61 = adventureInventory_[wk][0];
							// Each inventory entry is {item id or -1, sell flag}. A flag of 1
							// shows the price under the icon and adds it to the cost below.
							bool canSell = adventureInventory_[wk][1] == 1;
							if (selects_[0] == wk
								&& selects_[1] == 2) {
								g.SetColor(AppData.COLOR_SELECT_BG);
								g.FillRect(w60 - 1, w59 - 1, w50 + 2,
									w50 + 2);
								cursorX = w60 - 3;
								cursorY = w59 + 6;
							}
							g.PushMatrix(Matrix.Scale(sc, sc, 0, 0));
							apdat_.DrawIcon(g, w60, w59,
								w61 == -1 ? null : apdat_.itemData_[w61],
								true);
							g.PopMatrix();
							// 売却価格
							if (canSell) {
								g.PushFont(8);
								TextLayout.Draw(g, YEN(apdat_.itemData_[w61].GetPrice()), w60 - 2,
									w59 + w50 + 2, w50 + 4, 9,
									Graphics.GetColorOfRGB(30, 30, 30), 0,
									34);
								g.PopFont();
							}

							surface.GameView.AddTouch(g, 3, w60 - 2, w59 - 2, w50 + 3,
								w50 + 3, 0xF0000
									| BitUtil.Join((sbyte)wk, (sbyte)2),
								TouchOption.Create(0x880));
							w60 += w51;
						}
					} else {
						int w62 = w58 + w57 / 2 - w50 / 2;
						// change
						if (apdat_.Check(0x20000L)) {
							if (selects_[0] == adventureInventory_.Length
								&& selects_[1] == 2) {
								g.SetColor(AppData.COLOR_SELECT_BG);
								g.FillRect(w62 - 1, w59 - 1, w50 + 2,
									w50 + 2);
								cursorX = w62 - 3;
								cursorY = w59 + 6;
							}

							if (itemData_ != null) {
								g.PushMatrix(Matrix.Scale(sc, sc, 0, 0));
								apdat_.DrawIcon(g, w62, w59, itemData_, true);
								g.PopMatrix();
								// A value3_ of 1 shows the ration icon beside the header;
								// otherwise the lunch price is shown under the icon.
								if (value3_ == 1) {
									// 一人前
									ItemData w63 = apdat_.itemData_[5];
									apdat_.DrawIcon(g, w58 + w57 - 10 - 14, w55 - 1, w63, false);
								} else {
									// 価格
									g.PushFont(8);
									TextLayout.Draw(g, YEN(itemData_.GetPrice()), w62 - 2,
										w59 + w50 + 2, w50 + 4, 9,
										Graphics.GetColorOfRGB(30, 30, 30), 0,
										34);
									g.PopFont();
								}
							} else {
								g.PushMatrix(Matrix.Scale(sc, sc, 0, 0));
								apdat_.DrawIcon(g, w62, w59, itemData_, true);
								g.PopMatrix();
								int w64 = w58 + 8;
								int w65 = w55 + w56 - 2;
								apdat_.DrawResident(g, w64, w65, 2,
									loopCounter_ / 10 % 2,
									apdat_.characters_[5]);
								// The NEW bubble shows when any item with a nonzero state_ and
								// category 8 has new_ set. The loop stops at the first such item.
								bool new_ = false;
								for (int wl = 0; wl < apdat_.itemData_.Length
									&& new_ == false; ++wl) {
									ItemData item = apdat_.itemData_[wl];
									if (item == null
										|| item.state_ == 0) {
										continue;
									}
									if (item.category_ != 8) {
										continue;
									}
									new_ = item.new_;
								}
								if (new_) {
									apdat_.DrawFukidashi(g, w64, w65 - 30, AppData.FUKIDASHI_NEW, loopCounter_);

								}
							}
							surface.GameView.AddTouch(g, 3, w62 - 2, w59 - 2, w50 + 3,
								w50 + 3, 0xF0000
									| BitUtil.Join(
										(sbyte)adventureInventory_.Length,
										(sbyte)2), TouchOption.Create(0x880));
						} else {
							g.PushFont(8);
							g.SetColor(60, 100, 200);
							g.DrawString(LT("準備中"), w62 + w50 / 2,
								w59 + w50 / 2 + 1, 34);
							g.PopFont();
							int w64 = w58 + 8;
							int w65 = w55 + w56 - 2;
							apdat_.DrawResident(g, w64, w65, 2,
								loopCounter_ / 10 % 2,
								apdat_.characters_[5]);
						}
					}
				}
			}
			if (cursorX != Int32.MaxValue) {
				apdat_.resCom_.DrawSeb(g, cursorX, cursorY, 2);
			}
			if (enableInventory_) {
				chU = pos[8] - 16 - 3;
				int depCost = 0;
				if (type_ == TYPE_ADVENTURE_PLAN) {
					// The stamina cost comes from quest_ when present, otherwise from stage_, and
					// from arena cost for the arena. The number uses image 164 when the cost is at
					// or below save ints[25], otherwise 165.
					depCost = (quest_ != null
						? quest_.GetStaminaCost()
						: stage_.GetStaminaCost());
				} else {
					depCost = apdat_.GetArenaCost(arenaTeam_);
				}
				// スタミナ
				apdat_.DrawStamina(g, x + 10, chU + 4, 0);
				if (depCost <= 0) {
					g.SetColor(30, 30, 30);
					g.DrawString("--", 85, chU, 4);
				} else {
					apdat_.DrawNumImage(g, depCost <= apdat_.save_.ints[25] ? 164 : 165, depCost, 85, chU + 1, 0, 4);
				}
				// お金
				g.SetColor(60, 100, 200);
				g.DrawString(LT("費用"), 110, chU);
				// Money cost is the stage depart cost, plus the lunch price when value3_ is 0,
				// plus every inventory item flagged for sale. For example, 300 + 150 + 200 = 650,
				// which is drawn red if CheckMoney fails; a cost of zero or less shows "--".
				long cost = 0;
				if (stage_ != null) {
					cost = stage_.GetDepartCost();
				}
				if (itemData_ != null && value3_ == 0) {
					cost = cost + itemData_.GetPrice();
				}

				for (int j = 0; j < adventureInventory_.Length; ++j) {
					if (adventureInventory_[j][0] == -1) {
						continue;
					}
					if (adventureInventory_[j][1] != 1) {
						continue;
					}
					cost = cost + apdat_.itemData_[adventureInventory_[j][0]].GetPrice();
				}
				g.SetColor(30, 30, 30);
				if (apdat_.CheckMoney(cost) == false) {
					g.SetColor(255, 0, 0);
				}
				g.DrawString(cost <= 0 ? "--" : YEN(cost), pos[7] - 20, chU, 4);
			}

			/**
			 * コマンド
			 */
			chU = GetBoxFooterY(pos[8]);
			String depText = "";
			// stage_ is read directly here for adventure plans, so it must be set for that type.
			if (type_ == TYPE_ADVENTURE_PLAN) {
				depText = stage_.IsChallenge() ? LT("待合室へ")
					: LT("出発する");
			} else {
				depText = LT("出発する");
			}
			g.SetColor(30, 30, 30);
			// The command is highlighted when selects_ is {0, 3}, the same pair its touch id
			// encodes.
			int[] depXY = DrawCommand(g, depText, 120, chU, 2,
				(selects_[0] == 0 && selects_[1] == 3), 10,
				selects_[0] == 0 && selects_[1] == 3);
			surface.GameView.AddTouch(g, 2, depXY[0], depXY[1], depXY[2], depXY[3], 0xF0000
				| BitUtil.Join((sbyte)0, (sbyte)3), TouchOption.Create(2));
		} else if (type_ == TYPE_LOGIN_NEWS) {
			// value1_ 0 marks the first pass. The text is laid out once to measure it, and the
			// window height is then set to 233 minus the unused space, capped at 73.
			if (value1_ == 0) {
				int[] sizePos = DrawWindow(g, 222, 233, "", 8, 8, 21, 16);
				int sizeW = sizePos[10] - 20;
				int sizeH = sizePos[11] - 16;
				// The height is rounded down to whole 14-px lines plus 10, dropping a line if that
				// overshoots. For example, 150 stays 150, while 145 gives 140+10 = 150 > 145 and
				// so becomes 136.
				int fitH = sizeH / 14 * 14 + 10;
				if (fitH > sizeH) {
					fitH -= 14;
				}
				sizeH = fitH;
				textLay_ = new kairo.unity.ui.TextLayout(false, false);
				textLay_.SetSize(sizeW, sizeH);
				textLay_.SetFontSize(10);
				textLay_.SetLineSpace(4);
				textLay_.SetAnchor(2);
				textLay_.SetText(text_);
				// Worked trace: a layout height of 250 against a visible height of 200 gives 233 -
				// clamp(50, 0, 73) = 183. An overflow of 100 gives 233 - 73 = 160.
				value1_ = 233;
				int lay = textLay_.GetHeight();
				if (lay > textLay_.GetRenderingHeight()) {
					value1_ = value1_
						- AppData.Clamp(lay
							- textLay_.GetRenderingHeight(), 0, 73);
				}
				// The measuring layout is dropped here, so mode 1 builds a fresh one sized to the
				// final window.
				textLay_ = null;
			}
			// Over 5 steps of frame_, the window grows from 18 to 222 wide and from value1_/10 to
			// value1_ tall.
			int w = Graph.Easing(18, 222, 5, frame_, 80);
			int depH = Graph.Easing(value1_ / 10, value1_, 5, frame_, 80);
			int[] depPos = DrawWindow(g, w, depH, LT("おしらせ"), 8, 8, 21, 4);
			int depX = depPos[9] + 10;
			int depU = GetBoxHeaderY(depPos[6]);
			if (mode_ == 1) {
				int textW = depPos[10] - 20;
				int textH = depPos[11] - 16;
				int fitH = textH / 14 * 14 + 10;
				if (fitH > textH) {
					fitH -= 14;
				}
				textH = fitH;
				// The text layout is built once and reused on later frames. Its full height
				// against its visible height drives the scroll bar, and scrollValue_ picks the
				// offset.
				if (textLay_ == null) {
					textLay_ = new kairo.unity.ui.TextLayout(false, false);
					textLay_.SetSize(textW, textH);
					textLay_
						.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
					textLay_.SetFontSize(10);
					textLay_.SetLineSpace(4);
					textLay_.SetAnchor(2);
					textLay_.SetText(text_);
					textLay_.Flush();
				}
				DrawScroll(g, depPos, textLay_.GetHeight(),
					textLay_.GetRenderingHeight(), 0, -1);
				depU = depPos[6] + 10;
				textLay_.Draw(g, depPos[9] + 10, depPos[6] + 8, scrollValue_);
			}
			depU = GetBoxFooterY(depPos[8]);
			if (mode_ == 1) {
				g.SetColor(30, 30, 30);
				// The confirm command, its touch area and the banner appear only in mode 1.
				int[] warn3XY = DrawCommand(g, LT("了解"), 120, depU, 2, true, 10, false);
				surface.GameView.AddTouch(g, 2, warn3XY[0], warn3XY[1], warn3XY[2], warn3XY[3]);
			}
			if (mode_ == 1) {
				apdat_.DrawAbfaraBanner(g);
			}
		} else {
			// Every type not handled above is drawn by _draw5.
			_draw5(g);
		}
	}
  }
}
