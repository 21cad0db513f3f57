/*
 * Keeps a grid of hangar floors and keeps the game's planes and crew members placed on them, with
 * a touchable room object for each placed one. Update is the per-frame driver: it drops stale
 * placements, places anything unplaced into free slots of built floors, syncs roomObjects_, then
 * advances shutters and fires finish notices for running tasks. The link between a floor and what
 * sits on it is two-way (floor slot arrays plus each plane's hangar_ and each character's room_),
 * and Update repairs either side when they disagree. Render turns the same grid into draw calls,
 * and Serialize/Deserialize save and restore only the grid.
 */
namespace game.room
{
    using StreamUtil = kairo.unity.util.StreamUtil;
    using Character = data.Character;

    /// <summary>
    /// 格納庫 (フロアの並びと、そこに置く機体・キャラのオブジェクト)
    /// floors_[x][y] の x は横の区画、y は段 (0が一番上)。空き区画はnull。
    /// </summary>
    public class Hangar
    {
        /// <summary> 横の区画の数 </summary>
        public const int COLUMN_NUM = 2;
        /// <summary> 最初の段の数 </summary>
        public const int INITIAL_LEVEL_NUM = 2;
        /// <summary> 区画の幅 </summary>
        public const int FLOOR_W = 120;
        /// <summary> 区画の高さ </summary>
        public const int FLOOR_H = 64;
        /// <summary> 一番上の段の上の屋根の高さ </summary>
        public const int ROOF_H = 40;
        /// <summary> 場面の最小の幅 </summary>
        public const int VIEW_MIN_W = 240;

        /// <summary> 画像 (resHangar_ の seb):空き区画 </summary>
        public const int SEB_EMPTY = 0;
        /// <summary> 画像:建設中 </summary>
        public const int SEB_BUILD = 1;
        /// <summary> 画像:ホールのシャッター </summary>
        public const int SEB_SHUTTER = 2;

        /// <summary> 前面に重ねる表示 (作業の進み具合など) の表示優先度 </summary>
        private const int DEPTH_OVERLAY = 1000000;

        /// <summary> フロア [横][段] </summary>
        public HangarFloor[][] floors_;
        /// <summary> 格納庫の場面のオブジェクト (RoomObject) </summary>
        public java.util.Vector roomObjects_;

        /// <summary>
        /// Starts with a COLUMN_NUM by INITIAL_LEVEL_NUM grid (2 by 2) in which every slot is empty
        /// (null).
        /// </summary>
        public Hangar()
        {
            // Columns are separate arrays, so after Deserialize they may differ in length. Every
            // loop below bounds y by its own column.
            floors_ = new HangarFloor[COLUMN_NUM][];
            for (int x = 0; x < COLUMN_NUM; x++)
            {
                floors_[x] = new HangarFloor[INITIAL_LEVEL_NUM];
            }
            roomObjects_ = new java.util.Vector();
        }

        #region フロア
        /// <summary>
        /// 段をひとつ下に増やす
        /// </summary>
        public void ExpandFloor()
        {
            // Each column gets a copy one slot longer. Existing floors keep their x and y, and the
            // new bottom slot is null. Columns of unequal length keep their difference.
            for (int x = 0; x < floors_.Length; x++)
            {
                HangarFloor[] column = new HangarFloor[floors_[x].Length + 1];
                System.Array.Copy(floors_[x], column, floors_[x].Length);
                floors_[x] = column;
            }
        }

        /// <summary>
        /// フロアを建てる
        /// </summary>
        /// <param name="modelId">FloorData の番号</param>
        /// <param name="floor">建て直すフロア (nullなら空き区画に建てる。空きが無ければ段を増やす)</param>
        /// <param name="atOnce">すぐに建てるか</param>
        /// <param name="buildTime">建設にかかる時間 (ミリ秒、0以下ならすぐ)</param>
        /// <returns>建てたフロア</returns>
        public HangarFloor BuildFloor(int modelId, HangarFloor floor, bool atOnce, long buildTime)
        {
            // With no floor given, the first empty slot from SearchEmpty is used. If there is
            // none, a level is added, and its new bottom slots give the second search a result.
            if (floor == null)
            {
                int[] pos = SearchEmpty();
                if (pos == null)
                {
                    ExpandFloor();
                    pos = SearchEmpty();
                }
                floor = new HangarFloor();
                floors_[pos[0]][pos[1]] = floor;
            }
            else
            {
                // Rebuilding clears the floor's occupants first. Update then places those planes
                // and members elsewhere.
                Release(floor);
            }
            // A build time of 0 or less always finishes at once, even when atOnce is false.
            if (atOnce || buildTime <= 0)
            {
                floor.Init(modelId);
            }
            else
            {
                // A floor under construction gets empty occupant arrays and a fresh task.
                // PlacePlane and PlaceChara skip it anyway, because its state is not STATE_NORMAL.
                floor.modelId_ = modelId;
                floor.state_ = HangarFloor.STATE_BUILD;
                floor.buildTimeBegin_ = main.AppData.GetTimeMillis();
                floor.buildTimeLength_ = buildTime;
                floor.laboTask_ = new LaboTask();
                floor.charas_ = new Character[0];
                floor.planes_ = new Airplane[0];
            }
            return floor;
        }

        /// <summary>
        /// 空き区画 {x, y} (段の上から、同じ段は左から。無ければnull)
        /// </summary>
        private int[] SearchEmpty()
        {
            // The scan goes level by level and left to right within a level. With the 2 by 2
            // start, slots are filled in the order (0,0), (1,0), (0,1), (1,1).
            int levels = GetLevelNum();
            for (int y = 0; y < levels; y++)
            {
                for (int x = 0; x < floors_.Length; x++)
                {
                    // The length check skips short columns, so uneven columns are handled.
                    if (y < floors_[x].Length && floors_[x][y] == null)
                    {
                        return new int[] { x, y };
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// フロアのキャラと機体を外す
        /// </summary>
        private void Release(HangarFloor floor)
        {
            // A back-pointer is cleared only if it still names this floor. A plane or member
            // already moved elsewhere keeps its new place. Every slot is emptied either way.
            for (int i = 0; i < floor.charas_.Length; i++)
            {
                if (floor.charas_[i] != null && floor.charas_[i].room_ == floor)
                {
                    floor.charas_[i].room_ = null;
                }
                floor.charas_[i] = null;
            }
            for (int i = 0; i < floor.planes_.Length; i++)
            {
                if (floor.planes_[i] != null && floor.planes_[i].hangar_ == floor)
                {
                    floor.planes_[i].hangar_ = null;
                }
                floor.planes_[i] = null;
            }
        }

        /// <summary>
        /// 段の数
        /// </summary>
        private int GetLevelNum()
        {
            int levels = 0;
            for (int x = 0; x < floors_.Length; x++)
            {
                // The level count is the longest column. With columns of length 2 and 3 this gives
                // 3.
                levels = System.Math.Max(levels, floors_[x].Length);
            }
            return levels;
        }

        /// <summary>
        /// 種類 modelId のフロア (横、段の順)
        /// </summary>
        /// <param name="modelId">FloorData の番号</param>
        /// <param name="builtOnly">建設中を除くか</param>
        public HangarFloor[] GetFloors(int modelId, bool builtOnly)
        {
            // Results come column by column, top to bottom within a column. SearchFloor indexes
            // and Render's labo numbering both depend on this order.
            java.util.Vector<HangarFloor> list = new java.util.Vector<HangarFloor>();
            for (int x = 0; x < floors_.Length; x++)
            {
                for (int y = 0; y < floors_[x].Length; y++)
                {
                    HangarFloor f = floors_[x][y];
                    // With builtOnly false, floors under construction are included as well.
                    if (f != null && f.modelId_ == modelId && (!builtOnly || f.state_ == HangarFloor.STATE_NORMAL))
                    {
                        list.AddElement(f);
                    }
                }
            }
            HangarFloor[] result = new HangarFloor[list.Size()];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = list.ElementAt(i);
            }
            return result;
        }

        /// <summary>
        /// 種類 modelId のフロアの数
        /// </summary>
        /// <param name="modelId">FloorData の番号</param>
        /// <param name="builtOnly">建設中を除くか</param>
        public int GetFloorNum(int modelId, bool builtOnly)
        {
            return GetFloors(modelId, builtOnly).Length;
        }

        /// <summary>
        /// 作業をしていない、建っている種類 modelId のフロア (無ければnull)
        /// </summary>
        public HangarFloor GetIdleFloor(int modelId)
        {
            HangarFloor[] floors = GetFloors(modelId, true);
            for (int i = 0; i < floors.Length; i++)
            {
                // Returns the first built floor of this type whose task type is TYPE_NONE, in
                // GetFloors order.
                if (floors[i].laboTask_.type_ == LaboTask.TYPE_NONE)
                {
                    return floors[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 種類 modelId のフロアの index 番目 (建設中も数える。無ければnull)
        /// </summary>
        public HangarFloor SearchFloor(int modelId, int index)
        {
            HangarFloor[] floors = GetFloors(modelId, false);
            // An index out of range, negative included, gives null.
            if (0 <= index && index < floors.Length)
            {
                return floors[index];
            }
            return null;
        }

        /// <summary>
        /// 場面の大きさ {幅, 高さ}
        /// </summary>
        public int[] GetViewSize()
        {
            // With the 2 starting columns the width is max(240, 2*120) = 240. The height is 40 +
            // 2*64 = 168, and 232 after one ExpandFloor.
            return new int[] { System.Math.Max(VIEW_MIN_W, floors_.Length * FLOOR_W), ROOF_H + GetLevelNum() * FLOOR_H };
        }
        #endregion

        #region オブジェクト
        /// <summary>
        /// 種類 type で中身が data (キャラ・機体...) のオブジェクト (無ければnull)
        /// </summary>
        public RoomObject SearchRoomObject(int type, object data)
        {
            for (int i = 0; i < roomObjects_.Size(); i++)
            {
                RoomObject obj = (RoomObject)roomObjects_.ElementAt(i);
                // Objects of any other type are passed over, so one data value can have a plane
                // object and a character object without clashing.
                if (obj.type_ != type)
                {
                    continue;
                }
                // Matches on reference equality with the object wrapped in the DataPack. An object
                // with no DataPack matches only a null data argument.
                if (obj.data_ == null ? data == null : obj.data_.data_ == data)
                {
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// 1フレーム進める
        /// 機体を格納庫に、隊員をフロアに置き、置いた物のオブジェクトを作る。
        /// </summary>
        public void Update()
        {
            // The order of the four phases matters. Stale entries must be cleared before placing,
            // so freed slots can be reused in the same frame, and UpdateObjects must run after
            // placing so new occupants get objects at once.
            main.AppData apdat = main.AppData.GetInstance();
            // Take off the floors whatever has left (sold planes, retired members).
            for (int x = 0; x < floors_.Length; x++)
            {
                for (int y = 0; y < floors_[x].Length; y++)
                {
                    HangarFloor f = floors_[x][y];
                    if (f == null) continue;
                    for (int i = 0; i < f.planes_.Length; i++)
                    {
                        Airplane p = f.planes_[i];
                        // A plane is dropped from a slot when its hangar_ names another floor or
                        // it is no longer in the app's plane list. Its hangar_ is nulled only if
                        // it pointed here.
                        if (p != null && (p.hangar_ != f || !apdat.airplanes_.Contains(p)))
                        {
                            if (p.hangar_ == f) p.hangar_ = null;
                            f.planes_[i] = null;
                        }
                    }
                    for (int i = 0; i < f.charas_.Length; i++)
                    {
                        Character c = f.charas_[i];
                        // A member is also dropped when its state is no longer STATE_MEMBER.
                        if (c != null && (c.room_ != f || c.state_ != Character.STATE_MEMBER || !apdat.members_.Contains(c)))
                        {
                            if (c.room_ == f) c.room_ = null;
                            f.charas_[i] = null;
                        }
                    }
                }
            }
            // Place planes and members that have no place (or point at a floor that lost them).
            for (int i = 0; i < apdat.airplanes_.Size(); i++)
            {
                Airplane p = (Airplane)apdat.airplanes_.ElementAt(i);
                // This is the reverse check: a plane whose hangar_ names a floor that does not
                // list it is treated as unplaced and placed again.
                if (p.hangar_ != null && System.Array.IndexOf(p.hangar_.planes_, p) == -1)
                {
                    p.hangar_ = null;
                }
                if (p.hangar_ == null)
                {
                    PlacePlane(p);
                }
            }
            for (int i = 0; i < apdat.members_.Size(); i++)
            {
                Character c = (Character)apdat.members_.ElementAt(i);
                if (c.room_ != null && System.Array.IndexOf(c.room_.charas_, c) == -1)
                {
                    c.room_ = null;
                }
                // Only characters in STATE_MEMBER are placed. Others keep room_ null and get no
                // object.
                if (c.room_ == null && c.state_ == Character.STATE_MEMBER)
                {
                    PlaceChara(c);
                }
            }
            UpdateObjects();
            // Hall shutters close while a task runs.
            for (int x = 0; x < floors_.Length; x++)
            {
                for (int y = 0; y < floors_[x].Length; y++)
                {
                    HangarFloor f = floors_[x][y];
                    if (f == null) continue;
                    // An idle floor resets its shutter counter, so the next task starts from frame
                    // 0.
                    if (f.laboTask_.type_ == LaboTask.TYPE_NONE)
                    {
                        f.shutterFrame_ = 0;
                        continue;
                    }
                    // The frame counter rises by one per frame while a task runs and stops at
                    // 1000. Render passes it as the shutter frame.
                    f.shutterFrame_ = main.AppData.ClampMax(f.shutterFrame_ + 1, 1000);
                    // finishNotified_ makes the notice fire once per task even while the remaining
                    // time stays at or below zero over later frames.
                    if (f.laboTask_.GetRemainingTime() <= 0 && !f.laboTask_.finishNotified_)
                    {
                        f.laboTask_.finishNotified_ = true;
                        NotifyFinish(f);
                    }
                }
            }
        }

        /// <summary>
        /// 作業が終わったことを知らせる (結果の画面を出す)
        /// </summary>
        private void NotifyFinish(HangarFloor floor)
        {
            // A technology rises at once (script 26 shows its notice); analysis has its result
            // screen; planes and parts show theirs in the work screen (41). The result screens
            // stop the task.
            main.AppData apdat = main.AppData.GetInstance();
            // Any task type other than technology or analysis needs a target that is a plane or
            // parts to fill the result screen.
            LaboTask task = floor.laboTask_;
            if (task.type_ == LaboTask.TYPE_TECHNOLOGY)
            {
                // The script entry pairs 26 with the target's integer value, and the task is
                // stopped here because no result screen follows.
                apdat.ExecuteScript(new int[][] { new int[] { 26, task.target_.GetInteger().IntValue() } }, true, null, null, 0);
                task.Stop();
                return;
            }
            form.SubForm result = new form.SubForm(task.type_ == LaboTask.TYPE_ANALYZE ? form.SubForm.TYPE_ANALYZE_FINISH : 41);
            result.floor_ = floor;
            if (task.type_ != LaboTask.TYPE_ANALYZE)
            {
                result.airplane_ = task.target_ == null ? null : task.target_.GetPlane();
                result.parts_ = task.target_ == null ? null : task.target_.GetParts();
                // A target holding neither a plane nor parts cannot fill the result screen, so the
                // task is cancelled and no screen is pushed.
                if (result.airplane_ == null && result.parts_ == null)
                {
                    task.Cancel();
                    return;
                }
            }
            apdat.Push(result);
        }

        /// <summary>
        /// Takes the first free slot on a built floor, going column by column (x outer, y inner).
        /// This order differs from SearchEmpty's level-first order. If every slot is taken, hangar_
        /// stays null and the next Update tries again.
        /// </summary>
        private void PlacePlane(Airplane plane)
        {
            for (int x = 0; x < floors_.Length; x++)
            {
                for (int y = 0; y < floors_[x].Length; y++)
                {
                    HangarFloor f = floors_[x][y];
                    if (f == null || f.state_ != HangarFloor.STATE_NORMAL) continue;
                    int i = System.Array.IndexOf(f.planes_, null);
                    if (i != -1)
                    {
                        f.planes_[i] = plane;
                        plane.hangar_ = f;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Same search as PlacePlane, over the floors' character slots. An unplaced member is
        /// retried every frame.
        /// </summary>
        private void PlaceChara(Character chara)
        {
            for (int x = 0; x < floors_.Length; x++)
            {
                for (int y = 0; y < floors_[x].Length; y++)
                {
                    HangarFloor f = floors_[x][y];
                    if (f == null || f.state_ != HangarFloor.STATE_NORMAL) continue;
                    int i = System.Array.IndexOf(f.charas_, null);
                    if (i != -1)
                    {
                        f.charas_[i] = chara;
                        chara.room_ = f;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 置いてある機体とキャラのオブジェクトを作り、居なくなった物のオブジェクトを消す
        /// </summary>
        private void UpdateObjects()
        {
            main.AppData apdat = main.AppData.GetInstance();
            // Runs backwards so RemoveElementAt does not skip the element that shifts into index
            // i. Only plane and character objects whose data is gone or unplaced are removed, and
            // objects of other types stay.
            for (int i = roomObjects_.Size() - 1; i >= 0; i--)
            {
                RoomObject obj = (RoomObject)roomObjects_.ElementAt(i);
                if (obj.type_ == RoomObject.TYPE_PLANE && (obj.GetPlane() == null || obj.GetPlane().hangar_ == null))
                {
                    roomObjects_.RemoveElementAt(i);
                }
                else if (obj.type_ == RoomObject.TYPE_CHARA && (obj.GetChara() == null || obj.GetChara().room_ == null))
                {
                    roomObjects_.RemoveElementAt(i);
                }
            }
            for (int x = 0; x < floors_.Length; x++)
            {
                for (int y = 0; y < floors_[x].Length; y++)
                {
                    HangarFloor f = floors_[x][y];
                    if (f == null) continue;
                    // fx and fy are the slot's top-left corner in scene coordinates, below the
                    // roof band. For x=1, y=1: fx=120, fy=40+64=104.
                    int fx = x * FLOOR_W;
                    int fy = ROOF_H + y * FLOOR_H;
                    for (int i = 0; i < f.planes_.Length; i++)
                    {
                        Airplane p = f.planes_[i];
                        if (p == null) continue;
                        RoomObject obj = SearchRoomObject(RoomObject.TYPE_PLANE, p);
                        if (obj == null)
                        {
                            obj = new RoomObject();
                            obj.Init(RoomObject.SCENE_HANGAR, RoomObject.TYPE_PLANE, new DataPack(p), 0, 0, 0, 0, 0, RoomObject.FLAG_TOUCH, null);
                            // The touch box is relative to the anchor set below: {-52, -48, 104,
                            // 48}. It spans the floor 8 pixels in from each side and ends at the
                            // anchor.
                            obj.boundRect_ = new int[] { -FLOOR_W / 2 + 8, -FLOOR_H + 16, FLOOR_W - 16, FLOOR_H - 16 };
                            roomObjects_.AddElement(obj);
                        }
                        // Positions are reapplied every frame, so an object follows its plane when
                        // the plane moves to another floor. Every plane on a floor shares this
                        // centre point.
                        obj.x_ = fx + FLOOR_W / 2;
                        obj.y_ = fy + FLOOR_H - 8;
                    }
                    for (int i = 0; i < f.charas_.Length; i++)
                    {
                        Character c = f.charas_[i];
                        if (c == null) continue;
                        RoomObject obj = SearchRoomObject(RoomObject.TYPE_CHARA, c);
                        if (obj == null)
                        {
                            obj = new RoomObject();
                            obj.Init(RoomObject.SCENE_HANGAR, RoomObject.TYPE_CHARA, new DataPack(c), 0, 0, 0, 0, 0, RoomObject.FLAG_TOUCH, null);
                            // Sets the sprite from the object's facing, and baseSeb_ keeps a copy
                            // of it.
                            obj.seb_ = apdat.GetRotateBody(10, obj.dir_);
                            obj.baseSeb_ = obj.seb_;
                            roomObjects_.AddElement(obj);
                        }
                        // Members stand at the floor's two sides.
                        obj.x_ = fx + 16 + i * (FLOOR_W - 32) / main.AppData.ClampMin(f.charas_.Length - 1, 1);
                        // With two slots the divisor is 1, so the members stand at fx+16 and
                        // fx+104. With three slots i*88/2 gives offsets 16, 60 and 104. With one
                        // slot the only member stands at fx+16.
                        obj.y_ = fy + FLOOR_H - 4;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// フロアを描画オブジェクトとして登録する。区画は背面のZリスト、作業の表示は前面のZリスト0。
        /// </summary>
        /// <param name="viewX">場面の原点の画面 x (表示領域 - カメラ)</param>
        /// <param name="viewY">場面の原点の画面 y</param>
        /// <param name="frontClips">前面の範囲 {x, y, 幅, 高さ} (null可)</param>
        /// <param name="backClips">背面の範囲 (Zリスト 1 + 添字; null可)</param>
        public void Render(int viewX, int viewY, int[] frontClips, int[][] backClips)
        {
            main.AppData apdat = main.AppData.GetInstance();
            // A one-element array serves as a running counter of labo floors across the whole
            // grid.
            int[] laboIndex = new int[1];
            for (int x = 0; x < floors_.Length; x++)
            {
                for (int y = 0; y < floors_[x].Length; y++)
                {
                    HangarFloor f = floors_[x][y];
                    int sx = viewX + x * FLOOR_W;
                    int sy = viewY + ROOF_H + y * FLOOR_H;
                    int labo = -1;
                    if (f != null && f.modelId_ == HangarFloor.MODEL_LABO)
                    {
                        // SearchFloor(MODEL_LABO, n) finds the floor again from the shutter's id.
                        labo = laboIndex[0]++;
                    }
                    // Bit 0 of the insert mask stands for the front list and bits 1 to 4 for the
                    // back ranges. When the slot falls in any back range, the background goes only
                    // to those lists. Otherwise it goes to the front list when it is visible
                    // there.
                    int back = GetBackBits(backClips, sx, sy);
                    // With no front clip every slot counts as front-visible.
                    int front = frontClips == null ? 1 : (Hit(frontClips, sx, sy) ? 1 : 0);
                    // Depth grows with the on-screen bottom edge of the slot.
                    int depth = (sy + FLOOR_H) * RoomObject.DEPTH_RATE;
                    int seb = SEB_EMPTY;
                    if (f != null)
                    {
                        seb = f.state_ == HangarFloor.STATE_BUILD ? SEB_BUILD : f.GetData().seb_;
                    }
                    // Empty slots are drawn too, with SEB_EMPTY. A floor under construction uses
                    // SEB_BUILD in place of its data's image.
                    Insert(apdat, back != 0 ? back : front, 25, -1, depth, seb, 0, sx, sy);
                    // Overlays are drawn only for existing floors that are visible in front.
                    if (f == null || front == 0)
                    {
                        continue;
                    }
                    // Packs the slot position into one id: column in the low 16 bits, level above.
                    // For x=1, y=2 this is 131073.
                    int id = (y << 16) | x;
                    int cx = sx + FLOOR_W / 2;
                    if (f.state_ == HangarFloor.STATE_BUILD)
                    {
                        apdat.InsertGameObject(0, 34, id, DEPTH_OVERLAY + depth, 0, 0, cx, sy + FLOOR_H);
                    }
                    else if (f.laboTask_.type_ != LaboTask.TYPE_NONE)
                    {
                        // Labo floors draw a shutter animated by shutterFrame_ and identified by
                        // their labo number. Other floors draw a different overlay keyed by the
                        // packed slot id.
                        if (labo != -1)
                        {
                            apdat.InsertGameObject(0, 27, labo, DEPTH_OVERLAY + depth, SEB_SHUTTER, f.shutterFrame_, sx, sy);
                        }
                        else
                        {
                            apdat.InsertGameObject(0, 26, id, DEPTH_OVERLAY + depth, 0, 0, cx, sy);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests whether the clip {x, y, w, h} overlaps the FLOOR_W by FLOOR_H slot at (x, y). The
        /// edges are inclusive, so a clip {0,0,240,320} still hits a slot at x=240 that only
        /// touches its right edge.
        /// </summary>
        private static bool Hit(int[] clip, int x, int y)
        {
            return clip[0] <= x + FLOOR_W && clip[1] <= y + FLOOR_H && clip[0] + clip[2] >= x && clip[1] + clip[3] >= y;
        }

        /// <summary>
        /// 区画が入る背面の範囲のビット (範囲 i はビット 1 + i)
        /// </summary>
        private static int GetBackBits(int[][] backClips, int x, int y)
        {
            int bits = 0;
            // Only the first four ranges are used, because bits 1 to 4 are all Insert reads.
            for (int i = 0; backClips != null && i < backClips.Length && i < 4; i++)
            {
                if (Hit(backClips[i], x, y))
                {
                    // A slot that lies in ranges 0 and 1 gets bits 2|4 = 6, so it goes into Z
                    // lists 1 and 2.
                    bits |= 1 << (1 + i);
                }
            }
            return bits;
        }

        /// <summary>
        /// Inserts one game object into each list whose bit is set, for lists 0 to 4. A mask of 0
        /// inserts nothing.
        /// </summary>
        private static void Insert(main.AppData apdat, int bits, int type, int id, int depth, int seb, int frame, int x, int y)
        {
            for (int i = 0; i < 5; i++)
            {
                if ((bits & (1 << i)) != 0)
                {
                    apdat.InsertGameObject(i, type, id, depth, seb, frame, x, y);
                }
            }
        }

        /// <summary>
        /// シリアライズ (区画の並びと各フロア。オブジェクトは保存しない)
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            // The stream layout is: the column count, then for each column its length followed by
            // one presence flag per slot, with the floor's data right after each true flag.
            StreamUtil.WriteInt(os, floors_.Length);
            for (int x = 0; x < floors_.Length; x++)
            {
                StreamUtil.WriteInt(os, floors_[x].Length);
                for (int y = 0; y < floors_[x].Length; y++)
                {
                    StreamUtil.WriteBoolean(os, floors_[x][y] != null);
                    if (floors_[x][y] != null)
                    {
                        floors_[x][y].Serialize(os);
                    }
                }
            }
        }

        /// <summary>
        /// デシリアライズ (Serialize と同じ順。機体とキャラは次の Update で置き直す)
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            // The stored counts go through ClampMin with 0 before they size the arrays. Uneven
            // column lengths come back as they were saved.
            floors_ = new HangarFloor[main.AppData.ClampMin(StreamUtil.ReadInt(stream), 0)][];
            for (int x = 0; x < floors_.Length; x++)
            {
                floors_[x] = new HangarFloor[main.AppData.ClampMin(StreamUtil.ReadInt(stream), 0)];
                for (int y = 0; y < floors_[x].Length; y++)
                {
                    if (StreamUtil.ReadBoolean(stream))
                    {
                        floors_[x][y] = new HangarFloor();
                        floors_[x][y].Deserialize(stream);
                    }
                }
            }
            // Objects are cleared because they still refer to plane and character placements from
            // before the load. UpdateObjects rebuilds them from the restored grid.
            roomObjects_.RemoveAllElements();
        }
    }
}
