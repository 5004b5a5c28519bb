/*
 * Hosts the kiosk's WebView2 browser full screen and restricts it to a fixed set of shop pages
 * plus a configured dealer page. The constructor registers the window for touch input, starts a
 * connectivity service for the dealer URL and passes it, with the browser, to MainViewModel.
 * Connectivity changes reported by the view model show or close a single NoConnectionWindow. On
 * load, the browser is locked down, sent to the dealer page and connected to navigation, history,
 * message and permission events. Those handlers toggle the home button, notify the view model and,
 * on failure, open a FatalError window whose go-home action reloads the dealer page.
 */
using System.Configuration;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Web.WebView2.Core;
using CymeZa.Models;
using CymeZa.Logging;
using CymeZa.scripts;
using CymeZa.ViewModels;

namespace CymeZa.Views
{
    /// <summary>
    /// Finestra principale del kiosk: ospita il browser e naviga verso le URL
    /// del negozio online (offerUrl, contactUrl, ecc.).
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainViewModel _viewModel;
        /// <summary>
        /// The scheme and host of these URLs form the allow-list checked in IsKnownOrigin; offerUrl
        /// and contactUrl also decide when the home button is hidden.
        /// </summary>
        private static string contactUrl = "https://shop.operator.example/process/contacts";
        /// <summary>
        /// Read from app settings when the class is first used; it serves as start page,
        /// connectivity target, go-home target and source of the footer POS code.
        /// </summary>
        private static string offerUrl = ConfigurationManager.AppSettings["DealerUrl"];
        private static string activeSimUrl = "https://attiva.operator.example";
        private static string simCheckUrl = "https://shop.operator.example/attiva/sim-check";
        private static string customerUrl = "https://shop.operator.example/process/customer";
        private static string paymentMethodUrl = "https://shop.operator.example/process/payment-method";

        private int _hiddenClickCount = 0;
        private DateTime _lastHiddenClick = DateTime.Now;
        private IConnectivityService _connectivityService;
        /// <summary>
        /// The only no-connection overlay; null means none is shown, and every path that opens one
        /// checks this first so that two never stack.
        /// </summary>
        private NoConnectionWindow? _noConnectionWindow = null;


        public MainWindow()
        {
            InitializeComponent();
            InitFooterInfo();

            // EnsureHandle creates the Win32 handle before the window is shown, so the window can
            // be registered for touch inside the constructor.
            var hwnd = new WindowInteropHelper(this).EnsureHandle();
            const int TWF_FINETOUCH = 1;
            const int TWF_WANTPALM = 2;
            // 1 | 2 = 3: asks Windows for fine touch and for palm contacts to be delivered rather
            // than rejected.
            uint mode = TWF_FINETOUCH | TWF_WANTPALM;
            TouchInjection.RegisterTouchWindow(hwnd, mode);

            // The same started service is shared with MainViewModel, whose IsInternetAvailable
            // property drives the overlay logic below.
            _connectivityService = new ConnectivityService(offerUrl);
            _connectivityService.Start();

            _viewModel = new MainViewModel(Browser, _connectivityService);
            DataContext = _viewModel;

            // Dispatcher.Invoke runs the body on the UI thread whichever thread raised the event,
            // because windows may only be created or closed there.
            _viewModel.PropertyChanged += (s, ev) =>
            {
                if (ev.PropertyName == nameof(_viewModel.IsInternetAvailable))
                {
                    Dispatcher.Invoke(() =>
                    {
                        if (_viewModel.IsInternetAvailable)
                        {
                            // Chiudi la finestra se esiste
                            _noConnectionWindow?.Close();
                            // A closed WPF window cannot be shown again, so the reference is
                            // cleared and the next outage creates a new overlay.
                            _noConnectionWindow = null;
                        }
                        else
                        {
                            // Mostra la finestra se non esiste ancora
                            if (_noConnectionWindow == null)
                            {
                                _noConnectionWindow = new NoConnectionWindow(this);
                                _noConnectionWindow.Show();
                            }
                        }
                    });
                }
            };


            // Prima di navigare verso la pagina remota, forziamo dimensioni full-screen / panico click
            Loaded += async (s, e) =>
            {
                try
                {
                    // Geometry is set on Loaded, so overlays created later, which copy ActualWidth
                    // and ActualHeight, also cover the full screen.
                    Top = 0;
                    Left = 0;
                    Width = SystemParameters.PrimaryScreenWidth;
                    Height = SystemParameters.PrimaryScreenHeight;

                    // Ensure CoreWebView2 is initialized (safe to call multiple times)
                    await Browser.EnsureCoreWebView2Async();

                    // CoreWebView2 is available only after the await above completes; these
                    // settings switch off the context menu, dev tools, host objects, swipe
                    // navigation and autofill.
                    Browser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                    Browser.CoreWebView2.Settings.AreDevToolsEnabled = false;
                    Browser.CoreWebView2.Settings.AreHostObjectsAllowed = false;
                    Browser.CoreWebView2.Settings.IsSwipeNavigationEnabled = false;
                    Browser.CoreWebView2.Settings.IsGeneralAutofillEnabled = false;
                    Browser.CoreWebView2.Settings.IsPasswordAutosaveEnabled = false;
                    Browser.Source = new Uri(offerUrl);
                    // ExecuteScriptAsync returns its result JSON-encoded, as a quoted string, so
                    // it is deserialised to plain text before the kiosk suffix is appended.
                    string userAgent = JsonSerializer.Deserialize<string>(await Browser.ExecuteScriptAsync("navigator.userAgent"));
                    userAgent += "/RetailKiosk";
                    Browser.CoreWebView2.Settings.UserAgent = userAgent;
                    // Not awaited: the hotspot script is sent to the current document and its
                    // result is discarded.
                    _ = Browser.ExecuteScriptAsync(ScriptFactory.exitHotspotScript);

                    Browser.CoreWebView2.NavigationCompleted += Browser_NavigationCompleted;
                    Browser.CoreWebView2.HistoryChanged += Browser_HistoryChanged;
                    Browser.CoreWebView2.WebMessageReceived += Browser_WebMessageReceived;

                    // Camera and microphone requests are allowed only from known shop origins and
                    // denied everywhere else; other permission kinds keep WebView2's default
                    // handling.
                    Browser.CoreWebView2.PermissionRequested += (sender, args) =>
                    {
                        if (args.PermissionKind == Microsoft.Web.WebView2.Core.CoreWebView2PermissionKind.Camera ||
                            args.PermissionKind == Microsoft.Web.WebView2.Core.CoreWebView2PermissionKind.Microphone)
                        {
                            args.State = IsKnownOrigin(args.Uri)
                                ? Microsoft.Web.WebView2.Core.CoreWebView2PermissionState.Allow
                                : Microsoft.Web.WebView2.Core.CoreWebView2PermissionState.Deny;
                        }
                    };

                    // Runs in every new document before the page's own scripts and turns off
                    // autocomplete on the input and form elements that exist at that moment.
                    await Browser.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(@"
                      (() => {
                        const all = document.querySelectorAll('input, form');
                        all.forEach(el => el.setAttribute('autocomplete', 'off'));
                      })();
                    ");

                    // Covers an outage that was already reported before this point; the null check
                    // prevents a second overlay.
                    if (!_viewModel.IsInternetAvailable && _noConnectionWindow == null)
                    {
                        _noConnectionWindow = new NoConnectionWindow(this);
                        _noConnectionWindow.Show();
                    }
                }
                catch (Exception ex)
                {
                    // Any setup failure is logged and shown as a modal FatalError; its go-home
                    // action retries the dealer page.
                    LoggerService.Error(ex, "[MainWindow] Errore in fase di inizializzazione: " + ex.Message);
                    FatalError error = new FatalError(System.Windows.Application.Current.MainWindow);
                    error.GoHomeRequested += (s, args) =>
                    {
                        Browser.CoreWebView2.Navigate(offerUrl);
                    };
                    error.ShowDialog();
                }
            };

            // Intercetta i tasti di ricarica pagina (F5, Ctrl+R)
            PreviewKeyDown += (s, e) =>
            {
                // Swallows F5 and Ctrl+R so the page cannot be reloaded; Control must be the only
                // modifier held, so a chord such as Ctrl+Shift+R passes through.
                if (e.Key == Key.F5 ||
                    (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.R))
                {
                    e.Handled = true;
                }
            };
        }

        /// <summary>
        /// Builds the footer as "Kiosk &lt;id&gt; - v&lt;version&gt; - &lt;pos&gt;", using "N/D"
        /// for any missing setting.
        /// </summary>
        private void InitFooterInfo()
        {
            // Kiosk ID da config
            string kioskId =
                ConfigurationManager.AppSettings["KioskId"] ?? "N/D";

            // Versione software da config
            string swVersion =
                ConfigurationManager.AppSettings["SoftwareVersion"] ?? "N/D";

            // POS: ultima parte dell'URL offerta
            string dealerUrl = ConfigurationManager.AppSettings["DealerUrl"];
            // The POS code is the last path segment of DealerUrl. Example: a path /offers/ABC123/
            // has Segments ending in "ABC123/", which is trimmed to "ABC123".
            string posId = "N/D";
            if (!string.IsNullOrWhiteSpace(dealerUrl))
            {
                try
                {
                    var uri = new Uri(dealerUrl);
                    // Esempio: /offers/<codice> -> ultimo segmento
                    var segments = uri.Segments;
                    // With no path, the only segment is "/", which trims to an empty string.
                    if (segments.Length > 0)
                    {
                        posId = segments[^1].TrimEnd('/');
                    }
                }
                catch
                {
                    // se l'URL non è valido, prova a prendere l'ultima parte con LastIndexOf
                    var lastSlash = dealerUrl.LastIndexOf('/');
                    // Relative or malformed values: takes the text after the last slash, or the
                    // whole value when there is no slash or it ends in one. For example,
                    // "offers/ABC" gives "ABC" and "ABC/" gives "ABC/".
                    if (lastSlash >= 0 && lastSlash < dealerUrl.Length - 1)
                    {
                        posId = dealerUrl[(lastSlash + 1)..];
                    }
                    else
                    {
                        posId = dealerUrl;
                    }
                }
            }

            // Formato richiesto:
            // Kiosk <id> - v<versione> - <posId>
            FooterInfoText.Text = $"Kiosk {kioskId} - v{swVersion} - {posId}";
        }

        /// <summary>
        /// Marking the event handled stops WPF's default effect of shifting the window when a touch
        /// pan reaches the content's edge.
        /// </summary>
        private void Browser_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true; // blocca subito l’animazione bounce
        }

        /// <summary>
        /// Hides the home button when the current Source contains offerUrl or contactUrl as a
        /// substring and shows it elsewhere; for example, the dealer URL with a query string
        /// appended still matches. Afterwards the view model is told that the page has loaded.
        /// </summary>
        private void Browser_NavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            try
            {
                // Se l’URL richiesto è quello offerta (o il dominio offerta) → nascondi
                var uri = Browser.Source?.ToString();
                if (uri != null && (uri.Contains(offerUrl) || uri.Contains(contactUrl)))
                {
                    HomeButton.Visibility = Visibility.Collapsed;

                }
                else
                {
                    // In tutti gli altri casi mostra la freccia
                    HomeButton.Visibility = Visibility.Visible;
                }

                _viewModel.OnPageLoaded();
                
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex, "[MainWindow] Errore in Browser_NavigationCompleted: " + ex.Message);
                // ShowDialog blocks this handler until the FatalError window closes; the app's
                // main window supplies its position and size.
                FatalError error = new FatalError(System.Windows.Application.Current.MainWindow);
                error.GoHomeRequested += (s, args) =>
                {
                    Browser.CoreWebView2.Navigate(offerUrl);
                };
                error.ShowDialog();
            }
        }

        /// <summary>
        /// Applies the same home-button rule as Browser_NavigationCompleted on history changes,
        /// including same-document ones, then calls OnPageChanged instead of OnPageLoaded.
        /// </summary>
        private void Browser_HistoryChanged(object? sender, object? e)
        {
            try
            {
                // Se l’URL richiesto è quello offerta (o il dominio offerta) → nascondi
                var uri = Browser.Source?.ToString();
                if (uri != null && (uri.Contains(offerUrl) || uri.Contains(contactUrl)))
                {
                    HomeButton.Visibility = Visibility.Collapsed;

                }
                else
                {
                    // In tutti gli altri casi mostra la freccia
                    HomeButton.Visibility = Visibility.Visible;
                }

                _viewModel.OnPageChanged();
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex, "[MainWindow] Errore in Browser_NavigationCompleted: " + ex.Message);
                FatalError error = new FatalError(System.Windows.Application.Current.MainWindow);
                error.GoHomeRequested += (s, args) =>
                {
                    Browser.CoreWebView2.Navigate(offerUrl);
                };
                error.ShowDialog();
            }
        }

        private void Browser_WebMessageReceived(object? sender, Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs e)
        {
            // Messages are processed only from known origins; anything else is logged and dropped.
            if (!IsKnownOrigin(e.Source))
            {
                LoggerService.Info($"[MainWindow] Messaggio ignorato dalla pagina [{e.Source}]");
                return;
            }

            try
            {
                // A non-string message makes TryGetWebMessageAsString throw ArgumentException; the
                // catch below then reads the message as JSON.
                string message = e.TryGetWebMessageAsString();
                string uri = e.Source;
                LoggerService.Info($"[MainWindow] La pagina [{uri}] ha inviato il messaggio [{message}]");
                // The plain string "exitApp" shuts the application down; any other string goes to
                // the view model.
                if (message == "exitApp")
                {
                    System.Windows.Application.Current.Shutdown();
                }
                else
                {
                    _viewModel.OnMessageFromWeb(message);
                }
            }
            catch (Exception ex)
            {
                string jsonMessage = e.WebMessageAsJson;
                try
                {
                    // Example: {"codiceFiscale":"X"} forwards "X"; an object with non-string
                    // values fails to deserialise into Dictionary<string,string> and is only
                    // written to the console.
                    var dict = JsonSerializer.Deserialize<Dictionary<string, string>>(jsonMessage);
                    if (dict != null && dict.ContainsKey("codiceFiscale"))
                    {
                        string message = dict["codiceFiscale"];
                        _viewModel.OnMessageFromWeb(message);
                    }
                }
                catch (JsonException jsonEx)
                {
                    Console.WriteLine("Errore parsing JSON: " + jsonEx.Message);
                }
                catch (Exception ex2)
                {
                    LoggerService.Error(ex2, "[MainWindow] Errore in Browser_NavigationCompleted: " + ex2.Message);
                    FatalError error = new FatalError(System.Windows.Application.Current.MainWindow);
                    error.GoHomeRequested += (s, args) =>
                    {
                        Browser.CoreWebView2.Navigate(offerUrl);
                    };
                    error.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Compares only scheme, host and port of source with each known URL, ignoring case, so any
        /// path on a listed host matches while another subdomain does not. A null or relative
        /// source returns false, and a known URL that does not parse is skipped.
        /// </summary>
        private static bool IsKnownOrigin(string? source)
        {
            if (!Uri.TryCreate(source, UriKind.Absolute, out var src))
            {
                return false;
            }

            foreach (var known in new[] { offerUrl, contactUrl, activeSimUrl, simCheckUrl, customerUrl, paymentMethodUrl })
            {
                if (Uri.TryCreate(known, UriKind.Absolute, out var k) &&
                    Uri.Compare(k, src, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handler per il click della HomeButton: chiede conferma e, se confermato,
        /// ricarica sempre la schermata offerta verso la URL "configurata".
        /// </summary>
        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the dialog closes, so Confirmed is read only after the user
            // has chosen.
            var dialog = new ExitConfirmationDialog(this);
            dialog.ShowDialog();
            if (dialog.Confirmed)
            {
                Browser.CoreWebView2.Navigate(offerUrl);
            }
        }
    }
}
