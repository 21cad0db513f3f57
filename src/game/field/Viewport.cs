namespace game.@field
{
    /// <summary>
    /// ビューポート: a rectangle on the screen that shows the world from a camera.
    /// A world point (x, y, h) is drawn at screen x = centre x - camera x + x and
    /// screen y = centre y + camera h - camera y + y - h.
    /// </summary>
    public class Viewport
    {
        /// <summary> 最低カメラ高度（altitudeMinOffset_ を足して使う） </summary>
        public const int ALTITUDE_MIN = -40;
        /// <summary> 画面サイズが分からないときの基準幅 </summary>
        public const int DEFAULT_WIDTH = 240;
        /// <summary> 画面サイズが分からないときの基準高さ </summary>
        public const int DEFAULT_HEIGHT = 360;
        /// <summary> 落雷が出る確率（1/n フレーム） </summary>
        public const int LIGHTNING_CHANCE = 90;
        /// <summary> 落雷の表示フレーム数 </summary>
        public const int LIGHTNING_LIFE = 8;

        /// <summary> 次に割り当てるID </summary>
        private static int nextId_ = 0;

        /// <summary> ID（AppData.GetViewport で引く） </summary>
        public int id_;
        /// <summary> フィールド </summary>
        public Field field_;
        /// <summary> 表示ユニット（FieldUnit） </summary>
        public java.util.Vector units_ = new java.util.Vector();
        /// <summary> 落雷（int[]: 種類, 画像フレーム, x, 奥行き, 経過フレーム） </summary>
        public java.util.Vector lightnings_;
        /// <summary> カメラ位置（x, 奥行き, 高度） </summary>
        public float[] camera_ = new float[3];
        /// <summary> 注視点 </summary>
        public float[] cameraAt_ = new float[3];
        /// <summary> カメラ速度（追従していないとき毎フレーム足される） </summary>
        public float[] cameraSpeed_ = new float[3];
        /// <summary> カメラ速度の元値 </summary>
        public float[] cameraSpeedOrigin_ = new float[3];
        /// <summary> 画面上の表示比率（x, y, 幅, 高さ：％） </summary>
        public int[] viewRatio_ = new int[4];
        /// <summary> 背景スクロール量 </summary>
        public int scroll_;
        /// <summary> 背景スクロール速度 </summary>
        public int scrollSpeed_;
        /// <summary> 向き（1:右向き 0:左向き） </summary>
        public int dir_;
        /// <summary> 表示するか </summary>
        public bool visible_;
        /// <summary> 遠近法を使うか </summary>
        public bool perspective_;
        /// <summary> カメラ追従中か </summary>
        public bool isCameraFollow_;
        /// <summary> 最低高度の補正 </summary>
        public int altitudeMinOffset_;
        /// <summary> 地平線から表示下端までの距離（GetCamera で更新） </summary>
        public int groundWidth_;

        /// <summary> 表示矩形（x, y, 幅, 高さ） </summary>
        private int[] viewRect_ = new int[4];
        /// <summary> SetViewportRect で矩形が指定されたか </summary>
        private bool rectFixed_;
        /// <summary> 追従対象 </summary>
        private GameObject follow_;
        /// <summary> 追従対象からのカメラのずれ </summary>
        private float[] followOffset_ = new float[3];
        /// <summary> 追従の遅れ（差の 1/n ずつ寄る。1以下で即座） </summary>
        private int followDelay_;
        /// <summary> 揺れの大きさ </summary>
        private int shake_;
        /// <summary> 揺れによるずれ </summary>
        private float[] shakeOffset_ = new float[3];
        /// <summary> 描画用カメラ（位置＋揺れ） </summary>
        private float[] renderCamera_ = new float[3];

        #region コンストラクタ
        public Viewport()
        {
            id_ = nextId_++;
            Init(null, 0, 0, 100, 100, true, 0, 0, 0, 0, true);
        }

        public Viewport(Field field) : this()
        {
            field_ = field;
            lightnings_ = new java.util.Vector();
        }
        #endregion

        #region Init メソッド
        /// <summary>
        /// 初期化する
        /// </summary>
        /// <param name="units">表示ユニット（null可）</param>
        /// <param name="ratioX">表示位置x（画面幅の％）</param>
        /// <param name="ratioY">表示位置y（画面高さの％）</param>
        /// <param name="ratioW">幅（画面幅の％）</param>
        /// <param name="ratioH">高さ（画面高さの％）</param>
        /// <param name="perspective">遠近法を使うか</param>
        /// <param name="x">カメラx</param>
        /// <param name="y">カメラ奥行き</param>
        /// <param name="h">カメラ高度</param>
        /// <param name="dir">向き</param>
        public void Init(FieldUnit[] units, int ratioX, int ratioY, int ratioW, int ratioH, bool perspective,
            float x, float y, float h, int dir)
        {
            Init(units, ratioX, ratioY, ratioW, ratioH, perspective, x, y, h, dir, true);
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        /// <param name="visible">表示するか</param>
        public void Init(FieldUnit[] units, int ratioX, int ratioY, int ratioW, int ratioH, bool perspective,
            float x, float y, float h, int dir, bool visible)
        {
            units_.RemoveAllElements();
            if (units != null)
                for (int i = 0; i < units.Length; i++)
                    if (units[i] != null)
                        AddUnit(units[i]);
            if (lightnings_ != null)
                lightnings_.RemoveAllElements();

            viewRatio_[0] = ratioX;
            viewRatio_[1] = ratioY;
            viewRatio_[2] = ratioW;
            viewRatio_[3] = ratioH;
            rectFixed_ = false;
            perspective_ = perspective;
            visible_ = visible;
            dir_ = dir;

            camera_[0] = cameraAt_[0] = x;
            camera_[1] = cameraAt_[1] = y;
            camera_[2] = cameraAt_[2] = h;
            for (int i = 0; i < 3; i++)
            {
                cameraSpeed_[i] = 0;
                cameraSpeedOrigin_[i] = 0;
                shakeOffset_[i] = 0;
                followOffset_[i] = 0;
            }
            scroll_ = 0;
            scrollSpeed_ = 0;
            altitudeMinOffset_ = 0;
            shake_ = 0;
            follow_ = null;
            followDelay_ = 0;
            isCameraFollow_ = false;
        }
        #endregion

        #region 表示矩形
        /// <summary>
        /// 表示矩形を指定する（以後は比率より優先）
        /// </summary>
        public void SetViewportRect(int x, int y, int w, int h)
        {
            viewRect_[0] = x;
            viewRect_[1] = y;
            viewRect_[2] = w;
            viewRect_[3] = h;
            rectFixed_ = true;
        }

        /// <summary>
        /// 表示矩形（x, y, 幅, 高さ）を得る。指定が無ければ画面に対する比率から求める
        /// </summary>
        public int[] GetViewRect()
        {
            if (!rectFixed_)
            {
                int sw = DEFAULT_WIDTH, sh = DEFAULT_HEIGHT;
                surface.GameView gameView = surface.GameView.GetInstance();
                if (gameView != null)
                {
                    sw = gameView.GetGameWidth();
                    sh = gameView.GetGameHeight();
                }
                viewRect_[0] = sw * viewRatio_[0] / 100;
                viewRect_[1] = sh * viewRatio_[1] / 100;
                viewRect_[2] = sw * viewRatio_[2] / 100;
                viewRect_[3] = sh * viewRatio_[3] / 100;
            }
            return viewRect_;
        }

        public void SetVisible(bool visible)
        {
            visible_ = visible;
        }

        public void SetPerspective(bool perspective)
        {
            perspective_ = perspective;
        }
        #endregion

        #region ユニット
        /// <summary>
        /// ユニットを追加する（ユニットの表示ビューポートもこれになる）
        /// </summary>
        public void AddUnit(FieldUnit unit)
        {
            units_.AddElement(unit);
            unit.view_ = this;
        }

        /// <summary>
        /// 全ユニットを外す（ユニットの view_ は最後のまま残る）
        /// </summary>
        public void RemoveAllUnits()
        {
            units_.RemoveAllElements();
        }
        #endregion

        #region カメラ
        /// <summary>
        /// カメラを置く（注視点も同じだけ動く）。追従は止めない
        /// </summary>
        public void SetCamera(float x, float y, float h)
        {
            AddCamera(x - camera_[0], y - camera_[1], h - camera_[2]);
        }

        /// <summary>
        /// オブジェクトの位置（x, 奥行き, 基本高度）からずらしてカメラを置く
        /// </summary>
        public void SetCamera(GameObject obj, float x, float y, float h)
        {
            if (obj == null)
                SetCamera(x, y, h);
            else
                SetCamera(obj.x_ + x, obj.y_ + y, obj.baseH_ + h);
        }

        /// <summary>
        /// カメラを動かす
        /// </summary>
        public void AddCamera(float x, float y, float h)
        {
            camera_[0] += x;
            camera_[1] += y;
            camera_[2] += h;
            cameraAt_[0] += x;
            cameraAt_[1] += y;
            cameraAt_[2] += h;
        }

        /// <summary>
        /// オブジェクトにカメラを追従させる。obj が null なら追従をやめる
        /// </summary>
        /// <param name="delay">差の 1/delay ずつ寄る（1以下なら即座に合わせる）</param>
        public void SetCameraFollow(GameObject obj, float x, float y, float h, int delay)
        {
            follow_ = obj;
            followOffset_[0] = x;
            followOffset_[1] = y;
            followOffset_[2] = h;
            followDelay_ = delay;
            isCameraFollow_ = obj != null;
        }

        /// <summary>
        /// 次の更新後のカメラ位置（新しい配列）
        /// </summary>
        public float[] GetNextCameraPosition()
        {
            float[] pos = new float[3];
            for (int i = 0; i < 3; i++)
                pos[i] = camera_[i];
            if (isCameraFollow_ && follow_ != null)
            {
                float[] target = GetFollowTarget();
                for (int i = 0; i < 3; i++)
                    pos[i] += followDelay_ <= 1 ? target[i] - pos[i] : (target[i] - pos[i]) / followDelay_;
            }
            else if (visible_)
            {
                for (int i = 0; i < 3; i++)
                    pos[i] += cameraSpeed_[i];
            }
            return pos;
        }

        /// <summary>
        /// 描画に使うカメラ（位置に揺れを足したもの）。地面の幅もここで合わせる
        /// </summary>
        public float[] GetCamera()
        {
            for (int i = 0; i < 3; i++)
                renderCamera_[i] = camera_[i] + shakeOffset_[i];
            groundWidth_ = GetViewRect()[3] / 2 + (int)(renderCamera_[1] - renderCamera_[2]);
            return renderCamera_;
        }

        /// <summary>
        /// カメラ高度の下限
        /// </summary>
        public int GetAltitudeMin()
        {
            return ALTITUDE_MIN + altitudeMinOffset_;
        }

        /// <summary>
        /// 画面を揺らす（大きさは毎フレーム1ずつ減る）
        /// </summary>
        public void SetShake(int scale)
        {
            if (scale > shake_)
                shake_ = scale;
        }

        private float[] GetFollowTarget()
        {
            return new float[] {
                follow_.x_ + followOffset_[0],
                follow_.y_ + followOffset_[1],
                follow_.baseH_ + followOffset_[2] };
        }
        #endregion

        #region BeginUpdate / EndUpdate メソッド
        /// <summary>
        /// フレームの更新を始める（前のフレームの揺れを外す）
        /// </summary>
        public void BeginUpdate()
        {
            for (int i = 0; i < 3; i++)
                shakeOffset_[i] = 0;
        }

        /// <summary>
        /// フレームの更新を終える: 追従、背景スクロール、揺れ、落雷を進める
        /// </summary>
        public void EndUpdate()
        {
            if (isCameraFollow_ && follow_ != null)
            {
                float[] next = GetNextCameraPosition();
                SetCamera(next[0], next[1], next[2]);
            }
            scroll_ += scrollSpeed_;

            if (shake_ > 0)
            {
                shakeOffset_[0] = main.Util.Random(shake_ * 2 + 1) - shake_;
                shakeOffset_[2] = main.Util.Random(shake_ * 2 + 1) - shake_;
                shake_--;
            }

            UpdateLightnings();
        }

        /// <summary>
        /// 雷の地形（landform 3）で落雷を起こし、古いものを消す
        /// </summary>
        private void UpdateLightnings()
        {
            if (lightnings_ == null)
                return;
            for (int i = lightnings_.Size() - 1; i >= 0; i--)
            {
                int[] r = (int[])lightnings_.ElementAt(i);
                r[4]++;
                r[1] = r[4] / 2 % 3;
                if (r[4] >= LIGHTNING_LIFE)
                    lightnings_.RemoveElementAt(i);
            }
            if (field_ == null || field_.landform_ != 3 || !visible_)
                return;
            if (main.Util.Random(LIGHTNING_CHANCE) != 0)
                return;
            int w = GetViewRect()[2];
            int x = (int)camera_[0] + scroll_ + main.Util.Random(w + 1) - w / 2;
            int depth = (int)camera_[1] - main.Util.Random(200);
            // The strike and its aftermath at the same spot.
            lightnings_.AddElement(new int[] { 1, 0, x, depth, 0 });
            lightnings_.AddElement(new int[] { 2, 0, x, depth, 0 });
            main.AppData.GetInstance().AddEffectLightning(this);
        }
        #endregion
    }
}
