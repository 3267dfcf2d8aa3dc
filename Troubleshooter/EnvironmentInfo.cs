/*
 * Logs one line that describes the IDE and runtime as soon as it is constructed, then logs the
 * IDE's startup-complete, begin-shutdown and mode-change events under the Environment tag until
 * Stop is called. The constructor logs before it subscribes, so the description line comes ahead
 * of any event line. Stop removes the same three handlers from the DTEEvents object kept in a
 * field. Each part of the description is read inside its own guard, so a failing read puts the
 * exception message in its place and the rest of the line is still built.
 */
using AddinsCommon;
using EnvDTE;
using EnvDTE80;
using System;

namespace TabsStudioTroubleshooter
{
    class EnvironmentInfo
    {
        DTE2 dte;
        BackgroundLogger logger;

        /// <summary>
        /// Both event objects are kept in fields so that Stop detaches the handlers from the same
        /// DTEEvents instance they were attached to.
        /// </summary>
        Events events;
        DTEEvents dteEvents;

        //------------------------------------------------------

        public EnvironmentInfo(DTE2 dte_, BackgroundLogger logger_)
        {
            dte = dte_;
            logger = logger_;

            Log(GetEnvironmentInfo());

            events = dte.Events;
            dteEvents = events.DTEEvents;
            dteEvents.OnStartupComplete += OnStartupComplete;
            dteEvents.OnBeginShutdown += OnBeginShutdown;
            dteEvents.ModeChanged += OnModeChanged;
        }

        public void Stop()
        {
            dteEvents.OnStartupComplete -= OnStartupComplete;
            dteEvents.OnBeginShutdown -= OnBeginShutdown;
            dteEvents.ModeChanged -= OnModeChanged;
        }

        //------------------------------------------------------

        void OnStartupComplete()
        {
            Log("StartupComplete");
        }

        void OnBeginShutdown()
        {
            Log("BeginShutdown");
        }

        void OnModeChanged(vsIDEMode LastMode)
        {
            Log("ModeChanged LastMode=" + LastMode);
        }

        //------------------------------------------------------

        void Log(string message)
        {
            logger.WriteLine(message, "Environment");
        }

        /// <summary>
        /// Example: with Version 10.0 and Edition Professional readable, the result reads "Name=…
        /// Version=10.0 Edition=Professional IsWpfShell=… IsExtension=… OS=… CLR=…"; if reading
        /// Version throws, "Version=" is followed by that exception's message.
        /// </summary>
        private string GetEnvironmentInfo()
        {
            string result = "";

            result += "Name=";
            try
            {
                result += dte.Name;
            }
            catch (Exception ex)
            {
                result += ex.Message;
            }

            result += " Version=";
            try
            {
                result += dte.Version;
            }
            catch (Exception ex)
            {
                result += ex.Message;
            }

            result += " Edition=";
            try
            {
                result += dte.Edition;
            }
            catch (Exception ex)
            {
                result += ex.Message;
            }

            try
            {
                VsVersion vsVersion = new VsVersion(dte);
                result += " IsWpfShell=" + vsVersion.IsWpfShell() + " IsExtension=" + vsVersion.IsExtension();
            }
            catch (Exception ex)
            {
                // If creating VsVersion or either query throws, one "VsVersion=" entry with the
                // message replaces both flags.
                result += " VsVersion=" + ex.Message;
            }

            result += " OS=" + Environment.OSVersion + " CLR=" + Environment.Version;

            return result;
        }
    }
}
