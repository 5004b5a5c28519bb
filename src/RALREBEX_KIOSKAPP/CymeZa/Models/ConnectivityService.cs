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

        public event EventHandler<bool> ConnectivityChanged;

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

            // Rimanere in ascolto degli eventi sulla variazione della rete
            NetworkChange.NetworkAvailabilityChanged += async (s, e) => await CheckInternetAsync();
        }
        public void Start()
        {
            _timer.Start();
            _ = CheckInternetAsync();
        }
        public void Stop()
        {
            _timer.Stop();
        }
        private async Task CheckInternetAsync()
        {
            IsInternetAvailable = await HasInternetAccess();
        }

        private async Task<bool> HasInternetAccess()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return false;


            try
            {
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
