/*
 * Calls SQL Server stored procedures for a loyalty card system. They look up a card, read or
 * change a voucher's status, and post a sale transaction or a retry of one. Each public method
 * builds a connection string from configuration, which is the site's root web.config when isWebApp
 * is set and the application's appSettings otherwise. It then adds typed parameters, fills a
 * DataSet, checks how many tables came back, and maps the rows into a LoyaltyCardInfo or
 * VoucherStatusInfo. The stored procedure's return value is copied into ResultCode after the fill.
 * Exceptions thrown while filling or mapping are caught: the message goes into ErrorMessage, a
 * fallback ResultCode is set and a Fatal log line with the caller's ip is written.
 */
using System;
using System.Linq;
using System.Text;
using System.Configuration;
using LoyaltyCardHelperUtil;
using System.Data.SqlClient;
using System.Data;
using System.Web.Configuration;
using log4net;

namespace Albeno.LoyaltyCard
{
    /// <summary>
    /// Each instance holds three things: which configuration source to read, the caller ip that
    /// appears only in log lines, and one connection string builder reused by every query. The
    /// configuration properties have no backing fields, so every call to a public method reads the
    /// settings again. The short public overloads fill in SifraPreduzeca and JezikId from
    /// configuration and then delegate to the overloads that take them explicitly.
    /// </summary>
    public class Implementation
    {
        /// <summary>
        /// One logger for the class, named after Implementation. Every caught failure below is
        /// written at Fatal level, and there are no lower-level entries.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Opened once, in the constructor, for the site root "~/" when isWebApp is true. It stays
        /// null in console or service mode, and every getter checks isWebApp before touching it.
        /// </summary>
        System.Configuration.Configuration rootWebConfig1;

        /// <summary>
        /// Used only inside the Fatal log messages. The parameterless constructor leaves it null,
        /// and String.Format renders a null argument as empty text, so those entries show "IP:"
        /// with nothing after it.
        /// </summary>
        private string ip;

        /// <summary>
        /// One builder is shared by SqlConnectionString and SpecificanServerKonekcioniString. Both
        /// assign all four keys before calling ToString(), so a server set by one call never
        /// carries over into the next.
        /// </summary>
        SqlConnectionStringBuilder bilder = new SqlConnectionStringBuilder();

        /// <summary>
        /// Defaults to true, so an instance made with the parameterless constructor reads
        /// web.config.
        /// </summary>
        private bool isWebApp = true;

        /// <summary>
        /// Because isWebApp is already true from its initializer, this constructor always opens the
        /// root web.config. ip is not set here.
        /// </summary>
        public Implementation()
        {
            if (isWebApp)
            {
                // For web.config
                rootWebConfig1 = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~/");
            }
        }

        /// <summary>
        /// The fields are assigned before the check, so the flag passed in decides whether
        /// web.config is opened. With false, every setting is read from
        /// ConfigurationManager.AppSettings and rootWebConfig1 stays null.
        /// </summary>
        public Implementation(bool ISWebApp,string Ip)
        {
            isWebApp = ISWebApp;
            ip = Ip;

            if (isWebApp)
            {
                // For web.config
                rootWebConfig1 = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~/");
            }
        }


        /// <summary>
        /// Builds the connection string from the four configuration properties on every read. For
        /// example, SqlServer "srv1" and SqlBaza "crm" give a string starting "Data
        /// Source=srv1;Initial Catalog=crm", followed by the User ID and Password keys. Missing web
        /// settings come back as empty strings, so the failure only shows up when Fill tries to
        /// connect, and it is then caught like any other error.
        /// </summary>
        private string SqlConnectionString
        {
            get
            {
                bilder.DataSource = SqlServer;
                bilder.InitialCatalog = SqlBaza;
                bilder.UserID = Username;
                bilder.Password = Password;

                return bilder.ToString();

            }
        }

        /// <summary>
        /// Same as SqlConnectionString, except that DataSource comes from the customServer argument
        /// instead of the SqlServer setting. Database, user and password still come from
        /// configuration.
        /// </summary>
        private string SpecificanServerKonekcioniString(string customServer)
        {
            bilder.DataSource = customServer;
            bilder.InitialCatalog = SqlBaza;
            bilder.UserID = Username;
            bilder.Password = Password;

            return bilder.ToString();
        }

        /// <summary>
        /// The server name. Outside web mode it is whatever AppSettings holds, which is null if the
        /// key is absent. In web mode an empty appSettings section or a missing key both give "".
        /// </summary>
        private string SqlServer
        {
            get
            {
                if (!isWebApp)
                {
                    return ConfigurationManager.AppSettings["SqlServer"];
                }
                else
                {
                    // An empty appSettings section short-circuits to "" before the key lookup,
                    // which gives the same result as a missing key.
                    if (rootWebConfig1.AppSettings.Settings.Count > 0)
                    {
                        KeyValueConfigurationElement customSetting = rootWebConfig1.AppSettings.Settings["SqlServer"];
                        if (customSetting != null)
                            return customSetting.Value;
                        else
                            return "";
                    }
                    else
                        return "";
                }
            }
            
        }

        /// <summary>
        /// The database name, read the same way as SqlServer: null in non-web mode when the key is
        /// absent, "" in web mode.
        /// </summary>
        private string SqlBaza
        {
            get
            {
                if (!isWebApp)
                {
                    return ConfigurationManager.AppSettings["SqlBaza"];
                }
                else
                {
                    if (rootWebConfig1.AppSettings.Settings.Count > 0)
                    {
                        KeyValueConfigurationElement customSetting = rootWebConfig1.AppSettings.Settings["SqlBaza"];
                        if (customSetting != null)
                            return customSetting.Value;
                        else
                            return "";
                    }
                    else
                        return "";
                }
            }
            
        }

        /// <summary>
        /// The SQL login name, resolved with the same two-branch rule as SqlServer.
        /// </summary>
        private string Username
        {
            get
            {
                if (!isWebApp)
                {
                    return ConfigurationManager.AppSettings["Username"];
                }
                else
                {
                    if (rootWebConfig1.AppSettings.Settings.Count > 0)
                    {
                        KeyValueConfigurationElement customSetting = rootWebConfig1.AppSettings.Settings["Username"];
                        if (customSetting != null)
                            return customSetting.Value;
                        else
                            return "";
                    }
                    else
                        return "";
                }
            }
            
        }

        /// <summary>
        /// The SQL login password, resolved with the same two-branch rule as SqlServer. It goes
        /// only into the connection string built by the builder.
        /// </summary>
        private string Password
        {
            get
            {
                    if (!isWebApp)
                    {
                        return ConfigurationManager.AppSettings["Password"];
                    }
                    else
                    {

                        if (rootWebConfig1.AppSettings.Settings.Count > 0)
                        {
                            KeyValueConfigurationElement customSetting = rootWebConfig1.AppSettings.Settings["Password"];
                            if (customSetting != null)
                                return customSetting.Value;
                            else
                                return "";
                        }
                        else
                            return "";
                    }
                }
        }

        private int SifraPreduzeca
        {
            get
            {
                if (!isWebApp)
                {
                    // In non-web mode AppSettings returns null for an absent key, so null is
                    // checked before parsing.
                    string sifra = ConfigurationManager.AppSettings["SifraPreduzeca"];

                    if (sifra != null)
                    {
                        int retValue;

                        if (int.TryParse(sifra, out retValue))
                        {
                            return retValue;
                        }
                        else
                            return 0;
                    }
                    else
                        return 0;
                }
                else
                {
                    if (rootWebConfig1.AppSettings.Settings.Count > 0)
                    {
                        KeyValueConfigurationElement customSetting = rootWebConfig1.AppSettings.Settings["SifraPreduzeca"];
                        if (customSetting != null)
                        {
                            int retValue;

                            if (int.TryParse(customSetting.Value, out retValue))
                            {
                                return retValue;
                            }
                            else
                                return 0;
                        }
                        else
                            return 0;
                    }
                    else
                        return 0;
                }

            }
            
        }

        private int JezikId
        {
            get
            {
                if (!isWebApp)
                {
                    string sifra = ConfigurationManager.AppSettings["JezikId"];

                    if (sifra != null)
                    {
                        int retValue;

                        if (int.TryParse(sifra, out retValue))
                        {
                            return retValue;
                        }
                        else
                            return 0;
                    }
                    else
                        return 0;
                }
                else
                {
                    if (rootWebConfig1.AppSettings.Settings.Count > 0)
                    {
                        KeyValueConfigurationElement customSetting = rootWebConfig1.AppSettings.Settings["JezikId"];
                        if (customSetting != null)
                        {
                            int retValue;

                            if (int.TryParse(customSetting.Value, out retValue))
                            {
                                return retValue;
                            }
                            else
                                return 0;
                        }
                        else
                            return 0;
                    }
                    else
                        return 0;
                }

            }
            
        }

        /// <summary>
        /// Command timeout in seconds, applied to every stored procedure call. It falls back to 30
        /// when the key is missing, the section is empty or the value isn't an integer. "45" gives
        /// 45. "0" parses to 0, which ADO.NET treats as no time limit.
        /// </summary>
        private int Timeout
        {
            get
            {
                if (!isWebApp)
                {
                    string timeoutStr = ConfigurationManager.AppSettings["Timeout"];
                    if (timeoutStr != null)
                    {
                        int retValue;

                        if (int.TryParse(timeoutStr, out retValue))
                        {
                            return retValue;
                        }
                        else
                            return 30;
                    }
                    else
                    {
                        return 30;
                    }
                }
                else
                {
                    if (rootWebConfig1.AppSettings.Settings.Count > 0)
                    {
                        KeyValueConfigurationElement customSetting = rootWebConfig1.AppSettings.Settings["Timeout"];
                        if (customSetting != null)
                        {
                            int retValue;

                            if (int.TryParse(customSetting.Value, out retValue))
                            {
                                return retValue;
                            }
                            else
                                return 30;
                        }
                        else
                            return 30;
                    }
                    else
                        return 30;
                }


            }
            
        }
        


        /// <summary>
        /// Card lookup using the configured SifraPreduzeca and JezikId. Both are read fresh on
        /// every call.
        /// </summary>
        public LoyaltyCardInfo GetCardInfo(String searchCard, int fk_orgjed)
        {
            return this.GetCardInfo(SifraPreduzeca, JezikId, searchCard, fk_orgjed);
        }

        /// <summary>
        /// Voucher read or update using the configured SifraPreduzeca and JezikId. Every optional
        /// argument left at its default null becomes DBNull in the full overload.
        /// </summary>
        public VoucherStatusInfo GetSetVoucherInfo(String voucher, VoucherStatusType? voucherStatus = null, String card = null
            , int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, Guid? id_racuna = null, Boolean revertToActive = false)
        {
            return this.GetSetVoucherInfo(SifraPreduzeca, JezikId, voucher, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive);
        }

        /// <summary>
        /// Posts a transaction built from collections, using the configured SifraPreduzeca and
        /// JezikId.
        /// </summary>
        public LoyaltyCardInfo SetTransaction(SetTransactionOnLine sto)
        {
            return this.SetTransaction(SifraPreduzeca, JezikId, sto);
        }

        /// <summary>
        /// Posts a retry whose item, payment and coupon data are already strings, using the
        /// configured SifraPreduzeca and JezikId.
        /// </summary>
        public LoyaltyCardInfo SetTransactionRetry(SetTransactionOnLineRetry sto)
        {
            return this.SetTransactionRetry(SifraPreduzeca, JezikId, sto);
        }

        /// <summary>
        /// Reduced voucher call with no card or receipt id, using the configured SifraPreduzeca and
        /// JezikId.
        /// </summary>
        public VoucherStatusInfo GetSetVoucherInfoLite(String voucher, VoucherStatusType? voucherStatus = null, int? fk_oj = null
            , int? brojkase = null, int? fk_kasir = null, Boolean revertToActive = false)
        {
            return this.GetSetVoucherInfoLite(SifraPreduzeca, JezikId, voucher, voucherStatus, fk_oj, brojkase, fk_kasir, revertToActive);
        }

        /// <summary>
        /// Runs sp_LoyaltyGetCardInfo and maps its two result sets. The first holds one row per
        /// card with points, voucher counters, configuration, customer, status and discount. The
        /// second holds vouchers, linked to a card by FK_Card.
        /// </summary>
        public LoyaltyCardInfo GetCardInfo(int sifraPreduzeca, int jezik_id, String searchCard
            , int fk_orgjed)
        {
            LoyaltyCardInfo loyaltyCardInfo = new LoyaltyCardInfo();

            using (SqlConnection connection = new SqlConnection(SqlConnectionString))
            {
                using (SqlCommand command = new SqlCommand("sp_LoyaltyGetCardInfo", connection))
                {

                    command.CommandType = CommandType.StoredProcedure;
                    // Taken from the Timeout property, so the default is 30 seconds. The
                    // assignment sits before the try, so an error raised while setting up the
                    // command reaches the caller instead of ErrorMessage.
                    command.CommandTimeout = Timeout;

                    command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = sifraPreduzeca;
                    command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = jezik_id;

                    // searchCard is passed through unchanged here; unlike the voucher methods,
                    // this method has no whitespace-to-DBNull conversion.
                    command.Parameters.Add("@podatak", SqlDbType.NVarChar).Value = searchCard;
                    command.Parameters.Add("@fk_orgJed", SqlDbType.NVarChar).Value = fk_orgjed;

                    // A ReturnValue parameter only receives its value once every result set has
                    // been read. Fill reads them all, so the value is available after Fill
                    // returns.
                    command.Parameters.Add("@retValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;


                    DataSet myDataSet = new DataSet();

                    // Fill opens the connection itself when it is closed and closes it again
                    // afterwards, so no explicit Open call is needed.
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    try
                    {
                        adapter.Fill(myDataSet);
                        // Any table count other than two gets the fixed error text and an
                        // immediate return. In that case ResultCode keeps its default, @retValue
                        // is not read and nothing is logged.
                        if (myDataSet.Tables.Count != 2)
                        {
                            loyaltyCardInfo.ErrorMessage = "Greska na serveru!!!";
                            return loyaltyCardInfo;

                        }

                        // Each row replaces loyaltyCardInfo with a new object. With several rows
                        // only the last card and its vouchers are returned. With no rows the
                        // initial empty object comes back, carrying only the ResultCode.
                        foreach (DataRow myRow in myDataSet.Tables[0].Rows)
                        {
                            // Field<int> throws on a NULL column, and the exception lands in the
                            // catch below. The same holds for every non-nullable Field<T> in the
                            // mapping.
                            int fk_card = myRow.Field<int>("FK_Card");

                            // Enum.Parse needs the column text to match a member name of
                            // CouponAcquisitionMode, CardStatusType or VoucherStatusType.
                            // Otherwise it throws ArgumentException, which is caught below.
                            loyaltyCardInfo = new LoyaltyCardInfo()
                            {

                                CardNumber = myRow.Field<String>("CardNumber"),
                                Fk_Kartica = fk_card,
                                Points = new PointStatistics()
                                {
                                    PointsBeforeCurrentTransaction = myRow.Field<int>("PointsBeforeCurrentTransaction")
                                    ,
                                    PointsFromCurrentTransaction = myRow.Field<int>("PointsFromCurrentTransaction")
                                    ,
                                    UsedPoints = myRow.Field<int>("UsedPoints")
                                    ,
                                    TotalPoints = myRow.Field<int>("TotalPoints")
                                },
                                VoucherStat = new VoucherStatistics()
                                {
                                    AvailableForIssue = myRow.Field<int>("AvailableForIssue")
                                    ,
                                    Issued = myRow.Field<int>("Issued")
                                    ,
                                    Total = myRow.Field<int>("Total")
                                    ,
                                    Used = myRow.Field<int>("Used")
                                },

                                Config = new LoyaltyCardHelperUtil.Configuration()
                                {
                                    CouponAcquisition = (CouponAcquisitionMode)Enum.Parse(typeof(CouponAcquisitionMode), myRow.Field<String>("ConfigurationCouponAcquisitionMode"))
                                },
                                Customer = new Customer()
                                {
                                    Name = myRow.Field<String>("Name"),
                                    PhoneNumber = myRow.Field<String>("PhoneNumber"),
                                },

                                CardStatus = (CardStatusType)Enum.Parse(typeof(CardStatusType), myRow.Field<String>("CardStatus")),

                                Discount = new DiscountInfo()
                                {
                                    DiscountType = myRow.Field<Int16>("TipPonasanjaPopusta")
                                    ,
                                    PeriodTurnover = myRow.Field<decimal>("UkupniObrtuPeriodu")
                                    ,
                                    DiscountPercent = myRow.Field<decimal>("ProcenatPopusta")
                                }
                            };

                            // The filter expression is built from the integer id, so for card 57
                            // it reads "FK_Card =57". Only that card's vouchers are attached, and
                            // vouchers belonging to other cards are skipped.
                            foreach (var voucher in myDataSet.Tables[1].Select("FK_Card =" + fk_card.ToString()))
                            {
                                loyaltyCardInfo.Vouchers.Add(new Voucher()
                                {
                                    ID = voucher.Field<String>("ID"),
                                    VoucherStatus = (VoucherStatusType)Enum.Parse(typeof(VoucherStatusType), voucher.Field<String>("VoucherStatus")),
                                    AllowRepeat = voucher.Field<Boolean>("AllowRepeat"),
                                    Amount = voucher.Field<decimal>("Amount"),
                                    LengthCouponControl = voucher.Field<int>("LengthCouponControl"),
                                    ValidFrom = voucher.Field<DateTime>("ValidFrom"),
                                    ValidThru = voucher.Field<DateTime>("ValidThru"),
                                    MinValueOnReceipt = voucher.Field<decimal>("MinValueOnReceipt")

                                });

                            }
                        }
                        connection.Close();

                        // The stored procedure's return code; a missing value maps to 0.
                        loyaltyCardInfo.ResultCode = (int?)command.Parameters["@retValue"].Value ?? 0;

                        return loyaltyCardInfo;


                    }

                    catch (Exception ex)
                    {
                        // On the error path the connection may still be open. It is closed before
                        // the result is built.
                        if (connection.State != ConnectionState.Closed)
                        {
                            connection.Close();
                        }

                        // The exception text is returned to the caller instead of being rethrown.
                        loyaltyCardInfo.ErrorMessage = ex.Message;

                        // If the call failed before the procedure returned, the return parameter
                        // has no value and -100 is used. If it failed while mapping rows after
                        // Fill, the procedure's own code is kept. A voucher that fails to parse
                        // leaves a card object with only some of its vouchers. A card row that
                        // fails leaves the object from the previous row, or the initial one.
                        loyaltyCardInfo.ResultCode = (int?)command.Parameters["@retValue"].Value ?? -100;

                        // The log line records the search text, result code, exception message and
                        // caller ip.
                        Log.Fatal(String.Format("Kartica:{0} ResultCode:{1} Poruka:{2} IP:{3}"
                            , searchCard, loyaltyCardInfo.ResultCode, ex.Message
                            , ip
                            ));

                        return loyaltyCardInfo;

                    }

                }
            }

        }

        /// <summary>
        /// Runs sp_LoyaltyGetSetVoucherInfo. Every filter the caller omits is sent as DBNull, and
        /// revertToActive is always sent. The procedure must return two tables: voucher and card
        /// details in the first, that card's vouchers in the second.
        /// </summary>
        public VoucherStatusInfo GetSetVoucherInfo(int sifraPreduzeca, int jezik_id, String voucher, VoucherStatusType? voucherStatus = null, String card = null
            , int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, Guid? id_racuna = null, Boolean revertToActive = false)
        {
            VoucherStatusInfo voucherStatusInfo = new VoucherStatusInfo();

            using (SqlConnection connection = new SqlConnection(SqlConnectionString))
            {
                using (SqlCommand command = new SqlCommand("sp_LoyaltyGetSetVoucherInfo", connection))
                {

                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = Timeout;

                    command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = sifraPreduzeca;
                    command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = jezik_id;

                    // IsNullOrWhiteSpace counts "   " as absent too, so a blank card string is
                    // sent as DBNull, the same as null.
                    if (String.IsNullOrWhiteSpace(card))
                    {
                        command.Parameters.Add("@card", SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@card", SqlDbType.NVarChar).Value = card;
                    }

                    // The voucher code follows the same rule: null, empty or whitespace-only
                    // becomes DBNull.
                    if (String.IsNullOrWhiteSpace(voucher))
                    {
                        command.Parameters.Add("@voucher", SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@voucher", SqlDbType.NVarChar).Value = voucher;
                    }

                    if (!voucherStatus.HasValue)
                    {
                        command.Parameters.Add("@voucherStatus", SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        // The status is sent as its enum member name rather than its number.
                        command.Parameters.Add("@voucherStatus", SqlDbType.NVarChar).Value = Enum.GetName(typeof(VoucherStatusType), voucherStatus);
                    }

                    // Each nullable integer filter from here to id_racuna sends DBNull when
                    // HasValue is false and its value otherwise.
                    if (!fk_kasir.HasValue)
                    {
                        command.Parameters.Add("@fk_kasir", SqlDbType.Int).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@fk_kasir", SqlDbType.Int).Value = fk_kasir.Value;
                    }

                    if (!fk_oj.HasValue)
                    {
                        command.Parameters.Add("@fk_oj", SqlDbType.Int).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@fk_oj", SqlDbType.Int).Value = fk_oj.Value;
                    }
                    if (!brojkase.HasValue)
                    {
                        command.Parameters.Add("@brojkase", SqlDbType.Int).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@brojkase", SqlDbType.Int).Value = brojkase.Value;
                    }

                    // The receipt id is sent as a uniqueidentifier, or DBNull when absent.
                    if (!id_racuna.HasValue)
                    {
                        command.Parameters.Add("@id_racuna", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@id_racuna", SqlDbType.UniqueIdentifier).Value = id_racuna.Value;
                    }

                    // Sent as a bit whether true or false, because it is not nullable.
                    command.Parameters.Add("@revertToActive", SqlDbType.Bit).Value = revertToActive;

                    command.Parameters.Add("@retValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;


                    DataSet myDataSet = new DataSet();

                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    try
                    {
                        adapter.Fill(myDataSet);
                        // Same two-table rule as GetCardInfo: any other count returns the fixed
                        // error text with no ResultCode and no log entry.
                        if (myDataSet.Tables.Count != 2)
                        {
                            voucherStatusInfo.ErrorMessage = "Greska na serveru!!!";
                            return voucherStatusInfo;

                        }

                        // Each row replaces voucherStatusInfo, so only the last row's register,
                        // org unit, cashier, voucher fields and statistics survive. This version
                        // also maps the article and payment point counters.
                        foreach (DataRow myRow in myDataSet.Tables[0].Rows)
                        {
                            voucherStatusInfo = new VoucherStatusInfo()
                            {
                                BrojKase = myRow.Field<int>("BrojKase"),
                                DatumPromene = myRow.Field<DateTime>("DatumPromene"),
                                SifraOJ = myRow.Field<int>("SifraOJ"),
                                NazivOJ = myRow.Field<String>("NazivOJ"),
                                Kasir = myRow.Field<String>("Kasir"),

                                VoucherStatus = (VoucherStatusType)Enum.Parse(typeof(VoucherStatusType), myRow.Field<String>("VoucherStatus")),
                                Amount = myRow.Field<decimal>("Amount"),
                                LengthCouponControl = myRow.Field<int>("LengthCouponControl"),
                                ValidFrom = myRow.Field<DateTime>("ValidFrom"),
                                ValidThru = myRow.Field<DateTime>("ValidThru"),
                                MinValueOnReceipt = myRow.Field<decimal>("MinValueOnReceipt"),
                                SerialNumber = myRow.Field<String>("SerialNumber"),

                                Points = new PointStatistics()
                                {
                                    PointsBeforeCurrentTransaction = myRow.Field<int>("PointsBeforeCurrentTransaction")
                                    ,
                                    PointsFromCurrentTransaction = myRow.Field<int>("PointsFromCurrentTransaction")
                                    ,
                                    UsedPoints = myRow.Field<int>("UsedPoints")
                                    ,
                                    TotalPoints = myRow.Field<int>("TotalPoints")
                                    ,
                                    PointsFromCurrentTransactionArticles = myRow.Field<int>("PointsFromCurrentTransactionArticles"),
                                    PointsFromCurrentTransactionPayments = myRow.Field<int>("PointsFromCurrentTransactionPayments")
                                },
                                VoucherStat = new VoucherStatistics()
                                {
                                    AvailableForIssue = myRow.Field<int>("AvailableForIssue")
                                    ,
                                    Issued = myRow.Field<int>("Issued")
                                    ,
                                    Total = myRow.Field<int>("Total")
                                    ,
                                    Used = myRow.Field<int>("Used")
                                }
                            };
                            // FK_Card is read after the object is built. It only decides which
                            // rows of the second table are attached as vouchers.
                            int fk_card = myRow.Field<int>("FK_Card");

                            // Same filter as GetCardInfo, for example "FK_Card =57", selecting the
                            // vouchers of the card returned in this row.
                            foreach (var voucherRow in myDataSet.Tables[1].Select("FK_Card =" + fk_card.ToString()))
                            {
                                voucherStatusInfo.Vouchers.Add(new Voucher()
                                {

                                    ID = voucherRow.Field<String>("ID"),
                                    VoucherStatus = (VoucherStatusType)Enum.Parse(typeof(VoucherStatusType), voucherRow.Field<String>("VoucherStatus")),
                                    AllowRepeat = voucherRow.Field<Boolean>("AllowRepeat"),
                                    Amount = voucherRow.Field<decimal>("Amount"),
                                    LengthCouponControl = voucherRow.Field<int>("LengthCouponControl"),
                                    ValidFrom = voucherRow.Field<DateTime>("ValidFrom"),
                                    ValidThru = voucherRow.Field<DateTime>("ValidThru"),
                                    MinValueOnReceipt = voucherRow.Field<decimal>("MinValueOnReceipt")

                                });

                            }

                        }
                        connection.Close();

                        // After Fill the procedure's return code is available; null maps to 0.
                        voucherStatusInfo.ResultCode = (int?)command.Parameters["@retValue"].Value ?? 0;

                        return voucherStatusInfo;


                    }

                    catch (Exception ex)
                    {
                        // The error path closes an open connection before recording the failure.
                        if (connection.State != ConnectionState.Closed)
                        {
                            connection.Close();
                        }

                        voucherStatusInfo.ErrorMessage = ex.Message;

                        // -100 means the procedure never produced a return value; otherwise its
                        // code is kept even though mapping failed.
                        voucherStatusInfo.ResultCode = (int?)command.Parameters["@retValue"].Value ?? -100;

                        // Every input goes into the log line; null arguments show as empty text.
                        Log.Fatal(String.Format("Voucher:{0} VoucherStatus:{1} Kartica:{2} FK_OJ:{3} BrojKase:{4} FK_Kasir:{5} ID_Racuna:{6} RevertToActive:{7} ResultCode:{8} Poruka:{9} IP:{10}"
                            , voucher, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive, voucherStatusInfo.ResultCode, ex.Message
                            , ip
                            ));

                        return voucherStatusInfo;

                    }

                }
            }

        }

        /// <summary>
        /// Runs sp_LoyaltySetTransaction8000 with the receipt's identifiers, amounts and three
        /// collections turned into text. It then maps the card result the same way as GetCardInfo,
        /// including the article and payment point counters.
        /// </summary>
        public LoyaltyCardInfo SetTransaction(int sifraPreduzeca, int jezik_id, SetTransactionOnLine sto)
        {
            LoyaltyCardInfo loyaltyCardInfo = new LoyaltyCardInfo();

            using (SqlConnection connection = new SqlConnection(SqlConnectionString))
            {
                using (SqlCommand command = new SqlCommand("sp_LoyaltySetTransaction8000", connection))
                {

                    command.CommandType = CommandType.StoredProcedure;

                    command.CommandTimeout = Timeout;

                    command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = sifraPreduzeca;
                    command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = jezik_id;
                    // Bodovi is sent as a decimal.
                    command.Parameters.Add("@bodovi", SqlDbType.Decimal).Value = sto.Bodovi;

                    // A null or empty collection sends DBNull. Otherwise the text from the
                    // collection's GetString() is sent.
                    if (sto.StavkeRacuna == null || sto.StavkeRacuna.Count == 0)
                    {
                        command.Parameters.Add("@stavkeRacuna", SqlDbType.VarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@stavkeRacuna", SqlDbType.VarChar).Value = sto.StavkeRacuna.GetString();
                    }
                    // Payment types follow the same null-or-empty rule as the receipt items.
                    if (sto.TipoviPlacanjaOnLine == null || sto.TipoviPlacanjaOnLine.Count == 0)
                    {
                        command.Parameters.Add("@tipoviPlacanjaOnline", SqlDbType.VarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@tipoviPlacanjaOnline", SqlDbType.VarChar).Value = sto.TipoviPlacanjaOnLine.GetString();
                    }
                    // Coupon savings follow the same null-or-empty rule.
                    if (sto.UstedaPoKuponima == null || sto.UstedaPoKuponima.Count == 0)
                    {
                        command.Parameters.Add("@ustedaPoKuponima", SqlDbType.VarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@ustedaPoKuponima", SqlDbType.VarChar).Value = sto.UstedaPoKuponima.GetString();
                    }

                    // A blank card number is treated as absent, as in GetSetVoucherInfo.
                    if (String.IsNullOrWhiteSpace(sto.Card))
                    {
                        command.Parameters.Add("@Card", SqlDbType.NVarChar).Value = DBNull.Value;

                    }
                    else
                    {
                        command.Parameters.Add("@Card", SqlDbType.NVarChar).Value = sto.Card;
                    }

                    command.Parameters.Add("@Fk_OrgJed", SqlDbType.Int).Value = sto.Fk_OrgJed;
                    command.Parameters.Add("@BrojKase", SqlDbType.Int).Value = sto.BrojKase;
                    command.Parameters.Add("@DatumRacuna", SqlDbType.DateTime).Value = sto.DatumRacuna;

                    command.Parameters.Add("@BrojRacuna", SqlDbType.NVarChar).Value = sto.BrojRacuna;
                    command.Parameters.Add("@ID_Racuna", SqlDbType.UniqueIdentifier).Value = sto.ID_Racuna;
                    command.Parameters.Add("@Fk_Kartica", SqlDbType.Int).Value = sto.Fk_Kartica;
                    // @Fk_St_668 is always sent as the literal 6130, and SetTransactionRetry sends
                    // the same value.
                    command.Parameters.Add("@Fk_St_668", SqlDbType.Int).Value = 6130;
                    command.Parameters.Add("@Fk_Kasir", SqlDbType.Int).Value = sto.Fk_Kasir;
                    // The five amounts and the receipt counter below are taken from sto as they
                    // stand, with no conversion.
                    command.Parameters.Add("@TransakcijaIznos", SqlDbType.Decimal).Value = sto.TransakcijaIznos;
                    command.Parameters.Add("@TransakcijaIznosUkupan", SqlDbType.Decimal).Value = sto.TransakcijaIznosUkupan;
                    command.Parameters.Add("@TransakcijaIznosBezPopusta", SqlDbType.Decimal).Value = sto.TransakcijaIznosBezPopusta;
                    command.Parameters.Add("@TransakcijaIznosPreKartice", SqlDbType.Decimal).Value = sto.TransakcijaIznosPreKartice;
                    command.Parameters.Add("@TransakcijaIznosPosleKartice", SqlDbType.Decimal).Value = sto.TransakcijaIznosPosleKartice;
                    command.Parameters.Add("@TransakcijaBrojRacuna", SqlDbType.BigInt).Value = sto.TransakcijaBrojRacuna;
                    // Must be added before Fill so the return code can be read back afterwards.
                    command.Parameters.Add("@retValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                    DataSet myDataSet = new DataSet();

                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    try
                    {
                        adapter.Fill(myDataSet);
                        // Any table count other than two returns the fixed error text and sets no
                        // ResultCode.
                        if (myDataSet.Tables.Count != 2)
                        {
                            loyaltyCardInfo.ErrorMessage = "Greska na serveru!!!";
                            return loyaltyCardInfo;

                        }

                        // As in GetCardInfo, the last card row wins, and its vouchers come from
                        // the second table.
                        foreach (DataRow myRow in myDataSet.Tables[0].Rows)
                        {
                            int fk_card = myRow.Field<int>("FK_Card");

                            loyaltyCardInfo = new LoyaltyCardInfo()
                            {
                                CardNumber = myRow.Field<String>("CardNumber"),
                                Fk_Kartica = fk_card,
                                Points = new PointStatistics()
                                {
                                    PointsBeforeCurrentTransaction = myRow.Field<int>("PointsBeforeCurrentTransaction")
                                    ,
                                    PointsFromCurrentTransaction = myRow.Field<int>("PointsFromCurrentTransaction")
                                    ,
                                    UsedPoints = myRow.Field<int>("UsedPoints")
                                    ,
                                    TotalPoints = myRow.Field<int>("TotalPoints")
                                    ,
                                    PointsFromCurrentTransactionArticles = myRow.Field<int>("PointsFromCurrentTransactionArticles"),
                                    PointsFromCurrentTransactionPayments = myRow.Field<int>("PointsFromCurrentTransactionPayments")
                                },
                                VoucherStat = new VoucherStatistics()
                                {
                                    AvailableForIssue = myRow.Field<int>("AvailableForIssue")
                                    ,
                                    Issued = myRow.Field<int>("Issued")
                                    ,
                                    Total = myRow.Field<int>("Total")
                                    ,
                                    Used = myRow.Field<int>("Used")
                                },

                                Config = new LoyaltyCardHelperUtil.Configuration()
                                {
                                    CouponAcquisition = (CouponAcquisitionMode)Enum.Parse(typeof(CouponAcquisitionMode), myRow.Field<String>("ConfigurationCouponAcquisitionMode"))
                                },
                                Customer = new Customer()
                                {
                                    Name = myRow.Field<String>("Name"),
                                    PhoneNumber = myRow.Field<String>("PhoneNumber"),
                                },

                                CardStatus = (CardStatusType)Enum.Parse(typeof(CardStatusType), myRow.Field<String>("CardStatus")),

                                Discount = new DiscountInfo()
                                {
                                    DiscountType = myRow.Field<Int16>("TipPonasanjaPopusta")
                                    ,
                                    PeriodTurnover = myRow.Field<decimal>("UkupniObrtuPeriodu")
                                    ,
                                    DiscountPercent = myRow.Field<decimal>("ProcenatPopusta")
                                }
                            };

                            // For card 57 the filter is "FK_Card =57", which keeps only that
                            // card's vouchers.
                            foreach (var voucher in myDataSet.Tables[1].Select("FK_Card =" + fk_card.ToString()))
                            {
                                loyaltyCardInfo.Vouchers.Add(new Voucher()
                                {

                                    ID = voucher.Field<String>("ID"),
                                    VoucherStatus = (VoucherStatusType)Enum.Parse(typeof(VoucherStatusType), voucher.Field<String>("VoucherStatus")),
                                    AllowRepeat = voucher.Field<Boolean>("AllowRepeat"),
                                    Amount = voucher.Field<decimal>("Amount"),
                                    LengthCouponControl = voucher.Field<int>("LengthCouponControl"),
                                    ValidFrom = voucher.Field<DateTime>("ValidFrom"),
                                    ValidThru = voucher.Field<DateTime>("ValidThru"),
                                    MinValueOnReceipt = voucher.Field<decimal>("MinValueOnReceipt")

                                });

                            }

                        }
                        connection.Close();

                        // The return code is copied once Fill has read every result set; null maps
                        // to 0.
                        loyaltyCardInfo.ResultCode = (int?)command.Parameters["@retValue"].Value ?? 0;

                        return loyaltyCardInfo;


                    }

                    catch (Exception ex)
                    {
                        if (connection.State != ConnectionState.Closed)
                        {
                            connection.Close();
                        }

                        loyaltyCardInfo.ErrorMessage = ex.Message;

                        // -100 marks a failure before the procedure returned; otherwise the
                        // procedure's code is kept.
                        loyaltyCardInfo.ResultCode = (int?)command.Parameters["@retValue"].Value ?? -100;

                        // Fifteen values are logged. Each collection's GetString() is called
                        // again, and a null collection is logged as "". A non-null empty
                        // collection is logged through GetString(), even though DBNull was sent
                        // for it.
                        Log.Fatal(String.Format("Bodovi:{0} BrojKase:{1} BrojRacuna:{2} Card:{3} DatumRacuna:{4} Fk_Kartica:{5} Fk_Kasir:{6} Fk_OrgJed:{7} ID_Racuna:{8} StavkeRacuna:{9} TipoviPlacanjaOnLine:{10} UstedaPoKuponima:{11} ResultCode:{12} Poruka:{13} IP:{14}"
                            , sto.Bodovi, sto.BrojKase, sto.BrojRacuna, sto.Card, sto.DatumRacuna, sto.Fk_Kartica, sto.Fk_Kasir,
                            sto.Fk_OrgJed, sto.ID_Racuna, sto.StavkeRacuna == null ? "" : sto.StavkeRacuna.GetString(), sto.TipoviPlacanjaOnLine == null ? "" : sto.TipoviPlacanjaOnLine.GetString(),
                            sto.UstedaPoKuponima == null ? "" : sto.UstedaPoKuponima.GetString(), loyaltyCardInfo.ResultCode, ex.Message
                            , ip
                            ));

                        return loyaltyCardInfo;

                    }

                }
            }

        }

        /// <summary>
        /// Uses the same procedure as SetTransaction, but the items, payment types and coupon
        /// savings arrive as strings that are sent unchanged. TransakcijaIznos and
        /// TransakcijaIznosPosleKartice are not taken from their own fields of sto.
        /// </summary>
        public LoyaltyCardInfo SetTransactionRetry(int sifraPreduzeca, int jezik_id, SetTransactionOnLineRetry sto)
        {
            LoyaltyCardInfo loyaltyCardInfo = new LoyaltyCardInfo();

            using (SqlConnection connection = new SqlConnection(SqlConnectionString))
            {
                using (SqlCommand command = new SqlCommand("sp_LoyaltySetTransaction8000", connection))
                {

                    command.CommandType = CommandType.StoredProcedure;

                    command.CommandTimeout = Timeout;

                    command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = sifraPreduzeca;
                    command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = jezik_id;
                    command.Parameters.Add("@bodovi", SqlDbType.Decimal).Value = sto.Bodovi;

                    // Only a null or zero-length string becomes DBNull. A whitespace-only string
                    // is sent as it is.
                    if (sto.StavkeRacuna == null || sto.StavkeRacuna.Length == 0)
                    {
                        command.Parameters.Add("@stavkeRacuna", SqlDbType.VarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@stavkeRacuna", SqlDbType.VarChar).Value = sto.StavkeRacuna;
                    }
                    if (sto.TipoviPlacanjaOnLine == null || sto.TipoviPlacanjaOnLine.Length == 0)
                    {
                        command.Parameters.Add("@tipoviPlacanjaOnline", SqlDbType.VarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@tipoviPlacanjaOnline", SqlDbType.VarChar).Value = sto.TipoviPlacanjaOnLine;
                    }
                    if (sto.UstedaPoKuponima == null || sto.UstedaPoKuponima.Length == 0)
                    {
                        command.Parameters.Add("@ustedaPoKuponima", SqlDbType.VarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@ustedaPoKuponima", SqlDbType.VarChar).Value = sto.UstedaPoKuponima;
                    }

                    if (String.IsNullOrWhiteSpace(sto.Card))
                    {
                        command.Parameters.Add("@Card", SqlDbType.NVarChar).Value = DBNull.Value;

                    }
                    else
                    {
                        command.Parameters.Add("@Card", SqlDbType.NVarChar).Value = sto.Card;
                    }

                    command.Parameters.Add("@Fk_OrgJed", SqlDbType.Int).Value = sto.Fk_OrgJed;
                    command.Parameters.Add("@BrojKase", SqlDbType.Int).Value = sto.BrojKase;
                    command.Parameters.Add("@DatumRacuna", SqlDbType.DateTime).Value = sto.DatumRacuna;

                    command.Parameters.Add("@BrojRacuna", SqlDbType.NVarChar).Value = sto.BrojRacuna;
                    command.Parameters.Add("@ID_Racuna", SqlDbType.UniqueIdentifier).Value = sto.ID_Racuna;
                    command.Parameters.Add("@Fk_Kartica", SqlDbType.Int).Value = sto.Fk_Kartica;
                    // The same fixed 6130 that SetTransaction sends.
                    command.Parameters.Add("@Fk_St_668", SqlDbType.Int).Value = 6130;
                    command.Parameters.Add("@Fk_Kasir", SqlDbType.Int).Value = sto.Fk_Kasir;
                    // Always sent as zero in a retry, whatever sto holds.
                    command.Parameters.Add("@TransakcijaIznos", SqlDbType.Decimal).Value = Decimal.Zero;
                    command.Parameters.Add("@TransakcijaIznosUkupan", SqlDbType.Decimal).Value = sto.TransakcijaIznosUkupan;
                    command.Parameters.Add("@TransakcijaIznosBezPopusta", SqlDbType.Decimal).Value = sto.TransakcijaIznosBezPopusta;
                    command.Parameters.Add("@TransakcijaIznosPreKartice", SqlDbType.Decimal).Value = sto.TransakcijaIznosPreKartice;
                    // Receives sto.TransakcijaIznosUkupan, the same value sent as
                    // @TransakcijaIznosUkupan two lines up.
                    command.Parameters.Add("@TransakcijaIznosPosleKartice", SqlDbType.Decimal).Value = sto.TransakcijaIznosUkupan;
                    command.Parameters.Add("@TransakcijaBrojRacuna", SqlDbType.BigInt).Value = sto.TransakcijaBrojRacuna;
                    command.Parameters.Add("@retValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                    DataSet myDataSet = new DataSet();

                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    try
                    {
                        adapter.Fill(myDataSet);
                        // Same two-table rule; a mismatch returns the fixed error text without a
                        // ResultCode.
                        if (myDataSet.Tables.Count != 2)
                        {
                            loyaltyCardInfo.ErrorMessage = "Greska na serveru!!!";
                            return loyaltyCardInfo;

                        }

                        // Only the four base point counters are copied here.
                        // PointsFromCurrentTransactionArticles and
                        // PointsFromCurrentTransactionPayments keep their defaults, even though
                        // the procedure is the same one SetTransaction reads them from.
                        foreach (DataRow myRow in myDataSet.Tables[0].Rows)
                        {
                            int fk_card = myRow.Field<int>("FK_Card");

                            loyaltyCardInfo = new LoyaltyCardInfo()
                            {
                                CardNumber = myRow.Field<String>("CardNumber"),
                                Fk_Kartica = fk_card,
                                Points = new PointStatistics()
                                {
                                    PointsBeforeCurrentTransaction = myRow.Field<int>("PointsBeforeCurrentTransaction")
                                    ,
                                    PointsFromCurrentTransaction = myRow.Field<int>("PointsFromCurrentTransaction")
                                    ,
                                    UsedPoints = myRow.Field<int>("UsedPoints")
                                    ,
                                    TotalPoints = myRow.Field<int>("TotalPoints")
                                },
                                VoucherStat = new VoucherStatistics()
                                {
                                    AvailableForIssue = myRow.Field<int>("AvailableForIssue")
                                    ,
                                    Issued = myRow.Field<int>("Issued")
                                    ,
                                    Total = myRow.Field<int>("Total")
                                    ,
                                    Used = myRow.Field<int>("Used")
                                },

                                Config = new LoyaltyCardHelperUtil.Configuration()
                                {
                                    CouponAcquisition = (CouponAcquisitionMode)Enum.Parse(typeof(CouponAcquisitionMode), myRow.Field<String>("ConfigurationCouponAcquisitionMode"))
                                },
                                Customer = new Customer()
                                {
                                    Name = myRow.Field<String>("Name"),
                                    PhoneNumber = myRow.Field<String>("PhoneNumber"),
                                },

                                CardStatus = (CardStatusType)Enum.Parse(typeof(CardStatusType), myRow.Field<String>("CardStatus")),

                                Discount = new DiscountInfo()
                                {
                                    DiscountType = myRow.Field<Int16>("TipPonasanjaPopusta")
                                    ,
                                    PeriodTurnover = myRow.Field<decimal>("UkupniObrtuPeriodu")
                                    ,
                                    DiscountPercent = myRow.Field<decimal>("ProcenatPopusta")
                                }
                            };

                            // For card 57 the filter is "FK_Card =57", so only that card's
                            // vouchers are added.
                            foreach (var voucher in myDataSet.Tables[1].Select("FK_Card =" + fk_card.ToString()))
                            {
                                loyaltyCardInfo.Vouchers.Add(new Voucher()
                                {

                                    ID = voucher.Field<String>("ID"),
                                    VoucherStatus = (VoucherStatusType)Enum.Parse(typeof(VoucherStatusType), voucher.Field<String>("VoucherStatus")),
                                    AllowRepeat = voucher.Field<Boolean>("AllowRepeat"),
                                    Amount = voucher.Field<decimal>("Amount"),
                                    LengthCouponControl = voucher.Field<int>("LengthCouponControl"),
                                    ValidFrom = voucher.Field<DateTime>("ValidFrom"),
                                    ValidThru = voucher.Field<DateTime>("ValidThru"),
                                    MinValueOnReceipt = voucher.Field<decimal>("MinValueOnReceipt")

                                });

                            }

                        }
                        // As in SetTransaction, @retValue is copied into ResultCode at this point.
                        connection.Close();

                        // A missing return value maps to 0, the same as in the other methods.
                        loyaltyCardInfo.ResultCode = (int?)command.Parameters["@retValue"].Value ?? 0;

                        return loyaltyCardInfo;


                    }

                    catch (Exception ex)
                    {
                        if (connection.State != ConnectionState.Closed)
                        {
                            connection.Close();
                        }

                        loyaltyCardInfo.ErrorMessage = ex.Message;

                        // The fallback here is -1, whereas the other methods use -100 when the
                        // procedure produced no return value.
                        loyaltyCardInfo.ResultCode = (int?)command.Parameters["@retValue"].Value ?? -1;

                        // Same fields as the SetTransaction log line, but the strings are logged
                        // directly, with null shown as "".
                        Log.Fatal(String.Format("Bodovi:{0} BrojKase:{1} BrojRacuna:{2} Card:{3} DatumRacuna:{4} Fk_Kartica:{5} Fk_Kasir:{6} Fk_OrgJed:{7} ID_Racuna:{8} StavkeRacuna:{9} TipoviPlacanjaOnLine:{10} UstedaPoKuponima:{11} ResultCode:{12} Poruka:{13} IP:{14}"
                            , sto.Bodovi, sto.BrojKase, sto.BrojRacuna, sto.Card, sto.DatumRacuna, sto.Fk_Kartica, sto.Fk_Kasir,
                            sto.Fk_OrgJed, sto.ID_Racuna, sto.StavkeRacuna == null ? "" : sto.StavkeRacuna, sto.TipoviPlacanjaOnLine == null ? "" : sto.TipoviPlacanjaOnLine,
                            sto.UstedaPoKuponima == null ? "" : sto.UstedaPoKuponima, loyaltyCardInfo.ResultCode, ex.Message
                            , ip
                            ));

                        return loyaltyCardInfo;

                    }

                }
            }

        }

        /// <summary>
        /// Runs sp_GetSetVoucherInfo with the voucher code, optional status, org unit, register and
        /// cashier, plus revertToActive. It has no card or receipt parameter, and it expects
        /// exactly one table of voucher data.
        /// </summary>
        public VoucherStatusInfo GetSetVoucherInfoLite(int sifraPreduzeca, int jezik_id, String voucher, VoucherStatusType? voucherStatus = null
            , int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, Boolean revertToActive = false)
        {
            VoucherStatusInfo voucherStatusInfo = new VoucherStatusInfo();

            using (SqlConnection connection = new SqlConnection(SqlConnectionString))
            {
                using (SqlCommand command = new SqlCommand("sp_GetSetVoucherInfo", connection))
                {

                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = Timeout;

                    command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = sifraPreduzeca;
                    command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = jezik_id;

                    // A blank voucher code is sent as DBNull, the same as null.
                    if (String.IsNullOrWhiteSpace(voucher))
                    {
                        command.Parameters.Add("@voucher", SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@voucher", SqlDbType.NVarChar).Value = voucher;
                    }

                    if (!voucherStatus.HasValue)
                    {
                        command.Parameters.Add("@voucherStatus", SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        // The status goes over as its enum member name.
                        command.Parameters.Add("@voucherStatus", SqlDbType.NVarChar).Value = Enum.GetName(typeof(VoucherStatusType), voucherStatus);
                    }

                    if (!fk_kasir.HasValue)
                    {
                        command.Parameters.Add("@fk_kasir", SqlDbType.Int).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@fk_kasir", SqlDbType.Int).Value = fk_kasir.Value;
                    }

                    if (!fk_oj.HasValue)
                    {
                        command.Parameters.Add("@fk_oj", SqlDbType.Int).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@fk_oj", SqlDbType.Int).Value = fk_oj.Value;
                    }
                    if (!brojkase.HasValue)
                    {
                        command.Parameters.Add("@brojkase", SqlDbType.Int).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@brojkase", SqlDbType.Int).Value = brojkase.Value;
                    }

                    // Always sent as a bit.
                    command.Parameters.Add("@revertToActive", SqlDbType.Bit).Value = revertToActive;

                    command.Parameters.Add("@retValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;


                    DataSet myDataSet = new DataSet();

                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    try
                    {
                        adapter.Fill(myDataSet);
                        // Exactly one table is required. Any other count returns the fixed error
                        // text with no ResultCode and no log entry.
                        if (myDataSet.Tables.Count != 1)
                        {
                            voucherStatusInfo.ErrorMessage = "Greska na serveru!!!";
                            return voucherStatusInfo;
                        }

                        // Only voucher fields are mapped. BrojKase, SifraOJ, NazivOJ, Kasir,
                        // Points and VoucherStat keep their defaults and no vouchers are attached.
                        // With several rows the last one wins.
                        foreach (DataRow myRow in myDataSet.Tables[0].Rows)
                        {
                            voucherStatusInfo = new VoucherStatusInfo()
                            {
                                DatumPromene = myRow.Field<DateTime>("DatumPromene"),
                                VoucherStatus = (VoucherStatusType)Enum.Parse(typeof(VoucherStatusType), myRow.Field<String>("VoucherStatus")),
                                Amount = myRow.Field<decimal>("Amount"),
                                LengthCouponControl = myRow.Field<int>("LengthCouponControl"),
                                ValidFrom = myRow.Field<DateTime>("ValidFrom"),
                                ValidThru = myRow.Field<DateTime>("ValidThru"),
                                MinValueOnReceipt = myRow.Field<decimal>("MinValueOnReceipt"),
                                SerialNumber = myRow.Field<String>("SerialNumber"),
                            };
                        }
                        connection.Close();

                        
                        // The return code is read after Fill; null maps to 0.
                        voucherStatusInfo.ResultCode = (int?)command.Parameters["@retValue"].Value ?? 0;

                        return voucherStatusInfo;


                    }

                    catch (Exception ex)
                    {
                        if (connection.State != ConnectionState.Closed)
                        {
                            connection.Close();
                        }

                        voucherStatusInfo.ErrorMessage = ex.Message;

                        // -100 when the procedure never produced a return value.
                        voucherStatusInfo.ResultCode = (int?)command.Parameters["@retValue"].Value ?? -100;

                        // This log line has only the voucher, status, revert flag, result code,
                        // message and ip. The org unit, register and cashier arguments are not
                        // included.
                        Log.Fatal(String.Format("Voucher:{0} VoucherStatus:{1} RevertToActive:{2} ResultCode:{3} Poruka:{4} IP:{5}"
                            , voucher, voucherStatus, revertToActive, voucherStatusInfo.ResultCode, ex.Message
                            , ip
                            ));
                        return voucherStatusInfo;
                    }

                }
            }

        }
    }

}
