/*
 * Represents one request on the quest board, built either from QuestData or as a data-less random
 * draft, and moved through the posted, accepted, invest and completed states. questData_ is read
 * according to the type: item and count for collecting, a stage id for challenge and expedition,
 * and cost and minutes for mercenary work. GetStage, GetScriptArgument, CheckClear and
 * GetInvestTimeLength all branch on that layout. Prizes are stored as flat {PackElements value,
 * count} pairs, expanded by GetPrizeList and granted by AcquirePrize through the shared AppData.
 * Serialize and Deserialize share one field order and refer to the data by id.
 */
using UnityEngine;

namespace game
{




    /// <summary>
    /// クエスト（掲示された依頼一件）
    /// </summary>
    public class Quest
    {
        /// <summary> 状態：掲示中 </summary>
        public const int STATE_POSTED = 0;
        /// <summary> 状態：受注中 </summary>
        public const int STATE_ACCEPTED = 1;
        /// <summary> 状態：派遣中（時間経過で完了） </summary>
        public const int STATE_INVEST = 2;
        /// <summary> 状態：完了 </summary>
        public const int STATE_COMPLETED = 3;

        /// <summary> 種類：素材集め（questData_ = {アイテムID, 個数}） </summary>
        public const int TYPE_COLLECT = 0;
        /// <summary> 種類：討伐（questData_ = {ステージID}） </summary>
        public const int TYPE_CHALLENGE = 1;
        /// <summary> 種類：探索（questData_ = {ステージID}） </summary>
        public const int TYPE_EXPEDITION = 2;
        /// <summary> 種類：派遣（questData_ = {費用, 派遣時間(分)}） </summary>
        public const int TYPE_MERCENARY = 3;

        /// <summary> 派遣時間の既定値（分） </summary>
        public const int INVEST_MINUTES = 60;

        /// <summary> ID </summary>
        public int id_ = -1;
        /// <summary> 種類 </summary>
        public int questType_;
        /// <summary> クエストデータ </summary>
        public data.QuestData data_;
        /// <summary> 依頼人（キャラクターID） </summary>
        public int client_ = -1;
        /// <summary> 状態 </summary>
        public int state_;
        /// <summary> レベル </summary>
        public int level_ = 1;
        /// <summary> 内容（種類ごとの数値） </summary>
        public int[] questData_ = new int[0];
        /// <summary> 報酬（{PackElementsの値, 個数}の繰り返し） </summary>
        public int[] prizeItems_ = new int[0];
        /// <summary> ボス（[位置]{生物ID, -1}） </summary>
        public int[][] boss_;
        /// <summary> ボスのリーダー（生物ID、-1:なし） </summary>
        public int bossLeader_ = -1;
        /// <summary> 掲示開始時刻 </summary>
        public long postTimeBegin_;
        /// <summary> 掲示期間（-1:無期限） </summary>
        public long postTimeLength_ = -1;
        /// <summary> 派遣開始時刻 </summary>
        public long investStartTime_;
        /// <summary> ランクポイント </summary>
        public int rankPoint_;


        #region Init メソッド
        /// <summary>
        /// データ無しで初期化する（ランダムクエストの下書き）
        /// </summary>
        public void Init()
        {
            // Resets everything except questType_, which keeps its old value; Init(qdata) sets it
            // right after calling this.
            data_ = null;
            id_ = -1;
            client_ = -1;
            state_ = STATE_POSTED;
            level_ = 1;
            questData_ = new int[0];
            prizeItems_ = new int[0];
            boss_ = null;
            bossLeader_ = -1;
            postTimeBegin_ = 0;
            postTimeLength_ = -1;
            investStartTime_ = 0;
            rankPoint_ = 0;
        }

        /// <summary>
        /// データから初期化する
        /// </summary>
        public void Init(data.QuestData qdata)
        {
            Init();
            data_ = qdata;
            questType_ = qdata.questType_;
            client_ = qdata.client_;
            // The content array is cloned, so later edits to this quest's questData_ leave the
            // shared QuestData untouched. A data drop item of -1 leaves the prize list empty.
            questData_ = (int[])qdata.questData_.Clone();
            // The data's drop item (a PackElements value) is the prize.
            if (qdata.dropItem_ != -1)
                prizeItems_ = new int[] { qdata.dropItem_, qdata.dropItemNum_ };
        }
        #endregion

        #region 取得
        /// <summary>
        /// ランダムクエストか
        /// </summary>
        public bool IsRandomQuest()
        {
            // A quest without data counts as random, and so does one whose data says it is.
            return data_ == null || data_.IsRandomQuest();
        }

        /// <summary>
        /// 名前を得る（種類の名前。<0>以降にスクリプト引数が入る）
        /// </summary>
        public string GetName()
        {
            // An unknown type gives an empty name. Otherwise the type's name template and the
            // tab-separated argument string from GetScriptArgument are passed to
            // StringUtil.Replace.
            if (questType_ < 0 || questType_ >= data.QuestData.QUESTTYPENAMES.Length) return "";
            return kairo.unity.util.StringUtil.Replace(data.QuestData.QUESTTYPENAMES[questType_], GetScriptArgument());
        }

        /// <summary>
        /// スクリプトやイベントに渡す引数（依頼人の名前、対象、数をタブ区切り）
        /// </summary>
        public string GetScriptArgument()
        {
            main.AppData apdat = main.AppData.GetInstance();
            string client = "";
            // The client name is used only for an in-range id with a non-null entry; otherwise
            // that field stays empty.
            if (0 <= client_ && client_ < apdat.characters_.Length && apdat.characters_[client_] != null)
                client = apdat.characters_[client_].name_;
            string target = "";
            string num = "";
            // Collect quests need both the item id and the count. The item id indexes the item
            // table without a range check.
            if (questType_ == TYPE_COLLECT && questData_.Length >= 2)
            {
                target = apdat.itemData_[questData_[0]].name_;
                num = questData_[1].ToString();
            }
            else if (questType_ == TYPE_CHALLENGE || questType_ == TYPE_EXPEDITION)
            {
                data.StageData stage = GetStage();
                if (stage != null)
                    target = stage.name_;
                // For stage quests the third field holds the boss leader's name instead of a
                // number, and it stays empty when there is no leader.
                if (bossLeader_ != -1)
                    num = apdat.creatureData_[bossLeader_].name_;
            }
            else if (questType_ == TYPE_MERCENARY && questData_.Length >= 1)
            {
                // Mercenary quests put the cost in the third field and leave the target empty.
                num = questData_[0].ToString();
            }
            // There are always three fields and two tabs. A request for three items gives client
            // name, item name and 3; unused fields are empty strings.
            return client + "\t" + target + "\t" + num;
        }

        /// <summary>
        /// 関係するキャラクター（依頼人）のID
        /// </summary>
        public int GetChara()
        {
            return client_;
        }

        /// <summary>
        /// 行き先のステージ（ステージの無いクエストはnull）
        /// </summary>
        public data.StageData GetStage()
        {
            // Only challenge and expedition quests have a stage. Other types, or an empty
            // questData_, give null.
            if ((questType_ != TYPE_CHALLENGE && questType_ != TYPE_EXPEDITION) || questData_.Length < 1) return null;
            return main.AppData.GetInstance().stageData_[questData_[0]];
        }

        /// <summary>
        /// 行き先のエリア
        /// </summary>
        public data.AreaData GetField()
        {
            data.StageData stage = GetStage();
            // A null from GetStage passes through, so quests without a stage have no area.
            if (stage == null) return null;
            return main.AppData.GetInstance().areaData_[stage.area_];
        }

        /// <summary>
        /// 出発に必要なスタミナ
        /// </summary>
        public int GetStaminaCost()
        {
            data.StageData stage = GetStage();
            // Quests without a stage cost no stamina.
            return stage == null ? 0 : stage.staminaCost_;
        }

        /// <summary>
        /// 掲示の残り時間（-1:無期限）
        /// </summary>
        public long GetPostedRemainingTime()
        {
            // An unlimited post reports -1, and an expired one reports 0, never a negative value.
            // Begin 1000, length 5000 and now 7000 give max(0, -1000) = 0.
            if (postTimeLength_ == -1) return -1;
            return System.Math.Max(0L, postTimeBegin_ + postTimeLength_ - main.AppData.GetTimeMillis());
        }

        /// <summary>
        /// 派遣にかかる時間
        /// </summary>
        public long GetInvestTimeLength()
        {
            // Uses questData_[1] whenever at least two ints are present, whatever the type;
            // otherwise it uses 60 minutes. 90 minutes gives 90 * 60 * 1000 = 5,400,000 ms, and
            // the long literals keep the product from overflowing int.
            int minutes = questData_.Length >= 2 ? questData_[1] : INVEST_MINUTES;
            return minutes * 60L * 1000L;
        }

        /// <summary>
        /// 報告（開始）できる状態か
        /// </summary>
        public bool CheckClear()
        {
            main.AppData apdat = main.AppData.GetInstance();
            if (questType_ == TYPE_COLLECT)
            {
                // The needed items must be in stock while the request is accepted.
                return state_ == STATE_ACCEPTED && questData_.Length >= 2 && apdat.GetStockItem(questData_[0]) >= questData_[1];
            }
            if (questType_ == TYPE_MERCENARY)
            {
                // A paid request can start once the cost can be paid.
                return state_ == STATE_POSTED && questData_.Length >= 1 && apdat.CheckMoney(questData_[0]);
            }
            // Stage requests are cleared in battle, not by reporting.
            return false;
        }

        /// <summary>
        /// 報酬の一覧（{0, PackElementsの値, 個数}の並び）
        /// </summary>
        public int[][] GetPrizeList()
        {
            // Integer division drops an odd trailing value, and null gives an empty list. A pair
            // {a, 2} becomes the row {0, a, 2}; the leading 0 is always 0 here.
            int n = prizeItems_ == null ? 0 : prizeItems_.Length / 2;
            int[][] list = new int[n][];
            for (int i = 0; i < n; i++)
                list[i] = new int[] { 0, prizeItems_[i * 2], prizeItems_[i * 2 + 1] };
            return list;
        }
        #endregion

        #region 状態
        public void ChangeState(int state)
        {
            state_ = state;
            // Only entering STATE_INVEST stamps the start time; other states keep the earlier
            // stamp.
            if (state == STATE_INVEST)
                investStartTime_ = main.AppData.GetTimeMillis();
        }

        /// <summary>
        /// 報酬を受け取る
        /// </summary>
        public void AcquirePrize()
        {
            main.AppData apdat = main.AppData.GetInstance();
            int[][] prizes = GetPrizeList();
            for (int i = 0; i < prizes.Length; i++)
            {
                // Entries whose value does not unpack to a pack are skipped.
                DataPack pack = apdat.UnpackElements(prizes[i][1]);
                int num = prizes[i][2];
                if (pack == null) continue;
                if (pack.type_ == DataPack.TYPE_ITEM)
                {
                    Item item = pack.GetItem();
                    // Item ids 0, 10 and 20 stand for money, points and medals.
                    if (item.GetItemId() == 0)
                        apdat.AddMoney(num);
                    else if (item.GetItemId() == 10)
                        apdat.AddPoint(num);
                    else if (item.GetItemId() == 20)
                        apdat.AddMedal(num, 2, new int[0]);
                    else
                        apdat.AddStockItem(item.GetItemId(), item.GetQuality(), num);
                }
                else if (pack.type_ == DataPack.TYPE_PARTS)
                {
                    Parts parts = pack.GetParts();
                    // The first part added is the pack's own instance and the rest are fresh
                    // copies, so num parts are stored without sharing one object.
                    for (int n = 0; n < num; n++)
                    {
                        apdat.AddStockParts(n == 0 ? parts : CopyParts(parts), true);
                    }
                }
                else if (pack.type_ == DataPack.TYPE_PLANE)
                {
                    // One plane is registered and added; the count is not used for planes.
                    Airplane plane = pack.GetPlane();
                    plane.Regist();
                    apdat.AddAirplane(plane);
                }
            }
        }

        private static Parts CopyParts(Parts src)
        {
            // A fresh part from the same data carries over only quality and attribute. Level,
            // experience, the fixed flag, special effects and slot contents come from Init's
            // defaults.
            Parts parts = new Parts(src.GetData());
            parts.SetQuality(src.quality_);
            parts.attribute_ = src.attribute_;
            return parts;
        }
        #endregion

        #region Serialize / Deserialize メソッド
        /// <summary>
        /// シリアライズ
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            // Order: id, type, data id (-1 none), client, state, level, questData_, prizeItems_
            // (each length then values), boss_ (row count, then two ints per row), boss leader,
            // post begin, post length, invest start, rank point.
            kairo.unity.util.StreamUtil.WriteInt(os, id_);
            kairo.unity.util.StreamUtil.WriteInt(os, questType_);
            // Random quests without data are written with data id -1.
            kairo.unity.util.StreamUtil.WriteInt(os, data_ == null ? -1 : data_.id_);
            kairo.unity.util.StreamUtil.WriteInt(os, client_);
            kairo.unity.util.StreamUtil.WriteInt(os, state_);
            kairo.unity.util.StreamUtil.WriteInt(os, level_);
            WriteInts(os, questData_);
            WriteInts(os, prizeItems_);
            // A null boss_ is written as a row count of -1, which differs from an empty array (0),
            // so Deserialize can restore null. Each row writes only its first two ints.
            int rows = boss_ == null ? -1 : boss_.Length;
            kairo.unity.util.StreamUtil.WriteInt(os, rows);
            for (int i = 0; i < rows; i++)
            {
                kairo.unity.util.StreamUtil.WriteInt(os, boss_[i][0]);
                kairo.unity.util.StreamUtil.WriteInt(os, boss_[i][1]);
            }
            kairo.unity.util.StreamUtil.WriteInt(os, bossLeader_);
            kairo.unity.util.StreamUtil.WriteLong(os, postTimeBegin_);
            kairo.unity.util.StreamUtil.WriteLong(os, postTimeLength_);
            kairo.unity.util.StreamUtil.WriteLong(os, investStartTime_);
            kairo.unity.util.StreamUtil.WriteInt(os, rankPoint_);
        }

        /// <summary>
        /// デシリアライズ（Serializeと同じ順）
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            main.AppData apdat = main.AppData.GetInstance();
            id_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            questType_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            int dataId = kairo.unity.util.StreamUtil.ReadInt(stream);
            // The stored id indexes the shared quest data table; -1 restores a quest without data.
            data_ = dataId == -1 ? null : apdat.questData_[dataId];
            client_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            state_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            level_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            questData_ = ReadInts(stream);
            prizeItems_ = ReadInts(stream);
            int rows = kairo.unity.util.StreamUtil.ReadInt(stream);
            // A negative count restores null and skips the loop.
            boss_ = rows < 0 ? null : new int[rows][];
            for (int i = 0; i < rows; i++)
            {
                boss_[i] = new int[2];
                boss_[i][0] = kairo.unity.util.StreamUtil.ReadInt(stream);
                boss_[i][1] = kairo.unity.util.StreamUtil.ReadInt(stream);
            }
            bossLeader_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            postTimeBegin_ = kairo.unity.util.StreamUtil.ReadLong(stream);
            postTimeLength_ = kairo.unity.util.StreamUtil.ReadLong(stream);
            investStartTime_ = kairo.unity.util.StreamUtil.ReadLong(stream);
            rankPoint_ = kairo.unity.util.StreamUtil.ReadInt(stream);
        }

        private static void WriteInts(java.io.OutputStream os, int[] values)
        {
            // A null array is written with length 0, so it reads back as an empty array, not null.
            int n = values == null ? 0 : values.Length;
            kairo.unity.util.StreamUtil.WriteInt(os, n);
            for (int i = 0; i < n; i++)
                kairo.unity.util.StreamUtil.WriteInt(os, values[i]);
        }

        private static int[] ReadInts(java.io.InputStream stream)
        {
            // Reads the count and then that many ints, mirroring WriteInts.
            int[] values = new int[kairo.unity.util.StreamUtil.ReadInt(stream)];
            for (int i = 0; i < values.Length; i++)
                values[i] = kairo.unity.util.StreamUtil.ReadInt(stream);
            return values;
        }
        #endregion
    }
}
