/*
 * Creates a new adapter for each request, sets every string field to a known default so none is
 * null, and stamps it with the next sequence number. Because the number is drawn inside Create,
 * each call advances and saves the shared counter even if the adapter is never sent.
 */
using ECR;

namespace Albeno.HypercomAsseco
{
    internal class TransactionParametersAdapterFactory : ITransactionParametersAdapterFactory
    {
        private readonly ISequenceGenerator sequenceGenerator;

        public TransactionParametersAdapterFactory(ISequenceGenerator sequenceGenerator)
        {
            this.sequenceGenerator = sequenceGenerator;
        }

        public ITransactionParametersAdapter Create()
        {
            ITransactionParametersAdapter adapter = new TransactionParametersAdapter();

            // PrintData starts as a zero-length array, so it is never null on a new adapter.
            char[] printData = new char[0];

            adapter.TerminalId = "00";
            adapter.CashierId = "00";
            adapter.AmountCurrency = "941";
            adapter.InputLabel = string.Empty;
            adapter.InsurancePolicyNumber = string.Empty;
            adapter.BatchNumber = string.Empty;
            adapter.TransactionDate = string.Empty;
            adapter.TransactionTime = string.Empty;
            adapter.CardDataSource = string.Empty;
            adapter.TidNumber = string.Empty;
            adapter.MidNumber = string.Empty;
            adapter.EmvData = string.Empty;
            adapter.SignatureLine = string.Empty;
            adapter.FullResponseCode = string.Empty;
            adapter.TransactionStatus = string.Empty;
            adapter.PINBlock = string.Empty;
            adapter.CardholderName = string.Empty;
            adapter.LanguageID = "00";
            adapter.CashierId2 = string.Empty;
            adapter.PayServices = string.Empty;
            adapter.TacData = string.Empty;
            adapter.IPReferenceNumber = string.Empty;
            adapter.CashAmount = 0;
            adapter.FormattedTextToPrint = string.Empty;
            adapter.PrintData = printData;
            adapter.qrCodeData = string.Empty;
            adapter.specificProcessingFlag = string.Empty;

            // Pads to at least four digits: 7 becomes "0007" and 9999 stays "9999".
            adapter.SeqNumber = string.Format("{0:0000}", this.sequenceGenerator.Next());
            adapter.TransactionType = string.Empty;
            // Only a default; commands replace PrinterFlag with the caller's value.
            adapter.PrinterFlag = "0";
            adapter.TransactionNumber = string.Empty;
            adapter.AuthorizationCode = string.Empty;
            adapter.InstallmentsNumber = string.Empty;
            adapter.TransactionFlag = string.Empty;
            adapter.CardNumber = string.Empty;
            adapter.CompanyName = string.Empty;
            // Only a default; commands set the real flag before sending.
            adapter.LanCommunication = false;

            return adapter;
        }
    }
}
