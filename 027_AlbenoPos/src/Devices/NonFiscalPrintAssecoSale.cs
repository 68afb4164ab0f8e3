/*
 * Builds the text lines of a card-payment slip from an AuthorizationReponse, sized for a
 * 30-character printer line. The constructor records the host, response, transaction type,
 * preformatted amount and installment count. PrintSlip then assembles the header with company
 * data, terminal and card details, values read from EmvData through AssecoEcrApiTLV_Parser, the
 * result line, the amounts and the footer. A null return makes NonFiscalSlip skip that copy.
 */
using System;
using System.Collections.Specialized;

namespace Albeno.Pos.Devices {

    ///<summary>
    ///Printing payment method for an Asseco EcrApi pos terminal
    ///</summary>
    internal class NonFiscalPrintAssecoSale : INonFiscalPrintManager {
        private Albeno.Pos.Hosts.Host host;
        private Albeno.Pos.LoyaltyWeb.IFormatStringPad formatStringPad;
        private AuthorizationReponse response;
        private Albeno.Pos.UI.Forms.EftTransactionType eftTransactionType;
        private string amount;
        private int installments;
        /// <summary>
        /// Every two-column format below pads to this total; for example, {0,-14}{1,16} is 14 plus
        /// 16 characters.
        /// </summary>
        private int paperWidth = 30;

        internal NonFiscalPrintAssecoSale(Albeno.Pos.Hosts.Host host, AuthorizationReponse response, Albeno.Pos.UI.Forms.EftTransactionType eftTransactionType, string amount, int installments) {
            this.host = host;
            this.formatStringPad = new Albeno.Pos.LoyaltyWeb.FormatStringPad();
            this.response = response;
            this.eftTransactionType = eftTransactionType;
            this.amount = amount;
            this.installments = installments;

            // An installment count reported by the terminal overrides the one passed in. A count
            // of zero, or a null response, keeps the caller's value.
            if(response != null && response.Installments > 0) {
                this.installments = response.Installments;
            }
        }
        /// <summary>
        /// Called once per copy, with brojSlipa counting from 1. Only copy 1 can carry the
        /// signature block, and for a rejected transaction every copy after the first is dropped.
        /// </summary>
        public StringCollection PrintSlip(int brojSlipa) {
            if(response == null) {
                return null;
            }
            if(brojSlipa > 1 &&
                (Albeno.Pos.UI.Forms.EftPaymentProtocolExceptionMessageParser.RejectTransaction(response.TransactionFlag) == true)) {
                return null;
            }

            Logger.Log.Info("NonFiscalPrintAssecoSale -- Print slip");

            Albeno.Pos.Hosts.CompanyData cd;
            // Company data comes from host.GetCompany, or is filled by GetCompanyData when that
            // returns null. If either call throws, empty fields are used so the header still
            // prints, as centered blanks.
            try {
                cd = host.GetCompany;
                if(cd == null) {
                    cd = new Albeno.Pos.Hosts.CompanyData();
                    host.GetCompanyData(host.PosNumber, cd);
                }
            } catch(Exception ex) {
                cd = new Albeno.Pos.Hosts.CompanyData();
                cd.Name = string.Empty;
                cd.DepartmentName = string.Empty;
                cd.DepartmentAddress = string.Empty;
                cd.DepartmentCity = string.Empty;
                Logger.Log.Info("#error on NonFiscalPrintAssecoSale# /CompanyData/" + ex.Message);
            }

            StringCollection collection = new StringCollection();
            collection.Add(Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + formatStringPad.CenterString("PLAĆANJE KARTICOM", paperWidth) + Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
            collection.Add(new string('=', paperWidth));
            collection.Add(formatStringPad.CenterString(cd.Name, paperWidth));
            collection.Add(formatStringPad.CenterString(cd.DepartmentName, paperWidth));
            collection.Add(formatStringPad.CenterString(cd.DepartmentAddress, paperWidth));
            collection.Add(formatStringPad.CenterString(cd.DepartmentCity, paperWidth));
            collection.Add(new string('=', paperWidth));
            string ct = response.CardType;
            collection.Add(string.Format("{0,-14}{1,16}", "TERMINAL ID:", response.TID));
            collection.Add(string.Format("{0,-10}{1,20}", string.Empty, ct));

            // EmvData is parsed once per slip. Any tag whose segment cannot be cut out prints as
            // an empty value.
            AssecoEcrApiTLV_Parser tlv_Parser = new AssecoEcrApiTLV_Parser(response.EmvData);

            collection.Add(string.Format("{0,-10}{1,20}", "AID:", tlv_Parser.T_84));
            collection.Add(string.Format("{0,-10}{1,20}", "APN:", tlv_Parser.T_9F12));
            collection.Add(string.Format("{0,-10}{1,20}", "TVR:", tlv_Parser.T_95));
            collection.Add(string.Format("{0,-10}{1,20}", "CVMR:", tlv_Parser.T_9F34));

            collection.Add(SCO.StringExtension.GetMaskedNumber(response.CardNumber, 4, '*', SCO.Converter.GetMaskedNumerType.VisibeFromRight));

            collection.Add(Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + GetEftTransactionTypeString() + Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
            collection.Add(string.Format("{0,-14}{1,16}", " BR. PROMETA:", response.BatchNumber));
            collection.Add(string.Format("{0,-14}{1,16}", " BR. POTVRDE:", response.TransactionNumber));
            // TransactionDate and TransactionTime are each read as six characters split into
            // pairs, so "ABCDEF" prints as AB.CD.EF or AB:CD:EF. Both need at least six
            // characters; otherwise Substring throws out of PrintSlip.
            collection.Add(string.Format("{0,-14}{1,16}",
                                "DATUM:" + response.TransactionDate.Substring(0, 2) + "." + response.TransactionDate.Substring(2, 2) + "." + response.TransactionDate.Substring(4, 2),
                                "VREME:" +
                                response.TransactionTime.Substring(0, 2) + ":" + response.TransactionTime.Substring(2, 2) + ":" + response.TransactionTime.Substring(4, 2)
                            ));
            collection.Add(string.Format("{0,-14}{1,16}", " RRN:", response.RetrievalReferenceNumber));
            collection.Add(string.Format("{0,-15}{1,15}", " BR. ODOBRENJA:", response.AuthorizationCode));
            // Whether ODBIJENO or ODOBRENO is printed depends only on
            // RejectTransaction(TransactionFlag), which sees the flag after the converter's
            // remapping to "04".
            collection.Add(Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + string.Format("{0,-15}{1,15}", "RESP " + response.FullResponseCode + ":", (Albeno.Pos.UI.Forms.EftPaymentProtocolExceptionMessageParser.RejectTransaction(response.TransactionFlag) ? "ODBIJENO" : "ODOBRENO")) + Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
            if(installments > 0) {
                collection.Add(Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + string.Format("   BROJ RATA {0}", string.Format("{0:00}", installments)) + Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
            }
            collection.Add(new string(' ', paperWidth));
            // A positive Amount2 means the payment includes cash, and the base amount is Amount1
            // minus Amount2. For example, a 150.00 total with 50.00 cash prints 100.00, 50.00 and
            // 150.00. Otherwise the amount string given to the constructor is printed as it is.
            if(response.Amount2 > 0) {
                decimal osnovniIznos = response.Amount1 - response.Amount2;
                collection.Add(string.Format("{0,-15}{1,15}", "OSNOVNI IZNOS:", osnovniIznos.ToString("0.00", Albeno.Pos.Formats.Digits.Local) + " RSD"));
                collection.Add(string.Format("{0,-16}{1,14}", "IZNOS GOTOVINE:", response.Amount2.ToString("0.00", Albeno.Pos.Formats.Digits.Local) + " RSD"));
                collection.Add(new string('-', paperWidth));
                collection.Add(Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + string.Format("{0,-16}{1,14}", "UKUPNO", response.Amount1.ToString("0.00", Albeno.Pos.Formats.Digits.Local) + " RSD") + Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
            }
            else {
                collection.Add(Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + string.Format("{0,-15}{1,15}", "IZNOS:", amount + " RSD") + Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
            }
            collection.Add(formatStringPad.CenterString("HVALA", paperWidth));
            if(brojSlipa == 1 && (Albeno.Pos.UI.Forms.EftPaymentProtocolExceptionMessageParser.RejectTransaction(response.TransactionFlag) == false)) {
                // The signature block is added only to the first copy of an accepted transaction,
                // and only when the card type contains "DINA" in any letter case or the
                // transaction is a void.
                if(ct.ToUpper().Contains("DINA") || eftTransactionType == Albeno.Pos.UI.Forms.EftTransactionType.VoidLast) {
                    collection.Add(new string(' ', paperWidth));
                    collection.Add(new string('_', paperWidth));
                    collection.Add(Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + formatStringPad.CenterString("potpis akceptanta", paperWidth) + Albeno.Pos.Devices.ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
                }
            }
            collection.Add(new string(' ', paperWidth));
            collection.Add(formatStringPad.CenterString("molimo sačuvajte račun", paperWidth));
            // The last line shows T_9F26 under the ARQC label and is printed even when that value
            // is empty.
            collection.Add(string.Format("ARQC (80) {0}", tlv_Parser.T_9F26));

            return collection;
        }

        /// <summary>
        /// Any type other than the four listed gives an empty string, so the bold line is printed
        /// with no text.
        /// </summary>
        private string GetEftTransactionTypeString() {
            if(this.eftTransactionType == Albeno.Pos.UI.Forms.EftTransactionType.Sale) {
                return "PRODAJA";
            } else if(this.eftTransactionType == Albeno.Pos.UI.Forms.EftTransactionType.SalesInstallments) {
                return "PRODAJA NA RATE";
            } else if(this.eftTransactionType == Albeno.Pos.UI.Forms.EftTransactionType.VoidLast) {
                return "STORNO PRODAJA";
            } else if(this.eftTransactionType == Albeno.Pos.UI.Forms.EftTransactionType.PurchaseWithCashBack) {
                return "PRODAJA+GOTOVINA";
            } else {
                return string.Empty;
            }
        }
    }
}
