// Stand-in for the framework's Balloon: a speech balloon holding a text; Draw draws the text
// centred above x,y (recorded like every text drawn).
namespace kairo.unity.ui
{
    public class Balloon
    {
        private readonly string text_;
        private readonly int color_;

        public int TextColor;

        public Balloon(string text, int color)
        {
            text_ = text;
            color_ = color;
            TextColor = Graphics.GetColorOfRGB(0, 0, 0);
        }

        public void Draw(Graphics g, float x, float y)
        {
            int saved = g.GetColor();
            g.SetColor(TextColor);
            g.DrawString(text_, x, y, Graphics.HCENTER | Graphics.BOTTOM);
            g.SetColor(saved);
        }
    }
}
