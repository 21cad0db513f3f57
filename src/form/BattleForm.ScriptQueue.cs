using java.lang;
using java.util;

using data;

using game;
using game.@field;

using main;

namespace form
{
	public partial class BattleForm : MyFormBase
	{
		//-------------------------------------------------------------
		// メッセージスクリプト: script_ の1命令は object[]{int[] status, object[] args}.
		// status[0] はモード(SCR_*)、status[1] は実行回数、以降はモードごと (ExecFieldScript を参照).
		//-------------------------------------------------------------

		/// <summary>
		/// Queues one step. Inside a parallel group it goes to the newest sub-queue. While a step
		/// runs, insertScriptIndex_ places it in front of the steps queued before (at 1 right
		/// after the running step, at 0 in front of it), each new step after the previous one;
		/// otherwise it goes to the end. A step queued from a parallel sub-queue outside a
		/// running step goes behind the parallel step of the outer queue.
		/// </summary>
		private void AddScript(int[] status, object[] args) {
			object[] entry = new object[]{status, args};
			if(parallelScriptGroup_ != null) {
				if(parallelScriptGroup_.Size() == 0) parallelScriptGroup_.AddElement(new Vector());
				((Vector)parallelScriptGroup_.LastElement()).AddElement(entry);
				return;
			}
			if(insertScriptIndex_ >= 0) {
				int index = AppData.ClampMax(insertScriptIndex_, script_.Size());
				script_.InsertElementAt(entry, index);
				insertScriptIndex_ = index + 1;
				return;
			}
			if(parallelScriptExecute_ && parallelScriptExecuteArgument_ != null) {
				Vector outer = (Vector)parallelScriptExecuteArgument_[0];
				JInteger at = (JInteger)parallelScriptExecuteArgument_[1];
				int index = AppData.ClampMax(at.IntValue(), outer.Size());
				outer.InsertElementAt(entry, index);
				parallelScriptExecuteArgument_[1] = new JInteger(index + 1);
				return;
			}
			script_.AddElement(entry);
		}

		/// <summary>
		/// The status of the step at the head of the queue, or null when the queue is empty.
		/// </summary>
		public int[] GetFirstScript() {
			if(script_ == null || script_.Size() == 0) return null;
			return (int[])((object[])script_.FirstElement())[0];
		}

		/// <summary>
		/// The mode of the step at the head of the queue; -1 when the queue is empty.
		/// </summary>
		public int GetFirstScriptId() {
			int[] status = GetFirstScript();
			if(status == null) return -1;
			return status[0];
		}

		//------------------------------
		// 並列スクリプト
		//------------------------------
		/// <summary>
		/// Queues a parallel step; the steps queued after each PushParallelScript until
		/// EndParallelScript form one sub-queue of it, and all sub-queues run side by side.
		/// </summary>
		public Vector BeginParallelScript() {
			Vector scripts = new Vector();
			AddScript(new int[]{SCR_PARALLEL_SCRIPT, 0}, new object[]{scripts});
			parallelScriptGroup_ = scripts;
			return scripts;
		}

		/// <summary>
		/// Starts the next sub-queue of the parallel step.
		/// </summary>
		public void PushParallelScript() {
			if(parallelScriptGroup_ == null) return;
			parallelScriptGroup_.AddElement(new Vector());
		}

		/// <summary>
		/// Ends the parallel step; later steps go to the queue again.
		/// </summary>
		public void EndParallelScript() {
			parallelScriptGroup_ = null;
		}

		//------------------------------
		// メッセージ
		//------------------------------
		public void AddScriptWait(int frame) {
			AddScript(new int[]{SCR_WAIT, 0, frame}, null);
		}

		// 0 is the plain message option of the command box.
		public void AddScriptMessage(string text) {
			AddScriptMessage(text, 0);
		}

		public void AddScriptMessage(string text, int option) {
			AddScript(new int[]{SCR_MESSAGE, 0, option}, new object[]{text});
		}

		public void AddScriptClearMessage() {
			AddScript(new int[]{SCR_CLRMSG, 0}, null);
		}

		// -1 selects the command box wait without a duration.
		public void AddScriptMessageWait() {
			AddScriptMessageWait(-1);
		}

		public void AddScriptMessageWait(int frame) {
			AddScript(new int[]{SCR_MSGWAIT, 0, frame}, null);
		}

		public void AddScriptSe(int se) {
			AddScript(new int[]{SCR_SE, 0, se}, null);
		}

		public void AddScriptNotice(string text, bool warn) {
			AddScript(new int[]{SCR_NOTICE, 0, warn ? 1 : 0}, new object[]{text});
		}

		// -1 leaves that setting of the command box as it is.
		public void AddScriptCommandBox(int mode, int active, int visible) {
			AddScript(new int[]{SCR_COMMAND_BOX, 0, mode, active, visible}, null);
		}

		// 戦闘イベントスクリプト(GetBattleEventScript の番号)
		public void AddScriptEvent(int type) {
			AddScript(new int[]{SCR_EVENT, 0, type}, null);
		}

		//------------------------------
		// ターン
		//------------------------------
		public void AddScriptTurnEnd() {
			AddScript(new int[]{SCR_TURNEND, 0}, null);
		}

		public void AddScriptTurnObjectWait() {
			AddScript(new int[]{SCR_TURNOBJ_WAIT, 0}, null);
		}

		// status: [2..4] the active unit's position, [5] 1 to run the phases without waiting.
		public void AddScriptFocus() {
			AddScript(new int[]{SCR_FOCUS, 0, 0, 0, 0, 0}, null);
		}

		public void AddScriptState(int state) {
			AddScript(new int[]{SCR_STATE, 0, state}, null);
		}

		//------------------------------
		// 行動
		//------------------------------
		public void AddScriptSkill(FieldUnit from, SkillData skill, Parts parts, FieldUnit target, bool except, bool message, int level, int auraLevel, ItemData item) {
			AddScriptSkill(from, skill, parts, target, except, message, level, auraLevel, false, item);
		}

		/// <summary>
		/// status: [2] except, [3] announce only, [4] level (-1: the pilot's), [5] phase, [6] aura
		/// level, [7] aura type (2, the aura used by a skill), [8] status box effect.
		/// args: [0] user, [1] skill, [2] parts, [3] target, [4] pending enchants, [5] item.
		/// </summary>
		public void AddScriptSkill(FieldUnit from, SkillData skill, Parts parts, FieldUnit target, bool except, bool message, int level, int auraLevel, bool sb, ItemData item) {
			AddScript(new int[]{SCR_SKILL, 0, except ? 1 : 0, message ? 1 : 0, level, 0, auraLevel, 2, sb ? 1 : 0},
				new object[]{from, skill, parts, target, null, item});
		}

		/// <summary>
		/// status: [2..4] offset, [5] effect, [6] kind, [7] passes to wait after the effect ends
		/// (-1: no wait), [8] end latch, [9] 1 to place it on the status box.
		/// args: [0] unit, [1] the effect once made, [2] argument of the effect.
		/// </summary>
		public void AddScriptEffect(FieldUnit unit, int x, int y, int h, int effect, int kind, int wait, object arg) {
			AddScript(new int[]{SCR_EFFECT, 0, x, y, h, effect, kind, wait, 0, 0}, new object[]{unit, null, arg});
		}

		public void AddScriptEffectSb(FieldUnit unit, int x, int y, int h, int effect, int kind, int wait, object arg) {
			AddScript(new int[]{SCR_EFFECT, 0, x, y, h, effect, kind, wait, 0, 1}, new object[]{unit, null, arg});
		}

		// status: [2],[3] the card now, [4],[5] from, [6],[7] to.
		public void AddScriptThrowCard(int fromX, int fromY, int toX, int toY) {
			AddScript(new int[]{SCR_THROW_CARD, 0, fromX, fromY, fromX, fromY, toX, toY}, null);
		}

		public void AddScriptEnchant(FieldUnit unit, Fighter.Enchant enchant) {
			AddScript(new int[]{SCR_ENCHANT, 0}, new object[]{unit, enchant});
		}

		public void AddScriptLeave() {
			AddScript(new int[]{SCR_LEAVE, 0}, null);
		}

		// -1: decide the result from the groups (as a withdrawal).
		public void AddScriptChangeResult() {
			AddScriptChangeResult(-1);
		}

		public void AddScriptChangeResult(int result) {
			AddScript(new int[]{SCR_CHANGE_RESULT, 0, result}, null);
		}

		/// <summary>
		/// A queued attack (the AI's): the lock-on is shown first ([2] 1), and like the player's
		/// command an attack without a skill skips the battle scene ([3]). [4] is set when a target
		/// is redirected.
		/// </summary>
		public void AddScriptBattleMode(FieldUnit unit, BattleTarget target, Card card) {
			bool skip = target == null || target.skill_ == null;
			AddScript(new int[]{SCR_BATTLE_MODE, 0, 1, skip ? 1 : 0, 0}, new object[]{unit, target, card});
		}

		public void AddScriptCrashWait() {
			AddScript(new int[]{SCR_CRASH_WAIT, 0}, null);
		}

		public void AddScriptUseAura(FieldUnit unit) {
			AddScript(new int[]{SCR_USE_AURA, 0}, new object[]{unit});
		}

		// status [2] receives the creature chosen; args [1] the unit born.
		public void AddScriptOpenSeed(FieldUnit unit) {
			AddScript(new int[]{SCR_OPENSEED, 0, 0}, new object[]{unit, null});
		}

		public void AddScriptWaitCommandBox() {
			AddScript(new int[]{SCR_WAIT_CMDBOX, 0}, null);
		}

		public void AddScriptStatusBox(FieldUnit unit, int effect) {
			AddScript(new int[]{SCR_STATUS_BOX, 0, effect}, new object[]{unit});
		}

		//-------------------------------------------------------------
		// 手番
		//-------------------------------------------------------------
		/// <summary>
		/// Advances every active gauge until the first unit's turn comes (the gauges of the front
		/// units, escorts aside, fill at GetActiveGaugeSpeed per step up to
		/// FieldUnit.ACTIVE_GAUGE_MAX), then numbers the units in the order their turns come:
		/// turnOrder_ 0 is the next to act. A unit already full stops the advance, so a unit whose
		/// gauge is set full beforehand keeps the head.
		/// </summary>
		public void UpdateTurnOrder() {
			Vector units = new Vector();
			for(int i=0; i<groups_.Length; i++) {
				for(int j=0; j<groups_[i].units_.Length; j++) {
					FieldUnit unit = groups_[i].units_[j];
					if(unit == null || !unit.IsExistFront() || unit.IsEscort()) continue;
					units.AddElement(unit);
				}
			}
			if(units.Size() == 0) return;

			int max = FieldUnit.ACTIVE_GAUGE_MAX;
			// 最初に満タンになるユニット: remaining / speed is the smallest (compared crosswise).
			FieldUnit first = null;
			long firstRemain = 0;
			long firstSpeed = 1;
			for(int i=0; i<units.Size(); i++) {
				FieldUnit unit = (FieldUnit)units.ElementAt(i);
				long remain = System.Math.Max(max - unit.activeGauge_, 0);
				long speed = System.Math.Max(unit.GetActiveGaugeSpeed(), 1);
				if(first == null || remain * firstSpeed < firstRemain * speed) {
					first = unit;
					firstRemain = remain;
					firstSpeed = speed;
				}
			}
			if(firstRemain > 0) {
				for(int i=0; i<units.Size(); i++) {
					FieldUnit unit = (FieldUnit)units.ElementAt(i);
					long speed = System.Math.Max(unit.GetActiveGaugeSpeed(), 1);
					unit.activeGauge_ = (int)System.Math.Min(unit.activeGauge_ + speed * firstRemain / firstSpeed, max);
				}
				first.activeGauge_ = max;
			}

			// 手番の順: the time left to fill, shortest first; ties keep the group order.
			for(int i=0; i<units.Size()-1; i++) {
				for(int j=units.Size()-1; j>i; j--) {
					FieldUnit unit1 = (FieldUnit)units.ElementAt(j-1);
					FieldUnit unit2 = (FieldUnit)units.ElementAt(j);
					long remain1 = System.Math.Max(max - unit1.activeGauge_, 0);
					long remain2 = System.Math.Max(max - unit2.activeGauge_, 0);
					long speed1 = System.Math.Max(unit1.GetActiveGaugeSpeed(), 1);
					long speed2 = System.Math.Max(unit2.GetActiveGaugeSpeed(), 1);
					if(remain1 * speed2 > remain2 * speed1) {
						Util.ArrayChange(units, j-1, j);
					}
				}
			}
			for(int i=0; i<units.Size(); i++) {
				((FieldUnit)units.ElementAt(i)).turnOrder_ = i;
			}
		}

		//-------------------------------------------------------------
		// 勝敗
		//-------------------------------------------------------------
		public bool CheckAndExecuteResult() {
			return CheckAndExecuteResult(false);
		}

		/// <summary>
		/// Decides the battle from the groups and, once decided, sets the result. A lost escort
		/// fails the battle (3); no member left at the front (companions and escorts do not count)
		/// is a wipe-out (1), or a retreat (2) when the last one withdrew (escape); no enemy left,
		/// with no important reinforcement queued, is a win (0). True when the battle is over.
		/// </summary>
		public bool CheckAndExecuteResult(bool escape) {
			if(battleResult_ != -1) return true;

			int result = -1;
			int members = 0;
			FieldGroup my = groups_[0];
			for(int i=0; i<my.unitList_.Size(); i++) {
				FieldUnit unit = (FieldUnit)my.unitList_.ElementAt(i);
				if(unit == null || unit.fighter_ == null) continue;
				if(unit.IsEscort()) {
					if(!unit.IsExistFront()) result = BATTLERESULT_FAILED_ESCORT;
					continue;
				}
				if(unit.IsExistFront() && !unit.IsCompanion()) members++;
			}
			if(result == -1 && members == 0) {
				result = escape ? BATTLERESULT_RETREAT : BATTLERESULT_DESTROY;
			}

			if(result == -1) {
				int enemies = 0;
				FieldGroup enemy = groups_[1];
				for(int i=0; i<enemy.units_.Length; i++) {
					FieldUnit unit = enemy.units_[i];
					if(unit != null && unit.IsExistFront()) enemies++;
				}
				for(int i=0; i<enemy.reinforce_.Size(); i++) {
					FieldUnit unit = (FieldUnit)enemy.reinforce_.ElementAt(i);
					if(unit.importantReinforce_) enemies++;
				}
				if(enemies == 0) result = BATTLERESULT_WIN;
			}

			if(result == -1) return false;
			ChangeResult(result);
			return true;
		}

		/// <summary>
		/// Ends the battle with result (BATTLERESULT_*): the queued steps are dropped, and the
		/// result banner and the way out follow in the update.
		/// </summary>
		public void ChangeResult(int result) {
			battleResult_ = result;
			battleResultFrame_ = 0;
			if(script_ != null) script_.RemoveAllElements();
		}

		/// <summary>
		/// The event script of the enemy group: 0 at the start of the battle, 1 on a win, 2 on a
		/// loss. The quest's boss scripts come before the map event's. Null when there is none.
		/// </summary>
		public int[][] GetBattleEventScript(int type) {
			FieldGroup enemy = groups_[1];
			int[][] script = null;
			if(enemy.battleScriptQuest_ != null) {
				QuestData data = enemy.battleScriptQuest_.data_;
				if(type == 0) script = data.bossScript_;
				else if(type == 1) script = data.bossWinScript_;
				else if(type == 2) script = data.bossLoseScript_;
			}else if(enemy.battleScriptEvent_ != null) {
				MapEventData data = enemy.battleScriptEvent_;
				if(type == 0) script = data.battleScript_;
				else if(type == 1) script = data.winScript_;
				else if(type == 2) script = data.loseScript_;
			}
			if(script == null || script.Length == 0) return null;
			return script;
		}

		/// <summary> 撃墜した生物がアイテムを落とす率(%) </summary>
		public const int DROP_RATIO = 50;

		/// <summary>
		/// A unit shot down by from (null when not by a unit). An enemy's exp goes to the enemy
		/// group's total and to every member still at the front. A creature may drop one of the
		/// things lying in its stage (StageData.dropItems_), DROP_RATIO percent of the time (more
		/// on the calendar's drop days); the group's drops are won with the battle.
		/// </summary>
		public void ShootDown(FieldUnit from, FieldUnit target) {
			if(from != null) from.records_[FieldUnit.RECORD_DEFEAT]++;
			if(target == null || target.GetGroupType() != 1) return;

			int exp = target.GetAcquireExp();
			if(target.group_ != null) target.group_.dropExp_ += exp;
			int[][] drops = target.fighter_.creature_ == null ? new int[0][] : field_.stage_.dropItems_;
			if(target.group_ != null && drops.Length > 0 && Util.Random(100) < DROP_RATIO * apdat_.GetReviseDropRatio() / 100) {
				DataPack pack = apdat_.UnpackElements(drops[Util.Random(drops.Length)][0], 0, field_.stage_.GetAttribute());
				if(pack != null) target.group_.dropItems_.AddElement(pack);
			}
			FieldGroup my = groups_[0];
			for(int i=0; i<my.units_.Length; i++) {
				FieldUnit unit = my.units_[i];
				if(unit == null || !unit.IsExistFront() || unit.IsEscort()) continue;
				unit.acquireExp_ += exp;
			}
		}

		//-------------------------------------------------------------
		// 表示
		//-------------------------------------------------------------
		/// <summary>
		/// Lays out the battle viewports: the ones holding units are shown, stacked top to bottom
		/// (the acting side first) over the screen of GetViewScreen, each as wide as the screen;
		/// the others are hidden. Nothing changes while no viewport holds a unit.
		/// </summary>
		public void UpdateViewportPosition() {
			if(viewportList_ == null) return;
			int[] visible = GetHaveUnitViewportList();
			if(visible.Length == 0) return;

			int[] screen = GetViewScreen();
			int sx = screen[0];
			int sy = screen[1];
			int sw = screen[2];
			int sh = screen[3];
			int gw = AppData.ClampMin(view_.GetGameWidth(), 1);
			int gh = AppData.ClampMin(view_.GetGameHeight(), 1);
			for(int i=0; i<viewportList_.Length; i++) {
				viewportList_[i].visible_ = false;
			}
			for(int i=0; i<visible.Length; i++) {
				Viewport view = viewportList_[visible[i]];
				int y = sy + sh * i / visible.Length;
				int h = sy + sh * (i + 1) / visible.Length - y;
				view.SetViewportRect(sx, y, sw, h);
				view.viewRatio_[0] = sx * 100 / gw;
				view.viewRatio_[1] = y * 100 / gh;
				view.viewRatio_[2] = sw * 100 / gw;
				view.viewRatio_[3] = h * 100 / gh;
				view.visible_ = true;
			}
		}

		/// <summary>
		/// An aura in use ends with its unit: a pilot whose unit is no longer at the front stops
		/// using it (a type 2 aura otherwise lasts until the next state change, see ChangeState).
		/// </summary>
		public void UpdateAura() {
			if(groups_ == null) return;
			for(int i=0; i<groups_.Length; i++) {
				for(int j=0; j<groups_[i].unitList_.Size(); j++) {
					FieldUnit unit = (FieldUnit)groups_[i].unitList_.ElementAt(j);
					if(unit == null || unit.fighter_ == null) continue;
					Character pilot = unit.fighter_.pilot_;
					if(pilot == null || pilot.useAuraType_ == -1) continue;
					if(unit.IsExistFront()) continue;
					pilot.useAuraType_ = -1;
					pilot.useAuraLevel_ = -1;
					pilot.useAuraFrame_ = 0;
				}
			}
		}

		/// <summary>
		/// Shows text in the notice band from frame 0 (warn picks the warning band). It stays
		/// until the key skips it (see Key).
		/// </summary>
		public void SetNoticeMessage(string text, bool warn) {
			noticeText_ = text;
			noticeWarn_ = warn;
			noticeFrame_ = 0;
		}
	}
}
