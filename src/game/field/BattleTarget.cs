namespace game.@field
{
    /// <summary>
    /// バトル対象: one choosable block of targets for an action (parts, skill, item or creature
    /// action) of a unit, as AppData.MakeTargetMap lays them out.
    /// </summary>
    public class BattleTarget
    {
        /// <summary> 行動するユニット（カードの場合は null） </summary>
        public FieldUnit from_;
        /// <summary> 対象グループ </summary>
        public FieldGroup group_;
        /// <summary> スキル </summary>
        public data.SkillData skill_;
        /// <summary> 兵器 </summary>
        public Parts parts_;
        /// <summary> クリーチャー行動番号（-1 はなし） </summary>
        public int cactNo_;
        /// <summary> アイテム </summary>
        public data.ItemData item_;
        /// <summary> 対象ユニット（FieldUnit） </summary>
        public java.util.Vector units_ = new java.util.Vector();
        /// <summary> 表示する対象ユニット（抽選で units_ が減っても候補を全て残す） </summary>
        public java.util.Vector showUnits_ = new java.util.Vector();
        /// <summary> 主な対象 </summary>
        public FieldUnit mainTerget_;
        /// <summary> 表示名 </summary>
        public string name_;
        /// <summary> 選べるか </summary>
        public bool enable_;
        /// <summary> 使えない（残弾不足など） </summary>
        public bool ng_;
        /// <summary> AIの評価値など </summary>
        public int[] opt_;
        /// <summary> 使ったカード </summary>
        public Card card_;

        #region コンストラクタ
        public BattleTarget(FieldUnit from, FieldGroup group, data.SkillData skill, Parts parts, int cactNo, data.ItemData item)
        {
            from_ = from;
            group_ = group;
            skill_ = skill;
            parts_ = parts;
            cactNo_ = cactNo;
            item_ = item;
            enable_ = true;
            ng_ = false;
        }

        /// <summary>
        /// 一体だけを対象にする
        /// </summary>
        public BattleTarget(FieldUnit from, FieldGroup group, data.SkillData skill, Parts parts, int cactNo, data.ItemData item,
            FieldUnit target) : this(from, group, skill, parts, cactNo, item)
        {
            AddTagetUnit(target);
            mainTerget_ = target;
        }

        /// <summary>
        /// 対象のない名前だけのブロック（呼び出し側が有効にするまで選べない）
        /// </summary>
        public BattleTarget(FieldUnit from, FieldGroup group, data.SkillData skill, Parts parts, int cactNo, data.ItemData item,
            string name) : this(from, group, skill, parts, cactNo, item)
        {
            name_ = name;
            enable_ = false;
        }
        #endregion

        /// <summary>
        /// 対象ユニットを追加する
        /// </summary>
        public void AddTagetUnit(FieldUnit unit)
        {
            if (unit == null)
                return;
            if (units_.IndexOf(unit) == -1)
                units_.AddElement(unit);
            if (showUnits_.IndexOf(unit) == -1)
                showUnits_.AddElement(unit);
        }

        #region 種類
        /// <summary> 兵器だけを使う </summary>
        public bool IsParts()
        {
            return parts_ != null && skill_ == null && item_ == null;
        }

        /// <summary> スキルを使う（アイテムは除く） </summary>
        public bool IsSkill()
        {
            return skill_ != null && item_ == null;
        }

        /// <summary> アイテムを使う </summary>
        public bool IsItem()
        {
            return item_ != null;
        }

        /// <summary> クリーチャーの行動だけを使う </summary>
        public bool IsCAction()
        {
            return cactNo_ != -1 && parts_ == null && skill_ == null && item_ == null;
        }

        public bool IsEnable()
        {
            return enable_ && !ng_;
        }

        public bool IsNg()
        {
            return ng_;
        }
        #endregion

        /// <summary>
        /// クリーチャー行動データ（なければ null）
        /// </summary>
        public int[] GetCAction()
        {
            if (cactNo_ == -1 || from_ == null || from_.fighter_ == null || from_.fighter_.creature_ == null)
                return null;
            return from_.fighter_.creature_.actionData_[cactNo_];
        }

        /// <summary>
        /// 兵器カテゴリ（兵器を使わない行動は -1）
        /// </summary>
        public int GetArmsCategory()
        {
            if (parts_ != null)
                return parts_.GetCategoryId();
            return -1;
        }

        /// <summary>
        /// 攻撃範囲の種類（0:単体 1:ランダム 2:列 3:行 4:全体）
        /// </summary>
        public int GetScope()
        {
            Fighter fighter = from_ != null ? from_.fighter_ : null;
            return Fighter.GetAttackScope(fighter, parts_, GetCAction(), skill_)[0];
        }

        /// <summary>
        /// 1回の行動で使う兵器の弾数（スキルの発射数があればその 1/10、なければ 1）
        /// </summary>
        public int GetUseNum()
        {
            if (skill_ != null && from_ != null)
            {
                int shot = skill_.GetShotNum(from_.fighter_);
                if (shot != -1)
                    return shot / 10;
            }
            return 1;
        }
    }
}
