/*
 * Builds the text lines of a card payment slip from an authorization response for a thermal
 * printer of a given width, including instalments, cash-back amounts, approval state and a
 * signature line. The constructor stores the host, the response and the instalment count, builds
 * the formatter, and decides once whether only one copy may print. PrintSlip returns the lines for
 * the requested copy, or null when there is nothing to print. ResponseApproved decides between the
 * approved and the declined message blocks, and GetLabel switches some words to a second spelling
 * when the currency is EUR. A custom footer from the host, when present, replaces the closing
 * thanks.
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Pos.Devices.ThermalPrinter;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.SCO;
    using System;
    using System.Collections.Specialized;

    internal class NonFiscalPrintBullSale : INonFiscalPrintManager
    {
        private Host host;
        private AuthorizationReponse response;
        private IFormatter format;
        /// <summary>
        /// The instalment count is printed only when it is above zero.
        /// </summary>
        private int installments;
        /// <summary>
        /// Set once in the constructor from the response's protocol type and whether its signature
        /// flag is "1"; when true, copies after the first return null. A null response leaves it
        /// false.
        /// </summary>
        private readonly bool printSingleSlip;

        internal NonFiscalPrintBullSale(Host host, AuthorizationReponse response, int installments, int width)
        {
            this.host = host;
            this.response = response;
            this.installments = installments;
            // The formatter receives half the width (integer division) and the full width, e.g. 21
            // and 42 for width 42; its PaperWidth and LeftColumnWidth drive all layout below.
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
            // Keeps only the first width characters, e.g. "ABCDEF" with width 4 becomes "ABCD";
            // shorter text is returned unchanged.
            if (buffer.Length > width)
            {
                return buffer.Substring(0, width);
            }

            return buffer;
        }

        private bool ResponseApproved()
        {
            // Counts as approved only when a response exists and its TransactionFlag is exactly
            // "00". Any other flag, a null response or an exception gives false, which makes
            // PrintSlip print the declined block.
            try
            {
                if (this.response != null && this.response.TransactionFlag == "00")
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// brojSlipa is the copy number. Copy 1 can also carry the remaining-balance row, while
        /// copies above 1 are suppressed under single-slip printing. The method returns null for a
        /// missing response or an empty card number.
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

            Logger.Log.Info("NonFiscalPrintBullSale -- Print slip");

            CompanyData company;

            // The host's cached company is tried first. When it is null, an empty CompanyData is
            // initialised and passed to host.GetCompanyData with the POS number. If an exception
            // is thrown, an empty record is used and the error is logged, so printing continues.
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
                Logger.Log.Info("#error on NonFiscalPrintBullSale# /CompanyData/" + x.Message);
            }

            StringCollection sl = new StringCollection();
            sl.Add(this.format.AlignCenter("PLACANJE KARTICOM"));
            sl.Add(new string('=', this.format.PaperWidth));

            sl.Add(this.format.AlignCenter(this.TrimString(company.Name, this.format.PaperWidth)));
            sl.Add(this.format.AlignCenter(this.TrimString(company.IdentificationNumber, this.format.PaperWidth)));
            sl.Add(this.format.AlignCenter(this.TrimString(company.DepartmentName, this.format.PaperWidth)));
            sl.Add(this.format.AlignCenter(this.TrimString(company.DepartmentAddress, this.format.PaperWidth)));
            sl.Add(this.format.AlignCenter(this.TrimString(company.DepartmentCity, this.format.PaperWidth)));

            sl.Add(new string('=', this.format.PaperWidth));
            // The transaction name from the terminal is printed centred under the header as given,
            // after trimming.
            sl.Add(this.format.AlignCenter(response.TransactionName.Trim()));

            // Below 40 characters MID and TID each get their own row with the value right-aligned.
            // Wider paper puts both on one row, MID on the left and TID on the right.
            if (this.format.PaperWidth < 40)
            {
                sl.Add(this.format.AlignLeftLeftColumn("MID:") + this.format.AlignRight(response.MidNumber, this.format.LeftColumnWidth));
                sl.Add(this.format.AlignLeftLeftColumn("TID:") + this.format.AlignRight(response.TID.Trim(), this.format.LeftColumnWidth));
            }
            else
            {
                sl.Add(this.format.AlignLeftLeftColumn(string.Format("MID: {0}", response.MidNumber)) + this.format.AlignRight(string.Format("TID: {0}", response.TID.Trim()), this.format.LeftColumnWidth));
            }

            if (this.format.PaperWidth < 40)
            {
                sl.Add(this.format.AlignLeftLeftColumn("Datum: ") + this.format.AlignRight(response.TransactionDate, this.format.LeftColumnWidth));
                sl.Add(this.format.AlignLeftLeftColumn(string.Format("{0}: ", this.GetLabel(LabelBullSlipType.Vreme, response.CurrencySymbol))) + this.format.AlignRight(response.TransactionTime, this.format.LeftColumnWidth));
            }
            else
            {
                sl.Add(this.format.AlignLeftLeftColumn("Datum: " + response.TransactionDate) + this.format.AlignRight(string.Format("{0}: ", this.GetLabel(LabelBullSlipType.Vreme, response.CurrencySymbol)) + response.TransactionTime, this.format.LeftColumnWidth));
            }

            // The row shows the literal "001", then the trimmed batch number, then the transaction
            // number; batch "7" and number 89 print as "001789".
            sl.Add(this.format.AlignLeftLeftColumn("Br.transakcije:") + this.format.AlignRight(string.Format("001{0}{1}", response.BatchNumber.Trim(), response.TransactionNumber), this.format.LeftColumnWidth));

            // The processor row is added only when an acquirer name is present.
            if (!string.IsNullOrEmpty(response.Acquirer))
            {
                sl.Add(this.format.AlignLeftLeftColumn("Procesor:") + this.format.AlignRight(response.Acquirer, this.format.LeftColumnWidth));
            }

            sl.Add(this.format.AlignLeftLeftColumn(response.CardType.Trim()));

            sl.Add(this.format.AlignLeftLeftColumn(this.GetLabel(LabelBullSlipType.Vrijedi, response.CurrencySymbol) + " do:") + this.format.AlignRight(response.ExpirationDate, this.format.LeftColumnWidth));

            sl.Add(this.format.AlignLeftLeftColumn(response.CardNumber.Trim()));

            sl.Add(this.format.AlignLeftLeftColumn(string.Format("AID: {0}", response.Aid)));

            sl.Add(this.format.AlignLeftLeftColumn(response.CompanyName));

            // With a cash-back part (Amount2 above zero), the charged amount is the total minus
            // the cash-back amount. Amount1 150.00 and Amount2 50.00 print Naplaceno 100.00 and
            // Isplaceno 50.00, then Ukupno 150.00.
            if(response.Amount2 > 0)
            {
                sl.Add(this.format.AlignLeftLeftColumn("Naplaceno:") + this.format.AlignRight(string.Format(this.format.Culture, "{0} {1}", (response.Amount1 - response.Amount2).ToString("0.00", Albeno.Pos.Formats.Digits.Local), response.CurrencySymbol), this.format.LeftColumnWidth));

                sl.Add(this.format.AlignLeftLeftColumn("Isplaceno:") + this.format.AlignRight(string.Format(this.format.Culture, "{0} {1}", response.Amount2.ToString("0.00", Albeno.Pos.Formats.Digits.Local), response.CurrencySymbol), this.format.LeftColumnWidth));
            }

            // The total is rendered with "0.00" and the local digit format before the currency
            // symbol is appended, so 99.5 prints as 99.50 followed by the symbol.
            sl.Add(this.format.AlignLeftLeftColumn("  Ukupno:") + this.format.AlignRight(string.Format(this.format.Culture, "{0} {1}",
                response.Amount1.ToString("0.00", Albeno.Pos.Formats.Digits.Local),
                response.CurrencySymbol), this.format.LeftColumnWidth));

            if (this.installments > 0)
            {
                sl.Add(this.format.AlignLeftLeftColumn(string.Format("Broj rata: {0}", this.installments)));
            }

            sl.Add(new string(' ', this.format.PaperWidth));

            // A declined response prints "ODBIJENO" in bold. If the terminal's message still
            // contains "ODOBRENO" in any letter case, "(REVERSAL)" is printed instead of that
            // message. Each row resets the font after itself.
            if (!this.ResponseApproved())
            {
                sl.Add(ThermalPrinterFormatUtil.BoldFont + this.format.AlignCenter("ODBIJENO") + ThermalPrinterFormatUtil.ResetFontDefault);
                sl.Add(ThermalPrinterFormatUtil.BoldFont + (response.DisplayMessage.ToUpper().Contains("ODOBRENO") ? this.format.AlignCenter("(REVERSAL)") : this.format.AlignCenter(response.DisplayMessage.Trim())) + ThermalPrinterFormatUtil.ResetFontDefault);
            }
            else
            {
                sl.Add(this.format.AlignCenter(response.DisplayMessage.Trim()));
            }

            // A signature flag of "1" adds a blank row, a "Potpis:" row with underscores
            // LeftColumnWidth long, and another blank row. Any other value adds one blank row.
            if (response.SignatureLine == "1")
            {
                sl.Add(new string(' ', this.format.PaperWidth));
                sl.Add(this.format.AlignLeftLeftColumn("Potpis:") + this.format.AlignRight(new string('_', this.format.LeftColumnWidth), this.format.LeftColumnWidth));
                sl.Add(new string(' ', this.format.PaperWidth));
            }
            else
            {
                sl.Add(new string(' ', this.format.PaperWidth));
            }

            // Both rows inside this block need an authorization code. The balance row also needs
            // the first copy and a remaining value above zero; it prints with a plus sign, e.g.
            // "+25.00" and the currency symbol.
            if (!string.IsNullOrEmpty(response.AuthorizationCode))
            {
                if (brojSlipa == 1 && this.response.RemainingValue > 0)
                {
                    sl.Add(new string(' ', this.format.PaperWidth));
                    sl.Add(this.format.AlignLeftLeftColumn("Stanje:") + this.format.AlignRight(string.Format("+{0} {1}", this.response.RemainingValue.ToString("0.00", Albeno.Pos.Formats.Digits.Local), this.response.CurrencySymbol), this.format.LeftColumnWidth));
                    sl.Add(new string(' ', this.format.PaperWidth));
                }

                sl.Add(this.format.AlignCenter(string.Format("Broj odobrenja: {0}", response.AuthorizationCode.Trim())));
                sl.Add(new string(' ', this.format.PaperWidth));
            }

            // On paper narrower than 40 characters this sentence is split over two centred rows.
            if (this.format.PaperWidth < 40)
            {
                sl.Add(this.format.AlignCenter("Teretite racun za"));
                sl.Add(this.format.AlignCenter("navedeni iznos"));
            }
            else
            {
                sl.Add(this.format.AlignCenter("Teretite racun za navedeni iznos"));
            }

            // Configured footer lines are centred and the slip is returned here, skipping the
            // standard thank-you and keep-for-records rows.
            if (host.User.Point.PrintCustomFooterTextPosTransactionSlip.Count > 0)
            {
                foreach (string footerTranscationSlip in host.User.Point.PrintCustomFooterTextPosTransactionSlip)
                {
                    sl.Add(this.format.AlignCenter(footerTranscationSlip));
                }

                return sl;
            }

            sl.Add(this.format.AlignCenter("Hvala na " + this.GetLabel(LabelBullSlipType.Poverenje, response.CurrencySymbol)));

            // The narrow layout splits the keep-for-records line in two, using the
            // currency-dependent word from GetLabel in both layouts.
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
        /// The currency comparison ignores case. "eur" in any case yields Vrijeme, povjerenju,
        /// osobnu or Vrijedi, and other currencies yield Vreme, poverenju, licnu or Vazi. Types
        /// outside these four end in the final branch and return an empty string.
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
                return "Vazi";
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
