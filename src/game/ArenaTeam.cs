namespace game
{
    /// <summary>
    /// 決闘場の対戦相手チーム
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

        public ArenaTeam()
        {
            friendId_ = -1;
            teamName_ = string.Empty;
            pilots_ = new data.Character[0];
            exist_ = true;
        }
    }
}
