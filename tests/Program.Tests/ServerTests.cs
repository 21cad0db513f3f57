using data;
using form;
using game;
using kairo.unity.ui;
using main;
using Xunit;
using static Program.Tests.Play;

namespace Program.Tests
{
    // The game server stand-in: two saves against one server folder are two players, who meet in
    // the arena.
    public class ServerTests
    {
        // A new game on the main screen, its leader in the battle team with the first plane.
        private static AppData NewGame()
        {
            kairo.unity.io.RecordStore.SaveFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid());
            kairo.unity.system.KairoBase.ServerFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-server-" + System.Guid.NewGuid());
            Main.Start();
            Frames(60);
            Canvas.GetInstance().KeyClick(0x100000);
            AppData app = AppData.GetInstance();
            // The opening, up to the first plane's talk.
            for (int i = 0; i < 60 && !app.CheckAlreadyEvent(137); i++)
            {
                Frames(10);
                Close();
            }
            app.battleTeam_[0] = (Character)app.members_.ElementAt(0);
            app.battleTeam_[0].plane_ = (Airplane)app.airplanes_.ElementAt(0);
            return app;
        }

        // Closes the notices over the main screen.
        private static void Close()
        {
            while (FormManager.GetInstance().GetTopForm() is SubForm)
            {
                Canvas.GetInstance().KeyClick(0x100000);
                Frames(10);
            }
        }

        // Runs a server task of a screen as the screen does, and leaves the screen open.
        private static SubForm Task(SubForm form, int mode)
        {
            AppData.GetInstance().frmGame_.Push(form);
            Frames(2);
            form.ThreadStart(mode, null);
            Frames(10);
            return form;
        }

        // Another player: a save without the service's data registers its own team.
        private static void Register(string name)
        {
            system.KairoService.GetInstance().ReadGame(null);
            SubForm regist = new SubForm(SubForm.TYPE_TEAM_REGIST);
            regist.text_ = name;
            Task(regist, 3);
            Assert.Equal(name, (string)AppData.GetInstance().save_.strs[0]);
            // The registration's talk (event 91).
            Close();
        }

        private static ArenaTeam[] Arena()
        {
            SubForm arena = Task(new SubForm(SubForm.TYPE_ARENA), 24);
            arena.Pop();
            return arena.arenaTeams_;
        }

        [Fact]
        public void ATeamStoredByOneSaveIsAnArenaOpponentOfAnother()
        {
            AppData app = NewGame();
            Register("team a");
            int a = system.KairoService.GetInstance().GetFriendIdInt();
            Assert.Empty(Arena());

            Register("team b");
            ArenaTeam team = Assert.Single(Arena());
            Assert.NotEqual(a, system.KairoService.GetInstance().GetFriendIdInt());
            Assert.Equal(a, team.friendId_);
            Assert.Equal("team a", team.teamName_);
            Assert.Equal(app.GetArenaScore(), team.score_);
            Character pilot = Assert.Single(team.pilots_);
            Assert.Equal(app.battleTeam_[0].name_, pilot.name_);
            Assert.Equal(app.battleTeam_[0].plane_.data_, pilot.plane_.data_);
        }

        [Fact]
        public void AWinAndALossChangeTheScoreOnBothSides()
        {
            AppData app = NewGame();
            app.save_.ints[160] = 1000;
            // The rank of team a sets the bonus of a win against it.
            app.save_.ints[24] = 8;
            Register("team a");
            Arena();
            byte[] teamA = system.KairoService.GetInstance().WriteGame();
            Register("team b");
            int b = system.KairoService.GetInstance().GetFriendIdInt();
            ArenaTeam opponent = Arena()[0];

            foreach (bool win in new[] { true, false })
            {
                int score = app.GetArenaScore();
                int change = app.GetArenaResultScore(score, app.save_.ints[AppData.SAVEI_ARENA_COUNT], opponent.score_, opponent.pilots_.Length, win);
                long money = app.save_.lngs[1] + (win ? app.GetArenaBonus(opponent) : 0);
                // The departure keeps the log; the battle's end returns to the main screen.
                app.AddArenaOffenceLog(opponent, app.battleTeam_);
                app.battleArenaTeam_ = opponent;
                app.battleArenaResult_ = win ? 1 : 0;
                app.save_.ints[163] = 1;
                FormManager.GetInstance().ChangeCurrentForm(app.frmGame_, false);
                Frames(30);
                Assert.Equal(score + change, app.GetArenaScore());
                // A win pays the bonus.
                Assert.Equal(money, (long)app.save_.lngs[1]);
                // The result's notice.
                Assert.Equal(SubForm.TYPE_ARENA_RESULT, ((SubForm)FormManager.GetInstance().GetTopForm()).type_);
                Close();
                app.SendArena();
                ArenaLog log = app.arenaLog_[(int)ArenaLog.LogType.Offence][^1];
                Assert.Equal(opponent.score_ + log.vsScore_, Arena()[0].score_);
                opponent = Arena()[0];
            }

            // The player attacked gets both battles as defence logs, each with its own change.
            system.KairoService.GetInstance().ReadGame(teamA);
            Assert.Equal(2, app.UpdateServerArenaLog());
            ArenaLog defence = app.arenaLog_[(int)ArenaLog.LogType.Defence][^1];
            Assert.Equal(app.arenaLog_[(int)ArenaLog.LogType.Offence][^1].vsScore_, defence.myScore_);
            Assert.Equal(b, defence.vsFriendid_);
        }
    
        [Fact]
        public void ARankingListsTheScoresOfThePlayers()
        {
            AppData app = NewGame();
            System.Collections.Generic.List<string> rows = null;
            foreach ((string name, long stage) in new[] { ("team a", 3L), ("team b", 7L) })
            {
                Register(name);
                app.sysSave_.strs[12] = name;
                app.sysSave_.lngs[4] = stage;
                RankForm rank = new RankForm();
                rank.arg_ = new object[] { new java.lang.JInteger(RankForm.TYPE_CHALLENGE) };
                app.frmGame_.Push(rank);
                Frames(3);
                rows = Graphics.DrawnText.FindAll(t => t.x == 40).ConvertAll(t => t.text);
                rank.Pop();
            }
            Assert.Equal(new[] { "team b", "team a" }, rows);
        }

        [Fact]
        public void AClearedChallengeStageIsTheRecordTheChallengeRankingLists()
        {
            AppData app = NewGame();
            Register("team a");
            // The first area's clear finds the challenge area and its first stage, which has a goal.
            app.ExecuteScript(app.areaData_[0].clearScript_, false, null, null, 0);
            Close();
            StageData stage = app.stageData_[app.challengeArea_.stages_[0]];
            game.field.Field field = new game.field.Field();
            field.Init(stage.GetArea(), stage, null, stage.GetLandform(), false);
            Assert.NotNull(field.goal_);
            // A won sortie to it (after the secretary contract) is saved with its record.
            app.On(4L);
            app.save_.ints[26] = stage.area_;
            app.save_.ints[27] = stage.id_;
            app.save_.ints[28] = -1;
            app.save_.ints[29] = 1;
            Frames(30);
            RankForm rank = new RankForm();
            rank.arg_ = new object[] { new java.lang.JInteger(RankForm.TYPE_CHALLENGE) };
            app.frmGame_.Push(rank);
            Frames(3);
            Assert.Equal(new[] { "2", "2" }, Graphics.DrawnText.FindAll(t => t.x == 230).ConvertAll(t => t.text));
            rank.Pop();
        }

        [Fact]
        public void AnArenaMatchIsFoughtOnTheField()
        {
            AppData app = NewGame();
            Register("team a");
            Arena();
            Register("team b");
            SubForm plan = new SubForm(SubForm.TYPE_ARENA_PLAN);
            plan.arenaTeam_ = Arena()[0];
            // The arena opens once an area is cleared: the last sortie's stage is kept.
            app.save_.ints[27] = 0;
            // Arms too heavy for the plane: the battle fights with fewer, the plane keeps its setting.
            Parts arms = new Parts(app.partsData_[1]);
            arms.data_.speck_[Parts.SPECK_WEIGHT] = 1;
            arms.useMax_ = 1000;
            app.battleTeam_[0].plane_.parts_[1][0] = arms;
            // The departure, the runway, then the battle.
            Task(plan, 1);
            for (int i = 0; i < 30 && FormManager.GetInstance().GetTopForm() != app.frmBattle_; i++)
            {
                Frames(10);
            }
            Assert.Same(app.frmBattle_, FormManager.GetInstance().GetTopForm());
            Assert.Same(plan.arenaTeam_, app.battleArenaTeam_);
            Assert.Same(app.field_, app.frmBattle_.field_);
            Assert.Equal(1000, arms.useMax_);
            Assert.True(arms.advUseMax_ < 1000);
            Frames(10);
            Assert.Same(app.frmBattle_, FormManager.GetInstance().GetTopForm());
        }

        [Fact]
        public void ADepartureTakesAnotherPlayersPilotFromTheConsortList()
        {
            AppData app = NewGame();
            Register("team a");
            Arena();
            Register("team b");
            SubForm plan = new SubForm(SubForm.TYPE_ADVENTURE_PLAN);
            plan.stage_ = app.stageData_[0];
            plan.area_ = plan.stage_.GetArea();
            app.frmGame_.Push(plan);
            Frames(2);
            // The plan opens on its departure button.
            Key(SELECT, 10);
            SubForm list = Top();
            Assert.Equal(45, list.type_);
            Character consort = Assert.Single(list.consortList_);
            Assert.Equal(Character.TYPE_FRIEND, consort.type_);
            Assert.Equal("team a", consort.belongTeamName_);
            Key(SELECT, 5);
            // The consort's talk (event 490-492), then the runway.
            Close();
            Assert.Same(consort, app.battleTeam_[3]);
            Assert.Same(consort, app.characters_[consort.id_]);
            Assert.IsType<RunwayForm>(FormManager.GetInstance().GetTopForm());
            // A retreat from the field: back at the main screen the consort has left.
            for (int i = 0; i < 30 && FormManager.GetInstance().GetTopForm() != app.frmField_; i++)
            {
                Frames(10);
            }
            int characters = app.characters_.Length;
            app.frmField_.ChangeResult(FieldForm.RESULT_RETREAT);
            for (int i = 0; i < 30 && FormManager.GetInstance().GetCurrentForm() != app.frmGame_; i++)
            {
                Key(SELECT, 10);
            }
            Frames(30);
            Assert.Equal(characters - 1, app.characters_.Length);
            Assert.DoesNotContain(consort, app.characters_);
            Assert.Null(app.battleTeam_[3]);
        }

        [Fact]
        public void ClearingAnAreaOpensTheArena()
        {
            AppData app = NewGame();
            Assert.False(app.Check(AppData.FLAG_ARENA));
            // A won sortie to the last stage of area 0 (after the secretary contract).
            app.On(4L);
            app.save_.ints[26] = 0;
            app.save_.ints[27] = app.areaData_[0].stages_[^1];
            app.save_.ints[28] = -1;
            app.save_.ints[0x1d] = 1;
            Frames(30);
            Assert.True(app.Check(AppData.FLAG_ARENA));
            Assert.Equal(app.GetArenaScoreFromRank(app.save_.ints[24]), app.GetArenaScore());
        }

        [Fact]
        public void AMercenaryRequestIsPaidAndStartsTheRecruiting()
        {
            AppData app = NewGame();
            Register("team a");
            long money = app.save_.lngs[1];
            Task(new SubForm(SubForm.TYPE_MERCENARY_REQUIRE), 4);
            Assert.True(app.recruitRun_);
            Assert.Equal(money - 1000, (long)app.save_.lngs[1]);
            // The recruiting that follows is not this test's (a new game does not stop it).
            app.recruitRun_ = false;
        }

        [Fact]
        public void AServerFolderThatCannotBeUsedEndsInTheNetworkError()
        {
            AppData app = NewGame();
            string file = System.IO.Path.GetTempFileName();
            kairo.unity.system.KairoBase.ServerFolder = file;
            system.KairoService.GetInstance().ReadGame(null);
            SubForm regist = new SubForm(SubForm.TYPE_TEAM_REGIST);
            regist.text_ = "team a";
            Task(regist, 3);
            // The next tests of the process get a usable server again.
            kairo.unity.system.KairoBase.ServerFolder = file + ".d";
            Assert.Equal("通信エラーが発生しました", ((SubForm)FormManager.GetInstance().GetTopForm()).text_);
            Assert.Equal(0, system.KairoService.GetInstance().GetFriendIdInt());
            Assert.NotEqual("team a", (string)app.save_.strs[0]);
        }
    }
}
