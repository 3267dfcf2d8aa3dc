/*
 * Routes WPF trace output into the BackgroundLogger. Write and WriteLine both forward the text as
 * a separate entry tagged "WPF", so a trace split over several Write calls appears as several
 * entries.
 */
using System.Diagnostics;

namespace TabsStudioTroubleshooter
{
    class LogTraceListener : TraceListener
    {
        BackgroundLogger logger;

        public LogTraceListener(BackgroundLogger logger_)
        {
            logger = logger_;
        }

        public override void Write(string message)
        {
            logger.WriteLine(message, "WPF");
        }

        public override void WriteLine(string message)
        {
            logger.WriteLine(message, "WPF");
        }
    }
}
