/*
 * Turns four-character L-PFR status codes into a message text and a severity. LpfrMessagesType has
 * a private constructor, so its only instances come from its static properties. Each property read
 * builds a new object, so two reads of the same property are never the same reference; compare
 * Message or MessageState instead. LpfrMessage builds its code table once, on the first
 * GetMessages call. After that it only looks codes up and returns null for any code not in the
 * table.
 */
using System.Collections.Generic;

namespace ESIR_API
{
    public class LpfrMessagesType
    {
        /// <summary>
        /// Private so that callers cannot make messages outside the fixed set below.
        /// </summary>
        private LpfrMessagesType(string message, LpfrMessagesState messageState)
        {
            Message = message;
            MessageState = messageState;
        }

        /// <summary>
        /// Both properties have private setters, so a message cannot be changed after it is made.
        /// </summary>
        public string Message { get; private set; }
        public LpfrMessagesState MessageState { get; private set; }
        /// <summary>
        /// Every getter below returns a fresh object. Caching the result is fine because nothing
        /// can modify it afterwards.
        /// </summary>
        public static LpfrMessagesType AllOk { get { return new LpfrMessagesType("Komanda izvršena bez greške", LpfrMessagesState.Info); } }
        public static LpfrMessagesType PinOk { get { return new LpfrMessagesType("Uneti PIN je ispravan", LpfrMessagesState.Info); } }
        public static LpfrMessagesType InternetAvailable { get { return new LpfrMessagesType("Internet konekcija dostupna", LpfrMessagesState.Info); } }
        public static LpfrMessagesType InternetUnavailable { get { return new LpfrMessagesType("Internet konekcija nije dostupna", LpfrMessagesState.Info); } }
        /// <summary>
        /// Warning-level entries start here; the severity is fixed per property, not derived from
        /// any code.
        /// </summary>
        public static LpfrMessagesType Storage90PctFull { get { return new LpfrMessagesType("Popunjenost kapaciteta za čuvanje paketa za slanje je 90%", LpfrMessagesState.Warning); } }
        public static LpfrMessagesType SmartCardNotPresent { get { return new LpfrMessagesType("Sigurnosna kartica nije ubačena u E-SDC čitač", LpfrMessagesState.Warning); } }
        public static LpfrMessagesType AuditRequired { get { return new LpfrMessagesType("Ukupan iznos prodaje i refundacije dostigao je 75% limita bezbednosnog elementa", LpfrMessagesState.Warning); } }
        public static LpfrMessagesType PinCodeRequired { get { return new LpfrMessagesType("Unesite PIN kod", LpfrMessagesState.Warning); } }
        public static LpfrMessagesType UndefinedWarning { get { return new LpfrMessagesType("Nedefinisana greška /1999/", LpfrMessagesState.Warning); } }
        /// <summary>
        /// The same text appears as a literal in PinValidationCounter.SetCount, which searches
        /// ServiceAuthentication messages for it. The two are not linked, so editing one does not
        /// change the other.
        /// </summary>
        public static LpfrMessagesType PinNotOk { get { return new LpfrMessagesType("PIN kod nije validan", LpfrMessagesState.Error); } }
        public static LpfrMessagesType CardLocked { get { return new LpfrMessagesType("Broj pokušaja unosa PIN koda je prekoračen. Kartica je blokirana", LpfrMessagesState.Error); } }
        public static LpfrMessagesType SeLocked { get { return new LpfrMessagesType("Bezbednosni element je blokiran. Kreiranje računa nije moguće dok traje slanje podataka", LpfrMessagesState.Error); } }
        public static LpfrMessagesType SeCommunicationFailed { get { return new LpfrMessagesType("Komunikacija sa bezbednosnim elementom nije uspela", LpfrMessagesState.Error); } }
        public static LpfrMessagesType SeProtocolMismatch { get { return new LpfrMessagesType("Bezbednosni element ne podržava traženu verziju protokola(za buduču upotrebu)", LpfrMessagesState.Error); } }
        public static LpfrMessagesType InvalidTaxLabels { get { return new LpfrMessagesType("Poreske stope poslate od ESIR-a nisu definisane", LpfrMessagesState.Error); } }
        public static LpfrMessagesType NotConfigured { get { return new LpfrMessagesType("L-PFR nije inicijalizovan", LpfrMessagesState.Error); } }
        public static LpfrMessagesType FieldRequired { get { return new LpfrMessagesType("Polje je obavezno(obavezno polje računa nije popunjeno)", LpfrMessagesState.Error); } }
        public static LpfrMessagesType FieldValueTooLong { get { return new LpfrMessagesType("Polje je duže nego što je očekivano", LpfrMessagesState.Error); } }
        public static LpfrMessagesType FieldValueTooShort { get { return new LpfrMessagesType("Polje je kraće od očekivanog", LpfrMessagesState.Error); } }
        public static LpfrMessagesType InvalidFieldLength { get { return new LpfrMessagesType("Dužina polja je kraća ili duže od očekivanog", LpfrMessagesState.Error); } }
        public static LpfrMessagesType FieldOutOfRange { get { return new LpfrMessagesType("Polje je izvan očekivanog odsega", LpfrMessagesState.Error); } }
        public static LpfrMessagesType InvalidFieldValue { get { return new LpfrMessagesType("Polje sadrži neispravnu vrednost", LpfrMessagesState.Error); } }
        public static LpfrMessagesType InvalidDataFormat { get { return new LpfrMessagesType("Format podataka je neispravan", LpfrMessagesState.Error); } }
        public static LpfrMessagesType ListTooShort { get { return new LpfrMessagesType("Lista stavki ili lista poreskih stopa na stavci mora sadržati bar jedan element", LpfrMessagesState.Error); } }
        public static LpfrMessagesType ListTooLong { get { return new LpfrMessagesType("Lista stavki ili lista poreskih stopa na stavci je predugačka", LpfrMessagesState.Error); } }
        public static LpfrMessagesType TokenInvalid { get { return new LpfrMessagesType("Token za\u00A0komunikaciju\u00A0sa\u00A0PU ne\u00A0postoji\u00A0ili\u00A0nije\u00A0ispravan", LpfrMessagesState.Error); } }
        public static LpfrMessagesType VerifyURLInvalid { get { return new LpfrMessagesType("VerifyURL\u00A0nije\u00A0popunjen", LpfrMessagesState.Error); } }
        public static LpfrMessagesType TaxCoreConfigurationInvalid { get { return new LpfrMessagesType("Konfiguracija\u00A0TaxCore\u00A0nije\u00A0popunjena", LpfrMessagesState.Error); } }
        public static LpfrMessagesType TaxCoreMissing { get { return new LpfrMessagesType("Poreske\u00A0stope\u00A0sa\u00A0PU\u00A0nisu\u00A0popunjene", LpfrMessagesState.Error); } }
        public static LpfrMessagesType ComSertificateMissing { get { return new LpfrMessagesType("Sertifikat\u00A0za\u00A0komunikaciju\u00A0sa\u00A0PU\u00A0nije\u00A0popunjen", LpfrMessagesState.Error); } }
        public static LpfrMessagesType TaxCoreServicePathMissing { get { return new LpfrMessagesType("Putanja\u00A0ka\u00A0TaxCore\u00A0serveru\u00A0nije\u00A0popunjena", LpfrMessagesState.Error); } }
        public static LpfrMessagesType PublicKeySertificateMissing { get { return new LpfrMessagesType("Sertifikat\u00A0preduzeća\u00A0sa\u00A0javnim\u00A0ključem\u00A0nije\u00A0popunjen", LpfrMessagesState.Error); } }
        public static LpfrMessagesType PublicKeySignAuditMissing { get { return new LpfrMessagesType("Javni\u00A0kljuc\u00A0PU za\u00A0potpisivanje\u00A0audit\u00A0paketa\u00A0nije\u00A0popunjen", LpfrMessagesState.Error); } }
        public static LpfrMessagesType VersionBeMissing { get { return new LpfrMessagesType("Verzija\u00A0bezbednosnog elemeneta\u00A0nije\u00A0popunjena", LpfrMessagesState.Error); } }
        public static LpfrMessagesType CardNotValid { get { return new LpfrMessagesType("Rok\u00A0trajanja\u00A0kartice\u00A0je\u00A0istekao", LpfrMessagesState.Error); } }
        public static LpfrMessagesType LicenceNotValid { get { return new LpfrMessagesType("Licenca\u00A0nije\u00A0validna", LpfrMessagesState.Error); } }
        public static LpfrMessagesType TaxCalculationMissing { get { return new LpfrMessagesType("Porezi\u00A0nisu\u00A0izračunati", LpfrMessagesState.Error); } }
        public static LpfrMessagesType CashRegisterDbRequestMissing { get { return new LpfrMessagesType("Zahtev\u00A0kase\u00A0nije\u00A0upisan\u00A0u\u00A0bazu", LpfrMessagesState.Error); } }
        public static LpfrMessagesType ResponseLenBeRequestInvalid { get { return new LpfrMessagesType("Dužina\u00A0odgovora\u00A0bezbednosnog elemeneta\u00A0na\u00A0zahtev\u00A0za\u00A0fiskalizaciju\u00A0nije\u00A0ispravna", LpfrMessagesState.Error); } }
        public static LpfrMessagesType CalculatedMd5HashUrlInvalid { get { return new LpfrMessagesType("Izračunati\u00A0MD5 hash za\u00A0url\u00A0računa\u00A0nije\u00A0ispravan(dužina\u00A0nije\u00A016)", LpfrMessagesState.Error); } }
        public static LpfrMessagesType ResponseDbError { get { return new LpfrMessagesType("Upis\u00A0podataka\u00A0odgovora\u00A0u\u00A0bazu\u00A0nije\u00A0uspeo", LpfrMessagesState.Error); } }
        public static LpfrMessagesType AuditPackageInvalid { get { return new LpfrMessagesType("Audit package\u00A0nije\u00A0uspešno\u00A0napravljen", LpfrMessagesState.Error); } }
        public static LpfrMessagesType AuditPackageDbError { get { return new LpfrMessagesType("Upis\u00A0audit package u\u00A0bazu\u00A0nije\u00A0uspeo", LpfrMessagesState.Error); } }
        public static LpfrMessagesType OtherFiscalizationErrorsCheckLog { get { return new LpfrMessagesType("Ostale\u00A0greške\u00A0fiskalizacije (za\u00A0detalje\u00A0pogledati\u00A0log)", LpfrMessagesState.Error); } }
    }

    public static class LpfrMessage
    {
        /// <summary>
        /// Null until the first GetMessages call; Init fills it and later calls reuse it.
        /// </summary>
        private static IDictionary<string, LpfrMessagesType> messages;

        private static void Init()
        {
            // Returns early once the table exists, so the codes are added only once per process.
            if (messages != null)
            {
                return;
            }

            // The field is assigned before the Adds, so if one Add throws, later calls treat a
            // partly filled table as finished.
            messages = new Dictionary<string, LpfrMessagesType>();

            // Keys are matched as exact strings, so "0100" is found but "100" or " 0100" returns
            // null.
            messages.Add("0000", LpfrMessagesType.AllOk);
            messages.Add("0100", LpfrMessagesType.PinOk);
            messages.Add("0210", LpfrMessagesType.InternetAvailable);
            messages.Add("0220", LpfrMessagesType.InternetUnavailable);
            // Codes 1100 to 1500 are warnings; 0000 to 0220 above are informational.
            messages.Add("1100", LpfrMessagesType.Storage90PctFull);
            messages.Add("1300", LpfrMessagesType.SmartCardNotPresent);
            messages.Add("1400", LpfrMessagesType.AuditRequired);
            messages.Add("1500", LpfrMessagesType.PinCodeRequired);
            // Codes 2100 to 2808 are errors, and so are 0500 to 0580, 1999, 9999 and 2000 to 2007
            // below. The first digit alone therefore does not give the severity.
            messages.Add("2100", LpfrMessagesType.PinNotOk);
            messages.Add("2110", LpfrMessagesType.CardLocked);
            messages.Add("2210", LpfrMessagesType.SeLocked);
            messages.Add("2220", LpfrMessagesType.SeCommunicationFailed);
            messages.Add("2230", LpfrMessagesType.SeProtocolMismatch);
            messages.Add("2310", LpfrMessagesType.InvalidTaxLabels);
            messages.Add("2400", LpfrMessagesType.NotConfigured);
            messages.Add("2800", LpfrMessagesType.FieldRequired);
            messages.Add("2801", LpfrMessagesType.FieldValueTooLong);
            messages.Add("2802", LpfrMessagesType.FieldValueTooShort);
            messages.Add("2803", LpfrMessagesType.InvalidFieldLength);
            messages.Add("2804", LpfrMessagesType.FieldOutOfRange);
            messages.Add("2805", LpfrMessagesType.InvalidFieldValue);
            messages.Add("2806", LpfrMessagesType.InvalidDataFormat);
            messages.Add("2807", LpfrMessagesType.ListTooShort);
            messages.Add("2808", LpfrMessagesType.ListTooLong);
            // Dictionary.Add throws on a duplicate key, so a new code must not repeat one already
            // listed.
            messages.Add("0500", LpfrMessagesType.TokenInvalid);
            messages.Add("0510", LpfrMessagesType.VerifyURLInvalid);
            messages.Add("0520", LpfrMessagesType.TaxCoreConfigurationInvalid);
            messages.Add("0530", LpfrMessagesType.TaxCoreMissing);
            messages.Add("0540", LpfrMessagesType.ComSertificateMissing);
            messages.Add("0550", LpfrMessagesType.TaxCoreServicePathMissing);
            messages.Add("0560", LpfrMessagesType.PublicKeySertificateMissing);
            messages.Add("0570", LpfrMessagesType.PublicKeySignAuditMissing);
            messages.Add("0580", LpfrMessagesType.VersionBeMissing);
            messages.Add("1999", LpfrMessagesType.CardNotValid);
            messages.Add("9999", LpfrMessagesType.LicenceNotValid);
            // The 2000 to 2007 block holds fiscalization-side failures, each an error; 2007 is the
            // catch-all whose text points to the log for detail.
            messages.Add("2000", LpfrMessagesType.TaxCalculationMissing);
            messages.Add("2001", LpfrMessagesType.CashRegisterDbRequestMissing);
            messages.Add("2002", LpfrMessagesType.ResponseLenBeRequestInvalid);
            messages.Add("2003", LpfrMessagesType.CalculatedMd5HashUrlInvalid);
            messages.Add("2004", LpfrMessagesType.ResponseDbError);
            messages.Add("2005", LpfrMessagesType.AuditPackageInvalid);
            messages.Add("2006", LpfrMessagesType.AuditPackageDbError);
            messages.Add("2007", LpfrMessagesType.OtherFiscalizationErrorsCheckLog);
        }

        /// <summary>
        /// Example: GetMessages("2100") returns a PinNotOk object with MessageState Error, and
        /// GetMessages("1234") returns null. A null code throws ArgumentNullException from
        /// ContainsKey.
        /// </summary>
        public static LpfrMessagesType GetMessages(string code)
        {
            // Runs on every call but returns at once after the first.
            Init();

            // The result is the object stored by Init, so repeated calls for one code return the
            // same instance, unlike reading the LpfrMessagesType property directly.
            if (messages.ContainsKey(code))
            {
                return messages[code];
            }

            // Callers must handle null, because an unknown code gives no message rather than an
            // exception.
            return null;
        }
    }
}
