/*
 * Sorts newly opened editor tabs into ASP.NET MVC groups by file path and keeps each controller
 * tab next to its views. When the add-in connects it subscribes to the engine's tab-created event,
 * and it unsubscribes when it disconnects. For each new tab, TabInfo classifies the tab's first
 * window as a controller, a view or unknown, and the result is stored on the tab item through the
 * attached properties in Properties. For a controller or a view, FindNewTabItemPosition then scans
 * the tab panel, reads those same stored properties from the other tabs, and returns the tab to
 * insert the new one before, or null to leave it in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EnvDTE;
using TabsStudioExt;
using System.IO;

namespace TabsStudioMvcGroup
{
	public enum TabType
	{
		Unknown,
		Controller,
		View
	};

	public class TabInfo
	{
		public TabType type;
		public string groupName;
		// rootDirectory is the path without the Controllers or Views directory
		public string rootDirectory;
		private string controllerTail = "Controller.cs";

		public TabInfo(EnvDTE.Window w)
		{
			type = TabType.Unknown;

			if (w.Type != vsWindowType.vsWindowTypeDocument)
				return;

			string name = null;
			string dirname = null;
			string path = null;

			try
			{
				var doc = w.Document;
				if (doc == null)
					return;

				name = Path.GetFileName(doc.FullName);
				path = Path.GetDirectoryName(doc.FullName);
				dirname = Path.GetFileName(path);
				// Path.GetDirectoryName returns null at a drive root, and GetFileName(null) gives
				// null, so shallow paths reach the null check below instead of throwing.
				path = Path.GetDirectoryName(path);
			}
			catch (Exception)
			{
				// part of the path may not exist (silverlight app, for instance)
				return;
			}

			if (name == null || dirname == null || path == null)
				return;

			// We consider that a Controller is a file right of a Controllers 
			// directory which name ends with "Controller.cs"
			// The group name is file name up to the "Controller.cs"
			const String controllersDir = "Controllers";
			const String viewsDir = "Views";

			// Check Controllers directory
			if (String.Compare(dirname, controllersDir, true) == 0 && name.EndsWith(controllerTail, StringComparison.CurrentCultureIgnoreCase))
			{
				type = TabType.Controller;
				groupName = name.Substring(0, name.Length - controllerTail.Length);
				rootDirectory = path;
			}
			else if (String.Compare(Path.GetFileName(path), viewsDir, true) == 0)
			{
				type = TabType.View;
				groupName = dirname;
				rootDirectory = Path.GetDirectoryName(path);
			}
	    }
	}

	public class MvcGroup : ITabsStudioAddin, IStyler
	{
		TabsStudioExt.ITabsStudioEngine engine;

		public void OnConnection(ITabsStudioEngine engine_, EnvDTE80.DTE2 dte)
		{
			this.engine = engine_;
			engine.TabCreated += OnTabCreated;
		}

		public void OnDisconnection()
		{
			engine.TabCreated -= OnTabCreated;
		}

		/// <summary>
		/// Returns a XAML namespace mapping so that styles can refer to the attached properties
		/// below, for example to style tabs by IsController or IsView.
		/// </summary>
		public string GetNamespacesForResourceDictionary()
		{
			return "xmlns:TabsStudioMvcGroup=\"clr-namespace:TabsStudioMvcGroup;assembly=MvcGroup\"";
		}

		void OnTabCreated(object sender, TabEventArgs e)
		{
			// Only the tab's first window is classified; an unknown tab still gets its TabInfo
			// stored, with a null group name and both flags false.
			var info = new TabInfo(e.Tab.TabExtensions[0].Window);
			
			// set custom properties
			Properties.SetTabInfo(e.Tab.TabItem, info);
			Properties.SetGroupName(e.Tab.TabItem, info.groupName);
			Properties.SetIsController(e.Tab.TabItem, info.type == TabType.Controller);
			Properties.SetIsView(e.Tab.TabItem, info.type == TabType.View);

            // place tab in a new position
            if (info.type != TabType.Unknown)
            {
                var newPosition = FindNewTabItemPosition(info, e.Tabs, e.Tab);
                if (newPosition != null)
                {
                    // The tab is removed before IndexOf runs, so the index already accounts for
                    // the removal, and Insert places the tab directly before newPosition.
                    e.Tabs.TabPanel2.Children.Remove(e.Tab.TabItem);
                    e.Tabs.TabPanel2.Children.Insert(
                        e.Tabs.TabPanel2.Children.IndexOf(newPosition), 
                        e.Tab.TabItem);
                }
            }
		}

        // a Controller goes before the first tab of its group, a View right of the last tab of its group
        UIElement FindNewTabItemPosition(TabInfo info, Tabs tabs, Tab tab)
        {
            bool previousWasController = false;

            // Matching requires a known type and the same group name and root directory, compared
            // case-insensitively. A controller returns the first matching tab. Any matching tab,
            // controller or view, sets the flag, and after that the first non-matching tab is
            // returned, so a view lands right after the first run of its group. If the group runs
            // to the end of the panel, null is returned.
            foreach (UIElement tabItemInPanel in tabs.TabPanel2.Children)
            {
                if (!Object.ReferenceEquals(tabItemInPanel, tab.TabItem))
                {
                    TabInfo otherInfo = Properties.GetTabInfo(tabItemInPanel);

                    if (otherInfo.type != TabType.Unknown &&
                        String.Compare(info.groupName, otherInfo.groupName, true) == 0 &&
                        String.Compare(info.rootDirectory, otherInfo.rootDirectory, true) == 0)
                    {
                        if (info.type == TabType.Controller) // Controller is first
                            return tabItemInPanel;
                        else
                            previousWasController = true;
                    }
                    else if (previousWasController)
                    {
                        // place next to the last view file of the same group
                        return tabItemInPanel;
                    }
                }
            }

            return null;
        }
	}

	/// <summary>
	/// Attached properties written onto each tab item when it is created; FindNewTabItemPosition
	/// reads the TabInfo back from the other tabs, and the other three values are there for styles
	/// to use.
	/// </summary>
	public class Properties
	{
		public static readonly DependencyProperty TabInfoProperty
		   = DependencyProperty.RegisterAttached("TabInfo", typeof(TabInfo), typeof(Properties));
		public static readonly DependencyProperty GroupNameProperty
		   = DependencyProperty.RegisterAttached("GroupName", typeof(string), typeof(Properties));
		public static readonly DependencyProperty IsControllerProperty
		   = DependencyProperty.RegisterAttached("IsController", typeof(bool), typeof(Properties));
		public static readonly DependencyProperty IsViewProperty
		   = DependencyProperty.RegisterAttached("IsView", typeof(bool), typeof(Properties));

		public static void SetTabInfo(UIElement element, TabInfo value)       { element.SetValue(TabInfoProperty, value); }
		public static TabInfo GetTabInfo(UIElement element)                   { return (TabInfo)element.GetValue(TabInfoProperty); }
		public static void SetGroupName(UIElement element, string value)      { element.SetValue(GroupNameProperty, value); }
		public static string GetGroupName(UIElement element)                  { return (string)element.GetValue(GroupNameProperty); }
		public static void SetIsController(UIElement element, bool value)     { element.SetValue(IsControllerProperty, value); }
		public static bool GetIsController(UIElement element)                 { return (bool)element.GetValue(IsControllerProperty); }
		public static void SetIsView(UIElement element, bool value)           { element.SetValue(IsViewProperty, value); }
		public static bool GetIsView(UIElement element)                       { return (bool)element.GetValue(IsViewProperty); }
	}
}
