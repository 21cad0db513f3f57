using kairo.unity.ui;

/// <summary>
/// The game's start: the one place that owns the application-wide state outside AppData.
/// </summary>
public class Main
{
	/// <summary> The jingle playing now, and the frames it still holds the BGM back </summary>
	private static SoundBase jingle_;
	private static int jingleWait_;

	public static SoundBase GetJingle()
	{
		return jingle_;
	}

	/// <summary>
	/// Plays a jingle in place of the one before it.
	/// </summary>
	public static void SetJingle(SoundBase jingle, int wait)
	{
		SoundPlayer player = SoundPlayer.GetInstance();
		if (jingle_ != null)
		{
			player.Stop(jingle_);
		}
		jingle_ = jingle;
		jingleWait_ = wait;
		player.Play(jingle);
	}
}
