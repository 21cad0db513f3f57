// Stand-in for the engine's host: the entry point and the frame loop, driven by typed commands.
// It starts the game (Main.Start), then reads commands from standard input:
//   frames N    run N frames
//   tap X Y     tap the screen at X,Y (game coordinates), then run a frame
//   key NAME    press a key (up, down, left, right, select, soft1 left, soft2 right, soft3 center,
//               soft4 extra, or a key code: 1 opens the debug menu on the main screen under
//               --debug), then run a frame
//   text WORDS  type WORDS into the keyboard the game opened (text alone cancels), then run a frame
//   quit        pause the game (it saves as on leaving the app) and stop
// When the game closes itself (no form left: the system menu's quit, which has saved), the host
// stops.
// After each command it prints the top form, the text drawn in the last frame with its position,
// the touch areas registered (id and rectangle), on the main screen the people and objects a tap
// talks to, in the field and in battle the cards of the hand, the soft keys with a label (under the game area) and the keyboard,
// if one is open. `--debug` turns Config.DEBUG on.
using System;
using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.ui;

public static class EngineHost
{
    private static readonly Dictionary<string, int> Keys = new Dictionary<string, int>
    {
        { "up", 0x20000 }, { "down", 0x80000 }, { "left", 0x10000 }, { "right", 0x40000 },
        { "select", 0x100000 }, { "soft1", 0x200000 }, { "soft2", 0x400000 }, { "soft3", 0x800000 },
        { "soft4", 0x1000000 },
    };

    public static int Main(string[] args)
    {
        kairo.common.cfg.Config.DEBUG = Array.IndexOf(args, "--debug") >= 0;
        global::Main.Start();
        RunFrames(1);
        Print();
        string line;
        while (form.FormManager.GetInstance().GetTopForm() != null && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            switch (words[0])
            {
                case "frames":
                    RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
                    break;
                case "tap":
                    surface.GameView.GetInstance().Tap(int.Parse(words[1]), int.Parse(words[2]));
                    RunFrames(1);
                    break;
                case "key":
                    int key;
                    if (!Keys.TryGetValue(words[1], out key)) key = int.Parse(words[1]);
                    Canvas.GetInstance().KeyClick(key);
                    RunFrames(1);
                    break;
                case "text":
                    string typed = line.Trim().Length > 4 ? line.Trim().Substring(5) : null;
                    if (!Canvas.GetInstance().TypeText(typed)) Console.WriteLine("? no keyboard is open");
                    RunFrames(1);
                    break;
                case "quit":
                    form.FormManager.GetInstance().ProcessEvent(new AppEvent(AppEventType.PAUSE));
                    return 0;
                default:
                    Console.WriteLine("? frames N | tap X Y | key NAME | text WORDS | quit");
                    continue;
            }
            Print();
        }
        return 0;
    }

    // Runs frames at the game's target rate, so that its own threads keep pace as on a device.
    private static void RunFrames(int n)
    {
        form.FormManager manager = form.FormManager.GetInstance();
        for (int i = 0; i < n; i++)
        {
            long start = Environment.TickCount64;
            kairo.unity.util.IApplication.GetCurrentApp().RunFrame();
            manager.RunFrame();
            if (!kairo.common.cfg.Config.FPS_UNLIMITED)
            {
                long wait = 1000 / Math.Max(1, manager.GetTargetFps()) - (Environment.TickCount64 - start);
                if (wait > 0) System.Threading.Thread.Sleep((int)wait);
            }
        }
    }

    // The renderer draws nothing, so the people and objects of the main screen that a tap talks to
    // are listed by name with the point to tap (the middle of what they answer to).
    private static void PrintRoomObjects(form.GameForm form)
    {
        int scene = form.GetSceneType();
        java.util.Vector objects = form.GetRoomObjects();
        for (int i = 0; i < objects.Size(); i++)
        {
            game.room.RoomObject o = (game.room.RoomObject)objects.ElementAt(i);
            int[] r = o.boundRect_ ?? game.room.RoomObject.DEFAULT_BOUND_RECT;
            int x = (int)o.x_ + r[0] + r[2] / 2;
            int y = (int)(o.y_ - o.h_) + r[1] + r[3] / 2;
            if (o.CheckHit(x, y, true) == -1) continue;
            x -= form.cam_[scene][0];
            y += global::form.GameForm.VIEW_Y - form.cam_[scene][1];
            Console.WriteLine("  object " + (o.data_ == null ? "type " + o.type_ : o.data_.GetName()) + " " + x + "," + y);
        }
    }

    // The cards of the command box are drawn as images: each open card is listed with its type
    // (0 attack, 1 skill, 2 heal, 3 trouble, 4 end), its value and the point to tap.
    private static void PrintCards(game.CommandBox box)
    {
        java.util.Vector cards = main.AppData.GetInstance().cards_;
        if (box == null || !box.IsVisible() || !box.IsCardMode() || cards == null) return;
        for (int i = 0; i < cards.Size(); i++)
        {
            game.Card c = (game.Card)cards.ElementAt(i);
            if (c.visible_) Console.WriteLine("  card type " + c.type_ + " value " + c.value_ + " " + (c.paintX_ + game.Card.WIDTH / 2) + "," + (c.paintY_ + game.Card.HEIGHT / 2));
        }
    }

    private static void Print()
    {
        FormBase top = form.FormManager.GetInstance().GetTopForm();
        Console.WriteLine("== " + (top == null ? "(no form)" : top.GetType().Name));
        foreach (var t in Graphics.DrawnText)
        {
            Console.WriteLine("  text " + t.x + "," + t.y + " " + t.text.Replace("\n", "\\n"));
        }
        foreach (kairo.unity.surface.TouchComponent c in surface.GameView.GetInstance().GetTouchAreas())
        {
            Console.WriteLine("  touch " + c.id + " " + c.x + "," + c.y + " " + c.width + "x" + c.height);
        }
        if (top is form.GameForm) PrintRoomObjects((form.GameForm)top);
        if (top is form.FieldForm || top is form.BattleForm) PrintCards(top is form.FieldForm ? ((form.FieldForm)top).cmdBox_ : ((form.BattleForm)top).cmdBox_);
        int height = surface.GameView.GetInstance().GetGameHeight();
        for (int i = 0; i < surface.GameView.SOFTKEY_ORDER.Length; i++)
        {
            string label = Canvas.GetInstance().GetSoftLabel(surface.GameView.SOFTKEY_ORDER[i]);
            if (label.Length == 0) continue;
            Console.WriteLine("  soft" + (surface.GameView.SOFTKEY_ORDER[i] + 1) + " " + i * surface.GameView.SOFTKEY_WIDTH + "," + height
                + " " + surface.GameView.SOFTKEY_WIDTH + "x" + surface.GameView.SOFTKEY_HEIGHT + " " + label);
        }
        string input = Canvas.GetInstance().GetTextInputTitle();
        if (input != null) Console.WriteLine("  keyboard " + input.Replace("\n", "\\n") + " (text WORDS)");
        Console.Out.Flush();
    }
}
