/*
 * Prepares a battle scene and supplies the offscreen callbacks that draw it. Init first resets the
 * per-battle counters. When an arena team exists, it builds both groups from the player team and
 * the arena pilots. On a field it tops the enemy group up with random creatures. It then lays out
 * the enemy cell grid and the reinforcement slots, creates the viewports, gauges, turn order and
 * enemy names, and prerenders a full-screen buffer. The layout methods give the size and format of
 * each offscreen image. The render methods redraw the player and enemy command viewports, but only
 * while the battle state and activity allow it.
 */
using java.lang;
using java.util;

using kairo.unity.graphics;
using kairo.unity.graph;
using kairo.unity.ui;

using data;

using game;

using game.field;

using main.zext;

using main;

using Graphics = kairo.unity.ui.Graphics;
using Image = kairo.unity.ui.Image;

namespace form {

	public partial class BattleForm : MyFormBase {

		/// <summary>
		/// The order of steps matters: groups_ must be filled before the enemy top-up, the cell
		/// layout and the viewports, because each later step reads units from both groups.
		/// </summary>
		public override bool Init() {
			base.Init();

			// Seeds the shared random generator with the current time, so the random enemy draws
			// below differ from battle to battle.
			Util.Randomize(JSystem.CurrentTimeMillis());

			debugKeyCount_ = 0;
			loopCounter_ = 0;
			frame_ = 0;
			fadeType_ = -1;
			loopCounter_ = 0;
			frame_ = 0;
			viewChangeFadeIn_ = false;
			// field_ is cached here; the enemy top-up and the encounter counters further down run
			// only when it is non-null.
			field_ = apdat_.field_;

			activeUnit_ = null;

			reinforseMoveUnits_ = new Vector();
			reinforseStandUnits_ = new Vector();

			apdat_.bullets_ = new Vector();

			apdat_.auraGaugeUpCardInfo_ = null;

			apdat_.objects_.RemoveAllElements();

			lastGameWidth_ = view_.GetGameWidth();
			lastGameHeight_ = view_.GetGameHeight();

			fastMode_ = -1;

			fpsTotal_ = 0;
			fpsCount_ = 0;
			fpsTimeTotal_ = 0;
			fpsTimeCount_ = 0;

			bossReinforceCount_ = 0;
			bossReinforcePoint_ = 0;

			dropedSilverTool_ = false;

			shopCamera_ = null;
			// Keeps the first item that has flag 256 and is on shop sale; shopCamera_ stays null
			// when no item matches.
			foreach (ItemData item in apdat_.itemData_) {
				if (item != null && item.Check(256)) {
					if (item.shopSale_ && item != null) {
						shopCamera_ = item;
						break;
					}
				}
			}

			ResetViewSize();

			if (apdat_.battleArenaTeam_ != null) {
				apdat_.ReadyResource(true);
				for (int i = 0; i < apdat_.battleTeam_.Length; i++) {
					Character worker = apdat_.battleTeam_[i];
					if (worker == null)
						continue;
					if (worker.IsMercenary())
						++worker.sortieCount_;
				}

				groups_ = new FieldGroup[2];
				for (int i = 0; i < 2; i++) {
					FieldGroup group = groups_[i] = new FieldGroup();
					group.Init(apdat_.field_, null, i == 0 ? 0 : 1);
					group.area_ = 2;
					Character[] members = i == 0 ? apdat_.battleTeam_
							: apdat_.battleArenaTeam_.pilots_;
					for (int j = 0; j < members.Length; j++) {
						Character c = members[j];
						if (c == null || c.plane_ == null)
							continue;
						// Records each weapon slot's useMax_ before magazines are adjusted. After
						// adjustment the adjusted value moves to advUseMax_ and the recorded value
						// is restored, so a slot recorded at 4 and adjusted to 6 ends with useMax_
						// 4 and advUseMax_ 6.
						Parts[] mParts = c.plane_.parts_[1];
						int[] mNum = new int[mParts.Length];
						for (int k = 0; k < mParts.Length; k++) {
							if (mParts[k] != null) {
								mNum[k] = mParts[k].useMax_;
							}
						}
						// An overweight plane has its magazines adjusted before the Fighter is
						// built from it.
						if (c.plane_.IsWeightOver()) {
							c.plane_.AdjustAllMagazines();
						}
						Fighter fighter = new Fighter();
						fighter.Init(2,
								c.plane_,
								1,
								c,
								0,
								100,
								100,
								false,
								i == 0 ? 0 : 1);
						fighter.SetShapeParts();
						fighter.SetPosition(0, 0, 3000);

						c.plane_.AdjustAllMagazines();

						for (int k = 0; k < mParts.Length; k++) {
							if (mParts[k] == null) {
								continue;
							}
							mParts[k].advUseMax_ = mParts[k].useMax_;
							mParts[k].useMax_ = mNum[k];
						}

						// Refills every weapon slot's current ammo to GetUseMax() after the max
						// values were swapped above.
						for (int k = 0; k < c.plane_.parts_[1].Length; k++) {
							if (c.plane_.parts_[1][k] == null) {
								continue;
							}
							c.plane_.parts_[1][k].useNum_ = c.plane_.parts_[1][k].GetUseMax();
						}


						FieldUnit unit = new FieldUnit();
						unit.Init(i == 0 ? 0 : 2, fighter);

						// Arena opponents get ten times status 1, refilled to full. Their weapons
						// with at least 5 uses have use, current and advanced counts tripled, so a
						// slot of 5 becomes 15; slots under 5 keep their values.
						if (i == 1) {

							unit.fighter_.statusMax_[1] *= 10;
							unit.fighter_.status_[1] = unit.fighter_.statusMax_[1];

							for (int k = 0; k < unit.fighter_.airplane_.parts_[1].Length; k++) {
								Parts p = unit.fighter_.airplane_.parts_[1][k];

								if (p != null && p.useMax_ >= 5) {
									p.useMax_ *= 3;
									p.useNum_ *= 3;
									p.advUseMax_ *= 3;
								}
							}
						}
						group.SetFrontUnit(unit, j);

						// The first pilot in the opponent list becomes group 1's leader.
						if (i == 1 && j == 0) {
							group.leader_ = unit;
						}
					}
				}
				apdat_.field_.myGroup_ = groups_[0];
				// Each status box is bound to the player unit in the same slot; boxes past the end
				// of the unit array get no unit.
				for (int i = 0; i < apdat_.statusBox_.Length; i++) {
					apdat_.statusBox_[i] = new StatusBox(i);

					if (i < groups_[0].units_.Length) {
						apdat_.statusBox_[i]
								.SetUnit(groups_[0].units_[i]);
					} else {
						apdat_.statusBox_[i].SetUnit(null);
					}
				}
			}
			// g is the enemy group for the whole field block.
			FieldGroup g = groups_[1];
			if (field_ != null) {
				field_.battleCount_++;

				//enemy_increaseエンチャントアビリティ調整
				int revise = 0;
				// The wanted enemy count is the field's count plus the player group's increase,
				// clamped to at least 1, so 2 plus 1 gives 3. A script event's enemiesNum_
				// replaces it unless it is -1.
				int enemiesCount = main.AppData.ClampMin(
						field_.GetEnemiesNum(g.IsBoss())
								+ groups_[0].GetEnemyIncrease(), 1);

				//Scairoスクリプトに敵人数上書き
				if (g.battleScriptEvent_ != null
						&& g.battleScriptEvent_.enemiesNum_ != -1) {
					enemiesCount = g.battleScriptEvent_.enemiesNum_;
				}

				if (g.battleScriptEvent_ != null) {
					revise = g.battleScriptEvent_.enemyLevelOffset_;
				}

				int unitListSize = g.unitList_.Size();
				bool hasAnyPlayer = g.GetMainUnit() != null && g.GetMainUnit().fighter_.airplane_ != null; //絶対に敵以外の第1収容ユニットが存在する
				//敵人数 > ユニット数の場合は生成, 絶対に敵以外の第1収容ユニットが存在する場合は配備しない
				if (unitListSize < enemiesCount && !hasAnyPlayer) {
					// Creates only the missing enemies: with 3 wanted and 1 already placed, n is
					// 2.
					int n = enemiesCount - unitListSize;
					int lastNo = -1;
					// The leader's creature id is passed to MakeRandomEnemies as lastNo; it is -1
					// when there is no leader creature.
					if (g.GetLeader() != null
							&& g.GetLeader().fighter_.creature_ != null) {
						lastNo = g.GetLeader().fighter_.creature_.id_;
					}
					int[] val = field_.MakeRandomEnemies(g.area_, n, lastNo);
					Vector v = new Vector();
					for (int i = 0; i < val.Length; i++) {
						v.AddElement(apdat_.creatureData_[val[i]]);
					}

					// Draws candidates at random without replacement and stops when n reaches zero
					// or the candidates run out.
					while (n > 0 && v.Size() > 0) {
						int num = Util.Random(v.Size());
						CreatureData mon = (CreatureData) v.ElementAt(num);
						v.RemoveElementAt(num);
						n--;
						// The level comes from the quest when there is one, otherwise from the
						// stage; only a positive event offset is added.
						int level = 1;
						if (field_.quest_ != null) {
							level = field_.quest_.level_;
						} else {
							level = field_.stage_.GetLevel();
						}
						if (revise > 0) {
							level += revise;
						}
						Fighter fighter = new Fighter();
						fighter.Init(1, mon, level, 100,
								g.area_ != 2 && mon.IsFlying(), 1);
						fighter.SetArea(g.area_);
						fighter.SetShockRange();
						fighter.SetShapeParts();
						// Area 2 units sit at height 3000. Flying units sit at 30 with a vertical
						// shock range of 15. All others stand at 0.
						if (fighter.GetArea() == 2) {
							fighter.SetPosition(0, 0, 3000);
						} else if (fighter.IsFlying()) {
							fighter.SetPosition(0, 0, 30);
							fighter.shockRange_[2] = 15;
						} else {
							fighter.SetPosition(0, 0, 0);
						}
						FieldUnit unit = new FieldUnit();
						unit.Init(2, fighter);

						// Fills the first empty front slot; when every front slot is taken the
						// unit goes to the rear.
						num = -1;
						for (int i = 0; i < g.units_.Length; i++) {
							if (g.units_[i] != null)
								continue;
							num = i;
							break;
						}
						if (num == -1) {
							g.SetRearUnit(unit);
						} else {
							g.SetFrontUnit(unit, num);
						}
					}
				}
				//残りの配置済みユニットの初期化
				for (int no = 0; no < g.units_.Length; no++) {
					FieldUnit unit = g.units_[no];//指定場所の敵情報取り出し
					if (unit == null) {
						continue;
					}

					//エネミー以外は初期化をスキップする。
					//※以前はエネミーかを判定しておらず自機を拡張作業時に動かし
					//　てしまうとユニット初期化が行われて攻撃状態になったため判定を追加した
					if (unit.fighter_ == null
							|| unit.fighter_.creature_ == null) {
						continue;
					}

					unit.fighter_.creature_.ChangeState(1);
				}
				field_.randomEncount_++;
			}
			battleResult_ = -1;
			battleResultFrame_ = 0;

			groups_[0].target_ = groups_[1];
			groups_[1].target_ = groups_[0];

			apdat_.ClearEffect3D();
			apdat_.ClearEffectObjects();

			for (int i = 0; i < groups_.Length; i++) {
				for (int num = 0; num < groups_[i].units_.Length; num++) {
					FieldUnit unit = groups_[i].units_[num];
					if (unit == null) {
						continue;
					}
					unit.InitFukidashi();
				}
			}

			ZExtension.SetEnable(false);

			for (int i = 0; i < groups_[0].unitList_.Size(); i++) {
				FieldUnit u = (FieldUnit) groups_[0].unitList_.ElementAt(i);
				JSystem.Arraycopy(u.fighter_.GetDomainRect(), 0,
						u.battleMapRect_, 0, 4);
			}

			//引数指定先の戦闘相手グループ（初期化時点では常に敵）取得
			g = groups_[1];
			FieldUnit[] units = g.units_;

			//グループ全体を囲む矩形作成
			int xmin = int.MaxValue;
			int ymin = int.MaxValue;
			int xmax = int.MinValue;
			int ymax = int.MinValue;
			for (int i = 0; i < units.Length; i++) {
				if (units[i] == null) {
					continue;
				}
				int x = FieldUnit.GetXIndex(1, i);
				int y = FieldUnit.GetYIndex(1, i);
				if (xmin > x) {
					xmin = x;
				}
				if (xmax < x) {
					xmax = x;
				}
				if (ymin > y) {
					ymin = y;
				}
				if (ymax < y) {
					ymax = y;
				}
			}
			g.width_ = xmax - xmin + 1;
			g.height_ = ymax - ymin + 1;

			// Each of the cells stores its screen position in entries 0 and 1. The x value starts
			// two cells left of the view's right edge and is staggered by CELL_OFFSET per row.
			unitCells_ = JTool.MakeArray<int[][]>(new int[] { 4, 4 });
			for (int no = 0; no < unitCells_[1].Length; no++) {

				//座標値求める
				int x = FieldUnit
						.GetXIndex(1, no);
				int y = FieldUnit
						.GetYIndex(1, no);
				int px = VIEW_X + VIEW_W - CELL_W * 2 + x * CELL_W
						+ CELL_OFFSET * y;
				int py = VIEW_Y + CELL_H * y;

				// A group one column wide is shifted half a cell toward the middle. A group one
				// row high is treated the same way vertically. Otherwise row 0 moves down 5 and
				// row 1 moves up 10.
				if (g.width_ == 1) {
					if (x == 0) {
						px += CELL_W / 2;
					} else {
						px -= CELL_W / 2;
					}
				}
				if (g.height_ == 1) {
					if (y == 0) {
						py += CELL_H / 2;
					} else {
						py -= CELL_H / 2;
					}
				} else if (y == 0) {
					py += 5;
				} else {
					py -= 10;
				}

				int[] ps = unitCells_[no];
				ps[0] = px;
				ps[1] = py;
			}

			bool[][] reinforce = JTool.MakeArray<bool[][]>(new int[] { 2, 2 });
			for (int no = 0; no < reinforce.Length; no++) {
				for (int i = 0; i < reinforce[no].Length; i++) {
					// Cell index num is i*2+no, so reinforce[no][i] mirrors whether that enemy
					// cell is occupied; a full 2x2 footprint opens every slot.
					int num = i * 2 + no;
					if (units[num] != null) {
						reinforce[no][i] = true;
					}
				}
			}
			if (g.width_ == 2 && g.height_ == 2) {
				Util.ArrayInit(reinforce, true);
			}

			reinforceIndicies_ = new Vector();
			for (int i = 0; i < reinforce.Length; i++) {
				for (int j = 0; j < reinforce[i].Length; j++) {
					if (reinforce[i][j]) {
						// Each open slot is stored as a pair {j, i}.
						reinforceIndicies_
								.AddElement(new int[] { j, i });
					}
				}
			}

			for (int i = 0; i < (groups_[1].unitList_.Size()); i++) {
				FieldUnit unit = (FieldUnit) groups_[1].unitList_.ElementAt(i);
				this.InitNewEnemyUnitToken(unit);
			}

			ChangeState(0);

			// Six general viewports are created here and registered in apdat_.viewportList_
			// further down.
			viewportList_ = new Viewport[6];
			for (int no = 0; no < viewportList_.Length; no++) {
				viewportList_[no] = new Viewport(apdat_.field_);
			}

			ResetAllViewport();

			// Entry 0 is the player view, entry 1 the enemy view and entry 2 a full-screen view.
			// Camera height follows the first unit's area: 3000 for area 2, otherwise -20.
			commandView_ = new Viewport[3];
			for (int no = 0; no < 2; no++) {
				commandView_[no] = new Viewport(apdat_.field_);

				FieldUnit u = (FieldUnit) groups_[no].unitList_
						.FirstElement();
				if (u.fighter_.GetArea() == 2) {
					commandView_[no].Init(
							null,
							0,
							0,
							100,
							100, false,
							0, 0, 3000, 0, true);
				} else {
					commandView_[no].Init(
							null,
							0,
							0,
							100,
							100, false,
							0, 0, -20, 0, true);
				}

				if (no == 0) {
					commandView_[no].dir_ = 1;
				} else {
					commandView_[no].dir_ = 0;
				}
				// Scroll speed comes from the lowest move-speed revise in the group, scaled by
				// 8/100 and negated for the enemy side. Revises 50 and 25 give 25*8/100 = 2, so
				// the enemy view scrolls at -2.
				int num = 0;
				for (int i = 0; i < (groups_[no].unitList_.Size()); i++) {
					u = (FieldUnit) groups_[no].unitList_
							.ElementAt(i);
					int revise = u.fighter_.GetBattleMoveSpeedRevise();
					if (i == 0 || revise < num) {
						num = revise;
					}
				}
				num = num * 8 / 100;
				if (no == 1) {
					num = -num;
				}

				//ビューポートサイズ変更
				if (no == 0) {
					// The player view is narrowed to the left border and hidden. The enemy view
					// spans the game width above the command box.
					commandView_[no].SetViewportRect(VIEW_X, VIEW_Y,
							BORDERLEFT_WIDTH, VIEW_H);
					commandView_[no].SetVisible(false);
				} else {
					commandView_[no].SetViewportRect(VIEW_X, VIEW_Y,
							view_.GetGameWidth(), view_.GetGameHeight()
									- CMDBOX_HEIGHT - VIEW_Y);
				}
				commandView_[no].scrollSpeed_ = num;
			}
			commandView_[2] = new Viewport(apdat_.field_);
			commandView_[2].Init(null, 0, 0,
					100,
					100, false, 0, 0,
					0, 0, true);
			commandView_[2].SetViewportRect(0, 0, view_
					.GetGameWidth(), view_.GetGameHeight());
			//ビューポートのカメラ位置調整
			for (int no = 0; no < 2; no++) {
				// Raises each command camera by half of the height beyond 240; a game height of
				// 320 adds 40.
				commandView_[no].SetCamera(commandView_[no].camera_[0],
						commandView_[no].camera_[1],
						commandView_[no].camera_[2]
								+ (view_.GetGameHeight() - 240) / 2);
			}
			apdat_.viewportList_ = new Vector();
			for (int no = 0; no < viewportList_.Length; no++) {
				apdat_.viewportList_.AddElement(viewportList_[no]);
			}

			//グループ0とグループ1の順番に対して
			for (int no = 0; no < groups_.Length; no++) {
				g = groups_[no];
				for (int i = 0; i < (g.unitList_.Size()); i++) {
					FieldUnit unit = (FieldUnit) g.unitList_
							.ElementAt(i);
					if (unit == null) {
						continue;
					}

					// The active gauge starts at enchant 46's number as a percentage of 10000, so
					// 25 gives 2500.
					unit.activeGauge_ = 10000 * unit.fighter_.enchantPotence_[46]
							.GetNumber() / 100;

					Util.ArrayInit(unit.fighter_.enchantCount_, (byte) 0);
					unit.skipTurn_ = false;
					unit.turnCount_ = 0;

					//飛空艇適用
					if (unit.fighter_.airplane_ != null) {
						unit.fighter_.SetVapour(unit.fighter_.airplane_.GetData().Check(4));
					}

					//リロードパーツはリセット
					if (unit.fighter_.airplane_ != null) {
						Parts[] parts = unit.fighter_.airplane_.parts_[1];
						for (int j = 0; j < parts.Length; j++) {
							if (parts[j] != null) {
								parts[j].autoReload_ = 0;
							}
						}
					}

					unit.fighter_.lastArms_ = null;
					unit.fighter_.enchantFrame_ = 0;
					unit.fighter_.enchantSlideFrame_ = 0;
					// A unit that starts with enchants sets enchantFrame_ to 100.
					if (unit.fighter_.enchants_.Size() > 0) {
						unit.fighter_.enchantFrame_ = 100;
					}
					unit.Ready();
				}
			}
			// The turn base speed ends as the lowest status 3 value among the enemy units.
			field_.turnBaseSpeed_ = int.MaxValue;
			for (int i = 0; i < groups_[1].unitList_.Size(); i++) {
				FieldUnit u = (FieldUnit) groups_[1]
						.unitList_.ElementAt(i);
				int spd = u.fighter_.GetStatus(3);
				if (spd < field_.turnBaseSpeed_) {
					field_.turnBaseSpeed_ = spd;
				}
			}

			//戦闘開始メンバーの取得
			Vector v1 = new Vector();
			// Records the player units that are present at the front as the battle's starting
			// members.
			for (int i = 0; i < groups_[0].units_.Length; i++) {
				FieldUnit unit = groups_[0].units_[i];
				if (unit == null || !unit.IsExistFront()) {
					continue;
				}
				v1.AddElement(unit);
			}
			beginMembers_ = new FieldUnit[v1.Size()];
			for (int i = 0; i < beginMembers_.Length; i++) {
				beginMembers_[i] = (FieldUnit) v1.ElementAt(i);
			}

			//==============================
			//個体数を調べて個体名を付ける
			creaturesCount_ = new int[apdat_.creatureData_.Length];
			for (int no = 0; no < groups_[1].unitList_.Size(); no++) {
				FieldUnit u = (FieldUnit) groups_[1]
						.unitList_.ElementAt(no);
				if (u == null || u.fighter_.creature_ == null) {
					continue;
				}

				u.fighter_.name_ = u.token_.name_ = u.fighter_.creature_.name_
						+ " " + (char) ('A' + creaturesCount_[u.fighter_.creature_.id_]);
				creaturesCount_[u.fighter_.creature_.id_]++;
			}

			//1体のみなら個体名を消す
			for (int no = 0; no < groups_[1].unitList_.Size(); no++) {
				FieldUnit u = (FieldUnit) groups_[1]
						.unitList_.ElementAt(no);
				if (u != null && u.fighter_.creature_ != null
						&& creaturesCount_[u.fighter_.creature_.id_] == 1) {
					u.fighter_.name_ = u.token_.name_ = null;
				}
			}

			//ドロップアイテムのセット
			int dropItem = -1;
			// A quest drop item takes precedence over an event drop item. Here g is the last group
			// assigned by the loop above.
			if (g.battleScriptQuest_ != null && g.battleScriptQuest_.data_.dropItem_ != -1) {
				dropItem = g.battleScriptQuest_.data_.dropItem_;
			} else if (g.battleScriptEvent_ != null && g.battleScriptEvent_.item_ != -1) {
				dropItem = g.battleScriptEvent_.item_;
			}
			if (dropItem != -1) {
				// The drop flag goes to the leader, or to the main unit when there is no leader.
				FieldUnit leader = g.GetLeader();
				if (leader == null) {
					leader = g.GetMainUnit();
				}
				if (leader != null) {
					leader.isDropedItem_ = true;
				}
			}

			//移動モードする状態なら、移動モードする
			startMoveUnit_ = true;
			int moveCount = 0;
			// The opening move is cancelled when any enemy creature has flag 16 or when no enemy
			// has a positive move-speed revise.
			for (int i = 0; i < groups_[1].units_.Length; i++) {
				FieldUnit unit = groups_[1].units_[i];
				if (unit == null)
					continue;
				//ボス生成は固定で側面に出現させるように決めつける.
				if (unit.fighter_.creature_ != null
						&& unit.fighter_.creature_
						.Check(16)) {
					startMoveUnit_ = false;
				}
				//動けるものを数える
				if (unit.token_.GetBattleMoveSpeedRevise() > 0) {
					moveCount++;
				}
			}
			if (moveCount == 0) {
				startMoveUnit_ = false;
			}
			// Without the opening move, the enemy camera height is saved and its x is set to -150.
			if (!startMoveUnit_) {
				startCameraH_ = commandView_[1].camera_[2];
				commandView_[1].camera_[0] = -150f;
			}

			UpdateTurnOrder();

			showTurnObjects_ = true;
			pauseTurnObjects_ = false;
			turnObjects_ = new Vector();
			// Turn objects need turnObjects_ and the turn order computed just before.
			UpdateTurnObjects();

			cmdBox_ = CommandBox.GetInstance();
			cmdBox_.Init(1);
			cmdBox_.SetMode(4);

			imgBuffer_ = Image.CreateImage(view_.GetGameWidth(), view_
				.GetGameHeight(), Image.Format.ARGB8888_OPAQUE,
					Image.Filter.DEFAULT);
			// Draws the scene and all status boxes into imgBuffer_ once. Exceptions thrown while
			// drawing are caught, and the callback still returns true.
			Offscreen.Render(imgBuffer_,
					(graphics,  offscreen) => {
					try {
						_draw(graphics);
						for (int i = 0; i < apdat_.statusBox_.Length; i++) {
							StatusBox unit = apdat_.statusBox_[i];
							unit.Draw(graphics, 0, 0, 0, false, -1, false);
						}
					} catch (System.Exception) {
					}
					return true;
				});


			// Resets the special button and the touch card and recovery inputs for the new battle.
			SpecialButtonEnable = false;
			TouchCardReset = false;
			TouchRecovery = -1;

			return true;
		}

		/// <summary>
		/// The left image is FRIENDVIEW_RIGHT wide and VIEW_H high, opaque, with point filtering.
		/// </summary>
		private void GetLayoutLeft(out int width, out int height,
		out Image.Format format, out Image.Filter filterMode) {
			width = FRIENDVIEW_RIGHT;
			height = VIEW_H;
			format = Image.Format.ARGB8888_OPAQUE;
			filterMode = Image.Filter.POINT;
		}

		private bool DynamicRenderLeft(Graphics g, Offscreen offscreen) {
			// Nothing is drawn in states 8 and 5. Once the image has content, it is redrawn only
			// while the form is active.
			if (state_ == 8 || state_ == 5) {
				return false;
			}
			if (!offscreen.IsEmpty && !IsActive()) {
				return false;
			}
			RenderViewport(g, commandView_[0], 0, 0, false);
			return true;
		}

		private void GetLayoutEnemy(out int width, out int height,
		out Image.Format format, out Image.Filter filterMode) {
			width = BORDERRIGHT_WIDTH;
			height = VIEW_H;
			format = Image.Format.ARGB8888_OPAQUE;
			filterMode = Image.Filter.POINT;
		}

		private bool DynamicRenderEnemy(Graphics g, Offscreen offscreen) {
			if (state_ == 8 || state_ == 5) {
				return false;
			}
			if (!offscreen.IsEmpty && !IsActive()) {
				return false;
			}
			RenderViewport(g, commandView_[1], 0, 0, false);

			// Offsets the draw origin by the enemy camera x and by the part of the game width
			// outside the right border, and lifts it by VIEW_Y.
			int cx = (int) -commandView_[1].camera_[0]
					- (view_.GetGameWidth() - BORDERRIGHT_WIDTH); //見た目的にずらす 
			int cy = -VIEW_Y;
			apdat_.ClearZSortObjects(0);
			FieldGroup g1 = groups_[1];

			for (int index = 0; index < unitCells_.Length; index++) {
				// Occupied cells are drawn only outside state 0, using the render copy of each
				// fighter.
				if (g1.units_[index] != null && state_ != 0) {
					FieldUnit u = g1.units_[index];
					Fighter f = GetRenderFighter(u);
					int alpha = f.alpha_;
					// In state 7 a reinforcement standing in this cell fades in, with alpha eased
					// from 0 to 255 by its frame count.
					if (state_ == 7) {
						for (int no = 0; no < reinforseStandUnits_.Size(); no++) {
							int[] unitsd = (int[]) reinforseStandUnits_.ElementAt(no);
							if (unitsd[0] != index) {
								continue;
							}
							int count = unitsd[1];
							f.alpha_ = Graph.Easing(0, 255, 10, count, 0);
						}
					}
					int[] pos = GetBattleMapUnitPosition(u);
					if (pos != null) {
						f.SetPosition(pos[0], pos[1], pos[2]);
						f.shadowMode_ = 1;
						// While the real fighter is in state 2, its silhouette, alpha and
						// visibility are copied onto the render copy.
						if (u.fighter_.state_ == 2) {
							Fighter original = u.fighter_;
							f.silhouetteFrame_ = original.silhouetteFrame_;
							f.silhouetteLength_ = original.silhouetteLength_;
							f.silhouette_ = original.silhouette_;
							f.silhouetteColor_ = original.silhouetteColor_;
							f.silhouetteAlpha_ = original.silhouetteAlpha_;
							f.silhouetteBlend_ = original.silhouetteBlend_;
							f.alpha_ = original.alpha_;
							f.visible_ = original.visible_;
						}
						if (f.alpha_ > 0) {
							f.Render(cx, cy);
						}
						f.shadowMode_ = 0;
						// A pending speech bubble in position 0 is queued in z-sort layer 4, 700
						// above the fighter's front depth. Otherwise, in states 3 and 2, an
						// enchant marker slides in at the same depth.
						if (u.fukidashiNo_ != -1 && u.fukidashiPosition_ == 0 && f.IsVisible()) {
							int n4 = f.GetFrontDepth() + 600 + 100;
							pos = f.GetFukidashiPosition();
							apdat_.InsertGameObject(4, 0, -1, n4, 4, u.fukidashiNo_, cx + pos[0], cy + pos[1] - pos[2], 0, u.fukidashiTime_);
						} else if (state_ == 3 || state_ == 2) {
							Fighter fighter = u.fighter_;
							fighter.UpdateEnchantFukidashi();
							if (fighter.enchants_.Size() > 0) {
								int n5 = f.GetFrontDepth() + 600 + 100;
								pos = f.GetFukidashiPosition();
								apdat_.InsertGameObject(4, 33, apdat_.fighters_.IndexOf(f), n5, 0, fighter.enchantSlideFrame_ / 2, cx + pos[0], cy + pos[1] - pos[2] + 4 + Graph.Easing(5, 0, 5, fighter.enchantFrame_, 80), 0);
							}
						}
					}
					// Restores the alpha saved before the fade and copy steps.
					f.alpha_ = alpha;
				}
			}
			// The effect and z-sort passes run once, after every cell has been rendered.
			apdat_.RenderEffectObjects(commandView_[1], cx, cy);
			apdat_.DrawEffect3D(commandView_[1], cx, cy);
			apdat_.Zsort(0);
			apdat_.DrawZSortObjects(g, 0, false);
			apdat_.Zsort(4);
			apdat_.DrawZSortObjects(g, 4, false);

			return true;
		}

		/// <summary>
		/// The full-screen layout uses the game size with a direct ARGB format and point filtering.
		/// </summary>
		private void GetLayoutMethod(out int width, out int height,
						out Image.Format format, out Image.Filter filterMode) {
			width = view_.GetGameWidth();
			height = view_.GetGameHeight();
			format = Image.Format.ARGB_DIRECT8888;
			filterMode = Image.Filter.POINT;
		}
	}
}
