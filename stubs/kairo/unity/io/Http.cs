// Stand-in for the framework's Http: offline. There is no network, so every request has failed
// the way it does with no connection: the error code is NETWORK_ERROR (neither 0 "error" nor 2
// "server message") and there is no server error text. Pop* read the error and leave that state.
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

        // No request is ever running, so there is nothing to interrupt.
        public static void Interrupt()
        {
        }
    }
}
