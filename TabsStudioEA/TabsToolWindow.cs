/*
 * A tool window that holds one add-in view at a time inside a fixed UserControl. The view is
 * swapped through SetContent, and null content marks the instance as free for reuse.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Media;

namespace FenreRix.TabsStudioE
{
	[Guid("356D218C-5FD7-4019-916F-8CE5D001B5D1")]
	public sealed class TabsToolWindow : ToolWindowPane, IVsWindowFrameNotify3
	{
		UserControl tabsContent;
		
		public TabsToolWindow() : base(null)
		{
			try
			{
				Caption = "Tabs";
				BitmapResourceID = 301;
				BitmapIndex = 0;

				tabsContent = new UserControl();
				// Copies the main window's background at construction, or null when there is no
				// application or main window yet.
				tabsContent.Background = GetMainWindowBackground();
				Content = tabsContent;
			}
			catch (Exception e)
			{
				ExceptionHandler.UnhandledException(e);
			}
		}

	public int OnShow( int fShow )
	{
		// Frame notifications other than close are acknowledged without any action.
		return VSConstants.S_OK;
	}
	
	public int OnClose( ref uint pgrfSaveOptions )
	{
		try
		{
			// Closing the frame empties it, so TabWindowsService.Attach can fill this instance
			// again.
			SetContent(null);
		}
		catch (Exception e)
		{
			ExceptionHandler.UnhandledException(e);
		}
		return VSConstants.S_OK;
	}
	
	public int OnDockableChange( int fDockable, int x, int y, int w, int h )
	{
		return VSConstants.S_OK;
	}
	
	public int OnMove( int x, int y, int w, int h )
	{
		return VSConstants.S_OK;
	}
	
	public int OnSize( int x, int y, int w, int h )
	{
		return VSConstants.S_OK;
	}

		public void SetContent(System.Windows.FrameworkElement content)
		{
			tabsContent.Content = content;
		}

		public bool IsEmpty()
		{
			return tabsContent.Content == null;
		}

		public bool IsEqual(System.Windows.FrameworkElement content)
		{
			// Compares by reference against the hosted view, so null matches an empty window.
			return tabsContent.Content == content;
		}

		Brush GetMainWindowBackground()
		{
			if ( System.Windows.Application.Current != null)
			{
				var wnd = System.Windows.Application.Current.MainWindow;
				if (wnd != null)
					return wnd.Background;
			}
			return null;
		}
	}
}
