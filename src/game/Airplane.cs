/*
 * Models one owned airplane: its own progress (quality, level, experience, durability, crash
 * state) layered on shared model data. Specs, prices, repair costs and salvage costs are all
 * derived from the model's value plus quality. Construction caches the app-wide data object in a
 * static field, and Init or Deserialize must run before the spec and price methods, because those
 * read data_. Equipping moves parts between this plane's two slot groups and the app's part stock,
 * and weight checks compare equipped weight against payload to trim weapon ammunition. Serialize
 * and Deserialize use the same field order, slot arrays included.
 */
using UnityEngine;
using kairo.unity.ui;

namespace game
{




    /// <summary>
    /// 機体（所持している飛行機一機分）
    /// </summary>
    public class Airplane
    {
        // スペック番号（AirplaneData.speck_ の並び）
        /// <summary> スペック：耐久 </summary>
        public const int SPECK_DURABILITY = 0;
        /// <summary> スペック：燃料 </summary>
        public const int SPECK_FUEL = 1;
        /// <summary> スペック：防御判定 </summary>
        public const int SPECK_GUARD = 2;
        /// <summary> スペック：速度 </summary>
        public const int SPECK_SPEED = 3;
        /// <summary> スペック：攻撃 </summary>
        public const int SPECK_ATTACK = 4;
        /// <summary> スペック：命中 </summary>
        public const int SPECK_HIT = 5;
        /// <summary> スペック：空の適性 </summary>
        public const int SPECK_SKY = 6;
        /// <summary> スペック：地上の適性 </summary>
        public const int SPECK_GROUND = 7;
        /// <summary> スペック：会心 </summary>
        public const int SPECK_CRITICAL = 8;
        /// <summary> スペック：技術 </summary>
        public const int SPECK_TECHNIQUE = 9;
        /// <summary> スペック：パーツスロットの数 </summary>
        public const int SPECK_SLOT = 10;
        /// <summary> スペック：兵器スロットの数 </summary>
        public const int SPECK_ARMS = 11;
        /// <summary> スペック：誘導 </summary>
        public const int SPECK_HOMING = 12;
        /// <summary> スペック：状態異常耐性 </summary>
        public const int SPECK_RESIST = 13;
        /// <summary> スペック：積載量 </summary>
        public const int SPECK_PAYLOAD = 22;
        /// <summary> スペックの数（14..21は属性ごとの防御） </summary>
        public const int SPECK_NUM = 23;
        /// <summary> 価値0のスペック </summary>
        private static readonly int[] SPECK_BASE = new int[] {
            200, 20, 10, 30, 10, 10, 100, 100, 5, 10, 2, 2, 5, 5,
            100, 100, 100, 100, 100, 100, 100, 100, 50,
        };
        /// <summary> 価値1ごとに増えるスペック </summary>
        private static readonly int[] SPECK_GROWTH = new int[] {
            60, 3, 2, 4, 3, 3, 0, 0, 1, 2, 0, 0, 1, 1,
            0, 0, 0, 0, 0, 0, 0, 0, 15,
        };
        /// <summary> パーツスロットの上限 </summary>
        public const int SLOT_MAX = 6;
        /// <summary> 兵器スロットの上限 </summary>
        public const int ARMS_MAX = 4;

        /// <summary> 状態：通常 </summary>
        public const int STATE_NORMAL = 0;
        /// <summary> 状態：墜落（サルベージ待ち） </summary>
        public const int STATE_FALL = 1;
        /// <summary> 状態：失った（売却・喪失） </summary>
        public const int STATE_LOST = 2;

        /// <summary> 撃墜された回数ごとの最大耐久の減少率 </summary>
        public static readonly int[] SHOOTDOWN_DURABILITY_DOWN = new int[] { 10, 20, 30, 40, 50 };
        /// <summary> 撃墜された回数ごとの最大耐久の減少率（軽減時） </summary>
        public static readonly int[] SHOOTDOWN_DURABILITY_DOWN2 = new int[] { 5, 10, 15, 20, 25 };

        /// <summary> 品質の上限 </summary>
        public const int QUALITY_MAX = 3;
        /// <summary> ランダム品質の重み（品質0から） </summary>
        public static readonly int[] QUALITY_RATIO = new int[] { 70, 20, 8, 2 };
        /// <summary> サルベージの期限（3日） </summary>
        public const long SALVAGE_TIME = 3L * 24 * 60 * 60 * 1000;

        /// <summary>
        /// 描画用の情報
        /// </summary>
        public class RenderData
        {
            /// <summary> 専用の影スプライト（[0]が-1なら機体の形を影にする） </summary>
            public int[] shadow_ = new int[] { -1 };
        }

        /// <summary> アプリデータ </summary>
        private static main.AppData apdat_;
        /// <summary> 描画用の情報（共通） </summary>
        private static readonly RenderData renderData_ = new RenderData();

        /// <summary> 機体ID（-1:未採番、セーブ時に振られる） </summary>
        public int id_ = -1;
        /// <summary> 機体データのID </summary>
        public int modelId_ = -1;
        /// <summary> 機体データ </summary>
        public data.AirplaneData data_;
        /// <summary> 名前（null:データの名前） </summary>
        public string name_;
        /// <summary> 品質 </summary>
        public int quality_;
        /// <summary> レベル </summary>
        public int level_ = 1;
        /// <summary> 経験値 </summary>
        public long exp_;
        /// <summary> 状態 </summary>
        public int state_;
        /// <summary> 耐久 </summary>
        public int durability_;
        /// <summary> 現在の最大耐久（撃墜で減る） </summary>
        public int durabilityMax_;
        /// <summary> 撃墜された回数 </summary>
        public int shootDownCount_;
        /// <summary> 最大耐久が減った回数 </summary>
        public int shootDownDamageCount_;
        /// <summary> 墜落したエリア </summary>
        public int fallField_;
        /// <summary> 墜落した時刻 </summary>
        public long fallTime_;
        /// <summary> 置いてある格納庫のフロア </summary>
        public game.room.HangarFloor hangar_;
        /// <summary> 装着パーツ（[0]パーツ、[1]兵器） </summary>
        public Parts[][] parts_ = new Parts[][] { new Parts[0], new Parts[0] };


        #region コンストラクタ
        /// <summary>
        /// The app data reference is static and fetched only by the first instance built; every
        /// later instance reuses it, and all methods that touch app data rely on it having been set
        /// here.
        /// </summary>
        public Airplane()
        {
            if (apdat_ == null)
                apdat_ = main.AppData.GetInstance();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the app data reference is cached, then resets
        /// every per-plane field from the model data.
        /// </summary>
        public Airplane(data.AirplaneData pdata) : this()
        {
            Init(pdata);
        }
        #endregion

        #region Init メソッド
        /// <summary>
        /// データから初期化する
        /// </summary>
        public void Init(data.AirplaneData pdata)
        {
            // data_ must be assigned first, because GetSpeck returns 0 while data_ is null, which
            // would give empty slot arrays and a durability maximum of 1.
            data_ = pdata;
            modelId_ = pdata.id_;
            id_ = -1;
            name_ = null;
            // Quality and level are reset before the slot arrays and durability are computed
            // below, because GetSpeck scales by both. The hangar floor and the fall area and time
            // are left as they were.
            quality_ = 0;
            level_ = 1;
            exp_ = 0;
            state_ = STATE_NORMAL;
            shootDownCount_ = 0;
            shootDownDamageCount_ = 0;
            // Slot counts come from the model value: value 0 gives 2 part and 2 weapon slots, and
            // value 8 gives min(2+2,6)=4 part slots and min(2+1,4)=3 weapon slots. Any previously
            // equipped parts are dropped without going back to stock.
            parts_ = new Parts[][] { new Parts[GetSpeck(SPECK_SLOT)], new Parts[GetSpeck(SPECK_ARMS)] };
            // The plane starts undamaged at the full, unreduced maximum; for value 3, quality 0
            // and level 1 that is 200+60*3=380.
            durabilityMax_ = GetDurabilityMax(false);
            durability_ = durabilityMax_;
        }

        /// <summary>
        /// 入手済みとして登録する
        /// </summary>
        public void Regist()
        {
            // Only a model still in state 0 moves to state 1; other states are left alone, so
            // repeated calls change nothing.
            if (data_.state_ == 0)
                data_.ChangeState(1);
        }
        #endregion

        #region データの取得
        public data.AirplaneData GetData()
        {
            return data_;
        }

        public string GetName()
        {
            // An empty custom name counts as unset, so both null and an empty string fall back to
            // the model's name.
            if (name_ != null && name_.Length > 0) return name_;
            return data_.GetName();
        }

        /// <summary>
        /// 機種アイコンの番号
        /// </summary>
        public int GetPlaneType()
        {
            return data_.container_;
        }

        /// <summary>
        /// スペックの値（機体の価値から決まり、成長するスペックは品質とレベルで増える）
        /// </summary>
        public int GetSpeck(int speckId)
        {
            // Out-of-range spec ids and a plane without model data yield 0 instead of throwing.
            if (data_ == null || speckId < 0 || speckId >= SPECK_NUM) return 0;
            // Slots grow one per 4 (parts) or 5 (arms) points of value.
            if (speckId == SPECK_SLOT) return System.Math.Min(SPECK_BASE[speckId] + data_.value_ / 4, SLOT_MAX);
            if (speckId == SPECK_ARMS) return System.Math.Min(SPECK_BASE[speckId] + data_.value_ / 5, ARMS_MAX);
            // Example: durability at value 3 is 200+60*3=380; with quality 2 and level 6 the scale
            // below is 100+10+10=120, giving 380*120/100=456.
            int value = SPECK_BASE[speckId] + SPECK_GROWTH[speckId] * data_.value_;
            // Sky and ground aptitude and the per-attribute defenses 14..21 have zero growth and
            // come back unscaled, so quality and level never change them.
            if (speckId == SPECK_SKY || speckId == SPECK_GROUND || SPECK_GROWTH[speckId] == 0)
                return value;
            // Each quality step adds 5% and each level above 1 adds 2%.
            return value * (100 + quality_ * 5 + (level_ - 1) * 2) / 100;
        }

        /// <summary>
        /// 最大耐久
        /// </summary>
        /// <param name="current">撃墜で減った今の最大値か（falseは本来の最大値）</param>
        public int GetDurabilityMax(bool current)
        {
            // The result is floored at 1, so callers that divide by it, such as GetPurchasePrice,
            // never divide by zero.
            int max = System.Math.Max(GetSpeck(SPECK_DURABILITY), 1);
            // The stored current maximum, lowered by shoot-downs, is clamped into 1..full maximum,
            // so a stored value above the full maximum is never reported.
            if (current) return main.AppData.Clamp(durabilityMax_, 1, max);
            return max;
        }

        /// <summary>
        /// 次のレベルまでの経験値
        /// </summary>
        public long GetNextExp(int level)
        {
            // The requirement grows with the square of the level: level 1 needs 100 and level 3
            // needs 900.
            return 100L * level * level;
        }

        /// <summary>
        /// 価値（データの価値に品質を足す）
        /// </summary>
        private int GetValue()
        {
            // This uses the model's GetValue rather than the raw value_ that GetSpeck reads, so
            // quality raises every price-based cost directly.
            return data_.GetValue() + quality_;
        }

        /// <summary>
        /// 販売価格
        /// </summary>
        public long GetPrice()
        {
            int v = GetValue();
            // The price is quadratic in value: value 4 costs 1000*4*4=16000. Long arithmetic keeps
            // large values from overflowing int.
            return 1000L * v * v;
        }

        /// <summary>
        /// 買い取り価格（販売価格の半分、耐久が減っていれば下がる）
        /// </summary>
        public long GetPurchasePrice()
        {
            long price = GetPrice() / 2;
            // Half the price, scaled from 50% at zero durability to 100% at full. A price of 16000
            // gives 8000 at full durability, and half durability gives 50+25=75%, so 6000. Integer
            // division truncates 50*durability/max first.
            return price * (50 + 50 * durability_ / GetDurabilityMax(false)) / 100;
        }

        /// <summary>
        /// 修理費用（ポイント）
        /// </summary>
        public int GetRepairCost()
        {
            // The shortfall is measured against the reduced current maximum, so shoot-down losses
            // are not billed as repairable damage.
            int lack = GetDurabilityMax(true) - durability_;
            if (lack <= 0) return 0;
            // Example: 50 missing points at value 4 cost 50*4/10=20; any nonzero shortfall costs
            // at least 1.
            return main.AppData.ClampMin(lack * GetValue() / 10, 1);
        }

        /// <summary>
        /// サルベージ費用（お金）
        /// </summary>
        public long GetSalvageCost()
        {
            // A tenth of the sale price, so this cost also grows with the square of value.
            return GetPrice() / 10;
        }

        /// <summary>
        /// サルベージ費用（メダル）
        /// </summary>
        public int GetSalvageMedal()
        {
            // Example: value 7 needs 1+7/3=3 medals, and values 0 to 2 need 1.
            return 1 + GetValue() / 3;
        }

        /// <summary>
        /// サルベージの残り時間（0以下で期限切れ）
        /// </summary>
        public long GetSalvageTimeLimit()
        {
            // fallTime_ is set by ChangeState(STATE_FALL), so this reaches 0 exactly three days
            // after the fall.
            return fallTime_ + SALVAGE_TIME - main.AppData.GetTimeMillis();
        }

        /// <summary>
        /// 兵器をこの機体で使う時の攻撃ボーナス
        /// </summary>
        public int GetArmsBonus(Parts parts)
        {
            if (parts == null) return 0;
            // The weapon does nothing beyond the null check; the bonus depends on the plane alone,
            // so quality 2 at level 4 gives 2*2+3=7.
            return quality_ * 2 + (level_ - 1);
        }

        public RenderData GetRenderData()
        {
            // One static instance is returned for every airplane, so changing its shadow_ affects
            // all of them.
            return renderData_;
        }
        #endregion

        #region 形状
        /// <summary>
        /// 形状（SEB）の番号
        /// </summary>
        public int GetShapeIndex()
        {
            return data_.seb_;
        }

        public Seb GetSeb()
        {
            return data_.GetSeb();
        }

        /// <summary>
        /// 読み込んだ形状データ（未読込ならnull）
        /// </summary>
        public ShapeData GetShape()
        {
            // The model's shape number indexes the app-wide shape table; the entry may be null
            // until it is loaded.
            return apdat_.airplaneShape_[GetShapeIndex()];
        }

        /// <summary>
        /// 形状パターン（0:地上、1:飛行）のスプライト
        /// </summary>
        public int[][] GetShapePattern(int pattern)
        {
            Seb seb = GetSeb();
            // Pattern numbers past the last frame are clamped to it, so asking for the flight
            // pattern on a single-frame shape returns frame 0.
            return seb.GetSprites(main.AppData.ClampMax(pattern, seb.GetMaxFrame() - 1));
        }
        #endregion

        #region 状態
        /// <summary>
        /// 状態を変える（墜落時は墜落した場所と時刻を記録する）
        /// </summary>
        public void ChangeState(int state)
        {
            // Any state value is accepted; only STATE_FALL records extra data.
            state_ = state;
            if (state == STATE_FALL)
            {
                fallTime_ = main.AppData.GetTimeMillis();
                // When no field or stage is active, the fall time is still recorded but fallField_
                // keeps its previous area.
                if (apdat_.field_ != null && apdat_.field_.stage_ != null)
                    fallField_ = apdat_.field_.stage_.area_;
            }
        }

        /// <summary>
        /// 品質を設定する（無傷なら耐久も満タンのまま）
        /// </summary>
        public void SetQuality(int quality)
        {
            // Whether the plane was undamaged must be captured before the new quality changes the
            // maximum.
            bool full = durability_ >= durabilityMax_;
            quality_ = main.AppData.Clamp(quality, 0, QUALITY_MAX);
            // The current maximum is reset to the full, unreduced maximum for the new quality,
            // replacing any earlier shoot-down reduction held in durabilityMax_.
            durabilityMax_ = GetDurabilityMax(false);
            // A damaged plane keeps its durability value as it was.
            if (full)
                durability_ = durabilityMax_;
        }

        /// <summary>
        /// 品質をランダムに決める
        /// </summary>
        public void SetRandomQuality(int bonus)
        {
            // Weights of 70/20/8/2 out of 100 pick quality 0..3, and a negative index counts as 0.
            // The bonus is added before SetQuality clamps to 0..3, so quality 3 with bonus 1 still
            // ends at 3.
            int q = main.Util.RandomChoice(QUALITY_RATIO);
            SetQuality(q < 0 ? bonus : q + bonus);
        }
        #endregion

        #region 装着
        /// <summary>
        /// パーツを装着する（nullで外す）。外したパーツはパーツストックへ戻る
        /// </summary>
        /// <param name="parts">パーツ</param>
        /// <param name="group">0:パーツ、1:兵器</param>
        /// <param name="index">スロット</param>
        public void Equip(Parts parts, int group, int index)
        {
            // group must be 0 or 1, and index must lie inside that group's slot array.
            Parts old = parts_[group][index];
            // Re-equipping the same part in the same slot changes nothing, and equipping null into
            // an empty slot does nothing.
            if (old == parts) return;
            if (old != null)
                apdat_.AddStockParts(old, false);
            if (parts != null)
            {
                // The incoming part leaves stock, and any other slot on this plane holding the
                // same object is cleared before the assignment below. Moving a part between slots
                // therefore leaves it only in the new slot.
                apdat_.parts_.RemoveElement(parts);
                // A part can sit in one slot only.
                for (int g = 0; g < parts_.Length; g++)
                    for (int i = 0; i < parts_[g].Length; i++)
                        if (parts_[g][i] == parts) parts_[g][i] = null;
            }
            parts_[group][index] = parts;
        }

        /// <summary>
        /// パーツを装着できるか
        /// </summary>
        public bool CheckEquipPossible(Parts parts)
        {
            if (parts == null) return true;
            // This only checks that the matching group has at least one slot, not whether a slot
            // is free or whether the load fits.
            return parts_[parts.IsArms() ? 1 : 0].Length > 0;
        }

        /// <summary>
        /// 装着物の重さ
        /// </summary>
        private int GetWeight()
        {
            // Each part weighs its per-use weight times its maximum uses, so a weapon of weight 3
            // with 4 rounds counts as 12.
            int weight = 0;
            for (int g = 0; g < parts_.Length; g++)
                for (int i = 0; i < parts_[g].Length; i++)
                    if (parts_[g][i] != null)
                        weight += parts_[g][i].GetSpeck(Parts.SPECK_WEIGHT) * parts_[g][i].GetUseMax();
            return weight;
        }

        /// <summary>
        /// 積載量（パーツの増加分込み）
        /// </summary>
        private int GetPayload()
        {
            // Payload bonuses from parts in both groups are added on top of the plane's own
            // payload spec.
            int payload = GetSpeck(SPECK_PAYLOAD);
            for (int g = 0; g < parts_.Length; g++)
                for (int i = 0; i < parts_[g].Length; i++)
                    if (parts_[g][i] != null)
                        payload += parts_[g][i].GetSpeck(Parts.SPECK_PAYLOAD);
            return payload;
        }

        /// <summary>
        /// 積載量を超えているか
        /// </summary>
        public bool IsWeightOver()
        {
            // Weight equal to payload counts as within the limit.
            return GetWeight() > GetPayload();
        }

        /// <summary>
        /// 積載量に収まるまで兵器の弾数を減らす（重い兵器から1発ずつ）
        /// </summary>
        public void AdjustAllMagazines()
        {
            Parts[] arms = parts_[1];
            // Each pass re-measures the total and removes one round from the weapon with the
            // highest per-round weight; ties keep the earliest slot. Example: weights 3 and 5,
            // overweight by 7: the weight-5 weapon loses a round (over by 2), then another (under
            // by 3).
            while (IsWeightOver())
            {
                Parts heaviest = null;
                for (int i = 0; i < arms.Length; i++)
                {
                    Parts p = arms[i];
                    if (p == null || p.useMax_ <= 0 || p.GetSpeck(Parts.SPECK_WEIGHT) <= 0) continue;
                    if (heaviest == null || heaviest.GetSpeck(Parts.SPECK_WEIGHT) < p.GetSpeck(Parts.SPECK_WEIGHT))
                        heaviest = p;
                }
                // Nothing left to unload: the overweight comes from the parts themselves.
                if (heaviest == null) break;
                // Lowering the maximum also zeroes advUseMax_ and clamps the remaining uses, so
                // current ammunition never exceeds the new capacity.
                heaviest.useMax_--;
                heaviest.advUseMax_ = 0;
                heaviest.useNum_ = main.AppData.ClampMax(heaviest.useNum_, heaviest.useMax_);
            }
        }
        #endregion

        #region 作業
        /// <summary>
        /// この機体を作業しているフロア（無ければnull）
        /// </summary>
        public game.room.HangarFloor GetWorkshop()
        {
            // A plane counts as being worked on when some hangar lab task targets it.
            return SearchWorkshop(this);
        }

        public bool IsWorking()
        {
            return GetWorkshop() != null;
        }

        /// <summary>
        /// 対象（機体・パーツ）を作業中のフロアを探す
        /// </summary>
        internal static game.room.HangarFloor SearchWorkshop(object target)
        {
            // This static method takes any object and so reads the app data singleton directly
            // instead of the cached instance field.
            main.AppData apdat = main.AppData.GetInstance();
            if (apdat == null || apdat.hangar_ == null || apdat.hangar_.floors_ == null) return null;
            // Every floor of the jagged floor grid is scanned, skipping null rows, null floors and
            // floors without a task.
            for (int x = 0; x < apdat.hangar_.floors_.Length; x++)
            {
                if (apdat.hangar_.floors_[x] == null) continue;
                for (int y = 0; y < apdat.hangar_.floors_[x].Length; y++)
                {
                    game.room.HangarFloor floor = apdat.hangar_.floors_[x][y];
                    if (floor == null || floor.laboTask_ == null) continue;
                    game.room.LaboTask task = floor.laboTask_;
                    // Tasks of type -1 are skipped; otherwise the target's data_ is compared by
                    // reference, and the first matching floor is returned.
                    if (task.type_ != -1 && task.target_ != null && task.target_.data_ == target)
                        return floor;
                }
            }
            return null;
        }
        #endregion

        #region Serialize / Deserialize メソッド
        /// <summary>
        /// シリアライズ
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            // Order: data id, id, name, quality, level, exp, state, durability, current max,
            // shoot-down counts, fall area and time, then per group the slot count and each slot
            // (a presence flag, then the part).
            kairo.unity.util.StreamUtil.WriteInt(os, modelId_);
            kairo.unity.util.StreamUtil.WriteInt(os, id_);
            // A presence flag precedes the name so that a null name survives the round trip.
            kairo.unity.util.StreamUtil.WriteBoolean(os, name_ != null);
            if (name_ != null)
                kairo.unity.util.StreamUtil.WriteString(os, name_);
            kairo.unity.util.StreamUtil.WriteInt(os, quality_);
            kairo.unity.util.StreamUtil.WriteInt(os, level_);
            kairo.unity.util.StreamUtil.WriteLong(os, exp_);
            kairo.unity.util.StreamUtil.WriteInt(os, state_);
            kairo.unity.util.StreamUtil.WriteInt(os, durability_);
            kairo.unity.util.StreamUtil.WriteInt(os, durabilityMax_);
            kairo.unity.util.StreamUtil.WriteInt(os, shootDownCount_);
            kairo.unity.util.StreamUtil.WriteInt(os, shootDownDamageCount_);
            kairo.unity.util.StreamUtil.WriteInt(os, fallField_);
            kairo.unity.util.StreamUtil.WriteLong(os, fallTime_);
            for (int g = 0; g < 2; g++)
            {
                // The slot count is written per group so Deserialize can rebuild arrays of the
                // saved size instead of recomputing them from specs.
                kairo.unity.util.StreamUtil.WriteInt(os, parts_[g].Length);
                for (int i = 0; i < parts_[g].Length; i++)
                {
                    kairo.unity.util.StreamUtil.WriteBoolean(os, parts_[g][i] != null);
                    if (parts_[g][i] != null)
                        parts_[g][i].Serialize(os);
                }
            }
        }

        /// <summary>
        /// 対戦用のシリアライズ（セーブと同じ形式）
        /// </summary>
        public void SerializeUpload(java.io.OutputStream os)
        {
            // The upload format is identical to the save format, so Deserialize reads both.
            Serialize(os);
        }

        /// <summary>
        /// デシリアライズ（Serializeと同じ順）
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            // The saved model id indexes the app's model table directly, and modelId_ is then
            // taken from the loaded data rather than from the stream.
            data_ = apdat_.airplaneData_[kairo.unity.util.StreamUtil.ReadInt(stream)];
            modelId_ = data_.id_;
            id_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            name_ = kairo.unity.util.StreamUtil.ReadBoolean(stream) ? kairo.unity.util.StreamUtil.ReadString(stream) : null;
            quality_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            level_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            exp_ = kairo.unity.util.StreamUtil.ReadLong(stream);
            state_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            durability_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            // The reduced current maximum is restored as saved, not recomputed, so shoot-down
            // reductions persist across loads.
            durabilityMax_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            shootDownCount_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            shootDownDamageCount_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            fallField_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            // hangar_ is not part of the stream and keeps its prior value.
            fallTime_ = kairo.unity.util.StreamUtil.ReadLong(stream);
            // Slot arrays take the saved lengths, which may differ from what GetSpeck would give
            // now; empty slots stay null.
            parts_ = new Parts[2][];
            for (int g = 0; g < 2; g++)
            {
                parts_[g] = new Parts[kairo.unity.util.StreamUtil.ReadInt(stream)];
                for (int i = 0; i < parts_[g].Length; i++)
                {
                    // Each slot's presence flag decides whether a part record follows, matching
                    // the layout Serialize writes.
                    if (!kairo.unity.util.StreamUtil.ReadBoolean(stream)) continue;
                    Parts parts = new Parts();
                    parts.Deserialize(stream);
                    parts_[g][i] = parts;
                }
            }
        }
        #endregion
    }
}
