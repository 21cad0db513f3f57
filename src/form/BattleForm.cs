/*
 * Declares the state and constants of a battle screen form. state_ moves through the STATE_ values
 * 0 to 9, and softLabels_ gives each state a pair of soft label values. Other fields cover view
 * and cell layout, photo-taking state, a contiguous set of SCR_ script codes with the script_ and
 * turnObjects_ queues, passive action logs and the battle result. The constructor and ToString are
 * the only behaviour here. The static layout fields are computed from each other when the type is
 * initialised, so the order they are declared in matters.
 */
namespace form{
using kairo;
using game;
public partial class BattleForm : MyFormBase{
// 状態
//---------------------------------------------------------
/** エンカウント演出 */
public const int	STATE_ENCOUNT		= 0;
/** 戦闘開始演出 */
public const int	STATE_START			= 1;
/** ヘイト処理・ターン割振り等 */
public const int	STATE_IDLE			= 2;
/** カードキャラクタ選択 */
public const int	STATE_COMMAND		= 3;
/** (プレイヤーキャラクタの)コマンド実行 */
public const int	STATE_EXEC			= 4;
/** 行動実行 */
public const int	STATE_BATTLE		= 5;
/** 早送り行動実行 */
public const int	STATE_BATTLE_FAST	= 6;
/** 増援出現演出 */
public const int	STATE_REINFORCE		= 7;
/** 戦闘後の写真の選択 */
public const int	STATE_PHOTO			= 8;
/** 戦闘終了演出 */
public const int	STATE_FINISH		= 9;

/// <summary>
/// Holds one of the STATE_ values. softLabels_ has exactly ten rows in the same order, so any state
/// from 0 to 9 can be used as its row index.
/// </summary>
public int state_;
public int battleFrame_;
public game.@field.FieldUnit activeUnit_;	//　アクティブユニット

// コマンドボックスの高さ
public const int CMDBOX_HEIGHT = 60;
	// ターンオーダーの高さ
public const int TURNORDER_HEIGHT = 10;

// スキル表示数
public const int SHOW_SKILL_NUM = 5;

private int frame_;
public game.@field.Field field_;
public Card card_;

public bool stopOnPutPotence_;
public bool startMoveUnit_;
public float startCameraH_;

public int bossReinforceCount_;
public int bossReinforcePoint_;

//ソフトウェアラベル用-----------------------------------
private int errFunc_;
private int errLine_;
//---------------------------------------------------------
private static readonly int[][] softLabels_ ={			// [FRAME]
	new int[]{0,0},					// Encount
	new int[]{0,0},					// Start
	new int[]{0,0},					// Idle
	new int[]{37,29},				// CmdBox
	new int[]{0,0},					// Exec
	new int[]{0,0},					// Battle
	new int[]{0,0},					// BattleFast
	new int[]{0,0},					// Reinforce
	new int[]{0,39},				// Photo
	new int[]{0,0},					// Finish
};
//---------------------------------------------------------

/** 前から */
private const int VIEW_FROM_SKY = 0;
/** 前から */
private const int VIEW_FROM_LAND = 1;
/** 前から */
private const int VIEW_FROM_MARINE = 2;
/** 後ろから */
private const int VIEW_TO_SKY = 3;
/** 後ろから */
private const int VIEW_TO_LAND = 4;
/** 後ろから */
private const int VIEW_TO_MARINE = 5;

/// <summary>
/// VIEW_END is one past VIEW_TO_MARINE, so the six view constants run from 0 to 5 and VIEW_END can
/// bound a loop over them.
/// </summary>
private const int VIEW_END = 6;

public int photoMedal_;

/// <summary>
/// The PUNITLOGTYPE_ kinds, 0 to 3, are a separate numbering from the PUNITLOG_ slot indices below,
/// even though the values overlap.
/// </summary>
public const int PUNITLOGTYPE_DAMAGE = 0;
public const int PUNITLOGTYPE_EVADE = 1;
public const int PUNITLOGTYPE_SHIELD = 2;
public const int PUNITLOGTYPE_CRASH = 3;

public const int PUNITLOG_TYPE = 0;
public const int PUNITLOG_VALUE = 1;
public const int PUNITLOG_CRITICAL = 2;
public const int PUNITLOG_EFFECTIVE = 3;
public const int PUNITLOG_SHOWMSG = 4;
/// <summary>
/// PUNITLOG_END is one past PUNITLOG_SHOWMSG, which gives five slots numbered 0 to 4.
/// </summary>
public const int PUNITLOG_END = 5;

public CommandBox cmdBox_;

//---------------------------------------------------------
// グループ(味方/敵)
public const int GROUP_MY	 = 0;
/// <summary>
/// The two group constants are 0 and 1, so they can be used directly as indices into groups_.
/// </summary>
public const int GROUP_ENEMY	 = 1;
/// <summary>
/// Like the other arrays without an initialiser, groups_ stays null until something assigns it.
/// </summary>
public game.@field.FieldGroup[] groups_;					// 各グループ
public game.@field.FieldUnit[] beginMembers_;

//---------------------------------------------------------
// 勝利種別
public const int BATTLERESULT_NONE =  -1;
public const int BATTLERESULT_WIN  =   0;
public const int BATTLERESULT_DESTROY  =   1;
public const int BATTLERESULT_RETREAT =   2;
public const int BATTLERESULT_FAILED_ESCORT =   3;
public const int BATTLERESULT_TIMELIMIT =   4;
//---------------------------------------------------------
// ターンオブジェクトの状態種別
public const int TURNOBJSTATE_NORMAL = 0;				// 通常キャラ
public const int TURNOBJSTATE_REMOVE = 1;				// （状態以上の治療等で）消される予定のキャラ
public const int TURNOBJSTATE_INSERT = 2;				// 新規に追加されるキャラ
//---------------------------------------------------------
// ターンオブジェクト配列用定数
public const int TURNOBJ_X = 0;		// 座標X
public const int TURNOBJ_Y = 1;		// 座標Y
public const int TURNOBJ_STATE = 2;		// 状態
public const int TURNOBJ_FRAME = 3;		// フレーム値（ターンオブジェクトはX方向の移動以外に、登場直後に挙動する。その挙動のフレーム値。
/// <summary>
/// TURNOBJ_END is one past TURNOBJ_FRAME, so this layout has four ints: X, Y, state and frame. The
/// state slot holds a TURNOBJSTATE_ value from 0 to 2.
/// </summary>
public const int TURNOBJ_END = 4;
// ターンオブジェクト表示サイズ
public const int TURNOBJWIDTH = 37;
public const int TURNOBJHEIGHT = 16;

public kairo.unity.ui.Image imgBuffer_;

public int[][] unitCells_;

//---------------------------------------------------------
// カメラ初期位置
public float[] focusCamera_ = new float[3];
// 32または48で割り切れる整数にしてください。
public static int VIEW_X = 0;
/// <summary>
/// VIEW_H is computed from VIEW_Y during type initialisation: 180 - 54 = 126. Because these fields
/// are not readonly, assigning VIEW_Y later does not update VIEW_H, CELL_H or any other value
/// already derived from it.
/// </summary>
public static int VIEW_Y = 54;
public static int VIEW_W = 240;
public static int VIEW_H = 180 - VIEW_Y;
public static int BORDERLEFT_WIDTH = 105;
public static int BORDERRIGHT_WIDTH = 210;
public static int FRIENDVIEW_LEFT = BattleForm.VIEW_X;
/// <summary>
/// With the defaults, this is 0 + 105 - 30 = 75.
/// </summary>
public static int FRIENDVIEW_RIGHT = BattleForm.VIEW_X + BattleForm.BORDERLEFT_WIDTH - 30;
public int lastGameWidth_;
public int lastGameHeight_;

// 集合絵之間高度
public static int PLURALSKYCAMERA_ALTITUDE_OFFSET = 40;
public static int PLURALGROUNDCAMERA_ALTITUDE_OFFSET = -50;

// 集合絵パーセル
public static int CELL_W = (BattleForm.VIEW_W - BattleForm.BORDERLEFT_WIDTH) / 2;
/// <summary>
/// With the defaults, CELL_W is (240 - 105) / 2 = 67 after integer truncation, and CELL_H is 126 /
/// 2 = 63. Static initialisers run in textual order, so if these were moved above their sources
/// they would read 0.
/// </summary>
public static int CELL_H = BattleForm.VIEW_H / 2;
public static int CELL_OFFSET = -20;
/// <summary>
/// Holds four rows of two ints each. Indexing past row 3 throws IndexOutOfRangeException.
/// </summary>
private static readonly int[][] SKYVIEWUNIT_POS = new int[][] {
	new int[] {-70, 0},
	new int[] {30, -35},
	new int[] {80, 80},
	new int[] {-10, 60},
};

public const int PHOTOMODE_READY = 0;
public const int PHOTOMODE_TRY = 1;
public const int PHOTOMODE_SHOT = 2;

/// <summary>
/// Takes one of the PHOTOMODE_ values, 0 to 2.
/// </summary>
public int photoMode_;
public int photoFrame_;
public game.@field.FieldUnit photoUnit_;
public data.ItemData photoItem_;
public int photoItemIndex_;
public kairo.unity.ui.Image photoImage_;
public float photoY_;
public float photoSpeed_;
public int photoRank_;
public int photoPointAdd_;
public int photoPointAddMax_;
public bool photoFin_;
private int[] photoTargetGauge_;
private int photoTarget_;
private long photoTargetBeginTime_;
private long photoTargetOnKeyTime_;
private int photoTargetInterval_;
private int photoTargetMargin_;
private data.ItemData shopCamera_;

public bool SpecialButtonEnable;
public bool TouchCardReset;
public int TouchRecovery;

// ***** メッセージスクリプトの実行補助 *****------------->>>>>
public const int SCR_WAIT = 0;
public const int SCR_MESSAGE = 1;
public const int SCR_CLRMSG = 2;
public const int SCR_MSGWAIT = 3;
public const int SCR_MSGPUSH = 4;
public const int SCR_SE = 5;
public const int SCR_NOTICE = 6;
public const int SCR_COMMAND_BOX = 7;
public const int SCR_FIGHTER_STATE = 8;
public const int SCR_ADD_ENCHANT = 9;
public const int SCR_DEL_ENCHANT = 10;
public const int SCR_EVENT = 11;
public const int SCR_TURNEND = 12;
public const int SCR_TURNOBJ_WAIT = 13;
public const int SCR_FOCUS = 14;
public const int SCR_STATE = 15;
public const int SCR_TURNOBJ_SHOW = 16;
public const int SCR_TURNOBJ_PAUSE = 17;
public const int SCR_USE_CARD = 18;
public const int SCR_SKILL = 19;
public const int SCR_EFFECT = 20;
public const int SCR_THROW_CARD = 21;
public const int SCR_ENCHANT = 22;
public const int SCR_LEAVE = 23;
public const int SCR_CHANGE_RESULT = 24;
public const int SCR_BATTLE_MODE = 25;
public const int SCR_PROCESS_BATTLE_SCRIPT = 26;
public const int SCR_CRASH_WAIT = 27;
public const int SCR_USE_AURA = 28;
public const int SCR_ADD_AURAGAUGE = 29;
public const int SCR_FUKIDASHI = 30;
public const int SCR_OPENSEED = 31;
public const int SCR_WAIT_CMDBOX = 32;

public const int SCR_STATUS_BOX = 33;

public const int SCR_PARALLEL_SCRIPT = 34;

/// <summary>
/// script_ is created empty together with the instance, unlike the other Vector fields, which stay
/// null until assigned. Script entries are tagged by the SCR_ codes, which run without gaps from 0
/// to 34.
/// </summary>
public java.util.Vector script_ = new java.util.Vector();
public java.util.Vector turnObjects_ = new java.util.Vector();
private int insertScriptIndex_;

private java.util.Vector parallelScriptGroup_;
private bool parallelScriptExecute_;
private object[] parallelScriptExecuteArgument_;

/** 早送りモード */
public int fastMode_;

/** 簡易FPSカウンタ */
private int fpsTotal_;
/** 簡易FPSカウンタ */
private int fpsCount_;
/** 簡易FPSカウンタ */
private long fpsTimeTotal_;
/** 簡易FPSカウンタ */
private long fpsTimeCount_;
// ------------------------------------<<<<<
private int scrollValue_;
public game.@field.FieldUnit actUnit_;				// 行動するユニット
public game.@field.FieldUnit[] actTarget_;			// 行動の対象

private int[][] aiLockOn_;

private int fadeFrame_;
private int fadeType_;
private int fadeState_;

public java.util.Vector scriptGroups_;
private game.@field.BattleTarget battleTarget_;
private int[] creaturesCount_;
private game.@field.ScriptObject viewChange_;
private bool viewChangeFadeIn_;
private int viewChangeFadeInFrame_;
private int viewChangeFadeInLength_;
private game.@field.Viewport[] viewportList_;
public game.@field.Viewport[] commandView_;

private bool dropedSilverTool_;

// ***** パッシブアクションログ用 *****
public java.util.Vector passiveActionGroups_;
public game.@field.FieldUnit[] passiveUnit_;
public java.util.Vector[] passiveUnitLog_;
public bool passiveLogMsg1_;

/// <summary>
/// Takes a BATTLERESULT_ value. NONE is -1, which lies below the real outcomes 0 to 4, so a
/// negative value can be tested as meaning no result.
/// </summary>
public int battleResult_;
public int battleResultFrame_;

private kairo.unity.graphics.Offscreen offscreen_;
private kairo.unity.graphics.Offscreen offEnemy_;
private kairo.unity.graphics.Offscreen offLeft_;
private java.lang.JThread th_;

public int noticeFrame_;
public string noticeText_;
public bool noticeWarn_;

// ***** ターンオブジェクト関連 *****
public int turnObjectHead_;
public int turnObjectHeadWait_;
public bool showTurnObjects_;
public bool pauseTurnObjects_;
public java.util.Vector reinforseMoveUnits_;
public java.util.Vector reinforseStandUnits_;
public java.util.Vector reinforceIndicies_;

internal long lastKeyTime_;
internal long diffKeyTime_;

private int debugKeyCount_;

/// <summary>
/// Passes 4 to the MyFormBase constructor. The field initialisers, such as script_, hitRatio_ and
/// focusCamera_, have already run before this base call.
/// </summary>
public BattleForm() : base(4) {
}

public override string ToString() {
	// For example, with state_ at 3 and errFunc_ and errLine_ still 0, this returns
	// "BattleForm:3,0,0".
	return "BattleForm:" + state_ + "," + errFunc_ + "," + errLine_;
}

/// <summary>
/// Built through JTool.MakeArray from the dimension list {8, 3} each time an instance is created.
/// </summary>
private int[][] hitRatio_ = java.util.JTool.MakeArray<int[][]>(new int[]{8, 3});

/// <summary>
/// These result buffers are static, so every BattleForm instance shares the same five arrays. Their
/// lengths are 4, 2, 4, 4 and 2.
/// </summary>
private static int[] getViewScreen_result = new int[4];
private static int[] getTurnOrderPosition_result = new int[2];
private static int[] getEffectPosition_result = new int[4];
private static int[] getBattleMapUnitPosition_result = new int[4];
private static int[] getBattleMapUnitOffset_result = new int[2];

/// <summary>
/// Allocated per instance, so unlike the static result buffers above, each form gets its own.
/// </summary>
private java.util.Vector unitOrderImages_ = new java.util.Vector();
}
}
