/*
 * A hand card with a type and a value that draws itself in stages and saves only those two
 * numbers. open_ drives the flip-in: a squeezed back face up to HEIGHT, then a widening front face
 * up to 100. A removeFrame_ other than -1 switches to a shrinking, fading exit with an effect
 * sprite. The static AppData reference is shared by all cards, and DrawCard relies on it.
 */
using UnityEngine;

namespace game
{




    /// <summary>
    /// カード
    /// </summary>
    public class Card
    {
        /// <summary> カードの横幅  </summary>
        public const int WIDTH = 33;
        /// <summary> カードの高さ  </summary>
        public const int HEIGHT = 50;
        /// <summary> タイプ、攻撃  </summary>
        public const int TYPE_ATTACK = 0;
        /// <summary> タイプ、スキル  </summary>
        public const int TYPE_SKILL = 1;
        /// <summary> タイプ、回復  </summary>
        public const int TYPE_HEAL = 2;
        /// <summary> タイプ、妨害  </summary>
        public const int TYPE_TROUBLE = 3;
        /// <summary> タイプの数  </summary>
        public const int TYPE_END = 4;

        /// <summary> 値の最大  </summary>
        public const int VALUEMAX = 5;

        /// <summary> アプリデータ </summary>
        private static main.AppData apdat_;
        /// <summary> カードのタイプ </summary>
        public int type_;
        /// <summary> カードの値  </summary>
        public int value_;
        /// <summary> ｘ座標  </summary>
        public int x_;
        /// <summary> ｙ座標  </summary>
        public int y_;
        /// <summary> 描画ｘ座標  </summary>
        public int paintX_;
        /// <summary> 描画ｙ座標  </summary>
        public int paintY_;
        /// <summary> カードが表示されるときの演出の進行  </summary>
        public int open_;
        /// <summary> カードが消えるときの演出フレーム  </summary>
        public int removeFrame_;
        /// <summary> 表示するか  </summary>
        public bool visible_;
        /// <summary> コンボレベル  </summary>
        public int comboLevel_;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Card()
        {
            // The shared AppData is fetched by the first card constructed. Static DrawCard does
            // not fetch it, so at least one Card must exist before DrawCard is called.
            if (apdat_ == null)
                apdat_ = main.AppData.GetInstance();
            // open_ 100 means fully shown, and removeFrame_ -1 means the card is not being
            // removed.
            open_ = 100;
            removeFrame_ = -1;
            visible_ = true;
            comboLevel_ = 0;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type">カードのタイプ</param>
        /// <param name="value">カードの値</param>
        public Card(int type, int value) : this()
        {
            // Chains to the parameterless constructor, so the display defaults are set before type
            // and value.
            type_ = type;
            value_ = value;
        }


        #region Draw メソッド
        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="g">グラフィックス</param>
        /// <param name="ofsX">x座標</param>
        /// <param name="ofsY">y座標</param>
        public void Draw(kairo.unity.ui.Graphics g, int ofsX, int ofsY)
        {
            Draw(g, ofsX, ofsY, null);
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="g">グラフィックス</param>
        /// <param name="ofsX">x座標</param>
        /// <param name="ofsY">y座標</param>
        /// <param name="unit">ユニット</param>
        public void Draw(kairo.unity.ui.Graphics g, int ofsX, int ofsY, game.@field.FieldUnit unit)
        {
            // The paint position is recorded before the visibility check, so it stays current even
            // for hidden cards.
            int x = x_ + ofsX, y = y_ + ofsY;
            paintX_ = x;
            paintY_ = y;
            int nx = x + 17, ny = y + 4;
            if (!visible_) return;
            int px = 16;
            // Up to HEIGHT (50), sprite 46 is drawn squeezed horizontally about x offset 16, and
            // no matrix is used at open_ 0. Between 51 and 99, the front sprite 45 and the value
            // sprite 47 widen back to full size.
            if (open_ <= HEIGHT)
            {
                kairo.unity.ui.Matrix matrix = null;
                if (open_ != 0)
                {
                    int value = kairo.unity.graph.Graph.Easing(100, 1, HEIGHT, open_, 0);
                    matrix = new kairo.unity.ui.Matrix();
                    matrix.PostScale(value / 100f, 1f, px, 0f);
                    g.PushMatrix(matrix);
                }
                apdat_.resField_.DrawSeb(g, x, y, 46, type_);
                if (matrix != null)
                    g.PopMatrix();
            }
            else if (open_ < 100)
            {
                int value = kairo.unity.graph.Graph.Easing(1, 100, HEIGHT, open_ - HEIGHT, 0);
                kairo.unity.ui.Matrix matrix = new kairo.unity.ui.Matrix();
                matrix.SetScale(value / 100f, 1f, px, 0f);
                g.PushMatrix(matrix);
                apdat_.resField_.DrawSeb(g, x, y, 45, type_);
                g.PopMatrix();
                matrix.SetScale(value / 100f, 1f, 7f, 0f);
                g.PushMatrix(matrix);
                // The value frame is value_ - 1, so card values start at 1.
                apdat_.resField_.DrawSeb(g, nx, ny, 47, value_ - 1);
                g.PopMatrix();
            }
            else if (removeFrame_ == -1)
            {
                apdat_.resField_.DrawSeb(g, x, y, 45, type_);
                apdat_.resField_.DrawSeb(g, nx, ny, 47, value_ - 1);
                // Skill cards of a piloted unit whose aura level is not -1 get an overlay. Its
                // frame is auraLevel * 2 plus (loopCounter_ / 2) % 2, so level 1 alternates
                // between frames 2 and 3 every two ticks.
                if (type_ == TYPE_SKILL && unit != null && unit.fighter_.pilot_ != null)
                {
                    int auraLevel = unit.fighter_.pilot_.auraLevel_;
                    if (auraLevel != -1)
                    {
                        int frame = auraLevel * 2 + form.FormManager.GetInstance().loopCounter_ / 2 % 2;
                        apdat_.resField_.DrawSeb(g, x + px + 6, y + HEIGHT - 5, 55, frame);
                    }
                }
            }
            else
            {
                // During removal, the clip height eases from HEIGHT and the alpha from 255 toward
                // 0 over 6 frames. The effect sprite 40 plays at removeFrame_ until that sprite's
                // last frame.
                int value = kairo.unity.graph.Graph.Easing(HEIGHT, 0, 6, removeFrame_, -50);
                int alpha = kairo.unity.graph.Graph.Easing(255, 0, 6, removeFrame_, -50);
                if (value > 0)
                {
                    g.SetClip(x, y, 240, value);
                    g.SetRenderMode(0, alpha, 0);
                    apdat_.resField_.DrawSeb(g, x, y, 45, type_);
                    apdat_.resField_.DrawSeb(g, nx, ny, 47, value_ - 1);
                    g.SetRenderMode();
                    g.ClearClip();
                }
                int frame = removeFrame_;
                if (frame < apdat_.resEffect_.seb[40].GetMaxFrame())
                    apdat_.resEffect_.DrawSeb(g, x + 17, y + value - 5, 40, frame);
            }
        }

        /// <summary>
        /// カードを描く
        /// </summary>
        /// <param name="g">グラフィックス</param>
        /// <param name="x">x座標</param>
        /// <param name="y">y座標</param>
        /// <param name="type">カードのタイプ</param>
        /// <param name="number">カードの値</param>
        public static void DrawCard(kairo.unity.ui.Graphics g, int x, int y, int type, int number)
        {
            // Uses the same layout as Draw's front face, with the value sprite offset by 17 and 4.
            apdat_.resField_.DrawSeb(g, x, y, 45, type);
            apdat_.resField_.DrawSeb(g, x + 17, y + 4, 47, number - 1);
        }
        #endregion

        #region Serialize / Deserialize メソッド
        /// <summary>
        /// シリアライズ
        /// </summary>
        /// <param name="os">ストリーム</param>
        public void Serialize(java.io.OutputStream os)
        {
            // Only type and value are written, and Deserialize must read them in this same order.
            kairo.unity.util.StreamUtil.WriteInt(os, type_);
            kairo.unity.util.StreamUtil.WriteInt(os, value_);
        }

        /// <summary>
        /// デシリアライズ
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Deserialize(java.io.InputStream stream)
        {
            // Display fields such as open_ and visible_ keep their current values.
            type_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            value_ = kairo.unity.util.StreamUtil.ReadInt(stream);
        }
        #endregion

    }
}
