/*
 * Modal notice that copies its owner window's position and rendered size so it covers the owner
 * completely, and closes with a true dialog result when OK is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace CymeZa.Views
{
    public partial class NoSimSelectedWindow : Window
    {
        public NoSimSelectedWindow(Window owner)
        {
            InitializeComponent();

            this.Owner = owner;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Left = owner.Left;
            this.Top = owner.Top;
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
