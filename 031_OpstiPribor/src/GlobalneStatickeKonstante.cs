/*
 * Holds names and settings shared across the program: database names, executable, log and XML
 * config file names, library file names, timing and retry values, and the per-form language XML
 * file names. Every member except code0001 is a public static field rather than a constant, so any
 * code can reassign it at runtime and all readers see the change.
 */
namespace OpstiPribor
{
    public class GlobalneStatickeKonstante
    {

        public static string bazaPos = "Hubie_Pos";
        public static string bazaOsnovna = "Hubie";

        #region EpInstall GOD
        public static string folderPaketaNaMrezi = "EPInstall";
        public static string imeEpInstall = "EPInstall.exe";
        public static string imePosExe = "Albeno.Pos.exe";
        public static string logFajlIme = "logEPinstall.log";

        public static string xmlConfigNameEpInstal = "config.xml";
        #endregion

        #region DallaNia GOD
        public static string xmlConfigNameDallaNia = "epStarterConfig.xml";
        public static string imeLogFajlaStarter = "logDallaNia.log";
        public static int zadrskaPorukeStarter = 1000; // koliko da se drzi poruka na ekranu
        public static int umnozakCekanjeStarter = 3;
        public static int brojPokusajaObaranjaPosStarter = 15;
        /// <summary>
        /// Carriage return plus line feed, the Windows line break.
        /// </summary>
        public static string proredStarter = "\r\n";
        /// <summary>
        /// 15 * 60 * 1000 = 900000; the text on the next line labels the same duration and has to
        /// be changed together with it.
        /// </summary>
        public static int cekanjeDaSeInstaliraStarter = 15 * 60 * 1000;
        public static string cekanjeDaSeInstaliraStarterStr = "15 min";
        #endregion

        #region Dinamicki linkovane biblioteke

        /// <summary>
        /// Bare file names of libraries, with no path attached.
        /// </summary>
        public static string mreznoKopiranjeFajlovaDLL = "MreznoKopiranjeFajlova.dll";
        public static string OpstiPriborDLL = "OpstiPribor.dll";
        public static string InteropIWshRuntimeLibraryDLL = "Interop.IWshRuntimeLibrary.dll";
        public static string InteropNetFwTypeLibDLL = "Interop.NetFwTypeLib.dll";


        #endregion

        #region GOD za apdejt EPInstall-a i za apdejt Pos-a
        
        /// <summary>
        /// Being const, this value is copied at compile time into the code that uses it, unlike the
        /// static fields around it.
        /// </summary>
        public const string code0001 = "CODE:0001";

        #endregion

        #region JeziciForme
        /// <summary>
        /// Only the folder name; the form file names below are bare file names kept apart from it.
        /// </summary>
        public static string xmlJeziciPutanjaFoldera = "Languages";
        public static string xmlJeziciGlavneForme = "mainForm.xml";
        public static string xmlJeziciHubieConfigForme = "hubieConfigForm.xml";
        public static string xmlJeziciKompjuteriForma = "computersForm.xml";
        public static string xmlJeziciKompjuteriLokalniFolderForma = "computersLocalFolderForm.xml";
        public static string xmlJeziciKompjuteriSharedFolderForma = "computersSharedFolderForm.xml";
        public static string xmlJeziciNetworkMonitorForma = "networkMonitorForm.xml";
        public static string xmlJeziciPosConfigForme = "posConfigForm.xml";
        public static string xmlJeziciPrinterServiceConfigForma = "printerServiceConfigForm.xml";
        public static string xmlJeziciSqlPosConfigForma = "sqlPosConfigForm.xml";

        public static string xmlJeziciSqlPosConfigNizForma = "sqlPosArrayConfigForm.xml";
        public static string xmlJeziciSqlPosConfigNizJuzeriSifreForma = "sqlPosArrayConfigUserPasswordForm.xml";
        #endregion 


    }


}
