/*
 * Writes refunds ("backs") of earlier receipts to the local SQL Server database through stored
 * procedures, and looks up the original receipt items, sector configuration and promo coupons the
 * same way. Host keeps the POS session objects (user, server, devices, scales) and one lazily
 * created SqlConnection that every database method opens on demand and passes to Stop() when it
 * finishes. A refund takes two calls. Back(backs, point, receipt, model) first fills the
 * BackCollection with the original items, from the remote server when one is set and otherwise
 * from the local database. Back(backs, created, insertHelper) then writes the negative header,
 * items, payments, app cancellation and rounding line in one transaction, and the private Back
 * overloads share one SqlCommand that depends on the header insert setting backs.Ptr first.
 */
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
    internal partial class Host
    {
        /// <summary>
        /// Anchored pattern: the whole string must be exactly 19 digits with the first digit 8. For
        /// example, "8" followed by 18 digits matches, while 18 or 20 digits in total, or a leading
        /// 7, do not.
        /// </summary>
        public const string RegularExpressionAlmostExpiredDiscount = "^8[0-9]{18}$";
        
        private Carder carder;
        /// <summary>
        /// Starts at -1, and in this file it only changes through the Kbshut setter.
        /// </summary>
        private int kbshut = -1;
        private Kpos2.Host kpos2;
        private ExternalServiceFlagUtil externalServiceFlag = new ExternalServiceFlagUtil();
        private IBacks2PayConfiguration backs2PayConfiguration = new Backs2PayConfigurationDefault();
        /// <summary>
        /// Built with roundTotalOnPayment false. SetHostDraftItemsHelper swaps in a new instance
        /// rather than changing this one, so code still holding the old reference keeps the old
        /// rounding setting.
        /// </summary>
        private IHostDraftItemsHelper hostDraftItemsHelper = new HostDraftItemsHelper(false);
        private readonly IManualBillDiscountPerformer manualBillDiscountPerformer;
        private readonly IDiscountReporter discountReporter;
        private readonly IDiscountPointItemsExtension pointItemsExtension;
        private readonly IPosConfiguration posConfiguration;
        private readonly IGetCountDiscountPerformer getCountDiscountPerformer;
        private Albeno.Pos.ProfitApp.HostConfigurationCollection hostConfigurationCollection;
        /// <summary>
        /// Injected in the constructor and never reassigned, like the other readonly performer and
        /// reporter fields.
        /// </summary>
        private readonly IGetBufferDiscountPerformer getStringBufferPerformer;
        private Scales scales = new Scales();
        private IServer server;
        private Spos spos;
        private User user;
        private Wpos wpos;
        /// <summary>
        /// The initializer only holds until the constructor body runs. There it is replaced with
        /// posConfiguration.LocalDatabaseConnectionString, and because the field is readonly, that
        /// configured value is the one every database method here uses.
        /// </summary>
        private readonly string connectionString = "data source=(local);initial catalog=hubie_pos;user id=posnet;password=<password>";
        /// <summary>
        /// Whichever database method runs first creates it, and later calls reuse it. Each method
        /// reopens it when its State is not Open, so the methods do not depend on being called in a
        /// particular order.
        /// </summary>
        private SqlConnection connection;
        private Discounts.ILoyaltySeriesComparator loyaltyComparator;
        private StaticItemsCollection staticItems;
        private CompanyData _company;
        /// <summary>
        /// Static, so the value is shared by every Host instance in the process, not per host.
        /// </summary>
        public static bool AllowDiscountModifiersEqualPrice = false;
        private bool gratis;
        /// <summary>
        /// Created empty in the constructor, so the DepositPaymentGift property never returns null
        /// unless the list is replaced elsewhere.
        /// </summary>
        private IList<DepositPaymentGift> depositPaymentGifts;
        /// <summary>
        /// Static and shared across all Host instances; nothing in this file reads or writes it.
        /// </summary>
        public static bool UserOnBreak = false;




        public Albeno.Pos.Configuration.IPrinterConfiguration PrinterConfiguration
        {
            // Reads through to posConfiguration on each access, so the caller gets whatever the
            // configuration object currently holds.
            get { return posConfiguration.Printer; }
        }

        public IServerConfiguration PosConfigurationServer
        {
            get { return posConfiguration.Server; }
        }

        /// <summary>
        /// Replaces the helper with one built for the given rounding mode; the field default uses
        /// false until this is called.
        /// </summary>
        public void SetHostDraftItemsHelper(bool roundTotalOnPayment)
        {
            hostDraftItemsHelper = new HostDraftItemsHelper( roundTotalOnPayment );
        }
        
        public IHostDraftItemsHelper HostDraftItemsHelper
        {
            get { return hostDraftItemsHelper; }
        }

        public ExternalServiceFlagUtil ExternalServiceFlag
        {
            get { return externalServiceFlag; }
        }

        public IBacks2PayConfiguration Backs2PayConfiguration
        {
            get { return backs2PayConfiguration; }
        }
        

        public ProfitApp.HostConfigurationCollection ConfigurationCollection
        {
            get { return hostConfigurationCollection; }
        }

        public bool Gratis
        {
            get { return gratis; }
        }
        public CompanyData GetCompany
        {
            get { return _company; }
        }

        public Carder Carder
        {
            get { return carder; }
            set { carder = value; }
        }

        public int Kbshut
        {
            get { return kbshut; }
            set { kbshut = value; }
        }

        public Kpos2.Host Kpos2
        {
            get { return kpos2; }
            set { kpos2 = value; }
        }

        /// <summary>
        /// PosNumber is sent to every local procedure as the register number. Back(backs, point,
        /// receipt, model) also compares it with the requested point to decide whether the local
        /// database can answer.
        /// </summary>
        public int PosNumber
        {
            get { return posConfiguration.PosNumber; }
        }

        public bool Reprint
        {
            get { return posConfiguration.ReprintDisplay; }
        }

        public bool SecondaryDisplay
        {
            get { return posConfiguration.SecondaryDisplay; }
        }

        public Scales Scales
        {
            get { return scales; }
            set { scales = value; }
        }

        public IServer Server
        {
            get { return server; }
            set { server = value; }
        }

        public Spos Spos
        {
            get { return spos; }
            set { spos = value; }
        }

        public User User
        {
            get { return user; }
            set { user = value; }
        }

        public Wpos Wpos
        {
            get { return wpos; }
            set { wpos = value; }
        }

        public string ConnectionString
        {
            get { return connectionString; }
        }

        public StaticItemsCollection StaticItems
        {
            get { return staticItems; }
        }
        public IList<DepositPaymentGift> DepositPaymentGift
        {
            get { return depositPaymentGifts; }
        }

        /// <summary>
        /// posConfiguration must be non-null, because the body reads its
        /// LocalDatabaseConnectionString right away. The other collaborators are only stored.
        /// </summary>
        public Host(
            IPosConfiguration posConfiguration, 
            IManualBillDiscountPerformer manualBillDiscountPerformer, 
            IDiscountReporter discountReporter,
            IDiscountPointItemsExtension pointItemsExtension,
            IGetCountDiscountPerformer getCountDiscountPerformer,
            IGetBufferDiscountPerformer getStringBufferPerformer)
        {
            this.posConfiguration = posConfiguration;
            this.manualBillDiscountPerformer = manualBillDiscountPerformer;
            this.discountReporter = discountReporter;
            this.pointItemsExtension = pointItemsExtension;
            this.getCountDiscountPerformer = getCountDiscountPerformer;
            this.getStringBufferPerformer = getStringBufferPerformer;
            // Each Host starts with its own empty configuration collection, static items and
            // deposit gift list.
            hostConfigurationCollection = new Albeno.Pos.ProfitApp.HostConfigurationCollection();
            connectionString = posConfiguration.LocalDatabaseConnectionString;
            this.staticItems = new StaticItemsCollection();
            depositPaymentGifts = new List<DepositPaymentGift>();
        }

        /// <summary>
        /// Inserts a loyalty card and promo coupon pair for the current user's sector and this
        /// register through sp_posInsertKarticaPromoKupon. User, User.Point and Point.Sector must
        /// already be set. A RETURN_VALUE above 0 counts as success; 0 or below calls Stop() and
        /// then throws a bare Exception, so the caller learns only that it failed.
        /// </summary>
        public void InsertPromoCoupon(string loyaltyCard, string promoCoupon)
        {
            if (connection == null)
            {
                connection = new SqlConnection(this.connectionString);
            }
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            // The command runs without a transaction, unlike the refund path, so nothing here is
            // rolled back by this code.
            SqlCommand command = connection.CreateCommand();
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = "sp_posInsertKarticaPromoKupon";
            command.Parameters.Add("@Fk_Orgjed", SqlDbType.Int).Value = this.User.Point.Sector.Ptr;
            command.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = this.PosNumber;
            command.Parameters.Add("@BrojKartice", SqlDbType.VarChar, 30).Value = loyaltyCard;
            command.Parameters.Add("@BrojSaKupona", SqlDbType.VarChar, 30).Value = promoCoupon;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            // The return value is parsed through its string form, so it works whatever numeric
            // type the boxed value has.
            Int64 result = Int64.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (result > 0)
            {
                Stop();
            }
            else
            {
                Stop();
                throw new Exception();
            }
        }
        /// <summary>
        /// Writes one refund as a negative receipt inside a single transaction and returns null on
        /// success. On failure the transaction is rolled back and the result is one of three
        /// values: the Errors set by the app cancellation step (-35 or -36), the one from the API
        /// manager (-36), or new Errors(83) when nothing specific was recorded. backs must already
        /// be filled by the lookup, so that items, Total and ProfitAppOnBacks are populated.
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

                // Every insert below shares this transaction and one command object. A failure in
                // any step therefore undoes the header, items and payments together.
                SqlTransaction transaction = connection.BeginTransaction();
                SqlCommand command = new SqlCommand("", connection, transaction);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;

                try
                {
                    // The header must go first. It sets backs.Ptr and backs.GuidReceiptBacksNew,
                    // which the item, payment, app and rounding inserts all read.
                    this.Back(command, backs, created);
                    // Items are passed by zero-based index; the item overload stores index + 1 as
                    // the line number.
                    for (int i = 0; i < backs.Count; i++)
                    {
                        this.Back(command, backs, created, i);
                    }
                    // When explicit document payments are present, each one is recorded against
                    // backs.Ptr, and the Payment overload negates its amount. Otherwise the
                    // payment lines are derived from Total below.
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

                            // Caps the app share at the refund total. For example, Total 10000
                            // with an app amount of 8000 gives 8000 to the app and 2000 to other
                            // payments. With an app amount of 12000 the share is capped at 10000,
                            // and the other share is 0.
                            decimal profitAppPayment =
                                    backs.ProfitAppOnBacks.ProfitAppAmount > backs.Total ? backs.Total : backs.ProfitAppOnBacks.ProfitAppAmount;//za slucaj da su unete stavke veceg iznosa od placenog na APP
                            decimal otherPayment = backs.Total - profitAppPayment;//placanja druga osim na profit appu


                            if (profitAppPayment > 0)
                            {
                                // Uses the sector's ProfitAppBacks payment code and fiscal flag.
                                // The Payment overload records it as -profitAppPayment, so 8000 is
                                // stored as -8000.
                                Payment pm = new Payment(
                                        user.Point.Sector.ProfitAppBacks.Id,
                                        profitAppPayment,
                                        user.Point.Sector.ProfitAppBacks.Fiscal);

                                this.Back(command, pm, created, backs.Ptr);
                            }

                            if (otherPayment > 0)
                            {
                                // The amount is negated here because the decimal overload stores
                                // its argument as given, while the Payment overload negates it
                                // itself. Both lines therefore end up negative, for example -2000.
                                this.Back(command, backs, created, -otherPayment);
                            }
                        }
                        else
                        {
                                // Without an app payment, the whole refund becomes one line of
                                // -Total under the refund payment code chosen inside that
                                // overload.
                                this.Back(command, backs, created, -backs.Total);
                        }
                        
                    }
                    //POVRAT U APP
                    if (insertHelper.GetBoolean(BacksOnInsertApiType.ProfitApp))//ukljucen
                    {
                        if (backs.ProfitAppOnBacks.AppRequestType != ProfitAppRequestType.None)
                        {
                            var helper = new ProfitAppOnBacksHelper(backs, this);
                            decimal pmAmount = helper.PaymentAmount;
                            
                            ProfitAppCancelResponceError cancelError = helper.GetProfitAppCancelResponceError();
                            // An error whose status is None does not abort here. Because Error is
                            // still non-null, the success branch below is skipped too, and the
                            // refund goes on without cash-back data.
                            if (cancelError.Error != null && cancelError.StatusType != ProfitAppStatusType.None)
                            {
                                error = cancelError.Error;
                                // Technical and transaction errors map to -36, and any other
                                // status maps to -35. The throw jumps to the catch, which rolls
                                // back and returns this error instead of 83.
                                error.Ptr = cancelError.StatusType == ProfitAppStatusType.TechnikalError 
                                        || cancelError.StatusType == ProfitAppStatusType.TransactionError
                                        ? -36 : -35;
                                throw new Exception(cancelError.Error.Message);
                            }

                            if (cancelError.Error == null) //uspesno
                            {
                                ProfitAppTransactionResponse responce = cancelError.Responce;
                                if (responce != null)
                                {
                                    // The cash-back payments go onto backs for later printing, and
                                    // the same payments are written to the header tables inside
                                    // this transaction together with the original transaction id
                                    // and helper.PaymentAmount.
                                    var paymentCashBack = helper.GetPaymentsCashBack(responce, cancelError);
                                    backs.PaymentsCashBack = paymentCashBack;//potrebno za stampu poslovnog dogadjaja

                                    InsertRacunZaglavljeProfitApp(command, paymentCashBack, backs.GuidReceiptBacksNew, 
                                            backs.ProfitAppOnBacks.TransactionId, pmAmount);
                                }
                            }
                        }                        
                    }
                    // The manager picks the remaining external API steps from insertHelper and
                    // runs them on the same command and transaction. Any error is returned as -36
                    // after a rollback.
                    IBackOnApiManage backOnApiManage = BackOnApiManager.Create(insertHelper, command, this, backs);
                    Errors backsErrors = backOnApiManage.ExecuteErrors();
                    if (backsErrors != null)
                    {
                        error = backsErrors;
                        error.Ptr = -36;
                        throw new Exception(backsErrors.Message);
                    }

                    // Runs after all payment lines so it can compare the final Total with the item
                    // sum. Its own failures are logged inside it and swallowed, so they never roll
                    // the refund back.
                    BackRoundDifference(command, backs);//round difference payment

                    transaction.Commit();

                    // The receipt counter moves only after a successful commit. A rolled-back
                    // refund does not use up a number, and the next header insert uses the new
                    // value as BrojRacuna.
                    this.User.Point.Receipt += 1;

                    Stop();
                    return null;

                }
                catch (Exception ex)
                {
                    // Logs the failure and falls through to the rollback. error keeps whatever
                    // value an earlier step set.
                    Logger.Log.Error("Albeno.Pos.Hosts.Host.Back(BackCollection backs)", ex);
                }
                try
                {
                    // Runs in its own try so that an exception from Rollback is ignored, and
                    // control still reaches Stop() and the error return.
                    transaction.Rollback();
                }
                catch
                {

                }
            }
            catch (Exception ex)
            {
                // Catches failures before the transaction exists, such as opening the connection
                // or BeginTransaction. error is still null there, so 83 is returned.
                Logger.Log.Error("Albeno.Pos.Hosts.Host.Back(BackCollection backs)", ex);
            }
            Stop();
            return error ?? new Errors(83);
        }
        /// <summary>
        /// Inserts the refund header with -Total as the amount and created as both the open and
        /// close time, using the current receipt number and the suggested fiscal number. It does
        /// not clear Parameters, because it is the first user of a freshly created command. A
        /// positive RETURN_VALUE becomes backs.Ptr; otherwise it throws, which aborts the
        /// transaction.
        /// </summary>
        private void Back(SqlCommand command, BackCollection backs, DateTime created)
        {
            command.CommandText = "sp_posInsertDnevniRacunZaglavlje";
            command.Parameters.Add("@Fk_PrijavaRada", SqlDbType.BigInt).Value = this.User.Session.Ptr;

            command.Parameters.Add("@BrojRacuna", SqlDbType.BigInt).Value = this.User.Point.Receipt;
            command.Parameters.Add("@BrojRacunaFiskalnog", SqlDbType.BigInt).Value = OnLineFiscalizationReceiptCounter.GetFiscalReceiptSugested(0);
            command.Parameters.Add("@DatumOtvaranjaRacuna", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("@DatumZatvaranjaRacuna", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("@IznosRacuna", SqlDbType.Decimal).Value = -backs.Total;

            // The link to the original receipt is sent only when the lookup found its GUID;
            // otherwise the parameter is omitted altogether.
            if (backs.GuidReceiptHeader != Guid.Empty)
            {
                command.Parameters.Add("@Pk_GUID_RacunGlavniZaPovratVeza", SqlDbType.UniqueIdentifier).Value = backs.GuidReceiptHeader;
            }
            
            command.Parameters.Add("@Pk_GUID_Header", SqlDbType.UniqueIdentifier).Direction = ParameterDirection.Output;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            var newGuidReceiptHeader = Guid.Empty;
            try
            {
                // If the output parameter does not hold a Guid, the cast throws and Guid.Empty is
                // used instead. The header is still accepted when the return value is positive.
                newGuidReceiptHeader = (Guid)command.Parameters["@Pk_GUID_Header"].Value;
            }
            catch
            {
                newGuidReceiptHeader = Guid.Empty;
            }
            
            Int64 result = Int64.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (result > 0)
            {
                backs.Ptr = result;
                backs.GuidReceiptBacksNew = newGuidReceiptHeader;
                return;
            }
            throw new Exception();
        }
        /// <summary>
        /// Inserts the item at itemNumber as a line of the header in backs.Ptr. Parameters are
        /// cleared first because the command still carries the previous procedure's parameters.
        /// </summary>
        private void Back(SqlCommand command, BackCollection backs, DateTime created, int itemNumber)
        {
            Back back = backs[itemNumber];

            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunStavka";
            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = backs.Ptr;
            command.Parameters.Add("@fk_Artikal", SqlDbType.Int).Value = back.Ptr;
            command.Parameters.Add("@Fk_KasirStorno", SqlDbType.BigInt).Value = 0;
            command.Parameters.Add("@Fk_EanArtikla", SqlDbType.BigInt).Value = back.Ean;
            command.Parameters.Add("@PLU", SqlDbType.Int).Value = back.Fiscal;
            // Only the quantity is negated. The prices stay positive, so the line value comes out
            // negative. For example, Count 2 at PriceOff 50 is stored as quantity -2.
            command.Parameters.Add("@Kolicina", SqlDbType.Decimal).Value = -back.Count;
            command.Parameters.Add("@CenaBezPopusta", SqlDbType.Decimal).Value = back.Price;
            command.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal).Value = back.Off;
            command.Parameters.Add("@ProdajnaCena", SqlDbType.Decimal).Value = back.PriceOff;
            command.Parameters.Add("@Fk_PoreskaStopaDatum", SqlDbType.Int).Value = back.Tariff;
            command.Parameters.Add("@DaLiKaucija", SqlDbType.Bit).Value = back.Flags;
            command.Parameters.Add("@VremeUnosa", SqlDbType.DateTime).Value = created;
            // Line numbers start at 1: index 0 is stored as 1, and index 4 as 5.
            command.Parameters.Add("@RedniBrojStavke", SqlDbType.Int).Value = (short)(itemNumber + 1);
            // Discount origin 5 is sent whenever the item carries a discount percentage above 0,
            // and 0 otherwise.
            command.Parameters.Add("@PorekloPopusta", SqlDbType.Int).Value = (back.Off > 0 ? 5 : 0);
            // A clerk id of 0 or below is sent as NULL rather than as the number.
            command.Parameters.Add("@Fk_KasirProdavac", SqlDbType.Int).Value = (back.IdClerk > 0 ? back.IdClerk : (object)DBNull.Value);

            // Adds the extra item parameters to the same command, keyed to the new header GUID.
            // The flag tells it whether the original receipt had an app request.
            RacunStavkaDodatnoBacksItem racunStavkaDodatnoItem = new RacunStavkaDodatnoBacksItem(
                command,
                back, 
                backs.ProfitAppOnBacks.AppRequestType != ProfitAppRequestType.None);

            racunStavkaDodatnoItem.SetParameters(backs.GuidReceiptBacksNew);
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            Int64 result = Int64.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (result > 0)
            {
                return;
            }
            throw new Exception();
        }
        /// <summary>
        /// Inserts one payment line for the current header with the amount stored exactly as
        /// passed, so callers pass a negative value.
        /// </summary>
        private void Back(SqlCommand command, BackCollection backs, DateTime created, decimal total)
        {
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunFinTransakcija";
            // The special refund payment code loaded by the lookup wins whenever it is positive.
            // Otherwise the collection's normal refund payment code is used.
            command.Parameters.Add("@sifra_FinansijskaTransakcija", SqlDbType.Int).Value = 
                    backs.PaymentBacksSpecial > 0 ? backs.PaymentBacksSpecial : backs.IdPaymentBacks;
            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = backs.Ptr;
            command.Parameters.Add("@IznosPlacanja", SqlDbType.Decimal).Value = total;
            command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();
            Int64 result = Int64.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (result > 0)
            {
                return;
            }
            throw new Exception();
        }

        /// <summary>
        /// Inserts a payment line for an explicit Payment. Unlike the decimal overload, it negates
        /// pays.Total itself and takes the header id as a parameter.
        /// </summary>
        private void Back(SqlCommand command, Payment pays, DateTime created, Int64 receiptId)
        {
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunFinTransakcija";
            command.Parameters.Add("@sifra_FinansijskaTransakcija", SqlDbType.Int).Value = pays.Id;
            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = receiptId;
            command.Parameters.Add("@IznosPlacanja", SqlDbType.Decimal).Value = -pays.Total;
            command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();
            Int64 result = Int64.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (result > 0)
            {
                return;
            }
            throw new Exception();
        }
        /// <summary>
        /// Adds a rounding line when the refund total and the item sum round to different values.
        /// It is skipped entirely when the rounding transaction code in the point's static items is
        /// 0.
        /// </summary>
        private void BackRoundDifference(SqlCommand command, BackCollection backs)
        {
            if (this.User.Point.StaticItems.GetInteger(StaticItemType.TransactionRoundTotalOnCloseReceipt) == 0)
            {//ako je sifra tarifne grupe za finansijsku transakciju zaokruzenja viska 0 onda se preskace unos viska taranse zaokruzivanja jer se verovatno ne radi zaokruzivanje na kasi
                return;
            }
            try
            {
                decimal totalCalculated = 0;
                foreach (var item in backs)
                {
                    totalCalculated = totalCalculated + (item.PriceOff) * item.Count;
                }
                // Both sides are rounded away from zero to the configured printer decimals before
                // comparing. With 0 decimals, Total 100 and an item sum of 99.4 give 100 - 99 = 1,
                // so -1 is inserted. A sum of 99.6 rounds to 100, the difference is 0, and nothing
                // is inserted.
                decimal roundDifference = Math.Round(backs.Total, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) - Math.Round(totalCalculated, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                if (roundDifference != 0)
                {
                    BackRoundDifference(command, backs, DateTime.Now, -roundDifference);
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are only logged, so a failed rounding insert leaves the rest of
                // the transaction to commit.
                if (Logger.Log.IsErrorEnabled)
                {
                    Logger.Log.ErrorFormat("Exception while executing procedure (OnBackRoundDifference)... {0}, for idBackReceipt {1}", ex.Message, backs.Ptr);
                }
            }
        }
        /// <summary>
        /// Writes the rounding payment through its own procedure under the rounding transaction
        /// code, with the amount stored as passed. The caller passes the negated difference.
        /// </summary>
        private void BackRoundDifference(SqlCommand command, BackCollection backs, DateTime created, decimal total)
        {
            int roundTotalTariffGroup = 0;
            try
            {
                // If reading the code throws, 0 is used and the insert still runs with that code.
                roundTotalTariffGroup = this.User.Point.StaticItems.GetInteger(StaticItemType.TransactionRoundTotalOnCloseReceipt);
            }
            catch
            {

            }
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting DnevniRacunFinTransakcijaZaokruzenje sifra {0}, IznosPlacanja {1} for draft {2}", roundTotalTariffGroup, total, backs.Ptr);
            }
            
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunFinTransakcijaZaokruzenje";
            command.Parameters.Add("@sifra_FinansijskaTransakcija", SqlDbType.Int).Value = roundTotalTariffGroup;
            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = backs.Ptr;
            command.Parameters.Add("@IznosPlacanja", SqlDbType.Decimal).Value = total;
            command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();
            Int64 result = Int64.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (result > 0)
            {
                return;
            }
            throw new Exception();
        }


        /// <summary>
        /// Fills backs with the original receipt's items. The server is tried first when one is
        /// set. Codes 127, 126 and 925 (126 being the local "items not found" code), or success,
        /// end the search there. Otherwise the local database is queried, but only when point is
        /// this register.
        /// </summary>
        public Errors Back(BackCollection backs, int point, long receipt, int model)
        {
            Errors error = null;
            if (Server != null)
            {
                error = Server.Back(backs, point, receipt, model, (int)this.User.Point.Sector.Unit.Ptr, this.User.Point.Sector.Unit.Lang);
                if (error == null || error.Ptr == 127 || error.Ptr == 126 || error.Ptr == 925)
                {
                    return error;
                }
            }
            // Another register's receipt is never looked up locally, so its result depends
            // entirely on the server.
            if (point == PosNumber)
            {
                // A local failure replaces any server error, so the caller sees the local reason.
                error = this.Back(backs, receipt, model);
                if (error == null)
                {
                    return null;
                }
            }
            if (error != null)
            {
                return error;
            }
            // Reached only when no server is set and point is another register, for example point
            // 3 on register 1.
            return new Errors(125);
        }

        /// <summary>
        /// Looks up a receipt in the local database through sp_posGetStavkeRacuna, sending the
        /// model as the deposit selector and marking the query as local. On success it replaces the
        /// contents of backs and returns null; otherwise it returns an Errors object.
        /// </summary>
        public Errors Back(BackCollection backs, long receipt, int model)
        {
            Errors error = new Errors(0);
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

                SqlCommand command = new SqlCommand("sp_posGetStavkeRacuna", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = this.User.Point.Sector.Unit.Ptr;
                command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = this.User.Point.Sector.Unit.Lang;
                command.Parameters.Add("@brojKase", SqlDbType.Int).Value = this.PosNumber;
                command.Parameters.Add("@brojRacuna", SqlDbType.BigInt).Value = receipt;
                command.Parameters.Add("@DaliKaucije", SqlDbType.Int).Value = model;
                command.Parameters.Add("@lokalniUpit", SqlDbType.Bit).Value = true;
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);

                // The return value is read after Fill, because a stored procedure's return value
                // is available only once its result sets have been consumed.
                error.Ptr = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (error.Ptr == 0)
                {
                    // Table 0 holds the items and table 1 holds receipt-level fields. Table 1 is
                    // read only when at least one item row exists.
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        string card = string.Empty;
                        int pointLoyalty = 0;
                        string tagFiscal = string.Empty;
                        string item = string.Empty;
                        int clerkId = 0;
                        string clerk = string.Empty;

                        // Each receipt-level field has its own try/catch, so a missing table, row
                        // or column, or a value of another type, falls back to that field's
                        // default instead of failing the lookup.
                        try
                        {
                            card = dataSet.Tables[1].Rows[0]["BrojKartice"].ToString();
                        }
                        catch
                        {
                            card = string.Empty;
                        }
                        string transactionCodeSuperCard = string.Empty;
                        try
                        {
                            transactionCodeSuperCard = dataSet.Tables[1].Rows[0]["TransactionCodeSuperCard"].ToString();
                        }
                        catch
                        {
                            transactionCodeSuperCard = string.Empty;
                        }
                        bool amIKaucija = false;
                        try
                        {
                            amIKaucija = (bool)dataSet.Tables[1].Rows[0]["imamKaucijuNaRacunu"];
                        }
                        catch
                        {
                            amIKaucija = false;
                        }
                        decimal placenBodovima = 0m;
                        try
                        {
                            placenBodovima = (decimal)dataSet.Tables[1].Rows[0]["placenoBodovima"];
                        }
                        catch
                        {
                            placenBodovima = 0;
                        }

                        Guid guidReceiptHeader = Guid.Empty;
                        try
                        {
                            guidReceiptHeader = (Guid)dataSet.Tables[1].Rows[0]["Pk_GUID_Racun"];
                        }
                        catch
                        {
                            guidReceiptHeader = Guid.Empty;
                        }

                        bool agentForced = false;
                        try
                        {
                            agentForced = (bool)dataSet.Tables[1].Rows[0]["AgentForced"];
                        }
                        catch
                        {
                            agentForced = false;
                        }

                        string ikof = string.Empty;
                        try
                        {
                            ikof = dataSet.Tables[1].Rows[0]["IKOF"].ToString();
                        }
                        catch
                        {
                            ikof = string.Empty;
                        }

                        string jikr = string.Empty;
                        try
                        {
                            jikr = dataSet.Tables[1].Rows[0]["JIKR"].ToString();
                        }
                        catch
                        {
                            jikr = string.Empty;
                        }

                        string pib = string.Empty;
                        try
                        {
                            pib = dataSet.Tables[1].Rows[0]["Poreski_Broj"].ToString();
                        }
                        catch
                        {
                            pib = string.Empty;
                        }

                        // Both receipt dates fall back to the current time rather than to an empty
                        // value.
                        DateTime datumVremeRef = DateTime.Now;
                        try
                        {
                            datumVremeRef = (DateTime)dataSet.Tables[1].Rows[0]["DatumVremeRef"];
                        }
                        catch
                        {
                            datumVremeRef = DateTime.Now;
                        }

                        DateTime datum_ZatvaranjaRacuna = DateTime.Now;
                        try
                        {
                            datum_ZatvaranjaRacuna = (DateTime)dataSet.Tables[1].Rows[0]["Datum_ZatvaranjaRacuna"];
                        }
                        catch
                        {
                            datum_ZatvaranjaRacuna = DateTime.Now;
                        }
                        int neMozePovrat = 0;
                        try
                        {
                            neMozePovrat = (int)dataSet.Tables[1].Rows[0]["NeMozePovratRacunaSaKase"];
                        }
                        catch
                        {
                            neMozePovrat = 0;
                        }
                        string bufferStartLife = string.Empty;
                        try
                        {
                            bufferStartLife = dataSet.Tables[1].Rows[0]["bufferCodeStartLife"].ToString();
                        }
                        catch
                        {
                            bufferStartLife = string.Empty;
                        }
                        int transactionWoltRefund = 0;
                        try
                        {
                            transactionWoltRefund = SCO.Converter.Convert2Int(dataSet.Tables[1].Rows[0]["sifraPlacanjePovratWolt"]);
                        }
                        catch
                        {
                            transactionWoltRefund = 0;
                        }
                        // Cleared only on this success path; on any failure backs keeps its
                        // previous contents.
                        backs.Clear();
                        foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                        {
                            try
                            {
                                pointLoyalty = SCO.Converter.Convert2Int(dataRow["PointLoyalty"]);
                            }
                            catch
                            {
                                pointLoyalty = 0;
                            }
                            try
                            {
                                tagFiscal = dataRow["ItemTagFiscal"].ToString();
                            }
                            catch
                            {
                                tagFiscal = string.Empty;
                            }
                            try
                            {
                                item = dataRow["IdItem"].ToString();
                            }
                            catch
                            {
                                item = string.Empty;
                            }

                            try
                            {
                                clerkId = SCO.Converter.Convert2Int(dataRow["Fk_KasirProdavac"]);
                            }
                            catch
                            {
                                // A failed clerk read yields -1, which the item insert later sends
                                // as NULL because it is not above 0.
                                clerkId = -1;
                            }

                            try
                            {
                                clerk = dataRow["KasirProdavac"].ToString();
                            }
                            catch
                            {
                                clerk = string.Empty;
                            }
                            // Read from table 1 row 0, not from the item row, so every item gets
                            // the same value.
                            decimal loloyaltyAmount = 0;
                            try
                            {
                                loloyaltyAmount = (decimal)dataSet.Tables[1].Rows[0]["placenobonusBodovima"];
                            }
                            catch
                            {
                                loloyaltyAmount = 0;
                            }
                            bool offActive = false;
                            try
                            {
                                // Any non-zero flag value marks the item as true.
                                offActive = SCO.Converter.Convert2Short(dataRow["Flag_Neaktivan_7893"]) == 0 ? false : true;
                            }
                            catch
                            {
                                offActive = false;
                            }

                            IDraftItemFlags draftItemFlags = new DraftItemFlagsFactory().Create(dataRow);

                            bool isStartLifeDiscountCode = false;
                            try
                            {
                                isStartLifeDiscountCode = SCO.Converter.Convert2Bool(dataRow["DaLiStartLife"]);
                            }
                            catch
                            {
                                isStartLifeDiscountCode = false;
                            }

                            DraftPropertyItem itemProperty = new DraftPropertyItem(DraftPropertyType.StartLifeDiscountItem, isStartLifeDiscountCode);
                            
                            // The first ten arguments come from the item row by position and use
                            // direct casts. If the procedure's column order or types change, an
                            // InvalidCastException is raised, caught below, and returned as the
                            // error message.
                            backs.Add(new Back(
                                (int)dataRow[0],
                                dataRow[1].ToString(),
                                (decimal)dataRow[4],
                                (decimal)dataRow[5],
                                (decimal)dataRow[7],
                                (decimal)dataRow[6],
                                (int)dataRow[8],
                                (int)dataRow[2],
                                (int)dataRow[3],
                                (bool)dataRow[9],
                                SCO.Converter.Convert2Decimal(dataRow["Poreska_Stopa"]), 
                                SCO.Converter.Convert2Int(dataRow["Tarifa_Fiskalna"]),
                                dataRow["BarKod"].ToString(),
                                dataRow["JME"].ToString(),
                                SCO.Converter.Convert2Datum(dataRow["datumRacuna"].ToString()),
                                card,
                                pointLoyalty, 
                                transactionCodeSuperCard,
                                amIKaucija,
                                placenBodovima,
                                tagFiscal, 
                                item,
                                clerkId,
                                clerk,
                                loloyaltyAmount,
                                offActive, 
                                draftItemFlags,
                                itemProperty
                            ));
                        }
                        // The app data for the refund is built from the whole dataset, not from a
                        // single row.
                        backs.ProfitAppOnBacks = Albeno.Pos.ProfitApp.ProfitAppResponseOnBacksManager.Manage(dataSet);
                        backs.GuidReceiptHeader = guidReceiptHeader;
                        backs.AgentForced = agentForced;
                        backs.IKOF = ikof;
                        backs.Datum_ZatvaranjaRacuna = datum_ZatvaranjaRacuna;
                        backs.BacksNotAllowedOnReceipt = neMozePovrat;
                        backs.JIKR = jikr;
                        backs.DatumVremeRef = datumVremeRef;
                        backs.PIB = pib;
                        backs.BufferCodeStartLife = bufferStartLife;
                        // A positive value here later makes the payment overload use this code
                        // instead of IdPaymentBacks.
                        backs.PaymentBacksSpecial = transactionWoltRefund;

                        Stop();
                        return null;
                    }
                    else
                    {
                        // Code 126 means no item rows were found for this receipt.
                        error.Ptr = 126;//stavke nisu pronadjene u bazi
                    }
                }

            }
            
            catch (Exception e)
            {
                // Ptr keeps the value it had when the exception was raised. A failure before
                // RETURN_VALUE is parsed therefore returns an Errors with Ptr 0 and the exception
                // message, and the caller treats that non-null result as a failure.
                error.Message = e.Message;
            }
            Stop();
            if (error != null && error.Ptr == 127)
            {
                // Code 127 always gets this fixed message here, replacing any exception text.
                error.Message = "POVRAT KOD KOMBINOVANOG WOLT PLAĆANJA NIJE DOZVOLJEN";
            }
            return error;
        }

        /// <summary>
        /// Loads the static item configuration for one sector and hands the first table to
        /// configuraton.Configure. Exceptions are logged and not rethrown, so a failed load leaves
        /// the configuration unchanged.
        /// </summary>
        public void StaticItemsSector(IStaticItemsSectorConfiguration configuraton, Albeno.Pos.ProfitApp.HostConfigurationType model, long sector)
        {

            try
            {
                // ProfitApp maps to 0 and DepozitIn maps to 1. Every other model sends -1 to the
                // procedure.
                short confType = -1;
                if (model == Albeno.Pos.ProfitApp.HostConfigurationType.ProfitApp)
                {
                    confType = 0;
                }
                else if (model == Albeno.Pos.ProfitApp.HostConfigurationType.DepozitIn)
                {
                    confType = 1;
                }
                if (connection == null)
                {
                    connection = new SqlConnection(this.connectionString);
                }
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                SqlCommand command = new SqlCommand("sp_PosGetStaticneStavkeKonfiguracijaOrgJedinica", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                command.Parameters.Add("@Fk_OrgJedinica", SqlDbType.Int).Value = sector;
                command.Parameters.Add("@Konfiguracija", SqlDbType.SmallInt).Value = confType;
                
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);

                // Configure is called only when the first table has rows. An empty result leaves
                // the existing configuration as it was.
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    configuraton.Configure(dataSet.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                if (Logger.Log.IsErrorEnabled)
                {
                    Logger.Log.ErrorFormat("Calling method StaticItemsSector, executing on sp_PosGetStaticneStavkeKonfiguracijaOrgJedinica. Error had been receieved: {0}", ex);
                }
            }
            
            // Reached after both success and a logged exception, so Stop() runs on both paths.
            Stop();
        }

        

    }
}
