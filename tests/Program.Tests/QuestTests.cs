using form;
using kairo.unity.ui;
using main;
using Xunit;
using static Program.Tests.Play;

namespace Program.Tests
{
    // Quests, the trial events and the debug menu, in a new game as the player reaches them.
    public class QuestTests
    {
        private static int Floors(AppData app)
        {
            return System.Linq.Enumerable.Sum(app.hangar_.floors_, c => System.Linq.Enumerable.Count(c, f => f != null));
        }

        // A tap on a person in the pub: the main screen talks to them.
        private static void TapPerson(AppData app, int type)
        {
            GameForm game = app.frmGame_;
            game.room.RoomObject person = game.GetRoomObject(type);
            int scene = game.GetSceneType();
            surface.GameView.GetInstance().Tap((int)person.x_ - game.cam_[scene][0], (int)person.y_ - game.cam_[scene][1] + GameForm.VIEW_Y - 8);
            Frames(3);
        }

        [Fact]
        public void ACollectQuestIsAcceptedReportedAndPaid()
        {
            AppData app = StartNewGame();
            // The search for what has come to light (the start-up runs it after the login) posts the
            // quests.
            app.StartUpdateGuildRankOrTechnology();
            for (int i = 0; i < 20 && app.questList_.Size() < 4; i++)
            {
                Frames(30);
                while (Top() != null) Key(SELECT, 5);
            }
            game.Quest quest = app.GetQuest(0);
            Assert.Equal(game.Quest.TYPE_COLLECT, quest.questType_);

            // The board from its person (headquarters): the offered tab, the quest, accept.
            TapPerson(app, 22);
            Assert.Equal(30, Top().type_);
            Key(RIGHT);
            for (int i = 0; i < Top().aryList_[1].IndexOf(quest); i++) Key(DOWN);
            Key(SELECT);
            // Its page shows what it asks and what it pays.
            Assert.Contains(Graphics.DrawnText, t => t.text == "subform text 202 ItemData20 1");
            Assert.Contains(Graphics.DrawnText, t => t.text == "subform text 203 ItemData0 x500");
            Key(SELECT);
            while (Top().type_ != 30) Key(SELECT);
            Assert.Equal(game.Quest.STATE_ACCEPTED, quest.state_);

            // With the items in stock it is reported from the accepted tab and paid.
            app.AddStockItem(quest.questData_[0], quest.questData_[1]);
            long money = app.save_.lngs[1];
            Key(0x10000);
            for (int i = 0; i < Top().aryList_[0].IndexOf(quest); i++) Key(DOWN);
            Key(SELECT);
            Key(SELECT);
            Assert.Equal(money + 500, (long)app.save_.lngs[1]);
            Assert.Equal(0L, app.GetStockItem(quest.questData_[0]));
            Assert.Null(app.GetQuest(0));
            Assert.Equal(data.QuestData.STATE_CLEAR, app.questData_[0].state_);

            // A quest done brings the cat, whose decoration is taken and shown on the team info's
            // third page; its details close back to the grid.
            for (int i = 0; i < 20 && Top() != null; i++) Key(Top().type_ == 30 ? 0x400000 : SELECT, 5);
            Frames(30);
            TapPerson(app, 13);
            Assert.Equal(SubForm.TYPE_ACQUIRE_DECORATION, Top().type_);
            for (int i = 0; i < 20 && Top() != null; i++) Key(SELECT, 5);
            Assert.Equal(1, app.decorationData_[0].acquireRank_);
            app.Push(new SubForm(SubForm.TYPE_TEAM_INFO));
            Key(RIGHT);
            Key(RIGHT);
            Key(SELECT);
            Assert.Same(app.decorationData_[0], Top().decoration_);
            Frames(20);
            Key(SELECT);
            Assert.Equal(SubForm.TYPE_TEAM_INFO, Top().type_);
        }
        [Fact]
        public void ATrialEventIsCountedToItsEndAndPaid()
        {
            AppData app = StartNewGame();
            // Once the wait is over the medal man comes to the pub; his list starts the week's trials.
            app.save_.lngs[34] = 0;
            if (app.GetCalendar()[4] >= 23) app.save_.lngs[16] += 2 * 60 * 60 * 1000L;
            Frames(30);
            TapPerson(app, 26);
            Assert.Equal(SubForm.TYPE_TRIAL_LIST, Top().type_);
            game.TrialEvent trial = app.GetTodayTrial();
            Assert.Equal(1L, (long)app.save_.lngs[34]);
            Assert.Single(Top().list1_);

            // Counted past its terms (as sorties, chests, quests or photos count it), then back
            // on the main screen it is achieved and its medals paid once.
            int medals = app.GetMedal();
            for (int i = 0; i < trial.terms_ + 1; i++) app.TrialCountUp(trial.id_);
            Key(SELECT, 5);
            Assert.True(trial.achieve_);
            Assert.Equal(trial.terms_, trial.count_);
            Assert.Equal(medals + trial.medal_, app.GetMedal());
            Frames(5);
            Assert.Equal(medals + trial.medal_, app.GetMedal());
        }

        [Fact]
        public void TalkingToTheCampaignPersonTakesTheOpenCampaigns()
        {
            AppData app = StartNewGame();
            // After the contract (flag 4) the campaign person is in the pub while a campaign is open.
            app.On(4L);
            Frames(30);
            data.CampaignData[] open = app.GetPeriodCampaigns();
            Assert.NotEmpty(open);
            int medals = app.GetMedal();
            TapPerson(app, 24);
            Assert.Equal(medals + 10 * open.Length, app.GetMedal());
            Assert.All(open, c => Assert.Equal(data.CampaignData.STATE_CLOSE, c.state_));
            Assert.False(app.IsCampaign());
        }

        [Fact]
        public void TheDebugMenuAddsAFloorAndCloses()
        {
            kairo.common.cfg.Config.DEBUG = true;
            AppData app = StartNewGame();
            Key(1);
            DebugForm menu = Assert.IsType<DebugForm>(FormManager.GetInstance().GetTopForm());
            int floors = Floors(app);
            for (int i = 0; i < 16; i++) Key(DOWN);
            Key(SELECT);
            Assert.Equal(floors + 1, Floors(app));
            Key(0x400000);
            Assert.False(menu.IsAlive());
            kairo.common.cfg.Config.DEBUG = false;
        }

        [Fact]
        public void TheDebugPlaneViewDrawsWithoutTheShapeArchive()
        {
            kairo.common.cfg.Config.DEBUG = true;
            StartNewGame();
            Key(1);
            for (int i = 0; i < 20; i++) Key(DOWN);
            Key(SELECT, 10);
            Assert.IsType<DebugForm>(FormManager.GetInstance().GetTopForm());
            kairo.common.cfg.Config.DEBUG = false;
        }
    }
}
