/*
 * Builds and fills the one shared AppData: it reads the tab-separated tables in the "data"
 * archive, derives lookup tables from them, resets or restores per-game state, and prepares
 * resource holders. It also runs scripts that can stop partway and resume later. LoadTables must
 * run first, because NewGame, MakeItems, MakeCheckScriptData and LoadTablesState all walk
 * itemData_ or the tables that GetDataList returns. NewGame first resets every table row through
 * NewGameTables and then builds a fresh save. LoadTablesState instead overlays saved per-row state
 * taken from save_.bins. The Clamp helpers bound values for the rest of the class.
 */
namespace main
{
	using System;
	using System.Collections.Generic;
	using kairo.unity.ui;
	using kairo.unity.util;
	using data;

	/// <summary>
	/// ゲームデータのクラス (インスタンスと共有データ)
	/// </summary>
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// 唯一のインスタンス
		/// </summary>
		private static AppData instance_;

		/// <summary>
		/// リソース
		/// </summary>
		public ResourceManager resField_;
		public ResourceManager resEffect_;
		public ResourceManager resBullet_;
		/// <summary>
		/// 弾の当たり領域 [seb][領域][x,y,w,h]
		/// </summary>
		public int[][][] resBulletDomains_;

		/// <summary>
		/// Zオーダ描画の5つのリストを用意する
		/// </summary>
		public AppData()
		{
			// Each of the five z-order layers starts with a count, an empty row array and an empty
			// depth array; the gameObjectArguments_ slots are left null here.
			gameObjectSize_ = new int[5];
			gameObjects_ = new int[5][][];
			gameObjectArguments_ = new FastVector[5];
			for (int i = 0; i < gameObjects_.Length; i++)
			{
				gameObjects_[i] = new int[0][];
			}
			gameObjectDepth_ = new long[0];
		}

		/// <summary>
		/// インスタンスの取得 (初回に生成する)
		/// </summary>
		public static AppData GetInstance()
		{
			// The first call creates the instance, and every later call returns that same object,
			// so all partial files of AppData share one state.
			if (instance_ == null)
			{
				instance_ = new AppData();
			}
			return instance_;
		}

		/// <summary>
		/// データテーブルを res/data/&lt;クラス名&gt;.txt から読み込む (1行1件、タブ区切り)
		/// </summary>
		public void LoadTables()
		{
			// The archive is opened once for every table and is closed in the finally block, even
			// when a row constructor throws partway through.
			JarInflater jar = new JarInflater("data");
			try
			{
				// Each table is read in file row order, passed through AdjustDataList with its own
				// table number, and then cast back to its array type.
				characters_ = (Character[])AdjustDataList(ReadTable(jar, "Character", s => new Character(s)), 0);
				eventData_ = (EventData[])AdjustDataList(ReadTable(jar, "EventData", s => new EventData(s)), 2);
				airplaneData_ = (AirplaneData[])AdjustDataList(ReadTable(jar, "AirplaneData", s => new AirplaneData(s)), 3);
				partsData_ = (PartsData[])AdjustDataList(ReadTable(jar, "PartsData", s => new PartsData(s)), 4);
				creatureData_ = (CreatureData[])AdjustDataList(ReadTable(jar, "CreatureData", s => new CreatureData(s)), 5);
				skillData_ = (SkillData[])AdjustDataList(ReadTable(jar, "SkillData", s => new SkillData(s)), 6);
				partsCategoryData_ = (PartsCategoryData[])AdjustDataList(ReadTable(jar, "PartsCategoryData", s => new PartsCategoryData(s)), 7);
				areaData_ = (AreaData[])AdjustDataList(ReadTable(jar, "AreaData", s => new AreaData(s)), 8);
				// The challenge area is looked up again in the new table (a new game from the title reloads it).
				challengeArea_ = null;
				effectData_ = (EffectData[])AdjustDataList(ReadTable(jar, "EffectData", s => new EffectData(s)), 9);
				questData_ = (QuestData[])AdjustDataList(ReadTable(jar, "QuestData", s => new QuestData(s)), 10);
				specialEffectData_ = (SpecialEffectData[])AdjustDataList(ReadTable(jar, "SpecialEffectData", s => new SpecialEffectData(s)), 11);
				randomEventData_ = (RandomEventData[])AdjustDataList(ReadTable(jar, "RandomEventData", s => new RandomEventData(s)), 12);
				itemData_ = (ItemData[])AdjustDataList(ReadTable(jar, "ItemData", s => new ItemData(s)), 13);
				mapEventData_ = (MapEventData[])AdjustDataList(ReadTable(jar, "MapEventData", s => new MapEventData(s)), 14);
				floorData_ = (FloorData[])AdjustDataList(ReadTable(jar, "FloorData", s => new FloorData(s)), 16);
				townData_ = (TownData[])AdjustDataList(ReadTable(jar, "TownData", s => new TownData(s)), 17);
				decorationData_ = (DecorationData[])AdjustDataList(ReadTable(jar, "DecorationData", s => new DecorationData(s)), 18);
				residentTalkData_ = (ResidentTalkData[])AdjustDataList(ReadTable(jar, "ResidentTalkData", s => new ResidentTalkData(s)), 19);
				stageData_ = (StageData[])AdjustDataList(ReadTable(jar, "StageData", s => new StageData(s)), 20);
				photoBonusData_ = (PhotoBonusData[])AdjustDataList(ReadTable(jar, "PhotoBonusData", s => new PhotoBonusData(s)), 21);
				wappenData_ = (WappenData[])AdjustDataList(ReadTable(jar, "WappenData", s => new WappenData(s)), 22);
				campaignData_ = (CampaignData[])AdjustDataList(ReadTable(jar, "CampaignData", s => new CampaignData(s)), 23);
				lotData_ = (LotData[])AdjustDataList(ReadTable(jar, "LotData", s => new LotData(s)), 24);
				// TrialData skips AdjustDataList, so its array stays in plain row order, like the
				// row-numbered tables below.
				trialData_ = ReadTable(jar, "TrialData", s => new TrialData(s));
				gameData_ = (GameData[])AdjustDataList(ReadTable(jar, "GameData", s => new GameData(s)), 26);
				// 以下は行番号が ID になる
				jobData_ = ReadTable(jar, "JobData", s => new JobData(s));
				trainingData_ = ReadTable(jar, "TrainingData", s => new TrainingData(s));
				// ReadNumberedTable hands the row index to the constructor, so these rows learn
				// their own ID from their position in the file.
				attributeData_ = ReadNumberedTable(jar, "AttributeData", (i, s) => new AttributeData(i, s));
				bulletData_ = ReadNumberedTable(jar, "BulletData", (i, s) => new BulletData(i, s));
				technologyData_ = ReadNumberedTable(jar, "TechnologyData", (i, s) => new TechnologyData(i, s));
				// 文章の表 (行番号が番号)
				talks_ = ReadRows(jar, "Talk");
				eventMsgs_ = ReadRows(jar, "EventMessage");
				manualTexts_ = ReadRows(jar, "Manual");
				// ニュース: 種類, ページ... / エンブレム: 画像, 画像ごとの名前...
				string[] news = ReadRows(jar, "News");
				newsTypes_ = new int[news.Length];
				newsTexts_ = new string[news.Length];
				for (int i = 0; i < news.Length; i++)
				{
					int tab = news[i].IndexOf('\t');
					newsTypes_[i] = int.Parse(news[i].Substring(0, tab));
					newsTexts_[i] = news[i].Substring(tab + 1);
				}
				teamRatingData_ = ReadTable(jar, "TeamRatingData", s => Util.GetIntArray(s));
				emblemData_ = ReadTable(jar, "EmblemData", s =>
				{
					// The first column is an int array of images, and every remaining column
					// becomes one name in imgNames_.
					string[] cols = s.Split('\t');
					return new EmblemData { images_ = Util.GetIntArray(cols[0]), imgNames_ = cols[1..] };
				});
			}
			finally
			{
				jar.Close();
			}

			// アイテムのカテゴリ別テーブル
			int categories = 0;
			for (int i = 0; i < itemData_.Length; i++)
			{
				if (itemData_[i] != null) categories = Math.Max(categories, itemData_[i].category_ + 1);
			}
			List<ItemData>[] table = new List<ItemData>[categories];
			for (int i = 0; i < categories; i++) table[i] = new List<ItemData>();
			for (int i = 0; i < itemData_.Length; i++)
			{
				if (itemData_[i] != null) table[itemData_[i].category_].Add(itemData_[i]);
			}
			itemDataTable_ = new ItemData[categories][];
			for (int i = 0; i < categories; i++) itemDataTable_[i] = table[i].ToArray();

			// 地形ごとの地区 (基本の地形で分ける)
			landformAreas_ = new AreaData[AreaData.LANDFORMNAMES.Length][];
			// Each landform index gets the non-null areas whose baseLandform_ equals it; a
			// landform with no areas gets an empty array.
			for (int i = 0; i < landformAreas_.Length; i++) landformAreas_[i] = Array.FindAll(areaData_, a => a != null && a.baseLandform_ == i);

			// 部屋に現れる住人 (会話を持つ住人): 歩くのは全員、座るのは座る動きを持つ者 (SetSeatChara)
			List<int> sit = new List<int>();
			List<int> walk = new List<int>();
			foreach (Character c in characters_)
			{
				if (c == null || c.type_ != Character.TYPE_RESIDENT || c.talk_ == -1 || !c.isRoomAppearance_) continue;
				walk.Add(c.id_);
				if (c.motions_[0] != 0) sit.Add(c.id_);
			}
			sitResidents_ = sit.ToArray();
			walkResidents_ = walk.ToArray();
		}

		/// <summary>
		/// 新しいゲームの状態にする (テーブル、セーブデータ、所持品、格納庫)
		/// </summary>
		public void NewGame()
		{
			NewGameTables();
			// The save is rebuilt from the default arrays, so nothing from a previous game
			// survives.
			save_ = new SecureProperty(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
			// ゲームを始めた時刻 (lngs[13])。プレイ時間はここから数える (lngs[14])
			save_.lngs[13] = GetTimeMillis();
			save_.lngs[14] = save_.lngs[13];
			// Both report periods hold income and expense rows of REPORT_NUM zeroed entries.
			recordReports_ = new long[2][][];
			for (int i = 0; i < recordReports_.Length; i++)
			{
				recordReports_[i] = new long[2][];
				for (int j = 0; j < recordReports_[i].Length; j++) recordReports_[i][j] = new long[REPORT_NUM];
			}
			// There is one counter per event row, so this must follow LoadTables.
			eventNum_ = new int[eventData_.Length];
			airplanes_ = new java.util.Vector();
			salvageAirplanes_ = new java.util.Vector();
			trunkAirplanes_ = new java.util.Vector();
			parts_ = new java.util.Vector();
			members_ = new java.util.Vector();
			pupilList_ = new java.util.Vector();
			recruitRun_ = false;
			// No player id on the server, no service flags or medals, no arena logs yet.
			system.KairoService.GetInstance().ReadGame(null);
			arenaLog_ = new List<game.ArenaLog>[] { new List<game.ArenaLog>(), new List<game.ArenaLog>() };
			questList_ = new java.util.Vector();
			delayEvents_ = new java.util.Vector();
			hangar_ = new game.room.Hangar();
			popupScriptBuffer_ = new java.util.Vector();
			shopGoods_ = new java.util.Vector();
			checkScriptWait_ = 0;
			checkScriptIndex_ = new int[CHECK_SCRIPT_TIMINGS];
			// MakeItems needs itemData_, and MakeCheckScriptData reads the tables that
			// NewGameTables has just reset, so these two calls come last.
			MakeItems();
			MakeCheckScriptData();
		}

		/// <summary>
		/// 収支レポートの項目数 (recordReports_[期間][収入・支出][項目])
		/// </summary>
		public const int REPORT_NUM = 16;

		/// <summary>
		/// 発見チェックのタイミングの数 (checkScriptIndex_ の長さ)
		/// </summary>
		public const int CHECK_SCRIPT_TIMINGS = 7;

		/// <summary>
		/// 発見チェックするデータをタイミングごとにまとめる (checkScriptData_[タイミング])
		/// </summary>
		public void MakeCheckScriptData()
		{
			List<BaseData>[] lists = new List<BaseData>[CHECK_SCRIPT_TIMINGS];
			for (int i = 0; i < lists.Length; i++) lists[i] = new List<BaseData>();
			// Each GetDataList entry holds a BaseData[] in slot 0. Rows with timing 0, or timing
			// CHECK_SCRIPT_TIMINGS and above, are never collected. For example, timing 3 goes to
			// checkScriptData_[3].
			object[][] dataList = GetDataList();
			for (int i = 0; i < dataList.Length; i++)
			{
				foreach (BaseData data in (BaseData[])dataList[i][0])
				{
					if (data != null && data.GetTiming() > 0 && data.GetTiming() < lists.Length) lists[data.GetTiming()].Add(data);
				}
			}
			checkScriptData_ = new BaseData[lists.Length][];
			for (int i = 0; i < lists.Length; i++) checkScriptData_[i] = lists[i].ToArray();
		}

		/// <summary>
		/// 所持アイテムの表: アイテムデータと品質の組ごとに一つ (items_, itemTable_, itemIndexTable_)
		/// </summary>
		private void MakeItems()
		{
			List<game.Item> items = new List<game.Item>();
			// Item ids equal their index in items_. With QUALITY_MAX 2, item row 0 gets ids 0, 1
			// and 2, and the next non-null row gets 3 to 5. Null item rows leave null entries and
			// use no ids.
			itemTable_ = new game.Item[itemData_.Length][];
			itemIndexTable_ = new int[itemData_.Length][];
			for (int i = 0; i < itemData_.Length; i++)
			{
				if (itemData_[i] == null) continue;
				itemTable_[i] = new game.Item[game.Item.QUALITY_MAX + 1];
				itemIndexTable_[i] = new int[game.Item.QUALITY_MAX + 1];
				for (int q = 0; q <= game.Item.QUALITY_MAX; q++)
				{
					game.Item item = new game.Item(itemData_[i]);
					item.quality_ = q;
					item.id_ = items.Count;
					itemTable_[i][q] = item;
					itemIndexTable_[i][q] = items.Count;
					items.Add(item);
				}
			}
			items_ = items.ToArray();
		}

		/// <summary>
		/// 全データテーブルを新しいゲームの状態にする
		/// </summary>
		public void NewGameTables()
		{
			// This calls NewGame on every non-null row of every table; null rows are skipped.
			object[][] dataList = GetDataList();
			for (int i = 0; i < dataList.Length; i++)
			{
				BaseData[] datas = (BaseData[])dataList[i][0];
				for (int j = 0; j < datas.Length; j++)
				{
					if (datas[j] != null) datas[j].NewGame();
				}
			}
		}

		/// <summary>
		/// データテーブルの状態をセーブデータから戻す (OnSaveGame の対になる)
		/// </summary>
		public void LoadTablesState()
		{
			object[][] dataList = GetDataList();
			for (int i = 0; i < dataList.Length; i++)
			{
				BaseData[] datas = (BaseData[])dataList[i][0];
				// Slot 1 of each entry is that table's index into save_.bins, and -1 means the
				// table is not saved. Empty or missing blobs leave the rows as they are.
				int savei = ((java.lang.JInteger)dataList[i][1]).IntValue();
				if (savei == -1 || datas == null || save_.bins[savei] == null || save_.bins[savei].Length == 0) continue;
				java.io.ByteArrayInputStream bi = new java.io.ByteArrayInputStream(save_.bins[savei]);
				// Blob layout: a short entry count, then for each entry a short row index, an int
				// length and that many bytes.
				int count = StreamUtil.ReadShort(bi);
				for (int k = 0; k < count; k++)
				{
					int j = StreamUtil.ReadShort(bi);
					// The entry bytes are read even when the row is skipped, so the stream stays
					// aligned for the next entry.
					byte[] entry = StreamUtil.ReadBytes(bi, StreamUtil.ReadInt(bi));
					// 今のテーブルに無い番号の記録は読み飛ばす
					if (j < datas.Length && datas[j] != null)
					{
						datas[j].Deserialize(new java.io.ByteArrayInputStream(entry));
					}
				}
			}
		}

		/// <summary>
		/// A missing file gives an empty array. Lines are split on \n with a trailing \r removed,
		/// and empty lines are dropped, so a blank line shifts the row numbers of all later rows.
		/// </summary>
		private static string[] ReadRows(JarInflater jar, string name)
		{
			byte[] bytes = jar.GetData(name + ".txt");
			if (bytes == null)
			{
				return new string[0];
			}
			List<string> rows = new List<string>();
			foreach (string line in System.Text.Encoding.UTF8.GetString(bytes).Split('\n'))
			{
				string row = line.TrimEnd('\r');
				if (row.Length > 0) rows.Add(row);
			}
			return rows.ToArray();
		}

		private static T[] ReadTable<T>(JarInflater jar, string name, Func<string, T> make)
		{
			// This reuses the numbered reader and throws the row index away.
			return ReadNumberedTable(jar, name, (i, s) => make(s));
		}

		private static T[] ReadNumberedTable<T>(JarInflater jar, string name, Func<int, string, T> make)
		{
			string[] rows = ReadRows(jar, name);
			T[] list = new T[rows.Length];
			for (int i = 0; i < rows.Length; i++)
			{
				list[i] = make(i, rows[i]);
			}
			return list;
		}

		/// <summary>
		/// システムデータ (記録 0 の 0 番) を読む。無ければ初期状態
		/// </summary>
		public void LoadSystem()
		{
			// 設定の初期値 (MyFormBase.GetSetting): BGM は ON、画面の向きは固定しない
			int[] ints = new int[64];
			ints[45] = 1;
			ints[48] = -1;
			// The save holds 64 ints, 8 longs, 16 strings and 4 byte arrays. The strings are set
			// to empty so that readers never see null before a record is loaded.
			sysSave_ = new SecureProperty(null, ints, new long[8], new string[16], new byte[4][]);
			for (int i = 0; i < sysSave_.strs.Length; i++) sysSave_.strs[i] = string.Empty;
			try
			{
				// If record 0/0 is missing, the defaults above stay in place; any other exception
				// propagates to the caller.
				sysSave_.Load(kairo.unity.io.RecordStore.ReadRecord(0, 0));
			}
			catch (System.IO.FileNotFoundException)
			{
				// 初回起動
			}
		}

		private static ResourceManager NewResource()
		{
			// Every resource set is built from null sources.
			return new ResourceManager(null, null, null, null, null, null, null);
		}

		/// <summary>
		/// リソースを用意する (絵と音はプレースホルダ)
		/// </summary>
		public void LoadResources()
		{
			resCom_ = NewResource();
			resGame_ = NewResource();
			resBattle_ = NewResource();
			resStage_ = NewResource();
			resHangar_ = NewResource();
			resSound_ = NewResource();
			resRunway_ = NewResource();
			resResult_ = NewResource();
			resPub_ = NewResource();
			resDeco_ = NewResource();
			resMapChip_ = NewResource();
			resParts_ = NewResource();
			resAirplane_ = NewResource();
			resResident_ = NewResource();
			resLottery_ = NewResource();
			resConnect_ = NewResource();
			resBody_ = NewResource();
			resHead_ = NewResource();
			resCreature_ = NewResource();
			resBilling_ = NewResource();
			resField_ = NewResource();
			resEffect_ = NewResource();
			resBullet_ = NewResource();
			// Each bullet sprite gets an empty hit-domain list rather than null.
			resBulletDomains_ = new int[resBullet_.seb.Length][][];
			for (int i = 0; i < resBulletDomains_.Length; i++) resBulletDomains_[i] = new int[0][];
			// 機体・生物の形状はスプライト (seb) ごとに一つ: ファイル名 "" は既定のファイル
			airplaneShapeFiles_ = new string[resAirplane_.seb.Length];
			creatureShapeFiles_ = new string[resCreature_.seb.Length];
			System.Array.Fill(airplaneShapeFiles_, "");
			System.Array.Fill(creatureShapeFiles_, "");
			// Shape caches start null, one slot per file name.
			airplaneShape_ = new ShapeData[airplaneShapeFiles_.Length];
			creatureShape_ = new ShapeData[creatureShapeFiles_.Length];
			// 生物の絵は画像ごとに一つ: ファイル名 "" は既定のファイル
			creatureImageFiles_ = new string[resCreature_.img.Length];
			System.Array.Fill(creatureImageFiles_, "");
			creatureImages_ = new Image[creatureImageFiles_.Length];
		}

		/// <summary>
		/// スクリプトの遅延命令 (6: 待ちフレーム数[, ゲーム内の時]): 残りの行を遅延イベントにする
		/// </summary>
		public const int SCRIPT_DELAY = 6;

		/// <summary>
		/// スクリプトを指定行から実行する。遅延命令があれば、その次の行からを遅延イベントとして待たせる
		/// </summary>
		/// <returns>最後に開いたフォーム</returns>
		public kairo.unity.form.FormBase ExecuteScript(int[][] script, bool popup, string args, int[] argi, int line)
		{
			// Lines run in order from line. Each line is handed to the single-line overload
			// together with the whole script, and the last non-null form it returns is kept.
			kairo.unity.form.FormBase form = null;
			if (script == null)
			{
				return null;
			}
			for (int i = line; i < script.Length; i++)
			{
				int[] scr = script[i];
				// A delay line stops execution here. The rest of the script is queued as a
				// DelayEvent, and the loop breaks.
				if (scr.Length > 0 && scr[0] == SCRIPT_DELAY)
				{
					game.DelayEvent delay = new game.DelayEvent();
					// A missing wait means 0 frames, and a missing hour means -1.
					delay.wait_ = 1 < scr.Length ? scr[1] : 0;
					delay.hour_ = 2 < scr.Length ? scr[2] : -1;
					// The current character in save_.ints[6] is captured now; CompleteQuest and
					// FailedQuest set it just before running quest scripts.
					delay.chara_ = save_.ints[6];
					delay.script_ = script;
					delay.args_ = args;
					delay.argi_ = argi;
					// Resuming at i + 1 keeps the delay line itself from running again.
					delay.line_ = i + 1;
					delayEvents_.AddElement(delay);
					break;
				}
				kairo.unity.form.FormBase f = ExecuteScript(scr, popup, args, argi, script);
				if (f != null)
				{
					form = f;
				}
			}
			return form;
		}

		public static int Clamp(int value, int min, int max)
		{
			// min is tested first, so when min is greater than max the result is min. For example,
			// Clamp(5, 10, 3) returns 10.
			return value < min ? min : (value > max ? max : value);
		}

		public static long Clamp(long value, long min, long max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static int ClampMin(int value, int min)
		{
			return value < min ? min : value;
		}

		public static long ClampMin(long value, long min)
		{
			return value < min ? min : value;
		}

		public static int ClampMax(int value, int max)
		{
			return value > max ? max : value;
		}

		public static long ClampMax(long value, long max)
		{
			return value > max ? max : value;
		}
	}
}
