// Stand-in for the framework's Log: writes messages (and exceptions) to standard error.
using System;

namespace kairo.unity.util
{
    public static class Log
    {
        public static void Info(object message)
        {
            Console.Error.WriteLine("[Info] " + message);
        }

        public static void Info(string message, Exception e)
        {
            Console.Error.WriteLine("[Info] " + message + (e == null ? "" : " " + e));
        }
    }
}
