using System.Diagnostics;

namespace Allemex.Diagnostics
{
    /// <summary>
    /// Provide singleton access for trace levels for our app
    /// </summary>
    /// <remarks>
    /// TraceLevels: Off(0), Error(1), Warning(2), Info(3), Verbose(4)
    /// https://msdn.microsoft.com/en-us/library/system.diagnostics.traceswitch(v=vs.110).aspx
    /// </remarks>
    public static class GFTrace {
        public static TraceSwitch TraceLevel {
            get {
                return g_traceSwitch;
            }
        }

        /// <summary>
        /// Its level comes from the switch named "TraceLevel" in the app configuration, read when
        /// first used.
        /// </summary>
        private static TraceSwitch g_traceSwitch =
            new TraceSwitch("TraceLevel", "Level of tracing");
    }
}
