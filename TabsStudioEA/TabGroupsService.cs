/*
 * Exposes the IDE's docking model to the add-in. It maps tab group visuals to their ViewGroup,
 * pairs visible views with EnvDTE windows, moves views between groups and lists floating windows.
 * The link from an EnvDTE window to its view element is read through reflection, and all matching
 * is by reference. It also relays the singleton ViewManager's WindowProfileChanging event as
 * WindowProfileChanged, with the same sender and arguments.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EnvDTE;
using ITabsStudio2010Helper;
using Microsoft.VisualStudio.Platform.WindowManagement;
using Microsoft.VisualStudio.PlatformUI.Shell;
using Microsoft.VisualStudio.PlatformUI.Shell.Controls;

namespace FenreRix.TabsStudioE
{
	public class TabGroupsService : ITabGroupsService, STabGroupsService
	{
		ViewManager view_manager;
		
		public event EventHandler WindowProfileChanged;
		
		public TabGroupsService()
		{
			view_manager = ViewManager.Instance;
			view_manager.WindowProfileChanging += OnWindowProfileChanging;
		}

		public List<GroupWithWindows> GroupWindows( List<FrameworkElement> groups, List<Object> env_dte_windows)
		{
			// Groups whose visual has no ViewGroup are skipped. Groups that do have one are added
			// even when none of their views match a window.
			List<GroupWithWindows> result = new List<GroupWithWindows>();
			foreach (FrameworkElement group in groups)
			{
				ViewGroup view_group = GetViewGroup(group);
				if ( view_group != null)
				{
					GroupWithWindows group_with_windows = new GroupWithWindows();
					group_with_windows.group = group;
					group_with_windows.windows = new List<WindowInfo>();
					foreach (ViewElement item in view_group.Children)
					{
						// A child is reported only when it is visible, matches a DTE window and is
						// a View; last_active_document is always set to true.
						if (item.IsVisible)
						{
							EnvDTE.Window env_dte_window = MatchWindow(item, env_dte_windows);
							if (env_dte_window != null)
							{
								View view = item as View;
								if (view != null)
								{
									WindowInfo window_info = new WindowInfo();
									window_info.env_dte_window = env_dte_window;
									window_info.focused = view.IsActive;
									window_info.selected = item.IsSelected;
									window_info.last_active_document = true;
									window_info.preview = DocumentGroup.GetIsPreviewView( view );
									group_with_windows.windows.Add( window_info );
								}
							}
						}
					}
					result.Add(group_with_windows);
				}
			}
			return result;
		}

		public List<System.Windows.Window> GetFloatingWindows()
		{
			List<System.Windows.Window> result = new List<System.Windows.Window>();
			// Returns a new list on each call, holding the manager's current floating windows.
			foreach ( FloatingWindow w in view_manager.FloatingWindowManager.FloatingWindows )
				result.Add( w );

			return result;
		}

		public void ChangeGroup( Object env_dte_window, FrameworkElement from_group, FrameworkElement to_group )
		{
			ViewElement v = ViewElementFromVSWindow(env_dte_window as EnvDTE.Window);
			if ( v != null)
			{
				// Detaching removes the view from its current group before it is appended to the
				// end of the target group's children. Nothing happens when the window has no view
				// element.
				v.Detach();
				GetViewGroup(to_group).Children.Add(v);
			}
		}

		EnvDTE.Window MatchWindow(ViewElement item, List<Object> env_dte_windows)
		{
			// Linear scan comparing by reference, where the first matching window wins. The cost
			// per group is the number of children times the number of windows.
			foreach (Object w in env_dte_windows)
			{
				EnvDTE.Window env_dte_window = w as EnvDTE.Window;
				ViewElement v = ViewElementFromVSWindow( env_dte_window );
				if ( v == item )
					return env_dte_window;
			}
			return null;
		}

		ViewElement ViewElementFromVSWindow( EnvDTE.Window w )
		{
			var window = w as Microsoft.VisualStudio.Platform.WindowManagement.DTE.WindowBase;
			if ( window == null )
				return null;

			// Reads the DockViewElement property, public or not, from the window object; a miss at
			// any step yields null.
			var pInfo = window.GetType().GetProperty( "DockViewElement", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ); 
			if ( pInfo == null )
				return null;
			
			var pValue = pInfo.GetValue( window, null );
			if ( pValue == null)
				return null;
		   
			if ( ( pValue is ViewElement ) == false )
				return null;

			return pValue as ViewElement;
		}

		ViewGroup GetViewGroup(FrameworkElement f)
		{
			// The ViewGroup is the DataContext of the TabControl found three visual parents above
			// the group element.
			return ( VisualTreeHelper.GetParent( VisualTreeHelper.GetParent( VisualTreeHelper.GetParent( f ) ) ) as TabControl).DataContext as ViewGroup;
		}

		private void OnWindowProfileChanging(object sender, EventArgs e)
		{
			if ( WindowProfileChanged != null )
				WindowProfileChanged( sender, e );
		}
	}
}
