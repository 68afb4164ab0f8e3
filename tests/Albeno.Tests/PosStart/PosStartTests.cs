using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosData;
using StandIns.Devices;
using StandIns.Services;
using Xunit;
using Message = Albeno.Pos.UI.Forms.Message;
using Timer = System.Windows.Forms.Timer;

namespace Albeno.Tests.PosStart
{
    /// <summary>
    /// The till's start as Program.Main runs it: Master made from the demo setup beside the tests (till 1, TMSRB
    /// through the fiscal service on 127.0.0.1:8088, central server 127.0.0.1,1533, reader on COM2, printer on COM1),
    /// with those stand-ins on the addresses the setup names and the local SQL stand-in of the PosData collection.
    /// </summary>
    [Collection("PosData")]
    public class PosStartTests
    {
        readonly PosDatabase database;

        public PosStartTests(PosDatabase database)
        {
            this.database = database;
        }

        private static string Field(Form form, string name)
        {
            return (string)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>These steps with the stand-ins on the addresses the demo setup names: the central SQL stand-in, the fiscal
        /// service, the slip printer on COM1 and the bar-code reader on COM2.</summary>
        private static void WithStandIns(Action steps)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string live = Path.Combine(Path.GetTempPath(), "posstart-" + Guid.NewGuid().ToString("N") + ".json");
            var central = new StandIns.SqlServer.SqlServer(1533, Path.Combine(dir, "SqlServerData.json"), Path.Combine(dir, "SqlServerProcedures.map"), live);
            try
            {
                using (var service = new FiscalServiceSrb(8088))
                using (var printer = new EscPosPrinter(Path.Combine(Directory.GetCurrentDirectory(), "COM1")))
                using (var reader = new BarcodeReader(Path.Combine(Directory.GetCurrentDirectory(), "COM2")))
                {
                    printer.Start();
                    reader.Start();
                    steps();
                }
            }
            finally
            {
                System.Data.SqlClient.SqlConnection.ClearAllPools();
                central.Stop();
                File.Delete(live);
            }
        }

        [Fact]
        public void StartRunsToTheLicenceCheckAndStopsThere()
        {
            WithStandIns(() =>
            {
                // ESIR_API initialises once a process and the PosData collection's Esir fixture has done so: the till starts in a domain of its own.
                AppDomain domain = AppDomain.CreateDomain("till", null, AppDomain.CurrentDomain.SetupInformation);
                var till = (Till)domain.CreateInstanceAndUnwrap(typeof(Till).Assembly.FullName, typeof(Till).FullName);
                Assert.False(till.Start());

                // Before the licence: the company's language set the strings, the setup wrote the version,
                // the demo's printer type made TmSrb, initialised at the fiscal service with the demo PIN.
                Assert.Equal(till.Licence, till.Messages.Last());
                Assert.Equal(typeof(TmSrb).FullName, till.Fiscal);
                Assert.Contains("pos.version", database.Tables());
            });
        }

        [Fact]
        public void AWrongPinEndsTheTillsProcess()
        {
            WithStandIns(() =>
            {
                // The start ends the process after a wrong PIN (Environment.Exit), so it runs in a process of its own (Mono's C# shell
                // running this test's Till in a domain based here): it ends within seconds, without Start returning (which would print).
                string code = $"var d = AppDomain.CreateDomain(\\\"till\\\", null, new AppDomainSetup {{ ApplicationBase = \\\"{AppDomain.CurrentDomain.BaseDirectory}\\\" }}); "
                    + $"((Albeno.Tests.PosStart.PosStartTests.Till)d.CreateInstanceAndUnwrap(\\\"Albeno.Tests\\\", \\\"{typeof(Till).FullName}\\\")).Start(\\\"9999\\\");";
                var info = new ProcessStartInfo("csharp", $"-r:{typeof(Till).Assembly.Location} -e \"{code}\"") { UseShellExecute = false, RedirectStandardOutput = true };
                using (Process process = Process.Start(info))
                {
                    bool ended = process.WaitForExit(30000);
                    if (!ended) process.Kill();
                    Assert.True(ended, "the till still runs 30 s after the wrong PIN");
                    Assert.Equal(0, process.ExitCode);
                    Assert.Equal("", process.StandardOutput.ReadToEnd());
                }
            });
        }

        /// <summary>Program.Main's start of the till, in the domain the test makes for it.</summary>
        public sealed class Till : MarshalByRefObject
        {
            public string[] Messages;
            public string Licence;
            public string Fiscal;

            public bool Start(string pin = "1234")
            {
                var messages = new List<string>();
                // The start's modal windows, answered as the cashier does: the demo PIN, and each message clicked away.
                var timer = new Timer { Interval = 300 };
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form is Message)
                        {
                            messages.Add(Field(form, "_Message") + "|" + Field(form, "_Footer"));
                            form.Close();
                        }
                        else if (form is InputPin && form.Visible)
                        {
                            foreach (char digit in pin)
                                form.GetType().GetMethod("OnDigit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { digit });
                            form.GetType().GetMethod("Authenticate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                        }
                    }
                };
                timer.Start();
                var master = new Master(new PosConfigurationManagerFactory().Create().Get());
                bool started = master.Start();
                timer.Dispose();
                Messages = messages.ToArray();
                Licence = Strings.List[206] + "|" + Strings.List[207] + ":0";
                Fiscal = master.Fiscal.GetType().FullName;
                master.Dispose();
                return started;
            }
        }
    }
}
