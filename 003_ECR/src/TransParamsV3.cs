using System;
using System.Collections.Generic;
using System.Linq;

namespace ECR
{
    /// <summary>TransParamsV3</summary>
    /// <example>v3
    /// TransParams tp = new TransParams();
    /// tp.TerminalId = "12345678";
    /// tp.SeqNumber = "123456";
    /// tp.TransactionType = TransactionTypes.PURCHASE_REFUND;
    /// tp.PrinterFlag = PrinterFlags.DONT_PRINT_RECEIPT;
    /// tp.CashierId = "123456";
    /// tp.TransactionNumber = "";
    /// tp.TransactionAmount1 = 10000;
    /// tp.AmountCurrency = CurrencyConstants.USA;
    /// tp.AuthorizationCode = "";
    /// tp.InputLabel = "";
    /// tp.InsurancePolicyNumber = "";
    /// tp.InstallmentsNumber = "";
    /// </example>
    public class TransParamsV3
    {
        public string TerminalId;
        public string SeqNumber;
        public string TransactionType;
        public string PrinterFlag;
        public string CashierId;
        public string TransactionNumber;
        /// <summary>
        /// Sent as plain digits with exponent +0; a value of 0 is sent as an empty amount field.
        /// </summary>
        public long TransactionAmount1;
        public string AmountCurrency;
        public string AuthorizationCode;
        public string InputLabel;
        public string InsurancePolicyNumber;
        public string InstallmentsNumber;
        public string LanguageID;
        public Char[] PrintData;

        /// <summary>Applicable for card SW Info Center and needs to be appended in Event Data</summary>
        public String CashierId2;

        /// <summary>CashBack + Cash Advance amount - not for SW SmartManager</summary>
        public int CashAmount;

        public String PayServices;

        public String BalanceInquiry;

        /// <summary>Attribute is optional; It contains Offline cryptogram received from terminal after TLO2</summary>
        public String offlineCryptogram;

        /// <summary>Attribute is optional; It contains LPY2 transaction data</summary>
        public String LoyaltyData;

        /// <summary>Attribute is optional; It contains online IOP transaction data (ARQC, EMV, TVR, IAD, Merchant ID ...)</summary>
        public String TacData;

        public String FormattedTextToPrint;

        public String specificProcessingFlag;

        public String TransactionFlag;

        public String BatchNumber;

        public String TransactionDate;

        public String TransactionTime;

        public String CardDataSource;

        public String CardNumber;

        public String TidNumber;

        public String MidNumber;

        public String CompanyName;

        public String EmvData;

        public String SignatureLine;

        public String FullResponseCode;

        public String TransactionStatus;

        public String PINBlock;

        public String CardholderName;

        public String retrievalReferenceNumber;

        public String displayMessage;

        public String PinFlag;

        public String dccStatus;

        public String qrCodeData;

        public String IPReferenceNumber; //not in SPDH V3, used for Invoice Number in Book type transactions

        public String PersonalVehicleCardData;

        public String functionNumber;

        public String maintenancePassword;

        public String additionalInformation;

        /// <summary>
        /// Totals and transactions build up across messages until clearTotalsForSettlement empties
        /// both lists.
        /// </summary>
        private List<TotalV3> totals = new List<TotalV3>();
        private List<TransDetV3> transactions = new List<TransDetV3>();


        private DCCData dccData = new DCCData();

        public void addTotalItem(TotalV3 item)
        {
            totals.Add(item);
        }

        public void addTransItem(TransDetV3 item)
        {
            transactions.Add(item);
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers changing it change this object.
        /// </summary>
        public List<TotalV3> getTotalsForSettlement()
        {
            return totals;
        }

        public List<TransDetV3> getAllTransactions()
        {
            return transactions;
        }


        /// <summary>
        /// Despite its name, this also clears the per-transaction list.
        /// </summary>
        public void clearTotalsForSettlement()
        {
            totals.Clear();
            transactions.Clear();
        }

        public void AddDccData(DCCData inputdata)
        {
            // Stores the reference as given; null is accepted and later returned by ReturnDccData.
            dccData = inputdata;
        }

        public DCCData ReturnDccData()
        {
            return dccData;
        }
    }
}
