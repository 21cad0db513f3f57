// Stand-in for the game's own build settings (beside the framework's kairo.common.cfg.Config).
namespace cfg
{
	public static class MyConfig
	{
		// The check build's switch (fixed photo gauge, forced arena cases, items kept found);
		// this is not the check build.
		public const bool LTCHECK = false;

		// The arena shield switched off from the debug menu; on (not disabled) at start.
		public static bool ARENA_DEFENSE_DISABLE = false;
	}
}
