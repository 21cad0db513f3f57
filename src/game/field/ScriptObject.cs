namespace game.@field
{
    /// <summary>
    /// 戦闘演出スクリプトの1命令. BattleForm.Script runs them: id_ picks the step, values_ and
    /// objects_ carry its arguments, frame_ counts the frames it has run and length_ is its length
    /// where it has one. The static methods build each kind of step.
    /// </summary>
    public class ScriptObject
    {
        /// <summary> 速度を変える（values_[0]: 目標速度） </summary>
        public const int ID_SPEED = 0;
        /// <summary> 向きを変える（values_[0]: 目標角度） </summary>
        public const int ID_ROTATE = 1;
        /// <summary> 待つ </summary>
        public const int ID_WAIT = 2;
        /// <summary> 兵器を使う </summary>
        public const int ID_USE_PARTS = 3;
        /// <summary> スキルを使う </summary>
        public const int ID_USE_SKILL = 4;
        /// <summary> クリーチャーの行動 </summary>
        public const int ID_USE_CACTION = 5;
        /// <summary> 受け側の演出（values_[0]: グループ、-1 で準備） </summary>
        public const int ID_PASSIVE = 6;
        /// <summary> 受け側の演出を省略 </summary>
        public const int ID_PASSIVE_FAST = 7;
        /// <summary> カメラ移動 </summary>
        public const int ID_CAMERA = 8;
        /// <summary> カメラ追従 </summary>
        public const int ID_CAMERA_FOLLOW = 9;
        /// <summary> 弾をカメラで追う </summary>
        public const int ID_CAMERA_FOLLOW_BULLET = 10;
        /// <summary> ビューの切り替え </summary>
        public const int ID_VIEW_CHANGE = 11;
        /// <summary> 戦闘の終わり </summary>
        public const int ID_BATTLE_END = 12;
        /// <summary> 急降下 </summary>
        public const int ID_DIVE = 13;
        /// <summary> 急上昇 </summary>
        public const int ID_SURGE = 14;
        /// <summary> ファイターの状態を変える </summary>
        public const int ID_CHANGE_STATE = 15;
        /// <summary> メッセージ </summary>
        public const int ID_MESSAGE = 16;
        /// <summary> メッセージを消す </summary>
        public const int ID_CLEAR_MESSAGE = 17;
        /// <summary> メッセージ待ち </summary>
        public const int ID_MESSAGE_WAIT = 18;
        /// <summary> メッセージを送る </summary>
        public const int ID_MESSAGE_PUSH = 19;
        /// <summary> 受け側の結果メッセージ </summary>
        public const int ID_PASSIVE_MESSAGE = 20;
        /// <summary> スキル使用の表示 </summary>
        public const int ID_SKILL = 21;
        /// <summary> エフェクト </summary>
        public const int ID_EFFECT = 22;
        /// <summary> 行動情報の設定 </summary>
        public const int ID_ACTION_INFO = 23;
        /// <summary> 攻撃後の状態異常 </summary>
        public const int ID_AFTER_ENCHANT = 24;
        /// <summary> 向きの設定 </summary>
        public const int ID_SET_DIRECTION = 25;
        /// <summary> オーラを使う </summary>
        public const int ID_USE_AURA = 26;
        /// <summary> 吹き出し </summary>
        public const int ID_FUKIDASHI = 27;
        /// <summary> 効果音 </summary>
        public const int ID_SE = 28;
        /// <summary> ステータスボックスの演出 </summary>
        public const int ID_STATUS_BOX = 29;
        /// <summary> 吹き出しが読み終わるまで待つ </summary>
        public const int ID_CASKET_WAIT = 30;

        /// <summary> ビュー切り替えの長さ（半分で切り替わる） </summary>
        public const int VIEW_CHANGE_LENGTH = 20;
        /// <summary> 急降下・急上昇の長さ </summary>
        public const int DIVE_LENGTH = 20;

        /// <summary> 命令 </summary>
        public int id_;
        /// <summary> 実行したフレーム数 </summary>
        public int frame_;
        /// <summary> 長さ </summary>
        public int length_;
        /// <summary> 数値の引数 </summary>
        public int[] values_;
        /// <summary> オブジェクトの引数 </summary>
        public object[] objects_;
        /// <summary> 対象ユニット </summary>
        public FieldUnit unit_;
        /// <summary> 開始時のユニット位置・速度・角度（最初のフレームで記録） </summary>
        public float beginUnitX_;
        public float beginUnitY_;
        public float beginUnitH_;
        public float beginUnitSpeed_;
        public float beginUnitRotate_;

        public ScriptObject(int id, FieldUnit unit, int length, int[] values, object[] objects)
        {
            id_ = id;
            unit_ = unit;
            length_ = length;
            values_ = values;
            objects_ = objects;
            frame_ = 0;
        }

        private static ScriptObject Make(int id, FieldUnit unit, int length, int[] values, object[] objects)
        {
            return new ScriptObject(id, unit, length, values, objects);
        }

        #region 待ち
        public static ScriptObject Wait(int length)
        {
            return Make(ID_WAIT, null, length, new int[1], null);
        }

        public static ScriptObject MessageWait()
        {
            return MessageWait(-1);
        }

        /// <param name="time">待ち時間（-1 は読み終わるまで）</param>
        public static ScriptObject MessageWait(int time)
        {
            return Make(ID_MESSAGE_WAIT, null, 0, new int[] { time }, null);
        }

        public static ScriptObject CasketWait()
        {
            return Make(ID_CASKET_WAIT, null, 0, new int[1], null);
        }
        #endregion

        #region メッセージ
        public static ScriptObject Message(string text)
        {
            // values_[0] is the command box's message option; 0 is the plain message.
            return Make(ID_MESSAGE, null, 0, new int[] { 0 }, new object[] { text });
        }

        public static ScriptObject ClearMessage()
        {
            return Make(ID_CLEAR_MESSAGE, null, 0, new int[1], null);
        }

        public static ScriptObject PassiveMessage()
        {
            return Make(ID_PASSIVE_MESSAGE, null, 0, new int[1], null);
        }
        #endregion

        #region 行動
        /// <param name="skip">演出を省略して全弾を一度に撃つか</param>
        public static ScriptObject UseParts(FieldUnit unit, Parts parts, bool skip)
        {
            return Make(ID_USE_PARTS, unit, 0, new int[] { 0, 0, 0, skip ? 1 : 0 }, new object[] { parts });
        }

        public static ScriptObject UseSkill(FieldUnit unit, data.SkillData skill, Parts parts, int cactNo, bool skip, data.ItemData item)
        {
            return Make(ID_USE_SKILL, unit, 0, new int[] { 0, 0, 0, skip ? 1 : 0 },
                new object[] { skill, parts, new java.lang.JInteger(cactNo), item });
        }

        public static ScriptObject UseCreatureAction(FieldUnit unit, int cactNo, bool skip)
        {
            return Make(ID_USE_CACTION, unit, 0, new int[] { 0, 0, 0, skip ? 1 : 0 },
                new object[] { new java.lang.JInteger(cactNo) });
        }

        /// <summary>
        /// スキル使用の表示. The first pass queues the use messages, sound and effect and moves
        /// itself behind them; the second sets the action info.
        /// </summary>
        /// <param name="source">使うユニット</param>
        /// <param name="user">使用者（省略可）</param>
        /// <param name="first">最初の表示か</param>
        /// <param name="point">スキルレベル（-1 は使うユニットのパイロットのレベル）</param>
        public static ScriptObject Skill(FieldUnit source, data.SkillData skill, Parts parts, FieldUnit user, BattleTarget target,
            bool first, int point, data.ItemData item)
        {
            return Make(ID_SKILL, source, 0, new int[] { first ? 1 : 0, point },
                new object[] { skill, parts, user, target, item });
        }

        public static ScriptObject ActionInfo(FieldUnit unit, Parts parts, int armsCategory, int[] cAction, data.SkillData skill,
            int auraLevel, FieldUnit target, int targetArmsCategory, int mode)
        {
            Fighter targetFighter = target == null ? null : target.fighter_;
            return Make(ID_ACTION_INFO, unit, 0, new int[] { armsCategory, targetArmsCategory, mode, auraLevel },
                new object[] { skill, targetFighter, parts, cAction });
        }

        public static ScriptObject AfterEnchant()
        {
            return Make(ID_AFTER_ENCHANT, null, 0, new int[1], null);
        }

        public static ScriptObject UseAura(FieldUnit unit)
        {
            return Make(ID_USE_AURA, unit, 0, new int[1], null);
        }

        public static ScriptObject BattleEnd()
        {
            return Make(ID_BATTLE_END, null, 0, new int[1], null);
        }
        #endregion

        #region 受け側
        /// <param name="index">受け側グループの番号（-1 は準備）</param>
        public static ScriptObject Passive(int index)
        {
            return Make(ID_PASSIVE, null, 0, new int[] { index }, null);
        }

        public static ScriptObject PassiveFast()
        {
            return Make(ID_PASSIVE_FAST, null, 0, new int[1], null);
        }

        public static ScriptObject ViewChange(int index)
        {
            return Make(ID_VIEW_CHANGE, null, VIEW_CHANGE_LENGTH, new int[] { index }, null);
        }

        /// <summary>
        /// ビューの最新の弾をカメラで追う. The length -1 is resolved from the bullet's trajectory
        /// on the first frame it is found; values_[0] holds the chase speed once it starts.
        /// </summary>
        public static ScriptObject CameraFollowBullet(Viewport view)
        {
            return Make(ID_CAMERA_FOLLOW_BULLET, null, -1, new int[1], new object[] { view });
        }
        #endregion

        #region ファイター
        public static ScriptObject Dive(FieldUnit unit)
        {
            return Make(ID_DIVE, unit, DIVE_LENGTH, new int[1], null);
        }

        public static ScriptObject Surge(FieldUnit unit)
        {
            return Make(ID_SURGE, unit, DIVE_LENGTH, new int[1], null);
        }

        public static ScriptObject ChangeState(Fighter fighter, int state)
        {
            return ChangeState(fighter, state, 0);
        }

        /// <param name="frame">開始フレーム</param>
        public static ScriptObject ChangeState(Fighter fighter, int state, int frame)
        {
            return Make(ID_CHANGE_STATE, null, 0, new int[] { state, frame }, new object[] { fighter });
        }

        public static ScriptObject SetDirection(Fighter fighter, int dir)
        {
            return Make(ID_SET_DIRECTION, null, 0, new int[] { dir }, new object[] { fighter });
        }

        /// <param name="time">表示時間（-1 は既定）</param>
        public static ScriptObject Fukidashi(FieldUnit unit, int id, int time)
        {
            return Make(ID_FUKIDASHI, unit, 0, new int[] { id, time }, null);
        }
        #endregion

        #region 演出
        public static ScriptObject Se(FieldUnit unit, int se)
        {
            return Make(ID_SE, unit, 0, new int[] { se }, null);
        }

        public static ScriptObject StatusBox(FieldUnit unit, int effect)
        {
            return Make(ID_STATUS_BOX, unit, 0, new int[] { effect }, null);
        }

        /// <summary>
        /// ユニットの位置にエフェクトを出す
        /// </summary>
        /// <param name="x">ずれ x</param>
        /// <param name="y">ずれ 奥行き</param>
        /// <param name="h">ずれ 高さ</param>
        /// <param name="groupId">エフェクトID</param>
        /// <param name="time">時間</param>
        /// <param name="wait">エフェクトが終わってから待つフレーム（負なら待たない）</param>
        /// <param name="flag">エフェクトのフラグ</param>
        /// <param name="arg">エフェクトの引数（スキル名の表示など）</param>
        public static ScriptObject Effect(FieldUnit unit, int x, int y, int h, int groupId, int time, int wait, int flag, object arg)
        {
            // values_[6] latches once the effect has ended; objects_[0] receives the effect.
            return Make(ID_EFFECT, unit, 0, new int[] { x, y, h, groupId, time, wait, 0, flag },
                new object[] { null, arg });
        }
        #endregion
    }
}
