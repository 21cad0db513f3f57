// Stand-in for the game's text lookup under its other name: the same as the framework's
// Language.LT.
namespace system
{
	public static class BririlinText
	{
		public static string LT(string key)
		{
			return kairo.unity.util.Language.LT(key);
		}
	}
}
