/*
 * Sends composite-format messages to System.Diagnostics.Trace as information (I) or warning (W)
 * entries for the configured listeners.
 */
using System.Diagnostics;

namespace IXVEVO.SCCM.Asset.Log
{
    public static class Logger
    {
        public static void I(string format, params object[] args)
        {
            Trace.TraceInformation(format, args);
        }

        public static void W(string format, params object[] args)
        {
            Trace.TraceWarning(format, args);
        }
    }
}
