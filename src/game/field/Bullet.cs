/*
 * Models one projectile on the battle view. Each frame, Update sets the velocity, either from the
 * front step of a queued script or from heading, pitch and speed. Move then adds that velocity and
 * targetVector_ to the position, so Update must run before Move or Move reuses the last velocity.
 * The per-target result arrays are sized from the targets list at construction and are looked up
 * by reference identity through GetHitIndex. Script entries are used front first, with one active
 * step per frame and scriptFrame_ counting frames inside it. Render draws only in STATE_FLY.
 */
namespace game.@field
{
    /// <summary>
    /// 弾. World position (x_, 奥行き y_, 高さ h_), per-frame velocity (vx_, vy_, vh_) worked out
    /// by Update and applied by Move. rotate_ is the heading in the x-h plane (0 up, 90 towards
    /// +x, 180 down) and rotateZ_ the pitch towards the depth axis.
    /// States: 0 ready, 1 flying (drawn), 2 waiting to appear, 3 struck, 4 finished.
    /// </summary>
    public class Bullet : GameObject
    {
        /// <summary> 状態 </summary>
        public const int STATE_READY = 0;
        public const int STATE_FLY = 1;
        public const int STATE_WAIT = 2;
        public const int STATE_STRUCK = 3;
        public const int STATE_END = 4;

        /// <summary> スクリプト: 待つ {0, フレーム} </summary>
        private const int SCRIPT_WAIT = 0;
        /// <summary> スクリプト: 向きを変える {1, 角度, 縦の角度, フレーム} </summary>
        private const int SCRIPT_ROTATE = 1;
        /// <summary> スクリプト: 地点へ向かう {2, x, y, h, フレーム} </summary>
        private const int SCRIPT_MOVE = 2;

        /// <summary> 会心の衝撃の倍率（％） </summary>
        public const int CRITICAL_SHOCK = 150;
        /// <summary> 命中音（機体・生物） </summary>
        public const int HIT_SE_ARMOR = 9;
        public const int HIT_SE_BODY = 8;

        /// <summary> 表示ビューポート </summary>
        public Viewport view_;
        /// <summary> 弾データ </summary>
        public data.BulletData data_;
        /// <summary> 撃った者 </summary>
        public Fighter from_;
        /// <summary> 狙う相手 </summary>
        public Fighter target_;
        /// <summary> 当たりうる相手 </summary>
        public Fighter[] targets_;
        /// <summary> 撃った兵器・スキル・クリーチャー行動 </summary>
        public Parts parts_;
        public data.SkillData skill_;
        public int[] cact_;

        /// <summary> 状態とその経過フレーム </summary>
        public int state_;
        public int frame_;
        /// <summary> 着弾までのフレーム </summary>
        public int hitFrame_;
        /// <summary> 発射フレーム </summary>
        public int shotFrame_;
        /// <summary> 発射の並び（セット, 発射点, 回数, 弾） と全自動の間隔（-1 は違う） </summary>
        public int shotSet_;
        public int shotShapePoint_;
        public int shotCount_;
        public int shotBullet_;
        /// <summary>
        /// The -1 default is kept by the first constructor, and the copy constructor carries over
        /// whatever value the source has.
        /// </summary>
        public int fullautoInterval_ = -1;
        /// <summary> 発射の向き（0:右 1:左） </summary>
        public int shotDirection_;
        /// <summary> 発射音を鳴らしたか </summary>
        public bool isPlayedShotSe_;

        /// <summary> 速さ、最大、元の最大 </summary>
        public float speed_;
        public float speedMax_;
        /// <summary>
        /// speedMax_ and speesMaxOrg_ both start at data.speed_, like speed_. In this class only
        /// speed_ feeds the movement, through GetMoveVector.
        /// </summary>
        public float speesMaxOrg_;
        /// <summary> 向き、縦の向き、発射時の向き </summary>
        public float rotate_;
        public float rotateZ_;
        public float rotateFirst_;
        /// <summary> 蛇行の角度と振れ幅 </summary>
        public float homingAngle_;
        public float homingScale_;
        /// <summary> 弾道（BulletData.TRAJECT_...。演出で変わる） </summary>
        public int followTraject_;
        /// <summary> 1フレームの移動 </summary>
        public float vx_;
        public float vy_;
        public float vh_;
        /// <summary> 進む向き（正規化） </summary>
        public float[] advanceVector_ = new float[3];
        /// <summary> 追加の移動（カメラと一緒に流れる分） </summary>
        public float[] targetVector_ = new float[3];
        /// <summary> 地面で止まるか </summary>
        public bool collisionLand_;
        /// <summary> 表示の深度の補正 </summary>
        public int depth_;

        /// <summary> 相手ごと: 命中、会心、命中力、会心力、威力、技量、影響率（％） </summary>
        public bool[] hit_;
        public bool[] critical_;
        public int[] hitPower_;
        public int[] criticalPower_;
        public int[] damage_;
        public int[] attackTechnique_;
        public int[] influence_;
        /// <summary> 追尾力 </summary>
        public int homingPower_;
        /// <summary> 属性 </summary>
        public int attribute_;
        /// <summary> 兵器ボーナス </summary>
        public int armsBonus_;
        /// <summary> スキルごとの状態異常の率 </summary>
        public int[] badEnchantRatio_;
        /// <summary> 着弾点 </summary>
        public float[] hitPoint_ = new float[3];
        /// <summary> 相手ごとの着弾位置 {x, y, h, 深度}（相手の位置から） </summary>
        public float[][] hitStruckOffset_;
        /// <summary> 相手を押す衝撃 </summary>
        public float[] shockVector_;

        /// <summary> 動きのスクリプト（object[]{int[] 命令, Fighter 追う相手}） </summary>
        public java.util.Vector script_ = new java.util.Vector();
        /// <summary> 今の命令の開始時の値 </summary>
        private float[] scriptBegin_ = new float[2];
        /// <summary> 今の命令の経過フレーム </summary>
        private int scriptFrame_;
        /// <summary> 絵のアニメーション </summary>
        private int animFrame_;

        #region コンストラクタ
        /// <summary>
        /// 撃った弾を作る（Fighter.Shot から）
        /// </summary>
        public Bullet(Fighter from, Fighter[] targets, data.BulletData data, Parts parts, data.SkillData skill, int[] cact)
        {
            from_ = from;
            targets_ = targets;
            // targets must not be null, since its Length is read directly. An empty array leaves
            // target_ null and every per-target array at length zero.
            target_ = targets.Length > 0 ? targets[0] : null;
            data_ = data;
            parts_ = parts;
            skill_ = skill;
            cact_ = cact;
            // A bullet with no shooter has no viewport, and GetViewport then returns null.
            view_ = from == null ? null : from.GetViewport();
            followTraject_ = data.trajectory_;
            attribute_ = data.attribute_;
            // All three speeds start equal. Only speed_ feeds GetMoveVector.
            speed_ = speedMax_ = speesMaxOrg_ = data.speed_;
            collisionLand_ = true;
            int n = targets.Length;
            hit_ = new bool[n];
            critical_ = new bool[n];
            hitPower_ = new int[n];
            criticalPower_ = new int[n];
            damage_ = new int[n];
            attackTechnique_ = new int[n];
            influence_ = new int[n];
            // Every target starts at a full 100% influence. The other per-target arrays start as
            // false or zero.
            for (int i = 0; i < n; i++)
                influence_[i] = 100;
            hitStruckOffset_ = new float[n][];
            for (int i = 0; i < n; i++)
                hitStruckOffset_[i] = new float[4];
            data.SkillData[] skills = main.AppData.GetInstance().skillData_;
            // One all-zero slot per entry in the app's skill table, or an empty array when that
            // table is null.
            badEnchantRatio_ = new int[skills == null ? 0 : skills.Length];
            // Sets frame_ to 0 as well, so a new bullet counts its frames from the ready state.
            ChangeState(STATE_READY);
        }

        /// <summary>
        /// コピー（配列も複製する。スクリプトは空）
        /// </summary>
        public Bullet(Bullet copy) : base(copy)
        {
            // Copy clones each array shallowly. targets_ gets a new array holding the same Fighter
            // references, and the data, parts and skill references are shared. script_ starts
            // empty from its field initializer. scriptBegin_ and scriptFrame_ are not copied, so
            // any script step restarts from scratch.
            view_ = copy.view_;
            data_ = copy.data_;
            from_ = copy.from_;
            target_ = copy.target_;
            targets_ = Copy(copy.targets_);
            parts_ = copy.parts_;
            skill_ = copy.skill_;
            cact_ = copy.cact_;
            state_ = copy.state_;
            frame_ = copy.frame_;
            hitFrame_ = copy.hitFrame_;
            shotFrame_ = copy.shotFrame_;
            shotSet_ = copy.shotSet_;
            shotShapePoint_ = copy.shotShapePoint_;
            shotCount_ = copy.shotCount_;
            shotBullet_ = copy.shotBullet_;
            fullautoInterval_ = copy.fullautoInterval_;
            shotDirection_ = copy.shotDirection_;
            isPlayedShotSe_ = copy.isPlayedShotSe_;
            speed_ = copy.speed_;
            speedMax_ = copy.speedMax_;
            speesMaxOrg_ = copy.speesMaxOrg_;
            rotate_ = copy.rotate_;
            rotateZ_ = copy.rotateZ_;
            rotateFirst_ = copy.rotateFirst_;
            homingAngle_ = copy.homingAngle_;
            homingScale_ = copy.homingScale_;
            followTraject_ = copy.followTraject_;
            vx_ = copy.vx_;
            vy_ = copy.vy_;
            vh_ = copy.vh_;
            advanceVector_ = Copy(copy.advanceVector_);
            targetVector_ = Copy(copy.targetVector_);
            collisionLand_ = copy.collisionLand_;
            depth_ = copy.depth_;
            hit_ = Copy(copy.hit_);
            critical_ = Copy(copy.critical_);
            hitPower_ = Copy(copy.hitPower_);
            criticalPower_ = Copy(copy.criticalPower_);
            damage_ = Copy(copy.damage_);
            attackTechnique_ = Copy(copy.attackTechnique_);
            influence_ = Copy(copy.influence_);
            homingPower_ = copy.homingPower_;
            attribute_ = copy.attribute_;
            armsBonus_ = copy.armsBonus_;
            badEnchantRatio_ = Copy(copy.badEnchantRatio_);
            hitPoint_ = Copy(copy.hitPoint_);
            // The jagged array is rebuilt row by row, because cloning only the outer array would
            // leave both bullets writing into the same rows. A null source leaves this field null.
            if (copy.hitStruckOffset_ != null)
            {
                hitStruckOffset_ = new float[copy.hitStruckOffset_.Length][];
                for (int i = 0; i < hitStruckOffset_.Length; i++)
                    hitStruckOffset_[i] = Copy(copy.hitStruckOffset_[i]);
            }
            shockVector_ = Copy(copy.shockVector_);
            animFrame_ = copy.animFrame_;
        }

        private static T[] Copy<T>(T[] src)
        {
            // Array.Clone makes a shallow copy of the same length, and null stays null. This lets
            // optional arrays pass through unchanged.
            return src == null ? null : (T[])src.Clone();
        }
        #endregion

        public override Viewport GetViewport()
        {
            return view_;
        }

        /// <summary>
        /// 状態を変える（経過フレームは 0 から）
        /// </summary>
        public void ChangeState(int state)
        {
            state_ = state;
            frame_ = 0;
        }

        #region 弾の情報
        /// <summary>
        /// 弾道
        /// </summary>
        public int GetTraject()
        {
            return followTraject_;
        }

        /// <summary>
        /// 兵器カテゴリ（兵器でなければ -1）
        /// </summary>
        public int GetArmsCategory()
        {
            return parts_ == null ? -1 : parts_.GetCategoryId();
        }

        /// <summary>
        /// 相手の番号（相手でなければ -1）
        /// </summary>
        public int GetHitIndex(Fighter target)
        {
            if (targets_ == null)
                return -1;
            for (int i = 0; i < targets_.Length; i++)
                if ((object)targets_[i] == (object)target)
                    return i;
            return -1;
        }

        public bool IsTarget(Fighter target)
        {
            return GetHitIndex(target) != -1;
        }

        public bool IsHit(Fighter target)
        {
            int i = GetHitIndex(target);
            // The extra null and length checks mean a target beyond the end of hit_ reads as not
            // hit, instead of throwing.
            return i != -1 && hit_ != null && i < hit_.Length && hit_[i];
        }

        public bool IsCriticalHit(Fighter target)
        {
            int i = GetHitIndex(target);
            return i != -1 && critical_ != null && i < critical_.Length && critical_[i];
        }

        /// <summary>
        /// 当たったときの衝撃（会心は 1.5 倍）
        /// </summary>
        public int GetStruckShock(bool critical)
        {
            int shock = data_.hitStruckShock_;
            // Integer arithmetic truncates. A shock of 20 becomes 30 on a critical, and 15 becomes
            // 22.
            return critical ? shock * CRITICAL_SHOCK / 100 : shock;
        }

        /// <summary>
        /// 着弾で揺れる画面の大きさ（着弾サイズ、爆発は 1 大きい）
        /// </summary>
        public int GetShakeScale()
        {
            // For example, a hit size of 2 with hitExplosion_ set gives a shake of 3.
            int scale = data_.hitSize_;
            if (data_.hitExplosion_)
                scale++;
            return scale;
        }

        /// <summary>
        /// 当たった相手を光らせる色（属性の色）
        /// </summary>
        public int GetAttributeColor()
        {
            // attribute_ starts from the bullet data's attribute. Any value not listed here,
            // including none, flashes white.
            switch (attribute_)
            {
                case data.AttributeData.ID_FIRE: return kairo.unity.ui.Graphics.GetColorOfRGB(255, 96, 32);
                case data.AttributeData.ID_THUNDER: return kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 64);
                case data.AttributeData.ID_WATER: return kairo.unity.ui.Graphics.GetColorOfRGB(64, 128, 255);
                case data.AttributeData.ID_EARTH: return kairo.unity.ui.Graphics.GetColorOfRGB(160, 112, 48);
                case data.AttributeData.ID_WIND: return kairo.unity.ui.Graphics.GetColorOfRGB(96, 255, 96);
                case data.AttributeData.ID_BEEM: return kairo.unity.ui.Graphics.GetColorOfRGB(96, 255, 255);
                case data.AttributeData.ID_PLANT: return kairo.unity.ui.Graphics.GetColorOfRGB(32, 192, 32);
                case data.AttributeData.ID_GHOST: return kairo.unity.ui.Graphics.GetColorOfRGB(192, 96, 255);
                default: return kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255);
            }
        }

        /// <summary>
        /// 相手ごとの当たったときの演出 {エフェクトID(-1 なし), 待ち, 効果音}. The bullet data's
        /// struck effect, when it has one, is drawn by the caller instead; the sound tells armour
        /// (a machine) from a body.
        /// </summary>
        public int[][] GetHitInfo(Fighter target)
        {
            int se = data_.hitStruckSe_;
            // -1 means the bullet data names no sound of its own. A target with a non-null
            // airplane_ then gets the armour sound, and anything else, including a null target,
            // gets the body sound.
            if (se == -1)
                se = target != null && target.airplane_ != null ? HIT_SE_ARMOR : HIT_SE_BODY;
            // There is always exactly one entry, with no effect id and no wait.
            return new int[][] { new int[] { -1, 0, se } };
        }

        /// <summary>
        /// 1フレームの移動（向き・縦の向き・速さから）
        /// </summary>
        public float[] GetMoveVector()
        {
            // The pitch splits speed_ in two. The cosine part is spread over x and h by the
            // heading, and the sine part goes along the depth y. For example, rotate_ 90, rotateZ_
            // 0 and speed 10 give (10, 0, 0).
            float flat = kairo.unity.m3d4.util3d.FastMath.Cos(rotateZ_) * speed_;
            return new float[] {
                kairo.unity.m3d4.util3d.FastMath.Sin(rotate_) * flat,
                kairo.unity.m3d4.util3d.FastMath.Sin(rotateZ_) * speed_,
                kairo.unity.m3d4.util3d.FastMath.Cos(rotate_) * flat };
        }
        #endregion

        #region スクリプト
        public void ClearScript()
        {
            // scriptFrame_ must go back to 0 with the queue, or the next queued step would start
            // part-way through. scriptBegin_ needs no reset because a rotate step reloads it on
            // its first frame.
            script_.RemoveAllElements();
            scriptFrame_ = 0;
        }

        /// <summary>
        /// 待つ（まっすぐ進み続ける）
        /// </summary>
        public void AddScriptWait(int frame)
        {
            // Every command ends with its length in frames, which Update reads from the last
            // element of the command.
            script_.AddElement(new object[] { new int[] { SCRIPT_WAIT, frame }, null });
        }

        /// <summary>
        /// frame フレームかけて向きを変える
        /// </summary>
        public void AddScriptRotate(int rotate, int rotateZ, int frame)
        {
            script_.AddElement(new object[] { new int[] { SCRIPT_ROTATE, rotate, rotateZ, frame }, null });
        }

        /// <summary>
        /// frame フレームかけて地点（target があればその位置から）へ向かう
        /// </summary>
        public void AddScriptRotate(Fighter target, int x, int y, int h, int frame)
        {
            // Despite the overload's name, this queues a move step. The Fighter is stored beside
            // the command so the point is re-read from its current position every frame.
            script_.AddElement(new object[] { new int[] { SCRIPT_MOVE, x, y, h, frame }, target });
        }
        #endregion

        #region Update / Move メソッド
        /// <summary>
        /// 1フレーム分の動きを決める（位置は Move で動く）
        /// </summary>
        public void Update()
        {
            // Both counters advance before the script runs, so after the first Update frame_ is 1.
            frame_++;
            animFrame_++;
            bool moved = false;
            while (script_.Size() > 0)
            {
                object[] entry = (object[])script_.FirstElement();
                int[] cmd = (int[])entry[0];
                int length = cmd[cmd.Length - 1];
                // A step with zero or negative length is dropped without ever acting.
                if (scriptFrame_ >= length)
                {
                    // A finished (or empty) step hands over to the next one in the same frame.
                    script_.RemoveElementAt(0);
                    scriptFrame_ = 0;
                    continue;
                }
                if (cmd[0] == SCRIPT_ROTATE)
                {
                    if (scriptFrame_ == 0)
                    {
                        scriptBegin_[0] = rotate_;
                        scriptBegin_[1] = rotateZ_;
                    }
                    // The heading difference comes from main.Util.GetCircularDifference over a 360
                    // cycle, while the pitch is interpolated linearly with no wrapping. On frame k
                    // of n the bullet sits (k+1)/n of the way, so the last frame lands on the
                    // goal: from 0 to 30 over 3 frames gives 10, 20, 30.
                    float diff = main.Util.GetCircularDifference(scriptBegin_[0], cmd[1], 360);
                    rotate_ = scriptBegin_[0] + diff * (scriptFrame_ + 1) / length;
                    // rotate_ is not wrapped into 0..360 here, so it can end outside that range.
                    rotateZ_ = scriptBegin_[1] + (cmd[2] - scriptBegin_[1]) * (scriptFrame_ + 1) / length;
                }
                else if (cmd[0] == SCRIPT_MOVE)
                {
                    Fighter target = (Fighter)entry[1];
                    float px = cmd[1], py = cmd[2], ph = cmd[3];
                    if (target != null)
                    {
                        px += target.x_;
                        py += target.y_;
                        ph += target.h_;
                    }
                    // rest is at least 1 because scriptFrame_ is below length, so the division is
                    // safe. The velocity is recomputed every frame from the current position, so a
                    // moving target is followed. For example, 30 units away with 3 frames left
                    // gives 10 per frame.
                    int rest = length - scriptFrame_;
                    vx_ = (px - x_) / rest;
                    vy_ = (py - y_) / rest;
                    vh_ = (ph - h_) / rest;
                    // The heading and pitch follow the scripted velocity, so when the script runs
                    // out the straight flight carries on the same way.
                    FaceVelocity();
                    moved = true;
                }
                scriptFrame_++;
                // Only one step acts per frame. A wait step only counts frames. A rotate step
                // changes the heading, which the default velocity below then uses in the same
                // frame.
                break;
            }
            if (!moved)
            {
                // This covers wait and rotate steps and an empty script alike.
                float[] v = GetMoveVector();
                vx_ = v[0];
                vy_ = v[1];
                vh_ = v[2];
            }
            UpdateAdvanceVector();
        }

        /// <summary>
        /// 向きを速度に合わせる
        /// </summary>
        private void FaceVelocity()
        {
            // The heading changes only when there is movement in the x-h plane, and the pitch only
            // when there is any movement at all. A zero velocity leaves both untouched. The pitch
            // comes out in degrees: vy_ 1 over a flat length of 1 gives 45.
            float flat = (float)System.Math.Sqrt(vx_ * vx_ + vh_ * vh_);
            if (flat > 0)
                rotate_ = kairo.unity.math.KairoMath.VecToAngle(vx_, vh_);
            if (flat > 0 || vy_ != 0)
                rotateZ_ = (float)(System.Math.Atan2(vy_, flat) * 180.0 / System.Math.PI);
        }

        private void UpdateAdvanceVector()
        {
            float len = (float)System.Math.Sqrt(vx_ * vx_ + vy_ * vy_ + vh_ * vh_);
            if (len > 0)
            {
                advanceVector_[0] = vx_ / len;
                advanceVector_[1] = vy_ / len;
                advanceVector_[2] = vh_ / len;
            }
        }

        /// <summary>
        /// 動く（速度と追加の移動を足す）
        /// </summary>
        public void Move()
        {
            float dh = vh_ + targetVector_[2];
            // targetVector_ is added on top of the bullet's own velocity every frame. It is zero
            // unless other code sets it.
            x_ += vx_ + targetVector_[0];
            y_ += vy_ + targetVector_[1];
            h_ += dh;
            baseH_ += dh;
            // The ground stop applies only while flying with collisionLand_ set. It lifts baseH_
            // by the same amount it lifts h_: h_ at -4 raises baseH_ by 4 and sets h_ to 0.
            if (collisionLand_ && h_ < 0 && state_ == STATE_FLY)
            {
                baseH_ -= h_;
                h_ = 0;
            }
        }
        #endregion

        /// <summary>
        /// 描く（飛んでいる間だけ）
        /// </summary>
        /// <param name="cx">ワールド原点の画面 x</param>
        /// <param name="cy">ワールド原点の画面 y</param>
        public void Render(int cx, int cy)
        {
            // A bullet with no data or with a sebNo_ of -1 has no image and is silently skipped.
            if (state_ != STATE_FLY || data_ == null || data_.sebNo_ == -1)
                return;
            // Each image is held for two frames and the cycle wraps at data_.frame_. With 4 images
            // and animFrame_ 9, image 0 is drawn, since 9/2 = 4 and 4 % 4 = 0.
            int frame = data_.frame_ > 1 ? animFrame_ / 2 % data_.frame_ : 0;
            // Only bullet data marked isRotate_ turns with the heading, offset by its baseAngle_.
            // Any other bullet is drawn upright.
            float rotate = data_.isRotate_ ? rotate_ - data_.baseAngle_ : 0f;
            // The sort key grows with the truncated depth y_, and depth_ nudges it within the same
            // depth. For example, y_ 3.7 gives 600 plus depth_.
            int depth = (int)y_ * 200 + depth_;
            main.AppData.GetInstance().InsertGameObject(0, 14, 0, depth, data_.sebNo_, frame,
                cx + (int)x_, cy + (int)(y_ - h_), 0, -1, 100, 100, rotate);
        }
    }
}
