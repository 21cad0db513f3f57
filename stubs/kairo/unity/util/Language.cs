// Stand-in for the framework's Language: the game ships no translation tables, so a key's text
// is the key itself (the game's own Japanese text) and the language is Japanese, except the time
// units that the game names by key (AppData.GetTimeText). LT fills <0>, <1>... in it from the
// tab-separated arguments.
namespace kairo.unity.util
{
    public static class Language
    {
        private const string CODE = "ja-JP";

        private static readonly System.Collections.Generic.Dictionary<string, string> UNITS =
            new System.Collections.Generic.Dictionary<string, string> {
                { "Days", "<0>日" }, { "Hours", "<0>時間" }, { "Minutes", "<0>分" }, { "Seconds", "<0>秒" },
            };

        public static string LT(string key)
        {
            return UNITS.TryGetValue(key, out string text) ? text : key;
        }

        // args is turned into text (numbers are passed too) and split on tabs.
        public static string LT(string key, object args)
        {
            return StringUtil.Replace(LT(key), args == null ? null : args.ToString());
        }

        public static string GetLanguageCode()
        {
            return CODE;
        }

        public static bool English()
        {
            return CODE.StartsWith("en");
        }

        public static bool Japanese()
        {
            return CODE.StartsWith("ja");
        }
    }
}
