/*
 * An error window placed over a given window with a single go-home action: clicking raises
 * GoHomeRequested for the subscriber to act on, then closes the window even if a handler throws.
 */
using System.Windows;
using CymeZa.Logging;

namespace CymeZa.Views
{
    public partial class FatalError : Window
    {
        public event EventHandler? GoHomeRequested;

        /// <summary>
        /// Here owner supplies only position and size; it is not set as Owner.
        /// </summary>
        public FatalError(Window owner)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.Manual;
            this.Left = owner.Left;
            this.Top = owner.Top;
            this.Width = owner.ActualWidth;
            this.Height = owner.ActualHeight;
        }

        private void OnGoHomeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                GoHomeRequested?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                // Chiudi questa finestra di errore
                this.Close();
            }
        }
    }
}
