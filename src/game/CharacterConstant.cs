namespace game
{
    /// <summary>
    /// キャラクター関係の定数
    /// </summary>
    public static class CharacterConstant
    {
        /// <summary>
        /// ステータス番号 (Fighter.status_ / GetStatus の添字)
        /// </summary>
        public enum status
        {
            /// <summary> 機体の耐久 (HP) </summary>
            unit = 0,
            /// <summary> スキル燃料 </summary>
            skill = 1,
        }
    }
}
