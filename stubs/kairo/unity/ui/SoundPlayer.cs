// Stand-in for the framework's sound player: silent; playing only marks the sound as playing.
namespace kairo.unity.ui
{
    public class SoundPlayer
    {
        private static readonly SoundPlayer instance_ = new SoundPlayer();

        public static SoundPlayer GetInstance()
        {
            return instance_;
        }

        public void Play(SoundBase sound)
        {
            if (sound != null) sound.state_ = SoundBase.STATE_PLAYING;
        }

        public void Stop(SoundBase sound)
        {
            if (sound != null) sound.Stop();
        }
    }
}
