/*
 * Checks the game model's bookkeeping on a fresh game: money, stamina, points and medals stay in
 * their ranges, item stock is kept per quality, flags are bits of the save, depth sorting orders
 * object rows, and fighter damage spills from AP onto the plane's durability. Each test starts
 * from Play.NewGame, which gives it a fresh AppData. The debug-menu test instead drives the title
 * with key presses and sets the static Config.DEBUG switch back off at its end.
 */
using game;
using main;
using Xunit;
using static Program.Tests.Play;

namespace Program.Tests
{
    // The rules of the game model that the screens rest on, on a new game as the title starts it.
    public class GameRuleTests
    {
        [Fact]
        public void MoneyIsClampedAndReportedByCategory()
        {
            AppData app = NewGame();
            // A new game holds no money, so a check for 0 passes and a check for 1 fails.
            Assert.True(app.CheckMoney(0));
            Assert.False(app.CheckMoney(1));
            // Adding 500 under category 3 gives 500. Subtracting 800 stops at 0 instead of going
            // negative.
            Assert.Equal(500L, app.AddMoney(500, 3));
            Assert.Equal(0L, app.SubMoney(800, 3));
            // The report keeps the requested amounts, not the clamped change: the addition shows
            // 500 at [0][0][3] and the subtraction 800 at [1][1][3].
            Assert.Equal(500L, app.recordReports_[0][0][3]);
            Assert.Equal(800L, app.recordReports_[1][1][3]);
            // Money stops at 999999999. A category of -1 is accepted, and the call still returns
            // the clamped balance.
            Assert.Equal(999999999L, app.AddMoney(2000000000L, -1));
            Assert.True(app.CheckMoney(999999999L));
        }

        [Fact]
        public void StaminaPointsAndMedalsStayInRange()
        {
            AppData app = NewGame();
            int max = app.GetStaminaMax();
            // Stamina stays in 0 to GetStaminaMax(): overshooting by 10 either way gives the
            // bound.
            Assert.Equal(max, app.AddStamina(max + 10));
            Assert.Equal(0, app.SubStamina(max + 10));
            // Points stop at 9999 even though 12000 was added.
            Assert.Equal(9999, app.AddPoint(12000));
            // The running total counts the whole addition even past the cap.
            Assert.Equal(12000L, (long)app.save_.lngs[19]);
            // The subtraction works on the capped value: 9999 - 999 = 9000, not 12000 - 999.
            Assert.Equal(9000L, app.SubPoint(999));
            int medals = app.GetMedal();
            // Medals add and subtract without clamping here: +5 then -2 nets +3.
            Assert.Equal(medals + 5, app.AddMedal(5));
            app.SubMedal(2);
            Assert.Equal(medals + 3, app.GetMedal());
        }

        [Fact]
        public void ItemStockIsKeptPerQualityAndSummed()
        {
            AppData app = NewGame();
            // Item 12 is stocked at qualities 0 and 2. GetStockItem with a quality returns that
            // row, and without one it sums them: 3 + 4 = 7.
            app.AddStockItem(12, 0, 3);
            app.AddStockItem(12, 2, 4);
            Assert.Equal(3L, app.GetStockItem(12, 0));
            Assert.Equal(7L, app.GetStockItem(12));
            // GetItem(12, 2) returns the item at the index GetItemIndex gives. An id of -1 yields
            // null rather than an exception.
            Assert.Equal(app.GetItemIndex(12, 2), app.GetItem(12, 2).id_);
            Assert.Null(app.GetItem(-1, 0));

            Parts parts = new Parts();
            // Adding a part both lists the instance in parts_ and raises its data's haveCount_ by
            // one. SubStockParts takes the instance back out.
            parts.Init(app.partsData_[1]);
            int before = app.partsData_[1].haveCount_;
            app.AddStockParts(parts);
            Assert.True(app.parts_.Contains(parts));
            Assert.Equal(before + 1, app.partsData_[1].haveCount_);
            app.SubStockParts(parts);
            Assert.False(app.parts_.Contains(parts));
        }

        [Fact]
        public void FlagsAreBitsOfTheSave()
        {
            AppData app = NewGame();
            // On ORs both bits in, and Off clears only the bits it is given, so 0x400 survives
            // clearing 0x10. The check of 0x410 passes because both of its bits are set.
            app.On(0x10L | 0x400L);
            Assert.True(app.Check(0x10L));
            Assert.True(app.Check(0x410L));
            app.Off(0x10L);
            Assert.False(app.Check(0x10L));
            Assert.True(app.Check(0x400L));
        }

        [Fact]
        public void TheDebugMenusFlagAllLeavesTheEndingOffAndItsQuestItemTalks()
        {
            kairo.common.cfg.Config.DEBUG = true;
            AppData app = StartNewGame();
            // These presses walk the title's debug menu. Eight DOWNs put the cursor on the row the
            // test expects to set the flags.
            Key(1);
            for (int i = 0; i < 8; i++) Key(DOWN);
            Key(SELECT);
            // That row sets the lower bit and leaves the higher one clear.
            Assert.True(app.Check(0x1000000000L));
            Assert.False(app.Check(0x2000000000L));
            // Item 30 runs quest 105's success script.
            for (int i = 8; i < 30; i++) Key(DOWN);
            Key(SELECT);
            Assert.Equal("quest 105", Top().textAry_[0]);
            kairo.common.cfg.Config.DEBUG = false;
        }

        [Fact]
        public void ZSortOrdersRowsByDepth()
        {
            AppData app = NewGame();
            // Layer 0 is emptied first so that only the three rows below are sorted.
            app.ClearZSortObjects();
            // The first argument is the layer, the third lands in row element 1, and the fourth
            // orders the rows. Depths 30, 10 and 20 sort to ids 101, 102, 100.
            app.InsertGameObject(0, 1, 100, 30, 0, 0, 0, 0);
            app.InsertGameObject(0, 1, 101, 10, 0, 0, 0, 0);
            app.InsertGameObject(0, 1, 102, 20, 0, 0, 0, 0);
            app.Zsort(0);
            Assert.Equal(3, app.gameObjectSize_[0]);
            Assert.Equal(new[] { 101, 102, 100 }, new[] { app.gameObjects_[0][0][1], app.gameObjects_[0][1][1], app.gameObjects_[0][2][1] });
            app.ClearZSortObjects(0);
            Assert.Equal(0, app.gameObjectSize_[0]);
        }

        [Fact]
        public void FighterDamagePastItsApReachesTheHull()
        {
            NewGame();
            Airplane plane = new Airplane();
            plane.Init(AppData.GetInstance().airplaneData_[1]);
            Fighter fighter = new Fighter();
            fighter.airplane_ = plane;
            // AP is 30 of 50 and the hull is at 100. A 45 hit takes AP to 0, and the 15 left over
            // comes off durability: 100 - 15 = 85.
            fighter.statusMax_[Fighter.STATUS_AP] = 50;
            fighter.status_[Fighter.STATUS_AP] = 30;
            plane.durability_ = 100;
            fighter.SubStatus(Fighter.STATUS_AP, 45, false);
            Assert.Equal(0, fighter.status_[Fighter.STATUS_AP]);
            Assert.Equal(85, plane.durability_);
            // Adding AP is capped at statusMax_, so +80 from 0 stops at 50.
            fighter.AddStatus(Fighter.STATUS_AP, 80);
            Assert.Equal(50, fighter.status_[Fighter.STATUS_AP]);
        }
    }
}
