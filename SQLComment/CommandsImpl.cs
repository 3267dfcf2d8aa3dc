/*
 * Carries out the comment actions for context menus and IDE commands. Each entry point finds a tab
 * and an extension, takes the text from CommentDialog or from the active document's selection, and
 * hands it to TabManager. A tab with exactly one extension gets the comment on its tab title;
 * otherwise only the chosen extension's title changes. A null comment, from a cancelled dialog or
 * an empty selection, changes nothing.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using EnvDTE;
using EnvDTE80;
using TabsStudioExt;

namespace TabsStudioSQLComment
{
    class CommandsImpl
    {
        TabManager tabManager;
        ITabsStudioEngine engine;
        DTE2 dte;

        public CommandsImpl(TabManager tabManager_, ITabsStudioEngine engine_, DTE2 dte_)
        {
            tabManager = tabManager_;
            engine = engine_;
            dte = dte_;
        }

        /// <summary>
        /// Called from an extension's context menu, so the extension is given rather than looked
        /// up. A cancel yields null, and the private overload then returns early.
        /// </summary>
        public void CommentTabExtension(Tab tab, TabExtension ext)
        {
            CommentTabExtension(tab, ext, EnterComment(ext));
        }

        public void CommentFromSelectionTabExtension(Tab tab, TabExtension ext)
        {
            CommentTabExtension(tab, ext, GetSelectionText());
        }

        /// <summary>
        /// From the tab context menu, so the action applies to whichever extension of the tab is
        /// active.
        /// </summary>
        public void CommentTab(Tab tab)
        {
            TabExtension ext = GetActiveExtension(tab);
            String comment = EnterComment(ext);
            if (comment == null) return;
            CommentTabExtension(tab, ext, comment);
        }

        public void CommentFromSelectionTab(Tab tab)
        {
            TabExtension ext = GetActiveExtension(tab);
            String comment = GetSelectionText();
            if (comment == null) return;
            CommentTabExtension(tab, ext, comment);
        }

        /// <summary>
        /// On the command path, the target is the selected tab of the selected group, found through
        /// the engine. If no tab is selected, nothing happens.
        /// </summary>
        public void SetSQLComment()
        {
            Tab tab = FindSelectedTab();
            if (tab != null)
	        {
                CommentTabExtension(tab, GetActiveExtension(tab));
	        }
        }

        public void SetSQLCommentFromSelection()
        {
            Tab tab = FindSelectedTab();
            if (tab != null)
            {
                CommentTabExtension(tab, GetActiveExtension(tab), GetSelectionText());
            }
        }

        /// <summary>
        /// Returns null rather than empty text when there is no active document, no text selection
        /// or nothing selected. Callers can then treat all of these as no comment.
        /// </summary>
        private String GetSelectionText()
        {
            if (dte.ActiveDocument == null) return null;
            TextSelection ts = dte.ActiveDocument.Selection as TextSelection;
            if ((ts == null) || (ts.Text == null) || (ts.Text.Length == 0)) return null;
            return ts.Text;
        }

        private void CommentTabExtension(Tab tab, TabExtension ext, String newComment)
        {
            if (newComment == null) return;
            // With exactly one extension, SetTabComment updates both the tab title and the
            // extension title. With more, only ext's title changes.
            if (tab.TabExtensions.Count == 1)
			{
				tabManager.SetTabComment(tab, newComment);
			} else
			{
				tabManager.SetTabExtensionComment(ext, newComment);
			}
        }

        /// <summary>
        /// Returns the first tab group whose IsGroupSelected is set, or null.
        /// </summary>
        private Tabs FindSelectedTabs()
        {
            foreach (Tabs tabPile in engine.GetTabs())
            {
                if (tabPile.IsGroupSelected)
                {
                    return tabPile;
                }
            }
            return null;
        }

        private Tab FindSelectedTab()
        {
            Tabs tabPile = FindSelectedTabs();
            if (tabPile != null)
            {
                foreach (Tab tab in tabPile.TabList)
                {
                    if (tab.IsTabSelected)
                    {
                        return tab;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The dialog's caption is the extension's untransformed title, and its starting text is
        /// the stored comment, or null if there is none. The owner is set from the IDE main window
        /// handle through WindowInteropHelper, which makes CenterOwner possible.
        /// </summary>
        private String EnterComment(TabExtension ext)
        {
            CommentDialog dialog = new CommentDialog(ext.TitleManager.UntransformedTitle, tabManager.GetComment(ext.Window));
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(dialog);
            windowInteropHelper.Owner = dte.MainWindow.HWnd;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Only the OK button sets DialogResult to true; otherwise null is returned.
            if ((bool)dialog.ShowDialog())
            {
                return dialog.GetComment();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first extension flagged active, or null when none is.
        /// </summary>
        private static TabExtension GetActiveExtension(Tab tab)
        {
            foreach (TabExtension ext in tab.TabExtensions)
            {
                if (ext.IsExtensionActive)
                {
                    return ext;
                }
            }
            return null;
        }
    }
}
