namespace data
{
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;

	/// <summary>
	/// ランダムイベント(ダイスイベント)データ
	/// </summary>
	public class RandomEventData : BaseData
	{

		/// <summary>
		///**************************************************************************
		/// 定数定義(データファイルフォーマット)
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// フラグ:良いイベント (タイミングイベントの説明が 145、でなければ 144)
		/// </summary>
		public const int FLAG_BENEFIT = 0x00000002;
		/// <summary>
		/// フラグ:タイミングイベント (ゲージの値が効果を受ける機体の数)
		/// </summary>
		public const int FLAG_TIMING = 0x00000004;
		/// <summary>
		/// フラグ:攻撃 (画面効果があり、全機が避けられる)
		/// </summary>
		public const int FLAG_ATTACK = 0x00000010;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 名前
		/// </summary>
		public string name_;
		/// <summary>
		/// メッセージ (空もある)
		/// </summary>
		public string[] comments_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RandomEventData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public RandomEventData(string src)
		{
			this.Load(src);
		}

		/// <summary>
		/// 代入処理. 残りの列がすべてメッセージ。
		/// </summary>
		/// <param name="src">
		///            代入ソース </param>
		public void Load(string src)
		{
			int c = 0;

			string[] strs = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(strs[c++]);
			name_ = strs[c++];
			flag_ = JInteger.ParseInt(strs[c++]);
			comments_ = new string[strs.Length - c];
			for (int i = 0; i < comments_.Length; i++)
			{
				comments_[i] = strs[c++];
			}
		}
	}

}
