/*
 * Sets up the scene for the units hit by the acting unit's bullets. It snapshots the target units
 * and may split each bullet into child bullets. It then picks a defense mode for each target and
 * groups targets and bullets by area 0 to 2 into PassiveActionGroup entries, with one
 * PassiveAction per unit. For each unit it rolls hits and criticals, schedules shot and hit
 * frames, and steps a separate Fighter frame by frame to record a knock-back track, which goes to
 * FollowBullet. The flags and action info set at the start are restored in the finally block,
 * whether the method returns true, returns false or throws.
 */
using System;

namespace form
{
	public partial class BattleForm : MyFormBase
	{
		/// <summary>
		/// Returns false as soon as FollowBullet fails for any bullet, and true once every area has
		/// been processed. When skip is true, FollowBullet is never called, but groups, timings and
		/// simulated tracks are still built.
		/// </summary>
		private bool _initPassiveScene(bool skip)
		{
			// Fresh containers on each call: passiveUnit_ holds the battle target's units in their
			// stored order, and passiveUnitLog_ gives each of them its own empty log vector at the
			// same index.
			passiveActionGroups_ = new java.util.Vector();
			passiveUnit_ = new game.field.FieldUnit[battleTarget_.units_.Size()];
			passiveUnitLog_ = new java.util.Vector[battleTarget_.units_.Size()];
			for (int index = 0; index < battleTarget_.units_.Size(); index++)
			{
				passiveUnit_[index] = (game.field.FieldUnit)battleTarget_.units_.ElementAt(index);
				passiveUnitLog_[index] = new java.util.Vector();
			}
			// Clears any script left on the bullets before their timing and trajectory fields are
			// rewritten below.
			for (int index = 0; index < apdat_.bullets_.Size(); index++)
			{
				game.field.Bullet bullet = (game.field.Bullet)apdat_.bullets_.ElementAt(index);
				bullet.ClearScript();
			}
			// Pauses potency counting on the actor and on every target while the scene is built.
			// The finally block at the end clears these flags again, including on the early return
			// false.
			stopOnPutPotence_ = true;
			actUnit_.fighter_.stopEnchantPotentCountUp_ = true;
			for (int index = 0; index < actTarget_.Length; index++)
			{
				game.field.FieldUnit target = actTarget_[index];
				target.fighter_.stopEnchantPotentCountUp_ = true;
				target.fighter_.SetActionInfo((game.Parts)null, -1, (int[])null, (data.SkillData)null, -1, actUnit_.fighter_, battleTarget_.GetArmsCategory(), 2);
			}
			bool split = false;
			// Splitting is decided from the first bullet's data only, and every bullet is then
			// split. It walks backwards so that RemoveElementAt only shifts slots already visited.
			// Children are appended past the current index, so the downward loop never revisits
			// them.
			if (apdat_.bullets_.Size() > 0 && ((game.field.Bullet)apdat_.bullets_.FirstElement()).data_.Check(2))
			{
				split = true;
				for (int index = apdat_.bullets_.Size() - 1; index >= 0; index--)
				{
					game.field.Bullet source = (game.field.Bullet)apdat_.bullets_.ElementAt(index);
					apdat_.bullets_.RemoveElementAt(index);
					// data_[0][0] selects the child bullet data and data_[0][1] the number of
					// copies. For example, 3 source bullets with a count of 4 become 12 children,
					// each aimed at a randomly chosen target.
					data.BulletData childData = apdat_.bulletData_[source.data_.data_[0][0]];
					int childCount = source.data_.data_[0][1];
					for (int child = 0; child < childCount; child++)
					{
						game.field.Bullet bullet = new game.field.Bullet(source);
						bullet.data_ = childData;
						bullet.target_ = actTarget_[main.Util.Random(actTarget_.Length)].fighter_;
						bullet.targets_[0] = bullet.target_;
						// Each child gets action info and attack info built from its own target.
						// This leaves the source bullet's targeting behind.
						bullet.from_.SetActionInfo(bullet.parts_, bullet.parts_.GetCategoryId(), bullet.cact_, bullet.skill_, bullet.from_.GetUseAuraLevel(2), bullet.targets_[0], -1, 1);
						bullet.from_.SetBulletAttackInfo(0, bullet, bullet.parts_, bullet.cact_);
						apdat_.bullets_.Add(bullet);
					}
				}
			}
			try
			{
				// allGuard stays true only if every non-null target ends in defense mode 2 and is
				// also the fighter that GetRenderFighter returns for its unit.
				bool allGuard = true;
				for (int index = 0; index < actTarget_.Length; index++)
				{
					if (actTarget_[index] == null)
					{
						continue;
					}
					game.Fighter fighter = actTarget_[index].fighter_;
					// Defense is reset before the roll, so a mode from an earlier action never
					// carries over.
					fighter.defenseMode_ = 0;
					fighter.defenseEffectFrame_ = -1;
					if (fighter.enchantPotence_[49].GetNumber() > 0)
					{
						fighter.defenseMode_ = 1;
					}
					else
					{
						// The guard chance grows with the actor's status 2 minus the target's, and
						// each threshold halves the excess above it. For example, a difference of
						// 25 gives 1 + 13 = 14, then 10 + 2 = 12%. A difference of 200 gives 101,
						// then 55, then 30 + 12 = 42%. A negative difference never reaches mode 2.
						int difference = actUnit_.fighter_.GetStatus(2) - fighter.GetStatus(2);
						if (difference >= 0)
						{
							int guardRate = 1 + (difference + 1) / 2;
							if (guardRate > 10)
							{
								guardRate = 10 + (guardRate - 10) / 2;
							}
							if (guardRate > 30)
							{
								guardRate = 30 + (guardRate - 30) / 2;
							}
							if (main.Util.Random(100) < guardRate)
							{
								fighter.defenseMode_ = 2;
							}
						}
					}
					if (fighter.defenseMode_ != 2 || (object)GetRenderFighter(fighter.unit_) != (object)fighter)
					{
						allGuard = false;
					}
				}
				// When every target guards, each one is turned according to its unit's group type:
				// type 0 gets direction 1 and type 1 gets direction 0.
				if (allGuard)
				{
					for (int index = 0; index < actTarget_.Length; index++)
					{
						if (actTarget_[index] == null)
						{
							continue;
						}
						game.Fighter fighter = actTarget_[index].fighter_;
						if (fighter.unit_.GetGroupType() == 0)
						{
							fighter.SetDirection(1);
						}
						else if (fighter.unit_.GetGroupType() == 1)
						{
							fighter.SetDirection(0);
						}
					}
				}
				// A group is created for an area only when that area has at least one target unit
				// and at least one bullet aimed at a fighter in it. Otherwise the area is skipped.
				for (int area = 0; area < 3; area++)
				{
					java.util.Vector areaUnits = new java.util.Vector();
					bool areaAllGuard = true;
					for (int index = 0; index < actTarget_.Length; index++)
					{
						game.field.FieldUnit unit = actTarget_[index];
						if (unit.fighter_ != null && unit.fighter_.GetArea() == area)
						{
							areaUnits.AddElement(unit);
							if (unit.fighter_.defenseMode_ != 2)
							{
								areaAllGuard = false;
							}
						}
					}
					if (areaUnits.Size() == 0)
					{
						continue;
					}
					java.util.Vector areaBullets = new java.util.Vector();
					for (int index = 0; index < apdat_.bullets_.Size(); index++)
					{
						game.field.Bullet bullet = (game.field.Bullet)apdat_.bullets_.ElementAt(index);
						if (bullet.target_.GetArea() == area)
						{
							areaBullets.AddElement(bullet);
						}
					}
					if (areaBullets.Size() == 0)
					{
						continue;
					}
					PassiveActionGroup group = new PassiveActionGroup();
					passiveActionGroups_.AddElement(group);
					group.area_ = area;
					// With several units sharing an area, every shot frame is doubled. For
					// example, 7 becomes 14, which spreads the fire out in time.
					if (areaUnits.Size() > 1)
					{
						for (int index = 0; index < areaBullets.Size(); index++)
						{
							game.field.Bullet bullet = (game.field.Bullet)areaBullets.ElementAt(index);
							bullet.shotFrame_ = bullet.shotFrame_ * 200 / 100;
						}
					}
					group.units_ = new game.field.FieldUnit[areaUnits.Size()];
					for (int index = 0; index < areaUnits.Size(); index++)
					{
						group.units_[index] = (game.field.FieldUnit)areaUnits.ElementAt(index);
					}
					group.bullets_ = areaBullets;
					// ResetActionSceneUnit is called before the PassiveActions are created. A zero
					// result puts the group in action 5; otherwise the action defaults to 3 and is
					// refined below.
					int resetCount = ResetActionSceneUnit(areaUnits, false);
					for (int index = 0; index < areaUnits.Size(); index++)
					{
						game.field.FieldUnit unit = (game.field.FieldUnit)areaUnits.ElementAt(index);
						group.actions_.AddElement(new PassiveAction(group, unit));
					}
					if (resetCount == 0)
					{
						group.action_ = 5;
					}
					else
					{
						group.action_ = 3;
						game.field.Bullet firstBullet = null;
						if (group.bullets_.Size() > 0)
						{
							firstBullet = (game.field.Bullet)group.bullets_.FirstElement();
						}
						if (!areaAllGuard)
						{
							// Areas 0 and 1 switch to action 1, or to 2 with three or more units,
							// only when not everyone guards and the first bullet's followTraject_
							// is not 2.
							if (area == 0 || area == 1)
							{
								if (firstBullet != null && firstBullet.followTraject_ != 2)
								{
									group.action_ = 1;
									if (areaUnits.Size() >= 3)
									{
										group.action_ = 2;
									}
								}
							}
						}
						// Area 2 picks the highest-priority action among its units. A unit that is
						// all-guarding and not disabled leaves -1, which is skipped so it never
						// indexes ACTIONPRIORITY.
						if (area == 2)
						{
							group.action_ = -1;
							for (int index = 0; index < areaUnits.Size(); index++)
							{
								game.Fighter fighter = ((game.field.FieldUnit)areaUnits.ElementAt(index)).fighter_;
								int badEnchant = fighter.GetBadEnchant();
								int unitAction = -1;
								if (badEnchant == 1 || badEnchant == 3 || badEnchant == 8 || fighter.airplane_ != null && fighter.GetStatus(1) <= 0)
								{
									unitAction = 4;
								}
								else if (!areaAllGuard)
								{
									if (firstBullet == null || firstBullet.followTraject_ != 3)
									{
										unitAction = 0;
									}
									else
									{
										unitAction = 4;
									}
								}
								if (unitAction != -1 && (group.action_ == -1 || PassiveActionGroup.ACTIONPRIORITY[group.action_] < PassiveActionGroup.ACTIONPRIORITY[unitAction]))
								{
									group.action_ = unitAction;
								}
							}
						}
					}
					// First pass over each unit: it decides which of the unit's bullets hit each
					// target, sets trajectory and speed, and sets the action's begin wait.
					for (int actionIndex = 0; actionIndex < group.actions_.Size(); actionIndex++)
					{
						PassiveAction action = (PassiveAction)group.actions_.ElementAt(actionIndex);
						game.Fighter fighter = action.unit_.fighter_;
						java.util.Vector unitBullets = new java.util.Vector();
						for (int index = 0; index < group.bullets_.Size(); index++)
						{
							game.field.Bullet bullet = (game.field.Bullet)group.bullets_.ElementAt(index);
							if ((object)bullet.target_ == (object)fighter)
							{
								unitBullets.AddElement(bullet);
							}
						}
						game.field.Bullet first = unitBullets.Size() == 0 ? null : (game.field.Bullet)unitBullets.FirstElement();
						// The number of targets is read from the unit's first bullet. A unit with
						// no bullets gets a 0 by 0 hit table, and the target loop does nothing.
						int targetCount = first == null ? 0 : first.targets_.Length;
						bool[][] hits = java.util.JTool.MakeArray<bool[][]>(new int[] { unitBullets.Size(), targetCount });
						for (int targetIndex = 0; targetIndex < targetCount; targetIndex++)
						{
							game.Fighter target = first.targets_[targetIndex];
							int hitRatio = target.GetHitRatio(first.from_, first.hitPower_[targetIndex], first.homingPower_, first.attribute_, battleTarget_);
							// The expected hits are split into a whole part plus a random chance
							// for one more. For example, 3 bullets at 70% give 2 sure hits and a
							// 10% chance of a third. A target in defense mode 2 has every bullet
							// marked as a hit.
							int hitCount = unitBullets.Size() * hitRatio / 100;
							int remainder = unitBullets.Size() * hitRatio % 100;
							if (main.Util.Random(100) < remainder)
							{
								hitCount++;
							}
							if (target.defenseMode_ == 2)
							{
								hitCount = unitBullets.Size();
							}
							java.util.Vector candidates = new java.util.Vector();
							for (int candidate = 0; candidate < unitBullets.Size(); candidate++)
							{
								candidates.AddElement(new java.lang.JInteger(candidate));
							}
							// Bullets are drawn without replacement, so no bullet is marked twice
							// for the same target, and hitCount can never exceed the bullet count.
							for (; hitCount > 0 && candidates.Size() > 0; hitCount--)
							{
								int pick = main.Util.Random(candidates.Size());
								int bulletIndex = ((java.lang.JInteger)candidates.ElementAt(pick)).IntValue();
								candidates.RemoveElementAt(pick);
								hits[bulletIndex][targetIndex] = true;
							}
						}
						for (int bulletIndex = 0; bulletIndex < unitBullets.Size(); bulletIndex++)
						{
							game.field.Bullet bullet = (game.field.Bullet)unitBullets.ElementAt(bulletIndex);
							// In areas 0 and 1 with three or more units, followTraject_ 2 is
							// changed to 4 with rotation and height zeroed. Later checks on
							// followTraject_ 2 therefore no longer see these bullets.
							if (bullet.followTraject_ == 2 && area != 2 && areaUnits.Size() >= 3)
							{
								bullet.followTraject_ = 4;
								bullet.rotateZ_ = 0f;
								bullet.y_ = 0f;
							}
							for (int targetIndex = 0; targetIndex < bullet.targets_.Length; targetIndex++)
							{
								game.Fighter target = bullet.targets_[targetIndex];
								bullet.hit_[targetIndex] = hits[bulletIndex][targetIndex];
								if (bullet.hit_[targetIndex])
								{
									// A critical is rolled only for a hit. A missed target instead
									// gets a log entry through AddPassiveUnitLog.
									int criticalRatio = target.GetCriticalRatio(bullet.from_, bullet.criticalPower_[targetIndex]);
									bullet.critical_[targetIndex] = main.Util.Random(100) < criticalRatio;
								}
								if (!bullet.hit_[targetIndex])
								{
									AddPassiveUnitLog(bullet.targets_[targetIndex].unit_, 1, 0);
								}
							}
							// Trajectories 1, 6 and 3 get a fixed speed of 40 and a fixed angle; 1
							// and 6 use 135 or 225 depending on shotDirection_. Trajectory 4
							// swings around rotateFirst_ by the sine of the homing angle. All
							// others restore the speed kept in speesMaxOrg_.
							int traject = bullet.GetTraject();
							if (traject == 1 || traject == 6)
							{
								bullet.speedMax_ = 40f;
								if (bullet.shotDirection_ == 0)
								{
									bullet.rotate_ = 135f;
								}
								else
								{
									bullet.rotate_ = 225f;
								}
							}
							else if (traject == 3)
							{
								bullet.speedMax_ = 40f;
								bullet.rotate_ = 180f;
							}
							else if (traject == 4)
							{
								bullet.rotate_ = bullet.rotateFirst_ + kairo.unity.m3d4.util3d.FastMath.Sin(bullet.homingAngle_) * bullet.homingScale_;
							}
							if (traject != 1 && traject != 6 && traject != 3)
							{
								bullet.speedMax_ = bullet.speesMaxOrg_;
							}
							// Except for followTraject_ 2, the target's own speed is taken off the
							// bullet speed, with a floor of 0. For example, 40 against a target
							// moving at 50 gives 0.
							if (bullet.followTraject_ != 2)
							{
								bullet.speedMax_ = main.AppData.ClampMin(bullet.speedMax_ - bullet.target_.speed_, 0f);
								bullet.speed_ = bullet.speedMax_;
							}
							bullet.speed_ = bullet.speedMax_;
							if (bullet.followTraject_ == 2)
							{
								bullet.y_ = -600f;
							}
						}
						// The begin wait depends on the first bullet. For followTraject_ 2 it is
						// 25 + 5, or 25 + 20 when the whole area 2 guards. Otherwise it is 10.
						// Each later action in the group waits 2 more frames, so the third unit
						// (index 2) gets 4 extra frames.
						if (unitBullets.Size() > 0 && ((game.field.Bullet)unitBullets.FirstElement()).followTraject_ == 2)
						{
							action.beginWait_ = 25;
							action.endWait_ = 0;
							if (areaAllGuard && action.group_.area_ == 2)
							{
								action.beginWait_ += 20;
							}
							else
							{
								action.beginWait_ += 5;
							}
						}
						else
						{
							action.beginWait_ = 10;
							action.endWait_ = 0;
						}
						action.beginWait_ += actionIndex * 2;
						action.cycleLength_ = 20;
					}
					// When the first bullet's data passes Check(1), every bullet is laid out as
					// one full-auto row at interval 2. shotCount_ is the bullet's position in the
					// area list.
					if (((game.field.Bullet)areaBullets.FirstElement()).data_.Check(1))
					{
						for (int index = 0; index < areaBullets.Size(); index++)
						{
							game.field.Bullet bullet = (game.field.Bullet)areaBullets.ElementAt(index);
							bullet.shotSet_ = 0;
							bullet.shotShapePoint_ = 0;
							bullet.shotCount_ = index;
							bullet.shotBullet_ = 0;
							bullet.fullautoInterval_ = 2;
						}
					}
					// Split bullets get a random delay, are sorted by shot frame with a stable
					// bubble sort, and are then renumbered. This way shotBullet_ follows firing
					// order.
					if (split)
					{
						for (int index = 0; index < areaBullets.Size(); index++)
						{
							game.field.Bullet bullet = (game.field.Bullet)areaBullets.ElementAt(index);
							bullet.shotSet_ = 0;
							bullet.shotShapePoint_ = 0;
							bullet.shotCount_ = 0;
							bullet.shotFrame_ += index + main.Util.Random(20);
							bullet.shotBullet_ = index;
						}
						for (int outer = 0; outer < areaBullets.Size() - 1; outer++)
						{
							for (int inner = areaBullets.Size() - 1; inner > outer; inner--)
							{
								if (((game.field.Bullet)areaBullets.ElementAt(inner - 1)).shotFrame_ > ((game.field.Bullet)areaBullets.ElementAt(inner)).shotFrame_)
								{
									main.Util.ArrayChange(areaBullets, inner - 1, inner);
								}
							}
						}
						for (int index = 0; index < areaBullets.Size(); index++)
						{
							game.field.Bullet bullet = (game.field.Bullet)areaBullets.ElementAt(index);
							bullet.shotBullet_ = index;
						}
					}
					// Each grid dimension is one more than the largest index seen, so every bullet
					// fits. fullautoInterval is taken from the last bullet in the list.
					int setCount = 0;
					int shapePointCount = 0;
					int shotCount = 0;
					int bulletCount = 0;
					int fullautoInterval = -1;
					for (int index = 0; index < areaBullets.Size(); index++)
					{
						game.field.Bullet bullet = (game.field.Bullet)areaBullets.ElementAt(index);
						if (bullet.shotSet_ >= setCount)
						{
							setCount = bullet.shotSet_ + 1;
						}
						if (bullet.shotShapePoint_ >= shapePointCount)
						{
							shapePointCount = bullet.shotShapePoint_ + 1;
						}
						if (bullet.shotCount_ >= shotCount)
						{
							shotCount = bullet.shotCount_ + 1;
						}
						if (bullet.shotBullet_ >= bulletCount)
						{
							bulletCount = bullet.shotBullet_ + 1;
						}
						fullautoInterval = bullet.fullautoInterval_;
					}
					game.field.Bullet[][][][] grid = java.util.JTool.MakeArray<game.field.Bullet[][][][]>(new int[] { setCount, shapePointCount, shotCount, bulletCount });
					for (int index = 0; index < areaBullets.Size(); index++)
					{
						game.field.Bullet bullet = (game.field.Bullet)areaBullets.ElementAt(index);
						grid[bullet.shotSet_][bullet.shotShapePoint_][bullet.shotCount_][bullet.shotBullet_] = bullet;
					}
					int[] shotFrames = null;
					java.util.Vector sequences = new java.util.Vector();
					// In full-auto mode there is a single sequence, and only set 0 of the grid is
					// walked. When one unit is alone in its area, its frames are reassigned as
					// position times interval. For example, interval 2 gives 0, 2, 4.
					if (fullautoInterval >= 0)
					{
						java.util.Vector sequence = new java.util.Vector();
						for (int shapePoint = 0; shapePoint < shapePointCount; shapePoint++)
						{
							for (int count = 0; count < shotCount; count++)
							{
								for (int slot = 0; slot < bulletCount; slot++)
								{
									game.field.Bullet cell = grid[0][shapePoint][count][slot];
									if (cell == null)
									{
										continue;
									}
									if (areaUnits.Size() <= 1)
									{
										cell.shotFrame_ = sequence.Size() * fullautoInterval;
									}
									sequence.AddElement(cell);
								}
							}
						}
						sequences.AddElement(sequence);
					}
					else
					{
						// Otherwise each set, shape point and count forms its own sequence, even
						// an empty one. Frames are shifted so the first bullet present fires at 0.
						// For example, 12, 15, 19 become 0, 3, 7.
						for (int set = 0; set < setCount; set++)
						{
							for (int shapePoint = 0; shapePoint < shapePointCount; shapePoint++)
							{
								for (int count = 0; count < shotCount; count++)
								{
									java.util.Vector sequence = new java.util.Vector();
									int baseFrame = int.MaxValue;
									for (int slot = 0; slot < bulletCount; slot++)
									{
										game.field.Bullet cell = grid[set][shapePoint][count][slot];
										if (cell == null)
										{
											continue;
										}
										if (baseFrame == int.MaxValue)
										{
											baseFrame = cell.shotFrame_;
										}
										cell.shotFrame_ -= baseFrame;
										sequence.AddElement(cell);
									}
									sequences.AddElement(sequence);
								}
							}
						}
						// shotFrames holds every sequence frame in ascending order. It is used
						// below to give units in a shared area a common timeline.
						java.util.Vector frames = new java.util.Vector();
						for (int sequenceIndex = 0; sequenceIndex < sequences.Size(); sequenceIndex++)
						{
							java.util.Vector sequence = (java.util.Vector)sequences.ElementAt(sequenceIndex);
							for (int index = 0; index < sequence.Size(); index++)
							{
								game.field.Bullet bullet = (game.field.Bullet)sequence.ElementAt(index);
								frames.AddElement(new java.lang.JInteger(bullet.shotFrame_));
							}
						}
						shotFrames = main.Util.IntegerVectorToIntAry(frames);
						for (int outer = 0; outer < shotFrames.Length - 1; outer++)
						{
							for (int inner = shotFrames.Length - 1; inner > outer; inner--)
							{
								if (shotFrames[inner - 1] > shotFrames[inner])
								{
									main.Util.ArrayChange(shotFrames, inner - 1, inner);
								}
							}
						}
					}
					// Second pass over each unit: it gathers the unit's bullets per sequence,
					// assigns shot and hit frames, fixes the action's length and wait, and
					// simulates the knock-back.
					for (int actionIndex = 0; actionIndex < group.actions_.Size(); actionIndex++)
					{
						PassiveAction action = (PassiveAction)group.actions_.ElementAt(actionIndex);
						game.Fighter fighter = action.unit_.fighter_;
						java.util.Vector unitBullets = new java.util.Vector();
						java.util.Vector unitSequences = new java.util.Vector();
						for (int sequenceIndex = 0; sequenceIndex < sequences.Size(); sequenceIndex++)
						{
							java.util.Vector sequence = (java.util.Vector)sequences.ElementAt(sequenceIndex);
							java.util.Vector matched = new java.util.Vector();
							for (int index = 0; index < sequence.Size(); index++)
							{
								game.field.Bullet bullet = (game.field.Bullet)sequence.ElementAt(index);
								if ((object)bullet.target_ == (object)fighter)
								{
									matched.AddElement(bullet);
									unitBullets.AddElement(bullet);
								}
							}
							if (matched.Size() > 0)
							{
								unitSequences.AddElement(matched);
							}
						}
						// Each unit restarts at index 0 of the sorted shotFrames, so every unit
						// uses the earliest frames, shifted by its offset. For example, a cycle of
						// 20 with 3 units gives a step of 6, so unit 2 starts 12 frames later. A
						// split uses the action index instead.
						if (shotFrames != null && areaUnits.Size() > 1)
						{
							int frameIndex = 0;
							int offset = 0;
							if (shotFrames.Length >= 2)
							{
								int step = action.cycleLength_ / areaUnits.Size();
								offset = step * actionIndex;
							}
							if (split)
							{
								offset = actionIndex;
							}
							for (int sequenceIndex = 0; sequenceIndex < unitSequences.Size(); sequenceIndex++)
							{
								java.util.Vector sequence = (java.util.Vector)unitSequences.ElementAt(sequenceIndex);
								for (int index = 0; index < sequence.Size(); index++)
								{
									game.field.Bullet bullet = (game.field.Bullet)sequence.ElementAt(index);
									bullet.shotFrame_ = offset + shotFrames[frameIndex];
									frameIndex++;
								}
							}
						}
						game.Fighter simulated = new game.Fighter(fighter);
						java.util.Vector hitOrder = new java.util.Vector();
						int lastHitFrame = 0;
						// In full-auto mode each hit lands 5 frames after its shot. lastHitFrame
						// ends as the last bullet's hit frame in sequence order.
						if (fullautoInterval >= 0)
						{
							int hitDelay = 5;
							for (int sequenceIndex = 0; sequenceIndex < unitSequences.Size(); sequenceIndex++)
							{
								java.util.Vector sequence = (java.util.Vector)unitSequences.ElementAt(sequenceIndex);
								for (int index = 0; index < sequence.Size(); index++)
								{
									game.field.Bullet bullet = (game.field.Bullet)sequence.ElementAt(index);
									bullet.hitFrame_ = hitDelay + bullet.shotFrame_;
									lastHitFrame = bullet.hitFrame_;
									hitOrder.AddElement(bullet);
								}
							}
						}
						else
						{
							for (int sequenceIndex = 0; sequenceIndex < unitSequences.Size(); sequenceIndex++)
							{
								java.util.Vector sequence = (java.util.Vector)unitSequences.ElementAt(sequenceIndex);
								int frameSpan = 1;
								for (int index = 0; index < sequence.Size(); index++)
								{
									game.field.Bullet bullet = (game.field.Bullet)sequence.ElementAt(index);
									if (bullet.shotFrame_ >= frameSpan)
									{
										frameSpan = bullet.shotFrame_ + 1;
									}
								}
								// Sequences start half a cycle apart and are centred on a fifth of
								// the cycle. For example, with a cycle of 20, sequence 1 and a
								// span of 5, the start is 10 + 4 - 2 = 12, with a floor of 0.
								int startFrame = main.AppData.ClampMin(action.cycleLength_ / 2 * sequenceIndex + action.cycleLength_ / 5 - frameSpan / 2, 0);
								for (int index = 0; index < sequence.Size(); index++)
								{
									game.field.Bullet bullet = (game.field.Bullet)sequence.ElementAt(index);
									bullet.hitFrame_ = startFrame + bullet.shotFrame_;
									lastHitFrame = bullet.hitFrame_;
									hitOrder.AddElement(bullet);
								}
							}
						}
						// The action lasts 10 frames past the last hit. The hit list is then
						// stable-sorted by hitFrame_, because the frame loop below consumes it
						// from the front.
						action.length_ = lastHitFrame + 10;
						for (int outer = 0; outer < hitOrder.Size() - 1; outer++)
						{
							for (int inner = hitOrder.Size() - 1; inner > outer; inner--)
							{
								game.field.Bullet earlier = (game.field.Bullet)hitOrder.ElementAt(inner - 1);
								game.field.Bullet later = (game.field.Bullet)hitOrder.ElementAt(inner);
								if (earlier.hitFrame_ > later.hitFrame_)
								{
									main.Util.ArrayChange(hitOrder, inner - 1, inner);
								}
							}
						}
						// Every hit is shifted by the first action's begin wait. If this unit's
						// first hit then comes before its own begin wait, the wait is pulled back
						// and the length grows by the same amount.
						int firstWait = ((PassiveAction)group.actions_.FirstElement()).beginWait_;
						int lastWait = ((PassiveAction)group.actions_.LastElement()).beginWait_;
						for (int index = 0; index < hitOrder.Size(); index++)
						{
							game.field.Bullet bullet = (game.field.Bullet)hitOrder.ElementAt(index);
							bullet.hitFrame_ += firstWait;
						}
						if (hitOrder.Size() > 0)
						{
							game.field.Bullet firstHit = (game.field.Bullet)hitOrder.FirstElement();
							int lead = firstHit.hitFrame_ - action.beginWait_;
							if (lead < 0)
							{
								action.beginWait_ += lead;
								action.length_ -= lead;
							}
						}
						// The length is stretched so this action ends in line with the group's
						// last action.
						action.length_ += lastWait - action.beginWait_;
						java.util.Vector positions = new java.util.Vector();
						int frame = 0;
						// Steps the simulated fighter one frame at a time. The loop stops once the
						// frame reaches GetTotalLength, and it always records at least one frame.
						while (true)
						{
							simulated.vx_ = simulated.vy_ = simulated.vh_ = 0f;
							PassiveUpdate(simulated, action, frame);
							while (hitOrder.Size() > 0)
							{
								game.field.Bullet bullet = (game.field.Bullet)hitOrder.FirstElement();
								// A hit is applied on the frame equal to hitFrame_ plus the
								// bullet's hitStruckDelay_. Because hitOrder is sorted, the first
								// bullet that does not match ends the check for this frame.
								if (bullet.hitFrame_ + bullet.data_.hitStruckDelay_ != frame)
								{
									break;
								}
								hitOrder.RemoveElementAt(0);
								if (bullet.IsHit(simulated))
								{
									int shock = simulated.GetReviseShock(bullet.GetStruckShock(bullet.IsCriticalHit(simulated)));
									if (shock > 0)
									{
										float[] move = bullet.GetMoveVector();
										kairo.unity.m3d4.util3d.Vector3D direction = new kairo.unity.m3d4.util3d.Vector3D(move[0], move[1], move[2]);
										// For followTraject_ 2 the push comes from the fighter's
										// own facing instead of the bullet's movement. In both
										// cases the direction is normalised and scaled by the
										// revised shock.
										if (bullet.followTraject_ == 2)
										{
											direction.Set(-kairo.unity.m3d4.util3d.FastMath.Sin(simulated.rotate_), 0f, -kairo.unity.m3d4.util3d.FastMath.Cos(simulated.rotate_));
										}
										direction.Normalize();
										bullet.shockVector_ = new float[] { direction.GetX() * shock, direction.GetY() * shock, direction.GetZ() * shock };
										simulated.Shock(bullet.shockVector_[0], bullet.shockVector_[1], bullet.shockVector_[2]);
									}
								}
							}
							simulated.UpdateShock();
							float[] moveVector = simulated.GetMoveVector();
							simulated.vx_ += moveVector[0];
							simulated.vy_ += moveVector[1];
							simulated.vh_ += moveVector[2];
							// UpdateUpDown runs only when the gap between base rotation and
							// current rotation is a multiple of 180.
							if ((simulated.GetBaseRotate() - simulated.rotate_) % 180f == 0)
							{
								simulated.UpdateUpDown();
							}
							simulated.x_ += simulated.vx_;
							simulated.y_ += simulated.vy_;
							simulated.h_ += simulated.vh_;
							simulated.baseH_ += simulated.vh_;
							// Height is kept only in area 2. In the other areas h_ and baseH_ are
							// held at 0 every frame.
							if (simulated.GetArea() != 2)
							{
								simulated.h_ = simulated.baseH_ = 0f;
							}
							simulated.qvx_ = simulated.vx_;
							simulated.qvy_ = simulated.vy_;
							simulated.qvh_ = simulated.vh_;
							// Each track entry stores x, y, height and rotation in slots 0 to 3;
							// slot 4 is left at 0.
							float[] position = new float[5];
							position[0] = simulated.x_;
							position[1] = simulated.y_;
							position[2] = simulated.h_;
							position[3] = simulated.rotate_;
							positions.AddElement(position);
							frame++;
							if (action.GetTotalLength() <= frame)
							{
								break;
							}
						}
						float[][] track = new float[positions.Size()][];
						for (int index = 0; index < positions.Size(); index++)
						{
							track[index] = (float[])positions.ElementAt(index);
						}
						// Each bullet is given its index, the unit's bullet count, its final hit
						// frame and the recorded track. The first failure ends the whole method
						// with false, and the finally block still runs.
						if (!skip)
						{
							for (int bulletIndex = 0; bulletIndex < unitBullets.Size(); bulletIndex++)
							{
								game.field.Bullet bullet = (game.field.Bullet)unitBullets.ElementAt(bulletIndex);
								if (!FollowBullet(action, simulated, bullet, bulletIndex, unitBullets.Size(), bullet.hitFrame_, track))
								{
									return false;
								}
							}
						}
					}
				}
			}
			finally
			{
				// Runs on every exit. It puts back the actor's action info from the battle target,
				// clears the target fighters' action info, and resets all three pause flags set at
				// the start.
				actUnit_.fighter_.SetActionInfo(battleTarget_.parts_, battleTarget_.GetArmsCategory(), battleTarget_.GetCAction(), battleTarget_.skill_, actUnit_.fighter_.GetUseAuraLevel(2), (game.Fighter)null, -1, 1);
				actUnit_.fighter_.stopEnchantPotentCountUp_ = false;
				for (int index = 0; index < actTarget_.Length; index++)
				{
					game.field.FieldUnit target = actTarget_[index];
					target.fighter_.SetActionInfo();
					target.fighter_.stopEnchantPotentCountUp_ = false;
				}
				stopOnPutPotence_ = false;
			}
			return true;
		}
	}
}
