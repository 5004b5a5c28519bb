/*
 * A full-screen window that covers the primary screen once loaded and offers no visible close
 * control; it closes itself only after five taps on a hidden hotspot, each within two seconds of
 * the one before.
 */
using System.Windows;
using System.Windows.Input;
using CymeZa.Logging;

namespace CymeZa.Views
{
    public partial class DispenserErrorWindow : Window
    {
        /// <summary>
        /// Tap counter and time of the last tap; together they keep a run going while taps are less
        /// than two seconds apart.
        /// </summary>
        private int _hiddenClickCount = 0;
        private DateTime _lastHiddenClick = DateTime.Now;

        public DispenserErrorWindow()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                Top = 0;
                Left = 0;
                Width = SystemParameters.PrimaryScreenWidth;
                Height = SystemParameters.PrimaryScreenHeight;
            };
        }

        private void CloseHotspot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Example: taps at 0, 1.5, 3.0, 3.5 and 4.0 s give counts 1 to 5 and close the window;
            // a 2 s pause restarts at 1.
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
                this.Close();
            }
        }
    }
}
