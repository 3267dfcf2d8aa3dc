/*
 * Holds one queued log message, the local time WriteLine stamped on it and its tag string, on its
 * way from BackgroundLogger to Logger.
 */
using System;

namespace TabsStudioTroubleshooter
{
    class LogEntry
    {
        public DateTime time;
        public String message;
        public String tags;

        public LogEntry(DateTime time_, String message_, String tags_)
        {
            time = time_;
            message = message_;
            tags = tags_;
        }
    }
}
