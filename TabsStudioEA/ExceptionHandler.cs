/*
 * Reports an exception by showing its full text in a modal error message box.
 */
using System;
using System.Windows;

namespace FenreRix.TabsStudioE
{
	class ExceptionHandler 
	{
		public static void UnhandledException( Exception e )
		{
			MessageBox.Show( e.ToString(), "[Tabs Studio] Unhandled exception", MessageBoxButton.OK, MessageBoxImage.Error );
		}
	}
}
