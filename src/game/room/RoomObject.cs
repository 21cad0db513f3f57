namespace game.room
{
    using Character = data.Character;
    using JInteger = java.lang.JInteger;

    /// <summary>
    /// 部屋(パブ・格納庫)に置くオブジェクト (キャラ、機体、家具、遠景の乗り物...)
    /// 命令(移動、待ち、離陸、着陸、消去)を並べておくと Update で順に実行する。
    /// </summary>
    public class RoomObject : game.@field.GameObject
    {
        /// <summary> 場面:パブ </summary>
        public const int SCENE_PUB = 0;
        /// <summary> 場面:格納庫 </summary>
        public const int SCENE_HANGAR = 1;

        /// <summary> 種類:キャラ </summary>
        public const int TYPE_CHARA = 0;
        /// <summary> 種類:機体 </summary>
        public const int TYPE_PLANE = 1;
        /// <summary> 種類:ゲスト </summary>
        public const int TYPE_GUEST = 8;
        /// <summary> 種類:遠景の乗り物 (data_ の数値が遠景オブジェクトの番号) </summary>
        public const int TYPE_VIEW = 17;

        /// <summary> 状態:動作中 </summary>
        public const int STATE_ACTIVE = 0;
        /// <summary> 状態:消去 (持ち主のリストから外される) </summary>
        public const int STATE_REMOVED = 1;

        /// <summary> フラグ:触れる </summary>
        public const int FLAG_TOUCH = 1;
        /// <summary> フラグ:強調 (話しかけると消える) </summary>
        public const int FLAG_EMPHASIS = 4;
        /// <summary> フラグ:触れない </summary>
        public const int FLAG_LOCK = 8;

        /// <summary> 向き:上 </summary>
        public const int DIR_UP = 0;
        /// <summary> 向き:右 </summary>
        public const int DIR_RIGHT = 1;
        /// <summary> 向き:下 </summary>
        public const int DIR_DOWN = 2;
        /// <summary> 向き:左 </summary>
        public const int DIR_LEFT = 3;

        /// <summary> 命令:移動 </summary>
        public const int SCRIPT_MOVE = 1;
        /// <summary> 命令:待ち </summary>
        public const int SCRIPT_WAIT = 2;
        /// <summary> 命令:消去 </summary>
        public const int SCRIPT_REMOVE = 3;
        /// <summary> 命令:離陸 (出発) </summary>
        public const int SCRIPT_TAKEOFF = 9;
        /// <summary> 命令:着陸 (到着) </summary>
        public const int SCRIPT_LANDING = 10;

        /// <summary> 離着陸の場所:船 </summary>
        public const int TAKEOFF_BOAT = 0;
        /// <summary> 離着陸の場所:ヘリ </summary>
        public const int TAKEOFF_HELI = 1;
        /// <summary> 離着陸の場所:旅客機 </summary>
        public const int TAKEOFF_PLANE = 4;

        /// <summary> 命令の作業領域の長さ ([9] が進み具合) </summary>
        public const int SCRIPT_STATE_NUM = 10;
        /// <summary> 離陸の段階ひとつのフレーム数 </summary>
        public const int TAKEOFF_PHASE_FRAME = 10;
        /// <summary> 話しかけたあと次に触れるまでのフレーム数 </summary>
        public const int TALK_WAIT = 15;
        /// <summary> 表示優先度: y 1 あたり </summary>
        public const int DEPTH_RATE = 200;
        /// <summary> 遠景の乗り物の画像 (resPub_ の seb は VIEW_SEB_BASE + 番号) </summary>
        public const int VIEW_SEB_BASE = 50;
        /// <summary> 強調マーク (resCom_ の seb) </summary>
        public const int EMPHASIS_SEB = 205;
        /// <summary> 強調マークの高さ </summary>
        public const int EMPHASIS_Y = 36;
        /// <summary> 当たり範囲の初期値 (描画位置から x, y, 幅, 高さ) </summary>
        public static readonly int[] DEFAULT_BOUND_RECT = new int[] { -10, -32, 20, 34 };

        /// <summary> 場面 </summary>
        public int scene_;
        /// <summary> 種類 </summary>
        public int type_;
        /// <summary> 中身 (キャラ、機体、数値...; 無ければnull) </summary>
        public DataPack data_;
        /// <summary> 状態 </summary>
        public int state_;
        /// <summary> 向き </summary>
        public int dir_;
        /// <summary> 画像 (seb) </summary>
        public int seb_;
        /// <summary> 元の画像 (座ったときの seb) </summary>
        public int baseSeb_;
        /// <summary> 画像のフレーム </summary>
        public int frame_;
        /// <summary> 経過フレーム数 </summary>
        public int count_;
        /// <summary> フラグ (FLAG_～) </summary>
        public int flag_;
        /// <summary> 遠景のスクロール率 (%) </summary>
        public int scroll_;
        /// <summary> 座っているテーブル (-1:座っていない) </summary>
        public int sitTableIndex_;
        /// <summary> 座っている椅子 (-1:座っていない) </summary>
        public int sitChairIndex_;
        /// <summary> 差し入れを持っているか (飲み物を飲まない) </summary>
        public bool present_;
        /// <summary> 当たり範囲 (描画位置から x, y, 幅, 高さ; nullなら DEFAULT_BOUND_RECT) </summary>
        public int[] boundRect_;
        /// <summary> 追加の値 </summary>
        private int[] var_;
        /// <summary> 命令の並び (object[] { int[] 作業領域, JInteger 命令 }) </summary>
        private java.util.Vector scripts_;
        /// <summary> 話しかけの待ち </summary>
        private int talkWait_;

        public RoomObject()
        {
            scripts_ = new java.util.Vector();
            sitTableIndex_ = -1;
            sitChairIndex_ = -1;
            dir_ = DIR_DOWN;
            scroll_ = 100;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="scene">場面</param>
        /// <param name="type">種類</param>
        /// <param name="data">中身 (null可)</param>
        /// <param name="x">x座標</param>
        /// <param name="y">y座標</param>
        /// <param name="h">高さ</param>
        /// <param name="seb">画像 (-1:描かない)</param>
        /// <param name="frame">フレーム</param>
        /// <param name="flag">フラグ</param>
        /// <param name="var">追加の値 (null可)</param>
        public void Init(int scene, int type, DataPack data, int x, int y, int h, int seb, int frame, int flag, int[] var)
        {
            scene_ = scene;
            type_ = type;
            data_ = data;
            x_ = x;
            y_ = y;
            h_ = h;
            baseH_ = h;
            seb_ = seb;
            baseSeb_ = seb;
            frame_ = frame;
            flag_ = flag;
            var_ = var;
            state_ = STATE_ACTIVE;
            dir_ = DIR_DOWN;
            count_ = 0;
            scroll_ = 100;
            sitTableIndex_ = -1;
            sitChairIndex_ = -1;
            present_ = false;
            boundRect_ = null;
            talkWait_ = 0;
            scripts_.RemoveAllElements();
        }

        public override game.@field.Viewport GetViewport()
        {
            return main.AppData.GetInstance().frmGame_.GetViewport(scene_);
        }

        /// <summary>
        /// キャラ (中身がキャラでなければnull)
        /// </summary>
        public Character GetChara()
        {
            if (data_ != null && data_.type_ == DataPack.TYPE_CHARA)
            {
                return data_.GetChara();
            }
            return null;
        }

        /// <summary>
        /// 機体 (中身が機体でなければnull)
        /// </summary>
        public Airplane GetPlane()
        {
            if (data_ != null && data_.type_ == DataPack.TYPE_PLANE)
            {
                return data_.GetPlane();
            }
            return null;
        }

        public bool Check(int flag)
        {
            return (flag_ & flag) != 0;
        }

        public void FlagOn(int flag)
        {
            flag_ |= flag;
        }

        public void FlagOff(int flag)
        {
            flag_ &= ~flag;
        }

        #region 命令
        /// <summary>
        /// (x, y) まで歩く。int.MaxValue の座標は今のまま。
        /// </summary>
        public void AddCommandMove(int x, int y)
        {
            int[] st = new int[SCRIPT_STATE_NUM];
            st[0] = x;
            st[1] = y;
            AddScript(SCRIPT_MOVE, st);
        }

        /// <summary>
        /// frame フレーム待つ
        /// </summary>
        public void AddCommandWait(int frame)
        {
            int[] st = new int[SCRIPT_STATE_NUM];
            st[0] = frame;
            AddScript(SCRIPT_WAIT, st);
        }

        /// <summary>
        /// 離陸して (船なら出航して) 画面の外へ出る
        /// </summary>
        public void AddCommandTakeOff()
        {
            AddScript(SCRIPT_TAKEOFF, new int[SCRIPT_STATE_NUM]);
        }

        /// <summary>
        /// 今の位置から離着陸の場所まで降りてくる
        /// </summary>
        public void AddCommandLanding()
        {
            AddScript(SCRIPT_LANDING, new int[SCRIPT_STATE_NUM]);
        }

        /// <summary>
        /// 消える (state_ が STATE_REMOVED になる)
        /// </summary>
        public void AddCommandRemove()
        {
            AddScript(SCRIPT_REMOVE, new int[SCRIPT_STATE_NUM]);
        }

        private void AddScript(int id, int[] state)
        {
            scripts_.AddElement(new object[] { state, new JInteger(id) });
        }

        /// <summary>
        /// 実行中の命令 (object[] { int[] 作業領域, JInteger 命令 }; 無ければnull)
        /// </summary>
        public object[] GetFirstScript()
        {
            if (scripts_.Size() == 0)
            {
                return null;
            }
            return (object[])scripts_.FirstElement();
        }

        /// <summary>
        /// 実行中の命令 (SCRIPT_～; 無ければ-1)
        /// </summary>
        public int GetFirstScriptId()
        {
            object[] script = GetFirstScript();
            if (script == null)
            {
                return -1;
            }
            return ((JInteger)script[1]).IntValue();
        }
        #endregion

        /// <summary>
        /// 1フレーム進める
        /// </summary>
        public void Update()
        {
            if (state_ == STATE_REMOVED)
            {
                return;
            }
            count_++;
            if (talkWait_ > 0)
            {
                talkWait_--;
            }
            object[] script = GetFirstScript();
            if (script == null)
            {
                return;
            }
            int[] st = (int[])script[0];
            bool done = true;
            switch (((JInteger)script[1]).IntValue())
            {
                case SCRIPT_MOVE:
                    done = UpdateMove(st);
                    break;
                case SCRIPT_WAIT:
                    st[0]--;
                    done = st[0] <= 0;
                    break;
                case SCRIPT_REMOVE:
                    state_ = STATE_REMOVED;
                    break;
                case SCRIPT_TAKEOFF:
                    done = UpdateTakeOff(st);
                    break;
                case SCRIPT_LANDING:
                    done = UpdateLanding(st);
                    break;
            }
            if (done)
            {
                scripts_.RemoveElementAt(0);
            }
        }

        /// <summary>
        /// 1ドットずつ歩く。着いたら true。
        /// </summary>
        private bool UpdateMove(int[] st)
        {
            float tx = st[0] == int.MaxValue ? x_ : st[0];
            float ty = st[1] == int.MaxValue ? y_ : st[1];
            float dx = tx - x_;
            float dy = ty - y_;
            if (System.Math.Abs(dx) >= System.Math.Abs(dy))
            {
                if (dx > 0) dir_ = DIR_RIGHT;
                else if (dx < 0) dir_ = DIR_LEFT;
            }
            else
            {
                dir_ = dy > 0 ? DIR_DOWN : DIR_UP;
            }
            x_ += main.AppData.Clamp(dx, -1f, 1f);
            y_ += main.AppData.Clamp(dy, -1f, 1f);
            // Two walking frames, switched every 8 frames.
            frame_ = count_ / 8 % 2;
            if (x_ == tx && y_ == ty)
            {
                frame_ = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 離陸。段階 (st[9]) ごとに速くなり、船以外は段階4から上昇する。画面の外に出たら true。
        /// </summary>
        private bool UpdateTakeOff(int[] st)
        {
            int sign = dir_ == DIR_LEFT ? -1 : 1;
            int kind = GetTakeoffKind();
            st[8]++;
            if (st[8] >= TAKEOFF_PHASE_FRAME)
            {
                st[8] = 0;
                st[9]++;
            }
            float speed = System.Math.Min(st[9] + 1, 6) * 0.5f;
            if (kind == TAKEOFF_HELI && st[9] < 4)
            {
                // A helicopter lifts straight up first.
                h_ += 0.5f;
            }
            else
            {
                x_ += sign * speed;
                if (kind != TAKEOFF_BOAT && st[9] >= 4)
                {
                    h_ += 0.5f;
                }
            }
            return x_ < -40 || x_ > 280 || h_ > 120;
        }

        /// <summary>
        /// 着陸。離着陸の場所に近づくほど遅く低くなる。進み具合 (st[9]) は 0～9。着いたら true。
        /// </summary>
        private bool UpdateLanding(int[] st)
        {
            int tx = GetTakeoffPosition(GetTakeoffKind())[0];
            if (st[7] == 0)
            {
                // First frame: remember the distance and height to scale the descent.
                st[7] = 1;
                st[0] = main.AppData.ClampMin((int)System.Math.Abs(tx - x_), 1);
                st[1] = (int)h_;
            }
            float remain = System.Math.Abs(tx - x_);
            float speed = main.AppData.Clamp(remain / 20f, 0.5f, 3f);
            if (remain <= speed)
            {
                x_ = tx;
                h_ = 0;
                st[9] = 9;
                return true;
            }
            x_ += tx > x_ ? speed : -speed;
            remain = System.Math.Abs(tx - x_);
            h_ = st[1] * remain / st[0];
            st[9] = 9 - (int)(remain * 9 / st[0]);
            return false;
        }

        /// <summary>
        /// 遠景の乗り物の離着陸の場所の種類 (番号 0:船 1～3:ヘリ 4～:旅客機)
        /// </summary>
        private int GetTakeoffKind()
        {
            int id = 0;
            if (data_ != null && data_.type_ == DataPack.TYPE_INTEGER)
            {
                id = data_.GetInteger().IntValue();
            }
            if (id == 0) return TAKEOFF_BOAT;
            if (id <= 3) return TAKEOFF_HELI;
            return TAKEOFF_PLANE;
        }

        /// <summary>
        /// 遠景の離着陸の場所 (パブの場面の座標 x, y)
        /// </summary>
        /// <param name="kind">TAKEOFF_～</param>
        public static int[] GetTakeoffPosition(int kind)
        {
            switch (kind)
            {
                case TAKEOFF_BOAT:
                    return new int[] { 196, -46 };
                case TAKEOFF_HELI:
                    return new int[] { 44, -62 };
                default:
                    return new int[] { 120, -78 };
            }
        }

        /// <summary>
        /// 当たり判定。当たっていれば描画位置の中心からの距離の2乗、外れなら -1。
        /// 触れない物、話しかけたばかりの物 (ignoreTalkWait でなければ) は当たらない。
        /// </summary>
        public int CheckHit(int x, int y, bool ignoreTalkWait)
        {
            if (state_ == STATE_REMOVED || !Check(FLAG_TOUCH) || Check(FLAG_LOCK))
            {
                return -1;
            }
            if (!ignoreTalkWait && talkWait_ > 0)
            {
                return -1;
            }
            int[] r = boundRect_ != null ? boundRect_ : DEFAULT_BOUND_RECT;
            int left = (int)x_ + r[0];
            int top = (int)(y_ - h_) + r[1];
            if (x < left || left + r[2] <= x || y < top || top + r[3] <= y)
            {
                return -1;
            }
            int dx = x - (left + r[2] / 2);
            int dy = y - (top + r[3] / 2);
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// 描画オブジェクトを Zリスト0 に登録する (前面の範囲に入るときだけ。frontClips がnullなら必ず)
        /// </summary>
        /// <param name="viewX">表示領域の x</param>
        /// <param name="viewY">表示領域の y</param>
        /// <param name="camX">カメラの x</param>
        /// <param name="camY">カメラの y</param>
        /// <param name="frontClips">前面の範囲 {x, y, 幅, 高さ} (null可)</param>
        /// <param name="backClips">背面の範囲 (部屋のオブジェクトは前面だけに描く)</param>
        public void Render(int viewX, int viewY, int camX, int camY, int[] frontClips, int[][] backClips)
        {
            if (state_ == STATE_REMOVED)
            {
                return;
            }
            main.AppData apdat = main.AppData.GetInstance();
            if (type_ == TYPE_VIEW)
            {
                // The distant view scrolls at scroll_ percent of the camera.
                camX = camX * scroll_ / 100;
                camY = camY * scroll_ / 100;
            }
            int sx = viewX - camX + (int)x_;
            int sy = viewY - camY + (int)(y_ - h_);
            if (frontClips != null)
            {
                int[] r = boundRect_ != null ? boundRect_ : DEFAULT_BOUND_RECT;
                int left = sx + r[0];
                int top = sy + r[1];
                if (!(frontClips[0] <= left + r[2] && frontClips[1] <= top + r[3] && frontClips[0] + frontClips[2] >= left && frontClips[1] + frontClips[3] >= top))
                {
                    return;
                }
            }
            int depth = (int)y_ * DEPTH_RATE;
            int drawType = -1;
            int id = -1;
            int seb = seb_;
            int frame = frame_;
            Character chara = GetChara();
            Airplane plane = GetPlane();
            if (chara != null)
            {
                // Residents (with talks) use the resident sprites, everyone else the human ones.
                drawType = chara.talk_ != -1 ? 5 : 2;
                id = chara.id_;
            }
            else if (plane != null)
            {
                drawType = 10;
                seb = plane.GetData().seb_;
            }
            else if (data_ != null && data_.type_ == DataPack.TYPE_INTEGER)
            {
                if (type_ == TYPE_VIEW)
                {
                    drawType = 23;
                    seb = VIEW_SEB_BASE + data_.GetInteger().IntValue();
                    frame = dir_ == DIR_LEFT ? 1 : 0;
                }
                else
                {
                    // The number is the resource kind of the z-list (23 = pub).
                    drawType = data_.GetInteger().IntValue();
                }
            }
            else
            {
                drawType = 23;
            }
            if (seb >= 0)
            {
                apdat.InsertGameObject(0, drawType, id, depth, seb, frame, sx, sy);
            }
            if (Check(FLAG_EMPHASIS))
            {
                apdat.InsertGameObject(0, 4, -1, depth + 1, EMPHASIS_SEB, count_ / 8 % 2, sx, sy - EMPHASIS_Y);
            }
        }

        #region 話しかけ
        /// <summary>
        /// 話しかける。強調表示の記録を消し、話し相手を save_.ints[6] に入れて、種類ごとの画面を開く
        /// (話すだけの相手は自分の会話)。
        /// </summary>
        public void Talk()
        {
            talkWait_ = TALK_WAIT;
            main.AppData apdat = main.AppData.GetInstance();
            int emphasis = apdat.SearchRoomObjectEmphasis(this);
            if (emphasis != -1)
            {
                apdat.roomObjectEmphasis_.RemoveElementAt(emphasis);
            }
            Character chara = GetChara();
            if (chara != null)
            {
                apdat.save_.ints[6] = chara.id_;
            }
            form.SubForm sub = null;
            switch (type_)
            {
                case TYPE_CHARA:
                    if (chara != null && chara.state_ == Character.STATE_MEMBER)
                    {
                        sub = new form.SubForm(15);
                        sub.chara_ = chara;
                    }
                    break;
                case TYPE_PLANE:
                    sub = new form.SubForm(19);
                    sub.airplane_ = GetPlane();
                    break;
                case 3:
                    // The landlady takes the recruiting.
                    TalkRecruit();
                    return;
                case 4:
                    sub = new form.SubForm((int)FindScreen(main.AppData.SHOPCHARAS, chara));
                    sub.chara_ = chara;
                    break;
                case 5:
                    // The hangar seen from the pub: go there.
                    apdat.frmGame_.SetFade(2);
                    return;
                case TYPE_GUEST:
                    long screen = FindScreen(main.AppData.GUESTCHARAS, chara);
                    if (screen != -1)
                    {
                        sub = new form.SubForm((int)screen);
                        sub.chara_ = chara;
                    }
                    break;
                case 13:
                    for (int i = 0; i < apdat.decorationData_.Length && sub == null; i++)
                    {
                        if (apdat.decorationData_[i] != null && apdat.decorationData_[i].acquireOk_)
                        {
                            sub = new form.SubForm(form.SubForm.TYPE_ACQUIRE_DECORATION);
                            sub.decoration_ = apdat.decorationData_[i];
                        }
                    }
                    break;
                case 16:
                    if (present_ && (int)apdat.save_.ints[97] != -1)
                    {
                        // The resident hands over the day's present.
                        apdat.ExecuteScript(new int[] { 34, (int)apdat.save_.ints[97], 1, chara.id_ }, true, null, null, null);
                        apdat.save_.ints[97] = -1;
                        apdat.save_.lngs[17] = main.AppData.GetTimeMillis();
                        present_ = false;
                        return;
                    }
                    sub = MakeResidentTalk(chara);
                    break;
                case 21:
                case 22:
                    sub = new form.SubForm(30);
                    break;
                case 23:
                    // The mail: the news received so far, in the order they came.
                    apdat.save_.ints[149] = 0;
                    for (int i = 0; i < apdat.backnumber_.Size(); i++)
                    {
                        object[] news = (object[])apdat.backnumber_.ElementAt(i);
                        apdat.Push(form.SubForm.MakeNews(((java.lang.JInteger)news[0]).IntValue(), (string)news[1]));
                    }
                    if (apdat.backnumber_.Size() > 0)
                    {
                        return;
                    }
                    break;
                case 24:
                    data.CampaignData[] campaigns = apdat.GetPeriodCampaigns();
                    string[] names = new string[campaigns.Length];
                    for (int i = 0; i < names.Length; i++)
                    {
                        names[i] = campaigns[i].name_;
                    }
                    if (names.Length > 0)
                    {
                        sub = form.SubForm.MakeTalkForm(chara.id_, names, null);
                    }
                    break;
                case 26:
                    sub = new form.SubForm(form.SubForm.TYPE_TRIAL_LIST);
                    sub.chara_ = chara;
                    break;
            }
            if (sub == null && chara != null && chara.talk_ != -1)
            {
                sub = form.SubForm.MakeTalkForm(chara.talk_, chara.name_);
            }
            if (sub != null)
            {
                apdat.Push(sub);
            }
        }

        /// <summary>
        /// {キャラID, フラグ, 画面の種類} の表からキャラの画面の種類を引く (無ければ-1)
        /// </summary>
        private static long FindScreen(long[][] table, Character chara)
        {
            for (int i = 0; i < table.Length; i++)
            {
                if (chara != null && table[i][0] == chara.id_)
                {
                    return table[i][2];
                }
            }
            return -1;
        }

        /// <summary>
        /// 住人の会話: 自分の会話か、聞けるようになった住人の会話 (ResidentTalkData) のどれか
        /// </summary>
        private static form.SubForm MakeResidentTalk(Character chara)
        {
            main.AppData apdat = main.AppData.GetInstance();
            java.util.Vector talks = new java.util.Vector();
            for (int i = 0; i < apdat.residentTalkData_.Length; i++)
            {
                if (apdat.residentTalkData_[i] != null && apdat.residentTalkData_[i].state_ == data.ResidentTalkData.STATE_FINDED)
                {
                    talks.AddElement(apdat.residentTalkData_[i]);
                }
            }
            int pick = main.Util.Random(talks.Size() + 1);
            if (pick == talks.Size())
            {
                return form.SubForm.MakeTalkForm(chara.talk_, chara.name_);
            }
            return form.SubForm.MakeTalkForm(chara.id_, ((data.ResidentTalkData)talks.ElementAt(pick)).text_, chara.name_);
        }

        /// <summary>
        /// 種類 type のオブジェクトに話しかける (無ければ何もしない)
        /// </summary>
        public static void Talk(int type)
        {
            RoomObject obj = main.AppData.GetInstance().frmGame_.GetRoomObject(type);
            if (obj != null)
            {
                obj.FlagOff(FLAG_EMPHASIS);
                obj.Talk();
            }
        }

        /// <summary>
        /// ゲストのキャラに話しかける (パブにいなくても話せる)
        /// </summary>
        /// <param name="charaId">キャラID</param>
        public static void TalkGuest(int charaId)
        {
            main.AppData apdat = main.AppData.GetInstance();
            Character chara = apdat.characters_[charaId];
            RoomObject obj = apdat.frmGame_.GetRoomObject(TYPE_GUEST, chara, SCENE_PUB);
            if (obj == null)
            {
                obj = new RoomObject();
                obj.Init(SCENE_PUB, TYPE_GUEST, new DataPack(chara), 0, 0, 0, -1, 0, FLAG_TOUCH, null);
            }
            obj.FlagOff(FLAG_EMPHASIS);
            obj.Talk();
        }

        /// <summary>
        /// 隊員募集の話をする
        /// </summary>
        public static void TalkRecruit()
        {
            main.AppData apdat = main.AppData.GetInstance();
            if (!apdat.recruitRun_)
            {
                apdat.Push(new form.SubForm(form.SubForm.TYPE_MERCENARY_REQUIRE));
                return;
            }
            long remain = apdat.recruitTimeMax_ - (main.AppData.GetTimeMillis() - apdat.recruitBegin_);
            if (remain <= 0L)
            {
                apdat.Push(new form.SubForm(form.SubForm.TYPE_RECRUIT_LIST));
                return;
            }
            apdat.Push(form.SubForm.MakeDialog(form.MyFormBase.LT("recruit wait <0>", main.AppData.GetTimeText(remain))));
        }
        #endregion
    }
}
