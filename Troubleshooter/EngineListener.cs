/*
 * Subscribes to ten tab-related events of the Tabs Studio engine and writes one entry per event to
 * the shared BackgroundLogger under the "Engine" tag. Tab and tab-extension events log the file
 * extension taken from the item's untransformed title. Tabs-collection and context-menu events log
 * only the event name. Stop removes the same ten handlers from the same engine reference.
 */
using EnvDTE;
using System;
using TabsStudioExt;

namespace TabsStudioTroubleshooter
{
    class EngineListener
    {
        ITabsStudioEngine engine;
        BackgroundLogger logger;

        //------------------------------------------------------

        public EngineListener(ITabsStudioEngine engine_, BackgroundLogger logger_)
        {
            engine = engine_;
            logger = logger_;

            // Each handler is an instance method group, and -= with the same method group builds
            // an equal delegate, so Stop can remove each handler without storing it.
            engine.TabExtensionCreated += OnTabExtensionCreated;
            engine.TabExtensionDestroyed += OnTabExtensionDestroyed;
            engine.TabExtensionRenamed += OnTabExtensionRenamed;
            engine.TabCreated += OnTabCreated;
            engine.TabDestroyed += OnTabDestroyed;
            engine.TabRenamed += OnTabRenamed;
            engine.TabsCreated += OnTabsCreated;
            engine.TabsDestroyed += OnTabsDestroyed;
            engine.OpeningTabContextMenu += OnOpeningTabContextMenu;
            engine.OpeningTabExtensionContextMenu += OnOpeningTabExtensionContextMenu;
        }

        public void Stop()
        {
            engine.TabExtensionCreated -= OnTabExtensionCreated;
            engine.TabExtensionDestroyed -= OnTabExtensionDestroyed;
            engine.TabExtensionRenamed -= OnTabExtensionRenamed;
            engine.TabCreated -= OnTabCreated;
            engine.TabDestroyed -= OnTabDestroyed;
            engine.TabRenamed -= OnTabRenamed;
            engine.TabsCreated -= OnTabsCreated;
            engine.TabsDestroyed -= OnTabsDestroyed;
            engine.OpeningTabContextMenu -= OnOpeningTabContextMenu;
            engine.OpeningTabExtensionContextMenu -= OnOpeningTabExtensionContextMenu;
        }

        //------------------------------------------------------

        private void OnTabExtensionCreated(Object sender, TabExtensionEventArgs e)
        {
            Log("TabExtensionCreated " + GetExtensionInfo(e));
        }

        private void OnTabExtensionDestroyed(object sender, TabExtensionEventArgs e)
        {
            Log("TabExtensionDestroyed " + GetExtensionInfo(e));
        }

        private void OnTabExtensionRenamed(object sender, TabExtensionEventArgs e)
        {
            Log("TabExtensionRenamed " + GetExtensionInfo(e));
        }

        private void OnTabCreated(object sender, TabEventArgs e)
        {
            Log("TabCreated " + GetTabInfo(e));
        }

        private void OnTabDestroyed(object sender, TabEventArgs e)
        {
            Log("TabDestroyed " + GetTabInfo(e));
        }

        private void OnTabRenamed(object sender, TabEventArgs e)
        {
            Log("TabRenamed " + GetTabInfo(e));
        }

        private void OnTabsCreated(object sender, TabsEventArgs e)
        {
            // TabsEventArgs is not inspected; only the event name is logged.
            Log("TabsCreated");
        }

        private void OnTabsDestroyed(object sender, TabsEventArgs e)
        {
            Log("TabsDestroyed");
        }

        private void OnOpeningTabContextMenu(object sender, OpeningTabContextMenuEventArgs e)
        {
            Log("OpeningTabContextMenu");
        }

        private void OnOpeningTabExtensionContextMenu(object sender, OpeningTabExtensionContextMenuEventArgs e)
        {
            Log("OpeningTabExtensionContextMenu");
        }

        //------------------------------------------------------

        private string GetExtensionInfo(TabExtensionEventArgs e)
        {
            // The title is read outside the try, so a failure while reaching TabExtension or
            // TitleManager propagates out of the handler; only errors from GetExtension are
            // absorbed.
            string title = e.TabExtension.TitleManager.UntransformedTitle;
            try
            {
                string ext = System.IO.Path.GetExtension(title);
                // The length check rejects titles that consist only of an extension. ".gitignore"
                // yields an extension of equal length and logs "NoExtension", while "a.cs" logs
                // ".cs". A null title makes GetExtension return null, which also gives
                // "NoExtension".
                if (ext != null && ext.Length > 0 && ext.Length < title.Length)
                    return ext;
            }
            catch (Exception )
            {
            }

            return "NoExtension";
        }

        private string GetTabInfo(TabEventArgs e)
        {
            // Mirrors GetExtensionInfo step by step but reads the title from e.Tab instead of
            // e.TabExtension, so both kinds of entry share one format.
            string title = e.Tab.TitleManager.UntransformedTitle;
            try
            {
                string ext = System.IO.Path.GetExtension(title);
                if (ext != null && ext.Length > 0 && ext.Length < title.Length)
                    return ext;
            }
            catch (Exception )
            {
            }

            return "NoExtension";
        }

        private void Log(string message)
        {
            logger.WriteLine(message, "Engine");
        }
    }
}
