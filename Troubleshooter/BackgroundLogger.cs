/*
 * Moves log writing off the calling thread. WriteLine stamps each message with the time and queues
 * it under a lock, then signals a worker thread. The worker drains the whole queue in one batch
 * and hands it to Logger.WriteLines. Stop signals the worker and joins it, and the worker thread
 * ends only through Stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TabsStudioTroubleshooter
{
    class BackgroundLogger
    {
        Logger logger;
        Queue<LogEntry> queue;
        Object queueGuard;
        AutoResetEvent haveJob;
        AutoResetEvent shouldStop;
        Thread t;

        public BackgroundLogger()
        {
            logger = new Logger();
            queue = new Queue<LogEntry>();
            queueGuard = new Object();
            haveJob = new AutoResetEvent(false);
            shouldStop = new AutoResetEvent(false);

            t = new Thread(ThreadProc);
            t.Start();
        }

        //----------------------------------

        public void WriteLine(string message, string tags)
        {
            lock (queueGuard)
                queue.Enqueue(new LogEntry(DateTime.Now, message, tags));
            // An auto-reset event merges several Set calls made before the worker wakes into one
            // wake-up, which is why DoThreadJob drains everything rather than one entry.
            haveJob.Set();
        }

        public void Stop()
        {
            shouldStop.Set();
            t.Join();
        }

        //----------------------------------

        void ThreadProc()
        {
            WaitHandle[] waitHandles = new WaitHandle[] { haveJob, shouldStop };

            int r;
            do
            {
                // WaitAny returns the lowest signaled index. When a job and a stop are both
                // pending, the job is written first and the next pass sees the still-set stop
                // event, so a WriteLine made just before Stop still reaches the logger.
                r = WaitHandle.WaitAny(waitHandles);
                if (r == 0)
                {
                    DoThreadJob();
                }
            }
            while (r != 1);
        }

        void DoThreadJob()
        {
            Queue<LogEntry> localQueue = new Queue<LogEntry>();

            // The lock is held only while entries move to a local queue, so WriteLine callers
            // never wait while logger.WriteLines runs.
            lock (queueGuard)
            {
                while (queue.Count > 0)
                {
                    localQueue.Enqueue(queue.Dequeue());
                }
            }

            logger.WriteLines(localQueue);
        }
    }
}
