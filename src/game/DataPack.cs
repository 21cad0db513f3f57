/*
 * Wraps one game object of a known kind (an item, part, plane, character, master-data row, integer
 * or billing item) with a type code and optional int and long arrays. This lets one value be
 * passed around, compared, named and saved whatever its kind. Every constructor and Init goes
 * through Set, which turns a null content into an empty pack. Each getter checks type_ before
 * casting, so asking for the wrong kind yields null instead of an invalid cast. Serialize and
 * Deserialize must keep the same order of type, content, opt_ and optL_, or every later field in
 * the stream is read out of place.
 */
using UnityEngine;

namespace game
{




    /// <summary>
    /// データパック（アイテム・パーツ・機体などを一つにまとめて受け渡す入れ物）
    /// </summary>
    public class DataPack
    {
        /// <summary> 中身なし </summary>
        public const int TYPE_NONE = -1;
        /// <summary> パーツ（Parts） </summary>
        public const int TYPE_PARTS = 0;
        /// <summary> アイテムデータ（ItemData） </summary>
        public const int TYPE_ITEM_DATA = 1;
        /// <summary> 機体（Airplane） </summary>
        public const int TYPE_PLANE = 2;
        /// <summary> キャラクター（Character） </summary>
        public const int TYPE_CHARA = 3;
        /// <summary> パーツデータ（PartsData） </summary>
        public const int TYPE_PARTS_DATA = 4;
        /// <summary> 機体データ（AirplaneData） </summary>
        public const int TYPE_PLANE_DATA = 5;
        /// <summary> 数値（JInteger） </summary>
        public const int TYPE_INTEGER = 7;
        /// <summary> アイテム（Item） </summary>
        public const int TYPE_ITEM = 10;
        /// <summary> 課金アイテム（BillingItem） </summary>
        public const int TYPE_BILLING = 12;

        /// <summary> オプションの長さ（SetOptionで作る配列） </summary>
        public const int OPTION_NUM = 5;

        /// <summary> タイプ </summary>
        public int type_ = TYPE_NONE;
        /// <summary> 中身 </summary>
        public object data_;
        /// <summary> オプション（[0]個数/値、[1]付加フラグ、[3]ダイス条件(-1:なし)、[4]ダイス使用） </summary>
        public int[] opt_;
        /// <summary> オプション（long） </summary>
        public long[] optL_ = new long[1];


        #region コンストラクタ
        /// <summary>
        /// Leaves type_ at TYPE_NONE, data_ and opt_ null, and optL_ as a one-element zero array.
        /// </summary>
        public DataPack()
        {
        }

        /// <summary>
        /// Item, Parts and Airplane packs go through the public Init overloads, so re-filling a
        /// pack later takes the same path; a null argument gives an empty pack.
        /// </summary>
        public DataPack(Item item)
        {
            Init(item);
        }

        public DataPack(Parts parts)
        {
            Init(parts);
        }

        public DataPack(Airplane plane)
        {
            Init(plane);
        }

        public DataPack(data.Character chara)
        {
            Set(TYPE_CHARA, chara);
        }

        public DataPack(data.ItemData item)
        {
            Set(TYPE_ITEM_DATA, item);
        }

        public DataPack(data.PartsData parts)
        {
            Set(TYPE_PARTS_DATA, parts);
        }

        public DataPack(data.AirplaneData plane)
        {
            Set(TYPE_PLANE_DATA, plane);
        }

        public DataPack(int value)
        {
            // The int is boxed in a JInteger; GetInteger hands it back, and Equals compares two
            // such packs by IntValue rather than by reference.
            Set(TYPE_INTEGER, new java.lang.JInteger(value));
        }

        public DataPack(system.billing.ui.BillingItem item)
        {
            Set(TYPE_BILLING, item);
        }

        /// <summary>
        /// コピーコンストラクタ（中身は共有し、オプションは複製する）
        /// </summary>
        public DataPack(DataPack copy)
        {
            // The content object is shared, so a change made to an item through one pack is seen
            // through the other.
            type_ = copy.type_;
            data_ = copy.data_;
            // The option arrays are cloned, so writing opt_[i] on the copy leaves the source
            // untouched. When the source's optL_ is null, this pack keeps its own default
            // one-element array.
            if (copy.opt_ != null)
                opt_ = (int[])copy.opt_.Clone();
            if (copy.optL_ != null)
                optL_ = (long[])copy.optL_.Clone();
        }
        #endregion

        #region Init メソッド
        public void Init(Item item)
        {
            Set(TYPE_ITEM, item);
        }

        public void Init(Parts parts)
        {
            Set(TYPE_PARTS, parts);
        }

        public void Init(Airplane plane)
        {
            Set(TYPE_PLANE, plane);
        }

        /// <summary>
        /// Every typed constructor and Init ends here, so the rule that type_ is TYPE_NONE whenever
        /// data_ is null holds for all of them.
        /// </summary>
        private void Set(int type, object data)
        {
            // A null content leaves the pack empty.
            type_ = data == null ? TYPE_NONE : type;
            data_ = data;
        }
        #endregion

        #region SetOption メソッド
        /// <summary>
        /// オプション（個数など）を設定する
        /// </summary>
        public DataPack SetOption(int value)
        {
            // Fills slot [1] with 0, so SetOption(3) gives {3, 0, 0, -1, 0}.
            return SetOption(value, 0);
        }

        /// <summary>
        /// オプションを設定する
        /// </summary>
        public DataPack SetOption(int value, int value2)
        {
            // [3] -1 means no dice condition.
            opt_ = new int[] { value, value2, 0, -1, 0 };
            // Returns the pack itself, so calls chain, as in new DataPack(item).SetOption(3). Each
            // call replaces opt_ with a new array and does not edit the old one.
            return this;
        }
        #endregion

        #region 中身の取得
        /// <summary>
        /// Each getter casts only when type_ matches its kind and otherwise returns null, so an
        /// empty pack or a pack of another kind never throws here.
        /// </summary>
        public Item GetItem()
        {
            return type_ == TYPE_ITEM ? (Item)data_ : null;
        }

        public Parts GetParts()
        {
            return type_ == TYPE_PARTS ? (Parts)data_ : null;
        }

        public Airplane GetPlane()
        {
            return type_ == TYPE_PLANE ? (Airplane)data_ : null;
        }

        public data.Character GetChara()
        {
            return type_ == TYPE_CHARA ? (data.Character)data_ : null;
        }

        public java.lang.JInteger GetInteger()
        {
            return type_ == TYPE_INTEGER ? (java.lang.JInteger)data_ : null;
        }

        public system.billing.ui.BillingItem GetBillingItem()
        {
            return type_ == TYPE_BILLING ? (system.billing.ui.BillingItem)data_ : null;
        }

        /// <summary>
        /// アイテムデータを得る
        /// </summary>
        /// <param name="convert">アイテム（TYPE_ITEM）からもデータを取り出すか</param>
        public data.ItemData GetItemData(bool convert)
        {
            // A data row stored directly is always returned.
            if (type_ == TYPE_ITEM_DATA) return (data.ItemData)data_;
            // With convert set, a live Item is reduced to its data row; with convert false, a
            // TYPE_ITEM pack yields null.
            if (convert && type_ == TYPE_ITEM) return ((Item)data_).GetData();
            return null;
        }

        /// <summary>
        /// 機体データを得る
        /// </summary>
        /// <param name="convert">機体（TYPE_PLANE）からもデータを取り出すか</param>
        public data.AirplaneData GetPlaneData(bool convert)
        {
            if (type_ == TYPE_PLANE_DATA) return (data.AirplaneData)data_;
            // Same pattern as GetItemData: a live Airplane is turned into its AirplaneData only
            // when convert is true.
            if (convert && type_ == TYPE_PLANE) return ((Airplane)data_).GetData();
            return null;
        }

        #endregion

        #region GetName メソッド
        /// <summary>
        /// 中身の名前を得る
        /// </summary>
        public string GetName()
        {
            // Live objects and the plane data row are asked through GetName, while item, parts and
            // character data expose name_ directly.
            switch (type_)
            {
                case TYPE_ITEM: return ((Item)data_).GetName();
                case TYPE_ITEM_DATA: return ((data.ItemData)data_).name_;
                case TYPE_PARTS: return ((Parts)data_).GetName();
                case TYPE_PARTS_DATA: return ((data.PartsData)data_).name_;
                case TYPE_PLANE: return ((Airplane)data_).GetName();
                case TYPE_PLANE_DATA: return ((data.AirplaneData)data_).GetName();
                case TYPE_CHARA: return ((data.Character)data_).name_;
                // An integer pack is named by its number, so a pack of 42 gives the text 42.
                case TYPE_INTEGER: return data_.ToString();
                case TYPE_BILLING: return ((system.billing.ui.BillingItem)data_).GetName();
            }
            // TYPE_NONE and any unlisted code, TYPE_BILLING excluded, fall through to an empty
            // string.
            return "";
        }
        #endregion

        #region Equals メソッド
        /// <summary>
        /// 同じ中身か判定する（null同士も等しい）
        /// </summary>
        public static bool Equals(DataPack a, DataPack b)
        {
            if (a == null || b == null) return a == null && b == null;
            // Kinds never mix: a TYPE_ITEM pack and a TYPE_ITEM_DATA pack for the same item are
            // unequal.
            if (a.type_ != b.type_) return false;
            if (a.type_ == TYPE_INTEGER)
                return ((java.lang.JInteger)a.data_).IntValue() == ((java.lang.JInteger)b.data_).IntValue();
            if (a.type_ == TYPE_ITEM)
            {
                // Items are equal by id and quality, since fresh Item objects stand for stock.
                Item ia = (Item)a.data_, ib = (Item)b.data_;
                return ia.GetItemId() == ib.GetItemId() && ia.GetQuality() == ib.GetQuality();
            }
            // All other kinds compare by reference. Two Parts read by separate Deserialize calls
            // are different objects and so compare unequal.
            return a.data_ == b.data_;
        }
        #endregion

        #region Serialize / Deserialize メソッド
        /// <summary>
        /// シリアライズ
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            // Order: type, content, opt_ (length then values), optL_ (length then values).
            kairo.unity.util.StreamUtil.WriteInt(os, type_);
            // Each case writes just enough for Deserialize to rebuild the content. Kinds without a
            // case write nothing between the type code and the options.
            switch (type_)
            {
                case TYPE_ITEM:
                {
                    Item item = (Item)data_;
                    // Only id and quality are kept, so Deserialize builds a fresh Item from the
                    // master data rather than restoring the same object.
                    kairo.unity.util.StreamUtil.WriteInt(os, item.GetItemId());
                    kairo.unity.util.StreamUtil.WriteInt(os, item.GetQuality());
                    break;
                }
                case TYPE_PARTS:
                    ((Parts)data_).Serialize(os);
                    break;
                case TYPE_PLANE:
                    ((Airplane)data_).Serialize(os);
                    break;
                case TYPE_CHARA:
                    // Characters and data rows are saved as their id_, which Deserialize uses
                    // directly as an index into the matching AppData array.
                    kairo.unity.util.StreamUtil.WriteInt(os, ((data.Character)data_).id_);
                    break;
                case TYPE_ITEM_DATA:
                    kairo.unity.util.StreamUtil.WriteInt(os, ((data.ItemData)data_).id_);
                    break;
                case TYPE_PARTS_DATA:
                    kairo.unity.util.StreamUtil.WriteInt(os, ((data.PartsData)data_).id_);
                    break;
                case TYPE_PLANE_DATA:
                    kairo.unity.util.StreamUtil.WriteInt(os, ((data.AirplaneData)data_).id_);
                    break;
                case TYPE_INTEGER:
                    kairo.unity.util.StreamUtil.WriteInt(os, ((java.lang.JInteger)data_).IntValue());
                    break;
            }
            // Billing items are not saved; they read back as an empty pack.
            int n = opt_ == null ? -1 : opt_.Length;
            // A length of -1 stands for a null array, and 0 for an empty one, so Deserialize can
            // tell the two apart.
            kairo.unity.util.StreamUtil.WriteInt(os, n);
            for (int i = 0; i < n; i++)
                kairo.unity.util.StreamUtil.WriteInt(os, opt_[i]);
            n = optL_ == null ? -1 : optL_.Length;
            kairo.unity.util.StreamUtil.WriteInt(os, n);
            for (int i = 0; i < n; i++)
                kairo.unity.util.StreamUtil.WriteLong(os, optL_[i]);
        }

        /// <summary>
        /// デシリアライズ（Serializeと同じ順で読む）
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            // Master data is fetched up front because several cases resolve saved ids through it.
            main.AppData apdat = main.AppData.GetInstance();
            int type = kairo.unity.util.StreamUtil.ReadInt(stream);
            // Clearing first means a type with no case here (the billing code, for one) leaves an
            // empty pack while the options are still read.
            type_ = TYPE_NONE;
            data_ = null;
            switch (type)
            {
                case TYPE_ITEM:
                {
                    int id = kairo.unity.util.StreamUtil.ReadInt(stream);
                    int quality = kairo.unity.util.StreamUtil.ReadInt(stream);
                    // The saved id indexes itemData_, and the saved quality is put back on the new
                    // Item.
                    Item item = new Item(apdat.itemData_[id]);
                    item.SetQuality(quality);
                    Set(type, item);
                    break;
                }
                case TYPE_PARTS:
                {
                    Parts parts = new Parts();
                    parts.Deserialize(stream);
                    Set(type, parts);
                    break;
                }
                case TYPE_PLANE:
                {
                    Airplane plane = new Airplane();
                    plane.Deserialize(stream);
                    Set(type, plane);
                    break;
                }
                case TYPE_CHARA:
                    Set(type, apdat.characters_[kairo.unity.util.StreamUtil.ReadInt(stream)]);
                    break;
                case TYPE_ITEM_DATA:
                    Set(type, apdat.itemData_[kairo.unity.util.StreamUtil.ReadInt(stream)]);
                    break;
                case TYPE_PARTS_DATA:
                    Set(type, apdat.partsData_[kairo.unity.util.StreamUtil.ReadInt(stream)]);
                    break;
                case TYPE_PLANE_DATA:
                    Set(type, apdat.airplaneData_[kairo.unity.util.StreamUtil.ReadInt(stream)]);
                    break;
                case TYPE_INTEGER:
                    Set(type, new java.lang.JInteger(kairo.unity.util.StreamUtil.ReadInt(stream)));
                    break;
            }
            int n = kairo.unity.util.StreamUtil.ReadInt(stream);
            // A negative count restores null. Otherwise the array is sized first, and the loop
            // fills exactly the values Serialize wrote.
            opt_ = n < 0 ? null : new int[n];
            for (int i = 0; i < n; i++)
                opt_[i] = kairo.unity.util.StreamUtil.ReadInt(stream);
            n = kairo.unity.util.StreamUtil.ReadInt(stream);
            // Same -1 convention as opt_. Each long is read with ReadLong to match WriteLong.
            optL_ = n < 0 ? null : new long[n];
            for (int i = 0; i < n; i++)
                optL_[i] = kairo.unity.util.StreamUtil.ReadLong(stream);
        }
        #endregion
    }
}
