namespace form {

using data;
using game.field;
using game;
using java.lang;
using java.util;
using kairo.unity.graph;
using kairo.unity.m3d4.util3d;
using kairo.unity.surface;
using kairo.unity.ui;
using main;

using Graphics = kairo.unity.ui.Graphics;

public partial class FieldForm : MyFormBase {
	/** エンカウントゲージの満タン(1回の移動で FieldGroup.GetEncountGaugeUp ずつ上がる) */
	private const int ENCOUNT_GAUGE_MAX = 100;
	/** レーダーの届くセル数 */
	private const int RADER_RANGE = 2;
	/** レーダーの更新間隔(フレーム) */
	private const int RADER_WAIT = 30;
	/** 1セルの移動にかかるフレーム数(移動 / 移動先選び) */
	private const int MOVE_FRAME_WALK = 8;
	private const int MOVE_FRAME_CURSOR = 3;
	/** 画面効果の長さ */
	private const int SCREEN_EFFECT_LENGTH = 10;
	/** 画面のフェード */
	private const int FADE_LENGTH = 10;
	/** カメラ移動を待つ上限 */
	private const int CAMERA_WAIT_MAX = 60;

	/** 探検中止の確認 */
	private const int DLGID_RETREAT = 8001;
	private const int DLGID_RESCUE = 8002;
	private const int DLGID_CARD_RESET = 8009;
	private const int DLGID_RECOVERY = 8010;

	/** タッチ: マップ(カメラを動かす)、移動方向の矢印、ユニット(決定)、通知(送る) */
	private const int TOUCH_FIELD = 50;
	private const int TOUCH_ARROW = 51;
	private const int TOUCH_UNIT = 52;
	private const int TOUCH_NOTICE = 53;

	private const int KEY_SELECT = 1048576;
	/** 方向 0..3 (AppData.DIRECT1 の番号) のキー */
	private static readonly int[] DIRECTION_KEYS = new int[]{131072, 262144, 524288, 65536};

	//==============================
	// フォーム
	//==============================
	/// <summary>
	/// Starts the field from apdat_.field_ (built by the departure, with the party in its
	/// myGroup_, or built here from the battle team). Coming back from a won battle
	/// (returnFromBattle_) the field is kept as it was: the enemy group of the chip fought on is
	/// gone and the script queue goes on after its battle step; a retreat ends it.
	/// </summary>
	public override bool Init() {
		base.Init();

		field_ = apdat_.field_;
		cmdBox_ = CommandBox.GetInstance();
		cmdBox_.Init(0);
		ResetViewSize();

		errFunc_ = 0;
		errLine_ = 0;
		SpecialButtonEnable = false;
		TouchCardReset = false;
		TouchRecovery = -1;
		touchDragCamera_ = false;
		touchCameraSpeed_.Set(0, 0, 0);
		touchCameraPoint_.RemoveAllElements();

		if (returnFromBattle_) {
			returnFromBattle_ = false;
			if (battleChip_ != null) {
				if (battleChip_.group_ != null) field_.groups_.RemoveElement(battleChip_.group_);
				battleChip_.group_ = null;
				battleChip_ = null;
			}
			SetStatusBox();
			MakeViewScreen();
			cmdBox_.SetMode(4);
			cmdBox_.SetActive(false);
			cmdBox_.SetVisible(false);
			fadeType_ = 2;
			fadeFrame_ = 0;
			SetCursor();
			camX_ = qCamX_;
			camY_ = qCamY_;
			SetStateSoftLabel();
			if (apdat_.frmBattle_.battleResult_ == BattleForm.BATTLERESULT_RETREAT) ChangeResult(RESULT_RETREAT);
			return true;
		}

		Util.Randomize(JSystem.CurrentTimeMillis());

		loopCounter_ = 0;
		frame_ = 0;
		result_ = -1;
		insertScriptIndex_ = -1;
		script_ = new Vector();
		eventBackupScript_ = null;
		eventChip_ = null;
		eventMode_ = 0;
		eventState_ = 0;
		succeedEvent_ = false;
		enterEventFin_ = false;
		advEventFin_ = false;
		passageTurn_ = false;
		battleChip_ = null;
		card_ = null;
		moveRoute_ = new Vector();
		moveBeginPosition_ = null;
		moveTargetPosition_ = null;
		moveDirection_ = null;
		otherTeams_.Clear();

		diceObject_ = new float[DICE_END];
		diceState_ = DICESTATE_FIN;
		diceNumber_ = 0;
		eventDiceTable_ = null;
		eventTargetGauge_ = null;

		noticeText_ = null;
		noticeData_ = null;
		noticeFrame_ = 0;
		resultFrame_ = 0;
		resultFireworks_ = new Vector();
		screenEffectType_ = -1;
		screenEffectFrame_ = 0;

		encountGauge_ = 0;
		encountNum_ = 0;
		encountUp_ = false;
		encountGaugeUpValue_ = 0;

		raderObjects_ = new Vector();
		raderWait_ = 0;
		rader_ = RADER_RANGE;
		raderChips_ = new FieldChip[0];
		raderNoticeNum_ = 0;
		raderNoticeFrame_ = 0;
		raderNoticeDist_ = 0;

		apdat_.ClearEffect3D();
		apdat_.ClearEffectObjects();

		// パーティ
		if (field_.myGroup_ == null) {
			FieldGroup group = new FieldGroup();
			group.Init(field_, null, FieldUnit.TYPE_MEMBER);
			group.area_ = 2;
			for (int ii = 0; ii < apdat_.battleTeam_.Length && ii < group.units_.Length; ii++) {
				Character chara = apdat_.battleTeam_[ii];
				if (chara == null || chara.plane_ == null) continue;
				Fighter fighter = new Fighter();
				fighter.Init(2, chara.plane_, 1, chara, 0, 100, 100, false, 0);
				fighter.SetShapeParts();
				fighter.SetPosition(0f, 0f, 3000f);
				FieldUnit unit = new FieldUnit();
				unit.Init(0, fighter);
				group.SetFrontUnit(unit, ii);
				unit.Ready();
			}
			field_.myGroup_ = group;
		}
		myGroup_ = field_.myGroup_;
		for (int ii = 0; ii < myGroup_.units_.Length; ii++) {
			FieldUnit u = myGroup_.units_[ii];
			if (u != null) u.InitFukidashi();
		}
		unit_ = myGroup_.GetLeader();
		SetStatusBox();
		MakeViewScreen();

		// スタートの1画面手前から入ってくる
		int[] point = game.field.Field.GetCellCenter(field_.startPoint_[0], field_.startPoint_[1]);
		unitX_ = point[0] - VIEW_W;
		unitY_ = point[1];
		unitH_ = 0;
		unitDir_ = 1;
		unitVisible_ = true;
		SetCursor();
		camX_ = qCamX_;
		camY_ = qCamY_;

		cmdBox_.SetMode(2);
		cmdBox_.SetActive(false);
		cmdBox_.SetVisible(true);

		fadeType_ = 2;
		fadeFrame_ = 0;
		fadeState_ = -1;

		ChangeState(STATE_START);
		return true;
	}

	// Status boxes show the party's front slots in order; the others are empty.
	private void SetStatusBox() {
		for (int ii = 0; ii < apdat_.statusBox_.Length; ii++) {
			if (apdat_.statusBox_[ii] == null) apdat_.statusBox_[ii] = new StatusBox(ii);
			FieldUnit unit = ii < myGroup_.units_.Length ? myGroup_.units_[ii] : null;
			apdat_.statusBox_[ii].SetUnit(unit);
		}
	}

	// The viewport the field's effects are put in (the map area of the screen).
	private void MakeViewScreen() {
		viewScreen_ = new Viewport(field_);
		viewScreen_.Init(null, 0, 0, 100, 100, false, 0, 0, 0, 0, true);
		viewScreen_.SetViewportRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
	}

	// The map area: between the status boxes at the top and the command box at the bottom.
	private void ResetViewSize() {
		VIEW_W = view_.GetGameWidth() - VIEW_X;
		VIEW_H = view_.GetGameHeight() - CMDBOX_HEIGHT - VIEW_Y;
	}

	public override bool Update() {
		base.Update();

		errFunc_ = 1;
		errLine_ = 0;
		SpecialButtonEnable = false;

		try {
			ResetViewSize();
			UpdateDialog();

			if (fadeType_ != -1) {
				fadeFrame_++;
				if (fadeFrame_ > FADE_LENGTH) fadeType_ = -1;
			}

			// Steps run only while the field is on top: the forms it pushes (dialogs, events) hold it.
			if (apdat_.IsTopForm(this)) _update(0);

			SetStateSoftLabel();
		}
		finally {
			// Touch flags are for one frame, even if the update throws.
			TouchCardReset = false;
			TouchRecovery = -1;
			errFunc_ = -1;
		}
		return true;
	}

	public void ExternalUpdate() {
		// Like BattleForm.ExternalUpdate: one step without the dialog and top-form checks.
		__update(1);
	}

	private bool _update(int frameCount) {
		if (dialog_ != null) return true;
		if (frameCount > 0 && formMan_.GetTopForm() != this) return false;
		if (formMan_.GetCurrentForm() != this) return true;

		bool ret = __update(frameCount);

		// 画面効果・カメラ・レーダー通知
		if (screenEffectType_ != -1) {
			screenEffectFrame_++;
			if (screenEffectFrame_ >= SCREEN_EFFECT_LENGTH) screenEffectType_ = -1;
		}
		if (raderNoticeNum_ > 0) raderNoticeFrame_++;
		UpdateCamera();
		return ret;
	}

	// A dialog opened from the field is handled once it has closed.
	private void UpdateDialog() {
		SubForm dialog = dialog_;
		if (dialog == null || dialog.IsAlive()) return;
		dialog_ = null;

		// スキル・道具
		if (dialog.type_ == 51 || dialog.type_ == 52 || dialog.type_ == 155) {
			if (dialog.result_ != -1 && dialog.skill_ != null) {
				FieldUnit from = dialog.fighter_ != null ? dialog.fighter_.unit_ : null;
				// A used inventory slot loses one stock and is cleared.
				if (dialog.type_ == 155 && dialog.itemData_ != null && apdat_.advInventory_[dialog.result_] != null) {
					apdat_.SubStockItem(apdat_.advInventory_[dialog.result_].id_, 1L);
					apdat_.advInventory_[dialog.result_] = null;
				}
				ExecuteSkill(from, dialog.skill_, dialog.parts_, dialog.battleTarget_, dialog.itemData_);
			}
			return;
		}

		if (dialog.dialogId_ == DLGID_RETREAT) {
			if (dialog.result_ == 0) ChangeResult(RESULT_RETREAT);
		}
		else if (dialog.dialogId_ == DLGID_RESCUE) {
			// 救助して退却する。しないときはイベントを終える
			if (dialog.result_ == 0) ChangeResult(RESULT_RESCUE);
			else AddScriptEventMode(EVENTMODE_FINISH);
		}
		else if (dialog.dialogId_ == DLGID_CARD_RESET && dialog.result_ == 0) {
			main.Counter.CountUp(main.Counter.Type.CardReset, dialog.value1_);
			apdat_.SubMedal(dialog.value1_, 4, new int[0]);
			cmdBox_.AddScriptCardReset();
			cmdBox_.AddScriptActive(true);
		}
		else if (dialog.dialogId_ == DLGID_RECOVERY && dialog.result_ == 0) {
			main.Counter.CountUp(main.Counter.Type.Recovery, dialog.value1_);
			apdat_.SubMedal(dialog.value1_, 4, new int[0]);
			int index = dialog.value2_;
			StatusBox statusBox = apdat_.statusBox_[index];
			statusBox.Effect(1, null);
			apdat_.PlaySe(41);
			myGroup_.units_[index].Recovery();
			statusBox.status_[0] = 0;
		}
	}

	public override bool Resume() {
		base.Resume();
		return true;
	}

	/// <summary>
	/// The field stays as it is when another form takes the screen (a battle); Dispose frees
	/// it once the sortie is over.
	/// </summary>
	public override bool Finish() {
		base.Finish();
		touchDragCamera_ = false;
		return true;
	}

	public void Dispose() {
		if (offField_ != null) offField_.Dispose();
		offField_ = null;
		if (offscreen_ != null) offscreen_.Dispose();
		offscreen_ = null;
		if (imgScreenEffect_ != null) imgScreenEffect_.Dispose();
		imgScreenEffect_ = null;

		if (script_ != null) script_.RemoveAllElements();
		eventBackupScript_ = null;
		eventChip_ = null;
		battleChip_ = null;
		field_ = null;
		myGroup_ = null;
		unit_ = null;
		activeUnit_ = null;
		card_ = null;
		cmdBox_ = null;
		viewScreen_ = null;
		menu_ = null;
		otherTeams_.Clear();
		if (raderObjects_ != null) raderObjects_.RemoveAllElements();
		raderChips_ = null;
		if (resultFireworks_ != null) resultFireworks_.RemoveAllElements();
		if (moveRoute_ != null) moveRoute_.RemoveAllElements();
		noticeText_ = null;
		noticeData_ = null;
		distMap_ = null;
		routeMap_ = null;
	}

	//==============================
	// 状態
	//==============================
	public void ChangeState(int state) {
		if (state == STATE_RESULT) {
			resultFrame_ = 0;
			resultFireworks_ = new Vector();
		}
		state_ = state;
		frame_ = 0;
		SetStateSoftLabel(state);
	}

	public void SetStateSoftLabel() {
		SetStateSoftLabel(state_);
	}

	public void SetStateSoftLabel(int state) {
		if (fadeType_ == 1) return;
		int[] softLabel = softLabels_[state];
		int left = softLabel[0];
		int right = softLabel[1];
		// Once the field is decided, or while the command box is not touchable, the labels are
		// blank; in the command state the command box decides them.
		if (result_ != -1) {
			left = right = 0;
		}
		else if (!IsCmdBoxEnable()) {
			left = right = 0;
		}
		else if (state == STATE_COMMAND) {
			int[] cmdSoftLabel = cmdBox_.GetSoftLabel(left, right);
			left = cmdSoftLabel[0];
			right = cmdSoftLabel[1];
		}
		SetSoftLabel(left, right, -1, -1);
	}

	/// <summary>
	/// Ends the field with result (RESULT_*): the queued steps are dropped and the result state
	/// shows it.
	/// </summary>
	public void ChangeResult(int result) {
		result_ = result;
		if (script_ != null) script_.RemoveAllElements();
		eventBackupScript_ = null;
		if (cmdBox_ != null) cmdBox_.SetActive(false);
		ChangeState(STATE_RESULT);
	}

	/// <summary>
	/// Leaves the field for the game form. The sortie's outcome is left for it in save int 29:
	/// 1 when the goal was reached, 0 otherwise.
	/// </summary>
	public bool ReturnToGameForm() {
		apdat_.save_.ints[29] = result_ == RESULT_GOAL ? 1 : 0;
		return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
	}

	/// <summary>
	/// Moves the event on to mode (EVENTMODE_*). The event dice makes its table and the judge
	/// dice starts a roll; the timing mode makes the gauge of the face rolled.
	/// </summary>
	public void ChangeEventMode(int mode) {
		eventMode_ = mode;
		eventState_ = 0;
		frame_ = 0;
		if (mode == EVENTMODE_EVENT_DICE) {
			eventDiceTable_ = MakeEventDiceTable(eventChip_.GetEventId());
			InitDice();
		}
		else if (mode == EVENTMODE_JUDGE_DICE) {
			InitDice();
		}
		else if (mode == EVENTMODE_TARGET) {
			eventTargetGauge_ = MakeEventTargetGauge(apdat_.randomEventData_[eventDiceTable_[diceNumber_][0]]);
			eventTarget_ = 0;
		}
		else if (mode == EVENTMODE_FINISH) {
			enterEventFin_ = true;
		}
	}

	/// <summary>
	/// The six faces of the event dice, {random event, value, point bonus}: a random event per
	/// face, out of those a dice cell gives (cell 5 only good ones, cell 6 only bad ones, cell 4
	/// any; 50, the message of a dodge, is no face). A unit gains or loses the stage level times
	/// 10 AP; a good event without timing also gives points.
	/// </summary>
	private int[][] MakeEventDiceTable(int eventId) {
		Vector events = new Vector();
		for (int ii = 0; ii < apdat_.randomEventData_.Length; ii++) {
			RandomEventData data = apdat_.randomEventData_[ii];
			if (data == null || data.id_ == 50) continue;
			bool good = data.Check(RandomEventData.FLAG_BENEFIT);
			if (eventId == 5 && !good || eventId == 6 && good) continue;
			events.AddElement(data);
		}
		int[][] table = new int[6][];
		for (int ii = 0; ii < table.Length; ii++) {
			RandomEventData data = (RandomEventData)events.ElementAt(Util.Random(events.Size()));
			bool bonus = data.Check(RandomEventData.FLAG_BENEFIT) && !data.Check(RandomEventData.FLAG_TIMING);
			table[ii] = new int[]{data.id_, field_.stage_.GetLevel() * 10, bonus ? 1 : 0};
		}
		return table;
	}

	/// <summary>
	/// The timing gauge: the number of front units a timing event reaches, slot by slot. The
	/// key in the middle slot is best: a good event reaches all, an attack none; one slot
	/// further out is one unit fewer (or more).
	/// </summary>
	private int[] MakeEventTargetGauge(RandomEventData data) {
		int units = 0;
		for (int ii = 0; ii < myGroup_.units_.Length; ii++) {
			if (myGroup_.units_[ii] != null && myGroup_.units_[ii].IsExistFront()) units++;
		}
		int[] gauge = new int[units * 2 + 1];
		for (int ii = 0; ii < gauge.Length; ii++) {
			int away = JMath.Abs(ii - units);
			gauge[ii] = data.Check(RandomEventData.FLAG_BENEFIT) ? units - away : away;
		}
		return gauge;
	}

	bool IsCmdBoxEnable() {
		// While a notice is shown, the command box is never touchable.
		if (noticeText_ != null) return false;
		// Choosing a card (or calling off the move it chose) needs the command or move state with
		// nothing queued and the field not decided.
		if (cmdBox_ != null && cmdBox_.IsCardMode()) {
			return (script_ == null || script_.Size() == 0) && (state_ == STATE_COMMAND || state_ == STATE_MOVE_SELECT) && result_ == -1;
		}
		return true;
	}

	//==============================
	// 操作
	//==============================
	public bool Key() {
		long t = JSystem.CurrentTimeMillis();
		// A long pause or a backwards clock gives 1000 or 0.
		diffKeyTime_ = AppData.Clamp(t - lastKeyTime_, 0, 1000);
		lastKeyTime_ = t;

		// The notice stops at frame 19; from frame 5 the key lets it go.
		if (noticeText_ != null) {
			if (5 <= noticeFrame_ && noticeFrame_ <= 19 && canvas_.CheckKeyPulse(KEY_SELECT)) {
				noticeFrame_ = 19 + 1;
			}
			return true;
		}

		if (state_ == STATE_EVENT && script_.Size() == 0) {
			// さいころを振る
			if ((eventMode_ == EVENTMODE_EVENT_DICE || eventMode_ == EVENTMODE_JUDGE_DICE) && diceState_ == DICESTATE_KEY) {
				if (canvas_.CheckKeyPulse(KEY_SELECT)) RollDice();
			}
			// タイミング
			else if (eventMode_ == EVENTMODE_TARGET && eventState_ == 1 && eventTargetOnKeyTime_ == -1) {
				if (canvas_.CheckKeyPulse(KEY_SELECT)) eventTargetOnKeyTime_ = JSystem.CurrentTimeMillis();
			}
			return true;
		}

		// Not in the frame the command state began (frame_ 0): the key that called off a move
		// would also press the label that took its place.
		if (state_ == STATE_COMMAND && frame_ > 0 && script_.Size() == 0 && IsCmdBoxEnable() && Active()) {
			// The labels are those of softLabels_[STATE_COMMAND]: the party, and leaving the field.
			if (apdat_.IsPushSoftLabel(softLabels_[STATE_COMMAND][0])) {
				SubForm f = new SubForm(SubForm.TYPE_FIGHTER_STATUS);
				f.unit_ = myGroup_.GetLeader();
				return Push(f);
			}
			if (apdat_.IsPushSoftLabel(softLabels_[STATE_COMMAND][1])) {
				if (field_.quest_ != null) {
					dialog_ = SubForm.MakeDialog(LT("依頼失敗になりますが、\nよろしいですか？"), LT("はい\tいいえ"));
				}
				else {
					dialog_ = SubForm.MakeDialog(LT("fieldform text 1"), LT("はい\tいいえ"));
				}
				dialog_.dialogId_ = DLGID_RETREAT;
				return Push(dialog_);
			}
		}
		return true;
	}

	public override bool OnTouchEvent(TouchEvent e) {
		// A visible, active command box takes the touch first.
		if (cmdBox_ != null && cmdBox_.IsActive() && cmdBox_.IsVisible() && !cmdBox_.OnTouchEvent(e)) return false;

		if (e.component.id == TOUCH_FIELD) {
			OnTouchCamera(e);
			return false;
		}
		return true;
	}

	public override int GetTouchValue(int type, int index) {
		if (cmdBox_ != null && cmdBox_.IsActive() && cmdBox_.IsVisible()) {
			int value = cmdBox_.GetTouchValue(type, index);
			if (value != int.MinValue) return value;
		}
		return base.GetTouchValue(type, index);
	}

	public override void SetTouchValue(int type, int value) {
		if (cmdBox_ != null && cmdBox_.IsActive() && cmdBox_.IsVisible()) {
			if (cmdBox_.SetTouchValue(type, value)) return;
		}
		base.SetTouchValue(type, value);
	}

	// Dragging the map moves the camera; letting go leaves it coasting (inertialCameraMove).
	private void OnTouchCamera(TouchEvent e) {
		switch (e.type) {
			case 0: {
				touchCameraPoint_.RemoveAllElements();
				touchCameraSpeed_.Set(0, 0, 0);
				touchDragCamera_ = true;
				cameraLock_ = true;
				cameraDownX_ = e.x;
				cameraDownY_ = e.y;
				break;
			}
			case 8: {
				// A drag starts only after the finger has moved 4 pixels.
				if (cameraLock_ && JMath.Abs(cameraDownX_ - e.x) < 4 && JMath.Abs(cameraDownY_ - e.y) < 4) break;
				cameraLock_ = false;
				if (touchDragCamera_) SetCameraPosition(camX_ - e.dx, camY_ - e.dy);

				int[] p = null;
				if (touchCameraPoint_.Size() < 5) {
					p = new int[]{e.dx, e.dy};
				}
				else {
					p = (int[])touchCameraPoint_.LastElement();
					p[0] = e.dx;
					p[1] = e.dy;
					touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
				}
				touchCameraPoint_.InsertElementAt(p, 0);
				break;
			}
			case 1: {
				if (touchCameraPoint_.Size() > 0 && touchDragCamera_) {
					int[] f = (int[])touchCameraPoint_.FirstElement();
					touchCameraSpeed_.Set(-f[0], 0, -f[1]);
					touchCameraDecimal_.Set(0, 0, 0);
					touchCameraDelay_ = 0;
				}
				touchDragCamera_ = false;
				break;
			}
		}
	}

	/// <summary>
	/// The camera coasts on after a drag: the speed is divided by 1.75 each frame and stops
	/// below 0.5; only whole pixels move it, the fraction is kept for later frames.
	/// </summary>
	private void inertialCameraMove() {
		if (touchDragCamera_) return;
		if (touchCameraSpeed_.GetX() == 0f && touchCameraSpeed_.GetZ() == 0f) return;
		if (touchCameraDelay_ > 0) {
			touchCameraDelay_--;
			return;
		}
		float num = 1.75f;
		touchCameraDecimal_.Add(touchCameraSpeed_);
		touchCameraSpeed_.Set(touchCameraSpeed_.GetX() / num, touchCameraSpeed_.GetY() / num, touchCameraSpeed_.GetZ() / num);
		if (JMath.Abs(touchCameraSpeed_.GetX()) < 0.5f) touchCameraSpeed_.SetX(0f);
		if (JMath.Abs(touchCameraSpeed_.GetZ()) < 0.5f) touchCameraSpeed_.SetZ(0f);
		int x = (int)touchCameraDecimal_.GetX();
		int y = (int)touchCameraDecimal_.GetZ();
		touchCameraDecimal_.Add(-x, 0f, -y);
		SetCameraPosition(camX_ + x, camY_ + y);
	}

	// The camera is put at once and stays there (the map is kept within half a view of it).
	private void SetCameraPosition(int x, int y) {
		int[] size = GetMapSize();
		camX_ = qCamX_ = AppData.Clamp(x, -VIEW_W / 2, AppData.ClampMin(size[0] - VIEW_W / 2, -VIEW_W / 2));
		camY_ = qCamY_ = AppData.Clamp(y, -VIEW_H / 2, AppData.ClampMin(size[1] - VIEW_H / 2, -VIEW_H / 2));
	}

	private int[] GetMapSize() {
		int h = field_.mapchips_.Length;
		int w = h > 0 ? field_.mapchips_[0].Length : 0;
		return new int[]{w * game.field.Field.CHIP_W, h * game.field.Field.CHIP_H};
	}

	/// <summary>
	/// The camera aims at the unit: the view's top left in map pixels is taken so the unit is
	/// in the middle. The camera then eases there (UpdateCamera).
	/// </summary>
	public void SetCursor() {
		qCamX_ = unitX_ - VIEW_W / 2;
		qCamY_ = unitY_ - VIEW_H / 2;
	}

	// The camera closes a third of the gap each frame, 1 to 16 pixels.
	private void UpdateCamera() {
		if (touchDragCamera_) return;
		int dx = qCamX_ - camX_;
		int dy = qCamY_ - camY_;
		if (dx != 0) camX_ += AppData.Clamp(JMath.Abs(dx) / 3, 1, 16) * (dx > 0 ? 1 : -1);
		if (dy != 0) camY_ += AppData.Clamp(JMath.Abs(dy) / 3, 1, 16) * (dy > 0 ? 1 : -1);
	}

	/// <summary>
	/// The shared two-element buffer {x, y}: the view's top left in map pixels.
	/// </summary>
	public int[] GetCameraPosition() {
		getCameraPosition_result[0] = camX_;
		getCameraPosition_result[1] = camY_;
		return getCameraPosition_result;
	}

	/// <summary>
	/// Puts the unit at x, y (map pixels). With camera the camera is put on it at once;
	/// otherwise it eases there.
	/// </summary>
	public void SetUnitPosition(int x, int y, bool camera) {
		unitX_ = x;
		unitY_ = y;
		SetCursor();
		if (camera) {
			camX_ = qCamX_;
			camY_ = qCamY_;
		}
	}

	/// <summary>
	/// Starts choosing where to move with card: up to card.value_ cells from here. The start
	/// {x, y, cell x, cell y, direction} is kept to come back to on cancel and to walk from.
	/// </summary>
	public void MoveSelectMode(Card card, SkillData skill) {
		// A move given by a field skill (no card) goes as far as the highest card.
		card_ = card;
		moveDist_ = card == null ? Card.VALUEMAX : card.value_;
		moveRoute_.RemoveAllElements();
		int[] xy = game.field.Field.GetCellLocation(unitX_, unitY_);
		moveBeginPosition_ = new int[]{unitX_, unitY_, xy[0], xy[1], unitDir_};
		moveTargetPosition_ = null;
		cmdBox_.AddScriptVisible(false);
		// The camera comes back to the unit first; this also holds the key that picked the card
		// from confirming a move at once.
		AddScriptCamera(unitX_, unitY_, MOVE_FRAME_CURSOR);
		ChangeState(STATE_MOVE_SELECT);
	}

	//==============================
	// スキル
	//==============================
	/// <summary>
	/// Uses skill (or the item) out of battle, like a skill step of the battle at once: the
	/// user pays its fuel and use, and each target (target's units, else the user) takes the
	/// effects; the messages go to the command box through the script queue.
	/// </summary>
	public void ExecuteSkill(FieldUnit from, SkillData skill, Parts parts, BattleTarget target, ItemData item) {
		AddScriptCommandBox(4, 1, 1);

		int level = 1;
		Character pilot = from != null ? from.fighter_.pilot_ : null;
		if (pilot != null) level = pilot.skillLevel_[skill.id_];
		string name = item != null ? item.name_ : skill.name_;

		if (from != null) {
			if (item == null && skill.fuels_.Length > 0 && skill.fuels_[0] > 0) {
				from.fighter_.SubStatus(1, from.fighter_.GetFuelConsumeSkill(skill));
			}
			if (from.skillUseNum_[skill.id_] > 0) from.skillUseNum_[skill.id_]--;
			AddScriptMessage(LT("<0>は<co=0,0,255><1></co>を使った", from.GetName() + "\t" + name));
			for (int ii = 0; ii < skill.textUse_.Length; ii++) {
				AddScriptMessage(LT(skill.textUse_[ii], from.GetNameP()));
			}
		}
		if (skill.seUser_ != -1) AddScriptSe(skill.seUser_);

		Vector units = new Vector();
		if (target != null) {
			for (int ii = 0; ii < target.units_.Size(); ii++) units.AddElement(target.units_.ElementAt(ii));
		}
		else if (from != null) {
			units.AddElement(from);
		}

		for (int ii = 0; ii < units.Size(); ii++) {
			FieldUnit unit = (FieldUnit)units.ElementAt(ii);
			int[][] effects = unit.fighter_.ExecuteSkill(from, 2, skill, level, -1, false, item);
			if (effects == null) continue;
			if (effects.Length == 0) {
				AddScriptMessage(LT("<co=0,112,192><0></co>には効果が無かった", unit.GetNameP()));
				continue;
			}
			if (skill.seTarget_ != -1) AddScriptSe(skill.seTarget_);
			for (int jj = 0; jj < skill.textUsePotence_.Length; jj++) {
				AddScriptMessage(LT(skill.textUsePotence_[jj], unit.GetNameP()));
			}
			for (int jj = 0; jj < effects.Length; jj++) {
				int[] effect = effects[jj];
				if ((effect[0] == Fighter.EFFECT_AP || effect[0] == Fighter.EFFECT_FP) && effect[1] != 0) {
					string st = null;
					if (effect[0] == Fighter.EFFECT_AP) {
						if (effect[1] > 0) st = LT("<co=0,112,192><0></co>のAPが回復!! <co=0,112,192>+<1></co>", unit.GetNameP() + "\t" + effect[1]);
						else st = LT("<co=0,112,192><0></co>のAPが減少!! <co=255,0,0>-<1></co>", unit.GetNameP() + "\t" + JMath.Abs(effect[1]));
					}
					else {
						if (effect[1] > 0) st = LT("<co=0,112,192><0></co>のFPが回復!! <co=0,112,192>+<1></co>", unit.GetNameP() + "\t" + effect[1]);
						else st = LT("<co=0,112,192><0></co>のFPが減少!! <co=255,0,0>-<1></co>", unit.GetNameP() + "\t" + JMath.Abs(effect[1]));
					}
					AddScriptMessage(st);
				}
				else if (effect[0] == Fighter.EFFECT_ENCHANT) {
					Fighter.Enchant enchant = unit.fighter_.AddEnchant(from != null ? from.fighter_ : null, effect[1], effect[2], -1, item);
					if (enchant != null) {
						for (int kk = 0; kk < skill.textEnchant_.Length; kk++) {
							AddScriptMessage(LT(skill.textEnchant_[kk], unit.GetNameP()));
						}
					}
				}
				else if (effect[0] == Fighter.EFFECT_LOST_ENCHANT) {
					SkillData lost = apdat_.skillData_[effect[1]];
					for (int kk = 0; kk < lost.textEnchantLost_.Length; kk++) {
						AddScriptMessage(LT(lost.textEnchantLost_[kk], unit.GetNameP() + "\t" + name));
					}
				}
				else if (effect[0] == Fighter.EFFECT_REFILL_ARMS) {
					AddScriptMessage(LT("<co=0,112,192><0></co>の兵器を補充!!", unit.GetNameP()));
				}
				else if (effect[0] == Fighter.EFFECT_REFILL_GUN) {
					AddScriptMessage(LT("<co=0,112,192><0></co>の機銃を補充!!", unit.GetNameP()));
				}
			}
			StatusBox box = unit.GetStatusBox();
			if (box != null && skill.statusBoxType_ != -1) box.Effect(skill.statusBoxType_, skill, skill.statusBoxEffect_);
		}
		AddScriptMessageWait();
	}

	//==============================
	// レーダー
	//==============================
	public int GetRaderSpeed() {
		return RADER_WAIT;
	}

	/// <summary>
	/// Marks the hidden cells within rader_ cells of the unit that hold an event or enemies:
	/// raderObjects_ keeps {cell x, cell y, kind (0 event, 1 enemies), distance, age} for each;
	/// cells seen or emptied since are dropped. Newly found ones are counted in raderNoticeNum_.
	/// </summary>
	public void UpdateRader() {
		if (field_ == null || rader_ <= 0) return;
		int[] xy = game.field.Field.GetCellLocation(unitX_, unitY_);
		Vector found = new Vector();
		int newCount = 0;
		int nearest = int.MaxValue;
		for (int ii = 0; ii < field_.cellList_.Length; ii++) {
			FieldChip chip = field_.cellList_[ii];
			bool enemy = chip.group_ != null;
			if (!enemy && chip.GetEventId() <= FieldChip.EVENT_START) continue;
			if (chip.blind_ < FieldChip.BLIND_HIDDEN) continue;
			// Cells are two chips apart.
			int dist = (JMath.Abs(chip.xi_ - xy[0]) + JMath.Abs(chip.yi_ - xy[1])) / 2;
			if (dist > rader_) continue;

			int[] obj = null;
			for (int jj = 0; jj < raderObjects_.Size(); jj++) {
				int[] o = (int[])raderObjects_.ElementAt(jj);
				if (o[0] == chip.xi_ && o[1] == chip.yi_) {
					obj = o;
					break;
				}
			}
			if (obj == null) {
				obj = new int[]{chip.xi_, chip.yi_, 0, 0, 0};
				raderObjects_.AddElement(obj);
				newCount++;
			}
			obj[2] = enemy ? 1 : 0;
			obj[3] = dist;
			found.AddElement(chip);
			nearest = System.Math.Min(nearest, dist);
		}
		for (int ii = raderObjects_.Size() - 1; ii >= 0; ii--) {
			int[] o = (int[])raderObjects_.ElementAt(ii);
			bool keep = false;
			for (int jj = 0; jj < found.Size(); jj++) {
				FieldChip chip = (FieldChip)found.ElementAt(jj);
				if (chip.xi_ == o[0] && chip.yi_ == o[1]) keep = true;
			}
			if (!keep) raderObjects_.RemoveElementAt(ii);
		}
		raderChips_ = new FieldChip[found.Size()];
		for (int ii = 0; ii < raderChips_.Length; ii++) raderChips_[ii] = (FieldChip)found.ElementAt(ii);
		if (newCount > 0) {
			raderNoticeNum_ = newCount;
			raderNoticeFrame_ = 0;
			raderNoticeDist_ = nearest;
		}
	}

	//==============================
	// さいころ
	//==============================
	private void InitDice() {
		diceState_ = DICESTATE_KEY;
		diceNumber_ = 0;
		diceFrame_ = 0;
		diceBound_ = 0;
		diceRolling_ = 0;
		diceRevise_ = 0;
		diceObject_[DICE_X] = VIEW_X + VIEW_W / 2;
		diceObject_[DICE_Y] = VIEW_Y + VIEW_H / 2;
		diceObject_[DICE_H] = 0;
		diceObject_[DICE_VX] = 0;
		diceObject_[DICE_VY] = 0;
		diceObject_[DICE_VH] = 0;
	}

	// Throws the die from the left of the view.
	private void RollDice() {
		diceState_ = DICESTATE_ROLL;
		diceFrame_ = 0;
		diceBound_ = 0;
		diceRolling_ = 0;
		diceObject_[DICE_X] = VIEW_X + VIEW_W / 2 - 50;
		diceObject_[DICE_Y] = VIEW_Y + VIEW_H / 2;
		diceObject_[DICE_H] = 40;
		diceObject_[DICE_VX] = 4 + Util.Random(3);
		diceObject_[DICE_VY] = 0;
		diceObject_[DICE_VH] = 3;
	}

	/// <summary>
	/// The die: waits for the key (DICESTATE_KEY), rolls and bounces (ROLL), settles on its
	/// face (WAIT), then shows it (FIN, diceFrame_ counting). For the judge dice a failed face
	/// with picking left is rolled again (PICK). diceNumber_ is the face minus one.
	/// </summary>
	public void UpdateDice() {
		if (diceState_ == DICESTATE_ROLL) {
			diceRolling_++;
			diceObject_[DICE_X] += diceObject_[DICE_VX];
			diceObject_[DICE_Y] += diceObject_[DICE_VY];
			diceObject_[DICE_H] += diceObject_[DICE_VH];
			diceObject_[DICE_VH] -= 1f;
			if (diceObject_[DICE_H] <= 0) {
				diceObject_[DICE_H] = 0;
				diceObject_[DICE_VH] = -diceObject_[DICE_VH] / 2f;
				diceObject_[DICE_VX] *= 0.7f;
				diceBound_++;
			}
			if (diceRolling_ % 2 == 0) diceNumber_ = Util.Random(6);
			if (diceBound_ >= 3 && diceObject_[DICE_VH] < 1.5f) {
				diceObject_[DICE_H] = 0;
				diceObject_[DICE_VX] = 0;
				diceObject_[DICE_VH] = 0;
				diceState_ = DICESTATE_WAIT;
				diceFrame_ = 0;
			}
		}
		else if (diceState_ == DICESTATE_WAIT) {
			diceFrame_++;
			if (diceFrame_ == 1) {
				diceNumber_ = AppData.Clamp(Util.Random(6) + diceRevise_, 0, 5);
				if (eventMode_ == EVENTMODE_JUDGE_DICE) {
					if (judgeDiceForceSuccess_) diceNumber_ = AppData.ClampMin(diceNumber_, judgeDiceTerms_ - 1);
					if (diceNumber_ + 1 < judgeDiceTerms_ && judgeDicePicking_ > 0) {
						diceState_ = DICESTATE_PICK;
						diceFrame_ = 0;
						return;
					}
				}
			}
			if (diceFrame_ >= 10) {
				diceState_ = DICESTATE_FIN;
				diceFrame_ = 0;
			}
		}
		else if (diceState_ == DICESTATE_PICK) {
			diceFrame_++;
			if (diceFrame_ >= 10) {
				judgeDicePicking_--;
				RollDice();
			}
		}
		else if (diceState_ == DICESTATE_FIN) {
			diceFrame_++;
		}
	}

	//==============================
	// スクリプト
	//==============================
	// While a step runs, the steps it queues go right after it (insertScriptIndex_ 1).
	private void AddScript(int[] status, object[] args) {
		object[] entry = new object[]{status, args};
		if (insertScriptIndex_ >= 0) {
			int index = AppData.ClampMax(insertScriptIndex_, script_.Size());
			script_.InsertElementAt(entry, index);
			insertScriptIndex_ = index + 1;
			return;
		}
		script_.AddElement(entry);
	}

	public void AddScriptWait(int frame) {
		AddScript(new int[]{SCR_WAIT, 0, frame}, null);
	}

	// A walk (walk) goes frame frames (-1: MOVE_FRAME_WALK) and turns the unit; otherwise the
	// unit only shows where the move would go.
	public void AddScriptMove(int x, int y, bool walk) {
		AddScriptMove(x, y, -1, walk);
	}

	// status: [2],[3] to, [4] frames, [5] walk, [6],[7] from.
	public void AddScriptMove(int x, int y, int frame, bool walk) {
		AddScript(new int[]{SCR_MOVE, 0, x, y, frame, walk ? 1 : 0, 0, 0}, null);
	}

	// Without frames the camera eases to the point at its own pace.
	public void AddScriptCamera(int x, int y) {
		AddScriptCamera(x, y, -1);
	}

	// status: [2],[3] the point to centre, [4] frames, [5],[6] from.
	public void AddScriptCamera(int x, int y, int frame) {
		AddScript(new int[]{SCR_CAMERA, 0, x, y, frame, 0, 0}, null);
	}

	// The event of the cell the unit stands on.
	public void AddScriptEvent() {
		AddScript(new int[]{SCR_EVENT, 0}, null);
	}

	public void AddScriptEventSurprise() {
		AddScript(new int[]{SCR_EVENTSURPRISE, 0}, null);
	}

	public void AddScriptEventMode(int mode) {
		AddScript(new int[]{SCR_EVENTMODE, 0, mode}, null);
	}

	public void AddScriptGoal() {
		AddScript(new int[]{SCR_GOAL, 0}, null);
	}

	public void AddScriptLanding() {
		AddScript(new int[]{SCR_LANDING, 0}, null);
	}

	public void AddScriptMessage(string text) {
		AddScriptMessage(text, 0);
	}

	public void AddScriptMessage(string text, int option) {
		AddScript(new int[]{SCR_MESSAGE, 0, option}, new object[]{text});
	}

	public void AddScriptMessageWait() {
		AddScript(new int[]{SCR_MSGWAIT, 0, -1}, null);
	}

	public void AddScriptMessagePush() {
		AddScript(new int[]{SCR_MSGPUSH, 0}, null);
	}

	public void AddScriptSe(int se) {
		AddScript(new int[]{SCR_SE, 0, se}, null);
	}

	public void AddScriptNotice(string text, bool warn) {
		AddScriptNotice(text, warn, -1);
	}

	// se is played with the notice (-1: none).
	public void AddScriptNotice(string text, bool warn, int se) {
		AddScript(new int[]{SCR_NOTICE, 0, warn ? 1 : 0, se}, new object[]{text});
	}

	// -1 leaves that setting of the command box as it is.
	public void AddScriptCommandBox(int mode, int active, int visible) {
		AddScript(new int[]{SCR_COMMAND_BOX, 0, mode, active, visible}, null);
	}

	public void AddScriptGetItem(DataPack item, int num, FieldChip chip) {
		AddScript(new int[]{SCR_GETITEM, 0, num}, new object[]{item, chip});
	}

	public void AddScriptBattle(FieldChip chip, Card card) {
		AddScript(new int[]{SCR_BATTLE, 0}, new object[]{chip, card});
	}

	// For the event cell (eventChip_) as it is when queued.
	public void AddScriptEraseEvent() {
		AddScript(new int[]{SCR_ERASE_EVENT, 0}, new object[]{eventChip_});
	}

	public void AddScriptMapEventState(int state) {
		AddScript(new int[]{SCR_MAPEVENT_STATE, 0, state}, new object[]{eventChip_});
	}

	public void AddScriptRandomEventUnit(FieldUnit unit, int randomEvent, int value) {
		AddScript(new int[]{SCR_RANDOMEVENT_UNIT, 0, randomEvent, value}, new object[]{unit});
	}

	public void AddScriptScreenEffect(int type, bool wait) {
		AddScript(new int[]{SCR_SCREEN_EFFECT, 0, type, wait ? 1 : 0}, null);
	}

	// With wait the step lasts until the chips are fully seen.
	public void AddScriptOpenMapChip(FieldChip[] chips, bool wait) {
		AddScript(new int[]{SCR_OPEN_MAPCHIP, 0, wait ? 1 : 0}, new object[]{chips});
	}

	public void AddScriptEncountGaugeUp(int value) {
		AddScript(new int[]{SCR_ENCOUNT_GAUGE_UP, 0, value}, null);
	}

	// Enemies come at the cell the unit stands on.
	public void AddScriptRaidEnemy() {
		AddScript(new int[]{SCR_RAID_ENEMY, 0}, null);
	}

	public void AddScriptConsumeFuelMove() {
		AddScript(new int[]{SCR_CONSUME_FUEL_MOVE, 0}, null);
	}

	public void AddScriptAdvEvent() {
		AddScript(new int[]{SCR_ADV_EVENT, 0}, null);
	}

	public void AddScriptAddAuraGauge(int value) {
		AddScript(new int[]{SCR_ADD_AURAGAUGE, 0, value}, null);
	}

	// status [3] is the event's integer argument (-1: none); args [0] its text argument.
	public void AddScriptBindEvent(int eventId, int argi, string args) {
		AddScript(new int[]{SCR_BIND_EVENT, 0, eventId, argi}, new object[]{args});
	}

	public void AddScriptChipScript(FieldChip chip, int[][] script) {
		AddScript(new int[]{SCR_CHIP_SCRIPT, 0}, new object[]{chip, script});
	}

	public void AddScriptPassgeTurn() {
		AddScript(new int[]{SCR_PASSAGE_TURN, 0}, null);
	}

	public void AddScriptCheckPoint(MapEventData mapEvent) {
		AddScript(new int[]{SCR_CHECKPOINT, 0}, new object[]{mapEvent});
	}

	public void AddScriptContact() {
		AddScript(new int[]{SCR_CONTACT, 0}, null);
	}

	// 何かイベントがあるセルか
	private static bool IsEventChip(FieldChip chip) {
		if (chip == null) return false;
		return chip.group_ != null || chip.GetEventId() > FieldChip.EVENT_START;
	}

	private void SetNoticeMessage(string text, bool warn) {
		noticeText_ = text;
		noticeWarn_ = warn;
		noticeFrame_ = 0;
	}

	/// <summary>
	/// Runs the queued steps until the queue is empty or a step needs another frame. Each step
	/// is object[]{int[] status, object[] args}: status[0] the SCR_* code, status[1] the pass
	/// count, the rest as its AddScript* method puts it. A finished step is removed and the next
	/// runs in the same call.
	/// </summary>
	public void ExecFieldScript() {
		while (script_ != null && script_.Size() > 0) {
			insertScriptIndex_ = 1;
			try {
				object[] script = (object[])script_.FirstElement();
				int[] status = (int[])script[0];
				object[] args = (object[])script[1];
				int mode = status[0];
				int count = status[1];
				status[1]++;

				if (mode == SCR_WAIT) {
					if (count >= status[2]) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_MOVE) {
					if (count == 0) {
						status[6] = unitX_;
						status[7] = unitY_;
						if (status[4] <= 0) status[4] = status[5] == 1 ? MOVE_FRAME_WALK : MOVE_FRAME_CURSOR;
						int dx = status[2] - unitX_;
						int dy = status[3] - unitY_;
						if (dx != 0 || dy != 0) {
							if (JMath.Abs(dx) >= JMath.Abs(dy)) unitDir_ = dx > 0 ? 1 : 3;
							else unitDir_ = dy > 0 ? 2 : 0;
						}
						// The token faces the way it walks (dir_ 0 is right).
						if (status[5] == 1 && unit_ != null && dx != 0) unit_.token_.SetDirection(dx > 0 ? 0 : 1);
					}
					unitX_ = Graph.Easing(status[6], status[2], status[4], count + 1, 0);
					unitY_ = Graph.Easing(status[7], status[3], status[4], count + 1, 0);
					SetCursor();
					if (count + 1 >= status[4]) {
						unitX_ = status[2];
						unitY_ = status[3];
						SetCursor();
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_CAMERA) {
					int tx = status[2] - VIEW_W / 2;
					int ty = status[3] - VIEW_H / 2;
					if (status[4] <= 0) {
						// The camera eases there by itself.
						qCamX_ = tx;
						qCamY_ = ty;
						if ((camX_ == tx && camY_ == ty) || count >= CAMERA_WAIT_MAX) {
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else {
						if (count == 0) {
							status[5] = camX_;
							status[6] = camY_;
						}
						camX_ = qCamX_ = Graph.Easing(status[5], tx, status[4], count + 1, 0);
						camY_ = qCamY_ = Graph.Easing(status[6], ty, status[4], count + 1, 0);
						if (count + 1 >= status[4]) {
							script_.RemoveElementAt(0);
							continue;
						}
					}
				}
				else if (mode == SCR_EVENT) {
					int[] xy = game.field.Field.GetCellLocation(unitX_, unitY_);
					FieldChip chip = field_.GetChip(xy[0], xy[1]);
					script_.RemoveElementAt(0);
					if (!IsEventChip(chip)) continue;
					// The rest of the queue waits until the event has finished (EVENTMODE_FINISH
					// puts it back).
					eventChip_ = chip;
					eventBackupScript_ = script_;
					script_ = new Vector();
					succeedEvent_ = false;
					enterEventFin_ = false;
					judgeDiceTerms_ = 0;
					judgeDiceForceSuccess_ = false;
					judgeDicePicking_ = 0;
					eventMode_ = EVENTMODE_START;
					eventState_ = 0;
					ChangeState(STATE_EVENT);
					continue;
				}
				else if (mode == SCR_EVENTSURPRISE) {
					// 不意打ち: the hidden event shows itself with a shake and the warning sound.
					if (count == 0) {
						screenEffectType_ = 0;
						screenEffectFrame_ = 0;
						apdat_.PlaySe(32);
					}
					else if (screenEffectType_ == -1) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_EVENTMODE) {
					script_.RemoveElementAt(0);
					ChangeEventMode(status[2]);
					continue;
				}
				else if (mode == SCR_GOAL) {
					// ゴール: the quest's goal script, then the field is won.
					if (field_.quest_ != null && field_.quest_.data_.goalScript_.Length > 0) {
						apdat_.ExecuteScript(field_.quest_.data_.goalScript_, false, field_.quest_.GetScriptArgument(), null, 0);
					}
					ChangeResult(RESULT_GOAL);
					break;
				}
				else if (mode == SCR_LANDING) {
					// 移動を終えた: the card is used up and the next card is chosen.
					if (card_ != null) {
						cmdBox_.CardUse(card_, false);
						card_ = null;
					}
					moveRoute_.RemoveAllElements();
					cmdBox_.SetMode(2);
					cmdBox_.SetActive(true);
					cmdBox_.SetVisible(true);
					script_.RemoveElementAt(0);
					ChangeState(STATE_COMMAND);
					continue;
				}
				else if (mode == SCR_MESSAGE) {
					cmdBox_.AddScriptMessage((string)args[0], status[2]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_CLRMSG) {
					cmdBox_.AddScriptClearMessage();
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_MSGWAIT) {
					if (count == 0) {
						if (status[2] == -1) cmdBox_.AddScriptMessageWait();
						else cmdBox_.AddScriptMessageWait(status[2]);
					}
					if (cmdBox_.IsEmptyScript()) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_MSGPUSH) {
					if (count == 0) cmdBox_.AddScriptMessagePush();
					if (cmdBox_.IsEmptyScript()) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_SE) {
					apdat_.PlaySe(status[2]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_NOTICE) {
					// Shown on the first pass; the step ends once the notice has gone.
					if (count == 0) {
						SetNoticeMessage((string)args[0], status[2] == 1);
						if (status[3] != -1) apdat_.PlaySe(status[3]);
					}
					else if (noticeText_ == null) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_COMMAND_BOX) {
					if (status[2] != -1) cmdBox_.SetMode(status[2]);
					if (status[3] != -1) cmdBox_.SetActive(status[3] == 1);
					if (status[4] != -1) cmdBox_.SetVisible(status[4] == 1);
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_GETITEM) {
					DataPack item = (DataPack)args[0];
					int num = status[2];
					if (count == 0) {
						GiveItem(item, num);
						SetNoticeMessage(LT("fieldform text 2 <0>", item.GetName()), false);
						noticeData_ = item;
						noticeDataNum_ = num;
					}
					else if (noticeText_ == null) {
						noticeData_ = null;
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_BATTLE) {
					FieldChip chip = (FieldChip)args[0];
					script_.RemoveElementAt(0);
					if (chip == null || chip.group_ == null) continue;
					// The battle takes the screen; coming back from a win the queue goes on after
					// this step (Init, returnFromBattle_).
					battleChip_ = chip;
					// The battle opens by breaking up the field as it is now (BattleForm.Draw, state 0).
					if (apdat_.imgOffScreen_ == null) apdat_.imgOffScreen_ = Image.CreateImage(view_.GetGameWidth(), view_.GetGameHeight(), Image.Format.ARGB8888_OPAQUE, Image.Filter.DEFAULT);
					kairo.unity.graphics.Offscreen.Render(apdat_.imgOffScreen_, (graphics, offscreen) => { _draw(graphics); return true; });
					BattleForm battle = apdat_.frmBattle_;
					battle.groups_ = new FieldGroup[]{myGroup_, chip.group_};
					battle.card_ = (Card)args[1];
					formMan_.ChangeCurrentForm(battle, false);
					return;
				}
				else if (mode == SCR_ERASE_EVENT) {
					FieldChip chip = (FieldChip)args[0];
					if (chip != null) chip.eventId_ = FieldChip.EVENT_NONE;
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_MAPEVENT_STATE) {
					FieldChip chip = (FieldChip)args[0];
					if (chip != null) {
						if (chip.eventId_ >= FieldChip.EVENT_MAPEVENT) {
							MapEventData mapEvent = apdat_.mapEventData_[chip.eventId_ - FieldChip.EVENT_MAPEVENT];
							if (mapEvent != null) mapEvent.ChangeState(status[2]);
						}
						else if (status[2] == MapEventData.STATE_FINISHED) {
							// A cell event that is not a map event (the lock box) is gone.
							chip.eventId_ = FieldChip.EVENT_NONE;
							chip.fieldDropItem_ = null;
						}
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_RANDOMEVENT_UNIT) {
					// The random event status[2] reaches the unit: a good one gives it status[3]
					// AP, a bad one takes them (AP stops at 0). Its second message names the unit.
					FieldUnit unit = (FieldUnit)args[0];
					RandomEventData data = apdat_.randomEventData_[status[2]];
					if (data.comments_.Length > 1 && data.comments_[1].Length > 0) {
						AddScriptMessage(LT(data.comments_[1], unit.GetNameP()));
					}
					if (data.Check(RandomEventData.FLAG_BENEFIT)) {
						unit.fighter_.AddStatus(Fighter.STATUS_AP, status[3]);
						AddScriptMessage(LT("<co=0,112,192><0></co>のAPが回復!! <co=0,112,192>+<1></co>", unit.GetNameP() + "\t" + status[3]));
					}
					else {
						unit.fighter_.SubStatus(Fighter.STATUS_AP, status[3]);
						AddScriptMessage(LT("<co=0,112,192><0></co>のAPが減少!! <co=255,0,0>-<1></co>", unit.GetNameP() + "\t" + status[3]));
						StatusBox box = unit.GetStatusBox();
						if (box != null) box.Shock();
					}
					AddScriptMessageWait();
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_SCREEN_EFFECT) {
					if (count == 0) {
						screenEffectType_ = status[2];
						screenEffectFrame_ = 0;
					}
					if (status[3] == 0 || screenEffectType_ == -1) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_OPEN_MAPCHIP) {
					FieldChip[] chips = (FieldChip[])args[0];
					// A hidden chip starts to show (blind_ below 100 falls to 0 in the update).
					if (count == 0) {
						for (int ii = 0; ii < chips.Length; ii++) {
							if (chips[ii].blind_ >= FieldChip.BLIND_HIDDEN) chips[ii].blind_ = FieldChip.BLIND_HIDDEN - 1;
							field_.stage_.visibleMapChips_[chips[ii].yi_][chips[ii].xi_] = 1;
						}
					}
					bool shown = true;
					for (int ii = 0; ii < chips.Length; ii++) {
						if (chips[ii].blind_ > 0) shown = false;
					}
					if (status[2] == 0 || shown) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_ENCOUNT_GAUGE_UP) {
					// The gauge fills 2 a frame; once full, enemies come (and it starts again).
					if (count == 0) {
						encountUp_ = true;
						encountGaugeUpValue_ = status[2];
					}
					int step = AppData.ClampMax(2, encountGaugeUpValue_);
					encountGaugeUpValue_ -= step;
					encountGauge_ += step;
					if (encountGaugeUpValue_ <= 0) {
						encountUp_ = false;
						encountGaugeUpValue_ = 0;
						if (encountGauge_ >= ENCOUNT_GAUGE_MAX) {
							encountGauge_ -= ENCOUNT_GAUGE_MAX;
							encountNum_++;
							AddScriptRaidEnemy();
						}
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_RAID_ENEMY) {
					int[] xy = game.field.Field.GetCellLocation(unitX_, unitY_);
					FieldChip chip = field_.GetChip(xy[0], xy[1]);
					if (chip != null) {
						if (chip.group_ == null) chip.group_ = field_.MakeEnemyGroup(chip);
						AddScriptNotice(NOTICE_ENCOUNT1, true, 32);
						AddScriptBattle(chip, null);
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_CONSUME_FUEL_MOVE) {
					for (int ii = 0; ii < myGroup_.units_.Length; ii++) {
						FieldUnit u = myGroup_.units_[ii];
						if (u == null || !u.IsExistFront()) continue;
						u.fighter_.SubFuel(u.fighter_.GetFuelConsumeActionTurn());
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_ADV_EVENT) {
					// The quest's adventure; the step lasts while its forms are up.
					if (count == 0) {
						advEventFin_ = false;
						if (field_.quest_ != null && field_.quest_.data_.advEventScript_.Length > 0) {
							apdat_.ExecuteScript(field_.quest_.data_.advEventScript_, false, field_.quest_.GetScriptArgument(), null, 0);
						}
					}
					else if (formMan_.GetTopForm() == this) {
						advEventFin_ = true;
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_ADD_AURAGAUGE) {
					apdat_.AddAuraGauge((float)status[2]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_BIND_EVENT) {
					// An event seen only once; the step lasts while its forms are up.
					if (count == 0) {
						if (!apdat_.CheckAlreadyEvent(status[2])) {
							apdat_.ExecEvent(status[2], (string)args[0], status[3] != -1 ? new int[]{status[3]} : null);
						}
					}
					else if (formMan_.GetTopForm() == this) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_CHIP_SCRIPT) {
					if (count == 0) {
						((FieldChip)args[0]).ExecuteScript((int[][])args[1]);
					}
					else if (formMan_.GetTopForm() == this) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if (mode == SCR_PASSAGE_TURN) {
					// Past the time limit the field is lost.
					if (!field_.PassageTurn()) {
						ChangeResult(RESULT_TIMELIMIT);
						break;
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_CHECKPOINT) {
					// チェックポイント: done, and the progress is saved.
					MapEventData mapEvent = (MapEventData)args[0];
					mapEvent.ChangeState(MapEventData.STATE_FINISHED);
					apdat_.AutoSave();
					script_.RemoveElementAt(0);
					continue;
				}
				else if (mode == SCR_CONTACT) {
					// Other teams (online) that stay on the field go on their way once the party
					// lands beside them.
					for (int ii = 0; ii < otherTeams_.Count; ii++) {
						if (otherTeams_[ii].state_ == OtherTeam.STATE_STAY) otherTeams_[ii].state_ = OtherTeam.STATE_LEAVE;
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else {
					// No AddScript* queues any other code.
					script_.RemoveElementAt(0);
					continue;
				}
				// Falling through: the head step waits for the next call with its count advanced.
				break;
			}
			finally {
				insertScriptIndex_ = -1;
			}
		}
	}

	// Into the stock, as the item script does: items add up, parts come one by one.
	private void GiveItem(DataPack item, int num) {
		if (item == null) return;
		if (item.type_ == DataPack.TYPE_ITEM) {
			Item d = item.GetItem();
			d.AddStock(num);
			ItemData data = d.GetData();
			if (num > 0 && data.state_ == 0) data.Find(true);
		}
		else if (item.type_ == DataPack.TYPE_PARTS) {
			Parts parts = item.GetParts();
			for (int ii = 0; ii < num; ii++) {
				apdat_.AddStockParts(new Parts(parts.GetData()));
			}
		}
	}

	//==============================
	// 描画
	//==============================
	public override void Draw(Graphics g) {
		base.Draw(g);
		errFunc_ = 2;
		errLine_ = 0;
		ResetViewSize();
		_draw(g);

		if (fadeType_ != -1) {
			int alpha = fadeType_ == 1 ? Graph.Easing(0, 255, FADE_LENGTH, fadeFrame_, 0) : Graph.Easing(255, 0, FADE_LENGTH, fadeFrame_, 0);
			if (alpha != 0) {
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(0, 0, 0);
				g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
				g.SetRenderMode(0, 255, 0);
			}
		}
		errFunc_ = -1;
	}

	private void _draw(Graphics g) {
		int gw = view_.GetGameWidth();
		int gh = view_.GetGameHeight();
		g.SetColor(0, 0, 0);
		g.FillRect(0, 0, gw, gh);
		if (field_ == null) return;

		// A shake for the screen effect.
		int shake = 0;
		if (screenEffectType_ == 0 && screenEffectFrame_ < SCREEN_EFFECT_LENGTH / 2) shake = (screenEffectFrame_ % 2 == 0) ? 2 : -2;
		int ox = VIEW_X - camX_ + shake;
		int oy = VIEW_Y - camY_;

		g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
		errLine_ = 1;
		DrawMap(g, ox, oy);
		errLine_ = 2;
		DrawRader(g, ox, oy);
		if (state_ == STATE_MOVE_SELECT) DrawRoute(g, ox, oy);
		errLine_ = 3;
		DrawUnit(g, ox, oy);
		if (state_ == STATE_MOVE_SELECT && script_.Size() == 0) DrawArrows(g, ox, oy);

		apdat_.ClearZSortObjects(0);
		apdat_.RenderEffectObjects(null, 0, 0);
		apdat_.DrawEffect3D(null, 0, 0);
		apdat_.Zsort(0);
		apdat_.DrawZSortObjects(g, 0, false);
		g.ClearClip();

		// The map takes drags.
		if (g.IsGUI() && state_ != STATE_START && state_ != STATE_RESULT) {
			surface.GameView.AddTouch(g, TOUCH_FIELD, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, 0, TouchOption.Create(0));
			if (state_ == STATE_MOVE_SELECT && script_.Size() == 0) AddArrowTouch(g, ox, oy);
		}

		if (screenEffectType_ != -1) {
			int alpha = Graph.Easing(200, 0, SCREEN_EFFECT_LENGTH, screenEffectFrame_, 0);
			g.SetRenderMode(1, alpha, 255 - alpha);
			g.SetColor(255, 255, 255);
			g.FillRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
			g.SetRenderMode();
		}

		errLine_ = 4;
		// ステータスボックス: the back ones first.
		g.SetColor(0, 0, 0);
		g.FillRect(0, 0, gw, VIEW_Y);
		for (int pass = 0; pass < 2; pass++) {
			for (int ii = 0; ii < apdat_.statusBox_.Length; ii++) {
				StatusBox sf = apdat_.statusBox_[ii];
				if (sf == null) continue;
				if (pass == 0 && sf.front_ || pass == 1 && !sf.front_) continue;
				sf.Draw(g, 0, 0, 2, false, -1, false);
			}
		}
		apdat_.DrawAuraGauge(g, VIEW_X, VIEW_Y, false);
		apdat_.DrawTurn(g, VIEW_X, VIEW_Y + 10);
		DrawEncountGauge(g);

		errLine_ = 5;
		if (state_ == STATE_EVENT && (eventMode_ == EVENTMODE_EVENT_DICE || eventMode_ == EVENTMODE_JUDGE_DICE)) DrawDice(g);
		if (state_ == STATE_EVENT && eventMode_ == EVENTMODE_TARGET && eventState_ > 0) DrawTarget(g);
		if (state_ == STATE_RESULT) DrawResult(g);
		DrawNotice(g);

		errLine_ = 6;
		if (cmdBox_ != null) {
			if (IsCmdBoxEnable()) cmdBox_.Draw(g, 0, VIEW_Y + VIEW_H);
			else cmdBox_.Draw(g, 0, VIEW_Y + VIEW_H, false);
			cmdBox_.DrawDelay(g);
			if (IsCmdBoxEnable()) cmdBox_.AddTouch(g, 0, 0);
		}
	}

	// Cells and the ways between them; a hidden cell is dark, one coming into view fades in.
	private void DrawMap(Graphics g, int ox, int oy) {
		int cw = game.field.Field.CHIP_W;
		int ch = game.field.Field.CHIP_H;
		int x0 = AppData.ClampMin((camX_ - cw) / cw, 0);
		int y0 = AppData.ClampMin((camY_ - ch) / ch, 0);
		int x1 = (camX_ + VIEW_W) / cw + 1;
		int y1 = (camY_ + VIEW_H) / ch + 1;
		for (int yi = y0; yi <= y1 && yi < field_.mapchips_.Length; yi++) {
			for (int xi = x0; xi <= x1 && xi < field_.mapchips_[yi].Length; xi++) {
				FieldChip chip = field_.mapchips_[yi][xi];
				int px = ox + xi * cw;
				int py = oy + yi * ch;
				if (chip.IsWay()) {
					g.SetColor(110, 100, 80);
					g.FillRect(px + cw / 2 - 3, py + ch / 2 - 3, 6, 6);
					for (int ii = 0; ii < chip.link_.Length; ii++) {
						int[] d = AppData.DIRECT1[chip.link_[ii]];
						g.FillRect(px + cw / 2 - 3 + System.Math.Min(d[0], 0) * cw / 2, py + ch / 2 - 3 + System.Math.Min(d[1], 0) * ch / 2,
							6 + JMath.Abs(d[0]) * cw / 2, 6 + JMath.Abs(d[1]) * ch / 2);
					}
				}
				else if (chip.IsCell()) {
					if (chip.blind_ >= FieldChip.BLIND_HIDDEN) {
						g.SetColor(40, 40, 50);
						g.FillRect(px + 3, py + 3, cw - 6, ch - 6);
						continue;
					}
					int[] color = GetChipColor(chip);
					g.SetColor(color[0], color[1], color[2]);
					g.FillRect(px + 3, py + 3, cw - 6, ch - 6);
					if (chip.blind_ > 0) {
						int alpha = chip.blind_ * 255 / FieldChip.BLIND_HIDDEN;
						g.SetRenderMode(1, alpha, 255 - alpha);
						g.SetColor(40, 40, 50);
						g.FillRect(px + 3, py + 3, cw - 6, ch - 6);
						g.SetRenderMode();
					}
				}
			}
		}
	}

	// The colour of a seen cell by what is on it.
	private static int[] GetChipColor(FieldChip chip) {
		// A surprise shows nothing until it happens.
		if (chip.CheckSurprise()) return new int[]{150, 190, 140};
		if (chip.group_ != null) return new int[]{200, 60, 60};
		int eventId = chip.GetEventId();
		if (eventId == FieldChip.EVENT_GOAL || eventId == FieldChip.EVENT_GOAL2) return new int[]{60, 120, 220};
		if (eventId == FieldChip.EVENT_LOCKBOX) return new int[]{180, 130, 60};
		if (eventId > FieldChip.EVENT_START) return new int[]{220, 200, 60};
		return new int[]{150, 190, 140};
	}

	// Blips on the hidden cells the radar found, blinking with their age.
	private void DrawRader(Graphics g, int ox, int oy) {
		if (raderObjects_ == null) return;
		for (int ii = 0; ii < raderObjects_.Size(); ii++) {
			int[] obj = (int[])raderObjects_.ElementAt(ii);
			if ((obj[4] / 8) % 2 == 1) continue;
			int[] p = game.field.Field.GetCellCenter(obj[0], obj[1]);
			if (obj[2] == 1) g.SetColor(255, 80, 80);
			else g.SetColor(255, 230, 80);
			g.FillRect(ox + p[0] - 3, oy + p[1] - 3, 6, 6);
		}
	}

	// The route chosen so far, from the start of the move.
	private void DrawRoute(Graphics g, int ox, int oy) {
		if (moveBeginPosition_ == null) return;
		int xi = moveBeginPosition_[2];
		int yi = moveBeginPosition_[3];
		int[] from = game.field.Field.GetCellCenter(xi, yi);
		g.SetColor(255, 255, 255);
		for (int ii = 0; ii < moveRoute_.Size(); ii++) {
			int[] d = AppData.DIRECT1[((JInteger)moveRoute_.ElementAt(ii)).IntValue()];
			xi += d[0];
			yi += d[1];
			FieldChip chip = field_.GetChip(xi, yi);
			if (chip != null && chip.IsWay()) {
				xi += d[0];
				yi += d[1];
			}
			int[] to = game.field.Field.GetCellCenter(xi, yi);
			g.DrawLine(ox + from[0], oy + from[1], ox + to[0], oy + to[1], 2);
			from = to;
		}
	}

	private void DrawUnit(Graphics g, int ox, int oy) {
		if (unit_ == null || !unitVisible_) return;
		Fighter token = unit_.token_;
		float x = token.x_;
		float y = token.y_;
		float h = token.h_;
		// The token bobs up and down with upDownAngle_ while it stands.
		float bob = FastMath.Sin(token.upDownAngle_ * 360f / Fighter.UP_DOWN_CYCLE) * 2f;
		try {
			token.x_ = ox + unitX_;
			token.y_ = oy + unitY_;
			token.h_ = unitH_ + bob;
			apdat_.ClearZSortObjects(0);
			token.Render(0, 0);
			apdat_.Zsort(0);
			apdat_.DrawZSortObjects(g, 0, false);
		}
		finally {
			token.x_ = x;
			token.y_ = y;
			token.h_ = h;
		}
	}

	// Arrows round the unit for the ways it can go (ARROW_OFFSET, 8 pixels a step).
	private void DrawArrows(Graphics g, int ox, int oy) {
		int[] xy = game.field.Field.GetCellLocation(unitX_, unitY_);
		FieldChip chip = field_.GetChip(xy[0], xy[1]);
		if (chip == null || (loopCounter_ / 5) % 2 == 1) return;
		g.SetColor(255, 255, 0);
		for (int ii = 0; ii < chip.link_.Length; ii++) {
			int dir = chip.link_[ii];
			int x = ox + unitX_ + ARROW_OFFSET[dir][0] * 8;
			int y = oy + unitY_ + ARROW_OFFSET[dir][1] * 8;
			g.FillRect(x - 3, y - 3, 6, 6);
		}
	}

	// A tap on an arrow is its direction key, a tap on the unit decides.
	private void AddArrowTouch(Graphics g, int ox, int oy) {
		int[] xy = game.field.Field.GetCellLocation(unitX_, unitY_);
		FieldChip chip = field_.GetChip(xy[0], xy[1]);
		if (chip == null) return;
		for (int ii = 0; ii < chip.link_.Length; ii++) {
			int dir = chip.link_[ii];
			int x = ox + unitX_ + ARROW_OFFSET[dir][0] * 8;
			int y = oy + unitY_ + ARROW_OFFSET[dir][1] * 8;
			surface.GameView.AddTouch(g, TOUCH_ARROW, x - 8, y - 8, 16, 16, dir, TouchOption.Create(0).Keys(DIRECTION_KEYS[dir]));
		}
		surface.GameView.AddTouch(g, TOUCH_UNIT, ox + unitX_ - 8, oy + unitY_ - 8, 16, 16, 0, TouchOption.Create(0).Keys(KEY_SELECT));
	}

	private void DrawEncountGauge(Graphics g) {
		int w = 40;
		int x = VIEW_X + VIEW_W - w - 4;
		int y = VIEW_Y + 4;
		g.SetColor(0, 0, 0);
		g.FillRect(x - 1, y - 1, w + 2, 6);
		int fill = AppData.Clamp(encountGauge_ * w / ENCOUNT_GAUGE_MAX, 0, w);
		if (encountUp_ && (loopCounter_ / 2) % 2 == 0) g.SetColor(255, 255, 255);
		else g.SetColor(255, 80, 80);
		g.FillRect(x, y, fill, 4);
	}

	private void DrawDice(Graphics g) {
		int size = 20;
		int x = (int)diceObject_[DICE_X] - size / 2;
		int y = (int)(diceObject_[DICE_Y] - diceObject_[DICE_H]) - size / 2;
		g.SetColor(0, 0, 0);
		g.FillRect(x - 1, y - 1, size + 2, size + 2);
		g.SetColor(255, 255, 255);
		g.FillRect(x, y, size, size);
		if (diceState_ != DICESTATE_KEY) {
			g.SetColor(0, 0, 0);
			g.DrawString("" + (diceNumber_ + 1), x + size / 2, y + 4, 1);
		}
		if (eventMode_ == EVENTMODE_JUDGE_DICE && judgeDiceTerms_ > 0) {
			g.SetColor(255, 255, 255);
			g.DrawStringBold(judgeDiceTerms_ + "+", VIEW_X + VIEW_W / 2, VIEW_Y + 8, Graphics.GetColorOfRGB(0, 0, 0), 1);
		}
	}

	// The timing gauge: the units each slot reaches, and the cursor running over it (as Key
	// times the key) until the key stops it.
	private void DrawTarget(Graphics g) {
		int n = eventTargetGauge_.Length;
		int cursor = eventTarget_;
		if (eventState_ == 1) {
			long t = (JSystem.CurrentTimeMillis() - eventTargetBeginTime_) % (EVENTTARGET_INTERVAL + EVENTTARGET_MARGIN);
			cursor = AppData.Clamp((int)((t - EVENTTARGET_INTERVAL / 4) * n / EVENTTARGET_INTERVAL), 0, n - 1);
		}
		int w = 20;
		int x0 = VIEW_X + (VIEW_W - n * w) / 2;
		int y = VIEW_Y + VIEW_H / 2;
		for (int ii = 0; ii < n; ii++) {
			g.SetColor(ii == cursor ? 255 : 60, ii == cursor ? 230 : 60, 80);
			g.FillRect(x0 + ii * w, y, w - 2, 16);
			g.SetColor(255, 255, 255);
			g.DrawString("" + eventTargetGauge_[ii], x0 + ii * w + w / 2, y + 2, 1);
		}
	}

	// Fireworks of a goal ({sprite, x, y, frame} round the middle of the view).
	private void DrawResult(Graphics g) {
		if (resultFireworks_ == null) return;
		for (int ii = 0; ii < resultFireworks_.Size(); ii++) {
			int[] fw = (int[])resultFireworks_.ElementAt(ii);
			apdat_.resEffect_.DrawSeb(g, VIEW_X + VIEW_W / 2 + fw[1], VIEW_Y + VIEW_H / 2 + fw[2], 208, fw[3] / 2);
		}
	}

	// The notice band: fades in, waits at frame 19 for the key, then fades out.
	private void DrawNotice(Graphics g) {
		if (noticeText_ == null) return;
		int _y = VIEW_Y + VIEW_H / 2 - 6;
		int alpha = Graph.Easing(0, 255, 2, noticeFrame_);
		if (noticeFrame_ > 19) alpha = Graph.Easing(255, 0, 3, noticeFrame_ - 19);
		g.SetRenderMode(1, alpha, 255 - alpha);
		apdat_.resField_.DrawSeb(g, 120, _y, 16, noticeWarn_ ? 1 : 0);
		_y -= 34;
		// Text appears from frame 3 and settles by 2, 1, 0 px over frames 3-5.
		if (noticeFrame_ >= 3) {
			int _a = noticeFrame_ - 3;
			g.SetColor(255, 255, 255);
			string text = noticeText_;
			if (noticeData_ != null && noticeDataNum_ > 1) text = text + " x" + noticeDataNum_;
			g.DrawStringBold(text, 120, _y + 8 + AppData.ClampMin(2 - _a, 0), Graphics.GetColorOfRGB(0, 0, 0), 2);
		}
		if (noticeFrame_ >= 5) {
			apdat_.resCom_.seb[42].Frame();
			apdat_.resCom_.DrawSeb(g, 210 - 5, _y + 10, 42);
		}
		g.SetRenderMode();
		if (g.IsGUI() && noticeFrame_ >= 5) {
			surface.GameView.AddTouch(g, TOUCH_NOTICE, 0, VIEW_Y, view_.GetGameWidth(), VIEW_H, 0, TouchOption.Create(0).Keys(KEY_SELECT));
		}
	}
}
}
