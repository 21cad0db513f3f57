using form;
using kairo.unity.ui;
using main;
using Xunit;
using static Program.Tests.Play;

namespace Program.Tests
{
    // A game as a player plays it from Main's start: the opening, the pub's people, the settings,
    // the timed events and continuing.
    public class OpeningTests
    {

        private static void Tap(int x, int y)
        {
            surface.GameView.GetInstance().Tap(x, y);
            Frames(3);
        }

        // The title's first entry (a new game in an empty save folder, else continue), then every
        // notice closed until the pub is on top (for a new game: after the first plane's talk).
        private static AppData Start(bool newSave)
        {
            if (newSave)
            {
                kairo.unity.io.RecordStore.SaveFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid());
            }
            Main.Start();
            Frames(60);
            return Enter();
        }

        private static AppData Enter()
        {
            AppData app = AppData.GetInstance();
            Canvas.GetInstance().KeyClick(SELECT);
            Frames(60);
            for (int i = 0; i < 60 && (Top() != null || app.frmGame_.state_ != 1 || !app.CheckAlreadyEvent(137)); i++)
            {
                if (Top() != null) Canvas.GetInstance().KeyClick(SELECT);
                Frames(10);
            }
            Assert.Same(app.frmGame_, FormManager.GetInstance().GetTopForm());
            return app;
        }

        [Fact]
        public void TheOpeningGivesTheLeaderAPlaneInABuiltHangarAndMoney()
        {
            AppData app = Start(true);
            Assert.Equal(1, app.members_.Size());
            Assert.Same(app.GetLeader(), app.members_.ElementAt(0));
            Assert.Equal(1, app.airplanes_.Size());
            Assert.Equal(1, app.GetAirplaneMax());
            Assert.Equal(10000L, (long)app.save_.lngs[1]);
        }

        [Fact]
        public void TappingThePubsHeadquartersOpensTheQuestBoard()
        {
            Start(true);
            Tap(160, 333);
            Assert.Equal(30, Top().type_);
        }

        [Fact]
        public void BackToTitleThenContinueBringsBackTheTeamWithItsPlane()
        {
            AppData app = Start(true);
            // The menu, its system row, then the title row.
            Tap(200, 430);
            Tap(40, 200);
            Tap(120, 375);
            Frames(30);
            Assert.IsType<TitleForm>(FormManager.GetInstance().GetTopForm());
            Enter();
            Frames(30);
            Assert.Equal(1, app.members_.Size());
            Assert.Equal(1, app.airplanes_.Size());
            Assert.Equal(10000L, (long)app.save_.lngs[1]);
        }

        [Fact]
        public void ASettingSurvivesARestartAndTakesEffect()
        {
            AppData app = Start(true);
            // The menu, its system row, the settings row; BGM's left arrow turns it off; back.
            Tap(200, 430);
            Tap(40, 200);
            Tap(120, 222);
            Assert.Equal(8, Top().type_);
            Tap(170, 180);
            Canvas.GetInstance().KeyClick(0x400000);
            Frames(3);

            Main.Start();
            Frames(10);
            Assert.Equal(0, new SubForm(8).GetTouchValue(SubForm.CONFIG_VALUES[0], 0));
            app.PlayBgm(2);
            Assert.NotEqual(SoundBase.STATE_PLAYING, app.resSound_.sound[2].GetState());
        }

        [Fact]
        public void StaminaRecoversAPointEachStaminaTime()
        {
            AppData app = Start(true);
            app.SubStamina(2);
            app.save_.lngs[3] = AppData.GetTimeMillis() - app.GetStaminaTime() * 1000L;
            Frames(1);
            Assert.Equal(app.GetStaminaMax() - 1, (int)app.save_.ints[25]);
        }

        [Fact]
        public void ATimedCheckBringsTheNewsAfterTheFirstWeek()
        {
            AppData app = Start(true);
            for (int i = 0; i < 40 && Top() == null; i++)
            {
                Frames(10);
            }
            Assert.Equal(11, Top().type_);
            Assert.Equal("news 1", Top().textAry_[0]);
            Assert.Equal(1, (int)app.save_.ints[2]);
        }

        [Fact]
        public void NewsLeavesTheMailInThePubWhichReadsItAgain()
        {
            AppData app = Start(true);
            app.ExecuteScript(new int[] { 4, 1 }, true, null, null, null);
            while (Top() != null) Key(SELECT, 5);
            Frames(5);
            Assert.NotNull(app.frmGame_.GetRoomObject(23));
            // The mail lies at a fixed place of the pub.
            Tap(43, 375);
            Assert.Equal("news 1", Top().textAry_[0]);
            while (Top() != null) Key(SELECT, 5);
            Frames(5);
            Assert.Null(app.frmGame_.GetRoomObject(23));
        }

        [Fact]
        public void TheFacilityMenuWithNoHallSaysSo()
        {
            Start(true);
            // The menu, its facility row, then the hall's row.
            Tap(200, 430);
            Tap(40, 147);
            Tap(120, 152);
            Frames(5);
            Assert.Equal("event 245", Top().textAry_[0]);
        }
    }
}
