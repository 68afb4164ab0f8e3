using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Albeno.Pos.Configuration;
using Xunit;

namespace Albeno.Tests.Configuration
{
    public class PosSetupFileTests : IDisposable
    {
        private static readonly string SetupFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Albeno.Pos.setup");

        // Each test leaves the sample setup behind for whatever reads it next.
        public void Dispose()
        {
            CopySample();
        }

        private static void CopySample()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "027_AlbenoPos", "Albeno.Pos.setup")))
                dir = dir.Parent;
            File.Copy(Path.Combine(dir.FullName, "027_AlbenoPos", "Albeno.Pos.setup"), SetupFile, true);
        }

        [Fact]
        public void SavedSetupIsReadBackWithItsSections()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            var manager = new PosConfigurationManagerFactory().Create();
            var cfg = manager.Create();
            cfg.PosNumber = 7;
            cfg.LicenseServer = "127.0.0.1";
            cfg.Server = manager.CreateServer();
            cfg.Server.InstanceName = "127.0.0.1";
            cfg.Server.CompanyCode = 12;
            cfg.Server.AgentIp = "127.0.0.1";
            var printer = (IThermalPrinterSerialConfiguration)manager.CreatePrinter("TMSRB");
            printer.ProtocolType = ProtocolType.RawNoPrintDataQrCode;
            printer.TrainingMode = 1;
            cfg.Printer = printer;
            cfg.Eft = manager.CreateEft();
            cfg.Eft.Port = 5;
            cfg.EpSignal = manager.CreateEpSignal();
            cfg.EpSignal.Port = "7000";
            cfg.ReaderPrimary = manager.CreateReader();
            cfg.ReaderSecondary = manager.CreateReader();
            cfg.ReaderSecondary.Port = 3;
            cfg.ReaderQR = manager.CreateReader();
            cfg.ReaderQR.Port = 4;
            cfg.InternalCards = manager.CreateInternalCards();
            cfg.InternalCards.ValidMinutes = 30;
            cfg.Scale = manager.CreateScale();
            cfg.Scale.Port = 6;
            cfg.CheckoutScale = manager.CreateCheckoutScale();
            cfg.CheckoutScale.Port = 8;
            cfg.Kpos = manager.CreateKpos();
            cfg.Kpos.DiscountPercent = 10;
            cfg.Wpos = manager.CreateWpos();
            cfg.Wpos.Hostname = "127.0.0.1";
            cfg.Spos = manager.CreateSpos();
            cfg.Spos.DepartmentCode = 9;
            cfg.Winservice = manager.CreateWinService();
            cfg.Winservice.Port = 5165;
            cfg.LocalPathStarter = manager.CreateLocalPathStarterExeption();
            cfg.LocalPathStarter.Path = "starter";
            cfg.Sco = manager.CreateSCO();
            cfg.Sco.PortScoMain = 11;
            manager.Save(cfg);

            var root = XDocument.Load(SetupFile).Root;
            Assert.Equal("setup", root.Name.LocalName);
            Assert.Equal(16, root.Elements().Count());

            var read = new PosConfigurationManagerFactory().Create().Get();
            Assert.Equal(7, read.PosNumber);
            Assert.Equal("127.0.0.1", read.LicenseServer);
            Assert.Equal("127.0.0.1", read.Server.InstanceName);
            Assert.Equal(12, read.Server.CompanyCode);
            var readPrinter = Assert.IsAssignableFrom<IThermalPrinterSerialConfiguration>(read.Printer);
            Assert.Equal(ProtocolType.RawNoPrintDataQrCode, readPrinter.ProtocolType);
            Assert.Equal(1, readPrinter.TrainingMode);
            Assert.Equal(5, read.Eft.Port);
            Assert.Equal("7000", read.EpSignal.Port);
            Assert.Equal(new[] { 1, 3, 4 }, new[] { read.ReaderPrimary.Port, read.ReaderSecondary.Port, read.ReaderQR.Port });
            Assert.Equal(30, read.InternalCards.ValidMinutes);
            Assert.Equal(6, read.Scale.Port);
            Assert.Equal(8, read.CheckoutScale.Port);
            Assert.Equal(10, read.Kpos.DiscountPercent);
            Assert.Equal("127.0.0.1", read.Wpos.Hostname);
            Assert.Equal(9, read.Spos.DepartmentCode);
            Assert.Equal(5165, read.Winservice.Port);
            Assert.Equal("starter", read.LocalPathStarter.Path);
            Assert.Equal(11, read.Sco.PortScoMain);
        }

        [Fact]
        public void SampleSetupIsTheDemoTill()
        {
            CopySample();
            var read = new PosConfigurationManagerFactory().Create().Get();

            var printer = Assert.IsAssignableFrom<IThermalPrinterSerialConfiguration>(read.Printer);
            Assert.Equal("TMSRB", printer.Name);
            Assert.Equal(1, printer.Port);
            Assert.Equal("http://127.0.0.1:8088/", printer.FiskalizationService);
            Assert.Equal(ServerConfigurationTypes.Sql, read.Server.ServerType);
            Assert.Equal("127.0.0.1,1533", read.Server.InstanceName);
            Assert.Equal(2, read.ReaderPrimary.Port);
            Assert.Null(read.Eft);
        }

        [Fact]
        public void MissingOrBadSetupThrowsItsException()
        {
            var manager = new PosConfigurationManagerFactory().Create();

            File.Delete(SetupFile);
            Assert.Throws<MissingPosConfigurationException>(() => manager.Get());

            File.WriteAllText(SetupFile, "<setup ptr=\"1\">");
            Assert.Throws<PosConfigurationInvalidFileFormatException>(() => manager.Get());

            File.WriteAllText(SetupFile, "<setup ptr=\"1\"><server ptr=\"sql\" unit=\"1\" /></setup>");
            Assert.Throws<PosConfigurationInvalidFileFormatException>(() => manager.Get());
        }
    }
}
