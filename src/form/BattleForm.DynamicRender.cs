/*
 * Draws the battle screen each frame and advances the battle's per-frame logic for BattleForm.
 * DynamicRender picks a layout by state_: state 5 goes through DrawViewport, state 0 through
 * RenderViewport, and every other state builds the full battle view from backgrounds, the active
 * friendly unit, gauges, status boxes, effects, bullets and notices. The command box, the
 * thrown-card effect and the result banner are drawn after that branch in every state. Update acts
 * on a finished dialog, chooses how many logic steps to run, holds them back while a fade runs,
 * and then calls _update that many times while this form stays on top. _update runs __update only
 * when no dialog is open and this form is current, and then empties each unit's effectMoveBuffer_.
 * ExternalUpdate calls __update once without those checks.
 */
using System;

using System.Runtime.CompilerServices;

using UnityEngine;

using kairo.unity.ui;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.graphics;
using kairo.unity.graph;

using main;
using game;
using data;
using form;

using game.field;

using java.util;

using Graphics = kairo.unity.ui.Graphics;


#pragma warning disable 162


namespace form {
	public partial class BattleForm: MyFormBase {
		/// <summary>
		/// Returns false without drawing when state_ is 8 or when either background offscreen is
		/// missing. Otherwise it clears the offscreen layer to transparent, draws, and returns
		/// true.
		/// </summary>
		private bool DynamicRender(Graphics g, Offscreen offscreen)
		{
			if(state_ == 8) return false;
			if(offEnemy_ == null || offLeft_ == null) return false;
			offscreen.Clear(0, 0, 0, 0);

			bool graphic = (int)apdat_.save_.ints[8] == 1;
			bool isBattleMap = this.Active();

			ResetViewSize();
			int basex = VIEW_X;
			int basey = VIEW_Y;
			// basey_ is the bottom edge of the view (VIEW_Y + VIEW_H), where the command box is
			// drawn at the end.
			int basey_ = VIEW_Y + VIEW_H;
			int viewh = VIEW_H;

			// Every state other than 5 and 0 gets the full battle layout. Its left background is a
			// quad made of two triangles (indices 0,1,2 and 0,2,3), and its right edge slants left
			// by half the view height: with VIEW_H 200, the bottom-right corner sits 100 pixels
			// left of the top-right one.
			if(state_ == 5){
				DrawViewport(g);
			}else if(state_ == 0){
				RenderViewport(g, commandView_[1], VIEW_X, VIEW_Y, false);
			}else{
				//右側背景
				g.DrawImage(offEnemy_.Image,
					VIEW_X + VIEW_W - BORDERRIGHT_WIDTH, VIEW_Y, 0, 0,
					BORDERRIGHT_WIDTH, VIEW_H);

				//左側背景
				g.DrawPolygons(offLeft_.Image, new float[]{
						FRIENDVIEW_LEFT, VIEW_Y, 0,
						FRIENDVIEW_RIGHT, VIEW_Y, 0,
						FRIENDVIEW_RIGHT - viewh / 2, VIEW_Y + VIEW_H, 0,
						FRIENDVIEW_LEFT, VIEW_Y + VIEW_H, 0}, new float[]{
						0, 0,
						FRIENDVIEW_RIGHT, 0,
						FRIENDVIEW_RIGHT - viewh / 2, viewh,
						0, viewh}, new int[]{
						Graphics.GetColorOfRGB(255, 255, 255),
						Graphics.GetColorOfRGB(255, 255, 255),
						Graphics.GetColorOfRGB(255, 255, 255),
						Graphics.GetColorOfRGB(255, 255, 255)}, new int[]{
						0, 1, 2,
						0, 2, 3}, null);

				apdat_.resBattle_.DrawSeb(g,
					VIEW_X + 9, VIEW_Y + VIEW_H, 2, 0);

				if(showTurnObjects_){
					DrawTurnOrder(g);
				}

				//味方のミニEQ
				if(activeUnit_ != null && activeUnit_.GetGroupType() == 0){
					// Only a friendly active unit (group type 0) is drawn here, in its own pass on
					// z-sort layer 0. The layer is cleared, the token and its extras are queued at
					// the unit's map offset, and then the layer is sorted and drawn.
					FieldUnit unit = activeUnit_;
					Fighter token = GetRenderFighter(unit);
					int[] offset = GetBattleMapUnitOffset(unit);

					apdat_.ClearZSortObjects(0);
					token.Render(offset[0], offset[1]);

					//吹き出し
					if(unit.fukidashiNo_ != -1 &&
						unit.fukidashiPosition_ == 0
						&& token.IsVisible()){

						// The speech balloon is queued at the token's front depth plus 700. It is
						// placed at the offset plus the token's balloon point and raised by that
						// point's third element.
						int Zdepth = token.GetFrontDepth() + 600 + 100;
						int[] fukidashiPosition = token.GetFukidashiPosition();
						apdat_.InsertGameObject(4, 0, -1, Zdepth, 4,
							unit.fukidashiNo_,
							offset[0] + fukidashiPosition[0],
							offset[1] + fukidashiPosition[1]
							- fukidashiPosition[2], 0, unit.fukidashiTime_);
					}

					//戦闘不能
					if(token.status_[0] <= 0 && (loopCounter_ / 6) % 2 == 0){
						// The knocked-out marker (status_[0] at or below 0) blinks, because
						// loopCounter_ / 6 changes parity every 6 frames. It shows for frames 0-5,
						// hides for 6-11, and so on, and is queued one below the token's front
						// depth.
						int[] point = GetEffectPosition(unit);
						apdat_.InsertGameObject(0, 7, 0,
							token.GetFrontDepth() - 1, 51, 0,
							point[0] + offset[0], point[1] - point[2] + offset[1]);
					}

					// Vapour, effect objects and 3D effects without a view are rendered with the
					// same offset as the token before layer 0 is sorted and drawn.
					apdat_.RenderVapour(null, offset[0], offset[1]);
					apdat_.RenderEffectObjects(null, offset[0], offset[1]);
					apdat_.DrawEffect3D(null, offset[0], offset[1]);

					apdat_.Zsort(0);
					apdat_.DrawZSortObjects(g, 0, false);
				}

				int[][] sebt = apdat_.resBattle_.seb[3].GetSprites(0);

				// The y is lifted by half of element 5 of sprite 3's first sprite entry, so it
				// depends on that sprite data as well as the fixed 70-pixel margin.
				apdat_.resBattle_.DrawSebAnchor(g,
					VIEW_X + 60,
					VIEW_Y + VIEW_H - 70 - sebt[0][5] / 2, 3, 0, 2);

				if(noticeText_ != null){
					int _y = VIEW_Y + VIEW_H / 2;

					_y -= 6;

					// Fades in from frame 0, then fades out from 255 once noticeFrame_ passes
					// 20.
					int alpha = Graph.Easing(0, 255, 2, noticeFrame_);

					if(noticeFrame_ > 20){
						alpha = Graph.Easing(255, 0, 2, noticeFrame_ - 20);
					}

					// Render mode 1 takes alpha and 255 - alpha. It is reset at the end of the
					// block so that later drawing is unaffected.
					g.SetRenderMode(1, alpha, 255 - alpha);
					apdat_.resField_.DrawSeb(g, 120, _y, 16, noticeWarn_ ? 1 : 0);

					_y -= 14;

					// The text appears from frame 3 and drops into place: ClampMin(2 - _a, 0) adds
					// 2 to y at frame 3, 1 at frame 4 and 0 from frame 5.
					if(noticeFrame_ >= 3){
						int _a = noticeFrame_ - 3;

						g.SetColor(255, 255, 255);
						g.DrawStringBold(noticeText_,
							120, _y + 8 + AppData.ClampMin(2 - _a, 0),
							Graphics.GetColorOfRGB(0, 0, 0), 2);
					}

					// From frame 5, Frame() is called on sprite 42 each drawn frame, and the
					// sprite is then drawn to the right of the text.
					if(noticeFrame_ >= 5){
						apdat_.resCom_.seb[42].Frame();
						apdat_.resCom_.DrawSeb(g,
							210 - 5, _y + 20, 42);
					}

					g.SetRenderMode();
				}

				apdat_.DrawTurn(g, VIEW_X, VIEW_Y + 10);

				// state_ cannot be 8 at this point, because the method returns early for 8.
				if(this.state_ != 8)
				{
					FieldGroup group = this.groups_[1];

					// The loop counts over unitCells_ but indexes group.units_ with the same i, so
					// it relies on units_ having at least unitCells_.Length entries.
					for(int i = 0; i < this.unitCells_.Length; i ++)
					{
						int[] cell = this.unitCells_[i];
						int x = cell[0];
						int y = cell[1];

						// && binds tighter than ||, so state 3 alone shows the gauges, while
						// states 6 and 4 also need a friendly active unit.
						if(state_ == 3 || (state_ == 6 || state_ == 4)
							&& activeUnit_ != null && activeUnit_.GetGroupType() == 0){
							group = groups_[1];

							int count = 0;
							for(int j = 0; j < group.units_.Length; j ++){
								if(group.units_[j] != null) count ++;
							}

							main.Util.ArrayInit(hitRatio_, -1);

							int numberValue = 0;

							game.field.FieldUnit target = group.units_[i];

							if(target == null) continue;

							game.Fighter token = target.token_;
							game.Fighter fighter = target.fighter_;

							// Only targets with durability left get a gauge. The bar spans the
							// token's render width, is centred on token.x_, sits 4 pixels above
							// the rect top, and is clamped to no higher than VIEW_Y + 2.
							if(fighter.GetDurability() > 0){
								int[] rect = token.GetRenderRect();
								int barWidth = rect[2];
								int barHeight = 4;
								int _x = (int)token.x_ - barWidth / 2;
								int _y = (int)(token.y_ - token.h_)
									+ rect[1] - barHeight - 4;

								if(_y < VIEW_Y + 2){
									_y = VIEW_Y + 2;
								}

								// While a balloon is shown over the target, the bar is kept at
								// least one pixel below the balloon point (point[1] - point[2] +
								// 1).
								if(target.fukidashiNo_ != -1
									&& target.fukidashiPosition_ == 0
									&& token.IsVisible()){

									int[] point = token.GetFukidashiPosition();
									_y = AppData.ClampMin(_y,
										point[1] - point[2] + 1);
								}

								if(fighter.airplane_ == null){
									apdat_.DrawAttributeGauge(g, _x, _y,
										barWidth,
										fighter.status_[0],
										fighter.GetStatusLimit(0)[1],
										fighter.GetAttribute());
								}else{
									// With an airplane attached, the gauge shows the fighter's and
									// the airplane's durability summed against the summed maxima.
									// For example, 30 of 50 plus 20 of 40 is shown as 50 of 90.
									int durability
										= fighter.status_[0]
										+ fighter.airplane_.durability_;
									int max
										= fighter.GetStatusLimit(0)[1]
										+ fighter.airplane_.GetDurabilityMax(
										true);

									apdat_.DrawAttributeGauge(g, _x, _y,
										barWidth,
										durability,
										max,
										fighter.GetAttribute());
								}
							}
						}
					}
				}

				// Layer 4 is cleared here and is sorted and drawn only at the end of this branch,
				// so whatever is queued on it in between is drawn last.
				apdat_.ClearZSortObjects(4);

				// A black strip 54 pixels high across the full game width is filled before the
				// status boxes are drawn over it.
				g.SetColor(0, 0, 0);
				g.FillRect(0, 0, view_.GetGameWidth(), 54);

				// The i loop makes two passes: 0 draws the boxes that are not front_, and 1 draws
				// the front_ boxes. Within each pass, j 0 and then 1 is passed to Draw for every
				// box, and the active unit's box gets true as the last argument.
				for(int i = 0; i < 2; i++){
					for(int j = 0; j < 2; j ++){
						for(int a = 0; a < apdat_.statusBox_.Length; a ++){
							StatusBox statusBox = apdat_.statusBox_[a];

							if((i == 0 && statusBox.front_)
								|| (i == 1 && !statusBox.front_)) continue;

							statusBox.Draw(g, 0, 0, j,
								activeUnit_ != null
								&& statusBox.unit_ == activeUnit_);
						}
					}
				}

				apdat_.ClearZSortObjects(0);

				// Effects tied to commandView_[2] come first, then bullets without a view, then
				// view-less effects. Each group gets its own clear-sort-draw pass on layer 0, so
				// the groups stack in that order.
				apdat_.RenderEffectObjects(commandView_[2], 0, 0);
				apdat_.DrawEffect3D(commandView_[2], 0, 0);

				apdat_.Zsort(0);
				apdat_.DrawZSortObjects(g, 0, false);

				apdat_.ClearZSortObjects(0);

				for(int i = 0; i < apdat_.bullets_.Size(); i ++){
					Bullet obj = (Bullet)apdat_.bullets_.ElementAt(i);

					if(obj.view_ == null){
						obj.Render(0, 0);
					}
				}

				apdat_.Zsort(0);
				apdat_.DrawZSortObjects(g, 0, false);

				// During a battle-mode script whose scr[2] is 1, the first script entry holds int
				// data and an argument array that starts with a FieldUnit and a BattleTarget. Each
				// target is matched by index to an aiLockOn_ entry.
				if(GetFirstScriptId() == SCR_BATTLE_MODE){
					object[] firstScr =(object[])script_.FirstElement();
					int[] scr = (int[])firstScr[0];
					object[] arg = (object[])firstScr[1];

					if(scr[2] == 1){
						game.field.FieldUnit subject
							= (game.field.FieldUnit)arg[0];
						game.field.BattleTarget bt = (game.field.BattleTarget)arg[1];
						int defaultWidth = scr[1];

						for(int i = 0; i < bt.units_.Size(); i ++){
							FieldUnit target
								= (FieldUnit)bt.units_.ElementAt(i);
							StatusBox statusBox = target.GetStatusBox();

							int[] value = aiLockOn_[i];
							int pointX
								= value[0];
							int pointY
								= value[1];

							// The marker frame ((100 + value[6]) / 2) % 2 switches every two
							// counts. For value[6] 0 to 3 it gives 0, 0, 1, 1.
							apdat_.resBattle_.DrawSeb(g, pointX, pointY, 16, ((100 + value[6]) / 2) % 2);

							// Once value[6] reaches value[7], a frame is drawn around the target's
							// status box. Its width argument eases from -4 to 0 over the counts
							// past value[7].
							if(statusBox != null && value[6] >= value[7]){
								pointX = statusBox.x_;
								int _width = Graph.Easing(-4, 0, 3, value[6] - value[7]);

								apdat_.DrawTargetFrame(g, pointX, 0,
									statusBox.GetWidth(), statusBox.GetHeight(),
									false, _width, false);
							}
						}
					}
				}

				apdat_.ClearZSortObjects(0);
				apdat_.DrawEffect3D(null, 0, 0);
				apdat_.RenderEffectObjects(null, 0, 0);
				apdat_.Zsort(0);
				apdat_.DrawZSortObjects(g, 0, false);

				//ボーナス報告
				if(apdat_.auraGaugeUpCardInfo_ != null){
					// The array holds a counter in [0] and, from index 2, pairs of values passed
					// to DrawCardMini, so n is the number of pairs. For example, length 8 gives n
					// = 3 and width (3 - 1) * 11 + 12 - 5 = 29.
					apdat_.auraGaugeUpCardInfo_[0] ++;

					// The report is removed once the counter reaches 30.
					if(apdat_.auraGaugeUpCardInfo_[0] >= 30){
						apdat_.auraGaugeUpCardInfo_ = null;
					}else{
						int frame = apdat_.auraGaugeUpCardInfo_[0];
						int n = (apdat_.auraGaugeUpCardInfo_.Length - 2) / 2;

						int x = VIEW_X + 26;
						int y = VIEW_Y + 4;
						int width = (n - 1) * 11 + 12 - 5;

						// Sprite 154 plays only while the counter is below that sprite's frame
						// count.
						if(0 <= frame && frame < apdat_.resCom_.seb[154].GetMaxFrame()){
							apdat_.resCom_.DrawSeb(g,
								VIEW_X + 15, y, 154, frame);
						}

						// From counter 2 the window is drawn, raised by 0 at first and by 1 pixel
						// from counter 3 on. Cards are laid right to left, 11 pixels apart,
						// starting at point[0] + point[2] + 1.
						if(2 <= frame){
							frame -= 2;
							y += 2;

							int[] point = apdat_.DrawFukidashiWindow(g,
								x, y - AppData.ClampMax(frame, 1),
								width, true);

							for(int i = 0; i < n; i ++){
								apdat_.DrawCardMini(g,
									point[0] + point[2] + 1 - i * 11,
									point[1] - 1,
									apdat_.auraGaugeUpCardInfo_[2 + i * 2],
									apdat_.auraGaugeUpCardInfo_[2 + i * 2 + 1],
									4);
							}
						}
					}
				}

				apdat_.Zsort(4);
				apdat_.DrawZSortObjects(g, 4, false);
			}

			// The command box is drawn in every state at the view's bottom edge. The extra false
			// argument is passed only when IsCmdBoxEnable() is false.
			if(this.IsCmdBoxEnable()){
				cmdBox_.Draw(g, 0, basey_);
			}else{
				cmdBox_.Draw(g, 0, basey_, false);
			}

			// During a card-throw script, scr[1] is the frame and scr[2], scr[3] give the bullet
			// sprite's position. Type-3 cards use black and sprite 147; other cards use white and
			// sprite 48.
			if(GetFirstScriptId() == SCR_THROW_CARD){
				int[] scr = GetFirstScript();

				int color = card_.type_ == 3
					? Graphics.GetColorOfRGB(0, 0, 0) : Graphics.GetColorOfRGB(255, 255, 255);
				int id = card_.type_ == 3 ? 147 : 48;
				int frame = scr[1];

				// Frames below 3 flash a fading 33x50 rectangle over the card. From frame 2 the
				// bullet sprite loops by frame modulo its frame count, so frame 2 shows both.
				if(frame < 3){
					int alpha = Graph.Easing(255, 0, 2, frame - 1, -80);
					g.SetRenderMode(1, alpha, 255 - alpha);
					g.SetColor(color);
					g.FillRect(card_.paintX_, card_.paintY_, 33, 50);
					g.SetRenderMode();
				}

				if(frame >= 2){
					apdat_.resBullet_.DrawSeb(g,
						scr[2], scr[3], id, frame % apdat_.resBullet_.seb[id].GetMaxFrame());
				}
			}

			// The result banner shows while battleResult_ is 0 and battleResultFrame_ is below
			// 100. It is centred in the area between VIEW_Y and the command box, or in the full
			// height above the box in state 5, and scaled from 0 to 1 by a pushed matrix.
			if(battleResult_ == 0 && battleResultFrame_ < 100){
				int _x = 120;
				int _y = VIEW_Y + (view_.GetGameHeight() - CMDBOX_HEIGHT - VIEW_Y) / 2;

				if(state_ == 5){
					_y = (view_.GetGameHeight() - CMDBOX_HEIGHT) / 2;
				}

				float mag = Graph.Easing(0f, 1f, 6f, battleResultFrame_, 80f);
				Matrix m = new Matrix();
				m.SetScale(mag, mag, 0, 0);
				g.PushMatrix(m);

				apdat_.resBattle_.DrawSeb(g, _x, _y, 30);

				// For frames 5 to 10, a white silhouette of the same sprite is overlaid with eased
				// strength.
				if(5 <= battleResultFrame_ && battleResultFrame_ <= 10){
					int r = Util.Easing2(0, 255, 5, battleResultFrame_ - 5, -80);
					g.SetRenderMode(1, r, 255);
					Util.DrawSilhouette(g, _x, _y, apdat_.resBattle_.seb[30], 0, Graphics.GetColorOfRGB(255, 255, 255));
					g.SetRenderMode();
				}

				g.PopMatrix();
			}

			return true;
		}

		public override bool Update()
		{
			base.Update();

			// errFunc_ marks that Update is running, and the finally block resets it to -1 even
			// when an exception escapes.
			errFunc_ = 1;
			errLine_ = 0;

			// Fast mode 1 drops the target rate to 10 fps in states 5 and 6. At 10 fps or below,
			// fConversion doubles the logic steps run per Update.
			if(this.fastMode_ == 1){
				if(this.state_ == 5
					|| this.state_ == 6){
					formMan_.SetTargetFps(10);
				}
			}

			int fConversion = 1;

			if(formMan_.GetTargetFps() <= 10){
				fConversion = 2;
			}

			SpecialButtonEnable = false;

			try{
				UpdateScreenSize();
				ResetViewSize();

				// Outside state 0, sound 32 is stopped on every update. Unless its state reads 2
				// afterwards, the battle BGM is requested: 10 for a boss group or an arena team,
				// otherwise 3.
				if(state_ != 0){
					SoundPlayer player = SoundPlayer.GetInstance();

					player.Stop(apdat_.resSound_.sound[32]);

					if((apdat_.resSound_.sound[32]).GetState() != 2)
					{
						if(groups_[1].IsBoss() || apdat_.battleArenaTeam_ != null){
							apdat_.PlayBgm(10);
						}else{
							apdat_.PlayBgm(3);
						}
					}
				}

				//ダイアログルーチン
				if(this.dialog_ != null){
					// Dialog types 53, 51 and 155 return a chosen action, and nothing is done
					// until result_ is no longer -1.
					if(this.dialog_.type_ == 53
						|| this.dialog_.type_ == 51
						|| this.dialog_.type_ == 155)
					{
						if(this.dialog_.result_ != -1){
							game.Parts parts = this.dialog_.parts_;
							SkillData skill = this.dialog_.skill_;
							game.Card card = this.dialog_.card_;
							ItemData itemData = this.dialog_.itemData_;
							game.field.BattleTarget battleTarget = this.dialog_.battleTarget_;

							if(parts != null){
								battleTarget.from_.fighter_.lastArms_ = parts;
							}

							// && binds tighter than ||, so this runs for a skill whose target_ is
							// -1 or for any enabled battle target.
							if(skill != null && skill.target_ == -1 || battleTarget != null && battleTarget.IsEnable())
							{
								// When the battle target has parts, the action can be lost to
								// paralysis instead of running.
								if(battleTarget != null && battleTarget.parts_ != null && this.activeUnit_.fighter_.ExecuteCheckParalysis()){
									UnitActionParalysis();
								}else{
									// A skill's use count is decremented only while it is
									// positive, so it never drops below 0.
									if(skill != null && this.activeUnit_.skillUseNum_[skill.id_] > 0){
										this.activeUnit_.skillUseNum_[skill.id_] -= 1;
									}

									if(this.card_ != null){
										int ret = GetCardAuraGaugeUp(this.card_);

										if(ret > 0){
											apdat_.AddAuraGauge(
												activeUnit_.fighter_.pilot_,
												ret, false, card_);
										}

										this.card_.comboLevel_ = apdat_.GetCardComboLevel(this.card_.type_, this.card_.value_)[1];
									}

									// Untargeted skills resolve here. Fuel is charged only when no
									// item is used and the skill needs fuel, and item dialogs
									// (type 155) remove the chosen inventory slot. Notice and
									// command-box scripts are then queued, and the state moves to
									// 4.
									if(skill != null && skill.target_ == -1){
										if(itemData == null
											&& skill != null
											&& skill.fuels_[0] > 0)
										{
											this.activeUnit_.fighter_.SubStatus(1, this.activeUnit_.fighter_.GetFuelConsumeSkill(skill));
										}

										if(this.dialog_.type_ == 155 && this.dialog_.result_ != -1){
											apdat_.SubStockItem(apdat_.advInventory_[this.dialog_.result_].id_, 1L);
											apdat_.advInventory_[this.dialog_.result_] = null;
										}

										if(card != null){
											apdat_.AddCardLog(card.type_, card.value_);
										}

										// Skill 120 also clears card_ and, further down, inserts
										// AddScriptWait(5) between the command-box scripts.
										if(skill.id_ == 120){
											this.card_ = null;
										}

										this.cmdBox_.cardSelect_ = -1;

										StatusBox _statusBox = this.activeUnit_.GetStatusBox();

										if(_statusBox != null){
											_statusBox.Effect(7, skill, -1);
										}

										// The notice names the item when one was used, otherwise
										// the skill, and is skipped for card-selecting skills.
										if(!skill.cardSelect_){
											string itemName = itemData != null ? itemData.name_ : skill.name_;
											this.AddScriptNotice(MyFormBase.LT("<1>を使った", this.activeUnit_.GetName() + "\t" + itemName), false);
										}
										this.AddScriptWaitCommandBox();
										this.AddScriptCommandBox(-1, 0, -1);
										if(skill.id_ == 120){
											AddScriptWait(5);
										}
										this.AddScriptCommandBox(0, 1, -1);

										ChangeState(4);
									}else if(skill != null && !skill.CheckTransitionBattle()){
										//写真撮影
										if(skill.id_ == 153){
											this.photoUnit_ = battleTarget.mainTerget_;
											this.photoItem_ = itemData;
											this.photoItemIndex_ = -1;

											if(this.dialog_.type_ == 155 && this.dialog_.result_ != -1){
												this.photoItemIndex_ = this.dialog_.result_;
											}
											this.SetPhotoMode(0);
										}else{
											int skillLevel = 1;

											if(this.activeUnit_.fighter_.pilot_ != null){
												skillLevel = this.activeUnit_.fighter_.pilot_.skillLevel_[skill.id_];
											}
											if(this.dialog_.type_ == 155 && this.dialog_.result_ != -1){
												apdat_.SubStockItem(apdat_.advInventory_[this.dialog_.result_].id_, 1L);
												apdat_.advInventory_[this.dialog_.result_] = null;
											}
											this.ExecuteSkill(this.activeUnit_, skill, parts, battleTarget, skillLevel, itemData);

											ChangeState(4);
										}
									}else{
										// Every other choice starts a battle, passing whether no
										// skill was chosen.
										this.BattleMode(this.activeUnit_, battleTarget, card, skill == null);
									}
								}
							}
						}
					}else{
						// Dialog type 1 with id 8 or 9 escapes on result 0. Id 8 then queues state
						// 2, and id 9 queues a result change.
						if(this.dialog_.type_ == 1){
							if(this.dialog_.dialogId_ == 8 || this.dialog_.dialogId_ == 9)
						    {
								if(this.dialog_.result_ == 0){
									this.UnitActionEscape();

									if(this.dialog_.dialogId_ == 8){
										AddScriptState(2);
									}else{
										AddScriptChangeResult();
									}
								}
							}
						}

						//カード交換
						if(this.dialog_.dialogId_ == 8009
							&& this.dialog_.result_ == 0){
							// A card reset costs value1_ medals and queues the reset and
							// reactivation on the command box.
							main.Counter.CountUp(main.Counter.Type.CardReset,
								dialog_.value1_);
							apdat_.SubMedal(dialog_.value1_, 4, new int[0]);
							this.cmdBox_.AddScriptCardReset();
							this.cmdBox_.AddScriptActive(true);
							this.AddScriptWaitCommandBox();
						}else if(this.dialog_.dialogId_ == 8010
							&& this.dialog_.result_ == 0){
							// Recovery revives the friendly unit whose slot is value2_, and the
							// status box with the same index is used. The active unit's gauge is
							// set to 10000 only while the turn order is rebuilt and then reset to
							// 0.
							Counter.CountUp(Counter.Type.Recovery,
								dialog_.value1_);
							apdat_.SubMedal(dialog_.value1_, 4, new int[0]);

							int recoveryType = this.dialog_.value2_;
							StatusBox statusBox = apdat_.statusBox_[recoveryType];
							statusBox.Effect(1, null);
							apdat_.PlaySe(41);

							FieldUnit rUnit
								= groups_[0].units_[recoveryType];
							rUnit.Recovery();
							statusBox.status_[0] = 0;
							this.activeUnit_.activeGauge_ = 10000;
							this.UpdateTurnOrder();
							this.activeUnit_.activeGauge_ = 0;
							this.UpdateTurnObjects();
							this.AddScriptTurnObjectWait();
						}else if(this.dialog_.dialogId_ == 8015 && this.dialog_.result_ == 0){
							// This opens an inventory select dialog and returns at once, so
							// dialog_ is not cleared and the new dialog is handled on a later
							// update.
							this.photoMedal_ = this.dialog_.value1_;

							this.dialog_
								= new SubForm(SubForm.TYPE_USE_INVENTORY_SELECT, 0, 40);
							this.dialog_.fighter_ = this.activeUnit_.fighter_;
							this.card_ = null;
							this.dialog_.itemData_ = this.shopCamera_;
							this.dialog_.arg1_ = 2;
							base.Push(this.dialog_);
							return true;
						}
					}

					// Handled dialogs are dropped here, so each result is acted on only once.
					this.dialog_ = null;
				}

				int frameConversion = 1;

				// Steps per update are 2 with save setting 9 set to 1, and 20 or 400 while debug
				// keys are held. In state 5, holding key 1048576 sets it to 2. The count is
				// multiplied by fConversion, so 2 × 2 gives 4 steps at 10 fps.
				if((int)apdat_.save_.ints[9] == 1){
					frameConversion = 2;
				}

				if(kairo.common.cfg.Config.DEBUG){
					if(canvas_.CheckKeyState(16)){
						frameConversion = 20;

						if(canvas_.CheckKeyState(32)){
							frameConversion = 400;
						}
					}
				}

				//高速化
				if(state_ == 5){
					if(canvas_.CheckKeyState(1048576)){
						frameConversion = 2;
					}
				}

				//画面遷移
				if(fadeType_ != -1){
					// While a fade runs, no game steps run. After 20 frames, type 1
					// switches state and continues as type 2; type 2 ends the fade and returns
					// false.
					fadeFrame_ ++;

					if(fadeFrame_ > 20)
					{
						this.fadeFrame_ = 0;
						if (this.fadeType_ == 1){
							this.fadeType_ = 2;
							this.ChangeState(this.fadeState_);
							this.fadeState_ = -1;
						}else {
							this.fadeType_ = -1;
							this.SetStateSoftLabel(this.state_);
							return false;
						}
					}

					return true;
				}
				// Steps stop as soon as another form rises above this one. The index i lets
				// _update tell the first step apart from later ones.
				for(int i = 0; i < frameConversion * fConversion; i ++)
				{
					if(!this.apdat_.IsTopForm(this)) break;

					this._update(i);
				}

				for(int i = 0; i < turnObjects_.Size(); i ++){
					object[] ret = (object[])turnObjects_.ElementAt(i);
					FieldUnit unit = (FieldUnit)ret[1];
					this.GetUnitOrderImage(unit, true);
				}

				this.SetStateSoftLabel();
			}
			finally{
				// The touch flags are reset in finally, so each request lasts for one update only.
				TouchCardReset = false;
				TouchRecovery = -1;

				errFunc_ = -1;
			}

			errFunc_ = -1;

			return true;
		}

		public void ExternalUpdate()
		{
			// Calls __update directly, skipping the dialog and form checks and the buffer clearing
			// done in _update.
			__update(1);
		}

		private bool _update(int frameCount)
		{
			// While a dialog is open this returns true without updating. For steps after the
			// first, it returns false once another form is on top, and it returns true if this
			// form is not current.
			if(dialog_ != null) return true;

			if(frameCount > 0 && formMan_.GetTopForm() != this)
			{
				return false;
			}

			if(formMan_.GetCurrentForm() != this) return true;

			try{
				return __update(frameCount);
			}finally{
				// Every unit's effectMoveBuffer_ in all groups is emptied after each step, even
				// when __update throws.
				for(int i = 0; i < groups_.Length; i ++){
					for(int j = 0; j < groups_[i].unitList_.Size(); j ++){
						FieldUnit unit
							= (FieldUnit)groups_[i].unitList_.ElementAt(j);

						if(unit.fighter_.effectMoveBuffer_ != null){
							unit.fighter_.effectMoveBuffer_.RemoveAllElements();
						}
					}
				}
			}
		}
	}
}
