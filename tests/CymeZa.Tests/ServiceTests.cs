/*
 * Tests for the kiosk's services, one service per test. The logger, ConnectivityService and
 * KioskIdentifierService are checked against real local resources: a temp folder, a loopback
 * HttpListener and an unused port, and a config folder moved by environment variable. Message
 * classes are checked by parsing their ToString output as JSON, and ScriptFactory output is
 * checked by matching text inside the generated JavaScript. The tests share process-wide state:
 * the static logger, environment variables and ConfigurationManager.AppSettings.
 */
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.RegularExpressions;
using CymeZa.Logging;
using CymeZa.Models;
using CymeZa.Models.MQTT_Messages;
using CymeZa.scripts;
using Xunit;

namespace CymeZa.Tests;

public class ServiceTests
{
    private static string NewTempDir() => Directory.CreateTempSubdirectory("cymeza").FullName;

    /// <summary>
    /// Binding to port 0 lets the OS choose a free port, which is read back before the listener is
    /// stopped; the port is only known to be free at that moment.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void LoggerWritesEveryLevelToTheRollingFile()
    {
        string dir = NewTempDir();
        LoggerService.Init(Path.Combine(dir, "CymeZa-.log"));
        LoggerService.Debug("riga debug");
        LoggerService.Info("riga info");
        LoggerService.Warn("riga warn");
        LoggerService.Error("riga error");
        LoggerService.Fatal("riga fatal");
        LoggerService.Close();

        // The logger is given "CymeZa-.log" but writes a name that matches "CymeZa-*.log", so the
        // file is found by pattern; Single fails if more than one file appears.
        string log = File.ReadAllText(Directory.GetFiles(dir, "CymeZa-*.log").Single());
        foreach (var line in new[] { "[DBG] riga debug", "[INF] riga info", "[WRN] riga warn", "[ERR] riga error", "[FTL] riga fatal" })
            Assert.Contains(line, log);
    }

    [Fact]
    public async Task ConnectivityFollowsTheDealerUrl()
    {
        string url = $"http://127.0.0.1:{FreePort()}/";
        using var server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        // The listener answers a single request with 200 and then stops serving, which is enough
        // to trigger the first ConnectivityChanged event.
        _ = Task.Run(async () =>
        {
            var context = await server.GetContextAsync();
            context.Response.StatusCode = 200;
            context.Response.Close();
        });

        var online = new ConnectivityService(url);
        var changed = new TaskCompletionSource<bool>();
        // TrySetResult keeps only the first reported value, so later events do not throw.
        online.ConnectivityChanged += (_, available) => changed.TrySetResult(available);
        online.Start();
        // WaitAsync limits the wait to ten seconds and throws on timeout, which fails the test.
        Assert.True(await changed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.True(online.IsInternetAvailable);
        online.Stop();

        // A second FreePort has no listener, so requests to this URL are refused.
        var offline = new ConnectivityService($"http://127.0.0.1:{FreePort()}/");
        offline.Start();
        // No event is awaited here; the flag is read after one second.
        await Task.Delay(1000);
        Assert.False(offline.IsInternetAvailable);
        offline.Stop();
    }

    [Fact]
    public void KioskIdentifierSavesTheBrokerTopicFromKioskIni()
    {
        string appData = NewTempDir();
        // The service's config folder resolves under this temp folder, where the test expects
        // CymeZa/kiosk.ini.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
        string ini = Path.Combine(appData, "CymeZa", "kiosk.ini");

        // Primo avvio: il KioskId nasce dal MAC address
        KioskIdentifierService.SetKioskIdentifier();
        // The file holds "KioskId=<value>", and the value must be 12 uppercase hex digits, a MAC
        // address without separators.
        string macId = File.ReadAllText(ini).Split('=')[1];
        Assert.Matches("^[0-9A-F]{12}$", macId);
        Assert.Equal($"wind/sensors/system/{macId}", ConfigurationManager.AppSettings["brokerTopic"]);

        // Once kiosk.ini holds an id, the next call uses it instead of the MAC, and the topic
        // follows it.
        File.WriteAllText(ini, "KioskId=K042\n");
        KioskIdentifierService.SetKioskIdentifier();
        Assert.Equal("wind/sensors/system/K042", ConfigurationManager.AppSettings["brokerTopic"]);
    }

    [Fact]
    public void StatusMessagesSerialiseToCamelCaseJsonWithTheirDate()
    {
        var info = new InfoMessage("Kiosk avviato");
        var status = new DispenserStatusMessage(3, "Caricatore vuoto");

        var infoJson = JsonDocument.Parse(info.ToString()).RootElement;
        var statusJson = JsonDocument.Parse(status.ToString()).RootElement;

        Assert.Equal("Kiosk avviato", infoJson.GetProperty("text").GetString());
        // Equality requires the serialised date to keep the full precision of Date.
        Assert.Equal(info.Date, infoJson.GetProperty("date").GetDateTime());
        Assert.Equal(3, statusJson.GetProperty("code").GetInt32());
        Assert.Equal("Caricatore vuoto", statusJson.GetProperty("description").GetString());
        Assert.Equal(status.Date, statusJson.GetProperty("date").GetDateTime());
    }

    [Fact]
    public void ScriptValuesAreEscapedForJavaScript()
    {
        // The value holds an apostrophe and a backslash, the two characters that would break a
        // single-quoted JavaScript string.
        const string value = @"12'3\4";
        foreach (var script in new[] { ScriptFactory.setICCDAndForward(value), ScriptFactory.setCF2(value) })
        {
            Assert.Contains(@"'12\u00273\\4'", script);
            Assert.DoesNotContain(value, script);
        }

        string qr = ScriptFactory.generateQrCode("RSS MRA/80", "12345", "https://shop.operator.example/offers/PV'1");
        // The first two arguments are URL-encoded into a fixed sim-check link, for example a space
        // becomes %20 and "/" becomes %2F.
        Assert.Contains("'https://shop.sim-kiosk.example/attiva/sim-check?cf=RSS%20MRA%2F80&iccid=12345'", qr);
        Assert.Contains(@"'https://shop.operator.example/offers/PV\'1'", qr);
    }

    [Fact]
    public void ExitButtonCarriesTheClassItsClickHandlerSeeks()
    {
        foreach (var script in new[] { ScriptFactory.removeBackButton, ScriptFactory.removeBackButtonNew })
        {
            Assert.Contains("querySelector('button.sb-button-exit')", script);
            // Only the first button tag in the script is examined.
            string tag = Regex.Match(script, "<button[^>]*>").Value;
            // Attribute values may be double- or single-quoted; one of the two groups is always
            // empty, so concatenating them gives the value. A repeated attribute name makes
            // ToDictionary throw.
            var attributes = Regex.Matches(tag, @"([\w-]+)=(?:""([^""]*)""|'([^']*)')")
                .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value + m.Groups[3].Value);
            // GetValueOrDefault gives null when class is missing, so the failure shows as an
            // assertion instead of a KeyNotFoundException.
            Assert.Equal("sb-button-exit", attributes.GetValueOrDefault("class"));
            Assert.EndsWith("cursor: pointer;", attributes["style"].Trim());
        }
    }
}
