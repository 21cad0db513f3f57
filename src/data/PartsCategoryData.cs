namespace data
{
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;

	/// <summary>
	/// パーツカテゴリデータ
	/// </summary>
	public class PartsCategoryData : BaseData
	{
		/// <summary>
		/// カテゴリ名
		/// </summary>
		public string name_;
		/// <summary>
		/// アイコン番号(resCom_ 71 のフレーム、-1:アイコンなし)
		/// </summary>
		public int icon_;
		/// <summary>
		/// アイコン背景の番号(resCom_ 72 のフレーム)
		/// </summary>
		public int iconBg_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PartsCategoryData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public PartsCategoryData(string src)
		{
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
			icon_ = JInteger.ParseInt(strs[c++]);
			iconBg_ = JInteger.ParseInt(strs[c++]);
		}

		/// <summary>
		/// アイコン背景の番号
		/// </summary>
		/// <returns> resCom_ 72 のフレーム </returns>
		public int GetIconBg()
		{
			return iconBg_;
		}
	}

}
