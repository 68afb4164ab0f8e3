/*
 * Registers receipts and cash deposits with an online fiscal service, and writes the identifiers
 * the service returns into the printer byte stream. OnLineFiscalizeMne feeds a receipt through its
 * fiscalization helper and keeps the returned JIKR, IKOF and QR URL in fields; a later AppendData
 * call prints one of them through an IQrGenerator and clears it, so SendReceipt must run before
 * the AppendData calls for that receipt. SendDeposit, OnLineDepositWithDraw and
 * OnLineDepositStatus all share one setup value, C_GET_DEPOSIT, which records the day and time of
 * the last deposit or forced withdrawal. Factories choose between working classes and no-op
 * variants, and FiscalizationOnLineInit probes the service address before it initializes the
 * fiscal helper.
 */
using System;
using System.Collections.Generic;
using Albeno.Fiscal;
using Albeno.Fiscal.Common;
using Albeno.Fiscal.Common.FiscalServiceCG;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;
using ZenmeZa;
using System.Text;


namespace Albeno.Pos.Devices
{

    #region OnLineFiscalizeMne

    /// <summary>
    /// IOnLineFiscalize
    /// </summary>
    internal class OnLineFiscalizeMne : IOnLineFiscalize, IOnMessageReceivedInform
    {
        private const string MSG_WTW_FISKALIZACIJA_U_TOKU = "FISKALIZACIJA U TOKU, MOLIM SAČEKAJTE...";
        private const string MSG_INF_FISKALIZOVAN = "RAČUN FISKALIZOVAN";
        private const string MSG_INF_FISKALIZOVAN_NAKNADNO = "RAČUN ĆE BITI FISKALIZOVAN NAKNADNO";
        private const string MSG_WTW_SLANJE_DEPOZITA = "SLANJE DEPOZITA KA PORESKOJ UPRAVI, MOLIM SAČEKAJTE...";
        private const string MSG_INF_DEPOZITA_USPESAN = "DEPOSIT {0} USPEŠAN";
        private const string MSG_INF_DEPOZIT_OFFLINE = "DEPOSIT {0} PREUZET OFFLINE, NASTAVITE NEOMETANO";
        private const string MSG_IZLAZ = "IZLAZ";
        private const string MSG_ULAZ = "ULAZ";

        /// <summary>
        /// Tax rates are looked up by Code in SendReceipt only for debug logging; the same list is
        /// handed to the fiscalization helper.
        /// </summary>
        private IList<ThermalPrinter.TaxRate> taxRate;
        private Hosts.Host host;
        private IFiscalizationHelper fiscalizationHelper;
        private IQrGenerator qrGenerator;
        private IOnLineFiscalizeConfiguration onLineFiscalizeConfiguration;
        
        /// <summary>
        /// These three values carry state from SendReceipt to AppendData; each stays set until an
        /// AppendData call for its own type, or a reset, clears it.
        /// </summary>
        private string JIKR;
        private string QRCODE_URL;
        private string IKOF;

        #region IOnMessageReceivedInform Members

        public event OnMessageReceivedHandler OnMessageReceived;

        /// <summary>
        /// Raised synchronously; the null check covers the case where nothing has subscribed, since
        /// the event is then null.
        /// </summary>
        protected virtual void OnFiscalizationMessageReceived(MessageReceivedDisplay messageReceivedDisplay)
        {
            if (OnMessageReceived != null)
                OnMessageReceived(this, messageReceivedDisplay);
        }

        #endregion
        

        /// <summary>
        /// konstruktor
        /// </summary>
        /// <param name="taxRate"></param>
        /// <param name="host"></param>
        /// <param name="qrGenerator"></param>
        /// <param name="onLineFiscalizeConfiguration"></param>
        public OnLineFiscalizeMne(
            IList<ThermalPrinter.TaxRate> taxRate,
            Hosts.Host host,
            IQrGenerator qrGenerator,
            IOnLineFiscalizeConfiguration onLineFiscalizeConfiguration
            )
        {
            this.taxRate = taxRate;
            this.host = host;
            this.onLineFiscalizeConfiguration = onLineFiscalizeConfiguration;
            // Each instance builds and owns its own helper from the same tax rates, host and
            // configuration, so the item, payment and tax state collected by one instance is never
            // shared.
            this.fiscalizationHelper = new FiscalizationHelperMne(this.taxRate, this.host, this.onLineFiscalizeConfiguration);
            this.qrGenerator = qrGenerator;
        }

        private string servicePath = "";

        /// <summary>
        /// None clears all three values, and any other type clears only its own. For example, after
        /// the QR code is printed, JIKR and IKOF stay available for their own AppendData calls.
        /// </summary>
        private void ResetArguments(OnLineFiscalizeAppendDataType appendDataType)
        {
            if (appendDataType == OnLineFiscalizeAppendDataType.None || appendDataType == OnLineFiscalizeAppendDataType.JIKR)
            {
                JIKR = string.Empty;
            }
            if (appendDataType == OnLineFiscalizeAppendDataType.None || appendDataType == OnLineFiscalizeAppendDataType.QRCode)
            {
                QRCODE_URL = string.Empty;
            }
            if (appendDataType == OnLineFiscalizeAppendDataType.None || appendDataType == OnLineFiscalizeAppendDataType.IKOF)
            {
                IKOF = string.Empty;
            }
        }

        #region IOnLineFiscalize Members

        /// <summary>
        /// Returns null when printing should go on normally, or an Errors carrying -101 or -201
        /// when the service result asks for a different print mode; a fiscalization failure is
        /// reported only through the OnMessageReceived event.
        /// </summary>
        public Errors SendReceipt(ThermalPrinter.FiscalReceipt fiscalReceipt, ReceiptsStatistics opens)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("OnLineFiscalizeMne.SendReceipt: {0}", QRCODE_URL);
            }

            // With no receipt GUID, the service is not called and no message is raised; the
            // identifiers already on the receipt are copied so that AppendData can still print
            // them.
            if (opens.PK_GUID_RECEIPT == Guid.Empty)
            {
                JIKR = fiscalReceipt.JIKR;
                IKOF = fiscalReceipt.IKOF;
                QRCODE_URL = fiscalReceipt.QRCODE_URL;
                return null;
            }
            // Clears all three values before registration, so nothing from an earlier receipt is
            // left if registration throws; after a normal return they are replaced by the result's
            // values.
            ResetArguments(OnLineFiscalizeAppendDataType.None);

            // This loop and the item loop below only write debug logs and change no state.
            foreach (ThermalPrinter.FiscalReceiptPayment payment in fiscalReceipt.Payments)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("OnLineFiscalizeMne.SendReceipt.OnLineFiscalizationPayment {0}={1}====> GUID:{2}",
                        payment.GetPayment.Name,
                        payment.Amount,
                        opens.PK_GUID_RECEIPT);
                }
            }
            decimal proc;

            foreach (ThermalPrinter.FiscalReceiptItem tradeItem in fiscalReceipt.Items)
            {
                // proc is reset for each item and becomes the Rate of the first tax rate whose
                // Code equals the item's TaxRateCode, or stays 0 when none match. For example, if
                // the codes in the list are A and B and the item's code is B, proc is B's rate.
                proc = 0m;
                foreach (ThermalPrinter.TaxRate item in taxRate)
                {
                    if (item.Code == tradeItem.TaxRateCode)
                    {
                        proc = item.Rate;
                        break;
                    }
                }
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("OnLineFiscalizeMne.SendReceipt.OnLineFiscalizationItem,Price = {0}, Quantity = {1}, Off = {2}, TradeItem.Tariff = {3}, TradeItem.PriceOk = {4}, TradeItem.Original = {5}, procenat={6}",
                        tradeItem.Price,
                        tradeItem.Quantity,
                        tradeItem.Off,
                        tradeItem.TaxRateCode,
                        tradeItem.Price,
                        tradeItem.OriginalPrice,
                        proc);
                }
            }

            // The helper is filled in this order (init with the partner info, then items, payments
            // and tax) before RegisterReceipt, which works from what was added here.
            fiscalizationHelper.OnInit(false, opens.PartnerInfoOnDocument);
            fiscalizationHelper.AddItems(fiscalReceipt.Items);
            fiscalizationHelper.AddPayments(fiscalReceipt.Payments, opens);
            fiscalizationHelper.AddTax();
            Wait wait = Wait.Show(MSG_WTW_FISKALIZACIJA_U_TOKU);
            wait.Show();
            // The number sent is one less than the point's current receipt counter; for example, a
            // counter of 125 registers receipt 124.
            RegisterReceiptResult result = fiscalizationHelper.RegisterReceipt(host.User.Point.Receipt - 1, opens.PK_GUID_RECEIPT, opens.ReceiptCreated, opens.CorrectiveReceipt);
            MessageReceivedDisplay messageReceivedDisplay = new MessageReceivedDisplay();
            // Three outcomes: fiscalized now and to be fiscalized later are both reported as info
            // with fixed texts, and anything else is reported as an error carrying the service's
            // ERROR text.
            if (result.FiscalResult == RegisterReceiptResultType.FiscalizedOk)
            {
                messageReceivedDisplay.Message = MSG_INF_FISKALIZOVAN;
                messageReceivedDisplay.DisplayType = MessageReceivedDisplayType.Info;
            }
            else if (result.FiscalResult == RegisterReceiptResultType.FiscalizeOffLine)
            {
                messageReceivedDisplay.Message = MSG_INF_FISKALIZOVAN_NAKNADNO;
                messageReceivedDisplay.DisplayType = MessageReceivedDisplayType.Info;
            }

            else
            {
                messageReceivedDisplay.Message = result.ERROR;
                messageReceivedDisplay.DisplayType = MessageReceivedDisplayType.Error;
            }
            OnFiscalizationMessageReceived(messageReceivedDisplay);
            // The identifiers are taken from the result whatever the outcome, so after an error
            // they hold whatever the result carries.
            JIKR = result.JIKR;
            QRCODE_URL = result.QR;
            IKOF = result.IKOF;
            wait.Hide();
            wait.Close();
            // A backup error is raised as a second event after the wait window has closed, reusing
            // the same display object with its message and type overwritten.
            if (!string.IsNullOrEmpty(result.ERROR_ON_BACKUP))
            {
                messageReceivedDisplay.Message = result.ERROR_ON_BACKUP;
                messageReceivedDisplay.DisplayType = MessageReceivedDisplayType.Error;
                OnFiscalizationMessageReceived(messageReceivedDisplay);
            }
            #region PU VRAĆA PRINT
            // The print mode returned by the service becomes a return code: PrintInfo gives -101,
            // NoPrint gives -201, and any other mode gives null.
            if (result.PrintReceiptType == PrintReceiptFiscOnLineType.PrintInfo)
                return new Errors(-101);
            if (result.PrintReceiptType == PrintReceiptFiscOnLineType.NoPrint)
                return new Errors(-201);
            #endregion

            return null;

        }

        /// <summary>
        /// Meant to be called once per identifier while a receipt is being printed; each call adds
        /// at most one identifier and then clears that identifier.
        /// </summary>
        public void AppendData(IByteArrayBuilder builder, OnLineFiscalizeAppendDataType appendDataType, ThermalPrinter.IFormatter formatter)
        {
            if (qrGenerator != null)
            {
                if (appendDataType == OnLineFiscalizeAppendDataType.QRCode && !string.IsNullOrEmpty(QRCODE_URL))
                {
                    qrGenerator.Append(builder, QRCODE_URL);
                    Logger.Log.Debug("QRKOD==" + "," + QRCODE_URL);
                }
                // This check sits outside the QR-type test, so a generator that asks for an empty
                // line gets one added on every AppendData call, whatever the type and even when
                // nothing else was appended.
                if (qrGenerator.AppendEmptyLine)
                {
                    builder.Append(formatter.EmptyLines(1));
                }
            }

            if (appendDataType == OnLineFiscalizeAppendDataType.IKOF && !string.IsNullOrEmpty(IKOF))
            {
                // The label takes a 6-character left column and the value is cut to 36 characters
                // on the right; JIKR below uses the same layout.
                builder.Append(formatter.AlignLineLeftColumnTruncateRightColumn("IKOF: ", 6, IKOF, 36));
            }
            if (appendDataType == OnLineFiscalizeAppendDataType.JIKR && !string.IsNullOrEmpty(JIKR))
            {
                builder.Append(formatter.AlignLineLeftColumnTruncateRightColumn("JIKR: ", 6, JIKR, 36));
            }

            // Clears only the value for this call's type, so an identifier prints at most once per
            // receipt unless SendReceipt sets it again.
            this.ResetArguments(appendDataType);
        }

        /// <summary>
        /// A zero amount returns null without contacting the service unless allowZero is set.
        /// Otherwise the result is null on success, Errors with the flag set on a hard failure, or
        /// a plain Errors when the service accepted the deposit offline.
        /// </summary>
        public Errors SendDeposit(decimal deposit, bool allowZero)
        {
            if (deposit == 0 && !allowZero)
            {
                return null;
            }
        
            DateTime dateDeposit = DateTime.Now;
            //defaultno primorava depozit ili pakuje  na 4
            Albeno.Fiscal.Common.FiscalServiceCG.CashDepositOperationSType cashDepositOperationType;
            // The subsequent-delivery type is always Item4 here, whatever the direction.
            SubseqDelivTypeSType subseqDelivTypeSType = SubseqDelivTypeSType.Item4;
            // A negative amount is a withdrawal (WIT). Its deposit date takes the year, month and
            // day from the stored C_GET_DEPOSIT value and the time from now, but only when the
            // stored year is above 2000; the 1900 default fails that test, so the current moment
            // is kept.
            if (deposit < 0)//izlaz
            {
                cashDepositOperationType = Albeno.Fiscal.Common.FiscalServiceCG.CashDepositOperationSType.WIT;
                DateTime dateDepositMethod = Setup.Get(PosConfigurationSetupFlags.C_GET_DEPOSIT, new DateTime(1900, 1, 1));
                if (dateDepositMethod.Year > 2000)
                {
                    dateDeposit = new DateTime(dateDepositMethod.Year, dateDepositMethod.Month, dateDepositMethod.Day, dateDeposit.Hour, dateDeposit.Minute, dateDeposit.Second);
                }
            }
            else
            {
                // Zero and positive amounts are deposits (DEP) and keep the current date and time.
                cashDepositOperationType = Albeno.Fiscal.Common.FiscalServiceCG.CashDepositOperationSType.DEP;
            }

            Wait wait = Wait.Show(MSG_WTW_SLANJE_DEPOZITA);
            wait.Show();
            // The service is given the absolute amount; the direction travels only in the
            // operation type, so -500 goes out as 500 with WIT.
            OperationResultRegisterDeposit result = AlbenoFiscalHelper.RegisterCashDeposit(host.User.Session.Id, DateTime.Now, Math.Abs(deposit), dateDeposit, cashDepositOperationType, subseqDelivTypeSType);
            wait.Hide();
            wait.Close();
            // The raw service result is wrapped in adapters only to classify it into the same
            // result types that receipts use.
            IAdapterRegisterResultType adapterFiscOnLineDeposit = new AdapterRegisterResultType(new AdapterFiscOnLineDeposit(result));
            RegisterReceiptResultType resultType = adapterFiscOnLineDeposit.ResultType;
            // On a hard failure no date is stored and no message event is raised; the Errors
            // returned carries the flag set to true.
            if (resultType == RegisterReceiptResultType.FiscalizeError || resultType == RegisterReceiptResultType.UnknowError)
            {
                // ne snimaj ga
                Logger.Log.Debug("SendDeposit IN [DEPOSIT ERROR...DEPOSIT NOT SET] = " + result.ErrorMessage + "," + dateDeposit);
                return new Errors(result.ErrorMessage, true);
            }

            // Only deposits record their date here. A withdrawal leaves the stored value
            // unchanged, and OnLineDepositWithDraw later moves it to 23:59:59 of the stored day.
            if (deposit >= 0)
            {
                Setup.Set(PosConfigurationSetupFlags.C_GET_DEPOSIT, dateDeposit);
                Logger.Log.Debug("SendDeposit IN [set e.deposit] = " + "," + dateDeposit);
            }
            Logger.Log.Debug("OperationResultRegisterDeposit, result =" + result.IsOK + "," + (result.IsOK ? string.Empty : result.ErrorMessage));
            MessageReceivedDisplay messageReceivedDisplay = new MessageReceivedDisplay();
            // Both branches raise an info message; a result that is not OK but got past the
            // failure check above counts as accepted offline, and the caller still gets its error
            // text below.
            if (result.IsOK)
            {
                messageReceivedDisplay.Message = string.Format(MSG_INF_DEPOZITA_USPESAN, deposit < 0 ? MSG_IZLAZ : MSG_ULAZ);
                messageReceivedDisplay.DisplayType = MessageReceivedDisplayType.Info;
            }
            else
            {
                messageReceivedDisplay.Message = string.Format(MSG_INF_DEPOZIT_OFFLINE, deposit < 0 ? MSG_IZLAZ : MSG_ULAZ);
                messageReceivedDisplay.DisplayType = MessageReceivedDisplayType.Info;
            }
            OnFiscalizationMessageReceived(messageReceivedDisplay);

            if (!result.IsOK) return new Errors(result.ErrorMessage);
            return null;
        }

        #endregion
    }
    #endregion





    #region OnLineFiscalizeNone

    /// <summary>
    /// IOnLineFiscalize
    /// </summary>
    internal class OnLineFiscalizeNone : IOnLineFiscalize, IOnMessageReceivedInform
    {
        #region IOnMessageReceivedInform Members

        /// <summary>
        /// Declared only to satisfy the interface; this class never raises it.
        /// </summary>
        public event OnMessageReceivedHandler OnMessageReceived;

        #endregion

        #region IOnLineFiscalize Members

        /// <summary>
        /// Used when there is no online fiscalization: logs and returns null, AppendData prints
        /// nothing, and SendDeposit sends nothing.
        /// </summary>
        public Errors SendReceipt(ThermalPrinter.FiscalReceipt fiscalReceipt, ReceiptsStatistics opens)
        {
            Logger.Log.Debug("=IOnLineFiscalize=" +"," + "OnLineFiscalizeNone");
            return null;
        }

        public void AppendData(IByteArrayBuilder builder, OnLineFiscalizeAppendDataType appendDataType, ThermalPrinter.IFormatter formatter)
        {

        }

        public Errors SendDeposit(decimal deposit, bool allowZero)
        {
            return null;
        }

        private string kodObjekta = string.Empty;
        public string KOD_OBJEKTA
        {
            get
            {
                return kodObjekta;
            }
            set
            {
                kodObjekta = value;
            }
        }
        /// <summary>
        /// Always true for this variant.
        /// </summary>
        public bool IsFiscalizationConfiguration
        {
            get
            {
                return true;
            }
        }
        #endregion
    }
    #endregion

    #region QrGenerator

    /// <summary>
    /// QrGenerator
    /// </summary>
    internal class QrGenerator : IQrGenerator
    {
        internal QrGenerator()
        {
        }
        #region IQrGenerator Members

        public void Append(IByteArrayBuilder builder, string buffer)
        {
            // The length sent is the string length plus 3, split into a low byte (remainder by
            // 256) and a high byte (quotient by 256). For example, a 300-character URL gives 303,
            // so the low byte is 47 and the high byte is 1. Lengths above 65532 no longer fit,
            // because the byte cast of the quotient drops the higher bits.
            int bufferLen = buffer.Length + 3; 
            byte pL = (byte)(bufferLen % 256);
            byte pH = (byte)(bufferLen / 256);
            byte[] bufferFirst = new byte[] { 29, 40, 107, 4, 0, 49, 65, 50, 0 };
            byte[] bufferSecond = new byte[] { 29, 40, 107, 3, 0, 49, 67, 3 };
            byte[] bufferThird = new byte[] { 29, 40, 107, 3, 0, 49, 69, 49 };
            byte[] bufferForth = new byte[] { 29, 40, 107, 0, 0, 49, 80, 48 };
            // Only the fourth block is variable; its bytes 3 and 4 receive the low and high length
            // bytes computed above.
            bufferForth[3] = pL;
            bufferForth[4] = pH;
            byte[] bufferFifth = new byte[] { 29, 40, 107, 3, 0, 49, 81, 48 };
            // The fixed blocks go out in this order, with the text itself between the fourth and
            // fifth blocks.
            builder.Append(bufferFirst);
            builder.Append(bufferSecond);
            builder.Append(bufferThird);
            builder.Append(bufferForth);
            builder.Append(buffer);
            builder.Append(bufferFifth);
        }

        /// <summary>
        /// False, so AppendData adds no empty line after this generator's output.
        /// </summary>
        public bool AppendEmptyLine
        {
            get
            {
                return false;
            }
        }

        #endregion
    }
    #endregion

    #region QrGeneratorMne

    /// <summary>
    /// QrGeneratorMne
    /// </summary>
    internal class QrGeneratorMne : IQrGenerator
    {
        #region IQrGenerator Members

        /// <summary>
        /// Uses the same five blocks and the same length rule as QrGenerator, with the length taken
        /// from AsciiThermalPrinterChar. The sequence is framed by the centered and defaultFont
        /// blocks before it and by the leftAligned and defaultFont blocks after it, so defaultFont
        /// is written twice.
        /// </summary>
        public void Append(IByteArrayBuilder builder, string buffer)
        {
            AsciiThermalPrinterChar chars = new AsciiThermalPrinterChar(buffer);
            byte pL = chars.BufferpL();
            byte pH = chars.BufferpH();
            byte[] bufferFirst = new byte[] { 29, 40, 107, 4, 0, 49, 65, 50, 0 };
            byte[] bufferSecond = new byte[] { 29, 40, 107, 3, 0, 49, 67, 3 };
            byte[] bufferThird = new byte[] { 29, 40, 107, 3, 0, 49, 69, 49 };
            byte[] bufferForth = new byte[] { 29, 40, 107, 0, 0, 49, 80, 48 };
            bufferForth[3] = pL;
            bufferForth[4] = pH;
            byte[] bufferFifth = new byte[] { 29, 40, 107, 3, 0, 49, 81, 48 };
            byte[] centered = new byte[] { 27, 97, 1 };//centriranje
            builder.Append(centered);
            byte[] defaultFont = new byte[] { 27, 61, 1 };
            builder.Append(defaultFont);
            builder.Append(bufferFirst);
            builder.Append(bufferSecond);
            builder.Append(bufferThird);
            builder.Append(bufferForth);
            builder.Append(buffer);
            builder.Append(bufferFifth);
            byte[] leftAligned = new byte[] { 27, 97, 0 };
            builder.Append(leftAligned);
            builder.Append(defaultFont);  
        }
        public bool AppendEmptyLine
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
    #endregion

    #region QrGeneratorMneFP700

    /// <summary>
    /// QrGeneratorMneFP700
    /// </summary>
    internal class QrGeneratorMneFP700 : IQrGenerator
    {
        #region IQrGenerator Members

        public void Append(IByteArrayBuilder builder, string buffer)
        {
            // The length here has no +3 offset. The low two bytes of the int go into positions 5
            // and 6; on a little-endian machine, where BitConverter puts the low byte first, a
            // 300-character string gives 44 and 1. Any bits above 65535 are dropped.
            byte[] lenBuffer = BitConverter.GetBytes(buffer.Length);
            byte[] bufferSecond = new byte[] { 29, 81, 6, 8, 1, 0, 0 };
            bufferSecond[5] = lenBuffer[0];
            bufferSecond[6] = lenBuffer[1];
            // Unlike the other generators, there is no closing block after the text.
            builder.Append(bufferSecond);
            builder.Append(buffer);
        }

        /// <summary>
        /// True, so AppendData adds one empty line after every call when this generator is in use.
        /// </summary>
        public bool AppendEmptyLine
        {
            get
            {
                return true;
            }
        }
        #endregion
    }
    #endregion

    #region AsciiThermalPrinterChar

    /// <summary>
    /// Computes the two length bytes that QrGeneratorMne places in its fourth block.
    /// </summary>
    public class AsciiThermalPrinterChar
    {
        /// <summary>
        /// pBuffer Buffer Printer Data. Acceptable values: 0 &lt;= pL &lt;= 255 and 0 &lt;= pH &lt;= 255
        /// </summary>
        public const byte GroupSeparator = (byte)29;
        public const byte SecondByte = (byte)40;
        public const byte ThirdByte = (byte)107;
        public const byte EndOfTransmission = (byte)4;
        public const byte Null = (byte)0;
        public const byte ByteThirtyOne = (byte)49;
        public const byte ByteThree = (byte)3;
        public const byte ByteThirty = (byte)48;
        public const byte ByteThirtyTwo = (byte)50;
        public const byte ByteForthyOne = (byte)65;
        public const byte ByteForthyThree = (byte)67;
        public const byte ByteForthyFive = (byte)69;
        public const byte ByteFifthy = (byte)80;
        public const byte ByteFifthyOne = (byte)81;
        public const byte ByteSeven = (byte)7;

        /// <summary>
        /// The length is fixed when the object is built, as the string length plus an offset of 3;
        /// both bytes are derived from it with a divider of 256.
        /// </summary>
        private int bufferLen;
        private int offset = 3;
        private int divider = 256;

        public AsciiThermalPrinterChar(string buffer)
        {
            bufferLen = buffer.Length + offset;
        }

        /// <summary>
        /// Low byte, the remainder by 256: for a 300-character string, 303 % 256 = 47.
        /// </summary>
        public byte BufferpL()
        {
            return (byte)(bufferLen % divider);
        }

        /// <summary>
        /// High byte, the quotient by 256: 303 / 256 = 1. The byte cast wraps when the length
        /// exceeds 65532.
        /// </summary>
        public byte BufferpH()
        {
            return (byte)(bufferLen / divider);
        }
    }
    #endregion

    #region PDV_SPECIFIKACIJA

    internal class PDV_SPECIFIKACIJA
    {
        public decimal StopaPDV { get; set; }
	    public decimal Osnovica { get; set; }
        public decimal PDV { get; set; }
        public decimal Kolicina { get; set; }

    }
    #endregion

    #region PosConfigurationSetupFlags
    /// <summary>
    /// Reads the configuration from the host once, in the constructor, for the given service path;
    /// GetConfiguration returns that same instance every time.
    /// </summary>
    internal class GetFiscalizationOnLineConfiguration
    {
        private IFiscalizationOnLineConfiguration getConfiguration;
        internal GetFiscalizationOnLineConfiguration(Albeno.Pos.Hosts.Host host, string putanjaServisa)
        {
            getConfiguration = host.FiscalizationOnLineConfiguration(putanjaServisa);
        }
        internal IFiscalizationOnLineConfiguration GetConfiguration()
        {
            return getConfiguration;
        }
    }

    internal class FiscalizationOnLineInit
    {
        private string sqlconnection;
        private Int32 sifraPreduzeca;
        private Int32 jezik_id;
        private string BusinessUnitCode;
        private string OperatorCode;
        private string TcrCode;
        private Int32 fk_oj;
        private DateTime RadniDan;
        private Int16 BrojKase;
        private string putanjaServisa;
        private Dictionary<int, string> paysPos2PU;
        /// <summary>
        /// Takes a snapshot of host and configuration values at construction time. The working day
        /// is today's date with no time part, and the unit pointer, sector pointer and POS number
        /// are narrowed by casts.
        /// </summary>
        internal FiscalizationOnLineInit(Albeno.Pos.Hosts.Host host, IFiscalizationOnLineConfiguration configuration)
        {
            this.sqlconnection = host.ConnectionString;

            this.sifraPreduzeca = (int)host.User.Point.Sector.Unit.Ptr;
            this.jezik_id = host.User.Point.Sector.Unit.Lang;
            this.fk_oj = (int)host.User.Point.Sector.Ptr;
            this.RadniDan = DateTime.Now.Date;
            this.BrojKase = (short)host.PosNumber;

            this.BusinessUnitCode = configuration.BusinessUnitCode;
            this.OperatorCode = configuration.OperatorCode;
            this.TcrCode = configuration.TcrCode;
            this.putanjaServisa = configuration.PutanjaServisa;
            this.paysPos2PU = configuration.PaymentsPos2PU;
        }
        /// <summary>
        /// Three outcomes: an empty service path returns null without initializing anything; an
        /// unreachable address returns an Errors listing what to check; otherwise the fiscal helper
        /// is initialized and null is returned.
        /// </summary>
        internal Errors InitComponents()
        {
            if (string.IsNullOrEmpty(putanjaServisa)) return null;

            bool isAddressAvailable = this.IsAddressAvailable(putanjaServisa);
            if (isAddressAvailable == false)
            {
                return new Errors("PROVERITE KONFIGURACIJU SERVISA ZA FISKALIZACIJU:" + "\n\n" + "- da li je servis pokrenut" + "\n" + "- da li je putanja servisa u konfiguraciji korektna");
            }

            AlbenoFiscalHelper.Initialize(sqlconnection, 
                sifraPreduzeca, 
                jezik_id, 
                putanjaServisa, 
                BusinessUnitCode,
                OperatorCode,
                TcrCode,
                fk_oj,
                RadniDan,
                BrojKase,
                AlbenoFiscalHelper.OperationOrigin.Other,
                paysPos2PU);

            return null;
        }
        /// <summary>
        /// The address counts as available when a download from it completes; any exception,
        /// including a timeout or an error status, makes it unavailable.
        /// </summary>
        private bool IsAddressAvailable(string address)
        {
            try
            {
                System.Net.WebClient myWebClient = new System.Net.WebClient();
                myWebClient.DownloadData(address);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }



    internal class OldSessionCheck : IOldSessionCheck
    {
        private Albeno.Pos.Hosts.Host host;
        private string MSG_SESSION_CHECK_ERROR = "OSTALE SU PRIJAVE OD PRETHODNOG DANA";
        internal OldSessionCheck(Albeno.Pos.Hosts.Host host)
        {
            this.host = host;
        }
        #region IOldSessionCheck Members
        //kada je kod fiskal GoszELib, offline, offlineIOoos, ako ostanu prijave od prethodnog dana ne sme da primi slanje depozita.
        //kada su u pitanju ovi fiskali onda je potrebno prikazati poruku o prethodnim prijavama i ne dozvoliti slanje depozita
        public Errors Validate()
        {
            
            Finish finish = new Finish();

            DateTime dateTimeToday = Converter.Convert2DatumShort(DateTime.Now);
            // The list of sessions is filled by the host for today's short date; an error from the
            // host is returned as it is, before any session is inspected.
            Errors nonError = host.Finish(finish, Converter.Convert2DatumShort(DateTime.Now));

            int compareDateFlag = 0;
            if (nonError != null) return nonError;
            if (finish.Sessions != null)
            {
                foreach (Finish.Session session in finish.Sessions)
                {
                    // Dates are compared in short form, so a session opened earlier today never
                    // counts; only sessions from an earlier day do.
                    if (Converter.Convert2DatumShort(session.Opened) < dateTimeToday)//poredi datum prijave sa datumom
                    {
                        compareDateFlag = 1;
                        // A match for the current user's session stops the search, because flag 2
                        // outranks flag 1.
                        if (session.Ptr == host.User.Session.Ptr)//ako postoji prijava od prethodnog dana koja za aktuelnog korisnika
                        {
                            compareDateFlag = 2;
                            break;
                        }
                    }
                }
            }
            if (compareDateFlag > 0)
            {
                if (compareDateFlag == 2)
                {
                    MSG_SESSION_CHECK_ERROR += Environment.NewLine + "(Nakon zatvaranja poruke, pokrenuće se opcija za kraj smene)";
                }
                return new Errors(MSG_SESSION_CHECK_ERROR + Environment.NewLine + "KADA ZATVORITE SVE PRETHODNE PRIJAVE PONOVO POKRENITE KASU", compareDateFlag == 1);
            }
            return null;
        }
        #endregion
    }

    internal class OnLineDepositWithDrawFactory
    {
        /// <summary>
        /// Online fiscals get the working class with the forced-withdrawal wrapper and the reset
        /// threshold from the point's static items; every other fiscal gets the no-op version.
        /// </summary>
        internal static IOnLineDepositWithDraw Create(IFiscal fiscal, Hosts.Host host)
        {
            if (fiscal.OnLineFiscalization == true)
            {
                IDepositWithDrawForcedWrapper withDrawForcedWrapper = (new DepositWithDrawForcedFactory()).Create(host);
                return new OnLineDepositWithDraw(fiscal, withDrawForcedWrapper, host.User.Point.StaticItems.GetInteger(StaticItemType.ResetCounterOnNewFiscalYearTreshold));
            }
            else
                return new OnLineDepositWithDrawNull();
        }
    }

    internal class OnLineDepositWithDrawNull : IOnLineDepositWithDraw
    {
        #region IOnLineDepositWithDraw Members

        public Errors DepositWithDrawForced()
        {
            return null;
        }

        #endregion
    }
    internal class OnLineDepositWithDraw : IOnLineDepositWithDraw
    {
        IFiscal fiscal;
        IDepositWithDrawForcedWrapper depositWithDraw;
        private int resetCountOnNewFiscalYear;

        internal OnLineDepositWithDraw(IFiscal fiscal, IDepositWithDrawForcedWrapper depositWithDraw, int resetCountOnNewFiscalYear)
        {
            this.fiscal = fiscal;
            this.depositWithDraw = depositWithDraw;
            this.resetCountOnNewFiscalYear = resetCountOnNewFiscalYear;
        }
        #region IOnLineDepositWithDraw Members

        /// <summary>
        /// Steps run in a fixed order: the new-fiscal-year counter reset is checked first, then
        /// whether a forced withdrawal is due, then the amount is fetched and sent. The stored
        /// deposit time is then set to 23:59:59, unless the deposit returned an Errors with Reset
        /// set.
        /// </summary>
        public Errors DepositWithDrawForced()
        {
            //Provera da li je prosla nova fiskalna godina i da li je potrebno resetovati brojac fiskalnih racun na fiskalnoj kasi
            IReceiptCountResetYear receiptCountResetYear = new ReceiptCountResetYear(this.resetCountOnNewFiscalYear);
            Errors errorNewFiscalYear = receiptCountResetYear.ResetCount();
            if (errorNewFiscalYear != null)
                return new Errors(errorNewFiscalYear.Message);

            //FOR Deposit Forced 
            if (!ProveraDaLiMozeDepozitIzlazRucno())
            {
                return null;
            }

            DepositWithDrawForced depositWithDrawForced = depositWithDraw.DepositWithDraw();
            if (depositWithDrawForced.Error != null) return depositWithDrawForced.Error;
            decimal depositCurrent = depositWithDrawForced.Amount;
            Deposit deposit = new Deposit(OnLineDepositType.ForceDepositFinalize);
            // The fetched amount is negated so that it goes out as a withdrawal; for example, 1500
            // in the register is sent as -1500.
            Errors nonError = fiscal.Deposit(deposit, -1 * depositCurrent);
            if (nonError != null && nonError.Reset == true) return new Errors(nonError.Message);
            // The stored date is read again after the deposit, so any change made during the call
            // is what gets marked.
            DateTime date = Setup.Get(PosConfigurationSetupFlags.C_GET_DEPOSIT, new DateTime(1900, 1, 1));
            SetTimeDepositOut(date);
            return null;
        }

        /// <summary>
        /// Keeps the stored day but sets the time to 23:59:59, which
        /// ProveraDaLiMozeDepozitIzlazRucno treats as "withdrawal already done".
        /// </summary>
        private void SetTimeDepositOut(DateTime date)
        {
            DateTime dateTime = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
            Setup.Set(PosConfigurationSetupFlags.C_GET_DEPOSIT, dateTime);
            Logger.Log.Debug("SendDeposit OUT [set e.deposit] = " + "," + dateTime);
        }
        /// <summary>
        /// True only when the stored date is before today and its time is not 23:59:59. For
        /// example, yesterday at 08:15 gives true, yesterday at 23:59:59 gives false, and any time
        /// today gives false; the 1900 default at midnight gives true.
        /// </summary>
        private bool ProveraDaLiMozeDepozitIzlazRucno()
        {
            TimeSpan timeSpanMax = TimeSpan.Parse("23:59:59");
            DateTime date = Setup.Get(PosConfigurationSetupFlags.C_GET_DEPOSIT, new DateTime(1900, 1, 1));
            DateTime dateCheck = DateTime.Now;
            if (date.Date >= dateCheck.Date)
            {
                return false;
            }
            if (date.TimeOfDay == timeSpanMax)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
    internal class OnLineDepositStatus : IOnLineDepositStatus
    {
        Albeno.Pos.Hosts.Host host;
        DateTime dateMin = new DateTime(1900, 1, 1);
        private string MSG_EXCEPTION = "GREŠKA PRILIKOM PROVERE STANJA BLAGAJNE U BAZI";
        internal OnLineDepositStatus(Albeno.Pos.Hosts.Host host)
        {
            this.host = host;
        }
        #region IOnLineDepositStatus Members

        /// <summary>
        /// When the stored deposit date is from an earlier day, the cash balance is read from the
        /// database: zero returns false, a database error throws, and anything else, or a date from
        /// today, returns true.
        /// </summary>
        public bool DepositInOK()
        {
            DateTime dateSetup = Setup.Get(PosConfigurationSetupFlags.C_GET_DEPOSIT, dateMin);
            if (Converter.Convert2DatumShort(dateSetup) < Converter.Convert2DatumShort(DateTime.Now))
            {
                Albeno.Pos.Hosts.CheckStatusCash cashRegister = new Albeno.Pos.Hosts.CheckStatusCash();
                Errors error = host.GetCashInRegister(cashRegister);
                if (error != null)
                {
                    throw new Exception((MSG_EXCEPTION + Environment.NewLine + error.Message));
                }
                if (cashRegister.StanjeKase == 0)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
    internal class OnLineDepositStatusNone : IOnLineDepositStatus
    {
        #region IOnLineDepositStatus Members

        public bool DepositInOK()
        {
            return true;
        }

        #endregion
    }

    internal class OnLineDepositStatusFactory
    {
        private Albeno.Pos.Hosts.Host host;
        /// <summary>
        /// The checkDeposit flag alone picks the checking class or the one that always answers
        /// true.
        /// </summary>
        internal static IOnLineDepositStatus Create(Albeno.Pos.Hosts.Host host, bool checkDeposit)
        {
            if (checkDeposit)
            {
                return new OnLineDepositStatus(host);
            }
            return new OnLineDepositStatusNone();
        }
    }
    #endregion
}
