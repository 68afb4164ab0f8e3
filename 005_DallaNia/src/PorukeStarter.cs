/*
 * Builds the status and error texts shown to the user during installation, POS update and tool
 * restarts, each in one of five languages chosen by comparing a language code with the constants
 * in OpstiPribor.ListaJezika.PodrzaniJezici. Some texts also carry values the caller supplies,
 * such as a tool or starter name, an error code, a path or console parameters. Callers reach the
 * class only through getPorukeStarter, which hands out one shared instance, and the class keeps no
 * per-instance data. Every message method calls pomeriStandardno, or pomeriDoKraja in
 * porukaRestartujeSe, on the object from OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska, so
 * asking for a message always has that side effect. An unmatched language code yields an empty
 * string, and a null one throws.
 */
using System;

namespace DallaNia
{
    /// <summary>
    /// Klasa objedinjuje sve poruke (stringove), koji se prikazuju u status (poruke) baru
    /// forme StarterForm
    /// </summary>
    public class PorukeStarter
    {
        /// <summary>
        /// static promenljiva u koju se smesta jedinstvena instanca ove klase
        /// </summary>
        private static PorukeStarter porukeStarter;

        /// <summary>
        /// Podrazumevajuci konstruktor
        /// </summary>
        private PorukeStarter() { }

        /// <summary>
        /// Vraca jedinstvenu instancu ove klase
        /// </summary>
        public static PorukeStarter getPorukeStarter()
        {
            // The instance is created on the first call only. The constructor is private, so this
            // is the one place an instance is made, and every caller works through the same
            // object.
            if (porukeStarter == null)
            {
                // The new object is kept in the static field, so later calls skip this branch.
                // Because the class has no instance fields, the instance carries no state between
                // calls.
                porukeStarter = new PorukeStarter();
            }

            // Every call after the first returns the object already stored in the static field, so
            // references obtained at different times are the same instance.
            return porukeStarter;
        }

        /// <summary>
        /// Vraca poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je u toku azuriranje kase
        /// </summary>
        public string porukaZaKasirku(string jezik)
        {
            // ret starts empty and stays empty if jezik matches none of the five constants
            // compared below. A caller passing an unrecognised language code gets "" back, with no
            // exception and no fallback text.
            string ret = "";

            // String.CompareTo returns 0 only when both strings compare equal under the current
            // culture's rules. The first matching branch wins and the others are skipped. A null
            // jezik throws NullReferenceException here, before any text is built and before the
            // call after the chain runs.
            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += "Абдејтује се каса... Сачекајте...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += "Update-uje se kasa... Sačekajte...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // The engleskiUS and engleskiUK branches produce identical text, as they do in
                // most methods of this class.
                ret += "Till is updating... Please, waite...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += "Till is updating... Please, waite...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D Update-uje se kasa... Sačekajte";
            }

            // This runs after the text is chosen, whatever jezik was. Even a call that returns ""
            // triggers pomeriStandardno once, so each message request also advances that shared
            // object one step.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            // The text is returned to the caller as is. Nothing here writes it anywhere, so
            // placing it on screen is up to the caller.
            return ret;
        }

        /// <summary>
        /// Vraca poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da nije uspelo preuzimanje podataka o user-ima iz baze
        /// </summary>
        public string porukaNeuspeloPreuzimanjeJuzeraIzBaze(string jezik, string kodGreske)
        {
            // The matching branches below either append to ret or assign to it. Both give the same
            // result here, because ret is still empty when a branch runs.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // kodGreske is appended at the very end. C# string concatenation treats a null
                // operand as empty, so a null code yields the message ending in "базе " with only
                // the trailing space.
                ret += " ПРОБЛЕМ: Није успело преузимање података о јузерима из базе " + kodGreske;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret = " PROBLEM: Nije uspelo preuzimanje podataka o user-ima iz baze " + kodGreske; ;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: kodGreske "E42" with engleskiUS gives " PROBLEM: User data is not found
                // in database E42". It begins with a space, like most messages in this class.
                ret = " PROBLEM: User data is not found in database " + kodGreske; ;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret = " PROBLEM: User data is not found in database " + kodGreske; ;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D PROBLEM: Nije uspelo preuzimanje podataka o user-ima iz baze " + kodGreske;
            }

            // As in every method here, this runs after the text is built and also when no language
            // matched.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca poruku o problemu, na eng. jeziku prosledjenom,
        /// koja obavestava korisnika da je upotreba EPINSTALL STARTER stopirana,
        /// jer nije nadjen ni jedan administratorski nalog
        /// </summary>
        public string porukaNeuspeloNalazenjeAdministratorskogNaloga(string jezik)
        {
            // This method takes only jezik, so the returned text is fixed for each language and
            // contains no caller data.
            string ret = "";

            // The chain is tried in a fixed order: serbianCir, serbianLatin, engleskiUS,
            // engleskiUK, nemacki. If two constants held equal strings, only the earlier branch
            // could ever be reached.
            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " ПРОБЛЕМ: Није нађен ниједан администраторски налог међу онима записанима у бази";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " PROBLEM: Nije nađen nijedan administratorski nalog među zapisanima u bazi";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // The English variants share the same sentence word for word. Changing one without
                // the other makes US and UK users see different text.
                ret += " PROBLEM: No adminstrator account is found among those which are written in database";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " PROBLEM: No adminstrator account is found among those which are written in database";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D PROBLEM: Nije nađen nijedan administratorski nalog među zapisanima u bazi";
            }

            // The call comes after the text is chosen, so the caller receives the message and the
            // side effect has already happened.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je upotreba EPINSTALL STARTER stopirana
        /// jer nema administratorskog naloga u bazi
        /// </summary>
        public string porukaNeuspeloNalazenjeAdministratorskogNalogaObavestenjeZaKasira(string jezik)
        {
            // Unlike most messages in this class, these texts have no leading space and no status
            // word such as PROBLEM, and each holds several sentences.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // For serbianCir the sentence has no closing full stop, while the Latin and
                // English variants end with one.
                ret += "Инсталације није могућа. Обавеститe сектор подршке и поново покрените касу. Настављате рад са постојећом верзијом касе";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += "Instalacija nije moguća. Obavestite sektor podrške i ponovo pokrenite kasu. Nastavljate rad sa postojećom verzijom kase.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                ret += "Cashier cannot be installed. Please, inform system administrator. You will continue wirking width existing version.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += "Cashier cannot be installed. Please, inform system administrator. You will continue wirking width existing version.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D Instalacija nije moguća. Obavestiti sektor podrške i ponovo pokrenuti kasu. Nastavljate rad sa postojećom verzijom kase.";
            }

            // Runs once per call, independent of which branch matched.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da instalacija nije moguca
        /// jer nije uspelo pokretanje MSI fajla
        /// </summary>
        public string porukaNeuspeloPokretanjeMSIjaObavestenjeZaKasira(string jezik)
        {
            // This method takes only jezik. The text names the failing step inside the sentence
            // itself, not through a caller-supplied value.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // These long, multi-sentence texts have no line breaks. Any wrapping has to be
                // done by whatever displays them.
                ret += "Инсталације није могућа, јер није успелом покретање МСИ фајла. Обавеститe сектор подршке и поново покрените касу. Настављате рад са постојећом верзијом касе";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += "Instalacija nije moguća, jer nije uspelo pokretanje MSI fajla. Obavestite sektor podrške i ponovo pokrenite kasu. Nastavljate rad sa postojećom verzijom kase.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                ret += "Cashier cannot be installed because MSI file cannot be started. Please, inform system administrator. You will continue wirking width existing version.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += "Cashier cannot be installed because MSI file cannot be started. Please, inform system administrator. You will continue wirking width existing version.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D Instalacija nije moguća, jer nije uspelo pokretanje MSI fajla. Obavestiti sektor podrške i ponovo pokrenuti kasu. Nastavljate rad sa postojećom verzijom kase.";
            }

            // Called after the text is built, as in the other message methods.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }


        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da su nadjeni administratorski nalozi
        /// </summary>
        public string porukaNadjenAdminNalog(string jezik, string juzer, string domen)
        {
            // This is the only method here that builds part of its text from a condition on a
            // parameter. It uses a different account suffix depending on whether domen is empty.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // This is the default suffix for a local account. It is replaced only when domen
                // has at least one character.
                string domenStr = ", Локални налог";

                // domen.Length is read only inside a matched branch. A null domen therefore throws
                // NullReferenceException when jezik matches one of the five constants, but passes
                // unnoticed when it matches none.
                if (domen.Length > 0)
                {
                    domenStr = ", Доменски налог, Домен: " + domen;
                }

                // juzer is concatenated as given. A null juzer leaves the user part empty and does
                // not throw.
                ret += " УСПЕХ: Нађен је администраторски налог. Корисник: " + juzer + domenStr;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                string domenStr = ", Lokalni nalog";

                if (domen.Length > 0)
                {
                    domenStr = ", Domenski nalog, Domen: " + domen;
                }

                // Example: juzer "admin" and domen "" give " USPEH: Nađen je administratorski
                // nalog. User: admin, Lokalni nalog".
                ret += " USPEH: Nađen je administratorski nalog. User: " + juzer + domenStr;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                string domenStr = ", Local mashine account";

                if (domen.Length > 0)
                {
                    // Example: juzer "admin" and domen "CORP" with engleskiUS give " SUCCESS:
                    // Found administrator account. User: admin, Domain account, Domain: CORP".
                    domenStr = ", Domain account, Domain: " + domen;
                }

                ret += " SUCCESS: Found administrator account. User: " + juzer + domenStr;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                string domenStr = ", Local mashine account";

                if (domen.Length > 0)
                {
                    domenStr = ", Domain account, Domain: " + domen;
                }

                ret += " SUCCESS: Found administrator account. User: " + juzer + domenStr;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                string domenStr = ", Lokalni nalog";

                if (domen.Length > 0)
                {
                    domenStr = ", Domenski nalog, Domen: " + domen;
                }

                ret += " *D USPEH: Nađen je administratirski nalog. User: " + juzer + domenStr;
            }

            // The call comes after the branch, so it runs once whichever suffix was chosen.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da se obara alat
        /// </summary>
        public string porukaObaraSeAlat(string jezik, string alat)
        {
            // alat is placed in the middle of the sentence, so the text on both sides of it keeps
            // its spaces.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " СТАЊЕ: Обара се алат " + alat + " Сачекајте...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " STANJE: Obara se alat " + alat + " Sačekajte...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: alat "X" with engleskiUS gives " STATE: Tool X is going to be shutdown.
                // Please, wait...". A null alat gives "Tool  is" with two spaces.
                ret += " STATE: Tool " + alat + " is going to be shutdown. Please, wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " STATE: Tool " + alat + " is going to be shutdown. Please, wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D STANJE: Obara se alat " + alat + " Sačekajte...";
            }

            // Runs after the text is built, even when jezik matched no branch.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je oboren alat
        /// </summary>
        public string porukaAlatJeOboren(string jezik, string alat)
        {
            // This is the success counterpart of porukaObaraSeAlat and porukaAlatNijeOboren. All
            // three take the same pair of arguments.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " УСПЕХ: Алат " + alat + " је оборен.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " USPEH: Alat " + alat + " je oboren.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: alat "X" with engleskiUK gives " SUCCESS: Tool X is shutdown."
                ret += " SUCCESS: Tool " + alat + " is shutdown.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " SUCCESS: Tool " + alat + " is shutdown.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D USPEH: Alat " + alat + " je oboren.";
            }

            // Called once per call, after the text is chosen.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da alat nije oboren
        /// </summary>
        public string porukaAlatNijeOboren(string jezik, string alat)
        {
            // This failure text says, in every language, that installation will not be started.
            // The method itself only returns the text and does not stop anything.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // The alat value sits between the opening and the rest of the sentence. Any
                // surrounding spaces come from the literals, not from the caller.
                ret += " ПРОБЛЕМ: Алат " + alat + " није оборен. Инсталација неће бити покренута!!!";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " PROBLEM: Alat " + alat + " nije oboren. Instalacija neće biti pokrenuta!!!";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                ret += " PROBLEM: Tool " + alat + " is not shutdown. Installation will not be started!!!";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " PROBLEM: Tool " + alat + " is not shutdown. Installation will not be started!!!";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " PROBLEM: Alat " + alat + " nije oboren. Instalacija neće biti pokrenuta!!!";
            }

            // Runs as in the other methods, after the branch and whatever its outcome.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da alat nije oboren jer ga nema
        /// </summary>
        public string porukaAlatNemaZaObaranje(string jezik, string alat)
        {
            // This text is for the case where there was nothing to shut down, and it uses the
            // STATE wording, not PROBLEM.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " СТАЊЕ: Алат " + alat + " није стартован. Нема ништа за обарање.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " STANJE: Alat " + alat + " je oboren. Nema ništa za obaranje!!!";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: alat "X" with engleskiUS gives " STATE: Tool X is shutdown. There is
                // nothing to be shut down."
                ret += " STATE: Tool " + alat + " is shutdown. There is nothing to be shut down.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " STATE: Tool " + alat + " is shutdown. There is nothing to be shut down.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " STANJE: Alat " + alat + " je oboren. Nema ništa za obaranje!!!";
            }

            // Called after the text is built.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da ce biti zapamcen log fajl
        /// </summary>
        public string porukaBicePamcenjeLogFajla(string jezik)
        {
            // Each text here stops right after "kao" or "as" and a trailing space, so any file
            // name has to be appended by the caller.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " DALLANIA: Лог фајл се памти као ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " DALLANIA: Log fajl se pamti kao ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // The DALLANIA prefix stays the same in every language; only the words after it
                // are translated.
                ret += " DALLANIA: Log file will be saved as ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " DALLANIA: Log file will be saved as ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D DALLANIA: Log fajl se pamti kao ";
            }

            // Runs once per call, even though the returned text is only the start of a sentence.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je zapamcen log fajl
        /// </summary>
        public string porukaZapamcenLogFajla(string jezik)
        {
            // This is the past-tense partner of porukaBicePamcenjeLogFajla. It has the same
            // DALLANIA prefix and the same trailing space after the final word.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " DALLANIA: Лог фајл је запамћен као ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " DALLANIA: Log fajl je zapamćen kao ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: engleskiUS gives " DALLANIA: Log file is saved as ". Appending "a.log"
                // gives a complete sentence.
                ret += " DALLANIA: Log file is saved as ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " DALLANIA: Log file is saved as ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D DALLANIA: Log fajl je zapamćen kao ";
            }

            // Called after the text is chosen.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da ce biti zapamcen log fajl
        /// </summary>
        public string porukaBicePamcenjeLogFajlaEpInstall(string jezik)
        {
            // This works like porukaBicePamcenjeLogFajla, but with the prefix EP INSTALL instead
            // of DALLANIA. The text again ends with a trailing space for a name the caller
            // appends.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " EP INSTALL: Лог фајл се памти као ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " EP INSTALL: Log fajl se pamti kao ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: engleskiUS gives " EP INSTALL: Log file will be saved as ".
                ret += " EP INSTALL: Log file will be saved as ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " EP INSTALL: Log file will be saved as ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D EP INSTALL: Log fajl se pamti kao ";
            }

            // Runs after the branch, whatever jezik was.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je zapamcen log fajl
        /// </summary>
        public string porukaZapamcenLogFajlEpInstall(string jezik)
        {
            // Every branch here uses the DALLANIA prefix, so for each language the returned text
            // equals that of porukaZapamcenLogFajla.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " DALLANIA: Лог фајл је запамћен као ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " DALLANIA: Log fajl je zapamćen kao ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: engleskiUS gives " DALLANIA: Log file is saved as ", ending with a
                // space.
                ret += " DALLANIA: Log file is saved as ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " DALLANIA: Log file is saved as ";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D DALLANIA: Log fajl je zapamćen kao ";
            }

            // Called once per call.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da se pokrece EPInstall sa ciljem da se
        /// azurira URS i/ili widgeti
        /// </summary>
        public string porukaStartujeSeEPInstall(string jezik)
        {
            // This method takes only jezik. The name EPInstall is written into each literal, and
            // in the English texts it appears as "EP Install".
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " СТАЊЕ: Покреће се EPInstall... Сачекајте...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " STANJE: Pokreće se EPInstall... Sačekajte...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: engleskiUS gives " STATE EP Install is starting... Please wait...".
                ret += " STATE EP Install is starting... Please wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " STATE EP Install is starting... Please wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D STANJE: Startuje se EPInstall... Sačekajte...";
            }

            // Runs after the text is built, including when no branch matched.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da se pokrenuo EPInstall sa ciljem da se
        /// azurira URS i/ili widgeti
        /// </summary>
        public string porukaEPInstallStartovan(string jezik)
        {
            // This is the follow-up text to porukaStartujeSeEPInstall and uses the same language
            // constants and prefix words.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " СТАЊЕ: EPInstall је покренут...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " STANJE: EPInstall je pokrenut...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: engleskiUK gives " STATE EP Install has been just started...".
                ret += " STATE EP Install has been just started...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " STATE EP Install has been just started...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D STANJE: EPInstall je pokrenut...";
            }

            // Called after the text is chosen.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }


        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// koja oznacava pocetak odeljka sa EPInstall logom
        /// </summary>
        public string porukaEPInstallOdeljak(string jezik)
        {
            // The text is a separator line. Four languages return exactly the same string, and
            // only the nemacki branch differs by its *D marker.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                // The separator also begins with a single space, so it lines up with the other
                // messages that start with a space.
                ret += " -----------------EP INSTALL LOG-----------------";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " -----------------EP INSTALL LOG-----------------";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                ret += " -----------------EP INSTALL LOG-----------------";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " -----------------EP INSTALL LOG-----------------";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D -----------------EP INSTALL LOG-----------------";
            }
            // Even this separator counts once toward pomeriStandardno, just like a real message.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da se obara EPINSTALL STARTER
        /// </summary>
        public string porukaObaraSeDallaNia(string jezik)
        {
            // This method takes only jezik. The Serbian texts name DALLANIA, while the English
            // texts name EP STARTER.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " DALLANIA се обара. Сачекајте...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " DALLANIA se obara... Sačekajte...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: engleskiUS gives " STATE EP STARTER is shuting down. Please, wait...".
                ret += " STATE EP STARTER is shuting down. Please, wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " STATE EP STARTER is shuting down. Please, wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D DALLANIA se obara... Sačekajte...";
            }

            // Runs after the branch.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je istekao timeout za pokretanje startera
        /// </summary>
        public string porukaPrekinutStarter(string jezik, string starter, string vremeCekanja)
        {
            // starter and vremeCekanja are both strings inserted as given. The format of the time,
            // including any unit, comes entirely from the caller.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " ВЕРОВАТАН ПРОБЛЕМ: Рад стартера " + starter + " прекинут је, јер је трајао дуже од " + vremeCekanja;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " VEROVATAN PROBLEM: Rad startera " + starter + " prekinut je, jer je trajao duže od " + vremeCekanja;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: starter "S1" and vremeCekanja "60 s" with engleskiUS give " POSSIBLE
                // PROBLEM: Starter S1 execution is interrupted, because it has taken more than 60
                // s".
                ret += " POSSIBLE PROBLEM: Starter " + starter + " execution is interrupted, because it has taken more than " + vremeCekanja;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " POSSIBLE PROBLEM: Starter " + starter + " execution is interrupted, because it has taken more than " + vremeCekanja;
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D VEROVATAN PROBLEM: Rad startera " + starter + " prekinut je, jer je trajao duže od " + vremeCekanja;
            }

            // Called once per call, after the text is built.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je pokretanje startera propalo
        /// </summary>
        public string porukaPukoStarter(string jezik, string starter)
        {
            // This is the failure counterpart of porukaUspeoStarter, with the same starter
            // parameter.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " ПРОБЛЕМ: Покретање стартера " + starter + " није успело.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " PROBLEM: Pokretanje startera " + starter + " nije uspelo.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: starter "S1" with engleskiUS gives " PROBLEM: Starting S1 starter has
                // not been successful", with no closing full stop.
                ret += " PROBLEM: Starting " + starter + " starter has not been successful";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " PROBLEM: Starting " + starter + " starter has not been successful";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D PROBLEM: Pokretanje startera " + starter + " nije uspelo.";
            }

            // Runs after the branch, whatever its outcome.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je zavrsena instalacija pokrenuta starterom
        /// </summary>
        public string porukaUspeoStarter(string jezik, string starter)
        {
            // This text reports that an installation started by the given starter has finished.
            // The method only builds the sentence and checks nothing itself.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " УСПЕХ: Инсталација покренута стартером " + starter + " завршена je.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " USPEH: Instalacija pokrenuta starterom " + starter + " završena je.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: starter "S1" with engleskiUK gives " SUCCESS: Installation, which is
                // starterted by starter S1, is finished".
                ret += " SUCCESS: Installation, which is starterted by starter " + starter + ", is finished";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " SUCCESS: Installation, which is starterted by starter " + starter + ", is finished";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D USPEH: Instalacija pokrenuta starterom " + starter + " završena je.";
            }

            // Called after the text is chosen.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da se restartuje alat
        /// </summary>
        public string porukaRestartujeSe(string jezik, string alat)
        {
            // This is the only message method that ends with pomeriDoKraja instead of
            // pomeriStandardno.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " СТАЊЕ: Рестартује се алат " + alat + ". Сачекајте...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " STANJE: Restartuje se alat " + alat + ". Sačekajte...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // In this method the engleskiUS and engleskiUK texts differ. US says "is
                // restarting" and UK says "is starting".
                ret += " SUCCESS: Tool " + alat + " is restarting. Please, wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " SUCCESS: Tool " + alat + " is starting. Please, wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D STANJE: Restartuje se alat " + alat + ". Sačekajte...";
            }

            // Calls pomeriDoKraja on the shared object, unlike every other method here. Like the
            // others, it runs even when jezik matched no branch.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriDoKraja();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je pao alat
        /// </summary>
        public string porukaPukoRestart(string jezik, string alat)
        {
            // This is the failure partner of porukaUspeoRestart, with the same alat parameter.
            string ret = "";
            
            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " ПРОБЛЕМ: Старт алата " + alat + " није успео.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " PROBLEM: Start alata " + alat + " nije uspeo.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: alat "X" with engleskiUS gives " PROBLEM: Starting X tool has not been
                // successful".
                ret += " PROBLEM: Starting " + alat + " tool has not been successful";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " PROBLEM: Starting " + alat + " tool has not been successful";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D PROBLEM: Start alata " + alat + " nije uspeo.";
            }

            // Uses pomeriStandardno, the same as the other methods except porukaRestartujeSe.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je uspeo alat
        /// </summary>
        public string porukaUspeoRestart(string jezik, string alat)
        {
            // Even this success text asks the user to wait, so it reads as an intermediate step,
            // not a final one.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " УСПЕХ: Старт алата " + alat + " је успео. Сачекајте...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " USPEH: Start alata " + alat + " je uspeo. Sačekajte...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: alat "X" with engleskiUS gives " SUCCESS: Starting tool X has been
                // succesfull. Please, wait...".
                ret += " SUCCESS: Starting tool " + alat + " has been succesfull. Please, wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " SUCCESS: Starting tool " + alat + " has been succesfull. Please, wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D USPEH: Start alata " + alat + " je uspeo.. Sačekajte";
            }

            // Called after the text is built.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }



        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je prosledjeni konfiguracioni fajl neispravan
        /// </summary>
        public string porukaNeispravanConfigFajl(string jezik, string putanjaKonfigFajla)
        {
            // Unlike the single-line status texts, this message is built in four appends and split
            // into lines with CRLF ("\r\n") pairs. It has no leading space.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += "Конфигурациони фајл:\r\n";
                // The path goes on its own line between the two CRLF breaks. A null path leaves
                // that line empty.
                ret += putanjaKonfigFajla;
                // The double "\r\n\r\n" leaves one blank line before the closing sentence.
                ret += "\r\nје неисправан или не постоји.\r\n\r\n";
                ret += "Немогуће покретање стартера.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += "Konfiguracioni fajl:\r\n";
                ret += putanjaKonfigFajla;
                ret += "\r\nje neispravan ili ne postoji.\r\n\r\n";
                ret += "Nemoguće pokretanje startera.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: path "cfg.xml" with engleskiUS gives "Configuration
                // file:\r\ncfg.xml\r\nis not valid or it does not exist.\r\n\r\nCannot execute
                // Starter.".
                ret += "Configuration file:\r\n";
                ret += putanjaKonfigFajla;
                ret += "\r\nis not valid or it does not exist.\r\n\r\n";
                ret += "Cannot execute Starter.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += "Configuration file:\r\n";
                ret += putanjaKonfigFajla;
                ret += "\r\nis not valid or it does not exist.\r\n\r\n";
                ret += "Cannot execute Starter.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += "*D Konfiguracioni fajl:\r\n";
                ret += putanjaKonfigFajla;
                ret += "\r\n*D je neispravan ili ne postoji.\r\n\r\n";
                ret += "*D Nemoguće pokretanje startera.";
            }

            // Runs after the four appends, as in the single-line methods.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da su prosledjeni konzolni parametri neispravni
        /// </summary>
        public string porukaNeispravniKonzolniParametri(string jezik, string parametri)
        {
            // This follows the same four-part, CRLF-separated layout as
            // porukaNeispravanConfigFajl, with the parameters on their own line.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += "Конзолни параметри:\r\n";
                // parametri is inserted exactly as passed. Any line breaks it contains appear in
                // the message as they are.
                ret += parametri;
                ret += "\r\nза покретање Стартера, формално су неисправни.\r\n\r\n";
                ret += "Немогуће покретање стартера.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += "Konzolni parametri:\r\n";
                ret += parametri;
                ret += "\r\nza pokretanje Startera, formalno su neispravni.\r\n\r\n";
                ret += "Nemoguće pokretanje startera.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: parametri "-a -b" with engleskiUS gives "Starter console
                // parameters:\r\n-a -b\r\nare invalid regarding their form.\r\n\r\nCannot execute
                // Starter.".
                ret += "Starter console parameters:\r\n";
                ret += parametri;
                ret += "\r\nare invalid regarding their form.\r\n\r\n";
                ret += "Cannot execute Starter.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += "Starter console parameters:\r\n";
                ret += parametri;
                ret += "\r\nare invalid regarding their form.\r\n\r\n";
                ret += "Cannot execute Starter.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += "*D Konzolni parametri:\r\n";
                ret += parametri;
                ret += "\r\n*D za pokretanje Startera, formalno su neispravni.\r\n\r\n";
                ret += "*D Nemoguće pokretanje startera.";
            }

            // Called once, after the text is built.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je ucitan nepostojeci tip startera
        /// </summary>
        public string porukaNepodrzanTipStartera(string jezik, string starter)
        {
            // This uses the same four-part CRLF layout, with the starter value alone on the second
            // line.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += "Стартер:\r\n";
                // The starter value is shown as given. A null value leaves an empty line between
                // the first two breaks.
                ret += starter;
                ret += "\r\nније подржан.\r\n\r\n";
                ret += "Немогуће покретање стартера.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += "Starter:\r\n";
                ret += starter;
                ret += "\r\nnije podržan.\r\n\r\n";
                ret += "Nemoguće pokretanje startera.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: starter "S9" with engleskiUS gives "Starter:\r\nS9\r\nis not
                // supported.\r\n\r\nCannot execute Starter.".
                ret += "Starter:\r\n";
                ret += starter;
                ret += "\r\nis not supported.\r\n\r\n";
                ret += "Cannot execute Starter.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += "Starter:\r\n";
                ret += starter;
                ret += "\r\nis not supported.\r\n\r\n";
                ret += "Cannot execute Starter.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += "*D Starter:\r\n";
                ret += starter;
                ret += "\r\n*D nije podržan.\r\n\r\n";
                ret += "*D Nemoguće pokretanje startera.";
            }

            // Runs after the appends.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da je uspeo Abdejt POS-a
        /// </summary>
        public string porukaUspeoAbdejtKase(string jezik)
        {
            // This is a single-line text with no leading space. It differs from most status lines
            // in this class, which begin with a space.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += "УСПЕХ: Успело је абдејтовање ПОС-а.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += "USPEH: Uspelo je abdejtovanje POS-a";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: engleskiUS gives "SUCCESS: POS update has been successfull.".
                ret += "SUCCESS: POS update has been successfull.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += "SUCCESS: POS update has been successfull.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += "*D USPEH: Uspelo je abdejtovanje POS-a";
            }

            // Called after the text is chosen.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da nije uspeo Abdejt POS-a
        /// </summary>
        public string porukaNijeUspeoAbdejtKase(string jezik)
        {
            // This is the failure counterpart of porukaUspeoAbdejtKase, also with no leading
            // space.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += "ПРОБЛЕМ: Није успело абдејтовање ПОС-а.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += "PROBLEM: Nije uspelo je abdejtovanje POS-a";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: engleskiUK gives "PROBLEM: POS update has not been successfull.".
                ret += "PROBLEM: POS update has not been successfull.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += "PROBLEM: POS update has not been successfull.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += "PROBLEM: Nije uspelo je abdejtovanje POS-a";
            }

            // Runs once per call.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da se pokrece POS
        /// </summary>
        public string porukaRestartujeSePos(string jezik)
        {
            // This method takes only jezik and returns a text with a leading space, like the tool
            // restart messages.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " СТАЊЕ: Покреће се ПОС. Сачекајте...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " STANJE: Pokreće se POS. Sačekajte...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: engleskiUS gives " SUCCESS: POS is starting. Please, wait...".
                ret += " SUCCESS: POS is starting. Please, wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " SUCCESS: POS is starting. Please, wait...";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D STANJE: Pokreće se POS. Sačekajte...";
            }

            // This uses pomeriStandardno, unlike porukaRestartujeSe, which uses pomeriDoKraja.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da se pojavila greska pri pokretanju POS-a
        /// </summary>
        public string porukaProblemRestartujeSePos(string jezik)
        {
            // This text reports an unexpected error and carries no error detail. Any detail the
            // caller has must be added outside this method.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " ПРОБЛЕМ: Појавила се неочекивана грешка при покретању ПОС-а.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " PROBLEM: Pojavila se neočekivana greška pri pokretanju POS-a.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: engleskiUS gives " PROBLEM: Some unexpected error has been occured
                // while starting POS.".
                ret += " PROBLEM: Some unexpected error has been occured while starting POS.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " PROBLEM: Some unexpected error has been occured while starting POS.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D PROBLEM: Pojavila se neočekivana greška pri pokretanju POS-a";
            }

            // Called after the text is built.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            return ret;
        }

        /// <summary>
        /// Vraca prosledjenu poruku na eng. jeziku kojem prosledi
        /// obavestava korisnika da nije uspeo abdejt kase, jer
        /// je GJNO neispravan
        /// </summary>
        public string porukaProblemNeispravanGJNO(string jezik)
        {
            // This method takes only jezik. The faulty GJNO value is not included in the message,
            // only the fact that it was rejected.
            string ret = "";

            if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                ret += " ПРОБЛЕМ: Стартеру прослеђени ГЈНО параметар је неисправан. Абдејтовање ПОС-а није могуће.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin) == 0)
            {
                ret += " PROBLEM: Starteru proslećeni GJNO parametar je neispravan. Abdejtovawe POS-a nije moguće.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS) == 0)
            {
                // Example: engleskiUK gives " PROBLEM: GJNO parameter, passed to Starter, is
                // invalid. Cannot update POS.".
                ret += " PROBLEM: GJNO parameter, passed to Starter, is invalid. Cannot update POS.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {
                ret += " PROBLEM: GJNO parameter, passed to Starter, is invalid. Cannot update POS.";
            }
            else if (jezik.CompareTo(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki) == 0)
            {
                ret += " *D PROBLEM: Starteru prosleđeni GJNO parametar je neispravan. Abdejtovawe POS-a nije moguće.";
            }

            // This is the last message method. Like the others, it triggers pomeriStandardno
            // whether or not jezik matched.
            OpstiPribor.ProgresBarPodrska.GetProgresBarPodrska().pomeriStandardno();

            // Returns the built text, or "" when jezik matched none of the five constants.
            return ret;
        }
    }
}
