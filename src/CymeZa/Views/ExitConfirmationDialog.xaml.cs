/*
 * A confirmation dialog laid exactly over its owner window; the caller shows it modally and then
 * reads Confirmed, which only the confirm button sets to true.
 */
using System.Windows;
using CymeZa.Logging;

namespace CymeZa.Views
{
    public partial class ExitConfirmationDialog : Window
    {
        public bool Confirmed { get; private set; } = false;
        public ExitConfirmationDialog(Window owner)
        {
            InitializeComponent();
            Owner = owner;

            this.Left = owner.Left;
            this.Top = owner.Top;
            // ActualWidth and ActualHeight are zero until the owner has been laid out.
            this.Width = owner.ActualWidth;
            this.Height = owner.ActualHeight;
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            Confirmed = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
