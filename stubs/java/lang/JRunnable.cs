// Stand-in for java.lang.Runnable: work a JThread runs.
namespace java.lang
{
    public interface JRunnable
    {
        void Run();
    }
}
