/*
 * Represents one combat unit, built either from a plane with an optional pilot or from a creature,
 * and holds what battle code reads and writes on it: statuses, enchants, motion, shock, display
 * effects and weapon shape state. Init computes statusBase_ from pilot and plane specs or from
 * creature rank. UpdateStatus then re-sums every enchant into enchantPotence_ and folds those sums
 * onto the base to give status_ and statusMax_; every change to enchants_ ends in UpdateStatus, so
 * statuses never lag behind. Attack helpers feed SetBulletAttackInfo, and MakeShotScript and
 * ExecuteShotScript schedule Shot calls frame by frame into the shared AppData bullet list.
 */
using UnityEngine;

namespace game
{




    /// <summary>
    /// ファイター（戦闘中のユニット。機体＋パイロット、または生物から作る）
    /// </summary>
    public class Fighter : game.@field.GameObject
    {
        #region 定数
        /// <summary> 能力値の数 </summary>
        public const int STATUS_NUM = 14;
        /// <summary> 能力値：AP（耐える力、0で機体の耐久が削られる） </summary>
        public const int STATUS_AP = 0;
        /// <summary> 能力値：FP（燃料、スキルで使う） </summary>
        public const int STATUS_FP = 1;
        /// <summary> 能力値：防御判定（攻撃側との差で防御が起きる） </summary>
        public const int STATUS_GUARD = 2;
        /// <summary> 能力値：速度 </summary>
        public const int STATUS_SPEED = 3;
        /// <summary> 能力値：攻撃 </summary>
        public const int STATUS_ATTACK = 4;
        /// <summary> 能力値：命中 </summary>
        public const int STATUS_HIT = 5;
        /// <summary> 能力値：回避 </summary>
        public const int STATUS_EVADE = 6;
        /// <summary> 能力値：防御 </summary>
        public const int STATUS_DEFENSE = 7;
        /// <summary> 能力値：会心 </summary>
        public const int STATUS_CRITICAL = 8;
        /// <summary> 能力値：技術（ダメージのぶれを抑える） </summary>
        public const int STATUS_TECHNIQUE = 9;
        /// <summary> 能力値：誘導 </summary>
        public const int STATUS_HOMING = 10;
        /// <summary> 能力値：状態異常耐性 </summary>
        public const int STATUS_RESIST = 11;
        /// <summary> 能力値：狙われやすさ </summary>
        public const int STATUS_HATE = 12;
        /// <summary> 能力値：重さ（小さい方が良い） </summary>
        public const int STATUS_WEIGHT = 13;
        /// <summary> 能力値の名前（表示用の仮の名前） </summary>
        public static readonly string[] STATUS_NAMES = new string[] {
            "status0", "status1", "status2", "status3", "status4", "status5", "status6",
            "status7", "status8", "status9", "status10", "status11", "status12", "status13",
        };
        /// <summary> 能力値（消耗しない物）の上限 </summary>
        public const int STATUS_LIMIT = 9999;
        /// <summary> 能力値ごとの機体のスペック番号（-1:なし） </summary>
        private static readonly int[] STATUS_SPECKS = new int[] {
            -1, Airplane.SPECK_FUEL, Airplane.SPECK_GUARD, Airplane.SPECK_SPEED, Airplane.SPECK_ATTACK, Airplane.SPECK_HIT, -1,
            -1, Airplane.SPECK_CRITICAL, Airplane.SPECK_TECHNIQUE, Airplane.SPECK_HOMING, Airplane.SPECK_RESIST, -1, -1,
        };
        /// <summary> 生物の能力値の倍率（CreatureData.GetValueFromRankに渡す） </summary>
        private static readonly int[] CREATURE_STATUS_RATIO = new int[] {
            30, 10, 5, 6, 8, 6, 6, 6, 4, 6, 4, 4, 5, 0,
        };

        /// <summary> 状態：通常 </summary>
        public const int STATE_NORMAL = 0;
        /// <summary> 状態：攻撃動作中 </summary>
        public const int STATE_ACTION = 1;
        /// <summary> 状態：墜落中 </summary>
        public const int STATE_CRASH = 2;
        /// <summary> 状態：撃破された </summary>
        public const int STATE_DEFEAT = 3;
        /// <summary> 状態：離脱した </summary>
        public const int STATE_LEAVE = 4;
        /// <summary> 墜落演出の長さ </summary>
        public const int CRASH_LENGTH = 20;

        /// <summary> 付与効果の働き（コマンド番号）の数 </summary>
        public const int POTENCE_NUM = 100;
        /// <summary> 付与効果の働き：能力値の増減の始まり（+能力値番号） </summary>
        public const int POTENCE_STATUS = 80;
        /// <summary> 付与効果の働き：自動回復 </summary>
        public const int POTENCE_AUTO_HEAL = 47;
        /// <summary> 付与効果の働き：麻痺（行動できないことがある） </summary>
        public const int POTENCE_PARALYSIS = 42;
        /// <summary> 悪い付与効果の働き（コマンド-40が GetBadEnchant の値） </summary>
        private static readonly int[] BAD_POTENCES = new int[] { 41, 42, 43, 44, 45, 48 };
        /// <summary> 付与効果の既定のターン数 </summary>
        public const int ENCHANT_TURN = 3;

        /// <summary> 効果の種類：APの増減 </summary>
        public const int EFFECT_AP = 10;
        /// <summary> 効果の種類：FPの増減 </summary>
        public const int EFFECT_FP = 11;
        /// <summary> 効果の種類：ダメージ </summary>
        public const int EFFECT_DAMAGE = 12;
        /// <summary> 効果の種類：付与効果を付ける {17, スキルID, レベル, ターン率} </summary>
        public const int EFFECT_ENCHANT = 17;
        /// <summary> 効果の種類：付与効果を消す {18, スキルID} </summary>
        public const int EFFECT_LOST_ENCHANT = 18;
        /// <summary> 効果の種類：行動できなくなる </summary>
        public const int EFFECT_EXPIRE = 20;
        /// <summary> 効果の種類：兵器の補充 </summary>
        public const int EFFECT_REFILL_ARMS = 55;
        /// <summary> 効果の種類：機銃の補充 </summary>
        public const int EFFECT_REFILL_GUN = 71;

        /// <summary> 攻撃範囲：単体 </summary>
        public const int SCOPE_SINGLE = 0;
        /// <summary> 攻撃範囲：全体 </summary>
        public const int SCOPE_ALL = 4;

        /// <summary> 相性ランク：弱点（2倍以上） </summary>
        public const int AFFINITY_WEAK = 0;
        /// <summary> 相性ランク：効く </summary>
        public const int AFFINITY_GOOD = 1;
        /// <summary> 相性ランク：普通 </summary>
        public const int AFFINITY_NORMAL = 2;
        /// <summary> 相性ランク：効きにくい </summary>
        public const int AFFINITY_RESIST = 3;

        /// <summary> 飛行機雲の長さ </summary>
        public const int VAPOUR_LENGTH = 8;
        /// <summary> 揺れ（上下動）の周期 </summary>
        public const int UP_DOWN_CYCLE = 60;
        /// <summary> 連射の間隔（フレーム） </summary>
        public const int SHOT_INTERVAL = 3;
        /// <summary> 撃ってから着弾するまでのフレーム </summary>
        public const int SHOT_HIT_FRAME = 20;
        #endregion

        #region 付与効果
        /// <summary>
        /// 付与効果（強化・弱体化）
        /// </summary>
        public class Enchant
        {
            /// <summary> スキルID（-1:アイテムの効果） </summary>
            public int skillId_ = -1;
            /// <summary> アイテムID（-1:スキルの効果） </summary>
            public int itemId_ = -1;
            /// <summary> かけた者 </summary>
            public Fighter from_;
            /// <summary> レベル </summary>
            public int level_ = 1;
            /// <summary> 残りターン（-1:無期限） </summary>
            public int turn_ = -1;
            /// <summary> 強さ（バリアの残量など） </summary>
            public int value_;
            /// <summary> かけた時のオーラレベル（-1:なし） </summary>
            public int useAuraLevel_ = -1;
            /// <summary> 複数の対象にかけたか </summary>
            public bool iq_;

            /// <summary>
            /// Indexes skillData_ directly, so any skillId_ other than -1 must be a valid index.
            /// </summary>
            public data.SkillData GetSkill()
            {
                if (skillId_ == -1) return null;
                return main.AppData.GetInstance().skillData_[skillId_];
            }

            /// <summary>
            /// 元になったアイテム（スキルならnull）
            /// </summary>
            public data.ItemData GetItem()
            {
                // Same lookup as GetSkill, but into itemData_ by itemId_.
                if (itemId_ == -1) return null;
                return main.AppData.GetInstance().itemData_[itemId_];
            }

            /// <summary>
            /// 効果の働きの並び
            /// </summary>
            public int[][][][] GetPotence()
            {
                // A skill enchant reads the skill's enchantPotence_ and an item enchant the item's
                // lunchPotence_. The AddEnchant overloads set the other id to -1, so only one is
                // ever set. With neither set the result is null, which UpdateEnchantPotence skips.
                if (skillId_ != -1) return GetSkill().enchantPotence_;
                if (itemId_ != -1) return GetItem().lunchPotence_;
                return null;
            }

            public string GetName()
            {
                // Falls back to an empty name when the enchant has neither a skill nor an item
                // behind it.
                if (skillId_ != -1) return GetSkill().name_;
                if (itemId_ != -1) return GetItem().name_;
                return "";
            }

            /// <summary>
            /// 説明文
            /// </summary>
            public string GetExplain()
            {
                // Item enchants show the item's explanation text; skill enchants show their name
                // instead.
                if (itemId_ != -1) return GetItem().explain_;
                return GetName();
            }
        }

        /// <summary>
        /// 付与効果の働きの合計（コマンドごと）
        /// </summary>
        public class Potence
        {
            /// <summary> 固定値の合計 </summary>
            public int number_;
            /// <summary> 割合(%)の合計 </summary>
            public int percent_;

            public int GetNumber()
            {
                return number_;
            }

            public int GetPercent()
            {
                return percent_;
            }

            public void Clear()
            {
                // UpdateEnchantPotence clears every slot before re-summing, so a potence from a
                // removed enchant does not linger.
                number_ = percent_ = 0;
            }

            /// <summary>
            /// 値 {固定値, 割合} を足す
            /// </summary>
            public void Add(int[] value)
            {
                // A null value adds nothing. {5} adds only to the fixed sum, while {5, 10} adds 5
                // to number_ and 10 to percent_.
                if (value == null) return;
                if (value.Length > 0) number_ += value[0];
                if (value.Length > 1) percent_ += value[1];
            }
        }
        #endregion

        #region 属性
        /// <summary> IDの採番用 </summary>
        private static int nextId_;
        /// <summary> アプリデータ </summary>
        private static main.AppData apdat_;

        /// <summary> ID（エフェクトの持ち主の識別用） </summary>
        public int id_;
        /// <summary> 用途（-1:戦闘など、その他は画面ごとの識別） </summary>
        public int useType_ = -1;
        /// <summary> 座標系（1:敵、2:味方・画面表示、3:トークン、5:写真） </summary>
        public int coordType_;
        /// <summary> 機体 </summary>
        public Airplane airplane_;
        /// <summary> パイロット </summary>
        public data.Character pilot_;
        /// <summary> 生物 </summary>
        public data.CreatureData creature_;
        /// <summary> ユニット </summary>
        public game.@field.FieldUnit unit_;
        /// <summary> 表示名（null:元の名前） </summary>
        public string name_;
        /// <summary> レベル </summary>
        public int level_ = 1;
        /// <summary> いる列（0:中列、1:後列、2:空） </summary>
        public int area_;
        /// <summary> 飛んでいるか（生物） </summary>
        public bool flying_;
        /// <summary> 護衛か </summary>
        public bool escort_;
        /// <summary> トークン（マップ表示用）か </summary>
        public bool token_;
        /// <summary> 位置を補間するか </summary>
        public bool interpolation_;

        /// <summary> 能力値 </summary>
        public int[] status_ = new int[STATUS_NUM];
        /// <summary> 能力値の最大（AP・FP） </summary>
        public int[] statusMax_ = new int[STATUS_NUM];
        /// <summary> 能力値の元（付与効果を除く） </summary>
        private int[] statusBase_ = new int[STATUS_NUM];
        /// <summary> 状態 </summary>
        public int state_;
        /// <summary> 墜落演出のフレーム </summary>
        public int crashFrame_;
        /// <summary> 墜落演出の種類（1:被弾からの墜落） </summary>
        public int crashEffect_;

        /// <summary> 速度 </summary>
        public float speed_;
        /// <summary> 移動量 </summary>
        public float vx_, vy_, vh_;
        /// <summary> 直前の移動量 </summary>
        public float qvx_, qvy_, qvh_;
        /// <summary> 向き（角度） </summary>
        public float rotate_;
        /// <summary> 左右の向き（0:右向き、1:左向き） </summary>
        public int dir_;
        /// <summary> 移動速度の補正(%) </summary>
        public int moveSpeedRevise_ = 100;
        /// <summary> 上下の揺れの角度 </summary>
        public int upDownAngle_;
        /// <summary> 衝撃（吹き飛び）の量 </summary>
        private float[] shock_ = new float[3];
        /// <summary> 衝撃で動ける範囲 {x, y, h} </summary>
        public float[] shockRange_ = new float[3];

        /// <summary> 拡大率(%) </summary>
        public int scale_ = 100;
        /// <summary> 不透明度 </summary>
        public int alpha_ = 255;
        /// <summary> アニメーションのフレーム </summary>
        public int frame_;
        /// <summary> 表示するか </summary>
        public bool visible_ = true;
        /// <summary> パイロットを表示するか </summary>
        public bool pilotVisible_ = true;
        /// <summary> 影を表示するか </summary>
        public bool shadow_;
        /// <summary> 影の描き方（1:マップ上） </summary>
        public int shadowMode_;
        /// <summary> プロペラの回転 </summary>
        public int propeller_;
        /// <summary> 機体の色 </summary>
        public int color_;
        /// <summary> 形状パターン（0:地上、1:飛行） </summary>
        public int pattern_ = 1;

        /// <summary> シルエット表示中か </summary>
        public bool silhouette_;
        /// <summary> シルエットの色 </summary>
        public int silhouetteColor_;
        /// <summary> シルエットのフレーム </summary>
        public int silhouetteFrame_;
        /// <summary> シルエットの長さ </summary>
        public int silhouetteLength_;
        /// <summary> シルエットの不透明度の変化 </summary>
        public int[] silhouetteAlpha_ = new int[] { 255 };
        /// <summary> シルエットを加算で描くか </summary>
        public bool silhouetteBlend_;
        /// <summary> 揺れ中か </summary>
        public bool shake_;
        /// <summary> 揺れの大きさ（0:小さい） </summary>
        public int shakeScale_;
        /// <summary> 揺れのフレーム </summary>
        public int shakeFrame_;

        /// <summary> 防御（0:なし、1:防御成功、2:不意をつかれた） </summary>
        public int defenseMode_;
        /// <summary> 防御演出のフレーム（-1:なし） </summary>
        public int defenseEffectFrame_ = -1;
        /// <summary> 今回の攻撃で当たった数 </summary>
        public int hitCount_;

        /// <summary> 付与効果 </summary>
        public java.util.Vector enchants_ = new java.util.Vector();
        /// <summary> 付与効果の働きの合計（コマンド番号ごと） </summary>
        public Potence[] enchantPotence_ = NewPotences();
        /// <summary> 働きのカウント（コマンド番号ごと） </summary>
        public byte[] enchantCount_ = new byte[POTENCE_NUM];
        /// <summary> 働きのカウントを止めるか </summary>
        public bool stopEnchantPotentCountUp_;
        /// <summary> 付与効果の吹き出しのフレーム </summary>
        public int enchantFrame_;
        /// <summary> 付与効果の吹き出しのスクロール </summary>
        public int enchantSlideFrame_;
        /// <summary> 付与効果の働いた位置 {x, y, h} </summary>
        public int[] enchantPotenceImpactPoint_;
        /// <summary> 受けた悪い付与効果の確率（スキルIDごと） </summary>
        public int[] badEnchantRatio_ = new int[0];
        /// <summary> badEnchantRatio_ に足した回数 </summary>
        public int badEnchantRatioNum_;

        /// <summary> 射撃スクリプト（Vector[]の並び） </summary>
        public java.util.Vector shotScriptGroup_ = new java.util.Vector();
        /// <summary> エフェクトの移動の記録 </summary>
        public java.util.Vector effectMoveBuffer_ = new java.util.Vector();
        /// <summary> 最後に使った兵器 </summary>
        public Parts lastArms_;
        /// <summary> 使っているカード </summary>
        private Card card_;
        /// <summary> 飛行機雲を出すか </summary>
        private bool vapour_;
        /// <summary> 飛行機雲の点 {x, y, h} </summary>
        private java.util.Vector vapourPoints_ = new java.util.Vector();

        /// <summary> 形状のパーツ（[0]パーツ、[1]兵器） </summary>
        public Parts[][] shapeParts_ = new Parts[][] { new Parts[0], new Parts[0] };
        /// <summary> 形状のパーツのフレーム </summary>
        public int[][] shapeFrame_ = new int[][] { new int[0], new int[0] };
        /// <summary> 形状のパーツ（兵器の弾）が装填済みか </summary>
        public bool[][] shapeLoaded_ = new bool[][] { new bool[0], new bool[0] };
        /// <summary> 形状のパーツの再装填フレーム </summary>
        public int[][] shapeReload_ = new int[][] { new int[0], new int[0] };

        // 行動情報（SetActionInfo）
        private Parts actionParts_;
        /// <summary>
        /// The action fields below are written together by SetActionInfo; -1 and null mean no
        /// action is set.
        /// </summary>
        private int actionArmsCategory_ = -1;
        private int[] actionCAction_;
        private data.SkillData actionSkill_;
        private int actionAuraLevel_ = -1;
        /// <summary>
        /// Target and mode describe whether this fighter is attacking, guarding or being hit in the
        /// current exchange.
        /// </summary>
        private Fighter actionTarget_;
        private int actionTargetArmsCategory_ = -1;
        /// <summary> 行動の立場（0:なし、1:攻撃、2:防御、3:被弾） </summary>
        private int actionMode_;
        /// <summary>
        /// Set by SetBulletAttackInfo to the last bullet prepared and cleared by the no-argument
        /// SetActionInfo.
        /// </summary>
        private game.@field.Bullet actionBullet_;
        #endregion


        #region コンストラクタ
        public Fighter()
        {
            // The AppData instance is cached once in a static field that every fighter then
            // shares.
            if (apdat_ == null)
                apdat_ = main.AppData.GetInstance();
            // Pre-increment, so the first fighter gets id 1; ids are never reused within a run.
            id_ = ++nextId_;
        }

        /// <summary>
        /// コピーコンストラクタ（動きの予測用。配列は複製、付与効果は共有）
        /// </summary>
        public Fighter(Fighter copy) : base(copy)
        {
            // The copy keeps the same id_, so effects tied to the original's id also match the
            // copy.
            id_ = copy.id_;
            useType_ = copy.useType_;
            coordType_ = copy.coordType_;
            airplane_ = copy.airplane_;
            pilot_ = copy.pilot_;
            creature_ = copy.creature_;
            unit_ = copy.unit_;
            name_ = copy.name_;
            level_ = copy.level_;
            area_ = copy.area_;
            flying_ = copy.flying_;
            escort_ = copy.escort_;
            token_ = copy.token_;
            // Status arrays are cloned, so running a prediction on the copy does not change the
            // original's AP or other values.
            status_ = (int[])copy.status_.Clone();
            statusMax_ = (int[])copy.statusMax_.Clone();
            statusBase_ = (int[])copy.statusBase_.Clone();
            state_ = copy.state_;
            speed_ = copy.speed_;
            vx_ = copy.vx_; vy_ = copy.vy_; vh_ = copy.vh_;
            qvx_ = copy.qvx_; qvy_ = copy.qvy_; qvh_ = copy.qvh_;
            rotate_ = copy.rotate_;
            dir_ = copy.dir_;
            moveSpeedRevise_ = copy.moveSpeedRevise_;
            upDownAngle_ = copy.upDownAngle_;
            // Shock and its range are cloned as well, so damping the copy's shock leaves the
            // original's motion alone.
            shock_ = (float[])copy.shock_.Clone();
            shockRange_ = (float[])copy.shockRange_.Clone();
            scale_ = copy.scale_;
            defenseMode_ = copy.defenseMode_;
            // Enchants and their potence sums are shared. AddEnchant or UpdateStatus on the copy
            // changes the same list and Potence objects the original reads. Display fields not
            // listed here keep their defaults.
            enchants_ = copy.enchants_;
            enchantPotence_ = copy.enchantPotence_;
            pattern_ = copy.pattern_;
        }
        #endregion

        #region Init メソッド
        /// <summary>
        /// 機体とパイロットで初期化する
        /// </summary>
        /// <param name="coordType">座標系</param>
        /// <param name="airplane">機体</param>
        /// <param name="pattern">形状パターン（0:地上、1:飛行）</param>
        /// <param name="pilot">パイロット（null可）</param>
        /// <param name="color">機体の色</param>
        /// <param name="propeller">プロペラの回転</param>
        /// <param name="scale">拡大率(%)</param>
        /// <param name="shadow">影を表示するか</param>
        /// <param name="dir">左右の向き</param>
        public void Init(int coordType, Airplane airplane, int pattern, data.Character pilot, int color, int propeller, int scale, bool shadow, int dir)
        {
            // Shared resets run first, so the values assigned below are not overwritten by them.
            InitCommon(coordType, scale, dir);
            airplane_ = airplane;
            pilot_ = pilot;
            creature_ = null;
            pattern_ = pattern;
            color_ = color;
            propeller_ = propeller;
            shadow_ = shadow;
            flying_ = true;
            area_ = 2;
            // A piloted plane takes the pilot's level, and an unmanned one the plane's own level.
            level_ = pilot != null ? pilot.level_ : airplane.level_;
            // Each status sums the pilot's value and the plane's matching spec. For example,
            // STATUS_HIT is pilot.GetStatus(5) plus the SPECK_HIT spec. AP has no plane spec, so
            // it comes from the pilot alone. Indexes at or above Character.STATUS_NUM get no pilot
            // share.
            for (int i = 0; i < STATUS_NUM; i++)
            {
                int v = 0;
                if (pilot != null && i < data.Character.STATUS_NUM)
                    v += pilot.GetStatus(i);
                if (STATUS_SPECKS[i] != -1)
                    v += airplane.GetSpeck(STATUS_SPECKS[i]);
                statusBase_[i] = v;
            }
            // Without a pilot the plane still needs some AP to be shown as alive.
            if (statusBase_[STATUS_AP] <= 0)
                statusBase_[STATUS_AP] = 1;
            // Weight is replaced by the loaded arms' weight, whatever the sum above gave it.
            statusBase_[STATUS_WEIGHT] = GetArmsWeight();
            // The shape arrays must be sized from parts_ before SetShapeParts fills them, because
            // SetShapeParts loops only over the existing lengths.
            InitShape(airplane.parts_);
            SetShapeParts();
            // UpdateStatus derives the maxima, and AP and FP are then filled to those maxima, so a
            // new fighter starts at full strength.
            UpdateStatus(false);
            status_[STATUS_AP] = statusMax_[STATUS_AP];
            status_[STATUS_FP] = statusMax_[STATUS_FP];
        }

        /// <summary>
        /// 生物で初期化する
        /// </summary>
        /// <param name="coordType">座標系</param>
        /// <param name="creature">生物</param>
        /// <param name="level">レベル</param>
        /// <param name="scale">拡大率(%)</param>
        /// <param name="flying">飛んでいるか</param>
        /// <param name="dir">左右の向き</param>
        public void Init(int coordType, data.CreatureData creature, int level, int scale, bool flying, int dir)
        {
            InitCommon(coordType, scale, dir);
            airplane_ = null;
            pilot_ = null;
            creature_ = creature;
            flying_ = flying;
            shadow_ = flying;
            // A flying creature starts in area 2, like every plane; a grounded one starts in area
            // 0.
            area_ = flying ? 2 : 0;
            level_ = level;
            // Rank mixes strength and rarity, each rarity step counting three; strength 2 and rare
            // 1 give rank 5.
            int rank = creature.strength_ + creature.rare_ * 3;
            for (int i = 0; i < STATUS_NUM; i++)
                statusBase_[i] = data.CreatureData.GetValueFromRank(CREATURE_STATUS_RATIO[i], rank, level);
            // Creatures have no mounted parts, so the shape arrays become empty and SetShapeParts
            // is not needed.
            InitShape(null);
            UpdateStatus(false);
            status_[STATUS_AP] = statusMax_[STATUS_AP];
            status_[STATUS_FP] = statusMax_[STATUS_FP];
        }

        private void InitCommon(int coordType, int scale, int dir)
        {
            coordType_ = coordType;
            scale_ = scale;
            dir_ = dir;
            state_ = STATE_NORMAL;
            name_ = null;
            alpha_ = 255;
            visible_ = true;
            pilotVisible_ = true;
            frame_ = 0;
            // dir_ is set just above, so the base angle matches the new facing: 90 for right, -90
            // for left.
            rotate_ = GetBaseRotate();
            speed_ = vx_ = vy_ = vh_ = 0f;
            moveSpeedRevise_ = 100;
            defenseMode_ = 0;
            defenseEffectFrame_ = -1;
            // Only the enchant list is emptied here; the potence sums are rebuilt when each Init
            // later calls UpdateStatus.
            enchants_.RemoveAllElements();
            // One slot per skill; the array has zero slots when AppData or its skill table is not
            // yet available.
            badEnchantRatio_ = new int[apdat_ == null || apdat_.skillData_ == null ? 0 : apdat_.skillData_.Length];
            badEnchantRatioNum_ = 0;
            SetShockRange();
        }

        /// <summary>
        /// 形状の配列を機体のパーツ配置に合わせて作る
        /// </summary>
        private void InitShape(Parts[][] parts)
        {
            // Slot 0 is the body parts and slot 1 the arms; null gives zero-length arrays in both
            // groups.
            int n0 = parts == null ? 0 : parts[0].Length;
            int n1 = parts == null ? 0 : parts[1].Length;
            shapeParts_ = new Parts[][] { new Parts[n0], new Parts[n1] };
            shapeFrame_ = new int[][] { new int[n0], new int[n1] };
            shapeLoaded_ = new bool[][] { new bool[n0], new bool[n1] };
            shapeReload_ = new int[][] { new int[n0], new int[n1] };
        }

        /// <summary>
        /// 兵器の重さ
        /// </summary>
        private int GetArmsWeight()
        {
            // Each weapon's weight counts once per use: weight 3 with a use max of 4 adds 12.
            // airplane_ must already be set, which is why Init assigns it first.
            int weight = 0;
            Parts[] arms = airplane_.parts_[1];
            for (int i = 0; i < arms.Length; i++)
                if (arms[i] != null)
                    weight += arms[i].GetSpeck(Parts.SPECK_WEIGHT) * arms[i].GetUseMax();
            return weight;
        }

        /// <summary>
        /// 戦闘前の準備（付与効果の働きと能力値を整える）
        /// </summary>
        public void Ready()
        {
            // An acting unit is back to normal; one that crashed or left stays so.
            if (state_ == STATE_ACTION)
                state_ = STATE_NORMAL;
            defenseMode_ = 0;
            defenseEffectFrame_ = -1;
            hitCount_ = 0;
            // Re-sums the enchants so statuses match them at the start of the fight; current AP
            // and FP are only clamped to the new maxima.
            UpdateStatus(true);
        }
        #endregion

        #region 名前・基本情報
        public string GetName()
        {
            // Priority order: an explicit name, then the creature, then the pilot, then the plane,
            // then an empty name.
            if (name_ != null) return name_;
            if (creature_ != null) return creature_.name_;
            if (pilot_ != null) return pilot_.name_;
            return airplane_ == null ? "" : airplane_.GetName();
        }

        /// <summary>
        /// 文中で使う名前
        /// </summary>
        public string GetNameP()
        {
            return GetName();
        }

        /// <summary>
        /// 長い名前（パイロットと機体名）
        /// </summary>
        public string GetNameLong()
        {
            // The long form is used only for a piloted plane without an override name.
            if (pilot_ != null && airplane_ != null && name_ == null)
                return pilot_.name_ + " " + airplane_.GetName();
            return GetName();
        }

        public int GetLevel()
        {
            return level_;
        }

        public bool IsFlying()
        {
            return flying_;
        }

        public int GetArea()
        {
            return area_;
        }

        public void SetArea(int area)
        {
            area_ = area;
        }

        /// <summary>
        /// 属性（生物はその体の属性、機体は装甲）
        /// </summary>
        public int GetAttribute()
        {
            // Every plane is treated as the armor attribute when damage ratios are looked up.
            if (creature_ != null) return creature_.attribute_;
            return data.AttributeData.ID_ARMOR;
        }

        public override game.@field.Viewport GetViewport()
        {
            return unit_ == null ? null : unit_.view_;
        }

        /// <summary>
        /// 前線にいるか（倒れても離脱してもいない）
        /// </summary>
        public bool IsExistFront()
        {
            // Only normal and acting units are in front; crashing, defeated and departed ones are
            // not.
            return state_ == STATE_NORMAL || state_ == STATE_ACTION;
        }

        /// <summary>
        /// 戦場にいるか（墜落中は含む）
        /// </summary>
        public bool IsExistField()
        {
            // Unlike IsExistFront, this also counts a unit that is still crashing.
            return state_ != STATE_DEFEAT && state_ != STATE_LEAVE;
        }

        public bool IsVisible()
        {
            // Hidden, fully transparent, defeated or departed units are not drawn; Render checks
            // this first.
            return visible_ && alpha_ > 0 && state_ != STATE_DEFEAT && state_ != STATE_LEAVE;
        }

        /// <summary>
        /// 衝撃で動けるか（固定の生物は動かない）
        /// </summary>
        public bool IsMovable()
        {
            // Creatures flagged FLAG_FIXED never move; others can be pushed only while in front.
            if (creature_ != null && creature_.Check(data.CreatureData.FLAG_FIXED)) return false;
            return IsExistFront();
        }

        public void ChangeState(int state)
        {
            // Every state change restarts the animation frame, and a return to normal also clears
            // the crash counters.
            state_ = state;
            frame_ = 0;
            if (state == STATE_NORMAL)
            {
                crashFrame_ = 0;
                crashEffect_ = 0;
            }
        }

        /// <summary>
        /// オーラの使用レベル（その種類のオーラを使っていなければ-1）
        /// </summary>
        public int GetUseAuraLevel(int type)
        {
            // Returns the pilot's aura level only while that pilot is using an aura of the
            // requested type; creatures and unmanned planes give -1.
            if (pilot_ == null || pilot_.useAuraType_ != type) return -1;
            return pilot_.useAuraLevel_;
        }
        #endregion

        #region 能力値
        /// <summary>
        /// 能力値を得る
        /// </summary>
        public int GetStatus(int status)
        {
            // status must be within 0 to STATUS_NUM - 1.
            return status_[status];
        }

        /// <summary>
        /// 能力値の範囲 {最小, 最大}
        /// </summary>
        public int[] GetStatusLimit(int status)
        {
            // AP and FP are bounded by their current maxima; every other status shares the fixed
            // cap of 9999.
            if (status == STATUS_AP || status == STATUS_FP)
                return new int[] { 0, statusMax_[status] };
            return new int[] { 0, STATUS_LIMIT };
        }

        /// <summary>
        /// 付与効果を反映して能力値を計算し直す
        /// </summary>
        /// <param name="keep">AP・FPの今の値を残すか（falseは最大にしない、範囲に収めるだけ）</param>
        public void UpdateStatus(bool keep)
        {
            // The enchants are re-summed first, so the potence slots read below are current.
            UpdateEnchantPotence();
            for (int i = 0; i < STATUS_NUM; i++)
            {
                Potence p = enchantPotence_[POTENCE_STATUS + i];
                // Percent scales the base before the fixed amount is added: base 200 with +10% and
                // +5 gives 200*110/100+5 = 225.
                int v = statusBase_[i] * (100 + p.GetPercent()) / 100 + p.GetNumber();
                if (i == STATUS_AP || i == STATUS_FP)
                {
                    // Consumable statuses keep their current value within the new maximum.
                    statusMax_[i] = System.Math.Max(v, 0);
                    status_[i] = main.AppData.Clamp(status_[i], 0, statusMax_[i]);
                }
                else
                {
                    // Non-consumable statuses are recomputed outright and kept between 0 and 9999.
                    status_[i] = main.AppData.Clamp(v, 0, STATUS_LIMIT);
                }
            }
        }

        /// <summary>
        /// 能力値を減らす（APは0で止まる）
        /// </summary>
        public void SubStatus(int status, int value)
        {
            // The one-argument form never passes damage on to the plane's hull.
            SubStatus(status, value, true);
        }

        /// <summary>
        /// 能力値を減らす
        /// </summary>
        /// <param name="safe">falseなら、APで受けきれない分を機体の耐久が受ける</param>
        public void SubStatus(int status, int value, bool safe)
        {
            // With AP 10, damage 25 and safe false on a plane, remain is -15, so durability loses
            // 15 and AP stops at 0. With safe true, only AP drops, and it still stops at 0.
            int remain = status_[status] - value;
            if (remain < 0 && !safe && status == STATUS_AP && airplane_ != null)
                airplane_.durability_ += remain;
            status_[status] = System.Math.Max(remain, 0);
            // A creature has no hull: its AP is its life.
        }

        /// <summary>
        /// 能力値を増やす（最大まで）
        /// </summary>
        public void AddStatus(int status, int value)
        {
            // Negative values lower the status too, never below 0; for AP and FP the ceiling is
            // the current maximum.
            int max = GetStatusLimit(status)[1];
            status_[status] = main.AppData.Clamp(status_[status] + value, 0, max);
        }

        /// <summary>
        /// 耐久（機体は機体の耐久、生物はAP）。0以下で墜落する
        /// </summary>
        public int GetDurability()
        {
            // This value decides crashing: the hull for planes, AP for creatures.
            if (airplane_ != null) return airplane_.durability_;
            return status_[STATUS_AP];
        }

        /// <summary>
        /// 1ターンで使う燃料
        /// </summary>
        public int GetFuelConsumeActionTurn()
        {
            // Creatures burn no fuel per turn; planes burn 1.
            if (airplane_ == null) return 0;
            return 1;
        }

        /// <summary>
        /// スキルで使う燃料
        /// </summary>
        public int GetFuelConsumeSkill(data.SkillData skill)
        {
            // Skills without a fuel list, or flagged NOFUEL, cost nothing; otherwise the first
            // entry of fuels_ is the cost.
            if (skill == null || skill.fuels_ == null || skill.fuels_.Length == 0) return 0;
            if (skill.Check(data.SkillData.t.NOFUEL)) return 0;
            return skill.fuels_[0];
        }

        /// <summary>
        /// 燃料を減らす
        /// </summary>
        public void SubFuel(int fuel)
        {
            // Goes through the safe SubStatus, so FP stops at 0 and nothing spills over.
            SubStatus(STATUS_FP, fuel);
        }

        /// <summary>
        /// 自動回復（付与効果の働き）
        /// </summary>
        public void AutoHeal()
        {
            Potence p = enchantPotence_[POTENCE_AUTO_HEAL];
            // Fixed heal plus a share of max AP: 5 and 10% of 200 give 25. Units that are not in
            // front are not healed.
            int heal = p.GetNumber() + statusMax_[STATUS_AP] * p.GetPercent() / 100;
            if (heal > 0 && IsExistFront())
                AddStatus(STATUS_AP, heal);
        }

        /// <summary>
        /// 戦闘時の移動速度の補正(%)（速度50で100）
        /// </summary>
        public int GetBattleMoveSpeedRevise()
        {
            // Speed 50 gives 100%. Speed 0 or below gives 50%, and speed 150 or above is capped at
            // 200%.
            return main.AppData.Clamp(50 + GetStatus(STATUS_SPEED), 50, 200);
        }

        /// <summary>
        /// 移動量を移動速度の補正で変える
        /// </summary>
        public float ReviseMoveSpeed(float speed)
        {
            return ReviseMoveSpeed(speed, moveSpeedRevise_);
        }

        public float ReviseMoveSpeed(float speed, float revise)
        {
            // A speed of 4 at a revise of 150 becomes 6.
            return speed * revise / 100f;
        }
        #endregion

        #region 付与効果
        /// <summary>
        /// 付与効果の働きを合計し直す
        /// </summary>
        private void UpdateEnchantPotence()
        {
            // This is where the per-command sums are rebuilt, always from scratch over every
            // current enchant.
            for (int i = 0; i < enchantPotence_.Length; i++)
                enchantPotence_[i].Clear();
            for (int e = 0; e < enchants_.Size(); e++)
            {
                Enchant enchant = (Enchant)enchants_.ElementAt(e);
                int[][][][] potence = enchant.GetPotence();
                if (potence == null) continue;
                for (int k = 0; k < potence.Length; k++)
                {
                    // Commands outside 0 to POTENCE_NUM - 1 are skipped, so they never affect
                    // statuses.
                    int command = data.SkillData.GetCommand(potence[k]);
                    if (command < 0 || command >= POTENCE_NUM) continue;
                    // Each row's value is worked out with this fighter as the subject and the
                    // enchant's level, aura level and item, then added to its command's sum.
                    enchantPotence_[command].Add(data.SkillData.GetPotentValue(this, potence[k], 1, enchant.GetSkill(), enchant.level_, enchant.useAuraLevel_, enchant.GetItem()));
                }
            }
        }

        private static Potence[] NewPotences()
        {
            // Every slot holds its own Potence object, so Clear and Add never touch a null.
            Potence[] p = new Potence[POTENCE_NUM];
            for (int i = 0; i < p.Length; i++)
                p[i] = new Potence();
            return p;
        }

        /// <summary>
        /// スキルの付与効果をつける（同じスキルならかけ直す）
        /// </summary>
        /// <param name="from">かけた者</param>
        /// <param name="skillId">付与効果のスキルID</param>
        /// <param name="level">レベル</param>
        /// <param name="auraLevel">オーラレベル(-1:なし)</param>
        /// <param name="item">使ったアイテム(null:スキル)</param>
        /// <returns>付けた付与効果、付けられなければnull</returns>
        public Enchant AddEnchant(Fighter from, int skillId, int level, int auraLevel, data.ItemData item)
        {
            // A failed check returns null before the list is changed.
            if (!CheckEnchantPossible(skillId, item)) return null;
            data.SkillData skill = apdat_.skillData_[skillId];
            Enchant enchant = null;
            // If several enchants carry this skill, the last one found is refreshed rather than a
            // new one being added.
            for (int i = 0; i < enchants_.Size(); i++)
            {
                Enchant e = (Enchant)enchants_.ElementAt(i);
                if (e.skillId_ == skillId) enchant = e;
            }
            // Enchants of the same group replace each other.
            if (enchant == null && skill.groupId_ != -1)
            {
                // Runs backwards because removal shifts later elements. It runs only when the
                // skill is not already on, so a re-cast keeps its slot while a new member of the
                // group replaces the others.
                for (int i = enchants_.Size() - 1; i >= 0; i--)
                {
                    Enchant e = (Enchant)enchants_.ElementAt(i);
                    if (e.skillId_ != -1 && apdat_.skillData_[e.skillId_].groupId_ == skill.groupId_)
                        enchants_.RemoveElementAt(i);
                }
            }
            if (enchant == null)
            {
                enchant = new Enchant();
                enchants_.AddElement(enchant);
            }
            enchant.skillId_ = skillId;
            enchant.itemId_ = -1;
            enchant.from_ = from;
            // Levels below 1 are raised to 1.
            enchant.level_ = System.Math.Max(level, 1);
            enchant.useAuraLevel_ = auraLevel;
            // The strength and turns come from the skill's own enchant row {skill id, turns,
            // strength} when it has one.
            enchant.turn_ = ENCHANT_TURN;
            enchant.value_ = 0;
            int[] param = skill.GetEnchant(this, enchant.level_, auraLevel, item);
            if (param != null && param.Length >= 3 && param[0] == skillId)
            {
                // Turns and strength come from the skill's row only when that row names this same
                // skill; otherwise 3 turns and strength 0 stay.
                enchant.turn_ = param[1];
                enchant.value_ = param[2];
            }
            // Statuses are refreshed at once, so the enchant's potences apply from the moment it
            // is added.
            UpdateStatus(true);
            return enchant;
        }

        /// <summary>
        /// お弁当（アイテム）の付与効果をつける。冒険の間ずっと続く
        /// </summary>
        public Enchant AddEnchant(Fighter from, data.ItemData item)
        {
            // Item enchants are matched by item id and skip CheckEnchantPossible, so they attach
            // even to a unit that is not in front.
            Enchant enchant = null;
            for (int i = 0; i < enchants_.Size(); i++)
            {
                Enchant e = (Enchant)enchants_.ElementAt(i);
                if (e.itemId_ == item.id_) enchant = e;
            }
            if (enchant == null)
            {
                enchant = new Enchant();
                enchants_.AddElement(enchant);
            }
            enchant.skillId_ = -1;
            enchant.itemId_ = item.id_;
            enchant.from_ = from;
            enchant.level_ = 1;
            // A turn count of -1 means the enchant has no time limit.
            enchant.turn_ = -1;
            // Strength is taken from the item's lunchPotentValue_.
            enchant.value_ = item.lunchPotentValue_;
            enchant.useAuraLevel_ = -1;
            UpdateStatus(true);
            return enchant;
        }

        /// <summary>
        /// 付与効果を外す
        /// </summary>
        public bool DelEnchant(Enchant enchant)
        {
            // Statuses are recomputed only when something was actually removed.
            bool removed = enchants_.RemoveElement(enchant);
            if (removed)
                UpdateStatus(true);
            return removed;
        }

        /// <summary>
        /// そのスキルの付与効果がついているか
        /// </summary>
        public bool CheckEnchant(int skillId)
        {
            // Matches on skill id only, so item enchants never count here.
            for (int i = 0; i < enchants_.Size(); i++)
                if (((Enchant)enchants_.ElementAt(i)).skillId_ == skillId) return true;
            return false;
        }

        /// <summary>
        /// 同じグループの付与効果がついているか
        /// </summary>
        public bool CheckEnchantGroup(int groupId)
        {
            for (int i = 0; i < enchants_.Size(); i++)
            {
                Enchant e = (Enchant)enchants_.ElementAt(i);
                // Item enchants have skillId_ -1 and are skipped, since they have no group.
                if (e.skillId_ != -1 && apdat_.skillData_[e.skillId_].groupId_ == groupId) return true;
            }
            return false;
        }

        /// <summary>
        /// 付与効果をつけられるか（墜落した者と、悪い効果を防ぐ働きがある者にはつかない）
        /// </summary>
        public bool CheckEnchantPossible(int skillId, data.ItemData item)
        {
            // Out-of-range or empty skill ids are refused before any lookup can fail.
            if (skillId < 0 || skillId >= apdat_.skillData_.Length || apdat_.skillData_[skillId] == null) return false;
            // Units that are crashing, defeated or gone take no new skill enchants.
            if (!IsExistFront()) return false;
            data.SkillData skill = apdat_.skillData_[skillId];
            // Potence 50 blocks bad enchants.
            if (skill.IsBadEnchant() && enchantPotence_[50].GetNumber() > 0) return false;
            return true;
        }

        /// <summary>
        /// 付与効果がかかる確率
        /// </summary>
        /// <param name="skillId">付与効果のスキルID</param>
        /// <param name="turn">ターン数</param>
        /// <param name="ratio">元の確率</param>
        /// <param name="from">かける者</param>
        public int GetEnchantRatio(int skillId, int turn, int ratio, Fighter from)
        {
            // Non-bad enchants and missing skills keep the base chance unchanged.
            data.SkillData skill = apdat_.skillData_[skillId];
            if (skill == null || !skill.IsBadEnchant()) return ratio;
            // Bad enchants are resisted by the resist status against the caster's technique.
            int diff = GetStatus(STATUS_RESIST) - (from == null ? 0 : from.GetStatus(STATUS_TECHNIQUE));
            // The chance is divided by the resist margin: ratio 60, resist 50 and technique 30
            // give diff 20, so 60*100/120 = 50. When technique exceeds resist, diff counts as 0
            // and the chance stays at 60.
            int r = ratio * 100 / (100 + System.Math.Max(diff, 0));
            // A skill whose group is already on this unit has its chance halved, so 50 becomes 25.
            if (CheckEnchantGroup(skill.groupId_) && skill.groupId_ != -1) r /= 2;
            return main.AppData.Clamp(r, 0, 100);
        }

        /// <summary>
        /// かかっている悪い効果の種類（0:なし）
        /// </summary>
        public int GetBadEnchant()
        {
            // The first active entry in BAD_POTENCES wins when several are on. An active command
            // 42 reports 2.
            for (int i = 0; i < BAD_POTENCES.Length; i++)
                if (enchantPotence_[BAD_POTENCES[i]].GetNumber() > 0)
                    return BAD_POTENCES[i] - 40;
            return 0;
        }

        /// <summary>
        /// 麻痺の付与効果のスキルID（-1:なし）
        /// </summary>
        public int GetParalysisEnchant()
        {
            // Returns the first skill enchant whose potences include paralysis; item enchants are
            // never reported.
            for (int i = 0; i < enchants_.Size(); i++)
            {
                Enchant e = (Enchant)enchants_.ElementAt(i);
                if (e.skillId_ != -1 && data.SkillData.CheckContainsPotence(e.GetPotence(), POTENCE_PARALYSIS))
                    return e.skillId_;
            }
            return -1;
        }

        /// <summary>
        /// 麻痺で動けないかの判定（割合の確率、無指定なら半々）
        /// </summary>
        public bool ExecuteCheckParalysis()
        {
            Potence p = enchantPotence_[POTENCE_PARALYSIS];
            if (p.GetNumber() <= 0) return false;
            // A paralysis percent of 30 stops the unit 30 times in 100; with no percent set, the
            // chance is 50.
            int ratio = p.GetPercent() > 0 ? p.GetPercent() : 50;
            return main.Util.Random(100) < ratio;
        }

        /// <summary>
        /// 付与効果の吹き出しを進める
        /// </summary>
        public void UpdateEnchantFukidashi()
        {
            // With no enchants both counters reset. Otherwise the frame counts up to 100 and stays
            // there, while the slide frame keeps counting.
            if (enchants_.Size() == 0)
            {
                enchantFrame_ = 0;
                enchantSlideFrame_ = 0;
                return;
            }
            if (enchantFrame_ < 100) enchantFrame_++;
            enchantSlideFrame_++;
        }
        #endregion

        #region スキル
        /// <summary>
        /// スキルを使えるか
        /// </summary>
        /// <param name="skill">スキル</param>
        /// <param name="isField">フィールドで使うか</param>
        /// <param name="card">使うカード</param>
        /// <param name="item">使うアイテム(null:スキル)</param>
        public bool CheckUsableSkill(data.SkillData skill, bool isField, Card card, data.ItemData item)
        {
            // Units that are crashing or gone, or a null skill, can never use anything.
            if (skill == null || !IsExistFront()) return false;
            // A skill must be flagged for the context it is used in: the field or the battle.
            if (isField ? !skill.IsField() : !skill.IsBattle()) return false;
            // Fuel and use-count limits apply only to skills, not to skills fired by items.
            if (item == null)
            {
                int fuel = GetFuelConsumeSkill(skill);
                if (fuel > 0 && status_[STATUS_FP] < fuel) return false;
                // A use count of 0 blocks the skill. A skill id beyond the array, or a missing
                // array, places no limit.
                if (unit_ != null && unit_.skillUseNum_ != null && skill.id_ < unit_.skillUseNum_.Length && unit_.skillUseNum_[skill.id_] == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// この相手にスキルの効果が働くかを調べ、働く効果の並びを返す（使えなければnull）
        /// </summary>
        public int[][][][] VerifySkill(game.@field.FieldUnit user, data.SkillData skill, int level, bool except, data.ItemData item)
        {
            // Returns null when the skill cannot act on this unit at all, and an array (possibly
            // empty) otherwise.
            if (skill == null || skill.potences_ == null || !IsExistFront()) return null;
            java.util.Vector list = new java.util.Vector();
            for (int i = 0; i < skill.potences_.Length; i++)
            {
                int command = data.SkillData.GetCommand(skill.potences_[i]);
                if (command < 0) continue;
                // Enchants that cannot stick are left out.
                if (command == EFFECT_ENCHANT)
                {
                    int[] v = data.SkillData.GetPotentValue(this, skill.potences_[i], 1, skill, level, -1, item);
                    if (v.Length == 0 || !CheckEnchantPossible(v[0], item)) continue;
                }
                // A removal row is dropped when the enchant it names is not on this unit.
                if (command == EFFECT_LOST_ENCHANT)
                {
                    int[] v = data.SkillData.GetPotentValue(this, skill.potences_[i], 1, skill, level, -1, item);
                    if (v.Length == 0 || !CheckEnchant(v[0])) continue;
                }
                list.AddElement(skill.potences_[i]);
            }
            // Copies the surviving rows out of the Vector in their original order.
            int[][][][] result = new int[list.Size()][][][];
            for (int i = 0; i < result.Length; i++)
                result[i] = (int[][][])list.ElementAt(i);
            return result;
        }

        /// <summary>
        /// スキルの効果をこのファイターに働かせる
        /// </summary>
        /// <param name="user">使ったユニット（null可）</param>
        /// <param name="auraType">オーラの種類</param>
        /// <param name="skill">スキル</param>
        /// <param name="level">スキルレベル</param>
        /// <param name="auraLevel">オーラレベル(-1:なし)</param>
        /// <param name="except">付与効果が働いた時の発動か</param>
        /// <param name="item">使ったアイテム(null:スキル)</param>
        /// <returns>起きた効果 {種類, 値, ...} の並び（何も起きなければ空、使えなければnull）</returns>
        public int[][] ExecuteSkill(game.@field.FieldUnit user, int auraType, data.SkillData skill, int level, int auraLevel, bool except, data.ItemData item)
        {
            // A null from VerifySkill passes straight through; an empty array yields an empty
            // effect list.
            int[][][][] potences = VerifySkill(user, skill, level, except, item);
            if (potences == null) return null;
            Fighter from = user == null ? null : user.fighter_;
            java.util.Vector effects = new java.util.Vector();
            for (int i = 0; i < potences.Length; i++)
            {
                int command = data.SkillData.GetCommand(potences[i]);
                // Values here are worked out with the caster as the subject, while VerifySkill
                // uses this fighter; the caster is null when no unit used the skill.
                int[] v = data.SkillData.GetPotentValue(from, potences[i], 1, skill, level, auraLevel, item);
                int number = v.Length > 0 ? v[0] : 0;
                int percent = v.Length > 1 ? v[1] : 0;
                switch (command)
                {
                    case EFFECT_AP:
                    case EFFECT_FP:
                    {
                        // Adds a fixed amount plus a share of the maximum: number 10 and percent
                        // 20 on max 200 add 50. Only the real gain is recorded, so a unit at 180
                        // of 200 records 20.
                        int status = command == EFFECT_AP ? STATUS_AP : STATUS_FP;
                        int before = status_[status];
                        AddStatus(status, number + GetStatusLimit(status)[1] * percent / 100);
                        effects.AddElement(new int[] { command, status_[status] - before });
                        break;
                    }
                    case EFFECT_DAMAGE:
                    {
                        // Damage is number plus a share of max AP, never below 0; 25% of 200 is
                        // 50. It goes through the unsafe SubStatus, so the part AP cannot absorb
                        // hits the plane's hull.
                        int damage = System.Math.Max(number + statusMax_[STATUS_AP] * percent / 100, 0);
                        SubStatus(STATUS_AP, damage, false);
                        effects.AddElement(new int[] { command, damage });
                        break;
                    }
                    case EFFECT_ENCHANT:
                    {
                        // The values are {enchant skill id, turns, chance}. A bad enchant sticks
                        // only by chance. The row {17, skill id, level, turn percent} is applied by
                        // the caller; the percent turns the default ENCHANT_TURN into the turns.
                        int turns = v.Length > 1 ? v[1] : 0;
                        int chance = v.Length > 2 ? v[2] : 100;
                        data.SkillData enchantSkill = apdat_.skillData_[number];
                        // A bad enchant that fails its roll simply adds no row, so callers see no
                        // enchant effect at all.
                        if (enchantSkill != null && enchantSkill.IsBadEnchant() && main.Util.Random(100) >= GetEnchantRatio(number, turns, chance, from))
                            break;
                        // Turns become a percent of ENCHANT_TURN: 6 turns give 200, and no turn
                        // value gives 100.
                        effects.AddElement(new int[] { command, number, level, turns > 0 ? turns * 100 / ENCHANT_TURN : 100 });
                        break;
                    }
                    case EFFECT_LOST_ENCHANT:
                        // Walks backwards because DelEnchant removes from the list; each removal
                        // also reruns UpdateStatus.
                        for (int e = enchants_.Size() - 1; e >= 0; e--)
                            if (((Enchant)enchants_.ElementAt(e)).skillId_ == number)
                                DelEnchant((Enchant)enchants_.ElementAt(e));
                        effects.AddElement(new int[] { command, number });
                        break;
                    case EFFECT_EXPIRE:
                        effects.AddElement(new int[] { command, 1 });
                        break;
                    case EFFECT_REFILL_ARMS:
                    case EFFECT_REFILL_GUN:
                    {
                        // Gun refills touch only weapons holding 10 or more uses, and arms refills
                        // only the rest; the row records how many uses came back.
                        int refill = Refill(command == EFFECT_REFILL_GUN, number, percent);
                        effects.AddElement(new int[] { command, refill });
                        break;
                    }
                }
            }
            int[][] result = new int[effects.Size()][];
            for (int i = 0; i < result.Length; i++)
                result[i] = (int[])effects.ElementAt(i);
            return result;
        }

        /// <summary>
        /// 兵器の弾を補充する（gun:機銃(弾数の多い兵器)だけか）
        /// </summary>
        private int Refill(bool gun, int number, int percent)
        {
            if (airplane_ == null) return 0;
            int total = 0;
            Parts[] arms = airplane_.parts_[1];
            for (int i = 0; i < arms.Length; i++)
            {
                Parts p = arms[i];
                if (p == null) continue;
                // A use max of 10 or more is what counts as a gun here.
                bool isGun = p.GetUseMax() >= 10;
                if (gun != isGun) continue;
                // Fixed amount plus a share of capacity: use max 20, current 5, number 3 and 50%
                // add 13, giving 18 and a recorded gain of 13.
                int add = number + p.GetUseMax() * percent / 100;
                int before = p.useNum_;
                p.useNum_ = main.AppData.Clamp(p.useNum_ + add, 0, p.GetUseMax());
                total += p.useNum_ - before;
            }
            return total;
        }

        /// <summary>
        /// 生物の行動を選ぶ重み
        /// </summary>
        public int GetCreatureActionRatio(int action)
        {
            // Slot [2] of a creature action row is its weight when choosing; planes and
            // out-of-range actions give 0.
            if (creature_ == null || action < 0 || action >= creature_.actionData_.Length) return 0;
            return creature_.actionData_[action][2];
        }

        /// <summary>
        /// 生物の行動の強さ（スキルレベルとして使う）
        /// </summary>
        public int GetCreatureActionPower(int action)
        {
            if (creature_ == null || action < 0 || action >= creature_.actionData_.Length) return 1;
            // Slot [3] is the action's power, never below 1; invalid indexes give 1.
            return System.Math.Max(creature_.actionData_[action][3], 1);
        }
        #endregion

        #region 攻撃
        /// <summary>
        /// 攻撃の属性（スキル、パーツ、生物の行動の弾の順で決める）
        /// </summary>
        public static int GetAttackAttribute(Parts parts, int[] cact, data.SkillData skill)
        {
            main.AppData apdat = main.AppData.GetInstance();
            // Later steps override earlier ones: the weapon's bullet attribute, then the part's
            // own attribute, then a skill's attribute above both. Without a part, a creature
            // action's bullet in slot [10] is used instead.
            int attribute = data.AttributeData.ID_NORMAL;
            if (parts != null)
            {
                data.BulletData bullet = parts.GetBullet();
                if (bullet != null) attribute = bullet.attribute_;
                if (parts.GetAttribute() != -1) attribute = parts.GetAttribute();
            }
            else if (cact != null && cact[10] != -1)
            {
                attribute = apdat.bulletData_[cact[10]].attribute_;
            }
            if (skill != null && skill.attribute_ != -1)
                attribute = skill.attribute_;
            return attribute;
        }

        /// <summary>
        /// 攻撃範囲 {種類(0:単体、1:ランダム、2:行、3:列、4:全体), 数(-1:全部)}
        /// </summary>
        public int[] GetAttackScope(Parts parts, int[] cact, data.SkillData skill)
        {
            // The instance form ignores nothing about this fighter; it simply passes itself to the
            // static form.
            return GetAttackScope(this, parts, cact, skill);
        }

        /// <summary>
        /// 攻撃範囲（使う者がいなくても決まる）
        /// </summary>
        public static int[] GetAttackScope(Fighter fighter, Parts parts, int[] cact, data.SkillData skill)
        {
            // Defaults to a single target with an unlimited count (-1).
            int[] scope = new int[] { SCOPE_SINGLE, -1 };
            if (parts != null)
            {
                // A weapon's scope specs decide the shape; a count of 0 or less means every target
                // in scope.
                scope[0] = parts.GetSpeck(Parts.SPECK_SCOPE);
                int num = parts.GetSpeck(Parts.SPECK_SCOPE_NUM);
                scope[1] = num > 0 ? num : -1;
            }
            else if (cact != null)
            {
                // Creature actions keep their scope type in slot [7], floored at 0, and their
                // count in slot [9].
                scope[0] = System.Math.Max(cact[7], 0);
                scope[1] = cact[9];
            }
            else if (skill != null && skill.target_ == 1)
            {
                // Skills on the whole own group.
                scope[0] = SCOPE_ALL;
            }
            return scope;
        }

        /// <summary>
        /// 攻撃力
        /// </summary>
        public int GetAttackPower(Fighter target, Parts parts, int[] cact, Card card)
        {
            // Attack 40 with part power 20 gives 60. A creature action of power 3 instead gives
            // 40*130/100 = 52.
            int power = GetStatus(STATUS_ATTACK);
            if (parts != null)
                power += parts.GetSpeck(Parts.SPECK_POWER);
            else if (cact != null)
                power = power * (100 + GetCreatureActionPower(IndexOfAction(cact)) * 10) / 100;
            // A card adds 5% per value point and 10% per combo level: value 2 and combo 1 turn 60
            // into 72. The result is never below 1.
            if (card != null)
                power = power * (100 + card.value_ * 5 + card.comboLevel_ * 10) / 100;
            return System.Math.Max(power, 1);
        }

        private int IndexOfAction(int[] cact)
        {
            // Matches the action row by reference. An unknown row gives -1, which
            // GetCreatureActionPower turns into power 1, a 10% bonus.
            if (creature_ == null) return -1;
            for (int i = 0; i < creature_.actionData_.Length; i++)
                if (creature_.actionData_[i] == cact) return i;
            return -1;
        }

        /// <summary>
        /// 命中力 {命中, 誘導}
        /// </summary>
        public int[] GetHitPower(Fighter target, Parts parts, int[] cact, Card card)
        {
            // The unit's hit and homing are raised by the weapon's specs, and each card combo
            // level adds 5 hit; the target is not consulted.
            int hit = GetStatus(STATUS_HIT);
            int homing = GetStatus(STATUS_HOMING);
            if (parts != null)
            {
                hit += parts.GetSpeck(Parts.SPECK_HIT);
                homing += parts.GetSpeck(Parts.SPECK_HOMING);
            }
            if (card != null)
                hit += card.comboLevel_ * 5;
            return new int[] { hit, homing };
        }

        /// <summary>
        /// 命中率(%)
        /// </summary>
        /// <param name="from">攻撃する者</param>
        /// <param name="hitPower">命中</param>
        /// <param name="homingPower">誘導</param>
        /// <param name="attribute">攻撃の属性</param>
        public int GetHitRatio(Fighter from, int hitPower, int homingPower, int attribute)
        {
            // 70% at equal hit and evade; each point of difference moves it by half a percent, and
            // homing adds a quarter. A guarded-against attack always hits.
            if (defenseMode_ == 2) return 100;
            // Hit 80 against evade 60 with homing 20 gives 70 + 10 + 5 = 85.
            int ratio = 70 + (hitPower - GetStatus(STATUS_EVADE)) / 2 + homingPower / 4;
            // A unit that cannot move is easier to hit: 85 becomes 105, and the clamp below makes
            // it 100.
            if (!IsMovable()) ratio += 20;
            return main.AppData.Clamp(ratio, 5, 100);
        }

        /// <summary>
        /// 命中率(%)（攻撃対象のまとまりで補正）
        /// </summary>
        public int GetHitRatio(Fighter from, int hitPower, int homingPower, int attribute, game.@field.BattleTarget target)
        {
            int ratio = GetHitRatio(from, hitPower, homingPower, attribute);
            // Spreading one attack over several units lowers its accuracy a little.
            if (target != null && target.units_ != null && target.units_.Size() > 1)
                ratio = ratio * 90 / 100;
            return main.AppData.Clamp(ratio, 5, 100);
        }

        /// <summary>
        /// 命中率(%)（範囲攻撃の何体目か）
        /// </summary>
        public int GetHitRatio(Fighter from, int hitPower, int homingPower, int attribute, int num, int index)
        {
            int ratio = GetHitRatio(from, hitPower, homingPower, attribute);
            // Any attack spread over more than one unit gets the same one-tenth cut, whatever the
            // index.
            if (num > 1)
                ratio = ratio * 90 / 100;
            return main.AppData.Clamp(ratio, 5, 100);
        }

        /// <summary>
        /// 会心率(%)
        /// </summary>
        public int GetCriticalRatio(Fighter from, int criticalPower)
        {
            // The attack's critical power is added to the attacker's critical status; 100 plus 60
            // gives 160.
            int c = criticalPower + (from == null ? 0 : from.GetStatus(STATUS_CRITICAL));
            // The total is divided by 10 and the defender's critical status by 20: 160 against 40
            // gives 16 - 2 = 14%, never above 50.
            return main.AppData.Clamp(c / 10 - GetStatus(STATUS_CRITICAL) / 20, 0, 50);
        }

        /// <summary>
        /// 防御力（属性-1は属性なし）
        /// </summary>
        public int GetDefensePower(int attribute)
        {
            return GetStatus(STATUS_DEFENSE);
        }

        /// <summary>
        /// 属性によるダメージ倍率(%)
        /// </summary>
        public int GetAttributeDamageRatio(int attribute)
        {
            int body = GetAttribute();
            // A negative attribute, an invalid body attribute or a missing table all give a
            // neutral 100%.
            if (attribute < 0 || body < 0 || body >= apdat_.attributeData_.Length || apdat_.attributeData_[body] == null) return 100;
            int[] affinities = apdat_.attributeData_[body].affinities_;
            if (affinities == null || attribute >= affinities.Length) return 100;
            // The defender's body attribute row lists one percentage per attacking attribute.
            return affinities[attribute];
        }

        /// <summary>
        /// 属性の相性ランク（0:弱点 1:効く 2:普通 3:効きにくい）
        /// </summary>
        public int GetAttributAffinity(int attribute)
        {
            // 200 or more ranks as a weakness, above 100 as good, exactly 100 as normal, and
            // anything lower as resisted; 150 is good and 80 is resisted.
            int ratio = GetAttributeDamageRatio(attribute);
            if (ratio >= 200) return AFFINITY_WEAK;
            if (ratio > 100) return AFFINITY_GOOD;
            if (ratio == 100) return AFFINITY_NORMAL;
            return AFFINITY_RESIST;
        }

        /// <summary>
        /// 受けるダメージ
        /// </summary>
        /// <param name="from">攻撃する者</param>
        /// <param name="power">攻撃力</param>
        /// <param name="attribute">攻撃の属性</param>
        /// <param name="technique">攻撃する者の技術</param>
        /// <param name="armsBonus">兵器のボーナス</param>
        /// <param name="critical">会心か</param>
        public int GetAttackDamage(Fighter from, int power, int attribute, int technique, int armsBonus, bool critical)
        {
            // The defence takes off half its value; the attribute scales what is left; a
            // critical hit ignores the defence and adds half. Technique narrows the random spread
            // from +-20% toward +-5%.
            int defense = critical ? 0 : GetDefensePower(attribute) / 2;
            // Power 60 with arms bonus 10 against defense 40 loses 20, giving 50; the result is
            // never below 1.
            int damage = System.Math.Max(power + armsBonus - defense, 1);
            // A 150% attribute turns 50 into 75.
            damage = damage * GetAttributeDamageRatio(attribute) / 100;
            if (critical) damage = damage * 150 / 100;
            // Technique 100 gives a spread of 10, so 75 is scaled by 90 to 110% into 67 to 82.
            // Technique 0 keeps the full 20.
            int spread = main.AppData.Clamp(20 - technique / 10, 5, 20);
            damage = damage * (100 - spread + main.Util.Random(spread * 2 + 1)) / 100;
            // A successful guard halves the final figure.
            if (defenseMode_ == 1) damage /= 2;
            return System.Math.Max(damage, 0);
        }

        /// <summary>
        /// 狙われやすさ（重みの倍率）
        /// </summary>
        public int GetTargetRatio(Fighter from)
        {
            // Every 10 hate adds one to the weight: hate 25 gives 3, and the weight is never below
            // 1.
            return System.Math.Max(1 + GetStatus(STATUS_HATE) / 10, 1);
        }

        /// <summary>
        /// 行動情報を設定する（攻撃・防御の計算に使う）
        /// </summary>
        public void SetActionInfo(Parts parts, int armsCategory, int[] cact, data.SkillData skill, int auraLevel, Fighter target, int targetArmsCategory, int mode)
        {
            actionParts_ = parts;
            actionArmsCategory_ = armsCategory;
            actionCAction_ = cact;
            actionSkill_ = skill;
            actionAuraLevel_ = auraLevel;
            actionTarget_ = target;
            actionTargetArmsCategory_ = targetArmsCategory;
            actionMode_ = mode;
            // Only arms parts update lastArms_, so clearing the action info leaves the last weapon
            // on record.
            if (parts != null && parts.IsArms())
                lastArms_ = parts;
        }

        /// <summary>
        /// 行動情報を消す
        /// </summary>
        public void SetActionInfo()
        {
            // Clears every action field and also forgets the bullet prepared by
            // SetBulletAttackInfo.
            SetActionInfo(null, -1, null, null, -1, null, -1, 0);
            actionBullet_ = null;
        }

        /// <summary>
        /// 弾に相手ごとの攻撃情報（命中力、会心力、威力、技量、属性、状態異常の率）を入れる
        /// </summary>
        /// <param name="index">最初の相手の番号</param>
        public void SetBulletAttackInfo(int index, game.@field.Bullet bullet, Parts parts, int[] cact)
        {
            bullet.attribute_ = GetAttackAttribute(parts, cact, actionSkill_);
            // Creatures get no arms bonus.
            bullet.armsBonus_ = airplane_ == null ? 0 : airplane_.GetArmsBonus(parts);
            int critical = GetStatus(STATUS_CRITICAL) + (parts == null ? 0 : parts.GetSpeck(Parts.SPECK_CRITICAL));
            // Fills per-target slots from index onward. homingPower_ is a single value that each
            // pass overwrites; the card comes from SetCard.
            for (int i = index; i < bullet.targets_.Length; i++)
            {
                Fighter target = bullet.targets_[i];
                int[] hit = GetHitPower(target, parts, cact, card_);
                bullet.hitPower_[i] = hit[0];
                bullet.homingPower_ = hit[1];
                bullet.criticalPower_[i] = critical;
                bullet.damage_[i] = GetAttackPower(target, parts, cact, card_);
                bullet.attackTechnique_[i] = GetStatus(STATUS_TECHNIQUE);
            }
            // A skill that gives a bad enchant passes its chance on to the bullet.
            if (actionSkill_ != null && bullet.badEnchantRatio_ != null)
            {
                // The enchant level is the pilot's level in the skill, never below 1; without a
                // pilot it is 1.
                int level = 1;
                if (pilot_ != null && actionSkill_.id_ < pilot_.skillLevel_.Length)
                    level = System.Math.Max((int)pilot_.skillLevel_[actionSkill_.id_], 1);
                int[] param = actionSkill_.GetEnchant(this, level, actionAuraLevel_, null);
                // The enchant skill id in param[0] indexes the bullet's table, and the chance in
                // param[2] is stored there.
                if (param != null && param.Length >= 3 && 0 <= param[0] && param[0] < bullet.badEnchantRatio_.Length)
                    bullet.badEnchantRatio_[param[0]] = param[2];
            }
            actionBullet_ = bullet;
        }

        /// <summary>
        /// 使うカードを設定する
        /// </summary>
        public void SetCard(Card card)
        {
            card_ = card;
        }
        #endregion

        #region 射撃
        /// <summary>
        /// 射撃スクリプトを作る。発射位置ごとに1組（Vector[]、フレームごとの命令の並び）を
        /// shotScriptGroup_ に入れる。命令は object[]{int[] d, object[]{的のFieldUnit}} で、
        /// d = {2, 組, フレーム, 発射位置, 回数, 弾番号, 弾データID, 影響率, 着弾フレーム, 全自動間隔, 向き}
        /// </summary>
        public void MakeShotScript(game.@field.FieldUnit[] targets, data.SkillData skill, Parts parts, int[] cact)
        {
            shotScriptGroup_.RemoveAllElements();
            if (targets == null || targets.Length == 0) return;
            int bulletId = -1;
            // A plain shot fires one bullet from one point. Weapons bring their own points, count
            // and bullet; creature actions give the bullet in slot [10] and the count in slot [8].
            int points = 1;
            int shots = 1;
            if (parts != null && parts.GetData().IsArms())
            {
                bulletId = parts.GetData().bullet_;
                points = System.Math.Max(parts.GetData().bulletPoints_.Length, 1);
                shots = System.Math.Max(parts.GetData().shotNum_, 1);
            }
            else if (cact != null && cact[10] != -1)
            {
                bulletId = cact[10];
                shots = System.Math.Max(cact[8], 1);
            }
            // Without a bullet the script stays empty, so ExecuteShotScript reports done at once.
            if (bulletId == -1) return;
            // A skill's shot number scales the count in tenths (25 means 2.5 times).
            if (skill != null && skill.GetShotNum(this) != -1)
                shots = System.Math.Max(shots * skill.GetShotNum(this) / 10, 1);
            // Shots fall every SHOT_INTERVAL frames. Four shots use frames 0, 3, 6 and 9 in a
            // 13-frame script.
            int length = shots * SHOT_INTERVAL + 1;
            // next is shared across firing points. With 2 points, 4 shots and 3 targets, point 0
            // aims at targets 0, 1, 2, 0 and point 1 at 1, 2, 0, 1.
            int next = 0;
            for (int p = 0; p < points; p++)
            {
                java.util.Vector[] frames = new java.util.Vector[length];
                for (int f = 0; f < length; f++)
                    frames[f] = new java.util.Vector();
                for (int k = 0; k < shots; k++)
                {
                    // Targets take the shots in turn.
                    game.@field.FieldUnit target = targets[next++ % targets.Length];
                    int frame = k * SHOT_INTERVAL;
                    // In each command, set and firing point are both p, and shot count and bullet
                    // number are both k; influence starts at 100 and there is no full-auto
                    // interval.
                    int[] d = new int[] { 2, p, frame, p, k, k, bulletId, 100, SHOT_HIT_FRAME, -1, dir_ };
                    frames[frame].AddElement(new object[] { d, new object[] { target } });
                }
                shotScriptGroup_.AddElement(frames);
            }
        }

        /// <summary>
        /// 射撃スクリプトのそのフレームの命令を実行する（全部終わればtrue）
        /// </summary>
        public bool ExecuteShotScript(data.SkillData skill, Parts parts, int[] cact, int frame)
        {
            // done stays true only when frame is past the end of every group. That clears the
            // script, so later calls also return true.
            bool done = true;
            for (int k = 0; k < shotScriptGroup_.Size(); k++)
            {
                java.util.Vector[] frames = (java.util.Vector[])shotScriptGroup_.ElementAt(k);
                if (frame >= frames.Length) continue;
                done = false;
                for (int i = 0; i < frames[frame].Size(); i++)
                {
                    object[] scr = (object[])frames[frame].ElementAt(i);
                    int[] d = (int[])scr[0];
                    object[] o = (object[])scr[1];
                    // Only type-2 commands fire; a target whose unit has no fighter is skipped.
                    if (d[0] != 2) continue;
                    game.@field.FieldUnit unit = o == null ? null : (game.@field.FieldUnit)o[0];
                    Fighter target = unit == null ? null : unit.fighter_;
                    if (target == null) continue;
                    // A creature action passed in is adopted only when SetActionInfo has not set
                    // one, and Shot then hands it to the bullet.
                    if (cact != null && actionCAction_ == null) actionCAction_ = cact;
                    // Maps the command onto Shot's arguments: point d[3], count d[4], set d[1],
                    // bullet number d[5], bullet data d[6], influence d[7], hit frame d[8], full
                    // auto d[9], no delay and direction d[10].
                    Shot(target, new Fighter[] { target }, skill, parts, d[3], d[4], d[1], d[5], d[6], d[7], d[8], d[9], 0, d[10]);
                }
            }
            if (done)
                shotScriptGroup_.RemoveAllElements();
            return done;
        }

        /// <summary>
        /// 弾を撃つ（apdat_.bullets_ に加える）
        /// </summary>
        /// <param name="target">狙う相手</param>
        /// <param name="targets">当たりうる相手</param>
        /// <param name="skill">スキル</param>
        /// <param name="parts">兵器</param>
        /// <param name="shapePoint">発射位置（兵器の弾を描く位置の番号）</param>
        /// <param name="count">何発目か</param>
        /// <param name="set">組</param>
        /// <param name="bullet">弾番号</param>
        /// <param name="bulletId">弾データID</param>
        /// <param name="influence">影響率(%)</param>
        /// <param name="hitFrame">着弾までのフレーム</param>
        /// <param name="fullauto">全自動の間隔(-1:違う)</param>
        /// <param name="delay">発射を遅らせるフレーム</param>
        /// <param name="direction">発射の向き（0:右 1:左）</param>
        public void Shot(Fighter target, Fighter[] targets, data.SkillData skill, Parts parts, int shapePoint, int count, int set, int bullet, int bulletId, int influence, int hitFrame, int fullauto, int delay, int direction)
        {
            // bulletId must index bulletData_; the bullet is built with this fighter as the
            // shooter and the current creature action.
            data.BulletData bd = apdat_.bulletData_[bulletId];
            game.@field.Bullet b = new game.@field.Bullet(this, targets, bd, parts, skill, actionCAction_);
            b.target_ = target;
            b.shotSet_ = set;
            b.shotShapePoint_ = shapePoint;
            b.shotCount_ = count;
            b.shotBullet_ = bullet;
            b.fullautoInterval_ = fullauto;
            b.shotDirection_ = direction;
            b.hitFrame_ = hitFrame;
            b.shotFrame_ = delay;
            for (int i = 0; i < b.influence_.Length; i++)
                b.influence_[i] = influence;
            // Per-target attack data is filled from index 0, using the action skill set earlier by
            // SetActionInfo.
            SetBulletAttackInfo(0, b, parts, actionCAction_);
            // The bullet leaves from the weapon's bullet point, or the middle of the body.
            int[] rect = GetRenderRect();
            float sign = direction == 0 ? 1f : -1f;
            // The default start is the horizontal centre of the render rect and half its height
            // above the origin, since rect[1] is minus the height.
            float ox = rect[0] + rect[2] / 2;
            float oh = -rect[1] / 2;
            if (parts != null && parts.GetData().bulletPoints_.Length > shapePoint)
            {
                int[] point = parts.GetData().bulletPoints_[shapePoint];
                // A weapon bullet point's x is mirrored when facing left and its y is taken as
                // height.
                ox = point[0] * sign;
                oh = -point[1];
            }
            b.x_ = x_ + ox;
            b.y_ = y_;
            b.h_ = b.baseH_ = h_ + oh;
            float rotate = GetBaseRotate();
            // Aims along the x-h plane from muzzle to target; a target exactly at the muzzle keeps
            // the facing angle.
            if (target != null && (target.x_ != b.x_ || target.h_ != b.h_))
                rotate = kairo.unity.math.KairoMath.VecToAngle(target.x_ - b.x_, target.h_ - b.h_);
            b.rotate_ = b.rotateFirst_ = rotate;
            b.ChangeState(game.@field.Bullet.STATE_FLY);
            // The bullet lives in the shared AppData list from here on; this fighter keeps no
            // reference to it.
            apdat_.bullets_.AddElement(b);
        }
        #endregion

        #region 墜落
        /// <summary>
        /// 墜落を始める
        /// </summary>
        /// <param name="effect">被弾からの墜落演出にするか</param>
        public void CrashMode(bool effect)
        {
            state_ = STATE_CRASH;
            crashFrame_ = 0;
            crashEffect_ = effect ? 1 : 0;
            // AP is zeroed so statuses and later checks treat the unit as down.
            status_[STATUS_AP] = 0;
            if (airplane_ != null)
            {
                // The hull is not left negative after overflow damage.
                airplane_.durability_ = System.Math.Max(airplane_.durability_, 0);
                // A player's plane that falls has to be salvaged after the sortie.
                if (unit_ != null && unit_.GetGroupType() == 0 && !token_)
                    airplane_.ChangeState(Airplane.STATE_FALL);
            }
            // All enchants fall off, and UpdateStatus then clears their potences from the
            // statuses.
            enchants_.RemoveAllElements();
            UpdateStatus(true);
        }

        /// <summary>
        /// 墜落を進める（墜落し終わればtrue、撃破の状態になる）
        /// </summary>
        public bool Crash()
        {
            // Outside a crash, this only reports whether the unit is already defeated.
            if (state_ != STATE_CRASH) return state_ == STATE_DEFEAT;
            crashFrame_++;
            // Fades linearly over CRASH_LENGTH frames: at frame 10, alpha is 255 - 127 = 128.
            alpha_ = main.AppData.Clamp(255 - crashFrame_ * 255 / CRASH_LENGTH, 0, 255);
            // A flying unit sinks 2 per frame, 40 over the whole crash.
            if (flying_) h_ -= 2f;
            if (crashFrame_ >= CRASH_LENGTH)
            {
                state_ = STATE_DEFEAT;
                visible_ = false;
                return true;
            }
            return false;
        }
        #endregion

        #region 位置・向き
        public void SetPosition(float x, float y, float h)
        {
            x_ = x;
            y_ = y;
            h_ = h;
            // baseH_ is the height the up-and-down sway oscillates around.
            baseH_ = h;
        }

        /// <summary>
        /// 左右の向きを変える
        /// </summary>
        public void SetDirection(int dir)
        {
            SetDirection(dir, false);
        }

        /// <summary>
        /// 左右の向きを変える
        /// </summary>
        /// <param name="keepRotate">向きの角度を今のままにするか</param>
        public void SetDirection(int dir, bool keepRotate)
        {
            dir_ = dir;
            if (!keepRotate)
                rotate_ = GetBaseRotate();
        }

        /// <summary>
        /// 基本の向きの角度（右向き90、左向き-90）
        /// </summary>
        public float GetBaseRotate()
        {
            return dir_ == 0 ? 90f : -90f;
        }

        /// <summary>
        /// 向きの符号（右向き1、左向き-1）
        /// </summary>
        public float GetRotateSign()
        {
            return dir_ == 0 ? 1f : -1f;
        }

        /// <summary>
        /// 前方向の単位ベクトル {x, y, h}
        /// </summary>
        public float[] GetFrontVector()
        {
            // Angles are in degrees: facing right (90) gives {1, 0, 0} and facing left (-90) gives
            // {-1, 0, 0}.
            return new float[] { kairo.unity.m3d4.util3d.FastMath.Sin(rotate_), 0f, kairo.unity.m3d4.util3d.FastMath.Cos(rotate_) };
        }

        /// <summary>
        /// 上方向の単位ベクトル（前方向を90度起こした物）
        /// </summary>
        public float[] GetUpVector()
        {
            float[] front = GetFrontVector();
            // Rotates the front vector a quarter turn in the x-h plane, so front {1, 0, 0} gives
            // up {0, 0, 1}.
            return new float[] { -front[2], 0f, front[0] };
        }

        /// <summary>
        /// 1フレームの移動量（速度と衝撃）
        /// </summary>
        public float[] GetMoveVector()
        {
            // Adds the pending shock to the speed-driven step, so a knockback moves the unit on
            // top of its own travel.
            float[] v = GetMoveVectorBase();
            v[0] += shock_[0];
            v[1] += shock_[1];
            v[2] += shock_[2];
            return v;
        }

        /// <summary>
        /// 1フレームの移動量（速度のみ）
        /// </summary>
        public float[] GetMoveVectorBase()
        {
            float[] front = GetFrontVector();
            return new float[] { front[0] * speed_, 0f, front[2] * speed_ };
        }

        /// <summary>
        /// 衝撃を受ける
        /// </summary>
        public void Shock(float x, float y, float h)
        {
            // Units that cannot move ignore shock entirely.
            if (!IsMovable()) return;
            shock_[0] += x;
            shock_[1] += y;
            shock_[2] += h;
        }

        /// <summary>
        /// 衝撃を弱める（範囲を超えないように）
        /// </summary>
        public void UpdateShock()
        {
            for (int i = 0; i < 3; i++)
            {
                // Shock keeps 70% each frame, so 10 becomes 7 and then 4.9; a positive range caps
                // it on that axis.
                shock_[i] = shock_[i] * 70f / 100f;
                if (shockRange_[i] > 0)
                    shock_[i] = main.AppData.Clamp(shock_[i], -shockRange_[i], shockRange_[i]);
                // Values below 0.1 snap to zero, so the decay ends instead of shrinking forever.
                if (System.Math.Abs(shock_[i]) < 0.1f) shock_[i] = 0f;
            }
        }

        /// <summary>
        /// 衝撃の大きさを補正する（重いほど、固定の生物ほど小さい）
        /// </summary>
        public int GetReviseShock(int shock)
        {
            if (!IsMovable()) return 0;
            // Every 10 weight reduces the push: weight 100 turns a shock of 22 into 22*100/110 =
            // 20. Immovable units take none.
            return shock * 100 / (100 + GetStatus(STATUS_WEIGHT) / 10);
        }

        /// <summary>
        /// 衝撃で動ける範囲を大きさから決める
        /// </summary>
        public void SetShockRange()
        {
            shockRange_[0] = 20f;
            shockRange_[1] = 10f;
            // Grounded units get no vertical range, which leaves vertical shock undamped but
            // unclamped. Any pending shock is cleared.
            shockRange_[2] = flying_ ? 20f : 0f;
            shock_[0] = shock_[1] = shock_[2] = 0f;
        }

        /// <summary>
        /// 上下の揺れを進める（飛んでいる物だけ）
        /// </summary>
        public void UpdateUpDown()
        {
            // Grounded and crashing units do not sway, so Crash keeps full control of a falling
            // unit's height.
            if (!flying_ || state_ == STATE_CRASH) return;
            upDownAngle_ = (upDownAngle_ + 1) % UP_DOWN_CYCLE;
            // One sway takes 60 frames and rises and falls by 2 around baseH_.
            h_ = baseH_ + kairo.unity.m3d4.util3d.FastMath.Sin(upDownAngle_ * 360f / UP_DOWN_CYCLE) * 2f;
        }

        /// <summary>
        /// 1フレーム進める
        /// </summary>
        public void Update()
        {
            // Each frame advances the animation, damps shock, and adds a trail point only while
            // the trail is on.
            frame_++;
            UpdateShock();
            if (vapour_)
                AddVapour();
        }

        /// <summary>
        /// 反応する（被弾など。向きの揺れで表す）
        /// </summary>
        public void Reaction(int type)
        {
            Shake(type);
        }
        #endregion

        #region 演出
        public void SetSilhouette(int color)
        {
            // The default flash lasts 4 frames and fades from opaque to clear.
            SetSilhouette(color, 4, new int[] { 255, 0 });
        }

        public void SetSilhouette(int color, int length, int[] alpha)
        {
            SetSilhouette(color, length, alpha, false);
        }

        /// <summary>
        /// シルエット（単色で光らせる）を表示する
        /// </summary>
        /// <param name="color">色</param>
        /// <param name="length">長さ</param>
        /// <param name="alpha">不透明度の変化</param>
        /// <param name="blend">加算で描くか</param>
        public void SetSilhouette(int color, int length, int[] alpha, bool blend)
        {
            silhouette_ = true;
            silhouetteColor_ = color;
            silhouetteLength_ = length;
            silhouetteFrame_ = 0;
            silhouetteAlpha_ = alpha;
            silhouetteBlend_ = blend;
        }

        public void Shake()
        {
            Shake(1);
        }

        /// <summary>
        /// 揺らす（0:小さく）
        /// </summary>
        public void Shake(int scale)
        {
            // Every call restarts the shake from frame 0, even while a shake is running.
            shake_ = true;
            shakeScale_ = scale;
            shakeFrame_ = 0;
        }

        /// <summary>
        /// 飛行機雲を出すか
        /// </summary>
        public void SetVapour(bool vapour)
        {
            vapour_ = vapour;
            // Turning the trail off also drops its points, so turning it back on starts a fresh
            // trail.
            if (!vapour) vapourPoints_.RemoveAllElements();
        }

        public bool IsVapour()
        {
            return vapour_;
        }

        public void InitVapour()
        {
            vapourPoints_.RemoveAllElements();
        }

        /// <summary>
        /// 飛行機雲の最初の点（今の位置）を作る
        /// </summary>
        public void MakeInitialVapour()
        {
            InitVapour();
            AddVapour();
        }

        /// <summary>
        /// 飛行機雲に今の位置を加える（古い点から消える）
        /// </summary>
        public void AddVapour()
        {
            vapourPoints_.AddElement(new float[] { x_, y_, h_ });
            // Drops the oldest points, so the trail holds at most the last 8 positions.
            while (vapourPoints_.Size() > VAPOUR_LENGTH)
                vapourPoints_.RemoveElementAt(0);
        }

        /// <summary>
        /// 影の不透明度（高いほど薄い）
        /// </summary>
        public static int GetShadowAlpha(int h)
        {
            // Height 400 gives 100; the value never exceeds 200.
            return main.AppData.Clamp(h / 4, 0, 200);
        }

        /// <summary>
        /// 通常のアニメーションがループするか（生物）。機体は上下でフレームが決まる
        /// </summary>
        public bool IsLoopNormalAnimation()
        {
            return creature_ != null;
        }

        /// <summary>
        /// 攻撃のアニメーションがループするか（攻撃専用のフレームを持たない生物）
        /// </summary>
        public bool IsLoopAttackAnimation()
        {
            // A creature whose SEB has two frames or fewer reuses its normal loop when attacking.
            return creature_ != null && creature_.GetSeb().GetMaxFrame() <= 2;
        }

        /// <summary>
        /// 描くSEBのフレーム
        /// </summary>
        public int GetRenderFrame()
        {
            // A plane's frame is its shape pattern. While acting, a creature plays its frames once
            // and holds the last one.
            if (creature_ == null) return pattern_;
            int max = System.Math.Max(creature_.GetSeb().GetMaxFrame(), 1);
            if (state_ == STATE_ACTION) return main.AppData.Clamp(frame_, 0, max - 1);
            int speed = System.Math.Max(creature_.GetAnimationSpeed(), 1);
            // The normal creature loop steps every speed frames: frame 25 at speed 4 with 3 frames
            // gives 6 % 3 = 0.
            return frame_ / speed % max;
        }

        /// <summary>
        /// 形状のパーツを装着パーツに合わせる
        /// </summary>
        public void SetShapeParts()
        {
            if (airplane_ == null) return;
            // Copies only where both arrays have a slot, so shapes sized from different parts do
            // not overrun.
            for (int g = 0; g < shapeParts_.Length && g < airplane_.parts_.Length; g++)
                for (int i = 0; i < shapeParts_[g].Length && i < airplane_.parts_[g].Length; i++)
                {
                    Parts p = airplane_.parts_[g][i];
                    shapeParts_[g][i] = p;
                    shapeFrame_[g][i] = 0;
                    // A slot counts as loaded when its part still has uses left.
                    shapeLoaded_[g][i] = p != null && p.useNum_ > 0;
                    shapeReload_[g][i] = 0;
                }
        }

        /// <summary>
        /// 使う兵器だけ装填状態にする
        /// </summary>
        public void SetShapeParts(Parts parts)
        {
            // Resets every slot first, then marks the chosen weapon's slots with frame 1.
            SetShapeParts();
            for (int g = 0; g < shapeParts_.Length; g++)
                for (int i = 0; i < shapeParts_[g].Length; i++)
                    if (shapeParts_[g][i] == parts)
                        shapeFrame_[g][i] = 1;
        }
        #endregion

        #region 描画
        /// <summary>
        /// 描画範囲 {x, y, 幅, 高さ}（原点からの位置、scale_を反映）
        /// </summary>
        public int[] GetRenderRect()
        {
            return GetRenderRect(scale_);
        }

        /// <summary>
        /// 描画範囲（拡大率を指定）
        /// </summary>
        public int[] GetRenderRect(int scale)
        {
            int[][] sprites;
            // Creatures measure their current SEB frame; planes measure their shape pattern; a
            // fighter with neither gets an empty rect.
            if (creature_ != null)
                sprites = creature_.GetSeb().GetSprites(GetRenderFrame());
            else if (airplane_ != null)
                sprites = airplane_.GetShapePattern(pattern_);
            else
                return new int[4];
            return GetRenderRect(sprites, coordType_, scale / 100f, 0f, dir_ != 0);
        }

        /// <summary>
        /// スプライト {-, 画像, 元x, 元y, 幅, 高さ, ずらしx, ずらしy} の並びの描画範囲
        /// </summary>
        /// <param name="sprites">スプライト</param>
        /// <param name="coordType">座標系</param>
        /// <param name="scale">拡大率</param>
        /// <param name="rotate">回転（描画は回さないので範囲には使わない）</param>
        /// <param name="flip">左右反転</param>
        public static int[] GetRenderRect(int[][] sprites, int coordType, float scale, float rotate, bool flip)
        {
            if (sprites == null || sprites.Length == 0) return new int[4];
            // Sprite slots [6] and [7] are the offset and [4] and [5] the size; the box is the
            // union of all sprites.
            int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
            for (int i = 0; i < sprites.Length; i++)
            {
                int[] s = sprites[i];
                left = System.Math.Min(left, s[6]);
                top = System.Math.Min(top, s[7]);
                right = System.Math.Max(right, s[6] + s[4]);
                bottom = System.Math.Max(bottom, s[7] + s[5]);
            }
            // Sprites hang above the origin: the bottom edge sits at y 0.
            int h = bottom - top;
            int w = right - left;
            // A sprite at offset (-10, -30) of size 20 by 30 spans -10 to 10 and -30 to 0; at
            // scale 2 it gives {-20, -60, 40, 60}. Flipping mirrors the left edge to -right.
            int x = flip ? -right : left;
            int[] rect = new int[] { (int)(x * scale), (int)(-h * scale), (int)(w * scale), (int)(h * scale) };
            return rect;
        }

        /// <summary>
        /// 当たり判定の範囲（描画範囲の内側8割）
        /// </summary>
        public int[] GetDomainRect()
        {
            int[] r = GetRenderRect();
            // Trims a tenth off each side: {-20, -60, 40, 60} becomes {-16, -54, 32, 48}.
            return new int[] { r[0] + r[2] / 10, r[1] + r[3] / 10, r[2] * 8 / 10, r[3] * 8 / 10 };
        }

        /// <summary>
        /// 当たり判定の形（{x, h}の点の並びの配列、今の位置と向きを含めない）
        /// </summary>
        public float[][] GetDomain()
        {
            int[] r = GetDomainRect();
            // One polygon of four corners, running top-left, top-right, bottom-right, bottom-left.
            return new float[][] { new float[] { r[0], r[1], r[0] + r[2], r[1], r[0] + r[2], r[1] + r[3], r[0], r[1] + r[3] } };
        }

        /// <summary>
        /// 横幅 {左端, 右端}
        /// </summary>
        public int[] GetWide()
        {
            int[] r = GetDomainRect();
            return new int[] { r[0], r[0] + r[2] };
        }

        /// <summary>
        /// 写真に収める範囲
        /// </summary>
        public int[] GetPerspectiveRect()
        {
            return GetRenderRect();
        }

        /// <summary>
        /// 描画位置のずれ {x, y}（描画範囲の中心）
        /// </summary>
        public int[] GetCoordOffset()
        {
            int[] r = GetRenderRect();
            // Only the x offset moves; y stays 0 because sprites already hang above the origin.
            return new int[] { r[0] + r[2] / 2, 0 };
        }

        /// <summary>
        /// 吹き出しの位置 {x, y, h}（頭の上）
        /// </summary>
        public int[] GetFukidashiPosition()
        {
            int[] r = GetRenderRect();
            // Subtracting rect[1], which is minus the height, puts the point at the top of the
            // sprite.
            return new int[] { (int)x_ + r[0] + r[2] / 2, (int)y_, (int)h_ - r[1] };
        }

        /// <summary>
        /// 描画の奥行き
        /// </summary>
        public int GetDepth()
        {
            // Depth grows with y, so units further down the screen draw on top: y 1.5 gives 300.
            return (int)(y_ * 200);
        }

        /// <summary>
        /// 手前側の奥行き
        /// </summary>
        public int GetFrontDepth()
        {
            return GetDepth() + 100;
        }

        /// <summary>
        /// 描画する（Zソートの一覧に登録する）
        /// </summary>
        public void Render(int ofsX, int ofsY)
        {
            if (!IsVisible()) return;
            // The fighter registers itself once in the shared fighters_ list, and that index
            // identifies it in the Z-sort entries.
            int index = apdat_.fighters_.IndexOf(this);
            if (index == -1)
            {
                apdat_.fighters_.AddElement(this);
                index = apdat_.fighters_.Size() - 1;
            }
            int x = ofsX + (int)x_;
            int y = ofsY + (int)y_;
            // The shadow sits at ground level just behind the body, while the body is drawn raised
            // by h_ and one step in front.
            if (shadow_)
                apdat_.InsertGameObject(0, 12, index, GetDepth() - 1, 0, GetRenderFrame(), x, y);
            apdat_.InsertGameObject(0, 11, index, GetFrontDepth(), 0, GetRenderFrame(), x, y - (int)h_);
        }
        #endregion
    }
}
