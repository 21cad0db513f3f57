namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// クエストデータ
	/// </summary>
	public class QuestData : BaseData
	{
		/// <summary>
		/// 初期フラグ:発見された
		/// </summary>
		public const int FLAG_INIT_FIND = 0x00000001;
		/// <summary>
		/// フラグ:クリア時にツリーガイドを出す
		/// </summary>
		public const int FLAG_TREE_GUIDE = 0x00000002;
		/// <summary>
		/// フラグ:クエストを作らない
		/// </summary>
		public const int FLAG_DISABLE = 0x00000004;
		/// <summary>
		/// フラグ:ランダムクエストの元データ
		/// </summary>
		public const int FLAG_RANDOM = 0x00000008;

		/// <summary>
		/// 状態:未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;
		/// <summary>
		/// 状態:掲示待ち
		/// </summary>
		public const int STATE_FINDED = 1;
		/// <summary>
		/// 状態:掲示中
		/// </summary>
		public const int STATE_POSTED = 2;
		/// <summary>
		/// 状態:クリア済み
		/// </summary>
		public const int STATE_CLEAR = 3;
		/// <summary>
		/// 状態:再掲示待ち
		/// </summary>
		public const int STATE_REPOST = 4;

		/// <summary>
		/// クエストの種類:カジュアル(素材集め)
		/// </summary>
		public const int Q_CASUAL = 0;
		/// <summary>
		/// クエストの種類:チャレンジ(撃墜)
		/// </summary>
		public const int Q_CHALLENGE = 1;
		/// <summary>
		/// クエストの種類:遠征
		/// </summary>
		public const int Q_EXPEDITION = 2;
		/// <summary>
		/// クエストの種類:傭兵
		/// </summary>
		public const int Q_MERCENARY = 3;
		/// <summary>
		/// クエストの種類の名前(イベントの引数、種類の番号順)
		/// </summary>
		public static readonly string[] QUESTTYPENAMES = new string[] { "QUESTTYPE0", "QUESTTYPE1", "QUESTTYPE2", "QUESTTYPE3", "QUESTTYPE4" };

		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;

		/// <summary>
		/// クエストの種類
		/// </summary>
		public int questType_;
		/// <summary>
		/// ランダムクエストの地形(-1:どこでも)
		/// </summary>
		public int randomLand_;
		/// <summary>
		/// 掲示時間 {最短時間, 最長時間}
		/// </summary>
		public int[] postHour_;
		/// <summary>
		/// 再掲示までの時間 {最短時間, 最長時間} (空:再掲示しない)
		/// </summary>
		public int[] postRe_;
		/// <summary>
		/// 掲示待ちから日替わりのランダム掲示で出す
		/// </summary>
		public bool postRandom_;
		/// <summary>
		/// 報酬の説明(空:報酬リストから作る)
		/// </summary>
		public string prizeText_;
		/// <summary>
		/// 戦闘でのドロップアイテム(-1:なし)
		/// </summary>
		public int dropItem_;
		/// <summary>
		/// 戦闘でのドロップアイテムの個数
		/// </summary>
		public int dropItemNum_;
		/// <summary>
		/// 冒険イベントのきっかけ(0:フィールド開始時)
		/// </summary>
		public int advEventTrigger_;
		/// <summary>
		/// 冒険イベントのスクリプト
		/// </summary>
		public int[][] advEventScript_;
		/// <summary>
		/// 出現条件スクリプト
		/// </summary>
		public int[][] appearTerms_;
		/// <summary>
		/// 出現条件があるか
		/// </summary>
		public bool isAppearTerm_;
		/// <summary>
		/// 掲示時スクリプト
		/// </summary>
		public int[][] findsScript_;
		/// <summary>
		/// 受注時スクリプト
		/// </summary>
		public int[][] execsScript_;
		/// <summary>
		/// 成功時スクリプト
		/// </summary>
		public int[][] successScript_;
		/// <summary>
		/// 失敗時スクリプト
		/// </summary>
		public int[][] failureScript_;
		/// <summary>
		/// ボス出現時スクリプト
		/// </summary>
		public int[][] bossScript_;
		/// <summary>
		/// ボス勝利時スクリプト
		/// </summary>
		public int[][] bossWinScript_;
		/// <summary>
		/// ボス敗北時スクリプト
		/// </summary>
		public int[][] bossLoseScript_;
		/// <summary>
		/// ゴール到達時スクリプト
		/// </summary>
		public int[][] goalScript_;
		/// <summary>
		/// 依頼人(キャラクターID、MONEY_MEDAL_RATE以上はグループ)
		/// </summary>
		public int client_;
		/// <summary>
		/// 内容(素材集め {アイテムID, 個数}、討伐・探索 {ステージID}、派遣 {費用, 派遣時間(分)})
		/// </summary>
		public int[] questData_;

		///* 動的データ *///
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;
		/// <summary>
		/// 再掲示待ちの開始時刻(ms)
		/// </summary>
		public long rePostBeginTime_;
		/// <summary>
		/// 再掲示待ちの長さ(ms)
		/// </summary>
		public long rePostTimeLength_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public QuestData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public QuestData(string src)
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
			questType_ = JInteger.ParseInt(strs[c++]);
			randomLand_ = JInteger.ParseInt(strs[c++]);
			postHour_ = main.Util.GetIntArray(strs[c++]);
			postRe_ = main.Util.GetIntArray(strs[c++]);
			postRandom_ = JInteger.ParseInt(strs[c++]) == 1;
			prizeText_ = strs[c++];
			dropItem_ = JInteger.ParseInt(strs[c++]);
			dropItemNum_ = JInteger.ParseInt(strs[c++]);
			advEventTrigger_ = JInteger.ParseInt(strs[c++]);
			advEventScript_ = EventData.ReadScript(strs[c++]);
			appearTerms_ = EventData.ReadScript(strs[c++]);
			findsScript_ = EventData.ReadScript(strs[c++]);
			execsScript_ = EventData.ReadScript(strs[c++]);
			successScript_ = EventData.ReadScript(strs[c++]);
			failureScript_ = EventData.ReadScript(strs[c++]);
			bossScript_ = EventData.ReadScript(strs[c++]);
			bossWinScript_ = EventData.ReadScript(strs[c++]);
			bossLoseScript_ = EventData.ReadScript(strs[c++]);
			goalScript_ = EventData.ReadScript(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);
			client_ = JInteger.ParseInt(strs[c++]);
			questData_ = main.Util.GetIntArray(strs[c++]);

			isAppearTerm_ = appearTerms_.Length > 0;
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
			rePostBeginTime_ = 0L;
			rePostTimeLength_ = 0L;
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
			rePostBeginTime_ = StreamUtil.ReadLong(stream);
			rePostTimeLength_ = StreamUtil.ReadLong(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteLong(os, rePostBeginTime_);
			StreamUtil.WriteLong(os, rePostTimeLength_);
		}

		/// <summary>
		/// ランダムクエストの元データか
		/// </summary>
		public bool IsRandomQuest()
		{
			return this.Check(FLAG_RANDOM);
		}

		/// <summary>
		/// 出現条件を満たしているか
		/// </summary>
		public bool CheckAppearTerm()
		{
			return apdat_.CheckTermScript(appearTerms_);
		}

		/// <summary>
		/// 発見する
		/// </summary>
		public void Find()
		{
			Find(true);
		}

		/// <summary>
		/// 発見する.
		/// 掲示待ちにし、日替わりのランダム掲示でないものはすぐに掲示する。
		/// </summary>
		/// <param name="popup"> 新しい依頼のポップアップを出すか </param>
		public void Find(bool popup)
		{
			ChangeState(STATE_FINDED);
			if (IsRandomQuest() || postRandom_)
			{
				return;
			}
			// MakeQuest runs findsScript_ and moves the state on to STATE_POSTED.
			apdat_.MakeQuest(this, popup);
		}
	}

}
