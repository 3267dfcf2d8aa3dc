/*
 * This is the add-in's entry point. OnConnection subscribes to tab events and then builds the
 * shared objects in order: options loaded from storage, a TabManager over them, and then
 * CommandsImpl and Commands. Tab events go to TabManager, IDE command calls go to Commands, and
 * context-menu clicks go to CommandsImpl. A context menu works in two steps: its opening event
 * stores the target tab and extension in fields and inserts the menu items, and a later click
 * reads those fields. All of these objects share one Options instance, so edits made in Configure
 * reach TabManager without rebuilding it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using EnvDTE;
using EnvDTE80;
using TabsStudioExt;
using System.Xml.Serialization;
using AddinsCommon;

namespace TabsStudioSQLComment
{
   public class SQLComment : TabsStudioExt.ITabsStudioAddin, TabsStudioExt.IConfigurable, EnvDTE.IDTCommandTarget
   {
        TabsStudioExt.ITabsStudioEngine engine;
        EnvDTE80.DTE2 dte;

        OptionsStorage storage;
        Options options;

        /// <summary>
        /// Set when an extension menu opens and read by that menu's click handlers. Opening a tab
        /// menu does not reset it.
        /// </summary>
        TabsStudioExt.TabExtension storedTabExtension;
        MenuItem commentTabExtensionMenuItem;
        MenuItem commentFromSelectionTabExtensionMenuItem;

        TabsStudioExt.Tab storedTab;
        MenuItem commentTabMenuItem;
        MenuItem commentFromSelectionTabMenuItem;

        TabManager tabManager;
        CommandsImpl commandsImpl;
        Commands commands;


        /// <summary>
        /// The four menu items are built once and inserted into context menus as they open.
        /// Extension menus and tab menus use separate items that carry the same captions.
        /// </summary>
        public SQLComment()
        {
            commentTabExtensionMenuItem = new MenuItem();
            commentTabExtensionMenuItem.Header = "Set SQL comment...";
            commentTabExtensionMenuItem.Click += CommentTabExtension;

            commentTabMenuItem = new MenuItem();
            commentTabMenuItem.Header = "Set SQL comment...";
            commentTabMenuItem.Click += CommentTab;

            commentFromSelectionTabExtensionMenuItem = new MenuItem();
            commentFromSelectionTabExtensionMenuItem.Header = "Set SQL comment from selection";
            commentFromSelectionTabExtensionMenuItem.Click += CommentFromSelectionTabExtension;

            commentFromSelectionTabMenuItem = new MenuItem();
            commentFromSelectionTabMenuItem.Header = "Set SQL comment from selection";
            commentFromSelectionTabMenuItem.Click += CommentFromSelectionTab;
        }


        public void OnConnection(TabsStudioExt.ITabsStudioEngine engine_, EnvDTE80.DTE2 dte_)
        {
            engine = engine_;
            dte = dte_;
            engine.TabCreated += OnTabCreated;
            engine.TabExtensionCreated += OnTabExtensionCreated;
            engine.TabExtensionDestroyed += OnTabExtensionDestroyed;
            engine.OpeningTabExtensionContextMenu += this.OpeningTabExtensionContextMenu;
            engine.OpeningTabContextMenu += this.OpeningTabContextMenu;

            // TabManager keeps this same Options instance, and Configure edits it later.
            storage = new OptionsStorage(engine.GetAddinSettingsDirectory());
            options = storage.Load();
            tabManager = new TabManager(options);

            commandsImpl = new CommandsImpl(tabManager, engine, dte);
            // Commands registers the IDE commands during its construction on hosts that are not
            // extensions.
            commands = new Commands(engine, dte, commandsImpl);
        }


        public void OnDisconnection()
        {
            engine.TabCreated -= OnTabCreated;
            engine.TabExtensionCreated -= OnTabExtensionCreated;
            engine.TabExtensionDestroyed -= OnTabExtensionDestroyed;
            engine.OpeningTabExtensionContextMenu -= OpeningTabExtensionContextMenu;
            engine.OpeningTabContextMenu -= OpeningTabContextMenu; 
        }

        /// <summary>
        /// IDE command calls are forwarded unchanged to Commands, which is created in OnConnection.
        /// </summary>
        public void QueryStatus(string CmdName, vsCommandStatusTextWanted NeededText,
                                ref vsCommandStatus StatusOption, ref object CommandText)
        {
            commands.QueryStatus(CmdName, NeededText, ref StatusOption, ref CommandText);
        }

        public void Exec(string CmdName, vsCommandExecOption ExecuteOption,
                         ref object VariantIn, ref object VariantOut, ref bool Handled)
        {
            commands.Exec(CmdName, ExecuteOption, ref VariantIn, ref VariantOut, ref Handled);
        }


        /// <summary>
        /// The dialog writes straight into the live options object, and the file is written only on
        /// OK. TabManager reads the fields each time it uses them, so later tabs pick up the
        /// changes, but titles already transformed are not redone here.
        /// </summary>
        public void Configure(System.Windows.Window parent)
        {
            OptionsDialog optionsDialog = new OptionsDialog(options);
            optionsDialog.Owner = parent;
            optionsDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            if ((bool)optionsDialog.ShowDialog())
            {
                storage.Save(options);
            }
        }


        private void OpeningTabExtensionContextMenu(object sender, OpeningTabExtensionContextMenuEventArgs e)
        {
            // Both the tab and the extension are remembered for the click handlers, which run
            // after this event has returned.
            storedTab = e.Tab;
            storedTabExtension = e.TabExtension;
            PlaceMenuItems(commentTabExtensionMenuItem, commentFromSelectionTabExtensionMenuItem, e.ContextMenu);
        }

        private void OpeningTabContextMenu(object sender, OpeningTabContextMenuEventArgs e)
        {
            // Only the tab is stored here. CommandsImpl picks the tab's active extension when an
            // item is clicked.
            storedTab = e.Tab;
            PlaceMenuItems(commentTabMenuItem, commentFromSelectionTabMenuItem, e.ContextMenu);
        }

        private void CommentTabExtension(object sender, RoutedEventArgs e)
        {
            commandsImpl.CommentTabExtension(storedTab, storedTabExtension);
        }

        private void CommentFromSelectionTabExtension(object sender, RoutedEventArgs e)
        {
            commandsImpl.CommentFromSelectionTabExtension(storedTab, storedTabExtension);
        }

        private void CommentTab(object sender, RoutedEventArgs e)
        {
            commandsImpl.CommentTab(storedTab);
        }

        private void CommentFromSelectionTab(object sender, RoutedEventArgs e)
        {
            commandsImpl.CommentFromSelectionTab(storedTab);
        }

        /// <summary>
        /// Inserts a separator and the two items directly after the item named
        /// OpenContainingFolder, and leaves the menu as it is if no control has that name. Breaking
        /// right after the inserts stops the foreach from continuing over the collection it has
        /// just changed. For example, with OpenContainingFolder at index 4, the separator goes to 5
        /// and the items go to 6 and 7.
        /// </summary>
        private void PlaceMenuItems(MenuItem menuItem, MenuItem menuItemFromSelection, ContextMenu menu)
        {
            foreach (var item in menu.Items)
            {

                // Menu items may be objects other than controls, so the type test comes before
                // Name is read.
                if ((item is Control) && ((Control)item).Name.Equals("OpenContainingFolder"))
                {
                    int index = menu.Items.IndexOf(item);
                    menu.Items.Insert(index + 1, new Separator());
                    menu.Items.Insert(index + 2, menuItem);
                    menu.Items.Insert(index + 3, menuItemFromSelection);

                    break;
                }
            }
        }


        /// <summary>
        /// The tab event handlers only forward to TabManager, which holds all of the comment state.
        /// </summary>
        private void OnTabCreated(object sender, TabEventArgs e)
        {
            tabManager.OnTabCreated(e);
        }

        private void OnTabExtensionCreated(object sender, TabExtensionEventArgs e)
        {
            tabManager.OnTabExtensionCreated(e);
        }

        private void OnTabExtensionDestroyed(object sender, TabExtensionEventArgs e)
        {
            tabManager.OnTabExtensionDestroyed(e);
        }
   }
}
