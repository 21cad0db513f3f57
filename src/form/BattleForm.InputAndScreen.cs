/*
 * Handles the battle screen's layout and input, and keeps battle state that depends on them.
 * GetBattleMapUnitOffset centres the active unit in the friendly view, and InitNewEnemyUnitToken
 * scales a new enemy token to fit one map cell. Touch calls go to cmdBox_ first while it is active
 * and visible; only then do they fall back to the base form. On a screen size change,
 * ResetViewSize recomputes the VIEW_* and border fields, and UpdateScreenSize shifts turn objects,
 * enemy tokens, viewports and cameras by the change in size. SetPhotoMode and OnKeyDown together
 * run the photo timing gauge, and UpdateBossReinforce gathers points and queues extra enemies into
 * groups_[1].reinforce_.
 */
using UnityEngine;
using game;
using game.@field;

namespace form {




    #region BattleForm
    /// <summary>
    /// 戦闘フォーム
    /// </summary>
    public partial class BattleForm : MyFormBase
    {

        #region GetBattleMapUnitOffset メソッド
        /// <summary>
        /// バトルマップでの、ユニットオフセットを得る
        /// </summary>
        public int[] GetBattleMapUnitOffset(FieldUnit unit)
        {
            // The result array is a shared field that is overwritten on every call, so callers
            // must copy the two values out before calling again.
            int[] result = getBattleMapUnitOffset_result;
            result[0] = result[1] = 0;
            // A null unit, or any unit other than activeUnit_, gets the offset (0, 0).
            if (unit == null || unit != activeUnit_) return result;

            var f = GetRenderFighter(unit);
            int x1 = FRIENDVIEW_LEFT;
            int x2 = FRIENDVIEW_RIGHT;
            // The code uses r[0] and r[2] as the horizontal start and width, and r[1] and r[3] as
            // the vertical start and height. The x offset moves the rect's midpoint (r[0] + r[2] /
            // 2) to the midpoint of x1..x2. For example, x1=0, x2=200, r[0]=-20, r[2]=40 gives 0 +
            // 100 + 20 - 20 = 100. The clamp limit is 200 + 20 - 40 = 180, so 100 is kept.
            var r = f.GetRenderRect();

            // アクティブユニットは、味方表示領域の中心に
            result[0] = x1 + (x2 - x1) / 2 - r[0] - r[2] / 2;
            // 右端からはみ出さないように
            result[0] = main.AppData.ClampMax(result[0], x2 - r[0] - r[2]);
            // Puts the rect's bottom (r[1] + r[3]) 5 units above the view's vertical centre, plus
            // a fixed 3000 term.
            result[1] = 3000 + VIEW_Y + VIEW_H / 2 - 5 - r[1] - r[3];
            return result;
        }
        #endregion

        #region CheckCrashUnit メソッド
        /// <summary>
        /// 対象物があるか
        /// </summary>
        /// <returns></returns>
        public bool CheckCrashUnit()
        {
            // Checks every slot of every group and skips empty slots. It returns true at the first
            // fighter whose state_ is 2, and false when none match, including when there are no
            // units at all.
            FieldGroup[] gs = groups_;
            for (int gi = 0; gi < gs.Length; gi++)
                for (int i = 0; i < gs[gi].units_.Length; i++) {
                    if (gs[gi].units_[i] == null) continue;
                    Fighter f1 = gs[gi].units_[i].fighter_;
                    if (f1.state_ == 2) return true;
                }
            return false;
        }
        #endregion

        #region InitNewEnemyUnitToken メソッド
        /// <summary>
        /// トークンの初期（敵ユニットを追加した時の初期化）
        /// </summary>
        /// <param name="unit">ユニット</param>
        public void InitNewEnemyUnitToken(FieldUnit unit)
        {
            // Resets position, direction and scale to 100 first, so that GetRenderRect(100)
            // measures the token at full size.
            Fighter token = unit.token_;
            if (unit.fighter_.GetArea() == 2)
                token.shadow_ = false;
            token.SetPosition(0, 0, 0);
            token.SetDirection(1);
            token.scale_ = 100;
            // セルに収まる大きさを取得
            int[] rect = token.GetRenderRect(100);
            // Target width is CELL_W * 25 / 100 plus half the token width, never
            // wider than CELL_W - 2.
            int w = main.AppData.ClampMax(CELL_W * 25 / 100 + rect[2] / 2, CELL_W - 2);
            // The target width is clamped, then turned into a percentage of the full width and
            // held within 5..100. For example, CELL_W=40 and rect[2]=60 give w = min(10 + 30, 38)
            // = 38, so scale = 3800 / 60 = 63.
            int scale = main.AppData.Clamp(w * 100 / rect[2], 5, 100);
            // g_h is the height above the origin at the chosen scale, taken from the negated
            // rect[1]. If it exceeds CELL_H, the scale shrinks in proportion and stays between 5
            // and the current scale. For example, rect[1]=-80, scale 63 and CELL_H=40 give g_h=50,
            // and the new scale is 4000/50*63/100 = 50.
            int g_h = -rect[1] * scale / 100;
            if (g_h > CELL_H)
                scale = main.AppData.Clamp(CELL_H * 100 / g_h * scale / 100, 5, scale);
            // The final scale is stored on both the token and the unit. The domain rect is copied
            // only after this, so battleMapRect_ reflects the scaled token.
            token.scale_ = unit.battleTokenScale_ = scale;
            System.Array.Copy(token.GetDomainRect(), 0, unit.battleMapRect_, 0, 4);

        }
        #endregion

        #region IsCmdBoxEnable メソッド
        /// <summary>
        /// コマンドボックスが触れる状態にあるか
        /// </summary>
        /// <returns></returns>
        bool IsCmdBoxEnable()
        {
            // A pending notice always blocks the box. In mode 2 the box is usable only when no
            // script entries are queued, state_ is 3 and no battle result is set. Otherwise it is
            // usable, even when cmdBox_ is null.
            if (noticeText_ != null)
                return false;
            if (cmdBox_ != null && cmdBox_.mode_ == 2)
                return (script_ == null || script_.Size() == 0) && state_ == 3 && battleResult_ == -1;
            return true;
        }
        #endregion

        #region GetAuraGaugeUp メソッド
        /// <summary>
        /// テクニックゲージのアップ量を得る
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public int GetCardAuraGaugeUp(Card card)
        {
            // A null card or combo level 0 yields 0. A level n of 1 or more yields 5n, for example
            // 15 for level 3. A negative level matches neither branch and also yields 0.
            int value = 0;
            if (card == null) return value;
            int[] comboLevel = apdat_.GetCardComboLevel(card.type_, card.value_);
            if (comboLevel[0] == 0) return value;
            if (comboLevel[0] >= 1) value = 5 + (comboLevel[0] - 1) * 5;
            // The result is then scaled by the active unit's group aura speed percent. For
            // example, 15 at 120 percent gives 18. With no active unit the value is left unscaled.
            if (activeUnit_ != null)
                value = value * activeUnit_.group_.GetAuraSpeedPercent() / 100;
            return value;
        }
        #endregion

        #region GetHashCode メソッド
        /// <summary>
        /// ハッシュコードを得る
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #region OnTouchEvent メソッド
        /// <summary>
        /// タッチイベント
        /// </summary>
        /// <param name="e">タッチイベント</param>
        /// <returns></returns>
        public override bool OnTouchEvent(kairo.unity.surface.TouchEvent e)
        {
            // Returns false only when the command box is active and visible and its own handler
            // rejects the event; every other case returns true.
            if (cmdBox_.IsActive() && cmdBox_.IsVisible() && !cmdBox_.OnTouchEvent(e))
                return false;
            return true;
        }
        #endregion

        #region GetTouchValue / SetTouchValue メソッド
        /// <summary>
        /// タッチ値を得る
        /// </summary>
        /// <param name="type">タイプ</param>
        /// <param name="index">インデックス</param>
        /// <returns></returns>
        public override int GetTouchValue(int type, int index)
        {
            // The command box answers first while active and visible, and int.MinValue from it
            // means it did not handle the request. The type is then masked to its upper 16 bits,
            // so 0x30005 becomes 0x30000. That category answers 0 without reaching the base form.
            if (cmdBox_.IsActive() && cmdBox_.IsVisible()) {
                int value = cmdBox_.GetTouchValue(type, index);
                if (value != int.MinValue) return value;
            }
            type = (int)(type & 0xFFFF0000L);
            if (type == 0x30000) return 0;
            return base.GetTouchValue(type, index);
        }

        /// <summary>
        /// タッチ値を設定する
        /// </summary>
        /// <param name="type">タイプ</param>
        /// <param name="value">値</param>
        public override void SetTouchValue(int type, int value)
        {
            // Mirrors GetTouchValue. The command box consumes the write when it returns true;
            // otherwise writes in the masked 0x30000 category are dropped and the rest go to the
            // base form with the masked type.
            if (cmdBox_.IsActive() && cmdBox_.IsVisible()) {
                if (cmdBox_.SetTouchValue(type, value)) return;
            }
            type = (int)(type & 0xFFFF0000L);
            if (type == 0x30000) return;
            base.SetTouchValue(type, value);
        }
        #endregion

        #region ResetViewSize メソッド
        /// <summary>
        /// 戦闘画面のサイズを再計算する
        /// </summary>
        private void ResetViewSize()
        {
            // Derives every layout field from the current game size. The left border is VIEW_H *
            // 92 / 126 + 9 with a minimum of 140: VIEW_H=252 gives 193, while VIEW_H=126 gives
            // 101, which is raised to 140. FRIENDVIEW_RIGHT is computed after that clamp, so this
            // order must be kept.
            VIEW_W = view_.GetGameWidth() - VIEW_X;
            VIEW_H = view_.GetGameHeight() - CMDBOX_HEIGHT - VIEW_Y;
            BORDERLEFT_WIDTH = VIEW_H * 92 / 126 + 10 - 1;
            if (BORDERLEFT_WIDTH < 140)
                BORDERLEFT_WIDTH = 140;
            BORDERRIGHT_WIDTH = VIEW_W - 30;
            FRIENDVIEW_RIGHT = VIEW_X + BORDERLEFT_WIDTH - 30;
        }
        #endregion

        #region UpdateScreenSize メソッド
        /// <summary>
        /// 画面サイズの変更に追従する
        /// </summary>
        public void UpdateScreenSize()
        {
            // Does nothing in state 0 or when the size matches the last recorded size. The
            // recorded size is updated only at the end, so each change is applied once.
            if (state_ == 0) return;
            int dw = view_.GetGameWidth() - lastGameWidth_;
            int dh = view_.GetGameHeight() - lastGameHeight_;
            if (dw == 0 && dh == 0) return;
            ResetViewSize();
            // ターンオブジェクトの位置をずらす
            for (int i = 0; i < turnObjects_.Size(); i++) {
                object[] obj = (object[])turnObjects_.ElementAt(i);
                int[] pos = (int[])obj[0];
                pos[0] += dw;
                pos[1] += dh;
            }
            // 敵トークンの位置をずらす
            FieldGroup enemy = groups_[1];
            // Enemy tokens move by the full width change but only half the height change, and keep
            // their height value h_.
            for (int i = 0; i < enemy.unitList_.Size(); i++) {
                FieldUnit unit = (FieldUnit)enemy.unitList_.ElementAt(i);
                unit.token_.SetPosition(unit.token_.x_ + dw, unit.token_.y_ + dh / 2, unit.token_.h_);
            }
            // Viewport 0 covers the whole battle view, and viewport 1 is the right strip
            // BORDERRIGHT_WIDTH wide. Both use the values just set by ResetViewSize.
            for (int i = 0; i < 2; i++) {
                if (i == 0)
                    commandView_[i].SetViewportRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
                else
                    commandView_[i].SetViewportRect(VIEW_X + VIEW_W - BORDERRIGHT_WIDTH, VIEW_Y, BORDERRIGHT_WIDTH, VIEW_H);
            }
            // Viewport 2 always covers the full game screen.
            commandView_[2].SetViewportRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
            // The third camera coordinate of the first two viewports moves by dh / 2, the same
            // half-height step applied to the enemy tokens.
            for (int i = 0; i < 2; i++) {
                Viewport v = commandView_[i];
                v.SetCamera(v.camera_[0], v.camera_[1], v.camera_[2] + dh / 2);
            }
            lastGameWidth_ = view_.GetGameWidth();
            lastGameHeight_ = view_.GetGameHeight();
        }
        #endregion

        #region SetPhotoMode メソッド
        /// <summary>
        /// スクリーンショットモードを設定する
        /// </summary>
        /// <param name="photoMode">モード</param>
        private void SetPhotoMode(int photoMode)
        {
            // Mode 0 builds the gauge and timing, then switches cmdBox_ to mode 4 and the form to
            // state 8. Mode 1 opens the key-timing window, and mode 2 resets the vertical motion
            // values. Any other mode only stores the mode and resets photoFrame_.
            photoMode_ = photoMode;
            photoFrame_ = 0;
            data.CreatureData creature = photoUnit_.fighter_.creature_;
            if (photoMode == 0) {
                // 残り耐久の割合
                int durability = photoUnit_.fighter_.GetStatus(0);
                int durabilityMax = photoUnit_.fighter_.GetStatusLimit(0)[1];
                // Remaining durability as a percentage. Below 3 percent the bonus is 2, and below
                // 20 percent it is 1.
                int percent = durability * 100 / durabilityMax;
                int gaugeLength = 40;
                int bonus = 0;
                if (percent < 3)
                    bonus = 2;
                else if (percent < 20)
                    bonus = 1;
                // ゲージの区間（値, 長さ）
                var segments = new System.Collections.Generic.List<int[]>();
                // Under LTCHECK the gauge is a fixed ramp 0..4..0 made of nine segments of 3 cells
                // each, 27 cells in total.
                if (cfg.MyConfig.LTCHECK) {
                    segments.Add(new int[] { 0, 3 });
                    segments.Add(new int[] { 1, 3 });
                    segments.Add(new int[] { 2, 3 });
                    segments.Add(new int[] { 3, 3 });
                    segments.Add(new int[] { 4, 3 });
                    segments.Add(new int[] { 3, 3 });
                    segments.Add(new int[] { 2, 3 });
                    segments.Add(new int[] { 1, 3 });
                    segments.Add(new int[] { 0, 3 });
                } else {
                    // Otherwise it loops over i = 2, 1, 0 with level = min(bonus + i, 3) + 1,
                    // building [i0 x4][i1][i2][i1][i0 x2]. With bonus 0 this gives
                    // {1,4},{2,1},{3,1},{2,1},{1,2}, 9 cells in total. With bonus 2 it gives
                    // {3,4},{4,1},{4,1},{4,1},{3,2}.
                    for (int i = 2; i >= 0; i--) {
                        int level = main.AppData.ClampMax(bonus + i, 3) + 1;
                        if (i == 2)
                            segments.Add(new int[] { level, 1 });
                        if (i == 1) {
                            segments.Insert(0, new int[] { level, 1 });
                            segments.Add(new int[] { level, 1 });
                        }
                        if (i == 0) {
                            segments.Insert(0, new int[] { level, 4 });
                            segments.Add(new int[] { level, 2 });
                        }
                    }
                }
                int total = 0;
                for (int i = 0; i < segments.Count; i++)
                    total += segments[i][1];
                // The filled run ends 5 cells before the end of the 40-cell gauge, and the
                // remaining cells stay 0. A total of 9 fills cells 26..34.
                int pos = gaugeLength - total - 5;
                photoTargetGauge_ = new int[gaugeLength];
                for (int i = 0; i < segments.Count; i++) {
                    int[] segment = segments[i];
                    for (int j = 0; j < segment[1]; j++)
                        photoTargetGauge_[pos++] = segment[0];
                }
                photoTarget_ = 0;
                // The start time is set 100 ms before now.
                photoTargetBeginTime_ = java.lang.JSystem.CurrentTimeMillis() - 100L;
                // The fastest interval comes from Graph.Easing over 400..50, keyed by creature
                // strength and rarity. The actual interval is eased from 1000 toward that value,
                // keyed by durability percent.
                int fastest = kairo.unity.graph.Graph.Easing(400, 50, 12, creature.strength_ - 1 + creature.rare_, 0);
                photoTargetInterval_ = kairo.unity.graph.Graph.Easing(1000, fastest, 100, percent, 40);
                // The margin is taken before the LTCHECK override and the item scaling, so neither
                // of those changes it.
                photoTargetMargin_ = photoTargetInterval_ / 2;
                if (cfg.MyConfig.LTCHECK)
                    photoTargetInterval_ = 5000;
                // A photo item scales the interval by its toolValue_ percent; for example, 150
                // turns 600 into 900.
                if (photoItem_ != null)
                    photoTargetInterval_ = photoTargetInterval_ * photoItem_.toolValue_ / 100;
                cmdBox_.SetMode(4);
                ChangeState(8);
            } else if (photoMode == 1) {
                // Event 530 runs only the first time mode 1 is entered.
                if (!apdat_.CheckAlreadyEvent(530))
                    apdat_.ExecEvent(530);
                photoTargetBeginTime_ = java.lang.JSystem.CurrentTimeMillis() - 100L;
                // -1 means no key press has been recorded yet; OnKeyDown stores the first press
                // only while this holds.
                photoTargetOnKeyTime_ = -1L;
            } else if (photoMode == 2) {
                photoY_ = -108f;
                photoSpeed_ = 0f;
                photoFin_ = false;
            }
        }
        #endregion

        #region OnKeyDown メソッド
        /// <summary>
        /// キーが押された
        /// </summary>
        /// <param name="key">キー</param>
        public void OnKeyDown(int key)
        {
            // Records the time only in state 8, in photo mode 1, for key 0x100000, and only before
            // any press is recorded. Later presses are ignored until SetPhotoMode(1) resets the
            // value.
            if (state_ == 8 && photoMode_ == 1 && photoTargetOnKeyTime_ == -1L && key == 0x100000)
                photoTargetOnKeyTime_ = java.lang.JSystem.CurrentTimeMillis();
        }
        #endregion

        #region IsActive メソッド
        /// <summary>
        /// アクティブか
        /// </summary>
        /// <returns></returns>
        public bool IsActive()
        {
            if (Active()) return true;
            kairo.unity.form.FormBase top = formMan_.GetTopForm();
            // The form also counts as active beneath a top form with id 6 whose type is 53, 54 or
            // 120. The cast assumes every form with id 6 is a SubForm.
            if (top.GetId() == 6) {
                SubForm sub = (SubForm)top;
                if (sub.type_ == 53 || sub.type_ == 54 || sub.type_ == 120)
                    return true;
            }
            return false;
        }
        #endregion

        #region UpdateBossReinforce メソッド
        /// <summary>
        /// ボス戦の増援を更新する
        /// </summary>
        public void UpdateBossReinforce()
        {
            FieldGroup enemy = groups_[1];
            // Runs only for a boss group or a group with a battle script event, and only while the
            // active unit's group type is 0.
            if (!enemy.IsBoss() && enemy.battleScriptEvent_ == null) return;
            if (activeUnit_.GetGroupType() != 0) return;
            int frontNum = 0;
            for (int i = 0; i < enemy.units_.Length; i++)
                if (enemy.units_[i] != null && enemy.units_[i].IsExistFront())
                    frontNum++;
            // Points are added only while exactly one enemy is at the front. Nothing happens until
            // they reach 30.
            if (frontNum == 1)
                bossReinforcePoint_ += 6 + main.Util.Random(6);
            if (bossReinforcePoint_ < 30) return;

            // One enemy is normally added. After the first reinforcement, with one front enemy, a
            // 1-in-Random(5) roll adds a second.
            int addNum = 1;
            if (bossReinforceCount_ >= 1 && frontNum == 1 && main.Util.Random(5) == 0)
                addNum++;
            // The cap is the field's enemy count plus the first group's increase, at least 1,
            // unless the script event sets a count other than -1. For example, a cap of 3 with 1
            // front enemy allows 2; a cap of 1 allows 0, yet the count and points still reset
            // below.
            int maxNum = main.AppData.ClampMin(field_.GetEnemiesNum(enemy.IsBoss()) + groups_[0].GetEnemyIncrease(), 1);
            if (enemy.battleScriptEvent_ != null && enemy.battleScriptEvent_.enemiesNum_ != -1)
                maxNum = enemy.battleScriptEvent_.enemiesNum_;
            addNum = main.AppData.ClampMax(addNum, maxNum - frontNum);
            if (addNum > 0) {
                int levelOffset = 0;
                if (enemy.battleScriptEvent_ != null)
                    levelOffset = enemy.battleScriptEvent_.enemyLevelOffset_;
                int leaderId = -1;
                if (enemy.GetLeader() != null && enemy.GetLeader().fighter_.creature_ != null)
                    leaderId = enemy.GetLeader().fighter_.creature_.id_;
                int[] ids = field_.MakeRandomEnemies(enemy.area_, addNum, leaderId);
                java.util.Vector candidates = new java.util.Vector();
                for (int i = 0; i < ids.Length; i++)
                    candidates.AddElement(apdat_.creatureData_[ids[i]]);
                // Draws random candidates without replacement, so at most addNum units are created
                // and never more than the ids returned.
                while (addNum > 0 && candidates.Size() > 0) {
                    int index = main.Util.Random(candidates.Size());
                    data.CreatureData creature = (data.CreatureData)candidates.ElementAt(index);
                    candidates.RemoveElementAt(index);
                    addNum--;
                    // The base level comes from the quest if there is one, otherwise from the
                    // stage; only a positive script offset is added.
                    int level;
                    if (field_.quest_ != null)
                        level = field_.quest_.level_;
                    else
                        level = field_.stage_.GetLevel();
                    if (levelOffset > 0)
                        level += levelOffset;
                    Fighter fighter = new Fighter();
                    // The unit is flagged as flying only outside area 2. Area 2 units start at
                    // height 3000, and flying ones start at 30 with a shock range z of 15.
                    fighter.Init(1, creature, level, 100, enemy.area_ != 2 && creature.IsFlying(), 1);
                    fighter.SetArea(enemy.area_);
                    fighter.SetShockRange();
                    fighter.SetShapeParts();
                    if (fighter.GetArea() == 2) {
                        fighter.SetPosition(0f, 0f, 3000f);
                    } else if (fighter.IsFlying()) {
                        fighter.SetPosition(0f, 0f, 30f);
                        fighter.shockRange_[2] = 15f;
                    } else {
                        fighter.SetPosition(0f, 0f, 0f);
                    }
                    FieldUnit unit = new FieldUnit();
                    unit.Init(FieldUnit.TYPE_ENEMY, fighter);
                    // New units are queued in reinforce_ and are not placed on the field here.
                    enemy.reinforce_.Add(unit);
                }
            }
            // Runs whenever the 30-point threshold is reached, even if no unit was added.
            bossReinforceCount_++;
            bossReinforcePoint_ = 0;
        }
        #endregion

        #region ProcessBackKey メソッド
        /// <summary>
        /// バックキーの処理
        /// </summary>
        /// <returns></returns>
        public override bool ProcessBackKey()
        {
            // Sends key 0x400000 only when the right soft label matches softLabels_[29]; the back
            // key is reported as handled in every case.
            if (canvas_.GetSoftLabelR() == main.AppData.softLabels_[29])
                canvas_.KeyClick(0x400000);
            return true;
        }
        #endregion

        #region PassiveAction クラス
        /// <summary>
        /// パッシブアクション
        /// </summary>
        public class PassiveAction
        {
            /// <summary> アクショングループ </summary>
            public PassiveActionGroup group_;
            /// <summary> ユニット </summary>
            public FieldUnit unit_;
            /// <summary> アクション開始までの待ち </summary>
            public int beginWait_;
            /// <summary> アクション継続時間 </summary>
            public int length_;
            /// <summary> アクション終了後の待ち </summary>
            public int endWait_;
            /// <summary> アクションサイクル </summary>
            public int cycleLength_;

            #region コンストラクタ
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="group">アクショングループ</param>
            /// <param name="unit">ユニット</param>
            public PassiveAction(PassiveActionGroup group, FieldUnit unit)
            {
                // The timing fields stay 0 until they are set by the caller.
                group_ = group;
                unit_ = unit;
            }
            #endregion

            #region GetTotalLength メソッド
            /// <summary>
            /// アクション全体にかかる時間（開始、継続、終了まで）を返す
            /// </summary>
            /// <returns></returns>
            public int GetTotalLength()
            {
                // The total covers the wait before, the action itself and the wait after;
                // cycleLength_ is not included.
                return beginWait_ + length_ + endWait_;
            }
            #endregion
        }
        #endregion

        #region PassiveActionGroup クラス
        /// <summary>
        /// パッシブアクショングループ
        /// </summary>
        public class PassiveActionGroup
        {
            /// <summary> エリア </summary>
            public int area_;
            /// <summary> 対象ユニットの配列 </summary>
            public FieldUnit[] units_;

            #region ACTIONPRIORITY
            /// <summary> アクションの優先度の配列 </summary>
            public static readonly int[] ACTIONPRIORITY = { 0, 0, 0, 1, 2, 3 };
            #endregion

            #region ACTION 定数
            /// <summary> 操縦 </summary>
            public const int ACTION_MANEUVER = 0;
            /// <summary> 並列 </summary>
            public const int ACTION_PARALLEL = 1;
            /// <summary> 並列2 </summary>
            public const int ACTION_PARALLEL2 = 2;
            /// <summary> 前進 </summary>
            public const int ACTION_ADVANCE = 3;
            /// <summary> 長時間の前進 </summary>
            public const int ACTION_ADVANCE_LONG = 4;
            /// <summary> 静止 </summary>
            public const int ACTION_STANDHILL = 5;

            #endregion

            #region アクション属性
            /// <summary> アクション </summary>
            public int action_;
            /// <summary> アクションの配列 </summary>
            public java.util.Vector actions_ = new java.util.Vector();
            /// <summary> バレットの配列 </summary>
            public java.util.Vector bullets_ = new java.util.Vector();
            #endregion

            #region コンストラクタ
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public PassiveActionGroup()
            {
            }
            #endregion
        }
        #endregion
    }
    #endregion
}
