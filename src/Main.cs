using kairo.unity.ui;
using main;

/// <summary>
/// The game's start: the one place that owns the application-wide state outside AppData.
/// </summary>
public class Main
{
	/// <summary> The jingle playing now </summary>
	private static SoundBase jingle_;

	/// <summary>
	/// Starts the game: the data hub with its resources and tables, the system data, the forms of
	/// a game (AllInit), and the boot screen, which leads to the title.
	/// </summary>
	public static void Start()
	{
		AppData app = AppData.GetInstance();
		app.LoadResources();
		app.LoadTables();
		app.LoadSystem();
		app.NewGame();
		app.AllInit();
		app.frmBoot_ = new form.BootForm();
		form.FormManager.GetInstance().ChangeCurrentForm(app.frmBoot_, false);
	}

	public static SoundBase GetJingle()
	{
		return jingle_;
	}

	/// <summary>
	/// Plays a jingle in place of the one before it. The sound is silent, so the frames it would
	/// hold the BGM back (wait) change nothing.
	/// </summary>
	public static void SetJingle(SoundBase jingle, int wait)
	{
		SoundPlayer player = SoundPlayer.GetInstance();
		if (jingle_ != null)
		{
			player.Stop(jingle_);
		}
		jingle_ = jingle;
		player.Play(jingle);
	}
}
