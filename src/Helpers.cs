/*
 * Holds one TraceSource, named AllemexLibrary and created once, for the library's internal
 * tracing.
 */
using System.Diagnostics;
namespace Allemex {
    internal static class Helpers {
        public static TraceSource Tracer {
            get { return _tracer; }
        }

        private static TraceSource _tracer = new TraceSource("AllemexLibrary");
    }
}
