// Stand-in for the framework's Dialog (a system message box): Show prints its title and text.
using System;

namespace kairo.unity.ui
{
    public class Dialog
    {
        private readonly int type_;
        private readonly string title_;
        private string text_ = string.Empty;

        public Dialog(int type, string title)
        {
            type_ = type;
            title_ = title;
        }

        public void SetText(string text)
        {
            text_ = text;
        }

        public void Show()
        {
            Console.WriteLine("[dialog] " + title_ + ": " + text_);
        }
    }
}
