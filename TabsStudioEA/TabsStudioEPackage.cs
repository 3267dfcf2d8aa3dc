/*
 * Package entry point that auto-loads both with and without an open solution. It registers the two
 * services, creates the Controller in Initialize and closes it in Dispose. Each step catches
 * exceptions and shows them in a message box instead of letting them reach the shell.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using ITabsStudio2010Helper;

namespace FenreRix.TabsStudioE
{
	[PackageRegistration( UseManagedResourcesOnly = true )]
	[ProvideService( typeof( STabGroupsService ) )]
	[ProvideService( typeof( STabWindowsService ) )]
	[ProvideAutoLoad(UIContextGuids80.NoSolution)]
	[ProvideAutoLoad(UIContextGuids80.SolutionExists)]
	[ProvideBindingPath]
	[InstalledProductRegistration( "#110", "#112", "3.8.0", IconResourceID = 400 )]
	[ProvideMenuResource("Menus.ctmenu", 1)]
	[ProvideToolWindow( typeof( TabsToolWindow ), 
		MultiInstances = true,
		Transient = true )]
	[Guid( GuidList.guidTabsStudioEPkgString )]
	public sealed class TabsStudioEPackage : Package, TabsStudioExt.IVsPackage
	{
		Controller controller;

		public TabsStudioEPackage()
		{
			// Both services are registered with promotion, and an instance is built only when
			// first requested, through CreateService.
			try
			{
				((IServiceContainer)this).AddService(typeof (STabGroupsService),
						   CreateService, true);
				((IServiceContainer)this).AddService(typeof (STabWindowsService),
						   CreateService, true);
			}
			catch (Exception exc)
			{
				ExceptionHandler.UnhandledException(exc);
			}
		}

		private object CreateService(IServiceContainer container, Type serviceType)
		{
			try
			{
				// Only requests made on this package's own container are served; any other
				// container or service type gets null.
				if (container != this)
					return null;

				if (typeof (STabGroupsService) == serviceType)
					return new TabGroupsService();

				if (typeof (STabWindowsService) == serviceType)
					return new TabWindowsService(this);
			}
			catch (Exception exc)
			{
				ExceptionHandler.UnhandledException(exc);
			}
			return null;
		}

		protected override void Initialize()
		{
			try
			{
				// Base initialization runs first, before Controller queries services through this
				// package.
				base.Initialize();
				controller = new Controller( this );
			}
			catch (Exception exc)
			{
				ExceptionHandler.UnhandledException(exc);
			}
		}

		protected override void Dispose( bool disposing )
		{
			try
			{
				// controller is null if Initialize failed; Close disconnects the add-in.
				if ( disposing && controller != null )
					controller.Close();

				base.Dispose( disposing );
			}
			catch (Exception exc)
			{
				ExceptionHandler.UnhandledException(exc);
			}
		}
	}
}
