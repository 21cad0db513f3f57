namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// マップイベントデータ
	/// </summary>
	public class MapEventData : BaseData
	{

		/// <summary>
		///**************************************************************************
		/// 定数定義(データファイルフォーマット)
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// フラグ:ダイス判定を必ず成功させる
		/// </summary>
		public const int FLAG_DICE_SUCCESS = 0x00000002;
		/// <summary>
		/// フラグ:チャレンジ用 (状態をチャレンジの保存に入れる)
		/// </summary>
		public const int FLAG_CHALLENGE = 0x00000010;
		/// <summary>
		/// 種類:宝箱
		/// </summary>
		public const int TYPE_TREASURE = 1;
		/// <summary>
		/// 種類:達成条件なし(必ず成功)
		/// </summary>
		public const int TYPE_NO_TERMS = 2;
		/// <summary>
		/// 種類:チェックポイント
		/// </summary>
		public const int TYPE_CHECKPOINT = 4;
		/// <summary>
		/// 状態:未実行
		/// </summary>
		public const int STATE_NONE = 0;
		/// <summary>
		/// 状態:済み
		/// </summary>
		public const int STATE_FINISHED = 2;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 種類
		/// </summary>
		public int type_;
		/// <summary>
		/// ダイス判定の目標値 (-1 はダイスなし)
		/// </summary>
		public int dice_;
		/// <summary>
		/// 手に入るアイテム (-1 はなし)
		/// </summary>
		public int item_;
		/// <summary>
		/// 手に入るアイテムの数
		/// </summary>
		public int itemNum_;
		/// <summary>
		/// 戦闘の敵の数 (-1 は通常の数)
		/// </summary>
		public int enemiesNum_;
		/// <summary>
		/// 戦闘の敵のレベル補正
		/// </summary>
		public int enemyLevelOffset_;
		/// <summary>
		/// 達成条件スクリプト
		/// </summary>
		public int[][] achieveTermScript_;
		/// <summary>
		/// 実行スクリプト
		/// </summary>
		public int[][] execsScript_;
		/// <summary>
		/// 成功スクリプト
		/// </summary>
		public int[][] successScript_;
		/// <summary>
		/// 失敗スクリプト
		/// </summary>
		public int[][] failureScript_;
		/// <summary>
		/// 戦闘スクリプト
		/// </summary>
		public int[][] battleScript_;
		/// <summary>
		/// 戦闘勝利スクリプト
		/// </summary>
		public int[][] winScript_;
		/// <summary>
		/// 戦闘敗北スクリプト
		/// </summary>
		public int[][] loseScript_;
		///* 動的データ *///
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MapEventData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public MapEventData(string src)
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
			type_ = JInteger.ParseInt(strs[c++]);
			dice_ = JInteger.ParseInt(strs[c++]);
			item_ = JInteger.ParseInt(strs[c++]);
			itemNum_ = JInteger.ParseInt(strs[c++]);
			enemiesNum_ = JInteger.ParseInt(strs[c++]);
			enemyLevelOffset_ = JInteger.ParseInt(strs[c++]);
			achieveTermScript_ = EventData.ReadScript(strs[c++]);
			execsScript_ = EventData.ReadScript(strs[c++]);
			successScript_ = EventData.ReadScript(strs[c++]);
			failureScript_ = EventData.ReadScript(strs[c++]);
			battleScript_ = EventData.ReadScript(strs[c++]);
			winScript_ = EventData.ReadScript(strs[c++]);
			loseScript_ = EventData.ReadScript(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void NewGame()
		{
			ChangeState(STATE_NONE);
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
		/// チャレンジの保存
		/// </summary>
		/// <param name="os"> OutputStream </param>
		public void SaveChallenge(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
		}

		/// <summary>
		/// チャレンジの復元 (SaveChallenge と同じ並び)
		/// </summary>
		/// <param name="stream"> InputStream </param>
		public void LoadChallenge(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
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
		/// 戦闘になるイベントか否か (戦闘スクリプトがある)。
		/// 戦闘になるイベントのアイテムは戦闘の勝利で手に入る。
		/// </summary>
		public bool IsBattle()
		{
			return battleScript_.Length > 0;
		}
	}

}
