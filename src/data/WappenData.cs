namespace data
{
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;

	/// <summary>
	/// ワッペンデータ
	/// </summary>
	public class WappenData : BaseData
	{
		/// <summary>
		/// 入手状態を持つシステムセーブ(sysSave_.ints)の先頭番号。ワッペン id_ の分だけ後ろ
		/// </summary>
		public const int SYSSAVEI_WAPPEN = 26;

		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;

		/// <summary>
		/// ワッペン名
		/// </summary>
		public string name_;
		/// <summary>
		/// チーム名に付ける絵文字コード
		/// </summary>
		public string photoGraphCode_;
		/// <summary>
		/// 付いてくる機体のID(-1:なし)
		/// </summary>
		public int planeId_;
		/// <summary>
		/// 入手時のイベントID
		/// </summary>
		public int eventId_;
		/// <summary>
		/// 合成経験値の増加(％)
		/// </summary>
		public int compose_;
		/// <summary>
		/// ログイン時にもらえる青空メダル
		/// </summary>
		public int medal_;
		/// <summary>
		/// 付いてくる機体(planeId_ から NewGame で引く)
		/// </summary>
		public AirplaneData plane_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public WappenData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public WappenData(string src)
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
			name_ = strs[c++];
			photoGraphCode_ = strs[c++];
			planeId_ = JInteger.ParseInt(strs[c++]);
			eventId_ = JInteger.ParseInt(strs[c++]);
			compose_ = JInteger.ParseInt(strs[c++]);
			medal_ = JInteger.ParseInt(strs[c++]);
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void NewGame()
		{
			// The airplane table is loaded with the others, so the reference is resolved here
			// rather than in Load.
			plane_ = null;
			if (planeId_ != -1)
			{
				plane_ = apdat_.airplaneData_[planeId_];
			}
		}

		/// <summary>
		/// 入手しているか
		/// </summary>
		/// <returns> システムセーブの入手状態が0でなければ true </returns>
		public bool HasGet()
		{
			return (int) apdat_.sysSave_.ints[SYSSAVEI_WAPPEN + id_] != 0;
		}

		/// <summary>
		/// チーム名に付ける絵文字コード
		/// </summary>
		public string GetPhotoGraphCode()
		{
			return photoGraphCode_;
		}

		/// <summary>
		/// ログイン時にもらえる青空メダル
		/// </summary>
		public int GetMedal()
		{
			return medal_;
		}
	}

}
