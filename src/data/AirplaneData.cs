namespace data
{
	using Seb = kairo.unity.ui.Seb;
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// 機体データ
	/// </summary>
	public class AirplaneData : BaseData
	{
		/// <summary>
		/// 初期フラグ:発見された
		/// </summary>
		public const int FLAG_INIT_FIND = 0x00000001;
		/// <summary>
		/// フラグ:飛行機雲を出す
		/// </summary>
		public const int FLAG_VAPOUR = 0x00000004;
		/// <summary>
		/// 発見ステータス
		/// </summary>
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		/// <summary>
		/// 塗装の名前(色の番号順)
		/// </summary>
		public static readonly string[] PAINTNAMES = new string[] { "PAINT0", "PAINT1", "PAINT2", "PAINT3", "PAINT4", "PAINT5", "PAINT6", "PAINT7" };
		/// <summary>
		/// パイロット向きの段階の境目(この値以上で一段上がる)
		/// </summary>
		public static readonly int[] COMPATI_BORDERS = new int[] { 50, 80, 100, 120 };

		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;

		/// <summary>
		/// 機体名
		/// </summary>
		public string name_;
		/// <summary>
		/// 画像(resAirplane_ の seb 番号)
		/// </summary>
		public int seb_;
		/// <summary>
		/// 標準の色
		/// </summary>
		public int color_;
		/// <summary>
		/// 塗装パターンの数(0:塗装できない)
		/// </summary>
		public int colorPattern_;
		/// <summary>
		/// コンテナの大きさ
		/// </summary>
		public int container_;
		/// <summary>
		/// レア度
		/// </summary>
		public int rare_;
		/// <summary>
		/// 価値
		/// </summary>
		public int value_;
		/// <summary>
		/// プロペラ機か
		/// </summary>
		public bool isPropeller_;
		/// <summary>
		/// 元になった機体の型式
		/// </summary>
		public string originalModel_;
		/// <summary>
		/// 元になった機体の名前
		/// </summary>
		public string originalName_;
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
		/// 一度でも入手した
		/// </summary>
		public bool isAcquire_;
		/// <summary>
		/// 店で売っている
		/// </summary>
		public bool shopSale_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AirplaneData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public AirplaneData(string src)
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
			color_ = JInteger.ParseInt(strs[c++]);
			colorPattern_ = JInteger.ParseInt(strs[c++]);
			container_ = JInteger.ParseInt(strs[c++]);
			rare_ = JInteger.ParseInt(strs[c++]);
			value_ = JInteger.ParseInt(strs[c++]);
			isPropeller_ = JInteger.ParseInt(strs[c++]) == 1;
			originalModel_ = strs[c++];
			originalName_ = strs[c++];
			appearTerms_ = EventData.ReadScript(strs[c++]);
			findsScript_ = EventData.ReadScript(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);

			isAppearTerm_ = appearTerms_.Length > 0;
		}

		/// <summary>
		/// 状態の変更
		/// </summary>
		/// <param name="state"> 状態 </param>
		public void ChangeState(int state)
		{
			// Moving from unfound to found marks the model as new.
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
			isAcquire_ = false;
			shopSale_ = false;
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
			isAcquire_ = StreamUtil.ReadBoolean(stream);
			shopSale_ = StreamUtil.ReadBoolean(stream);
			color_ = StreamUtil.ReadByte(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteBoolean(os, isAcquire_);
			StreamUtil.WriteBoolean(os, shopSale_);
			// The colour painted on the model.
			StreamUtil.WriteByte(os, color_);
		}

		/// <summary>
		/// 機体名
		/// </summary>
		public string GetName()
		{
			return name_;
		}

		/// <summary>
		/// 価値
		/// </summary>
		public int GetValue()
		{
			return value_;
		}

		/// <summary>
		/// SebIOの取得
		/// </summary>
		/// <returns> SebIO </returns>
		public Seb GetSeb()
		{
			return apdat_.resAirplane_.seb[seb_];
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
		/// 入手したことにする
		/// </summary>
		public void SetAcquire()
		{
			if (state_ == STATE_UNFINDED)
			{
				ChangeState(STATE_FINDED);
			}
			isAcquire_ = true;
		}

		/// <summary>
		/// 能力値からパイロット向きの段階を得る
		/// </summary>
		/// <param name="value"> 能力値(％、100が標準) </param>
		/// <returns> 段階(0:最低～COMPATI_BORDERS.Length:最高、resCom_ 150 のフレーム) </returns>
		public static int GetCompatiFromValue(int value)
		{
			int compati = 0;
			for (int i = 0; i < COMPATI_BORDERS.Length; i++)
			{
				if (value >= COMPATI_BORDERS[i])
				{
					compati = i + 1;
				}
			}
			return compati;
		}
	}

}
