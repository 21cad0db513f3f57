// Stand-in for the game's medal wallet (the coins of the game service): it holds the medal
// balance. The balance goes into the save through system.KairoService.WriteGame.
using system.billing.ui;

namespace system.coin
{
	public class MyCoin
	{
		private static MyCoin instance_;

		// The balance (KairoService.WriteGame/ReadGame save and load it).
		internal int coin_;

		public static MyCoin GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyCoin();
			}
			return instance_;
		}

		// The medals held.
		public int GetCoin()
		{
			return coin_;
		}

		// Adds coins; item is the billing item they came with (null for none).
		public void AddCoin(int add, BillingItem item)
		{
			AddCoin(add, item, item != null ? 3 : 0);
		}

		// logType and logParams say what the coins were for (a usage log the server kept).
		public void AddCoin(int add, BillingItem item, int logType, params int[] logParams)
		{
			coin_ += add;
		}

		// Spends coins; the balance does not go below 0.
		public void UseCoin(int sub, int logType, params int[] logParams)
		{
			coin_ = coin_ - sub < 0 ? 0 : coin_ - sub;
		}
	}
}
