/*
 * Drives the hangar's lab and hall jobs end to end through the form stack. A SubForm confirm is
 * pushed, and frames run with periodic select presses until the stack is back to its depth. Finish
 * then moves the save's clock a day ahead and updates the hangar, which pushes a result form that
 * is run off the same way. Each job test asserts both what the confirm does at once (cost paid,
 * items used up, plane or part marked working) and the delayed result after Finish. The remaining
 * tests cover recruiting, the character command menu, plane list navigation, a touch tap,
 * composing, pupils and the login reward, all through the shared FormManager, Canvas and AppData
 * instances.
 */
using form;
using game;
using game.room;
using kairo.unity.ui;
using main;
using Xunit;

namespace Program.Tests
{
    // The lab and the hall: a confirm starts the work, the work runs its time, the finish gives
    // the result; and the other plane and crew jobs the screens run.
    public class LabTests
    {
        /// <summary>
        /// The key code this class passes to Canvas.KeyClick and Play.Key for select.
        /// </summary>
        private const int SELECT = 0x100000;

        private static AppData NewGame()
        {
            // Every test starts with 100000 extra money so that job costs and fees can be paid.
            AppData app = Play.NewGame();
            app.AddMoney(100000);
            return app;
        }

        // Pushes form and presses select on whatever is on top until the stack is back to where
        // it was.
        private static void Run(AppData app, kairo.unity.form.FormBase form)
        {
            // The depth is taken before the push, so the loop waits for the pushed form and
            // anything it opens to close.
            int depth = FormManager.GetInstance().GetFormsNum();
            app.Push(form);
            Run(depth);
        }

        private static void Run(int depth)
        {
            // Runs at most 400 frames, pressing select on every 20th frame (i = 19, 39, ...) to
            // answer whatever is on top. If forms are still open after 400 frames, the assert
            // below fails instead of the loop hanging.
            for (int i = 0; i < 400 && FormManager.GetInstance().GetFormsNum() > depth; i++)
            {
                FormManager.GetInstance().RunFrame();
                if (i % 20 == 19)
                {
                    Canvas.GetInstance().KeyClick(SELECT);
                }
            }
            Assert.Equal(depth, FormManager.GetInstance().GetFormsNum());
        }

        // The work runs out: the game clock moves on and the hangar shows the result.
        private static void Finish(AppData app, HangarFloor floor)
        {
            // Finish needs a job in progress with time left, which catches a confirm that started
            // nothing.
            Assert.NotEqual(LaboTask.TYPE_NONE, floor.laboTask_.type_);
            Assert.True(floor.laboTask_.GetRemainingTime() > 0);
            // Adds a day in milliseconds (24 × 3600000 = 86400000) to the save's clock, so every
            // job here has run out.
            app.save_.lngs[16] = app.save_.lngs[16] + 24 * 3600000L;
            int depth = FormManager.GetInstance().GetFormsNum();
            // The update must push a result form, so the stack grows; Run then answers it back
            // down to the same depth.
            app.hangar_.Update();
            Assert.True(FormManager.GetInstance().GetFormsNum() > depth);
            Run(depth);
            Assert.Equal(LaboTask.TYPE_NONE, floor.laboTask_.type_);
        }

        private static SubForm Confirm(int type, HangarFloor floor, int cost)
        {
            // value1_ carries the cost the confirm charges.
            SubForm confirm = new SubForm(type);
            confirm.floor_ = floor;
            confirm.value1_ = cost;
            return confirm;
        }

        [Fact]
        public void ImproveFitsTheNewPartsWhenTheWorkIsDone()
        {
            AppData app = NewGame();
            HangarFloor lab = app.hangar_.BuildFloor(HangarFloor.MODEL_WORKSHOP, null, true, 0);
            Airplane plane = new Airplane(app.airplaneData_[0]);
            app.AddAirplane(plane);
            Parts parts = new Parts(app.partsData_[20]);
            app.AddStockParts(parts);
            // The plane screen fits the part and keeps the old fitting (ary1_).
            java.util.Vector old = new java.util.Vector();
            // Both slots are null: before the part went in, the new plane had nothing fitted
            // there.
            old.AddElement(null);
            old.AddElement(null);
            // The part is fitted before the confirm, as the plane screen does.
            plane.Equip(parts, 0, 0);
            SubForm confirm = Confirm(SubForm.TYPE_IMPROVE_CONFIRM, lab, parts.GetImproveCost());
            confirm.airplane_ = plane;
            confirm.ary1_ = old;
            long money = app.save_.lngs[1];
            Run(app, confirm);

            // The improve cost is taken when the confirm runs, not when the work finishes.
            Assert.Equal(money - parts.GetImproveCost(), (long)app.save_.lngs[1]);
            Assert.True(plane.IsWorking());
            // While the work runs, the slot is empty and the part is out of stock. The same
            // instance returns to slot [0][0] only after Finish.
            Assert.Null(plane.parts_[0][0]);
            Assert.False(app.parts_.Contains(parts));
            Finish(app, lab);
            Assert.Same(parts, plane.parts_[0][0]);
            Assert.False(plane.IsWorking());
        }

        [Fact]
        public void ReinforcePutsTheMaterialInTheSlot()
        {
            AppData app = NewGame();
            HangarFloor lab = app.hangar_.BuildFloor(HangarFloor.MODEL_WORKSHOP, null, true, 0);
            Parts parts = new Parts(app.partsData_[20]);
            app.AddStockParts(parts);
            app.AddStockItem(200, 1);
            int material = app.GetItemIndex(200, 0);
            SubForm confirm = Confirm(SubForm.TYPE_REINFORCE_CONFIRM, lab, app.items_[material].GetReinforceCost());
            confirm.parts_ = parts;
            // The first row names the material by its item index, and the second is left empty
            // with -1; qlist2_ has no rows.
            confirm.qlist1_ = new int[][] { new int[] { material, 0, 0 }, new int[] { -1, 0, 0 } };
            confirm.qlist2_ = new int[0][];
            Run(app, confirm);

            // The material is used up at confirm time. It shows in the first reinforce slot, and
            // the power speck reads 5, only after Finish.
            Assert.Equal(0L, app.itemData_[200].GetStock());
            Assert.True(parts.IsWorking());
            Finish(app, lab);
            Assert.Equal(200, parts.reinforceSlot_[0].itemId_);
            Assert.Equal(5, parts.GetSpeck(Parts.SPECK_POWER));
        }

        [Fact]
        public void AnalysisYieldsTheItemItsDataNames()
        {
            AppData app = NewGame();
            HangarFloor hall = app.hangar_.BuildFloor(HangarFloor.MODEL_LABO, null, true, 0);
            app.AddStockItem(201, 1);
            SubForm confirm = Confirm(SubForm.TYPE_ANALYZE_CONFIRM, hall, 0);
            // Of the three slots only the first holds an item; -1 leaves the others empty.
            confirm.list1_ = new int[] { app.GetItemIndex(201, 0), -1, -1 };
            Run(app, confirm);

            Assert.Equal(0L, app.itemData_[201].GetStock());
            Finish(app, hall);
            // The finished analysis marks item 201 analysed and adds one of item 202 to stock.
            Assert.True(app.itemData_[201].analyzed_);
            Assert.Equal(1L, app.itemData_[202].GetStock());
        }

        [Fact]
        public void TechnologyRisesWithItsItems()
        {
            AppData app = NewGame();
            HangarFloor hall = app.hangar_.BuildFloor(HangarFloor.MODEL_LABO, null, true, 0);
            data.TechnologyData technology = app.technologyData_[0];
            int level = technology.level_;
            app.AddStockItem(202, 1);
            SubForm confirm = Confirm(SubForm.TYPE_LVUP_TECHNOLOGY_CONFIRM, hall, 0);
            confirm.object_ = technology;
            Run(app, confirm);

            // Item 202 is used up at confirm time, but the level rises only after Finish.
            Assert.Equal(0L, app.itemData_[202].GetStock());
            Assert.Equal(level, technology.level_);
            Finish(app, hall);
            Assert.Equal(level + 1, technology.level_);
        }

        [Fact]
        public void ADismissalWithNoMercenaryOffersAFreeRecruit()
        {
            AppData app = NewGame();
            data.Character member = app.characters_[9];
            data.Character mercenary = app.characters_[10];
            // Character 10 is made a mercenary so that the recruit list has someone to offer.
            mercenary.type_ = data.Character.TYPE_MERCENARY;
            app.Employ(member);
            app.Layoff(member);
            // After the layoff the free-mercenary flag stays clear, while recruitRun_ is set.
            Assert.False(app.Check(AppData.FLAG_FREE_MERCENARY));
            Assert.True(app.recruitRun_);

            // The main screen opens the recruit list; the mercenary is hired for no fee.
            Run(app, new SubForm(SubForm.TYPE_RECRUIT_LIST));
            Assert.True(app.members_.Contains(mercenary));
            // Hiring through the list clears recruitRun_ again.
            Assert.False(app.recruitRun_);
        }
        [Fact]
        public void TheRecruitListAnswersTheNoticeAndChargesTheFee()
        {
            AppData app = NewGame();
            app.recruitRun_ = true;
            // A notice for any job and level gathers both mercenaries; one for level 10 and over
            // the second alone, hired for the fee of its row.
            app.recruitRequire_ = new int[] { 0, 0 };
            SubForm any = new SubForm(SubForm.TYPE_RECRUIT_LIST);
            app.Push(any);
            // The list is built when it is pushed, so ary1_ can be read before any frame runs. It
            // is popped without a choice, so no one is hired.
            Assert.Equal(2, any.ary1_.Size());
            FormManager.GetInstance().Pop(any);
            app.recruitRequire_ = new int[] { 0, 1 };
            long money = app.save_.lngs[1];
            Run(app, new SubForm(SubForm.TYPE_RECRUIT_LIST));
            Assert.True(app.members_.Contains(app.characters_[41]));
            Assert.False(app.members_.Contains(app.characters_[40]));
            // The 1000 fee charged is that of character 41's row.
            Assert.Equal(money - 1000, (long)app.save_.lngs[1]);
        }

        [Fact]
        public void TheLeadersCommandMenuHasNoLayoff()
        {
            AppData app = NewGame();
            app.Employ(app.characters_[9]);
            // The leader's menu holds only 44, while a hired member's also holds 27, the layoff
            // entry missing from the leader's.
            foreach ((data.Character chara, int[] items) in new[] { (app.GetLeader(), new[] { 44 }), (app.characters_[9], new[] { 44, 27 }) })
            {
                SubForm menu = new SubForm(SubForm.TYPE_CHARA_COMMAND_MENU);
                menu.chara_ = chara;
                app.Push(menu);
                Assert.Equal(items, menu.list1_);
                FormManager.GetInstance().Pop(menu);
            }
        }

        [Fact]
        public void ThePlaneChosenInTheListOpensItsPage()
        {
            AppData app = NewGame();
            app.AddAirplane(new Airplane(app.airplaneData_[0]));
            app.AddAirplane(new Airplane(app.airplaneData_[1]));
            app.Push(new SubForm(28));
            // After three frames for the list to settle, one DOWN and select choose the second
            // plane. The form that opens must be type 19 on page 1.
            Play.Frames(3);
            Play.Key(Play.DOWN);
            Play.Key(SELECT);
            Assert.Equal(19, Play.Top().type_);
            Assert.Equal(1, Play.Top().page_);
        }

        [Fact]
        public void ATapOnTheAnalysisButtonConfirms()
        {
            AppData app = NewGame();
            SubForm analysis = new SubForm(SubForm.TYPE_ANALYZE);
            analysis.floor_ = app.hangar_.BuildFloor(HangarFloor.MODEL_LABO, null, true, 0);
            app.AddStockItem(201, 1);
            app.Push(analysis);
            // After two selects the touch area with id 2 is tapped at its centre, x + width / 2
            // and y + height / 2. Three frames later the analysis confirm must be on top.
            Play.Key(SELECT);
            Play.Key(SELECT);
            kairo.unity.surface.TouchComponent ok = System.Array.Find(surface.GameView.GetInstance().GetTouchAreas(), c => c.id == 2);
            surface.GameView.GetInstance().Tap(ok.x + ok.width / 2, ok.y + ok.height / 2);
            Play.Frames(3);
            Assert.Equal(SubForm.TYPE_ANALYZE_CONFIRM, Play.Top().type_);
        }

        [Fact]
        public void ComposeAddsTheMaterialsExperience()
        {
            AppData app = NewGame();
            Airplane plane = new Airplane(app.airplaneData_[0]);
            Airplane material = new Airplane(app.airplaneData_[0]);
            app.AddAirplane(plane);
            app.AddAirplane(material);
            // The compose experience is read before the compose, while the material plane still
            // exists. Afterwards the material is gone, and the new plane's exp_ equals that
            // amount.
            int exp = app.GetComposeExp(new DataPack(material));
            SubForm list = new SubForm(SubForm.TYPE_COMPOSE_MATERIAL);
            list.airplane_ = plane;
            Run(app, list);

            Assert.False(app.airplanes_.Contains(material));
            Assert.True(exp > 0);
            Assert.Equal((long)exp, plane.exp_);
        }
        [Fact]
        public void APupilIsMadeAndJoins()
        {
            AppData app = NewGame();
            app.Push(new SubForm(SubForm.TYPE_PUPIL_SELECT_LIST));
            // The empty row makes a pupil of the first job offered.
            for (int i = 0; i < 2; i++)
            {
                // Each select is followed by two frames so that the form reacts before the next
                // press.
                Canvas.GetInstance().KeyClick(SELECT);
                FormManager.GetInstance().RunFrame();
                FormManager.GetInstance().RunFrame();
            }
            // The new pupil is in pupilList_ and members_, and GetPupil returns it.
            Assert.Equal(1, app.pupilList_.Size());
            data.Character pupil = (data.Character)app.pupilList_.ElementAt(0);
            Assert.Same(pupil, app.GetPupil());
            Assert.True(app.members_.Contains(pupil));
        }

        [Fact]
        public void ThePupilsLoginRewardListsAndPaysTheMoneyPointsAndMedals()
        {
            AppData app = NewGame();
            long money = app.save_.lngs[1];
            int point = app.save_.ints[15];
            int medal = app.GetMedal();
            // What the pupils' login came to, as the opening pushes its reward.
            app.pupilLoginInfo_[2] = 500;
            app.pupilLoginInfo_[3] = 7;
            app.pupilLoginInfo_[4] = 3;
            SubForm reward = new SubForm(SubForm.TYPE_LOGIN);
            app.Push(reward);
            FormManager.GetInstance().RunFrame();
            // One frame fills ary1_ with three packs whose item ids are 0, 10 and 20, each
            // carrying its amount from slots 2, 3 and 4 in opt_[0].
            Assert.Equal(3, reward.ary1_.Size());
            for (int i = 0; i < 3; i++)
            {
                DataPack pack = (DataPack)reward.ary1_.ElementAt(i);
                Assert.Equal(new[] { 0, 10, 20 }[i], pack.GetItemData(true).id_);
                Assert.Equal(new[] { 500, 7, 3 }[i], pack.opt_[0]);
            }
            // Selects are pressed until one form is left, which pays the reward: money +500,
            // ints[15] +7, medals +3. Slot 2 is then reset to 0.
            Run(1);
            Assert.Equal(money + 500, (long)app.save_.lngs[1]);
            Assert.Equal(point + 7, (int)app.save_.ints[15]);
            Assert.Equal(medal + 3, app.GetMedal());
            Assert.Equal(0, app.pupilLoginInfo_[2]);
        }
    }
}
