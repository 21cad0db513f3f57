/*
 * Declares integer codes for form states, script commands, event modes, dice slots and dice
 * states, event timing and results, plus the state fields of the field screen. Besides the
 * declarations it only has a constructor, which passes 3 to MyFormBase, and a ToString that prints
 * the state and error fields. The code groups are plain int constants rather than enums, so each
 * group is only kept distinct by its numbering.
 */
using System.Collections.Generic;

using UnityEngine;

using kairo.unity;
using kairo.unity.graphics;
using kairo.unity.ui;
using kairo.unity.m3d4;
using kairo.unity.m3d4.util3d;
using kairo.unity.util;

using java.util;

using game;
using game.field;


namespace form
{
	/**
	 * フィールド用フォーム.
	 */
	public partial class FieldForm : MyFormBase
	{
		/// <summary>
		/// Form state codes run 0 to 6 with no gaps; ToString prints state_ as a bare number, so
		/// these values are what a log line shows.
		/// </summary>
		public const int STATE_START = 0;
		public const int STATE_COMMAND = 1;
		public const int STATE_MOVE_SELECT = 2;
		public const int STATE_MOVE_EXEC = 3;
		public const int STATE_RESULT = 4;
		public const int STATE_EVENT = 5;
		public const int STATE_ESTIMATE = 6;

		public const int CMDBOX_HEIGHT = 60;

		public const int FIELD_SKY = 20;

		//スクリプト命令定数.
		public const int SCR_MOVE = 0;
		/// <summary>
		/// Script command codes continue from SCR_MOVE without gaps up to SCR_CONTACT_GIFT at 48,
		/// so a new command needs 49 to avoid sharing a value with an existing one.
		/// </summary>
		public const int SCR_EVENT = 1;
		public const int SCR_WAIT = 2;
		public const int SCR_GOAL = 3;
		public const int SCR_MESSAGE = 4;
		public const int SCR_CLRMSG = 5;
		public const int SCR_MSGWAIT = 6;
		public const int SCR_MSGPUSH = 7;
		public const int SCR_DAMAGE = 8;
		public const int SCR_REPAIR = 9;
		public const int SCR_EFFECT = 10;
		public const int SCR_SE = 11;
		public const int SCR_LANDING = 12;
		public const int SCR_CAMERA = 13;
		public const int SCR_ALTITUDE = 14;
		public const int SCR_EVENTMODE = 15;
		public const int SCR_EVENTSURPRISE = 16;
		public const int SCR_NOTICE = 17;
		public const int SCR_GETITEM = 18;
		public const int SCR_BATTLE = 19;
		public const int SCR_ERASE_EVENT = 20;
		public const int SCR_MAPEVENT_STATE = 21;
		public const int SCR_COMMAND_BOX = 22;
		public const int SCR_RANDOMEVENT_UNIT = 23;
		public const int SCR_FIGHTER_STATE = 24;
		public const int SCR_SCREEN_EFFECT = 25;
		public const int SCR_ADD_ENCHANT = 26;
		public const int SCR_DEL_ENCHANT = 27;
		public const int SCR_OPEN_MAPCHIP = 28;
		public const int SCR_ENCOUNT_GAUGE_UP = 29;
		public const int SCR_RAID_ENEMY = 30;
		public const int SCR_ENCHANT = 31;
		public const int SCR_CONSUME_FUEL_MOVE = 32;
		public const int SCR_PICK_ITEM = 33;
		public const int SCR_FOCUS = 34;
		public const int SCR_ADV_EVENT = 35;
		public const int SCR_STATE = 36;
		public const int SCR_ADD_AURAGAUGE = 37;
		public const int SCR_BIND_EVENT = 38;
		public const int SCR_CHIP_SCRIPT = 39;
		public const int SCR_WAIT_CMDBOX = 40;
		public const int SCR_PASSAGE_TURN = 41;
		public const int SCR_CHANGE_RESULT = 42;
		public const int SCR_RESCUE = 43;
		public const int SCR_CELL_JUMP = 44;
		public const int SCR_CHECKPOINT = 45;
		public const int SCR_CONTACT = 46;
		public const int SCR_CONTACT_MAP = 47;
		public const int SCR_CONTACT_GIFT = 48;

		/// <summary>
		/// Event mode codes numbered 0 to 5.
		/// </summary>
		public const int EVENTMODE_START     = 0;
		public const int EVENTMODE_EVENT_DICE = 1;
		public const int EVENTMODE_JUDGE_DICE = 2;
		public const int EVENTMODE_TARGET = 3;
		public const int EVENTMODE_EXEC      = 4;
		public const int EVENTMODE_FINISH    = 5;

		/** さいころパラメータ */
		private const int DICE_X = 0;
		/// <summary>
		/// Slots 0 to 5 hold position and velocity values, and DICE_END equals the count of those
		/// six slots, so it can size the array.
		/// </summary>
		private const int DICE_Y = 1;
		private const int DICE_H = 2;
		private const int DICE_VX = 3;
		private const int DICE_VY = 4;
		private const int DICE_VH = 5;
		private const int DICE_END = 6;

		/// <summary>
		/// Dice state codes numbered 0 to 5.
		/// </summary>
		private const int DICESTATE_KEY = 0;
		private const int DICESTATE_ROLL = 1;
		private const int DICESTATE_WAIT = 2;
		private const int DICESTATE_FIN = 3;
		private const int DICESTATE_PICK = 4;
		private const int DICESTATE_MEDAL = 5;

		private const int EVENTTARGET_INTERVAL = 500;
		/// <summary>
		/// The margin is exactly half the interval, 250 of 500.
		/// </summary>
		private const int EVENTTARGET_MARGIN   = 250;
			
		/// <summary>
		/// Result codes numbered 0 to 5.
		/// </summary>
		public const int RESULT_GOAL  = 0;
		public const int RESULT_DESTROY = 1;
		public const int RESULT_RETREAT = 2;
		public const int RESULT_FAILED_ESCORT = 3;
		public const int RESULT_TIMELIMIT = 4;
		public const int RESULT_RESCUE = 5;
	
		public const string NOTICE_ENCOUNT1 = "敵の襲撃だ!!";
		public const string NOTICE_ENCOUNT2 = "敵と遭遇した!!";
		
		/// <summary>
		/// Static, so every FieldForm instance shares these two ints, and a later write from any
		/// instance replaces what an earlier one stored. Copy the values out before the next write.
		/// </summary>
		private static int[] getCameraPosition_result = new int[2];

		public int state_;
		private SubForm menu_;
		private int frame_;

		//画面描画用
		public Field field_;
		public CommandBox cmdBox_;
		public FieldUnit activeUnit_;

		public int distMapBeginX_;
		public int distMapBeginY_;
		public int[][] distMap_;
		/// <summary>
		/// Each cell of this jagged array holds a list of chip arrays rather than a single chip.
		/// </summary>
		public List<FieldChip[]>[][] routeMap_;

		public bool stopOnPutPotence_;
		
		//スクリプト実行
		int insertScriptIndex_;
		private FieldChip eventChip_;
		private int eventMode_;
		private bool succeedEvent_;
		/// <summary>
		/// Set to false explicitly, although false is already the default for a bool field.
		/// </summary>
		public bool enterEventFin_ = false;
		
		private float[] diceObject_;
		private int diceNumber_;
		private int diceBound_;
		private int diceFrame_;
		private int diceState_;
		private int diceRolling_;
		private int diceRevise_;
		
		private int judgeDiceTerms_;
		private bool judgeDiceForceSuccess_;
		private int judgeDicePicking_;
		
		private Vector eventBackupScript_;
		private int[][] eventDiceTable_;

		private int eventState_;
		private int[] eventTargetGauge_;
		private int eventTarget_;
		private long eventTargetBeginTime_;
		private long eventTargetOnKeyTime_;
		public bool advEventFin_;

		private bool passageTurn_;
		
		public int bgm_;
		public Viewport viewScreen_;
		public int fukidashiVisibleFrame_;

		public int screenEffectType_;
		public int screenEffectFrame_;
		public Image imgScreenEffect_;
		
		public int resultFrame_;
		public Vector resultFireworks_;
		
		public int noticeFrame_;
		public string noticeText_;
		public bool noticeWarn_;
		public DataPack noticeData_;
		public int noticeDataNum_;
		//エンカウント
		public int encountGauge_;
		public int encountNum_;
		public bool encountUp_;
		public int encountGaugeUpValue_;
		
		public Vector raderObjects_;
		public int raderWait_;
		public int rader_;
		public FieldChip[] raderChips_;
		public int raderNoticeNum_;
		public int raderNoticeFrame_;
		public int raderNoticeDist_;
		
		private Offscreen offField_;//フィールドのオフスクリーン
		private Offscreen offscreen_;//フィールドのオフスクリーン

		internal long lastKeyTime_;
		internal long diffKeyTime_;
		private int touchCameraDelay_;
		private bool touchDragCamera_;
		private bool cameraLock_;
		private int cameraDownX_;
		private int cameraDownY_;
		/// <summary>
		/// Created when the form is constructed, so these three references start out non-null.
		/// </summary>
		private Vector3D touchCameraSpeed_ = new Vector3D();
		private Vector3D touchCameraDecimal_ = new Vector3D();
		private FastVector touchCameraPoint_ = new FastVector();
		
		/// <summary>
		/// Both arrays have four elements.
		/// </summary>
		public int[] i4_ = new int[4];//フィールド
		public int[] frontClips_ = new int[4];
		
		private int errFunc_;
		private int errLine_;
		
		/// <summary>
		/// Starts at 1.
		/// </summary>
		public float cursorAccel_ = 1;
		
		/// <summary>
		/// Four x,y pairs. Rows 0 and 2 are negatives of each other, (1,-2) and (-1,2), and so are
		/// rows 1 and 3, (2,0) and (-2,0). This field is not readonly, unlike softLabels_.
		/// </summary>
		private int[][] ARROW_OFFSET  = new int[][]{
			new int[]{1,-2},
			new int[]{2,0},
			new int[]{-1,2},
			new int[]{-2,0}
		};

		/// <summary>
		/// Seven rows of two ints, indexed 0 to 6, the same range as the STATE_ codes. Only rows 1
		/// and 2 are nonzero, and the rest are zero-filled arrays.
		/// </summary>
		private static readonly int[][] softLabels_ = new int[][]{
			new int[2],
			new int[]{37,29},
			new int[]{0,3},
			new int[2],
			new int[2],
			new int[2],
			new int[2]
		};

		/// <summary>
		/// These are static but not readonly. VIEW_H is computed once at type initialisation as 180
		/// - 54 = 126, so changing VIEW_Y later leaves VIEW_H unchanged.
		/// </summary>
		public static int VIEW_X = 0;
		public static int VIEW_Y = 54;
		public static int VIEW_W = 240;
		public static int VIEW_H = 180 - VIEW_Y;

		/**　スクリプト */
		public Vector script_ = new Vector();
		
		/// <summary>
		/// Starts as an empty list, never null at construction.
		/// </summary>
		public List<OtherTeam> otherTeams_ = new List<OtherTeam>();//自チーム以外
		
		/**　
		 * ゲームスタートできるように.
		 */
		public bool SpecialButtonEnable;
		//アドベンチャーから戻るとき、タッチしっぱなしだと、起動時にボタンに触れ続ける為.
		public bool TouchCardReset;
		public int TouchRecovery;

		private int fadeFrame_;
		private int fadeType_;
		private int fadeState_;

		public FieldUnit unit_;
		public int unitX_;
		public int unitY_;
		public int unitH_;
		public int unitDir_;
		public bool unitVisible_;
		public Card card_;
		public int moveDist_;
		public int qCamX_, qCamY_, camX_, camY_;
		
		public FieldGroup myGroup_;
	
		//こうげきしているとき
		private FieldChip battleChip_;
		public bool returnFromBattle_;

		/// <summary>
		/// These three arrays start null until assigned, unlike moveRoute_, which is created empty
		/// with the form.
		/// </summary>
		public int[] moveBeginPosition_;
		public int[] moveDirection_;
		public int[] moveTargetPosition_;
		public Vector moveRoute_ = new Vector ();

		public FieldForm ()
			: base(3)
		{
		}
			
		/// <summary>
		/// Joins the state and the two error fields with commas. For example, state_ 1 with both
		/// error fields at 0 gives "FieldForm:1,0,0".
		/// </summary>
		public override string ToString ()
		{
			return "FieldForm:" + state_ + "," + errFunc_ + "," + errLine_;
		}
	}

}
