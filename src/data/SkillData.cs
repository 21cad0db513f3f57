namespace data
{
	using Fighter = game.Fighter;
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// スキルデータ
	/// </summary>
	public class SkillData : BaseData
	{
		/// <summary>
		/// 初期フラグ:発見された
		/// </summary>
		public const int FLAG_INIT_FIND = 0x00000001;
		/// <summary>
		/// フラグ:フィールドで使える
		/// </summary>
		public const int FLAG_FIELD = 0x00000002;
		/// <summary>
		/// フラグ:戦闘中に使える
		/// </summary>
		public const int FLAG_BATTLE = 0x00000004;
		/// <summary>
		/// フラグ:オーラで強化される
		/// </summary>
		public const int FLAG_USE_AURA = 0x00000008;
		/// <summary>
		/// フラグ:歌(使えない時も専用の表示)
		/// </summary>
		public const int FLAG_SING = 0x00000010;
		/// <summary>
		/// フラグ:付与する効果が悪い効果
		/// </summary>
		public const int FLAG_BAD_ENCHANT = 0x00000020;
		/// <summary>
		/// フラグ:使うと戦闘モードに移る
		/// </summary>
		public const int FLAG_BATTLE_MODE = 0x00000040;

		/// <summary>
		/// 使用条件のフラグ
		/// </summary>
		public static class s
		{
			/// <summary>
			/// 戦場到着時にしか使えない
			/// </summary>
			public const int TURNOUT = 0x00000100;
			/// <summary>
			/// ヒロインオーラを持っている時だけ使える
			/// </summary>
			public const int HEROSTAR = 0x00000200;
		}

		/// <summary>
		/// 消費のフラグ
		/// </summary>
		public static class t
		{
			/// <summary>
			/// 燃料を消費しない
			/// </summary>
			public const int NOFUEL = 0x00001000;
		}

		/// <summary>
		/// 効果コマンドの種類
		/// </summary>
		public static class e
		{
			/// <summary>
			/// 攻撃 (コマンド 0..9)
			/// </summary>
			public const int ATTACK = 0;
			/// <summary>
			/// 能力値の増減 (コマンド 10..19、10:耐久 11:燃料)
			/// </summary>
			public const int STATUS = 1;
			/// <summary>
			/// 効果の付与 (コマンド 20..39)
			/// </summary>
			public const int ENCHANT = 2;
			/// <summary>
			/// 付与された効果の働き (コマンド 40..)
			/// </summary>
			public const int POTENCE = 3;
		}

		/// <summary>
		/// 対象
		/// </summary>
		public static class target
		{
			/// <summary>
			/// 対象なし
			/// </summary>
			public const int INVALID = -1;
		}

		/// <summary>
		/// スキルの種類
		/// </summary>
		public const int TYPE_PASSIVE = 0;
		public const int TYPE_ACTIVE = 1;

		/// <summary>
		/// 発見ステータス
		/// </summary>
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;

		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;

		/// <summary>
		/// スキル名
		/// </summary>
		public string name_;
		/// <summary>
		/// アイコン
		/// </summary>
		public int icon_;
		/// <summary>
		/// スキルの種類
		/// </summary>
		public int type_;
		/// <summary>
		/// 対象(-1:対象を選ばない)
		/// </summary>
		public int target_;
		/// <summary>
		/// 対象の場所 {中央, 後, 前} (-1:指定なし 0:含まない 1:含む)
		/// </summary>
		public int[] targetArea_;
		/// <summary>
		/// 属性(-1:兵器の属性)
		/// </summary>
		public int attribute_;
		/// <summary>
		/// 燃料 ([0]が0より大きければ燃料を使う)
		/// </summary>
		public int[] fuels_;
		/// <summary>
		/// 使用回数 ([0]が0より大きければ回数制限あり)
		/// </summary>
		public int[] countsMax_;
		/// <summary>
		/// 弾数(10倍値、-1:兵器のまま)
		/// </summary>
		public int shotNum_;
		/// <summary>
		/// 兵器を選ぶスキル
		/// </summary>
		public bool armsSelect_;
		/// <summary>
		/// 使える兵器のカテゴリ(空:すべて)
		/// </summary>
		public int[] armsCategories_;
		/// <summary>
		/// カードを選ぶスキル
		/// </summary>
		public bool cardSelect_;
		/// <summary>
		/// 付与効果のグループ(-1:なし)
		/// </summary>
		public int groupId_;
		/// <summary>
		/// 習得に必要なポイント(レベルごと)
		/// </summary>
		public int[] acquirePoints_;
		/// <summary>
		/// 効果 (効果ごとに {{{コマンド}}, レベルごとの値, ...})
		/// </summary>
		public int[][][][] potences_;
		/// <summary>
		/// 付与された効果の働き (potences_ と同じ形)
		/// </summary>
		public int[][][][] enchantPotence_;
		/// <summary>
		/// 使用者のSE
		/// </summary>
		public int seUser_;
		/// <summary>
		/// 使用者のエフェクト
		/// </summary>
		public int effectUser_;
		/// <summary>
		/// 対象のSE
		/// </summary>
		public int seTarget_;
		/// <summary>
		/// 対象のエフェクト
		/// </summary>
		public int effectTarget_;
		/// <summary>
		/// 効果付与時のSE
		/// </summary>
		public int enchantSeGive_;
		/// <summary>
		/// 効果付与時のエフェクト
		/// </summary>
		public int enchantEffectGive_;
		/// <summary>
		/// 効果付与時のステータスボックス演出
		/// </summary>
		public int enchantStatusBoxGive_;
		/// <summary>
		/// 効果発動時のSE
		/// </summary>
		public int enchantSeApply_;
		/// <summary>
		/// 効果発動時のエフェクト
		/// </summary>
		public int enchantEffectApply_;
		/// <summary>
		/// 効果発動時のステータスボックス演出
		/// </summary>
		public int enchantStatusBoxApply_;
		/// <summary>
		/// 使用時のステータスボックス演出の種類(-1:なし)
		/// </summary>
		public int statusBoxType_;
		/// <summary>
		/// 使用時のステータスボックス演出
		/// </summary>
		public int statusBoxEffect_;
		/// <summary>
		/// 使用時のテキスト
		/// </summary>
		public string[] textUse_;
		/// <summary>
		/// 使用して効果があった時のテキスト
		/// </summary>
		public string[] textUsePotence_;
		/// <summary>
		/// 効果付与時のテキスト
		/// </summary>
		public string[] textEnchant_;
		/// <summary>
		/// 効果発動時のテキスト
		/// </summary>
		public string[] textEnchantPotence_;
		/// <summary>
		/// 効果が消えた時のテキスト
		/// </summary>
		public string[] textEnchantLost_;

		///* 動的データ *///
		/// <summary>
		/// 発見状態
		/// </summary>
		public int state_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SkillData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public SkillData(string src)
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
			icon_ = JInteger.ParseInt(strs[c++]);
			type_ = JInteger.ParseInt(strs[c++]);
			target_ = JInteger.ParseInt(strs[c++]);
			targetArea_ = main.Util.GetIntArray(strs[c++]);
			attribute_ = JInteger.ParseInt(strs[c++]);
			fuels_ = main.Util.GetIntArray(strs[c++]);
			countsMax_ = main.Util.GetIntArray(strs[c++]);
			shotNum_ = JInteger.ParseInt(strs[c++]);
			armsSelect_ = JInteger.ParseInt(strs[c++]) == 1;
			armsCategories_ = main.Util.GetIntArray(strs[c++]);
			cardSelect_ = JInteger.ParseInt(strs[c++]) == 1;
			groupId_ = JInteger.ParseInt(strs[c++]);
			acquirePoints_ = main.Util.GetIntArray(strs[c++]);
			potences_ = ReadPotence(strs[c++]);
			enchantPotence_ = ReadPotence(strs[c++]);
			seUser_ = JInteger.ParseInt(strs[c++]);
			effectUser_ = JInteger.ParseInt(strs[c++]);
			seTarget_ = JInteger.ParseInt(strs[c++]);
			effectTarget_ = JInteger.ParseInt(strs[c++]);
			enchantSeGive_ = JInteger.ParseInt(strs[c++]);
			enchantEffectGive_ = JInteger.ParseInt(strs[c++]);
			enchantStatusBoxGive_ = JInteger.ParseInt(strs[c++]);
			enchantSeApply_ = JInteger.ParseInt(strs[c++]);
			enchantEffectApply_ = JInteger.ParseInt(strs[c++]);
			enchantStatusBoxApply_ = JInteger.ParseInt(strs[c++]);
			statusBoxType_ = JInteger.ParseInt(strs[c++]);
			statusBoxEffect_ = JInteger.ParseInt(strs[c++]);
			textUse_ = GetStringArray(strs[c++]);
			textUsePotence_ = GetStringArray(strs[c++]);
			textEnchant_ = GetStringArray(strs[c++]);
			textEnchantPotence_ = GetStringArray(strs[c++]);
			textEnchantLost_ = GetStringArray(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);

			// The target area is read as three entries; a shorter column leaves the rest unset.
			if (targetArea_.Length < 3)
			{
				targetArea_ = main.Util.ArrayExpand(targetArea_, 3, -1);
			}
			// fuels_[0] and countsMax_[0] are read by callers without a length check.
			if (fuels_.Length == 0)
			{
				fuels_ = new int[]{ 0 };
			}
			if (countsMax_.Length == 0)
			{
				countsMax_ = new int[]{ 0 };
			}
		}

		/// <summary>
		/// 効果の列: 効果ごとに ";" 区切り、各効果は Util.GetInt3Array の形
		/// </summary>
		/// <param name="src"> 列の文字列 </param>
		public static int[][][][] ReadPotence(string src)
		{
			if (src == null || src.Trim().Length == 0)
			{
				return new int[0][][][];
			}
			string[] parts = StringUtil.Split(src, ";");
			int[][][][] ret = new int[parts.Length][][][];
			for (int i = 0; i < parts.Length; i++)
			{
				ret[i] = main.Util.GetInt3Array(parts[i]);
			}
			return ret;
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
			ChangeState(STATE_UNFINDED);
			if (this.Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
			}
		}

		/// <summary>
		/// 復元
		/// </summary>
		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
		}

		/// <summary>
		/// スキルの種類
		/// </summary>
		public int GetSkillType()
		{
			return type_;
		}

		/// <summary>
		/// 習得に必要なポイント
		/// </summary>
		/// <param name="level"> 習得するレベル(1から) </param>
		/// <returns> ポイント、習得できないレベルは0 </returns>
		public int GetAcquirePoint(int level)
		{
			if (level < 1 || level > acquirePoints_.Length)
			{
				return 0;
			}
			return acquirePoints_[level - 1];
		}

		/// <summary>
		/// フィールドで使えるか
		/// </summary>
		public bool IsField()
		{
			return Check(FLAG_FIELD);
		}

		/// <summary>
		/// 戦闘中に使えるか
		/// </summary>
		public bool IsBattle()
		{
			return Check(FLAG_BATTLE);
		}

		/// <summary>
		/// オーラで強化されるか
		/// </summary>
		public bool IsUseAura()
		{
			return Check(FLAG_USE_AURA);
		}

		/// <summary>
		/// 歌か
		/// </summary>
		public bool IsSing()
		{
			return Check(FLAG_SING);
		}

		/// <summary>
		/// 付与する効果が悪い効果か
		/// </summary>
		public bool IsBadEnchant()
		{
			return Check(FLAG_BAD_ENCHANT);
		}

		/// <summary>
		/// 使うと戦闘モードに移るか
		/// </summary>
		public bool CheckTransitionBattle()
		{
			return Check(FLAG_BATTLE_MODE);
		}

		/// <summary>
		/// 弾数(10倍値)
		/// </summary>
		/// <param name="fighter"> 使用者 </param>
		/// <returns> 弾数、-1は兵器の弾数のまま </returns>
		public int GetShotNum(Fighter fighter)
		{
			return shotNum_;
		}

		/// <summary>
		/// 戦闘ごとの使用回数
		/// </summary>
		/// <param name="fighter"> 使用者 </param>
		public int GetCountMax(Fighter fighter)
		{
			return countsMax_[0];
		}

		/// <summary>
		/// 付与する効果
		/// </summary>
		/// <param name="fighter"> 使用者 </param>
		/// <param name="level"> スキルレベル </param>
		/// <param name="auraLevel"> オーラレベル(-1:なし) </param>
		/// <param name="item"> 使ったアイテム(null:スキル) </param>
		/// <returns> {付与する効果のスキルID, ターン数, 強さ}、付与しないスキルはnull </returns>
		public int[] GetEnchant(Fighter fighter, int level, int auraLevel, ItemData item)
		{
			for (int i = 0; i < potences_.Length; i++)
			{
				if (CheckCommand(GetCommand(potences_[i]), e.ENCHANT))
				{
					return GetPotentValue(fighter, potences_[i], 1, this, level, auraLevel, item);
				}
			}
			return null;
		}

		/// <summary>
		/// 効果のコマンド
		/// </summary>
		/// <param name="param"> 効果 </param>
		/// <returns> コマンド、空の効果は-1 </returns>
		public static int GetCommand(int[][][] param)
		{
			if (param == null || param.Length == 0 || param[0].Length == 0 || param[0][0].Length == 0)
			{
				return -1;
			}
			return param[0][0][0];
		}

		/// <summary>
		/// コマンドの種類の確認
		/// </summary>
		/// <param name="command"> 効果コマンド </param>
		/// <param name="kind"> 種類 (SkillData.e) </param>
		public static bool CheckCommand(int command, int kind)
		{
			int k;
			if (command < 0)
			{
				return false;
			}
			else if (command < 10)
			{
				k = e.ATTACK;
			}
			else if (command < 20)
			{
				k = e.STATUS;
			}
			else if (command < 40)
			{
				k = e.ENCHANT;
			}
			else
			{
				k = e.POTENCE;
			}
			return k == kind;
		}

		/// <summary>
		/// 指定のコマンドの効果を探す
		/// </summary>
		/// <param name="potence"> 効果の並び </param>
		/// <param name="command"> 効果コマンド </param>
		/// <returns> 効果、無ければnull </returns>
		public static int[][][] GetPotentParam(int[][][][] potence, int command)
		{
			if (potence == null)
			{
				return null;
			}
			for (int i = 0; i < potence.Length; i++)
			{
				if (GetCommand(potence[i]) == command)
				{
					return potence[i];
				}
			}
			return null;
		}

		/// <summary>
		/// 指定のコマンドの効果を含むか
		/// </summary>
		/// <param name="potence"> 効果の並び(null可) </param>
		/// <param name="command"> 効果コマンド </param>
		public static bool CheckContainsPotence(int[][][][] potence, int command)
		{
			return GetPotentParam(potence, command) != null;
		}

		/// <summary>
		/// 効果の値
		/// </summary>
		/// <param name="fighter"> 使用者 </param>
		/// <param name="param"> 効果 </param>
		/// <param name="index"> 値の番号(1から、0はコマンド) </param>
		/// <param name="skill"> スキル </param>
		/// <param name="level"> スキルレベル </param>
		/// <param name="auraLevel"> オーラレベル(-1:なし) </param>
		/// <param name="item"> 使ったアイテム(null:スキル) </param>
		/// <returns> そのレベルの値の写し </returns>
		public static int[] GetPotentValue(Fighter fighter, int[][][] param, int index, SkillData skill, int level, int auraLevel, ItemData item)
		{
			if (param == null || index < 0 || index >= param.Length || param[index].Length == 0)
			{
				return new int[0];
			}
			int[][] rows = param[index];
			// Items and unlearned levels act at level 1; an aura, for skills that use it, acts as
			// auraLevel + 1 extra levels. The level is capped at the last row.
			int lv = level < 1 ? 1 : level;
			if (auraLevel >= 0 && (skill == null || skill.IsUseAura()))
			{
				lv += auraLevel + 1;
			}
			lv = main.AppData.Clamp(lv, 1, rows.Length);
			return main.Util.ArrayCopy(rows[lv - 1]);
		}
	}

}
