/*
 * An overlay placed over its owner window, which MainWindow opens while the connection is down and
 * closes when it returns; it also closes itself after five taps on a hidden hotspot, each within
 * two seconds of the previous one.
 */
using System.Windows;
using System.Windows.Input;

namespace CymeZa.Views
{
    public partial class NoConnectionWindow : Window
    {
        /// <summary>
        /// Tap counter and time of the last tap; a tap two or more seconds after the previous one
        /// restarts the count at 1.
        /// </summary>
        private int _hiddenClickCount = 0;
        private DateTime _lastHiddenClick = DateTime.Now;

        public NoConnectionWindow(Window owner)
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

        private void CloseHotspot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((DateTime.Now - _lastHiddenClick).TotalSeconds < 2) // intervallo max tra click
            {
                _hiddenClickCount++;
            }
            else
            {
                _hiddenClickCount = 1;
            }

            _lastHiddenClick = DateTime.Now;

            // Se ha cliccato 5 volte nel punto nascosto
            if (_hiddenClickCount >= 5)
            {
                // Closing here does not clear MainWindow's _noConnectionWindow reference, so no
                // new overlay is created until connectivity returns and clears it.
                this.Close();
            }
        }
    }


}
