namespace data
{
	using Seb = kairo.unity.ui.Seb;
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// 生物(敵)データ
	/// </summary>
	public class CreatureData : BaseData
	{
		/// <summary>
		/// フラグ:飛行する(空以外の場所でも飛んでいる)
		/// </summary>
		public const int FLAG_FLYING = 0x00000001;
		/// <summary>
		/// フラグ:その場から動かない
		/// </summary>
		public const int FLAG_FIXED = 0x00000002;
		/// <summary>
		/// フラグ:クエストの抽選に出る野生の生物
		/// </summary>
		public const int FLAG_WILD = 0x00000020;
		/// <summary>
		/// フラグ:抽選から除外
		/// </summary>
		public const int FLAG_EXCLUDE = 0x00000200;

		/// <summary>
		/// 発見ステータス
		/// </summary>
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;

		/// <summary>
		/// 行動パターン
		/// </summary>
		public static class actionPattern
		{
			/// <summary>
			/// 通常
			/// </summary>
			public const int NORMAL = 0;
			/// <summary>
			/// 逃げる(ターンが進むほど逃げやすい)
			/// </summary>
			public const int SLOT = 1;
			/// <summary>
			/// 踏み出す(ターンが進むほど前に出る)
			/// </summary>
			public const int FUMIDASHI = 2;
		}

		/// <summary>
		/// 場所の名前(0..2、2が空)
		/// </summary>
		public static readonly string[] AREANAMES = new string[]{ "area0", "area1", "area2" };

		/// <summary>
		/// 写真のランクごとの写真ポイント
		/// </summary>
		public static readonly int[] PHOTORANKPOINT = new int[]{ 1, 2, 3, 5 };

		/// <summary>
		/// 地形の数
		/// </summary>
		public const int LANDFORM_NUM = 10;

		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;

		/// <summary>
		/// 名前
		/// </summary>
		public string name_;
		/// <summary>
		/// SEB番号(形状ファイルの番号も兼ねる)
		/// </summary>
		public int seb_;
		/// <summary>
		/// 一括画像の番号(-1:SEBごとの画像)
		/// </summary>
		public int image_;
		/// <summary>
		/// 属性
		/// </summary>
		public int attribute_;
		/// <summary>
		/// 強さ(ランク)
		/// </summary>
		public int strength_;
		/// <summary>
		/// レア度 0..3
		/// </summary>
		public int rare_;
		/// <summary>
		/// 基本の場所(2:空)
		/// </summary>
		public int baseArea_;
		/// <summary>
		/// 出現できる場所
		/// </summary>
		public int[] areas_;
		/// <summary>
		/// 地形ごとの生息率
		/// </summary>
		public int[] habitats_;
		/// <summary>
		/// 行動パターン
		/// </summary>
		public int actionPattern_;
		/// <summary>
		/// 行動データ(行動ごとの数値の列)
		/// </summary>
		public int[][] actionData_;
		/// <summary>
		/// 行動時のテキスト
		/// </summary>
		public string[] actionTexts_;
		/// <summary>
		/// 行動後のテキスト
		/// </summary>
		public string[] actionTextsAfter_;
		/// <summary>
		/// 写真ポイントの上限
		/// </summary>
		public int photoPointMax_;
		/// <summary>
		/// アニメーション速度
		/// </summary>
		public int animationSpeed_;

		///* 動的データ *///
		/// <summary>
		/// 発見状態
		/// </summary>
		public int state_;
		/// <summary>
		/// 写真ポイント
		/// </summary>
		public int photoPoint_;
		/// <summary>
		/// 最高の写真ランク(-1:未撮影)
		/// </summary>
		public int photoBestRank_;
		/// <summary>
		/// 最高の写真を撮ったステージ
		/// </summary>
		public int photoBestStage_;
		/// <summary>
		/// 最高の写真を撮ったキャラ
		/// </summary>
		public int photoBestChara_;
		/// <summary>
		/// 撮影回数
		/// </summary>
		public int photoCount_;
		/// <summary>
		/// 新しく撮影された
		/// </summary>
		public bool photoNew_;
		/// <summary>
		/// 使用中(資源を読み込む対象)か (保存しない)
		/// </summary>
		public bool use_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CreatureData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public CreatureData(string src)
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
			seb_ = JInteger.ParseInt(strs[c++]);
			image_ = JInteger.ParseInt(strs[c++]);
			attribute_ = JInteger.ParseInt(strs[c++]);
			strength_ = JInteger.ParseInt(strs[c++]);
			rare_ = JInteger.ParseInt(strs[c++]);
			baseArea_ = JInteger.ParseInt(strs[c++]);
			areas_ = main.Util.GetIntArray(strs[c++]);
			habitats_ = main.Util.GetIntArray(strs[c++]);
			actionPattern_ = JInteger.ParseInt(strs[c++]);
			actionData_ = main.Util.GetInt2Array(strs[c++]);
			actionTexts_ = GetStringArray(strs[c++]);
			actionTextsAfter_ = GetStringArray(strs[c++]);
			photoPointMax_ = JInteger.ParseInt(strs[c++]);
			animationSpeed_ = JInteger.ParseInt(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);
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
			photoPoint_ = 0;
			photoBestRank_ = -1;
			photoBestStage_ = -1;
			photoBestChara_ = -1;
			photoCount_ = 0;
			photoNew_ = false;
			use_ = false;
		}

		/// <summary>
		/// 復元
		/// </summary>
		public override void Deserialize(InputStream stream)
		{
			// Same order as Serialize.
			state_ = StreamUtil.ReadByte(stream);
			photoPoint_ = StreamUtil.ReadInt(stream);
			photoBestRank_ = StreamUtil.ReadByte(stream);
			photoBestStage_ = StreamUtil.ReadInt(stream);
			photoBestChara_ = StreamUtil.ReadInt(stream);
			photoCount_ = StreamUtil.ReadInt(stream);
			photoNew_ = StreamUtil.ReadBoolean(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteInt(os, photoPoint_);
			StreamUtil.WriteByte(os, photoBestRank_);
			StreamUtil.WriteInt(os, photoBestStage_);
			StreamUtil.WriteInt(os, photoBestChara_);
			StreamUtil.WriteInt(os, photoCount_);
			StreamUtil.WriteBoolean(os, photoNew_);
		}

		/// <summary>
		/// 写真ポイントの上限
		/// </summary>
		public int GetPhotoPointMax()
		{
			return photoPointMax_;
		}

		/// <summary>
		/// 飛行しているか
		/// </summary>
		public bool IsFlying()
		{
			return Check(FLAG_FLYING);
		}

		/// <summary>
		/// 指定の場所に出られるか
		/// </summary>
		/// <param name="area"> 場所 </param>
		public bool IsArea(int area)
		{
			return main.Util.Search(areas_, area, 0, -1) != -1;
		}

		/// <summary>
		/// 地形の生息率
		/// </summary>
		/// <param name="landform"> 地形 </param>
		/// <returns> 生息率、0以下は生息しない </returns>
		public int GetHabitatRatio(int landform)
		{
			if (landform < 0 || landform >= habitats_.Length)
			{
				return 0;
			}
			return habitats_[landform];
		}

		/// <summary>
		/// 地区の生息率
		/// </summary>
		/// <param name="area"> 地区データ </param>
		public int GetHabitatRatio(AreaData area)
		{
			return GetHabitatRatio(area.baseLandform_);
		}

		/// <summary>
		/// 行動時のテキスト
		/// </summary>
		/// <param name="index"> 行動の番号 </param>
		/// <returns> テキスト、無ければ空文字 </returns>
		public string GetActionText(int index)
		{
			if (index < 0 || index >= actionTexts_.Length)
			{
				return string.Empty;
			}
			return actionTexts_[index];
		}

		/// <summary>
		/// 行動後のテキスト
		/// </summary>
		/// <param name="index"> 行動の番号 </param>
		/// <returns> テキスト、無ければnull </returns>
		public string GetActionTextAfter(int index)
		{
			if (index < 0 || index >= actionTextsAfter_.Length || actionTextsAfter_[index].Length == 0)
			{
				return null;
			}
			return actionTextsAfter_[index];
		}

		/// <summary>
		/// SEBの取得
		/// </summary>
		public Seb GetSeb()
		{
			return apdat_.resCreature_.seb[seb_];
		}

		/// <summary>
		/// 形状ファイルの番号
		/// </summary>
		public int GetShapeIndex()
		{
			// Shapes are loaded per creature SEB (LoadShapeData updates resCreature_.seb[index]).
			return seb_;
		}

		/// <summary>
		/// アニメーション速度
		/// </summary>
		public int GetAnimationSpeed()
		{
			return animationSpeed_;
		}

		/// <summary>
		/// 使用中にする
		/// </summary>
		public void Use()
		{
			use_ = true;
		}

		/// <summary>
		/// 使用をやめる
		/// </summary>
		public void Unuse()
		{
			use_ = false;
		}

		/// <summary>
		/// 倒した時の経験値
		/// </summary>
		/// <param name="level"> 生物のレベル </param>
		public int GetDropExp(int level)
		{
			// Strength is the rank; each rarity step counts as three ranks, the same scale that
			// FieldUnit gives pilots (rank 6 or 9).
			return GetValueFromRank(9, strength_ + rare_ * 3, level);
		}

		/// <summary>
		/// ランクとレベルからの値
		/// </summary>
		/// <param name="ratio"> 倍率 </param>
		/// <param name="rank"> ランク </param>
		/// <param name="level"> レベル </param>
		public static int GetValueFromRank(int ratio, int rank, int level)
		{
			// Grows linearly with both rank and level: ratio 9, rank 6, level 10 gives
			// 9 * 16 * 15 / 50 = 43.
			return ratio * (10 + rank) * (5 + level) / 50;
		}
	}

}
