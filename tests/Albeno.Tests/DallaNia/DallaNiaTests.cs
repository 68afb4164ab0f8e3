using System;
using System.Collections;
using System.IO;
using DallaNia;
using MreznoKopiranjeFajlova;
using OpstiPribor;
using Xunit;

namespace Albeno.Tests.DallaNia
{
    public class DallaNiaTests
    {
        [Fact]
        public void TillParametersOverrideTheStarterConfig()
        {
            // The arguments as the till's AutomaticUpdate passes them (a version-only update).
            string[] args = { "DallaNia", @"sourceFolder=\\srv\update", @"destinationFolder=C:\Albeno\Starter", "destinationComputerName=KASA1",
                "instance=.\\POS", "sa=posnet", "password=tajna", "language=EnglishUK", "starterType=PosStandard", "starterOrder=12|6",
                "restart=6", @"installPath=C:\Albeno\Pos", "startMode=CUI", "posVersion=10.9.7.1", "instancebo=srv\\BO", "oj=101",
                "kasa=3", "gjno=1", "abdejtujeSeBaza=0" };
            ParametriSaKonzole parametri = new ParametriSaKonzole(args);
            Assert.Equal(".\\POS", parametri.getSqlInstanca().getSqlInstanca());
            Assert.Equal("srv\\BO", parametri.getSqlInstancaBo().getSqlInstancaBo());

            Config config = new Config(AppDomain.CurrentDomain.BaseDirectory);
            Assert.True(config.procitajKonfiguraciju());
            string verzijaPos = "";
            Assert.True(config.prepakujSaParametrimaSaKonzole(parametri, ref verzijaPos));

            Assert.Equal("10.9.7", verzijaPos);
            Assert.Equal("1", config.getTipStartera().getCedaVeljaTip());
            Assert.Equal(new object[] { "12", "6" }, config.getTipStartera().getRedosled().ToArray());
            Assert.Equal(@"C:\Albeno\Pos", config.getInstalacije().getPutanjaAplikacije()[config.getInstalacije().getId().IndexOf("6")]);
            Assert.Equal("101", config.getSqlLokal().getOj());
            Assert.False(config.getSqlLokal().getAbdejtujeSeBaza());
        }

        [Fact]
        public void PackageAndItsFolderTreeAreCopiedIntoTheTargetFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "dallania-" + Guid.NewGuid().ToString("N"));
            string izvor = Path.Combine(root, "update"), odrediste = Path.Combine(root, "pos");
            try
            {
                Directory.CreateDirectory(Path.Combine(izvor, "install", "Pos", "x64"));
                foreach (string fajl in new[] { "EPInstall.exe", "config.xml", "MreznoKopiranjeFajlova.dll", "OpstiPribor.dll",
                                                "Interop.IWshRuntimeLibrary.dll", "Interop.NetFwTypeLib.dll", "install/Pos/Install.msi", "install/Pos/x64/a.dll" })
                {
                    File.WriteAllText(Path.Combine(izvor, fajl), fajl);
                }
                Directory.CreateDirectory(Path.Combine(odrediste, "EPInstall"));
                File.WriteAllText(Path.Combine(odrediste, "EPInstall", "stari.txt"), "");

                KopiranjeNaMrezi kopiranje = new KopiranjeNaMrezi(izvor, new ArrayList { "6" }, new ArrayList { @"install\Pos" },
                    new ArrayList { "folder" }, KopiranjeNaMrezi.PorekloPoziva.mrezniStarter);
                kopiranje.nadjiIndekseZaInstaliranje(null, KopiranjeNaMrezi.PorekloPoziva.mrezniStarter);
                Assert.True(kopiranje.kopirajFajlovePrekoMreze(new ArrayList { "KASA1" }, new ArrayList { odrediste },
                    Path.Combine(root, "log.txt"), null, ListaJezika.PodrzaniJezici.engleskiUS, new ArrayList { "6" }, true, false));

                string paket = Path.Combine(odrediste, "EPInstall");
                Assert.Equal("install/Pos/x64/a.dll", File.ReadAllText(Path.Combine(paket, "install", "Pos", "x64", "a.dll")));
                Assert.True(File.Exists(Path.Combine(paket, "EPInstall.exe")));
                Assert.False(File.Exists(Path.Combine(paket, "stari.txt")));
                Assert.Contains("Files are copied on computer KASA1", File.ReadAllText(Path.Combine(root, "log.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void MessageIsInTheRequestedLanguage()
        {
            PorukeInstaliranjeNaMrezi poruke = PorukeInstaliranjeNaMrezi.getPorukeInstaliranjeNaMrezi();
            Assert.Equal(" Није успело копирање на компјутер KASA1\r\n", poruke.porukaNijeUspeloKopiranjeNaMrezi(ListaJezika.PodrzaniJezici.serbianCir, "KASA1"));
            Assert.Equal(" Nije uspelo kopiranje na kompjuter KASA1\r\n", poruke.porukaNijeUspeloKopiranjeNaMrezi(ListaJezika.PodrzaniJezici.serbianLatin, "KASA1"));
            Assert.Equal("", poruke.porukaNijeUspeloKopiranjeNaMrezi("Klingon", "KASA1"));
        }
    }
}
