/*
 * Represents one slot in a battle group, wrapping a Fighter plus a second Fighter used as its map
 * token. The fighter Init builds the token from the airplane or creature, copies shape state into
 * it, links both back to the unit and sets skill-use counts; the area Init makes an empty dummy
 * slot. Other members read the fighter and group: grid position from index_ and group type, turn
 * speed pulled toward the field base speed, experience, and speech bubble timing. Recovery
 * restores the fighter and the token together.
 */
using UnityEngine;

namespace game.@field
{




    /// <summary>
    /// フィールドＵＮＩＴ
    /// </summary>
    public class FieldUnit
    {

        /// <summary> 戦力としてのユニットタイプ </summary>
        public const int TYPE_MEMBER = 0;
        /// <summary> ゲストグループ  </summary>
        public const int TYPE_CONSORT = 1;
        /// <summary> 敵グループ  </summary>
        public const int TYPE_ENEMY = 2;
        /// <summary> 空きグループ  </summary>
        public const int TYPE_DUMMY = 3;
        /// <summary> その他（イベント）  </summary>
        public const int TYPE_OTHER = 4;

        public const int ACTIVE_GAUGE_MAX = 10000;

        /// <summary> ふきだし位置（上） </summary>
        public const int FUKIPOS_FIGHTER = 0;
        /// <summary> ふきだし位置（下） </summary>
        public const int FUKIPOS_STATUSBOX = 1;

        // 統計データ

        /// <summary> 戦闘：ヒット </summary>
        public const int RECORD_HIT = 0;
        /// <summary> 戦闘：ミス </summary>
        public const int RECORD_MISS = 1;
        /// <summary> 戦闘：クリティカルヒット </summary>
        public const int RECORD_CRITICAL = 2;
        /// <summary> 戦闘：防御成功 </summary>
        public const int RECORD_DEFENSE = 3;
        /// <summary> 戦闘：回避成功 </summary>
        public const int RECORD_EVADE = 4;
        /// <summary> 戦闘：ターン </summary>
        public const int RECORD_TURN = 5;
        /// <summary> 転倒 </summary>
        public const int RECORD_FALL = 6;
        /// <summary> 戦闘：ダメージ </summary>
        public const int RECORD_DAMAGE = 7;
        /// <summary> 戦闘：撃破 </summary>
        public const int RECORD_DEFEAT = 8;
        /// <summary> レコードの長さ </summary>
        public const int RECORD_END = 9;


        /// <summary> タイプ </summary>
        public int type_;
        /// <summary> 表示ビューポート </summary>
        public Viewport view_;
        /// <summary> コマンド時のユニットマップ座標配置 </summary>
        public int[] battleMapRect_ = new int[4];
        /// <summary> グループ </summary>
        public FieldGroup group_;
        /// <summary> ファイター </summary>
        public Fighter fighter_;
        /// <summary> マップエンティティ </summary>
        public Fighter token_;
        /// <summary> エリア </summary>
        public int area_;
        /// <summary> フレーム </summary>
        public int frame_;
        /// <summary> サイクル </summary>
        public int cycle_;
        /// <summary> 記録 </summary>
        public int[] records_ = new int[RECORD_END];
        /// <summary> ターン飛ばし </summary>
        public bool skipTurn_;
        /// <summary> バトル時のトークン倍率 </summary>
        public int battleTokenScale_;
        /// <summary> どの位置にいるか  </summary>
        public int index_;
        /// <summary> 最後列にいる（陣形用のフラグ） </summary>
        public bool rear_;
        /// <summary> 重要な増援か </summary>
        public bool importantReinforce_;
        /// <summary> 獲得経験値 </summary>
        public int acquireExp_;
        /// <summary> ドロップアイテムを敵からゲット済みか </summary>
        public bool isDropedItem_;
        /// <summary> 隠しドロップアイテムを敵からゲット済みか </summary>
        public bool isDropedRare_;

        /// <summary> アクティブゲージ元値 </summary>
        public int activeGauge_;
        /// <summary> ターンの順番 </summary>
        public int turnOrder_;
        /// <summary> 行動回数 </summary>
        public int turnCount_;

        /// <summary> 蓄積ダメージ </summary>
        public int accumulatedDamage_;
        /// <summary> スキル使用回数（-1は使用不可） </summary>
        public int[] skillUseNum_;
        /// <summary> ふきだし演出用位置 </summary>
        public int fukidashiPosition_;
        /// <summary> ふきだし演出の経過時間 </summary>
        public int fukidashiTime_;
        /// <summary> ふきだし演出の長さ </summary>
        public int fukidashiTimeMax_;
        /// <summary> ふきだし演出の番号 </summary>
        public int fukidashiNo_;


        #region Init メソッド
        /// <summary>
        /// 初期化する
        /// </summary>
        /// <param name="type">タイプ</param>
        /// <param name="fighter">ファイター</param>
        public void Init(int type, Fighter fighter)
        {
            // Records are cleared, the token scale starts at 100, and the token is built from the
            // airplane if there is one, otherwise from the creature.
            main.AppData a = main.AppData.GetInstance();
            type_ = type;
            fighter_ = fighter;
            area_ = fighter_.GetArea();
            battleTokenScale_ = 100;


            main.Util.ArrayInit(records_, 0);
            // 各ユニットのトークン初期化
            {
                token_ = new Fighter();
                if (fighter_.airplane_ != null) {
                    token_.Init(3, fighter_.airplane_, 1, fighter_.pilot_, 0, 100, 50, true, 0);
                } else if(fighter_.creature_ != null) {
                    token_.Init(3, fighter_.creature_, fighter_.GetLevel(), 50, fighter_.IsFlying(), 1);
                }
                token_.SetArea(fighter_.area_);
                token_.interpolation_ = true;
                token_.token_ = true;
                token_.SetPosition(0, 0, 0);
                token_.propeller_ = 0;
                // A token wider than CELL_W - 4 is scaled down. gr[2] * 100 / scale_ is its width
                // at 100 percent, so a width of 72 with a limit of 36 gives scale 50.
                int gw = form.BattleForm.CELL_W - 4;
                int[] gr = token_.GetRenderRect();
                if (gr[2] > gw)
                    token_.scale_ = gw * 100 / (gr[2] * 100 / token_.scale_);
            }

            // Copies each shape entry element by element into the token's existing arrays, so the
            // token's arrays must have at least the fighter's shape.
            for (int gi = 0; gi < fighter.shapeParts_.Length; gi++)
                for (int i = 0; i < fighter.shapeParts_[gi].Length; i++)
                {
                    token_.shapeParts_[gi][i] = fighter.shapeParts_[gi][i];
                    token_.shapeFrame_[gi][i] = fighter.shapeFrame_[gi][i];
                    token_.shapeLoaded_[gi][i] = fighter.shapeLoaded_[gi][i];
                    token_.shapeReload_[gi][i] = fighter.shapeReload_[gi][i];
                }
            // Both the fighter and the token point back to this unit.
            fighter.unit_ = this;
            token_.unit_ = this;
            // Every skill starts at -1, meaning unusable. Only skills the pilot has at level above
            // 0, with a positive countsMax_[0], get a count from GetCountMax.
            skillUseNum_ = new int[a.skillData_.Length];
            main.Util.ArrayInit(skillUseNum_, -1);
            if (fighter.pilot_ != null)
            {
                data.Character pilot = fighter.pilot_;
                for (int snum = 0; snum < pilot.skillLevel_.Length; snum++)
                    if (pilot.skillLevel_[snum] > 0)
                    {
                        data.SkillData skill = a.skillData_[snum];
                        if (skill.countsMax_[0] > 0)
                            skillUseNum_[snum] = skill.GetCountMax(fighter_);
                    }
            }
            InitFukidashi();
        }

        /// <summary>
        /// ダミーで初期化する
        /// </summary>
        /// <param name="area">エリア</param>
        public void Init(int area, FieldGroup group)
        {
            // A dummy slot has no fighter or token. Unlike the fighter Init, this one sets group_.
            type_ = TYPE_DUMMY;
            area_ = area;
            group_ = group;
            battleTokenScale_ = 100;
            InitFukidashi();
        }
        #endregion

        #region GetGroupType メソッド
        /// <summary>
        /// グループのタイプを得る
        /// </summary>
        /// <returns>グループタイプ</returns>
        public int GetGroupType()
        {
            // A unit without a group is treated as group type 0.
            if (group_ == null)return 0;
            return group_.type_;
        }
        #endregion

        #region GetAcquireExp メソッド
        /// <summary>
        /// 獲得経験値を得る
        /// </summary>
        /// <returns>獲得経験値</returns>
        public int GetAcquireExp()
        {
            // Creature units use the creature's drop experience at their level. Otherwise the
            // value comes from the pilot level, with spLevel 3 for pilot type 3 and 2 otherwise,
            // and is halved. A unit with no pilot uses level 1 and spLevel 2.
            data.CreatureData cdat = fighter_.creature_;
            if (cdat != null) return cdat.GetDropExp(fighter_.GetLevel());
            int pilotLevel = 1, spLevel = 2;
            if (fighter_.pilot_ != null)
            {
                data.Character pilot = fighter_.pilot_;
                pilotLevel = pilot.level_;
                if (pilot.type_ == 3) spLevel = 3;
            }
            return data.CreatureData.GetValueFromRank(9, spLevel * 3, pilotLevel) / 2;
        }
        #endregion

        #region GetStatusBox メソッド
        /// <summary>
        /// ステータスボックスを得る
        /// </summary>
        /// <returns>ステータスボックス</returns>
        public StatusBox GetStatusBox()
        {
            // Linear search of the shared status boxes; returns null when no box holds this unit.
            main.AppData apdat = main.AppData.GetInstance();
            for (int i = 0; i < apdat.statusBox_.Length; i++)
                if (apdat.statusBox_[i].unit_ == this)
                    return apdat.statusBox_[i];
            return null;
        }
        #endregion

        #region GetActiveGaugeSpeed メソッド
        /// <summary>
        /// アクティブゲージ速度を得る
        /// </summary>
        /// <returns>速度ステータスに応じた値</returns>
        public int GetActiveGaugeSpeed()
        {
            // Pulls the speed status toward the field base speed, halving the gap while doubling
            // or halving the base. For base 100 and speed 300: the speed becomes 200 and the base
            // 200, so the result is 210. For base 100 and speed 50: the speed becomes 75 and the
            // base 50, so the result is 85.
            int statusSpeed = fighter_.GetStatus(3);
            int fieldTurnBaseSpeed = main.AppData.GetInstance().field_.turnBaseSpeed_;
            if (fieldTurnBaseSpeed < statusSpeed)
            {
                while (fieldTurnBaseSpeed < statusSpeed)
                {
                    statusSpeed = fieldTurnBaseSpeed + (statusSpeed - fieldTurnBaseSpeed) / 2;
                    fieldTurnBaseSpeed = fieldTurnBaseSpeed * 200 / 100;
                }
            }
            else
            {
                while (statusSpeed < fieldTurnBaseSpeed)
                {
                    statusSpeed = fieldTurnBaseSpeed - (fieldTurnBaseSpeed - statusSpeed) / 2;
                    fieldTurnBaseSpeed = fieldTurnBaseSpeed * 50 / 100;
                }
            }
            return 10 + statusSpeed;
        }
        #endregion

        #region GetName メソッド
        /// <summary>
        /// 名前を出力する
        /// </summary>
        /// <returns>ユニット名</returns>
        public string GetName()
        {
            return fighter_.GetName();
        }
        /// <summary>
        /// 名前（接尾）を出力する
        /// </summary>
        /// <returns>ユニット名</returns>
        public string GetNameP()
        {
            return fighter_.GetNameP();
        }
        /// <summary>
        /// 長い名前を出力する
        /// </summary>
        /// <returns>ユニット名</returns>
        public string GetNameLong()
        {
            return fighter_.GetNameLong();
        }
        #endregion

        #region Ready メソッド
        /// <summary>
        /// 戦闘前の準備
        /// </summary>
        public void Ready()
        {
            // The token is readied before the fighter.
            token_.Ready();
            fighter_.Ready();
        }
        #endregion

        #region IsExistFront メソッド
        /// <summary>
        /// 前線にいるか判定する
        /// </summary>
        /// <returns>前線にいるか</returns>
        public bool IsExistFront()
        {
            // A slot without a fighter is never at the front.
            if (fighter_ == null) return false;
            return fighter_.IsExistFront();
        }
        #endregion

        #region IsExistField メソッド
        /// <summary>
        /// フィールドに存在しているか判定する
        /// </summary>
        /// <returns>フィールドに存在しているか</returns>
        public bool IsExistField()
        {
            if (fighter_ == null) return false;
            return fighter_.IsExistField();
        }
        #endregion

        #region IsCompanion メソッド
        public bool IsCompanion()
        {
            // True only for a piloted unit in a member-type group whose pilot is not in
            // AppData.members_. group_ must be set once the fighter and pilot are present.
            if (fighter_ == null || fighter_.pilot_ == null || group_.type_ != TYPE_MEMBER)
                return false;
            data.Character pilot = fighter_.pilot_;
            main.AppData apdat = main.AppData.GetInstance();
            if (apdat.members_.Contains(pilot))
                return false;
            return true;
        }
        #endregion

        #region IsEscort メソッド
        public bool IsEscort()
        {
            return fighter_.escort_;
        }
        #endregion

        #region IsLeader メソッド
        /// <summary>
        /// リーダーか判定する
        /// </summary>
        /// <returns>リーダーか</returns>
        public bool IsLeader()
        {
            FieldUnit unit = group_.GetLeader();

            // Any unit sharing the leader's creature reference also counts as leader. Two units
            // whose creature references are both null also match.
            if (unit == this ||
                unit != null && unit.fighter_.creature_ == fighter_.creature_)
                return true;
            return false;
        }
        #endregion

        #region InitFukidashi メソッド
        /// <summary>
        /// メッセージウインドウ演出の初期化
        /// </summary>
        public void InitFukidashi()
        {
            // fukidashiNo_ -1 means no speech bubble is showing.
            fukidashiTime_ = 0;
            fukidashiTimeMax_ = 0;
            fukidashiNo_ = -1;
        }
        #endregion

        #region SetFukidashi メソッド
        /// <summary>
        /// メッセージウインドウを出力する
        /// </summary>
        /// <param name="id">出力ID</param>
        public void SetFukidashi(int id)
        {
            // The default duration is 30 updates.
            SetFukidashi(id, 30);
        }
        /// <summary>
        /// メッセージウインドウを出力する
        /// </summary>
        /// <param name="id">出力ID</param>
        /// <param name="time">表示時間</param>
        public void SetFukidashi(int id, int time)
        {
            fukidashiTime_ = 0;
            fukidashiTimeMax_ = time;
            fukidashiNo_ = id;
            fukidashiPosition_ = FUKIPOS_FIGHTER;
            // For group type 0, the bubble moves to the status box while the parent form is the
            // field form. In battle it also moves there unless the state is 5 or this is the
            // active unit.
            if (GetGroupType() == 0)
            {
                main.AppData apdat = main.AppData.GetInstance();
                form.FormManager fm = form.FormManager.GetInstance();
                kairo.unity.form.FormBase parent = fm.GetForm(0);
                if (parent == apdat.frmField_)
                    fukidashiPosition_ = FUKIPOS_STATUSBOX;
                else if (parent == apdat.frmBattle_)
                {
                    int state = apdat.frmBattle_.state_;
                    if (state != 5 && apdat.frmBattle_.activeUnit_ != this)
                        fukidashiPosition_ = FUKIPOS_STATUSBOX;
                }
            }
        }
        #endregion

        #region UpdateFukidashi メソッド
        /// <summary>
        /// メッセージウインドウを更新する
        /// </summary>
        public void UpdateFukidashi()
        {
            // Each call counts one tick, and the bubble is cleared when the count reaches the
            // maximum. A duration of 30 clears on the 30th call, and 0 clears on the first.
            if (fukidashiNo_ == -1) return;
            fukidashiTime_++;
            if (fukidashiTime_ >= fukidashiTimeMax_)
            {
                fukidashiNo_ = -1;
            }

        }
        #endregion

        #region GetXIndex / GetYIndex メソッド
        /// <summary>
        /// Ｘインデックスを得る
        /// </summary>
        /// <returns></returns>
        public int GetXIndex()
        {
            return GetXIndex(GetGroupType(), index_);
        }
        /// <summary>
        /// Ｙインデックスを得る
        /// </summary>
        /// <returns></returns>
        public int GetYIndex()
        {
            return GetYIndex(GetGroupType(), index_);
        }
        /// <summary>
        /// Ｘインデックスを得る
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int GetXIndex(int groupType, int index)
        {
            // Group type 1 fills columns of two, so index 2 is x=1, y=0. Other types fill rows of
            // two, so index 2 is x=0, y=1. GetIndexFromXY reverses both layouts.
            if (groupType == 1) return index / 2;
            return index % 2;
        }
        /// <summary>
        /// Ｙインデックスを得る
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int GetYIndex(int groupType, int index)
        {
            if (groupType == 1) return index % 2;
            return index / 2;
        }
        /// <summary>
        /// ＸＹインデックスからインデックスを得る
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="xi"></param>
        /// <param name="yi"></param>
        /// <returns></returns>
        public static int GetIndexFromXY(int groupType, int xi, int yi)
        {
            if (groupType == 1) return xi * 2 + yi;
            return xi + yi * 2;
        }
        #endregion

        #region Recovery メソッド
        /// <summary>
        /// 回復する
        /// </summary>
        public void Recovery()
        {
            // Restores status entries 0 and 1 on both the fighter and the token, taking the values
            // from the fighter's maxima. fighter_.airplane_ must be set.
            fighter_.status_[0] =
                token_.status_[0] =
                fighter_.statusMax_[0];

            fighter_.status_[1] =
                token_.status_[1] =
                fighter_.statusMax_[1];

            fighter_.airplane_.durability_ =
                fighter_.airplane_.GetDurabilityMax(true);
            // A state 1 airplane returns to state 0.
            if (fighter_.airplane_.state_ == 1)
                fighter_.airplane_.ChangeState(0);

            fighter_.pilotVisible_ = token_.pilotVisible_ = true;
            fighter_.visible_ = token_.visible_ = true;
            fighter_.alpha_ = token_.alpha_ = 255;
            // 弾薬回復
            Parts[][] ps = fighter_.airplane_.parts_;
            // Only the parts in group 1 are refilled to their maximum use count.
            Parts[] part = ps[1];
            for (int i = 0; i < part.Length; i++)
                if (part[i] != null)
                    part[i].useNum_ = part[i].useMax_;

            // Both fighter and token return to state 0, and the active gauge starts again from 0.
            fighter_.ChangeState(0);
            token_.ChangeState(0);
            activeGauge_ = 0;
        }
        #endregion



    }
}
