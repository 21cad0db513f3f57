// Stand-in for the framework's AppEventType: the kinds of application event a form receives.
namespace kairo.unity.form
{
    public enum AppEventType
    {
        PAUSE,
        SUSPEND,
        TERMINATE,
        FOCUS_LOST,
    }
}
