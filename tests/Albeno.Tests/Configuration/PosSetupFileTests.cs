using System;
using System.IO;
using System.Xml.Linq;
using Albeno.Pos.Configuration;
using Xunit;

namespace Albeno.Tests.Configuration
{
    public class PosSetupFileTests
    {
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
            manager.Save(cfg);

            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Albeno.Pos.setup");
            var root = XDocument.Load(file).Root;
            Assert.Equal("setup", root.Name.LocalName);
            Assert.NotNull(root.Element("server"));

            var read = new PosConfigurationManagerFactory().Create().Get();
            Assert.Equal(7, read.PosNumber);
            Assert.Equal("127.0.0.1", read.LicenseServer);
            Assert.Equal("127.0.0.1", read.Server.InstanceName);
            Assert.Equal(12, read.Server.CompanyCode);
        }
    }
}
