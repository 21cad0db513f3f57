// Stand-in for the framework's FormBase: a screen on the form stack. The stack calls Init when
// the form is pushed, Update and Draw every frame, Resume when the forms above it are gone and
// Finish when it is removed.
using kairo.unity.ui;
using kairo.unity.surface;

namespace kairo.unity.form
{
    public class FormBase
    {
        private readonly int id_;
        internal bool alive_;
        internal FormBase parent_;

        public FormBase(int id)
        {
            id_ = id;
        }

        public int GetId()
        {
            return id_;
        }

        // True from the push until the form is removed from the stack.
        public bool IsAlive()
        {
            return alive_;
        }

        // True while this form is the top of the stack.
        public bool Active()
        {
            return FormManagerBase.instance_ != null && FormManagerBase.instance_.GetTopForm() == this;
        }

        // Pushes form as a child of this one.
        public bool Push(FormBase form)
        {
            return FormManagerBase.instance_.Push(this, form);
        }

        // Removes this form (and the forms pushed from it) from the stack.
        public bool Pop()
        {
            return FormManagerBase.instance_.Pop(this);
        }

        public virtual bool Init()
        {
            return true;
        }

        public virtual bool Update()
        {
            return true;
        }

        public virtual void Draw(Graphics g)
        {
        }

        public virtual bool Resume()
        {
            return true;
        }

        public virtual bool Finish()
        {
            return true;
        }

        // The device back key; true when the form handled it.
        public virtual bool ProcessBackKey()
        {
            return false;
        }

        // An application event; true when the form handled it.
        public virtual bool ProcessEvent(AppEvent evt)
        {
            return false;
        }

        // A touch on one of the form's touch areas; false when the form handled it.
        public virtual bool OnTouchEvent(TouchEvent e)
        {
            return true;
        }
    }
}
