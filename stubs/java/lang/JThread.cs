// Stand-in for java.lang.Thread: runs a JRunnable on a real background thread.
namespace java.lang
{
    public class JThread
    {
        private readonly System.Threading.Thread thread_;

        public JThread(JRunnable target)
        {
            thread_ = new System.Threading.Thread(target.Run);
            thread_.IsBackground = true;
        }

        public void Start()
        {
            thread_.Start();
        }

        // Wakes the thread from a sleep or wait with an exception, as Java's interrupt does.
        public void Interrupt()
        {
            thread_.Interrupt();
        }

        public static void Sleep(long millis)
        {
            System.Threading.Thread.Sleep(System.TimeSpan.FromMilliseconds(millis));
        }
    }
}
