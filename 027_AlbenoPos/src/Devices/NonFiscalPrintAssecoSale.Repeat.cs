/*
 * Builds the text lines of a 30-column card payment slip for a sale, installment sale or void from
 * a terminal response. PrintSlip is called once for each copy number. Copies after the first are
 * suppressed for rejected transactions. The signature block appears only on copy 1 of an approved
 * transaction, and only when the card type contains "DINA" or the transaction is a void. The body
 * lists the company, terminal and card data, EMV values read through AssecoEcrApiTLV_Parser, the
 * masked card number, transaction references, the amount and a final ARQC line.
 */
using System;
using System.Collections.Specialized;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    class NonFiscalPrintAssecoSale : INonFiscalPrintManager
    {
        private Host host = null;
        private IFormatStringPad formatStringPad = null;
        private AuthorizationReponse response = null;
        private EftTransactionType eftTransactionType = EftTransactionType.Sale;
        private string amount = string.Empty;
        private int installments = 0;

        private int paperWidth = 30;

        internal NonFiscalPrintAssecoSale(Host host, AuthorizationReponse response, EftTransactionType eftTransactionType, string amount, int installments)
        {
            this.host = host;
            this.formatStringPad = new FormatStringPad();
            this.response = response;
            this.eftTransactionType = eftTransactionType;
            this.amount = amount;
            this.installments = installments;
        }

        #region INonFiscalPrintManager Members

        public StringCollection PrintSlip(int brojSlipa)
        {
            if (response == null)
                return null;

            // For a rejected transaction only copy 1 is produced; later copy numbers return null,
            // and NonFiscalSlip drops those.
            if (brojSlipa > 1 && EftPaymentProtocolExceptionMessageParser.RejectTransaction(response.TransactionFlag))
                return null;

            Logger.Log.Info("NonFiscalPrintAssecoSale -- Print slip");
            Albeno.Pos.Hosts.CompanyData company;
            try
            {
                company = host.GetCompany;
                if (company == null)
                {
                    company = new CompanyData();
                    host.GetCompanyData(host.PosNumber, company);
                }
            }
            catch (Exception ex)
            {
                // On failure the company fields are blanked so the centered lines below still get
                // strings.
                company = new CompanyData();
                company.Name = string.Empty;
                company.DepartmentName = string.Empty;
                company.DepartmentAddress = string.Empty;
                company.DepartmentCity = string.Empty;
                Logger.Log.Info("#error on NonFiscalPrintAssecoSale# /CompanyData/" + ex.Message);
            }

            StringCollection result = new StringCollection();

            result.Add(formatStringPad.CenterString("PLAĆANJE KARTICOM", paperWidth));
            result.Add(new string('=', paperWidth));

            result.Add(formatStringPad.CenterString(company.Name, paperWidth));
            result.Add(formatStringPad.CenterString(company.DepartmentName, paperWidth));
            result.Add(formatStringPad.CenterString(company.DepartmentAddress, paperWidth));
            result.Add(formatStringPad.CenterString(company.DepartmentCity, paperWidth));
            result.Add(new string('=', paperWidth));

            // CardType is also upper-cased further down, so it must not be null.
            string cardType = response.CardType;

            result.Add(string.Format("{0,-14}{1,16}", "TERMINAL ID:", response.TID));
            result.Add(string.Format("{0,-10}{1,20}", string.Empty, cardType));

            // The EMV data is parsed once, and its tag properties supply the AID, APN, TVR, CVMR
            // and final ARQC lines.
            AssecoEcrApiTLV_Parser tlvParser = new AssecoEcrApiTLV_Parser(response.EmvData);

            result.Add(string.Format("{0,-10}{1,20}", "AID:", tlvParser.T_84));
            result.Add(string.Format("{0,-10}{1,20}", "APN:", tlvParser.T_9F12));
            result.Add(string.Format("{0,-10}{1,20}", "TVR:", tlvParser.T_95));
            result.Add(string.Format("{0,-10}{1,20}", "CVMR:", tlvParser.T_9F34));

            // Only the last four digits of the card number stay visible; the rest are replaced
            // with '*'.
            result.Add((response.CardNumber.GetMaskedNumber(4, '*',
                Converter.GetMaskedNumerType.VisibeFromRight)));

            result.Add(GetEftTransactionTypeString());

            result.Add(string.Format("{0,-14}{1,16}", " BR. PROMETA:", response.BatchNumber));
            result.Add(string.Format("{0,-14}{1,16}", " BR. POTVRDE:", response.TransactionNumber));

            // Date and time must hold at least six characters each, split into pairs: "123456"
            // becomes "12.34.56" and "12:34:56".
            result.Add(string.Format("{0,-14}{1,16}", "DATUM:" + response.TransactionDate.Substring(0, 2) + "." +
                response.TransactionDate.Substring(2, 2) + "." + response.TransactionDate.Substring(4, 2),
                "VREME:" + response.TransactionTime.Substring(0, 2) + ":" + response.TransactionTime.Substring(2, 2) +
                ":" + response.TransactionTime.Substring(4, 2)));
            result.Add(string.Format("{0,-14}{1,16}", " RRN:", response.RetrievalReferenceNumber));
            result.Add(string.Format("{0,-15}{1,15}", " BR. ODOBRENJA:", response.AuthorizationCode));
            // The same rejection check that limits copies chooses between "ODBIJENO" and
            // "ODOBRENO".
            result.Add(string.Format("{0,-15}{1,15}", "RESP " + response.FullResponseCode + ":",
                EftPaymentProtocolExceptionMessageParser.RejectTransaction(response.TransactionFlag) ? "ODBIJENO"
                : "ODOBRENO"));

            // The count is zero-padded to two digits: 3 prints as "   BROJ RATA 03"; zero or
            // negative prints no line.
            if (installments > 0)
                result.Add(string.Format("   BROJ RATA {0}", string.Format("{0:00}", installments)));

            // The amount is printed as the caller formatted it, with " RSD" appended.
            result.Add(string.Format("{0,-15}{1,15}", "IZNOS:", amount + " RSD"));
            result.Add(formatStringPad.CenterString("HVALA", paperWidth));
            // Both conditions must hold: copy 1 and not rejected. Then a "DINA" card type
            // (case-insensitive) or a void adds a blank line, an underline and the signature
            // caption.
            if (brojSlipa == 1 && !EftPaymentProtocolExceptionMessageParser.RejectTransaction(response.TransactionFlag))
                if (cardType.ToUpper().Contains("DINA") || eftTransactionType == EftTransactionType.VoidLast)
                {
                    result.Add(new string(' ', paperWidth));
                    result.Add(new string('_', paperWidth));
                    result.Add(formatStringPad.CenterString("potpis akceptanta", paperWidth));
                }
            result.Add(new string(' ', paperWidth));
            result.Add(formatStringPad.CenterString("molimo sačuvajte račun", paperWidth));
            result.Add(string.Format("ARQC (80) {0}", tlvParser.T_9F26));

            return result;
        }

        /// <summary>
        /// Gift and any other types map to an empty string, which still adds an empty line to the
        /// slip.
        /// </summary>
        private string GetEftTransactionTypeString()
        {
            if (eftTransactionType == EftTransactionType.Sale)
                return "PRODAJA";
            else if (eftTransactionType == EftTransactionType.SalesInstallments)
                return "PRODAJA NA RATE";
            else if (eftTransactionType == EftTransactionType.VoidLast)
                return "STORNO PRODAJA";
            return string.Empty;
        }
        #endregion

    }
}
