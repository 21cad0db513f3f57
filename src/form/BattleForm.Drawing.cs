/*
 * Draws one frame of the battle screen and releases the form's resources when it finishes. _draw
 * branches on state_: state 5 shows every visible viewport through DrawViewport (or a cached
 * offscreen image). Other states draw one scene through RenderViewport (or the cached image) and
 * then, for GUI graphics only, add overlays: target markers, the camera button, status boxes, the
 * command box, target ranges and the photo-mode gauge and result panel. RenderViewport and
 * DrawViewport share the apdat_ z-sort list, which RenderViewport clears and refills. Finish
 * disposes the cached images and drops the battle references, after which _draw cannot run because
 * it dereferences groups_ and cmdBox_.
 */
using data;
using game;
using game.field;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;

using Card = game.Card;

namespace form
{
	using java.util;
	using java.lang;
	
	/// <summary>
	/// 新しい戦闘・カードゲーム戦闘のフォーム。
	/// </summary>
	public partial class BattleForm : MyFormBase
	{
		public void _draw(Graphics g)
		{
			// State 5 draws only the scene, with no overlays or touch regions.
			if (state_ == 5) {
				
				if (offscreen_ != null) {
					// Copying the cached image avoids rebuilding and z-sorting the scene this
					// frame.
					g.DrawImage(offscreen_.Image, 0, 0, 0, 0, view_.GetGameWidth(), view_.GetGameHeight());
				} else {
					DrawViewport(g);
				}
				
			} else {
				
				if (offscreen_ != null) {
					g.DrawImage(offscreen_.Image, 0, 0, 0, 0, view_.GetGameWidth(), view_.GetGameHeight());
					// The aura gauge is drawn here only on top of the cached image; the
					// live-render branch below does not draw it.
					apdat_.DrawAuraGauge(g,VIEW_X,VIEW_Y,false);
				} else {
					g.SetColor(0,0,0);
					g.FillRect(0,0,view_.GetGameWidth(),view_.GetGameHeight());
					RenderViewport(g,commandView_[1],VIEW_X,VIEW_Y,false);
				}
				
				// Non-GUI graphics stop here, so they receive only the scene; everything after
				// this adds overlays and touch regions.
				if (!g.IsGUI()) return;
				
				if (state_ != 8) {
					int[] a;
					FieldGroup wh = groups_[1];
					// vj indexes both unitCells_ and wh.units_, so each cell is paired with the
					// group-1 unit in the same slot, and empty slots draw nothing.
					for (int vj = 0; vj < unitCells_.Length; vj ++) {
						a = unitCells_[vj];
						int index = a[0];
						int area = a[1];
						// Markers appear in state 3, or in states 6 and 4 while the active unit's
						// group type is 0.
						if (state_ == 3 || ((state_ == 6 || state_ == 4) && (activeUnit_ != null && activeUnit_.GetGroupType() == 0))) {
							wh = groups_[1];
							// dfa counts the occupied slots in group 1; it is passed to
							// GetHitRatio only for the area-scope case below.
							int dfa = 0;
							for (int gg = 0; gg < wh.units_.Length; gg++) {
								if (wh.units_[gg] != null) dfa ++;
							}
							// hitRatio_ is reset with -1 before this cell's ratio entry is
							// recorded.
							main.Util.ArrayInit(hitRatio_,-1);
							int dfb = 0;
							FieldUnit targetUnit = wh.units_[vj];
							
							if (targetUnit != null) {
								Fighter tokenFg = targetUnit.token_;
								Fighter fg = targetUnit.fighter_;
								// Fighters with durability 0 or less get no marker.
								if (fg.GetDurability() > 0) {
									int[] rect = tokenFg.GetRenderRect();
									int w = rect[2];
									int src = 4;
									
									// x and y are the anchor above the token's render rect and are
									// used only by the photo gauge. Example: y_ 100, h_ 20,
									// rect[1] -30 gives y = 80 - 30 - 4 - 4 = 42, then y is raised
									// to at least VIEW_Y + 2.
									int x = (int) tokenFg.x_ - w / 2;
									int y = (int) (tokenFg.y_ - tokenFg.h_) + rect[1] - src - 4;
									if (y < VIEW_Y + 2) y = VIEW_Y + 2;
									
									// While a visible token has a bubble with fukidashiPosition_
									// 0, y is bounded below by pos[1] - pos[2] + 1 through
									// ClampMin.
									if (targetUnit.fukidashiNo_ != -1 && targetUnit.fukidashiPosition_ == 0 && tokenFg.IsVisible()) {
										int[] pos = tokenFg.GetFukidashiPosition();
										y = AppData.ClampMin(y,pos[1] - pos[2] + 1);
									}
									
									SubForm subf = null;
									// A top form with id 6 is cast to SubForm. Markers are shown
									// only while the command box is in mode 5 or that SubForm has
									// type_ 53.
									if (formMan_.GetTopForm().GetId() == 6) {
										subf = (SubForm) formMan_.GetTopForm();
									}
									if (cmdBox_.mode_ == 5 ||
									subf != null && subf.type_ == 53) {
									
										Parts hitParts = null;
										SkillData skill = null;
										ItemData item = null;
										int[] enemyAction = null;
										
										// 行動決定確認
										BattleTarget exeTarget = null;
										// In mode 5 the pending action comes from the selected
										// target; the enemy action row is looked up only when
										// cactNo_ is not -1.
										if (cmdBox_.mode_ == 5) {
											exeTarget = cmdBox_.GetSelectTarget();
											if (exeTarget != null) {
												hitParts = exeTarget.parts_;
												skill = exeTarget.skill_;
												item = exeTarget.item_;
												if (exeTarget.cactNo_ != -1) {
													enemyAction = exeTarget.from_.fighter_.creature_.actionData_[exeTarget.cactNo_];
												}
											}
										} else {
											
											// The SubForm's selected row holds a parts index into
											// parts_[1] of the active airplane; -1 means no parts.
											if (subf.qlist1_[subf.select_][0] != -1) {
												hitParts = activeUnit_.fighter_.airplane_.parts_[1][subf.qlist1_[subf.select_][0]];
											}
											skill = subf.skill_;
											item = subf.itemData_;
											
										}
											
										// GUI表示
										bool guiDraw = true;
										bool drawRatio = true;
										
										// Attribute priority: the parts' own attribute overrides
										// its bullet's, an enemy action uses the bullet from
										// bulletData_[enemyAction[10]], and a skill attribute
										// other than -1 overrides all of them.
										int forceDisplayAri = -1;
										if (hitParts != null) {
											forceDisplayAri = hitParts.GetBullet().attribute_;
											if (hitParts.GetAttribute() != -1) forceDisplayAri = hitParts.GetAttribute();
											PartsData partsData = hitParts.GetData();
											// Parts that cannot attack air hide the marker when
											// the group's area_ is 2; parts that cannot attack
											// ground hide it for any other area.
											if (wh.area_ == 2 && !partsData.IsAttackToAir()) guiDraw = false;
											if (wh.area_ != 2 && !partsData.IsAttackToGround()) guiDraw = false;
										}
										else if (enemyAction != null) {
											forceDisplayAri = apdat_.bulletData_[enemyAction[10]].attribute_;
										}
										else if (skill != null) {
											// A skill with no parts and no enemy action shows no
											// hit ratio, which lets the photo-gauge branch run
											// instead.
											drawRatio = false;
										}
										
										if (skill != null) {
											if (skill.attribute_ != -1) forceDisplayAri = skill.attribute_;
											// targetArea_ -1 leaves guiDraw as it was; 1 shows the
											// marker and any other value hides it.
											if (skill.targetArea_[wh.area_] != -1) {
												guiDraw = skill.targetArea_[wh.area_] == 1;
											}
										}
										
										if (guiDraw) {
										// rect[0 〜 3] == 座標/座標/幅/高さ
										int rx = (int) tokenFg.x_ + rect[0];
										int ry = (int) (tokenFg.y_ - tokenFg.h_) + rect[1];
										int rw = rect[2];
										int rh = rect[3];
										// Short rects are padded to 26 pixels by growing upward,
										// so the bottom edge stays put. Example: rh 20 moves ry up
										// by 6 and sets rh to 26.
										if (rh < 26) {
											ry -= 26 - rh;
											rh = 26;
										}
										
										// 耐性ゲージ
										if (drawRatio) {
											// Both fighters get temporary action info before the
											// affinity and hit queries; the argument-less
											// SetActionInfo calls below reset them, so the set and
											// reset calls must stay paired.
											fg.SetActionInfo(null,-1,null,null,-1,activeUnit_.fighter_,hitParts == null ? -1 : hitParts.GetCategoryId(),2);
											int rankIndex = fg.GetAttributAffinity(forceDisplayAri);
											int raKind = -1;
											// Only affinity ranks 0, 1 and 3 map to an icon; any
											// other rank draws none.
											if (rankIndex == 0) raKind = 0;
											if (rankIndex == 1) raKind = 1;
											if (rankIndex == 3) raKind = 3;
											if (raKind != -1) apdat_.resCom_.DrawSebAnchor(g,rx + rw/2,ry + rh/2, 103,raKind, 34);
										
											// 命中ゲージ
												
											activeUnit_.fighter_.SetActionInfo(hitParts,hitParts == null ? -1 : hitParts.GetCategoryId(),null,skill, activeUnit_.fighter_.GetUseAuraLevel(2) ,fg,-1,1);
											// The card's combo level is set only for the
											// GetHitPower call and is zeroed right after, so card_
											// is left as it was found.
											card_.comboLevel_ = apdat_.GetCardComboLevel(card_.type_,card_.value_)[1];
											int[] power = activeUnit_.fighter_.GetHitPower(fg,hitParts,null,card_);
											card_.comboLevel_ = 0;
											int ratio = 100;
											// With a chosen target, the ratio uses that target.
											// Otherwise the attack scope decides: scope kind 4
											// with af[1] set also passes af[1] and the
											// occupied-slot count dfa.
											if (exeTarget == null) {
												int[] af = activeUnit_.fighter_.GetAttackScope(hitParts,enemyAction,skill);
												
												if (af[0] == 4 && af[1] != -1) {
													ratio = fg.GetHitRatio(activeUnit_.fighter_,power[0],power[1],forceDisplayAri,af[1],dfa);
												} else {
													ratio = fg.GetHitRatio(activeUnit_.fighter_,power[0],power[1],forceDisplayAri);
												}
											} else {
												ratio = fg.GetHitRatio(activeUnit_.fighter_,power[0],power[1],forceDisplayAri,exeTarget);
											}

											// Each recorded entry holds the marker centre x, the
											// number's y (11 below centre) and the ratio.
											hitRatio_[dfb][0] = rx + rw / 2;
											hitRatio_[dfb][1] = ry + rh / 2 + 11;
											hitRatio_[dfb][2] = ratio;
											dfb ++;
											
											// Ratios of 20 or less use number image 64; higher
											// ratios use 65.
											apdat_.DrawNumImage(g, ratio <= 20 ? 64 : 65,string.Empty,ratio,";",rx + rw/2,ry + rh/2 + 11,0,34);
											
											fg.SetActionInfo();
											activeUnit_.fighter_.SetActionInfo();
										}
										// 撮影ゲージ
										else if (skill != null && skill.id_ == 153) {
											CreatureData creature = fg.creature_;
											if (creature != null) {
												// The gauge is at least 30 pixels wide and is
												// centred on the token anchor.
												int pw = AppData.ClampMin(w,30);
												int px = x + w / 2;
												int py = y + src + 4;
												
												apdat_.DrawPhotoGauge(g,px,py,pw,creature.photoPoint_,creature.GetPhotoPointMax(),2);
												if (creature.photoBestRank_ != -1) {
													// The best-rank icon is drawn at half scale;
													// PushMatrix and PopMatrix must stay paired.
													g.PushMatrix(kairo.unity.ui.Matrix.Scale(0.5f,0.5f,0,0));
													apdat_.resCom_.DrawSeb(g,px,py - 2,199,creature.photoBestRank_);
													g.PopMatrix();
												}
											}
										}
										}
									}
								}
							}
						}
					}
				}
				
				// The camera button picks the flag-256 inventory item with the lowest toolValue_.
				// Because of <=, ties go to the later slot. With no such item it falls back to
				// shopCamera_.
				if (SpecialButtonEnable && shopCamera_ != null && apdat_.battleArenaTeam_ == null) {
					ItemData camera = null;
					for (int i = 0; i < apdat_.advInventory_.Length; i ++) {
						ItemData item = apdat_.advInventory_[i];
						if (item != null && item.Check(256)) {
							if (camera == null || item.toolValue_ <= camera.toolValue_) {
								camera = item;
							}
						}
					}
					if (camera == null) {
						camera = shopCamera_;
					}
					
					if (camera != null) {
						int cameraX = view_.GetGameWidth() - 14 - 2;
						int cameraY = VIEW_Y + 2;
						apdat_.DrawIcon(g,cameraX,cameraY,camera,true);
					
						int cameraCount = 0;
						// The count matches slots by reference to the chosen item, so a fallback
						// shopCamera_ counts only if that same object sits in the inventory.
						for (int i = 0; i < apdat_.advInventory_.Length; i ++) {
							ItemData item = apdat_.advInventory_[i];
							if (item == camera) {
								cameraCount ++;
							}
						}
						if (cameraCount > 0) {
							apdat_.DrawNumImage(g, 65, cameraCount, cameraX + 14, cameraY + 14, 0, 68);
						} else {
							g.PushMatrix(Matrix.Scale(0.5f,0.5f,0,0));
							apdat_.resCom_.DrawSebAnchor(g,cameraX + 14,cameraY + 14,145,0,68);
							g.PopMatrix();
						}
						// The touch region covers the 14×14 icon, with extra margin for easier
						// tapping.
						GameView.AddTouch(g,2,cameraX,cameraY,14,14,0
							,TouchOption.Create(0x100).Keys(0x2000000).Margin(10,10,5,10));
					}
				}

				// Boxes without front_ are drawn in pass 0 and front_ boxes in pass 1, so front
				// boxes end up on top.
				for (int pass = 0; pass < 2; pass ++)
					for (int i = 0; i < apdat_.statusBox_.Length; i ++) {
						StatusBox sf = (StatusBox) apdat_.statusBox_[i];
						if (pass == 0 && sf.front_ || pass == 1 && !sf.front_) continue;
						// A box is highlighted when its unit is the active unit, compared by
						// reference.
						sf.Draw(g,0,0,2,activeUnit_ != null && (object)sf.unit_ == (object)activeUnit_,-1,false);
					}

				// 行動指示窓の表示
				cmdBox_.DrawDelay(g);
				cmdBox_.AddTouch(g,0,0);

				// The target-range table comes from the same two sources as the markers:
				// command-box mode 5 or a SubForm of type 53.
				FormBase subForm = formMan_.GetTopForm();
				if (state_ != 8) {
					BattleTarget[][] targetTable = null;
					if (cmdBox_.mode_ == 5) {
						targetTable = cmdBox_.targetTable_;
					} else if (subForm.GetId() == 6 && ((SubForm) subForm).type_ == 53) {
						targetTable = ((SubForm) subForm).battleTargets_;
					}
					if (targetTable != null) {
						for (int lj = 0; lj < targetTable.Length; lj ++) {
							for (int dk = 0; dk < targetTable[lj].Length; dk ++) {
								apdat_.DrawTargetRange(g,targetTable[lj][dk],dk,lj);
							}
						}
					}
				}
				
				// 通知メッセージを表示
				if (noticeText_ != null) {
					// While a notice is shown, touch 2 is registered over the screen.
					GameView.AddTouch(2);
				}
				
				
				
				// 写真撮影モード //
				
				if (state_ == 8) {
				
					// The timing gauge is shown while aiming and hidden once photoMode_ reaches 2.
					if (photoMode_ != 2) {
						int gaugeOurter = 5;
						int gaugeMargin = 1;
						int[] source = apdat_.resBattle_.seb[34].GetBoundingRect();
						int sx = source[2];
						int sy = source[3];
						int gaugeX = (view_.GetGameWidth() - sx) / 2;
						int gaugeY = VIEW_Y + 40;
						int dw = sx;
						int dh = sy;
						if (photoMode_ == 0) {
							// In mode 0 the gauge box eases from 0×30 to full size over 5 frames
							// and stays centred.
							dw = Graph.Easing(0,sx,5,frame_);
							dh = Graph.Easing(30,sy,5,frame_);
						}
						
						int dx = (view_.GetGameWidth() - dw) / 2;
						int dy = gaugeY;
						apdat_.DrawSeb(g,dx,dy,apdat_.resBattle_.seb[34],apdat_.resBattle_.img,0,1000,1000,dw,dh);
						
						// elapsed is the position inside one cycle of interval plus margin; after
						// a key press, it is frozen at the press time. Example: interval 1000,
						// margin 200, elapsed 700 and 20 cells give onTarget (700 - 100) * 20 /
						// 1000 = 12.
						long elapsed = (JSystem.CurrentTimeMillis() - photoTargetBeginTime_) % (photoTargetInterval_ + photoTargetMargin_);
						if (photoTargetOnKeyTime_ != -1) {
							elapsed = (photoTargetOnKeyTime_ - photoTargetBeginTime_) % (photoTargetInterval_ + photoTargetMargin_);
						}
						int onTarget = (int)((elapsed - photoTargetMargin_ / 2) * photoTargetGauge_.Length / photoTargetInterval_);
						if (photoMode_ == 0) onTarget = -1;
						if (photoMode_ == 2) onTarget = photoTarget_;
						if (photoMode_ == 0) {
							g.SetClip(dx,dy,dw,dh);
						}
						int onX = 0;
						int onY = 0;
						// Cells are drawn mirrored: screen position i shows gauge entry
						// Length-1-i. Entries up to onTarget use frame index + 10, and a negative
						// onTarget lights none.
						for (int i = 0; i < photoTargetGauge_.Length; i ++) {
							int in2 = photoTargetGauge_.Length - 1 - i;
							int index = photoTargetGauge_[in2];
							int x = dx + 8 + gaugeOurter * i;
							int y = gaugeOurter - 1;
							
							int y1 = dy + 9;
							if (photoMode_ == 2 && in2 == onTarget) {
								// In mode 2 the hit cell eases 20 pixels upward.
								y1 = Util.Easing2(y1,y1 - 20,10,frame_,80);
							}
							
							int common = index;
							if (in2 <= onTarget) common += 10;
							if (photoTarget_ == i) {
								short[] rect = apdat_.resBattle_.seb[33].GetBoundingRect(common);
								onX = x + rect[2] / 2;
								onY = y1 + rect[3] / 2;
							}
							
							apdat_.resBattle_.DrawSeb(g,x,y1,33,common);
						}
						
						if (photoMode_ == 0) {
							g.ClearClip();
						}
						
						// Labels and the corner piece are clipped to the gauge box.
						g.SetClip(dx,dy,dw,dh);
						apdat_.resBattle_.DrawSebAnchor(g,gaugeX + sx - 5,gaugeY + sy - 5,32,0,68);
						// Labels are grouped in runs of equal adjacent values: one label is
						// centred under each run and i skips past it. Example: values A, A, B give
						// an A label between the first two cells and a B label under the third.
						for (int i = 0; i < photoTargetGauge_.Length; i ++) {
							int in2 = photoTargetGauge_.Length - 1 - i;
							int ptg = photoTargetGauge_[in2];
							int spaniLength = 1;
							for (int hh = i + 1; hh < photoTargetGauge_.Length; hh ++) {
								if (photoTargetGauge_[photoTargetGauge_.Length - 1 - hh] != ptg) break;
								spaniLength ++;
							}
							int x = dx + 8 + gaugeOurter * i;
							int x2 = dx + 8 + gaugeOurter * (i + spaniLength);
							int x3 = x + (x2 - x) / 2;
							int y = dy + 46;
							apdat_.resBattle_.DrawSebAnchor(g,x3 - 1,y,35,ptg,2);
							i += spaniLength - 1;
						}
						g.ClearClip();
					}
					
					if (photoMode_ == 2) {
						
						// 写真に閃光を添えるように
						int shutterFlashA = Graph.Easing(200,0,6,photoFrame_ - 2,-80);
						if (shutterFlashA > 0) {
							g.SetRenderMode(1,shutterFlashA,255);
							g.SetColor(255,255,255);
							g.FillRect(0,0,view_.GetGameWidth(),view_.GetGameHeight());
							g.SetRenderMode();
						}
						
						if (photoFrame_ < 10) {
							
							if (photoFrame_ == 5) {
									
								// The photo is built through RunOnUpdate rather than during
								// drawing; it first appears at writeFrame 30, which is photoFrame_
								// 38.
								IApplication.GetCurrentApp().RunOnUpdate(delegate() {
									photoImage_ = apdat_.MakePhoto(photoUnit_.fighter_.creature_,field_.stage_,photoRank_);
								});
								
							}
							
							// Over frames 0–9, the black fill and a circle of radius titleR go
							// through figure clipping, with the radius easing from 180 to 0 and
							// back to 180. A grey overlay whose level follows titleR is drawn on
							// top.
							int titleR = 180;
							if (photoFrame_ < 5) {
								titleR = Graph.Easing(180,0,5,photoFrame_,80);
							} else if (photoFrame_ < 10) {
								titleR = Graph.Easing(0,180,5,photoFrame_ - 5,-80);
							}
							g.SetFigureClipBegin(true);
							g.SetColor(0,0,0);
							g.FillRect(0,0,view_.GetGameWidth(),view_.GetGameHeight());
							g.SetFigureClipMode(false);
							if (titleR > 0) g.FillArc(view_.GetGameWidth()/2 - titleR,view_.GetGameHeight()/2 - titleR,titleR*2,titleR*2,0,360);
							g.SetFigureClipEnd();
							
							int titleA = Graph.Easing(30,60,180,titleR,-80);
							g.SetColor(titleA,titleA,titleA);
							g.FillRect(0,0,view_.GetGameWidth(),view_.GetGameHeight());
						}
						if (photoFrame_ >= 8) {
							// writeFrame counts from photoFrame_ 8, when the result panel appears;
							// at writeFrame 45 the panel sits 1 pixel lower.
							int writeFrame = photoFrame_ - 8;
							int panelX = 76;
							int panelY = (int) photoY_;
							
							int magnify = 76;
							int magnifyMargin = 5;
							
							int panelW = 88;
							int panelH = 108;
							
							if (writeFrame == 45) {
								panelY ++;
							}
							
							int[] photoSize = apdat_.DrawPhotoFrame(g,panelX,panelY,null,panelW,panelH);
							
							int magnifyX = panelX + photoSize[0];
							int magnifyY = panelY + photoSize[1];
							
							int photoA = Graph.Easing(0,255,5,writeFrame - 30,0);
							g.SetRenderMode(0,photoA,0);
							g.PushMatrix(kairo.unity.ui.Matrix.Scale(0.5f,0.5f,0,0));
							g.DrawImage(photoImage_,magnifyX,magnifyY);
							g.PopMatrix();
							g.SetRenderMode();
							
							
							int pointY = magnifyY + magnify + magnifyMargin;
							int pointW = panelW - 33;
							
							CreatureData creature = photoUnit_.fighter_.creature_;
							
							apdat_.DrawPhotoGauge(g,magnifyX,pointY,pointW,creature.photoPoint_,creature.GetPhotoPointMax(),0);
							// The points-gained number slides in from 20 pixels right once
							// writeFrame passes 45.
							if (photoPointAddMax_ > 0) {
								if (writeFrame > 45) {
									apdat_.DrawNumImage(g, 201, ":", photoPointAddMax_, string.Empty,
										magnifyX + pointW + 1 - Graph.Easing(20,0,5,writeFrame - 45,80),
										pointY - 2,0,0);
								}
							}
							
							// The rank stamp starts at photoFrame_ 48 and shrinks from scale 3 to
							// 0.67.
							writeFrame -= 40;
							if (writeFrame >= 0) {
								
								float rankShowingR = Graph.Easing(3f,0.67f,5f,writeFrame,-80);
								g.PushMatrix(Matrix.Scale(rankShowingR,rankShowingR,0,0));
								// A failed photo (rank -1) uses a separate battle sprite instead
								// of a rank icon.
								if (photoRank_ == -1) {
									apdat_.resBattle_.DrawSeb(g,magnifyX + 38,magnifyY + 38,31);
								} else {
									apdat_.resCom_.DrawSeb(g,magnifyX + 7,magnifyY + 76 - 8,199,photoRank_);
								}
								g.PopMatrix();
							}
								
							if (photoFin_) {
								string msg = string.Empty;
								// Full photo points outrank any shot-rank message unless LTCHECK
								// is set.
								if (creature.photoPoint_ >= creature.GetPhotoPointMax() && !cfg.MyConfig.LTCHECK) {
									msg = MyFormBase.LT("偵察完了!!");
								} else if (photoRank_ == 3) {
									msg = MyFormBase.LT("ベストショット!!");
								} else if (photoRank_ == 2) {
									msg = MyFormBase.LT("良い写真です!!");
								} else if (photoRank_ == 1) {
									msg = MyFormBase.LT("手ぶれ写真");
								} else if (photoRank_ == 0) {
									msg = MyFormBase.LT("見切れ写真");
								} else if (photoRank_ == -1) {
									msg = MyFormBase.LT("撮影に失敗…");
								}
								
								g.PushFont(8);
								g.SetColor(60,100,200);
								g.DrawString(msg,panelX + panelW / 2,panelY + panelH - 3,66);
								g.PopFont();
								
								apdat_.resCom_.DrawSeb(g,panelX + panelW - 5,panelY + panelH - 3,42);
								// The sprite's animation frame advances once per draw.
								apdat_.resCom_.seb[42].Frame();
							}
						}
					}
					// The finished result screen registers touch 2.
					if (photoMode_ == 2 && photoFin_) {
						GameView.AddTouch(2);
					}
				}
			}
		}
		
		/// <summary>
		/// Each visible viewport is drawn at its own rect, followed by a name plate and gauge for
		/// each of its units, its borders and a start fade. A screen frame and any view-change fade
		/// then cover all viewports.
		/// </summary>
		public void DrawViewport(Graphics g)
		{
			for (int pass = 0; pass < apdat_.viewportList_.Size(); pass ++) {
				Viewport view = (Viewport) apdat_.viewportList_.ElementAt(pass);
				if (!view.visible_) continue;
				int[] area = view.GetViewRect();
				RenderViewport(g,view,area[0],area[1],false);
				
				// This draws the z-sort list again with argument 1, on top of the scene
				// RenderViewport just filled, and outside the viewport clip.
				apdat_.DrawZSortObjects(g,0,1,false);
				
				for (int i = 0; i < view.units_.Size(); i ++) {
					// The viewport's width is split evenly between its units; ab gives this unit's
					// left and right bounds.
					int[] ab = apdat_.GetEvenlyDivisionArea(0,area[2],0,i,view.units_.Size());
					FieldUnit unit = (FieldUnit) view.units_.ElementAt(i);
					Fighter fg = unit.fighter_;
					
					string name = string.Empty;
					// The active unit shows the name of its selected parts, skill or item, and
					// falls back to its own name.
					if ((object) activeUnit_ == (object) unit) {
						if (battleTarget_.IsParts()) {
							name = battleTarget_.parts_.GetName();
						} else if (battleTarget_.IsSkill()) {
							name = battleTarget_.skill_.name_;
						} else if (battleTarget_.IsItem()) {
							name = battleTarget_.item_.name_;
						} else {
							name = activeUnit_.GetNameP();
						}
					} else {
						name = unit.fighter_.GetNameP();
					}
					
					// The name plate takes half the unit's span, capped at 100, and the gauge
					// fills the rest. Example: span 0–300 gives a 100-pixel plate and a 200-pixel
					// gauge.
					int w = AppData.ClampMax(100,(ab[1] - ab[0]) / 2);
					int rx = ab[0];
					int y = area[1] + area[3] - 18;
					apdat_.resBattle_.DrawSeb(g,rx,y,10,0);
					apdat_.DrawSebRepeat(g,apdat_.resBattle_,rx + 5,y,10,1,w - 10);
					apdat_.resBattle_.DrawSeb(g,rx + w - 5,y,10,2);
					
					int sw = w - 3 - 3;
					g.SetClip(rx + 3,0,sw,view_.GetGameHeight());
					
					g.PushFont(10);
					int wid = g.GetFont(null).StringWidth(name);
					int sp = AppData.ClampMin(rx + sw / 2 - wid / 2,rx + 3);
					g.SetColor(255,255,0);
					kairo.unity.ui.TextLayout.Draw(g,name,rx + 3,y + 1,sw,18,g.GetColor(),0,34);
					g.ClearClip();
					g.PopFont();
					
					rx += w;
					w = ab[1] - rx;
					y = area[1] + area[3] - 17;
					
					apdat_.DrawSebRepeat(g,apdat_.resBattle_,rx,y,11,0,w);
					
					// A fighter whose status 0 is 0 or less and that has an airplane shows the
					// airplane's durability instead of status 0.
					if (fg.GetStatus(0) <= 0 && fg.airplane_ != null) {
						apdat_.DrawDurabilityGauge(g,rx + 1,y + 3,w - 2,fg.airplane_);
					} else {
						apdat_.DrawGauge(g,rx + 1,y + 3,w - 2,fg.GetStatus(0),fg.GetStatusLimit(0)[1],1);
					}
				}
				
				
				g.ClearClip();
				g.SetColor(0,0,0);
				// A one-pixel black edge is drawn on the left or top only when the viewport's
				// ratio in that direction is positive.
				if (view.viewRatio_[0] > 0) {
					g.FillRect(area[0],area[1],1,area[3]);
				}
				if (view.viewRatio_[1] > 0) {
					g.FillRect(area[0],area[1],area[2],1);
				}
				
				// In state 5, each viewport fades in from black over the first 5 frames.
				if (state_ == 5 && frame_ < 5) {
					int a = Graph.Easing(200,0,5,frame_);
					g.SetRenderMode(1,a,255 - a);
					g.SetColor(0,0,0);
					g.FillRect(area[0],area[1],area[2],area[3]);
					g.SetRenderMode();
				}
			}
			
			int[] rect2 = GetViewScreen();
			apdat_.DrawScreenFrame(g,rect2[0]-3,rect2[1]-3,rect2[2]+6,rect2[3]+6);
			
			if (viewChange_ != null) {
				// A view change fades to black over the first half of length_ and back out over
				// the rest. Example: length 10 fades in over frames 0–4 and out over 5–9.
				int frame2 = viewChange_.length_ / 2;
				int aska = 0;
				if (viewChange_.frame_ < frame2) {
					aska = Graph.Easing(0,255,frame2,viewChange_.frame_);
				} else {
					aska = Graph.Easing(255,0,viewChange_.length_ - frame2,viewChange_.frame_ - frame2 + 1);
				}
				if (aska != 0) {
					g.SetRenderMode(1,aska,255 - aska);
					g.SetColor(0,0,0);
					g.FillRect(rect2[0],rect2[1],rect2[2],rect2[3]);
					g.SetRenderMode();
				}
			}
		}
		
		/// <summary>
		/// The origin is shifted so that the view rect's top-left lands at (x, y). The camera
		/// altitude is raised to at least GetAltitudeMin for this render only and is restored, with
		/// the origin, in the finally block even if drawing throws.
		/// </summary>
		public void RenderViewport(Graphics g,Viewport view,int x,int y,bool bgOnly)
		{
			int[] area = view.GetViewRect();
			g.SetOrigin(x - area[0],y - area[1]);
			
			float height = view.camera_[2];
			
			try {
				view.camera_[2] = AppData.ClampMin(view.camera_[2],view.GetAltitudeMin());
				apdat_.ClearZSortObjects(0);
				
				MakeZObjects(view,bgOnly);
				
				// All five z-sort passes run before anything is drawn.
				for (int pass = 0; pass < 5; pass ++) {
					apdat_.Zsort(pass,0);
				}
				// Clipping to the view rect is applied only for GUI graphics.
				if (g.IsGUI()) {
					g.SetClip(area[0],area[1],area[2],area[3]);
				}
				apdat_.DrawZSortObjects(g,0,BitUtil.Off(-1,1),false);
				if (g.IsGUI()) {
					g.ClearClip();
				}
			} finally {
				view.camera_[2] = height;
				g.SetOrigin(0,0);
			}
		}
		
		public override bool Resume()
		{
			base.Resume();
			return true;
		}
		
		/// <summary>
		/// Disposes the cached images and empties or drops every battle reference, so the form
		/// holds nothing once it is finished.
		/// </summary>
		public override bool Finish()
		{
			base.Finish();
			
			apdat_.ClearPopupMessages();
			apdat_.effect_.RemoveAllElements();
			
			if (imgBuffer_ != null) imgBuffer_.Dispose();
			imgBuffer_ = null;
			// Each entry of unitOrderImages_ is an object array whose slot 1 holds an image; only
			// non-null images are disposed.
			for (int i = unitOrderImages_.Size() - 1; i >= 0; i --) {
				object[] ai = (object[]) unitOrderImages_.ElementAt(i);
				Image image = (Image)ai[1];
				if (image != null) {
					image.Dispose();
				}
			}
			unitOrderImages_.RemoveAllElements();
			
			if (offscreen_ != null) {
				offscreen_.Dispose();
			}
			offscreen_ = null;
			
			if (offEnemy_ != null) {
				offEnemy_.Dispose();
			}
			offEnemy_ = null;
			
			if (offLeft_ != null) {
				offLeft_.Dispose();
			}
			offLeft_ = null;
			
			// The group-0 target is cleared before groups_ itself is dropped.
			groups_[0].target_ = null;
			activeUnit_ = null;
			field_ = null;
			cmdBox_ = null;
			groups_ = null;
			beginMembers_ = null;
			unitCells_ = null;
			// script_ and turnObjects_ are emptied in place rather than set to null.
			if (script_ != null) {
				script_.RemoveAllElements();
			}	
			parallelScriptGroup_ = null;
			parallelScriptExecuteArgument_ = null;
			aiLockOn_ = null;
			actUnit_ = null;
			actTarget_ = null;
			scriptGroups_ = null;
			battleTarget_ = null;
			creaturesCount_ = null;
			viewChange_ = null;
			viewportList_ = null;
			commandView_ = null;
			passiveActionGroups_ = null;
			passiveUnit_ = null;
			passiveUnitLog_ = null;
			if (turnObjects_ != null) {
				turnObjects_.RemoveAllElements();
			}
			reinforseMoveUnits_ = null;
			reinforseStandUnits_ = null;
			
			reinforceIndicies_ = null;
			return true;
		}
	}
}
