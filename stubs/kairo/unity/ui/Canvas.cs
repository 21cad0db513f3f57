// Stand-in for the framework's Canvas: the key input (bit masks) the forms check, fed by
// KeyClick (from the host or the game) and turned into one frame's input by UpdateKeys, which the
// form stack calls at the start of each frame; the soft-key labels; and the browser, which only
// prints the address.
using System;

namespace kairo.unity.ui
{
    public class Canvas
    {
        private static Canvas instance_;

        private int clicks_;
        private int state_;
        private int pulse_;
        private int repeat_;
        private string softLabelL_ = string.Empty;
        private string softLabelR_ = string.Empty;

        public static Canvas GetInstance()
        {
            if (instance_ == null) instance_ = new Canvas();
            return instance_;
        }

        public static void OpenBrowser(string url)
        {
            Console.WriteLine("[browser] " + url);
        }

        // A press and release of key; it counts as input on the next frame.
        public void KeyClick(int key)
        {
            clicks_ |= key;
        }

        // Makes the keys clicked since the last frame this frame's input.
        public void UpdateKeys()
        {
            state_ = pulse_ = repeat_ = clicks_;
            clicks_ = 0;
        }

        // Held down this frame.
        public bool CheckKeyState(int key)
        {
            return (state_ & key) != 0;
        }

        // Pressed this frame.
        public bool CheckKeyPulse(int key)
        {
            return (pulse_ & key) != 0;
        }

        // Pressed this frame, or repeating while held.
        public bool CheckKeyRepeat(int key)
        {
            return (repeat_ & key) != 0;
        }

        // Throws away the input of this frame and any clicks waiting for the next.
        public void ClearKeyBuffer()
        {
            clicks_ = state_ = pulse_ = repeat_ = 0;
        }

        public void SetSoftLabel(string left, string right)
        {
            softLabelL_ = left ?? string.Empty;
            softLabelR_ = right ?? string.Empty;
        }

        public string GetSoftLabelR()
        {
            return softLabelR_;
        }

        // Shows the labels again; nothing is shown in the stand-in.
        public void UpdateSoftLabel()
        {
        }
    }
}
