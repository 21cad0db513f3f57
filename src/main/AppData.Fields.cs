/*
 * Holds the game's constants, data tables, save defaults and live play state in one partial
 * AppData, plus the helpers that read and change that state. Popup messages, 3D effect numbers and
 * vapour trails are queues of plain int arrays in Vectors: Add methods push an entry, Update
 * methods age every entry once per frame and drop or recycle expired ones, and Draw/Render methods
 * pass the entries for one viewport to the Z sort through InsertGameObject. ExecEvent, EndEvent
 * and CheckAlreadyEvent all share the eventNum_ counter, which grows on demand. The drawing
 * helpers push a clip, matrix or render mode and pop it in finally, so the graphics stack stays
 * balanced even when drawing throws. The reward helpers choose table entries by weight and return
 * them as a DataPack whose option holds the count or amount.
 */
using System;
using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using game;
using Vector = java.util.Vector;
using JSystem = java.lang.JSystem;
using JInteger = java.lang.JInteger;
using Viewport = game.@field.Viewport;
using FormManager = form.FormManager;

namespace main
{
	/// <summary>
	/// ゲームデータ: テーブル、ゲーム状態、セーブ、リソース、フォーム、定数と、それらを扱う処理
	/// </summary>
	public partial class AppData : SaveRecorder
	{
		//------------------------------
		// 定数
		//------------------------------
		/// <summary> メダル1枚の金額 </summary>
		public const int MONEY_MEDAL_RATE = 1000;
		/// <summary> 1時間の秒数 (ゲーム内時刻は秒) </summary>
		public const int TIME_HOUR = 3600;
		/// <summary> 挑戦券が1枚回復する時間 (ms) </summary>
		public const long CHALLENGE_TIME = 12L * 60 * 60 * 1000;
		/// <summary> 闘技場報酬のランク1あたりの金額 </summary>
		public const int LOW_MONEY = 1000;
		/// <summary> 画質設定 (save_.ints[8]) の高画質 </summary>
		public const int QUALITY_HIGH = 1;
		/// <summary> ニュースのダイアログの見出し (言語キー) </summary>
		public const string NEWS_NAME = "news title";

		/// <summary> ランダムマップの地形 </summary>
		public const int TOPOGRAPHY_NORMAL = 0;
		/// <summary>
		/// The topography values are small consecutive ints, so they can double as array indexes,
		/// as landformAreas_ does with its [地形] index.
		/// </summary>
		public const int TOPOGRAPHY_CURVE = 1;
		public const int TOPOGRAPHY_STRAIGHT = 2;

		/// <summary> フラグ (save_.lngs[0] のビット) </summary>
		public const long FLAG_QUEST = 1L << 0;
		/// <summary>
		/// Each flag is one bit of save_.lngs[0], so flags can be set, tested and cleared
		/// independently. FLAG_FREE_MERCENARY, for example, is bit 11, or 2048.
		/// </summary>
		public const long FLAG_QUEST_RANDOM = 1L << 1;
		public const long FLAG_CUSTOM_SHOP = 1L << 5;
		public const long FLAG_FREE_MERCENARY = 1L << 11;
		public const long FLAG_PHOTO_REQUEST = 1L << 13;
		public const long FLAG_CLEARPOINT = 1L << 14;
		/// <summary> 耐久度技術 (ビット 45: GameForm.cs、DebugForm.cs)、闘技場 (ビット 48: GameForm.3/4.cs、DebugForm.cs) </summary>
		public const long FLAG_DURABILITY_UP = 1L << 45;
		/// <summary>
		/// The 1L operand keeps these shifts in 64 bits. With an int operand, C# masks the shift
		/// count to five bits, so 1 &lt;&lt; 48 would give bit 16.
		/// </summary>
		public const long FLAG_ARENA = 1L << 48;

		/// <summary> セーブの番号 (save_.ints) </summary>
		public const int SAVEI_LEVELCAP = 4;
		/// <summary>
		/// The SAVEI_ values are indexes into save_.ints and are not contiguous. Each must stay
		/// below the length of defSaveI_ (200) so the default layout covers it.
		/// </summary>
		public const int SAVEI_RECOVERY_COUNT = 7;
		public const int SAVEI_CHALLENGE_WANTED = 17;
		/// <summary> 使用中のツール </summary>
		public const int SAVEI_GET_USETOOL = 118;
		/// <summary> 挑戦が閉じた </summary>
		public const int SAVEI_CHALLENGE_CLOSE = 119;
		/// <summary> 挑戦の再開の回数 </summary>
		public const int SAVEI_CHALLENGE_MEDAL = 125;
		/// <summary> 預かり所の拡張の回数 </summary>
		public const int SAVEI_TRUNK_EXPAND = 150;
		/// <summary> 挑戦券 </summary>
		public const int SAVEI_CHALLENGE_TICKET = 159;
		/// <summary> 闘技場の戦いの回数 (GameForm.cs が戦いのあと数える) </summary>
		public const int SAVEI_ARENA_COUNT = 161;
		/// <summary>
		/// Index 22 sits far below the neighbouring SAVEI_ entries. Ordering here says nothing
		/// about layout; only the numeric value matters.
		/// </summary>
		public const int SAVEI_FRIEND_BONUS_COUNT = 22;
		/// <summary> 3枚前に使ったカードの値 (73/74, 111/112, 113/114 の並び) </summary>
		public const int SAVEI_LASTUSE_CARD_VALUE3 = 114;

		/// <summary> 共通リソース (resCom_) のSEB番号 </summary>
		public const int RESCOM_PAYLOAD_BG = 226;
		public const int RESCOM_PAYLOAD_GAUGE_BG = 227;
		public const int RESCOM_PAYLOAD_GAUGE = 228;
		public const int RESCOM_POWERUP_GAUGE = 229;
		public const int RESCOM_ICON_LEVEL = 230;
		public const int RESCOM_NUM_ICON_LEVEL = 231;
		public const int RESCOM_ICON_BG_MINI = 232;
		public const int RESCOM_NUM_DURA_MINI1 = 233;
		public const int RESCOM_NUM_DURA_MINI2 = 234;
		/// <summary>
		/// Derived from RESCOM_NUM_WEIGHT1, so the second weight digit set must stay the SEB
		/// directly after the first in resCom_.
		/// </summary>
		public const int RESCOM_NUM_WEIGHT2 = RESCOM_NUM_WEIGHT1 + 1;
		public const int RESCOM_NUM33B = 235;
		public const int RESCOM_MEDAL_BG = 238;
		public const int RESCOM_MEDAL_PLUS = 239;
		public const int RESCOM_POINT_BG = 240;
		public const int RESCOM_SAVE = 242;
		public const int RESCOM_ARENA_SCORE = 243;
		public const int RESCOM_PHOTO_NUM = 244;
		/// <summary>
		/// These lower SEB numbers sit apart from the 226–244 run above. Each constant is a fixed
		/// SEB index, so changing the resource order means changing the number here too.
		/// </summary>
		public const int RESCOM_NUM_DURABILITY1 = 170;
		public const int RESCOM_NUM_HANGAR_R = 177;
		public const int RESCOM_FACILITY_BG = 222;
		/// <summary> 評価の星 </summary>
		public const int RESCOM_ESTIMATE_STAR = 180;

		/// <summary> 吹き出し (resCom_.seb[4] のフレーム) </summary>
		public const int FUKIDASHI_NEW = 0;
		/// <summary>
		/// The bubble frames run contiguously from 0. FUKIDASHI_END is the count and sizes
		/// fukidashiHideFrame_, so a new bubble must take the next number and END must grow with
		/// it.
		/// </summary>
		public const int FUKIDASHI_SB_AURA = 1;
		public const int FUKIDASHI_AURA = 2;
		public const int FUKIDASHI_DOT3 = 3;
		public const int FUKIDASHI_UGOKIGA = 4;
		public const int FUKIDASHI_TSUKARETA = 5;
		public const int FUKIDASHI_YATTA = 6;
		public const int FUKIDASHI_YOKUDEKITA = 7;
		public const int FUKIDASHI_WEIGHTOVER = 8;
		public const int FUKIDASHI_WARN_DURA = 9;
		public const int FUKIDASHI_SYOUBU = 10;
		public const int FUKIDASHI_HASSYA = 11;
		public const int FUKIDASHI_ATARE = 12;
		public const int FUKIDASHI_FIRE = 13;
		public const int FUKIDASHI_POCHI = 14;
		public const int FUKIDASHI_TOUKA = 15;
		public const int FUKIDASHI_ATATTE = 16;
		public const int FUKIDASHI_OSOI = 17;
		public const int FUKIDASHI_TODOME = 18;
		public const int FUKIDASHI_ITE = 19;
		public const int FUKIDASHI_ITETE = 20;
		public const int FUKIDASHI_GYAA = 21;
		public const int FUKIDASHI_KARUI = 22;
		public const int FUKIDASHI_MAZUI = 23;
		public const int FUKIDASHI_YABAI = 24;
		/// <summary> 吹き出しの数 </summary>
		public const int FUKIDASHI_END = 25;

		/// <summary> 色 </summary>
		public static readonly int COLOR_LINE = Graphics.GetColorOfRGB(80, 80, 80);
		/// <summary>
		/// Colours are packed once at type initialisation through Graphics.GetColorOfRGB and then
		/// reused as plain ints.
		/// </summary>
		public static readonly int COLOR_RULED_LINE = Graphics.GetColorOfRGB(200, 200, 200);
		/// <summary>
		/// Pure black for text drawn on light backgrounds such as DrawBox.
		/// </summary>
		public static readonly int COLOR_FONT_BLACK = Graphics.GetColorOfRGB(0, 0, 0);
		/// <summary> 情報バーの色の番号 (DEF_* の添字) </summary>
		public const int INFO_BAR_COLOR_BLUE = 0;
		/// <summary> 情報バーの枠の色 (色の番号ごと) </summary>
		public static readonly int[] DEF_INFO_BAR_BORDER_COLORS = {
			Graphics.GetColorOfRGB(40, 60, 140),
			Graphics.GetColorOfRGB(140, 40, 40),
			Graphics.GetColorOfRGB(40, 120, 40),
			Graphics.GetColorOfRGB(90, 90, 90),
		};
		/// <summary> グラデーションの上の色 {r, g, b} (色の番号ごと) </summary>
		public static readonly int[][] DEF_GRADATION_START_COLORS = {
			new int[] { 90, 130, 230 },
			new int[] { 230, 100, 100 },
			new int[] { 100, 200, 100 },
			new int[] { 170, 170, 170 },
		};
		/// <summary> グラデーションの下の色 {r, g, b} (色の番号ごと) </summary>
		public static readonly int[][] DEF_GRADATION_END_COLORS = {
			new int[] { 40, 70, 170 },
			new int[] { 170, 40, 40 },
			new int[] { 40, 130, 40 },
			new int[] { 100, 100, 100 },
		};

		/// <summary> 4方向の移動量 {x, y}: 0上 1右 2下 3左 </summary>
		public static readonly int[][] DIRECT1 = {
			new int[] { 0, -1 },
			new int[] { 1, 0 },
			new int[] { 0, 1 },
			new int[] { -1, 0 },
		};
		/// <summary> 曜日の表示 </summary>
		public static readonly string[] WEEKS = { "日", "月", "火", "水", "木", "金", "土" };
		/// <summary> BGM のサウンド番号 </summary>
		public static readonly int[] BGM = { 2, 3, 10, 20 };
		/// <summary> ランダム依頼を出す時刻 (時) </summary>
		public static readonly int[] RANDOM_QUEST_HOURS = { 0, 6, 12, 18 };
		/// <summary> 店にいるキャラ {キャラID, 出現に要るフラグ (0:いつも), 話しかけて開く店 (SubForm の種類)} </summary>
		public static readonly long[][] SHOPCHARAS = {
			new long[] { 12, 0, 68 },
			new long[] { 13, 0, 184 },
			new long[] { 18, 0, 185 },
			new long[] { 17, 0, 79 },
		};
		/// <summary> 来客キャラ {キャラID, 出現に要るフラグ, 話しかけて開く画面 (SubForm の種類)}: かぼちゃの店、塗装、弟子 </summary>
		public static readonly long[][] GUESTCHARAS = {
			new long[] { 4, FLAG_CUSTOM_SHOP, 21 },
			new long[] { 14, 4, 147 },
			new long[] { 19, 4, 136 },
		};
		/// <summary> ソフトキーのラベル (0 はラベルなし。文言は番号を名乗る仮のもの) </summary>
		public static readonly string[] softLabels_ = MakeSoftLabels(64);
		/// <summary> 会話 (res/data/Talk.txt の行: タブ区切りで 話者, 代わりの話者, 種類, 次の会話, 文...) </summary>
		public static string[] talks_ = new string[0];
		/// <summary> セーブが進んだ所 (失敗の報告用) </summary>
		public static int saveLine_;

		//------------------------------
		// データテーブル
		//------------------------------
		public Character[] characters_ = new Character[0];
		/// <summary>
		/// Every table starts as an empty array rather than null, so the Length range checks used
		/// throughout (for example itemData_ in DrawEffect3D) are valid before the data is loaded.
		/// </summary>
		public ItemData[] itemData_ = new ItemData[0];
		public AreaData[] areaData_ = new AreaData[0];
		public StageData[] stageData_ = new StageData[0];
		public SkillData[] skillData_ = new SkillData[0];
		public CreatureData[] creatureData_ = new CreatureData[0];
		public QuestData[] questData_ = new QuestData[0];
		public WappenData[] wappenData_ = new WappenData[0];
		public DecorationData[] decorationData_ = new DecorationData[0];
		public PartsData[] partsData_ = new PartsData[0];
		public PartsCategoryData[] partsCategoryData_ = new PartsCategoryData[0];
		public AirplaneData[] airplaneData_ = new AirplaneData[0];
		public MapEventData[] mapEventData_ = new MapEventData[0];
		public CampaignData[] campaignData_ = new CampaignData[0];
		public FloorData[] floorData_ = new FloorData[0];
		public SpecialEffectData[] specialEffectData_ = new SpecialEffectData[0];
		public JobData[] jobData_ = new JobData[0];
		public TrialData[] trialData_ = new TrialData[0];
		public PhotoBonusData[] photoBonusData_ = new PhotoBonusData[0];
		public RandomEventData[] randomEventData_ = new RandomEventData[0];
		public TechnologyData[] technologyData_ = new TechnologyData[0];
		public EventData[] eventData_ = new EventData[0];
		public AttributeData[] attributeData_ = new AttributeData[0];
		public TownData[] townData_ = new TownData[0];
		public TrainingData[] trainingData_ = new TrainingData[0];
		public LotData[] lotData_ = new LotData[0];
		public ResidentTalkData[] residentTalkData_ = new ResidentTalkData[0];
		public EffectData[] effectData_ = new EffectData[0];
		public BulletData[] bulletData_ = new BulletData[0];
		public GameData[] gameData_ = new GameData[0];
		public EmblemData[] emblemData_ = new EmblemData[0];
		/// <summary> チームランクごとの評価 </summary>
		public int[][] teamRatingData_ = new int[0][];
		/// <summary> カテゴリ別のアイテム [カテゴリ][] </summary>
		public ItemData[][] itemDataTable_ = new ItemData[0][];
		/// <summary> 地形別のエリア [地形][] </summary>
		public AreaData[][] landformAreas_ = new AreaData[0][];
		/// <summary> タイミング別の条件スクリプトを持つデータ [タイミング][] </summary>
		public BaseData[][] checkScriptData_;
		/// <summary> イベントのメッセージ・マニュアル・ニュース </summary>
		public string[] eventMsgs_ = new string[0];
		/// <summary>
		/// Manual texts start empty like the other text tables, so index checks against Length stay
		/// valid before loading.
		/// </summary>
		public string[] manualTexts_ = new string[0];
		/// <summary>
		/// Each news type in newsTypes_ shares the index of the news text it tags, the same pairing
		/// that backnumber_ stores as {type, text}.
		/// </summary>
		public string[] newsTexts_ = new string[0];
		/// <summary>
		/// Starts empty together with the texts, so both arrays report a length of zero until
		/// loaded.
		/// </summary>
		public int[] newsTypes_ = new int[0];
		/// <summary> 店に座る住人・歩く住人のキャラID </summary>
		public int[] sitResidents_ = new int[0];
		/// <summary>
		/// Residents who walk use the same character-ID form as sitResidents_.
		/// </summary>
		public int[] walkResidents_ = new int[0];

		//------------------------------
		// ゲームの状態
		//------------------------------
		/// <summary> セーブデータ / システムセーブ (既定値の並び) </summary>
		public SecureProperty save_;
		/// <summary>
		/// OnSaveSystem writes this to record 0 and does nothing while it is still null.
		/// </summary>
		public SecureProperty sysSave_;
		// The default layout covers every index the pieces use (ints to 166, lngs to 36, strs to 2,
		// bins to 59, pros[0] for the event counts). ints and lngs the pieces test against -1 start at -1.
		public SecureProperty[] defSaveP_ = { new SecureProperty(null, null, null, null, null) };
		/// <summary>
		/// A worked example: defSaveI_[6] starts at -1 because 6 is in the list, while defSaveI_[7]
		/// starts at 0. There are 200 slots, so any index up to 199 is valid.
		/// </summary>
		public int[] defSaveI_ = MakeDefaultInts(200, new int[] { 6, 27, 28, 29, 49, 51, 52, 62, 63, 64, 72, 75, 91, 97, 117, 118, 130, 166 });
		/// <summary>
		/// The defaults are built as 40 ints and widened to long, so lngs slots 17, 18 and 34 start
		/// at -1 and the rest start at 0.
		/// </summary>
		public long[] defSaveL_ = Array.ConvertAll(MakeDefaultInts(40, new int[] { 17, 18, 34 }), i => (long)i);
		/// <summary>
		/// Four empty strings give the string save slots a non-null default.
		/// </summary>
		public string[] defSaveS_ = { string.Empty, string.Empty, string.Empty, string.Empty };
		/// <summary>
		/// 64 slots that all start as null, one per save_.bins index.
		/// </summary>
		public byte[][] defSaveB_ = new byte[64][];
		/// <summary> 使っているセーブスロット </summary>
		public int currentSaveSlot_;
		/// <summary> イベントの実行回数 (イベントID ごと。save_.pros[0].ints に保存) </summary>
		public int[] eventNum_ = new int[0];

		/// <summary> 機体 (Airplane)、回収待ちの機体、倉庫の機体 </summary>
		public Vector airplanes_ = new Vector();
		/// <summary>
		/// Vector is untyped, so every read from these lists needs a cast to Airplane.
		/// </summary>
		public Vector salvageAirplanes_ = new Vector();
		/// <summary>
		/// Airplanes held in storage, kept apart from the active airplanes_ list.
		/// </summary>
		public Vector trunkAirplanes_ = new Vector();
		/// <summary> パーツ (Parts) </summary>
		public Vector parts_ = new Vector();
		/// <summary> 所持アイテム (items_ の番号は itemIndexTable_ で引く) </summary>
		public Item[] items_ = new Item[0];
		/// <summary> アイテム [アイテムID][品質] </summary>
		public Item[][] itemTable_ = new Item[0][];
		/// <summary> items_ の番号 [アイテムID][品質] </summary>
		public int[][] itemIndexTable_ = new int[0][];
		/// <summary> 隊員 (Character)、弟子 (Character) </summary>
		public Vector members_ = new Vector();
		/// <summary>
		/// Pupils are kept as Character entries, separate from members_.
		/// </summary>
		public Vector pupilList_ = new Vector();
		/// <summary> 出撃メンバー / 機体 </summary>
		public Character[] sortiePilots_ = new Character[3];
		/// <summary>
		/// The three slots pair by index with sortiePilots_, so pilot i flies plane i.
		/// </summary>
		public Airplane[] sortiePlanes_ = new Airplane[3];
		/// <summary> 戦闘のチーム (3人と僚機) </summary>
		public Character[] battleTeam_ = new Character[4];
		/// <summary> 依頼 (Quest)、遅延イベント (DelayEvent)、カード (Card) </summary>
		public Vector questList_ = new Vector();
		/// <summary>
		/// CheckDelayEvent scans this list for a DelayEvent whose script_ is the same array
		/// instance as an event's script.
		/// </summary>
		public Vector delayEvents_ = new Vector();
		/// <summary>
		/// Holds Card objects that must be cast when read.
		/// </summary>
		public Vector cards_ = new Vector();
		/// <summary> 店の品 (DataPack)、あふれた品 (DataPack) </summary>
		public Vector shopGoods_ = new Vector();
		/// <summary>
		/// Goods that did not fit into shopGoods_ are kept as DataPack entries here.
		/// </summary>
		public Vector overflowGoods_ = new Vector();
		/// <summary> 格納庫 </summary>
		public game.room.Hangar hangar_;
		/// <summary> 酒場のオブジェクト (RoomObject)、強調表示 ({JInteger scene, JInteger type, DataPack}) </summary>
		public Vector pubObjects_ = new Vector();
		/// <summary>
		/// Each entry is a three-element object array; the integers are boxed as JInteger.
		/// </summary>
		public Vector roomObjectEmphasis_ = new Vector();
		/// <summary> 傭兵ログ・助っ人ログ (int[])、弟子ログインのアイテム ({アイテムID, 取得済み}) </summary>
		public Vector mercenaryLog_ = new Vector();
		/// <summary>
		/// Helper logs are int arrays, the same form as mercenaryLog_.
		/// </summary>
		public Vector helperLog_ = new Vector();
		/// <summary>
		/// Each entry pairs an item ID with its "already taken" state.
		/// </summary>
		public Vector pupilLoginItems_ = new Vector();
		/// <summary> 弟子ログイン情報 </summary>
		public int[] pupilLoginInfo_ = new int[5];
		/// <summary>
		/// Tracked alongside pupilLoginInfo_.
		/// </summary>
		public bool isLoginPupil_;
		/// <summary> ニュースのバックナンバー ({JInteger 種類, string 本文}) </summary>
		public Vector backnumber_ = new Vector();
		/// <summary> 研究のボーナス </summary>
		public int[] researchAirplaneBonus_ = new int[0];
		/// <summary>
		/// Research bonuses for parts, the counterpart of researchAirplaneBonus_.
		/// </summary>
		public int[] researchPartsBonus_ = new int[0];
		/// <summary> 募集 </summary>
		public bool recruitRun_;
		/// <summary>
		/// UpdateFreeMercenary resets this to an empty array when it opens a free recruitment.
		/// </summary>
		public int[] recruitRequire_ = new int[0];
		/// <summary>
		/// The recruiting user starts as an empty string, never null.
		/// </summary>
		public string recruitUser_ = string.Empty;
		/// <summary>
		/// Emptied when a free recruitment starts.
		/// </summary>
		public byte[][] recruitEntry_ = new byte[0][];
		/// <summary>
		/// Set to 0 for a free recruitment, so there is no waiting time.
		/// </summary>
		public long recruitTimeMax_;
		/// <summary>
		/// Set from GetTimeMillis when a recruitment starts.
		/// </summary>
		public long recruitBegin_;
		/// <summary> プレイポイント </summary>
		public long lastPlayPoint_;
		/// <summary>
		/// Four two-element rows of long, allocated up front so each row can be written in place.
		/// </summary>
		public long[][] lastPlayPointDetails_ = { new long[2], new long[2], new long[2], new long[2] };
		/// <summary>
		/// The -1 default on these playPoint fields means "nothing recorded yet".
		/// </summary>
		public int playPointDecoId_ = -1;
		/// <summary>
		/// -1 until a decoration rank is recorded.
		/// </summary>
		public int playPointDecoRank_ = -1;
		/// <summary>
		/// -1 until an area clear is recorded.
		/// </summary>
		public int playPointClearArea_ = -1;
		/// <summary>
		/// -1 until a stage clear is recorded.
		/// </summary>
		public int playPointClearStage_ = -1;
		/// <summary>
		/// The high score starts at 0.
		/// </summary>
		public long playPointHighScore_;
		/// <summary> 冒険の持ち物 (出発時の所持アイテムID、-1 は空き) </summary>
		public ItemData[] advInventory_ = new ItemData[0];
		/// <summary>
		/// The recorded inventory uses -1 for an empty slot, as the summary above states.
		/// </summary>
		public int[] advInventoryRecord_ = new int[0];
		/// <summary> タッチガイド [ID]{表示中, 回数} </summary>
		public int[][] touchGuide_ = MakeTable(32, 2);
		/// <summary> ガチャの景品 </summary>
		public List<DataPack> lotteryGiftBuffer_ = new List<DataPack>();
		/// <summary> 効果中のアイテム {アイテムID, 開始時刻, 時間, ...} </summary>
		public List<long[]> usingItems_ = new List<long[]>();
		/// <summary> 今日の課題 </summary>
		public TrialEvent[] trialEvents_ = new TrialEvent[0];
		/// <summary> お詫びの品 </summary>
		public List<DataPack> compensations_ = new List<DataPack>();
		/// <summary> 闘技場のログ [0:攻めた 1:攻められた] </summary>
		public List<ArenaLog>[] arenaLog_ = { new List<ArenaLog>(), new List<ArenaLog>() };
		/// <summary> 闘技場の戦い (対戦チーム、ログ、結果 -1:なし 0:負け 1:勝ち) </summary>
		public ArenaTeam battleArenaTeam_;
		public ArenaLog battleArenaLog_;
		public int battleArenaResult_ = -1;
		/// <summary> 吹き出しを隠すフレーム (吹き出しごと) </summary>
		public int[] fukidashiHideFrame_ = new int[FUKIDASHI_END];
		/// <summary> カレンダーボーナス (ビット) </summary>
		public int calendarBonus_;
		/// <summary> 条件スクリプトの確認 (タイミングごとの位置、待ちフレーム) </summary>
		public int[] checkScriptIndex_;
		public int checkScriptWait_;
		/// <summary> 文字列の表 (セーブ時に作る) </summary>
		public Vector strTable_ = new Vector();
		/// <summary> 登録文字列 </summary>
		public static Vector registStringTable_ = new Vector();
		/// <summary> エンディングを見たか </summary>
		public bool takeEnding_;
		/// <summary> 店の在庫の更新を許すか </summary>
		public bool updateStoreEnable_ = true;
		/// <summary> AllInit の予約 </summary>
		public bool reservedAllInit_;

		/// <summary> 挑戦 (エリア、出発時の情報、共闘、ほかのチーム) </summary>
		public AreaData challengeArea_
		{
			// The getter fills the cache lazily on first read, so areaData_ must already be
			// loaded; read too early, it finds nothing and stays null.
			get
			{
				// The search runs only while the cache is null, so a later reload of areaData_ is
				// not noticed until the setter clears the cache.
				if (challengeAreaCache_ == null)
				{
					// The challenge area is the area table's challenge entry unless one was set.
					for (int i = 0; i < areaData_.Length; i++)
					{
						// Null table entries are skipped, since the tables may contain holes.
						if (areaData_[i] != null && areaData_[i].IsChallenge())
						{
							// The first area whose IsChallenge() is true wins.
							challengeAreaCache_ = areaData_[i];
							// Breaks at the first match, so any later challenge entries are
							// ignored.
							break;
						}
					}
				}
				// Returns null when no area reports IsChallenge().
				return challengeAreaCache_;
			}
			set
			{
				// Assigning null makes the next read search the table again.
				challengeAreaCache_ = value;
			}
		}
		/// <summary>
		/// Backing store for challengeArea_. Code outside this property should read the property,
		/// so the lazy search still runs.
		/// </summary>
		private AreaData challengeAreaCache_;
		/// <summary>
		/// -1 means no challenge stage is chosen.
		/// </summary>
		public int challengeStage_ = -1;
		/// <summary>
		/// Holds the challenge start information referred to in the summary above.
		/// </summary>
		public int challengeStart_;
		/// <summary>
		/// The challenge items, pilots and planes start as empty arrays, not null.
		/// </summary>
		public int[] challengeItems_ = new int[0];
		/// <summary>
		/// Pilot records for the challenge, empty until a challenge starts.
		/// </summary>
		public int[] challengePilots_ = new int[0];
		/// <summary>
		/// Plane records for the challenge, empty until a challenge starts.
		/// </summary>
		public int[] challengePlanes_ = new int[0];
		/// <summary>
		/// -1 means no lunch is chosen.
		/// </summary>
		public int challengeLunch_ = -1;
		/// <summary>
		/// Records whether a ticket was used for the challenge lunch.
		/// </summary>
		public bool challengeLunchTicket_;
		/// <summary>
		/// Null when there is no co-op partner.
		/// </summary>
		public Character challengeCoop_;
		/// <summary>
		/// A jagged array with one Character[] per other team.
		/// </summary>
		public Character[][] challengeOtherTeams_ = new Character[0][];
		/// <summary> 僚機の候補 </summary>
		public Character[] consortList_;

		/// <summary> スクリプトの引数 (-1:なし) </summary>
		public int scriptArgCharacter_ = -1;
		/// <summary>
		/// Like scriptArgCharacter_, -1 means the argument is not set.
		/// </summary>
		public int scriptArgVisitMoney_ = -1;
		/// <summary>
		/// -1 means the argument is not set.
		/// </summary>
		public int scriptArgVisitSatisfaction_ = -1;

		//------------------------------
		// 戦闘・フィールド・演出
		//------------------------------
		public game.@field.Field field_;
		/// <summary>
		/// One status box per field unit, sized by FieldGroup.UNIT_MAX.
		/// </summary>
		public StatusBox[] statusBox_ = new StatusBox[game.@field.FieldGroup.UNIT_MAX];
		/// <summary> 表示窓 (Viewport) </summary>
		public Vector viewportList_ = new Vector();
		/// <summary> 戦闘機 (Fighter)、弾 (Bullet) </summary>
		public Vector fighters_ = new Vector();
		/// <summary>
		/// Bullets are stored untyped and cast to Bullet when read.
		/// </summary>
		public Vector bullets_ = new Vector();
		/// <summary> 2D の演出 (int[5])、3D の演出 (int[EFFECT3D_SIZE]) </summary>
		public Vector effect_ = new Vector();
		/// <summary>
		/// objects_ holds the 3D effect arrays that AddEffect3D builds, using the layout in the
		/// EFFECT3D comment below.
		/// </summary>
		public Vector objects_ = new Vector();
		/// <summary> 演出オブジェクト (Effect)、その予備、演出イベント (Effect.Event) </summary>
		public Vector effectObjects_ = new Vector();
		/// <summary>
		/// Spare Effect objects kept for reuse.
		/// </summary>
		public Vector effectObjectBuffer_ = new Vector();
		/// <summary>
		/// Holds Effect.Event entries.
		/// </summary>
		public Vector effectEvents_ = new Vector();
		/// <summary> 飛行機雲 (int[VAPOUR_SIZE])、使い終わった記録 </summary>
		public Vector vapourList_ = new Vector();
		/// <summary>
		/// UpdateVapour and ClearVapour move finished trail arrays here instead of discarding them.
		/// </summary>
		public Vector vapourBuffer_ = new Vector();
		/// <summary> ポップアップのメッセージ、ポップアップで出すスクリプト </summary>
		public Vector popupMessages_ = new Vector();
		/// <summary>
		/// CheckPopupMessageAndScript reads element [3] of each entry as an int array and compares
		/// its [2] with a key.
		/// </summary>
		public Vector popupScriptBuffer_ = new Vector();
		/// <summary> 紋章の画像 ({int[] キー, Image}) </summary>
		public Vector emblemBuffer_ = new Vector();
		/// <summary> 戦闘機の描画のキャッシュ </summary>
		public List<FighterCache> fighterCache_ = new List<FighterCache>();
		/// <summary> オーラゲージが増えたカードの演出 {フレーム, 未使用, (x, y)...} </summary>
		public int[] auraGaugeUpCardInfo_;
		/// <summary> 画面の画像 </summary>
		public Image imgOffScreen_;
		/// <summary> 縁取りの作業用 </summary>
		public Image imgOutline1_;
		/// <summary>
		/// The second outline image and the two Graphics fields form paired work surfaces for
		/// outline drawing.
		/// </summary>
		public Image imgOutline2_;
		/// <summary>
		/// Graphics for drawing into the first outline image.
		/// </summary>
		public Graphics graOutline1_;
		/// <summary>
		/// Graphics for drawing into the second outline image.
		/// </summary>
		public Graphics graOutline2_;
		/// <summary> セーブ表示 </summary>
		public bool showSave_;
		/// <summary>
		/// Frame counter for the save display.
		/// </summary>
		public int showSaveFrame_;
		/// <summary> 通信中表示のフレーム </summary>
		public int connectFrame_;

		//------------------------------
		// サウンド
		//------------------------------
		public int bgm_ = -1;
		/// <summary>
		/// The SE tables use SOUND_NUM (64), a const declared further down; C# allows a const to be
		/// used before its declaration.
		/// </summary>
		public int[] playSeTable_ = new int[SOUND_NUM];
		/// <summary>
		/// Per-sound timestamps, one per SOUND_NUM slot.
		/// </summary>
		public long[] playSeTime_ = new long[SOUND_NUM];
		/// <summary>
		/// Counts SE plays.
		/// </summary>
		public int playSeCount_;
		/// <summary>
		/// Null until it is assigned.
		/// </summary>
		public int[] playSeFinal_table;

		//------------------------------
		// リソース
		//------------------------------
		public ResourceManager resGame_;
		/// <summary>
		/// Each resource manager stays null until it is loaded; AnimationFrame, DrawHuman,
		/// DrawResident and DrawFighter check for null before using one.
		/// </summary>
		public ResourceManager resBattle_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resStage_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resHangar_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resSound_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resRunway_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resResult_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resPub_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resDeco_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resMapChip_;
		/// <summary>
		/// GetEmblemImage returns null while this is null.
		/// </summary>
		public ResourceManager resParts_;
		/// <summary>
		/// DrawFighter draws no airplane while this is null.
		/// </summary>
		public ResourceManager resAirplane_;
		/// <summary>
		/// DrawResident returns early while this is null.
		/// </summary>
		public ResourceManager resResident_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resLottery_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resConnect_;
		/// <summary>
		/// DrawHuman returns early while this is null.
		/// </summary>
		public ResourceManager resBody_;
		/// <summary>
		/// DrawPerson skips face sprites while this is null.
		/// </summary>
		public ResourceManager resHead_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resCreature_;
		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ResourceManager resBilling_;
		/// <summary> 画像・形状のファイル名と読んだもの (番号ごと) </summary>
		public string[] creatureImageFiles_ = new string[0];
		/// <summary>
		/// DrawFighter indexes this with a creature's image_ and draws nothing when the index is
		/// out of range.
		/// </summary>
		public Image[] creatureImages_ = new Image[0];
		/// <summary>
		/// Creature shape file names are indexed by shape number.
		/// </summary>
		public string[] creatureShapeFiles_ = new string[0];
		/// <summary>
		/// Loaded creature shapes, indexed like creatureShapeFiles_.
		/// </summary>
		public ShapeData[] creatureShape_ = new ShapeData[0];
		/// <summary>
		/// Airplane shape file names are indexed by shape number.
		/// </summary>
		public string[] airplaneShapeFiles_ = new string[0];
		/// <summary>
		/// UpdateAirplaneImages loads only the indexes whose slot here is still null.
		/// </summary>
		public ShapeData[] airplaneShape_ = new ShapeData[0];
		/// <summary>
		/// A jagged array of image file names for each airplane.
		/// </summary>
		public string[][] airplaneImageFiles_ = new string[0][];
		/// <summary>
		/// Stage image file names.
		/// </summary>
		public string[] stageImageFiles_ = new string[0];

		//------------------------------
		// フォーム
		//------------------------------
		public form.GameForm frmGame_;
		/// <summary>
		/// Form references are null until the matching form is created.
		/// </summary>
		public form.FieldForm frmField_;
		/// <summary>
		/// Null until created.
		/// </summary>
		public form.BattleForm frmBattle_;
		/// <summary>
		/// Null until created.
		/// </summary>
		public form.RunwayForm frmRunway_;
		/// <summary>
		/// Typed as the base FormBase.
		/// </summary>
		public FormBase frmBoot_;
		/// <summary>
		/// Typed as the base FormBase.
		/// </summary>
		public FormBase frmTitle_;

		//------------------------------
		// 結果を返す作業用 (呼ぶたびに上書き)
		//------------------------------
		private int[] crossPointTmp_ = new int[2];
		/// <summary>
		/// Two two-element rows, reused on every call.
		/// </summary>
		private int[][] crossPoint2Tmp_ = { new int[2], new int[2] };
		/// <summary>
		/// Static, so this scratch array is shared by every AppData instance and not only by one
		/// object.
		/// </summary>
		private static int[] transormTopView_tmp = new int[2];
		/// <summary>
		/// Static, shared like transormTopView_tmp.
		/// </summary>
		private static int[] transormIsometricView_tmp = new int[2];
		/// <summary>
		/// Two-element scratch array.
		/// </summary>
		private int[] rotatePoint_tmp = new int[2];
		/// <summary>
		/// Four-element scratch array.
		/// </summary>
		private int[] compositeRect_ = new int[4];
		/// <summary>
		/// A short-typed copy of the four-element rect.
		/// </summary>
		private short[] compositeRectShort_ = new short[4];
		/// <summary>
		/// Four-element scratch array.
		/// </summary>
		private int[] getContainRect_tmp = new int[4];
		/// <summary>
		/// Two-element result array, reused on every call.
		/// </summary>
		private int[] getEmblemSize_result = new int[2];
		/// <summary>
		/// Five-element result array, reused on every call.
		/// </summary>
		private int[] getDurabilityGauge_result = new int[5];
		/// <summary>
		/// DrawPerson reads both elements as the first and last sprite indexes to draw.
		/// </summary>
		private int[] getLayerRange_result = new int[2];
		/// <summary>
		/// Null until it is first assigned.
		/// </summary>
		private int[][] drawLayout_result;
		/// <summary>
		/// Two-element result array, reused on every call.
		/// </summary>
		private int[] drawMoney_result = new int[2];
		/// <summary>
		/// Two 32-element work buffers.
		/// </summary>
		private int[] drawMoney_tmp1 = new int[32];
		/// <summary>
		/// The second 32-element work buffer.
		/// </summary>
		private int[] drawMoney_tmp2 = new int[32];
		/// <summary>
		/// Four-element result array.
		/// </summary>
		private int[] DrawPhotoFrame_reuslt = new int[4];
		/// <summary>
		/// Null until it is first assigned.
		/// </summary>
		private int[] getCalendar_result;
		/// <summary>
		/// Static and shared across instances.
		/// </summary>
		private static int[] getTimeElements_result = new int[5];
		/// <summary>
		/// A static Matrix shared across instances.
		/// </summary>
		private static Matrix getTransPoint_matrix = new Matrix();
		/// <summary>
		/// Static two-element float result.
		/// </summary>
		private static float[] getTransPoint_result = new float[2];
		/// <summary>
		/// Two-element result array.
		/// </summary>
		private int[] getCardComboLevel_reuslt = new int[2];
		/// <summary>
		/// Three two-element rows.
		/// </summary>
		private int[][] getCardLog_result = { new int[2], new int[2], new int[2] };
		/// <summary>
		/// Two-element result array.
		/// </summary>
		private int[] GetArenaScores_Result = new int[2];
		/// <summary>
		/// Four-element result array.
		/// </summary>
		private int[] _unpackElements_result = new int[4];
		/// <summary>
		/// Two Vectors, reused on every call.
		/// </summary>
		private Vector[] getAirplaneImproveInfo_result = { new Vector(), new Vector() };
		/// <summary>
		/// 64 boolean slots.
		/// </summary>
		private bool[] getAirplaneImproveInfo_buffer = new bool[64];
		/// <summary>
		/// Null until it is first assigned.
		/// </summary>
		private long[][] getPlayPointDetails_tmp;
		/// <summary>
		/// Eight-element work buffers.
		/// </summary>
		private int[] CheckPeriodicalGuerrillaEgg_tmp1 = new int[8];
		/// <summary>
		/// Eight-element work buffer.
		/// </summary>
		private int[] CheckPeriodicalGuerrillaEgg_tmp2 = new int[8];

		//------------------------------
		// 内部の定数
		//------------------------------
		/// <summary> 所持金の上限 </summary>
		private const long MONEY_MAX = 999999999L;
		/// <summary> サウンドの数 (SE の表の大きさ) </summary>
		private const int SOUND_NUM = 64;
		/// <summary> 遠近法の焦点距離 </summary>
		private const float PERSPECTIVE_FOCUS = 1000f;

		// 3D の演出 (objects_ の int[]): [0]種類 [1]表示窓ID(-1:なし) [2]戦闘機ID(-1:なし) [3]x [4]y [5]h
		// [6]深さ [7]値 [8]種別 [9]揺れ(x100) [10]上昇(x100) [11]行き先の高さ [12]経過フレーム [13]寿命
		private const int EFFECT3D_DAMAGE = 0;
		/// <summary>
		/// The kinds run 0 through 4. DrawEffect3D skips any kind above EFFECT3D_ENCHANT_LOST, so a
		/// new kind must be numbered inside that range and handled in its switch.
		/// </summary>
		private const int EFFECT3D_MISS = 1;
		/// <summary>
		/// Drawn like MISS, but with frame 1 instead of frame 0.
		/// </summary>
		private const int EFFECT3D_MISS2 = 2;
		/// <summary>
		/// Carries a signed value and a type selecting the icon.
		/// </summary>
		private const int EFFECT3D_STATUS = 3;
		/// <summary>
		/// The highest kind that DrawEffect3D handles.
		/// </summary>
		private const int EFFECT3D_ENCHANT_LOST = 4;
		/// <summary>
		/// Slots 14 and 15 are never written. DrawEffect3D and ClearEffect3D(view) ignore arrays
		/// shorter than this size.
		/// </summary>
		private const int EFFECT3D_SIZE = 16;
		/// <summary>
		/// AddEffect3D sets this as the lifetime. UpdateEffect3D removes an effect once its age
		/// reaches 40, so it is visible at ages 0 through 39.
		/// </summary>
		private const int EFFECT3D_LIFE = 40;

		// 飛行機雲 (vapourList_ の int[]): [0]x1 [1]y1 [2]h1 [3]深さ [4]x2 [5]y2 [6]h2 [7]未使用 [8]経過フレーム
		// [9]寿命 [10]半分だけ流すか [11]表示窓ID(-1:戦闘画面の流れに乗る)
		private const int VAPOUR_SIZE = 12;

		// ポップアップ (popupMessages_ の object[]{string 文, int[] 情報}): 情報は
		// [0]種類 [1]キー [2]値 [3]アイコンのSEB [4]待ちフレーム [5]滑り出すか [6]キャラID [7]経過フレーム
		private const int POPUP_FRAMES = 90;
		/// <summary>
		/// Also sets how far a sliding popup travels, since its offset is POPUP_HEIGHT * slide / 5.
		/// </summary>
		private const int POPUP_HEIGHT = 30;

		/// <summary>
		/// 紋章 (絵柄の番号と名前)
		/// </summary>
		public class EmblemData
		{
			/// <summary>
			/// Picture numbers, which sit alongside the names in imgNames_.
			/// </summary>
			public int[] images_ = new int[0];
			/// <summary>
			/// Picture names.
			/// </summary>
			public string[] imgNames_ = new string[0];
		}

		/// <summary>
		/// Builds placeholder label texts. With num 64, labels[5] is "softlabel5". Every label
		/// after index 0 is distinct, which matters because IsPushSoftLabel matches labels by
		/// string equality.
		/// </summary>
		private static string[] MakeSoftLabels(int num)
		{
			// The array length fixes the valid label range used by IsPushSoftLabel, which is 1 to
			// num - 1.
			string[] labels = new string[num];
			// Index 0 is empty to mean "no label". IsPushSoftLabel rejects label values of 0 and
			// below before it compares any strings.
			labels[0] = string.Empty;
			for (int i = 1; i < num; i++)
			{
				// String concatenation turns the int into decimal text.
				labels[i] = "softlabel" + i;
			}
			return labels;
		}

		/// <summary>
		/// Builds a zero-filled array with the listed indexes set to -1. An index at or beyond num
		/// throws IndexOutOfRangeException while the class is being initialised.
		/// </summary>
		private static int[] MakeDefaultInts(int num, int[] minusOnes)
		{
			int[] ints = new int[num];
			foreach (int i in minusOnes)
			{
				// Repeated indexes just set -1 again.
				ints[i] = -1;
			}
			return ints;
		}

		/// <summary>
		/// Builds a rectangular jagged table. MakeTable(32, 2) gives 32 rows of two zeros.
		/// </summary>
		private static int[][] MakeTable(int rows, int cols)
		{
			int[][] table = new int[rows][];
			for (int i = 0; i < rows; i++)
			{
				// Every row is allocated, so callers can write touchGuide_[id][1] without a null
				// check.
				table[i] = new int[cols];
			}
			return table;
		}

		//------------------------------
		// セーブ
		//------------------------------
		/// <summary>
		/// システムデータ (スロットの要約と設定) を記録 0 に書く
		/// </summary>
		public override void OnSaveSystem()
		{
			// Nothing is written while there is no system save.
			if (sysSave_ == null)
			{
				return;
			}
			// Declared outside try so finally can see it. It stays null if opening throws, and
			// then finally skips the close.
			kairo.unity.io.RecordStore record = null;
			try
			{
				// Store 0 holds system data, separate from the slot saves.
				record = kairo.unity.io.RecordStore.OpenRecordStore(0);
				// The whole system save is serialised and written over record 0.
				record.WriteRecord(0, sysSave_.ToByteArray());
			}
			finally
			{
				// Closes the store even when WriteRecord throws. The exception still propagates to
				// the caller.
				if (record != null) record.CloseRecordStore();
			}
		}

		/// <summary>
		/// セーブするデータテーブル {BaseData[], JInteger save_.bins の番号 (-1:保存しない)}
		/// </summary>
		public object[][] GetDataList()
		{
			// Returns a fresh array on every call. A -1 bins index marks tables that are not
			// saved. The others map to save_.bins slots between 4 and 59, inside the 64 slots of
			// defSaveB_.
			return new object[][] {
				new object[] { characters_, new JInteger(-1) },
				new object[] { itemData_, new JInteger(4) },
				new object[] { areaData_, new JInteger(5) },
				new object[] { stageData_, new JInteger(6) },
				new object[] { skillData_, new JInteger(7) },
				new object[] { creatureData_, new JInteger(10) },
				new object[] { questData_, new JInteger(11) },
				new object[] { wappenData_, new JInteger(-1) },
				new object[] { decorationData_, new JInteger(18) },
				new object[] { partsData_, new JInteger(19) },
				new object[] { partsCategoryData_, new JInteger(-1) },
				new object[] { airplaneData_, new JInteger(21) },
				new object[] { mapEventData_, new JInteger(29) },
				new object[] { campaignData_, new JInteger(35) },
				new object[] { floorData_, new JInteger(37) },
				new object[] { specialEffectData_, new JInteger(39) },
				new object[] { jobData_, new JInteger(42) },
				new object[] { technologyData_, new JInteger(43) },
				new object[] { townData_, new JInteger(49) },
				new object[] { trainingData_, new JInteger(50) },
				new object[] { lotData_, new JInteger(52) },
				new object[] { photoBonusData_, new JInteger(55) },
				new object[] { residentTalkData_, new JInteger(59) },
				new object[] { eventData_, new JInteger(-1) },
				new object[] { attributeData_, new JInteger(-1) },
				new object[] { randomEventData_, new JInteger(-1) },
				new object[] { trialData_, new JInteger(-1) },
				new object[] { effectData_, new JInteger(-1) },
				new object[] { bulletData_, new JInteger(-1) },
				new object[] { gameData_, new JInteger(-1) },
			};
		}

		//------------------------------
		// 値
		//------------------------------
		/// <summary>
		/// 所持金の範囲 (0..MONEY_MAX) に収める
		/// </summary>
		public static long Clamp(long money)
		{
			// Passes 0 and MONEY_MAX as the bounds, so for example -500 becomes 0 and
			// 1,200,000,000 becomes 999,999,999.
			return Clamp(money, 0L, MONEY_MAX);
		}

		/// <summary>
		/// 持っているメダル
		/// </summary>
		public int GetMedal()
		{
			// Medals come from the MyCoin singleton, not from save_.
			return system.coin.MyCoin.GetInstance().GetCoin();
		}

		/// <summary>
		/// 文の &lt;0&gt;, &lt;1&gt;... をタブ区切りの引数で置き換える
		/// </summary>
		public string Replace(string text, string args)
		{
			// Delegates to StringUtil.Replace; args is a single tab-separated string.
			return StringUtil.Replace(text, args);
		}

		//------------------------------
		// フォーム
		//------------------------------
		/// <summary>
		/// form がフォームスタックの一番上か
		/// </summary>
		public bool IsTopForm(FormBase form)
		{
			// The null guard makes a null form always return false, even when the form stack is
			// empty and GetTopForm would also give null.
			return form != null && FormManager.GetInstance().GetTopForm() == form;
		}

		/// <summary>
		/// ラベルが softLabels_[label] のソフトキーが押されたか
		/// </summary>
		public bool IsPushSoftLabel(int label)
		{
			// A key of 0 means there is no extra key, so only the soft-label match is checked.
			return IsPushSoftLabel(label, 0);
		}

		/// <summary>
		/// ラベルが softLabels_[label] のソフトキー (左 0x200000、右 0x400000、中央 0x800000、追加 0x1000000) か、key が押されたか
		/// </summary>
		public bool IsPushSoftLabel(int label, int key)
		{
			// The same Canvas instance is used for every key check below.
			Canvas canvas = Canvas.GetInstance();
			// The explicit key is checked first and wins even when label is invalid or there is no
			// top form.
			if (key != 0 && canvas.CheckKeyPulse(key))
			{
				return true;
			}
			// Label 0 (the empty label) and out-of-range labels are rejected here. Without this
			// check, an empty label text could match an unlabelled soft key.
			if (label <= 0 || label >= softLabels_.Length)
			{
				return false;
			}
			// Only a MyFormBase has softLabelTexts_, so any other kind of top form yields false.
			form.MyFormBase top = FormManager.GetInstance().GetTopForm() as form.MyFormBase;
			if (top == null)
			{
				return false;
			}
			// For example, label 3 gives "softlabel3". If the top form's softLabelTexts_[1] equals
			// it and KEY_SOFT2 pulses this frame, the method returns true.
			string text = softLabels_[label];
			// Slot 0 pairs with KEY_SOFT1; each slot is tied to its own key bit.
			if (text == top.softLabelTexts_[0] && canvas.CheckKeyPulse(KEY_SOFT1))
			{
				return true;
			}
			// Slot 1 pairs with KEY_SOFT2.
			if (text == top.softLabelTexts_[1] && canvas.CheckKeyPulse(KEY_SOFT2))
			{
				return true;
			}
			// Slot 2 pairs with KEY_SOFT3.
			if (text == top.softLabelTexts_[2] && canvas.CheckKeyPulse(KEY_SOFT3))
			{
				return true;
			}
			// Slot 3 pairs with KEY_SOFT4.
			if (text == top.softLabelTexts_[3] && canvas.CheckKeyPulse(KEY_SOFT4))
			{
				return true;
			}
			return false;
		}

		/// <summary> ソフトキー (左・右・中央・追加) </summary>
		private const int KEY_SOFT1 = 0x200000;
		/// <summary>
		/// Each soft key is a single distinct bit, so they never collide inside one key mask.
		/// </summary>
		private const int KEY_SOFT2 = 0x400000;
		/// <summary>
		/// The bit directly above KEY_SOFT2.
		/// </summary>
		private const int KEY_SOFT3 = 0x800000;
		/// <summary>
		/// The bit directly above KEY_SOFT3.
		/// </summary>
		private const int KEY_SOFT4 = 0x1000000;

		//------------------------------
		// イベント
		//------------------------------
		/// <summary>
		/// イベントを実行する (実行回数を数えてから eventData_[id] のスクリプトを走らせる)
		/// </summary>
		public FormBase ExecEvent(int id)
		{
			// Runs with no string or int arguments.
			return ExecEvent(id, null, null);
		}

		/// <summary>
		/// Passes a string argument only; argi is null.
		/// </summary>
		public FormBase ExecEvent(int id, string args)
		{
			return ExecEvent(id, args, null);
		}

		/// <summary>
		/// Full form: args and argi are handed to the event's script.
		/// </summary>
		public FormBase ExecEvent(int id, string args, int[] argi)
		{
			// An invalid id or an empty table entry returns null without counting, so the event
			// still reads as not run.
			if (id < 0 || id >= eventData_.Length || eventData_[id] == null)
			{
				return null;
			}
			// Counting happens before the script runs. A script that calls CheckAlreadyEvent on
			// its own id therefore already sees it as run.
			CountEvent(id);
			// Returns whatever form ExecuteScript produces for the event's execsScript_.
			return ExecuteScript(eventData_[id].execsScript_, false, args, argi, 0);
		}

		/// <summary>
		/// イベントが一度でも実行された (または済んだことにされた) か
		/// </summary>
		public bool CheckAlreadyEvent(int id)
		{
			// Ids outside eventNum_ count as never run, which covers events that were added after
			// the counter array was last grown.
			return 0 <= id && id < eventNum_.Length && eventNum_[id] > 0;
		}

		/// <summary>
		/// イベントを実行せずに済んだことにする
		/// </summary>
		public void EndEvent(int id)
		{
			// Counts only an event that has not run yet, so an event that has already run keeps
			// its real count.
			if (!CheckAlreadyEvent(id))
			{
				CountEvent(id);
			}
		}

		/// <summary>
		/// イベントのスクリプトが遅延イベントとして待っているか
		/// </summary>
		public bool CheckDelayEvent(int id)
		{
			// An unknown id cannot have a delayed script, so the method answers false.
			if (id < 0 || id >= eventData_.Length || eventData_[id] == null)
			{
				return false;
			}
			// The event's script array is compared by reference below.
			int[][] script = eventData_[id].execsScript_;
			for (int i = 0; i < delayEvents_.Size(); i++)
			{
				DelayEvent delay = (DelayEvent)delayEvents_.ElementAt(i);
				// Reference equality: only a DelayEvent holding this very array instance matches,
				// not one holding an equal copy.
				if (delay.script_ == script)
				{
					return true;
				}
			}
			return false;
		}

		private void CountEvent(int id)
		{
			// The array grows only when id is past its end. It expects id >= 0, which ExecEvent
			// checks before calling.
			if (id >= eventNum_.Length)
			{
				// Grows to cover both the id and the whole event table. For example, with a length
				// of 0, 50 events and id 7, the new array has 50 slots.
				int[] num = new int[Math.Max(id + 1, eventData_.Length)];
				// Existing counts are copied over, and the new slots start at 0.
				JSystem.Arraycopy(eventNum_, 0, num, 0, eventNum_.Length);
				eventNum_ = num;
			}
			// The count only ever increases here.
			eventNum_[id]++;
		}

		//------------------------------
		// ポップアップ
		//------------------------------
		public void AddPopupMessage(int type, string message)
		{
			// Defaults: no key (-1), value -1, icon from resCom_ SEB 44, no wait, sliding, and no
			// character.
			AddPopupMessage(type, message, -1, -1, 44, 0, true, -1);
		}

		/// <summary>
		/// ポップアップのメッセージを並べる
		/// </summary>
		/// <param name="type">種類 (アイコンのフレーム)</param>
		/// <param name="key">キー (CheckPopupMessageAndScript で探す。-1:なし)</param>
		/// <param name="value">値</param>
		/// <param name="seb">アイコンの resCom_ の SEB (-1:なし)</param>
		/// <param name="wait">出すまでのフレーム</param>
		/// <param name="slide">下から滑り出すか (false はすぐ出る)</param>
		/// <param name="chara">話すキャラID (-1:なし)</param>
		public void AddPopupMessage(int type, string message, int key, int value, int seb, int wait, bool slide, int chara)
		{
			// A null message becomes empty, so DrawPopupMessage never passes null to TextLayout.
			if (message == null)
			{
				message = string.Empty;
			}
			// Packs the info array in the popup layout order; elapsed frames (slot 7) start at 0.
			int[] info = new int[] { type, key, value, seb, wait, slide ? 1 : 0, chara, 0 };
			// Appended at the end; only the head of the queue is ever updated or drawn.
			popupMessages_.AddElement(new object[] { message, info });
		}

		/// <summary>
		/// 先頭のメッセージを進める (待ちが済めば表示し、POPUP_FRAMES で消す)
		/// </summary>
		public void UpdatePopupMessage()
		{
			// With nothing queued, there is nothing to age.
			if (popupMessages_.Size() == 0)
			{
				return;
			}
			// Only the head entry ages, so later messages wait their turn.
			int[] info = (int[])((object[])popupMessages_.ElementAt(0))[1];
			// The wait counts down first, and nothing is shown meanwhile.
			if (info[4] > 0)
			{
				info[4]--;
				return;
			}
			// For example, with wait 3 the head idles for three updates and is then shown for 90.
			// It is removed on the 93rd update.
			info[7]++;
			// Once removed, the next message becomes the head on the following update.
			if (info[7] >= POPUP_FRAMES)
			{
				popupMessages_.RemoveElementAt(0);
			}
		}

		/// <summary>
		/// 先頭のメッセージを bottom の上に描く
		/// </summary>
		public void DrawPopupMessage(Graphics g, int bottom)
		{
			// Nothing is drawn when the queue is empty.
			if (popupMessages_.Size() == 0)
			{
				return;
			}
			// Reads the head entry, the same one that UpdatePopupMessage ages.
			object[] entry = (object[])popupMessages_.ElementAt(0);
			string message = (string)entry[0];
			int[] info = (int[])entry[1];
			// A message still waiting is not drawn at all.
			if (info[4] > 0)
			{
				return;
			}
			// Leaves 4 px on each side, since the box starts at x = 4.
			int w = surface.GameView.GetInstance().GetGameWidth() - 8;
			// Slides up over 5 frames and back down over the last 5.
			int slide = info[5] == 1 ? Math.Min(Math.Min(info[7], POPUP_FRAMES - info[7]), 5) : 5;
			// For example, at elapsed 2 a sliding popup sits at bottom - 30 * 2 / 5 = bottom - 12.
			// Mid-life it sits at bottom - 30. A non-sliding popup always uses bottom - 30.
			int y = bottom - POPUP_HEIGHT * slide / 5;
			DrawGradationBox(g, 4, y, w, POPUP_HEIGHT, INFO_BAR_COLOR_BLUE, DEF_GRADATION_START_COLORS[INFO_BAR_COLOR_BLUE], DEF_GRADATION_END_COLORS[INFO_BAR_COLOR_BLUE]);
			int tx = 8;
			// The icon is drawn only when an SEB was given and the common resource is loaded.
			if (info[3] >= 0 && resCom_ != null)
			{
				// The message type picks the icon frame within the given SEB.
				resCom_.DrawSeb(g, 8, y + 4, info[3], info[0]);
				// The text moves right by 20 px to make room for the icon.
				tx += 20;
			}
			// White text inside the box, with 4 px top and bottom padding.
			TextLayout.Draw(g, message, tx, y + 4, w - tx, POPUP_HEIGHT - 8, Graphics.GetColorOfRGB(255, 255, 255), 0, 0);
		}

		public void ClearPopupMessages()
		{
			// Drops both the shown message and the queued ones.
			popupMessages_.RemoveAllElements();
		}

		/// <summary>
		/// キーのメッセージかスクリプトがポップアップ待ちか
		/// </summary>
		public bool CheckPopupMessageAndScript(int key)
		{
			// Searches the whole queue, not just the head.
			for (int i = 0; i < popupMessages_.Size(); i++)
			{
				int[] info = (int[])((object[])popupMessages_.ElementAt(i))[1];
				// Slot 1 of the info array is the key.
				if (info[1] == key)
				{
					return true;
				}
			}
			// The script buffer is null-checked because it can be null here, unlike
			// popupMessages_.
			if (popupScriptBuffer_ != null)
			{
				for (int i = 0; i < popupScriptBuffer_.Size(); i++)
				{
					// Each buffered script entry is an object array; its [3] is an int array whose
					// [2] holds the key.
					int[] timing = (int[])((object[])popupScriptBuffer_.ElementAt(i))[3];
					if (timing[2] == key)
					{
						return true;
					}
				}
			}
			return false;
		}

		//------------------------------
		// 3D の演出
		//------------------------------
		/// <summary>
		/// ダメージの数字 (sway は横の揺れ、swayH は高さの揺れ、rise は上昇の速さ)
		/// </summary>
		public void AddEffectDamage(Viewport view, Fighter fighter, int damage, bool critical, int x, int y, int h, int depth, float sway, float swayH, float rise)
		{
			// damage goes in the value slot and critical in the type slot. endH is simply the
			// start height.
			int[] e = AddEffect3D(EFFECT3D_DAMAGE, view, fighter, x, y, h, depth, damage, critical ? 1 : 0, sway, rise, h);
			// The height sway is added once, after creation, as a fixed starting offset.
			e[5] += (int)swayH;
		}

		public void AddEffectMiss(Viewport view, Fighter fighter, int x, int y, int h, int depth)
		{
			// A miss has no value, and a fixed rise of 10 becomes 1000 in slot 10.
			AddEffect3D(EFFECT3D_MISS, view, fighter, x, y, h, depth, 0, 0, 0f, 10f, h);
		}

		public void AddEffectMiss2(Viewport view, Fighter fighter, int x, int y, int h, int depth)
		{
			// Same as MISS; DrawEffect3D draws it with frame 1 instead of 0.
			AddEffect3D(EFFECT3D_MISS2, view, fighter, x, y, h, depth, 0, 0, 0f, 10f, h);
		}

		/// <summary>
		/// 状態の増減 (type 0:オーラ 1:燃料、value は増減)
		/// </summary>
		public void AddEffectStatus(Viewport view, Fighter fighter, int x, int y, int h, int depth, int type, int value)
		{
			// The status type (0 aura, 1 fuel) goes in the type slot, and drawing picks the icon
			// from it.
			AddEffect3D(EFFECT3D_STATUS, view, fighter, x, y, h, depth, value, type, 0f, 10f, h);
		}

		/// <summary>
		/// エンチャントが切れた (skillId 1000 以上はアイテム 1000+ID)。アイコンが endH の高さまで上がって消える
		/// </summary>
		public void AddEffectEnchantLost(Viewport view, Fighter fighter, int x, int y, int h, int depth, int skillId, int endH, float rise, int delay, int flag)
		{
			// The flag goes in the type slot, and endH is kept for easing the height.
			int[] e = AddEffect3D(EFFECT3D_ENCHANT_LOST, view, fighter, x, y, h, depth, skillId, flag, 0f, rise, endH);
			// A negative age delays the effect. DrawEffect3D skips ages below 0, so with delay 5
			// the icon appears after five updates and then lives 40 frames.
			e[12] = -delay;
		}

		private int[] AddEffect3D(int kind, Viewport view, Fighter fighter, int x, int y, int h, int depth, int value, int type, float sway, float rise, int endH)
		{
			// Slots 14 and 15 stay 0.
			int[] e = new int[EFFECT3D_SIZE];
			e[0] = kind;
			// -1 means no viewport, and DrawEffect3D with a null view matches exactly these
			// entries.
			e[1] = view == null ? -1 : view.id_;
			e[2] = fighter == null ? -1 : fighter.id_;
			e[3] = x;
			e[4] = y;
			e[5] = h;
			e[6] = depth;
			e[7] = value;
			e[8] = type;
			// Floats are stored times 100 and truncated; a sway of 0.357 becomes 35.
			e[9] = (int)(sway * 100);
			e[10] = (int)(rise * 100);
			e[11] = endH;
			// The age starts at 0 unless the caller changes it, as AddEffectEnchantLost does.
			e[12] = 0;
			e[13] = EFFECT3D_LIFE;
			// The caller gets back the live array, so changes to it affect the queued effect
			// directly.
			objects_.AddElement(e);
			return e;
		}

		/// <summary>
		/// 3D の演出を進め、寿命が来たものを消す
		/// </summary>
		public void UpdateEffect3D()
		{
			// Walks backwards so that removing index i does not skip the next entry.
			for (int i = objects_.Size() - 1; i >= 0; i--)
			{
				int[] e = (int[])objects_.ElementAt(i);
				// Delayed effects with a negative age count up toward 0 here too.
				e[12]++;
				// Arrays shorter than 14, or with a lifetime of 0 or less, never expire here.
				if (e.Length > 13 && e[13] > 0 && e[12] >= e[13])
				{
					objects_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// 3D の演出を全部消す
		/// </summary>
		public void ClearEffect3D()
		{
			objects_.RemoveAllElements();
		}

		/// <summary>
		/// 表示窓 view (null は表示窓なし) の 3D の演出を Z ソートに登録する
		/// </summary>
		public void DrawEffect3D(Viewport view, int cx, int cy)
		{
			// Only effects whose stored viewport id matches are drawn, and null maps to -1.
			int viewId = view == null ? -1 : view.id_;
			for (int i = 0; i < objects_.Size(); i++)
			{
				int[] e = (int[])objects_.ElementAt(i);
				// Skips short arrays, other viewports, delayed effects and unknown kinds.
				if (e.Length < EFFECT3D_SIZE || e[1] != viewId || e[12] < 0 || e[0] > EFFECT3D_ENCHANT_LOST)
				{
					continue;
				}
				int age = e[12];
				// Horizontal drift grows with age. For example, sway 1.5 is stored as 150, and at
				// age 20 the drift is 150 * 20 / 100 / 10 = 3 px.
				int x = e[3] - cx + e[9] * age / 100 / 10;
				// The rise stops at age 10. With rise 10, stored as 1000, the text is 40 higher at
				// age 4 and holds at 100 from age 10.
				int h = e[5] + e[10] * Math.Min(age, 10) / 100;
				if (e[0] == EFFECT3D_ENCHANT_LOST)
				{
					// An enchant icon's height comes from Graph.Easing between the start height
					// and endH, not from the linear rise.
					h = kairo.unity.graph.Graph.Easing(e[5], e[11], 10, age, 0);
				}
				// The screen y subtracts height and camera, so a greater height draws higher.
				int y = e[4] - h - cy;
				// All 3D effects are offset by 10000 in the Z sort.
				int depth = e[6] + 10000;
				switch (e[0])
				{
				case EFFECT3D_DAMAGE:
					// 数値 (前後の文字なし)
					InsertGameObject(0, 30, (' ' << 16) | ' ', depth, e[8] == 1 ? 65 : 38, e[7], x, y, 0, 2);
					break;
				case EFFECT3D_MISS:
					InsertGameObject(0, 4, -1, depth, 124, 0, x, y);
					break;
				case EFFECT3D_MISS2:
					InsertGameObject(0, 4, -1, depth, 124, 1, x, y);
					break;
				case EFFECT3D_STATUS:
					// The sign character goes in the high 16 bits. A value of -15 draws '-' with
					// 15, and an aura type (0) uses 84 rather than 83.
					InsertGameObject(0, 30, ((e[7] < 0 ? '-' : '+') << 16) | ' ', depth, e[8] == 0 ? 84 : 83, Math.Abs(e[7]), x, y, 0, 2);
					break;
				case EFFECT3D_ENCHANT_LOST:
					// Values of 1000 or more mean an item, so 1005 draws item 5's icon.
					if (e[7] >= 1000)
					{
						int itemId = e[7] - 1000;
						// Unknown item ids are skipped silently.
						if (0 <= itemId && itemId < itemData_.Length && itemData_[itemId] != null)
						{
							InsertGameObject(0, 4, -1, depth, 9, itemData_[itemId].icon_, x, y);
						}
					}
					else if (0 <= e[7] && e[7] < skillData_.Length && skillData_[e[7]] != null)
					{
						// Other values are skill ids and draw that skill's icon.
						InsertGameObject(0, 4, -1, depth, 70, skillData_[e[7]].icon_, x, y);
					}
					break;
				}
			}
		}

		//------------------------------
		// 飛行機雲
		//------------------------------
		/// <summary>
		/// 飛行機雲を進め、寿命が来たものを予備に戻す
		/// </summary>
		public void UpdateVapour()
		{
			// Walks backwards so removals do not skip entries.
			for (int i = vapourList_.Size() - 1; i >= 0; i--)
			{
				int[] v = (int[])vapourList_.ElementAt(i);
				v[8]++;
				// Slot 8 is the age and slot 9 the lifetime.
				if (v[8] >= v[9])
				{
					vapourList_.RemoveElementAt(i);
					// Finished arrays go to vapourBuffer_ so they can be reused.
					vapourBuffer_.AddElement(v);
				}
			}
		}

		public void ClearVapour()
		{
			// Every live trail is recycled into the buffer before the list is cleared.
			for (int i = 0; i < vapourList_.Size(); i++)
			{
				vapourBuffer_.AddElement(vapourList_.ElementAt(i));
			}
			// Clears the list only after its entries have been copied to the buffer.
			vapourList_.RemoveAllElements();
		}

		/// <summary>
		/// 表示窓 view の飛行機雲を消す
		/// </summary>
		public void ClearVapour(Viewport view)
		{
			// -1 selects the trails that follow the battle screen.
			int viewId = view == null ? -1 : view.id_;
			for (int i = vapourList_.Size() - 1; i >= 0; i--)
			{
				int[] v = (int[])vapourList_.ElementAt(i);
				// Only trails tied to this viewport id are recycled.
				if (v[11] == viewId)
				{
					vapourList_.RemoveElementAt(i);
					vapourBuffer_.AddElement(v);
				}
			}
		}

		/// <summary>
		/// 表示窓 view の飛行機雲を線として Z ソートに登録する (薄れ方は経過フレームで決まる)
		/// </summary>
		public void RenderVapour(Viewport view, int cx, int cy)
		{
			// Only trails in this viewport are drawn.
			int viewId = view == null ? -1 : view.id_;
			for (int i = 0; i < vapourList_.Size(); i++)
			{
				int[] v = (int[])vapourList_.ElementAt(i);
				if (v[11] != viewId)
				{
					continue;
				}
				int x1 = v[0] - cx;
				// The screen y subtracts height, just as DrawEffect3D does.
				int y1 = v[1] - v[2] - cy;
				int x2 = v[4] - cx;
				int y2 = v[5] - v[6] - cy;
				// The second endpoint is packed into one int, with x2 in the high 16 bits and y2
				// masked to the low 16. For example, x2 100 and y2 -3 become (100 << 16) | 0xFFFD.
				// The age is passed as the value.
				InsertGameObject(0, 17, -1, v[3], (x2 << 16) | (y2 & 0xFFFF), v[8], x1, y1);
			}
		}

		//------------------------------
		// 表示窓・遠近法
		//------------------------------
		/// <summary>
		/// ID の表示窓 (なければ null)
		/// </summary>
		public Viewport GetViewport(int id)
		{
			// A linear search that returns the first viewport with the id.
			for (int i = 0; i < viewportList_.Size(); i++)
			{
				Viewport view = (Viewport)viewportList_.ElementAt(i);
				// Null list entries are skipped.
				if (view != null && view.id_ == id)
				{
					return view;
				}
			}
			// Null when no viewport has the id.
			return null;
		}

		/// <summary>
		/// 遠近法の点 {x, 高さ, 縮尺}: (x, h) を奥行き depth に置いてカメラから見る
		/// </summary>
		public float[] GetPerspectivePoint(float x, float h, float depth, float camX, float camH, float camDepth)
		{
			// Depth is measured relative to the camera.
			float d = depth - camDepth;
			// For example, d = 1000 gives a scale of 0.5. The denominator is held at 1 or more, so
			// it is never zero or negative.
			float scale = PERSPECTIVE_FOCUS / Math.Max(PERSPECTIVE_FOCUS + d, 1f);
			// Continuing the example, x - camX = 200 becomes 100 on screen. The scale is returned
			// as the third element.
			return new float[] { (x - camX) * scale, (h - camH) * scale, scale };
		}

		/// <summary>
		/// 背景の遠近法の描画位置 {x, y, 高さ}: 画面の y は y - 高さ
		/// </summary>
		public float[] GetPerspectiveRender(float x, float y, float depth, float camX, float camY, float camH)
		{
			// Uses depth directly, without a camera depth, unlike GetPerspectivePoint.
			float scale = PERSPECTIVE_FOCUS / Math.Max(PERSPECTIVE_FOCUS + depth, 1f);
			// The third element is the camera height scaled by the same factor.
			return new float[] { (x - camX) * scale, (y - camY) * scale, camH * scale };
		}

		//------------------------------
		// 描画
		//------------------------------
		/// <summary>
		/// SEB のフレームを左上から ratioW/1000 の幅、ratioH/1000 の高さだけ描く (ゲージ)
		/// </summary>
		public void DrawSeb(Graphics g, int x, int y, Seb seb, Image[] images, int frame, int ratioW, int ratioH)
		{
			// The frame's bounding rect gives the offset and full size.
			short[] rect = seb.GetBoundingRect(frame);
			// For example, a frame 80 px wide at ratioW 250 shows a 20 px wide strip.
			int w = rect[2] * Clamp(ratioW, 0, 1000) / 1000;
			int h = rect[3] * Clamp(ratioH, 0, 1000) / 1000;
			// A ratio of zero or less draws nothing and pushes no clip.
			if (w <= 0 || h <= 0)
			{
				return;
			}
			// The clip starts at the frame's own origin, so the gauge fills from its left and top
			// edges.
			g.PushClip(x + rect[0], y + rect[1], w, h);
			seb.DrawFrame(g, x, y, images, frame);
			// Pops the clip pushed above so the clip stack stays balanced.
			g.PopClip();
		}

		/// <summary>
		/// 同上で、フレームを幅 dw、高さ dh に拡大・縮小して描く
		/// </summary>
		public void DrawSeb(Graphics g, int x, int y, Seb seb, Image[] images, int frame, int ratioW, int ratioH, int dw, int dh)
		{
			short[] rect = seb.GetBoundingRect(frame);
			// An empty frame or target size returns before any matrix is pushed.
			if (rect[2] <= 0 || rect[3] <= 0 || dw <= 0 || dh <= 0)
			{
				return;
			}
			// Scales about (x, y) so the frame's anchor stays in place.
			g.PushMatrix(Matrix.Scale((float)dw / rect[2], (float)dh / rect[3], x, y));
			try
			{
				// The clipped gauge draw runs under the scale matrix.
				DrawSeb(g, x, y, seb, images, frame, ratioW, ratioH);
			}
			finally
			{
				// Pops the matrix in finally so the stack stays balanced even if drawing throws.
				g.PopMatrix();
			}
		}

		/// <summary>
		/// SEB のフレームの矩形 {x, y, 幅, 高さ} (x, y に置いたとき)
		/// </summary>
		public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
		{
			short[] rect = seb.GetBoundingRect(frame);
			// Returns a new array on each call.
			return new int[] { x + rect[0], y + rect[1], rect[2], rect[3] };
		}

		/// <summary>
		/// 枠つきの箱
		/// </summary>
		public void DrawBox(Graphics g, int x, int y, int w, int h)
		{
			// A light fill first, then the outline on top.
			g.SetColor(255, 255, 240);
			g.FillRect(x, y, w, h);
			g.SetColor(COLOR_LINE);
			// The outline uses COLOR_LINE.
			g.DrawRect2(x, y, w, h);
		}

		/// <summary>
		/// 角の丸い矩形を今の色で塗る (r は角の半径)
		/// </summary>
		public void FillArcRect(Graphics g, int x, int y, int w, int h, int r)
		{
			// The radius is held between 0 and half the shorter side. For example, w 40, h 20 and
			// r 15 give r = 10.
			r = Math.Max(0, Math.Min(r, Math.Min(w, h) / 2));
			if (r == 0)
			{
				// With no radius, a single plain rectangle is drawn.
				g.FillRect(x, y, w, h);
				return;
			}
			// A centre strip and two side strips cover everything but the corners.
			g.FillRect(x + r, y, w - r * 2, h);
			g.FillRect(x, y + r, r, h - r * 2);
			g.FillRect(x + w - r, y + r, r, h - r * 2);
			// The four quarter arcs fill the corners: 90° top-left, 0° top-right, 180° bottom-left
			// and 270° bottom-right.
			g.FillArc(x, y, r * 2, r * 2, 90, 90);
			g.FillArc(x + w - r * 2, y, r * 2, r * 2, 0, 90);
			g.FillArc(x, y + h - r * 2, r * 2, r * 2, 180, 90);
			g.FillArc(x + w - r * 2, y + h - r * 2, r * 2, r * 2, 270, 90);
		}

		/// <summary>
		/// 兵器のアイコン (icon)、残弾の数 (num)、残弾のメーター (meter)。parts が null なら空きの枠。airplane は載せる機体
		/// </summary>
		public void DrawIconMagazine(Graphics g, int x, int y, Parts parts, bool icon, bool num, bool meter, Airplane airplane)
		{
			// A null parts draws an empty category frame, and only when the icon was asked for.
			if (parts == null)
			{
				if (icon)
				{
					DrawIcon(g, x, y, (PartsCategoryData)null, airplane);
				}
				return;
			}
			if (icon)
			{
				DrawIcon(g, x, y, parts.GetCategory(), airplane);
			}
			// Current ammo comes from useNum_ and the maximum from GetUseMax.
			int useNum = parts.useNum_;
			int useMax = parts.GetUseMax();
			// Parts with no use limit show neither a count nor a meter.
			if (useMax <= 0)
			{
				return;
			}
			if (num)
			{
				// The count is offset 8 px right and down.
				DrawArmsShotNum(g, x + 8, y + 8, useNum);
			}
			if (meter)
			{
				// The meter sits 16 px below the icon top and is 20 wide.
				DrawBulletMeter(g, x, y + 16, useNum, useMax, 20);
			}
		}

		//------------------------------
		// 人物
		//------------------------------
		/// <summary>
		/// 体の SEB のアニメーションのフレーム (counter は経過フレーム)
		/// </summary>
		public int GetBodyFrame(int bodyId, int counter)
		{
			// Frames come from the body resource.
			return AnimationFrame(resBody_, bodyId, counter);
		}

		/// <summary>
		/// 住人の SEB のアニメーションのフレーム
		/// </summary>
		public int GetResidentBodyFrame(int bodyId, int counter)
		{
			// Same rule as GetBodyFrame, but using the resident resource.
			return AnimationFrame(resResident_, bodyId, counter);
		}

		private static int AnimationFrame(ResourceManager res, int sebId, int counter)
		{
			// A missing resource or a bad SEB id gives frame 0.
			if (res == null || sebId < 0 || sebId >= res.seb.Length)
			{
				return 0;
			}
			int max = res.seb[sebId].GetMaxFrame();
			// A single-frame SEB never animates.
			if (max <= 1)
			{
				return 0;
			}
			// The frame advances every 11 counts. For example, counter 35 with 4 frames gives 35 /
			// 11 % 4 = 3. Abs keeps negative counters in range.
			return Math.Abs(counter) / 11 % max;
		}

		/// <summary>
		/// 向き dir (0..3) の体の SEB (体ごとに4向きが並ぶ)
		/// </summary>
		public int GetRotateBody(int body, int dir)
		{
			// Four directions are laid out per body. Body 2 facing 1 gives SEB 9, and dir & 3
			// wraps 5 to 1 and -1 to 3.
			return body * 4 + (dir & 3);
		}

		/// <summary>
		/// 向き dir (0..3) の住人の SEB
		/// </summary>
		public int GetResidentRotateBody(int body, int dir)
		{
			// Same layout as GetRotateBody.
			return body * 4 + (dir & 3);
		}

		public void DrawHuman(Graphics g, int x, int y, int sebId, int frame, Character chara)
		{
			// No flip, no shift and all layers.
			DrawHuman(g, x, y, sebId, frame, chara, 0, 0, -1);
		}

		public void DrawHuman(Graphics g, int x, int y, int sebId, int frame, int charaId, int flag, int shift, int layer)
		{
			// An out-of-range id draws nothing.
			if (charaId < 0 || charaId >= characters_.Length)
			{
				return;
			}
			// A null table entry is handled by the Character overload.
			DrawHuman(g, x, y, sebId, frame, characters_[charaId], flag, shift, layer);
		}

		/// <summary>
		/// 人物を描く: 体の SEB (resBody_) の顔 (画像 0) はキャラの頭 (resHead_)、体 (画像 10 以上) は職の服
		/// </summary>
		/// <param name="flag">1: 左右反転</param>
		/// <param name="shift">上にずらす量</param>
		/// <param name="layer">描くレイヤ (-1:全部。GetLayerRange の形)</param>
		public void DrawHuman(Graphics g, int x, int y, int sebId, int frame, Character chara, int flag, int shift, int layer)
		{
			if (chara == null || resBody_ == null)
			{
				return;
			}
			// A positive shift moves the figure up the screen.
			DrawPerson(g, x, y - shift, resBody_, sebId, frame, chara, flag, layer);
		}

		public void DrawResident(Graphics g, int x, int y, int sebId, int frame, Character chara)
		{
			// -1 draws all layers.
			DrawResident(g, x, y, sebId, frame, chara, -1);
		}

		/// <summary>
		/// 住人を描く (住人の SEB は resResident_、顔はキャラの頭)
		/// </summary>
		public void DrawResident(Graphics g, int x, int y, int sebId, int frame, Character chara, int layer)
		{
			if (chara == null || resResident_ == null)
			{
				return;
			}
			// Residents never flip, since flag is 0.
			DrawPerson(g, x, y, resResident_, sebId, frame, chara, 0, layer);
		}

		private void DrawPerson(Graphics g, int x, int y, ResourceManager res, int sebId, int frame, Character chara, int flag, int layer)
		{
			// An out-of-range SEB id draws nothing.
			if (sebId < 0 || sebId >= res.seb.Length)
			{
				return;
			}
			// Without a layer, every sprite of the frame is drawn.
			int[][] sprites = res.seb[sebId].GetSprites(frame);
			int from = 0;
			int to = sprites.Length - 1;
			if (layer != -1)
			{
				// The layer range gives the first and last sprite indexes. They are clamped
				// against the sprite count in the loop below.
				int[] range = GetLayerRange(layer);
				from = range[0];
				to = range[1];
			}
			bool flip = (flag & 1) != 0;
			if (flip)
			{
				// Mirrors about (x, y), so the figure stays anchored.
				g.PushMatrix(Matrix.Scale(-1f, 1f, x, y));
			}
			try
			{
				for (int i = Math.Max(from, 0); i <= to && i < sprites.Length; i++)
				{
					int[] s = sprites[i];
					int type = s[1];
					Image[] images = res.img;
					// A negative image index means an empty sprite.
					if (type < 0)
					{
						continue;
					}
					// Image 0 is replaced by the character's head from resHead_.
					if (type == 0)
					{
						// 顔
						if (resHead_ == null)
						{
							// Without head images, face sprites are skipped.
							continue;
						}
						images = resHead_.img;
						// chara.head_ then indexes resHead_.img.
						type = chara.head_;
					}
					else if (type >= 10)
					{
						// 服
						type = chara.job_ < 100 ? 10 + chara.job_ : chara.job_;
					}
					// Images that are missing or out of range are skipped.
					if (type < 0 || type >= images.Length || images[type] == null)
					{
						continue;
					}
					// Each sprite is drawn at its offset from (x, y).
					g.DrawImage(images[type], x + s[6], y + s[7], s[2], s[3], s[4], s[5]);
				}
			}
			finally
			{
				// Pops only when a matrix was pushed.
				if (flip)
				{
					g.PopMatrix();
				}
			}
		}

		//------------------------------
		// 機体・戦闘機
		//------------------------------
		public void DrawAirplane(Graphics g, int x, int y, int coordType, int color, Airplane plane, int pattern, Character pilot, int propeller, int scale, bool shadow)
		{
			// dir 0 (no flip), with arms drawn.
			DrawAirplane(g, x, y, coordType, color, plane, pattern, pilot, propeller, scale, shadow, 0, true);
		}

		/// <summary>
		/// 機体を描く (描画用の戦闘機はキャッシュから取る)
		/// </summary>
		/// <param name="propeller">プロペラのフレーム</param>
		/// <param name="scale">拡大率 (%)</param>
		/// <param name="shadow">影も描く</param>
		/// <param name="dir">向き (0 以外は反転)</param>
		/// <param name="renderArms">兵器も描く</param>
		public void DrawAirplane(Graphics g, int x, int y, int coordType, int color, Airplane plane, int pattern, Character pilot, int propeller, int scale, bool shadow, int dir, bool renderArms)
		{
			if (plane == null)
			{
				return;
			}
			// Returns a cache entry keyed by the drawing options, so repeated draws reuse one
			// Fighter.
			FighterCache cache = GetFighterCache(null, plane, coordType, color, pattern, pilot, scale, shadow, dir, renderArms);
			if (cache.Fighter == null)
			{
				// A Fighter is built and initialised only once per cache entry.
				Fighter fighter = new Fighter();
				fighter.Init(coordType, plane, pattern, pilot, color, propeller, scale, shadow, dir);
				if (renderArms)
				{
					// Arm shapes are attached only when arms are drawn.
					fighter.SetShapeParts();
				}
				cache.Fighter = fighter;
			}
			// The propeller frame changes every draw, so it is set even on a cached fighter.
			cache.Fighter.propeller_ = propeller;
			if (shadow)
			{
				// The shadow is drawn first, under its own render mode, so the airplane covers it.
				g.PushRenderMode(1, 0, 255 - Fighter.GetShadowAlpha(0));
				try
				{
					DrawFighter(g, x, y, cache.Fighter, pattern, true);
				}
				finally
				{
					// Pops the render mode even if the shadow draw throws.
					g.PopRenderMode();
				}
			}
			// The airplane itself is then drawn over its shadow.
			DrawFighter(g, x, y, cache.Fighter, pattern, false);
		}

		public void DrawFighter(Graphics g, int x, int y, Fighter fighter, int frame, bool shadow)
		{
			// Draws every sprite layer.
			DrawFighter(g, x, y, fighter, frame, shadow, 0, int.MaxValue);
		}

		/// <summary>
		/// 戦闘機を描く: 機体は形状のパターン (resAirplane_)、クリーチャーは SEB のフレーム。拡大率と向き
		/// (dir_ 0 以外は反転) をかけ、影は縦につぶす。スプライトは layerFrom..layerTo だけ描く
		/// </summary>
		public void DrawFighter(Graphics g, int x, int y, Fighter fighter, int frame, bool shadow, int layerFrom, int layerTo)
		{
			// Invisible fighters draw nothing.
			if (fighter == null || !fighter.visible_)
			{
				return;
			}
			int[][] sprites = null;
			Image[] images = null;
			if (fighter.creature_ != null)
			{
				// A creature takes priority over an airplane.
				Seb seb = fighter.creature_.GetSeb();
				sprites = seb.GetSprites(frame);
				int image = fighter.creature_.image_;
				// A creature draws from its single image, and an out-of-range image index skips
				// the whole fighter.
				images = (0 <= image && image < creatureImages_.Length) ? new Image[] { creatureImages_[image] } : null;
			}
			else if (fighter.airplane_ != null && resAirplane_ != null)
			{
				// Airplane sprites come from the shape pattern for the frame.
				sprites = fighter.airplane_.GetShapePattern(frame);
				images = resAirplane_.img;
			}
			if (sprites == null || images == null)
			{
				return;
			}
			// For example, scale_ 150 gives 1.5, and with dir_ set the x scale becomes -1.5.
			float scale = fighter.scale_ / 100f;
			float sx = fighter.dir_ != 0 ? -scale : scale;
			// A shadow is squashed to a quarter of the height, so 1.5 becomes 0.375.
			float sy = shadow ? scale / 4 : scale;
			g.PushMatrix(Matrix.Scale(sx, sy, x, y));
			try
			{
				for (int i = Math.Max(layerFrom, 0); i <= layerTo && i < sprites.Length; i++)
				{
					int[] s = sprites[i];
					// Creature sprites always use image 0 of that one-image array.
					int index = fighter.creature_ != null ? 0 : s[1];
					if (index < 0 || index >= images.Length || images[index] == null)
					{
						continue;
					}
					g.DrawImage(images[index], x + s[6], y + s[7], s[2], s[3], s[4], s[5]);
				}
			}
			finally
			{
				// Pops the scale matrix pushed above.
				g.PopMatrix();
			}
		}

		/// <summary>
		/// 紋章の画像 (作ったものは emblemBuffer_ に取っておく)
		/// </summary>
		/// <param name="id">持ち主の番号</param>
		/// <param name="emblem">紋章</param>
		/// <param name="size">大きさ (1:小)</param>
		/// <param name="surface">面の番号</param>
		/// <param name="scaleX">横の拡大率 (%)</param>
		/// <param name="scaleY">縦の拡大率 (%)</param>
		public Image GetEmblemImage(int id, int emblem, int size, int surface, int scaleX, int scaleY)
		{
			// All six parameters form the cache key, so any change in scale gives a new image.
			int[] key = new int[] { id, emblem, size, surface, scaleX, scaleY };
			// A linear search, comparing keys by content through SameInts.
			for (int i = 0; i < emblemBuffer_.Size(); i++)
			{
				object[] entry = (object[])emblemBuffer_.ElementAt(i);
				if (SameInts((int[])entry[0], key))
				{
					return (Image)entry[1];
				}
			}
			// Nothing is built without parts resources or with a zero or negative scale.
			if (resParts_ == null || scaleX <= 0 || scaleY <= 0)
			{
				return null;
			}
			int[] emblemSize = GetEmblemSize(size);
			// For example, a 32 px emblem at 50% gives 16 px, and the result is never below 1.
			int w = Math.Max(emblemSize[0] * scaleX / 100, 1);
			int h = Math.Max(emblemSize[1] * scaleY / 100, 1);
			Image image = Image.CreateImage(w, h, Image.Format.ARGB_8888);
			// The emblem is drawn into the new image at its origin.
			DrawEmblem(image, 0, 0, emblem, size, scaleX, scaleY, false);
			// The new image is stored so later calls with the same key return it.
			emblemBuffer_.AddElement(new object[] { key, image });
			return image;
		}

		private static bool SameInts(int[] a, int[] b)
		{
			// Keys of different lengths never match.
			if (a.Length != b.Length)
			{
				return false;
			}
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i])
				{
					return false;
				}
			}
			return true;
		}

		//------------------------------
		// ほかの部品にない重ね定義
		//------------------------------
		public static float ClampMin(float value, float min)
		{
			// Returns min when value is below it.
			return value < min ? min : value;
		}

		public static float ClampMax(float value, float max)
		{
			// Returns max when value is above it.
			return value > max ? max : value;
		}

		/// <summary>
		/// 表示窓 view の 3D の演出を消す
		/// </summary>
		public void ClearEffect3D(Viewport view)
		{
			// Clears only the effects tied to this viewport, where null means -1.
			int viewId = view == null ? -1 : view.id_;
			for (int i = objects_.Size() - 1; i >= 0; i--)
			{
				int[] e = (int[])objects_.ElementAt(i);
				// Short arrays are left alone, as DrawEffect3D also skips them.
				if (e.Length >= EFFECT3D_SIZE && e[1] == viewId)
				{
					objects_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// 戦闘機 (Fighter) の機体の画像と形状を用意する (hangar: 格納庫の機体も)
		/// </summary>
		public void UpdateAirplaneImages(Vector fighters, bool hangar)
		{
			// Collects only fighters that carry an airplane.
			List<Fighter> list = new List<Fighter>();
			for (int i = 0; i < fighters.Size(); i++)
			{
				Fighter fighter = fighters.ElementAt(i) as Fighter;
				if (fighter != null && fighter.airplane_ != null)
				{
					list.Add(fighter);
				}
			}
			if (hangar)
			{
				// Temporary fighters are made for each owned airplane so their resources get
				// loaded too.
				for (int i = 0; i < airplanes_.Size(); i++)
				{
					Fighter fighter = new Fighter();
					fighter.Init(2, (Airplane)airplanes_.ElementAt(i), 1, null, 0, 3, 100, false, 0);
					list.Add(fighter);
				}
			}
			// Resources are prepared for the whole list at once.
			UpdateAirplaneResource(list.ToArray());
			List<int> shapes = new List<int>();
			foreach (Fighter fighter in list)
			{
				int index = fighter.airplane_.GetShapeIndex();
				// Gathers each shape index that is in range, not yet loaded and not already
				// listed.
				if (0 <= index && index < airplaneShape_.Length && airplaneShape_[index] == null && !shapes.Contains(index))
				{
					shapes.Add(index);
				}
			}
			// Loads only the missing shapes.
			LoadShapeData(shapes.ToArray(), null);
		}

		/// <summary>
		/// アイテムのアイコン (item null は空欄)。frame: 枠も描く
		/// </summary>
		public void DrawIcon(Graphics g, int x, int y, ItemData item, bool frame)
		{
			// Frame SEB 72 is drawn under the icon.
			if (frame)
			{
				resCom_.DrawSeb(g, x, y, 72, 0);
			}
			// A null item leaves just the frame, or nothing.
			if (item == null)
			{
				return;
			}
			// SEB 9 with the item's icon_ frame.
			resCom_.DrawSeb(g, x, y, 9, item.icon_);
		}

		/// <summary>
		/// 所持アイテムのアイコン (quality: 品質も描く)
		/// </summary>
		public void DrawIcon(Graphics g, int x, int y, Item item, bool frame, bool quality)
		{
			DrawIcon(g, x, y, item == null ? null : item.GetData(), frame);
			// Quality 0 shows no number.
			if (item != null && quality && item.GetQuality() > 0)
			{
				// Quality digits are drawn 15 px right and 9 px down.
				DrawNumImage(g, RESCOM_NUM_ICON_LEVEL, item.GetQuality(), x + 15, y + 9, 0, 4);
			}
		}

		/// <summary>
		/// パーツのアイコン (quality: 品質、num: 残弾の数、meter: 残弾のメーター、airplane: 載せる機体)
		/// </summary>
		public void DrawIcon(Graphics g, int x, int y, Parts parts, bool frame, bool quality, bool num, bool meter, Airplane airplane)
		{
			if (parts == null)
			{
				// A null parts draws the empty category icon.
				DrawIcon(g, x, y, (PartsData)null, frame, 0, airplane);
				return;
			}
			DrawIcon(g, x, y, parts.GetData(), frame, quality ? parts.quality_ : 0, airplane);
			// icon is false because the category icon was already drawn.
			DrawIconMagazine(g, x, y, parts, false, num, meter, airplane);
		}

		/// <summary>
		/// パーツの種類のアイコン (quality 0 は品質なし)
		/// </summary>
		public void DrawIcon(Graphics g, int x, int y, PartsData parts, bool frame, int quality, Airplane airplane)
		{
			PartsCategoryData category = null;
			// A category outside the table leaves the icon null.
			if (parts != null && 0 <= parts.category_ && parts.category_ < partsCategoryData_.Length)
			{
				category = partsCategoryData_[parts.category_];
			}
			DrawIcon(g, x, y, category, airplane);
			// Quality 0 or below draws no digits.
			if (quality > 0)
			{
				DrawNumImage(g, RESCOM_NUM_ICON_LEVEL, quality, x + 15, y + 9, 0, 4);
			}
		}

		//------------------------------
		// 抽選 (報酬はアイテムの表から、優先度 priority_ を重みに選ぶ)
		//------------------------------
		/// <summary>
		/// 種類 type の品を num 個作る (opt_[0] が個数、お金とポイントは額).
		/// -2:素材 -3:たまご -4:パーツ -5:種 -6:お金 -7:マイルポイント -8:種(まとめて) -9:課金アイテム -10:珍しいたまご
		/// </summary>
		public DataPack MakeRandomItem(int type, int num, int quality, bool highQuality, Item src)
		{
			ItemData item = null;
			// amount defaults to num and becomes the pack's option.
			long amount = num;
			if (type == -2) {
				item = RandomChoiceMaterial(highQuality, false);
			} else if (type == -3 || type == -10) {
				item = RandomChoiceEgg(highQuality, type == -10, false);
			} else if (type == -5 || type == -8) {
				item = RandomChoiceSeed(highQuality, false);
			} else if (type == -6) {
				item = itemData_[0];
				// For example, with num 3 and a money roll of 1250, the result is itemData_[0]
				// with option 3750.
				amount = RandomChoiceMoney() * num;
			} else if (type == -7) {
				// Mile points use itemData_[10].
				item = itemData_[10];
				amount = RandomChoicePoint() * num;
			} else if (type == -9) {
				int[] cash = RandomChoiceCashItem(highQuality);
				// With no cash item, item stays null and the method returns null.
				if (cash != null) {
					item = itemData_[cash[0]];
					amount = cash[1] * num;
				}
			} else if (type == -4) {
				PartsData partsData = RandomChoiceParts(-1, highQuality, false);
				if (partsData == null) {
					// Returns null when no parts are available.
					return null;
				}
				Parts parts = new Parts(partsData);
				// A quality of -1 rolls a random quality.
				if (quality == -1) {
					parts.SetRandomQuality(highQuality ? 1 : 0);
				} else {
					parts.SetQuality(quality);
				}
				// Parts return early, with num as the option.
				return new DataPack(parts).SetOption(num);
			}
			// Returns null when nothing could be chosen.
			if (item == null) {
				return null;
			}
			// Copies src when it is the same item, otherwise makes a new Item.
			Item made = src != null && src.GetData() == item ? new Item(src) : new Item(item);
			if (quality == -1) {
				made.SetRandomQuality(highQuality ? 1 : 0);
			} else {
				made.SetQuality(quality);
			}
			// amount is cast to int for the option.
			return new DataPack(made).SetOption((int)amount);
		}

		/// <summary> 課金アイテム {アイテムID, 個数} (なければ null): メダルショップの品 (売り場の分類を除く) </summary>
		public int[] RandomChoiceCashItem(bool special)
		{
			ItemData item = RandomChoiceItem(ItemData.CATEGORY_MEDALSHOP, special, false, true);
			// Always a count of 1.
			return item == null ? null : new int[] { item.id_, 1 };
		}

		/// <summary> たまご (rare:珍しいものだけ、all:珍しいものも混ぜる) </summary>
		public ItemData RandomChoiceEgg(bool special, bool rare, bool all)
		{
			// Passes rare and all straight through.
			return RandomChoiceItem(ItemData.CATEGORY_EGG, special, rare, all);
		}

		/// <summary> 種 </summary>
		public ItemData RandomChoiceSeed(bool special, bool rare)
		{
			// Seeds never include the rare mix.
			return RandomChoiceItem(ItemData.CATEGORY_SEED, special, rare, false);
		}

		/// <summary> 素材 </summary>
		public ItemData RandomChoiceMaterial(bool special, bool rare)
		{
			// Same rule for materials.
			return RandomChoiceItem(ItemData.CATEGORY_MATERIAL, special, rare, false);
		}

		/// <summary>
		/// カテゴリ category のアイテムを優先度の重みで選ぶ (優先度0以下は出ない、なければ null).
		/// special なら特別くじの景品だけ、でなければそれ以外; rare なら珍しいもの(rare_&gt;0)だけ、
		/// all でなければ珍しくないものだけ。メダルショップの売り場の分類は選ばない。
		/// </summary>
		private ItemData RandomChoiceItem(int category, bool special, bool rare, bool all)
		{
			// Entries left out keep a weight of 0.
			int[] weights = new int[itemData_.Length];
			for (int i = 0; i < itemData_.Length; i++) {
				ItemData item = itemData_[i];
				if (item == null || item.category_ != category || item.Check(ItemData.FLAG_LOT_SPECIAL) != special
					|| (item.category_ == ItemData.CATEGORY_MEDALSHOP && item.IsMedalshopCategory())) {
					continue;
				}
				// rare keeps only rare_ > 0. Otherwise all keeps every entry, and without all only
				// rare_ == 0 is kept.
				if (rare ? item.rare_ > 0 : (all || item.rare_ == 0)) {
					weights[i] = item.priority_;
				}
			}
			// A -1 result is treated as no pick.
			int choice = Util.RandomChoice(weights);
			return choice == -1 ? null : itemData_[choice];
		}

		/// <summary> パーツ (category -1:全部): 見つけていて作れるもの、special か rare なら珍しいもの(rare_&gt;0)だけ </summary>
		public PartsData RandomChoiceParts(int category, bool special, bool rare)
		{
			int[] weights = new int[partsData_.Length];
			for (int i = 0; i < partsData_.Length; i++) {
				PartsData parts = partsData_[i];
				// Only parts in state 1 that can be acquired are candidates.
				if (parts != null && parts.state_ == 1 && parts.CheckAcquirePossible()
					&& (category == -1 || parts.category_ == category) && (!(special || rare) || parts.rare_ > 0)) {
					// Every candidate has the same weight, so each is equally likely.
					weights[i] = 100;
				}
			}
			// -1 means no candidate.
			int choice = Util.RandomChoice(weights);
			return choice == -1 ? null : partsData_[choice];
		}

		/// <summary> お金の報酬: ランク(ints[24])で 500～5000、その75～125％、50単位 </summary>
		public long RandomChoiceMoney()
		{
			// Scales from 500 toward 5000 by the rank in save_.ints[24].
			long money = kairo.unity.graph.Graph.Easing(500, 5000, 20, save_.ints[24], 0);
			// For example, 1000 at 125% is 1250, and at 101% it is 1010, which rounds down to
			// 1000. The floor is 50.
			return ClampMin(money * (75 + Util.Random(51)) / 100 / 50 * 50, 50L);
		}

		/// <summary> マイルポイントの報酬: ランク(ints[24])で 10～100、その75～125％ </summary>
		public int RandomChoicePoint()
		{
			// Same rank scaling, from 10 toward 100.
			int point = kairo.unity.graph.Graph.Easing(10, 100, 20, save_.ints[24], 0);
			// For example, 40 at 80% gives 32, and the result never drops below 1.
			return ClampMin(point * (75 + Util.Random(51)) / 100, 1);
		}

		/// <summary>
		/// 無料の傭兵の募集を更新する (傭兵がいなくなって FLAG_FREE_MERCENARY が立ってから)
		/// 募集が出ていなければ、待たずに集まる費用なしの募集を出す (一覧は隊員募集の画面 86 が作る)。
		/// </summary>
		public void UpdateFreeMercenary()
		{
			// Does nothing unless the flag is set and no recruitment is already running.
			if (!Check(FLAG_FREE_MERCENARY) || recruitRun_)
			{
				return;
			}
			// Clears the flag so this runs once for each time it is raised.
			Off(FLAG_FREE_MERCENARY);
			recruitRun_ = true;
			recruitRequire_ = new int[0];
			// Starts with no entries.
			recruitEntry_ = new byte[0][];
			recruitBegin_ = GetTimeMillis();
			// A maximum of 0 means no waiting time.
			recruitTimeMax_ = 0L;
		}
	}
}
