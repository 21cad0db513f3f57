// Stand-in for the game's text input panel (the device keyboard over the game, e.g. for a team
// or plane name): it opens the canvas keyboard, and the text the player types (the host's `text`
// command) is handed back, cut to maxLength; null when the input was cancelled.
using kairo.unity.ui;

namespace panel
{
	public class MainPanel
	{
		// Called with the text entered, or null when the input was cancelled.
		public delegate void OnFinishMethod(string text);

		private readonly string title_;
		private readonly string text_;
		private readonly int maxLength_;

		// title is shown above the input, text is the starting text, maxLength the longest text.
		public MainPanel(string title, string text, int maxLength)
		{
			title_ = title;
			text_ = text;
			maxLength_ = maxLength;
		}

		public void Show(Canvas canvas, OnFinishMethod onFinish)
		{
			canvas.ShowTextInput(title_, text =>
			{
				if (text != null && text.Length > maxLength_)
				{
					text = text.Substring(0, maxLength_);
				}
				if (onFinish != null)
				{
					onFinish(text);
				}
			});
		}
	}
}
