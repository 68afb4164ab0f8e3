/*
 * Builds a non-fiscal receipt copy for a draft, line by line, and prints it on the fiscal device.
 * PrintNonFiscal fills a StringCollection in order: a title, and company and partner data when the
 * device does online fiscalization. Operator, date and receipt numbers follow, then item lines and
 * a total without VAT. Last come tax-free footer text, a signature line and any extra text. All
 * lines go to the device in one call, and a non-null return makes SkipDocument close a document
 * still open.
 */
using Albeno.Pos.SCO;
using Albeno.Pos.Devices.ThermalPrinter;
using System.Collections.Specialized;
using Albeno.Pos.Devices;
using System.Collections.Generic;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using System;

namespace Albeno.Pos
{

    internal class EmbassiesNonFiscal : IEmbassiesNonFiscal
    {
        private CompanyData company;
        private IFiscal fiscal;
        private Hosts.Host host;

        private IFiscalPadWidth fiscalPadWidth;
        private PartnersProxy partnerProxy;

        private IFormatter formatter;

        internal EmbassiesNonFiscal(CompanyData company, IFiscal fiscal, Host host, PartnersProxy partnerProxy)
        {
            this.company = company;
            this.fiscal = fiscal;
            this.host = host;
            this.partnerProxy = partnerProxy;

            // Row and column widths come from the device's paper width, so fiscal must be a
            // FiscalBase or the constructor throws.
            fiscalPadWidth = new FiscalPadWidth(((FiscalBase)fiscal).PaperWidth);
            formatter = new Albeno.Pos.Devices.ThermalPrinter.Formatter(20, 42);
        }

        public void PrintNonFiscal(Draft draft, List<string> additionalText)
        {
            StringCollection strings;
            ReceiptsStatistics statistics = new ReceiptsStatistics();
            strings = new StringCollection();

            // A running sum of each item's AmountVatExcl from DraftItemTaxHelper, printed as the
            // total, while each line amount uses PriceVatExcl times Count.
            Decimal amountToPayVatExcl = 0.00m;

            // Convert diacritics for thermal print
            IEncodingConverter converter = new AsciiConverter();

            strings.Add(new string('-', fiscalPadWidth.RowWidth));
            strings.Add(fiscalPadWidth.LineFormatter.AlignCenter("* K O P I J A    R A Č U N A *"));
            strings.Add(new string('=', fiscalPadWidth.RowWidth));
            // Company, department and partner details appear only with online fiscalization, and
            // each passes through the ASCII converter first.
            if(fiscal.OnLineFiscalization)
            {
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(converter.Convert(company.Name)));
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(converter.Convert(company.Address)));
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(converter.Convert(company.City)));
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(converter.Convert(company.DepartmentName)));
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(converter.Convert(company.DepartmentAddress)));
                strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(converter.Convert(company.DepartmentCity)));
                strings.Add(new string('=', fiscalPadWidth.RowWidth));
                PartnerInfoAdds(strings, converter);
            }

            // The footer is used here only for its FiscalPosNumber, which is built from the
            // business unit and point codes.
            IGenerateFiscalizationReceiptId receiptIdGenerator = new GenerateReceiptIdMne(host.GetCompany.PUBusinessUnitCode, host.User.Point.PUTcrCode);
            EndOfReceiptFooter footer = new EndOfReceiptFooter(0, string.Empty, receiptIdGenerator, false);
            // Paper narrower than 40 characters puts each label and value on separate lines. Wider
            // paper uses two-column rows whose widths add to 40, as 10+30 and 23+17.
            if (fiscalPadWidth.RowWidth < 40)
            {
                strings.Add("Operater:");
                strings.Add(TaxRatesValue.Truncate(host.User.Ptr + " " + host.User.Name, fiscalPadWidth.RowWidth));
                strings.Add("Datum prometa: " + DateTime.Now.ToShortDateString());
                strings.Add("Vreme: " + DateTime.Now.ToShortTimeString());
                // Combines the POS number with the receipt counter less one, e.g. POS 3 with
                // counter 15 prints [3-14].
                strings.Add("INT.BR.RACUNA: [" + this.host.PosNumber + "-" + (host.User.Point.Receipt - 1) + "]");
                strings.Add("FISK.BR.RACUNA:");
                strings.Add(footer.FiscalPosNumber);
            }
            else
            {
                strings.Add(fiscalPadWidth.LineFormatter.AlignLineLeftColumnTruncateRightColumn("Operater:", 10, TaxRatesValue.Truncate(host.User.Ptr + " " + host.User.Name, fiscalPadWidth.RowWidth), 30));
                strings.Add(fiscalPadWidth.LineFormatter.AlignLineLeftColumnTruncateRightColumn("Datum i vreme prometa: ", 23, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(), 17));
                strings.Add("INT.BR.RACUNA: [" + this.host.PosNumber + "-" + (host.User.Point.Receipt - 1) + "]");
                strings.Add("FISK.BR.RACUNA: " + footer.FiscalPosNumber);
            }
            strings.Add(new string('-', fiscalPadWidth.RowWidth));
            foreach (DraftItem item in draft.Items)
            {
                //No cancelation lines or points/arrows or payment methods
                if (item.DateUser.Year <= 2000)
                {
                    // Only items dated in or before 2000 are printed. The name is cut and padded
                    // to exactly LeftWidth so the amounts line up.
                    string leftPart = TaxRatesValue.Truncate(item.Fiscal.Name, fiscalPadWidth.LeftWidth).PadRight(fiscalPadWidth.LeftWidth);

                    DraftItemTaxHelper taxHelper = new DraftItemTaxHelper();
                    taxHelper.Calculate(item);

                    amountToPayVatExcl += taxHelper.AmountVatExcl;

                    // The line amount is the unit price without VAT times the count, padded left
                    // to RightWidth.
                    Decimal amountVatExcl = taxHelper.PriceVatExcl * item.Count;
                    string rightPart = amountVatExcl.ToString(
                        RoundDecimalsConfiguration.StringFormatter, Formats.Digits.LocalFull).PadLeft(fiscalPadWidth.RightWidth);
                    string firstRow = "";
                    string secondRow = "";
                    // A count of exactly 1 fits on one line as name plus amount. Any other count
                    // prints the name line, then a row with the count in three decimals and x, the
                    // rounded unit price with =, and the amount.
                    if (item.Count == 1m)
                    {
                        leftPart += rightPart;
                    }
                    else
                    {
                        Decimal firstRowValue = item.Count;
                        firstRow = (firstRowValue.ToString("N3", Formats.Digits.LocalFull) + "x").PadLeft(fiscalPadWidth.RightWidth);
                        secondRow = (decimal.Round(taxHelper.PriceVatExcl, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero).ToString(
                            RoundDecimalsConfiguration.StringFormatter, Formats.Digits.LocalFull) + "=").PadLeft(fiscalPadWidth.RightWidth);
                    }
                    strings.Add(leftPart);
                    // Only counts other than 1 fill firstRow and secondRow, so only they get this
                    // second line.
                    if ((firstRow.Length + secondRow.Length) > 0)
                    {
                        strings.Add(firstRow + secondRow + rightPart);
                    }
                }
            }
            {
                strings.Add(new string('-', fiscalPadWidth.RowWidth));
                // The total is rounded to two decimals with the midpoint away from zero, e.g.
                // 10.125 becomes 10.13.
                strings.Add(

                    "UKUPNO ZA PLATITI".PadRight(fiscalPadWidth.LeftWidth) +
                    decimal.Round(amountToPayVatExcl, 2, MidpointRounding.AwayFromZero).ToString(RoundDecimalsConfiguration.StringFormatter, Formats.Digits.LocalFull).PadLeft(fiscalPadWidth.RightWidth)
                    );
                strings.Add(" ".PadRight(fiscalPadWidth.LeftWidth));
            }
            {
                // Footer lines come from the tax-free footer builder, given the partner proxy, the
                // formatter and the row width, and are copied one by one.
                IEndOfReceiptFooterText endCustom = new EndOfReceiptFooterTaxFree().Create(
                    new EndOfReceiptFooterTextParamWrapper(partnerProxy), formatter, fiscalPadWidth.RowWidth);
                StringCollection endCustomText = endCustom.CustomText();
                {
                    foreach (string item in endCustomText)
                    {
                        strings.Add(item);
                    }

                    strings.Add(String.Empty);
                    strings.Add("Potpis:" + new string('_', fiscalPadWidth.RowWidth - 10));
                    strings.Add(" ".PadRight(fiscalPadWidth.RowWidth));
                    strings.Add(new string('=', fiscalPadWidth.RowWidth));
                    // When additionalText is null, nothing extra is printed.
                    if (additionalText != null)
                    {
                        foreach (string item in additionalText)
                        {
                            strings.Add(item);
                        }
                    }

                    statistics = new ReceiptsStatistics();
                    if (this.fiscal.PrintNonFiscalReceipt(statistics, strings) != null)
                    {
                        this.SkipDocument();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the transaction state from the device, then closes the non-fiscal receipt if the
        /// device reports an open document; otherwise it does nothing.
        /// </summary>
        private void SkipDocument()
        {
            Logger.Log.Info("Skipping document if necessary.");

            // Check whether we have an open document.
            FiscalTransactionState transactionState = new FiscalTransactionState();
            this.fiscal.GetFiscalTransactionState(transactionState);

            if (this.fiscal.HasDocument)
            {
                // We have an open document!
                Logger.Log.Debug("Opened document has been found. Skipping document.");

                // Finish receipt.
                this.fiscal.CloseNonFiscalReceipt();
            }
        }

        /// <summary>
        /// Adds the partner's name and up to two comment fields to the header, then an = rule if
        /// either step completed.
        /// </summary>
        private void PartnerInfoAdds(StringCollection strings, IEncodingConverter converter)
        {
            bool addAdds = false;
            if (partnerProxy != null)
            {
                if (partnerProxy.PartnersResultProxy != null)
                {
                    if (partnerProxy.PartnersResultProxy.Result != null)
                    {
                        // If PartnerInfo is missing or conversion fails, the exception is
                        // swallowed and no name line is added.
                        try
                        {
                            strings.Add(fiscalPadWidth.LineFormatter.AlignCenter(converter.Convert(partnerProxy.PartnersResultProxy.Result.PartnerInfo.Name)));
                            addAdds = true;
                        }
                        catch { }
                    }
                }
            }

            // Any exception here, such as a null proxy or comment, is swallowed. It leaves addAdds
            // as the name step set it, and fields already added stay.
            try
            {
                string partnerComment = partnerProxy.Comment;
                string[] spitIt = partnerComment.Split(',');
                int position = 0;
                // Uvek mogu biti samo dva maksimum. Za sada.
                foreach (string partnerFieldValue in spitIt)
                {
                    // The position counts every field, empty ones included, and only positions 1
                    // and 2 print, e.g. "A,,C" prints only A, and ",B" prints B under the surname
                    // header.
                    position++;
                    if (!String.IsNullOrEmpty(partnerFieldValue) && position < 3)
                    {
                        strings.Add(converter.Convert(this.HeaderPerson(position)) + converter.Convert(partnerFieldValue));
                    }
                }
                addAdds = true;
            }
            catch { }

            if (addAdds)
            {
                strings.Add(new string('=', fiscalPadWidth.RowWidth));
            }
        }

        /// <summary>
        /// Maps a field position to its header: 1 gives the name tag, 2 the surname tag, and any
        /// other value the ID tag, each followed by a colon.
        /// </summary>
        private string HeaderPerson(int i)
        {
            if (i == 1)
            {
                return TextBoxInputEmbassyTags.TagName + ":";
            }
            else if (i == 2)
            {
                return TextBoxInputEmbassyTags.TagSurname + ":";
            }
            else
            {
                return TextBoxInputEmbassyTags.TagID + ":";
            }
        }
    }
}
