// Stand-in for the framework's SaveRecorder, the base of main.AppData: SaveGame and AutoSave run
// the game's OnSaveGame (auto tells which), and SaveSystem runs the game's OnSaveSystem, which
// writes the system data (the save summary and settings).
namespace kairo.unity.ui
{
    public abstract class SaveRecorder
    {
        public abstract void OnSaveGame(bool auto);

        public abstract void OnSaveSystem();

        public void SaveGame()
        {
            OnSaveGame(false);
        }

        public void AutoSave()
        {
            OnSaveGame(true);
        }

        public void SaveSystem()
        {
            OnSaveSystem();
        }
    }
}
