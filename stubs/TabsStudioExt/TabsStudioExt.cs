// Stand-in for TabsStudioExt, the add-in API of the Tabs Studio engine. The engine is the host
// that loads the add-ins; it is not part of this repository and is not rebuilt. This holds only
// what the parts call of it: what the host implements is an interface, what it hands over is a
// plain class that the host fills.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EnvDTE;
using EnvDTE80;

namespace TabsStudioExt
{
    public interface ITabsStudioAddin
    {
        void OnConnection(ITabsStudioEngine engine, DTE2 dte);
        void OnDisconnection();
    }

    public interface IStyler
    {
        string GetNamespacesForResourceDictionary();
    }

    public interface IConfigurable
    {
        void Configure(System.Windows.Window parent);
    }

    public interface ILogger
    {
        void WriteLine(string message, string tags);
    }

    // Marks the Visual Studio package that hosts Tabs Studio
    public interface IVsPackage
    {
    }

    public interface ITabsStudioEngine
    {
        event EventHandler<TabEventArgs> TabCreated;
        event EventHandler<TabEventArgs> TabDestroyed;
        event EventHandler<TabEventArgs> TabRenamed;
        event EventHandler<TabExtensionEventArgs> TabExtensionCreated;
        event EventHandler<TabExtensionEventArgs> TabExtensionDestroyed;
        event EventHandler<TabExtensionEventArgs> TabExtensionRenamed;
        event EventHandler<TabsEventArgs> TabsCreated;
        event EventHandler<TabsEventArgs> TabsDestroyed;
        event EventHandler<OpeningTabContextMenuEventArgs> OpeningTabContextMenu;
        event EventHandler<OpeningTabExtensionContextMenuEventArgs> OpeningTabExtensionContextMenu;

        string GetAddinSettingsDirectory();
        AddIn GetAddIn();
        List<Tabs> GetTabs();
    }

    public interface ITitleManager
    {
        string UntransformedTitle { get; }
        List<TitleTransform> Transforms { get; }
        void ApplyTransforms();
    }

    public class TitleTransform
    {
        public TitleTransform(string pattern, string replacement, string id)
        {
            Pattern = pattern;
            Replacement = replacement;
            Id = id;
        }

        public string Pattern { get; private set; }
        public string Replacement { get; private set; }
        public string Id { get; private set; }
    }

    // A group of tabs
    public class Tabs
    {
        public TabPanel TabPanel2 { get; set; }
        public bool IsGroupSelected { get; set; }
        public List<Tab> TabList { get; set; }
    }

    // A tab holds one or more extensions (documents with the same name and different extensions)
    public class Tab
    {
        public List<TabExtension> TabExtensions { get; set; }
        public TabItem TabItem { get; set; }
        public ITitleManager TitleManager { get; set; }
        public bool IsTabSelected { get; set; }
    }

    public class TabExtension
    {
        public Window Window { get; set; }
        public ITitleManager TitleManager { get; set; }
        public bool IsExtensionActive { get; set; }
    }

    public class TabEventArgs : EventArgs
    {
        public Tabs Tabs { get; set; }
        public Tab Tab { get; set; }
    }

    public class TabExtensionEventArgs : EventArgs
    {
        public Tab Tab { get; set; }
        public TabExtension TabExtension { get; set; }
    }

    public class TabsEventArgs : EventArgs
    {
    }

    public class OpeningTabContextMenuEventArgs : EventArgs
    {
        public Tab Tab { get; set; }
        public ContextMenu ContextMenu { get; set; }
    }

    public class OpeningTabExtensionContextMenuEventArgs : EventArgs
    {
        public Tab Tab { get; set; }
        public TabExtension TabExtension { get; set; }
        public ContextMenu ContextMenu { get; set; }
    }
}
