namespace game.@field
{
    /// <summary>
    /// フィールドグループ: a side in the field and in battle. units_ are the front slots of a
    /// 2x2 grid (see FieldUnit.GetXIndex/GetYIndex), unitList_ holds every unit of the group,
    /// front and rear.
    /// </summary>
    public class FieldGroup
    {
        /// <summary> 前線の枠の数 </summary>
        public const int UNIT_MAX = 4;

        // Enchant potences that work on the whole group; the front units' values are added up.
        /// <summary> 敵の数を増やす </summary>
        public const int POTENCE_ENEMY_INCREASE = 74;
        /// <summary> 隣の隠れたセルを見つける（％） </summary>
        public const int POTENCE_SCOUTING = 75;
        /// <summary> 鍵開けのさいころを増やす（％） </summary>
        public const int POTENCE_PICKING = 76;
        /// <summary> エンカウントゲージの上がり方 </summary>
        public const int POTENCE_ENCOUNT = 77;
        /// <summary> オーラゲージの上がり方（％） </summary>
        public const int POTENCE_AURA_SPEED = 78;

        /// <summary> 1回の移動で上がるエンカウントゲージ </summary>
        public const int ENCOUNT_GAUGE_UP = 10;

        /// <summary> タイプ（FieldUnit.TYPE_MEMBER など） </summary>
        public int type_;
        /// <summary> フィールド </summary>
        public Field field_;
        /// <summary> 前線のユニット </summary>
        public FieldUnit[] units_ = new FieldUnit[UNIT_MAX];
        /// <summary> 全ユニット（FieldUnit） </summary>
        public java.util.Vector unitList_ = new java.util.Vector();
        /// <summary> 増援待ちのユニット（FieldUnit） </summary>
        public java.util.Vector reinforce_ = new java.util.Vector();
        /// <summary> エリア（0:陸 1:海 2:空） </summary>
        public int area_;
        /// <summary> 戦う相手 </summary>
        public FieldGroup target_;
        /// <summary> リーダー（null なら既定） </summary>
        public FieldUnit leader_;
        /// <summary> 占める枠の幅・高さ </summary>
        public int width_;
        public int height_;
        /// <summary> 戦闘イベント（マップイベント） </summary>
        public data.MapEventData battleScriptEvent_;
        /// <summary> 戦闘イベント（クエストのボス） </summary>
        public Quest battleScriptQuest_;
        /// <summary> 勝ったときの経験値 </summary>
        public int dropExp_;
        /// <summary> 勝ったときのアイテム（DataPack） </summary>
        public java.util.Vector dropItems_ = new java.util.Vector();
        /// <summary> いるチップ </summary>
        public FieldChip chip_;

        #region Init メソッド
        /// <summary>
        /// 初期化する
        /// </summary>
        /// <param name="field">フィールド（null可）</param>
        /// <param name="chip">グループのいるチップ（null可）: its battle event becomes the group's</param>
        /// <param name="type">タイプ</param>
        public void Init(Field field, FieldChip chip, int type)
        {
            field_ = field;
            chip_ = chip;
            type_ = type;
            units_ = new FieldUnit[UNIT_MAX];
            unitList_ = new java.util.Vector();
            reinforce_ = new java.util.Vector();
            dropItems_ = new java.util.Vector();
            dropExp_ = 0;
            target_ = null;
            leader_ = null;
            width_ = height_ = 2;
            area_ = 2;
            battleScriptEvent_ = null;
            battleScriptQuest_ = null;

            if (chip != null)
            {
                int eventId = chip.GetEventId();
                if (eventId >= FieldChip.EVENT_MAPEVENT)
                {
                    data.MapEventData mapEvent = main.AppData.GetInstance().mapEventData_[eventId - FieldChip.EVENT_MAPEVENT];
                    if (mapEvent != null && mapEvent.IsBattle())
                        battleScriptEvent_ = mapEvent;
                }
                else if (chip.quest_ != null && chip.quest_.boss_ != null)
                {
                    battleScriptQuest_ = chip.quest_;
                }
            }
        }
        #endregion

        #region ユニットの出し入れ
        /// <summary>
        /// 空いている前線の枠に入れる（なければ後列）
        /// </summary>
        public void SetUnit(FieldUnit unit)
        {
            for (int i = 0; i < units_.Length; i++)
            {
                if (units_[i] == null)
                {
                    SetFrontUnit(unit, i);
                    return;
                }
            }
            SetRearUnit(unit);
        }

        /// <summary>
        /// 前線の枠に入れる
        /// </summary>
        public void SetFrontUnit(FieldUnit unit, int index)
        {
            if (unit == null)
                return;
            // A unit that already sat in another slot leaves it.
            for (int i = 0; i < units_.Length; i++)
                if (units_[i] == unit)
                    units_[i] = null;
            units_[index] = unit;
            unit.index_ = index;
            unit.rear_ = false;
            unit.group_ = this;
            if (unitList_.IndexOf(unit) == -1)
                unitList_.AddElement(unit);
        }

        /// <summary>
        /// 後列に入れる
        /// </summary>
        public void SetRearUnit(FieldUnit unit)
        {
            if (unit == null)
                return;
            for (int i = 0; i < units_.Length; i++)
                if (units_[i] == unit)
                    units_[i] = null;
            unit.rear_ = true;
            unit.group_ = this;
            if (unitList_.IndexOf(unit) == -1)
                unitList_.AddElement(unit);
        }

        /// <summary>
        /// グループから外す
        /// </summary>
        public void RemoveUnit(FieldUnit unit)
        {
            for (int i = 0; i < units_.Length; i++)
                if (units_[i] == unit)
                    units_[i] = null;
            unitList_.RemoveElement(unit);
            reinforce_.RemoveElement(unit);
            if (leader_ == unit)
                leader_ = null;
        }
        #endregion

        #region GetLeader / GetMainUnit メソッド
        /// <summary>
        /// リーダー: the one set in leader_; a member group without one is led by its first unit.
        /// </summary>
        public FieldUnit GetLeader()
        {
            if (leader_ != null)
                return leader_;
            if (type_ == FieldUnit.TYPE_MEMBER)
            {
                for (int i = 0; i < units_.Length; i++)
                    if (units_[i] != null)
                        return units_[i];
            }
            return null;
        }

        /// <summary>
        /// 主なユニット: the leader, else the first unit the group took in
        /// </summary>
        public FieldUnit GetMainUnit()
        {
            FieldUnit leader = GetLeader();
            if (leader != null)
                return leader;
            if (unitList_.Size() > 0)
                return (FieldUnit)unitList_.FirstElement();
            return null;
        }
        #endregion

        /// <summary>
        /// ボス戦か（クエストのボスのグループ）
        /// </summary>
        public bool IsBoss()
        {
            return battleScriptQuest_ != null;
        }

        /// <summary>
        /// グループの名前（主なユニットの名前）
        /// </summary>
        public string GetGroupName()
        {
            FieldUnit unit = GetMainUnit();
            if (unit == null)
                return string.Empty;
            return unit.GetName();
        }

        #region グループの能力
        /// <summary>
        /// 前線のユニットのエンチャント効果の合計
        /// </summary>
        private int SumPotence(int potence, bool percent)
        {
            int total = 0;
            for (int i = 0; i < units_.Length; i++)
            {
                FieldUnit unit = units_[i];
                if (unit == null || unit.fighter_ == null || !unit.IsExistFront())
                    continue;
                if (unit.fighter_.enchantPotence_ == null || potence >= unit.fighter_.enchantPotence_.Length)
                    continue;
                total += percent ? unit.fighter_.enchantPotence_[potence].GetPercent()
                    : unit.fighter_.enchantPotence_[potence].GetNumber();
            }
            return total;
        }

        /// <summary>
        /// 戦闘の敵の増加数
        /// </summary>
        public int GetEnemyIncrease()
        {
            return SumPotence(POTENCE_ENEMY_INCREASE, false);
        }

        /// <summary>
        /// 偵察（隣の隠れたセルを見つける確率％）
        /// </summary>
        public int GetScouting()
        {
            return SumPotence(POTENCE_SCOUTING, true);
        }

        /// <summary>
        /// 鍵開け（100 ごとにさいころ1つ、残りは確率）
        /// </summary>
        public int GetPicking()
        {
            return SumPotence(POTENCE_PICKING, true);
        }

        /// <summary>
        /// 1回の移動で上がるエンカウントゲージ（0 以上）
        /// </summary>
        public int GetEncountGaugeUp()
        {
            return main.AppData.ClampMin(ENCOUNT_GAUGE_UP + SumPotence(POTENCE_ENCOUNT, false), 0);
        }

        /// <summary>
        /// オーラゲージの上がり方（％、基本 100）
        /// </summary>
        public int GetAuraSpeedPercent()
        {
            return main.AppData.ClampMin(100 + SumPotence(POTENCE_AURA_SPEED, true), 0);
        }
        #endregion
    }
}
