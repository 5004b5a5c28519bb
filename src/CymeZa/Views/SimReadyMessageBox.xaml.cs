/*
 * Modal message box laid over its owner window with the owner's position and rendered size,
 * showing the caller's text; OK closes it with a true dialog result.
 */
using System.Windows;

namespace CymeZa.Views
{
    public partial class SimReadyMessageBox : Window
    {
        public SimReadyMessageBox(Window owner, string message)
        {
            InitializeComponent();
            Owner = owner;

            // Stile coerente col WaitActivationWindow
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = owner.Left;
            Top = owner.Top;
            Width = owner.ActualWidth;
            Height = owner.ActualHeight;

            // Set after InitializeComponent, which is what creates the named text block.
            MessageTextBlock.Text = message;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
