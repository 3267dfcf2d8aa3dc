/*
 * Appends batches of log entries to a fixed file in the temp directory. The file is opened in
 * append mode for each batch and closed again afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TabsStudioTroubleshooter
{
    class Logger
    {
        string path;

        public Logger()
        {
            path = Path.Combine(Path.GetTempPath(), "TabsStudioTroubleshooter.log");
        }

        // Appends each entry as one line: time, tags, message
        public void WriteLines(Queue<LogEntry> entries)
        {
            // Any failure while opening or writing the file drops the rest of the batch without
            // reporting it.
            try
            {
                using (var writer = new StreamWriter(path, true))
                {
                    foreach (var entry in entries)
                    {
                        writer.WriteLine(entry.time.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + entry.tags + "] " + entry.message);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
