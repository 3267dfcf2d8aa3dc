/*
 * Settings kept as public fields for XML storage: the comment regex with group M, the tab-title
 * filter, and the title transform pattern and replacement.
 */
using System.Windows;
using System.Windows.Controls;


namespace TabsStudioSQLComment
{
    public class Options
    {
        public string commentRegex = @"StoredProcedure \[dbo\]\.\[(?<M>\w+)\]";
        public string tabNameFilter = @"SQLQuery\d+\.sql";
        public string transformPattern = "^.*$";
		public string transformReplacement = "$_ ${SQLComment}";
    }
}
