/*
 * Static facade over Serilog's global logger: Init configures one file sink, and the one-line
 * wrappers forward each level to the static Log class; Close flushes pending events at shutdown.
 */
using System;
using Serilog;

namespace CymeZa.Logging
{
    public static class LoggerService
    {
        private static bool _isInitialized = false;

        public static void Init(string logPath)
        {
            // Later calls return here, so the first log path passed stays in force for the whole
            // process.
            if (_isInitialized) return;

            // Shared mode lets several processes write one file; files roll daily with seven kept,
            // and since rolling on size is off, a day's file stops growing at 1 GB and later
            // events that day are dropped.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.File(
                    logPath,
                    shared: true,
                    rollingInterval: RollingInterval.Day,
                    fileSizeLimitBytes: 1073741824L, // 1 GB
                    retainedFileCountLimit: 7,      // mantiene un buffer di file
                    rollOnFileSizeLimit: false,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}"
                )
                .CreateLogger();

            _isInitialized = true;
            LoggerService.Info("Logger inizializzato");
        }

        public static void Info(string message) => Log.Information(message);
        public static void Warn(string message) => Log.Warning(message);
        public static void Error(string message) => Log.Error(message);
        public static void Error(Exception ex, string message) => Log.Error(ex, message);
        public static void Fatal(string message) => Log.Fatal(message);
        public static void Fatal(Exception ex, string message) => Log.Fatal(ex, message);
        public static void Fatal(string message, bool IsTerminating) => Log.Fatal(message, IsTerminating);
        public static void Fatal(Exception ex, string message, bool IsTerminating) => Log.Fatal(ex, message, IsTerminating);
        public static void Debug(string message) => Log.Debug(message);
        public static void Close()
        {
            Log.CloseAndFlush();
        }
    }
}
