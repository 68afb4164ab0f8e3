/*
 * Builds the text lines of a gift-card payment slip from a card authorization response, sized for
 * a thermal printer of a given character width. The constructor fixes the formatter and decides
 * once whether only a single copy may be printed. PrintSlip then either returns the slip lines for
 * the requested copy or returns null when nothing should print. Header data comes from the host's
 * company record, with an empty record used when the lookup throws. GetLabel picks one of two
 * spellings for some words depending on whether the currency symbol is EUR, and a custom footer
 * configured on the host replaces the closing thank-you lines.
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Pos.Devices.ThermalPrinter;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.SCO;
    using System;
    using System.Collections.Specialized;

    internal class NonFiscalPrintBullGift : INonFiscalPrintManager
    {
        private Host host;
        private AuthorizationReponse response;
        private IFormatter format;
        /// <summary>
        /// Computed once in the constructor from the response's protocol type and whether its
        /// signature flag is "1"; when true, every copy after the first yields null. A null
        /// response leaves it false.
        /// </summary>
        private readonly bool printSingleSlip;

        internal NonFiscalPrintBullGift(Host host, AuthorizationReponse response, int width)
        {
            this.host = host;
            this.response = response;
            // The formatter gets half the width (integer division) and the full width, so width 42
            // passes 21 and 42, and width 33 passes 16 and 33; PaperWidth and LeftColumnWidth used
            // by PrintSlip come from this object.
            this.format = new Albeno.Pos.Devices.ThermalPrinter.Formatter(width / 2, width);
            this.printSingleSlip = response != null && new PrintSingleSlipPosTerminal(host).OnlyOneCopy(response.ECRProtocolType, response.SignatureLine == "1");
        }

        /// <summary>
        /// Trim string when string lenght is bigger from parameter width
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        private string TrimString(string buffer, int width)
        {
            // Cuts the text to its first width characters, e.g. "ABCDEF" with width 4 gives
            // "ABCD"; text at or under the width is returned as is.
            if (buffer.Length > width)
            {
                return buffer.Substring(0, width);
            }

            return buffer;
        }

        /// <summary>
        /// brojSlipa is the copy number, and a value above 1 counts as a repeat copy. The method
        /// returns null when there is no response, when the card number is null or empty, or when a
        /// repeat copy is asked for while single-slip printing is on.
        /// </summary>
        public StringCollection PrintSlip(int brojSlipa)
        {
            if (this.response == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(response.CardNumber))
            {
                return null;
            }

            if (this.printSingleSlip && brojSlipa > 1)
            {
                return null;
            }

            Logger.Log.Info("NonFiscalPrintBullGift -- Print slip");

            CompanyData company;

            // The host's cached company is used first. If it is null, an empty CompanyData is
            // initialised and passed to host.GetCompanyData with this POS number. Any exception
            // falls back to an empty record and is logged, so the slip is still produced with the
            // header lines taken from the empty record.
            try
            {
                company = host.GetCompany;
                if (company == null)
                {
                    company = new CompanyData();
                    company.InitEmpty();
                    host.GetCompanyData(host.PosNumber, company);
                }
            }
            catch (Exception x)
            {
                company = new CompanyData();
                company.InitEmpty();
                Logger.Log.Info("#error on NonFiscalPrintBullGift# /CompanyData/" + x.Message);
            }

            StringCollection sl = new StringCollection();
            sl.Add(this.format.AlignCenter("GIFT KARTICA"));
            sl.Add(new string('=', this.format.PaperWidth));

            // Each header field is cut to the paper width before centring, so a long company name
            // still fits on one printed row.
            sl.Add(this.format.AlignCenter(this.TrimString(company.Name, this.format.PaperWidth)));
            sl.Add(this.format.AlignCenter(this.TrimString(company.IdentificationNumber, this.format.PaperWidth)));
            sl.Add(this.format.AlignCenter(this.TrimString(company.DepartmentName, this.format.PaperWidth)));
            sl.Add(this.format.AlignCenter(this.TrimString(company.DepartmentAddress, this.format.PaperWidth)));
            sl.Add(this.format.AlignCenter(this.TrimString(company.DepartmentCity, this.format.PaperWidth)));

            sl.Add(new string('=', this.format.PaperWidth));

            // Two-column row: the left text goes through AlignLeftLeftColumn and the right text is
            // right-aligned within LeftColumnWidth and appended. The rows below are built the same
            // way.
            sl.Add(this.format.AlignLeftLeftColumn(string.Format("MID: {0}", response.MidNumber)) + this.format.AlignRight(string.Format("TID: {0}", response.TID.Trim()), this.format.LeftColumnWidth));

            // Paper narrower than 40 characters gets date and time on separate rows. From 40 up
            // they share one row, with the date on the left and the time label and value on the
            // right.
            if (this.format.PaperWidth < 40)
            {
                sl.Add(this.format.AlignLeftLeftColumn("Datum: ") + this.format.AlignRight(response.TransactionDate, this.format.LeftColumnWidth));
                sl.Add(this.format.AlignLeftLeftColumn(string.Format("{0}: ", this.GetLabel(LabelBullSlipType.Vreme, response.CurrencySymbol))) + this.format.AlignRight(response.TransactionTime, this.format.LeftColumnWidth));
            }
            else
            {
                sl.Add(this.format.AlignLeftLeftColumn("Datum: " + response.TransactionDate) + this.format.AlignRight(string.Format("{0}: ", this.GetLabel(LabelBullSlipType.Vreme, response.CurrencySymbol)) + response.TransactionTime, this.format.LeftColumnWidth));
            }

            // The transaction number is the literal "001", then the trimmed batch number, then the
            // transaction number; batch "12 " and number 345 print as "00112345".
            sl.Add(this.format.AlignLeftLeftColumn("Br.transakcije:") + this.format.AlignRight(string.Format("001{0}{1}", response.BatchNumber.Trim(), response.TransactionNumber), this.format.LeftColumnWidth));

            sl.Add(this.format.AlignLeftLeftColumn(response.CardType ?? "GIFT" + this.GetLabel(LabelBullSlipType.Vrijedi, response.CurrencySymbol) + " do:") + this.format.AlignRight(response.ExpirationDate, this.format.LeftColumnWidth));

            sl.Add(this.format.AlignLeftLeftColumn(response.CardNumber.Trim()));

            // The amount is formatted in the formatter's culture with grouping and two decimals,
            // then the currency symbol is added; 1234.5 prints as "1,234.50" under a culture with
            // comma grouping and a dot decimal.
            sl.Add(this.format.AlignLeftLeftColumn("  Ukupno:") + this.format.AlignRight(string.Format(this.format.Culture, "{0:#,##0.00} {1}", response.Amount1, response.CurrencySymbol), this.format.LeftColumnWidth));

            sl.Add(new string(' ', this.format.PaperWidth));

            sl.Add(this.format.AlignCenter(response.DisplayMessage.Trim()));

            // The approval number and a following blank row appear only when an authorization code
            // is present.
            if (!string.IsNullOrEmpty(response.AuthorizationCode))
            {
                sl.Add(this.format.AlignCenter(string.Format("Broj odobrenja: {0}", response.AuthorizationCode.Trim())));
                sl.Add(new string(' ', this.format.PaperWidth));
            }

            // The narrow layout splits this sentence over two centred rows.
            if (this.format.PaperWidth < 40)
            {
                sl.Add(this.format.AlignCenter("Teretite racun za"));
                sl.Add(this.format.AlignCenter("navedeni iznos"));
            }
            else
            {
                sl.Add(this.format.AlignCenter("Teretite racun za navedeni iznos"));
            }

            // When the point of sale has custom footer lines, each is centred and the slip ends
            // here, so the standard thanks and keep-for-records rows are not added.
            if (host.User.Point.PrintCustomFooterTextPosTransactionSlip.Count > 0)
            {
                foreach (string footerTranscationSlip in host.User.Point.PrintCustomFooterTextPosTransactionSlip)
                {
                    sl.Add(this.format.AlignCenter(footerTranscationSlip));
                }

                return sl;
            }

            sl.Add(this.format.AlignCenter("Hvala na " + this.GetLabel(LabelBullSlipType.Poverenje, response.CurrencySymbol)));

            if (this.format.PaperWidth < 40)
            {
                sl.Add(this.format.AlignCenter("Molimo zadrzite za"));
                sl.Add(this.format.AlignCenter(this.GetLabel(LabelBullSlipType.Licnu, response.CurrencySymbol) + " evidenciju"));
            }
            else
            {
                sl.Add(this.format.AlignCenter(string.Format("Molimo zadrzite za {0} evidenciju", this.GetLabel(LabelBullSlipType.Licnu, response.CurrencySymbol))));
            }

            return sl;
        }

        /// <summary>
        /// The currency check ignores case, so "EUR" or "Eur" selects Vrijeme, povjerenju, osobnu
        /// and Vrijedi. Any other currency gives Vreme, poverenju, licnu and vredi. A label type
        /// outside these four falls through both chains and returns an empty string.
        /// </summary>
        private string GetLabel(LabelBullSlipType slipType, string currency)
        {
            if (currency.ToLower() == "eur")
            {
                if (slipType == LabelBullSlipType.Vreme)
                {
                    return "Vrijeme";
                }
                else if (slipType == LabelBullSlipType.Poverenje)
                {
                    return "povjerenju";
                }
                else if (slipType == LabelBullSlipType.Licnu)
                {
                    return "osobnu";
                }
                else if (slipType == LabelBullSlipType.Vrijedi)
                {
                    return "Vrijedi";
                }
            }

            if (slipType == LabelBullSlipType.Vreme)
            {
                return "Vreme";
            }
            else if (slipType == LabelBullSlipType.Poverenje)
            {
                return "poverenju";
            }
            else if (slipType == LabelBullSlipType.Licnu)
            {
                return "licnu";
            }
            else if (slipType == LabelBullSlipType.Vrijedi)
            {
                return "vredi";
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
