/*
 * Overlay covering its owner window at the owner's position and rendered size; its code-behind
 * sets no dialog result and defines no handler of its own for closing it.
 */
using System.Windows;

namespace CymeZa.Views
{
    public partial class SimEjecting : Window
    {
        public SimEjecting(Window owner)
        {
            InitializeComponent();

            // Posiziona la finestra esattamente sopra la MainWindow
            this.Owner = owner;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Left = owner.Left;
            this.Top = owner.Top;
            this.Width = owner.ActualWidth;
            this.Height = owner.ActualHeight;
        }
    }
}
