using System.Diagnostics;

namespace UtilLib
{
    /// <summary>
    /// The program's log. Lines go to the trace listeners, so the host program chooses where they end up.
    /// </summary>
    public static class LogStream
    {
        public static void Log(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
