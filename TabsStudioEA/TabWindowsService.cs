/*
 * Hosts add-in views in numbered instances of TabsToolWindow. It tracks the highest instance ID
 * used so that later scans stop there.
 */
using System.Windows;
using ITabsStudio2010Helper;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace FenreRix.TabsStudioE
{
	public class TabWindowsService : ITabWindowsService, STabWindowsService
	{
		Package package;
		int maxUsedId = -1;

		public TabWindowsService(Package package_)
		{
			package = package_;
		}

		public void Attach(FrameworkElement view)
		{
			// Scans up to one past the highest ID with create set, so a new instance appears when
			// all existing ones are full. Example: with IDs 0 and 1 filled and maxUsedId at 1, ID
			// 2 is created, filled and shown, and maxUsedId becomes 2.
			for ( int i = 0; i <= maxUsedId + 1; ++i )
			{
				TabsToolWindow wnd = package.FindToolWindow( typeof(TabsToolWindow), i, true) as TabsToolWindow;
				if (wnd.IsEmpty()) 
				{
					wnd.SetContent(view);
					(wnd.Frame as IVsWindowFrame).Show();
					if ( i > maxUsedId )
						maxUsedId = i;
					return;
				}
			}
		}

		public void Detach(FrameworkElement view)
		{
			// Clears only the first instance that holds this exact view; instances not yet created
			// are skipped.
			for ( int i = 0; i <= maxUsedId; ++i )
			{
				TabsToolWindow wnd = package.FindToolWindow(typeof(TabsToolWindow), i, false) as TabsToolWindow;
				if (wnd != null && wnd.IsEqual(view))
				{
					wnd.SetContent(null);
					return;
				}
			}
		}

		public void DetachAll()
		{
			for ( int i = 0; i <= maxUsedId; ++i )
			{
				TabsToolWindow wnd = package.FindToolWindow(typeof(TabsToolWindow), i, false) as TabsToolWindow;
				if (wnd != null)
					wnd.SetContent(null);
			}
		}

		public void ShowAll()
		{
			for ( int i = 0; i <= maxUsedId; ++i )
			{
				TabsToolWindow wnd = package.FindToolWindow( typeof(TabsToolWindow), i, false ) as TabsToolWindow;
				if (wnd != null)
					(wnd.Frame as IVsWindowFrame).Show();
			}
		}
	}
}
