namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// パーツデータ
	/// </summary>
	public class PartsData : BaseData
	{
		/// <summary>
		/// 性能(speck_)の番号
		/// </summary>
		public enum speck
		{
			/// <summary>
			/// 重量
			/// </summary>
			WEIGHT = 0,
			/// <summary>
			/// 積載量
			/// </summary>
			PAYLOAD = 1,
			/// <summary>
			/// 弾数(積める弾の上限)
			/// </summary>
			BULLET = 10,
			/// <summary>
			/// 改良スロット数
			/// </summary>
			SLOT = 11,
			/// <summary>
			/// 前列を狙える(1:可)
			/// </summary>
			FORWARD = 16,
			/// <summary>
			/// 中列を狙える(1:可)
			/// </summary>
			CENTER = 17,
		}

		/// <summary>
		/// 初期フラグ:発見された
		/// </summary>
		public const int FLAG_INIT_FIND = 0x00000001;
		/// <summary>
		/// 発見ステータス
		/// </summary>
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		/// <summary>
		/// 攻撃できる場所:地上
		/// </summary>
		public const int AREA_GROUND = 0x01;
		/// <summary>
		/// 攻撃できる場所:空中
		/// </summary>
		public const int AREA_AIR = 0x02;

		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;

		/// <summary>
		/// パーツ名
		/// </summary>
		public string name_;
		/// <summary>
		/// カテゴリ(partsCategoryData_ の番号)
		/// </summary>
		public int category_;
		/// <summary>
		/// レア度
		/// </summary>
		public int rare_;
		/// <summary>
		/// 価値
		/// </summary>
		public int value_;
		/// <summary>
		/// 画像(resParts_ のフレーム、-1:画像なし)
		/// </summary>
		public int image_;
		/// <summary>
		/// 描画領域 {x, y, w, h}
		/// </summary>
		public int[] rect_;
		/// <summary>
		/// カートに載せる時のずれ {x, y}
		/// </summary>
		public int[] cartOffset_;
		/// <summary>
		/// 弾(bulletData_ の番号、-1:弾なし=武装でない)
		/// </summary>
		public int bullet_;
		/// <summary>
		/// 弾を描く位置 {x, y}
		/// </summary>
		public int[][] bulletPoints_;
		/// <summary>
		/// 弾を常に描く
		/// </summary>
		public bool showBulletAlways_;
		/// <summary>
		/// 一箇所からの発射数
		/// </summary>
		public int shotNum_;
		/// <summary>
		/// 攻撃対象(-1:指定なし)
		/// </summary>
		public int target_;
		/// <summary>
		/// 攻撃できる場所(AREA_*)
		/// </summary>
		public int area_;
		/// <summary>
		/// 性能(speck の番号順)
		/// </summary>
		public int[] speck_;
		/// <summary>
		/// 入手に必要な技術 {技術ID, レベル}
		/// </summary>
		public int[][] technologies_;
		/// <summary>
		/// かぼちゃ屋で売る
		/// </summary>
		public bool isSalePumpkin_;
		/// <summary>
		/// 出現条件スクリプト
		/// </summary>
		public int[][] appearTerms_;
		/// <summary>
		/// 出現条件があるか
		/// </summary>
		public bool isAppearTerm_;
		/// <summary>
		/// 発見時スクリプト
		/// </summary>
		public int[][] findsScript_;

		///* 動的データ *///
		/// <summary>
		/// 発見状態
		/// </summary>
		public int state_;
		/// <summary>
		/// 新しく発見された
		/// </summary>
		public bool new_;
		/// <summary>
		/// 入手した数
		/// </summary>
		public int haveCount_;
		/// <summary>
		/// 店で売っている
		/// </summary>
		public bool shopSale_;
		/// <summary>
		/// 改良に使ったことのあるアイテム(アイテムIDごと)
		/// </summary>
		public bool[] findReinforce_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PartsData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public PartsData(string src)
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
			category_ = JInteger.ParseInt(strs[c++]);
			rare_ = JInteger.ParseInt(strs[c++]);
			value_ = JInteger.ParseInt(strs[c++]);
			image_ = JInteger.ParseInt(strs[c++]);
			rect_ = main.Util.GetIntArray(strs[c++]);
			cartOffset_ = main.Util.GetIntArray(strs[c++]);
			bullet_ = JInteger.ParseInt(strs[c++]);
			bulletPoints_ = main.Util.GetInt2Array(strs[c++]);
			showBulletAlways_ = JInteger.ParseInt(strs[c++]) == 1;
			shotNum_ = JInteger.ParseInt(strs[c++]);
			target_ = JInteger.ParseInt(strs[c++]);
			area_ = JInteger.ParseInt(strs[c++]);
			speck_ = main.Util.GetIntArray(strs[c++]);
			technologies_ = main.Util.GetInt2Array(strs[c++]);
			isSalePumpkin_ = JInteger.ParseInt(strs[c++]) == 1;
			appearTerms_ = EventData.ReadScript(strs[c++]);
			findsScript_ = EventData.ReadScript(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);

			isAppearTerm_ = appearTerms_.Length > 0;
			// Missing offsets read as zero, so callers can index both.
			if (cartOffset_.Length < 2)
			{
				cartOffset_ = main.Util.ArrayExpand(cartOffset_, 2, 0);
			}
		}

		/// <summary>
		/// 状態の変更
		/// </summary>
		/// <param name="state"> 状態 </param>
		public void ChangeState(int state)
		{
			// Moving from unfound to found marks the part as new.
			if (state_ == STATE_UNFINDED && state == STATE_FINDED)
			{
				new_ = true;
			}
			state_ = state;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void NewGame()
		{
			state_ = STATE_UNFINDED;
			new_ = false;
			haveCount_ = 0;
			shopSale_ = false;
			// One entry per item id; the item table is loaded before NewGame runs. Without it the
			// list starts empty and grows in SetFindReinforce.
			int itemNum = 0;
			if ((object) apdat_ != null && apdat_.itemData_ != null)
			{
				itemNum = apdat_.itemData_.Length;
			}
			findReinforce_ = new bool[itemNum];
			if (this.Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
				new_ = false;
			}
		}

		/// <summary>
		/// 復元
		/// </summary>
		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			haveCount_ = StreamUtil.ReadShort(stream);
			shopSale_ = StreamUtil.ReadBoolean(stream);
			// Saved with the item count of that time; the list grows if the save has more.
			int len = StreamUtil.ReadShort(stream);
			for (int i = 0; i < len; i++)
			{
				bool find = StreamUtil.ReadBoolean(stream);
				if (find)
				{
					SetFindReinforce(i, true);
				}
			}
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteShort(os, haveCount_);
			StreamUtil.WriteBoolean(os, shopSale_);
			StreamUtil.WriteShort(os, findReinforce_.Length);
			for (int i = 0; i < findReinforce_.Length; i++)
			{
				StreamUtil.WriteBoolean(os, findReinforce_[i]);
			}
		}

		/// <summary>
		/// 価値
		/// </summary>
		public int GetValue()
		{
			return value_;
		}

		/// <summary>
		/// 武装か(弾を撃つか)
		/// </summary>
		public bool IsArms()
		{
			return bullet_ != -1;
		}

		/// <summary>
		/// 弾データ
		/// </summary>
		/// <returns> 弾データ、武装でなければ null </returns>
		public BulletData GetBullet()
		{
			if (bullet_ == -1)
			{
				return null;
			}
			return apdat_.bulletData_[bullet_];
		}

		/// <summary>
		/// 最大まで撃つ場合の発射数(発射位置ごとの発射数×発射位置の数)
		/// </summary>
		public int GetBulletTotal()
		{
			return shotNum_ * main.AppData.ClampMin(bulletPoints_.Length, 1);
		}

		/// <summary>
		/// 空中を攻撃できるか
		/// </summary>
		public bool IsAttackToAir()
		{
			return (area_ & AREA_AIR) != 0;
		}

		/// <summary>
		/// 地上を攻撃できるか
		/// </summary>
		public bool IsAttackToGround()
		{
			return (area_ & AREA_GROUND) != 0;
		}

		/// <summary>
		/// 入手できるか(必要な技術のレベルが全て足りているか)
		/// </summary>
		public bool CheckAcquirePossible()
		{
			for (int i = 0; i < technologies_.Length; i++)
			{
				int[] tech = technologies_[i];
				if (apdat_.technologyData_[tech[0]].level_ < tech[1])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 出現条件を満たしているか
		/// </summary>
		public bool CheckAppearTerm()
		{
			return apdat_.CheckTermScript(appearTerms_);
		}

		/// <summary>
		/// 発見する
		/// </summary>
		public void Find()
		{
			Find(true);
		}

		/// <summary>
		/// 発見する
		/// </summary>
		/// <param name="popup"> 発見のポップアップを出すか </param>
		public void Find(bool popup)
		{
			ChangeState(STATE_FINDED);
			apdat_.ExecuteScript(findsScript_, popup, name_, null, 0);
		}

		/// <summary>
		/// 店での販売を始める
		/// </summary>
		/// <param name="popup"> 新商品として知らせるか(new マークを付ける) </param>
		public void StartShopSale(bool popup)
		{
			if (shopSale_)
			{
				return;
			}
			shopSale_ = true;
			if (popup)
			{
				new_ = true;
			}
		}

		/// <summary>
		/// 改良に使ったアイテムを記録する
		/// </summary>
		/// <param name="itemId"> アイテムID </param>
		/// <param name="find"> 記録するか(false で消す) </param>
		public void SetFindReinforce(int itemId, bool find)
		{
			if (itemId < 0)
			{
				return;
			}
			if (itemId >= findReinforce_.Length)
			{
				bool[] ary = new bool[itemId + 1];
				System.Array.Copy(findReinforce_, ary, findReinforce_.Length);
				findReinforce_ = ary;
			}
			findReinforce_[itemId] = find;
		}
	}

}
