// Stand-in for the framework's Canvas: the key input (bit masks) the forms check, fed by
// KeyClick (from the host or the game) and turned into one frame's input by UpdateKeys, which the
// form stack calls at the start of each frame; the soft-key labels (left, right, center, extra:
// keys 0x200000, 0x400000, 0x800000, 0x1000000); the device keyboard, which waits for the text
// the host types; and the browser, which only prints the address.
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
        // Left, right, center, extra.
        private readonly string[] softLabels_ = { string.Empty, string.Empty, string.Empty, string.Empty };
        // The keyboard open now: its title, and what is called with the text typed (null: closed).
        private string inputTitle_;
        private Action<string> onInput_;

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

        public void SetSoftLabel(string left, string right, string center, string extra)
        {
            softLabels_[0] = left ?? string.Empty;
            softLabels_[1] = right ?? string.Empty;
            softLabels_[2] = center ?? string.Empty;
            softLabels_[3] = extra ?? string.Empty;
        }

        public string GetSoftLabelR()
        {
            return softLabels_[1];
        }

        // The label of soft key index (0 left, 1 right, 2 center, 3 extra); empty for none.
        public string GetSoftLabel(int index)
        {
            return softLabels_[index];
        }

        // Opens the keyboard: the text the host types next (TypeText) goes to onInput.
        public void ShowTextInput(string title, Action<string> onInput)
        {
            inputTitle_ = title ?? string.Empty;
            onInput_ = onInput;
        }

        // The title of the keyboard open now, or null.
        public string GetTextInputTitle()
        {
            return onInput_ == null ? null : inputTitle_;
        }

        // The text typed into the open keyboard (null cancels); false when none is open.
        public bool TypeText(string text)
        {
            Action<string> onInput = onInput_;
            if (onInput == null) return false;
            onInput_ = null;
            onInput(text);
            return true;
        }

        // Shows the labels again; nothing is shown in the stand-in.
        public void UpdateSoftLabel()
        {
        }
    }
}
