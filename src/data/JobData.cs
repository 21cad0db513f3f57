namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// 職業データ
	/// </summary>
	public class JobData : BaseData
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
		/// 職業名
		/// </summary>
		public string name_;
		/// <summary>
		/// 転職費用(マイルポイント)
		/// </summary>
		public int cost_;
		/// <summary>
		/// この職業から転職できるようになるレベル(-1:転職先なし)
		/// </summary>
		public int nextLevel_;
		/// <summary>
		/// 転職先の職業ID
		/// </summary>
		public int[] nextJobs_;
		/// <summary>
		/// 能力値の補正(％、能力値の番号順)
		/// </summary>
		public int[] statusRevise_;
		/// <summary>
		/// 習得できるスキル {スキルID, 最大レベル}
		/// </summary>
		public int[][] skills_;
		/// <summary>
		/// 発見チェックのタイミング
		/// </summary>
		public int timing_;
		/// <summary>
		/// 発見条件スクリプト
		/// </summary>
		public int[][] termsScript_;
		/// <summary>
		/// 発見時スクリプト
		/// </summary>
		public int[][] findsScript_;

		///* 動的データ *///
		/// <summary>
		/// 発見状態
		/// </summary>
		public int state_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public JobData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public JobData(string src)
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
			cost_ = JInteger.ParseInt(strs[c++]);
			nextLevel_ = JInteger.ParseInt(strs[c++]);
			nextJobs_ = main.Util.GetIntArray(strs[c++]);
			statusRevise_ = main.Util.GetIntArray(strs[c++]);
			skills_ = main.Util.GetInt2Array(strs[c++]);
			timing_ = JInteger.ParseInt(strs[c++]);
			termsScript_ = EventData.ReadScript(strs[c++]);
			findsScript_ = EventData.ReadScript(strs[c++]);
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
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
		}

		/// <summary>
		/// 発見チェックのタイミング
		/// </summary>
		public override int GetTiming()
		{
			return timing_;
		}

		/// <summary>
		/// 発見条件を満たせば発見する
		/// </summary>
		public override bool CheckTerm()
		{
			bool ret = apdat_.CheckTermScript(termsScript_);
			if (ret)
			{
				Find(true);
			}
			return ret;
		}

		/// <summary>
		/// 未発見か否か
		/// </summary>
		public override bool CheckNotFind()
		{
			return state_ == STATE_UNFINDED;
		}

		/// <summary>
		/// 発見する
		/// </summary>
		/// <param name="popup"> 発見のポップアップを出すか </param>
		public void Find(bool popup)
		{
			ChangeState(STATE_FINDED);
			apdat_.ExecuteScript(findsScript_, popup, name_, null, 0);
		}

		/// <summary>
		/// 能力値の補正(％)
		/// </summary>
		/// <param name="status"> 能力値の番号 </param>
		/// <returns> 補正値、列に無い能力は100 </returns>
		public int GetStatusRevise(int status)
		{
			if (status < 0 || status >= statusRevise_.Length)
			{
				return 100;
			}
			return statusRevise_[status];
		}

		/// <summary>
		/// 転職先があるか
		/// </summary>
		public bool HasNextJob()
		{
			return nextLevel_ != -1 && nextJobs_.Length > 0;
		}
	}

}
