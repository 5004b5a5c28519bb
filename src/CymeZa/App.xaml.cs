using System.Configuration;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;
using CymeZa.Logging;
using CymeZa.Models;
using CymeZa.Views;

namespace CymeZa
{
    public partial class App : Application
    {
        /// <summary>
        /// Startup is async void so the dispenser startup can be awaited without blocking the UI
        /// thread. A dispenser failure is only logged, and the window still opens.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            try
            {
                base.OnStartup(e);

                // The logger is set up before the handlers are registered, so every later message
                // and handler has a sink.
                LoggerService.Init(ConfigurationManager.AppSettings["LogPath"]);

                // Gestisce eccezioni sul thread UI (WPF dispatcher)
                this.DispatcherUnhandledException += App_DispatcherUnhandledException;

                // Gestisce eccezioni sul thread principale non WPF (es. Windows message loop)
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                // (Opzionale) Gestione di Task.Wait non osservati nel background
                System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

                LoggerService.Info("******************************************************************************************");
                LoggerService.Info("[App] Applicazione avviata");

                try
                {
                    // startupDispenser blocks for at least 2 seconds and does serial I/O, so it
                    // runs on a pool thread. Its exceptions, including a missing COM port, come
                    // back here through await.
                    await Task.Run(() => SimDispenserService.Instance.startupDispenser());
                }
                catch (Exception ex)
                {
                    LoggerService.Error(ex, "[App] Errore in fase di avvio del dispenser: " + ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The close is logged and LoggerService.Close is called last, because nothing can be
            // logged after Close.
            base.OnExit(e);
            LoggerService.Fatal("[App] Applicazione chiusa");
            LoggerService.Fatal("Applicazione in chiusura (Exit {" + e.ApplicationExitCode.ToString() + "})");
            LoggerService.Info("******************************************************************************************");
            LoggerService.Close();
        }

        /// <summary>
        /// Gestisce le eccezioni non gestite del thread UI (WPF dispatcher).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Exit(1) sits in finally so the process still terminates if logging or closing the
            // logger throws.
            try
            {
                LoggerService.Fatal(e.Exception, "DispatcherUnhandledException (UI thread) - l'app verrà chiusa");

                LoggerService.Close();
            }
            finally
            {
                // Previene il crash standard
                e.Handled = true;
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Gestisce le eccezioni non gestite del thread principale non WPF (es. Windows message loop).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The event can carry a non-Exception object, so both cases are logged before the
            // flush.
            try
            {
                if (e.ExceptionObject is Exception ex)
                {
                    LoggerService.Fatal(ex, "UnhandledException (AppDomain) - IsTerminating={IsTerminating}", e.IsTerminating);
                }
                else
                {
                    LoggerService.Fatal("UnhandledException (AppDomain) - oggetto non Exception. IsTerminating={IsTerminating}", e.IsTerminating);
                }

                // Assicurati che i log siano scritti su disco prima della terminazione
                Serilog.Log.CloseAndFlush();
            }
            finally
            {
                // Exit is skipped when the runtime is already shutting down.
                if (!Environment.HasShutdownStarted)
                {
                    Environment.Exit(1);
                }

            }
        }

        /// <summary>
        /// Gestisce le eccezioni non osservate provenienti da Task asincroni.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            // The scheduler raises this when a faulted task is collected without anyone observing
            // its exception. It is marked observed, then the process exits with code 1 anyway.
            try
            {
                LoggerService.Fatal(e.Exception, "UnobservedTaskException - l'app verrà chiusa");

                LoggerService.Close();
            }
            finally
            {
                e.SetObserved();
                Environment.Exit(1);
            }
        }
    }
}
