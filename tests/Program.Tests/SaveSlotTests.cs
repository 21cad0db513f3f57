using form;
using kairo.unity.form;
using main;
using Xunit;
using static Program.Tests.Play;

namespace Program.Tests
{
    // Save slots that one piece writes under its own name and another reads by number or under
    // another name must be the same slot.
    public class SaveSlotTests
    {
        [Fact]
        public void EachSlotIsReadWhereItIsWritten()
        {
            kairo.unity.io.RecordStore.SaveFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid());
            AppData app = NewGame();

            // Challenge tickets: AppData refills them; the challenge screen and the main screen
            // (ints[0x9f]) read them. Restarts are counted by the challenge screen and priced by AppData.
            app.UpdateChallengeTicket();
            Assert.Equal(app.GetChallengeTicketMax(), (int)app.save_.ints[SubForm.TYPE_PARTS_LIST]);
            Assert.Equal(app.GetChallengeTicketMax(), (int)app.save_.ints[0x9f]);
            app.save_.ints[SubForm.TYPE_AUTO_SAVE]++;
            Assert.Equal(10, app.GetChallengeMedal());

            // The trunk: the sale screen counts expansions, GetTrunkMax reads them.
            int trunk = app.GetTrunkMax();
            app.save_.ints[SubForm.TYPE_EQUIP_ITEM]++;
            Assert.Equal(trunk + app.GetTrankExpandAdd(), app.GetTrunkMax());

            // The sortie: the plan's departure writes the area, stage and quest that the main
            // screen reads back when the field ends (ints[0x1a], [0x1b], [0x1c]).
            SubForm plan = new SubForm(SubForm.TYPE_ADVENTURE_PLAN);
            plan.stage_ = app.stageData_[1];
            plan.area_ = plan.stage_.GetArea();
            FormManager.GetInstance().Push(plan);
            Frames(2);
            plan.thMode_ = 1;
            plan.thState_ = 2;
            Frames(1);
            Assert.Same(plan.area_, app.areaData_[(int)app.save_.ints[0x1a]]);
            Assert.Same(plan.stage_, app.stageData_[(int)app.save_.ints[0x1b]]);
            Assert.Equal(-1, (int)app.save_.ints[0x1c]);

            // The slot summary: a save in the second slot leaves the first slot's entries.
            app.SaveGame();
            string money = app.sysSave_.strs[2];
            app.currentSaveSlot_ = 1;
            app.SaveGame();
            app.currentSaveSlot_ = 0;
            Assert.Equal(money, (string)app.sysSave_.strs[2]);
        }

    }
}
