/*
 * Writes debug messages to the System.Diagnostics trace listeners under one fixed category name.
 */
using System.Diagnostics;

namespace SPTwitterAuthSPSVB2013.classes
{
    public static class Logger
    {
        public static void WriteDebug(string message)
        {
            Trace.WriteLine(message, "SPTwitterAuthSPSVB2013");
        }
    }
}
