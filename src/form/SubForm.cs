/*
 * Runs one frame of a multipurpose dialog, menu or list form whose behaviour is chosen by type_.
 * Each Update first does shared per-frame work: a start-up wait, status box redraw checks and
 * input suppression after a touch. It then consumes the result of any finished background job
 * started through ThreadStart, chosen by thMode_ and thState_. Only after that does it handle
 * input for the current type. A form opens a child by storing it in dialog_ and pushing it, and on
 * a later Update reads the child's result_ and fields and clears dialog_. Save data lives in
 * apdat_.save_ slots and is persisted with AutoSave once a step's changes are complete.
 */
using System;
using System.Collections.Generic;

using kairo.unity.form;

using main;
using data;
using game;
using game.room;


namespace form
{
    using cfg = kairo.common.cfg;

    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Returns true to keep the form running, or the value of the Push or Pop call that ends
        /// the frame's work. The steps run in a fixed order: shared prelude, then background job
        /// results, then the type_ branch. A finished job is therefore handled before any input of
        /// that frame. While a job is still running, most frames end in the job block and the type_
        /// branch is not reached.
        /// </summary>
        public override bool Update()
        {
            // The base class runs its own frame logic before this form's logic, so anything it
            // updates is current for the checks below.
            base.Update();
            // The local manager is fetched from the singleton but used only by the reinforcement
            // animation branch and the arms selection branch. Every other part of the method goes
            // through the formMan_ field.
            FormManager formMan = FormManager.GetInstance();

            // Cleared on every frame. Nothing later in this method sets it again, so a true value
            // set elsewhere lasts at most until the next Update.
            untilActiveHide_ = false;

            // A start-up wait: while wait_ is positive, the whole screen is redrawn and the
            // counter decremented, and the frame ends early. On the frame where the count reaches
            // zero, processing falls through. For example, wait_ 3 returns early on two frames and
            // runs normally on the third.
            if (wait_ > 0) {
                formMan_.DrawAllForms();
                wait_--;
                if (wait_ > 0) {
                    return true;
                }
            }
            // Runs once per form instance, on the first frame past the wait. It records the
            // current background music in backupBgm_ so later code can compare with it or restore
            // it.
            if (!checkBackupBgm_) {
                checkBackupBgm_ = true;
                backupBgm_ = apdat_.GetBgm();
            }

            // The frame counter wraps through the modulo, so it never reaches int.MaxValue and the
            // +1 never overflows. For example, from int.MaxValue - 1 the next value is 0.
            loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
            // Two shared sprite animations are advanced every frame, whatever type_ is.
            apdat_.resCom_.seb[1].Frame();
            apdat_.resCom_.seb[2].Frame();

            //ステータス表示の更新処理
            bool checkFormRedraw = false;
            // Scans the status boxes until one needs a redraw, since the loop condition stops at
            // the first hit. Boxes with no unit or no fighter are skipped.
            for (int i = 0; i < apdat_.statusBox_.Length && !checkFormRedraw; i++) {
                StatusBox statusBox = apdat_.statusBox_[i];
                if (statusBox == null || statusBox.unit_ == null || statusBox.unit_.fighter_ == null) {
                    continue;
                }
                // An active effect, effect type or shock frame on a box forces a redraw even when
                // no value has changed.
                if (statusBox.effect_ != null || statusBox.effType_ != -1 || statusBox.shockFrame_ != -1) {
                    checkFormRedraw = true;
                }
                Fighter fighter = statusBox.unit_.fighter_;
                // Compares each cached value in statusBox.status_ with the fighter's live value.
                // Any difference means the displayed box is stale.
                for (int j = 0; j < StatusBox.STATUSTABLE.Length; j++) {
                    // Slot 3 of the status table is compared with the airplane's durability_
                    // rather than with fighter.status_, so durability changes are also detected
                    // here.
                    int value = j == 3 ? fighter.airplane_.durability_ : fighter.status_[StatusBox.STATUSTABLE[j]]; //耐久力のみ特別な補正
                    if (statusBox.status_[j] != value) {
                        checkFormRedraw = true;
                    }
                }
            }
            // All forms are redrawn at most once per frame, however many boxes changed.
            if (checkFormRedraw) {
                formMan_.DrawAllForms();
            }

            // For 300 ms after touchInvalidTime_, the key buffer is cleared every frame, so input
            // made in that window is dropped. A value of 0 turns the check off.
            if (touchInvalidTime_ != 0L && java.lang.JSystem.CurrentTimeMillis() - touchInvalidTime_ < 300L) {
                canvas_.ClearKeyBuffer();
            }

            // While a job is running (thState_ 1), soft label 58 interrupts the HTTP request. Any
            // exception from the interrupt is swallowed, so the frame goes on.
            if (thState_ == 1 && apdat_.IsPushSoftLabel(58)) {
                try {
                    kairo.unity.io.Http.Interrupt();
                } catch (Exception) {
                }
            }

            //スレッドの処理(終了時の処理)
            if (thState_ != 0) {
                // A running job ends the frame here, except in thMode_ 23. For mode 23, neither
                // the state 2 nor the state 3 branch matches and the finally block leaves state 1
                // alone, so the form keeps handling input while that job runs.
                if (thState_ == 1 && thMode_ != 23) {
                    return true;
                }

                // The service singleton is needed by the support code branch (mode 22) and by the
                // medal shop error path below.
                system.KairoService service = system.KairoService.GetInstance();

                // The try/finally makes sure that, after a completed or failed job is handled,
                // thResult_ is dropped and thState_ returns to 0. This holds even when a branch
                // returns early. Each result is therefore consumed exactly once.
                try {
                    if (thState_ == 2) {
                        // thState_ 2 branches read thResult_ as the job's payload; the cast used
                        // depends on thMode_.
                        if (thMode_ == 0) {
                            // Mode 0 delivers a Character[] candidate list. A type 45 form is
                            // opened with a copy of this form's sortie plan: area, stage, quest,
                            // lunch, inventory and flags. That form later starts job 1 itself, so
                            // mode 1 below runs in the new form and needs these copied fields.
                            dialog_ = new SubForm(45);
                            dialog_.area_ = area_;
                            dialog_.stage_ = stage_;
                            dialog_.quest_ = quest_;
                            dialog_.itemData_ = itemData_;
                            dialog_.qlist1_ = qlist1_;
                            dialog_.value3_ = value3_;
                            dialog_.adventureInventory_ = adventureInventory_;
                            dialog_.enableInventory_ = enableInventory_;
                            // thResult_ is cast to Character[] without a check; mode 0 jobs are
                            // expected to deliver that type.
                            dialog_.consortList_ = (Character[])thResult_;
                            return base.Push(dialog_);

                        } else if (thMode_ == 1) {
                            // Mode 1 commits a sortie: it charges stamina and money, moves command
                            // items from the plan into stock, records the sortie in save slots,
                            // saves and then goes to the runway. Only TYPE_ARENA_PLAN forms use
                            // arenaTeam_, so team stays null for every other form type.
                            ArenaTeam team = null;
                            if (type_ == TYPE_ARENA_PLAN) {
                                team = arenaTeam_;
                            }
                            // Arena sorties raise the arena counter. When there is no arenaLog_,
                            // an offence log entry for the team and the current battle team is
                            // also written at this point.
                            if (type_ == TYPE_ARENA_PLAN) {
                                main.Counter.CountUp(main.Counter.Type.Arena, 1, null);
                                // The battle's log is kept as lost until the battle is won.
                                if (arenaLog_ == null) {
                                    apdat_.AddArenaOffenceLog(team, apdat_.battleTeam_);
                                }
                            }

                            //消費MP
                            int useMp = 0;
                            // The stamina cost is picked by precedence: a replay from arenaLog_
                            // costs 0, then an arena team uses GetArenaCost, then a quest's cost,
                            // then the stage's. With both quest_ and stage_ set, the quest cost
                            // wins.
                            if (arenaLog_ != null) {
                                useMp = 0;
                            } else if (team != null) {
                                useMp = apdat_.GetArenaCost(team);
                            } else if (quest_ != null) {
                                useMp = quest_.GetStaminaCost();
                            } else if (stage_ != null) {
                                useMp = stage_.GetStaminaCost();
                            }
                            // Stamina is reduced only for a positive cost, so the free arena
                            // replay leaves it untouched.
                            if (useMp > 0) {
                                apdat_.SubStamina(useMp);
                            }

                            //バトル関連情報のリセット
                            apdat_.save_.ints[133] = 0;
                            // These three save slots are zeroed as part of the battle reset before
                            // every sortie, arena or not.
                            apdat_.save_.ints[134] = 0;
                            apdat_.save_.ints[143] = 0;

                            //コマンドアイテム関連
                            long departCost = 0L;
                            // When the plan has an inventory, departCost starts from the stage's
                            // departure cost. Slot ints[63] records the lunch item id, or -1 if
                            // there is none.
                            if (enableInventory_) {
                                apdat_.save_.ints[63] = (itemData_ != null ? itemData_.id_ : -1);
                                departCost = stage_ == null ? 0L : stage_.GetDepartCost();
                                // With a lunch item: if value3_ is 0 its price is added to the
                                // cost, otherwise one unit of the stock of itemData_[5] is used
                                // instead of money.
                                if (itemData_ != null) {
                                    if (value3_ == 0) {
                                        departCost += itemData_.GetPrice();
                                    } else {
                                        apdat_.itemData_[5].AddStock(-1);
                                    }
                                }
                                // Each inventory row holds an item index in [0] (-1 for an empty
                                // slot) and a state in [1]. States 0 and 1 both add one unit of
                                // the item to stock, and state 1 also adds its price to the cost.
                                // The row's state is then set to -1 so it is not handled again.
                                // For example, stage cost 100, a bought lunch costing 50 and one
                                // state 1 item costing 30 give a total of 180.
                                for (int i = 0; i < adventureInventory_.Length; i++) {
                                    if (adventureInventory_[i][0] == -1) {
                                        continue;
                                    }
                                    ItemData itemData = apdat_.itemData_[adventureInventory_[i][0]];
                                    // Rows with any other state (including -1 from an earlier
                                    // pass) are left as they are and add nothing to stock or cost.
                                    if (adventureInventory_[i][1] == 0 || adventureInventory_[i][1] == 1) {
                                        apdat_.AddStockItem(itemData.id_, 1L);
                                        if (adventureInventory_[i][1] == 1) {
                                            departCost += itemData.GetPrice();
                                        }
                                        adventureInventory_[i][1] = -1;
                                    }
                                }
                                // advInventoryRecord_ keeps the item index of every slot, -1
                                // included, so the slot layout of the plan is preserved for later
                                // use.
                                apdat_.advInventoryRecord_ = new int[adventureInventory_.Length];
                                for (int i = 0; i < apdat_.advInventoryRecord_.Length; i++) {
                                    apdat_.advInventoryRecord_[i] = adventureInventory_[i][0]; //コマンドアイテム所持情報を保存しておく
                                }

                                // Money is taken once, as the sum of the stage, lunch and bought
                                // item costs.
                                apdat_.SubMoney(departCost);
                            }

                            //コマンドアイテム情報
                            apdat_.advInventory_ = new ItemData[adventureInventory_.Length];
                            // advInventory_ gets one entry per slot in any case. When the plan has
                            // an inventory, the non-empty items are packed to the front and
                            // trailing entries stay null. For example, a record of {-1, 7, 3}
                            // gives {item 7, item 3, null}. Without an inventory, every entry
                            // stays null.
                            if (enableInventory_) {
                                int count = 0;
                                for (int i = 0; i < apdat_.advInventory_.Length; i++) {
                                    if (apdat_.advInventoryRecord_[i] == -1) {
                                        continue;
                                    }
                                    apdat_.advInventory_[count] = apdat_.itemData_[apdat_.advInventoryRecord_[i]];
                                    count++;
                                }
                            }

                            // lngs[6] gets the sortie start time.
                            apdat_.save_.lngs[6] = main.AppData.GetTimeMillis();
                            // A challenge sortie clears ints[121] and uses one challenge ticket;
                            // ClampMin keeps the count from going below 0.
                            if (area_ != null && area_.IsChallenge()) {
                                apdat_.save_.ints[121] = 0;
                                // When the ticket count reaches 0, the challenge is marked closed
                                // and lngs[36] takes the time. For example, 1 ticket becomes 0 and
                                // closes the challenge, and starting from 0 it stays 0 and closes
                                // again.
                                apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET] = main.AppData.ClampMin((int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET] - 1, 0); //挑戦券消費
                                if ((int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET] <= 0) {
                                    //挑戦費用リセット
                                    apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_CLOSE] = 1;
                                    apdat_.save_.lngs[36] = main.AppData.GetTimeMillis();
                                }
                            }

                            // A stage sortie without a quest records the area id and stage id in
                            // ints[129] and ints[130]. For challenge areas, ints[127] copies
                            // ints[123], the level value chosen in the challenge area form.
                            if (quest_ == null && stage_ != null) {
                                apdat_.save_.ints[129] = stage_.GetArea().id_;
                                apdat_.save_.ints[130] = stage_.id_;
                                if (area_.IsChallenge()) {
                                    apdat_.save_.ints[127] = apdat_.save_.ints[123];
                                }
                            }

                            // ints[146] is reset to 0 for every sortie.
                            apdat_.save_.ints[146] = 0;
                            // GameForm reads the sortie's area, stage and quest back from ints[26..28].
                            if (stage_ != null) {
                                apdat_.save_.ints[26] = stage_.area_;
                                apdat_.save_.ints[27] = stage_.id_;
                                apdat_.save_.ints[28] = quest_ == null ? -1 : quest_.id_;
                            }

                            // Sorties into a guerrilla area raise that area's counter.
                            if (area_ != null && area_.IsGuellira()) {
                                main.Counter.CountUp(main.Counter.Type.Guerrilla, 1, area_);
                            }

                            // The stamina and money actually spent are stored in ints[144] and
                            // ints[145]. The long departCost is cast to int for the save slot.
                            apdat_.save_.ints[144] = useMp;
                            apdat_.save_.ints[145] = (int)departCost;

                            // The save happens after every save slot of the sortie is written, so
                            // the stored state includes costs, inventory and timestamps.
                            apdat_.AutoSave();

                            // Airplane resources are refreshed, then images are loaded for each
                            // battle team member's plane. Empty team slots leave a null entry in
                            // the array passed on.
                            apdat_.UpdateAirplaneResource();
                            Airplane[] installPlanes = new Airplane[apdat_.battleTeam_.Length];
                            for (int i = 0; i < installPlanes.Length; i++) {
                                if (apdat_.battleTeam_[i] != null) {
                                    installPlanes[i] = apdat_.battleTeam_[i].plane_;
                                }
                            }
                            apdat_.UpdateAirplaneImages(installPlanes, false);

                            // For a challenge with a job argument, thArgument_ holds {int
                            // challenge type, LobbyPlayer}. Type 1 runs event 519 with the
                            // partner's team name and first member name joined by a tab.
                            if (area_ != null && area_.IsChallenge() && thArgument_ != null) {
                                object[] args = (object[])thArgument_;
                                int challengeType = (int)args[0];
                                LobbyPlayer coopPlayer = (LobbyPlayer)args[1];
                                if (challengeType == 1) {
                                    apdat_.ExecEvent(519, coopPlayer.teamName_ + "\t" + coopPlayer.members_[0].name_);
                                }
                            }

                            // The arena team, the replay log and a zero result are handed to
                            // apdat_ for the battle that follows; forms outside the arena pass
                            // null for the team.
                            apdat_.battleArenaTeam_ = arenaTeam_;
                            apdat_.battleArenaLog_ = arenaLog_;
                            apdat_.battleArenaResult_ = 0;
                            // The runway form is pushed before this form closes with result 1
                            // through Pop(1), so the parent sees a completed plan.
                            base.Push(new RunwayForm(1)); //滑走路に移動
                            return Pop(1);

                        } else if (thMode_ == 2) {
                            // Mode 2 settles a lottery draw. Each prize index in list2_ marks its
                            // row in qlist1_ as acquired, and mode_ 4 with frame_ 0 starts the
                            // result animation, with sound effect 30.
                            LotData lotData = lot_;
                            for (int i = 0; i < list2_.Length; i++) {
                                int itemNo = list2_[i];
                                qlist1_[itemNo][1] = 1; //景品リストを取得済みに
                            }
                            mode_ = 4;
                            frame_ = 0;
                            apdat_.PlaySe(30);

                            // A free draw only clears the free flag. Otherwise the row
                            // qlist3_[selects_[1]] gives the currency (0 points, 1 medals, 2
                            // tickets) and the draw count that multiplies the unit cost.
                            if (lotData.free_) {
                                lotData.free_ = false;
                            } else if (qlist3_[selects_[1]][0] == 0) {
                                // Point payment example: a unit point cost of 10 with a draw count
                                // of 3 in the selected row takes 30 points.
                                apdat_.SubPoint(lotData.GetPointCost() * qlist3_[selects_[1]][1]);
                            } else if (qlist3_[selects_[1]][0] == 2) {
                                lotData.GetTicket().AddStock(-qlist3_[selects_[1]][1]);
                            } else {
                                // Medal payment is counted under the lottery counter before the
                                // medals are removed; the cost is the unit medal cost times the
                                // draw count.
                                int medalCost = lotData.GetMedalCost() * qlist3_[selects_[1]][1];
                                main.Counter.CountUp(main.Counter.Type.Lottery, medalCost, lotData);
                                apdat_.SubMedal(medalCost, 4, new int[0]);
                            }
                            // Saving after the prize flags and the payment keeps both in the same
                            // saved state.
                            apdat_.AutoSave();

                        } else if (thMode_ == 3) {
                            // Mode 3 stores the entered text_ in strs[0] and the two values of
                            // list1_ in ints[51] and ints[52]. It then runs event 91, saves and
                            // closes.
                            apdat_.save_.strs[0] = text_;
                            apdat_.save_.ints[51] = list1_[0];
                            apdat_.save_.ints[52] = list1_[1];
                            apdat_.ExecEvent(91);
                            apdat_.AutoSave();
                            return base.Pop();

                        } else if (thMode_ == 4) {
                            // Mode 4 starts recruiting: it sets recruitRun_ and draws a random
                            // duration with GetRandomTime.
                            apdat_.recruitRun_ = true;
                            apdat_.recruitTimeMax_ = main.AppData.GetRandomTime(new int[] { 1, 2 }); //募集は1～2時間
                            apdat_.ExecEvent(92);
                            // The recruitment fee comes from GetMercenaryRequireCost and is taken
                            // after event 92 runs. The save follows so the running state and the
                            // payment are stored together.
                            int requireCost = GetMercenaryRequireCost();
                            apdat_.SubMoney(requireCost);
                            apdat_.AutoSave();
                            return base.Pop();

                        } else if (thMode_ == 5) {
                            // Mode 5 in a type 16 form completes a contract with the DataPack on
                            // the current page, and opt_[0] of that pack is the contract fee.
                            if (type_ == 16) {
                                DataPack pack = (DataPack)ary1_.ElementAt(page_);
                                Character chara = pack.GetChara();
                                // Like other event calls in this method, ints[6] is set to the
                                // character id further down before events for that character run.
                                int contractCost = pack.opt_[0];
                                apdat_.SubMoney(contractCost);
                                // Characters of type 2 are registered with AddNewCharacter before
                                // Employ; other types are employed directly.
                                if (chara.type_ == 2) {
                                    apdat_.AddNewCharacter(chara);
                                }
                                apdat_.Employ(chara);
                                apdat_.save_.ints[6] = chara.id_;
                                SubForm employForm = new SubForm(TYPE_EMPLOY);
                                employForm.chara_ = chara;
                                base.Push(employForm);
                                // Event 82 runs only the first time any contract is made, because
                                // CheckAlreadyEvent skips it afterwards.
                                if (!apdat_.CheckAlreadyEvent(82)) {
                                    apdat_.ExecEvent(82, chara.name_);
                                }
                                // A character that came from another team (belongTeamId_ not -1)
                                // gets a mercenary log entry for that team.
                                if (chara.belongTeamId_ != -1L) {
                                    apdat_.AddMercenaryLog((int)chara.belongTeamId_, chara.belongNumber_, chara.belongCharaId_);
                                }
                                apdat_.AutoSave();
                                // The contracted entry is removed from both ary1_ and list1_ at
                                // the same index, which keeps the two lists aligned. The page is
                                // then clamped. For example, with 3 entries on page 2 the list
                                // shrinks to 2 and the page becomes 1.
                                ary1_.RemoveElementAt(page_);
                                list1_ = main.Util.ArrayRemove(list1_, page_);
                                // When the list is empty the form closes; otherwise event 216 runs
                                // and the list stays open.
                                page_ = main.AppData.ClampMax(page_, list1_.Length - 1);
                                if (list1_.Length == 0) {
                                    return base.Pop();
                                }
                                apdat_.ExecEvent(216);
                            } else if (type_ == TYPE_MERCENARY_EXPIRED) {
                                // chara is the character on the current page; continueForm gets
                                // it and value1_ from this form.
                                Character chara = apdat_.characters_[list1_[page_]];
                                SubForm continueForm = new SubForm(TYPE_CONTRACT_CONTINUE);
                                continueForm.chara_ = chara;
                                continueForm.value1_ = value1_;
                                base.Push(continueForm);
                                // Renewal charges value1_, resets the sortie count and the expiry
                                // wait, and raises contractContinue_. This happens after the
                                // renewal form is pushed, so that form gets the same character
                                // object.
                                apdat_.save_.ints[6] = chara.id_;
                                apdat_.ExecEvent(220, chara.name_);
                                // The fee value1_ is the same amount given to the renewal form
                                // above.
                                apdat_.SubMoney(value1_);
                                chara.sortieCount_ = 0;
                                chara.mercenaryExpireWait_ = 0;
                                chara.contractContinue_++;
                                if (chara.belongTeamId_ != -1L) {
                                    apdat_.AddMercenaryLog((int)chara.belongTeamId_, chara.belongNumber_, chara.belongCharaId_);
                                }
                                apdat_.AutoSave();
                                return base.Pop();
                            }

                        } else if (thMode_ == 6) {
                            // Mode 6 only restarts the form's own animation at mode_ 1.
                            mode_ = 1;
                            frame_ = 0;

                        } else if (thMode_ == 7) {
                            // Mode 7 opens a friend form for the team that chara_ belongs to, with
                            // the friend id and name wrapped in SecureString. A
                            // TYPE_CONSORT_RESULT form first sets value4_ to 1.
                            if (type_ == TYPE_CONSORT_RESULT) {
                                value4_ = 1;
                            }
                            // FriendForm is constructed with mode 5; it is pushed and its return
                            // value ends the frame.
                            system.form.FriendForm friendForm = new system.form.FriendForm(5);
                            friendForm.friend_ = new system.friend.ui.Friend();
                            friendForm.friend_.friendId_ = new kairo.unity.util.SecureString(chara_.GetBelongTeamId());
                            friendForm.friend_.name_ = new kairo.unity.util.SecureString(chara_.GetBelongTeamName());
                            return base.Push(friendForm);

                        } else if (thMode_ == 8) {
                            // Mode 8 passes bonus index 312 + value1_ - 1 to EstimateBonus, then
                            // closes. For example, value1_ 1 gives 312 and value1_ 3 gives 314.
                            EstimateBonus(chara_, 312 + (value1_ - 1));
                            return base.Pop();

                        } else if (thMode_ == 9) {
                            // Mode 9 hands the downloaded bytes to a RankForm as the second
                            // argument, with 0 as the first.
                            RankForm rankForm = new RankForm();
                            rankForm.arg_ = new object[] { new java.lang.JInteger(0), (byte[])thResult_ };
                            return base.Push(rankForm);

                        } else if (thMode_ == 10) {
                            // Mode 10 opens the challenge area form for apdat_.challengeArea_.
                            dialog_ = new SubForm(TYPE_CHALLENGE_AREA);
                            dialog_.area_ = apdat_.challengeArea_;
                            return base.Push(dialog_);

                        } else if (thMode_ == 14) {
                            // Mode 14 stores the whole challenge plan in apdat_: stage, start
                            // level from ints[123], lunch id, whether a ticket paid for lunch, and
                            // the item index of every inventory slot.
                            apdat_.challengeStage_ = stage_.id_;
                            apdat_.challengeStart_ = (int)apdat_.save_.ints[123];
                            apdat_.challengeLunch_ = itemData_ == null ? -1 : itemData_.id_;
                            apdat_.challengeLunchTicket_ = value3_ == 1;
                            apdat_.challengeItems_ = new int[adventureInventory_.Length];
                            for (int i = 0; i < adventureInventory_.Length; i++) {
                                apdat_.challengeItems_[i] = adventureInventory_[i][0];
                            }
                            // Each of the two qlist1_ rows holds {pilot index, plane index}, with
                            // -1 meaning none. Pilot and plane ids are stored, and -1 is kept for
                            // missing ones.
                            apdat_.challengePilots_ = new int[2];
                            apdat_.challengePlanes_ = new int[2];
                            for (int i = 0; i < 2; i++) {
                                // The plane index is resolved through airplanes_.ElementAt, so it
                                // must refer to the owned plane list at this moment.
                                Character pilot = qlist1_[i][0] == -1 ? null : apdat_.characters_[qlist1_[i][0]];
                                Airplane plane = qlist1_[i][1] == -1 ? null : (Airplane)apdat_.airplanes_.ElementAt(qlist1_[i][1]);
                                apdat_.challengePilots_[i] = pilot == null ? -1 : pilot.id_;
                                apdat_.challengePlanes_[i] = plane == null ? -1 : plane.id_;
                            }
                            // The lobby form receives the plan and the two parts of thResult_:
                            // index 0 is the record array for the lobby list and index 1 is the
                            // single partner record.
                            dialog_ = new SubForm(TYPE_LOBBY);
                            dialog_.area_ = area_;
                            dialog_.stage_ = stage_;
                            dialog_.itemData_ = itemData_;
                            dialog_.adventureInventory_ = adventureInventory_;
                            dialog_.value3_ = value3_;
                            // LobbyPlayer.MakePlayer has overloads for an array of records and for
                            // one record; the casts pick which one is used.
                            dialog_.lobbyList_ = LobbyPlayer.MakePlayer((kairo.unity.system.GameDataRecord[])((object[])thResult_)[0]);
                            dialog_.lobbyCoop_ = LobbyPlayer.MakePlayer((kairo.unity.system.GameDataRecord)((object[])thResult_)[1]);
                            return base.Push(dialog_);

                        } else if (thMode_ == 15) {
                            // Mode 15 refreshes the lobby list and partner.
                            lobbyList_ = LobbyPlayer.MakePlayer((kairo.unity.system.GameDataRecord[])((object[])thResult_)[0]);
                            lobbyCoop_ = LobbyPlayer.MakePlayer((kairo.unity.system.GameDataRecord)((object[])thResult_)[1]);
                            // ClampMax(0, length - 1) gives -1 for an empty list, which the next
                            // check turns back into 0. The selection therefore stays 0 whether the
                            // list is empty or not.
                            select_ = main.AppData.ClampMax(0, lobbyList_.Length - 1);
                            if (select_ < 0) {
                                select_ = 0;
                            }
                            ScrollUpdate(lobbyList_.Length, 7);

                        } else if (thMode_ == 16) {
                            // Mode 16 sets ints[121] to 1, clears the partner id in ints[131] and
                            // the partner itself, resets focus and frames, saves, and restarts the
                            // partner refresh timer.
                            apdat_.save_.ints[121] = 1;
                            apdat_.save_.ints[131] = -1;
                            lobbyCoop_ = null;
                            lobbyCoopFrame_ = 0;
                            focus_ = 0;
                            frame_ = 0;
                            apdat_.AutoSave();
                            lobbyCoopUpdateTime_ = main.AppData.GetTimeMillis();

                        } else if (thMode_ == 17) {
                            // Mode 17 is the same reset with ints[121] set to 0 instead, and it
                            // also sets select2_ to 0; it does not touch lobbyCoopUpdateTime_.
                            apdat_.save_.ints[121] = 0;
                            apdat_.save_.ints[131] = -1;
                            lobbyCoop_ = null;
                            lobbyCoopFrame_ = 0;
                            apdat_.AutoSave();
                            select2_ = 0;

                        } else if (thMode_ == 18 || thMode_ == 19) {
                            // Modes 18 and 19 refresh the partner: a null result clears it and its
                            // id in ints[131], otherwise a new LobbyPlayer is built and its friend
                            // id stored.
                            if (thResult_ == null) {
                                apdat_.save_.ints[131] = -1;
                                lobbyCoop_ = null;
                                lobbyCoopFrame_ = 0;
                            } else {
                                // lobbyCoopFrame_ is reset only when a partner appears where there
                                // was none, so an existing partner's animation keeps its frame
                                // across refreshes.
                                LobbyPlayer oldLobbyCoop = lobbyCoop_;
                                lobbyCoop_ = new LobbyPlayer((kairo.unity.system.GameDataRecord)thResult_);
                                apdat_.save_.ints[131] = lobbyCoop_.friendId_;

                                if (oldLobbyCoop == null && lobbyCoop_ != null) {
                                    lobbyCoopFrame_ = 0;
                                }
                            }
                            // The refresh time is recorded whether or not a partner was found.
                            lobbyCoopUpdateTime_ = main.AppData.GetTimeMillis();

                        } else if (thMode_ == 20) {
                            // Mode 20 only affects the medal shop types: the sale list is rebuilt
                            // and mode_ 2 opens the category view.
                            if (type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2) {
                                UpdateSaleList();
                                mode_ = 2;
                                frame_ = 0;
                            }

                        } else if (thMode_ == 21) {
                            return base.Pop();

                        } else if (thMode_ == 22) {
                            // Mode 22 turns the entries of compensation_ into apply tasks, from
                            // last to first, and only enabled tasks are queued.
                            system.billing.ui.BillingManager billingMan = system.billing.ui.BillingManager.GetInstance();

                            // The loop runs backwards over compensation_, so the last entry is
                            // queued first.
                            for (int i = compensation_.Length - 1; i >= 0; i--) {
                                system.billing.ui.ApplyTask apply = new system.billing.ui.ApplyTask(compensation_[i]);
                                if (apply.Enable()) {
                                    billingMan.AddApplyTask(apply, false);
                                }
                            }

                            service.SaveAll(); //支払い受付用の管理情報を消さないため先にセーブしておく
                            // The apply tasks run after SaveAll; the frame returns true without
                            // handling input.
                            billingMan.UpdateApplyTask(true);
                            return true;

                        } else if (thMode_ == 23) {
                            // Mode 23 has no result to handle; the finally block resets the state.
                            return true;

                        } else if (thMode_ == 24) {
                            // Mode 24 installs the arena opponent list. For a replay (arenaLog_
                            // set), an empty result shows a message and closes the form; otherwise
                            // the new list replaces the old one.
                            if (arenaLog_ != null) {
                                // arenaNewTeams_ is read without a null check on this path as well
                                // as the other one.
                                if (arenaNewTeams_.Length == 0) {
                                    Push(MyFormBase.LT("対戦データが見つかりません"));
                                    return base.Pop();
                                }
                                arenaTeams_ = arenaNewTeams_;

                            } else {
                                // The team shown before the refresh is remembered when page_ is in
                                // range. page_ is reset to 0 in any case.
                                ArenaTeam currentTeam = null;
                                if (arenaTeams_ != null && page_ < arenaTeams_.Length) {
                                    currentTeam = arenaTeams_[page_];
                                }
                                page_ = 0;

                                // The list is replaced when there was none yet, or when the new
                                // one has entries. An empty result keeps the previous list.
                                if (arenaTeams_ == null || arenaNewTeams_.Length > 0) {
                                    // If the first new team is the one just shown and there are at
                                    // least two, it is swapped with the last so a different
                                    // opponent comes first. For example, [A, B, C] with A shown
                                    // becomes [C, B, A].
                                    if (currentTeam != null && arenaNewTeams_.Length >= 2 && arenaNewTeams_[0].friendId_ == currentTeam.friendId_) {
                                        ArenaTeam temporary = arenaNewTeams_[0];
                                        arenaNewTeams_[0] = arenaNewTeams_[arenaNewTeams_.Length - 1];
                                        arenaNewTeams_[arenaNewTeams_.Length - 1] = temporary;
                                    }

                                    arenaTeams_ = arenaNewTeams_;
                                    page_ = 0;

                                    // With the LTCHECK config flag on, one of three changes is
                                    // picked at random for the new list: first team score 1000, an
                                    // empty list, or the first team marked as not existing.
                                    if (global::cfg.MyConfig.LTCHECK) {
                                        int random = main.Util.Random(3);
                                        if (random == 0) {
                                            arenaTeams_[0].score_ = 1000;
                                        } else if (random == 1) {
                                            arenaTeams_ = new ArenaTeam[0];
                                        } else if (random == 2) {
                                            arenaTeams_[0].exist_ = false;
                                        }
                                    }
                                }
                            }
                            // Both arena paths that do not close the form end in mode_ 1 with
                            // frame_ 0.
                            mode_ = 1;
                            frame_ = 0;

                        } else if (thMode_ == 25) {
                            // Mode 25 swaps in the downloaded ranking and marks it as loaded.
                            arenaRanking_ = arenaRankingNew_;
                            arenaRankingSucceed_ = true;
                        }

                    } else if (thState_ == 3 && thMode_ != 19) {
                        // thState_ 3 is the failure path; failures of mode 19 are excluded and
                        // only reset by the finally block. Mode 23 failures are also silent.
                        if (thMode_ == 23) {
                            return true;
                        }
                        // A failed friend request shows an error dialog built from the HTTP error
                        // text and the team name.
                        if (thMode_ == 7) {
                            return base.Push(system.form.FriendForm.MakeErrorDialog(kairo.unity.io.Http.PopErrorText(), chara_.GetBelongTeamName(), system.friend.MyFriend.GetInstance()));
                        }
                        // A failed medal shop fetch pushes four talk forms the first time, while
                        // service flag 65536 is off, and then sets that flag. On later failures
                        // the code falls through to the billing error form below.
                        if (thMode_ == 20 && (type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2)) {
                            // service.Check and service.On work on one flag value, so the talk
                            // runs once per stored service state.
                            if (!service.Check(65536)) {
                                base.Push(MakeTalkForm(chara_.id_, system.BririlinText.LT("おっと…<br>本部との<co=60,100,200>通信に失敗</co>してしまいました。"), string.Empty));
                                base.Push(MakeTalkForm(chara_.id_, system.BririlinText.LT("電波や通信の状態を確認して<br>もう一回お店に来ると…"), string.Empty));
                                base.Push(MakeTalkForm(chara_.id_, system.BririlinText.LT("本来のステキな商品が陳列されますよ。"), string.Empty));
                                base.Push(MakeTalkForm(chara_.id_, system.BririlinText.LT("というわけで…<br>またお待ちしています。"), string.Empty));
                                // The flag is set after the talk forms are pushed; the frame ends
                                // without an error dialog.
                                service.On(65536);
                                return true;
                            }
                        }
                        // For mode 22 the popped HTTP error code is compared with the value of the
                        // TYPE_ARENA_EXPLAIN constant; a match shows the error text in a dialog.
                        if (thMode_ == 22 && kairo.unity.io.Http.PopErrorCode() == TYPE_ARENA_EXPLAIN) {
                            return base.Push(MakeDialog(kairo.unity.io.Http.PopErrorText()));
                        }
                        // Mode 20 failures in forms other than the medal shops close the form, and
                        // mode 21 failures close it too.
                        if (thMode_ == 20 && type_ != TYPE_MEDAL_SHOP && type_ != TYPE_MEDAL_SHOP2) {
                            return base.Pop();
                        }
                        if (thMode_ == 21) {
                            return base.Pop();
                        }
                        // Any other failure in a medal shop opens the billing error form instead
                        // of a message.
                        if (type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2) {
                            return base.Push(new SubForm(TYPE_BILLING_ERR));
                        }
                        // A failed arena list with no list shown yet closes this form, but does
                        // not return. The error message below is still pushed.
                        if (thMode_ == 24 && arenaTeams_ == null) {
                            base.Pop();
                        }

                        // The message is chosen in order: a UserException's own message, then HTTP
                        // error code 0 as a general error, then code 2 with the server's text, and
                        // any other code as a communication error.
                        Exception thExp = this.thExp_;
                        if (thExp != null && thExp is UserException) {
                            Push(thExp.Message);
                            if (type_ == TYPE_ARENA_PLAN) {
                                return base.Pop();
                            }
                        } else if (kairo.unity.io.Http.GetErrorCode() == 0) {
                            Push(MyFormBase.LT("エラーが発生しました"));
                        } else if (kairo.unity.io.Http.GetErrorCode() == 2) {
                            Push(kairo.unity.io.Http.GetErrorText());
                        } else {
                            Push(MyFormBase.LT("通信エラーが発生しました"));
                        }

                        // Mode 6 failures close the form after the message is pushed.
                        if (thMode_ == 6) {
                            return base.Pop();
                        }

                        // The other failures keep the form open behind the message.
                        return true;
                    }

                } finally {
                    if (thState_ != 1) { //スレッド処理中の場合でもfinallyを通るためここで条件をかけています。
                        // Because this runs in finally, the early returns in the branches above
                        // still clear the result and return to idle.
                        thResult_ = null;
                        thState_ = 0;
                    }
                }
            }

            //コールバック等触発処理（主にサウンド関連）
            if (jingle_ != -1) {
                // A pending jingle is played once and the field is reset every frame, so setting
                // jingle_ plays it on the next Update only.
                apdat_.PlayJingle(jingle_, 20);
            }
            // Reset on every frame, whether or not a jingle was played.
            jingle_ = -1;

            // Choice dialogs (type 1, the stamina and money dialogs, type 14 and the install
            // dialog) share this branch. A child with result_ 0 is a confirmed payment for the
            // stamina or money dialog.
            if (type_ == 1 || type_ == TYPE_DIALOG_STAMINA || type_ == TYPE_DIALOG_MONEY || type_ == 14 || type_ == TYPE_DIALOG_INSTALL) {
                if (dialog_ != null) {
                    // For the other choice types a returned child is simply dropped, and the code
                    // falls through to the selection keys.
                    if (dialog_.result_ == 0) {
                        if (type_ == TYPE_DIALOG_STAMINA) {
                            // Stamina recovery uses item 450: its medal cost is counted and taken,
                            // then its script runs. Script exceptions are swallowed, so the
                            // purchase is still recorded.
                            ItemData itemData = apdat_.itemData_[450];
                            main.Counter.CountUp(main.Counter.Type.Stamina, itemData.GetMedalCost(), null);
                            apdat_.SubMedal(itemData.GetMedalCost(), 4, new int[0]);
                            try {
                                apdat_.ExecuteScript(itemData.execsScript_, true, null, null, 0);
                            } catch (Exception) {
                            }
                            // The purchase counters and the time of the last purchase are updated
                            // before the price check below uses buyContinues_.
                            itemData.buyContinues_++;
                            itemData.buyNum_++;
                            itemData.lastBuyTime_ = main.AppData.GetTimeMillis();

                            // For category 9 items with a raise threshold, reaching that many
                            // consecutive purchases raises medalCost_.
                            if (itemData.category_ == 9 && itemData.medalshopRaiseBuyNum_ != -1 && itemData.medalshopRaiseBuyNum_ <= itemData.buyContinues_) {
                                if (itemData.medalshopRaisePermanence_) {
                                    // A permanent raise adds base × 50 × revise / 10000, at least
                                    // 1. For example, base 100 with revise 100 adds 50 to the
                                    // cost.
                                    itemData.medalCost_ += main.AppData.ClampMin(itemData.medalshopBaseCost_ * 50 * itemData.medalshopRaiseRevise_ / 100 / 100, 1);
                                } else {
                                    // A non-permanent raise sets the cost to cost × 200 × revise /
                                    // 10000, at least 1. With revise 100 that doubles it, for
                                    // example 30 becomes 60.
                                    itemData.medalCost_ = main.AppData.ClampMin(itemData.medalCost_ * 200 * itemData.medalshopRaiseRevise_ / 100 / 100, 1);
                                }
                            }

                            // RaisePrice runs after the medal cost update on every stamina
                            // purchase, whether or not the threshold was reached.
                            itemData.RaisePrice();

                            return base.Pop();

                        } else if (type_ == TYPE_DIALOG_MONEY) {
                            // A confirmed money dialog counts and takes value1_ medals, then
                            // closes with result 1.
                            main.Counter.CountUp(main.Counter.Type.Money, value1_, null);
                            apdat_.SubMedal(value1_, 4, new int[0]);
                            return Pop(1);
                        }
                    }

                    // Any other returned child (including declined payments) is dropped so the
                    // dialog can be used again.
                    dialog_ = null;
                }

                // The selection wraps both ways over the buttons. For example, with 2 buttons, 1
                // moves to 0 and 0 moves back to 1.
                if (canvas_.CheckKeyRepeat(262144)) {
                    select_ = (select_ + 1) % selectButtons_.Length;
                } else if (canvas_.CheckKeyRepeat(65536)) {
                    // Adding the length before the modulo keeps the result non-negative when
                    // select_ is 0.
                    select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
                } else if (canvas_.CheckKeyPulse(1048576) || cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
                    // Stamina button 1: a full stamina bar or too few medals closes this dialog
                    // and shows a message or medal info instead. Otherwise a yes/no confirmation
                    // for the medal payment is pushed.
                    if (type_ == TYPE_DIALOG_STAMINA && select_ == 1) {
                        if ((int)apdat_.save_.ints[25] >= apdat_.GetStaminaMax()) {
                            base.Pop();
                            return Push(MyFormBase.LT("スタミナが満タンです"));
                        }
                        ItemData itemData = apdat_.itemData_[450];
                        // The medal check compares item 450's cost with the player's medals before
                        // any confirmation.
                        if (itemData.GetMedalCost() > apdat_.GetMedal()) {
                            base.Pop();
                            return base.Push(MakeMedalDialogInfo(MyFormBase.LT("<0>が足りません", "青空ﾒﾀﾞﾙ"), itemData.GetMedalCost(), -1));
                        }
                        return Push(MyFormBase.LT("<0>を<1>枚使って、\nスタミナを回復します", "青空ﾒﾀﾞﾙ\t" + apdat_.itemData_[450].GetMedalCost()), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                    } else if (type_ == TYPE_DIALOG_MONEY && select_ == 1) {
                        if (value1_ > apdat_.GetMedal()) {
                            base.Pop();
                            return base.Push(MakeMedalDialogInfo(MyFormBase.LT("<0>が足りません", "青空ﾒﾀﾞﾙ"), value1_, -1));
                        }
                        return Push(MyFormBase.LT("<0>を<1>枚使って、\n購入します", "青空ﾒﾀﾞﾙ\t" + value1_), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                    } else if (type_ == TYPE_DIALOG_INSTALL && select_ == 0) {
                        // The install dialog's first button opens the URL held in object_ and
                        // closes with result 0.
                        kairo.unity.ui.Canvas.OpenBrowser((string)object_);
                        return Pop(select_);
                    } else if (type_ == 14 && select_ == 0) {
                        // Type 14's first button opens the configured site and then closes like
                        // any other choice.
                        kairo.unity.ui.Canvas.OpenBrowser(cfg.Config.URL_SITE);
                    }
                    // The chosen button index is the form's result.
                    return Pop(select_);
                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }

            } else if (type_ == 2) {
                // Type 2 is the main menu. A child returning -1 closes every menu form.
                if (dialog_ != null) {
                    int result = dialog_.result_;
                    dialog_ = null;
                    // Any other child result is ignored and the child dropped.
                    if (result == -1) {
                        //中断
                        return apdat_.RemoveAllMenuForms();
                    }
                }

                // Submenus open to the right of this menu, 81 pixels across and 25 pixels down per
                // row. For example, row 2 opens at y_ + 50.
                int menuX = 81;
                // Flag ints[136] clears itself once 115,200,000 ms, that is 32 hours,
                // have passed since lngs[27].
                if ((int)apdat_.save_.ints[136] == 1 && main.AppData.GetTimeMillis() - (long)apdat_.save_.lngs[27] >= 115200000L) {
                    apdat_.save_.ints[136] = 0;
                }
                // FrameMenu returns null while nothing is chosen, otherwise an array whose first
                // entry is the chosen item id.
                int[] selectIds = this.FrameMenu();
                if (selectIds != null) {
                    int select1 = selectIds[0];
                    // Item 10, and items 14 and 11 when they pass their checks, push a form and
                    // then fall through to RemoveAllMenuForms. Items 17, 40, 16 and 0 return after
                    // pushing a submenu, so this menu stays open under it.
                    if (select1 == 10) {
                        base.Push(new SubForm(15));
                    } else if (select1 == 17) {
                        return base.Push(new SubForm(6, this.x_ + menuX, this.y_ + 25 * select_)); //設定
                    } else if (select1 == 14) {
                        // With no planes (planes left in the trunk count: the list opens the
                        // trunk) and the floor-edit flag at 0, an event explains this instead of
                        // opening the list.
                        if (apdat_.airplanes_.Size() + apdat_.trunkAirplanes_.Size() == 0 && (int)apdat_.save_.ints[148] == 0) {
                            apdat_.ExecEvent(391);
                            return true;
                        }
                        base.Push(new SubForm(28));
                    } else if (select1 == 40) {
                        return base.Push(new SubForm(TYPE_COMPOSE_MENU, this.x_ + menuX, this.y_ + 25 * select_));
                    } else if (select1 == 11) {
                        // Item 11 with no owned planes runs event 94 and returns false. It pushes
                        // its form through apdat_.Push rather than base.Push.
                        if (apdat_.airplanes_.Size() == 0) {
                            apdat_.ExecEvent(94);
                            return false;
                        }
                        SubForm subForm = new SubForm(26);
                        apdat_.Push(subForm);
                    } else if (select1 == 16) {
                        return base.Push(new SubForm(3, this.x_ + menuX, this.y_ + 25 * select_));
                    } else if (select1 == 0) {
                        return base.Push(new SubForm(4, this.x_ + menuX, this.y_ + 25 * select_));
                    }
                    // Items that do not return above close all menu forms after their push.
                    return apdat_.RemoveAllMenuForms();

                } else if (apdat_.IsPushSoftLabel(7)) {
                    // Soft label 7 opens the information form and closes the menus.
                    base.Push(new SubForm(10)); //ゲームインフォメーション
                    return apdat_.RemoveAllMenuForms();
                }

                // The key checked with 33554432 talks to the guest set in select2_. Guest 19 with
                // ints[136] at 1 runs event 550 instead.
                if (canvas_.CheckKeyPulse(33554432)) {
                    if (select2_ == 19 && (int)apdat_.save_.ints[136] == 1) {
                        apdat_.ExecEvent(550, apdat_.characters_[select2_].name_);
                        return true;
                    }
                    // After the talk, the guest is set without the second flag and the room's
                    // guest object and offscreen image are refreshed.
                    RoomObject.TalkGuest(select2_);
                    apdat_.SetGuestChara(select2_, false);
                    apdat_.frmGame_.UpdateGuestObject();
                    apdat_.frmGame_.ResetOffscreen();
                    return true;
                }
                // The key checked with 67108864 talks to the harvest object at the grid cell held
                // in selects_, if there is one.
                if (canvas_.CheckKeyPulse(67108864)) {
                    RoomObject harvest = harvestPanel_.GetHarvest(selects_[0], selects_[1]);
                    if (harvest != null) {
                        harvest.Talk();
                    }
                }
                // The harvest panel is updated on every menu frame that reaches here.
                harvestPanel_.Update();

            } else if (type_ == 4) {
                // Type 4 is the system menu. A confirmed child, the exit dialog from item 5,
                // removes every form.
                if (dialog_ != null) {
                    if (dialog_.result_ == 0) {
                        // RemoveAllForms is used here instead of RemoveAllMenuForms, so non-menu
                        // forms go too.
                        return formMan_.RemoveAllForms();
                    }
                    dialog_ = null;
                }

                // selectIds[1] holds a second value for some items; items 18 use it as an
                // availability check.
                int[] selectIds = this.FrameMenu();
                if (selectIds != null) {
                    int select1 = selectIds[0];
                    int select2 = selectIds[1];
                    if (select1 == 1) {
                        base.Push(new SubForm(10));
                    } else if (select1 == 2) {
                        base.Push(new SubForm(8));
                    } else if (select1 == 3) {
                        base.Push(new SubForm(9));
                    } else if (select1 == 4) {
                        // In a TRIAL_VERSION build, item 4 shows a talk message instead of the
                        // ranking form.
                        if (cfg.Config.TRIAL_VERSION) {
                            return base.Push(MakeTalkForm(0, MyFormBase.LT("Netランキングは正式版でご利用頂けます!!"), null));
                        }
                        base.Push(new RankForm());
                    } else if (select1 == 18) {
                        // Item 18 with a second value of 0 shows a message; otherwise the current
                        // friend form is pushed.
                        if (select2 == 0) {
                            return Push(MyFormBase.LT("この機能はまだ使えません"));
                        }
                        base.Push(system.friend.ui.FriendData.GetInstance().GetCurrentForm());
                    } else if (select1 == 5) {
                        // Item 5 saves before asking, so the data is stored whether or not the
                        // player confirms the exit.
                        apdat_.AutoSave();
                        dialog_ = MakeDialog(MyFormBase.LT("ゲームを終了します"), BUTTONSTR_HAI_IIE, 1);
                        return base.Push(dialog_);
                    } else if (select1 == 9) {
                        // Item 9 saves, asks for a full reinitialisation and switches to the title
                        // form. That form is created on first use and reused afterwards.
                        apdat_.AutoSave();
                        apdat_.reservedAllInit_ = true;
                        // ChangeCurrentForm replaces the current form instead of pushing on top of
                        // it.
                        return formMan_.ChangeCurrentForm(apdat_.frmTitle_ ?? (apdat_.frmTitle_ = new TitleForm()), false);
                    } else if (select1 == 36) {
                        apdat_.AutoSave();
                        SpForm spForm = new SpForm();
                        return base.Push(spForm);
                    } else if (select1 == 38) {
                        base.Push(new SubForm(TYPE_ATTRIBUTE_CHART));
                    }
                    return apdat_.RemoveAllMenuForms();
                }
                // Soft label 11 opens the configured site without closing the menu.
                if (apdat_.IsPushSoftLabel(11)) {
                    kairo.unity.ui.Canvas.OpenBrowser(cfg.Config.URL_SITE);
                }

            } else if (type_ == 6) {
                // Type 6 is the information menu; items 21 with a second value of 0 show a message
                // instead of opening the plane list.
                int[] selectIds = this.FrameMenu();
                if (selectIds != null) {
                    int select1 = selectIds[0];
                    int select2 = selectIds[1];
                    if (select1 == 19) {
                        base.Push(new SubForm(TYPE_TEAM_INFO));
                    } else if (select1 == 20) {
                        base.Push(new SubForm(TYPE_BELONGINGS));
                    } else if (select1 == 21) {
                        // A second value of 0 here means no planes for item 21.
                        if (select2 == 0) {
                            return Push(MyFormBase.LT("飛行機を所有していません"));
                        }
                        base.Push(new SubForm(28));
                    } else if (select1 == 24) {
                        base.Push(new SubForm(TYPE_AIRPLANE_BOOKLIST));
                    } else if (select1 == 43) {
                        base.Push(new SubForm(TYPE_CREATURE_LIST)); //接敵情報リスト
                    } else if (select1 == 37) {
                        base.Push(new SubForm(TYPE_SE_BOOK));
                    }
                    // Every chosen item in this menu closes the menu forms after its push.
                    return apdat_.RemoveAllMenuForms();
                }

            } else if (type_ == TYPE_COMPOSE_MENU) {
                // The compose menu: a second value of 0 blocks plane or parts composition with a
                // message.
                int[] selectIds = FrameMenu();
                if (selectIds != null) {
                    int select1 = selectIds[0];
                    int select2 = selectIds[1];
                    if (select1 == 41) {
                        // The message is pushed and returned, so the menus stay open.
                        if (select2 == 0) {
                            return Push(MyFormBase.LT("飛行機を持っていません"));
                        }
                        base.Push(new SubForm(TYPE_COMPOSE_PLANE_SELECT));
                    } else if (select1 == 42) {
                        if (select2 == 0) {
                            return Push(MyFormBase.LT("パーツを持っていません"));
                        }
                        base.Push(new SubForm(TYPE_COMPOSE_PARTS_SELECT));
                    }
                    return apdat_.RemoveAllMenuForms();
                }

            } else if (type_ == 3) {
                // Type 3 is the hangar menu.
                int[] selectIds = this.FrameMenu();
                if (selectIds != null) {
                    int select1 = selectIds[0];
                    int select2 = selectIds[1];
                    // A second value of 0 means the chosen facility has no free floor entry to
                    // hand over. Items 22 and 23 check floors of kind 3, and the others kind 2.
                    if (select2 == 0) {
                        if (select1 == 22 || select1 == 23) {
                            // GetFloors(kind, true) gives the floors listed for selection. When it
                            // is empty, the event depends on whether any floor of that kind exists
                            // at all.
                            HangarFloor[] idleFloors = apdat_.hangar_.GetFloors(3, true);
                            if (idleFloors.Length == 0) {
                                // GetFloorNum(kind, false) at 0 or below picks the build guidance
                                // event; otherwise the busy event runs.
                                if (apdat_.hangar_.GetFloorNum(3, false) <= 0) {
                                    apdat_.ExecEvent(245); //ホール増築案内
                                } else {
                                    apdat_.ExecEvent(543); //ホール作業中案内
                                }
                            } else {
                                // The listed floors are copied into a Vector for the floor info
                                // form, and the menus close.
                                java.util.Vector ary1 = new java.util.Vector();
                                for (int i = 0; i < idleFloors.Length; i++) {
                                    ary1.AddElement(idleFloors[i]);
                                }
                                SubForm subForm = new SubForm(TYPE_FLOOR_INFO);
                                subForm.ary1_ = ary1;
                                base.Push(subForm);
                                return apdat_.RemoveAllMenuForms();
                            }
                        } else {
                            // Same handling for floors of kind 2 and its own pair of events.
                            HangarFloor[] idleFloors = apdat_.hangar_.GetFloors(2, true);
                            if (idleFloors.Length == 0) {
                                if (apdat_.hangar_.GetFloorNum(2, false) <= 0) {
                                    apdat_.ExecEvent(321); //ラボ増築案内
                                } else {
                                    apdat_.ExecEvent(544); //ラボ作業中案内
                                }
                            } else {
                                java.util.Vector ary1 = new java.util.Vector();
                                for (int i = 0; i < idleFloors.Length; i++) {
                                    ary1.AddElement(idleFloors[i]);
                                }
                                SubForm subForm = new SubForm(TYPE_FLOOR_INFO);
                                subForm.ary1_ = ary1;
                                base.Push(subForm);
                                return apdat_.RemoveAllMenuForms();
                            }
                        }
                        // When no floor could be listed, the menu stays open after the event.
                        return true;
                    } else if (select1 == 15) {
                        // For items 15, 22 and 39, a second value of -1 means there is nothing to
                        // work on, and a message is shown instead.
                        if (select2 == -1) {
                            return Push(MyFormBase.LT("改良可能なパーツがありません"));
                        }
                        base.Push(new SubForm(37));
                    } else if (select1 == 22) {
                        if (select2 == -1) {
                            return Push(MyFormBase.LT("解析可能なｱｲﾃﾑがありません"));
                        }
                        base.Push(new SubForm(TYPE_ANALYZE));
                    } else if (select1 == 23) {
                        base.Push(new SubForm(TYPE_LVUP_TECHNOLOGY_LIST));
                    } else if (select1 == 12) {
                        // Item 12 starts the recruit talk directly, without pushing a form.
                        RoomObject.TalkRecruit();
                    } else if (select1 == 39) {
                        if (select2 == -1) {
                            return Push(MyFormBase.LT("使用可能なｱｲﾃﾑがありません"));
                        }
                        base.Push(new SubForm(TYPE_USE_TOOL_SELECT));
                    }

                    // Items that did not return above close the menus.
                    return apdat_.RemoveAllMenuForms();
                }

            } else if (type_ == 5) {
                // Type 5 is the save/load menu. A confirmed child closes this menu with the
                // result_ set when the item was picked.
                if (dialog_ != null) {
                    if (dialog_.result_ == 0) {
                        return base.Pop();
                    }
                    dialog_ = null;
                }

                int[] selectIds = this.FrameMenu();
                if (selectIds != null) {
                    int select1 = selectIds[0];
                    // Each item stores its result_ before the form closes or the confirmation
                    // opens, so the parent can tell the choices apart.
                    if (select1 == 6) { //やめる
                        result_ = 0;
                        return base.Pop();
                    } else if (select1 == 7) { //セーブ
                        // Save sets result_ 1 before asking; if the player declines, the child is
                        // dropped and the menu stays open.
                        result_ = 1;
                        dialog_ = MakeDialog(MyFormBase.LT("今のセーブデータに\n上書きされます"), BUTTONSTR_HAI_IIE, 1);
                        return base.Push(dialog_);
                    } else if (select1 == 8) { //ロード
                        // Load sets result_ 2 in the same way.
                        result_ = 2;
                        dialog_ = MakeDialog(MyFormBase.LT("今のセーブデータは\n消えてしまいます"), BUTTONSTR_HAI_IIE, 1);
                        return base.Push(dialog_);
                    }
                }

            } else if (type_ == 0) {
                // Type 0 is a talk window: the text layout and the button animation advance every
                // frame.
                textLay_.Frame();
                apdat_.resCom_.seb[42].Frame(); //ボタンアニメーション
                frame_ += 1;

                // Mode 1 is the closing phase: after frame2_ passes 10, that is on the eleventh
                // counted frame, the form closes.
                if (mode_ == 1) {
                    frame2_ += 1;
                    // The count only runs in mode 1; nothing in this branch sets mode_ to 1.
                    if (frame2_ > 10) {
                        return base.Pop();
                    }
                    return true;

                } else if (canvas_.CheckKeyPulse(1048576) || cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
                    // Confirm first finishes the current text; only a finished text moves to the
                    // next.
                    if (textLay_.IsEnd()) {
                        textIdx_ += 1;
                        if (textIdx_ < textAry_.Length) {
                            textLay_.SetText(textAry_[textIdx_]);
                        } else {
                            // After the last text, nextIndex_ -1 closes the form; any other index
                            // loads that talk record.
                            if (nextIndex_ == -1) {
                                return base.Pop();
                            }
                            // The talk record is filled with talkArg_ through Replace, then split
                            // on tabs.
                            string desc = main.AppData.talks_[nextIndex_];
                            desc = apdat_.Replace(desc, talkArg_);
                            // Fields are: [0] id, [1] fallback id, [2] talk type, [3] next index,
                            // [4] onward the texts. For example, "-1\t5\t0\t-1\ta\tb" gives id 5,
                            // type 0, no next record and two texts.
                            string[] talkDatas = kairo.unity.util.StringUtil.Split(desc, "\t");
                            // The id falls back from field 0 to field 1, then to ints[6], then to
                            // 0, each step taken only when the previous value is -1.
                            int id = java.lang.JInteger.ParseInt(talkDatas[0]);
                            if (id == -1) {
                                id = java.lang.JInteger.ParseInt(talkDatas[1]);
                            }
                            if (id == -1) {
                                id = (int)apdat_.save_.ints[6];
                            }
                            if (id == -1) {
                                id = 0;
                            }
                            humanCharaIndex_ = id; //キャラの再生用指定
                            // talkType_ and nextIndex_ come from fields 2 and 3, so each record
                            // names the one that follows.
                            talkType_ = java.lang.JInteger.ParseInt(talkDatas[2]);

                            nextIndex_ = java.lang.JInteger.ParseInt(talkDatas[3]);
                            // Types 99 and 0 become type 2 for ids of 1000 or more.
                            if (talkType_ == 99 || talkType_ == 0) {
                                if (id >= 1000) {
                                    talkType_ = 2;
                                }
                            }
                            // The remaining fields become the new text list and display restarts
                            // at its first text.
                            textAry_ = new string[talkDatas.Length - 4];
                            java.lang.JSystem.Arraycopy(talkDatas, 4, textAry_, 0, talkDatas.Length - 4);
                            textIdx_ = 0;
                            textLay_.SetText(textAry_[textIdx_]);
                        }
                    } else {
                        // Flush shows the rest of the current text at once.
                        textLay_.Flush();
                    }
                }

            } else if (type_ == 7) {
                // Type 7 shows event pages. In DEBUG_CMD builds, the key state checked with 64
                // jumps straight past the 17 frame opening.
                if (cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
                    frame_ = 17;
                }

                // Input is accepted only from frame 17 on.
                if (frame_ >= 17) {
                    apdat_.resCom_.seb[42].Frame(); //ボタンアニメーション
                    if (canvas_.CheckKeyPulse(1048576) || cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
                        // Confirm moves to the next page; past the last page the form closes.
                        page_++;
                        if (page_ < eventIds_.Length) {
                            // A failing SetEvent is logged when PRINT is on, and the form closes
                            // instead of showing a broken page.
                            try {
                                SetEvent(page_);
                            } catch (Exception e) {
                                if (cfg.Config.PRINT) {
                                    kairo.unity.util.Log.Info(e);
                                }
                                return base.Pop();
                            }
                        } else {
                            return base.Pop();
                        }
                    }
                }

            } else if (type_ == 8) {
                // Type 8 is the settings screen; frame_ cycles through 0 to 19.
                frame_ = (frame_ + 1) % 20;
                // The keys checked with 131072 and 524288 move through the setting rows with
                // wrap-around.
                if (canvas_.CheckKeyRepeat(131072)) {
                    select_ = (select_ - 1 + CONFIG_NAMES.Length) % CONFIG_NAMES.Length;
                }
                if (canvas_.CheckKeyRepeat(524288)) {
                    select_ = (select_ + 1) % CONFIG_NAMES.Length;
                }

                // The stored value of the row is read through GetTouchValue with a default of 0.
                int value = this.GetTouchValue(CONFIG_VALUES[select_], 0);
                // Rows marked in CONFIG_VALUE_REVERSE store the opposite of what is shown, so 0
                // and 1 are swapped for display.
                if (CONFIG_VALUE_REVERSE[select_]) {
                    value = (value + 1) % 2;
                }
                //特殊な挙動の設定をする場合
                if (select_ == 3) {
                    // Row 3 stores -1 for off and an orientation value for on; it is shown as 0
                    // for -1 and as 1 for any other value.
                    if (value == -1) {
                        value = 0;
                    } else {
                        value = 1;
                    }
                }

                // The shown value before key handling is kept so a change can be detected.
                int before = value;
                // Left and right step the shown value modulo the row's CONFIG_VALUE_MAX. For
                // example, with a maximum of 3, 0 goes left to 2.
                if (canvas_.CheckKeyRepeat(65536)) {
                    value = (value - 1 + CONFIG_VALUE_MAX[select_]) % CONFIG_VALUE_MAX[select_];
                }
                if (canvas_.CheckKeyRepeat(262144)) {
                    value = (value + 1) % CONFIG_VALUE_MAX[select_];
                }
                //設定
                if (before != value) {
                    // On a change the reverse flag is applied again before storing. For example, a
                    // reversed row stored as 1 shows 0, goes right to 1 and is stored as 0.
                    if (CONFIG_VALUE_REVERSE[select_]) {
                        value = (value + 1) % 2;
                    }
                    //特殊な挙動の設定をする場合
                    if (select_ == 3) {
                        // Row 3 stores -1 when turned off and the app's current orientation when
                        // turned on.
                        if (value == 0) {
                            value = -1;
                        } else {
                            value = app_.GetOrientation();
                        }
                    }

                    // Only changed values are written back.
                    this.SetTouchValue(CONFIG_VALUES[select_], value);
                }

                // Billing item 0 is looked up on every frame of this screen.
                system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
                system.billing.ui.BillingItem rewardItem = billing.GetItem(0);
                // On the row whose CONFIG_VALUES entry is 720896, confirm opens the purchase form
                // for that item while its state is 0.
                if (CONFIG_VALUES[select_] == 720896 && rewardItem.GetState() == 0 && canvas_.CheckKeyPulse(1048576)) {
                    SubForm subForm = new SubForm(TYPE_BUY_BILLING_ITEM);
                    subForm.billingItem_ = rewardItem;
                    return base.Push(subForm);
                }
                // Leaving the screen saves the system settings. A failed save is only logged when
                // PRINT is on, and the form closes anyway.
                if (apdat_.IsPushSoftLabel(3)) {
                    try {
                        apdat_.SaveSystem();
                    } catch (Exception e) {
                        if (cfg.Config.PRINT) {
                            kairo.unity.util.Log.Info(e);
                        }
                    }
                    return base.Pop();
                }

            } else if (type_ == 9) {
                // Type 9 is the manual. frame_ cycles through 0 to 19, and frame2_ wraps at
                // int.MaxValue like the loop counter.
                frame_ = (frame_ + 1) % 20;
                frame2_ = (frame2_ + 1) % int.MaxValue;
                // Page 0 has a two-entry selector. Entry 1 with confirm opens the attribute chart
                // and returns before the page can change.
                if (page_ == 0) {
                    int max = 2;
                    if (canvas_.CheckKeyRepeat(131072)) {
                        select_ = (select_ - 1 + max) % max;
                    } else if (canvas_.CheckKeyRepeat(524288)) {
                        select_ = (select_ + 1 + max) % max;
                    }

                    // On page 0 with entry 0, confirm falls through and turns the page like on
                    // other pages.
                    if (select_ == 1 && canvas_.CheckKeyPulse(1048576)) {
                        return base.Push(new SubForm(TYPE_ATTRIBUTE_CHART)); //属性表を開く
                    }
                }

                // Confirm or the right key moves forward and the left key backward, both wrapping
                // over manualTexts_.
                int before = page_;
                // The keys checked with 1048576 and 262144 both advance the page.
                if (canvas_.CheckKeyPulse(1048576) || canvas_.CheckKeyRepeat(262144)) {
                    page_ = (page_ + 1) % apdat_.manualTexts_.Length;
                }
                if (canvas_.CheckKeyRepeat(65536)) {
                    page_ = (page_ - 1 + apdat_.manualTexts_.Length) % apdat_.manualTexts_.Length;
                }
                // The new page's text is set and shown in full at once.
                if (before != page_) {
                    textLay_.SetText(apdat_.manualTexts_[page_]);
                    textLay_.Flush();
                }

                if (apdat_.IsPushSoftLabel(3, 1048576)) {
                    return base.Pop();
                }

            } else if (type_ == 10) {
                // Type 10 saves over two frames: the first Update only moves to state 1, and the
                // save itself runs on the next one.
                if (saveState_ == 0) {
                    // State 0 is left after one frame.
                    saveState_ = 1;

                } else if (saveState_ == 1) {
                    // The result text is set in both cases; a failure message includes saveLine_
                    // and the exception.
                    try {
                        apdat_.SaveGame();
                        text_ = MyFormBase.LT("ゲームセーブ完了");
                    } catch (Exception e) {
                        if (cfg.Config.PRINT) {
                            kairo.unity.util.Log.Info(e);
                        }
                        text_ = MyFormBase.LT("セーブに失敗しました【<0>】<1>", main.AppData.saveLine_ + "\t" + e);
                    }
                    // State 2 waits for the player to close the form.
                    saveState_ = 2;

                } else if (saveState_ == 2 && apdat_.IsPushSoftLabel(3, 1048576)) {
                    return base.Pop();
                }

            } else if (type_ == TYPE_AUTO_SAVE) {
                // TYPE_AUTO_SAVE saves and closes on its first frame past the prelude.
                apdat_.AutoSave();
                return base.Pop();

            } else if (type_ == 11) {
                // Type 11 is a paged help: left and right wrap over pagesNum_.
                frame_ = (frame_ + 1) % 20;
                if (canvas_.CheckKeyRepeat(65536)) { //前のページに
                    page_ = (page_ - 1 + pagesNum_) % pagesNum_;
                }
                if (canvas_.CheckKeyRepeat(262144)) { //次のページに
                    page_ = (page_ + 1 + pagesNum_) % pagesNum_;
                }
                // Confirm moves forward without wrapping; past the last page ints[151] is raised
                // and the form closes. For example, with 3 pages, confirm on page 2 closes it.
                if (canvas_.CheckKeyPulse(1048576) || cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
                    page_++;
                    // The counter ints[151] is raised once per close, by confirm past the end or
                    // by soft label 3.
                    if (page_ >= pagesNum_) {
                        apdat_.save_.ints[151]++;
                        return base.Pop();
                    }
                }
                // Closing with soft label 3 raises the same counter.
                if (apdat_.IsPushSoftLabel(3)) {
                    apdat_.save_.ints[151]++;
                    return base.Pop();
                }

            } else if (type_ == 12) {
                // Type 12 closes itself after value1_ frames. For example, value1_ 5 closes on the
                // fifth Update.
                value1_--;
                if (value1_ <= 0) {
                    return base.Pop();
                }

            } else if (type_ == 15 || type_ == 44 || type_ == TYPE_CHARA_JOB || type_ == 16 || type_ == 17 || type_ == TYPE_MERCENARY_EXPIRED || type_ == TYPE_PUPIL_SELECT || type_ == TYPE_PUPIL_DELETE || type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_ARENA_CHARA_INFO) {
                // Character detail types share this branch. Returned children are matched first by
                // dialogId_ or child type, then by this form's own type.
                if (dialog_ != null) {
                    // A confirmed layoff dialog removes the character on the current page.
                    if (dialog_.dialogId_ == DLGID_LAYOFF) {
                        if (dialog_.result_ == 0) {
                            // The character is resolved from list1_ at page_ before the list
                            // changes.
                            Character chara = apdat_.characters_[list1_[page_]];
                            //キャラ解雇処理
                            apdat_.Layoff(chara);
                            apdat_.save_.ints[6] = chara.id_;
                            // After Layoff, type 4 characters run event 304. Others run their
                            // layoff script if one exists, or else event 410 plus the last digit
                            // of the id.
                            if (chara.type_ == 4) {
                                apdat_.ExecEvent(304);
                            } else if (chara.layoffScript_ != null && chara.layoffScript_.Length > 0) {
                                apdat_.ExecuteScript(chara.layoffScript_, true, null, null, 0);
                            } else {
                                // For example, id 23 runs event 413.
                                apdat_.ExecEvent(410 + chara.id_ % 10);
                            }
                            // The entry is removed from list1_; an empty list closes the form,
                            // otherwise the page is clamped to the new length.
                            list1_ = main.Util.ArrayRemove(list1_, page_);
                            if (list1_.Length == 0) {
                                return base.Pop();
                            }
                            page_ = main.AppData.ClampMax(page_, list1_.Length - 1);
                        }

                    } else if (dialog_.type_ == TYPE_CHARA_COMMAND_MENU) {
                        // The character command menu returns 44 for the promotion test form (type
                        // 50) and 27 for a layoff confirmation.
                        Character chara = apdat_.characters_[list1_[page_]];
                        // Both choices replace dialog_ and return before the clearing below, so
                        // the new child is the one read next.
                        if (dialog_.result_ == 44) { //昇進試験
                            dialog_ = new SubForm(50);
                            dialog_.chara_ = chara;
                            return base.Push(dialog_);

                        } else if (dialog_.result_ == 27) { //解雇
                            // The layoff confirmation is tagged with DLGID_LAYOFF so the branch
                            // above recognises it on return.
                            dialog_ = MakeDialog(MyFormBase.LT("<0>さんを\n解雇します", chara.name_), MyFormBase.LT(BUTTONSTR_HAI_IIE), 1);
                            dialog_.dialogId_ = DLGID_LAYOFF;
                            return base.Push(dialog_);
                        }
                    } else if (dialog_.type_ == 46) {
                        Character chara = apdat_.characters_[list1_[page_]];
                        // A type 46 skill child returns -99 to clear the skill slot at
                        // scrollSelect_, -1 to cancel, and any other value as the skill id to
                        // equip.
                        if (dialog_.result_ == -99) {
                            chara.equipSkill_[scrollSelect_] = -1;
                        } else if (dialog_.result_ != -1) {
                            chara.equipSkill_[scrollSelect_] = (short)dialog_.result_;
                        }
                    } else if (dialog_.type_ == TYPE_EQUIP_ITEM) {
                        // An equipment child returns -99 to unequip the slot and any other non -1
                        // value as an index into apdat_.items_.
                        Character chara = apdat_.characters_[list1_[page_]];
                        if (dialog_.result_ != -1) {
                            if (dialog_.result_ == -99) {
                                chara.Equip(null, scrollSelect_);
                            } else {
                                chara.Equip(apdat_.items_[dialog_.result_], scrollSelect_);
                            }
                        }

                    } else if (type_ == TYPE_PUPIL_SELECT) {
                        // Pupil choice and pupil removal keep the character on the current page in
                        // chara_ and close with result 1, which the pupil list reads back.
                        if (dialog_.result_ == 0) {
                            chara_ = apdat_.characters_[list1_[page_]];
                            return Pop(1);
                        }
                    } else if (type_ == TYPE_PUPIL_DELETE) {
                        if (dialog_.result_ == 0) {
                            chara_ = apdat_.characters_[list1_[page_]];
                            return Pop(1);
                        }
                    } else if (type_ == TYPE_MERCENARY_EXPIRED) {
                        // A confirmed renewal starts job 5; mode 5 above then charges the fee and
                        // pushes the renewal form.
                        if (dialog_.result_ == 0) {
                            ThreadStart(5, null);
                            dialog_ = null;
                            return true;
                        }
                    } else if (type_ == 16) {
                        // Type 16 (contract) decides whether to go ahead. A type 17 layoff list
                        // returning non -1 means a place was freed, so the contract proceeds; a
                        // cancel there, or any type 15 child, runs event 216 instead.
                        bool act = false;
                        // The type 17 child was opened by the mercenary limit check further down.
                        if (dialog_.type_ == 17) {
                            if (dialog_.result_ != -1) {
                                act = true;
                            } else {
                                apdat_.ExecEvent(216);
                            }
                        } else if (dialog_.type_ == 15) {
                            apdat_.ExecEvent(216);
                        } else if (dialog_.result_ == 0) {
                            act = true;
                        }
                        // A go-ahead starts job 5, which completes the contract in mode 5 above.
                        if (act) {
                            ThreadStart(5, null);
                            dialog_ = null;
                            return true;
                        }

                    } else if (type_ == 17) { //見習いキャラの解雇
                        // Type 17 lays off the current apprentice on confirmation, with the same
                        // script or event choice as above but without the type 4 case.
                        if (dialog_.result_ == 0) {
                            Character chara = apdat_.characters_[list1_[page_]];
                            //キャラ解雇処理
                            apdat_.Layoff(chara);
                            apdat_.save_.ints[6] = chara.id_;
                            if (chara.layoffScript_ != null && chara.layoffScript_.Length > 0) {
                                apdat_.ExecuteScript(chara.layoffScript_, true, null, null, 0);
                            } else {
                                apdat_.ExecEvent(410 + chara.id_ % 10);
                            }
                            // When opened from the contract limit check (arg1_ 1), the form closes
                            // with result 1 right after the layoff.
                            if (arg1_ == 1) {
                                return Pop(1);
                            }
                            list1_ = main.Util.ArrayRemove(list1_, page_);
                            if (list1_.Length == 0) {
                                return base.Pop();
                            }
                            page_ = main.AppData.ClampMax(page_, list1_.Length - 1);
                        }

                    } else if (type_ != 50 && dialog_.type_ == TYPE_CHARA_JOB) {
                        // After a job change child, a character who can no longer change job is
                        // removed from the list. An empty list closes the form with result 1.
                        if (dialog_.result_ != -1) {
                            Character chara = apdat_.characters_[list1_[page_]];
                            if (!chara.CheckJobChange()) { //転職不可になった場合はリストから削除
                                list1_ = main.Util.ArrayRemove(list1_, page_);
                                page_ = main.AppData.ClampMax(page_, list1_.Length - 1);
                                if (list1_.Length == 0) {
                                    return Pop(1);
                                }
                            }
                        }
                    }

                    // The child is dropped after handling.
                    dialog_ = null;
                    // If this form is no longer active after handling, the rest of the frame is
                    // skipped.
                    if (!Active()) { //属しているフォームが閉じられたか
                        return true;
                    }
                }

                // Mode 1 of the tool form plays the effect of the used item on chara_, row by row
                // from qlist1_.
                if (type_ == TYPE_USE_TOOL_CHARA && mode_ == 1) { //ツール使用中
                    frame3_ += 1;
                    // Effects start on frame 15: f is 0 on that frame and grows by one per frame.
                    int f = frame3_ - 15;
                    if (f >= 0) {
                        // On the first effect frame, sound effect 6 plays when there is something
                        // to apply and 7 when the effect list is empty.
                        if (f == 0) {
                            if (qlist1_.Length > 0) {
                                apdat_.PlaySe(6);
                            } else {
                                apdat_.PlaySe(7);
                            }
                        }

                        // clear is computed before this frame's amounts are applied. switch1_
                        // therefore turns on one frame after the last amount reaches 0, and at
                        // once for an empty list.
                        bool clear = true;
                        for (int i = 0; i < qlist1_.Length; i++) {
                            if (qlist1_[i][1] != 0) {
                                clear = false;
                            }
                        }
                        if (clear) {
                            switch1_ = true;
                        }

                        // Each row is {kind, remaining, total}. Kind -1 is energy, kind -2 is
                        // aura, and any other kind is a status index.
                        for (int i = 0; i < qlist1_.Length; i++) {
                            int[] work = qlist1_[i];
                            // Energy goes up by a tenth of the maximum per frame, at least 1, and
                            // never above what remains or the maximum. For example, a maximum of
                            // 50 and 23 to add gives 5, 5, 5, 5, 3.
                            if (work[0] == -1) {
                                // ClampMin makes small maximums still add 1 per frame.
                                int add = main.AppData.ClampMin(chara_.GetEnergyMax() / 10, 1);
                                add = main.AppData.ClampMax(add, work[1]);
                                chara_.energy_ = main.AppData.ClampMax(chara_.energy_ + add, chara_.GetEnergyMax());
                                work[1] -= add;

                            } else if (work[0] == -2) {
                                // Aura goes up by 1 every fifth effect frame.
                                if (f % 5 == 0) {
                                    int add = main.AppData.ClampMax(work[1], 1);
                                    if (add > 0) {
                                        chara_.AddAura(add);
                                    }
                                    work[1] -= add;
                                }

                            } else if (f % 2 == 0) {
                                // Status values go up by 1 every second effect frame.
                                int add = main.AppData.ClampMax(work[1], 1);
                                chara_.status_[work[0]] += (short)add;
                                work[1] -= add;
                            }
                        }
                    }
                    // Once everything is applied, confirm closes the form.
                    if (switch1_ && canvas_.CheckKeyPulse(1048576)) {
                        return base.Pop();
                    }
                    return true;
                }

                // Left and right move through list1_ with wrap-around, and the detail animation
                // restarts on a change.
                int delta = 0;
                if (canvas_.CheckKeyRepeat(65536)) {
                    delta = -1;
                } else if (canvas_.CheckKeyRepeat(262144)) {
                    delta = 1;
                }

                if (delta != 0) {
                    int before = page_;
                    // Adding the list length keeps the result in range when moving left from 0.
                    page_ = (page_ + delta + list1_.Length) % list1_.Length;
                    if (before != page_) {
                        frame2_ = 0;
                    }
                }

                // Up and down cycle through the tabs; a change restarts the animation and resets
                // the slot cursor.
                int before2 = scrollValue_;
                if (canvas_.CheckKeyRepeat(131072)) {
                    scrollValue_ = (scrollValue_ - 1 + tabs_.Length) % tabs_.Length;
                } else if (canvas_.CheckKeyRepeat(524288)) {
                    scrollValue_ = (scrollValue_ + 1 + tabs_.Length) % tabs_.Length;
                }

                // Only an actual tab change resets scrollSelect_.
                if (scrollValue_ != before2) {
                    frame2_ = 0;
                    scrollSelect_ = 0;
                }

                // The shown character comes from the DataPack list for type 16, with the contract
                // fee in opt_[0]; otherwise it comes from list1_, where -1 leaves it null.
                Character selectChara = null;
                int opt1 = 0;
                // Type 16 reads ary1_ instead of list1_, so both lists must stay in step.
                if (type_ == 16) {
                    DataPack pack = (DataPack)ary1_.ElementAt(page_);
                    selectChara = pack.GetChara();
                    opt1 = pack.opt_[0];
                } else if (list1_[page_] != -1) {
                    selectChara = apdat_.characters_[list1_[page_]];
                }

                // In type 15, the first time a character who can change job is shown, event 463
                // runs and the frame ends.
                if (type_ == 15 && selectChara != null && selectChara.CheckJobChange() && !apdat_.CheckAlreadyEvent(463)) {
                    apdat_.ExecEvent(463, selectChara.name_);
                    return true;
                }

                // Energy is updated for every listed character each frame, not only the shown one.
                for (int i = 0; i < list1_.Length; i++) {
                    if (list1_[i] != -1) {
                        apdat_.characters_[list1_[i]].UpdateEnergy();
                    }
                }

                // The tool form follows the page, so chara_ is the character the item will be used
                // on.
                if (type_ == TYPE_USE_TOOL_CHARA) {
                    chara_ = apdat_.characters_[list1_[page_]];
                }

                // The active tab decides what confirm and the slot keys act on below.
                int tab = tabs_[scrollValue_];
                if (canvas_.CheckKeyPulse(1048576)) {
                    // Confirm does nothing in the arena character view.
                    if (type_ == TYPE_ARENA_CHARA_INFO) {

                    } else if (type_ == 16) {
                        // A contract needs the fee in money; at the mercenary limit, event 215
                        // runs and a type 17 list opens with arg1_ 1 so one can be let go first.
                        if (!apdat_.CheckMoney(opt1)) {
                            return Push(MyFormBase.LT("契約金が不足しています"));
                        }

                        // GetMercenaryNum at or above GetMercenaryMax triggers that path.
                        if (apdat_.GetMercenaryNum() >= apdat_.GetMercenaryMax()) {
                            apdat_.ExecEvent(215, selectChara.name_); //傭兵数オーバー
                            // The child is stored in dialog_, so its result reaches the type 16
                            // handling above.
                            dialog_ = new SubForm(17);
                            dialog_.arg1_ = 1;
                            return base.Push(dialog_);
                        }

                        return Push(MyFormBase.LT("<0>さんと\n契約します", selectChara.name_), MyFormBase.LT(BUTTONSTR_HAI_IIE));

                    } else if (type_ == TYPE_MERCENARY_EXPIRED) {
                        // Renewal needs value1_ in money before the confirmation opens.
                        if (!apdat_.CheckMoney(value1_)) {
                            return Push(MyFormBase.LT("契約金が不足しています"));
                        }
                        dialog_ = MakeDialog(MyFormBase.LT("傭兵契約を更新します"), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                        return base.Push(dialog_);

                    } else if (type_ == 17) {
                        // Type 17 asks before laying off the selected character.
                        return Push(MyFormBase.LT("<0>さんを\n解約します", selectChara.name_), MyFormBase.LT(BUTTONSTR_HAI_IIE), 1);

                    } else if (type_ == 15 && arg1_ == 1) {

                    } else if (type_ == TYPE_PUPIL_SELECT) {
                        // The pupil choice wording depends on whether a pupil is currently set.
                        if (apdat_.GetPupil() == null) {
                            return Push(MyFormBase.LT("<co=60,100,200><0></co>さんを\n呼び戻します", apdat_.characters_[list1_[page_]].name_), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                        }
                        return Push(MyFormBase.LT("<co=60,100,200><0></co>さんと\n<1>さんを交代します", apdat_.characters_[list1_[page_]].name_ + "\t" + apdat_.GetPupil().name_), MyFormBase.LT(BUTTONSTR_HAI_IIE));

                    } else if (type_ == TYPE_PUPIL_DELETE) {
                        return Push(MyFormBase.LT("<co=60,100,200><0></co>さんの\n登録を削除します", apdat_.characters_[list1_[page_]].name_), MyFormBase.LT(BUTTONSTR_HAI_IIE), 1);

                    } else if (type_ == TYPE_USE_TOOL_CHARA) {
                        // Using a tool switches to mode 1 and takes one unit of stock before the
                        // effect is worked out.
                        mode_ = 1;
                        frame3_ = 0;
                        // The stock is reduced here; the effect rows are built after it.
                        itemData_.AddStock(-1);

                        // toolUseEffect_ is {command, minimum, optional maximum}. With a maximum,
                        // value starts as a random number from minimum to maximum inclusive.
                        int[] work = itemData_.toolUseEffect_;
                        int command = work[0];
                        int value = work[1];
                        // Random(n) is used with work[2] - work[1] + 1, which gives one of the
                        // values in the range.
                        if (2 < work.Length) {
                            value += main.Util.Random(work[2] - work[1] + 1);
                        }

                        // The effect rows are built here and copied into qlist1_ for the
                        // animation.
                        List<int[]> qlist = new List<int[]>();
                        // Card kinds 0 to 5: 10 out of 100 draws give the minimum and
                        // draws from 90 up give the maximum; the rest are
                        // spread linearly between them.
                        if (0 <= command && command <= 5) { //カード系
                            int card = work[0];
                            if (2 < work.Length) {
                                int random = main.Util.Random(100);
                                if (random < 10) {
                                    value = work[1];
                                } else if (random >= 90) {
                                    value = work[2];
                                } else {
                                    // For example, minimum 10 and maximum 50 with a draw of 50
                                    // give 10 + 40 × 40 / 80 = 30.
                                    value = work[1] + (random - 10) * (work[2] - work[1]) / 80;
                                }
                            }
                            qlist.Add(new int[] { card, value, value });

                        } else if (command == 6) { //エネルギー
                            // Energy fills up to the maximum; a full bar gives no row.
                            value = chara_.GetEnergyMax() - chara_.energy_;
                            if (value > 0) {
                                qlist.Add(new int[] { -1, value, value });
                            }
                        } else if (command == 7) { //闘気
                            // Aura is capped so the level does not pass 9. For example, level 7
                            // with value 5 adds only 2.
                            value = main.AppData.ClampMax(value, 9 - chara_.auraLevel_);
                            if (value > 0) {
                                qlist.Add(new int[] { -2, value, value });
                            }
                        }

                        // qlist1_ now drives the animation above.
                        qlist1_ = qlist.ToArray();
                        // list2_ keeps the eight status values from before the effect.
                        list2_ = new int[8];
                        for (int i = 0; i < list2_.Length; i++) {
                            list2_[i] = chara_.GetStatus(i);
                        }
                        return true;

                    } else if (type_ == TYPE_CHARA_JOB) {
                        // In the job form, a character at or above the next job level opens the
                        // job change form (type 50).
                        int levelMax = selectChara.GetNextJobLevel();
                        if (levelMax != -1 && selectChara.level_ >= levelMax) {
                            dialog_ = new SubForm(50);
                            dialog_.chara_ = selectChara;
                            return base.Push(dialog_);
                        }
                    } else if (tab == 0 || tab == 1) {
                        // Tabs 0 and 1 in type 15: select2_ 0 opens the skill form (type 47),
                        // otherwise the training form.
                        if (type_ == 15) {
                            // select2_ picks between the two actions offered for these tabs.
                            if (select2_ == 0) {
                                SubForm subForm = new SubForm(47);
                                subForm.chara_ = selectChara;
                                return base.Push(subForm);
                            }
                            dialog_ = new SubForm(TYPE_TRAINING);
                            dialog_.chara_ = selectChara;
                            return base.Push(dialog_);

                        } else if (type_ == 44) {
                            // Type 44 chooses a sortie pilot: mercenaries with no sorties left are
                            // refused.
                            if (selectChara.IsMercenary() && selectChara.GetSortieRemain() <= 0) {
                                return Push(MyFormBase.LT("出撃可能回数が\n残っていません"));
                            }
                            chara_ = selectChara;
                            // The chosen character's id is the result of the form.
                            return Pop(chara_.id_);
                        }

                    } else if (tab == 2) {
                        // The skill tab refuses mercenaries before opening the skill form.
                        if (selectChara.IsMercenary()) {
                            return Push(MyFormBase.LT("傭兵のスキルは変更出来ません"));
                        }
                        SubForm subForm = new SubForm(47);
                        subForm.chara_ = selectChara;
                        return base.Push(subForm);
                    }

                } else if (apdat_.IsPushSoftLabel(3)) {
                    // In the renewal form, soft label 3 shows the end-of-contract message and does
                    // not close the form.
                    if (type_ == TYPE_MERCENARY_EXPIRED) {
                        return Push(MyFormBase.LT("<0>さんとの\n契約を終了します", selectChara.name_));
                    } else if (type_ == TYPE_PUPIL_SELECT || type_ == TYPE_PUPIL_DELETE) {
                        chara_ = apdat_.characters_[list1_[page_]];
                    }
                    return base.Pop();

                } else if (apdat_.IsPushSoftLabel(35)) {
                    // Soft label 35 runs event 219 for the shown character, lays them off and
                    // closes the form.
                    apdat_.save_.ints[6] = selectChara.id_;
                    apdat_.ExecEvent(219, selectChara.name_);
                    apdat_.Layoff(selectChara);
                    return base.Pop();

                } else if (apdat_.IsPushSoftLabel(34)) {
                    // Soft label 34 runs event 217 and opens a type 15 list with arg1_ 1.
                    apdat_.ExecEvent(217);
                    dialog_ = new SubForm(15); //雇用不可を通知するフォーム
                    dialog_.arg1_ = 1;
                    return base.Push(dialog_);

                } else if (apdat_.IsPushSoftLabel(42)) {
                    // Soft label 42 opens the character command menu at the bottom edge, using the
                    // game height as y.
                    dialog_ = new SubForm(TYPE_CHARA_COMMAND_MENU, 0, view_.GetGameHeight());
                    dialog_.chara_ = selectChara;
                    return base.Push(dialog_);

                } else if (canvas_.CheckKeyPulse(33554432)) {
                    // The key checked with 33554432 opens the skill slot or equipment slot editor
                    // for non-mercenaries, on tab 0 or 1.
                    if (!selectChara.IsMercenary()) {
                        if (tab == 0) { //スキル
                            dialog_ = new SubForm(46);
                            dialog_.chara_ = selectChara;
                            // The current skill is passed only when the slot holds one.
                            if (selectChara.equipSkill_[scrollSelect_] != -1) {
                                dialog_.skill_ = apdat_.skillData_[selectChara.equipSkill_[scrollSelect_]];
                            }
                            return base.Push(dialog_);

                        } else if (tab == 1) { //アイテム
                            // The equipment editor gets the slot index in arg1_ and the current
                            // item.
                            dialog_ = new SubForm(TYPE_EQUIP_ITEM);
                            dialog_.chara_ = selectChara;
                            dialog_.item_ = selectChara.equips_[scrollSelect_];
                            dialog_.arg1_ = scrollSelect_;
                            return base.Push(dialog_);
                        }
                    }
                } else if (apdat_.IsPushSoftLabel(15)) {
                    // Soft label 15 closes with -99.
                    return Pop(-99);
                }

            } else if (type_ == 18) {
                // Type 18 is a character list. A confirmed type 15 child closes it; otherwise the
                // cursor follows the page the child ended on.
                if (dialog_ != null) {
                    if (dialog_.type_ == 15 && dialog_.result_ == 0) {
                        return base.Pop();
                    }
                    // The child's page_ becomes this list's selection, and scrolling is recomputed
                    // for 6 rows.
                    select_ = dialog_.page_;
                    ScrollUpdate(list1_.Length, 6);
                    dialog_ = null;
                }

                // The list scrolls 6 rows at a time.
                ScrollControl(list1_.Length, 6);

                if (canvas_.CheckKeyRepeat(65536)) {
                    page_ = (page_ - 1 + tabs_.Length) % tabs_.Length;
                } else if (canvas_.CheckKeyRepeat(262144)) {
                    page_ = (page_ + 1 + tabs_.Length) % tabs_.Length;
                }

                // Confirm opens the detail form on the selected entry with the same list, arg1_,
                // and arg2_ -1.
                if (canvas_.CheckKeyPulse(1048576)) {
                    dialog_ = new SubForm(15);
                    dialog_.list1_ = list1_;
                    dialog_.page_ = select_;
                    dialog_.arg1_ = arg1_;
                    dialog_.arg2_ = -1;
                    return base.Push(dialog_);

                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }

            } else if (type_ == TYPE_RECRUIT_LIST) {
                // TYPE_RECRUIT_LIST. The contract child (type 16) gets this same ary1_ Vector, so
                // contracts made there shrink this list too.
                if (dialog_ != null) {
                    // Returning from a type 15 child runs event 216.
                    if (dialog_.type_ == 15) {
                        apdat_.ExecEvent(216);

                    } else if (dialog_.type_ == 16) {
                        // When the last candidate is taken, recruiting ends and the list closes.
                        if (ary1_.Size() == 0) {
                            apdat_.recruitRun_ = false; //募集の終了
                            return base.Pop();
                        }

                        // The cursor follows the contract child's final page.
                        select_ = dialog_.page_;
                        ScrollUpdate(ary1_.Size(), 6);

                    } else if (dialog_.result_ == 0) {
                        // A confirmed end-of-recruiting prompt also ends recruiting and closes the
                        // list.
                        apdat_.recruitRun_ = false;
                        return base.Pop();
                    }
                    dialog_ = null;
                }

                // Scrolling uses the Vector's Size() since ary1_ is the shared candidate list.
                ScrollControl(ary1_.Size(), 6);

                if (canvas_.CheckKeyRepeat(65536)) {
                    page_ = (page_ - 1 + tabs_.Length) % tabs_.Length;
                } else if (canvas_.CheckKeyRepeat(262144)) {
                    page_ = (page_ + 1 + tabs_.Length) % tabs_.Length;
                }

                if (canvas_.CheckKeyPulse(1048576)) {
                    // Confirm opens the contract form on the selected candidate.
                    dialog_ = new SubForm(16);
                    dialog_.ary1_ = ary1_;
                    dialog_.page_ = select_;
                    return base.Push(dialog_);
                }
                // Soft label 20 asks to end recruiting; soft label 34 runs event 217 and opens a
                // type 15 list with arg1_ 1.
                if (apdat_.IsPushSoftLabel(20)) {
                    return Push(MyFormBase.LT("契約を終了します"), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                } else if (apdat_.IsPushSoftLabel(34)) {
                    apdat_.ExecEvent(217);
                    dialog_ = new SubForm(15);
                    dialog_.arg1_ = 1;
                    return base.Push(dialog_);
                }

            } else if (type_ == TYPE_PUPIL_SELECT_LIST || type_ == TYPE_PUPIL_DELETE_LIST) {
                // Pupil lists handle three children: creation, choice and removal. newPupil is set
                // when a pupil is to become active.
                if (dialog_ != null) {
                    Character newPupil = null;
                    bool pupilOver = false;
                    // A created pupil needs a number from 0 to 2 that no current pupil uses.
                    if (dialog_.type_ == TYPE_CREATE_PUPIL && dialog_.result_ != -1) {
                        // The loop keeps the last free number it sees, so it ends with the largest
                        // free one; with all three taken it stays -1. For example, with 0 and 2
                        // used it picks 1.
                        int pupilNumber = -1; //弟子管理用の番号取得
                        for (int i = 0; i < 3; i++) {
                            bool find = true;
                            for (int j = 0; j < apdat_.pupilList_.Size(); j++) {
                                Character pupil = (Character)apdat_.pupilList_.ElementAt(j);
                                if (pupil.pupilNumber_ == i) {
                                    find = false;
                                    break;
                                }
                            }
                            // find stays true only when no pupil in pupilList_ has number i.
                            if (find) {
                                pupilNumber = i;
                            }
                        }

                        // The new character is registered, given 0 energy and the chosen number,
                        // and added to pupilList_.
                        apdat_.AddNewCharacter(dialog_.chara_);
                        newPupil = dialog_.chara_;
                        newPupil.energy_ = 0;
                        newPupil.pupilNumber_ = pupilNumber;
                        apdat_.pupilList_.AddElement(newPupil);
                        pupilOver = true;
                        // The last list entry is the -1 creation slot; it is replaced by the new
                        // pupil's id.
                        list1_[list1_.Length - 1] = newPupil.id_;
                        // Below 3 pupils, a new -1 slot is appended so another pupil can be
                        // created.
                        if (apdat_.pupilList_.Size() < 3) {
                            list1_ = main.Util.ArrayExpand(list1_, list1_.Length + 1, -1);
                        }
                        // The cursor moves to the last entry.
                        select_ = list1_.Length - 1;
                    } else if (dialog_.type_ == TYPE_PUPIL_SELECT) {
                        // A confirmed choice makes that character the new pupil; the cursor moves
                        // to them either way.
                        if (dialog_.result_ != -1) {
                            newPupil = dialog_.chara_;
                        }
                        // Search returns -1 when the id is not in the list, and then the cursor
                        // stays put.
                        int find = main.Util.Search(list1_, dialog_.chara_.id_, 0, -1);
                        if (find != -1) {
                            select_ = find;
                        }
                    } else if (dialog_.type_ == TYPE_PUPIL_DELETE) {
                        // A confirmed removal runs event 306, lays the pupil off if they were in
                        // state 2, and sets state 3.
                        Character pupil = dialog_.chara_;
                        if (dialog_.result_ != -1) {
                            apdat_.save_.ints[6] = pupil.id_;
                            apdat_.ExecEvent(306, pupil.name_);
                            // Only state 2 pupils go through Layoff before the state change.
                            if (pupil.state_ == 2) {
                                apdat_.Layoff(pupil);
                            }
                            // The pupil is then removed from pupilList_ and from list1_; an empty
                            // list closes the form.
                            pupil.ChangeState(3);
                            apdat_.pupilList_.RemoveElement(pupil);
                            int find = main.Util.Search(list1_, pupil.id_, 0, -1);
                            // The index from Search is used directly for the removal.
                            list1_ = main.Util.ArrayRemove(list1_, find);
                            select_ = main.AppData.ClampMax(select_, list1_.Length - 1);
                            if (list1_.Length == 0) {
                                return base.Pop();
                            }
                        } else {
                            int find = main.Util.Search(list1_, dialog_.chara_.id_, 0, -1);
                            if (find != -1) {
                                select_ = find;
                            }
                        }
                    }

                    // Activating a pupil lays off the current one, employs the new one with 0
                    // energy and stores its id in ints[72].
                    if (newPupil != null) {
                        // oldPupil is read before the layoff so its events can run after the new
                        // pupil's.
                        Character oldPupil = apdat_.GetPupil();
                        if (oldPupil != null) {
                            apdat_.Layoff(oldPupil);
                        }
                        // Energy is set to 0 again here for the choice path.
                        newPupil.energy_ = 0;
                        apdat_.Employ(newPupil);
                        apdat_.save_.ints[72] = newPupil.id_;
                        // A newly created pupil gets the employ form with arg1_ 1, event 302, and
                        // event 307 once. A chosen existing pupil gets event 303.
                        if (pupilOver) {
                            SubForm subForm = new SubForm(TYPE_EMPLOY);
                            subForm.arg1_ = 1;
                            subForm.chara_ = newPupil;
                            base.Push(subForm);
                            apdat_.save_.ints[6] = newPupil.id_;
                            apdat_.ExecEvent(302, newPupil.GetJob().name_ + "\t" + newPupil.name_);
                            if (!apdat_.CheckAlreadyEvent(307)) {
                                apdat_.ExecEvent(307, newPupil.name_);
                            }
                        } else {
                            // The employ form without arg1_ is used for an existing pupil.
                            SubForm subForm = new SubForm(TYPE_EMPLOY);
                            subForm.chara_ = newPupil;
                            base.Push(subForm);
                            apdat_.save_.ints[6] = newPupil.id_;
                            apdat_.ExecEvent(303, newPupil.GetJob().name_ + "\t" + newPupil.name_);
                        }
                        // A replaced pupil runs event 304. Event 364 runs once, when at least 2
                        // pupils exist.
                        if (oldPupil != null) {
                            if (!apdat_.CheckAlreadyEvent(364) && apdat_.pupilList_.Size() >= 2) {
                                apdat_.ExecEvent(364, apdat_.pupilList_.Size() + "\t" + oldPupil.name_);
                            }
                            apdat_.save_.ints[6] = oldPupil.id_;
                            apdat_.ExecEvent(304, oldPupil.GetJob().name_ + "\t" + oldPupil.name_);
                        }

                        // After a choice the list closes with result 1; after creation it stays
                        // open.
                        if (dialog_.type_ == TYPE_PUPIL_SELECT) {
                            return Pop(1);
                        }
                    }
                    dialog_ = null;
                }

                // The pupil lists scroll 4 rows at a time.
                ScrollControl(list1_.Length, 4);

                if (canvas_.CheckKeyRepeat(65536)) {
                    page_ = (page_ - 1 + tabs_.Length) % tabs_.Length;
                } else if (canvas_.CheckKeyRepeat(262144)) {
                    page_ = (page_ + 1 + tabs_.Length) % tabs_.Length;
                }

                if (canvas_.CheckKeyPulse(1048576)) {
                    if (type_ == TYPE_PUPIL_SELECT_LIST) {
                        // In the choice list, the -1 entry opens pupil creation and any other
                        // entry the choice form.
                        if (list1_[select_] == -1) {
                            dialog_ = new SubForm(TYPE_CREATE_PUPIL);
                            return base.Push(dialog_);
                        }
                        dialog_ = new SubForm(TYPE_PUPIL_SELECT);
                        dialog_.chara_ = apdat_.characters_[list1_[select_]];
                        return base.Push(dialog_);

                    } else if (type_ == TYPE_PUPIL_DELETE_LIST) {
                        dialog_ = new SubForm(TYPE_PUPIL_DELETE);
                        dialog_.chara_ = apdat_.characters_[list1_[select_]];
                        return base.Push(dialog_);
                    }
                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }

            } else if (type_ == TYPE_ARENA_AIRPLANE_INFO) {
                // TYPE_ARENA_AIRPLANE_INFO follows the page of the character child when it
                // returns.
                if (dialog_ != null) {
                    page_ = dialog_.page_;
                    dialog_ = null;
                }

                // Left and right wrap over ary1_, which holds the team's entries.
                if (canvas_.CheckKeyRepeat(65536)) {
                    page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
                }
                if (canvas_.CheckKeyRepeat(262144)) {
                    page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
                }

                int upDown = 0;
                if (canvas_.CheckKeyRepeat(131072)) {
                    upDown = -1;
                } else if (canvas_.CheckKeyRepeat(524288)) {
                    upDown = 1;
                }
                // Up and down wrap over the tabs in one step.
                scrollValue_ = (scrollValue_ + upDown + tabs_.Length) % tabs_.Length;
                if (canvas_.CheckKeyPulse(1048576)) {
                    // Confirm opens the character view for the current entry and passes the whole
                    // list.
                    dialog_ = new SubForm(TYPE_ARENA_CHARA_INFO);
                    dialog_.chara_ = (Character)ary1_.ElementAt(page_);
                    dialog_.ary1_ = ary1_;
                    return base.Push(dialog_);

                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }

            } else if (type_ == 19 || type_ == 23 || type_ == 34 || type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2 || type_ == TYPE_PAINT_PLANE || type_ == TYPE_COMPOSE_PLANE_SELECT || type_ == TYPE_LOST_PLANE || type_ == TYPE_TRUNK_PUSH_SELECT || type_ == TYPE_TRUNK_POP_SELECT) {
                // Plane list types share this branch. Child results are handled first, then
                // navigation and commands.
                if (dialog_ != null) {
                    // After the sale child closes, list1_ is rebuilt from the planes saved in
                    // ary3_ when it opened. Sold planes (state 2) and planes no longer found are
                    // skipped.
                    if (dialog_.type_ == TYPE_SALE_PLANE_SELECT) {
                        page_ = 0;
                        // page_ follows airplane_, the plane shown when the sale child opened; it
                        // stays 0 if that plane is gone.
                        List<int> send = new List<int>();
                        // ary3_ holds Airplane objects, not indexes, so the rebuild still works
                        // after indexes shift.
                        for (int i = 0; i < ary3_.Size(); i++) {
                            Airplane plane = (Airplane)ary3_.ElementAt(i);
                            if (plane.state_ == 2) {
                                continue;
                            }
                            int find = GetPlaneListId(plane);
                            if (find == -1) {
                                continue;
                            }
                            send.Add(find);
                            if (plane == airplane_) {
                                page_ = send.Count - 1;
                            }
                        }

                        // An empty rebuilt list closes the form with result 1.
                        list1_ = send.ToArray();
                        if (list1_.Length == 0) {
                            return Pop(1);
                        }
                    } else if (dialog_.type_ == 35) {
                        // Type 35 and paint color children close this form with their result when
                        // they return one.
                        if (dialog_.result_ != -1) {
                            return Pop(dialog_.result_);
                        }
                    } else if (dialog_.type_ == 25) {
                        // A parts child (type 25) equips the chosen parts into group 1 at
                        // scrollSelect_.
                        if (dialog_.result_ != -1) {
                            Airplane plane = GetPlane(list1_[page_]);
                            // The plane is resolved from list1_ at page_, so the cursor must not
                            // move while the child is open.
                            plane.Equip(dialog_.parts_, 1, scrollSelect_);
                            if (!apdat_.CheckAlreadyEvent(466)) {
                                Parts parts = dialog_.parts_;
                                // Event 466 runs once when the parts' useMax_ is at most half of
                                // speck 10. For example, speck 10 of 8 with useMax_ 4 triggers it.
                                if (parts != null && parts.useMax_ <= parts.GetSpeck(10) / 2) {
                                    apdat_.ExecEvent(466, parts.GetName());
                                }
                            }
                        }
                    } else if (dialog_.type_ == TYPE_PAINT_COLOR) {
                        if (dialog_.result_ != -1) {
                            return Pop(dialog_.result_);
                        }
                    } else if (dialog_.type_ == TYPE_COMPOSE_MATERIAL) {
                        // After a material child, the list is rebuilt with salvage planes as 100 +
                        // i and then owned planes as i, and the page follows the child's plane.
                        // For example, 2 salvage and 3 owned planes give [100, 101, 0, 1, 2].
                        java.util.Vector ary = new java.util.Vector();
                        for (int i = 0; i < apdat_.salvageAirplanes_.Size(); i++) {
                            // Salvage planes are listed with index 100 + i, so they
                            // stay apart from owned plane indexes.
                            ary.AddElement(new java.lang.JInteger(100 + i));
                        }
                        // Owned planes are compared by reference with the child's airplane_ to
                        // restore the page.
                        for (int i = 0; i < apdat_.airplanes_.Size(); i++) {
                            ary.AddElement(new java.lang.JInteger(i));
                            if ((object)dialog_.airplane_ == apdat_.airplanes_.ElementAt(i)) {
                                page_ = ary.Size() - 1;
                            }
                        }
                        // IntegerVectorToIntAry turns the Vector of boxed values into the new
                        // list1_.
                        list1_ = main.Util.IntegerVectorToIntAry(ary);
                    } else if (dialog_.type_ == 1 || dialog_.type_ == TYPE_DIALOG_MEDAL) {
                        // Only result 0 is acted on; any other answer just drops the child below.
                        if (dialog_.result_ == 0) {
                            // A confirmed weight warning closes this form.
                            if (dialog_.dialogId_ == DLGID_WEIGHTOVER) {
                                return base.Pop();

                            } else if (dialog_.dialogId_ == DLGID_REPAIR) {
                                // A confirmed repair takes the plane's repair cost in points and
                                // shows the repair finish form.
                                Airplane repairPlane = null;
                                if (list1_.Length > 0 && list1_[page_] != -1) {
                                    repairPlane = GetPlane(list1_[page_]);
                                }
                                //ポイント処理
                                int repairCost = repairPlane.GetRepairCost();
                                // The cost is read from the plane before the finish form changes
                                // its durability.
                                apdat_.SubPoint(repairCost);
                                dialog_ = null;
                                SubForm subForm = new SubForm(TYPE_REPAIR_FINISH);
                                subForm.airplane_ = repairPlane;
                                return base.Push(subForm);

                            } else if (dialog_.dialogId_ == DLGID_PLANELOST) {
                                // Discarding lost planes resolves every entry as a salvage index
                                // (entry - 100) first. Removal happens in a second loop so later
                                // indexes do not shift while they are being read.
                                List<Airplane> losts = new List<Airplane>();
                                for (int i = 0; i < list1_.Length; i++) {
                                    losts.Add((Airplane)apdat_.salvageAirplanes_.ElementAt(list1_[i] - 100));
                                }
                                // Each lost plane is set to state 2 and removed from
                                // salvageAirplanes_.
                                for (int i = 0; i < losts.Count; i++) {
                                    Airplane lost = losts[i];
                                    lost.ChangeState(2);
                                    apdat_.salvageAirplanes_.RemoveElement(lost);
                                }
                                // Event 153 gets the number of discarded planes.
                                apdat_.ExecEvent(153, losts.Count.ToString());
                                dialog_ = null;
                                return base.Pop();

                            } else if (type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2) {
                                // In the sale types, a type 1 child is a sale and any other
                                // confirmed child is a trunk expansion paid in medals.
                                Airplane plane = GetPlane(list1_[page_]);
                                // dialog_.type_ 1 marks the plain money sale.
                                if (dialog_.type_ == 1) {
                                    // Parts are removed before selling, except for the plane
                                    // passed in airplane_ when arg1_ is 1.
                                    if (arg1_ != 1 || airplane_ != plane) {
                                        //重量超過対策（機体重量を軽くしてから売却する）
                                        for (int i = 0; i < plane.parts_.Length; i++) {
                                            for (int j = 0; j < plane.parts_[i].Length; j++) {
                                                if (plane.parts_[i][j] != null) {
                                                    plane.Equip(null, i, j);
                                                }
                                            }
                                        }
                                    }

                                    //表示リストの更新（スクロールバー処理の都合上）
                                    for (int i = 0; i < list1_.Length; i++) {
                                        // Entries in the same hundreds band with a larger index
                                        // are lowered by one, because removing the plane shifts
                                        // the later planes in its list. For example, [0, 1, 2]
                                        // selling page 0 becomes [0, 0, 1], and the removal then
                                        // gives [0, 1].
                                        if (list1_[page_] / 100 == list1_[i] / 100 && list1_[page_] < list1_[i]) {
                                            list1_[i]--;
                                        }
                                    }

                                    // The sale price is added to money, the plane set to state 2,
                                    // and it is removed from the trunk if it is there, otherwise
                                    // from the owned planes.
                                    long price = plane.GetPurchasePrice();
                                    apdat_.AddMoney(price);
                                    // ChangeState(2) happens before removal from the lists.
                                    plane.ChangeState(2);
                                    // trunkAirplanes_ is checked first, so a trunk plane is not
                                    // passed to RemoveAirplane.
                                    if (apdat_.trunkAirplanes_.Contains(plane)) {
                                        apdat_.trunkAirplanes_.Remove(plane);
                                    } else {
                                        apdat_.RemoveAirplane(plane);
                                    }
                                    apdat_.frmGame_.ResetOffscreen();
                                    apdat_.ExecEvent(76, plane.GetName() + "\t" + MyFormBase.YEN(price));
                                    list1_ = main.Util.ArrayRemove(list1_, page_);
                                    // With arg1_ 0 or 2 the list stays open, and an empty list
                                    // goes back to mode 0 with the scroll reset.
                                    if (arg1_ == 0 || arg1_ == 2) {
                                        page_ = main.AppData.ClampMax(page_, list1_.Length - 1);
                                        if (page_ < 0) {
                                            page_ = 0;
                                        }
                                        if (list1_.Length == 0) {
                                            mode_ = 0;
                                            scrollValue_ = 0;
                                        }

                                    } else {
                                        // Other callers (arg1_ 1 or 9) close with result 1 when
                                        // the list is empty.
                                        if (list1_.Length == 0) {
                                            return Pop(1);
                                        }
                                        page_ = main.AppData.ClampMax(page_, list1_.Length - 1);
                                        // With arg1_ 1, once the owned count is within
                                        // GetAirplaneMax, the plane in airplane_ is registered
                                        // (unless it was the one sold), the game saves and the
                                        // form closes.
                                        if (arg1_ == 1 && apdat_.airplanes_.Size() <= apdat_.GetAirplaneMax()) {
                                            if (airplane_ != null && airplane_ != plane) {
                                                airplane_.Regist();
                                            }
                                            apdat_.AutoSave();
                                            return base.Pop();
                                        }
                                    }
                                } else if (select2_ == 1) { //預かり
                                    // A paid trunk expansion takes its medal cost, raises the
                                    // expansion count, runs event 591 and counts it, then stores
                                    // the plane through TrunkSalePale.
                                    apdat_.SubMedal(apdat_.GetTrunkExpandCost(), 4, new int[0]);
                                    apdat_.save_.ints[main.AppData.SAVEI_TRUNK_EXPAND]++; //預かり所開放回数
                                    apdat_.ExecEvent(591);
                                    main.Counter.CountUp(main.Counter.Type.Trunk, 1, null);
                                    // A true result from TrunkSalePale closes the form.
                                    bool check = TrunkSalePale(plane);
                                    if (check) {
                                        return base.Pop();
                                    }
                                }
                            } else if (type_ == 19 || type_ == TYPE_LOST_PLANE) {
                                // Salvage in type 19 and TYPE_LOST_PLANE applies only to planes in
                                // state 1.
                                Airplane plane = GetPlane(list1_[page_]);

                                // Planes in any other state are left as they are.
                                if (plane.state_ == 1) {
                                    // Type 19 always pays in money; the lost plane list pays money
                                    // when select2_ is 0 and medals otherwise, counting the
                                    // medals.
                                    if (type_ == 19) {
                                        apdat_.SubMoney(plane.GetSalvageCost());
                                    } else if (select2_ == 0) {
                                        apdat_.SubMoney(plane.GetSalvageCost());
                                    } else {
                                        main.Counter.CountUp(main.Counter.Type.Money, plane.GetSalvageMedal(), null);
                                        apdat_.SubMedal(plane.GetSalvageMedal(), 4, new int[0]);
                                    }

                                    //処理に通る前の配列の情報を取っておく。
                                    Airplane[] oldSalvageAirplanes = new Airplane[list1_.Length];
                                    // The planes behind every list entry are saved before the
                                    // lists change, because GetPlane resolves indexes against the
                                    // current lists.
                                    for (int i = 0; i < list1_.Length; i++) {
                                        if (list1_[i] == -1) { continue; }
                                        oldSalvageAirplanes[i] = GetPlane(list1_[i]);
                                    }

                                    // The salvaged plane comes back with durability 1 and state 0,
                                    // is added to the owned planes and removed from salvage.
                                    plane.durability_ = 1;
                                    plane.ChangeState(0);
                                    apdat_.AddAirplane(plane);
                                    apdat_.salvageAirplanes_.RemoveElement(plane);

                                    // The salvage form gets the plane in a one-entry Vector.
                                    SubForm subForm = new SubForm(TYPE_SALVAGE);
                                    subForm.ary1_ = new java.util.Vector();
                                    subForm.ary1_.AddElement(plane);
                                    base.Push(subForm);

                                    // Type 19 keeps all entries and recomputes each index from the
                                    // saved planes.
                                    if (type_ == 19) {
                                        // GetPlaneListId maps the saved planes to their new
                                        // indexes.
                                        for (int i = 0; i < list1_.Length; i++) {
                                            list1_[i] = GetPlaneListId(oldSalvageAirplanes[i]);
                                        }
                                    } else {
                                        //回収したらリストから外す場合の処理
                                        List<int> remains = new List<int>();
                                        // The lost plane list keeps only planes still in salvage,
                                        // as 100 + position; an empty result closes the form.
                                        for (int i = 0; i < oldSalvageAirplanes.Length; i++) {
                                            int find = apdat_.salvageAirplanes_.IndexOf(oldSalvageAirplanes[i]);
                                            if (find == -1) { continue; }
                                            remains.Add(100 + find);
                                        }
                                        list1_ = remains.ToArray();
                                        if (list1_.Length == 0) {
                                            return base.Pop();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    dialog_ = null;
                }

                // tab is read here and read again after the up/down keys below.
                int tab = tabs_[scrollValue_];

                int leftRight = 0;
                if (canvas_.CheckKeyRepeat(65536)) {
                    leftRight = -1;
                } else if (canvas_.CheckKeyRepeat(262144)) {
                    leftRight = 1;
                }

                // Paging is skipped for an empty list so the modulo never divides by zero.
                if (leftRight != 0 && list1_.Length > 0) {
                    page_ = (page_ + leftRight + list1_.Length) % list1_.Length;
                }

                // An entry of -1 leaves selectPlane null, which skips the per-plane controls
                // below.
                Airplane selectPlane = null;
                if (list1_.Length > 0 && list1_[page_] != -1) {
                    selectPlane = GetPlane(list1_[page_]);
                }

                // When paging lands on a trunk plane, its image is loaded.
                if (leftRight != 0 && selectPlane != null && apdat_.trunkAirplanes_.Contains(selectPlane)) {
                    apdat_.UpdateAirplaneImages(new Airplane[] { selectPlane }, true); //戻り対応
                }

                // Up and down cycle through the tabs only while a plane is shown.
                if (selectPlane != null) {
                    int upDown = 0;
                    if (canvas_.CheckKeyRepeat(131072)) {
                        upDown = -1;
                    } else if (canvas_.CheckKeyRepeat(524288)) {
                        upDown = 1;
                    }
                    scrollValue_ = (scrollValue_ + upDown + tabs_.Length) % tabs_.Length;
                    tab = tabs_[scrollValue_];

                    // On the lost plane list, event 541 runs once when neither money nor medals
                    // cover the salvage.
                    if (type_ == TYPE_LOST_PLANE && !apdat_.CheckAlreadyEvent(541)) { //資金不足を検知
                        long money = selectPlane.GetSalvageCost();
                        int medal = selectPlane.GetSalvageMedal();
                        if (!apdat_.CheckMoney(money) && apdat_.GetMedal() < medal) {
                            apdat_.ExecEvent(541);
                        }
                    }

                    // In slot edit mode (tab 0, mode_ 1), confirm opens the parts child for the
                    // slot at scrollSelect_.
                    if (tab == 0 && mode_ == 1) {
                        // Group 1 slot parts may be null, which the child gets as is.
                        Parts parts = selectPlane.parts_[1][scrollSelect_];
                        if (canvas_.CheckKeyPulse(1048576)) {
                            dialog_ = new SubForm(25);
                            dialog_.airplane_ = selectPlane;
                            dialog_.parts_ = parts;
                            return base.Push(dialog_);
                        }
                        if (parts != null) {
                            // The keys checked with 67108864 and 134217728 lower and raise useMax
                            // between 0 and speck 10.
                            if (canvas_.CheckKeyRepeat(67108864)) {
                                parts.SetUseMax(main.AppData.ClampMin(parts.GetUseMax() - 1, 0));
                            }
                            if (canvas_.CheckKeyRepeat(134217728)) {
                                parts.SetUseMax(main.AppData.ClampMax(parts.GetUseMax() + 1, parts.GetSpeck(10)));
                            }
                        }
                        // Soft label 44 adjusts every magazine of the plane.
                        if (apdat_.IsPushSoftLabel(44)) {
                            selectPlane.AdjustAllMagazines();
                        }
                    }
                    // Confirm outside slot edit mode: trunk selection types toggle the entry, and
                    // the other types branch below.
                    if (canvas_.CheckKeyPulse(1048576)) {
                        // SwitchTrunkSelect receives the list position, not a plane index.
                        if (type_ == TYPE_TRUNK_PUSH_SELECT || type_ == TYPE_TRUNK_POP_SELECT) {
                            SwitchTrunkSelect(page_);
                        } else {
                            // Painting needs a model with color patterns and a plane not in state
                            // 1, and each failure runs its own event.
                            if (type_ == TYPE_PAINT_PLANE) {
                                // colorPattern_ 0 means no pattern to choose.
                                if (selectPlane.GetData().colorPattern_ == 0) {
                                    apdat_.ExecEvent(283);
                                    return true;
                                }
                                // State 1 planes are refused with event 389, the same check as for
                                // improving.
                                if (selectPlane.state_ == 1) {
                                    apdat_.ExecEvent(389, selectPlane.GetName());
                                    return true;
                                }
                                dialog_ = new SubForm(TYPE_PAINT_COLOR);
                                dialog_.airplane_ = selectPlane;
                                return base.Push(dialog_);
                            }
                            // Sale types: select2_ 0 asks to sell, and select2_ 1 moves the plane
                            // to the trunk.
                            if (type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2) {
                                //飛行機売却
                                if (select2_ == 0) {
                                    // For the plane given in airplane_ with arg1_ 1, the message
                                    // leaves out the parts removal, matching the sale handling
                                    // above.
                                    if (arg1_ == 1 && selectPlane == airplane_) {
                                        return Push(MyFormBase.LT("機体を売却します", selectPlane.GetName()), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                                    }
                                    return Push(MyFormBase.LT("ﾊﾟｰﾂを取り外し、\n機体を売却します", selectPlane.GetName()), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                                } else if (select2_ == 1) { //預かり所
                                    // With trunk space, the plane is stored right away.
                                    if (apdat_.trunkAirplanes_.Size() < apdat_.GetTrunkMax()) {
                                        bool check = TrunkSalePale(selectPlane);
                                        if (check) {
                                            return base.Pop();
                                        }
                                    } else {
                                        // A full trunk offers a paid expansion while expansions
                                        // remain; otherwise a message is shown.
                                        if ((int)apdat_.save_.ints[main.AppData.SAVEI_TRUNK_EXPAND] < apdat_.GetTrunkExpandMax()) {
                                            int cost = apdat_.GetTrunkExpandCost();
                                            dialog_ = MakeMedalDialogYesNo(MyFormBase.LT("これ以上預かれません。\n<0><co=60,100,200><1>枚</co>で、\n契約台数を<co=60,100,200><2>台</co>増やしますか？", "青空ﾒﾀﾞﾙ\t" + cost + "\t" + apdat_.GetTrankExpandAdd()), cost, DLGID_TRUNK_EXPAND);
                                            return base.Push(dialog_);
                                        }
                                        return Push(MyFormBase.LT("これ以上預かれません"));
                                    }
                                }
                            } else if (type_ == 23) {
                                // Type 23 closes with the chosen list entry as its result.
                                return Pop(list1_[page_]);
                            }
                        }
                        // Type 34 opens the improve form unless the plane is in state 1.
                        if (type_ == 34) {
                            if (selectPlane.state_ == 1) {
                                apdat_.ExecEvent(389, selectPlane.GetName());
                                return true;
                            }
                            dialog_ = new SubForm(35);
                            dialog_.airplane_ = selectPlane;
                            return base.Push(dialog_);
                        }
                        // Composition opens the material form for the shown plane.
                        if (type_ == TYPE_COMPOSE_PLANE_SELECT) {
                            dialog_ = new SubForm(TYPE_COMPOSE_MATERIAL);
                            dialog_.airplane_ = selectPlane;
                            return base.Push(dialog_);
                        }
                        // Salvage in type 19 on tabs 0 and 1 needs hangar space and enough money
                        // before the confirmation opens.
                        if (selectPlane.state_ == 1 && type_ == 19) {
                            if (tab == 0 || tab == 1) { //回収
                                // A full hangar mentions the trunk only after event 582 and while
                                // the trunk has room.
                                if (apdat_.airplanes_.Size() >= apdat_.GetAirplaneMax()) {
                                    // CheckAlreadyEvent(582) gates the longer message.
                                    if (apdat_.CheckAlreadyEvent(582) && apdat_.trunkAirplanes_.Size() < apdat_.GetTrunkMax()) {
                                        return Push(MyFormBase.LT("格納庫が足りません\n預かり所が利用できます")); //預かり所案内
                                    }
                                    return Push(MyFormBase.LT("格納庫が足りません"));
                                }

                                // The money check uses GetSalvageCost, the same amount taken when
                                // the salvage is confirmed.
                                long salvageCost = selectPlane.GetSalvageCost();
                                if (!apdat_.CheckMoney(salvageCost)) {
                                    return Push(MyFormBase.LT("費用が不足しています"));
                                }
                                return Push(MyFormBase.LT("<0>を支払い、\n墜落地点から回収します", MyFormBase.YEN(salvageCost)), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                            }
                        }
                        // The lost plane list uses event 542 for a full hangar, and chooses money
                        // or medals by select2_.
                        if (type_ == TYPE_LOST_PLANE) {
                            if (tab == 0 || tab == 1) { //回収
                                // The hangar check comes before either payment option.
                                if (apdat_.airplanes_.Size() >= apdat_.GetAirplaneMax()) {
                                    apdat_.ExecEvent(542);
                                    return true;
                                }

                                // select2_ 0 is the money option and needs the cost in money.
                                if (select2_ == 0) {
                                    long salvageCost = selectPlane.GetSalvageCost();
                                    if (!apdat_.CheckMoney(salvageCost)) {
                                        return Push(MyFormBase.LT("費用が不足しています"));
                                    }
                                    return Push(MyFormBase.LT("<0>を支払い、\n墜落地点から回収します", MyFormBase.YEN(salvageCost)), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                                }
                                // The medal option opens a medal yes/no dialog; the payment
                                // happens when it returns.
                                int salvageMedal = selectPlane.GetSalvageMedal();
                                dialog_ = MakeMedalDialogYesNo(MyFormBase.LT("<0>を<1>枚使い、\n墜落地点から回収します", "青空ﾒﾀﾞﾙ\t" + salvageMedal), salvageMedal, -1);
                                return base.Push(dialog_);
                            }
                        }
                        // Repair in type 19 on tab 0: select2_ 0 pays in points, select2_ 1 opens
                        // the material form.
                        if (tab == 0) { //修理
                            if (type_ == 19) {
                                // select2_ 0 runs the point checks below.
                                if (select2_ == 0) {
                                    int repairCost = selectPlane.GetRepairCost();
                                    // A repair cost of 0 or less means there is nothing to repair.
                                    if (repairCost <= 0) {
                                        return Push(MyFormBase.LT("修理する必要はありません"));
                                    }
                                    // Points are read from ints[15] for the check.
                                    if ((int)apdat_.save_.ints[15] < repairCost) {
                                        return Push(MyFormBase.LT("<0>が不足しています", "ﾏｲﾙﾎﾟｲﾝﾄ"));
                                    }

                                    dialog_ = MakeDialog(MyFormBase.LT("<0> <co=60,100,200><1>P</co>使い\n機体を修理します", "ﾏｲﾙﾎﾟｲﾝﾄ\t" + repairCost), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                                    dialog_.dialogId_ = DLGID_REPAIR;
                                    return base.Push(dialog_);
                                } else if (select2_ == 1) {
                                    dialog_ = new SubForm(TYPE_COMPOSE_MATERIAL);
                                    dialog_.airplane_ = selectPlane;
                                    return base.Push(dialog_);
                                }
                            }

                        } else if (tab == 1) { //改良
                            // Improving needs flag 1024; without it, event 390 runs.
                            if (!apdat_.Check(1024L)) {
                                apdat_.ExecEvent(390);
                                return true;
                            }
                            // A plane that is being worked on shows its floor's remaining time
                            // through event 464.
                            if (selectPlane.IsWorking()) {
                                HangarFloor workFloor = selectPlane.GetWorkshop();
                                apdat_.ExecEvent(464, selectPlane.GetName() + "\t" + main.AppData.GetTimeText(workFloor.laboTask_.GetRemainingTime()));
                                return true;
                            }
                            // An idle lab floor (kind 2) opens the improve form; otherwise the
                            // event depends on whether any listed lab floor exists.
                            HangarFloor idleFloor = apdat_.hangar_.GetIdleFloor(2);
                            // GetIdleFloor returns null when no lab floor is free.
                            if (idleFloor == null) {
                                HangarFloor[] floors = apdat_.hangar_.GetFloors(2, true);
                                if (floors.Length == 0) {
                                    apdat_.ExecEvent(321); //ラボ増築案内
                                } else {
                                    apdat_.ExecEvent(125); //ラボ作業中案内
                                }
                            } else {
                                dialog_ = new SubForm(35);
                                dialog_.airplane_ = selectPlane;
                                return base.Push(dialog_);
                            }
                        }
                    } else if (apdat_.IsPushSoftLabel(28)) {
                        // Soft label 28 enters slot edit mode.
                        mode_ = 1;
                    } else if (apdat_.IsPushSoftLabel(15)) {
                        //装着済みアイテムの取り外し
                        for (int i = 0; i < selectPlane.parts_[1].Length; i++) {
                            // Soft label 15 removes every parts in group 1.
                            if (selectPlane.parts_[1][i] != null) {
                                selectPlane.Equip(null, 1, i);
                            }
                        }
                    } else if (apdat_.IsPushSoftLabel(41)) {
                        // The sale child gets the shown plane in airplane_.
                        dialog_ = new SubForm(TYPE_SALE_PLANE_SELECT);
                        dialog_.airplane_ = selectPlane;
                        // The planes behind list1_ are saved in ary3_, and the shown plane in
                        // airplane_, so the list can be rebuilt after sales.
                        ary3_ = new java.util.Vector();
                        for (int i = 0; i < list1_.Length; i++) {
                            if (list1_.Length > 0 && list1_[i] != -1) {
                                ary3_.AddElement(GetPlane(list1_[i]));
                            }
                        }
                        // airplane_ is read back when the sale child returns.
                        airplane_ = selectPlane;
                        return base.Push(dialog_);
                    } else if (apdat_.IsPushSoftLabel(53)) {
                        SubForm subForm = new SubForm(TYPE_SALE_PLANE_SELECT2);
                        // One entry per trunk plane.
                        subForm.list1_ = new int[apdat_.trunkAirplanes_.Size()];
                        for (int i = 0; i < subForm.list1_.Length; i++) {
                            // For example, two trunk planes give [200, 201].
                            subForm.list1_[i] = 200 + i;
                        }
                        return base.Push(subForm);
                    } else if (canvas_.CheckKeyPulse(33554432)) {
                        if (selectPlane != null) {
                            Parts parts = selectPlane.parts_[1][scrollSelect_];
                            dialog_ = new SubForm(25);
                            dialog_.airplane_ = selectPlane;
                            dialog_.parts_ = parts;
                            return base.Push(dialog_);
                        }
                    } else if (canvas_.CheckKeyPulse(268435456)) {
                        // The key checked with 268435456 opens a rename panel with a 12 unit
                        // limit.
                        panel.MainPanel renamePanel = new panel.MainPanel(MyFormBase.LT("飛行機の名前変更(全角６文字)"), selectPlane.name_, 12);
                        renamePanel.Show(canvas_, delegate (string name) {
                            // The callback keeps the old name for null or unchanged input, and
                            // redraws either way.
                            if (name != null && !selectPlane.name_.Equals(name)) {
                                selectPlane.name_ = name;
                            }
                            formMan_.DrawAllForms();
                        });
                        return true;
                    }
                }

                // Soft label 3 leaves slot edit mode first; only in mode 0 does it close the form,
                // with event 287 for painting and events 249 or 252 for sales with arg1_ 0 or 2.
                if (apdat_.IsPushSoftLabel(3)) {
                    // mode_ 1 is left without closing.
                    if (mode_ == 1) {
                        mode_ = 0;
                    } else {
                        // The closing events depend on type and arg1_.
                        if (type_ == TYPE_PAINT_PLANE) {
                            apdat_.ExecEvent(287);
                        } else if (type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2) {
                            if (arg1_ == 0) {
                                apdat_.ExecEvent(249);
                            }
                            if (arg1_ == 2) {
                                apdat_.ExecEvent(252);
                            }
                        }
                        return base.Pop();
                    }
                }

                // Soft label 19 toggles the info view of the current tab between 0 and 1.
                if (apdat_.IsPushSoftLabel(19)) {
                    // airplaneInfoExchange_ has one entry per tab value.
                    airplaneInfoExchange_[tab] = (airplaneInfoExchange_[tab] + 1) % 2;

                } else if (apdat_.IsPushSoftLabel(15)) {

                } else if (apdat_.IsPushSoftLabel(33)) {
                    // Soft label 33 renames like the key above, only when a plane is shown.
                    if (selectPlane != null) {
                        panel.MainPanel renamePanel = new panel.MainPanel(MyFormBase.LT("飛行機の名前変更(全角６文字)"), selectPlane.name_, 12);
                        renamePanel.Show(canvas_, delegate (string name) {
                            if (name != null && !selectPlane.name_.Equals(name)) {
                                selectPlane.name_ = name;
                            }
                            formMan_.DrawAllForms();
                        });
                        return true;
                    }
                } else if (apdat_.IsPushSoftLabel(42)) {
                    // Soft label 42 opens the lost plane command menu at the bottom edge.
                    if (type_ == TYPE_LOST_PLANE) {
                        return base.Push(new SubForm(TYPE_LOST_COMMAND_MENU, 0, view_.GetGameHeight()));
                    }
                } else if (apdat_.IsPushSoftLabel(2) && type_ == TYPE_LOST_PLANE) {
                    // Soft label 2 on the lost plane list asks before discarding every unsalvaged
                    // plane; the answer is handled through DLGID_PLANELOST above.
                    dialog_ = MakeDialog(MyFormBase.LT("未回収の機体は削除されます\nよろしいですか？"), MyFormBase.LT(BUTTONSTR_HAI_IIE), 1);
                    dialog_.dialogId_ = DLGID_PLANELOST;
                    return base.Push(dialog_);
                }

            } else if (type_ == TYPE_BUY_PLANE_SELECT) {
                // TYPE_BUY_PLANE_SELECT. A confirmed type 1 child pays in money, and a money
                // dialog returning 1 pays in medals.
                if (dialog_ != null) {
                    // Any other answer just drops the child below.
                    if ((dialog_.type_ == 1 && dialog_.result_ == 0) || (dialog_.type_ == TYPE_DIALOG_MONEY && dialog_.result_ == 1)) {
                        Airplane plane = (Airplane)ary1_.ElementAt(page_);
                        // The purchase is wrapped in a DataPack with option -1; the second
                        // argument of ShopBuyGoods tells whether medals were used.
                        DataPack chargeData = new DataPack(plane).SetOption(-1);
                        ShopBuyGoods(chargeData, dialog_.type_ == TYPE_DIALOG_MONEY);

                        // The very first plane bought (flag 8388608 unset) sets the flag, stores
                        // the model in ints[31], runs event 251, sets bit 8 on a room object and
                        // closes with result 1.
                        if (!apdat_.Check(8388608L)) {
                            apdat_.On(8388608L);
                            apdat_.save_.ints[31] = plane.modelId_;
                            apdat_.ExecEvent(251, plane.GetName());
                            // The room object is looked up with kind 4 and character 12.
                            RoomObject roomObj = apdat_.frmGame_.GetRoomObject(4, apdat_.characters_[12]);
                            roomObj.flag_ |= 8;
                            dialog_ = null;

                            return Pop(1);
                        }

                        // A model bought for the first time opens the runway form and is marked
                        // acquired; others open the type 22 display form.
                        AirplaneData planeData = plane.GetData();
                        FormBase form;
                        // isAcquire_ is read before SetAcquire, so the runway form is used only
                        // once per model.
                        if (!planeData.isAcquire_) {
                            form = new RunwayForm(0);
                            ((RunwayForm)form).airplane_ = plane; //購入した飛行機を通知する。
                            planeData.SetAcquire();
                        } else {
                            form = new SubForm(22);
                            ((SubForm)form).airplane_ = plane; //購入した飛行機を通知する。
                        }

                        // value4_ 1 makes the next Update that reaches this branch run event 252
                        // and close the list.
                        value4_ = 1;
                        dialog_ = null;
                        return base.Push(form);
                    }
                    dialog_ = null;
                }

                // BGM 2 is requested every frame of this list.
                apdat_.PlayBgm(2);

                // value4_ 1 is set after a purchase; the list closes on the following frame.
                if (value4_ == 1) {
                    value4_ = 0;
                    apdat_.ExecEvent(252);
                    return base.Pop();
                }

                // Left and right wrap over the planes in ary1_.
                if (canvas_.CheckKeyRepeat(65536)) {
                    page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
                }
                if (canvas_.CheckKeyRepeat(262144)) {
                    page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
                }
                Airplane work = (Airplane)ary1_.ElementAt(page_);
                int upDown = 0;
                if (canvas_.CheckKeyRepeat(131072)) {
                    upDown = -1;
                } else if (canvas_.CheckKeyRepeat(524288)) {
                    upDown = 1;
                }
                scrollValue_ = (scrollValue_ + upDown + tabs_.Length) % tabs_.Length;
                // Buying needs hangar space, then money. Too little money opens a money dialog
                // offering payment in medals.
                if (canvas_.CheckKeyPulse(1048576)) { //購入
                    // The full hangar message mentions the trunk only after event 582 and while
                    // the trunk has room.
                    if (apdat_.airplanes_.Size() >= apdat_.GetAirplaneMax()) {
                        if (apdat_.CheckAlreadyEvent(582) && apdat_.trunkAirplanes_.Size() < apdat_.GetTrunkMax()) {
                            return Push(MyFormBase.LT("格納庫が足りません\n預かり所が利用できます")); //預かり所案内
                        }
                        return Push(MyFormBase.LT("格納庫が足りません"));
                    }
                    // The price is taken from the plane in ary1_ at page_.
                    long price = work.GetPrice();
                    if (!apdat_.CheckMoney(price)) {
                        dialog_ = MakeMoneyDialog(price);
                        return base.Push(dialog_);
                    }
                    return Push(MyFormBase.LT("<0>を\n<1>で購入します", work.GetData().GetName() + "\t" + MyFormBase.YEN(price)), MyFormBase.LT(BUTTONSTR_HAI_IIE));

                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();

                } else if (apdat_.IsPushSoftLabel(41)) {
                    // Soft label 41 opens the sale list with arg1_ 2 when planes are owned.
                    if (apdat_.airplanes_.Size() == 0) {
                        return Push(MyFormBase.LT("飛行機を持っていません"));
                    }
                    SubForm subForm = new SubForm(TYPE_SALE_PLANE_SELECT);
                    // arg1_ 2 keeps the sale list open after each sale and runs event 252 on
                    // leaving.
                    subForm.arg1_ = 2;
                    return base.Push(subForm);
                }

            } else if (type_ == 21 || type_ == TYPE_TOWN_SHOP || type_ == TYPE_PLANE_SHOP || type_ == TYPE_WEAPON_SHOP || type_ == 99 || type_ == TYPE_PAWN_SHOP || type_ == TYPE_TOOL_SHOP) {
                // Shops set ints[6] to the shopkeeper every frame, so events run in the shop refer
                // to them.
                apdat_.save_.ints[6] = chara_.id_;

                // Returning children are handled before the two-pass input loop.
                if (dialog_ != null) {
                    // After the plane buying child, the cursor moves to the pack of the plane it
                    // ended on, and a purchase (result not -1) closes the shop.
                    if (dialog_.type_ == TYPE_BUY_PLANE_SELECT) {
                        Airplane plane = (Airplane)dialog_.ary1_.ElementAt(dialog_.page_);
                        // Packs of type 2 are matched to the plane by reference.
                        for (int i = 0; i < aryList_[page_].Size(); i++) {
                            DataPack pack = (DataPack)aryList_[page_].ElementAt(i);
                            if (pack.type_ == 2 && plane == pack.GetPlane()) {
                                select_ = i;
                            }
                        }

                        ScrollUpdate(aryList_[page_].Size(), 5);
                        // result_ -1 means the buying child was left without a purchase.
                        if (dialog_.result_ != -1) {
                            return base.Pop();
                        }
                    } else if (dialog_.type_ == TYPE_PAWN_SHOP) {
                        // After the pawn child, the list5_[4] event runs when set.
                        if (list5_[4] != -1) {
                            apdat_.ExecEvent(list5_[4]);
                        }
                    } else if (dialog_.type_ == 1) {
                        // A confirmed type 1 child runs ShopProcess(false) and ends the frame.
                        if (dialog_.result_ == 0) {
                            ShopProcess(false);
                            dialog_ = null;
                            return true;
                        }

                    } else if (dialog_.type_ == TYPE_DIALOG_MONEY && dialog_.result_ == 1) {
                        // A money dialog returning 1 pays with medals: packs of type 1 and 10 are
                        // bought directly and the list refreshed, types 0, 4, 2 and 5 go through
                        // ShopProcess(true).
                        java.util.Vector goods = aryList_[page_];
                        DataPack pack = (DataPack)goods.ElementAt(select_);
                        // The list5_[3] event runs with the item name before a direct purchase.
                        if (pack.type_ == 1 || pack.type_ == 10) {
                            if (list5_[3] != -1) {
                                apdat_.ExecEvent(list5_[3], pack.GetName());
                            }
                            ShopBuyGoods(pack, true);
                            switch1_ = true;
                        } else if (pack.type_ == 0 || pack.type_ == 4) {
                            ShopProcess(true);
                        } else if (pack.type_ == 2 || pack.type_ == 5) {
                            ShopProcess(true);
                        }

                        // The frame ends after the medal purchase.
                        dialog_ = null;
                        return true;
                    }

                    dialog_ = null;
                }

                // Two passes: pass 0 refreshes the list if switch1_ is already set, or else
                // handles input. If that input sets switch1_, pass 1 refreshes the list in the
                // same frame.
                for (int times = 0; times < 2; times++) {
                    // A refresh ends the loop with break, so input is skipped on a frame that
                    // starts with a pending refresh.
                    if (switch1_) {
                        // If the form closed meanwhile, the refresh is skipped.
                        if (!Active()) {
                            return true;
                        }

                        // The plane shop redraws and requests BGM 2 again after a purchase.
                        if (type_ == TYPE_PLANE_SHOP) {
                            formMan_.DrawAllForms();
                            apdat_.PlayBgm(2);
                        }

                        // The cursor is clamped into the current list. For example, 4 with 4 items
                        // becomes 3, and an empty list gives -1 and then 0.
                        select_ = main.AppData.ClampMax(select_, aryList_[page_].Size() - 1);
                        select_ = main.AppData.ClampMin(select_, 0);
                        ScrollUpdate(aryList_[page_].Size(), 5);

                        // When list5_[5] is set and the first category is empty, its event runs
                        // and the shop closes; the type 21 shop also removes its guest.
                        if (list5_[5] != -1 && aryList_[0].Size() == 0) {
                            apdat_.ExecEvent(list5_[5]);
                            // For type 21, the guest is cleared and the room object of kind 8 is
                            // removed from pubObjects_ when found.
                            if (type_ == 21) {
                                apdat_.SetGuestChara(-1, true);
                                RoomObject guestObj = apdat_.frmGame_.GetRoomObject(8, 0);
                                if (guestObj != null) {
                                    apdat_.pubObjects_.RemoveElement(guestObj);
                                }
                            }

                            return base.Pop();
                        }
                        // After a refresh that keeps the shop open, the list5_[4] event runs when
                        // set.
                        if (list5_[4] != -1) {
                            apdat_.ExecEvent(list5_[4]);
                        }

                        // The refresh flag is cleared once handled.
                        switch1_ = false;
                        break;
                    }

                    // Pass 1 does nothing but the refresh check.
                    if (times != 0) {
                        continue;
                    }

                    // frame_ cycles through 0 to 19.
                    frame_ = (frame_ + 1) % 20;

                    // The plane shop uses left and right to toggle mode_ between 0 and 1; the
                    // other shops use them to change page through list1_ and reset the cursor.
                    if (type_ == TYPE_PLANE_SHOP) {
                        int max = 2;
                        if (canvas_.CheckKeyRepeat(65536)) {
                            mode_ = (mode_ - 1 + max) % max;
                        } else if (canvas_.CheckKeyRepeat(262144)) {
                            mode_ = (mode_ + 1 + max) % max;
                        }

                    } else {
                        // The other shops reset scroll and cursor only when the page actually
                        // changed.
                        int before = page_;
                        if (canvas_.CheckKeyRepeat(65536)) {
                            page_ = (page_ - 1 + list1_.Length) % list1_.Length;
                        } else if (canvas_.CheckKeyRepeat(262144)) {
                            page_ = (page_ + 1 + list1_.Length) % list1_.Length;
                        }

                        if (before != page_) {
                            scrollValue_ = 0;
                            select_ = 0;
                        }
                    }

                    // aryList_ holds one Vector of DataPacks per page.
                    java.util.Vector ary1 = aryList_[page_];

                    // Confirm and scrolling are skipped on an empty page.
                    if (ary1.Size() > 0) {
                        ScrollControl(ary1.Size(), 5);

                        // Pack type -1 is the sell entry: the plane shop opens the sale list, and
                        // other shops open the pawn form when there is something to sell.
                        if (canvas_.CheckKeyPulse(1048576)) {
                            DataPack pack = (DataPack)ary1.ElementAt(select_);
                            // A type -1 pack is handled here and returns in every case.
                            if (pack.type_ == -1) {
                                // The plane shop refuses when no planes are owned.
                                if (type_ == TYPE_PLANE_SHOP) {
                                    if (apdat_.airplanes_.Size() == 0) {
                                        return Push(MyFormBase.LT("飛行機を持っていません"));
                                    }
                                    return base.Push(new SubForm(TYPE_SALEPLANE_LIST));
                                }

                                // Other shops refuse when GetStoreItemNum is 0.
                                if (apdat_.GetStoreItemNum() == 0) {
                                    return Push(MyFormBase.LT("売れる持ち物がありません"));
                                }
                                dialog_ = new SubForm(TYPE_PAWN_SHOP);
                                dialog_.chara_ = chara_;
                                return base.Push(dialog_);
                            }

                            // A type 7 pack holding 1 opens the lottery, with lot data 3 in the
                            // plane shop and 2 elsewhere.
                            if (pack.type_ == 7 && pack.GetInteger().IntValue() == 1) {
                                SubForm subForm = new SubForm(TYPE_LOTTERY);
                                subForm.lot_ = (type_ == TYPE_PLANE_SHOP ? apdat_.lotData_[3] : apdat_.lotData_[2]);
                                return base.Push(subForm);
                            }

                            // The price is worked out once for all the purchase checks below.
                            long price = GetPrice(pack);
                            // In the pawn shop, type 10 packs are sold directly with the list5_[3]
                            // event showing name and price; types 0 and 2 go through
                            // ShopProcess(false).
                            if (type_ == TYPE_PAWN_SHOP) {
                                // A direct sale sets switch1_ so pass 1 refreshes the list.
                                if (pack.type_ == 10) {
                                    if (list5_[3] != -1) {
                                        apdat_.ExecEvent(list5_[3], pack.GetName() + "\t" + MyFormBase.YEN(pack.GetItem().GetPurchasePrice())); //販売リストイベント通知
                                    }
                                    ShopPurchaseGoods(pack);
                                    switch1_ = true;

                                } else if (pack.type_ == 0) {
                                    ShopProcess(false);
                                } else if (pack.type_ == 2) {
                                    ShopProcess(false);
                                }
                            } else { //購入
                                // In the town shop, packs with opt_[0] 0 only run an event, 294 or
                                // 295, picked by the town's item flag.
                                if (type_ == TYPE_TOWN_SHOP && pack.opt_[0] == 0) {
                                    int itemId = pack.opt_[1];
                                    apdat_.save_.ints[6] = town_.chara_;
                                    // town_.items_[itemId][1] decides which of the two events
                                    // runs.
                                    if (town_.items_[itemId][1] == 1) {
                                        apdat_.ExecEvent(294, pack.GetName());
                                    } else {
                                        apdat_.ExecEvent(295, pack.GetName());
                                    }
                                    return true;
                                }
                                // Outside that case, packs with opt_[0] 0 do nothing on confirm.
                                if (pack.opt_[0] != 0) {
                                    // Types 1 and 10 check money, run the list5_[3] event, buy and
                                    // refresh.
                                    if (pack.type_ == 1 || pack.type_ == 10) {
                                        if (!apdat_.CheckMoney(price)) {
                                            dialog_ = MakeMoneyDialog(price);
                                            return base.Push(dialog_);
                                        }

                                        if (list5_[3] != -1) {
                                            apdat_.ExecEvent(list5_[3], pack.GetName());
                                        }
                                        ShopBuyGoods(pack, false);
                                        switch1_ = true;

                                    } else if (pack.type_ == 0 || pack.type_ == 4) {
                                        // Types 0 and 4 check money before ShopProcess.
                                        if (!apdat_.CheckMoney(price)) {
                                            dialog_ = MakeMoneyDialog(price);
                                            return base.Push(dialog_);
                                        }

                                        ShopProcess(false);
                                    } else if (pack.type_ == 2 || pack.type_ == 5) {
                                        // Types 2 and 5 open the plane buying form with every type
                                        // 2 pack's plane from this page. Its page is set to the
                                        // selected pack's position among them.
                                        dialog_ = new SubForm(TYPE_BUY_PLANE_SELECT);
                                        dialog_.ary1_ = new java.util.Vector();
                                        // Only type 2 packs are added to the list.
                                        for (int i = 0; i < ary1.Size(); i++) {
                                            DataPack planePack = (DataPack)ary1.ElementAt(i);
                                            if (planePack.type_ == 2) {
                                                dialog_.ary1_.AddElement(planePack.GetPlane());
                                                // dialog_.page_ is set when the loop reaches the
                                                // selected pack.
                                                if (select_ == i) {
                                                    dialog_.page_ = dialog_.ary1_.Size() - 1;
                                                }
                                            }
                                        }
                                        return base.Push(dialog_);
                                    }
                                }
                            }
                        }
                    }

                    // Leaving interrupts any running request thread. The town shop runs event 291
                    // the first time, otherwise the list5_[2] event runs when set.
                    if (apdat_.IsPushSoftLabel(3)) {
                        if (th_ != null) {
                            th_.Interrupt();
                        }
                        // The town shop's first-leave event takes the place of the list5_[2]
                        // event.
                        if (type_ == TYPE_TOWN_SHOP && !apdat_.CheckAlreadyEvent(291)) {
                            apdat_.save_.ints[6] = town_.chara_;
                            apdat_.ExecEvent(291);
                        } else if (list5_[2] != -1) {
                            apdat_.ExecEvent(list5_[2], null, null);
                        }
                        return base.Pop();

                    } else if (apdat_.IsPushSoftLabel(19)) {
                        // Soft label 19 toggles mode_.
                        mode_ = (mode_ + 1) % 2;

                    } else if (apdat_.IsPushSoftLabel(21)) {
                        // Soft label 21 opens the sort menu for the current page's Vector.
                        SubForm subForm = new SubForm(TYPE_PLANE_SORT_MENU);
                        subForm.ary1_ = ary1;
                        return base.Push(subForm);
                    }
                }

            } else if (type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2) {
                // The medal shop sets ints[6] and the billing SHOP_OWNER to the shopkeeper every
                // frame.
                apdat_.save_.ints[6] = chara_.id_;
                // SHOP_OWNER is read by the talk forms built below.
                system.billing.MyBilling.SHOP_OWNER = chara_.id_;

                // After a billing purchase form, or a pack detail returning 1, the sale list is
                // rebuilt. Any other confirmed child runs ShopProcess(false).
                if (dialog_ != null) {
                    // TYPE_WAPPEN_DETAIL children count only with result 1.
                    if (dialog_.type_ == TYPE_BUY_BILLING_ITEM || (dialog_.type_ == TYPE_WAPPEN_DETAIL && dialog_.result_ == 1)) {
                        UpdateSaleList();
                    } else if (dialog_.result_ == 0) {
                        ShopProcess(false);
                        dialog_ = null;
                        return true;
                    }

                    dialog_ = null;
                }

                // value4_ 1 is set by the first-time notice below. On the next Update that reaches
                // here, the purchase form for the selected pack opens.
                if (value4_ == 1) {
                    value4_ = 0;
                    java.util.Vector goods = aryList_[page_];
                    DataPack pack = (DataPack)goods.ElementAt(select_);
                    // The billing item comes from the selected pack on the current page.
                    system.billing.ui.BillingItem bItem = pack.GetBillingItem();
                    // Items 20 and 21 use the detail form; other billing items use the purchase
                    // form.
                    if (bItem.id_ == 20 || bItem.id_ == 21) { //スペシャルパック＆ジェムパック
                        dialog_ = new SubForm(TYPE_WAPPEN_DETAIL);
                    } else {
                        dialog_ = new SubForm(TYPE_BUY_BILLING_ITEM);
                    }
                    dialog_.billingItem_ = bItem;
                    dialog_.skipUpdateBillingSales_ = true;
                    return base.Push(dialog_);

                } else if (canvas_.CheckKeyPulse(33554432)) { //アイテム購入履歴
                    // The key checked with 33554432 shows a log. select2_ 0 lists past purchases;
                    // otherwise it lists the product id and order id of each item in state 1 with
                    // a purchase.
                    system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
                    // select2_ picks between the two logs.
                    if (select2_ == 0) {
                        java.util.Vector dataList = billing.GetPurchaseLog();
                        string text = string.Empty;
                        for (int i = 0; i < dataList.Size(); i++) {
                            system.billing.ui.PurchaseRecord record = (system.billing.ui.PurchaseRecord)dataList.ElementAt(i);
                            // Records are separated by a blank line.
                            if (java.lang.StringEx.Length(text) > 0) {
                                text += "\n\n";
                            }
                            text += record;
                        }
                        system.billing.ui.PurchaseLogView logView = new system.billing.ui.PurchaseLogView(MyFormBase.LT("過去の購入履歴"));
                        logView.SetLog(dataList.Size(), text, true);
                        logView.Show();
                    } else {
                        // Null entries in GetItems are skipped.
                        system.billing.ui.BillingItem[] items = billing.GetItems();
                        string text = string.Empty;
                        int count = 0;
                        for (int i = 0; i < items.Length; i++) {
                            if (items[i] == null) {
                                continue;
                            }
                            // Only items in state 1 with a purchase record are listed and counted.
                            if (items[i].GetState() == 1 && items[i].GetPurchase() != null) {
                                if (java.lang.StringEx.Length(text) > 0) {
                                    text += "\n\n";
                                }
                                // Each entry is the product id and the order id on two lines.
                                text += items[i].GetProductId() + "\n" + items[i].GetPurchase().GetOrderId();
                                count++;
                            }
                        }
                        system.billing.ui.PurchaseLogView logView = new system.billing.ui.PurchaseLogView(MyFormBase.LT("現在の購入状態"));
                        logView.SetLog(count, text, false);
                        logView.Show();
                    }

                } else if (apdat_.IsPushSoftLabel(47)) {
                    // Soft label 47 clears the soft labels and asks for a shop code.
                    SetSoftLabel(string.Empty, string.Empty, null, null);
                    canvas_.UpdateSoftLabel();
                    password_ = null;
                    // The input panel allows 12 units of text.
                    system.panel.InputPanel inputPanel = new system.panel.InputPanel(system.BririlinText.LT("サポート専用\nｼｮｯﾌﾟｺｰﾄﾞを入力して下さい"), string.Empty, 12, 0, system.BririlinText.LT("ｼｮｯﾌﾟｺｰﾄﾞ"));
                    // A non-empty code starts job 22 from the panel callback; an empty or
                    // cancelled input does nothing.
                    inputPanel.Show(canvas_, delegate (string password) {
                        password_ = password;
                        // password_ is stored before the check so job 22 can read it.
                        if (password_ != null && java.lang.StringEx.Length(password_) > 0) {
                            ThreadStart(22, null);
                        }
                    });
                    return true;

                } else if (apdat_.IsPushSoftLabel(50)) {
                    // Soft label 50 opens the market notes form.
                    return base.Push(new SubForm(TYPE_MARKET_NOTES));
                }

                // Same two-pass pattern as the other shops, with SHOW_MEDALSHOP_H rows per scroll.
                for (int times = 0; times < 2; times++) {
                    if (switch1_) {
                        if (!Active()) {
                            return true;
                        }

                        // The cursor is clamped into the current page before scrolling is
                        // recomputed.
                        select_ = main.AppData.ClampMax(select_, aryList_[page_].Size() - 1);
                        select_ = main.AppData.ClampMin(select_, 0);
                        ScrollUpdate(aryList_[page_].Size(), SHOW_MEDALSHOP_H);

                        // An empty first category with list5_[5] set runs that event and closes
                        // the shop.
                        if (list5_[5] != -1 && aryList_[0].Size() == 0) {
                            apdat_.ExecEvent(list5_[5]);
                            return base.Pop();
                        }

                        if (list5_[4] != -1) {
                            apdat_.ExecEvent(list5_[4]);
                        }

                        // The refresh flag is cleared once handled.
                        switch1_ = false;
                        break;
                    }

                    if (times != 0) {
                        continue;
                    }

                    // When AcquireBalance returns true, the rest of the frame is skipped.
                    if (system.form.TapjoyForm.AcquireBalance()) {
                        return true;
                    }

                    // frame_ counts the frames of the category transitions.
                    frame_ += 1;
                    java.util.Vector ary1 = aryList_[page_];
                    // Mode 2 opens a category over two frames. On frame 1 the top-level cursor is
                    // kept in value1_, and the page becomes the category id from the item's
                    // data_[0][0].
                    if (mode_ == 2) {
                        // The category is read from the selected pack on frame 1.
                        if (frame_ == 1) {
                            DataPack pack = (DataPack)ary1.ElementAt(select_);
                            ItemData itemData = pack.GetItemData(true);
                            value1_ = select_;
                            scrollValue_ = select_ = 0;
                            // page_ switches to the category page and the cursor resets.
                            page_ = itemData.data_[0][0];
                        }
                        // From frame 2, mode 1 (inside a category) starts.
                        if (frame_ >= 2) {
                            mode_ = 1;
                            frame_ = 0;
                        }

                    } else if (mode_ == 3) {
                        // Mode 3 returns from a category: frame 1 restores the saved cursor and
                        // page 0, and frame 2 goes back to mode 0.
                        if (frame_ == 1) {
                            select_ = value1_;
                            page_ = 0;
                        }
                        // The transition takes two frames like the opening one.
                        if (frame_ >= 2) {
                            mode_ = 0;
                            frame_ = 0;
                        }
                    } else {
                        // Mode 0 moves the cursor with up and down with wrap-around, while mode 1
                        // scrolls the category list.
                        if (mode_ == 0) {
                            if (canvas_.CheckKeyRepeat(131072)) {
                                select_ = (select_ - 1 + ary1.Size()) % ary1.Size();
                            } else if (canvas_.CheckKeyRepeat(524288)) {
                                select_ = (select_ + 1 + ary1.Size()) % ary1.Size();
                            }
                        } else if (mode_ == 1) {
                            // Inside a category, ScrollControl handles the cursor.
                            ScrollControl(ary1.Size(), SHOW_MEDALSHOP_H);
                        }

                        // Confirm on the selected pack.
                        if (canvas_.CheckKeyPulse(1048576)) {
                            DataPack pack = (DataPack)ary1.ElementAt(select_);
                            // A null pack opens the install form, with event 596 the first time.
                            if (pack == null) { //インストール案内
                                if (!apdat_.CheckAlreadyEvent(596)) {
                                    apdat_.ExecEvent(596);
                                }
                                return base.Push(new system.form.InstallForm(0));
                            }

                            // Billing packs (type 12): a sold-out item shows the detail for items
                            // 20 and 21, otherwise a sold-out talk.
                            if (pack.type_ == 12) {
                                system.billing.ui.BillingItem bItem = pack.GetBillingItem();
                                // GetState 1 counts as sold out here.
                                if (bItem.GetState() == 1) { //売り切れ。
                                    if (bItem.id_ == 20 || bItem.id_ == 21) { //スペシャルパック＆ジェムパック
                                        dialog_ = new SubForm(TYPE_WAPPEN_DETAIL);
                                        dialog_.billingItem_ = bItem;
                                        return base.Push(dialog_);
                                    }
                                    return base.Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER,
                                            system.BririlinText.LT("あー、残念ながら<br>そちらは<co=60,100,200>売り切れ</co>です。<br>他の商品もご覧下さいませ。"),
                                            java.lang.JString.ValueOf(-1)));
                                }
                                // The first billing purchase (service flag 524288 off) pushes
                                // three talk forms, sets and saves the flag and defers the
                                // purchase through value4_.
                                system.KairoService service = system.KairoService.GetInstance();
                                // The notice shows once per stored service flag.
                                if (!service.Check(524288)) {
                                    base.Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER,
                                            system.BririlinText.LT("おや、お目が高いですね。"),
                                            string.Empty));
                                    base.Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER,
                                            system.BririlinText.LT("こちらは<co=60,100,200>現実のお金で購入する</co>ステキな商品です。"),
                                            string.Empty));
                                    base.Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER,
                                            system.BririlinText.LT("ちびっこは、<co=60,100,200>保護者の方</co>に確認してから購入するようにして下さいね。フフフ。"),
                                            string.Empty));
                                    // The flag is set before saving so the notice is not repeated
                                    // after a restart.
                                    service.On(524288);
                                    // A failed save is ignored and the flag stays set in memory.
                                    try {
                                        service.Save();
                                    } catch (Exception) {
                                    }
                                    // The purchase itself opens from the value4_ check above.
                                    value4_ = 1;
                                    return true;
                                }
                                // Later purchases open the detail or purchase form directly.
                                if (bItem.id_ == 20 || bItem.id_ == 21) { //スペシャルパック＆ジェムパック
                                    dialog_ = new SubForm(TYPE_WAPPEN_DETAIL);
                                } else {
                                    dialog_ = new SubForm(TYPE_BUY_BILLING_ITEM);
                                }
                                dialog_.billingItem_ = bItem;
                                dialog_.skipUpdateBillingSales_ = true;
                                return base.Push(dialog_);
                            }

                            // Medal items: medal shop category entries with id 1 start job 20, and
                            // other ids open their category through mode 2.
                            ItemData itemData = pack.GetItemData(true);
                            // IsMedalshopCategory marks the entries that lead to another list.
                            if (itemData.IsMedalshopCategory()) {
                                int itemId = itemData.data_[0][0];
                                // Category id 1 fetches its contents through job 20.
                                if (itemId == 1) {
                                    ThreadStart(20, null);
                                } else {
                                    mode_ = 2;
                                    frame_ = 0;
                                }
                            } else if (pack.opt_[0] != 0) {
                                // Group 4 items 485, 486 and 491 each open their own screen
                                // instead of being bought.
                                if (itemData.medalshopGroup_ == 4) {
                                    if (itemData.id_ == 485) { //インストール案内
                                        return base.Push(new system.form.InstallForm(0));
                                    } else if (itemData.id_ == 486) { //Offerwall
                                        system.form.TapjoyForm.ShowOfferwall();
                                        return true;
                                    } else if (itemData.id_ == 491) { //友達の紹介
                                        SubForm subForm = new SubForm(TYPE_FRIEND_INVITE);
                                        subForm.chara_ = chara_;
                                        return base.Push(subForm);
                                    }
                                }

                                // Other items need their medal cost. In mode 0 the entry is taken
                                // as stamina recovery and refused at full stamina; in mode 1 it
                                // goes through ShopProcess.
                                int cost = itemData.GetMedalCost();
                                if (apdat_.GetMedal() < cost) {
                                    return Push(MyFormBase.LT("<0>が足りません", "青空ﾒﾀﾞﾙ"));
                                }
                                // mode_ 0 is the top level.
                                if (mode_ == 0) {
                                    if ((int)apdat_.save_.ints[25] >= apdat_.GetStaminaMax()) {
                                        return Push(MyFormBase.LT("スタミナが満タンです"));
                                    }

                                    return Push(MyFormBase.LT("<0>を<1>枚使って、\nスタミナを回復します", "青空ﾒﾀﾞﾙ\t" + itemData.GetMedalCost()), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                                }
                                // ShopProcess(false) handles purchases inside a category.
                                ShopProcess(false);
                            }
                        } else if (apdat_.IsPushSoftLabel(3)) {
                            // Leaving interrupts any running request thread.
                            if (th_ != null) {
                                th_.Interrupt();
                            }
                            // In mode 0 the shop closes, with the list5_[2] event when set and
                            // arg1_ is 0; in mode 1 the return transition (mode 3) starts instead.
                            if (mode_ == 0) {
                                if (list5_[2] != -1 && arg1_ == 0) {
                                    apdat_.ExecEvent(list5_[2], null, null);
                                }
                                return base.Pop();

                            } else if (mode_ == 1) {
                                // mode_ 3 restores the top-level cursor over the next two frames.
                                mode_ = 3;
                                frame_ = 0;
                            }
                        }

                        // The key checked with 67108864 opens the purchase history form.
                        if (canvas_.CheckKeyPulse(67108864)) {
                            return base.Push(new SubForm(TYPE_MARKET_RIREKI));

                        } else if (canvas_.CheckKeyPulse(134217728)) {
                            // The key checked with 134217728 builds a help page address from the
                            // DEBUG flag, the platform (3 or other), the language and
                            // cfg.Config.PID, then opens it.
                            string url = (cfg.Config.DEBUG ? "http://test.gamesite.example/" : "http://www.gamesite.example/");
                            // Platform 3 and all other platforms use different paths.
                            if (main.AppData.GetPlatform() == 3) {
                                url += "iphone";
                            } else {
                                url += "android";
                            }
                            if (!MyFormBase.Jp()) {
                                url += "/en";
                            }
                            url += "/faq";
                            url += "/faq_gm" + cfg.Config.PID + ".html#billing";
                            kairo.unity.ui.Canvas.OpenBrowser(url);
                        }
                    }
                }

            } else if (type_ == 22 || type_ == TYPE_NEW_FLOOR || type_ == TYPE_ADD_FLOOR || type_ == TYPE_NEW_LUNCH || type_ == TYPE_NEW_TRAINING || type_ == TYPE_GIFT || type_ == TYPE_PHOTO_BONUS || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_NEW_AIRPLANE || type_ == TYPE_NEW_PARTS || type_ == TYPE_GUEST) {
                // Reward display types wait 17 frames before accepting input. In DEBUG_CMD builds,
                // the key state checked with 64 skips the wait.
                if (cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
                    frame_ = 17;
                }

                // Gifts with arg1_ 1 refresh the viewport every frame.
                if (type_ == TYPE_GIFT && arg1_ == 1) {
                    UpdateViewport();
                }

                // value1_ 1 is set below when the hangar is over capacity. The next frame opens
                // the sale form with arg1_ 1 for the new plane and closes this display.
                if (value1_ == 1) {
                    value1_ = 0;
                    // The sale form gets airplane_ so the new plane can be kept and registered.
                    SubForm subForm = new SubForm(TYPE_SALE_PLANE_SELECT);
                    subForm.airplane_ = airplane_;
                    subForm.arg1_ = 1;
                    base.Push(subForm); //整備格納へ
                    return base.Pop();
                }
                // From frame 17, the button animation runs and confirm is accepted.
                if (frame_ >= 17) {
                    apdat_.resCom_.seb[42].Frame(); //ボタンアニメーション
                    if (canvas_.CheckKeyPulse(1048576) || cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
                        // A plane display with arg1_ 1 clears the model's new flag on confirm.
                        if (type_ == 22 && arg1_ == 1) {
                            airplane_.GetData().new_ = false;
                        }
                        // For a plane display (unless arg1_ is 2), more planes than GetAirplaneMax
                        // run event 322 and defer to the sale form above.
                        if (arg1_ != 2 && type_ == 22 && apdat_.airplanes_.Size() > apdat_.GetAirplaneMax()) {
                            apdat_.ExecEvent(322); //格納庫満杯案内
                            value1_ = 1;
                            return true;
                        }

                        // Gift types add the reward on confirm. Type 10 packs add opt_[0] units of
                        // the item, 1 when there is no option; other packs add their parts.
                        if (type_ == TYPE_GIFT || type_ == TYPE_PHOTO_BONUS || type_ == TYPE_WAIRO_GIFT) {
                            // data_.type_ 10 marks an item reward.
                            if (data_.type_ == 10) {
                                Item item = data_.GetItem();
                                // count defaults to 1 when opt_ is null or empty.
                                int count = 1;
                                if (data_.opt_ != null && 0 < data_.opt_.Length) {
                                    count = data_.opt_[0];
                                }
                                ItemData itemData = item.GetData();
                                // An item in state 0 not yet flagged gets both hiddenNew_ and new_
                                // set.
                                if (itemData.state_ == 0 && !itemData.hiddenNew_) {
                                    //非表示状態のnew情報処理
                                    itemData.hiddenNew_ = true;
                                    itemData.new_ = true;
                                }
                                // The stock is added with the item's quality.
                                apdat_.AddStockItem(item.GetItemId(), item.GetQuality(), (long)count);
                            } else {
                                // Any other data type is taken to be parts.
                                Parts parts = data_.GetParts();
                                apdat_.AddStockParts(parts);
                            }
                        }
                        // Floor rewards set flag 16777216 and put guest 15 in the room.
                        if (type_ == TYPE_NEW_FLOOR || type_ == TYPE_ADD_FLOOR) {
                            apdat_.On(16777216L);
                            apdat_.SetGuestChara(15, true);
                        }

                        return base.Pop();
                    }
                }

            } else if (type_ == TYPE_ARENA_RESULT) {
                // TYPE_ARENA_RESULT waits the same 17 frames, then closes on confirm.
                if (cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
                    frame_ = 17;
                }

                // The button animation runs only once input is accepted.
                if (frame_ >= 17) {
                    apdat_.resCom_.seb[42].Frame(); //ボタンアニメーション
                    if (canvas_.CheckKeyPulse(1048576) || cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
                        return base.Pop();
                    }
                }

            } else if (type_ == TYPE_REPAIR_FINISH) {
                // TYPE_REPAIR_FINISH restores durability a little each frame.
                frame_ += 1;
                // Each frame adds a third of what remains, at least 1. For example, 30 missing
                // points are restored as 10, 6, 4, 3, 2, then 1 per frame.
                if (value2_ > 0) {
                    // ClampMin keeps the last steps at 1.
                    int repair = main.AppData.ClampMin(value2_ / 3, 1);
                    airplane_.durability_ += repair;
                    value2_ -= repair;
                }

                if (mode_ == 0) {
                    // On frame 17 the missing durability is measured and sound effect 6 plays.
                    // Restoring starts the next frame, since the step above has already run.
                    if (frame_ == 17) {
                        // GetDurabilityMax(true) is the target durability.
                        value2_ = airplane_.GetDurabilityMax(true) - airplane_.durability_;
                        apdat_.PlaySe(6);
                    }
                    // Mode 0 moves to mode 1 on frame 27.
                    if (frame_ >= 27) {
                        mode_ = 1;
                        frame_ = 0;
                    }
                }
                // Mode 1 ends when nothing is left to restore.
                if (mode_ == 1 && value2_ <= 0) {
                    mode_ = 2;
                    frame_ = 0;
                }
                if (mode_ == 2) {
                    // In mode 2, confirm closes the form.
                    switch1_ = true;
                    if (switch1_ && canvas_.CheckKeyPulse(1048576)) {
                        return base.Pop();
                    }
                }

            } else if (type_ == 24 || type_ == 25) {
                // Types 24 and 25 choose parts; ControlPartsTable handles the cursor and returns
                // the highlighted parts, which may be null.
                Parts parts = this.ControlPartsTable();
                if (canvas_.CheckKeyPulse(1048576)) {
                    // Each page of ary1_ is an object[] whose second element is that page's Vector
                    // of parts.
                    object[] o = (object[])ary1_.ElementAt(page_);

                    // An empty page closes the form on confirm.
                    java.util.Vector ary1 = (java.util.Vector)o[1];
                    if (ary1.Size() == 0) {
                        return base.Pop();
                    }

                    // Fitting needs CheckEquipPossible, then a free place in the category.
                    // equipPartsCategories_ holds {fitted, maximum} per category.
                    if (airplane_.CheckEquipPossible(parts)) {
                        // The category check runs only when parts and the category table are both
                        // present.
                        if (parts != null && equipPartsCategories_ != null && equipPartsCategories_[parts.GetCategoryId()][0] >= equipPartsCategories_[parts.GetCategoryId()][1]) {
                            int num = equipPartsCategories_[parts.GetCategoryId()][1];
                            // A maximum of 1 gives the "already fitted" message; otherwise the
                            // message names the limit.
                            if (num == 1) {
                                return Push(MyFormBase.LT("<0>ﾊﾟｰﾂは装着済みです", parts.GetCategory().name_));
                            }
                            return Push(MyFormBase.LT("<0>ﾊﾟｰﾂは <1>個まで装着出来ます", parts.GetCategory().name_ + "\t" + num));
                        }
                        // The first parts with a special effect runs event 474 with the effect's
                        // name, and event 475 once.
                        if (!apdat_.CheckAlreadyEvent(474) && parts != null && parts.specialEffects_.Size() > 0) {
                            int[] se = (int[])parts.specialEffects_.FirstElement();
                            SpecialEffectData seData = apdat_.specialEffectData_[se[0]];
                            apdat_.ExecEvent(474, seData.name_);
                            if (!apdat_.CheckAlreadyEvent(475)) {
                                apdat_.ExecEvent(475);
                            }
                        }
                        // The chosen parts are kept in parts_ for the parent, which reads it when
                        // this form closes with result 1.
                        parts_ = parts;

                        return Pop(1);
                    }
                    // Parts the plane cannot fit show a message naming their category.
                    return Push(MyFormBase.LT("この機体は<co=60,100,200><0></co>を\n装着出来ません", parts.GetCategory().name_));
                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }

            } else if (type_ == 26 || type_ == TYPE_BELL_FIELD) {
                // Type 26 (challenge list) and TYPE_BELL_FIELD share this branch.
                if (dialog_ != null) {
                    // Stage children close this list with their result.
                    if (dialog_.type_ == TYPE_BELL_STAGE) {
                        if (dialog_.result_ != -1) {
                            return Pop(dialog_.result_);
                        }
                    } else if (dialog_.type_ == TYPE_TOWN_INFO) {
                        // After the town info child, the cursor moves to the area of this page
                        // that belongs to the chosen town.
                        TownData townData1 = apdat_.townData_[dialog_.list1_[dialog_.page_]];
                        // Entries of -1 are skipped while matching.
                        for (int i = 0; i < qlist1_[page_].Length; i++) {
                            if (qlist1_[page_][i] == -1) {
                                continue;
                            }
                            AreaData areaData = apdat_.areaData_[qlist1_[page_][i]];
                            if (areaData.GetTown() == townData1) {
                                select_ = i;
                                ScrollUpdate(qlist1_[page_].Length, 4);
                            }
                        }
                        // A town info result other than -1 also closes this list.
                        if (dialog_.result_ != -1) {
                            return Pop(dialog_.result_);
                        }
                    } else if (dialog_.type_ == 1 || dialog_.type_ == TYPE_DIALOG_MEDAL) {
                        // A confirmed medal dialog reopens the challenge: it takes the medal cost,
                        // clears the closed flag, raises the reopen count and the ticket count,
                        // and plays a 35-frame effect.
                        if (dialog_.result_ == 0) {
                            // The cost comes from GetChallengeMedal at confirmation time.
                            int cost = apdat_.GetChallengeMedal();
                            main.Counter.CountUp(main.Counter.Type.Challenge, cost, null);
                            apdat_.SubMedal(cost, 4, new int[0]);
                            // SAVEI_CHALLENGE_CLOSE 0 reopens the challenge.
                            apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_CLOSE] = 0;
                            apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_MEDAL]++;
                            apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET]++;
                            // When the tickets reach their maximum, lngs[36] records the time.
                            if ((int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET] >= apdat_.GetChallengeTicketMax()) {
                                apdat_.save_.lngs[36] = main.AppData.GetTimeMillis();
                            }
                            // mode_ 1 plays the effect and blocks input.
                            mode_ = 1;
                            frame_ = 0;
                            apdat_.PlayJingle(21, 20);
                        }
                    }
                    dialog_ = null;
                }

                // Mode 1 counts 35 frames, then input resumes.
                if (mode_ == 1) {
                    frame_++;
                    if (frame_ >= 35) {
                        mode_ = 0;
                        frame_ = 0;
                    }

                } else {
                    // Left and right change page with wrap-around, and the cursor and scroll reset
                    // on a change.
                    int before = page_;
                    if (canvas_.CheckKeyRepeat(65536)) {
                        page_ = (page_ - 1 + qlist1_.Length) % qlist1_.Length;
                    } else if (canvas_.CheckKeyRepeat(262144)) {
                        page_ = (page_ + 1 + qlist1_.Length) % qlist1_.Length;
                    }

                    // Only a real page change resets the cursor.
                    if (before != page_) {
                        select_ = scrollValue_ = 0;
                    }

                    // The challenge list refreshes the tickets every frame. When tickets are
                    // available it clears the closed flag and the reopen count.
                    if (type_ == 26) { //（挑戦フォーム）
                        apdat_.UpdateChallengeTicket();
                        // Both save slots are reset together.
                        if ((int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_CLOSE] == 1 && (int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET] > 0) {
                            apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_CLOSE] = 0;
                            apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_MEDAL] = 0;
                        }
                    }

                    // Scrolling is skipped on an empty page.
                    int[] list = qlist1_[page_];
                    if (list.Length > 0) {
                        ScrollControl(list.Length, 4);
                    }

                    // Confirm on an entry within the page.
                    if (canvas_.CheckKeyPulse(1048576)) {
                        if (select_ < list.Length) {
                            // Entry -1 is the arena: event 615 the first time, then the arena
                            // form.
                            if (list[select_] == -1) {
                                // The event runs instead of opening the arena on the first visit.
                                if (!apdat_.CheckAlreadyEvent(615)) {
                                    apdat_.ExecEvent(615);
                                } else {
                                    base.Push(new SubForm(TYPE_ARENA));
                                }

                                return true;
                            }
                            // Challenge areas ask for a medal reopen while closed, and otherwise
                            // open the challenge area form. Normal areas open type 27, and bell
                            // areas the bell stage form.
                            AreaData area = apdat_.areaData_[list[select_]];
                            if (type_ == 26) {
                                if (area.IsChallenge()) {
                                    // SAVEI_CHALLENGE_CLOSE 1 leads to the medal dialog.
                                    if ((int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_CLOSE] == 1) {
                                        int cost = apdat_.GetChallengeMedal();
                                        dialog_ = MakeMedalDialogYesNo(MyFormBase.LT("<0>を <co=60,100,200><1>枚</co>使って、\nすぐに再開しますか？", "青空ﾒﾀﾞﾙ\t" + cost), cost, -1);
                                        return base.Push(dialog_);
                                    }
                                    // The child gets the area below.
                                    dialog_ = new SubForm(TYPE_CHALLENGE_AREA);
                                } else {
                                    dialog_ = new SubForm(27);
                                }
                            } else if (type_ == TYPE_BELL_FIELD) {
                                dialog_ = new SubForm(TYPE_BELL_STAGE);
                            }
                            if (dialog_ != null) {
                                dialog_.area_ = area;
                                return base.Push(dialog_);
                            }
                        }

                    } else if (apdat_.IsPushSoftLabel(3)) {
                        // Leaving the bell field runs event 331.
                        if (type_ == TYPE_BELL_FIELD) {
                            apdat_.ExecEvent(331);
                        }
                        return base.Pop();

                    } else if (apdat_.IsPushSoftLabel(52)) {
                        // Soft label 52 runs event 559; soft label 54 opens the ranking form with
                        // argument 2.
                        apdat_.ExecEvent(559);

                    } else if (apdat_.IsPushSoftLabel(54)) {
                        // RankForm receives 2 as its first argument.
                        RankForm rankForm = new RankForm();
                        rankForm.arg_ = new object[] { new java.lang.JInteger(2) };

                        return base.Push(rankForm);

                    } else if (canvas_.CheckKeyPulse(33554432)) {
                        // The key checked with 33554432 opens town info, and passes the town only
                        // when the area has one in state 1.
                        dialog_ = new SubForm(TYPE_TOWN_INFO);
                        // An entry of -1 opens the form without a town.
                        if (qlist1_[page_][select_] != -1) {
                            AreaData area1 = apdat_.areaData_[qlist1_[page_][select_]];
                            TownData townData1 = area1.GetTown();
                            if (townData1 != null && townData1.state_ == 1) {
                                dialog_.town_ = townData1;
                            }
                        }
                        return base.Push(dialog_);
                    }
                }

            } else if (type_ == 27 || type_ == TYPE_BELL_STAGE || type_ == TYPE_CHALLENGE_AREA) {
                // Stage lists: a plan child with a result closes this list.
                if (dialog_ != null) {
                    // TYPE_ADVENTURE_PLAN children close the list only when they return a value.
                    if (dialog_.type_ == TYPE_ADVENTURE_PLAN) {
                        if (dialog_.result_ != -1) {
                            return base.Pop();
                        }
                    } else if (dialog_.type_ == 1) {
                        // A confirmed bell dialog pays the bell cost and opens the bell form.
                        if (dialog_.result_ == 0) {
                            // The cost is taken before the bell form opens.
                            apdat_.SubMoney(stage_.GetBellCost());
                            dialog_ = new SubForm(TYPE_BELL_EXEC);
                            dialog_.stage_ = stage_;
                            return base.Push(dialog_);
                        }
                    } else if (dialog_.type_ == TYPE_BELL_EXEC && dialog_.result_ != -1) {
                        return Pop(dialog_.result_);
                    }
                    dialog_ = null;
                }

                // Mode 1 is the reveal animation.
                if (mode_ == 1) {
                    frame_++;
                    // The reveal animation raises every value by 15 per frame until all reach
                    // 100.
                    if (qlist1_ != null && frame_ >= 40) {
                        // clear stays true only once every value is 100 or more. For example, 70
                        // becomes 85 and then 100, so it clears on the second step.
                        bool clear = true;
                        for (int i = 0; i < qlist1_.Length; i++) {
                            for (int j = 0; j < qlist1_[i].Length; j++) {
                                // Every value goes up on each frame from 40 on.
                                qlist1_[i][j] += 15;
                                if (qlist1_[i][j] < 100) {
                                    clear = false;
                                }
                            }
                        }
                        if (clear) {
                            mode_ = 0;
                        }
                    }

                } else if (mode_ == 0) {
                    // Left and right page through the stages with wrap-around, and the animation
                    // frame resets on a change.
                    if (list1_.Length > 0) {
                        int before = page_;
                        if (canvas_.CheckKeyRepeat(65536)) {
                            page_ = (page_ - 1 + list1_.Length) % list1_.Length;
                        } else if (canvas_.CheckKeyRepeat(262144)) {
                            page_ = (page_ + 1 + list1_.Length) % list1_.Length;
                        }
                        if (before != page_) {
                            frame3_ = 0;
                        }
                    }

                    // The challenge area form also changes the level of the current stage with the
                    // keys checked with 33554432 and 67108864, wrapping over that stage's level
                    // list in clist2_.
                    if (type_ == TYPE_CHALLENGE_AREA) {
                        frame3_++;
                        // The level before the keys is kept to detect a change.
                        int beforeLevel = list3_[page_];
                        // Adding the list length keeps the wrap non-negative.
                        if (canvas_.CheckKeyRepeat(33554432)) {
                            list3_[page_] = (list3_[page_] - 1 + clist2_[page_].Length) % clist2_[page_].Length;
                        }
                        if (canvas_.CheckKeyRepeat(67108864)) {
                            list3_[page_] = (list3_[page_] + 1 + clist2_[page_].Length) % clist2_[page_].Length;
                        }
                        if (beforeLevel != list3_[page_]) {
                            frame3_ = 0;
                        }
                    }

                    // The scroll control is fixed at 2 entries stepping 1.
                    ScrollControl(2, 1);

                    // Confirm picks the stage on the current page.
                    if (canvas_.CheckKeyPulse(1048576)) {
                        if (page_ < list1_.Length) {
                            // stage_ is set before the type checks.
                            stage_ = apdat_.stageData_[list1_[page_]];
                            if (type_ == 27) { //出発
                                // A normal sortie needs stamina. The first shortage runs event
                                // 226, and later ones offer the stamina dialog; after that the
                                // departure cost is checked.
                                if ((int)apdat_.save_.ints[25] < stage_.GetStaminaCost()) {
                                    if (!apdat_.CheckAlreadyEvent(226)) {
                                        //スタミナが足りない
                                        apdat_.ExecEvent(226);
                                    } else {
                                        //スタミナ回復チケットの販売
                                        base.Push(MakeStaminaDialog());
                                    }
                                    return true;
                                }
                                // Departure cost is checked in money only.
                                if (!apdat_.CheckMoney(stage_.GetDepartCost())) {
                                    return Push(MyFormBase.LT("出発費用が不足しています"));
                                }
                                // The plan form gets area and stage.
                                dialog_ = new SubForm(TYPE_ADVENTURE_PLAN);
                                dialog_.area_ = area_;
                                dialog_.stage_ = stage_;
                                return base.Push(dialog_);
                            } else if (type_ == TYPE_BELL_STAGE) {
                                // The bell works only on stages in state 2; others run event 333.
                                if (stage_.state_ != 2) {
                                    apdat_.ExecEvent(333);
                                    return true;
                                }
                                // The bell cost must be covered in money.
                                if (!apdat_.CheckMoney(stage_.GetBellCost())) {
                                    return Push(MyFormBase.LT("お金が足りません"));
                                }
                                return Push(MyFormBase.LT("<0>支払い、\nベルを鳴らします", MyFormBase.YEN(stage_.GetBellCost())), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                            } else if (type_ == TYPE_CHALLENGE_AREA) {
                                // A challenge stores the chosen level's first value in ints[123]
                                // before the plan form opens, and the sortie copies it to
                                // ints[127].
                                apdat_.save_.ints[123] = clist2_[page_][list3_[page_]][0];
                                dialog_ = new SubForm(TYPE_ADVENTURE_PLAN);
                                dialog_.area_ = area_;
                                dialog_.stage_ = stage_;
                                return base.Push(dialog_);
                            }
                        }

                    } else if (apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }

            } else if (type_ == 28 || type_ == 29 || type_ == TYPE_SALEPLANE_LIST || type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST) {
                // Plane list types: after a trunk selection child, the cursor follows its page.
                if (dialog_ != null) {
                    // The trunk selection children share list1_.
                    if (dialog_.type_ == TYPE_TRUNK_PUSH_SELECT || dialog_.type_ == TYPE_TRUNK_POP_SELECT) {
                        select_ = dialog_.page_;
                        ScrollUpdate(list1_.Length, 6);
                    } else {
                        // Other children close this list with their result, except on the sale
                        // list.
                        if (dialog_.result_ != -1 && type_ != TYPE_SALEPLANE_LIST) {
                            return Pop(dialog_.result_);
                        }
                        // Type 29 looks up the child's current entry and moves the cursor to it.
                        if (type_ == 29) {
                            int find = dialog_.list1_[dialog_.page_];
                            for (int i = 0; i < list1_.Length; i++) {
                                if (list1_[i] == find) {
                                    select_ = i;
                                    ScrollUpdate(list1_.Length, 6);
                                }
                            }
                        } else {
                            // Other types take the child's list, which may have shrunk through
                            // sales, and its page.
                            list1_ = dialog_.list1_;
                            select_ = dialog_.page_;
                            select_ = main.AppData.ClampMin(select_, 0);
                            ScrollUpdate(list1_.Length, 6);
                        }
                    }

                    dialog_ = null;
                }

                // Left and right change the tab.
                if (canvas_.CheckKeyRepeat(65536)) {
                    page_ = (page_ - 1 + tabs_.Length) % tabs_.Length;
                } else if (canvas_.CheckKeyRepeat(262144)) {
                    page_ = (page_ + 1 + tabs_.Length) % tabs_.Length;
                }

                // The list scrolls 6 rows at a time.
                if (list1_.Length > 0) {
                    ScrollControl(list1_.Length, 6);
                }

                // When the scroll position changes, the images of the 6 visible planes are loaded.
                // For example, scroll 4 in an 8-entry list loads entries 4 to 7 and leaves two
                // slots null.
                if (oldScrollValue_ != scrollValue_) {
                    //一度に表示する飛行機画像の読み込み
                    Airplane[] work = new Airplane[6];
                    // Entries past the end stay null.
                    for (int i = 0; i < work.Length; i++) {
                        int find = scrollValue_ + i;
                        if (find < list1_.Length) {
                            work[i] = GetPlane(list1_[find]);
                        }
                    }
                    // Images are loaded for the visible window only.
                    apdat_.UpdateAirplaneImages(work, true);

                    // oldScrollValue_ keeps the loaded position so the load runs only on change.
                    oldScrollValue_ = scrollValue_;
                }

                // Confirm on an entry.
                if (canvas_.CheckKeyPulse(1048576)) {
                    if (list1_.Length > 0 && select_ < list1_.Length) {
                        // tab decides which tab the child opens on.
                        int tab = tabs_[page_];
                        if (type_ == 29) {
                            // In type 29, the -1 entry closes with -99.
                            if (list1_[select_] == -1) {
                                return Pop(-99);
                            }
                            // Otherwise a type 23 child opens with the list minus its -1 entries.
                            dialog_ = new SubForm(23);
                            dialog_.qlist2_ = qlist1_;
                            dialog_.chara_ = chara_;
                            // The filtered list drops the -1 entries.
                            List<int> work = new List<int>();
                            for (int i = 0; i < list1_.Length; i++) {
                                if (list1_[i] != -1) {
                                    work.Add(list1_[i]);
                                }
                            }
                            dialog_.list1_ = work.ToArray();
                        } else if (type_ == TYPE_SALEPLANE_LIST) {
                            // The sale list opens the sale form with arg1_ 9 on the same list.
                            dialog_ = new SubForm(TYPE_SALE_PLANE_SELECT);
                            dialog_.list1_ = list1_;
                            dialog_.page_ = select_;
                            // arg1_ 9 closes the sale form with result 1 when its list empties.
                            dialog_.arg1_ = 9;
                        } else if (type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST) {
                            // Trunk lists toggle the entry in place.
                            SwitchTrunkSelect(select_);
                        } else {
                            // Other types open the type 19 plane form.
                            dialog_ = new SubForm(19);
                        }
                        if (dialog_ != null) {
                            // The child gets this list unless it set its own.
                            if (dialog_.list1_ == null) {
                                dialog_.list1_ = list1_;
                            }
                            dialog_.airplane_ = GetPlane(list1_[select_]);
                            // Tabs 2 and 4 open the child on its tab 1, tab 5 on its tab 2, and
                            // tab 3 limits it to tabs 0 to 2.
                            if (tab == 4) {
                                dialog_.scrollValue_ = 1;
                            }
                            if (tab == 2) {
                                dialog_.scrollValue_ = 1;
                            }
                            if (tab == 5) {
                                dialog_.scrollValue_ = 2;
                            }
                            if (tab == 3) {
                                // Tab 3 replaces the child's tab list.
                                dialog_.tabs_ = new int[] { 0, 1, 2 };
                            }
                            return base.Push(dialog_);
                        }
                    }

                } else if (apdat_.IsPushSoftLabel(3) || apdat_.IsPushSoftLabel(22)) { //もどる
                    // Leaving the sale list runs event 252.
                    if (type_ == TYPE_SALEPLANE_LIST) {
                        apdat_.ExecEvent(252);
                    }
                    return base.Pop();

                } else if (apdat_.IsPushSoftLabel(21)) { //飛行機リスト分類
                    // Soft label 21 opens the sort menu on this list.
                    SubForm subForm = new SubForm(TYPE_PLANE_SORT_MENU);
                    subForm.list1_ = list1_;
                    return base.Push(subForm);

                } else if (type_ == 28 && (apdat_.IsPushSoftLabel(52) || apdat_.IsPushSoftLabel(53))) { //預かり所 (この一覧と入れ替わる)
                    // In type 28, soft labels 52 and 53 replace this list with the trunk store or
                    // trunk take-out list.
                    SubForm trunk = new SubForm(apdat_.IsPushSoftLabel(52) ? TYPE_TRUNK_PUSH_LIST : TYPE_TRUNK_POP_LIST);
                    // This form closes before the trunk list is pushed.
                    base.Pop();
                    return base.Push(trunk);

                } else if (apdat_.IsPushSoftLabel(14)) {
                    // Soft label 14 opens the multi-select form for the trunk lists. It shares
                    // list1_, the selection list and ary3_, and starts at the cursor.
                    if (type_ == TYPE_TRUNK_PUSH_LIST) {
                        dialog_ = new SubForm(TYPE_TRUNK_PUSH_SELECT);
                    } else if (type_ == TYPE_TRUNK_POP_LIST) {
                        dialog_ = new SubForm(TYPE_TRUNK_POP_SELECT);
                    }
                    if (dialog_ != null) {
                        // selectList_ is shared by reference.
                        dialog_.list1_ = list1_;
                        dialog_.selectList_ = selectList_;
                        dialog_.page_ = select_;
                        dialog_.ary3_ = ary3_;
                        return base.Push(dialog_);
                    }
                }

            } else if (type_ == 30) {
                // Type 30 is the quest board; a quest child with a result closes it.
                if (dialog_ != null) {
                    // result_ -1 keeps the board open.
                    if (dialog_.result_ != -1) {
                        return Pop(dialog_.result_);
                    }
                    // Otherwise the cursor moves to the quest the child ended on, matched by
                    // reference.
                    java.util.Vector ary = aryList_[page_];
                    if (ary.Size() > 0) {
                        // The child's current element is compared with each entry of this page.
                        object o = dialog_.ary1_.ElementAt(dialog_.page_);
                        for (int i = 0; i < ary.Size(); i++) {
                            if (o == ary.ElementAt(i)) {
                                select_ = i;
                                break;
                            }
                        }
                    }
                    // The cursor is clamped to the page, and scrolling uses 4 rows.
                    select_ = main.AppData.ClampMax(select_, ary.Size() - 1);
                    ScrollUpdate(ary.Size(), 4);
                    dialog_ = null;
                }

                // BGM 2 is requested every frame.
                apdat_.PlayBgm(2);

                // Left and right change page with wrap-around.
                int before = page_;
                if (canvas_.CheckKeyRepeat(65536)) {
                    page_ = (page_ - 1 + aryList_.Length) % aryList_.Length;
                }
                if (canvas_.CheckKeyRepeat(262144)) {
                    page_ = (page_ + 1 + aryList_.Length) % aryList_.Length;
                }
                // The cursor resets on a page change, and also when page_ differs from oldPage_
                // because another path changed it.
                if (page_ != before || page_ != oldPage_) {
                    select_ = 0;
                    scrollValue_ = 0;
                }
                oldPage_ = page_;

                // Page 2 scrolls 8 rows at a time, the others 4.
                int add = 4;
                if (page_ == 2) {
                    add *= 2;
                }

                // ScrollControl uses the step worked out above.
                ScrollControl(aryList_[page_].Size(), add);

                if (canvas_.CheckKeyPulse(1048576)) {
                    // Only pages 0 and 1 open the quest detail, sharing the page Vector and all
                    // pages.
                    if (page_ < 2 && aryList_[page_].Size() > 0) {
                        dialog_ = new SubForm(31);
                        dialog_.arg1_ = page_;
                        dialog_.ary1_ = aryList_[page_];
                        dialog_.page_ = select_;
                        dialog_.aryList_ = aryList_;
                        return base.Push(dialog_);
                    }

                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();

                } else if (apdat_.IsPushSoftLabel(19)) {
                    mode_ = (mode_ + 1) % 2;
                }

            } else if (type_ == 31) {
                // Type 31 is the quest detail; work keeps the child because dialog_ is cleared at
                // once.
                if (dialog_ != null) {
                    // dialog_ is cleared before the checks.
                    SubForm work = dialog_;
                    dialog_ = null;
                    // A plan child with a result closes the detail.
                    if (work.type_ == TYPE_ADVENTURE_PLAN) {
                        if (work.result_ != -1) {
                            return Pop(work.result_);
                        }
                    } else if (work.result_ == 0) {
                        // The quest on the current page is the one being cancelled.
                        Quest quest = (Quest)ary1_.ElementAt(page_);
                        // Only state 1 quests are cancelled here.
                        if (quest.state_ == 1) {
                            apdat_.save_.ints[6] = quest.client_;

                            // The failure script runs when present; otherwise event 101 runs.
                            if (quest.data_.failureScript_.Length > 0) {
                                apdat_.ExecuteScript(quest.data_.failureScript_, true, quest.GetScriptArgument(), null, 0);
                            } else {
                                apdat_.ExecEvent(101, quest.GetScriptArgument());
                            }

                            // The quest goes back to state 0 and moves from this page's list to
                            // page 1.
                            quest.ChangeState(0);
                            ary1_.RemoveElement(quest);
                            aryList_[1].AddElement(quest);

                            // The page is clamped after removal.
                            page_ = main.AppData.ClampMax(page_, ary1_.Size() - 1);
                            return base.Pop();
                        }
                    }
                }

                // Left and right wrap over the quests of this page.
                if (canvas_.CheckKeyRepeat(65536)) {
                    page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
                }
                if (canvas_.CheckKeyRepeat(262144)) {
                    page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
                }

                // Confirm acts by quest state.
                if (canvas_.CheckKeyPulse(1048576)) {
                    // The quest on the current page.
                    Quest quest = (Quest)ary1_.ElementAt(page_);
                    //完了可能なら
                    if (quest.CheckClear()) {
                        // A clearable paid quest (type 3) takes questData_[0] in money, shows a
                        // 5-frame wait, runs its script or event 117, and becomes state 2 on page
                        // 0.
                        if (quest.questType_ == 3) {
                            // questData_[0] is the fee here.
                            apdat_.SubMoney(quest.questData_[0]);

                            // ints[6] is set to the client for the events below.
                            apdat_.save_.ints[6] = quest.client_;
                            //画面遷移処理
                            base.Push(MakeWait(5, 1));

                            // The script runs when present; otherwise event 117 runs.
                            if (quest.data_.execsScript_.Length > 0) {
                                apdat_.ExecuteScript(quest.data_.execsScript_, true, quest.GetScriptArgument(), null, 0);
                            } else {
                                apdat_.ExecEvent(117, quest.GetScriptArgument());
                            }
                            // State 2 marks it started.
                            quest.ChangeState(2);

                            // It moves to page 0 unless it is already there.
                            if (ary1_ != aryList_[0]) {
                                ary1_.RemoveElement(quest);
                                aryList_[0].AddElement(quest);
                            }

                            // A popup reports the start.
                            apdat_.AddPopupMessage(0, MyFormBase.LT("『<co=0,0,200><0></co>』開始", quest.GetName()));
                            page_ = main.AppData.ClampMax(page_, ary1_.Size() - 1);
                            return Pop(1);
                        }
                        // Other clearable quests consume questData_[1] units of item questData_[0]
                        // and are completed.
                        ItemData itemData = apdat_.itemData_[quest.questData_[0]];
                        itemData.AddStock(-quest.questData_[1]);
                        // CompleteQuest is called with true after the stock is taken.
                        apdat_.CompleteQuest(quest, true);
                        ary1_.RemoveElement(quest);
                        // Completed normal quests add their data to page 2; random quests add a
                        // null entry only when ints[157] is 1.
                        if (!quest.IsRandomQuest()) { //通常のクエスト
                            aryList_[2].AddElement(quest.data_);
                        } else if ((int)apdat_.save_.ints[157] == 1) {
                            aryList_[2].AddElement(null);
                        }
                        page_ = main.AppData.ClampMax(page_, ary1_.Size() - 1);
                        return base.Pop();

                    } else if (quest.state_ == 0) {
                        // An unaccepted field quest (types 1 and 2) needs an open field and enough
                        // stamina, then opens the plan form.
                        if (quest.questType_ == 1 || quest.questType_ == 2) {
                            AreaData field = quest.GetField();
                            // Field state 0 runs event 348 with the field name.
                            if (field.state_ == 0) {
                                apdat_.ExecEvent(348, field.name_);
                            } else {
                                // A stamina cost of 0 skips the check.
                                int cost = quest.GetStaminaCost();
                                if (cost > 0 && (int)apdat_.save_.ints[25] < cost) {
                                    if (!apdat_.CheckAlreadyEvent(226)) {
                                        //スタミナが足りない
                                        apdat_.ExecEvent(226);
                                    } else {
                                        //スタミナ回復チケットの販売
                                        base.Push(MakeStaminaDialog());
                                    }
                                    return true;
                                }
                                // The plan form gets the quest's field, stage and the quest
                                // itself.
                                dialog_ = new SubForm(TYPE_ADVENTURE_PLAN);
                                dialog_.area_ = quest.GetField();
                                dialog_.stage_ = quest.GetStage();
                                dialog_.quest_ = quest;
                                return base.Push(dialog_);
                            }
                        } else {
                            // A paid quest that cannot be cleared reports too little money.
                            if (quest.questType_ == 3) {
                                return Push(MyFormBase.LT("費用が不足しています"));
                            }

                            // Accepting stops at the accept limit, with event 228 showing the
                            // current count.
                            if (apdat_.GetAcceptQuestMax() <= apdat_.GetAcceptQuestNum()) {
                                //クエスト受注数限界に達した
                                apdat_.ExecEvent(228, java.lang.JString.ValueOf(apdat_.GetAcceptQuestNum()));
                                return true;
                            }

                            // Accepting runs the quest script (except for type 3) and event 170,
                            // then sets state 1 and moves the quest to page 0.
                            apdat_.save_.ints[6] = quest.client_;
                            // The execs script is skipped for questType_ 3.
                            if (quest.data_.execsScript_.Length > 0 && quest.data_.questType_ != 3) {
                                apdat_.ExecuteScript(quest.data_.execsScript_, true, quest.GetScriptArgument(), null, 0);
                            }
                            apdat_.ExecEvent(170, quest.GetScriptArgument());
                            // State 1 is accepted.
                            quest.ChangeState(1);
                            ary1_.RemoveElement(quest);
                            aryList_[0].AddElement(quest);
                            page_ = main.AppData.ClampMax(page_, ary1_.Size() - 1);
                            return base.Pop();
                        }

                    } else if (quest.state_ == 1) {
                        // An accepted quest asks for cancellation.
                        return Push(MyFormBase.LT("この依頼をキャンセルします"), MyFormBase.LT(BUTTONSTR_HAI_IIE), 1);
                    }

                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }

            } else if (type_ == 32) {
                // Type 32 is the continue prompt after a defeat.
                if (dialog_ != null) {
                    // DLGID_CONTINUE marks the medal continue dialog.
                    if (dialog_.dialogId_ == DLGID_CONTINUE) {
                        if (dialog_.result_ == 0) {
                            // A confirmed continue starts mode 1 and takes the retry cost in
                            // medals, counting it.
                            mode_ = 1;
                            frame_ = 0;
                            // The counter is raised before the payment.
                            main.Counter.CountUp(main.Counter.Type.Continue, apdat_.GetRetryCost(), null);
                            apdat_.SubMedal(apdat_.GetRetryCost(), 4, new int[0]);
                        }
                    } else if (dialog_.result_ == 0) {
                        return base.Pop();
                    }
                    dialog_ = null;
                }

                // Mode 0 waits for a choice.
                if (mode_ == 0) {
                    if (canvas_.CheckKeyPulse(1048576)) {
                        // With arg2_ 1, confirm asks before retreating; otherwise it closes at
                        // once.
                        if (arg2_ == 1) {
                            return Push(MyFormBase.LT("あきらめて撤退します"), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                        }
                        return base.Pop();
                    } else if (canvas_.CheckKeyPulse(33554432)) {
                        dialog_ = MakeMedalDialogYesNo(MyFormBase.LT("<0>を使って\nｺﾝﾃｨﾆｭｰしますか？", "青空ﾒﾀﾞﾙ"), apdat_.GetRetryCost(), DLGID_CONTINUE);
                        return base.Push(dialog_);
                    }

                } else {
                    // Mode 1 waits 16 + (cost - 1) × 2 frames. For example, a retry cost of 3
                    // waits 20 frames.
                    frame_ += 1;
                    // GetRetryCost is read again each frame.
                    if (frame_ >= 16 + (apdat_.GetRetryCost() - 1) * 2) {
                        // Every unit in the player's group is recovered, with an effect on its
                        // status box and sound effect 41.
                        game.@field.FieldUnit[] units = apdat_.field_.myGroup_.units_;
                        for (int i = 0; i < units.Length; i++) {
                            game.@field.FieldUnit unit = units[i];
                            if (unit == null) {
                                continue;
                            }
                            // statusBox_ is indexed like the units array.
                            StatusBox statusBox = apdat_.statusBox_[i];
                            statusBox.Effect(1, null);
                            apdat_.PlaySe(41);

                            // For each unit, the battle is also reset: result -1, turn order and
                            // objects rebuilt, a script wait added, state 2, and the turn counters
                            // set to 1 and 0.
                            unit.Recovery();
                            apdat_.frmBattle_.battleResult_ = -1;
                            apdat_.frmBattle_.UpdateTurnOrder();
                            apdat_.frmBattle_.UpdateTurnObjects();
                            apdat_.frmBattle_.AddScriptTurnObjectWait();
                            apdat_.frmBattle_.ChangeState(2);
                            // Both the current and the last turn are set to 1.
                            apdat_.field_.lastTurn_ = apdat_.field_.turn_ = 1;
                            apdat_.field_.lastTurnDecimal_ = apdat_.field_.turnDecimal_ = 0;
                        }
                        // The prompt closes after the recovery.
                        return base.Pop();
                    }
                }

            } else if (type_ == 35) {
                // Type 35 improves a plane's group 0 parts; check is set when the improvement
                // should start.
                bool check = false;
                if (dialog_ != null) {
                    // A type 24 child fits its parts into the selected slot of group 0.
                    if (dialog_.type_ == 24) {
                        if (dialog_.result_ != -1) {
                            // A result of -1 leaves the slot as it was.
                            airplane_.Equip(dialog_.parts_, 0, select_);
                        }
                    } else if (dialog_.type_ == TYPE_IMPROVE_CONFIRM) {
                        // A confirm child with a result closes this form.
                        if (dialog_.result_ != -1) {
                            return Pop(dialog_.result_);
                        }
                    } else if (dialog_.type_ == 1 && dialog_.result_ == 0) {
                        // A confirmed weight warning continues to the start step.
                        if (dialog_.dialogId_ == DLGID_WEIGHTOVER) {
                            check = true;

                        } else {
                            // Any other confirmed dialog (the revert question) puts back the saved
                            // parts and stock, then closes.
                            for (int i = 0; i < ary1_.Size(); i++) {
                                airplane_.parts_[0][i] = (Parts)ary1_.ElementAt(i);
                            }
                            // The stored parts list is rebuilt from ary2_.
                            apdat_.parts_.RemoveAllElements();
                            for (int i = 0; i < ary2_.Size(); i++) {
                                apdat_.parts_.AddElement(ary2_.ElementAt(i));
                            }
                            // UpdateStore refreshes the store after the rollback.
                            apdat_.UpdateStore();
                            return base.Pop();
                        }
                    }
                    dialog_ = null;
                }

                // value1_ 1 makes this Update save the state: ary1_ gets the group 0 parts (speck
                // 10 slots) and ary2_ gets the stored parts. Rollbacks use these copies.
                if (value1_ == 1) {
                    // speck 10 gives the slot count.
                    int size = airplane_.GetSpeck(10);
                    ary1_ = new java.util.Vector();
                    for (int i = 0; i < size; i++) {
                        ary1_.AddElement(airplane_.parts_[0][i]);
                    }
                    // ary2_ copies the stored parts Vector.
                    ary2_ = new java.util.Vector();
                    for (int i = 0; i < apdat_.parts_.Size(); i++) {
                        ary2_.AddElement(apdat_.parts_.ElementAt(i));
                    }
                    value1_ = 0;
                }

                // Input is skipped when check was set by the child handling.
                if (!check) {
                    // Left and right toggle between two pages.
                    int upDown = 2;
                    if (canvas_.CheckKeyRepeat(65536)) {
                        page_ = (page_ - 1 + upDown) % upDown;
                    } else if (canvas_.CheckKeyRepeat(262144)) {
                        page_ = (page_ + 1 + upDown) % upDown;
                    }

                    // Up and down cover every slot plus one extra row past the last slot, which
                    // starts the improvement.
                    upDown = ary1_.Size() + 1;
                    if (canvas_.CheckKeyRepeat(131072)) {
                        select_ = (select_ - 1 + upDown) % upDown;
                    } else if (canvas_.CheckKeyRepeat(524288)) {
                        select_ = (select_ + 1 + upDown) % upDown;
                    }

                    // Confirm on a slot or the extra row.
                    if (canvas_.CheckKeyPulse(1048576)) {
                        // A slot opens the parts child. When ints[36] is 0 and no stored parts
                        // count as parts, event 465 runs instead.
                        if (select_ < ary1_.Size()) {
                            // The parts check runs only while ints[36] is 0.
                            if ((int)apdat_.save_.ints[36] == 0) {
                                bool noParts = true;
                                for (int i = 0; i < apdat_.parts_.Size(); i++) {
                                    Parts parts = (Parts)apdat_.parts_.ElementAt(i);
                                    if (parts != null && parts.IsParts()) {
                                        noParts = false;
                                        break;
                                    }
                                }
                                if (noParts) {
                                    apdat_.ExecEvent(465);
                                    return true;
                                }
                            }
                            // The parts child gets the saved slots in ary3_.
                            dialog_ = new SubForm(24);
                            dialog_.airplane_ = airplane_;
                            dialog_.parts_ = airplane_.parts_[0][select_];
                            dialog_.ary3_ = ary1_;
                            return base.Push(dialog_);
                        }
                        // The cost counts only parts not in the saved copy. For example, saved {A,
                        // null} and current {A, B} charge for B only.
                        int cost = 0;
                        for (int i = 0; i < ary1_.Size(); i++) {
                            Parts parts = airplane_.parts_[0][i];
                            if (parts == null || ary1_.Contains(parts)) {
                                continue;
                            }
                            cost += parts.GetImproveCost();
                        }
                        // Too little money stops before check is set.
                        if (!apdat_.CheckMoney(cost)) {
                            return Push(MyFormBase.LT("お金が足りません"));
                        }
                        check = true;

                    } else if (apdat_.IsPushSoftLabel(3)) {
                        // Leaving with changes asks before reverting; without changes the saved
                        // state is put back and the form closes.
                        bool changed = false;
                        for (int i = 0; i < ary1_.Size(); i++) {
                            Parts parts = (Parts)ary1_.ElementAt(i);
                            if (parts != null && parts != airplane_.parts_[0][i]) {
                                changed = true;
                            }
                        }

                        // changed compares each saved entry with the current slot.
                        if (changed) {
                            return Push(MyFormBase.LT("変更した内容を戻します"), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                        }

                        // Restoring uses the saved arrays even without changes.
                        for (int i = 0; i < ary1_.Size(); i++) {
                            airplane_.parts_[0][i] = (Parts)ary1_.ElementAt(i);
                        }
                        apdat_.parts_.RemoveAllElements();
                        for (int i = 0; i < ary2_.Size(); i++) {
                            apdat_.parts_.AddElement(ary2_.ElementAt(i));
                        }
                        apdat_.UpdateStore();
                        return base.Pop();

                    } else if (apdat_.IsPushSoftLabel(15)) {
                        // Soft label 15 empties the selected slot.
                        airplane_.Equip(null, 0, select_);
                    }
                }
                // The start step computes the cost again.
                if (check) {
                    int cost = 0;
                    for (int i = 0; i < ary1_.Size(); i++) {
                        Parts parts = airplane_.parts_[0][i];
                        if (parts == null || ary1_.Contains(parts)) {
                            continue;
                        }
                        cost += parts.GetImproveCost();
                    }

                    // A time of 0 means nothing was changed, and no confirmation opens.
                    long time = apdat_.GetAirplaneImproveTime(airplane_, ary1_);
                    // The confirmation gets cost, plane, saved slots and floor.
                    if (time != 0L) {
                        dialog_ = new SubForm(TYPE_IMPROVE_CONFIRM);
                        dialog_.value1_ = cost;
                        dialog_.airplane_ = airplane_;
                        dialog_.ary1_ = ary1_;
                        dialog_.floor_ = floor_;
                        return base.Push(dialog_);
                    }
                }

            } else if (type_ == 36) {
                // Type 36 closes on confirm.
                if (canvas_.CheckKeyPulse(1048576)) {
                    return base.Pop();
                }

            } else if (type_ == 38) {
                // Type 38 picks an item from a table of rows: left and right change row, and up
                // and down change column.
                if (canvas_.CheckKeyRepeat(65536)) {
                    page_ = (page_ - 1 + qlist1_.Length) % qlist1_.Length;
                } else if (canvas_.CheckKeyRepeat(262144)) {
                    page_ = (page_ + 1 + qlist1_.Length) % qlist1_.Length;
                }
                int[] ary1 = qlist1_[page_];

                if (canvas_.CheckKeyRepeat(131072)) {
                    select_ = (select_ - 1 + ary1.Length) % ary1.Length;
                } else if (canvas_.CheckKeyRepeat(524288)) {
                    select_ = (select_ + 1 + ary1.Length) % ary1.Length;
                }

                if (canvas_.CheckKeyPulse(1048576)) {
                    // A -1 cell clears the choice; the form closes with 0 in both cases.
                    if (ary1[select_] == -1) {
                        item_ = null;
                    } else {
                        item_ = apdat_.items_[ary1[select_]];
                    }
                    // item_ holds the choice for the parent.
                    return Pop(0);

                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();

                } else if (apdat_.IsPushSoftLabel(19)) {
                    // Soft label 19 toggles mode_.
                    mode_ = (mode_ + 1) % 2;
                }

            } else if (type_ == 37) {
                // Type 37 chooses parts to improve; a child with a result closes it.
                if (dialog_ != null) {
                    if (dialog_.result_ != -1) {
                        return Pop(dialog_.result_);
                    }
                    dialog_ = null;
                }

                // ControlPartsTable returns the highlighted parts or null.
                Parts parts = ControlPartsTable();

                if (canvas_.CheckKeyPulse(1048576)) {
                    if (parts != null) {
                        // Parts under work are refused.
                        if (parts.IsWorking()) {
                            return Push(MyFormBase.LT("そのパーツは改良中です"));
                        }
                        // The improve form gets the parts and an idle lab floor, which may be
                        // null.
                        dialog_ = new SubForm(39);
                        dialog_.parts_ = parts;
                        dialog_.floor_ = apdat_.hangar_.GetIdleFloor(2);
                        return base.Push(dialog_);
                    }

                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }

            } else if (type_ == TYPE_COMPOSE_PARTS_SELECT) {
                // TYPE_COMPOSE_PARTS_SELECT: a child with a result closes it.
                if (dialog_ != null) {
                    if (dialog_.result_ != -1) {
                        return Pop(dialog_.result_);
                    }
                    dialog_ = null;
                }

                Parts parts = ControlPartsTable();
                if (canvas_.CheckKeyPulse(1048576)) {
                    // Only parts with levels open the material form.
                    if (parts != null && parts.HasLevel()) {
                        dialog_ = new SubForm(TYPE_COMPOSE_MATERIAL);
                        dialog_.parts_ = parts;
                        return base.Push(dialog_);
                    }

                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }

            } else if (type_ == 39) {
                // Type 39 sets reinforcement items, one row per slot; speck 11 gives the slot
                // count.
                int size = parts_.GetSpeck(11);

                // Returning children are handled by type.
                if (dialog_ != null) {
                    if (dialog_.result_ != -1) {
                        // A type 40 child removes an item fitted before: result 1 pays points to
                        // recover it, and any other result just discards it.
                        if (dialog_.type_ == 40) {
                            Item item = dialog_.item_;
                            // result_ 1 is the paid recovery.
                            if (dialog_.result_ == 1) {
                                // The recycle cost is taken in points.
                                int price = item.GetRecycleCost();
                                apdat_.SubPoint(price);
                                // list1_ counts owned items by id, so a recovered item becomes
                                // available again.
                                list1_[item.id_]++; //アイテム所持情報の更新

                                // The entries added to ary1_ and ary2_ record the removal for the
                                // confirmation and the animation.
                                ary1_.AddElement(new int[] { select_, item.id_, price });
                                ary2_.AddElement(new int[] { select_, 1, 0, item.id_, 0, 0, 0, 0 });

                                // qlist1_ rows are {item index, fitted before, recovered}.
                                qlist1_[select_][2] = 1;
                            } else {
                                // The discard path records -1 as the cost.
                                ary1_.AddElement(new int[] { select_, item.id_, -1 });
                                ary2_.AddElement(new int[] { select_, 0, 0, item.id_ });

                                qlist1_[select_][2] = 0;
                            }
                            // The slot is emptied in both cases.
                            qlist1_[select_][0] = -1;
                            qlist1_[select_][1] = 0;
                        } else if (dialog_.type_ == 38) {
                            Item item = dialog_.item_;
                            // A type 38 child sets the slot's item, or -1 when it returned none.
                            qlist1_[select_][0] = item == null ? -1 : item.id_;
                        } else if (dialog_.type_ == TYPE_REINFORCE_CONFIRM) {
                            // The confirmation closes this form with its result.
                            if (dialog_.result_ != -1) {
                                return Pop(dialog_.result_);
                            }
                        } else if (dialog_.type_ == 1 && dialog_.result_ == 0) {
                            // A confirmed revert gives back any points spent here, using value1_
                            // as the earlier total. For example, value1_ 500 with 440 now adds 60.
                            if (value1_ != (int)apdat_.save_.ints[15]) {
                                apdat_.AddPoint(value1_ - (int)apdat_.save_.ints[15]);
                            }
                            return base.Pop();
                        }
                    }
                    dialog_ = null;
                }

                // Up and down cover the slots plus one start row.
                int upDown = size + 1;
                if (canvas_.CheckKeyRepeat(131072)) {
                    select_ = (select_ - 1 + upDown) % upDown;
                } else if (canvas_.CheckKeyRepeat(524288)) {
                    select_ = (select_ + 1 + upDown) % upDown;
                }

                // check requests removal of the selected slot's item.
                bool check = false;
                if (canvas_.CheckKeyPulse(1048576)) {
                    if (select_ < size) {
                        // Confirm on a slot.
                        int[] slotData = qlist1_[select_];
                        // An item fitted before (row [1] 1) goes to removal; any other slot opens
                        // the item choice.
                        if (slotData[0] != -1 && slotData[1] == 1) {
                            check = true;

                        } else {
                            //登録可能アイテム
                            bool[] map = new bool[apdat_.items_.Length];
                            // Candidates are reinforcement items with an owned count above 0 in
                            // list1_.
                            for (int i = 0; i < apdat_.items_.Length; i++) {
                                Item item = apdat_.items_[i];
                                if (item == null || !item.IsReinforceParts()) {
                                    continue;
                                }
                                // list1_ counts are indexed by item id.
                                if (list1_[item.id_] > 0) {
                                    map[item.id_] = true;
                                }
                            }

                            //装着しているｱｲﾃﾑ情報
                            for (int i = 0; i < qlist1_.Length; i++) {
                                // Items in other slots remove every index of their item kind
                                // through itemIndexTable_, so one kind cannot go in two slots at
                                // any quality.
                                if (i == select_ || qlist1_[i][0] == -1) {
                                    continue;
                                }
                                // GetItemId gives the item kind used by itemIndexTable_.
                                int itemId = apdat_.items_[qlist1_[i][0]].GetItemId();
                                for (int j = 0; j < apdat_.itemIndexTable_[itemId].Length; j++) {
                                    int index = apdat_.itemIndexTable_[itemId][j];
                                    if (index != -1) {
                                        map[index] = false;
                                    }
                                }
                            }

                            // The remaining candidates become the child's list.
                            java.util.Vector ids = new java.util.Vector();
                            for (int i = 0; i < map.Length; i++) {
                                if (map[i]) {
                                    ids.AddElement(new java.lang.JInteger(i));
                                }
                            }

                            // The choice form gets the plane, parts, current item, candidates,
                            // owned counts, all slot rows and the slot definition.
                            dialog_ = new SubForm(38);
                            dialog_.airplane_ = airplane_;
                            dialog_.parts_ = parts_;
                            // The current item is passed only for a filled slot.
                            if (slotData[0] != -1) {
                                dialog_.item_ = apdat_.items_[slotData[0]];
                            }
                            dialog_.list1_ = main.Util.IntegerVectorToIntAry(ids);
                            dialog_.list2_ = list1_;
                            dialog_.qlist2_ = qlist1_;
                            // reinforceSlot_ is indexed by the selected slot.
                            dialog_.reinSlot_ = parts_.reinforceSlot_[select_];
                            return base.Push(dialog_);
                        }
                    } else {
                        // The start row: a time of 0 means no item was set.
                        long time = apdat_.GetPartsReinforceTime(parts_, qlist1_);
                        if (time == 0L) {
                            return Push(MyFormBase.LT("改良に使用するｱｲﾃﾑを\n設定してください"));
                        }
                        // Only newly set items (row [1] 0) count toward the cost.
                        int cost = 0;
                        for (int i = 0; i < qlist1_.Length; i++) {
                            int[] slotData = qlist1_[i];
                            // Items fitted before are free here.
                            if (slotData[0] != -1 && slotData[1] == 0) {
                                cost += apdat_.items_[slotData[0]].GetReinforceCost();
                            }
                        }
                        // The cost must be covered in money.
                        if (!apdat_.CheckMoney(cost)) {
                            return Push(MyFormBase.LT("お金が足りません"));
                        }
                        //改良開始
                        dialog_ = new SubForm(TYPE_REINFORCE_CONFIRM);
                        // The confirmation gets cost, parts, slot rows, the recorded removals as
                        // an array, and the floor.
                        dialog_.value1_ = cost;
                        dialog_.parts_ = parts_;
                        dialog_.qlist1_ = qlist1_;
                        // ary1_ entries are copied into qlist2_.
                        dialog_.qlist2_ = new int[ary1_.Size()][];
                        for (int i = 0; i < ary1_.Size(); i++) {
                            dialog_.qlist2_[i] = (int[])ary1_.ElementAt(i);
                        }
                        dialog_.floor_ = floor_;
                        return base.Push(dialog_);
                    }

                } else if (apdat_.IsPushSoftLabel(3)) {
                    // Leaving with recorded removals asks before reverting.
                    if (ary1_.Size() > 0) {
                        return Push(MyFormBase.LT("変更した内容を戻します"), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                    }
                    return base.Pop();

                } else if (apdat_.IsPushSoftLabel(15)) {
                    // Soft label 15 requests removal of the selected slot.
                    check = true;
                }
                if (check && qlist1_[select_][0] != -1) { //リサイクルアイテムの解除実行
                    int[] slotData = qlist1_[select_];
                    // Items fitted before need the removal form.
                    if (slotData[1] == 1) {
                        dialog_ = new SubForm(40);
                        dialog_.parts_ = parts_;
                        dialog_.item_ = apdat_.items_[slotData[0]];
                        dialog_.reinSlot_ = parts_.reinforceSlot_[select_];
                        return base.Push(dialog_);
                    }
                    slotData[0] = -1; //アイテムを削除するだけ。
                }

            } else if (type_ == 41) {
                // Type 41 plays the reinforcement: tasks in task_ are processed in order, and
                // quick skips ahead when confirm is pressed.
                frame_++;

                // quick is read only in modes 0 and 1.
                bool quick = false;
                if (mode_ == 0 || mode_ == 1) {
                    quick = canvas_.CheckKeyPulse(1048576);
                }
                // frame_ is already 1 on the first Update, so mode 0 turns into mode 1 at once.
                if (mode_ == 0) {
                    if (frame_ <= 10 || quick) {
                        mode_ = 1;
                    }
                }

                // Mode 1 runs tasks from the head of the queue. Each is {type, point, ...}, and
                // finished tasks are removed so the next can start in the same frame.
                if (mode_ == 1) {
                    // The loop stops at the first task that is not finished.
                    while (task_.Size() > 0) {
                        int[] task = (int[])task_.FirstElement();
                        int taskType = task[0];
                        int point = task[1];
                        bool next = false;

                        // Task 0 shows the cost: at point 0, list1_ gets {1, cost, 0}. It finishes
                        // at point 8, or at once with quick.
                        if (taskType == 0) {
                            int cost = task[2];
                            // list1_ is set only at point 0.
                            if (point == 0) {
                                list1_[0] = 1;
                                list1_[1] = cost;
                                list1_[2] = 0;
                            }

                            // quick finishes this task at once.
                            if (point >= 8 || quick) {
                                next = true;
                            }

                        } else if (taskType == 1) {
                            // Task 1 waits until every shown stat equals its target, no slot has a
                            // pending change and ary1_ has no effects left.
                            bool finished = true;
                            for (int i = 0; i < qlist2_.Length; i++) {
                                if (qlist2_[i][0] != qlist2_[i][1]) {
                                    finished = false;
                                    break;
                                }
                            }

                            // Element 1 of each slot Vector holds pending changes.
                            for (int i = 0; i < aryList_.Length; i++) {
                                if (aryList_[i].ElementAt(1) != null) {
                                    finished = false;
                                }
                            }

                            // Only then does the queue go on.
                            if (finished && ary1_.Size() == 0) {
                                next = true;
                            }
                        } else if (taskType == 2) {
                            // Task 2 moves to mode 2, which waits for the player.
                            mode_ = 2;
                            frame_ = 0;
                            next = true;

                        } else if (taskType == 100) {
                            // Task 100 removes items: on point 9 (forced by quick) the listed
                            // slots are cleared in reverse order and effects added.
                            if (point < 9 && quick) {
                                point = 9;
                            }
                            // Slot numbers start at task[2].
                            if (point == 9) {
                                //取り除いたアイテムのリセット作業
                                for (int i = task.Length - 1; i >= 2; i--) {
                                    // The slot numbers are read from the end of the task.
                                    int reinNo = task[i];
                                    // Each removal adds an effect entry to ary1_ with starting
                                    // offsets and speeds for the animation below.
                                    ary1_.AddElement(new int[] { 0, reinNo, qlist1_[reinNo][0], -3, -6, -5, -8, 0 });
                                    parts_.SetReinforceSlot(reinNo, (Item)null);
                                    aryList_[reinNo].SetElementAt(main.Util.ArrayCopy(parts_.GetReinforce(parts_.reinforceSlot_[reinNo].type_, (Item)null, 0)), 0);
                                    aryList_[reinNo].SetElementAt(null, 1);
                                }
                                parts_.CheckAndResetAttribute(); //削除処理のため、削除後に呼び出すこと。
                                parts_.CheckAndResetSe();
                                apdat_.PlaySe(7);

                                // After the removal, the stat targets are set to the parts'
                                // current specks.
                                for (int i = 0; i < qlist2_.Length; i++) {
                                    qlist2_[i][1] = parts_.GetSpeck(i);
                                }
                            }

                            // quick then jumps to point 23.
                            if (point < 23 && quick) {
                                point = 23;
                            }

                            // The task finishes at point 27.
                            if (point >= 27) {
                                next = true;
                            }

                        } else if (taskType == 148) {
                            // Task 148 fits the item of slot task[2].
                            int reinNo = task[2];
                            // quick jumps to point 14.
                            if (point < 14 && quick) {
                                point = 14;
                            }

                            // Point 14 fits the item without the last flag and resets the slot's
                            // display values.
                            if (point == 14) {
                                // The item index is in row [1] of the slot.
                                Item item = apdat_.items_[qlist1_[reinNo][1]];
                                parts_.SetReinforceSlot(reinNo, item, false);
                                // Element 0 holds the shown values, and element 1 is cleared.
                                aryList_[reinNo].SetElementAt(main.Util.ArrayCopy(parts_.GetReinforce(parts_.reinforceSlot_[reinNo].type_, item, 0)), 0);
                                aryList_[reinNo].SetElementAt(null, 1);

                                //効果付与
                                foreach (int[] eff in parts_.GetReinforce(parts_.reinforceSlot_[reinNo])) {
                                    if (eff[0] == 13 && parts_.GetAttribute() == 0) { //属性取得
                                        parts_.SetAttribute(eff[1]);
                                        if (!apdat_.CheckAlreadyEvent(467)) { //属性追加イベント
                                            apdat_.ExecEvent(467, apdat_.attributeData_[eff[1]].name_);
                                        }
                                    }
                                    if (eff[0] == 12) { //特殊効果付与
                                        int seNo = eff[1];
                                        int seLevel = eff[2];
                                        int seLevelMax = eff[3];
                                        SpecialEffectData seData = apdat_.specialEffectData_[seNo];

                                        // A special effect {number, level, maximum} is added as a
                                        // new entry while slots remain. se holds the number in
                                        // [0], the maximum in [1], the level in [2] and the extra
                                        // flag in [3].
                                        if (parts_.specialEffects_.Size() < parts_.GetSpecialEffectSlot()) {
                                            // se[3] stays 0 for a regular entry.
                                            int[] se = new int[4];
                                            se[0] = seNo;
                                            se[2] = seLevel;
                                            se[1] = seLevelMax;
                                            parts_.specialEffects_.AddElement(se);
                                        } else {
                                            // With all slots used, a matching non-extra entry
                                            // (same number and level) gets the higher maximum.
                                            for (int i = 0; i < parts_.specialEffects_.Size(); i++) {
                                                int[] se = (int[])parts_.specialEffects_.ElementAt(i);
                                                // Entries with [3] 1 are skipped.
                                                if (se[3] == 1) {
                                                    continue;
                                                }
                                                if (se[0] == seNo && se[2] == seLevel && se[1] < seLevelMax) {
                                                    se[1] = seLevelMax; //強い方
                                                }
                                            }
                                        }
                                        // Event 468 runs once with the effect name, then event 475
                                        // once, and event 474 is ended.
                                        if (!apdat_.CheckAlreadyEvent(468)) { //特殊効果追加イベント
                                            apdat_.ExecEvent(468, seData.name_);
                                            if (!apdat_.CheckAlreadyEvent(475)) {
                                                apdat_.ExecEvent(475);
                                            }
                                            // EndEvent(474) runs whenever event 468 runs.
                                            apdat_.EndEvent(474);
                                        }
                                    }
                                }
                                // Sound effect 6 plays, and stat targets refresh.
                                apdat_.PlaySe(6);

                                // The targets are the parts' current specks.
                                for (int i = 0; i < qlist2_.Length; i++) {
                                    qlist2_[i][1] = parts_.GetSpeck(i);
                                }
                            }

                            // quick then jumps to point 28.
                            if (point < 28 && quick) {
                                point = 28;
                            }

                            //アイテムの組み合わせ情報を通知。
                            if (point == 28) {
                                // Point 28 updates the slots, then adds an entry for each pair of
                                // this slot's item with another slot's item that has a non-zero
                                // combination.
                                parts_.UpdateRainforseSlots();
                                // The fitted slot's item and quality are read after the update.
                                Parts.ReinforceSlot slot = parts_.reinforceSlot_[reinNo];
                                ItemData slotItem = apdat_.itemData_[slot.itemId_];
                                int itemQuality = slot.quality_;
                                int sumCom = 0;
                                // Empty slots and the slot itself are skipped.
                                for (int i = 0; i < parts_.reinforceSlot_.Length; i++) {
                                    if (reinNo == i || parts_.reinforceSlot_[i].itemId_ == -1) { continue; }
                                    // GetCombination gives the value for the pair.
                                    int com = slotItem.GetCombination(parts_.reinforceSlot_[i].itemId_);
                                    if (com == 0) { continue; }

                                    sumCom += com;
                                    // Pair entries are {1, other slot, value, -1, index of this
                                    // item, index of the other}; the two indexes are used by the
                                    // combination events.
                                    ary1_.AddElement(new int[] { 1, i, com, -1, apdat_.GetItemIndex(slotItem.id_, itemQuality), apdat_.GetItemIndex(parts_.reinforceSlot_[i].itemId_, parts_.reinforceSlot_[i].quality_) });
                                }
                                // A non-zero sum adds one summary entry for the fitted slot.
                                if (sumCom != 0) {
                                    ary1_.AddElement(new int[] { 1, reinNo, sumCom, -1 });
                                }

                                // Every filled slot compares its shown values with the recomputed
                                // ones.
                                for (int i = 0; i < aryList_.Length; i++) {
                                    Parts.ReinforceSlot rSlot = parts_.reinforceSlot_[i];
                                    if (rSlot.itemId_ == -1) { continue; }

                                    // Element 0 is the shown array.
                                    int[][] ary = (int[][])aryList_[i].ElementAt(0);
                                    // The recomputed array uses type, item, quality and bonus.
                                    int[][] aryAfter = main.Util.ArrayCopy(parts_.GetReinforce(rSlot.type_, apdat_.itemData_[rSlot.itemId_], rSlot.quality_, rSlot.bonus_));

                                    // aryValue holds the difference per entry.
                                    int[] aryValue = new int[ary.Length];
                                    bool changed = false;
                                    for (int j = 0; j < ary.Length; j++) {
                                        // Entries without a speck mapping in REINEFFSPECKS are
                                        // skipped.
                                        if (ItemData.REINEFFSPECKS[ary[j][0]] == -1) { continue; }
                                        aryValue[j] = aryAfter[j][1] - ary[j][1];
                                        if (aryValue[j] != 0) {
                                            changed = true;
                                        }
                                    }

                                    // Slots with differences get their pending values in element 1
                                    // and a start delay of -4 per changed entry in element 2.
                                    if (changed) {
                                        int[] aryChange = new int[aryValue.Length];
                                        for (int j = 0; j < aryValue.Length; j++) {
                                            if (aryValue[j] != 0) {
                                                // -4 gives four frames of delay.
                                                aryChange[j] = -4;
                                            }
                                        }
                                        aryList_[i].SetElementAt(aryValue, 1);
                                        aryList_[i].SetElementAt(aryChange, 2);
                                    }
                                }
                            }

                            // The task finishes at point 32.
                            if (point >= 32) {
                                next = true;
                            }
                        }
                        if (task[1] < point) { //ﾎﾟｲﾝﾄを進める
                            task[1] = point;
                        } else { //ﾎﾟｲﾝﾄが進められなかったらｶｳﾝﾄを進める
                            task[1]++;
                        }

                        // Finished tasks are removed and the loop continues; otherwise the frame
                        // moves on.
                        if (next) {
                            task_.RemoveElementAt(0);
                        } else {
                            break;
                        }
                    }

                    // list1_[3] counts the frames spent in mode 1.
                    int[] list = list1_;
                    // It is raised once per mode 1 frame.
                    list[3]++;

                } else if (mode_ == 2 && frame_ >= 3 && canvas_.CheckKeyPulse(1048576)) {
                    if (parts_ == null) { //機体の改修は部品を付け終えている
                        floor_.laboTask_.Stop();
                        return base.Pop();
                    }
                    // After confirm in mode 2, every fitted item is marked as found in the parts
                    // data.
                    PartsData partsData = parts_.GetData();

                    //検出リストの情報を更新
                    for (int i = 0; i < parts_.reinforceSlot_.Length; i++) {
                        // Empty slots are skipped.
                        if (parts_.reinforceSlot_[i].itemId_ != -1) {
                            partsData.SetFindReinforce(parts_.reinforceSlot_[i].itemId_, true);
                        }
                    }

                    // attBack collects attributes, and seBacks collects the highest maximum per
                    // effect number and level, that any inserted item could give.
                    bool[] attBack = new bool[apdat_.attributeData_.Length];
                    // seBacks has two levels per effect.
                    int[][] seBacks = java.util.JTool.MakeArray<int[][]>(new int[] { apdat_.specialEffectData_.Length, 2 });
                    // insertData_ lists the items used by the lab task.
                    for (int j = 0; j < floor_.laboTask_.insertData_.Size(); j++) {
                        Item insertItem = ((DataPack)floor_.laboTask_.insertData_.ElementAt(j)).GetItem();
                        // Effects are read with type 0 and quality 0.
                        int[][] itemEffects = parts_.GetReinforce(0, insertItem, 0);
                        for (int k = 0; k < itemEffects.Length; k++) {
                            // Effect type 13 is an attribute and type 12 a special effect.
                            if (itemEffects[k][0] == 13) {
                                attBack[itemEffects[k][1]] = true;
                            } else if (itemEffects[k][0] == 12) {
                                int no = itemEffects[k][1]; //特殊効果No
                                int level = itemEffects[k][2]; //特殊効果レベル
                                int levelMax = itemEffects[k][3];
                                // Only higher maximums replace stored ones.
                                if (seBacks[no][level] < levelMax) {
                                    seBacks[no][level] = levelMax;
                                }
                            }
                        }
                    }

                    //リストの追加（属性情報の更新）
                    java.util.Vector back = new java.util.Vector();
                    // Attribute choices, unless the attribute is fixed, are every collected
                    // attribute other than 0 and the current one.
                    if (!parts_.IsFixedAttribute()) {
                        for (int i = 0; i < attBack.Length; i++) {
                            // Attribute 0 is never offered.
                            if (i == 0) {
                                continue;
                            }
                            // The current attribute is left out.
                            if (i != parts_.GetAttribute() && attBack[i]) {
                                back.AddElement(apdat_.attributeData_[i]);
                            }
                        }
                    }
                    // Special effect choices are collected when effects are not fixed.
                    java.util.Vector selectSe = new java.util.Vector();
                    //リストの追加（特殊効果情報の更新）
                    if (!parts_.IsFixedSpecialEffect()) {
                        // Each number and level with a stored maximum becomes a candidate.
                        for (int i = 0; i < seBacks.Length; i++) {
                            for (int j = 0; j < seBacks[i].Length; j++) {
                                if (seBacks[i][j] == 0) {
                                    continue;
                                }
                                SpecialEffectData seData = apdat_.specialEffectData_[i];
                                // Each candidate's effect data is set to state 1.
                                seData.ChangeState(1);

                                // same starts true and turns false for a match with the first
                                // existing effect.
                                bool same = true;

                                // Only the first existing effect is compared.
                                if (parts_.specialEffects_.Size() > 0) {
                                    int[] se = (int[])parts_.specialEffects_.FirstElement();
                                    // An extra slot first effect turns same off.
                                    if (se[3] == 1) {
                                        same = false;
                                    } else if (se[0] == i && se[2] == j) {
                                        same = false;
                                    }
                                }

                                // Candidates are stored as {number, maximum, level, 0}.
                                if (same) {
                                    int[] add = new int[4];
                                    add[0] = i;
                                    add[2] = j;
                                    add[1] = seBacks[i][j];
                                    selectSe.AddElement(add);
                                }
                            }
                        }
                    }

                    // With choices, the attribute form opens with the current attribute first.
                    if (back.Size() > 0) {
                        java.util.Vector attIds = new java.util.Vector();
                        // The current attribute leads the id list.
                        attIds.AddElement(new java.lang.JInteger(parts_.GetAttribute()));
                        for (int i = 0; i < back.Size(); i++) {
                            AttributeData attData = (AttributeData)back.ElementAt(i);
                            attIds.AddElement(new java.lang.JInteger(attData.id_));
                        }

                        // The attribute form gets the parts.
                        SubForm attributeForm = new SubForm(TYPE_CHOOSE_PARTS_ATTRIBUTE);
                        attributeForm.parts_ = parts_;
                        attributeForm.list1_ = main.Util.IntegerVectorToIntAry(attIds);
                        base.Push(attributeForm);
                    }
                    // With a free slot, the effect form opens with the existing regular effects
                    // followed by the candidates.
                    if (selectSe.Size() > 0 && parts_.specialEffects_.Size() < parts_.GetSpecialEffectSlot()) {
                        java.util.Vector vec = new java.util.Vector();
                        for (int i = 0; i < parts_.specialEffects_.Size(); i++) { //すでに所持しているもの。
                            int[] se = (int[])parts_.specialEffects_.ElementAt(i);
                            if (se[3] == 0) { //エクストラスロットのものをのぞく。
                                vec.AddElement(se);
                            }
                        }
                        for (int i = 0; i < selectSe.Size(); i++) { //そこに追加するもの。
                            vec.AddElement(selectSe.ElementAt(i));
                        }
                        // The Vector is copied into an int[][].
                        int[][] se2 = new int[vec.Size()][];
                        for (int i = 0; i < vec.Size(); i++) {
                            se2[i] = (int[])vec.ElementAt(i);
                        }

                        // The effect form gets the parts and the array.
                        SubForm seForm = new SubForm(TYPE_CHOOSE_PARTS_SE);
                        seForm.parts_ = parts_;
                        seForm.qlist1_ = se2;
                        base.Push(seForm);
                    }

                    // The lab task stops and this form closes.
                    floor_.laboTask_.Stop();
                    return base.Pop();
                }

                // Shown stat values move toward their targets. quick jumps straight to them.
                for (int i = 0; i < qlist2_.Length; i++) {
                    if (qlist2_[i][0] == qlist2_[i][1]) {
                        continue;
                    }
                    // diff is signed, so stats can also fall.
                    int diff = qlist2_[i][1] - qlist2_[i][0];
                    int plus = diff;

                    // Without quick, airplane stats 0, 2, 4 and 8 move by a tenth of the gap each
                    // frame, at least 1; others jump.
                    if (!quick) {
                        bool delay = false;
                        // Delays apply only to airplanes.
                        if (airplane_ != null) {
                            if (i == 0 || i == 2 || i == 4 || i == 8) {
                                delay = true;
                            }
                        }
                        // The step keeps the sign of diff.
                        if (delay) {
                            int dif = java.lang.JMath.Abs(diff);
                            // For example, a gap of 45 moves by 4.
                            plus = main.AppData.ClampMin(dif / 10, 1);
                            if (diff < 0) {
                                plus = -plus;
                            }
                        }
                    }
                    // The step is added to the shown value.
                    qlist2_[i][0] += plus;
                }

                // notice limits combination events to one per frame.
                bool notice = true;
                // Entries are walked backwards so RemoveAt does not skip any.
                for (int i = ary1_.Size() - 1; i >= 0; i--) {
                    int[] effect = (int[])ary1_.ElementAt(i);
                    // Removal effects: elements 3 and 4 advance by 5 and 6, element 6 grows by 2,
                    // and the entry goes after 10 frames.
                    if (effect[0] == 0) {
                        // effect[7] starts at 0.
                        if (effect[7] >= 0) {
                            effect[3] += effect[5];
                            effect[4] += effect[6];
                            effect[6] += 2;
                        }
                        // effect[7] counts the frames.
                        effect[7]++;
                        // The entry is removed at 10 frames.
                        if (effect[7] >= 10) {
                            ary1_.RemoveElementAt(i);
                        }
                    } else if (effect[0] == 1) {
                        // effect[3] goes up each frame.
                        effect[3]++;
                        // At count 15, pair entries (more than 5 elements) run event 319 for a
                        // positive value or 320 for a negative one, each once ever.
                        if (effect[3] == 15 && 5 < effect.Length && notice) {
                            if (effect[2] > 0 && !apdat_.CheckAlreadyEvent(319)) {
                                apdat_.ExecEvent(319, apdat_.items_[effect[4]].GetData().name_ + "\t" + apdat_.items_[effect[5]].GetData().name_);
                                notice = false;
                            } else if (effect[2] < 0 && !apdat_.CheckAlreadyEvent(320)) {
                                apdat_.ExecEvent(320, apdat_.items_[effect[4]].GetData().name_ + "\t" + apdat_.items_[effect[5]].GetData().name_);
                                notice = false;
                            }
                        }
                        // They are removed at count 25.
                        if (effect[3] >= 25) {
                            ary1_.RemoveElementAt(i);
                        }
                    }
                }

                // Pending slot changes are applied step by step.
                for (int i = 0; i < aryList_.Length; i++) {
                    Parts.ReinforceSlot rSlot = parts_.reinforceSlot_[i];
                    if (rSlot.itemId_ == -1) {
                        continue;
                    }
                    // Element 0 holds the shown values, element 1 the pending values and element 2
                    // the counters.
                    int[][] ary = (int[][])aryList_[i].ElementAt(0);
                    int[] aryValue = (int[])aryList_[i].ElementAt(1);
                    int[] aryChange = (int[])aryList_[i].ElementAt(2);
                    // Slots without pending values are skipped.
                    if (aryValue == null) {
                        continue;
                    }
                    // changing stays false once the slot is done.
                    bool changing = false;
                    for (int j = 0; j < aryValue.Length; j++) {
                        // Entries with nothing pending and a zero counter are skipped.
                        if (aryValue[j] == 0 && aryChange[j] == 0) {
                            continue;
                        }
                        // Negative counters are the delay, counting up to 0.
                        if (aryChange[j] < 0) {
                            aryChange[j]++;
                            changing = true;
                        } else {
                            // Positive counters apply half of what remains, at least 1, every
                            // third frame. For example, 10 is applied as 5, 2, 1, 1, 1.
                            aryChange[j]++;
                            // The step runs when counter % 3 is 2.
                            if (aryChange[j] % 3 == 2) {
                                // ClampMin keeps the step at 1.
                                int add = main.AppData.ClampMin(java.lang.JMath.Abs(aryValue[j]) / 2, 1);
                                if (aryValue[j] < 0) {
                                    add = -add;
                                }
                                ary[j][1] += add;
                                aryValue[j] -= add;
                                // The mapped stat's target moves by the same amount.
                                int speckNo = ItemData.REINEFFSPECKS[ary[j][0]];
                                if (speckNo != -1) {
                                    qlist2_[speckNo][1] += add;
                                }
                            }
                            // The counter stops when it reaches a multiple of 3 with nothing left.
                            if (aryChange[j] % 3 == 0 && aryValue[j] == 0) {
                                aryChange[j] = 0;
                            }
                            changing = true;
                        }
                    }
                    // A finished slot clears its pending values, and once every slot is clear the
                    // targets reset to the real specks.
                    if (!changing) {
                        aryList_[i].SetElementAt(null, 1);
                        // allDone looks at every slot.
                        bool allDone = true;
                        for (int j = 0; j < aryList_.Length; j++) {
                            if (aryList_[j].ElementAt(1) != null) {
                                allDone = false;
                            }
                        }
                        // The targets reset only when all slots are done.
                        if (allDone) {
                            for (int j = 0; j < qlist2_.Length; j++) {
                                qlist2_[j][1] = parts_.GetSpeck(j);
                            }
                        }
                    }
                }

                // All forms are redrawn each frame of this branch.
                formMan.DrawAllForms();

            } else if (type_ == 40) {
                // Type 40: a confirmed child closes with the selected option.
                if (dialog_ != null) {
                    if (dialog_.result_ == 0) {
                        // Option 0 returns 0 and option 1 returns 1.
                        if (select_ == 0) {
                            return Pop(0);
                        } else if (select_ == 1) {
                            return Pop(1);
                        }
                    }
                    dialog_ = null;
                }

                // A second option exists only with flag 67108864.
                int upDown = 1;
                // upDown is the option count.
                if (apdat_.Check(67108864L)) {
                    upDown = 2;
                }

                if (canvas_.CheckKeyRepeat(131072)) {
                    select_ = (select_ - 1 + upDown) % upDown;
                } else if (canvas_.CheckKeyRepeat(524288)) {
                    select_ = (select_ + 1 + upDown) % upDown;
                }

                // Option 0 closes with 0; option 1 needs enough points, then closes with 1.
                if (canvas_.CheckKeyPulse(1048576)) {
                    if (select_ == 0) { //アイテム修復
                        return Pop(0);
                    }
                    // The recycle cost is checked against ints[15].
                    int cost = item_.GetRecycleCost();
                    if (cost > (int)apdat_.save_.ints[15]) {
                        return Push(MyFormBase.LT("<0>が足りません", "ﾏｲﾙﾎﾟｲﾝﾄ"));
                    }
                    // result 1 is the paid recovery read by type 39.
                    return Pop(1);
                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }

            } else if (type_ == 45) {
                // Type 45 starts job 1 one frame after value1_ is set, so the choice events run
                // before the sortie job.
                if (value1_ == 1) {
                    // value1_ is reset right after.
                    ThreadStart(1, null);
                    value1_ = 0;
                    return true;
                }

                // The candidates are the consort list.
                Character[] works = consortList_;
                if (canvas_.CheckKeyRepeat(131072)) {
                    select_ = (select_ - 1 + works.Length) % works.Length;
                } else if (canvas_.CheckKeyRepeat(524288)) {
                    select_ = (select_ + 1 + works.Length) % works.Length;
                }

                // The choice goes into battle team slot 3.
                if (canvas_.CheckKeyPulse(1048576)) {
                    Character consort = works[select_];
                    // Slot 3 is replaced.
                    apdat_.battleTeam_[3] = consort;
                    // Type 2 characters are registered and their id stored in ints[109].
                    if (consort.type_ == 2) {
                        apdat_.AddNewCharacter(consort);
                        apdat_.save_.ints[109] = consort.id_;
                    }
                    // ints[6] is set to the candidate.
                    apdat_.save_.ints[6] = consort.id_;

                    // One of events 490 to 492 runs at random.
                    apdat_.ExecEvent(490 + main.Util.Random(3));
                    // value1_ triggers the job next frame.
                    value1_ = 1;

                } else if (apdat_.IsPushSoftLabel(3)) {
                    // Leaving reloads plane images and closes.
                    apdat_.UpdateAirplaneImages(true);
                    return base.Pop();

                } else if (apdat_.IsPushSoftLabel(16)) {
                    // Soft label 16 starts the job without changing slot 3.
                    value1_ = 1;
                }

            } else if (type_ == 46) {
                // Type 46 chooses a skill; -1 entries and soft label 15 return -99 to clear the
                // slot.
                ScrollControl(list1_.Length, 6);
                if (canvas_.CheckKeyPulse(1048576) && select_ < list1_.Length) {
                    // list1_ holds skill ids or -1.
                    int find = list1_[select_];
                    // -1 gives -99.
                    if (find == -1) {
                        return Pop(-99);
                    }
                    // Any other entry returns the skill id.
                    return Pop(find);
                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();

                } else if (apdat_.IsPushSoftLabel(15)) {
                    // Soft label 15 returns -99.
                    return Pop(-99);
                }

            } else if (type_ == 47) {
                // Type 47 lists learnable skills by page.
                int before = page_;
                if (canvas_.CheckKeyRepeat(65536)) {
                    page_ = (page_ - 1 + qlist1_.Length) % qlist1_.Length;
                } else if (canvas_.CheckKeyRepeat(262144)) {
                    page_ = (page_ + 1 + qlist1_.Length) % qlist1_.Length;
                }

                // The cursor resets on a page change, or when page_ differs from oldPage_.
                if (page_ != before || page_ != oldPage_) {
                    select_ = scrollValue_ = 0;
                }
                // oldPage_ tracks the last handled page.
                oldPage_ = page_;

                int[] ary1 = qlist1_[page_];
                // Pages scroll 5 rows.
                ScrollControl(ary1.Length, 5);

                if (canvas_.CheckKeyPulse(1048576)) {
                    // Confirm on a skill.
                    int find = qlist1_[page_][select_];
                    if (find != -1) {
                        SkillData skillData = apdat_.skillData_[find];
                        // The current level is read by skill id.
                        int level = chara_.skillLevel_[find];
                        // Skills at their maximum level do nothing.
                        if (level < chara_.skillLevelMax_[find]) {
                            // The next level's point cost must be covered by ints[15].
                            if ((int)apdat_.save_.ints[15] < skillData.GetAcquirePoint(level + 1)) {
                                return Push(MyFormBase.LT("<0>が不足しています", "ﾏｲﾙﾎﾟｲﾝﾄ"));
                            }

                            // The learning attempt form gets the character and the skill.
                            SubForm subForm = new SubForm(TYPE_ACQUIRE_SKILL_TRY);
                            subForm.chara_ = chara_;
                            subForm.skill_ = skillData;
                            return base.Push(subForm);
                        }
                    }
                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }

            } else if (type_ == TYPE_ACQUIRE_SKILL_TRY) {
                // TYPE_ACQUIRE_SKILL_TRY: mode 0 sets a medal bet, and mode 1 plays the result.
                frame_ += 1;
                // In mode 0, value3_ is the bet.
                if (mode_ == 0) {
                    // Right raises the bet, left lowers it.
                    int upDown = 0;
                    if (canvas_.CheckKeyRepeat(262144)) {
                        upDown = 1;
                    } else if (canvas_.CheckKeyRepeat(65536)) {
                        upDown = -1;
                    }

                    // Holding a key accelerates: after 10 frames the step is 2, and after 60
                    // frames it is 5.
                    if (upDown == 0) {
                        pressFrame_ = 0;
                    } else {
                        // pressFrame_ counts the frames held.
                        pressFrame_ += 1;
                        // Over 60 frames the step is multiplied by 5.
                        if (pressFrame_ > 60) {
                            upDown *= 5;
                        } else if (pressFrame_ > 10) {
                            upDown *= 2;
                        }
                    }
                    // The bet does not go below 0.
                    if (upDown != 0) {
                        value3_ = main.AppData.ClampMin(value3_ + upDown, 0);
                    }

                    // Confirm checks medals, takes the points, and rolls for success.
                    if (canvas_.CheckKeyPulse(1048576)) {
                        // Too few medals show medal info.
                        if (value3_ > apdat_.GetMedal()) {
                            return base.Push(MakeMedalDialogInfo(MyFormBase.LT("<0>が不足しています", "青空ﾒﾀﾞﾙ"), value3_, -1));
                        }
                        // Points for the next level are taken.
                        int point = skill_.GetAcquirePoint(chara_.skillLevel_[skill_.id_] + 1);
                        apdat_.SubPoint(point);

                        frame_ = 0;
                        // ratio comes from GetAcquireSkillRatio with the bet.
                        int[] ratio = chara_.GetAcquireSkillRatio(skill_.id_, value3_);
                        mode_ = 1;
                        frame_ = 0;
                        // value1_ 1 means success.
                        value1_ = 0;
                        // ratio[1] out of 100 is the success chance.
                        if (main.Util.Random(100) < ratio[1]) {
                            value1_ = 1;
                        }
                        // A positive bet is counted and taken.
                        if (value3_ > 0) {
                            main.Counter.CountUp(main.Counter.Type.Skill, value3_, null);
                            apdat_.SubMedal(value3_, 4, new int[0]);
                        }
                        // The bet is kept for the failure bonus.
                        acquireSKillMedal_ = value3_;
                        value3_ = 0;

                        // A ratio[0] of 100 or more skips the animation to frame 120.
                        if (ratio[0] >= 100) {
                            frame_ = 120;
                        }
                    } else if (apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }

                // Mode 1 plays the result.
                if (mode_ == 1) {
                    // value2_ 1 becomes 2.
                    if (value2_ == 1) {
                        value2_ = 2;
                    }
                    // value3_ is reset to 0 at confirm, so it now serves as a once-only flag: at
                    // frame 120 the jingle plays on success and value3_ becomes 1.
                    if (value3_ == 0 && frame_ == 120) {
                        if (value1_ == 1) {
                            apdat_.PlayJingle(4, 20);
                        }
                        value3_ = 1;
                    }

                    // At frame 120 the result is applied.
                    if (frame_ == 120) {
                        if (value1_ == 1) {
                            // Success raises the level, and a newly learned active skill goes into
                            // the first empty slot.
                            chara_.skillLevel_[skill_.id_] += 1;
                            // GetSkillType 1 is active.
                            if (chara_.skillLevel_[skill_.id_] == 1 && skill_.GetSkillType() == 1) { //アクティブスキルの場合は空きスロットに装備させる
                                int equipSkillNo = chara_.GetEquipSkillMax();
                                for (int j = 0; j < equipSkillNo; j++) {
                                    if (chara_.equipSkill_[j] == -1) {
                                        chara_.equipSkill_[j] = (short)skill_.id_;
                                        break;
                                    }
                                }
                            }
                        }
                        // On failure, a stat bonus may be given. The chance comes from
                        // Graph.Easing of the failure count, scaled by Easing of the medal bet and
                        // divided by 100.
                        if (value1_ == 0) {
                            // failedAcquireBonus_ drives the first Easing.
                            int ratio = kairo.unity.graph.Graph.Easing(50, 5, 10, (int)chara_.failedAcquireBonus_, 0);
                            // acquireSKillMedal_ drives the second.
                            ratio = ratio * kairo.unity.graph.Graph.Easing(200, 400, 10, acquireSKillMedal_, 0) / 100;
                            // Random(100) below the ratio gives the bonus.
                            if (main.Util.Random(100) < ratio) {
                                // A random main stat gains 3 to 6 points.
                                int stIndex = Character.MAIN_STATUS[main.Util.Random(Character.MAIN_STATUS.Length)];
                                // Random(4) gives 0 to 3.
                                int value = 3 + main.Util.Random(4);
                                chara_.status_[stIndex] += (short)value;
                                object_ = Character.STATUSNAME[stIndex] + "\t" + value;
                            }
                            // The failure count rises.
                            chara_.failedAcquireBonus_ += 1;
                        }
                        // The per-skill failure count rises up to 99, or resets to 0 on success.
                        if (value1_ == 0) {
                            // ClampMax caps the count at 99.
                            chara_.failedAcquireSkill_[skill_.id_] = (sbyte)main.AppData.ClampMax(chara_.failedAcquireSkill_[skill_.id_] + 1, 99);
                        } else {
                            chara_.failedAcquireSkill_[skill_.id_] = 0;
                        }
                        // The save includes the raised level. Memory then lowers it again until
                        // the result is dismissed, where it is raised once more.
                        apdat_.AutoSave();
                        // The level is lowered after the save.
                        if (value1_ == 1) {
                            chara_.skillLevel_[skill_.id_]--;
                        }
                    }
                    // Once switch1_ is set, confirm closes the form.
                    if (switch1_) {
                        apdat_.resCom_.seb[42].Frame(); //ボタンアニメーション
                        // Confirm raises the level again on success.
                        if (canvas_.CheckKeyPulse(1048576)) {
                            // value1_ 1 restores the level.
                            if (value1_ == 1) {
                                chara_.skillLevel_[skill_.id_]++;
                            }
                            // The stat bonus text runs event 526 and is then cleared.
                            if (object_ != null) {
                                apdat_.ExecEvent(526, (string)object_);
                                object_ = null;
                            }
                            value2_ = 1;
                            switch1_ = true;
                            // The result is 1 for success and 0 for failure.
                            return Pop(value1_);
                        }
                    }
                }

            } else if (type_ == 50) {
                // Type 50 is a job change; a confirmed child pays the job's points and saves the 8
                // current stats.
                if (dialog_ != null) {
                    // result_ 0 is yes.
                    if (dialog_.result_ == 0) {
                        JobData job = apdat_.jobData_[list1_[select_]];
                        // The job's cost is taken in points.
                        apdat_.SubPoint(job.cost_);
                        // Each row becomes {before, after, difference}.
                        qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[] { 8, 3 });
                        for (int i = 0; i < 8; i++) {
                            qlist1_[i][0] = chara_.GetStatus(i);
                        }

                        // mode_ 1 starts the animation.
                        frame_ = 0;
                        mode_ = 1;
                    }
                    dialog_ = null;
                }
                // frame_ counts in every mode.
                frame_ += 1;
                // Mode 0 lets the player pick a job.
                if (mode_ == 0) {
                    if (canvas_.CheckKeyRepeat(131072)) {
                        select_ = (select_ - 1 + list1_.Length) % list1_.Length;
                    }
                    if (canvas_.CheckKeyRepeat(524288)) {
                        select_ = (select_ + 1 + list1_.Length) % list1_.Length;
                    }
                    // Confirm on a job needs enough points, then asks.
                    if (canvas_.CheckKeyPulse(1048576)) {
                        if (list1_[select_] != -1) {
                            JobData job = apdat_.jobData_[list1_[select_]];
                            // A cost of 0 skips the check.
                            if (job.cost_ > 0 && (int)apdat_.save_.ints[15] < job.cost_) {
                                return Push(MyFormBase.LT("<0>が不足しています", "ﾏｲﾙﾎﾟｲﾝﾄ"));
                            }

                            return Push(MyFormBase.LT("『<co=60,100,200><0></co>』へ\n転職します", job.name_), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                        }

                    } else if (apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                } else {
                    // After 55 frames, mode 2 starts.
                    if (mode_ == 1 && frame_ >= 55) {
                        mode_ = 2;
                        frame_ = 0;
                    }
                    // On frame 14 of mode 2 the job changes, and each row gets the new value and
                    // the difference. For example, 40 going to 46 gives {40, 46, 6}.
                    if (mode_ == 2 && frame_ == 14) {
                        apdat_.PlaySe(6);
                        // ChangeJob gets the job id.
                        chara_.ChangeJob(list1_[select_]);
                        // 8 stats are compared.
                        for (int i = 0; i < 8; i++) {
                            qlist1_[i][1] = chara_.GetStatus(i);
                            qlist1_[i][2] = qlist1_[i][1] - qlist1_[i][0];
                        }
                    }
                    // After frame 69, confirm closes with 1.
                    if (mode_ == 2 && 69 < frame_ && canvas_.CheckKeyPulse(1048576)) {
                        return Pop(1);
                    }
                }

            } else if (type_ == TYPE_SKILL_SELECT || type_ == TYPE_USE_INVENTORY_SELECT) {
                // Skill and inventory selection share this branch. The inventory type ties
                // itemData_ to advInventory_[select_].
                ItemData work = null;
                // Only the inventory type sets work.
                if (type_ == TYPE_USE_INVENTORY_SELECT) {
                    work = itemData_ = apdat_.advInventory_[select_];
                }

                // Returning children are handled before input.
                if (dialog_ != null) {
                    // Arms or target children copy their choices back. The inventory form closes
                    // with the slot index; the skill form closes with the child's result.
                    if (dialog_.type_ == TYPE_ARMS_SELECT || dialog_.type_ == TYPE_TARGET_SELECT) {
                        if (dialog_.result_ != -1) {
                            skill_ = dialog_.skill_;
                            parts_ = dialog_.parts_;
                            itemData_ = dialog_.itemData_;
                            battleTarget_ = dialog_.battleTarget_;
                            // The inventory form returns select_.
                            if (type_ == TYPE_USE_INVENTORY_SELECT) {
                                return Pop(select_);
                            }
                            return Pop(dialog_.result_);
                        }
                    }
                    // Card children: skill 121 sends card script commands, which depend on the
                    // command box scene.
                    if (dialog_.type_ == 120 && dialog_.result_ != -1) {
                        CommandBox cb = CommandBox.GetInstance();
                        skill_ = dialog_.skill_;
                        // Only skill 121 adds scripts.
                        if (skill_.id_ == 121) {
                            cb.AddScriptActive(false);
                            if (cb.scene_ == 0) {
                                cb.AddScriptMode(2);
                            } else {
                                cb.AddScriptMode(3);
                                cb.AddScriptCardSelect(-1);
                            }
                            // The card repaint uses the child's result and card.
                            cb.AddScriptCardRepaint(dialog_.result_, dialog_.card_);
                            if (cb.scene_ == 0) {
                                cb.AddScriptActive(true);
                            }
                        }
                        return Pop(1);
                    }
                    // A confirmed plain use: skill 120 resets the cards, scene 0 activates, and
                    // the form closes with 1.
                    if (dialog_.type_ == 1 && dialog_.result_ == 0) {
                        SkillData skillData = apdat_.skillData_[list1_[select_]];
                        CommandBox cb = CommandBox.GetInstance();
                        // Skill 120 adds a card reset.
                        if (skillData.id_ == 120) {
                            cb.AddScriptCardReset();
                        }
                        if (cb.scene_ == 0) {
                            cb.AddScriptActive(true);
                        }
                        skill_ = skillData;
                        return Pop(1);
                    }

                    // Inventory forms with arg1_ 1 or 2 close after any other child.
                    if (type_ == TYPE_USE_INVENTORY_SELECT) {
                        if (arg1_ == 1 || arg1_ == 2) {
                            return base.Pop();
                        }
                    }

                    // The child is dropped.
                    dialog_ = null;
                }

                // isField is true when the base form is the field form.
                bool isField = formMan_.GetForm(0) == apdat_.frmField_;

                if (canvas_.CheckKeyRepeat(131072)) {
                    select_ = (select_ - 1 + list1_.Length) % list1_.Length;
                } else if (canvas_.CheckKeyRepeat(524288)) {
                    select_ = (select_ + 1 + list1_.Length) % list1_.Length;
                }
                // itemData_ follows the cursor again after the keys.
                if (type_ == TYPE_USE_INVENTORY_SELECT) {
                    work = itemData_ = apdat_.advInventory_[select_];
                }
                // Confirm on a skill.
                if (canvas_.CheckKeyPulse(1048576)) {
                    if (list1_[select_] != -1) {
                        SkillData skill = apdat_.skillData_[list1_[select_]];
                        // Usable skills open a card, arms or target child, or a plain
                        // confirmation.
                        if (fighter_.CheckUsableSkill(skill, isField, card_, work)) {
                            // cardSelect_ comes first.
                            if (skill.cardSelect_) {
                                dialog_ = new SubForm(120);
                            } else if (skill.armsSelect_) {
                                dialog_ = new SubForm(TYPE_ARMS_SELECT);
                            } else if (skill.target_ != -1) {
                                dialog_ = new SubForm(TYPE_TARGET_SELECT);
                            } else {
                                return Push(MyFormBase.LT("『<co=60,100,200><0></co>』を使用します", skill.name_), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                            }
                            if (dialog_ != null) {
                                dialog_.fighter_ = fighter_;
                                dialog_.skill_ = skill;
                                dialog_.card_ = card_;
                                dialog_.itemData_ = work;
                                return base.Push(dialog_);
                            }
                        } else if (work == null) {
                            // The scene decides which check applies.
                            if (isField && skill.IsField() || !isField && skill.IsBattle()) {
                                int fuelConsumeSkill = fighter_.GetFuelConsumeSkill(skill);
                                // status_[1] is compared with the skill's fuel use.
                                if (fuelConsumeSkill > 0 && fighter_.status_[1] < fuelConsumeSkill) {
                                    return Push(MyFormBase.LT("FPが足りません"));
                                }
                            }
                        }
                    }
                } else if (apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }

            } else if (type_ == TYPE_ARMS_SELECT) {
                // TYPE_ARMS_SELECT: a child with a result copies back its choices and closes.
                if (dialog_ != null) {
                    if (dialog_.result_ != -1) {
                        fighter_ = dialog_.fighter_;
                        skill_ = dialog_.skill_;
                        parts_ = dialog_.parts_;
                        battleTarget_ = dialog_.battleTarget_;
                        return Pop(dialog_.result_);
                    }
                    dialog_ = null;
                }

                // frame_ follows real time in 50 ms steps, so the animation keeps pace when frames
                // are slow.
                if (valueL1_ == 0L) {
                    valueL1_ = java.lang.JSystem.CurrentTimeMillis();
                } else {
                    // For example, 130 ms gives 2 steps: frame_ gains 1 here plus 1 below, and 30
                    // ms carries over.
                    long update = java.lang.JSystem.CurrentTimeMillis() - valueL1_;
                    long update2 = update / 50L;
                    // Only whole steps are taken.
                    if (update2 > 0L) {
                        valueL1_ += update2 * 50L;
                        frame_ += (int)(update2 - 1L);
                    }
                }
                // frame_ gains 1 each frame.
                frame_++;

                // partsList holds the plane's group 1 parts.
                Parts[] partsList = fighter_.airplane_.parts_[1];

                // Up and down move through the weapon rows when there are any.
                if (qlist1_.Length > 0) {
                    if (canvas_.CheckKeyRepeat(131072)) {
                        select_ = (select_ - 1 + qlist1_.Length) % qlist1_.Length;
                    } else if (canvas_.CheckKeyRepeat(524288)) {
                        select_ = (select_ + 1 + qlist1_.Length) % qlist1_.Length;
                    }
                }

                // work2 is the parts at the row's slot.
                Parts work2 = null;
                // Each row is {slot, target type}.
                int pos = qlist1_[select_][0];
                if (pos != -1) {
                    work2 = fighter_.airplane_.parts_[1][pos];
                }

                // When the highlighted parts change, the target map is rebuilt for target type 1.
                // The first cell with units is selected, stored as row in selects_[0] and column
                // in selects_[1].
                if (parts_ != work2) {
                    //リスト情報の更新
                    parts_ = work2;
                    // Other types leave the map null.
                    if (parts_ == null || qlist1_[select_][1] != 1) {
                        battleTargets_ = null;
                    } else {
                        // MakeTargetMap uses unit, skill, parts and item.
                        battleTargets_ = apdat_.MakeTargetMap(fighter_.unit_, skill_, parts_, -1, itemData_);

                        // act stops the search at the first hit.
                        bool act = false;
                        // The search runs by x, then y.
                        for (int x = 0; x < battleTargets_.Length && !act; x++) {
                            for (int y = 0; y < battleTargets_[x].Length && !act; y++) {
                                if (battleTargets_[x][y].units_.Size() > 0) {
                                    // selects_ holds y and then x.
                                    selects_[0] = y;
                                    selects_[1] = x;
                                    act = true;
                                }
                            }
                        }
                    }
                }

                // The base form's ExternalUpdate runs, for id 3 the field and id 4 the battle.
                FormBase baseForm = formMan.GetForm(0);
                // GetId picks the cast.
                if (baseForm.GetId() == 3) {
                    ((FieldForm)baseForm).ExternalUpdate();
                }
                if (baseForm.GetId() == 4) {
                    ((BattleForm)baseForm).ExternalUpdate();
                }
                // Every form is redrawn.
                formMan_.DrawAllForms();

                // Confirm on a weapon.
                if (canvas_.CheckKeyPulse(1048576)) {
                    // An empty list closes the form.
                    if (qlist1_.Length == 0) {
                        return base.Pop();
                    }
                    // The slot is read again.
                    pos = qlist1_[select_][0];
                    if (pos != -1) {
                        work2 = partsList[pos];
                        if (work2 != null) {
                            // The target group supplies the area for messages.
                            game.@field.FieldGroup group = fighter_.unit_.group_.target_;
                            // Target types 0, -1 and -2 show their own messages.
                            int targetType = qlist1_[select_][1];
                            if (targetType == 0) {
                                return Push(MyFormBase.LT("<0>の敵には使えません", CreatureData.AREANAMES[group.area_]));
                            } else if (targetType == -1) {
                                return Push(MyFormBase.LT("<co=60,100,200><0></co>と非対応です", skill_.name_));
                            } else if (targetType == -2) {
                                return Push(MyFormBase.LT("<0>には使えません", CreatureData.AREANAMES[group.area_]));
                            }
                            // A useNum_ of 0 is refused.
                            if (work2.useNum_ == 0) {
                                return Push(MyFormBase.LT("使用回数が残っていません"));
                            }
                            // The target child gets the fighter, parts and skill.
                            dialog_ = new SubForm(TYPE_TARGET_SELECT);
                            dialog_.fighter_ = fighter_;
                            dialog_.parts_ = work2;
                            dialog_.skill_ = skill_;
                            return base.Push(dialog_);
                        }
                    }
                } else if (apdat_.IsPushSoftLabel(3)) {
                    // Soft label 3 closes the form.
                    return base.Pop();
                } else if (canvas_.CheckKeyPulse(33554432)) {
                    // GetSelectTarget gives the target or null.
                    game.@field.BattleTarget target = GetSelectTarget();
                    // An NG target whose parts have fewer uses than needed is refused.
                    if (target != null && target.IsNg() && target.parts_ != null && target.parts_.useNum_ < target.GetUseNum()) {
                        return Push(MyFormBase.LT("<0>の残弾数が\n不足しています", target.parts_.GetName()));
                    }

                    // An enabled target plays sound effect 47, marks the target as decided and
                    // closes with 1.
                    if (target != null && target.enable_) {
                        apdat_.PlaySe(47);
                        CommandBox cb = CommandBox.GetInstance();
                        // targetDecide_ is set on the command box.
                        cb.targetDecide_ = true;
                        battleTarget_ = target;
                        return Pop(1);
                    }
                }
            } else {
                // Types not handled here go to _update2, and its result is returned after the soft
                // labels are refreshed.
                bool ret = _update2();
                SetSoftlabel();
                return ret;
            }

            // Branches that fall through refresh the soft labels and keep the form.
            SetSoftlabel();
            return true;
        }
    }
}
