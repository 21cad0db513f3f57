// Stand-in for the game's input panel with a message and a title (e.g. the support shop code):
// there is no keyboard, so the panel answers at once with answer_, which is null (cancelled)
// unless a test sets it.
using kairo.unity.ui;

namespace system.panel
{
	public class InputPanel
	{
		// Called with the text entered, or null when the input was cancelled.
		public delegate void OnFinishMethod(string text);

		// What every panel answers; null answers as cancelled. Only a test sets it.
		public static string answer_;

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
			string text = answer_;
			if (text != null && text.Length > maxLength_)
			{
				text = text.Substring(0, maxLength_);
			}
			if (onFinish != null)
			{
				onFinish(text);
			}
		}
	}
}
