/*
 * Runs the battle form's queue of script entries, each an object array holding an int status array
 * and an argument array, where status[0] picks the mode and status[1] counts how many passes the
 * entry has run. ExecFieldScript works from the head of script_. An entry that finishes removes
 * itself and the loop moves on to the next one. An entry that must wait for animation, messages or
 * effects breaks out of the loop and resumes with its saved counters on a later call. Several
 * modes queue further entries through the AddScript helpers, and the parallel mode reruns this
 * method recursively on nested queues by swapping script_.
 */
using System;
using kairo;
using kairo.unity;
using kairo.unity.graph;
using kairo.unity.system;
using data;
using game;
using form;
using game.@field;
using java.lang;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using UnityEngine;
using Random = System.Random;

namespace form
{
	public partial class BattleForm : MyFormBase {
		/// <summary>
		/// Runs entries until the queue is empty or an entry needs another pass, so any number of
		/// finished entries can be consumed in one call. Exceptions from a mode are not caught
		/// here; the only thing done on the way out is restoring insertScriptIndex_.
		/// </summary>
		public void ExecFieldScript()
		{
			while(script_.Size()>0)
			{
				// insertScriptIndex_ is 1 while an entry runs, and the finally below resets it to
				// -1 after every entry, whether it continued, broke or threw. The skill, focus and
				// parallel modes change it before queueing follow-ups.
				insertScriptIndex_=1;
				try
				{
					object[] script=(object[])script_.FirstElement();
					int[] scriptStatus=(int[])script[0];
					object[] scriptArgument=(object[])script[1];
					int scriptMode=scriptStatus[0];
					// scriptExecCount holds the count from before this pass, so it is 0 on an
					// entry's first run. The stored counter is bumped at once, so a mode that
					// overwrites status[1] must write the value it wants to read next time.
					int scriptExecCount=scriptStatus[1];
					scriptStatus[1]++;
					if(scriptMode==0)
					{
						// Plain wait: status[2] is the number of passes to hold the queue. With
						// 10, the entry breaks on counts 0 to 9 and is removed on the eleventh
						// pass, when the count reaches 10. A value of 0 or less removes it on its
						// first pass.
						if(scriptExecCount>=scriptStatus[2])
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==1)
					{
						// Message entry: status[2] is handed to the command box together with the
						// text.
						cmdBox_.AddScriptMessage((string)scriptArgument[0],scriptStatus[2]);
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==2)
					{
						cmdBox_.AddScriptClearMessage();
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==4)
					{
						// Push-wait: the push is issued only on the first pass. After that the
						// entry holds the queue until the command box reports its script empty.
						if(scriptExecCount==0)
						{
							cmdBox_.AddScriptMessagePush();
						}
						if(cmdBox_.IsEmptyScript())
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==3)
					{
						// A message wait that sits directly ahead of a push entry (mode 4) is
						// dropped without waiting.
						if(1<script_.Size())
						{
							int[] nextScriptStatus=(int[])((object[])script_.ElementAt(1))[0];
							int nextScriptMode=nextScriptStatus[0];
							if(nextScriptMode==4)
							{
								script_.RemoveElementAt(0);
								continue;
							}
						}
						if(scriptExecCount==0)
						{
							// A value of -1 asks for the parameterless wait, and any other value
							// is passed as the wait argument. Either one is issued on the first
							// pass only; after that the entry waits for the command box to empty.
							if(scriptStatus[2]==-1)
							{
								cmdBox_.AddScriptMessageWait();
							}
							else
							{
								cmdBox_.AddScriptMessageWait(scriptStatus[2]);
							}
						}
						if(cmdBox_.IsEmptyScript())
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==5)
					{
						apdat_.PlaySe(scriptStatus[2]);
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==6)
					{
						if(scriptExecCount==0)
						{
							// The notice is set on the first pass, with a status[2] of 1 giving
							// the flag. Later passes hold the queue until noticeText_ becomes
							// null.
							SetNoticeMessage((string)scriptArgument[0],scriptStatus[2]==1);
						}
						else if(noticeText_==null)
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==7)
					{
						// Each of status[2], [3] and [4] is skipped when it is -1. For [3] and
						// [4], a value of 1 means true and any other value means false.
						if(scriptStatus[2]!=-1)
						{
							cmdBox_.SetMode(scriptStatus[2]);
						}
						if(scriptStatus[3]!=-1)
						{
							cmdBox_.SetActive(scriptStatus[3]==1);
						}
						if(scriptStatus[4]!=-1)
						{
							cmdBox_.SetVisible(scriptStatus[4]==1);
						}
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==8)
					{
						Fighter tukumi1=(Fighter)scriptArgument[0];
						tukumi1.ChangeState(scriptStatus[2]);
						// State 3 also queues the defeat line, followed by a wait. Units of type 2
						// get the destroyed text and all others get the crashed text.
						if(scriptStatus[2]==3)
						{
							if(tukumi1.unit_.type_==2)
							{
								AddScriptMessage(StringUtil.Replace(LT("<co=0,112,192><0></co>を撃破!!"),tukumi1.GetNameP()));
							}
							else
							{
								AddScriptMessage(StringUtil.Replace(LT("<co=0,112,192><0></co>は<co=255,0,0>墜落</co>した…"),tukumi1.GetNameP()));
							}
							AddScriptMessageWait();
						}
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==9)
					{
						Fighter source1=(Fighter)scriptArgument[0];
						Fighter target1=(Fighter)scriptArgument[1];
						target1.AddEnchant(source1,scriptStatus[2],scriptStatus[3],scriptStatus[4],null);
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==10)
					{
						Fighter source1=(Fighter)scriptArgument[0];
						apdat_.DelEnchant(source1,scriptStatus[2]);
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==11)
					{
						// Battle event: on the first pass the event script for status[2] is
						// fetched and run, and a null script drops the entry at once. Otherwise
						// the entry holds for exactly one more pass and is removed on the second.
						FieldGroup enemyGroup=groups_[1];
						if(scriptExecCount==0)
						{
							int[][] test=GetBattleEventScript(scriptStatus[2]);
							if(test==null)
							{
								script_.RemoveElementAt(0);
								continue;
							}
							FieldUnit enemyUnit=enemyGroup.GetMainUnit();
							string enemyName=null;
							if(enemyUnit!=null)
							{
								// Before the event runs, slot 6 of the save ints receives 1000
								// plus the main enemy's creature id, and the enemy's long name is
								// passed in. With no main unit, both steps are skipped and the
								// name stays null.
								apdat_.save_.ints[6]=1000+enemyUnit.fighter_.creature_.id_;
								enemyName=enemyUnit.fighter_.GetNameLong();
							}
							try
							{
								// Any exception from the event script is swallowed, so this entry
								// still finishes on its next pass.
								apdat_.ExecuteScript(test,false,enemyName,null,0);
							}
							catch(System.Exception)
							{}
						}
						else
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==12)
					{
						// Waits until CheckCrashUnit reports false, then ends the turn and removes
						// the entry.
						if(!CheckCrashUnit())
						{
							TurnEnd();
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==SCR_TURNOBJ_WAIT)
					{
						if(!CheckTurnObjectUpdating())
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==SCR_FOCUS)
					{
						// Focus on the next unit to act. Passes step through phases keyed on
						// scriptExecCount: 0 picks the unit, 4 adds aura gauge, 5 queues enchant
						// ticks, 6 checks results and applies fuel, healing and warning events,
						// and 7 or later hands over the turn. Player units walk through every
						// pass. Enemy-group units set status[5] to 1, which jumps the counter
						// straight through the phases.
						int far=-80;
						if(scriptExecCount==0)
						{
							// The first turn object whose status[2] is 0 becomes the active unit.
							// Its position is saved in status[2], [3] and [4], and the fighter is
							// pulled back by 80 on x so the entry can ease it forward to the saved
							// x.
							for(int n=0;n<turnObjects_.Size();n++)
							{
								object[] obj1=(object[])turnObjects_.ElementAt(n);
								int[] obj1Status=(int[])obj1[0];
								if(obj1Status[2]==0)
								{
									SetActiveUnit((FieldUnit)obj1[1]);
									if(activeUnit_.GetGroupType()==1)
									{
										scriptStatus[5]=1;
									}
									Fighter fighter1=activeUnit_.fighter_;
									scriptStatus[2]=(int)fighter1.x_;
									scriptStatus[3]=(int)fighter1.y_;
									scriptStatus[4]=(int)fighter1.h_;
									fighter1.x_+=far;
									break;
								}
							}
							if(activeUnit_.GetGroupType()==0)
							{
								// Player turns add 25 to turnDecimal_. Once the sum
								// would reach 100, PassageTurn decides instead, and a false return
								// queues a wait and result 4 and drops this step.
								int nextTurnDecimal=field_.turnDecimal_+25;
								if(nextTurnDecimal<100)
								{
									field_.turnDecimal_=nextTurnDecimal;
								}
								else if(!field_.PassageTurn())
								{
									AddScriptWait(10);
									AddScriptChangeResult(4);
									script_.RemoveElementAt(0);
									continue;
								}
							}
						}
						bool end=scriptStatus[5]==1;
						// px eases from the pulled-back x toward the saved x according to the pass
						// count. speed_ is set to the gap between px and the fighter's current x,
						// rather than moving the fighter directly.
						float px=Graph.Easing(scriptStatus[2]+far,scriptStatus[2],5,scriptExecCount+1,80);
						activeUnit_.fighter_.speed_=px-activeUnit_.fighter_.x_;
						Viewport activeView=GetSuitableView(activeUnit_,true);
						// The camera of the view chosen for the unit eases from focusCamera_
						// toward the fighter, using baseH_ rather than h_ for height.
						if(activeView.visible_)
						{
							Fighter activeToken=activeUnit_.fighter_;
							activeView.camera_[0]=Graph.Easing(focusCamera_[0],activeToken.x_,5,scriptExecCount+0f,80);
							activeView.camera_[1]=Graph.Easing(focusCamera_[1],activeToken.y_,5,scriptExecCount+0f,80);
							activeView.camera_[2]=Graph.Easing(focusCamera_[2],activeToken.baseH_,5,scriptExecCount+0f,80);
						}
						// For enemies, each jump writes status[1] one past the new count, so the
						// next pass resumes after the phase just reached. Trace with end true:
						// count 0 becomes 4 and then 5. If enchants exist, the pass stops there;
						// the next pass reads 6 and finishes phases 6 and 7 together.
						if(end && scriptExecCount<4)
						{
							scriptExecCount=4;
							scriptStatus[1]=scriptExecCount+1;
						}
						if(scriptExecCount==4 && activeUnit_.GetGroupType()==0)
						{
							// Player units gain aura equal to 2 times the group's aura speed
							// percent, divided by 100 in integer math: 150 gives 3, and 49 gives
							// 0.
							apdat_.AddAuraGauge(activeUnit_.fighter_.pilot_,2*activeUnit_.group_.GetAuraSpeedPercent()/100);
						}
						if(end && scriptExecCount<5)
						{
							scriptExecCount=5;
							scriptStatus[1]=scriptExecCount+1;
						}
						if(scriptExecCount==5 && activeUnit_.fighter_.enchants_.Size()>0)
						{
							// With insertScriptIndex_ at 0, each enchant gets a tick entry and a
							// wait is queued. This pass then stops, and phase 6 runs the next time
							// this entry is reached.
							insertScriptIndex_=0;
							for(int n=0;n<activeUnit_.fighter_.enchants_.Size();n++)
							{
								Fighter.Enchant enchant1=(Fighter.Enchant)activeUnit_.fighter_.enchants_.ElementAt(n);
								AddScriptEnchant(activeUnit_,enchant1);
							}
							AddScriptMessageWait();
							break;
						}
						if(end && scriptExecCount<6)
						{
							scriptExecCount=6;
							scriptStatus[1]=scriptExecCount+1;
						}
						if(scriptExecCount==6)
						{
							// If the result check reports true, the entry stays queued and
							// processing stops.
							bool finish=CheckAndExecuteResult();
							if(finish)
							{
								break;
							}
							Fighter fighter1=activeUnit_.fighter_;
							fighter1.SubFuel(fighter1.GetFuelConsumeActionTurn());
							fighter1.AutoHeal();
							// Warning events fire only for player-group fighters that have an
							// airplane and whose pilot id is not 1, at most one per pass, checked
							// in order. Status 1 at or below 0 fires 147 and marks 146 as seen.
							// Status 1 above 0 but under 30 percent of element 1 of its limit
							// fires 146, so a limit of 200 triggers below 60. Status 0 at or under
							// 30 percent fires 275 for non-companion type 0 units. Errors are
							// swallowed.
							if(fighter1.airplane_!=null && fighter1.unit_.GetGroupType()==0 && fighter1.pilot_.id_!=1)
							{
								try
								{
									if(!apdat_.CheckAlreadyEvent(147) && fighter1.status_[1]<=0)
									{
										apdat_.ExecEvent(147,fighter1.GetNameP());
										apdat_.eventNum_[146]=1;
									}
									else if(!apdat_.CheckAlreadyEvent(146) && fighter1.GetStatus(1)>0 && fighter1.GetStatus(1)<fighter1.GetStatusLimit(1)[1]*30/100)
									{
										apdat_.ExecEvent(146,fighter1.GetNameP());
									}
									else if(!apdat_.CheckAlreadyEvent(275) && fighter1.status_[0]<=fighter1.GetStatusLimit(0)[1]*30/100 && activeUnit_.type_==0 && !fighter1.unit_.IsCompanion() && !fighter1.unit_.IsCompanion())
									{
										apdat_.ExecEvent(275,fighter1.GetNameP());
									}
								}
								catch(System.Exception)
								{}
							}
						}
						if(end && scriptExecCount<7)
						{
							scriptExecCount=7;
							scriptStatus[1]=scriptExecCount+1;
						}
						if(scriptExecCount>=7)
						{
							// Hand-over: speed is zeroed and the turn count is raised. Only units
							// still at the front add to records_[5] and act: a pending skip queues
							// a turn end and state 2, type 0 units get the command box with any
							// held card applied and then state 3, and all others are run by the
							// AI.
							activeUnit_.fighter_.speed_=0;
							activeUnit_.turnCount_++;
							if(activeUnit_.IsExistFront())
							{
								activeUnit_.records_[5]++;
								if(activeUnit_.skipTurn_)
								{
									AddScriptTurnEnd();
									AddScriptState(2);
								}
								else if(activeUnit_.type_==0)
								{
									cmdBox_.SetMode(2);
									if(card_!=null)
									{
										cmdBox_.CardUse(card_,true);
										card_=null;
									}
									ChangeState(3);
								}
								else
								{
									ActionAi(activeUnit_);
								}
							}
							// skipTurn_ is cleared for every unit that reaches this phase, and
							// boss reinforcements are updated before the entry is removed.
							activeUnit_.skipTurn_=false;
							UpdateBossReinforce();
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==SCR_STATE)
					{
						// ChangeState may empty the queue, so the removal is guarded.
						ChangeState(scriptStatus[2]);
						if(script_.Size()>0)
						{
							script_.RemoveElementAt(0);
						}
						continue;
					}
					else if(scriptMode==16)
					{
						// A value of 1 turns the flag on and any other value turns it off.
						showTurnObjects_=scriptStatus[2]==1;
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==SCR_TURNOBJ_PAUSE)
					{
						pauseTurnObjects_=scriptStatus[2]==1;
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==SCR_USE_CARD)
					{
						// Uses the held card_ and then forgets it.
						cmdBox_.CardUse(card_,false);
						card_=null;
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==SCR_SKILL)
					{
						// Skill entry. status[2] marks an enchant re-application (except), [3] a
						// use announcement, [4] the power, [5] the phase, [6] the aura level, [7]
						// the aura type, and [8] selects AddScriptEffectSb. The arguments hold the
						// user, the skill, the parts, the target, a slot for pending enchants, and
						// an optional item whose name replaces the skill's name.
						bool except=scriptStatus[2]==1;
						bool doMessage=scriptStatus[3]==1;
						bool sb=scriptStatus[8]==1;
						int potence=scriptStatus[4];
						int auraLevel=scriptStatus[6];
						FieldUnit masterUnit=(FieldUnit)scriptArgument[0];
						data.SkillData skillData=(data.SkillData)scriptArgument[1];
						Parts targetParts=(Parts)scriptArgument[2];
						FieldUnit targetUnit=(FieldUnit)scriptArgument[3];
						data.ItemData item=(data.ItemData)scriptArgument[5];
						int auraType=scriptStatus[7];
						insertScriptIndex_=0;
						// A power of -1 reads the pilot's level for this skill; with no user or no
						// pilot it stays 1.
						if(potence==-1)
						{
							potence=1;
							if(masterUnit!=null && masterUnit.fighter_.pilot_!=null)
							{
								potence=masterUnit.fighter_.pilot_.skillLevel_[skillData.id_];
							}
						}
						string skillName=(item!=null ? item.name_ : skillData.name_);
						// An announcing entry deducts status 1 when the skill's first fuel value
						// is positive. It then queues the use text, the sound, and either the user
						// effect or a plain wait, and is removed without applying the skill.
						if(doMessage)
						{
							if(masterUnit!=null && skillData.fuels_[0]>0)
							{
								masterUnit.fighter_.SubStatus(1,masterUnit.fighter_.GetFuelConsumeSkill(skillData));
							}
							if(masterUnit!=null)
							{
								AddScriptMessage(LT("<0>は<co=0,0,255><1></co>を使った",masterUnit.GetName()+"\t"+skillName));
							}
							for(int n=0;n<skillData.textUse_.Length;n++)
							{
								AddScriptMessage(LT(skillData.textUse_[n],masterUnit.GetNameP()));
							}
							if(skillData.seUser_!=-1)
							{
								AddScriptSe(skillData.seUser_);
							}
							if(skillData.effectUser_!=-1)
							{
								AddScriptEffect(masterUnit,0,0,0,skillData.effectUser_,34,0,skillData);
							}
							else
							{
								AddScriptMessageWait();
							}
							script_.RemoveElement(script);
							continue;
						}
						// Phase 0 queues the target-side sound and effect, using the enchant-apply
						// variants and status box when except is set. When an effect is queued,
						// continue returns to the queue head instead of falling into phase 1
						// during this pass.
						if(scriptStatus[5]==0)
						{
							scriptStatus[5]=1;
							if(except)
							{
								for(int n=0;n<skillData.textEnchantPotence_.Length;n++)
								{
									AddScriptMessage(LT(skillData.textEnchantPotence_[n],targetUnit.GetNameP()+"\t"+skillName));
								}
								if(skillData.enchantSeApply_!=-1)
								{
									AddScriptSe(skillData.enchantSeApply_);
								}
								if(skillData.enchantStatusBoxApply_!=-1)
								{
									AddScriptStatusBox(targetUnit,skillData.enchantStatusBoxApply_);
								}
								if(skillData.enchantEffectApply_!=-1)
								{
									if(sb)
									{
										AddScriptEffectSb(targetUnit,0,0,0,skillData.enchantEffectApply_,34,0,skillData);
									}
									else
									{
										AddScriptEffect(targetUnit,0,0,0,skillData.enchantEffectApply_,34,0,skillData);
									}
									continue;
								}
							}
							else
							{
								if(skillData.seTarget_!=-1)
								{
									AddScriptSe(skillData.seTarget_);
								}
								if(skillData.effectTarget_!=-1)
								{
									if(sb)
									{
										AddScriptEffectSb(targetUnit,0,0,0,skillData.effectTarget_,34,0,skillData);
									}
									else
									{
										AddScriptEffect(targetUnit,0,0,0,skillData.effectTarget_,34,0,skillData);
									}
									continue;
								}
							}
						}
						// Phase 1 applies the skill. A null result removes the entry silently. An
						// empty result shows a no-effect message and a miss effect, then removes
						// the entry.
						if(scriptStatus[5]==1)
						{
							scriptStatus[5]=2;
							int[] origin=GetEffectPosition(targetUnit);
							Fighter targetFighter=GetRenderFighter(targetUnit);
							int[][] effects=targetUnit.fighter_.ExecuteSkill(masterUnit,auraType,skillData,potence,auraLevel,except,item);
							if(effects==null)
							{
								script_.RemoveElement(script);
								continue;
							}
							if(effects.Length==0)
							{
								AddScriptMessage(LT("<co=0,112,192><0></co>には効果が無かった",targetUnit.GetNameP()));
								apdat_.AddEffectMiss2(GetEffectView(targetUnit),null,origin[0],origin[1],origin[2],origin[3]);
								AddScriptMessageWait();
								script_.RemoveElement(script);
								continue;
							}
							bool eff=false;
							java.util.Vector spell=new java.util.Vector();
							java.util.Vector crash=new java.util.Vector();
							java.util.Vector lost=new java.util.Vector();
							if(skillData.statusBoxType_!=-1 && effects.Length>0)
							{
								StatusBox box=targetUnit.GetStatusBox();
								if(box!=null && effects.Length>0)
								{
									box.Effect(skillData.statusBoxType_,skillData,skillData.statusBoxEffect_);
								}
							}
							// Bubble sort of the effect rows by their type, ascending, so rows of
							// the same type end up adjacent.
							for(int n=0;n<effects.Length-1;n++)
							{
								for(int i=effects.Length-1;i>n;i--)
								{
									if(effects[i-1][0]>effects[i][0])
									{
										main.Util.ArrayChange(effects,i-1,i);
									}
								}
							}
							int damage=int.MaxValue;
							int fuelChange=int.MaxValue;
							int guns=int.MaxValue;
							bool expire=false;
							// Rows are split by type: 0, 1, 10 and 11 are status changes, enchant
							// rows go to crash for phase 2, and lost-enchant rows go to lost.
							// int.MaxValue marks the damage, fuel and gun values as absent. For
							// types 12 and 45, the last row read wins.
							for(int n=0;n<effects.Length;n++)
							{
								int effectType=effects[n][0];
								if(effectType==0 || effectType==1 || effectType==10 || effectType==11)
								{
									spell.AddElement(effects[n]);
								}
								if(effectType==Fighter.EFFECT_ENCHANT)
								{
									crash.AddElement(effects[n]);
								}
								if(effectType==Fighter.EFFECT_LOST_ENCHANT)
								{
									lost.AddElement(effects[n]);
								}
								if(effectType==12)
								{
									damage=effects[n][1];
								}
								if(effectType==45)
								{
									damage=effects[n][1];
								}
								if(effectType==Fighter.EFFECT_EXPIRE)
								{
									expire=true;
								}
								if(effectType==55)
								{
									fuelChange=effects[n][1];
								}
								if(effectType==71)
								{
									guns=effects[n][1];
								}
							}
							for(int n=0;n<skillData.textUsePotence_.Length;n++)
							{
								AddScriptMessage(LT(skillData.textUsePotence_[n],targetUnit.GetNameP()));
								eff=true;
							}
							if(damage!=int.MaxValue)
							{
								string st=null;
								if(damage>0)
								{
									st=LT("<co=0,112,192><0></co>にﾀﾞﾒｰｼﾞ!! <co=255,0,0><1></co>");
								}
								else
								{
									st=LT("<co=0,112,192><0></co>はﾀﾞﾒｰｼﾞを受けなかった");
								}
								AddScriptMessage(LT(st,targetUnit.GetNameP()+"\t"+damage));
								eff=true;
								// swayRange comes from main.Util.Random(10) minus 5. Both the sway
								// and the rise are halved unless state_ is 5.
								float swayRange=main.Util.Random(10)-5;
								float swayRise=10;
								if(state_!=5)
								{
									swayRange/=2;
									swayRise/=2;
								}
								if(damage>0)
								{
									apdat_.AddEffectDamage(GetEffectView(targetUnit),null,damage,false,origin[0],origin[1],origin[2],origin[3],swayRange,0,swayRise);
									Fighter token=GetRenderFighter(targetUnit);
									if(token!=null)
									{
										token.SetSilhouette(kairo.unity.ui.Graphics.GetColorOfRGB(0,0,0),5,new int[]{255,0},false);
										token.Shake();
									}
								}
								else
								{
									apdat_.AddEffectMiss(GetEffectView(targetUnit),null,origin[0],origin[1],origin[2],origin[3]);
								}
							}
							if(fuelChange!=int.MaxValue)
							{
								AddScriptMessage(LT("<co=0,112,192><0></co>の兵器を補充!!",targetUnit.GetNameP()));
								eff=true;
							}
							if(guns!=int.MaxValue)
							{
								AddScriptMessage(LT("<co=0,112,192><0></co>の機銃を補充!!",targetUnit.GetNameP()));
								eff=true;
							}
							for(int n=0;n<lost.Size();n++)
							{
								int[] effect=(int[])lost.ElementAt(n);
								data.SkillData skill=(data.SkillData)apdat_.skillData_[effect[1]];
								for(int i=0;i<skill.textEnchantLost_.Length;i++)
								{
									AddScriptMessage(LT(skill.textEnchantLost_[i],targetUnit.GetNameP()+"\t"+skillName));
									eff=true;
								}
							}
							// Status popups are spaced 16 apart, centred on origin[2], and placed
							// right to left. With three popups and origin[2] at 100, x runs 116,
							// 100, 84. With two, integer division gives 108 and 92.
							int xCenter=16;
							int x=origin[2]+(spell.Size()-1)*xCenter/2;
							for(int n=0;n<spell.Size();n++)
							{
								int[] effect=(int[])spell.ElementAt(n);
								// Types 1 and 11 show as FP and type 10 as AP. Type 0 keeps -1
								// and, like any zero amount, gets no popup or message, but it
								// still takes a slot in the spacing.
								int statusType=-1;
								if(effect[0]==1)
								{
									statusType=1;
								}
								else if(effect[0]==10)
								{
									statusType=0;
								}
								else if(effect[0]==11)
								{
									statusType=1;
								}
								if(statusType!=-1 && effect[1]!=0)
								{
									apdat_.AddEffectStatus(GetEffectView(targetUnit),null,origin[0],origin[1],x,origin[3],statusType,effect[1]);
									string st=null;
									if(statusType==0)
									{
										if(effect[1]>0)
										{
											st=LT("<co=0,112,192><0></co>のAPが回復!! <co=0,112,192>+<1></co>",targetUnit.GetNameP()+"\t"+effect[1]);
										}
										else
										{
											st=LT("<co=0,112,192><0></co>のAPが減少!! <co=255,0,0>-<1></co>",targetUnit.GetNameP()+"\t"+JMath.Abs(effect[1]));
										}
									}
									if(statusType==1)
									{
										if(effect[1]>0)
										{
											st=LT("<co=0,112,192><0></co>のFPが回復!! <co=0,112,192>+<1></co>",targetUnit.GetNameP()+"\t"+effect[1]);
										}
										else
										{
											st=LT("<co=0,112,192><0></co>のFPが減少!! <co=255,0,0>-<1></co>",targetUnit.GetNameP()+"\t"+JMath.Abs(effect[1]));
										}
									}
									AddScriptMessage(st);
									eff=true;
								}
								x-=xCenter;
							}
							// A target whose durability reaches 0 is shot down if it is still in
							// front, put into crash mode and announced. Its pending enchants are
							// then dropped.
							if(targetUnit.fighter_.GetDurability()<=0)
							{
								if(targetUnit.IsExistFront()) ShootDown(masterUnit,targetUnit);
								targetUnit.fighter_.CrashMode(state_==5);
								if(targetUnit.type_==2)
								{
									AddScriptMessage(StringUtil.Replace(LT("<co=0,112,192><0></co>を撃破!!"),targetFighter.GetNameP()));
								}
								else
								{
									AddScriptMessage(StringUtil.Replace(LT("<co=0,112,192><0></co>は<co=255,0,0>墜落</co>した…"),targetFighter.GetNameP()));
								}
								eff=true;
								crash.RemoveAllElements();
							}
							// An expire row makes a front unit skip its next turn.
							if(expire && targetUnit.IsExistFront())
							{
								targetUnit.skipTurn_=true;
							}
							// The pending enchants are stored in argument 4 for phase 2. If there
							// are none, the entry queues a wait when anything was said, then a
							// crash wait, and is removed.
							scriptArgument[4]=crash;
							if(crash.Size()==0)
							{
								if(eff)
								{
									AddScriptMessageWait();
								}
								AddScriptCrashWait();
								script_.RemoveElement(script);
								continue;
							}
						}
						if(scriptStatus[5]==2)
						{
							// Phase 2 applies the pending enchants one at a time, removing each
							// from the list before it is applied.
							java.util.Vector curseList=(java.util.Vector)scriptArgument[4];
							while(curseList.Size()>0)
							{
								int[] effect=(int[])curseList.FirstElement();
								curseList.RemoveElementAt(0);
								data.SkillData skill=apdat_.skillData_[effect[1]];
								// The user's aura level for kind 2 is passed, or -1 when there is
								// no user.
								Fighter.Enchant enchant=targetUnit.fighter_.AddEnchant(masterUnit==null ? null : masterUnit.fighter_,effect[1],effect[2],masterUnit==null ? -1 : masterUnit.fighter_.GetUseAuraLevel(2),item);
								// When a row has a fourth value, the enchant's duration is scaled
								// by that percentage with random rounding. For example, 3 turns at
								// 150 gives 450, so the result is 4 turns, or 5 when
								// main.Util.Random(100) falls under 50. Enchants with a duration
								// of -1 are left alone.
								if(enchant!=null && 3<effect.Length && enchant.turn_!=-1)
								{
									int perTh=enchant.turn_*effect[3];
									if(main.Util.Random(100)<perTh%100)
									{
										perTh+=100;
									}
									enchant.turn_=perTh/100;
								}
								if(skill.enchantSeGive_!=-1)
								{
									AddScriptSe(skill.enchantSeGive_);
								}
								if(skill.enchantStatusBoxGive_!=-1)
								{
									AddScriptStatusBox(targetUnit,skill.enchantStatusBoxGive_);
								}
								if(skill.enchantEffectGive_!=-1)
								{
									if(sb)
									{
										AddScriptEffectSb(targetUnit,0,0,0,skill.enchantEffectGive_,34,0,skillData);
									}
									else
									{
										AddScriptEffect(targetUnit,0,0,0,skill.enchantEffectGive_,34,0,skillData);
									}
								}
								for(int n=0;n<skillData.textEnchant_.Length;n++)
								{
									AddScriptMessage(LT(skillData.textEnchant_[n],targetUnit.GetNameP()));
								}
								if(skillData.textEnchant_.Length>0)
								{
									AddScriptMessageWait();
								}
								// Once an enchant has produced text or an effect, the rest wait
								// for later passes so each one plays in turn. The entry is removed
								// when the list is empty.
								if(skillData.textEnchant_.Length>0 || skill.enchantEffectGive_!=-1)
								{
									break;
								}
							}
							if(curseList.Size()==0)
							{
								AddScriptCrashWait();
								script_.RemoveElement(script);
								continue;
							}
						}
					}
					else if(scriptMode==SCR_EFFECT)
					{
						// Effect entry. status[2] to [4] offset the unit's effect position, [5]
						// names the effect, [7] counts extra passes to hold after the trigger, [8]
						// records that the trigger has happened, and [9] picks the skill-effect
						// position. The effect is created only on the first pass, and a null
						// position drops the entry.
						if(scriptExecCount==0)
						{
							int x=scriptStatus[2];
							int y=scriptStatus[3];
							int h=scriptStatus[4];
							int effectNameId=scriptStatus[5];
							int useObject=scriptStatus[6];
							bool skillEf=scriptStatus[9]==1;
							FieldUnit origin=(FieldUnit)scriptArgument[0];
							Fighter originFighter=GetRenderFighter(origin);
							bool enemy=origin.GetGroupType()==1;
							int[] originPosition=GetEffectPosition(origin,skillEf);
							if(originPosition==null)
							{
								script_.RemoveElementAt(0);
								continue;
							}
							originPosition[0]+=x;
							originPosition[1]+=y;
							originPosition[2]+=h;
							// Player-side units use a rotation of 90 and enemies use -90.
							int ro=(!enemy ? 90 : -90);
							game.Effect effectEffect=apdat_.AddEffectObject(GetEffectView(origin,skillEf),originFighter,effectNameId,originPosition[0],originPosition[1],originPosition[2],originPosition[3],4,new float[]{ro});
							effectEffect.arg_=scriptArgument[2];
							scriptArgument[1]=effectEffect;
						}
						// A negative status[7] releases the queue on the first pass. Otherwise the
						// trigger is the effect dying or a kind-1 event on it, and that event is
						// consumed. From then on, status[7] drops by 1 per pass, and the entry is
						// removed once it goes below 0. With 2, the trigger pass leaves 1, the
						// next pass leaves 0, and the third removes the entry.
						if(scriptStatus[7]>=0)
						{
							if(scriptStatus[8]==0)
							{
								game.Effect effectEffect=(game.Effect)scriptArgument[1];
								if(!effectEffect.alive_)
								{
									scriptStatus[8]=1;
								}
								Fighter origin=GetRenderFighter((FieldUnit)scriptArgument[0]);
								game.Effect.Event effectEvent=apdat_.SearchEffectEvents(effectEffect,1);
								if(effectEvent!=null)
								{
									scriptStatus[8]=1;
									apdat_.RemoveEffectEvents(effectEvent);
								}
							}
							if(scriptStatus[8]==1)
							{
								scriptStatus[7]--;
							}
							if(scriptStatus[7]>=0)
							{
								break;
							}
						}
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==SCR_THROW_CARD)
					{
						// Card throw: the card is hidden, and status[2] and [3] carry the current
						// position eased from [4],[5] toward [6],[7]. The entry is removed once
						// the count reaches 8.
						int throwTimeMax=8;
						int fromX=scriptStatus[4];
						int fromY=scriptStatus[5];
						int toX=scriptStatus[6];
						int toY=scriptStatus[7];
						card_.visible_=false;
						scriptStatus[2]=Graph.Easing(fromX,toX,8,scriptExecCount,0);
						scriptStatus[3]=Graph.Easing(fromY,toY,8,scriptExecCount,60);
						if(scriptExecCount>=throwTimeMax)
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==SCR_ENCHANT)
					{
						// Enchant tick: a duration of -1 never runs out. Otherwise one turn is
						// taken off, and at 0 or below the lost text is queued and the enchant
						// deleted. A surviving enchant tied to a skill queues a skill entry for
						// its source unit and the target, with the stored level, aura level, iq
						// and item.
						FieldUnit target=(FieldUnit)scriptArgument[0];
						Fighter.Enchant enchant=(Fighter.Enchant)scriptArgument[1];
						int level=enchant.level_;
						data.SkillData skill=null;
						if(enchant.skillId_!=-1)
						{
							skill=apdat_.skillData_[enchant.skillId_];
						}
						bool expired=false;
						if(enchant.turn_!=-1)
						{
							if((enchant.turn_-=1)<=0)
							{
								if(skill!=null)
								{
									for(int t=0;t<skill.textEnchantLost_.Length;t++)
									{
										AddScriptMessage(LT(skill.textEnchantLost_[t],target.GetNameP()+"\t"+enchant.GetName()));
									}
								}
								apdat_.DelEnchant(target.fighter_,enchant);
								expired=true;
							}
						}
						if(!expired && enchant.skillId_!=-1)
						{
							AddScriptSkill(enchant.from_!=null?enchant.from_.unit_:null,skill,null,target,true,false,level,enchant.useAuraLevel_,enchant.iq_,enchant.GetItem());
						}
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==SCR_LEAVE)
					{
						// Leave: player units ease their speed and switch to state 4 once the
						// count reaches 15. Enemy tokens turn and play sound 31 once, advance
						// their frame by 2 from count 2 on, and at count 15 also leave their
						// group.
						if(activeUnit_.GetGroupType()==0)
						{
							activeUnit_.fighter_.speed_=Graph.Easing(-1,-10,5,scriptExecCount,-80);
							if(scriptExecCount>=15)
							{
								activeUnit_.fighter_.ChangeState(4);
								script_.RemoveElementAt(0);
								continue;
							}
						}
						else
						{
							Fighter token=activeUnit_.token_;
							if(scriptExecCount==0)
							{
								token.SetDirection(0);
								apdat_.PlaySe(31);
							}
							if(scriptExecCount>=2)
							{
								activeUnit_.token_.frame_+=2;
							}
							if(scriptExecCount>=15)
							{
								activeUnit_.fighter_.ChangeState(4);
								activeUnit_.group_.RemoveUnit(activeUnit_);
								script_.RemoveElementAt(0);
								continue;
							}
						}
					}
					else if(scriptMode==SCR_CHANGE_RESULT)
					{
						if(scriptStatus[2]==-1)
						{
							CheckAndExecuteResult(true);
							if(script_.Size()>0)
							{
								script_.RemoveElementAt(0);
							}
						}
						else
						{
							ChangeResult(scriptStatus[2]);
							break;
						}
						continue;
					}
					else if(scriptMode==SCR_BATTLE_MODE)
					{
						// Battle start: on the first pass, one lock-on row is built per target.
						// Each row runs from the user's position (shifted by the battle map offset
						// for player units) to the target's, with height subtracted from y. Rows
						// aimed at the user itself start and end on the user.
						if(scriptExecCount==0)
						{
							FieldUnit user1=(FieldUnit)scriptArgument[0];
							BattleTarget battleTarget1=(BattleTarget)scriptArgument[1];
							aiLockOn_=new int[battleTarget1.units_.Size()][];
							int[] userPosition=GetEffectPosition(user1);
							int userX=userPosition[0];
							int userY=userPosition[1]-userPosition[2];
							if(user1.GetGroupType()==0)
							{
								int[] offset=GetBattleMapUnitOffset(user1);
								userX+=offset[0];
								userY+=offset[1];
							}
							for(int n=0;n<battleTarget1.units_.Size();n++)
							{
								FieldUnit target=(FieldUnit)battleTarget1.units_.ElementAt(n);
								int targetX=userX;
								int targetY=userY;
								if(target!=user1)
								{
									int[] targetPosition=GetEffectPosition(target);
									targetX=targetPosition[0];
									targetY=targetPosition[1]-targetPosition[2];
								}
								aiLockOn_[n]=new int[]{
										userX,
										userY,
										userX,			//2 初期ロックオン座標X
										userY,			//3 初期ロックオン座標Y
										targetX,		//4 現ロックオン座標X
										targetY,		//5 現ロックオン座標Y
										-6,				//6 ロックオン時間
										5,				//7
										0};				//8 ロックオンタイプ
							}
						}
						// Every pass eases each row's current point and advances its time. rx is 0
						// for targets without a status box and for redirected rows.
						for(int n=0;n<aiLockOn_.Length;n++)
						{
							int[] aiLockOn=aiLockOn_[n];
							BattleTarget battleTarget1=(BattleTarget)scriptArgument[1];
							StatusBox targetStatusBox=((FieldUnit)battleTarget1.units_.ElementAt(n)).GetStatusBox();
							int rx=80;
							if(targetStatusBox==null || aiLockOn[8]==1)
							{
								rx=0;
							}
							aiLockOn[0]=Graph.Easing(aiLockOn[2],aiLockOn[4],(int)aiLockOn[7],(int)aiLockOn[6],rx);
							aiLockOn[1]=Graph.Easing(aiLockOn[3],aiLockOn[5],(int)aiLockOn[7],(int)aiLockOn[6],rx);
							aiLockOn[6]++;
						}
						// At count 11, or at once when status[2] is 0, attacks aimed at the other
						// group can be redirected. A target with potence 53 above 0, holding an
						// enchant whose skill carries potence 53 and whose source is still in
						// front, is swapped for that source. Each target is swapped at most once
						// in this check, and status[4] records that a swap happened.
						if(scriptExecCount==11 || scriptStatus[2]==0)
						{
							FieldUnit user1=(FieldUnit)scriptArgument[0];
							BattleTarget battleTarget1=(BattleTarget)scriptArgument[1];
							if(battleTarget1.units_.Size()>0 && user1.GetGroupType()!=((FieldUnit)battleTarget1.units_.ElementAt(0)).GetGroupType())
							{
								bool find=false;
								for(int n=0;n<battleTarget1.units_.Size();n++)
								{
									Fighter target=((FieldUnit)battleTarget1.units_.ElementAt(n)).fighter_;
									if(target.enchantPotence_[53].GetNumber()<=0)
									{
										continue;
									}
									for(int i=0;i<target.enchants_.Size();i++)
									{
										Fighter.Enchant enchant=(Fighter.Enchant)target.enchants_.ElementAt(i);
										if(enchant.skillId_==-1)
										{
											continue;
										}
										data.SkillData skill=apdat_.skillData_[enchant.skillId_];
										if(data.SkillData.CheckContainsPotence(skill.enchantPotence_,53) && enchant.from_!=null && enchant.from_.IsExistFront())
										{
											battleTarget1.units_.SetElementAt(enchant.from_.unit_,n);
											// The redirected row restarts from its old end point
											// toward the source, with time 1, easing length 5 and
											// type 1.
											int[] scrollAiLock=aiLockOn_[n];
											scrollAiLock[2]=scrollAiLock[4];
											scrollAiLock[3]=scrollAiLock[5];
											int[] userEffectPosition=GetEffectPosition(enchant.from_.unit_);
											scrollAiLock[4]=userEffectPosition[0];
											scrollAiLock[5]=userEffectPosition[1]-userEffectPosition[2];
											scrollAiLock[6]=1;
											scrollAiLock[7]=5;
											scrollAiLock[8]=1;
											// The redirected end point is pulled 15 toward
											// the current lock-on point.
											if(scrollAiLock[4]<scrollAiLock[0])
											{
												scrollAiLock[4]+=15;
											}
											else
											{
												scrollAiLock[4]-=15;
											}
											// When starting at once, the source's status box is
											// placed half the target box's width to the side it
											// sits on and brought to the front.
											if(scriptStatus[2]==0)
											{
												StatusBox targetStatusBox=target.unit_.GetStatusBox();
												StatusBox unitStatusBox=enchant.from_.unit_.GetStatusBox();
												if(targetStatusBox!=null && unitStatusBox!=null)
												{
													if(unitStatusBox.x_<targetStatusBox.x_)
													{
														unitStatusBox.x_=targetStatusBox.x_-targetStatusBox.GetWidth()/2;
													}
													else
													{
														unitStatusBox.x_=targetStatusBox.x_+targetStatusBox.GetWidth()/2;
													}
													unitStatusBox.front_=true;
												}
											}
											find=true;
											break;
										}
									}
								}
								if(find)
								{
									scriptStatus[4]=1;
								}
							}
						}
						// A redirect lengthens the wait from 18 to 25
						// passes before BattleMode runs. A status[2] of 0 skips the wait.
						int moveTime=18;
						if(scriptStatus[4]==1)
						{
							moveTime=25;
						}
						if(scriptExecCount>=moveTime || scriptStatus[2]==0)
						{
							// BattleMode receives the user, the targets as possibly redirected,
							// the card, and status[3] as a flag.
							BattleMode((FieldUnit)scriptArgument[0],(BattleTarget)scriptArgument[1],(Card)scriptArgument[2],scriptStatus[3]==1);
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==SCR_PROCESS_BATTLE_SCRIPT)
					{
						// Calls Script() once per pass until scriptGroups_ is null or empty.
						Script();
						if(scriptGroups_==null || scriptGroups_.Size()==0)
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==SCR_CRASH_WAIT)
					{
						if(!CheckCrashUnit())
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==SCR_USE_AURA)
					{
						FieldUnit unit1=(FieldUnit)scriptArgument[0];
						unit1.fighter_.pilot_.UseAura(2);
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==SCR_ADD_AURAGAUGE)
					{
						FieldUnit unit1=(FieldUnit)scriptArgument[0];
						Character pilot=null;
						if(unit1!=null)
						{
							pilot=unit1.fighter_.pilot_;
						}
						// status[2] is given in hundredths, so 150 adds 1.5. A null unit passes a
						// null pilot.
						apdat_.AddAuraGauge(pilot,scriptStatus[2]/100f);
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==SCR_FUKIDASHI)
					{
						FieldUnit unit1=(FieldUnit)scriptArgument[0];
						// A status[3] of -1 selects the one-argument overload.
						if(scriptStatus[3]==-1)
						{
							unit1.SetFukidashi(scriptStatus[2]);
						}
						else
						{
							unit1.SetFukidashi(scriptStatus[2],scriptStatus[3]);
						}
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==SCR_OPENSEED)
					{
						// The phases run in order at passes 18, 20 and 25.
						FieldUnit unit1=(FieldUnit)scriptArgument[0];
						// Hatch: the unit in argument 0 is replaced by a creature picked from the
						// stage list, and argument 1 receives the new unit.
						AreaData area=field_.data_;
						FieldGroup enemy=groups_[1];
						if(scriptExecCount==0)
						{
							// Each stage row gives the creature id (-1 skips the row), a cap on
							// how many are alive in the enemy group, a cap on field_.creatureNum_,
							// and a flag that zeroes the weight. A creature must suit the enemy
							// area. Its creatureRatio_ weight doubles for attribute 8, is
							// quartered for attribute 10, and non-positive weights are left out.
							int[][] creature1=field_.stage_.GetCreatures();
							java.util.Vector creatureList=new java.util.Vector();
							for(int n=0;n<creature1.Length;n++)
							{
								int[] ls=creature1[n];
								if(ls[0]==-1)
								{
									continue;
								}
								int tx=ls[0];
								if(ls[2]!=-1)
								{
									if(field_.creatureNum_[tx]>=ls[2])
									{
										continue;
									}
								}
								if(ls[1]!=-1)
								{
									int count=0;
									for(int i=0;i<enemy.unitList_.Size();i++)
									{
										FieldUnit eu=(FieldUnit)enemy.unitList_.ElementAt(i);
										if(eu!=null && eu.fighter_.creature_!=null && eu.fighter_.creature_.id_==tx)
										{
											count++;
										}
									}
									if(count>=ls[1])
									{
										continue;
									}
								}
								data.CreatureData creature2=(data.CreatureData)apdat_.creatureData_[tx];
								if(!creature2.IsArea(enemy.area_))
								{
									continue;
								}
								int[] fromList={creature2.id_,creature2.strength_,field_.creatureRatio_[creature2.id_]};
								if(ls[3]==1)
								{
									fromList[2]=0;
								}
								if(creature2.attribute_==8)
								{
									fromList[2]*=2;
								}
								else if(creature2.attribute_==10)
								{
									fromList[2]/=4;
								}
								if(fromList[2]<=0)
								{
									continue;
								}
								creatureList.AddElement(fromList);
							}
							// Candidates are ordered by strength, strongest first, and only the
							// first three take part in the weighted draw.
							for(int n=0;n<creatureList.Size()-1;n++)
							{
								for(int i=creatureList.Size()-1;i>n;i--)
								{
									int[] left=(int[])creatureList.ElementAt(i-1);
									int[] right=(int[])creatureList.ElementAt(i);
									if(left[1]<right[1])
									{
										main.Util.ArrayChange(creatureList,i-1,i);
									}
								}
							}
							int limitCount=3;
							int worth=0;
							for(int n=0;n<creatureList.Size() && n<limitCount;n++)
							{
								int[] obj=(int[])creatureList.ElementAt(n);
								worth+=obj[2];
							}
							// Weighted draw: with weights 30, 10 and 20 the sum is 60. A roll of
							// 35 is not under 30 but is under 40, so the second candidate is
							// picked.
							int gacha=main.Util.Random(worth);
							worth=0;
							data.CreatureData creatureData=null;
							for(int n=0;n<creatureList.Size() && n<limitCount;n++)
							{
								int[] obj=(int[])creatureList.ElementAt(n);
								worth+=obj[2];
								if(gacha<worth)
								{
									creatureData=apdat_.creatureData_[obj[0]];
									break;
								}
							}
							// The pick is counted and kept in status[2] for count 20.
							field_.creatureNum_[creatureData.id_]++;
							scriptStatus[2]=creatureData.id_;
						}
						if(scriptExecCount==0)
						{
							unit1.token_.SetSilhouette(kairo.unity.ui.Graphics.GetColorOfRGB(0xff,0xff,0xff),20,new int[]{0,255},true);
						}
						if(scriptExecCount==18)
						{
							int[] target=GetEffectPosition(unit1);
							apdat_.AddEffectObject(GetRenderView(unit1),unit1.token_,347,target[0],target[1],target[2],target[3],4);
							apdat_.PlaySe(49);
							unit1.token_.silhouette_=false;
							unit1.token_.alpha_=0;
						}
						if(scriptExecCount==20)
						{
							data.CreatureData creatureData=(data.CreatureData)apdat_.creatureData_[scriptStatus[2]];
							Fighter fighter=new Fighter();
							fighter.Init(1,creatureData,unit1.fighter_.level_,100,enemy.area_!=2 && creatureData.IsFlying(),1);
							fighter.SetArea(enemy.area_);
							fighter.SetShockRange();
							fighter.SetShapeParts();
							if(fighter.GetArea()==2)
							{
								fighter.SetPosition(0,0,3000);
							}
							else if(fighter.IsFlying())
							{
								fighter.SetPosition(0,0,30);
								fighter.shockRange_[2]=15;
							}
							else
							{
								fighter.SetPosition(0,0,0);
							}
							int index=unit1.index_;
							unit1.fighter_.ChangeState(4);
							enemy.RemoveUnit(unit1);
							FieldUnit newEnemy=new FieldUnit();
							newEnemy.Init(2,fighter);
							enemy.SetFrontUnit(newEnemy,index);
							InitNewEnemyUnitToken(newEnemy);
							newEnemy.token_.scale_=newEnemy.battleTokenScale_/2;
							scriptArgument[1]=newEnemy;
							unit1.activeGauge_=9999;
							// The name takes a letter from creaturesCount_: a count of 0 gives A
							// and 1 gives B. The first of a kind then has its name set back to
							// null, so only later ones keep a letter.
							newEnemy.fighter_.name_=newEnemy.token_.name_=newEnemy.fighter_.creature_.name_+" "+(char)(65+creaturesCount_[newEnemy.fighter_.creature_.id_]);
							creaturesCount_[newEnemy.fighter_.creature_.id_]++;
							if(creaturesCount_[newEnemy.fighter_.creature_.id_]==1)
							{
								newEnemy.fighter_.name_=newEnemy.token_.name_=null;
							}
							if(newEnemy!=null && newEnemy.fighter_!=null && newEnemy.fighter_.creature_!=null)
							{
								newEnemy.fighter_.creature_.ChangeState(1);
							}
							newEnemy.token_.SetSilhouette(kairo.unity.ui.Graphics.GetColorOfRGB(0xff,0xff,0xff),3,new int[]{0xff,0},true);
						}
						if(scriptExecCount>20)
						{
							FieldUnit newEnemy=(FieldUnit)scriptArgument[1];
							// From count 21 the new token grows from half to full battle scale.
							newEnemy.token_.scale_=Graph.Easing(newEnemy.battleTokenScale_/2,newEnemy.battleTokenScale_,2,scriptExecCount-20,0);
						}
						if(scriptExecCount>=25)
						{
							FieldUnit newEnemy=(FieldUnit)scriptArgument[1];
							AddScriptMessage(LT("<co=60,100,200><0></co>が誕生した!!",newEnemy.GetName()),32);
							AddScriptMessageWait(25);
							SetActiveUnit(null);
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==32)
					{
						// Waits until the command box's first script id is -1.
						if(cmdBox_.GetFirstScriptId()==-1)
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if(scriptMode==SCR_STATUS_BOX)
					{
						FieldUnit unit1=(FieldUnit)scriptArgument[0];
						StatusBox statusBox=unit1.GetStatusBox();
						if(statusBox!=null)
						{
							statusBox.Effect(scriptStatus[2],null);
						}
						script_.RemoveElementAt(0);
						continue;
					}
					else if(scriptMode==SCR_PARALLEL_SCRIPT)
					{
						// Parallel run: argument 0 holds several queues. Each queue is run by a
						// recursive call with script_ swapped in, and emptied queues are dropped.
						// The finally block restores the outer queue, the insert index and the
						// parallel fields even if a queue throws. The entry is removed once every
						// inner queue is empty.
						java.util.Vector backupScript=script_;
						int backupIndex=insertScriptIndex_;
						java.util.Vector scripts=(java.util.Vector)scriptArgument[0];
						parallelScriptExecute_=true;
						parallelScriptExecuteArgument_=new object[]{script_,new JInteger(1)};
						try
						{
							for(int n=0;n<scripts.Size();n++)
							{
								script_=(java.util.Vector)scripts.ElementAt(n);
								ExecFieldScript();
								if(script_.Size()==0)
								{
									scripts.RemoveElementAt(n);
									n--;
								}
							}
						}
						finally
						{
							script_=backupScript;
							insertScriptIndex_=backupIndex;
							parallelScriptExecute_=false;
							parallelScriptExecuteArgument_=null;
						}
						if(scripts.Size()==0)
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					// Any mode that reaches this point is not finished. The entry stays at the
					// head and processing stops until the next call.
					break;
				}
				finally
				{
					insertScriptIndex_=-1;
				}
			}
		}
	}
}
