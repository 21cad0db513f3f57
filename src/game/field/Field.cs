/*
 * Holds the state of one trip across a stage map. Init resets the turn counters and the creature
 * tables and always builds the background. Only with a stage, and not in background-only mode,
 * does it build the chip grid, the cell links, the enemy groups and then the dropped items, in
 * that order, because items avoid cells that already hold events or groups. Enemy picks use
 * creatureRatio_ weights fixed at Init, with per-creature caps from the stage list checked against
 * creatureNum_. Dispose clears the map, the groups and the background tables. The background
 * helpers twinkle the star table and list the SEB numbers to draw.
 */
namespace game.@field
{
    /// <summary>
    /// フィールド: one sortie into a stage. Holds the map (FieldChip grid), the groups on it,
    /// the turn count, the creature draw and the background tables that
    /// AppData.RenderZBackGround draws.
    /// </summary>
    public class Field
    {
        /// <summary> マップチップの大きさ（ピクセル） </summary>
        public const int CHIP_W = 32;
        public const int CHIP_H = 32;
        /// <summary> 制限ターン </summary>
        public const int TIME_LIMIT = 50;
        /// <summary> 1ターンの端数の最大 </summary>
        public const int TURN_DECIMAL_MAX = 100;
        /// <summary> 普通の戦闘の敵の最大数 </summary>
        public const int ENEMIES_MAX = 3;
        /// <summary> ボス戦の敵の数 </summary>
        public const int ENEMIES_BOSS = 3;
        /// <summary> 海の地形 </summary>
        public const int LANDFORM_MARINE = 1;
        /// <summary> 宇宙まで上がれる地形（星空と落雷がある） </summary>
        public const int LANDFORM_SPACE = 3;
        /// <summary> 星空の表の大きさ（20 ピクセルのます） </summary>
        public const int STARLIT_W = 16;
        public const int STARLIT_H = 16;
        /// <summary> 1ますの星の最大数 </summary>
        public const int STARLIT_STARS = 2;

        /// <summary> 地区 </summary>
        public data.AreaData data_;
        /// <summary> ステージ </summary>
        public data.StageData stage_;
        /// <summary> クエスト（なければ null） </summary>
        public Quest quest_;
        /// <summary> 地形 </summary>
        public int landform_;
        /// <summary> マップ [y][x] </summary>
        public FieldChip[][] mapchips_ = new FieldChip[0][];
        /// <summary> セルの一覧 </summary>
        public FieldChip[] cellList_ = new FieldChip[0];
        /// <summary> スタート位置 {x, y} </summary>
        public int[] startPoint_ = new int[2];
        /// <summary> ゴール </summary>
        public FieldChip goal_;
        /// <summary> 自分のグループ </summary>
        public FieldGroup myGroup_;
        /// <summary> フィールドにいる敵グループ（FieldGroup） </summary>
        public java.util.Vector groups_ = new java.util.Vector();
        /// <summary> ターン（1 から） </summary>
        public int turn_;
        /// <summary> ターンの端数（0..99） </summary>
        public int turnDecimal_;
        /// <summary> 表示用: 前のターンと端数、変わってからのフレーム </summary>
        public int lastTurn_;
        public int lastTurnDecimal_;
        /// <summary>
        /// Init starts this at 100 while PassageTurn sets it to 0. It counts the frames since the
        /// last turn change.
        /// </summary>
        public int turnChangeFrame_;
        /// <summary> 戦闘のターンの基準速度 </summary>
        public int turnBaseSpeed_;
        /// <summary> 戦闘回数 </summary>
        public int battleCount_;
        /// <summary> ランダムエンカウント回数 </summary>
        public int randomEncount_;
        /// <summary> クリーチャーごとの出現数 </summary>
        public int[] creatureNum_ = new int[0];
        /// <summary> クリーチャーごとの出現率 </summary>
        public int[] creatureRatio_ = new int[0];
        /// <summary> 星空 [y][x] = 星 {x, y, 基本フレーム, またたき} の並び </summary>
        public int[][][][] starlitSkyTable_;
        /// <summary> 背景の構造物（int[]） </summary>
        public java.util.Vector structureTable_ = new java.util.Vector();

        /// <summary>
        /// フィールドにいる全ユニット（自分のグループと敵グループ、前線と後列）
        /// </summary>
        public java.util.Vector allUnitList_
        {
            get
            {
                // The list is rebuilt on every read, with the player's units first and then each
                // enemy group in the order of groups_. Changing the returned list does not change
                // any group.
                java.util.Vector list = new java.util.Vector();
                AddUnits(list, myGroup_);
                for (int i = 0; i < groups_.Size(); i++)
                    AddUnits(list, (FieldGroup)groups_.ElementAt(i));
                return list;
            }
        }

        private static void AddUnits(java.util.Vector list, FieldGroup group)
        {
            if (group == null)
                return;
            for (int i = 0; i < group.unitList_.Size(); i++)
            {
                object unit = group.unitList_.ElementAt(i);
                // The Vector's IndexOf check keeps a unit listed once even when it sits in more
                // than one group.
                if (list.IndexOf(unit) == -1)
                    list.AddElement(unit);
            }
        }

        #region Init メソッド
        /// <summary>
        /// 初期化する
        /// </summary>
        /// <param name="area">地区</param>
        /// <param name="stage">ステージ</param>
        /// <param name="quest">クエスト（null可）</param>
        /// <param name="landform">地形</param>
        /// <param name="backgroundOnly">背景だけ作る（マップと敵は作らず、ステージの進み具合にも触れない）</param>
        public void Init(data.AreaData area, data.StageData stage, Quest quest, int landform, bool backgroundOnly)
        {
            main.AppData apdat = main.AppData.GetInstance();
            data_ = area;
            stage_ = stage;
            quest_ = quest;
            landform_ = landform;

            // Turns count from 1. lastTurn_ equal to turn_ means no change is pending for display.
            turn_ = lastTurn_ = 1;
            turnDecimal_ = lastTurnDecimal_ = 0;
            turnChangeFrame_ = 100;
            turnBaseSpeed_ = 100;
            battleCount_ = 0;
            randomEncount_ = 0;
            groups_ = new java.util.Vector();

            // The creature tables are indexed by creature id. A null creature entry keeps ratio 0,
            // so MakeRandomEnemies never picks it.
            int creatures = apdat.creatureData_ == null ? 0 : apdat.creatureData_.Length;
            creatureNum_ = new int[creatures];
            creatureRatio_ = new int[creatures];
            for (int i = 0; i < creatures; i++)
                if (apdat.creatureData_[i] != null)
                    creatureRatio_[i] = apdat.creatureData_[i].GetHabitatRatio(landform);

            // The background is built before the early return, so a background-only Init still
            // gets its stars.
            MakeBackground();

            // The old map is dropped first, so a background-only Init never keeps a previous
            // stage's chips.
            mapchips_ = new FieldChip[0][];
            cellList_ = new FieldChip[0];
            goal_ = null;
            if (backgroundOnly || stage == null)
                return;
            // MakeMap must come first, because PlaceDropItems reads cellList_ and the group_
            // values that MakeMap sets.
            MakeMap();
            PlaceDropItems();
        }

        /// <summary>
        /// 背景: 宇宙まで上がれる地形だけ星空を作る
        /// </summary>
        private void MakeBackground()
        {
            // In this class the structure table only ever starts empty here. The only table
            // generated is the star sky.
            structureTable_ = new java.util.Vector();
            starlitSkyTable_ = null;
            if (landform_ != LANDFORM_SPACE)
                return;
            starlitSkyTable_ = new int[STARLIT_H][][][];
            for (int y = 0; y < STARLIT_H; y++)
            {
                starlitSkyTable_[y] = new int[STARLIT_W][][];
                for (int x = 0; x < STARLIT_W; x++)
                {
                    int n = main.Util.Random(STARLIT_STARS + 1);
                    starlitSkyTable_[y][x] = new int[n][];
                    for (int i = 0; i < n; i++)
                        starlitSkyTable_[y][x][i] = new int[] { main.Util.Random(20), main.Util.Random(20), main.Util.Random(3) * 2, 0 };
                }
            }
        }

        /// <summary>
        /// ステージのマップからチップを作る
        /// </summary>
        private void MakeMap()
        {
            int[][][] src = stage_.mapchips_;
            // A stage with no map leaves the grid empty, and with it no cells, links, goal or
            // groups.
            if (src == null)
                return;
            mapchips_ = new FieldChip[src.Length][];
            java.util.Vector cells = new java.util.Vector();
            for (int y = 0; y < src.Length; y++)
            {
                mapchips_[y] = new FieldChip[src[y].Length];
                for (int x = 0; x < src[y].Length; x++)
                {
                    FieldChip chip = mapchips_[y][x] = new FieldChip(x, y, src[y][x]);
                    // A chip is uncovered when the stage's saved visibility table marks it
                    // non-zero. The bounds checks mean a missing or shorter table leaves those
                    // chips as the FieldChip constructor made them.
                    if (stage_.visibleMapChips_ != null && y < stage_.visibleMapChips_.Length
                        && x < stage_.visibleMapChips_[y].Length && stage_.visibleMapChips_[y][x] != 0)
                        chip.blind_ = 0;
                    // Cells are collected in row-major order, which later decides which goal wins
                    // and the order of enemy groups.
                    if (chip.IsCell())
                        cells.AddElement(chip);
                }
            }
            cellList_ = new FieldChip[cells.Size()];
            for (int i = 0; i < cellList_.Length; i++)
                cellList_[i] = (FieldChip)cells.ElementAt(i);

            // Links: a direction is open when the neighbouring chip is a cell or a way.
            int[][] direct = main.AppData.DIRECT1;
            for (int y = 0; y < mapchips_.Length; y++)
            {
                for (int x = 0; x < mapchips_[y].Length; x++)
                {
                    FieldChip chip = mapchips_[y][x];
                    if (!chip.IsCell() && !chip.IsWay())
                        continue;
                    java.util.Vector links = new java.util.Vector();
                    for (int d = 0; d < direct.Length; d++)
                    {
                        // Off-map neighbours come back null from GetChip, so the edges of the map
                        // stay closed. link_ holds indexes into DIRECT1, in that table's order.
                        FieldChip next = GetChip(x + direct[d][0], y + direct[d][1]);
                        if (next != null && (next.IsCell() || next.IsWay()))
                            links.AddElement(new java.lang.JInteger(d));
                    }
                    chip.link_ = main.Util.IntegerVectorToIntAry(links);
                }
            }

            for (int i = 0; i < cellList_.Length; i++)
            {
                FieldChip chip = cellList_[i];
                int eventId = chip.eventId_;
                if (eventId == FieldChip.EVENT_START)
                {
                    // The start cell is always visible, and it is written into the stage's saved
                    // visibility so it stays uncovered.
                    startPoint_[0] = chip.xi_;
                    startPoint_[1] = chip.yi_;
                    chip.blind_ = 0;
                    stage_.visibleMapChips_[chip.yi_][chip.xi_] = 1;
                }
                else if (eventId == FieldChip.EVENT_GOAL || eventId == FieldChip.EVENT_GOAL2)
                {
                    // If several cells are goals, the last one in cellList_ order becomes goal_.
                    goal_ = chip;
                    chip.quest_ = quest_;
                }
                else if (eventId == FieldChip.EVENT_RESCUE)
                {
                    chip.quest_ = quest_;
                }

                // Battle map events and the quest's boss wait on their chips.
                if (chip.GetEventId() >= FieldChip.EVENT_MAPEVENT)
                {
                    // Event ids at or above EVENT_MAPEVENT index mapEventData_ by their offset:
                    // EVENT_MAPEVENT + 2 reads entry 2. Only battle events get a group.
                    data.MapEventData mapEvent = main.AppData.GetInstance().mapEventData_[chip.eventId_ - FieldChip.EVENT_MAPEVENT];
                    if (mapEvent != null && mapEvent.IsBattle())
                        chip.group_ = MakeEnemyGroup(chip);
                }
                else if (chip == goal_ && quest_ != null && quest_.boss_ != null)
                {
                    chip.group_ = MakeEnemyGroup(chip);
                }
            }
        }

        /// <summary>
        /// 落ちているアイテム（StageData.dropItems_ の {アイテムの値, 最大数}）を空いたセルに置く
        /// </summary>
        private void PlaceDropItems()
        {
            main.AppData apdat = main.AppData.GetInstance();
            if (stage_.dropItems_ == null || stage_.appearDropItems_ == null)
                return;
            stage_.fieldDropItems_ = new java.util.Vector();
            java.util.Vector free = new java.util.Vector();
            for (int i = 0; i < cellList_.Length; i++)
                if (cellList_[i].eventId_ == FieldChip.EVENT_NONE && cellList_[i].group_ == null)
                    free.AddElement(cellList_[i]);
            for (int i = 0; i < stage_.dropItems_.Length && i < stage_.appearDropItems_.Length; i++)
            {
                int[] row = stage_.dropItems_[i];
                if (row == null || row.Length < 2)
                    continue;
                // appearDropItems_ lives on the stage and counts what has already appeared, so
                // repeated sorties only add items up to the maximum. With a maximum of 3 and 1
                // already appeared, at most 2 more are placed, limited by the free cells.
                while (stage_.appearDropItems_[i] < row[1] && free.Size() > 0)
                {
                    int n = main.Util.Random(free.Size());
                    FieldChip chip = (FieldChip)free.ElementAt(n);
                    // Each chosen cell leaves the free list, so no two items share a cell.
                    free.RemoveElementAt(n);
                    DataPack pack = apdat.UnpackElements(row[0], 0, stage_.GetAttribute());
                    if (pack == null)
                        break;
                    chip.fieldDropItem_ = pack;
                    // The cell becomes a lock box event holding the unpacked item, and the pack is
                    // also listed on the stage.
                    chip.eventId_ = FieldChip.EVENT_LOCKBOX;
                    stage_.fieldDropItems_.AddElement(pack);
                    stage_.appearDropItems_[i]++;
                }
            }
        }
        #endregion

        /// <summary>
        /// 片付ける: drops the map, the groups and the background tables
        /// </summary>
        public void Dispose()
        {
            // The cells' group links are cleared before the arrays are dropped. stage_, data_ and
            // quest_ are kept.
            for (int i = 0; i < cellList_.Length; i++)
                cellList_[i].group_ = null;
            mapchips_ = new FieldChip[0][];
            cellList_ = new FieldChip[0];
            goal_ = null;
            groups_.RemoveAllElements();
            myGroup_ = null;
            starlitSkyTable_ = null;
            structureTable_.RemoveAllElements();
        }

        #region マップ
        /// <summary>
        /// チップ（範囲外は null）
        /// </summary>
        public FieldChip GetChip(int xi, int yi)
        {
            // Rows are checked one by one because each row keeps its own length from the stage
            // map.
            if (yi < 0 || yi >= mapchips_.Length || xi < 0 || xi >= mapchips_[yi].Length)
                return null;
            return mapchips_[yi][xi];
        }

        /// <summary>
        /// チップの中心のピクセル座標
        /// </summary>
        public static int[] GetCellCenter(int xi, int yi)
        {
            // For example, chip (2, 3) has its centre at pixel (80, 112).
            return new int[] { xi * CHIP_W + CHIP_W / 2, yi * CHIP_H + CHIP_H / 2 };
        }

        /// <summary>
        /// ピクセル座標のあるチップの位置
        /// </summary>
        public static int[] GetCellLocation(int x, int y)
        {
            return new int[] { FloorDiv(x, CHIP_W), FloorDiv(y, CHIP_H) };
        }

        private static int FloorDiv(int a, int b)
        {
            // C# division truncates toward zero, so a negative value with a remainder is stepped
            // down once. For example, -1 / 32 gives 0, and that becomes -1, the chip to the left.
            int q = a / b;
            if (a % b != 0 && a < 0)
                q--;
            return q;
        }

        /// <summary>
        /// 街
        /// </summary>
        public data.TownData GetTown()
        {
            // The stage's town is preferred, and the area's town is used only when there is no
            // stage.
            if (stage_ != null)
                return stage_.GetTown();
            return data_ == null ? null : data_.GetTown();
        }

        /// <summary>
        /// 地上の戦闘エリア（0:陸 1:海）
        /// </summary>
        public int GetGroundArea()
        {
            return landform_ == LANDFORM_MARINE ? 1 : 0;
        }
        #endregion

        #region ターン
        public int GetTurn()
        {
            return turn_;
        }

        public int GetTimeLimit()
        {
            return TIME_LIMIT;
        }

        /// <summary>
        /// ターンを進める
        /// </summary>
        /// <returns>制限ターン以内か（false は時間切れ）</returns>
        public bool PassageTurn()
        {
            lastTurn_ = turn_;
            lastTurnDecimal_ = turnDecimal_;
            turn_++;
            turnDecimal_ = 0;
            turnChangeFrame_ = 0;
            // With the limit of 50, moving from turn 50 to 51 returns false, so turns 1 to 50 are
            // playable. The fraction of the turn is cleared on every pass.
            return turn_ <= GetTimeLimit();
        }
        #endregion

        #region 敵
        /// <summary>
        /// 1回の戦闘の敵の数
        /// </summary>
        public int GetEnemiesNum(bool boss)
        {
            if (boss)
                return ENEMIES_BOSS;
            return 1 + main.Util.Random(ENEMIES_MAX);
        }

        /// <summary>
        /// ステージのクリーチャーから num 体を出現率で選ぶ. Creatures at their field cap, of
        /// another area, or the leader's own kind are left out; fewer ids come back when no
        /// creature qualifies.
        /// </summary>
        public int[] MakeRandomEnemies(int area, int num, int leaderId)
        {
            main.AppData apdat = main.AppData.GetInstance();
            java.util.Vector candidates = new java.util.Vector();
            int[][] creatures = stage_ == null ? new int[0][] : stage_.GetCreatures();
            for (int i = 0; i < creatures.Length; i++)
            {
                int[] ls = creatures[i];
                int id = ls[0];
                // Row values used here: index 0 is the creature id (-1 skips the row), index 2 is
                // a field cap checked against creatureNum_ (-1 means no cap), and a value of 1 at
                // index 3 drops the row.
                if (id == -1 || id == leaderId || ls.Length > 3 && ls[3] == 1)
                    continue;
                if (ls.Length > 2 && ls[2] != -1 && creatureNum_[id] >= ls[2])
                    continue;
                data.CreatureData creature = apdat.creatureData_[id];
                if (creature == null || !creature.IsArea(area))
                    continue;
                // This is the habitat weight for the landform given to Init. Zero or less means
                // the creature never appears.
                int ratio = creatureRatio_[id];
                if (ratio <= 0)
                    continue;
                candidates.AddElement(new int[] { id, ratio });
            }
            if (candidates.Size() == 0)
                return new int[0];
            int[] weights = new int[candidates.Size()];
            for (int i = 0; i < weights.Length; i++)
                weights[i] = ((int[])candidates.ElementAt(i))[1];
            int[] ids = new int[num];
            for (int i = 0; i < num; i++)
                ids[i] = ((int[])candidates.ElementAt(main.Util.RandomChoice(weights)))[0];
            return ids;
        }

        /// <summary>
        /// チップの敵グループを作る. A quest boss chip gets the quest's boss units; other groups
        /// start empty and are filled with random enemies when the battle begins.
        /// </summary>
        public FieldGroup MakeEnemyGroup(FieldChip chip)
        {
            FieldGroup group = new FieldGroup();
            // Group type 1 is the enemy side (FieldUnit.GetGroupType), as the battle's groups_[1].
            group.Init(this, chip, 1);
            // The area is chosen before the boss units are built, because MakeBossUnits sets their
            // flight and starting height from group.area_.
            group.area_ = ChooseEnemyArea();
            if (group.battleScriptQuest_ != null)
                MakeBossUnits(group, group.battleScriptQuest_);
            // Every group made here is added to groups_, so its units show up in allUnitList_.
            groups_.AddElement(group);
            return group;
        }

        /// <summary>
        /// 敵の出るエリア: the sky or the ground, among those some stage creature lives in
        /// </summary>
        private int ChooseEnemyArea()
        {
            main.AppData apdat = main.AppData.GetInstance();
            int ground = GetGroundArea();
            bool sky = false, land = false;
            int[][] creatures = stage_ == null ? new int[0][] : stage_.GetCreatures();
            for (int i = 0; i < creatures.Length; i++)
            {
                int id = creatures[i][0];
                if (id == -1 || apdat.creatureData_[id] == null)
                    continue;
                if (apdat.creatureData_[id].IsArea(2))
                    sky = true;
                if (apdat.creatureData_[id].IsArea(ground))
                    land = true;
            }
            // When creatures live both in the sky (area 2) and on this ground, the choice is a
            // coin toss. When none qualify at all, the sky is the result.
            if (sky && land)
                return main.Util.Random(2) == 0 ? 2 : ground;
            return land ? ground : 2;
        }

        /// <summary>
        /// クエストのボス（Quest.boss_ [枠] = {クリーチャーID, ...}）をグループに並べる
        /// </summary>
        private void MakeBossUnits(FieldGroup group, Quest quest)
        {
            main.AppData apdat = main.AppData.GetInstance();
            // Slots beyond either the boss list or the group's unit array are ignored.
            for (int slot = 0; slot < quest.boss_.Length && slot < group.units_.Length; slot++)
            {
                int id = quest.boss_[slot][0];
                if (id == -1)
                    continue;
                data.CreatureData creature = apdat.creatureData_[id];
                Fighter fighter = new Fighter();
                fighter.Init(1, creature, quest.level_, 100, group.area_ != 2 && creature.IsFlying(), 1);
                fighter.SetArea(group.area_);
                fighter.SetShockRange();
                fighter.SetShapeParts();
                // Sky-area bosses start at height 3000, and flying bosses start at 30 with a shock
                // range height of 15. Everyone else starts on the ground.
                if (fighter.GetArea() == 2)
                {
                    fighter.SetPosition(0f, 0f, 3000f);
                }
                else if (fighter.IsFlying())
                {
                    fighter.SetPosition(0f, 0f, 30f);
                    fighter.shockRange_[2] = 15f;
                }
                else
                {
                    fighter.SetPosition(0f, 0f, 0f);
                }
                FieldUnit unit = new FieldUnit();
                unit.Init(FieldUnit.TYPE_ENEMY, fighter);
                group.SetFrontUnit(unit, slot);
                // If the leader's id fills several slots, the last matching slot becomes leader_.
                if (id == quest.bossLeader_)
                    group.leader_ = unit;
            }
        }
        #endregion

        /// <summary>
        /// 自分のグループにエンチャントをかける（フィールド全体の効果）
        /// </summary>
        /// <param name="from">かけた者（null はそれぞれ自分）</param>
        /// <param name="skillId">スキル（item があれば使わない）</param>
        /// <param name="item">アイテム（弁当など）</param>
        public void AddEnchant(Fighter from, int skillId, data.ItemData item)
        {
            if (myGroup_ == null)
                return;
            for (int i = 0; i < myGroup_.units_.Length; i++)
            {
                FieldUnit unit = myGroup_.units_[i];
                if (unit == null || unit.fighter_ == null)
                    continue;
                // With no giver named, each fighter counts as giving the enchant to itself.
                Fighter giver = from != null ? from : unit.fighter_;
                // An item takes precedence over the skill. A null item with a skillId of -1 does
                // nothing.
                if (item != null)
                    unit.fighter_.AddEnchant(giver, item);
                else if (skillId != -1)
                    unit.fighter_.AddEnchant(giver, skillId, 1, -1, null);
            }
        }

        /// <summary>
        /// 星をまたたかせる（毎フレーム、ひとますの星を入れ替える）
        /// </summary>
        public void BlinkStarlitSky()
        {
            if (starlitSkyTable_ == null)
                return;
            // One random cell is picked per call, and all its stars flip their twinkle flag
            // together. The width is read from row 0 because every row has STARLIT_W cells.
            int[][] stars = starlitSkyTable_[main.Util.Random(starlitSkyTable_.Length)][main.Util.Random(starlitSkyTable_[0].Length)];
            for (int i = 0; i < stars.Length; i++)
                stars[i][3] = stars[i][3] == 0 ? 1 : 0;
        }

        /// <summary>
        /// 背景で使う stage の SEB 番号
        /// </summary>
        public int[] GetUsingSebList()
        {
            java.util.Vector list = new java.util.Vector();
            // Landforms outside the resource table add nothing instead of throwing.
            if (0 <= landform_ && landform_ < data.AreaData.LANDFORMRESOURCES.Length)
            {
                int[] land = data.AreaData.LANDFORMRESOURCES[landform_];
                for (int i = 0; i < land.Length; i++)
                    AddSeb(list, land[i]);
            }
            if (landform_ == LANDFORM_SPACE)
            {
                // Sand ground and space (24), lightning strike (13) and its aftermath (57).
                AddSeb(list, 24);
                AddSeb(list, 13);
                AddSeb(list, 57);
            }
            if (starlitSkyTable_ != null)
                AddSeb(list, 54);
            for (int i = 0; i < structureTable_.Size(); i++)
                AddSeb(list, ((int[])structureTable_.ElementAt(i))[0]);
            return main.Util.IntegerVectorToIntAry(list);
        }

        private static void AddSeb(java.util.Vector list, int seb)
        {
            // -1 and numbers already listed are skipped, so the result keeps first-seen order with
            // no repeats.
            if (seb == -1)
                return;
            for (int i = 0; i < list.Size(); i++)
                if (((java.lang.JInteger)list.ElementAt(i)).IntValue() == seb)
                    return;
            list.AddElement(new java.lang.JInteger(seb));
        }
    }
}
