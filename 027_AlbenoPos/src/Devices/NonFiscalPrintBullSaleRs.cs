/*
 * Builds the text lines of a card payment slip from an authorization response for a thermal
 * printer of a given width. MID, TID and AID values are masked, several rows are bold, and a
 * renamed heading is used for cash-out sales. The constructor stores the host, response and
 * instalment count, builds the formatter, and decides once whether only one copy may print.
 * PrintSlip returns the lines for a copy, or null when there is nothing to print. ResponseApproved
 * is consulted twice: once to choose the status message and again to decide whether the approval,
 * PIN and signature rows appear at all. Wording here is fixed and does not depend on currency.
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Pos.Devices.ThermalPrinter;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.SCO;
    using System;
    using System.Collections.Specialized;

    internal class NonFiscalPrintBullSaleRs : INonFiscalPrintManager
    {
        private Host host;
        private AuthorizationReponse response;
        private IFormatter format;
        private int installments;
        /// <summary>
        /// Set once in the constructor from the response's protocol type and whether its signature
        /// flag is "1"; when true, copies after the first return null. A null response leaves it
        /// false.
        /// </summary>
        private readonly bool printSingleSlip;

        internal NonFiscalPrintBullSaleRs(Host host, AuthorizationReponse response, int installments, int width)
        {
            this.host = host;
            this.response = response;
            this.installments = installments;
            // The formatter gets half the width (integer division) and the full width, e.g. 16 and
            // 33 for width 33.
            this.format = new Albeno.Pos.Devices.ThermalPrinter.Formatter(width / 2, width);
            this.printSingleSlip = response != null && new PrintSingleSlipPosTerminal(host).OnlyOneCopy(response.ECRProtocolType, response.SignatureLine == "1");
        }

        private bool ResponseApproved()
        {
            try
            {
                // Approval means a non-null response whose TransactionFlag is exactly "00".
                // Anything else, or an exception while reading the response, counts as not
                // approved.
                if (this.response != null && this.response.TransactionFlag == "00")
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {

                return false; ;
            }
        }

        /// <summary>
        /// Trim string when string lenght is bigger from parameter width
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        private string TrimString(string buffer, int width)
        {
            // Returns at most width characters from the start, e.g. "Potpis / Signature" with
            // width 10 gives "Potpis / S"; shorter text is unchanged.
            if (buffer.Length > width)
            {
                return buffer.Substring(0, width);
            }

            return buffer;
        }

        /// <summary>
        /// brojSlipa is the copy number. A null response or an empty card number is logged and
        /// yields null, and copies above 1 yield null under single-slip printing.
        /// </summary>
        public StringCollection PrintSlip(int brojSlipa)
        {
            if (this.response == null)
            {
                Logger.Log.Info("NonFiscalPrintBullSaleRS -- response == null");
                return null;
            }

            if (string.IsNullOrEmpty(response.CardNumber))
            {
                Logger.Log.Info("NonFiscalPrintBullSaleRS -- response.CardNumber nullORempty");
                return null;
            }

            if (this.printSingleSlip && brojSlipa > 1)
            {
                return null;
            }

            Logger.Log.Info("NonFiscalPrintBullSaleRS -- Print slip");

            CompanyData company;

            // The cached company from the host is preferred. If it is null, an empty record is
            // initialised and passed to host.GetCompanyData with the POS number. Any exception
            // logs the message and falls back to an empty record, so the slip still builds.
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
                Logger.Log.Info("#error on NonFiscalPrintBullSaleRS# /CompanyData/" + x.Message);
            }

            StringCollection sl = new StringCollection();
            sl.Add(this.format.AlignCenter("PLACANJE PLATNOM KARTICOM"));
            sl.Add(new string('=', this.format.PaperWidth));

            sl.Add(this.format.AlignCenter(this.TrimString(company.Name, this.format.PaperWidth)));
            // The identification number is prefixed with "MB " before trimming, so the prefix
            // counts toward the paper width.
            sl.Add(this.format.AlignCenter(this.TrimString(string.Format("MB {0}", company.IdentificationNumber), this.format.PaperWidth)));

            sl.Add(this.format.AlignCenter(this.TrimString(company.DepartmentName, this.format.PaperWidth)));
            sl.Add(this.format.AlignCenter(this.TrimString(company.DepartmentAddress, this.format.PaperWidth)));
            sl.Add(this.format.AlignCenter(this.TrimString(company.DepartmentCity, this.format.PaperWidth)));
            
            sl.Add(new string('=', this.format.PaperWidth));

            // The name check ignores case. A transaction name containing "povrat gotovine" or
            // "prodaja sa isplatom" is replaced by the fixed heading "Prodaja sa isplatom
            // gotovine". Any other name is printed trimmed. In both cases the heading is cut to
            // the paper width and printed bold.
            bool value = response.TransactionName.ToLower().Contains("povrat gotovine") || response.TransactionName.ToLower().Contains("prodaja sa isplatom");
            sl.Add(ThermalPrinterFormatUtil.BoldFont + this.format.AlignCenter(this.TrimString(value ? "Prodaja sa isplatom gotovine" : response.TransactionName.Trim(), this.format.PaperWidth)) + ThermalPrinterFormatUtil.ResetFontDefault);

            // MID and TID go through GetMaskedNumber with 4, '*' and VisibeFromRight in both
            // layouts, so narrow and wide slips show the same masked values. Narrow paper (under
            // 40) gives each its own row.
            if (this.format.PaperWidth < 40)
            {
                sl.Add(this.format.AlignLeftLeftColumn("MID:") + this.format.AlignRight(response.MidNumber.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight), this.format.LeftColumnWidth));
                sl.Add(this.format.AlignLeftLeftColumn("TID:") + this.format.AlignRight(response.TID.Trim().GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight), this.format.LeftColumnWidth));
            }
            else
            {
                sl.Add(this.format.AlignLeftLeftColumn(string.Format("MID: {0}", response.MidNumber.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight))) + this.format.AlignRight(string.Format("TID: {0}", response.TID.Trim().GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight)), this.format.LeftColumnWidth));
            }

            if (this.format.PaperWidth < 40)
            {
                sl.Add(this.format.AlignLeftLeftColumn("Datum: ") + this.format.AlignRight(response.TransactionDate, this.format.LeftColumnWidth));
                sl.Add(this.format.AlignLeftLeftColumn(string.Format("{0}: ", "Vreme")) + this.format.AlignRight(response.TransactionTime, this.format.LeftColumnWidth));
            }
            else
            {
                sl.Add(this.format.AlignLeftLeftColumn("Datum: " + response.TransactionDate) + this.format.AlignRight(string.Format("{0}: ", "Vreme") + response.TransactionTime, this.format.LeftColumnWidth));
            }

            // The row is made from the literal "001", then the trimmed batch number, then the
            // transaction number; batch "3" and number 41 give "001341".
            sl.Add(this.format.AlignLeftLeftColumn("Br.transakcije:") + this.format.AlignRight(string.Format("001{0}{1}", response.BatchNumber.Trim(), response.TransactionNumber), this.format.LeftColumnWidth));

            sl.Add(this.format.AlignLeftLeftColumn(response.CardType.Trim()));
            sl.Add(this.format.AlignLeftLeftColumn("Vazi do:") + this.format.AlignRight(response.ExpirationDate, this.format.LeftColumnWidth));
            sl.Add(this.format.AlignLeftLeftColumn(response.CardNumber.Trim()));

            // The masked AID row is printed only when card reader info is present.
            if (!string.IsNullOrEmpty(response.CardReaderInfo))
            {
                sl.Add(this.format.AlignLeftLeftColumn(string.Format("AID: {0}", response.Aid.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight))));
            }

            sl.Add(this.format.AlignLeftLeftColumn(response.CompanyName));

            // With a cash-back amount above zero, Naplaceno is Amount1 minus Amount2. For 200.00
            // and 80.00 it prints 120.00 and Isplaceno 80.00. Bold is switched on before the first
            // row and reset only at the end of the second, so both rows print bold.
            if (response.Amount2 > 0)
            {
                sl.Add(ThermalPrinterFormatUtil.BoldFont + this.format.AlignLeftLeftColumn("Naplaceno:") + this.format.AlignRight(string.Format(this.format.Culture, "{0} {1}", (response.Amount1 - response.Amount2).ToString("0.00", Albeno.Pos.Formats.Digits.Local), response.CurrencySymbol), this.format.LeftColumnWidth));
                sl.Add(this.format.AlignLeftLeftColumn("Isplaceno:") + this.format.AlignRight(string.Format(this.format.Culture, "{0} {1}", response.Amount2.ToString("0.00", Albeno.Pos.Formats.Digits.Local), response.CurrencySymbol), this.format.LeftColumnWidth) + ThermalPrinterFormatUtil.ResetFontDefault);
            }
            
            // UKUPNO
            sl.Add(new string(' ', this.format.PaperWidth));
            // The total is bold, uses "0.00" with the local digit format, and is followed by the
            // currency symbol, e.g. 75 prints as 75.00.
            sl.Add(ThermalPrinterFormatUtil.BoldFont + this.format.AlignLeftLeftColumn("  Ukupno:") + this.format.AlignRight(string.Format(this.format.Culture, "{0} {1}",
                response.Amount1.ToString("0.00", Albeno.Pos.Formats.Digits.Local),
                response.CurrencySymbol), this.format.LeftColumnWidth) + ThermalPrinterFormatUtil.ResetFontDefault);
            
            if (this.installments > 0)
            {
                sl.Add(new string(' ', this.format.PaperWidth));
                sl.Add(ThermalPrinterFormatUtil.BoldFont + this.format.AlignLeftLeftColumn(string.Format("Broj rata: {0}", this.installments)) + ThermalPrinterFormatUtil.ResetFontDefault);
            }

            sl.Add(new string(' ', this.format.PaperWidth));

            // In the declined branch, bold starts with "ODBIJENO" and is reset after the second
            // row, so both rows are bold. The second row is "(REVERSAL)" when the message contains
            // "ODOBRENO" in any case, and the trimmed message otherwise.
            if (ResponseApproved() == false)
            {
                sl.Add(ThermalPrinterFormatUtil.BoldFont + this.format.AlignCenter("ODBIJENO"));
                sl.Add((response.DisplayMessage.ToUpper().Contains("ODOBRENO") ? this.format.AlignCenter("(REVERSAL)") : this.format.AlignCenter(response.DisplayMessage.Trim())) + ThermalPrinterFormatUtil.ResetFontDefault);
            }
            else
            {
                sl.Add(ThermalPrinterFormatUtil.BoldFont + this.format.AlignCenter(response.DisplayMessage.Trim()) + ThermalPrinterFormatUtil.ResetFontDefault);
            }

            // Only approved responses get the balance, approval number, charge-account text,
            // reader and PIN status, and signature rows. A declined slip goes straight to the
            // footer.
            if (ResponseApproved() == true)
            {
                // The remaining balance is shown only on copy 1 and only when it is above zero, in
                // bold with a plus sign, e.g. "+12.40" and the currency symbol.
                if (brojSlipa == 1 && this.response.RemainingValue > 0)
                {
                    sl.Add(new string(' ', this.format.PaperWidth));
                    sl.Add(ThermalPrinterFormatUtil.BoldFont + this.format.AlignLeftLeftColumn("Stanje:") + this.format.AlignRight(string.Format("+{0} {1}", this.response.RemainingValue.ToString("0.00", Albeno.Pos.Formats.Digits.Local), this.response.CurrencySymbol), this.format.LeftColumnWidth) + ThermalPrinterFormatUtil.ResetFontDefault);
                }

                sl.Add(this.format.AlignCenter(string.Format("Broj odobrenja: {0}", response.AuthorizationCode.Trim())));
                sl.Add(new string(' ', this.format.PaperWidth));
                sl.Add(this.format.AlignCenter("Teretite racun za navedeni"));
                sl.Add(this.format.AlignCenter("iznos"));
                
                // With card reader info, that text is followed by a PIN or no-authorization line.
                // Without it, only "Autorizovano PIN-om" is printed, and only when PinEntryStatus
                // is true.
                if (!string.IsNullOrEmpty(response.CardReaderInfo))
                {
                    sl.Add(this.format.AlignCenter(response.CardReaderInfo));
                    sl.Add(this.format.AlignCenter(response.PinEntryStatus ? "Autorizovano PIN-om" : "Bez autorizacije"));
                }
                else if (response.PinEntryStatus)
                {
                    sl.Add(this.format.AlignCenter("Autorizovano PIN-om"));
                }

                // For a signature flag of "1", a bold centred caption is followed by a blank row
                // and an underscore line four characters shorter than the paper, so 42 columns
                // give 38 underscores.
                if (response.SignatureLine == "1")
                {
                    sl.Add(new string(' ', this.format.PaperWidth));

                    sl.Add(ThermalPrinterFormatUtil.BoldFont + this.format.AlignCenter(this.TrimString("Potpis / Signature", this.format.PaperWidth)) + ThermalPrinterFormatUtil.ResetFontDefault);
                    sl.Add(new string(' ', this.format.PaperWidth));
                    sl.Add(this.format.AlignCenter(this.TrimString(new string('_', this.format.PaperWidth - 4), this.format.PaperWidth)));
                }
            }

            // When custom footer lines are configured they are centred and returned immediately,
            // replacing the thanks, keep-for-records and final rows below.
            if (host.User.Point.PrintCustomFooterTextPosTransactionSlip.Count > 0)
            {
                foreach (string footerTranscationSlip in host.User.Point.PrintCustomFooterTextPosTransactionSlip)
                {
                    sl.Add(this.format.AlignCenter(footerTranscationSlip));
                }

                return sl;
            }

            sl.Add(new string(' ', this.format.PaperWidth));
            sl.Add(this.format.AlignCenter("Hvala na poverenju"));


            // Paper under 40 characters splits the keep-for-records sentence over two centred
            // rows.
            if (this.format.PaperWidth < 40)
            {
                sl.Add(this.format.AlignCenter("Molimo zadrzite za licnu"));
                sl.Add(this.format.AlignCenter("evidenciju"));
            }
            else
            {
                sl.Add(this.format.AlignCenter("Molimo zadrzite za licnu evidenciju"));
            }

            // The slip always ends with this fixed centred line when no custom footer is set.
            sl.Add(this.format.AlignCenter("www.retailer.example"));


            return sl;
        }
    }
}
