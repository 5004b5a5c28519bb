/*
 * Tracks whether an HTTP endpoint is reachable and raises ConnectivityChanged when the answer
 * flips. Start subscribes to OS network-availability changes, starts a 30-second repeating timer
 * and runs one check at once; all three paths funnel into CheckInternetAsync, which a one-slot
 * semaphore serializes so checks never overlap. Stop removes the subscription and stops the timer,
 * but a check already running still finishes and may raise the event.
 */
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Timers;

namespace CymeZa.Models
{
    public interface IConnectivityService
    {
        event EventHandler<bool> ConnectivityChanged;
        bool IsInternetAvailable { get; }
        void Start();
        void Stop();
    }
    public class ConnectivityService : IConnectivityService
    {
        private readonly System.Timers.Timer _timer;
        private bool _isInternetAvailable;
        private readonly string _testUrl;
        private readonly TimeSpan _timeout = TimeSpan.FromSeconds(5);
        private readonly System.Threading.SemaphoreSlim _checkLock = new System.Threading.SemaphoreSlim(1, 1);

        public event EventHandler<bool> ConnectivityChanged;

        /// <summary>
        /// The event fires only on a real change; since the field starts false, a first check that
        /// finds no access raises nothing. Handlers run on whichever thread finished the check,
        /// which for timer-driven checks is a thread-pool thread.
        /// </summary>
        public bool IsInternetAvailable
        {
            get => _isInternetAvailable;
            private set
            {
                if (_isInternetAvailable != value)
                {
                    _isInternetAvailable = value;
                    ConnectivityChanged?.Invoke(this, _isInternetAvailable);
                }
            }
        }
        public ConnectivityService(string testUrl)
        {
            _testUrl = testUrl;
            _timer = new System.Timers.Timer
            {
                Interval = 30000, // Ogni 30 secondi
                AutoReset = true
            };
            _timer.Elapsed += async (s, e) => await CheckInternetAsync();
        }
        public void Start()
        {
            // Rimanere in ascolto degli eventi sulla variazione della rete
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
            _timer.Start();
            _ = CheckInternetAsync();
        }
        public void Stop()
        {
            NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
            _timer.Stop();
        }
        private async void OnNetworkAvailabilityChanged(object? s, NetworkAvailabilityEventArgs e) => await CheckInternetAsync();
        private async Task CheckInternetAsync()
        {
            // Una verifica alla volta: un risultato vecchio non sovrascrive uno più recente
            await _checkLock.WaitAsync();
            try
            {
                IsInternetAvailable = await HasInternetAccess();
            }
            finally
            {
                _checkLock.Release();
            }
        }

        private async Task<bool> HasInternetAccess()
        {
            // Returns false at once when no network interface is up, skipping the HTTP request.
            if (!NetworkInterface.GetIsNetworkAvailable())
                return false;


            try
            {
                // Each check uses a new client and a 5-second token; any exception, including the
                // timeout, and any non-2xx status count as no access.
                using (var cts = new System.Threading.CancellationTokenSource(_timeout))
                using (var client = new HttpClient())
                {
                    var response = await client.GetAsync(_testUrl, cts.Token);
                    return response.IsSuccessStatusCode;
                }
            }
            catch
            {
                return false;
            }

        }
    }
}
