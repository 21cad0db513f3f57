/*
 * Turns arena opponent records from the server into teams, and packs or unpacks the
 * pilot-and-plane bytes stored with them. The record constructor first takes the defaults of the
 * empty constructor, then reads the friend ID, the info string and the score, and decodes the
 * base64 "s_data" through ReadPilots. MakeData writes an int count and then, for each pilot, its
 * upload data followed by its plane's. ReadPilots reads the bytes back in that same order, so a
 * change on one side needs the same change on the other.
 */
namespace game
{
    using StreamUtil = kairo.unity.util.StreamUtil;
    using GameDataRecord = kairo.unity.system.GameDataRecord;
    using Character = data.Character;

    /// <summary>
    /// 決闘場の対戦相手チーム
    /// サーバの記録の値: "friend_id" フレンドID、"info" チーム情報 (ArenaLog.MakeInfo の文字列)、
    /// "s_data" パイロットと機体 (MakeData の並び、base64)、"v0" スコア
    /// </summary>
    public class ArenaTeam
    {
        /// <summary> フレンドID </summary>
        public int friendId_;
        /// <summary> チーム名 </summary>
        public string teamName_;
        /// <summary> チームランク </summary>
        public int teamRank_;
        /// <summary> 決闘場のスコア </summary>
        public int score_;
        /// <summary> パイロット (機体 plane_ を持つ) </summary>
        public data.Character[] pilots_;
        /// <summary> 相手が存在するか (falseなら対戦データ無し) </summary>
        public bool exist_;

        /// <summary>
        /// Defaults for a team with no record: friend ID -1, empty name, no pilots, and exist_
        /// true.
        /// </summary>
        public ArenaTeam()
        {
            friendId_ = -1;
            teamName_ = string.Empty;
            pilots_ = new data.Character[0];
            exist_ = true;
        }

        /// <summary>
        /// Chains to the empty constructor, so exist_ stays true and a team with no pilot data
        /// still ends up with an empty pilots_ array.
        /// </summary>
        public ArenaTeam(GameDataRecord record) : this()
        {
            friendId_ = record.GetInteger("friend_id");
            ArenaLog.ParseInfo(record.GetString("info"), out teamName_, out teamRank_, out score_);
            // Assigned after ParseInfo, so the stored score is always the one from "v0".
            score_ = record.GetInteger("v0");
            // A missing "s_data" becomes an empty string, which decodes to zero bytes, and
            // ReadPilots then returns an empty array.
            pilots_ = ReadPilots(System.Convert.FromBase64String(record.GetString("s_data") ?? string.Empty));
        }

        /// <summary>
        /// 記録の並びからチームを作る
        /// </summary>
        public static ArenaTeam[] MakeTeams(GameDataRecord[] records)
        {
            // One team per record, in the same order as the records.
            ArenaTeam[] teams = new ArenaTeam[records.Length];
            for (int i = 0; i < teams.Length; i++)
            {
                teams[i] = new ArenaTeam(records[i]);
            }
            return teams;
        }

        /// <summary>
        /// 機体に乗るメンバーのパイロットと機体 (AppData.AddArenaOffenceLog の data_ と同じ並び)
        /// </summary>
        public static byte[] MakeData(Character[] members)
        {
            System.Collections.Generic.List<Character> pilots = new System.Collections.Generic.List<Character>();
            // Members that are null or have no plane are skipped. The count written below is the
            // filtered count, so the reader reads exactly that many pilot-and-plane pairs.
            foreach (Character c in members)
            {
                if (c != null && c.plane_ != null)
                {
                    pilots.Add(c);
                }
            }
            java.io.ByteArrayOutputStream baos = new java.io.ByteArrayOutputStream();
            StreamUtil.WriteInt(baos, pilots.Count);
            foreach (Character c in pilots)
            {
                c.SerializeUpload(baos);
                c.plane_.SerializeUpload(baos);
            }
            return baos.ToByteArray();
        }

        /// <summary>
        /// MakeData の並びからパイロット (機体 plane_ を持つ) を作る
        /// </summary>
        public static Character[] ReadPilots(byte[] data)
        {
            // Empty data means no pilots, with no count to read.
            if (data.Length == 0)
            {
                return new Character[0];
            }
            java.io.ByteArrayInputStream bi = new java.io.ByteArrayInputStream(data);
            // The array is sized by the leading int that MakeData wrote.
            Character[] pilots = new Character[StreamUtil.ReadInt(bi)];
            for (int i = 0; i < pilots.Length; i++)
            {
                Character c = new Character();
                // The fields read below overwrite whatever NewGame set up. Fields that are not
                // uploaded keep that state.
                c.NewGame();
                c.id_ = StreamUtil.ReadInt(bi);
                c.name_ = StreamUtil.ReadString(bi);
                c.type_ = StreamUtil.ReadInt(bi);
                c.head_ = StreamUtil.ReadInt(bi);
                c.gender_ = StreamUtil.ReadInt(bi);
                c.job_ = StreamUtil.ReadInt(bi);
                c.level_ = StreamUtil.ReadInt(bi);
                int statusNum = StreamUtil.ReadByte(bi);
                for (int s = 0; s < statusNum; s++)
                {
                    // The uploaded value is the status with the job's revise; the revise of the
                    // plain value is made up by the powerup part.
                    int value = StreamUtil.ReadInt(bi);
                    // Order matters: status_ and a zeroed powerupStatus_ are set before GetStatus
                    // is called, and the remainder is stored as powerup. For example, an uploaded
                    // 120 with GetStatus returning 100 stores 20.
                    c.status_[s] = (short)value;
                    c.powerupStatus_[s] = 0;
                    c.powerupStatus_[s] = value - c.GetStatus(s);
                }
                c.equipSkill_ = new short[StreamUtil.ReadByte(bi)];
                for (int k = 0; k < c.equipSkill_.Length; k++)
                {
                    c.equipSkill_[k] = StreamUtil.ReadShort(bi);
                    sbyte level = StreamUtil.ReadByte(bi);
                    // Skill IDs outside skillLevel_ are still read, which keeps the stream
                    // position right, but their level is dropped.
                    if (0 <= c.equipSkill_[k] && c.equipSkill_[k] < c.skillLevel_.Length)
                    {
                        c.skillLevel_[c.equipSkill_[k]] = level;
                    }
                }
                c.auraLevel_ = StreamUtil.ReadByte(bi);
                c.plane_ = new Airplane();
                // The plane part comes last for each pilot, matching the order MakeData writes.
                c.plane_.Deserialize(bi);
                pilots[i] = c;
            }
            return pilots;
        }
    }
}
