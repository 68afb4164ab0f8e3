/*
 * Presents an ECR TransParamsV3 object through the ITransactionParametersAdapter interface. Most
 * properties read and write straight through to the wrapped object. Ten are plain auto-properties
 * held only on the adapter, and this class never copies them into the wrapped object. Replacing
 * Parameters redirects every pass-through property at once.
 */
namespace Albeno.HypercomAsseco
{
    using System.Collections.Generic;
    using ECR;

    internal class TransactionParametersAdapter : ITransactionParametersAdapter
    {
        /// <summary>
        /// The wrapped object that every pass-through property reads and writes, so it must not be
        /// null when they are used.
        /// </summary>
        private TransParamsV3 parameters;

        public TransactionParametersAdapter()
        {
            // Created here so the pass-through getters work on a new adapter before any Parameters
            // assignment; the factory then fills it with defaults.
            this.parameters = new TransParamsV3();
        }

        public string TerminalId
        {
            get { return this.parameters.TerminalId; }
            set { this.parameters.TerminalId = value; }
        }

        /// <summary>
        /// Four-digit text set by the adapter factory from the sequence generator, e.g. 7 becomes
        /// "0007".
        /// </summary>
        public string SeqNumber
        {
            get { return this.parameters.SeqNumber; }
            set { this.parameters.SeqNumber = value; }
        }

        /// <summary>
        /// Request type string produced by IAuthorisationTypeConverter, e.g. for VoidTransaction in
        /// VoidCommand.
        /// </summary>
        public string TransactionType
        {
            get { return this.parameters.TransactionType; }
            set { this.parameters.TransactionType = value; }
        }

        /// <summary>
        /// Defaults to "0" in the factory; commands overwrite it with the caller's print flag.
        /// </summary>
        public string PrinterFlag
        {
            get { return this.parameters.PrinterFlag; }
            set { this.parameters.PrinterFlag = value; }
        }

        public string CashierId
        {
            get { return this.parameters.CashierId; }
            set { this.parameters.CashierId = value; }
        }

        public string AmountCurrency
        {
            get { return this.parameters.AmountCurrency; }
            set { this.parameters.AmountCurrency = value; }
        }

        /// <summary>
        /// Stored as a long on the wrapped object, while CashAmount below is an int.
        /// </summary>
        public long TransactionAmount1
        {
            get { return this.parameters.TransactionAmount1; }
            set { this.parameters.TransactionAmount1 = value; }
        }

        public string InstallmentsNumber
        {
            get { return this.parameters.InstallmentsNumber; }
            set { this.parameters.InstallmentsNumber = value; }
        }

        public int CashAmount
        {
            get { return this.parameters.CashAmount; }
            set { this.parameters.CashAmount = value; }
        }

        public string TransactionNumber
        {
            get { return this.parameters.TransactionNumber; }
            set { this.parameters.TransactionNumber = value; }
        }

        public string AuthorizationCode
        {
            get { return this.parameters.AuthorizationCode; }
            set { this.parameters.AuthorizationCode = value; }
        }

        public string InputLabel
        {
            get { return this.parameters.InputLabel; }
            set { this.parameters.InputLabel = value; }
        }

        public string InsurancePolicyNumber
        {
            get { return this.parameters.InsurancePolicyNumber; }
            set { this.parameters.InsurancePolicyNumber = value; }
        }

        /// <summary>
        /// Empty when created; commands parse it with Convert.ToInt32 after Send, so text still
        /// empty at that point throws a FormatException.
        /// </summary>
        public string TransactionFlag
        {
            get { return this.parameters.TransactionFlag; }
            set { this.parameters.TransactionFlag = value; }
        }

        public string BatchNumber
        {
            get { return this.parameters.BatchNumber; }
            set { this.parameters.BatchNumber = value; }
        }

        public string TransactionDate
        {
            get { return this.parameters.TransactionDate; }
            set { this.parameters.TransactionDate = value; }
        }

        public string TransactionTime
        {
            get { return this.parameters.TransactionTime; }
            set { this.parameters.TransactionTime = value; }
        }

        public string CardDataSource
        {
            get { return this.parameters.CardDataSource; }
            set { this.parameters.CardDataSource = value; }
        }

        public string CardNumber
        {
            get { return this.parameters.CardNumber; }
            set { this.parameters.CardNumber = value; }
        }

        public string TidNumber
        {
            get { return this.parameters.TidNumber; }
            set { this.parameters.TidNumber = value; }
        }

        public string MidNumber
        {
            get { return this.parameters.MidNumber; }
            set { this.parameters.MidNumber = value; }
        }

        public string CompanyName
        {
            get { return this.parameters.CompanyName; }
            set { this.parameters.CompanyName = value; }
        }

        public string EmvData
        {
            get { return this.parameters.EmvData; }
            set { this.parameters.EmvData = value; }
        }

        public string SignatureLine
        {
            get { return this.parameters.SignatureLine; }
            set { this.parameters.SignatureLine = value; }
        }

        public string FullResponseCode
        {
            get { return this.parameters.FullResponseCode; }
            set { this.parameters.FullResponseCode = value; }
        }

        public string TransactionStatus
        {
            get { return this.parameters.TransactionStatus; }
            set { this.parameters.TransactionStatus = value; }
        }

        public string PINBlock
        {
            get { return this.parameters.PINBlock; }
            set { this.parameters.PINBlock = value; }
        }

        public string CardholderName
        {
            get { return this.parameters.CardholderName; }
            set { this.parameters.CardholderName = value; }
        }

        /// <summary>
        /// Setting this swaps the wrapped object, so every pass-through property then reflects the
        /// new object, while the auto-properties below keep their values.
        /// </summary>
        public TransParamsV3 Parameters
        {
            get { return this.parameters; }
            set { this.parameters = value; }
        }

        /// <summary>
        /// From here down to specificProcessingFlag these are adapter-only values; setting them
        /// does not change the wrapped TransParamsV3 in this class.
        /// </summary>
        public string LanguageID { get; set; }

        public string CashierId2 { get; set; }

        public string PayServices { get; set; }

        public string TacData { get; set; }

        public string IPReferenceNumber { get; set; }

        public string FormattedTextToPrint { get; set; }

        public char[] PrintData { get; set; }

        public string qrCodeData { get; set; }

        public string specificProcessingFlag { get; set; }

        /// <summary>
        /// Fetched from the wrapped object on every read rather than cached, so it shows whatever
        /// that object returns at that moment.
        /// </summary>
        public List<TotalV3> Totals
        {
            get { return this.parameters.getTotalsForSettlement(); }
        }

        /// <summary>
        /// Maps to the wrapped object's lower-case retrievalReferenceNumber member.
        /// </summary>
        public string RetrievalReferenceNumber
        {
            get { return parameters.retrievalReferenceNumber; }
            set { parameters.retrievalReferenceNumber = value; }
        }

        /// <summary>
        /// Another adapter-only value; VoidCommand sets it from its constructor flag before Send.
        /// </summary>
        public bool LanCommunication { get; set; }
    }
}
