using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Tests.PosLoyalty;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosData
{
    [Collection("PosData")]
    public class AutomaticUpdateTests
    {
        private readonly PosDatabase database;

        public AutomaticUpdateTests(PosDatabase database)
        {
            this.database = database;
        }

        private static void Run(string tool, params string[] arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(tool, string.Join(" ", arguments.Select(a => "\"" + a + "\""))) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        [Fact]
        public void ANewerVersionInTheBackOfficesDataIsOfferedAtLogOnAndDallaNiaStartsWithTheTillsParameters()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory, root = Path.Combine(Path.GetTempPath(), "autoupdate-" + Guid.NewGuid().ToString("N"));
            // The till's folder for a version-only update (static item 4140): the new version's installer and DallaNia (005) in EPPokretac.
            string destination = Path.Combine(root, "pos"), starter = Path.Combine(destination, "EPPokretac");
            Directory.CreateDirectory(starter);
            foreach (string file in Directory.GetFiles(Path.Combine(dir, "../../../../005_DallaNia/bin/Debug")))
                File.Copy(file, Path.Combine(starter, Path.GetFileName(file)));
            string msi = Path.Combine(destination, "Install.msi");
            Run("msibuild", msi, "-s", "Albeno Pos", "Albeno", ";1033", "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}");
            Run("msibuild", msi, "-q", "CREATE TABLE `Property` (`Property` CHAR(72) NOT NULL, `Value` LONGCHAR NOT NULL PRIMARY KEY `Property`)");
            Run("msibuild", msi, "-q", "INSERT INTO `Property` (`Property`, `Value`) VALUES ('ProductVersion', '99.1.0')");

            // The back office (the setup's central server) sets a version-only update (2) for the till's org unit.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(dir, "SqlServerData.json")));
            seed["027_AlbenoPos"]["OrgJedinicaPodatak"]["rows"][0][3] = "2";
            string live = Path.Combine(root, "central.live.json");
            File.WriteAllText(live, seed.ToString());
            var central = new StandIns.SqlServer.SqlServer(1533, Path.Combine(dir, "SqlServerData.json"), Path.Combine(dir, "SqlServerProcedures.map"), live);
            string path = Environment.GetEnvironmentVariable("PATH"), bin = Path.GetFullPath(Path.Combine(dir, "../../../../stubs/Bin"));
            try
            {
                // DallaNia installs through msiexec: the stand-in of stubs/Bin.
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                var host = database.NewHost();
                host.StaticItems[StaticItemType.AutomaticUpdateDestinationFolder] = new StaticItem(StaticItemType.AutomaticUpdateDestinationFolder, StaticItemDataType.String, destination);
                // The setup as the till's start reads it (Program.Main): the central server 127.0.0.1,1533.
                IPosConfiguration configuration = new PosConfigurationManagerFactory().Create().Get();

                var shown = new System.Collections.Generic.List<string>();
                // The message's texts, as it paints them.
                Action<System.Windows.Forms.Form> read = f =>
                {
                    shown.Add(string.Join(" | ", new[] { "_Header", "_Message", "_Footer" }.Select(n => f.GetType().GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f))));
                    f.Close();
                };
                using (var cashier = new Cashier().Answer("Message", read).Answer("Message", read))
                {
                    // As the log-on (Master.passwordStart_EditsEnter) asks it: false, the installer has been started.
                    Assert.False(new EpAutomaticPosUpdate(host, configuration, 1).AutomaticUpdate(null));
                    Assert.Empty(cashier.Unexpected);
                }

                // The offer of the new version, then the word that it is being installed.
                Assert.Equal(2, shown.Count);
                Assert.All(shown, t => Assert.Contains("99.1.0", t));
                // DallaNia, started with the till's parameters, installs the till's folder's installer (stubs/Bin's msiexec keeps the
                // call) and logs its run beside itself; it ends when it has tried to restart the till.
                string log = Path.Combine(starter, "logDallaNia.log");
                for (int i = 0; i < 60 && !(File.Exists(log) && File.ReadAllText(log).Contains("DALLANIA se obara")); i++) Thread.Sleep(1000);
                Assert.Contains("Uspelo je abdejtovanje POS-a", File.ReadAllText(log));
                Assert.Contains("/i " + destination + "\\install.msi /passive", File.ReadAllText(Path.Combine(bin, "msiexec.log")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                central.Stop();
                Directory.Delete(root, true);
            }
        }
    }
}
