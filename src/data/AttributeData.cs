namespace data
{
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;

	/// <summary>
	/// 攻撃属性データ
	/// </summary>
	public class AttributeData : BaseData
	{
		/// <summary>
		///**************************************************************************
		/// 定数定義(データファイルフォーマット)
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// フラグ:攻撃
		/// </summary>
		public const int FLAG_ATTACK = 0x00000001;
		/// <summary>
		/// フラグ:本体
		/// </summary>
		public const int FLAG_BODY = 0x00000002;

		/// <summary>
		/// 属性ＩＤ:無属性
		/// </summary>
		public const int ID_NORMAL = 0;
		/// <summary>
		/// 属性ＩＤ:火属性
		/// </summary>
		public const int ID_FIRE = 1;
		/// <summary>
		/// 属性ＩＤ:雷属性
		/// </summary>
		public const int ID_THUNDER = 2;
		/// <summary>
		/// 属性ＩＤ:水属性
		/// </summary>
		public const int ID_WATER = 3;
		/// <summary>
		/// 属性ＩＤ:土属性
		/// </summary>
		public const int ID_EARTH = 4;
		/// <summary>
		/// 属性ＩＤ:風属性
		/// </summary>
		public const int ID_WIND = 5;
		/// <summary>
		/// 属性ＩＤ:APRIL属性
		/// </summary>
		public const int ID_AP = 6;
		/// <summary>
		/// 属性ＩＤ:ビーム属性
		/// </summary>
		public const int ID_BEEM = 7;
		/// <summary>
		/// 属性ＩＤ:植物属性
		/// </summary>
		public const int ID_PLANT = 8;
		/// <summary>
		/// 属性ＩＤ:霊属性
		/// </summary>
		public const int ID_GHOST = 9;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 名前
		/// </summary>
		public string name_;
		public string bullet_;
		/// <summary>
		/// 攻撃属性用アイコンの番号
		/// </summary>
		public int icon_;
		/// <summary>
		/// 正面の表示
		/// </summary>
		public int armsIcon_;
		/// <summary>
		/// 防御効果配列(属性値の相性情報) 
		/// </summary>
		public int[] affinities_;
		/// <summary>
		/// 属性値の追加反応(属性値の追加反応)
		/// </summary>
		public int[] enchantRatio_;
		/// <summary>
		/// 対立属性
		/// </summary>
		public int contrary_;
		/// <summary>
		/// 説明
		/// </summary>
		public string explain_;
		/// <summary>
		/// 防衛メカのスペック
		/// </summary>
		public static readonly int[] AIRPLANE_DEFENSE_SPECK = new int[]{14,15,16,17,18,19,20,21};
		/// <summary>
		/// 防御効果 : 防具
		/// </summary>
		public const int ID_ARMOR = 10;
		/// <summary>
		/// 属性ＩＤ:属性
		/// </summary>
		public const int ID_FORTRESS = 11;

		/// <summary>
		/// データ生成.
		/// 出現データ
		/// </summary>
		public AttributeData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="no">
		///            番号 </param>
		/// <param name="src">
		///            情報ソース </param>
		public AttributeData(int no, string src)
		{
			// The reference data is fetched once and shared by every instance.
			if ((object) apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			id_ = no;
			this.Load(src);
		}

		/// <summary>
		/// 代入処理
		/// </summary>
		/// <param name="src">
		///            代入ソース </param>
		public void Load(string src)
		{

			// Columns are read in file order, and the id comes from the row number, not from a
			// column.
			int c = 0;

			string[] strs = StringUtil.Split(src, "\t");
			name_ = strs[c++];
			bullet_ = strs[c++];
			icon_ = JInteger.ParseInt(strs[c++]);
			armsIcon_ = JInteger.ParseInt(strs[c++]);
			affinities_ = main.Util.GetIntArray(strs[c++]);
			// The pairs read here are expanded after flag_ is parsed, into an array indexed by
			// attribute id.
			int[][] Array = main.Util.GetInt2Array(strs[c++]);
			contrary_ = JInteger.ParseInt(strs[c++]);
			explain_ = strs[c++];
			flag_ = JInteger.ParseInt(strs[c++]);

			// The array covers ids 0 through ID_ARMOR-1; a pair whose id is at or above ID_ARMOR
			// throws. Ids not listed stay 0.
			enchantRatio_ = new int[ID_ARMOR];
			for (int i = 0; i < Array.Length; i++)
			{
				enchantRatio_[Array[i][0]] = Array[i][1];
			}

		}
	}

}
