/*
 * Advances the field screen by one frame and returns whether input was handled. It first resets
 * per-frame script arguments, advances the counters, and updates the command box, which can push a
 * skill, inventory or card-move dialog and end the frame early. It then updates status boxes, fog
 * recovery and the radar. Next it runs a state machine on state_: 0 for the opening, 1 for waiting
 * on commands, 2 for choosing a route, 3 for replaying that route, 4 for the result, 6 for the
 * companion result, and 5 for map events with their own eventMode_ sub-steps. Shared updates run
 * after the state machine, but any branch that returns through base.Push or ReturnToGameForm skips
 * them for that frame.
 */
namespace form {

using data;
using game.field;
using game;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.util;
using main;
using System;

public partial class FieldForm : MyFormBase {
	// 毎フレーム更新
	private bool __update(int frameCount) {		
		errLine_ = 1;
		// The script arguments go back to -1 at the start of every frame, so any other value seen
		// later in this frame was set during this frame.
		apdat_.scriptArgCharacter_ = -1;
		apdat_.scriptArgVisitMoney_ = -1;
		apdat_.scriptArgVisitSatisfaction_ = -1;

		// Taking the count modulo int.MaxValue wraps it to 0 before it can overflow: from
		// int.MaxValue - 1 the next value is int.MaxValue % int.MaxValue = 0.
		frame_ = (frame_ + 1) % int.MaxValue;
		loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
		apdat_.UpdateEffectObjects();

		// 場内通知更新
		if (noticeText_ != null) {
			// The notice counter rises by one per frame and then stays at 19; the notice text is
			// cleared only while noticeFrame_ is above 22.
			if (noticeFrame_ != 19) noticeFrame_++;
			if (noticeFrame_ > 22) noticeText_ = null;
		}
		
		// コマンドボックス更新
		int height = unitX_;
		int nlevel = unitY_;
		int rotation = unitH_;
		
		// The command box gets live input only when frameCount is 0. A non-null result means
		// something was chosen: action[0] is the kind and action[1] is an index.
		int[] action = cmdBox_.Update(frameCount == 0 ? IsCmdBoxEnable() : false);
		if (action != null) {
			// カードを選んだ際、移動モードを開始する
			touchCameraSpeed_.Set(0, 0, 0);

			switch (action[0]) {
				case 0: {
					// action[1] indexes apdat_.cards_; the chosen card starts route selection
					// through MoveSelectMode.
					Card card = (Card)apdat_.cards_.ElementAt(action[1]);
					MoveSelectMode(card, null);
					break;
				}

				case 3: {
					// Collects the fighters of units present at the front. With exactly one
					// fighter the skill list opens directly; otherwise a character picker gets
					// every collected fighter. Either way, the rest of the frame is skipped.
					Vector v = new Vector();
					for (int ii = 0; ii < myGroup_.units_.Length; ii++) {
						FieldUnit u = myGroup_.units_[ii];
						if (u != null && u.IsExistFront()) v.AddElement(u.fighter_);
					}
					
					if (v.Size() == 1) {
						dialog_ = new SubForm(SubForm.TYPE_SKILL_SELECT);
						dialog_.fighter_ = (Fighter)v.FirstElement();
						return base.Push(dialog_);
					}
					else {
						dialog_ = new SubForm(SubForm.TYPE_SKILL_CHARA);
						dialog_.fighters_ = new Fighter[v.Size()];
						for (int ii = 0; ii < v.Size(); ii++) dialog_.fighters_[ii] = (Fighter)v.ElementAt(ii);
						return base.Push(dialog_);
					}
				}
				
				case 8: {
					// The inventory dialog always gets the first front fighter in unit order.
					Vector v = new Vector();
					for (int ii = 0; ii < myGroup_.units_.Length; ii++) {
						FieldUnit u = myGroup_.units_[ii];
						if (u != null && u.IsExistFront()) v.AddElement(u.fighter_);
					}			
					dialog_ = new SubForm(SubForm.TYPE_USE_INVENTORY_SELECT);
					dialog_.fighter_ = (Fighter)v.FirstElement();
					return base.Push(dialog_);
				}
			}
		}

		for (int ii = 0; ii < apdat_.statusBox_.Length; ii++) apdat_.statusBox_[ii].Update();
		
		// 視覚遮断中のマップは徐々に回復
		for (int ii = 0; ii < field_.cellList_.Length; ii++) {
			var cell = field_.cellList_[ii];
			if (0 <= cell.blind_ && cell.blind_ < 100) {
				cell.blind_ =AppData.ClampMin(cell.blind_-25, 0);
			}
		}

		for (int ii = 0; ii < raderObjects_.Size(); ii++) {
			// obj[4] is incremented once per frame for every radar object.
			int[] obj = (int[])raderObjects_.ElementAt(ii);
			obj[4]++;
		}

		raderWait_++;
		// The radar refreshes only after raderWait_ exceeds the speed, so with GetRaderSpeed()
		// equal to 3 it refreshes every 4 frames.
		if (raderWait_ > GetRaderSpeed()) {
			raderWait_ = 0;
			UpdateRader();
		}

		if (state_ == 0) {
			// 開始演出
			var point = game.field.Field.GetCellCenter(field_.startPoint_[0], field_.startPoint_[1]);
			// The camera x slides right toward the start cell at a third of the gap, clamped to
			// 1..8 per frame: a gap of 30 moves 8, 12 moves 4 and 2 moves 1. ClampMax stops it
			// from overshooting.
			var sa = point[0] - unitX_;
			if (sa > 0) {
				var speed = main.AppData.Clamp(sa / 3, 1, 8);
				unitX_ = main.AppData.ClampMax(unitX_ + speed, point[0]);
				SetCursor();
			}
			
			// Lunch timeline: at frame 15 the status-box effect plays, at frame 44 the enchant is
			// applied, and at frame 50 event 233 fires once.
			var lunch = apdat_.GetUsingLunch();
			if (lunch != null) {
				if (frame_ == 15) {
					for (int ii = 0; ii < myGroup_.units_.Length; ii++) {
						FieldUnit u = myGroup_.units_[ii];
						if (u == null) continue;
						// Range 0 limits the effect to the group leader, range 2 enchants the
						// whole field, and any other range enchants each unit.
						if (lunch.lunchTargetRange_ == 0 && u != myGroup_.GetLeader()) continue;
						
						var box = u.GetStatusBox();
						if (box != null) box.Effect(6, lunch);
					}
				}

				if (frame_ == 44) {
					if (lunch.lunchTargetRange_ == 2) field_.AddEnchant(null, -1, lunch);
					else if (lunch.lunchTargetRange_ == 0) {
						FieldUnit u = myGroup_.GetLeader();
						u.fighter_.AddEnchant(u.fighter_, lunch);
					}
					else {
						for (int ii = 0; ii < myGroup_.units_.Length; ii++) {
							FieldUnit u = myGroup_.units_[ii];
							if (u != null) u.fighter_.AddEnchant(u.fighter_, lunch);
						}
					}
				}
			
				if (frame_ == 50 && !apdat_.CheckAlreadyEvent(233)) {
					apdat_.ExecEvent(233, lunch.name_);
				}
			}
			
			// カードオープン演出
			if (frame_ == 60) {
				// Card-open scripts are added in parallel mode, each delayed by ii * 2, so cards
				// 0, 1 and 2 start at 0, 2 and 4.
				cmdBox_.SetParallelScriptMode(true);
				for (int ii = 0; ii < apdat_.cards_.Size(); ii++) {
					Card card = (Card)apdat_.cards_.ElementAt(ii);
					var speed = 100;
					cmdBox_.AddScriptCardOpen(card, speed, ii * 2);
				}
				cmdBox_.SetParallelScriptMode(false);
			}

			// Play begins only after frame 60 and once the camera x has exactly reached the start
			// cell centre.
			if (frame_ >= 60 && unitX_ == point[0]) {
				ChangeState(1);
				
				// 最初からオーラ保持しているキャラは解放
				if (field_.myGroup_ != null) {
					for (int ii = 0; ii < field_.myGroup_.units_.Length; ii++) {
						FieldUnit unit = field_.myGroup_.units_[ii];
						if (unit == null || !unit.IsExistFront()) continue;
						
						Character pilot = unit.fighter_.pilot_;
				    	// A pilot starts with its aura released only when auraLevel_ is -1, type_
				    	// is neither 3 nor 4, and GetSpiritAuraRatio is positive.
				    	if (pilot != null && pilot.auraLevel_ == -1 && pilot.type_ != 3 && pilot.type_ != 4) {
				    		var plus = pilot.GetSpiritAuraRatio();
					    	if (plus > 0) {
					    		pilot.PutAura(false, true);
					    		apdat_.PutAuraFukidashi(pilot);
							}
				    	}
					}
				}

				bool advEventScript = false;
				if (field_.quest_ != null) {
					QuestData data = field_.quest_.data_;
					// The adventure event runs at start only when the trigger is 0 and the script
					// is non-empty.
					if (data.advEventTrigger_ == 0 && data.advEventScript_.Length > 0) {
						advEventScript = true;
					}
				}

				// イベントスクリプトを持っていたらここで採用して即終了
				// それ以外のときだけコマンドボックスを開く
				if (advEventScript) {
					// Pan to the goal, run the adventure event, pan back to the unit, and only
					// then restore the command box. Without such a script, the box is simply
					// activated after a short wait.
					var point1 = game.field.Field.GetCellCenter(field_.goal_.xi_, field_.goal_.yi_);
					AddScriptWait(2);
					AddScriptCamera(point1[0], point1[1], 50);
					AddScriptWait(8);
					AddScriptAdvEvent();
					AddScriptWait(5);
					AddScriptCamera(unitX_, unitY_);
					AddScriptCommandBox(-1, 1, -1);
				}
				else {
					cmdBox_.AddScriptWait(2);
					cmdBox_.AddScriptActive(true);
				}

				apdat_.TrialCountUp(0);
				if (field_.data_.IsChallenge()) apdat_.TrialCountUp(2);
				
				// Save slots 145 and 144 are zeroed before AutoSave, so the cleared values are
				// written out.
				apdat_.save_.ints[145] = 0;
				apdat_.save_.ints[144] = 0;				
				apdat_.AutoSave();
			}
		}
		else if (state_ == 1) {
			// Queued field scripts take priority. While they run, touch-camera inertia is
			// cancelled. The passage turn set when a route is confirmed is queued once, only after
			// the scripts have drained.
			if (script_.Size() > 0) {
				ExecFieldScript();
				touchCameraSpeed_.Set(0, 0, 0);
			}
			else if (passageTurn_) {
				AddScriptPassgeTurn();
				passageTurn_ = false;
			}
			else {
				// 生存しているキャラがいない場合は即負け
				int total = 0;
				// Only front units that are not companions count; if none are left, result 1 is
				// set, and it shows the wipe-out text in state 4.
				for (int ii = 0; ii < myGroup_.units_.Length; ii++) {
					FieldUnit u = myGroup_.units_[ii];
					if (u != null && u.IsExistFront() && !u.IsCompanion()) total++;
				}
				if (total == 0) { ChangeResult(1); }
				else {
					if (cmdBox_.mode_ == 4) AddScriptCommandBox(2, -1, -1);
					inertialCameraMove();
					if (IsCmdBoxEnable() && Active()) {
						// Card reset opens a medal dialog with id 8009. TouchRecovery holds the
						// index of the unit to revive, with -1 meaning none; the index travels in
						// value2_ of dialog 8010.
						if (TouchCardReset) {
							// Note:カードのリセット
							int cost = apdat_.GetCardResetCost();
							var dialog = SubForm.MakeMedalDialogYesNo(LT("<0>を<co=60,100,200><1>枚</co>使って\nカードをリセットします", "青空ﾒﾀﾞﾙ\t" + cost), cost, 8009);
							this.dialog_ = dialog;
							base.Push(dialog);
						}
						else if (TouchRecovery != -1) {
							// Note:リカバリー
							int cost = apdat_.GetRecoveryCost();
							dialog_ = SubForm.MakeMedalDialogYesNo(LT("<0>を<co=60,100,200><1>枚</co>使って\n" + myGroup_.units_[TouchRecovery].GetNameP() + "を復活させます", "青空ﾒﾀﾞﾙ\t" + cost), cost, 8010);
							dialog_.value2_ = TouchRecovery;
							base.Push(dialog_);
						}
						else {
							SpecialButtonEnable = true;
						}
					}
				}
			}
		}
		else if (state_ == 2) {
			if (script_.Size() > 0) {
				ExecFieldScript();
				touchCameraSpeed_.Set(0, 0, 0);
			}
			else {
				// Converts the cursor pixel position to a cell and reads the chip there; the
				// chip's link_ lists the directions that can be walked.
				int[] xy = game.field.Field.GetCellLocation(unitX_, unitY_);
				FieldChip chip = field_.mapchips_[xy[1]][xy[0]];
			
				int move = -1;
				int dirBits = 0;
				// Each linked direction sets bit 1 << dir in dirBits. A held key chooses a
				// direction only if that direction is linked; the & 31 keeps the shift amount in
				// range.
				for (int ii = 0; ii < chip.link_.Length; ii++) {
					int dir = chip.link_[ii];
					dirBits |= 1 << (dir & 31);
					if (dir == 0 && canvas_.CheckKeyState(131072)) move = dir;
					if (dir == 1 && canvas_.CheckKeyState(262144)) move = dir;
					if (dir == 2 && canvas_.CheckKeyState(524288)) move = dir;
					if (dir == 3 && canvas_.CheckKeyState(65536)) move = dir;
				}
				
				// 斜め移動に対応
				if (move == -1) {
					// When no held key matches a link, a key for direction 1 can still choose
					// direction 0, and a key for direction 3 can choose direction 2, as
					// BitUtil.Check on dirBits allows.
					if (BitUtil.Check(dirBits, 1) && canvas_.CheckKeyState(262144)) move = 0;
					if (BitUtil.Check(dirBits, 4) && canvas_.CheckKeyState(65536)) move = 2;
				}
				
				bool processed = false;
				if (move != -1) {
				    touchCameraSpeed_.Set(0, 0, 0);
					// One step moves by DIRECT1[move]. If that chip is a way, it steps again to
					// the cell beyond, so cells joined by a way are two chips apart.
					int[] d = AppData.DIRECT1[move];
					int xi = chip.xi_ + d[0];
					int yi = chip.yi_ + d[1];
					if (field_.mapchips_[yi][xi].IsWay()) {
						xi += d[0];
						yi += d[1];
					}
					
					// 逆方向は戻る
					bool back = false;
					// Pressing the direction opposite to the last step, (move + 2) % 4 (for
					// example 3 after 1), removes that step. A new step is added only while the
					// route is shorter than moveDist_.
					if (moveRoute_.Size() > 0 && ((JInteger)moveRoute_.LastElement()).IntValue() == (move + 2) % 4) back = true;

					int[] xy2 = game.field.Field.GetCellCenter(xi, yi);
					if (back) {
						moveRoute_.RemoveElementAt(moveRoute_.Size() - 1);
						AddScriptMove(xy2[0], xy2[1], false);
						processed = true;							
					}
					else if (moveRoute_.Size() < moveDist_) {
						moveRoute_.AddElement(new JInteger(move));
						AddScriptMove(xy2[0], xy2[1], false);
						processed = true;
					}
				}
				else inertialCameraMove();
				
				// 確定
				if (canvas_.CheckKeyPulse(1048576) && !processed) {
	   				touchCameraSpeed_.Set(0, 0, 0);
	   				
					bool flag = moveRoute_.Size() != moveDist_ ? chip.CheckEventFalg(4) : true;
					if (cmdBox_.mode_ == 6 && cmdBox_.skill_.id_ == 123) flag = true;
					
					if (flag) {
						// In skill mode the skill runs first, then every form stacked above this
						// one is popped.
						if (cmdBox_.mode_ == 6) {
							SkillData skill = cmdBox_.skill_;
							ItemData item = cmdBox_.item_;
							FieldUnit unit = cmdBox_.skillUnit_;
							ExecuteSkill(unit, skill, null, null, item);
							
							int ii = formMan_.GetFormsNum() - 1; for (; ii >= 0; ii--) {
								var form = formMan_.GetForm(ii);
								if (form == this) break;
								form.Pop();
							}
						}
					
						apdat_.PlaySe(46);
						
						// ターゲット
						moveTargetPosition_ = main.Util.ArrayCopy(game.field.Field.GetCellLocation(unitX_, unitY_));

						ChangeState(3);
						
						// 移動
						unitX_ = moveBeginPosition_[0];
						unitY_ = moveBeginPosition_[1];
						unitDir_ = moveBeginPosition_[4];
						AddScriptCamera(moveBeginPosition_[0], moveBeginPosition_[1]);
						AddScriptWait(5);
						
						int xi = moveBeginPosition_[2];
						int yi = moveBeginPosition_[3];
						// passageTurn_ is picked up in state 1 once this replay has finished.
						passageTurn_ = true;
						for (int ii = 0; ii < moveRoute_.Size(); ii++) {
							int dirkey = ((JInteger)moveRoute_.ElementAt(ii)).IntValue();
							int[] d = AppData.DIRECT1[dirkey];
							xi += d[0];
							yi += d[1];
							if (field_.mapchips_[yi][xi].IsWay()) {
								xi += d[0];
								yi += d[1];
							}

							int[] center = game.field.Field.GetCellCenter(xi, yi);
							AddScriptConsumeFuelMove();
							// The aura gain per step is 2 * percent / 100 in integer maths: 150
							// gives 3 and 49 gives 0.
							AddScriptAddAuraGauge(2 * myGroup_.GetAuraSpeedPercent() / 100);
							AddScriptMove(center[0], center[1], -1, true);

							if (ii == moveRoute_.Size() - 1) AddScriptContact();
							chip = field_.mapchips_[yi][xi];
						
							// At the last step, or at a chip that forces a stop, any fully fogged
							// chip is opened and its events are queued. Replay still continues
							// through the remaining steps.
							if (ii == moveRoute_.Size() - 1 || chip.CheckForceStop()) {
								Vector opens = new Vector();
								if (chip.blind_ == 100) opens.AddElement(chip);
								
								// Scouting acts only at the last step. Fogged neighbour cells are
								// shuffled, and each is opened with scouting percent chance; the
								// chance halves after each success, so 80 becomes 40, then 20.
								int scouting = myGroup_.GetScouting();
								if (ii == moveRoute_.Size() - 1 && scouting > 0) {
									Vector free = new Vector();
									for (int jj = 0; jj < chip.link_.Length; jj++) {
										int dirkey2 = chip.link_[jj];
										int xi2 = chip.xi_ + AppData.DIRECT1[dirkey2][0];
										int yi2 = chip.yi_ + AppData.DIRECT1[dirkey2][1];
										if (field_.mapchips_[yi2][xi2].IsWay()) {
											xi2 += AppData.DIRECT1[dirkey2][0];
											yi2 += AppData.DIRECT1[dirkey2][1];
										}
										FieldChip next = field_.mapchips_[yi2][xi2];
										if (next.IsCell() && next.blind_ == 100) free.AddElement(next);
									}
									
									// ランダムに
									for (int jj = 0; jj < free.Size(); jj++) main.Util.ArrayChange(free, jj, main.Util.Random(free.Size()));
									for (int jj = 0; jj < free.Size(); jj++) {
										if (main.Util.Random(100) < scouting) {
											opens.AddElement(free.ElementAt(jj));
											scouting = scouting * 50 / 100;
										}
									}
								}
								
								FieldChip[] opensArray = new FieldChip[opens.Size()];
								for (int jj = 0; jj < opens.Size(); jj++) opensArray[jj] = (FieldChip)opens.ElementAt(jj);
								if (opensArray.Length > 0) {
									AddScriptOpenMapChip(opensArray, true);
									AddScriptWait(5);
								}
								if (chip.CheckSurprise()) AddScriptEventSurprise();
								AddScriptEvent();
							}
						}
						// After all steps: a wait, the encounter gauge increase, and the landing.
						AddScriptWait(5);
						AddScriptEncountGaugeUp(myGroup_.GetEncountGaugeUp());
						AddScriptLanding();
					}
				}
				else if (apdat_.IsPushSoftLabel(3)) {
					touchCameraSpeed_.Set(0, 0, 0);
				
					// 移動キャンセル
					if (cmdBox_.mode_ == 6) cmdBox_.AddScriptMode(6, false);
					else cmdBox_.AddScriptMode(3, false);
					
					cmdBox_.AddScriptVisible(true);
					SetUnitPosition(moveBeginPosition_[0], moveBeginPosition_[1], false);
					unitDir_ = moveBeginPosition_[4];
					ChangeState(1);
				}
			}
		}
		else if (state_ == 3) {
			// State 3 only drains scripts; leaving this state is left to those scripts.
			if (script_.Size() > 0) ExecFieldScript();
		}
		// リザルト
		else if (state_ == 4) {
			bool eventSkip = false;
			bool unpacking = false;
			
			resultFrame_++;
			if (result_ == 0) {
				int eventSkipFrame = 60;
				// Each firework entry ends with an age that grows once per frame. An entry is
				// removed when age / 2 reaches the effect's frame count. Walking backwards keeps
				// removals from skipping entries.
				for (int ii = resultFireworks_.Size() - 1; ii >= 0; ii--) {
					int[] fw = (int[])resultFireworks_.ElementAt(ii);
					fw[3]++;
					if (fw[3] / 2 >= apdat_.resEffect_.seb[208].GetMaxFrame()) resultFireworks_.RemoveElementAt(ii);
				}
				
				// 花火が増えた瞬間にSEを再生
				int lastTotal = resultFireworks_.Size();
				if (resultFrame_ == 20) resultFireworks_.AddElement(new int[]{0, -85, -10, 0});
				if (resultFrame_ == 22) resultFireworks_.AddElement(new int[]{1, 83, -20, 0});
				if (resultFrame_ == 24) resultFireworks_.AddElement(new int[]{2, -53, 34, 0});
				if (lastTotal != resultFireworks_.Size()) apdat_.PlaySe(9);

				// On success, frame 58 pushes the adventure result. Frame 59 checks for a
				// companion, except in challenges. Frame 60 returns to the game form.
				if (resultFrame_ == eventSkipFrame - 2) eventSkip = true;
				if (resultFrame_ == eventSkipFrame - 1 && field_.data_.IsChallenge() == false) unpacking = true;
				
				if (resultFrame_ >= eventSkipFrame) return ReturnToGameForm();
			}
			else {
				// テキスト
				if (resultFrame_ == 1) {
					String text = null;
					int status = 0;
					// Wipe-out, escort failure and time-up show status 1; retreat shows status 0.
					// The balloon opens on the first result frame.
					if (result_ == 1) {
						status = 1;
						text = LT("全滅しました…");
					}
					else if (result_ == 2) {
						status = 0;
						text = LT("撤退しました");
					}
					else if (result_ == 3) {
						status = 1;
						text = LT("護衛失敗しました…");
					}
					else if (result_ == 4) {
						status = 1;
						text = LT("時間切れ…");
					}
					if (text != null) {
						var fukidashi = new SubForm(32, 0, VIEW_Y + (VIEW_H - 26)/ 2);
						fukidashi.arg1_ = status;
						fukidashi.text_ = text;
						base.Push(fukidashi);
					}
					cmdBox_.SetActive(false);
				}
				
				// 数フレーム後にイベントは即スキップ
				if (result_ == 0) {
					if (resultFrame_ == 4) eventSkip = true;
					if (resultFrame_ >= 5) return ReturnToGameForm();
				}
				else {
					// Non-success results return to the game form from the third result frame.
					if (resultFrame_ >= 3) return ReturnToGameForm();
				}
			}

			if (eventSkip && result_ == 0) {
				var subform = new SubForm(SubForm.TYPE_ADVENTURE_RESULT);
				subform.arg1_ = 0;
				subform.object_ = myGroup_;
				return base.Push(subform);
			}

			if (unpacking) {
				FieldUnit companion = null;
				// Takes the first companion in unitList_; it is dropped when its pilot passes
				// Check(2). State 6 starts only if one remains.
				for (int jj = 0; jj < myGroup_.unitList_.Size(); jj++) {							
					FieldUnit unit = (FieldUnit)myGroup_.unitList_.ElementAt(jj);
					if (unit.IsCompanion()) {
						companion = unit;
						break;
					}
				}

				if (companion != null) { 
					Character cc = companion.fighter_.pilot_;
					if (cc.Check(2)) companion = null; 
				}
				if (companion != null) ChangeState(6);
			}
		}
		else if (state_ == 6) {
			// At frame 15 the companion result form is pushed; any later frame returns to the game
			// form.
			if (frame_ == 15) {
				FieldUnit companion = null;
				for (int ii = 0; ii < myGroup_.unitList_.Size(); ii++) {							
					FieldUnit unit = (FieldUnit)myGroup_.unitList_.ElementAt(ii);
					if (unit.IsCompanion()) {
						companion = unit;
						break;
					}
				}
				
				var subform = new SubForm(SubForm.TYPE_CONSORT_RESULT);
				subform.unit_ = companion;
				return base.Push(subform);
			}
			
			// 終了
			if (frame_ > 15) return ReturnToGameForm();
		}
		else if (state_ == 5) {
			if (script_.Size() > 0) ExecFieldScript();
			else if (eventMode_ == 0) {
				int[][] random = null;
				int eventId = eventChip_.GetEventId();
				MapEventData mapEvent = null;
				// Ids of 100 or more index mapEventData_ from 0, so event id 103 reads entry 3.
				if (eventId >= 100) {
					mapEvent = apdat_.mapEventData_[eventId - 100];
					random = mapEvent.execsScript_;
				}

				if (eventChip_.group_ != null) {
					AddScriptNotice(NOTICE_ENCOUNT2, true, 32);
				}
				if (random != null && random.Length > 0) AddScriptChipScript(eventChip_, random);
				if (eventChip_.group_ != null) AddScriptBattle(eventChip_, null);

				// 特殊イベントは通知
				if ((mapEvent != null && mapEvent.type_ == 1) || eventId == 8) {
					AddScriptNotice(LT("宝箱だ!!"), false);
				}
				
				// Ids 4, 5 and 6 roll a random event. Id 2 reaches the goal. Ids 7 and 9 succeed
				// directly and go to the outcome step.
				if (eventId == 6 || eventId == 5 || eventId == 4) {
					AddScriptEventMode(1);
				}
				else if (eventId == 2) {
					AddScriptGoal();
				}
				else if (eventId == 7) {
					succeedEvent_ = true;
					AddScriptNotice(LT("集落だ!!"), false);
					AddScriptEventMode(4);
				}
				else if (eventId == 9) {
					succeedEvent_ = true;
					AddScriptNotice(LT("<0>さんを発見!!", apdat_.characters_[eventChip_.quest_.GetChara()].name_), false);
					AddScriptEventMode(4);
				}
				else if (mapEvent != null && mapEvent.dice_ != -1 || (eventChip_.fieldDropItem_ != null && eventChip_.fieldDropItem_.opt_[3] != -1 && eventChip_.fieldDropItem_.opt_[4] == 1)) {
					DataPack item = eventChip_.fieldDropItem_;
					if (mapEvent != null) judgeDiceTerms_ = mapEvent.dice_;
					else {
						judgeDiceTerms_ = item.opt_[3];
					}
					
					// ピッキング計算
					judgeDicePicking_ = 0;
					// A picking of 100 or more gives one bonus and loses 100; the remainder adds 1
					// more when Random(100 + picking) is 100 or more. For example, 130 gives +1
					// and then a roll out of 130.
					int picking = myGroup_.GetPicking();
					if (picking >= 100) {
						judgeDicePicking_++;
						picking -= 100;
					}
					judgeDicePicking_ += main.Util.Random(100 + picking) / 100;
					
					if (item != null || mapEvent.type_ == 1) {
					    if (!apdat_.CheckAlreadyEvent(224)) AddScriptBindEvent(224, -1, null);
					}
					AddScriptEventMode(2);
					if (mapEvent != null && mapEvent.Check(2)) judgeDiceForceSuccess_ = true;
				}
				else {
					succeedEvent_ = true;
					// Without dice, success is assumed, but map events whose type is not 2 check
					// their achievement term script.
					if (mapEvent != null && mapEvent.type_ != 2) {
						succeedEvent_ = apdat_.CheckTermScript(mapEvent.achieveTermScript_);
					}
					AddScriptEventMode(4);
				}
			}
			else if (eventMode_ == 1) {
				UpdateDice();
				if (diceState_ == 3) {
					// When the roll settles, the event row comes from the first column of the dice
					// table. Events with flag 4 fire event 145 or 144 once at dice frame 14,
					// chosen by flag 2, and then open the timing gauge; other events go straight
					// to the outcome.
					RandomEventData data = apdat_.randomEventData_[eventDiceTable_[diceNumber_][0]];				
					if (data.Check(4)) {
						if (diceFrame_ == 14) {
							if (data.Check(2)) {
								if (!apdat_.CheckAlreadyEvent(145)) {
									apdat_.ExecEvent(145, data.name_);
								}
							}
							else {
								if (!apdat_.CheckAlreadyEvent(144)) {
									apdat_.ExecEvent(144, data.name_);
								}
							}
						}
						if (diceFrame_ >= 15) ChangeEventMode(3);
					}
					else {
						if (diceFrame_ >= 15) ChangeEventMode(4);
					}
				}
			}
			else if (eventMode_ == 2) {
				UpdateDice();
				if (diceState_ == 3) {
					// The roll succeeds when diceNumber_ + 1 reaches the requirement; diceNumber_
					// 3 passes a requirement of 4.
					succeedEvent_ = (diceNumber_ + 1) >= judgeDiceTerms_;
					ChangeEventMode(4);
				}
			}
			else if (eventMode_ == 3) {
				if (eventState_ == 0) {
					if (frame_ >= 10) {
						frame_ = 0;
						eventState_ = 1;
						// The gauge timing starts 100 ms back after a 10-frame wait.
						// eventTargetOnKeyTime_ stays -1 until a key time is recorded.
						eventTargetBeginTime_ = JSystem.CurrentTimeMillis() - 100;
						eventTargetOnKeyTime_ = -1;
					}
				}
				else if (eventState_ == 1) {
					if (eventTargetOnKeyTime_ != -1) {
						// Time loops every 750 ms. The gauge index is (t - 125) * length / 500,
						// clamped: with length 5, t = 375 gives 2, t = 100 gives 0 and t = 700
						// gives 5, which is clamped to 4.
						long t = (eventTargetOnKeyTime_ - eventTargetBeginTime_) %(500 + 250);
						int actualTarget = (int)((t - 500 / 4) * eventTargetGauge_.Length / 500);
						eventState_ = 2;						
						eventTarget_ = main.AppData.Clamp(actualTarget, 0, eventTargetGauge_.Length - 1);
						frame_ = 0;
					}
				}
				else if (eventState_ == 2) {
					if (frame_ >= 15) ChangeEventMode(4);
				}
			}
			else if (eventMode_ == 4) {
				int eventId = eventChip_.eventId_;
				
				if (eventId == 6 || eventId == 5 || eventId == 4) {
					int[] diceData = eventDiceTable_[diceNumber_];
					Vector units = new Vector();
					for (int ii = 0; ii < myGroup_.unitList_.Size(); ii++) {							
						FieldUnit u = (FieldUnit)myGroup_.unitList_.ElementAt(ii);
						if (u != null && u.IsExistFront()) units.AddElement(u);
					}
					
					RandomEventData data = apdat_.randomEventData_[diceData[0]];

					// employLight is how many front units the event hits: 1 by default, or the
					// chosen gauge value for flag 4 events. A value of 0 shows the avoided
					// message.
					int employLight = 1;
					if (data.Check(4)) {
						employLight = eventTargetGauge_[eventTarget_];
					}
					
					// Random event 26 turns the chip into an enemy encounter instead.
					if (data.id_ == 26) {
						eventChip_.group_ = field_.MakeEnemyGroup(eventChip_);
						AddScriptNotice(NOTICE_ENCOUNT1, true, 32);
						AddScriptBattle(eventChip_, null);
					}
					else {
						AddScriptCommandBox(4, 1, 1);
						if (employLight == 0) {
							if (data.Check(16) && StringEx.Length(data.comments_[0]) > 0) {
								AddScriptMessage(LT("全機が回避に成功!!"), 32);
							}
							else {
								AddScriptMessage(apdat_.randomEventData_[50].comments_[0], 32);
							}
						}
						else {
							if (!data.Check(4)) {
								AddScriptMessage(data.comments_[0], 32);
							}
							else {
								if (StringEx.Length(data.comments_[0]) > 0) {
									AddScriptMessage(data.comments_[0], 32);
									if (data.Check(16)) AddScriptScreenEffect(0, false);
									AddScriptMessageWait();
								}

								// Units are removed at random until at most employLight remain,
								// then shuffled before each is given the event.
								while(units.Size() > employLight) {
									int index = main.Util.Random(units.Size());
									units.RemoveElementAt(index);
								}

								for (int ii = 0; ii < units.Size(); ii++) {
									int d = main.Util.Random(units.Size());
									main.Util.ArrayChange(units, ii, d);
								}
								for (int ii = 0; ii < units.Size(); ii++) {
									FieldUnit unit = (FieldUnit)units.ElementAt(ii);
									AddScriptRandomEventUnit(unit, diceData[0], diceData[1]);
								}
							}
						}
								
						if (2 < diceData.Length && diceData[2] == 1) {
							// The bonus is a third of RandomChoicePoint, at least 1: 10 gives 3
							// and 2 gives 1.
							int asset = AppData.ClampMin(apdat_.RandomChoicePoint() / 3, 1);
							apdat_.AddPoint(asset);
							AddScriptMessage(LT("<pic=pt><0> <co=0,112,192><1></co>pt獲得!!", "ﾏｲﾙﾎﾟｲﾝﾄ\t" + asset), 2);
						}
						AddScriptMessagePush();
						AddScriptCommandBox(-1, -1, 0);
						AddScriptEraseEvent();
					}
				}
				else {
					MapEventData mapEvent = null;
					if (eventId >= 100) mapEvent = apdat_.mapEventData_[eventId - 100];

					// 成功演出
					if (succeedEvent_) {
						if (mapEvent != null) {
							eventChip_.ExecuteScript(mapEvent.successScript_);

							if (mapEvent.item_ != -1 && !mapEvent.IsBattle()) {
								DataPack equip = apdat_.UnpackElements(mapEvent.item_, 0, field_.stage_.GetAttribute());
								AddScriptGetItem(equip, mapEvent.itemNum_, eventChip_);
							}
							if (mapEvent.type_ == 4) {
								AddScriptCheckPoint(mapEvent);
							}
							else {
								AddScriptMapEventState(2);
							}

							// 宝箱開放時はカウントアップ
							if (mapEvent.type_ == 1) {
								apdat_.PlaySe(30);
								apdat_.TrialCountUp(3);
							}
						}
						
						if (eventId == 2 || eventId == 1) {
							AddScriptGoal();				
						}
						else if (eventId == 7) {
							var subform = new SubForm(SubForm.TYPE_TOWN);
							subform.area_ = field_.data_;
							subform.stage_ = field_.stage_;
							subform.town_ = field_.GetTown();
							base.Push(subform);
						}
						else if (eventId == 9) {
							if (field_.quest_ != null) {
								apdat_.ExecEvent(325, QuestData.QUESTTYPENAMES[field_.quest_.questType_]);
							} else {
								// Without a quest, the rescue dialog (id 8002) is pushed and the
								// frame ends early.
								dialog_ = SubForm.MakeDialog(LT("救助しますか？\n※退却します"), LT("はい\tいいえ"));
								dialog_.dialogId_ = 8002;
								return base.Push(dialog_);
							}
						}
						// ロックボックス解除
						else if (eventId == 8) {
							// Lock boxes give their item only when opt_[4] is 1; opt_[0] is the
							// amount.
							if (eventChip_.fieldDropItem_.opt_[4] == 1) {
								DataPack item = eventChip_.fieldDropItem_;
								AddScriptGetItem(item, item.opt_[0], eventChip_);
								AddScriptMapEventState(2);
								field_.stage_.acquireDropItem_++;								
								apdat_.PlaySe(30);
								apdat_.TrialCountUp(3);
							}
						}
					}	
					else if (mapEvent != null || eventId == 8) {
						if (mapEvent != null) eventChip_.ExecuteScript(mapEvent.failureScript_);

						// The lock-failure notice shows for id 8, or for treasure events with an
						// empty failure script.
						if (eventId == 8 || (mapEvent.failureScript_.Length == 0 && mapEvent.type_ == 1)) {
							AddScriptNotice(LT("ロック解除に失敗…"), false, 7);
						}
					}
				}
				// Every outcome path queues mode 5, which restores the chip script backed up
				// before the event.
				AddScriptEventMode(5);
			}
			else if (eventMode_ == 5) {
				// チップスクリプトへ戻る
				script_ = eventBackupScript_;
				eventBackupScript_ = null;
			}
		}

		if (unit_ != null) {
			// While x, y and height are unchanged this frame the bob angle keeps rising; after a
			// move it is rounded down to a multiple of 10, e.g. 37 becomes 30.
			if (height == unitX_ && nlevel == unitY_ && rotation == unitH_) unit_.token_.upDownAngle_++;
			else {
				unit_.token_.upDownAngle_ = unit_.token_.upDownAngle_ / 10 * 10;
			}
		}

		// Walking backwards lets teams that reach state 3 be removed without skipping the next
		// one.
		for (int ii = otherTeams_.Count - 1; ii >= 0; ii--) {
			otherTeams_[ii].Update();
			if (otherTeams_[ii].state_ == 3) {
				otherTeams_.RemoveAt(ii);
			}
		}
		
		for (int ii = 0; ii < myGroup_.units_.Length; ii++) {
			FieldUnit u = myGroup_.units_[ii];
			if (u == null)  continue;
			u.UpdateFukidashi();
		}
		
		apdat_.UpdateEffect();
		apdat_.UpdateEffect3D();
		apdat_.UpdateAuraGauge();
		apdat_.field_.BlinkStarlitSky();
		
		for (int ii = 0; ii < 3; ii++) {
			// For slots 0 to 2, while save_.ints[16 + ii] is 0 or less, the matching lngs[10 + ii]
			// grows by 50 every frame.
			if (apdat_.save_.ints[16 + ii] > 0) continue;
			
			apdat_.save_.lngs[10 + ii] += 50;
		}

		// Key handling runs only when frameCount is 0; other frames report input as handled.
		bool handled = frameCount == 0 ? Key() : true;
		return handled;
	}
}
}
