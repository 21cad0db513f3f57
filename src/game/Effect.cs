namespace game
{
    /// <summary>
    /// エフェクト: a scripted picture drawn in a viewport, placed relative to a fighter unless
    /// flag 4 is set. AppData.AddEffectObject makes them and UpdateEffectObjects /
    /// RenderEffectObjects run them.
    /// The script (EffectData.script_) is a list of lines; line[0] is the command
    /// {op, args...} and line[1], when present, the argument list of an event:
    ///   {0, n}              wait n frames
    ///   {1, kind, id, ...}  picture: kind 1 is effect sprite id, kind 0 a built-in
    ///                       (-1 fill with colour r, g, b; -2 the skill name)
    ///   {2, vx, vy, vh}     move by this much every frame
    ///   {3, id}             raise event id (1 end of a step, 2 silhouette, 3 shake, 4 reaction)
    ///   {4, se}             play a sound
    ///   {5, id, x, y, h}    start effect id here, as a child of this one
    ///   {6, index, value}   set param_[index]
    ///   {7, line}           go to line
    ///   {8}                 end
    /// When the script runs out the effect ends, once a non-looping sprite has played out.
    /// </summary>
    public class Effect
    {
        /// <summary> フラグ: 絵を繰り返す </summary>
        public const int FLAG_LOOP = 1;
        /// <summary> フラグ: 位置がファイターからでない </summary>
        public const int FLAG_ABSOLUTE = 4;
        /// <summary> フラグ: 画面のスクロールで動かない </summary>
        public const int FLAG_FIXED = 8;

        public const int OP_WAIT = 0;
        public const int OP_IMAGE = 1;
        public const int OP_MOVE = 2;
        public const int OP_EVENT = 3;
        public const int OP_SE = 4;
        public const int OP_CHILD = 5;
        public const int OP_PARAM = 6;
        public const int OP_GOTO = 7;
        public const int OP_END = 8;

        /// <summary> パラメータ: 位置 x, y, h </summary>
        public const int PARAM_X = 0;
        public const int PARAM_Y = 1;
        public const int PARAM_H = 2;
        /// <summary> パラメータ: 1フレームの移動 </summary>
        public const int PARAM_VX = 3;
        public const int PARAM_VY = 4;
        public const int PARAM_VH = 5;
        /// <summary> パラメータ: 絵のフレーム </summary>
        public const int PARAM_FRAME = 6;
        /// <summary> パラメータ: 深度 </summary>
        public const int PARAM_DEPTH = 7;
        /// <summary> パラメータ: 回転 </summary>
        public const int PARAM_ROTATE = 8;
        /// <summary> パラメータ: 不透明度 </summary>
        public const int PARAM_ALPHA = 9;
        /// <summary> パラメータ: 拡大率（％） </summary>
        public const int PARAM_SCALE_X = 10;
        public const int PARAM_SCALE_Y = 11;
        public const int PARAM_END = 12;

        /// <summary> 1行で続けて実行する命令の上限（GOTO の輪を止める） </summary>
        private const int STEP_MAX = 100;

        /// <summary> ID（エフェクトデータの ID、スクリプトだけなら -1） </summary>
        public int id_ = -1;
        /// <summary> 表示ビューポート </summary>
        public field.Viewport view_;
        /// <summary> 付いているファイター </summary>
        public Fighter fighter_;
        /// <summary> エフェクトデータ </summary>
        public data.EffectData data_;
        /// <summary> 親エフェクト </summary>
        public Effect parent_;
        /// <summary> 引数（スキル名の表示ではスキルか文字列） </summary>
        public object arg_;
        /// <summary> 生きているか </summary>
        public bool alive_ = true;
        /// <summary> フラグ </summary>
        public int flag_;
        /// <summary> 絵 {種類, ID, ...} </summary>
        public int[] image_;
        /// <summary> パラメータ </summary>
        public float[] param_ = new float[PARAM_END];
        /// <summary> 絵の基本の向き </summary>
        public float baseRotate_;
        /// <summary> 始まるまでのフレーム </summary>
        public int delay_;
        /// <summary> 次の行まで待つフレーム </summary>
        public int wait_;

        /// <summary> スクリプト </summary>
        private int[][][] script_;
        /// <summary> 次に実行する行 </summary>
        private int line_;

        #region Init メソッド
        public void Init(field.Viewport view, Fighter fighter, data.EffectData data)
        {
            Init(view, fighter, null, data, data == null ? null : data.script_);
        }

        /// <param name="parent">親エフェクト（null可）</param>
        /// <param name="data">エフェクトデータ（null可）</param>
        /// <param name="script">スクリプト</param>
        public void Init(field.Viewport view, Fighter fighter, Effect parent, data.EffectData data, int[][][] script)
        {
            view_ = view;
            fighter_ = fighter;
            parent_ = parent;
            data_ = data;
            id_ = data == null ? -1 : data.id_;
            script_ = script;
            line_ = 0;
            wait_ = 0;
            delay_ = 0;
            flag_ = 0;
            alive_ = true;
            image_ = null;
            for (int i = 0; i < param_.Length; i++)
                param_[i] = 0;
            param_[PARAM_ALPHA] = 255;
            param_[PARAM_SCALE_X] = param_[PARAM_SCALE_Y] = 100;
        }
        #endregion

        public bool Check(int flag)
        {
            return (flag_ & flag) != 0;
        }

        /// <summary>
        /// 一番上の親
        /// </summary>
        public Effect GetTopEffect()
        {
            Effect top = this;
            while (top.parent_ != null)
                top = top.parent_;
            return top;
        }

        /// <summary>
        /// 動かす（flag を持つエフェクトは動かない）
        /// </summary>
        public void Move(float x, float y, float h, int flag)
        {
            if (flag != 0 && Check(flag))
                return;
            param_[PARAM_X] += x;
            param_[PARAM_Y] += y;
            param_[PARAM_H] += h;
        }

        #region ExecuteScript メソッド
        /// <summary>
        /// 待ちになるまでスクリプトを進める
        /// </summary>
        public void ExecuteScript()
        {
            if (!alive_ || delay_ > 0 || wait_ > 0)
                return;
            main.AppData apdat = main.AppData.GetInstance();
            for (int step = 0; step < STEP_MAX && script_ != null && line_ < script_.Length; step++)
            {
                int[][] line = script_[line_++];
                int[] cmd = line[0];
                switch (cmd[0])
                {
                    case OP_WAIT:
                        wait_ = cmd[1];
                        if (wait_ > 0)
                            return;
                        break;
                    case OP_IMAGE:
                        image_ = new int[cmd.Length - 1];
                        System.Array.Copy(cmd, 1, image_, 0, image_.Length);
                        param_[PARAM_FRAME] = 0;
                        break;
                    case OP_MOVE:
                        param_[PARAM_VX] = cmd[1];
                        param_[PARAM_VY] = cmd[2];
                        param_[PARAM_VH] = cmd[3];
                        break;
                    case OP_EVENT:
                    {
                        Event evt = new Event(cmd[1], line.Length > 1 ? line[1] : new int[0], fighter_, this);
                        // An event the form handles at once is not kept for later searches.
                        if (!apdat.OnEffectEvent(evt))
                            apdat.AddEffectEvent(evt);
                        break;
                    }
                    case OP_SE:
                        apdat.PlaySe(cmd[1]);
                        break;
                    case OP_CHILD:
                    {
                        float[] pos = GetPosition();
                        Effect child = apdat.AddEffectObject(view_, fighter_, cmd[1], pos[0] + cmd[2], pos[1] + cmd[3],
                            pos[2] + cmd[4], (int)pos[3], flag_, new float[] { param_[PARAM_ROTATE] + baseRotate_ });
                        child.parent_ = this;
                        break;
                    }
                    case OP_PARAM:
                        param_[cmd[1]] = cmd[2];
                        break;
                    case OP_GOTO:
                        line_ = cmd[1];
                        break;
                    case OP_END:
                        alive_ = false;
                        return;
                }
            }
        }
        #endregion

        /// <summary>
        /// 絵のアニメーションが終わったか（繰り返す絵と組み込みの絵は終わりがない）
        /// </summary>
        private bool IsImageEnd()
        {
            if (image_ == null || image_[0] != 1 || Check(FLAG_LOOP))
                return true;
            kairo.unity.ui.ResourceManager res = main.AppData.GetInstance().resEffect_;
            if (res == null || res.seb == null || image_[1] < 0 || image_[1] >= res.seb.Length || res.seb[image_[1]] == null)
                return true;
            return param_[PARAM_FRAME] >= res.seb[image_[1]].GetMaxFrame();
        }

        /// <summary>
        /// 1フレーム進める
        /// </summary>
        /// <returns>終わったか</returns>
        public bool Update()
        {
            if (!alive_)
                return true;
            if (delay_ > 0)
            {
                delay_--;
                if (delay_ == 0)
                    ExecuteScript();
                return false;
            }
            param_[PARAM_X] += param_[PARAM_VX];
            param_[PARAM_Y] += param_[PARAM_VY];
            param_[PARAM_H] += param_[PARAM_VH];
            param_[PARAM_FRAME]++;
            if (wait_ > 0)
            {
                wait_--;
                if (wait_ > 0)
                    return false;
            }
            if (script_ != null && line_ < script_.Length)
                ExecuteScript();
            else if (Check(FLAG_LOOP) && image_ != null && image_[0] == 1)
                return false;
            else if (IsImageEnd())
                alive_ = false;
            return !alive_;
        }

        /// <summary>
        /// ワールドでの位置 {x, y, h, 深度}
        /// </summary>
        private float[] GetPosition()
        {
            float[] pos = new float[] { param_[PARAM_X], param_[PARAM_Y], param_[PARAM_H], param_[PARAM_DEPTH] };
            if (fighter_ != null && !Check(FLAG_ABSOLUTE))
            {
                pos[0] += fighter_.x_;
                pos[1] += fighter_.y_;
                pos[2] += fighter_.h_;
                pos[3] += fighter_.GetDepth();
            }
            return pos;
        }

        /// <summary>
        /// このビューに属していれば描画リストに入れる
        /// </summary>
        /// <param name="ofsX">ワールド原点の画面 x</param>
        /// <param name="ofsY">ワールド原点の画面 y</param>
        public void Render(field.Viewport view, int ofsX, int ofsY)
        {
            if (!alive_ || delay_ > 0 || image_ == null || (object)view_ != (object)view)
                return;
            main.AppData apdat = main.AppData.GetInstance();
            float[] pos = GetPosition();
            apdat.effectObjectBuffer_.AddElement(this);
            int index = apdat.effectObjectBuffer_.Size() - 1;
            int alpha = main.AppData.Clamp((int)param_[PARAM_ALPHA], 0, 255);
            apdat.InsertGameObject(0, 24, index, (int)pos[3], 0, (int)param_[PARAM_FRAME],
                ofsX + (int)pos[0], ofsY + (int)(pos[1] - pos[2]), 0, -1,
                (int)param_[PARAM_SCALE_X], (int)param_[PARAM_SCALE_Y], param_[PARAM_ROTATE], 0, 0, alpha);
        }

        /// <summary>
        /// エフェクトが出すイベント. Kept in AppData.effectEvents_ for two frames unless the
        /// form handles it at once.
        /// </summary>
        public class Event
        {
            /// <summary> イベントID </summary>
            public int id_;
            /// <summary> 引数 </summary>
            public int[] arg_;
            /// <summary> エフェクトのファイター </summary>
            public Fighter fighter_;
            /// <summary> 出したエフェクト </summary>
            public Effect effect_;
            /// <summary> 出てからのフレーム </summary>
            public int frame_;

            public Event(int id, int[] arg, Fighter fighter, Effect effect)
            {
                id_ = id;
                arg_ = arg;
                fighter_ = fighter;
                effect_ = effect;
                frame_ = 0;
            }
        }
    }
}
