/*
 * Modal notice laid exactly over its owner window; the OK handler closes it with a true dialog
 * result, which is what ShowDialog then returns to the caller.
 */
using System.Windows;

namespace CymeZa.Views
{
    public partial class NoPhysicalSim : Window
    {
        public NoPhysicalSim(Window owner)
        {
            InitializeComponent();

            // Posiziona la finestra esattamente sopra la MainWindow
            this.Owner = owner;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Left = owner.Left;
            this.Top = owner.Top;
            // Uses the owner's rendered size, not its requested size.
            this.Width = owner.ActualWidth;
            this.Height = owner.ActualHeight;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
