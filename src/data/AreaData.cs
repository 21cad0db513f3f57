namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// 地区(エリア)データ
	/// </summary>
	public class AreaData : BaseData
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
		/// フラグ:チャレンジエリア
		/// </summary>
		public const int FLAG_CHALLENGE = 0x00000002;
		/// <summary>
		/// 状態:未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;
		/// <summary>
		/// 状態:発見(出現中)
		/// </summary>
		public const int STATE_FINDED = 1;
		/// <summary>
		/// 状態:クリア
		/// </summary>
		public const int STATE_CLEARED = 2;
		/// <summary>
		/// 状態:去った(ゲリラの出現時間切れ)
		/// </summary>
		public const int STATE_LEFT = 3;
		/// <summary>
		/// 地形の名前 (デバッグ表示用の仮の名前)。地形は 0..9 の10種 (CreatureData.GetHabitatRatio と同じ)
		/// </summary>
		public static readonly string[] LANDFORMNAMES = new string[]{
			"landform0", "landform1", "landform2", "landform3", "landform4",
			"landform5", "landform6", "landform7", "landform8", "landform9",
		};
		/// <summary>
		/// 地形の背景リソース {地面, 遠景レイヤ, スロープ} (resStage_.seb の番号、-1 はなし)。
		/// 地形3(砂)の地面と宇宙の空は AppData.RenderZBackGround が自分で選ぶ。
		/// </summary>
		public static readonly int[][] LANDFORMRESOURCES = new int[][]{
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
		};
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
		/// 名前
		/// </summary>
		public string name_;
		/// <summary>
		/// ステージID (ステージ番号順)
		/// </summary>
		public int[] stages_;
		/// <summary>
		/// 基本の地形
		/// </summary>
		public int baseLandform_;
		/// <summary>
		/// 出現条件スクリプト (ゲリラ)
		/// </summary>
		public int[][] termsScript_;
		/// <summary>
		/// クリア時のスクリプト
		/// </summary>
		public int[][] clearScript_;
		/// <summary>
		/// ゲリラの出現曜日
		/// </summary>
		public int[] guerrillaDay_;
		/// <summary>
		/// ゲリラの出現時間(時間)、0 はゲリラでない
		/// </summary>
		public int guerrillaTime_;
		///* 動的データ *///
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;
		/// <summary>
		/// ゲリラの出現開始時刻(ミリ秒)、0 は未出現
		/// </summary>
		public long guerrillaBeginTime_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AreaData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public AreaData(string src)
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
			name_ = strs[c++];
			stages_ = main.Util.GetIntArray(strs[c++]);
			baseLandform_ = JInteger.ParseInt(strs[c++]);
			termsScript_ = EventData.ReadScript(strs[c++]);
			clearScript_ = EventData.ReadScript(strs[c++]);
			guerrillaDay_ = main.Util.GetIntArray(strs[c++]);
			guerrillaTime_ = JInteger.ParseInt(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void NewGame()
		{
			guerrillaBeginTime_ = 0L;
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
			guerrillaBeginTime_ = StreamUtil.ReadLong(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		/// <param name="os"> OutputStream </param>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteLong(os, guerrillaBeginTime_);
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
		/// 発見する. 発見の画面は呼び出し側が出す。
		/// </summary>
		/// <param name="popup"> ポップアップ表示するか </param>
		public void Find(bool popup)
		{
			ChangeState(STATE_FINDED);
		}

		/// <summary>
		/// ゲリラエリアか否か
		/// </summary>
		public bool IsGuellira()
		{
			return guerrillaTime_ > 0;
		}

		/// <summary>
		/// チャレンジエリアか否か
		/// </summary>
		public bool IsChallenge()
		{
			return this.Check(FLAG_CHALLENGE);
		}

		/// <summary>
		/// 出現中か否か (発見済みかクリア済み。未発見と去った後は出現していない)
		/// </summary>
		public bool IsAppear()
		{
			return state_ == STATE_FINDED || state_ == STATE_CLEARED;
		}

		/// <summary>
		/// この地区にある街
		/// </summary>
		/// <returns> 街データ、なければ null </returns>
		public TownData GetTown()
		{
			TownData[] towns = apdat_.townData_;
			for (int i = 0; i < towns.Length; i++)
			{
				if (towns[i] != null && towns[i].field_ == id_)
				{
					return towns[i];
				}
			}
			return null;
		}
	}

}
