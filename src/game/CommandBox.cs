/*
 * Runs the single command box shared by the field and battle screens. Each Update first advances
 * the display script and the card removal animations, and only then reads keys, and only when
 * input is enabled, the box is active and visible, and both script queues are empty. Sequential
 * steps run one at a time against a shared frame counter; parallel steps each carry their own
 * counter and run side by side. The hand itself lives in AppData.cards_, so new cards and removed
 * cards change shared data. Draw records where the box was drawn, and AddTouch and DrawDelay place
 * the command buttons from that position, so Draw should run first in a frame.
 */
namespace game
{
    /// <summary>
    /// コマンドボックス: the window along the bottom of the field and battle screens. It shows
    /// messages and the hand of cards (AppData.cards_), takes the player's card choice, and runs
    /// its own queue of display steps (AddScript...) one after another; steps queued while the
    /// parallel mode is on all run at the same time.
    /// Modes: -1 hidden, 2 choosing a card, 3 cards shown, 4 messages, 5 choosing a target
    /// (targetTable_), 6 moving for a field skill (skill_, item_, skillUnit_).
    /// </summary>
    public class CommandBox
    {
        public const int MODE_INVALID = -1;
        public const int MODE_COMMAND = 2;
        public const int MODE_CARD = 3;
        public const int MODE_MESSAGE = 4;
        public const int MODE_TARGET = 5;
        public const int MODE_SKILL_MOVE = 6;

        /// <summary> 場面: フィールド </summary>
        public const int SCENE_FIELD = 0;
        /// <summary> 場面: 戦闘 </summary>
        public const int SCENE_BATTLE = 1;

        /// <summary> カードを選んだときのコマンド（フィールド・戦闘） </summary>
        public const int COMMAND_FIELD_CARD = 0;
        public const int COMMAND_BATTLE_CARD = 6;
        // The commands beside the cards, by scene: the field's skills (3) and items (8), the
        // battle's wait (7) and items (8). They follow the cards in the selection.
        private static readonly int[][] COMMANDS = { new int[] { 3, 8 }, new int[] { 7, 8 } };
        /// <summary>
        /// Command buttons sit at x 194 in the box and are stacked downward: button 0 is at y 5 and
        /// button 1 at y 31 (5 + 22 + 4).
        /// </summary>
        public const int BUTTON_X = 194;
        public const int BUTTON_W = 42;
        public const int BUTTON_H = 22;

        /// <summary> タッチの値の種類（上位16ビット）。下位はカードの番号 </summary>
        public const int TOUCH_TYPE = 0x30000;
        /// <summary> カードのタッチ領域のID </summary>
        public const int TOUCH_ID = 60;

        /// <summary> キー（surface.GameView の矢印と決定） </summary>
        public const int KEY_LEFT = 0x10000;
        public const int KEY_RIGHT = 0x40000;
        public const int KEY_UP = 0x20000;
        public const int KEY_DOWN = 0x80000;
        public const int KEY_SELECT = 0x100000;

        /// <summary> 高さ </summary>
        public const int HEIGHT = 60;
        /// <summary> 手札の数 </summary>
        public const int CARD_NUM = 5;
        /// <summary> カードの間隔と左上 </summary>
        public const int CARD_PITCH = Card.WIDTH + 4;
        public const int CARD_X = 8;
        public const int CARD_Y = 5;
        /// <summary> 残すメッセージの行数 </summary>
        public const int MESSAGE_LINES = 3;
        /// <summary> 読み終わり待ちの長さ（キーを押さなくても進む） </summary>
        public const int MESSAGE_WAIT_DEFAULT = 60;
        /// <summary> カードが消える演出のフレーム数 </summary>
        public const int CARD_REMOVE_FRAMES = 8;

        // Script steps: {id, int args...} with an optional object.
        private const int SCR_WAIT = 0;
        private const int SCR_MESSAGE = 1;
        private const int SCR_MESSAGE_WAIT = 2;
        private const int SCR_MESSAGE_PUSH = 3;
        private const int SCR_CLEAR_MESSAGE = 4;
        private const int SCR_MODE = 5;
        private const int SCR_ACTIVE = 6;
        private const int SCR_VISIBLE = 7;
        private const int SCR_CARD_OPEN = 8;
        private const int SCR_CARD_RESET = 9;
        private const int SCR_CARD_SELECT = 10;
        private const int SCR_CARD_REPAINT = 11;

        /// <summary>
        /// Created on first GetInstance and shared by every caller afterward.
        /// </summary>
        private static CommandBox instance_;

        /// <summary> 場面 </summary>
        public int scene_;
        /// <summary> モード </summary>
        public int mode_ = MODE_MESSAGE;
        /// <summary> 選んでいるカード（-1 はなし） </summary>
        public int cardSelect_ = -1;
        /// <summary> 対象を選ぶ表 </summary>
        public field.BattleTarget[][] targetTable_;
        /// <summary> 選んでいる対象 {x, y} </summary>
        public int[] targetSelect_ = new int[2];
        /// <summary> 対象が決まったか </summary>
        public bool targetDecide_;
        /// <summary> フィールドで使うスキルとアイテムと使うユニット </summary>
        public data.SkillData skill_;
        public data.ItemData item_;
        public field.FieldUnit skillUnit_;

        /// <summary>
        /// Keys and touches are taken only while this is true. Entering the command mode turns it
        /// on, and SetMode never turns it off.
        /// </summary>
        private bool active_;
        private bool visible_ = true;
        /// <summary>
        /// Decides which queue AddScript puts new steps into.
        /// </summary>
        private bool parallel_;
        /// <summary> 順に実行するステップ（object[]{int[], object}） </summary>
        private java.util.Vector script_ = new java.util.Vector();
        /// <summary> 同時に実行するステップ（object[]{int[], object, 経過}） </summary>
        private java.util.Vector parallelScript_ = new java.util.Vector();
        /// <summary> 今のステップの経過フレーム </summary>
        private int scriptFrame_;
        /// <summary> 表示中のメッセージ </summary>
        private java.util.Vector messages_ = new java.util.Vector();
        // Where the box was last drawn (the command buttons are placed from it).
        private int drawY_;

        public static CommandBox GetInstance()
        {
            if (instance_ == null)
                instance_ = new CommandBox();
            return instance_;
        }

        /// <summary>
        /// カードを1枚作る {種類, 値}
        /// </summary>
        public static int[] MakeCard()
        {
            // The value is one more than Random(VALUEMAX), so a zero from Random gives a card of
            // value 1.
            return new int[] { main.Util.Random(Card.TYPE_END), 1 + main.Util.Random(Card.VALUEMAX) };
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        /// <param name="scene">場面</param>
        public void Init(int scene)
        {
            // Resets the mode, the selection, both queues and the messages, but keeps the hand and
            // only lays it out again.
            scene_ = scene;
            mode_ = MODE_MESSAGE;
            active_ = false;
            visible_ = true;
            parallel_ = false;
            cardSelect_ = -1;
            targetTable_ = null;
            targetDecide_ = false;
            skill_ = null;
            item_ = null;
            skillUnit_ = null;
            script_.RemoveAllElements();
            parallelScript_.RemoveAllElements();
            scriptFrame_ = 0;
            messages_.RemoveAllElements();
            LayoutCards();
        }

        private java.util.Vector GetCards()
        {
            return main.AppData.GetInstance().cards_;
        }

        /// <summary>
        /// カードを箱の中に並べる
        /// </summary>
        private void LayoutCards()
        {
            // The hand can be null in AppData, and then there is nothing to place.
            java.util.Vector cards = GetCards();
            if (cards == null)
                return;
            for (int i = 0; i < cards.Size(); i++)
            {
                Card card = (Card)cards.ElementAt(i);
                // For example, card 2 goes to x = 8 + 2 × (Card.WIDTH + 4), with all cards on the
                // same row.
                card.x_ = CARD_X + i * CARD_PITCH;
                card.y_ = CARD_Y;
            }
        }

        #region 状態
        public void SetMode(int mode)
        {
            SetMode(mode, false);
        }

        /// <param name="keepMessage">メッセージを残すか（false ならメッセージモード以外で消す）</param>
        public void SetMode(int mode, bool keepMessage)
        {
            mode_ = mode;
            // The command mode is the one the player picks a card or command in.
            if (mode == MODE_COMMAND)
                active_ = true;
            // Only a switch into the target mode keeps the target table, so set targetTable_ after
            // the mode change, not before it.
            if (mode != MODE_TARGET)
            {
                targetTable_ = null;
                targetDecide_ = false;
            }
            if (!keepMessage && mode != MODE_MESSAGE)
                messages_.RemoveAllElements();
            // An existing selection is kept. Only an unset one moves to the first card, and only
            // when the hand is not empty.
            if (mode == MODE_COMMAND && cardSelect_ == -1 && GetCards() != null && GetCards().Size() > 0)
                cardSelect_ = 0;
        }

        public void SetActive(bool active)
        {
            active_ = active;
        }

        public bool IsActive()
        {
            return active_;
        }

        // The command mode and the card mode (the cards after a move is called off) both pick
        // a card or a command.
        public bool IsCardMode()
        {
            return mode_ == MODE_COMMAND || mode_ == MODE_CARD;
        }

        public void SetVisible(bool visible)
        {
            visible_ = visible;
        }

        public bool IsVisible()
        {
            // Mode -1 hides the box even when visible_ is true.
            return visible_ && mode_ != MODE_INVALID;
        }

        /// <summary>
        /// これから足すステップを同時に実行するか
        /// </summary>
        public void SetParallelScriptMode(bool parallel)
        {
            parallel_ = parallel;
        }

        public void ClearMessage()
        {
            messages_.RemoveAllElements();
        }

        /// <summary>
        /// 選んでいる対象
        /// </summary>
        public field.BattleTarget GetSelectTarget()
        {
            // Returns null when there is no table, or when the selection is past the last row or
            // past the end of its row.
            if (targetTable_ == null || targetSelect_[1] >= targetTable_.Length
                || targetSelect_[0] >= targetTable_[targetSelect_[1]].Length)
                return null;
            return targetTable_[targetSelect_[1]][targetSelect_[0]];
        }

        /// <summary>
        /// ソフトキーのラベル: no left label while a card can be chosen with the box
        /// </summary>
        public int[] GetSoftLabel(int left, int right)
        {
            // A 0 takes the place of the left label.
            if (active_ && IsCardMode() && cardSelect_ != -1)
                return new int[] { 0, right };
            return new int[] { left, right };
        }
        #endregion

        #region スクリプト
        /// <summary>
        /// Parallel entries carry a one-element int array as their own frame counter, which
        /// UpdateScript changes in place. Sequential entries share scriptFrame_ instead.
        /// </summary>
        private void AddScript(int[] step, object arg)
        {
            if (parallel_)
                parallelScript_.AddElement(new object[] { step, arg, new int[1] });
            else
                script_.AddElement(new object[] { step, arg });
        }

        public void AddScriptWait(int frame)
        {
            AddScript(new int[] { SCR_WAIT, frame }, null);
        }

        public void AddScriptMessage(string text)
        {
            AddScriptMessage(text, 0);
        }

        /// <param name="option">メッセージの表示オプション</param>
        public void AddScriptMessage(string text, int option)
        {
            AddScript(new int[] { SCR_MESSAGE, option }, text);
        }

        /// <summary>
        /// 読み終わるまで待つ（キーか MESSAGE_WAIT_DEFAULT フレーム）
        /// </summary>
        public void AddScriptMessageWait()
        {
            // -1 selects the default wait, which also ends on the select key.
            AddScriptMessageWait(-1);
        }

        public void AddScriptMessageWait(int frame)
        {
            AddScript(new int[] { SCR_MESSAGE_WAIT, frame }, null);
        }

        /// <summary>
        /// メッセージを送る（表示中のものを消す）
        /// </summary>
        public void AddScriptMessagePush()
        {
            AddScript(new int[] { SCR_MESSAGE_PUSH }, null);
        }

        public void AddScriptClearMessage()
        {
            AddScript(new int[] { SCR_CLEAR_MESSAGE }, null);
        }

        public void AddScriptMode(int mode)
        {
            AddScriptMode(mode, false);
        }

        public void AddScriptMode(int mode, bool keepMessage)
        {
            // Step arguments are ints, so the flag is stored as 1 or 0 and read back by comparing
            // with 1.
            AddScript(new int[] { SCR_MODE, mode, keepMessage ? 1 : 0 }, null);
        }

        public void AddScriptActive(bool active)
        {
            AddScript(new int[] { SCR_ACTIVE, active ? 1 : 0 }, null);
        }

        public void AddScriptVisible(bool visible)
        {
            AddScript(new int[] { SCR_VISIBLE, visible ? 1 : 0 }, null);
        }

        /// <summary>
        /// カードを開く
        /// </summary>
        /// <param name="speed">1フレームに進む open_ の 10 倍</param>
        /// <param name="delay">始まるまでのフレーム</param>
        public void AddScriptCardOpen(Card card, int speed, int delay)
        {
            // The step holds {id, speed, delay}, with the card as its object.
            AddScript(new int[] { SCR_CARD_OPEN, speed, delay }, card);
        }

        /// <summary>
        /// 手札を全部新しくする
        /// </summary>
        public void AddScriptCardReset()
        {
            AddScript(new int[] { SCR_CARD_RESET }, null);
        }

        public void AddScriptCardSelect(int index)
        {
            AddScript(new int[] { SCR_CARD_SELECT, index }, null);
        }

        /// <summary>
        /// カードの種類を塗り替える
        /// </summary>
        public void AddScriptCardRepaint(int type, Card card)
        {
            AddScript(new int[] { SCR_CARD_REPAINT, type }, card);
        }

        public bool IsEmptyScript()
        {
            return script_.Size() == 0 && parallelScript_.Size() == 0;
        }

        /// <summary>
        /// 先頭のステップの種類（なければ -1）
        /// </summary>
        public int GetFirstScriptId()
        {
            // The sequential queue is checked first. A parallel step's ID is reported only when no
            // sequential step is waiting.
            if (script_.Size() > 0)
                return ((int[])((object[])script_.FirstElement())[0])[0];
            if (parallelScript_.Size() > 0)
                return ((int[])((object[])parallelScript_.FirstElement())[0])[0];
            return -1;
        }

        /// <summary>
        /// 1ステップを frame フレーム目として進める
        /// </summary>
        /// <returns>終わったか</returns>
        private bool ExecuteStep(int[] step, object arg, int frame)
        {
            kairo.unity.ui.Canvas canvas = kairo.unity.ui.Canvas.GetInstance();
            // A step that returns true on frame 0 takes no frame, and the next sequential step
            // runs in the same update.
            switch (step[0])
            {
                case SCR_WAIT:
                    // Frame counts start at 0. A wait of 3 holds through frames 0 to 2 and ends on
                    // frame 3, and a wait of 0 ends at once.
                    return frame >= step[1];
                case SCR_MESSAGE:
                    messages_.AddElement((string)arg);
                    // Only the last three lines are kept, so a fourth message pushes out the
                    // oldest one.
                    while (messages_.Size() > MESSAGE_LINES)
                        messages_.RemoveElementAt(0);
                    return true;
                case SCR_MESSAGE_WAIT:
                    if (step[1] >= 0)
                        return frame >= step[1];
                    // The key is ignored on frame 0, so a press in the frame where the wait starts
                    // can't end it.
                    return frame >= MESSAGE_WAIT_DEFAULT || frame > 0 && canvas.CheckKeyPulse(KEY_SELECT);
                case SCR_MESSAGE_PUSH:
                // Both steps empty the lines here.
                case SCR_CLEAR_MESSAGE:
                    messages_.RemoveAllElements();
                    return true;
                case SCR_MODE:
                    SetMode(step[1], step[2] == 1);
                    return true;
                case SCR_ACTIVE:
                    active_ = step[1] == 1;
                    return true;
                case SCR_VISIBLE:
                    visible_ = step[1] == 1;
                    return true;
                case SCR_CARD_OPEN:
                {
                    Card card = (Card)arg;
                    // Until the delay is reached the card is left untouched and the step does not
                    // finish.
                    if (frame < step[2])
                        return false;
                    if (frame == step[2])
                        card.open_ = 0;
                    // open_ grows by speed / 10 per frame, held to at least 1 and capped at 100.
                    // With speed 100 and delay 4, the card shows 10 at frame 4 and reaches 100 at
                    // frame 13.
                    card.open_ = main.AppData.ClampMax(card.open_ + main.AppData.ClampMin(step[1] / 10, 1), 100);
                    return card.open_ >= 100;
                }
                case SCR_CARD_RESET:
                {
                    java.util.Vector cards = GetCards();
                    // The whole hand is replaced by five new closed cards, and the selection is
                    // cleared.
                    cards.RemoveAllElements();
                    for (int i = 0; i < CARD_NUM; i++)
                    {
                        int[] made = MakeCard();
                        Card card = new Card(made[0], made[1]);
                        card.open_ = 0;
                        cards.AddElement(card);
                    }
                    LayoutCards();
                    cardSelect_ = -1;
                    bool wasParallel = parallel_;
                    // The open steps go to the parallel queue and are staggered by 2 frames, so
                    // card i starts at frame 2i. They first run on the next update, because the
                    // parallel queue has already been walked this frame. The caller's parallel
                    // setting is restored afterward.
                    parallel_ = true;
                    for (int i = 0; i < cards.Size(); i++)
                        AddScriptCardOpen((Card)cards.ElementAt(i), 100, i * 2);
                    parallel_ = wasParallel;
                    return true;
                }
                case SCR_CARD_SELECT:
                    // The index is stored without a range check.
                    cardSelect_ = step[1];
                    return true;
                case SCR_CARD_REPAINT:
                {
                    Card card = (Card)arg;
                    // A null card does nothing. Otherwise the card gets its new type, closes, and
                    // opens again in parallel.
                    if (card != null)
                    {
                        card.type_ = step[1];
                        card.open_ = 0;
                        bool wasParallel = parallel_;
                        parallel_ = true;
                        AddScriptCardOpen(card, 100, 0);
                        parallel_ = wasParallel;
                    }
                    return true;
                }
            }
            // Unknown step IDs finish at once.
            return true;
        }

        private void UpdateScript()
        {
            // Walks backward so that removing a finished entry doesn't skip the one after it. A
            // counter goes up only while its step is unfinished.
            for (int i = parallelScript_.Size() - 1; i >= 0; i--)
            {
                object[] entry = (object[])parallelScript_.ElementAt(i);
                int[] count = (int[])entry[2];
                if (ExecuteStep((int[])entry[0], entry[1], count[0]))
                    parallelScript_.RemoveElement(entry);
                else
                    count[0]++;
            }
            // Finished steps hand over to the next one in the same frame.
            while (script_.Size() > 0)
            {
                object[] entry = (object[])script_.FirstElement();
                if (!ExecuteStep((int[])entry[0], entry[1], scriptFrame_))
                {
                    scriptFrame_++;
                    break;
                }
                script_.RemoveElementAt(0);
                // Each new sequential step starts counting from frame 0.
                scriptFrame_ = 0;
            }
        }
        #endregion

        #region カード
        /// <summary>
        /// カードを使う: the card leaves the hand (with the removal animation when animate) and
        /// a new one is drawn in its place.
        /// </summary>
        public void CardUse(Card card, bool animate)
        {
            java.util.Vector cards = GetCards();
            int index = cards.IndexOf(card);
            // A card that is not in the hand is ignored.
            if (index == -1)
                return;
            int[] made = MakeCard();
            Card next = new Card(made[0], made[1]);
            next.open_ = 0;
            if (animate)
            {
                // With animation, the used card stays until UpdateCards removes it after
                // CARD_REMOVE_FRAMES frames. The new card is appended at the end of the hand, and
                // its opening is delayed by the same number of frames.
                card.removeFrame_ = 0;
                cards.AddElement(next);
            }
            else
            {
                // Without animation, the new card takes the used card's slot directly.
                cards.SetElementAt(next, index);
            }
            if (cardSelect_ >= cards.Size())
                cardSelect_ = cards.Size() - 1;
            LayoutCards();
            bool wasParallel = parallel_;
            parallel_ = true;
            AddScriptCardOpen(next, 100, animate ? CARD_REMOVE_FRAMES : 0);
            parallel_ = wasParallel;
        }

        private void UpdateCards()
        {
            java.util.Vector cards = GetCards();
            if (cards == null)
                return;
            bool removed = false;
            for (int i = cards.Size() - 1; i >= 0; i--)
            {
                Card card = (Card)cards.ElementAt(i);
                // removeFrame_ -1 marks a card that is not being removed.
                if (card.removeFrame_ == -1)
                    continue;
                // The loop walks backward so that removing a card doesn't shift the cards still to
                // be checked.
                if (++card.removeFrame_ >= CARD_REMOVE_FRAMES)
                {
                    cards.RemoveElementAt(i);
                    removed = true;
                }
            }
            if (removed)
            {
                LayoutCards();
                // Keeps the selection inside the shorter hand. An empty hand leaves it at -1.
                if (cardSelect_ >= cards.Size())
                    cardSelect_ = cards.Size() - 1;
            }
        }
        #endregion

        #region Update メソッド
        /// <summary>
        /// 1フレーム進める
        /// </summary>
        /// <param name="enable">入力を受け付けるか</param>
        /// <returns>決めたコマンド {コマンド, カードの番号}（なければ null）</returns>
        public int[] Update(bool enable)
        {
            // The script and the card animations advance on every call, even when input is off.
            UpdateScript();
            UpdateCards();
            // Input waits until both queues are empty, so key presses during messages or card
            // openings are ignored.
            if (!enable || !active_ || !IsVisible() || !IsEmptyScript())
                return null;

            kairo.unity.ui.Canvas canvas = kairo.unity.ui.Canvas.GetInstance();
            if (IsCardMode())
            {
                // num is always at least 2, because both scenes have two commands, so the modulo
                // below never divides by zero.
                int num = GetSelectNum();
                if (canvas.CheckKeyRepeat(KEY_LEFT))
                    cardSelect_ = (cardSelect_ + num - 1) % num;
                if (canvas.CheckKeyRepeat(KEY_RIGHT))
                    cardSelect_ = (cardSelect_ + 1) % num;
                if (cardSelect_ != -1 && canvas.CheckKeyPulse(KEY_SELECT))
                    return MakeCardCommand(cardSelect_);
            }
            else if (mode_ == MODE_TARGET && targetTable_ != null && targetTable_.Length > 0)
            {
                // Target movement is clamped and does not wrap.
                if (canvas.CheckKeyRepeat(KEY_LEFT))
                    targetSelect_[0] = main.AppData.ClampMin(targetSelect_[0] - 1, 0);
                if (canvas.CheckKeyRepeat(KEY_RIGHT))
                    targetSelect_[0] = main.AppData.ClampMax(targetSelect_[0] + 1, targetTable_[targetSelect_[1]].Length - 1);
                if (canvas.CheckKeyRepeat(KEY_UP))
                    targetSelect_[1] = main.AppData.ClampMin(targetSelect_[1] - 1, 0);
                if (canvas.CheckKeyRepeat(KEY_DOWN))
                    targetSelect_[1] = main.AppData.ClampMax(targetSelect_[1] + 1, targetTable_.Length - 1);
                // After a row change the column is pulled into the new row. For example, from
                // column 2 into a row of one target it becomes 0.
                targetSelect_[0] = main.AppData.ClampMax(targetSelect_[0], targetTable_[targetSelect_[1]].Length - 1);
                field.BattleTarget target = GetSelectTarget();
                // Only the decision flag is set. A disabled target can be highlighted but not
                // chosen.
                if (canvas.CheckKeyPulse(KEY_SELECT) && target != null && target.IsEnable())
                    targetDecide_ = true;
            }
            return null;
        }

        private int[] MakeCardCommand(int index)
        {
            // scene_ must be 0 or 1, because it indexes COMMANDS.
            int cards = GetCards() == null ? 0 : GetCards().Size();
            if (index >= cards)
                return new int[] { COMMANDS[scene_][index - cards], 0 };
            // A card gives {6, index} in battle and {0, index} on the field.
            return new int[] { scene_ == SCENE_BATTLE ? COMMAND_BATTLE_CARD : COMMAND_FIELD_CARD, index };
        }

        // The cards and the commands after them.
        private int GetSelectNum()
        {
            return (GetCards() == null ? 0 : GetCards().Size()) + COMMANDS[scene_].Length;
        }

        // The area of command button i (x, y from the box's top left).
        private static int[] GetButtonRect(int i)
        {
            return new int[] { BUTTON_X, CARD_Y + i * (BUTTON_H + 4), BUTTON_W, BUTTON_H };
        }
        #endregion

        #region タッチ
        /// <summary>
        /// カードのタッチ領域を登録する（カードを最後に描いた位置を x, y だけずらして）
        /// </summary>
        public void AddTouch(kairo.unity.ui.Graphics g, int x, int y)
        {
            // Touch areas are added only while a card or command can be picked.
            if (!active_ || !IsVisible() || !IsCardMode())
                return;
            java.util.Vector cards = GetCards();
            for (int i = 0; cards != null && i < cards.Size(); i++)
            {
                Card card = (Card)cards.ElementAt(i);
                // Each card's area is placed at where it was last painted, plus the offset. Its
                // value is TOUCH_TYPE with the card index in the low bits, so card 2 gives
                // 0x30002.
                surface.GameView.AddTouch(g, TOUCH_ID, x + card.paintX_, y + card.paintY_, Card.WIDTH, Card.HEIGHT, TOUCH_TYPE | i);
            }
            int num = cards == null ? 0 : cards.Size();
            for (int i = 0; i < COMMANDS[scene_].Length; i++)
            {
                int[] r = GetButtonRect(i);
                // Buttons follow the cards in numbering, and they use drawY_, so Draw must have
                // run first for the current position.
                surface.GameView.AddTouch(g, TOUCH_ID, x + r[0], y + drawY_ + r[1], r[2], r[3], TOUCH_TYPE | (num + i));
            }
        }

        /// <summary>
        /// タッチの値（箱の種類でなければ int.MinValue）: 1 for the chosen card
        /// </summary>
        public int GetTouchValue(int type, int index)
        {
            // The upper bits are masked out and compared with TOUCH_TYPE. For 0x30002 the result
            // is 1 only when card 2 is selected.
            if ((int)(type & 0xFFFF0000L) != TOUCH_TYPE)
                return int.MinValue;
            return (type & 0xFFFF) == cardSelect_ ? 1 : 0;
        }

        /// <summary>
        /// タッチされた: the card is chosen; the select key the tap also clicks decides it
        /// </summary>
        /// <returns>箱が受け取ったか</returns>
        public bool SetTouchValue(int type, int value)
        {
            if ((int)(type & 0xFFFF0000L) != TOUCH_TYPE)
                return false;
            int index = type & 0xFFFF;
            // Touches outside the card modes, or past the last command, are still reported as
            // taken but change nothing.
            if (!IsCardMode() || index >= GetSelectNum())
                return true;
            cardSelect_ = index;
            return true;
        }

        /// <summary>
        /// タッチイベント（箱は止めずに通す）
        /// </summary>
        public bool OnTouchEvent(kairo.unity.surface.TouchEvent e)
        {
            // Always passes the event on.
            return true;
        }
        #endregion

        #region Draw メソッド
        public void Draw(kairo.unity.ui.Graphics g, int x, int y)
        {
            Draw(g, x, y, true);
        }

        /// <summary>
        /// 描く
        /// </summary>
        /// <param name="enable">操作できる見た目にするか</param>
        public void Draw(kairo.unity.ui.Graphics g, int x, int y, bool enable)
        {
            if (!IsVisible())
                return;
            // Falls back to a width of 240 when there is no game view.
            int w = surface.GameView.GetInstance() == null ? 240 : surface.GameView.GetInstance().GetGameWidth();
            g.SetColor(16, 32, 64);
            g.FillRect(x, y, w, HEIGHT);
            g.SetColor(255, 255, 255);
            g.DrawRect(x, y, w - 1, HEIGHT - 1);
            // Messages take over the whole box. While any line is shown, or in the message mode,
            // the cards and buttons are not drawn and drawY_ is not updated.
            if (messages_.Size() > 0 || mode_ == MODE_MESSAGE)
            {
                for (int i = 0; i < messages_.Size(); i++)
                    g.DrawText((string)messages_.ElementAt(i), x + 6, y + 4 + i * 18, w - 12, 0);
                return;
            }
            java.util.Vector cards = GetCards();
            for (int i = 0; cards != null && i < cards.Size(); i++)
                ((Card)cards.ElementAt(i)).Draw(g, x, y);
            drawY_ = y;
            for (int i = 0; IsCardMode() && i < COMMANDS[scene_].Length; i++)
            {
                int[] r = GetButtonRect(i);
                g.SetColor(48, 80, 128);
                g.FillRect(x + r[0], y + r[1], r[2], r[3]);
                g.SetColor(255, 255, 255);
                // The label text is looked up by the command number, for example "cmdbox command
                // 3" for skills.
                g.DrawString(form.MyFormBase.LT("cmdbox command " + COMMANDS[scene_][i]), x + r[0] + r[2] / 2, y + r[1] + 5, 1);
            }
            if (!enable)
            {
                // Dims the whole box with black drawn in another render mode, then returns to the
                // default mode.
                g.SetRenderMode(1, 128);
                g.SetColor(0, 0, 0);
                g.FillRect(x, y, w, HEIGHT);
                g.SetRenderMode();
            }
        }

        /// <summary>
        /// ほかのものの上に描く部分: the frame of the chosen card
        /// </summary>
        public void DrawDelay(kairo.unity.ui.Graphics g)
        {
            // No frame is drawn while messages are showing or input is off.
            if (!IsVisible() || !active_ || !IsCardMode() || messages_.Size() > 0)
                return;
            java.util.Vector cards = GetCards();
            int num = cards == null ? 0 : cards.Size();
            g.SetColor(255, 255, 0);
            // Selections past the cards are command buttons, and the frame is placed from drawY_.
            if (cardSelect_ >= num && cardSelect_ < GetSelectNum())
            {
                int[] r = GetButtonRect(cardSelect_ - num);
                g.DrawRect(r[0] - 1, drawY_ + r[1] - 1, r[2] + 1, r[3] + 1);
                return;
            }
            if (cards == null || cardSelect_ < 0 || cardSelect_ >= num)
                return;
            Card card = (Card)cards.ElementAt(cardSelect_);
            // The frame is drawn one pixel outside the card's last painted position.
            g.DrawRect(card.paintX_ - 1, card.paintY_ - 1, Card.WIDTH + 1, Card.HEIGHT + 1);
        }
        #endregion
    }
}
