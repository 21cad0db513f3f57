/*
 * Tracks one lab job as a kind, an optional target pack, a start time and a length in
 * milliseconds. Progress and remaining time are worked out from the app clock on each call, not
 * counted per frame. Start calls Stop first, then callers fill insertData_ and analyzeResult_. A
 * finished job stays until Stop is called, while Cancel first returns the queued parts and items
 * to stock. Serialize saves the target as a plane id, as an index into parts_ or as a whole pack,
 * and Deserialize reads the same order and looks those references up in lists that must already be
 * loaded.
 */
namespace game.room
{
    using StreamUtil = kairo.unity.util.StreamUtil;

    /// <summary>
    /// ラボ・ホールの作業 (機体の改修・修理、パーツの整備、アイテムの解析、技術の進化)
    /// 作業は開始時刻と長さで進み、終わっても Stop されるまで残る。
    /// </summary>
    public class LaboTask
    {
        /// <summary> 種類:作業なし </summary>
        public const int TYPE_NONE = -1;
        /// <summary> 種類:機体の改修 </summary>
        public const int TYPE_IMPROVE = 1;
        /// <summary> 種類:機体の修理 </summary>
        public const int TYPE_REPAIR = 2;
        /// <summary> 種類:アイテムの解析 </summary>
        public const int TYPE_ANALYZE = 3;
        /// <summary> 種類:技術の進化 </summary>
        public const int TYPE_TECHNOLOGY = 4;
        /// <summary> 種類:パーツの整備 </summary>
        public const int TYPE_REINFORCE = 5;

        /// <summary> 1分 (ミリ秒) </summary>
        private const long MINUTE = 60L * 1000L;

        /// <summary> 保存する対象の種類:なし </summary>
        private const int TARGET_NONE = -1;
        /// <summary> 保存する対象の種類:所持機体 (id_ で探す) </summary>
        private const int TARGET_PLANE = 0;
        /// <summary> 保存する対象の種類:倉庫のパーツ (parts_ の位置) </summary>
        private const int TARGET_PARTS = 1;
        /// <summary> 保存する対象の種類:その他 (DataPack ごと) </summary>
        private const int TARGET_PACK = 2;

        /// <summary> 種類 </summary>
        public int type_;
        /// <summary> 作業の対象 (機体・パーツ...; 無ければnull) </summary>
        public DataPack target_;
        /// <summary>
        /// 解析結果 [アイテムごと][列]
        /// 列: 0 元のアイテムID, 1 元の品質, 2 成功(1)か, 3 できたアイテムID(-1:なし), 4 その品質, 5 その数
        /// </summary>
        public int[][] analyzeResult_;
        /// <summary> 整備で差し込むアイテム (DataPack の並び) </summary>
        public java.util.Vector insertData_;
        /// <summary> 開始時刻 </summary>
        private long beginTime_;
        /// <summary> 作業の長さ (ミリ秒) </summary>
        private long workTime_;
        /// <summary> 終わったことを知らせたか (Hangar.Update が一度だけ知らせる) </summary>
        internal bool finishNotified_;

        public LaboTask()
        {
            // The vector is made once here and only cleared later; Stop, called next, calls
            // RemoveAllElements on it and would throw if it were null.
            insertData_ = new java.util.Vector();
            Stop();
        }

        /// <summary>
        /// 進み具合 (0～100)。作業が無ければ0。
        /// </summary>
        public int GetProgressRatio()
        {
            if (type_ == TYPE_NONE)
            {
                return 0;
            }
            // A zero or negative length counts as done at once, which also keeps the division
            // below from dividing by zero.
            if (workTime_ <= 0)
            {
                return 100;
            }
            long elapsed = main.AppData.GetTimeMillis() - beginTime_;
            // For example, 90000 ms into a 360000 ms job gives 90000*100/360000 = 25. A clock
            // before beginTime_ gives 0, and any time past the end gives 100.
            return (int)main.AppData.Clamp(elapsed * 100 / workTime_, 0L, 100L);
        }

        /// <summary>
        /// 残り時間 (ミリ秒、0以上)。作業が無ければ0。
        /// </summary>
        public long GetRemainingTime()
        {
            if (type_ == TYPE_NONE)
            {
                return 0;
            }
            // For example, a job started at 1000 with 300000 ms ends at 301000, so at 241000 this
            // returns 60000, and after the end it returns 0.
            return main.AppData.ClampMin(beginTime_ + workTime_ - main.AppData.GetTimeMillis(), 0L);
        }

        /// <summary>
        /// 作業を始める (結果の材料は呼び出し側が insertData_・analyzeResult_ に入れる)
        /// </summary>
        /// <param name="type">種類</param>
        /// <param name="target">対象 (無ければnull)</param>
        /// <param name="workTime">作業の長さ (ミリ秒)</param>
        public void Start(int type, DataPack target, long workTime)
        {
            // Clears the previous target, results, queued inserts and notice flag so the new job
            // inherits none of them; unlike Cancel, it returns nothing to stock.
            Stop();
            type_ = type;
            target_ = target;
            beginTime_ = main.AppData.GetTimeMillis();
            workTime_ = workTime;
        }

        /// <summary>
        /// 作業を終える (結果を受け取ったあとで呼ぶ)
        /// </summary>
        public void Stop()
        {
            type_ = TYPE_NONE;
            target_ = null;
            // An empty array rather than null, so analyzeResult_ is never null after Stop and can
            // be written by Serialize as it stands.
            analyzeResult_ = new int[0][];
            insertData_.RemoveAllElements();
            beginTime_ = 0;
            workTime_ = 0;
            // Cleared so that the end of the next job can be reported again.
            finishNotified_ = false;
        }

        /// <summary>
        /// 作業を取りやめる (対象が無くなったとき)。結果は出ず、取り付けを待つパーツとアイテムはストックに戻る。
        /// </summary>
        public void Cancel()
        {
            main.AppData apdat = main.AppData.GetInstance();
            // Each queued pack may hold a part, an item or both: a part goes back to the stock
            // list and an item adds 1 to its own stock.
            for (int i = 0; i < insertData_.Size(); i++)
            {
                DataPack pack = (DataPack)insertData_.ElementAt(i);
                if (pack.GetParts() != null)
                {
                    apdat.AddStockParts(pack.GetParts(), false);
                }
                if (pack.GetItem() != null)
                {
                    pack.GetItem().AddStock(1L);
                }
            }
            // Stop must come after the loop, since it empties insertData_.
            Stop();
        }

        /// <summary>
        /// 機体にパーツを付ける(attach)・外す作業の時間 (ミリ秒)
        /// 付ける: 5分 + パーツの価値 1 につき 1分。外す: 2分 + 価値 2 につき 1分。
        /// </summary>
        public static long GetWorkTime(Airplane airplane, Parts parts, bool attach)
        {
            // Negative values count as 0. For a part worth 7, attaching takes (5+7) minutes =
            // 720000 ms, and detaching takes 2 + 7/2 = 5 minutes, because of integer division.
            int value = main.AppData.ClampMin(parts.GetData().GetValue(), 0);
            if (attach)
            {
                return (5 + value) * MINUTE;
            }
            return (2 + value / 2) * MINUTE;
        }

        /// <summary>
        /// パーツにアイテムを差し込む(insert)・抜く作業の時間 (ミリ秒)
        /// </summary>
        public static long GetWorkTime(Parts parts, Item item, bool insert)
        {
            // With recover false, taking an item out always takes 1 minute, whatever its value.
            return GetWorkTime(parts, item, insert, false);
        }

        /// <summary>
        /// パーツにアイテムを差し込む(insert)・抜く作業の時間 (ミリ秒)
        /// 差し込む: 3分 + アイテムの価値 1 につき 1分。抜く: 1分、取り戻す(recover)ときは価値の分を足す。
        /// </summary>
        public static long GetWorkTime(Parts parts, Item item, bool insert, bool recover)
        {
            // For an item worth 4, inserting takes 7 minutes, removing takes 1, and removing with
            // recover takes 5; negative values count as 0.
            int value = main.AppData.ClampMin(item.GetValue(), 0);
            if (insert)
            {
                return (3 + value) * MINUTE;
            }
            return (1 + (recover ? value : 0)) * MINUTE;
        }

        /// <summary>
        /// シリアライズ
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            // The kind comes first, and for an empty job it is the whole record; Deserialize stops
            // at the same point.
            StreamUtil.WriteInt(os, type_);
            if (type_ == TYPE_NONE)
            {
                return;
            }
            StreamUtil.WriteLong(os, beginTime_);
            StreamUtil.WriteLong(os, workTime_);
            main.AppData apdat = main.AppData.GetInstance();
            // Planes and stored parts are saved as references so the loaded task points at the
            // same objects as the loaded lists; anything else is saved by value.
            if (target_ == null)
            {
                StreamUtil.WriteInt(os, TARGET_NONE);
            }
            else if (target_.data_ is Airplane)
            {
                StreamUtil.WriteInt(os, TARGET_PLANE);
                // Only the id is written, and on load it is looked up again in airplanes_ and then
                // salvageAirplanes_.
                StreamUtil.WriteInt(os, ((Airplane)target_.data_).id_);
            }
            else if (target_.data_ is Parts && apdat.parts_.IndexOf(target_.data_) != -1)
            {
                StreamUtil.WriteInt(os, TARGET_PARTS);
                StreamUtil.WriteInt(os, apdat.parts_.IndexOf(target_.data_));
            }
            else
            {
                StreamUtil.WriteInt(os, TARGET_PACK);
                // Saved by value, so on load the target is a new pack rather than a shared object.
                target_.Serialize(os);
            }
            // The number of packs comes first so Deserialize knows how many to read.
            StreamUtil.WriteInt(os, insertData_.Size());
            for (int i = 0; i < insertData_.Size(); i++)
            {
                ((DataPack)insertData_.ElementAt(i)).Serialize(os);
            }
            StreamUtil.WriteArray(os, analyzeResult_);
        }

        /// <summary>
        /// デシリアライズ (Serialize と同じ順。機体・パーツの一覧を先に読んでおくこと)
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            // Stop first, so loading over a live task keeps none of its data, and an empty record
            // leaves the task stopped.
            Stop();
            int type = StreamUtil.ReadInt(stream);
            if (type == TYPE_NONE)
            {
                return;
            }
            type_ = type;
            beginTime_ = StreamUtil.ReadLong(stream);
            workTime_ = StreamUtil.ReadLong(stream);
            main.AppData apdat = main.AppData.GetInstance();
            int targetType = StreamUtil.ReadInt(stream);
            if (targetType == TARGET_PLANE)
            {
                int id = StreamUtil.ReadInt(stream);
                Airplane plane = SearchPlane(apdat.airplanes_, id);
                if (plane == null)
                {
                    plane = SearchPlane(apdat.salvageAirplanes_, id);
                }
                // If neither list has the id, the job still loads its times but with a null
                // target.
                target_ = plane == null ? null : new DataPack(plane);
            }
            else if (targetType == TARGET_PARTS)
            {
                int index = StreamUtil.ReadInt(stream);
                // An index outside parts_ gives a null target instead of throwing.
                target_ = (0 <= index && index < apdat.parts_.Size()) ? new DataPack((Parts)apdat.parts_.ElementAt(index)) : null;
            }
            else if (targetType == TARGET_PACK)
            {
                target_ = new DataPack();
                target_.Deserialize(stream);
            }
            // A target kind that is none of the three leaves target_ null and reading goes on with
            // the insert packs.
            int n = StreamUtil.ReadInt(stream);
            for (int i = 0; i < n; i++)
            {
                DataPack pack = new DataPack();
                pack.Deserialize(stream);
                insertData_.AddElement(pack);
            }
            n = StreamUtil.ReadInt(stream);
            // A negative row count is read as 0; each row below has its own length, which is
            // treated the same way.
            analyzeResult_ = new int[n < 0 ? 0 : n][];
            for (int i = 0; i < analyzeResult_.Length; i++)
            {
                int m = StreamUtil.ReadInt(stream);
                analyzeResult_[i] = new int[m < 0 ? 0 : m];
                for (int j = 0; j < analyzeResult_[i].Length; j++)
                {
                    analyzeResult_[i][j] = StreamUtil.ReadInt(stream);
                }
            }
        }

        /// <summary>
        /// Returns the first plane whose id_ matches, skipping null entries; a null vector or no
        /// match returns null.
        /// </summary>
        private static Airplane SearchPlane(java.util.Vector planes, int id)
        {
            for (int i = 0; planes != null && i < planes.Size(); i++)
            {
                Airplane plane = (Airplane)planes.ElementAt(i);
                if (plane != null && plane.id_ == id)
                {
                    return plane;
                }
            }
            return null;
        }
    }
}
