/*
 * Models one item as item data plus a quality, and routes stock counts to the matching registered
 * item held by AppData. UpdateId maps the data ID and quality to an index only when AppData's
 * index table covers them, so id_ otherwise keeps its previous value (-1 on a fresh object).
 * GetStock and AddStock look up the registered copy and forward to it, so any Item with the same
 * data and quality shares one count. Prices and costs all grow from GetValue, the data value plus
 * quality.
 */
using UnityEngine;

namespace game
{




    /// <summary>
    /// アイテム（アイテムデータと品質の組。所持数はAppData.items_に登録された物が持つ）
    /// </summary>
    public class Item
    {
        /// <summary> 強化素材になるアイテムのカテゴリ </summary>
        public const int CATEGORY_MATERIAL = 2;
        /// <summary> 品質の上限 </summary>
        public const int QUALITY_MAX = 2;
        /// <summary> ランダム品質の重み（品質0から） </summary>
        public static readonly int[] QUALITY_RATIO = new int[] { 80, 17, 3 };
        /// <summary> 所持数の上限 </summary>
        public const long STOCK_MAX = 999999999L;

        /// <summary> AppData.items_ での番号（-1:未登録） </summary>
        public int id_ = -1;
        /// <summary> アイテムデータ </summary>
        public data.ItemData data_;
        /// <summary> 品質 </summary>
        public int quality_;
        /// <summary> 所持数（登録されたアイテムのみ使う） </summary>
        public long stock_;


        #region コンストラクタ
        /// <summary>
        /// Leaves data_ null and id_ at -1; used before Deserialize fills the fields.
        /// </summary>
        public Item()
        {
        }

        public Item(data.ItemData data)
        {
            data_ = data;
            UpdateId();
        }

        /// <summary>
        /// コピーコンストラクタ（所持数は写さない）
        /// </summary>
        public Item(Item copy)
        {
            data_ = copy.data_;
            quality_ = copy.quality_;
            // stock_ stays 0 here, but GetStock still reports the registered item's count whenever
            // AppData can find one.
            id_ = copy.id_;
        }

        /// <summary>
        /// id_ をデータIDと品質からAppData.items_の番号にする
        /// </summary>
        private void UpdateId()
        {
            main.AppData apdat = main.AppData.GetInstance();
            if (data_ == null || apdat == null || apdat.itemIndexTable_ == null) return;
            // Every bounds check must pass before GetItemIndex is called; if any fails, id_ is
            // left unchanged.
            if (data_.id_ < 0 || data_.id_ >= apdat.itemIndexTable_.Length || apdat.itemIndexTable_[data_.id_] == null) return;
            if (quality_ >= apdat.itemIndexTable_[data_.id_].Length) return;
            id_ = apdat.GetItemIndex(data_.id_, quality_);
        }
        #endregion

        #region 取得
        public data.ItemData GetData()
        {
            return data_;
        }

        /// <summary>
        /// アイテムデータのIDを得る
        /// </summary>
        public int GetItemId()
        {
            return data_.id_;
        }

        public int GetQuality()
        {
            return quality_;
        }

        public int GetCategoryId()
        {
            return data_.category_;
        }

        /// <summary>
        /// データのフラグの確認
        /// </summary>
        public bool Check(int flag)
        {
            return data_.Check(flag);
        }

        /// <summary>
        /// 価値（データの価値に品質を足す）
        /// </summary>
        public int GetValue()
        {
            return data_.GetValue(false) + quality_;
        }

        /// <summary>
        /// ランク（並べ替え用）
        /// </summary>
        public int GetRank()
        {
            return GetValue();
        }

        /// <summary>
        /// 名前を得る（品質は名前に付けず、星の絵で示す）
        /// </summary>
        public string GetName()
        {
            return data_.name_;
        }

        /// <summary>
        /// 個数の表記
        /// </summary>
        public string GetNumText(int num)
        {
            return "x" + num;
        }

        /// <summary>
        /// 買い取り価格（定価の半分、品質1ごとに5割増し）
        /// </summary>
        public long GetPurchasePrice()
        {
            // Casting to long before multiplying keeps large prices from overflowing int. For
            // example, price 1000 at quality 2 gives 1000 * 200 / 100 / 2 = 1000, and at quality 0
            // gives 500.
            return (long)data_.GetPrice() * (100 + quality_ * 50) / 100 / 2;
        }

        /// <summary>
        /// 強化スロットから回収する費用（ポイント）
        /// </summary>
        public int GetRecycleCost()
        {
            int v = GetValue();
            // Cost rises with the square of the value; value 3 gives 10 + 45 = 55.
            return 10 + v * v * 5;
        }

        /// <summary>
        /// 強化に使う費用（お金）
        /// </summary>
        public int GetReinforceCost()
        {
            int v = GetValue();
            // Value 3 gives 100 + 450 = 550.
            return 100 + v * v * 50;
        }

        /// <summary>
        /// 分析にかかる費用（お金）。slots は分析台に並べた全アイテムの番号で、費用はアイテムごとに足される
        /// </summary>
        public int GetAnalyzeCost(int[] slots)
        {
            int v = GetValue();
            return 100 + v * v * 50;
        }

        /// <summary>
        /// パーツの強化スロットに入れられるか
        /// </summary>
        public bool IsReinforceParts()
        {
            return data_ != null && data_.category_ == CATEGORY_MATERIAL;
        }
        #endregion

        #region 品質
        public void SetQuality(int quality)
        {
            // Clamping before UpdateId keeps the quality inside the table range that UpdateId
            // checks.
            quality_ = ClampQuality(quality);
            UpdateId();
        }

        /// <summary>
        /// 品質をランダムに決める
        /// </summary>
        /// <param name="bonus">品質の底上げ</param>
        public void SetRandomQuality(int bonus)
        {
            // The weights 80/17/3 give quality 0, 1 or 2 in 80%, 17% and 3% of draws. A negative
            // result becomes 0 without the bonus. Otherwise the bonus is added and SetQuality
            // clamps it, so a draw of 1 with bonus 2 gives 3, which is clamped to the maximum.
            int q = main.Util.RandomChoice(QUALITY_RATIO);
            SetQuality(q < 0 ? 0 : q + bonus);
        }

        private int ClampQuality(int quality)
        {
            // Registered items exist only for the qualities in AppData.itemTable_.
            int max = QUALITY_MAX;
            main.AppData apdat = main.AppData.GetInstance();
            // The upper limit is the number of registered qualities for this data ID minus one,
            // and falls back to QUALITY_MAX when there is no table entry. An empty entry gives -1,
            // which is raised to 0 below.
            if (data_ != null && apdat != null && apdat.itemTable_ != null && data_.id_ < apdat.itemTable_.Length && apdat.itemTable_[data_.id_] != null)
                max = apdat.itemTable_[data_.id_].Length - 1;
            return main.AppData.Clamp(quality, 0, max < 0 ? 0 : max);
        }
        #endregion

        #region 所持数
        /// <summary>
        /// 所持アイテム（AppData.itemTable_にある物）を得る
        /// </summary>
        private Item GetRegistered()
        {
            main.AppData apdat = main.AppData.GetInstance();
            if (apdat == null || apdat.itemTable_ == null) return this;
            Item item = apdat.GetItem(GetItemId(), quality_);
            // Returns this object itself when nothing is registered, so the caller uses its own
            // stock_.
            return item == null ? this : item;
        }

        /// <summary>
        /// 所持数を得る
        /// </summary>
        public long GetStock()
        {
            Item reg = GetRegistered();
            // Comparing against this stops the forwarding once the registered object is reached.
            return reg == this ? stock_ : reg.GetStock();
        }

        /// <summary>
        /// 所持数を増やす（負数で減る）。未登録のアイテムは登録済みの方に加える
        /// </summary>
        public void AddStock(long num)
        {
            Item reg = GetRegistered();
            if (reg != this)
            {
                reg.AddStock(num);
                return;
            }
            // The total is held between 0 and STOCK_MAX. For example, 999999990 + 20 gives
            // 999999999, and removing more than is held gives 0.
            stock_ = System.Math.Max(0L, System.Math.Min(stock_ + num, STOCK_MAX));
            // An item got is found (marked new; the screens that show the gift clear the mark).
            if (num > 0 && data_.state_ == data.ItemData.STATE_UNFINDED)
            {
                data_.Find(false);
            }
        }
        #endregion

        #region Serialize / Deserialize メソッド
        /// <summary>
        /// シリアライズ（データID、品質、所持数の順）
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            kairo.unity.util.StreamUtil.WriteInt(os, GetItemId());
            kairo.unity.util.StreamUtil.WriteInt(os, quality_);
            // Writes this object's own stock_, which may differ from the registered item's count.
            kairo.unity.util.StreamUtil.WriteLong(os, stock_);
        }

        /// <summary>
        /// デシリアライズ（Serializeと同じ順）
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            // The data ID indexes AppData.itemData_ directly, so it must be a valid index there.
            data_ = main.AppData.GetInstance().itemData_[kairo.unity.util.StreamUtil.ReadInt(stream)];
            quality_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            stock_ = kairo.unity.util.StreamUtil.ReadLong(stream);
            // Runs after quality_ is read, so the index reflects the stored quality.
            UpdateId();
        }
        #endregion
    }
}
