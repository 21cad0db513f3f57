namespace data
{
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;

	/// <summary>
	/// エフェクトデータ
	/// </summary>
	public class EffectData : BaseData
	{
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 回転しない (向きを無視する)
		/// </summary>
		public bool fixedRotate_;
		/// <summary>
		/// エフェクトスクリプト (AppData.AddEffectObject の effectScript と同じ形)
		/// </summary>
		public int[][][] script_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public EffectData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public EffectData(string src)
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
			fixedRotate_ = JInteger.ParseInt(strs[c++]) == 1;
			script_ = main.Util.GetInt3Array(strs[c++]);
		}
	}

}
