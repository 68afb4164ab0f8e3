/*
 * Writes a finished receipt and its related records to the database through stored procedures,
 * either as a real sale or as a training receipt. Draft opens one transaction on the shared
 * connection and runs the inserts in order: the header, ProfitApp cancel data, additional records,
 * items, payments, loyalty, gift card, return link, header data and the rounding difference. It
 * then commits, or rolls back and reports an error code. DraftTraining does the same for the
 * header, item and payment tables only. Every helper reuses the caller's SqlCommand by clearing
 * its parameters and swapping CommandText, so the helpers must run one after another on that
 * command.
 */
namespace Albeno.Pos.Hosts
{
    using Albeno;
    using Albeno.Fiscal;
    using Albeno.Fiscal.Common;
    using Albeno.Pos;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Devices.ThermalPrinter;
    using Albeno.Pos.ProfitApp;
    using Albeno.Pos.SCO;
    using Albeno.Pos.StartLife;
    using Albeno.Pos.UI.Forms;
    using Albeno.StartLife;
    using Albeno.StartLife.Members;
    using ProfitAppAPIv2;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows.Forms;

    internal partial class Host
    {
        // Methods
        private Errors OnInsertStartLife(SqlCommand command, Guid guidReceipt, LifeStartResponse result, LifeStartSetPointsRequest request)
        {
            // Starts as a non-null error object, but the success path returns null directly, so a
            // caller sees either null or the SqlException message.
            Errors errors = new Errors(0);

            try
            {
                // The command is shared with the other inserts in the same transaction, so
                // leftover parameters from the previous procedure must be removed first.
                command.Parameters.Clear();
                command.CommandText = "sp_PosInsertRacunZaglavljeStartLife";

                command.Parameters.Add("@Pk_GuidRacun", SqlDbType.UniqueIdentifier).Value = guidReceipt;
                command.Parameters.Add("@Active", SqlDbType.Bit).Value = result.Active;
                command.Parameters.Add("@AmountMax", SqlDbType.Decimal).Value = result.AmountMax;
                command.Parameters.Add("@LifeAmount", SqlDbType.Decimal).Value = result.LifeAmount;
                command.Parameters.Add("@Requestid", SqlDbType.NVarChar, 100).Value = result.Requestid;
                command.Parameters.Add("@ResponseCodes", SqlDbType.Int).Value = result.ResponseCodes;
                command.Parameters.Add("@WarningaddAmount", SqlDbType.Decimal).Value = result.WarningaddAmount;
                command.Parameters.Add("@WarningLifeAmount", SqlDbType.Decimal).Value = result.WarningLifeAmount;
                command.Parameters.Add("@WarningroundAmount", SqlDbType.Decimal).Value = result.WarningroundAmount;
                command.Parameters.Add("@YearsInsurance", SqlDbType.Int).Value = result.YearsInsurance;
                command.Parameters.Add("@BufferCode", SqlDbType.NVarChar, 50).Value = request.parameters.cardno;
                command.Parameters.Add("@BillTotal", SqlDbType.Decimal).Value = request.parameters.billtotal;
                command.Parameters.Add("@TotalAmount", SqlDbType.Decimal).Value = request.parameters.totalamount;
                command.Parameters.Add("@RoundAmount", SqlDbType.Decimal).Value = request.parameters.roundamount;


                // The return value parameter is declared so the procedure can be called, but this
                // method judges success only by whether ExecuteNonQuery throws.
                command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                command.ExecuteNonQuery();
                if (Logger.Log.IsInfoEnabled)
                {

                    Logger.Log.InfoFormat("Logger - sp_PosInsertRacunZaglavljeStartLife: Pk_GuidRacun: {0},Requestid: {1},BufferCode: {2},AmountMax: {3},LifeAmount: {4}", guidReceipt, result.Requestid, request.parameters.cardno, result.AmountMax, result.LifeAmount);
                }
                // Null means success, the same convention as the other insert helpers here.
                return null;
            }
            catch (SqlException e)
            {
                if (Logger.Log.IsWarnEnabled)
                {
                    Logger.Log.Warn("Error while logging - sp_PosInsertRacunZaglavljeStartLife", e);
                }
                // Only SqlException is turned into an Errors result; any other exception, such as
                // a null request.parameters, propagates to the caller.
                errors = new Errors(e.Message);
            }
            return errors;
        }

        /// <summary>
        /// Links a receipt to the earlier receipt it returns goods against. It inserts only when
        /// draft.BacksReturnedGoods has a ReturnedGoods entry. Otherwise it returns null without
        /// touching the command.
        /// </summary>
        public Errors sp_posInsertRacunZaglavljePovratVeza(SqlCommand command, Draft draft)
        {
            SetBacksReturnedGoods setbackRg = null;
            Guid guid = Guid.Empty;
            Guid backsReceiptGuid = Guid.Empty;
            short backsFlag = 0;

            // Any exception while reading the returned-goods data, for example a null
            // BacksReturnedGoods, is treated as "no link" rather than failing the receipt save.
            try
            {
                setbackRg = draft.BacksReturnedGoods;
                if (setbackRg.ReturnedGoods != null)
                {
                    guid = draft.GuidHeaderReceipt;
                    backsReceiptGuid = setbackRg.ReturnedGoods.GuidReceiptBacksNew;
                    backsFlag = (short)setbackRg.BacksFlag;
                }
            }
            catch
            {
                guid = Guid.Empty;
                backsReceiptGuid = Guid.Empty;
                backsFlag = 0;
            }

            // guid is still Guid.Empty either when ReturnedGoods was null or when the read above
            // threw.
            if (guid == Guid.Empty)
            {
                return null; // Nothing to insert.
            }

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting sp_posInsertRacunZaglavljePovratVeza Pk_GUID_Racun {0}, Pk_GUID_RacunGlavniZaPovratVeza {1} for draft {2}", guid, backsReceiptGuid, draft.Ptr);
            }
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertRacunZaglavljePovratVeza";
            command.Parameters.Add("@Pk_GUID_Racun", SqlDbType.UniqueIdentifier).Value = guid;
            command.Parameters.Add("@Pk_GUID_RacunGlavniZaPovratVeza", SqlDbType.UniqueIdentifier).Value = backsReceiptGuid;
            // The goods-exchange flag is always sent as true; only the inactivity flag comes from
            // the draft.
            command.Parameters.Add("@ZamenaRobe", SqlDbType.Bit).Value = true;
            command.Parameters.Add("@NeaktivnostFlag", SqlDbType.SmallInt).Value = backsFlag;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            // For this procedure a positive return value signals failure, and zero or a negative
            // value is success. The training header and training payment inserts further down use
            // the opposite convention.
            long returnValue = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (returnValue > 0L)
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Error while executing sp_posInsertRacunZaglavljePovratVeza: Pk_GUID_Racun {0}, Pk_GUID_RacunGlavniZaPovratVeza {1} for draft {2}", guid, backsReceiptGuid, draft.Ptr);
                }
                return new Errors("Error while executing sp_posInsertRacunZaglavljePovratVeza");
            }

            // Return null or Errors when return command is success or failed, respectively.
            return null;
        }

        /// <summary>
        /// Saves the ProfitApp cash-back data for a receipt. It first stores the raw request
        /// payload, then one header row with the amounts chosen by request type. A null cashBacks
        /// means there is no ProfitApp data and gives null.
        /// </summary>
        public Errors InsertRacunZaglavljeProfitApp(SqlCommand command, PaymentsCashBack cashBacks, Guid receiptHeader, long transactionIdReference, decimal profitAppPaysCancel)
        {
            if (cashBacks == null)
            {
                return null;
            }

            // Insert ProfitApp request
            InsertProfitAppRequest(command, receiptHeader, cashBacks.PayLoad, cashBacks.AppRequestType);

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting sp_posInsertRacunZaglavljeProfitApp Pk_GUID_Racun: {0}, TransactionId: {1}, CashBackBase: {2}, CashBack: {3}, PaymentType: {4} , CodeId >> {5}, TransactionFee: {6}, RequestId: {7}, profitAppPaysCancel: {8}",
                                                                                   receiptHeader,
                                                                                   cashBacks.TransactionId,
                                                                                   cashBacks.RequestParameter.BaseAmount,
                                                                                   cashBacks.CashBack,
                                                                                   cashBacks.AppRequestType,
                                                                                   cashBacks.RequestParameter.Code,
                                                                                   cashBacks.TransactionFee,
                                                                                   cashBacks.RequestId,
                                                                                   -profitAppPaysCancel);
                Logger.Log.InfoFormat("Logging ProfitAppPaymentParameter; Pk_Id: {0}, RequestId: {1}, TransactionId: {2}, TransactionFee: {3}, CashBack: {4}, Currency: {5}, AppRequestType: {6}",
                                                                                   cashBacks.Pk_Id,
                                                                                   cashBacks.RequestId,
                                                                                   cashBacks.TransactionId,
                                                                                   cashBacks.TransactionFee,
                                                                                   cashBacks.CashBack,
                                                                                   cashBacks.Currency,
                                                                                   cashBacks.AppRequestType);
                Logger.Log.InfoFormat("Logging PaymentsCashBack; BaseAmount: {0}, CashierCode: {1}, Code: {2}, Currency: {3}, ReceiptAmount: {4}, ReceiptNumber: {5}, RequestId: {6}, TerminalId: {7}, TerminalName: {8}",
                                                                                    cashBacks.RequestParameter.BaseAmount,
                                                                                    cashBacks.RequestParameter.CashierCode,
                                                                                    cashBacks.RequestParameter.Code,
                                                                                    cashBacks.RequestParameter.Currency,
                                                                                    cashBacks.RequestParameter.ReceiptAmount,
                                                                                    cashBacks.RequestParameter.ReceiptNumber,
                                                                                    cashBacks.RequestParameter.RequestId,
                                                                                    cashBacks.RequestParameter.TerminalId,
                                                                                    cashBacks.RequestParameter.TerminalName);
            }
            // InsertProfitAppRequest above ran on this same command and changed its parameters and
            // text, so both are reset here before the second procedure.
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertRacunZaglavljeProfitApp";

            command.Parameters.Add("@GUID_Racun", SqlDbType.UniqueIdentifier).Value = receiptHeader;
            command.Parameters.Add("@TransactionId", SqlDbType.BigInt).Value = cashBacks.TransactionId;

            // For a Payment the base comes from CashbackBaseAmountPayment; for every other type it
            // is the request's BaseAmount converted to decimal.
            if (cashBacks.AppRequestType == ProfitAppRequestType.Payment)
            {
                command.Parameters.Add("@CashBackBase", SqlDbType.Decimal).Value = cashBacks.CashbackBaseAmountPayment;
            }
            else
            {
                command.Parameters.Add("@CashBackBase", SqlDbType.Decimal).Value = cashBacks.RequestParameter.BaseAmount.Convert2Decimal();
            }

            command.Parameters.Add("@CashBack", SqlDbType.Decimal).Value = cashBacks.CashBack;
            // The TransactionFlag column records the request type as its numeric enum value.
            command.Parameters.Add("@TransactionFlag", SqlDbType.TinyInt).Value = (short)cashBacks.AppRequestType;
            command.Parameters.Add("@ID_Code", SqlDbType.NVarChar, 100).Value = cashBacks.RequestParameter.Code;
            command.Parameters.Add("@TransactionFee", SqlDbType.Decimal).Value = cashBacks.TransactionFee;
            command.Parameters.Add("@RequestId", SqlDbType.NVarChar, 50).Value = cashBacks.RequestId;
            command.Parameters.Add("@TransactionIdReference", SqlDbType.BigInt).Value = transactionIdReference;

            // @ProfitAppAmount is sent only for Payment and Cancel requests; for any other request
            // type the parameter is left out of the call.
            if (cashBacks.AppRequestType == ProfitAppRequestType.Payment)
            {
                command.Parameters.Add("@ProfitAppAmount", SqlDbType.Decimal).Value = cashBacks.RequestParameter.BaseAmount;
            }
            if (cashBacks.AppRequestType == ProfitAppRequestType.Cancel)
            {
                // profitAppPaysCancel arrives as a positive paid amount and is stored negated. For
                // example, 250.00 is stored as -250.00 for a cancel.
                command.Parameters.Add("@ProfitAppAmount", SqlDbType.Decimal).Value = -profitAppPaysCancel;
            }

            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            // A positive return value is treated as failure; the caller converts the returned
            // Errors into an exception so the surrounding transaction is rolled back.
            long returnValue = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (returnValue > 0L)
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Error while executing sp_posInsertRacunZaglavljeProfitApp: returnValue >> {0}", returnValue);
                }
                return new Errors("Error while executing sp_posInsertRacunZaglavljeProfitApp");
            }
            return null;
        }

        /// <summary>
        /// Stores the draft's own ProfitApp payment, if any, with no reference transaction (0) and
        /// no cancel amount (0).
        /// </summary>
        public Errors sp_posInsertRacunZaglavljeProfitApp(SqlCommand command, Draft draft)
        {
            if (draft.Payments == null)
            {
                return null;
            }

            if (draft.Payments.PaymentsCashBack == null)
            {
                return null;
            }

            return InsertRacunZaglavljeProfitApp(command, draft.Payments.PaymentsCashBack, draft.GuidHeaderReceipt, 0, 0.0M);
        }

        /// <summary>
        /// Stores the raw ProfitApp payload against the receipt GUID. The call is skipped,
        /// returning null, when the request type is None or the payload is null or empty.
        /// </summary>
        public Errors InsertProfitAppRequest(SqlCommand command, Guid receiptHeader, string payload, ProfitAppRequestType requestType)
        {
            if (requestType == ProfitAppRequestType.None || string.IsNullOrEmpty(payload))
            {
                return null;
            }

            command.Parameters.Clear();
            command.CommandText = "sp_posInsertProfitAppRequest";

            command.Parameters.Add("@Pk_GuidRacun", SqlDbType.UniqueIdentifier).Value = receiptHeader;
            // No size is given, so the parameter size is inferred from the payload string's
            // length.
            command.Parameters.Add("@Payload", SqlDbType.NVarChar).Value = payload;
            command.Parameters.Add("@TipOperacije", SqlDbType.TinyInt).Value = (short)requestType;

            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            long returnValue = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (returnValue > 0L)
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Error while executing sp_posInsertProfitAppRequest: returnValue >> {0}, @Pk_GuidRacun = {1}, @Payload = {2}, @TipOperacije = {3}",
                        returnValue, receiptHeader, payload, requestType);
                }
                return new Errors("Error while executing sp_posInsertProfitAppRequest");
            }
            return null;
        }

        /// <summary>
        /// Insert data about ProfitApp payment from other forms while payment type is type is Profit chosen on.
        /// </summary>
        /// <param name="cashBacks"></param>
        /// <param name="profitAppPaysCancel"></param>
        /// <returns></returns>
        public Errors InsertRacunZaglavljeProfitApp(PaymentsCashBack cashBacks, long transactionIdReference, decimal profitAppPaysCancel)
        {
            //Get guidReceivt
            FiscalReceipt lastBill = new FiscalReceipt();
            // count and total are required by GetLastBill's signature but are not used here.
            int count;
            long total;
            // The receipt GUID comes from the last bill. On error the failure is logged and the
            // method still continues with whatever GuidReceipt lastBill holds.
            Errors error = GetLastBill(lastBill, out count, out total);
            if (error != null)
            {
                Logger.Log.Error("ERROR on getLastBill GUID: EmptyGuid will be used as parameter. " + error.Message);
            }

            // The shared connection is created lazily and opened if needed, the same pattern Draft
            // and DraftTraining use.
            if (connection == null)
            {
                connection = new SqlConnection(connectionString);
            }

            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            // The command is not enlisted in any transaction, so this insert is not tied to a
            // receipt-save transaction.
            SqlCommand command = new SqlCommand("sp_posInsertRacunZaglavljeProfitApp", connection);
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 60;

            return InsertRacunZaglavljeProfitApp(command, cashBacks, lastBill.GuidReceipt,
                                                 transactionIdReference, profitAppPaysCancel);
        }


        /// <summary>
        /// Stores a rounding-difference financial transaction for the draft's header row
        /// (draft.Ptr), using the transaction code configured in the static items.
        /// </summary>
        public Errors SetDraftItemRoundDifference(SqlCommand command, Draft draft, DateTime created, decimal value)
        {
            int finTnsification = 0;
            try
            {
                // If the static item cannot be read, the code stays 0 and the insert still runs.
                finTnsification = User.Point.StaticItems.GetInteger(StaticItemType.TransactionRoundTotalOnCloseReceipt);
            }
            catch { }

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting DnevniRacunFinTransakcijaZaokruzenje sifra {0}, IznosPlacanja {1} for draft {2}", finTnsification, value, draft.Ptr);
            }

            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunFinTransakcijaZaokruzenje";
            command.Parameters.Add("@sifra_FinansijskaTransakcija", SqlDbType.Int).Value = finTnsification;
            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = draft.Ptr;
            // The stored amount is the negated difference. For example, a difference of 0.02 is
            // saved as -0.02.
            command.Parameters.Add("@IznosPlacanja", SqlDbType.Decimal).Value = -value;
            command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue; ;
            command.ExecuteNonQuery();
            long returnValue = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            
            return null;
        }

        /// <summary>
        /// Compares the rounded receipt total with the rounded sum of item prices times counts, and
        /// stores any gap as a rounding transaction. The feature is off when the configured
        /// transaction code is 0.
        /// </summary>
        private void DraftItemRoundDifference(SqlCommand command, Draft draft)
        {
            // This lookup sits outside the try below, so a failure here propagates to Draft and
            // aborts the receipt save.
            if (User.Point.StaticItems.GetInteger(StaticItemType.TransactionRoundTotalOnCloseReceipt) == 0)
            {
                return;
            }

            decimal sum = 0.0M;
            
            try
            {
                foreach (DraftItem item in draft.Items)
                {
                    // Items with tester redemption values use the tester price in place of the
                    // fiscal price.
                    if(item.RedemptionValuesTester != null)
                    {
                        sum +=  item.RedemptionValuesTester.RedemptionPriceTester * item.Count;
                    }
                    else
                    {
                        sum += item.Fiscal.Price * item.Count;
                    }
                }

                // Both sides are rounded to the configured number of decimals, away from zero at
                // the midpoint. For example, with 2 decimals, a total of 10.005 becomes 10.01 and
                // a sum of 9.994 becomes 9.99, giving a difference of 0.02.
                decimal diferent =  Decimal.Round(draft.Items.Total,RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) - 
                                        Decimal.Round(sum, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);

                // No row is written when the rounded values match.
                if( diferent != 0.0M)
                {
                    SetDraftItemRoundDifference(command, draft, DateTime.Now, diferent);
                }
            }
            catch(Exception ex)
            {
                if(Logger.Log.IsErrorEnabled)
                {
                    Logger.Log.ErrorFormat("Exception while executing procedure (OnDraftItemRoundDifference)... {0}, for idreceiptheader {1}", ex.Message, draft.Ptr);
                }
            }

        }

        /// <summary>
        /// Saves a training receipt, covering the header, items and payments, in one transaction.
        /// It returns null on commit. Any failure leads to rollback, Stop and error 83 with false.
        /// </summary>
        private Errors DraftTraining(Draft draft)
        {
            try
            {
                if (this.connection == null)
                {
                    this.connection = new SqlConnection(this.connectionString);
                }
                if (this.connection.State != ConnectionState.Open)
                {
                    this.connection.Open();
                }
                // All training inserts share this transaction and command, so either all of them
                // are committed or none are.
                SqlTransaction transaction = this.connection.BeginTransaction();
                SqlCommand command = new SqlCommand("", this.connection, transaction);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                try
                {
                    int index;
                    // The same timestamp is used for the header's closing time, every payment row
                    // and draft.DateTimeReceiptFinalize.
                    DateTime created = DateTime.Now;
                    draft.DateTimeReceiptFinalize = created;

                    // The header insert must run first: it sets draft.Ptr, which the item and
                    // payment inserts use as their header key.
                    DraftTraining(command, draft, created);
                    
                    // Each item overload throws on a non-positive return value, which jumps to the
                    // rollback below.
                    for (index = 0; index < draft.Items.Count; index++)
                    {
                        DraftTraining(command, draft, index);
                    }
                    if ((draft.Payments != null) && (draft.Payments.Count > 0))
                    {
                        for (index = 0; index < draft.Payments.Count; index++)
                        {
                            DraftTraining(command, draft, created, index);
                        }

                        // A negative difference means the payments exceed the items. For example,
                        // items 95.00 and payments 100.00 give -5.00, which is passed on to be
                        // recorded.
                        decimal cdif = draft.Items.Total - draft.Payments.Total;
                        if (cdif < 0)
                        {
                            DraftTraining(command, draft, created, cdif);
                        }

                    }
                    transaction.Commit();
                    // Stop runs after both commit and failure, so the host is stopped whichever
                    // way the method ends.
                    this.Stop();
                    return null;
                }
                catch (Exception x)
                {
                    Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft() training", x);
                }

                // Rollback errors are swallowed; the method reports error 83 either way.
                try
                {
                    transaction.Rollback();
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft() training", ex);
            }

            this.Stop();
            return new Errors(83, false);
        }

        // Methods
        public Errors Draft(Draft draft, bool carder, bool training, ProfitAppOnBacksHelper profitAppOnBacksHelper)
        {
            // Training receipts take a separate path with their own tables and never reach the
            // carder, ProfitApp or receipt counter logic below.
            if (training)
            {
                return DraftTraining(draft);
            }

            // needsStop becomes true once a transaction exists. It is cleared when commit, the
            // carder rollback or the catch-path rollback finishes, and the final Errors(83,
            // needsStop) reports it.
            bool needsStop = false;
            Errors errors = null;

            try
            {
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                // Every insert below shares this transaction through one command, so any exception
                // up to the commit undoes the whole receipt.
                SqlTransaction transaction = connection.BeginTransaction();
                SqlCommand command = new SqlCommand("", connection, transaction);

                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                needsStop = true;

                try
                {

                    DateTime created = DateTime.Now;
                    draft.DateTimeReceiptFinalize = created;

                    // The header row is written first; every later insert is keyed on draft.Ptr or
                    // draft.GuidHeaderReceipt.
                    Draft(command, draft, created);

                    //Added for cancelBacks with ProfitApp
                    if (profitAppOnBacksHelper != null)
                    {
                        // This block handles a ProfitApp cancel that came with a returned-goods
                        // receipt, using the result the helper already holds.
                        ProfitAppCancelResponceError helper = profitAppOnBacksHelper.GetProfitAppCancelResponceError();

                        // An error with a known status aborts the save. The status is kept in
                        // errors.Ptr so the caller can tell the ProfitApp failure apart from error
                        // 83. An error with UNDEFINED status skips both branches and the save
                        // continues.
                        if (helper.Error != null && helper.StatusType != ProfitAppStatusType.UNDEFINED)
                        {
                            errors = helper.Error;

                            errors.Ptr = helper.StatusType == ProfitAppStatusType.PARTIALLY_PAID || helper.StatusType == ProfitAppStatusType.EXPIRED ? -36 : -35; // Set status flag >> -35 or -36
                            throw new Exception(helper.Error.Message);
                        }

                        // On success, the cancel is stored with the original transaction id as the
                        // reference and the paid amount, which InsertRacunZaglavljeProfitApp
                        // stores negated.
                        if (helper.Error == null)
                        {
                            ProfitAppTransactionResponse transactionResponce = helper.Responce;

                            if (transactionResponce != null)
                            {
                                PaymentsCashBack cashBacks = profitAppOnBacksHelper.GetPaymentsCashBack(transactionResponce, helper);

                                errors = InsertRacunZaglavljeProfitApp(command, cashBacks,
                                                                              draft.GuidHeaderReceipt,
                                                                              helper.RequestParameters.Transaction_id,
                                                                              helper.RequestParameters.Payment_Amount.Convert2Decimal());
                                if (errors != null)
                                {
                                    throw new Exception(errors.Message);
                                }
                            }
                        }
                    }

                    // These four inserts run before the items, in this fixed order, on the same
                    // command and transaction.
                    InsertDraftAdditionalData(command, draft);
                    InsertDraftPointItems(command, draft);
                    InsertIssuedLoyaltyVouchers(command, draft);
                    InsertBillBarcodes(command, draft);

                    //Added for cancelBacks with ProfitApp
                    for (int index = 0; index < draft.Items.Count; index++)
                    {
                        // A new helper is built for each item, wrapping the ProfitApp cancel
                        // helper and the draft payments, and is passed into the item insert.
                        IDraftItemInsertHelper draftItemInsertHelper = new DraftItemInsertHelper(new DraftItemInsertProfitApp(profitAppOnBacksHelper, draft.Payments));
                        Draft(command, draft, index, draftItemInsertHelper);
                    }

                    // Payment rows, the change difference and the draft's own ProfitApp data are
                    // stored only when the draft has at least one payment.
                    if ((draft.Payments != null) && (draft.Payments.Count > 0))
                    {
                        for (int index = 0; index < draft.Payments.Count; index++)
                        {
                            Draft(command, draft, created, index);
                        }

                        // A negative difference, where payments exceed the items, is recorded; a
                        // zero or positive difference writes nothing extra.
                        decimal cdif = draft.Items.Total - draft.Payments.Total;
                        if (cdif < 0)
                        {
                            Draft(command, draft, created, cdif);
                        }

                        //Added for cancelBacks with ProfitApp
                        Errors profitAppErrors = sp_posInsertRacunZaglavljeProfitApp(command, draft);
                        // A ProfitApp insert failure becomes an exception, so the whole receipt is
                        // rolled back.
                        if (profitAppErrors != null)
                        {
                            throw new Exception(profitAppErrors.Message);
                        }
                    }

                    // Loyalty data is written as a total row, then one row per payment method and
                    // one per trade item, all tied to the sector's loyalty card.
                    if (draft.Loyalty.IsActive)
                    {
                        InsertDraftLoyaltyTotal(command, draft, user.Point.Sector.LoyaltyCard);

                        foreach (PaymentMethodLoyaltyInfo info in draft.Loyalty.PaymentMethods)
                        {
                            InsertDraftLoyaltyPaymentMethod(command, draft, info, user.Point.Sector.LoyaltyCard);
                        }

                        foreach (TradeItemLoyaltyInfo tradeItemInfo in draft.Loyalty.TradeItems)
                        {
                            InsertDraftLoyaltyTradeItem(command, draft, tradeItemInfo);
                        }
                    }

                    DraftItemGiftCard(command, draft);

                    //Added for return backs
                    sp_posInsertRacunZaglavljePovratVeza(command, draft);

                    // The header data record is inserted once as set on the draft. For a free-gift
                    // receipt, a second insert follows with the free-gift flag value "2".
                    InsertRacunZaglavljePodatak(command, draft);
                    if (draft.GiftFree)
                    {
                        draft.RacunZaglavljePodatak = new RacunZaglavljePodatak(draft.Ptr, InsertRacunZaglavljePodatakType.FreeGiftFlag, "2");
                        InsertRacunZaglavljePodatak(command, draft);
                    }

                    // Runs last before the commit decision, so its rounding check sees the final
                    // item list.
                    DraftItemRoundDifference(command, draft);
                    // With a carder, the receipt is committed only if Confirm succeeds. Without a
                    // carder it is always committed once all the inserts above succeed.
                    if ((carder && this.Carder.Confirm()) || (!carder))
                    {
                        transaction.Commit();
                        // The receipt counter advances only after a successful commit.
                        User.Point.Receipt += 1L;

                        needsStop = false;
                        Stop();

                        return null;
                    }
                    else
                    {
                        transaction.Rollback();
                        needsStop = false;
                        Stop();

                        // A declined carder confirmation rolls back. If ProfitApp had set an
                        // error, that error is returned; otherwise error 174 is returned.
                        return errors ?? new Errors(174, false);
                    }
                }
                catch (Exception exception)
                {
                    Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", exception);
                }

                // Reached only after an exception inside the transaction block. needsStop is
                // cleared only if the rollback itself succeeds.
                try
                {
                    transaction.Rollback();
                    needsStop = false;
                }
                catch { }
            }
            catch (Exception exception)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", exception);
            }
            // The carder is cancelled on every failure path that reaches here, but not when the
            // confirmation was declined above.
            if (carder)
            {
                this.Carder.Cancel();
            }
            this.Stop();
            // A ProfitApp cancel error with a status flag is returned as is. Error 83 covers every
            // other failure. needsStop is still true when a transaction was opened
            // but its rollback did not complete.
            if (errors != null && (errors.Ptr == -35 || errors.Ptr == -36))
            {
                return errors;
            }
            return new Errors(83, needsStop);
        }

        /// <summary>
        /// Inserts one training item row at the given zero-based index. It throws when the
        /// procedure returns a non-positive value, which makes DraftTraining roll back.
        /// </summary>
        private void DraftTraining(SqlCommand command, Draft draft, int item)
        {
            DraftItem draftItem = draft.Items[item];
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting DnevniRacunStavkaObuka fk_Artikal = {0}, Kolicina = {1} for draft fk_DnevniRacunZaglavlje = {2}.", new object[] { draftItem.Ptr, draftItem.Count, draft.Ptr });
            }
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunStavkaObuka";

            decimal off = 0.0M;
            try
            {
                // Recomputes the discount percent from the sale price and the undiscounted price.
                // For example, price 80 against 100 gives 100 - 8000/100 = 20.00. A zero base
                // price throws, and the result falls back to 0.
                off = decimal.Round(100 - (100 * draftItem.Fiscal.Price / (draftItem.ForcedDiscountApplied ? draftItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust : draftItem.OriginalPrice)), 2);
            }
            catch
            {
                off = 0.0M;
            }
            // The stored discount is replaced only when the recomputed one is positive and differs
            // by more than 0.03. For example, an Off of 19.98 against 20.00 is kept, while 15 is
            // replaced by 20.
            if (off > 0 && off != draftItem.Off && Math.Abs(off - draftItem.Off) > 0.03M)
            {
                draftItem.Off = off;
            }

            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = draft.Ptr;
            command.Parameters.Add("@fk_Artikal", SqlDbType.Int).Value = draftItem.Ptr;
            command.Parameters.Add("@Fk_KasirStorno", SqlDbType.BigInt).Value = draftItem.User;
            command.Parameters.Add("@Fk_EanArtikla", SqlDbType.BigInt).Value = draftItem.Ean;
            command.Parameters.Add("@PLU", SqlDbType.Int).Value = draftItem.Fiscal.Ptr;
            command.Parameters.Add("@Kolicina", SqlDbType.Decimal).Value = draftItem.Count;
            // With a forced discount, the price and percent come from the forced-receipt
            // parameters; otherwise they come from OriginalPrice and Off.
            command.Parameters.Add("@CenaBezPopusta", SqlDbType.Decimal).Value = draftItem.ForcedDiscountApplied ? draftItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust : draftItem.OriginalPrice;
            command.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal).Value = draftItem.ForcedDiscountApplied ? draftItem.ForcedReceiptParameters.ProcenatForsiranogPopusta : draftItem.Off;
            command.Parameters.Add("@ProdajnaCena", SqlDbType.Decimal).Value = draftItem.Fiscal.Price;
            command.Parameters.Add("@Fk_PoreskaStopaDatum", SqlDbType.Int).Value = draftItem.Tariff;
            // Bit 0 of the item flags sets this boolean column.
            command.Parameters.Add("@DaLiKaucija", SqlDbType.Bit).Value = (draftItem.Flags & 1L) == 1L;

            // A positive User, the cashier who cancelled the item, switches the entry time to
            // DateUser.
            command.Parameters.Add("@VremeUnosa", SqlDbType.DateTime).Value = draftItem.User > 0 ? draftItem.DateUser : draftItem.Date;

            command.Parameters.Add("@RedniBrojStavke", SqlDbType.Int).Value = (short)(item + 1);
            // The discount origin is the forced model when a forced discount applies. Otherwise it
            // is 5 for a discount with no recorded origin (Off > 0 and OriginOff 0), and OriginOff
            // in every other case.
            command.Parameters.Add("@PorekloPopusta", SqlDbType.Int).Value = draftItem.ForcedDiscountApplied ? draftItem.ForcedReceiptParameters.AcModel : (draftItem.Off > 0 && draftItem.OriginOff == 0) ? 5 : draftItem.OriginOff;

            command.Parameters.Add("@DaLiKontrolnaTezina", SqlDbType.Bit).Value = draftItem.IsCheckoutCount;
            command.Parameters.Add("@KolicinaNeprihvacena", SqlDbType.Decimal).Value = draftItem.CountNotAccepted;
            // A missing clerk, or one whose Ptr is not positive, is sent as database NULL.
            command.Parameters.Add("@Fk_KasirProdavac", SqlDbType.Int).Value = draftItem.Clerk != null && draftItem.Clerk.Ptr > 0
                                                                              ? (object)draftItem.Clerk.Ptr : Convert.DBNull;

            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();
            long returnValue = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (returnValue > 0L)
            {
                return;
            }
            throw new Exception();
        }

        /// <summary>
        /// Inserts the training header. It stores the new header id in draft.Ptr and its GUID in
        /// draft.GuidHeaderReceipt, or throws when the returned id is not positive.
        /// </summary>
        private void DraftTraining(SqlCommand command, Draft draft, DateTime created)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting Dnevni racun zaglavlje, BrojRacuna = {0}.", this.User.Point.Receipt);
            }

            // Parameters are not cleared because this runs first on a newly created command.
            command.CommandText = "sp_posInsertDnevniRacunZaglavljeObuka";
            command.Parameters.Add("@Fk_PrijavaRada", SqlDbType.BigInt).Value = User.Session.Ptr;
            // The opening time is the earlier of the draft's creation time and the first item's
            // date.
            command.Parameters.Add("@DatumOtvaranjaRacuna", SqlDbType.DateTime).Value = draft.DateTimeReceiptCreated < draft.Items[0].Date ? draft.DateTimeReceiptCreated : draft.Items[0].Date;
            command.Parameters.Add("@DatumZatvaranjaRacuna", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("@IznosRacuna", SqlDbType.Decimal).Value = draft.Items.Total;
            // The header GUID comes back through this output parameter.
            command.Parameters.Add("@Pk_GUID_Header", SqlDbType.UniqueIdentifier).Direction = ParameterDirection.Output;

            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            Guid guid = Guid.Empty;

            // If the output is not a Guid, for example DBNull, the draft gets Guid.Empty.
            try { guid = (Guid)command.Parameters["@Pk_GUID_Header"].Value; }
            catch { guid = Guid.Empty; }


            // Here a positive return value is the new header id and means success, unlike the
            // ProfitApp and return-link procedures.
            long ptr = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (ptr > 0L)
            {
                draft.Ptr = ptr;
                draft.GuidHeaderReceipt = guid;
                return;
            }
            throw new Exception();
        }

        /// <summary>
        /// Inserts one training payment row under the header id ptr and returns the procedure's
        /// return value; a positive value means success.
        /// </summary>
        private long InsertDnevniRacunFinTransakcijaTraining(SqlCommand command, Payment payment, DateTime created, long ptr)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting DnevniRacunFinTransakcija obuka sifra {0}, IznosPlacanja {1} for draft {2}", payment.Id, payment.Total, ptr);
            }
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunFinTransakcijaObuka";
            command.Parameters.Add("@sifra_FinansijskaTransakcija", SqlDbType.Int).Value = payment.Id;
            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = ptr;
            command.Parameters.Add("@IznosPlacanja", SqlDbType.Decimal).Value = payment.Total;
            command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();
            return long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
        }

        /// <summary>
        /// Inserts the payment at the given index and throws on a non-positive result, which rolls
        /// back the whole training receipt.
        /// </summary>
        private void DraftTraining(SqlCommand command, Draft draft, DateTime created, int paidIndex)
        {
            Payment payment = draft.Payments[paidIndex];
            long ptr = InsertDnevniRacunFinTransakcijaTraining(command, payment, created, draft.Ptr);
            if (ptr <= 0L)
            {
                throw new Exception();
            }
        }
    }
}
