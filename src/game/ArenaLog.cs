/*
 * Records one arena match, either a challenge the player made or one the player received, with
 * both teams' summaries, the match details, score changes and state flags. A team summary is
 * flattened into one tab-separated string by MakeInfo and read back by ParseInfo, which reads
 * missing or non-numeric numbers as 0 and drops members whose fields are cut short. Serialize and
 * Deserialize write and read the fields in one fixed order, so a field added to one must be added
 * to the other at the same place. members_ is never stored: Deserialize rebuilds it from vsInfo_
 * as its last step.
 */
namespace game
{
    using StreamUtil = kairo.unity.util.StreamUtil;
    using Character = data.Character;

    /// <summary>
    /// 決闘場の対戦記録
    /// 攻撃記録(Offence)は自分が挑んだもの、防衛記録(Defence)はサーバから届く挑まれたもの。
    /// my～ は記録の持ち主の側、vs～ は相手の側 (防衛記録では挑んできた側)。
    /// </summary>
    public class ArenaLog
    {
        /// <summary>
        /// 記録の種類 (AppData.arenaLog_ の添字: [0] 防衛、[1] 攻撃)
        /// </summary>
        public enum LogType
        {
            /// <summary>
            /// Serialize stores these values as ints and Deserialize casts them back, so
            /// renumbering them changes the meaning of logs already saved.
            /// </summary>
            Defence = 0,
            Offence = 1,
        }

        /// <summary> 逆恨み(リベンジ)を受け付ける時間 (ミリ秒) </summary>
        public const long REVENGE_TIME = 24L * 60 * 60 * 1000;

        /// <summary> チーム情報の区切り </summary>
        private const char INFO_SEPARATOR = '\t';
        /// <summary> チーム情報のメンバー一人あたりの項目数 </summary>
        private const int INFO_MEMBER_FIELDS = 8;

        /// <summary> 種類 </summary>
        private LogType type_;
        /// <summary> 攻撃キー (同じ相手への攻撃を見分ける) </summary>
        public int key_;
        /// <summary> 相手のフレンドID </summary>
        public int vsFriendid_;
        /// <summary> 自分側のチーム情報 (MakeInfo の文字列) </summary>
        public string myInfo_;
        /// <summary> 相手側のチーム情報 (MakeInfo の文字列) </summary>
        public string vsInfo_;
        /// <summary> 対戦時刻 </summary>
        public long timestamp_;
        /// <summary> パイロットと機体の詳細 (SerializeUpload の並び) </summary>
        public byte[] data_;
        /// <summary> 結果 (0:負け 1:勝ち) </summary>
        public int result_;
        /// <summary> 自分側のスコア増減 </summary>
        public int myScore_;
        /// <summary> 相手側のスコア増減 </summary>
        public int vsScore_;
        /// <summary> リベンジで決まったスコア </summary>
        public int revengeScore_;
        /// <summary> 決着したか </summary>
        public bool decision_;
        /// <summary> リベンジ済みか </summary>
        public bool isRevenge_;
        /// <summary> スコアを送信したか </summary>
        public bool sendScore_;
        /// <summary> 記録を送信したか </summary>
        public bool sendLog_;
        /// <summary> まだ見ていない記録か </summary>
        public bool new_;
        /// <summary> 相手側のメンバー (UnpackInfo で vsInfo_ から作る) </summary>
        public Character[] members_;

        public ArenaLog(LogType type)
        {
            type_ = type;
            key_ = -1;
            vsFriendid_ = -1;
            // Fields start empty rather than null; an empty members_ is the same result UnpackInfo
            // gives for an empty vsInfo_.
            myInfo_ = string.Empty;
            vsInfo_ = string.Empty;
            data_ = new byte[0];
            members_ = new Character[0];
            // A defence log arrives from the server unseen.
            new_ = type == LogType.Defence;
        }

        /// <summary>
        /// リベンジできる残り時間 (ミリ秒、0以上)
        /// </summary>
        public long GetRevangeRemainTime()
        {
            // For example, with timestamp_ at 1,000 and the clock at 86,001,000, remain is 1,000 +
            // 86,400,000 - 86,001,000 = 400,000 ms; once the window has passed the value is
            // clamped to 0. This relies on timestamp_ and the clock using the same unit.
            long remain = timestamp_ + REVENGE_TIME - kairo.unity.util.ClockTime.GetTime();
            return remain < 0 ? 0 : remain;
        }

        /// <summary>
        /// チーム情報を文字列にまとめる
        /// 並び: チーム名, ランク, スコア, 人数, 人数分の (id, 名前, 種類, 頭, 性別, 職業, レベル, オーラ)
        /// </summary>
        /// <param name="teamName">チーム名</param>
        /// <param name="rank">ランク</param>
        /// <param name="score">スコア</param>
        /// <param name="members">メンバー (nullは飛ばす)</param>
        public static string MakeInfo(string teamName, int rank, int score, Character[] members)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Non-null members are counted first because the count field comes before the member
            // fields; for {A, null, B} the count is 2 and the string has 4 + 2 * 8 = 20 fields.
            int count = 0;
            if (members != null)
            {
                foreach (Character c in members)
                {
                    if (c != null) count++;
                }
            }
            // Only the free-text fields go through Clean, so a tab in a team or member name cannot
            // shift every field after it.
            sb.Append(Clean(teamName)).Append(INFO_SEPARATOR).Append(rank).Append(INFO_SEPARATOR).Append(score).Append(INFO_SEPARATOR).Append(count);
            if (members != null)
            {
                foreach (Character c in members)
                {
                    // Null entries are skipped here just as in the count above, so the count
                    // always matches the number of member groups written.
                    if (c == null) continue;
                    sb.Append(INFO_SEPARATOR).Append(c.id_);
                    sb.Append(INFO_SEPARATOR).Append(Clean(c.name_));
                    sb.Append(INFO_SEPARATOR).Append(c.type_);
                    sb.Append(INFO_SEPARATOR).Append(c.head_);
                    sb.Append(INFO_SEPARATOR).Append(c.gender_);
                    sb.Append(INFO_SEPARATOR).Append(c.job_);
                    sb.Append(INFO_SEPARATOR).Append(c.level_);
                    sb.Append(INFO_SEPARATOR).Append(c.auraLevel_);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 相手側のチーム情報 (vsInfo_) からメンバーを作る
        /// </summary>
        public void UnpackInfo()
        {
            members_ = ParseInfo(vsInfo_, out _, out _, out _);
        }

        /// <summary>
        /// MakeInfo の文字列を読む。読めない部分は空として扱う。
        /// </summary>
        internal static Character[] ParseInfo(string info, out string teamName, out int rank, out int score)
        {
            teamName = string.Empty;
            rank = 0;
            score = 0;
            if (string.IsNullOrEmpty(info))
            {
                return new Character[0];
            }
            // Split keeps empty fields, so an empty team name still takes f[0] and the fields
            // after it keep their positions.
            string[] f = info.Split(INFO_SEPARATOR);
            teamName = f[0];
            rank = ToInt(f, 1);
            score = ToInt(f, 2);
            int count = main.AppData.ClampMin(ToInt(f, 3), 0);
            // Members cut short by a damaged string are dropped.
            count = System.Math.Min(count, (f.Length - 4) / INFO_MEMBER_FIELDS);
            // With 19 fields, (19 - 4) / 8 = 1, so at most one member is built even if the count
            // field says more; this keeps every f[c + 7] in range.
            Character[] members = new Character[count];
            for (int i = 0; i < count; i++)
            {
                // Member i starts at field 4 + i * 8; the second member (i = 1) starts at field
                // 12.
                int c = 4 + i * INFO_MEMBER_FIELDS;
                Character chara = new Character();
                chara.id_ = ToInt(f, c);
                chara.name_ = f[c + 1];
                chara.type_ = ToInt(f, c + 2);
                chara.head_ = ToInt(f, c + 3);
                chara.gender_ = ToInt(f, c + 4);
                chara.job_ = ToInt(f, c + 5);
                chara.level_ = ToInt(f, c + 6);
                chara.auraLevel_ = ToInt(f, c + 7);
                members[i] = chara;
            }
            return members;
        }

        private static int ToInt(string[] f, int i)
        {
            int v;
            // An index past the end and a non-numeric field both give 0, so a short string yields
            // rank and score 0 instead of throwing.
            if (i < f.Length && int.TryParse(f[i], out v))
            {
                return v;
            }
            return 0;
        }

        /// <summary>
        /// 区切りに使う文字を取り除く
        /// </summary>
        private static string Clean(string s)
        {
            // A null name becomes an empty string, so a member with no name still fills its field.
            if (s == null) return string.Empty;
            return s.Replace(INFO_SEPARATOR, ' ');
        }

        /// <summary>
        /// シリアライズ
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            // This order is the saved format; Deserialize reads the same fields in the same order.
            StreamUtil.WriteInt(os, (int)type_);
            StreamUtil.WriteInt(os, key_);
            StreamUtil.WriteInt(os, vsFriendid_);
            StreamUtil.WriteString(os, myInfo_);
            StreamUtil.WriteString(os, vsInfo_);
            StreamUtil.WriteLong(os, timestamp_);
            // Deserialize reads a length int here and then that many bytes, so this write must put
            // the length before the bytes.
            StreamUtil.Write(os, data_, true);
            StreamUtil.WriteInt(os, result_);
            StreamUtil.WriteInt(os, myScore_);
            StreamUtil.WriteInt(os, vsScore_);
            StreamUtil.WriteInt(os, revengeScore_);
            StreamUtil.WriteBoolean(os, decision_);
            StreamUtil.WriteBoolean(os, isRevenge_);
            StreamUtil.WriteBoolean(os, sendScore_);
            StreamUtil.WriteBoolean(os, sendLog_);
            StreamUtil.WriteBoolean(os, new_);
        }

        /// <summary>
        /// デシリアライズ (Serialize と同じ順。最後にメンバーを作り直す)
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            type_ = (LogType)StreamUtil.ReadInt(stream);
            key_ = StreamUtil.ReadInt(stream);
            vsFriendid_ = StreamUtil.ReadInt(stream);
            myInfo_ = StreamUtil.ReadString(stream);
            vsInfo_ = StreamUtil.ReadString(stream);
            timestamp_ = StreamUtil.ReadLong(stream);
            int n = StreamUtil.ReadInt(stream);
            // A negative length is read as an empty array rather than making the allocation fail.
            data_ = new byte[n < 0 ? 0 : n];
            for (int i = 0; i < data_.Length; i++)
            {
                data_[i] = (byte)StreamUtil.ReadByte(stream);
            }
            result_ = StreamUtil.ReadInt(stream);
            myScore_ = StreamUtil.ReadInt(stream);
            vsScore_ = StreamUtil.ReadInt(stream);
            revengeScore_ = StreamUtil.ReadInt(stream);
            decision_ = StreamUtil.ReadBoolean(stream);
            isRevenge_ = StreamUtil.ReadBoolean(stream);
            sendScore_ = StreamUtil.ReadBoolean(stream);
            sendLog_ = StreamUtil.ReadBoolean(stream);
            new_ = StreamUtil.ReadBoolean(stream);
            // Because members_ is rebuilt from vsInfo_ here, a change to MakeInfo's field layout
            // also changes how logs that are already saved are read.
            UnpackInfo();
        }
    }
}
