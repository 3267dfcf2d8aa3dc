/*
 * Visual Studio package that publishes the tab-groups service: the constructor registers a
 * creation callback with the package's service container, promoted so other components can query
 * it, and the callback builds a TabGroupsService on demand.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using ITabsStudio2010Helper;

namespace MideDex.TabsStudio2010Helper
{
  [PackageRegistration(UseManagedResourcesOnly = true)]
  [InstalledProductRegistration("#110", "#112", "1.0.12", IconResourceID = 400)] // Info on this package for Help/About
  [Guid(GuidList.guidTabsStudio2010HelperPkgString)]
  [ProvideService(typeof (STabGroupsService))]
  public sealed class TabsStudio2010HelperPackage : Package
  {
    public TabsStudio2010HelperPackage()
    {
      // Register service
      ((IServiceContainer)this).AddService(typeof(STabGroupsService), CreateService, true);
    }
    
    private object CreateService(IServiceContainer container, Type serviceType)
    {
      // Returns null for requests from any other container and for any service type other than
      // STabGroupsService.
      if (container != this)
      {
        return null;
      }

      if (typeof(STabGroupsService) == serviceType)
      {
        return new TabGroupsService();
      }

      return null;
    }

    protected override void Initialize()
    {
      base.Initialize();
    }
  }
}
