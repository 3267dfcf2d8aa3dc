/*
 * Implements the Tabs Studio add-in entry points. OnConnection loads the options and starts the
 * background logger. It then attaches the logger to ten WPF trace sources and to window, document,
 * command, engine and solution event listeners. OnDisconnection detaches all of these and only
 * then stops the logger. The same Options instance is shared with the options dialog, Configure
 * saves it when the dialog is accepted, and WriteLine lets the engine log through the same queue
 * with a "Tabs Studio, " tag prefix.
 */
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using TabsStudioExt;
using EnvDTE80;
using System.Diagnostics;
using EnvDTE;

namespace TabsStudioTroubleshooter
{
    public class Troubleshooter : ITabsStudioAddin, ILogger, IConfigurable
    {
        List<TraceSource> traceSources;

        OptionsStorage storage;
        Options options;

        BackgroundLogger backgroundLogger;

        LogTraceListener logTraceListener;
        WindowEventsListener windowEventsListener;
        DocumentEventsListener documentEventsListener;
        CommandEventsListener commandEventsListener;
        EngineListener engineListener;
        EnvironmentInfo environmentInfo;
        SolutionEventsListener solutionEventsListener;

        IVsSolution vsSolution;
        uint sinkCookie;

        public Troubleshooter()
        {
            traceSources = new List<TraceSource>();
            traceSources.Add(PresentationTraceSources.AnimationSource);
            traceSources.Add(PresentationTraceSources.DataBindingSource);
            traceSources.Add(PresentationTraceSources.DependencyPropertySource);
            traceSources.Add(PresentationTraceSources.DocumentsSource);
            traceSources.Add(PresentationTraceSources.FreezableSource);
            traceSources.Add(PresentationTraceSources.HwndHostSource);
            traceSources.Add(PresentationTraceSources.MarkupSource);
            traceSources.Add(PresentationTraceSources.NameScopeSource);
            traceSources.Add(PresentationTraceSources.ResourceDictionarySource);
            traceSources.Add(PresentationTraceSources.RoutedEventSource);
        }

        //----------------------------------------

        public void OnConnection(ITabsStudioEngine engine, DTE2 dte)
        {
            storage = new OptionsStorage(engine.GetAddinSettingsDirectory());
            // Options must be loaded before ListenSource runs, because ListenSource reads
            // traceAllWPFLevels to set each source's level.
            options = storage.Load();

            backgroundLogger = new BackgroundLogger();
            // The listener must exist before the loop below adds it to every source.
            logTraceListener = new LogTraceListener(backgroundLogger);
            backgroundLogger.WriteLine("OnConnection", "Troubleshooter, begin");

            environmentInfo = new EnvironmentInfo(dte, backgroundLogger);

            PresentationTraceSources.Refresh();

            foreach (var source in traceSources)
            {
                ListenSource(source);
            }

            // RenderCapability.Tier keeps the rendering tier in its high word, so a value of
            // 0x00020000 shifts down to 2.
            backgroundLogger.WriteLine("WPF Tier = " + (RenderCapability.Tier >> 16), "Troubleshooter");

            // Failures while building the listeners are swallowed. A listener not yet built stays
            // null, which is why OnDisconnection null-checks them.
            try
            {
                Init(engine, dte);
            }
            catch (Exception )
            {
            }
        }

        void Init(ITabsStudioEngine engine, DTE2 dte)
        {
            windowEventsListener = new WindowEventsListener(dte, backgroundLogger);
            documentEventsListener = new DocumentEventsListener(dte, backgroundLogger);
            commandEventsListener = new CommandEventsListener(dte, backgroundLogger);
            engineListener = new EngineListener(engine, backgroundLogger);

            solutionEventsListener = new SolutionEventsListener(backgroundLogger);

            IServiceProvider Site = new Microsoft.VisualStudio.Shell.ServiceProvider(dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            vsSolution = Site.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolution)) as IVsSolution;

            // The cookie identifies this registration and is what UnadviseSolutionEvents takes in
            // OnDisconnection.
            vsSolution.AdviseSolutionEvents(solutionEventsListener, out sinkCookie);
        }

        //---------------------------------------------

        public void OnDisconnection()
        {
            if (vsSolution != null)
            {
                vsSolution.UnadviseSolutionEvents(sinkCookie);
            }

            if (engineListener != null)
                engineListener.Stop();

            if (commandEventsListener != null)
                commandEventsListener.Stop();

            if (documentEventsListener != null)
                documentEventsListener.Stop();

            if (windowEventsListener != null)
                windowEventsListener.Stop();

            // Trace sources and event handlers are detached before the final message and Stop, so
            // no handler enqueues entries after the worker thread has ended.
            foreach (var source in traceSources)
            {
                StopListeningSource(source);
            }

            // environmentInfo is created before Init's try, so unlike the listeners it is not
            // null-checked here.
            environmentInfo.Stop();

            backgroundLogger.WriteLine("OnDisconnection", "Troubleshooter, end");

            backgroundLogger.Stop();
        }

        void ListenSource(TraceSource source)
        {
            // Clearing first removes any listener already attached to the shared WPF source, so
            // its output reaches only this add-in's listener.
            source.Listeners.Clear();
            source.Listeners.Add(logTraceListener);
            // By default only warning, error and critical events pass, and the option widens this
            // to every level. The level is applied only here, so a change made through Configure
            // takes effect at the next OnConnection.
            source.Switch.Level = options.traceAllWPFLevels ?
                SourceLevels.All :
                SourceLevels.Warning | SourceLevels.Error | SourceLevels.Critical;
        }

        void StopListeningSource(TraceSource source)
        {
            source.Listeners.Clear();
            source.Switch.Level = SourceLevels.Off;
        }

        public void WriteLine(string message, string tags)
        {
            backgroundLogger.WriteLine(message, "Tabs Studio, " + tags);
        }

        public void Configure(System.Windows.Window parent)
        {
            OptionsDialog dlg = new OptionsDialog(options);
            dlg.Owner = parent;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            bool? r = dlg.ShowDialog();
            // The dialog has already changed options in place, and a true result comes only from
            // its button, so this step just persists the object.
            if (r.HasValue && r.Value)
            {
                storage.Save(options);
            }
        }
    }
}
