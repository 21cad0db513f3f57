// Stand-in for the framework's form stack, the base of the game's form.FormManager (which adds
// GetInstance). Forms are kept bottom (index 0) to top. Each frame RunFrame updates the top form
// alone (it takes the keys and taps; the forms under it wait for it to close), then DrawAllForms
// draws them all onto the screen graphics. GetCurrentForm is the form being initialised, updated
// or drawn at the moment (the top form otherwise).
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.form
{
    public class FormManagerBase
    {
        // The stack the forms push to and pop from: the last one created.
        internal static FormManagerBase instance_;

        private readonly List<FormBase> forms_ = new List<FormBase>();
        private readonly Graphics screen_ = new Graphics(null);
        private FormBase current_;
        private int targetFps_ = 30;

        // Frames run so far.
        public int loopCounter_;

        public FormManagerBase()
        {
            instance_ = this;
        }

        public int GetFormsNum()
        {
            return forms_.Count;
        }

        public FormBase GetForm(int index)
        {
            return forms_[index];
        }

        public FormBase GetTopForm()
        {
            return forms_.Count > 0 ? forms_[forms_.Count - 1] : null;
        }

        public FormBase GetCurrentForm()
        {
            return current_ ?? GetTopForm();
        }

        public bool Push(FormBase form)
        {
            return Push(GetCurrentForm(), form);
        }

        // Puts form right above parent and initialises it: forms that one parent pushes one after
        // another show in that order (the first on top, the next when it closes). A form whose
        // parent is not on the stack goes on top.
        public bool Push(FormBase parent, FormBase form)
        {
            form.parent_ = parent;
            form.alive_ = true;
            int index = parent == null ? -1 : forms_.IndexOf(parent);
            forms_.Insert(index < 0 ? forms_.Count : index + 1, form);
            Run(form, () => form.Init());
            return true;
        }

        public bool Pop()
        {
            FormBase top = GetTopForm();
            return top != null && Pop(top);
        }

        // Removes form alone (the game pushes a new form and then pops the one that pushed it),
        // then resumes the new top form.
        public bool Pop(FormBase form)
        {
            if (!forms_.Contains(form)) return false;
            FormBase oldTop = GetTopForm();
            Remove(form);
            FormBase newTop = GetTopForm();
            if (newTop != null && newTop != oldTop) Run(newTop, () => newTop.Resume());
            return true;
        }

        // Replaces every form of the stack with form. Every caller passes false for option; what
        // true would change is not known.
        public bool ChangeCurrentForm(FormBase form, bool option)
        {
            RemoveAllForms();
            return Push(null, form);
        }

        public bool RemoveAllForms()
        {
            for (int i = forms_.Count - 1; i >= 0; i--)
            {
                Remove(forms_[i]);
            }
            return true;
        }

        public void SetTargetFps(int fps)
        {
            targetFps_ = fps;
        }

        public int GetTargetFps()
        {
            return targetFps_;
        }

        // Frames are run on demand, so the rate reached is the target rate.
        public int GetFps()
        {
            return targetFps_;
        }

        // One frame: the keys fed since the last frame become this frame's input, the top form is
        // updated (forms pushed during the frame start next frame), then all are drawn.
        public void RunFrame()
        {
            Canvas.GetInstance().UpdateKeys();
            loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
            FormBase top = GetTopForm();
            if (top != null) Run(top, () => top.Update());
            DrawAllForms();
        }

        // Hands an application event to the forms, top first, until one handles it.
        public bool ProcessEvent(AppEvent evt)
        {
            FormBase[] forms = forms_.ToArray();
            for (int i = forms.Length - 1; i >= 0; i--)
            {
                FormBase form = forms[i];
                if (!form.alive_) continue;
                bool handled = false;
                Run(form, () => handled = form.ProcessEvent(evt));
                if (handled) return true;
            }
            return false;
        }

        // Redraws the whole screen: the recorded text is cleared and every form draws, bottom first.
        public virtual void DrawAllForms()
        {
            Graphics.DrawnText.Clear();
            kairo.unity.graphics.Offscreen.NextFrame();
            foreach (FormBase form in forms_.ToArray())
            {
                if (!form.alive_) continue;
                screen_.ResetRender();
                Run(form, () => { form.Draw(screen_); return true; });
            }
        }

        private void Remove(FormBase form)
        {
            forms_.Remove(form);
            form.alive_ = false;
            Run(form, () => form.Finish());
        }

        private void Run(FormBase form, System.Func<bool> step)
        {
            FormBase saved = current_;
            current_ = form;
            try
            {
                step();
            }
            finally
            {
                current_ = saved;
            }
        }
    }
}
