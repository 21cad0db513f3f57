// Stand-in for the framework's AppEvent: an application event (pause, suspend, terminate, focus
// lost) that the form stack hands to the forms through ProcessEvent.
namespace kairo.unity.form
{
    public class AppEvent
    {
        public AppEventType Type;

        public AppEvent(AppEventType type)
        {
            Type = type;
        }
    }
}
