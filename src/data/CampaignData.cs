namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// キャンペーンデータ
	/// </summary>
	public class CampaignData : BaseData
	{
		/// <summary>
		/// 状態:開催前
		/// </summary>
		public const int STATE_WAIT = 0;
		/// <summary>
		/// 状態:開催中
		/// </summary>
		public const int STATE_OPEN = 1;
		/// <summary>
		/// 状態:終了(済)
		/// </summary>
		public const int STATE_CLOSE = 3;
		/// <summary>
		/// 開催日時の年がこの値以上なら開催しない
		/// </summary>
		public const int YEAR_NEVER = 10000;
		/// <summary>
		/// 全プラットフォームで開催
		/// </summary>
		public const int PLATFORM_ALL = -1;

		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;

		/// <summary>
		/// キャンペーン名
		/// </summary>
		public string name_;
		/// <summary>
		/// 開催するプラットフォーム(main.AppData.GetPlatform() の値、-1:全て)
		/// </summary>
		public int platform_;
		/// <summary>
		/// 開始日時 {年,月,日,時} (年0:毎年、年10000以上:開催しない)
		/// </summary>
		public int[] begin_;
		/// <summary>
		/// 終了日時 {年,月,日,時} (この時刻を含まない。年0:毎年)
		/// </summary>
		public int[] end_;
		/// <summary>
		/// 成功時スクリプト(初回)
		/// </summary>
		public int[][] successFirstScript_;
		/// <summary>
		/// 成功時スクリプト(二回目以降)
		/// </summary>
		public int[][] successNormalScript_;
		/// <summary>
		/// 失敗時スクリプト(初回)
		/// </summary>
		public int[][] failureFirstScript_;
		/// <summary>
		/// 失敗時スクリプト(二回目以降)
		/// </summary>
		public int[][] failureNormalScript_;
		/// <summary>
		/// 開催期間 {開始ms, 終了ms} (begin_ / end_ から作る)
		/// </summary>
		public long[] period_;

		///* 動的データ *///
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;
		/// <summary>
		/// 成功した回数(初回と二回目以降のスクリプトを分ける)
		/// </summary>
		public int count_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CampaignData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public CampaignData(string src)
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
			platform_ = JInteger.ParseInt(strs[c++]);
			begin_ = main.Util.GetIntArray(strs[c++]);
			end_ = main.Util.GetIntArray(strs[c++]);
			successFirstScript_ = EventData.ReadScript(strs[c++]);
			successNormalScript_ = EventData.ReadScript(strs[c++]);
			failureFirstScript_ = EventData.ReadScript(strs[c++]);
			failureNormalScript_ = EventData.ReadScript(strs[c++]);
			period_ = new long[] { long.MaxValue, long.MaxValue };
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
			count_ = 0;
			ResetPeriod();
			Update();
		}

		/// <summary>
		/// 復元
		/// </summary>
		public override void Deserialize(InputStream stream)
		{
			// The period is not saved; it is rebuilt from the row for the current time zone.
			CalcPeriod(main.AppData.GetTimeMillis());
			state_ = StreamUtil.ReadByte(stream);
			count_ = StreamUtil.ReadInt(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteInt(os, count_);
		}

		/// <summary>
		/// このプラットフォームで開催するか
		/// </summary>
		public bool CheckPlatform()
		{
			return platform_ == PLATFORM_ALL || platform_ == main.AppData.GetPlatform();
		}

		/// <summary>
		/// 開催日時が設定されているか
		/// </summary>
		private bool IsEnable()
		{
			return begin_.Length > 0 && begin_[0] < YEAR_NEVER && end_.Length > 0;
		}

		/// <summary>
		/// 毎年開催するか(開始の年が0)
		/// </summary>
		private bool IsEveryYear()
		{
			return IsEnable() && begin_[0] == 0;
		}

		/// <summary>
		/// 開催期間を作り直し、開催前に戻す.
		/// 毎年開催なら、今より後に終わる次の期間になる。
		/// </summary>
		public void ResetPeriod()
		{
			CalcPeriod(main.AppData.GetTimeMillis());
			ChangeState(STATE_WAIT);
		}

		/// <summary>
		/// 時刻で状態を更新する
		/// </summary>
		public void Update()
		{
			long now = main.AppData.GetTimeMillis();
			if (state_ == STATE_CLOSE)
			{
				// A finished yearly campaign waits for its next year's period.
				if (!IsEveryYear() || now < period_[1])
				{
					return;
				}
				ResetPeriod();
			}
			if (!CheckPlatform() || !IsEnable())
			{
				ChangeState(STATE_WAIT);
				return;
			}
			if (now < period_[0])
			{
				ChangeState(STATE_WAIT);
			}
			else if (now < period_[1])
			{
				ChangeState(STATE_OPEN);
			}
			else
			{
				// A period that ends before the campaign was taken runs the failure script.
				if (state_ == STATE_OPEN)
				{
					apdat_.ExecuteScript(count_ == 0 ? failureFirstScript_ : failureNormalScript_, true, name_, null, 0);
				}
				ChangeState(STATE_CLOSE);
			}
		}

		/// <summary>
		/// 開催中のキャンペーンを受ける(キャンペーンの係に話しかけた時): 成功時スクリプトを実行して済にする
		/// </summary>
		public void Success()
		{
			apdat_.ExecuteScript(count_ == 0 ? successFirstScript_ : successNormalScript_, true, name_, null, 0);
			count_++;
			ChangeState(STATE_CLOSE);
		}

		/// <summary>
		/// 開催期間の計算
		/// </summary>
		/// <param name="now"> 基準の時刻 </param>
		private void CalcPeriod(long now)
		{
			if (!IsEnable())
			{
				period_ = new long[] { long.MaxValue, long.MaxValue };
				return;
			}
			if (!IsEveryYear())
			{
				period_ = new long[] { ToTime(begin_, begin_[0]), ToTime(end_, end_[0]) };
				return;
			}
			// Yearly: this year's period, or next year's once this year's has ended. An end
			// earlier in the year than the begin falls in the following year.
			int year = apdat_.GetCalendar(now, false)[0];
			for (int i = 0; i < 2; i++)
			{
				long begin = ToTime(begin_, year + i);
				long end = ToTime(end_, year + i);
				if (end <= begin)
				{
					end = ToTime(end_, year + i + 1);
				}
				period_ = new long[] { begin, end };
				if (now < end)
				{
					break;
				}
			}
		}

		/// <summary>
		/// 日時 {年,月,日,時} を時刻にする
		/// </summary>
		/// <param name="date"> 日時(月以降は省略できる) </param>
		/// <param name="year"> 使う年 </param>
		private long ToTime(int[] date, int year)
		{
			int month = (date.Length > 1) ? date[1] : 1;
			int day = (date.Length > 2) ? date[2] : 1;
			int hour = (date.Length > 3) ? date[3] : 0;
			return apdat_.GetCalendarTime(year, month, day, hour, 0, 0, 0, false);
		}
	}

}
