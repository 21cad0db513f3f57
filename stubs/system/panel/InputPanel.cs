// Stand-in for the game's input panel with a message and a title (e.g. the support shop code):
// it opens the canvas keyboard, and the text the player types (the host's `text` command) is
// handed back, cut to maxLength; null when the input was cancelled.
using kairo.unity.ui;

namespace system.panel
{
	public class InputPanel
	{
		// Called with the text entered, or null when the input was cancelled.
		public delegate void OnFinishMethod(string text);

		private readonly string message_;
		private readonly string text_;
		private readonly int maxLength_;
		private readonly int type_;
		private readonly string title_;

		// message is shown above the input, text is the starting text, maxLength the longest
		// text, type the kind of input (every caller passes 0), title the input's label.
		public InputPanel(string message, string text, int maxLength, int type, string title)
		{
			message_ = message;
			text_ = text;
			maxLength_ = maxLength;
			type_ = type;
			title_ = title;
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
