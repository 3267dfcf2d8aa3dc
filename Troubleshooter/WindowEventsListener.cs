/*
 * Logs window activation, creation, closing and move events from DTE into the shared
 * BackgroundLogger under "WindowEvents", describing each window by kind, type, object kind and
 * whether it has a document. Object-kind GUIDs are translated to readable names through a table
 * built once in the constructor. The table draws on public GUID constants of VSConstants,
 * GUID-shaped string constants of EnvDTE.Constants, and editor and tool-window keys under HKLM,
 * and the first source to supply a GUID keeps its name. Stop removes the four handlers from the
 * stored WindowEvents object.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TabsStudioTroubleshooter
{
    class WindowEventsListener
    {
        DTE2 dte;
        BackgroundLogger logger;

        Events events;
        WindowEvents windowEvents;

        Dictionary<Guid, string> objectKinds;

        //------------------------------------------------------

        public WindowEventsListener(DTE2 dte_, BackgroundLogger logger_)
        {
            dte = dte_;
            logger = logger_;

            // Runs after logger is assigned, because registry failures inside it are logged. It
            // reflects over two constant classes and reads the registry, so it is the costly part
            // of construction.
            InitObjectKinds();

            events = dte.Events;
            windowEvents = events.get_WindowEvents(null);
            windowEvents.WindowActivated += OnWindowActivated;
            windowEvents.WindowClosing += OnWindowClosing;
            windowEvents.WindowCreated += OnWindowCreated;
            windowEvents.WindowMoved += OnWindowMoved;
        }

        public void Stop()
        {
            windowEvents.WindowActivated -= OnWindowActivated;
            windowEvents.WindowClosing -= OnWindowClosing;
            windowEvents.WindowCreated -= OnWindowCreated;
            windowEvents.WindowMoved -= OnWindowMoved;
        }

        //------------------------------------------------------

        void OnWindowActivated(Window wgot, Window wlost)
        {
            // The window losing focus is logged before the one gaining it, as "WindowActivated
            // Kind=… -> Kind=…"; either side may be null and then shows "null".
            Log("WindowActivated " + GetWindowInfo(wlost) + " -> " + GetWindowInfo(wgot));
        }

        void OnWindowClosing(Window w)
        {
            Log("WindowClosing " + GetWindowInfo(w));
        }

        void OnWindowCreated(Window w)
        {
            Log("WindowCreated " + GetWindowInfo(w));
        }

        void OnWindowMoved(Window w, int top, int left, int width, int height)
        {
            // Only the window description is logged; the position and size arguments are ignored.
            Log("WindowMoved " + GetWindowInfo(w));
        }

        //------------------------------------------------------

        private void Log(string message)
        {
            logger.WriteLine(message, "WindowEvents");
        }

        /// <summary>
        /// Each property read has its own try, so a window that throws on one property still
        /// reports the others, with the exception message in place of the failing value.
        /// </summary>
        private string GetWindowInfo(Window w)
        {
            if (w == null)
                return "null";

            string result = "";

            result += "Kind=";
            try
            {
                result += w.Kind;
            }
            catch (Exception ex)
            {
                result += ex.Message;
            }

            result += " Type=";
            try
            {
                result += w.Type;
            }
            catch (Exception ex)
            {
                result += ex.Message;
            }

            result += " ObjectKind=";
            try
            {
                result += ExplainObjectKind(w.ObjectKind);
            }
            catch (Exception ex)
            {
                result += ex.Message;
            }

            result += " Document=";
            try
            {
                // Only whether a document is attached is logged, never its name.
                result += w.Document == null ? "NoDoc" : "Doc";
            }
            catch (Exception ex)
            {
                result += ex.Message;
            }

            return result;
        }

        private string ExplainObjectKind(string kind)
        {
            string result = kind;

            string explanation;
            // Parsing into a Guid makes the lookup ignore braces and letter case. A kind string
            // that is not a GUID throws FormatException here, and GetWindowInfo logs that message
            // instead.
            if (objectKinds.TryGetValue(new Guid(kind), out explanation))
                result = explanation;

            return result;
        }

        private void InitObjectKinds()
        {
            objectKinds = new Dictionary<Guid, string>();

            // guids
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public;
            // Reads every public static field of VSConstants and keeps those whose value is a
            // Guid, named after the field.
            foreach (FieldInfo fi in typeof(VSConstants).GetFields(flags))
            {
                object o = fi.GetValue(null);
                if (o != null && o is Guid)
                {
                    // unfortunately there are a few duplicates for the empty guid, ignore those
                    Guid guid = (Guid)o;
                    // ContainsKey keeps the first field name seen for each GUID, so later sources
                    // never overwrite earlier names.
                    if (!objectKinds.ContainsKey(guid))
                        objectKinds.Add(guid, fi.Name);
                }
            }

            foreach (FieldInfo fi in typeof(EnvDTE.Constants).GetFields(flags))
            {
                object o = fi.GetValue(null);
                if (o != null && o is string)
                {
                    try
                    {
                        // A string constant that does not parse as a GUID makes the constructor
                        // throw, and the catch skips it.
                        Guid guid = new Guid(o as string);
                        if (!objectKinds.ContainsKey(guid))
                            objectKinds.Add(guid, fi.Name);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            try
            {
                // editors
                Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\9.0\Editors");
                // OpenSubKey returns null when the key is missing, so GetSubKeyNames then throws
                // and the outer catch logs the failure instead of aborting construction.
                foreach (string guidString in k.GetSubKeyNames())
                {
                    try
                    {
                        Guid guid = new Guid(guidString);
                        if (!objectKinds.ContainsKey(guid))
                            objectKinds.Add(guid, k.OpenSubKey(guidString).GetValue(null).ToString());
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Editors enumeration in registry failed: " + ex.Message);
            }

            try
            {
                // ToolWindows
                Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\9.0\ToolWindows");
                foreach (string guidString in k.GetSubKeyNames())
                {
                    try
                    {
                        Guid guid = new Guid(guidString);
                        if (!objectKinds.ContainsKey(guid))
                            objectKinds.Add(guid, k.OpenSubKey(guidString).GetValue("Name").ToString());
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                Log("ToolWindows enumeration in registry failed: " + ex.Message);
            }
        }
    }
}
