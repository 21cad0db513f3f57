namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using Vector = java.util.Vector;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// ステージデータ
	/// </summary>
	public class StageData : BaseData
	{

		/// <summary>
		///**************************************************************************
		/// 定数定義(データファイルフォーマット)
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 初期フラグ:発見された
		/// </summary>
		public const int FLAG_INIT_FIND = 0x00000001;
		/// <summary>
		/// 状態:未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;
		/// <summary>
		/// 状態:発見
		/// </summary>
		public const int STATE_FINDED = 1;
		/// <summary>
		/// 状態:クリア
		/// </summary>
		public const int STATE_CLEARED = 2;
		/// <summary>
		/// マップチップのパラメータ: セル (-1 はセルでない)
		/// </summary>
		private const int CHIP_CELL = 1;
		/// <summary>
		/// マップチップのパラメータ: イベント (-1 はなし、100 以上はマップイベント 100+ID)
		/// </summary>
		private const int CHIP_EVENT = 2;
		/// <summary>
		/// 達成率の最大 (100%)
		/// </summary>
		private const int ACHIEVE_RATIO_MAX = 10000;
		/// <summary>
		/// レベル1あたりのクリアポイント
		/// </summary>
		private const int PRIZE_CLEAR_POINT_PER_LEVEL = 4;
		/// <summary>
		/// レベル1あたりのクリア賞金
		/// </summary>
		private const int PRIZE_CLEAR_MONEY_PER_LEVEL = 100;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 地区ID
		/// </summary>
		public int area_;
		/// <summary>
		/// 地区の中のステージ番号 (0から)
		/// </summary>
		public int stageNo_;
		/// <summary>
		/// 名前
		/// </summary>
		public string name_;
		/// <summary>
		/// 地形 (-1 は地区の基本の地形)
		/// </summary>
		public int landform_;
		/// <summary>
		/// 敵のレベル
		/// </summary>
		public int level_;
		/// <summary>
		/// 属性 (拾うアイテムの属性)
		/// </summary>
		public int attribute_;
		/// <summary>
		/// 出撃に使うスタミナ
		/// </summary>
		public int staminaCost_;
		/// <summary>
		/// 出発費用
		/// </summary>
		public int departCost_;
		/// <summary>
		/// ベルを鳴らす費用
		/// </summary>
		public int bellCost_;
		/// <summary>
		/// 出現する敵 {クリーチャーID(-1 は未使用), 敵グループ内の上限, フィールド内の出現上限(-1 は無制限), 1 は除外}
		/// </summary>
		public int[][] creatures_;
		/// <summary>
		/// 落ちているアイテム
		/// </summary>
		public int[][] dropItems_;
		/// <summary>
		/// 初クリアの賞品 (-1 はなし)
		/// </summary>
		public int firstPrizeItem_;
		/// <summary>
		/// 達成率100%の賞品 (-1 はなし)
		/// </summary>
		public int achievePrizeItem_;
		/// <summary>
		/// マップイベントID
		/// </summary>
		private int[] mapEventIds_;
		/// <summary>
		/// マップ [y][x] = チップのパラメータ
		/// </summary>
		public int[][][] mapchips_;
		/// <summary>
		/// マップイベント (NewGame で mapEventIds_ から引く)
		/// </summary>
		public MapEventData[] mapEvents_;
		/// <summary>
		/// 読み込み時のイベント配置 [y][x]
		/// </summary>
		private int[][] initialChipEvents_;
		///* 動的データ *///
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;
		/// <summary>
		/// クリア回数
		/// </summary>
		public int clearCnt_;
		/// <summary>
		/// 最短クリアターン (-1 は記録なし)
		/// </summary>
		public int highscoreTurn_;
		/// <summary>
		/// 初クリアの賞品を受け取ったか
		/// </summary>
		public bool acquireFirstPrize_;
		/// <summary>
		/// 達成率100%の賞品を受け取ったか
		/// </summary>
		public bool acquireAchievePrize_;
		/// <summary>
		/// 達成率 (0..10000)
		/// </summary>
		public int achieveRatio_;
		/// <summary>
		/// 見えたマップチップ [y][x] (0 は未踏)
		/// </summary>
		public int[][] visibleMapChips_;
		/// <summary>
		/// 落ちているアイテムの出現数 (dropItems_ と同じ並び)
		/// </summary>
		public int[] appearDropItems_;
		/// <summary>
		/// フィールドに置かれたアイテム
		/// </summary>
		public Vector fieldDropItems_;
		/// <summary>
		/// 拾ったアイテムの数
		/// </summary>
		public int acquireDropItem_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StageData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public StageData(string src)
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
		/// <param name="src">
		///            代入ソース </param>
		public void Load(string src)
		{
			int c = 0;

			string[] strs = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(strs[c++]);
			area_ = JInteger.ParseInt(strs[c++]);
			stageNo_ = JInteger.ParseInt(strs[c++]);
			name_ = strs[c++];
			landform_ = JInteger.ParseInt(strs[c++]);
			level_ = JInteger.ParseInt(strs[c++]);
			attribute_ = JInteger.ParseInt(strs[c++]);
			staminaCost_ = JInteger.ParseInt(strs[c++]);
			departCost_ = JInteger.ParseInt(strs[c++]);
			bellCost_ = JInteger.ParseInt(strs[c++]);
			creatures_ = main.Util.GetInt2Array(strs[c++]);
			dropItems_ = main.Util.GetInt2Array(strs[c++]);
			firstPrizeItem_ = JInteger.ParseInt(strs[c++]);
			achievePrizeItem_ = JInteger.ParseInt(strs[c++]);
			mapEventIds_ = main.Util.GetIntArray(strs[c++]);
			mapchips_ = main.Util.GetInt3Array(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);

			// イベントの配置はゲリラの出現で並べ替わるので、読み込み時の配置を取っておく
			initialChipEvents_ = GetChipEvents();
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void NewGame()
		{
			mapEvents_ = new MapEventData[mapEventIds_.Length];
			for (int i = 0; i < mapEventIds_.Length; i++)
			{
				mapEvents_[i] = apdat_.mapEventData_[mapEventIds_[i]];
			}
			SetChipEvents(initialChipEvents_);

			clearCnt_ = 0;
			highscoreTurn_ = -1;
			acquireFirstPrize_ = false;
			acquireAchievePrize_ = false;
			ResetLevel();
			ResetMap();

			ChangeState(STATE_UNFINDED);
			if (this.Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
			}
		}

		/// <summary>
		/// 復元
		/// </summary>
		/// <param name="stream"> InputStream </param>
		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
			clearCnt_ = StreamUtil.ReadInt(stream);
			highscoreTurn_ = StreamUtil.ReadInt(stream);
			acquireFirstPrize_ = StreamUtil.ReadBoolean(stream);
			acquireAchievePrize_ = StreamUtil.ReadBoolean(stream);
			ReadProgress(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		/// <param name="os"> OutputStream </param>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteInt(os, clearCnt_);
			StreamUtil.WriteInt(os, highscoreTurn_);
			StreamUtil.WriteBoolean(os, acquireFirstPrize_);
			StreamUtil.WriteBoolean(os, acquireAchievePrize_);
			WriteProgress(os);
		}

		/// <summary>
		/// チャレンジの保存 (状態と探索の進み具合)
		/// </summary>
		/// <param name="os"> OutputStream </param>
		public void SaveChallenge(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
			WriteProgress(os);
		}

		/// <summary>
		/// チャレンジの復元 (SaveChallenge と同じ並び)
		/// </summary>
		/// <param name="stream"> InputStream </param>
		public void LoadChallenge(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
			ReadProgress(stream);
		}

		/// <summary>
		/// 探索の進み具合の保存: 達成率, 拾った数, 出現数, 見えたチップ, イベント配置
		/// (フィールドに置かれたアイテムはフィールドを作るときに置き直すので保存しない)
		/// </summary>
		private void WriteProgress(OutputStream os)
		{
			StreamUtil.WriteInt(os, achieveRatio_);
			StreamUtil.WriteInt(os, acquireDropItem_);
			StreamUtil.WriteArray(os, appearDropItems_);
			StreamUtil.WriteArray(os, visibleMapChips_);
			StreamUtil.WriteArray(os, GetChipEvents());
		}

		/// <summary>
		/// 探索の進み具合の復元. 保存時とデータの大きさが違えば、重なる所だけ戻す。
		/// </summary>
		private void ReadProgress(InputStream stream)
		{
			achieveRatio_ = StreamUtil.ReadInt(stream);
			acquireDropItem_ = StreamUtil.ReadInt(stream);
			int[] appear = ReadIntArray(stream);
			for (int i = 0; i < appear.Length && i < appearDropItems_.Length; i++)
			{
				appearDropItems_[i] = appear[i];
			}
			int[][] visible = ReadInt2Array(stream);
			for (int y = 0; y < visible.Length && y < visibleMapChips_.Length; y++)
			{
				for (int x = 0; x < visible[y].Length && x < visibleMapChips_[y].Length; x++)
				{
					visibleMapChips_[y][x] = visible[y][x];
				}
			}
			SetChipEvents(ReadInt2Array(stream));
		}

		/// <summary>
		/// StreamUtil.WriteArray(int[]) の読み込み (-1 の長さは空)
		/// </summary>
		private static int[] ReadIntArray(InputStream stream)
		{
			int len = StreamUtil.ReadInt(stream);
			int[] ary = new int[len < 0 ? 0 : len];
			for (int i = 0; i < ary.Length; i++)
			{
				ary[i] = StreamUtil.ReadInt(stream);
			}
			return ary;
		}

		/// <summary>
		/// StreamUtil.WriteArray(int[][]) の読み込み (-1 の長さは空)
		/// </summary>
		private static int[][] ReadInt2Array(InputStream stream)
		{
			int len = StreamUtil.ReadInt(stream);
			int[][] ary = new int[len < 0 ? 0 : len][];
			for (int i = 0; i < ary.Length; i++)
			{
				ary[i] = ReadIntArray(stream);
			}
			return ary;
		}

		/// <summary>
		/// マップのイベント配置を取り出す [y][x] (セルでない所とパラメータの足りないチップは -1)
		/// </summary>
		private int[][] GetChipEvents()
		{
			int[][] events = new int[mapchips_.Length][];
			for (int y = 0; y < mapchips_.Length; y++)
			{
				events[y] = new int[mapchips_[y].Length];
				for (int x = 0; x < mapchips_[y].Length; x++)
				{
					int[] chip = mapchips_[y][x];
					events[y][x] = (chip.Length > CHIP_EVENT) ? chip[CHIP_EVENT] : -1;
				}
			}
			return events;
		}

		/// <summary>
		/// マップのイベント配置を書き戻す (重なる所だけ)
		/// </summary>
		private void SetChipEvents(int[][] events)
		{
			for (int y = 0; y < events.Length && y < mapchips_.Length; y++)
			{
				for (int x = 0; x < events[y].Length && x < mapchips_[y].Length; x++)
				{
					int[] chip = mapchips_[y][x];
					if (chip.Length > CHIP_EVENT)
					{
						chip[CHIP_EVENT] = events[y][x];
					}
				}
			}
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
		/// ステージの進み具合を初期状態に戻す (達成率, 拾った数, マップイベントの状態)。
		/// 状態・クリア回数・記録・賞品は残す。
		/// </summary>
		public void ResetLevel()
		{
			achieveRatio_ = 0;
			acquireDropItem_ = 0;
			if (mapEvents_ != null)
			{
				for (int i = 0; i < mapEvents_.Length; i++)
				{
					if (mapEvents_[i] != null)
					{
						mapEvents_[i].ChangeState(MapEventData.STATE_NONE);
					}
				}
			}
		}

		/// <summary>
		/// マップを未踏に戻す (イベントを並べた後に呼ぶ): 見えたチップと置かれたアイテムを消す。
		/// </summary>
		public void ResetMap()
		{
			visibleMapChips_ = new int[mapchips_.Length][];
			for (int y = 0; y < mapchips_.Length; y++)
			{
				visibleMapChips_[y] = new int[mapchips_[y].Length];
			}
			appearDropItems_ = new int[dropItems_.Length];
			fieldDropItems_ = new Vector();
		}

		/// <summary>
		/// 達成率を計算する: 見えたセルの割合 (0..10000)
		/// </summary>
		/// <returns> 達成率 </returns>
		public int CalcAchieveRatio()
		{
			int cells = 0;
			int visible = 0;
			for (int y = 0; y < mapchips_.Length; y++)
			{
				for (int x = 0; x < mapchips_[y].Length; x++)
				{
					int[] chip = mapchips_[y][x];
					if (chip.Length <= CHIP_CELL || chip[CHIP_CELL] == -1)
					{
						continue;
					}
					cells++;
					if (visibleMapChips_[y][x] != 0)
					{
						visible++;
					}
				}
			}
			if (cells == 0)
			{
				return 0;
			}
			return visible * ACHIEVE_RATIO_MAX / cells;
		}

		/// <summary>
		/// 地区データ
		/// </summary>
		/// <returns> 地区データ </returns>
		public AreaData GetArea()
		{
			return apdat_.areaData_[area_];
		}

		/// <summary>
		/// 街データ (地区にある街)
		/// </summary>
		/// <returns> 街データ、なければ null </returns>
		public TownData GetTown()
		{
			return GetArea().GetTown();
		}

		/// <summary>
		/// 地形 (指定がなければ地区の基本の地形)
		/// </summary>
		public int GetLandform()
		{
			if (landform_ == -1)
			{
				return GetArea().baseLandform_;
			}
			return landform_;
		}

		/// <summary>
		/// 敵のレベル
		/// </summary>
		public int GetLevel()
		{
			return level_;
		}

		/// <summary>
		/// 属性
		/// </summary>
		public int GetAttribute()
		{
			return attribute_;
		}

		/// <summary>
		/// 出現する敵
		/// </summary>
		public int[][] GetCreatures()
		{
			return creatures_;
		}

		/// <summary>
		/// 出撃に使うスタミナ
		/// </summary>
		public int GetStaminaCost()
		{
			return staminaCost_;
		}

		/// <summary>
		/// 出発費用
		/// </summary>
		public long GetDepartCost()
		{
			return departCost_;
		}

		/// <summary>
		/// ベルを鳴らす費用
		/// </summary>
		public long GetBellCost()
		{
			return bellCost_;
		}

		/// <summary>
		/// チャレンジエリアのステージか否か
		/// </summary>
		public bool IsChallenge()
		{
			return GetArea().IsChallenge();
		}

		/// <summary>
		/// ランダムクエストの行き先にできるか: 発見済みで、チャレンジでもゲリラでもない地区のステージ
		/// </summary>
		public bool CheckRandomQuestPossible()
		{
			if (state_ == STATE_UNFINDED)
			{
				return false;
			}
			AreaData area = GetArea();
			return !area.IsChallenge() && !area.IsGuellira();
		}

		/// <summary>
		/// レベルに応じたクリアポイント (レベル0以下は0)
		/// </summary>
		/// <param name="level"> レベル </param>
		/// <returns> ポイント </returns>
		public static int GetPrizeClearPoint(int level)
		{
			if (level <= 0)
			{
				return 0;
			}
			return level * PRIZE_CLEAR_POINT_PER_LEVEL;
		}

		/// <summary>
		/// レベルに応じたクリア賞金 (レベル0以下は0)
		/// </summary>
		/// <param name="level"> レベル </param>
		/// <returns> 賞金 </returns>
		public static int GetPrizeClearMoney(int level)
		{
			return level <= 0 ? 0 : level * PRIZE_CLEAR_MONEY_PER_LEVEL;
		}
	}

}
