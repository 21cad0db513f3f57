namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// くじデータ
	/// </summary>
	public class LotData : BaseData
	{
		/// <summary>
		/// 初期フラグ:無料で一回引ける
		/// </summary>
		public const int FLAG_INIT_FREE = 0x00000001;
		/// <summary>
		/// 景品の種類:機体(格納庫の空きが要る)
		/// </summary>
		public const int TYPE_AIRPLANE = 1;

		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;

		/// <summary>
		/// 景品の種類
		/// </summary>
		public int type_;
		/// <summary>
		/// 一回分のマイルポイント
		/// </summary>
		public int pointCost_;
		/// <summary>
		/// 一回分の青空メダル
		/// </summary>
		public int medalCost_;
		/// <summary>
		/// 一度に引ける最大回数
		/// </summary>
		public int maxCount_;
		/// <summary>
		/// くじ券のアイテムID(-1:券なし)
		/// </summary>
		public int ticket_;

		///* 動的データ *///
		/// <summary>
		/// 無料で引けるか
		/// </summary>
		public bool free_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LotData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public LotData(string src)
		{
			if ((object) apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			this.Load(src);
		}

		/// <summary>
		/// 代入処理
		/// </summary>
		/// <param name="src"> 代入ソース </param>
		public void Load(string src)
		{
			int c = 0;

			string[] strs = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(strs[c++]);
			type_ = JInteger.ParseInt(strs[c++]);
			pointCost_ = JInteger.ParseInt(strs[c++]);
			medalCost_ = JInteger.ParseInt(strs[c++]);
			maxCount_ = JInteger.ParseInt(strs[c++]);
			ticket_ = JInteger.ParseInt(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void NewGame()
		{
			free_ = this.Check(FLAG_INIT_FREE);
		}

		/// <summary>
		/// 復元
		/// </summary>
		public override void Deserialize(InputStream stream)
		{
			free_ = StreamUtil.ReadBoolean(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteBoolean(os, free_);
		}

		/// <summary>
		/// 一回分のマイルポイント
		/// </summary>
		public int GetPointCost()
		{
			return pointCost_;
		}

		/// <summary>
		/// 一回分の青空メダル
		/// </summary>
		public int GetMedalCost()
		{
			return medalCost_;
		}

		/// <summary>
		/// 一度に引ける最大回数(最低1回)
		/// </summary>
		public int GetMaxCount()
		{
			return main.AppData.ClampMin(maxCount_, 1);
		}

		/// <summary>
		/// くじ券のアイテム
		/// </summary>
		/// <returns> くじ券のアイテムデータ、券の無いくじは null </returns>
		public ItemData GetTicket()
		{
			if (ticket_ == -1)
			{
				return null;
			}
			return apdat_.itemData_[ticket_];
		}
	}

}
