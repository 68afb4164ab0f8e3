/*
 * Runs one update of a point-of-sale install and records how it went. GlavnaForma_Shown can first
 * load user accounts from a database. It then tries to end the running POS process and picks one
 * of two install paths from the configured cedaVelja value. The older path copies files and starts
 * cekalicaZaObaranje, a polling thread that starts pokreniInstalaciju and later pokreniPos on
 * threads of their own. Those threads report back only through the shared boolean flags, which the
 * poller reads after each sleep. The newer path runs an MSI under a configured account and then
 * starts the POS executable. The ending paths call Environment.Exit, and most of them store the
 * outcome in a local and a back-office SQL database through stored procedures.
 */
using System;
using System.Data;
using Microsoft.Win32;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using OpstiPribor;
using System.Data.SqlClient;

namespace DallaNia
{
    public class GlavnaFormaMetode
    {
        #region konstantne za Sql

        const string imeProcedurePostavljanjePosStartera = "sp_posSetSistemskaKonfiguracija";

        const int tipPosStartera = 1;
        const string nazivPosStartera = "pos.starter";
        /// <summary>
        /// The two cedaVelja constants are compared with config.getTipStartera().getCedaVeljaTip()
        /// in GlavnaForma_Shown to choose between the file-copy install path and the MSI path.
        /// </summary>
        const string cedaVeljaStaraParadigma = "0";
        const string cedaVeljaNovaParadigma = "1";
        /// <summary>
        /// MSI file name, appended to the configured destination folder by
        /// cekalicaZaObaranjeCedaVeljina.
        /// </summary>
        const string posMsiCedaVelja = "install.msi";
        /// <summary>
        /// Executable name, appended to the single install path given on the console in
        /// cekalicaZaObaranjeCedaVeljina.
        /// </summary>
        const string posExeName = "Albeno.Pos.exe";

        /// <summary>
        /// The header procedure returns the new header id in a DODAT_ID column. The item procedure
        /// then stores one log entry per call against that id.
        /// </summary>
        const string imeProcedureUnosZaglavljaLoga = "sp_UpisUtablicuUpdateKaseLogZaglavlje";
        const string imeProcedureUnosStavkeLoga = "sp_UpisUtablicuUpdateKaseLogStavka";

        #endregion

        #region zastavice

            /// <summary>
            /// Installation stage flags. pokreniInstalaciju writes them on its own thread, and the
            /// cekalicaZaObaranje loop reads them after each sleep.
            /// </summary>
            private bool pokrenutoInstaliranje;
            private bool zavrsenoInstaliranje;
            private bool pukloInstaliranje;
            private bool prekinutoInstaliranje;

            /// <summary>
            /// Restart stage flags. pokrenutoPokretanje is set by the polling loop and by
            /// pokreniPos, and the others only by pokreniPos; zavrsenoPokretanje tells the poller
            /// to report and exit.
            /// </summary>
            private bool pokrenutoPokretanje;
            private bool zavrsenoPokretanje;
            private bool pukloPokretanje;
            private bool prekinutoPokretanje;
        #endregion

        #region atributi procitani iz konfiguracije
            private PriborStarter.TipStartera vrstaStartera;
            private LogFajlUpisPrikaz logFajlUpisPrikaz;
            /// <summary>
            /// Holds the log entries that unesiUbazu prepares from the log file and unosStavkeLog
            /// sends to SQL. GlavnaForma_Shown empties it at the start of each run.
            /// </summary>
            private SqlLog sqlLog = new SqlLog();
            private Config config;
            private ParametriSaKonzole parametriSaKonzole;
            private string imeJezika;

            /// <summary>
            /// Base delay in milliseconds. Each polling pass sleeps this long, and umnozakCekanje
            /// multiplies it for the longer waits, e.g. 3 × 1000 = 3000 ms.
            /// </summary>
            private int zadrskaPoruke;
            private int umnozakCekanje;
            /// <summary>
            /// Milliseconds pokreniInstalaciju waits for the installer before it marks the
            /// installation as interrupted. The matching text form is only passed into the
            /// interrupted message.
            /// </summary>
            private int cekanjeDaSeInstalira;
            private string cekanjeDaSeInstaliraStr;

            private string prored;
            private string verzijaPos;

            /// <summary>
            /// Package folder on the destination side. The constructor builds it as the configured
            /// destination folder plus folderPaketaNaMrezi, and it is where the installer log is
            /// deleted and read.
            /// </summary>
            private string odredisniFolder;
            /// <summary>
            /// Installer log text already copied into the main log. Its length is the offset from
            /// which citajLogEPInstall forwards new text on each pass.
            /// </summary>
            private string prenetTekstIzEPInstallLoga = "";
        #endregion

        #region konstrukcija
        public GlavnaFormaMetode(PriborStarter.TipStartera vrstaStartera, LogFajlUpisPrikaz logFajlUpisPrikaz,
                                 Config config, ParametriSaKonzole parametriSaKonzole, string imeJezika, int zadrskaPoruke,
                                 int umnozakCekanje, int cekanjeDaSeInstalira, string cekanjeDaSeInstaliraStr, string prored, string verzijaPos)
        {
            this.vrstaStartera = vrstaStartera;
            this.logFajlUpisPrikaz = logFajlUpisPrikaz;

            this.config = config;
            this.parametriSaKonzole = parametriSaKonzole;
            this.imeJezika = imeJezika;

            this.zadrskaPoruke = zadrskaPoruke;
            this.umnozakCekanje = umnozakCekanje;
            this.cekanjeDaSeInstalira = cekanjeDaSeInstalira;
            this.cekanjeDaSeInstaliraStr = cekanjeDaSeInstaliraStr;

            this.prored = prored;
            this.verzijaPos = verzijaPos;

            // Combine the configured destination folder with the package folder name once here, so
            // the polling thread and citajLogEPInstall share the same path.
            odredisniFolder = config.getFolderi().getOdredisniFolder();
            odredisniFolder += "\\" + GlobalneStatickeKonstante.folderPaketaNaMrezi;
        }
        #endregion

        #region metode

        /// <summary>
        /// Entry point of a run. brojPokusajaObaranjaPos is the number of attempts to end the POS
        /// process; with zero or fewer the loops below never run and the process counts as not
        /// found.
        /// </summary>
        public void GlavnaForma_Shown(int brojPokusajaObaranjaPos)
        {
            // Clear entries held from an earlier run before any log lines are written for this
            // one.
            sqlLog.isprazni();
            Config.JuzerKomp jk = config.getJuzerKomp();
            String putanjaLogFajla = logFajlUpisPrikaz.getPutanjaLogFajl();

            PriborStarter pr = new PriborStarter();
            PorukeStarter ea = PorukeStarter.getPorukeStarter();

            logFajlUpisPrikaz.upisivanjeULog("", true, false);
            string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();

            linijaStatusa += ea.porukaBicePamcenjeLogFajla(imeJezika) + putanjaLogFajla + prored;
            logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
            

            String proces = PriborStarter.NaziviStarteraIprocesa.getPosStandardProces();
            String alat = PriborStarter.NaziviStarteraIprocesa.getImeAlata(vrstaStartera);

            // When accounts come from the database, both a user list and an administrator account
            // must be found. Otherwise the run is logged and recorded as failed, and the program
            // exits with code 0.
            if (jk.getUzimaSeIzBaze() == true)
            {

                Config.Preduzece pred = config.getPreduzece();
                Config.Jezik jez = config.getJezik();
                Config.SqlLokal lok = config.getSqlLokal();
                int predId = pred.getSifra();
                int jezId = jez.getId();
                string jezIme = jez.getIme();
                string instanca = lok.getInstancaBo();
                string juzer = lok.getJuzer();
                string sifra = lok.getSifra();
                // The lookup connects to the back-office instance (getInstancaBo) with the local
                // SQL credentials, for the configured company and language.
                JuzeriIzBaze jb = new JuzeriIzBaze(predId, jezId, jezIme, instanca, juzer, sifra);

                string poruka = "";
                bool nadjeniBaza = jb.nadjiJuzere(ref poruka);

                if (nadjeniBaza == false)
                {
                    linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                    linijaStatusa += poruka + prored;
                    logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                    unesiUbazu(false);
                    Environment.Exit(0);
                }

                // poruka is passed by ref again, so the first lookup's message is replaced if this
                // one fails.
                bool nadjenAdministrator = jb.nadjiJuzeraAdministratora(ref poruka);
               
                if (nadjenAdministrator == false)
                {
                    linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                    linijaStatusa += poruka + prored;
                    logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);

                    // Without an administrator account the POS process is still ended before
                    // exiting. This uses the same retry loop as the POSSTANDARD branch below.
                    bool procesNadjen = false;
                    ObaranjeProcesa zaduzenZaObaranje = new ObaranjeProcesa(proces);
                    bool procesPobildovan = false;
                    // Each attempt asks oboriProces to end the process. The loop stops early when
                    // the process was not found or when ending it succeeded, and otherwise waits
                    // umnozakCekanje × zadrskaPoruke ms before the next try.
                    for (int i = 1; i <= brojPokusajaObaranjaPos; i++)
                    {
                        procesPobildovan = zaduzenZaObaranje.oboriProces(ref procesNadjen);
                        if (procesNadjen == false || procesPobildovan == true)
                        {
                            break;
                        }

                        procesNadjen = true;
                        Thread.Sleep(umnozakCekanje * zadrskaPoruke);
                    }
                    if (procesPobildovan == false)
                    {
                        linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                        linijaStatusa += ea.porukaAlatNijeOboren(imeJezika, alat) + prored;
                    }
                    else
                    {
                        linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                        linijaStatusa += ea.porukaAlatJeOboren(imeJezika, alat) + prored;
                    }

                    // When the process was never found, this message replaces the "not ended" line
                    // built above, so only one line is logged. For example, with no POS running,
                    // oboriProces reports procesNadjen false on the first attempt and the log says
                    // there was nothing to end.
                    if (procesNadjen == false)
                    {
                        linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                        linijaStatusa += ea.porukaAlatNemaZaObaranje(imeJezika, alat) + prored;
                    }

                    logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);

                    unesiUbazu(false);
                    Environment.Exit(0);
                }
                // Replace the configuration's account data with what the database returned, before
                // the admin account is logged and used by the install steps.
                config.prepakujSaPodacimaIzBaze(jb);

                String adminJuzer = jk.getJuzer();
                String domen = jk.getDomen();

                linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaNadjenAdminNalog(imeJezika, adminJuzer, domen) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
            }

            int cekanjeNakonObaranja = 0;

            // Only the POSSTANDARD starter ends the POS process before updating. If the last
            // oboriProces call did not report success, found or not, the run waits once more and
            // exits without touching the databases.
            if (vrstaStartera == PriborStarter.TipStartera.POSSTANDARD)
            {
                linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaObaraSeAlat(imeJezika, alat) + prored;

                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);

                bool procesNadjen = false;
                bool treboSaNastaviti = true;
                ObaranjeProcesa zaduzenZaObaranje = new ObaranjeProcesa(proces);
                bool procesPobildovan = false;
                for (int i = 1; i <= brojPokusajaObaranjaPos; i++)
                {
                    procesPobildovan = zaduzenZaObaranje.oboriProces(ref procesNadjen);
                    if (procesNadjen == false || procesPobildovan == true)
                    {
                        break;
                    }

                    procesNadjen = true;
                    Thread.Sleep(umnozakCekanje * zadrskaPoruke);
                }

                if (procesPobildovan == false)
                {
                    // Keep a wait so the logged line has time to show before Environment.Exit
                    // below.
                    cekanjeNakonObaranja = umnozakCekanje * zadrskaPoruke;
                    treboSaNastaviti = false;
                    linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                    linijaStatusa += ea.porukaAlatNijeOboren(imeJezika, alat) + prored;
                }
                else
                {
                    linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                    linijaStatusa += ea.porukaAlatJeOboren(imeJezika, alat) + prored;
                }

                if (procesNadjen == false)
                {
                    linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                    linijaStatusa += ea.porukaAlatNemaZaObaranje(imeJezika, alat) + prored;
                }

                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);

                if (cekanjeNakonObaranja > 0)
                {
                    Thread.Sleep(cekanjeNakonObaranja);
                }

                if (treboSaNastaviti == false)
                {
                    Environment.Exit(0);
                }
            }
            // The cedaVelja value chooses the path. On the old-paradigm value, files are copied
            // and the polling thread takes over; otherwise see the two branches below.
            String cedaVelja = config.getTipStartera().getCedaVeljaTip();

            if (cedaVelja.CompareTo(cedaVeljaStaraParadigma) == 0)
            {
                KopiranjeFajlova kopirajFajlove = new KopiranjeFajlova(config);

                // If the copy step cannot be set up, the run is recorded as failed in the
                // databases and the program exits before any installer starts.
                bool objekatZaKopiranjeNapravljen = kopirajFajlove.kopirajFajlove(config, logFajlUpisPrikaz);
                if (objekatZaKopiranjeNapravljen == false)
                {
                    OpstiPribor.PorukeInstaliranjeNaMrezi poruke = OpstiPribor.PorukeInstaliranjeNaMrezi.getPorukeInstaliranjeNaMrezi();
                    linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                    linijaStatusa += poruke.porukaNijePokrenutaInstalacijaNoveVerzije(imeJezika);
                    logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                    unesiUbazu(false);
                    Environment.Exit(0);
                    return;
                }

                linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaStartujeSeEPInstall(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);

                // From here control passes to the polling thread, and GlavnaForma_Shown returns;
                // the thread ends the process when it is done.
                Thread tred2 = new Thread(cekalicaZaObaranje);
                tred2.Start();
            }
            else if (cedaVelja.CompareTo(cedaVeljaStaraParadigma) == 1)
            {
                // The MSI path runs on its own thread, so GlavnaForma_Shown returns while the MSI
                // installs.
                Thread tred2 = new Thread(cekalicaZaObaranjeCedaVeljina);
                tred2.Start();
            }
            else
            {
                linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaUspeoAbdejtKase(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);

                string linijaStatusa1 = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa1 += ea.porukaObaraSeDallaNia(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa1, false, true);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Installs the MSI from the destination folder under the configured account, then restarts
        /// the POS from the one install path given on the console. A failed MSI start is shown to
        /// the user and recorded as failed in all three database writes. On success nothing is
        /// written to the databases on this path; the log file alone records the outcome.
        /// </summary>
        private void cekalicaZaObaranjeCedaVeljina()
        {
            PorukeStarter ea = PorukeStarter.getPorukeStarter();

            Config.JuzerKomp jk = config.getJuzerKomp();
            string juzer = jk.getJuzer();
            string sifra = jk.getSifra();
            string domen = jk.getDomen();

            string putanjaDoMsija = config.getFolderi().getOdredisniFolder();
            putanjaDoMsija += "\\" + posMsiCedaVelja;

            MsiInstaliranje msi = new MsiInstaliranje();
            bool pokretanjeMSIjaUspesno = msi.InstaliratiMsiDrugiNalog(putanjaDoMsija, juzer, sifra, domen);

            if (pokretanjeMSIjaUspesno == true)
            {

                string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaUspeoAbdejtKase(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
            }
            else
            {
                String poruka = ea.porukaNeuspeloPokretanjeMSIjaObavestenjeZaKasira(imeJezika);

                // A new TopMost owner form keeps the message box in front of other windows, since
                // this runs on a background thread with no window of its own.
                MessageBox.Show(new Form() { TopMost = true }, poruka);

                // These three calls stand in for unesiUbazu here, so spremiZaLogUbazi is not run
                // on this path.
                abdejtovanjePosStartera(false);
                abdejtovanjeKaseSQL(false);
                abdejtovanjeBackOfficeSQL(false);

                string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaNijeUspeoAbdejtKase(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);

                linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaObaraSeDallaNia(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                Environment.Exit(0);
                return;
            }

            ArrayList putanjeZaPos = parametriSaKonzole.getPutanjaDoInstalacije().getPutanjaDoInstalacije();

            // Exactly one install path is required. Both zero and several paths end the run as a
            // failed update.
            if (putanjeZaPos.Count != 1)
            {
                string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaNijeUspeoAbdejtKase(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);

                linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaObaraSeDallaNia(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                Environment.Exit(0);
                return;
            }
            string putanja = putanjeZaPos[0].ToString() + "\\" + posExeName;
            bool pokretanjeExe = pokreniPOS(putanja);

            if (pokretanjeExe == true)
            {
                string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaRestartujeSePos(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
            }
            else
            {
                string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaProblemRestartujeSePos(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
            }

            string linijaStatusa1 = logFajlUpisPrikaz.nadjiDatumIVreme();
            linijaStatusa1 += ea.porukaObaraSeDallaNia(imeJezika) + prored;
            logFajlUpisPrikaz.upisivanjeULog(linijaStatusa1, false, true);

            Environment.Exit(0);
        }

        /// <summary>
        /// Starts the given executable and returns true if Process.Start did not throw.
        /// WaitForExit(0) returns at once, so the POS keeps running after this method returns and
        /// its exit is not awaited.
        /// </summary>
        private bool pokreniPOS(String putanjaPOS)
        {
            try
            {
                Process pr = new Process();
                pr.StartInfo.FileName = putanjaPOS;
                pr.StartInfo.Arguments = "";

                pr.Start();
                pr.WaitForExit(0);

            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Polling loop that runs on its own thread. Each pass sleeps zadrskaPoruke ms, advances at
        /// most one stage, then starts the next pass. It ends only in a branch that calls
        /// Environment.Exit. The first pass starts the installer thread. Later passes copy new
        /// installer log text, then start the restart, then report and exit.
        /// </summary>
        private void cekalicaZaObaranje()
        {
            while (true)
            {
            Thread.Sleep(zadrskaPoruke);

            // First pass: delete the previous installer log so citajLogEPInstall sees only this
            // run's text; a failed delete is ignored. Setting pokrenutoInstaliranje before
            // starting the thread keeps later passes from starting a second installer.
            if (pokrenutoInstaliranje == false)
            {
                String logFajlPut = odredisniFolder + "\\" + GlobalneStatickeKonstante.logFajlIme;

                try
                {
                    if (File.Exists(logFajlPut) == true)
                    {
                        File.Delete(logFajlPut);
                    }
                }
                catch
                {
                }

                PorukeStarter ea = PorukeStarter.getPorukeStarter();
                string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaEPInstallStartovan(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaEPInstallOdeljak(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);

                linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaBicePamcenjeLogFajlaEpInstall(imeJezika) + logFajlPut + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                pokrenutoInstaliranje = true;

                Thread tred1 = new Thread(pokreniInstalaciju);
                tred1.Start();
            }
            else if (pokrenutoPokretanje == false)
            {
                citajLogEPInstall();
            }

            // This check comes after the log read in the same pass. On the pass that first sees
            // the installation finished, the final installer output is copied before the section
            // is closed.
            if (zavrsenoInstaliranje == true && pokrenutoPokretanje == false)
            {
                String logFajlPut = odredisniFolder + "\\" + GlobalneStatickeKonstante.logFajlIme;

                PorukeStarter ea = PorukeStarter.getPorukeStarter();
                string linijaStatusa = prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaZapamcenLogFajlEpInstall(imeJezika) + logFajlPut + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += ea.porukaEPInstallOdeljak(imeJezika) + prored;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);


                // oboriAplikaciju ends the process, so after an interrupted or failed install the
                // success messages below are never reached. The failure is recorded with
                // instalirano false.
                if (prekinutoInstaliranje == true)
                {
                    if (vrstaStartera == PriborStarter.TipStartera.POSSTANDARD)
                    {
                        string alat = PriborStarter.NaziviStarteraIprocesa.getPosStandard();
                        linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                        linijaStatusa += ea.porukaPrekinutStarter(imeJezika, alat, cekanjeDaSeInstaliraStr) + prored;
                        logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                    }

                    oboriAplikaciju(false);
                }
                else if (pukloInstaliranje == true)
                {
                    if (vrstaStartera == PriborStarter.TipStartera.POSSTANDARD)
                    {
                        string alat = PriborStarter.NaziviStarteraIprocesa.getPosStandard();
                        linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                        linijaStatusa += ea.porukaPukoStarter(imeJezika, alat) + prored;
                        logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                    }

                    oboriAplikaciju(false);
                }

                if (vrstaStartera == PriborStarter.TipStartera.POSSTANDARD)
                {
                    string alat = PriborStarter.NaziviStarteraIprocesa.getPosStandard();
                    linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                    linijaStatusa += ea.porukaUspeoStarter(imeJezika, alat) + prored;
                    logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                }

                // POSSTANDARD schedules a POS restart on its own thread after waiting
                // umnozakCekanje × zadrskaPoruke ms. Any other starter ends the run here and
                // records success.
                if (vrstaStartera == PriborStarter.TipStartera.POSSTANDARD)
                {
                    String alat = PriborStarter.NaziviStarteraIprocesa.getImeAlata(vrstaStartera);

                    OpstiPribor.PorukeInstaliranjeNaMrezi poruke = OpstiPribor.PorukeInstaliranjeNaMrezi.getPorukeInstaliranjeNaMrezi();
                    linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                    linijaStatusa += poruke.porukaUACjeKliknutDA(imeJezika) + prored;
                    logFajlUpisPrikaz.upisivanjeULogFajlAkoJeUACpodignutIkliknutoDA(linijaStatusa, false);

                    linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                    linijaStatusa += ea.porukaRestartujeSe(imeJezika, alat) + prored;
                    logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);

                    Thread.Sleep(umnozakCekanje * zadrskaPoruke);

                    Thread tred1 = new Thread(pokreniPos);
                    tred1.Start();
                    // Marks the restart as started, so later passes stop reading the installer log
                    // and skip this block. Each pass then only checks zavrsenoPokretanje.
                    pokrenutoPokretanje = true;
                }
                else
                {
                    oboriAplikaciju(true);
                }
            }
            else if (zavrsenoPokretanje == true)
            {
                PorukeStarter ea = PorukeStarter.getPorukeStarter();
                Boolean nemaPorukeOUspehu = false;
                // Either flag means at least one restart failed; then only the failure message is
                // logged.
                if (prekinutoPokretanje == true || pukloPokretanje == true)
                {
                    String alat = PriborStarter.NaziviStarteraIprocesa.getImeAlata(vrstaStartera);
                    string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                    linijaStatusa += ea.porukaPukoRestart(imeJezika, alat) + prored;
                    logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                    nemaPorukeOUspehu = true;
                }

                if (nemaPorukeOUspehu == false)
                {
                    String alat = PriborStarter.NaziviStarteraIprocesa.getImeAlata(vrstaStartera);
                    string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                    linijaStatusa += ea.porukaUspeoRestart(imeJezika, alat) + prored;
                    logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                }

                // Wait twice the long delay (e.g. 2 × 3 × 1000 = 6000 ms) before oboriAplikaciju.
                // That method waits the same amount again before exiting.
                Thread.Sleep(2 * umnozakCekanje * zadrskaPoruke);

                oboriAplikaciju(true);
            }
            }
        }

        /// <summary>
        /// Shared exit for the polling flow. It logs the main log path and a closing line, stores
        /// the outcome and log entries through unesiUbazu, waits 2 × umnozakCekanje × zadrskaPoruke
        /// ms, and exits with code 0.
        /// </summary>
        private void oboriAplikaciju(bool instalirano)
        {

            String putanjaLogFajla = logFajlUpisPrikaz.getPutanjaLogFajl();
            
            PorukeStarter ea = PorukeStarter.getPorukeStarter();
            string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
            linijaStatusa += ea.porukaZapamcenLogFajlEpInstall(imeJezika) + putanjaLogFajla + prored;
            logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, false);

            linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
            linijaStatusa += ea.porukaObaraSeDallaNia(imeJezika);
            logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
            
            unesiUbazu(instalirano);

            Thread.Sleep(2 * umnozakCekanje * zadrskaPoruke);

            Environment.Exit(0);
        }

        /// <summary>
        /// Reads the whole installer log each pass and forwards only text past what was already
        /// forwarded. Leading and trailing prored are trimmed first, so a line break still missing
        /// its next line is held back. For example, with prored "\r\n" and file "A\r\nB\r\n", the
        /// text trims to "A\r\nB". If "A" was already sent, "\r\nB" is forwarded. This relies on
        /// the file only growing at its end.
        /// </summary>
        private void citajLogEPInstall()
        {
            String logFajlPut = odredisniFolder + "\\" + GlobalneStatickeKonstante.logFajlIme;

            String tekstLoga = "";
            try
            {
                StreamReader citaj = new StreamReader(logFajlPut);
                tekstLoga = citaj.ReadToEnd();
                citaj.Close();
            }
            catch
            {
                return;
            }
            while (tekstLoga.StartsWith(prored) == true)
            {
                tekstLoga = tekstLoga.Substring(prored.Length);
            }
            while (tekstLoga.EndsWith(prored) == true)
            {
                tekstLoga = tekstLoga.Substring(0, tekstLoga.Length - prored.Length);
            }
            if (tekstLoga.Length == 0)
            {
                return;
            }

            int duzinaLoga = tekstLoga.Length;
            int duzinaVecPrenetog = prenetTekstIzEPInstallLoga.Length;
            if (duzinaLoga > duzinaVecPrenetog)
            {
                String noviUlog = tekstLoga.Substring(duzinaVecPrenetog);
                logFajlUpisPrikaz.upisivanjeULog(noviUlog, false, true,true);
                prenetTekstIzEPInstallLoga += noviUlog;
                ProgresBarPodrska pb = ProgresBarPodrska.GetProgresBarPodrska();
                // New text that contains the "searching for existing installations" status moves
                // the progress bar the nonstandard way. Any other text stops the nonstandard timer
                // if it runs and moves the bar the standard way.
                if (jesteTrazenjeInstalacija(noviUlog) == false)
                {
                    if (ProgresBarPodrska.tajmerJePokrenut == true)
                    {
                        pb.zaustaviNestandardno();
                    }
                    pb.pomeriStandardno();
                }
                else
                {
                    pb.pomeriNestandardno();
                }
            }
        }

        /// <summary>
        /// Returns whether the text contains the installer's search-status phrase for the current
        /// language. The test is a case-sensitive substring match, and both English variants use
        /// the same phrase.
        /// </summary>
        private bool jesteTrazenjeInstalacija(String novoUlogu)
        {
            String tekstZaPoredjenje = "";

            if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                tekstZaPoredjenje += " СТАЊЕ: Траже се постојеће инсталације";
            }
            else if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                tekstZaPoredjenje += " STANJE: Traže se postojeće instalacije";
            }
            else if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                tekstZaPoredjenje += " STATUS: Searching for existing installation of";
            }
            else if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                tekstZaPoredjenje += " STATUS: Searching for existing installation of";
            }
            else if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                tekstZaPoredjenje += "*D STANJE: Traže se postojeće instalacije";
            }

            bool jeste = novoUlogu.Contains(tekstZaPoredjenje);
            if (jeste == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on its own thread. It builds the installer's command line from the configuration,
        /// logs the UAC state, and runs the installer under the configured account, waiting at most
        /// cekanjeDaSeInstalira ms. The polling loop learns the result only from the flags set at
        /// the end.
        /// </summary>
        private void pokreniInstalaciju()
        {
            Config.SqlLokal lok = config.getSqlLokal();

            // Comma-separated SQL settings: instance, user, password, then "true" or "false" for
            // whether the database is updated, e.g. "SRV\\POS,sa,pw,true".
            String sqlPosParams = "";
            sqlPosParams += lok.getInstanca() + ",";
            sqlPosParams += lok.getJuzer() + ",";
            sqlPosParams += lok.getSifra() + ",";
            
            bool abdejtujeSeBaza = lok.getAbdejtujeSeBaza();
            String abdejtujeTrue = abdejtujeSeBaza.ToString().ToLower();
            sqlPosParams += abdejtujeTrue;

            ArrayList redosled = config.getTipStartera().getRedosled();
            ArrayList idIns = config.getInstalacije().getId();

            // Gives each configured installation its 1-based position in the redosled order, or
            // "0" if it is not listed. For example, ids [10,20,30] with redosled [30,10] give
            // "2,0,1". An id in redosled with no matching installation uses no number; only the
            // first matching installation takes a listed id.
            ArrayList redosledNumber = new ArrayList();
            for (int i = 0; i < idIns.Count; i++)
            {
                redosledNumber.Add("0");
            }

            int ii = 1;
            for (int j = 0; j < redosled.Count; j++)
            {
                String id = redosled[j].ToString();
                
                for (int k = 0; k < idIns.Count; k++)
                {
                    if (idIns[k].ToString().CompareTo(id) == 0)
                    {
                        redosledNumber[k] = ii.ToString();
                        ii++;
                        break;
                    }
                }

            }

            string sequence = "";
            for (int k = 0; k < redosledNumber.Count; k++)
            {
                String igg = redosledNumber[k].ToString();
                sequence += igg;
                if (k < redosledNumber.Count - 1)
                {
                    sequence += ",";
                }
            }

            int? uac = null;
            bool lua = true;
            int cbb = 0;
            int pf = 0;
            try
            {
                // GetValue returns the default 0 when a value is missing but null when the key is
                // missing. Unboxing null or a non-integer throws, the catch leaves lua true and
                // uac null, and the log then reports UAC as raised at level 0.
                object eLua = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "EnableLUA", 0);
                object eCbb = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "ConsentPromptBehaviorAdmin", 0);
                object ePf = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "PromptOnSecureDesktop", 0);
                object eCbbUser = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "ConsentPromptBehaviorUser", 0);

                int llua = (int)eLua;
                cbb = (int)eCbb;
                pf = (int)ePf;
                int cbbUser = (int)eCbbUser;

                // UAC counts as off when EnableLUA is 0 or the admin prompt behavior is 0 (elevate
                // without prompting).
                if (llua == 0 || cbb == 0)
                {
                    lua = false;
                }
                
                // The four pairs match the four positions of the Windows UAC slider, from lowest
                // (0) to highest (3). Any other combination leaves uac null, which becomes 0
                // below.
                if (cbb == 0 && pf == 0)
                {
                    uac = 0;
                }
                else if (cbb == 5 && pf == 0)
                {
                    uac = 1;
                }
                else if (cbb == 5 && pf == 1)
                {
                    uac = 2;
                }
                else if (cbb == 2 && pf == 1)
                {
                    uac = 3;
                }
                
            }
            catch
            {
            }

            if (uac == null)
            {
                uac = 0;
            }

            if (lua == true)
            {
                PorukeInstaliranjeNaMrezi poruke = PorukeInstaliranjeNaMrezi.getPorukeInstaliranjeNaMrezi();
                string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += poruke.porukaUACjePodignut(imeJezika, (int)uac);
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
            }
            else
            {
                PorukeInstaliranjeNaMrezi poruke = PorukeInstaliranjeNaMrezi.getPorukeInstaliranjeNaMrezi();
                string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += poruke.porukaUACnijePodignut(imeJezika);
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
            }

            // Rebuilds the same package path the constructor stores in the field; this local hides
            // the field inside this method.
            String odredisniFolder = config.getFolderi().getOdredisniFolder();

            String epPutanja = odredisniFolder + "\\" + GlobalneStatickeKonstante.folderPaketaNaMrezi;
            // Unquoted: with UseShellExecute false, FileName is the program itself (Process quotes it
            // for the command line where it must), and Mono finds no program of a quoted name.
            String putanja = epPutanja + "\\" + GlobalneStatickeKonstante.imeEpInstall;

            // Fixed installer switches, then the computed install order. The POS and SQL parameter
            // switches are added only for POSSTANDARD.
            string linija = "mreza=false pokrenutosamreze=false sistem=false autostart=true vidljivgui=false reinstalirati=true proizvod=3";
            linija += " redosled=" + sequence + " ";


            if (vrstaStartera == PriborStarter.TipStartera.POSSTANDARD)
            {
                linija += "posparams=false,,,,,false";
                linija += " sqlposparams=" + sqlPosParams;
            }
            try
            {
                // Starting a process under other credentials requires UseShellExecute false; the
                // domain is set only when one is configured. The password is converted by
                // EnkodirajSifru into the type StartInfo.Password takes.
                Config.JuzerKomp jk = config.getJuzerKomp();
                string kojiJuzer = jk.getJuzer();
                string sifra = jk.getSifra();
                string domen = jk.getDomen();

                Process pr = new Process();
                pr.StartInfo.FileName = putanja;
                pr.StartInfo.Arguments = linija;
                pr.StartInfo.UserName = kojiJuzer;
                DranoTo epSec = DranoTo.getDranoTo();
                pr.StartInfo.Password = epSec.EnkodirajSifru(sifra);

                if (domen.Length > 0)
                {
                    pr.StartInfo.Domain = domen;
                }
                pr.StartInfo.UseShellExecute = false;
                // The streams are redirected but not read here.
                pr.StartInfo.RedirectStandardOutput = true;
                pr.StartInfo.RedirectStandardInput = true;
                pr.StartInfo.RedirectStandardError = true;
                pr.Start();
                // WaitForExit returns false on timeout. The installer is then marked as
                // interrupted but is left running, and its exit code is not examined.
                bool nemaSuccess = pr.WaitForExit(cekanjeDaSeInstalira);
                if (nemaSuccess == false)
                {
                    prekinutoInstaliranje = true;
                }
            }
            catch (Exception ee)
            {
                string linijaStatusa = logFajlUpisPrikaz.nadjiDatumIVreme();
                linijaStatusa += " " + ee.Message;
                logFajlUpisPrikaz.upisivanjeULog(linijaStatusa, false, true);
                pukloInstaliranje = true;
            }

            // Set last, so the polling thread sees the interrupted or failed flag before it acts
            // on completion.
            zavrsenoInstaliranje = true;

        }

        /// <summary>
        /// Runs on its own thread. It resolves each id in zaRestartovanje to an install path, using
        /// getId and getPutanjaAplikacije as parallel lists at the same index. It appends the POS
        /// executable name and starts each one. Only POSSTANDARD adds paths; for any other starter
        /// no process starts and completion is signalled at once.
        /// </summary>
        private void pokreniPos()
        {
            ArrayList pokreniIDove = new ArrayList();
            ArrayList aplikacijePutanje = config.getInstalacije().getPutanjaAplikacije();
            ArrayList apID = config.getInstalacije().getId();
            ArrayList zaRestartovanje = config.getTipStartera().getZaRestartovanje();
            for (int i = 0; i < zaRestartovanje.Count; i++)
            {
                string id = zaRestartovanje[i].ToString();
                for (int k = 0; k < apID.Count; k++)
                {
                    if (apID[k].ToString().CompareTo(id) == 0)
                    {
                        string putanjaAplikacije = aplikacijePutanje[k].ToString();
                        if (vrstaStartera == PriborStarter.TipStartera.POSSTANDARD)
                        {
                            string exeIme = "";
                            exeIme = PriborStarter.NaziviStarteraIprocesa.getPosStandardExe();
                            string putanja = putanjaAplikacije + "\\" + exeIme;
                            pokreniIDove.Add(putanja);
                            break;
                        }
                    }
                }
            }
            for (int n = 0; n < pokreniIDove.Count; n++)
            {
                string putanja = pokreniIDove[n].ToString();
                try
                {

                    Process pr = new Process();
                    pr.StartInfo.FileName = putanja;
                    pr.StartInfo.Arguments = "";
                    pr.StartInfo.UseShellExecute = false;
                    pr.StartInfo.RedirectStandardOutput = true;

                    pr.Start();
                    // With a zero timeout this only checks whether the process already exited;
                    // false means it is still running.
                    bool nemaSuccess = pr.WaitForExit(0);

                    if (nemaSuccess == false)
                    {
                        pokrenutoPokretanje = true;
                    }
                }
                catch (Exception)
                {
                    pukloPokretanje = true;
                }
            }
            zavrsenoPokretanje = true;
        }

        /// <summary>
        /// Records the run's outcome: the log file is turned into SQL log entries, and a problem
        /// there downgrades the outcome to failed. The result then goes to the local starter
        /// setting and to log tables in both the local and the back-office database, each on its
        /// own connection.
        /// </summary>
        private void unesiUbazu(bool instalirano)
        {
            bool nevalidnoUnosenje = false;
            String putanjaLogFajl = logFajlUpisPrikaz.getPutanjaLogFajl();

            sqlLog.spremiZaLogUbazi(putanjaLogFajl, ref nevalidnoUnosenje);
            if (nevalidnoUnosenje == true)
            {
                instalirano = false;
            }

            abdejtovanjePosStartera(instalirano);
            abdejtovanjeKaseSQL(instalirano);
            abdejtovanjeBackOfficeSQL(instalirano);
        }

        /// <summary>
        /// Local POS connection: the configured local instance, the bazaPos catalog and SQL login
        /// credentials instead of Windows authentication. The values are joined into the string as
        /// they are.
        /// </summary>
        private string napraviKonekcijskiStrLokal()
        {
            String initCatBaza = GlobalneStatickeKonstante.bazaPos;
            Config.SqlLokal lok = config.getSqlLokal();
            string instanca = lok.getInstanca();
            string juzer = lok.getJuzer();
            string sifra = lok.getSifra();

            string konekcijskiStr = "";
            konekcijskiStr += "Data Source=" + instanca;
            konekcijskiStr += ";Initial Catalog=" + initCatBaza;
            konekcijskiStr += ";User ID=" + juzer;
            konekcijskiStr += ";Password=" + sifra;
            konekcijskiStr += ";Integrated security=false";

            return konekcijskiStr;
        }

        /// <summary>
        /// Same as the local string but with the back-office instance (getInstancaBo); catalog and
        /// credentials are identical.
        /// </summary>
        private string napraviKonekcijskiStrBackOffice()
        {
            String initCatBaza = GlobalneStatickeKonstante.bazaPos;
            Config.SqlLokal lok = config.getSqlLokal();
            string instanca = lok.getInstancaBo();
            string juzer = lok.getJuzer();
            string sifra = lok.getSifra();

            string konekcijskiStr = "";
            konekcijskiStr += "Data Source=" + instanca;
            konekcijskiStr += ";Initial Catalog=" + initCatBaza;
            konekcijskiStr += ";User ID=" + juzer;
            konekcijskiStr += ";Password=" + sifra;
            konekcijskiStr += ";Integrated security=false";

            return konekcijskiStr;
        }

        /// <summary>
        /// Opens the connection and turns any exception into false, so callers only skip their
        /// database write.
        /// </summary>
        private bool otvoriKonekciju(SqlConnection konekcija)
        {
            try
            {
                konekcija.Open();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs a command that returns no rows and reports failure as false instead of throwing.
        /// </summary>
        private bool izvrsiKomandu(SqlCommand komanda)
        {
            try
            {
                komanda.ExecuteNonQuery();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the connection and reports failure as false instead of throwing.
        /// </summary>
        private bool zatvoriKonekciju(SqlConnection konekcija)
        {
            try
            {
                konekcija.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void abdejtovanjePosStartera(bool instalirano)
        {
            string vrednost = "1";
            if (instalirano == false)
            {
                vrednost = "0";
            }
            SqlConnection konekcija = new SqlConnection(napraviKonekcijskiStrLokal());

            bool uspelo = otvoriKonekciju(konekcija);

            if (uspelo == false)
            {
                return;
            }

            SqlCommand komanda = new SqlCommand(imeProcedurePostavljanjePosStartera, konekcija);
            komanda.CommandType = CommandType.StoredProcedure;

            SqlParameter prom1 = komanda.Parameters.Add("@Tip", SqlDbType.Int);

            prom1.Direction = ParameterDirection.Input;
            prom1.Value = tipPosStartera;

            SqlParameter prom2 = komanda.Parameters.Add("@Naziv", SqlDbType.VarChar);

            prom2.Direction = ParameterDirection.Input;
            prom2.Value = nazivPosStartera;
            
            SqlParameter prom3 = komanda.Parameters.Add("@Vrednost", SqlDbType.VarChar);

            prom3.Direction = ParameterDirection.Input;
            prom3.Value = vrednost;
           
            uspelo = izvrsiKomandu(komanda);

            if (uspelo == false)
            {
                return;
            }

            zatvoriKonekciju(konekcija);

        }


        /// <summary>
        /// Writes the run's log header and entries to the local POS database. Nothing is written if
        /// the connection cannot be opened.
        /// </summary>
        private void abdejtovanjeKaseSQL(bool instalirano)
        {
            SqlConnection konekcija = new SqlConnection(napraviKonekcijskiStrLokal());
            bool uspelo = otvoriKonekciju(konekcija);

            if (uspelo == false)
            {
                return;
            }

            unosZaglavljeLog(konekcija, instalirano);

            zatvoriKonekciju(konekcija);
        }

        /// <summary>
        /// Same as abdejtovanjeKaseSQL but against the back-office instance.
        /// </summary>
        private void abdejtovanjeBackOfficeSQL(bool instalirano)
        {
            SqlConnection konekcija = new SqlConnection(napraviKonekcijskiStrBackOffice());
            bool uspelo = otvoriKonekciju(konekcija);

            if (uspelo == false)
            {
                return;
            }

            unosZaglavljeLog(konekcija, instalirano);

            zatvoriKonekciju(konekcija);
        }

        /// <summary>
        /// Inserts one log header with version, time, org unit, register number and outcome. If the
        /// procedure returns 0 and a DODAT_ID, the run's log entries are then inserted under that
        /// id. Any earlier stop leaves only the header, or nothing.
        /// </summary>
        private void unosZaglavljeLog(SqlConnection konekcija, bool instalirano)
        {
            String verzija = verzijaPos;
            DateTime? datumPokusavanja = DateTime.Now;

            Config.SqlLokal lok = config.getSqlLokal();
            String orgIdKas = lok.getOj();
            int orgIdKasInt = 0;
            try
            {
                // An org unit id that does not parse, e.g. "12a" or empty, is sent as 0; the
                // register number below is handled the same way.
                orgIdKasInt = int.Parse(orgIdKas);
            }
            catch
            { 
            }
            String brojKaseStr = lok.getBrojKase();
            int brojKaseStrInt = 0;
            try
            {
                brojKaseStrInt = int.Parse(brojKaseStr);
            }
            catch
            {
            }

            SqlCommand komanda = new SqlCommand(imeProcedureUnosZaglavljaLoga, konekcija);
            komanda.CommandType = CommandType.StoredProcedure;

            SqlParameter prom1 = komanda.Parameters.Add("@Verzija", SqlDbType.VarChar);

            prom1.Direction = ParameterDirection.Input;
            prom1.Value = verzija;

            SqlParameter prom2 = komanda.Parameters.Add("@Datum", SqlDbType.DateTime);
            prom2.Direction = ParameterDirection.Input;

            if (datumPokusavanja != null)
            {
                prom2.Value = datumPokusavanja;
            }
            else
            {
                prom2.Value = DBNull.Value;
            }

            SqlParameter prom3 = komanda.Parameters.Add("@OrgJed_ID", SqlDbType.Int);

            prom3.Direction = ParameterDirection.Input;
            prom3.Value = orgIdKasInt;

            SqlParameter prom4 = komanda.Parameters.Add("@BrojKase", SqlDbType.Int);

            prom4.Direction = ParameterDirection.Input;
            prom4.Value = brojKaseStrInt;


            SqlParameter prom5 = komanda.Parameters.Add("@Uspelo", SqlDbType.Bit);

            prom5.Direction = ParameterDirection.Input;
            prom5.Value = instalirano;

            SqlParameter prom6 = komanda.Parameters.Add("@ReturnVal", SqlDbType.Int);

            prom6.Direction = ParameterDirection.ReturnValue;

            // Fill is used instead of ExecuteNonQuery to read the procedure's result set. Because
            // the connection is already open, Fill leaves it open for unosStavkeLog.
            SqlDataAdapter da = new SqlDataAdapter(komanda);
            DataSet ds = new DataSet();
            try
            {
                da.Fill(ds);
            }
            catch (Exception)
            {
                return;
            }

            // The return value is read only after Fill has run the procedure; any value other than
            // 0 stops here without log entries.
            Int32 retVal = (Int32)prom6.Value;
            if (retVal != 0)
            {
                return;
            }

            DataTable tabela = ds.Tables[0];

            int obradjenId = 0;
            // If several rows carry a DODAT_ID, the last non-null one wins; no id means no entries
            // are inserted.
            foreach (DataRow row in tabela.Rows)
            {
                if (row["DODAT_ID"] != DBNull.Value)
                {
                    obradjenId = (int)row["DODAT_ID"];
                }
            }

            if (obradjenId == 0)
            {
                return;
            }
            unosStavkeLog(konekcija, obradjenId);
        }

        /// <summary>
        /// Inserts each prepared log entry under the given header id, one procedure call per entry.
        /// The three lists are read as parallel lists at the same index, with the count taken from
        /// the date list.
        /// </summary>
        private void unosStavkeLog(SqlConnection konekcija, int idZaglavljeUneto)
        {
            ArrayList dateVremes = sqlLog.getDatumVreme();
            ArrayList opis = sqlLog.getOpisi();
            ArrayList zapisi = sqlLog.getZapisi();

            for (int i = 0; i < dateVremes.Count; i++)
            {
                // Null dates and descriptions are sent as DBNull; the record text is always sent.
                DateTime? datVreme = (DateTime?)dateVremes[i];
                string naziv = null;
                if (opis[i] != null)
                {
                    naziv = opis[i].ToString();
                }
                string zapis = zapisi[i].ToString();

                SqlCommand komanda = new SqlCommand(imeProcedureUnosStavkeLoga, konekcija);
                komanda.CommandType = CommandType.StoredProcedure;

                SqlParameter prom1 = komanda.Parameters.Add("@FK_UpdateKaseLogZaglavlje", SqlDbType.Int);

                prom1.Direction = ParameterDirection.Input;
                prom1.Value = idZaglavljeUneto;

                SqlParameter prom2 = komanda.Parameters.Add("@DatumVreme", SqlDbType.DateTime);
                prom2.Direction = ParameterDirection.Input;

                if (datVreme != null)
                {
                    prom2.Value = datVreme;
                }
                else
                {
                    prom2.Value = DBNull.Value;
                }

                SqlParameter prom3 = komanda.Parameters.Add("@Opis", SqlDbType.NVarChar);
                prom3.Direction = ParameterDirection.Input;

                if (naziv != null)
                {
                    prom3.Value = naziv;
                }
                else
                {
                    prom3.Value = DBNull.Value;
                }

                
                SqlParameter prom4 = komanda.Parameters.Add("@Zapis", SqlDbType.NVarChar);

                prom4.Direction = ParameterDirection.Input;
                prom4.Value = zapis;
                try
                {
                    komanda.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    // The first failed insert stops the loop, so later entries are not written,
                    // while earlier ones stay stored.
                    break;
                }
            }
        }
        #endregion

    }
}
