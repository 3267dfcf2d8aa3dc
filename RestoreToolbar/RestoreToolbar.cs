/*
 * Adds one menu item to Tabs Studio's tab and tab-extension context menus; clicking it runs a
 * command through the Visual Studio DTE and then shows a confirmation. OnConnection stores the
 * engine and DTE and subscribes the menu handlers, and OnDisconnection removes them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EnvDTE80;
using TabsStudioExt;

namespace TabsStudioRestoreToolbar
{
    public class RestoreToolbar : ITabsStudioAddin
    {
        private ITabsStudioEngine engine;
        private DTE2 dte;
        private MenuItem menuItem;

        public RestoreToolbar()
        {
            // A single item is built once and reused for every menu opening.
            menuItem = new MenuItem();
            menuItem.Header = "Restore Tabs Studio toolbar";
            menuItem.Click += Restore;
        }

        public void OnConnection(ITabsStudioEngine engine_, DTE2 dte_)
		{
            engine = engine_;
            dte = dte_;

            engine.OpeningTabExtensionContextMenu += OpeningTabExtensionContextMenu;
            engine.OpeningTabContextMenu += OpeningTabContextMenu;
		}

		public void OnDisconnection()
		{
            engine.OpeningTabExtensionContextMenu -= OpeningTabExtensionContextMenu;
            engine.OpeningTabContextMenu -= OpeningTabContextMenu;
		}

        private void OpeningTabExtensionContextMenu(object sender, OpeningTabExtensionContextMenuEventArgs e)
        {
            PlaceMenuItem(menuItem, e.ContextMenu);
        }

        private void OpeningTabContextMenu(object sender, OpeningTabContextMenuEventArgs e)
        {
            PlaceMenuItem(menuItem, e.ContextMenu);
        }

        private void Restore(object sender, RoutedEventArgs e)
        {
            dte.ExecuteCommand("TabsStudio.Connect.RestoreToolbar", "");

            MessageBox.Show("The Tabs Studio toolbar has been restored.", "Restore Toolbar");
        }

        /// <summary>
        /// Puts the item just before the first entry that is a Control named "TabsStudio"; if none
        /// matches, the menu stays unchanged.
        /// </summary>
        private void PlaceMenuItem(MenuItem menuItem, ContextMenu menu)
        {
            foreach (var item in menu.Items)
            {
                if (item is Control && (item as Control).Name.Equals("TabsStudio"))
                {
                    menu.Items.Insert(menu.Items.IndexOf(item), menuItem);
                    // Leaving the loop at once matters, since continuing to enumerate after Insert
                    // changes the collection would throw.
                    break;
                }
            }
        }
    }
}
