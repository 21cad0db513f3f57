// Stand-in for the framework's Http. The game server is a folder (kairo.unity.system.KairoBase)
// that answers every request it serves, so the one way a request fails is the network's: the
// folder cannot be used. The error code is then NETWORK_ERROR (neither 0 "error" nor 2 "server
// message") and there is no server error text. Pop* read the error and leave that state.
namespace kairo.unity.io
{
    public static class Http
    {
        private const int NETWORK_ERROR = -1;

        public static int GetErrorCode()
        {
            return NETWORK_ERROR;
        }

        public static int PopErrorCode()
        {
            return NETWORK_ERROR;
        }

        public static string GetErrorText()
        {
            return null;
        }

        public static string PopErrorText()
        {
            return null;
        }

        // A request is answered at once (a folder is read or written), so none is left to interrupt.
        public static void Interrupt()
        {
        }
    }
}
