/*
 * A debug menu form for testers. It edits save values, unlocks content in bulk and opens viewers
 * for characters, airplanes, creature motions, sounds, campaigns, image atlases, messages and
 * dialogs. The integer state_ picks the current screen: Update reads keys and changes data or
 * state, and Draw renders the same state every frame. Both call GetText, so the main list is
 * rebuilt from live data each frame, and its rows are matched to Update's handlers only by
 * position. Touch input comes back through GetTouchValue and SetTouchValue, keyed by the high 16
 * bits of each touch value. The motion viewer can start a worker thread through Run; while th_ is
 * set, Update holds off input and Draw shows a busy banner.
 */
namespace form
{
	using System;
	using main;
	using data;
	using game;
	using cfg;
	using kairo.common.cfg;
	using System.Linq;
	using kairo.unity;
	using kairo.unity.ui;
	using kairo.unity.util;
	using kairo.unity.io;
	using java.util;
	using System.Collections.Generic;
	using game.field;

	//	Debugメニュー
	public class DebugForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Static, so the value outlives any one DebugForm instance; the airplane viewer flips it
		/// with a pulse of key bit 4.
		/// </summary>
		public static bool SURFACE_ENABLE = true;
		//	constants

		private const int STATE_MAIN = 0;
		/// <summary>
		/// These values, with STATE_MAIN as 0, are the screens held in state_. Draw tests states 0,
		/// 1, 2, 3, 6, 7, 9, 10, 11 and 12 by literal number rather than by these names, so
		/// renumbering a screen here also needs those literals changed.
		/// </summary>
		private const int STATE_CHARA = 1;
		private const int STATE_AIRPLANE = 2;
		private const int STATE_MOTION_TEST = 3;
		private const int STATE_CHARALIST = 4;
		private const int STATE_SOUNDTEST = 5;
		private const int STATE_CAMPAIGN = 6;
		private const int STATE_ATLAS = 7;
		private const int STATE_NEWS = 8;
		private const int STATE_RANDOM_EVENT = 9;
		private const int STATE_ENCHANT = 10;
		private const int STATE_IMAGE = 11;
		private const int STATE_MESSAGE = 12;
		private const int STATE_NOTICE = 13;

		/// <summary>
		/// The only mode Run handles; Update stores it in thMode_ just before the worker thread
		/// starts.
		/// </summary>
		private const int THMODE_UPDATE = 0;

		//	fields

		public string text_ = "";
		/// <summary>
		/// Not read or written anywhere else in this form.
		/// </summary>
		private string keyValue_ = "";
		/// <summary>
		/// Row index in the main list. The campaign screen reuses it as its own row index, and
		/// resets it and scrollValue_ to 0 on entry and on exit so neither list starts from the
		/// other's position.
		/// </summary>
		private int select_;
		/// <summary>
		/// Current screen, one of the STATE_ values; Update switches on it and Draw renders from
		/// it, and SetTouchValue checks it to route row touches.
		/// </summary>
		private int state_;
		/// <summary>
		/// Builds the main list as {label, value} pairs. A non-empty value makes Draw add step
		/// arrows to that row. It runs on every Draw and Update, so values follow live save data.
		/// It indexes floors_, members_, guestList_, itemList_ and wappenData_ by the current
		/// selections, so Init must have filled those lists and each must be non-empty.
		/// </summary>
		internal string[][] GetText()
		{
			// LT_CHECK picks one of two menus, and Update walks the matching branch. In each
			// branch the number and order of rows here must equal the number and order of its
			// itemNum++ blocks, because a row is tied to its handler only by position.
			if (LT_CHECK)
			{
				// Elapsed time is save_.lngs[13] subtracted from GetTimeMillis(); elements 4, 3
				// and 2 of GetTimeElements are printed with the day, hour and minute suffixes. The
				// first three rows show the same text. In Update they differ only in the size of
				// the step they apply to save_.lngs[16]: a day, an hour or a minute in
				// milliseconds.
				return new string[][]{
		new string[] { "経過時間(日)", AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [4] + "日" + AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [3] + "時" + AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [2] + "分" },
		new string[] { "経過時間(時間)", AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [4] + "日" + AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [3] + "時" + AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [2] + "分" },
		new string[] { "経過時間(分)", AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [4] + "日" + AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [3] + "時" + AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [2] + "分" },
		new string[] { "資金", YEN(apdat_.save_.lngs[1]) },
		new string[] { "ﾏｲﾙﾎﾟｲﾝﾄ", apdat_.save_.ints[15] + " P" }, new string[] { "メダル", apdat_.GetMedal() + " 枚" }, new string[] { "ｽﾀﾐﾅ", apdat_.save_.ints[25] + "" }, new string[] { "ﾗﾝｸ", apdat_.save_.ints[24] + "" },
		new string[] { "----- LT確認用 -----", "" },
		new string[] { "全て出現", "" }, new string[] { "ｲﾍﾞﾝﾄﾒｯｾｰｼ一覧ﾞ", "" }, new string[] { "ｷｬﾗｸﾀ一覧", "" }, new string[] { "ﾆｭｰｽ一覧", "" },
		new string[] { "会話テスト", (talkIndex_+1) + "/" + talkList_.Length },
		new string[] { "ｱｲﾃﾑ･ﾊﾟｰﾂ確認", "" }, new string[] { "職業確認", "" },
		new string[] { "ﾗﾝﾀﾞﾑｲﾍﾞﾝﾄ", "" }, new string[] { "ﾍﾟﾝｷのﾘｾｯﾄ", "" },
		new string[] { "ﾎﾟｯﾌﾟｱｯﾌﾟ", (popupIndex_+1) + "/" + POPUPMESSAGES.Length },
		new string[] { "挑戦のﾘｾｯﾄ", "" }, new string[] { "ｴﾝﾁｬﾝﾄ確認", "" }, new string[] { "ﾜｯﾍﾟﾝ購入", "" }, new string[] { "ﾓﾁﾎﾟﾝｸﾘｱ", "" },
		new string[] { "画像確認(ﾌｷﾀﾞｼ確認はｺｺをﾀｯﾁ)", "" },
		new string[] { "授賞式", "" },  
		new string[] { "傭兵活動報告", (loginCount_+1)+"/"+3 }, 
		new string[] { "ﾒｯｾｰｼﾞ", "" },
		new string[] { "ﾀﾞｲｱﾛｸﾞ", (dialogIndex_+1) + "/" + DIALOGS.Length },
		new string[] { "旅人訪問", "" },
		new string[] { "ｲﾍﾞﾝﾄ", (eventIndex_+1)+"/"+eventNum_ },
		new string[] { "通知", "" },
				new string[] { "ランクアップ確認", "" },
				};
			}
			else
			{
				// The first two rows share the same elapsed-time text. Update steps save_.lngs[16]
				// by 86400000 ms (one day) on the first and by 1800000 ms (thirty minutes) on the
				// second. The floor, level, guest, item, wappen and item data rows show the entry
				// the matching cursor points at, so those cursors must stay inside their lists.
				return new string[][]{
		new string[] { "経過時間", AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [4] + "日" + AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [3] + "時" + AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [2] + "分" },
		new string[] { "経過時間slow", AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [4] + "日" + AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [3] + "時" + AppData.GetTimeElements(AppData.GetTimeMillis() - apdat_.save_.lngs[13]) [2] + "分" },
		new string[] { "資金", YEN(apdat_.save_.lngs[1]) },
		new string[] { "ﾏｲﾙﾎﾟｲﾝﾄ", apdat_.save_.ints[15] + " P" }, new string[] { "メダル", apdat_.GetMedal() + " 枚" }, new string[] { "ｽﾀﾐﾅ", apdat_.save_.ints[25] + "" },  new string[] { "ｵｰﾗｹﾞｰｼﾞ", apdat_.save_.ints[59] + "" },new string[] { "ﾗﾝｸ", apdat_.save_.ints[24] + "" },
		new string[] { "フラグALL", "" }, new string[] { "ｱｲﾃﾑALL", "" }, new string[] { "ﾊﾟｰﾂALL", "" }, new string[] { "機体ALL", "" }, new string[] { "ﾌｨｰﾙﾄﾞALL", "" }, new string[] { "ｸｴｽﾄALL", "" }, new string[] { "ｽｷﾙALL", "" }, new string[] { "ﾌﾛｱALL", "" },
		new string[] { "ﾌﾛｱ追加", floors_[floorSelect_].name_ }, 
		new string[] { "レベル", ((Character)apdat_.members_.ElementAt(memberIndex_)).name_+" lv."+((Character)apdat_.members_.ElementAt(memberIndex_)).level_+"/"+((Character)apdat_.members_.ElementAt(memberIndex_)).GetLevelMax() }, 
		new string[] { "喜び|悲しみ", "" },
		new string[] { "ｷｬﾗｸﾀ確認", "" }, new string[] { "機体確認", "" }, new string[] { "モーション確認", "" },  new string[] { "ｷｬﾗｸﾀ一覧", "" }, new string[] { "訪問者", guestList_[guestIndex_] == -1 ? "なし" : apdat_.characters_[guestList_[guestIndex_]].name_ }, new string[] { "昇格", "" }, new string[] { "勲章受章", "" }, new string[] { "勲章ALL", "" },
		new string[] { "ﾃﾞﾊﾞｯｸﾞ情報", (int)apdat_.save_.ints[103] == 1 ? "ON" : "OFF" },
		new string[] { "ｱｲﾃﾑ", "#" + itemSelect_ + " " + apdat_.itemData_ [itemList_[itemSelect_]].name_+ " " + apdat_.itemData_ [itemList_[itemSelect_]].GetStock()+"個"},
		new string[] { "ｴﾝﾃﾞｨﾝｸﾞ", "" },
		new string[] { "モチクエ達成", "" },
		new string[] { "FPS解放", "" },
		new string[] { "アルバム", "" },
		new string[] { "ﾜｲﾛ商会", "" },
		new string[] { "ｻｳﾝﾄﾞﾃｽﾄ", "" },
		new string[] { "ﾒﾀﾞﾙのﾀﾞﾐｰ購入", "" },
		new string[] { "ﾜｯﾍﾟﾝ", apdat_.wappenData_[wappenSelect_].name_ },
		new string[] { "ｺﾞｰﾙﾄﾞ工具","" },
		new string[] { "耐久度技術","" },
		new string[] { "ｷｬﾝﾍﾟｰﾝ確認","" },
		new string[] { "預かり所","" },
		new string[] { "Nullチェック","" },
		new string[] { "メダルじじい","" },
		new string[] { "イメージアトラス","" },
		new string[] { "闘技場","" },
		new string[] { "闘技場のシールド機能 "+(cfg.MyConfig.ARENA_DEFENSE_DISABLE?"無効":"有効"),"" },
		new string[] { "有料ｱﾌﾟﾘの紹介","" },
		new string[] { "ｱｲﾃﾑﾃﾞｰﾀ","#" + itemSelect2_ + " ["+itemList_[itemSelect2_]+ "]"+apdat_.itemData_ [itemList_[itemSelect2_]].name_},
		new string[] { "    ｸﾞﾚｰﾄﾞ", "        (+"+itemGrade_+")"},
				};
			}
		}

		/// <summary>
		/// Sound test cursor: [0] is the index inside a group and [1] is the group in sounds_.
		/// Touch type 0xf0000 packs both into one value with BitUtil.Join and unpacks them with
		/// BitUtil.Split.
		/// </summary>
		private int[] selects_ = new int[2];
		/// <summary>
		/// Sounds grouped as music (0), jingles (1) and all others (2), filled in Init. The group
		/// decides how the sound test plays a sound and whether a second press can stop it.
		/// </summary>
		private List<SoundBase>[] sounds_ = new List<SoundBase>[3];
		/// <summary>
		/// Indices into apdat_.randomEventData_ that the random event screen steps through with the
		/// step keys.
		/// </summary>
		private List<int> randomEvents_ = new List<int>();
		/// <summary>
		/// Last text put into the CommandBox on the random event screen. Update rebuilds the box
		/// only when the chosen text differs, and entering the screen clears this field so the
		/// first frame fills the box.
		/// </summary>
		private string randomEventMessage_ = "";
		/// <summary>
		/// Popup templates cycled by the LT popup row. Each one is passed through LT and handed to
		/// AddPopupMessage as it stands, with its &lt;n&gt; slots and &lt;co=...&gt; color tags.
		/// </summary>
		private string[] POPUPMESSAGES = new string[]{
			"<0>『<co=0000c8><1></co>』を追加",
			"『<co=0000c8><0></co>』が研究出来ます",
			"『<co=0000c8><0></co>』を入荷",
			"<co=3c64c8>ｸﾘｽﾏｽ･ｿｯｸｽ</co>にﾌﾞﾚｾﾞﾝﾄが入ってますよ",
			"<co=3c64c8><0></co>の通行許可が下りました",
			"倉庫外の持ち物が回収されました…",
			"『<co=0000c8><0></co>』開始",
			"<co=0000ff><0></co>のｶｽﾀﾏｲｽﾞ開始",
			"<co=0000ff><0></co>の改良開始",
			"<co=0000ff><0>個</co>のｱｲﾃﾑを解析するのじゃ",
			"<co=0000ff><0></co>を進化させるのじゃ",
			"昇格ﾎﾞｰﾅｽ『<co=3c64c8><0></co>』を取得",
			"勲章ﾎﾞｰﾅｽ『<co=3c64c8><0></co>』を取得",
			"『<co=0000c8><0></co>』の解除開始",
			"<co=3c64c8><0></co>の工期が短縮!!",
			"<co=3c64c8><0></co>がｽﾋﾟｰﾄﾞｱｯﾌﾟ!!",
			"『<co=3c64c8><0></co> <1>個』を取得",
			"『<co=0000c8><0></co>』を入手しました",
			"探検先『<co=3c64c8><0></co>』が追加",
			"新しい依頼が届きました",
			"<co=3c64c8><0></co>が去りました",
			"<co=3c64c8><0></co>が出現!!",
			"<co=3c64c8><0></co>の効果が切れました",
			"今日の課題を達成しました!!"
		};
		/// <summary>
		/// Battle message templates that the message screen shows one at a time in the CommandBox.
		/// </summary>
		private string[] MESSAGES = new string[]{
			"<0>が発動!!",
			"<0>が消えた!!",
			"<0>の効果が消えた!!",
			"<0>の効果発生!!",
			"<co=255,0,0>しかし、威力が足りなかった…</co>",
			"<0>はシールドを展開",
			"増援が現れた!!",
			"<0>を撃破!!",
			"<co=0070c0><0></co>はﾀﾞﾒｰｼﾞを受けなかった",
			"<co=0070c0><0></co>の兵器を補充!!",
			"<co=0070c0><0></co>の機銃を補充!!",
			"<co=0070c0><0></co>のAPが減少!! <co=ff0000>-<1>",
			"<co=3c64c8><0></co>が誕生した!!",
			"<0>に損傷なし",
			"<0>が逃げ出した!!",
			"<0>は<co=ff0000><1></co>で動けない!!",
			"<1>を使った",
			"<0>は震えている",
		};
		/// <summary>
		/// Field initializers run when the form is constructed, so AppData.GetInstance() must
		/// already hold item data with a named entry 70 at that point, not just by the time Init
		/// runs.
		/// </summary>
		private string[] NOTICES = new string[]{
			main.AppData.GetInstance().itemData_[70].name_+LT("を入手", 3L),
			LT("<0>拾った！", main.AppData.GetInstance().itemData_[70].name_),
		};

		/// <summary>
		/// The length of an entry picks how the dialog row shows it. One string is a plain message.
		/// Two are a message plus LT-translated button text whose choices are split by a tab. Three
		/// open a Dialog with the first string as title and the second as body; the third is not
		/// read.
		/// </summary>
		private string[][] DIALOGS = new string[][]
		{
			new string[]{
				"<0>\n問題解決の為にエラー情報を送信して頂けませんか？\n（※個人情報は送信されません）"
			},
			new string[]{
				"レビューしますか？\n今なら青空ﾒﾀﾞﾙ30枚GET!!", "はい\tあとで" 
			},
			new string[]{
				"お問合せデータを送信します\n個人情報は送信されません"
			},
			new string[]{
				"送信を完了しました。\nご協力ありがとうございます。<0>"
			},
			new string[]{
				"\nサポートへのご連絡も\nお願い致します。"
			},
			new string[]{
				"データに互換性がありません"
			},
			new string[]{
				"失敗",
				"ファイルが見つかりません。", null
			},
			new string[]{
				"通信を許可し電波を確認して再起動してください。"
			},
			new string[]{
				"おまかせロック等をご利用の方は解除をご確認ください。"
			},
			new string[]{
				"ｷｯｽﾞiﾓｰﾄﾞﾌｨﾙﾀ設定中は一部機能がご利用頂けません。"
			},
			new string[]{
				"<co=60,100,200><0></co>\nをインストールしますか？"
			},
			new string[]{
				"Netランキングは正式版でご利用頂けます!!"
			},
			new string[]{
				"セーブに失敗しました【<0>】<1>"
			},
			new string[]{
				"機体のﾃﾞｰﾀｺｰﾄﾞが不正"
			},
			new string[]{
				"<0>を<1>枚使って、\n購入します"
			},
			new string[]{
				"ｱﾌﾟﾘのﾊﾞｰｼﾞｮﾝｱｯﾌﾟを行います"
			},
			new string[]{
				"エラーが発生しました"
			},
			new string[]{
				"ﾗﾝｸ0は登録できません。"
			},
			new string[]{
				"補給の必要はありません"
			},
			new string[]{
				"ｶｽﾀﾑﾊﾟｰﾂの設計図を\n渡しますか？"
			},
			new string[]{
				"お弁当のレシピを\n渡しますか？"
			},
			new string[]{
				"エラー",
				"エラーが発生しました。\n問題解決の為にエラー情報を送信して頂けませんか？\n（※個人情報は送信されません）", null
			},
			new string[]{
				"購入が正常に完了しませんでした。"
			},
			new string[]{
				"転職可能な職業はありません"
			},
			new string[]{
				"格納庫が１つもありません"
			},
			new string[]{
				"<0>が\n不足しています"
			},
			new string[]{
				"略称を入力してください"
			},
			new string[]{
				"ｶｽﾀｸｲｽﾞ可能な機体がありません"
			},
			new string[]{
				"部屋を撤去しますか？\n<co=255,0,0>※ｱｲﾃﾑは消失します</co>"
			},
			new string[]{
				"特性:<co=60,100,200><0></co> で\n決定します"
			},
			new string[]{
				"属性:<co=60,100,200><0></co> で\n決定します"
			},
			new string[]{
				"この人にはフレンド\n申請出来ません"
			},
			new string[]{
				"そのカードは選べません"
			},
			new string[]{
				"これ以上転職出来ません"
			},
			new string[]{
				"組み込んだ改良ｱｲﾃﾑは<co=255,0,0>消失</co>します\nよろしいですか？"
			},
			new string[]{
				"相手が他のチームと対戦中です"
			},
			new string[]{
				"<0>ﾊﾟｰﾂは <1>個まで装着出来ます"
			},
			new string[]{
				"変更した内容を戻します"
			},
			new string[]{
				"改良に使用するｱｲﾃﾑを\n設定してください"
			},
			new string[]{
				"出撃可能回数が\n残っていません"
			},
			new string[]{
				"『<co=60,100,200><0></co>』を使用します"
			},
			new string[]{
				"<co=60,100,200><0></co>と非対応です"
			},
			new string[]{
				"<0>には使えません"
			},
			new string[]{
				"<0>さんとの\n契約を終了します"
			},
			new string[]{
				"対戦データが見つかりません"
			},
			new string[]{
				"",
				"データの移行が完了しました。\nアプリを再起動します",
				null
			},
			new string[]{
				"ロードに失敗しました\n１つ前のデータへ戻しますか？"
			},
		};

		/// <summary>
		/// Number of cases in the event row. Update handles eventIndex_ values 0 through 10, which
		/// matches this count of 11, so adding a case needs this raised as well.
		/// </summary>
		private int eventNum_ = 11;
		/// <summary>
		/// Each entry is {ResourceManager, int, int}; the image screen passes the two ints to that
		/// manager's DrawSeb.
		/// </summary>
		private List<object[]> imageList_ = new List<object[]>();
		/// <summary>
		/// Bubble ids for DrawFukidashi, and below them the texts for the variable-width bubble,
		/// each stepped by its own index on the image screen.
		/// </summary>
		private List<int> fukiList_ = new List<int>();
		private List<string> fukiListV_ = new List<string>();
		/// <summary>
		/// Non-null campaign data in table order, taken in Init and listed by the campaign screen.
		/// </summary>
		private List<CampaignData> campaings_ = new List<CampaignData>();
		/// <summary>
		/// Label for each container_ value of AirplaneData, with the value in parentheses. The
		/// airplane viewer cycles container_ over this array's length of 10.
		/// </summary>
		private string[] CONTAINER_NAMES = new string[]{
			"XS(0)", "XS_T(1)", "S(2)", "S_W(3)", "S_T(4)", "M(5)", "L(6)", "L_W(7)", "L_T(8)", "XL(9)",
		};
		/// <summary>
		/// Motion viewer selections: [0] field in fieldList_, [1] creature in creatureList_, [2]
		/// action pattern, [3] target index. motionTestSelect_ decides which of the four the step
		/// keys change.
		/// </summary>
		private int[] motionTest_ = new int[4];
		/// <summary>
		/// Animation counter advanced in Draw on the character, airplane and motion screens, and
		/// read for poses, blinking and the busy dots.
		/// </summary>
		private int frame_;
		/// <summary>
		/// true draws airplanes at scale 200 and false at 100; a pulse of key bit 2 flips it.
		/// </summary>
		private bool airplaneScale_ = true;
		private int chara_;
		/// <summary>
		/// Indices of non-null characters in apdat_.characters_; chara_ is a position in this
		/// array, not a character id.
		/// </summary>
		private int[] charaList_;
		private int[] headList_;
		private int[] bodyList_;
		public int wait_;
		private int scrollValue_;
		private int select2_;
		private int select3_;
		private bool all_;
		private int keyWait_;
		private int headIndex_;
		private int bodyIndex_;
		private int[] faceList_;
		/// <summary>
		/// One Airplane per non-null AirplaneData, built in Init; airplaneIndex_ indexes it.
		/// </summary>
		private Airplane[] airplanes_;
		private int airplaneIndex_;
		private int color_;
		private int motionTestSelect_;
		/// <summary>
		/// One Field per landform name, initialized in Init with the landform index; motionTest_[0]
		/// indexes it.
		/// </summary>
		private Field[] fieldList_;
		/// <summary>
		/// {creature id, number of action patterns} for each non-null creature, in table order.
		/// </summary>
		private int[][] creatureList_;
		/// <summary>
		/// Field the motion viewer last prepared. A reference that differs from the selected field
		/// triggers a rebuild of the image queue and of the targets.
		/// </summary>
		private Field field_;
		/// <summary>
		/// The viewed creature as a unit. It is rebuilt when the selected creature's data is no
		/// longer the object it holds.
		/// </summary>
		private FieldUnit funit_ = null;
		private Viewport viewport_ = null;
		private FieldGroup group_ = null;
		/// <summary>
		/// Action targets: the first creature with baseArea_ 2 is placed at height 3000, and the
		/// first whose baseArea_ equals the field's ground area at 0. Either can stay null when no
		/// creature qualifies.
		/// </summary>
		private FieldUnit targetSky_;
		private FieldUnit targetGround_;
		private FieldGroup targetGroup_;
		/// <summary>
		/// Set only after every queued stage image has loaded. While false, Draw retries the load
		/// each frame and skips the field background.
		/// </summary>
		private bool fieldResourceLoaded_;
		/// <summary>
		/// Queue of {JInteger image slot, file name} pairs that Update builds and Draw loads.
		/// </summary>
		private Vector fieldResourceFiles_;
		private bool creatureResourceLoaded_;
		private Vector creatureResourceFiles_;
		private int thMode_;
		/// <summary>
		/// Worker thread. It is non-null while running and Run clears it in finally. While it is
		/// set Update skips input on the airplane and motion screens and Draw shows the busy
		/// banner.
		/// </summary>
		private java.lang.JThread th_;
		/// <summary>
		/// Exception caught in Run. The next Update on the airplane or motion screen shows it
		/// through Push and then clears it.
		/// </summary>
		private Exception thErr_;
		private int pushFrame_;
		/// <summary>
		/// True while an action pattern plays in the motion viewer. actionFrame_ counts its frames:
		/// Draw shows the action text while the count is below 40, and the after-action text from
		/// 20 on.
		/// </summary>
		private bool executeAction_;
		private int actionFrame_;
		private bool reload_;
		/// <summary>
		/// Camera offsets that apply only during Draw and are undone in its finally block. Both
		/// reset to 0 when the field or the creature changes.
		/// </summary>
		private int altitudeAdd_;
		private int cameraDepthAdd_;
		/// <summary>
		/// Selects the alternate menu in GetText and the matching handlers in Update. Both branches
		/// have to be kept in step row by row.
		/// </summary>
		private bool LT_CHECK = false;
		private bool dlPlaneEnd_;
		/// <summary>
		/// Index into floors_, not into floorData_.
		/// </summary>
		private int floorSelect_;
		/// <summary>
		/// {emblem index, picture index, picture value} for every picture of every emblem, built in
		/// Init.
		/// </summary>
		private int[][] emblemList_;
		/// <summary>
		/// Selected rows of emblemList_: [0] for the body, [1] for the wings.
		/// </summary>
		private int[] emblem_;
		/// <summary>
		/// [head][gender &amp; 1] holds {head, gender} of a character with that head, or null; the
		/// character list screen draws one cell per non-null entry.
		/// </summary>
		private int[][][] headTable_;
		/// <summary>
		/// Position in guestList_, whose first entry -1 stands for no guest. beginGuestChara_ keeps
		/// save_.ints[64] as it was at Init so Finish can tell whether it changed.
		/// </summary>
		internal int guestIndex_;
		internal int[] guestList_;
		internal FloorData[] floors_;
		internal int beginGuestChara_;
		internal int memberIndex_;
		/// <summary>
		/// Indices of non-null item data; both item cursors are positions in this array.
		/// </summary>
		internal int[] itemList_;
		internal int itemSelect_;
		internal int itemSelect2_;
		/// <summary>
		/// Grade used by the item data rows, cycled from 0 to 9.
		/// </summary>
		internal int itemGrade_;
		private int wappenSelect_;
		private int atlasIndex_;
		private int newsIndex_;
		private int talkIndex_;
		/// <summary>
		/// Ids for the LT talk row. Below 10000 is a talk id, 10000 to 19999 is a resident talk
		/// offset by 10000, and higher values are an EventData string offset by 20000.
		/// </summary>
		private int[] talkList_;
		private int randomEventIndex_;
		private int popupIndex_;
		private int messageIndex_;
		private int oldMessageIndex_;
		private int noticeIndex_;
		private int dialogIndex_;
		private int eventIndex_;
		private SkillData[] enchants_;
		private int enchantIndex_;
		/// <summary>
		/// Set to -1 when the enchant screen opens so the first Update fills the CommandBox; after
		/// that the box is refilled only when enchantIndex_ changes.
		/// </summary>
		private int oldEnchantIndex_;
		private int imageIndex_;
		private int fukiIndex_;
		private int fukiIndexV_;
		private int imageSelect_;
		/// <summary>
		/// Choice of the LT login report row, cycled from 0 to 2.
		/// </summary>
		private int loginCount_;

		//	constructors

		public DebugForm() : base(8)
		{
		}

		// The lists the menu steps through, taken from the tables; back (label 3) leaves.
		public override bool Init()
		{
			base.Init();
			// Null slots are dropped, so positions in floors_ differ from floorData_ ids; code
			// that needs the id uses floors_[i].id_.
			floors_ = apdat_.floorData_.Where(f => f != null).ToArray();
			// Entry 0 is -1, which GetText shows as なし; the rest are the first element of each
			// GUESTCHARAS row.
			guestList_ = new int[] { -1 }.Concat(AppData.GUESTCHARAS.Select(g => (int)g[0])).ToArray();
			beginGuestChara_ = apdat_.save_.ints[64];
			// IndexOf gives -1 when the saved guest is not in the list, and Math.Max turns that
			// into 0, the no-guest entry.
			guestIndex_ = Math.Max(0, Array.IndexOf(guestList_, beginGuestChara_));
			itemList_ = Enumerable.Range(0, apdat_.itemData_.Length).Where(i => apdat_.itemData_[i] != null).ToArray();
			charaList_ = Enumerable.Range(0, apdat_.characters_.Length).Where(i => apdat_.characters_[i] != null).ToArray();
			// [head][gender] = {head, gender} of the people in the table.
			Character[] humans = apdat_.characters_.Where(c => c != null && c.head_ >= 0).ToArray();
			// Sized by the largest head_ plus one, or 0 when no character has head_ >= 0. Heads
			// with no matching character keep both slots null, which the list screen skips.
			headTable_ = new int[humans.Length == 0 ? 0 : humans.Max(c => c.head_) + 1][][];
			for (int i = 0; i < headTable_.Length; i++)
			{
				headTable_[i] = new int[2][];
			}
			foreach (Character c in humans)
			{
				// gender_ & 1 picks the slot, so for one head a later character of the same parity
				// overwrites an earlier one, while the full gender_ is kept for drawing. Example:
				// head_ 3 with gender_ 2 lands in headTable_[3][0] holding {3, 2}.
				headTable_[c.head_][c.gender_ & 1] = new int[] { c.head_, c.gender_ };
			}
			// {emblem, picture, value} of every picture of every emblem.
			emblemList_ = Enumerable.Range(0, apdat_.emblemData_.Length).SelectMany(e => Enumerable.Range(0, apdat_.emblemData_[e].images_.Length).Select(p => new int[] { e, p, apdat_.emblemData_[e].images_[p] })).ToArray();
			emblem_ = new int[2];
			airplanes_ = apdat_.airplaneData_.Where(a => a != null).Select(a => new Airplane(a)).ToArray();
			// Distinct keeps shared shapes from being requested more than once.
			apdat_.LoadShapeData(airplanes_.Select(a => a.GetShapeIndex()).Distinct().ToArray(), null);
			fieldList_ = new Field[AreaData.LANDFORMNAMES.Length];
			for (int i = 0; i < fieldList_.Length; i++)
			{
				fieldList_[i] = new Field();
				fieldList_[i].Init(null, null, null, i, true);
			}
			creatureList_ = apdat_.creatureData_.Where(c => c != null).Select(c => new int[] { c.id_, c.actionData_.Length }).ToArray();
			viewport_ = new Viewport();
			fieldResourceFiles_ = new Vector();
			creatureResourceFiles_ = new Vector();
			// Music, jingles (the tracks the game plays as jingles) and the other sounds.
			int[] jingles = { 4, 5, 21 };
			// Groups are formed by the sound's index i in resSound_.sound. A sound listed in BGM
			// or in the jingles is left out of the third group, and the sound test later finds
			// each sound's index again with IndexOf.
			sounds_[0] = AppData.BGM.Select(i => apdat_.resSound_.sound[i]).ToList();
			sounds_[1] = jingles.Select(i => apdat_.resSound_.sound[i]).ToList();
			sounds_[2] = apdat_.resSound_.sound.Where((s, i) => !AppData.BGM.Contains(i) && !jingles.Contains(i)).ToList();
			campaings_ = apdat_.campaignData_.Where(c => c != null).ToList();
			SetSoftLabel(0, 3, -1, -1);
			return true;
		}

		/// <summary>
		/// Marks in loadList every image that any sprite in any frame of seb uses, with sprite[1]
		/// as the image index. Indices outside imageFileList, or whose file name is null, are
		/// ignored. Flags are only set here, so one array can collect the images of several sebs.
		/// </summary>
		public void RegistLoadImage(kairo.unity.ui.Seb seb, string[] imageFileList, bool[] loadList)
		{
			for (int maxFrame = seb.GetMaxFrame(), frameIndex = 0; frameIndex < maxFrame; frameIndex++)
			{
				int[][] sprites = seb.GetSprites(frameIndex);
				for (int spriteIndex = 0; spriteIndex < sprites.Length; spriteIndex++)
				{
					int imageIndex = sprites[spriteIndex][1];
					if (0 <= imageIndex && imageIndex < imageFileList.Length && imageFileList[imageIndex] != null)
					{
						loadList[imageIndex] = true;
					}
				}
			}
		}

		//	public operations

		public override void Draw(Graphics g)
		{
			// Clears the screen to black and draws the screen for state_. It also registers touch
			// areas whose values carry a type in the high 16 bits and an index in the low bits,
			// which come back through SetTouchValue. It advances frame_, wait_ and pushFrame_, so
			// it is meant to run once per frame next to Update.
			base.Draw(g);
			string[][] texts = GetText();
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
			g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
			if ((int)state_ == 0)
			{
				int showMax = GetScrollShowMax();
				if (Active())
				{
					// The scroll strip is added only while the form is active, but the rows below
					// are drawn either way.
					DrawScroll(g, texts.Length, showMax, 0, 0x20000);
				}
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				for (int lineIndex = 0; lineIndex < showMax; lineIndex++)
				{
					int valueIndex = scrollValue_ + lineIndex;
					if (valueIndex < texts.Length)
					{
						int posY = 10 + lineIndex * 14;
						g.DrawString(texts[valueIndex][0], 20f, (float)posY);
						g.DrawString(texts[valueIndex][1], 120f, (float)posY);
						if (select_ == valueIndex)
						{
							g.DrawString("○", 5f, (float)posY);
						}
						// Each row is a full-width touch strip 14 px high with value 0x20000 |
						// row, which SetTouchValue writes into select_.
						surface.GameView.AddTouch(g, 13, 0, posY - 1, view_.GetGameWidth(), 14, 0x20000 | valueIndex, kairo.unity.surface.TouchOption.Create(16));
						// Only the selected row gets left and right arrows, and only when it shows
						// a value. loopCounter_ / 5 % 2 moves the arrows one pixel apart and back
						// every 5 frames.
						if (select_ == valueIndex && texts[valueIndex][1] != "")
						{
							surface.GameView.AddTouch(g, 27, 110 - loopCounter_ / 5 % 2, posY + 5, apdat_.resCom_.seb[44], 0, 0x20000 | valueIndex, kairo.unity.surface.TouchOption.Create(4));
							surface.GameView.AddTouch(g, 28, 220 + loopCounter_ / 5 % 2, posY + 5, apdat_.resCom_.seb[44], 1, 0x20000 | valueIndex, kairo.unity.surface.TouchOption.Create(4).Margin(10, -30, 0, 0));
						}
					}
				}
				// ShowText sets wait_ to 20, so the message stays for 20 frames. The
				// post-decrement keeps lowering wait_ afterwards, which only keeps the test false.
				if (wait_-- > 0)
				{
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 255, 255));
					g.DrawString(text_, 2f, (float)(view_.GetGameHeight() - 14));
				}
				int[] calendar = apdat_.GetCalendar(null, false);
				g.PushFont(8);
				g.SetColor(255, 255, 255);
				// Prints calendar elements 1 and 2 separated by a slash, the weekday name for
				// element 3, then elements 4 to 6 separated by colons, with 5 and 6 zero-padded to
				// two digits.
				g.DrawString(Format(calendar[1], 2) + "/" + Format(calendar[2], 2) + "(" + main.AppData.WEEKS[calendar[3]] + ") " + Format(calendar[4], 2) + ":" + Format(calendar[5], 2, '0') + ":" + Format(calendar[6], 2, '0'), 120f, 0f, 2);
				g.PopFont();
				// Popup messages are updated and drawn only on the main screen.
				apdat_.UpdatePopupMessage();
				apdat_.DrawPopupMessage(g, view_.GetGameHeight());
			}
			else if ((int)state_ == 6)
			{
				int showMax2 = GetScrollShowMax();
				DrawScroll(g, campaings_.Count, showMax2, 0, 0x20000);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				for (int lineIndex2 = 0; lineIndex2 < showMax2; lineIndex2++)
				{
					int valueIndex2 = scrollValue_ + lineIndex2;
					if (valueIndex2 < campaings_.Count)
					{
						int posY2 = 10 + lineIndex2 * 14;
						g.PushFont(8);
						g.DrawString(campaings_[valueIndex2].name_, 20f, (float)(posY2 + 2));
						// A begin_[0] of 10000 or more prints a dashed line in place of the dates
						// and skips the state marks.
						if (campaings_[valueIndex2].begin_[0] >= 10000)
						{
							g.DrawString("------------------------------", 100f, (float)(posY2 + 2));
						}
						else
						{
							int[] beginTemp = main.Util.ArrayCopy(apdat_.GetCalendar(campaings_[valueIndex2].period_[0], false));
							// One hour (3600000 ms) is taken off period_[1] before it is
							// converted, so an end exactly at midnight prints as the previous
							// date.
							int[] endTemp = main.Util.ArrayCopy(apdat_.GetCalendar((campaings_[valueIndex2].period_[1] - 3600000L), false));
							g.DrawString(beginTemp[0] + "/" + beginTemp[1] + "/" + beginTemp[2] + "(" + AppData.WEEKS[beginTemp[3]] + ") ～ " + endTemp[0] + "/" + endTemp[1] + "/" + endTemp[2] + "(" + AppData.WEEKS[endTemp[3]] + ")", 100f, (float)(posY2 + 2));
							// State 1 is marked with a circle and state 3 with 済; other states get
							// no mark.
							if (campaings_[valueIndex2].state_ == 1)
							{
								g.DrawString("○", 5f, (float)(posY2 + 2));
							}
							if (campaings_[valueIndex2].state_ == 3)
							{
								g.DrawString("済", 5f, (float)(posY2 + 2));
							}
						}
						surface.GameView.AddTouch(g, 13, 0, posY2 - 1, view_.GetGameWidth(), 14, 0x20000 | valueIndex2);
						g.PopFont();
					}
				}
				int[] calendar2 = apdat_.GetCalendar(null, false);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 255, 255));
				g.DrawString("今日は " + calendar2[0] + "/" + calendar2[1] + "/" + calendar2[2] + "(" + AppData.WEEKS[calendar2[3]] + ")", 2f, (float)(view_.GetGameHeight() - 14));
			}
			else if ((int)state_ == 7)
			{
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(128, 128, 128));
				g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				// Shows the atlas index and the count from ImageAtlasManager; the arrow touches
				// use the main row type with select_ as the index.
				g.DrawString("アトラスID  << " + atlasIndex_ + "/" + ImageAtlasManager.GetInstance().GetAtlasCount() + " >>", 20f, 10f);
				surface.GameView.AddTouch(g, 27, 90 - loopCounter_ / 5 % 2, 15, apdat_.resCom_.seb[44], 0, 0x20000 | select_, kairo.unity.surface.TouchOption.Create(4));
				surface.GameView.AddTouch(g, 28, 150 + loopCounter_ / 5 % 2, 15, apdat_.resCom_.seb[44], 1, 0x20000 | select_, kairo.unity.surface.TouchOption.Create(4).Margin(10, -30, 0, 0));
				ImageAtlasManager manager = ImageAtlasManager.GetInstance();
				if (manager.GetAtlasCount() > 0)
				{
					ImageAtlas atlas = manager.GetAtlas(atlasIndex_);
					Image image = atlas.GetImage();
					int drawWidth = 240;
					int drawHeight = 240;
					if (image.GetWidth() > image.GetHeight())
					{
						drawWidth = drawWidth * image.GetHeight() / image.GetWidth();
					}
					if (image.GetWidth() < image.GetHeight())
					{
						drawWidth = drawWidth * image.GetWidth() / image.GetHeight();
					}
					int drawX = 0;
					int drawY = view_.GetGameHeight() - drawHeight - 20;
					int block = 8;
					int j = 0;
					// Paints an 8 px checker behind the image. j starts at the row number and
					// rises by one per cell, so the shade alternates along a row and each row
					// starts with the opposite shade from the one above.
					for (int posY3 = 0; posY3 < drawHeight; posY3 += block)
					{
						j = posY3 / block;
						for (int posX = 0; posX < drawWidth; posX += block)
						{
							int posX2 = drawX + posX;
							int posY4 = drawY + posY3;
							if (j % 2 == 0)
							{
								g.SetColor(255, 255, 255);
							}
							else
							{
								g.SetColor(240, 240, 240);
							}
							g.FillRect((float)posX2, (float)posY4, (float)block, (float)block);
							j++;
						}
					}
					g.DrawScaledImage(image, (float)drawX, (float)drawY, (float)drawWidth, (float)drawHeight, 0, 0, image.GetWidth(), image.GetHeight());
					atlas.GetAtlasInfo(out int atlasWidth, out int pos, out int posY, out int maxImageNum, out int addImageNum);
					g.SetColor(255, 255, 255);
					// The fill percentage is pos * 100 / atlasWidth in integer math, so pos 300 of
					// 1024 prints 29. The over part appears only when addImageNum is below
					// maxImageNum and shows their difference.
					g.DrawString("pixel[" + Format(pos * 100 / atlasWidth, 3) + "%] images[" + addImageNum + "/" + maxImageNum + "枚] " + ((addImageNum >= maxImageNum) ? "" : (" over[" + (maxImageNum - addImageNum) + "枚]")), 1f, (float)(view_.GetGameHeight() - 1), 64);
				}
			}
			else if ((int)state_ == 1)
			{
				// Taking the value modulo 2147483647 wraps the counter to 0 when it would reach
				// int.MaxValue, so frame_ stays non-negative for the divisions that use it.
				frame_ = (frame_ + 1) % 2147483647;
				int charaId = charaList_[chara_];
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(128, 128, 128));
				g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				// Prints chara_, the position in charaList_, not the character id.
				g.DrawString("キャラ     " + StringUtil.FormatString(java.lang.JString.ValueOf(chara_), 2) + "   ", 20f, 10f);
				surface.GameView.AddTouch(g, 27, 80 - loopCounter_ / 5 % 2, 15, apdat_.resCom_.seb[44], 0, 0x20000 | select_, kairo.unity.surface.TouchOption.Create(4));
				surface.GameView.AddTouch(g, 28, 112 + loopCounter_ / 5 % 2, 15, apdat_.resCom_.seb[44], 1, 0x20000 | select_, kairo.unity.surface.TouchOption.Create(4));
				Character chara = apdat_.characters_[charaId];
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				// omit_ is drawn only if every character is an ASCII letter, digit, space or
				// period; one other character hides the whole string.
				bool omitV = true;
				for (int i = 0; i < chara.omit_.Length; i++)
				{
					char ch = chara.omit_[i];
					if ((ch < 'a' || 'z' < ch) && (ch < 'A' || 'Z' < ch) && (ch < '0' || '9' < ch) && ch != ' ' && ch != '.')
					{
						omitV = false;
					}
				}
				g.DrawString(chara.name_, 20f, 24f);
				if (omitV)
				{
					g.DrawString(chara.omit_, 20f, 38f);
				}
				if (chara.type_ == 1)
				{
					g.DrawString(chara.GetJob().name_, 120f, 24f);
				}
				int dx = 15;
				int dy = 29;
				// Characters with no talk_ and type_ 1 are drawn as humans in two poses, sebs 2
				// and 5, at x 44 and 73 (15 + 29 and 15 + 58). Characters with a talk_ are drawn
				// as residents, switching frames every 10 frames.
				if (chara.talk_ == -1 && chara.type_ == 1)
				{
					apdat_.DrawHuman(g, dx + 1 * dy, 100, 2, apdat_.GetBodyFrame(2, frame_), chara.id_, 0, 0, -1);
					apdat_.DrawHuman(g, dx + 2 * dy, 100, 5, apdat_.GetBodyFrame(5, frame_), chara.id_, 0, 0, -1);
				}
				else if (chara.talk_ != -1)
				{
					apdat_.DrawResident(g, dx + 1 * dy, 132, 2, frame_ / 10 % 2, chara);
				}
			}
			else if ((int)state_ == 2)
			{
				frame_ = (frame_ + 1) % 2147483647;
				Airplane airplane = airplanes_[airplaneIndex_];
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(128, 164, 128));
				g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
				// Character 4 lends its emblems. Its bodyEmbelm_ and wingEmbelm_ are overwritten
				// every frame with the picture values of the selected emblems, and nothing here
				// puts them back when the viewer closes.
				Character leader = apdat_.characters_[4];
				leader.bodyEmbelm_ = emblemList_[emblem_[0]][2];
				leader.wingEmbelm_ = emblemList_[emblem_[1]][2];
				int drawScale = airplaneScale_ ? 200 : 100;
				// A shape for which CheckExclusiveLand holds is drawn twice, at y 120 and 240 with
				// different arguments; any other shape is drawn once at y 180.
				if (airplane.GetShape() != null && airplane.GetShape().CheckExclusiveLand())
				{
					apdat_.DrawAirplane(g, 120, 120, 0, 2, airplane, 1, leader, frame_ % 3, drawScale, false, 0, true);
					apdat_.DrawAirplane(g, 120, 240, 0, 2, airplane, 0, leader, frame_ % 3, drawScale, true, 0, true);
				}
				else
				{
					apdat_.DrawAirplane(g, 120, 180, 0, 2, airplane, 0, leader, frame_ % 3, drawScale, true, 0, true);
				}
				int info_posY = 1;
				int y = info_posY;
				int padding = 14;
				g.SetRenderMode(1, 55, 200);
				g.SetColor(0, 0, 0);
				// A translucent band behind the five info rows: with y 1 its height is 1 + 14 * 4
				// + 12 + 1 = 70.
				g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)(y + padding * 4 + 12 + 1));
				g.SetRenderMode();
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawString("機体 [" + StringUtil.FormatString(java.lang.JString.ValueOf(airplaneIndex_), 3) + "/" + (airplanes_.Length - 1) + "]", 20f, (float)y);
				g.DrawString(airplane.GetName(), 110f, (float)y);
				y += padding;
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawString("色　 [" + StringUtil.FormatString(java.lang.JString.ValueOf(color_), 3) + "/" + StringUtil.FormatString(java.lang.JString.ValueOf(7), 3) + "]", 20f, (float)y);
				g.DrawString(data.AirplaneData.PAINTNAMES[color_], 110f, (float)y);
				g.DrawString("[1]ｷｰ " + (!airplaneScale_ ? "等倍" : "２倍"), 175f, (float)y);
				y += padding;
				int drawIndex = 0;
				for (int I = 0; I < 2; I++)
				{
					string term = ((I == 0) ? "機体" : "主翼");
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawString(term + " [" + StringUtil.FormatString(java.lang.JString.ValueOf(emblem_[I]), 3) + "/" + (emblemList_.Length - 1) + "]", 20f, (float)y);
					int[] emblemInfo = emblemList_[emblem_[I]];
					g.DrawString(apdat_.emblemData_[emblemInfo[0]].imgNames_[emblemInfo[1]], 110f, (float)y);
					y += padding;
				}
				g.DrawString("ｺﾝﾃﾅ [" + CONTAINER_NAMES[airplane.GetData().container_] + "]", 20f, (float)y);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				// The circle marks row select2_ at 14 px per row from the top of the info block.
				g.DrawString("○", 4f, (float)(info_posY + padding * select2_));
				g.SetRenderMode(1, 55, 200);
				g.SetColor(0, 0, 0);
				g.FillRect(0f, (float)(view_.GetGameHeight() - 14), (float)view_.GetGameWidth(), 14f);
				g.SetRenderMode();
				g.SetColor(255, 255, 255);
				g.DrawString("元データ『" + airplane.GetData().originalModel_ + "』" + airplane.GetData().originalName_, 5f, (float)(view_.GetGameHeight() - 12 - 1));
				// Five touch rows of type 786432 (0xc0000) with the row index. SetTouchValue
				// stores the row in select2_, so touching a row selects it the same way the row
				// keys do.
				for (int lineIndex = 0; lineIndex < 5; lineIndex++)
				{
					surface.GameView.AddTouch(g, 2, 0, info_posY + lineIndex * padding, 240, 12, 786432 | lineIndex, kairo.unity.surface.TouchOption.Create().Margin(0, 0, 1, 1));
					surface.GameView.AddTouch(g, 27, 107 - loopCounter_ / 5 % 2, info_posY + lineIndex * padding + 5, apdat_.resCom_.seb[44], 0, 786432 | lineIndex, kairo.unity.surface.TouchOption.Create(4));
					surface.GameView.AddTouch(g, 28, 230 + loopCounter_ / 5 % 2, info_posY + lineIndex * padding + 5, apdat_.resCom_.seb[44], 1, 786432 | lineIndex, kairo.unity.surface.TouchOption.Create(4));
				}
				// While the worker thread runs, the banner text gets frame_ / 4 % 4 dots padded to
				// three characters. For example, frame_ 9 gives two dots and one space.
				string processText = null;
				if (th_ != null)
				{
					processText = "通信中";
					int processDotIndex = frame_ / 4 % 4;
					for (int i = 0; i < 3; i++)
					{
						if (i < processDotIndex)
						{
							processText += ".";
							continue;
						}
						processText += " ";
					}
				}
				if (processText != null)
				{
					int processPosY = 160;
					g.SetColor(0, 128, 64);
					g.SetRenderMode(1, 128, 128);
					g.FillRect(10f, (float)(processPosY - 9), (float)(view_.GetGameWidth() - 20), 18f);
					g.SetRenderMode();
					if (th_ != null || pushFrame_ % 24 <= 12)
					{
						// Three black copies offset by one pixel, then white text on top, draw an
						// outlined label.
						g.SetColor(0, 0, 0);
						g.DrawString(processText, 120f, (float)(processPosY + 1), 34);
						g.DrawString(processText, 121f, (float)(processPosY + 1), 34);
						g.DrawString(processText, 121f, (float)processPosY, 34);
						g.SetColor(255, 255, 255);
						g.DrawString(processText, 120f, (float)processPosY, 34);
					}
					pushFrame_++;
				}
			}
			else if ((int)state_ == 3)
			{
				frame_ = (frame_ + 1) % 2147483647;
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
				Field field = fieldList_[motionTest_[0]];
				CreatureData creature = apdat_.creatureData_[creatureList_[motionTest_[1]][0]];
				int actionNum = creatureList_[motionTest_[1]][1];
				// targetNum is the number of targets the chosen action can take, the same
				// calculation Update makes. With actionData[6] equal to 2, actionData[7] of 1
				// gives 4, or actionData[9] when that is not -1; 2 or 3 gives 2; 4 gives 4.
				// Everything else gives 1.
				int targetNum = 1;
				if (0 <= motionTest_[2] && motionTest_[2] < actionNum)
				{
					int[] actionData = creature.actionData_[motionTest_[2]];
					if (actionData[6] == 2)
					{
						if (actionData[7] == 1)
						{
							targetNum = 4;
							if (actionData[9] != -1)
							{
								targetNum = actionData[9];
							}
						}
						else if (actionData[7] == 2 || actionData[7] == 3)
						{
							targetNum = 2;
						}
						else if (actionData[7] == 4)
						{
							targetNum = 4;
						}
					}
				}
				int y = 10;
				int padding = 14;
				// Image loading happens only while no worker thread runs.
				if (th_ == null)
				{
					if (!fieldResourceLoaded_)
					{
						// Every stage image is disposed and cleared, from the end, before the
						// queued files load, so only this field's images stay in resStage_.img. If
						// loading fails, the flag stays false and the next Draw disposes and tries
						// again.
						for (int imageIndex = apdat_.resStage_.img.Length - 1; imageIndex >= 0; imageIndex--)
						{
							if (apdat_.resStage_.img[imageIndex] != null)
							{
								apdat_.resStage_.img[imageIndex].Dispose();
							}
							apdat_.resStage_.img[imageIndex] = null;
						}
						kairo.unity.util.JarInflater jar = null;
						try
						{
							jar = new kairo.unity.util.JarInflater(kairo.unity.io.RecordStore.ReadRecord(1, 4));
							for (int i = 0; i < fieldResourceFiles_.Size(); i++)
							{
								object[] pair = (object[])fieldResourceFiles_.ElementAt(i);
								string fileName = (string)pair[1];
								kairo.unity.ui.Image image = kairo.unity.ui.Image.Load(jar.GetData(fileName), kairo.unity.ui.Image.Format.NONE, kairo.unity.ui.Image.Filter.NONE);
								// A file with the same name and the extension .opt, if the archive
								// has one, is applied to the image with LoadOptimize; a.png looks
								// for a.opt.
								fileName = main.Util.GetFileNameWithoutExtension(fileName) + ".opt";
								if (jar.Exist(fileName))
								{
									image.LoadOptimize(jar.GetData(fileName), null);
								}
								// pair[0] is the slot in resStage_.img that this file belongs to,
								// as queued by Update.
								apdat_.resStage_.img[((java.lang.JInteger)pair[0]).IntValue()] = image;
							}
							// Set only after the loop finishes, so one failing file leaves the
							// flag false for the whole set.
							fieldResourceLoaded_ = true;
						}
						catch (Exception e)
						{
							kairo.unity.util.Log.Info(e);
						}
						finally
						{
							if (jar != null)
							{
								jar.Close();
							}
							jar = null;
						}
					}
					// The same dispose-then-load pass for the creature images, read from the
					// archive named creature into apdat_.creatureImages_.
					if (!creatureResourceLoaded_)
					{
						for (int imageIndex2 = apdat_.creatureImages_.Length - 1; imageIndex2 >= 0; imageIndex2--)
						{
							if (apdat_.creatureImages_[imageIndex2] != null)
							{
								apdat_.creatureImages_[imageIndex2].Dispose();
							}
							apdat_.creatureImages_[imageIndex2] = null;
						}
						kairo.unity.util.JarInflater jar2 = null;
						try
						{
							jar2 = new kairo.unity.util.JarInflater("creature");
							for (int i2 = 0; i2 < creatureResourceFiles_.Size(); i2++)
							{
								object[] pair2 = (object[])creatureResourceFiles_.ElementAt(i2);
								string fileName2 = (string)pair2[1];
								kairo.unity.ui.Image image2 = kairo.unity.ui.Image.Load(jar2.GetData(fileName2), kairo.unity.ui.Image.Format.NONE, kairo.unity.ui.Image.Filter.NONE);
								fileName2 = main.Util.GetFileNameWithoutExtension(fileName2) + ".opt";
								if (jar2.Exist(fileName2))
								{
									image2.LoadOptimize(jar2.GetData(fileName2), null);
								}
								apdat_.creatureImages_[((java.lang.JInteger)pair2[0]).IntValue()] = image2;
							}
							creatureResourceLoaded_ = true;
						}
						catch (Exception e2)
						{
							kairo.unity.util.Log.Info(e2);
						}
					}
				}
				if (!reload_)
				{
					int[] rect = viewport_.GetViewRect();
					g.SetOrigin(0 - rect[0], 0 - rect[1]);
					// The camera values changed below are saved here and restored in finally, so
					// the altitude and depth offsets apply to this frame only and do not pile up.
					float backupCameraY = viewport_.camera_[2];
					float backupCameraAtY = viewport_.cameraAt_[2];
					float backupCameraZ = viewport_.camera_[1];
					try
					{
						viewport_.camera_[2] += altitudeAdd_;
						viewport_.camera_[1] += cameraDepthAdd_;
						viewport_.cameraAt_[2] += altitudeAdd_;
						// cameraAt_[2] is moved by its own distance from camera_[2], which doubles
						// the vertical gap between eye and look-at point after the offset: a
						// camera at 3000 looking at 2900 ends up looking at 2800.
						float velocityY = viewport_.cameraAt_[2] - viewport_.camera_[2];
						viewport_.cameraAt_[2] += velocityY;
						apdat_.ClearZSortObjects();
						int[] screenRect = viewport_.GetViewRect();
						// The draw origin places the camera position at the center of the view
						// rectangle; vertical placement also depends on camera height and depth.
						int viewX = (int)((float)screenRect[0] + screenRect[2] / 2 - viewport_.camera_[0]);
						int viewY = (int)((float)screenRect[1] + screenRect[3] / 2 + viewport_.camera_[2] - viewport_.camera_[1]);
						// The background is drawn only once the field images loaded, and the
						// creature only once its images loaded.
						if (fieldResourceLoaded_)
						{
							apdat_.RenderZBackGround(viewport_, field_, frame_);
						}
						if (creatureResourceLoaded_)
						{
							Fighter fighter = funit_.fighter_;
							fighter.Render(viewX, viewY);
						}
						apdat_.RenderVapour(viewport_, viewX, viewY);
						apdat_.DrawEffect3D(viewport_, viewX, viewY);
						apdat_.RenderEffectObjects(viewport_, viewX, viewY);
						// Only bullets that belong to this viewport are rendered.
						for (int bulletIndex = 0; bulletIndex < apdat_.bullets_.Size(); bulletIndex++)
						{
							Bullet bullet = (Bullet)apdat_.bullets_.ElementAt(bulletIndex);
							if (bullet.view_ == viewport_)
							{
								bullet.Render(viewX, viewY);
							}
						}
						apdat_.Zsort(0);
						apdat_.DrawZSortObjects(g, 0, false);
					}
					catch (Exception)
					{
					}
					finally
					{
						viewport_.camera_[2] = backupCameraY;
						viewport_.camera_[1] = backupCameraZ;
						viewport_.cameraAt_[2] = backupCameraAtY;
						g.SetOrigin(0, 0);
					}
				}
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawString("ﾌｨｰﾙﾄﾞ  " + StringUtil.FormatString(java.lang.JString.ValueOf(motionTest_[0]), 3) + "/" + (fieldList_.Length - 1), 20f, (float)(y + padding * 0));
				// Shows the creature's position in creatureList_ and, in brackets, its id padded
				// to three characters.
				g.DrawString("ｸﾘｰﾁｬｰ  " + StringUtil.FormatString(java.lang.JString.ValueOf(motionTest_[1]), 3) + "/" + (creatureList_.Length - 1) + " [" + Format(creatureList_[motionTest_[1]][0], 3, ' ') + "]", 20f, (float)(y + padding * 1));
				g.DrawString("ﾊﾟﾀｰﾝ   " + ((actionNum > 0) ? (StringUtil.FormatString(java.lang.JString.ValueOf(motionTest_[2] + 1), 3) + "/" + actionNum) : ""), 20f, (float)(y + padding * 2));
				g.DrawString("ﾀｰｹﾞｯﾄ  " + ((actionNum > 0) ? (StringUtil.FormatString(java.lang.JString.ValueOf(motionTest_[3] + 1), 3) + "/" + targetNum) : ""), 20f, (float)(y + padding * 3));
				g.DrawString(AreaData.LANDFORMNAMES[field.landform_], 120f, (float)(y + padding * 0));
				g.DrawString(creature.name_, 156f, (float)(y + padding * 1));
				if (creatureResourceLoaded_ && creatureList_[motionTest_[1]][1] > 0)
				{
					g.DrawString("決定ｷｰで実行", 120f, (float)(y + padding * 2));
				}
				g.DrawString("○", 4f, (float)(y + padding * motionTestSelect_));
				if (executeAction_ && actionFrame_ < 40)
				{
					int actionIndex = motionTest_[2];
					// StringUtil.Replace fills the action text with the creature's name.
					g.DrawString(StringUtil.Replace(funit_.fighter_.creature_.GetActionText(actionIndex), funit_.fighter_.creature_.name_), 20f, (float)(y + padding * 4 + 2));
				}
				if (executeAction_ && actionFrame_ >= 20)
				{
					int actionIndex2 = motionTest_[2];
					string text = funit_.fighter_.creature_.GetActionTextAfter(actionIndex2);
					if (text != null)
					{
						g.DrawString(StringUtil.Replace(text, funit_.fighter_.creature_.name_), 20f, (float)(y + padding * 4 + 2 + 15));
					}
				}
				if (!reload_ && creatureResourceLoaded_ && funit_ != null)
				{
					Fighter fighter = funit_.fighter_;
					if (fighter != null)
					{
						int actionFrame = fighter.GetRenderFrame();
						// Shows the fighter's current render frame and its seb number padded with
						// zeros.
						g.DrawString("F [" + actionFrame + "]", 20f, (float)(view_.GetGameHeight() - 40));
						g.DrawString("en_" + Format(fighter.creature_.seb_, 2, '0') + "", (float)(view_.GetGameWidth() - 20), (float)(view_.GetGameHeight() - 40), 4);
					}
				}
				string processText2 = null;
				if (th_ != null)
				{
					processText2 = "通信中";
					int processDotIndex2 = frame_ / 4 % 4;
					for (int i3 = 0; i3 < 3; i3++)
					{
						if (i3 < processDotIndex2)
						{
							processText2 += ".";
							continue;
						}
						processText2 += " ";
					}
				}
				if (processText2 != null)
				{
					int processPosY2 = 160;
					g.SetColor(0, 128, 64);
					g.SetRenderMode(1, 128, 128);
					g.FillRect(10f, (float)(processPosY2 - 9), (float)(view_.GetGameWidth() - 20), 18f);
					g.SetRenderMode();
					if (th_ != null || pushFrame_ % 24 <= 12)
					{
						g.SetColor(0, 0, 0);
						g.DrawString(processText2, 120f, (float)(processPosY2 + 1), 34);
						g.DrawString(processText2, 121f, (float)(processPosY2 + 1), 34);
						g.DrawString(processText2, 121f, (float)processPosY2, 34);
						g.SetColor(255, 255, 255);
						g.DrawString(processText2, 120f, (float)processPosY2, 34);
					}
					pushFrame_++;
				}
			}
			else if ((int)state_ == STATE_CHARALIST)
			{
				for (int headIndex = 0; headIndex < headTable_.Length; headIndex++)
				{
					for (int genderIndex = 0; genderIndex < headTable_[headIndex].Length; genderIndex++)
					{
						int[] headInfo = headTable_[headIndex][genderIndex];
						if (headInfo == null)
						{
							continue;
						}
						// Character 0 is borrowed as a template: head_, gender_ and job_ are set
						// for each table cell, drawn, then restored, so character 0 ends unchanged
						// as long as drawing does not throw.
						Character human = apdat_.characters_[0];
						int backHead = human.head_;
						int backGender = human.gender_;
						int backJob = human.job_;
						human.head_ = headInfo[0];
						human.gender_ = headInfo[1];
						human.job_ = 0;
						// Columns are 16 px apart by gender parity and rows 37 px apart by head,
						// so head 2 in slot 1 draws at (24, 104). The number is tinted by whether
						// gender_ is 0.
						int posX = 8 + genderIndex * 16;
						int posY = 30 + headIndex * 37;
						apdat_.DrawHuman(g, posX, posY, 1, 2, human, 0, 0, -1);
						if (human.gender_ == 0)
						{
							g.SetColor(200, 255, 255);
						}
						else
						{
							g.SetColor(255, 200, 200);
						}
						g.DrawString((long)headInfo[0], posX, posY + 2, 2);
						human.head_ = backHead;
						human.gender_ = backGender;
						human.job_ = backJob;
					}
				}
			}
			else if ((int)state_ == STATE_SOUNDTEST)
			{
				for (int typeIndex = 0; typeIndex < sounds_.Length; typeIndex++)
				{
					for (int soundIndex = 0; soundIndex < sounds_[typeIndex].Count; soundIndex++)
					{
						SoundBase sound = sounds_[typeIndex][soundIndex];
						// Eight sounds per row, 28 px apart, with rows 25 px apart, and each group
						// starts 50 px below the previous one. Index 10 of group 1 sits at (66,
						// 95).
						int posX2 = 10 + soundIndex % 8 * 28;
						int posY2 = 20 + typeIndex * 50 + soundIndex / 8 * 25;
						g.SetColor(255, 255, 255);
						// GetState() 2 draws a filled circle; a non-music sound in this state is
						// stopped by the next confirm.
						if (sound.GetState() == 2)
						{
							g.DrawString("●", posX2, posY2);
						}
						else
						{
							g.DrawString("○", posX2, posY2);
						}
						g.PushFont(6);
						g.SetColor(255, 255, 255);
						// The label drops the text from the last '.' on and wraps within 26 px.
						g.DrawText(sound.GetName().Substring(0, sound.GetName().LastIndexOf('.')), (float)posX2, (float)(posY2 + 12), 26f, 0);
						g.PopFont();
						// Touch type 983040 (0xf0000) carries the sound and group indices packed
						// by BitUtil.Join, and SetTouchValue unpacks them into selects_. The sbyte
						// casts keep only indices that fit in a signed byte.
						surface.GameView.AddTouch(g, 3, posX2 - 10, posY2 - 10, 32, 32, 983040 | BitUtil.Join((sbyte)soundIndex, (sbyte)typeIndex), kairo.unity.surface.TouchOption.Create(2048).Margin(0, 0, 0, 0));
					}
				}
			}
			else if ((int)state_ == 9)
			{
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				int posY3 = 10;
				RandomEventData randomEvent = apdat_.randomEventData_[randomEvents_[randomEventIndex_]];
				g.DrawString(randomEvent.name_, 20f, (float)posY3);
				g.DrawString(randomEventIndex_ + 1 + "/" + randomEvents_.Count, 120f, (float)posY3);
				// The arrow touches use type 1507328, which this form's GetTouchValue and
				// SetTouchValue hand to the base class.
				surface.GameView.AddTouch(g, 27, 110 - loopCounter_ / 5 % 2, posY3 + 5, apdat_.resCom_.seb[44], 0, 1507328, kairo.unity.surface.TouchOption.Create(4));
				surface.GameView.AddTouch(g, 28, 220 + loopCounter_ / 5 % 2, posY3 + 5, apdat_.resCom_.seb[44], 1, 1507328, kairo.unity.surface.TouchOption.Create(4).Margin(10, -30, 0, 0));
				CommandBox commandBox = CommandBox.GetInstance();
				// The CommandBox that Update fills is drawn 60 px above the bottom.
				commandBox.Draw(g, 0, view_.GetGameHeight() - 60);
			}
			else if ((int)state_ == 10)
			{
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				int posY4 = 10;
				SkillData enchant = enchants_[enchantIndex_];
				g.DrawString(enchant.name_, 20f, (float)posY4);
				g.DrawString(enchantIndex_ + 1 + "/" + enchants_.Length, 120f, (float)posY4);
				surface.GameView.AddTouch(g, 27, 110 - loopCounter_ / 5 % 2, posY4 + 5, apdat_.resCom_.seb[44], 0, 1507328, kairo.unity.surface.TouchOption.Create(4));
				surface.GameView.AddTouch(g, 28, 220 + loopCounter_ / 5 % 2, posY4 + 5, apdat_.resCom_.seb[44], 1, 1507328, kairo.unity.surface.TouchOption.Create(4).Margin(10, -30, 0, 0));
				CommandBox commandBox4 = CommandBox.GetInstance();
				commandBox4.Draw(g, 0, view_.GetGameHeight() - 60);
			}
			else if ((int)state_ == 11)
			{
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				for (int i = 0; i < 3; i++)
				{
					int posY5 = 10 + i * 14;
					string name = "";
					string valueV = "";
					if (i == 0)
					{
						name = "画像";
						valueV = imageIndex_+1+"/"+imageList_.Count;
					}
					else if (i == 1)
					{
						name = "フキダシ";
						valueV = fukiIndex_+1+"/"+fukiList_.Count;
					}
					else if (i == 2)
					{
						name = "フキダシ可変";
						valueV = fukiIndexV_+1+"/"+fukiListV_.Count;
					}
					g.DrawString(name, 20f, (float)posY5);
					g.DrawString(valueV, 120f, (float)posY5);
					if (imageSelect_ == i)
					{
						g.DrawString("○", 5f, (float)posY5);
					}
					// These rows reuse the main row touch type; GetTouchValue and SetTouchValue
					// map it to imageSelect_ while state_ is STATE_IMAGE.
					surface.GameView.AddTouch(g, 13, 0, posY5 - 1, view_.GetGameWidth(), 14, 0x20000 | i, kairo.unity.surface.TouchOption.Create(16));
					if (imageSelect_ == i)
					{
						surface.GameView.AddTouch(g, 27, 110 - loopCounter_ / 5 % 2, posY5 + 6, apdat_.resCom_.seb[44], 0, 0x20000 | i, kairo.unity.surface.TouchOption.Create(4));
						surface.GameView.AddTouch(g, 28, 155 + loopCounter_ / 5 % 2, posY5 + 6, apdat_.resCom_.seb[44], 1, 0x20000 | i, kairo.unity.surface.TouchOption.Create(4).Margin(10, -30, 0, 0));
					}
				}
				// AppData.debugFuki is true only while the preview is drawn and is set false again
				// right after.
				AppData.debugFuki = true;
				if (imageSelect_ == 0)
				{
					object[] pair = imageList_[imageIndex_];
					ResourceManager manager = (ResourceManager)pair[0];
					manager.DrawSeb(g, 120f, 160f, (int)pair[1], (int)pair[2]);
				}
				else if (imageSelect_ == 1)
				{
					apdat_.DrawFukidashi(g, 120f, 160f, fukiList_[fukiIndex_], 0);
				}
				else
				{
					string text = fukiListV_[fukiIndexV_];
					// The variable bubble is centered on x 120 with its edges half the text width
					// to either side, so text 60 px wide spans 90 to 150.
					int width = g.GetFont(null).StringWidth(text);
					apdat_.DrawVariableFukidashi(g, 120, 160, 120 - width / 2, 120 + width / 2, text);
				}
				AppData.debugFuki = false;
			}
			else if ((int)state_ == 12)
			{
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				int posY6 = 10;
				g.DrawString(messageIndex_+1+"/"+MESSAGES.Length, 120f, (float)posY6);
				surface.GameView.AddTouch(g, 27, 110 - loopCounter_ / 5 % 2, posY6 + 5, apdat_.resCom_.seb[44], 0, 1507328, kairo.unity.surface.TouchOption.Create(4));
				surface.GameView.AddTouch(g, 28, 220 + loopCounter_ / 5 % 2, posY6 + 5, apdat_.resCom_.seb[44], 1, 1507328, kairo.unity.surface.TouchOption.Create(4).Margin(10, -30, 0, 0));
				CommandBox commandBox2 = CommandBox.GetInstance();
				commandBox2.Draw(g, 0, view_.GetGameHeight() - 60);
			}
			else if ((int)state_ == STATE_NOTICE)
			{
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				int posY7 = 10;
				g.DrawString(noticeIndex_+1+"/"+NOTICES.Length, 120f, (float)posY7);
				surface.GameView.AddTouch(g, 27, 110 - loopCounter_ / 5 % 2, posY7 + 5, apdat_.resCom_.seb[44], 0, 1507328, kairo.unity.surface.TouchOption.Create(4));
				surface.GameView.AddTouch(g, 28, 220 + loopCounter_ / 5 % 2, posY7 + 5, apdat_.resCom_.seb[44], 1, 1507328, kairo.unity.surface.TouchOption.Create(4).Margin(10, -30, 0, 0));
				posY7 = 120;
				// Draws seb 16 of resField_ at y 120 with the notice text at 114, bold white
				// outlined in black, and seb 42 is advanced one frame per Draw before it is drawn
				// at its corner.
				apdat_.resField_.DrawSeb(g, 120f, (float)posY7, 16, 0);
				posY7 -= 14;
				g.SetColor(255, 255, 255);
				g.DrawStringBold(NOTICES[noticeIndex_], 120f, (float)(posY7 + 8), kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0), 2);
				apdat_.resCom_.seb[42].Frame();
				apdat_.resCom_.DrawSeb(g, 205f, (float)(posY7 + 20), 42);
			}
		}

		/// <summary>
		/// Draws one frame of a body seb from resBody_, replacing each sprite's image by the given
		/// head or body. sprite[1] picks the role: negative or 1 to 9 is skipped, 0 is a face from
		/// resHead_.img[head], and 10 and above is a body image. sprite[2] and [3] are the source
		/// corner, [4] and [5] the size, and [6] and [7] the offset from (x, y).
		/// </summary>
		public void DrawHuman(kairo.unity.ui.Graphics g, int x, int y, int sebId, int frame, int body, int head)
		{
			ResourceManager resource = apdat_.resBody_;
			{
				foreach (int[] sprite in resource.seb[sebId].GetSprites(frame))
				{
					Image[] images = resource.img;
					int srcX = sprite[2];
					int srcY = sprite[3];
					int type = sprite[1];
					if (type < 0)
					{
						continue;
					}
					if (type == 0)
					{
						// 顔
						images = apdat_.resHead_.img;
						type = head;
					}
					else if (type >= 10)
					{
						// 身体
						type = body;
						// A body below 100 maps to image 10 + body, so body 3 uses image 13; 100
						// or more is used as the image index directly.
						if (body < 100)
						{
							type = 10 + body;
						}
						else
						{
							type = body;
						}
					}
					else
					{
						continue;
					}
					g.DrawImage(images[type], (float)(x + sprite[6]), (float)(y + sprite[7]), srcX, srcY, sprite[4], sprite[5]);
				}
				return;
			}
		}

		/// <summary>
		/// Runs one frame of input for the current screen. Most screens end with break and return
		/// true. The main list returns false or a Push result early on some rows, which skips that
		/// frame's selection and scroll handling.
		/// </summary>
		public override bool Update()
		{
			base.Update();

			// Rebuilt every frame, so ShowText(texts[select_][0]) shows the label of the row just
			// acted on.
			string[][] texts = GetText();
			switch (state_)
			{
			case STATE_MAIN:
			{
				// itemNum counts rows as the blocks below are passed. Each block acts only when
				// its position equals select_. After the last block itemNum equals the row count,
				// which is used to wrap select_.
				int itemNum = 0;
				if (LT_CHECK)
				{
					// Key bit 0x10000 steps a value down and 0x40000 steps it up, repeating while
					// held. Downward steps are floored at 0 with ClampMin.
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.lngs[16] = AppData.ClampMin(apdat_.save_.lngs[16] - 86400000L, 0L);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.save_.lngs[16] = apdat_.save_.lngs[16] + 86400000L;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.lngs[16] = AppData.ClampMin(apdat_.save_.lngs[16] - 3600000L, 0L);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.save_.lngs[16] = apdat_.save_.lngs[16] + 3600000L;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.lngs[16] = AppData.ClampMin(apdat_.save_.lngs[16] - 60000L, 0L);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.save_.lngs[16] = apdat_.save_.lngs[16] + 60000L;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.lngs[1] = AppData.ClampMin(apdat_.save_.lngs[1] - 100000L, 0L);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.save_.lngs[1] = apdat_.save_.lngs[1] + 100000L;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.ints[15] = AppData.ClampMin(apdat_.save_.ints[15] - 10, 0);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.save_.ints[15] = apdat_.save_.ints[15] + 10;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							// Medals go down or up by 10 per step; 4 is passed along to both
							// calls.
							apdat_.SubMedal(10, 4);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.AddMedal(10, 4);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.ints[25] = AppData.ClampMin(apdat_.save_.ints[25] - 1, 0);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							// Stamina is capped above by GetStaminaMax() and below by 0.
							apdat_.save_.ints[25] = AppData.ClampMax(apdat_.save_.ints[25] + 1, apdat_.GetStaminaMax());
						}
					}
					if (itemNum++ == select_)
					{
						int backLv = apdat_.save_.ints[24];
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.ints[24] = AppData.ClampMin(apdat_.save_.ints[24] - 1, 0);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							// Raising the rank goes through RankUp, while lowering only writes
							// save_.ints[24] directly.
							apdat_.RankUp();
						}
					}
					if (itemNum++ == select_)
					{
					}
					if (itemNum++ == select_)
					{
						// Key bit 1048576 as a pulse fires once per press; this row then opens, in
						// one pass, everything the loops below reach.
						if (canvas_.CheckKeyPulse(1048576))
						{
							system.coin.MyCoin.GetInstance().AddCoin(24, system.billing.MyBilling.GetInstance().GetItem(10));
							SpecialEffectData[] specialEffects = apdat_.specialEffectData_;
							for (int i = 0; i < specialEffects.Length; i++)
							{
								SpecialEffectData specialEffect = specialEffects[i];
								if (specialEffect == null)
								{
									continue;
								}
								specialEffect.ChangeState(1);
							}
							FloorData[] floors = apdat_.floorData_;
							for (int i = 0; i < floors.Length; i++)
							{
								FloorData floor = floors[i];
								if (floor == null)
								{
									continue;
								}
								// Every floor is set to state 1, gets one more held copy and is
								// built into the hangar.
								floor.ChangeState(1);
								floor.haveNum_ = floor.haveNum_ + 1;
								apdat_.hangar_.BuildFloor(floor.id_, null, true, 0);
							}
							TrainingData[] trainings = apdat_.trainingData_;
							for (int i = 0; i < trainings.Length; i++)
							{
								TrainingData training = trainings[i];
								if (training == null)
								{
									continue;
								}
								training.ChangeState(1);
							}
							JobData[] jobs = apdat_.jobData_;
							for (int i = 0; i < jobs.Length; i++)
							{
								JobData job = jobs[i];
								if (job == null)
								{
									continue;
								}
								job.ChangeState(1);
							}
							SkillData[] skills = apdat_.skillData_;
							for (int i = 0; i < skills.Length; i++)
							{
								SkillData skill = skills[i];
								if (skill == null)
								{
									continue;
								}
								skill.ChangeState(1);
							}
							ItemData[] items = apdat_.itemData_;
							for (int i = 0; i < items.Length; i++)
							{
								ItemData item = items[i];
								if (item == null)
								{
									continue;
								}
								// Items that pass Check(512) get one stock, and items with
								// isSaleNormal_ are put on sale.
								if (item.Check(512))
								{
									item.AddStock(1);
								}
								if (item.isSaleNormal_)
								{
									item.StartShopSale(false);
								}
							}
							apdat_.itemData_[491].Find();
							AirplaneData[] airplanes = apdat_.airplaneData_;
							for (int i = 0; i < airplanes.Length; i++)
							{
								AirplaneData airplane = airplanes[i];
								if (airplane == null)
								{
									continue;
								}
								airplane.ChangeState(1);
								airplane.isAcquire_ = true;
							}
							// Store updates are off while every part is added and back on
							// afterwards, then UpdateStore runs once in place of once per part.
							apdat_.updateStoreEnable_ = false;
							PartsData[] parts = apdat_.partsData_;
							for (int i = 0; i < parts.Length; i++)
							{
								PartsData part = parts[i];
								if (part == null)
								{
									continue;
								}
								part.ChangeState(1);
								Parts partsSet = new Parts();
								partsSet.Init(part);
								apdat_.AddStockParts(partsSet);
							}
							apdat_.updateStoreEnable_ = true;
							apdat_.UpdateStore();
							TechnologyData[] technologies = apdat_.technologyData_;
							for (int i = 0; i < technologies.Length; i++)
							{
								TechnologyData technology = technologies[i];
								if (technology == null)
								{
									continue;
								}
								technology.ChangeState(1);
							}
							QuestData[] quests = apdat_.questData_;
							for (int i = 0; i < quests.Length; i++)
							{
								QuestData quest = quests[i];
								if (quest == null)
								{
									continue;
								}
								// Only quests still in state 0 are found, so quests already
								// further along keep their state.
								if (quest.state_ == 0)
								{
									quest.Find();
								}
							}
							AreaData[] areas = apdat_.areaData_;
							for (int i = 0; i < areas.Length; i++)
							{
								AreaData area = areas[i];
								if (area == null)
								{
									continue;
								}
								area.ChangeState(1);
							}
							StageData[] stages = apdat_.stageData_;
							for (int i = 0; i < stages.Length; i++)
							{
								StageData stage = stages[i];
								if (stage == null)
								{
									continue;
								}
								stage.ChangeState(1);
							}
							TownData[] towns = apdat_.townData_;
							for (int i = 0; i < towns.Length; i++)
							{
								TownData town = towns[i];
								if (town == null)
								{
									continue;
								}
								town.ChangeState(1);
							}
							DecorationData[] decorations = apdat_.decorationData_;
							for (int i = 0; i < decorations.Length; i++)
							{
								DecorationData decoration = decorations[i];
								if (decoration == null)
								{
									continue;
								}
								decoration.ChangeState(1);
							}
							Character leader = apdat_.GetLeader();
							for (int i = 0; i < leader.skillLevel_.Length; i++)
							{
								SkillData skill = apdat_.skillData_[i];
								if (skill == null)
								{
									continue;
								}
								// Only skills whose name_ is made of ASCII letters, digits,
								// brackets, underscore, space, period, hyphen or slash are opened
								// for the leader: level -1 becomes 0 and a maximum of 0 or less
								// becomes 1. The loop runs over the leader's skillLevel_ length
								// and indexes skillData_ with the same i.
								if (!System.Text.RegularExpressions.Regex.IsMatch(skill.name_, "^[\\[\\]a-zA-Z0-9_ .\\-/]+$"))
								{
									continue;
								}
								if (leader.skillLevel_[i] == -1)
								{
									leader.skillLevel_[i] = 0;
								}
								if (leader.skillLevelMax_[i] <= 0)
								{
									leader.skillLevelMax_[i] = 1;
								}
							}
							apdat_.townData_[0].arrivalNoticeMsg_ = true;
							for (int i = 0; i < apdat_.creatureData_.Length; i++)
							{
								if (apdat_.creatureData_[i] == null)
								{
									continue;
								}
								CreatureData creature = apdat_.creatureData_[i];
								List<int> candidate = new System.Collections.Generic.List<int>();
								// Landforms 0 to 9 with a positive habitat ratio are the
								// candidates. A creature with none is skipped; otherwise one
								// candidate is picked at random.
								for (int j = 0; j < 10; j++)
								{
									int ratio = creature.GetHabitatRatio(j);
									if (ratio > 0)
									{
										candidate.Add(j);
									}
								}
								if (candidate.Count <= 0)
								{
									continue;
								}
								int landform = candidate[main.Util.Random(candidate.Count)];
								creature.ChangeState(1);
								// When Random(10) is 0 the creature gets a photo record, and
								// save_.ints[124] is then recomputed as the sum of photoPoint_
								// over every creature that has one.
								if (main.Util.Random(10) == 0)
								{
									creature.photoBestRank_ = 2;
									creature.photoBestStage_ = apdat_.landformAreas_[landform][0].stages_[0];
									creature.photoBestChara_ = apdat_.GetLeader().id_;
									creature.photoCount_ = 1 + main.Util.Random(10);
									creature.photoPoint_ = 0;
									apdat_.save_.ints[124] = 0;
									for (int j = 0; j < apdat_.creatureData_.Length; j++)
									{
										if (apdat_.creatureData_[j] == null || (apdat_.creatureData_[j].photoBestRank_ == -1))
										{
											continue;
										}
										apdat_.save_.ints[124] += apdat_.creatureData_[j].photoPoint_;
									}
									apdat_.UpdatePhotoBonus();
								}
							}
							apdat_.save_.ints[126]++;
							apdat_.save_.ints[135] = 65535;
							for (int i = 0; i < apdat_.areaData_.Length; i++)
							{
								AreaData area = apdat_.areaData_[i];
								// Only guerrilla areas get their map events rebuilt; a stage in
								// state 2 puts its area in state 2.
								if (area == null || (area.IsGuellira() == false))
								{
									continue;
								}
								area.ChangeState(1);
								area.ChangeState(1);
								area.guerrillaBeginTime_ = AppData.GetTimeMillis();
								for (int j = 0; j < area.stages_.Length; j++)
								{
									StageData stage = apdat_.stageData_[area.stages_[j]];
									if (stage.state_ == 2)
									{
										area.ChangeState(2);
									}
									stage.ResetLevel();
									List<int[]> eventPoints = new System.Collections.Generic.List<int[]>();
									int[] myBasePoint = null;
									int[] targetBasePoint = null;
									// Scans the map. Ids of 100 or more are reset to -1. Cells
									// with id -1, 4, 5 or 6 become candidate points with weight
									// 100. Id 3 marks the own base and id 1 or 2 the target base,
									// with a later cell overwriting an earlier one. Cells whose
									// chip[1] is -1 are skipped.
									for (int y = 0; y < stage.mapchips_.Length; y++)
									{
										for (int x = 0; x < stage.mapchips_[y].Length; x++)
										{
											int[] chip = stage.mapchips_[y][x];
											if (chip[1] == -1)
											{
												continue;
											}
											if (100 <= chip[2])
											{
												chip[2] = -1;
											}
											int id = chip[2];
											if (id == -1 || id == 4 || id == 6 || id == 5)
											{
												eventPoints.Add(new int[]{ x, y, 100 });
											}
											if (id == 3)
											{
												myBasePoint = new int[]{ x, y };
											}
											if (id == 2 || id == 1)
											{
												targetBasePoint = new int[]{ x, y };
											}
										}
									}
									// Each candidate's weight drops to the Easing value of its
									// squared distance to each base when that value is smaller, so
									// distance to the bases alone sets how likely a point is.
									for (int eventIndex = 0; eventIndex < eventPoints.Count; eventIndex++)
									{
										for (int basePointIndex = 0; basePointIndex < 2; basePointIndex++)
										{
											int[] basePoint;
											if (basePointIndex == 0)
											{
												basePoint = myBasePoint;
											}
											else
											{
												basePoint = targetBasePoint;
											}
											if (basePoint == null)
											{
												continue;
											}
											int distX = eventPoints[eventIndex][0] - basePoint[0];
											int distY = eventPoints[eventIndex][1] - basePoint[1];
											int evaluation = kairo.unity.graph.Graph.Easing(0, 100, 25, distX * distX + distY * distY, -80);
											if (evaluation < eventPoints[eventIndex][2])
											{
												// 基地との距離で普通の点の評価を下げます
												eventPoints[eventIndex][2] = evaluation;
											}
										}
									}
									// Places each map event by weighted random choice:
									// Random(total) is located in the running sum of weights.
									// Weights 50, 0 and 30 give a total of 80; a draw of 60 passes
									// 50 and 50 and lands on the third point, and a zero-weight
									// point cannot be hit. Placement stops once every weight is 0.
									for (int k = 0; k < stage.mapEvents_.Length; k++)
									{
										int total = 0;
										for (int eventIndex = 0; eventIndex < eventPoints.Count; eventIndex++)
										{
											total += eventPoints[eventIndex][2];
										}
										if (total <= 0)
										{
											break;
										}
										int random = main.Util.Random(total);
										total = 0;
										int[] eventPoint = null;
										for (int eventIndex = 0; eventIndex < eventPoints.Count; eventIndex++)
										{
											total += eventPoints[eventIndex][2];
											if (random < total)
											{
												eventPoint = eventPoints[eventIndex];
												break;
											}
										}
										if (eventPoint == null)
										{
											break;
										}
										// The chosen cell stores 100 plus the event id, the range
										// the scan above resets to -1 on the next run.
										stage.mapchips_[eventPoint[1]][eventPoint[0]][2] = 100 + stage.mapEvents_[k].id_;
										for (int eventIndex = 0; eventIndex < eventPoints.Count; eventIndex++)
										{
											// Vertical distance is doubled before squaring, so
											// points above and below a placed event lose more
											// weight than points the same distance away sideways.
											int distY2 = (eventPoints[eventIndex][1] - eventPoint[1]) * 2;
											int distX2 = eventPoints[eventIndex][0] - eventPoint[0];
											int evaluation = kairo.unity.graph.Graph.Easing(0, 100, 100, distX2 * distX2 + distY2 * distY2, -80);
											if (evaluation < eventPoints[eventIndex][2])
											{
												// 突発イベントがあった場所の隣接地点の普通の点の評価を下げます
												eventPoints[eventIndex][2] = evaluation;
											}
										}
									}
									// The map is reset after the cells have been rewritten.
									stage.ResetMap();
								}
							}
							apdat_.sysSave_.strs[13] = "dummy";
							apdat_.sysSave_.strs[14] = "dummy";
							// The photo total is set to the points of the last photo bonus entry.
							apdat_.save_.ints[124] = apdat_.photoBonusData_[apdat_.photoBonusData_.Length - 1].points_;
							if(!system.friend.MyFriend.GetInstance().CheckRegistFriend()) {
								base.Push(new SubForm(SubForm.TYPE_TEAM_REGIST));
							}
							ShowText(texts[select_][0]);
						}
						apdat_.On(BitUtil.Off(0x0FFFFFFFFFFFFFFFL, 0x2000000000L));
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							for (int i = 0; i < apdat_.eventMsgs_.Length; i++)
							{
								base.Push(SubForm.MakeEvent(apdat_.eventMsgs_[i], null));
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							chara_ = 0;
							state_ = STATE_CHARA;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							newsIndex_ = 0;
							state_ = STATE_NEWS;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							// Adding Length before the modulo keeps the index non-negative: index
							// 0 stepped down with 5 talks gives (0 - 1 + 5) % 5 = 4. Every cycling
							// index in this method wraps the same way.
							talkIndex_ = (talkIndex_ - 1 + talkList_.Length) % talkList_.Length;
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							talkIndex_ = (talkIndex_ + 1 + talkList_.Length) % talkList_.Length;
						}
						if (canvas_.CheckKeyPulse(1048576))
						{
							// The id range picks the source. For example, 10005 reads
							// residentTalkData_[5] and 20003 reads stringTable_[3]; each is sent
							// as tab-separated text after a fixed header.
							if (talkList_[talkIndex_] < 10000)
							{
								base.Push(SubForm.MakeTalkForm(talkList_[talkIndex_], null));
							}
							else if (talkList_[talkIndex_] < 20000)
							{
								ResidentTalkData residentTalkData = (ResidentTalkData)apdat_.residentTalkData_[talkList_[talkIndex_] - 10000];
								string backText = "130\t-1\t0\t-1";
								for (int i = 0; i < residentTalkData.text_.Length; i++)
								{
									backText += "\t" + residentTalkData.text_[i];
								}
								base.Push(SubForm.MakeTalkForm(backText, null));
							}
							else
							{
								string backText2 = "27\t-1\t0\t-1";
								backText2 += "\t" + EventData.stringTable_[talkList_[talkIndex_] - 20000];
								base.Push(SubForm.MakeTalkForm(backText2, null));
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							base.Push(new SubForm(211));
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							base.Push(new SubForm(212));
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							// resField_ is loaded from record 18 on first use. The CommandBox is
							// reset to mode 4, and the cached message is cleared so the first
							// frame fills the box.
							state_ = 9;
							if (apdat_.resField_ == null)
							{
								apdat_.resField_ = new ResourceManager(null, null, null, null, null, null, null);
								apdat_.resField_.Load(RecordStore.ReadRecord(1, 18), 3);
							}
							CommandBox commandBox3 = CommandBox.GetInstance();
							commandBox3.Init(0);
							commandBox3.SetMode(4, true);
							randomEventMessage_ = "";
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							// Picks three different paints. Every weight starts at 100, and a
							// picked paint's weight becomes 0 so it cannot come up again.
							// save_.strs[1] gets the indices joined by commas, such as 2,7,0, and
							// the message gets the translated names.
							int[] weights = new int[8];
							main.Util.ArrayInit(weights, 100);
							string message = "";
							apdat_.save_.strs[1] = "";
							for (int i = 0; i < 3; i++)
							{
								int type = main.Util.RandomChoice(weights);
								if (apdat_.save_.strs[1].Length > 0)
								{
									apdat_.save_.strs[1] = apdat_.save_.strs[1] + ",";
								}
								apdat_.save_.strs[1] = apdat_.save_.strs[1] + ("" + type);
								if (message.Length > 0)
								{
									message += ",";
								}
								message += LT(AirplaneData.PAINTNAMES[type]);
								weights[type] = 0;
							}
							ShowText(message);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							popupIndex_ = (popupIndex_ - 1 + POPUPMESSAGES.Length) % POPUPMESSAGES.Length;
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							popupIndex_ = (popupIndex_ + 1 + POPUPMESSAGES.Length) % POPUPMESSAGES.Length;
						}
						if (canvas_.CheckKeyPulse(1048576))
						{
							apdat_.AddPopupMessage(0, LT(POPUPMESSAGES[popupIndex_]));
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							apdat_.StartTrialEvents();
							for (int i = 0; i < apdat_.trialEvents_.Length; i++)
							{
								// trialData_ is reused in a cycle through i % Length, so 3 entries
								// over 7 days give 0, 1, 2, 0, 1, 2, 0.
								TrialData trialData = apdat_.trialData_[i % apdat_.trialData_.Length];
								TrialEvent trialEvent = new game.TrialEvent();
								trialEvent.id_ = trialData.id_;
								trialEvent.medal_ = trialData.medals_[0];
								trialEvent.terms_ = trialData.counts_[0] + main.Util.Random(2);
								trialEvent.count_ = 0;
								trialEvent.day_ = i;
								trialEvent.new_ = true;
								apdat_.trialEvents_[i] = trialEvent;
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							if (apdat_.resField_ == null)
							{
								apdat_.resField_ = new ResourceManager(null, null, null, null, null, null, null);
								apdat_.resField_.Load(RecordStore.ReadRecord(1, 18), 3);
							}
							CommandBox commandBox5 = CommandBox.GetInstance();
							commandBox5.Init(0);
							commandBox5.SetMode(4, true);
							oldEnchantIndex_ = -1;
							state_ = STATE_ENCHANT;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							apdat_.ExecEvent(552, apdat_.wappenData_[0].name_);
							apdat_.ExecEvent(553, apdat_.wappenData_[1].name_);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							// Runs the success scripts of quests 101 through 105 in order.
							for (int i = 101; i <= 105; i++)
							{
								apdat_.ExecuteScript(apdat_.questData_[i].successScript_, false, null, null, 0);
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							state_ = STATE_IMAGE;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							apdat_.decorationData_[0].acquireRank_ = 0;
							apdat_.decorationData_[0].acquireOk_ = true;
							apdat_.save_.ints[76] = 10000;
							base.Push(new SubForm(SubForm.TYPE_ACQUIRE_DECORATION));
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							loginCount_ = (loginCount_ - 1 + 3) % 3;
						}
						else if (canvas_.CheckKeyRepeat(0x40000))
						{
							loginCount_ = (loginCount_ + 1 + 3) % 3;
						}
						if (canvas_.CheckKeyPulse(1048576))
						{
							// Each choice sets one pupilLoginInfo_ slot before the login report
							// opens.
							if (loginCount_ == 0)
							{
								apdat_.pupilLoginInfo_[2] = 100;
							}
							else if (loginCount_ == 1)
							{
								apdat_.pupilLoginInfo_[3] = 10;
							}
							else if (loginCount_ == 2)
							{
								apdat_.pupilLoginInfo_[4] = 100;
							}
							base.Push(new SubForm(SubForm.TYPE_LOGIN));
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							state_ = STATE_MESSAGE;
							oldMessageIndex_ = -1;
							if (apdat_.resField_ == null)
							{
								apdat_.resField_ = new ResourceManager(null, null, null, null, null, null, null);
								apdat_.resField_.Load(RecordStore.ReadRecord(1, 18), 3);
							}
							CommandBox commandBox2 = CommandBox.GetInstance();
							commandBox2.Init(0);
							commandBox2.SetMode(4, true);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							dialogIndex_ = (dialogIndex_ - 1 + DIALOGS.Length) % DIALOGS.Length;
						}
						else if (canvas_.CheckKeyRepeat(0x40000))
						{
							dialogIndex_ = (dialogIndex_ + 1 + DIALOGS.Length) % DIALOGS.Length;
						}
						if (canvas_.CheckKeyPulse(1048576))
						{
							// Returning the Push result ends this Update right away.
							string[] dialogArray = DIALOGS[dialogIndex_];
							if (dialogArray.Length == 1)
							{
								return Push(dialogArray[0]);
							}
							if (dialogArray.Length == 2)
							{
								return Push(dialogArray[0], LT(dialogArray[1]));
							}
							if (dialogArray.Length == 3)
							{
								Dialog dialog = new kairo.unity.ui.Dialog(0, LT(dialogArray[0]));
								dialog.SetText(LT(dialogArray[1]));
								dialog.Show();
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							SubForm subform = new SubForm(SubForm.TYPE_GUEST);
							subform.chara_ = apdat_.characters_[4];
							base.Push(subform);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							eventIndex_ = (eventIndex_ - 1 + eventNum_) % eventNum_;
						}
						else if (canvas_.CheckKeyRepeat(0x40000))
						{
							eventIndex_ = (eventIndex_ + 1 + eventNum_) % eventNum_;
						}
						if (canvas_.CheckKeyPulse(1048576))
						{
							SubForm subform = null;
							// Cases 0 to 5 and 9 to 10 only build a subform, pushed after the
							// checks. Cases 6, 7 and 8 set any save values they need and return
							// their Push at once.
							if (eventIndex_ == 0)
							{
								subform = new SubForm(SubForm.TYPE_NEW_TRAINING);
								subform.training_ = apdat_.trainingData_[0];
							}
							if (eventIndex_ == 1)
							{
								subform = new SubForm(SubForm.TYPE_NEW_FLOOR);
								subform.floorData_ = apdat_.floorData_[6];
							}
							if (eventIndex_ == 2)
							{
								subform = new SubForm(SubForm.TYPE_ADD_FLOOR);
								subform.floorData_ = apdat_.floorData_[6];
							}
							if (eventIndex_ == 3)
							{
								subform = new SubForm(SubForm.TYPE_NEW_LUNCH);
								subform.itemData_ = apdat_.itemData_[259];
							}
							if (eventIndex_ == 4)
							{
								subform = new SubForm(SubForm.TYPE_WAIRO_GIFT);
								subform.chara_ = apdat_.characters_[30];
								subform.data_ = new game.DataPack(apdat_.GetItem(92, 0));
							}
							if (eventIndex_ == 5)
							{
								subform = new SubForm(SubForm.TYPE_GIFT);
								subform.chara_ = apdat_.characters_[30];
								subform.data_ = new game.DataPack(apdat_.GetItem(92, 0));
							}
							if (eventIndex_ == 6)
							{
								apdat_.save_.ints[154] = 3;
								system.form.FriendForm subform2 = new system.form.FriendForm(14);
								return base.Push(subform2);
							}
							if (eventIndex_ == 7)
							{
								system.form.FriendForm subform3 = new system.form.FriendForm(13);
								apdat_.save_.ints[115] = 40;
								return base.Push(subform3);
							}
							if (eventIndex_ == 8)
							{
								return base.Push(new SubForm(SubForm.TYPE_ENDING));
							}
							if (eventIndex_ == 9)
							{
								// Cases 9 and 10 take the first arms part in apdat_.parts_ without
								// a fixed attribute or fixed special effect, set its attribute_ to
								// 1 and open the matching chooser. With no such part nothing is
								// pushed.
								Parts enchant = null;
								for (int i = 0; i < apdat_.parts_.Size(); i++)
								{
									Parts parts = (Parts)apdat_.parts_.ElementAt(i);
									if (parts.IsArms() && parts.IsFixedAttribute() == false)
									{
										enchant = parts;
										break;
									}
								}
								if (enchant != null)
								{
									enchant.attribute_ = 1;
									subform = new SubForm(SubForm.TYPE_CHOOSE_PARTS_ATTRIBUTE);
									subform.list1_ = new int[]{ 3, 2 };
									subform.parts_ = enchant;
								}
							}
							if (eventIndex_ == 10)
							{
								Parts enchant = null;
								for (int i = 0; i < apdat_.parts_.Size(); i++)
								{
									Parts parts = (Parts)apdat_.parts_.ElementAt(i);
									if (parts.IsArms() && parts.IsFixedSpecialEffect() == false)
									{
										enchant = parts;
										break;
									}
								}
								if (enchant != null)
								{
									enchant.attribute_ = 1;
									subform = new SubForm(SubForm.TYPE_CHOOSE_PARTS_SE);
									subform.qlist1_ = new int[2][];
									subform.qlist1_[0] = new int[4];
									subform.qlist1_[0][0] = 30;
									subform.qlist1_[0][2] = 0;
									subform.qlist1_[0][1] = 5;
									subform.qlist1_[1] = new int[4];
									subform.qlist1_[1][0] = 31;
									subform.qlist1_[1][2] = 0;
									subform.qlist1_[1][1] = 5;
									subform.parts_ = enchant;
								}
							}
							if (subform != null)
							{
								return base.Push(subform);
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							state_ = STATE_NOTICE;
							if (apdat_.resField_ == null)
							{
								apdat_.resField_ = new ResourceManager(null, null, null, null, null, null, null);
								apdat_.resField_.Load(RecordStore.ReadRecord(1, 18), 3);
							}
						}
					}
					// The key test sits in the condition itself, and it repeats while held.
					if (itemNum++ == select_ && canvas_.CheckKeyRepeat(1048576))
					{
						SubForm subform4 = new SubForm(SubForm.TYPE_RANKUP);
						subform4.value1_ = 0;
						subform4.value2_ = 0;
						return base.Push(subform4);
					}
				}
				else
				{
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.lngs[16] = AppData.ClampMin(apdat_.save_.lngs[16] - 86400000L, 0L);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.save_.lngs[16] = apdat_.save_.lngs[16] + 86400000L;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							// 1800000 ms is thirty minutes.
							apdat_.save_.lngs[16] = AppData.ClampMin(apdat_.save_.lngs[16] - 1800000L, 0L);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.save_.lngs[16] = apdat_.save_.lngs[16] + 1800000L;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.lngs[1] = AppData.ClampMin(apdat_.save_.lngs[1] - 100000L, 0L);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.save_.lngs[1] = apdat_.save_.lngs[1] + 100000L;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.ints[15] = AppData.ClampMin(apdat_.save_.ints[15] - 10, 0);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.save_.ints[15] = apdat_.save_.ints[15] + 10;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.SubMedal(10, 4);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.AddMedal(10, 4);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.ints[25] = AppData.ClampMin(apdat_.save_.ints[25] - 1, 0);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.save_.ints[25] = AppData.ClampMax(apdat_.save_.ints[25] + 1, apdat_.GetStaminaMax());
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							// Steps of 1000, kept between 0 and 10000.
							apdat_.save_.ints[59] = AppData.ClampMin(apdat_.save_.ints[59] - 1000, 0);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.save_.ints[59] = AppData.ClampMax(apdat_.save_.ints[59] + 1000, 10000);
						}
					}
					if (itemNum++ == select_)
					{
						int backLv = apdat_.save_.ints[24];
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							apdat_.save_.ints[24] = AppData.ClampMin(apdat_.save_.ints[24] - 1, 0);
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							apdat_.RankUp();
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							// BitUtil.Off(-1L, 0x2000000000L) has every bit set except that one.
							// ORing it in sets every other flag in save_.lngs[0] and leaves that
							// one as it was.
							apdat_.save_.lngs[0] = apdat_.save_.lngs[0] | BitUtil.Off(-1L, 0x2000000000L);
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							try
							{
								// Store updates are held while 30 stock per item is added; finally
								// turns them back on even if an item throws.
								apdat_.SetUpdateStore(false);
								apdat_.On(32768L);
								for (int itemIndex = 0; itemIndex < apdat_.itemData_.Length; itemIndex++)
								{
									if (apdat_.itemData_[itemIndex] != null && apdat_.itemData_[itemIndex].Check(512))
									{
										apdat_.itemData_[itemIndex].ChangeState(1);
										for (int i = 0; i < 30; i++)
										{
											// Each of the 30 new Items gets a random quality and
											// adds one stock.
											Item item = new game.Item(apdat_.itemData_[itemIndex]);
											item.SetRandomQuality(0);
											item.AddStock(1);
										}
									}
								}
							}
							finally
							{
								apdat_.SetUpdateStore(true);
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							try
							{
								apdat_.SetUpdateStore(false);
								apdat_.On(32768L);
								for (int i = 0; i < apdat_.partsData_.Length; i++)
								{
									if (apdat_.partsData_[i] != null)
									{
										Parts parts = new game.Parts();
										parts.Init(apdat_.partsData_[i]);
										// Each part gets a random quality from Random(4).
										parts.SetQuality(main.Util.Random(4));
										apdat_.AddStockParts(parts);
									}
								}
							}
							finally
							{
								apdat_.SetUpdateStore(true);
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							for (int i = 0; i < apdat_.airplaneData_.Length; i++)
							{
								if (apdat_.airplaneData_[i] != null)
								{
									// The try around each plane lets the loop continue past a
									// plane whose Find throws.
									try
									{
										apdat_.airplaneData_[i].Find(false);
										apdat_.airplaneData_[i].isAcquire_ = true;
									}
									catch (Exception)
									{
									}
								}
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							for (int i = 0; i < apdat_.areaData_.Length; i++)
							{
								// Only state 0 areas and stages are raised to 1, so ones already
								// further along keep their state.
								if (apdat_.areaData_[i] != null && apdat_.areaData_[i].state_ == 0)
								{
									apdat_.areaData_[i].ChangeState(1);
								}
							}
							for (int i = 0; i < apdat_.stageData_.Length; i++)
							{
								if (apdat_.stageData_[i] != null && apdat_.stageData_[i].state_ == 0)
								{
									apdat_.stageData_[i].ChangeState(1);
								}
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							for (int i = 0; i < apdat_.questData_.Length; i++)
							{
								if (apdat_.questData_[i] != null)
								{
									try
									{
										apdat_.questData_[i].Find(false);
									}
									catch (Exception)
									{
									}
								}
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							for (int m = 0; m < apdat_.members_.Size(); m++)
							{
								Character member = (Character)apdat_.members_.ElementAt(m);
								for (int i = 0; i < apdat_.skillData_.Length; i++)
								{
									// Only skills with acquire points at level 1 are opened, for
									// every party member.
									if (apdat_.skillData_[i] == null || apdat_.skillData_[i].GetAcquirePoint(1) <= 0)
									{
										continue;
									}
									if (member.skillLevelMax_[i] <= 0)
									{
										member.skillLevelMax_[i] = 1;
									}
								}
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							for (int i = 0; i < apdat_.floorData_.Length; i++)
							{
								if (apdat_.floorData_[i] != null && apdat_.floorData_[i].state_ == 0)
								{
									try
									{
										apdat_.floorData_[i].Find(false);
										// Floors found here that are unique get three more held
										// copies.
										if (apdat_.floorData_[i].IsUnique())
										{
											apdat_.floorData_[i].haveNum_ = apdat_.floorData_[i].haveNum_ + 3;
										}
									}
									catch (Exception)
									{
									}
								}
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							floorSelect_ = (floorSelect_ - 1 + floors_.Length) % floors_.Length;
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							floorSelect_ = (floorSelect_ + 1 + floors_.Length) % floors_.Length;
						}
						if (canvas_.CheckKeyPulse(1048576))
						{
							// A floor is found first if it is still in state 0, then built;
							// ShowText confirms its name.
							if (floors_[floorSelect_].state_ == 0)
							{
								try
								{
									floors_[floorSelect_].Find();
								}
								catch (Exception)
								{
								}
							}
							apdat_.hangar_.BuildFloor(floors_[floorSelect_].id_, null, true, 0);
							ShowText(floors_[floorSelect_].name_);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							memberIndex_ = (memberIndex_ - 1 + apdat_.members_.Size()) % apdat_.members_.Size();
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							memberIndex_ = (memberIndex_ + 1 + apdat_.members_.Size()) % apdat_.members_.Size();
						}
						// LevelUp repeats while the key is held; reaching the next job level shows
						// a different message.
						if (canvas_.CheckKeyRepeat(1048576))
						{
							Character member = (Character)apdat_.members_.ElementAt(memberIndex_);
							member.LevelUp();
							if (member.GetNextJobLevel() == member.level_)
							{
								ShowText("転職が可能になりました!!");
							}
							else
							{
								ShowText(texts[select_][0]);
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							base.Push(SubForm.MakeEvent("0&喜び", null));
							base.Push(SubForm.MakeEvent("1&悲しみ", null));
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							chara_ = 0;
							state_ = STATE_CHARA;
							// Returning false hands the next frame to the character viewer without
							// running the list's scroll code.
							return false;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							chara_ = 0;
							state_ = STATE_AIRPLANE;
							return false;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							state_ = STATE_MOTION_TEST;
							try
							{
								// Use() runs on every creature. An exception ends the loop early
								// and is dropped.
								for (int i = 0; i < apdat_.creatureData_.Length; i++)
								{
									if (apdat_.creatureData_[i] != null)
									{
										apdat_.creatureData_[i].Use();
									}
								}
							}
							catch (Exception)
							{
							}
							// shapeFlags is sized by creatureShapeFiles_ but read with
							// creatureShape_ indices, so the two arrays need the same length.
							bool[] shapeFlags = new bool[apdat_.creatureShapeFiles_.Length];
							for (int i = 0; i < apdat_.creatureData_.Length; i++)
							{
								if (apdat_.creatureData_[i] != null)
								{
									shapeFlags[apdat_.creatureData_[i].GetShapeIndex()] = true;
								}
							}
							Vector loadShapes = new java.util.Vector();
							// Shapes no creature uses are dropped, and shapes in use but not
							// loaded are queued, so LoadShapeData reads only the missing ones.
							for (int i = 0; i < apdat_.creatureShape_.Length; i++)
							{
								if (apdat_.creatureShape_[i] != null && !shapeFlags[i])
								{
									apdat_.creatureShape_[i] = null;
								}
								if (apdat_.creatureShape_[i] == null && shapeFlags[i])
								{
									loadShapes.AddElement(new java.lang.JInteger(i));
								}
							}
							apdat_.LoadShapeData(null, main.Util.IntegerVectorToIntAry(loadShapes));
							return false;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							state_ = STATE_CHARALIST;
							return false;
						}
					}
					if (itemNum++ == select_)
					{
						int backGuestIndex = guestIndex_;
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							guestIndex_ = (guestIndex_ - 1 + guestList_.Length) % guestList_.Length;
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							guestIndex_ = (guestIndex_ + 1 + guestList_.Length) % guestList_.Length;
						}
						// save_.ints[64] is written only when the guest actually changed; Finish
						// compares it with beginGuestChara_ to decide whether to apply it.
						if (backGuestIndex != guestIndex_)
						{
							apdat_.save_.ints[64] = guestList_[guestIndex_];
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							// Works only while a higher entry exists in teamRatingData_.
							if (apdat_.save_.ints[84] + 1 < apdat_.teamRatingData_.Length)
							{
								base.Push(new SubForm(SubForm.TYPE_RATING_UP));
								return false;
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (apdat_.save_.ints[84] + 1 < apdat_.teamRatingData_.Length)
						{
							if (canvas_.CheckKeyPulse(1048576))
							{
								// Decorations 1 and 2 are reset to rank 0 and made acquirable,
								// under the same rating condition as the row above.
								for (int i = 1; i < 3; i++)
								{
									apdat_.decorationData_[i].acquireRank_ = 0;
									apdat_.decorationData_[i].acquireOk_ = true;
								}
								if (apdat_.save_.ints[80] == 0)
								{
									// 勲章を受章出来ます
									apdat_.save_.ints[80] = 1;
								}
								ShowText(texts[select_][0]);
								return false;
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyPulse(1048576))
						{
							for (int i = 0; i < apdat_.decorationData_.Length; i++)
							{
								if (apdat_.decorationData_[i] != null)
								{
									apdat_.decorationData_[i].ChangeState(1);
									// Fills the dates from the current rank up to the maximum:
									// rank 1 with a maximum of 3 sets acquireDate_[1] and [2] to
									// now, then the rank becomes 3.
									for (int j = apdat_.decorationData_[i].acquireRank_; j < apdat_.decorationData_[i].GetRankMax(); j++)
									{
										apdat_.decorationData_[i].acquireDate_[j] = AppData.GetTimeMillis();
									}
									apdat_.decorationData_[i].acquireRank_ = apdat_.decorationData_[i].GetRankMax();
								}
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000) || canvas_.CheckKeyRepeat(0x40000) || canvas_.CheckKeyRepeat(1048576))
						{
							// Any of the three keys flips the value between 0 and 1, repeating
							// while held.
							apdat_.save_.ints[103] = (apdat_.save_.ints[103] + 1) % 2;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							itemSelect_ = (itemSelect_ - 1 + itemList_.Length) % itemList_.Length;
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							itemSelect_ = (itemSelect_ + 1 + itemList_.Length) % itemList_.Length;
						}
						if (canvas_.CheckKeyRepeat(1048576))
						{
							// Adds one stock of the shown item per repeat while held.
							apdat_.itemData_[itemList_[itemSelect_]].AddStock(1);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							SubForm subform = new SubForm(SubForm.TYPE_ENDING);
							return base.Push(subform);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							try
							{
								apdat_.ExecuteScript(apdat_.questData_[105].successScript_, true, null, null, 0);
							}
							catch (Exception)
							{
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							kairo.common.cfg.Config.FPS_UNLIMITED = !kairo.common.cfg.Config.FPS_UNLIMITED;
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							// Every creature without a photo record that has a habitat gets one,
							// and the photo total is recomputed after each.
							apdat_.save_.ints[126]++;
							for (int i = 0; i < apdat_.creatureData_.Length; i++)
							{
								if (apdat_.creatureData_[i] != null && (apdat_.creatureData_[i].photoBestRank_ == -1))
								{
									List<int> candidate = new System.Collections.Generic.List<int>();
									for (int j = 0; j < 10; j++)
									{
										int ratio = apdat_.creatureData_[i].GetHabitatRatio(j);
										if (ratio > 0)
										{
											candidate.Add(j);
										}
									}
									if (candidate.Count <= 0)
									{
										continue;
									}
									int landform = candidate[main.Util.Random(candidate.Count)];
									apdat_.creatureData_[i].photoBestRank_ = 2;
									apdat_.creatureData_[i].photoBestStage_ = apdat_.landformAreas_[landform][0].stages_[0];
									apdat_.creatureData_[i].photoBestChara_ = apdat_.GetLeader().id_;
									apdat_.creatureData_[i].photoCount_ = 1 + main.Util.Random(10);
									apdat_.creatureData_[i].photoPoint_ = 0;
									apdat_.save_.ints[124] = 0;
									for (int j = 0; j < apdat_.creatureData_.Length; j++)
									{
										if (apdat_.creatureData_[j] == null || (apdat_.creatureData_[j].photoBestRank_ == -1))
										{
											continue;
										}
										apdat_.save_.ints[124] += apdat_.creatureData_[j].photoPoint_;
									}
									apdat_.UpdatePhotoBonus();
								}
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							// Items in itemDataTable_[9] that have medal relation data are found.
							apdat_.On(4398046511104L);
							for (int i = 0; i < apdat_.itemDataTable_[9].Length; i++)
							{
								ItemData item = (ItemData)apdat_.itemDataTable_[9][i];
								if (item.medalRelationData_ != null)
								{
									item.Find();
								}
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							state_ = STATE_SOUNDTEST;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							Vector itemList = system.billing.MyBilling.GetInstance().GetItemList(true);
							// Walks backwards so RemoveElementAt does not shift entries still to
							// be visited. Items failing Check(1) are dropped and a random
							// remaining one is credited; an empty list credits nothing.
							for (int i = itemList.Size() - 1; i >= 0; i--)
							{
								system.billing.ui.BillingItem item = (system.billing.ui.BillingItem)itemList.ElementAt(i);
								if (item.Check(1) == false)
								{
									itemList.RemoveElementAt(i);
								}
							}
							if (itemList.Size() > 0)
							{
							system.billing.ui.BillingItem billingItem = (system.billing.ui.BillingItem)itemList.ElementAt(main.Util.Random(itemList.Size()));
							system.coin.MyCoin.GetInstance().AddCoin(billingItem.GetProvisionValue(), billingItem);
							ShowText(texts[select_][0] + ":" + billingItem.GetName());
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							wappenSelect_ = (wappenSelect_ - 1 + apdat_.wappenData_.Length) % apdat_.wappenData_.Length;
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							wappenSelect_ = (wappenSelect_ + 1 + apdat_.wappenData_.Length) % apdat_.wappenData_.Length;
						}
						if (canvas_.CheckKeyRepeat(1048576))
						{
							WappenData wappenData = apdat_.wappenData_[wappenSelect_];
							// Flag index is 26 plus the wappen id, so id 2 uses sysSave_.ints[28].
							// Any value other than 0 counts as on and is set back to 0.
							int flag = 26 + wappenData.id_;
							if (apdat_.sysSave_.ints[flag] == 0)
							{
								apdat_.sysSave_.ints[flag] = 1;
								ShowText(wappenData.name_ + " ON");
							}
							else
							{
								apdat_.sysSave_.ints[flag] = 0;
								ShowText(wappenData.name_ + " OFF");
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							for (int i = 0; i < apdat_.itemData_.Length; i++)
							{
								ItemData itemData = apdat_.itemData_[i];
								// Every item whose composeDurability_ is not -1 gets three stock.
								if (itemData != null && itemData.composeDurability_ != -1)
								{
									apdat_.AddStockItem(i, 3L);
								}
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							// Keeps each plane's remaining durability as a whole percentage of its
							// old maximum, before apdat_.On changes the maximum. Integer division
							// truncates, so 33 of 200 is 16.
							int[] durabilityRates = new int[apdat_.airplanes_.Size()];
							int[] durabilityMaxes = new int[apdat_.airplanes_.Size()];
							int[] durabilities = new int[apdat_.airplanes_.Size()];
							for (int i = 0; i < apdat_.airplanes_.Size(); i++)
							{
								Airplane airplane = (Airplane)apdat_.airplanes_.ElementAt(i);
								kairo.unity.util.Log.Info("dura:" + airplane.durability_, null);
								durabilityRates[i] = (int)airplane.durability_ * 100 / airplane.GetDurabilityMax(true);
								durabilityMaxes[i] = airplane.GetDurabilityMax(true);
								durabilities[i] = airplane.durability_;
							}
							apdat_.On(35184372088832L);
							// After the change: durability 50 of 200 is 25 percent; with a new
							// maximum of 300 the rate gives 75, which beats 50, so durability
							// becomes 75 and is then capped at 300.
							for (int i = 0; i < apdat_.airplanes_.Size(); i++)
							{
								Airplane airplane = (Airplane)apdat_.airplanes_.ElementAt(i);
								// 耐久度最大値は、改良品の場合は×0.3を下回らない。
								airplane.durabilityMax_ = main.AppData.ClampMin(airplane.durabilityMax_, (int)airplane.GetDurabilityMax(false) * 30 / 100);
								// 残り耐久度の割合に変化がない
								airplane.durability_ = main.AppData.ClampMin(durabilityRates[i] * airplane.GetDurabilityMax(true) / 100, airplane.durability_);
								// 残り耐久度がオーバーしない
								airplane.durability_ = main.AppData.ClampMax(airplane.durability_, airplane.GetDurabilityMax(true));
								kairo.unity.util.Log.Info(airplane.GetName() + " : " + durabilities[i] + "/" + durabilityMaxes[i] + " ⇒ " + airplane.durability_ + "/" + airplane.GetDurabilityMax(true), null);
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							// The campaign list shares select_ and scrollValue_, so both start
							// from the top.
							scrollValue_ = 0;
							select_ = 0;
							state_ = STATE_CAMPAIGN;
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							apdat_.On(70368744177664L);
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							try
							{
								// Reading Length of a null string throws inside the try and the
								// catch takes it; the success message follows either way.
								string text = null;
								int length = text.Length;
							}
							catch (Exception)
							{
							}
							ShowText(texts[select_][0]+" 成功");
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							// Like the LT variant but without the random extra on terms_.
							apdat_.StartTrialEvents();
							for (int i = 0; i < apdat_.trialEvents_.Length; i++)
							{
								TrialData trialData = apdat_.trialData_[i % apdat_.trialData_.Length];
								TrialEvent trialEvent = new game.TrialEvent();
								trialEvent.id_ = trialData.id_;
								trialEvent.medal_ = trialData.medals_[0];
								trialEvent.terms_ = trialData.counts_[0];
								trialEvent.count_ = 0;
								trialEvent.day_ = i;
								trialEvent.new_ = true;
								apdat_.trialEvents_[i] = trialEvent;
							}
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							state_ = STATE_ATLAS;
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							apdat_.On(281474976710656L);
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							// The label in GetText reads this flag, so the row text changes at
							// once.
							cfg.MyConfig.ARENA_DEFENSE_DISABLE = !cfg.MyConfig.ARENA_DEFENSE_DISABLE;
							ShowText(texts[select_][0]);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(1048576))
						{
							CampaignData campaign = null;
							// campaignData_[2] is used when CheckPlatform passes, otherwise [3].
							if (apdat_.campaignData_[2].CheckPlatform())
							{
								campaign = apdat_.campaignData_[2];
							}
							else
							{
								campaign = apdat_.campaignData_[3];
							}
							if (campaign != null)
							{
								long time = AppData.GetTimeMillis();
								// If the campaign end is still ahead, save_.lngs[16] grows by the
								// remaining time plus 1000 ms, so an end 5000 ms away adds 6000.
								if (time < campaign.period_[1])
								{
									apdat_.save_.lngs[16] = apdat_.save_.lngs[16] + (campaign.period_[1] - time + 1000);
								}
								campaign.Update();
								campaign.ResetPeriod();
							}
							// A campaign left in state 0 with a start still ahead adds the time
							// until its start.
							if (campaign != null && campaign.state_ == 0)
							{
								long time = AppData.GetTimeMillis();
								if (time < campaign.period_[0])
								{
									apdat_.save_.lngs[16] = apdat_.save_.lngs[16] + (campaign.period_[0] - time);
								}
							}
							apdat_.On(4L);
							campaign.Update();
							if (apdat_.save_.ints[166] != -1)
							{
								// Shows the game data entry save_.ints[166] points at, unless it
								// is -1.
								ShowText(apdat_.gameData_[apdat_.save_.ints[166]].pid_ + ":" + apdat_.gameData_[apdat_.save_.ints[166]].name_);
							}
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							itemSelect2_ = (itemSelect2_ - 1 + itemList_.Length) % itemList_.Length;
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							itemSelect2_ = (itemSelect2_ + 1 + itemList_.Length) % itemList_.Length;
						}
						if (canvas_.CheckKeyRepeat(1048576))
						{
							// Packs the item at the current grade and logs its name with the code.
							int code = apdat_.PackElements(new game.DataPack(apdat_.GetItem(itemList_[itemSelect2_], itemGrade_)));
							string itemName = apdat_.GetItem(itemList_[itemSelect2_], itemGrade_).GetName();
							kairo.unity.util.Log.Info(itemName + "[" + code + "]", null);
						}
					}
					if (itemNum++ == select_)
					{
						if (canvas_.CheckKeyRepeat(0x10000))
						{
							// Grade wraps from 0 to 9.
							itemGrade_ = (itemGrade_ - 1 + 10) % 10;
						}
						if (canvas_.CheckKeyRepeat(0x40000))
						{
							itemGrade_ = (itemGrade_ + 1 + 10) % 10;
						}
						if (canvas_.CheckKeyRepeat(1048576))
						{
							int code = apdat_.PackElements(new game.DataPack(apdat_.GetItem(itemList_[itemSelect2_], itemGrade_)));
							string itemName = apdat_.GetItem(itemList_[itemSelect2_], itemGrade_).GetName();
							kairo.unity.util.Log.Info(itemName + "[" + code + "]", null);
						}
					}
				}
				// Key bit 0x20000 moves to the previous row and 0x80000 to the next, wrapping over
				// itemNum rows.
				if (canvas_.CheckKeyRepeat(0x20000))
				{
					select_ = (select_ - 1 + itemNum) % itemNum;
				}
				if (canvas_.CheckKeyRepeat(0x80000))
				{
					select_ = (select_ + 1 + itemNum) % itemNum;
				}
				// Scrolls just enough to keep select_ among the visible rows.
				int showMax = GetScrollShowMax();
				if (select_ >= scrollValue_ + showMax)
				{
					scrollValue_ = select_ - (showMax - 1);
				}
				if (select_ < scrollValue_)
				{
					scrollValue_ = select_;
				}
				// Pulls the window back so it does not run past the last row: 49 rows, 20 visible
				// and scrollValue_ 35 settle at 29.
				while (scrollValue_ > 0 && texts.Length < (scrollValue_ + showMax))
				{
					scrollValue_--;
				}
				// Leaving the menu starts the guild rank or technology update before the form
				// pops.
				if (apdat_.IsPushSoftLabel(3))
				{
					apdat_.StartUpdateGuildRankOrTechnology();
					return formMan_.Pop();
				}
				return true;
			}

			case STATE_CHARA:
			{
				if (canvas_.CheckKeyRepeat(0x10000))
				{
					chara_ = (chara_ - 1 + charaList_.Length) % charaList_.Length;
				}
				if (canvas_.CheckKeyRepeat(0x40000))
				{
					chara_ = (chara_ + 1 + charaList_.Length) % charaList_.Length;
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					state_ = STATE_MAIN;
				}
				break;
			}

			case STATE_AIRPLANE:
			{
				if (thErr_ != null)
				{
					// A worker error is shown once and the frame ends.
					Push(thErr_.ToString());
					thErr_ = null;
					return true;
				}
				// Input is ignored while the worker thread runs.
				if (th_ != null)
				{
					return true;
				}
				if (dlPlaneEnd_)
				{
					dlPlaneEnd_ = false;
				}
				int infoNum = 5;
				if (canvas_.CheckKeyRepeat(0x20000))
				{
					select2_ = (select2_ - 1 + infoNum) % infoNum;
				}
				if (canvas_.CheckKeyRepeat(0x80000))
				{
					select2_ = (select2_ + 1 + infoNum) % infoNum;
				}
				if (select2_ == 0)
				{
					int beforePaintIndex = airplaneIndex_;
					if (canvas_.CheckKeyRepeat(0x10000))
					{
					airplaneIndex_ = (airplaneIndex_ - 1 + airplanes_.Length) % airplanes_.Length;
					}
					if (canvas_.CheckKeyRepeat(0x40000))
					{
						airplaneIndex_ = (airplaneIndex_ + 1 + airplanes_.Length) % airplanes_.Length;
					}
					// Airplane images are refreshed only when the plane actually changed.
					if (beforePaintIndex != airplaneIndex_)
					{
						apdat_.UpdateAirplaneImages(true);
					}
				}
				if (select2_ == 1)
				{
					if (canvas_.CheckKeyRepeat(0x10000))
					{
						// Eight paints, 0 to 7, matching the color row Draw prints.
						color_ = (color_ - 1 + 8) % 8;
					}
					if (canvas_.CheckKeyRepeat(0x40000))
					{
						color_ = (color_ + 1 + 8) % 8;
					}
				}
				if (select2_ == 2)
				{
					if (canvas_.CheckKeyRepeat(0x10000))
					{
						emblem_[0] = (emblem_[0] - 1 + emblemList_.Length) % emblemList_.Length;
					}
					if (canvas_.CheckKeyRepeat(0x40000))
					{
						emblem_[0] = (emblem_[0] + 1 + emblemList_.Length) % emblemList_.Length;
					}
				}
				if (select2_ == 3)
				{
					if (canvas_.CheckKeyRepeat(0x10000))
					{
						emblem_[1] = (emblem_[1] - 1 + emblemList_.Length) % emblemList_.Length;
					}
					if (canvas_.CheckKeyRepeat(0x40000))
					{
						emblem_[1] = (emblem_[1] + 1 + emblemList_.Length) % emblemList_.Length;
					}
				}
				if (select2_ == 4)
				{
					// container_ is written on the shared AirplaneData, so the change stays on
					// that data after the viewer closes.
					AirplaneData airplaneData = airplanes_[airplaneIndex_].GetData();
					if (canvas_.CheckKeyRepeat(0x10000))
					{
						airplaneData.container_ = (airplaneData.container_ - 1 + CONTAINER_NAMES.Length) % CONTAINER_NAMES.Length;
					}
					if (canvas_.CheckKeyRepeat(0x40000))
					{
						airplaneData.container_ = (airplaneData.container_ + 1 + CONTAINER_NAMES.Length) % CONTAINER_NAMES.Length;
					}
				}
				if (canvas_.CheckKeyPulse(2))
				{
					airplaneScale_ = !airplaneScale_;
				}
				if (canvas_.CheckKeyPulse(4))
				{
					SURFACE_ENABLE = !SURFACE_ENABLE;
				}
				Airplane airplane = airplanes_[airplaneIndex_];
				if (apdat_.IsPushSoftLabel(3))
				{
					state_ = STATE_MAIN;
				}
				break;
			}

			case STATE_MOTION_TEST:
			{
				if (thErr_ != null)
				{
					Push(thErr_.ToString());
					thErr_ = null;
					return true;
				}
				if (th_ != null)
				{
					return true;
				}
				// BGM 3 is requested every frame on this screen.
				apdat_.PlayBgm(3);
				if (canvas_.CheckKeyRepeat(0x20000))
				{
					motionTestSelect_ = (motionTestSelect_ - 1 + motionTest_.Length) % motionTest_.Length;
				}
				if (canvas_.CheckKeyRepeat(0x80000))
				{
					motionTestSelect_ = (motionTestSelect_ + 1 + motionTest_.Length) % motionTest_.Length;
				}
				// This targetNum comes from the selections before this frame's step and only
				// bounds the target row; it is computed again further down after any change.
				int targetNum = 1;
				if (0 <= motionTest_[2] && motionTest_[2] < creatureList_[motionTest_[1]][1])
				{
					CreatureData creature = apdat_.creatureData_[creatureList_[motionTest_[1]][0]];
					int[] actionData = creature.actionData_[motionTest_[2]];
					if (actionData[6] == 2)
					{
						if (actionData[7] == 1)
						{
							targetNum = 4;
							if (actionData[9] != -1)
							{
								targetNum = actionData[9];
							}
						}
						if (actionData[7] == 2 || actionData[7] == 3)
						{
							targetNum = 2;
						}
						if (actionData[7] == 4)
						{
							targetNum = 4;
						}
					}
				}
				// A selectMax of 0, as on the pattern row for a creature with no actions, leaves
				// the value unchanged.
				int selectMax = 0;
				if (motionTestSelect_ == 0)
				{
					selectMax = fieldList_.Length;
				}
				if (motionTestSelect_ == 1)
				{
					selectMax = creatureList_.Length;
				}
				if (motionTestSelect_ == 2)
				{
					selectMax = creatureList_[motionTest_[1]][1];
				}
				if (motionTestSelect_ == 3)
				{
					selectMax = targetNum;
				}
				bool comboChanged = false;
				if (selectMax > 0)
				{
					int beforeIndex = motionTest_[motionTestSelect_];
					if (canvas_.CheckKeyRepeat(0x10000))
					{
						motionTest_[motionTestSelect_] = (motionTest_[motionTestSelect_] - 1 + selectMax) % selectMax;
					}
					if (canvas_.CheckKeyRepeat(0x40000))
					{
						motionTest_[motionTestSelect_] = (motionTest_[motionTestSelect_] + 1 + selectMax) % selectMax;
					}
					if (beforeIndex != motionTest_[motionTestSelect_])
					{
						comboChanged = true;
					}
				}
				Field field = fieldList_[motionTest_[0]];
				// Compared by reference: any other Field object triggers the rebuild.
				if (field_ == null || ((object)field_ != (object)field))
				{
					field_ = field;
					fieldResourceLoaded_ = false;
					fieldResourceFiles_.RemoveAllElements();
					// Marks every stage image the field's sebs use and queues those slots for Draw
					// to load.
					bool[] imageFlags = new bool[apdat_.stageImageFiles_.Length];
					{
						int[] usingSebList = field_.GetUsingSebList();
						for (int i = 0; i < usingSebList.Length; i++)
						{
							RegistLoadImage(apdat_.resStage_.seb[usingSebList[i]], apdat_.stageImageFiles_, imageFlags);
						}
					}
					for (int i = 0; i < imageFlags.Length; i++)
					{
						if (imageFlags[i] == false)
						{
							continue;
						}
						string fileName = apdat_.stageImageFiles_[i];
						fieldResourceFiles_.AddElement(new object[]{ new java.lang.JInteger(i), fileName });
					}
					pushFrame_ = 0;
					targetSky_ = null;
					targetGround_ = null;
					for (int creatureIndex = 0; creatureIndex < apdat_.creatureData_.Length; creatureIndex++)
					{
						CreatureData creature = apdat_.creatureData_[creatureIndex];
						if (creature == null)
						{
							continue;
						}
						// The continue after each match stops one creature from filling both
						// target roles.
						if (targetSky_ == null && creature.baseArea_ == 2)
						{
							Fighter target = new Fighter();
							target.Init(1, creature, 1, 100, false, 0);
							target.SetPosition(0f, 0f, 3000f);
							target.moveSpeedRevise_ = (creature.Check(2) ? 0 : target.GetBattleMoveSpeedRevise());
							target.speed_ = target.ReviseMoveSpeed(16f);
							// 対空標的
							targetSky_ = new FieldUnit();
							targetSky_.Init(2, target);
							continue;
						}
						if (targetGround_ == null && creature.baseArea_ == field.GetGroundArea())
						{
							Fighter target = new Fighter();
							target.Init(1, creature, 1, 100, false, 0);
							target.SetPosition(0f, 0f, 0f);
							target.moveSpeedRevise_ = (creature.Check(2) ? 0 : target.GetBattleMoveSpeedRevise());
							target.speed_ = target.ReviseMoveSpeed(16f);
							// 対地標的
							targetGround_ = new FieldUnit();
							targetGround_.Init(2, target);
							continue;
						}
					}
					viewport_.field_ = field_;
					viewport_.lightnings_ = new java.util.Vector();
					targetGroup_ = new FieldGroup();
					targetGroup_.Init(field_, null, 0);
					targetGroup_.SetUnit(targetSky_);
					targetGroup_.SetUnit(targetGround_);
					cameraDepthAdd_ = altitudeAdd_ = 0;
					// The landform is written to system save; a failing SaveSystem is ignored.
					apdat_.sysSave_.ints[12] = field_.landform_;
					try
					{
						apdat_.SaveSystem();
					}
					catch (Exception)
					{
					}
				}
				CreatureData creature2 = apdat_.creatureData_[creatureList_[motionTest_[1]][0]];
				// A new creature is detected by comparing the unit's creature data by reference.
				if (funit_ == null || ((object)funit_.fighter_.creature_ != (object)creature2))
				{
					funit_ = new FieldUnit();
					Fighter fighter = new Fighter();
					fighter.Init(1, creature2, 1, 100, false, 1);
					if (fighter.creature_.baseArea_ == 2)
					{
						fighter.SetPosition(0f, 0f, 3000f);
					}
					else
					{
						fighter.SetPosition(0f, 0f, 0f);
					}
					funit_.Init(2, fighter);
					group_ = new FieldGroup();
					group_.Init(field_, null, 1);
					group_.SetUnit(funit_);
					fighter.moveSpeedRevise_ = (creature2.Check(2) ? 0 : fighter.GetBattleMoveSpeedRevise());
					fighter.speed_ = fighter.ReviseMoveSpeed(16f);
					viewport_.Init(new FieldUnit[]{ funit_ }, 0, 0, 100, 100, true, -60f, 0f, funit_.fighter_.GetArea() == 2 ? 3000 : 0, 0);
					float posX = 0f;
					float posY = 0f;
					float posZ = 0f;
					// Air units start at height 2980, 20 below 3000.
					if (funit_.area_ == 2)
					{
						posZ = 3000f;
						posZ -= 20f;
					}
					fighter.SetPosition(posX, posY, posZ);
					// Shifts the fighter so its render rectangle is centered on x 0: rect[0] of
					// -10 and a width of 40 move it to x -10.
					int[] rect = fighter.GetRenderRect();
					fighter.SetPosition(posX - rect[0] - rect[2] / 2, posY, posZ);
					creatureResourceLoaded_ = false;
					creatureResourceFiles_.RemoveAllElements();
					bool[] imageFlags = new bool[apdat_.creatureImageFiles_.Length];
					// A creature with image_ set loads that one image; otherwise every image its
					// seb uses is queued.
					if (creature2.image_ != -1)
					{
						imageFlags[creature2.image_] = true;
					}
					else
					{
						RegistLoadImage(creature2.GetSeb(), apdat_.creatureImageFiles_, imageFlags);
					}
					for (int i = 0; i < imageFlags.Length; i++)
					{
						if (imageFlags[i] == false)
						{
							continue;
						}
						// An empty file name is replaced by the default creature image file for
						// that slot.
						string fileName = ((java.lang.StringEx.Length(apdat_.creatureImageFiles_[i]) == 0) ? apdat_.GetDefaultCreatureImageFile(i) : apdat_.creatureImageFiles_[i]);
						creatureResourceFiles_.AddElement(new object[]{ new java.lang.JInteger(i), fileName });
					}
					// A new creature restarts at pattern 0, target 0, with no action running and
					// all effects and bullets cleared.
					motionTest_[2] = 0;
					motionTest_[3] = 0;
					pushFrame_ = 0;
					executeAction_ = false;
					actionFrame_ = 0;
					cameraDepthAdd_ = altitudeAdd_ = 0;
					apdat_.ClearEffect3D();
					apdat_.ClearEffectObjects();
					apdat_.ClearVapour();
					apdat_.bullets_.RemoveAllElements();
					apdat_.sysSave_.ints[13] = creature2.id_;
					try
					{
						apdat_.SaveSystem();
					}
					catch (Exception)
					{
					}
				}
				targetNum = 1;
				if (0 <= motionTest_[2] && motionTest_[2] < creatureList_[motionTest_[1]][1])
				{
					CreatureData creature = apdat_.creatureData_[creatureList_[motionTest_[1]][0]];
					int[] actionData = creature.actionData_[motionTest_[2]];
					if (actionData[6] == 2)
					{
						if (actionData[7] == 1)
						{
							targetNum = 4;
							if (actionData[9] != -1)
							{
								targetNum = actionData[9];
							}
						}
						if (actionData[7] == 2 || actionData[7] == 3)
						{
							targetNum = 2;
						}
						if (actionData[7] == 4)
						{
							targetNum = 4;
						}
					}
				}
				// Caps the target index at the recomputed targetNum.
				motionTest_[3] = AppData.ClampMax(motionTest_[3], targetNum);
				if (comboChanged)
				{
					// A change of creature or pattern sends the target back to 0.
					if (motionTestSelect_ == 1 || motionTestSelect_ == 2)
					{
						motionTest_[3] = 0;
					}
				}
				// Actions run only once the creature images have loaded and the creature has
				// patterns.
				if ((creatureResourceLoaded_ && creatureList_[motionTest_[1]][1] > 0))
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						executeAction_ = true;
						actionFrame_ = 0;
						apdat_.ClearEffectObjects();
					}
				}
				// While held, key bits 32 and 4 move the camera by plus and minus 100 per frame,
				// 64 and 8 by 20, and 256 and 512 move depth by 20. When both keys of a pair are
				// held, the first one wins.
				if (canvas_.CheckKeyState(32))
				{
					altitudeAdd_ += 100;
				}
				else if (canvas_.CheckKeyState(4))
				{
					altitudeAdd_ -= 100;
				}
				if (canvas_.CheckKeyState(64))
				{
					altitudeAdd_ += 20;
				}
				else if (canvas_.CheckKeyState(8))
				{
					altitudeAdd_ -= 20;
				}
				if (canvas_.CheckKeyState(256))
				{
					cameraDepthAdd_ += 20;
				}
				else if (canvas_.CheckKeyState(512))
				{
					cameraDepthAdd_ -= 20;
				}
				viewport_.BeginUpdate();
				apdat_.UpdateEffect();
				apdat_.UpdateEffect3D();
				apdat_.UpdateEffectObjects();
				apdat_.UpdateVapour();
				field.BlinkStarlitSky();
				// Bullets live 40 frames and are then set to state 4.
				for (int bulletIndex = 0; bulletIndex < apdat_.bullets_.Size(); bulletIndex++)
				{
					Bullet bullet = (Bullet)apdat_.bullets_.ElementAt(bulletIndex);
					bullet.Update();
					bullet.Move();
					if (bullet.frame_ >= 40)
					{
						bullet.ChangeState(4);
					}
				}
				// Removes state 4 bullets from the end so removal does not shift entries still to
				// be checked.
				for (int bulletIndex = apdat_.bullets_.Size() - 1; bulletIndex >= 0; bulletIndex--)
				{
					Bullet bullet = (Bullet)apdat_.bullets_.ElementAt(bulletIndex);
					if (bullet.state_ == 4)
					{
						apdat_.bullets_.RemoveElementAt(bulletIndex);
					}
				}
				if ((funit_ != null && creatureResourceLoaded_ && group_ != null))
				{
					Fighter fighter = funit_.fighter_;
					// The camera and its look-at point move by the fighter's x step, so the unit
					// stays in view.
					float posX = fighter.x_;
					fighter.UpdateUpDown();
					fighter.Update();
					if (fighter.IsVapour())
					{
						fighter.AddVapour();
					}
					float velX = fighter.x_ - posX;
					viewport_.camera_[0] += velX;
					viewport_.cameraAt_[0] += velX;
					if (executeAction_ == true)
					{
						int scriptIndex = motionTest_[2];
						int[] actionData = fighter.creature_.actionData_[scriptIndex];
						// targets has motionTest_[3] + 1 slots, all set to the sky target.
						FieldUnit[] targets = new FieldUnit[motionTest_[3] + 1];
						for (int i = 0; i < targets.Length; i++)
						{
							targets[i] = targetSky_;
						}
						if (executeAction_)
						{
							bool finish = false;
							// An actionData[0] of -1 finishes at once. Otherwise the script is
							// built on frame 0 and run each frame until ExecuteShotScript returns
							// true.
							if (actionData[0] == -1)
							{
								finish = true;
							}
							else
							{
								if (actionFrame_ == 0)
								{
									fighter.MakeShotScript(targets, null, null, actionData);
								}
								finish = fighter.ExecuteShotScript(null, null, actionData, actionFrame_);
							}
							if (finish)
							{
								executeAction_ = false;
								actionFrame_ = 0;
							}
							else
							{
								actionFrame_++;
							}
						}
					}
				}
				viewport_.EndUpdate();
				if (apdat_.IsPushSoftLabel(3))
				{
					state_ = STATE_MAIN;
				}
				// th_ is set before Start, so Draw and Update see the thread as running right
				// away.
				if (canvas_.CheckKeyPulse(2048))
				{
					th_ = new java.lang.JThread(this);
					thMode_ = THMODE_UPDATE;
					th_.Start();
					return true;
				}
				break;
			}

			case STATE_CHARALIST:
			{
				if (apdat_.IsPushSoftLabel(3))
				{
					state_ = STATE_MAIN;
				}
				break;
			}

			case STATE_SOUNDTEST:
			{
				// A playing sound from group 1 or 2 is stopped. Otherwise the sound is played as
				// BGM, a jingle or a sound effect by its group, using its index in
				// resSound_.sound; pressing on playing music plays it again.
				if (canvas_.CheckKeyPulse(1048576))
				{
					SoundBase sound = sounds_[selects_[1]][selects_[0]];
					if (sound.GetState() == 2 && selects_[1] != 0)
					{
						SoundPlayer.GetInstance().Stop(sound);
					}
					else
					{
						if (selects_[1] == 0)
						{
							apdat_.PlayBgm(apdat_.resSound_.sound.ToList().IndexOf(sound));
						}
						else if (selects_[1] == 1)
						{
							apdat_.PlayJingle(apdat_.resSound_.sound.ToList().IndexOf(sound), 20);
						}
						else if (selects_[1] == 2)
						{
							apdat_.PlaySe(apdat_.resSound_.sound.ToList().IndexOf(sound));
						}
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					state_ = STATE_MAIN;
				}
				break;
			}

			case STATE_CAMPAIGN:
			{
				// Same wrap and scroll rules as the main list, over the campaign count.
				if (canvas_.CheckKeyRepeat(0x20000))
				{
					select_ = (select_ - 1 + campaings_.Count) % campaings_.Count;
				}
				if (canvas_.CheckKeyRepeat(0x80000))
				{
					select_ = (select_ + 1 + campaings_.Count) % campaings_.Count;
				}
				int visibleNum = GetScrollShowMax();
				if (select_ >= scrollValue_ + visibleNum)
				{
					scrollValue_ = select_ - (visibleNum - 1);
				}
				if (select_ < scrollValue_)
				{
					scrollValue_ = select_;
				}
				while (scrollValue_ > 0 && campaings_.Count < (scrollValue_ + visibleNum))
				{
					scrollValue_--;
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					scrollValue_ = 0;
					select_ = 0;
					state_ = STATE_MAIN;
				}
				break;
			}

			case STATE_ATLAS:
			{
				ImageAtlasManager manager = ImageAtlasManager.GetInstance();
				// Stepping needs at least one atlas, since the count is the modulus.
				if (manager.GetAtlasCount() > 0)
				{
					if (canvas_.CheckKeyRepeat(0x10000))
					{
						atlasIndex_ = (atlasIndex_ - 1 + manager.GetAtlasCount()) % manager.GetAtlasCount();
					}
					if (canvas_.CheckKeyRepeat(0x40000))
					{
						atlasIndex_ = (atlasIndex_ + 1 + manager.GetAtlasCount()) % manager.GetAtlasCount();
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					state_ = STATE_MAIN;
				}
				break;
			}

			case STATE_NEWS:
			{
				// Pushes one news form per Update and moves on, so each news item shows after the
				// previous form returns; past the last one the screen goes back to the main list.
				if (newsIndex_ < apdat_.newsTexts_.Length)
				{
					base.Push(SubForm.MakeNews(newsIndex_, null));
					newsIndex_++;
					return true;
				}
				else
				{
					state_ = STATE_MAIN;
				}
				break;
			}

			case STATE_RANDOM_EVENT:
			{
				CommandBox commandBox = CommandBox.GetInstance();
				if (canvas_.CheckKeyRepeat(0x10000))
				{
					randomEventIndex_ = (randomEventIndex_ - 1 + randomEvents_.Count) % randomEvents_.Count;
				}
				if (canvas_.CheckKeyRepeat(0x40000))
				{
					randomEventIndex_ = (randomEventIndex_ + 1 + randomEvents_.Count) % randomEvents_.Count;
				}
				RandomEventData randomEvent = apdat_.randomEventData_[((int)randomEvents_[randomEventIndex_])];
				// Takes the first comment, or the second when the first is empty.
				string message = "";
				if (message.Length == 0 && 0 < randomEvent.comments_.Length)
				{
					message = randomEvent.comments_[0];
				}
				if (message.Length == 0 && 1 < randomEvent.comments_.Length)
				{
					message = randomEvent.comments_[1];
				}
				// String comparison by value: the CommandBox is rebuilt only when the text
				// changes.
				if (message != randomEventMessage_)
				{
					randomEventMessage_ = message;
					commandBox.ClearMessage();
					commandBox.AddScriptMessage(message);
				}
				commandBox.Update(false);
				if (apdat_.IsPushSoftLabel(3))
				{
					state_ = STATE_MAIN;
				}
				break;
			}

			case STATE_ENCHANT:
			{
				CommandBox commandBox3 = CommandBox.GetInstance();
				if (canvas_.CheckKeyRepeat(0x10000))
				{
					enchantIndex_ = (enchantIndex_ - 1 + enchants_.Length) % enchants_.Length;
				}
				if (canvas_.CheckKeyRepeat(0x40000))
				{
					enchantIndex_ = (enchantIndex_ + 1 + enchants_.Length) % enchants_.Length;
				}
				SkillData enchant = enchants_[enchantIndex_];
				// Refills the box only when the index changes, adding the use, enchant, potence
				// and lost texts in that order and skipping any that are null.
				if (oldEnchantIndex_ != enchantIndex_)
				{
					oldEnchantIndex_ = enchantIndex_;
					commandBox3.ClearMessage();
					if (enchant.textUse_ != null)
					{
						string[] text = enchant.textUse_;
						foreach (string message2 in text)
						{
							commandBox3.AddScriptMessage(message2);
						}
					}
					if (enchant.textEnchant_ != null)
					{
						string[] text = enchant.textEnchant_;
						foreach (string message2 in text)
						{
							commandBox3.AddScriptMessage(message2);
						}
					}
					if (enchant.textEnchantPotence_ != null)
					{
						string[] text = enchant.textEnchantPotence_;
						foreach (string message2 in text)
						{
							commandBox3.AddScriptMessage(message2);
						}
					}
					if (enchant.textEnchantLost_ != null)
					{
						string[] text = enchant.textEnchantLost_;
						foreach (string message2 in text)
						{
							commandBox3.AddScriptMessage(message2);
						}
					}
				}
				commandBox3.Update(false);
				if (apdat_.IsPushSoftLabel(3))
				{
					state_ = STATE_MAIN;
				}
				break;
			}

			case STATE_IMAGE:
			{
				CommandBox commandBox4 = CommandBox.GetInstance();
				if (canvas_.CheckKeyRepeat(0x20000))
				{
					imageSelect_ = (imageSelect_ - 1 + 3) % 3;
				}
				if (canvas_.CheckKeyRepeat(0x80000))
				{
					imageSelect_ = (imageSelect_ + 1 + 3) % 3;
				}
				if (imageSelect_ == 0)
				{
					if (canvas_.CheckKeyRepeat(0x10000))
					{
						imageIndex_ = (imageIndex_ - 1 + imageList_.Count) % imageList_.Count;
					}
					if (canvas_.CheckKeyRepeat(0x40000))
					{
						imageIndex_ = (imageIndex_ + 1 + imageList_.Count) % imageList_.Count;
					}
				}
				else if (imageSelect_ == 1)
				{
					if (canvas_.CheckKeyRepeat(0x10000))
					{
						fukiIndex_ = (fukiIndex_ - 1 + fukiList_.Count) % fukiList_.Count;
					}
					if (canvas_.CheckKeyRepeat(0x40000))
					{
						fukiIndex_ = (fukiIndex_ + 1 + fukiList_.Count) % fukiList_.Count;
					}
				}
				else if (imageSelect_ == 2)
				{
					if (canvas_.CheckKeyRepeat(0x10000))
					{
						fukiIndexV_ = (fukiIndexV_ - 1 + fukiListV_.Count) % fukiListV_.Count;
					}
					if (canvas_.CheckKeyRepeat(0x40000))
					{
						fukiIndexV_ = (fukiIndexV_ + 1 + fukiListV_.Count) % fukiListV_.Count;
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					state_ = STATE_MAIN;
				}
				break;
			}

			case STATE_MESSAGE:
			{
				CommandBox commandBox2 = CommandBox.GetInstance();
				if (canvas_.CheckKeyRepeat(0x10000))
				{
					messageIndex_ = (messageIndex_ - 1 + MESSAGES.Length) % MESSAGES.Length;
				}
				if (canvas_.CheckKeyRepeat(0x40000))
				{
					messageIndex_ = (messageIndex_ + 1 + MESSAGES.Length) % MESSAGES.Length;
				}
				string message = MESSAGES[messageIndex_];
				// The index check stops the box from being refilled every frame.
				if (messageIndex_ != oldMessageIndex_)
				{
					oldMessageIndex_ = messageIndex_;
					commandBox2.ClearMessage();
					commandBox2.AddScriptMessage(message);
				}
				commandBox2.Update(false);
				if (apdat_.IsPushSoftLabel(3))
				{
					state_ = STATE_MAIN;
				}
				break;
			}

			case STATE_NOTICE:
			{
				if (canvas_.CheckKeyRepeat(0x10000))
				{
					noticeIndex_ = (noticeIndex_ - 1 + NOTICES.Length) % NOTICES.Length;
				}
				if (canvas_.CheckKeyRepeat(0x40000))
				{
					noticeIndex_ = (noticeIndex_ + 1 + NOTICES.Length) % NOTICES.Length;
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					state_ = STATE_MAIN;
				}
				break;
			}
			}
			return true;
		}

		public override bool Resume()
		{
			// Only defers to the base class.
			base.Resume();
			return true;
		}

		public override bool Finish()
		{
			base.Finish();
			// ﾎﾟｯﾌﾟｱｯﾌﾟﾒｯｾｰｼﾞ削除
			apdat_.ClearPopupMessages();
			// The guest is applied only when save_.ints[64] differs from its value at Init.
			if (beginGuestChara_ != apdat_.save_.ints[64])
			{
				apdat_.SetGuestChara(apdat_.save_.ints[64], true);
			}
			// 最後に起動した時刻を初期化
			apdat_.save_.lngs[14] = AppData.GetTimeMillis();
			return true;
		}

		public override bool CheckMainWindow()
		{
			return false;
		}

		private void ShowText(string str)
		{
			// The text stays at the bottom of the main list for 20 frames.
			text_ = str;
			wait_ = 20;
		}

		//	Runnable
		public void Run()
		{
			// Worker body started by the motion viewer. In THMODE_UPDATE it re-reads the creature
			// data of the viewed unit and both targets from apdat_.creatureData_ by id, so they
			// point at the current entries. An exception goes to thErr_ for Update to show.
			// finally clears reload_ and th_, which ends the busy banner and frees Update.
			try
			{
				if (thMode_ == THMODE_UPDATE)
				{
					if (funit_ != null)
					{
						funit_.fighter_.creature_ = apdat_.creatureData_[funit_.fighter_.creature_.id_];
					}
					if (targetGround_ != null)
					{
						targetGround_.fighter_.creature_ = apdat_.creatureData_[targetGround_.fighter_.creature_.id_];
					}
					if (targetSky_ != null)
					{
						targetSky_.fighter_.creature_ = apdat_.creatureData_[targetSky_.fighter_.creature_.id_];
					}
				}
			}
			catch (Exception e)
			{
				thErr_ = e;
			}
			finally
			{
				reload_ = false;
				th_ = null;
			}
		}

		private void DrawScroll(kairo.unity.ui.Graphics g, int num, int showMax, int expand, int selectValueType)
		{
			// Registers a 3 px wide touch strip 8 px from the right edge, nearly full height, with
			// type 0x40000 so dragging writes scrollValue_; num, showMax and selectValueType go
			// with it as options.
			surface.GameView.AddTouch(g, (byte)14, view_.GetGameWidth() - 10 + 2, 1, 3, view_.GetGameHeight() - 2, 0x40000, kairo.unity.surface.TouchOption.Create(new int[]{ num, showMax, selectValueType }));
		}

		private int GetScrollShowMax()
		{
			// (height - 28) / 14 rows, for 14 px rows below the top margin and above the bottom
			// text line; a height of 320 gives 20.
			return (view_.GetGameHeight() - 10 - 14 - 6 + 2) / 14;
		}

		public override int GetTouchValue(int type, int index)
		{
			// Only the high 16 bits pick the target, so 0x20000 | 7 reads select_ like 0x20000;
			// types not listed go to the base class.
			type = (int)(type & 0xFFFF0000);
			switch (type)
			{
			case 0x20000:
				if ((int)state_ == STATE_IMAGE)
				{
					return imageSelect_;
				}
				return select_;
			case 0xc0000:
				return select2_;
			case 0x40000:
				return scrollValue_;
			case 0xf0000:
				// Packs the sound cursor the same way the sound test touches were packed, index
				// first and group second.
				return BitUtil.Join((sbyte)selects_[0], (sbyte)selects_[1]);
			default:
				return base.GetTouchValue(type, index);
			}
		}

		public override void SetTouchValue(int type, int value)
		{
			// Mirrors GetTouchValue: the same high-bit types write select_ or imageSelect_,
			// select2_, scrollValue_ or selects_.
			type = (int)(type & 0xFFFF0000);
			switch (type)
			{
			case 0x20000:
				if ((int)state_ == STATE_IMAGE)
				{
					imageSelect_ = value;
				}
				else
				{
					select_ = value;
				}
				break;
			case 0xc0000:
				select2_ = value;
				break;
			case 0x40000:
				scrollValue_ = value;
				break;
			case 0xf0000:
				// Splits the packed value back into sound index [0] and group [1].
				selects_[0] = BitUtil.Split((short)value)[0];
				selects_[1] = BitUtil.Split((short)value)[1];
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}
	}

}
