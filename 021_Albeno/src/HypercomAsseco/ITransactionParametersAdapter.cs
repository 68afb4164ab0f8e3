/*
 * Request and reply fields for one terminal transaction, mostly held as strings. The adapter
 * factory fills defaults and a sequence number, a command sets the request fields and hands the
 * adapter to ICommunicator.Send, and reply values such as TransactionFlag are then read back from
 * the same object. Parameters exposes the underlying ECR TransParamsV3 object.
 */
namespace Albeno.HypercomAsseco
{
    using System.Collections.Generic;
    using ECR;

    internal interface ITransactionParametersAdapter
    {
        string TerminalId { get; set; }

        string SeqNumber { get; set; }

        string TransactionType { get; set; }

        string PrinterFlag { get; set; }

        string CashierId { get; set; }

        string AmountCurrency { get; set; }

        long TransactionAmount1 { get; set; }

        string InstallmentsNumber { get; set; }

        string TransactionNumber { get; set; }

        string AuthorizationCode { get; set; }

        string InputLabel { get; set; }

        string InsurancePolicyNumber { get; set; }

        string TransactionFlag { get; set; }

        string BatchNumber { get; set; }

        string TransactionDate { get; set; }

        string TransactionTime { get; set; }

        string CardDataSource { get; set; }

        string CardNumber { get; set; }

        string TidNumber { get; set; }

        string MidNumber { get; set; }

        string CompanyName { get; set; }

        string EmvData { get; set; }

        string SignatureLine { get; set; }

        string FullResponseCode { get; set; }

        string TransactionStatus { get; set; }

        string PINBlock { get; set; }

        string CardholderName { get; set; }

        TransParamsV3 Parameters { get; set; }

        string LanguageID { get; set; }

        string CashierId2 { get; set; }

        string PayServices { get; set; }

        string TacData { get; set; }

        string IPReferenceNumber { get; set; }

        /// <summary>
        /// Held as an int, while TransactionAmount1 is a long.
        /// </summary>
        int CashAmount { get; set; }

        string FormattedTextToPrint { get; set; }

        char[] PrintData { get; set; }

        string qrCodeData { get; set; }

        string specificProcessingFlag { get; set; }

        /// <summary>
        /// Read-only; the implementation fetches it from the wrapped parameters on each access.
        /// </summary>
        List<TotalV3> Totals { get; }

        string RetrievalReferenceNumber { get; set; }

        /// <summary>
        /// Set per request from the command's flag; the adapter factory defaults it to false.
        /// </summary>
        bool LanCommunication { get; set; }
    }
}
