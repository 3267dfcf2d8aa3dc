/*
 * A thin lookup over the package's service provider for the DTE automation object and the menu
 * command service. Each method returns null when the service is missing or is of another type.
 */
using System;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell.Interop;

namespace FenreRix.TabsStudioE
{
	class VSServices
	{
		Package package;
		IServiceProvider serviceProvider;

		public VSServices( Package package_ )
		{
			package = package_;
			serviceProvider = package;
		}

		public DTE2 GetDTE()
		{
			return serviceProvider.GetService( typeof( SDTE ) ) as DTE2;
		}

		public OleMenuCommandService GetMenuCommandService()
		{
			return serviceProvider.GetService( typeof( IMenuCommandService )) as OleMenuCommandService;
		}
	}
}
