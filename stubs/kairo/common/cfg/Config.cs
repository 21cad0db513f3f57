// Stand-in for the framework's build configuration. DEBUG is off unless the host is started with
// --debug (the host sets it); the debug switches follow it. TRIAL_VERSION is the trial check and
// stays on: nothing turns it off.
namespace kairo.common.cfg
{
    public static class Config
    {
        // Set by the host when started with --debug.
        public static bool DEBUG = false;

        // Debug key commands, debug log output and the debug money key come with DEBUG.
        public static bool DEBUG_CMD { get { return DEBUG; } }
        public static bool PRINT { get { return DEBUG; } }
        public static bool DEBUG_MONEYUP { get { return DEBUG; } }

        // Only read as "DEBUG && !PTW" to allow the debug instant battle result; left off.
        public const bool PTW = false;

        public const bool TRIAL_VERSION = true;

        // Toggled from the debug menu; the frame loop reads it.
        public static bool FPS_UNLIMITED = false;

        // The game's web site (opened in the browser stand-in); a host name, never a fixed IP.
        public const string URL_SITE = "https://example.com/";

        // Product id used in the FAQ page address ("/faq_gm" + PID + ".html").
        public const string PID = "";

        // Platform code read by AppData.GetPlatform(); 3 is iPhone. This build is neither
        // iPhone nor Android.
        public const int APPLI_TYPE = 0;
    }
}
