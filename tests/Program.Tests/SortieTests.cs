using data;
using form;
using game;
using game.field;
using kairo.unity.ui;
using main;
using Xunit;
using static Program.Tests.Play;

namespace Program.Tests
{
    // A sortie as the player makes it: the plan, the runway, the field and its map, the battle
    // and the result that follows.
    public class SortieTests
    {
        [Fact]
        public void StageMapBuildsItsLinks()
        {
            AppData app = NewGame();
            StageData stage = app.stageData_[1];
            Field field = new Field();
            field.Init(stage.GetArea(), stage, null, stage.GetLandform(), false);

            Assert.Equal(new[] { 0, 0 }, field.startPoint_);
            Assert.Same(field.GetChip(4, 0), field.goal_);
            // The start opens to the right only; a way between two cells opens both ways.
            Assert.Equal(new[] { 1 }, field.GetChip(0, 0).link_);
            Assert.Equal(new[] { 1, 3 }, field.GetChip(1, 0).link_);
            // The battle map event waits on its cell with an enemy group; the start is seen.
            Assert.Equal(1, field.GetChip(2, 0).group_.type_);
            Assert.Null(field.goal_.group_);
            Assert.Equal(1, stage.visibleMapChips_[0][0]);
        }

        [Fact]
        public void SortieReachesTheGoalAndRecordsTheClear()
        {
            AppData app = StartNewGame();
            // The plane icon of no plane draws nothing.
            app.DrawIcon(new Graphics(null), 0, 0, (Airplane)null);
            // A stage of a start and a goal.
            StageData stage = Sortie(app, "0\t0\t0\tstage0\t-1\t1\t0\t0\t0\t0\t\t\t-1\t-1\t\t0,0,0,0/0,-1,-1,0/0,0,2,4\t1");

            // A card, one cell to the right (the goal may be stopped at short of the card), and the
            // end-of-sortie screen.
            Frames(60);
            Key(SELECT, 10);
            Key(RIGHT, 10);
            Key(SELECT, 150);
            SubForm result = FormManager.GetInstance().GetTopForm() as SubForm;
            Assert.Equal(SubForm.TYPE_ADVENTURE_RESULT, result.type_);
            // The screen counts up the stage's prize money, which the confirm pays.
            long money = app.save_.lngs[1];
            int prize = result.qlist2_[3][1];
            Assert.True(prize > 0);
            while (FormManager.GetInstance().GetTopForm() != app.frmGame_)
            {
                Key(SELECT, 20);
            }
            Frames(20);
            Assert.Equal(money + prize, (long)app.save_.lngs[1]);
            Assert.Equal(StageData.STATE_CLEARED, stage.state_);
            Assert.Equal(1, stage.clearCnt_);
            Assert.Equal(1, stage.highscoreTurn_);
            Assert.True(app.Check(4L));
        }

        [Fact]
        public void MovesFillTheEncounterGaugeToARaidOfTheStageCreatures()
        {
            AppData app = StartNewGame();
            // The start may be stopped on (flag 4), so a card and a move of no steps pass a turn;
            // creature 0 lives in the stage.
            Sortie(app, "0\t0\t0\tstage0\t-1\t1\t0\t0\t0\t0\t0,1,-1,0\t\t-1\t-1\t\t0,0,0,4/0,-1,-1,0/0,0,2,4\t1");
            Frames(60);
            // Each move fills a tenth of the gauge: nine leave the team on the field, the tenth
            // brings the raid.
            for (int i = 0; i < 10; i++)
            {
                Assert.Same(app.frmField_, FormManager.GetInstance().GetTopForm());
                Key(SELECT, 10);
                Key(SELECT, 120);
            }
            // The raid's notice, then the first battle's talk (event 168), each wait for a key.
            Key(SELECT, 150);
            Key(SELECT, 10);
            Assert.Same(app.frmBattle_, FormManager.GetInstance().GetTopForm());
            Assert.Same(app.creatureData_[0], app.frmBattle_.groups_[1].units_[0].fighter_.creature_);
        }

        [Fact]
        public void WithdrawingTheLastMemberFromABattleEndsTheSortieAsARetreat()
        {
            AppData app = StartNewGame();
            // A battle with a creature of the stage one cell to the right of the start.
            Sortie(app, "0\t0\t0\tstage0\t-1\t1\t0\t0\t0\t0\t0,1,-1,0\t\t-1\t-1\t0\t0,0,0,0/0,-1,-1,0/0,0,100,4/0,-1,-1,0/0,0,2,4\t1");
            Frames(60);
            Key(SELECT, 10);
            Key(RIGHT, 10);
            Key(SELECT, 150);
            // The right soft key withdraws the leader; the question is answered yes.
            for (int i = 0; i < 60 && (Top() == null || Top().dialogId_ != 9); i++)
            {
                Key(FormManager.GetInstance().GetTopForm() == app.frmBattle_ ? 0x400000 : SELECT, 10);
            }
            Key(SELECT, 10);
            for (int i = 0; i < 60 && app.frmField_.result_ == -1; i++)
            {
                Key(SELECT, 20);
            }
            Assert.Equal(FieldForm.RESULT_RETREAT, app.frmField_.result_);
        }

        // The team of a new game sorties to a stage of the given row: the plan's pilot, then the
        // plane, then off, through the runway to the field.
        private static StageData Sortie(AppData app, string row)
        {
            StageData stage = new StageData(row);
            stage.NewGame();
            app.stageData_[0] = stage;
            SubForm plan = new SubForm(SubForm.TYPE_ADVENTURE_PLAN);
            plan.area_ = stage.GetArea();
            plan.stage_ = stage;
            FormManager.GetInstance().Push(plan);
            Frames(10);
            Key(UP, 1);
            Key(UP, 5);
            Key(SELECT, 10);
            Key(SELECT, 10);
            Key(UP, 5);
            Key(SELECT, 10);
            Key(DOWN, 5);
            Key(SELECT, 10);
            Key(SELECT, 10);
            Key(DOWN, 1);
            Key(DOWN, 1);
            Key(DOWN, 5);
            Key(SELECT, 10);
            Frames(150);
            Assert.Same(app.frmField_, FormManager.GetInstance().GetTopForm());
            Assert.Equal(stage.id_, (int)app.save_.ints[27]);
            return stage;
        }

        [Fact]
        public void ACreatureShotDownGivesExpAndWinsTheBattle()
        {
            AppData app = NewGame();
            StageData stage = app.stageData_[1];
            Field field = new Field();
            field.Init(stage.GetArea(), stage, null, stage.GetLandform(), false);
            app.field_ = field;
            BattleForm battle = app.frmBattle_;
            battle.field_ = field;

            app.Employ(app.characters_[8]);
            FieldGroup my = new FieldGroup();
            my.Init(field, null, FieldUnit.TYPE_MEMBER);
            Fighter plane = new Fighter();
            plane.Init(2, new Airplane(app.airplaneData_[0]), 1, app.characters_[8], 0, 100, 100, false, 0);
            FieldUnit member = new FieldUnit();
            member.Init(FieldUnit.TYPE_MEMBER, plane);
            my.SetFrontUnit(member, 0);
            FieldGroup enemy = field.GetChip(2, 0).group_;
            Fighter creature = new Fighter();
            creature.Init(1, app.creatureData_[0], stage.GetLevel(), 100, true, 1);
            FieldUnit foe = new FieldUnit();
            foe.Init(FieldUnit.TYPE_ENEMY, creature);
            enemy.SetFrontUnit(foe, 0);
            battle.groups_ = new[] { my, enemy };
            battle.battleResult_ = -1;
            Assert.False(battle.CheckAndExecuteResult());

            // A hit past its AP brings it down; the shot down gives its exp to the member at the front.
            creature.SubStatus(Fighter.STATUS_AP, creature.GetStatus(Fighter.STATUS_AP) + 5, false);
            Assert.True(creature.GetDurability() <= 0);
            creature.CrashMode(false);
            battle.ShootDown(member, foe);
            Assert.Equal(app.creatureData_[0].GetDropExp(stage.GetLevel()), member.acquireExp_);
            Assert.Equal(member.acquireExp_, enemy.dropExp_);
            // Readying the units for the next shots leaves the crashed one down, so the battle is won.
            foe.Ready();
            Assert.True(battle.CheckAndExecuteResult());
            Assert.Equal(0, battle.battleResult_);
        }

        [Fact]
        public void ExpPastTheNextLevelLevelsUp()
        {
            AppData app = NewGame();
            Character pilot = app.characters_[8];
            Assert.Equal(1, pilot.level_);
            Assert.Equal(100L, pilot.GetNextExp());
            ResultForm result = new ResultForm();
            result.Start(null, 0, app.areaData_[0], app.stageData_[0], null);
            result.AddPilot(pilot, 250);
            FormManager.GetInstance().Push(result);
            for (int i = 0; i < 40 && FormManager.GetInstance().GetTopForm() == result; i++)
            {
                Key(SELECT, 10);
            }
            Assert.Equal(2, pilot.level_);
            Assert.Equal(150L, pilot.exp_);
        }
    }
}
