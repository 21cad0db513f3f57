namespace main
{
	using kairo.unity.ui;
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
		/// データテーブル
		/// </summary>

		/// <summary>
		/// インスタンスの取得 (初回に生成する)
		/// </summary>
		public static AppData GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new AppData();
			}
			return instance_;
		}

		/// <summary>
		/// スクリプトを指定行から実行する
		/// </summary>
		public kairo.unity.form.FormBase ExecuteScript(int[][] script, bool popup, string args, int[] argi, int line)
		{
			throw new System.NotImplementedException();
		}

		public static int Clamp(int value, int min, int max)
		{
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
