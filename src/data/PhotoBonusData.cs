namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// 写真ボーナスデータ
	/// </summary>
	public class PhotoBonusData : BaseData
	{
		/// <summary>
		/// 状態:写真ポイントが足りない
		/// </summary>
		public const int STATE_LOCKED = 0;
		/// <summary>
		/// 状態:受け取れる
		/// </summary>
		public const int STATE_ACQUIRE = 1;

		/// <summary>
		/// 必要な写真ポイントの合計(save_.ints[124] と比べる)
		/// </summary>
		public int points_;

		///* 動的データ *///
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PhotoBonusData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public PhotoBonusData(string src)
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
			points_ = JInteger.ParseInt(strs[c++]);
		}

		/// <summary>
		/// 状態の変更
		/// </summary>
		/// <param name="state"> 状態 </param>
		public void ChangeState(int state)
		{
			state_ = state;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void NewGame()
		{
			ChangeState(STATE_LOCKED);
		}

		/// <summary>
		/// 復元
		/// </summary>
		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
		}
	}

}
