/*
 * Advances the battle's scripted presentation by one tick. Script() takes the first ScriptGroup in
 * scriptGroups_ and, for each of its scripts (a Vector of ScriptObject), runs only the object at
 * the front. It chooses a branch by the object's id_ to move units, steer viewports, fire shots,
 * switch to passive scenes, queue messages or apply effects. Each object keeps its own frame_
 * counter: when its branch sets done the object is removed and the next one in that script runs in
 * the same call, otherwise frame_ grows and the script waits for the next call. Branches share
 * form state such as actTarget_, actUnit_, battleTarget_, passiveActionGroups_, apdat_.bullets_
 * and cmdBox_, and several append follow-up ScriptObjects to the running script.
 */
using System;

using main;
using game;
using data;
using game.field;

using java.lang;
using java.util;

using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.util;

namespace form {

public partial class BattleForm : MyFormBase {

	//## 定期処理。
	private void  Script() {
		// The loop goes on to a later group in the same call only when the current group has
		// emptied completely; otherwise the break at the bottom ends the tick.
		while (scriptGroups_ != null && scriptGroups_.Size() > 0) {	//スクリプトグループがなくなるまで。
			ScriptGroup group = (ScriptGroup)scriptGroups_.FirstElement();
			// Walking backwards lets an emptied script be removed at index i without shifting
			// scripts that have not been visited yet in this pass.
			for (int i = group.scripts_.Size() - 1; i >= 0; i--) {	//スクリプトがなくなるまで。すべてのスクリプトは同時に並行処理。
				Vector script = (Vector)group.scripts_.ElementAt(i);
				// Objects that finish at once (messages, action info, state changes) are consumed
				// one after another in this inner loop, so a run of instant objects costs a single
				// call.
				while (script.Size() > 0) {
					ScriptObject obj = (ScriptObject)script.FirstElement();	//最初のスクリプトだけ実行。
					Fighter unit = null;
					if (obj.unit_ != null) {
						unit = obj.unit_.fighter_;
						// The unit's position, height, speed and rotation are captured once, on
						// the object's first frame, so the easing branches below can interpolate
						// from a fixed start even while they change the live values.
						if (obj.frame_ == 0) {
							obj.beginUnitX_         = unit.x_;
							obj.beginUnitY_         = unit.y_;
							obj.beginUnitH_         = unit.h_;
							obj.beginUnitSpeed_     = unit.speed_;
							obj.beginUnitRotate_    = unit.rotate_;
						}
					}
					bool done = false;

					if (obj.id_ == ScriptObject.ID_WAIT) {
						// With length_ 10 the object sees frames 0 to 9 without finishing, then at
						// frame 10 it is removed and the next object runs in that same call.
						if (obj.frame_ >= obj.length_) done = true;

					}else if (obj.id_ == ScriptObject.ID_ROTATE) {
						// The start value passed to Graph.Easing is the rotation captured at frame
						// 0 and the end value is values_[0]; the same pattern drives the speed
						// branch below.
						obj.unit_.fighter_.rotate_ = Graph.Easing(obj.beginUnitRotate_, obj.values_[0], obj.length_, obj.frame_, 0);
						if (obj.frame_ >= obj.length_) done = true;

					}else if (obj.id_ == ScriptObject.ID_SPEED) {
						obj.unit_.fighter_.speed_ = Graph.Easing(obj.beginUnitSpeed_, obj.values_[0], obj.length_, obj.frame_, 0);
						if (obj.frame_ >= obj.length_) done = true;

					}else if (obj.id_ == ScriptObject.ID_USE_PARTS || obj.id_ == ScriptObject.ID_USE_SKILL || obj.id_ == ScriptObject.ID_USE_CACTION) {
						SkillData sdat = null;
						Parts parts = null;
						int[] caction = null;
						ItemData idat = null;
						// The layout of objects_ depends on the id: for ID_USE_PARTS slot 0 is the
						// Parts; for ID_USE_CACTION slot 0 is a JInteger index into the creature's
						// actionData_; for ID_USE_SKILL slots 0 to 3 hold the SkillData, the
						// Parts, the action index and the ItemData.
						if (obj.id_ == ScriptObject.ID_USE_PARTS) {
							parts = (Parts)obj.objects_[0];
						}else if (obj.id_ == ScriptObject.ID_USE_CACTION) {
							caction = unit.creature_.actionData_[((JInteger)obj.objects_[0]).IntValue()];
						}else if (obj.id_ == ScriptObject.ID_USE_SKILL) {
							sdat = (SkillData)obj.objects_[0];
							parts = (Parts)obj.objects_[1];
							idat = (ItemData)obj.objects_[3];
							if (unit.creature_ != null) caction = unit.creature_.actionData_[((JInteger)obj.objects_[2]).IntValue()];
						}
						// A values_[3] of 1 makes the shot resolve instantly in the branch further
						// down instead of being played out frame by frame through
						// ExecuteShotScript.
						bool fukidashiRandom = obj.values_[3] == 1;
						if (obj.frame_ == 0) {
							// On the first frame the shot script is built, and the speech-bubble
							// (fukidashi) choice is weighted from the attack category, hit ratio
							// and finishing chance against each target.
							unit.MakeShotScript(actTarget_, sdat, parts, caction);

							int[] fukidashiPoint = new int[AppData.FUKIDASHI_END];
							// Weights are gathered only for group type 0 units or during an arena
							// battle; for others the array stays all zero and no bubble can win
							// the choice below.
							if (unit.unit_.GetGroupType() == 0 || apdat_.battleArenaTeam_ != null) {
								if (parts != null) {
									int cat = parts.GetCategoryId();
									for (int k = 0; k < actTarget_.Length; k++) {
										Fighter target = actTarget_[k].fighter_;
										int armsBonus = 0;
										if (parts != null) armsBonus = unit.airplane_.GetArmsBonus(parts);
										target.SetActionInfo(null, -1, null, null, -1, unit, cat, 2);
										unit.SetActionInfo(parts, cat, caction, sdat, unit.GetUseAuraLevel(2), target, -1, 1);

										// Each category adds fixed weights per target; for example
										// cat 22 adds 100 to HASSYA, 25 to ATARE, 100 to FIRE and
										// 50 to POCHI.
										if (cat == 20 || cat == 21) {
											fukidashiPoint[AppData.FUKIDASHI_HASSYA]	+= 100;
											fukidashiPoint[AppData.FUKIDASHI_ATARE]		+= 100;
										}else if (cat == 22 || cat == 24) {
											fukidashiPoint[AppData.FUKIDASHI_HASSYA]	+= 100;
											fukidashiPoint[AppData.FUKIDASHI_ATARE]		+= 25;
											fukidashiPoint[AppData.FUKIDASHI_FIRE]		+= 100;
											fukidashiPoint[AppData.FUKIDASHI_POCHI]		+= 50;
										}else if (cat == 23) {
											fukidashiPoint[AppData.FUKIDASHI_ATARE]		+= 50;
											fukidashiPoint[AppData.FUKIDASHI_TOUKA]		+= 100;
											fukidashiPoint[AppData.FUKIDASHI_POCHI]		+= 100;
										}

										int attribute = Fighter.GetAttackAttribute(parts, caction, sdat);
										int[] hitPower = unit.GetHitPower(target, parts, caction, card_);
										int ratio = target.GetHitRatio(unit, hitPower[0], hitPower[1], attribute, battleTarget_);
										
										// A low hit ratio (under 50) favours the ATATTE bubble and
										// a high one (over 80) favours OSOI, each scaled through
										// Graph.Easing by how far the ratio sits from its limit.
										if (ratio < 50) {
											fukidashiPoint[AppData.FUKIDASHI_ATATTE] += Graph.Easing(300, 100, 50, ratio, 0);
										}
										if (ratio > 80) {
											fukidashiPoint[AppData.FUKIDASHI_OSOI] += Graph.Easing(50, 150, 20, ratio - 80, 0);
										}

										int status = target.status_[0];
										int maxStatus = target.GetStatusLimit(0)[1];
										// For a target with an airplane, the airplane's durability
										// is used only once status_[0] has dropped to 0 or below;
										// otherwise status is set equal to maxStatus, which makes
										// the half-status test below fail.
										if (target.airplane_ != null) {
											if (target.status_[0] <= 0) {
												status = target.airplane_.durability_;
												maxStatus = target.airplane_.GetDurabilityMax(false);
											}else {
												status = maxStatus;
											}
										}
										// With maxStatus 200 the finishing-blow weight is
										// considered only while status is below 100.
										if (status < maxStatus * 50 / 100) {
											int atkPower = unit.GetAttackPower(target, parts, caction, null);
											int damage = target.GetAttackDamage(unit, atkPower, attribute, unit.GetStatus(9), armsBonus, false);
											int bulletRatio = parts.GetData().GetBulletTotal();
											// The bullet total is scaled by the skill's shot count
											// over 10: 4 bullets with a shot count of 25 give 4 *
											// 25 / 10 = 10, so the per-hit damage is multiplied by
											// 10.
											if (sdat != null && sdat.GetShotNum(unit) != -1) bulletRatio = bulletRatio * sdat.GetShotNum(unit) / 10;	//知力依存弾数。
											damage *= bulletRatio;
											fukidashiPoint[AppData.FUKIDASHI_TODOME] += Graph.Easing(0, 400, status, damage / 3, 0);
										}
									}
								}
							}
							// Each weight is averaged over the target count and the largest
							// average is kept; two targets of cat 20 give HASSYA 200 / 2 = 100.
							int tempFukidashiPoint = 0;
							for (int k = 0; k < fukidashiPoint.Length; k++) {
								fukidashiPoint[k] /= actTarget_.Length;
								if (tempFukidashiPoint < fukidashiPoint[k]) tempFukidashiPoint = fukidashiPoint[k];
							}
							// The largest average sets the percentage chance that any bubble
							// appears at all.
							int randomPoint = Graph.Easing(60, 100, 100, tempFukidashiPoint - 100, 0);
							if (Util.Random(100) < randomPoint) {
								for (int k = 0; k < fukidashiPoint.Length; k++) {
									// Weights below half the maximum are dropped before the
									// weighted pick: with a maximum of 100 a weight of 25 becomes
									// 0, while 50 survives because 50 is not less than 50.
									if (fukidashiPoint[k] < tempFukidashiPoint / 2) fukidashiPoint[k] = 0;
								}
								int fukidashiId = Util.RandomChoice(fukidashiPoint);
								if (fukidashiId != -1) unit.unit_.SetFukidashi(fukidashiId);
							}
						}
						// Instant resolution walks every queued shot entry, firing each whose
						// command code d[0] is 2 at once with the parameters packed in d, then
						// throws away the whole shot script.
						if (fukidashiRandom) {
							for (int k = 0; k < unit.shotScriptGroup_.Size(); k++) {
								Vector[] av = (Vector[])unit.shotScriptGroup_.ElementAt(k);
								int max = av.Length;
								for (int j = 0; j < max; j++) {
									for (int i2 = 0; i2 < av[j].Size(); i2++) {
										object[] scr = (object[])av[j].ElementAt(i2);
										// Each entry is an object[] pair: an int[] of shot
										// parameters and an optional object[] whose slot 0 is the
										// target FieldUnit.
										int[] d = (int[])scr[0];
										object[] o = (object[])scr[1];
										if (d[0] == 2) {
											FieldUnit target = (o == null) ? null : (FieldUnit)o[0];
											Fighter fighter = (target == null) ? null : target.fighter_;
											unit.Shot(fighter, new Fighter[]{fighter}, sdat, parts, d[3], d[4], d[1], d[5], d[6], d[7], d[8], d[9], 0, d[10]);
										}
									}
								}
							}
							unit.shotScriptGroup_.RemoveAllElements();
							// Every live bullet is pushed 100 frames further from its hit,
							// detached from its viewport and given a hit offset per target taken
							// from that target's effect position.
							for (int k = 0; k < apdat_.bullets_.Size(); k++) {
								Bullet bullet = (Bullet)apdat_.bullets_.ElementAt(k);
								bullet.hitFrame_ += 100;
								bullet.collisionLand_ = false;
								bullet.view_ = null;
								bullet.ChangeState(2);
								bullet.hitStruckOffset_ = JTool.MakeArray<float[][]>(new int[]{bullet.targets_.Length, 4});
								int max = bullet.targets_.Length;
								for (int j = 0; j < max; j++) {
									FieldUnit tu = bullet.targets_[j].unit_;
									int[] pos = GetEffectPosition(tu);
									bullet.hitStruckOffset_[j][0] = pos[0];
									bullet.hitStruckOffset_[j][1] = pos[1];
									bullet.hitStruckOffset_[j][2] = pos[2];
									bullet.hitStruckOffset_[j][3] = pos[3];
									Fighter render = GetRenderFighter(tu);
									int w = 0;
									int h = 0;
									// When the target is drawn, the jitter is a quarter of its
									// render rectangle; otherwise it comes from the first status
									// box (a third of its width, a quarter of its height) and the
									// point is raised by that height.
									if (CheckRenderUnit(tu)) {
										int[] rect = render.GetRenderRect();
										w = rect[2] / 4;
										h = rect[3] / 4;
									}else {
										StatusBox sb = apdat_.statusBox_[0];
										w = sb.GetWidth() / 3;
										h = sb.GetHeight() / 4;
										bullet.hitStruckOffset_[j][2] -= h;
									}
									// The jitter adds -w plus Util.Random(w * 2); with a render
									// width of 80, w is 20, so the offset is -20 plus a roll from
									// Util.Random(40).
									if (w > 0) bullet.hitStruckOffset_[j][0] += -w + Util.Random(w * 2);
									if (h > 0) bullet.hitStruckOffset_[j][2] += -h + Util.Random(h * 2);
								}
							}
							done = true;
						}else {
							// ExecuteShotScript receives the object's frame counter and its return
							// value decides when this object ends.
							done = unit.ExecuteShotScript(sdat, parts, caction, obj.frame_);
						}

					}else if (obj.id_ == ScriptObject.ID_CAMERA) {
						Viewport port = (Viewport)obj.objects_[0];
						float x = obj.values_[0];
						float y = obj.values_[1];
						float h = obj.values_[2];
						// The values_ offsets are relative to the unit when one is given, so the
						// camera target follows the unit as it moves, while the easing start stays
						// the position captured at frame 0.
						if (obj.unit_ != null) {
							x += obj.unit_.fighter_.x_;
							y += obj.unit_.fighter_.y_;
							h += obj.unit_.fighter_.baseH_;
						}
						// values_[3] is passed through as the last Graph.Easing argument for all
						// three axes.
						x = Graph.Easing(obj.beginUnitX_, x, (float)obj.length_, (float)obj.frame_, obj.values_[3]);
						y = Graph.Easing(obj.beginUnitY_, y, (float)obj.length_, (float)obj.frame_, obj.values_[3]);
						h = Graph.Easing(obj.beginUnitH_, h, (float)obj.length_, (float)obj.frame_, obj.values_[3]);
						port.SetCamera(x, y, h);
						done = obj.frame_ >= obj.length_;

					}else if (obj.id_ == ScriptObject.ID_CAMERA_FOLLOW) {
						Viewport port = (Viewport)obj.objects_[0];
						// The first three values_ are passed straight to SetCameraFollow, and the
						// last argument is eased from values_[3] to values_[4] over length_
						// frames.
						port.SetCameraFollow((obj.unit_ != null) ? obj.unit_.fighter_ : null, obj.values_[0], obj.values_[1], obj.values_[2], Graph.Easing(obj.values_[3], obj.values_[4], obj.length_, obj.frame_, 0));
						done = obj.frame_ >= obj.length_;

					}else if (obj.id_ == ScriptObject.ID_CAMERA_FOLLOW_BULLET) {
						Viewport port = (Viewport)obj.objects_[0];
						Bullet bullet = null;
						// Searching from the end picks the most recently added bullet that is
						// bound to this viewport.
						for (int k = apdat_.bullets_.Size() - 1; k >= 0; k--) {
							Bullet mybullet = (Bullet)apdat_.bullets_.ElementAt(k);
							if (mybullet.view_ == port) {
								bullet = mybullet;
								break;
							}
						}
						BulletData bdat = null;
						if (bullet != null) bdat = bullet.data_;
						if (bdat != null && bdat.Check(4)) {
							// Bullets whose data passes Check(4) only hold the camera for 5
							// frames, or less if the bullet is gone.
							done = obj.frame_ >= 5 || bullet == null;
						}else {
							int traject = 0;
							if (bullet != null) traject = bullet.GetTraject();
							// A length_ of -1 asks for a length derived from the trajectory: 30
							// frames for traject 2, 20 for 1, 3, 4 or 6, and 15 otherwise. It is
							// halved when the shooter's area is not 2, so traject 2 from area 1
							// gives 15.
							if (bdat != null && obj.length_ == -1) {
								if (traject == 2) {
									obj.length_ = 30;
								}else if (traject == 1) {
									obj.length_ = 20;
								}else if (traject == 6) {
									obj.length_ = 20;
								}else if (traject == 3) {
									obj.length_ = 20;
								}else if (traject == 4) {
									obj.length_ = 20;
								}else {
									obj.length_ = 15;
								}
								if (bullet.from_.GetArea() != 2) obj.length_ /= 2;
							}
							// Trajectories 1 and 6 get no camera motion here; the object simply
							// waits out its length.
							if (bullet != null && obj.length_ != -1 && traject != 1 && traject != 6) {
								float d = Graph.Easing(1, 8, (float)obj.length_, (float)obj.frame_, -40);
								if (traject == 2) d = Graph.Easing(2, 20, (float)obj.length_, (float)obj.frame_, -80);
								float[] adv = bullet.advanceVector_;
								// values_[0] starts at 0 and is set to the bullet's top speed once
								// the dot product of the bullet's advance vector with its offset
								// from the next camera position is not negative; only then does
								// the camera start advancing.
								if (obj.values_[0] == 0) {
									float[] pos = port.GetNextCameraPosition();
									pos[2] = AppData.ClampMin(pos[2], port.GetAltitudeMin());
									float rate = KairoMath.DotProduct(adv[0], adv[2], bullet.x_ - pos[0], bullet.baseH_ - pos[2]);
									if (rate >= 0) {
										obj.values_[0] = (int)bullet.speedMax_;
										if (port.camera_[2] < port.GetAltitudeMin()) port.camera_[2] = port.GetAltitudeMin();
									}
								}
								if (obj.values_[0] != 0) {
									float elwMax = obj.values_[0];
									float elwMin = AppData.ClampMax(10, obj.values_[0]);
									float elw = Graph.Easing(elwMax, elwMin, (float)obj.length_, (float)obj.frame_, -40);
									if (traject == 3) {
										elw /= 2.5f;
									}else if (bullet.from_.GetArea() != 2) {
										elw /= 2.0f;
									}
									// Each frame the camera moves along the bullet's advance
									// vector by elw, and its y closes 1/d of the gap to the
									// bullet's y, where d grows over the run (1 to 8, or 2 to 20
									// for traject 2).
									port.AddCamera(adv[0] * elw, (bullet.y_ - port.camera_[1]) / d, adv[2] * elw);
								}
							}
							// If length_ is still -1 (no bullet data), frame_ >= -1 holds at once,
							// so the object ends on its first frame.
							done = (obj.length_ != 0 && obj.frame_ >= obj.length_) || bullet == null;
						}

					}else if (obj.id_ == ScriptObject.ID_VIEW_CHANGE) {
						int index = obj.values_[0];
						PassiveActionGroup passiveGroup = (PassiveActionGroup)passiveActionGroups_.ElementAt(index);
						// A lone target that is the acting unit itself skips the switch entirely.
						if (actTarget_.Length == 1 && actUnit_ == actTarget_[0]) {
							done = true;	//自分自身に対する攻撃。
						}else {
							if (obj.frame_ == 0) {
								// viewChange_ holds the running object for the whole transition
								// and is cleared on the frame the object finishes.
								viewChange_ = obj;
							}
							// The scene is rebuilt exactly halfway through, and the second half is
							// spent fading in; with length_ 20 the switch happens at frame 10 and
							// the fade-in lasts 10 frames.
							if (obj.frame_ == obj.length_ / 2) {
								ResetAllViewport();
								int size = passiveGroup.units_.Length;
								for (int j = 0; j < size; j++) {
									FieldUnit u = (passiveGroup.units_[j]);
									AddUnit(u, false);
								}
								UpdateViewportPosition();
								StartBattleViewport(passiveGroup);
								UpdateAura();
								viewChangeFadeIn_			= true;
								viewChangeFadeInFrame_		= 0;
								viewChangeFadeInLength_		= obj.length_ / 2;
								done = true;
							}
							if (done) {
								if (imgBuffer_ != null) {
									imgBuffer_.Dispose();
								}
								imgBuffer_ = null;
							}
						}
						if (done) {
							viewChange_ = null;
						}

					}else if (obj.id_ == ScriptObject.ID_PASSIVE) {
						int index = obj.values_[0];

						// An index of -1 is the setup step, which decides whether any passive
						// scene should be played at all.
						if (index == -1) {
							bool passive = InitPassiveScene();
							if (passive == false) {	//実行すべき動作がない。
								// With nothing to play, every pending group and bullet is dropped
								// and control goes back to battle mode with the camera on the
								// acting unit. The method returns at once because the local group
								// and script refer to queues that were just emptied.
								scriptGroups_.RemoveAllElements();
								apdat_.bullets_.RemoveAllElements();
								SetActiveUnit(actUnit_);
								Viewport port = activeUnit_.view_;
								Fighter u = activeUnit_.fighter_;
								port.camera_[0] = u.x_;
								port.camera_[1] = u.y_;
								port.camera_[2] = u.baseH_;
								BattleMode(actUnit_, battleTarget_, battleTarget_.card_, true, true);
								return;
							}else {
								// A ViewChange and a Passive object are appended to the current
								// script for each passive group, so after this setup object is
								// removed they play in pairs, one group after another.
								for (int k = 0; k < passiveActionGroups_.Size(); k++) {
									script.AddElement(ScriptObject.ViewChange(k));
									script.AddElement(ScriptObject.Passive(k));
								}
								done = true;
							}
						}else {
							done = true;
							if (obj.frame_ == 0) {
								for (int k = 0; k < actTarget_.Length; k++) {
									// On the first frame every target is marked as receiving the
									// attack, with the arms category of battleTarget_.
									actTarget_[k].fighter_.SetActionInfo(null, -1, null, null, -1, actUnit_.fighter_, battleTarget_.GetArmsCategory(), 2);
								}
							}
							PassiveActionGroup passiveGroup = (PassiveActionGroup)passiveActionGroups_.ElementAt(index);
							for (int k = 0; k < passiveGroup.actions_.Size(); k++) {
								PassiveAction action = (PassiveAction)passiveGroup.actions_.ElementAt(k);
								if (action.unit_ != null && action.unit_.fighter_ != null) {
									Fighter u = action.unit_.fighter_;
									// A fighter in state 2 whose Crash() succeeds has its action
									// cut short at the current frame; otherwise its end wait is
									// stretched to 1000 frames.
									if (u.state_ == 2) {
										if (u.Crash()) {
											int wait = 0;
											action.length_		= obj.frame_ - action.beginWait_;
											action.endWait_		= wait;
										}else {
											action.endWait_ = 1000;
										}
									}
									PassiveUpdate(u, action, obj.frame_);
								}
							}
							for (int k = 0; k < apdat_.viewportList_.Size(); k++) {
								Viewport port = (Viewport)apdat_.viewportList_.ElementAt(k);
								if (port.visible_ == false) {
									continue;
								}
								PassiveCamera(port, obj.frame_);
							}
							done = true;
							// The passive scene ends only when the frame has reached the total
							// length of every action in the group.
							for (int k = 0; k < passiveGroup.actions_.Size(); k++) {
								PassiveAction action = (PassiveAction)passiveGroup.actions_.ElementAt(k);
								if (obj.frame_ < action.GetTotalLength()) done = false;
							}
						}

					}else if (obj.id_ == ScriptObject.ID_PASSIVE_FAST) {
						//弾をぜんぶ消す。
						if (obj.frame_ == 0) {
							// On the first frame bullets are grouped by their target, and the size
							// of the largest group sets how closely hits are spaced.
							InitPassiveScene(true);
							Vector targetList = new Vector();
							Vector unitList = new Vector();
							int maxTargetNum = 0;
							for (int k = 0; k < apdat_.bullets_.Size(); k++) {
								Bullet bullet = (Bullet)apdat_.bullets_.ElementAt(k);
								int index = targetList.IndexOf(bullet.target_);
								if (index == -1) {
									targetList.AddElement(bullet.target_);
									unitList.AddElement(new Vector());
									index = unitList.Size() - 1;
								}
								Vector vect = (Vector)unitList.ElementAt(index);
								vect.AddElement(bullet);
								if (maxTargetNum < vect.Size()) maxTargetNum = vect.Size();
							}
							int intervalFrame = 1;
							if (maxTargetNum < 6) {
								// With fewer than 6 bullets on the busiest target hits come 8
								// frames apart, otherwise 4; three bullets on one target with
								// spacing 8 land at frames 5, 13 and 21.
								intervalFrame = 8;
							}else {
								intervalFrame = 4;
							}
							for (int k = 0; k < unitList.Size(); k++) {
								Vector bulletList = (Vector)unitList.ElementAt(k);
								for (int j = 0; j < bulletList.Size(); j++) {
									Bullet bullet = (Bullet)bulletList.ElementAt(j);
									// Bullets whose data passes Check(2) keep their existing hit
									// frame.
									if (bullet.data_.Check(2) == false) {
										bullet.hitFrame_ = 5 + j * intervalFrame;
									}
									// Rotation starts at 90 and is tilted by area and group: from
									// area 2 to another area it becomes 135. It is mirrored for
									// group type 1 shooters facing direction 1, giving -135, and
									// followTraject_ 3 overrides it to 180.
									bullet.rotate_ = 90;
									if (bullet.from_.GetArea() == 2 && bullet.target_.GetArea() != 2) {
										bullet.rotate_ += 45;
									}else if (bullet.from_.GetArea() != 2 && bullet.target_.GetArea() == 2) {
										bullet.rotate_ -= 45;
									}else if (bullet.target_.unit_.GetGroupType() == 1) {
										bullet.rotate_ += 22.5f;
									}else {
										bullet.rotate_ -= 45;
									}
									if (bullet.from_.unit_.GetGroupType() == 1 && bullet.from_.unit_.token_.dir_ == 1) {
										bullet.rotate_ *= -1;
									}
									if (bullet.followTraject_ == 3) {
										bullet.rotate_ = 180;
									}else {
										bullet.followTraject_ = 0;
									}
									bullet.ChangeState(2);
									bullet.speed_ = bullet.speedMax_;
									// Each bullet is placed directly at the hit offset of its
									// first target, so it appears at the impact point instead of
									// flying there.
									float[] offset = bullet.hitStruckOffset_[0];
									bullet.x_ = offset[0];
									bullet.y_ = offset[1];
									bullet.h_ = bullet.baseH_ = offset[2];
									bullet.depth_ = (int)offset[3];
								}
							}
							// An adjacent-swap sort orders the bullet list by ascending hitFrame_.
							for (int k = 0; k < apdat_.bullets_.Size() - 1; k++) {
								for (int j = apdat_.bullets_.Size() - 1; j > k; j--) {
									Bullet b1 = (Bullet)apdat_.bullets_.ElementAt(j - 1);
									Bullet b2 = (Bullet)apdat_.bullets_.ElementAt(j);
									if (b1.hitFrame_ > b2.hitFrame_) {
										Util.ArrayChange(apdat_.bullets_, j - 1, j);
									}
								}
							}
						}else {
							// After the first frame the object just waits until the bullet list
							// has emptied.
							if (apdat_.bullets_.Size() == 0) {
								done = true;
							}
						}

					}else if (obj.id_ == ScriptObject.ID_BATTLE_END) {
						// On the first frame every unit's card is cleared and its defense mode and
						// defense effect are reset before the result is checked.
						if (obj.frame_ == 0) {
							for (int j = 0; j < groups_.Length; j++) {
								for (int k = 0; k < groups_[j].unitList_.Size(); k++) {
									FieldUnit u = (FieldUnit)groups_[j].unitList_.ElementAt(k);
									if (u != null) u.fighter_.SetCard(null);
								}
							}
							for (int j = 0; j < groups_.Length; j++) {
								for (int k = 0; k < groups_[j].unitList_.Size(); k++) {
									FieldUnit u = (FieldUnit)groups_[j].unitList_.ElementAt(k);
									if (u != null) {
										u.fighter_.defenseMode_ = 0;
										u.fighter_.defenseEffectFrame_ = -1;
									}
								}
							}
							bool next = CheckAndExecuteResult();
							// When the result step reports true, the message box is cleared and
							// the method returns at once, leaving this object at the front with
							// its frame unchanged.
							if (next) {
								cmdBox_.ClearMessage();
								return;
							}
						}
						// Teardown waits until CheckCrashUnit returns false; then all viewports
						// are emptied, only the first stays visible, objects and bullets are
						// cleared and the turn-end script is queued.
						if (this.CheckCrashUnit() == false) {
							for (int k = 0; k < apdat_.viewportList_.Size(); k++) {
								Viewport view = (Viewport)apdat_.viewportList_.ElementAt(k);
								view.RemoveAllUnits();
								view.visible_ = k == 0;
							}
							apdat_.objects_.RemoveAllElements();
							apdat_.bullets_.RemoveAllElements();

							ChangeState(2);
							cmdBox_.SetMode(4);
							AddScriptTurnEnd();
							done = true;
						}

					}else if (obj.id_ == ScriptObject.ID_DIVE) {
						// The dive turns the unit 25 degrees past its base rotation, in a
						// direction set by dir_, in two halves: with a start of 0, base 0, dir 0
						// and length 20, frames 0 to 9 ease to 12.5 and frames 10 to 19 ease on to
						// 25.
						float final = (unit.dir_ == 0) ? unit.GetBaseRotate() + 25 : unit.GetBaseRotate() - 25;
						float mid = final - obj.beginUnitRotate_;
						if (obj.frame_ < obj.length_ / 2) {
							unit.rotate_ = Graph.Easing(obj.beginUnitRotate_, obj.beginUnitRotate_ + mid / 2, obj.length_ / 2, obj.frame_, -80);
						}else {
							unit.rotate_ = Graph.Easing(obj.beginUnitRotate_ + mid / 2, obj.beginUnitRotate_ + mid, obj.length_ / 2, obj.frame_ - obj.length_ / 2, 80);
						}
						done = obj.frame_ >= obj.length_;

					}else if (obj.id_ == ScriptObject.ID_SURGE) {
						float final = unit.GetBaseRotate();
						float mid = final - obj.beginUnitRotate_;
						// The factor multiplies the current speed every frame, so its effect
						// compounds over the first 10 frames instead of scaling the start speed
						// once.
						unit.speed_ = unit.speed_ * Graph.Easing(0.7f, 1.0f, 10, obj.frame_, 0);
						if (obj.frame_ < obj.length_ / 2) {
							unit.rotate_ = Graph.Easing(obj.beginUnitRotate_, obj.beginUnitRotate_ + mid / 2, obj.length_ / 2, obj.frame_, -80);
						}else {
							unit.rotate_ = Graph.Easing(obj.beginUnitRotate_ + mid / 2, obj.beginUnitRotate_ + mid, obj.length_ / 2, obj.frame_ - obj.length_ / 2, 80);
						}
						done = obj.frame_ >= obj.length_;

					}else if (obj.id_ == ScriptObject.ID_CHANGE_STATE) {
						// The fighter comes from objects_[0] here, not from obj.unit_.
						unit = (Fighter)obj.objects_[0];
						unit.ChangeState(obj.values_[0]);
						unit.frame_ = obj.values_[1];
						done = true;

					}else if (obj.id_ == ScriptObject.ID_MESSAGE) {
						cmdBox_.AddScriptMessage((string)obj.objects_[0], obj.values_[0]);
						done = true;

					}else if (obj.id_ == ScriptObject.ID_CLEAR_MESSAGE) {
						cmdBox_.AddScriptClearMessage();
						done = true;

					}else if (obj.id_ == ScriptObject.ID_MESSAGE_WAIT) {
						//例外的。
						if (1 < script.Size()) {
							ScriptObject next = (ScriptObject)script.ElementAt(1);
							if (next.id_ == ScriptObject.ID_USE_SKILL) {
								done = true;	/* スキル発動はカードのメッセージスクリプトより手前に発生する */
							}
						}
						if (done == false) {	/* ↑の判定でfalseならこちら */
							if (obj.frame_ == 0) {
								// A values_[0] of -1 selects the parameterless
								// AddScriptMessageWait overload.
								if (obj.values_[0] == -1) {
									cmdBox_.AddScriptMessageWait();
								}else {
									cmdBox_.AddScriptMessageWait(obj.values_[0]);
								}
							}
							if (cmdBox_.IsEmptyScript()) {
								done = true;
							}
						}

					}else if (obj.id_ == ScriptObject.ID_MESSAGE_PUSH) {
						if (obj.frame_ == 0) {
							cmdBox_.AddScriptMessagePush();
						}
						if (cmdBox_.IsEmptyScript()) {
							done = true;
						}

					}else if (obj.id_ == ScriptObject.ID_PASSIVE_MESSAGE) {
						for (int k = 0; k < passiveUnit_.Length; k++) {
							if (passiveUnit_[k].IsExistFront() == false) {
								continue;
							}
							FieldUnit u = passiveUnit_[k];
							Vector v = passiveUnitLog_[k];
							int damage = 0;
							int avoid = 0;
							int count = 0;
							// Log entries of type 0 count as hits and add log[1] to the damage;
							// entries of type 1 count as evasions.
							for (int j = 0; j < v.Size(); j++) {
								int[] log = (int[])v.ElementAt(j);
								if (log[0] == 0) {
									damage += log[1];
									count++;
								}else if (log[0] == 1) {
									avoid++;
								}
							}
							string exp = null;
							// A unit with no hits and at least one evasion gets the evasion line,
							// hits with damage get the damage line, hits without damage get the
							// no-damage line, and a unit with no entries gets no message.
							if (count == 0 && avoid > 0) {
								exp = LT("<0>は全て回避した");
							}else if (count > 0 && damage > 0) {
								exp = LT("<0>に <co=255,0,0><1></co>のダメージ");
							}else if (count > 0 && damage == 0) {
								exp = LT("<0>に損傷なし");
							}
							if (exp != null) {
								// Name and damage are joined with a tab, the separator used here
								// to fill the <0> and <1> placeholders.
								exp = StringUtil.Replace(exp, u.GetName() + "\t" + damage);
								script.AddElement(ScriptObject.Message(exp));
							}
						}
						done = true;

					}else if (obj.id_ == ScriptObject.ID_SKILL) {
						bool first		= obj.values_[0] == 1;
						int point		= obj.values_[1];
						FieldUnit source= obj.unit_;
						SkillData sdat	= (SkillData)obj.objects_[0];
						Parts parts		= (Parts)obj.objects_[1];
						FieldUnit user	= (FieldUnit)obj.objects_[2];
						BattleTarget bt	= (BattleTarget)obj.objects_[3];
						ItemData idat	= (ItemData)obj.objects_[4];
						// A point of -1 means the level is read from the source pilot's
						// skillLevel_, falling back to 1.
						if (point == -1) {
							point = 1;
							if (source != null && source.fighter_.pilot_ != null) {
								point = source.fighter_.pilot_.skillLevel_[sdat.id_];
							}
						}
						string name = (idat != null) ? idat.name_ : sdat.name_;
						if (first) {
							if (obj.frame_ == 0) {
								if (source != null && sdat.fuels_[0] > 0) {
									source.fighter_.SubStatus(1, source.fighter_.GetFuelConsumeSkill(sdat));
								}
								// Skills passing Check(128) use the continuing sentence form, put
								// the wait before the message and add no message wait at the end.
								if (sdat.Check(128)) {
									script.AddElement(ScriptObject.Wait(5));
									script.AddElement(ScriptObject.Message(LT("<0>は<co=0,0,255><1></co>を使って、", source.GetName() + "\t" + name)));
								}else {
									script.AddElement(ScriptObject.Message(LT("<0>は<co=0,0,255><1></co>を使った", source.GetName() + "\t" + name)));
									script.AddElement(ScriptObject.Wait(10));
								}
								for (int k = 0; k < sdat.textUse_.Length; k++) {
									script.AddElement(ScriptObject.Message(LT(sdat.textUse_[k], source.GetNameP())));
								}
								if (sdat.seUser_ != -1) {
									script.AddElement(ScriptObject.Se(source, sdat.seUser_));
								}
								if (sdat.effectUser_ != -1) {
									script.AddElement(ScriptObject.Effect(source, 0, 0, 0, sdat.effectUser_, 34, 0, 0, sdat));
								}else {
									if (sdat.Check(128) == false) {
										script.AddElement(ScriptObject.MessageWait());
									}
								}
								// The object moves itself behind the messages, sounds and effects
								// it just queued, with frame_ now 1, so its second pass (action
								// info) runs only after they have played.
								obj.frame_++;
								script.AddElement(obj);
								script.RemoveElementAt(0);
								continue;
							}else {
								Fighter adv = null;
								// An action target is passed only when battleTarget_ holds exactly
								// one unit.
								if (battleTarget_.units_.Size() == 1) {
									adv = ((FieldUnit)battleTarget_.units_.FirstElement()).fighter_;
								}
								actUnit_.fighter_.SetActionInfo(bt.parts_, bt.GetArmsCategory(), bt.GetCAction(), sdat, actUnit_.fighter_.GetUseAuraLevel(2), adv, -1, 1);
								done = true;
							}
						}

					}else if (obj.id_ == ScriptObject.ID_EFFECT) {
						//指定した座標の上に出る。
						if (obj.frame_ == 0) {
							int x		= obj.values_[0];
							int y		= obj.values_[1];
							int h		= obj.values_[2];
							int groupId	= obj.values_[3];
							int time	= obj.values_[4];
							Fighter render = GetRenderFighter(obj.unit_);
							int[] d = GetEffectPosition(obj.unit_);
							if (d == null) {	//攻撃したのに死んだ
								done = true;
							}else {
								d[0] += x;
								d[1] += y;
								d[2] += h;
								int rotate = (obj.unit_.fighter_.dir_ == 0) ? 90 : -90;
								// Bit 4 is added to the light flags unless the form's state_ is 5.
								int ligFlags		= obj.values_[7] | ((state_ == 5) ? 0 : 4);
								Effect eff = apdat_.AddEffectObject(render.GetViewport(), render, groupId, d[0], d[1], d[2], d[3], ligFlags, new float[]{rotate});
								eff.arg_ = obj.objects_[1];
								// The created effect is kept in objects_[0] so later frames can
								// watch whether it is still alive and whether it has raised
								// events.
								obj.objects_[0] = eff;
							}
						}
						// values_[5] is a countdown that starts once values_[6] is set, which
						// happens when the effect dies or raises a type 1 event. With values_[5] 0
						// the object ends on the frame the trigger is seen, and a negative
						// values_[5] ends it right after the effect is created.
						if (done == false && obj.values_[5] >= 0 && obj.values_[6] == 0) {
							Effect eff = (Effect)obj.objects_[0];
							if (eff.alive_ == false) {
								obj.values_[6] = 1;
							}
							Fighter render = GetRenderFighter(obj.unit_);
							Effect.Event effectEvent = apdat_.SearchEffectEvents(eff, 1);
							if (effectEvent != null) {
								obj.values_[6] = 1;
								apdat_.RemoveEffectEvents(effectEvent);
							}
						}
						if (obj.values_[6] == 1) {
							obj.values_[5]--;
						}
						if (obj.values_[5] < 0) {
							done = true;
						}

					}else if (obj.id_ == ScriptObject.ID_ACTION_INFO) {
						// A null values_ selects the parameterless SetActionInfo overload.
						if (obj.values_ != null) {
							obj.unit_.fighter_.SetActionInfo((Parts)obj.objects_[2], obj.values_[0], (int[])obj.objects_[3], (SkillData)obj.objects_[0], obj.values_[3], (Fighter)obj.objects_[1], obj.values_[1], obj.values_[2]);
						}else {
							obj.unit_.fighter_.SetActionInfo();
						}
						done = true;

					}else if (obj.id_ == ScriptObject.ID_AFTER_ENCHANT) {
						int partsCount = 0;
						for (int k = 0; k < actTarget_.Length; k++) {
							if (actTarget_[k].IsExistFront() == false) {
								continue;
							}
							Fighter fighter = actTarget_[k].fighter_;
							if (fighter.badEnchantRatioNum_ == 0) continue;
							for (int j = 0; j < fighter.badEnchantRatio_.Length; j++) {
								// Each accumulated ratio is averaged by dividing it by
								// badEnchantRatioNum_, and it is zeroed when the skill entry is
								// missing or the enchant cannot apply; a sum of 120 over 2 hits
								// gives 60 percent.
								fighter.badEnchantRatio_[j] /= fighter.badEnchantRatioNum_;
								SkillData skill = apdat_.skillData_[j];
								if (skill == null) {
									fighter.badEnchantRatio_[j] = 0;
								}else {
									if (fighter.badEnchantRatio_[j] <= 0) {
										continue;
									}else {
										if (fighter.CheckEnchantPossible(skill.id_, null) == false) {
											fighter.badEnchantRatio_[j] = 0;
										}
									}
								}
							}
							int addId = -1;
							Vector idList = new Vector();
							for (int j = 0; j < fighter.badEnchantRatio_.Length; j++) {
								idList.AddElement(new JInteger(j));
							}
							// Ids are tried in random order and each is rolled against its own
							// ratio; the first success is the single enchant given to this target.
							while (idList.Size() > 0) {
								int index = Util.Random(idList.Size());
								int id = ((JInteger)idList.ElementAt(index)).IntValue();
								idList.RemoveElementAt(index);
								int ratio = fighter.badEnchantRatio_[id];
								if (ratio <= 0) continue;
								if (Util.Random(100) < ratio) {
									addId = id;
									break;
								}
							}
							if (addId == -1) continue;
							// A 10-frame message wait separates the messages of consecutive
							// targets, and one 40-frame wait follows the last.
							if (partsCount > 0) {
								script.AddElement(ScriptObject.MessageWait(10));
							}
							SkillData enc = apdat_.skillData_[addId];
							Fighter.Enchant added = fighter.AddEnchant(fighter, addId, 1, -1, null);
							if (added != null) {
								FieldUnit target = fighter.unit_;
								for (int j = 0; j < enc.textEnchant_.Length; j++) {
									script.AddElement(ScriptObject.Message(LT(enc.textEnchant_[j], fighter.GetNameP() + "\t" + enc.name_)));
								}
								if (enc.enchantSeGive_ != -1) {
									script.AddElement(ScriptObject.Se(target, enc.enchantSeGive_));
								}
								if (enc.enchantStatusBoxGive_ != -1) {
									script.AddElement(ScriptObject.StatusBox(target, enc.enchantStatusBoxGive_));
								}
								if (enc.enchantEffectGive_ != -1) {
									script.AddElement(ScriptObject.Effect(target, 0, 0, 0, enc.enchantEffectGive_, 34, -1, 0, enc));
								}
								partsCount++;
							}
						}
						if (partsCount > 0) {
							script.AddElement(ScriptObject.MessageWait(40));
						}
						done = true;

					}else if (obj.id_ == ScriptObject.ID_SET_DIRECTION) {
						Fighter f = (Fighter)obj.objects_[0];
						f.SetDirection(obj.values_[0], true);
						done = true;

					}else if (obj.id_ == ScriptObject.ID_USE_AURA) {
						obj.unit_.fighter_.pilot_.UseAura(2);
						done = true;

					}else if (obj.id_ == ScriptObject.ID_FUKIDASHI) {
						if (obj.values_[1] == -1) {
							obj.unit_.SetFukidashi(obj.values_[0]);
						}else {
							obj.unit_.SetFukidashi(obj.values_[0], obj.values_[1]);
						}
						done = true;

					}else if (obj.id_ == ScriptObject.ID_SE) {
						apdat_.PlaySe(obj.values_[0]);
						done = true;

					}else if (obj.id_ == ScriptObject.ID_STATUS_BOX) {
						StatusBox box = obj.unit_.GetStatusBox();
						if (box != null) {
							box.Effect(obj.values_[0], null);
						}
						done = true;

					}else if (obj.id_ == ScriptObject.ID_CASKET_WAIT) {
						done = true;
						for (int k = 0; k < apdat_.objects_.Size(); k++) {	//吹き出しを優先させる。
							int[] d = (int[])apdat_.objects_.ElementAt(k);
							// Entries of type 10 whose field 12 is still below 40 hold this object
							// back.
							if (d[0] == 10 && d[12] < 40) done = false;
						}
					}

					// A finished object is removed and the inner loop runs the next one at once;
					// an unfinished one keeps its place, advances one frame and ends this script's
					// turn.
					if (done) {
						script.RemoveElementAt(0);
					}else {
						obj.frame_++;
						break;
					}
				}
				if (script.Size() == 0) {
					group.scripts_.RemoveElementAt(i);
				}
			}
			// Only an empty group is removed; otherwise the break keeps later groups waiting until
			// every script in this one is done.
			if (group.scripts_.Size() == 0) {
				scriptGroups_.RemoveElementAt(0);
			}else {
				break;
			}
		}
	}

}




}
