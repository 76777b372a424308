/*
 * Collects Trace output for a test: the constructor joins the process-wide Trace.Listeners and
 * Dispose leaves it, so a using block bounds the capture.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrugLib.Tests
{
    /// <summary>
    /// Collects what LogStream writes while it is open.
    /// </summary>
    sealed class LogCapture : TraceListener
    {
        public readonly List<string> Lines = new List<string>();

        public LogCapture()
        {
            Trace.Listeners.Add(this);
        }

        /// <summary>
        /// Write and WriteLine each add one entry, so Lines counts writes.
        /// </summary>
        public override void Write(string message)
        {
            Lines.Add(message);
        }

        public override void WriteLine(string message)
        {
            Lines.Add(message);
        }

        protected override void Dispose(bool disposing)
        {
            Trace.Listeners.Remove(this);
            base.Dispose(disposing);
        }
    }
}
