/*
 * Maps tab-group visuals and DTE window objects onto the shell's window-management model, so a
 * caller can list which windows each group shows and move a window to another group. GroupWindows
 * resolves each group's ViewGroup and pairs its visible View children with DTE windows through
 * MatchWindow, which compares the DockViewElement read by reflection. The ViewManager singleton's
 * WindowProfileChanging event is relayed as WindowProfileChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Platform.WindowManagement;
using Microsoft.VisualStudio.PlatformUI.Shell;
using ITabsStudio2010Helper;

namespace MideDex.TabsStudio2010Helper
{
  public class TabGroupsService : ITabGroupsService, STabGroupsService
  {
    public event EventHandler WindowProfileChanged;
    private ViewManager view_manager;
    
    public TabGroupsService()
    {
      // Subscribing means the ViewManager singleton holds a reference to this instance for as long
      // as the handler stays attached.
      view_manager = ViewManager.Instance;
      view_manager.WindowProfileChanging += OnWindowProfileChanging;
    }
    
    /// <summary>
    /// Groups whose ViewGroup cannot be resolved are left out of the result, while groups with no
    /// matched windows still appear with an empty window list.
    /// </summary>
    public List<GroupWithWindows> GroupWindows(List<FrameworkElement> groups, List<object> env_dte_windows)
    {
      List<GroupWithWindows> res = new List<GroupWithWindows>();
      
      foreach (FrameworkElement g in groups)
      {
        ViewGroup vg = GetViewGroup(g);
        if (vg != null)
        {
          GroupWithWindows gww = new GroupWithWindows();
          gww.group = g;
          gww.windows = new List<WindowInfo>();
          foreach (ViewElement ve in vg.Children)
          {
            if (ve.IsVisible)
            {
              // Each child is compared against every DTE window, so the work grows with children
              // times windows.
              EnvDTE.Window dte_window = MatchWindow(ve, env_dte_windows); 
              if (dte_window != null)
              {
                // Only View elements supply the active state and the last-active-document flag, so
                // other element kinds are skipped.
                View sdk_view = ve as View;
                if (sdk_view != null)
                {
                  WindowInfo wi = new WindowInfo();
                  wi.env_dte_window = dte_window;
                  wi.focused = sdk_view.IsActive;
                  wi.selected = ve.IsSelected;
                  wi.last_active_document = DocumentView.GetIsLastActiveDocument(sdk_view);
                  wi.preview = false;
                  gww.windows.Add(wi);
                }
              }
            }
          }
          res.Add(gww);
        }
      }
      
      return res;
    }
    
    public List<Window> GetFloatingWindows()
    {
      return new List<Window>();
    }
    
    public void ChangeGroup(object env_dte_window, FrameworkElement from_group, FrameworkElement to_group)
    {
      ViewElement item = ViewElementFromVSWindow(env_dte_window as EnvDTE.Window);
      if (item != null)
      {
        // Detaching removes the element from its current parent before it is added to the target
        // group; from_group is not used.
        item.Detach();
        
        ViewGroup vg = GetViewGroup(to_group);
        vg.Children.Add(item);
      }
    }
    
    private EnvDTE.Window MatchWindow(ViewElement item, List<object> env_dte_windows)
    {
      foreach (object o in env_dte_windows)
      {
        EnvDTE.Window w = o as EnvDTE.Window;
        if (ViewElementFromVSWindow(w) == item)
        {
          return w;
        }
      }
      return null;
    }
    
    private ViewElement ViewElementFromVSWindow(EnvDTE.Window w)
    {
      Microsoft.VisualStudio.Platform.WindowManagement.DTE.WindowBase wb = w as Microsoft.VisualStudio.Platform.WindowManagement.DTE.WindowBase;
      // Reads DockViewElement by reflection, public or not; a value that is null or not a
      // ViewElement yields null.
      PropertyInfo pi = wb.GetType().GetProperty("DockViewElement", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
      object o = pi.GetValue(wb, null);
      if (o == null || !(o is ViewElement))
      {
        return null;
      }
      return o as ViewElement;
    }
    
    private ViewGroup GetViewGroup(FrameworkElement f)
    {
      // Climbs four visual parents from the group element, then one more if that ancestor is not a
      // TabControl; the TabControl's DataContext supplies the ViewGroup.
      DependencyObject p = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(f))));
      TabControl tc = p as TabControl;
      if (tc == null)
      {
        tc = VisualTreeHelper.GetParent(p) as TabControl;
      }
      return tc.DataContext as ViewGroup;
    }
    
    private void OnWindowProfileChanging(object sender, EventArgs e)
    {
      // Forwards the original sender; the null check skips the call when nobody has subscribed.
      if (WindowProfileChanged != null)
      {
        WindowProfileChanged(sender, e);
      }
    }
  }
}
