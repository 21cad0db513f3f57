/*
 * Sets up the main game form: Init runs when the form opens, and _init rebuilds the pub and hangar
 * scene from saved data. Init clears the boot and title form references unless DEBUG is set,
 * starts a thread, and advances a launch counter that decides whether the push-notification intro
 * is shown. _init builds the seat tables from PUB_TABLE and PUB_CHAIR and resets the field and
 * creatures. It then handles crashed planes, reloads airplane shapes, refills weapon uses and
 * applies pending rewards and arena results. Last, it positions the camera and cursor, enters a
 * state and asks the UI thread to build the offscreen. errFunc_ and errLine_ record how far _init
 * has got, and ToString reports them.
 */
using System;
using java.lang;
using Integer = java.lang.JInteger;
using Character = data.Character;
using BaseData = data.BaseData;
using StageData = data.StageData;
using main;
using main.zext;
using game;
using RoomObject = game.room.RoomObject;
using Viewport = game.@field.Viewport;
using kairo.unity.util;
using kairo.unity.ui;
using kairo.unity.graphics;
using kairo.unity.native;
using kairo.unity.m3d4;
using kairo.unity.m3d4.util3d;
using java.util;
using System.Linq;

namespace form
{

	public partial class GameForm : MyFormBase, JRunnable
	{

		public int[] i4_ = new int[4];

		public const int STATE_OPEN = 0;
		public const int STATE_PUB = 1;
		public const int STATE_HANGAR = 2;

		public const int BOTTOM_INFO_BAR = 24;
		public float cursorAccel_ = 1.0f;

		private int[] frontClips_ = new int[4];

		/// <summary>
		/// 画面情報 </summary>
		public const int DISTVIEWINFO_Y = 0;
		public const int DISTVIEWINFO_SCROLL = 1;
		public const int DISTVIEWINFO_SEB = 2;

		/// <summary>
		/// 座席パラメータ </summary>
		public const int SEATPARAM_X = 0;
		public const int SEATPARAM_Y = 1;
		public const int SEATPARAM_H = 2;
		public const int SEATPARAM_DIR = 3;
		public const int SEATPARAM_CHARA = 4;
		public const int SEATPARAM_TABLE = 5;
		public const int SEATPARAM_END = 6;

		/// <summary>
		/// シーンの種類 </summary>
		public const int SCENE_PUB = 0;
		public const int SCENE_HANGAR = 1;
		public const int SCENE_END = 2;

		public static int VIEW_X = 0;
		public static int VIEW_Y = 25;
		public static int VIEW_W = 240;
		/// <summary>
		/// VIEW_H is 216 - 25 = 191, which is computed once from the initial VIEW_Y.
		/// </summary>
		public static int VIEW_H = 216 - VIEW_Y;

		/// <summary>
		/// ダイアログID </summary>
		public const int DLGID_TESTLIMIT = 100;
		public const int DLGID_CONTRACT_MINAKO = 101;
		public const int DLGID_FACTORY_QUEST = 102;
		public const int DLGID_LOGIN_RETRY = 103;
		public const int DLGID_TRANSFER_RECIPE = 104;
		public const int DLGID_TRANSFER_PLANE = 105;
		public const int DLGID_TRANSFER_WEAPON = 106;
		public const int DLGID_TRANSFER_CUSTOM = 107;
		public const int DLGID_BOSS_LICENSE = 108;
		public const int DLGID_PUSHINTRO = 200;

		/// <summary>
		/// Each row is {Y, SCROLL, SEB}, read with the DISTVIEWINFO_* indexes.
		/// </summary>
		public static readonly int[][] DISTVIEW_INFO = new int[][] {new int[] {75, 1000, 8}, new int[] {78, 400, 11}, new int[] {70, 200, 10}};
		private static readonly int[][] softLabels_ = {new int[2], new int[] {51, 8}, new int[] {3, 8}};
		private static int PLAYER_X = 70;
		private static int PLAYER_Y = 195;
		/// <summary>
		/// Each row is one pub table: [0] chair layout, an index into PUB_CHAIR; [1] x; [2] z; [3]
		/// room, 0 or 1; [4] a bitmask of which chairs of that layout exist. For example {1, 128,
		/// 90, 0, 6} uses layout 1 and has chairs 1 and 2.
		/// </summary>
		private static readonly int[][] PUB_TABLE = new int[][] {new int[] {0, 81, 38, 0, 3}, new int[] {0, 140, 38, 0, 3}, new int[] {1, 38, 99, 0, 5}, new int[] {1, 128, 90, 0, 6}, new int[] {1, 210, 101, 1, 10}, new int[] {1, 62, 153, 0, 6}, new int[] {1, 196, 156, 1, 6}};
		/// <summary>
		/// Filled by _init with, for each table, the PUB_CHAIR entries of the chairs that table
		/// actually has. It is static, so every _init rebuilds it for all instances.
		/// </summary>
		private static int[][][] PUB_TABLE_CHAIRS = new int[PUB_TABLE.Length][][];
		/// <summary>
		/// Each entry is one chair layout, and each chair is {dx, dz, direction} relative to its
		/// table. Layout 0 has two chairs and layout 1 has four, so a table's chair bitmask may
		/// only use bits that exist in its layout.
		/// </summary>
		private static readonly int[][][] PUB_CHAIR = new int[][][] {new int[][] {new int[] {-14, 5, 0}, new int[] {14, 5, 0}}, new int[][] {new int[] {-14, 2, 0}, new int[] {-13, -7, 1}, new int[] {13, -7, 2}, new int[] {14, 2, 3}}};

		public static readonly int COLOR_BG = Graphics.GetColorOfRGB(0, 0, 0);
		public static readonly int COLOR_TRANSPARENT = Graphics.GetColorOfRGB(255, 0, 255);

		private int openTask_;
		public bool ReserveAutoSave = false;

		public int state_;
		private SubForm menu_;
		private int frame_ = 0;
		public int select_;
		public int selectFukidashiWait_;
		public int openFrame_;
		public int openWait_;
		public int guerrillaCheckFrame_;
		public int sweepWait_ = 0;
		public bool stop_;
		private int errFunc_;
		private int errLine_;
		public int seasonFrame_;
		public int focusCount_;
		public int rackMoneyCount_;
		public int rackMoneyCountArbeit_;
		public int popAvg_;
		public int popRange_;

		private long lastUpdateCampaignTime_;
		private long lastUpdateCampaignDay_;
		private long lastUpdateCampaignCheck_;

		private bool init_;

		public bool openPub_;

		/// <summary>
		/// ダイアログ表示時に戻る状態番号 </summary>
		public int modalBeforeState_;

		public bool deactive_;

		public int passersCount_;

		private int bootDayCheckFrame_;

		private int initFrame_;

		private int keyInvalidWait_;

		private int lastGameViewWidth_;
		private int lastGameViewHeight_;

		public Image imgFieldForm_;
		private bool initialArenaUpdate_;

		private int vsFriendId_;
		private int vsTime_;
		private SubForm dialogArenaResult_;

		/// <summary>
		/// ビューポート </summary>
		private Viewport[] viewports_ = new Viewport[2];

		public bool[] noticeGarbageLock_ = new bool[2];

		public bool[] noticeGarbageShow_ = new bool[2];
		public int[] noticeGarbageFrame_ = new int[2];
		public long[] noticeGarbageRemaining_ = new long[2];

		public RoomObject distViewHeli_;
		public RoomObject distViewPlane_;
		public RoomObject distViewBoat_;
		public Vector distViewEtc_;
		private int[] distViewPlaneCount_ = new int[2];

		/// <summary>
		/// 画角&視点情報、[0]がシーン番号[1]が番号別データ </summary>
		public int[][] cam_ = JTool.MakeArray<int[][]>(new int[] {2, 2});

		/// <summary>
		/// [0]がシーン番号[1]が番号別データ </summary>
		private int[][] qCam_ = JTool.MakeArray<int[][]>(new int[] {2, 2});

		/// <summary>
		/// カーソルの位置情報、[0]がシーン番号[1]が番号別データ(x座標,z座標) </summary>
		public int[][] cursor_ = JTool.MakeArray<int[][]>(new int[] {2, 2});

		/// <summary>
		/// Seat records, indexed [table][chair], each laid out by the SEATPARAM_* indexes.
		/// </summary>
		private bool[] residentCheckTable_;

		/// <summary> room object
		/// 机
		/// </summary>
		private RoomObject[] objTables_;

		/// <summary> room object
		/// 椅子
		/// </summary>
		private RoomObject[][] objChairs_;

		/// <summary>
		/// SEATTABLE_NPC holds the PUB_TABLE indexes of tables whose room column is 0.
		/// </summary>
		private int[][][] seatTable_;

		/// <summary>
		/// SEATTABLE_MEMBER holds the PUB_TABLE indexes of tables whose room column is 1.
		/// </summary>
		private static int[] SEATTABLE_NPC;

		private static int[] SEATTABLE_MEMBER;

		private Offscreen offscreen_;

		public long offMoney_;

		private static int[] getSceneView_result = new int[4];

		private static int[] getSceneCursor_result = new int[2];

		private static int[] searchSeatChara_result = new int[2];

		private static int[] getViewScreen_result = new int[4];
		private static int[] getScreenPosition_result = new int[2];

		private static int[] insertGameObjectLayer_result = new int[5];
		private static int[] insertGameObject_result = new int[5];

		private const int CURSOR_HIDE_WAIT = 40;
		private int cursorPressCnt_ = 0;
		private int cursorHideWait_ = 0;

		internal long lastKeyTime_;
		internal long diffKeyTime_;
		private long drawGUITime_;
		private long drawRenderTime_;

		internal Vector3D touchCameraSpeed_ = new Vector3D();
		internal Vector3D touchCameraDecimal_ = new Vector3D();
		internal FastVector touchCameraPoint_ = new FastVector();
		internal int touchCameraDelay_;

		internal bool touchDragCamera_;

		private int fadeFrame_;
		private int fadeType_;
		private int fadeState_;
		private int fadeNext_;
		private JThread th_;
		private System.Exception thExp_;
		private const int THSTATE_NONE = 0;
		private const int THSTATE_RUN = 1;
		private const int THSTATE_OK = 2;
		private const int THSTATE_NG = 3;
		private int thState_;
		private object thResult_;
		private int thMode_;
		private const int THMODE_LOGIN = 0;
		private const int THMODE_INIT = 1;
		private const int THMODE_ASYNC = 2;
		private const int THMODE_ARENA = 3;

		public int loginNewsWait_;
		public long loginNewsDate_;

		public int buildDownX_;
		public int buildDownY_;

		public bool buildLock_;

		public bool touchSkip_;

		public bool touchCursorRevision_;

		/// <summary>
		/// プッシュ通知の紹介を表示するかどうか </summary>
		private static bool pushIntro_;

		public GameForm() : base(2)
		{
		}

		public override string ToString()
		{
			// Reports the current state and the _init progress markers, so a failure during _init
			// shows which step was running.
			return "GameForm:" + state_ + "," + errFunc_ + "," + errLine_;
		}

		public override bool Init()
		{
			// keyInvalidWait_ = 2 and initFrame_ = 0 reset per-open counters before the thread
			// starts.
			base.Init();
			if (!kairo.common.cfg.Config.DEBUG)
			{
				apdat_.frmBoot_ = null;
				apdat_.frmTitle_ = null;
			}
			keyInvalidWait_ = 2;
			initFrame_ = 0;

			ThreadStart(1);

			// プッシュ通知紹介をチェック
			pushIntro_ = false;
			// The launch counter in sysSave_.ints[2] only advances while notifications are not
			// allowed. The intro flag is raised when the counter reads 0 before the increment, and
			// the counter wraps to 0 once it passes 16 or goes negative. Traced: 0 shows the intro
			// and becomes 1; 16 becomes 17 and resets to 0; the next launch shows the intro again.
			// The intro therefore appears once every 17 launches.
			if (!KairoPlugin.CheckNotification())
			{
				// プッシュ通知が許可されていない場合
				if ((int) apdat_.sysSave_.ints[2] == 0)
				{
					pushIntro_ = true;
				}

				// 起動回数をカウント
				apdat_.sysSave_.ints[2]++;

				if ((int) apdat_.sysSave_.ints[2] > 16 || (int) apdat_.sysSave_.ints[2] < 0)
				{
					apdat_.sysSave_.ints[2] = (SecureInt) 0;
				}

				// The counter is kept in system save data, so it is written immediately and
				// survives restarts.
				apdat_.SaveSystem();
			}

			return true;
		}

		private void _init()
		{
			// errFunc_ 3 with errLine_ values 1000 and up mark each stage of this method. They are
			// reset to -1 at the end.
			errFunc_ = 3;
			errLine_ = 1000;

			System.Collections.Generic.List<int> officeTable = new System.Collections.Generic.List<int>();
			System.Collections.Generic.List<int> livingTable = new System.Collections.Generic.List<int>();

			// seatTable_ is reallocated on every call. The table and chair RoomObject arrays are
			// created only once, and their contents are kept across calls.
			seatTable_ = new int[PUB_TABLE.Length][][];
			if (objTables_ == null)
			{
				objTables_ = new RoomObject[PUB_TABLE.Length];
				objChairs_ = new RoomObject[PUB_TABLE.Length][];
			}
			for (int i = 0; i < PUB_TABLE.Length; i++)
			{
				int[] ps = PUB_TABLE[i];
				int ta_idx = ps[0];
				int t_x = ps[1];
				int t_z = ps[2];
				//どこの部屋にあるか、
				int tb_idx = ps[3];
				//席の配置、
				int chair_flag = ps[4];
				// Room 0 tables go to the NPC list and room 1 tables to the member list. Any other
				// value joins neither list.
				if (tb_idx == 0)
				{
					officeTable.Add(i);
				}
				else if (tb_idx == 1)
				{
					livingTable.Add(i);
				}
				System.Collections.Generic.List<int> chairs = new System.Collections.Generic.List<int>();
				// Only bits 0 to 3 of the bitmask are tested. Flag 3 gives chairs [0,1], and flag
				// 10 gives chairs [1,3].
				for (int tc_j = 0; tc_j < 4; tc_j++)
				{
					if (BitUtil.Check(chair_flag, 1 << tc_j))
					{
						chairs.Add(tc_j);
					}
				}
				// A chair array is sized by the first chair count seen and not resized later, so
				// it relies on PUB_TABLE staying constant.
				if (objChairs_[i] == null)
				{
					objChairs_[i] = new RoomObject[chairs.Count];
				}
				PUB_TABLE_CHAIRS[i] = new int[chairs.Count][];
				seatTable_[i] = new int[chairs.Count][];
				for (int tg_j = 0; tg_j < chairs.Count; tg_j++)
				{
					// The same int[] from PUB_CHAIR is stored in PUB_TABLE_CHAIRS, so the two
					// share the chair offsets.
					int[] tSeatRelative = PUB_TABLE_CHAIRS[i][tg_j] = PUB_CHAIR[ta_idx][chairs[tg_j]];
					int[] seatInfo = seatTable_[i][tg_j] = new int[6];

					//チェアからの位置算出
					seatInfo[5] = i;
					int[] c_seatInfo = PUB_TABLE[i];
					// Seat position is table position plus chair offset. For table {1, 128, 90, 0,
					// 6}, chair 1 is {-13, -7, 1}, which gives x = 115, z = 83, height 5 and
					// direction 1. For table {0, 81, 38, 0, 3}, chair 0 gives x = 67, z = 43 and
					// height 7.
					int th_px = seatInfo[SEATPARAM_X] = c_seatInfo[1] + tSeatRelative[0];
					//机からの相対座標を代入
					int th_pz = seatInfo[1] = c_seatInfo[2] + tSeatRelative[1];
					if (c_seatInfo[0] == 0)
					{
						seatInfo[2] = 7;
					}
					else
					{
						seatInfo[2] = 5;
					}
					seatInfo[3] = tSeatRelative[2];
					// The CHARA slot starts at -1 on every rebuild, and the table slot (index 5)
					// holds the table index.
					seatInfo[4] = -1;
				}
			}

			SEATTABLE_NPC = officeTable.ToArray();
			SEATTABLE_MEMBER = livingTable.ToArray();

			// Detaches units from every status box before the field and creatures they may refer
			// to are disposed below.
			for (int j = 0; j < apdat_.statusBox_.Length; j++)
			{
				if (apdat_.statusBox_[j] != null)
				{
					apdat_.statusBox_[j].SetUnit(null);
				}
			}

			errLine_ = 1001;
			apdat_.ClearEffect3D();
			apdat_.ClearEffectObjects();

			errLine_ = 1002;
			apdat_.frmField_.Dispose();
			if (apdat_.field_ != null)
			{
				apdat_.field_.Dispose();
			}
			apdat_.field_ = null;
			for (int j = 0; j < apdat_.creatureData_.Length; j++)
			{
				if (apdat_.creatureData_[j] != null)
				{
					apdat_.creatureData_[j].Unuse();
				}
			}
			errLine_ = 1004;
			apdat_.ReadyResource(false);

			// 墜落機の配置変更
			errLine_ = 1003;
			// The loop runs backwards because RemoveAirplane takes planes out of airplanes_ during
			// the loop. Walking from the end keeps the remaining indexes valid.
			for (int j = apdat_.airplanes_.Size() - 1; j >= 0; j--)
			{
				Airplane c_air = (Airplane) apdat_.airplanes_.ElementAt(j);
				if (c_air.state_ == 1)
				{
					// When save int 163 is 1 (the same value that marks the arena branch later), a
					// crashed plane is simply restored to state 0 with at least 1 durability.
					// Otherwise it loses maximum durability and moves to the salvage list.
					if ((int) apdat_.save_.ints[163] == 1)
					{
						c_air.ChangeState(0);
						if (c_air.durability_ <= 0)
						{
							c_air.durability_ = 1;
						}
					}
					else
					{
						int[] shootDownTable = apdat_.Check(35184372088832L) ? Airplane.SHOOTDOWN_DURABILITY_DOWN2 : Airplane.SHOOTDOWN_DURABILITY_DOWN;
						int[] shootDownArray = shootDownTable;
						// The per-crash loss is picked by shootDownDamageCount_, clamped to the
						// table's last entry, so repeated crashes past the table length keep using
						// the final percentage.
						int dur = shootDownArray[AppData.ClampMax(c_air.shootDownDamageCount_, shootDownArray.Length - 1)];
						int durabilityLimit;
						if (apdat_.Check(35184372088832L))
						{
							durabilityLimit = 30;
						}
						else
						{
							durabilityLimit = 5;
						}
						int dl = durabilityLimit;
						int newDurMax = c_air.GetDurabilityMax(false);
						// Maximum durability drops by dur percent of the base maximum but never
						// below dl percent of it. With a base of 200, dur 10 and dl 5, a current
						// maximum of 200 becomes 180, and it can never fall below 10. Current
						// durability is then clamped to the new maximum.
						c_air.durabilityMax_ = AppData.ClampMin(c_air.durabilityMax_ - (newDurMax * dur / 100), newDurMax * dl / 100);
						c_air.durability_ = AppData.ClampMax(c_air.durability_, c_air.durabilityMax_);
						c_air.shootDownCount_++;
						c_air.shootDownDamageCount_++;
						apdat_.RemoveAirplane(c_air);
						apdat_.salvageAirplanes_.AddElement(c_air);
					}
				}
			}

			// 機体形状変更
			errLine_ = 1005;
			// Marks each shape index used by an owned or salvaged plane. Loaded shapes no longer
			// used are dropped, and used shapes not yet loaded are collected in asIds and loaded
			// in one call. Creature shapes are always cleared.
			bool[] used = new bool[apdat_.airplaneShapeFiles_.Length];
			for (int j = 0; j < apdat_.airplanes_.Size(); j++)
			{
				Airplane c_apl = (Airplane) apdat_.airplanes_.ElementAt(j);
				used[c_apl.GetShapeIndex()] = true;
			}
			for (int j = 0; j < apdat_.salvageAirplanes_.Size(); j++)
			{
				Airplane salvage = (Airplane) apdat_.salvageAirplanes_.ElementAt(j);
				used[salvage.GetShapeIndex()] = true;
			}
			Vector asIds = new Vector();
			for (int j = 0; j < apdat_.creatureShape_.Length; j++)
			{
				apdat_.creatureShape_[j] = null;
			}
			for (int j = 0; j < apdat_.airplaneShape_.Length; j++)
			{
				if (apdat_.airplaneShape_[j] != null)
				{
					if (!used[j])
					{
						apdat_.airplaneShape_[j] = null;
					}
				}
				if (apdat_.airplaneShape_[j] == null)
				{
					if (used[j])
					{
						asIds.AddElement(new Integer(j));
					}
				}
			}
			apdat_.LoadShapeData(Util.IntegerVectorToIntAry(asIds), null);

			errLine_ = 1006;
			// 24*60*60*1000*3/4 is 64,800,000 ms (18 hours) since save long 13. The product stays
			// within int range before it is compared with the long difference.
			if (apdat_.Check(4L) && !apdat_.Check(17179869184L) && AppData.GetTimeMillis() - (long) apdat_.save_.lngs[13] >= 24 * 60 * 60 * 1000 * 3 / 4)
			{
				apdat_.On(17179869184L);
			}
			if (apdat_.Check(17179869184L) && (int) apdat_.save_.ints[97] == -1)
			{
				// If no start time is stored yet, it is seeded from save long 13, so the 23-hour
				// wait (82,800,000 ms) counts from there.
				if ((long) apdat_.save_.lngs[17] == -1)
				{
					apdat_.save_.lngs[17] = apdat_.save_.lngs[13];
				}
				long diff = AppData.GetTimeMillis() - (long) apdat_.save_.lngs[17];
				if (diff >= 23 * 60 * 60 * 1000)
				{
					DataPack dp = null;
					Util.Randomize(java.lang.JSystem.CurrentTimeMillis());
					// The roll is 50/50 between a cash item and an egg. If the cash item choice
					// returns null, dp stays null and int 97 keeps -1, so the roll is tried again
					// on a later _init.
					int rnd = Util.Random(100);
					if (rnd < 50)
					{
						int[] dataPack = apdat_.RandomChoiceCashItem(false);
						if (dataPack != null)
						{
							dp = new DataPack(new Item(apdat_.itemData_[dataPack[0]])).SetOption(dataPack[1]);
						}
					}
					else
					{
						// たまご
						data.ItemData item = apdat_.RandomChoiceEgg(false, false, false);
						dp = new DataPack(new Item(item)).SetOption(1);
					}
					if (dp != null)
					{
						apdat_.save_.ints[97] = (SecureInt) apdat_.PackElements(dp);
					}
				}
			}

			// 配置処理
			errLine_ = 1007;
			// While int 29 is not -1 or int 163 is 1, placed pub objects are cleared.
			if ((int) apdat_.save_.ints[29] != -1 || (int) apdat_.save_.ints[163] == 1)
			{
				// 出撃中はオブジェクトをリセット
				apdat_.pubObjects_.RemoveAllElements();
			}
			for (int i = 0; i < apdat_.airplanes_.Size(); i++)
			{
				Airplane airplane = (Airplane) apdat_.airplanes_.ElementAt(i);
				for (int j = 0; j < airplane.parts_[1].Length; j++)
				{
					Parts parts = airplane.parts_[1][j];
					if (parts != null)
					{
						// advUseMax_ is zeroed before GetUseMax is read, so each refill uses the
						// maximum after that reset. Slot group 1 of owned and salvaged planes and
						// every loose arms part in apdat_.parts_ are refilled the same way.
						parts.advUseMax_ = 0;
						parts.useNum_ = parts.GetUseMax();
					}
				}
			}
			for (int i = 0; i < apdat_.salvageAirplanes_.Size(); i++)
			{
				Airplane airplane = (Airplane) apdat_.salvageAirplanes_.ElementAt(i);
				for (int j = 0; j < airplane.parts_[1].Length; j++)
				{
					Parts parts = airplane.parts_[1][j];
					if (parts != null)
					{
						parts.advUseMax_ = 0;
						parts.useNum_ = parts.GetUseMax();
					}
				}
			}
			for (int i = 0; i < apdat_.parts_.Size(); i++)
			{
				Parts temp_parts = (Parts) apdat_.parts_.ElementAt(i);
				if (temp_parts.IsArms())
				{
					temp_parts.advUseMax_ = 0;
					temp_parts.useNum_ = temp_parts.GetUseMax();
				}
			}

			//獲得したデカール判定
			errLine_ = 1008;
			apdat_.UpdateAcquireDecoration();

			//自動販売機
			errLine_ = 1009;
			apdat_.UpdateStore();
			apdat_.UpdateTrialEvents();

			errLine_ = 1010;
			// This block runs only on the first _init of this form instance. Later calls skip it
			// because init_ stays true.
			if (!init_)
			{
				errLine_ = 1011;
				// When int 21 is 1, each script check in checkScriptData_ from index 1 up that
				// reports CheckNotFind is terminated. Popups and objects are then cleared, and the
				// flag is reset so this runs once.
				if ((int) apdat_.save_.ints[21] == 1)
				{
					// EXチェック解除
					for (int i = 1; i < apdat_.checkScriptData_.Length; i++)
					{
						BaseData[] baseData = apdat_.checkScriptData_[i];
						for (int j = 0; j < baseData.Length; j++)
						{
							BaseData pData = baseData[j];
							if (pData.CheckNotFind())
							{
								pData.CheckTerm();
							}
						}
					}
					apdat_.popupMessages_.RemoveAllElements();
					apdat_.objects_.RemoveAllElements();
					apdat_.save_.ints[21] = (SecureInt) 0;
				}
				errLine_ = 1012;
				if (menu_ == null)
				{
					menu_ = new SubForm(2, 5, 39);
				}

				loopCounter_ = 0;
				frame_ = 0;
				fadeType_ = -1;
				apdat_.objects_.RemoveAllElements();

				errLine_ = 1013;
				for (int j = 0; j < viewports_.Length; j++)
				{
					viewports_[j] = new Viewport();
					// Viewports start with a placeholder 100x100 area and are registered in
					// apdat_.viewportList_ further down on every call.
					viewports_[j].Init(null, 0, 0, 100, 100, false, 0, 0, 0, 0, true);
				}
				errLine_ = 1014;
				Util.ArrayInit(noticeGarbageLock_, false);
				errLine_ = 1015;
				passersCount_ = 0;
				errLine_ = 1016;
				apdat_.save_.lngs[14] = (SecureLong) AppData.GetTimeMillis();

				// Counts inits in int 141 until int 142 is set. That needs 42 or more counts while
				// flag 4 is on, and event 556 not yet seen.
				if ((int) apdat_.save_.ints[142] == 0 && !apdat_.CheckAlreadyEvent(556))
				{
					apdat_.save_.ints[141]++;
					if ((int) apdat_.save_.ints[141] >= 42 && apdat_.Check(4L))
					{
						apdat_.save_.ints[142] = (SecureInt) 1;
					}
				}

				init_ = true;
			}
			Util.ArrayInit(noticeGarbageShow_, false);

			// カード所有枚数
			errLine_ = 1017;
			// Tops the card list up to five. It adds none if five or more are already held.
			while (apdat_.cards_.Size() < 5)
			{
				int[] card = CommandBox.MakeCard();
				Card cardData = new Card(card[0], card[1]);
				apdat_.cards_.AddElement(cardData);
			}

			errLine_ = 1018;

			errLine_ = 1019;
			apdat_.viewportList_.RemoveAllElements();
			for (int j = 0; j < viewports_.Length; j++)
			{
				apdat_.viewportList_.AddElement(viewports_[j]);
			}

			errLine_ = 1020;
			apdat_.UpdateGuestChara(true);

			errLine_ = 1021;
			apdat_.UpdateFreeMercenary();

			errLine_ = 1022;
			apdat_.UpdateCampaigns();
			UpdatePubObjects();

			// 視点原点、カーソルの初期位置算出
			errLine_ = 1023;
			// seasonFrame_ is set to int.MaxValue before the scene views are read.
			seasonFrame_ = int.MaxValue;
			int[] cam = GetSceneView(SCENE_PUB);
			// The pub camera is centered inside the pub scene view. With a view x of 0, a view
			// width of 480 and a game width of 240, the camera x is 0 + (480 - 240) / 2 = 120. The
			// hangar camera sits at its view origin.
			cam_[SCENE_PUB][0] = cam[0] + (cam[2] - GetGameWidth()) / 2;
			cam_[SCENE_PUB][1] = cam[1] + (cam[3] - GetGameHeight()) / 2;
			cam = GetSceneView(SCENE_HANGAR);
			cam_[SCENE_HANGAR][0] = cam[0];
			cam_[SCENE_HANGAR][1] = cam[1];
			// Cursors start at the horizontal center of each camera. The pub cursor's y is half
			// the game height plus 35 and is not offset by the camera, while the hangar cursor is
			// offset by its camera y.
			cursor_[SCENE_PUB][0] = cam_[SCENE_PUB][0] + GetGameWidth() / 2;
			cursor_[SCENE_PUB][1] = GetGameHeight() / 2 + 35;
			cursor_[SCENE_HANGAR][0] = cam_[SCENE_HANGAR][0] + GetGameWidth() / 2;
			cursor_[SCENE_HANGAR][1] = cam_[SCENE_HANGAR][1] + GetGameHeight() / 2;

			errLine_ = 1024;
			// This creates a menu with different arguments from the first-init menu, but only if
			// menu_ is still null at this point.
			if (menu_ == null)
			{
				menu_ = new SubForm(2, 5, 25);
			}

			// openPub_ is a one-shot request: it is cleared and leads to STATE_OPEN. Otherwise
			// guerrilla fields are set and the form goes to STATE_PUB.
			if (openPub_)
			{
				openPub_ = false;
				ChangeState(STATE_OPEN);
			}
			else
			{
				// ゲリライベント設定
				apdat_.UpdateGuerrillaField(true);
				ChangeState(STATE_PUB);
			}

			errLine_ = 1026;
			loopCounter_ = 0;
			select_ = 0;
			selectFukidashiWait_ = 0;
			focusCount_ = 0;
			frame_ = 0;
			sweepWait_ = 0;
			apdat_.objects_.RemoveAllElements();
			ZExtension.SetEnable(true);
			focusCount_ = 0;
			rackMoneyCount_ = 0;
			popAvg_ = 0;
			popRange_ = 0;
			// Dialogs opened from here return to STATE_PUB by default.
			modalBeforeState_ = GameForm.STATE_PUB;
			openWait_ = 2;

			guerrillaCheckFrame_ = 0;

			errLine_ = 1027;
			apdat_.UpdateQuest(false);

			errLine_ = 1028;

			// 体力更新
			errLine_ = 1029;
			UpdateStamina();

			// Pending money (int 145) and stamina (int 144) are applied once and then zeroed. Zero
			// or negative amounts are discarded without being applied.
			if ((int) apdat_.save_.ints[145] > 0)
			{
				apdat_.AddMoney((long) (int) apdat_.save_.ints[145]);
			}
			apdat_.save_.ints[145] = (SecureInt) 0;

			if ((int) apdat_.save_.ints[144] > 0)
			{
				apdat_.AddStamina((int) apdat_.save_.ints[144]);
			}
			apdat_.save_.ints[144] = (SecureInt) 0;

			apdat_.UpdateUsingItems(false);

			// 前回の出撃情報がある場合、それによって発生するイベントを更新する
			if ((int) apdat_.save_.ints[29] != -1)
			{
				StageData openedCarrier = null;
				if ((int) apdat_.save_.ints[27] != -1)
				{
					openedCarrier = apdat_.stageData_[(int) apdat_.save_.ints[27]];
				}

				if (openedCarrier != null && openedCarrier.IsChallenge())
				{
					openedCarrier.achieveRatio_ = openedCarrier.CalcAchieveRatio();
					// Removes at most two trailing characters, each only if it appears in
					// battleTeam_ from slot 2 up. The loop stops at the first last character not
					// found in the team. Team slots from 2 on are cleared afterwards in every
					// case.
					for (int k = 0; k < 2; k++)
					{
						Character lastDispatchedCharacter = apdat_.characters_[apdat_.characters_.Length - 1];
						bool deletable = false;
						for (int i = 2; i < apdat_.battleTeam_.Length; i++)
						{
							if (apdat_.battleTeam_[i] != null && apdat_.battleTeam_[i].id_ == lastDispatchedCharacter.id_)
							{
								apdat_.battleTeam_[i] = null;
								deletable = true;
							}
						}
						if (!deletable)
						{
							break;
						}
						// そのキャラクターを、所持キャラリストから削除する
						Character[] dslist = new Character[apdat_.characters_.Length - 1];
						JSystem.Arraycopy(apdat_.characters_, 0, dslist, 0, dslist.Length);
						apdat_.characters_ = dslist;
					}
					for (int i = 2; i < apdat_.battleTeam_.Length; i++)
					{
						apdat_.battleTeam_[i] = null;
					}
				}
				else
				{
					// ビジター
					Character lastDispatchedCharacter = apdat_.characters_[apdat_.characters_.Length - 1];
					// The last character is removed only if it matches the id in int 109, has
					// state other than 2 and type other than 4, and is not a member. It is also
					// removed from every team slot.
					if (lastDispatchedCharacter != null && lastDispatchedCharacter.id_ == (int) apdat_.save_.ints[109] && lastDispatchedCharacter.state_ != 2 && lastDispatchedCharacter.type_ != 4 && !apdat_.members_.Contains(lastDispatchedCharacter))
					{
						for (int i = 0; i < apdat_.battleTeam_.Length; i++)
						{
							if (apdat_.battleTeam_[i] != null && apdat_.battleTeam_[i].id_ == lastDispatchedCharacter.id_)
							{
								apdat_.battleTeam_[i] = null;
							}
						}
						Character[] dslist = new Character[apdat_.characters_.Length - 1];
						JSystem.Arraycopy(apdat_.characters_, 0, dslist, 0, dslist.Length);
						apdat_.characters_ = dslist;
					}
				}
				try
				{
					// A failure to auto-save here is ignored so that _init continues.
					apdat_.AutoSave();
				}
				catch (System.Exception)
				{
				}
			}

			if ((int) apdat_.save_.ints[163] == 1)
			{
				if (apdat_.battleArenaLog_ != null || apdat_.arenaLog_[1].Count > 0)
				{
					// Uses the active battle log when there is one, otherwise the most recent
					// entry of arenaLog_[1].
					ArenaLog log = (apdat_.battleArenaLog_ != null) ? apdat_.battleArenaLog_ : apdat_.arenaLog_[1].Last();
					if (apdat_.battleArenaResult_ == 1 && apdat_.battleArenaTeam_ != null)
					{
						apdat_.AddMoney(apdat_.GetArenaBonus(apdat_.battleArenaTeam_));
						log.result_ = 1;
						if (apdat_.battleArenaLog_ == null)
						{
							int[] value = apdat_.GetArenaResultScores(apdat_.battleArenaTeam_, true);
							log.myScore_ = value[0];
							log.vsScore_ = value[1];
						}
						else
						{
							// A revenge win first subtracts the log's earlier revenge score from
							// int 160 and then adds the new one, so each log counts only once.
							// With 1000 stored, an old score of 40 and a new score of 60, the
							// result is 1020.
							if (log.isRevenge_)
							{
								apdat_.save_.ints[160] = (SecureInt) ((int) apdat_.save_.ints[160] - log.revengeScore_);
							}
							int[] result = apdat_.GetArenaResultScores(apdat_.battleArenaTeam_, true);
							log.revengeScore_ = result[0];
							apdat_.save_.ints[160] = (SecureInt) ((int) apdat_.save_.ints[160] + log.revengeScore_);
						}
					}
					if (apdat_.battleArenaLog_ == null)
					{
						// Without a battle log, myScore_ is added even when the result is not a
						// win, and the total is clamped to 0..5000. For example, 4980 + 50 gives
						// 5000.
						apdat_.save_.ints[160] = (SecureInt) AppData.Clamp((int) apdat_.save_.ints[160] + log.myScore_, 0, 5000);
					}

					// 防衛戦ダイアログ
					if (apdat_.battleArenaResult_ != -1 && apdat_.battleArenaTeam_ != null)
					{
						dialogArenaResult_ = new SubForm(SubForm.TYPE_ARENA_RESULT);
						dialogArenaResult_.arenaLog_ = log;
						dialogArenaResult_.arenaTeam_ = apdat_.battleArenaTeam_;
					}
				}
			}
			// Int 163 is read before it is reset, so the auto-save below runs after the arena
			// fields are cleared and the arena count is incremented.
			bool disableArenaAutoSave = (int) apdat_.save_.ints[163] == 1;
			apdat_.battleArenaTeam_ = null;
			apdat_.battleArenaLog_ = null;
			apdat_.battleArenaResult_ = -1;
			if ((int) apdat_.save_.ints[163] == 1)
			{
				apdat_.save_.ints[AppData.SAVEI_ARENA_COUNT]++;
			}
			apdat_.save_.ints[163] = (SecureInt) 0;
			if (disableArenaAutoSave)
			{
				apdat_.AutoSave();
			}

			errLine_ = 1030;

			bootDayCheckFrame_ = 0;

			// Records the game view size at the end of init.
			lastGameViewWidth_ = view_.GetGameWidth();
			lastGameViewHeight_ = view_.GetGameHeight();

			// Atlasの生成済みのものを圧縮
			ImageAtlasManager p_atlasManager = ImageAtlasManager.GetInstance();
			// Only the first atlas is compacted, and only when at least one exists.
			if (p_atlasManager.GetAtlasCount() > 0)
			{
				p_atlasManager.GetAtlas(0).Compaction();
			}

			// The offscreen is built on the UI thread through RunOnUiThread with MakeOffscreen.
			IApplication.GetCurrentApp().RunOnUiThread(MakeOffscreen,true);

			errFunc_ = -1;
		}


		/// <summary>
		/// Supplies the layout for an image: the current game view width and height, RGBA4444
		/// pixels and nearest filtering, all returned through out parameters.
		/// </summary>
		private void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			width   = view_.GetGameWidth();
			height  = view_.GetGameHeight();
			format  = Image.Format.FORMAT_RGBA4444;
			filterMode = Image.Filter.FILTER_NEAREST;
		}
	}
}
