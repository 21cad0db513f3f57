// Stand-in for the framework's native plugin: no device behind it. The device is not a weak
// drawing device, preferences are kept in memory, and there are no notifications (never
// allowed; the settings screen cannot be opened).
using System.Collections.Generic;

namespace kairo.unity.native
{
    public static class KairoPlugin
    {
        private static readonly Dictionary<string, byte[]> preferences_ = new Dictionary<string, byte[]>();

        public static bool IsWeakDrawDevice()
        {
            return false;
        }

        public static void PutPreference(string key, byte[] value)
        {
            lock (preferences_) preferences_[key] = value == null ? null : (byte[])value.Clone();
        }

        public static void jumpNotificationSettings()
        {
        }

        // Whether notifications are allowed: no.
        public static bool CheckNotification()
        {
            return false;
        }
    }
}
