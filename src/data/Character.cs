namespace data
{
	using Airplane = game.Airplane;
	using Item = game.Item;
	using HangarFloor = game.room.HangarFloor;
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// キャラクターデータ
	/// 行のデータとキャラクターの変化する状態(レベル、スキル、オーラ、契約...)を持つ。
	/// </summary>
	public class Character : BaseData
	{
		/// <summary>
		/// 初期フラグ:発見された
		/// </summary>
		public const int FLAG_INIT_FIND = 0x00000001;
		/// <summary>
		/// フラグ:オーラを得ない、同行者にならない
		/// </summary>
		public const int FLAG_NO_AURA = 0x00000002;
		/// <summary>
		/// フラグ:お届け物を喜ぶ
		/// </summary>
		public const int FLAG_PRESENT = 0x00000008;

		/// <summary>
		/// 種類:住人
		/// </summary>
		public const int TYPE_RESIDENT = 0;
		/// <summary>
		/// 種類:傭兵
		/// </summary>
		public const int TYPE_MERCENARY = 1;
		/// <summary>
		/// 種類:フレンドの傭兵
		/// </summary>
		public const int TYPE_FRIEND = 2;
		/// <summary>
		/// 種類:主人公
		/// </summary>
		public const int TYPE_PLAYER = 3;
		/// <summary>
		/// 種類:弟子
		/// </summary>
		public const int TYPE_PUPIL = 4;

		/// <summary>
		/// 状態:未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;
		/// <summary>
		/// 状態:発見済み(雇える)
		/// </summary>
		public const int STATE_FINDED = 1;
		/// <summary>
		/// 状態:メンバー
		/// </summary>
		public const int STATE_MEMBER = 2;
		/// <summary>
		/// 状態:引退(弟子の登録削除)
		/// </summary>
		public const int STATE_RETIRED = 3;

		/// <summary>
		/// 能力値の数
		/// </summary>
		public const int STATUS_NUM = 8;
		/// <summary>
		/// 主な能力値(鍛えたり表示したりする能力値)
		/// </summary>
		public static readonly int[] MAIN_STATUS = new int[]{ 0, 1, 2, 3, 4, 5 };
		/// <summary>
		/// 能力値のアイコン
		/// </summary>
		public static readonly int[] STATUSICONS = new int[]{ 0, 1, 2, 3, 4, 5, 6, 7 };
		/// <summary>
		/// 能力値の名前
		/// </summary>
		public static readonly string[] STATUSNAME = new string[]{
			"status0", "status1", "status2", "status3", "status4", "status5", "status6", "status7",
		};

		/// <summary>
		/// オーラレベルの上限
		/// </summary>
		public const int AURA_LEVEL_MAX = 9;
		/// <summary>
		/// レベルの上限
		/// </summary>
		public const int LEVEL_MAX = 99;
		/// <summary>
		/// 元気の上限
		/// </summary>
		public const int ENERGY_MAX = 100;
		/// <summary>
		/// 元気が1回復する時間(ミリ秒)
		/// </summary>
		public const long ENERGY_RECOVER_TIME = 60000L;
		/// <summary>
		/// スキルの装備数
		/// </summary>
		public const int EQUIP_SKILL_NUM = 4;
		/// <summary>
		/// アイテムの装備数
		/// </summary>
		public const int EQUIP_ITEM_NUM = 3;
		/// <summary>
		/// 評価の数
		/// </summary>
		public const int ESTIMATION_NUM = 3;

		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;

		/// <summary>
		/// 名前
		/// </summary>
		public string name_;
		/// <summary>
		/// 略称
		/// </summary>
		public string omit_;
		/// <summary>
		/// 種類
		/// </summary>
		public int type_;
		/// <summary>
		/// 頭
		/// </summary>
		public int head_;
		/// <summary>
		/// 性別(0:男 1:女)
		/// </summary>
		public int gender_;
		/// <summary>
		/// 会話(住人の会話番号、-1:なし)
		/// </summary>
		public int talk_;
		/// <summary>
		/// モーション
		/// </summary>
		public int[] motions_;
		/// <summary>
		/// 所属グループのビット
		/// </summary>
		public int groupBits_;
		/// <summary>
		/// 初期レベル
		/// </summary>
		public int baseLevel_;
		/// <summary>
		/// 初期の職業
		/// </summary>
		public int baseJob_;
		/// <summary>
		/// 初期の能力値
		/// </summary>
		public int[] baseStatus_;
		/// <summary>
		/// レベルアップ時の能力値の上昇
		/// </summary>
		public int[] growth_;
		/// <summary>
		/// 初期のスキル {スキルID, レベル, 最大レベル}
		/// </summary>
		public int[][] skills_;
		/// <summary>
		/// 初期の機体 {機体ID, 品質(-1:なし)}
		/// </summary>
		public int[] defaultPlane_;
		/// <summary>
		/// 気合いでオーラを得る確率(％)
		/// </summary>
		public int spiritAura_;
		/// <summary>
		/// 頭の高さの補正
		/// </summary>
		public int headOffset_;
		/// <summary>
		/// 部屋に現れるキャラか
		/// </summary>
		public bool isRoomAppearance_;
		/// <summary>
		/// 遅延会話の話し手(-1:本人)
		/// </summary>
		public int execTalkChara_;
		/// <summary>
		/// 遅延会話のテキスト
		/// </summary>
		public string[] execTalkText_;
		/// <summary>
		/// 発見チェックのタイミング
		/// </summary>
		public int timing_;
		/// <summary>
		/// 発見条件スクリプト
		/// </summary>
		public int[][] termsScript_;
		/// <summary>
		/// 発見時スクリプト
		/// </summary>
		public int[][] findsScript_;
		/// <summary>
		/// 遅延実行スクリプト
		/// </summary>
		public int[][] execsScript_;
		/// <summary>
		/// 解雇時スクリプト
		/// </summary>
		public int[][] layoffScript_;
		/// <summary>
		/// 契約金(傭兵の募集で雇うとき)
		/// </summary>
		public int fee_;

		///* 動的データ *///
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;
		/// <summary>
		/// レベル
		/// </summary>
		public int level_;
		/// <summary>
		/// 経験値
		/// </summary>
		public long exp_;
		/// <summary>
		/// 職業
		/// </summary>
		public int job_;
		/// <summary>
		/// 能力値(職業の補正前)
		/// </summary>
		public short[] status_;
		/// <summary>
		/// 特別指導で上がった能力値
		/// </summary>
		public int[] powerupStatus_;
		/// <summary>
		/// 特別指導のゲージ
		/// </summary>
		public int[] powerupGauge_;
		/// <summary>
		/// スキルレベル(スキルID順、-1:習得できない 0:未習得)
		/// </summary>
		public sbyte[] skillLevel_;
		/// <summary>
		/// スキルの最大レベル(スキルID順)
		/// </summary>
		public sbyte[] skillLevelMax_;
		/// <summary>
		/// スキル習得の失敗回数(スキルID順)
		/// </summary>
		public sbyte[] failedAcquireSkill_;
		/// <summary>
		/// スキル習得の失敗でもらえたボーナスの回数
		/// </summary>
		public short failedAcquireBonus_;
		/// <summary>
		/// 装備スキル(-1:なし)
		/// </summary>
		public short[] equipSkill_;
		/// <summary>
		/// 装備アイテム
		/// </summary>
		public Item[] equips_;
		/// <summary>
		/// 元気
		/// </summary>
		public int energy_;
		/// <summary>
		/// 元気を最後に回復した時刻
		/// </summary>
		public long energyTime_;
		/// <summary>
		/// オーラレベル(-1:なし)
		/// </summary>
		public int auraLevel_;
		/// <summary>
		/// 使用中のオーラの種類(-1:なし)
		/// </summary>
		public int useAuraType_;
		/// <summary>
		/// 使用中のオーラのレベル(-1:なし)
		/// </summary>
		public int useAuraLevel_;
		/// <summary>
		/// オーラを使ってからのフレーム
		/// </summary>
		public int useAuraFrame_;
		/// <summary>
		/// 搭乗機体
		/// </summary>
		public Airplane plane_;
		/// <summary>
		/// いる部屋(格納庫が持つ関係、保存しない)
		/// </summary>
		public HangarFloor room_;
		/// <summary>
		/// 所属チームのフレンドID(-1:自チーム)
		/// </summary>
		public long belongTeamId_;
		/// <summary>
		/// 所属チームの名前
		/// </summary>
		public string belongTeamName_;
		/// <summary>
		/// 所属チームでの番号
		/// </summary>
		public int belongNumber_;
		/// <summary>
		/// 所属チームでのキャラID
		/// </summary>
		public int belongCharaId_;
		/// <summary>
		/// 出撃回数(傭兵)
		/// </summary>
		public int sortieCount_;
		/// <summary>
		/// 出撃できる回数(傭兵)
		/// </summary>
		public int mercenarySortieMax_;
		/// <summary>
		/// 契約切れ通知までの待ち
		/// </summary>
		public int mercenaryExpireWait_;
		/// <summary>
		/// 契約更新の回数
		/// </summary>
		public int contractContinue_;
		/// <summary>
		/// 退場できない(クエスト中)
		/// </summary>
		public bool mercenaryLock_;
		/// <summary>
		/// 弟子の番号(-1:弟子ではない)
		/// </summary>
		public int pupilNumber_;
		/// <summary>
		/// 評価
		/// </summary>
		public int[] estimation_;
		/// <summary>
		/// ギフトメダル(100で1枚)
		/// </summary>
		public int giftMedal_;
		/// <summary>
		/// 傭兵として雇われた回数
		/// </summary>
		public int mercenaryCount_;
		/// <summary>
		/// 助っ人になった回数
		/// </summary>
		public int helperCount_;
		/// <summary>
		/// ゲストに選ばれなかった回数(負:お休み)
		/// </summary>
		public int unGuestCount_;
		/// <summary>
		/// 飲んでいる飲み物
		/// </summary>
		public int drink_;
		/// <summary>
		/// 機体の紋章
		/// </summary>
		public int bodyEmbelm_;
		/// <summary>
		/// 主翼の紋章
		/// </summary>
		public int wingEmbelm_;

		/// <summary>
		/// 行から作られたか(行の無いキャラは保存から全てを戻す)
		/// </summary>
		private bool fromRow_;

		/// <summary>
		/// コンストラクタ
		/// 行の無いキャラ(フレンドの傭兵、弟子...)はこれで作り、NewGame か Deserialize で整える。
		/// </summary>
		public Character()
		{
			if ((object) apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			name_ = string.Empty;
			omit_ = string.Empty;
			talk_ = -1;
			motions_ = new int[]{ 0 };
			baseLevel_ = 1;
			baseStatus_ = new int[STATUS_NUM];
			growth_ = new int[STATUS_NUM];
			skills_ = new int[0][];
			defaultPlane_ = new int[0];
			execTalkChara_ = -1;
			execTalkText_ = new string[0];
			termsScript_ = new int[0][];
			findsScript_ = new int[0][];
			execsScript_ = new int[0][];
			layoffScript_ = new int[0][];
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public Character(string src)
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
		/// <param name="src"> 代入ソース </param>
		public void Load(string src)
		{
			int c = 0;

			string[] strs = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(strs[c++]);
			name_ = strs[c++];
			omit_ = strs[c++];
			type_ = JInteger.ParseInt(strs[c++]);
			head_ = JInteger.ParseInt(strs[c++]);
			gender_ = JInteger.ParseInt(strs[c++]);
			baseJob_ = JInteger.ParseInt(strs[c++]);
			talk_ = JInteger.ParseInt(strs[c++]);
			motions_ = main.Util.GetIntArray(strs[c++]);
			groupBits_ = JInteger.ParseInt(strs[c++]);
			baseLevel_ = JInteger.ParseInt(strs[c++]);
			baseStatus_ = main.Util.GetIntArray(strs[c++]);
			growth_ = main.Util.GetIntArray(strs[c++]);
			skills_ = main.Util.GetInt2Array(strs[c++]);
			defaultPlane_ = main.Util.GetIntArray(strs[c++]);
			spiritAura_ = JInteger.ParseInt(strs[c++]);
			headOffset_ = JInteger.ParseInt(strs[c++]);
			isRoomAppearance_ = JInteger.ParseInt(strs[c++]) == 1;
			execTalkChara_ = JInteger.ParseInt(strs[c++]);
			execTalkText_ = GetStringArray(strs[c++]);
			timing_ = JInteger.ParseInt(strs[c++]);
			termsScript_ = EventData.ReadScript(strs[c++]);
			findsScript_ = EventData.ReadScript(strs[c++]);
			execsScript_ = EventData.ReadScript(strs[c++]);
			layoffScript_ = EventData.ReadScript(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);
			fee_ = JInteger.ParseInt(strs[c++]);

			// motions_[0] is read by callers without a length check.
			if (motions_.Length == 0)
			{
				motions_ = new int[]{ 0 };
			}
			job_ = baseJob_;
			fromRow_ = true;
		}

		/// <summary>
		/// テキストの列: "|" 区切り、空の列は空の配列
		/// </summary>
		private static string[] GetStringArray(string src)
		{
			if (src == null || src.Length == 0)
			{
				return new string[0];
			}
			return StringUtil.Split(src, "|");
		}

		/// <summary>
		/// スキルの数(スキルテーブルの長さ)
		/// </summary>
		private static int GetSkillNum()
		{
			if ((object) apdat_ == null || apdat_.skillData_ == null)
			{
				return 0;
			}
			return apdat_.skillData_.Length;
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
		/// 初期化処理
		/// </summary>
		public override void NewGame()
		{
			level_ = main.AppData.ClampMin(baseLevel_, 1);
			exp_ = 0L;
			job_ = baseJob_;

			status_ = new short[STATUS_NUM];
			for (int i = 0; i < STATUS_NUM && i < baseStatus_.Length; i++)
			{
				status_[i] = (short) baseStatus_[i];
			}
			powerupStatus_ = new int[STATUS_NUM];
			powerupGauge_ = new int[STATUS_NUM];

			// Skills the character cannot learn stay -1; the row's skills and the job's skills
			// open them.
			int skillNum = GetSkillNum();
			skillLevel_ = new sbyte[skillNum];
			skillLevelMax_ = new sbyte[skillNum];
			failedAcquireSkill_ = new sbyte[skillNum];
			for (int i = 0; i < skillNum; i++)
			{
				skillLevel_[i] = -1;
			}
			failedAcquireBonus_ = 0;
			for (int i = 0; i < skills_.Length; i++)
			{
				int[] sk = skills_[i];
				if (sk.Length == 0 || sk[0] < 0 || sk[0] >= skillNum)
				{
					continue;
				}
				int level = 1 < sk.Length ? sk[1] : 0;
				int max = 2 < sk.Length ? sk[2] : level;
				skillLevel_[sk[0]] = (sbyte) main.AppData.ClampMin(level, 0);
				skillLevelMax_[sk[0]] = (sbyte) main.AppData.ClampMin(max, level);
			}
			OpenJobSkills(GetJob());

			// Active skills already learned fill the equip slots in skill id order.
			equipSkill_ = new short[EQUIP_SKILL_NUM];
			for (int i = 0; i < equipSkill_.Length; i++)
			{
				equipSkill_[i] = -1;
			}
			int slot = 0;
			for (int i = 0; i < skillNum && slot < equipSkill_.Length; i++)
			{
				SkillData skill = apdat_.skillData_[i];
				if (skill != null && skillLevel_[i] > 0 && skill.GetSkillType() == SkillData.TYPE_ACTIVE)
				{
					equipSkill_[slot++] = (short) i;
				}
			}
			equips_ = new Item[EQUIP_ITEM_NUM];

			energy_ = GetEnergyMax();
			energyTime_ = 0L;
			auraLevel_ = -1;
			useAuraType_ = -1;
			useAuraLevel_ = -1;
			useAuraFrame_ = 0;
			plane_ = null;
			room_ = null;

			belongTeamId_ = -1L;
			belongTeamName_ = string.Empty;
			belongNumber_ = -1;
			belongCharaId_ = -1;
			sortieCount_ = 0;
			mercenarySortieMax_ = 0;
			mercenaryExpireWait_ = 0;
			contractContinue_ = 0;
			mercenaryLock_ = false;

			pupilNumber_ = -1;
			estimation_ = new int[ESTIMATION_NUM];
			giftMedal_ = 0;
			mercenaryCount_ = 0;
			helperCount_ = 0;
			unGuestCount_ = 0;
			drink_ = 0;
			bodyEmbelm_ = 0;
			wingEmbelm_ = 0;

			ChangeState(STATE_UNFINDED);
			if (this.Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
			}
		}

		/// <summary>
		/// 保存
		/// 行の列も書く(実行中に追加されたキャラは行が無いので、保存から全てを戻す)。
		/// </summary>
		/// <param name="os"> OutputStream </param>
		public override void Serialize(OutputStream os)
		{
			// 行の列
			StreamUtil.WriteString(os, name_);
			StreamUtil.WriteString(os, omit_);
			StreamUtil.WriteInt(os, type_);
			StreamUtil.WriteInt(os, head_);
			StreamUtil.WriteInt(os, gender_);
			StreamUtil.WriteInt(os, baseJob_);
			StreamUtil.WriteInt(os, talk_);
			StreamUtil.WriteArray(os, motions_);
			StreamUtil.WriteInt(os, groupBits_);
			StreamUtil.WriteInt(os, baseLevel_);
			StreamUtil.WriteArray(os, baseStatus_);
			StreamUtil.WriteArray(os, growth_);
			StreamUtil.WriteArray(os, skills_);
			StreamUtil.WriteArray(os, defaultPlane_);
			StreamUtil.WriteInt(os, spiritAura_);
			StreamUtil.WriteInt(os, headOffset_);
			StreamUtil.WriteBoolean(os, isRoomAppearance_);
			StreamUtil.WriteInt(os, execTalkChara_);
			WriteStrings(os, execTalkText_);
			StreamUtil.WriteInt(os, timing_);
			StreamUtil.WriteArray(os, termsScript_);
			StreamUtil.WriteArray(os, findsScript_);
			StreamUtil.WriteArray(os, execsScript_);
			StreamUtil.WriteArray(os, layoffScript_);
			StreamUtil.WriteInt(os, flag_);

			// 状態
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteInt(os, level_);
			StreamUtil.WriteLong(os, exp_);
			StreamUtil.WriteInt(os, job_);
			WriteShorts(os, status_);
			StreamUtil.WriteArray(os, powerupStatus_);
			StreamUtil.WriteArray(os, powerupGauge_);
			WriteBytes(os, skillLevel_);
			WriteBytes(os, skillLevelMax_);
			WriteBytes(os, failedAcquireSkill_);
			StreamUtil.WriteShort(os, failedAcquireBonus_);
			WriteShorts(os, equipSkill_);
			// Equipped items are written as their index in AppData.items_ (-1: none).
			StreamUtil.WriteInt(os, equips_ == null ? -1 : equips_.Length);
			for (int i = 0; equips_ != null && i < equips_.Length; i++)
			{
				StreamUtil.WriteInt(os, GetItemIndex(equips_[i]));
			}
			StreamUtil.WriteInt(os, energy_);
			StreamUtil.WriteLong(os, energyTime_);
			StreamUtil.WriteInt(os, auraLevel_);
			StreamUtil.WriteInt(os, useAuraType_);
			StreamUtil.WriteInt(os, useAuraLevel_);
			StreamUtil.WriteInt(os, useAuraFrame_);
			// The boarding airplane is written as its id (-1: none).
			StreamUtil.WriteInt(os, plane_ == null ? -1 : plane_.id_);
			StreamUtil.WriteLong(os, belongTeamId_);
			StreamUtil.WriteString(os, belongTeamName_);
			StreamUtil.WriteInt(os, belongNumber_);
			StreamUtil.WriteInt(os, belongCharaId_);
			StreamUtil.WriteInt(os, sortieCount_);
			StreamUtil.WriteInt(os, mercenarySortieMax_);
			StreamUtil.WriteInt(os, mercenaryExpireWait_);
			StreamUtil.WriteInt(os, contractContinue_);
			StreamUtil.WriteBoolean(os, mercenaryLock_);
			StreamUtil.WriteInt(os, pupilNumber_);
			StreamUtil.WriteArray(os, estimation_);
			StreamUtil.WriteInt(os, giftMedal_);
			StreamUtil.WriteInt(os, mercenaryCount_);
			StreamUtil.WriteInt(os, helperCount_);
			StreamUtil.WriteInt(os, unGuestCount_);
			StreamUtil.WriteInt(os, drink_);
			StreamUtil.WriteInt(os, bodyEmbelm_);
			StreamUtil.WriteInt(os, wingEmbelm_);
		}

		/// <summary>
		/// 復元
		/// 行から作られたキャラは行の列を読み飛ばし、行の無いキャラはそれで整える。
		/// 装備アイテムと搭乗機体は AppData.items_ / airplanes_ から引くので、それらを先に復元しておくこと。
		/// </summary>
		/// <param name="stream"> InputStream </param>
		public override void Deserialize(InputStream stream)
		{
			// 行の列 (same order as Serialize)
			string name = StreamUtil.ReadString(stream);
			string omit = StreamUtil.ReadString(stream);
			int type = StreamUtil.ReadInt(stream);
			int head = StreamUtil.ReadInt(stream);
			int gender = StreamUtil.ReadInt(stream);
			int baseJob = StreamUtil.ReadInt(stream);
			int talk = StreamUtil.ReadInt(stream);
			int[] motions = ReadInts(stream);
			int groupBits = StreamUtil.ReadInt(stream);
			int baseLevel = StreamUtil.ReadInt(stream);
			int[] baseStatus = ReadInts(stream);
			int[] growth = ReadInts(stream);
			int[][] skills = ReadInts2(stream);
			int[] defaultPlane = ReadInts(stream);
			int spiritAura = StreamUtil.ReadInt(stream);
			int headOffset = StreamUtil.ReadInt(stream);
			bool isRoomAppearance = StreamUtil.ReadBoolean(stream);
			int execTalkChara = StreamUtil.ReadInt(stream);
			string[] execTalkText = ReadStrings(stream);
			int timing = StreamUtil.ReadInt(stream);
			int[][] termsScript = ReadInts2(stream);
			int[][] findsScript = ReadInts2(stream);
			int[][] execsScript = ReadInts2(stream);
			int[][] layoffScript = ReadInts2(stream);
			int flag = StreamUtil.ReadInt(stream);
			if (!fromRow_)
			{
				name_ = name;
				omit_ = omit;
				type_ = type;
				head_ = head;
				gender_ = gender;
				baseJob_ = baseJob;
				talk_ = talk;
				motions_ = motions;
				groupBits_ = groupBits;
				baseLevel_ = baseLevel;
				baseStatus_ = baseStatus;
				growth_ = growth;
				skills_ = skills;
				defaultPlane_ = defaultPlane;
				spiritAura_ = spiritAura;
				headOffset_ = headOffset;
				isRoomAppearance_ = isRoomAppearance;
				execTalkChara_ = execTalkChara;
				execTalkText_ = execTalkText;
				timing_ = timing;
				termsScript_ = termsScript;
				findsScript_ = findsScript;
				execsScript_ = execsScript;
				layoffScript_ = layoffScript;
				flag_ = flag;
			}

			// 状態
			state_ = StreamUtil.ReadByte(stream);
			level_ = StreamUtil.ReadInt(stream);
			exp_ = StreamUtil.ReadLong(stream);
			job_ = StreamUtil.ReadInt(stream);
			status_ = FitShorts(ReadShorts(stream), STATUS_NUM);
			powerupStatus_ = FitInts(ReadInts(stream), STATUS_NUM);
			powerupGauge_ = FitInts(ReadInts(stream), STATUS_NUM);
			// Skill arrays follow the current skill table; entries for skills added since the save
			// start unlearnable, entries for skills no longer in the table are dropped.
			int skillNum = GetSkillNum();
			sbyte[] levels = ReadBytes(stream);
			if (skillNum == 0)
			{
				skillNum = levels.Length;
			}
			skillLevel_ = new sbyte[skillNum];
			for (int i = 0; i < skillNum; i++)
			{
				skillLevel_[i] = i < levels.Length ? levels[i] : (sbyte) -1;
			}
			skillLevelMax_ = FitBytes(ReadBytes(stream), skillNum);
			failedAcquireSkill_ = FitBytes(ReadBytes(stream), skillNum);
			failedAcquireBonus_ = StreamUtil.ReadShort(stream);
			equipSkill_ = ReadShorts(stream);
			if (equipSkill_.Length < EQUIP_SKILL_NUM)
			{
				short[] work = new short[EQUIP_SKILL_NUM];
				for (int i = 0; i < work.Length; i++)
				{
					work[i] = i < equipSkill_.Length ? equipSkill_[i] : (short) -1;
				}
				equipSkill_ = work;
			}
			int equipNum = StreamUtil.ReadInt(stream);
			equips_ = new Item[main.AppData.ClampMin(equipNum, EQUIP_ITEM_NUM)];
			for (int i = 0; i < equipNum; i++)
			{
				equips_[i] = GetItem(StreamUtil.ReadInt(stream));
			}
			energy_ = StreamUtil.ReadInt(stream);
			energyTime_ = StreamUtil.ReadLong(stream);
			auraLevel_ = StreamUtil.ReadInt(stream);
			useAuraType_ = StreamUtil.ReadInt(stream);
			useAuraLevel_ = StreamUtil.ReadInt(stream);
			useAuraFrame_ = StreamUtil.ReadInt(stream);
			plane_ = GetAirplane(StreamUtil.ReadInt(stream));
			room_ = null;
			belongTeamId_ = StreamUtil.ReadLong(stream);
			belongTeamName_ = StreamUtil.ReadString(stream);
			belongNumber_ = StreamUtil.ReadInt(stream);
			belongCharaId_ = StreamUtil.ReadInt(stream);
			sortieCount_ = StreamUtil.ReadInt(stream);
			mercenarySortieMax_ = StreamUtil.ReadInt(stream);
			mercenaryExpireWait_ = StreamUtil.ReadInt(stream);
			contractContinue_ = StreamUtil.ReadInt(stream);
			mercenaryLock_ = StreamUtil.ReadBoolean(stream);
			pupilNumber_ = StreamUtil.ReadInt(stream);
			estimation_ = FitInts(ReadInts(stream), ESTIMATION_NUM);
			giftMedal_ = StreamUtil.ReadInt(stream);
			mercenaryCount_ = StreamUtil.ReadInt(stream);
			helperCount_ = StreamUtil.ReadInt(stream);
			unGuestCount_ = StreamUtil.ReadInt(stream);
			drink_ = StreamUtil.ReadInt(stream);
			bodyEmbelm_ = StreamUtil.ReadInt(stream);
			wingEmbelm_ = StreamUtil.ReadInt(stream);
		}

		/// <summary>
		/// アップロード用の保存(アリーナの対戦記録に載せるパイロットの姿と能力)
		/// </summary>
		/// <param name="os"> OutputStream </param>
		public void SerializeUpload(OutputStream os)
		{
			StreamUtil.WriteInt(os, id_);
			StreamUtil.WriteString(os, name_);
			StreamUtil.WriteInt(os, type_);
			StreamUtil.WriteInt(os, head_);
			StreamUtil.WriteInt(os, gender_);
			StreamUtil.WriteInt(os, job_);
			StreamUtil.WriteInt(os, level_);
			StreamUtil.WriteByte(os, STATUS_NUM);
			for (int i = 0; i < STATUS_NUM; i++)
			{
				StreamUtil.WriteInt(os, GetStatus(i));
			}
			// Each equipped skill goes with its level; empty slots are written as -1 and 0.
			StreamUtil.WriteByte(os, equipSkill_.Length);
			for (int i = 0; i < equipSkill_.Length; i++)
			{
				int skillId = equipSkill_[i];
				StreamUtil.WriteShort(os, skillId);
				StreamUtil.WriteByte(os, skillId < 0 || skillId >= skillLevel_.Length ? 0 : skillLevel_[skillId]);
			}
			StreamUtil.WriteByte(os, auraLevel_);
		}

		private static void WriteStrings(OutputStream os, string[] a)
		{
			StreamUtil.WriteInt(os, a.Length);
			for (int i = 0; i < a.Length; i++)
			{
				StreamUtil.WriteString(os, a[i]);
			}
		}

		private static string[] ReadStrings(InputStream stream)
		{
			string[] a = new string[main.AppData.ClampMin(StreamUtil.ReadInt(stream), 0)];
			for (int i = 0; i < a.Length; i++)
			{
				a[i] = StreamUtil.ReadString(stream);
			}
			return a;
		}

		private static void WriteShorts(OutputStream os, short[] a)
		{
			StreamUtil.WriteInt(os, a.Length);
			for (int i = 0; i < a.Length; i++)
			{
				StreamUtil.WriteShort(os, a[i]);
			}
		}

		private static short[] ReadShorts(InputStream stream)
		{
			short[] a = new short[main.AppData.ClampMin(StreamUtil.ReadInt(stream), 0)];
			for (int i = 0; i < a.Length; i++)
			{
				a[i] = StreamUtil.ReadShort(stream);
			}
			return a;
		}

		private static void WriteBytes(OutputStream os, sbyte[] a)
		{
			StreamUtil.WriteInt(os, a.Length);
			for (int i = 0; i < a.Length; i++)
			{
				StreamUtil.WriteByte(os, a[i]);
			}
		}

		private static sbyte[] ReadBytes(InputStream stream)
		{
			sbyte[] a = new sbyte[main.AppData.ClampMin(StreamUtil.ReadInt(stream), 0)];
			for (int i = 0; i < a.Length; i++)
			{
				a[i] = StreamUtil.ReadByte(stream);
			}
			return a;
		}

		/// <summary>
		/// StreamUtil.WriteArray(int[]) の読み込み (長さ -1 はnull、ここでは空の配列)
		/// </summary>
		private static int[] ReadInts(InputStream stream)
		{
			int[] a = new int[main.AppData.ClampMin(StreamUtil.ReadInt(stream), 0)];
			for (int i = 0; i < a.Length; i++)
			{
				a[i] = StreamUtil.ReadInt(stream);
			}
			return a;
		}

		/// <summary>
		/// StreamUtil.WriteArray(int[][]) の読み込み
		/// </summary>
		private static int[][] ReadInts2(InputStream stream)
		{
			int[][] a = new int[main.AppData.ClampMin(StreamUtil.ReadInt(stream), 0)][];
			for (int i = 0; i < a.Length; i++)
			{
				a[i] = ReadInts(stream);
			}
			return a;
		}

		private static int[] FitInts(int[] a, int length)
		{
			int[] ret = new int[length];
			for (int i = 0; i < length && i < a.Length; i++)
			{
				ret[i] = a[i];
			}
			return ret;
		}

		private static short[] FitShorts(short[] a, int length)
		{
			short[] ret = new short[length];
			for (int i = 0; i < length && i < a.Length; i++)
			{
				ret[i] = a[i];
			}
			return ret;
		}

		private static sbyte[] FitBytes(sbyte[] a, int length)
		{
			sbyte[] ret = new sbyte[length];
			for (int i = 0; i < length && i < a.Length; i++)
			{
				ret[i] = a[i];
			}
			return ret;
		}

		/// <summary>
		/// アイテムの AppData.items_ での番号(-1:なし)
		/// </summary>
		private static int GetItemIndex(Item item)
		{
			if (item == null || apdat_.items_ == null)
			{
				return -1;
			}
			for (int i = 0; i < apdat_.items_.Length; i++)
			{
				if ((object) apdat_.items_[i] == (object) item)
				{
					return i;
				}
			}
			return -1;
		}

		private static Item GetItem(int index)
		{
			if (index < 0 || apdat_.items_ == null || index >= apdat_.items_.Length)
			{
				return null;
			}
			return apdat_.items_[index];
		}

		/// <summary>
		/// IDの機体を所持機体から探す
		/// </summary>
		private static Airplane GetAirplane(int id)
		{
			if (id == -1 || apdat_.airplanes_ == null)
			{
				return null;
			}
			for (int i = 0; i < apdat_.airplanes_.Size(); i++)
			{
				Airplane plane = (Airplane) apdat_.airplanes_.ElementAt(i);
				if (plane.id_ == id)
				{
					return plane;
				}
			}
			return null;
		}

		/// <summary>
		/// 発見チェックのタイミング
		/// </summary>
		public override int GetTiming()
		{
			return timing_;
		}

		/// <summary>
		/// 発見条件を満たせば発見する
		/// </summary>
		public override bool CheckTerm()
		{
			bool ret = apdat_.CheckTermScript(termsScript_);
			if (ret)
			{
				Find();
			}
			return ret;
		}

		/// <summary>
		/// 未発見か否か
		/// </summary>
		public override bool CheckNotFind()
		{
			return state_ == STATE_UNFINDED;
		}

		/// <summary>
		/// 発見する(未発見の時だけ状態を変えて発見時スクリプトを実行する)
		/// </summary>
		public void Find()
		{
			if (state_ != STATE_UNFINDED)
			{
				return;
			}
			ChangeState(STATE_FINDED);
			apdat_.ExecuteScript(findsScript_, true, name_, null, 0);
		}

		/// <summary>
		/// 傭兵か(雇われる種類、経験値を得ずスキルを変えられない)
		/// </summary>
		public bool IsMercenary()
		{
			return type_ == TYPE_MERCENARY || type_ == TYPE_FRIEND;
		}

		/// <summary>
		/// 残りの出撃回数
		/// </summary>
		public int GetSortieRemain()
		{
			return main.AppData.ClampMin(mercenarySortieMax_ - sortieCount_, 0);
		}

		/// <summary>
		/// 職業
		/// </summary>
		/// <returns> 職業データ、無ければnull </returns>
		public JobData GetJob()
		{
			if (job_ < 0 || (object) apdat_ == null || apdat_.jobData_ == null || job_ >= apdat_.jobData_.Length)
			{
				return null;
			}
			return apdat_.jobData_[job_];
		}

		/// <summary>
		/// 職業で習得できるスキルを開く
		/// </summary>
		private void OpenJobSkills(JobData job)
		{
			if (job == null)
			{
				return;
			}
			for (int i = 0; i < job.skills_.Length; i++)
			{
				int[] sk = job.skills_[i];
				if (sk.Length == 0 || sk[0] < 0 || sk[0] >= skillLevel_.Length)
				{
					continue;
				}
				int max = 1 < sk.Length ? sk[1] : 1;
				if (skillLevel_[sk[0]] < 0)
				{
					skillLevel_[sk[0]] = 0;
				}
				if (skillLevelMax_[sk[0]] < max)
				{
					skillLevelMax_[sk[0]] = (sbyte) max;
				}
			}
		}

		/// <summary>
		/// 転職できるようになるレベル
		/// </summary>
		/// <returns> レベル、転職先が無ければ-1 </returns>
		public int GetNextJobLevel()
		{
			JobData job = GetJob();
			if (job == null || !job.HasNextJob())
			{
				return -1;
			}
			return job.nextLevel_;
		}

		/// <summary>
		/// 転職できるか
		/// </summary>
		public bool CheckJobChange()
		{
			int level = GetNextJobLevel();
			return level != -1 && level_ >= level;
		}

		/// <summary>
		/// 転職する
		/// </summary>
		/// <param name="jobId"> 職業ID </param>
		public void ChangeJob(int jobId)
		{
			job_ = jobId;
			JobData job = GetJob();
			if (job == null)
			{
				return;
			}
			OpenJobSkills(job);
			if (job.state_ == JobData.STATE_UNFINDED)
			{
				job.Find(false);
			}
		}

		/// <summary>
		/// 能力値(職業の補正と特別指導を含む)
		/// </summary>
		/// <param name="status"> 能力値の番号 0..STATUS_NUM-1 </param>
		public int GetStatus(int status)
		{
			int value = status_[status];
			JobData job = GetJob();
			if (job != null)
			{
				// The job revises the trained value in percent: 50 with a revise of 120 gives 60.
				value = value * job.GetStatusRevise(status) / 100;
			}
			return value + powerupStatus_[status];
		}

		/// <summary>
		/// 特別指導で能力値を1上げるのに必要なゲージ(100倍するとゲージの満タン)
		/// </summary>
		/// <param name="status"> 能力値の番号 </param>
		public int GetPowerupCost(int status)
		{
			// Each powerup of the same status costs one more than the last.
			return 1 + powerupStatus_[status];
		}

		/// <summary>
		/// レベルの上限
		/// </summary>
		public int GetLevelMax()
		{
			// The save's level cap is raised by script; 0 (not set) means no cap below LEVEL_MAX.
			int cap = (int) apdat_.save_.ints[main.AppData.SAVEI_LEVELCAP];
			if (cap <= 0 || cap > LEVEL_MAX)
			{
				return LEVEL_MAX;
			}
			return cap;
		}

		/// <summary>
		/// 次のレベルまでの経験値
		/// </summary>
		public long GetNextExp()
		{
			// Level 1 needs 100, level 10 needs 2800.
			long level = level_;
			return level * level * 20L + level * 80L;
		}

		/// <summary>
		/// レベルアップ
		/// </summary>
		public void LevelUp()
		{
			if (level_ >= GetLevelMax())
			{
				return;
			}
			level_++;
			for (int i = 0; i < STATUS_NUM && i < growth_.Length; i++)
			{
				status_[i] = (short) (status_[i] + growth_[i]);
			}
		}

		/// <summary>
		/// 元気の上限
		/// </summary>
		public int GetEnergyMax()
		{
			return ENERGY_MAX;
		}

		/// <summary>
		/// 時間で元気を回復する
		/// </summary>
		public void UpdateEnergy()
		{
			long now = main.AppData.GetTimeMillis();
			int max = GetEnergyMax();
			// Recovery counts from the last full step; a full gauge (or the first call) restarts
			// the clock.
			if (energy_ >= max || energyTime_ == 0L || now < energyTime_)
			{
				energyTime_ = now;
				return;
			}
			long steps = (now - energyTime_) / ENERGY_RECOVER_TIME;
			if (steps <= 0)
			{
				return;
			}
			energy_ = (int) main.AppData.ClampMax(energy_ + steps, (long) max);
			energyTime_ += steps * ENERGY_RECOVER_TIME;
		}

		/// <summary>
		/// 装備できるスキルの数
		/// </summary>
		public int GetEquipSkillMax()
		{
			return equipSkill_.Length;
		}

		/// <summary>
		/// アイテムを装備する
		/// </summary>
		/// <param name="item"> アイテム(null:外す) </param>
		/// <param name="slot"> 装備欄 </param>
		public void Equip(Item item, int slot)
		{
			// The same item is never held in two slots.
			for (int i = 0; item != null && i < equips_.Length; i++)
			{
				if ((object) equips_[i] == (object) item)
				{
					equips_[i] = null;
				}
			}
			equips_[slot] = item;
		}

		/// <summary>
		/// スキル習得の成功率
		/// </summary>
		/// <param name="skillId"> スキルID </param>
		/// <param name="medal"> 使うメダルの数 </param>
		/// <returns> {成功率(上限なし), 成功率(0..100)} </returns>
		public int[] GetAcquireSkillRatio(int skillId, int medal)
		{
			// The first level always succeeds; each further level is 20 points harder (at least
			// 10). Each earlier failure adds 10 and each medal 5.
			int level = skillLevel_[skillId] + 1;
			int ratio = main.AppData.ClampMin(100 - (level - 1) * 20, 10);
			ratio += failedAcquireSkill_[skillId] * 10;
			ratio += medal * 5;
			return new int[]{ ratio, main.AppData.Clamp(ratio, 0, 100) };
		}

		/// <summary>
		/// 頭の高さの補正
		/// </summary>
		public int GetHeadOffset()
		{
			return headOffset_;
		}

		/// <summary>
		/// 気合いでオーラを得る確率(％)
		/// </summary>
		public int GetSpiritAuraRatio()
		{
			return spiritAura_;
		}

		/// <summary>
		/// オーラを得る(持っていれば1段上がる)
		/// </summary>
		/// <param name="levelUp"> 演出:レベルアップとして見せる </param>
		/// <param name="spirit"> 演出:気合いで得た </param>
		public void PutAura(bool levelUp, bool spirit)
		{
			PutAura(auraLevel_ + 1, levelUp, spirit);
		}

		/// <summary>
		/// オーラを得る
		/// </summary>
		/// <param name="level"> オーラレベル 0..AURA_LEVEL_MAX </param>
		/// <param name="levelUp"> 演出:レベルアップとして見せる(状態は変えない) </param>
		/// <param name="spirit"> 演出:気合いで得た(状態は変えない) </param>
		public void PutAura(int level, bool levelUp, bool spirit)
		{
			if (Check(FLAG_NO_AURA))
			{
				return;
			}
			auraLevel_ = main.AppData.Clamp(level, 0, AURA_LEVEL_MAX);
		}

		/// <summary>
		/// オーラを上げる(持っていなければ -1 から数える)
		/// </summary>
		/// <param name="add"> 上げる段数 </param>
		public void AddAura(int add)
		{
			// From no aura (-1), adding 1 gives level 0; the tool caps add at 9 - auraLevel_.
			PutAura(auraLevel_ + add, auraLevel_ != -1, false);
		}

		/// <summary>
		/// オーラを使う(オーラは消え、使用中のオーラになる)
		/// </summary>
		/// <param name="type"> オーラの種類(2:次の状態変化まで) </param>
		public void UseAura(int type)
		{
			if (auraLevel_ == -1)
			{
				return;
			}
			useAuraType_ = type;
			useAuraLevel_ = auraLevel_;
			useAuraFrame_ = 0;
			auraLevel_ = -1;
		}

		/// <summary>
		/// オーラの更新(戦闘の外では使用中のオーラを終える)
		/// </summary>
		public void UpdateAura()
		{
			if (useAuraType_ != -1)
			{
				useAuraType_ = -1;
				useAuraLevel_ = -1;
				useAuraFrame_ = 0;
			}
		}

		/// <summary>
		/// 初期機体を作る
		/// </summary>
		/// <param name="regist"> 機体を登録(入手済み)にするか </param>
		/// <returns> 機体、初期機体が無ければnull </returns>
		public Airplane MakeDefaultAirplane(bool regist)
		{
			if (defaultPlane_.Length == 0 || defaultPlane_[0] < 0 || defaultPlane_[0] >= apdat_.airplaneData_.Length)
			{
				return null;
			}
			AirplaneData data = apdat_.airplaneData_[defaultPlane_[0]];
			if (data == null)
			{
				return null;
			}
			Airplane plane = new Airplane(data);
			if (1 < defaultPlane_.Length && defaultPlane_[1] != -1)
			{
				plane.SetQuality(defaultPlane_[1]);
			}
			if (regist)
			{
				plane.Regist();
			}
			return plane;
		}

		/// <summary>
		/// 所属チームのフレンドID
		/// </summary>
		public string GetBelongTeamId()
		{
			return java.lang.JString.ValueOf(belongTeamId_);
		}

		/// <summary>
		/// 所属チームの名前
		/// </summary>
		public string GetBelongTeamName()
		{
			return belongTeamName_;
		}
	}

}
