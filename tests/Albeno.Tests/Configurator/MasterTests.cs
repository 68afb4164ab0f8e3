using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Albeno.Pos.Configuration;
using Albeno.Pos.Configurator.Configurations;
using Albeno.Pos.Configurator.UI.Forms;
using Albeno.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.Configurator
{
    [CollectionDefinition("Configurator", DisableParallelization = true)]
    public class ConfiguratorCollection { }

    /// <summary>
    /// 023's setup program through its own form: Master is created, started beside the setup file of the test
    /// folder with the SQL Server stand-in on 127.0.0.1:1433 (the configurator's fixed "(local)" database), and its
    /// handlers are called. A timer answers each modal box it shows (Yes/OK; Cancel for the database choice) and
    /// records it as "Type|caption|text".
    /// </summary>
    [Collection("Configurator")]
    public class MasterTests : IDisposable
    {
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string SetupFile = Path.Combine(Dir, "Albeno.Pos.setup");
        // Master checks for the file at BaseDirectory + name; the runner's BaseDirectory has no closing separator.
        private static readonly string Probe = Dir + "Albeno.Pos.setup";
        private readonly string live = Path.Combine(Path.GetTempPath(), "sqlserver-023-" + Guid.NewGuid().ToString("N") + ".json");
        private readonly string sample = File.ReadAllText(SetupFile);
        private readonly StandIns.SqlServer.SqlServer sql;
        private readonly List<string> shown = new List<string>();
        private readonly System.Windows.Forms.Timer answering = new System.Windows.Forms.Timer { Interval = 100 };
        private Form master;

        public MasterTests()
        {
            Directory.SetCurrentDirectory(Dir);
            // Master reads its caption version from the entry assembly, which the runner's test domain lacks:
            // running an exe in this domain (the device stand-ins' host, which just prints its usage) gives it one.
            if (Assembly.GetEntryAssembly() == null)
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(StandIns.Devices.FiscalPrinter).Assembly.Location);
            sql = new StandIns.SqlServer.SqlServer(1433, Path.Combine(Dir, "SqlServerData.json"), Path.Combine(Dir, "SqlServerProcedures.map"), live);
            answering.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    string text = string.Join(" ", form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                        .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form)));
                    shown.Add(form.GetType().Name + "|" + form.Text + "|" + text);
                    form.DialogResult = form.GetType().Name == "DatabaseChoice" ? DialogResult.Cancel : DialogResult.Yes;
                }
            };
            answering.Start();
            if (Probe != SetupFile) File.Copy(SetupFile, Probe, true);
        }

        public void Dispose()
        {
            answering.Stop();
            if (master != null) master.Dispose();
            System.Data.SqlClient.SqlConnection.ClearAllPools();
            sql.Stop();
            File.Delete(live);
            File.WriteAllText(SetupFile, sample);
            if (Probe != SetupFile) File.Delete(Probe);
        }

        private bool Start(bool started = true, bool albeno = true)
        {
            var type = typeof(Albeno.Pos.Configurator.UI.Forms.Wait).Assembly.GetType("Albeno.Pos.Configurator.UI.Forms.Master");
            master = (Form)Activator.CreateInstance(type);
            bool result = (bool)type.GetMethod("Start").Invoke(master, new object[] { albeno });
            Assert.True(started == result, string.Join("\n", shown));
            if (result) master.Show();
            return result;
        }

        private T Control<T>(string name, Form form = null)
        {
            form = form ?? master;
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private void Click(string handler)
        {
            master.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(master, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void ChangedSectionIsSavedToTheSetupOnClose()
        {
            Start();
            Assert.Equal(1m, Control<NumericUpDown>("numericPtr").Value);
            Control<NumericUpDown>("numericPtr").Value = 7;
            master.Close();

            Assert.True(shown.Count == 1 && shown[0].Contains("Save Setup?"), string.Join("\n", shown));
            var root = XDocument.Load(SetupFile).Root;
            Assert.Equal("7", root.Attribute("ptr").Value);
            Assert.Equal("TMSRB", root.Element("fiscal").Attribute("ptr").Value);
        }

        [Fact]
        public void ASaveWithAnInvalidScoPortIsRefusedBeforeTheSetupIsWritten()
        {
            Start();
            Control<NumericUpDown>("numericPtr").Value = 7;
            Control<CheckBox>("checkSCO").Checked = true;
            Control<TextBox>("tbPortScoMain").Text = "70000";
            master.Close();

            Assert.Contains(shown, s => s.Contains("Invalid port configuration (SCO)"));
            Assert.True(master.Visible);
            Assert.Equal("1", XDocument.Load(SetupFile).Root.Attribute("ptr").Value);
        }

        [Fact]
        public void StartWithoutTheAlbenoSwitchLeavesThePrinterModelAndServerLogonLocked()
        {
            // Program passes true only for the first argument "/albeno".
            Start(albeno: false);

            Assert.False(Control<ComboBox>("comboPrinterModel").Enabled);
            Assert.False(Control<CheckBox>("checkServer").Enabled);
            Assert.False(Control<ComboBox>("comboServerLogon").Enabled);
        }

        [Fact]
        public void FiscalPrinterIsDetectedReportsXAndIsSetUp()
        {
            using (var printer = new StandIns.Devices.FiscalPrinter(Path.Combine(Dir, "COM1"), "DT000007"))
            {
                Start();
                // A model picked in the list gets a new printer setting on port 1 (COM1).
                Control<ComboBox>("comboPrinterModel").SelectedValue = "fp150";

                Click("buttonPrinter_Click");
                Assert.True(shown.Count == 0, string.Join("\n", shown));
                Assert.Equal("DT000007", Control<Label>("textPrinterDetected").Text);
                Assert.Contains("Fiscalized", Control<ListBox>("listPrinterFlags").Items.Cast<string>());
                Assert.Equal(new[] { "[1] = 20", "[2] = 10", "[3] = 0" }, Control<ListBox>("listPrinterTariffs").Items.Cast<string>().Select(t => t.Substring(0, t.IndexOfAny(new[] { '.', ',' }))));

                Click("buttonPrinterReportX_Click");
                Assert.Contains(shown, s => s.Contains("Create Report X?"));
                Assert.Equal(new[] { "X report" }, printer.Printed);

                // Full setup: Z report, the printer's PLU records deleted, the setup printout, then the local PLU reset.
                Click("buttonPrinterSetup_Click");
                Assert.Equal(new[] { "X report", "Z report 1", "PLU report" }, printer.Printed.Take(3));
                Assert.Contains("serial: DT000007", printer.Printed);
                Assert.Contains(shown, s => s.Contains("Local Database PLU Reset"));
                Assert.DoesNotContain(shown, s => s.Contains("Failed"));
            }
        }

        [Fact]
        public void SamplesSerialThermalPrinterIsAskedForItsModel()
        {
            using (var printer = new StandIns.Devices.EscPosPrinter(Path.Combine(Dir, "COM1")))
            {
                printer.Start();
                Start();

                Click("buttonPrinter_Click");

                Assert.True(shown.Count == 0, string.Join("\n", shown));
                Assert.Equal("BirchCPQ3", Control<Label>("lbThermalPrinterID").Text);
                Assert.Equal(new byte[] { 29, 73, 1 }, printer.Received);
            }
        }

        [Fact]
        public void SqlLoginIsTestedAgainstTheServerNamed()
        {
            Start();
            var server = Control<TextBox>("textServerInstanceName");

            server.Text = "127.0.0.1," + sql.Port;
            Click("buttonServerPoint_Click");
            server.Text = "127.0.0.1," + Ports.Free();
            Click("buttonServerPoint_Click");

            Assert.Equal(new[] { "Server Connection Ok", "Server Connection Failed" }, shown.Select(s => s.Split('|')[1]));
        }

        [Fact]
        public void AgentRequestGoesToTheSetupsAgentIpAndIsRefusedWithoutTheAgent()
        {
            Start();
            var agent = new TcpListener(IPAddress.Loopback, 5151);
            agent.Start();
            var request = new byte[2];
            var answered = new Thread(() =>
            {
                using (var client = agent.AcceptTcpClient())
                {
                    client.GetStream().Read(request, 0, 2);
                    client.GetStream().Write(new byte[] { request[0], 0 }, 0, 2);
                }
            });
            answered.Start();
            Click("buttonAgent3_Click");
            answered.Join(5000);
            agent.Stop();
            Assert.Equal(new byte[] { 3, 1 }, request);
            Assert.DoesNotContain(shown, s => s.Contains("Request Task Message"));

            Click("buttonAgent3_Click");
            Assert.Contains(shown, s => s.Contains("Request Task Message") && s.Contains("Not Connected"));
        }

        [Fact]
        public void VpfrSettingsShowTheStoredValuesAndSaveTheChangedOnesInTheTillsSystemConfiguration()
        {
            Start();
            // The settings open behind the service code, which AuthorizationLogin refuses whatever is typed: as the
            // additional-configuration button's Configure opens them once a code holds, on Master's store of the till's settings.
            var store = Control<ISystemConfigurationManager>("posSystemConfigurationManager");
            store.SetString(AdditionalConfigurationTags.TAG_VPFR_PAK, "PAK-1");
            store.SetString(AdditionalConfigurationTags.TAG_VPFR_SERIAL, "SER-1");
            store.SetInt32(AdditionalConfigurationTags.TAG_VPFR_TIMEOUT, 30);
            using (var esir = new AdditionalConfigEsir(new AdditionalConfigEsirManager(store)))
            {
                esir.Show(master);
                Assert.Equal("PAK-1", Control<TextBox>("textVpfrPAK", esir).Text);
                Assert.Equal("SER-1", Control<TextBox>("textVpfrSerial", esir).Text);
                Assert.Equal(30m, Control<NumericUpDown>("numericVpfrTimeout", esir).Value);
                Assert.Equal("SYVEREL", Control<ComboBox>("cbSDCTypeDefault", esir).Text);

                Control<TextBox>("textVpfrPAK", esir).Text = "PAK-2";
                Control<TextBox>("textVpfrProxy", esir).Text = "127.0.0.1:3128";
                Control<NumericUpDown>("numericVpfrTimeout", esir).Value = 45;
                Control<ComboBox>("cbSDCTypeDefault", esir).Text = "VSDC";
                esir.GetType().GetMethod("buttonApply_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(esir, new object[] { null, EventArgs.Empty });
                Assert.True(shown.Count == 1 && shown[0].Contains("Save Setup?"), string.Join("\n", shown));
                Assert.False(esir.Visible);
            }

            var saved = ((JArray)JObject.Parse(File.ReadAllText(live))["pos_SistemskaKonfiguracija"]["rows"])
                .Where(row => (int)row[0] == (int)ConfigurationDomainType.Pos).ToDictionary(row => (string)row[1], row => (string)row[2]);
            Assert.Equal("PAK-2", saved["e.Pak"]);
            Assert.Equal("SER-1", saved["e.Serial"]);
            Assert.Equal("127.0.0.1:3128", saved["e.Proxy"]);
            Assert.Equal("45", saved["e.VpfrTimeOut"]);
            Assert.Equal("VSDC", saved["e.SDCTypeDefault"]);
        }

        [Fact]
        public void StartWithoutSetupReachesNoSetupAndTheDatabaseChoice()
        {
            File.Delete(SetupFile);
            File.Delete(Probe);

            Start(false);

            Assert.StartsWith("MessageBoxForm|Warning|", shown[0]);
            Assert.Contains("No Setup", shown[0]);
            Assert.StartsWith("DatabaseChoice|", shown[1]);
        }

        [Fact]
        public void WindowsServiceCheckGivesUpOnAServiceThatNeverAnswers()
        {
            var service = new TcpListener(IPAddress.Loopback, 0);
            service.Start();
            bool? status = null;
            var check = new Thread(() => status = Albeno.Pos.Configurator.Services.PrinterServer.TaskV3Item("127.0.0.1", ((IPEndPoint)service.LocalEndpoint).Port));
            check.Start();
            using (service.AcceptTcpClient())
                Assert.True(check.Join(15000), "TaskV3Item still waits for the answer");
            service.Stop();
            Assert.False(status);
        }
    }
}
