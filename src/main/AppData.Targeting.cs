/*
 * Adds application-wide game operations to AppData: building battle target maps, managing
 * characters, parts, items and shop goods, team rank and calendar ratios, and drawing gauges and
 * the turn counter. MakeTargetMap turns a skill, parts, creature action or item into a grid of
 * BattleTarget blocks, and GetValidTargets flattens that grid to the blocks that can be chosen.
 * ResetPumpkinShop rebuilds shop stock through AddShopGoods, whose importance flag decides which
 * goods survive the next reset. Most persistent state lives in save_.ints and save_.strs, so these
 * methods change saved data directly. DrawTurn advances field_.turnChangeFrame_ on each call, so
 * the turn animation is timed by how often it is drawn.
 */
using System;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using data;
using form;
using game;
using game.field;
using game.room;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/**
		 * <summary>バトル対象マップを作成する</summary>
		 */
		public BattleTarget[][] MakeTargetMap(FieldUnit unit, SkillData skill, Parts parts, int cactNo, ItemData item)
		{
			// cact stays null when cactNo is -1, so a creature action only takes part when a real
			// action index is given.
			int[] cact = null;
			if (cactNo != -1)
			{
				cact = unit.fighter_.creature_.actionData_[cactNo];
			}

			// Nothing to aim with, so an empty map is returned before unit or group are read.
			if (skill == null && parts == null && cact == null && item == null)
			{
				return new BattleTarget[0][];
			}

			// attackScope[0] selects the map shape handled below (0 single, 1 random, 4 all, 2 and
			// 3 row or column), and attackScope[1] is the pick count for the random case.
			int[] attackScope = Fighter.GetAttackScope(unit != null ? unit.fighter_ : null, parts, cact, skill);

			// Sources are applied in order parts, creature action, skill, so a later non -1 target
			// wins; for example parts target 1 with skill target 2 gives 2.
			int target = -1;
			bool forward = true;
			bool center = true;
			bool rear = true;

			// The three area flags start true and are narrowed first by the parts spec bytes, then
			// overridden one by one by any skill targetArea_ entry that is not -1.
			if (parts != null)
			{
				PartsData parts__ = parts.GetData();
				if (parts__.target_ != -1)
				{
					target = parts__.target_;
				}
				forward = parts__.speck_[16] == 1;
				center = parts__.speck_[17] == 1;
				rear = parts__.speck_[17] == 1;
			}
			if (cact != null)
			{
				if (cact[6] != -1)
				{
					target = cact[6];
				}
			}
			if (skill != null)
			{
				if (skill.target_ != -1)
				{
					target = skill.target_;
				}
				if (skill.targetArea_[0] != -1)
				{
					center = skill.targetArea_[0] == 1;
				}
				if (skill.targetArea_[2] != -1)
				{
					forward = skill.targetArea_[2] == 1;
				}
				if (skill.targetArea_[1] != -1)
				{
					rear = skill.targetArea_[1] == 1;
				}
			}

			FieldGroup group = null;

			// Targets 0, 1 and 3 aim at the unit's own group and target 2 at the group its group
			// points to through target_; any other value leaves group null and yields an empty
			// map.
			if (target == 0 || target == 1 || target == 3)
			{
				group = unit.group_;
			}
			else if (target == 2)
			{
				group = unit.group_.target_;
			}

			if (group == null)
			{
				return new BattleTarget[0][];
			}

			// Collects the units of the chosen group that exist at the front and stand in an
			// allowed area; every shape below is filled from this list.
			java.util.Vector _unitList = new java.util.Vector();
			for (int i = 0; i < group.units_.Length; i++)
			{
				FieldUnit unit__ = group.units_[i];
				if (unit__ == null || !unit__.IsExistFront())
				{
					continue;
				}

				int area = unit__.fighter_.GetArea();

				if (!forward)
				{
					if (area == 2) continue; //前列
				}
				if (!center)
				{
					if (area == 0) continue; //中列
				}
				if (!rear)
				{
					if (area == 1) continue; //後列
				}

				_unitList.AddElement(unit__);
			}

			BattleTarget[][] map = null;

			if (group == null)
			{
				BattleTarget @object = new BattleTarget(unit, unit.group_, skill, parts, cactNo, item, Language.LT("使用する"));
				@object.enable_ = true;
				map = new BattleTarget[][] { new BattleTarget[] { @object } };
			}
			else if (attackScope[0] == 0) //単体
			{
				// Target 0 in single scope aims only at the acting unit itself, as one block.
				if (target == 0)
				{
					BattleTarget targetBlock = new BattleTarget(unit, group, skill, parts, cactNo, item, unit);

					map = new BattleTarget[][] { new BattleTarget[] { targetBlock } };
				}
				else
				{
					// Builds a height by width grid of blocks, all disabled, and enables only
					// cells that receive a unit, so empty cells stay in the map but cannot be
					// picked.
					map = JTool.MakeArray<BattleTarget[][]>(new int[] { group.height_, group.width_ });
					for (int y = 0; y < map.Length; y++)
					{
						for (int x = 0; x < map[y].Length; x++)
						{
							map[y][x] = new BattleTarget(unit, group, skill, parts, cactNo, item);
							map[y][x].enable_ = false; //とりあえずfalse
						}
					}

					for (int i = 0; i < _unitList.Size(); i++)
					{
						FieldUnit unit__ = (FieldUnit)_unitList.ElementAt(i);
						// Indices are capped to the grid size so a unit placed beyond the group's
						// dimensions lands in the last row or column instead of outside the array.
						int y = ClampMax(unit__.GetYIndex(), map.Length - 1);
						int x = ClampMax(unit__.GetXIndex(), map[y].Length - 1);
						map[y][x].AddTagetUnit(unit__);
						map[y][x].mainTerget_ = unit__;

						// With target 3 the acting unit still occupies its cell but that cell is
						// left disabled, so it cannot aim at itself.
						if (!(target == 3 && unit__ == unit))
						{
							map[y][x].enable_ = true;
						}
					}
				}
			}
			else if (attackScope[0] == 1) //ランダム
			{
				BattleTarget targetBlock = new BattleTarget(unit, group, skill, parts, cactNo, item);
				for (int i = 0; i < _unitList.Size(); i++)
				{
					FieldUnit unit__ = (FieldUnit)_unitList.ElementAt(i);
					if (target == 3 && unit__ == unit) continue;

					targetBlock.AddTagetUnit(unit__);
				}
				targetBlock.name_ = Language.LT("全体");

				// When attackScope[1] is -1 or not below the candidate count, every candidate
				// stays in the block and no picking happens.
				int num = attackScope[1];
				if (num != -1 && num < targetBlock.units_.Size())
				{
					//ヘイトに従ってランダム抽出
					int[] ratios = new int[targetBlock.units_.Size()];
					for (int i = 0; i < targetBlock.units_.Size(); i++)
					{
						FieldUnit unit__ = (FieldUnit)targetBlock.units_.ElementAt(i);
						// Example: a target ratio of 0.004 gives 0.4, which becomes 1 after the
						// cast and the floor, so every candidate keeps a nonzero chance.
						ratios[i] = ClampMin(unit__.fighter_.GetTargetRatio(unit.fighter_) * 100, 1);//0だと入力出来ないので、強制で１にする
					}
					java.util.Vector _choiceList = new java.util.Vector();

					// Each pick zeroes the chosen weight, so the num picks are distinct; with five
					// candidates and num 2, two different units are taken.
					for (int i = 0; i < num; i++)
					{
						int r = Util.RandomChoice(ratios);
						ratios[r] = 0;
						_choiceList.AddElement(targetBlock.units_.ElementAt(r));
					}
					targetBlock.units_ = _choiceList;
					targetBlock.name_ = Language.LT("ランダムで <0>体", targetBlock.units_.Size());
				}

				map = new BattleTarget[][] { new BattleTarget[] { targetBlock } };
			}
			else if (attackScope[0] == 4) //全体
			{
				BattleTarget targetBlock = new BattleTarget(unit, group, skill, parts, cactNo, item);
				for (int i = 0; i < _unitList.Size(); i++)
				{
					FieldUnit unit__ = (FieldUnit)_unitList.ElementAt(i);
					if (target == 3 && unit__ == unit) continue;

					targetBlock.AddTagetUnit(unit__);
				}
				targetBlock.name_ = Language.LT("全体");

				map = new BattleTarget[][] { new BattleTarget[] { targetBlock } };
			}
			else if (attackScope[0] == 2 || attackScope[0] == 3)
			{
				// Scope 2 gives one block per row (height by 1) named top or bottom, and scope 3
				// one block per column (1 by width) named left or right; a single row or column is
				// named center.
				if (attackScope[0] == 2)
				{
					map = JTool.MakeArray<BattleTarget[][]>(new int[] { group.height_, 1 });
					for (int y = 0; y < group.height_; y++)
					{
						BattleTarget @object = map[y][0] = new BattleTarget(unit, group, skill, parts, cactNo, item);
						if (group.height_ == 1)
						{
							@object.name_ = Language.LT("中央の列");
						}
						else if (y == 0)
						{
							@object.name_ = Language.LT("上の列");
						}
						else
						{
							@object.name_ = Language.LT("下の列");
						}
					}
				}
				else
				{
					map = JTool.MakeArray<BattleTarget[][]>(new int[] { 1, group.width_ });
					for (int x = 0; x < group.width_; x++)
					{
						BattleTarget @object = map[0][x] = new BattleTarget(unit, group, skill, parts, cactNo, item);
						if (group.width_ == 1)
						{
							@object.name_ = Language.LT("中央の列");
						}
						else if (x == 0)
						{
							@object.name_ = Language.LT("左の列");
						}
						else
						{
							@object.name_ = Language.LT("右の列");
						}
					}
				}

				for (int i = 0; i < _unitList.Size(); i++)
				{
					FieldUnit unit__ = (FieldUnit)_unitList.ElementAt(i);
					if (target == 3 && unit__ == unit) continue;

					int index_x = unit__.GetXIndex();
					int index_y = unit__.GetYIndex();

					// Clamping maps each unit into its row or column block; for scope 2 with
					// height 2, a unit at x 3, y 1 goes to map[1][0] because the only column index
					// is 0.
					index_y = ClampMax(index_y, map.Length - 1);
					index_x = ClampMax(index_x, map[index_y].Length - 1);
					map[index_y][index_x].AddTagetUnit(unit__);
				}
			}

			// isEmpty is cleared by each block that holds units; a block failing a check marks
			// itself ng_ and sets isEmpty back to true.
			bool isEmpty = true;
			for (int y = 0; y < map.Length; y++)
			{
				for (int x = 0; x < map[y].Length; x++)
				{
					if (map[y][x].units_.Size() <= 0)
					{
						continue;
					}
					isEmpty = false;
					BattleTarget block = map[y][x];
					if (block != null && block.parts_ != null)
					{
						// Parts whose remaining uses are below what this block needs cannot be
						// fired at it.
						if (block.parts_.useNum_ < block.GetUseNum())
						{
							isEmpty = true;
							block.ng_ = true;
						}
					}

					if (block != null && block.skill_ != null)
					{
						// Skill 153 and items with flag 256 need the main target to have a
						// creature; without one the block is marked unusable.
						if (block.skill_.id_ == 153)
						{
							if (block.mainTerget_.fighter_.creature_ == null)
							{
								block.ng_ = isEmpty = true;
							}
						}
					}

					if (block != null && block.item_ != null)
					{
						if (block.item_.Check(256))
						{
							if (block.mainTerget_.fighter_.creature_ == null)
							{
								block.ng_ = isEmpty = true;
							}
						}
					}
				}
			}

			// When the scan ends with isEmpty set, the whole map is replaced by one "no target"
			// block.
			if (isEmpty)
			{
				BattleTarget @object = new BattleTarget(unit, group, skill, parts, cactNo, item, Language.LT("ﾀｰｹﾞｯﾄなし"));
				map = new BattleTarget[][] { new BattleTarget[] { @object } };
			}

			return map;
		}

		/**
		 * <summary>有効な索敵対象を取得する</summary>
		 */
		public BattleTarget[] GetValidTargets(BattleTarget[][] targets)
		{
			// Walks the grid row by row and keeps non-null blocks whose IsEnable holds, so the
			// result follows map order and is empty when nothing is enabled.
			java.util.Vector _validTargets = new java.util.Vector();

			for (int y = 0; y < targets.Length; y++)
			{
				for (int x = 0; x < targets[y].Length; x++)
				{
					BattleTarget block = targets[y][x];
					if (block != null)
					{
						if (block.IsEnable())
						{
							_validTargets.AddElement(block);
						}
					}
				}
			}

			BattleTarget[] target = new BattleTarget[_validTargets.Size()];
			for (int i = 0; i < target.Length; i++)
			{
				target[i] = (BattleTarget)_validTargets.ElementAt(i);
			}

			return target;
		}

		/**
		 * <summary>イベント実行時の通知</summary>
		 */
		public bool OnEffectEvent(Effect.Event evt)
		{
			// Only the form at index 0 is checked; events are passed on when it has id 4 and is a
			// BattleForm, and otherwise reported as not handled.
			FormManager fm = FormManager.GetInstance();
			FormBase form = fm.GetForm(0);

			if (form.GetId() == 4)
			{
				BattleForm bform = (BattleForm)form;
				return bform.OnEffectEvent(evt);
			}

			return false;
		}

		/**
		 * <summary>油断チェック</summary>
		 */
		public static bool CheckEnemyArea(int[][] enemies)
		{
			// Returns true when some area index from 0 to 2 fits every listed enemy; entries whose
			// first value is -1 are skipped, so a list of only -1 entries returns true at index 0.
			AppData data = GetInstance();
			for (int i = 0; i < 3; i++) //0:中 1:前 2:後
			{
				bool enable = true;
				for (int j = 0; j < enemies.Length; j++)
				{
					if (enemies[j][0] == -1) continue;
					// enemies[j][0] is used directly as an index into creatureData_.
					CreatureData creature = data.creatureData_[enemies[j][0]];
					if (!creature.IsArea(i))
					{
						enable = false;
						break;
					}
				}
				if (enable)
				{
					return true;
				}
			}
			return false;
		}

		/**
		 * <summary>キャラクター追加</summary>
		 */
		public void AddNewCharacter(Character chara)
		{
			// The array grows by one but never below 244. The new character always
			// takes the last index, and its id equals that index. Slots skipped by that padding
			// stay null.
			int newNum = characters_.Length + 1;
			if (newNum < 244)
			{
				newNum = 244;
			}
			Character[] newCharacters = new Character[newNum];
			JSystem.Arraycopy(characters_, 0, newCharacters, 0, characters_.Length);
			chara.id_ = newCharacters.Length - 1;
			newCharacters[chara.id_] = chara;
			characters_ = newCharacters;
		}

		/** 
		 * <summary>chara:リーダーキャラを取得する</summary>
		 */
		public Character GetLeader()
		{
			// The leader is slot 8 of characters_, reachable only once a save is loaded.
			if (save_ == null) return null;
			return characters_[8];
		}

		/** 
		 * <summary>弟子キャラを取得する</summary>
		 */
		public Character GetPupil()
		{
			// save_.ints[72] holds the pupil's index into characters_; an index past the array end
			// is reset to -1 in the save, so it also stays cleared on later calls.
			if (save_.ints[72] == -1) return null;
			if (save_.ints[72] >= characters_.Length)
			{
				save_.ints[72] = -1;
				return null;
			}
			return characters_[save_.ints[72]];
		}

		/**
		 * <summary>フィールド出撃中のファイター情報を取得する</summary>
		 */
		public Fighter GetFieldFighter(Character pilot)
		{
			FormManager fm = FormManager.GetInstance();
			FormBase form = fm.GetForm(0);
			// Fighters are looked up only while form 0 has id 3 or 4; otherwise null is returned.
			if (form.GetId() != 3 && form.GetId() != 4)
			{
				return null;
			}

			if (field_ == null || field_.groups_ == null)
			{
				return null;
			}

			for (int i = 0; i < field_.allUnitList_.Size(); i++)
			{
				FieldUnit unit = (FieldUnit)field_.allUnitList_.ElementAt(i);
				if (unit == null) continue;
				if (unit.fighter_ == null) continue;
				if (unit.fighter_.pilot_ == null) continue;
				// The pilot is matched by reference, and the first matching unit in allUnitList_
				// wins.
				if (unit.fighter_.pilot_ == pilot)
				{
					return unit.fighter_;
				}
			}

			return null;
		}

		/**
		 * <summary>エネルギーゲージを描画する</summary>
		 */
		public void DrawEnergyGauge(Graphics g, int x, int y, int width, int num, int max, int sub, int anchor)
		{
			int[] position = Graphics.GetAnchorPosition(x, y, width, 5, anchor);
			x = position[0];
			y = position[1];

			// num is clamped into 0..max before the fill width is computed, and a zero or negative
			// num forces a width of 0 so no fill is drawn.
			num = Clamp(num, 0, max);

			int width__ = 0;
			if (max > 0)
			{
				width__ = Graph.Easing(1, width - 2, max - 1, num - 1, 0);
				if (num <= 0)
				{
					width__ = 0;
				}
			}

			// Frames 0 and 2 of sprite group 56 are the two end caps at x and x + width - 1; frame
			// 1 is stretched over the width - 2 pixels between them, and frame 3 draws the fill
			// one pixel lower.
			resCom_.DrawSeb(g, x, y, 56, 0);
			resCom_.DrawSeb(g, x + width - 1, y, 56, 2);

			if (width - 2 > 0)
			{
				DrawSeb(g, x + 1, y, resCom_.seb[56],
					resCom_.img, 1,
					1000, 1000, width - 2, -1);
			}

			if (width__ > 0)
			{
				DrawSeb(g, x + 1, y + 1, resCom_.seb[56],
					resCom_.img, 3,
					1000, 1000, width__, -1);
			}
		}

		/**
		 * <summary>編成を解除する</summary>
		 */
		public void ResetFormation()
		{
			// Passing four nulls clears every battle team slot.
			ResetFormation(null, null, null, null);
		}

		/**
		 * <summary>編成を組む</summary>
		 */
		public void ResetFormation(Character p1, Character p2, Character p3, Character p4)
		{
			battleTeam_[0] = p1;
			battleTeam_[1] = p2;
			battleTeam_[2] = p3;
			battleTeam_[3] = p4;
		}

		/**
		 * <summary>パーツストックに追加する</summary>
		 */
		public void AddStockParts(Parts parts)
		{
			AddStockParts(parts, true);
		}

		/**
		 * <summary>パーツストックに追加する</summary>
		 */
		public void AddStockParts(Parts parts, bool acquire)
		{
			parts_.AddElement(parts);

			// Only acquisition sets the arms or parts flag in the save, switches each special
			// effect of the parts to state 1, and raises the owned count, capped at 999.
			if (acquire)
			{
				if (parts.IsArms())
				{
					save_.ints[35] = 1;
				}
				else if (parts.IsParts())
				{
					save_.ints[36] = 1;
				}

				for (int i = 0; i < parts.specialEffects_.Size(); i++)
				{
					int[] specialEffect = (int[])parts.specialEffects_.ElementAt(i);
					SpecialEffectData effect_ = specialEffectData_[specialEffect[0]];
					effect_.ChangeState(1);
				}
			}

			if (acquire)
			{
				PartsData pData = parts.GetData();
				pData.haveCount_ = ClampMax(pData.haveCount_ + 1, 999);
				if (parts.attribute_ == 1)
				{
					// Event 225 fires for parts with attribute 1 only when Check(4L) holds and the
					// event has not run before; any exception it throws is swallowed.
					if (Check(4L)
						&& CheckAlreadyEvent(225) == false)
					{
						try
						{
							ExecEvent(225, parts.GetName());
						}
						catch (Exception) { }//コンバート対策
					}
				}
			}

			//メダル情報を更新する
			if (updateStoreEnable_)
			{
				UpdateStore();
			}
		}

		/**
		 * <summary>パーツストックを減らす</summary>
		 */
		public void SubStockParts(Parts parts)
		{
			parts_.RemoveElement(parts);

			//メダル情報を更新する
			if (updateStoreEnable_)
			{
				UpdateStore();
			}
		}

		/**
		 * <summary>アイテムを個数を取得する</summary>
		 * <param name="itemId">アイテムID</param>
		 */
		public long GetStockItem(int itemId)
		{
			// Adds up the stock of every quality entry for this item id; an id outside itemTable_
			// is not guarded here, unlike in GetItem.
			long num = 0;
			for (int i = 0; i < itemTable_[itemId].Length; i++)
			{
				num += itemTable_[itemId][i].GetStock();
			}
			return num;
		}

		/**
		 * <summary>アイテムを個数を取得する</summary>
		 * <param name="itemId">アイテムID</param>
		 * <param name="quality">品質</param>
		 */
		public long GetStockItem(int itemId, int quality)
		{
			Item item = GetItem(itemId, quality);
			if (item != null)
			{
				return item.GetStock();
			}
			return 0;
		}

		/**
		 * <summary>アイテムを入手する</summary>
		 * <param name="itemId">アイテムID</param>
		 * <param name="stock">個数</param>
		 */
		public void AddStockItem(int itemId, long stock)
		{
			AddStockItem(itemId, 0, stock);
		}

		/**
		 * <summary>アイテムを入手する</summary>
		 * <param name="itemId">アイテムID</param>
		 * <param name="quality">品質</param>
		 * <param name="stock">個数</param>
		 */
		public void AddStockItem(int itemId, int quality, long stock)
		{
			// An unknown item id makes this a silent no-op, and negative amounts reduce stock,
			// which is how SubStockItem works.
			Item item = GetItem(itemId, quality);
			if (item != null)
			{
				item.AddStock(stock);
			}
		}

		/**
		 * <summary>アイテムを使用する</summary>
		 * <param name="itemId">アイテムID</param>
		 * <param name="stock">個数</param>
		 */
		public void SubStockItem(int itemId, long stock)
		{
			SubStockItem(itemId, 0, stock);
		}

		/**
		 * <summary>アイテムを使用する</summary>
		 * <param name="itemId">アイテムID</param>
		 * <param name="quality">品質</param>
		 * <param name="stock">個数</param>
		 */
		public void SubStockItem(int itemId, int quality, long stock)
		{
			AddStockItem(itemId, quality, -stock);
		}

		/**
		 * <summary>トライアル出現キャラを設定する</summary>
		 * <param name="guestChara">トライアル出現キャラ ※-1は誰も出現しない</param>
		 * <param name="reset">商品をリセットするフラグ</param>
		 */
		public void SetGuestChara(int guestChara, bool reset = true)
		{
			// The guest id is saved before any reset, and the medal items below are updated
			// whether or not reset is true.
			save_.ints[64] = guestChara;
			if (reset)
			{
				if (guestChara == 4)
				{
					ResetPumpkinShop();
				}
				else if (guestChara == 14)
				{
					// Picks three distinct slots from 0 to 7 by zeroing each chosen weight and
					// stores them comma-joined, for example "5,0,3".
					int[] slots = new int[8] { 100, 100, 100, 100, 100, 100, 100, 100 };
					save_.strs[1] = "";
					for (int i = 0; i < 3; i++)
					{
						int r = Util.RandomChoice(slots);
						if (save_.strs[1].Length > 0)
						{
							save_.strs[1] += ",";
						}
						save_.strs[1] += "" + r;
						slots[r] = 0;
					}
				}
				else if (guestChara == 19)
				{
					// For guest 19, save_.ints[85] is cleared only when save_.ints[136] was 1, and
					// save_.ints[136] is then cleared in every case.
					if (save_.ints[136] == 1)
					{
						save_.ints[85] = 0;
					}
					save_.ints[136] = 0;
				}
			}
			// Every medal item of relation type 3 that belongs to the new guest character is
			// marked found.
			foreach (ItemData item in itemDataTable_[9])
			{
				if (item.medalRelationData_ != null &&
					item.medalRelationData_.type_ == 3 &&
					item.medalRelationData_.GetChara().id_ == guestChara)
				{
					item.Find();
				}
			}
		}

		/**
		 * <summary>アイテムデータのインデックスを取得する</summary>
		 */
		public int GetItemIndex(int itemId, int quality)
		{
			//不正値対策
			if (itemId < 0 ||
				itemIndexTable_.Length <= itemId ||
				itemIndexTable_[itemId] == null)
			{
				return -1;
			}
			return itemIndexTable_[itemId][(int)quality];
		}

		/**
		 * <summary>アイテムデータのインデックスを取得する</summary>
		 */
		public int GetItemIndex(Item item)
		{
			if (item == null) return -1;
			return GetItemIndex(item.GetItemId(), item.GetQuality());
		}

		/**
		 * <summary>アイテムを取得する</summary>
		 */
		public Item GetItem(int itemId, int quality)
		{
			//不正値対策
			if (itemId < 0 ||
				itemTable_.Length <= itemId ||
				itemTable_[itemId] == null)
			{
				return null;
			}
			return itemTable_[itemId][quality];
		}

		/**
		 * <summary>かぼちゃショップを更新する</summary>
		 */
		public void ResetPumpkinShop()
		{
			// Seeding from the saved value and storing the next seed makes each reset reproducible
			// from the save; the generator is reseeded from the clock at the end so later random
			// calls are not fixed.
			Util.Randomize(save_.ints[66]);
			save_.ints[66] = Util.Random(int.MaxValue);
			//商品削除
			for (int j = shopGoods_.Size() - 1; j >= 0; j--)
			{
				DataPack pack = (DataPack)shopGoods_.ElementAt(j);
				int[] opt = pack.opt_;
				bool remain = false;

				if (opt != null)
				{
					if (1 < opt.Length && opt[1] == 1)
					{
						remain = true;
					}
				}

				if (remain == false)
				{
					shopGoods_.RemoveElementAt(j);
				}
			}

			//参加数に合わせて並び出すアイテムやパーツの数
			int preNum = save_.ints[24];
			int[] regularNums = new int[2] {
			Graph.Easing(250, 600, 20, preNum, 0),
			Graph.Easing(100, 250, 20, preNum, 0)
			};
			for (int i = 0; i < regularNums.Length; i++)
			{
				// Each value is a count in hundredths: 437 gives 4, plus one more when
				// Util.Random(100) is below 37.
				regularNums[i] = regularNums[i] / 100 + (Util.Random(100) < regularNums[i] % 100 ? 1 : 0);
			}
			//startup
			if (Util.Random(2) == 0)
			{
				ItemData data = RandomChoiceEgg(false, false, false);
				AddShopGoods(new DataPack(new Item(data)), 1);
			}
			else
			{
				ItemData data = RandomChoiceSeed(false, false);
				AddShopGoods(new DataPack(new Item(data)), 1);
			}
			int[][] pws = new int[2][] {
			new int[itemData_.Length],
			new int[partsData_.Length]
			};
			// Tracks the highest value separately for category 2 items and for all other items,
			// leaving out items that fail the sale checks or have flag 24.
			int itemMostValue = 0;
			int parttsMostValue = 0;
			for (int i = 0; i < itemData_.Length; i++)
			{
				ItemData data = itemData_[i];
				if (data == null || data.isSalePumpkin_ == false || data.state_ != 1)
				{
					continue;
				}

				//ガチャで取得できるやつは除外
				if (data.Check(24))
				{
					continue;
				}

				if (data.category_ == 2)
				{
					if (itemMostValue < data.GetValue(true))
					{
						itemMostValue = data.GetValue(true);
					}
				}
				else
				{
					if (parttsMostValue < data.GetValue(true))
					{
						parttsMostValue = data.GetValue(true);
					}
				}
			}

			for (int i = 0; i < itemData_.Length; i++)
			{
				ItemData data = itemData_[i];
				if (data != null && data.isSalePumpkin_ && data.state_ == 1)
				{
					int difference = 0;
					if (data.category_ == 2)
					{
						difference = itemMostValue - data.GetValue(true);
					}
					else
					{
						difference = parttsMostValue - data.GetValue(true);
					}
					pws[(int)PumpkinGoodsType.ITEM][i] = 100;
					for (int j = 0; j < difference; j++)
					{
						// Each point below the category maximum cuts the weight by 10 percent with
						// integer division; a difference of 2 gives 100, 90, 81.
						pws[(int)PumpkinGoodsType.ITEM][i] = pws[(int)PumpkinGoodsType.ITEM][i] * 90 / 100;
					}
				}
			}
			// Parts are weighted per category against the most valuable acquirable parts of that
			// category, losing 25 percent per point of difference: 100, 75, 56.
			for (int i = 0; i < partsCategoryData_.Length; i++)
			{
				int specialMostValue = 0;
				for (int j = 0; j < partsData_.Length; j++)
				{
					PartsData data = partsData_[j];
					if (data != null
						&& data.category_ == i
						&& data.isSalePumpkin_
						&& data.state_ == 1
						&& data.CheckAcquirePossible()
						&& specialMostValue < data.GetValue())
					{
						specialMostValue = data.GetValue();
					}
				}

				for (int j = 0; j < partsData_.Length; j++)
				{
					PartsData data = partsData_[j];
					if (data != null && data.category_ == i && data.isSalePumpkin_ &&
						data.state_ == 1 && data.CheckAcquirePossible())
					{
						int difference = specialMostValue - data.GetValue();
						pws[(int)PumpkinGoodsType.PARTS][j] = 100;
						for (int k = 0; k < difference; k++)
						{
							pws[(int)PumpkinGoodsType.PARTS][j] = pws[(int)PumpkinGoodsType.PARTS][j] * 75 / 100;
						}
					}
				}
			}
			//regular
			for (int i = 0; i < regularNums.Length; i++)
			{
				while (regularNums[i] > 0)
				{
					// pws[0] draws items and pws[1] parts; the code treats -1 as nothing left to
					// pick and stops that kind early.
					int r = Util.RandomChoice(pws[i]);
					if (r == -1)
					{
						break;
					}
					if (i == (int)PumpkinGoodsType.ITEM)
					{
						int goodsMax = 1;
						int difference = 0;
						if (itemData_[r].category_ == 2)
						{
							difference = itemMostValue - itemData_[r].GetValue(true);
						}
						else
						{
							difference = parttsMostValue - itemData_[r].GetValue(true);
						}
						// Cheaper items may appear as several copies: a difference of 0 allows 1,
						// 1 allows 2, more allows 3, and rare items are limited to 1; num is then
						// 1 plus a random value below that limit.
						if (difference <= 0)
						{
							goodsMax = 1;
						}
						else if (difference <= 1)
						{
							goodsMax = 2;
						}
						else
						{
							goodsMax = 3;
						}
						if (itemData_[r].rare_ > 0)
						{
							goodsMax = 1;
						}
						int num = 1 + Util.Random(goodsMax);
						for (int j = 0; j < num; j++)
						{
							Item item = new Item(itemData_[r]);
							item.SetRandomQuality(0);
							AddShopGoods(new DataPack(item), 1);
						}
					}
					else
					{
						Parts parts = new Parts();
						parts.Init(partsData_[r]);
						parts.SetRandomAttribute(-1, 80);
						parts.SetRandomQuality();
						//ダミー
					}
					// Zeroing the chosen weight keeps each goods entry from being drawn twice in
					// one reset.
					pws[i][r] = 0;
					regularNums[i]--;
				}
			}
			Util.Randomize(JSystem.CurrentTimeMillis());
		}

		/**
		 * <summary>ショップにアイテムを追加する</summary>
		 */
		public void AddShopGoods(DataPack goods)
		{
			AddShopGoods(goods, 1, false);
		}

		/**
		 * <summary>ショップにアイテムを追加する</summary>
		 */
		public void AddShopGoods(DataPack goods, int num)
		{
			AddShopGoods(goods, num, false);
		}

		/**
		 * <summary>ショップにアイテムを追加する</summary>
		 */
		public void AddShopGoods(DataPack goods, int num, bool important)
		{
			// Type 0 goods always carry a count of 1.
			if (goods.type_ == 0)
			{
				num = 1;
			}
			//同じ物はマージ
			if (goods.type_ == 10)
			{
				// Type 10 goods with the same item id and quality merge into the existing entry by
				// adding to its count; importance, once set, is kept.
				for (int i = 0; i < shopGoods_.Size(); i++)
				{
					DataPack pack = (DataPack)shopGoods_.ElementAt(i);
					if (pack.type_ != 10) continue;

					Item item1 = goods.GetItem();
					Item item2 = pack.GetItem();
					if (item1.GetItemId() == item2.GetItemId() &&
						item1.GetQuality() == item2.GetQuality())
					{
						pack.opt_[0] += num;
						if (important)
						{
							pack.opt_[1] = 1;
						}
						return;
					}
				}
			}
			// opt_ ends up holding the count and the importance flag read back by
			// ResetPumpkinShop; the list stores a new DataPack built from goods.
			goods.SetOption(num, important ? 1 : 0);
			shopGoods_.AddElement(new DataPack(goods));
		}

		/**
		 * <summary>ショップからアイテムを削除する</summary>
		 */
		public void DelShopGoods(DataPack goods)
		{
			DelShopGoods(goods, 1);
		}

		/**
		 * <summary>ショップからアイテムを削除する</summary>
		 */
		public void DelShopGoods(DataPack goods, int num)
		{
			for (int i = 0; i < shopGoods_.Size(); i++)
			{
				DataPack pack = (DataPack)shopGoods_.ElementAt(i);
				// Entries are matched by the reference in data_, not by item id; an entry is
				// removed when its count drops to 0 or below.
				if (pack.data_ != goods.data_) continue;

				pack.opt_[0] -= num;
				if (pack.opt_[0] <= 0)
				{
					shopGoods_.RemoveElementAt(i);
					break;
				}
			}
		}

		/**
		 * <summary>次のランクまでの必要経験値を取得する</summary>
		 */
		public int GetNextRankPoint()
		{
			//ランク見張り
			if (save_.ints[24] >= GetTeamRankMax()) return -1;
			return 10 + save_.ints[24] * 5;
		}

		/**
		 * <summary>チームランクの上限値を取得する</summary>
		 */
		public int GetTeamRankMax()
		{
			return 999;
		}

		/**
		 * <summary>ポイントを加算する</summary>
		 */
		public void AddRankPoint(int value)
		{
			// save_.ints[41] accumulates every value, negatives included, while a positive gain is
			// also stored in save_.ints[42] with save_.ints[43] set to 1.
			save_.ints[41] += value;
			if (value > 0)
			{
				save_.ints[42] = value;
				save_.ints[43] = 1;
			}
		}

		/**
		 * <summary>スカウトキャラ一覧を返す</summary>
		 */
		public Character[] GetMercenaries()
		{
			// Keeps members_ order, copying mercenaries into a new array.
			java.util.Vector mercenaryList = new java.util.Vector();
			for (int i = 0; i < members_.Size(); i++)
			{
				Character chara = (Character)members_.ElementAt(i);
				if (chara.IsMercenary())
				{
					mercenaryList.AddElement(chara);
				}
			}

			Character[] list = new Character[mercenaryList.Size()];
			for (int i = 0; i < list.Length; i++)
			{
				list[i] = (Character)mercenaryList.ElementAt(i);
			}
			return list;
		}

		/**
		 * <summary>スカウトキャラ人数</summary>
		 */
		public int GetMercenaryNum()
		{
			int num = 0;
			for (int i = 0; i < members_.Size(); i++)
			{
				Character chara = (Character)members_.ElementAt(i);
				if (chara != null && chara.IsMercenary())
				{
					num++;
				}
			}
			return num;
		}

		/**
		 * <summary>スカウトキャラ上限値を取得する</summary>
		 */
		public int GetMercenaryMax()
		{
			return 3;
		}

		/**
		 * <summary>飛行機の上限値を返す</summary>
		 */
		public int GetAirplaneMax()
		{
			return hangar_.GetFloorNum(1, true);
		}

		/**
		 * <summary>修理費比率（カレンダー機能）</summary>
		 */
		public int GetRevisePriceRatio()
		{
			// The ratios below are percentages where 100 applies when the calendar bonus is off.
			if (CheckCalendarBonus(1))
				return 70;
			return 100;
		}

		/**
		 * <summary>金額比率（カレンダー機能）</summary>
		 */
		public int GetRevisePurchaseRatio()
		{
			if (CheckCalendarBonus(0))
				return 200;
			return 100;
		}

		/**
		 * <summary>スタミナ比率（カレンダー機能）</summary>
		 */
		public int GetReviseStaminaRatio()
		{
			if (CheckCalendarBonus(2))
				return  50;
			return 100;
		}

		/**
		 * <summary>獲得経験値比率（カレンダー機能）</summary>
		 */
		public int GetReviseExpRatio()
		{
			if (CheckCalendarBonus(3))
				return 200;
			return 100;
		}

		/**
		 * <summary>獲得資金比率（カレンダー機能）</summary>
		 */
		public int GetReviseMoneyRatio()
		{
			if (CheckCalendarBonus(5))
				return 200;
			return 100;
		}

		/**
		 * <summary>ドロップ率比率（カレンダー機能）</summary>
		 */
		public int GetReviseDropRatio()
		{
			if (CheckCalendarBonus(4))
				return 200;
			return 100;
		}

		/**
		 * <summary>SP消費比率（カレンダー機能）</summary>
		 */
		public int GetReviseSkillPointRatio()
		{
			if (CheckCalendarBonus(6))
				return 80;
			return 100;
		}

		/**
		 * <summary>ターン数を描画する</summary>
		 */
		public void DrawTurn(Graphics g, int x, int y)
		{
			// The counter rolls while turnChangeFrame_ is below rollLeft (7) and the turn differs
			// from lastTurn_; otherwise it shows a still column.
			int turn = field_.GetTurn();
			int timeLimit = field_.GetTimeLimit();
			resField_.DrawSeb(g, x + 24, y + 3, 39);

			int x__ = x + 22;
			int rollY = y + 3;
			int rollWidth = 14;
			int rollLeft = 7;
			int rollTop = y + 1;
			int rollBottom = rollTop + 16;

			if (field_.turnChangeFrame_ < rollLeft && field_.lastTurn_ != turn)
			{
				int direction = turn - field_.lastTurn_;
				if (direction > 0)
				{
					direction = 1;
				}
				else
				{
					direction = -1;
				}
				int _frame = field_.turnChangeFrame_ + 1;
				// The easing starts from the full distance between old and new turn (14 pixels per
				// turn) less the old fractional offset, and the last frame snaps to the current
				// fractional offset.
				int padding = Graph.Easing((turn - field_.lastTurn_) * rollWidth
					- (field_.lastTurnDecimal_ / 25 + field_.lastTurnDecimal_ / 75), -1, rollLeft - 1, _frame, -60);
				if (_frame >= rollLeft)
				{//最後はクリチカル
					padding = -(field_.turnDecimal_ / 25 + field_.turnDecimal_ / 75);
				}

				rollY += padding;
				// Draws from the current turn back toward the last turn, one number every 14
				// pixels, in the direction of the change.
				for (int i = turn; i != field_.lastTurn_ - direction; i -= direction, rollY -= direction * rollWidth)
				{
					string str = "" + i;
					// Turns within the time limit use digit group 146 and later turns group 31.
					int group = i <= timeLimit ? 146 : 31;
					int[] seb = resCom_.seb[group].GetSprite(0, 0);
					int delta_t = 0;
					int delta_b = 0;

					// Clips each number to the 16-pixel window from rollTop: a number 4 pixels
					// above it gets delta_t 4 and a 4-pixel shorter source, and numbers fully
					// outside are skipped.
					if (rollY < rollTop)
					{
						delta_t = rollTop - rollY;
						delta_b -= delta_t;
					}
					if (rollY + seb[5] > rollBottom)
					{
						delta_b -= rollY + seb[5] - rollBottom;
					}

					if (delta_b + seb[5] <= 0 || delta_b > 0)
					{
						continue;
					}
					int x_ = x__ - seb[4];
					// Digits are drawn right to left, each moving x_ left by its width; str[j] -
					// 48 turns an ASCII digit into its sprite index.
					for (int j = str.Length - 1; j >= 0; j--)
					{
						seb = resCom_.seb[group].GetSprite(str[j] - 48, 0);
						g.DrawImage(
							resCom_.img[seb[1]],
							x_, rollY + delta_t,
							seb[2], seb[3] + delta_t,
							seb[4], seb[5] + delta_b
						);
						x_ -= seb[4];
					}
				}
			}
			else
			{
				//回転終了
				for (int i = -1; i <= 1; i++)
				{
					// The still view shows the previous, current and next turn, skipping numbers
					// below 1 or more than one past the time limit.
					int drawedTurn = turn + i;
					if (drawedTurn <= 0 || timeLimit + 1 < drawedTurn)
					{
						continue;
					}

					// turnDecimal_ shifts the column upward; for example 150 gives 150 / 25 + 150
					// / 75 = 8 pixels.
					int padding = field_.turnDecimal_ / 25 + field_.turnDecimal_ / 75;

					string str = "" + drawedTurn;
					int group = drawedTurn <= timeLimit ? 146 : 31;
					int[] seb = resCom_.seb[group].GetSprite(0, 0);
					int delta_t = 0;
					int delta_b = 0;
					int y_ = rollY + i * rollWidth - padding;

					if (y_ < rollTop)
					{
						delta_t = rollTop - y_;
						delta_b -= delta_t;
					}
					if (y_ + seb[5] > rollBottom)
					{
						delta_b -= y_ + seb[5] - rollBottom;
					}

					if (delta_b + seb[5] <= 0 || delta_b > 0)
					{
						continue;
					}
					int x_ = x__ - seb[4];
					for (int j = str.Length - 1; j >= 0; j--)
					{
						seb = resCom_.seb[group].GetSprite(str[j] - 48, 0);
						g.DrawImage(
							resCom_.img[seb[1]],
							x_, y_ + delta_t,
							seb[2], seb[3] + delta_t,
							seb[4], seb[5] + delta_b
						);
						x_ -= seb[4];
					}
				}
			}

			resCom_.DrawSeb(g, x + 25, y + 8, 147, 10);
			DrawNumImage(g, 147, timeLimit, x + 40, y + 8, 0, 4);

			int restTurn = timeLimit - field_.turn_;
			// The remaining-turn marker shows for frames 5 to 49 when 1 to 3 turns remain, bobbing
			// by one pixel every 5 frames until frame 40.
			if (field_.turnChangeFrame_ < 50 && 1 <= restTurn && restTurn <= 3)
			{
				int frame = field_.turnChangeFrame_ - 5;
				if (frame >= 0)
				{
					int y_ = y + 10;
					if (field_.turnChangeFrame_ < 40)
					{
						y_ -= ClampMin(frame - 5, 0) / 5 % 2;
					}
					resField_.DrawSeb(g,
						x + 36 + ClampMax(frame - 1, 0), y_,
						41, restTurn - 1);
				}
			}
			// Each draw advances the animation frame, capped at 100, so DrawTurn should run once
			// per frame.
			field_.turnChangeFrame_ = ClampMax(field_.turnChangeFrame_ + 1, 100);
		}

		/**
		 * <summary>ルームオブジェを誇張表示リストに追加する。</summary>
		 */
		public void AddRoomObjectEmphasis(RoomObject obj)
		{
			AddRoomObjectEmphasis(obj.scene_, obj.type_, obj.data_);
		}

		/**
		 * <summary>ルームオブジェを誇張表示リストに追加する。</summary>
		 */
		public void AddRoomObjectEmphasis(int scene, int type, DataPack data)
		{
			// Null data is accepted, while non-null data is recorded only for types 3, 1 and 10.
			if (data != null)
			{
				if (data.type_ != 3)
				{
					if (data.type_ != 1)
					{
						if (data.type_ != 10)
						{
							return;
						}
					}
				}
			}

			// Duplicates are skipped; each entry is stored as scene and type boxed as JInteger
			// plus the data.
			if (SearchRoomObjectEmphasis(scene, type, data) == -1)
			{
				roomObjectEmphasis_.AddElement(new object[]
				{
					new java.lang.JInteger(scene),
					new java.lang.JInteger(type),
					data
				});
			}
		}
	}
}
