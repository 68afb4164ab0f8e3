using System;
using System.Linq;

namespace ECR
{
    /// <summary>same values as in v2</summary>
    /// <example>1000000000</example>
    /// <example>S</example>
    public class TransDetV3
    {
        /// <summary>exists in v2</summary>
        public String InvoiceNumber;
        /// <summary>exists in v2</summary>
        public String DateTime;
        /// <summary>The transaction prefix description at POS, D(debit), C(credit)… This data will be printed on POS device. In case of foreign currency inquiry, it will serve as a notification for cashier – M(DCC response received), F(foreign currency response received).</summary>
        public String TransactionName;
        /// <summary>PAN on the card used for transaction</summary>
        public String Pan;
        /// <summary>2 chars indicating card in decimal number</summary>
        public String CardName;
        /// <summary> original response code chars</summary>
        public String ResponseCode;
        /// <summary> 'Z' chip card was chip read, 'S' swiped from magnetic stripe, 'K' eiter entered manually</summary>
        public String CardDataSource;
        /// <summary>
        /// The fields below are stored as the raw strings received; they are not parsed or checked
        /// here.
        /// </summary>
        public String ApprovalCode;
        /// <summary>transaction amount 10 digits long, zero padded</summary>
        /// <example>1000000000</example>
        public String TransactionAmount;
        public String CashAmount;
        /// <summary>3 digit number, currency code</summary>
        public String AmountCurrency;
        public String InstallmentsNumber;
        /// <summary>EMV TLV</summary>
        public String EMVData;
        public String SignatureLine;
        public String RRN;
        public String PinFlag;
    }
}
