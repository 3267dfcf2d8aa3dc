// Stand-in for Visual Studio's internal window manager (the view manager of its WPF shell and the
// DTE windows of Microsoft.VisualStudio.Platform.WindowManagement). It is part of Visual Studio,
// not served and not rebuilt: this holds only what the TabGroupsService classes of
// TabsStudio2010Helper and TabsStudioEA call of it. Visual Studio creates and fills these objects.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Microsoft.VisualStudio.PlatformUI.Shell
{
    public class ViewManager
    {
        static readonly ViewManager instance = new ViewManager();

        public static ViewManager Instance { get { return instance; } }

#pragma warning disable 67 // raised by Visual Studio
        public event EventHandler WindowProfileChanging;
#pragma warning restore 67

        public FloatingWindowManager FloatingWindowManager { get; } = new FloatingWindowManager();
    }

    public class FloatingWindowManager
    {
        public List<Controls.FloatingWindow> FloatingWindows { get; } = new List<Controls.FloatingWindow>();
    }

    public class ViewElement : DependencyObject
    {
        internal ViewGroup parent;

        public bool IsVisible { get; set; }
        public bool IsSelected { get; set; }

        public void Detach()
        {
            if (parent != null)
                parent.Children.Remove(this);
        }
    }

    public class View : ViewElement
    {
        public bool IsActive { get; set; }
    }

    public class ViewGroup : ViewElement
    {
        public ViewGroup()
        {
            Children = new ViewElementCollection(this);
        }

        public ViewElementCollection Children { get; private set; }
    }

    public class ViewElementCollection : Collection<ViewElement>
    {
        readonly ViewGroup owner;

        internal ViewElementCollection(ViewGroup owner_)
        {
            owner = owner_;
        }

        protected override void InsertItem(int index, ViewElement item)
        {
            item.parent = owner;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].parent = null;
            base.RemoveItem(index);
        }
    }

    public class DocumentGroup : ViewGroup
    {
        public static readonly DependencyProperty IsPreviewViewProperty =
            DependencyProperty.RegisterAttached("IsPreviewView", typeof(bool), typeof(DocumentGroup));

        public static bool GetIsPreviewView(View view)
        {
            return (bool)view.GetValue(IsPreviewViewProperty);
        }
    }

    public class DocumentView : View
    {
        public static readonly DependencyProperty IsLastActiveDocumentProperty =
            DependencyProperty.RegisterAttached("IsLastActiveDocument", typeof(bool), typeof(DocumentView));

        public static bool GetIsLastActiveDocument(View view)
        {
            return (bool)view.GetValue(IsLastActiveDocumentProperty);
        }
    }
}

namespace Microsoft.VisualStudio.PlatformUI.Shell.Controls
{
    public class FloatingWindow : Window
    {
    }
}

namespace Microsoft.VisualStudio.Platform.WindowManagement.DTE
{
    // The base of Visual Studio's EnvDTE.Window objects; the parts read DockViewElement by reflection
    public abstract class WindowBase
    {
        public PlatformUI.Shell.ViewElement DockViewElement { get; set; }
    }
}
