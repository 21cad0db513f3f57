// Stand-in for the framework's connection to the game server: offline. There is never anything
// queued to send, and a connection fails as with no network.
namespace kairo.unity.system
{
    public static class KairoBase
    {
        public static void ExecuteAsyncConnects()
        {
        }

        public static void Connect(string address)
        {
            throw new System.IO.IOException("no network");
        }
    }
}
