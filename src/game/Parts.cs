/*
 * Holds one owned part or weapon: a reference to its PartsData plus per-instance quality, level,
 * experience, attribute, ammo counts, special effects and reinforcement slots. GetSpeck derives
 * spec values on demand from the data's base numbers, scales them by quality and level, and raises
 * them by the materials in the slots, whose effect rows come from GetReinforce. After slot
 * contents change, UpdateRainforseSlots recomputes the pair bonuses. CheckAndResetAttribute and
 * CheckAndResetSe then drop any attribute or special effect that no slot still supplies. Serialize
 * and Deserialize must keep one field order.
 */
using UnityEngine;

namespace game
{




    /// <summary>
    /// パーツ（機体に装着する部品・兵器）
    /// </summary>
    public class Parts
    {
        // スペック番号（PartsData.speck_ の並び）
        /// <summary> スペック：重さ（弾1発あたり） </summary>
        public const int SPECK_WEIGHT = 0;
        /// <summary> スペック：積載量の増加 </summary>
        public const int SPECK_PAYLOAD = 1;
        /// <summary> スペック：攻撃力 </summary>
        public const int SPECK_POWER = 2;
        /// <summary> スペック：命中 </summary>
        public const int SPECK_HIT = 3;
        /// <summary> スペック：誘導 </summary>
        public const int SPECK_HOMING = 4;
        /// <summary> スペック：会心 </summary>
        public const int SPECK_CRITICAL = 5;
        /// <summary> スペック：弾数の最大 </summary>
        public const int SPECK_MAGAZINE = 10;
        /// <summary> スペック：強化スロットの数 </summary>
        public const int SPECK_SLOT = 11;
        /// <summary> スペック：攻撃範囲の種類 </summary>
        public const int SPECK_SCOPE = 18;
        /// <summary> スペック：攻撃範囲の数 </summary>
        public const int SPECK_SCOPE_NUM = 19;

        /// <summary> 品質の上限 </summary>
        public const int QUALITY_MAX = 3;
        /// <summary> ランダム品質の重み（品質0から） </summary>
        public static readonly int[] QUALITY_RATIO = new int[] { 70, 20, 8, 2 };
        /// <summary> 属性がつく確率の既定値 </summary>
        public const int ATTRIBUTE_RATIO = 50;
        /// <summary> レベルの上限 </summary>
        public const int LEVEL_MAX = 10;

        /// <summary>
        /// 強化スロット
        /// </summary>
        public class ReinforceSlot
        {
            /// <summary> スロットの種類 </summary>
            public int type_;
            /// <summary> 入っているアイテムのデータID（-1:空） </summary>
            public int itemId_ = -1;
            /// <summary> 入っているアイテムの品質 </summary>
            public int quality_;
            /// <summary> 組み合わせボーナス（負数は相性が悪い） </summary>
            public int bonus_;

            public ReinforceSlot()
            {
            }

            public ReinforceSlot(int type)
            {
                type_ = type;
            }
        }

        /// <summary> アプリデータ </summary>
        private static main.AppData apdat_;

        /// <summary> パーツデータ </summary>
        public data.PartsData data_;
        /// <summary> パーツデータのID </summary>
        public int modelId_ = -1;
        /// <summary> 品質 </summary>
        public int quality_;
        /// <summary> レベル </summary>
        public int level_ = 1;
        /// <summary> 経験値 </summary>
        public long exp_;
        /// <summary> 属性（-1:なし） </summary>
        public int attribute_ = -1;
        /// <summary> 属性が固定か（改良で消えない） </summary>
        public bool fixedAttribute_;
        /// <summary> 残り弾数 </summary>
        public int useNum_;
        /// <summary> 設定した弾数 </summary>
        public int useMax_;
        /// <summary> 重量調整後の弾数（0:useMax_のまま） </summary>
        public int advUseMax_;
        /// <summary> 自動装填のカウンタ </summary>
        public int autoReload_;
        /// <summary> 特殊効果（int[]{効果ID, 最大レベル, レベル, 固定(1)}） </summary>
        public java.util.Vector specialEffects_ = new java.util.Vector();
        /// <summary> 強化スロット </summary>
        public ReinforceSlot[] reinforceSlot_ = new ReinforceSlot[0];


        #region コンストラクタ
        public Parts()
        {
            // apdat_ is static and is set once by the first instance built. GetCategory,
            // UpdateRainforseSlots, GetReinforce(ReinforceSlot) and Deserialize read it without a
            // null check, so they need some instance to have gone through a constructor first.
            if (apdat_ == null)
                apdat_ = main.AppData.GetInstance();
        }

        public Parts(data.PartsData pdata) : this()
        {
            Init(pdata);
        }
        #endregion

        #region Init メソッド
        /// <summary>
        /// データから初期化する
        /// </summary>
        public void Init(data.PartsData pdata)
        {
            data_ = pdata;
            modelId_ = pdata.id_;
            // The slots are emptied before GetSpeck is called below. GetSpeck adds effects from
            // filled slots, so without this a previous part's materials would be folded into the
            // new magazine size.
            reinforceSlot_ = new ReinforceSlot[0];
            quality_ = 0;
            level_ = 1;
            exp_ = 0;
            fixedAttribute_ = false;
            // Arms start with their bullet's attribute; other parts have none.
            attribute_ = -1;
            if (IsArms())
            {
                data.BulletData bullet = GetBullet();
                // An arms part whose data has no bullet falls back to the normal attribute instead
                // of none.
                attribute_ = bullet == null ? data.AttributeData.ID_NORMAL : bullet.attribute_;
            }
            // This is read with quality 0, level 1 and no slots, so it is the data's plain
            // magazine value, and the ammo starts full.
            useMax_ = GetSpeck(SPECK_MAGAZINE);
            useNum_ = useMax_;
            advUseMax_ = 0;
            autoReload_ = 0;
            specialEffects_ = new java.util.Vector();
            // The slot count comes from the data's SPECK_SLOT value. Each slot gets type 0 and
            // itemId_ -1, so a count of zero leaves an empty array.
            reinforceSlot_ = new ReinforceSlot[GetSpeck(SPECK_SLOT)];
            for (int i = 0; i < reinforceSlot_.Length; i++)
                reinforceSlot_[i] = new ReinforceSlot(0);
        }
        #endregion

        #region データの取得
        public data.PartsData GetData()
        {
            return data_;
        }

        public string GetName()
        {
            return data_.name_;
        }

        public int GetCategoryId()
        {
            return data_.category_;
        }

        public data.PartsCategoryData GetCategory()
        {
            // Indexes the shared category table by the data's category number.
            return apdat_.partsCategoryData_[data_.category_];
        }

        public data.BulletData GetBullet()
        {
            return data_.GetBullet();
        }

        /// <summary>
        /// 兵器か
        /// </summary>
        public bool IsArms()
        {
            return data_.IsArms();
        }

        /// <summary>
        /// 兵器以外の部品か
        /// </summary>
        public bool IsParts()
        {
            return !data_.IsArms();
        }

        /// <summary>
        /// データのフラグの確認
        /// </summary>
        public bool Check(int flag)
        {
            return data_.Check(flag);
        }

        public int GetAttribute()
        {
            return attribute_;
        }

        public bool IsFixedAttribute()
        {
            return fixedAttribute_;
        }

        /// <summary>
        /// 固定の特殊効果を持つか
        /// </summary>
        public bool IsFixedSpecialEffect()
        {
            // Each entry is {effect id, max level, level, fixed}. A value of 1 at index 3 marks an
            // effect that CheckAndResetSe never removes.
            for (int i = 0; i < specialEffects_.Size(); i++)
            {
                int[] se = (int[])specialEffects_.ElementAt(i);
                if (se[3] == 1) return true;
            }
            return false;
        }

        /// <summary>
        /// 特殊効果の枠の数（兵器のみ、品質2ごとに1つ増える）
        /// </summary>
        public int GetSpecialEffectSlot()
        {
            if (!IsArms()) return 0;
            // Integer division: quality 0 or 1 gives 1 slot, and quality 2 or 3 gives 2. Parts
            // that are not arms always get 0.
            return 1 + quality_ / 2;
        }

        /// <summary>
        /// スペックの値（品質1ごとに攻撃系が1割増し）
        /// </summary>
        public int GetSpeck(int speckId)
        {
            // Missing data, a missing spec array, or an id outside the array yields 0 instead of
            // throwing.
            if (data_ == null || data_.speck_ == null || speckId < 0 || speckId >= data_.speck_.Length) return 0;
            int value = data_.speck_[speckId];
            // Only ids 2 to 5 (power, hit, homing, critical) are scaled: 10% per quality step plus
            // 5% per level above 1, with integer division. For example, base 100 at quality 2 and
            // level 3 gives 100 * (100 + 20 + 10) / 100 = 130.
            if (speckId >= SPECK_POWER && speckId <= SPECK_CRITICAL)
                value = value * (100 + quality_ * 10 + (level_ - 1) * 5) / 100;
            // Reinforce materials add to the specks their effects map to. The slot count
            // itself is not changed by them.
            if (speckId != SPECK_SLOT)
            {
                for (int i = 0; i < reinforceSlot_.Length; i++)
                {
                    // Null or empty slots are skipped. Each filled slot's effect rows are matched
                    // to this spec through REINEFFSPECKS, and their already scaled values are
                    // added after the quality and level scaling, so slot gains are not multiplied
                    // again.
                    if (reinforceSlot_[i] == null || reinforceSlot_[i].itemId_ == -1) continue;
                    foreach (int[] eff in GetReinforce(reinforceSlot_[i]))
                        if (eff[0] < data.ItemData.REINEFFSPECKS.Length && data.ItemData.REINEFFSPECKS[eff[0]] == speckId)
                            value += eff[1];
                }
            }
            return value;
        }

        /// <summary>
        /// 弾数の最大（重量調整があればそちら）
        /// </summary>
        public int GetUseMax()
        {
            // An advUseMax_ of 0 or below means there is no weight adjustment, so the set count is
            // returned.
            return advUseMax_ > 0 ? advUseMax_ : useMax_;
        }

        /// <summary>
        /// 弾数を設定する（残弾も満タンにする）
        /// </summary>
        public void SetUseMax(int num)
        {
            useMax_ = num;
            advUseMax_ = 0;
            // Clears any weight-adjusted count and refills the remaining ammo to the new maximum.
            useNum_ = num;
        }

        /// <summary>
        /// 1回の使用で撃つ弾の数（最大まで撃つ場合）
        /// </summary>
        public int GetBulletTotal()
        {
            return data_.GetBulletTotal();
        }

        /// <summary>
        /// 合成素材でレベルを上げられるか
        /// </summary>
        public bool HasLevel()
        {
            // True below LEVEL_MAX; a part already at level 10 gets false.
            return level_ < LEVEL_MAX;
        }

        /// <summary>
        /// 次のレベルまでの経験値
        /// </summary>
        public long GetNextExp(int level)
        {
            // Depends on the level passed in, not on level_. Level 3 needs 50 * 3 * 3 = 450. The
            // 50L literal keeps the product in long.
            return 50L * level * level;
        }

        /// <summary>
        /// 買い取り価格
        /// </summary>
        public long GetPurchasePrice()
        {
            // The data value plus quality is squared, multiplied by 50, then raised 10% per level
            // above 1. Value 4, quality 1 and level 3 give v = 5 and 50 * 25 * 120 / 100 = 1500.
            int v = data_.GetValue() + quality_;
            return 50L * v * v * (100 + (level_ - 1) * 10) / 100;
        }

        /// <summary>
        /// 改造費用
        /// </summary>
        public int GetImproveCost()
        {
            int v = data_.GetValue() + quality_;
            // Uses the same v as the purchase price but grows linearly. Value 4, quality 1 and
            // level 3 give 100 + 5 * 50 * 3 = 850. Computed in int.
            return 100 + v * 50 * level_;
        }

        /// <summary>
        /// ラボで作業中か
        /// </summary>
        public bool IsWorking()
        {
            // True when Airplane.SearchWorkshop returns an entry for this exact instance.
            return Airplane.SearchWorkshop(this) != null;
        }
        #endregion

        #region 品質・属性
        public void SetQuality(int quality)
        {
            // Values outside 0..QUALITY_MAX are clamped, so a random roll plus a bonus never goes
            // past 3.
            quality_ = main.AppData.Clamp(quality, 0, QUALITY_MAX);
        }

        public void SetRandomQuality()
        {
            SetRandomQuality(0);
        }

        /// <summary>
        /// 品質をランダムに決める
        /// </summary>
        public void SetRandomQuality(int bonus)
        {
            // The value from RandomChoice over QUALITY_RATIO is taken as the quality, and a
            // negative value counts as 0. The bonus is added before SetQuality clamps, so a roll
            // of 2 with bonus 2 ends at 3, not 4.
            int q = main.Util.RandomChoice(QUALITY_RATIO);
            SetQuality(q < 0 ? bonus : q + bonus);
        }

        /// <summary>
        /// 属性を設定する
        /// </summary>
        public void SetAttribute(int attribute)
        {
            SetAttribute(attribute, false);
        }

        /// <summary>
        /// 属性を設定する
        /// </summary>
        /// <param name="fix">改良で消えない属性にするか</param>
        public void SetAttribute(int attribute, bool fix)
        {
            // The attribute and its fixed flag are replaced together, so a later call with fix
            // false makes the attribute removable again.
            attribute_ = attribute;
            fixedAttribute_ = fix;
        }

        public void SetRandomAttribute()
        {
            SetRandomAttribute(-1);
        }

        public void SetRandomAttribute(int priority)
        {
            SetRandomAttribute(priority, ATTRIBUTE_RATIO);
        }

        /// <summary>
        /// 兵器にランダムな属性をつける
        /// </summary>
        /// <param name="priority">半分の確率で選ばれる属性（-1:なし）</param>
        /// <param name="ratio">属性がつく確率</param>
        public void SetRandomAttribute(int priority, int ratio)
        {
            // Parts that are not arms, and parts with a fixed attribute, are never changed.
            if (!IsArms() || fixedAttribute_) return;
            // Goes on only when Random(100) is below ratio. When it returns here the current
            // attribute is kept. A priority must be above 0 to be considered.
            if (main.Util.Random(100) >= ratio) return;
            // Attribute ids 1 .. ID_ARMOR - 1 are the element attributes.
            if (priority > 0 && main.Util.Random(2) == 0)
                attribute_ = priority;
            else
                attribute_ = 1 + main.Util.Random(data.AttributeData.ID_ARMOR - 1);
        }
        #endregion

        #region 強化スロット
        /// <summary>
        /// 強化スロットにアイテムを入れる（nullで空にする）
        /// </summary>
        public void SetReinforceSlot(int index, Item item)
        {
            SetReinforceSlot(index, item, true);
        }

        /// <summary>
        /// 強化スロットにアイテムを入れる
        /// </summary>
        /// <param name="update">組み合わせボーナスを計算し直すか</param>
        public void SetReinforceSlot(int index, Item item, bool update)
        {
            // An index outside the slot array throws. The bonus is cleared here. With update false
            // it stays 0 until UpdateRainforseSlots runs, so several slots can be filled and the
            // bonuses computed once at the end.
            ReinforceSlot slot = reinforceSlot_[index];
            slot.itemId_ = item == null ? -1 : item.GetItemId();
            slot.quality_ = item == null ? 0 : item.GetQuality();
            slot.bonus_ = 0;
            if (update)
                UpdateRainforseSlots();
        }

        /// <summary>
        /// 組み合わせボーナスを計算し直す
        /// </summary>
        public void UpdateRainforseSlots()
        {
            // For each filled slot, the bonus is the sum of its item's GetCombination value
            // against every other filled slot's item. Empty slots end with 0. Slots are read
            // without a null check, so every element must exist.
            for (int i = 0; i < reinforceSlot_.Length; i++)
            {
                ReinforceSlot slot = reinforceSlot_[i];
                slot.bonus_ = 0;
                if (slot.itemId_ == -1) continue;
                data.ItemData item = apdat_.itemData_[slot.itemId_];
                for (int j = 0; j < reinforceSlot_.Length; j++)
                {
                    if (i == j || reinforceSlot_[j].itemId_ == -1) continue;
                    slot.bonus_ += item.GetCombination(reinforceSlot_[j].itemId_);
                }
            }
        }

        /// <summary>
        /// スロットの強化効果
        /// </summary>
        public int[][] GetReinforce(ReinforceSlot slot)
        {
            // An empty slot goes through the data overload with a null item, which returns an
            // empty effect array.
            if (slot.itemId_ == -1) return GetReinforce(slot.type_, (data.ItemData)null, 0, 0);
            return GetReinforce(slot.type_, apdat_.itemData_[slot.itemId_], slot.quality_, slot.bonus_);
        }

        /// <summary>
        /// スロットにアイテムを入れた時の強化効果
        /// </summary>
        public int[][] GetReinforce(int slotType, Item item, int bonus)
        {
            // Gives the effects a stock item would have in a slot before it is placed. The bonus
            // is passed in because nothing computes it for an unplaced item.
            if (item == null) return GetReinforce(slotType, (data.ItemData)null, 0, bonus);
            return GetReinforce(slotType, item.GetData(), item.GetQuality(), bonus);
        }

        /// <summary>
        /// 強化効果（素材のカテゴリデータ data_ の行 {効果の種類, 値, ...} の写し。種類はItemData.REINEFFSPECKSの番号で、
        /// 12は特殊効果 {12, 効果ID, レベル, 最大レベル}、13は属性 {13, 属性ID}）
        /// </summary>
        /// <param name="slotType">スロットの種類（0以外は性能の効果が2割増し）</param>
        /// <param name="item">素材</param>
        /// <param name="quality">素材の品質（1ごとに1割増し）</param>
        /// <param name="bonus">組み合わせボーナス(%)</param>
        public int[][] GetReinforce(int slotType, data.ItemData item, int quality, int bonus)
        {
            // An item without data or effect rows yields an empty array, so callers can always
            // iterate the result.
            if (item == null || item.data_ == null) return new int[0][];
            int[][] effects = main.Util.ArrayCopy(item.data_);
            // The rate is a percentage: 10% per material quality, plus the combination bonus, plus
            // 20% for a non-zero slot type. Quality 1, bonus -5 and type 1 give 125, so an effect
            // value of 8 becomes 8 * 125 / 100 = 10 with integer division.
            int rate = 100 + quality * 10 + bonus + (slotType != 0 ? 20 : 0);
            for (int i = 0; i < effects.Length; i++)
            {
                int[] eff = effects[i];
                // Rows shorter than two ints carry no value and are left as they are.
                if (eff.Length < 2) continue;
                // Only speck effects scale; special effects and attributes keep their ids.
                if (eff[0] < data.ItemData.REINEFFSPECKS.Length && data.ItemData.REINEFFSPECKS[eff[0]] != -1)
                    eff[1] = eff[1] * rate / 100;
            }
            return effects;
        }

        /// <summary>
        /// 改良で得た属性が、どのスロットにも無くなっていれば外す
        /// </summary>
        public void CheckAndResetAttribute()
        {
            // A fixed attribute, no attribute (-1), or attribute 0 is left alone.
            if (fixedAttribute_ || attribute_ <= 0) return;
            for (int i = 0; i < reinforceSlot_.Length; i++)
            {
                if (reinforceSlot_[i].itemId_ == -1) continue;
                // The attribute is kept when any filled slot yields an attribute row (kind 13)
                // with the current attribute id.
                foreach (int[] eff in GetReinforce(reinforceSlot_[i]))
                    if (eff[0] == 13 && eff[1] == attribute_) return;
            }
            // Arms fall back to the normal attribute; other parts to none.
            attribute_ = IsArms() ? data.AttributeData.ID_NORMAL : -1;
        }

        /// <summary>
        /// 改良で得た特殊効果のうち、どのスロットにも無くなった物を外す
        /// </summary>
        public void CheckAndResetSe()
        {
            // Walks backward so that RemoveElementAt does not shift entries that have not been
            // checked yet.
            for (int k = specialEffects_.Size() - 1; k >= 0; k--)
            {
                int[] se = (int[])specialEffects_.ElementAt(k);
                // Fixed effects stay regardless of what the slots hold.
                if (se[3] == 1) continue;
                bool found = false;
                for (int i = 0; i < reinforceSlot_.Length && !found; i++)
                {
                    if (reinforceSlot_[i].itemId_ == -1) continue;
                    // An effect survives when some filled slot yields a special effect row (kind
                    // 12) whose effect id equals the entry's index 0.
                    foreach (int[] eff in GetReinforce(reinforceSlot_[i]))
                        if (eff[0] == 12 && eff[1] == se[0]) found = true;
                }
                if (!found) specialEffects_.RemoveElementAt(k);
            }
        }
        #endregion

        #region Serialize / Deserialize メソッド
        /// <summary>
        /// シリアライズ
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            // Order: data id, quality, level, exp, attribute, fixed flag, use counts, special
            // effects (count then four ints each), reinforce slots (count then four ints each).
            kairo.unity.util.StreamUtil.WriteInt(os, modelId_);
            kairo.unity.util.StreamUtil.WriteInt(os, quality_);
            kairo.unity.util.StreamUtil.WriteInt(os, level_);
            kairo.unity.util.StreamUtil.WriteLong(os, exp_);
            kairo.unity.util.StreamUtil.WriteInt(os, attribute_);
            kairo.unity.util.StreamUtil.WriteBoolean(os, fixedAttribute_);
            // advUseMax_ and autoReload_ are not written; Deserialize resets both to 0.
            kairo.unity.util.StreamUtil.WriteInt(os, useNum_);
            kairo.unity.util.StreamUtil.WriteInt(os, useMax_);
            // Each special effect entry is written as exactly four ints, so every entry needs at
            // least four elements.
            kairo.unity.util.StreamUtil.WriteInt(os, specialEffects_.Size());
            for (int i = 0; i < specialEffects_.Size(); i++)
            {
                int[] se = (int[])specialEffects_.ElementAt(i);
                for (int j = 0; j < 4; j++)
                    kairo.unity.util.StreamUtil.WriteInt(os, se[j]);
            }
            // The stored bonus is written with each slot, so Deserialize restores it without
            // recomputing.
            kairo.unity.util.StreamUtil.WriteInt(os, reinforceSlot_.Length);
            for (int i = 0; i < reinforceSlot_.Length; i++)
            {
                ReinforceSlot slot = reinforceSlot_[i];
                kairo.unity.util.StreamUtil.WriteInt(os, slot.type_);
                kairo.unity.util.StreamUtil.WriteInt(os, slot.itemId_);
                kairo.unity.util.StreamUtil.WriteInt(os, slot.quality_);
                kairo.unity.util.StreamUtil.WriteInt(os, slot.bonus_);
            }
        }

        /// <summary>
        /// デシリアライズ（Serializeと同じ順）
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            // The stored model id is used as an index into the shared parts table, and modelId_ is
            // then taken from the found data's id. Init is not called, so the slot count,
            // attribute and ammo all come from the stream, not from the data.
            data_ = apdat_.partsData_[kairo.unity.util.StreamUtil.ReadInt(stream)];
            modelId_ = data_.id_;
            quality_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            level_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            exp_ = kairo.unity.util.StreamUtil.ReadLong(stream);
            attribute_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            fixedAttribute_ = kairo.unity.util.StreamUtil.ReadBoolean(stream);
            useNum_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            useMax_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            advUseMax_ = 0;
            autoReload_ = 0;
            specialEffects_ = new java.util.Vector();
            int n = kairo.unity.util.StreamUtil.ReadInt(stream);
            for (int i = 0; i < n; i++)
            {
                int[] se = new int[4];
                for (int j = 0; j < 4; j++)
                    se[j] = kairo.unity.util.StreamUtil.ReadInt(stream);
                specialEffects_.AddElement(se);
            }
            n = kairo.unity.util.StreamUtil.ReadInt(stream);
            reinforceSlot_ = new ReinforceSlot[n];
            for (int i = 0; i < n; i++)
            {
                // The parameterless slot constructor is enough here, because every field, type
                // included, is read from the stream.
                ReinforceSlot slot = reinforceSlot_[i] = new ReinforceSlot();
                slot.type_ = kairo.unity.util.StreamUtil.ReadInt(stream);
                slot.itemId_ = kairo.unity.util.StreamUtil.ReadInt(stream);
                slot.quality_ = kairo.unity.util.StreamUtil.ReadInt(stream);
                slot.bonus_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            }
        }
        #endregion
    }
}
