namespace data
{
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;

	/// <summary>
	/// ゲームデータ (他のゲームの識別子と名前)
	/// </summary>
	public class GameData : BaseData
	{
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 製品ID
		/// </summary>
		public string pid_;
		/// <summary>
		/// 名前
		/// </summary>
		public string name_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GameData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public GameData(string src)
		{
			this.Load(src);
		}

		/// <summary>
		/// 代入処理
		/// </summary>
		/// <param name="src">
		///            代入ソース </param>
		public void Load(string src)
		{
			int c = 0;

			string[] strs = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(strs[c++]);
			pid_ = strs[c++];
			name_ = strs[c++];
		}
	}

}
