/*
 * Copies an installation package over the network to a set of selected computers and keeps a
 * per-computer record of outcomes and errors. KopiranjeNaMrezi holds four parallel lists: selected
 * position, success flag, SpisakGresakaNaMrezi error list and error description. dodaj grows these
 * lists in step and isprazni empties them together, so nadjiIndekseZaInstaliranje must run before
 * kopirajFajlovePrekoMreze. For each selected computer, the copy deletes and recreates the
 * destination package folder. It then copies three groups of files from the application's start
 * folder and stops that computer at its first failure. Failures become GreskaNaMrezi codes, are
 * logged through LogFajlUpisPrikaz, are printed to the console when there is no visible GUI and a
 * console is attached, and at the end are turned into localized descriptions per failed computer.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using OpstiPribor;

namespace MreznoKopiranjeFajlova
{
    /// <summary>
    /// Holds the GreskaNaMrezi codes recorded for one selected computer. KopiranjeNaMrezi keeps one
    /// instance per selected position and reads the codes back when it builds that computer's error
    /// description.
    /// </summary>
    public class SpisakGresakaNaMrezi
    {
        /// <summary>
        /// Each failing helper in KopiranjeNaMrezi sets one of these codes. NEDEFINISANO is the
        /// starting value of every code variable; it has no description, so it is dropped when
        /// descriptions are joined.
        /// </summary>
        public enum GreskaNaMrezi
        {
            NEDEFINISANO,
            NIJE_OBRISAN_ODREDISNI_FOLDER,
            NIJE_OBRISAN_ODREDISNI_ISTOIMENI_FAJL,
            NIJE_NAPRAVLJEN_ODREDISNI_FOLDER,
            NIJE_KOPIRAN_MAKAR_JEDAN_FAJL,
        }

        /// <summary>
        /// Boxed GreskaNaMrezi values in the order they were added; duplicates are kept.
        /// </summary>
        private ArrayList greskeKopiranje = new ArrayList();

        public SpisakGresakaNaMrezi()
        { }

        /// <summary>
        /// Replaces the list reference instead of copying the list, so later additions and isprazni
        /// act on the caller's list.
        /// </summary>
        public void setGreskeKopiranje(ArrayList greske)
        {
            this.greskeKopiranje = greske;
        }

        /// <summary>
        /// Returns the live list, not a copy, so a later isprazni also empties what the caller
        /// holds.
        /// </summary>
        public ArrayList getGreskeKopiranje()
        {
            return this.greskeKopiranje;
        }


        public void dodajGreskaKopiranje(GreskaNaMrezi greskeKopiranje)
        {
            this.greskeKopiranje.Add(greskeKopiranje);
        }

        /// <summary>
        /// Every element must be a GreskaNaMrezi value. Otherwise the cast throws
        /// InvalidCastException partway through, and the elements before it stay appended.
        /// </summary>
        public void dodajGreskaKopiranje(ArrayList greskeKopiranje)
        {
            for (int i = 0; i < greskeKopiranje.Count; i++)
            {
                GreskaNaMrezi greska = (GreskaNaMrezi)greskeKopiranje[i];
                this.greskeKopiranje.Add(greska);
            }
        }

        /// <summary>
        /// KopiranjeNaMrezi.isprazni calls this before it drops the instance, so anyone still
        /// holding the list sees it empty.
        /// </summary>
        public void isprazni()
        {
            greskeKopiranje.Clear();
        }


    }

    public class KopiranjeNaMrezi
    {

        /// <summary>
        /// Positions into the caller's computer-name and destination-folder lists, one per selected
        /// computer. Element i of each of the other three lists belongs to element i here.
        /// </summary>
        private ArrayList indeksiZaInstaliranje = new ArrayList();
        /// <summary>
        /// Per-position success flag. dodaj sets it false, each copy run sets it true at the start,
        /// and it goes back to false at the first failure.
        /// </summary>
        private ArrayList uspeloKopiranjeFajlova = new ArrayList();
        /// <summary>
        /// One SpisakGresakaNaMrezi per position. kopirajFajlovePrekoMreze does not clear these, so
        /// codes from repeated runs pile up until nadjiIndekseZaInstaliranje or isprazni resets
        /// them.
        /// </summary>
        private ArrayList spisakGresaka = new ArrayList();
        /// <summary>
        /// Per-position localized description. dodaj sets it to an empty string, and
        /// napraviOpiseGresaka fills it only for failed positions.
        /// </summary>
        private ArrayList opisiGresaka = new ArrayList();

        /// <summary>
        /// These setters swap the list reference. A replacement must keep the same length as the
        /// other three lists, because kopirajFajlovePrekoMreze indexes all four by the same
        /// position.
        /// </summary>
        public void setIndeksiZaInstaliranje(ArrayList indeksiZaInstaliranje)
        {
            this.indeksiZaInstaliranje = indeksiZaInstaliranje;
        }

        public ArrayList getIndeksiZaInstaliranje()
        {
            return this.indeksiZaInstaliranje;
        }

        public void setUspeloKopiranjeFajlova(ArrayList uspeloKopiranjeFajlova)
        {
            this.uspeloKopiranjeFajlova = uspeloKopiranjeFajlova;
        }

        public ArrayList getUspeloKopiranjeFajlova()
        {
            return this.uspeloKopiranjeFajlova;
        }

        public void setSpisakGresaka(ArrayList spisakGresaka)
        {
            this.spisakGresaka = spisakGresaka;
        }

        public ArrayList getSpisakGresaka()
        {
            return this.spisakGresaka;
        }

        public void setOpisiGresaka(ArrayList opisiGresaka)
        {
            this.opisiGresaka = opisiGresaka;
        }

        public ArrayList getOpisiGresaka()
        {
            return this.opisiGresaka;
        }


        /// <summary>
        /// Selects the setup path. The constructor and nadjiIndekseZaInstaliranje test only these
        /// two values, so any other value sets nothing up and leaves the selection empty.
        /// </summary>
        public enum PorekloPoziva
        {
            EPINSTALL = 1,
            mrezniStarter = 2,
        }

        public KopiranjeNaMrezi()
            : this(null, null, null, null, PorekloPoziva.EPINSTALL)
        {

        }

        /// <summary>
        /// With mrezniStarter the shared copy helpers are set up here from the given source path and
        /// installation lists. The default constructor uses EPINSTALL with all arguments null, so
        /// nothing is set up in that case and the helpers must already exist before copying.
        /// </summary>
        public KopiranjeNaMrezi(string izvornaPutanja, ArrayList idNizInstalacije, ArrayList putanjaNizInstalacije, ArrayList vrstaNizInstalacije, PorekloPoziva porekloPoziva)
        {
            if (porekloPoziva == PorekloPoziva.mrezniStarter)
            {
                KopiranjeZaInstalaciju.napraviInstancu(izvornaPutanja, idNizInstalacije, putanjaNizInstalacije, vrstaNizInstalacije);
                KopiranjeFoldera.napraviInstancu();
            }
        }

        /// <summary>
        /// Rebuilds the list of selected computers from scratch. With EPINSTALL a position is added
        /// for every entry marked Uradi; with mrezniStarter only position 0 is added, no matter what
        /// instalirati holds, so instalirati may be null in that case.
        /// </summary>
        public void nadjiIndekseZaInstaliranje(ArrayList instalirati, PorekloPoziva porekloPoziva)
        {
            // Clearing first makes the method repeatable. Without it, a second call would append
            // the same positions again and grow all four lists.
            isprazni();
            if (porekloPoziva == PorekloPoziva.EPINSTALL)
            {
                for (int Z = 0; Z < instalirati.Count; Z++)
                {
                    // Each element must be a KompjuterInstalirati.Instalirati value. For example,
                    // an input of Uradi, another value, then Uradi selects positions 0 and 2, so
                    // indeksiZaInstaliranje becomes [0, 2].
                    if ((KompjuterInstalirati.Instalirati)instalirati[Z] == (KompjuterInstalirati.Instalirati.Uradi))
                        dodaj(Z);
                }
            }
            else if (porekloPoziva == PorekloPoziva.mrezniStarter)
            {
                // mrezniStarter always targets the single computer at position 0 of the caller's
                // lists.
                dodaj(0);
            }
        }

        /// <summary>
        /// Copies to every selected position in order and returns true only when no position
        /// recorded a failure. A position skipped because its destination equals the start folder
        /// counts as a success. imenaKompjutera and odredisniFolderi are indexed by the stored
        /// positions, so each must be longer than the highest selected position.
        /// </summary>
        public bool kopirajFajlovePrekoMreze(ArrayList imenaKompjutera, ArrayList odredisniFolderi, string putanjaLogFajl, TextBox logBoks, string jezikPoruke, ArrayList redosledIDinstalacije, bool vidljivGUI, bool zakacenaKonzola)
        {
            PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi = PorukeInstaliranjeNaMrezi.getPorukeInstaliranjeNaMrezi();
            LogFajlUpisPrikaz logFajlUpisPrikaz = new LogFajlUpisPrikaz(putanjaLogFajl, logBoks, jezikPoruke);
            KopiranjeZaInstalaciju kopiranjeZaInstalaciju = KopiranjeZaInstalaciju.getPriborZaKopiranje();
            KopiranjeZaInstalaciju.FajloviFolderiZaInstalaciju fajloviFolderiZaInstalaciju = KopiranjeZaInstalaciju.FajloviFolderiZaInstalaciju.getFajloviFolderiZaInstalaciju();
            // Must run before the three getters below, because they read the paths it finds for
            // the given installation order.
            fajloviFolderiZaInstalaciju.nadjiPutanjeInstalacijaZaKopiranje(redosledIDinstalacije);
            ArrayList fajlovi = fajloviFolderiZaInstalaciju.getPutanjeFajlovaZaKopiranje();
            ArrayList foldei = fajloviFolderiZaInstalaciju.getPutanjeFolderaZaKopiranje();
            ArrayList vrsteInstalacija = fajloviFolderiZaInstalaciju.getVrstaInstalacije();
            bool imaGreska = false;
            for (int i = 0; i < this.indeksiZaInstaliranje.Count; i++)
            {
                // Assigning through the indexer needs the position to exist already, so dodaj
                // (through nadjiIndekseZaInstaliranje) must have run. The flag starts true here
                // and any failure below sets it back to false.
                this.uspeloKopiranjeFajlova[i] = true;
                int indeks = (int)this.indeksiZaInstaliranje[i];
                SpisakGresakaNaMrezi spisakGresaka = (SpisakGresakaNaMrezi)this.spisakGresaka[i];
                string imeKompjutera = imenaKompjutera[indeks].ToString();
                // The timestamp plus this computer's start message goes to the log. The same text
                // is printed only when there is no visible GUI and a console is attached.
                string poslatVreme = logFajlUpisPrikaz.nadjiDatumIVreme();
                poslatVreme = poslatVreme + porukeInstaliranjeNaMrezi.porukaKopiranjeFajlovaNaMrezi(jezikPoruke, imeKompjutera);
                logFajlUpisPrikaz.upisivanjeULog(poslatVreme, false, true);
                if (!vidljivGUI)
                {
                    if (zakacenaKonzola)
                    {
                        Console.WriteLine(poslatVreme);
                    }
                }
                string odredisniFolder = odredisniFolderi[indeks].ToString();
                string folderPaketaNaMrezi = GlobalneStatickeKonstante.folderPaketaNaMrezi;
                // Destination package folder: a destination folder D and package folder name P
                // give D\P.
                string putanjaFolderNaMrezi = odredisniFolder + @"\" + folderPaketaNaMrezi;
                string putanjaStartniFolderDir = kopiranjeZaInstalaciju.getStartniFolderAplikacije();

                // Compares the destination and the start folder without regard to case. If they
                // match, deleting the destination next would delete the source files themselves.
                // The computer is therefore only logged and skipped; its flag stays true and no
                // error is recorded.
                if (putanjaFolderNaMrezi.ToLower().CompareTo(putanjaStartniFolderDir.ToLower()) == 0)
                {
                    porukaOistimDestIsorsFolderima(imeKompjutera, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
                    continue;
                }
                else
                {
                    bool moze = true;
                    SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi = SpisakGresakaNaMrezi.GreskaNaMrezi.NEDEFINISANO;
                    // The old package folder, or a file with the same path, is removed first so
                    // that every later copy lands in a fresh folder. A failure here stops this
                    // computer and moves on to the next one.
                    if (!(obrisiPostojeciOdredisniFolder(putanjaFolderNaMrezi, ref greskaNaMrezi)))
                    {
                        spisakGresaka.dodajGreskaKopiranje(greskaNaMrezi);
                        this.uspeloKopiranjeFajlova[i] = false;
                        imaGreska = true;
                        moze = false;
                        porukaOneuspesnomKopiranju(greskaNaMrezi, imeKompjutera, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
                        // This continue moves on to the next selected computer, so the remaining
                        // selected computers are still copied to and logged.
                        continue;
                    }
                    if (moze)
                    {
                        bool moze1 = true;
                        SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi1 = SpisakGresakaNaMrezi.GreskaNaMrezi.NEDEFINISANO;
                        // Recreates the now empty package folder that the three copy loops below
                        // fill.
                        if (!(napraviFolderNaMrezi(putanjaFolderNaMrezi, ref greskaNaMrezi1)))
                        {
                            spisakGresaka.dodajGreskaKopiranje(greskaNaMrezi1);
                            this.uspeloKopiranjeFajlova[i] = false;
                            imaGreska = true;
                            moze1 = false;
                            porukaOneuspesnomKopiranju(greskaNaMrezi1, imeKompjutera, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
                            continue;
                        }
                        if (moze1)
                        {

                            bool moze2 = true;
                            // First group: files listed by the copy helper. No parent folders are
                            // created for them, so each entry must sit directly in the package
                            // folder or File.Copy fails. The first failure breaks this loop and
                            // skips both later groups for this computer.
                            ArrayList fajloviKojiStizu = kopiranjeZaInstalaciju.getSpisakFajlovaZaKopiranje();
                            for (int k = 0; k < fajloviKojiStizu.Count; k++)
                            {
                                string relativnaPutanjaObicnogFajla = fajloviKojiStizu[k].ToString();
                                string putanjaIzvorFajla = putanjaStartniFolderDir + @"\" + relativnaPutanjaObicnogFajla;
                                string putanjaOdredistemFajla = putanjaFolderNaMrezi + @"\" + relativnaPutanjaObicnogFajla;
                                SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi2 = SpisakGresakaNaMrezi.GreskaNaMrezi.NEDEFINISANO;
                                if (!(kopirajFajlPrekoMreze(putanjaIzvorFajla, putanjaOdredistemFajla, ref greskaNaMrezi2)))
                                {
                                    spisakGresaka.dodajGreskaKopiranje(greskaNaMrezi2);
                                    this.uspeloKopiranjeFajlova[i] = false;
                                    imaGreska = true;
                                    moze2 = false;
                                    porukaOneuspesnomKopiranju(greskaNaMrezi2, imeKompjutera, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
                                    break;
                                }
                            }

                            if (moze2)
                            {
                                bool moze3 = true;
                                // Second group: file paths for the chosen installations, relative
                                // to the start folder, with empty entries skipped. A path that was
                                // also in the first group fails here, because File.Copy does not
                                // overwrite the copy already made.
                                for (int k = 0; k < fajlovi.Count; k++)
                                {
                                    string relativnaPutanjaObicnogFajla = fajlovi[k].ToString();
                                    if (relativnaPutanjaObicnogFajla.Length != 0)
                                    {
                                        string putanjaIzvorFajla = putanjaStartniFolderDir + @"\" + relativnaPutanjaObicnogFajla;
                                        string putanjaOdredistemFajla = putanjaFolderNaMrezi + @"\" + relativnaPutanjaObicnogFajla;

                                        // Parent folder of the destination file: for D\P\sub\a.dll
                                        // it is D\P\sub. It is created before the copy because
                                        // File.Copy does not create folders.
                                        string dirOdredisni = Path.GetDirectoryName(putanjaOdredistemFajla);

                                        SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi3 = SpisakGresakaNaMrezi.GreskaNaMrezi.NEDEFINISANO;
                                        if (!(napraviFolderNaMrezi(dirOdredisni, ref greskaNaMrezi3)))
                                        {
                                            spisakGresaka.dodajGreskaKopiranje(greskaNaMrezi3);
                                            this.uspeloKopiranjeFajlova[i] = false;
                                            imaGreska = true;
                                            moze3 = false;
                                            porukaOneuspesnomKopiranju(greskaNaMrezi3, imeKompjutera, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
                                            break;
                                        }

                                        SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi4 = SpisakGresakaNaMrezi.GreskaNaMrezi.NEDEFINISANO;
                                        if (!(kopirajFajlPrekoMreze(putanjaIzvorFajla, putanjaOdredistemFajla, ref greskaNaMrezi4)))
                                        {
                                            spisakGresaka.dodajGreskaKopiranje(greskaNaMrezi4);
                                            this.uspeloKopiranjeFajlova[i] = false;
                                            imaGreska = true;
                                            moze3 = false;
                                            porukaOneuspesnomKopiranju(greskaNaMrezi4, imeKompjutera, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
                                            break;
                                        }
                                    }
                                }

                                if (moze3)
                                {
                                    bool moze4 = true;
                                    // Third group: whole folders relative to the start folder.
                                    // Their files are listed and copied one by one under the same
                                    // relative layout.
                                    for (int k = 0; k < foldei.Count; k++)
                                    {
                                        string relativnaPutanjaFoldera = foldei[k].ToString();
                                        if (relativnaPutanjaFoldera.Length != 0)
                                        {
                                            string putanjaIzvorFoldera = putanjaStartniFolderDir + @"\" + relativnaPutanjaFoldera;
                                            string putanjaOdredistemFoldera = putanjaFolderNaMrezi + @"\" + relativnaPutanjaFoldera;
                                            ArrayList fajloviZaKopiranje = new ArrayList();
                                            ArrayList fajloviPutanjaZaKopiranje = new ArrayList();
                                            // kop is the length of the source folder path and is
                                            // passed along with both folder paths. The call fills
                                            // the two lists, and element ks of the first is copied
                                            // to element ks of the second.
                                            int kop = putanjaIzvorFoldera.Length;
                                            KopiranjeFoldera.getKopiranjeFoldera().NadjiSpisakFajlovaUFolderu(fajloviZaKopiranje, fajloviPutanjaZaKopiranje, kop, putanjaOdredistemFoldera, putanjaIzvorFoldera);

                                            for (int ks = 0; ks < fajloviZaKopiranje.Count; ks++)
                                            {
                                                string putanjaIzvorObicnogFajla = fajloviZaKopiranje[ks].ToString();
                                                string putanjaOdredistemObicnogFajla = fajloviPutanjaZaKopiranje[ks].ToString();
                                                string dirOdredisni = Path.GetDirectoryName(putanjaOdredistemObicnogFajla);

                                                SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezijaNaMrezi4 = SpisakGresakaNaMrezi.GreskaNaMrezi.NEDEFINISANO;
                                                if (!(napraviFolderNaMrezi(dirOdredisni, ref greskaNaMrezijaNaMrezi4)))
                                                {
                                                    spisakGresaka.dodajGreskaKopiranje(greskaNaMrezijaNaMrezi4);
                                                    this.uspeloKopiranjeFajlova[i] = false;
                                                    imaGreska = true;
                                                    moze4 = false;
                                                    porukaOneuspesnomKopiranju(greskaNaMrezijaNaMrezi4, imeKompjutera, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
                                                    break;
                                                }

                                                SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezijaNaMrezi5 = SpisakGresakaNaMrezi.GreskaNaMrezi.NEDEFINISANO;
                                                if (!(kopirajFajlPrekoMreze(putanjaIzvorObicnogFajla, putanjaOdredistemObicnogFajla, ref greskaNaMrezijaNaMrezi5)))
                                                {
                                                    spisakGresaka.dodajGreskaKopiranje(greskaNaMrezijaNaMrezi5);
                                                    this.uspeloKopiranjeFajlova[i] = false;
                                                    imaGreska = true;
                                                    moze4 = false;
                                                    porukaOneuspesnomKopiranju(greskaNaMrezijaNaMrezi5, imeKompjutera, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
                                                    break;
                                                }
                                            }
                                            // An inner failure only breaks the file loop, so this
                                            // second break also stops the folder loop.
                                            if (!(moze4))
                                                break;
                                        }
                                    }
                                    // Success is logged only when all three groups finished for
                                    // this computer without a failure.
                                    if ((moze4) && ((bool)this.uspeloKopiranjeFajlova[i]))
                                    {
                                        poslatVreme = logFajlUpisPrikaz.nadjiDatumIVreme();
                                        poslatVreme = poslatVreme + porukeInstaliranjeNaMrezi.porukaUspeloKopiranjeNaMrezi(jezikPoruke, imeKompjutera);
                                        logFajlUpisPrikaz.upisivanjeULog(poslatVreme, false, true);
                                        if (!vidljivGUI)
                                        {
                                            if (zakacenaKonzola)
                                            {
                                                Console.WriteLine(poslatVreme);
                                            }

                                        }
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Descriptions are built only when some computer failed. Successful positions keep
            // whatever description they already had.
            if (imaGreska)
            {
                napraviOpiseGresaka(imenaKompjutera, porukeInstaliranjeNaMrezi, jezikPoruke);
            }
            return !(imaGreska);
        }

        /// <summary>
        /// Logs with a timestamp that this computer's destination is the start folder. It prints
        /// the same text under the same GUI and console conditions as the other messages.
        /// </summary>
        private void porukaOistimDestIsorsFolderima(string imeKompjutera, LogFajlUpisPrikaz logFajlUpisPrikaz, PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi, string jezikPoruke, bool vidljivGUI, bool zakacenaKonzola)
        {
            string poslatVreme = logFajlUpisPrikaz.nadjiDatumIVreme();
            poslatVreme = poslatVreme + porukeInstaliranjeNaMrezi.porukaOistimSorsIdestFolderima(jezikPoruke, imeKompjutera);
            logFajlUpisPrikaz.upisivanjeULog(poslatVreme, false, true);
            if (!vidljivGUI)
            {
                if (zakacenaKonzola)
                {
                    Console.WriteLine(poslatVreme);
                }
            }
        }

        /// <summary>
        /// Builds a two-line entry. The first line is the timestamp, a space and the description of
        /// the code, followed by CRLF. The second line is the timestamp again and the failure
        /// message naming the computer. The whole entry goes to the log and, under the usual
        /// conditions, to the console.
        /// </summary>
        private void porukaOneuspesnomKopiranju(SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi, string imeKompjutera, LogFajlUpisPrikaz logFajlUpisPrikaz, PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi, string jezikPoruke, bool vidljivGUI, bool zakacenaKonzola)
        {
            string opisGreske = opisJedneGreskePriKopiranjuFajlova(greskaNaMrezi, porukeInstaliranjeNaMrezi, jezikPoruke);
            string poslatVreme = logFajlUpisPrikaz.nadjiDatumIVreme();
            string porukaZaLog = poslatVreme;
            porukaZaLog = porukaZaLog + " " + opisGreske + "\r\n";
            porukaZaLog = porukaZaLog + poslatVreme;
            porukaZaLog = porukaZaLog + porukeInstaliranjeNaMrezi.porukaNijeUspeloKopiranjeNaMrezi(jezikPoruke, imeKompjutera);
            logFajlUpisPrikaz.upisivanjeULog(porukaZaLog, false, true);
            if (!vidljivGUI)
            {
                if (zakacenaKonzola)
                {
                    Console.WriteLine(porukaZaLog);
                }
            }
        }

        /// <summary>
        /// Same two-line layout as porukaOneuspesnomKopiranju, but the second line reports that the
        /// given destination folder does not exist.
        /// </summary>
        private void porukaOnevidljivostiOdredisnogFoldera(SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi, string odredisniFolder, LogFajlUpisPrikaz logFajlUpisPrikaz, PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi, string jezikPoruke, bool vidljivGUI, bool zakacenaKonzola)
        {
            string opisGreske = opisJedneGreskePriKopiranjuFajlova(greskaNaMrezi, porukeInstaliranjeNaMrezi, jezikPoruke);
            string poslatVreme = logFajlUpisPrikaz.nadjiDatumIVreme();
            string porukaZaLog = poslatVreme;
            porukaZaLog = porukaZaLog + " " + opisGreske + "\r\n";
            porukaZaLog = porukaZaLog + poslatVreme;
            porukaZaLog = porukaZaLog + porukeInstaliranjeNaMrezi.porukaNePostojiMrezniFolder(jezikPoruke, odredisniFolder);
            logFajlUpisPrikaz.upisivanjeULog(porukaZaLog, false, true);
            if (!vidljivGUI)
            {
                if (zakacenaKonzola)
                {
                    Console.WriteLine(porukaZaLog);
                }
            }
        }

        /// <summary>
        /// Returns true when the path ends up free: after deleting an existing folder with all its
        /// contents, after deleting a file with that exact path, or when nothing was there. The
        /// file is removed because Directory.CreateDirectory fails on a path taken by a file. Any
        /// exception sets the matching code and returns false.
        /// </summary>
        private bool obrisiPostojeciOdredisniFolder(string odredisniFolderNaMrezi, ref SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi)
        {
            if (Directory.Exists(odredisniFolderNaMrezi))
            {
                try
                {
                    Directory.Delete(odredisniFolderNaMrezi, true);
                }
                catch
                {
                    greskaNaMrezi = SpisakGresakaNaMrezi.GreskaNaMrezi.NIJE_OBRISAN_ODREDISNI_FOLDER;
                    return false;
                }
            }
            else
            {
                if (File.Exists(odredisniFolderNaMrezi))
                {
                    try
                    {
                        File.Delete(odredisniFolderNaMrezi);
                    }
                    catch
                    {
                        greskaNaMrezi = SpisakGresakaNaMrezi.GreskaNaMrezi.NIJE_OBRISAN_ODREDISNI_ISTOIMENI_FAJL;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parent folders and succeeds when the
        /// folder already exists. That lets the caller use this for each file's parent folder
        /// without checking first. Any exception becomes NIJE_NAPRAVLJEN_ODREDISNI_FOLDER.
        /// </summary>
        private bool napraviFolderNaMrezi(string odredisniFolderNaMrezi, ref SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi)
        {
            try
            {
                Directory.CreateDirectory(odredisniFolderNaMrezi);
            }
            catch
            {
                greskaNaMrezi = SpisakGresakaNaMrezi.GreskaNaMrezi.NIJE_NAPRAVLJEN_ODREDISNI_FOLDER;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the File.Copy overload that throws when the destination already exists. That
        /// exception and any other become NIJE_KOPIRAN_MAKAR_JEDAN_FAJL.
        /// </summary>
        private bool kopirajFajlPrekoMreze(string putanjaFajlaZaKopiranje, string putanjaOdredisnogFajla, ref SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi)
        {
            try
            {
                File.Copy(putanjaFajlaZaKopiranje, putanjaOdredisnogFajla);
            }
            catch
            {
                greskaNaMrezi = SpisakGresakaNaMrezi.GreskaNaMrezi.NIJE_KOPIRAN_MAKAR_JEDAN_FAJL;
                return false;
            }
            return true;
        }

        /// <summary>
        /// For each failed position, joins its recorded codes into one description and wraps it
        /// with the computer name. The result goes into opisiGresaka at the same position.
        /// </summary>
        private void napraviOpiseGresaka(ArrayList imenaKompjutera, PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi, string jezikPoruke)
        {
            for (int i = 0; i < this.indeksiZaInstaliranje.Count; i++)
            {
                int indeks = (int)this.indeksiZaInstaliranje[i];
                
                if (!((bool)this.uspeloKopiranjeFajlova[i]))
                {
                    string imeKompjutera = imenaKompjutera[indeks].ToString();
                    ArrayList grekeKopiranje = ((SpisakGresakaNaMrezi)this.spisakGresaka[i]).getGreskeKopiranje();
                    string opisSpojeneGreske = opisiGreskePriKopiranjuFajlova(grekeKopiranje, porukeInstaliranjeNaMrezi, jezikPoruke);
                    string porukaKompjuterIGreska = porukeInstaliranjeNaMrezi.porukaOpisGreske(jezikPoruke, imeKompjutera, opisSpojeneGreske);
                    this.opisiGresaka[i] = porukaKompjuterIGreska;
                }
            }
        }

        /// <summary>
        /// Maps each code to its description, drops empty ones and joins the rest with ", ". For
        /// example, NIJE_OBRISAN_ODREDISNI_FOLDER, NEDEFINISANO and NIJE_KOPIRAN_MAKAR_JEDAN_FAJL
        /// give two descriptions with one separator between them. An empty list gives an empty
        /// string.
        /// </summary>
        private string opisiGreskePriKopiranjuFajlova(ArrayList greskeKopiranje, PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi, string jezikPoruke)
        {
            string opisSvihGresakaPriKopiranjuFajlova = "";
            ArrayList opisiGreskePriKopiranjuFajlova = new ArrayList();
            for (int i = 0; i < greskeKopiranje.Count; i++)
            {
                SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi = (SpisakGresakaNaMrezi.GreskaNaMrezi)greskeKopiranje[i];
                string opisJeneGreske = opisJedneGreskePriKopiranjuFajlova(greskaNaMrezi, porukeInstaliranjeNaMrezi, jezikPoruke);
                if (opisJeneGreske.Length > 0)
                    opisiGreskePriKopiranjuFajlova.Add(opisJeneGreske);
            }
            for (int i = 0; i < opisiGreskePriKopiranjuFajlova.Count; i++)
            {
                string opisGreske = opisiGreskePriKopiranjuFajlova[i].ToString();
                opisSvihGresakaPriKopiranjuFajlova = opisSvihGresakaPriKopiranjuFajlova + opisGreske;
                // The separator goes only between items, so none trails the last description.
                if (i < opisiGreskePriKopiranjuFajlova.Count - 1)
                    opisSvihGresakaPriKopiranjuFajlova = opisSvihGresakaPriKopiranjuFajlova + ", ";
            }
            return opisSvihGresakaPriKopiranjuFajlova;
        }

        /// <summary>
        /// Returns the localized description for each of the four failure codes, and an empty
        /// string for NEDEFINISANO or any other value.
        /// </summary>
        private string opisJedneGreskePriKopiranjuFajlova(SpisakGresakaNaMrezi.GreskaNaMrezi greskaNaMrezi, PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi, string jezikPoruke)
        {
            string opisGreske = "";
            if (greskaNaMrezi == SpisakGresakaNaMrezi.GreskaNaMrezi.NIJE_OBRISAN_ODREDISNI_FOLDER)
            {
                opisGreske = opisGreske + porukeInstaliranjeNaMrezi.porukaOpisGreskeNeobrisanOdredisniFolder(jezikPoruke);
                return opisGreske;
            }
            if (greskaNaMrezi == SpisakGresakaNaMrezi.GreskaNaMrezi.NIJE_OBRISAN_ODREDISNI_ISTOIMENI_FAJL)
            {
                opisGreske = opisGreske + porukeInstaliranjeNaMrezi.porukaOpisGreskeNeobrisanFajlKaoOdredisniFolder(jezikPoruke);
                return opisGreske;
            }
            if (greskaNaMrezi == SpisakGresakaNaMrezi.GreskaNaMrezi.NIJE_NAPRAVLJEN_ODREDISNI_FOLDER)
            {
                opisGreske = opisGreske + porukeInstaliranjeNaMrezi.porukaOpisGreskeNenapravljenOdredisniFolder(jezikPoruke);
                return opisGreske;
            }
            if (greskaNaMrezi == SpisakGresakaNaMrezi.GreskaNaMrezi.NIJE_KOPIRAN_MAKAR_JEDAN_FAJL)
            {
                opisGreske = opisGreske + porukeInstaliranjeNaMrezi.porukaOpisGreskeMakarJedanNekopiranFajl(jezikPoruke);
                return opisGreske;
            }
            return opisGreske;
        }


        /// <summary>
        /// Appends one entry to each of the four parallel lists so that they keep the same length:
        /// the position, a false flag, a new empty error list and an empty description.
        /// </summary>
        public void dodaj(int indeks)
        {
            indeksiZaInstaliranje.Add(indeks);
            uspeloKopiranjeFajlova.Add(false);
            SpisakGresakaNaMrezi gresakaNaMrezi = new SpisakGresakaNaMrezi();
            spisakGresaka.Add(gresakaNaMrezi);
            opisiGresaka.Add("");

        }

        /// <summary>
        /// Each error list is emptied before the outer list is cleared, so SpisakGresakaNaMrezi
        /// objects obtained earlier through getSpisakGresaka come back empty as well.
        /// </summary>
        public void isprazni()
        {
            indeksiZaInstaliranje.Clear();
            uspeloKopiranjeFajlova.Clear();
            for (int i = 0; i < this.spisakGresaka.Count; i++)
            {
                SpisakGresakaNaMrezi zaBrisanje = (SpisakGresakaNaMrezi)this.spisakGresaka[i];
                zaBrisanje.isprazni();
            }
            spisakGresaka.Clear();
            opisiGresaka.Clear();
        }





    }
}
