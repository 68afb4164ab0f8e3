/*
 * Builds receipt text, as lists of lines meant to fit 30 characters, for a HUB3 cash payment
 * session. FormatHeader produces one receipt for the whole session: it takes the date, ZID,
 * approval marker and currency from the first order, then lists each order that is not void.
 * FormatItems produces a receipt for a single order, and FormatFooter produces a short summary
 * block. Amount lines go through FormatLine, which right-aligns the value so that label and value
 * together fill the 30-character width. All three read the session's ZID and footer data, so those
 * must be filled in before formatting.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Formats;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.SCO;
    using System;
    using System.Collections.Specialized;

    internal class HUB3NonFiscalBuilder
    {
        // Fields
        private const int papertWidth = 30;

        // Methods
        public StringCollection FormatFooter(HUB3Session hub3Session)
        {
            // If the marker is longer than 27 characters, the padding in FormatLine has no effect
            // and that line prints wider than 30.
            return new StringCollection { "==============================", this.FormatLine("Referentna oznaka:", string.Empty), this.FormatLine("   ", hub3Session.HUB3FooterPrintNonFiscal.ReferentMarker), this.FormatLine("Koliko naloga:", hub3Session.HUB3FooterPrintNonFiscal.BrojKomada.ToString()), this.FormatLine("Iznos:", hub3Session.HUB3FooterPrintNonFiscal.IznosNaloga.ToString("N2", Digits.LocalFull)), "==============================" };
        }

        public StringCollection FormatHeader(HUB3Session hub3Session, string point, string user, Host host, string prefixzid)
        {
            StringCollection collection = new StringCollection();
            collection.Add("----------  POTVRDA  ---------");
            collection.Add("==   U ime i za račun   ==");
            collection.Add("Primer Banka a.d.");
            collection.Add("Primerna ulica 1");
            collection.Add("00000 Primerovo");
            collection.Add(string.Empty);
            int accountCount = 0;
            string currency = string.Empty;
            foreach (HUB3Account account in hub3Session.HUB3AccountCollection)
            {
                accountCount++;
                // Session-level lines come once, from the first order, even when that order is
                // void. If the session has no orders, these lines are missing and the currency in
                // the totals stays empty.
                if (accountCount == 1)
                {
                    collection.Add("datum uplate: " + account.DateTransation.ToString("dd.MM.yyyy HH:mm"));
                    collection.Add("==============================");
                    collection.Add("ZID:");
                    // The ZID is printed as three groups, characters 0-9, 10-15 and 16-21. It must
                    // be at least 22 characters long, or Substring throws
                    // ArgumentOutOfRangeException.
                    collection.Add("  " + hub3Session.ZID.ZID.Substring(0, 10) + " " + hub3Session.ZID.ZID.Substring(10, 6) + " " + hub3Session.ZID.ZID.Substring(0x10, 6));
                    collection.Add("Broj potvrde:");
                    // Replace removes every occurrence of prefixzid, not only a leading one,
                    // before the remainder is converted to a number.
                    collection.Add("      " + Converter.Convert2Long(hub3Session.ZID.ZID.Replace(prefixzid, string.Empty)));
                    collection.Add("Broj odobrenja:  ");
                    collection.Add(hub3Session.HUB3FooterPrintNonFiscal.ReferentMarker);
                    collection.Add("Koliko naloga: " + hub3Session.HUB3FooterPrintNonFiscal.BrojKomada);
                    collection.Add("==============================");
                    currency = account.HUB3Data.VALUTA;
                }
                // Void orders are left out of the listing but still count towards the first-order
                // check above.
                if (account.HUB3AccountStatus != HUB3AccountStatus.Void)
                {
                    collection.Add("Platilac: ");
                    collection.Add("  " + account.HUB3Data.IME_i_PREZIME_PLATILAC);
                    collection.Add("Primalac: ");
                    collection.Add("  " + account.HUB3Data.NAZIV_PRIMALAC);
                    collection.Add("Opis: " + account.HUB3Data.OPIS_PLACANJA_PRIMALAC);
                    collection.Add("Račun primaoca plaćanja: ");
                    collection.Add("  " + account.HUB3Data.RACUN_ILI_IBAN_PRIMALAC);
                    collection.Add("MOD: " + account.HUB3Data.MODEL_PRIMALAC);
                    collection.Add("PNB: " + account.HUB3Data.POZIV_NA_BROJ_PRIMALAC);
                    // A description with exactly one colon is split over two lines: "Label:Value"
                    // prints "Label:" and then "Value". With no colon or with several colons, it
                    // prints unchanged on one line.
                    string[] strArray = account.Hub3AccountReceived.Description.Split(new char[] { ':' });
                    if (strArray.Length == 2)
                    {
                        collection.Add(strArray[0] + ":");
                        collection.Add(strArray[1]);
                    }
                    else
                    {
                        collection.Add(account.Hub3AccountReceived.Description);
                    }
                    collection.Add("==============================");
                    collection.Add(this.FormatLine("Iznos:", account.HUB3Data.IZNOS_DECIMAL.ToString("N2", Digits.LocalFull)));
                    collection.Add(this.FormatLine("Naknada:", account.IznosNaknadeGotovina.ToString("N2", Digits.LocalFull)));
                    collection.Add("==============================");
                }
            }
            // Both totals come from the session's own sums, not from the orders listed above. They
            // can differ from the listed amounts if those sums include void orders.
            collection.Add(this.FormatLine("UKUPNO: (" + currency + ")", (hub3Session.AmountReimbursementTotal + hub3Session.AmountTotal).ToString("N2", Digits.LocalFull)));
            collection.Add(string.Empty);
            collection.Add(this.FormatLine("PLAĆENO: (Gotovina)", (hub3Session.AmountReimbursementTotal + hub3Session.AmountTotal).ToString("N2", Digits.LocalFull)));
            collection.Add(string.Empty);
            collection.Add(string.Empty);
            collection.Add("Porez na dodatu vrednost nije");
            collection.Add("zaračunat prema članu 25.stav");
            collection.Add("1.tačka 5.Zakona o porezu na");
            collection.Add("dodatu vrednost.");
            collection.Add(string.Empty);
            collection.Add("Važi bez pečata i potpisa.");
            collection.Add(string.Empty);
            collection.Add("Za informacije i reklamacije");
            collection.Add("obratite se na telefon 00000");
            collection.Add("(Poziv će se tarifirati po");
            collection.Add("ceni koja važi za pozive ka");
            collection.Add("fiksnoj telefoniji, u skladu");
            collection.Add("sa cenovnikom konkretnog");
            collection.Add("provajdera mobilne/fiksne");
            collection.Add("telefonije) ili na e-mail");
            collection.Add("adresu: info@bank.example");
            return collection;
        }

        public StringCollection FormatItems(HUB3Session hub3Session, HUB3Account hub3Account, string point, string user, Host host)
        {
            StringCollection collection = new StringCollection();
            // Void orders get the STORNO heading; every other status, including Neutral and
            // ValidatedFalse, gets POTVRDA.
            collection.Add((hub3Account.HUB3AccountStatus == HUB3AccountStatus.Void) ? "     STORNO" : "     POTVRDA");
            collection.Add("U ime i za račun");
            collection.Add(host.User.Point.Sector.Unit.Name);
            collection.Add("PIB: xxx");
            collection.Add(string.Empty);
            collection.Add("datum uplate: " + hub3Account.DateTransation.ToString("dd.MM.yyyy HH:mm"));
            collection.Add("==============================");
            // The same 22-character minimum on the ZID applies here as in FormatHeader.
            collection.Add(string.Concat(new object[] { "ZID:  ", hub3Session.ZID.ZID.Substring(0, 10), " ", hub3Session.ZID.ZID.Substring(10, 6), " ", hub3Session.ZID.ZID.Substring(16, 6) }));
            collection.Add("Potvrda o uplati br.");
            collection.Add("      BROJ DOK xx1");
            collection.Add("Broj odobrenja   ");
            collection.Add("==============================");
            collection.Add("Platilac");
            collection.Add("   " + hub3Account.HUB3Data.IME_i_PREZIME_PLATILAC);
            collection.Add("Primalac");
            collection.Add("   " + hub3Account.HUB3Data.NAZIV_PRIMALAC);
            collection.Add("Opis: " + hub3Account.HUB3Data.OPIS_PLACANJA_PRIMALAC);
            collection.Add("Račun primaoca: " + hub3Account.HUB3Data.RACUN_ILI_IBAN_PRIMALAC);
            collection.Add("MOD: " + hub3Account.HUB3Data.MODEL_PRIMALAC);
            collection.Add("PNB: ***-****");
            collection.Add("==============================");
            collection.Add(this.FormatLine("Iznos:", hub3Account.HUB3Data.IZNOS_DECIMAL.ToString("N2", Digits.LocalFull)));
            collection.Add(this.FormatLine("Naknada:", hub3Account.IznosNaknadeGotovina.ToString("N2", Digits.LocalFull)));
            collection.Add("==============================");
            // The single-order total is the order amount plus its cash fee, computed here rather
            // than taken from the session.
            collection.Add(this.FormatLine("UKUPNO: (" + hub3Account.HUB3Data.VALUTA + ")", (hub3Account.HUB3Data.IZNOS_DECIMAL + hub3Account.IznosNaknadeGotovina).ToString("N2", Digits.LocalFull)));
            collection.Add(string.Empty);
            collection.Add(this.FormatLine("PLAĆENO: (Gotovina)", (hub3Account.HUB3Data.IZNOS_DECIMAL + hub3Account.IznosNaknadeGotovina).ToString("N2", Digits.LocalFull)));
            collection.Add(string.Empty);
            collection.Add(string.Empty);
            collection.Add("Temeljem odredbi članka 11 ");
            collection.Add("stavka 1 tačke 2 Zakona o PDV");
            collection.Add("porez nije uračunat");
            collection.Add(string.Empty);
            collection.Add("Za informacije i reklamacije ");
            collection.Add("javite se na besplatan telefon");
            collection.Add("0800 000 000 ili cs@c.example");
            return collection;
        }

        /// <summary>
        /// Left-pads the input to centre it within 30 columns. For 5 characters, (30 - 5) / 2 + 5 =
        /// 17, so 12 spaces precede it and the remaining 13 columns stay unfilled. Input over 30
        /// characters comes back unchanged.
        /// </summary>
        private string Center(string input)
        {
            return input.PadLeft((30 - input.Length) / 2 + input.Length);
        }

        private string FormatLine(string left)
        {
            // Fills the rest of the 30 columns with the leading characters of a shared UI string,
            // which must be at least 30 - left.Length long. A left part over 30 characters makes
            // Substring throw.
            return string.Format("{0}{1}", left, Albeno.Pos.UI.Strings.List[0xba].Substring(0, 30 - left.Length));
        }

        private string FormatLine(string left, string right)
        {
            // The right part is padded to 30 - left.Length. For example, "Iznos:" (6 characters)
            // with an 8-character amount gets 16 spaces between them, for exactly 30. A longer
            // right part is not cut and overruns the width, and a left part over 30 characters
            // makes PadLeft throw.
            return string.Format("{0}{1}", left, right.PadLeft(30 - left.Length));
        }

        private string Truncate(string input, int length)
        {
            // Strings at or under the limit come back as the same instance; longer ones are cut to
            // their first length characters.
            if (input.Length <= length)
            {
                return input;
            }
            return input.Substring(0, length);
        }
    }
}
