// Stand-in for the framework's application object: one instance (GetCurrentApp) that owns the
// frame loop's work queue. RunOnUiThread and RunOnUpdate queue work; the host calls RunFrame
// once a frame, on its frame-loop thread, to run the queued work in order and count the frame.
using System;
using System.Collections.Generic;
using System.Threading;

namespace kairo.unity.util
{
    public class IApplication
    {
        private static readonly IApplication current_ = new IApplication();

        private readonly Queue<Action> queue_ = new Queue<Action>();
        private int totalFrames_;
        private volatile Thread loopThread_;

        private IApplication()
        {
        }

        public static IApplication GetCurrentApp()
        {
            return current_;
        }

        // Runs action on the frame loop. With wait, the caller blocks until it has run; called
        // from the frame loop itself (or before the first frame), it runs at once.
        public void RunOnUiThread(Action action, bool wait)
        {
            if (wait && (loopThread_ == null || Thread.CurrentThread == loopThread_))
            {
                action();
                return;
            }
            if (!wait)
            {
                Enqueue(action);
                return;
            }
            using (ManualResetEventSlim done = new ManualResetEventSlim(false))
            {
                Exception error = null;
                Enqueue(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
                if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        // Runs action on the frame loop at the next frame.
        public void RunOnUpdate(Action action)
        {
            Enqueue(action);
        }

        // Frames run so far.
        public int GetTotalFrames()
        {
            return Volatile.Read(ref totalFrames_);
        }

        // The screen's orientation for the orientation lock: the game view is portrait (1).
        public int GetOrientation()
        {
            return 1;
        }

        public string GetPackageName()
        {
            System.Reflection.Assembly a = System.Reflection.Assembly.GetEntryAssembly();
            return a == null ? "app" : a.GetName().Name;
        }

        // Called by the host once a frame on its frame-loop thread: runs the work queued before
        // this call (work queued meanwhile waits for the next frame), then counts the frame.
        public void RunFrame()
        {
            loopThread_ = Thread.CurrentThread;
            Action[] work;
            lock (queue_)
            {
                work = queue_.ToArray();
                queue_.Clear();
            }
            foreach (Action a in work) a();
            Interlocked.Increment(ref totalFrames_);
        }

        private void Enqueue(Action action)
        {
            lock (queue_) queue_.Enqueue(action);
        }
    }
}
