using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Albeno.Konfigurator;
using Xunit;

namespace Albeno.Tests.Konfigurator
{
    /// <summary>The config editor's jobs through GlavnaFrm's own handlers; a timer closes the modal message boxes and records their captions.</summary>
    public class GlavnaFrmTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "konfigurator-" + Guid.NewGuid().ToString("N"));
        private readonly GlavnaFrm form = new GlavnaFrm();
        private readonly List<string> dialogs = new List<string>();
        private readonly Timer closer = new Timer { Interval = 200 };

        public GlavnaFrmTests()
        {
            Directory.CreateDirectory(dir);
            closer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms)
                    if (open.Modal) { dialogs.Add(open.Text); open.Close(); return; }
            };
            closer.Start();
        }

        public void Dispose()
        {
            closer.Dispose();
            form.Dispose();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TemplateIsWrittenThenOpenedEditedExtendedAndSaved()
        {
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try { Call("btnKreirajNoviKonfigFajl_Click"); }
            finally { Directory.SetCurrentDirectory(previous); }
            string file = Path.Combine(dir, "Hubie.exe.config");
            Assert.Equal(11, Keys(file).Count);

            Call("menuItem_Click", new MenuItem(file));
            var keys = Field<ListBox>("spisakKljuceva");
            Assert.Equal(9, keys.Items.Count);
            Assert.DoesNotContain("Password", keys.Items.Cast<string>());
            keys.SelectedItem = "HelpName";
            var value = Field<TextBox>("tbVrednost");
            Assert.Equal("Hubie.chm", value.Text);
            value.Text = "Pomoc.chm";
            Call("tbVrednost_Leave");

            Field<TextBox>("tbNazivKljuca").Text = "BrojKase";
            Field<TextBox>("tbVrednostKljuca").Text = "7";
            Field<TextBox>("tbNapomena").Text = "Broj kase";
            Call("btnDodaj_Click");
            Call("btnSnimi_Click");

            Assert.Equal(new[] { "Poruka" }, dialogs);
            var saved = Keys(file);
            Assert.Equal(12, saved.Count);
            Assert.Equal("Pomoc.chm", saved["HelpName"].GetAttribute("value"));
            Assert.Equal("7", saved["BrojKase"].GetAttribute("value"));
            Assert.Equal("Broj kase", saved["BrojKase"].InnerText);
        }

        [Fact]
        public void AFileThatFailsToLoadIsReportedAndSaveLeavesItAsItWas()
        {
            string good = Path.Combine(dir, "Hubie.exe.config");
            string broken = Path.Combine(dir, "Pos.exe.config");
            File.WriteAllText(good, "<configuration><appSettings><add key=\"HelpName\" value=\"Hubie.chm\" /></appSettings></configuration>");
            File.WriteAllText(broken, "<configuration><appSettings><add key=\"HelpName\" value=\"Pos.chm\" /></appSettings>");
            Call("menuItem_Click", new MenuItem(good));

            Call("menuItem_Click", new MenuItem(broken));
            Call("btnSnimi_Click");

            Assert.Equal(new[] { "Greška", "Poruka" }, dialogs);
            Assert.Equal("<configuration><appSettings><add key=\"HelpName\" value=\"Pos.chm\" /></appSettings>", File.ReadAllText(broken));
        }

        [Fact]
        public void ServerListShowsTheRunningSqlServerAndItsChoiceGoesIntoDBConnStr()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            var server = new StandIns.SqlServer.SqlServer(0, Path.Combine(bin, "SqlServerData.json"), Path.Combine(bin, "SqlServerProcedures.map"), Path.Combine(dir, "live.json"));
            try
            {
                server.StartBrowser(1434);
                string file = Path.Combine(dir, "Hubie.exe.config");
                File.WriteAllText(file, "<configuration><appSettings><add key=\"DBConnStr\" value=\"Data Source=dbserver.example;Initial Catalog=HUBIE\" /></appSettings></configuration>");
                Call("menuItem_Click", new MenuItem(file));

                Call("btnOsveziListuServera_Click");
                var servers = Field<ComboBox>("spisakServera");
                Assert.Contains(Environment.MachineName, servers.Items.Cast<string>());
                servers.SelectedItem = Environment.MachineName;
                Call("spisakServera_SelectionChangeCommitted");
                Assert.Equal("Data Source=" + Environment.MachineName + ";Initial Catalog=HUBIE", Field<TextBox>("tbVrednost").Text);
                Assert.Empty(dialogs);
            }
            finally { server.Stop(); }
        }

        private void Call(string handler, object sender = null)
        {
            typeof(GlavnaFrm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new[] { sender, EventArgs.Empty });
        }

        private T Field<T>(string name)
        {
            return (T)typeof(GlavnaFrm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static Dictionary<string, XmlElement> Keys(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            var keys = new Dictionary<string, XmlElement>();
            foreach (XmlElement add in doc.SelectNodes("/configuration/appSettings/add"))
                keys[add.GetAttribute("key")] = add;
            return keys;
        }
    }
}
