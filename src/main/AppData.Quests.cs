/*
 * Generates random quests and settles finished or abandoned quests. It also computes workshop
 * times from part and item changes, and formats and draws game time and airplanes. MakeRandomQuest
 * draws a parts prize and a material prize, picks one reward type, and then builds either a casual
 * quest or a creature-hunting quest (challenge or expedition) scaled to that prize's value.
 * GetTimeMillis adds the save's time offset to the clock whenever play is under way, and the
 * calendar helpers build on it. Several methods return shared result arrays or Vectors that the
 * next call overwrites.
 */
using System;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using java.io;
using java.util;
using java.lang;
using game;
using game.field;
using game.room;
using data;
using form;
using kairo.unity.graph;

namespace main {
	////////////////////////////////
	//AppData.cs
	////////////////////////////////
	public partial class AppData : SaveRecorder {

		//ランダムクエスト
		private Quest MakeRandomQuest(int questType) {
			// Builds one random quest of the given type, or returns null when no prize, target or
			// stage can be drawn.
			Quest quest = new Quest();
			quest.questType_ = questType;
			quest.Init();

			//クエスト選定
			DataPack prizeParts = null;//報酬：パーツ
			DataPack prizeMat = null;//報酬：クラフト素材

			//それぞれの抽選を行う
			for(int i = 0; i < 2; i++) {
				if(i == 0) {
					//パーツ
					PartsData prizePartsData = RandomChoiceParts(-1, false, false);
					if(prizePartsData == null) {
						continue;
					}
					Parts prizePartsTemp = new Parts(prizePartsData);
					prizePartsTemp.SetRandomQuality();
					prizePartsTemp.SetRandomAttribute(-1, 75);
					prizeParts = new DataPack(prizePartsTemp).SetOption(prizePartsData.GetValue());
				}
				else {
					//クラフト素材
					ItemData prizeMatData = RandomChoiceMaterial(false, false);
					if(prizeMatData == null) {
						continue;
					}
					Item prizeMatTemp = new Item(prizeMatData);
					prizeMatTemp.SetRandomQuality(0);
					prizeMat = new DataPack(prizeMatTemp).SetOption(prizeMatData.GetValue(true));
				}
			}

			//抽選
			int[] money_point_itemPer = { 0, 1, 2, 3 };
			// These are indices into typePercents and also the values that RandomChoice returns
			// for each reward type.
			int moneyPer   = money_point_itemPer[0];
			int pointPer   = money_point_itemPer[1];
			int itemPer    = money_point_itemPer[2];
			int partsPer   = money_point_itemPer[3];

			//各タイプ抽選率計算
			int[] typePercents = null;
			if(questType == QuestData.Q_CASUAL) {
				typePercents = new int[] {
					0,//報酬：コイン 0%
					40,//報酬：挑いーんと 40%
					20,//報酬：アイテム 20%
					20,//報酬：パーツ 20%
				};
			}
			else if(questType == QuestData.Q_CHALLENGE) {
				typePercents = new int[] {
					20,//報酬：コイン 20%
					40,//報酬：挑いーんと 40%
					20,//報酬：アイテム 20%
					 20,//報酬：パーツ 20%
				};
			}
			else if(questType == QuestData.Q_EXPEDITION) {
				 typePercents = new int[] {
					20,//報酬：コイン 20%
					40,//報酬：挑いーんと 40%
					20,//報酬：アイテム 20%
					20,//報酬：パーツ 20%
				};
			}

			//空の場合は除外する
			if(prizeParts == null) { typePercents[partsPer] = 0; }
			if(prizeMat == null) { typePercents[moneyPer] = typePercents[pointPer] = typePercents[itemPer] = 0; }

			//レア物抽選
			int type = Util.RandomChoice(typePercents);

			// A result of -1 means every weight was zero.
			if(type == -1) {
				//抽選失敗
				return null;
			}
			else {
				if(questType == QuestData.Q_CASUAL) {
					//クエストデータ収集
					Vector targetList = new Vector();//報告すべき素材がリストに入る
					//レアリティ別に仕分けしたリスト
					Vector[] targetListR = new Vector[15];
					for(int j = 0; j < targetListR.Length; j++) {
						targetListR[j] = new Vector();
					}

					ItemData prizeMatData = null;
					if(type == itemPer && prizeMat != null) {
						prizeMatData = prizeMat.GetItemData(true);
					}
					// Casual targets are category 2 items marked for random quests. They must pass
					// Check(4096), must not already be the target of another casual quest, and
					// must not be the prize material itself. They are also bucketed by
					// GetValue(true).
					for(int i = 0; i < itemData_.Length; i++) {
						ItemData item = itemData_[i];
						if(item == null) {
							continue;
						}
						if(item.category_ != 2) {
							continue;
						}
						if(!item.isCollectRandomQuest_) {
							continue;
						}

						//すでにクエスト化されていればターゲットから外す
						bool dupFlag = true;//対象フラグ
						for(int j = 0; j < questList_.Size(); j++) {
							Quest tempQuest = (Quest) questList_.ElementAt(j);
							if(tempQuest.questType_ != QuestData.Q_CASUAL) {
								continue;
							}
							if(tempQuest.questData_[0] != item.id_) {
								continue;
							}
							dupFlag = false;
							break;
						}
						if(!dupFlag) {
							continue;
						}

						//一通常フィールドで入手できない場合はターゲットから外す
						if(!item.Check(4096)) {
							continue;
						}
						//入手中の場合は対象外
						if(item == prizeMatData) {
							continue;
						}
						targetList.AddElement(item);
						int r = item.GetValue(true);
						if(0 <= r && r < targetListR.Length) {
							targetListR[r].AddElement(item);
						}
					}
					// At least 4 candidates are needed before a target is chosen.
					if(targetList.Size() < 4) {
						//収集アイテムが少ない場合は失敗
						return null;
					}

					int baseR = 0;
					if(type == partsPer) {
						baseR = prizeParts.opt_[0];
					}
					else {
						baseR = prizeMat.opt_[0];
					}

					Vector targetListR2 = new Vector();
					// Buckets are gathered from baseR downward until at least 4 items are
					// collected. Only if nothing at all is found does the search move upward from
					// baseR + 1 through bucket 9.
					for(int i = baseR; 0 <= i; i--) {
						//リストに報告アイテムを移動
						for(int j = 0; j < targetListR[i].Size(); j++) {
							targetListR2.AddElement(targetListR[i].ElementAt(j));
						}
						if(targetListR2.Size() >= 4) {
							break;
						}
					}
					if(targetListR2.Size() <= 0) {
						for(int i = baseR+1; i < 10; i++) {
							//リストに報告アイテムを移動
							for(int j = 0; j < targetListR[i].Size(); j++) {
								targetListR2.AddElement(targetListR[i].ElementAt(j));
							}
							if(targetListR2.Size() > 0) {
								break;
							}
						}
					}
					if(targetListR2.Size() == 0) {
						return null;
					}
					ItemData prizeItemData2 = (ItemData) targetListR2.ElementAt(Util.Random(targetListR2.Size()));
					int targetId = prizeItemData2.id_;
					// The base is 100, plus 75 for each value step the target lies below the
					// prize; the remainder is a percent chance of one extra unit. For example,
					// baseR 3 and target value 1 give 250, so there is a 50% chance of 3 units and
					// otherwise 2.
					int targetNum = 100 + ClampMin((baseR - prizeItemData2.GetValue(false)) * 75, 0);

					if(Util.Random(100) < (targetNum % 100)) {
						targetNum += 100;
					}
					targetNum /= 100;

					quest.questData_ = new int[] {
						targetId,//要求素材ID
						targetNum,//個数
					};

					if(type == partsPer) {
						Parts prizeParts2 = prizeParts.GetParts();
						quest.prizeItems_ = new int[] { //報酬：
							PackElements(prizeParts),//アイテムID
							1,//個数
						};
					}
					else if(type == itemPer) {
						Item prizeMatTemp = prizeMat.GetItem();
						// Graph.Easing gives the spread. An item with raise_ 0 gets 1 +
						// Random(n)/100 units, so n = 300 gives 1 to 3 units; any other item gets
						// 1.
						int prizeMatNum = Graph.Easing(300, 150, 10, prizeMatTemp.GetValue(), 0);
						int prizeMatNum2 = 1;

						if(prizeMatTemp.GetData().raise_ == 0) {
							prizeMatNum2 = 1 + Util.Random(prizeMatNum) / 100;
						}
						else {
							prizeMatNum2 = 1;
						}
						quest.prizeItems_ = new int[] { //報酬：
							PackElements(prizeMat),//アイテムID
							prizeMatNum2,//個数
						};
					}
					else if(type == moneyPer) {
						ItemData targetItem = itemData_[targetId];
						long prizeMoneyNum = RandomChoiceMoney();
						// The coin amount is scaled by 80 to 130 percent by target value, plus 10
						// percent per unit beyond the first, and then rounded down to a multiple
						// of 50. For example, 1000 coins at 110 percent gives 1100.
						long targetCoef = Graph.Easing(80, 130, 10, targetItem.GetValue(false), 0);//80～130%
						targetCoef += (targetNum - 1) * 10;//+0～30%
						prizeMoneyNum = (prizeMoneyNum * targetCoef / 100) / 50 * 50;
						quest.prizeItems_ = new int[] { //報酬：
							PackElements(new DataPack(itemTable_[0][0])),//アイテムID
							(int)prizeMoneyNum,//個数
						};
					}
					else if(type == pointPer) {
						ItemData targetItem = itemData_[targetId];
						long prizePointNum = RandomChoicePoint();

						// Points above one unit of perPoint are halved, and points above three
						// units are halved again. For example, with perPoint 10, a draw of 70
						// becomes 40 and then 35.
						long perPoint = 1 + targetItem.GetValue(false) * 1 * (100 + (targetNum - 1) * 25) / 100;
						if((perPoint * 1) < prizePointNum) {
							prizePointNum = (perPoint * 1) + ((prizePointNum - (perPoint * 1)) / 2);
						}
						if((perPoint * 3) < prizePointNum) {
							prizePointNum = (perPoint * 3) + ((prizePointNum - (perPoint * 3)) / 2);
						}

					  quest.prizeItems_ = new int[] { //報酬：
						  PackElements(new DataPack(itemTable_[10][0])),//アイテムID
						  (int)prizePointNum,//個数
					  };
					}
				}
				else if(questType == QuestData.Q_CHALLENGE || questType == QuestData.Q_EXPEDITION) {
					int baseR = 0;
					if(type == partsPer) {
						baseR = prizeParts.opt_[0];
					}
					else {
						baseR = prizeMat.opt_[0];
					}

					int[] targetWeights = new int[stageData_.Length];
					for(int i = 0; i < stageData_.Length; i++) {
						StageData stage = stageData_[i];
						if(stage == null || !stage.CheckRandomQuestPossible()) {
							continue;
						}

						// Every stage that passes CheckRandomQuestPossible starts at weight 100.
						// For expeditions, a stage gets weight 0 when an expedition quest is
						// already running in its area.
						targetWeights[i] = 100;

						if(questType == QuestData.Q_EXPEDITION) {
							//すでにエリアごとにクエストが進んでいるかチェック
							for(int j = 0; j < questList_.Size(); j++) {
								Quest tempQuest = (Quest) questList_.ElementAt(j);
								if(tempQuest.questType_ != QuestData.Q_EXPEDITION) {
									continue;
								}
								if(stageData_[tempQuest.questData_[0]].area_ == stage.area_) {
									targetWeights[i] = 0;
								}
							}
						}
					}

					int stageTemp = Util.RandomChoice(targetWeights);
					// When no stage has weight, stage row 0 is used.
					if(stageTemp == -1) {
						stageTemp = 0;
					}
					StageData stage2 = stageData_[stageTemp];
					AreaData area = areaData_[stage2.area_];

					//候補抽選
					Vector cList = new Vector();
					for(int i = 0; i < creatureData_.Length; i++) {
						CreatureData c = creatureData_[i];
						// Candidates are creatures that fail Check(512), pass Check(32) and have a
						// positive habitat ratio for the area. Rarity 1, 2 and 3 cut the weight to
						// 50, 25 and 5 percent.
						if(c == null || c.Check(512)) {
							continue;
						}
						if(!c.Check(32)) {
							continue;
						}
						int weight = c.GetHabitatRatio(area);
						if(weight <= 0) {
							continue;
						}
						if(c.rare_ == 1) {
							weight = weight * 50 / 100;
						}
						if(c.rare_ == 2) {
							weight = weight * 25 / 100;
						}
						if(c.rare_ == 3) {
							weight = weight * 5 / 100;
						}
						cList.AddElement(new int[] {
							i,//ID
							weight,//抽選ウエイト
						});
					}

					int baseLv = 4;//最低4
					// minLv is the upper level, eased from 4 toward 10 by the prize value, and
					// maxLv is two below it but never under 4. A drawn level gives num = minLv -
					// level + 1 slots, that is 1 to 3 creatures.
					int minLv = Graph.Easing(baseLv, 10, 9, (baseR - 1), 0);
					int maxLv = ClampMin(minLv - 2, baseLv);

					Vector resultList = new Vector();
					int tries = 0;
					while(true) {
						if(++tries > 1000) {
							//条件に合う生物がいない
							return null;
						}
						int level = maxLv + Util.Random(minLv - maxLv + 1);
						int num = minLv - level + 1;

						Vector[] levelResult = new Vector[num];
						for(int i = 0; i < num; i++) {
							// Slot i takes creatures whose strength equals the drawn level minus
							// i, with the level floored at 4. In a challenge, slot 0 skips
							// creatures that already lead another challenge quest.
							Vector localResult = levelResult[i] = new Vector();
							for(int j = 0; j < cList.Size(); j++) {
								int[] c = (int[]) cList.ElementAt(j);
								CreatureData creature = creatureData_[c[0]];
								if(creature.strength_ != level) {
									continue;
								}

								//すでにエリアボスがクエスト化されていたら抽選対象から外す
								bool flag = true;
								if(i == 0 && questType == QuestData.Q_CHALLENGE) {
									for(int j2 = 0; j2 < questList_.Size(); j2++) {
										Quest tempQuest = (Quest) questList_.ElementAt(j2);
										if(tempQuest.bossLeader_ == creature.id_ && tempQuest.questType_ == QuestData.Q_CHALLENGE) {
											flag = false;
											break;
										}
									}
								}
								if(flag) {
									localResult.AddElement(c);
								}
							}
							level = ClampMin(level - 1, baseLv);
						}

						resultList.RemoveAllElements();
						for(int i = 0; i < num; i++) {
							if(levelResult[i].Size() == 0) {
								continue;
							}
							int[] c = (int[]) levelResult[i].ElementAt(Util.Random(levelResult[i].Size()));

							// A random candidate in each slot is kept only with a chance equal to
							// its weight in percent. The attempt succeeds only when every slot is
							// filled, and after 1000 failed attempts the quest is abandoned.
							if(Util.Random(100) >= c[1]) {
								continue;
							}
							resultList.AddElement(creatureData_[c[0]]);
						}
						if(resultList.Size() >= num) {
							//必要な個数分を手に入れられたら終了
							break;
						}
					}

					quest.questData_ = new int[] {
						stage2.id_,
					};

					// boss_ is a 4x2 grid filled with -1, and only column 0 is set. The first
					// creature goes to row 2 and becomes bossLeader_, and the rest go to rows 0
					// and 3.
					int[] order = { 2, 0, 3, 1 };
					quest.boss_ = JTool.MakeArray<int[][]>(new int[] { 4, 2 });
					Util.ArrayInit(quest.boss_, -1);
					for(int i = 0; i < resultList.Size(); i++) {
						CreatureData creature = (CreatureData) resultList.ElementAt(i);
						quest.boss_[order[i]][0] = creature.id_;
						if(i == 0) {
							quest.bossLeader_ = creature.id_;
						}
					}

					int questLevel = (int) save_.ints[24];
					// The quest level is save_.ints[24] times 90 to 120 percent, plus -3 to +2.
					// For example, 20 gives 15 to 26. A result of 2 or below is replaced by a
					// random 1 to 3.
					questLevel = (questLevel * (90 + Util.Random(31)) / 100) + (Util.Random(6) - 3);
					if(questLevel <= 2) {
						questLevel = 1 + Util.Random(3);
					}
					quest.level_ = questLevel;

					if(type == partsPer) {
						Parts prizePartsTemp = prizeParts.GetParts();
						quest.prizeItems_ = new int[] {
							PackElements(prizeParts),
							1,
						};
					}
					else if(type == itemPer) {
						Item prizeMatTemp = prizeMat.GetItem();
						quest.prizeItems_ = new int[] {
							PackElements(prizeMat),
							1,
						};
					}
					else if(type == moneyPer) {
						long prizeMoneyNum = RandomChoiceMoney();
						int baseLvDiff = quest.level_ - (int) save_.ints[24];
						// The coin rate is 100 percent plus 10 per level above save_.ints[24].
						// Beyond 50 or 200 percent, the excess is halved, and the floor is 20. For
						// example, 8 levels below gives 20, which becomes 35.
						int targetCoef = 100 + baseLvDiff * 10;
						if(targetCoef < 50) {
							targetCoef = 50 + (targetCoef - 50) / 2;
						}
						if(targetCoef > 200) {
							targetCoef = 200 + (targetCoef - 200) / 2;
						}
						if(targetCoef < 20) {
							targetCoef = 20;
						}

						prizeMoneyNum = prizeMoneyNum * targetCoef / 100;
						// The amount is capped so the cast to int cannot overflow, and then
						// rounded down to a multiple of 50.
						prizeMoneyNum = (ClampMax(prizeMoneyNum, 0x3FFFFFFF) / 50) * 50;
						quest.prizeItems_ = new int[] {
							PackElements(new DataPack(itemTable_[0][0])),
							(int)prizeMoneyNum,
						};
					}
					else if(type == pointPer) {
						Item prizeMatTemp = prizeMat.GetItem();
						ItemData targetItem = prizeMatTemp.GetData();

						int targetNum = 1;
						long prizePointNum = RandomChoicePoint();
						// This uses the same halving curve as the casual branch, based on the
						// prize material's value with the count fixed at 1.
						long perPoint = 1 + prizeMatTemp.GetValue() * 1 * (100 + (targetNum - 1) * 25) / 100;
						if((perPoint * 1) < prizePointNum) {
							prizePointNum = (perPoint * 1) + ((prizePointNum - (perPoint * 1)) / 2);
						}
						if((perPoint * 3) < prizePointNum) {
							prizePointNum = (perPoint * 3) + ((prizePointNum - (perPoint * 3)) / 2);
						}
						quest.prizeItems_ = new int[] {
							PackElements(new DataPack(itemTable_[10][0])),
							(int)prizePointNum,
						};
					}
				}
			}
			return quest;
		}

		//クエストをクリア報告する
		public void CompleteQuest(Quest quest, bool wait) {
			// The client becomes the current character, which quest scripts and any delayed
			// remainder read from save_.ints[6].
			save_.ints[6] = quest.client_;
			// All event and script work is inside this try block. An exception skips only the
			// remaining events, so the state changes below always happen.
			try {
				string scriptArg = quest.GetScriptArgument();
				save_.ints[80]++;
				if(quest.questType_ == QuestData.Q_MERCENARY) {
					save_.ints[81]++;
				}
				if(quest.questType_ == QuestData.Q_CHALLENGE
				|| quest.questType_ == QuestData.Q_EXPEDITION
				|| quest.questType_ == QuestData.Q_MERCENARY)
				{
					//クエストクリア時のツリーガイド
					ExecEvent(113, quest.GetName());

					if(quest.data_.successScript_.Length > 0) {
						ExecuteScript(quest.data_.successScript_, true, scriptArg, null, 0);
					}
					else {
						ExecEvent(17, quest.GetName());
					}

					ExecEvent(119, scriptArg, new int[] {
						quest.id_,
					});

					//退場フラグを下げる
					if(quest.questType_ == QuestData.Q_MERCENARY) {
						Character chara = characters_[quest.GetChara()];
						chara.mercenaryLock_ = false;
					}
				}
				else if(quest.questType_ == QuestData.Q_CASUAL) {
					//クエストクリア時の取り決め
					if(quest.data_.successScript_.Length > 0) {
						ExecuteScript(quest.data_.successScript_, true, scriptArg, null, 0);
					}

					//クエストクリア時のツリーガイド
					if(quest.data_.Check(2)) {
						ExecEvent(113, quest.GetName());
					}

					ExecEvent(119, quest.GetName(), new int[] {
						quest.id_,
					});
				}
				else {
					//クエストクリア時の取り決め
					ExecuteScript(quest.data_.successScript_, true, quest.GetName(), null, 0);

					//クエストクリア時のツリーガイド
					if(quest.data_.Check(2)) {
						ExecEvent(113, quest.GetName());
					}

					ExecEvent(119, scriptArg, new int[] {
						quest.id_,
					});
				}
			}
			catch(Exception e) {
				//don't care
			}

			//状態カウント：クエスト完了
			TrialCountUp(5);

			// Random quests have no table row state to clear, so only fixed quests mark their
			// QuestData as cleared.
			quest.ChangeState(3);
			if(!quest.IsRandomQuest()) {
				quest.data_.ChangeState(QuestData.STATE_CLEAR);
			}
			questList_.RemoveElement(quest);

			save_.ints[57]++;
			// The random-quest flag is set once two quests have been completed.
			if(!Check(FLAG_QUEST_RANDOM) && save_.ints[57] >= 2) {
				save_.lngs[0] |= FLAG_QUEST_RANDOM;
			}
		}

		//クエストにあきらめたを報告する
		public void FailedQuest(Quest quest, bool wait) {
			save_.ints[6] = quest.client_;
			try {
				string scriptArg = quest.GetScriptArgument();

				if(wait) {
					Push(SubForm.MakeWait(5, 1));
				}
				ExecEvent(114, quest.GetName());
				if(quest.data_.failureScript_.Length > 0) {
					ExecuteScript(quest.data_.failureScript_, true, scriptArg, null, 0);
				}
				else if(quest.questType_ == QuestData.Q_CHALLENGE || quest.questType_ == QuestData.Q_EXPEDITION) {
					ExecEvent(122, quest.GetName());
				}
			}
			catch(Exception e) {
				//don't care
			}
			// The quest is reset to state 0 but stays in questList_.
			quest.ChangeState(0);
		}

		//パーツ改造時間計算
		public long GetAirplaneImproveTime(Airplane airplane, Vector oldEquipParts) {
			// Parts that were added and parts that were removed each add LaboTask work time;
			// unchanged parts cost nothing.
			Vector[] changedPartses = GetAirplaneImproveInfo(airplane, oldEquipParts);

			long time = 0;
			for(int i = 0; i < changedPartses[0].Size(); i++) {
				Parts parts = (Parts) changedPartses[0].ElementAt(i);
				time += LaboTask.GetWorkTime(airplane, parts, true);
			}
			for(int i = 0; i < changedPartses[1].Size(); i++) {
				Parts parts = (Parts) changedPartses[1].ElementAt(i);
				time += LaboTask.GetWorkTime(airplane, parts, false);
			}
			return time;
		}

		//機体パーツ入れ替え情報取得。戻り値は使い捨て前提でのインスタンスの使い回しなので注意
		public Vector[] GetAirplaneImproveInfo(Airplane airplane, Vector oldEquipParts) {
			// Both Vectors and the buffer are shared fields, so the result is valid only until the
			// next call. The buffer must be at least as long as both oldEquipParts and the slot
			// array.
			Vector[] changedPartses = getAirplaneImproveInfo_result;
			for(int i = 0; i < changedPartses.Length; i++) {
				changedPartses[i].RemoveAllElements();
			}
			// Parts are matched by reference, and each match is used only once. For example, slots
			// {A, A} against old {A} leaves one A as added.
			bool[] checkBuffer = getAirplaneImproveInfo_buffer;
			Util.ArrayInit(checkBuffer, false);

			//スロットパーツを上から走査して、外のベクタにもある場合は改造完了済みのはず
			for(int i = 0; i < airplane.parts_[0].Length; i++) {
				Parts parts1 = airplane.parts_[0][i];
				if(parts1 == null) {
					continue;
				}
				bool foundFlag = false;
				for(int j = 0; j < oldEquipParts.Size(); j++) {
					Parts parts2 = (Parts) oldEquipParts.ElementAt(j);
					if(checkBuffer[j] == false && parts1 == parts2) {
						checkBuffer[j] = true;//ベクタに同一のパーツがあっても1つしか相殺されないように
						foundFlag = true;
						break;
					}
				}
				if(!foundFlag) {
					changedPartses[0].AddElement(parts1);
				}
			}
			Util.ArrayInit(checkBuffer, false);
			//外のベクタを走査して、スロットにもある場合は改造完了済みのはず
			for(int i = 0; i < oldEquipParts.Size(); i++) {
				Parts parts1 = (Parts) oldEquipParts.ElementAt(i);
				if(parts1 == null) {
					continue;
				}
				bool foundFlag = false;
				for(int j = 0; j < airplane.parts_[0].Length; j++) {
					Parts parts2 = airplane.parts_[0][j];
					if(checkBuffer[j] == false && parts1 == parts2) {
						checkBuffer[j] = true;//スロットに同一のパーツがあっても1つしか相殺されないように
						foundFlag = true;
						break;
					}
				}
				if(!foundFlag) {
					changedPartses[1].AddElement(parts1);
				}
			}

			return changedPartses;
		}

		//整備時間を返す
		public long GetPartsReinforceTime(Parts parts, int[][] reinforceSlots) {
			long time = 0;
			for(int i = 0; i < reinforceSlots.Length; i++) {
				// Each slot row holds an index into items_ or -1, a rest flag, and a flag that is
				// passed to the removal time. Removal time is added when the current item differs
				// from the new one, and any chosen item adds attach time.
				if(reinforceSlots[i][1] == 1) {
					//休みフラグがONであれば何もしない
					continue;
				}

				int partsItemIndex = GetItemIndex(parts.reinforceSlot_[i].itemId_, parts.reinforceSlot_[i].quality_);
				int itemIndex = -1;
				if(reinforceSlots[i][0] != -1) {
					itemIndex = GetItemIndex(items_[reinforceSlots[i][0]]);
				}
				//パーツから除外されるアイテムが同じ種類でないとき時間加算
				if(partsItemIndex != -1 && partsItemIndex != itemIndex) {
					time += LaboTask.GetWorkTime(parts, items_[partsItemIndex], false, reinforceSlots[i][2] == 1);
				}
				//新たにアイテムが書かされて、除外されるアイテムがないとき
				if(itemIndex != -1) {
					time += LaboTask.GetWorkTime(parts, items_[itemIndex], true);
				}
			}
			return time;
		}

		//ポップアップフキダシ系
		public void DrawSideFukidashi(Graphics g, int x, int y, int width) {
			// The left cap is frame 0 at x, the middle frame 1 repeats from x + 8 across width -
			// 12, and frame 2 closes the right side. For example, width 100 puts the right cap at
			// x + 96.
			resCom_.DrawSeb(g, x, y, 91, 0);

			x += 8;
			width -= 12;

			//カラー
			DrawSebRepeat(g, resCom_, x, y, 91, 1, width);

			resCom_.DrawSeb(g, x + width, y, 91, 2);
		}

		//------------------------------
		//ゲーム風関数
		//------------------------------
		//ゲームの時間を取得する
		public static long GetTimeMillis() {
			AppData app = GetInstance();
			long time = ClockTime.GetTime();

			//プレイギングの場合は、そこからのオフセットを足す
			if(app.save_ != null) {
				FormManager fm = FormManager.GetInstance();
				FormBase form = fm.GetCurrentForm();
				// The saved offset in lngs[0x10] is added only outside the boot and title forms,
				// so those screens see plain clock time.
				if(form != app.frmBoot_ && form != app.frmTitle_) {
					time += (long) app.save_.lngs[0x10];
				}
			}
			return time;
		}
		//時間表記を変換する
		public static string GetTimeText(long time) {
			return GetTimeText(time, false);
		}
		public static string GetTimeText(long time, bool digital) {
			if(time < 0) { time = 0; }

			time /= 1000;

			string text = "";
			long second = time % 60;
			time /= 60;
			long minute = time % 60;
			time /= 60;
			long hour = time % 24;
			time /= 24;
			long day = time;

			// The digital form drops whole days and shows hh:mm:ss.
			if(digital) {
				return StringUtil.FormatString("" + hour, 2, '0') 
				+ ":" 
				+ StringUtil.FormatString("" + minute, 2, '0') 
				+ ":" 
				+ StringUtil.FormatString("" + second, 2, '0');
			}
			// Only the two largest non-zero units are shown, and a lower unit of zero is omitted.
			// For example, 90061000 ms is 1 day, 1 hour, 1 minute and 1 second, and shows as days
			// plus hours.
			if(day > 0) {
				text += Language.LT("Days", day);
				if(hour > 0) {
					text += Language.LT("Hours", hour);
				}
			}
			else if(hour > 0) {
				text += Language.LT("Hours", hour);
				if(minute > 0) {
					text+= Language.LT("Minutes", minute);
				}
			}
			else if(minute > 0) {
				text+= Language.LT("Minutes", minute);
				if(second > 0) {
					text += Language.LT("Seconds", second);
				}
			}
			else {
				text += Language.LT("Seconds", second);
			}

			return text;
		}
		//経過した時間を概算で表す
		public static string GetTimeTextUnit(long time) {
			return GetTimeTextUnit(time, false);
		}
		public static string GetTimeTextUnit(long time, bool useDay) {
			if(time < 0) { time = 0; }

			time /= 1000;
			if(time < 60) {
				return Language.LT("Seconds", time);
			}
			time /= 60;
			if(time < 60) {
				return Language.LT("Minutes", time);
			}
			time /= 60;
			// Hours are kept up to 99 by default, but with useDay only up to 24. For example, 30
			// hours shows as hours by default and as 1 day with useDay.
			if(useDay ? time <= 24 : time < 100) {
				return Language.LT("Hours", time);
			}
			time /= 24;
			return Language.LT("Days", time);
		}
		//時間のサイズを返す
		public static int[] GetTimeElements(long time) {
			if(time < 0) { time = 0; }

			// The shared result array is overwritten by the next call. Slot 0 holds milliseconds
			// and slot 4 whole days.
			int[] result = getTimeElements_result;

			//ms
			result[0] = (int) (time % 1000);
			time /= 1000;

			//秒
			result[1] = (int) (time % 60);
			time /= 60;
			//分
			result[2] = (int) (time % 60);
			time /= 60;
			//時間
			result[3] = (int) (time % 24);
			time /= 24;
			//日
			result[4] = (int) time;

			return result;
		}
		//カレンダーを取得する
		public int[] GetCalendar(int[] inAry = null, bool currentTimeZone = false) {
			return GetCalendar(inAry, GetTimeMillis(), currentTimeZone);
		}
		public int[] GetCalendar(long time, bool currentTimeZone = false) {
			return GetCalendar(null, time, currentTimeZone);
		}
		public int[] GetCalendar(int[] inAry, long time, bool currentTimeZone = false) {
			if(time < 0) { time = 0; }

			// The time zone name comes from sysSave_.strs[9].
			JTimeZone timeZone = JTimeZone.GetTimeZone((string) sysSave_.strs[9]);
			JCalendar calendar = JCalendar.GetInstance(timeZone);
			calendar.SetTime(new JDate(time));

			int year = calendar.Get(JCalendar.YEAR);
			// The month is stored one higher and the day of week one lower than JCalendar returns
			// them.
			int month = calendar.Get(JCalendar.MONTH) + 1;
			int day = calendar.Get(JCalendar.DAY_OF_MONTH);
			int dayOfWeek = calendar.Get(JCalendar.DAY_OF_WEEK) - 1;
			int hour = calendar.Get(JCalendar.HOUR_OF_DAY);
			int min = calendar.Get(JCalendar.MINUTE);
			int sec = calendar.Get(JCalendar.SECOND);
			int ms = calendar.Get(JCalendar.MILLISECOND);

			if(getCalendar_result == null) {
				getCalendar_result = new int[0x1 << 3];
			}
			if(inAry == null) {
				// Without a caller array, the shared eight-slot result is filled and returned.
				inAry = getCalendar_result;
			}
			inAry[0] = year;
			inAry[1] = month;
			inAry[2] = day;
			inAry[3] = dayOfWeek;
			inAry[4] = hour;
			inAry[5] = min;
			inAry[6] = sec;
			inAry[7] = ms;

			return inAry;
		}
		//カレンダー時間を取得する
		public long GetCalendarTime(int year, int month = 1, int day = 1, int hour = 0, int minute = 0, int second = 0, int ms = 0, bool currentTimeZone = false) {
			JTimeZone timeZone = JTimeZone.GetTimeZone((string) sysSave_.strs[9]);
			JCalendar calendar = JCalendar.GetInstance(timeZone);
			// The calendar starts from the current game time, and every field is then overwritten.
			calendar.SetTime(new JDate(AppData.GetTimeMillis()));

			calendar.Set(JCalendar.YEAR, year);
			calendar.Set(JCalendar.MONTH, month - 1);
			calendar.Set(JCalendar.DAY_OF_MONTH, day);
			calendar.Set(JCalendar.HOUR_OF_DAY, hour);
			calendar.Set(JCalendar.MINUTE, minute);
			calendar.Set(JCalendar.SECOND, second);
			calendar.Set(JCalendar.MILLISECOND, ms);

			return calendar.GetTimeInMillis();
		}
		//時間を数字画像で描画する×10
		public void DrawNumTime(Graphics g, int x, int y, long time) {
			DrawNumTime(g, x, y, time, 17);
		}
		public void DrawNumTime(Graphics g, int x, int y, long time, int anchor) {
			if(time < 0) { time = 0; }

			int stm = (int) (time / 1000L) % 60;
			int min = (int) (time / 60L / 1000L) % 60;
			int hor = (int) ((time / (60L * 60L * 1000L)));

			// Width is counted in 5-pixel digits. For example, 3725000 ms is 1:02:05, so the width
			// is 20 + 5 + 5 + 5 = 35.
			int num = 20;
			if(hor > 0 || min >= 10) {
				num += 5;//min:
			}
			if(hor > 0) {
				num += 5 + Util.GetNumFigures(hor) * 5;
			}

			int[] pos = Graphics.GetAnchorPosition(x, y, num, 8, anchor);
			x = pos[0];
			y = pos[1];

			if(hor > 0) {
				//時間あり
				DrawNumImage(g, 84, "", hor, ":", x, y, 0f, 0);
				x += Util.GetNumFigures(hor) * 5 + 5;
			}
			DrawNumImage(g, 84, (hor > 0 && min < 10) ? "0" : "", min, ":", x, y, 0f, 0);
			x += (StringEx.Length((hor > 0 && min < 10) ? "0" : "") + Util.GetNumFigures(min)) * 5 + 5;

			//秒（前ゼロあり）
			DrawNumImage(g, 84, (stm < 10) ? "0" : "", stm, "", x, y, 0f, 0);
		}
		//機体のリソース取得
		public string[][] GetAirplaneResourceFiles(AirplaneData airplane) {
			return GetAirplaneResourceFiles(airplane, airplane.color_);
		}
		public string[][] GetAirplaneResourceFiles(AirplaneData airplane, int color) {
			//パーツのsebファイルを列挙する
			Vector fileList = new Vector();
			Seb seb = airplane.GetSeb();
			for(int i = 0; i < seb.GetMaxFrame(); i++) {
				foreach(int[] sprite in seb.GetSprites(i)) {
					// Sprite ids of 100 and above refer to airplaneImageFiles_. The colour is
					// clamped to the last available variant, and duplicate file names are listed
					// once.
					if(sprite[1] < 100) {
						continue;
					}

					int id = sprite[1];
					if(airplaneImageFiles_[id] == null) {
						continue;
					}
					string fileName = airplaneImageFiles_[id][ClampMax(color, airplaneImageFiles_[id].Length - 1)];

					bool dupFlag = false;
					for(int j = 0; j < fileList.Size(); j++) {
						string[] path = (string[]) fileList.ElementAt(j);
						if(path[0] != fileName) {
							continue;
						}
						dupFlag = true;
						break;
					}
					if(dupFlag) {
						continue;
					}

					//ファイルを追加。第一階層であることを示す
					fileList.AddElement(new string[] { fileName });
				}

			}
			string[][] result = new string[fileList.Size()][];
			for(int i = 0; i < fileList.Size(); i++) {
				result[i] = (string[]) fileList.ElementAt(i);
			}
			return result;
		}
		//機体ダウンロードのメソッド
		public void UpdateAirplaneResource() {
			Fighter[] fighters = new Fighter[airplanes_.Size()];
			int index = 0;
			for(int i = 0; i < airplanes_.Size(); i++) {
				// Each owned airplane is wrapped in a Fighter set up with the same fixed arguments
				// as the array overload.
				fighters[index] = new Fighter();
				fighters[index].Init(2, (Airplane) airplanes_.ElementAt(i), 1, null, 0, 3, 100, false, 0);
				index++;
			}
			UpdateAirplaneResource(fighters);
		}
		public void UpdateAirplaneResource(Airplane[] airplanes) {
			Fighter[] fighters = new Fighter[airplanes.Length];
			for(int i = 0; i < fighters.Length; i++) {
				fighters[i] = new Fighter();
				fighters[i].Init(2, (Airplane) airplanes[i], 1, null, 0, 3, 100, false, 0);
			}
			UpdateAirplaneResource(fighters);
		}
		public void UpdateAirplaneResource(Fighter[] fighters) {
		}
		//機体描画
		public void DrawScaledAirplane(Graphics g, int x, int y, Airplane airplane, int shapePattern, int left, int top, int right, int bottom) {
			DrawScaledAirplane(g, x, y, airplane, shapePattern, left, top, right, bottom, false, 0);
		}
		public void DrawScaledAirplane(Graphics g, int x, int y, Airplane airplane, int shapePattern, int left, int top, int right, int bottom, bool shadow, int dir) {
			// The scale starts at 100 percent and is shrunk so each edge of the render rect fits
			// the bounds relative to x, y. For example, a rect left of -40 against a bound of -20
			// gives 50 percent.
			int per = 100;
			int[] rect = null;
			left -= x;
			right -= x;
			top -= y;
			bottom -= y;

			rect = Fighter.GetRenderRect(airplane.GetShapePattern(shapePattern), 2, 1, 0, (dir != 0));
			if(rect[0] * per / 100 < left) {
				per = JMath.Abs(left * 100 / rect[0]);
			}
			if((rect[0] + rect[2]) * per / 100 > right) {
				per = JMath.Abs(right * 100 / (rect[0] + rect[2]));
			}
			if(rect[1] * per / 100 < top) {
				per = JMath.Abs(top * 100 / rect[1]);
			}
			if((rect[1] + rect[3]) * per / 100 > bottom) {
				per = JMath.Abs(bottom * 100 / (rect[1] + rect[3]));
			}

			g.ClipRect(x + left, y + top, right - left, bottom - top, true);
			DrawAirplane(g, x, y, 0, 2, airplane, shapePattern, null, 3, per, shadow, dir, false);
			g.PopClip();
		}
		//スキルレベル描画
		public void DrawSkillLevel(Graphics g, float x, float y, SkillData skill, int level, int anchor = 17) {
			// Level 0 draws nothing; any other level is drawn with number image set 88.
			if(level == 0) {
				//何もなし
			}
			else {
				DrawNumImage(g, 88, level, x, y, 0, anchor);
			}
		}
		//ターゲットマップを作成する
		public BattleTarget[][] MakeTargetMap(FieldUnit unit, Parts parts) {
			// The shorter overloads pass null for the skill or parts and -1 for cactNo.
			return MakeTargetMap(unit, null, parts, -1, null);
		}
		public BattleTarget[][] MakeTargetMap(FieldUnit unit, SkillData skill, Parts parts) {
			return MakeTargetMap(unit, skill, parts, -1, null);
		}
		public BattleTarget[][] MakeTargetMap(FieldUnit unit, int cactNo) {
			return MakeTargetMap(unit, null, null, cactNo, null);
		}
	}
}
