using form;
using kairo.unity.ui;
using main;
using Xunit;
using static Program.Tests.Play;

namespace Program.Tests
{
    // Keys, taps and typed text as the player gives them: only the top form takes them, and what a
    // dialog answers reaches the form that asked.
    public class InputTests
    {
        private static void Tap(int x, int y)
        {
            surface.GameView.GetInstance().Tap(x, y);
            Frames(2);
        }

        [Fact]
        public void OnlyTheTopMenuTakesTheInputAndADialogAnswersItsMenu()
        {
            kairo.unity.io.RecordStore.SaveFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid());
            Main.Start();
            Frames(60);
            Canvas.GetInstance().KeyClick(0x100000);
            Frames(60);
            // The start's question (notifications): "no"; then the login news and the opening's notices, in
            // turn, up to the first plane's talk (event 137).
            Tap(166, 230);
            Frames(10);
            while (Top() != null || !AppData.GetInstance().CheckAlreadyEvent(137))
            {
                if (Top() != null) Canvas.GetInstance().KeyClick(0x100000);
                Frames(10);
            }
            Assert.IsType<GameForm>(FormManager.GetInstance().GetTopForm());

            // The menu's soft key, then the system row of the main menu, then its quit row (the
            // lowest row the game draws).
            Tap(200, 430);
            Assert.Equal(2, Top().type_);
            Tap(40, 200);
            Assert.Equal(4, Top().type_);
            Tap(120, 400);
            SubForm quit = Top();
            Assert.NotEqual(4, quit.type_);

            // "No" closes the question alone; the main menu under the system menu chose nothing.
            Tap(166, 230);
            Assert.Equal(4, Top().type_);
            Assert.Null(Top().dialog_);
            Assert.Equal(3, FormManager.GetInstance().GetFormsNum());

            // A typed team name reaches the registration form that opened the keyboard.
            SubForm regist = new SubForm(SubForm.TYPE_TEAM_REGIST);
            FormManager.GetInstance().Push(regist);
            Frames(2);
            Canvas.GetInstance().KeyClick(0x100000);
            Frames(2);
            Assert.True(Canvas.GetInstance().TypeText("TEAM"));
            Assert.Equal("TEAM", regist.text_);
        }
    }
}
