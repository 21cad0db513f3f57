using form;
using kairo.unity.form;
using kairo.unity.ui;
using main;
using Xunit;
using static Program.Tests.Play;

namespace Program.Tests
{
    // The program as a player runs it: Main's start, the boot and title screens, the main screen,
    // and a save that the next start continues.
    public class StartTests
    {

        private static FormBase StartAndChoose(int menuIndex)
        {
            Main.Start();
            Frames(60);
            Assert.IsType<TitleForm>(FormManager.GetInstance().GetTopForm());
            for (int i = 0; i < menuIndex; i++)
            {
                Canvas.GetInstance().KeyClick(DOWN);
                Frames(1);
            }
            Canvas.GetInstance().KeyClick(SELECT);
            Frames(40);
            return FormManager.GetInstance().GetCurrentForm();
        }

        [Fact]
        public void StartReachesTheMainScreenAndASaveLoadsBack()
        {
            kairo.unity.io.RecordStore.SaveFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid());
            AppData app = AppData.GetInstance();

            // A new game: the only menu entry on a first start.
            StartAndChoose(0);
            Assert.Same(app.frmGame_, FormManager.GetInstance().GetForm(0));
            // The start's question and the opening's notices.
            while (FormManager.GetInstance().GetTopForm() is SubForm)
            {
                Canvas.GetInstance().KeyClick(SELECT);
                Frames(10);
            }

            app.AddMoney(12345);
            app.save_.ints[1] = 7;
            app.townData_[2].growth_ = 4321;
            app.SaveGame();
            long money = app.save_.lngs[1];

            // The next start offers to continue, first in the menu.
            app.save_.ints[1] = 0;
            app.townData_[2].growth_ = 0;
            StartAndChoose(0);
            Assert.Same(app.frmGame_, FormManager.GetInstance().GetForm(0));
            Assert.Equal(money, (long)app.save_.lngs[1]);
            Assert.Equal(7, (int)app.save_.ints[1]);
            Assert.Equal(4321, app.townData_[2].growth_);
        }
    }
}
