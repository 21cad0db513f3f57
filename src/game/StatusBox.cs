namespace game
{
    /// <summary>
    /// ステータスボックス: the box of one member unit in the row along the top of the field and
    /// battle screens, showing its pilot, gauges and the short effects played on it.
    /// </summary>
    public class StatusBox
    {
        /// <summary> 幅・高さ </summary>
        public const int WIDTH = 60;
        public const int HEIGHT = 54;
        /// <summary> 表示する値: ファイターのステータス番号（3 番目の枠は機体の耐久力と比べる） </summary>
        public static readonly int[] STATUSTABLE = new int[] { 0, 1, 2, 0 };
        /// <summary> ゲージのアイコン {resField_ の SEB, 数字の SEB}（STATUSTABLE の先頭2つ） </summary>
        public static readonly int[][] STATUSSEB = new int[][] {
            new int[] { 42, 147 },
            new int[] { 43, 147 },
        };
        /// <summary> ステータスのバーの幅 </summary>
        public const int BAR_WIDTH = 50;
        /// <summary> 演出の長さ </summary>
        public const int EFFECT_LENGTH = 20;
        /// <summary> 揺れの長さ </summary>
        public const int SHOCK_LENGTH = 8;
        /// <summary> 数値が表示に追いつく速さ（差の 1/n） </summary>
        public const int STATUS_SPEED = 4;

        /// <summary> 番号 </summary>
        public int index_;
        /// <summary> ユニット（null は空き） </summary>
        public field.FieldUnit unit_;
        /// <summary> 表示位置 x </summary>
        public int x_;
        /// <summary> 手前に描くか </summary>
        public bool front_;
        /// <summary> 表示中の値（STATUSTABLE の並び） </summary>
        public int[] status_ = new int[STATUSTABLE.Length];
        /// <summary> 演出の種類（-1 はなし）、その引数（アイテムやスキル）と値、経過フレーム </summary>
        public int effType_ = -1;
        public object effect_;
        public int effValue_;
        public int effFrame_;
        /// <summary> 揺れの経過フレーム（-1 はなし）と大きさ </summary>
        public int shockFrame_ = -1;
        public int shockScale_;

        public StatusBox(int index)
        {
            index_ = index;
            ResetPosition();
        }

        public int GetWidth()
        {
            return WIDTH;
        }

        public int GetHeight()
        {
            return HEIGHT;
        }

        /// <summary>
        /// ユニットを設定する（表示の値もそのときの値にする）
        /// </summary>
        public void SetUnit(field.FieldUnit unit)
        {
            unit_ = unit;
            for (int j = 0; j < status_.Length; j++)
                status_[j] = GetValue(j);
            Skip();
        }

        /// <summary>
        /// 元の位置に戻す
        /// </summary>
        public void ResetPosition()
        {
            x_ = index_ * WIDTH;
            front_ = false;
        }

        /// <summary>
        /// 演出を終わらせる
        /// </summary>
        public void Skip()
        {
            effType_ = -1;
            effect_ = null;
            effFrame_ = 0;
            shockFrame_ = -1;
        }

        /// <summary>
        /// 演出を出す
        /// </summary>
        /// <param name="type">種類（1:復活 5:オーラ 6:アイテム 7:スキル など）</param>
        /// <param name="arg">アイテムやスキル</param>
        public void Effect(int type, object arg)
        {
            Effect(type, arg, -1);
        }

        public void Effect(int type, object arg, int value)
        {
            effType_ = type;
            effect_ = arg;
            effValue_ = value;
            effFrame_ = 0;
        }

        public void Shock()
        {
            Shock(1);
        }

        /// <summary>
        /// 揺らす
        /// </summary>
        public void Shock(int scale)
        {
            shockFrame_ = 0;
            shockScale_ = scale;
        }

        /// <summary>
        /// 今の値（j 番目の枠）
        /// </summary>
        private int GetValue(int j)
        {
            if (unit_ == null || unit_.fighter_ == null)
                return 0;
            Fighter fighter = unit_.fighter_;
            if (j == 3)
                return fighter.airplane_ == null ? 0 : fighter.airplane_.durability_;
            return fighter.status_[STATUSTABLE[j]];
        }

        /// <summary>
        /// 1フレーム進める: effects and shaking run out, shown values move towards the real ones
        /// </summary>
        public void Update()
        {
            if (effType_ != -1 && ++effFrame_ >= EFFECT_LENGTH)
            {
                effType_ = -1;
                effect_ = null;
            }
            if (shockFrame_ != -1 && ++shockFrame_ >= SHOCK_LENGTH)
                shockFrame_ = -1;
            for (int j = 0; j < status_.Length; j++)
            {
                int value = GetValue(j);
                int diff = value - status_[j];
                if (diff == 0)
                    continue;
                int step = diff / STATUS_SPEED;
                if (step == 0)
                    step = diff > 0 ? 1 : -1;
                status_[j] += step;
            }
        }

        #region Draw メソッド
        public void Draw(kairo.unity.ui.Graphics g, int x, int y, int layer, bool active)
        {
            Draw(g, x, y, layer, active, -1, true);
        }

        /// <summary>
        /// 描く
        /// </summary>
        /// <param name="layer">0:枠とパイロット 1:ゲージ 2:全部</param>
        /// <param name="active">行動中のユニットか（枠が明るい）</param>
        /// <param name="flash">白く光らせる強さ（-1 はなし）</param>
        /// <param name="effect">演出も描くか</param>
        public void Draw(kairo.unity.ui.Graphics g, int x, int y, int layer, bool active, int flash, bool effect)
        {
            main.AppData apdat = main.AppData.GetInstance();
            int bx = x + x_;
            int by = y;
            if (shockFrame_ != -1)
                bx += (shockFrame_ % 2 == 0 ? 1 : -1) * shockScale_ * (SHOCK_LENGTH - shockFrame_) / SHOCK_LENGTH;

            if (layer == 0 || layer == 2)
            {
                if (active)
                    g.SetColor(255, 255, 192);
                else
                    g.SetColor(224, 224, 224);
                g.FillRect(bx, by, WIDTH - 1, HEIGHT - 1);
                g.SetColor(0, 0, 0);
                g.DrawRect(bx, by, WIDTH - 1, HEIGHT - 1);
                if (unit_ != null && unit_.fighter_ != null && unit_.fighter_.pilot_ != null)
                    apdat.DrawHuman(g, bx + 8, by + 12, 1, 2, unit_.fighter_.pilot_, 0, 0, -1);
            }
            if ((layer == 1 || layer == 2) && unit_ != null && unit_.fighter_ != null)
            {
                Fighter fighter = unit_.fighter_;
                g.SetColor(0, 0, 0);
                g.DrawText(unit_.GetNameP(), bx + 18, by + 2, WIDTH - 20, 0);
                int gy = by + 20;
                for (int i = 0; i < STATUSSEB.Length; i++)
                {
                    int status = STATUSTABLE[i];
                    int max = fighter.GetStatusLimit(status)[1];
                    if (status == 0 && status_[i] <= 0 && fighter.airplane_ != null)
                        apdat.DrawDurabilityGauge(g, bx + 3, gy, WIDTH - 6, status_[3], fighter.airplane_, false, 0);
                    else
                        DrawStatusBar(g, bx + 3, gy, status_[i], max, max, status);
                    gy += 10;
                }
            }
            if (flash > 0)
            {
                g.SetRenderMode(1, main.AppData.Clamp(flash, 0, 255));
                g.SetColor(255, 255, 255);
                g.FillRect(bx, by, WIDTH - 1, HEIGHT - 1);
                g.SetRenderMode();
            }
            if (effect && effType_ != -1)
            {
                // The box brightens and fades over the effect.
                int a = kairo.unity.graph.Graph.Easing(160, 0, EFFECT_LENGTH, effFrame_);
                g.SetRenderMode(1, a);
                g.SetColor(255, 255, 255);
                g.FillRect(bx, by, WIDTH - 1, HEIGHT - 1);
                g.SetRenderMode();
            }
        }

        /// <summary>
        /// ステータスのバー（BAR_WIDTH の幅）
        /// </summary>
        /// <param name="current">今の値</param>
        /// <param name="max">今の最大値（バーの満タン）</param>
        /// <param name="limit">上限（max より小さければその先を暗く描く）</param>
        /// <param name="status">ステータス番号（0 は赤、ほかは青）</param>
        public static void DrawStatusBar(kairo.unity.ui.Graphics g, int x, int y, int current, int max, int limit, int status)
        {
            g.SetColor(32, 32, 32);
            g.FillRect(x, y, BAR_WIDTH, 4);
            if (max <= 0)
                return;
            int w = main.AppData.Clamp(current, 0, max) * (BAR_WIDTH - 2) / max;
            if (status == 0)
                g.SetColor(255, 64, 64);
            else
                g.SetColor(64, 160, 255);
            g.FillRect(x + 1, y + 1, w, 2);
            if (limit < max)
            {
                int lw = main.AppData.ClampMin(limit, 0) * (BAR_WIDTH - 2) / max;
                g.SetColor(96, 96, 96);
                g.FillRect(x + 1 + lw, y + 1, BAR_WIDTH - 2 - lw, 2);
            }
        }
        #endregion
    }
}
