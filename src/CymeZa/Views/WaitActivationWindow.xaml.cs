/*
 * Countdown overlay laid over its owner window that closes itself with a true dialog result after
 * a fixed number of seconds. The constructor builds a one-second DispatcherTimer but does not
 * start it, so the countdown begins only when Start is called.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace CymeZa.Views
{
    public partial class WaitActivationWindow : Window
    {
        private readonly DispatcherTimer _timer;
        private int _seconds = 20;

        public WaitActivationWindow(Window owner)
        {
            InitializeComponent();

            // Posiziona la finestra esattamente sopra la MainWindow
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = owner.Left;
            Top = owner.Top;
            Width = owner.ActualWidth;
            Height = owner.ActualHeight;

            MessageText.Text = $"Attendere {_seconds} secondi...";
            Progress.Value = 0;

            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            _timer.Tick += Timer_Tick;
            // Stops the timer if the window closes early, so no later tick touches a closed
            // window.
            Closed += (_, __) => _timer.Stop();
        }

        public void Start()
        {
            _timer.Start();
        }

        private void Timer_Tick(object? sender, EventArgs e)
        {
            // Each tick lowers the counter by one and then refreshes the text and progress bar
            // from it.
            _seconds--;
            MessageText.Text = $"Attendere {_seconds} secondi...";
            // The bar fills as the counter falls; for example, after the first tick _seconds is
            // 19, so the value is Maximum minus 19.
            Progress.Value = Progress.Maximum - _seconds;

            if (_seconds <= 0)
            {
                _timer.Stop();

                DialogResult = true;
                Close();
            }
        }
    }
}
