using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Albeno.Pos.Hosts;
using Newtonsoft.Json.Linq;
using StandIns.Devices;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The till's main window behind its licence check (see <see cref="Window"/>), with the demo setup's stand-ins on the
    /// addresses it names: the local SQL stand-in on 1433, the central one on 1533, the fiscal service on 8088 (PIN 1234),
    /// the slip printer on COM1 and the bar-code reader on COM2 in the working folder. ESIR initialises once a process, so
    /// the till runs in an application domain of its own, one for the collection; a test that ends it (End) or wants the
    /// other mode gets a new one. Usage: <c>Window till = fixture.LogOn();</c> then <c>till.Type("101\n")</c>,
    /// <c>till.Press("buttonPrice_Clicked")</c>, <c>till.Answer("Message", "Close")</c>, <c>till.Read("receiptsMaster.Receipt.Total")</c>,
    /// <c>fixture.Reader.Send(code)</c>, <c>fixture.Printer.Text</c>, <c>fixture.Rows("pos_DnevniRacunZaglavlje")</c>.
    /// </summary>
    public sealed class TillFixture : IDisposable
    {
        readonly string live = Path.Combine(Path.GetTempPath(), "postill-" + Guid.NewGuid().ToString("N") + ".json");
        readonly string centralLive = Path.Combine(Path.GetTempPath(), "postill-central-" + Guid.NewGuid().ToString("N") + ".json");
        public StandIns.SqlServer.SqlServer Sql, Central;
        public readonly FiscalServiceSrb Fiscal;
        public readonly EscPosPrinter Printer;
        public readonly BarcodeReader Reader;
        AppDomain domain;
        Window window;
        bool touch;
        string setup;

        public TillFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory, data = Path.Combine(dir, "SqlServerData.json"), map = Path.Combine(dir, "SqlServerProcedures.map");
            // Another test run on this machine may hold the port for a while: wait for it.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    Sql = new StandIns.SqlServer.SqlServer(1433, data, map, live);
                    break;
                }
                catch (SocketException) when (attempt < 120)
                {
                    Thread.Sleep(1000);
                }
            }
            Central = new StandIns.SqlServer.SqlServer(1533, data, map, centralLive);
            Fiscal = new FiscalServiceSrb(8088);
            Printer = new EscPosPrinter(Path.Combine(Directory.GetCurrentDirectory(), "COM1"));
            Printer.Start();
            Reader = new BarcodeReader(Path.Combine(Directory.GetCurrentDirectory(), "COM2"));
            Reader.Start();
        }

        /// <summary>The till's window, in keyboard mode (the demo setup) or touch mode; setup names a variant of the demo
        /// setup beside it (Albeno.Pos.SETUP.setup: Sco, Kpos, Wpos).</summary>
        public Window Till(bool touch = false, string setup = null)
        {
            if (window != null && !window.Ended && this.touch == touch && this.setup == setup) return window;
            Close();
            this.touch = touch;
            this.setup = setup;
            domain = AppDomain.CreateDomain("till", null, AppDomain.CurrentDomain.SetupInformation);
            window = (Window)domain.CreateInstanceAndUnwrap(typeof(Window).Assembly.FullName, typeof(Window).FullName);
            window.Start(touch, setup);
            return window;
        }

        /// <summary>The till with a clerk logged on (password typed and Enter, as the cashier does), unless one already is.</summary>
        public Window LogOn(bool touch = false, string password = "1111", string setup = null)
        {
            Window till = Till(touch, setup);
            if (till.Read("Ptr") == "0")
            {
                till.Type(password + "\n");
                Assert.Equal("1", till.Read("Ptr"));
            }
            return till;
        }

        /// <summary>The till with nobody logged on: a clerk logged on logs off (Master.buttonLogoff_Clicked).</summary>
        public Window LogOff(bool touch = false, string setup = null)
        {
            Window till = Till(touch, setup);
            if (till.Read("Ptr") != "0")
            {
                till.Answer("Permit", "buttonOk_Clicked");
                till.Press("buttonLogoff_Clicked");
                Assert.Equal("0", till.Read("Ptr"));
            }
            return till;
        }

        /// <summary>A test's steps run in the till's domain (<see cref="Window.Run"/>) on a till logged on afresh with the sector's
        /// settings as the back office sets them in the local stand-in: its static items; "{port}" in a value is a free port, which
        /// the steps get for their service. After the steps the till ends, the settings are as they were and the receipt left open is dropped (the
        /// recovery log, pos_RacunLog, as it was).</summary>
        internal object Run(Func<Window, int, object> steps, params (StaticItemType type, StaticItemDataType dataType, string value)[] items) => Run(steps, false, null, items);

        /// <summary>As above, on a till in touch mode (the buttons beside the keypads shown) when touch is set, of this setup variant
        /// (<see cref="Till"/>) when one is named.</summary>
        internal object Run(Func<Window, int, object> steps, bool touch, string setup, params (StaticItemType type, StaticItemDataType dataType, string value)[] items)
        {
            string[] kept = { "pos_StaticneStavke", "pos_KasaPodaci", "pos_RacunLog" };
            JToken[] saved = null;
            int port = Albeno.Tests.Support.Ports.Free();
            ChangeData(false, tables =>
            {
                saved = kept.Select(t => Table(tables, t).DeepClone()).ToArray();
                var rows = (JArray)Table(tables, "pos_StaticneStavke")["rows"];
                foreach (var item in items)
                {
                    var row = rows.FirstOrDefault(r => (int)r[0] == (int)item.type);
                    if (row == null) rows.Add(row = new JArray((int)item.type, 0, ""));
                    row[1] = (int)item.dataType;
                    row[2] = item.value.Replace("{port}", port.ToString());
                }
            });
            try
            {
                return LogOn(touch, setup: setup).Run(steps, port);
            }
            finally
            {
                ChangeData(false, tables =>
                {
                    for (int i = 0; i < kept.Length; i++) Table(tables, kept[i]).Replace(saved[i]);
                });
            }
        }

        internal static JToken Table(JObject tables, string name) => tables.Descendants().OfType<JProperty>().First(p => p.Name == name).Value;

        /// <summary>The back office's setting of the loyalty customer's sign-in for the till (pos_KasaPodaci.DaLiSeKoristiLoyaltyPrijavaKupca).</summary>
        internal static void LoyaltySignIn(JObject tables, bool used)
        {
            JToken till = Table(tables, "pos_KasaPodaci");
            int column = till["columns"].Select(c => ((string)c).Split(' ')[0]).ToList().IndexOf("DaLiSeKoristiLoyaltyPrijavaKupca");
            foreach (JToken row in till["rows"])
                if (row is JObject) row["DaLiSeKoristiLoyaltyPrijavaKupca"] = used; else row[column] = used;
        }

        /// <summary>The data of the local (or the central) stand-in changed, with the till ended: the stand-in starts again on what
        /// its live file holds, changed, and the next till reads it.</summary>
        public void ChangeData(bool central, Action<JObject> change)
        {
            if (window != null && !window.Ended) window.Close();
            string dir = AppDomain.CurrentDomain.BaseDirectory, data = Path.Combine(dir, "SqlServerData.json"), file = central ? centralLive : live;
            (central ? Central : Sql).Stop();
            SqlConnection.ClearAllPools();
            var tables = JObject.Parse(File.ReadAllText(File.Exists(file) ? file : data));
            change(tables);
            File.WriteAllText(file, tables.ToString());
            var server = new StandIns.SqlServer.SqlServer(central ? 1533 : 1433, data, Path.Combine(dir, "SqlServerProcedures.map"), file);
            if (central) Central = server; else Sql = server;
        }

        /// <summary>Nothing came that the test did not expect (the window's Unexpected or Thrown).</summary>
        public static void Quiet(string[] list)
        {
            Assert.True(list.Length == 0, string.Join("\n", list));
        }

        /// <summary>Cash touched on the touch screen, Alt+X on the keyboard (keyboard mode hides the button).</summary>
        public static void Cash(Window till)
        {
            if (till.Read("buttonCash.Visible") == "True") till.Press("buttonCash_Clicked"); else till.Type("^X");
        }

        /// <summary>Other (the additional buttons) touched on the touch screen, Alt+O on the keyboard.</summary>
        public static void Other(Window till)
        {
            if (till.Read("buttonAdditional.Visible") == "True") till.Press("buttonAdditional_Clicked"); else till.Type("^O");
        }

        /// <summary>The receipt paid in cash with this amount typed (Cash, the amount, Enter twice) and shown empty again: its
        /// header as saved.</summary>
        public JArray PayCash(Window till, string amount)
        {
            Cash(till);
            // Enter shows the change, a second Enter closes the receipt.
            till.Type(amount + "\n\n");
            Quiet(till.Unexpected());
            Quiet(till.Thrown());
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
            return (JArray)Rows("pos_DnevniRacunZaglavlje").Last();
        }

        /// <summary>A report from the log-on page (Alt+R, 1111's password for the right, the report, confirmed).</summary>
        public static void PrintReport(Window till, string report)
        {
            till.Answer("Rights", "=1111", "OnEnter");
            till.Answer("Reports", report, "buttonEnd_Clicked");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Type("^R");
            Quiet(till.Unexpected());
            Quiet(till.Thrown());
        }

        /// <summary>A report from the log-on page (<see cref="PrintReport"/>) on the slip printer: its TOTAL line.</summary>
        public decimal Report(Window till, string report)
        {
            int printed = Printer.Text.Length;
            PrintReport(till, report);
            Assert.True(Until(() => Printer.Text.Substring(printed).Contains("TOTAL:")));
            string total = Printer.Text.Substring(printed).Split('\n').Single(l => l.StartsWith("TOTAL:")).Substring(6).Trim();
            return decimal.Parse(total, new System.Globalization.CultureInfo("sr-Latn-RS"));
        }

        /// <summary>A report (<see cref="Report"/>) whose payments add up to its TOTAL: its payment lines ("Gotovina: 65,00").</summary>
        public string[] ReportPayments(Window till, string report)
        {
            int printed = Printer.Text.Length;
            decimal total = Report(till, report);
            var payments = Printer.Text.Substring(printed).Split('\n').SkipWhile(l => !l.Contains("VRSTE PLACANJA")).Skip(2).TakeWhile(l => !l.StartsWith("=")).ToArray();
            Assert.Equal(total, payments.Sum(Amount));
            return payments;
        }

        /// <summary>The amount of a printed line ("Gotovina: 65,00").</summary>
        static decimal Amount(string line) => decimal.Parse(line.Substring(line.IndexOf(':') + 1), new System.Globalization.CultureInfo("sr-Latn-RS"));

        /// <summary>The receipt the fiscal service signed last (esir_Zurnal), whose payments add up to its total: its payment
        /// lines ("Готовина: 65,00").</summary>
        public string[] SignedPayments()
        {
            var lines = ((string)Rows("esir_Zurnal").Last()[6]).Split(new[] { "\r\n" }, StringSplitOptions.None).SkipWhile(l => !l.StartsWith("Укупан износ:"));
            var payments = lines.Skip(1).TakeWhile(l => !l.StartsWith("=")).ToArray();
            Assert.Equal(Amount(lines.First()), payments.Sum(Amount));
            return payments.Select(l => System.Text.RegularExpressions.Regex.Replace(l, " +", " ")).ToArray();
        }

        /// <summary>A table of the local (or the central) SQL stand-in as it last wrote it.</summary>
        public JArray Rows(string table, bool central = false)
        {
            return (JArray)JObject.Parse(File.ReadAllText(central ? centralLive : live))[table]["rows"];
        }

        /// <summary>A table of the central SQL stand-in (the back office) as it last wrote it.</summary>
        public JArray CentralRows(string table)
        {
            return (JArray)JObject.Parse(File.ReadAllText(centralLive))[table]["rows"];
        }

        /// <summary>Waits (up to the seconds given, 20 s unless said) until the condition holds, letting the window work meanwhile.</summary>
        public bool Until(Func<bool> condition, int seconds = 20)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
            {
                try
                {
                    if (window != null && !window.Ended) window.Settle();
                }
                catch (System.Exception)
                {
                    // The window closed meanwhile.
                }
                if (condition()) return true;
            }
            return false;
        }

        void Close()
        {
            if (domain == null) return;
            try
            {
                window.Close();
                AppDomain.Unload(domain);
            }
            catch (CannotUnloadAppDomainException)
            {
                // A device thread still in a native read keeps the old domain; the next one starts anyway.
            }
            domain = null;
            window = null;
        }

        public void Dispose()
        {
            Reader.Dispose();
            Printer.Dispose();
            Close();
            Fiscal.Dispose();
            SqlConnection.ClearAllPools();
            Sql.Stop();
            Central.Stop();
            File.Delete(live);
            File.Delete(centralLive);
        }
    }

    [CollectionDefinition("PosTill", DisableParallelization = true)]
    public class PosTillCollection : ICollectionFixture<TillFixture>
    {
    }
}
