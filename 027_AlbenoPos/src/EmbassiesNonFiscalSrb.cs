/*
 * Builds a non-fiscal copy of a receipt for an embassy buyer and sends it to the fiscal printer.
 * PrintNonFiscal fills one StringCollection in a fixed order: copy header, company and partner
 * data, operator and receipt number, item lines, base and VAT per tariff group, a legal reduction
 * text chosen by the buyer's cost centre prefix, buyer signature lines, the embassy label and any
 * extra text. All layout follows FiscalPadWidth, so each branch differs between 30- and
 * 40-character rows. The collection is printed in one call, and a non-null result makes
 * SkipDocument close a document left open on the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.SCO;
using System.Collections.Specialized;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos
{
    class EmbassiesNonFiscalSrb : IEmbassiesNonFiscal
    {
        private CompanyData company;
        private IFiscal fiscal;
        private Host host;
        /// <summary>
        /// Widths shared by every line, fixed at construction from the printer's paper width.
        /// </summary>
        private IFiscalPadWidth fiscalPadWidth;
        private PartnersProxy partnerProxy;
        private IGetTariffLabel getTariffLabel;
        /// <summary>
        /// Defaults the item year limit to ManualInput.
        /// </summary>
        internal EmbassiesNonFiscalSrb(CompanyData company, IFiscal fiscal, Host host, PartnersProxy partnerProxy) : this(company, fiscal, host, partnerProxy, EmbassyDateUserYearType.ManualInput)
        { }

        /// <summary>
        /// Items print only when their DateUser year is at or below this value taken as an integer.
        /// </summary>
        private EmbassyDateUserYearType dateUserYear = EmbassyDateUserYearType.ManualInput;

        internal EmbassiesNonFiscalSrb(CompanyData company, IFiscal fiscal, Host host, PartnersProxy partnerProxy, EmbassyDateUserYearType dateUserYear)
        {
            this.company = company;
            this.fiscal = fiscal;
            this.host = host;
            this.partnerProxy = partnerProxy;
            // The printer is cast to FiscalBase to read its paper width, so an IFiscal that does
            // not derive from FiscalBase makes the constructor throw InvalidCastException.
            fiscalPadWidth = new FiscalPadWidth(((FiscalBase)fiscal).PaperWidth);
            this.dateUserYear = dateUserYear;
            getTariffLabel = new GetTariffLabelDBase(host);
        }

        public void PrintNonFiscal(Draft draft, System.Collections.Generic.List<string> additionalText)
        {
            ReceiptsStatistics statistics = new ReceiptsStatistics();
            StringCollection strings = new StringCollection();
            List<TaxRatesValue> listTaxRates = new List<TaxRatesValue>();
            // Company and partner text goes through this converter before centring; the fixed
            // labels are added as written.
            IEncodingConverter encodingConverter = new AsciiConverter();

            #region Header print logic
            strings.Add(new string('-', fiscalPadWidth.RowWidth));
            strings.Add(fiscalPadWidth.LineFormatter.AlignCenter("* K O P I J A    R A Č U N A *"));
            strings.Add(new string('=', fiscalPadWidth.RowWidth));
            // Company, department and partner blocks appear only when OnLineFiscalization is set;
            // otherwise the copy goes straight to the operator lines.
            if (this.fiscal.OnLineFiscalization)
            {
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(encodingConverter.Convert(company.Name)));
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(encodingConverter.Convert(company.Address)));
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(encodingConverter.Convert(company.City)));
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(encodingConverter.Convert(company.DepartmentName)));
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(encodingConverter.Convert(company.DepartmentAddress)));
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(encodingConverter.Convert(company.DepartmentCity)));
                strings.Add(new string('=', fiscalPadWidth.RowWidth));
                PartnerInfoAdds(strings, encodingConverter);
            }
            // Narrow rows give each header value its own line; wide rows pair label and value in
            // 10/30 and 23/17 column splits.
            if (fiscalPadWidth.RowWidth < 40)
            {
                strings.Add("Operater:");
                strings.Add(TaxRatesValue.Truncate(host.User.Ptr + " " + host.User.Name, fiscalPadWidth.RowWidth));
                strings.Add("Datum prometa: " + DateTime.Now.ToShortDateString());
                strings.Add("Vreme: " + DateTime.Now.ToShortTimeString());
                // The number is the point's Receipt counter minus one: POS 3 with counter 120
                // prints 3-119, and the legal block repeats it.
                strings.Add("Račun broj: " + host.PosNumber + "-" + (host.User.Point.Receipt - 1).ToString());
            }
            else
            {
                strings.Add(fiscalPadWidth.LineFormatter.AlignLineLeftColumnTruncateRightColumn("Operater:", 10, TaxRatesValue.Truncate(host.User.Ptr + " " + host.User.Name, fiscalPadWidth.RowWidth), 30));
                strings.Add(fiscalPadWidth.LineFormatter.AlignLineLeftColumnTruncateRightColumn("Datum i vreme prometa: ", 23, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(), 17));
                strings.Add("Račun broj: " + host.PosNumber + "-" + (host.User.Point.Receipt - 1).ToString());
            }
            strings.Add(new string('-', fiscalPadWidth.RowWidth));
            #endregion Header print logic

            #region Item print logic
            decimal total = 0;
            String Ime;
            String Artikal;
            String Oznaka;
            decimal Cena;

            foreach (DraftItem ditem in draft.Items)
            {
                // Items past the year limit are left out of the lines, the tax groups and the sums
                // alike.
                if (ditem.DateUser.Year <= (int)dateUserYear)
                {
                    // The name is cut and padded to exactly the left width so that, on one-line
                    // items, the value starts at a fixed column.
                    Ime = TaxRatesValue.Truncate(ditem.Fiscal.Name, fiscalPadWidth.LeftWidth).PadRight(fiscalPadWidth.LeftWidth);
                    Oznaka = getTariffLabel.Tarrif(ditem.Fiscal.Tariff);
                    Cena = ditem.Fiscal.Price;
                    decimal valueItemCalculated = Cena * ditem.Count;
                    // The value is unit price times count in the configured decimals plus the
                    // tariff label, right-aligned to the right width; a count of 2.5 at price 40
                    // shows 100.
                    Artikal = (valueItemCalculated.ToString(RoundDecimalsConfiguration.StringFormatter, Albeno.Pos.Formats.Digits.LocalFull) + " " + Oznaka).PadLeft(fiscalPadWidth.RightWidth);
                    string itemCountString = string.Empty;
                    string itemPriceString = string.Empty;

                    // A count of exactly 1 puts name and value on one line; any other count,
                    // fractional or negative too, adds a second line of the count with three
                    // decimals and x, the rounded price and =, then the value.
                    if (ditem.Count == 1)
                    {

                        Ime += Artikal;
                    }
                    else
                    {
                        decimal itemCount;

                        itemCount = ditem.Count;
                        itemCountString = (itemCount.ToString("N3", Albeno.Pos.Formats.Digits.LocalFull) + "x").PadLeft(fiscalPadWidth.RightWidth);
                        decimal itemPrice = Decimal.Round(Cena, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                        itemPriceString = (itemPrice.ToString(RoundDecimalsConfiguration.StringFormatter, Albeno.Pos.Formats.Digits.LocalFull) + "=").PadLeft(fiscalPadWidth.RightWidth);
                    }

                    strings.Add(Ime);
                    // Both strings are empty only for a count of 1, so this line is added only for
                    // other counts.
                    if ((itemCountString.Length + itemPriceString.Length) > 0)
                    {
                        strings.Add(itemCountString + itemPriceString + Artikal);
                    }

                    //Ucitavanje poreske stope
                    List<TaxRatesValue> taxRates;
                    // Groups are keyed by tariff: the first item of a tariff creates a group
                    // numbered by list size plus one with that item's tax percentage, and later
                    // items of the same tariff reuse it, keeping the first percentage.
                    taxRates = listTaxRates.Where(item => item.tarrif == ditem.Fiscal.Tariff).ToList();

                    if (taxRates.Count == 0)
                    {
                        listTaxRates.Add(new TaxRatesValue(listTaxRates.Count + 1, ditem.Fiscal.Tariff, ditem.TaxPercentage));
                    }
                    //Smestanje poreskih stopa u niz
                    taxRates = listTaxRates.Where(item => item.tarrif == ditem.Fiscal.Tariff).ToList();
                    // The group gathers each price and count and the tariff label; the base and
                    // VAT printed below come from these accumulated values.
                    taxRates[0].AddTotal(ditem.Fiscal.Price, ditem.Count);
                    taxRates[0].AddTarrifString(Oznaka);

                    decimal vatToPay = (ditem.TaxPercentage / (ditem.TaxPercentage + 100));
                    total = total + decimal.Round(ditem.Count * Cena - vatToPay * ditem.Count * Cena, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                }
            }
            strings.Add(new string('-', fiscalPadWidth.RowWidth));

            //Unos poreskih stopa

            decimal totalSum = 0;
            decimal allSum = 0;

            // The first pass prints each group's net base, its total minus its VAT, rounded; a
            // group with a base of zero or less adds to the sum but gets no line.
            foreach (TaxRatesValue item in listTaxRates)
            {
                decimal valueBase = decimal.Round(item.Total - item.ValueTax, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                totalSum = totalSum + valueBase;
                if (valueBase > 0)
                {
                    strings.Add(("Osnovica    " + item.rateTax.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull) + "%").PadRight(fiscalPadWidth.LeftWidth) + valueBase.ToString(RoundDecimalsConfiguration.StringFormatter, Albeno.Pos.Formats.Digits.LocalFull).PadLeft(fiscalPadWidth.RightWidth));
                }
            }
            strings.Add(("Ukupna osnovica").PadRight(fiscalPadWidth.LeftWidth) + totalSum.ToString(RoundDecimalsConfiguration.StringFormatter, Albeno.Pos.Formats.Digits.LocalFull).PadLeft(fiscalPadWidth.RightWidth));
            // allSum keeps the base sum because totalSum is reset next and reused for the VAT sum.
            allSum = totalSum;

            totalSum = 0;
            // The second pass sums each group's VAT rounded to the configured decimals; a group
            // gets a line only when its ValueBase is above zero.
            foreach (TaxRatesValue item in listTaxRates)
            {
                totalSum = totalSum + decimal.Round(item.ValueTax, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                if (item.ValueBase > 0)
                {
                    strings.Add(("  PDV " + item.tarrifString + "  " + item.rateTax.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull) + "%").PadRight(fiscalPadWidth.LeftWidth) + item.ValueTax.ToString(RoundDecimalsConfiguration.StringFormatter, Albeno.Pos.Formats.Digits.LocalFull).PadLeft(fiscalPadWidth.RightWidth));
                }
            }

            strings.Add(("  Ukupni iznos PDV").PadRight(fiscalPadWidth.LeftWidth) + totalSum.ToString(RoundDecimalsConfiguration.StringFormatter, Albeno.Pos.Formats.Digits.LocalFull).PadLeft(fiscalPadWidth.RightWidth));

            // The amount to pay is the base sum rounded to two places, so VAT is not part of it.
            strings.Add("UKUPNO ZA PLATITI".PadRight(fiscalPadWidth.LeftWidth) + decimal.Round(allSum, 2, MidpointRounding.AwayFromZero).ToString(RoundDecimalsConfiguration.StringFormatter, Albeno.Pos.Formats.Digits.LocalFull).PadLeft(fiscalPadWidth.RightWidth));
            strings.Add(" ".PadRight(fiscalPadWidth.LeftWidth));
            #endregion Item print logic

            #region  legal text
            // The reduction statement names the same receipt number, today's date and, below, the
            // VAT sum now held in totalSum.
            strings.Add("Umanjuje se iznos računa broj: ");
            strings.Add(host.PosNumber + "-" + (host.User.Point.Receipt - 1).ToString());
            if (fiscalPadWidth.RowWidth < 40)
            {
                strings.Add("od " + DateTime.Now.ToShortDateString());
                strings.Add("izdatom na fiskalnoj kasi");
            }
            else
            {
                strings.Add("od " + DateTime.Now.ToShortDateString() + " izdatom na fiskalnoj kasi");
            }
            // The device serial is added only when FlagDetect is set and the Detects call returns
            // null.
            if (fiscal.FlagDetect)
            {
                Detects detects = new Detects();
                if (fiscal.Detects(detects) == null)
                {
                    strings.Add("identifikacioni broj " + detects.Serial);
                }
            }
            strings.Add("za iznos PDV-a   " + totalSum.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull));
            // On narrow rows each prefix 20:, 21: and 30: is checked on its own, and the closing
            // law line prints even when there is no partner or cost centre.
            if (fiscalPadWidth.RowWidth < 40)
            {
                #region Embassies PDV
                if (partnerProxy != null && !string.IsNullOrEmpty(partnerProxy.BuyerCostCenterId))
                {
                    if (partnerProxy.BuyerCostCenterId.StartsWith("20:"))
                    {
                        strings.Add("na osnovu člana 24, stav1,");
                        strings.Add("tačka 16, podtačka 1.");
                    }
                    if (partnerProxy.BuyerCostCenterId.StartsWith("21:"))
                    {
                        strings.Add("na osnovu člana 24, stav1,");
                        strings.Add("tačka 16, podtačka 3.");
                    }
                    if (partnerProxy.BuyerCostCenterId.StartsWith("30:"))
                    {
                        strings.Add("na osnovu člana 24, stav1,");
                        strings.Add("tačka 16, podtačka 2.");
                    }
                }
                #endregion Embassies PDV
                strings.Add("zakona o PDV-u");

            }
            else
            {
                #region Embassies PDV
                // Wide rows join the law name to the article line; a cost centre with any other
                // prefix gets a generic line, and no cost centre prints no legal basis.
                if (partnerProxy != null && !string.IsNullOrEmpty(partnerProxy.BuyerCostCenterId))
                {
                    if (partnerProxy.BuyerCostCenterId.StartsWith("20:"))
                    {
                        strings.Add("na osnovu člana 24, stav1, tačka 16,");
                        strings.Add("podtačka 1. zakona o PDV-u");
                    }
                    else
                        if (partnerProxy.BuyerCostCenterId.StartsWith("21:"))
                        {
                            strings.Add("na osnovu člana 24, stav1, tačka 16,");
                            strings.Add("podtačka 3. zakona o PDV-u");
                        }
                        else
                            if (partnerProxy.BuyerCostCenterId.StartsWith("30:"))
                            {
                                strings.Add("na osnovu člana 24, stav1, tačka 16,");
                                strings.Add("podtačka 2. zakona o PDV-u");
                            }
                            else
                            {
                                strings.Add("na osnovu zakona o PDV-u");
                            }
                }
            }
                #endregion Embassies PDV
            strings.Add("");
            strings.Add("Kupac");
            strings.Add("");
            // Underscores fill the rest of the row after each label: "ID" takes 2 characters and
            // the name label 10, so both lines end at the row width.
            strings.Add("ID" + new string('_', fiscalPadWidth.RowWidth - 2));
            strings.Add("");
            strings.Add("Ime i pr.:" + new string('_', fiscalPadWidth.RowWidth - 10));
            #endregion legal text

            strings.Add(" ".PadRight(fiscalPadWidth.RowWidth));
            strings.Add(fiscalPadWidth.LineFormatter.AlignCenter("AMBASADA"));
            strings.Add("");
            strings.Add(new string('=', fiscalPadWidth.RowWidth));
            //Dodatni tekst na kraju slipa
            if (additionalText != null)
            {
                // Extra lines go after the closing rule exactly as given; a null list adds none.
                foreach (string item in additionalText)
                {
                    strings.Add(item);
                }
            }
            statistics = new ReceiptsStatistics();
            // Any non-null result from the print call sends control to SkipDocument.
            if (fiscal.PrintNonFiscalReceipt(statistics, strings) != null)
            {
                SkipDocument();
            }
        }

        private void SkipDocument()
        {
            FiscalTransactionState fiscalState = new FiscalTransactionState();
            Logger.Log.Info("Skipping document if necessary.");
            // The transaction state is fetched before HasDocument is read; an open document is
            // then closed as a non-fiscal receipt.
            fiscal.GetFiscalTransactionState(fiscalState);

            if (fiscal.HasDocument)
            {
                Logger.Log.Debug("Opened document has been found. Skipping document.");
                fiscal.CloseNonFiscalReceipt();
            }
        }

        /// <summary>
        /// Metoda koja dodaje formatirane stringove sa informacijama o partneru i podacima iz komentara partnera
        /// </summary>
        /// <param name="strings">Stringovi u koje se smeštaju novi formatirani stringovi</param>
        private void PartnerInfoAdds(StringCollection strings, IEncodingConverter converter)
        {
            Boolean flagPartnerPrint = false;

            // Each partner field has its own try, so one that throws, for instance when
            // PartnerInfo is null, is skipped while the rest still print; flagPartnerPrint records
            // whether anything went in.
            if (partnerProxy != null && partnerProxy.PartnersResultProxy != null && partnerProxy.PartnersResultProxy.Result != null)
            {
                try
                {
                    strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(converter.Convert(partnerProxy.PartnersResultProxy.Result.PartnerInfo.Name)));
                    flagPartnerPrint = true;
                }
                catch { }
                try
                {
                    strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(converter.Convert(partnerProxy.PartnersResultProxy.Result.PartnerInfo.Address)));
                    flagPartnerPrint = true;
                }
                catch { }
                try
                {
                    strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(converter.Convert(partnerProxy.PartnersResultProxy.Result.PartnerInfo.City)));
                    flagPartnerPrint = true;
                }
                catch { }
                try
                {
                    strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(converter.Convert(partnerProxy.PartnersResultProxy.Result.PartnerInfo.ZipCode)));
                    flagPartnerPrint = true;
                }
                catch { }
            }
            // The comment is split on commas and each part is prefixed by a position tag, so
            // "A,B,7" gives name, surname and ID lines; an empty comment still gives one tagged
            // line, and a null proxy or comment throws and is swallowed.
            try
            {
                string comment = partnerProxy.Comment;
                string[] commentList = comment.Split(',');
                Int32 index = 0;
                foreach (string commentItem in commentList)
                {
                    index++;
                    strings.Add(converter.Convert(HeaderPerson(index)) + converter.Convert(commentItem));
                }
                flagPartnerPrint = true;
            }
            catch { }
            // A closing rule follows only when a partner or comment line was added.
            if (flagPartnerPrint)
            {
                strings.Add(new String('=', fiscalPadWidth.RowWidth));

            }
        }
        /// <summary>
        /// Output: Ime:\Prezime:\ID:
        /// </summary>
        /// <param name="i">Red za koji je potreban string. One,Two,Tree</param>
        /// <returns>tagovi</returns>
        private string HeaderPerson(int i)
        {
            // Positions above 2 all get the ID tag, so a fourth comment part is tagged like the
            // third.
            if (i == 1) return TextBoxInputEmbassyTags.TagName + ":";
            if (i == 2) return TextBoxInputEmbassyTags.TagSurname + ":";
            return TextBoxInputEmbassyTags.TagID + ":";
        }
    }
}
