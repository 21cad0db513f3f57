// Stand-in for the framework's sound: silent. It keeps only its name and whether it is playing,
// which the game reads back (GetState() == STATE_PLAYING).
namespace kairo.unity.ui
{
    public class SoundBase
    {
        public const int STATE_STOPPED = 0;
        public const int STATE_PLAYING = 2;

        private readonly string name_;
        internal int state_ = STATE_STOPPED;

        public SoundBase(string name)
        {
            name_ = name;
        }

        public string GetName()
        {
            return name_;
        }

        public int GetState()
        {
            return state_;
        }

        public void Stop()
        {
            state_ = STATE_STOPPED;
        }
    }
}
