namespace game
{
    /// <summary>
    /// スキル・行動コマンドの定数
    /// </summary>
    public static class SkillCommand
    {
        /// <summary>
        /// 行動の対象種別 (CreatureData.actionData_ の列6。0:自分 1:味方 2:敵 3:自分以外の味方)
        /// </summary>
        public enum act
        {
            /// <summary> 味方への回復・耐性付与 </summary>
            HEALRESIST = 1,
        }
    }
}
