/*
 * Draws one game frame and runs its per-frame logic. DynamicRender z-sorts and draws the scene,
 * then overlays the HUD: level, rank and stamina, then either the info for a touched object or a
 * status bar with item, airplane and hangar work counters and timed notices. IsHangarInfo decides
 * whether a hangar header is drawn. Update handles fades and input first, and either may return
 * early. It then runs _update up to steps*speed times while this form is on top. The deactive_
 * flag, set in Update and cleared in its finally block, triggers a one-time refresh each time the
 * form becomes top again.
 */
using java.lang;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.graphics;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using game.room;
using System;

namespace form {
public partial class GameForm : MyFormBase, JRunnable {
	/// <summary>
	/// Returns false without drawing when the offscreen already holds an image and the form is
	/// inactive, so the previous frame stays on screen; otherwise it draws everything and returns
	/// true.
	/// </summary>
	private bool DynamicRender(Graphics g, Offscreen offscreen) {
		if ((bool)(UnityEngine.Object)offscreen && !offscreen.IsEmpty && !Active()) {
			return false;
		}
		long startTime = JSystem.CurrentTimeMillis();
		try {
			bool active = Active();
			int sceneType = GetSceneType();
			// Offsets are the view origin minus the scene camera; if the camera x is 30 past
			// VIEW_X, offsetX is -30 and effects are drawn shifted by +30 via the negation below.
			int offsetX = GameForm.VIEW_X - cam_[sceneType][0];
			int offsetY = GameForm.VIEW_Y - cam_[sceneType][1];
			// The z-sort list is cleared before MakeZObjects refills it, otherwise objects from
			// earlier frames would be drawn again.
			apdat_.ClearZSortObjects();
			frontClips_[0] = GameForm.VIEW_X;
			frontClips_[1] = GameForm.VIEW_Y;
			frontClips_[2] = GetGameWidth();
			frontClips_[3] = GetGameHeight();
			MakeZObjects(frontClips_, new int[1][]
			{
				frontClips_
			});
			for (int i = 0; i < 5; i++) {
				apdat_.Zsort(i, offsetY * 200);
			}
			// Layer 1 is drawn before layer 0 so layer 0 appears on top; layer 0 and effects are
			// drawn again only outside state 0 and while active.
			apdat_.DrawZSortObjects(g, 1, BitUtil.Off(-1, 1), false);
			apdat_.DrawZSortObjects(g, 0, BitUtil.Off(-1, 1), false);
			if (state_ != 0) {
				if (active) {
					apdat_.DrawZSortObjects(g, 0, 1, false);
				}
				if (active) {
					apdat_.DrawEffect(g, -offsetX, -offsetY);
				}
			}
			apdat_.resGame_.DrawSeb(g, 0f, 0f, 1);
			apdat_.DrawNumImage(g, 83, apdat_.save_.ints[24], 47f, 5f, 0, 4);
			if (apdat_.GetNextRankPoint() > 0) {
				// Gauge fill is in thousandths: with ints[40] = 50 and a next rank point of 101,
				// 50*1000/100 = 500, half full; values past the end clamp to 1000, and with no
				// positive next point the gauge is full.
				apdat_.DrawSeb(g, 10, 16, apdat_.resGame_.seb[11], apdat_.resGame_.img, 0, AppData.ClampMax(apdat_.save_.ints[40] * 1000 / (apdat_.GetNextRankPoint() - 1), 1000), 1000);
			} else {
				apdat_.DrawSeb(g, 10, 16, apdat_.resGame_.seb[11], apdat_.resGame_.img, 0, 1000, 1000);
			}
			apdat_.DrawNumImage(g, 164, apdat_.save_.ints[25], 84f, 11f, 0, 4);
			if (apdat_.save_.ints[25] < apdat_.GetStaminaMax()) {
				// Seconds left are clamped to 0..GetStaminaTime(). They are shown as a zero-padded
				// two-digit seconds part, plus minutes and a separator only from 60 up; 125 shows
				// as 2 and "05".
				int staminaSeconds = AppData.Clamp((int)(apdat_.GetStaminaTime() - apdat_.save_.lngs[29] / 1000), 0, apdat_.GetStaminaTime());
				apdat_.DrawNumImage(g, 84, Format(staminaSeconds % 60, 2, '0'), 113f, 3f, 0f, 4);
				if (staminaSeconds / 60 > 0) {
					apdat_.resCom_.DrawSebAnchor(g, 102f, 3f, 84, 10, 4);
					apdat_.DrawNumImage(g, 84, staminaSeconds / 60, 97f, 3f, 0, 4);
				}
			} else {
				apdat_.resGame_.DrawSeb(g, 94f, 3f, 77);
			}
			if (apdat_.GetReviseStaminaRatio() < 100) {
				apdat_.resCom_.DrawSebAnchor(g, 115f, 12f, 54, 2, 4);
			}
			int[] sprite = apdat_.resGame_.seb[13].GetSprite(0, 0);
			// Bar height scales stamina to the sprite height minus one, then adds one for any
			// nonzero stamina. With height 20, max 100 and stamina 1, 1*19/100 = 0 becomes 1, so a
			// little stamina stays visible. It is drawn from y 21 - height so it grows upward.
			int staminaHeight = apdat_.save_.ints[25] * (sprite[5] - 1) / apdat_.GetStaminaMax();
			if (apdat_.save_.ints[25] > 0) {
				staminaHeight++;
			}
			staminaHeight = AppData.Clamp(staminaHeight, 0, sprite[5]);
			if (staminaHeight > 0) {
				apdat_.DrawSebRepeat(g, apdat_.resGame_, 57, 21 - staminaHeight, 13, 0, sprite[4], staminaHeight);
			}
			// ints[43] is stored back into the save as an animation counter running 1..59; when it
			// wraps to 0 the condition fails and the counter stops until set again.
			if (state_ != 0 && apdat_.save_.ints[43] > 0 && apdat_.save_.ints[42] > 0) {
				apdat_.save_.ints[43] = (apdat_.save_.ints[43] + 1) % 60;
				int countY = 17 - Util.Easing2(0, 6, 12, apdat_.save_.ints[43] + 1, 80);
				apdat_.DrawNumImage(g, 65, ":", apdat_.save_.ints[42], string.Empty, 31f, countY, 0f, 2);
			}
			int posX = 0;
			int gameHeight = GameForm.VIEW_Y;
			// Numbers are laid out right to left: the maximum at x 66, then a separator, then the
			// current count, each shifted by digits*8+1; a two-digit maximum puts the separator at
			// 49 and the count at 40. Image set 177 flags a count above the maximum.
			if (IsHangarInfo()) {
				int infoY = GameForm.VIEW_Y - 3;
				apdat_.resGame_.DrawSeb(g, 0f, infoY, 54, 1);
				int digitWidth = 8;
				apdat_.resGame_.DrawSeb(g, 0f, infoY + 1, 55, 2);
				posX = 66;
				apdat_.DrawNumImage(g, 176, apdat_.GetAirplaneMax(), (float)posX, (float)(infoY + 4), 0, 4);
				posX -= Util.GetNumFigures(apdat_.GetAirplaneMax()) * digitWidth + 1;
				apdat_.resCom_.DrawSebAnchor(g, posX, infoY + 4, 176, 10, 4);
				posX -= digitWidth + 1;
				apdat_.DrawNumImage(g, (apdat_.airplanes_.Size() > apdat_.GetAirplaneMax()) ? 177 : 176, apdat_.airplanes_.Size(), (float)posX, (float)(infoY + 4), 0, 4);
			}
			int gameHeight2 = view_.GetGameHeight();
			int barY = gameHeight2 - 24;
			bool showBar = true;
			// A touched airplane, or a character in state 2, replaces the status bar with its own
			// info line; any other touch leaves showBar true.
			RoomObject touchObject = GetTouchObject(false);
			if (touchObject != null) {
				gameHeight = view_.GetGameHeight() - 26;
				int textY = gameHeight + 7;
				int rightX = view_.GetGameWidth() - 8;
				if (touchObject.type_ == 1) {
					game.Airplane airplane = null;
					if (touchObject.data_ != null) {
						airplane = touchObject.data_.GetPlane();
					}
					apdat_.resGame_.DrawSeb(g, 0f, gameHeight, 16);
					apdat_.resCom_.DrawSeb(g, 8f, textY - 1, 117, airplane.GetPlaneType());
					g.SetColor(255, 255, 255);
					g.DrawText(airplane.GetName(), 28f, textY, 95f, 0);
					HangarFloor workshop = airplane.GetWorkshop();
					// Durability is shown when the airplane has no workshop or its task type is
					// -1; otherwise the task label and its remaining time are shown.
					if (workshop == null || workshop.laboTask_.type_ == -1) {
						g.SetColor(100, 200, 255);
						g.DrawString(LT("耐久"), rightX - 48, textY, 4);
						apdat_.DrawDurabilityGauge(g, rightX - 44, textY, 44, airplane, true);
					} else {
						long remainingTime = workshop.laboTask_.GetRemainingTime();
						string text = string.Empty;
						if (workshop.laboTask_.type_ == 1) {
							text = LT("改修");
						}
						if (workshop.laboTask_.type_ == 2) {
							text = LT("修理");
						}
						g.SetColor(100, 200, 255);
						g.DrawString(text, rightX - 48, textY, 4);
						g.SetColor(255, 255, 255);
						g.DrawString(AppData.GetTimeText(remainingTime, true), rightX, textY, 4);
					}
					showBar = false;
				} else if (touchObject.type_ == 0) {
					data.Character character = touchObject.data_.GetChara();
					if (character.state_ == 2) {
						apdat_.resGame_.DrawSeb(g, 0f, gameHeight, 16);
						int centerY = gameHeight + apdat_.resGame_.img[52].GetHeight() / 2;
						g.SetColor(255, 255, 255);
						g.DrawText(character.name_, 8f, textY, 72f, 0);
						rightX -= 50;
						apdat_.resCom_.DrawSebAnchor(g, rightX, centerY - apdat_.resCom_.img[61].GetHeight() / 2, 66, 0, 4);
						apdat_.DrawExpGauge(g, rightX, textY, 50, character.exp_, character.GetNextExp(), 0L);
						rightX -= apdat_.resCom_.img[61].GetWidth();
						// The level icon uses another frame and is centred vertically only for the
						// zh-CN language code.
						if (Language.GetLanguageCode() == "zh-CN") {
							int iconHeight = apdat_.resCom_.img[37].GetHeight();
							apdat_.resCom_.DrawSebAnchor(g, rightX - 16, centerY - iconHeight / 2, 10, 2, 4);
						} else {
							apdat_.resCom_.DrawSebAnchor(g, rightX - 16, textY + 4, 10, 0, 4);
						}
						apdat_.DrawNumImage(g, 88, character.level_, rightX - 1, textY + 1, 0, 4);
						showBar = false;
					}
				}
			}
			if (showBar) {
				apdat_.resGame_.DrawSeb(g, 0f, barY, 54);
				int size = 7;
				int y = barY + 10;
				if (apdat_.save_.ints[69] == 0) {
					apdat_.resGame_.DrawSeb(g, 4f, barY + 6, 55, 0);
				} else {
					apdat_.resGame_.DrawSeb(g, 2f, barY + 5, 55, 1);
					apdat_.resGame_.DrawSeb(g, 21f, barY + 19, 53, 0);
					// Boost ratio falls linearly from 1000 to 0 over 21600000 ms after lngs[8];
					// 10800000 ms elapsed gives 1000 - 500 = 500.
					int boostRatio = (int)AppData.Clamp(1000 - (AppData.GetTimeMillis() - apdat_.save_.lngs[8]) * 1000 / 21600000, 0L, 1000L);
					apdat_.DrawSeb(g, 22, barY + 19 + 1, apdat_.resGame_.seb[53], apdat_.resGame_.img, 1, boostRatio, 1000);
					y = barY + 8;
				}
				posX = 77;
				apdat_.DrawNumImage(g, 178, apdat_.GetStoreItemMax(), (float)posX, (float)y, 0, 4);
				// Same right-to-left layout as the hangar header, but with digit width 7 here and
				// 8 for the airplane counter below.
				posX -= Util.GetNumFigures(apdat_.GetStoreItemMax()) * size + 1;
				apdat_.resCom_.DrawSebAnchor(g, posX, y, 178, 10, 4);
				posX -= size + 1;
				apdat_.DrawNumImage(g, (apdat_.GetStoreItemNum() > apdat_.GetStoreItemMax()) ? 179 : 178, apdat_.GetStoreItemNum(), (float)posX, (float)y, 0, 4);
				size = 8;
				// When salvage airplanes exist, the airplane counter moves left to make room for
				// the salvage count.
				if (apdat_.salvageAirplanes_.Size() == 0) {
					apdat_.resGame_.DrawSeb(g, 94f, barY + 5, 55, 2);
					posX = 160;
				} else {
					apdat_.resGame_.DrawSeb(g, 91f, barY + 5, 55, 2);
					posX = 150;
				}
				apdat_.DrawNumImage(g, 176, apdat_.GetAirplaneMax(), (float)posX, (float)(barY + 8), 0, 4);
				posX -= Util.GetNumFigures(apdat_.GetAirplaneMax()) * size + 1;
				apdat_.resCom_.DrawSebAnchor(g, posX, barY + 8, 176, 10, 4);
				posX -= size + 1;
				apdat_.DrawNumImage(g, (apdat_.airplanes_.Size() > apdat_.GetAirplaneMax()) ? 177 : 176, apdat_.airplanes_.Size(), (float)posX, (float)(barY + 8), 0, 4);
				if (apdat_.salvageAirplanes_.Size() > 0) {
					apdat_.resGame_.DrawSeb(g, 156f, barY + 5, 55, 3);
					apdat_.DrawNumImage(g, 177, apdat_.salvageAirplanes_.Size(), 174f, (float)(barY + 8), 0, 4);
				}
				// Counts floors in state 0 with model 2 or 3, and busy ones whose task type is not
				// -1. It keeps the busy floor with the least remaining time; the strict comparison
				// lets the first found win ties.
				int workshopCount = 0;
				int busyWorkshopCount = 0;
				int laboCount = 0;
				int busyLaboCount = 0;
				long minRemaining = long.MaxValue;
				HangarFloor hangarFloor = null;
				for (int i = 0; i < apdat_.hangar_.floors_.Length; i++) {
					for (int j = 0; j < apdat_.hangar_.floors_[i].Length; j++) {
						HangarFloor floor = apdat_.hangar_.floors_[i][j];
						if (floor != null && floor.state_ == 0) {
							if (floor.modelId_ == 2) {
								workshopCount++;
							}
							if (floor.modelId_ == 3) {
								laboCount++;
							}
							if (floor.laboTask_ != null && floor.laboTask_.type_ != -1) {
								long floorRemaining = floor.laboTask_.GetRemainingTime();
								if (floorRemaining < minRemaining) {
									minRemaining = floorRemaining;
									hangarFloor = floor;
								}
								if (floor.modelId_ == 2) {
									busyWorkshopCount++;
								}
								if (floor.modelId_ == 3) {
									busyLaboCount++;
								}
							}
						}
					}
				}
				// With no busy floor, the total number of model 2 and 3 floors is shown instead of
				// gauges.
				if (hangarFloor == null) {
					apdat_.resGame_.DrawSeb(g, 192f, barY + 6, 55, 4);
					apdat_.DrawNumImage(g, 176, workshopCount + laboCount, 227f, (float)(barY + 8), 0, 4);
				} else {
					apdat_.resGame_.DrawSeb(g, 186f, barY + 6, 55, hangarFloor.GetWorkIcon());
					// With one busy floor, a single centred gauge is drawn. Otherwise the soonest
					// task gets the upper gauge, and other busy floors share the 28-pixel lower
					// row: two slots, or three when three or more others exist. With three busy
					// floors, two others fill two slots.
					if (busyWorkshopCount + busyLaboCount == 1) {
						apdat_.DrawWorkGauge(g, 210, barY + 11, 28, hangarFloor.laboTask_.GetProgressRatio(), 100);
					} else {
						int gaugeCount = 2;
						int otherCount = busyWorkshopCount + busyLaboCount - 1;
						if (otherCount >= 3) {
							gaugeCount = 3;
						}
						apdat_.DrawWorkGauge(g, 210, barY + 7, 28, hangarFloor.laboTask_.GetProgressRatio(), 100);
						int drawnCount = 0;
						int floorIndex = 0;
						while (floorIndex < apdat_.hangar_.floors_.Length && drawnCount < gaugeCount) {
							int roomIndex = 0;
							while (roomIndex < apdat_.hangar_.floors_[floorIndex].Length && drawnCount < gaugeCount) {
								HangarFloor otherFloor = apdat_.hangar_.floors_[floorIndex][roomIndex];
								if (otherFloor != null && otherFloor.state_ == 0 && otherFloor != hangarFloor && otherFloor.laboTask_ != null && otherFloor.laboTask_.type_ != -1) {
									int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(0, 28, -1, drawnCount, gaugeCount);
									apdat_.DrawWorkGauge(g, 210 + evenlyDivisionArea[0], barY + 14, evenlyDivisionArea[1] - evenlyDivisionArea[0], otherFloor.laboTask_.GetProgressRatio(), 100);
									drawnCount++;
								}
								roomIndex++;
							}
							floorIndex++;
						}
					}
				}
				// Notice frames advance only while no popup message or script is pending and the
				// form is active. A notice hides after frame 60, is not drawn while its frame is
				// negative, and bobs one pixel every 4 frames for the first 32. posX is reused as
				// the text width, and x is clamped to at least 5.
				for (int k = 0; k < noticeGarbageShow_.Length; k++) {
					if (noticeGarbageShow_[k] && apdat_.popupMessages_.Size() == 0 && apdat_.popupScriptBuffer_.Size() == 0 && Active()) {
						noticeGarbageFrame_[k]++;
						if (noticeGarbageFrame_[k] > 60) {
							noticeGarbageShow_[k] = false;
						} else if (noticeGarbageFrame_[k] >= 0) {
							string noticeText = LT("あと <0>", AppData.GetTimeTextUnit(noticeGarbageRemaining_[k], true));
							posX = g.GetFont(null).StringWidth(noticeText);
							bool bottom = k == 0;
							int left = bottom ? 10 : 162;
							int x = AppData.ClampMin(left - posX / 2, 5);
							y = barY + 7;
							if (noticeGarbageFrame_[k] < 32) {
								y -= noticeGarbageFrame_[k] / 4 % 2;
							}
							apdat_.DrawFukidashiWindow2(g, x, y, posX, true, left, noticeText, true);
						}
					}
				}
			}
			return true;
		} finally {
			drawRenderTime_ = JSystem.CurrentTimeMillis() - startTime;
		}
	}

	/// <summary>
	/// Checks every open form with no early exit; any form with id 6 whose config[4] is 1 makes the
	/// result true.
	/// </summary>
	private bool IsHangarInfo() {
		bool result = false;
		for (int i = 0; i < formMan_.GetFormsNum(); i++) {
			FormBase form = formMan_.GetForm(i);
			if (form.GetId() == 6) {
				SubForm subForm = (SubForm)form;
				int[] config = subForm.GetConfig();
				if (config[4] == 1) {
					result = true;
				}
			}
		}
		return result;
	}

	public void ResetOffscreen() {
		int sceneType = GetSceneType();
		// Both coordinates of the current scene's qCam_ entry are set to int.MaxValue. The
		// offscreen is cleared to zeros only when it exists.
		qCam_[sceneType][0] = (qCam_[sceneType][1] = int.MaxValue);
		if ((bool)offscreen_) {
			offscreen_.Clear(0, 0, 0, 0);
		}
	}

	public override bool Update() {
		base.Update();
		UpdateGameViewSize();
		UpdateNotifyValue();
		// While thState_ and thMode_ are both 1, only initFrame_ is counted and no game logic
		// runs.
		if (thState_ == 1 && thMode_ == 1) {
			initFrame_++;
			return true;
		}
		try {
			// errFunc_ and errLine_ mark the running function, and errFunc_ is reset to -1 before
			// each normal return; the finally block does not reset it.
			errFunc_ = 1;
			errLine_ = 0;
			if (Config.DEBUG && canvas_.CheckKeyPulse(1)) {
				errFunc_ = -1;
				return formMan_.Push(new DebugForm());
			}
			// Total logic iterations are steps*speed. speed doubles at a target of 10 fps or less.
			// steps is 2 when ints[9] is 1 and state_ is 1, else 1, unless debug keys raise it;
			// 2*2 gives 4.
			int speed = 1;
			if (formMan_.GetTargetFps() <= 10) {
				speed = 2;
			}
			int bgmId = 2;
			apdat_.PlayBgm(bgmId);
			int steps = 1;
			if (apdat_.save_.ints[9] == 1) {
				steps = 2;
			}
			if (state_ != 1) {
				steps = 1;
			}
			if (Config.DEBUG && canvas_.CheckKeyState(16)) {
				steps = 20;
				if (canvas_.CheckKeyState(32)) {
					steps = 400;
				}
			}
			// While a fade runs, nothing else updates. After fadeFrame_ passes 6 the phase ends:
			// type 1 applies any pending state, then fadeNext_ takes over. If nothing follows,
			// soft labels are refreshed and false is returned.
			if (fadeType_ != -1) {
				fadeFrame_++;
				if (fadeFrame_ > 6) {
					fadeFrame_ = 0;
					if (fadeType_ == 1) {
						if (fadeState_ != -1) {
							ChangeState(fadeState_);
						}
						fadeType_ = fadeNext_;
						fadeState_ = -1;
						fadeNext_ = -1;
					} else {
						fadeType_ = fadeNext_;
						fadeNext_ = -1;
					}
					if (fadeType_ == -1) {
						SetStateSoftLabel(state_);
						errFunc_ = -1;
						return false;
					}
				}
				errFunc_ = -1;
				return true;
			}
			// Input is read only once keyInvalidWait_ is not positive. The else-if chain handles
			// one action per frame, and each push returns before the logic loop runs.
			if (keyInvalidWait_ <= 0) {
				if (apdat_.IsPushSoftLabel(8)) {
					errFunc_ = -1;
					return base.Push(menu_);
				}
				if (apdat_.IsPushSoftLabel(7)) {
					errFunc_ = -1;
					return base.Push(new SubForm(10));
				}
				if (apdat_.IsPushSoftLabel(51)) {
					SetFade(2);
					apdat_.EndEvent(546);
					apdat_.ClearTouchGuide(27);
				}
				else if (apdat_.IsPushSoftLabel(3)) {
					SetFade(1);
				}
				else if (canvas_.CheckKeyPulse(33554432)) {
					if (select_ == 0) {
						return base.Push(new SubForm(SubForm.TYPE_BELONGINGS));
					}
					if (select_ == 1 && (apdat_.airplanes_.Size() + apdat_.save_.ints[101] > 0)) {
						return base.Push(new SubForm(19));
					}
					if (select_ == 2) {
						// Model 2 floors are listed before model 3 floors, and the floor info form
						// opens only when at least one exists.
						HangarFloor[] typeThreeFloors = apdat_.hangar_.GetFloors(3, false);
						HangarFloor[] typeTwoFloors = apdat_.hangar_.GetFloors(2, false);
						java.util.Vector floorList = new java.util.Vector();
						for (int i = 0; i < typeTwoFloors.Length; i++) {
							floorList.Add(typeTwoFloors[i]);
						}
						for (int j = 0; j < typeThreeFloors.Length; j++) {
							floorList.Add(typeThreeFloors[j]);
						}
						if (floorList.Size() > 0) {
							SubForm subForm = new SubForm(SubForm.TYPE_FLOOR_INFO);
							subForm.ary1_ = floorList;
							return base.Push(subForm);
						}
					}
				}
				else if (canvas_.CheckKeyPulse(67108864)) {
					RoomObject.Talk(5);
					return true;
				}
			}
			// The loop stops as soon as another form is on top, for example one pushed by _update.
			for (int k = 0; k < steps * speed; k++) {
				if (!apdat_.IsTopForm(this)) {
					break;
				}
				// deactive_ is false on the first iteration after this form becomes top again, so
				// the guest, mercenary and trial updates run once per activation.
				if (!deactive_) {
					apdat_.UpdateGuestChara(false);
					apdat_.UpdateFreeMercenary();
					apdat_.UpdateTrialEvents();
					apdat_.save_.ints[19] = 10;
					deactive_ = true;
				}
				_update(k);
			}
			errFunc_ = -1;
			// loopCounter_ wraps to 0 one step before int.MaxValue, so it never overflows.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			apdat_.UpdateFighterCache();
		} finally {
			if (!apdat_.IsTopForm(this)) {
				deactive_ = false;
			}
		}
		return true;
	}
}
}
