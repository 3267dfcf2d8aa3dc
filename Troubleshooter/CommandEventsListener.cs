/*
 * Logs BeforeExecute and AfterExecute command events from DTE into the shared BackgroundLogger
 * under the "CommandEvents" tag, each entry carrying the command's name when it can be resolved.
 * The Events and CommandEvents objects are kept in fields so that Stop detaches from the same
 * object the constructor attached to.
 */
using EnvDTE;
using EnvDTE80;
using System;

namespace TabsStudioTroubleshooter
{
    class CommandEventsListener
    {
        DTE2 dte;
        BackgroundLogger logger;

        Events events;
        CommandEvents commandEvents;
        Commands2 commands;

        //------------------------------------------------------

        public CommandEventsListener(DTE2 dte_, BackgroundLogger logger_)
        {
            dte = dte_;
            logger = logger_;

            // The as cast gives null when the collection is not a Commands2. GetCommandInfo then
            // logs an empty name instead of failing.
            commands = dte.Commands as Commands2;

            events = dte.Events;
            commandEvents = events.get_CommandEvents("{00000000-0000-0000-0000-000000000000}", 0);
            commandEvents.AfterExecute += OnAfterExecute;
            commandEvents.BeforeExecute += OnBeforeExecute;
        }

        public void Stop()
        {
            commandEvents.AfterExecute -= OnAfterExecute;
            commandEvents.BeforeExecute -= OnBeforeExecute;
        }

        //------------------------------------------------------

        void OnAfterExecute(string Guid, int ID, object CustomIn, object CustomOut)
        {
            Log("AfterExecute " + GetCommandInfo(Guid, ID));
        }

        /// <summary>
        /// CancelDefault is left untouched, so logging never cancels the command.
        /// </summary>
        void OnBeforeExecute(string Guid, int ID, object CustomIn, object CustomOut, ref bool CancelDefault)
        {
            Log("BeforeExecute " + GetCommandInfo(Guid, ID));
        }

        //------------------------------------------------------

        void Log(string message)
        {
            logger.WriteLine(message, "CommandEvents");
        }

        private string GetCommandInfo(string Guid, int ID)
        {
            if (Guid == null)
                return "null";

            string result = "";

            if (commands != null)
            {
                try
                {
                    // A lookup that throws, for example for a Guid/ID pair with no matching
                    // command, puts the exception message in the log in place of the name.
                    result += commands.Item(Guid, ID).Name;
                }
                catch (Exception ex)
                {
                    result += ex.Message;
                }
            }

            return result;
        }
    }
}
