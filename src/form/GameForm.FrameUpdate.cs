/*
 * Runs one update pass of the main game screen. It first acts on the result of a dialog that has
 * just been taken off dialog_. Next it finishes a background task started through ThreadStart.
 * Then it either steps the opening sequence (state_ 0) or, in states 1 and 2, walks a long chain
 * of checks; most of these fire an event, push a sub-form or both and end the pass early, so an
 * earlier check wins when several are due. Form counters and the apdat_ save arrays carry progress
 * between passes, and the pass ends with popups, delayed scripts, trigger scanning, clock
 * progress, room objects and key input.
 */
namespace form
{
    using data;
    using game;
    using game.room;
    using java.lang;
    using java.util;
    using kairo.common.cfg;
    using kairo.unity.form;
    using kairo.unity.ui;
    using kairo.unity.util;
    using main;
    using system;
    using system.form;
    using System;

    public partial class GameForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// A pass with frameCount above zero skips dialog results, sound-bank frames and key input,
        /// and stops early when another form covers this one; only a pass with frameCount zero does
        /// all of them. The return value is the last Push or Key result, or a literal true or
        /// false, depending on where the pass stops.
        /// </summary>
        private bool _update(int frameCount)
        {
            // errLine_ is set to a step number at checkpoints through the method, so its value
            // shows the last checkpoint the pass went through.
            this.errLine_ = 1;
            // The three script-argument fields are set back to -1 at the start of every pass, so
            // no value left by an earlier frame remains when events are started during this one.
            this.apdat_.scriptArgCharacter_ = -1;
            this.apdat_.scriptArgVisitMoney_ = -1;
            this.apdat_.scriptArgVisitSatisfaction_ = -1;
            this.errLine_ = 2;
            // When dialog_ is set on a frameCount-zero pass, that dialog is treated as finished.
            // The field is cleared before the handlers run, so any handler can store a new dialog
            // in it, and dialogId_ selects which handler runs.
            if (this.dialog_ != null)
            {
                // A pass with frameCount above zero leaves the dialog pending, so its result is
                // consumed exactly once, on a later pass with frameCount zero.
                if (frameCount > 0)
                {
                    return true;
                }
                SubForm closedDialog = this.dialog_;
                this.dialog_ = null;
                // This dialog is the last talk form pushed by the trial-limit check near the end
                // of this method; closing it opens the configured site and removes every form.
                if (closedDialog.dialogId_ == DLGID_TESTLIMIT)
                {
                    Canvas.OpenBrowser(Config.URL_SITE);
                    this.formMan_.RemoveAllForms();
                    return true;
                }
                // Result 0 fires one event and continues the pass. Any other result fires a second
                // event and reopens the same dialog with the same id, so the prompt comes back
                // until choice 0 is taken.
                if (closedDialog.dialogId_ == DLGID_CONTRACT_MINAKO)
                {
                    if (closedDialog.result_ == 0)
                    {
                        this.apdat_.ExecEvent(157);
                    }
                    else
                    {
                        this.apdat_.ExecEvent(158);
                        this.dialog_ = SubForm.MakeDialog(MyFormBase.LT("秘書契約を交わします"), MyFormBase.LT("はい\tいいえ"));
                        this.dialog_.dialogId_ = DLGID_CONTRACT_MINAKO;
                        return base.Push(this.dialog_);
                    }
                }
                else if (closedDialog.dialogId_ == DLGID_FACTORY_QUEST)
                {
                    // Only result 0 acts here, and it ends the pass; any other result falls
                    // through to the rest of the update.
                    if (closedDialog.result_ == 0)
                    {
                        this.apdat_.ExecEvent(0xaf);
                        return true;
                    }
                }
                else if (closedDialog.dialogId_ == DLGID_LOGIN_RETRY)
                {
                    // Result 0 restarts the mode-0 background task. Any other result skips the
                    // retry and starts the same guild rank or technology update that a successful
                    // mode-0 task runs.
                    if (closedDialog.result_ == 0)
                    {
                        this.ThreadStart(0);
                        return true;
                    }
                    this.apdat_.StartUpdateGuildRankOrTechnology();
                }
                else if (closedDialog.dialogId_ == DLGID_TRANSFER_RECIPE)
                {
                    if (closedDialog.result_ == 0)
                    {
                        // Entries of itemDataTable_[11] with positive stock are handled as pending
                        // transfers. Each one's stock is zeroed, and the item at index data_[0][0]
                        // is marked found and shown in its own form, so two pending entries push
                        // two forms. The slot in ints[90] is reset to 0 once the table has been
                        // drained.
                        this.apdat_.ExecEvent(0x13b);
                        for (int i = 0; i < this.apdat_.itemDataTable_[11].Length; i++)
                        {
                            ItemData transfer = this.apdat_.itemDataTable_[11][i];
                            if (transfer.GetStock() <= 0L)
                            {
                                continue;
                            }
                            transfer.AddStock(-transfer.GetStock());
                            ItemData recipe = this.apdat_.itemData_[transfer.data_[0][0]];
                            recipe.Find();
                            SubForm recipeForm = new SubForm(SubForm.TYPE_NEW_LUNCH);
                            recipeForm.itemData_ = recipe;
                            base.Push(recipeForm);
                        }
                        this.apdat_.save_.ints[90] = 0;
                        return true;
                    }
                }
                else if (closedDialog.dialogId_ == DLGID_TRANSFER_PLANE)
                {
                    if (closedDialog.result_ == 0)
                    {
                        // This follows the same pattern as the recipe transfer, applied to
                        // itemDataTable_[13] and airplaneData_. Each drained entry is also moved
                        // to state 3, and its airplane starts shop sale before its form is pushed.
                        this.apdat_.ExecEvent(0x152);
                        for (int i = 0; i < this.apdat_.itemDataTable_[13].Length; i++)
                        {
                            ItemData transfer = this.apdat_.itemDataTable_[13][i];
                            if (transfer.GetStock() <= 0L)
                            {
                                continue;
                            }
                            transfer.AddStock(-transfer.GetStock());
                            transfer.ChangeState(3);
                            AirplaneData plane = this.apdat_.airplaneData_[transfer.data_[0][0]];
                            plane.Find();
                            plane.StartShopSale(true);
                            SubForm planeForm = new SubForm(SubForm.TYPE_NEW_AIRPLANE);
                            planeForm.data_ = new DataPack(plane);
                            base.Push(planeForm);
                        }
                        this.apdat_.save_.ints[0x57] = 0;
                        return true;
                    }
                }
                else if ((closedDialog.dialogId_ == DLGID_TRANSFER_WEAPON) || (closedDialog.dialogId_ == DLGID_TRANSFER_CUSTOM))
                {
                    if (closedDialog.result_ == 0)
                    {
                        // Weapon and custom transfers share itemDataTable_[14]. The IsArms
                        // comparison makes each dialog move only its own kind and leaves the other
                        // kind's stock for its own dialog. Each kind then resets its own save
                        // slot, 0x58 or 0x59.
                        bool isWeapon = closedDialog.dialogId_ == DLGID_TRANSFER_WEAPON;
                        if (isWeapon)
                        {
                            this.apdat_.ExecEvent(0x153);
                        }
                        else
                        {
                            this.apdat_.ExecEvent(0x17a);
                        }
                        for (int i = 0; i < this.apdat_.itemDataTable_[14].Length; i++)
                        {
                            ItemData transfer = this.apdat_.itemDataTable_[14][i];
                            if (transfer.GetStock() <= 0L)
                            {
                                continue;
                            }
                            if (this.apdat_.partsData_[transfer.data_[0][0]].IsArms() != isWeapon)
                            {
                                continue;
                            }
                            transfer.AddStock(-transfer.GetStock());
                            transfer.ChangeState(3);
                            PartsData parts = this.apdat_.partsData_[transfer.data_[0][0]];
                            parts.Find();
                            parts.StartShopSale(true);
                            SubForm partsForm = new SubForm(SubForm.TYPE_NEW_PARTS);
                            partsForm.data_ = new DataPack(parts);
                            base.Push(partsForm);
                        }
                        if (isWeapon)
                        {
                            this.apdat_.save_.ints[0x58] = 0;
                        }
                        else
                        {
                            this.apdat_.save_.ints[0x59] = 0;
                        }
                        return true;
                    }
                }
                else if (closedDialog.dialogId_ == DLGID_BOSS_LICENSE)
                {
                    if (closedDialog.result_ == 0)
                    {
                        // The price is checked before anything is taken. When money is short, a
                        // message form is pushed and the pass ends; the flag stays on and the
                        // event does not fire.
                        ItemData license = this.apdat_.itemData_[0xca];
                        if (this.apdat_.CheckMoney(license.GetPrice()))
                        {
                            this.apdat_.SubMoney(license.GetPrice());
                            this.apdat_.Off(8L);
                            this.apdat_.ExecEvent(0x169);
                        }
                        else
                        {
                            return this.Push(MyFormBase.LT("お金が足りません"));
                        }
                    }
                    else
                    {
                        this.apdat_.ExecEvent(0x16a);
                    }
                }
                else if (closedDialog.dialogId_ == 8011)
                {
                    // Result 0 stores 2 in ints[0x8e], which a later pass turns into a follow-up
                    // event. Any other result stores 0 and sets ints[0x8d]. The autosave runs
                    // before the store page for this app's own package name is opened.
                    if (closedDialog.result_ == 0)
                    {
                        this.apdat_.save_.ints[0x8e] = 2;
                    }
                    else
                    {
                        this.apdat_.save_.ints[0x8e] = 0;
                        this.apdat_.save_.ints[0x8d] = 0x15;
                        this.apdat_.ExecEvent(0x231);
                    }
                    this.apdat_.AutoSave();
                    if (closedDialog.result_ == 0)
                    {
                        string packageName = IApplication.GetCurrentApp().GetPackageName();
                        Canvas.OpenBrowser("market://details?id=" + packageName + "&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D" + packageName + "_lite%26utm_campaign%3Dbanner");
                    }
                }
                else if (closedDialog.dialogId_ == DLGID_PUSHINTRO)
                {
                    // Result 0 opens the device notification settings through the native plugin.
                    // Either result ends the pass.
                    if (closedDialog.result_ == 0)
                    {
                        kairo.unity.native.KairoPlugin.jumpNotificationSettings();
                    }
                    return true;
                }
            }
            // The flag is cleared before the prompt is pushed, so each time pushIntro_ is set the
            // prompt appears only once.
            if (pushIntro_)
            {
                pushIntro_ = false;
                this.dialog_ = SubForm.MakeDialog(MyFormBase.LT("プッシュ通知をONにしていると<br>プレゼントがもらえたり<br>カイロ社の新作ゲームやセール情報が届くかも"), "はい\tいいえ", 1);
                this.dialog_.dialogId_ = DLGID_PUSHINTRO;
                base.Push(this.dialog_);
            }
            this.errLine_ = 3;
            // A dialog opened by a handler above or by the prompt ends the pass here. So does one
            // still pending because frameCount was above zero.
            if (this.dialog_ != null)
            {
                return true;
            }
            // When frameCount is above zero and another form is on top, the pass returns false
            // before frame_ advances. A frameCount-zero pass continues even while covered.
            if ((frameCount > 0) && (this.formMan_.GetTopForm() != this))
            {
                return false;
            }
            // The modulo keeps frame_ from overflowing: 2147483646 + 1 gives 0. The % 60 checks
            // further down read this counter.
            this.frame_ = (this.frame_ + 1) % 0x7fffffff;
            // The hour is read once, before anything below can advance the clock. The
            // delayed-event loop compares against this value.
            int hour = this.apdat_.GetHour();
            this.errLine_ = 4;
            // A thState_ of 1 stops the pass with true. States 2 and 3 are handled once: the
            // finally block clears thResult_ and resets thState_ to 0 even when the failure path
            // throws, so the same result is not handled again on the next pass.
            if (this.thState_ != 0)
            {
                if (this.thState_ == 1)
                {
                    return true;
                }
                try
                {
                    if (this.thState_ == 2)
                    {
                        // After a successful mode-0 task the game is autosaved, airplane resources
                        // are refreshed and the guild rank or technology update is started.
                        if (this.thMode_ == 0)
                        {
                            this.apdat_.AutoSave();
                            this.apdat_.UpdateAirplaneResource();
                            this.apdat_.StartUpdateGuildRankOrTechnology();
                        }
                    }
                    else if (this.thState_ == 3)
                    {
                        if (this.thMode_ == 0)
                        {
                            // A failed mode-0 task asks whether to retry; the handler for
                            // DLGID_LOGIN_RETRY at the top of the method acts on the answer.
                            this.dialog_ = SubForm.MakeDialog(MyFormBase.LT("エラーが発生しました\nリトライしますか？"), MyFormBase.LT("はい\tいいえ"));
                            this.dialog_.dialogId_ = DLGID_LOGIN_RETRY;
                            return base.Push(this.dialog_);
                        }
                        if (this.thMode_ == 1)
                        {
                            // A failed mode-1 task throws the stored thExp_ again. A value that is
                            // not a System.Exception is wrapped in a new exception built from its
                            // text. Failures in other modes just reset the state.
                            if (this.thExp_ is System.Exception)
                            {
                                throw (System.Exception)this.thExp_;
                            }
                            throw new System.Exception(this.thExp_.ToString());
                        }
                    }
                }
                finally
                {
                    this.thResult_ = null;
                    this.thState_ = 0;
                }
            }
            // In debug builds, checked on every 20th loopCounter_ value: the time since lngs[13]
            // is split into elements, and index 4 and index 3 are used as days and hours. A line
            // is added to strs[2] only when the day count differs from the one stored in
            // lngs[0x15], so at most one line per new day.
            if (Config.DEBUG && ((this.loopCounter_ % 20) == 0))
            {
                long now = AppData.GetTimeMillis();
                long elapsed = now - this.apdat_.save_.lngs[13];
                int[] elements = AppData.GetTimeElements(elapsed);
                int days = elements[4];
                int hours = elements[3];
                if (days != this.apdat_.save_.lngs[0x15])
                {
                    this.apdat_.save_.lngs[0x15] = days;
                    this.apdat_.save_.strs[2] = this.apdat_.save_.strs[2] + MyFormBase.LT("<0>日 <1>時 <2>\n", Format(days, 2) + "\t" + Format(hours, 2) + "\t" + Format(this.apdat_.save_.ints[24], 2));
                }
            }
            // These three updates run on every pass that gets this far, whatever the state.
            this.apdat_.UpdateEffect();
            this.apdat_.UpdateEffect3D();
            this.apdat_.UpdateAcquireDecoration();
            // In the opening sequence, openFrame_ stops at 11 while openTask_ runs steps 0 to 5 in
            // order. Each step bumps openTask_ before it acts, so a step that returns early is not
            // repeated, and the next pass resumes at the following step. A step that does not
            // return falls through to the next step in the same pass.
            if (this.state_ == 0)
            {
                if (this.openFrame_ == 11)
                {
                    if (this.openTask_ == 0)
                    {
                        this.openTask_++;
                        // When ints[0xa2] is 1, the arena log is updated. A mode-3 task starts
                        // only when sending is needed or the first arena update has not happened.
                        // The pass ends either way, and openTask_ has already moved on.
                        if (this.apdat_.save_.ints[0xa2] == 1)
                        {
                            this.apdat_.UpdateArenaLog();
                            if (this.apdat_.IsSendArena() || !this.initialArenaUpdate_)
                            {
                                this.ThreadStart(3);
                            }
                            return true;
                        }
                    }
                    if (this.openTask_ == 1)
                    {
                        this.openTask_++;
                        // isLoginPupil_ is set before the mode-0 task starts, so this step starts
                        // the login task only while the flag is still false.
                        if (!this.apdat_.isLoginPupil_)
                        {
                            this.apdat_.isLoginPupil_ = true;
                            this.ThreadStart(0);
                            return true;
                        }
                    }
                    if (this.openTask_ == 2)
                    {
                        this.openTask_++;
                        // A positive value in any of entries 2, 3 or 4 of pupilLoginInfo_ pushes
                        // the login form. All three zero, or a null array, pushes nothing.
                        if (this.apdat_.pupilLoginInfo_ != null)
                        {
                            bool hasPupilReward = false;
                            if (this.apdat_.pupilLoginInfo_[2] > 0)
                            {
                                hasPupilReward = true;
                            }
                            if (this.apdat_.pupilLoginInfo_[3] > 0)
                            {
                                hasPupilReward = true;
                            }
                            if (this.apdat_.pupilLoginInfo_[4] > 0)
                            {
                                hasPupilReward = true;
                            }
                            if (hasPupilReward)
                            {
                                base.Push(new SubForm(SubForm.TYPE_LOGIN));
                            }
                        }
                        // News is shown when no date has been stored yet or when any of the first
                        // three calendar fields differ between the stored date and now. Last shown
                        // yesterday means it shows again; a second visit on the same day shows
                        // nothing. The stored date is updated only when news is shown.
                        bool showNews = false;
                        long now = AppData.GetTimeMillis();
                        if (this.loginNewsDate_ == 0L)
                        {
                            showNews = true;
                        }
                        else
                        {
                            int[] lastDate = Util.ArrayCopy(this.apdat_.GetCalendar(this.loginNewsDate_, false));
                            int[] today = Util.ArrayCopy(this.apdat_.GetCalendar(now, false));
                            if (((lastDate[0] != today[0]) || (lastDate[1] != today[1])) || (lastDate[2] != today[2]))
                            {
                                showNews = true;
                            }
                        }
                        if (showNews)
                        {
                            int[] calendar = this.apdat_.GetCalendar(now, false);
                            this.loginNewsDate_ = now;
                            SubForm newsForm = new SubForm(SubForm.TYPE_LOGIN_NEWS);
                            newsForm.list1_ = Util.ArrayCopy(calendar);
                            base.Push(newsForm);
                        }
                        // When a form pushed above now covers this one, the pass stops, and the
                        // next pass continues with step 3.
                        if (!this.apdat_.IsTopForm(this))
                        {
                            return true;
                        }
                    }
                    if (this.openTask_ == 3)
                    {
                        this.openTask_++;
                        // UpdateBootDays can push forms, so this step makes the same coverage
                        // check before moving on.
                        this.UpdateBootDays();
                        if (!this.apdat_.IsTopForm(this))
                        {
                            return true;
                        }
                    }
                    if (this.openTask_ == 4)
                    {
                        this.openTask_++;
                        // A positive ints[0x9a] pushes the friend form and ends the pass with the
                        // result of the push.
                        if (this.apdat_.save_.ints[0x9a] > 0)
                        {
                            return base.Push(new FriendForm(14));
                        }
                    }
                    if (this.openTask_ == 5)
                    {
                        this.openTask_++;
                        // When asynchronous connections are still pending, a mode-2 task is
                        // started to handle them.
                        if (KairoService.GetInstance().GetAsyncConnectNum() > 0)
                        {
                            this.ThreadStart(2);
                            return true;
                        }
                    }
                }
                // openFrame_ advances only while no task is running and the form is active.
                // Together with the early returns above, this holds it at 11 until all six steps
                // have run.
                if ((this.thState_ == 0) && this.Active())
                {
                    this.openFrame_++;
                }
                // The move to state 1 happens at 20 opening frames. When compensations are queued,
                // a form for them is pushed through apdat_ at the same moment.
                if (this.openFrame_ >= 20)
                {
                    this.apdat_.UpdateGuerrillaField(true);
                    this.ChangeState(1);
                    if (this.apdat_.compensations_.Count > 0)
                    {
                        this.apdat_.Push(new SubForm(0xca));
                    }
                }
                // The leader moves toward its resting spot using offset = openFrame_ - 5. At
                // openFrame_ 5 it stands at PLAYER_X - 2 and PLAYER_Y + 5. At 9, x has reached
                // PLAYER_X and y is PLAYER_Y + 1, and the clamp calls bound both values at
                // PLAYER_X and PLAYER_Y after that.
                RoomObject leaderObject = this.GetRoomObject(0, this.apdat_.GetLeader());
                if (leaderObject != null)
                {
                    int offset = this.openFrame_ - 5;
                    leaderObject.x_ = AppData.ClampMax(PLAYER_X - 2 + (offset / 2), PLAYER_X);
                    leaderObject.y_ = AppData.ClampMin(PLAYER_Y + 5 - offset, PLAYER_Y);
                }
            }
            else if ((this.state_ == 1) || (this.state_ == 2))
            {
                // While this balance check returns true, nothing further runs in this pass.
                if (TapjoyForm.AcquireBalance())
                {
                    return true;
                }
                this.apdat_.UpdateArenaLog();
                // guerrillaCheckFrame_ % 40 puts the arena-challenger event check on phase 10 and
                // the field refresh on phase 30. Each runs once every 40 passes, on different
                // passes.
                if (((this.guerrillaCheckFrame_ % 40) == 10) && this.apdat_.Check(0x1000000000000L) && !this.apdat_.CheckAlreadyEvent(0x268) && (this.apdat_.GetArenaChallenger() != null))
                {
                    this.apdat_.ExecEvent(0x268);
                }
                if ((this.guerrillaCheckFrame_ % 40) == 30)
                {
                    this.apdat_.UpdateGuerrillaField(true);
                }
                this.guerrillaCheckFrame_++;
                // Campaigns are refreshed when 5000 ms have passed since the last refresh. On
                // every 20th pass they are also refreshed when calendar field 2 differs from the
                // value stored at the last refresh.
                this.lastUpdateCampaignCheck_ += 1L;
                if (((AppData.GetTimeMillis() - this.lastUpdateCampaignTime_) >= 0x1388L) || (((this.lastUpdateCampaignCheck_ % 20L) == 0L) && (this.lastUpdateCampaignDay_ != this.apdat_.GetCalendar(null, false)[2])))
                {
                    this.apdat_.UpdateCampaigns();
                    this.lastUpdateCampaignTime_ = AppData.GetTimeMillis();
                    this.lastUpdateCampaignDay_ = this.apdat_.GetCalendar(null, false)[2];
                }
                // The counter is read before it is bumped, so boot days are checked on the first
                // pass and then every 20th. When UpdateBootDays returns true, the pass ends.
                bool checkBootDays = (this.bootDayCheckFrame_ % 20) == 0;
                this.bootDayCheckFrame_++;
                if (checkBootDays && this.UpdateBootDays())
                {
                    return true;
                }
                // The opening event of each state fires once, event 100 in state 1 and 0x15a in
                // state 2. The pass returns false right after it.
                if (!this.apdat_.CheckAlreadyEvent(100) && (this.state_ == 1))
                {
                    this.apdat_.ExecEvent(100, (string)this.apdat_.save_.strs[0], null);
                    return false;
                }
                if ((this.state_ == 2) && !this.apdat_.CheckAlreadyEvent(0x15a))
                {
                    this.apdat_.ExecEvent(0x15a);
                    return false;
                }
                // A stored arena result dialog is pushed once, and the field is cleared so it is
                // not pushed again.
                if (this.dialogArenaResult_ != null)
                {
                    base.Push(this.dialogArenaResult_);
                    this.dialogArenaResult_ = null;
                    return true;
                }
                // ints[0x1d] holds a finished sortie result: 1 and 0 are the two outcomes, and -1
                // means none is pending. Every path through this block sets it back to -1, so the
                // result is handled only once. What the result changes is saved once the update
                // reaches the reserved autosave below.
                if (this.apdat_.save_.ints[0x1d] != -1)
                {
                    // The flag is set before the early returns below. Even when this pass returns
                    // early, the save happens on a later pass that reaches the reserved-autosave
                    // step.
                    this.ReserveAutoSave = true;
                    AreaData area = this.apdat_.areaData_[this.apdat_.save_.ints[0x1a]];
                    StageData stage = this.apdat_.stageData_[this.apdat_.save_.ints[0x1b]];
                    // When lngs[6] is non-zero, lngs[3] is moved so that the gap between lngs[6]
                    // and lngs[3] is kept, measured from now. With lngs[3] 1000, lngs[6] 4000 and
                    // now 10000, the gap is 3000 and lngs[3] becomes 7000. A negative gap counts
                    // as 0.
                    if (this.apdat_.save_.lngs[6] != 0L)
                    {
                        long pausedTime = this.apdat_.save_.lngs[6] - this.apdat_.save_.lngs[3];
                        if (pausedTime < 0L)
                        {
                            pausedTime = 0L;
                        }
                        this.apdat_.save_.lngs[3] = AppData.GetTimeMillis() - pausedTime;
                        this.apdat_.save_.lngs[6] = 0L;
                    }
                    this.apdat_.save_.lngs[6] = 0L;
                    // Quest slots take priority. With ints[0x4b] set, its quest is completed
                    // whatever the outcome, and the slot is cleared. With ints[0x1c] set, the
                    // quest is completed on outcome 1 and failed otherwise; that slot is cleared
                    // only when no quest is found for it. Stage progress below runs only when
                    // neither slot is set.
                    if (this.apdat_.save_.ints[0x4b] != -1)
                    {
                        Quest quest = this.apdat_.GetQuest(this.apdat_.save_.ints[0x4b]);
                        if (quest != null)
                        {
                            this.apdat_.CompleteQuest(quest, false);
                        }
                        this.apdat_.save_.ints[0x4b] = -1;
                    }
                    else if (this.apdat_.save_.ints[0x1c] != -1)
                    {
                        Quest quest = this.apdat_.GetQuest(this.apdat_.save_.ints[0x1c]);
                        if (quest != null)
                        {
                            if (this.apdat_.save_.ints[0x1d] == 1)
                            {
                                this.apdat_.CompleteQuest(quest, false);
                            }
                            else
                            {
                                this.apdat_.FailedQuest(quest, false);
                            }
                        }
                        else
                        {
                            this.apdat_.save_.ints[0x1c] = -1;
                        }
                    }
                    else
                    {
                        if (this.apdat_.save_.ints[0x1d] == 0)
                        {
                            // On outcome 0 with ints[0x20] at 1, one event runs, another is ended
                            // and its count is set to 1.
                            if (this.apdat_.save_.ints[0x20] == 1)
                            {
                                this.apdat_.ExecEvent(0x9a);
                                this.apdat_.EndEvent(0x9b);
                                this.apdat_.eventNum_[0x9b] = 1;
                            }
                            else
                            {
                                // Otherwise one event is drawn uniformly from a list of
                                // candidates. The list always holds 0x9a, gets three more when
                                // flag 4 is on, and gets two per mercenary in the battle team,
                                // tagged with that member's id. Flag 4 with one mercenary gives 6
                                // candidates, each with a 1 in 6 chance. A tagged pick stores the
                                // id in ints[6] before its event runs.
                                Vector candidates = new Vector();
                                candidates.AddElement(new int[] { 0x9a });
                                if (this.apdat_.Check(4L))
                                {
                                    candidates.AddElement(new int[] { 420 });
                                    candidates.AddElement(new int[] { 0x1a5 });
                                    candidates.AddElement(new int[] { 0x1a6 });
                                }
                                for (int i = 0; i < this.apdat_.battleTeam_.Length; i++)
                                {
                                    data.Character member = this.apdat_.battleTeam_[i];
                                    if ((member != null) && member.IsMercenary())
                                    {
                                        candidates.AddElement(new int[] { 0x1a7, member.id_ });
                                        candidates.AddElement(new int[] { 0x1a8, member.id_ });
                                    }
                                }
                                int pick = Util.Random(candidates.Size());
                                int[] chosen = (int[]) candidates.ElementAt(pick);
                                if (1 < chosen.Length)
                                {
                                    this.apdat_.save_.ints[6] = chosen[1];
                                }
                                this.apdat_.ExecEvent(chosen[0]);
                            }
                        }
                        // A win without flag 4 fires an event, opens the contract dialog and
                        // returns at once, before the stage bookkeeping below.
                        if (!this.apdat_.Check(4L) && (this.apdat_.save_.ints[0x1d] == 1))
                        {
                            this.apdat_.ExecEvent(0x99);
                            this.dialog_ = SubForm.MakeDialog(MyFormBase.LT("秘書契約を交わします"), MyFormBase.LT("はい\tいいえ"));
                            this.dialog_.dialogId_ = DLGID_CONTRACT_MINAKO;
                            return base.Push(this.dialog_);
                        }
                        if (this.apdat_.save_.ints[0x1d] == 1)
                        {
                            // The first win on a stage sets its state to 2 and records its area
                            // and id in the play-point fields; every win adds to clearCnt_.
                            if (stage.state_ != 2)
                            {
                                stage.ChangeState(2);
                                this.apdat_.playPointClearArea_ = stage.area_;
                                this.apdat_.playPointClearStage_ = stage.id_;
                            }
                            stage.clearCnt_++;
                            if (stage.IsChallenge())
                            {
                                // A challenge stage moves the challenge counter forward only when
                                // its stageNo_ is at or beyond the counter. With the counter at 3,
                                // clearing stage 3 moves it to 4, and replaying stage 2 leaves it
                                // unchanged.
                                if (stage.stageNo_ >= this.apdat_.save_.ints[AppData.SAVEI_CHALLENGE_STAGE])
                                {
                                    this.apdat_.save_.ints[AppData.SAVEI_CHALLENGE_STAGE]++;
                                    this.apdat_.save_.ints[130] = -1;
                                }
                            }
                            else if ((stage.stageNo_ + 1) < area.stages_.Length)
                            {
                                // When the area has a later stage and that stage is still in state
                                // 0, a popup script carrying the stage id is queued, and ints[130]
                                // is set to -1.
                                StageData nextStage = this.apdat_.stageData_[area.stages_[stage.stageNo_ + 1]];
                                if (nextStage.state_ == 0)
                                {
                                    this.apdat_.AddPopupScriptBuffer(new int[] { 0x13, nextStage.id_ }, -1, null);
                                    this.apdat_.save_.ints[130] = -1;
                                }
                            }
                            else if (area.state_ != 2)
                            {
                                // Winning the last stage of an area not yet cleared marks the area
                                // cleared. In debug builds the time since lngs[13] is logged. The
                                // area's clear script runs when it is non-empty, then the clear
                                // event fires with the area name. The outcome slot is reset here
                                // because this path returns before the reset below.
                                area.ChangeState(2);
                                long elapsed = AppData.GetTimeMillis() - this.apdat_.save_.lngs[13];
                                int[] elements = AppData.GetTimeElements(elapsed);
                                int days = elements[4];
                                int hours = elements[3];
                                if (Config.DEBUG)
                                {
                                    this.apdat_.save_.strs[2] = this.apdat_.save_.strs[2] + MyFormBase.LT("<0>日 <1>時 <2> <3>\n", Format(days, 2) + "\t" + Format(hours, 2) + "\t" + Format(this.apdat_.save_.ints[24], 2) + "\t" + area.name_);
                                }
                                if (area.clearScript_.Length != 0)
                                {
                                    this.apdat_.ExecuteScript(area.clearScript_, true, area.name_, null, 0);
                                }
                                this.apdat_.ExecEvent(0xad, area.name_);
                                this.apdat_.save_.ints[0x1d] = -1;
                                return true;
                            }
                        }
                    }
                    this.apdat_.save_.ints[0x1d] = -1;
                }
                // While flag 0x2000000000 is on, every pass that gets here pushes the ending form.
                if (this.apdat_.Check(0x2000000000L))
                {
                    return base.Push(new SubForm(SubForm.TYPE_ENDING));
                }
                // The first two wappens each fire their own event once they have been obtained,
                // one per pass.
                if (!this.apdat_.CheckAlreadyEvent(0x228) && this.apdat_.wappenData_[0].HasGet())
                {
                    this.apdat_.ExecEvent(0x228, this.apdat_.wappenData_[0].name_);
                    return true;
                }
                if (!this.apdat_.CheckAlreadyEvent(0x229) && this.apdat_.wappenData_[1].HasGet())
                {
                    this.apdat_.ExecEvent(0x229, this.apdat_.wappenData_[1].name_);
                    return true;
                }
                // ints[0x8e] at 1 runs event 555 and opens the dialog whose answer the 8011
                // handler above stores. A value of 2 runs event 556 once and sets the slot to -1
                // so neither branch fires again.
                if (this.apdat_.save_.ints[0x8e] == 1)
                {
                    this.apdat_.ExecEvent(555);
                    this.dialog_ = SubForm.MakeDialog(MyFormBase.LT("レビューしますか？\n今なら青空ﾒﾀﾞﾙ30枚GET!!"), MyFormBase.LT("はい\tあとで"));
                    this.dialog_.dialogId_ = 8011;
                    base.Push(this.dialog_);
                    return true;
                }
                if (this.apdat_.save_.ints[0x8e] == 2)
                {
                    this.apdat_.save_.ints[0x8e] = -1;
                    this.apdat_.ExecEvent(556);
                    return true;
                }
                // Buffered gifts are applied by type: 10 adds one to an item's stock, 0 adds
                // parts, 2 registers an airplane and pushes a form for it. Other types are
                // skipped. The buffer is cleared and the game saved after the loop, so each gift
                // is applied once. The pass ends only when at least one airplane form was pushed.
                if (this.apdat_.lotteryGiftBuffer_.Count > 0)
                {
                    int acquiredPlanes = 0;
                    for (int i = 0; i < this.apdat_.lotteryGiftBuffer_.Count; i++)
                    {
                        DataPack gift = (DataPack) this.apdat_.lotteryGiftBuffer_[i];
                        if (gift.type_ == 10)
                        {
                            Item item = gift.GetItem();
                            item.AddStock(1L);
                            item.GetData().new_ = false;
                        }
                        else if (gift.type_ == 0)
                        {
                            Parts parts = gift.GetParts();
                            this.apdat_.AddStockParts(parts);
                            parts.GetData().new_ = false;
                        }
                        else if (gift.type_ == 2)
                        {
                            Airplane plane = gift.GetPlane();
                            plane.GetData().SetAcquire();
                            plane.Regist();
                            this.apdat_.AddAirplane(plane);
                            SubForm planeForm = new SubForm(0x16);
                            planeForm.airplane_ = plane;
                            planeForm.arg1_ = 2;
                            base.Push(planeForm);
                            acquiredPlanes++;
                        }
                    }
                    this.ResetOffscreen();
                    this.apdat_.lotteryGiftBuffer_.Clear();
                    this.apdat_.SaveGame();
                    if (acquiredPlanes > 0)
                    {
                        return true;
                    }
                }
                // While airplanes exceed the maximum, each pass that gets here fires the event and
                // pushes the sale-select form with arg1_ 1.
                if (this.apdat_.airplanes_.Size() > this.apdat_.GetAirplaneMax())
                {
                    this.apdat_.ExecEvent(0x227);
                    SubForm overflowForm = new SubForm(SubForm.TYPE_SALE_PLANE_SELECT);
                    overflowForm.arg1_ = 1;
                    return base.Push(overflowForm);
                }
                // The checks from here to the durability tip are one-time events, gated by
                // CheckAlreadyEvent. Each ends the pass when it fires, so at most one of them runs
                // per pass.
                if ((!this.apdat_.CheckAlreadyEvent(0xa1) && (this.apdat_.save_.ints[0x23] == 1)) && this.apdat_.Check(4L))
                {
                    this.apdat_.ExecEvent(0xa1);
                    return true;
                }
                if ((!this.apdat_.CheckAlreadyEvent(0xa2) && (this.apdat_.save_.ints[0x24] == 1)) && (this.apdat_.Check(4L) && !this.apdat_.CheckAlreadyEvent(0x1df)))
                {
                    this.apdat_.ExecEvent(0xa2);
                    return true;
                }
                if (!this.apdat_.CheckAlreadyEvent(0xa3) && (this.apdat_.save_.ints[15] > 0))
                {
                    this.apdat_.ExecEvent(0xa3);
                    return true;
                }
                if (!this.apdat_.CheckAlreadyEvent(0x89) && (this.apdat_.airplanes_.Size() > 0))
                {
                    this.apdat_.ExecEvent(0x89);
                    return true;
                }
                if (((this.apdat_.salvageAirplanes_.Size() > 0) && this.apdat_.Check(4L)) && !this.apdat_.CheckAlreadyEvent(0xb8))
                {
                    Airplane salvagePlane = (Airplane) this.apdat_.salvageAirplanes_.FirstElement();
                    this.apdat_.ExecEvent(0xb8, salvagePlane.GetName() + "\t" + this.apdat_.areaData_[salvagePlane.fallField_].name_);
                    return true;
                }
                // The tip names the first airplane whose durability is above 1 and below 75
                // percent of its maximum, in integer math. With a maximum of 200 the limit is 150,
                // so 120 qualifies and 1 does not.
                if (!this.apdat_.CheckAlreadyEvent(0xbb))
                {
                    for (int i = 0; i < this.apdat_.airplanes_.Size(); i++)
                    {
                        Airplane plane = (Airplane) this.apdat_.airplanes_.ElementAt(i);
                        if ((1 < plane.durability_) && (plane.durability_ < ((plane.GetDurabilityMax(false) * 0x4b) / 100)))
                        {
                            this.apdat_.ExecEvent(0xbb, plane.GetName(), new int[] { plane.GetRepairCost() });
                            return true;
                        }
                    }
                }
                if (((this.apdat_.save_.ints[50] > 0) && this.apdat_.Check(0x1000L)) && !this.apdat_.CheckAlreadyEvent(0xcf))
                {
                    this.apdat_.ExecEvent(0xcf);
                    return true;
                }
                // Until event 0x9b is done and while ints[0x20] is at least 2, ints[0x5c] counts
                // passes. When it reaches 60, ints[6] is set to 0 or 5 depending on flag 4 and the
                // event fires. The pass is not ended here.
                if (!this.apdat_.CheckAlreadyEvent(0x9b) && (this.apdat_.save_.ints[0x20] >= 2))
                {
                    this.apdat_.save_.ints[0x5c] += 1;
                    if (this.apdat_.save_.ints[0x5c] >= 60)
                    {
                        this.apdat_.save_.ints[6] = (this.apdat_.Check(4L) ? 0 : 5);
                        this.apdat_.ExecEvent(0x9b);
                    }
                }
                // rackMoneyCountArbeit_ counts passes in a row in which lngs[1] is below 1000,
                // flag 4 is on and event 0x115 is not done. Any other pass resets it to 0. At 5,
                // event 0x114 fires if it has not run, otherwise 0x115, and the count of 0x115 is
                // set to 1.
                if ((!this.apdat_.CheckAlreadyEvent(0x115) && (this.apdat_.save_.lngs[1] < 0x3e8L)) && this.apdat_.Check(4L))
                {
                    this.rackMoneyCountArbeit_++;
                    if (this.rackMoneyCountArbeit_ >= 5)
                    {
                        if (!this.apdat_.CheckAlreadyEvent(0x114))
                        {
                            this.apdat_.ExecEvent(0x114);
                        }
                        else
                        {
                            this.apdat_.ExecEvent(0x115);
                        }
                        this.apdat_.eventNum_[0x115] = 1;
                        return true;
                    }
                }
                else
                {
                    this.rackMoneyCountArbeit_ = 0;
                }
                // This event fires when ints[0x43] is greater than ints[0x44]; the pass continues
                // afterwards.
                if (!this.apdat_.CheckAlreadyEvent(0x116) && (this.apdat_.save_.ints[0x43] > this.apdat_.save_.ints[0x44]))
                {
                    this.apdat_.ExecEvent(0x116);
                }
                // Each mercenary with no sorties left adds one to its own wait counter on each
                // pass. The first one to reach 15 fires the expiry event, gets its form and ends
                // the pass.
                for (int i = 0; i < this.apdat_.members_.Size(); i++)
                {
                    data.Character member = (data.Character) this.apdat_.members_.ElementAt(i);
                    if (member.IsMercenary() && (member.GetSortieRemain() <= 0))
                    {
                        member.mercenaryExpireWait_++;
                        if (member.mercenaryExpireWait_ >= 15)
                        {
                            this.apdat_.ExecEvent(0xda, member.name_);
                            SubForm expireForm = new SubForm(SubForm.TYPE_MERCENARY_EXPIRED);
                            expireForm.chara_ = member;
                            base.Push(expireForm);
                            return true;
                        }
                    }
                }
                // At frame_ % 60 == 15, the first active quest whose clear check passes fires the
                // event, and the loop stops there, so at most one quest is named per check.
                if (((this.frame_ % 60) == 15) && !this.apdat_.CheckAlreadyEvent(0xe3))
                {
                    for (int i = 0; i < this.apdat_.questList_.Size(); i++)
                    {
                        Quest quest = (Quest) this.apdat_.questList_.ElementAt(i);
                        if ((quest.state_ == 1) && quest.CheckClear())
                        {
                            this.apdat_.ExecEvent(0xe3, quest.GetName());
                            break;
                        }
                    }
                }
                // The first item in stock that can be used in the cafe fires this event and ends
                // the pass.
                if (!this.apdat_.CheckAlreadyEvent(0x202) && ((this.apdat_.save_.ints[AppData.SAVEI_GET_USETOOL] == 1) && this.apdat_.Check(4L)))
                {
                    for (int i = 0; i < this.apdat_.itemData_.Length; i++)
                    {
                        if (((this.apdat_.itemData_[i] != null) && this.apdat_.itemData_[i].IsUseCafe()) && (this.apdat_.itemData_[i].GetStock() > 0L))
                        {
                            this.apdat_.ExecEvent(0x202, this.apdat_.itemData_[i].name_);
                            return true;
                        }
                    }
                }
                // ints[0x75] holds a selected item index, or -1 for none. When that item runs out,
                // the selection is cleared. Otherwise, once lngs[0x17] ms have passed since
                // lngs[0x16], the event fires and the use form is pushed with mode_ 1.
                if (this.apdat_.save_.ints[0x75] != -1)
                {
                    ItemData cafeItem = this.apdat_.itemData_[this.apdat_.save_.ints[0x75]];
                    if (cafeItem.GetStock() == 0L)
                    {
                        this.apdat_.save_.ints[0x75] = -1;
                    }
                    else
                    {
                        long elapsed = AppData.GetTimeMillis() - this.apdat_.save_.lngs[0x16];
                        if (this.apdat_.save_.lngs[0x17] <= elapsed)
                        {
                            this.apdat_.ExecEvent(0x205, cafeItem.GetName());
                            SubForm cafeForm = new SubForm(SubForm.TYPE_USE_TOOL_CHARA);
                            cafeForm.mode_ = 1;
                            cafeForm.itemData_ = cafeItem;
                            cafeForm.arg1_ = 1;
                            return base.Push(cafeForm);
                        }
                    }
                }
                // A non-null result pushes the lost-airplane form with that list.
                Vector lostAirplanes = this.apdat_.GetSalvageLostAirplanes();
                if (lostAirplanes != null)
                {
                    SubForm lostForm = new SubForm(SubForm.TYPE_LOST_PLANE);
                    lostForm.ary1_ = lostAirplanes;
                    return base.Push(lostForm);
                }
                // At frame_ % 60 == 5, all stock of item 0x287 moves to item 0x288. This happens
                // when calendar field 1 is not 12, or is 12 with field 2 at least 25: with field 1
                // at 12, day 10 keeps the stock and day 25 moves it.
                if (((this.frame_ % 60) == 5) && (this.apdat_.GetStockItem(0x287) > 0L))
                {
                    int[] calendar = this.apdat_.GetCalendar(null, false);
                    if ((calendar[1] != 12) || ((calendar[1] == 12) && (calendar[2] >= 0x19)))
                    {
                        int count = (int)this.apdat_.GetStockItem(0x287);
                        this.apdat_.SubStockItem(0x287, count);
                        this.apdat_.AddStockItem(0x288, count);
                        this.apdat_.AddPopupMessage(0, MyFormBase.LT("<co=60,100,200>ｸﾘｽﾏｽ･ｿｯｸｽ</co>にﾌﾞﾚｾﾞﾝﾄが入ってますよ"));
                    }
                }
                this.apdat_.UpdateChallengeTicket();
                // With the close flag set and at least one ticket, the challenge area reopens: the
                // flag and the medal count go to 0 and a popup names the area.
                if ((this.apdat_.save_.ints[AppData.SAVEI_CHALLENGE_CLOSE] == 1) && (this.apdat_.save_.ints[AppData.SAVEI_CHALLENGE_TICKET] > 0))
                {
                    this.apdat_.save_.ints[AppData.SAVEI_CHALLENGE_CLOSE] = 0;
                    this.apdat_.save_.ints[AppData.SAVEI_CHALLENGE_MEDAL] = 0;
                    this.apdat_.AddPopupMessage(0, MyFormBase.LT("<co=60,100,200><0></co>の通行許可が下りました", this.apdat_.challengeArea_.name_));
                }
                // keyInvalidWait_ goes down by one on every pass that gets here, with no lower
                // bound set in this method.
                this.keyInvalidWait_--;
                this.apdat_.UpdateAuraGauge();
                for (int i = 0; i < this.apdat_.members_.Size(); i++)
                {
                    data.Character member = (data.Character) this.apdat_.members_.ElementAt(i);
                    member.UpdateAura();
                }
                // Index 0 of the notices is active when ints[0x45] is 1, and index 1 when salvage
                // airplanes exist; any other index is never active. An active notice that is not
                // locked is shown only while no popup message or popup script is queued. It then
                // locks, starting at frame -10 when it is the first shown this pass and -30
                // otherwise, so two notices stagger.
                int shownNotices = 0;
                for (int i = 0; i < this.noticeGarbageLock_.Length; i++)
                {
                    bool noticeActive = false;
                    if (i == 0)
                    {
                        noticeActive = this.apdat_.save_.ints[0x45] == 1;
                    }
                    if (i == 1)
                    {
                        noticeActive = this.apdat_.salvageAirplanes_.Size() > 0;
                    }
                    if (noticeActive)
                    {
                        if ((!this.noticeGarbageLock_[i] && (this.apdat_.popupMessages_.Size() == 0)) && (this.apdat_.popupScriptBuffer_.Size() == 0))
                        {
                            this.noticeGarbageLock_[i] = true;
                            this.noticeGarbageShow_[i] = true;
                            if (shownNotices == 0)
                            {
                                this.noticeGarbageFrame_[i] = -10;
                            }
                            else
                            {
                                this.noticeGarbageFrame_[i] = -30;
                            }
                            shownNotices++;
                            if (i == 0)
                            {
                                // Notice 0 takes the remaining sweep time. Notice 1 starts from
                                // long.MaxValue and keeps the smallest salvage time limit, so it
                                // shows the airplane due soonest.
                                this.noticeGarbageRemaining_[i] = this.apdat_.GetRemainingSweepTime();
                            }
                            else
                            {
                                this.noticeGarbageRemaining_[i] = 0x7fffffffffffffffL;
                                for (int k = 0; k < this.apdat_.salvageAirplanes_.Size(); k++)
                                {
                                    Airplane salvagePlane = (Airplane) this.apdat_.salvageAirplanes_.ElementAt(k);
                                    long timeLimit = salvagePlane.GetSalvageTimeLimit();
                                    if (timeLimit < this.noticeGarbageRemaining_[i])
                                    {
                                        this.noticeGarbageRemaining_[i] = timeLimit;
                                    }
                                }
                            }
                        }
                        continue;
                    }
                    // An inactive notice has its lock and show flags cleared, so it can appear
                    // again the next time it becomes active.
                    this.noticeGarbageLock_[i] = false;
                    this.noticeGarbageShow_[i] = false;
                }
                // After frame 15, pending points in ints[0x29] move into ints[40] in steps. When a
                // next rank exists, each step is one thirtieth of its requirement, at least 1:
                // with a requirement of 900 and 90 pending, three passes move 30 each. With no
                // next rank, the pending value is taken and ints[40] is then set to 0.
                if (this.frame_ > 15)
                {
                    if (this.apdat_.save_.ints[0x29] > 0)
                    {
                        int nextRankPoint = this.apdat_.GetNextRankPoint();
                        int gain = this.apdat_.save_.ints[0x29];
                        if (nextRankPoint != -1)
                        {
                            gain = AppData.ClampMin(nextRankPoint / 30, 1);
                        }
                        this.apdat_.save_.ints[40] += gain;
                        this.apdat_.save_.ints[0x29] -= gain;
                        if (nextRankPoint == -1)
                        {
                            this.apdat_.save_.ints[40] = 0;
                        }
                    }
                    // The loop takes the requirement out of ints[40] and ranks up until the points
                    // fall short or no next rank exists. One pass can gain several ranks, and the
                    // form then shows the old and new rank together.
                    int oldRank = this.apdat_.save_.ints[24];
                    while (true)
                    {
                        int requiredPoint = this.apdat_.GetNextRankPoint();
                        if (requiredPoint == -1)
                        {
                            break;
                        }
                        if (requiredPoint <= this.apdat_.save_.ints[40])
                        {
                            this.apdat_.save_.ints[40] -= requiredPoint;
                            this.apdat_.RankUp();
                            continue;
                        }
                        break;
                    }
                    if (oldRank < this.apdat_.save_.ints[24])
                    {
                        SubForm rankUpForm = new SubForm(SubForm.TYPE_RANKUP);
                        rankUpForm.value1_ = oldRank;
                        rankUpForm.value2_ = this.apdat_.save_.ints[24];
                        return base.Push(rankUpForm);
                    }
                }
                // When UpdateQuest returns true, the pass ends before the hangar and popup steps.
                bool questUpdated = this.apdat_.UpdateQuest();
                if (questUpdated)
                {
                    return true;
                }
                this.apdat_.UpdateGuildRankOrTechnology();
                // Each balloon hide frame is bounded at 10000.
                for (int i = 0; i < this.apdat_.fukidashiHideFrame_.Length; i++)
                {
                    this.apdat_.fukidashiHideFrame_[i] = AppData.ClampMax(this.apdat_.fukidashiHideFrame_[i], 0x2710);
                }
                // After the hangar update, a form it pushed on top stops the pass.
                this.apdat_.hangar_.Update();
                if (!this.apdat_.IsTopForm(this))
                {
                    return true;
                }
                // A floor in state 1 is done when buildTimeLength_ - (now - buildTimeBegin_) is 0
                // or less. With a start at 0, a length of 60000 and now at 61000, the result is
                // -1000, so it finishes. Every finished floor is reset with its model and
                // collected, and one event and one form cover them all.
                Vector finishedFloors = null;
                for (int i = 0; i < this.apdat_.hangar_.floors_.Length; i++)
                {
                    for (int k = 0; k < this.apdat_.hangar_.floors_[i].Length; k++)
                    {
                        HangarFloor floor = this.apdat_.hangar_.floors_[i][k];
                        if ((floor != null) && (floor.state_ == 1))
                        {
                            long remaining = floor.buildTimeLength_ - (AppData.GetTimeMillis() - floor.buildTimeBegin_);
                            if (remaining <= 0L)
                            {
                                floor.Init(floor.modelId_);
                                if (finishedFloors == null)
                                {
                                    finishedFloors = new Vector();
                                }
                                finishedFloors.Add(floor);
                            }
                        }
                    }
                }
                if (finishedFloors != null)
                {
                    this.apdat_.ExecEvent(0x221);
                    SubForm floorForm = new SubForm(SubForm.TYPE_BUILD_FINISH);
                    floorForm.ary1_ = finishedFloors;
                    return base.Push(floorForm);
                }
                // The autosave reserved by the sortie result runs only when no check above ended
                // the pass first; otherwise the flag carries over to a later pass.
                if (this.ReserveAutoSave)
                {
                    this.apdat_.AutoSave();
                    this.ReserveAutoSave = false;
                }
                this.errLine_ = 12;
                // Each buffered popup script counts timing[1] down by one per pass while it is
                // above zero. The first entry at zero or below is picked. Entries are object
                // arrays: script, message type, message, timing.
                int readyIndex = -1;
                for (int i = 0; i < this.apdat_.popupScriptBuffer_.Size(); i++)
                {
                    object[] entry = (object[]) this.apdat_.popupScriptBuffer_.ElementAt(i);
                    int[] timing = (int[]) entry[3];
                    if (timing[1] > 0)
                    {
                        timing[1]--;
                    }
                    if ((readyIndex == -1) && (timing[1] <= 0))
                    {
                        readyIndex = i;
                    }
                }
                // The picked entry runs only while no popup message is showing, and it is removed
                // before its script executes. The script's second argument is true only when the
                // message is empty; a non-empty message is then shown as a popup built from the
                // timing values.
                if ((this.apdat_.popupMessages_.Size() == 0) && (readyIndex != -1))
                {
                    object[] entry = (object[]) this.apdat_.popupScriptBuffer_.ElementAt(readyIndex);
                    this.apdat_.popupScriptBuffer_.RemoveElementAt(readyIndex);
                    string message = (string) entry[2];
                    this.apdat_.ExecuteScript((int[]) entry[0], 0 == StringEx.Length(message), null, null, null);
                    if (StringEx.Length(message) > 0)
                    {
                        int messageType = ((JInteger) entry[1]).IntValue();
                        int[] timing = (int[]) entry[3];
                        this.apdat_.AddPopupMessage(messageType, message, timing[2], -1, 0x2c, timing[1], true, timing[0]);
                    }
                }
                // An event with hour_ set waits until the hour read at the start of the pass
                // matches, then clears hour_ so its wait_ countdown begins. When wait_ reaches 0
                // the event is removed, and i and delayCount step back so the next entry is not
                // skipped. The character id goes into ints[6] before the script runs.
                int delayCount = this.apdat_.delayEvents_.Size();
                for (int i = 0; i < delayCount; i++)
                {
                    DelayEvent delayEvent = (DelayEvent) this.apdat_.delayEvents_.ElementAt(i);
                    if (delayEvent.hour_ != -1)
                    {
                        if (hour == delayEvent.hour_)
                        {
                            delayEvent.hour_ = -1;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    delayEvent.wait_--;
                    if (delayEvent.wait_ <= 0)
                    {
                        this.apdat_.delayEvents_.RemoveElementAt(i);
                        i--;
                        delayCount--;
                        this.apdat_.save_.ints[6] = delayEvent.chara_;
                        this.apdat_.ExecuteScript(delayEvent.script_, true, delayEvent.args_, delayEvent.argi_, delayEvent.line_);
                    }
                }
                this.errLine_ = 13;
                // Sound-bank frames, and the debug key that adds 100000 to lngs[1], happen only on
                // a pass with frameCount zero.
                if (frameCount == 0)
                {
                    this.apdat_.resCom_.seb[1].Frame();
                    this.apdat_.resCom_.seb[2].Frame();
                    if (Config.DEBUG_MONEYUP && this.canvas_.CheckKeyRepeat(0x800))
                    {
                        this.apdat_.save_.lngs[1] += 0x186a0L;
                    }
                }
                // Group 1 restarts from its first script on every pass. Higher groups resume at
                // their stored index, so scripts already passed are not checked again.
                this.apdat_.checkScriptIndex_[1] = 0;
                if (this.apdat_.checkScriptWait_ > 0)
                {
                    this.apdat_.checkScriptWait_--;
                }
                else
                {
                    int popupCount = this.apdat_.popupMessages_.Size();
                    int[] scriptIndex = this.apdat_.checkScriptIndex_;
                    bool scriptFound = false;
                    // The scan stops at the first script that is due. If that script added popups
                    // or covered this form, scanning pauses for a random 40 to
                    // 79 frames.
                    for (int i = 1; (i < this.apdat_.checkScriptData_.Length) && !scriptFound; i++)
                    {
                        BaseData[] scripts = this.apdat_.checkScriptData_[i];
                        // Scripts that are not due move the group's index forward. A due script
                        // leaves the index where it is, so the next scan checks it first.
                        while (scriptIndex[i] < scripts.Length)
                        {
                            BaseData script = scripts[scriptIndex[i]];
                            if (script.CheckNotFind() && script.CheckTerm())
                            {
                                if ((popupCount != this.apdat_.popupMessages_.Size()) || !this.apdat_.IsTopForm(this))
                                {
                                    this.apdat_.checkScriptWait_ = 40 + Util.Random(40);
                                }
                                scriptFound = true;
                                break;
                            }
                            scriptIndex[i]++;
                        }
                    }
                }
                // ProgressTime receives 540 seconds along with frameCount; the trial check below
                // adds the same amount.
                int elapsedSeconds = 0x21c;
                this.ProgressTime(elapsedSeconds, frameCount);
                this.errLine_ = 14;
                if (Config.TRIAL_VERSION)
                {
                    int year = this.apdat_.save_.ints[0];
                    int month = this.apdat_.save_.ints[1];
                    int week = this.apdat_.save_.ints[2];
                    int seconds = this.apdat_.save_.ints[3];
                    // The trial ends past year 2, past month 2 of year 2, or in week 3 of that
                    // month once seconds + 540 reaches 86400. For example, year 2, month 2, week 3
                    // and 85900 seconds gives 86440, so the trial ends. The last talk form carries
                    // DLGID_TESTLIMIT, which the handler at the top acts on.
                    if ((year > 2) || ((year == 2) && ((month > 2) || ((month == 2) && ((week == 3) && ((seconds + elapsedSeconds) >= 0x15180))))))
                    {
                        base.Push(SubForm.MakeTalkForm(0, MyFormBase.LT("おつかれさまでした。\nここで体験版は終了となります"), null));
                        base.Push(SubForm.MakeTalkForm(0, MyFormBase.LT("なお製品版では年数制限なく心ゆくまでゲームが遊べ、隣町との合併も可能です。"), null));
                        base.Push(SubForm.MakeTalkForm(0, MyFormBase.LT("このあと正式版のサイトにアクセスすることが出来ます。"), null));
                        this.dialog_ = SubForm.MakeTalkForm(0, MyFormBase.LT("それではまた会いましょう。"), null);
                        this.dialog_.dialogId_ = DLGID_TESTLIMIT;
                        return base.Push(this.dialog_);
                    }
                }
                this.errLine_ = 15;
                // An inactive form stops here, before room objects and key input.
                if (!this.Active())
                {
                    return true;
                }
                // A wappen whose event has run while its airplane is still not acquired, and with
                // no delayed event pending for it, has its event count set back to 0.
                for (int i = 0; i < this.apdat_.wappenData_.Length; i++)
                {
                    WappenData wappen = this.apdat_.wappenData_[i];
                    if ((((wappen != null) && (wappen.plane_ != null)) && this.apdat_.CheckAlreadyEvent(wappen.eventId_)) && (!wappen.plane_.isAcquire_ && !this.apdat_.CheckDelayEvent(wappen.eventId_)))
                    {
                        this.apdat_.eventNum_[wappen.eventId_] = 0;
                    }
                }
                // The flag in ints[0x88] is cleared once 115200000 ms have passed since
                // lngs[0x1b].
                if ((this.apdat_.save_.ints[0x88] == 1) && ((AppData.GetTimeMillis() - this.apdat_.save_.lngs[0x1b]) >= 115200000L))
                {
                    this.apdat_.save_.ints[0x88] = 0;
                }
                this.UpdatePubObjects();
                this.errLine_ = 0x10;
                this.errLine_ = 0x11;
                this.apdat_.UpdatePopupMessage();
                this.GetSceneType();
                // Both room-object lists are walked, first pubObjects_, then the hangar's objects.
                // Objects not in state 1 are updated. Any object in state 1, including one that
                // reaches it during its update, is removed, and i steps back so the next object is
                // not skipped.
                for (int listIndex = 0; listIndex < 2; listIndex++)
                {
                    Vector roomObjects = null;
                    if (listIndex == 1)
                    {
                        roomObjects = this.apdat_.hangar_.roomObjects_;
                    }
                    else
                    {
                        roomObjects = this.apdat_.pubObjects_;
                    }
                    for (int i = 0; i < roomObjects.Size(); i++)
                    {
                        RoomObject roomObject = (RoomObject) roomObjects.ElementAt(i);
                        if (roomObject.state_ != 1)
                        {
                            roomObject.Update();
                        }
                        if (roomObject.state_ == 1)
                        {
                            roomObjects.RemoveElementAt(i);
                            i--;
                        }
                    }
                }
                bool result = true;
                this.errLine_ = 0x13;
                // Key input is read only on a frameCount-zero pass with openWait_ at 0. openWait_
                // counts down afterwards: with openWait_ at 2, two passes skip input and the third
                // reads it.
                if ((frameCount == 0) && (this.openWait_ == 0))
                {
                    result = this.Key();
                }
                if (this.openWait_ > 0)
                {
                    this.openWait_--;
                }
                this.errLine_ = 0x13;
                // The take-data update runs on every pass that reaches the end, and Key's result
                // is returned after it.
                this.apdat_.UpdateTakeData(false);
                return result;
            }
            // States other than 1 and 2, including every opening pass that gets past the steps
            // above, end here with true.
            return true;
        }
    }
}
