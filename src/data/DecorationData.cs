namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// 勲章データ
	/// </summary>
	public class DecorationData : BaseData
	{
		/// <summary>
		/// 初期フラグ:発見された
		/// </summary>
		public const int FLAG_INIT_FIND = 0x00000001;
		/// <summary>
		/// 発見ステータス
		/// </summary>
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;

		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;

		/// <summary>
		/// 勲章名
		/// </summary>
		public string name_;
		/// <summary>
		/// ランクごとの画像(resDeco_ のフレーム、ランク1から)
		/// </summary>
		public int[] images_;
		/// <summary>
		/// ランクごとの受章条件スクリプト(ランク1から)
		/// </summary>
		public int[][][] acquireTerms_;

		///* 動的データ *///
		/// <summary>
		/// 発見状態
		/// </summary>
		public int state_;
		/// <summary>
		/// 受章済みのランク(0:未受章)
		/// </summary>
		public int acquireRank_;
		/// <summary>
		/// 次のランクを受章できる
		/// </summary>
		public bool acquireOk_;
		/// <summary>
		/// ランクごとの受章日時(ms、0:未受章)
		/// </summary>
		public long[] acquireDate_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DecorationData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public DecorationData(string src)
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
			images_ = main.Util.GetIntArray(strs[c++]);
			acquireTerms_ = main.Util.GetInt3Array(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);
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
			acquireRank_ = 0;
			acquireOk_ = false;
			acquireDate_ = new long[GetRankMax()];
			ChangeState(STATE_UNFINDED);
			if (this.Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
			}
		}

		/// <summary>
		/// 復元
		/// </summary>
		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
			acquireRank_ = StreamUtil.ReadByte(stream);
			acquireOk_ = StreamUtil.ReadBoolean(stream);
			// A save made with more ranks than the row has now is still read through, so the
			// stream stays aligned.
			int len = StreamUtil.ReadByte(stream);
			for (int i = 0; i < len; i++)
			{
				long date = StreamUtil.ReadLong(stream);
				if (i < acquireDate_.Length)
				{
					acquireDate_[i] = date;
				}
			}
			acquireRank_ = main.AppData.Clamp(acquireRank_, 0, GetRankMax());
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteByte(os, acquireRank_);
			StreamUtil.WriteBoolean(os, acquireOk_);
			StreamUtil.WriteByte(os, acquireDate_.Length);
			for (int i = 0; i < acquireDate_.Length; i++)
			{
				StreamUtil.WriteLong(os, acquireDate_[i]);
			}
		}

		/// <summary>
		/// 最高ランク
		/// </summary>
		public int GetRankMax()
		{
			return acquireTerms_.Length;
		}

		/// <summary>
		/// 次のランクの受章条件を調べる.
		/// 条件を満たせば受章できる状態(acquireOk_)にする。
		/// </summary>
		public void UpdateAcquireTerms()
		{
			if (acquireOk_ || acquireRank_ >= GetRankMax())
			{
				return;
			}
			if (apdat_.CheckTermScript(acquireTerms_[acquireRank_]))
			{
				if (state_ == STATE_UNFINDED)
				{
					ChangeState(STATE_FINDED);
				}
				acquireOk_ = true;
			}
		}
	}

}
