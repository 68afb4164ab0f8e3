/*
 * Builds the status and error texts for copying files to network computers, writes log lines to a
 * text file and, when one is given, to a WinForms TextBox, stamps them with a date and time in the
 * chosen language's format, and maps install-kind strings to an enum. PorukeInstaliranjeNaMrezi is
 * used through one shared instance; each of its methods returns a text picked by a language key
 * and makes one pomeriStandardno call on ProgresBarPodrska. LogFajlUpisPrikaz fixes its log path,
 * optional box and language when it is built. upisivanjeULogFajlAkoJeUACpodignutIkliknutoDA reads
 * the log file back, so that file must already exist, and it appends only after a
 * "(UAC-ELEVATED-TO-" marker from porukaUACjePodignut has been written there.
 */
namespace OpstiPribor
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Every message method checks the language key against the supported languages in a fixed
    /// order with String.CompareTo, so the comparison is culture-sensitive and the first match
    /// wins. A key that matches nothing gives an empty string, and the pomeriStandardno call is
    /// still made. A null key throws NullReferenceException on the first CompareTo, before any text
    /// is built.
    /// </summary>
    public class PorukeInstaliranjeNaMrezi
    {
        // Konstruktor klase je privatan
        private PorukeInstaliranjeNaMrezi()
        {
        }
        // Simboličko ime jedinog objekta ove klase
        private static PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi;
        // Ovaj objekat se može pristupiti samo preko ove funkcije
        public static PorukeInstaliranjeNaMrezi getPorukeInstaliranjeNaMrezi()
        {
            // The instance is created on the first call and the same object is returned after
            // that. The private constructor means this is the only place an instance can come
            // from.
            if (porukeInstaliranjeNaMrezi == null)
            {
                porukeInstaliranjeNaMrezi = new PorukeInstaliranjeNaMrezi();
            }
            return porukeInstaliranjeNaMrezi;
        }

        #region Podrska javlajnu poruka
        /// <summary>
        /// Builds the "copying in progress" text for computer imeKompjutera. Unlike the success and
        /// failure texts, it ends in "..." with no "\r\n". In a log box the line break then comes
        /// only from upisUlogTekstBoks, unless bezNovogRedaNaKraju is set.
        /// </summary>
        public string porukaKopiranjeFajlovaNaMrezi(string jezik, string imeKompjutera)
        {
            // Appending to an empty string makes the result exactly the chosen branch text, or ""
            // when no branch matched.
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                porukica += " У току је копирање на компјутер " + imeKompjutera + ". Сачекајте...";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                porukica += " U toku je kopiranje na kompjuter " + imeKompjutera + ". Sačekajte...";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                porukica += " Files are coping on computer " + imeKompjutera + ". Please, waite...";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                porukica += " Files are coping on computer " + imeKompjutera + ". Please, waite...";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                porukica += "*D U toku je kopiranje na kompjuter " + imeKompjutera + ". Sačekajte...";
            }
            // Runs once per call after the language chain, whichever branch matched, including the
            // case where nothing matched and an empty string is returned.
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// Returns the success text with a trailing "\r\n". For example, serbianLatin and "PC1"
        /// give " Uspešno završeno kopiranje na kompjuter PC1\r\n". In upisUlogTekstBoks with
        /// bezNovogRedaNaKraju false, that built-in break plus the added one leave an empty line
        /// after the message.
        /// </summary>
        public string porukaUspeloKopiranjeNaMrezi(string jezik, string imeKompjutera)
        {
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                porukica += " Успешно завршено копирање фајлова на компјутер " + imeKompjutera + "\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                porukica += " Uspešno završeno kopiranje na kompjuter " + imeKompjutera + "\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                porukica += " Files are copied on computer " + imeKompjutera + "\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                porukica += " Files are copied on computer " + imeKompjutera + "\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                porukica += "*D Uspešno završeno kopiranje na kompjuter " + imeKompjutera + "\r\n";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// Failure counterpart of porukaUspeloKopiranjeNaMrezi, with the same leading space, the
        /// same trailing "\r\n" and the same language order.
        /// </summary>
        public string porukaNijeUspeloKopiranjeNaMrezi(string jezik, string imeKompjutera)
        {
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                porukica += " Није успело копирање на компјутер " + imeKompjutera + "\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                porukica += " Nije uspelo kopiranje na kompjuter " + imeKompjutera + "\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                porukica += " Files are not copied on computer " + imeKompjutera + "\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                porukica += " Files are not copied on computer " + imeKompjutera + "\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // NEmacki
                porukica += "*D Nije uspelo kopiranje na kompjuter " + imeKompjutera + "\r\n";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// mrezniFolder is inserted as given, with no trimming or quoting. The English texts place
        /// the path mid-sentence, and the Serbian texts place it at the end before "\r\n".
        /// </summary>
        public string porukaNePostojiMrezniFolder(string jezik, string mrezniFolder)
        {
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                porukica += " ПРОБЛЕМ: Није на мрежи видљив одредишни фолдер " + mrezniFolder + "\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                porukica += " PROBLEM: Nije na mreži vidljiv odredišni folder " + mrezniFolder + "\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                porukica += " PROBLEM: Destination folder " + mrezniFolder + " is not visible on network.\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                porukica += " PROBLEM: Destination folder " + mrezniFolder + " is not visible on network.\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                porukica += "*D PROBLEM: Nije na mreži vidljiv odredišni folder " + mrezniFolder + "\r\n";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// Positive counterpart of porukaNePostojiMrezniFolder, built the same way with a trailing
        /// "\r\n".
        /// </summary>
        public string porukaPostojiMrezniFolder(string jezik, string mrezniFolder)
        {
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                porukica += " УСПЕХ: Нађен је на мрежи одредишни фолдер " + mrezniFolder + " (видљив је)\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                porukica += " USPEH: Nađen je na mreži odredišni folder " + mrezniFolder + " (vidljiv je)\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                porukica += " SUCCESS: Destination folder " + mrezniFolder + " is found on network (visible).\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                porukica += " SUCCESS: Destination folder " + mrezniFolder + " is found on network (visible).\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                porukica += "*D USPEH: Nađen je na mreži odredišni folder " + mrezniFolder + " (vidljiv je)\r\n";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// Reports that deleting and writing in mrezniFolder are allowed. The method only formats
        /// the text and does not check any rights itself.
        /// </summary>
        public string porukaPostojeWritePravaNadFolderom(string jezik, string mrezniFolder)
        {
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                porukica += " УСПЕХ: Над одредишним фолдером " + mrezniFolder + " постоје права брисања и уписивања\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                porukica += " USPEH: Nad odredišnim folderom " + mrezniFolder + " postoje prava brisanja i upisivanja\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                porukica += " SUCCESS: Deleting and writning in destination folder " + mrezniFolder + " is permitted.\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                porukica += " SUCCESS: Deleting and writning in destination folder " + mrezniFolder + " is permitted.\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                porukica += "*D USPEH: Nad odredišnim folderom " + mrezniFolder + " postoje prava brisanja i upisivanja\r\n";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// Negative counterpart of porukaPostojeWritePravaNadFolderom, with the same parameters and
        /// layout.
        /// </summary>
        public string porukaNePostojeWritePravaNadFolderom(string jezik, string mrezniFolder)
        {
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                porukica += " ПРОБЛЕМ: Над одредишним фолдером " + mrezniFolder + " не постоје права брисања и уписивања\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                porukica += " PROBLEM: Nad odredišnim folderom " + mrezniFolder + " ne postoje prava brisanja i upisivanja\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                porukica += " PROBLEM: Deleting and writning in destination folder " + mrezniFolder + " is not permitted.\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                porukica += " PROBLEM: Deleting and writning in destination folder " + mrezniFolder + " is not permitted.\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                porukica += "*D PROBLEM: Nad odredišnim folderom " + mrezniFolder + " ne postoje prava brisanja i upisivanja\r\n";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// Takes only the language key. The text is fixed and ends in "\r\n".
        /// </summary>
        public string porukaNijePokrenutaInstalacijaNoveVerzije(string jezik)
        {
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {// Srpski Ćirilica
                porukica += " ПРОБЛЕМ: Није покренута инсталација нове верзије.\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {// Srpski Latinica
                porukica += " PROBLEM: Nije pokrenuta isntalacija nove verzije\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {// Engleski
                porukica += " PROBLEM: New version installation is not started.\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {// Engleski
                porukica += " PROBLEM: New version installation is not started.\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {// Nemacki
                porukica += "*D PROBLEM: Nije pokrenuta isntalacija nove verzije\r\n";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// Works in two stages: first it builds izrazNivo, the level number with a
        /// language-dependent suffix, and then it embeds both izrazNivo and the bare number in the
        /// message.
        /// </summary>
        public string porukaUACjePodignut(string jezik, int nivo)
        {
            // Stays "" when nivo is not 1, 2 or 3, or when the language matches none of the
            // branches.
            string izrazNivo = "";
            // For level 1 only the Serbian keys add a suffix ("-ви" or "-vi"); the English and
            // nemacki keys get the bare number "1".
            if (nivo == 1)
            {
                if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
                {
                    izrazNivo += nivo.ToString() + "-ви";
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
                {
                    izrazNivo += nivo.ToString() + "-vi";
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
                {
                    izrazNivo += nivo.ToString(); ;
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
                {
                    izrazNivo += nivo.ToString(); ;
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
                {
                    izrazNivo += nivo.ToString(); ;
                }
            }
            else if (nivo == 2)
            {
                // For level 2 the Serbian keys and the nemacki key add a suffix ("-ги" or "-gi"),
                // while both English keys get the bare "2".
                if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
                {
                    izrazNivo += nivo.ToString() + "-ги";
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
                {
                    izrazNivo += nivo.ToString() + "-gi";
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
                {
                    izrazNivo += nivo.ToString(); ;
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
                {
                    izrazNivo += nivo.ToString(); ;
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
                {
                    izrazNivo += nivo.ToString() + "-gi";
                }
            }
            else if (nivo == 3)
            {
                // For level 3 the Serbian keys and the nemacki key add "-ћи" or "-ći"; both
                // English keys again get the bare "3".
                if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
                {
                    izrazNivo += nivo.ToString() + "-ћи";
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
                {
                    izrazNivo += nivo.ToString() + "-ći";
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
                {
                    izrazNivo += nivo.ToString(); ;
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
                {
                    izrazNivo += nivo.ToString(); ;
                }
                else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
                {
                    izrazNivo += nivo.ToString() + "-ći";
                }
            }

            // Second stage: picks the message by the same language key and places izrazNivo where
            // the level is read out.
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {// Srpski Ćirilica
                // The marker "(UAC-ELEVATED-TO-" + nivo always uses the raw number, not izrazNivo,
                // so it is written even when izrazNivo is empty. For example, nivo 5 in engleskiUS
                // gives " PROBABLE STATE: UAC level is elevated. UAC level is
                // (UAC-ELEVATED-TO-5)\r\n". That marker prefix is what
                // upisivanjeULogFajlAkoJeUACpodignutIkliknutoDA looks for.
                porukica += " ВЕРОВАТНО СТАЊЕ: УАЦ је подигнут. УАЦ ниво је " + izrazNivo + " (UAC-ELEVATED-TO-" + nivo.ToString() + ")\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {// Srpski Latinica
                porukica += " VEROVATNO STANJE: UAC je podignut. UAC nivo је " + izrazNivo + " (UAC-ELEVATED-TO-" + nivo.ToString() + ")\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {// Engleski
                porukica += " PROBABLE STATE: UAC level is elevated. UAC level is " + izrazNivo + " (UAC-ELEVATED-TO-" + nivo.ToString() + ")\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {// Engleski
                porukica += " PROBABLE STATE: UAC level is elevated UAC level is " + izrazNivo + " (UAC-ELEVATED-TO-" + nivo.ToString() + ")\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {// Nemacki
                porukica += "*D VEROVATNO STANJE: UAC je podignut. UAC nivo је " + izrazNivo + " (UAC-ELEVATED-TO-" + nivo.ToString() + ")\r\n";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// The marker here, "(UAC-NOT-ELEVATED-SET-TO-0)", does not contain "(UAC-ELEVATED-TO-" as
        /// a substring. Logging this message therefore does not satisfy the check in
        /// upisivanjeULogFajlAkoJeUACpodignutIkliknutoDA.
        /// </summary>
        public string porukaUACnijePodignut(string jezik)
        {
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {// Srpski Ćirilica
                porukica += " ВЕРОВАТНО СТАЊЕ: УАЦ није подигнут. УАЦ ниво је 0-ти. (UAC-NOT-ELEVATED-SET-TO-0)\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {// Srpski Latinica
                porukica += " VEROVATNO STANJE: UAC nije podignut. UAC nivo je 0-ti. (UAC-NOT-ELEVATED-SET-TO-0)\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {// Engleski
                porukica += " PROBABLE STATE: UAC level is not elevated. UAC level is 0. (UAC-NOT-ELEVATED-SET-TO-0)\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {// Engleski
                porukica += " PROBABLE STATE: UAC level is not elevated. UAC level is 0. (UAC-NOT-ELEVATED-SET-TO-0)\r\n";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {// Nemacki
                porukica += "*D  VEROVATNO STANJE: UAC nije podignut. UAC nivo je 0-ti. (UAC-NOT-ELEVATED-SET-TO-0)\r\n";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// Ends with the "(UAC-ACCEPTED)" marker and has no trailing "\r\n", so the line break is
        /// left to the writer.
        /// </summary>
        public string porukaUACjeKliknutDA(string jezik)
        {
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {// Srpski Ćirilica
                porukica += " ВЕРОВАТНО СТАЊЕ: Корисник је на УАЦ дијалогу дозволио инсталацију (Кликнуо на ДА). (UAC-ACCEPTED)";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {// Srpski Latinica
                porukica += " VEROVATNO STANJE: Korisnik je na UAC dijalogu dozvolio instalaciju (Kliknuo na DA) (UAC-ACCEPTED)";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {// Engleski
                porukica += " PROBABLE STATE: User accepted this installation on UAC dialog (clicked on YES). (UAC-ACCEPTED)";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {// Engleski
                porukica += " PROBABLE STATE: User accepted this installation on UAC dialog (clicked on YES). (UAC-ACCEPTED)";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {// Nemacki
                porukica += "*D VEROVATNO STANJE: Korisnik je na UAC dijalogu dozvolio instalaciju (Kliknuo na DA) (UAC-ACCEPTED)";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// Joins the computer name and the description with ";" and a space. For example,
        /// engleskiUS, "PC1" and "X" give " PROBLEM: Computer PC1; X". opis is appended as given,
        /// with no trailing line break.
        /// </summary>
        public string porukaOpisGreske(string jezik, string imeKompjutera, string opis)
        {
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                porukica += " ПРОБЛЕМ: Компјутер " + imeKompjutera + ";" + " " + opis;
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                porukica += " PROBLEM: Kompjuter " + imeKompjutera + ";" + " " + opis;
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                porukica += " PROBLEM: Computer " + imeKompjutera + ";" + " " + opis;
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                porukica += " PROBLEM: Computer " + imeKompjutera + ";" + " " + opis;
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                porukica += "*D PROBLEM: Kompjuter " + imeKompjutera + ";" + " " + opis;
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        /// <summary>
        /// The reason texts from here to porukaOpisGreskeMakarJedanNekopiranFajl have no leading
        /// space and no "\r\n", unlike the other messages. They fit as the opis argument of
        /// porukaOpisGreske, which supplies the "; " separator.
        /// </summary>
        public string porukaOpisGreskeNeobrisanOdredisniFolder(string jezik)
        {
            string razlog = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                razlog += "Није обрисан претходни одредишни фолдер";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                razlog += "Nije obrisan prethodni odredišni folder";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                razlog += "It is not deleted destination folder";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                razlog += "It is not deleted destination folder";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                razlog += "*D Nije obrisan prethodni odredišni folder";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return razlog;
        }
        /// <summary>
        /// Reason text for a leftover file that has the same name as the destination folder; it has
        /// the same shape as the other reason texts.
        /// </summary>
        public string porukaOpisGreskeNeobrisanFajlKaoOdredisniFolder(string jezik)
        {
            string razlog = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                razlog += "Није обрисан претходни фајл истог имена као и одредишни фолдер";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                razlog += "Nije obrisan prethodni fajl istog imena kao i odredišni folder";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                razlog += "It is not deleted file with the same name as destination folder";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                razlog += "It is not deleted file with the same name as destination folder";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                razlog += "*D Nije obrisan prethodni fajl istog imena kao i odredišni folder";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return razlog;
        }
        /// <summary>
        /// Reason text for a destination folder that was not created; it has no leading space or
        /// line break.
        /// </summary>
        public string porukaOpisGreskeNenapravljenOdredisniFolder(string jezik)
        {
            string razlog = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                razlog += "Није направљен нови одредишни фолдер на мрежи";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                razlog += "Nije napravljen novi odredišni folder na mreži";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                razlog += "It is not created destination folder";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                razlog += "It is not created destination folder";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                razlog += "*D Nije napravljen novi odredišni folder na mreži";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return razlog;
        }
        /// <summary>
        /// Reason text for at least one file that was not copied into the new destination folder.
        /// </summary>
        public string porukaOpisGreskeMakarJedanNekopiranFajl(string jezik)
        {
            string razlog = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                razlog += "Није копиран најмање један фајл у нови одредишни фолдер на мрежи";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                razlog += "Nije kopiran najmanje jedan fajl u novi odredišni folder na mreži";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                razlog += "It is not copied at least one file in destination folder";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                razlog += "It is not copied at least one file in destination folder";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                razlog += "*D Nije kopiran najmanje jedan fajl u novi odredišni folder na mreži";
            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return razlog;
        }
        /// <summary>
        /// Builds the text for identical source and destination folders on imeKompjutera. It has a
        /// leading space and no trailing "\r\n".
        /// </summary>
        public string porukaOistimSorsIdestFolderima(string jezik, string imeKompjutera)
        {
            string porukica = "";
            // Ispisivanje poruke u zavisnosti od jezika
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // Srpski Ćirilica
                porukica += " Изворни и одредишни фолдер на компјутеру " + imeKompjutera + " исти су. Нема ништа за копирање";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                // Srpski Latinica
                porukica += " Izvorni i odredišni folder na komjuteru " + imeKompjutera + " isti su. Nema ništa za kopiranje";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Engleski
                porukica += " Source and destination folders are the same on the computer " + imeKompjutera + ". There is nothing to be cpoied.";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                // Engleski
                porukica += " Source and destination folders are the same on the computer " + imeKompjutera + ". There is nothing to be cpoied.";
            }
            else if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                // Nemacki
                porukica += " *D Izvorni i odredišni folder na komjuteru " + imeKompjutera + " isti su. Nema ništa za kopiranje";            }
            ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();
            return porukica;
        }
        #endregion
    }
    /// <summary>
    /// Holds the log target, which is a text file path, an optional TextBox and a language key. All
    /// three are set only by the constructor and exposed only through getters.
    /// </summary>
    public class LogFajlUpisPrikaz
    {
        /// <summary>
        /// The path is used as given by File.AppendText, File.Delete and File.ReadAllText, so a
        /// relative path resolves against the process's current directory.
        /// </summary>
        private string putanjaLogFajl;//cel put sa .txt ekstenzjom
        /// <summary>
        /// May be null; in that case both upisivanjeULog overloads write only to the file.
        /// </summary>
        private TextBox logBoks;
        /// <summary>
        /// Used only to pick the date and time format. A null value throws NullReferenceException
        /// in formatiranDatum.
        /// </summary>
        private string imeJezika;

        public string getPutanjaLogFajl()
        {
            return putanjaLogFajl;
        }
        public TextBox getLogBoks()
        {
            return logBoks;
        }
        public string getImeJezika()
        {
            return imeJezika;
        }

        /// <summary>
        /// Stores the arguments without any checks; no file is touched until the first write.
        /// </summary>
        public LogFajlUpisPrikaz(string putanjaLogFajl,TextBox logBoks,string imeJezika)
        {
            this.putanjaLogFajl = putanjaLogFajl;
            this.logBoks = logBoks;
            this.imeJezika = imeJezika;
        }
        // Prvo upisivanje u log fajl kao txt, pa onda i u logBoks (popunjava se da bi bilo odmah vidljivo korisniku)
        public void upisivanjeULog(string porukaLog, bool noviLog, bool jesteZaLogFajl,bool bezNovogRedaNaKraju)
        {
            // The file step runs first. If it throws, for example because the file is locked, the
            // exception propagates and the box is not updated.
            upisivanjeULogFajl(porukaLog, noviLog, jesteZaLogFajl);
            if (logBoks != null)
            {
                upisivanjeULogBoks(porukaLog, noviLog, bezNovogRedaNaKraju);
            }
        }
        /// <summary>
        /// Same as the four-argument overload with bezNovogRedaNaKraju false, so the box always
        /// gets a line break after the message.
        /// </summary>
        public void upisivanjeULog(string porukaLog, bool noviLog, bool jesteZaLogFajl)
        {
            upisivanjeULogFajl(porukaLog, noviLog, jesteZaLogFajl);
            if (logBoks != null)
            {
                upisivanjeULogBoks(porukaLog, noviLog, false);
            }
        }
        /// <summary>
        /// The two flags select one of three outcomes. With jesteZaLogFajl true, the message is
        /// appended and noviLog is ignored. With jesteZaLogFajl false and noviLog true, the
        /// existing file is deleted and nothing is written. With both false, the call does nothing
        /// to the file. A fresh log therefore comes from a call with (noviLog true, jesteZaLogFajl
        /// false) followed by appending calls.
        /// </summary>
        private void upisivanjeULogFajl(string porukaLog, bool noviLog, bool jesteZaLogFajl)
        {
            // Messages not meant for the file stop here, and so do the calls whose job is to reset
            // the file.
            if (!jesteZaLogFajl)
            {
                if (noviLog)
                {
                    if (File.Exists(putanjaLogFajl))
                    {
                        // Deleting only when the file exists avoids depending on File.Delete's
                        // behaviour for a missing file. Deletion can still throw if another
                        // process holds the file open.
                        File.Delete(putanjaLogFajl);//ovim se brise trenutni fajl
                    }
                }
                // Returns before any write, so a reset call leaves no file behind until the next
                // call with jesteZaLogFajl true.
                return;
            }
            // File.AppendText creates the file if it does not exist and otherwise positions the
            // writer at its end, so earlier lines are kept.
            StreamWriter logFajl = File.AppendText(putanjaLogFajl);
            // Jer se ovde trenutno upisuje samo u lokalni log txt fajl.
            logFajl.Write(porukaLog);
            // StreamWriter.NewLine defaults to Environment.NewLine, which is "\r\n" on Windows. A
            // message that already ends in "\r\n" therefore leaves an empty line in the file.
            logFajl.Write(logFajl.NewLine);
            // Close flushes the buffered text to disk and releases the file, so the next call or
            // another reader sees the line.
            logFajl.Close();
        }
        /// <summary>
        /// Reads the whole log back on every call, so the file must already exist, or
        /// File.ReadAllText throws FileNotFoundException. The marker text must have been written to
        /// the file earlier, that is, with jesteZaLogFajl true.
        /// </summary>
        public void upisivanjeULogFajlAkoJeUACpodignutIkliknutoDA(string porukaLog, bool noviLogl)
        {
            string sadrzajLoga = File.ReadAllText(putanjaLogFajl);
            int pozicijaElevated = sadrzajLoga.IndexOf("(UAC-ELEVATED-TO-");
            int pozicijaCanceled = sadrzajLoga.IndexOf("(UAC-CANCELED)");
            // Appends only when the log text contains the marker "(UAC-ELEVATED-TO-" and does not
            // contain "(UAC-CANCELED)". The search is ordinal and case-sensitive, so the markers
            // must match exactly. The UAC messages in PorukeInstaliranjeNaMrezi write
            // "(UAC-ELEVATED-TO-n)", which starts with the searched marker.
            if ((pozicijaElevated >= 0) && (pozicijaCanceled < 0))
            {
                //u txt se sme upisati
                StreamWriter logFajl = File.AppendText(putanjaLogFajl);
                // Appends the message plus one line break, the same way upisivanjeULogFajl does.
                // This method never touches logBoks, so the line appears only in the file.
                logFajl.Write(porukaLog);
                logFajl.Write(logFajl.NewLine);//novi red
                logFajl.Close();
            }
        }
        //Ovde se samo upisuje tako sto se zove upisUlogTekstBox() metoda
        private void upisivanjeULogBoks(string porukaLog, bool noviLog,bool bezNovogRedaNaKraju)
        {
            // Provera da li je TextBox u drugoj niti (TextBox pripada niti glavne forme)
            if (logBoks.InvokeRequired)
            {
                // Pozivaju se funkcija u kojoj ce biti upisane poruke u logBoks,
                //i pritom predajemo odgovarajuce parametre
                logBoks.Invoke((MethodInvoker)(() =>
                {
                    // Control.Invoke is synchronous: the calling thread waits until the UI thread
                    // has run the lambda. The UI thread must therefore be free to process messages
                    // while this call waits.
                    upisUlogTekstBoks(porukaLog, noviLog, bezNovogRedaNaKraju);
                }
                ));
                // Returning here stops the direct write below from running on the wrong thread as
                // a second copy of the message.
                return;//ovde se izlazi okle
            }
            //ako je TextBox u istoj niti, upisuje se direktno
            upisUlogTekstBoks(porukaLog, noviLog, bezNovogRedaNaKraju);
        }
        //upisivanje poruke u logBoks.Text, ali i automatsko skrolovanje
        //da bi u logBoks.Text bio prikazano uvek zadnji deo sadrzaja
        private void upisUlogTekstBoks(string porukaLog, bool noviLog,bool bezNovogRedaNaKraju)
        {
            //ako je noviLog true, onda se isprazni txt boks
            if (noviLog)
            {
                // With noviLog true, the box afterwards shows only this message.
                logBoks.Text = "";
            }
            // Assigning Text replaces the whole box content with the old text plus the message, so
            // the cost grows with the length of the log.
            logBoks.Text += porukaLog;
            if (!(bezNovogRedaNaKraju))
            {
                // This break is added even when the message already ends in "\r\n";
                // bezNovogRedaNaKraju true lets the next call continue on the same line.
                logBoks.Text += "\r\n";
            }

            // Falls back to the end of the text when the box contains no line break at all.
            int naKojojSePoziciji = logBoks.TextLength;//na kojoj se trenutno poziciji nalazi sadrzaj na boks-u
            // The caret target becomes the start of the text after the last break. For example,
            // "a\r\nb\r\n" (length 6) has its last break at 4, so the target is 6, the end. For
            // "a\r\nbc" (length 5) the last break is at 1, so the target is 3, the start of the
            // unfinished line "bc".
            int indPoslNovihRedova = logBoks.Text.LastIndexOf("\r\n");//ovde se nalazi indeks prvog karaktera za "\r\n"
            if (indPoslNovihRedova >= 0)
            {
                //pozicija u buloksu gde treba isplivati novi red - to je string.Length + indeks karaktera za "\r\n"
                naKojojSePoziciji = indPoslNovihRedova + "\r\n".Length;
            }
            // Keeps SelectionStart within 0..TextLength.
            if (naKojojSePoziciji > logBoks.TextLength)
            {
                //bzvz dodatne provere radi ako se desi ovakva situacija
                naKojojSePoziciji = logBoks.TextLength;
            }
            // Moving the caret to the start of the last line and then scrolling to it brings the
            // newest text into view.
            logBoks.SelectionStart = naKojojSePoziciji;//indeks pozicije karaktera na kojoj pocinju dodatni karkateri koje tek treba ispisati
            logBoks.ScrollToCaret();
            // Control.Update repaints the box immediately instead of waiting for the message loop,
            // so the new line shows even while the UI thread keeps working.
            logBoks.Update();
        }
        /// <summary>
        /// Reads DateTime.Now once, so the date and time parts all come from the same local
        /// instant. The result is "[" + date + " " + time + "]", with each part formatted by the
        /// constructor's language key.
        /// </summary>
        public string nadjiDatumIVreme()
        {
            DateTime dateTimeDanas = DateTime.Now;
            int godina = dateTimeDanas.Year;
            int mesec = dateTimeDanas.Month;
            int dan = dateTimeDanas.Day;
            int sati = dateTimeDanas.Hour;
            int minuti = dateTimeDanas.Minute;
            int sekunde = dateTimeDanas.Second;
            string danStr = dan.ToString();
            // Left-pads with "0" up to two characters; for example, day 5 becomes "05". Day,
            // month, hour, minute and second have at most two digits, so each pad loop adds at
            // most one zero.
            for (; danStr.Length < 2; danStr = "0" + danStr) ;
            string mesecStr = mesec.ToString();
            for (; mesecStr.Length < 2; mesecStr = "0" + mesecStr) ;
            string godinaStr = godina.ToString();
            if (godinaStr.Length == 2)
            {
                godinaStr = "21" + godinaStr;
            }
            string satiStr = sati.ToString();
            for (; satiStr.Length < 2; satiStr = "0" + satiStr) ;
            string minutiStr = minuti.ToString();
            for (; minutiStr.Length < 2; minutiStr = "0" + minutiStr) ;
            string sekundeStr = sekunde.ToString();
            for (; sekundeStr.Length < 2; sekundeStr = "0" + sekundeStr) ;
            // With a Serbian key and the time 9:07:03, the time part is "09:07:03". If the
            // language key matches none of the branches, both helpers return "" and the result is
            // "[ ]".
            string vremeStr = "[" + formatiranDatum(danStr, mesecStr, godinaStr) + " " + formatiranoVreme(satiStr, minutiStr, sekundeStr) + "]";
            return vremeStr;
        }
        /// <summary>
        /// Serbian and nemacki order the parts day.month.year with dots, engleskiUS orders them
        /// month/day/year, and engleskiUK orders them day/month/year. Any other key returns "".
        /// </summary>
        private string formatiranDatum(string danStr, string mesecStr, string godinaStr)
        {
            string datumStr = "";
            if ((imeJezika.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
                || (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
                || (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0))
            {
                datumStr = danStr + "." + mesecStr + "." + godinaStr;
            }
            else if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                datumStr = mesecStr + "/" + danStr + "/" + godinaStr;
            }
            else if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                datumStr = danStr + "/" + mesecStr + "/" + godinaStr;
            }
            return datumStr;
        }
        /// <summary>
        /// Serbian and nemacki get a 24-hour "HH:mm:ss"; both English keys get the 12-hour form
        /// from vremeAMPM. Any other key returns "".
        /// </summary>
        private string formatiranoVreme(string satStr, string minutStr, string sekundStr)
        {
            string vremeStr = "";
            if ((imeJezika.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
                || (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
                || (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0))
            {
                vremeStr = satStr + ":" + minutStr + ":" + sekundStr;
            }
            else if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                vremeStr = vremeAMPM(satStr, minutStr, sekundStr);
            }
            else if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                vremeStr = vremeAMPM(satStr, minutStr, sekundStr);
            }
            return vremeStr;
        }
        /// <summary>
        /// Converts 24-hour time to 12-hour time. Hour 0 becomes 12 AM, hours 1-11 stay AM, hour 12
        /// stays 12 PM, and hours 13-23 drop by 12 as PM.
        /// </summary>
        private string vremeAMPM(string satStr, string minutStr, string sekundStr)
        {
            string vremeStr = "";
            bool jesteAM = false;
            // Parsing the padded string removes the leading zero, so in the 12-hour form the hour
            // has no padding: "09" becomes 9.
            int sati = int.Parse(satStr);
            // Midnight is shown as 12 AM rather than 0.
            if (sati == 0)
            {
                jesteAM = true;
                sati = 12;
            }
            else if (sati < 12 && sati >= 1)
            {
                jesteAM = true;
            }
            else if (sati > 12)
            {
                // Hour 12 skips every branch, so jesteAM stays false and the result is 12 PM.
                sati -= 12;
            }
            string satiStr = sati.ToString();
            // For example, hour "15", minute "05" and second "09" give "3:05:09 PM". Minutes and
            // seconds keep their two-digit padding.
            vremeStr = satiStr + ":" + minutStr + ":" + sekundStr + " ";
            if (jesteAM)
            {
                vremeStr += "AM";
            }
            else
            {
                vremeStr += "PM";
            }
            return vremeStr;
        }
    }
    /// <summary>
    /// Groups the install-kind enum with the helper that reads it from text.
    /// </summary>
    public class VrstaInstalacija
    {
        /// <summary>
        /// Nedefinisano is the first member and therefore the enum's default value. It is also the
        /// result for any text the helper cannot recognise.
        /// </summary>
        public enum VrstaInstall
        {
            Nedefinisano,
            Fajl,
            Folder,
            SqlSkript
        }
        /// <summary>
        /// Maps a text to VrstaInstall by its prefix, using the three fixed keywords stored in the
        /// fields below.
        /// </summary>
        public class VrstaInstallKaraktNazivi
        {
            private static string fajl = "fajl";
            private static string folder = "folder";
            private static string sqlSkript = "sqlSkript";

            /// <summary>
            /// The prefixes are tested in the order fajl, folder, sqlSkript, and the first match
            /// wins. For example, "folder_app" gives Folder, while "Folder_app" gives Nedefinisano
            /// because the match is case-sensitive. A null argument throws NullReferenceException
            /// at the first StartsWith.
            /// </summary>
            public static VrstaInstall NadjiOznakuVrstaInstall(string vrstaInstall)
            {
                VrstaInstall vrstaI = VrstaInstall.Nedefinisano;
                // StartsWith(string) uses a culture-sensitive, case-sensitive comparison, and
                // anything after the prefix is ignored, so "fajlovi" also maps to Fajl.
                if (vrstaInstall.StartsWith(fajl))
                {
                    vrstaI = VrstaInstall.Fajl;
                }
                else if (vrstaInstall.StartsWith(folder))
                {
                    vrstaI = VrstaInstall.Folder;
                }
                else if (vrstaInstall.StartsWith(sqlSkript))
                {
                    vrstaI = VrstaInstall.SqlSkript;
                }
                return vrstaI;
            }
        }
    }
}
