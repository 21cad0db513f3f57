namespace data
{
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;

	/// <summary>
	/// 試練(トライアル)データ
	/// </summary>
	public class TrialData : BaseData
	{
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 達成回数 {最小, 最大(-1 は最小で固定)}
		/// </summary>
		public int[] counts_;
		/// <summary>
		/// 報酬のメダル {最小回数のとき, 最大回数のとき(-1 は固定)}
		/// </summary>
		public int[] medals_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TrialData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public TrialData(string src)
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
			counts_ = main.Util.GetIntArray(strs[c++]);
			medals_ = main.Util.GetIntArray(strs[c++]);
		}
	}

}
