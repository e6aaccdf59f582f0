using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Allemex.Diagnostics
{
    /// <summary>
    /// Prefixes each line with a local timestamp, moves Trace indentation after that timestamp, and
    /// flushes after every line.
    /// </summary>
    public class TextWriterTraceListenerWithTime : TextWriterTraceListener
    {
        bool m_autoFilter;
        TraceSwitch m_traceSwitch;
        static bool MillisecondLevelDetail = true;

        /// <summary>
        /// Controls whether we use the "TraceLevel" switch
        /// to automatically filter by Level
        /// </summary>
        /// <remarks>
        /// Providing a virtual bool property will allow
        /// our clients to override this behavior if needed
        /// -- rather than rewriting a lot of code!
        /// </remarks>
        public bool AutoFilter {
            get {
                return m_autoFilter;
            }
            set {
                if (m_autoFilter != value) {
                    m_autoFilter = value;
                    if (m_autoFilter == true) {
                        // Turning the filter on builds a fresh switch from configuration. Turning
                        // it off keeps the old switch object.
                        m_traceSwitch = new TraceSwitch("TraceLevel", "Level of tracing");
                    }
                }
            }
        }

        public TextWriterTraceListenerWithTime()
        {
            Initialize();
        }

        public TextWriterTraceListenerWithTime(Stream stream)
            : base(stream)
        {
            Initialize();
        }

        public TextWriterTraceListenerWithTime(string fileName)
            : base(fileName)
        {
            Initialize();
        }

        public TextWriterTraceListenerWithTime(TextWriter writer)
            : base(writer)
        {
            Initialize();
        }

        public TextWriterTraceListenerWithTime(Stream stream, string name)
            : base(stream, name)
        {
            Initialize();
        }

        public TextWriterTraceListenerWithTime(string fileName, string name)
            : base(fileName, name)
        {
            Initialize();
        }

        public TextWriterTraceListenerWithTime(TextWriter writer, string name)
            : base(writer, name)
        {
            Initialize();
        }

        #region WriteLine

        public override void WriteLine(string message)
        {
            // Plain Trace.WriteLine calls are only dropped when the switch is Off; every other
            // level lets them through.
            if (AutoFilter == true && m_traceSwitch.Level == TraceLevel.Off) {
                return;
            }

            DoWrite(message);
        }

        /// <summary>
        /// This is a new method we add for additional verbosity
        /// </summary>
        public void WriteLine(TraceLevel level, string message)
        {
            // A message passes when its level is at or below the switch. With the switch at
            // Warning, Error and Warning are written and Info is dropped.
            if (AutoFilter == true && level > m_traceSwitch.Level) {
                return;
            }

            DoWrite(message);
        }

        #endregion

        private void DoWrite(string message)
        {
            // The indent level is global to all listeners. It is zeroed before the timestamp so the
            // base class adds no indent, and the same width is written as spaces after the
            // timestamp. Level 2 with IndentSize 4 gives 8 spaces.
            int indentLevel = Trace.IndentLevel;
            if (indentLevel > 0) {
                Trace.IndentLevel = 0;
            }

            if (MillisecondLevelDetail == false) {
                Write((DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss - ", System.Globalization.CultureInfo.CurrentCulture)));
            }

            else {
                DateTime date = DateTime.Now;
                // Milliseconds are appended without padding, so 7 ms prints as ":7", not ":007".
                string formatted = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1} - ", date.ToString("MM/dd/yyyy HH:mm:ss:", System.Globalization.CultureInfo.CurrentCulture), date.Millisecond);
                Write(formatted); 
            }

            // Write out indentation information with 0 padding
            if (indentLevel > 0) {
                string indentFormat = "{0,-" + (indentLevel * Trace.IndentSize) + ":G}{1}";
                message = string.Format(CultureInfo.CurrentUICulture, indentFormat, string.Empty, message);
            }

            base.WriteLine(message);

            // Restore indent
            if (indentLevel > 0) {
                Trace.IndentLevel = indentLevel;
            }

            // Flushing every line keeps the file current if the process ends abruptly.
            Flush();
        }

        /// <summary>
        /// Initialize defaults for this class
        /// </summary>
        /// <remarks>
        /// Defaults to true, but client can set AutoFilter = false to handle
        /// Trace.WriteLine() in their own way
        /// </remarks>
        void Initialize()
        {
            // Set through the property so the switch gets created; m_autoFilter starts false, so
            // the setter sees a change.
            AutoFilter = true;
        }
    }
}
