/*
 * Builds the text lines of a card-payment void slip from a terminal authorization response, for a
 * printer of a given character width. The constructor sets up a Formatter and decides once whether
 * only the first slip copy is printed. PrintSlip then assembles the company header, transaction
 * details, amounts, result and footer into a StringCollection, and GetLabel picks label words by
 * currency. Paper under 40 characters wide puts several label and value pairs on two lines instead
 * of one.
 */
using System;
using System.Collections.Specialized;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    class NonFiscalPrintBullVoidRs : INonFiscalPrintManager
    {
        Host host;
        AuthorizationReponse response;
        IFormatter format;
        /// <summary>
        /// Set once in the constructor, and always false when response is null.
        /// </summary>
        private readonly bool printSingleSlip;

        internal NonFiscalPrintBullVoidRs(Host host, AuthorizationReponse response, int width)
        {
            this.host = host;
            this.response = response;
            // The formatter gets half the width as its first argument and the full width as its
            // second.
            this.format = new ThermalPrinter.Formatter(width / 2, width);
            // The && short-circuits on a null response, so PrintSingleSlipPosTerminal is only
            // consulted when a response exists.
            this.printSingleSlip = this.response != null && new PrintSingleSlipPosTerminal(this.host).OnlyOneCopy(this.response.ECRProtocolType, false);
        }

        /// <summary>
        /// Approved means a non-null response whose TransactionFlag is exactly "00". Any exception
        /// while reading it counts as not approved.
        /// </summary>
        private bool ResponseApproved()
        {
            try
            {
                if ((this.response != null) && (this.response.TransactionFlag == "00"))
                    return true;
                else
                    return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Cuts buffer to at most width characters: a 45-character name on 32-wide paper keeps its
        /// first 32. Shorter text is returned as is, and buffer must not be null.
        /// </summary>
        private string TrimString(string buffer, int width)
        {
            if (buffer.Length > (width))
                return buffer.Substring(0, width);
            else
                return buffer;
        }

        /// <summary>
        /// brojSlipa is the copy number, starting at 1. The method returns null instead of lines
        /// when there is no response, no card number, or a later copy under single-slip printing.
        /// </summary>
        public System.Collections.Specialized.StringCollection PrintSlip(int brojSlipa)
        {
            if (this.response == null)
                return null;

            if (string.IsNullOrEmpty(this.response.CardNumber))
                return null;

            // With single-slip printing, copy 1 is still built and every later copy yields null.
            if (this.printSingleSlip && brojSlipa > 1)
                return null;

            Logger.Log.Info("NonFiscalPrintBullVoid -- Print slip");

            CompanyData compData;
            try
            {
                compData = host.GetCompany;
                // When the host has no cached company data, it is requested here into an empty
                // record.
                if (compData == null)
                {
                    compData = new CompanyData();
                    compData.InitEmpty();
                    host.GetCompanyData(host.PosNumber, compData);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading or loading company data falls back to a freshly
                // initialised empty record, so the header block is still printed.
                compData = new CompanyData();
                compData.InitEmpty();
                Logger.Log.Info("#error on NonFiscalPrintBullVoid# /CompanyData/" + ex.Message);
            }

            StringCollection linije = new StringCollection();

            linije.Add(format.AlignCenter("PLACANJE PLATNOM KARTICOM"));

            linije.Add(new string('=', format.PaperWidth));
            linije.Add(format.AlignCenter(TrimString(compData.Name, format.PaperWidth)));
            linije.Add(format.AlignCenter(TrimString(string.Format("MB {0}", compData.IdentificationNumber), format.PaperWidth)));
            linije.Add(format.AlignCenter(TrimString(compData.DepartmentName, format.PaperWidth)));
            linije.Add(format.AlignCenter(TrimString(compData.DepartmentAddress, format.PaperWidth)));
            linije.Add(format.AlignCenter(TrimString(compData.DepartmentCity, format.PaperWidth)));

            linije.Add(new string('=', format.PaperWidth));

            // A name that contains either cash-back phrase, compared in lower case, is replaced by
            // one fixed title. Other names are trimmed, and both are cut to the paper width.
            linije.Add(
            ThermalPrinterFormatUtil.BoldFont
            + format.AlignCenter(TrimString((response.TransactionName.ToLower().Contains("povrat gotovine") || response.TransactionName.ToLower().Contains("prodaja sa isplatom")) ? "Prodaja sa isplatom gotovine" : response.TransactionName.Trim(), format.PaperWidth))
            + ThermalPrinterFormatUtil.ResetFontDefault);

            // Under 40 columns, MID and TID each take their own line. From 40 up they share one
            // line, with TID right-aligned.
            if (format.PaperWidth < 40)
            {
                linije.Add(format.AlignLeftLeftColumn("MID:") + format.AlignRight(response.MidNumber.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight), format.LeftColumnWidth));
                linije.Add(format.AlignLeftLeftColumn("TID:") + format.AlignRight(response.TID.Trim().GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight), format.LeftColumnWidth));
            }
            else
            {
                linije.Add(format.AlignLeftLeftColumn(string.Format("MID: {0}", response.MidNumber.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight))) + format.AlignRight(string.Format("TID: {0}", response.TID.Trim().GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight)), format.LeftColumnWidth));
            }

            if (format.PaperWidth < 40)
            {
                linije.Add(format.AlignLeftLeftColumn("Datum: ") + format.AlignRight(response.TransactionDate, format.LeftColumnWidth));
                linije.Add(format.AlignLeftLeftColumn(string.Format("{0}: ", GetLabel(LabelBullSlipType.Vreme, response.CurrencySymbol))) + format.AlignRight(response.TransactionTime, format.LeftColumnWidth));
            }
            else
            {
                linije.Add(format.AlignLeftLeftColumn("Datum: " + response.TransactionDate) + format.AlignRight(string.Format("{0}: ", GetLabel(LabelBullSlipType.Vreme, response.CurrencySymbol)) + response.TransactionTime, format.LeftColumnWidth));
            }

            // The transaction number is the literal "001" followed by the trimmed batch number and
            // the transaction number, so batch "12" and number "345" print as "00112345".
            linije.Add(format.AlignLeftLeftColumn("Br.transakcije:") + format.AlignRight(string.Format("001{0}{1}", response.BatchNumber.Trim(), response.TransactionNumber), format.LeftColumnWidth));

            linije.Add(format.AlignLeftLeftColumn(response.CardType.Trim()));
            linije.Add(format.AlignLeftLeftColumn(GetLabel(LabelBullSlipType.Vrijedi, response.CurrencySymbol) + " do:") + format.AlignRight(response.ExpirationDate, format.LeftColumnWidth));

            linije.Add(format.AlignLeftLeftColumn(response.CardNumber.Trim()));

            // The AID line is added only when CardReaderInfo is non-empty.
            if (!string.IsNullOrEmpty(response.CardReaderInfo))
                linije.Add(format.AlignLeftLeftColumn(string.Format("AID: {0}", response.Aid.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight))));

            linije.Add(format.AlignLeftLeftColumn(response.CompanyName));

            // With a cash-out part, the charged line shows Amount1 minus Amount2 and the paid-out
            // line shows Amount2, so 100.00 and 30.00 print 70.00 and 30.00. Bold starts on the
            // first line and is reset only at the end of the second.
            if (response.Amount2 > 0)
            {
                linije.Add(
                    ThermalPrinterFormatUtil.BoldFont
                    + format.AlignLeftLeftColumn("Naplaceno:")
                    + format.AlignRight(string.Format(format.Culture, "{0} {1}", (response.Amount1 - response.Amount2).ToString("0.00", Formats.Digits.Local), response.CurrencySymbol), format.LeftColumnWidth)
                    );
                linije.Add(
                    format.AlignLeftLeftColumn("Isplaceno:")
                    + format.AlignRight(string.Format(format.Culture, "{0} {1}", response.Amount2.ToString("0.00", Formats.Digits.Local), response.CurrencySymbol), format.LeftColumnWidth)
                    + ThermalPrinterFormatUtil.ResetFontDefault);
            }

            // The total always shows Amount1, whether or not a cash-out part exists.
            linije.Add(
            ThermalPrinterFormatUtil.BoldFont +
            format.AlignLeftLeftColumn("  Ukupno:")
            + format.AlignRight(string.Format(format.Culture, "{0} {1}", response.Amount1.ToString("0.00", Formats.Digits.Local), response.CurrencySymbol), format.LeftColumnWidth)
            + ThermalPrinterFormatUtil.ResetFontDefault);

            linije.Add(new string(' ', format.PaperWidth));


            // An approved response prints the fixed void caption. Otherwise the terminal's trimmed
            // DisplayMessage is shown in its place.
            if (ResponseApproved())
                linije.Add(
                    ThermalPrinterFormatUtil.BoldFont +
                    format.AlignCenter("STORNIRANO")
                    + ThermalPrinterFormatUtil.ResetFontDefault);
            else
                linije.Add(
                    ThermalPrinterFormatUtil.BoldFont +
                    format.AlignCenter(response.DisplayMessage.Trim())
                    + ThermalPrinterFormatUtil.ResetFontDefault);

            // The remaining value and the authorization code follow only an approved response. The
            // remaining value is added only to copy 1, and only when it is above zero.
            if (ResponseApproved())
            {
                if ((brojSlipa == 1) && response.RemainingValue > 0)
                {
                    // Ispisujemo preostalo stanje (u provera se ne ispisuje preostalo stanje)
                    linije.Add(new string(' ', format.PaperWidth));
                    linije.Add(
                        ThermalPrinterFormatUtil.BoldFont +
                        format.AlignLeftLeftColumn("Stanje:")
                        + format.AlignRight(string.Format("+{0} {1}", response.RemainingValue.ToString("0.00", Formats.Digits.Local), response.CurrencySymbol), format.LeftColumnWidth)
                        + ThermalPrinterFormatUtil.ResetFontDefault
                    );
                }
                linije.Add(format.AlignCenter(string.Format("Broj odobrenja: {0}", response.AuthorizationCode.Trim())));
            }


            // Configured custom footer lines replace the thanks, keep-for-records and web lines,
            // because the method returns right after adding them.
            if (host.User.Point.PrintCustomFooterTextPosTransactionSlip.Count > 0)
            {
                foreach (string bfif in this.host.User.Point.PrintCustomFooterTextPosTransactionSlip)
                {
                    linije.Add(format.AlignCenter(bfif));
                }
                return linije;
            }
            else
            {
                linije.Add(new string(' ', format.PaperWidth));
                linije.Add(format.AlignCenter("Hvala na " + GetLabel(LabelBullSlipType.Poverenje, response.CurrencySymbol)));
            }

            if (format.PaperWidth < 40)
            {
                linije.Add(format.AlignCenter("Molimo zadrzite za " + GetLabel(LabelBullSlipType.Licnu, response.CurrencySymbol)));
                linije.Add(format.AlignCenter("evidenciju"));
            }
            else
            {
                linije.Add(format.AlignCenter(string.Format("Molimo zadrzite za {0} evidenciju", GetLabel(LabelBullSlipType.Licnu, response.CurrencySymbol))));
            }

            // For EUR, GetLabel returns an empty web label, so no line is added here.
            string bulWebAddress = GetLabel(LabelBullSlipType.WebAddress, response.CurrencySymbol);
            if (!string.IsNullOrEmpty(bulWebAddress))
                linije.Add(format.AlignCenter(bulWebAddress));

            return linije;
        }

        /// <summary>
        /// Returns the EUR word set when currency equals "eur" in any letter case, and the other
        /// set otherwise. An unlisted slipType yields an empty string. currency must not be null,
        /// because ToLower is called on it.
        /// </summary>
        private string GetLabel(LabelBullSlipType slipType, string currency)
        {
            if (currency.ToLower() == "eur")
            {
                if (slipType == LabelBullSlipType.Vreme) return "Vrijeme";
                if (slipType == LabelBullSlipType.Poverenje) return "povjerenju";
                if (slipType == LabelBullSlipType.Licnu) return "osobnu";
                if (slipType == LabelBullSlipType.Vrijedi) return "Vrijedi";
                if (slipType == LabelBullSlipType.WebAddress) return string.Empty;
            }

            if (slipType == LabelBullSlipType.Vreme) return "Vreme";
            if (slipType == LabelBullSlipType.Poverenje) return "poverenju";
            if (slipType == LabelBullSlipType.Licnu) return "licnu";
            if (slipType == LabelBullSlipType.Vrijedi) return "Vazi";
            if (slipType == LabelBullSlipType.WebAddress) return "www.retailer.example";
            return string.Empty;
        }
    }
}
