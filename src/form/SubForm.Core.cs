/*
 * One class serves every modal screen of the game, chosen by type_ (plain numbers and the TYPE_
 * constants). A caller sets the fields a type needs and pushes the form. Init builds that type's
 * lists, the update methods turn keys and touches into select_, page_, selects_ and the like, and
 * Pop(result) hands a result to the form below, which reads it from its dialog_. Draw runs down
 * _draw1 and the following pieces until one recognises the type. Slow work runs on a thread:
 * ThreadStart sets thState_ 1, Run sets 2 or 3, and th_ is cleared at the end.
 */
namespace form {
	using System;
	using System.Collections.Generic;
	using kairo.unity.form;
	using kairo.unity.ui;
	using kairo.unity.surface;
	using kairo.unity.util;
	using kairo.unity.graph;
	using java.util;
	using main;
	using data;
	using game;
	using game.room;
	using game.field;
	using Character = data.Character;
	using cfg = kairo.common.cfg;
	using JInteger = java.lang.JInteger;
	using JSystem = java.lang.JSystem;

	/// <summary>
	/// サブ画面 (種別コード・状態・生成・描画・スレッド)
	/// </summary>
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
		//------------------------------
		// 画面種別 (type_)
		//------------------------------
		// The codes 0 to 47 (and 50, 99, 120) are used by number in the update; the named ones
		// follow.
		public const int TYPE_PUPIL_SELECT = 48;
		public const int TYPE_PUPIL_DELETE = 49;
		public const int TYPE_SKILL_SELECT = 51;
		public const int TYPE_SKILL_CHARA = 52;
		public const int TYPE_ARMS_SELECT = 53;
		public const int TYPE_TARGET_SELECT = 54;
		public const int TYPE_TEAM_INFO = 55;
		public const int TYPE_BUY_BILLING_ITEM = 56;
		public const int TYPE_EMPLOY = 57;
		public const int TYPE_DYMMY2 = 58;
		public const int TYPE_RANKUP = 59;
		public const int TYPE_NEW_FIELD = 60;
		public const int TYPE_ADVENTURE_PLAN = 61;
		public const int TYPE_ARENA_PLAN = 62;
		public const int TYPE_REINFORCE_CONFIRM = 63;
		public const int TYPE_ADVENTURE_RESULT = 64;
		public const int TYPE_SALE_PLANE_SELECT2 = 65;
		public const int TYPE_TOWN_SHOP = 66;
		public const int TYPE_MEDAL_SHOP2 = 67;
		public const int TYPE_PLANE_SHOP = 68;
		public const int TYPE_SALE_PLANE_SELECT = 69;
		public const int TYPE_LOTTERY = 70;
		public const int TYPE_REPAIR_FINISH = 71;
		public const int TYPE_TOWN = 72;
		public const int TYPE_LOTTERY_SELECT = 73;
		public const int TYPE_TRUNK_ROOM = 74;
		public const int TYPE_ARENA_CHARA_INFO = 75;
		public const int TYPE_DIALOG_STAMINA = 76;
		public const int TYPE_ANALYZE = 77;
		public const int TYPE_INVENTORY_SELECT = 78;
		public const int TYPE_MEDAL_SHOP = 79;
		public const int TYPE_LVUP_TECHNOLOGY_CONFIRM = 80;
		public const int TYPE_BELONGINGS = 81;
		public const int TYPE_BILLING_ERR = 82;
		public const int TYPE_ESCAPE_SELECT = 83;
		public const int TYPE_TEAM_REGIST = 84;
		/// <summary>
		/// Codes 85, 95, 110, 189 and 190 have no name in this list.
		/// </summary>
		public const int TYPE_RECRUIT_LIST = 86;
		public const int TYPE_MERCENARY_EXPIRED = 87;
		public const int TYPE_AIRPLANE_BOOK = 88;
		public const int TYPE_LOGIN = 89;
		public const int TYPE_POWERUP_CHARA_PLAN = 90;
		public const int TYPE_JOB_TEST = 91;
		public const int TYPE_METHODLOAD = 92;
		public const int TYPE_FIGHTER_STATUS = 93;
		public const int TYPE_DEBUG_TIMEADVANCE = 94;
		public const int TYPE_LOGIN_NEWS = 96;
		public const int TYPE_ARENA_EXPLAIN = 97;
		public const int TYPE_WORK_SPEEDUP = 98;
		public const int TYPE_PAWN_SHOP = 100;
		public const int TYPE_AIRPLANE_BOOKLIST = 101;
		public const int TYPE_FLOOR_INFO = 102;
		public const int TYPE_TRUNK_PUSH_SELECT = 103;
		public const int TYPE_TRUNK_POP_SELECT = 104;
		public const int TYPE_COMPOSE_MATERIAL = 105;
		public const int TYPE_CHOOSE_PARTS_SE = 106;
		public const int TYPE_CHOOSE_PARTS_ATTRIBUTE = 107;
		public const int TYPE_WAPPEN_DETAIL = 108;
		public const int TYPE_EMBLEM_SELECT = 109;
		public const int TYPE_COMPOSE_PLANE_SELECT = 111;
		public const int TYPE_CHARA_JOB = 112;
		public const int TYPE_BUY_PLANE_SELECT = 113;
		public const int TYPE_TRUNK_PUSH_LIST = 114;
		public const int TYPE_CONSORT_RESULT = 115;
		public const int TYPE_TRUNK_POP_LIST = 116;
		public const int TYPE_NEW_FLOOR = 117;
		public const int TYPE_ADD_FLOOR = 118;
		public const int TYPE_NEW_LUNCH = 119;
		public const int TYPE_CARD_REPAINT = 121;
		public const int TYPE_TOWN_INFO = 122;
		public const int TYPE_ADV_SPECIAL_BONUS = 123;
		public const int TYPE_NEW_TRAINING = 124;
		public const int TYPE_AUTO_SAVE = 125;
		public const int TYPE_GIFT = 126;
		public const int TYPE_BELL_FIELD = 127;
		public const int TYPE_DECORATION_INFO = 128;
		public const int TYPE_RATING_UP = 129;
		public const int TYPE_ACQUIRE_DECORATION = 130;
		public const int TYPE_TOWN_GROWTH = 131;
		public const int TYPE_SALVAGE = 132;
		public const int TYPE_BELL_EXEC = 133;
		public const int TYPE_NEW_AIRPLANE = 134;
		public const int TYPE_NEW_PARTS = 135;
		public const int TYPE_PUPIL_SELECT_LIST = 136;
		public const int TYPE_ANALYZE_CONFIRM = 137;
		public const int TYPE_LVUP_TECHNOLOGY_LIST = 138;
		public const int TYPE_COMPOSE_MENU = 139;
		public const int TYPE_LOGIN_BONUS = 140;
		public const int TYPE_ATTRIBUTE_CHART = 141;
		public const int TYPE_COMPOSE_PARTS_SELECT = 142;
		public const int TYPE_CHARA_COMMAND_MENU = 143;
		public const int TYPE_PLANE_SORT_MENU = 144;
		public const int TYPE_SALEPLANE_LIST = 145;
		public const int TYPE_PUPIL_DELETE_LIST = 146;
		public const int TYPE_PAINT_PLANE = 147;
		public const int TYPE_FLOOR_EDIT = 148;
		public const int TYPE_ENDING = 149;
		public const int TYPE_EQUIP_ITEM = 150;
		public const int TYPE_PAINT_COLOR = 151;
		public const int TYPE_ANALYZE_ITEM = 152;
		public const int TYPE_MARKET_RIREKI = 153;
		public const int TYPE_CREATE_PUPIL = 154;
		public const int TYPE_USE_INVENTORY_SELECT = 155;
		public const int TYPE_BELL_STAGE = 156;
		public const int TYPE_CREATE_PC = 157;
		public const int TYPE_USE_TOOL_CHARA = 158;
		public const int TYPE_PARTS_LIST = 159;
		public const int TYPE_IMPROVE_CONFIRM = 160;
		public const int TYPE_DIALOG_MEDAL = 161;
		public const int TYPE_ACQUIRE_SKILL_TRY = 162;
		public const int TYPE_ANALYZE_FINISH = 163;
		public const int TYPE_COMPOSE_EXECUTE = 164;
		public const int TYPE_CHALLENGE_AREA = 165;
		public const int TYPE_SWEEP_ITEM = 166;
		public const int TYPE_CONTACT = 167;
		public const int TYPE_USE_TOOL = 168;
		public const int TYPE_MERCENARY_REQUIRE = 169;
		public const int TYPE_WAIRO_GIFT = 170;
		public const int TYPE_POWERUP_CHARA_EXEC = 171;
		public const int TYPE_LUNCH_SELECT = 172;
		public const int TYPE_CONTRACT_CONTINUE = 173;
		public const int TYPE_LOBBY = 174;
		public const int TYPE_CREATURE_LIST = 175;
		public const int TYPE_PHOTO_BONUS = 176;
		public const int TYPE_GUEST = 177;
		public const int TYPE_SE_BOOK = 178;
		public const int TYPE_USE_TOOL_SELECT = 179;
		public const int TYPE_TRAINING = 180;
		public const int TYPE_LOST_PLANE = 181;
		public const int TYPE_ARENA_AIRPLANE_INFO = 182;
		public const int TYPE_LOST_COMMAND_MENU = 183;
		public const int TYPE_WEAPON_SHOP = 184;
		public const int TYPE_TOOL_SHOP = 185;
		public const int TYPE_BUILD_FINISH = 186;
		public const int TYPE_MARKET_NOTES = 187;
		public const int TYPE_FRIEND_INVITE = 188;
		public const int TYPE_DIALOG_MONEY = 191;
		public const int TYPE_DIALOG_INSTALL = 192;
		public const int TYPE_TRIAL_LIST = 200;
		public const int TYPE_ARENA_RESULT = 205;
		public const int TYPE_ARENA = 206;
		public const int TYPE_TECHNOLOGY_LVUP = 222;
		public const int TYPE_KIYAKU = 225;

		//------------------------------
		// ダイアログID (dialogId_)
		//------------------------------
		public const int DLGID_LAYOFF = 8001;
		public const int DLGID_WEIGHTOVER = 8002;
		public const int DLGID_REPAIR = 8003;
		/// <summary>
		/// A dialog's dialogId_ lets the form that asked tell which question it is reading an
		/// answer to. DLGID_PLANELOST is set on the lost-plane question of the command menu.
		/// </summary>
		public const int DLGID_PLANELOST = 8004;
		public const int DLGID_CONTINUE = 8005;
		public const int DLGID_TRUNK_EXPAND = 8006;

		// Buttons of a yes/no dialog (tab separated, first is result 0).
		public const string BUTTONSTR_HAI_IIE = "はい\tいいえ";
		// Buttons of a message with only a close button.
		public const string BUTTONSTR_OK = "OK";

		// Rows shown at once in the medal shop list.
		public const int SHOW_MEDALSHOP_H = 6;

		//------------------------------
		// 設定 (type 8)
		//------------------------------
		// Each setting is kept as a touch value of its own type (upper 16 bits; MyFormBase keeps
		// them in the save and system data): BGM, the quality (save_.ints[8]), the double speed
		// (save_.ints[9]), the screen orientation lock (index 3) and 720896 (0xB0000), the setting
		// tied to the reward item.
		public static readonly string[] CONFIG_NAMES = { "BGM", "config 1", "config 2", "config 3", "config 4" };
		public static readonly int[] CONFIG_VALUES = { 0x50000, 0x60000, 0x70000, 0x80000, 0xB0000 };
		/// <summary>
		/// Every setting has two values. The settings screen reads index 3 as OFF when its value is
		/// -1 and ON otherwise.
		/// </summary>
		public static readonly int[] CONFIG_VALUE_MAX = { 2, 2, 2, 2, 2 };
		// Reversed settings are stored flipped (1 is off).
		public static readonly bool[] CONFIG_VALUE_REVERSE = { false, false, false, false, true };
		public static readonly string[][] CONFIG_VALUE_NAMES = {
			new string[] { "OFF", "ON" }, new string[] { "OFF", "ON" }, new string[] { "OFF", "ON" },
			new string[] { "OFF", "ON" }, new string[] { "OFF", "ON" } };

		//------------------------------
		// 求人 (TYPE_MERCENARY_REQUIRE)
		//------------------------------
		// One choice table per condition row; list1_[row] is the index chosen.
		public static readonly string[] MERCENARYREQUIRE_NAMES = { "mercenary require 0", "レベル" };
		/// <summary>
		/// Index 0 of each table means no condition. GetMercenaryRequireCost adds 1000 for each row
		/// not at 0, and the recruit list reads the job row as job index + 1 and the level row in
		/// tens.
		/// </summary>
		public static readonly string[][] MERCENARYREQUIRETABLES = {
			new string[] { "mercenary require any", "1", "2", "3", "4", "5", "6", "7", "8" },
			new string[] { "mercenary require any", "10", "20", "30", "40", "50" } };

		//------------------------------
		// メニュー (types 2 to 6 and the command menus)
		//------------------------------
		// Labels of the menu items by id (FrameMenu returns the id of the chosen one).
		public static readonly string[] MENU_TEXTS = {
			"menu 0", "menu 1", "menu 2", "menu 3", "menu 4", "menu 5", "menu 6", "menu 7", "menu 8", "menu 9",
			"menu 10", "menu 11", "menu 12", "", "menu 14", "menu 15", "menu 16", "menu 17", "menu 18", "menu 19",
			"menu 20", "menu 21", "menu 22", "menu 23", "menu 24", "", "", "menu 27", "", "",
			"", "", "", "", "", "", "menu 36", "menu 37", "menu 38", "menu 39",
			"menu 40", "menu 41", "menu 42", "menu 43", "menu 44", "menu 45", "menu 46" };
		// Menu item ids of each menu type.
		public static readonly int[] MENU_MAIN = { 10, 11, 14, 40, 16, 17, 0 };
		/// <summary>
		/// The MENU_TEXTS entries left empty (13, 25, 26 and 28 to 35) appear in none of these
		/// arrays.
		/// </summary>
		public static readonly int[] MENU_SYSTEM = { 1, 2, 3, 4, 18, 38, 36, 9, 5 };
		public static readonly int[] MENU_FACILITY = { 22, 23, 15, 12, 39 };
		public static readonly int[] MENU_SAVELOAD = { 7, 8, 6 };
		public static readonly int[] MENU_DATA = { 19, 20, 21, 24, 43, 37 };
		public static readonly int[] MENU_COMPOSE = { 41, 42 };
		public static readonly int[] MENU_CHARA_COMMAND = { 44, 27 };
		public static readonly int[] MENU_LOST_COMMAND = { 45, 46 };

		// The result of DrawButton (x, y, width, height); shared between calls.
		public static int[] DrawButton_Result = new int[4];

		//------------------------------
		// 状態
		//------------------------------
		public int type_;
		public int dialogId_ = -1;
		public int x_;
		public int y_;
		/// <summary>
		/// frame_ counts frames per type. Notices and events wait for frame 17 before they take
		/// confirm.
		/// </summary>
		public int frame_;
		public int frame2_;
		public int frame3_;
		/// <summary>
		/// mode_ is the phase of screens with several steps, such as the lottery, the powerup run
		/// and the skill try.
		/// </summary>
		public int mode_;
		public int select_;
		public int select2_;
		/// <summary>
		/// A two-part cursor: {inner index, outer index} on the target map and the grids, and
		/// {slot, kind} in the plans. GetTouchValue packs both parts into one value.
		/// </summary>
		public int[] selects_ = new int[2];
		public int page_;
		public int oldPage_;
		public int pagesNum_;
		/// <summary>
		/// The first visible row on lists. On character and plane pages it is the tab index into
		/// tabs_.
		/// </summary>
		public int scrollValue_;
		public int oldScrollValue_ = -1;
		/// <summary>
		/// Marks the skill, equipment or arm row with "&gt; " on the character and plane pages.
		/// </summary>
		public int scrollSelect_;
		public int value1_;
		public int value2_;
		public int value3_;
		public int value4_;
		public long valueL1_;
		public int arg1_;
		public int arg2_;
		public int waitArg_;
		public int wait_;
		public int pressFrame_;
		public int focus_;
		public int jingle_ = -1;
		public int saveState_;
		public bool switch1_;
		public bool enableInventory_;
		public bool untilActiveHide_;
		public bool checkBackupBgm_;
		public int backupBgm_ = -1;
		/// <summary>
		/// OnTouchEvent drops touches within 300 ms after this time; 0 turns the check off.
		/// </summary>
		public long touchInvalidTime_;
		public float minimapScale_ = 1f;
		public int acquireSKillMedal_;
		public bool skipUpdateBillingSales_;

		// Lists whose meaning depends on the type.
		public int[] list1_;
		public int[] list2_;
		public int[] list3_;
		public int[] list5_;
		public int[] tabs_;
		public int[][] qlist1_;
		public int[][] qlist2_;
		public int[][] qlist3_;
		public int[][] clist1_;
		public int[][][] clist2_;
		public int[][] adventureInventory_;
		public int[][] equipPartsCategories_;
		public int[] airplaneInfoExchange_ = new int[8];
		public bool[] selectList_;
		public java.util.Vector ary1_;
		public java.util.Vector ary2_;
		public java.util.Vector ary3_;
		public java.util.Vector[] aryList_;
		public java.util.Vector task_;
		public object object_;

		// Texts.
		public string text_;
		public string password_;
		public string[] textAry_;
		public int textIdx_;
		public int nextIndex_ = -1;
		public int talkType_;
		public string talkArg_;
		public int humanCharaIndex_;
		public int[] eventIds_;
		/// <summary>
		/// Init replaces an empty array with a single OK button for the dialog types.
		/// </summary>
		public string[] selectButtons_ = new string[0];
		public TextLayout textLay_;

		// What the screen is about.
		public Character chara_;
		public Character[] consortList_;
		public ItemData itemData_;
		public SkillData skill_;
		public StageData stage_;
		public AreaData area_;
		public TownData town_;
		public LotData lot_;
		public DecorationData decoration_;
		public TechnologyData technology_;
		public TrainingData training_;
		public FloorData floorData_;
		public AppData.EmblemData embelm_;
		public Airplane airplane_;
		public Parts parts_;
		public Parts.ReinforceSlot reinSlot_;
		public Fighter fighter_;
		public Fighter[] fighters_;
		public Item item_;
		public Quest quest_;
		public DataPack data_;
		public Card card_;
		public FieldUnit unit_;
		public BattleTarget battleTarget_;
		public BattleTarget[][] battleTargets_;
		public Viewport viewport_;
		public HangarFloor floor_;
		public ArenaTeam arenaTeam_;
		public ArenaTeam[] arenaTeams_;
		public ArenaTeam[] arenaNewTeams_;
		public ArenaLog arenaLog_;
		public LobbyPlayer[] lobbyList_;
		public LobbyPlayer lobbyCoop_;
		public int lobbyCoopFrame_;
		public long lobbyCoopUpdateTime_;
		private ArenaRankingRecord[] arenaRanking_;
		private ArenaRankingRecord[] arenaRankingNew_;
		public bool arenaRankingSucceed_;
		public object[] compensation_;
		public system.billing.ui.BillingItem billingItem_;
		public HarvestPanel harvestPanel_;
		public ResourceManager[] resEvents_;
		/// <summary>
		/// The application is taken when the form is constructed.
		/// </summary>
		public IApplication app_ = IApplication.GetCurrentApp();

		// Lottery.
		public int[] lotSampleIndices_;
		/// <summary>
		/// lotSampleIndices_ holds indexes into lotSamples_, with -1 for an empty slot that
		/// UpdateLotterySampleIndices fills.
		/// </summary>
		public long lotSampleBegin_;
		public int lotSampleFrame_;

		// Background task (Run): 0 idle, 1 running, 2 finished, 3 failed.
		public java.lang.JThread th_;
		public int thMode_;
		public int thState_;
		public object thArgument_;
		public object thResult_;
		public Exception thExp_;
		public bool thInterrupt_;

		//------------------------------
		// 生成
		//------------------------------
		public SubForm(int type) : this(type, 0, 0) {
		}

		// x and y place the menus and banners; the other types centre themselves.
		public SubForm(int type, int x, int y) : base(6) {
			// Every SubForm has form id 6 (base(6)). GameForm.ProcessEvent tests that id together
			// with IsMenu.
			type_ = type;
			x_ = x;
			y_ = y;
		}

		// Sets up the lists each type works on, from what the caller gave before pushing.
		public override bool Init() {
			// base.Init runs first, then the type's branch. A field the caller set before the push
			// (list1_, ary1_, chara_, page_ and so on) is kept wherever the branch tests it for
			// null.
			base.Init();
			if (selects_ == null) {
				selects_ = new int[2];
			}
			loopCounter_ = 0;
			// A talk shows the first page of textAry_ in a 200 by 42 layout; a missing or empty
			// array shows an empty page.
			if (type_ == 0) {
				textLay_ = MakeTextLayout(200, 42);
				textIdx_ = 0;
				textLay_.SetText(textAry_ != null && textAry_.Length > 0 ? textAry_[0] : "");
			} else if (type_ == 1 || type_ == 14 || type_ == TYPE_DIALOG_STAMINA || type_ == TYPE_DIALOG_MONEY
				|| type_ == TYPE_DIALOG_INSTALL || type_ == TYPE_DIALOG_MEDAL) {
				// Type 14 without a text gets its default text and a yes/no pair.
				if (type_ == 14 && text_ == null) {
					text_ = LT("subform text 1");
					selectButtons_ = StringUtil.Split(LT(BUTTONSTR_HAI_IIE), "\t");
				}
				if (selectButtons_ == null || selectButtons_.Length == 0) {
					selectButtons_ = new string[] { LT(BUTTONSTR_OK) };
				}
				// select_ is clamped onto a real button, so a start button past the list lands on
				// the last one.
				select_ = AppData.Clamp(select_, 0, selectButtons_.Length - 1);
			} else if (type_ == 2 || type_ == 3 || type_ == 4 || type_ == 5 || type_ == 6 || type_ == TYPE_COMPOSE_MENU
				|| type_ == TYPE_CHARA_COMMAND_MENU || type_ == TYPE_LOST_COMMAND_MENU) {
				if (list1_ == null) {
					list1_ = GetMenuItems(type_);
				}
				if (type_ == 2) {
					// The main menu gets an empty harvest panel. select2_ starts at save slot 64,
					// the slot GameForm.UpdateGuestObject reads as the guest's character id.
					harvestPanel_ = new HarvestPanel();
					select2_ = (int)apdat_.save_.ints[64];
				}
			} else if (type_ == TYPE_PLANE_SORT_MENU) {
				list2_ = new int[] { 0, 1, 2, 3 };
			} else if (type_ == 7) {
				page_ = 0;
				SetEvent(0);
			} else if (type_ == 9) {
				textLay_ = MakeTextLayout(200, 170);
				// page_ indexes manualTexts_ directly, so a caller must leave it inside that
				// array.
				textLay_.SetText(apdat_.manualTexts_[page_]);
				textLay_.Flush();
			} else if (type_ == 11) {
				if (textAry_ == null) {
					textAry_ = new string[] { "" };
				}
				// The page count comes from textAry_, which holds at least one empty page.
				pagesNum_ = textAry_.Length;
			} else if (type_ == 15 || type_ == 44 || type_ == TYPE_CHARA_JOB || type_ == 16 || type_ == 17 || type_ == 18
				|| type_ == TYPE_MERCENARY_EXPIRED || type_ == TYPE_PUPIL_SELECT || type_ == TYPE_PUPIL_DELETE
				|| type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_ARENA_CHARA_INFO) {
				InitCharaList();
				// With nobody to show, the form closes itself at once, and Init still returns
				// true.
				if (list1_.Length == 0) {
					base.Pop();
					return true;
				}
			} else if (type_ == TYPE_RECRUIT_LIST) {
				if (ary1_ == null) {
					// Those the notice gathered: the mercenaries who are not members and meet its
					// conditions (recruitRequire_: the job after "any", the level from 10 up), each
					// with its fee (opt_[0]); a free recruit posts none and charges nothing. With
					// nobody the recruit ends.
					int[] require = apdat_.recruitRequire_;
					ary1_ = new java.util.Vector();
					for (int i = 0; i < apdat_.characters_.Length; i++) {
						Character c = apdat_.characters_[i];
						// && binds before ||. So a mercenary who is not a member passes when no
						// notice is posted, or when the job row is 0 or equals its job + 1 and its
						// level is at least require[1] * 10. Example: require {3, 2} takes job 2
						// at level 20 or more.
						if (c != null && c.type_ == Character.TYPE_MERCENARY && c.state_ != Character.STATE_MEMBER
							&& (require.Length == 0 || (require[0] == 0 || c.job_ == require[0] - 1) && c.level_ >= require[1] * 10)) {
							ary1_.AddElement(new DataPack(c).SetOption(require.Length == 0 ? 0 : c.fee_));
						}
					}
					if (ary1_.Size() == 0) {
						apdat_.recruitRun_ = false;
						base.Pop();
						return true;
					}
				}
				tabs_ = new int[] { 0, 1, 2 };
			} else if (type_ == TYPE_PUPIL_SELECT_LIST || type_ == TYPE_PUPIL_DELETE_LIST) {
				List<int> ids = new List<int>();
				for (int i = 0; i < apdat_.pupilList_.Size(); i++) {
					ids.Add(((Character)apdat_.pupilList_.ElementAt(i)).id_);
				}
				if (type_ == TYPE_PUPIL_SELECT_LIST && ids.Count < 3) {
					// The empty last row makes a new pupil.
					ids.Add(-1);
				}
				list1_ = ids.ToArray();
				tabs_ = new int[] { 0, 1, 2 };
			} else if (type_ == TYPE_ARENA_AIRPLANE_INFO) {
				if (ary1_ == null) {
					ary1_ = new java.util.Vector();
					// Without a team the list stays empty and the screen closes below.
					if (arenaTeam_ != null) {
						for (int i = 0; i < arenaTeam_.pilots_.Length; i++) {
							ary1_.AddElement(arenaTeam_.pilots_[i]);
						}
					}
				}
				tabs_ = new int[] { 0, 1, 2 };
				if (ary1_.Size() == 0) {
					base.Pop();
					return true;
				}
			} else if (type_ == 19 || type_ == 23 || type_ == 34 || type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2
				|| type_ == TYPE_PAINT_PLANE || type_ == TYPE_COMPOSE_PLANE_SELECT || type_ == TYPE_LOST_PLANE
				|| type_ == TYPE_TRUNK_PUSH_SELECT || type_ == TYPE_TRUNK_POP_SELECT) {
				InitPlanePages();
			} else if (type_ == TYPE_BUY_PLANE_SELECT) {
				if (ary1_ == null) {
					// The caller supplies the planes for sale in ary1_; without any, the screen
					// closes.
					ary1_ = new java.util.Vector();
				}
				tabs_ = new int[] { 0, 1, 2 };
				if (ary1_.Size() == 0) {
					base.Pop();
					return true;
				}
				// page_ stays on a real plane.
				page_ = AppData.Clamp(page_, 0, ary1_.Size() - 1);
			} else if (type_ == 21 || type_ == TYPE_TOWN_SHOP || type_ == TYPE_PLANE_SHOP || type_ == TYPE_WEAPON_SHOP
				|| type_ == 99 || type_ == TYPE_PAWN_SHOP || type_ == TYPE_TOOL_SHOP) {
				InitShop();
			} else if (type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2) {
				if (chara_ == null) {
					// The medal shop's clerk is the character at MyBilling.SHOP_OWNER unless the
					// caller chose one.
					chara_ = apdat_.characters_[system.billing.MyBilling.SHOP_OWNER];
				}
				// Six event ids of the shop, -1 for none. ShopProcess runs list5_[3] after a sale.
				list5_ = new int[] { -1, -1, -1, -1, -1, -1 };
				UpdateSaleList();
			} else if (type_ == 24 || type_ == 25 || type_ == 37 || type_ == TYPE_COMPOSE_PARTS_SELECT) {
				InitPartsTable();
			} else if (type_ == 26 || type_ == TYPE_BELL_FIELD) {
				InitFieldList();
			} else if (type_ == 27 || type_ == TYPE_BELL_STAGE || type_ == TYPE_CHALLENGE_AREA) {
				InitStageList();
			} else if (type_ == 28 || type_ == 29 || type_ == TYPE_SALEPLANE_LIST || type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST) {
				InitPlaneList();
			} else if (type_ == 30) {
				InitQuestList();
			} else if (type_ == 31) {
				if (ary1_ == null || ary1_.Size() == 0) {
					base.Pop();
					return true;
				}
			} else if (type_ == 35) {
				// The fitted parts and the stock are copied on the first update (value1_ 1).
				value1_ = 1;
				ary1_ = new java.util.Vector();
				ary2_ = new java.util.Vector();
				if (floor_ == null) {
					// The parts screen works on an idle floor of kind 2; a floor the caller set
					// wins.
					floor_ = apdat_.hangar_.GetIdleFloor(2);
				}
			} else if (type_ == 38) {
				InitReinforceItems();
			} else if (type_ == 39) {
				InitReinforce();
			} else if (type_ == 41) {
				InitReinforceExec();
			} else if (type_ == TYPE_CONSORT_RESULT) {
				// The consort result shows the pilot of unit_'s fighter, so unit_ must be set
				// before the push.
				chara_ = unit_.fighter_.pilot_;
			} else if (type_ == 45) {
				if (consortList_ == null) {
					consortList_ = new Character[0];
				}
				if (consortList_.Length == 0) {
					// No partner to choose: departure goes on at once.
					value1_ = 1;
				}
			} else if (type_ == 46) {
				InitSkillEquip();
			} else if (type_ == 47) {
				InitSkillLearn();
			} else if (type_ == 50) {
				// The jobs the character's job leads to, once its level is reached.
				List<int> jobs = new List<int>();
				// Without a job change due, or with no valid next job, the list holds only -1.
				int[] next = chara_.CheckJobChange() ? chara_.GetJob().nextJobs_ : new int[0];
				for (int i = 0; i < next.Length; i++) {
					if (0 <= next[i] && next[i] < apdat_.jobData_.Length && apdat_.jobData_[next[i]] != null) {
						jobs.Add(next[i]);
					}
				}
				if (jobs.Count == 0) {
					jobs.Add(-1);
				}
				list1_ = jobs.ToArray();
			} else if (type_ == TYPE_SKILL_SELECT || type_ == TYPE_USE_INVENTORY_SELECT) {
				InitSkillSelect();
			} else if (type_ == TYPE_ARMS_SELECT) {
				InitArmsSelect();
			} else if (type_ == TYPE_TARGET_SELECT) {
				battleTargets_ = apdat_.MakeTargetMap(fighter_.unit_, skill_, parts_, -1, itemData_);
				// Picks the first cell in map order whose units are not empty. Setting x to the
				// length ends the outer loop after the inner break. The cell is stored as selects_
				// {inner, outer}, the order GetSelectTarget and MoveTargetCursor read. With no
				// unit anywhere, selects_ keeps its values.
				for (int x = 0; x < battleTargets_.Length; x++) {
					for (int y = 0; y < battleTargets_[x].Length; y++) {
						if (battleTargets_[x][y].units_.Size() > 0) {
							selects_[0] = y;
							selects_[1] = x;
							x = battleTargets_.Length;
							break;
						}
					}
				}
			} else if (type_ == TYPE_SKILL_CHARA) {
				if (fighters_ == null) {
					fighters_ = new Fighter[0];
				}
			} else if (type_ == TYPE_FIGHTER_STATUS) {
				// The fighter, the list and the unit fill each other in. A unit gives its fighter,
				// a lone fighter becomes the list, the list's first fighter becomes fighter_, and
				// that fighter gives its unit.
				if (unit_ != null && fighter_ == null) {
					fighter_ = unit_.fighter_;
				}
				if (fighters_ == null) {
					fighters_ = new Fighter[] { fighter_ };
				}
				if (fighter_ == null && fighters_.Length > 0) {
					fighter_ = fighters_[0];
				}
				if (unit_ == null && fighter_ != null) {
					unit_ = fighter_.unit_;
				}
				viewport_ = new Viewport();
			} else if (type_ == TYPE_POWERUP_CHARA_PLAN) {
				// The plan counts the points put into each status, indexed like chara_.status_,
				// all 0 at the start.
				list1_ = new int[chara_.status_.Length];
			} else if (type_ == TYPE_POWERUP_CHARA_EXEC) {
				InitPowerupExec();
			} else if (type_ == TYPE_LUNCH_SELECT) {
				InitLunchSelect();
			} else if (type_ == TYPE_ADVENTURE_PLAN || type_ == TYPE_ARENA_PLAN) {
				InitPlan();
			} else if (type_ == TYPE_LOGIN_NEWS) {
				if (text_ == null) {
					text_ = GetLoginNewsText();
				}
				value1_ = 0;
			} else if (type_ == TYPE_LOTTERY_SELECT) {
				InitLotterySelect();
			} else if (type_ == TYPE_LOTTERY) {
				InitLottery();
			} else if (type_ == TYPE_TOWN) {
				// The town's rows are name indexes 0, 1 and 4 of the names DrawFacility lists.
				list1_ = new int[] { 0, 1, 4 };
			} else if (type_ == TYPE_ANALYZE) {
				// Three empty places on the analysis table; an idle floor of kind 3 does the work.
				list1_ = new int[] { -1, -1, -1 };
				if (floor_ == null) {
					floor_ = apdat_.hangar_.GetIdleFloor(3);
				}
			} else if (type_ == TYPE_ANALYZE_ITEM) {
				InitAnalyzeItems();
			} else if (type_ == TYPE_ANALYZE_FINISH) {
				// One row of 9 counters for each analysis result.
				qlist1_ = JTool.MakeArray<int[][]>(new int[] { floor_.laboTask_.analyzeResult_.Length, 9 });
				ary1_ = new java.util.Vector();
			} else if (type_ == TYPE_TEAM_INFO) {
				InitTeamInfo();
			} else if (type_ == TYPE_LVUP_TECHNOLOGY_LIST) {
				InitTechnologyList();
			} else if (type_ == TYPE_BELONGINGS || type_ == TYPE_SWEEP_ITEM) {
				InitBelongings();
			} else if (type_ == TYPE_MERCENARY_REQUIRE) {
				list1_ = new int[MERCENARYREQUIRETABLES.Length];
			} else if (type_ == TYPE_TEAM_REGIST) {
				// The team's two numbers come from save slots 51 and 52, and its name from
				// strs[0], or empty.
				list1_ = new int[] { (int)apdat_.save_.ints[51], (int)apdat_.save_.ints[52] };
				if (text_ == null) {
					text_ = apdat_.save_.strs[0];
				}
				if (text_ == null) {
					text_ = "";
				}
			} else if (type_ == TYPE_EMBLEM_SELECT) {
				InitEmblemSelect();
			} else if (type_ == TYPE_LOGIN) {
				InitLoginBonus();
			} else if (type_ == TYPE_ADVENTURE_RESULT) {
				InitAdventureResult();
			} else if (type_ == TYPE_SALVAGE) {
				if (ary1_ == null) {
					ary1_ = new java.util.Vector();
				}
				select_ = 0;
			} else if (type_ == TYPE_LOST_PLANE) {
				InitPlanePages();
			} else if (type_ == TYPE_REPAIR_FINISH) {
				value2_ = 0;
			} else if (type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE || type_ == TYPE_CHOOSE_PARTS_SE || type_ == TYPE_PAINT_COLOR
				|| type_ == TYPE_USE_TOOL_SELECT || type_ == TYPE_FLOOR_INFO || type_ == TYPE_FLOOR_EDIT || type_ == TYPE_CREATE_PUPIL || type_ == TYPE_TRAINING
				|| type_ == TYPE_ATTRIBUTE_CHART || type_ == TYPE_AIRPLANE_BOOKLIST || type_ == TYPE_CREATURE_LIST || type_ == TYPE_SE_BOOK
				|| type_ == TYPE_TOWN_INFO || type_ == TYPE_ARENA || type_ == TYPE_LOBBY || type_ == TYPE_COMPOSE_MATERIAL
				|| type_ == TYPE_MARKET_RIREKI || type_ == TYPE_TRIAL_LIST) {
				InitChoiceList();
			} else if (type_ == TYPE_GIFT && arg1_ == 1) {
				// A gift with arg1_ 1 gets a viewport for turning the parts it shows.
				viewport_ = new Viewport();
			}
			if (type_ == 32 && text_ == null) {
				text_ = "";
			}
			// The labels are set last because SetSoftlabel reads type_, thState_ and saveState_.
			SetSoftlabel();
			return true;
		}

		// Resuming from a closed child keeps the labels of this type.
		public override bool Resume() {
			base.Resume();
			SetSoftlabel();
			return true;
		}

		//------------------------------
		// 生成 (ダイアログ)
		//------------------------------
		// A message with a close button.
		public static SubForm MakeDialog(string text) {
			return MakeDialog(text, BUTTONSTR_OK, 0);
		}

		// buttons are tab separated; the index of the one chosen is the result.
		public static SubForm MakeDialog(string text, string buttons) {
			return MakeDialog(text, buttons, 0);
		}

		// select is the button the cursor starts on (1 for the questions that undo something).
		public static SubForm MakeDialog(string text, string buttons, int select) {
			SubForm form = new SubForm(1);
			form.text_ = text;
			// The button text is translated before it is split, so the tab separator must survive
			// translation.
			form.selectButtons_ = StringUtil.Split(LT(buttons), "\t");
			form.select_ = select;
			return form;
		}

		// A yes/no question paid with medals; cost is kept in value1_ for the form that asks.
		public static SubForm MakeMedalDialogYesNo(string text, int cost, int dialogId) {
			SubForm form = new SubForm(TYPE_DIALOG_MEDAL);
			form.text_ = text;
			form.selectButtons_ = StringUtil.Split(LT(BUTTONSTR_HAI_IIE), "\t");
			form.value1_ = cost;
			form.dialogId_ = dialogId;
			form.arg1_ = 0;
			return form;
		}

		// A notice about medals (e.g. not enough); arg1_ 1 marks it as a notice.
		public static SubForm MakeMedalDialogInfo(string text, int cost, int dialogId) {
			SubForm form = new SubForm(TYPE_DIALOG_MEDAL);
			form.text_ = text;
			form.selectButtons_ = new string[] { LT(BUTTONSTR_OK) };
			form.value1_ = cost;
			form.dialogId_ = dialogId;
			form.arg1_ = 1;
			return form;
		}

		// Not enough money: the goods can be bought with medals instead (result 1).
		public static SubForm MakeMoneyDialog(long price) {
			SubForm form = new SubForm(TYPE_DIALOG_MONEY);
			form.text_ = LT("お金が足りません");
			form.selectButtons_ = new string[] { LT("subform text 2"), LT("subform text 3") };
			form.value1_ = GetMedalPrice(price);
			return form;
		}

		// The medals standing for an amount of money (AppData.MONEY_MEDAL_RATE a medal), at
		// least one.
		public static int GetMedalPrice(long price) {
			// Rounds up. If MONEY_MEDAL_RATE were 100, 250 would cost 3 medals. Any price of 0
			// still costs 1.
			return (int)AppData.ClampMin((price + AppData.MONEY_MEDAL_RATE - 1) / AppData.MONEY_MEDAL_RATE, 1L);
		}

		// Not enough stamina: button 1 refills it with medals (item 450).
		public static SubForm MakeStaminaDialog() {
			SubForm form = new SubForm(TYPE_DIALOG_STAMINA);
			form.text_ = LT("subform text 4");
			form.selectButtons_ = new string[] { LT("subform text 2"), LT("subform text 5") };
			return form;
		}

		// Button 0 opens url in the browser.
		public static SubForm MakeInstallDialog(string text, string url) {
			SubForm form = new SubForm(TYPE_DIALOG_INSTALL);
			form.text_ = text;
			form.object_ = url;
			form.selectButtons_ = StringUtil.Split(LT(BUTTONSTR_HAI_IIE), "\t");
			return form;
		}

		//------------------------------
		// 生成 (会話・イベント・ニュース・待ち)
		//------------------------------
		// Talk number index of AppData.talks_.
		public static SubForm MakeTalkForm(int index, string args) {
			return MakeTalkForm(AppData.talks_[index], args);
		}

		// Talk data: speaker id, fallback id, talk type, next talk index, then the pages (tab
		// separated); <0>... are filled from args.
		public static SubForm MakeTalkForm(string talkData, string args) {
			AppData apdat = AppData.GetInstance();
			// args fill the <0>... marks before the text is split into fields, so an argument
			// holding a tab would add a field.
			string desc = apdat.Replace(talkData, args);
			string[] datas = StringUtil.Split(desc, "\t");
			SubForm form = new SubForm(0);
			form.talkArg_ = args;
			if (datas.Length < 4) {
				// Not talk data: the whole text is one page said by the character in slot 6.
				form.humanCharaIndex_ = AppData.ClampMin((int)apdat.save_.ints[6], 0);
				form.nextIndex_ = -1;
				form.textAry_ = new string[] { desc };
				return form;
			}
			// The speaker is the first of datas[0], datas[1] and save slot 6 that is not -1, and
			// otherwise character 0.
			int id = JInteger.ParseInt(datas[0]);
			if (id == -1) {
				id = JInteger.ParseInt(datas[1]);
			}
			if (id == -1) {
				id = (int)apdat.save_.ints[6];
			}
			if (id == -1) {
				id = 0;
			}
			form.humanCharaIndex_ = id;
			form.talkType_ = JInteger.ParseInt(datas[2]);
			// Ids from 1000 up turn talk types 99 and 0 into type 2, the same rule the character
			// overloads apply.
			if ((form.talkType_ == 99 || form.talkType_ == 0) && id >= 1000) {
				form.talkType_ = 2;
			}
			form.nextIndex_ = JInteger.ParseInt(datas[3]);
			// Example: "12\t-1\t0\t-1\tHi\tBye" gives speaker 12, type 0, next -1 and the pages
			// "Hi" and "Bye". With exactly four fields, the single page is empty.
			form.textAry_ = new string[AppData.ClampMin(datas.Length - 4, 1)];
			form.textAry_[0] = "";
			JSystem.Arraycopy(datas, 4, form.textAry_, 0, datas.Length - 4);
			return form;
		}

		// One text said by character chara (args fill <0>...).
		public static SubForm MakeTalkForm(int chara, string text, string args) {
			return MakeTalkForm(chara, new string[] { text }, args);
		}

		// Several pages said by character chara.
		public static SubForm MakeTalkForm(int chara, string[] texts, string args) {
			AppData apdat = AppData.GetInstance();
			SubForm form = new SubForm(0);
			// A negative speaker becomes character 0.
			form.humanCharaIndex_ = chara < 0 ? 0 : chara;
			form.talkType_ = chara >= 1000 ? 2 : 0;
			form.nextIndex_ = -1;
			form.talkArg_ = args;
			form.textAry_ = new string[texts.Length];
			for (int i = 0; i < texts.Length; i++) {
				form.textAry_[i] = apdat.Replace(texts[i], args);
			}
			return form;
		}

		// An event message: pages are tab separated, each "face&text".
		public static SubForm MakeEvent(string message, string args) {
			AppData apdat = AppData.GetInstance();
			string[] pages = StringUtil.Split(apdat.Replace(message, args), "\t");
			SubForm form = new SubForm(7);
			form.eventIds_ = new int[pages.Length];
			form.textAry_ = new string[pages.Length];
			for (int i = 0; i < pages.Length; i++) {
				// Only an '&' after the first character splits. "3&Hi" shows face 3 with "Hi",
				// while "&Hi" and "Hi" keep the whole text with face -1.
				int mark = pages[i].IndexOf('&');
				if (mark > 0) {
					form.eventIds_[i] = JInteger.ParseInt(pages[i].Substring(0, mark));
					form.textAry_[i] = pages[i].Substring(mark + 1);
				} else {
					form.eventIds_[i] = -1;
					form.textAry_[i] = pages[i];
				}
			}
			return form;
		}

		// News number index (AppData.newsTexts_), pages tab separated.
		public static SubForm MakeNews(int index, string args) {
			AppData apdat = AppData.GetInstance();
			SubForm form = new SubForm(11);
			form.value1_ = index;
			// value1_ keeps the news number; the pages come from apdat.newsTexts_ with args filled
			// in.
			form.textAry_ = StringUtil.Split(apdat.Replace(apdat.newsTexts_[index], args), "\t");
			form.pagesNum_ = form.textAry_.Length;
			return form;
		}

		// Waits frames frames (redrawing only) and closes.
		public static SubForm MakeWait(int frames) {
			SubForm form = new SubForm(12);
			// value1_ is the number of frames to wait.
			form.value1_ = frames;
			return form;
		}

		// waitArg 1: the screen behind is hidden while waiting.
		public static SubForm MakeWait(int frames, int waitArg) {
			SubForm form = MakeWait(frames);
			form.waitArg_ = waitArg;
			return form;
		}

		//------------------------------
		// 初期化 (種別ごと)
		//------------------------------
		private TextLayout MakeTextLayout(int width, int height) {
			// Layouts share one style (font size 10, line space 4, dark grey text); only the size
			// differs.
			TextLayout lay = new TextLayout(false, false);
			lay.SetSize(width, height);
			lay.SetFontSize(10);
			lay.SetLineSpace(4);
			lay.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			return lay;
		}

		// The item ids of a menu type.
		private int[] GetMenuItems(int type) {
			int[] items = type == 2 ? MENU_MAIN : type == 3 ? MENU_FACILITY : type == 4 ? MENU_SYSTEM
				: type == 5 ? MENU_SAVELOAD : type == 6 ? MENU_DATA : type == TYPE_COMPOSE_MENU ? MENU_COMPOSE
				: type == TYPE_CHARA_COMMAND_MENU ? MENU_CHARA_COMMAND : MENU_LOST_COMMAND;
			// The leader (chara_) is not laid off.
			if (type == TYPE_CHARA_COMMAND_MENU && chara_ != null && chara_ == apdat_.GetLeader()) {
				return Util.ArrayRemove(items, Util.Search(items, 27, 0, -1));
			}
			return Util.ArrayCopy(items);
		}

		// The members (ids) a character screen pages through.
		private void InitCharaList() {
			// Three tabs by default; tabs the caller set stay.
			if (tabs_ == null) {
				tabs_ = new int[] { 0, 1, 2 };
			}
			if (type_ == TYPE_USE_TOOL_CHARA && chara_ == null) {
				// The cafe pilot is the one seated (save slot 91).
				int seat = (int)apdat_.save_.ints[91];
				if (seat != -1) {
					chara_ = apdat_.characters_[seat];
				}
			}
			if (list1_ == null) {
				List<int> ids = new List<int>();
				// The candidate (16) and arena character pages take their characters from ary1_.
				// list1_ only holds a -1 per entry, so page counts and clamps still work. The
				// arena page starts page_ on chara_, found by reference.
				if (type_ == 16) {
					for (int i = 0; ary1_ != null && i < ary1_.Size(); i++) {
						ids.Add(-1);
					}
				} else if (type_ == TYPE_ARENA_CHARA_INFO) {
					for (int i = 0; ary1_ != null && i < ary1_.Size(); i++) {
						ids.Add(-1);
						if (ary1_.ElementAt(i) == (object)chara_) {
							page_ = i;
						}
					}
				} else if (type_ == TYPE_MERCENARY_EXPIRED || type_ == TYPE_PUPIL_SELECT || type_ == TYPE_PUPIL_DELETE
					|| (type_ == TYPE_USE_TOOL_CHARA && mode_ == 1)) {
					// These types show only the one character in chara_, if there is one.
					if (chara_ != null) {
						ids.Add(chara_.id_);
					}
				} else {
					for (int i = 0; i < apdat_.members_.Size(); i++) {
						Character c = (Character)apdat_.members_.ElementAt(i);
						// The general list is the members in order. Type 17 keeps mercenaries
						// only, and the job screen keeps those due a job change.
						if (type_ == 17 && !c.IsMercenary()) {
							continue;
						}
						if (type_ == TYPE_CHARA_JOB && !c.CheckJobChange()) {
							continue;
						}
						ids.Add(c.id_);
					}
				}
				list1_ = ids.ToArray();
				// page_ moves to chara_'s id when it is listed. The arena page is left out because
				// it chose its page by reference.
				if (chara_ != null && type_ != TYPE_ARENA_CHARA_INFO) {
					int find = Util.Search(list1_, chara_.id_, 0, -1);
					if (find != -1) {
						page_ = find;
					}
				}
			}
			// page_ stays in range; an empty list gives 0.
			page_ = AppData.Clamp(page_, 0, AppData.ClampMin(list1_.Length - 1, 0));
			// In tool mode 1 the effect rows are worked out once, without taking the tool (use
			// false).
			if (type_ == TYPE_USE_TOOL_CHARA && mode_ == 1 && qlist1_ == null && chara_ != null) {
				MakeToolEffect(false);
			}
		}

		// The rows the tool itemData_ gives chara_ (qlist1_ {kind, amount left, amount}); list2_
		// keeps the status before. With use the tool is taken from the stock.
		private void MakeToolEffect(bool use) {
			frame3_ = 0;
			if (use) {
				itemData_.AddStock(-1);
			}
			int[] work = itemData_.toolUseEffect_;
			int command = work[0];
			int value = work[1];
			List<int[]> rows = new List<int[]>();
			// Commands 0 to 5 raise that status by work[1], or, with a third value, by work[1]
			// plus Util.Random(work[2] - work[1] + 1). Command 6 fills energy to its maximum (kind
			// -1). Command 7 raises the aura level by work[1] but not past 9 (kind -2). Rows for 6
			// and 7 that would add nothing are left out.
			if (0 <= command && command <= 5) {
				if (2 < work.Length) {
					value = work[1] + Util.Random(work[2] - work[1] + 1);
				}
				rows.Add(new int[] { command, value, value });
			} else if (command == 6) {
				value = chara_.GetEnergyMax() - chara_.energy_;
				if (value > 0) {
					rows.Add(new int[] { -1, value, value });
				}
			} else if (command == 7) {
				value = AppData.ClampMax(value, 9 - chara_.auraLevel_);
				if (value > 0) {
					rows.Add(new int[] { -2, value, value });
				}
			}
			qlist1_ = rows.ToArray();
			// list2_ keeps statuses 0 to 7 as they were before the effect, for comparing
			// afterwards.
			list2_ = new int[8];
			for (int i = 0; i < list2_.Length; i++) {
				list2_[i] = chara_.GetStatus(i);
			}
		}

		// Plane pages: list1_ holds plane list ids (GetPlane).
		private void InitPlanePages() {
			if (tabs_ == null) {
				tabs_ = new int[] { 0, 1, 2 };
			}
			// scrollValue_ is the tab index here, kept within tabs_.
			scrollValue_ = AppData.Clamp(scrollValue_, 0, tabs_.Length - 1);
			if (list1_ == null) {
				List<int> ids = new List<int>();
				// Lost planes come from the caller's ary1_; planes found in no list (id -1) are
				// dropped.
				if (type_ == TYPE_LOST_PLANE && ary1_ != null) {
					for (int i = 0; i < ary1_.Size(); i++) {
						int id = GetPlaneListId((Airplane)ary1_.ElementAt(i));
						if (id != -1) {
							ids.Add(id);
						}
					}
				} else if (type_ == TYPE_SALE_PLANE_SELECT2 || type_ == TYPE_TRUNK_POP_SELECT) {
					for (int i = 0; i < apdat_.trunkAirplanes_.Size(); i++) {
						ids.Add(200 + i);
					}
				} else {
					for (int i = 0; i < apdat_.airplanes_.Size(); i++) {
						ids.Add(i);
					}
					if (type_ == 19) {
						// The crashed planes still to be salvaged follow the owned ones.
						for (int i = 0; i < apdat_.salvageAirplanes_.Size(); i++) {
							ids.Add(100 + i);
						}
					}
				}
				list1_ = ids.ToArray();
			}
			if (airplane_ != null) {
				// page_ moves to airplane_ when it is listed.
				int find = Util.Search(list1_, GetPlaneListId(airplane_), 0, -1);
				if (find != -1) {
					page_ = find;
				}
			}
			page_ = AppData.Clamp(page_, 0, AppData.ClampMin(list1_.Length - 1, 0));
			// One flag per row, made only once so the marks survive a second Init.
			if (selectList_ == null) {
				selectList_ = new bool[list1_.Length];
			}
		}

		// Plane lists: list1_ holds plane list ids, tabs_ the views.
		private void InitPlaneList() {
			if (tabs_ == null) {
				tabs_ = new int[] { 0, 1, 2 };
			}
			if (list1_ == null) {
				List<int> ids = new List<int>();
				if (type_ == 29) {
					// The first row takes the plane off.
					ids.Add(-1);
				}
				if (type_ == TYPE_TRUNK_POP_LIST) {
					for (int i = 0; i < apdat_.trunkAirplanes_.Size(); i++) {
						ids.Add(200 + i);
					}
				} else {
					for (int i = 0; i < apdat_.airplanes_.Size(); i++) {
						ids.Add(i);
					}
				}
				list1_ = ids.ToArray();
			}
			// Unlike the plane pages, the flags are made anew on every Init.
			selectList_ = new bool[list1_.Length];
			if (ary3_ == null) {
				ary3_ = new java.util.Vector();
			}
		}

		// Shops: aryList_ pages of goods (DataPack; type -1 is the sell row, type 7 value 1 the
		// lottery), list1_ the page names, list5_ the events run by the shop.
		private void InitShop() {
			if (chara_ == null) {
				// The clerk defaults to the character in save slot 6, or character 0 when the slot
				// is negative.
				chara_ = apdat_.characters_[(int)apdat_.save_.ints[6] < 0 ? 0 : (int)apdat_.save_.ints[6]];
			}
			if (list5_ == null) {
				list5_ = new int[] { -1, -1, -1, -1, -1, -1 };
			}
			// An existing goods list is kept, so a shop initialised again keeps its pages and sold
			// rows.
			if (aryList_ != null) {
				return;
			}
			java.util.Vector goods = new java.util.Vector();
			if (type_ == 21) {
				// The merchant (21) lists apdat_.shopGoods_ itself, the same Vector DelShopGoods
				// takes sold goods from.
				goods = apdat_.shopGoods_;
			} else if (type_ == TYPE_PAWN_SHOP) {
				// The pawn shop lists the items in stock and every part, each marked on sale
				// (option 1).
				for (int i = 0; i < apdat_.items_.Length; i++) {
					Item item = apdat_.items_[i];
					if (item != null && item.GetStock() > 0L) {
						goods.AddElement(new DataPack(item).SetOption(1));
					}
				}
				for (int i = 0; i < apdat_.parts_.Size(); i++) {
					Parts parts = (Parts)apdat_.parts_.ElementAt(i);
					if (parts != null) {
						goods.AddElement(new DataPack(parts).SetOption(1));
					}
				}
			} else if (type_ == TYPE_TOWN_SHOP) {
				if (town_ != null) {
					town_.UpdateSaleItems();
				}
				// opt_ {on sale, the town's goods row}: goods out of stock stay listed, locked.
				for (int i = 0; town_ != null && i < town_.items_.Length; i++) {
					DataPack pack = apdat_.UnpackElements(town_.items_[i][TownData.ITEMP_ITEMID]);
					goods.AddElement(pack.SetOption(town_.salesNum_[i] > 0 ? 1 : 0, i));
				}
			} else if (type_ == TYPE_PLANE_SHOP) {
				// Plane, weapon and item shops list the data marked shopSale_, each wrapped in a
				// new instance. The plane and weapon shops also end with DataPack(1).
				for (int i = 0; i < apdat_.airplaneData_.Length; i++) {
					AirplaneData plane = apdat_.airplaneData_[i];
					if (plane != null && plane.shopSale_) {
						goods.AddElement(new DataPack(new Airplane(plane)).SetOption(1));
					}
				}
				goods.AddElement(new DataPack(1).SetOption(1));
			} else if (type_ == TYPE_WEAPON_SHOP) {
				for (int i = 0; i < apdat_.partsData_.Length; i++) {
					PartsData parts = apdat_.partsData_[i];
					if (parts != null && parts.shopSale_) {
						goods.AddElement(new DataPack(new Parts(parts)).SetOption(1));
					}
				}
				goods.AddElement(new DataPack(1).SetOption(1));
			} else {
				for (int i = 0; i < apdat_.itemData_.Length; i++) {
					ItemData item = apdat_.itemData_[i];
					if (item != null && item.shopSale_) {
						goods.AddElement(new DataPack(new Item(item)).SetOption(1));
					}
				}
			}
			// Every shop except the merchant, the pawn shop and the town shop ends with the sell
			// row (type -1).
			if (type_ != 21 && type_ != TYPE_PAWN_SHOP && type_ != TYPE_TOWN_SHOP) {
				DataPack sell = new DataPack();
				sell.type_ = -1;
				goods.AddElement(sell);
			}
			// A shop has a single page, named 0.
			aryList_ = new java.util.Vector[] { goods };
			list1_ = new int[] { 0 };
		}

		// Parts tables: ary1_ pages of { name, Vector of Parts } (null is the row that takes the
		// part off), chosen with ControlPartsTable.
		private void InitPartsTable() {
			ary1_ = new java.util.Vector();
			java.util.Vector all = new java.util.Vector();
			// The fitting screens (24 and 25) start with the take-off row. 24 lists parts, 25
			// arms, the compose screen parts that have levels, and the others every part.
			if (type_ == 24 || type_ == 25) {
				all.AddElement(null);
			}
			for (int i = 0; i < apdat_.parts_.Size(); i++) {
				Parts parts = (Parts)apdat_.parts_.ElementAt(i);
				if (parts == null) {
					continue;
				}
				if (type_ == 24 && !parts.IsParts()) {
					continue;
				}
				if (type_ == 25 && !parts.IsArms()) {
					continue;
				}
				if (type_ == TYPE_COMPOSE_PARTS_SELECT && !parts.HasLevel()) {
					continue;
				}
				all.AddElement(parts);
			}
			ary1_.AddElement(new object[] { LT("subform text 6"), all });
			if (parts_ != null) {
				// select_ starts on parts_ when it is listed; IndexOf gives -1 otherwise, which is
				// clamped to 0.
				select_ = AppData.ClampMin(all.IndexOf(parts_), 0);
			}
		}

		// Field lists: qlist1_[page] the area ids (-1 the arena row, once the arena is open).
		private void InitFieldList() {
			List<int> normal = new List<int>();
			List<int> challenge = new List<int>();
			for (int i = 0; i < apdat_.areaData_.Length; i++) {
				AreaData area = apdat_.areaData_[i];
				// Areas with state 0 are not shown yet.
				if (area == null || area.state_ == 0) {
					continue;
				}
				if (area.IsChallenge()) {
					challenge.Add(area.id_);
				} else {
					normal.Add(area.id_);
				}
			}
			if (type_ == 26 && apdat_.Check(AppData.FLAG_ARENA)) {
				challenge.Add(-1);
			}
			// Type 26 gets a second page of challenge areas (and the arena row) only when that
			// page has something on it.
			if (type_ == 26 && challenge.Count > 0) {
				qlist1_ = new int[][] { normal.ToArray(), challenge.ToArray() };
			} else {
				qlist1_ = new int[][] { normal.ToArray() };
			}
		}

		// Stage lists of area_: list1_ the stage ids, clist1_ the map marks, and for the
		// challenge the levels (clist2_[page][level] {level}) with list3_[page] chosen.
		private void InitStageList() {
			List<int> ids = new List<int>();
			for (int i = 0; i < apdat_.stageData_.Length; i++) {
				StageData stage = apdat_.stageData_[i];
				// Stages belong to area_ by reference; stages with state 0 are hidden.
				if (stage == null || stage.state_ == 0 || stage.GetArea() != area_) {
					continue;
				}
				ids.Add(stage.id_);
			}
			list1_ = ids.ToArray();
			clist1_ = new int[list1_.Length][];
			clist2_ = new int[list1_.Length][][];
			list3_ = new int[list1_.Length];
			// The challenge levels run from 0 up to the value in save slot SAVEI_CHALLENGE_STAGE,
			// with at least level 0. Example: a slot value of 2 gives three levels {0}, {1}, {2},
			// and list3_ starts on level 2, the highest.
			int levels = AppData.ClampMin((int)apdat_.save_.ints[AppData.SAVEI_CHALLENGE_STAGE] + 1, 1);
			for (int i = 0; i < list1_.Length; i++) {
				// The map marks start empty for every stage.
				clist1_[i] = new int[0];
				clist2_[i] = new int[levels][];
				for (int j = 0; j < levels; j++) {
					clist2_[i][j] = new int[] { j };
				}
				list3_[i] = levels - 1;
			}
			resEvents_ = new ResourceManager[0];
		}

		// Quests: aryList_ {accepted, offered, done}.
		private void InitQuestList() {
			aryList_ = new java.util.Vector[] { new java.util.Vector(), new java.util.Vector(), new java.util.Vector() };
			for (int i = 0; i < apdat_.questList_.Size(); i++) {
				Quest quest = (Quest)apdat_.questList_.ElementAt(i);
				// Quests with state 0 go to the offered page (1) and all others to the accepted
				// page (0). Quest data already cleared fill the done page (2).
				aryList_[quest.state_ == 0 ? 1 : 0].AddElement(quest);
			}
			foreach (QuestData data in apdat_.questData_) {
				if (data != null && data.state_ == QuestData.STATE_CLEAR) {
					aryList_[2].AddElement(data);
				}
			}
		}

		// Items a reinforce slot can take: qlist1_ one page of item indexes (-1 clears).
		private void InitReinforceItems() {
			List<int> ids = new List<int>();
			// The clear row comes first, then the caller's candidate item indexes from list1_.
			ids.Add(-1);
			for (int i = 0; list1_ != null && i < list1_.Length; i++) {
				ids.Add(list1_[i]);
			}
			qlist1_ = new int[][] { ids.ToArray() };
		}

		// Reinforcing parts_: qlist1_[slot] {item index, recycled flag, changed}, list1_ the
		// stock per item index; ary1_ and ary2_ record what was taken off.
		private void InitReinforce() {
			// GetSpeck(11) is the slot count. Slots past reinforceSlot_, or without an item, start
			// empty. Fitted items are looked up by id and quality and marked 1 in the second
			// column.
			int size = parts_.GetSpeck(11);
			qlist1_ = new int[size][];
			for (int i = 0; i < size; i++) {
				int item = -1;
				if (i < parts_.reinforceSlot_.Length && parts_.reinforceSlot_[i].itemId_ != -1) {
					item = apdat_.GetItemIndex(parts_.reinforceSlot_[i].itemId_, parts_.reinforceSlot_[i].quality_);
				}
				qlist1_[i] = new int[] { item, item == -1 ? 0 : 1, 0 };
			}
			// list1_ copies each item's stock, so picking items changes only this copy until the
			// confirm.
			list1_ = new int[apdat_.items_.Length];
			for (int i = 0; i < apdat_.items_.Length; i++) {
				if (apdat_.items_[i] != null) {
					list1_[i] = (int)apdat_.items_[i].GetStock();
				}
			}
			ary1_ = new java.util.Vector();
			ary2_ = new java.util.Vector();
			// value1_ starts with the points in save slot 15, the same slot the powerup plan
			// spends from.
			value1_ = (int)apdat_.save_.ints[15];
			if (floor_ == null) {
				floor_ = apdat_.hangar_.GetIdleFloor(2);
			}
		}

		// The reinforce animation: task_ the steps, qlist2_ the specs {shown, target},
		// aryList_[slot] {effects, changes, change timers}. The finished lab task on floor_ gives
		// the steps: its cleared slots (task 100, qlist1_[slot][0] the item taken out) and its
		// filled ones (task 148, qlist1_[slot][1] the item put in); a plane gets its new parts at
		// once.
		private void InitReinforceExec() {
			java.util.Vector packs = floor_ == null ? new java.util.Vector() : floor_.laboTask_.insertData_;
			if (airplane_ != null) {
				qlist2_ = new int[12][];
				// For a plane, the specs are taken before the waiting parts are fitted, and the
				// specs after fitting become the targets.
				for (int i = 0; i < qlist2_.Length; i++) {
					qlist2_[i] = new int[] { airplane_.GetSpeck(i), 0 };
				}
				for (int i = 0; i < packs.Size(); i++) {
					DataPack pack = (DataPack)packs.ElementAt(i);
					airplane_.Equip(pack.GetParts(), 0, pack.opt_[0]);
				}
				// The waiting parts are removed once fitted, so a second Init does not fit them
				// again.
				packs.RemoveAllElements();
				for (int i = 0; i < qlist2_.Length; i++) {
					qlist2_[i][1] = airplane_.GetSpeck(i);
				}
				task_ = new java.util.Vector();
				task_.AddElement(new int[] { 1, 0 });
				task_.AddElement(new int[] { 2, 0 });
				aryList_ = new java.util.Vector[0];
				list1_ = new int[4];
				ary1_ = new java.util.Vector();
				return;
			}
			if (task_ == null) {
				task_ = new java.util.Vector();
				// Step {0, 0, value1_} comes first, with value1_ as the caller left it.
				task_.AddElement(new int[] { 0, 0, value1_ });
				qlist1_ = new int[parts_.reinforceSlot_.Length][];
				// The cleared-slot step starts as {100, 0}, so more than two entries means at
				// least one slot was cleared. It is then inserted right after the first step.
				List<int> cleared = new List<int> { 100, 0 };
				for (int i = 0; i < qlist1_.Length; i++) {
					qlist1_[i] = new int[] { apdat_.GetItemIndex(parts_.reinforceSlot_[i].itemId_, parts_.reinforceSlot_[i].quality_), -1 };
				}
				for (int i = 0; i < packs.Size(); i++) {
					DataPack pack = (DataPack)packs.ElementAt(i);
					if (pack.GetItem() == null) {
						cleared.Add(pack.GetInteger().IntValue());
					} else {
						qlist1_[pack.opt_[0]][1] = pack.GetItem().id_;
						task_.AddElement(new int[] { 148, 0, pack.opt_[0] });
					}
				}
				if (cleared.Count > 2) {
					task_.InsertElementAt(cleared.ToArray(), 1);
				}
				// Every run ends with steps 1 and 2.
				task_.AddElement(new int[] { 1, 0 });
				task_.AddElement(new int[] { 2, 0 });
			}
			qlist2_ = new int[12][];
			for (int i = 0; i < qlist2_.Length; i++) {
				// For reinforced parts the shown and target specs start equal.
				qlist2_[i] = new int[] { parts_.GetSpeck(i), parts_.GetSpeck(i) };
			}
			aryList_ = new java.util.Vector[parts_.reinforceSlot_.Length];
			for (int i = 0; i < aryList_.Length; i++) {
				aryList_[i] = new java.util.Vector();
				// Each slot's row holds a copy of its current reinforce effects, then two nulls
				// for changes not made yet.
				aryList_[i].AddElement(Util.ArrayCopy(parts_.GetReinforce(parts_.reinforceSlot_[i])));
				aryList_[i].AddElement(null);
				aryList_[i].AddElement(null);
			}
			list1_ = new int[4];
			ary1_ = new java.util.Vector();
		}

		// Skills chara_ can set in a slot: list1_ skill ids (-1 takes it off).
		private void InitSkillEquip() {
			List<int> ids = new List<int>();
			ids.Add(-1);
			for (int i = 0; i < chara_.skillLevel_.Length; i++) {
				if (chara_.skillLevel_[i] <= 0) {
					continue;
				}
				SkillData skill = apdat_.skillData_[i];
				// Only learned skills (level above 0) of skill type 1 can be set. select_ starts
				// on skill_, or on the take-off row.
				if (skill != null && skill.GetSkillType() == 1) {
					ids.Add(i);
				}
			}
			list1_ = ids.ToArray();
			if (skill_ != null) {
				select_ = AppData.ClampMin(Util.Search(list1_, skill_.id_, 0, -1), 0);
			}
		}

		// Skills chara_ can learn: qlist1_ one page of skill ids.
		private void InitSkillLearn() {
			List<int> ids = new List<int>();
			for (int i = 0; i < chara_.skillLevelMax_.Length; i++) {
				// Skills with a maximum level above 0 can be learned. With none, the page holds a
				// single -1 row.
				if (chara_.skillLevelMax_[i] > 0 && apdat_.skillData_[i] != null) {
					ids.Add(i);
				}
			}
			if (ids.Count == 0) {
				ids.Add(-1);
			}
			qlist1_ = new int[][] { ids.ToArray() };
		}

		// Skills (or for the inventory the command items) fighter_ can use now: list1_ skill ids.
		private void InitSkillSelect() {
			List<int> ids = new List<int>();
			if (type_ == TYPE_USE_INVENTORY_SELECT) {
				for (int i = 0; apdat_.advInventory_ != null && i < apdat_.advInventory_.Length; i++) {
					ItemData item = apdat_.advInventory_[i];
					// The skill a command item runs is the first value of its data.
					ids.Add(item == null || item.data_ == null || item.data_.Length == 0 ? -1 : item.data_[0][0]);
				}
			} else {
				// The pilot's equipped skills in slot order, with empty slots left out; with none,
				// the list holds -1.
				Character pilot = fighter_.pilot_;
				for (int i = 0; i < pilot.equipSkill_.Length; i++) {
					if (pilot.equipSkill_[i] != -1) {
						ids.Add(pilot.equipSkill_[i]);
					}
				}
			}
			if (ids.Count == 0) {
				ids.Add(-1);
			}
			list1_ = ids.ToArray();
		}

		// The arms of fighter_: qlist1_ {arms slot, usable (1) or why not (0, -1, -2)}.
		private void InitArmsSelect() {
			// The arms are the plane's second parts group (parts_[1]). Empty slots are skipped,
			// and no arm at all gives one row {-1, 0}.
			Parts[] arms = fighter_.airplane_.parts_[1];
			List<int[]> rows = new List<int[]>();
			for (int i = 0; i < arms.Length; i++) {
				if (arms[i] == null) {
					continue;
				}
				// An arm is usable (1) when it reaches at least one target, 0 otherwise.
				BattleTarget[][] map = apdat_.MakeTargetMap(fighter_.unit_, skill_, arms[i], -1, itemData_);
				int usable = 0;
				for (int x = 0; x < map.Length && usable == 0; x++) {
					for (int y = 0; y < map[x].Length; y++) {
						if (map[x][y].units_.Size() > 0) {
							usable = 1;
							break;
						}
					}
				}
				rows.Add(new int[] { i, usable });
			}
			if (rows.Count == 0) {
				rows.Add(new int[] { -1, 0 });
			}
			qlist1_ = rows.ToArray();
			// parts_ is cleared after the maps were made, so no arm counts as chosen until a row
			// is picked.
			parts_ = null;
		}

		// The special training animation: list1_ {scroll, chara x, target x, gain, counted,
		// bubble, bubble frame, result}, list2_ {body, frame, -, target seb, target frame},
		// qlist1_[status] {-, effect frame, -, bounce}, qlist2_[status] icon positions.
		private void InitPowerupExec() {
			list1_ = new int[] { 0, -60, 60, 0, 0, -1, 0, 0 };
			list2_ = new int[] { 3, 0, 0, 0, 0 };
			qlist1_ = JTool.MakeArray<int[][]>(new int[] { chara_.status_.Length, 4 });
			qlist2_ = JTool.MakeArray<int[][]>(new int[] { chara_.status_.Length + 1, 2 });
			ary1_ = new java.util.Vector();
			// list3_ normally comes from the plan (points per status). Without it the training
			// raises nothing.
			if (list3_ == null) {
				list3_ = new int[chara_.status_.Length];
			}
		}

		// Lunches to take: list1_ item ids (-1 is cancel).
		private void InitLunchSelect() {
			List<int> ids = new List<int>();
			for (int i = 0; i < apdat_.itemData_.Length; i++) {
				ItemData item = apdat_.itemData_[i];
				// Lunches are items of category 8 whose state is not 0. select_ starts on the
				// lunch in itemData_, or on row 0.
				if (item != null && item.category_ == 8 && item.state_ != 0) {
					ids.Add(item.id_);
				}
			}
			ids.Add(-1);
			list1_ = ids.ToArray();
			if (itemData_ != null) {
				select_ = AppData.ClampMin(Util.Search(list1_, itemData_.id_, 0, -1), 0);
			}
		}

		// Departure planning: qlist1_[slot] {character index, plane index}, the command items in
		// adventureInventory_ {item index, 0 own / 1 to buy}.
		private void InitPlan() {
			// Slots: 4 for the arena, 3 for an adventure, 2 in a challenge area.
			int slots = type_ == TYPE_ARENA_PLAN ? 4 : 3;
			if (area_ != null && area_.IsChallenge()) {
				slots = 2;
			}
			if (qlist1_ == null) {
				qlist1_ = JTool.MakeArray<int[][]>(new int[] { slots, 2 });
				// Every cell starts at -1. The current battle team then fills slot i with its
				// character id and plane index, or -1 without a plane.
				Util.ArrayInit(qlist1_, -1);
				for (int i = 0; i < slots && i < apdat_.battleTeam_.Length; i++) {
					if (apdat_.battleTeam_[i] == null) {
						continue;
					}
					qlist1_[i][0] = apdat_.battleTeam_[i].id_;
					Airplane plane = apdat_.battleTeam_[i].plane_;
					qlist1_[i][1] = plane == null ? -1 : apdat_.airplanes_.IndexOf(plane);
				}
			}
			// qlist3_ has one {0, 0} row per slot.
			qlist3_ = JTool.MakeArray<int[][]>(new int[] { qlist1_.Length, 2 });
			enableInventory_ = type_ == TYPE_ADVENTURE_PLAN || apdat_.Check(0x20000L);
			if (adventureInventory_ == null) {
				int size = 3;
				adventureInventory_ = JTool.MakeArray<int[][]>(new int[] { size, 2 });
				for (int i = 0; i < size; i++) {
					int id = apdat_.advInventoryRecord_ != null && i < apdat_.advInventoryRecord_.Length ? apdat_.advInventoryRecord_[i] : -1;
					adventureInventory_[i][0] = id;
					adventureInventory_[i][1] = 0;
					// An item remembered from the last departure but out of stock is marked 1, to
					// be bought.
					if (id != -1 && apdat_.itemData_[id].GetStock() <= 0L) {
						adventureInventory_[i][1] = 1;
					}
				}
			}
			if (itemData_ == null) {
				itemData_ = apdat_.GetUsingLunch();
			}
			// The cursor starts at kind 3, the departure button.
			selects_ = new int[] { 0, 3 };
		}

		// The login news text: today's date and the game's notice of the day.
		private string GetLoginNewsText() {
			// The date is list1_'s first three values joined by '/', when the caller set them, and
			// otherwise empty.
			string date = list1_ != null && list1_.Length >= 3 ? list1_[0] + "/" + list1_[1] + "/" + list1_[2] : "";
			return LT("subform text 7 <0>", date);
		}

		// Lotteries: qlist1_[row][col] lottery ids shown in a grid.
		private void InitLotterySelect() {
			List<int> ids = new List<int>();
			for (int i = 0; i < apdat_.lotData_.Length; i++) {
				if (apdat_.lotData_[i] != null) {
					ids.Add(i);
				}
			}
			if (ids.Count == 0) {
				// Without any lottery data the grid still shows lottery 0.
				ids.Add(0);
			}
			qlist1_ = new int[][] { ids.ToArray() };
			frame_ = 0;
			valueL1_ = 0L;
		}

		// A lottery: qlist1_[prize] {prize index, fetched}, qlist3_ the ways to pay {kind,
		// count}, list2_ the prizes drawn, list1_ the machine counters.
		private void InitLottery() {
			int prizes = 8;
			qlist1_ = JTool.MakeArray<int[][]>(new int[] { prizes, 2 });
			for (int i = 0; i < prizes; i++) {
				qlist1_[i][0] = i;
			}
			// Three ways to pay, one unit each; selects_[0] starts at 1.
			qlist3_ = new int[][] { new int[] { 0, 1 }, new int[] { 1, 1 }, new int[] { 2, 1 } };
			// Paid with the lottery's tickets while there are some, else points, else medals.
			bool ticket = lot_.GetTicket() != null && lot_.GetTicket().GetStock() > 0L;
			selects_ = new int[] { 1, ticket ? 2 : lot_.GetPointCost() > 0 ? 0 : 1 };
			list2_ = new int[3];
			list1_ = new int[4];
			ary1_ = new java.util.Vector();
			ary2_ = new java.util.Vector();
			ary3_ = new java.util.Vector();
			th_ = null;
		}

		// Items that can be analysed, one page: qlist1_[0] item indexes.
		private void InitAnalyzeItems() {
			List<int> ids = new List<int>();
			for (int i = 0; i < apdat_.items_.Length; i++) {
				Item item = apdat_.items_[i];
				if (item == null || item.GetStock() <= 0L || item.GetData().analyzed_) {
					continue;
				}
				// Items already on the table (list2_) are left out, so one item is not placed
				// twice.
				if (list2_ != null && Util.Search(list2_, i, 0, -1) != -1) {
					continue;
				}
				ids.Add(i);
			}
			if (ids.Count == 0) {
				ids.Add(-1);
			}
			qlist1_ = new int[][] { ids.ToArray() };
		}

		// The team pages; page 2 the decorations in a grid of 4 columns.
		private void InitTeamInfo() {
			List<int> ids = new List<int>();
			for (int i = 0; i < apdat_.decorationData_.Length; i++) {
				if (apdat_.decorationData_[i] != null && apdat_.decorationData_[i].acquireRank_ > 0) {
					ids.Add(i);
				}
			}
			// Example: 9 decorations make 3 rows of 4, and the last row holds one id and three -1.
			int rows = AppData.ClampMin((ids.Count + 3) / 4, 1);
			qlist1_ = JTool.MakeArray<int[][]>(new int[] { rows, 4 });
			Util.ArrayInit(qlist1_, -1);
			for (int i = 0; i < ids.Count; i++) {
				qlist1_[i / 4][i % 4] = ids[i];
			}
		}

		// Technologies by page: qlist1_[page] technology ids.
		private void InitTechnologyList() {
			List<int> ids = new List<int>();
			for (int i = 0; i < apdat_.technologyData_.Length; i++) {
				TechnologyData tech = apdat_.technologyData_[i];
				if (tech != null && tech.state_ != 0) {
					ids.Add(i);
				}
			}
			if (ids.Count == 0) {
				ids.Add(-1);
			}
			qlist1_ = new int[][] { ids.ToArray() };
			// An idle floor of kind 3 is taken for the work unless the caller set one.
			if (floor_ == null) {
				floor_ = apdat_.hangar_.GetIdleFloor(3);
			}
		}

		// Belongings: ary1_ pages { name, Vector of DataPack }.
		private void InitBelongings() {
			ary1_ = new java.util.Vector();
			java.util.Vector items = new java.util.Vector();
			java.util.Vector parts = new java.util.Vector();
			for (int i = 0; i < apdat_.items_.Length; i++) {
				Item item = apdat_.items_[i];
				// Items need stock and a data state other than 0; every part is listed.
				if (item != null && item.GetData().state_ != 0 && item.GetStock() > 0L) {
					items.AddElement(new DataPack(item));
				}
			}
			for (int i = 0; i < apdat_.parts_.Size(); i++) {
				Parts p = (Parts)apdat_.parts_.ElementAt(i);
				if (p != null) {
					parts.AddElement(new DataPack(p));
				}
			}
			ary1_.AddElement(new object[] { LT("subform text 8"), items });
			ary1_.AddElement(new object[] { LT("subform text 9"), parts });
		}

		// Emblem categories: qlist1_ rows of 2 emblem ids (-1 clears).
		private void InitEmblemSelect() {
			int count = apdat_.emblemData_.Length;
			int rows = AppData.ClampMin((count + 2) / 2, 1);
			qlist1_ = JTool.MakeArray<int[][]>(new int[] { rows, 2 });
			Util.ArrayInit(qlist1_, -1);
			for (int i = 0; i < count; i++) {
				// Cell 0 of row 0 stays -1 (clear), and emblem i goes to cell i + 1. Example: 3
				// emblems make (3 + 2) / 2 = 2 rows, [-1, 0] and [1, 2]. 4 emblems make 3 rows,
				// the last [3, -1].
				qlist1_[(i + 1) / 2][(i + 1) % 2] = i;
			}
			mode_ = 0;
		}

		// Login bonus: ary1_ the packs to receive (opt_[0] the amount).
		private void InitLoginBonus() {
			// Built once; a later Init keeps the packs already made.
			if (ary1_ != null) {
				return;
			}
			// As the payout reads them: the money, points and medals of pupilLoginInfo_[2..4] as
			// the items 0, 10 and 20, then the gifts {item, count}, each with its amount in opt_[0].
			ary1_ = new java.util.Vector();
			int[] ids = { 0, 10, 20 };
			for (int i = 0; i < ids.Length; i++) {
				if (apdat_.pupilLoginInfo_[2 + i] > 0) {
					ary1_.AddElement(new DataPack(apdat_.itemData_[ids[i]]).SetOption(apdat_.pupilLoginInfo_[2 + i]));
				}
			}
			for (int i = 0; i < apdat_.pupilLoginItems_.Size(); i++) {
				int[] item = (int[])apdat_.pupilLoginItems_.ElementAt(i);
				ary1_.AddElement(new DataPack(apdat_.itemData_[item[0]]).SetOption(item[1]));
			}
		}

		// The adventure result rows (qlist2_): 0 turns, 1 rank points, 2 achievement, 3 money;
		// {shown, to add, -, step, -, frames, prize timer}.
		private void InitAdventureResult() {
			if (qlist2_ != null) {
				return;
			}
			Field field = apdat_.field_;
			// The field pushes this screen with its party only: the stage and area are the field's.
			if (stage_ == null && field != null) {
				stage_ = field.stage_;
				area_ = field.data_;
			}
			// Without a field there are 0 turns; without a stage the points, achievement and money
			// are 0.
			int turn = field == null ? 0 : field.turn_;
			int point = stage_ == null ? 0 : StageData.GetPrizeClearPoint(stage_.GetLevel());
			int achieve = stage_ == null ? 0 : stage_.CalcAchieveRatio();
			int money = stage_ == null ? 0 : StageData.GetPrizeClearMoney(stage_.GetLevel());
			int[] values = { turn, point, achieve, money };
			int[] starts = { 0, (int)apdat_.save_.ints[40], stage_ == null ? 0 : stage_.achieveRatio_, 0 };
			qlist2_ = new int[4][];
			for (int i = 0; i < 4; i++) {
				// The achievement row adds only the gain over the stage's old ratio, never below
				// 0; the other rows add their whole value. The step is a twentieth of the amount,
				// at least 1, so the count-up takes about 20 steps. Example: money 500 steps by
				// 25.
				int add = i == 2 ? AppData.ClampMin(values[i] - starts[i], 0) : values[i];
				qlist2_[i] = new int[] { i == 0 ? 0 : starts[i], add, 0, AppData.ClampMin(add / 20, 1), 0, 0, 0 };
			}
			// select_ -1 leaves no row chosen.
			select_ = -1;
		}

		// The one-list screens: list1_ the ids the rows stand for.
		private void InitChoiceList() {
			List<int> ids = new List<int>();
			if (type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE) {
				// The attribute choice keeps the list1_ its caller gave.
				return;
			} else if (type_ == TYPE_CHOOSE_PARTS_SE) {
				for (int i = 0; qlist1_ != null && i < qlist1_.Length; i++) {
					ids.Add(i);
				}
			} else if (type_ == TYPE_PAINT_COLOR) {
				int patterns = airplane_.GetData().colorPattern_;
				// The colour rows run from 0 to colorPattern_ inclusive, one more than its value.
				for (int i = 0; i <= patterns; i++) {
					ids.Add(i);
				}
			} else if (type_ == TYPE_USE_TOOL_SELECT) {
				for (int i = 0; i < apdat_.itemData_.Length; i++) {
					ItemData item = apdat_.itemData_[i];
					// Tools in stock whose first use effect is not -1.
					if (item != null && item.GetStock() > 0L && item.toolUseEffect_[0] != -1) {
						ids.Add(i);
					}
				}
			} else if (type_ == TYPE_FLOOR_INFO) {
				for (int i = 0; ary1_ != null && i < ary1_.Size(); i++) {
					ids.Add(i);
				}
			} else if (type_ == TYPE_FLOOR_EDIT) {
				for (int i = 0; i < apdat_.floorData_.Length; i++) {
					FloorData floor = apdat_.floorData_[i];
					// A unique floor is offered only while one is left (haveNum_).
					if (floor != null && floor.state_ != 0 && (!floor.IsUnique() || floor.haveNum_ > 0)) {
						ids.Add(i);
					}
				}
			} else if (type_ == TYPE_CREATE_PUPIL) {
				for (int i = 0; i < apdat_.jobData_.Length; i++) {
					// A new pupil can take only jobs that cost nothing.
					if (apdat_.jobData_[i] != null && apdat_.jobData_[i].cost_ <= 0) {
						ids.Add(i);
					}
				}
			} else if (type_ == TYPE_TRAINING) {
				for (int i = 0; i < apdat_.trainingData_.Length; i++) {
					if (apdat_.trainingData_[i] != null && apdat_.trainingData_[i].state_ != 0) {
						ids.Add(i);
					}
				}
			} else if (type_ == TYPE_ATTRIBUTE_CHART) {
				// Attribute 0 is left out.
				for (int i = 1; i < apdat_.attributeData_.Length; i++) {
					ids.Add(i);
				}
			} else if (type_ == TYPE_AIRPLANE_BOOKLIST) {
				for (int i = 0; i < apdat_.airplaneData_.Length; i++) {
					if (apdat_.airplaneData_[i] != null) {
						ids.Add(i);
					}
				}
			} else if (type_ == TYPE_CREATURE_LIST) {
				for (int i = 0; i < apdat_.creatureData_.Length; i++) {
					if (apdat_.creatureData_[i] != null) {
						ids.Add(i);
					}
				}
			} else if (type_ == TYPE_SE_BOOK) {
				for (int i = 0; i < apdat_.specialEffectData_.Length; i++) {
					if (apdat_.specialEffectData_[i] != null) {
						ids.Add(i);
					}
				}
			} else if (type_ == TYPE_TOWN_INFO) {
				for (int i = 0; i < apdat_.townData_.Length; i++) {
					TownData town = apdat_.townData_[i];
					if (town != null && town.state_ == 1) {
						ids.Add(i);
						// page_ moves to town_ among the towns with state 1.
						if (town == town_) {
							page_ = ids.Count - 1;
						}
					}
				}
			} else if (type_ == TYPE_COMPOSE_MATERIAL) {
				// ary1_ the materials: the other planes (or parts) not at work, and the items that
				// can be composed.
				ary1_ = new java.util.Vector();
				java.util.Vector others = airplane_ != null ? apdat_.airplanes_ : apdat_.parts_;
				for (int i = 0; i < others.Size(); i++) {
					object o = others.ElementAt(i);
					// The materials leave out the target itself and any plane or part at a
					// workshop.
					if (o != (object)airplane_ && o != (object)parts_ && Airplane.SearchWorkshop(o) == null) {
						ary1_.AddElement(o is Airplane ? new DataPack((Airplane)o) : new DataPack((Parts)o));
					}
				}
				for (int i = 0; i < apdat_.items_.Length; i++) {
					Item item = apdat_.items_[i];
					if (item != null && item.GetStock() > 0L && item.GetData().composeDurability_ != -1) {
						ary1_.AddElement(new DataPack(item));
					}
				}
				for (int i = 0; i < ary1_.Size(); i++) {
					ids.Add(i);
				}
			} else if (type_ == TYPE_LOBBY) {
				for (int i = 0; lobbyList_ != null && i < lobbyList_.Length; i++) {
					ids.Add(i);
				}
			} else if (type_ == TYPE_TRIAL_LIST) {
				// The medal man starts the week's trials when they are offered (lngs[34] 0).
				if (apdat_.save_.lngs[34] == 0) {
					apdat_.StartTrialEvents();
				}
				for (int i = 0; i < apdat_.trialEvents_.Length; i++) {
					if (apdat_.trialEvents_[i] != null) {
						ids.Add(i);
					}
				}
			}
			list1_ = ids.ToArray();
		}

		//------------------------------
		// メニュー
		//------------------------------
		// The menus (and command menus), which AppData.RemoveAllMenuForms closes together.
		public bool IsMenu() {
			return type_ == 2 || type_ == 3 || type_ == 4 || type_ == 5 || type_ == 6 || type_ == TYPE_COMPOSE_MENU
				|| type_ == TYPE_CHARA_COMMAND_MENU || type_ == TYPE_LOST_COMMAND_MENU || type_ == TYPE_PLANE_SORT_MENU;
		}

		// What the screen under this form shows: {menu, x, y, type, hangar info}; config[4] is 1
		// for the plane screens, which show the hangar capacity.
		public int[] GetConfig() {
			bool hangar = type_ == 19 || type_ == 28 || type_ == 29 || type_ == TYPE_SALEPLANE_LIST
				|| type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST || type_ == TYPE_SALE_PLANE_SELECT
				|| type_ == TYPE_SALE_PLANE_SELECT2 || type_ == TYPE_BUY_PLANE_SELECT || type_ == TYPE_PLANE_SHOP
				|| type_ == TYPE_LOST_PLANE;
			return new int[] { IsMenu() ? 1 : 0, x_, y_, type_, hangar ? 1 : 0 };
		}

		// The cursor of a menu: up and down move over list1_, confirm gives {item id, state}
		// (see GetMenuState), back closes the menu. Null while nothing is chosen.
		public int[] FrameMenu() {
			// frame_ counts the frames the menu has been shown.
			frame_++;
			int count = list1_.Length;
			if (canvas_.CheckKeyRepeat(131072)) {
				// Wraps over the items; with 7 items, moving up from row 0 goes to row 6.
				select_ = (select_ - 1 + count) % count;
			} else if (canvas_.CheckKeyRepeat(524288)) {
				select_ = (select_ + 1) % count;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				int id = list1_[select_];
				return new int[] { id, GetMenuState(id) };
			}
			// Back closes the menu, but this call still returns null.
			if (apdat_.IsPushSoftLabel(3)) {
				base.Pop();
			}
			return null;
		}

		// The state that comes with a menu item: the number of planes (21, 41) or parts (42);
		// for the facility items 0 when no floor of the kind is free, -1 when there is nothing to
		// work on, 1 otherwise.
		private int GetMenuState(int id) {
			if (id == 21 || id == 41) {
				return apdat_.airplanes_.Size();
			}
			if (id == 42) {
				return apdat_.parts_.Size();
			}
			if (id == 22 || id == 23) {
				if (apdat_.hangar_.GetIdleFloor(3) == null) {
					return 0;
				}
				// Example: with a free floor of kind 3, item 22 gives -1 when nothing can be
				// analysed, and item 23 always gives 1.
				return id == 22 && !HasAnalyzeItem() ? -1 : 1;
			}
			if (id == 15) {
				if (apdat_.hangar_.GetIdleFloor(2) == null) {
					return 0;
				}
				return apdat_.parts_.Size() == 0 ? -1 : 1;
			}
			if (id == 39) {
				for (int i = 0; i < apdat_.itemData_.Length; i++) {
					ItemData item = apdat_.itemData_[i];
					if (item != null && item.GetStock() > 0L && item.toolUseEffect_[0] != -1) {
						return 1;
					}
				}
				return -1;
			}
			return 1;
		}

		/// <summary>
		/// The same test InitAnalyzeItems applies, without the table check: an item in stock whose
		/// data is not yet analysed.
		/// </summary>
		private bool HasAnalyzeItem() {
			for (int i = 0; i < apdat_.items_.Length; i++) {
				Item item = apdat_.items_[i];
				if (item != null && item.GetStock() > 0L && !item.GetData().analyzed_) {
					return true;
				}
			}
			return false;
		}

		//------------------------------
		// スクロール
		//------------------------------
		// Up and down move select_ over count rows (wrapping), visible rows at a time.
		public void ScrollControl(int count, int visible) {
			if (count <= 0) {
				return;
			}
			if (canvas_.CheckKeyRepeat(131072)) {
				select_ = (select_ - 1 + count) % count;
			} else if (canvas_.CheckKeyRepeat(524288)) {
				select_ = (select_ + 1) % count;
			}
			ScrollUpdate(count, visible);
		}

		// Keeps select_ on a row and scrollValue_ so that the row is seen.
		public void ScrollUpdate(int count, int visible) {
			select_ = AppData.Clamp(select_, 0, AppData.ClampMin(count - 1, 0));
			// Example: with 10 rows, 6 visible and scrollValue_ 0, moving select_ to 8 sets
			// scrollValue_ to 3, which shows rows 3 to 8. The final clamp keeps scrollValue_ at
			// most count - visible.
			if (select_ < scrollValue_) {
				scrollValue_ = select_;
			} else if (select_ >= scrollValue_ + visible) {
				scrollValue_ = select_ - visible + 1;
			}
			scrollValue_ = AppData.Clamp(scrollValue_, 0, AppData.ClampMin(count - visible, 0));
		}

		//------------------------------
		// 飛行機の番号
		//------------------------------
		// Plane list ids: below 100 the hangar, from 100 the crashed planes to salvage, from 200
		// the trunk.
		public Airplane GetPlane(int id) {
			// -1 is the "no plane" row of the plane picker.
			if (id == -1) {
				return null;
			}
			if (id >= 200) {
				return (Airplane)apdat_.trunkAirplanes_.ElementAt(id - 200);
			}
			if (id >= 100) {
				return (Airplane)apdat_.salvageAirplanes_.ElementAt(id - 100);
			}
			return (Airplane)apdat_.airplanes_.ElementAt(id);
		}

		// The list id of plane, -1 when it is nowhere.
		public int GetPlaneListId(Airplane plane) {
			if (plane == null) {
				return -1;
			}
			int find = apdat_.airplanes_.IndexOf(plane);
			if (find != -1) {
				return find;
			}
			find = apdat_.salvageAirplanes_.IndexOf(plane);
			if (find != -1) {
				return 100 + find;
			}
			find = apdat_.trunkAirplanes_.IndexOf(plane);
			if (find != -1) {
				return 200 + find;
			}
			return -1;
		}

		//------------------------------
		// 預かり所
		//------------------------------
		// Moves plane from the hangar to the trunk. True when this screen is done: the list is
		// empty, or (arg1_ 1) the hangar is back within its limit.
		public bool TrunkSalePale(Airplane plane) {
			// The list is remembered before the move, so its ids can be worked out again once the
			// plane sits in the trunk.
			RememberPlanes();
			apdat_.RemoveAirplane(plane);
			apdat_.trunkAirplanes_.AddElement(plane);
			apdat_.frmGame_.ResetOffscreen();
			// The moved plane leaves the remembered list; otherwise RebuildPlaneIds would find it
			// again under its trunk id.
			pageAirplanes_.RemoveElement(plane);
			RebuildPlaneIds();
			page_ = AppData.Clamp(page_, 0, AppData.ClampMin(list1_.Length - 1, 0));
			// arg1_ 1 marks a screen opened because the hangar was over its limit; it closes as
			// soon as the hangar fits.
			if (arg1_ == 1 && apdat_.airplanes_.Size() <= apdat_.GetAirplaneMax()) {
				if (airplane_ != null && airplane_ != plane) {
					airplane_.Regist();
				}
				apdat_.AutoSave();
				return true;
			}
			apdat_.AutoSave();
			return list1_.Length == 0;
		}

		// The planes list1_ stands for (rebuilt into ids after planes move).
		private java.util.Vector pageAirplanes_;

		// Remembers the planes list1_ stands for, so ids can be rebuilt after planes move.
		private void RememberPlanes() {
			pageAirplanes_ = new java.util.Vector();
			for (int i = 0; list1_ != null && i < list1_.Length; i++) {
				pageAirplanes_.AddElement(list1_[i] == -1 ? null : GetPlane(list1_[i]));
			}
		}

		private void RebuildPlaneIds() {
			if (pageAirplanes_ == null) {
				return;
			}
			// Planes found in no list are dropped, and so is the no-plane row, whose null gives
			// -1.
			List<int> ids = new List<int>();
			for (int i = 0; i < pageAirplanes_.Size(); i++) {
				int id = GetPlaneListId((Airplane)pageAirplanes_.ElementAt(i));
				if (id != -1) {
					ids.Add(id);
				}
			}
			list1_ = ids.ToArray();
			// The list is remembered again so it matches the new ids.
			RememberPlanes();
		}

		// Moves the plane of row index between hangar and trunk (push: into the trunk, pop: out
		// of it), when the other side has room.
		public void SwitchTrunkSelect(int index) {
			if (list1_ == null || index < 0 || index >= list1_.Length || list1_[index] == -1) {
				return;
			}
			RememberPlanes();
			Airplane plane = GetPlane(list1_[index]);
			bool push = type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_PUSH_SELECT;
			if (push) {
				// A push needs room in the trunk and a pop needs room in the hangar. A refusal
				// shows a message and changes nothing.
				if (apdat_.trunkAirplanes_.Size() >= apdat_.GetTrunkMax()) {
					Push(LT("これ以上預かれません"));
					return;
				}
				apdat_.RemoveAirplane(plane);
				apdat_.trunkAirplanes_.AddElement(plane);
			} else {
				if (apdat_.airplanes_.Size() >= apdat_.GetAirplaneMax()) {
					Push(LT("格納庫が足りません"));
					return;
				}
				apdat_.trunkAirplanes_.RemoveElement(plane);
				apdat_.AddAirplane(plane);
				// A plane back in the hangar gets its images loaded again.
				apdat_.UpdateAirplaneImages(new Airplane[] { plane }, true);
			}
			// As in TrunkSalePale, the moved plane leaves the remembered list before the ids are
			// rebuilt. The flags start over because rows have shifted.
			pageAirplanes_.RemoveElementAt(index);
			RebuildPlaneIds();
			selectList_ = new bool[list1_.Length];
			page_ = AppData.Clamp(page_, 0, AppData.ClampMin(list1_.Length - 1, 0));
			select_ = AppData.Clamp(select_, 0, AppData.ClampMin(list1_.Length - 1, 0));
			apdat_.frmGame_.ResetOffscreen();
			apdat_.AutoSave();
			// The screen closes when no plane is left.
			if (list1_.Length == 0) {
				base.Pop();
			}
		}

		//------------------------------
		// パーツの表
		//------------------------------
		// Left and right change the page of ary1_, up and down the row; the part on the row (null
		// for the row that takes it off).
		public Parts ControlPartsTable() {
			// Pages turn only when there are several, and a page change puts the cursor and scroll
			// back at the top.
			if (ary1_.Size() > 1) {
				int before = page_;
				if (canvas_.CheckKeyRepeat(65536)) {
					page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
				} else if (canvas_.CheckKeyRepeat(262144)) {
					page_ = (page_ + 1) % ary1_.Size();
				}
				if (before != page_) {
					select_ = scrollValue_ = 0;
				}
			}
			java.util.Vector rows = (java.util.Vector)((object[])ary1_.ElementAt(page_))[1];
			ScrollControl(rows.Size(), 6);
			if (rows.Size() == 0) {
				return null;
			}
			// ScrollControl keeps select_ within the rows.
			return (Parts)rows.ElementAt(select_);
		}

		//------------------------------
		// 費用
		//------------------------------
		// Fuel missing over the fighters of the party on the field.
		public int GetRefuelSize() {
			int size = 0;
			FieldUnit[] units = apdat_.field_.myGroup_.units_;
			for (int i = 0; i < units.Length; i++) {
				if (units[i] == null || !units[i].IsExistField()) {
					continue;
				}
				Fighter fighter = units[i].fighter_;
				// A fighter's missing fuel is the second value of its status-1 limit minus its
				// status 1, never below 0.
				size += AppData.ClampMin(fighter.GetStatusLimit(1)[1] - fighter.GetStatus(1), 0);
			}
			return size;
		}

		// Refuelling costs 10 a point of fuel.
		public int GetRefuelCost() {
			// Example: fighters missing 3 and 5 cost 80.
			return GetRefuelSize() * 10;
		}

		// The notice costs 1000, and 1000 more for each condition set.
		public int GetMercenaryRequireCost() {
			// Example: list1_ {3, 0} sets one condition and costs 2000.
			int cost = 1000;
			for (int i = 0; list1_ != null && i < list1_.Length; i++) {
				if (list1_[i] != 0) {
					cost += 1000;
				}
			}
			return cost;
		}

		//------------------------------
		// ショップ
		//------------------------------
		// The price of goods: items their shop price, parts and planes their price.
		public long GetPrice(DataPack pack) {
			if (type_ == TYPE_TOWN_SHOP) {
				// The town scales the price by its row's ratio in percent; the goods hold their
				// town row in opt_[1]. Example: 1000 at ratio 120 costs 1200.
				return GetPriceBase(pack) * town_.items_[pack.opt_[1]][TownData.ITEMP_PRICE_RATIO] / 100;
			}
			return GetPriceBase(pack);
		}

		private long GetPriceBase(DataPack pack) {
			// Pack types 10 and 1 are items, 0 and 4 parts, 2 and 5 planes; any other type costs
			// 0.
			if (pack.type_ == 10 || pack.type_ == 1) {
				return pack.GetItemData(true).GetPrice();
			}
			if (pack.type_ == 0 || pack.type_ == 4) {
				// The pawn shop pays half the price, as for items and planes.
				return pack.GetParts().GetPurchasePrice() * 2;
			}
			if (pack.type_ == 2 || pack.type_ == 5) {
				return pack.GetPlane().GetPrice();
			}
			return 0L;
		}

		// Buys items and planes; with medal the price was paid in medals already.
		public void ShopBuyGoods(DataPack pack, bool medal) {
			if (!medal) {
				apdat_.SubMoney(GetPrice(pack));
			}
			// A bought item keeps its quality and clears its data's new_ mark. Item data (type 1)
			// adds one of the base item.
			if (pack.type_ == 10) {
				Item item = pack.GetItem();
				apdat_.AddStockItem(item.GetItemId(), item.GetQuality(), 1L);
				item.GetData().new_ = false;
			} else if (pack.type_ == 1) {
				apdat_.AddStockItem(pack.GetItemData(true).id_, 1L);
			} else if (pack.type_ == 2 || pack.type_ == 5) {
				Airplane plane = pack.GetPlane();
				// A bought plane is registered and added to the hangar.
				plane.Regist();
				apdat_.AddAirplane(plane);
			}
			SoldGoods(pack);
			apdat_.PlaySe(6);
			apdat_.AutoSave();
		}

		// One of the goods is sold: the merchant's goods lose it, the town's stock one less.
		private void SoldGoods(DataPack pack) {
			if (type_ == 21) {
				apdat_.DelShopGoods(pack);
			} else if (type_ == TYPE_TOWN_SHOP) {
				int row = pack.opt_[1];
				town_.salesNum_[row]--;
				// The town counts goods bought, up to 99. opt_[0] drops to 0 when the stock runs
				// out, and the row then draws locked instead of with a price.
				town_.buyItemNum_[row] = AppData.ClampMax(town_.buyItemNum_[row] + 1, 99);
				pack.opt_[0] = town_.salesNum_[row] > 0 ? 1 : 0;
			}
		}

		// Sells one of the item in pack (the pawn shop).
		public void ShopPurchaseGoods(DataPack pack) {
			Item item = pack.GetItem();
			apdat_.AddMoney(item.GetPurchasePrice());
			item.AddStock(-1L);
			// The row goes once the last of the item has been sold.
			if (item.GetStock() <= 0L) {
				aryList_[page_].RemoveElement(pack);
			}
			apdat_.PlaySe(6);
			apdat_.AutoSave();
		}

		// The goods on the row: the medal shop uses them, the pawn shop sells them, the others
		// buy them (medal: paid in medals already).
		public void ShopProcess(bool medal) {
			java.util.Vector goods = aryList_[page_];
			DataPack pack = (DataPack)goods.ElementAt(select_);
			// The medal shop's goods run scripts. The cost counts toward the stamina counter, the
			// medals are taken and the script runs, with a failure ignored; then the buy counts
			// and the price rise follow.
			if (type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2) {
				ItemData itemData = pack.GetItemData(true);
				int cost = itemData.GetMedalCost();
				Counter.CountUp(Counter.Type.Stamina, cost, null);
				apdat_.SubMedal(cost, 4, new int[0]);
				try {
					apdat_.ExecuteScript(itemData.execsScript_, true, null, null, 0);
				} catch (Exception) {
				}
				itemData.buyContinues_++;
				itemData.buyNum_++;
				itemData.lastBuyTime_ = AppData.GetTimeMillis();
				itemData.RaisePrice();
				apdat_.PlaySe(6);
				apdat_.AutoSave();
				switch1_ = true;
				return;
			}
			// The pawn shop pays the part's or the plane's purchase price. A sold plane changes to
			// state 2 before it leaves the hangar.
			if (type_ == TYPE_PAWN_SHOP) {
				if (pack.type_ == 0) {
					Parts parts = pack.GetParts();
					apdat_.AddMoney(parts.GetPurchasePrice());
					apdat_.parts_.RemoveElement(parts);
					apdat_.UpdateStore();
				} else if (pack.type_ == 2) {
					Airplane plane = pack.GetPlane();
					apdat_.AddMoney(plane.GetPurchasePrice());
					plane.ChangeState(2);
					apdat_.RemoveAirplane(plane);
				}
				goods.RemoveElement(pack);
				apdat_.PlaySe(6);
				apdat_.AutoSave();
				switch1_ = true;
				return;
			}
			// Other shops give a new part or plane made from the goods' data, so the listed goods
			// stay on sale.
			if (!medal) {
				apdat_.SubMoney(GetPrice(pack));
			}
			if (pack.type_ == 0 || pack.type_ == 4) {
				Parts parts = new Parts(pack.GetParts().GetData());
				apdat_.AddStockParts(parts, true);
			} else if (pack.type_ == 2 || pack.type_ == 5) {
				Airplane plane = new Airplane(pack.GetPlane().GetData());
				plane.Regist();
				apdat_.AddAirplane(plane);
				// A new plane is announced with notice 22.
				SubForm info = new SubForm(22);
				info.airplane_ = plane;
				info.arg1_ = 1;
				base.Push(info);
			}
			if (list5_[3] != -1) {
				apdat_.ExecEvent(list5_[3], pack.GetName());
			}
			SoldGoods(pack);
			apdat_.PlaySe(6);
			apdat_.AutoSave();
			// switch1_ tells the screen that a deal was made.
			switch1_ = true;
		}

		// The medal shop: aryList_[floor] the goods; floor 0 the floors (category items) and the
		// specials, the other floors the goods whose group is that floor.
		public void UpdateSaleList() {
			aryList_ = new java.util.Vector[5];
			for (int i = 0; i < aryList_.Length; i++) {
				aryList_[i] = new java.util.Vector();
			}
			for (int i = 0; i < apdat_.itemData_.Length; i++) {
				ItemData item = apdat_.itemData_[i];
				if (item == null || !item.IsExhibitMedalshop()) {
					continue;
				}
				// Category items and the special group stay on floor 0. Other groups go to their
				// own floor, clamped into 0 to 4.
				int floor = item.IsMedalshopCategory() || item.medalshopGroup_ == ItemData.MEDALSHOP_GROUP_SPECIAL
					? 0 : AppData.Clamp(item.medalshopGroup_, 0, aryList_.Length - 1);
				aryList_[floor].AddElement(new DataPack(item).SetOption(1));
			}
			// The store's packs (real money, medals) are on the first floor.
			java.util.Vector packs = system.billing.MyBilling.GetInstance().GetItemList(true);
			for (int i = 0; i < packs.Size(); i++) {
				aryList_[0].AddElement(new DataPack((system.billing.ui.BillingItem)packs.ElementAt(i)).SetOption(1));
			}
			if (aryList_[0].Size() == 0) {
				// With nothing on sale the first floor keeps the install guide (a null row).
				aryList_[0].AddElement(null);
			}
			// After the rebuild, page_ and select_ are kept on a real floor and row.
			page_ = AppData.Clamp(page_, 0, aryList_.Length - 1);
			select_ = AppData.Clamp(select_, 0, AppData.ClampMin(aryList_[page_].Size() - 1, 0));
		}

		//------------------------------
		// くじ
		//------------------------------
		private List<DataPack> lotSamples_ = new List<DataPack>();

		// The prizes lot_ can give: planes for a plane lottery (rare ones), otherwise the items
		// marked as lottery prizes (flag 24).
		public void MakeLotterySampleComplete() {
			lotSamples_ = new List<DataPack>();
			if (lot_.type_ == LotData.TYPE_AIRPLANE) {
				for (int i = 0; i < apdat_.airplaneData_.Length; i++) {
					AirplaneData plane = apdat_.airplaneData_[i];
					if (plane != null && plane.rare_ > 0) {
						lotSamples_.Add(new DataPack(plane));
					}
				}
			} else {
				for (int i = 0; i < apdat_.itemData_.Length; i++) {
					ItemData item = apdat_.itemData_[i];
					if (item != null && item.Check(24)) {
						lotSamples_.Add(new DataPack(new Item(item)));
					}
				}
			}
		}

		// Fills the empty sample slots (-1) with random prizes.
		public void UpdateLotterySampleIndices() {
			for (int i = 0; i < lotSampleIndices_.Length; i++) {
				if (lotSampleIndices_[i] == -1 && lotSamples_.Count > 0) {
					lotSampleIndices_[i] = Util.Random(lotSamples_.Count);
				}
			}
		}

		// The count is decided: the machine starts (mode 2).
		public void lotteryDecide() {
			mode_ = 2;
			frame_ = 0;
			apdat_.PlaySe(46);
		}

		// The lever is pulled: the draw runs as task 2.
		public void lotteryRun() {
			ThreadStart(2, null);
		}

		// Draws count prizes into the gift buffer; ary3_ gets them in batches of three
		// ({pack, animation}), list2_ the prize slots lit.
		private void DrawLottery(int count) {
			ary3_ = new java.util.Vector();
			java.util.Vector batch = null;
			for (int i = 0; i < count && lotSamples_.Count > 0; i++) {
				// Samples are drawn with replacement, so one prize can come several times.
				DataPack sample = lotSamples_[Util.Random(lotSamples_.Count)];
				DataPack pack;
				if (sample.type_ == 2 || lot_.type_ == LotData.TYPE_AIRPLANE) {
					pack = new DataPack(new Airplane(sample.GetPlaneData(true)));
				} else {
					Item item = new Item(sample.GetItem().GetData());
					// An item prize is a new item of the sample's data with a random quality. A
					// plane prize is a new plane of the sample's plane data.
					item.SetRandomQuality(0);
					pack = new DataPack(item);
				}
				apdat_.lotteryGiftBuffer_.Add(pack);
				// Batches hold 3 prizes each, and every animation array of 11 starts at zero.
				// Example: 7 prizes make batches of 3, 3 and 1.
				if (batch == null || batch.Size() >= 3) {
					batch = new java.util.Vector();
					ary3_.AddElement(batch);
				}
				batch.AddElement(new object[] { pack, new int[11] });
			}
			ary1_ = new java.util.Vector();
			// With InitLottery's arrays (3 and 8), the first 3 prize slots light.
			int lit = AppData.ClampMax(list2_.Length, qlist1_.Length);
			for (int i = 0; i < lit; i++) {
				list2_[i] = i;
			}
		}

		//------------------------------
		// その他
		//------------------------------
		// The reward bonusId for a good estimation of chara runs as that event.
		public void EstimateBonus(Character chara, int bonusId) {
			// Save slot 6 takes the character; MakeTalkForm also falls back on this slot for a
			// speaker.
			apdat_.save_.ints[6] = chara.id_;
			apdat_.ExecEvent(bonusId, chara.name_);
		}

		// Shows page page of the event (its face and text).
		public void SetEvent(int page) {
			if (textLay_ == null) {
				textLay_ = MakeTextLayout(200, 56);
			}
			// Pages without a face id show -1.
			humanCharaIndex_ = eventIds_ != null && page < eventIds_.Length ? eventIds_[page] : -1;
			textLay_.SetText(textAry_[page]);
			textLay_.Flush();
			frame_ = 0;
		}

		// The view of the gift parts turns a little each frame.
		public void UpdateViewport() {
			if (viewport_ == null) {
				viewport_ = new Viewport();
			}
			// frame2_ runs from 0 to 359 and wraps.
			frame2_ = (frame2_ + 1) % 360;
		}

		// The target under the cursor of the target map, or null.
		public BattleTarget GetSelectTarget() {
			if (battleTargets_ == null || selects_[1] < 0 || selects_[1] >= battleTargets_.Length) {
				return null;
			}
			// selects_[1] picks the outer array and selects_[0] the cell inside it; either part
			// out of range gives null.
			BattleTarget[] row = battleTargets_[selects_[1]];
			if (selects_[0] < 0 || selects_[0] >= row.Length) {
				return null;
			}
			return row[selects_[0]];
		}

		// The team name typed in the panel (null when cancelled).
		public void OnTeamNameFinish(string name) {
			if (name != null) {
				text_ = name;
			}
			// All forms are redrawn so the new name shows.
			formMan_.DrawAllForms();
		}

		// The soft labels (AppData.softLabels_ numbers) of each type: right 3 is back.
		public void SetSoftlabel() {
			int left = 0;
			int right = 3;
			int center = -1;
			int extra = -1;
			// While a task runs, only label 58 shows on the right, the same label ThreadStart
			// sets.
			if (thState_ == 1) {
				right = 58;
			} else if (type_ == 0 || type_ == 7 || type_ == 12 || type_ == 32 || type_ == 10 && saveState_ != 2
				|| type_ == TYPE_AUTO_SAVE || type_ == TYPE_ADVENTURE_RESULT || type_ == TYPE_SALVAGE || type_ == 43
				|| type_ == TYPE_LOGIN || type_ == TYPE_REPAIR_FINISH || type_ == TYPE_ANALYZE_FINISH || type_ == 41
				|| type_ == TYPE_POWERUP_CHARA_EXEC || IsNoticeType()) {
				// && binds before ||, so the save screen (10) has no back label only until
				// saveState_ is 2.
				right = 0;
			} else if (type_ == 2) {
				left = 7;
			} else if (type_ == 4) {
				left = 11;
			} else if (type_ == 19 || type_ == TYPE_LOST_PLANE || type_ == TYPE_SALE_PLANE_SELECT) {
				// A plane page fits its arms (28: the arms slots, SubForm.cs IsPushSoftLabel(28)).
				left = type_ == 19 ? 28 : left;
				center = type_ == TYPE_LOST_PLANE ? 42 : 41;
				extra = type_ == TYPE_LOST_PLANE ? 2 : 15;
			} else if (type_ == 28 || type_ == 29 || type_ == TYPE_SALEPLANE_LIST) {
				center = 21;
				if (type_ == 28) {
					// The trunk: planes to leave there (52) and those left there (53).
					left = 52;
					extra = 53;
				}
			} else if (type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST) {
				center = 14;
			} else if (type_ == 15 || type_ == 18 || type_ == TYPE_RECRUIT_LIST) {
				center = type_ == TYPE_RECRUIT_LIST ? 20 : 42;
				extra = 34;
			} else if (type_ == 46 || type_ == TYPE_ANALYZE || type_ == TYPE_TEAM_REGIST || type_ == TYPE_EMBLEM_SELECT
				|| type_ == 35 || type_ == 39) {
				center = 15;
			} else if (type_ == 30 || type_ == 38 || type_ == TYPE_ANALYZE_ITEM || type_ == TYPE_PLANE_SHOP
				|| type_ == TYPE_WEAPON_SHOP || type_ == TYPE_TOOL_SHOP || type_ == 21 || type_ == 99) {
				center = 19;
				extra = type_ == 30 || type_ == 38 || type_ == TYPE_ANALYZE_ITEM ? -1 : 21;
			} else if (type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2) {
				center = 47;
				extra = 50;
			} else if (type_ == 26) {
				center = 52;
				extra = 54;
			} else if (type_ == 45) {
				center = 16;
			}
			// Numbers past the end of softLabels_ become -1.
			int labels = AppData.softLabels_.Length;
			SetSoftLabel(left < labels ? left : -1, right < labels ? right : -1, center < labels ? center : -1, extra < labels ? extra : -1);
		}

		// The notices that close with confirm only.
		private bool IsNoticeType() {
			return type_ == 22 || type_ == TYPE_NEW_FLOOR || type_ == TYPE_ADD_FLOOR || type_ == TYPE_NEW_LUNCH
				|| type_ == TYPE_NEW_TRAINING || type_ == TYPE_GIFT || type_ == TYPE_PHOTO_BONUS || type_ == TYPE_WAIRO_GIFT
				|| type_ == TYPE_NEW_AIRPLANE || type_ == TYPE_NEW_PARTS || type_ == TYPE_GUEST || type_ == TYPE_ARENA_RESULT
				|| type_ == TYPE_RANKUP || type_ == TYPE_NEW_FIELD || type_ == TYPE_EMPLOY || type_ == TYPE_CONTRACT_CONTINUE
				|| type_ == TYPE_TOWN_GROWTH || type_ == TYPE_ADV_SPECIAL_BONUS || type_ == TYPE_TECHNOLOGY_LVUP
				|| type_ == TYPE_ACQUIRE_DECORATION || type_ == TYPE_RATING_UP || type_ == TYPE_ENDING || type_ == TYPE_BUILD_FINISH
				|| type_ == TYPE_LOGIN_BONUS || type_ == TYPE_BELL_EXEC || type_ == TYPE_CONSORT_RESULT;
		}

		//------------------------------
		// タッチ
		//------------------------------
		// 0x20000 the row (select_), 0xC0000 select2_, 0x40000 the scroll, 0x30000 the page,
		// 0xF0000 the cell (selects_ {column, kind}); other types are the settings.
		public override int GetTouchValue(int type, int index) {
			type = (int)(type & 0xFFFF0000L);
			switch (type) {
			case 0x20000:
				return select_;
			case 0xC0000:
				return select2_;
			case 0x40000:
				return scrollValue_;
			case 0x30000:
				return page_;
			case 0xF0000:
				// Both cursor parts are packed as signed bytes, so each holds -128 to 127.
				return BitUtil.Join((sbyte)selects_[0], (sbyte)selects_[1]);
			default:
				return base.GetTouchValue(type, index);
			}
		}

		public override void SetTouchValue(int type, int value) {
			type = (int)(type & 0xFFFF0000L);
			switch (type) {
			case 0x20000:
				select_ = value;
				break;
			case 0xC0000:
				select2_ = value;
				break;
			case 0x40000:
				scrollValue_ = value;
				break;
			case 0x30000:
				page_ = value;
				break;
			case 0xF0000:
				// The value is read back as a short and split into the same two bytes.
				sbyte[] cell = BitUtil.Split((short)value);
				selects_[0] = cell[0];
				selects_[1] = cell[1];
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}

		// The arrows beside a row (27 less, 28 more) pick the row and step its value; a touch
		// while input is held back (touchInvalidTime_) is dropped.
		public override bool OnTouchEvent(TouchEvent e) {
			// touchInvalidTime_ 0 means no hold.
			if (touchInvalidTime_ != 0L && JSystem.CurrentTimeMillis() - touchInvalidTime_ < 300L) {
				return false;
			}
			// Only event type 5 is handled here; other events pass on.
			if (e.type != 5) {
				return true;
			}
			if (e.component.id == 27 || e.component.id == 28) {
				// The component value carries both the touch type and the row, so 0x20003 sets
				// select_ 3. The click then makes the screen step the value as the left or right
				// key would.
				SetTouchValue(e.component.value, e.component.value & 0xFFFF);
				canvas_.KeyClick(e.component.id == 27 ? 65536 : 262144);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 収穫パネル (メインメニューの下に並ぶ収穫物)
		/// </summary>
		public class HarvestPanel {
			public const int COLUMNS = 4;

			private readonly List<RoomObject> harvests_ = new List<RoomObject>();
			public int frame_;

			public void Add(RoomObject harvest) {
				harvests_.Add(harvest);
			}

			public int Size() {
				return harvests_.Count;
			}

			// The harvest in column x, row y, or null.
			public RoomObject GetHarvest(int x, int y) {
				// Example: x 1, y 2 is index 9.
				int index = y * COLUMNS + x;
				if (x < 0 || x >= COLUMNS || index < 0 || index >= harvests_.Count) {
					return null;
				}
				return harvests_[index];
			}

			public void Update() {
				// frame_ wraps to 0 instead of overflowing.
				frame_ = (frame_ + 1) % int.MaxValue;
			}
		}

		//------------------------------
		// スレッド
		//------------------------------
		// Starts task mode in the background (Run); Update handles the end (thState_ 2 or 3).
		public void ThreadStart(int mode, object arg) {
			// Label 58 shows while the task runs.
			SetSoftLabel(0, 58, -1, -1);
			thExp_ = null;
			thResult_ = null;
			thInterrupt_ = false;
			thMode_ = mode;
			thArgument_ = arg;
			// thState_ is 1 before the thread starts, so Run's 2 or 3 always comes after it.
			thState_ = 1;
			th_ = new java.lang.JThread(this);
			th_.Start();
		}

		// The task of thMode_. The modes that need the game server ask it through KairoService
		// (a server that cannot be reached fails them like with no network, state 3).
		public void Run() {
			try {
				try {
					if (thMode_ == 1 || thMode_ == 5 || thMode_ == 6) {
						// Departure, hiring and the pause of mode 6 need nothing more.
					} else if (thMode_ == 2) {
						// The number of prizes is the second value of the chosen way to pay.
						DrawLottery(qlist3_[selects_[1]][1]);
					} else if (thMode_ == 0) {
						thResult_ = system.KairoService.GetInstance().ConnectConsort();
					} else if (thMode_ == 7) {
						system.KairoService.GetInstance().ConnectConsortTeam(chara_.belongTeamId_);
					} else if (thMode_ == 3) {
						system.KairoService.GetInstance().ConnectTeam(text_, list1_);
					} else if (thMode_ == 4) {
						kairo.unity.system.GameDataRecord record = new kairo.unity.system.GameDataRecord(
							system.KairoService.GetInstance().GetFriendIdInt(), 0, true);
						// Example: conditions {3, 2} are stored as "3,2", kept as recruitRequire_,
						// and recruitBegin_ takes the current time.
						record.Add("s_require", string.Join(",", list1_));
						system.KairoService.GetInstance().ConnectGameData("t_gamedata_recruit", record);
						apdat_.recruitRequire_ = Util.ArrayCopy(list1_);
						apdat_.recruitBegin_ = AppData.GetTimeMillis();
					} else if (thMode_ == 9) {
						thResult_ = system.KairoService.GetInstance().ConnectRanking(RankForm.TYPE_PLAY_POINT, apdat_.sysSave_.strs[0], apdat_.GetHighScore());
					} else if (thMode_ == 24) {
						// The player's arena team is the battle team's pilots that have a plane.
						Character[] pilots = Array.FindAll(apdat_.battleTeam_, c => c != null && c.plane_ != null);
						// With no pilot the info is null.
						string info = pilots.Length == 0 ? null : ArenaLog.MakeInfo(apdat_.GetTeamName(null), apdat_.save_.ints[24], apdat_.GetArenaScore(), pilots);
						arenaNewTeams_ = ArenaTeam.MakeTeams(system.KairoService.GetInstance().ConnectArena(info, ArenaTeam.MakeData(pilots), apdat_.GetArenaScore()));
						// From now on the opening keeps the arena's scores and logs in step.
						apdat_.save_.ints[162] = 1;
					} else if (thMode_ == 25) {
						kairo.unity.system.GameDataRecord[] records = system.KairoService.GetInstance().ConnectArenaRanking();
						arenaRankingNew_ = new ArenaRankingRecord[records.Length];
						for (int i = 0; i < records.Length; i++) {
							ArenaTeam team = new ArenaTeam(records[i]);
							// Ranks follow the order the server returned, starting at 1.
							arenaRankingNew_[i] = new ArenaRankingRecord { rank_ = i + 1, friendId_ = team.friendId_, teamName_ = team.teamName_,
								teamRank_ = team.teamRank_, score_ = team.score_, leader_ = team.pilots_.Length == 0 ? null : team.pilots_[0] };
						}
					} else {
						// Any other mode fails in RequestServer and ends with thState_ 3.
						RequestServer("mode" + thMode_);
					}
					thState_ = 2;
				} catch (Exception e) {
					if (cfg.Config.PRINT) {
						Log.Info(e);
					}
					thExp_ = e;
					thState_ = 3;
				}
			} finally {
				th_ = null;
			}
		}

		// A request about what that the stand-in game server does not serve (what the game asked
		// there is not known): it fails as with no network.
		private void RequestServer(string what) {
			// Run's catch stores this exception in thExp_.
			throw new System.IO.IOException("no network: " + what);
		}

		//------------------------------
		// 更新 (種別ごと、Update と _update2 の残り)
		//------------------------------
		private bool _update3() {
			if (type_ == TYPE_DIALOG_MEDAL) {
				// Right or down steps forward, left or up steps back, wrapping over the buttons.
				int count = selectButtons_.Length;
				if (canvas_.CheckKeyRepeat(262144) || canvas_.CheckKeyRepeat(524288)) {
					select_ = (select_ + 1) % count;
				} else if (canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(131072)) {
					select_ = (select_ - 1 + count) % count;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					// Yes needs the medals; without them the question turns into the notice.
					if (arg1_ == 0 && select_ == 0 && value1_ > apdat_.GetMedal()) {
						base.Pop();
						return base.Push(MakeMedalDialogInfo(LT("<0>が足りません", "青空ﾒﾀﾞﾙ"), value1_, -1));
					}
					// A notice closes with -1, a question with the chosen button.
					return Pop(arg1_ == 1 ? -1 : select_);
				} else if (apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}

			} else if (type_ == TYPE_SKILL_CHARA) {
				// The skill choice came back. A result other than -1 copies the child's fighter,
				// skill, arms, item and target and closes with that result; -1 clears dialog_ and
				// stays.
				if (dialog_ != null) {
					if (dialog_.result_ != -1) {
						fighter_ = dialog_.fighter_;
						skill_ = dialog_.skill_;
						parts_ = dialog_.parts_;
						itemData_ = dialog_.itemData_;
						battleTarget_ = dialog_.battleTarget_;
						return Pop(dialog_.result_);
					}
					dialog_ = null;
				}
				ScrollControl(fighters_.Length, 4);
				// Confirm opens the skill list for the fighter on the row.
				if (canvas_.CheckKeyPulse(1048576) && select_ < fighters_.Length) {
					dialog_ = new SubForm(TYPE_SKILL_SELECT);
					dialog_.fighter_ = fighters_[select_];
					dialog_.card_ = card_;
					return base.Push(dialog_);
				} else if (apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}

			} else if (type_ == TYPE_TARGET_SELECT) {
				MoveTargetCursor();
				// Every form is redrawn each frame so the cursor shows over the map.
				formMan_.DrawAllForms();
				if (canvas_.CheckKeyPulse(1048576)) {
					BattleTarget target = GetSelectTarget();
					// Only an enabled target closes the screen, with result 1.
					if (target != null && target.enable_) {
						apdat_.PlaySe(47);
						battleTarget_ = target;
						return Pop(1);
					}
				} else if (apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}

			} else if (type_ == TYPE_POWERUP_CHARA_PLAN) {
				int rows = Character.MAIN_STATUS.Length;
				// Rows 0 to rows - 1 are the statuses, 8 is the start button.
				if (canvas_.CheckKeyRepeat(131072)) {
					// Up from the button goes to the last status, and up from row 0 wraps to the
					// last status. Down from the last status reaches the button, and down from the
					// button returns to row 0.
					select_ = select_ == 8 ? rows - 1 : (select_ - 1 + rows) % rows;
				} else if (canvas_.CheckKeyRepeat(524288)) {
					select_ = select_ == rows - 1 ? 8 : select_ == 8 ? 0 : select_ + 1;
				}
				if (select_ < rows) {
					int item = Character.MAIN_STATUS[select_];
					int cost = AppData.ClampMin(chara_.GetPowerupCost(item), 1);
					// A right press spends the cost from slot 15 at once and a left press gives it
					// back. list1_ is indexed by status item, not by row.
					if (canvas_.CheckKeyRepeat(262144) && (int)apdat_.save_.ints[15] >= cost) {
						apdat_.SubPoint(cost);
						list1_[item]++;
					} else if (canvas_.CheckKeyRepeat(65536) && list1_[item] > 0) {
						apdat_.AddPoint(cost);
						list1_[item]--;
					}
				}
				// With a sum of 0 the start button does nothing.
				int sum = 0;
				for (int i = 0; i < list1_.Length; i++) {
					sum += list1_[i];
				}
				if (canvas_.CheckKeyPulse(1048576) && select_ == 8 && sum > 0) {
					SubForm exec = new SubForm(TYPE_POWERUP_CHARA_EXEC);
					exec.chara_ = chara_;
					exec.list3_ = Util.ArrayCopy(list1_);
					base.Pop();
					return base.Push(exec);
				} else if (apdat_.IsPushSoftLabel(3)) {
					// Leaving gives the points back.
					for (int i = 0; i < list1_.Length; i++) {
						if (list1_[i] > 0) {
							apdat_.AddPoint(AppData.ClampMin(chara_.GetPowerupCost(i), 1) * list1_[i]);
						}
					}
					return base.Pop();
				}

			} else if (type_ == TYPE_POWERUP_CHARA_EXEC) {
				return UpdatePowerupExec();

			} else if (type_ == TYPE_LUNCH_SELECT) {
				ScrollControl(list1_.Length, 5);
				if (canvas_.CheckKeyPulse(1048576)) {
					itemData_ = list1_[select_] == -1 ? null : apdat_.itemData_[list1_[select_]];
					// A lunch with state 4 cannot be picked, and the screen stays.
					if (itemData_ != null && itemData_.state_ == 4) {
						return true;
					}
					return Pop(list1_[select_]);
				} else if (apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}

			} else if (type_ == TYPE_FIGHTER_STATUS) {
				if (fighters_.Length > 1) {
					if (canvas_.CheckKeyRepeat(65536)) {
						page_ = (page_ - 1 + fighters_.Length) % fighters_.Length;
						select_ = scrollValue_ = 0;
					} else if (canvas_.CheckKeyRepeat(262144)) {
						page_ = (page_ + 1) % fighters_.Length;
						select_ = scrollValue_ = 0;
					}
				}
				// fighter_ follows page_, and unit_ follows it when the fighter has one.
				fighter_ = fighters_[page_];
				if (fighter_.unit_ != null) {
					unit_ = fighter_.unit_;
				}
				ScrollControl(fighter_.enchants_.Size(), 4);
				if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}

			} else if (type_ == TYPE_ADVENTURE_PLAN || type_ == TYPE_ARENA_PLAN) {
				return UpdatePlan();

			} else if (type_ == TYPE_LOGIN_NEWS) {
				frame_++;
				if (mode_ == 0) {
					// Input is taken only after 5 frames. The text then scrolls 14 pixels a press,
					// up to its rendering height minus the box.
					if (frame_ >= 5) {
						mode_ = 1;
					}
				} else {
					if (textLay_ != null) {
						int max = AppData.ClampMin(textLay_.GetRenderingHeight() - textLay_.GetHeight(), 0);
						if (canvas_.CheckKeyRepeat(131072)) {
							scrollValue_ = AppData.ClampMin(scrollValue_ - 14, 0);
						} else if (canvas_.CheckKeyRepeat(524288)) {
							scrollValue_ = AppData.ClampMax(scrollValue_ + 14, max);
						}
					}
					if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) {
						return base.Pop();
					}
				}

			} else if (type_ == TYPE_CHARA_COMMAND_MENU || type_ == TYPE_LOST_COMMAND_MENU) {
				int[] selectIds = FrameMenu();
				if (selectIds != null) {
					if (type_ == TYPE_LOST_COMMAND_MENU) {
						// The parent is found before Pop, which takes this form off the stack.
						SubForm parent = GetParentSubForm();
						base.Pop();
						if (parent != null && selectIds[0] == 45) {
							// Salvage is the confirm of the list.
							canvas_.KeyClick(1048576);
						} else if (parent != null && selectIds[0] == 46) {
							// The question starts on button 1, the no. It is pushed for the
							// parent, whose dialog_ holds it, so the parent reads the answer.
							parent.dialog_ = MakeDialog(LT("未回収の機体は削除されます\nよろしいですか？"), LT(BUTTONSTR_HAI_IIE), 1);
							parent.dialog_.dialogId_ = DLGID_PLANELOST;
							return formMan_.Push(parent, parent.dialog_);
						}
						return true;
					}
					return Pop(selectIds[0]);
				}

			} else if (type_ == TYPE_PLANE_SORT_MENU) {
				int count = list2_.Length;
				if (canvas_.CheckKeyRepeat(131072)) {
					select_ = (select_ - 1 + count) % count;
				} else if (canvas_.CheckKeyRepeat(524288)) {
					select_ = (select_ + 1) % count;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					// page_ returns to the first plane after sorting.
					SortPlanes(list2_[select_]);
					page_ = 0;
					return base.Pop();
				} else if (apdat_.IsPushSoftLabel(3)) {
					page_ = 0;
					return base.Pop();
				}

			} else if (type_ == TYPE_LVUP_TECHNOLOGY_CONFIRM || type_ == TYPE_ANALYZE_CONFIRM || type_ == TYPE_IMPROVE_CONFIRM
				|| type_ == TYPE_COMPOSE_EXECUTE
				|| type_ == TYPE_REINFORCE_CONFIRM || type_ == TYPE_USE_TOOL || type_ == TYPE_BUY_BILLING_ITEM
				|| type_ == TYPE_WAPPEN_DETAIL || type_ == TYPE_FRIEND_INVITE) {
				return UpdateConfirm();

			} else if (type_ == TYPE_ARENA) {
				// The opponents task (24) starts once. value4_ records how far the loading got: 1
				// after the opponents task started, 2 after the ranking task started.
				if (mode_ == 0 && thState_ == 0 && value4_ == 0) {
					value4_ = 1;
					ThreadStart(24, null);
					return true;
				}
				// Once the opponents are in, the arena's ranking follows.
				if (mode_ == 1 && thState_ == 0 && value4_ == 1) {
					value4_ = 2;
					ThreadStart(25, null);
					return true;
				}
				// Left and right page through the opponent teams; confirm plans a battle against
				// the team shown.
				if (mode_ == 1 && arenaTeams_ != null && arenaTeams_.Length > 0) {
					if (canvas_.CheckKeyRepeat(65536)) {
						page_ = (page_ - 1 + arenaTeams_.Length) % arenaTeams_.Length;
					} else if (canvas_.CheckKeyRepeat(262144)) {
						page_ = (page_ + 1) % arenaTeams_.Length;
					}
					if (canvas_.CheckKeyPulse(1048576)) {
						dialog_ = new SubForm(TYPE_ARENA_PLAN);
						dialog_.arenaTeam_ = arenaTeams_[page_];
						return base.Push(dialog_);
					}
				}
				if (apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}

			} else if (type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE || type_ == TYPE_CHOOSE_PARTS_SE || type_ == TYPE_PAINT_COLOR
				|| type_ == TYPE_USE_TOOL_SELECT || type_ == TYPE_FLOOR_INFO || type_ == TYPE_FLOOR_EDIT || type_ == TYPE_CREATE_PUPIL || type_ == TYPE_TRAINING
				|| type_ == TYPE_ATTRIBUTE_CHART || type_ == TYPE_AIRPLANE_BOOKLIST || type_ == TYPE_CREATURE_LIST || type_ == TYPE_SE_BOOK
				|| type_ == TYPE_TOWN_INFO || type_ == TYPE_COMPOSE_MATERIAL || type_ == TYPE_LOBBY || type_ == TYPE_MARKET_RIREKI
				|| type_ == TYPE_TRIAL_LIST) {
				return UpdateChoice();

			} else if (IsNoticeType() || type_ == TYPE_DECORATION_INFO || type_ == TYPE_BILLING_ERR || type_ == TYPE_MARKET_NOTES
				|| type_ == TYPE_KIYAKU || type_ == TYPE_CONTACT || type_ == TYPE_ARENA_EXPLAIN) {
				return UpdateNotice();

			} else if (type_ == TYPE_SKILL_CHARA || type_ == 13 || type_ == 20 || type_ == 42 || type_ == TYPE_PUPIL_SELECT || type_ == TYPE_PUPIL_DELETE) {
				// Numbered screens with no input of their own close on confirm or back.
				if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}

			} else {
				// Any other type only shows its text; confirm or back closes it.
				frame_++;
				// frame_ counts frames for the plain text screens.
				if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}
			}
			return true;
		}

		// The SubForm this one was pushed from (the one below it), or null.
		private SubForm GetParentSubForm() {
			// Index 0 is never tested as this form, so the bottom form has no parent; a form below
			// that is not a SubForm also gives null.
			for (int i = formMan_.GetFormsNum() - 1; i > 0; i--) {
				if (formMan_.GetForm(i) == this) {
					return formMan_.GetForm(i - 1) as SubForm;
				}
			}
			return null;
		}

		// The cursor over the target map: left and right the column, up and down the row; only
		// cells with units are visited.
		private void MoveTargetCursor() {
			if (battleTargets_ == null || battleTargets_.Length == 0) {
				return;
			}
			int dx = canvas_.CheckKeyRepeat(65536) ? -1 : canvas_.CheckKeyRepeat(262144) ? 1 : 0;
			int dy = canvas_.CheckKeyRepeat(131072) ? -1 : canvas_.CheckKeyRepeat(524288) ? 1 : 0;
			if (dx == 0 && dy == 0) {
				return;
			}
			int rows = battleTargets_.Length;
			int x = selects_[0];
			int y = selects_[1];
			// Each step moves the outer index by dy and the inner index by dx, wrapping both, and
			// stops at the first cell with units. After rows * 8 steps without one the cursor
			// stays. Example: on 3 rows, down from row 2 tries row 0, then row 1.
			for (int step = 0; step < rows * 8; step++) {
				y = (y + dy + rows) % rows;
				int cols = battleTargets_[y].Length;
				if (cols == 0) {
					continue;
				}
				// The inner index wraps within the new row's length, so a position past a shorter
				// row's end is brought back in.
				x = (x + dx + cols) % cols;
				if (battleTargets_[y][x].units_.Size() > 0) {
					selects_[0] = x;
					selects_[1] = y;
					return;
				}
			}
		}

		// Sorts the planes of the list (list1_) or the goods (ary1_) by key: 0 as they are,
		// 1 by name, 2 by type, 3 by durability.
		private void SortPlanes(int key) {
			if (key == 0) {
				return;
			}
			if (list1_ != null) {
				List<int> ids = new List<int>(list1_);
				// The no-plane row (-1) compares as null and sorts first. List.Sort is not stable,
				// so planes with equal keys may change order.
				ids.Sort((a, b) => ComparePlanes(a == -1 ? null : GetPlane(a), b == -1 ? null : GetPlane(b), key));
				list1_ = ids.ToArray();
			} else if (ary1_ != null) {
				List<object> packs = new List<object>();
				for (int i = 0; i < ary1_.Size(); i++) {
					packs.Add(ary1_.ElementAt(i));
				}
				// Goods that are not planes (type 2) compare as null and come first.
				packs.Sort((a, b) => ComparePlanes(a is DataPack && ((DataPack)a).type_ == 2 ? ((DataPack)a).GetPlane() : null,
					b is DataPack && ((DataPack)b).type_ == 2 ? ((DataPack)b).GetPlane() : null, key));
				ary1_.RemoveAllElements();
				foreach (object o in packs) {
					ary1_.AddElement(o);
				}
			}
		}

		private static int ComparePlanes(Airplane a, Airplane b, int key) {
			if (a == null || b == null) {
				// Nulls come first, and two nulls are equal.
				return (a == null ? 0 : 1) - (b == null ? 0 : 1);
			}
			if (key == 1) {
				return string.CompareOrdinal(a.GetName(), b.GetName());
			}
			if (key == 2) {
				return a.GetPlaneType() - b.GetPlaneType();
			}
			// Any other key sorts by durability, highest first: 80 comes before 50.
			return b.durability_ - a.durability_;
		}

		// A one-list screen: up and down over list1_ (or the rows of qlist1_), confirm closes
		// with the row (what it means depends on the type), back closes with -1.
		private bool UpdateChoice() {
			if (dialog_ != null) {
				// A compose done closes the material list too.
				if (dialog_.type_ == TYPE_COMPOSE_EXECUTE && dialog_.result_ != -1) {
					return Pop(dialog_.result_);
				}
				dialog_ = null;
			}
			// The effect list counts qlist1_ rows; every other type counts list1_.
			int count = type_ == TYPE_CHOOSE_PARTS_SE ? qlist1_.Length : list1_.Length;
			if (type_ == TYPE_TOWN_INFO) {
				// Town info turns pages instead of moving a row.
				if (canvas_.CheckKeyRepeat(65536) && count > 0) {
					page_ = (page_ - 1 + count) % count;
				} else if (canvas_.CheckKeyRepeat(262144) && count > 0) {
					page_ = (page_ + 1) % count;
				}
			} else {
				ScrollControl(count, 6);
			}
			// An empty list takes no confirm, while back still closes.
			if (canvas_.CheckKeyPulse(1048576) && count > 0) {
				if (type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE) {
					parts_.SetAttribute(list1_[select_], true);
					apdat_.PlaySe(6);
					return Pop(list1_[select_]);
				} else if (type_ == TYPE_CHOOSE_PARTS_SE) {
					// The chosen effect is kept; the others are dropped.
					int[] se = qlist1_[select_];
					// Effects whose fourth value is 0 are removed before the chosen one is added;
					// the others stay.
					for (int i = parts_.specialEffects_.Size() - 1; i >= 0; i--) {
						int[] old = (int[])parts_.specialEffects_.ElementAt(i);
						if (old[3] == 0) {
							parts_.specialEffects_.RemoveElementAt(i);
						}
					}
					parts_.specialEffects_.AddElement(se);
					apdat_.PlaySe(6);
					return Pop(select_);
				} else if (type_ == TYPE_PAINT_COLOR) {
					// The colour is the model's (its images are loaded by colour).
					airplane_.GetData().color_ = list1_[select_];
					// The model's images are loaded again and the hangar view is rebuilt.
					apdat_.UpdateAirplaneImages(new Airplane[] { airplane_ }, true);
					apdat_.frmGame_.ResetOffscreen();
					apdat_.PlaySe(6);
					return Pop(list1_[select_]);
				} else if (type_ == TYPE_USE_TOOL_SELECT) {
					ItemData item = apdat_.itemData_[list1_[select_]];
					if (item.IsUseCafePilot()) {
						dialog_ = new SubForm(TYPE_USE_TOOL_CHARA);
					} else {
						dialog_ = new SubForm(TYPE_USE_TOOL);
					}
					dialog_.itemData_ = item;
					return base.Push(dialog_);
				} else if (type_ == TYPE_FLOOR_INFO) {
					floor_ = (HangarFloor)ary1_.ElementAt(list1_[select_]);
					return OpenFloor(floor_);
				} else if (type_ == TYPE_FLOOR_EDIT) {
					// The floor is built in a free place (a new level when none is free) for its
					// price and build time (FloorData data_[0] {store, minutes, price}).
					FloorData floor = apdat_.floorData_[list1_[select_]];
					// Missing values in param count as 0.
					int[] param = floor.data_.Length > 0 ? floor.data_[0] : new int[0];
					long price = param.Length > 2 ? param[2] : 0;
					if (!apdat_.CheckMoney(price)) {
						return Push(LT("お金が足りません"));
					}
					apdat_.SubMoney(price);
					if (floor.IsUnique()) {
						floor.haveNum_--;
					}
					// Example: 30 minutes becomes 1800000 ms.
					apdat_.hangar_.BuildFloor(floor.id_, null, false, (param.Length > 1 ? param[1] : 0) * 60000L);
					apdat_.frmGame_.ResetOffscreen();
					apdat_.AutoSave();
					return Pop(floor.id_);
				} else if (type_ == TYPE_CREATE_PUPIL) {
					chara_ = new Character();
					chara_.NewGame();
					// The new pupil is type 4, takes its default name as both name and short name,
					// and gets the chosen job.
					chara_.type_ = 4;
					chara_.name_ = LT("subform text 10");
					chara_.omit_ = chara_.name_;
					chara_.ChangeJob(list1_[select_]);
					return Pop(list1_[select_]);
				} else if (type_ == TYPE_TRAINING) {
					SubForm plan = new SubForm(TYPE_POWERUP_CHARA_PLAN);
					plan.chara_ = chara_;
					plan.training_ = apdat_.trainingData_[list1_[select_]];
					// The training screen gives way to the plan for chara_ with that training.
					base.Pop();
					return base.Push(plan);
				} else if (type_ == TYPE_TOWN_INFO) {
					return base.Pop();
				} else if (type_ == TYPE_COMPOSE_MATERIAL) {
					dialog_ = new SubForm(TYPE_COMPOSE_EXECUTE);
					dialog_.airplane_ = airplane_;
					dialog_.parts_ = parts_;
					dialog_.data_ = (DataPack)ary1_.ElementAt(list1_[select_]);
					return base.Push(dialog_);
				}
				return base.Pop();
			} else if (apdat_.IsPushSoftLabel(3)) {
				return base.Pop();
			}
			return true;
		}

		// The work chosen on a floor: labs (kind 2) improve parts, the other floors analyse. A
		// floor being built or at work takes no other work (events 544 lab, 543 hall).
		private bool OpenFloor(HangarFloor floor) {
			if (floor.state_ == HangarFloor.STATE_BUILD || floor.laboTask_.type_ != LaboTask.TYPE_NONE) {
				apdat_.ExecEvent(floor.modelId_ == HangarFloor.MODEL_WORKSHOP ? 544 : 543);
				return true;
			}
			SubForm form;
			if (floor.modelId_ == HangarFloor.MODEL_WORKSHOP) {
				form = new SubForm(37);
			} else {
				form = new SubForm(TYPE_ANALYZE);
			}
			form.floor_ = floor;
			base.Pop();
			return base.Push(form);
		}

		// A notice: it opens over 17 frames, then confirm closes it (some pay out first).
		private bool UpdateNotice() {
			frame_++;
			// With debug commands on, key 64 skips the opening.
			if (cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
				frame_ = 17;
			}
			if (frame_ < 17) {
				return true;
			}
			apdat_.resCom_.seb[42].Frame();
			// && binds before ||: confirm closes any notice, and back closes only the decoration
			// info.
			if (canvas_.CheckKeyPulse(1048576) || type_ == TYPE_DECORATION_INFO && apdat_.IsPushSoftLabel(3)) {
				if (type_ == TYPE_ADV_SPECIAL_BONUS) {
					// arg1_ 0 pays the stage's first prize; any other value pays its achievement
					// prize.
					int prize = arg1_ == 0 ? stage_.firstPrizeItem_ : stage_.achievePrizeItem_;
					GivePack(apdat_.UnpackElements(prize));
					apdat_.AutoSave();
				} else if (type_ == TYPE_CONSORT_RESULT && value4_ == 0 && chara_ != null && chara_.belongTeamId_ != -1L) {
					// A consort pilot with a team first fetches the team (task 7), and the notice
					// stays open meanwhile.
					ThreadStart(7, null);
					return true;
				} else if (type_ == TYPE_BELL_EXEC) {
					return Pop(stage_ == null ? 0 : stage_.id_);
				} else if (type_ == TYPE_ACQUIRE_DECORATION && decoration_ != null && decoration_.acquireOk_
					&& decoration_.acquireRank_ < decoration_.GetRankMax()) {
					// The decoration is received: its next rank, dated.
					decoration_.acquireDate_[decoration_.acquireRank_++] = AppData.GetTimeMillis();
					decoration_.acquireOk_ = false;
				} else if (type_ == TYPE_RATING_UP && apdat_.save_.ints[84] + 1 < apdat_.teamRatingData_.Length) {
					// The team's rating goes one up.
					apdat_.save_.ints[84]++;
				}
				return base.Pop();
			}
			return true;
		}

		// Puts the goods of pack into the stock (items and parts).
		private void GivePack(DataPack pack) {
			if (pack == null) {
				return;
			}
			// Only items (10) and parts (0) are given; other packs are ignored.
			if (pack.type_ == 10) {
				Item item = pack.GetItem();
				apdat_.AddStockItem(item.GetItemId(), item.GetQuality(), 1L);
			} else if (pack.type_ == 0) {
				apdat_.AddStockParts(pack.GetParts());
			}
		}

		// Yes/no screens that start a work or use something: left and right choose, confirm on
		// yes (0) does it and closes with 0; no or back closes with -1.
		private bool UpdateConfirm() {
			if (canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(262144)) {
				// Either side key toggles between yes (0) and no (1).
				select_ = (select_ + 1) % 2;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				if (select_ != 0) {
					return base.Pop();
				}
				if (type_ == TYPE_USE_TOOL) {
					UseTool(itemData_);
					return Pop(0);
				} else if (type_ == TYPE_BUY_BILLING_ITEM || type_ == TYPE_WAPPEN_DETAIL) {
					// The store answers that nothing was paid.
					base.Pop();
					return Push(LT("subform text 12"));
				} else if (type_ == TYPE_FRIEND_INVITE) {
					return base.Pop();
				} else if (type_ == TYPE_COMPOSE_EXECUTE) {
					Compose();
					apdat_.AutoSave();
					return Pop(0);
				}
				// For the lab works, the money value1_ is checked first, the task is started, and
				// then the money is taken.
				if (!apdat_.CheckMoney(value1_)) {
					return Push(LT("お金が足りません"));
				}
				StartLaboTask();
				apdat_.SubMoney(value1_);
				apdat_.AutoSave();
				return Pop(0);
			} else if (apdat_.IsPushSoftLabel(3)) {
				return base.Pop();
			}
			return true;
		}

		// Composes data_ into the plane (or parts) of this screen: the material goes, the target
		// gains its compose experience (AppData.GetComposeExp) and its levels; an item also gives
		// a plane its compose durability.
		private void Compose() {
			// The experience is worked out before the material is removed.
			int exp = apdat_.GetComposeExp(data_);
			if (data_.GetPlane() != null) {
				apdat_.RemoveAirplane(data_.GetPlane());
				apdat_.frmGame_.ResetOffscreen();
			} else if (data_.GetParts() != null) {
				apdat_.parts_.RemoveElement(data_.GetParts());
			} else {
				data_.GetItem().AddStock(-1L);
				if (airplane_ != null) {
					airplane_.durability_ = AppData.ClampMax(airplane_.durability_ + data_.GetItem().GetData().composeDurability_, airplane_.GetDurabilityMax(true));
				}
			}
			if (airplane_ != null) {
				// Levels rise while the experience reaches the next level's need, carrying the
				// rest. Example: 250 with needs of 100 and then 120 gains two levels and keeps 30.
				for (airplane_.exp_ += exp; airplane_.exp_ >= airplane_.GetNextExp(airplane_.level_); airplane_.level_++) {
					airplane_.exp_ -= airplane_.GetNextExp(airplane_.level_);
				}
			} else {
				// Parts without levels keep their experience and level as they are.
				for (parts_.exp_ += exp; parts_.HasLevel() && parts_.exp_ >= parts_.GetNextExp(parts_.level_); parts_.level_++) {
					parts_.exp_ -= parts_.GetNextExp(parts_.level_);
				}
			}
			apdat_.PlaySe(6);
		}

		// Uses one tool: its script runs; a tool with a using time is kept as the tool in use.
		private void UseTool(ItemData item) {
			item.AddStock(-1L);
			long useTime = item.GetUseItemTime(0);
			// A tool with a using time becomes the tool in slot SAVEI_GET_USETOOL and joins the
			// items in use, the list GameForm.UpdateStamina reads.
			if (useTime > 0L) {
				apdat_.save_.ints[AppData.SAVEI_GET_USETOOL] = item.id_;
				apdat_.AddUsingItem(item.id_);
			}
			try {
				// A failure of the script is only logged; the tool has already been used.
				apdat_.ExecuteScript(item.execsScript_, true, null, null, 0);
			} catch (Exception e) {
				if (cfg.Config.PRINT) {
					Log.Info(e);
				}
			}
			apdat_.PlaySe(6);
			apdat_.AutoSave();
		}

		// Starts the lab work of this confirm on floor_ (technology, analysis, improvement or
		// reinforcement). What goes into the work leaves the stock now; the finish screens give
		// the results. Analysis and technology take the minutes of inserting their items.
		private void StartLaboTask() {
			LaboTask task = floor_.laboTask_;
			if (type_ == TYPE_LVUP_TECHNOLOGY_CONFIRM) {
				TechnologyData technology = (TechnologyData)object_;
				// levelups_[level] is {item id, count}. That many items leave the stock, and the
				// time is the count times one item's work time.
				int[] need = technology.levelups_[technology.level_];
				ItemData item = apdat_.itemData_[need[0]];
				item.AddStock(-need[1]);
				task.Start(LaboTask.TYPE_TECHNOLOGY, new DataPack(technology.id_), need[1] * LaboTask.GetWorkTime(null, new Item(item), true));
			} else if (type_ == TYPE_ANALYZE_CONFIRM) {
				// An item's analysis takes it apart and yields what its first data row names {item
				// id, count}; materials, whose data are their reinforce effects, yield nothing.
				List<int[]> results = new List<int[]>();
				long time = 0L;
				DataPack target = new DataPack();
				for (int i = 0; i < list1_.Length; i++) {
					if (list1_[i] == -1) {
						continue;
					}
					Item item = apdat_.items_[list1_[i]];
					ItemData data = item.GetData();
					// Example rows: an item whose data row is {12, 3} gives {id, quality, 1, 12,
					// quality, 3}; a material gives {id, quality, 1, -1, quality, 1}.
					int[] product = data.category_ != Item.CATEGORY_MATERIAL && data.data_.Length > 0 ? data.data_[0] : new int[0];
					results.Add(new int[] { data.id_, item.GetQuality(), 1, product.Length > 0 ? product[0] : -1, item.GetQuality(), product.Length > 1 ? product[1] : 1 });
					// Times add up over the items, and each item leaves the stock by one.
					time += LaboTask.GetWorkTime(null, item, true);
					item.AddStock(-1L);
					if (target.data_ == null) {
						target = new DataPack(item);
					}
				}
				// A task always has a target (the first item on the table).
				task.Start(LaboTask.TYPE_ANALYZE, target, time);
				task.analyzeResult_ = results.ToArray();
			} else if (type_ == TYPE_IMPROVE_CONFIRM) {
				// The plane keeps its old parts while it is worked on; the new ones wait in the task.
				long time = apdat_.GetAirplaneImproveTime(airplane_, ary1_);
				java.util.Vector news = new java.util.Vector();
				for (int i = 0; i < ary1_.Size(); i++) {
					// ary1_ holds the plane's old parts by slot. Slots whose fitted part differs
					// become packs, with their slot in opt_.
					if (airplane_.parts_[0][i] != ary1_.ElementAt(i)) {
						news.AddElement(new DataPack(airplane_.parts_[0][i]).SetOption(i));
					}
				}
				for (int i = 0; i < ary1_.Size(); i++) {
					Parts old = (Parts)ary1_.ElementAt(i);
					apdat_.parts_.RemoveElement(old);
					// The old parts go back on the plane and leave the stock list.
					airplane_.parts_[0][i] = old;
				}
				task.Start(LaboTask.TYPE_IMPROVE, new DataPack(airplane_), time);
				task.insertData_ = news;
			} else if (type_ == TYPE_REINFORCE_CONFIRM) {
				// qlist2_ rows {slot, item index, recycle price (-1: dropped)} are the slots to
				// clear; qlist1_ rows {item index, fitted, recycled} with a new item are filled.
				long time = apdat_.GetPartsReinforceTime(parts_, qlist1_);
				java.util.Vector packs = new java.util.Vector();
				for (int i = 0; i < qlist2_.Length; i++) {
					// A cleared item comes back into the stock unless its price is -1, and every
					// cleared slot becomes a pack of its slot number.
					if (qlist2_[i][2] != -1) {
						apdat_.items_[qlist2_[i][1]].AddStock(1L);
					}
					packs.AddElement(new DataPack(qlist2_[i][0]));
				}
				for (int i = 0; i < qlist1_.Length; i++) {
					// Only new items (not yet fitted) leave the stock, each as a pack carrying its
					// slot.
					if (qlist1_[i][0] != -1 && qlist1_[i][1] == 0) {
						Item item = apdat_.items_[qlist1_[i][0]];
						item.AddStock(-1L);
						packs.AddElement(new DataPack(item).SetOption(i));
					}
				}
				task.Start(LaboTask.TYPE_REINFORCE, new DataPack(parts_), time);
				task.insertData_ = packs;
			}
		}

		// The special training: the character runs at the target (modes 0 to 2), the gain is
		// counted (2), the statuses rise (3, 4) and the result is shown (5).
		private bool UpdatePowerupExec() {
			frame_++;
			// The background scrolls 4 pixels a frame until the count is over.
			list1_[0] += mode_ <= 2 ? 4 : 0;
			for (int i = 0; i < qlist1_.Length; i++) {
				// Effect and bounce timers run once started, meaning once they are not zero.
				if (qlist1_[i][1] != 0) {
					qlist1_[i][1]++;
				}
				if (qlist1_[i][3] != 0) {
					qlist1_[i][3]++;
				}
			}
			for (int i = ary1_.Size() - 1; i >= 0; i--) {
				int[] bullet = (int[])ary1_.ElementAt(i);
				// Bullets {age, x, y, target x, target y} close a third of the way each frame and
				// vanish after 10 frames.
				bullet[1] += (bullet[3] - bullet[1]) / 3;
				bullet[2] += (bullet[4] - bullet[2]) / 3;
				if (++bullet[0] >= 10) {
					ary1_.RemoveElementAt(i);
				}
			}
			bool skip = canvas_.CheckKeyPulse(1048576);
			if (mode_ == 0) {
				// The character slides from -60 to -20 over 10 frames.
				list1_[1] = Graph.Easing(-60, -20, 10, frame_, 0);
				list2_[1] = apdat_.GetBodyFrame(3, loopCounter_);
				if (frame_ >= 10 || skip) {
					mode_ = 1;
					frame_ = 0;
				}
			} else if (mode_ == 1) {
				if (frame_ >= 15 || skip) {
					int gain = 0;
					for (int i = 0; i < list3_.Length; i++) {
						gain += list3_[i];
					}
					list1_[3] = gain;
					list1_[4] = 0;
					mode_ = 2;
					frame_ = 0;
					apdat_.PlaySe(6);
				}
			} else if (mode_ == 2) {
				// The counted gain rises by 1 a frame, or jumps to the total on confirm. The next
				// phase also needs 10 frames.
				list1_[4] = AppData.ClampMax(list1_[4] + 1, list1_[3]);
				if (skip) {
					list1_[4] = list1_[3];
				}
				if (list1_[4] >= list1_[3] && frame_ >= 10) {
					mode_ = 3;
					frame_ = 0;
				}
			} else if (mode_ == 3) {
				if (frame_ >= 10 || skip) {
					// The allotted points go into the statuses.
					for (int i = 0; i < list3_.Length; i++) {
						if (list3_[i] <= 0) {
							continue;
						}
						// status_ holds shorts, so the gain is cast. powerupStatus_ keeps the
						// training total.
						chara_.status_[i] += (short)list3_[i];
						chara_.powerupStatus_[i] += list3_[i];
						qlist1_[i][1] = 1;
						qlist1_[i][3] = 1;
						// A bullet flies from the position in qlist2_[8] to that status's icon.
						ary1_.AddElement(new int[] { 0, qlist2_[8][0], qlist2_[8][1], qlist2_[i][0], qlist2_[i][1] });
					}
					mode_ = 4;
					frame_ = 0;
				}
			} else if (mode_ == 4) {
				if (frame_ >= 20 || skip) {
					int sum = list1_[3];
					// The grade is 2 from 10 points and 1 from 3, else 0: 12 gives 2 and 5 gives
					// 1.
					list1_[7] = sum >= 10 ? 2 : sum >= 3 ? 1 : 0;
					mode_ = 5;
					frame_ = 0;
					// Saves once the statuses have changed.
					apdat_.AutoSave();
				}
			} else if (mode_ == 5) {
				// The result closes on confirm after 5 frames.
				if (skip && frame_ >= 5) {
					return base.Pop();
				}
			}
			return true;
		}

		// Departure planning: selects_ {slot, kind} (kind 0 plane, 1 pilot, 2 item cell, 3 the
		// departure button).
		private bool UpdatePlan() {
			if (dialog_ != null) {
				SubForm work = dialog_;
				dialog_ = null;
				int slot = selects_[0];
				if (work.type_ == 29 && work.result_ != -1) {
					// Planes from the salvage or trunk lists (ids from 100), and -99, leave the
					// slot without a plane.
					qlist1_[slot][1] = work.result_ == -99 || work.result_ >= 100 ? -1 : work.result_;
				} else if (work.type_ == 44 && work.result_ != -1) {
					// A pilot chosen for this slot is removed from every other slot.
					qlist1_[slot][0] = work.result_ == -99 ? -1 : work.result_;
					for (int i = 0; i < qlist1_.Length; i++) {
						if (i != slot && qlist1_[i][0] == qlist1_[slot][0]) {
							qlist1_[i][0] = -1;
						}
					}
				} else if (work.type_ == TYPE_LUNCH_SELECT && work.result_ != -1) {
					itemData_ = work.itemData_;
				}
			}
			int kind = selects_[1];
			// The item kind has one cell more than the inventory, the lunch cell at the end; the
			// button kind has one cell.
			int count = kind == 2 ? adventureInventory_.Length + 1 : kind == 3 ? 1 : qlist1_.Length;
			if (canvas_.CheckKeyRepeat(65536)) {
				selects_[0] = (selects_[0] - 1 + count) % count;
			} else if (canvas_.CheckKeyRepeat(262144)) {
				selects_[0] = (selects_[0] + 1) % count;
			}
			int kinds = enableInventory_ ? 4 : 3;
			if (canvas_.CheckKeyRepeat(131072) || canvas_.CheckKeyRepeat(524288)) {
				int step = canvas_.CheckKeyRepeat(131072) ? -1 : 1;
				// Kinds wrap over 0 to 3; with the inventory off, kind 2 is passed over in the
				// direction moved.
				kind = (kind + step + 4) % 4;
				if (!enableInventory_ && kind == 2) {
					kind = (kind + step + 4) % 4;
				}
				selects_[1] = kind;
				int max = kind == 2 ? adventureInventory_.Length : kind == 3 ? 0 : qlist1_.Length - 1;
				// The cell is clamped to the new kind's range.
				selects_[0] = AppData.Clamp(selects_[0], 0, max);
			}
			// Key 33554432 acts as confirm here too.
			if (canvas_.CheckKeyPulse(1048576) || canvas_.CheckKeyPulse(33554432)) {
				int slot = selects_[0];
				if (kind == 0) {
					dialog_ = new SubForm(29);
					dialog_.qlist1_ = qlist1_;
					dialog_.chara_ = qlist1_[slot][0] == -1 ? null : apdat_.characters_[qlist1_[slot][0]];
					return base.Push(dialog_);
				} else if (kind == 1) {
					dialog_ = new SubForm(44);
					if (qlist1_[slot][0] != -1) {
						dialog_.chara_ = apdat_.characters_[qlist1_[slot][0]];
					}
					return base.Push(dialog_);
				} else if (kind == 2) {
					// The last item cell opens the lunch list, only once flag 0x20000 is set.
					if (slot == adventureInventory_.Length) {
						if (!apdat_.Check(0x20000L)) {
							return true;
						}
						dialog_ = new SubForm(TYPE_LUNCH_SELECT);
						dialog_.itemData_ = itemData_;
						dialog_.value3_ = value3_;
						return base.Push(dialog_);
					}
					// Confirm on an item cell cycles to the next usable command item, goes back to
					// -1 (empty) after the last, and marks the cell as owned.
					adventureInventory_[slot][0] = NextCommandItem(adventureInventory_[slot][0]);
					adventureInventory_[slot][1] = 0;
					return true;
				}
				return Depart();
			} else if (apdat_.IsPushSoftLabel(3)) {
				return base.Pop();
			}
			return true;
		}

		// The command item after id (-1: before the first) that an inventory slot can take: an
		// item in stock whose data names a skill of the field or the battle (as the inventory
		// list reads it); -1 after the last.
		private int NextCommandItem(int id) {
			// Example: from -1 the search starts at item 0.
			for (int i = id + 1; i < apdat_.itemData_.Length; i++) {
				ItemData item = apdat_.itemData_[i];
				if (item == null || item.GetStock() <= 0L || item.data_.Length == 0 || item.data_[0].Length == 0) {
					continue;
				}
				int skill = item.data_[0][0];
				if (0 <= skill && skill < apdat_.skillData_.Length && apdat_.skillData_[skill] != null
					&& (apdat_.skillData_[skill].IsBattle() || apdat_.skillData_[skill].IsField())) {
					return i;
				}
			}
			return -1;
		}

		// Checks the party, the stamina and the money, sets the battle team and starts the
		// departure: the consort list (task 0) for a stage or a quest, task 1 for the arena.
		private bool Depart() {
			List<Character> pilots = new List<Character>();
			for (int i = 0; i < qlist1_.Length; i++) {
				// A slot counts only with both a pilot and a plane.
				if (qlist1_[i][0] == -1 || qlist1_[i][1] == -1) {
					continue;
				}
				pilots.Add(apdat_.characters_[qlist1_[i][0]]);
			}
			if (pilots.Count == 0) {
				return Push(LT("subform text 13"));
			}
			// The stamina cost is the arena's for an arena plan, else the quest's, else the
			// stage's, and 0 with none of these.
			int stamina = type_ == TYPE_ARENA_PLAN ? apdat_.GetArenaCost(arenaTeam_)
				: quest_ != null ? quest_.GetStaminaCost() : stage_ == null ? 0 : stage_.GetStaminaCost();
			if (stamina > (int)apdat_.save_.ints[25]) {
				return base.Push(MakeStaminaDialog());
			}
			long cost = stage_ == null || type_ == TYPE_ARENA_PLAN ? 0L : stage_.GetDepartCost();
			// The lunch price is added while value3_ is 0.
			if (itemData_ != null && value3_ == 0) {
				cost += itemData_.GetPrice();
			}
			if (!apdat_.CheckMoney(cost)) {
				return Push(LT("出発費用が不足しています"));
			}
			// The battle team is emptied and filled in slot order, each pilot taking the hangar
			// plane at its index.
			for (int i = 0; i < apdat_.battleTeam_.Length; i++) {
				apdat_.battleTeam_[i] = null;
			}
			int member = 0;
			for (int i = 0; i < qlist1_.Length && member < apdat_.battleTeam_.Length; i++) {
				if (qlist1_[i][0] == -1 || qlist1_[i][1] == -1) {
					continue;
				}
				Character pilot = apdat_.characters_[qlist1_[i][0]];
				pilot.plane_ = (Airplane)apdat_.airplanes_.ElementAt(qlist1_[i][1]);
				apdat_.battleTeam_[member++] = pilot;
			}
			// Arena plans run task 1 and the others task 0.
			ThreadStart(type_ == TYPE_ARENA_PLAN ? 1 : 0, null);
			return true;
		}

		//------------------------------
		// 描画
		//------------------------------
		private const int COLOR_TEXT = unchecked((int)0xFF1E1E1E);
		private const int COLOR_HINT = unchecked((int)0xFF3C64C8);
		private const int COLOR_WINDOW = unchecked((int)0xFFFFFFF0);

		// Each type draws in one of the pieces _draw1 to _draw5, from its state only; the touch
		// areas are registered again every frame.
		public override void Draw(Graphics g) {
			// With untilActiveHide_ set nothing is drawn.
			if (untilActiveHide_) {
				return;
			}
			// A wait with waitArg_ 1 blacks out the whole screen instead of drawing anything else.
			if (type_ == 12 && waitArg_ == 1) {
				g.SetColor(0, 0, 0);
				g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
				return;
			}
			_draw1(g);
		}

		// A window of w x h in the middle of the screen with title; the box inside leaves
		// marginX at the sides, headerH over it (for a hint line), footerH under it (for a
		// command) and titleGap more under the title. Returns {x, y, w, h, right, bottom, box top,
		// box right, box bottom, box left, box width, box height}.
		public int[] DrawWindow(Graphics g, int w, int h, string title, int marginX, int headerH, int footerH, int titleGap) {
			return DrawWindow(g, w, h, title, marginX, headerH, footerH, titleGap, 0, 1);
		}

		// With pages above 1 the page number and the arrows to turn it are shown by the title.
		public int[] DrawWindow(Graphics g, int w, int h, string title, int marginX, int headerH, int footerH, int titleGap, int page, int pages) {
			int gw = view_.GetGameWidth();
			int gh = view_.GetGameHeight();
			int x = (gw - w) / 2;
			// The window is centred; a window taller than the screen starts at its top.
			int y = AppData.ClampMin((gh - h) / 2, 0);
			g.SetColor(COLOR_WINDOW);
			g.FillRect(x, y, w, h);
			g.SetColor(AppData.COLOR_LINE);
			g.DrawRect2(x, y, w, h);
			int titleH = 16;
			if (title != null && title.Length > 0) {
				g.SetColor(COLOR_TEXT);
				g.DrawString(title, x + w / 2, y + 3, Graphics.HCENTER);
			}
			if (pages > 1) {
				g.SetColor(COLOR_TEXT);
				g.DrawString((page + 1) + "/" + pages, x + w - 8, y + 3, Graphics.RIGHT);
				surface.GameView.AddTouch(g, 27, x + 2, y, 20, titleH, 0);
				surface.GameView.AddTouch(g, 28, x + w - 22, y, 20, titleH, 0);
			}
			// Example: with headerH 8 and no gap, the box starts 16 pixels below the window top.
			int top = y + titleH + headerH - 8 + titleGap / 2;
			int left = x + marginX;
			int right = x + w - marginX;
			int bottom = y + h - footerH;
			// A footer too large for the window leaves a box of height 0.
			if (bottom < top) {
				bottom = top;
			}
			g.SetColor(AppData.COLOR_LINE);
			g.DrawRect2(left, top, right - left, bottom - top);
			return new int[] { x, y, w, h, x + w, y + h, top, right, bottom, left, right - left, bottom - top };
		}

		// The line for a hint over the box whose top is top.
		public int GetBoxHeaderY(int top) {
			return top - 15;
		}

		// The line for the command under the box whose bottom is bottom.
		public int GetBoxFooterY(int bottom) {
			return bottom + 4;
		}

		// A command button with text at x, y (anchor as DrawString), padded by pad at the sides;
		// selected fills it. Returns {x, y, width, height}.
		public int[] DrawCommand(Graphics g, string text, int x, int y, int anchor, bool selected, int pad, bool focus) {
			int w = g.StringWidth(text) + pad * 2;
			int h = 15;
			// Only the horizontal anchor bits are used, y is always the text's top, and the frame
			// starts 1 pixel above it.
			int[] xy = Graphics.GetAnchorPosition(x, y, w, h, anchor & (Graphics.HCENTER | Graphics.RIGHT));
			if (selected) {
				g.SetColor(AppData.COLOR_SELECT_BG);
				g.FillRect(xy[0], xy[1] - 1, w, h);
				g.SetColor(AppData.COLOR_SELECT_TEXT);
			} else {
				g.SetColor(AppData.COLOR_LINE);
				g.DrawRect2(xy[0], xy[1] - 1, w, h);
				g.SetColor(COLOR_TEXT);
			}
			g.DrawString(text, xy[0] + w / 2, xy[1], Graphics.HCENTER);
			// A focused button gets sprite 2 of the common resources at its left.
			if (focus) {
				apdat_.resCom_.DrawSeb(g, xy[0] - 6, xy[1] + 6, 2);
			}
			return new int[] { xy[0], xy[1] - 1, w, h };
		}

		// The scroll bar at the right of the box of pos for total rows (or pixels), visible at a
		// time; nothing when all are seen.
		public void DrawScroll(Graphics g, int[] pos, int total, int visible, int offset, int touchType) {
			if (total <= visible || total <= 0) {
				return;
			}
			int barX = pos[7] - 4;
			int top = pos[6] + 2 + offset;
			int height = pos[11] - 4 - offset;
			int knobH = AppData.ClampMin(height * visible / total, 6);
			int value = touchType == -1 ? scrollValue_ * total / AppData.ClampMin(total, 1) : scrollValue_;
			// Example: with a box height of 100, 12 rows and 6 visible, the knob is 50 high, and
			// scrollValue_ 3 puts it 25 down.
			int knobY = top + (height - knobH) * AppData.ClampMax(value, total - visible) / AppData.ClampMin(total - visible, 1);
			g.SetColor(AppData.COLOR_LINE);
			g.FillRect(barX, top, 2, height);
			g.SetColor(AppData.COLOR_SELECT_BG);
			g.FillRect(barX - 1, knobY, 4, knobH);
		}

		// The hangar behind a plane slot (a floor line at floorY).
		public void DrawHanger(Graphics g, int x, int y, int w, int h, int floorY, float scale, bool dark) {
			g.SetColor(dark ? Graphics.GetColorOfRGB(60, 60, 60) : Graphics.GetColorOfRGB(220, 220, 210));
			g.FillRect(x, floorY, w, AppData.ClampMin(y + h - floorY, 0));
			g.SetColor(AppData.COLOR_LINE);
			g.DrawLine(x, floorY, x + w, floorY, 1);
		}

		// The map of stage (w x h at x, y), with marks (chip numbers) shown; returns the scale.
		public float DrawMiniMap(Graphics g, int ox, int oy, int w, int h, int left, int top, StageData stage, int[] marks) {
			g.SetColor(Graphics.GetColorOfRGB(200, 220, 200));
			g.FillRect(ox, oy, w, h);
			g.SetColor(AppData.COLOR_LINE);
			g.DrawRect2(ox, oy, w, h);
			if (stage != null) {
				g.SetColor(COLOR_TEXT);
				g.DrawString(stage.name_, ox + w / 2, oy + h / 2 - 6, Graphics.HCENTER);
			}
			return 1f;
		}

		// Rows text at the box of pos from its top, visible at a time from scrollValue_; select_
		// is filled and every row is a touch area (13, 0x20000 | row).
		private void DrawRows(Graphics g, int[] pos, string[] rows, int visible, int rowH) {
			DrawRows(g, pos, rows, null, visible, rowH);
		}

		private void DrawRows(Graphics g, int[] pos, string[] rows, string[] values, int visible, int rowH) {
			int x = pos[9] + 14;
			int y = pos[6] + 4;
			int w = pos[7] - 6 - x;
			// Rows scrollValue_ to scrollValue_ + visible - 1 are drawn. Touch value 0x20000 | row
			// sets select_ through SetTouchValue.
			for (int i = scrollValue_; i < scrollValue_ + visible && i < rows.Length; i++) {
				bool selected = select_ == i;
				if (selected) {
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(x - 1, y - 1, w + 2, rowH - 2);
					apdat_.resCom_.seb[2].Draw(g, x - 10, y + 6, apdat_.resCom_.img, -1);
				}
				g.SetColor(selected ? AppData.COLOR_SELECT_TEXT : COLOR_TEXT);
				g.DrawString(rows[i] ?? "", x, y);
				if (values != null && i < values.Length && values[i] != null) {
					g.DrawString(values[i], pos[7] - 8, y, Graphics.RIGHT);
				}
				// A belongings row is used by its touch (key 0x2000000); other rows are chosen.
				surface.GameView.AddTouch(g, 13, x - 1, y - 1, w + 2, rowH - 2, 0x20000 | i,
					type_ == TYPE_BELONGINGS || type_ == TYPE_SWEEP_ITEM ? kairo.unity.surface.TouchOption.Create().Keys(33554432) : null);
				y += rowH;
			}
			DrawScroll(g, pos, rows.Length, visible, 0, 0x20000);
		}

		// Lines of text from the top of the box of pos.
		private void DrawLines(Graphics g, int[] pos, string[] lines, int from) {
			int y = pos[6] + 4 + from;
			g.SetColor(COLOR_TEXT);
			for (int i = 0; i < lines.Length; i++) {
				if (lines[i] != null) {
					g.DrawString(lines[i], pos[9] + 8, y);
				}
				// Each line takes 14 pixels, and a null line leaves its gap.
				y += 14;
			}
		}

		// The button under the box that closes (touch 2 presses confirm).
		private void DrawOkButton(Graphics g, int[] pos, string text, int value = 0) {
			int[] xy = DrawCommand(g, text, view_.GetGameWidth() / 2, GetBoxFooterY(pos[8]), Graphics.HCENTER, true, 10, false);
			// value goes with touch 2; it is 0 by default.
			surface.GameView.AddTouch(g, 2, xy[0], xy[1], xy[2], xy[3], value);
		}

		// A window with title, lines of text and (once opened, frame_ 17) the close button.
		private int[] DrawNotice(Graphics g, string title, string[] lines) {
			// 14 pixels a line on top of 60 for the title and button.
			int h = 60 + lines.Length * 14;
			int[] pos = DrawWindow(g, 218, h, title, 8, 8, 21, 0);
			DrawLines(g, pos, lines, 0);
			if (frame_ >= 17) {
				DrawOkButton(g, pos, LT("OK"));
			}
			return pos;
		}

		// A list window: title, hint, the rows and the back command.
		private int[] DrawList(Graphics g, string title, string hint, string[] rows, string[] values, int visible) {
			int rowH = 16;
			// The window grows by 16 pixels for each visible row.
			int[] pos = DrawWindow(g, 218, 70 + visible * rowH, title, 8, 24, 8, 0);
			if (hint != null) {
				g.SetColor(COLOR_HINT);
				g.DrawString(hint, view_.GetGameWidth() / 2, GetBoxHeaderY(pos[6]), Graphics.HCENTER);
			}
			if (rows.Length == 0) {
				g.SetColor(COLOR_TEXT);
				g.DrawString(LT("subform text 14"), view_.GetGameWidth() / 2, pos[6] + 8, Graphics.HCENTER);
			}
			DrawRows(g, pos, rows, values, visible, rowH);
			return pos;
		}

		private string CharaName(int id) {
			if (id < 0 || id >= apdat_.characters_.Length || apdat_.characters_[id] == null) {
				return "";
			}
			return apdat_.characters_[id].name_;
		}

		private string PlaneName(int listId) {
			if (listId == -1) {
				return LT("subform text 15");
			}
			Airplane plane = ListedPlane(listId);
			return plane == null ? "" : plane.GetName();
		}

		// The plane a list id names to draw, null for -1 or a plane gone since (a screen under a
		// sale draws once before it rebuilds its list).
		private Airplane ListedPlane(int id) {
			java.util.Vector list = id >= 200 ? apdat_.trunkAirplanes_ : id >= 100 ? apdat_.salvageAirplanes_ : apdat_.airplanes_;
			int index = id >= 200 ? id - 200 : id >= 100 ? id - 100 : id;
			// Out-of-range ids give null instead of failing.
			return 0 <= index && index < list.Size() ? (Airplane)list.ElementAt(index) : null;
		}

		private static string[] Lines(string text) {
			// "<br>" counts as a line break.
			return text == null ? new string[0] : StringUtil.Split(text.Replace("<br>", "\n"), "\n");
		}

		//------------------------------
		// 描画 1: ダイアログ・会話・イベント・ニュース・メニュー
		//------------------------------
		private void _draw1(Graphics g) {
			if (type_ == 1 || type_ == 14 || type_ == TYPE_DIALOG_STAMINA || type_ == TYPE_DIALOG_MONEY
				|| type_ == TYPE_DIALOG_INSTALL || type_ == TYPE_DIALOG_MEDAL) {
				List<string> lines = new List<string>(Lines(text_));
				if (type_ == TYPE_DIALOG_MEDAL || type_ == TYPE_DIALOG_MONEY || type_ == TYPE_DIALOG_STAMINA) {
					// The medal, money and stamina dialogs add the medals held; the money dialog
					// also adds its medal price.
					lines.Add(LT("subform text 16 <0>", "" + apdat_.GetMedal()));
				}
				if (type_ == TYPE_DIALOG_MONEY) {
					lines.Add(LT("subform text 17 <0>", "" + value1_));
				}
				int[] pos = DrawWindow(g, 200, 50 + lines.Count * 14, "", 8, 8, 21, 0);
				DrawLines(g, pos, lines.ToArray(), 0);
				int y = GetBoxFooterY(pos[8]);
				for (int i = 0; i < selectButtons_.Length; i++) {
					// The buttons share the box width evenly, each centred on area[2].
					int[] area = apdat_.GetEvenlyDivisionArea(pos[9], pos[7], 0, i, selectButtons_.Length);
					int[] xy = DrawCommand(g, selectButtons_[i], area[2], y, Graphics.HCENTER, select_ == i, 6, false);
					surface.GameView.AddTouch(g, 13, xy[0], xy[1], xy[2], xy[3], 0x20000 | i);
				}
			} else if (type_ == 0) {
				int gh = view_.GetGameHeight();
				int h = 76;
				int x = 10;
				// The talk window sits 8 pixels above the bottom of the screen.
				int y = gh - h - 8;
				g.SetColor(COLOR_WINDOW);
				g.FillRect(x, y, 220, h);
				g.SetColor(AppData.COLOR_LINE);
				g.DrawRect2(x, y, 220, h);
				g.SetColor(COLOR_HINT);
				g.DrawString(CharaName(humanCharaIndex_), x + 8, y + 4);
				if (textLay_ != null) {
					textLay_.Draw(g, x + 10, y + 22, 0);
				}
				surface.GameView.AddTouch(2);
			} else if (type_ == 7) {
				int[] pos = DrawWindow(g, 218, 110, "", 8, 8, 21, 0);
				if (humanCharaIndex_ >= 0) {
					g.SetColor(COLOR_HINT);
					g.DrawString(CharaName(humanCharaIndex_), pos[9] + 6, pos[6] - 12);
				}
				if (textLay_ != null) {
					textLay_.Draw(g, pos[9] + 8, pos[6] + 6, 0);
				}
				// The event counts frames as it draws, and OK shows from frame 17.
				frame_++;
				if (frame_ >= 17) {
					DrawOkButton(g, pos, LT("OK"));
				}
			} else if (type_ == 11) {
				string text = textAry_ != null && page_ < textAry_.Length ? textAry_[page_] : "";
				string[] lines = Lines(text);
				int[] pos = DrawWindow(g, 218, 90 + lines.Length * 14, LT("news title"), 8, 8, 21, 0, page_, pagesNum_);
				DrawLines(g, pos, lines, 0);
				// The last page gets its own button label.
				DrawOkButton(g, pos, page_ + 1 < pagesNum_ ? LT("subform text 18") : LT("subform text 19"));
			} else if (type_ == 12) {
				// Only the wait; the forms below stay on the screen.
			} else if (type_ == 32) {
				// The banner sits at y_, or is centred when y_ is 0. In mode 0 the whole band is a
				// touch area for touch 2.
				int y = y_ == 0 ? view_.GetGameHeight() / 2 - 20 : y_;
				g.SetColor(COLOR_WINDOW);
				g.FillRect(0, y, view_.GetGameWidth(), 40);
				g.SetColor(COLOR_TEXT);
				g.DrawString(text_ ?? "", view_.GetGameWidth() / 2, y + 6, Graphics.HCENTER);
				if (mode_ == 0) {
					g.DrawString(LT("OK"), view_.GetGameWidth() / 2, y + 22, Graphics.HCENTER);
					surface.GameView.AddTouch(g, 2, 0, y, view_.GetGameWidth(), 40);
				}
			} else if (IsMenu()) {
				DrawMenu(g);
			} else {
				_draw2(g);
			}
		}

		// A menu at x_, y_: its item names, select_ filled.
		private void DrawMenu(Graphics g) {
			string[] names;
			if (type_ == TYPE_PLANE_SORT_MENU) {
				names = new string[] { LT("subform text 20"), LT("subform text 21"), LT("subform text 22"), LT("subform text 23") };
			} else {
				names = new string[list1_.Length];
				for (int i = 0; i < list1_.Length; i++) {
					names[i] = LT(MENU_TEXTS[list1_[i]]);
				}
			}
			int w = 80;
			int rowH = 25;
			int x = x_;
			// Command menus open upward from y_ with 8 pixels to spare; other menus open downward.
			int y = y_ - (type_ == TYPE_CHARA_COMMAND_MENU || type_ == TYPE_LOST_COMMAND_MENU ? names.Length * rowH + 8 : 0);
			if (type_ == TYPE_PLANE_SORT_MENU) {
				// The sort menu is centred on the screen.
				x = (view_.GetGameWidth() - w) / 2;
				y = (view_.GetGameHeight() - names.Length * rowH) / 2;
			}
			g.SetColor(COLOR_WINDOW);
			g.FillRect(x, y, w, names.Length * rowH + 4);
			g.SetColor(AppData.COLOR_LINE);
			g.DrawRect2(x, y, w, names.Length * rowH + 4);
			for (int i = 0; i < names.Length; i++) {
				int ry = y + 2 + i * rowH;
				if (select_ == i) {
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(x + 2, ry, w - 4, rowH - 2);
					g.SetColor(AppData.COLOR_SELECT_TEXT);
				} else {
					g.SetColor(COLOR_TEXT);
				}
				g.DrawString(names[i], x + 8, ry + 6);
				surface.GameView.AddTouch(g, 13, x + 2, ry, w - 4, rowH - 2, 0x20000 | i);
			}
			// The main menu notes how many harvests are waiting.
			if (type_ == 2 && harvestPanel_ != null && harvestPanel_.Size() > 0) {
				g.SetColor(COLOR_TEXT);
				g.DrawString(LT("subform text 24 <0>", "" + harvestPanel_.Size()), x, y + names.Length * rowH + 10);
			}
		}

		//------------------------------
		// 描画 2: 設定・遊び方・セーブ・キャラクター
		//------------------------------
		private void _draw2(Graphics g) {
			if (type_ == 8) {
				string[] rows = new string[CONFIG_NAMES.Length];
				string[] values = new string[CONFIG_NAMES.Length];
				for (int i = 0; i < CONFIG_NAMES.Length; i++) {
					rows[i] = LT(CONFIG_NAMES[i]);
					// Each setting's value is read through GetTouchValue with its type code.
					int value = GetTouchValue(CONFIG_VALUES[i], 0);
					if (CONFIG_VALUE_REVERSE[i]) {
						// Reversed settings show a stored 1 as OFF.
						value = (value + 1) % 2;
					}
					if (i == 3) {
						value = value == -1 ? 0 : 1;
					}
					values[i] = CONFIG_VALUE_NAMES[i][AppData.Clamp(value, 0, CONFIG_VALUE_NAMES[i].Length - 1)];
				}
				int[] pos = DrawList(g, LT("subform text 25"), LT("subform text 26"), rows, values, rows.Length);
				// The arrows beside each value (27 less, 28 more; OnTouchEvent).
				for (int i = 0; i < rows.Length; i++) {
					// The arrow touches line up with DrawList's 16-pixel rows, and OnTouchEvent
					// handles them.
					int y = pos[6] + 3 + i * 16;
					surface.GameView.AddTouch(g, 27, pos[7] - 58, y, 14, 14, 0x20000 | i);
					surface.GameView.AddTouch(g, 28, pos[7] - 6, y, 14, 14, 0x20000 | i);
				}
			} else if (type_ == 9) {
				int[] pos = DrawWindow(g, 218, 230, LT("subform text 27"), 8, 8, 21, 0, page_, apdat_.manualTexts_.Length);
				if (textLay_ != null) {
					textLay_.Draw(g, pos[9] + 8, pos[6] + 4, 0);
				}
				string[] rows = { LT("subform text 18"), LT("subform text 28") };
				int y = GetBoxFooterY(pos[8]);
				for (int i = 0; i < rows.Length; i++) {
					int[] area = apdat_.GetEvenlyDivisionArea(pos[9], pos[7], 0, i, rows.Length);
					// Only page 0 shows a selected button.
					int[] xy = DrawCommand(g, rows[i], area[2], y, Graphics.HCENTER, page_ == 0 && select_ == i, 6, false);
					surface.GameView.AddTouch(g, 13, xy[0], xy[1], xy[2], xy[3], 0x20000 | i);
				}
			} else if (type_ == 10) {
				// Until saveState_ is 2, a waiting text shows without a button.
				string text = saveState_ == 2 ? text_ : LT("subform text 29");
				int[] pos = DrawWindow(g, 200, 70, LT("subform text 30"), 8, 8, 21, 0);
				DrawLines(g, pos, Lines(text), 0);
				if (saveState_ == 2) {
					DrawOkButton(g, pos, LT("OK"));
				}
			} else if (type_ == TYPE_AUTO_SAVE) {
				// Saves and closes in its first update.
			} else if (type_ == 15 || type_ == 44 || type_ == TYPE_CHARA_JOB || type_ == 16 || type_ == 17
				|| type_ == TYPE_MERCENARY_EXPIRED || type_ == TYPE_PUPIL_SELECT || type_ == TYPE_PUPIL_DELETE
				|| type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_ARENA_CHARA_INFO) {
				DrawCharaPage(g);
			} else if (type_ == 18 || type_ == TYPE_PUPIL_SELECT_LIST || type_ == TYPE_PUPIL_DELETE_LIST) {
				string[] rows = new string[list1_.Length];
				string[] values = new string[list1_.Length];
				for (int i = 0; i < list1_.Length; i++) {
					// -1 is the new-pupil row, which has no level.
					if (list1_[i] == -1) {
						rows[i] = LT("subform text 31");
						continue;
					}
					Character c = apdat_.characters_[list1_[i]];
					rows[i] = c.name_;
					values[i] = "Lv." + c.level_;
				}
				string title = type_ == 18 ? LT("subform text 32") : type_ == TYPE_PUPIL_SELECT_LIST ? LT("subform text 33") : LT("subform text 34");
				DrawList(g, title, null, rows, values, type_ == 18 ? 6 : 4);
			} else if (type_ == TYPE_RECRUIT_LIST) {
				string[] rows = new string[ary1_.Size()];
				string[] values = new string[ary1_.Size()];
				for (int i = 0; i < rows.Length; i++) {
					DataPack pack = (DataPack)ary1_.ElementAt(i);
					Character c = pack.GetChara();
					rows[i] = c.name_;
					// The fee comes from the pack's first option.
					values[i] = pack.opt_ != null && pack.opt_.Length > 0 ? YEN(pack.opt_[0]) : "";
				}
				DrawList(g, LT("subform text 35"), LT("subform text 36"), rows, values, 6);
			} else if (type_ == TYPE_ARENA_AIRPLANE_INFO) {
				Character c = (Character)ary1_.ElementAt(page_);
				string[] lines = {
					c.name_, "Lv." + c.level_,
					arenaTeam_ != null ? arenaTeam_.teamName_ : "" };
				int[] pos = DrawWindow(g, 218, 120, LT("subform text 37"), 8, 8, 21, 0, page_, ary1_.Size());
				DrawLines(g, pos, lines, 0);
				DrawOkButton(g, pos, LT("subform text 38"));
			} else {
				_draw3(g);
			}
		}

		// A character page: name, job, level, energy and the tab (skills, items or status).
		private void DrawCharaPage(Graphics g) {
			Character c = null;
			string fee = null;
			// The candidate page reads its character and fee from ary1_. Ordinary pages read ids
			// from list1_, where -1 means no one.
			if (type_ == 16) {
				DataPack pack = (DataPack)ary1_.ElementAt(page_);
				c = pack.GetChara();
				fee = YEN(pack.opt_[0]);
			} else if (type_ == TYPE_ARENA_CHARA_INFO) {
				c = (Character)ary1_.ElementAt(page_);
			} else if (list1_.Length > 0 && list1_[page_] != -1) {
				c = apdat_.characters_[list1_[page_]];
			}
			string title = type_ == 16 ? LT("subform text 35") : type_ == 17 ? LT("subform text 39") : type_ == TYPE_MERCENARY_EXPIRED ? LT("subform text 40")
				: type_ == TYPE_CHARA_JOB ? LT("subform text 41") : type_ == 44 ? LT("subform text 42") : type_ == TYPE_USE_TOOL_CHARA ? LT("subform text 43")
				: LT("subform text 32");
			int[] pos = DrawWindow(g, 218, 230, title, 8, 24, 21, 0, page_, list1_.Length);
			// With no character the window stays empty.
			if (c == null) {
				return;
			}
			g.SetColor(COLOR_TEXT);
			g.DrawString(c.name_, pos[9] + 8, GetBoxHeaderY(pos[6]));
			g.DrawString("Lv." + c.level_, pos[7] - 8, GetBoxHeaderY(pos[6]), Graphics.RIGHT);
			List<string> lines = new List<string>();
			JobData job = c.GetJob();
			lines.Add(LT("subform text 44") + " " + (job == null ? "" : job.name_));
			lines.Add(LT("subform text 45") + " " + c.energy_ + "/" + c.GetEnergyMax());
			if (fee != null) {
				lines.Add(LT("subform text 46") + " " + fee);
			}
			if (type_ == TYPE_MERCENARY_EXPIRED && value1_ > 0) {
				lines.Add(LT("subform text 47") + " " + YEN(value1_));
			}
			if (c.IsMercenary()) {
				lines.Add(LT("subform text 48") + " " + c.GetSortieRemain());
			}
			// The tab is tabs_[scrollValue_], or 0 without tabs.
			int tab = tabs_ == null ? 0 : tabs_[AppData.Clamp(scrollValue_, 0, tabs_.Length - 1)];
			if (type_ == TYPE_USE_TOOL_CHARA && mode_ == 1) {
				for (int i = 0; qlist1_ != null && i < qlist1_.Length; i++) {
					int kind = qlist1_[i][0];
					string name = kind == -1 ? LT("subform text 45") : kind == -2 ? LT("subform text 49") : Character.STATUSNAME[kind];
					// Tool rows show the amount applied so far, which is the amount minus the
					// amount left.
					lines.Add(name + " +" + (qlist1_[i][2] - qlist1_[i][1]));
				}
			} else if (tab == 0) {
				lines.Add("[" + LT("subform text 50") + "]");
				for (int i = 0; i < c.equipSkill_.Length; i++) {
					string name = c.equipSkill_[i] == -1 ? "-" : apdat_.skillData_[c.equipSkill_[i]].name_;
					lines.Add((scrollSelect_ == i ? "> " : "  ") + name);
				}
			} else if (tab == 1) {
				lines.Add("[" + LT("subform text 8") + "]");
				for (int i = 0; i < c.equips_.Length; i++) {
					lines.Add((scrollSelect_ == i ? "> " : "  ") + (c.equips_[i] == null ? "-" : c.equips_[i].GetName()));
				}
			} else {
				lines.Add("[" + LT("subform text 51") + "]");
				for (int i = 0; i < Character.MAIN_STATUS.Length; i++) {
					int item = Character.MAIN_STATUS[i];
					lines.Add(Character.STATUSNAME[item] + " " + c.GetStatus(item));
				}
			}
			DrawLines(g, pos, lines.ToArray(), 0);
			// The first two tabs of the member page show two buttons chosen by select2_ (touch
			// 0xC0000) instead of a single command.
			if (type_ == 15 && tab < 2) {
				// Skills (select2_ 0) or the special training (1).
				string[] buttons = { LT("subform text 120"), LT("特別指導") };
				for (int i = 0; i < buttons.Length; i++) {
					int[] area = apdat_.GetEvenlyDivisionArea(pos[9], pos[7], 0, i, buttons.Length);
					int[] xy = DrawCommand(g, buttons[i], area[2], GetBoxFooterY(pos[8]), Graphics.HCENTER, select2_ == i, 6, false);
					surface.GameView.AddTouch(g, 13, xy[0], xy[1], xy[2], xy[3], 0xC0000 | i);
				}
				return;
			}
			string command = type_ == 16 ? LT("subform text 52") : type_ == 17 ? LT("subform text 53") : type_ == TYPE_MERCENARY_EXPIRED ? LT("subform text 54")
				: type_ == 44 ? LT("subform text 55") : type_ == TYPE_PUPIL_SELECT ? LT("subform text 56") : type_ == TYPE_PUPIL_DELETE ? LT("subform text 57")
				: type_ == TYPE_USE_TOOL_CHARA ? (mode_ == 1 ? (switch1_ ? LT("OK") : null) : LT("subform text 58")) : LT("subform text 55");
			if (command != null) {
				DrawOkButton(g, pos, command);
			}
		}

		//------------------------------
		// 描画 3: 飛行機・ショップ
		//------------------------------
		private void _draw3(Graphics g) {
			if (type_ == 19 || type_ == 23 || type_ == 34 || type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2
				|| type_ == TYPE_PAINT_PLANE || type_ == TYPE_COMPOSE_PLANE_SELECT || type_ == TYPE_LOST_PLANE
				|| type_ == TYPE_TRUNK_PUSH_SELECT || type_ == TYPE_TRUNK_POP_SELECT) {
				DrawPlanePage(g);
			} else if (type_ == 28 || type_ == 29 || type_ == TYPE_SALEPLANE_LIST || type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST) {
				string[] rows = new string[list1_.Length];
				string[] values = new string[list1_.Length];
				for (int i = 0; i < list1_.Length; i++) {
					rows[i] = PlaneName(list1_[i]);
					Airplane plane = ListedPlane(list1_[i]);
					if (plane != null) {
						values[i] = plane.durability_ + "/" + plane.GetDurabilityMax(true);
					}
				}
				string title = type_ == TYPE_SALEPLANE_LIST ? LT("subform text 59") : type_ == TYPE_TRUNK_PUSH_LIST ? LT("subform text 60")
					: type_ == TYPE_TRUNK_POP_LIST ? LT("subform text 61") : LT("subform text 62");
				DrawList(g, title, LT("subform text 63 <0> <1>", apdat_.airplanes_.Size() + "\t" + apdat_.GetAirplaneMax()), rows, values, 6);
			} else if (type_ == TYPE_BUY_PLANE_SELECT) {
				Airplane plane = (Airplane)ary1_.ElementAt(page_);
				string[] lines = { plane.GetName(), LT("subform text 64") + " " + YEN(plane.GetPrice()),
					LT("subform text 65") + " " + plane.GetDurabilityMax(true) };
				int[] pos = DrawWindow(g, 218, 120, LT("subform text 66"), 8, 8, 21, 0, page_, ary1_.Size());
				DrawLines(g, pos, lines, 0);
				DrawOkButton(g, pos, LT("subform text 67"));
			} else if (type_ == 21 || type_ == TYPE_TOWN_SHOP || type_ == TYPE_PLANE_SHOP || type_ == TYPE_WEAPON_SHOP
				|| type_ == 99 || type_ == TYPE_PAWN_SHOP || type_ == TYPE_TOOL_SHOP || type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2) {
				DrawShop(g);
			} else {
				_draw4a(g);
			}
		}

		// A plane page: name, state, durability and the tab (arms, parts or status).
		private void DrawPlanePage(Graphics g) {
			string title = type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2 ? LT("subform text 59")
				: type_ == TYPE_PAINT_PLANE ? LT("subform text 68") : type_ == TYPE_LOST_PLANE ? LT("subform text 69")
				: type_ == TYPE_COMPOSE_PLANE_SELECT ? LT("subform text 70") : type_ == 23 ? LT("subform text 71") : LT("subform text 72");
			int[] pos = DrawWindow(g, 218, 230, title, 8, 24, 21, 0, page_, list1_.Length);
			// A plane gone from its list shows the empty text.
			Airplane plane = list1_.Length == 0 ? null : ListedPlane(list1_[page_]);
			if (plane == null) {
				g.SetColor(COLOR_TEXT);
				g.DrawString(LT("subform text 73"), view_.GetGameWidth() / 2, pos[6] + 8, Graphics.HCENTER);
				return;
			}
			g.SetColor(COLOR_TEXT);
			g.DrawString(plane.GetName(), pos[9] + 8, GetBoxHeaderY(pos[6]));
			List<string> lines = new List<string>();
			lines.Add(LT("subform text 65") + " " + plane.durability_ + "/" + plane.GetDurabilityMax(true));
			// A crashed plane (state 1) shows its salvage cost, plus its medals on the lost
			// screen.
			if (plane.state_ == 1) {
				lines.Add(LT("subform text 74") + " " + YEN(plane.GetSalvageCost()));
				if (type_ == TYPE_LOST_PLANE) {
					lines.Add(LT("subform text 75") + " " + plane.GetSalvageMedal());
				}
			} else if (type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2) {
				lines.Add(LT("subform text 76") + " " + YEN(plane.GetPurchasePrice()));
			} else if (type_ == 19) {
				lines.Add(LT("subform text 77") + " " + plane.GetRepairCost() + "P");
			}
			int tab = tabs_[AppData.Clamp(scrollValue_, 0, tabs_.Length - 1)];
			if (tab == 0) {
				lines.Add("[" + LT("subform text 78") + "]");
				for (int i = 0; i < plane.parts_[1].Length; i++) {
					Parts parts = plane.parts_[1][i];
					// In mode 1 the chosen arm row is marked; each arm shows its GetUseMax.
					lines.Add((mode_ == 1 && scrollSelect_ == i ? "> " : "  ") + (parts == null ? "-" : parts.GetName() + " " + parts.GetUseMax()));
				}
			} else if (tab == 1) {
				lines.Add("[" + LT("subform text 9") + "]");
				for (int i = 0; i < plane.parts_[0].Length; i++) {
					Parts parts = plane.parts_[0][i];
					lines.Add("  " + (parts == null ? "-" : parts.GetName()));
				}
			} else {
				lines.Add("[" + LT("subform text 79") + "]");
				for (int i = 0; i < 5; i++) {
					lines.Add("  " + plane.GetSpeck(i));
				}
			}
			DrawLines(g, pos, lines.ToArray(), 0);
			if (type_ == TYPE_SALE_PLANE_SELECT) {
				// Sell (select2_ 0) or leave in the trunk (1).
				string[] buttons = { LT("subform text 80"), LT("subform text 60") };
				for (int i = 0; i < buttons.Length; i++) {
					int[] area = apdat_.GetEvenlyDivisionArea(pos[9], pos[7], 0, i, buttons.Length);
					int[] xy = DrawCommand(g, buttons[i], area[2], GetBoxFooterY(pos[8]), Graphics.HCENTER, select2_ == i, 6, false);
					surface.GameView.AddTouch(g, 13, xy[0], xy[1], xy[2], xy[3], 0xC0000 | i);
				}
				return;
			}
			// The command follows the type and the plane's state; on the hangar page, tab 0 is
			// repair.
			string command = type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2 ? LT("subform text 80")
				: type_ == TYPE_PAINT_PLANE ? LT("subform text 81") : type_ == TYPE_LOST_PLANE || plane.state_ == 1 ? LT("subform text 82")
				: type_ == TYPE_TRUNK_PUSH_SELECT ? LT("subform text 60") : type_ == TYPE_TRUNK_POP_SELECT ? LT("subform text 61")
				: type_ == 23 || type_ == TYPE_COMPOSE_PLANE_SELECT ? LT("subform text 55") : tab == 0 ? LT("修理") : LT("subform text 83");
			DrawOkButton(g, pos, command);
		}

		// A shop: the page of goods with their prices and the money (medals in the medal shop).
		private void DrawShop(Graphics g) {
			bool medal = type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2;
			// A page out of range shows no rows.
			java.util.Vector goods = aryList_ == null || page_ >= aryList_.Length ? new java.util.Vector() : aryList_[page_];
			string[] rows = new string[goods.Size()];
			string[] values = new string[goods.Size()];
			for (int i = 0; i < rows.Length; i++) {
				DataPack pack = (DataPack)goods.ElementAt(i);
				// A null row is the install guide that UpdateSaleList adds when nothing is on
				// sale.
				if (pack == null) {
					rows[i] = LT("subform text 84");
				} else if (pack.type_ == -1) {
					rows[i] = LT("subform text 80");
				} else if (pack.type_ == 7) {
					rows[i] = LT("subform text 85");
				} else {
					rows[i] = pack.GetName();
					if (medal) {
						// Category rows and type-12 packs show no medal price.
						ItemData item = pack.type_ == 12 ? null : pack.GetItemData(true);
						values[i] = item == null || item.IsMedalshopCategory() ? "" : item.GetMedalCost() + LT("枚");
					} else if (type_ == TYPE_PAWN_SHOP) {
						values[i] = YEN(pack.type_ == 10 ? pack.GetItem().GetPurchasePrice()
							: pack.type_ == 0 ? pack.GetParts().GetPurchasePrice() : 0L);
					} else if (pack.opt_ != null && pack.opt_.Length > 0 && pack.opt_[0] == 0) {
						values[i] = LT("準備中");
					} else {
						values[i] = YEN(GetPrice(pack));
					}
				}
			}
			string title = type_ == TYPE_PAWN_SHOP ? LT("subform text 86") : medal ? LT("subform text 87") : LT("subform text 88");
			int[] pos = DrawList(g, title, null, rows, values, medal ? SHOW_MEDALSHOP_H : 5);
			g.SetColor(COLOR_TEXT);
			// Money is save lngs[1]; the medal shop shows medals instead.
			string money = medal ? LT("subform text 16 <0>", "" + apdat_.GetMedal()) : YEN((long)apdat_.save_.lngs[1]);
			g.DrawString(money, pos[7], pos[8] + 4, Graphics.RIGHT);
			if (chara_ != null) {
				g.DrawString(chara_.name_, pos[9], pos[8] + 4);
			}
		}

		//------------------------------
		// 描画 4a: お知らせ・結果・一覧
		//------------------------------
		private void _draw4a(Graphics g) {
			if (type_ == 22 || type_ == TYPE_NEW_FLOOR || type_ == TYPE_ADD_FLOOR || type_ == TYPE_NEW_LUNCH
				|| type_ == TYPE_NEW_TRAINING || type_ == TYPE_GIFT || type_ == TYPE_PHOTO_BONUS || type_ == TYPE_WAIRO_GIFT
				|| type_ == TYPE_NEW_AIRPLANE || type_ == TYPE_NEW_PARTS || type_ == TYPE_GUEST || type_ == TYPE_ARENA_RESULT
				|| type_ == TYPE_SALVAGE || type_ == 43) {
				// These notices open as they are drawn; their update waits for frame 17.
				frame_++;
				DrawNotice(g, NoticeTitle(), NoticeLines());
			} else if (IsNoticeType() || type_ == TYPE_DECORATION_INFO || type_ == TYPE_BILLING_ERR || type_ == TYPE_MARKET_NOTES
				|| type_ == TYPE_KIYAKU || type_ == TYPE_CONTACT || type_ == TYPE_ARENA_EXPLAIN) {
				DrawNotice(g, NoticeTitle(), NoticeLines());
			} else if (type_ == TYPE_REPAIR_FINISH) {
				string[] lines = { airplane_.GetName(), LT("subform text 65") + " " + airplane_.durability_ + "/" + airplane_.GetDurabilityMax(true),
					mode_ == 2 ? LT("subform text 89") : LT("subform text 90") };
				int[] pos = DrawWindow(g, 218, 110, LT("修理"), 8, 8, 21, 0);
				DrawLines(g, pos, lines, 0);
				if (mode_ == 2) {
					DrawOkButton(g, pos, LT("OK"));
				}
			} else if (type_ == TYPE_ADVENTURE_RESULT) {
				string[] names = { LT("subform text 91"), LT("subform text 92"), LT("subform text 93"), LT("subform text 94") };
				string[] lines = new string[qlist2_.Length + 1];
				lines[0] = stage_ == null ? "" : stage_.name_;
				for (int i = 0; i < qlist2_.Length; i++) {
					// Achievement is kept in hundredths of a percent, so 8750 shows 87%.
					string value = i == 2 ? (qlist2_[i][0] / 100) + "%" : i == 3 ? YEN(qlist2_[i][0]) : "" + qlist2_[i][0];
					lines[i + 1] = names[i] + "  " + value;
				}
				int[] pos = DrawWindow(g, 218, 140, LT("subform text 95"), 8, 8, 21, 0);
				DrawLines(g, pos, lines, 0);
				DrawOkButton(g, pos, switch1_ ? LT("OK") : LT("subform text 18"));
			} else if (type_ == 24 || type_ == 25 || type_ == 37 || type_ == TYPE_COMPOSE_PARTS_SELECT) {
				object[] page = (object[])ary1_.ElementAt(page_);
				java.util.Vector parts = (java.util.Vector)page[1];
				string[] rows = new string[parts.Size()];
				string[] values = new string[parts.Size()];
				for (int i = 0; i < rows.Length; i++) {
					Parts p = (Parts)parts.ElementAt(i);
					rows[i] = p == null ? LT("subform text 15") : p.GetName();
					values[i] = p == null ? "" : type_ == 37 ? YEN(p.GetImproveCost()) : "";
				}
				string title = type_ == 37 ? LT("subform text 96") : type_ == TYPE_COMPOSE_PARTS_SELECT ? LT("subform text 97") : LT("subform text 98");
				DrawList(g, title + " " + (string)page[0], null, rows, values, 6);
			} else if (type_ == 26 || type_ == TYPE_BELL_FIELD) {
				int[] list = qlist1_[page_];
				string[] rows = new string[list.Length];
				for (int i = 0; i < list.Length; i++) {
					// -1 is the arena row.
					rows[i] = list[i] == -1 ? LT("闘技場") : apdat_.areaData_[list[i]].name_;
				}
				string title = type_ == TYPE_BELL_FIELD ? LT("subform text 99") : LT("subform text 100");
				int[] pos = DrawList(g, title, qlist1_.Length > 1 ? LT("<0>/<1>", (page_ + 1) + "\t" + qlist1_.Length) : null, rows, null, 4);
				// A closed challenge shows the tickets held.
				if (type_ == 26 && (int)apdat_.save_.ints[AppData.SAVEI_CHALLENGE_CLOSE] == 1) {
					g.SetColor(COLOR_HINT);
					g.DrawString(LT("subform text 101 <0>", "" + (int)apdat_.save_.ints[AppData.SAVEI_CHALLENGE_TICKET]), pos[9], pos[8] + 4);
				}
			} else if (type_ == 27 || type_ == TYPE_BELL_STAGE || type_ == TYPE_CHALLENGE_AREA) {
				DrawStage(g);
			} else if (type_ == 30) {
				string[] tabNames = { LT("subform text 102"), LT("subform text 103"), LT("subform text 104") };
				java.util.Vector list = aryList_[page_];
				string[] rows = new string[list.Size()];
				for (int i = 0; i < rows.Length; i++) {
					object o = list.ElementAt(i);
					// The done page holds quest data, drawn with a generic label.
					rows[i] = o is Quest ? ((Quest)o).GetName() : o == null ? "?" : LT("subform text 103");
				}
				DrawList(g, LT("subform text 103") + " " + tabNames[page_], null, rows, null, page_ == 2 ? 8 : 4);
			} else if (type_ == 31) {
				Quest quest = (Quest)ary1_.ElementAt(page_);
				// What it asks (target and count, as its scripts are given them) and what it pays: the
				// prize text, or else each prize with its count.
				string[] args = StringUtil.Split(quest.GetScriptArgument(), "\t");
				List<string> lines = new List<string> { quest.GetName(), LT("subform text 105") + " " + CharaName(quest.client_),
					LT("subform text 202") + " " + args[1] + " " + args[2] };
				if (quest.data_ != null && java.lang.StringEx.Length(quest.data_.prizeText_) > 0) {
					lines.Add(LT("subform text 203") + " " + quest.data_.prizeText_);
				} else {
					foreach (int[] prize in quest.GetPrizeList()) {
						lines.Add(LT("subform text 203") + " " + apdat_.UnpackElements(prize[1]).GetName() + " x" + prize[2]);
					}
				}
				lines.Add(quest.CheckClear() ? LT("subform text 106") : quest.state_ == 1 ? LT("subform text 102") : "");
				int[] pos = DrawWindow(g, 218, 88 + lines.Count * 14, LT("subform text 103"), 8, 8, 21, 0, page_, ary1_.Size());
				DrawLines(g, pos, lines.ToArray(), 0);
				DrawOkButton(g, pos, quest.CheckClear() ? LT("subform text 107") : quest.state_ == 0 ? LT("subform text 108") : LT("subform text 109"));
			} else if (type_ == 35) {
				List<string> rows = new List<string>();
				int size = ary1_.Size();
				for (int i = 0; i < size; i++) {
					// One row per part of the plane, counted by ary1_'s size, then the finish row.
					Parts p = airplane_.parts_[0][i];
					rows.Add(p == null ? "-" : p.GetName());
				}
				rows.Add(LT("subform text 110"));
				DrawList(g, LT("subform text 111") + " " + airplane_.GetName(), null, rows.ToArray(), null, 6);
			} else if (type_ == 36) {
				DrawNotice(g, "", Lines(text_));
			} else if (type_ == 38) {
				int[] list = qlist1_[page_];
				string[] rows = new string[list.Length];
				for (int i = 0; i < list.Length; i++) {
					rows[i] = list[i] == -1 ? LT("subform text 15") : apdat_.items_[list[i]].GetName();
				}
				DrawList(g, LT("subform text 112"), null, rows, null, 6);
			} else if (type_ == 39) {
				List<string> rows = new List<string>();
				for (int i = 0; i < qlist1_.Length; i++) {
					rows.Add(qlist1_[i][0] == -1 ? "-" : apdat_.items_[qlist1_[i][0]].GetName());
				}
				rows.Add(LT("subform text 110"));
				DrawList(g, LT("subform text 113") + " " + parts_.GetName(), LT("subform text 114 <0>", "" + (int)apdat_.save_.ints[15]), rows.ToArray(), null, 6);
			} else if (type_ == 40) {
				// Flag 67108864 adds the second row.
				string[] rows = apdat_.Check(67108864L) ? new string[] { LT("subform text 115"), LT("subform text 116") } : new string[] { LT("subform text 115") };
				string[] values = { "", item_.GetRecycleCost() + "P" };
				DrawList(g, item_.GetName(), null, rows, values, rows.Length);
			} else if (type_ == 41) {
				List<string> lines = new List<string>();
				lines.Add(parts_ != null ? parts_.GetName() : airplane_.GetName());
				// At most six specs are listed.
				for (int i = 0; i < qlist2_.Length && i < 6; i++) {
					lines.Add(LT("subform text 79") + (i + 1) + " " + qlist2_[i][0]);
				}
				int[] pos = DrawWindow(g, 218, 150, LT("subform text 83"), 8, 8, 21, 0);
				DrawLines(g, pos, lines.ToArray(), 0);
				if (mode_ == 2) {
					DrawOkButton(g, pos, LT("OK"));
				}
			} else if (type_ == 45) {
				string[] rows = new string[consortList_.Length];
				for (int i = 0; i < rows.Length; i++) {
					rows[i] = consortList_[i].name_;
				}
				DrawList(g, LT("subform text 117"), LT("subform text 118"), rows, null, 5);
			} else if (type_ == 46) {
				string[] rows = new string[list1_.Length];
				for (int i = 0; i < rows.Length; i++) {
					rows[i] = list1_[i] == -1 ? LT("subform text 15") : apdat_.skillData_[list1_[i]].name_;
				}
				DrawList(g, LT("subform text 119"), chara_.name_, rows, null, 6);
			} else if (type_ == 47) {
				int[] list = qlist1_[page_];
				string[] rows = new string[list.Length];
				string[] values = new string[list.Length];
				for (int i = 0; i < list.Length; i++) {
					if (list[i] == -1) {
						rows[i] = "-";
						continue;
					}
					SkillData skill = apdat_.skillData_[list[i]];
					int level = chara_.skillLevel_[list[i]];
					rows[i] = skill.name_ + " Lv." + level;
					// The cost of the next level, or MAX at the cap.
					values[i] = level < chara_.skillLevelMax_[list[i]] ? skill.GetAcquirePoint(level + 1) + "P" : "MAX";
				}
				DrawList(g, LT("subform text 120"), LT("subform text 114 <0>", "" + (int)apdat_.save_.ints[15]), rows, values, 5);
			} else if (type_ == TYPE_ACQUIRE_SKILL_TRY) {
				List<string> lines = new List<string>();
				lines.Add(skill_.name_);
				if (mode_ == 0) {
					int[] ratio = chara_.GetAcquireSkillRatio(skill_.id_, value3_);
					lines.Add(LT("subform text 121") + " " + ratio[1] + "%");
					lines.Add(LT("subform text 122") + " " + value3_);
				} else if (frame_ >= 120) {
					lines.Add(value1_ == 1 ? LT("subform text 123") : LT("subform text 124"));
					switch1_ = true;
				} else {
					lines.Add(LT("subform text 125"));
				}
				int[] pos = DrawWindow(g, 218, 110, LT("subform text 120"), 8, 8, 21, 0);
				DrawLines(g, pos, lines.ToArray(), 0);
				if (mode_ == 0 || switch1_) {
					DrawOkButton(g, pos, mode_ == 0 ? LT("subform text 126") : LT("OK"));
				}
			} else if (type_ == 50) {
				if (mode_ == 0) {
					string[] rows = new string[list1_.Length];
					string[] values = new string[list1_.Length];
					for (int i = 0; i < rows.Length; i++) {
						JobData job = list1_[i] == -1 ? null : apdat_.jobData_[list1_[i]];
						rows[i] = job == null ? "-" : job.name_;
						values[i] = job == null || job.cost_ <= 0 ? "" : job.cost_ + "P";
					}
					DrawList(g, LT("subform text 41"), chara_.name_, rows, values, 6);
				} else {
					List<string> lines = new List<string>();
					lines.Add(chara_.name_ + " " + (chara_.GetJob() == null ? "" : chara_.GetJob().name_));
					// In mode 2 the changed statuses show with their sign.
					for (int i = 0; mode_ == 2 && i < qlist1_.Length; i++) {
						if (qlist1_[i][2] != 0) {
							lines.Add(Character.STATUSNAME[i] + " " + (qlist1_[i][2] > 0 ? "+" : "") + qlist1_[i][2]);
						}
					}
					int[] pos = DrawWindow(g, 218, 60 + lines.Count * 14, LT("subform text 41"), 8, 8, 21, 0);
					DrawLines(g, pos, lines.ToArray(), 0);
					// OK appears only after 69 frames.
					if (mode_ == 2 && frame_ > 69) {
						DrawOkButton(g, pos, LT("OK"));
					}
				}
			} else if (type_ == TYPE_SKILL_SELECT || type_ == TYPE_USE_INVENTORY_SELECT) {
				string[] rows = new string[list1_.Length];
				for (int i = 0; i < rows.Length; i++) {
					if (type_ == TYPE_USE_INVENTORY_SELECT) {
						ItemData item = apdat_.advInventory_ == null || i >= apdat_.advInventory_.Length ? null : apdat_.advInventory_[i];
						rows[i] = item == null ? "-" : item.name_;
					} else {
						rows[i] = list1_[i] == -1 ? "-" : apdat_.skillData_[list1_[i]].name_;
					}
				}
				DrawList(g, type_ == TYPE_SKILL_SELECT ? LT("subform text 50") : LT("subform text 8"), fighter_ == null ? null : fighter_.name_, rows, null, 5);
			} else if (type_ == TYPE_ARMS_SELECT) {
				string[] rows = new string[qlist1_.Length];
				string[] values = new string[qlist1_.Length];
				for (int i = 0; i < rows.Length; i++) {
					Parts p = qlist1_[i][0] == -1 ? null : fighter_.airplane_.parts_[1][qlist1_[i][0]];
					rows[i] = p == null ? "-" : p.GetName();
					// Arms show their uses left.
					values[i] = p == null ? "" : "" + p.useNum_;
				}
				DrawList(g, LT("subform text 127"), null, rows, values, 4);
			} else if (type_ == TYPE_TARGET_SELECT) {
				BattleTarget target = GetSelectTarget();
				int y = 4;
				g.SetColor(COLOR_WINDOW);
				g.FillRect(0, y, view_.GetGameWidth(), 18);
				g.SetColor(COLOR_TEXT);
				g.DrawString(LT("subform text 128"), view_.GetGameWidth() / 2, y + 3, Graphics.HCENTER);
				// The name of the first unit on the target shows under the hint.
				if (target != null && target.units_.Size() > 0) {
					FieldUnit unit = (FieldUnit)target.units_.FirstElement();
					g.DrawString(unit.GetName() ?? "", view_.GetGameWidth() / 2, y + 20, Graphics.HCENTER);
				}
				surface.GameView.AddTouch(2);
			} else if (type_ == TYPE_SKILL_CHARA) {
				string[] rows = new string[fighters_.Length];
				for (int i = 0; i < rows.Length; i++) {
					rows[i] = fighters_[i].name_;
				}
				DrawList(g, LT("subform text 129"), null, rows, null, 4);
			} else if (!DrawFacility(g)) {
				_draw4b(g);
			}
		}

		// The stage list of an area: the stage on the page, its map and costs (the challenge
		// also its level).
		private void DrawStage(Graphics g) {
			string title = area_ == null ? "" : area_.name_;
			int[] pos = DrawWindow(g, 218, 200, title, 8, 8, 21, 0, page_, list1_.Length);
			if (list1_.Length == 0) {
				return;
			}
			StageData stage = apdat_.stageData_[list1_[page_]];
			// The map takes 70 pixels, and the lines start 78 below the box top.
			minimapScale_ = DrawMiniMap(g, pos[9] + 4, pos[6] + 4, pos[10] - 8, 70, 0, 0, stage, clist1_[page_]);
			List<string> lines = new List<string>();
			lines.Add(LT("subform text 130") + " " + stage.GetStaminaCost());
			lines.Add(LT("subform text 131") + " " + YEN(stage.GetDepartCost()));
			// A cleared stage shows its clears and best turns.
			if (stage.state_ == StageData.STATE_CLEARED) {
				lines.Add(LT("subform text 196 <0> <1>", stage.clearCnt_ + "\t" + stage.highscoreTurn_));
			}
			if (type_ == TYPE_BELL_STAGE) {
				lines.Add(LT("subform text 99") + " " + YEN(stage.GetBellCost()));
			}
			if (type_ == TYPE_CHALLENGE_AREA) {
				// The challenge level shows counted from 1.
				lines.Add(LT("レベル") + " " + (clist2_[page_][list3_[page_]][0] + 1));
			}
			DrawLines(g, pos, lines.ToArray(), 78);
			DrawOkButton(g, pos, type_ == TYPE_BELL_STAGE ? LT("subform text 132") : LT("subform text 133"));
		}

		// The name of picture index of an emblem (the first for the category).
		private static string EmblemName(AppData.EmblemData emblem, int index) {
			if (emblem == null || index < 0 || index >= emblem.imgNames_.Length) {
				return "";
			}
			return emblem.imgNames_[index];
		}

		// The title of a notice type.
		private string NoticeTitle() {
			if (type_ == 22 || type_ == TYPE_NEW_AIRPLANE) {
				return LT("subform text 134");
			} else if (type_ == TYPE_NEW_FLOOR || type_ == TYPE_ADD_FLOOR || type_ == TYPE_BUILD_FINISH) {
				return LT("subform text 135");
			} else if (type_ == TYPE_NEW_LUNCH) {
				return LT("subform text 136");
			} else if (type_ == TYPE_NEW_TRAINING) {
				return LT("特別指導");
			} else if (type_ == TYPE_NEW_PARTS) {
				return LT("subform text 137");
			} else if (type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_PHOTO_BONUS || type_ == TYPE_ADV_SPECIAL_BONUS) {
				return LT("subform text 138");
			} else if (type_ == TYPE_GUEST) {
				return LT("訪問者");
			} else if (type_ == TYPE_ARENA_RESULT) {
				return LT("subform text 139");
			} else if (type_ == TYPE_SALVAGE) {
				return LT("subform text 140");
			} else if (type_ == 43) {
				return LT("subform text 141");
			} else if (type_ == TYPE_RANKUP) {
				return LT("subform text 142");
			} else if (type_ == TYPE_NEW_FIELD) {
				return LT("subform text 143");
			} else if (type_ == TYPE_EMPLOY || type_ == TYPE_CONTRACT_CONTINUE) {
				return LT("subform text 144");
			} else if (type_ == TYPE_TOWN_GROWTH) {
				return LT("subform text 145");
			} else if (type_ == TYPE_TECHNOLOGY_LVUP) {
				return LT("subform text 146");
			} else if (type_ == TYPE_ACQUIRE_DECORATION || type_ == TYPE_DECORATION_INFO) {
				return LT("subform text 147");
			} else if (type_ == TYPE_RATING_UP) {
				return LT("昇格");
			} else if (type_ == TYPE_LOGIN_BONUS) {
				return LT("subform text 148");
			} else if (type_ == TYPE_BELL_EXEC) {
				return LT("subform text 99");
			} else if (type_ == TYPE_CONSORT_RESULT) {
				return LT("subform text 117");
			} else if (type_ == TYPE_BILLING_ERR) {
				return LT("エラー");
			}
			return "";
		}

		// The lines of a notice type.
		private string[] NoticeLines() {
			List<string> lines = new List<string>();
			if (type_ == 22 && airplane_ != null) {
				lines.Add(airplane_.GetName());
				lines.Add(LT("subform text 149"));
			} else if ((type_ == TYPE_NEW_FLOOR || type_ == TYPE_ADD_FLOOR) && floorData_ != null) {
				lines.Add(floorData_.name_);
				lines.Add(type_ == TYPE_NEW_FLOOR ? LT("subform text 150") : LT("subform text 151"));
			} else if (type_ == TYPE_NEW_LUNCH && itemData_ != null) {
				lines.Add(itemData_.name_);
			} else if (type_ == TYPE_NEW_TRAINING && training_ != null) {
				lines.Add(training_.name_);
			} else if ((type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_PHOTO_BONUS
				|| type_ == TYPE_NEW_AIRPLANE || type_ == TYPE_NEW_PARTS) && data_ != null) {
				if (chara_ != null) {
					lines.Add(chara_.name_);
				}
				lines.Add(data_.GetName());
			} else if ((type_ == TYPE_GUEST || type_ == TYPE_EMPLOY || type_ == TYPE_CONTRACT_CONTINUE) && chara_ != null) {
				lines.Add(chara_.name_);
			} else if (type_ == TYPE_ARENA_RESULT && arenaTeam_ != null) {
				lines.Add(arenaTeam_.teamName_);
				// The result (1 won) and the change of the arena score.
				if (arenaLog_ != null) {
					lines.Add(LT("arena result <0> <1>", arenaLog_.result_ + "\t" + (arenaLog_.myScore_ >= 0 ? "+" : "") + arenaLog_.myScore_));
				}
			} else if (type_ == TYPE_SALVAGE) {
				for (int i = 0; i < ary1_.Size(); i++) {
					lines.Add(((Airplane)ary1_.ElementAt(i)).GetName());
				}
			} else if (type_ == 43 && quest_ != null) {
				lines.Add(quest_.GetName());
			} else if (type_ == TYPE_RANKUP) {
				lines.Add(LT("subform text 152 <0> <1>", value1_ + "\t" + value2_));
			} else if (type_ == TYPE_NEW_FIELD && area_ != null) {
				lines.Add(area_.name_);
			} else if (type_ == TYPE_TOWN_GROWTH && town_ != null) {
				lines.Add(town_.name_);
			} else if (type_ == TYPE_TECHNOLOGY_LVUP && technology_ != null) {
				lines.Add(technology_.name_ + " Lv." + technology_.level_);
			} else if ((type_ == TYPE_ACQUIRE_DECORATION || type_ == TYPE_DECORATION_INFO) && decoration_ != null) {
				lines.Add(decoration_.name_);
			} else if (type_ == TYPE_BUILD_FINISH && ary1_ != null) {
				for (int i = 0; i < ary1_.Size(); i++) {
					HangarFloor floor = (HangarFloor)ary1_.ElementAt(i);
					lines.Add(floor.GetData() == null ? "" : floor.GetData().name_);
				}
			} else if (type_ == TYPE_CONSORT_RESULT && unit_ != null) {
				lines.Add(unit_.fighter_.GetName());
			} else if (type_ == TYPE_BELL_EXEC && stage_ != null) {
				lines.Add(stage_.name_);
			}
			// text_ adds its lines after the type's own.
			if (text_ != null) {
				lines.AddRange(Lines(text_));
			}
			return lines.ToArray();
		}

		// The town, lab and team screens; false for the other types.
		private bool DrawFacility(Graphics g) {
			if (type_ == TYPE_TOWN) {
				string[] names = { LT("subform text 153"), LT("subform text 154"), "", "", LT("subform text 133") };
				string[] rows = new string[list1_.Length];
				for (int i = 0; i < rows.Length; i++) {
					// The list1_ values index names; names 2 and 3 are empty.
					rows[i] = names[list1_[i]];
				}
				DrawList(g, town_ == null ? "" : town_.name_, null, rows, null, rows.Length);
			} else if (type_ == TYPE_ANALYZE) {
				string[] rows = new string[list1_.Length];
				for (int i = 0; i < rows.Length; i++) {
					rows[i] = list1_[i] == -1 ? "-" : apdat_.items_[list1_[i]].GetName();
				}
				int[] pos = DrawList(g, LT("subform text 155"), null, rows, null, rows.Length);
				// The button is the confirm row (select2_ 1).
				DrawOkButton(g, pos, LT("subform text 156"), 0xC0000 | 1);
			} else if (type_ == TYPE_ANALYZE_ITEM) {
				int[] list = qlist1_[page_];
				string[] rows = new string[list.Length];
				for (int i = 0; i < rows.Length; i++) {
					rows[i] = list[i] == -1 ? "-" : apdat_.items_[list[i]].GetName();
				}
				DrawList(g, LT("subform text 157"), null, rows, null, 6);
			} else if (type_ == TYPE_ANALYZE_FINISH) {
				List<string> lines = new List<string>();
				int[][] results = floor_.laboTask_.analyzeResult_;
				for (int i = 0; i < results.Length; i++) {
					string name = apdat_.itemData_[results[i][0]].name_;
					// A result shows an ellipsis while its counter is 1 or less, then success when
					// results[i][2] is 1.
					lines.Add(name + " " + (qlist1_[i][0] <= 1 ? "…" : results[i][2] == 1 ? LT("subform text 158") : LT("失敗")));
				}
				int[] pos = DrawWindow(g, 218, 60 + lines.Count * 14, LT("subform text 159"), 8, 8, 21, 0);
				DrawLines(g, pos, lines.ToArray(), 0);
				if (switch1_) {
					DrawOkButton(g, pos, LT("OK"));
				}
			} else if (type_ == TYPE_TEAM_INFO) {
				frame_++;
				List<string> lines = new List<string>();
				if (page_ == 0) {
					lines.Add(apdat_.save_.strs[0] ?? "");
					lines.Add(LT("subform text 160") + " " + (int)apdat_.save_.ints[24]);
				} else if (page_ == 1) {
					lines.Add(LT("subform text 161") + " " + apdat_.members_.Size());
					lines.Add(LT("subform text 72") + " " + apdat_.airplanes_.Size());
				} else {
					for (int row = 0; row < qlist1_.Length; row++) {
						string line = "";
						for (int col = 0; col < qlist1_[row].Length; col++) {
							int id = qlist1_[row][col];
							// The cursor cell is bracketed.
							bool cursor = selects_[0] == col && selects_[1] == row;
							line += (cursor ? "[" : " ") + (id == -1 ? "-" : apdat_.decorationData_[id].name_) + (cursor ? "]" : " ");
						}
						lines.Add(line);
					}
				}
				int[] pos = DrawWindow(g, 218, 200, LT("subform text 162"), 8, 8, 8, 0, page_, 3);
				DrawLines(g, pos, lines.ToArray(), 0);
			} else if (type_ == TYPE_LVUP_TECHNOLOGY_LIST) {
				int[] list = qlist1_[page_];
				string[] rows = new string[list.Length];
				string[] values = new string[list.Length];
				for (int i = 0; i < rows.Length; i++) {
					TechnologyData tech = list[i] == -1 ? null : apdat_.technologyData_[list[i]];
					rows[i] = tech == null ? "-" : tech.name_;
					values[i] = tech == null ? "" : "Lv." + tech.level_;
				}
				DrawList(g, LT("subform text 146"), null, rows, values, 6);
			} else if (type_ == TYPE_BELONGINGS || type_ == TYPE_SWEEP_ITEM) {
				object[] page = (object[])ary1_.ElementAt(page_);
				java.util.Vector packs = (java.util.Vector)page[1];
				string[] rows = new string[packs.Size()];
				string[] values = new string[packs.Size()];
				for (int i = 0; i < rows.Length; i++) {
					DataPack pack = (DataPack)packs.ElementAt(i);
					rows[i] = pack.GetName();
					values[i] = pack.type_ == 10 ? "x" + pack.GetItemData(true).GetStock() : "";
				}
				DrawList(g, LT("subform text 163") + " " + (string)page[0], null, rows, values, 6);
			} else if (type_ == TYPE_MERCENARY_REQUIRE) {
				string[] rows = new string[MERCENARYREQUIRETABLES.Length + 1];
				string[] values = new string[rows.Length];
				for (int i = 0; i < MERCENARYREQUIRETABLES.Length; i++) {
					rows[i] = LT(MERCENARYREQUIRE_NAMES[i]);
					// While a row is edited (mode 1), it shows select2_ instead of the stored
					// value.
					int value = mode_ == 1 && select_ == i ? select2_ : list1_[i];
					values[i] = LT(MERCENARYREQUIRETABLES[i][value]);
				}
				rows[rows.Length - 1] = LT("subform text 164");
				values[rows.Length - 1] = YEN(GetMercenaryRequireCost());
				DrawList(g, LT("subform text 165"), null, rows, values, rows.Length);
			} else if (type_ == TYPE_TEAM_REGIST) {
				string[] rows = { LT("subform text 166"), LT("subform text 167"), LT("subform text 168"), LT("subform text 169") };
				string[] values = { text_, "" + list1_[0], "" + list1_[1], "" };
				DrawList(g, LT("subform text 170"), null, rows, values, rows.Length);
			} else if (type_ == TYPE_EMBLEM_SELECT) {
				int[][] table = mode_ == 0 ? qlist1_ : qlist2_;
				List<string> lines = new List<string>();
				for (int row = 0; row < table.Length; row++) {
					string line = "";
					for (int col = 0; col < table[row].Length; col++) {
						bool cursor = selects_[0] == col && selects_[1] == row;
						// Mode 0 lists the categories by their first picture; mode 1 lists the
						// pictures of embelm_.
						string name = table[row][col] == -1 ? LT("なし") : mode_ == 0 ? EmblemName(apdat_.emblemData_[table[row][col]], 0)
							: EmblemName(embelm_, Util.Search(embelm_.images_, table[row][col], 0, -1));
						line += (cursor ? "[" : " ") + name + (cursor ? "]" : " ");
					}
					lines.Add(line);
				}
				int[] pos = DrawWindow(g, 218, 60 + lines.Count * 14, LT("subform text 171"), 8, 8, 8, 0);
				DrawLines(g, pos, lines.ToArray(), 0);
			} else if (type_ == TYPE_LOGIN) {
				List<string> lines = new List<string>();
				// Three rows are shown from scrollValue_.
				for (int i = scrollValue_; i < scrollValue_ + 3 && i < ary1_.Size(); i++) {
					DataPack pack = (DataPack)ary1_.ElementAt(i);
					lines.Add(pack.GetName() + " x" + (pack.opt_ == null || pack.opt_.Length == 0 ? 1 : pack.opt_[0]));
				}
				int[] pos = DrawWindow(g, 218, 110, LT("subform text 148"), 8, 8, 21, 0);
				DrawLines(g, pos, lines.ToArray(), 0);
				DrawOkButton(g, pos, LT("subform text 172"));
			} else if (type_ == TYPE_LOTTERY_SELECT) {
				List<string> lines = new List<string>();
				for (int row = 0; row < qlist1_.Length; row++) {
					for (int col = 0; col < qlist1_[row].Length; col++) {
						bool cursor = selects_[0] == col && selects_[1] == row;
						lines.Add((cursor ? "> " : "  ") + LT("subform text 173") + (qlist1_[row][col] + 1));
					}
				}
				int[] pos = DrawWindow(g, 218, 60 + lines.Count * 14, LT("subform text 173"), 8, 8, 8, 0);
				DrawLines(g, pos, lines.ToArray(), 0);
			} else if (type_ == TYPE_LOTTERY) {
				List<string> lines = new List<string>();
				if (mode_ == 1) {
					string[] pays = { LT("ﾏｲﾙﾎﾟｲﾝﾄ"), LT("青空ﾒﾀﾞﾙ"), LT("subform text 174") };
					int[] row = qlist3_[selects_[1]];
					lines.Add(pays[row[0]] + " x" + row[1]);
					lines.Add(selects_[0] == 1 ? LT("> subform text 85") : LT("  subform text 85"));
				} else if (mode_ == 2 || mode_ == 3) {
					lines.Add(LT("subform text 175"));
				} else if (mode_ == 4 || mode_ == 5) {
					for (int i = 0; ary1_ != null && i < ary1_.Size(); i++) {
						lines.Add(((DataPack)((object[])ary1_.ElementAt(i))[0]).GetName());
					}
					// OK shows in mode 5 after 10 frames.
					switch1_ = mode_ == 5 && frame_ >= 10;
				}
				int[] pos = DrawWindow(g, 218, 60 + AppData.ClampMin(lines.Count, 1) * 14, LT("subform text 173"), 8, 8, 21, 0);
				DrawLines(g, pos, lines.ToArray(), 0);
				if (mode_ == 1 || mode_ == 3 || switch1_) {
					DrawOkButton(g, pos, mode_ == 3 ? LT("subform text 176") : LT("OK"));
				}
			} else {
				return false;
			}
			return true;
		}

		//------------------------------
		// 描画 5: その他 (一覧・確認・文章だけの画面)
		//------------------------------
		private void _draw5(Graphics g) {
			if (type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE || type_ == TYPE_CHOOSE_PARTS_SE || type_ == TYPE_PAINT_COLOR
				|| type_ == TYPE_USE_TOOL_SELECT || type_ == TYPE_FLOOR_INFO || type_ == TYPE_FLOOR_EDIT || type_ == TYPE_CREATE_PUPIL || type_ == TYPE_TRAINING
				|| type_ == TYPE_ATTRIBUTE_CHART || type_ == TYPE_AIRPLANE_BOOKLIST || type_ == TYPE_CREATURE_LIST || type_ == TYPE_SE_BOOK
				|| type_ == TYPE_TOWN_INFO || type_ == TYPE_COMPOSE_MATERIAL || type_ == TYPE_LOBBY || type_ == TYPE_MARKET_RIREKI
				|| type_ == TYPE_TRIAL_LIST) {
				string[] rows = ChoiceRows();
				if (type_ == TYPE_TOWN_INFO) {
					int[] pos = DrawWindow(g, 218, 100, LT("subform text 177"), 8, 8, 21, 0, page_, list1_.Length);
					// Town info shows one town per page.
					DrawLines(g, pos, new string[] { list1_.Length == 0 ? "" : rows[page_] }, 0);
					DrawOkButton(g, pos, LT("OK"));
				} else {
					DrawList(g, ChoiceTitle(), null, rows, null, 6);
				}
			} else if (type_ == TYPE_LVUP_TECHNOLOGY_CONFIRM || type_ == TYPE_ANALYZE_CONFIRM || type_ == TYPE_IMPROVE_CONFIRM
				|| type_ == TYPE_COMPOSE_EXECUTE
				|| type_ == TYPE_REINFORCE_CONFIRM || type_ == TYPE_USE_TOOL || type_ == TYPE_BUY_BILLING_ITEM
				|| type_ == TYPE_WAPPEN_DETAIL || type_ == TYPE_FRIEND_INVITE) {
				List<string> lines = new List<string>();
				if (type_ == TYPE_USE_TOOL && itemData_ != null) {
					lines.Add(itemData_.name_);
					lines.Add(LT("subform text 178"));
				} else if ((type_ == TYPE_BUY_BILLING_ITEM || type_ == TYPE_WAPPEN_DETAIL) && billingItem_ != null) {
					lines.Add(billingItem_.GetName());
					lines.Add(LT("subform text 179"));
				} else if (type_ == TYPE_FRIEND_INVITE) {
					lines.Add(LT("subform text 180"));
				} else {
					if (object_ is TechnologyData) {
						lines.Add(((TechnologyData)object_).name_);
					} else if (airplane_ != null) {
						lines.Add(airplane_.GetName());
					} else if (parts_ != null) {
						lines.Add(parts_.GetName());
					}
					// Compose shows the experience the material gives; the lab confirms show their
					// cost.
					lines.Add(type_ == TYPE_COMPOSE_EXECUTE ? data_.GetName() + " +" + apdat_.GetComposeExp(data_) : LT("費用") + " " + YEN(value1_));
					lines.Add(LT("subform text 181"));
				}
				int[] pos = DrawWindow(g, 200, 60 + lines.Count * 14, "", 8, 8, 21, 0);
				DrawLines(g, pos, lines.ToArray(), 0);
				string[] buttons = StringUtil.Split(LT(BUTTONSTR_HAI_IIE), "\t");
				for (int i = 0; i < buttons.Length; i++) {
					int[] area = apdat_.GetEvenlyDivisionArea(pos[9], pos[7], 0, i, buttons.Length);
					int[] xy = DrawCommand(g, buttons[i], area[2], GetBoxFooterY(pos[8]), Graphics.HCENTER, select_ == i, 6, false);
					surface.GameView.AddTouch(g, 13, xy[0], xy[1], xy[2], xy[3], 0x20000 | i);
				}
			} else if (type_ == TYPE_ARENA) {
				List<string> lines = new List<string>();
				if (arenaTeams_ != null && arenaTeams_.Length > 0) {
					lines.Add(arenaTeams_[page_].teamName_);
				} else {
					// Without opponents, the screen shows the loading text while the task runs.
					lines.Add(thState_ == 1 ? LT("subform text 182") : LT("subform text 183"));
				}
				// Up to 5 ranking rows are shown.
				for (int i = 0; arenaRanking_ != null && i < arenaRanking_.Length && i < 5; i++) {
					lines.Add(arenaRanking_[i].rank_ + ". " + arenaRanking_[i].teamName_ + " " + arenaRanking_[i].score_);
				}
				int[] pos = DrawWindow(g, 218, 76 + lines.Count * 14, LT("闘技場"), 8, 8, 21, 0, page_, arenaTeams_ == null ? 1 : arenaTeams_.Length);
				DrawLines(g, pos, lines.ToArray(), 0);
				if (arenaTeams_ != null && arenaTeams_.Length > 0) {
					DrawOkButton(g, pos, LT("subform text 184"));
				}
			} else {
				// Any other type shows its text with a close button.
				string[] lines = Lines(text_);
				int[] pos = DrawWindow(g, 200, 60 + lines.Length * 14, "", 8, 8, 21, 0);
				DrawLines(g, pos, lines, 0);
				DrawOkButton(g, pos, LT("OK"));
			}
		}

		private string ChoiceTitle() {
			if (type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE) {
				return LT("subform text 185");
			} else if (type_ == TYPE_CHOOSE_PARTS_SE) {
				return LT("subform text 186");
			} else if (type_ == TYPE_PAINT_COLOR) {
				return LT("subform text 187");
			} else if (type_ == TYPE_USE_TOOL_SELECT) {
				return LT("subform text 43");
			} else if (type_ == TYPE_FLOOR_INFO || type_ == TYPE_FLOOR_EDIT) {
				return LT("subform text 135");
			} else if (type_ == TYPE_CREATE_PUPIL) {
				return LT("subform text 188");
			} else if (type_ == TYPE_TRAINING) {
				return LT("特別指導");
			} else if (type_ == TYPE_ATTRIBUTE_CHART) {
				return LT("subform text 28");
			} else if (type_ == TYPE_AIRPLANE_BOOKLIST) {
				return LT("subform text 189");
			} else if (type_ == TYPE_CREATURE_LIST) {
				return LT("subform text 190");
			} else if (type_ == TYPE_SE_BOOK) {
				return LT("subform text 191");
			} else if (type_ == TYPE_COMPOSE_MATERIAL) {
				return LT("subform text 192");
			} else if (type_ == TYPE_LOBBY) {
				return LT("subform text 193");
			} else if (type_ == TYPE_TRIAL_LIST) {
				return LT("subform text 200");
			}
			return LT("subform text 194");
		}

		// The row texts of the one-list screens.
		private string[] ChoiceRows() {
			if (type_ == TYPE_CHOOSE_PARTS_SE) {
				string[] ses = new string[qlist1_.Length];
				for (int i = 0; i < ses.Length; i++) {
					ses[i] = apdat_.specialEffectData_[qlist1_[i][0]].name_ + " Lv." + qlist1_[i][1];
				}
				return ses;
			}
			string[] rows = new string[list1_ == null ? 0 : list1_.Length];
			for (int i = 0; i < rows.Length; i++) {
				int id = list1_[i];
				if (type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE || type_ == TYPE_ATTRIBUTE_CHART) {
					rows[i] = apdat_.attributeData_[id].name_;
				} else if (type_ == TYPE_PAINT_COLOR) {
					rows[i] = LT("subform text 195") + (id + 1);
				} else if (type_ == TYPE_USE_TOOL_SELECT) {
					rows[i] = apdat_.itemData_[id].name_;
				} else if (type_ == TYPE_FLOOR_INFO) {
					HangarFloor floor = (HangarFloor)ary1_.ElementAt(id);
					rows[i] = floor.GetData() == null ? "" : floor.GetData().name_;
				} else if (type_ == TYPE_FLOOR_EDIT) {
					FloorData floor = apdat_.floorData_[id];
					rows[i] = floor.name_ + (floor.data_.Length > 0 && floor.data_[0].Length > 2 ? " " + YEN(floor.data_[0][2]) : "");
				} else if (type_ == TYPE_CREATE_PUPIL) {
					rows[i] = apdat_.jobData_[id].name_;
				} else if (type_ == TYPE_TRAINING) {
					rows[i] = apdat_.trainingData_[id].name_;
				} else if (type_ == TYPE_AIRPLANE_BOOKLIST) {
					AirplaneData plane = apdat_.airplaneData_[id];
					// Planes not yet acquired show as unknown.
					rows[i] = plane.isAcquire_ ? plane.name_ : "？？？";
				} else if (type_ == TYPE_CREATURE_LIST) {
					rows[i] = apdat_.creatureData_[id].name_;
				} else if (type_ == TYPE_SE_BOOK) {
					rows[i] = apdat_.specialEffectData_[id].name_;
				} else if (type_ == TYPE_TOWN_INFO) {
					rows[i] = apdat_.townData_[id].name_;
				} else if (type_ == TYPE_COMPOSE_MATERIAL) {
					DataPack pack = (DataPack)ary1_.ElementAt(id);
					rows[i] = pack.GetName() + " +" + apdat_.GetComposeExp(pack);
				} else if (type_ == TYPE_LOBBY) {
					rows[i] = lobbyList_[id].teamName_;
				} else if (type_ == TYPE_TRIAL_LIST) {
					// Day, trial, count / needed, medals; today's is marked, an achieved one done.
					TrialEvent trial = apdat_.trialEvents_[id];
					rows[i] = (trial == apdat_.GetTodayTrial() ? "*" : "") + LT("trial <0> <1>/<2> <3>", trial.id_ + "\t" + trial.count_ + "\t" + trial.terms_ + "\t" + trial.medal_)
						+ (trial.achieve_ ? " " + LT("subform text 201") : "");
				} else {
					rows[i] = "" + id;
				}
			}
			return rows;
		}
	}
}
