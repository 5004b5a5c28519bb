/*
 * An overlay window with no logic of its own, owned by the given window and placed at the owner's
 * current position and rendered size.
 */
using System.Windows;

namespace CymeZa.Views
{
    public partial class LoadingWindow : Window
    {
        public LoadingWindow(Window owner)
        {
            InitializeComponent();

            this.Owner = owner;
            this.WindowStartupLocation = WindowStartupLocation.Manual;

            // Sovrapponi esattamente dimensioni e posizione a owner
            this.Left = owner.Left;
            this.Top = owner.Top;
            this.Width = owner.ActualWidth;
            this.Height = owner.ActualHeight;
        }
    }
}
