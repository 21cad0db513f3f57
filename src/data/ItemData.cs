namespace data
{
	using DataPack = game.DataPack;
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// アイテムデータ
	/// </summary>
	public class ItemData : BaseData
	{
		/// <summary>
		/// 初期フラグ:発見された
		/// </summary>
		public const int FLAG_INIT_FIND = 0x00000001;
		/// <summary>
		/// フラグ:通常くじの景品
		/// </summary>
		public const int FLAG_LOT_NORMAL = 0x00000008;
		/// <summary>
		/// フラグ:特別くじの景品
		/// </summary>
		public const int FLAG_LOT_SPECIAL = 0x00000010;
		/// <summary>
		/// フラグ:カメラ
		/// </summary>
		public const int FLAG_CAMERA = 0x00000100;
		/// <summary>
		/// フラグ:倉庫に置ける(溢れた分を売る対象)
		/// </summary>
		public const int FLAG_STOCK = 0x00000200;
		/// <summary>
		/// フラグ:通常のフィールドで手に入る
		/// </summary>
		public const int FLAG_FIELD_DROP = 0x00001000;
		/// <summary>
		/// フラグ:入手数をまとめて知らせる
		/// </summary>
		public const int FLAG_NOTICE_TOTAL = 0x00002000;

		/// <summary>
		/// 状態:未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;
		/// <summary>
		/// 状態:発見
		/// </summary>
		public const int STATE_FINDED = 1;
		/// <summary>
		/// 状態:使用済み(譲渡アイテム)
		/// </summary>
		public const int STATE_USED = 3;
		/// <summary>
		/// 状態:準備中
		/// </summary>
		public const int STATE_PREPARE = 4;

		/// <summary>
		/// カテゴリ:素材
		/// </summary>
		public const int CATEGORY_MATERIAL = 2;
		/// <summary>
		/// カテゴリ:たまご (日々の贈り物、かぼちゃ屋)
		/// </summary>
		public const int CATEGORY_EGG = 6;
		/// <summary>
		/// カテゴリ:種 (かぼちゃ屋)
		/// </summary>
		public const int CATEGORY_SEED = 7;
		/// <summary>
		/// カテゴリ:メダルショップ
		/// </summary>
		public const int CATEGORY_MEDALSHOP = 9;

		/// <summary>
		/// メダルショップのグループ:並ばない
		/// </summary>
		public const int MEDALSHOP_GROUP_NONE = -1;
		/// <summary>
		/// メダルショップのグループ:売り場の分類(data_[0][0] が売り場の番号)
		/// </summary>
		public const int MEDALSHOP_GROUP_CATEGORY = 0;
		/// <summary>
		/// メダルショップのグループ:特別な案内(インストール、紹介など)
		/// </summary>
		public const int MEDALSHOP_GROUP_SPECIAL = 4;

		/// <summary>
		/// ツールの効果(toolUseEffect_[0]):カード(0～5)
		/// </summary>
		public const int TOOL_CARD_FIRST = 0;
		public const int TOOL_CARD_LAST = 5;
		/// <summary>
		/// ツールの効果:エネルギー
		/// </summary>
		public const int TOOL_ENERGY = 6;
		/// <summary>
		/// ツールの効果:闘気
		/// </summary>
		public const int TOOL_AURA = 7;
		/// <summary>
		/// ツールの効果:スタミナ回復の加速(toolUseEffect_[1] ％)
		/// </summary>
		public const int TOOL_STAMINA = 9;

		/// <summary>
		/// 素材関連データの種類:キャラクター
		/// </summary>
		public const int RELATION_CHARA = 3;

		/// <summary>
		/// 改良効果の番号から、パーツの性能(PartsData.speck)の番号への対応(-1:性能でない効果)
		/// </summary>
		public static readonly int[] REINEFFSPECKS = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, -1, -1, -1, -1 };

		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;

		/// <summary>
		/// アイテム名
		/// </summary>
		public string name_;
		/// <summary>
		/// カテゴリ
		/// </summary>
		public int category_;
		/// <summary>
		/// アイコン番号(resCom_ 9 のフレーム)
		/// </summary>
		public int icon_;
		/// <summary>
		/// 説明
		/// </summary>
		public string explain_;
		/// <summary>
		/// レア度
		/// </summary>
		public int rare_;
		/// <summary>
		/// 価値
		/// </summary>
		public int value_;
		/// <summary>
		/// ドロップの優先度
		/// </summary>
		public int priority_;
		/// <summary>
		/// 値段
		/// </summary>
		public long price_;
		/// <summary>
		/// 買うたびに上がる値段(％、0:上がらない)
		/// </summary>
		public int raise_;
		/// <summary>
		/// カテゴリごとのデータ(譲渡先ID、売り場の番号など)
		/// </summary>
		public int[][] data_;
		/// <summary>
		/// 改良で組み合わせた時の効果 {相手のアイテムID, 値}
		/// </summary>
		public int[][] combinations_;
		/// <summary>
		/// 合成経験値(-1:価値とレア度から計算する)
		/// </summary>
		public int composeExp_;
		/// <summary>
		/// 合成での耐久値(-1:合成に使えない)
		/// </summary>
		public int composeDurability_;
		/// <summary>
		/// ツールの強さ(カメラの撮影間隔の％など)
		/// </summary>
		public int toolValue_;
		/// <summary>
		/// ツールの効果時間(分、-1:時間で切れない)
		/// </summary>
		public int toolUseTime_;
		/// <summary>
		/// ツールの効果 {効果(TOOL_*), 値[, 値の上限]}
		/// </summary>
		public int[] toolUseEffect_;
		/// <summary>
		/// お弁当の効果値(0以下:表示しない)
		/// </summary>
		public int lunchPotentValue_;
		/// <summary>
		/// お弁当の効果範囲(0:リーダー、2:フィールド全体、他:全員)
		/// </summary>
		public int lunchTargetRange_;
		/// <summary>
		/// お弁当の効果(SkillData.ReadPotence の書式)
		/// </summary>
		public int[][][][] lunchPotence_;
		/// <summary>
		/// 通常の店で売る
		/// </summary>
		public bool isSaleNormal_;
		/// <summary>
		/// かぼちゃ屋で売る
		/// </summary>
		public bool isSalePumpkin_;
		/// <summary>
		/// メダルショップのグループ(MEDALSHOP_GROUP_*)
		/// </summary>
		public int medalshopGroup_;
		/// <summary>
		/// メダルショップの基本の値段(青空メダル)
		/// </summary>
		public int medalshopBaseCost_;
		/// <summary>
		/// 値上がりする連続購入数(-1:値上がりしない)
		/// </summary>
		public int medalshopRaiseBuyNum_;
		/// <summary>
		/// 値上がりの補正
		/// </summary>
		public int medalshopRaiseRevise_;
		/// <summary>
		/// 値上がりが日をまたいでも残る
		/// </summary>
		public bool medalshopRaisePermanence_;
		/// <summary>
		/// 関連データ {種類, ID} (種類 3:キャラクター、他:パックした要素、-1:なし)
		/// </summary>
		public int[] medalRelation_;
		/// <summary>
		/// 関連データ(medalRelation_ から NewGame で作る、なければ null)
		/// </summary>
		public DataPack medalRelationData_;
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
		/// <summary>
		/// 入手時スクリプト
		/// </summary>
		public int[][] getScript_;
		/// <summary>
		/// 使用時スクリプト
		/// </summary>
		public int[][] execsScript_;

		///* 動的データ *///
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;
		/// <summary>
		/// 新しく発見された
		/// </summary>
		public bool new_;
		/// <summary>
		/// 一覧で見た
		/// </summary>
		public bool read_;
		/// <summary>
		/// 未発見のまま new を付けた
		/// </summary>
		public bool hiddenNew_;
		/// <summary>
		/// 分析した
		/// </summary>
		public bool analyzed_;
		/// <summary>
		/// 店で売っている
		/// </summary>
		public bool shopSale_;
		/// <summary>
		/// ランダムクエストの収集対象になる
		/// </summary>
		public bool isCollectRandomQuest_;
		/// <summary>
		/// 今の値段(青空メダル)
		/// </summary>
		public int medalCost_;
		/// <summary>
		/// その日の連続購入数
		/// </summary>
		public int buyContinues_;
		/// <summary>
		/// 累計購入数
		/// </summary>
		public int buyNum_;
		/// <summary>
		/// 最後に買った時刻(ms)
		/// </summary>
		public long lastBuyTime_;
		/// <summary>
		/// 値上がりした回数
		/// </summary>
		public int raiseCount_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ItemData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public ItemData(string src)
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
			icon_ = JInteger.ParseInt(strs[c++]);
			explain_ = strs[c++];
			rare_ = JInteger.ParseInt(strs[c++]);
			value_ = JInteger.ParseInt(strs[c++]);
			priority_ = JInteger.ParseInt(strs[c++]);
			price_ = JInteger.ParseInt(strs[c++]);
			raise_ = JInteger.ParseInt(strs[c++]);
			data_ = main.Util.GetInt2Array(strs[c++]);
			combinations_ = main.Util.GetInt2Array(strs[c++]);
			composeExp_ = JInteger.ParseInt(strs[c++]);
			composeDurability_ = JInteger.ParseInt(strs[c++]);
			toolValue_ = JInteger.ParseInt(strs[c++]);
			toolUseTime_ = JInteger.ParseInt(strs[c++]);
			toolUseEffect_ = main.Util.GetIntArray(strs[c++]);
			lunchPotentValue_ = JInteger.ParseInt(strs[c++]);
			lunchTargetRange_ = JInteger.ParseInt(strs[c++]);
			lunchPotence_ = SkillData.ReadPotence(strs[c++]);
			isSaleNormal_ = JInteger.ParseInt(strs[c++]) == 1;
			isSalePumpkin_ = JInteger.ParseInt(strs[c++]) == 1;
			medalshopGroup_ = JInteger.ParseInt(strs[c++]);
			medalshopBaseCost_ = JInteger.ParseInt(strs[c++]);
			medalshopRaiseBuyNum_ = JInteger.ParseInt(strs[c++]);
			medalshopRaiseRevise_ = JInteger.ParseInt(strs[c++]);
			medalshopRaisePermanence_ = JInteger.ParseInt(strs[c++]) == 1;
			medalRelation_ = main.Util.GetIntArray(strs[c++]);
			appearTerms_ = EventData.ReadScript(strs[c++]);
			findsScript_ = EventData.ReadScript(strs[c++]);
			getScript_ = EventData.ReadScript(strs[c++]);
			execsScript_ = EventData.ReadScript(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);

			isAppearTerm_ = appearTerms_.Length > 0;
			// An empty effect column reads as "no effect", so toolUseEffect_[0] can always be
			// tested.
			if (toolUseEffect_.Length == 0)
			{
				toolUseEffect_ = new int[] { -1, 0 };
			}
		}

		/// <summary>
		/// 状態の変更
		/// </summary>
		/// <param name="state"> 状態 </param>
		public void ChangeState(int state)
		{
			// Moving from unfound to found marks the item as new.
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
			read_ = false;
			hiddenNew_ = false;
			analyzed_ = false;
			shopSale_ = false;
			isCollectRandomQuest_ = false;
			medalCost_ = medalshopBaseCost_;
			buyContinues_ = 0;
			buyNum_ = 0;
			lastBuyTime_ = 0L;
			raiseCount_ = 0;
			if (this.Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
				new_ = false;
			}

			// The related data points into other tables, which are all loaded before NewGame.
			medalRelationData_ = null;
			if (medalRelation_.Length >= 2 && medalRelation_[0] != -1)
			{
				if (medalRelation_[0] == RELATION_CHARA)
				{
					medalRelationData_ = new DataPack(apdat_.characters_[medalRelation_[1]]);
				}
				else
				{
					medalRelationData_ = apdat_.UnpackElements(medalRelation_[1]);
				}
			}
		}

		/// <summary>
		/// 復元
		/// </summary>
		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			read_ = StreamUtil.ReadBoolean(stream);
			hiddenNew_ = StreamUtil.ReadBoolean(stream);
			analyzed_ = StreamUtil.ReadBoolean(stream);
			shopSale_ = StreamUtil.ReadBoolean(stream);
			isCollectRandomQuest_ = StreamUtil.ReadBoolean(stream);
			medalCost_ = StreamUtil.ReadInt(stream);
			buyContinues_ = StreamUtil.ReadInt(stream);
			buyNum_ = StreamUtil.ReadInt(stream);
			lastBuyTime_ = StreamUtil.ReadLong(stream);
			raiseCount_ = StreamUtil.ReadInt(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteBoolean(os, read_);
			StreamUtil.WriteBoolean(os, hiddenNew_);
			StreamUtil.WriteBoolean(os, analyzed_);
			StreamUtil.WriteBoolean(os, shopSale_);
			StreamUtil.WriteBoolean(os, isCollectRandomQuest_);
			StreamUtil.WriteInt(os, medalCost_);
			StreamUtil.WriteInt(os, buyContinues_);
			StreamUtil.WriteInt(os, buyNum_);
			StreamUtil.WriteLong(os, lastBuyTime_);
			StreamUtil.WriteInt(os, raiseCount_);
		}

		/// <summary>
		/// アイテム名
		/// </summary>
		public string GetName()
		{
			return name_;
		}

		/// <summary>
		/// 価値
		/// </summary>
		/// <param name="withRare"> レア度を足すか </param>
		/// <returns> 価値(withRare なら レア度を足した値) </returns>
		public int GetValue(bool withRare)
		{
			if (withRare)
			{
				return value_ + rare_;
			}
			return value_;
		}

		/// <summary>
		/// 全品質の所持数
		/// </summary>
		public long GetStock()
		{
			return apdat_.GetStockItem(id_);
		}

		/// <summary>
		/// 所持数を増やす(品質0、負の数で減らす)
		/// </summary>
		/// <param name="stock"> 個数 </param>
		public void AddStock(long stock)
		{
			apdat_.AddStockItem(id_, stock);
		}

		/// <summary>
		/// 値段(値上がりを含む)
		/// </summary>
		public long GetPrice()
		{
			return price_ + price_ * raise_ * raiseCount_ / 100;
		}

		/// <summary>
		/// 値段を上げる(raise_ が0なら上がらない)
		/// </summary>
		public void RaisePrice()
		{
			if (raise_ > 0)
			{
				raiseCount_++;
			}
		}

		/// <summary>
		/// メダルショップの今の値段.
		/// 前に買ったのが今日より前なら、連続購入数を戻し、日をまたがない値上がりも戻す。
		/// </summary>
		/// <returns> 青空メダルの枚数 </returns>
		public int GetMedalCost()
		{
			if (buyContinues_ > 0 && GetDay(lastBuyTime_) < GetDay(main.AppData.GetTimeMillis()))
			{
				buyContinues_ = 0;
				if (!medalshopRaisePermanence_)
				{
					medalCost_ = medalshopBaseCost_;
				}
			}
			return medalCost_;
		}

		/// <summary>
		/// 時刻の日付 (年*10000 + 月*100 + 日)
		/// </summary>
		private int GetDay(long time)
		{
			int[] cal = apdat_.GetCalendar(time, false);
			return cal[0] * 10000 + cal[1] * 100 + cal[2];
		}

		/// <summary>
		/// メダルショップの売り場の分類か(data_[0][0] が売り場の番号)
		/// </summary>
		public bool IsMedalshopCategory()
		{
			return medalshopGroup_ == MEDALSHOP_GROUP_CATEGORY;
		}

		/// <summary>
		/// メダルショップに並んでいるか
		/// </summary>
		public bool IsExhibitMedalshop()
		{
			return medalshopGroup_ != MEDALSHOP_GROUP_NONE && state_ == STATE_FINDED;
		}

		/// <summary>
		/// 改良で組み合わせた時の効果
		/// </summary>
		/// <param name="itemId"> 相手のアイテムID </param>
		/// <returns> 効果の値、組み合わせが無ければ0 </returns>
		public int GetCombination(int itemId)
		{
			for (int i = 0; i < combinations_.Length; i++)
			{
				if (combinations_[i][0] == itemId)
				{
					return combinations_[i][1];
				}
			}
			return 0;
		}

		/// <summary>
		/// ツールの効果時間
		/// </summary>
		/// <param name="num"> 使う個数(0以下は1個) </param>
		/// <returns> ミリ秒、時間で切れないツールは0 </returns>
		public long GetUseItemTime(int num)
		{
			if (toolUseTime_ == -1)
			{
				return 0L;
			}
			return main.AppData.ClampMin(num, 1) * (long) toolUseTime_ * 60L * 1000L;
		}

		/// <summary>
		/// パイロットに使うツールか(カード、エネルギー、闘気)
		/// </summary>
		public bool IsUseCafePilot()
		{
			int command = toolUseEffect_[0];
			return TOOL_CARD_FIRST <= command && command <= TOOL_AURA;
		}

		/// <summary>
		/// カフェで使えるツールか(パイロットに使うものと、スタミナ回復の加速)
		/// </summary>
		public bool IsUseCafe()
		{
			return IsUseCafePilot() || toolUseEffect_[0] == TOOL_STAMINA;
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
	}

}
