/*
 * Runs a kiosk SIM sale by watching which page a WebView2 shows and reacting to it. The view calls
 * OnPageLoaded and OnPageChanged on navigation, and OnMessageFromWeb when the page posts a
 * message. Each of these matches the current URL against fixed prefixes, then injects
 * ScriptFactory scripts, opens WPF dialogs or drives the SIM dispenser. Values gathered on earlier
 * pages are kept in fields for later ones: the SIM type chosen on the offer page, the ICCID read
 * from the dispenser and the fiscal code sent from the customer page. The sim-check, success and
 * identification pages use these values. Blocking dispenser work runs on a pool thread and comes
 * back through TaskCompletionSource, and connectivity changes are mirrored into a bindable
 * property.
 */
using Microsoft.Web.WebView2.Wpf;
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using CymeZa.Exceptions;
using CymeZa.Logging;
using CymeZa.Models;
using CymeZa.scripts;
using CymeZa.ViewModels;
using CymeZa.Views;
using Timer = System.Timers.Timer;

namespace CymeZa.ViewModels;

/// <summary>
/// Handlers create WPF windows and use Application.Current.MainWindow directly, so the public entry
/// points are expected to be called on the UI thread.
/// </summary>
public class MainViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Set only after a successful dispenser read on the ICCID page, and null until then; the
    /// identification page treats null as no digits.
    /// </summary>
    public string ICCID { get; private set; }
    /// <summary>
    /// Holds the raw message text received while the customer page is shown; the sim-check step
    /// upper-cases it before injecting.
    /// </summary>
    public string codiceFiscale { get; private set; }
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Starts true and is overwritten in the constructor with the service's current value.
    /// </summary>
    private bool _isInternetAvailable = true;
    public bool IsInternetAvailable
    {
        get => _isInternetAvailable;
        private set
        {
            // Raises PropertyChanged only on a real change, so repeated identical connectivity
            // events don't refresh bindings.
            if (_isInternetAvailable != value)
            {
                _isInternetAvailable = value;
                OnPropertyChanged(nameof(IsInternetAvailable));
            }
        }
    }

    // Notifica il cambio di stato al binding
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));

    /// <summary>
    /// -1 means no choice yet, 1 means physical SIM and 0 means eSIM. Only OnMessageFromWeb writes
    /// it, on the offer page, and the success and sim-check pages read it, so a choice stays in
    /// place until the next offer-page message.
    /// </summary>
    public int isPhysicalSIM { get; private set; } = -1;
    private readonly WebView2 _webView;
    private readonly IConnectivityService _connectivityService;

    /// <summary>
    /// Replaced on every ICCID read; the pool thread completes it and OnPageChanged awaits its
    /// Task.
    /// </summary>
    TaskCompletionSource<string> _iccidTcs;
    /// <summary>
    /// Replaced on every eject; completed by the pool thread with EjectCard's return value or with
    /// its exception.
    /// </summary>
    TaskCompletionSource<int> _ejectTcs;

    /// <summary>
    /// Read once from the DealerUrl app setting when the type is first used; it is the home page
    /// that every error path and every exitToHome message returns to.
    /// </summary>
    private static string offerUrl = ConfigurationManager.AppSettings["DealerUrl"];
    /// <summary>
    /// These URLs are matched as prefixes, case-insensitively, against the WebView's current
    /// Source.
    /// </summary>
    private static string iccdUrl = "https://shop.operator.example/process/fdo-iccid";
    private static string contactUrl = "https://shop.operator.example/process/contacts";
    private static string successUrl = "https://shop.operator.example/success";
    private static string simCheckUrl = "https://shop.operator.example/attiva/sim-check";
    private static string newIdentificazione = "https://operator.example/offerte/chiosco_identificazione1";
    private static string activeSimUrl = "https://attiva.operator.example";
    private static string contrattoUrl = "https://attiva.operator.example/?hash=";
    private static string customerUrl = "https://shop.operator.example/process/customer";

    private static string paymentMethodUrl = "https://shop.operator.example/process/payment-method";

    private LoadingWindow loadingWindow;
    private SimEjecting simEjectingWindow;
    private NoPhysicalSim noSimWindow;

    public MainViewModel(WebView2 webView, IConnectivityService connectivityService)
    {
        _webView = webView;
        _connectivityService = connectivityService;

        // Subscribes before copying the current value, so a change arriving in between still
        // reaches the handler.
        _connectivityService.ConnectivityChanged += ConnectivityService_ConnectivityChanged;
        IsInternetAvailable = _connectivityService.IsInternetAvailable;
    }

    /// <summary>
    /// The event may be raised off the UI thread; Dispatcher.Invoke runs the setter on the UI
    /// thread so bound controls update there, and the raiser waits until it has run.
    /// </summary>
    private void ConnectivityService_ConnectivityChanged(object sender, bool e)
    {
        // Aggiorna la UI sul thread UI
        Application.Current.Dispatcher.Invoke(() =>
        {
            IsInternetAvailable = e;
        });
    }

    /* Script injectati durante la navigazione della pagina web */
    public void OnPageLoaded()
    {
        // Source is null before the first navigation, hence the null-conditional.
        string url = _webView.Source?.ToString();

        // Uses Contains rather than StartsWith, so any URL that embeds the offer address also gets
        // the exit and SIM-type scripts.
        if (url != null && url.Contains(offerUrl))
        {
            InjectExitAppScript();

            InjectSelectedSimScript();
        }


    }
    /// <summary>
    /// Only the first matching prefix in the chain runs, and callers can't await this method
    /// because it returns at its first await.
    /// </summary>
    public async void OnPageChanged()
    {
        // Reads Source only after a 300 ms pause, so the URL tested is the one shown after that
        // delay rather than at the moment of the call.
        await Task.Delay(300);

        string url = _webView.Source?.ToString();

        if (url is not null)
        {
            if (url.StartsWith(iccdUrl, StringComparison.OrdinalIgnoreCase))
            {
                LoggerService.Info($"[MainWindow] Pagina ICCID rilevata");

                // After a successful read the loading window stays open; OnMessageFromWeb closes
                // it when the ICCID page posts any message.
                loadingWindow = new LoadingWindow(Application.Current.MainWindow);
                loadingWindow.Show();

                try
                {
                    LoggerService.Info("[MainWindow] Attende lettura ICCID...");

                    // Completes when the pool thread sets or faults _iccidTcs; a NoSimException
                    // raised during the read reaches the first catch, and anything else reaches
                    // the second.
                    string iccid = await LeggiIccidDaDispenserAsync();
                    ICCID = iccid;
                    LoggerService.Info($"[MainWindow] ICCID ({ICCID}) rilevato correttamente. Inserisce ICCD nella pagina web");

                    // Not awaited, so the try block ends before the script has run.
                    InjectICCIDandClickForward(iccid);
                }
                catch (NoSimException ex)
                {
                    LoggerService.Error(ex, $"[MainWindow] Nessuna SIM trovata: {ex.Message}");

                    loadingWindow.Close();
                    new NoPhysicalSim(Application.Current.MainWindow).ShowDialog();

                    // Both failure paths close the loading window, show a modal message, and only
                    // after the dialog closes send the WebView back to the offer page.
                    _webView.CoreWebView2.Navigate(offerUrl);
                }
                catch (Exception ex)
                {
                    LoggerService.Error(ex, $"[MainWindow] Errore durante la lettura dell'ICCID: {ex.Message}");

                    loadingWindow.Close();
                    new GenericErrorWindow(Application.Current.MainWindow).ShowDialog();

                    _webView.CoreWebView2.Navigate(offerUrl);
                }
                    
              
            }
            else if (url.StartsWith(contactUrl, StringComparison.OrdinalIgnoreCase))
            {
                await RimuoviTastoIndietro();
            }
            else if (url.StartsWith(successUrl, StringComparison.OrdinalIgnoreCase))
            {
                // For a physical SIM the card is dispensed first, then the same wait-and-inject
                // step the eSIM branch uses runs. If dispensing throws, that step is skipped and
                // only the dispenser error dialog appears.
                if (isPhysicalSIM == 1)
                {

                    simEjectingWindow = new SimEjecting(Application.Current.MainWindow);
                    simEjectingWindow.Owner = Application.Current.MainWindow;
                    simEjectingWindow.Show();

                    try
                    {
                        // Only an exception counts as failure here; the returned eject code is not
                        // compared against anything.
                        await DispenseSIMCard();
                        simEjectingWindow.Close();
                        SimReadyMessageBox readySim = new SimReadyMessageBox(Application.Current.MainWindow, $"Ritirare la SIM");
                        readySim.ShowDialog();

                        /* Utilizzo metodo legacy (similare a quello ICCD) di attesa e successiva
                         * iniezione logica per creare la pagina di successo nella WebView2 
                         * tramite l'id della richiesta generato. */
                        ShowWaitWindowAndThenInject();
                    }
                    catch (Exception ex)
                    {
                        LoggerService.Error(ex, $"[MainWindow] Errore durante l'emissione della SIM: {ex.Message}");

                        simEjectingWindow.Close();
                        DispenserErrorWindow error = new DispenserErrorWindow();
                        error.ShowDialog();
                    }
                }
                else if (isPhysicalSIM == 0)
                {
                    ShowWaitWindowAndThenInject();

                }
                else
                {
                    // isPhysicalSIM still at -1 means no offer-page message set a type.
                    LoggerService.Error($"[MainViewModel] Nessuna Tipologia di SIM risulta selezionata");

                    NoSimSelectedWindow noSim = new NoSimSelectedWindow(Application.Current.MainWindow);
                    noSim.ShowDialog();
                    _webView.CoreWebView2.Navigate(offerUrl);
                }
            }

            else if (url.StartsWith(customerUrl, StringComparison.OrdinalIgnoreCase))
            {
                // Whatever the page posts back afterwards is stored as codiceFiscale by
                // OnMessageFromWeb.
                InjectCodiceFiscaleScript();
            }

            else if (url.StartsWith(simCheckUrl, StringComparison.OrdinalIgnoreCase))
            {
                loadingWindow = new LoadingWindow(Application.Current.MainWindow);
                loadingWindow.Show();

                // A physical SIM sends the fiscal code plus the ICCID, and an eSIM sends only the
                // fiscal code. Both helpers catch and log their own errors, so execution always
                // reaches the Close below.
                if (isPhysicalSIM == 1)
                {
                    await InjectCFICCIDandClickForward2(codiceFiscale, ICCID);
                }
                else
                {
                    await InjectCF(codiceFiscale);
                }

                loadingWindow.Close();

            }


            /* Cambia il testo del pulsante consegna con 'Invia contratto tramite' */
            else if (url.StartsWith(paymentMethodUrl, StringComparison.OrdinalIgnoreCase))
            {
                ChangePaymentLabelButtonScript();
            }

            /* Intercetta la pagina di 'pagamento' e mostra se la SIM si è attivata con successo */
            else if (url.StartsWith("file:///C:/Users/developer/source/repos/Kiosk/CymeZa-Prod/CymeZa/TestPages/pagina_test_portabilita.html", StringComparison.OrdinalIgnoreCase))
            {
                ShowPortableSuccess();
            }

            /* Pagina di identificazione per SIM 'portabilità', nota anche come 'Modulo Unificato'.
               Non è la pagina 'callme' della vecchia nuova identificazione. */
            else if (url.StartsWith(newIdentificazione, StringComparison.OrdinalIgnoreCase))
            { 
                // Keeps the last five ICCID characters; for example, a 20-character ICCID yields
                // the characters at indexes 15 to 19. With no ICCID, as after an eSIM sale, an
                // empty string is passed.
                string lastIccidDigits = string.IsNullOrEmpty(ICCID) ? string.Empty : ICCID.Substring(ICCID.Length - 5);
                generateQrCode(codiceFiscale, lastIccidDigits);
            }
        }
    }

    /// <summary>
    /// Checks a page-side flag and injects the script only when the flag does not evaluate to true.
    /// ExecuteScriptAsync returns the result as JSON text such as true or false, hence the string
    /// test.
    /// </summary>
    private async void InjectExitAppScript()
    {
        const string jsOffers = "window.scriptInjected === true;";
        string resultKey = await _webView.ExecuteScriptAsync(jsOffers);

        if (resultKey != null && !resultKey.ToLower().Contains("true"))
        {
            await _webView.ExecuteScriptAsync(ScriptFactory.exitHotspotScript);
        }
    }

    /// <summary>
    /// Same flag-guarded pattern with its own flag name; OnMessageFromWeb then expects the offer
    /// page to post a message containing SIM_FISICA or ESIM.
    /// </summary>
    private async void InjectSelectedSimScript()
    {
        const string jsOffers = "window.SimScriptInjected === true;";
        string resultKey = await _webView.ExecuteScriptAsync(jsOffers);

        if (resultKey != null && !resultKey.ToLower().Contains("true"))
        {
            await _webView.ExecuteScriptAsync(ScriptFactory.simTypeSelected);
        }
    }

    private async void RemoveESIMLinkScript()
    {
        await _webView.ExecuteScriptAsync(ScriptFactory.RemoveESIMLinkScript);
    }

    private async void InjectCodiceFiscaleScript()
    {
        await _webView.ExecuteScriptAsync(ScriptFactory.leggiCodiceFiscale);
    }

    /// <summary>
    /// Async void, so callers cannot wait for the script to finish.
    /// </summary>
    private async void InjectICCIDandClickForward(string iccid)
    {
        await _webView.ExecuteScriptAsync(ScriptFactory.setICCDAndForward(iccid));
    }

    /// <summary>
    /// Logs only the last five characters of the fiscal code and ICCID. Any failure, including a
    /// value shorter than five characters that makes Substring throw, is logged and swallowed.
    /// </summary>
    private async void InjectCFICCIDandClickForward(string codiceFiscale, string iccid)
    {
        try
        {
            LoggerService.Info($"[ViewModel] Iniezione CF({codiceFiscale.ToUpper().Substring(codiceFiscale.Length - 5)}) e ICCID({iccid.Substring(iccid.Length - 5)}) nella pagina di attivazione");

            const string jsOffers = "window.CFscriptInjected === true;";
            string resultKey = await _webView.ExecuteScriptAsync(jsOffers);

            if (resultKey != null && !resultKey.ToLower().Contains("true"))
            {
                LoggerService.Info("[ViewModel] Lo script CF e ICCID non è stato iniettato, procedo.");
                await _webView.ExecuteScriptAsync(ScriptFactory.setCFICCIDandClickForward(codiceFiscale.ToUpper(), iccid.Substring(iccid.Length - 5)));
            }
            else
            {
                LoggerService.Info("[ViewModel] Lo script CF e ICCID è già stato iniettato, esco.");
                return;
            }
        }
        catch (Exception ex)
        {
            LoggerService.Error(ex, $"[ViewModel] Errore iniezione CF e ICCID: {ex.Message}");
        }

    }

    /// <summary>
    /// Unlike InjectCF, this injects without reading a page flag, so each visit to the sim-check
    /// page runs the script again; errors are logged and not rethrown.
    /// </summary>
    private async Task InjectCFICCIDandClickForward2(string codiceFiscale, string iccid)
    {
        try
        {
            LoggerService.Info($"[ViewModel] Iniezione CF({codiceFiscale.ToUpper().Substring(codiceFiscale.Length - 5)}) e ICCID({iccid.Substring(iccid.Length - 5)}) nella pagina di attivazione");

            LoggerService.Info("[ViewModel] Lo script CF e ICCID non è stato iniettato, procedo.");
            await _webView.ExecuteScriptAsync(ScriptFactory.setCFICCIDandClickForward2(codiceFiscale.ToUpper(), iccid.Substring(iccid.Length - 5)));
        }
        catch (Exception ex)
        {
            LoggerService.Error(ex, $"[ViewModel] Errore iniezione CF e ICCID: {ex.Message}");
        }

    }

    /// <summary>
    /// Returns a Task so OnPageChanged can keep the loading window open until the injection
    /// finishes. The flag check skips injection when the page already reports the script present.
    /// </summary>
    private async Task InjectCF(string codiceFiscale)
    {
        try
        {
            LoggerService.Info($"[ViewModel] Iniezione CF({codiceFiscale.ToUpper().Substring(codiceFiscale.Length - 5)}) nella pagina di attivazione");

            const string jsOffers = "window.OnlyCFscriptInjected === true;";
            string resultKey = await _webView.ExecuteScriptAsync(jsOffers);

            if (resultKey != null && !resultKey.ToLower().Contains("true"))
            {
                LoggerService.Info("[ViewModel] Lo script CF e ICCID non è stato iniettato, procedo.");
                await _webView.ExecuteScriptAsync(ScriptFactory.setCF2(codiceFiscale.ToUpper()));
            }
            else
            {
                LoggerService.Info("[ViewModel] Lo script CF e ICCID è già stato iniettato, esco.");
                return;
            }
        }
        catch (Exception ex)
        {
            LoggerService.Error(ex, $"[ViewModel] Errore iniezione CF e ICCID: {ex.Message}");
        }



    }

    /// <summary>
    /// Same flag-guarded injection, used on the payment-method page to relabel the delivery button.
    /// </summary>
    private async void ChangePaymentLabelButtonScript()
    {
        const string jsOffers = "window.ChangePaymentLabelScriptInjected === true;";
        string resultKey = await _webView.ExecuteScriptAsync(jsOffers);

        if (resultKey != null && !resultKey.ToLower().Contains("true"))
        {
            await _webView.ExecuteScriptAsync(ScriptFactory.ChangePaymentLabelScript);
        }
    }

    async Task RimuoviTastoIndietro()
    {
        await _webView.ExecuteScriptAsync(ScriptFactory.removeBackButton);
    }
    async Task ricreaPaginaSuccess()
    {
        ShowWaitWindowAndThenInject();
    }

    /* Invocato dalla WebView2 quando si ottengono gli stati desiderati dell'applicazione */
    public async void OnMessageFromWeb(string message)
    {
        // The URL at message time decides what a message means, since the same text is handled
        // differently on different pages.
        string url = _webView.Source?.ToString();

        try
        {
            if (!string.IsNullOrEmpty(url) && url.StartsWith(offerUrl, StringComparison.OrdinalIgnoreCase))
            {

                // SIM_FISICA is tested first, so a message containing both markers counts as
                // physical. Any other message on the offer page clears the choice, shows a dialog
                // and reloads the offer page.
                if (message.Contains("SIM_FISICA"))
                {
                    LoggerService.Info($"[MainViewModel] SIM Fisica selezionata: {message}");
                    isPhysicalSIM = 1;
                }
                else if (message.Contains("ESIM"))
                {
                    LoggerService.Info($"[MainViewModel] SIM Virtuale selezionata: {message}");

                    isPhysicalSIM = 0;
                }
                else
                {
                    LoggerService.Error($"[MainViewModel] Nessuna SIM selezionata: {message}");
                    isPhysicalSIM = -1;

                    new NoSimSelectedWindow(Application.Current.MainWindow).ShowDialog();
                    _webView.CoreWebView2.Navigate(offerUrl);
                }
            }

            // This chain is separate from the offer-page check; on the ICCID page any message
            // closes the loading window that OnPageChanged opened.
            if (!string.IsNullOrEmpty(url) && url.StartsWith(iccdUrl, StringComparison.OrdinalIgnoreCase))
            {
                // Chiudiamo la prima pagina html di caricamento
                loadingWindow.Owner = Application.Current.MainWindow;
                loadingWindow.Close();
            }
            else if (!string.IsNullOrEmpty(url) && url.StartsWith(contactUrl, StringComparison.OrdinalIgnoreCase) && message == "exitToHome")
            {
                // On the contact page only exitToHome is acted on; other messages fall through to
                // nothing.
                _webView.CoreWebView2.Navigate(offerUrl);
                return;
            }
            else if (!string.IsNullOrEmpty(url) && url.StartsWith(successUrl, StringComparison.OrdinalIgnoreCase))
            {
                // Unrecognized messages on the success page are ignored.
                switch (message)
                {
                    case "exitToHome":
                        _webView.CoreWebView2.Navigate(offerUrl);
                        break;

                    case "simCheck":
                        {
                            _webView.CoreWebView2.Navigate(newIdentificazione);
                        }
                        break;
                    default:
                        break;

                }

            }
            else if (!string.IsNullOrEmpty(url) && url.StartsWith(customerUrl, StringComparison.OrdinalIgnoreCase))
            {
                // Logs just the last five characters. A message shorter than five characters
                // throws here, is caught below, and leaves codiceFiscale unchanged.
                LoggerService.Info($"[MainWindow] Codice Fiscale ricevuto dalla pagina customer: {message.Substring(message.Length - 5)}");
                codiceFiscale = message;
            }
        }
        catch (Exception ex)
        {
            LoggerService.Error(ex, $"[MainWindow] Errore parsing messaggio WebView: {message}");
        }
    }

    /// <summary>
    /// Runs the blocking dispenser sequence on a pool thread and returns a Task the UI thread can
    /// await. The sequence starts the dispenser, moves the card to the reader and powers the chip,
    /// then sends three fixed commands. Only the third command's response is kept as the ICCID,
    /// after 9000 ms of fixed sleeps in total.
    /// </summary>
    Task<string> LeggiIccidDaDispenserAsync()
    {
        _iccidTcs = new TaskCompletionSource<string>();

        _ = Task.Run(() =>
        {
            string iccid = string.Empty;
            try
            {
                LoggerService.Info("[MainWindow] Lettura ICCID");

                SimDispenserService.Instance.startupDispenser();
                Thread.Sleep(1000);
                SimDispenserService.Instance.moveCartToICCID();
                Thread.Sleep(2000);
                SimDispenserService.Instance.iccPowerOn();

                Thread.Sleep(2000);

                SimDispenserService.Instance.executeCommand("A0A40000023F00", false);

                Thread.Sleep(2000);

                SimDispenserService.Instance.executeCommand("A0A40000022FE2", false);


                Thread.Sleep(2000);


                iccid = SimDispenserService.Instance.executeCommand("A0B000000A", true);

                _iccidTcs.SetResult(iccid);

            }
            catch (Exception ex)
            {
                // Dispenser exceptions fault the task instead of escaping on the pool thread, so
                // the awaiting caller sees them.
                _iccidTcs.SetException(ex);
                LoggerService.Error(ex, ex.Message);
            }
        });

        return _iccidTcs.Task;
    }

    /// <summary>
    /// Same bridging pattern for ejecting: connect, wait one second, eject, wait one more second,
    /// then complete with EjectCard's return value.
    /// </summary>
    Task<int> DispenseSIMCard()
    {
        _ejectTcs = new TaskCompletionSource<int>();

        _ = Task.Run(() =>
        {
            try
            {
                LoggerService.Info("[MainWindow] Emissione SIM Card");

                SimDispenserService.Instance.connect();
                LoggerService.Info("[MainWindow] Dispenser connesso, attendo 1 secondo...");

                Thread.Sleep(1000);
                LoggerService.Info("[MainWindow] Invoca funzione di emissione");
                int ejectResult = SimDispenserService.Instance.EjectCard();

                LoggerService.Info("[MainWindow] Sim Card Emessa");

                Thread.Sleep(1000);
                _ejectTcs.SetResult(ejectResult);
            }
            catch (Exception ex)
            {
                _ejectTcs.SetException(ex);
                LoggerService.Error(ex, ex.Message);
            }
        });

        return _ejectTcs.Task;
    }

    /// <summary>
    /// Reached only from the local test page branch in OnPageChanged.
    /// </summary>
    private async void ShowPortableSuccess()
    {
        await _webView.ExecuteScriptAsync(ScriptFactory.createSuccessfulPage);

    }

    /// <summary>
    /// ShowDialog blocks until the window closes, and Start is deferred to Loaded so it runs once
    /// the window is shown. Whatever the dialog returns, the success-page script is injected
    /// afterwards; only the true path checks first that CoreWebView2 exists.
    /// </summary>
    private async void ShowWaitWindowAndThenInject()
    {
        var waitWin = new WaitActivationWindow(Application.Current.MainWindow);

        // Gestisco quando la waitWin è pronta (Loaded) per far partire il download
        waitWin.Loaded += (_, __) =>
        {
            // Partono subito, dato che la finestra di attesa è già visibile
            waitWin.Start();
        };

        // Quando waitWin si chiude (o errore o auto-close), creo il success
        bool successWebView = waitWin.ShowDialog() ?? false;
        if (successWebView)
        {
            if (_webView?.CoreWebView2 != null)
            {
                await _webView.CoreWebView2.ExecuteScriptAsync(ScriptFactory.createSuccessfulPage);
            }
        }
        else
        {
            await _webView.ExecuteScriptAsync(ScriptFactory.createSuccessfulPage);
        }
    }

    /// <summary>
    /// The iccid argument carries only the trailing ICCID characters chosen in OnPageChanged; the
    /// offer URL is passed along to the generated script.
    /// </summary>
    private async void generateQrCode(string codiceFiscale, string iccid)
    {
        await _webView.ExecuteScriptAsync(ScriptFactory.generateQrCode(codiceFiscale, iccid, offerUrl));
    }
}
