using System.Diagnostics;

namespace UtilLib
{
    /// <summary>
    /// Callers go on after a failed assert and return a fallback, so a failure is logged, not thrown.
    /// </summary>
    public static class Custom_Assert
    {
        public static void ASSERT(bool condition)
        {
            if (!condition)
                LogStream.Log("Assertion failed at " + new StackTrace(1, true).GetFrame(0));
        }
    }
}
