/*
 * Gives the kiosk a stable identifier and derives the MQTT topic from it. SetKioskIdentifier reads
 * the id from kiosk.ini in a CymeZa folder under the user's roaming AppData; if the file or value
 * is absent it takes the MAC address of the first active non-loopback adapter and writes it back,
 * so later runs reuse it. The id then becomes the brokerTopic app setting in the executable's
 * configuration file, for example kiosk ABC123 gives wind/sensors/system/ABC123.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Configuration;
using CymeZa.Logging;

namespace CymeZa.Models
{
    public class KioskIdentifierService
    {
        private const string AppFolderName = "CymeZa";
        private const string IniFileName = "kiosk.ini";
        private const string IniKey = "KioskId";

        public static void SetKioskIdentifier()
        {
            var iniPath = GetIniFilePath();
            string kiosk = null;
            if (File.Exists(iniPath))
            {
                LoggerService.Info($"cartella ini trovata ({iniPath}), recupero KioskId");
                // Takes the first line starting with KioskId= and keeps the trimmed text between
                // the first and second '='; a file without that line leaves kiosk null.
                kiosk = File.ReadAllLines(iniPath)
                      .FirstOrDefault(l => l.StartsWith($"{IniKey}="))?
                      .Split('=')[1]
                      .Trim();
                LoggerService.Info($"KioskId recuperato: {kiosk}");
            }
            if (string.IsNullOrWhiteSpace(kiosk))
            {
                LoggerService.Info("KioskId non trovato nel file ini, creo un nuovo KioskId");
                kiosk = GetMacAddress();
                if (string.IsNullOrWhiteSpace(kiosk))
                    throw new InvalidOperationException("MAC address non trovato.");

                Directory.CreateDirectory(Path.GetDirectoryName(iniPath));
                // Overwrites the whole file with the single key line.
                File.WriteAllText(iniPath, $"{IniKey}={kiosk}");
            }
            SaveTopicToAppConfig($"wind/sensors/system/{kiosk}");
        }

        private static string GetMacAddress()
        {
            // Adapters are taken in the order the OS lists them; PhysicalAddress.ToString gives
            // bare hex digits without separators, and an empty address fails the whitespace check
            // in SetKioskIdentifier.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up &&
                              nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(nic => nic.GetPhysicalAddress().ToString())
                .FirstOrDefault();
        }

        private static string GetIniFilePath()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Path.Combine(appData, AppFolderName, IniFileName);
        }

        private static void SaveTopicToAppConfig(string topic)
        {
            LoggerService.Info($"Salvataggio topic MQTT in App.config: {topic}");
            var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (configFile.AppSettings.Settings["brokerTopic"] != null)
            {
                configFile.AppSettings.Settings["brokerTopic"].Value = topic;
            }
            else
            {
                configFile.AppSettings.Settings.Add("brokerTopic", topic);
            }
            configFile.Save(ConfigurationSaveMode.Modified);
            // Refreshing the section makes ConfigurationManager.AppSettings return the new topic
            // in this process without a restart.
            ConfigurationManager.RefreshSection("appSettings");
            LoggerService.Info("Topic MQTT salvato correttamente in App.config");
        }
    }
}
