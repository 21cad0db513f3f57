namespace data
{
	using DataPack = game.DataPack;
	using Graph = kairo.unity.graph.Graph;
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// 街データ
	/// </summary>
	public class TownData : BaseData
	{

		/// <summary>
		///**************************************************************************
		/// 定数定義(データファイルフォーマット)
		/// *************************************************************************
		/// </summary>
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
		/// 扱い商品のパラメータ
		/// </summary>
		/// <summary>
		/// アイテムＩＤ
		/// </summary>
		public const int ITEMP_ITEMID = 0;
		/// <summary>
		/// 無限か否か
		/// </summary>
		public const int ITEMP_INFINITY = 1;
		/// <summary>
		/// 成長開始時の％
		/// </summary>
		public const int ITEMP_GROWTH_BEGIN = 2;
		/// <summary>
		/// 成長開始時の個数
		/// </summary>
		public const int ITEMP_NUM_BEGIN = 3;
		/// <summary>
		/// 成長完了時の％
		/// </summary>
		public const int ITEMP_GROWTH_LAST = 4;
		/// <summary>
		/// 成長完了時の個数
		/// </summary>
		public const int ITEMP_NUM_LAST = 5;
		/// <summary>
		/// 値段の割引割増の割合
		/// </summary>
		public const int ITEMP_PRICE_RATIO = 6;
		/// <summary>
		/// 在庫アイテムの入荷率
		/// </summary>
		public const int ITEMP_ARRIVAL_RATIO = 7;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 地区データ
		/// </summary>
		public int field_;
		/// <summary>
		/// ステージデータ
		/// </summary>
		public int stage_;
		/// <summary>
		/// 街の名前
		/// </summary>
		public string name_;
		public int mapchip_;
		/// <summary>
		/// 番人PC
		/// </summary>
		public int chara_;
		/// <summary>
		/// 扱い商品
		/// </summary>
		public int[][] items_;
		/// <summary>
		/// 成長％ の補正値
		/// </summary>
		public int growthRevise_;
		/// <summary>
		/// 発見者スクリプト
		/// </summary>
		public int[][] findsScript_;
		/// <summary>
		/// フラグ情報
		/// </summary>
		public int state_;
		///* 動的データ *///
		/// <summary>
		/// 成長状況
		/// </summary>
		public int[] salesNum_;
		/// <summary>
		/// 販売個数
		/// </summary>
		public int[] salesTotal_;
		/// <summary>
		/// プレイヤーが買えるアイテムの累計個数
		/// </summary>
		public int[] buyItemNum_;
		/// <summary>
		/// 入荷完了の通知が来てるか
		/// </summary>
		public bool arrivalNoticeMsg_;
		/// <summary>
		/// 成長％
		/// </summary>
		public int growth_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TownData()
		{

		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public TownData(string src)
		{
			// The reference data is fetched once and shared by every town; later constructions
			// reuse it.
			if ((object) apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			this.Load(src);
		}

		/// <summary>
		/// 代入処理
		/// </summary>
		/// <param name="src">
		///            代入ソース </param>
		public void Load(string src)
		{

			// Columns are read strictly in file order, so inserting or removing a column shifts
			// every field after it.
			int c = 0;

			string[] strs = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(strs[c++]);
			field_ = JInteger.ParseInt(strs[c++]);
			name_ = strs[c++];
			mapchip_ = JInteger.ParseInt(strs[c++]);
			chara_ = JInteger.ParseInt(strs[c++]);
			items_ = main.Util.GetInt2Array(strs[c++]);
			growthRevise_ = JInteger.ParseInt(strs[c++]);
			findsScript_ = main.Util.GetInt2Array(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);

			// A -1 in a stock row means "use the default"; defaults are filled in here so the
			// growth math never sees -1.
			for (int i = 0; i < items_.Length; i++)
			{
				int[] endi = items_[i];
				if (endi[2] == -1)
				{
					endi[2] = 0;
				}
				// The end growth defaults to the start growth, which makes the growth span zero,
				// so the stock stays at the starting count.
				if (endi[4] == -1)
				{
					endi[4] = endi[2];
				}
				if (endi[3] == -1)
				{
					endi[3] = 1;
				}
				// The end count defaults to the start count, so an unset end gives a flat stock.
				if (endi[5] == -1)
				{
					endi[5] = endi[3];
				}
				// Price and arrival ratios default to 100, read as a percentage.
				if (endi[6] == -1)
				{
					endi[6] = 100;
				}
				if (endi[7] == -1)
				{
					endi[7] = 100;
				}
			}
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
			buyItemNum_ = new int[items_.Length];
			salesNum_ = new int[items_.Length];
			salesTotal_ = new int[items_.Length];
			arrivalNoticeMsg_ = false;
			stage_ = -1;
			growth_ = 0;
			// state_ is set directly and then again through ChangeState; ChangeState only assigns,
			// so both give the same result.
			state_ = STATE_UNFINDED;
			ChangeState(STATE_UNFINDED);

			// Towns flagged as found at start skip the unfound state.
			if (this.Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
			}
		}

		/// <summary>
		/// 復元
		/// </summary>
		/// <param name="stream"> InputStream </param>
		public override void Deserialize(InputStream stream)
		{
			// The layout must match Serialize field for field: state byte, flag, growth int, count
			// byte, then three bytes per item.
			state_ = StreamUtil.ReadByte(stream);
			arrivalNoticeMsg_ = StreamUtil.ReadBoolean(stream);
			growth_ = StreamUtil.ReadInt(stream);
			// The saved item count can differ from the current data; extra entries are still read
			// to keep the stream aligned, but they are dropped.
			int len = StreamUtil.ReadByte(stream);
			for (int i = 0; i < len; i++)
			{
				int ai = StreamUtil.ReadByte(stream);
				// NewGame must run first, or these arrays are null.
				if (i < buyItemNum_.Length)
				{
					buyItemNum_[i] = ai;
				}
				int bi = StreamUtil.ReadByte(stream);
				if (i < salesNum_.Length)
				{
					salesNum_[i] = bi;
				}
				int ci = StreamUtil.ReadByte(stream);
				if (i < salesTotal_.Length)
				{
					salesTotal_[i] = ci;
				}
			}
		}

		/// <summary>
		/// 保存
		/// </summary>
		/// <param name="os"> OutputStream </param>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, arrivalNoticeMsg_);
			StreamUtil.WriteInt(os, growth_);
			// Counts and values are cast to sbyte, so anything above 127 comes back negative if
			// ReadByte sign-extends, and above 255 it wraps.
			StreamUtil.WriteByte(os, (sbyte) items_.Length);
			for (int i = 0; i < items_.Length; i++)
			{
				StreamUtil.WriteByte(os, (sbyte) buyItemNum_[i]);
				StreamUtil.WriteByte(os, (sbyte) salesNum_[i]);
				StreamUtil.WriteByte(os, (sbyte) salesTotal_[i]);
			}
		}

		/// <summary>
		/// 成長率を取得
		/// </summary>
		/// <returns> 成長率 </returns>
		public int GetGrowth()
		{
			return growth_;
		}

		/// <summary>
		/// 最大数取得
		/// </summary>
		/// <param name="index">
		///            扱い商品の番号 </param>
		/// <returns> 最大数 </returns>
		public int GetItemMax(int index)
		{
			return GetItemMax(index, GetGrowth());
		}

		/// <summary>
		/// 最大数取得
		/// </summary>
		/// <param name="index">
		///            扱い商品の番号 </param>
		/// <param name="growth">
		///            街の成長率 </param>
		/// <returns> 最大数 </returns>
		public int GetItemMax(int index, int growth)
		{
			int[] endi = this.items_[index];

			// growth_ is held in hundredths of a percent; item thresholds are whole percents.
			int numAddition = endi[ITEMP_GROWTH_LAST] - endi[ITEMP_GROWTH_BEGIN];
			int numAmount = endi[ITEMP_NUM_LAST] - endi[ITEMP_NUM_BEGIN];

			// Example: growth 2500 is 25%, and with a begin of 20, millig is 5.
			int millig = (growth / 100) - endi[ITEMP_GROWTH_BEGIN];
			int max = 0;

			// Below the start threshold the item is not stocked and the result is 0.
			if (millig >= 0)
			{
				max = endi[ITEMP_NUM_BEGIN];
				if (numAddition > 0)
				{
					// Linear interpolation capped at the end count; begin 20%, last 40%, count 2
					// to 12, growth 30%: 2 + 10*10/20 = 7.
					max = main.AppData.ClampMax(max + (numAmount * millig / numAddition), endi[ITEMP_NUM_LAST]);
				}
			}

			return max;
		}

		/// <summary>
		/// 指定した数だけ販売させるための成長率取得.
		/// </summary>
		/// <param name="index"> 商品のインデックス </param>
		/// <param name="num"> 目的数 </param>
		/// <returns> 成長率 </returns>
		public int GetItemTownGrowth(int index, int num)
		{
			int[] endi = this.items_[index];

			// This returns the start count minus one, not a growth value, for a non-positive
			// target.
			if (num <= 0)
			{
				return endi[ITEMP_NUM_BEGIN] - 1;
			}

			int numAddition = endi[ITEMP_GROWTH_LAST] - endi[ITEMP_GROWTH_BEGIN];
			int numAmount = endi[ITEMP_NUM_LAST] - endi[ITEMP_NUM_BEGIN];

			if (num <= endi[ITEMP_NUM_BEGIN])
			{
				return endi[ITEMP_GROWTH_BEGIN] * 100;
			}
			if (numAmount <= 0)
			{
				return endi[ITEMP_GROWTH_LAST] * 100;
			}

			int n = num - endi[ITEMP_NUM_BEGIN];
			// The inverse of GetItemMax, rounded up so the growth reached gives at least num.
			// Example: begin 20, last 40, counts 2 to 12, num 7: 20 + (5*20+9)/10 = 30, returned
			// as 3000. If the start and end counts are equal, the end growth is returned above.
			return main.AppData.Clamp(endi[ITEMP_GROWTH_BEGIN] + ((n * numAddition + (numAmount - 1)) / numAmount), 0, endi[ITEMP_GROWTH_LAST]) * 100;
		}

		/// <summary>
		/// 地区データ
		/// </summary>
		/// <returns> 地区データ </returns>
		public AreaData GetField()
		{
			// -1 marks no area; callers must handle null.
			if (field_ == -1)
			{
				return null;
			}
			return apdat_.areaData_[field_];
		}

		/// <summary>
		/// ステージデータ
		/// </summary>
		/// <returns> ステージデータ </returns>
		public StageData GetStage()
		{
			// stage_ is -1 after NewGame until it is assigned elsewhere.
			if (stage_ == -1)
			{
				return null;
			}
			return apdat_.stageData_[stage_];
		}

		/// <summary>
		/// 商品の在庫を更新する.
		/// 成長値を使って商品の在庫を更新する.
		/// </summary>
		public void UpdateSaleItems()
		{
			for (int i = 0; i < this.salesNum_.Length; i++)
			{
				int max = this.GetItemMax(i);
				if (max <= 0)
				{
					continue;
				}
				// Infinite items are refilled to the maximum each update, and the running total is
				// capped at 99.
				if (this.items_[i][ITEMP_INFINITY] == 1)
				{
					int add = max - this.salesNum_[i];
					this.salesNum_[i] = max;
					this.salesTotal_[i] = main.AppData.ClampMax(this.salesTotal_[i] + add, 99);

					/* 商品にUQの何か入ってたら、通信状態にしておく。 */
					DataPack dp = apdat_.UnpackElements(this.items_[i][ITEMP_ITEMID]);
					// Only the item types 10 and 1 get the random-quest flag.
					if (dp.type_ == 10 || dp.type_ == 1)
					{
						(dp.GetItemData(true)).isCollectRandomQuest_ = true;
					}
				}
				else
				{
					// Finite items gain only the growth in the maximum since the last update; the
					// stock sold is not restocked.
					int add = max - this.salesTotal_[i];
					this.salesNum_[i] += add;
					this.salesTotal_[i] += add;
				}
			}
		}

		/// <returns> 描画フレーム </returns>
		public int GetRenderFrame()
		{
			// 0..1, 0..10000
			int _frame = Graph.Easing(0, 2, 10000, growth_, 0);
			return _frame;
		}
	}

}
