/*
 * Provides a fixed set of named status messages, each pairing a user-facing text with a severity
 * from LpfrMessagesState. Callers can get a message only through the static properties, because
 * the constructor is private. Each property getter builds a new instance on every read, so two
 * reads of the same property have equal contents but different references. The severities are
 * grouped in order: Info first, then Warning, then Error.
 */
namespace ESIR_API
{
    /// <summary>
    /// Instances have no identity beyond their two values. Compare Message and MessageState, never
    /// references, because == on two reads of AllOk is false.
    /// </summary>
    public class LpfrMessagesType
    {
        /// <summary>
        /// Private, so no code outside this class can create a new message text or pair an existing
        /// text with a different severity than the one fixed below.
        /// </summary>
        private LpfrMessagesType(string message, LpfrMessagesState messageState)
        {
            Message = message;
            MessageState = messageState;
        }

        /// <summary>
        /// Assigned only in the constructor; the private setter keeps the text fixed for every
        /// caller outside the class.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Severity that callers can use to decide how to show or handle the message; fixed at
        /// construction like Message.
        /// </summary>
        public LpfrMessagesState MessageState { get; private set; }

        /// <summary>
        /// These are expression-bodied (=&gt;) properties, not cached fields, so each access
        /// allocates a fresh object. The first four entries are Info, and InternetUnavailable is
        /// one of them.
        /// </summary>
        public static LpfrMessagesType AllOk => new LpfrMessagesType("Komanda izvršena bez greške", LpfrMessagesState.Info);
        public static LpfrMessagesType PinOk => new LpfrMessagesType("Uneti PIN je ispravan", LpfrMessagesState.Info);
        public static LpfrMessagesType InternetAvailable => new LpfrMessagesType("Internet konekcija dostupna", LpfrMessagesState.Info);
        public static LpfrMessagesType InternetUnavailable => new LpfrMessagesType("Internet konekcija nije dostupna", LpfrMessagesState.Info);
        /// <summary>
        /// Every entry from here through UndefinedWarning is a Warning.
        /// </summary>
        public static LpfrMessagesType Storage90PctFull => new LpfrMessagesType("Popunjenost kapaciteta za čuvanje paketa za slanje je 90%", LpfrMessagesState.Warning);
        public static LpfrMessagesType SmartCardNotPresent => new LpfrMessagesType("Sigurnosna kartica nije ubačena u E-SDC čitač", LpfrMessagesState.Warning);
        public static LpfrMessagesType AuditRequired => new LpfrMessagesType("Ukupan iznos prodaje i refundacije dostigao je 75% limita bezbednosnog elementa", LpfrMessagesState.Warning);
        public static LpfrMessagesType PinCodeRequired => new LpfrMessagesType("Unesite PIN kod", LpfrMessagesState.Warning);
        /// <summary>
        /// The only Warning whose text ends with a code between slashes.
        /// </summary>
        public static LpfrMessagesType UndefinedWarning => new LpfrMessagesType("Nedefinisana greška /1999/", LpfrMessagesState.Warning);
        /// <summary>
        /// Every entry from PinNotOk to the end of the class is an Error, including the block after
        /// the blank line.
        /// </summary>
        public static LpfrMessagesType PinNotOk => new LpfrMessagesType("PIN kod nije validan", LpfrMessagesState.Error);
        public static LpfrMessagesType CardLocked => new LpfrMessagesType("Broj pokušaja unosa PIN koda je prekoračen. Kartica je blokirana", LpfrMessagesState.Error);
        public static LpfrMessagesType SeLocked => new LpfrMessagesType("Bezbednosni element je blokiran. Kreiranje računa nije moguće dok traje slanje podataka", LpfrMessagesState.Error);
        public static LpfrMessagesType SeCommunicationFailed => new LpfrMessagesType("Komunikacija sa bezbednosnim elementom nije uspela", LpfrMessagesState.Error);
        public static LpfrMessagesType SeProtocolMismatch => new LpfrMessagesType("Bezbednosni element ne podržava traženu verziju protokola(za buduču upotrebu)", LpfrMessagesState.Error);
        public static LpfrMessagesType InvalidTaxLabels => new LpfrMessagesType("Poreske stope poslate od ESIR-a nisu definisane", LpfrMessagesState.Error);
        public static LpfrMessagesType NotConfigured => new LpfrMessagesType("L-PFR nije inicijalizovan", LpfrMessagesState.Error);
        public static LpfrMessagesType FieldRequired => new LpfrMessagesType("Polje je obavezno(obavezno polje računa nije popunjeno)", LpfrMessagesState.Error);
        public static LpfrMessagesType FieldValueTooLong => new LpfrMessagesType("Polje je duže nego što je očekivano", LpfrMessagesState.Error);
        public static LpfrMessagesType FieldValueTooShort => new LpfrMessagesType("Polje je kraće od očekivanog", LpfrMessagesState.Error);
        public static LpfrMessagesType InvalidFieldLength => new LpfrMessagesType("Dužina polja je kraća ili duže od očekivanog", LpfrMessagesState.Error);
        public static LpfrMessagesType FieldOutOfRange => new LpfrMessagesType("Polje je izvan očekivanog odsega", LpfrMessagesState.Error);
        public static LpfrMessagesType InvalidFieldValue => new LpfrMessagesType("Polje sadrži neispravnu vrednost", LpfrMessagesState.Error);
        public static LpfrMessagesType InvalidDataFormat => new LpfrMessagesType("Format podataka je neispravan", LpfrMessagesState.Error);
        public static LpfrMessagesType ListTooShort => new LpfrMessagesType("Lista stavki ili lista poreskih stopa na stavci mora sadržati bar jedan element", LpfrMessagesState.Error);
        public static LpfrMessagesType ListTooLong => new LpfrMessagesType("Lista stavki ili lista poreskih stopa na stavci je predugačka", LpfrMessagesState.Error);

        public static LpfrMessagesType TokenInvalid => new LpfrMessagesType("Token za\u00A0komunikaciju\u00A0sa\u00A0PU ne\u00A0postoji\u00A0ili\u00A0nije\u00A0ispravan", LpfrMessagesState.Error);
        public static LpfrMessagesType VerifyURLInvalid => new LpfrMessagesType("VerifyURL\u00A0nije\u00A0popunjen", LpfrMessagesState.Error);
        public static LpfrMessagesType TaxCoreConfigurationInvalid => new LpfrMessagesType("Konfiguracija\u00A0TaxCore\u00A0nije\u00A0popunjena", LpfrMessagesState.Error);
        public static LpfrMessagesType TaxCoreMissing => new LpfrMessagesType("Poreske\u00A0stope\u00A0sa\u00A0PU\u00A0nisu\u00A0popunjene", LpfrMessagesState.Error);
        public static LpfrMessagesType ComSertificateMissing => new LpfrMessagesType("Sertifikat\u00A0za\u00A0komunikaciju\u00A0sa\u00A0PU\u00A0nije\u00A0popunjen", LpfrMessagesState.Error);
        public static LpfrMessagesType TaxCoreServicePathMissing => new LpfrMessagesType("Putanja\u00A0ka\u00A0TaxCore\u00A0serveru\u00A0nije\u00A0popunjena", LpfrMessagesState.Error);
        public static LpfrMessagesType PublicKeySertificateMissing => new LpfrMessagesType("Sertifikat\u00A0preduzeća\u00A0sa\u00A0javnim\u00A0ključem\u00A0nije\u00A0popunjen", LpfrMessagesState.Error);
        public static LpfrMessagesType PublicKeySignAuditMissing => new LpfrMessagesType("Javni\u00A0kljuc\u00A0PU za\u00A0potpisivanje\u00A0audit\u00A0paketa\u00A0nije\u00A0popunjen", LpfrMessagesState.Error);
        public static LpfrMessagesType VersionBeMissing => new LpfrMessagesType("Verzija\u00A0bezbednosnog elemeneta\u00A0nije\u00A0popunjena", LpfrMessagesState.Error);
        public static LpfrMessagesType CardNotValid => new LpfrMessagesType("Rok\u00A0trajanja\u00A0kartice\u00A0je\u00A0istekao", LpfrMessagesState.Error);
        public static LpfrMessagesType LicenceNotValid => new LpfrMessagesType("Licenca\u00A0nije\u00A0validna", LpfrMessagesState.Error);
        public static LpfrMessagesType TaxCalculationMissing => new LpfrMessagesType("Porezi\u00A0nisu\u00A0izračunati", LpfrMessagesState.Error);
        public static LpfrMessagesType CashRegisterDbRequestMissing => new LpfrMessagesType("Zahtev\u00A0kase\u00A0nije\u00A0upisan\u00A0u\u00A0bazu", LpfrMessagesState.Error);
        public static LpfrMessagesType ResponseLenBeRequestInvalid => new LpfrMessagesType("Dužina\u00A0odgovora\u00A0bezbednosnog elemeneta\u00A0na\u00A0zahtev\u00A0za\u00A0fiskalizaciju\u00A0nije\u00A0ispravna", LpfrMessagesState.Error);
        public static LpfrMessagesType CalculatedMd5HashUrlInvalid => new LpfrMessagesType("Izračunati\u00A0MD5 hash za\u00A0url\u00A0računa\u00A0nije\u00A0ispravan(dužina\u00A0nije\u00A016)", LpfrMessagesState.Error);
        public static LpfrMessagesType ResponseDbError => new LpfrMessagesType("Upis\u00A0podataka\u00A0odgovora\u00A0u\u00A0bazu\u00A0nije\u00A0uspeo", LpfrMessagesState.Error);
        public static LpfrMessagesType AuditPackageInvalid => new LpfrMessagesType("Audit package\u00A0nije\u00A0uspešno\u00A0napravljen", LpfrMessagesState.Error);
        public static LpfrMessagesType AuditPackageDbError => new LpfrMessagesType("Upis\u00A0audit package u\u00A0bazu\u00A0nije\u00A0uspeo", LpfrMessagesState.Error);
        public static LpfrMessagesType OtherFiscalizationErrorsCheckLog => new LpfrMessagesType("Ostale\u00A0greške\u00A0fiskalizacije (za\u00A0detalje\u00A0pogledati\u00A0log)", LpfrMessagesState.Error);
    }
}
