/*
 * Shows the trace-all option in a checkbox and writes it back into the caller's Options object
 * only when button1 is clicked. Closing the window any other way leaves the object unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace TabsStudioTroubleshooter
{
    /// <summary>
    /// Interaction logic for OptionsDialog.xaml
    /// </summary>
    public partial class OptionsDialog : Window
    {
        Options options;

        public OptionsDialog(Options options_)
        {
            options = options_;
            InitializeComponent();
            checkBoxTraceAll.IsChecked= options.traceAllWPFLevels;
        }

        //--------------------------------------------------

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            options.traceAllWPFLevels = checkBoxTraceAll.IsChecked.Value;

            // Closes the window and returns true
            this.DialogResult = true;
        }
    }
}
