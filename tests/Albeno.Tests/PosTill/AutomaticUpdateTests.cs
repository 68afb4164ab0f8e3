using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>The automatic update the log-on asks for (Master.passwordStart_EditsEnter, Hosts/AutomaticUpdate.cs).</summary>
    [Collection("PosTill")]
    public class AutomaticUpdateTests
    {
        readonly TillFixture fixture;

        public AutomaticUpdateTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        static void Run(string tool, params string[] arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(tool, string.Join(" ", arguments.Select(a => "\"" + a + "\""))) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        /// <summary>A value of the row whose column keyColumn holds key, in a table of the stand-in's data (its seed or its live file).</summary>
        static Action<JObject> Set(string table, int keyColumn, int key, int column, string value) =>
            tables => TillFixture.Table(tables, table)["rows"].First(r => (int)r[keyColumn] == key)[column] = value;

        [Fact]
        public void ANewerVersionIsOfferedAtLogOnAndDallaNiaStartsWithTheTillsParameters()
        {
            // The till's update folder (static item 4140): the new version's installer and DallaNia (005) in EPPokretac.
            string dir = AppDomain.CurrentDomain.BaseDirectory, folder = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N")), starter = Path.Combine(folder, "EPPokretac");
            string bin = Path.GetFullPath(Path.Combine(dir, "../../../../stubs/Bin")), path = Environment.GetEnvironmentVariable("PATH");
            Directory.CreateDirectory(starter);
            foreach (string file in Directory.GetFiles(Path.Combine(dir, "../../../../005_DallaNia/bin/Debug")))
                File.Copy(file, Path.Combine(starter, Path.GetFileName(file)), true);
            string msi = Path.Combine(folder, "Install.msi");
            Run("msibuild", msi, "-s", "Albeno Pos", "Albeno", ";1033", "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}");
            Run("msibuild", msi, "-q", "CREATE TABLE `Property` (`Property` CHAR(72) NOT NULL, `Value` LONGCHAR NOT NULL PRIMARY KEY `Property`)");
            Run("msibuild", msi, "-q", "INSERT INTO `Property` (`Property`, `Value`) VALUES ('ProductVersion', '99.1.0')");
            try
            {
                // DallaNia installs through msiexec: stubs/Bin's stand-in.
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                // The back office sets a version-only update (2) for the till's org unit (static item 4138 of its org-unit data),
                // and the till's update folder.
                fixture.ChangeData(true, Set("OrgJedinicaPodatak", 2, 4138, 3, "2"));
                fixture.ChangeData(false, Set("pos_StaticneStavke", 0, 4140, 2, folder));
                Window till = fixture.LogOff();
                till.Seen();
                till.Answer("Message", "Close");
                till.Answer("Message", "Close");
                // The log-on closes the window once DallaNia has started, and the rest of it does not run on the closed window.
                till.Type("1111\n");
                TillFixture.Quiet(till.Thrown());

                // The offer of the new version, then the word that it is being installed; the window closes for DallaNia.
                var seen = till.Seen();
                var messages = seen.Where(s => s.StartsWith("Message:")).ToArray();
                Assert.True(messages.Length >= 2, string.Join("\n", seen));
                Assert.All(messages.Take(2), m => Assert.Contains("99.1.0", m));
                Assert.True(fixture.Until(() => till.Ended, 60));

                // DallaNia, started with the till's parameters, installs the update folder's installer (the msiexec stand-in keeps
                // the call) and logs its run beside itself.
                string log = Path.Combine(starter, "logDallaNia.log");
                // A first start of DallaNia and its installer on a new machine may take longer than the window's usual 20 s.
                Assert.True(fixture.Until(() => File.Exists(log) && File.ReadAllText(log).Contains("DALLANIA se obara"), 90));
                Assert.Contains("Uspelo je abdejtovanje POS-a", File.ReadAllText(log));
                Assert.Contains("/i " + folder + "\\install.msi /passive", File.ReadAllLines(Path.Combine(bin, "msiexec.log")).Last());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                fixture.ChangeData(true, Set("OrgJedinicaPodatak", 2, 4138, 3, "0"));
                fixture.ChangeData(false, Set("pos_StaticneStavke", 0, 4140, 2, ""));
                Directory.Delete(folder, true);
            }
        }
    }
}
