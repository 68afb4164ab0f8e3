using Albeno.Pos.ApiComponent;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Forms;
using ProfitAppAPIv2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Albeno.Pos.Hosts
{
    // Host's refund (Back), apart from Host.cs: it cancels the ProfitApp cash-back (ProfitAppOnBacksHelper,
    // ProfitAppCommandCancel) and runs the StartLife refund (BackOnApiManager), so it joins the build with them.
    partial class Host
    {
        /// <summary>
        /// Writes a whole refund receipt in one transaction: the header, then the items, then the
        /// payments, then loyalty-app cancellation and other API calls, then the rounding
        /// difference. Any exception rolls everything back and returns an error, with Errors(83)
        /// when no more specific one was set.
        /// </summary>
        public Errors Back(BackCollection backs, DateTime created, BacksOnInsertApiItemCollection insertHelper)
        {
            Errors error = null;
            try
            {
                if (connection == null)
                {
                    connection = new SqlConnection(this.connectionString);
                }
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                // Every step below shares this one command and transaction. Each step after the
                // header clears the parameters itself.
                SqlTransaction transaction = connection.BeginTransaction();
                SqlCommand command = new SqlCommand("", connection, transaction);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;

                try
                {
                    // The header must go first. It sets backs.Ptr and backs.GuidReceiptBacksNew,
                    // and the item, payment and rounding rows all reference them. The header
                    // overload does not clear parameters, so it relies on receiving the fresh
                    // command.
                    this.Back(command, backs, created);
                    for (int i = 0; i < backs.Count; i++)
                    {
                        // Items are numbered from their index, so their order in the collection
                        // becomes their line order on the receipt.
                        this.Back(command, backs, created, i);
                    }
                    // Explicit document payments are written as they are, and the loyalty-app
                    // split below is skipped.
                    if (backs.BacksDocumentPayments != null)
                    {
                        foreach (var payment in backs.BacksDocumentPayments)
                        {
                            this.Back(command, payment.Payment, created, backs.Ptr);
                        }
                    }
                    else
                    {
                        //splitovati placanje u slucaju profit appa
                        //ako je originalan racun iznosa 10.000 a samo 8.000 dinara placeno na profit appu njemu odgovara placanje ispod
                        //racun profit app iznos 8.000 
                        if (backs.ProfitAppOnBacks.AppRequestType == ProfitAppRequestType.Payment
                                && backs.ProfitAppOnBacks.ProfitAppAmount > 0)
                        {

                            // The loyalty-app share is capped at the refund total. Example: the
                            // original was 10,000 with 8,000 paid in the app. Refunding all 10,000
                            // gives 8,000 to the app and 2,000 to the other payment. Refunding
                            // 5,000 gives 5,000 to the app and 0 to the other payment, so no
                            // second row is written.
                            decimal profitAppPayment =
                                    backs.ProfitAppOnBacks.ProfitAppAmount > backs.Total ? backs.Total : backs.ProfitAppOnBacks.ProfitAppAmount;//za slucaj da su unete stavke veceg iznosa od placenog na APP
                            decimal otherPayment = backs.Total - profitAppPayment;//placanja druga osim na profit appu


                            if (profitAppPayment > 0)
                            {
                                // The app share uses the sector's ProfitAppBacks payment type. The
                                // Back(Payment) overload negates the amount, so a positive value
                                // is passed here.
                                Payment pm = new Payment(
                                        user.Point.Sector.ProfitAppBacks.Id,
                                        profitAppPayment,
                                        user.Point.Sector.ProfitAppBacks.Fiscal);

                                this.Back(command, pm, created, backs.Ptr);
                            }

                            if (otherPayment > 0)
                            {
                                // This overload writes the amount as given, so it is negated here
                                // to store a refund as a negative payment.
                                this.Back(command, backs, created, -otherPayment);
                            }
                        }
                        else
                        {
                                // With no app payment, the whole refund goes to the single refund
                                // payment type as a negative amount.
                                this.Back(command, backs, created, -backs.Total);
                        }
                        
                    }
                    //POVRAT U APP
                    if (insertHelper.GetBoolean(BacksOnInsertApiType.ProfitApp))//ukljucen
                    {
                        // This only runs when the app integration is switched on and the original
                        // receipt had some app request type.
                        if (backs.ProfitAppOnBacks.AppRequestType != ProfitAppRequestType.None)
                        {
                            var helper = new ProfitAppOnBacksHelper(backs, this);
                            decimal pmAmount = helper.PaymentAmount;
                            
                            ProfitAppCancelResponceError cancelError = helper.GetProfitAppCancelResponceError();
                            // A cancel error with a real status aborts the whole refund. Technical
                            // and transaction errors are reported as -36, and all others as -35.
                            // The throw leads to the rollback below.
                            if (cancelError.Error != null && cancelError.StatusType != ProfitAppStatusType.None)
                            {
                                error = cancelError.Error;
                                error.Ptr = cancelError.StatusType == ProfitAppStatusType.TechnikalError 
                                        || cancelError.StatusType == ProfitAppStatusType.TransactionError
                                        ? -36 : -35;
                                throw new Exception(cancelError.Error.Message);
                            }

                            // On success, the cashback payments are kept on backs for printing,
                            // and a separate app header row is written inside the same
                            // transaction.
                            if (cancelError.Error == null) //uspesno
                            {
                                ProfitAppTransactionResponse responce = cancelError.Responce;
                                if (responce != null)
                                {
                                    var paymentCashBack = helper.GetPaymentsCashBack(responce, cancelError);
                                    backs.PaymentsCashBack = paymentCashBack;//potrebno za stampu poslovnog dogadjaja

                                    InsertRacunZaglavljeProfitApp(command, paymentCashBack, backs.GuidReceiptBacksNew, 
                                            backs.ProfitAppOnBacks.TransactionId, pmAmount);
                                }
                            }
                        }                        
                    }
                    // Remaining external APIs run after the app step. Any error they report is
                    // given Ptr -36 and rolls back the refund.
                    IBackOnApiManage backOnApiManage = BackOnApiManager.Create(insertHelper, command, this, backs);
                    Errors backsErrors = backOnApiManage.ExecuteErrors();
                    if (backsErrors != null)
                    {
                        error = backsErrors;
                        error.Ptr = -36;
                        throw new Exception(backsErrors.Message);
                    }

                    // This must run after the items and payments are written, because it uses
                    // backs.Ptr. Its own failures are logged and swallowed, so they never roll
                    // back the refund.
                    BackRoundDifference(command, backs);//round difference payment

                    transaction.Commit();

                    // The local receipt counter advances only after a successful commit. A
                    // rolled-back refund reuses the same number.
                    this.User.Point.Receipt += 1;

                    Stop();
                    return null;

                }
                catch (Exception ex)
                {
                    Logger.Log.Error("Albeno.Pos.Hosts.Host.Back(BackCollection backs)", ex);
                }
                try
                {
                    // Rollback errors are ignored so that the original error is still returned.
                    transaction.Rollback();
                }
                catch
                {

                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.Back(BackCollection backs)", ex);
            }
            Stop();
            // When no step set a specific error, the generic Errors(83) is returned.
            return error ?? new Errors(83);
        }

    }
}
