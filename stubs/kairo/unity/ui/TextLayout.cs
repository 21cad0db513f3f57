// Stand-in for the framework's TextLayout: text wrapped to a width with the fixed-width Font,
// shown a character per Frame (Flush shows it all), drawn line by line through Graphics so the
// lines are recorded. "<br>" breaks a line; other <...> tags are left out of the text shown.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace kairo.unity.ui
{
    public class TextLayout
    {
        private int width_;
        private int height_;
        private int fontSize_ = Font.DEFAULT_SIZE;
        private int lineSpace_;
        private int anchor_;
        private int color_;
        private List<string> lines_ = new List<string>();
        private int length_;
        private int shown_;

        // Every caller passes false for both options; what true would change is not known.
        public TextLayout(bool option1, bool option2)
        {
        }

        public void SetSize(int width, int height)
        {
            width_ = width;
            height_ = height;
        }

        public void SetFontSize(int size)
        {
            fontSize_ = size;
        }

        public void SetLineSpace(int space)
        {
            lineSpace_ = space;
        }

        public void SetAnchor(int anchor)
        {
            anchor_ = anchor;
        }

        public void SetColor(int color)
        {
            color_ = color;
        }

        // Starts showing text from its first character.
        public void SetText(string text)
        {
            lines_ = Wrap(text, new Font(fontSize_), width_);
            length_ = 0;
            foreach (string line in lines_) length_ += line.Length;
            shown_ = 0;
        }

        public void Flush()
        {
            shown_ = length_;
        }

        public void Frame()
        {
            if (shown_ < length_) shown_++;
        }

        public bool IsEnd()
        {
            return shown_ >= length_;
        }

        public int GetHeight()
        {
            return height_;
        }

        // Height of all the lines: font size per line plus the line space between lines.
        public int GetRenderingHeight()
        {
            return LinesHeight(lines_.Count, fontSize_, lineSpace_);
        }

        // Draws the shown text scrolled up by scroll pixels; lines outside the height are skipped.
        public void Draw(Graphics g, int x, int y, int scroll)
        {
            g.PushFont(fontSize_);
            int saved = g.GetColor();
            g.SetColor(color_);
            int left = shown_;
            for (int i = 0; i < lines_.Count && left > 0; i++)
            {
                string line = lines_[i];
                if (line.Length > left) line = line.Substring(0, left);
                left -= line.Length;
                int ly = i * (fontSize_ + lineSpace_) - scroll;
                if (ly < 0 || ly + fontSize_ > height_) continue;
                DrawLine(g, line, x, y + ly, width_, anchor_);
            }
            g.SetColor(saved);
            g.PopFont();
        }

        // Draws text wrapped into the width x height box at x,y with the graphics' font.
        public static void Draw(Graphics g, string text, int x, int y, int width, int height, int color, int lineSpace, int anchor)
        {
            Font font = g.GetFont(null);
            List<string> lines = Wrap(text, font, width);
            int top = y;
            int total = LinesHeight(lines.Count, font.GetHeight(), lineSpace);
            if ((anchor & Graphics.VCENTER) != 0) top += (height - total) / 2;
            else if ((anchor & Graphics.BOTTOM) != 0) top += height - total;
            int saved = g.GetColor();
            g.SetColor(color);
            for (int i = 0; i < lines.Count; i++)
            {
                DrawLine(g, lines[i], x, top + i * (font.GetHeight() + lineSpace), width, anchor);
            }
            g.SetColor(saved);
        }

        private static void DrawLine(Graphics g, string line, int x, int y, int width, int anchor)
        {
            if ((anchor & Graphics.HCENTER) != 0) g.DrawString(line, x + width / 2, y, Graphics.HCENTER);
            else if ((anchor & Graphics.RIGHT) != 0) g.DrawString(line, x + width, y, Graphics.RIGHT);
            else g.DrawString(line, x, y, 0);
        }

        private static int LinesHeight(int lines, int fontSize, int lineSpace)
        {
            return lines == 0 ? 0 : lines * fontSize + (lines - 1) * lineSpace;
        }

        private static List<string> Wrap(string text, Font font, int width)
        {
            List<string> lines = new List<string>();
            if (text == null) return lines;
            text = Regex.Replace(text, "<br>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^<>]*>", string.Empty);
            foreach (string paragraph in text.Replace("\r", string.Empty).Split('\n'))
            {
                StringBuilder line = new StringBuilder();
                int lineWidth = 0;
                foreach (char c in paragraph)
                {
                    int w = font.CharWidth(c);
                    if (width > 0 && line.Length > 0 && lineWidth + w > width)
                    {
                        lines.Add(line.ToString());
                        line.Clear();
                        lineWidth = 0;
                    }
                    line.Append(c);
                    lineWidth += w;
                }
                lines.Add(line.ToString());
            }
            return lines;
        }
    }
}
