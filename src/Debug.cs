using System;
using System.Diagnostics;

namespace RENVOTIX
{
    /// <summary>
    /// Plain logging to standard error.
    /// </summary>
    public static class Debug
    {
        public static void LogError(string szMessage)
        {
            Console.Error.WriteLine("[ERROR] " + szMessage);
        }

        /// <summary>
        /// Compiled only into DEBUG builds: elsewhere the call, with its argument, is left out.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Assert(bool bCondition)
        {
            if (!bCondition)
                LogError("Assertion failed: " + Environment.StackTrace);
        }
    }
}
