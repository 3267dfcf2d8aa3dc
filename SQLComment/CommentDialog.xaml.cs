/*
 * A modal dialog that edits one comment. It shows the given text, focused, and keeps the starting
 * value unless OK copies the box text back and closes with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TabsStudioSQLComment
{
	/// <summary>
	/// Interaction logic for CommentDialog.xaml
	/// </summary>
	public partial class CommentDialog : Window
	{
        String comment;


        public CommentDialog(String title, String comment_)
		{
			this.comment = comment_;
            this.InitializeComponent();
            this.Title = title;
            this.textBox1.Text = comment;
            this.textBox1.Focus();
		}

        public String GetComment()
        {
            return this.comment;
        }

		private void button1_Click(object sender, RoutedEventArgs e)
		{
            this.comment = this.textBox1.Text;
            this.DialogResult = true;
		}
	}
}
