using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Collections.Generic;

namespace ITabsStudio2010Helper
{
    /// <summary> 
    /// Entity holding information about window that should be attached as a tab.
    /// </summary>
    public class WindowInfo
    {
        /// <summary>
        /// Holds an EnvDTE.Window. The services cast it back with 'as', so a value of any other
        /// type never matches a view.
        /// </summary>
        public object env_dte_window;
        public bool selected;
        public bool focused;
        /// <summary>
        /// Filled from DocumentView in the helper-package service; the other service always sets
        /// true.
        /// </summary>
        public bool last_active_document;
        /// <summary>
        /// Filled from DocumentGroup.GetIsPreviewView in one service; the helper-package service
        /// always sets false.
        /// </summary>
        public bool preview;
    }

    /// <summary> 
    /// Entity containing TabGroup and collection of windows that should be attached as tabs in that TabGroup.
    /// </summary>
    public class GroupWithWindows
    {
        public FrameworkElement group;
        public List<WindowInfo> windows;
    }

    // Class providing additional properties access
    public class SSMSInteropProperties
    {
        /// <summary>
        /// Attached property, so the service can be stored on any element and read back with
        /// GetService. Elements never set return null.
        /// </summary>
        public static readonly DependencyProperty ServiceProperty =
          DependencyProperty.RegisterAttached("Service", typeof(ITabGroupsService), typeof(SSMSInteropProperties));

        public static void SetService(UIElement element, ITabGroupsService value)
        {
            element.SetValue(ServiceProperty, value);
        }

        public static ITabGroupsService GetService(UIElement element)
        {
            return (ITabGroupsService)element.GetValue(ServiceProperty);
        }
    }

    /// <summary> 
    /// Interface of the service being used for communication from MFC to XAML
    /// </summary>
    [ComVisible(true)]
    [Guid("E4D9F00A-BDC0-480b-A3DE-1524A7A7DBEA")]
    public interface ITabGroupsService
    {
        /// <summary>
        /// Groups that resolve to no ViewGroup are dropped, so the result can be shorter than
        /// groups. A group whose windows all fail to match is still returned, with an empty list.
        /// </summary>
        List<GroupWithWindows> GroupWindows(List<FrameworkElement> groups, List<object> env_dte_windows);

        List<Window> GetFloatingWindows();

        void ChangeGroup(object env_dte_window, FrameworkElement from_group, FrameworkElement to_group);

        /// <summary>
        /// Relayed from ViewManager.WindowProfileChanging with the original sender.
        /// </summary>
        event EventHandler WindowProfileChanged;
    }

    /// <summary> 
    /// Interface of the service being used for communication from XAML to MFC
    /// </summary>
    [ComVisible(true)]
    [Guid("14DA060C-4067-4bc3-B894-3E47F3721A60")]
    public interface ITabWindowsService
    {
        void Attach(FrameworkElement view);
        void Detach(FrameworkElement view);
        void DetachAll();
        void ShowAll();
    }

    /// <summary> 
    /// Service type under which ITabGroupsService is registered
    /// </summary>
    [Guid("2D8B05C3-B3CD-4CA5-8168-BB52CBECB2BC")]
    public interface STabGroupsService
    {
    }

    /// <summary> 
    /// Service type under which ITabWindowsService is registered
    /// </summary>
    [Guid("7E731375-EBBF-4AF2-8292-6D28F19C2798")]
    public interface STabWindowsService
    {
    }
}
