/*
 * Builds the XML request documents exchanged with the hub for voiding an account, voiding a
 * session, echo, authorization and account checking. Each builder gathers name and value pairs in
 * an XmlObjecterCollection and hands them to StructureXmlHub. The result is nested under the hub
 * root and an element chosen from HeaderMessageType, with an XML declaration naming the encoding.
 * The same file supplies a string extension that deletes a set of characters, used on
 * caller-supplied values, and two extensions converting between XDocument and XmlDocument.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace Albeno.Pos.SCO
{
    /// <summary>
    /// XDocuments holder
    /// </summary>
    class XDocuments
    {
        #region Xml Methods

        /// <summary>
        /// XML void account
        /// </summary>
        /// <param name="zid"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        public static XDocument GetVoidAccount(string zid, UI.Forms.HUB3Account account)
        {
            // The pairs are collected in this order and handed as one collection to
            // StructureXmlHub.
            XmlObjecterCollection xmlObjectCollection = new XmlObjecterCollection();
            xmlObjectCollection.Add(new XmlObjecter("vrsta_transakcije", "X"));
            xmlObjectCollection.Add(new XmlObjecter("ZID", zid));
            // D2 pads to at least two digits: 7 becomes 07, 12 stays 12 and 123 stays 123.
            xmlObjectCollection.Add(new XmlObjecter("redni_broj", account.RedniBroj.ToString("D2")));

            // Only the encoding name is set in the declaration. The standalone argument is null,
            // so no standalone attribute is written.
            XDocument xdoc = new XDocument(new XDeclaration("1.0", StructureXmlHub.XmlEncoding.windows1250.ToDescription(), null),
                                    new XElement(StructureXmlHub.HeaderRootTag.hub.ToDescription(),
                                        new XElement(StructureXmlHub.HeaderMessageType.stornonaloga.ToDescription(),
                                                     StructureXmlHub.ElementCollectionProveraPojedinacniSend(xmlObjectCollection))));

            return xdoc;
        }

        /// <summary>
        /// XML void session
        /// </summary>
        /// <param name="zid"></param>
        /// <returns></returns>
        public static XDocument GetVoidSession(string zid)
        {
            // Carries only the transaction kind and ZID, with no line number, and uses the
            // stornosesije element.
            XmlObjecterCollection xmlObjectCollection = new XmlObjecterCollection();
            xmlObjectCollection.Add(new XmlObjecter("vrsta_transakcije", "S"));
            xmlObjectCollection.Add(new XmlObjecter("ZID", zid));

            XDocument xdoc = new XDocument(new XDeclaration("1.0", StructureXmlHub.XmlEncoding.windows1250.ToDescription(), null),
                                    new XElement(StructureXmlHub.HeaderRootTag.hub.ToDescription(),
                                        new XElement(StructureXmlHub.HeaderMessageType.stornosesije.ToDescription(),
                                                     StructureXmlHub.ElementCollectionProveraPojedinacniSend(xmlObjectCollection))));

            return xdoc;
        }

        /// <summary>
        /// XML send echo
        /// </summary>
        /// <param name="zid"></param>
        /// <returns></returns>
        public static XDocument GetEcho(string zid)
        {
            // Same two fields as the session void. Only the kind value and the echo element
            // differ.
            XmlObjecterCollection xmlObjectCollection = new XmlObjecterCollection();
            xmlObjectCollection.Add(new XmlObjecter("vrsta_transakcije", "E"));
            xmlObjectCollection.Add(new XmlObjecter("ZID", zid));

            XDocument xdoc = new XDocument(new XDeclaration("1.0", StructureXmlHub.XmlEncoding.windows1250.ToDescription(), null),
                                    new XElement(StructureXmlHub.HeaderRootTag.hub.ToDescription(),
                                        new XElement(StructureXmlHub.HeaderMessageType.echo.ToDescription(),
                                                     StructureXmlHub.ElementCollectionProveraPojedinacniSend(xmlObjectCollection))));

            return xdoc;
        }

        /// <summary>
        /// xml send card authorization
        /// </summary>
        /// <param name="zid"></param>
        /// <param name="brojkomada"></param>
        /// <param name="iznos"></param>
        /// <returns></returns>
        public static XDocument GetAuthorization(string zid, string brojkomada, string iznos)
        {
            // Only the piece count and amount come from the caller, and zid goes in without
            // cleaning. Every other pair below is a fixed literal, sent unchanged on each call.
            XmlObjecterCollection xmlObjectCollection = new XmlObjecterCollection();
            xmlObjectCollection.Add(new XmlObjecter("vrsta_transakcije", "I"));
            xmlObjectCollection.Add(new XmlObjecter("ZID", zid));
            // Regex.Replace throws ArgumentNullException on null input, so brojkomada and iznos
            // must not be null.
            xmlObjectCollection.Add(new XmlObjecter("komada_naloga", ExtendedStrings.StringToXmlCleaner(brojkomada)));
            xmlObjectCollection.Add(new XmlObjecter("iznos_naloga", ExtendedStrings.StringToXmlCleaner(iznos)));
            xmlObjectCollection.Add(new XmlObjecter("nacin_placanja", "GO"));
            xmlObjectCollection.Add(new XmlObjecter("broj_odobrenja", "123456"));
            xmlObjectCollection.Add(new XmlObjecter("TID", "PBZ12345678"));
            xmlObjectCollection.Add(new XmlObjecter("MID", "M12345678"));
            xmlObjectCollection.Add(new XmlObjecter("datum_autorizacije", "110923102542"));
            xmlObjectCollection.Add(new XmlObjecter("PAN", "676112******1234"));
            xmlObjectCollection.Add(new XmlObjecter("EXP", "0113"));
            xmlObjectCollection.Add(new XmlObjecter("RRN", "123456789012"));

            XDocument xdoc = new XDocument(new XDeclaration("1.0", StructureXmlHub.XmlEncoding.windows1250.ToDescription(), null),
                                    new XElement(StructureXmlHub.HeaderRootTag.hub.ToDescription(),
                                        new XElement(StructureXmlHub.HeaderMessageType.izvrsenje.ToDescription(),
                                                     StructureXmlHub.ElementCollectionProveraPojedinacniSend(xmlObjectCollection))));

            return xdoc;
        }

        /// <summary>
        /// XML checker account
        /// </summary>
        /// <param name="zid"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        public static XDocument GetAccountChecker(string zid, UI.Forms.HUB3Account account)
        {
            // Fields are prepared in three ways. IZNOS goes in as is. Codes go through
            // StringToXmlCleaner only. Names, addresses and the payment description are cleaned
            // first and then stripped of diacritics.
            XmlObjecterCollection xmlObjectCollection = new XmlObjecterCollection();
            xmlObjectCollection.Add(new XmlObjecter("vrsta_transakcije", "P3"));
            xmlObjectCollection.Add(new XmlObjecter("ZID", zid));
            xmlObjectCollection.Add(new XmlObjecter("redni_broj", account.RedniBroj.ToString("D2")));
            // The amount is the only HUB3 value not passed through StringToXmlCleaner.
            xmlObjectCollection.Add(new XmlObjecter("iznos", account.HUB3Data.IZNOS));
            xmlObjectCollection.Add(new XmlObjecter("sifra_valute", ExtendedStrings.StringToXmlCleaner(account.HUB3Data.VALUTA)));
            // Cleaning runs before diacritic stripping, so the cleaner sees the original
            // characters.
            xmlObjectCollection.Add(new XmlObjecter("naziv_uplatitelja", Converter.GetCleanStringNonDiacritics(ExtendedStrings.StringToXmlCleaner(account.HUB3Data.IME_i_PREZIME_PLATILAC))));
            xmlObjectCollection.Add(new XmlObjecter("adresa_uplatitelja", Converter.GetCleanStringNonDiacritics(ExtendedStrings.StringToXmlCleaner(account.HUB3Data.ULICA_I_BROJ_PLATILAC))));
            xmlObjectCollection.Add(new XmlObjecter("adresa_uplatitelja_2", Converter.GetCleanStringNonDiacritics(ExtendedStrings.StringToXmlCleaner(account.HUB3Data.PTT_I_MESTO_PLATILAC))));
            xmlObjectCollection.Add(new XmlObjecter("naziv_primatelja", Converter.GetCleanStringNonDiacritics(ExtendedStrings.StringToXmlCleaner(account.HUB3Data.NAZIV_PRIMALAC))));
            xmlObjectCollection.Add(new XmlObjecter("adresa_primatelja", Converter.GetCleanStringNonDiacritics(ExtendedStrings.StringToXmlCleaner(account.HUB3Data.ULICA_I_BROJ_PRIMALAC))));
            xmlObjectCollection.Add(new XmlObjecter("adresa_primatelja_2", Converter.GetCleanStringNonDiacritics(ExtendedStrings.StringToXmlCleaner(account.HUB3Data.PTT_I_MESTO_PRIMALAC))));
            // The account number is cleaned first and then passed to
            // AccountNumberToEighteenDigits.
            xmlObjectCollection.Add(new XmlObjecter("racun_odobrenja", UtilXmlHub.AccountNumberToEighteenDigits(ExtendedStrings.StringToXmlCleaner(account.HUB3Data.RACUN_ILI_IBAN_PRIMALAC))));
            xmlObjectCollection.Add(new XmlObjecter("model_odobrenja", ExtendedStrings.StringToXmlCleaner(account.HUB3Data.MODEL_PRIMALAC)));
            xmlObjectCollection.Add(new XmlObjecter("pnb_odobrenja", ExtendedStrings.StringToXmlCleaner(account.HUB3Data.POZIV_NA_BROJ_PRIMALAC)));
            xmlObjectCollection.Add(new XmlObjecter("sifra_namjene", ExtendedStrings.StringToXmlCleaner(account.HUB3Data.SIFRA_NAMJENE_PRIMALAC)));
            xmlObjectCollection.Add(new XmlObjecter("opis_placanja", Converter.GetCleanStringNonDiacritics(ExtendedStrings.StringToXmlCleaner(account.HUB3Data.OPIS_PLACANJA_PRIMALAC))));

            // Unlike the other four builders, which name windows1250, this declaration names the
            // utf8 encoding.
            XDocument xdoc = new XDocument(new XDeclaration("1.0", StructureXmlHub.XmlEncoding.utf8.ToDescription(), null),
                                    new XElement(StructureXmlHub.HeaderRootTag.hub.ToDescription(),
                                        new XElement(StructureXmlHub.HeaderMessageType.provjera.ToDescription(),
                                                     StructureXmlHub.ElementCollectionProveraPojedinacniSend(xmlObjectCollection))));

            return xdoc;
        }



        #endregion
    }


    /// <summary>
    /// string cleaning collection
    /// </summary>
    public static class ExtendedStrings
    {
        /// <summary>
        /// Deletes characters rather than escaping them. The commas inside the character class are
        /// literal, so commas are removed as well: Ulica 5, A&amp;B becomes Ulica 5 AB. Null input
        /// throws ArgumentNullException.
        /// </summary>
        public static string StringToXmlCleaner(this string stringer)
        {
            //Sifra sa specijalnim karakterima
            string escape_string = @"[\<,\>,\&,\',\""]";

            return System.Text.RegularExpressions.Regex.Replace(stringer, escape_string, string.Empty,
                System.Text.RegularExpressions.RegexOptions.Compiled);
        }
    }
    public static class DocumentExtensions
    {
        /// <summary>
        /// Convert an XDocument to an XmlDocument
        /// </summary>
        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            // The new XmlDocument is filled through a reader over the XDocument, and the source
            // document is not changed.
            var xmlDocument = new XmlDocument();
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
            }
            return xmlDocument;
        }

        /// <summary>
        /// Convert an XmlDocument to an XDocument
        /// </summary>
        public static XDocument ToXDocument(this XmlDocument xmlDocument)
        {
            // MoveToContent skips ahead to the root element, so an XML declaration, comments or
            // processing instructions before the root are not carried into the result.
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                nodeReader.MoveToContent();
                // XDocument.Load reads the whole tree before returning, so disposing the reader
                // afterwards does not affect the result.
                return XDocument.Load(nodeReader);
            }
        }
    }
}
