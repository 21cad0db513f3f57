/*
 * Runs the battle's state machine and builds the scripted scene for one unit's action. ChangeState
 * does the cleanup for the state being left and the state being entered, may settle results or
 * place reinforcements (and then switch the target state to 7), and only then stores the new state
 * and resets the frame counters. BattleMode records the acting unit and its targets, fills
 * scriptGroups_ with ordered script groups, then moves to state 6 when the scene is skipped or to
 * state 5 otherwise. StartBattleViewport and ResetActionSceneUnit set each visible viewport's
 * camera and give all its units one shared movement speed.
 */
using System;
using kairo.unity.util;
using field = game.field;

namespace form
{
	public partial class BattleForm : MyFormBase
	{
		/// <summary>
		/// state_ still holds the previous state until it is assigned near the end, so every test
		/// on state_ here compares against the state being left.
		/// </summary>
		public void ChangeState(int state)
		{
			// Status boxes are told to skip as soon as state 5 is left. This runs before their
			// positions are reset further down.
			if (state_ == 5 && state != 5)
			{
				for (int i = 0; i < apdat_.statusBox_.Length; i++)
				{
					apdat_.statusBox_[i].Skip();
				}
			}
			// Any transition into or out of state 5 or 6 readies every unit in every group.
			// Staying in the same state does not.
			if ((state == 5 && state_ != 5) || (state_ == 5 && state != 5) || (state == 6 && state_ != 6) || (state_ == 6 && state != 6))
			{
				for (int i = 0; i < groups_.Length; i++)
				{
					for (int j = 0; j < groups_[i].unitList_.Size(); j++)
					{
						field.FieldUnit fieldUnit = (field.FieldUnit)groups_[i].unitList_.ElementAt(j);
						fieldUnit.Ready();
					}
				}
			}
			if (state == 5)
			{
				surface.TouchEffectManager.GetInstance().RemoveSurface(view_);
			}
			// After states 4 to 7, each fighter's enchant frame is reset: 0 when it has no
			// enchants, 100 when it has any. Its slide frame always goes back to 0.
			if (state_ == 5 || state_ == 6 || state_ == 7 || state_ == 4)
			{
				for (int i = 0; i < groups_.Length; i++)
				{
					for (int j = 0; j < groups_[i].unitList_.Size(); j++)
					{
						field.FieldUnit fieldUnit = (field.FieldUnit)groups_[i].unitList_.ElementAt(j);
						if (fieldUnit.fighter_.enchants_.Size() == 0)
						{
							fieldUnit.fighter_.enchantFrame_ = 0;
						}
						else
						{
							fieldUnit.fighter_.enchantFrame_ = 100;
						}
						fieldUnit.fighter_.enchantSlideFrame_ = 0;
					}
				}
			}
			if (state_ == 5 && state != 5 || state_ == 6 && state != 6)
			{
				for (int i = 0; i < apdat_.statusBox_.Length; i++)
				{
					apdat_.statusBox_[i].ResetPosition();
				}
			}
			// On every transition, a pilot whose useAuraType_ is 2 has its aura type and level
			// cleared to -1.
			for (int i = 0; i < groups_.Length; i++)
			{
				for (int j = 0; j < groups_[i].unitList_.Size(); j++)
				{
					field.FieldUnit fieldUnit = (field.FieldUnit)groups_[i].unitList_.ElementAt(j);
					data.Character character = fieldUnit.fighter_.pilot_;
					if (character != null && character.useAuraType_ == 2)
					{
						character.useAuraType_ = -1;
						character.useAuraLevel_ = -1;
					}
				}
			}
			// If the result check reports the battle finished, the method returns before state_,
			// the frame counters or the soft labels are updated.
			if (state == 2)
			{
				bool finished = CheckAndExecuteResult();
				if (finished)
				{
					cmdBox_.ClearMessage();
					return;
				}
			}
			// Returning to state 2 from states 4, 5 or 6 clears the active unit.
			if (state_ == 5 || state_ == 6 || state_ == 4)
			{
				if (state == 2)
				{
					SetActiveUnit(null);
				}
			}
			// Reinforcements are handled only for groups_[1], and only when entering state 2.
			if (state == 2 && groups_[1].reinforce_.Size() > 0)
			{
				field.FieldGroup group = groups_[1];
				bool findImportant = false;
				for (int i = 0; i < group.reinforce_.Size(); i++)
				{
					field.FieldUnit reinforceUnit = (field.FieldUnit)group.reinforce_.ElementAt(i);
					if (reinforceUnit.importantReinforce_)
					{
						findImportant = true;
					}
				}
				// If none of the queued units is marked important, the whole queue is dropped and
				// nobody is placed.
				if (!findImportant)
				{
					group.reinforce_.RemoveAllElements();
				}
				else
				{
					// Each reinforceIndicies_ entry maps to a slot pos[0] * 2 + pos[1], so {1, 0}
					// gives slot 2. A slot is a candidate when it is empty or its unit is not on
					// the front.
					java.util.Vector candidate = new java.util.Vector();
					for (int i = 0; i < reinforceIndicies_.Size(); i++)
					{
						int[] pos = (int[])reinforceIndicies_.ElementAt(i);
						int index = pos[0] * 2 + pos[1];
						field.FieldUnit u = group.units_[index];
						if (u == null || !u.IsExistFront())
						{
							candidate.AddElement(new java.lang.JInteger(index));
						}
					}
					int reinforceCount = 0;
					// Units leave the queue in order and each takes a random free slot, until
					// either runs out. For example, 3 queued units and 2 slots place two units and
					// leave one queued.
					while (group.reinforce_.Size() > 0 && candidate.Size() > 0)
					{
						field.FieldUnit u = (field.FieldUnit)group.reinforce_.FirstElement();
						group.reinforce_.RemoveElementAt(0);
						int randomIndex = main.Util.Random(candidate.Size());
						int index = ((java.lang.JInteger)candidate.ElementAt(randomIndex)).IntValue();
						candidate.RemoveElementAt(randomIndex);
						group.SetFrontUnit(u, index);
						InitNewEnemyUnitToken(u);
						u.activeGauge_ = -10000;
						if (u != null && u.fighter_ != null && u.fighter_.creature_ != null)
						{
							u.fighter_.creature_.ChangeState(1);
						}
						// Placed units are split by GetBattleMoveSpeedRevise into a moving list
						// and a standing list. Each entry is {slot index, counter}.
						if (u.token_.GetBattleMoveSpeedRevise() > 0)
						{
							reinforseMoveUnits_.AddElement(new int[] { index, 0 });
						}
						else
						{
							reinforseStandUnits_.AddElement(new int[] { index, 0 });
						}
						reinforceCount++;
					}
					if (reinforceCount > 0)
					{
						// Each list, including any entries already in it, is bubble-sorted by slot
						// index through adjacent swaps. Counters are then staggered as -1, -4, -7
						// for positions 0, 1, 2.
						for (int shapeIndex = 0; shapeIndex < 2; shapeIndex++)
						{
							java.util.Vector dat = (shapeIndex == 0) ? reinforseMoveUnits_ : reinforseStandUnits_;
							for (int i = 0; i < dat.Size() - 1; i++)
							{
								for (int j = dat.Size() - 1; j > i; j--)
								{
									int[] pos0 = (int[])dat.ElementAt(j - 1);
									int[] pos1 = (int[])dat.ElementAt(j);
									if (pos0[0] > pos1[0])
									{
										main.Util.ArrayChange(dat, j - 1, j);
									}
								}
							}
							for (int i = 0; i < dat.Size(); i++)
							{
								int[] pos0 = (int[])dat.ElementAt(i);
								pos0[1] = -1 - i * 3;
							}
						}
						// When at least one unit was placed, the new state becomes 7 instead of 2,
						// and a message plus a wait are queued.
						state = 7;
						AddScriptMessage(LT("増援が現れた!!"), 32);
						AddScriptMessageWait();
					}
				}
			}
			// The labels follow the final state, which may have become 7 above. state_ is still
			// the old value while they are chosen.
			SetStateSoftLabel(state);
			frame_ = 0;
			battleFrame_ = 0;
			dialog_ = null;
			state_ = state;
		// This runs after state_ is stored. On entering state 2, every front unit in every group
		// refreshes its action info.
		if (state_ == 2)
		{
			for (int k = 0; k < groups_.Length; k++)
			{
				for (int i = 0; i < groups_[k].units_.Length; i++)
				{
					field.FieldUnit fu = groups_[k].units_[i];
					if (fu != null && fu.IsExistFront())
					{
						fu.fighter_.SetActionInfo();
					}
				}
			}
		}
		// State 9 hands control back to the game form.
		if (state_ == 9)
		{
			formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
		}
		}
		public void SetStateSoftLabel()
		{
			SetStateSoftLabel(state_);
		}
		
		/// <summary>
		/// Does nothing while a fade is active (fadeType_ not -1). A row of softLabels_ gives left
		/// and right labels, with center and extra defaulting to -1 when the row is short.
		/// </summary>
		public void SetStateSoftLabel(int state)
		{
			if (fadeType_ != -1)
			{
				return;
			}
			int[] softLabel = softLabels_[state];
			if (softLabel != null)
			{
				int left = softLabel[0];
				int right = softLabel[1];
				int center = (2 < softLabel.Length) ? softLabel[2] : -1;
				int extra = (3 < softLabel.Length) ? softLabel[3] : -1;
				// Overrides apply in order. A set battle result blanks every label. State 8 with a
				// photoMode_ other than 0 or 1 blanks the right label. A disabled command box
				// blanks everything. Otherwise state 3 lets the command box choose the left and
				// right labels.
				if (battleResult_ != -1)
				{
					left = (right = 0);
					center = (extra = -1);
				}
				// This checks the stored state_, not the parameter, so when called from
				// ChangeState it sees the state being left.
				if (state_ == 8 && photoMode_ != 0 && photoMode_ != 1)
				{
					right = 0;
				}
				if (!IsCmdBoxEnable())
				{
					left = 0;
					right = 0;
					center = (extra = -1);
				}
				else if (state == 3)
				{
					int[] actionCmdSoftLabel = cmdBox_.GetSoftLabel(left, right);
					left = actionCmdSoftLabel[0];
					right = actionCmdSoftLabel[1];
				}
				SetSoftLabel(left, right, center, extra);
			}
		}
		/// <summary>
		/// Setting fadeType_ to 1 makes SetStateSoftLabel a no-op until fadeType_ is -1 again. Both
		/// side labels take entry 0 of the app's label table.
		/// </summary>
		public void SetFade(int state)
		{
			fadeType_ = 1;
			fadeFrame_ = 0;
			fadeState_ = state;
			SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);
		}
		
		/// <summary>
		/// Returns one shared array as {x, y, width, height} and overwrites it on each call, so a
		/// caller that keeps it sees later values.
		/// </summary>
		public int[] GetViewScreen()
		{
			int[] ret = getViewScreen_result;
			// In state 5 the area starts at the top and leaves out CMDBOX_HEIGHT at the bottom.
			// Otherwise it starts at VIEW_Y and runs to the bottom.
			if (state_ == 5 )
			{
				ret[0] = 0;
				ret[1] = 0;
				ret[2] = view_.GetGameWidth();
				ret[3] = view_.GetGameHeight() - CMDBOX_HEIGHT;
			}
			else
			{
				ret[0] = 0;
				ret[1] = VIEW_Y;
				ret[2] = view_.GetGameWidth();
				ret[3] = view_.GetGameHeight() - ret[1];
			}
			return ret;
		}
		public override bool CheckMainWindow()
		{
			return true;
		}
		public void BattleMode(field.FieldUnit unit, field.BattleTarget target, game.Card card, bool skip)
		{
			BattleMode(unit, target, card, skip, false);
		}
		/// <summary>
		/// Sets the command box mode, gives the card to the acting fighter and records actUnit_,
		/// actTarget_ and battleTarget_ before building the script.
		/// </summary>
		public void BattleMode(field.FieldUnit unit, field.BattleTarget target, game.Card card, bool skip, bool error)
		{
			cmdBox_.SetMode(4);
			unit.fighter_.SetCard(card);
			actUnit_ = unit;
			// With no target, the acting unit is its own only target.
			if (target == null)
			{
				actTarget_ = new field.FieldUnit[]{ unit };
			}
			else
			{
				actTarget_ = new field.FieldUnit[target.units_.Size()];
				for (int i = 0; i < target.units_.Size(); i++)
				{
					actTarget_[i] = (field.FieldUnit)target.units_.ElementAt(i);
				}
			}
			// Each target's bad-enchant tallies and hit count are zeroed before the script runs.
			for (int i = 0; i < actTarget_.Length; i++)
			{
				game.Fighter fighter = actTarget_[i].fighter_;
				fighter.badEnchantRatioNum_ = 0;
				fighter.hitCount_ = 0;
				main.Util.ArrayInit(fighter.badEnchantRatio_, 0);
			}
			battleTarget_ = target;
			passiveLogMsg1_ = false;
			// Viewports and the camera are prepared only when the scene is played, not when it is
			// skipped.
			if (!skip)
			{
				ResetAllViewport();
				SetUnit(actUnit_, true);
				UpdateViewportPosition();
				StartBattleViewport();
			}
			game.Fighter actUnitFighter = null;
			if (actUnit_ != null)
			{
				actUnitFighter = actUnit_.fighter_;
			}
			// passive turns false only for a creature action whose actionData_ row holds -1 at
			// index 10. It decides whether the passive groups are added.
			bool passive = true;
			if (target.IsCAction() && actUnitFighter.creature_.actionData_[battleTarget_.cactNo_][10] == -1)
			{
				passive = false;
			}
			if (target.parts_ != null)
			{
				unit.fighter_.SetShapeParts(target.parts_);
			}
			scriptGroups_ = new java.util.Vector();
			field.ScriptGroup scriptGroup;
			java.util.Vector scriptList;
			int actUnitArea = actUnit_.area_;
			int tunit_areas = actTarget_[0].area_;
			// isDive needs parts flag 8 or skill flag 4096, the actor in area 2 and the first
			// target outside area 2. Only the played path uses it.
			bool isDive = false;
			if ((target.parts_ != null && target.parts_.Check(8)) || (target.skill_ != null && target.skill_.Check(4096)))
			{
				isDive = (actUnitArea == 2 && tunit_areas != 2);
			}
			// The skipped path builds intro, use, optional passive, message and end groups, then
			// enters state 6.
			if (skip)
			{
				field.BattleTarget actTarget = battleTarget_;
				field.FieldUnit actTargetUnit = null;
				if (actTarget.units_.Size() == 1)
				{
					actTargetUnit = (field.FieldUnit)actTarget.units_.FirstElement();
				}
				scriptGroups_.AddElement(scriptGroup = new field.ScriptGroup());
				scriptGroup.Add(scriptList = new java.util.Vector());
				// isRide comes from group type 1 or from an error. isSymbol marks a group type 0
				// unit that is not a companion.
				bool isRide = actUnit_.GetGroupType() == 1;
				if (error)
				{
					isRide = true;
				}
				bool isSymbol = false;
				if (actUnit_.GetGroupType() == 0 && !actUnit_.IsCompanion())
				{
					isSymbol = true;
				}
				bool isFlip = false;
				// The actor flips when strictly more than half the targets have their status box
				// centre to its right. With 3 targets, 3 / 2 = 1, so 2 are needed. Targets without
				// a status box count toward the total but never toward rightCount.
				if (actUnit_.GetGroupType() == 1)
				{
					int rightCount = 0;
					int[] originPoint = GetBattleMapUnitPosition(actUnit_);
					for (int i = 0; i < actTarget.units_.Size(); i++)
					{
						field.FieldUnit tunit = (field.FieldUnit)actTarget.units_.ElementAt(i);
						game.StatusBox statusBox = tunit.GetStatusBox();
						if (statusBox == null)
						{
							continue;
						}
						int rightX = statusBox.x_ + statusBox.GetWidth() / 2;
						if (originPoint[0] < rightX)
						{
							rightCount++;
						}
					}
					if (rightCount > actTarget.units_.Size() / 2)
					{
						isFlip = true;
					}
				}
				scriptList.AddElement(field.ScriptObject.ActionInfo(actUnit_, actTarget.parts_, actTarget.GetArmsCategory(), actTarget.GetCAction(), actTarget.skill_, actUnit_.fighter_.GetUseAuraLevel(2), actTargetUnit, -1, 1));
				if (!error && apdat_.save_.ints[60] > 0 && !isSymbol)
				{
					scriptList.AddElement(field.ScriptObject.Wait(10));
				}
				if (isFlip)
				{
					scriptList.AddElement(field.ScriptObject.SetDirection(actUnit_.token_, 0));
				}
				if (!error)
				{
					string text = null;
					if (battleTarget_.parts_ != null)
					{
						text = StringUtil.Replace(LT("<0>を発射"), battleTarget_.parts_.GetName());
					}
					else if (battleTarget_.IsCAction())
					{
						text = StringUtil.Replace(actUnitFighter.creature_.GetActionText(battleTarget_.cactNo_), actUnit_.GetNameP());
					}
					if (text != null)
					{
						scriptList.AddElement(field.ScriptObject.Message(text));
					}
				}
				if (!error)
				{
					if (actTarget.IsSkill() || actTarget.IsItem())
					{
						scriptList.AddElement(field.ScriptObject.Skill(actUnit_, actTarget.skill_, actTarget.parts_, null, actTarget, true, -1, actTarget.item_));
					}
					if ((actTarget.IsSkill() || actTarget.IsItem()) && actTarget.skill_.seUser_ != -1)
					{
						scriptList.AddElement(field.ScriptObject.Se(actUnit_, actTarget.skill_.seUser_));
					}
					// The default user effect is added when the action is neither a skill nor an
					// item, or the skill has no user effect. The effect id depends on isSymbol and
					// isRide.
					if ((!actTarget.IsSkill() && !actTarget.IsItem()) || actTarget.skill_.effectUser_ == -1)
					{
						if (isSymbol)
						{
							scriptList.AddElement(field.ScriptObject.Effect(actUnit_, 0, 0, 0, 379, 34, 0, 0, actTarget.skill_));
						}
						else
						{
							scriptList.AddElement(field.ScriptObject.Effect(actUnit_, 0, 0, 0, (!isRide) ? 308 : 376, 34, 0, 0, actTarget.skill_));
						}
					}
				}
				// The use step checks parts first, then skill, item and creature action, so only
				// one of them is added.
				scriptGroups_.AddElement(scriptGroup = new field.ScriptGroup());
				scriptGroup.Add(scriptList = new java.util.Vector());
				if (target.IsParts())
				{
					scriptList.AddElement(field.ScriptObject.UseParts(actUnit_, target.parts_, skip));
				}else if (target.IsSkill())
				{
					scriptList.AddElement(field.ScriptObject.UseSkill(actUnit_, target.skill_, target.parts_, target.cactNo_, skip, null));
				}else if (target.IsItem())
				{
					scriptList.AddElement(field.ScriptObject.UseSkill(actUnit_, target.skill_, target.parts_, target.cactNo_, skip, target.item_));
				}
				else if (target.IsCAction())
				{
					scriptList.AddElement(field.ScriptObject.UseCreatureAction(actUnit_, target.cactNo_, skip));
				}
				if (!error && battleTarget_.IsCAction() && actUnitFighter.creature_.GetActionTextAfter(battleTarget_.cactNo_) != null)
				{
					string text2 = StringUtil.Replace(actUnitFighter.creature_.GetActionTextAfter(battleTarget_.cactNo_), actUnit_.GetNameP());
					scriptList.AddElement(field.ScriptObject.Message(text2));
				}
				// Around PassiveFast the creature's state is set from cactData[0], then set back
				// to 0, but only when that value is not -1.
				if (passive)
				{
					scriptGroups_.AddElement(scriptGroup = new field.ScriptGroup());
					scriptGroup.Add(scriptList = new java.util.Vector());
					if (!isRide && !isSymbol)
					{
						scriptList.AddElement(field.ScriptObject.Wait(5));
					}
					if (target.IsCAction())
					{
						int[] cactData = actUnit_.fighter_.creature_.actionData_[target.cactNo_];
						if (cactData[0] != -1)
						{
							scriptList.AddElement(field.ScriptObject.ChangeState(GetRenderFighter(actUnit_), 1, cactData[0]));
						}
					}
					scriptList.AddElement(field.ScriptObject.PassiveFast());
					if (target.IsCAction())
					{
						int[] cactData = actUnit_.fighter_.creature_.actionData_[target.cactNo_];
						if (cactData[0] != -1)
						{
							scriptList.AddElement(field.ScriptObject.ChangeState(GetRenderFighter(actUnit_), 0));
						}
					}
					scriptGroups_.AddElement(scriptGroup = new field.ScriptGroup());
					scriptGroup.Add(scriptList = new java.util.Vector());
					scriptList.AddElement(field.ScriptObject.PassiveMessage());
					scriptList.AddElement(field.ScriptObject.CasketWait());
				}
				// The message wait is 10 when passive and the default otherwise. BattleEnd always
				// sits alone in the last group.
				scriptGroups_.AddElement(scriptGroup = new field.ScriptGroup());
				scriptGroup.Add(scriptList = new java.util.Vector());
				if (passive)
				{
					scriptList.AddElement(field.ScriptObject.MessageWait(10));
				}
				else
				{
					scriptList.AddElement(field.ScriptObject.MessageWait());
				}
				scriptList.AddElement(field.ScriptObject.AfterEnchant());
				scriptGroups_.AddElement(scriptGroup = new field.ScriptGroup());
				scriptGroup.Add(scriptList = new java.util.Vector());
				scriptList.AddElement(field.ScriptObject.BattleEnd());
				ChangeState(6);
			}else
			{
			// In the played path each group is filled first and appended to scriptGroups_
			// afterwards.
			scriptGroup = new field.ScriptGroup();
			scriptGroup.Add(scriptList = new java.util.Vector());
			field.BattleTarget actTarget2 = battleTarget_;
			field.FieldUnit actTargetUnit2 = null;
			if (actTarget2.units_.Size() == 1)
			{
				actTargetUnit2 = (field.FieldUnit)actTarget2.units_.FirstElement();
			}
			scriptList.AddElement(field.ScriptObject.ActionInfo(actUnit_, actTarget2.parts_, actTarget2.GetArmsCategory(), actTarget2.GetCAction(), actTarget2.skill_, actUnit_.fighter_.GetUseAuraLevel(2), actTargetUnit2, -1, 1));
			scriptList.AddElement(field.ScriptObject.MessageWait());
			if (actTarget2.IsSkill())
			{
				data.Character pilot = unit.fighter_.pilot_;
				// The aura lead-in runs only for a skill that uses aura and a pilot whose
				// auraLevel_ is not -1.
				if (pilot != null && pilot.auraLevel_ != -1 && actTarget2.skill_.IsUseAura())
				{
					scriptList.AddElement(field.ScriptObject.Wait(10));
					scriptList.AddElement(field.ScriptObject.Fukidashi(unit, main.AppData.FUKIDASHI_SB_AURA, 15));
					scriptList.AddElement(field.ScriptObject.UseAura(unit));
					scriptList.AddElement(field.ScriptObject.Wait(10));
				}
				scriptList.AddElement(field.ScriptObject.Skill(actUnit_, actTarget2.skill_, actTarget2.parts_, null, actTarget2, true, -1, null));
			}
			else
			{
				if (battleTarget_.parts_ != null)
				{
					string text3 = LT("<0>の攻撃", actUnit_.GetNameLong());
					scriptList.AddElement(field.ScriptObject.Message(text3));
				}
			}
			scriptGroups_.AddElement(scriptGroup);
			// A dive sits in its own group between the intro and the use step. The matching Surge
			// goes into the group after the use step.
			if (isDive)
			{
				scriptGroup = new field.ScriptGroup();
				scriptGroup.Add(scriptList = new java.util.Vector());
				scriptList.AddElement(field.ScriptObject.Wait(5));
				scriptList.AddElement(field.ScriptObject.Dive(actUnit_));
				scriptList.AddElement(field.ScriptObject.Wait(5));
				scriptGroups_.AddElement(scriptGroup);
			}
			scriptGroup = new field.ScriptGroup();
			scriptGroup.Add(scriptList = new java.util.Vector());
			string text4 = null;
			if (battleTarget_.parts_ != null)
			{
				text4 = StringUtil.Replace(LT("<0>を発射"), battleTarget_.parts_.GetName());
			}
			else if (battleTarget_.IsCAction())
			{
				text4 = StringUtil.Replace(actUnitFighter.creature_.GetActionText(battleTarget_.cactNo_), actUnit_.GetNameP());
			}
			if (text4 != null)
			{
				scriptList.AddElement(field.ScriptObject.Message(text4));
			}
			if (target.IsParts())
			{
				scriptList.AddElement(field.ScriptObject.UseParts(actUnit_, target.parts_, skip));
			}
			else if (target.IsSkill())
			{
				if (target.skill_.Check(128))
				{
					scriptList.AddElement(field.ScriptObject.Wait(5));
				}
				scriptList.AddElement(field.ScriptObject.UseSkill(actUnit_, target.skill_, target.parts_, target.cactNo_, skip, null));
			}
			else if (target.IsCAction())
			{
				scriptList.AddElement(field.ScriptObject.UseCreatureAction(actUnit_, target.cactNo_, skip));
			}
			scriptGroups_.AddElement(scriptGroup);
			scriptGroup = new field.ScriptGroup();
			scriptGroup.Add(scriptList = new java.util.Vector());
			scriptList.AddElement(field.ScriptObject.Wait(3));
			scriptList.AddElement(field.ScriptObject.ChangeState(actUnit_.fighter_, 0));
			if (isDive)
			{
				scriptList.AddElement(field.ScriptObject.Surge(actUnit_));
			}
			if (battleTarget_.IsCAction() && actUnitFighter.creature_.GetActionTextAfter(battleTarget_.cactNo_) != null)
			{
				string text5 = StringUtil.Replace(actUnitFighter.creature_.GetActionTextAfter(battleTarget_.cactNo_), actUnit_.GetNameP());
				scriptList.AddElement(field.ScriptObject.Message(text5));
			}
			if (passive)
			{
				// When the actor is not the only target, a second list in the same group follows
				// the bullet. ClearMessage then goes into that new list, because scriptList was
				// reassigned.
				if (actTarget_.Length > 1 || actUnit_ != actTarget_[0])
				{
					scriptGroup.Add(scriptList = new java.util.Vector());
					scriptList.AddElement(field.ScriptObject.CameraFollowBullet(actUnit_.view_));
				}
				scriptList.AddElement(field.ScriptObject.ClearMessage());
			}
			scriptGroups_.AddElement(scriptGroup);
			// Passive(-1) and PassiveMessage each get their own group, so the second follows the
			// first.
			if (passive)
			{
				scriptGroup = new field.ScriptGroup();
				scriptGroup.Add(scriptList = new java.util.Vector());
				scriptList.AddElement(field.ScriptObject.Passive(-1));
				scriptGroups_.AddElement(scriptGroup);
				scriptGroup = new field.ScriptGroup();
				scriptGroup.Add(scriptList = new java.util.Vector());
				scriptList.AddElement(field.ScriptObject.PassiveMessage());
				scriptGroups_.AddElement(scriptGroup);
			}
			scriptGroup = new field.ScriptGroup();
			scriptGroup.Add(scriptList = new java.util.Vector());
			scriptList.AddElement(field.ScriptObject.MessageWait());
			scriptList.AddElement(field.ScriptObject.AfterEnchant());
			scriptGroups_.AddElement(scriptGroup);
			scriptGroup = new field.ScriptGroup();
			scriptGroup.Add(scriptList = new java.util.Vector());
			scriptList.AddElement(field.ScriptObject.BattleEnd());
			scriptGroups_.AddElement(scriptGroup);
			ChangeState(5);
			}
		}
	    public void StartBattleViewport()
		{
			StartBattleViewport(null);
		}
	    /// <summary>
	    /// For each visible viewport: reset unit speeds and positions, rebuild vapour, then place
	    /// the camera relative to the first unit in the list. A null passive is treated as offense.
	    /// </summary>
	    public void StartBattleViewport(PassiveActionGroup passive)
		{
			for (int i = 0; i < viewportList_.Length; i++)
			{
				if (!viewportList_[i].visible_)
				{
					continue;
				}
				field.Viewport viewport = viewportList_[i];
				ResetActionSceneUnit(viewport.units_, passive == null);
				apdat_.ClearVapour(viewport);
				for (int j = 0; j < viewport.units_.Size(); j++)
				{
					field.FieldUnit unit = (field.FieldUnit)viewport.units_.ElementAt(j);
					if (unit.fighter_ != null)
					{
						unit.fighter_.MakeInitialVapour();
					}
				}
				field.FieldUnit firstUnit = (field.FieldUnit)viewport.units_.FirstElement();
				int area = firstUnit.area_;
				if (firstUnit.fighter_ != null)
				{
					game.Fighter fighter = firstUnit.fighter_;
					float x;
					float y = 0f;
					// Offense offsets the camera by a quarter of the view width, passive by a
					// twelfth. For example, width 480 gives 120 or 40, and passive actions 1 to 4
					// add ReviseMoveSpeed(52.5). The offset is then multiplied by the fighter's
					// rotate sign.
					if (passive == null)
					{
						x = viewport.GetViewRect()[2] / 4;
					}
					else
					{
						x = viewport.GetViewRect()[2] / 12;
						field.Bullet lastBullet = (field.Bullet)apdat_.bullets_.LastElement();
						if (passive.action_ == 3 || passive.action_ == 4 || passive.action_ == 1 || passive.action_ == 2)
						{
							x += fighter.ReviseMoveSpeed(52.5f);
						}
					}
					x *= fighter.GetRotateSign();
					// Offense subtracts the fighter's x and makes the camera follow the fighter.
					// Passive sets a fixed camera.
					if (passive == null)
					{
						x -= fighter.x_;
						viewport.SetCamera(fighter, x, 0f, y);
						viewport.SetCameraFollow(fighter, x, 0f, y, 2);
					}
					else
					{
						float targetX = x;
						float targetY = 0f;
						float targetAltitude = y;
						// In area 2 the camera rises 3000. With several units it then drops 80 on
						// landform 3, or adds the sky offset otherwise. On the ground, more than 2
						// units turn perspective off, raise the camera, and set the minimum
						// altitude offset to 40 below that offset.
						if (area == 2)
						{
							targetAltitude += 3000f;
							if (viewport.units_.Size() > 1)
							{
								if (field_.landform_ == 3)
								{
									targetAltitude -= 80f;
								}
								else
								{
									targetAltitude += (float)PLURALSKYCAMERA_ALTITUDE_OFFSET;
								}
							}
						}
						else if (viewport.units_.Size() > 2)
						{
							viewport.SetPerspective(false);
							targetAltitude += (float)PLURALGROUNDCAMERA_ALTITUDE_OFFSET;
							viewport.altitudeMinOffset_ = PLURALGROUNDCAMERA_ALTITUDE_OFFSET - 40;
						}
						viewport.SetCamera(targetX, targetY, targetAltitude);
					}
				}
			}
		}
		/// <summary>
		/// Gives all units one shared speed revise: the lowest among units that have a fighter. On
		/// offense a creature with flag 2 counts as 0. For example, revises 3, 1 and 5 give 1.
		/// </summary>
		public int ResetActionSceneUnit(java.util.Vector units, bool isOffense)
		{
			int baseMoveSpeed = int.MaxValue;
			for (int i = 0; i < units.Size(); i++)
			{
				field.FieldUnit unit = (field.FieldUnit)units.ElementAt(i);
				if (unit.fighter_ == null)
				{
					continue;
				}
				int moveSpeedRevise = unit.fighter_.GetBattleMoveSpeedRevise();
				if (isOffense && unit.fighter_.creature_ != null && unit.fighter_.creature_.Check(2))
				{
					moveSpeedRevise = 0;
				}
				if (moveSpeedRevise < baseMoveSpeed)
				{
					baseMoveSpeed = moveSpeedRevise;
				}
			}
			// With no fighters at all the minimum stays at int.MaxValue and is replaced with 0.
			if (baseMoveSpeed == int.MaxValue)
			{
				baseMoveSpeed = 0;
			}
			for (int i = 0; i < units.Size(); i++)
			{
				field.FieldUnit unit = (field.FieldUnit)units.ElementAt(i);
				if (unit.fighter_ == null)
				{
					continue;
				}
				// Each fighter's speed is ReviseMoveSpeed(16) taken after the shared revise is
				// stored.
				unit.fighter_.moveSpeedRevise_ = baseMoveSpeed;
				unit.fighter_.speed_ = unit.fighter_.ReviseMoveSpeed(16f);
			}
			ResetUnitPosition(units);
			return baseMoveSpeed;
		}
		public bool InitPassiveScene()
		{
			return InitPassiveScene(false);
		}
		
		public bool InitPassiveScene(bool skip)
		{
			return _initPassiveScene(skip);
		}
	}

}
