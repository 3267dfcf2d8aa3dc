/*
 * Keeps one comment per document window and shows it on tab titles through a tagged title
 * transform. When a tab or extension is created and its untransformed title matches the tab-name
 * filter, the comment regex pulls a comment from the document text, and comments the user sets
 * overwrite the same dictionary entry. A tab with one extension shows the comment on its tab
 * title. When a second extension appears, the tab-level transform is dropped and each extension
 * shows its own comment, and when one of two extensions is destroyed, the remaining one's comment
 * goes back onto the tab.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using EnvDTE;
using TabsStudioExt;


namespace TabsStudioSQLComment
{
    class TabManager
    {
        Options options;
        Dictionary<EnvDTE.Window, string> comments;
        /// <summary>
        /// The Id that marks transforms added here, so RemoveComment can find them among any other
        /// transforms on the title.
        /// </summary>
        private static string transformTag = "[SQLComment]";

        public TabManager(Options options_)
        {
            options = options_;
            comments = new Dictionary<Window, string>();
        }

        public void OnTabCreated(TabEventArgs e)
        {
            // The first extension's window is the key under which the new tab's comment is stored.
            AddDocumentComment(e.Tab.TitleManager, e.Tab.TabExtensions[0].Window);
        }

        public void OnTabExtensionCreated(TabExtensionEventArgs e)
        {
            // A count of 2 means this creation has split a single-extension tab, so the tab-level
            // comment is removed in favour of per-extension comments.
            if (e.Tab.TabExtensions.Count == 2) RemoveComment(e.Tab.TitleManager);
            AddDocumentComment(e.TabExtension.TitleManager, e.TabExtension.Window);
        }

        public void OnTabExtensionDestroyed(TabExtensionEventArgs e)
        {
            comments.Remove(e.TabExtension.Window);
            // The destroyed extension is identified by its window, and the other extension's
            // comment, or no comment, is put on the tab title.
            if (e.Tab.TabExtensions.Count == 2)
            {
                TabExtension ext = (e.Tab.TabExtensions[0].Window == e.TabExtension.Window)
                    ? e.Tab.TabExtensions[1] : e.Tab.TabExtensions[0];
                UpdateComment(e.Tab.TitleManager, ext.Window);
            }
        }

        public void SetTabComment(Tab tab, string comment)
        {
            // Stores the comment under the first extension's window and applies it to both the tab
            // title and that extension's title.
            TabExtension ext = tab.TabExtensions[0];
            comments[ext.Window] = comment;
            UpdateComment(tab.TitleManager, ext.Window);
            UpdateComment(ext.TitleManager, ext.Window);
        }

        public void SetTabExtensionComment(TabExtension ext, string comment)
        {
            comments[ext.Window] = comment;
            UpdateComment(ext.TitleManager, ext.Window);
        }

        public string GetComment(Window w)
        {
            if (!comments.ContainsKey(w)) return null;
            return comments[w];
        }

        /// <summary>
        /// Removing first means repeated updates never stack transforms. A window with no stored
        /// comment ends up with no transform.
        /// </summary>
        private void UpdateComment(ITitleManager titleManager, Window w)
        {
            RemoveComment(titleManager);
            if (comments.ContainsKey(w))
            {
                AddComment(titleManager, comments[w]);
            }
        }

        private void AddDocumentComment(ITitleManager titleManager, Window w)
        {
            // Only titles that match tabNameFilter, such as SQLQuery12.sql under the default
            // filter, get a comment read from the document.
            if (!IsPoorlyNamedTab(titleManager)) return;

            string comment = GetCommentFromDocument(w);
            if (comment != null)
            {
                comments[w] = comment;
                UpdateComment(titleManager, w);
            }
        }

        /// <summary>
        /// Joins every capture of group M in the first match and strips line breaks. With the
        /// default regex, text containing StoredProcedure [dbo].[GetOrders] gives GetOrders. An
        /// empty result, no match, or any regex or document error gives null, so no comment is
        /// stored.
        /// </summary>
        private string GetCommentFromDocument(Window w)
        {
            try {
                Regex r = new Regex(options.commentRegex, RegexOptions.Multiline);
                Match m = r.Match(GetDocumentText(w.Document));
                string comment = "";
				foreach (Capture capture in m.Groups["M"].Captures) {
					comment += capture.Value;
				}
                comment = comment.Replace("\r", "").Replace("\n", "");
                if (comment.Length > 0) return comment;
            }
            catch (Exception)	{}
            return null;
        }

        private bool IsPoorlyNamedTab(ITitleManager titleManager)
        {
            Regex r = new Regex(options.tabNameFilter);
            return r.IsMatch(titleManager.UntransformedTitle);
        }


        private string GetDocumentText(EnvDTE.Document doc)
        {
            EnvDTE.TextDocument td = doc.Object("TextDocument") as TextDocument;
            // A window with no text document yields empty text.
            if (td == null) return "";
            return td.StartPoint.CreateEditPoint().GetText(td.EndPoint);
        }




        private void AddComment(ITitleManager titleManager, string comment)
        {
            // Substitutes the comment for ${SQLComment} in the stored replacement before building
            // the transform. With the defaults, pattern ^.*$ and replacement $_ ${SQLComment} turn
            // the title SQLQuery3.sql with comment GetOrders into SQLQuery3.sql GetOrders.
            titleManager.Transforms.Add(new TitleTransform(options.transformPattern, options.transformReplacement.Replace("${SQLComment}",comment), transformTag));
            titleManager.ApplyTransforms();
        }

        /// <summary>
        /// Removes only the first tagged transform and returns at once, so the loop never continues
        /// over a changed collection. UpdateComment keeps at most one tagged transform on each
        /// title.
        /// </summary>
        private void RemoveComment(ITitleManager titleManager)
        {
            foreach (TitleTransform transform in titleManager.Transforms)
            {
                if (transform.Id == transformTag)
                {
                    titleManager.Transforms.Remove(transform);
                    titleManager.ApplyTransforms();
                    return;
                }
            }            
        }
    }
}
