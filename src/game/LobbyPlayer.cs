/*
 * Builds lobby player objects for co-op partner search from server records. Each record's integer
 * friend id is kept, and its info string is split by ArenaLog.ParseInfo into a member array and a
 * team name. The array overload passes every record through the single-record factory, so missing
 * or empty records are dropped.
 */
namespace game
{
    using GameDataRecord = kairo.unity.system.GameDataRecord;
    using Character = data.Character;

    /// <summary>
    /// ロビー(協力チャレンジの相手探し)にいるプレイヤー
    /// サーバの記録の値: "friend_id" フレンドID、"info" チーム情報 (ArenaLog.MakeInfo の文字列)
    /// </summary>
    public class LobbyPlayer
    {
        /// <summary> 記録のキー:フレンドID </summary>
        public const string KEY_FRIEND_ID = "friend_id";
        /// <summary> 記録のキー:チーム情報 </summary>
        public const string KEY_INFO = "info";

        /// <summary> フレンドID </summary>
        public int friendId_;
        /// <summary> チーム名 </summary>
        public string teamName_;
        /// <summary> メンバー </summary>
        public Character[] members_;

        public LobbyPlayer(GameDataRecord record)
        {
            friendId_ = record.GetInteger(KEY_FRIEND_ID);
            // Only the team name is kept from ParseInfo's out values; its other two outputs are
            // discarded.
            members_ = ArenaLog.ParseInfo(record.GetString(KEY_INFO), out teamName_, out _, out _);
        }

        /// <summary>
        /// 記録からプレイヤーを作る (記録が無い・空ならnull)
        /// </summary>
        public static LobbyPlayer MakePlayer(GameDataRecord record)
        {
            // A null record and a record that reports it does not exist are treated the same way.
            if (record == null || !record.Exist())
            {
                return null;
            }
            return new LobbyPlayer(record);
        }

        /// <summary>
        /// 記録の並びからプレイヤーを作る (無い・空の記録は飛ばす)
        /// </summary>
        public static LobbyPlayer[] MakePlayer(GameDataRecord[] records)
        {
            System.Collections.Generic.List<LobbyPlayer> list = new System.Collections.Generic.List<LobbyPlayer>();
            if (records != null)
            {
                foreach (GameDataRecord r in records)
                {
                    LobbyPlayer p = MakePlayer(r);
                    if (p != null) list.Add(p);
                }
            }
            // Never returns null. A null input array, or one holding only missing records, yields
            // an empty array.
            return list.ToArray();
        }
    }
}
