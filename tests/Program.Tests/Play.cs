using System.Threading;
using form;
using kairo.unity.ui;
using main;

namespace Program.Tests
{
    // The steps the tests play the game with: frames, keys, the top screen and a new game.
    internal static class Play
    {
        internal const int UP = 0x20000;
        internal const int RIGHT = 0x40000;
        internal const int DOWN = 0x80000;
        internal const int SELECT = 0x100000;

        internal static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                kairo.unity.util.IApplication.GetCurrentApp().RunFrame();
                FormManager.GetInstance().RunFrame();
                // The main screen starts on its own thread, which waits for frames to pass.
                Thread.Sleep(5);
            }
        }

        internal static void Key(int key, int frames = 3)
        {
            Canvas.GetInstance().KeyClick(key);
            Frames(frames);
        }

        internal static SubForm Top()
        {
            return FormManager.GetInstance().GetTopForm() as SubForm;
        }

        // A new game's tables and save, with the boot screen as the form stack's base.
        internal static AppData NewGame()
        {
            AppData app = AppData.GetInstance();
            app.LoadResources();
            app.LoadTables();
            app.LoadSystem();
            app.AllInit();
            app.NewGame();
            // The screens behind a change are redrawn, so the stack holds a form as in the game.
            FormManager.GetInstance().ChangeCurrentForm(new BootForm(), false);
            return app;
        }

        // A new game started from the title in a fresh save folder and server folder, played
        // through the opening to the main screen after the first plane's talk.
        internal static AppData StartNewGame()
        {
            kairo.unity.io.RecordStore.SaveFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid());
            kairo.unity.system.KairoBase.ServerFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-server-" + System.Guid.NewGuid());
            Main.Start();
            Frames(60);
            AppData app = AppData.GetInstance();
            Key(SELECT, 60);
            for (int i = 0; i < 60 && (Top() != null || app.frmGame_.state_ != 1 || !app.CheckAlreadyEvent(137)); i++)
            {
                if (Top() != null) Canvas.GetInstance().KeyClick(SELECT);
                Frames(10);
            }
            return app;
        }
    }
}
