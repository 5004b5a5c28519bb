/*
 * An error window that covers its owner window and closes with DialogResult true on OK; a
 * hyperlink opens a modal web popup, centred on this window, that shows a fixed compatibility
 * page.
 */
using System.Windows;
using CymeZa.Logging;

namespace CymeZa.Views
{
    public partial class GenericErrorWindow : Window
    {
        /// <summary>
        /// Address loaded by the popup that the hyperlink handler opens.
        /// </summary>
        private const string CompatUrl = "https://carrier.example/supporto/diventare-cliente/esim/" +
                                         "quali-smartphone-sono-compatibili-con-le-esim";

        public GenericErrorWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.Manual;

            // Stesse dimensioni/posizione della finestra principale
            this.Left = owner.Left;
            this.Top = owner.Top;
            this.Width = owner.ActualWidth;
            this.Height = owner.ActualHeight;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and hands true to a ShowDialog caller; WPF
            // throws InvalidOperationException if the window was opened with Show.
            DialogResult = true;
            Close();
        }

        private void CompatibilitaHyperlink_Click(object sender, RoutedEventArgs e)
        {
            var popup = new WebPopupWindow(CompatUrl)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // Blocks until the popup closes; with Owner = this, the popup stays above this window.
            popup.ShowDialog();
        }
    }
}
