/*
 * Advances the battle by one logic step. It ticks the shared counters, acts on a command from the
 * command box, and updates status boxes, effects, auras and fighters. It then runs the branch for
 * the current state_: intro, turn flow, command input, action resolution, the reinforse lists,
 * bullet flight and impact in states 5 and 6, and the photo sequence in state 8. After that branch
 * it advances every unit, scrolls vapour and effects outside state 5, closes the viewport updates
 * opened before the branch, and reads keys only on the first step of a frame. Once battleResult_
 * is set, it counts down to the result script and pushes a ResultForm.
 */
using System;
using kairo.unity.ui;
using kairo.unity.graphics;
using kairo.unity.util;
using kairo.unity.graph;
using kairo.unity.form;
using java;
using java.lang;

namespace form {
    public partial class BattleForm : MyFormBase {
        /// <summary>
        /// frameCount is the step's index within one displayed frame, 0 being the first. Only step
        /// 0 passes command-box enabling and calls Key(), so extra steps in the same frame hand
        /// false to the command box and skip Key(). Every early return below (view change, dialog
        /// pushes) happens before any BeginUpdate, and the result form is pushed only after
        /// EndUpdate, so those calls stay paired.
        /// </summary>
        bool __update(int frameCount) {
            errLine_ = 1;
            // The three script argument slots are reset to -1 at the start of every step, so
            // nothing set in them during an earlier step is still seen.
            apdat_.scriptArgCharacter_ = -1;
            apdat_.scriptArgVisitMoney_ = -1;
            apdat_.scriptArgVisitSatisfaction_ = -1;
            // The modulo wraps the counter to 0 before it can overflow: from int.MaxValue - 1,
            // adding 1 gives int.MaxValue, and int.MaxValue % int.MaxValue is 0.
            frame_ = (frame_ + 1) % int.MaxValue;
            loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
            // Debug builds only. Holding key 1 adds 10 per step, so a single step already passes
            // the threshold of 3. In states 1 to 3 with no result yet, ChangeResult(0) is called
            // and the count is reset; in other states the count keeps growing.
            if (kairo.common.cfg.Config.DEBUG && !kairo.common.cfg.Config.PTW) {
                if (canvas_.CheckKeyState(1)) {
                    debugKeyCount_ += 10;
                }
                if (debugKeyCount_ >= 3 && battleResult_ == -1) {
                    if (state_ == 1 || state_ == 2 || state_ == 3) {
                        debugKeyCount_ = 0;
                        ChangeResult(0);
                    }
                }
            }
            // While viewChange_ is set, Script() is the only work done in the step. The notice
            // timer, command box, effects and state branch below all wait until it is cleared.
            if (viewChange_ != null) {
                Script();
                return true;
            }
            // viewChangeFadeInFrame_ counts up each step, and the fade-in flag drops on the step
            // the count reaches viewChangeFadeInLength_.
            if (viewChangeFadeIn_) {
                viewChangeFadeInFrame_++;
                if (viewChangeFadeInFrame_ >= viewChangeFadeInLength_) {
                    viewChangeFadeIn_ = false;
                }
            }
            // noticeFrame_ is advanced here only while below 10, so it stops at 10; the notice is
            // dropped once noticeFrame_ is 20 or more. DynamicRender reads the same counter for
            // the notice's fade and text offset.
            if (noticeText_ != null) {
                if (noticeFrame_ < 10) {
                    noticeFrame_++;
                }
                if (noticeFrame_ >= 20) {
                    noticeText_ = null;
                }
            }
            // On extra steps of a frame the command box gets false instead of IsCmdBoxEnable(). A
            // returned command is acted on only in state 3. command[0] is its type and, for type
            // 6, command[1] indexes apdat_.cards_.
            int[] command = cmdBox_.Update(frameCount == 0 ? IsCmdBoxEnable() : false);
            if (command != null && state_ == 3) {
                int commandType = command[0];
                // Card type 0 opens the arms selection and type 1 the skill selection. Both return
                // with the pushed dialog, and Update handles the dialog's result on a later frame
                // through dialog_. Types 2 and 3 skip any dialog and act at once.
                if (commandType == 6) {
                    card_ = (game.Card)apdat_.cards_.ElementAt(command[1]);
                    if (card_.type_ == 0) {
                        // The event runs only when CheckAlreadyEvent does not report it as done
                        // already.
                        if (!apdat_.CheckAlreadyEvent(148)) {
                            apdat_.ExecEvent(148);
                        }
                        dialog_ = new SubForm(SubForm.TYPE_ARMS_SELECT);
                        dialog_.fighter_ = activeUnit_.fighter_;
                        dialog_.card_ = card_;
                        return Push(dialog_);
                    } else if (card_.type_ == 1) {
                        if (!apdat_.CheckAlreadyEvent(149)) {
                            apdat_.ExecEvent(149);
                        }
                        dialog_ = new SubForm(SubForm.TYPE_SKILL_SELECT, 0, 40);
                        dialog_.fighter_ = activeUnit_.fighter_;
                        dialog_.card_ = card_;
                        return Push(dialog_);
                    } else if (card_.type_ == 2 || card_.type_ == 3) {
                        // Type 2 and 3 cards resolve here. The aura gauge is raised by
                        // GetCardAuraGaugeUp and the combo level is stored on the card. Skill 20,
                        // or 21 for type 3, is then executed against the friendly group at level
                        // card_.value_ plus comboLevel_. For example, value 3 with combo level 1
                        // executes at level 4.
                        if (card_.type_ == 2 && !apdat_.CheckAlreadyEvent(150)) {
                            apdat_.ExecEvent(150);
                            // Only type 2 adds a one-step wait after its event.
                            AddScriptWait(1);
                        }
                        int auraUp = GetCardAuraGaugeUp(card_);
                        if (auraUp > 0) {
                            apdat_.AddAuraGauge(activeUnit_.fighter_.pilot_, (float)auraUp, false, card_);
                        }
                        card_.comboLevel_ = apdat_.GetCardComboLevel(card_.type_, card_.value_)[1];
                        int skillId = 20;
                        if (card_.type_ == 3) {
                            skillId = 21;
                        }
                        data.SkillData skill = apdat_.skillData_[skillId];
                        // The BattleTarget is built over groups_[0] with no user, and its first
                        // unit is where the thrown card lands. The throw starts at card_.paintX_ +
                        // 16, card_.paintY_ + 25, inside the 33 by 50 rectangle DynamicRender
                        // flashes for SCR_THROW_CARD. It ends at the horizontal middle of the
                        // friendly view, at unitPosition[1] minus unitPosition[2] plus the map
                        // offset's y.
                        game.field.BattleTarget battleTarget = new game.field.BattleTarget(null, groups_[0], skill, null, -1, null, activeUnit_);
                        game.field.FieldUnit firstUnit = (game.field.FieldUnit)battleTarget.units_.FirstElement();
                        int[] unitPosition = GetBattleMapUnitPosition(firstUnit);
                        int[] unitOffset = GetBattleMapUnitOffset(firstUnit);
                        AddScriptThrowCard(card_.paintX_ + 16, card_.paintY_ + 25, FRIENDVIEW_LEFT + (FRIENDVIEW_RIGHT - FRIENDVIEW_LEFT) / 2, unitPosition[1] - unitPosition[2] + unitOffset[1]);
                        ExecuteSkill(null, skill, null, battleTarget, card_.value_ + card_.comboLevel_, null);
                        // Entering state 4 lets the scripts queued by the throw and the skill run
                        // through state 4's script handling before the turn ends.
                        ChangeState(4);
                    }
                } else if (commandType == 7) {
                    // Type 7 drops the selected card and makes the active unit idle. Type 8 opens
                    // the inventory dialog with photoMedal_ 0, the same setup the state 3 camera
                    // key uses when a camera item is held.
                    card_ = null;
                    UnitActionIdle();
                } else if (commandType == 8) {
                    photoMedal_ = 0;
                    dialog_ = new SubForm(SubForm.TYPE_USE_INVENTORY_SELECT, 0, 40);
                    dialog_.fighter_ = activeUnit_.fighter_;
                    card_ = null;
                    return Push(dialog_);
                }
            }
            // Every status box is updated once per step, in all states.
            for (int i = 0; i < apdat_.statusBox_.Length; i++) {
                apdat_.statusBox_[i].Update();
            }
            // BeginUpdate is called on the battle viewports in state 5 and on commandView_
            // otherwise. The EndUpdate calls near the end of the step use the same state test.
            if (state_ == 5) {
                for (int i = 0; i < apdat_.viewportList_.Size(); i++) {
                    game.field.Viewport viewport = (game.field.Viewport)apdat_.viewportList_.ElementAt(i);
                    viewport.BeginUpdate();
                }
            } else {
                for (int i = 0; i < commandView_.Length; i++) {
                    commandView_[i].BeginUpdate();
                }
            }
            apdat_.UpdateEffect();
            apdat_.UpdateEffect3D();
            apdat_.UpdateEffectObjects();
            // The list is walked backwards so RemoveElementAt does not skip the next entry. The
            // expiry test reads frame_ before it is advanced, so an event entering at frame 0
            // survives the steps that see 0 and 1 and is removed on the step that sees 2.
            for (int i = apdat_.effectEvents_.Size() - 1; i >= 0; i--) {
                game.Effect.Event effectEvent = (game.Effect.Event)apdat_.effectEvents_.ElementAt(i);
                bool expired = false;
                if (effectEvent.frame_ >= 2) {
                    expired = true;
                }
                effectEvent.frame_++;
                if (expired) {
                    apdat_.effectEvents_.RemoveElementAt(i);
                }
            }
            apdat_.UpdateAuraGauge();
            // Each pilot with an aura in use (useAuraType_ other than -1) counts aura frames once
            // per step; empty unit slots are skipped.
            for (int g = 0; g < groups_.Length; g++) {
                game.field.FieldGroup group = groups_[g];
                for (int u = 0; u < group.units_.Length; u++) {
                    game.field.FieldUnit unit = group.units_[u];
                    if (unit == null) {
                        continue;
                    }
                    data.Character pilot = unit.fighter_.pilot_;
                    if (pilot != null && pilot.useAuraType_ != -1) {
                        pilot.useAuraFrame_++;
                    }
                }
            }
            battleFrame_++;
            // State 5 updates every unit's fighter. UpdateUpDown runs only when the gap between
            // base rotation and rotation is an exact multiple of 180. For example, base 90 with
            // rotation 270 gives -180, whose remainder is -0, and that compares equal to 0.
            if (state_ == 5) {
                for (int g = 0; g < groups_.Length; g++) {
                    for (int u = 0; u < groups_[g].units_.Length; u++) {
                        game.field.FieldUnit unit = groups_[g].units_[u];
                        if (unit == null) {
                            continue;
                        }
                        if ((unit.fighter_.GetBaseRotate() - unit.fighter_.rotate_) % 180f == 0f) {
                            unit.fighter_.UpdateUpDown();
                        }
                        unit.fighter_.Update();
                        if (unit.fighter_.IsVapour()) {
                            unit.fighter_.AddVapour();
                        }
                    }
                }
            } else if (activeUnit_ != null && activeUnit_.GetGroupType() == 0) {
                // Outside state 5 only the active friendly unit's fighter is animated here.
                activeUnit_.fighter_.UpdateUpDown();
                activeUnit_.fighter_.Update();
                if (activeUnit_.fighter_.IsVapour()) {
                    activeUnit_.fighter_.AddVapour();
                }
            }
            apdat_.UpdateVapour();
            apdat_.field_.BlinkStarlitSky();
            // fastMode_ -1 marks the measuring period: the frame rate is summed each step until
            // state 1 ends and averages it.
            if (fastMode_ == -1) {
                fpsTotal_ += formMan_.GetFps();
                fpsCount_++;
            }
            // The intro waits until battleFrame_ reaches 16. It then queues the appearance message
            // naming the enemy group, an optional battle event script after a 5-step wait, and a
            // message clear. It moves to state 1 and creates the three offscreens; DynamicRender
            // draws nothing until offEnemy_ and offLeft_ exist. Because the state changes here,
            // this block runs once.
            if (state_ == 0) {
                if (battleFrame_ >= 16) {
                    // ReferenceEquals tests the reference itself, bypassing any overloaded
                    // equality operator on the buffer's type.
                    if (!ReferenceEquals(imgBuffer_, null)) {
                        imgBuffer_.Dispose();
                    }
                    imgBuffer_ = null;
                    AddScriptMessage(LT("<0>があらわれた!", groups_[1].GetGroupName()), 32);
                    AddScriptMessageWait();
                    if (GetBattleEventScript(0) != null) {
                        AddScriptWait(5);
                        AddScriptEvent(0);
                    }
                    AddScriptClearMessage();
                    commandView_[0].SetVisible(true);
                    // commandView_[1] is moved onto the right border strip that DynamicRender
                    // fills with offEnemy_'s image.
                    commandView_[1].SetViewportRect(VIEW_X + VIEW_W - BORDERRIGHT_WIDTH, VIEW_Y, BORDERRIGHT_WIDTH, VIEW_H);
                    ChangeState(1);
                    offscreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(DynamicRender), null, new Offscreen.GetLayoutMethod(GetLayoutMethod), 0);
                    offEnemy_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(DynamicRenderEnemy), null, new Offscreen.GetLayoutMethod(GetLayoutEnemy), -1);
                    offLeft_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(DynamicRenderLeft), null, new Offscreen.GetLayoutMethod(GetLayoutLeft), -1);
                }
            } else if (state_ == 1) {
                // Until units start moving, the camera's x moves toward 0 by a fifth of its
                // distance per step, with the step capped at 9 when positive. For example, -100
                // moves to -91 and -20 to -16. A positive x is not capped, so 50 moves to 40 in
                // one step. Values within 1 of 0 snap to 0.
                if (!startMoveUnit_) {
                    float cameraStep = main.AppData.ClampMax(-commandView_[1].camera_[0] / 5f, 9f);
                    commandView_[1].camera_[0] += cameraStep;
                    if (java.lang.JMath.Abs(commandView_[1].camera_[0]) < 1f) {
                        commandView_[1].camera_[0] = 0f;
                    }
                }
                // Queued scripts run first. Only once the queue is empty and frame_ has reached 35
                // does state 1 move on: to state 9 if a result is already set, and otherwise to
                // state 2.
                if (script_.Size() > 0) {
                    ExecFieldScript();
                } else if (frame_ >= 35) {
                    if (battleResult_ != -1) {
                        ChangeState(9);
                    } else {
                        if (!apdat_.CheckAlreadyEvent(168)) {
                            apdat_.ExecEvent(168);
                        }
                        // For an arena battle, event 612 plus the team's arena rate runs with the
                        // team name. Three save values are then set and an autosave follows, all
                        // before the turn flow starts.
                        if (apdat_.battleArenaTeam_ != null) {
                            int arenaRate = apdat_.GetArenaRate(apdat_.battleArenaTeam_);
                            apdat_.ExecEvent(612 + arenaRate, apdat_.battleArenaTeam_.teamName_);
                            apdat_.save_.ints[163] = (SecureInt)1;
                            apdat_.save_.ints[145] = (SecureInt)0;
                            apdat_.save_.ints[144] = (SecureInt)0;
                            apdat_.AutoSave();
                        }
                        ChangeState(2);
                        // fpsCount_ > 0 guards the integer division. Once this block runs,
                        // fastMode_ is no longer -1, so the summing in each step stops.
                        if (fastMode_ == -1 && fpsCount_ > 0) {
                            int averageFps = fpsTotal_ / fpsCount_;
                            if (averageFps <= 15) {
                                fastMode_ = 1;
                            } else {
                                fastMode_ = 0;
                            }
                            fastMode_ = 0;
                        }
                    }
                }
            } else if (state_ == 7) {
                // State 7 runs queued scripts every step. It advances reinforseMoveUnits_ first
                // and reinforseStandUnits_ only once the move list is empty. The turn order is
                // rebuilt and state 2 entered only when both lists and the script queue are empty.
                if (script_.Size() > 0) {
                    ExecFieldScript();
                }
                if (reinforseMoveUnits_.Size() > 0) {
                    // Each entry's counter in [1] is pre-incremented and the entry is removed at
                    // 26, so one starting at 0 leaves on its 26th step. The walk is backwards so
                    // removals do not skip entries.
                    for (int i = reinforseMoveUnits_.Size() - 1; i >= 0; i--) {
                        int[] moveUnit = (int[])reinforseMoveUnits_.ElementAt(i);
                        if (++moveUnit[1] >= 26) {
                            reinforseMoveUnits_.RemoveElementAt(i);
                        }
                    }
                } else if (reinforseStandUnits_.Size() > 0) {
                    for (int i = reinforseStandUnits_.Size() - 1; i >= 0; i--) {
                        int[] standUnit = (int[])reinforseStandUnits_.ElementAt(i);
                        // Stand entries leave when their counter reaches 10, under the same
                        // backward walk.
                        if (++standUnit[1] >= 10) {
                            reinforseStandUnits_.RemoveElementAt(i);
                        }
                    }
                } else if (script_.Size() == 0) {
                    UpdateTurnOrder();
                    ChangeState(2);
                }
            } else if (state_ == 2) {
                // Turn objects are advanced unless paused. With an empty script queue and no
                // result, a turn-object wait and a focus step are queued, and later steps execute
                // them through ExecFieldScript.
                if (showTurnObjects_ && !pauseTurnObjects_) {
                    UpdateTurnObjects();
                }
                if (script_.Size() > 0) {
                    ExecFieldScript();
                } else if (battleResult_ == -1) {
                    AddScriptTurnObjectWait();
                    AddScriptFocus();
                }
            } else if (state_ == 3) {
                // Touch requests are checked only when no script is queued and the command box is
                // enabled and active. They are checked in this order: card reset, recovery, camera
                // key. Update clears TouchCardReset and TouchRecovery every frame.
                if (showTurnObjects_ && !pauseTurnObjects_) {
                    UpdateTurnObjects();
                }
                if (script_.Size() > 0) {
                    ExecFieldScript();
                } else if (IsCmdBoxEnable() && Active()) {
                    if (TouchCardReset) {
                        int resetCost = apdat_.GetCardResetCost();
                        // Dialog id 8009 is the one Update answers, on result 0, by spending
                        // medals and resetting the cards.
                        dialog_ = SubForm.MakeMedalDialogYesNo(LT("<0>を<co=60,100,200><1>枚</co>使って\nカードをリセットします", "青空ﾒﾀﾞﾙ\t" + resetCost), resetCost, 8009);
                        Push(dialog_);
                    } else if (TouchRecovery != -1) {
                        int recoveryCost = apdat_.GetRecoveryCost();
                        // value2_ carries the touched slot; for dialog 8010, Update uses it as the
                        // index into both apdat_.statusBox_ and groups_[0].units_.
                        dialog_ = SubForm.MakeMedalDialogYesNo(LT("<0>を<co=60,100,200><1>枚</co>使って<br><2>を復活させます", "青空ﾒﾀﾞﾙ\t" + recoveryCost + "\t" + groups_[0].units_[TouchRecovery].GetNameP()), recoveryCost, 8010);
                        dialog_.value2_ = TouchRecovery;
                        Push(dialog_);
                    } else if (canvas_.CheckKeyPulse(33554432)) {
                        data.ItemData cameraItem = null;
                        for (int i = 0; i < apdat_.advInventory_.Length; i++) {
                            data.ItemData item = apdat_.advInventory_[i];
                            if (item != null && item.Check(256)) {
                                if (cameraItem == null || item.toolValue_ <= cameraItem.toolValue_) {
                                    cameraItem = item;
                                }
                            }
                        }
                        if (cameraItem != null) {
                            photoMedal_ = 0;
                            dialog_ = new SubForm(SubForm.TYPE_USE_INVENTORY_SELECT, 0, 40);
                            dialog_.fighter_ = activeUnit_.fighter_;
                            card_ = null;
                            dialog_.itemData_ = cameraItem;
                            // arg1_ is 1 on this path and 2 on the medal path through dialog 8015.
                            dialog_.arg1_ = 1;
                            Push(dialog_);
                        } else {
                            dialog_ = SubForm.MakeMedalDialogYesNo(LT("", 4L), 4, 8015);
                            Push(dialog_);
                        }
                    } else {
                        // SpecialButtonEnable is set only here, and Update clears it to false
                        // before each frame's steps.
                        SpecialButtonEnable = true;
                    }
                }
            } else if (state_ == 4) {
                // Once scripts are drained, nothing is queued while CheckCrashUnit() returns true
                // or a result is set. Otherwise the turn end and a change to state 2 are queued.
                if (script_.Size() > 0) {
                    ExecFieldScript();
                } else if (!CheckCrashUnit() && battleResult_ == -1) {
                    AddScriptTurnEnd();
                    AddScriptState(2);
                }
            } else if (state_ == 5 || state_ == 6) {
                // Bullets move through numbered states: 2 is an approach phase, handled only in
                // state 6; 1 counts hitFrame_ down to impact; 3 resolves hits after a delay; 4
                // marks the bullet for removal after this loop. A bullet can pass through more
                // than one of these in a single step, because the checks follow each other.
                for (int b = 0; b < apdat_.bullets_.Size(); b++) {
                    game.field.Bullet bullet = (game.field.Bullet)apdat_.bullets_.ElementAt(b);
                    bullet.Update();
                    bullet.Move();
                    data.BulletData bulletData = bullet.data_;
                    if (state_ == 6 && bullet.state_ == 2) {
                        bullet.hitFrame_--;
                        // The shot sound plays once, when hitFrame_ falls to 70 / speed_
                        // (truncated) plus 2. With speed_ 7 that is 12; with speed_ 35 it is 4.
                        int shotSeFrame = main.AppData.ClampMin((int)(70f / bullet.speed_) + 2, 0);
                        if (!bullet.isPlayedShotSe_ && bullet.hitFrame_ <= shotSeFrame && bulletData.shotSe_ != -1) {
                            bullet.isPlayedShotSe_ = true;
                            apdat_.PlaySe(bulletData.shotSe_);
                        }
                        // When fewer than 70 / speed_ frames remain, the bullet is shifted back
                        // along its move vector by hitFrame_ steps. Its height is stored in both
                        // h_ and baseH_, and it switches to state 1. With speed_ 7 this happens
                        // when hitFrame_ drops below 10.
                        if (bullet.hitFrame_ < 70f / bullet.speed_) {
                            float[] moveVector = bullet.GetMoveVector();
                            bullet.x_ = bullet.x_ - moveVector[0] * bullet.hitFrame_;
                            bullet.y_ = bullet.y_ - moveVector[1] * bullet.hitFrame_;
                            bullet.h_ = bullet.baseH_ = bullet.h_ - moveVector[2] * bullet.hitFrame_;
                            bullet.ChangeState(1);
                        }
                    }
                    if (bullet.state_ == 1) {
                        // The postfix decrement tests the old value, so impact resolves on the
                        // step where hitFrame_ reads 0 and leaves it at -1.
                        if (bullet.hitFrame_-- == 0) {
                            // hitAlive is true when any target flagged in hit_ still has state_ 0.
                            bool hitAlive = false;
                            for (int t = 0; t < bullet.hit_.Length; t++) {
                                if (bullet.hit_[t] && bullet.targets_[t].state_ == 0) {
                                    hitAlive = true;
                                }
                            }
                            for (int t = 0; t < bullet.targets_.Length; t++) {
                                game.Fighter target = bullet.targets_[t];
                                // A target in defenseMode_ 1 reacts only once: defenseEffectFrame_
                                // goes from -1 to 0 here, and the per-unit loop later in the step
                                // advances it from then on. The first of its skill enchants that
                                // carries potence 49 loses one point and is deleted at 0.
                                if (target.defenseMode_ == 1 && target.defenseEffectFrame_ == -1) {
                                    target.defenseEffectFrame_ = 0;
                                    int[] effectPosition = GetEffectPosition(target.unit_);
                                    game.Fighter renderFighter = GetRenderFighter(target.unit_);
                                    if (renderFighter == null) {
                                        renderFighter = target;
                                    }
                                    for (int e = 0; e < target.enchants_.Size(); e++) {
                                        game.Fighter.Enchant enchant = (game.Fighter.Enchant)target.enchants_.ElementAt(e);
                                        if (enchant.skillId_ == -1) {
                                            continue;
                                        }
                                        data.SkillData enchantSkill = apdat_.skillData_[enchant.skillId_];
                                        if (data.SkillData.CheckContainsPotence(enchantSkill.enchantPotence_, 49)) {
                                            enchant.value_--;
                                            if (enchant.value_ <= 0) {
                                                apdat_.DelEnchant(target, enchantSkill.id_);
                                            }
                                            cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>が発動!!"), enchant.GetName()));
                                            break;
                                        }
                                    }
                                    target.SetVapour(false);
                                    target.unit_.SetFukidashi(-1);
                                    apdat_.AddEffectObject(GetRenderView(target.unit_), target, 148, effectPosition[0], effectPosition[1], effectPosition[2], effectPosition[3], state_ == 5 ? 0 : 4);
                                    renderFighter.SetSilhouette(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255), 7, new int[] { 255, 0 });
                                    apdat_.PlaySe(6);
                                    // Every bullet aimed at the guarding target adds to its
                                    // shooter's records_[1] and the target's records_[4], the same
                                    // counters a miss updates below.
                                    for (int k = 0; k < apdat_.bullets_.Size(); k++) {
                                        game.field.Bullet other = (game.field.Bullet)apdat_.bullets_.ElementAt(k);
                                        if (other.IsTarget(target)) {
                                            other.from_.unit_.records_[1]++;
                                            target.unit_.records_[4]++;
                                        }
                                    }
                                }
                                // defenseMode_ 2 also reacts once. The message differs for group
                                // types 0 and 1, and effect 346 is added at the unit's effect
                                // position.
                                if (target.defenseMode_ == 2 && target.defenseEffectFrame_ == -1) {
                                    target.defenseEffectFrame_ = 0;
                                    if (target.unit_.GetGroupType() == 0) {
                                        cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>は不意をつかれた!!"), target.GetName()));
                                    } else if (target.unit_.GetGroupType() == 1) {
                                        cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>の不意をついた!!"), target.GetName()));
                                    }
                                    int[] surprisePosition = GetEffectPosition(target.unit_);
                                    apdat_.AddEffectObject(GetEffectView(target.unit_), target, 346, surprisePosition[0], surprisePosition[1], surprisePosition[2], surprisePosition[3], state_ == 5 ? 0 : 4);
                                    apdat_.PlaySe(7);
                                }
                            }
                            // When the main target is in defenseMode_ 1, the continue ends this
                            // bullet's work for the step. It skips the explosion, the miss, the
                            // removal check and the state 3 block.
                            if (bullet.target_.defenseMode_ == 1) {
                                continue;
                            }
                            if (hitAlive) {
                                int explodeX;
                                int explodeY;
                                int explodeH;
                                int explodeDepth;
                                // State 5 takes the explosion from hitPoint_ with a depth of y *
                                // 200 + depth_, so y 30 and depth_ 5 give 6005. Other states use
                                // the first hit offset, whose fourth value is already a depth.
                                if (state_ == 5) {
                                    explodeX = (int)bullet.hitPoint_[0];
                                    explodeY = (int)bullet.hitPoint_[1];
                                    explodeH = (int)bullet.hitPoint_[2];
                                    explodeDepth = (int)bullet.hitPoint_[1] * 200 + bullet.depth_;
                                } else {
                                    explodeX = (int)bullet.hitStruckOffset_[0][0];
                                    explodeY = (int)bullet.hitStruckOffset_[0][1];
                                    explodeH = (int)bullet.hitStruckOffset_[0][2];
                                    explodeDepth = (int)bullet.hitStruckOffset_[0][3];
                                }
                                if (bulletData.hitExplodeSe_ != -1) {
                                    apdat_.PlaySe(bulletData.hitExplodeSe_);
                                }
                                if (bulletData.hitExplodeEffect_.Length > 0) {
                                    apdat_.AddEffectObject(bullet.view_, bullet.target_, bulletData.hitExplodeEffect_, explodeX, explodeY, explodeH, explodeDepth, 4, new float[] { bullet.rotate_, bullet.data_.baseAngle_ });
                                }
                                // Entering state 3 here means the state 3 block below runs for
                                // this bullet in the same step.
                                bullet.ChangeState(3);
                            } else if (state_ == 6) {
                                // In state 6 a shot with no live hit shows a miss on the main
                                // target if that target's state_ is 0, and counts it for both
                                // units.
                                game.field.FieldUnit missUnit = bullet.target_.unit_;
                                float[] missOffset = bullet.hitStruckOffset_[0];
                                if (bullet.target_.state_ == 0) {
                                    apdat_.AddEffectMiss(GetRenderView(missUnit), GetRenderFighter(missUnit), (int)missOffset[0], (int)missOffset[1], (int)missOffset[2], (int)missOffset[3]);
                                    bullet.from_.unit_.records_[1]++;
                                    missUnit.records_[4]++;
                                }
                            }
                        }
                        // A state 6 bullet is retired once hitFrame_ falls below -(70 / speed_) -
                        // 1; with speed_ 7 that happens on reaching -12.
                        if (state_ == 6 && bullet.hitFrame_ < -(70f / bullet.speed_) - 1f) {
                            bullet.ChangeState(4);
                        }
                    }
                    if (bullet.state_ == 3) {
                        // frame_ is advanced by one per step in the else branch until it equals
                        // hitStruckDelay_. Then piercing bullets return to state 1 and others move
                        // to state 4. Each target is resolved once, as a hit or, in state 6 for
                        // targets still in front, as a miss.
                        if (bullet.frame_ == bullet.data_.hitStruckDelay_) {
                            if (bullet.data_.hitStruckPierce_) {
                                bullet.ChangeState(1);
                            } else {
                                bullet.ChangeState(4);
                            }
                            for (int t = 0; t < bullet.hit_.Length; t++) {
                                if (!bullet.hit_[t]) {
                                    if (state_ == 6 && bullet.targets_[t].IsExistFront()) {
                                        game.field.FieldUnit missUnit = bullet.targets_[t].unit_;
                                        game.field.Viewport missView = GetRenderView(missUnit);
                                        float[] missOffset = bullet.hitStruckOffset_[t];
                                        apdat_.AddEffectMiss(missView, GetRenderFighter(missUnit), (int)missOffset[0], (int)missOffset[1], (int)missOffset[2], (int)missOffset[3]);
                                        bullet.from_.unit_.records_[1]++;
                                        missUnit.records_[4]++;
                                    }
                                } else {
                                    game.Fighter target = bullet.targets_[t];
                                    // Damage applies only to a target that is still in front and
                                    // not in defenseMode_ 1. The visual effects go to
                                    // GetRenderFighter's result, or to the target itself when that
                                    // is null.
                                    if (target.IsExistFront() && target.defenseMode_ != 1) {
                                        game.Fighter renderFighter = GetRenderFighter(target.unit_);
                                        if (renderFighter == null) {
                                            renderFighter = target;
                                        }
                                        game.field.FieldUnit targetUnit = target.unit_;
                                        int[][] hitInfo = bullet.GetHitInfo(target);
                                        int defensePower = 0;
                                        int defenseSpeck = 100;
                                        // defenseSpeck stays 100 unless the target has an airplane
                                        // and the bullet's attribute indexes
                                        // AIRPLANE_DEFENSE_SPECK. It later picks among the
                                        // first-hit balloon reactions.
                                        if (target.airplane_ == null) {
                                            defensePower = target.GetDefensePower(bullet.attribute_);
                                            int damageRatio = target.GetAttributeDamageRatio(bullet.attribute_);
                                            damageRatio = 200 - damageRatio;
                                        } else {
                                            defensePower = target.GetDefensePower(-1);
                                            if (bullet.attribute_ < data.AttributeData.AIRPLANE_DEFENSE_SPECK.Length) {
                                                int speckType = data.AttributeData.AIRPLANE_DEFENSE_SPECK[bullet.attribute_];
                                                defenseSpeck = target.airplane_.GetSpeck(speckType);
                                            }
                                        }
                                        int hitSe = -1;
                                        // The bullet data's own hit sound takes precedence over
                                        // the sound in the first hit-info row.
                                        if (bullet.data_.hitStruckSe_ != -1) {
                                            hitSe = bullet.data_.hitStruckSe_;
                                        } else if (hitInfo[0][2] != -1) {
                                            hitSe = hitInfo[0][2];
                                        }
                                        float hitX;
                                        float hitY;
                                        float hitH;
                                        int hitDepth;
                                        // In state 5 the hit offset is relative to the render
                                        // fighter and the fighter's depth is used. Elsewhere the
                                        // offset holds absolute coordinates, with the depth in its
                                        // fourth value.
                                        if (state_ == 5) {
                                            hitX = renderFighter.x_ + bullet.hitStruckOffset_[t][0];
                                            hitY = renderFighter.y_ + bullet.hitStruckOffset_[t][1];
                                            hitH = renderFighter.h_ + bullet.hitStruckOffset_[t][2];
                                            hitDepth = renderFighter.GetDepth();
                                        } else {
                                            hitX = bullet.hitStruckOffset_[t][0];
                                            hitY = bullet.hitStruckOffset_[t][1];
                                            hitH = bullet.hitStruckOffset_[t][2];
                                            hitDepth = (int)bullet.hitStruckOffset_[t][3];
                                        }
                                        game.field.Viewport view = GetRenderView(targetUnit);
                                        // The impact point is kept on the render fighter while
                                        // this hit is handled and is cleared after the second
                                        // SetActionInfo. A skill whose Check(8) passes copies it
                                        // into its effect position.
                                        renderFighter.enchantPotenceImpactPoint_ = new int[] { (int)hitX, (int)hitY, (int)hitH };
                                        // Without a bullet-specific hit effect, each hit-info row
                                        // with an effect id adds an effect. Each row sits 10 depth
                                        // units further back and is delayed by its wait, so for
                                        // hitDepth 1000 the rows sit at 1200, 1190 and 1180.
                                        if (bullet.data_.hitStruckEffect_.Length > 0) {
                                            apdat_.AddEffectObject(view, renderFighter, bullet.data_.hitStruckEffect_, (int)hitX, (int)hitY, (int)hitH, hitDepth + 200, 0, new float[] { bullet.rotate_, bullet.data_.baseAngle_ });
                                        } else {
                                            for (int k = 0; k < hitInfo.Length; k++) {
                                                if (hitInfo[k][0] == -1) {
                                                    continue;
                                                }
                                                game.Effect hitEffect = apdat_.AddEffectObject(view, renderFighter, hitInfo[k][0], (int)hitX, (int)hitY, (int)hitH, hitDepth + 200 - k * 10, 0, new float[] { bullet.rotate_, bullet.data_.baseAngle_ }, 100, hitInfo[k][1]);
                                                hitEffect.wait_ = hitInfo[k][1];
                                            }
                                        }
                                        target.SetActionInfo(null, -1, null, null, -1, bullet.from_, bullet.GetArmsCategory(), 3);
                                        // resistRatio measures the damage against half the
                                        // bullet's base damage. Base 100 and damage 20 give 100 -
                                        // 2000 / 50 = 60; damage of 50 or more gives 0; no damage
                                        // gives 100. When that half is 0, the ratio stays 100.
                                        int damage = target.GetAttackDamage(bullet.from_, bullet.damage_[t], bullet.attribute_, bullet.attackTechnique_[t], bullet.armsBonus_, bullet.critical_[t]);
                                        int resistRatio = 100;
                                        if (bullet.damage_[t] / 2 > 0) {
                                            resistRatio = main.AppData.Clamp(100 - damage * 100 / (bullet.damage_[t] / 2), 0, 100);
                                        }
                                        // Unless the target's creature id is 231 or 258, or the
                                        // bullet's parts have category 20, resistRatio is capped
                                        // at 90, or at 95 with an airplane.
                                        if (target == null || target.creature_ == null || target.creature_.id_ != 231 && target.creature_.id_ != 258) {
                                            if (bullet.parts_ == null || bullet.parts_.GetCategoryId() != 20) {
                                                int resistLimit = 90;
                                                if (target.airplane_ != null) {
                                                    resistLimit = 95;
                                                }
                                                resistRatio = main.AppData.ClampMax(resistRatio, resistLimit);
                                            }
                                        }
                                        // At a ratio of 90 or more the hit sound becomes 30. If
                                        // the previous sound was 9, sound 9 is played first as
                                        // well.
                                        if (resistRatio >= 90) {
                                            if (hitSe == 9) {
                                                apdat_.PlaySe(hitSe);
                                            }
                                            hitSe = 30;
                                        }
                                        if (hitSe != -1) {
                                            apdat_.PlaySe(hitSe);
                                        }
                                        // A positive damage is scaled by bullet.influence_ for
                                        // this target but kept at least 1. For example, 37 at 60
                                        // gives 22, and 1 at 30 gives 1.
                                        if (damage > 0) {
                                            damage = main.AppData.ClampMin(damage * bullet.influence_[t] / 100, 1);
                                        }
                                        // hitCount_ counts hits on this target; its first hit
                                        // drives the barrier start message and the first-hit
                                        // balloon weights.
                                        target.hitCount_++;
                                        // With potence 54 active, the barrier enchant is chosen by
                                        // the damage it would leave unabsorbed. The score is minus
                                        // that remainder, plus 1 for an enchant with a turn limit.
                                        // The scan runs from the last enchant and needs a strictly
                                        // higher score, so the latest one wins ties. For damage
                                        // 50, a timed barrier of 30 scores -19 and an untimed one
                                        // of 60 scores 0.
                                        if (target.enchantPotence_[54].GetNumber() > 0) {
                                            int bestScore = int.MinValue;
                                            game.Fighter.Enchant barrier = null;
                                            for (int k = target.enchants_.Size() - 1; k >= 0; k--) {
                                                game.Fighter.Enchant enchant = (game.Fighter.Enchant)target.enchants_.ElementAt(k);
                                                int[][][][] potence = null;
                                                if (enchant.skillId_ != -1) {
                                                    potence = apdat_.skillData_[enchant.skillId_].enchantPotence_;
                                                } else if (enchant.itemId_ != -1) {
                                                    potence = apdat_.itemData_[enchant.itemId_].lunchPotence_;
                                                }
                                                if (data.SkillData.CheckContainsPotence(potence, 54)) {
                                                    int score = -main.AppData.ClampMin(damage - enchant.value_, 0);
                                                    if (enchant.turn_ != -1) {
                                                        score++;
                                                    }
                                                    if (bestScore < score) {
                                                        bestScore = score;
                                                        barrier = enchant;
                                                    }
                                                }
                                            }
                                            if (barrier != null) {
                                                // The barrier absorbs up to its value: 30 against 50
                                                // damage leaves 20 damage and an empty barrier,
                                                // which is deleted with its vanish message. A
                                                // barrier that survives shows its start message only
                                                // on the first hit.
                                                int absorbed = main.AppData.ClampMax(barrier.value_, damage);
                                                barrier.value_ -= absorbed;
                                                damage -= absorbed;
                                                data.SkillData barrierSkill = null;
                                                data.ItemData barrierItem = null;
                                                if (barrier.skillId_ != -1) {
                                                    barrierSkill = apdat_.skillData_[barrier.skillId_];
                                                } else if (barrier.itemId_ != -1) {
                                                    barrierItem = apdat_.itemData_[barrier.itemId_];
                                                }
                                                if (barrier.value_ <= 0) {
                                                    apdat_.DelEnchant(target, barrier);
                                                    if (barrierSkill != null) {
                                                        cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>が消えた!!"), barrierSkill.name_));
                                                    } else {
                                                        cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>の効果が消えた!!"), barrierItem.name_));
                                                    }
                                                } else if (target.hitCount_ == 1) {
                                                    if (barrierSkill != null) {
                                                        cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>が発動!!"), barrierSkill.name_));
                                                    } else {
                                                        cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>の効果発生!!"), barrierItem.name_));
                                                    }
                                                }
                                                int[] barrierPosition = GetEffectPosition(target.unit_);
                                                apdat_.AddEffectObject(GetRenderView(target.unit_), target, 313, (int)hitX, (int)hitY, (int)hitH, barrierPosition[3], 4);
                                            }
                                        }
                                        // The log entry and the records are written for every hit,
                                        // including zero damage. The shooter's records_[0] counts
                                        // hits, [2] criticals and [7] total damage; the target's
                                        // records_[3] counts the times it was hit.
                                        AddPassiveUnitLog(targetUnit, 0, damage, bullet.critical_[t], target.GetAttributeDamageRatio(bullet.attribute_));
                                        bullet.from_.unit_.records_[0]++;
                                        if (bullet.critical_[t]) {
                                            bullet.from_.unit_.records_[2]++;
                                        }
                                        bullet.from_.unit_.records_[7] += damage;
                                        target.unit_.records_[3]++;
                                        if (damage > 0) {
                                            // Balloon reactions are weighted candidates in
                                            // fukidashi. The first hit adds 1000 for a resisted
                                            // hit (ratio 90 or more) on group type 1, and 100 for
                                            // one of three reactions chosen by defenseSpeck at the
                                            // 125 and 75 thresholds. Life percentages before and
                                            // after the damage decide the 300 weights below.
                                            if (target.GetBadEnchant() != 8 && target.defenseMode_ != 2) {
                                                int[] fukidashi = new int[main.AppData.FUKIDASHI_END];
                                                if (target.hitCount_ == 1) {
                                                    if (resistRatio >= 90 && target.unit_.GetGroupType() == 1) {
                                                        fukidashi[main.AppData.FUKIDASHI_KARUI] = 1000;
                                                    }
                                                    if (defenseSpeck >= 125) {
                                                        fukidashi[main.AppData.FUKIDASHI_ITE] = 100;
                                                    } else if (defenseSpeck >= 75) {
                                                        fukidashi[main.AppData.FUKIDASHI_ITETE] = 100;
                                                    } else {
                                                        fukidashi[main.AppData.FUKIDASHI_GYAA] = 100;
                                                    }
                                                }
                                                // With status 40 of 200 and damage 10, life goes
                                                // from 20 to 15 percent, both low enough to add the
                                                // 300 weight below.
                                                int lifeBefore = target.GetStatus(0) * 100 / target.GetStatusLimit(0)[1];
                                                int lifeAfter = (target.GetStatus(0) - damage) * 100 / target.GetStatusLimit(0)[1];
                                                // With an airplane, the 300 weight is added when the
                                                // status crosses zero. Life is then judged from the
                                                // airplane, whose durability takes the overflow:
                                                // status 10 and damage 30 leave -20, so durability
                                                // 80 of 100 gives 60.
                                                if (target.airplane_ != null) {
                                                    if (lifeBefore > 0 && lifeAfter <= 0) {
                                                        fukidashi[main.AppData.FUKIDASHI_MAZUI] = 300;
                                                    }
                                                    lifeBefore = lifeAfter = 100;
                                                    if (target.GetStatus(0) > 0) {
                                                        lifeBefore = 100;
                                                    }
                                                    int remain = target.GetStatus(0) - damage;
                                                    if (remain <= 0) {
                                                        lifeAfter = (target.airplane_.durability_ + remain) * 100 / target.airplane_.GetDurabilityMax(false);
                                                    }
                                                }
                                                if (lifeAfter <= 30 && lifeBefore < 30) {
                                                    fukidashi[main.AppData.FUKIDASHI_YABAI] = 300;
                                                }
                                                // The heaviest weight sets the chance through
                                                // Graph.Easing from 60 toward 100, at position
                                                // maxWeight - 100.
                                                int maxWeight = 0;
                                                for (int f = 0; f < fukidashi.Length; f++) {
                                                    if (maxWeight < fukidashi[f]) {
                                                        maxWeight = fukidashi[f];
                                                    }
                                                }
                                                int fukidashiChance = Graph.Easing(60, 100, 100, maxWeight - 100, 0);
                                                if (main.Util.Random(100) < fukidashiChance) {
                                                    for (int f = 0; f < fukidashi.Length; f++) {
                                                        // Candidates under half of the heaviest are zeroed
                                                        // before the random pick, so weights 1000 and 100
                                                        // leave only the 1000, while two weights of 300 both
                                                        // remain. The pick is used only when RandomChoice
                                                        // does not return -1.
                                                        if (fukidashi[f] < maxWeight / 2) {
                                                            fukidashi[f] = 0;
                                                        }
                                                    }
                                                    int chosen = main.Util.RandomChoice(fukidashi);
                                                    if (chosen != -1) {
                                                        target.unit_.SetFukidashi(chosen);
                                                        if (chosen == main.AppData.FUKIDASHI_KARUI) {
                                                            // The extra message is added when any of the
                                                            // target's passive log entries has 0 in [0], 1 in
                                                            // [4] and more than 110 in [3].
                                                            java.util.Vector passiveLog = GetPassiveUnitLog(target.unit_);
                                                            string weakMessage = null;
                                                            for (int l = 0; l < passiveLog.Size(); l++) {
                                                                int[] logEntry = (int[])passiveLog.ElementAt(l);
                                                                if (logEntry[0] == 0 && logEntry[4] == 1 && logEntry[3] > 110) {
                                                                    weakMessage = LT("<co=255,0,0>しかし、威力が足りなかった…</co>");
                                                                }
                                                            }
                                                            if (weakMessage != null) {
                                                                cmdBox_.AddScriptMessage(weakMessage);
                                                            }
                                                            if (!apdat_.CheckAlreadyEvent(480)) {
                                                                apdat_.ExecEvent(480, target.GetNameP());
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // The damage number is placed 20000 depth units in
                                            // front of the hit, with a small random horizontal
                                            // offset.
                                            renderFighter.SetSilhouette(bullet.GetAttributeColor());
                                            target.SubStatus(0, damage, false);
                                            apdat_.AddEffectDamage(view, renderFighter, damage, bullet.critical_[t], (int)hitX, (int)hitY, (int)hitH + 10, hitDepth + 20000, main.Util.Random(10) - 5, 0f, 10f);
                                            targetUnit.accumulatedDamage_ += damage;
                                            // State 5 shakes the whole view by the bullet's scale.
                                            // State 6 shakes only the fighter and its status box,
                                            // with the scale capped at 1.
                                            if (state_ == 5) {
                                                int shakeScale = bullet.GetShakeScale();
                                                if (shakeScale > 0) {
                                                    view.SetShake(shakeScale);
                                                }
                                            }
                                            if (state_ == 6) {
                                                int shakeScale = main.AppData.ClampMax(bullet.GetShakeScale(), 1);
                                                renderFighter.Shake(shakeScale);
                                                game.StatusBox statusBox = renderFighter.unit_.GetStatusBox();
                                                if (statusBox != null) {
                                                    statusBox.Shock(shakeScale);
                                                }
                                            }
                                            // badEnchantRatioNum_ counts damaging hits, and each
                                            // bad enchant ratio gains the bullet's contribution
                                            // through GetEnchantRatio.
                                            target.badEnchantRatioNum_++;
                                            for (int r = 0; r < target.badEnchantRatio_.Length; r++) {
                                                target.badEnchantRatio_[r] += target.GetEnchantRatio(r, 0, bullet.badEnchantRatio_[r], bullet.from_);
                                            }
                                        }
                                        // The current skill's target sound and effect play on
                                        // every resolved hit, even one with zero damage.
                                        if (battleTarget_.skill_ != null && battleTarget_.skill_.seTarget_ != -1) {
                                            apdat_.PlaySe(battleTarget_.skill_.seTarget_);
                                        }
                                        if (battleTarget_.skill_ != null && battleTarget_.skill_.effectTarget_ != -1) {
                                            data.SkillData targetSkill = battleTarget_.skill_;
                                            int[] skillPosition = GetEffectPosition(targetUnit);
                                            if (targetSkill.Check(8)) {
                                                java.lang.JSystem.Arraycopy(renderFighter.enchantPotenceImpactPoint_, 0, skillPosition, 0, 3);
                                            }
                                            game.Effect skillEffect = apdat_.AddEffectObject(view, renderFighter, battleTarget_.skill_.effectTarget_, skillPosition[0], skillPosition[1], skillPosition[2], skillPosition[3]);
                                            skillEffect.arg_ = battleTarget_.skill_;
                                        }
                                        if (bullet.shockVector_ != null) {
                                            renderFighter.Shock(bullet.shockVector_[0], bullet.shockVector_[1], bullet.shockVector_[2]);
                                        }
                                        target.SetActionInfo(null, -1, null, null, target.GetUseAuraLevel(2), bullet.from_, bullet.GetArmsCategory(), 2);
                                        renderFighter.enchantPotenceImpactPoint_ = null;
                                        // A target whose durability reaches 0 crashes, is credited
                                        // to the shooter through ShootDown, and gets a log entry
                                        // of type 3. The messages then report the total from
                                        // GetTotalDamage, wait 20, and announce the result with
                                        // wording chosen by unit type 2.
                                        if (target.GetDurability() <= 0) {
                                            target.CrashMode(state_ == 5);
                                            ShootDown(bullet.from_.unit_, targetUnit);
                                            AddPassiveUnitLog(targetUnit, 3, 0);
                                            int totalDamage = GetTotalDamage(targetUnit);
                                            cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>に<co=255,0,0><1></co>のダメージ"), targetUnit.GetName() + "\t" + totalDamage));
                                            cmdBox_.AddScriptMessageWait(20);
                                            if (targetUnit.type_ == 2) {
                                                cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>を撃破!!"), targetUnit.GetNameP()));
                                            } else {
                                                cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<co=0,112,192><0></co>は<co=255,0,0>墜落</co>した…"), targetUnit.GetNameP()));
                                            }
                                        }
                                    }
                                }
                            }
                        } else {
                            bullet.frame_++;
                        }
                    }
                }
                // Retired bullets are removed only after the update loop, walking backwards, so
                // indices stay valid while bullets are processed.
                for (int b = apdat_.bullets_.Size() - 1; b >= 0; b--) {
                    game.field.Bullet finishedBullet = (game.field.Bullet)apdat_.bullets_.ElementAt(b);
                    if (finishedBullet.state_ == 4) {
                        apdat_.bullets_.RemoveElementAt(b);
                    }
                }
                // Queued field scripts take precedence; Script() runs only when the queue is
                // empty.
                if (script_.Size() > 0) {
                    ExecFieldScript();
                } else {
                    Script();
                }
                // Visible viewports that are not following the camera target drift by their camera
                // speed each step.
                for (int i = 0; i < apdat_.viewportList_.Size(); i++) {
                    game.field.Viewport viewport = (game.field.Viewport)apdat_.viewportList_.ElementAt(i);
                    if (viewport.visible_ && !viewport.isCameraFollow_) {
                        viewport.AddCamera(viewport.cameraSpeed_[0], viewport.cameraSpeed_[1], viewport.cameraSpeed_[2]);
                    }
                }
            } else if (state_ == 8) {
                // The photo state runs at 30 fps. Soft label 39 cancels back to state 3 with
                // command box mode 2. Mode 0 waits 10 frames, then mode 1 waits for the key.
                photoFrame_++;
                formMan_.SetTargetFps(30);
                if (apdat_.IsPushSoftLabel(39)) {
                    cmdBox_.SetMode(2);
                    ChangeState(3);
                } else if (photoMode_ == 0) {
                    if (photoFrame_ > 10) {
                        SetPhotoMode(1);
                    }
                } else if (photoMode_ == 1) {
                    if (photoTargetOnKeyTime_ != -1) {
                        // The key time is mapped onto the gauge: elapsed time modulo interval plus
                        // margin, shifted by half the margin, scaled to the gauge length, then
                        // clamped. With interval 1000, margin 200, a gauge of 10 and 650 elapsed,
                        // (650 - 100) * 10 / 1000 selects slot 5.
                        long keyElapsed = (photoTargetOnKeyTime_ - photoTargetBeginTime_) % (photoTargetInterval_ + photoTargetMargin_);
                        int gaugeIndex = (int)((keyElapsed - photoTargetMargin_ / 2) * photoTargetGauge_.Length / photoTargetInterval_);
                        data.CreatureData creature = photoUnit_.fighter_.creature_;
                        photoTarget_ = main.AppData.Clamp(gaugeIndex, 0, photoTargetGauge_.Length - 1);
                        // A gauge value of 0 gives rank -1, which earns no points and leaves the
                        // creature's records untouched.
                        photoRank_ = photoTargetGauge_[photoTarget_] - 1;
                        photoPointAdd_ = 0;
                        if (photoRank_ != -1) {
                            // Points are the rank's base plus the flat bonus, raised by the
                            // percent bonus, then capped at the room left. For example, base 10
                            // plus 2 at 50 percent gives 18, which is cut to 15 if only 15 remain.
                            photoPointAdd_ = data.CreatureData.PHOTORANKPOINT[photoRank_] + activeUnit_.fighter_.enchantPotence_[73].GetNumber();
                            photoPointAdd_ = photoPointAdd_ + photoPointAdd_ * activeUnit_.fighter_.enchantPotence_[73].GetPercent() / 100;
                            photoPointAdd_ = main.AppData.ClampMax(photoPointAdd_, creature.GetPhotoPointMax() - creature.photoPoint_);
                        }
                        photoPointAddMax_ = photoPointAdd_;
                        apdat_.PlaySe(8);
                        if (photoRank_ != -1) {
                            // An equal rank still replaces the best record, and photoNew_ is set
                            // only when no rank was recorded before.
                            if (photoRank_ >= creature.photoBestRank_) {
                                if (creature.photoBestRank_ == -1) {
                                    creature.photoNew_ = true;
                                }
                                creature.photoBestChara_ = activeUnit_.fighter_.pilot_.id_;
                                creature.photoBestRank_ = photoRank_;
                                creature.photoBestStage_ = field_.stage_.id_;
                            }
                            creature.photoCount_++;
                            apdat_.save_.ints[126]++;
                        }
                        if (photoPointAdd_ > 0) {
                            apdat_.save_.ints[124] = (SecureInt)((int)apdat_.save_.ints[124] + photoPointAdd_);
                            apdat_.UpdatePhotoBonus();
                        }
                        SetPhotoMode(2);
                    }
                } else if (photoMode_ == 2) {
                    // Counting from eight frames into mode 2, the speed is 4 at elapsed 0, eases
                    // to 18 over elapsed 5 to 14, holds there through 19, and eases to 0 from 20.
                    // The sound plays at 45.
                    int photoElapsed = photoFrame_ - 8;
                    if (photoElapsed >= 0) {
                        if (photoElapsed == 0) {
                            photoSpeed_ = 4f;
                        }
                        if (5 <= photoElapsed && photoElapsed < 15) {
                            photoSpeed_ = Graph.Easing(4, 18, 10, photoElapsed - 5, -80);
                        }
                        if (20 <= photoElapsed) {
                            photoSpeed_ = Graph.Easing(18, 0, 5, photoElapsed - 20, 80);
                        }
                    }
                    photoY_ += photoSpeed_;
                    data.CreatureData creature = photoUnit_.fighter_.creature_;
                    if (photoElapsed == 45) {
                        apdat_.PlaySe(23);
                    }
                    if (photoRank_ == -1) {
                        if (photoElapsed == 45) {
                            photoFin_ = true;
                        }
                    } else if (photoElapsed > 46) {
                        if (photoPointAdd_ > 0) {
                            photoPointAdd_--;
                            creature.photoPoint_ = main.AppData.ClampMax(creature.photoPoint_ + 1, creature.GetPhotoPointMax());
                        } else {
                            photoFin_ = true;
                        }
                    }
                    if (photoFin_ && canvas_.CheckKeyPulse(1048576)) {
                        if (photoRank_ == -1) {
                            if (!apdat_.CheckAlreadyEvent(532)) {
                                apdat_.ExecEvent(532);
                            }
                        } else if (!apdat_.CheckAlreadyEvent(531)) {
                            apdat_.ExecEvent(531);
                        }
                        // The shot is paid with the inventory item when it came from a slot and no
                        // medals were set; otherwise medals are spent and counted.
                        if (photoItemIndex_ != -1 && photoMedal_ <= 0) {
                            apdat_.advInventory_[photoItemIndex_] = null;
                            apdat_.SubStockItem(photoItem_.id_, 1L);
                        } else {
                            apdat_.SubMedal(photoMedal_, 4);
                            main.Counter.CountUp(main.Counter.Type.Photo, photoMedal_, null);
                        }
                        if (photoRank_ != -1) {
                            apdat_.TrialCountUp(6);
                        }
                        // The turn end and state 2 are queued and state 4 is entered, so the
                        // queued scripts run through state 4's script handling.
                        AddScriptTurnEnd();
                        AddScriptState(2);
                        ChangeState(4);
                    }
                }
            }
            // Every unit advances each step. The token's animation frame advances when its state_
            // is 0, or when it is 1 with a looping attack animation (&& binds tighter than ||).
            // Outside state 5, fighters in state 2 run Crash, and a defense effect counter keeps
            // counting once started.
            for (int g = 0; g < groups_.Length; g++) {
                for (int u = 0; u < groups_[g].units_.Length; u++) {
                    game.field.FieldUnit unit = groups_[g].units_[u];
                    if (unit == null) {
                        continue;
                    }
                    unit.frame_++;
                    game.Fighter token = unit.token_;
                    if (token.state_ == 0 || token.state_ == 1 && token.IsLoopAttackAnimation()) {
                        unit.token_.frame_++;
                    }
                    unit.UpdateFukidashi();
                    if (state_ != 5) {
                        game.Fighter fighter = unit.fighter_;
                        if (fighter.state_ == 2) {
                            fighter.Crash();
                        }
                    }
                    if (unit.fighter_.defenseEffectFrame_ != -1) {
                        unit.fighter_.defenseEffectFrame_++;
                    }
                }
            }
            UpdateAura();
            if (state_ != 5) {
                // Outside state 5, vapour entries whose [11] is -1 scroll with the command view.
                // An entry flagged in [10] moves [0] by only one unit in the scroll direction,
                // once, and clears the flag; [4] always moves by the full speed. With scroll speed
                // 6, [0] moves by 1 on the flagged step and by 6 after.
                int scrollSpeed = commandView_[0].scrollSpeed_;
                for (int i = 0; i < apdat_.vapourList_.Size(); i++) {
                    int[] vapour = (int[])apdat_.vapourList_.ElementAt(i);
                    if (vapour[11] != -1) {
                        continue;
                    }
                    if (vapour[10] == 1) {
                        vapour[0] -= scrollSpeed / java.lang.JMath.Abs(scrollSpeed);
                        vapour[10] = 0;
                    } else {
                        vapour[0] -= scrollSpeed;
                    }
                    vapour[4] -= scrollSpeed;
                }
            }
            // State 5 closes the viewport list. Otherwise, effects on friendly fighters are moved
            // against the command view's scroll before the command views are closed.
            if (state_ == 5) {
                for (int i = 0; i < apdat_.viewportList_.Size(); i++) {
                    game.field.Viewport viewport = (game.field.Viewport)apdat_.viewportList_.ElementAt(i);
                    viewport.EndUpdate();
                }
            } else {
                for (int i = 0; i < apdat_.effectObjects_.Size(); i++) {
                    game.Effect effectObject = (game.Effect)apdat_.effectObjects_.ElementAt(i);
                    if (effectObject.fighter_ != null && effectObject.fighter_.unit_.GetGroupType() == 0) {
                        effectObject.Move(-commandView_[0].scrollSpeed_, 0, 0, 8);
                    }
                }
                for (int i = 0; i < commandView_.Length; i++) {
                    commandView_[i].EndUpdate();
                }
            }
            bool result = true;
            // Key() runs only on the first step of a frame, and its result becomes the method's
            // return value.
            if (frameCount == 0) {
                result = Key();
            }
            UpdateViewportPosition();
            // After a result is set, the countdown runs on battleResultFrame_. Result 0 waits 30
            // steps; results 1 to 4 wait 2 and push a text banner on the first step, centred
            // vertically in the view. For example, top 40 and height 200 give 40 + (200 - 26) / 2
            // = 127.
            if (battleResult_ != -1) {
                battleResultFrame_++;
                int resultWait = 30;
                if (battleResult_ == 1 || battleResult_ == 2 || battleResult_ == 3 || battleResult_ == 4) {
                    resultWait = 2;
                    if (battleResultFrame_ == 1) {
                        int[] viewScreen = GetViewScreen();
                        SubForm banner = new SubForm(32, 0, viewScreen[1] + (viewScreen[3] - 26) / 2);
                        if (battleResult_ == 1) {
                            banner.arg1_ = 1;
                            banner.arg2_ = 1;
                            banner.text_ = LT("全滅しました…");
                        } else if (battleResult_ == 2) {
                            banner.arg1_ = 0;
                            banner.text_ = LT("撤退しました");
                        } else if (battleResult_ == 3) {
                            banner.arg1_ = 1;
                            banner.arg2_ = 1;
                            banner.text_ = LT("護衛失敗しました…");
                        } else if (battleResult_ == 4) {
                            banner.arg1_ = 1;
                            banner.arg2_ = 1;
                            banner.text_ = LT("時間切れ…");
                        }
                        // Arena battles set arg2_ to 0 on the banner.
                        if (apdat_.battleArenaTeam_ != null) {
                            banner.arg2_ = 0;
                        }
                        Push(banner);
                    }
                }
                // The result script runs one step before the wait ends: step 29 for result 0, or
                // step 1 for results 1 to 4, alongside the banner.
                if (battleResultFrame_ == resultWait - 1) {
                    game.field.FieldGroup enemyGroup = groups_[1];
                    int[][] resultScript = null;
                    if (enemyGroup.battleScriptQuest_ != null) {
                        if (battleResult_ == 0) {
                            resultScript = enemyGroup.battleScriptQuest_.data_.bossWinScript_;
                        } else {
                            resultScript = enemyGroup.battleScriptQuest_.data_.bossLoseScript_;
                        }
                    } else if (enemyGroup.battleScriptEvent_ != null) {
                        if (battleResult_ == 0) {
                            resultScript = enemyGroup.battleScriptEvent_.winScript_;
                        } else {
                            resultScript = enemyGroup.battleScriptEvent_.loseScript_;
                        }
                    }
                    if (resultScript != null && resultScript.Length > 0) {
                        game.field.FieldUnit mainUnit = enemyGroup.GetMainUnit();
                        string mainUnitName = null;
                        if (mainUnit != null) {
                            // The main enemy's creature id plus 1000 is stored in save slot 6, and
                            // its long name is passed to the script.
                            apdat_.save_.ints[6] = (SecureInt)(1000 + mainUnit.fighter_.creature_.id_);
                            mainUnitName = mainUnit.fighter_.GetNameLong();
                        }
                        apdat_.ExecuteScript(resultScript, false, mainUnitName, null, 0);
                    }
                }
                // Setting battleResultFrame_ to 100 ends DynamicRender's victory banner, which
                // draws only below 100.
                if (battleResultFrame_ >= resultWait) {
                    battleResultFrame_ = 100;
                    { // every result has its result screen, which hands back to the field (or the arena's game form)
                        game.field.FieldGroup allyGroup = groups_[0];
                        game.field.FieldGroup enemyGroup = groups_[1];
                        kairo.unity.form.FormBase returnForm = null;
                        if (apdat_.battleArenaTeam_ != null) {
                            returnForm = apdat_.frmGame_;
                            apdat_.battleArenaResult_ = battleResult_ == 0 ? 1 : 0;
                        } else {
                            returnForm = apdat_.frmField_;
                            apdat_.frmField_.returnFromBattle_ = true;
                        }
                        game.field.Field battleField = apdat_.field_;
                        // The offscreens are disposed and nulled before the result form is built;
                        // DynamicRender returns false while either is null.
                        if (offEnemy_ != null) {
                            offEnemy_.Dispose();
                        }
                        offEnemy_ = null;
                        if (offLeft_ != null) {
                            offLeft_.Dispose();
                        }
                        offLeft_ = null;
                        // Results 0 to 2 start the result form with the same mode number, 3 with
                        // mode 5 and 4 with mode 6.
                        ResultForm resultForm = new ResultForm();
                        if (battleResult_ == 0) {
                            resultForm.Start(returnForm, 0, battleField.data_, battleField.stage_, battleField.quest_);
                        }
                        if (battleResult_ == 1) {
                            resultForm.Start(returnForm, 1, battleField.data_, battleField.stage_, battleField.quest_);
                        }
                        if (battleResult_ == 2) {
                            resultForm.Start(returnForm, 2, battleField.data_, battleField.stage_, battleField.quest_);
                        }
                        if (battleResult_ == 3) {
                            resultForm.Start(returnForm, 5, battleField.data_, battleField.stage_, battleField.quest_);
                        }
                        if (battleResult_ == 4) {
                            resultForm.Start(returnForm, 6, battleField.data_, battleField.stage_, battleField.quest_);
                        }
                        data.Character[] team = apdat_.battleTeam_;
                        int memberCount;
                        // Challenge stages list two team members and others three. Only members
                        // with state_ 2 are added: as their unit with its acquired exp when an
                        // ally unit has that pilot, otherwise as a pilot with 0.
                        if (battleField.stage_.IsChallenge()) {
                            memberCount = 2;
                        } else {
                            memberCount = 3;
                        }
                        for (int m = 0; m < memberCount; m++) {
                            if (team[m] == null || team[m].state_ != 2) {
                                continue;
                            }
                            game.field.FieldUnit memberUnit = null;
                            // If several units match, the last one in unitList_ is kept.
                            for (int i = 0; i < allyGroup.unitList_.Size(); i++) {
                                game.field.FieldUnit unit = (game.field.FieldUnit)allyGroup.unitList_.ElementAt(i);
                                if (team[m] == unit.fighter_.pilot_) {
                                    memberUnit = unit;
                                }
                            }
                            if (memberUnit != null) {
                                resultForm.AddUnit(memberUnit, memberUnit.acquireExp_);
                            } else {
                                resultForm.AddPilot(team[m], 0);
                            }
                        }
                        // On a win, the enemy group's experience and drops are added, and type 10
                        // drops have their item flagged with isCollectRandomQuest_. A bonus item
                        // is then taken from the quest script, or failing that the event script.
                        if (battleResult_ == 0) {
                            resultForm.SetExp(enemyGroup.dropExp_);
                            for (int i = 0; i < enemyGroup.dropItems_.Size(); i++) {
                                game.DataPack dropPack = (game.DataPack)enemyGroup.dropItems_.ElementAt(i);
                                resultForm.AddItem(dropPack);
                                if (dropPack.type_ == 10) {
                                    dropPack.GetItemData(true).isCollectRandomQuest_ = true;
                                }
                            }
                            int bonusItem = -1;
                            int bonusCount = 0;
                            if (enemyGroup.battleScriptQuest_ != null && enemyGroup.battleScriptQuest_.data_.dropItem_ != -1) {
                                bonusItem = enemyGroup.battleScriptQuest_.data_.dropItem_;
                                bonusCount = enemyGroup.battleScriptQuest_.data_.dropItemNum_;
                            } else if (enemyGroup.battleScriptEvent_ != null && enemyGroup.battleScriptEvent_.item_ != -1) {
                                bonusItem = enemyGroup.battleScriptEvent_.item_;
                                bonusCount = enemyGroup.battleScriptEvent_.itemNum_;
                            }
                            // keepCount leaves room for the bonus drops within four: a bonus count
                            // of 1 keeps the top 3 drops, and a count of 5 keeps none.
                            int keepCount = 4 - bonusCount;
                            if (keepCount <= 0) {
                                keepCount = 0;
                            }
                            java.util.Vector items = resultForm.items_;
                            // Each position is swapped with a random one, so packs of equal rank
                            // end in random order after the sort.
                            for (int i = 0; i < items.Size(); i++) {
                                main.Util.ArrayChange(items, i, main.Util.Random(items.Size()));
                            }
                            // Type 0 packs rank 1000, type 10 packs use the item's rank, and
                            // others stay 0.
                            int[] ranks = new int[items.Size()];
                            for (int i = 0; i < items.Size(); i++) {
                                game.DataPack itemPack = (game.DataPack)items.ElementAt(i);
                                if (itemPack.type_ == 0) {
                                    ranks[i] = 1000;
                                } else if (itemPack.type_ == 10) {
                                    ranks[i] = itemPack.GetItem().GetRank();
                                }
                            }
                            // A bubble sort moves higher ranks to the front, swapping packs and
                            // ranks together. It swaps only on a strict difference, so the
                            // shuffled order of equal ranks is kept.
                            for (int i = 0; i < items.Size() - 1; i++) {
                                for (int j = items.Size() - 1; j > i; j--) {
                                    if (ranks[j - 1] < ranks[j]) {
                                        main.Util.ArrayChange(items, j - 1, j);
                                        main.Util.ArrayChange(ranks, j - 1, j);
                                    }
                                }
                            }
                            // Only when there is a bonus item is the list trimmed from the end,
                            // dropping the lowest ranks, before the bonus packs are appended.
                            if (bonusItem != -1) {
                                while (items.Size() > keepCount) {
                                    items.RemoveElementAt(items.Size() - 1);
                                }
                                for (int i = 0; i < bonusCount; i++) {
                                    game.DataPack bonusPack = apdat_.UnpackElements(bonusItem, 0, field_.stage_.GetAttribute());
                                    resultForm.AddItem(bonusPack, true);
                                }
                            }
                        }
                        // Pushing the result form ends this step with Push's return value.
                        return Push(resultForm);
                    }
                }
            }
            return result;
        }
    }
}
