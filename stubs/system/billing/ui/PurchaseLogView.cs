// Stand-in for the device's view of the purchase log (a native text window): Show prints the
// title and the log, as the browser stand-in prints its address.
namespace system.billing.ui
{
	public class PurchaseLogView
	{
		private readonly string title_;
		private int count_;
		private string text_ = string.Empty;
		private bool history_;

		public PurchaseLogView(string title)
		{
			title_ = title;
		}

		// count entries in text; history is true for the past purchases, false for the
		// purchases held now.
		public void SetLog(int count, string text, bool history)
		{
			count_ = count;
			text_ = text ?? string.Empty;
			history_ = history;
		}

		public void Show()
		{
			System.Console.WriteLine("[purchase log] " + title_ + " (" + count_ + ")");
			if (text_.Length > 0)
			{
				System.Console.WriteLine(text_);
			}
		}
	}
}
