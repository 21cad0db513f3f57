namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// 住人の会話データ
	/// </summary>
	public class ResidentTalkData : BaseData
	{

		/// <summary>
		///**************************************************************************
		/// 定数定義(データファイルフォーマット)
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 状態:未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;
		/// <summary>
		/// 状態:発見
		/// </summary>
		public const int STATE_FINDED = 1;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 会話の行
		/// </summary>
		public string[] text_;
		///* 動的データ *///
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ResidentTalkData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public ResidentTalkData(string src)
		{
			this.Load(src);
		}

		/// <summary>
		/// 代入処理. ID の後の列がすべて会話の行。
		/// </summary>
		/// <param name="src">
		///            代入ソース </param>
		public void Load(string src)
		{
			int c = 0;

			string[] strs = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(strs[c++]);
			text_ = new string[strs.Length - c];
			for (int i = 0; i < text_.Length; i++)
			{
				text_[i] = strs[c++];
			}
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void NewGame()
		{
			state_ = STATE_UNFINDED;
		}

		/// <summary>
		/// 復元
		/// </summary>
		/// <param name="stream"> InputStream </param>
		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		/// <param name="os"> OutputStream </param>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
		}

		/// <summary>
		/// 発見する (住人が話すようになる)
		/// </summary>
		public void Find()
		{
			state_ = STATE_FINDED;
		}
	}

}
