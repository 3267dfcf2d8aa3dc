/*
 * Edits an Options object in place. The four text boxes start from its fields, and OK writes all
 * of them back before closing with a true result, so a cancel leaves the object unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace TabsStudioSQLComment
{
	/// <summary>
	/// Interaction logic for OptionsDialog.xaml
	/// </summary>
	public partial class OptionsDialog : Window
	{
        Options options;

		public OptionsDialog(Options options_)
		{
            this.options = options_;
			this.InitializeComponent();

            this.textBox1.Text = options.commentRegex;
            this.textBox2.Text = options.tabNameFilter;
            this.textBox3.Text = options.transformPattern;
            this.textBox4.Text = options.transformReplacement;
		}

		/// <summary>
		/// The caller saves the object to disk only when this true result comes back.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
            options.commentRegex = this.textBox1.Text;
            options.tabNameFilter = this.textBox2.Text;
            options.transformPattern = this.textBox3.Text;
            options.transformReplacement = this.textBox4.Text;
            this.DialogResult = true;
		}
	}
}
