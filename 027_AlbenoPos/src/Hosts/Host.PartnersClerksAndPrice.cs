/*
 * Reads point-of-sale data from SQL Server for the host: partners, clerks, article prices with
 * discounts and loyalty rules, receipt headers and items, promotion details and the bill-closing
 * mapping, and it writes single receipt-header values. Most methods share the `connection` field:
 * they create it on first use, open it if needed, run one stored procedure through a
 * `SqlDataAdapter`, and call `Stop()` before returning. The procedure's `RETURN_VALUE` decides the
 * outcome: zero means the result sets are copied into caller-supplied objects or lists and `null`
 * is returned, and any other value or an exception yields an `Errors` object.
 * `VratiPodatakExecuteText` and `InsertRacunZaglavljePodatak` open and dispose their own
 * `SqlConnection` instead, and `GetFkOrgUnit` closes the shared connection itself rather than
 * calling `Stop()`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.SCO;
using log4net;
using Albeno.Fiscal.Common;
using Albeno.Pos;
using Albeno.Pos.Devices;
using Newtonsoft.Json;

namespace Albeno.Pos.Hosts
{
    partial class Host
    {
        /// <summary>
        /// Turns a semicolon-separated promotion string into a `PromoL1`, returning null for any
        /// input it cannot use, so callers only need a null check. For example "10;5;1" gives Start
        /// 10, Step 5 and Gratis true, and "10;5;0 " gives Gratis false after trimming. "10;5" has
        /// too few parts, "10;0;1" has a non-positive Step, and "a;5;1" fails to parse, so all
        /// three return null.
        /// </summary>
        private PromoL1 ParsePromoSms(string promoL1)
        {
            try
            {
                string[] s = promoL1.Split(';');
                // At least three fields are required, and any fields after the third are ignored.
                if (s.Length > 2)
                {
                    PromoL1 p = new PromoL1();
                    p.Start = decimal.Parse(s[0], Digits.Neutral);
                    p.Step = decimal.Parse(s[1], Digits.Neutral);
                    // Only the exact text "1" after trimming counts as true, so "true" or "2" give
                    // false.
                    p.Gratis = s[2].Trim().Equals("1");
                    // A Step of zero or less is treated as unusable, so the parsed object is
                    // dropped and null is returned.
                    if (p.Step > 0)
                        return p;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Runs the given SQL text on a fresh connection and returns the first column of the first
        /// row, which may be null. On any exception the exception's message string is returned
        /// instead of a value, so a caller that expects a string result cannot tell a failure from
        /// data by type alone.
        /// </summary>
        public object VratiPodatakExecuteText(string executeText)
        {
            object rValue = null;
            SqlConnection sqlConnection = new SqlConnection(connectionString);
            try
            {
                using (SqlCommand sqlCommand = new SqlCommand(executeText, sqlConnection))
                {
                    sqlCommand.CommandType = CommandType.Text;
                    // The timeout is in seconds, so this lets the command run for practically
                    // unlimited time.
                    sqlCommand.CommandTimeout = int.MaxValue - 1;
                    if (sqlConnection.State != ConnectionState.Open)
                        sqlConnection.Open();
                    rValue = sqlCommand.ExecuteScalar();
                }
            }
            catch (Exception exception)
            {
                rValue = exception.Message;
            }
            finally
            {
                if (sqlConnection.State != ConnectionState.Closed)
                    sqlConnection.Close();

                sqlConnection.Dispose();
            }
            return rValue;
        }

        /// <summary>
        /// Loads the bill-closing to discount-type pairs from `sp_GetBillClosingMapConfiguration`
        /// into the caller's list, replacing what was there. Returns null on success. Otherwise it
        /// returns an `Errors` whose `Ptr` is the procedure's non-zero return value, or -1 or -2
        /// after an exception.
        /// </summary>
        public Errors GetBillClosingMapConfiguration(IList<BillClosingMapper> configuratedList)
        {
            Errors errors = new Errors(0);
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting GetBillClosingMapConfiguration...");
            }
            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                SqlCommand sqlCommand = new SqlCommand("sp_GetBillClosingMapConfiguration", connection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet ds = new DataSet();
                sqlDataAdapter.Fill(ds);
                // The list is cleared only after `Fill` succeeds. A non-zero return value
                // therefore leaves it empty, while an exception thrown by `Fill` leaves the old
                // entries in place.
                configuratedList.Clear();
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    foreach (DataRow dataRow in ds.Tables[0].Rows)
                    {

                        if (Logger.Log.IsInfoEnabled)
                        {
                            Logger.Log.InfoFormat("Populate GetBillClosingMapConfiguration...new BillClosingMapper({0},{1})", dataRow["BillClosingTypeMap"], dataRow["DiscountTypeMap"]);
                        }
                        // Both columns are stored as strings, and a database null becomes an empty
                        // string through `ToString`.
                        configuratedList.Add(new BillClosingMapper(dataRow["BillClosingTypeMap"].ToString(), dataRow["DiscountTypeMap"].ToString()));
                    }
                    Stop();
                    return null;
                }
            }
            catch (Exception ex)
            {
                errors.Message = ex.Message;
                // A `SqlException` with error number 17 is reported as -1, and every other
                // exception as -2, so callers can separate that case from general failures.
                errors.Ptr = ((ex is SqlException && ((SqlException)ex).Number == 17) ? -1 : -2);
                Logger.Log.Error(string.Format("Error on GetBillClosingMapConfiguration. {0}", ex.Message), ex);
            }
            Stop();
            // Reached both after an exception and when the return value is non-zero. In the second
            // case `errors.Message` was never set, so the log line carries whatever default
            // `Errors(0)` holds.
            Logger.Log.Error("Error on GetBillClosingMapConfiguration. (general) >> " + errors.Message);
            return errors;
        }

        /// <summary>
        /// Builds one `TRANSACTION_ITEM_PRODUCT_INPUT` per receipt line of the given receipt GUID
        /// and attaches to each the promotions that apply to that line. Items are appended to the
        /// caller's list without clearing it. Returns null on success and an `Errors` carrying the
        /// return value or the exception message otherwise.
        /// </summary>
        public Errors GetTransactionItemProductInput(Guid ReceiptId, List<IxdaTia.TelmeTec.TRANSACTION_ITEM_PRODUCT_INPUT> transactionItemProductInput)
        {
            Errors errors = new Errors(0);
            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                SqlCommand sqlCommand = new SqlCommand("sp_GetRacunStavkaAkcija", connection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@pk_Guid", SqlDbType.UniqueIdentifier).Value = ReceiptId;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet ds = new DataSet();
                sqlDataAdapter.Fill(ds);

                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    IxdaTia.TelmeTec.TRANSACTION_ITEM_PRODUCT_INPUT product = null;
                    // The second result set holds promotions for all lines. Its default view is
                    // re-filtered once per item instead of grouping the rows in advance.
                    var itemsPromotions = ds.Tables[1].DefaultView;
                    foreach (DataRow productPromotion in ds.Tables[0].Rows)
                    {
                        short redniBrojStavke = Converter.Convert2Short(productPromotion["RedniBrojStavke"]);
                        product = new IxdaTia.TelmeTec.TRANSACTION_ITEM_PRODUCT_INPUT();
                        product.price = Converter.Convert2Decimal(productPromotion["ProdajnaCena"]);
                        product.productCode = productPromotion["StaraSifraArtikla"].ToString();
                        List<IxdaTia.TelmeTec.TRANSACTION_ITEM_PRODUCT_PROMOTION_INPUT> promotionCodes = new List<IxdaTia.TelmeTec.TRANSACTION_ITEM_PRODUCT_PROMOTION_INPUT>();
                        itemsPromotions.RowFilter = String.Format("{0} = {1}", "RedniBrojStavke", redniBrojStavke);
                        foreach (DataRowView promotion in itemsPromotions)
                        {
                            promotionCodes.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_PRODUCT_PROMOTION_INPUT()
                            {
                                discountAmount = Converter.Convert2Decimal(promotion["IznosPopusta"]),
                                promotionCode = promotion["Fk_Akcija"].ToString(),
                                promotionTypeId = Converter.Convert2Int(promotion["TipAkcije"])
                            });
                        }
                        product.promotionCodes = promotionCodes;
                        product.quantity = Converter.Convert2Decimal(productPromotion["Kolicina"]);
                        product.regularPrice = Converter.Convert2Decimal(productPromotion["CenaCenovnik"]);
                        product.taxPercentage = Converter.Convert2Decimal(productPromotion["ProcenatPoreza"]);
                        // Items already added stay in the caller's list if a later row throws, so
                        // after an error the list can be partly filled.
                        transactionItemProductInput.Add(product);
                    }
                    Stop();
                    return null;
                }
            }
            catch (Exception e)
            {
                errors.Message = e.Message;
            }
            Stop();
            return errors;
        }

        /// <summary>
        /// Searches partners without the VAT filter.
        /// </summary>
        public Errors Partners(Search search)
        {
            return Partners(search, false);
        }

        /// <summary>
        /// Looks up business partners matching `search.What` for the current user's company,
        /// language and business year, and appends one `Search.Result` per row to `search.Results`.
        /// When `filterVat` is true an extra filter parameter is sent and the
        /// `Sifra_Stat_Stav_Alfa` column is read. Returns null on success and an `Errors`
        /// otherwise.
        /// </summary>
        public Errors Partners(Search search, bool filterVat)
        {
            Errors errors = new Errors(0);
            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                SqlCommand sqlCommand = new SqlCommand("sp_posGlobalPartner", connection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
                sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
                sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = User.Point.Sector.Unit.Year;
                sqlCommand.Parameters.Add("@param", SqlDbType.NVarChar, 100).Value = search.What;
                // The filter parameter is omitted entirely when false, so the procedure falls back
                // to its own default for it rather than receiving an explicit 0.
                if (filterVat)
                {
                    sqlCommand.Parameters.Add("@filter_fk_st_727", SqlDbType.Bit).Value = filterVat;
                }
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet ds = new DataSet();
                sqlDataAdapter.Fill(ds);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    foreach (DataRow dataRow in ds.Tables[0].Rows)
                    {
                        bool pdvZapis = false;

                        string adresa;

                        // Each optional column is read inside its own try so that a result set
                        // lacking the column still yields a partner, with that field empty, 0 or
                        // false.
                        try
                        {
                            adresa = dataRow["Adresa"].ToString();
                        }
                        catch
                        {
                            adresa = string.Empty;
                        }

                        string pTT_Broj;

                        try
                        {
                            pTT_Broj = dataRow["Ptt_Broj"].ToString();
                        }
                        catch
                        {
                            pTT_Broj = string.Empty;
                        }

                        string mesto;

                        try
                        {
                            mesto = dataRow["Mesto"].ToString();
                        }
                        catch
                        {
                            mesto = string.Empty;
                        }

                        long p1;

                        try
                        {
                            // P1 is parsed as a 64-bit number for `PartnerInfo`. An empty, null or
                            // non-numeric value, for example "AB12", becomes 0, while the raw text
                            // is still passed to the result below.
                            p1 = long.Parse(dataRow["P1"].ToString());
                        }
                        catch
                        {
                            p1 = 0;
                        }

                        string naziv = dataRow["naziv"].ToString();

                        string sifraStatStavAlfa;

                        try
                        {
                            // Stays empty when the VAT filter is off, even if the column is
                            // present, and also when the value is a database null.
                            sifraStatStavAlfa = !filterVat || dataRow["Sifra_Stat_Stav_Alfa"] == DBNull.Value ? string.Empty : dataRow["Sifra_Stat_Stav_Alfa"].ToString();
                        }
                        catch
                        {
                            sifraStatStavAlfa = string.Empty;
                        }

                        try
                        {
                            // A non-boolean or missing value gives false, meaning the partner is
                            // not treated as VAT-exempt.
                            pdvZapis = (bool)dataRow["OslobodjenPDV"];
                        }
                        catch
                        {
                            pdvZapis = false;
                        }

                        // `pk_id`, `sifra`, `naziv` and `Blokiran` are read without a guard, so if
                        // one of them is missing or has another type the whole search fails with
                        // an `Errors` result. The null check uses column position 3 while the text
                        // is read by name, so this relies on P1 being the fourth column.
                        Search.Result result = new Search.Result((int)dataRow["pk_id"], (int)dataRow["sifra"], dataRow["naziv"].ToString(),
                            dataRow.IsNull(3) ? (string)null : (string)dataRow["P1"].ToString(), (object[])null, new PartnerInfo(naziv, adresa, pTT_Broj, mesto, p1, sifraStatStavAlfa, pdvZapis));
                        // Blocked partners are still listed but disabled.
                        result.Enabled = !(bool)dataRow["Blokiran"];
                        search.Results.Add(result);
                    }
                    Stop();
                    return null;
                }
            }
            catch (Exception e)
            {
                errors.Message = e.Message;
            }
            Stop();
            return errors;
        }

        /// <summary>
        /// Fills the caller's list with the clerks returned by `sp_GetClerks` for the current
        /// cashier, org unit and work session, each with their count and value totals. The int
        /// result comes from the first cell of the second result set. If the return value is
        /// non-zero it returns 0 and adds nothing, and if an exception occurs it adds one default
        /// clerk built from the logged-in user and returns 0.
        /// </summary>
        public int GetClerks(IList<IClerk> clerks)
        {
            int rValue = 0;
            Errors errors = new Errors(0);
            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                SqlCommand sqlCommand = new SqlCommand("sp_GetClerks", connection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
                sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
                sqlCommand.Parameters.Add("@Fk_Kasir", SqlDbType.Int).Value = User.Ptr;
                sqlCommand.Parameters.Add("@Fk_OrgJedinica", SqlDbType.Int).Value = User.Point.Sector.Ptr;
                sqlCommand.Parameters.Add("@Fk_PrijavaRada", SqlDbType.BigInt).Value = user.Session.Ptr;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet ds = new DataSet();
                sqlDataAdapter.Fill(ds);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    Clerk clerk;
                    foreach (DataRow dataRow in ds.Tables[0].Rows)
                    {
                        clerk = new Clerk();
                        clerk.Ptr = Converter.Convert2Int((dataRow["Pk_Id"]));
                        clerk.IdClerk = dataRow["SifraRadnika"].ToString();
                        clerk.NameClerk = dataRow["ime"].ToString();
                        clerk.LastNameClerk = dataRow["prezime"].ToString();
                        clerk.Defaultni = Converter.Convert2Bool(dataRow["Defaultni"]);
                        // The quantity column is converted through int before being widened to
                        // decimal, so any fractional part of the database value is lost.
                        clerk.TotalCount = (decimal)Converter.Convert2Int(dataRow["Kolicina"]);
                        clerk.TotalValue = Converter.Convert2Decimal(dataRow["Vrednost"]);
                        clerks.Add(clerk);
                    }
                    // This runs after all clerks were added. An empty second result set throws
                    // here and takes the exception path, which appends the fallback clerk to a
                    // list that already holds the loaded ones.
                    rValue = Converter.Convert2Int(ds.Tables[1].Rows[0][0]);
                    Stop();
                    return rValue;
                }
            }
            catch (Exception ex)
            {
                // The fallback lets callers always find at least one default clerk after a
                // failure: the current user with zero totals.
                Clerk clerk = new Clerk();
                clerk.Ptr = this.User.Ptr;
                clerk.NameClerk = this.User.Name;
                clerk.LastNameClerk = string.Empty;
                clerk.TotalCount = 0;
                clerk.TotalValue = 0;
                clerk.Defaultni = true;
                clerks.Add(clerk);
                errors.Message = ex.Message;
                // The local `errors` value is discarded, so callers only see 0 and the possibly
                // extended list, and never the message.
                rValue = 0;
            }
            Stop();
            return rValue;
        }

        /// <summary>
        /// Looks up the org unit of a POS terminal from the company code and terminal number, and
        /// returns 0 when no row exists or anything fails. Callers cannot tell "not found" from an
        /// error.
        /// </summary>
        public int GetFkOrgUnit(int companyCode, int posNumber)
        {
            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                SqlCommand sqlCommand = new SqlCommand("sp_PosGetOrgJedKaseLocal", connection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = companyCode;
                sqlCommand.Parameters.Add("@brojKase", SqlDbType.Int).Value = posNumber;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet ds = new DataSet();
                try
                {
                    sqlDataAdapter.Fill(ds);
                    if (ds.Tables[0].Rows.Count == 0)
                        return 0;
                    // Only the first row is used. The `(int)` cast throws on a database null,
                    // which the inner catch logs before 0 is returned.
                    return (int)ds.Tables[0].Rows[0]["fk_OrgJed"];
                }
                catch (Exception e)
                {
                    Logger.Log.Error(string.Format("Cannot get FkOrgUnit. {0}", e.Message), e);
                }
                finally
                {
                    // This method closes the shared connection directly instead of calling
                    // `Stop()`, on both the success and the error path.
                    if (connection.State != ConnectionState.Closed)
                        connection.Close();
                }
            }
            catch
            {
                //ignored
            }
            return 0;
        }
        /// <summary>
        /// Loads one article's price data through `sp_posGetArtikal_Cenovnik` into `record`. It
        /// sets the fiscal trade item, flags, ids, count and percentage discounts, and, depending
        /// on `enableLoyaltyPriceCheck`, the loyalty discount rules. Through the ref parameters it
        /// also reports the loyalty card type and a matching comparator. Returns null on success,
        /// and otherwise an `Errors` with the non-zero return value or the exception message. An
        /// exception partway through can leave `record` partly updated.
        /// </summary>
        public Errors Price(ReceiptRecord record, int records, int unit, int lang, int year, string buffer, int id, int pricer, int fkOrgUnit, int enableLoyaltyPriceCheck, ref ILoyaltySeriesComparator loyaltyComparatorPrice, ref LoyaltyCardType loyaltyCardType)
        {
            Errors errors = new Errors(0);
            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                SqlCommand sqlCommand = new SqlCommand("sp_posGetArtikal_Cenovnik", connection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@tip", SqlDbType.Int).Value = records;
                sqlCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
                // A null search text is sent as a database null instead of an empty string.
                sqlCommand.Parameters.Add("@param1", SqlDbType.NVarChar, 100).Value = buffer == null ? (object)DBNull.Value : buffer;
                sqlCommand.Parameters.Add("@param2", SqlDbType.Int).Value = id;
                sqlCommand.Parameters.Add("@VrstaAkcionogCenovnika", SqlDbType.Int).Value = pricer;
                sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = fkOrgUnit;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet ds = new DataSet();
                sqlDataAdapter.Fill(ds);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // Only the first row of the first result set is used. An empty set throws here
                    // and ends in the general catch.
                    DataRow dataRow = ds.Tables[0].Rows[0];

                    // The PLU is made non-negative with `Math.Abs`, and the same `cena` value is
                    // passed in two price positions. When the result set has no
                    // `MpcFixedPriceDiscount` column, 0 is used instead.
                    record.Fiscal = new Albeno.Pos.Devices.TradeItem(Math.Abs((int)dataRow["plu"]), dataRow["nazivArt"].ToString(), (decimal)dataRow["cena"], (decimal)dataRow["cena"], (byte)(int)dataRow["Tarifa_Fiskalna"], dataRow["nazivArt"].ToString(), Converter.Convert2Decimal(dataRow.Table.Columns.Contains("MpcFixedPriceDiscount") ? dataRow["MpcFixedPriceDiscount"] : 0), string.Empty, string.Empty, string.Empty, string.Empty);

                    record.Fiscal.DisplayQuantityAlways = System.Convert.ToInt32(dataRow["ZaVagu"]) == 1;
                    // Flags are rebuilt from zero so no bits from an earlier lookup survive on a
                    // reused record. Worked values: a deposit item that can be sold alone with
                    // `ZaVagu` 0 gets 1|16 = 17, a non-deposit item with `ZaVagu` 1 gets 2|4 = 6,
                    // and one with `ZaVagu` 2 gets 2.
                    record.Flags = 0L;
                    if ((bool)dataRow["daLiKaucija"])
                    {
                        record.Flags |= 1L;
                        // Bit 16 is only considered for deposit items. Note the column is cast as
                        // a short.
                        if ((short)dataRow["DaliAmbalazaMozeSamostalno"] == 1)
                            record.Flags |= 16L;
                    }
                    // Any `ZaVagu` value other than 1 or 2 adds no bits. Value 1 is also what sets
                    // `DisplayQuantityAlways` above.
                    switch ((int)dataRow["ZaVagu"])
                    {
                        case 1:
                            record.Flags |= 2L | 4L;
                            break;
                        case 2:
                            record.Flags |= 2L;
                            break;
                    }
                    record.Id = (int)dataRow["sifraArt"];
                    // The record price is taken from the trade item, which received `cena`.
                    record.Price = record.Fiscal.Price;
                    record.Ptr = (int)dataRow["fk_artikal"];
                    // `VaziZa` is read here, but a zero value is only replaced by 1 after the
                    // loyalty type is resolved.
                    record.Count = (decimal)dataRow["VaziZa"];
                    try
                    {
                        // A missing column leaves an empty string rather than failing the lookup.
                        record.LoyaltyCardsDiscount = dataRow["LoyaltyKarticeParametar"].ToString();
                    }
                    catch
                    {
                        record.LoyaltyCardsDiscount = string.Empty;
                    }
                    // Card type resolution order: start with Loyalty, switch to Internal if
                    // `KoristimInterneKarticeKaoLoyalty` is true, then let `KoristimTipLoyaltyWeb`
                    // 1 or 2 override that with SuperCard or GarraNor. A missing or null column
                    // keeps whatever was chosen before it, so a row with the internal flag true
                    // and web type 2 ends as GarraNor.
                    loyaltyCardType = LoyaltyCardType.Loyalty;

                    try
                    {
                        if ((bool)dataRow["KoristimInterneKarticeKaoLoyalty"])
                        {
                            loyaltyCardType = LoyaltyCardType.Internal;
                        }
                    }
                    catch { }

                    try
                    {
                        if (((int)dataRow["KoristimTipLoyaltyWeb"]) == 1)
                        {
                            loyaltyCardType = LoyaltyCardType.SuperCard;
                        }

                        if (((int)dataRow["KoristimTipLoyaltyWeb"]) == 2)
                        {
                            loyaltyCardType = LoyaltyCardType.GarraNor;
                        }
                    }
                    catch { }

                    // The comparator is always created from the final card type on the success
                    // path. On failure neither ref argument is reassigned after the point of the
                    // exception.
                    loyaltyComparatorPrice = new LoyaltySeriesComparatorFactory().Create(loyaltyCardType);

                    // A zero count is normalized to 1 so the record never carries a zero count.
                    if (record.Count == 0)
                        record.Count = 1;
                    decimal discountPercent = (decimal)dataRow["procPopusta"];
                    // Only percentages strictly between 0 and 100 are kept. Both 0 and 100 are
                    // skipped, so a 100 percent row yields no discount item. The article's own
                    // percentage is added with -1 as its first argument.
                    if (discountPercent > 0 && discountPercent < 100)
                        record.Discounts.Add(new ReceiptRecord.DiscountItem(-1, discountPercent));

                    // Each row of the second result set adds a discount item using the row's first
                    // column and its percentage in the second column, under the same exclusive 0
                    // to 100 range check.
                    foreach (DataRow dataRow2 in ds.Tables[1].Rows)
                    {
                        discountPercent = (decimal)dataRow2[1];

                        if (discountPercent > 0 && discountPercent < 100)
                            record.Discounts.Add(new ReceiptRecord.DiscountItem((decimal)dataRow2[0], discountPercent));
                    }

                    var loyaltyDict = new Dictionary<int, DiscountParameters>();
                    var loyaltyCardsDict = new Dictionary<int, DiscountParameters>();
                    // The loyalty rules are optional. Any failure in this block, such as a missing
                    // result set or a duplicate `Pk_Id` rejected by `Dictionary.Add`, skips the
                    // `AddRange` below, so the record gets no loyalty discounts at all while the
                    // price itself still succeeds.
                    try
                    {
                        if (enableLoyaltyPriceCheck > 0)
                        {
                            // The fifth result set defines one rule per `Pk_Id`. `Id` is left at
                            // its default when `fk_Akcija_Loyalty` is null.
                            foreach (DataRow dataRow2 in ds.Tables[4].Rows)
                            {
                                var tempDiscountParameters = new DiscountParameters();
                                tempDiscountParameters.AcModel = (int)dataRow2["ModelAC_Loyalty"];
                                tempDiscountParameters.Price = (decimal)dataRow2["cena_Loyalty"];
                                tempDiscountParameters.Percent = (decimal)dataRow2["ProcPopustaPoAkciji_Loyalty"];
                                if (dataRow2["fk_Akcija_Loyalty"] != DBNull.Value)
                                {
                                    tempDiscountParameters.Id = (int)dataRow2["fk_Akcija_Loyalty"];
                                }
                                loyaltyDict.Add((int)dataRow2["Pk_Id"], tempDiscountParameters);
                            }

                            // Series rows from the fourth result set attach to the rule with the
                            // matching `ID_LoyaltyAkcije`. Rows with no matching rule are ignored.
                            foreach (DataRow dataRow2 in ds.Tables[3].Rows)
                            {
                                foreach (var kv in loyaltyDict)
                                {
                                    if (kv.Key == (int)dataRow2["ID_LoyaltyAkcije"])
                                    {
                                        kv.Value.LoyaltySeries.Add(dataRow2["Serija"].ToString());
                                        break;
                                    }
                                }
                            }

                            // Club cards from the third result set are attached the same way. A
                            // failure here is swallowed separately, so the rules and series
                            // already collected are still added.
                            try
                            {
                                foreach (DataRow dataRow3 in ds.Tables[2].Rows)
                                {
                                    foreach (var kv in loyaltyDict)
                                    {
                                        if (kv.Key == (int)dataRow3["ID_LoyaltyAkcije"])
                                        {
                                            kv.Value.LoyaltyClubCards.Add(dataRow3["CardClub"].ToString());
                                            break;
                                        }
                                    }
                                }
                            }
                            catch { }

                            // Rules are added in dictionary enumeration order after series and
                            // cards are attached, and appended to whatever `LoyaltyDiscounts` the
                            // record already had.
                            record.LoyaltyDiscounts.AddRange(loyaltyDict.Values);
                        }
                    }
                    catch { }

                    try
                    {
                        // Only the value 2 also reads card-specific rules from the sixth result
                        // set. It is built like the loyalty rules above but without series or club
                        // cards. Any failure drops all of them together.
                        if (enableLoyaltyPriceCheck == 2)
                        {
                            foreach (DataRow dataRow3 in ds.Tables[5].Rows)
                            {
                                DiscountParameters tempDiscountParameters = new DiscountParameters();
                                tempDiscountParameters.AcModel = (int)dataRow3["ModelAC_Loyalty"];
                                tempDiscountParameters.Price = (decimal)dataRow3["cena_Loyalty"];
                                tempDiscountParameters.Percent = (decimal)dataRow3["ProcPopustaPoAkciji_Loyalty"];
                                if (dataRow3["fk_Akcija_Loyalty"] != DBNull.Value)
                                {
                                    tempDiscountParameters.Id = (int)dataRow3["fk_Akcija_Loyalty"];
                                }
                                loyaltyCardsDict.Add((int)dataRow3["Pk_Id"], tempDiscountParameters);
                            }
                            record.LoyaltyCardsDiscounts.AddRange(loyaltyCardsDict.Values);
                        }
                    }
                    catch { }
                    Stop();
                    return null;
                }
            }
            catch (Exception exception)
            {
                errors.Message = exception.Message;
            }
            Stop();
            return errors;
        }

        /// <summary>
        /// Stores one typed value for a receipt header through `sp_posInsertRacunZaglavljePodatak`
        /// on a private connection, logging it at info level. Returns null on success and an
        /// `Errors` built from the message on a `SqlException`.
        /// </summary>
        public Errors InsertRacunZaglavljePodatak(long ptr, InsertRacunZaglavljePodatakType type, string buffer)
        {
            SqlConnection sqlConnection = new SqlConnection(connectionString);
            // Opening happens outside the try, so a connection failure propagates to the caller as
            // an exception instead of an `Errors` result.
            if (sqlConnection.State != ConnectionState.Open)
                sqlConnection.Open();
            SqlCommand sqlCommand = new SqlCommand("sp_posInsertRacunZaglavljePodatak", sqlConnection);
            sqlCommand.CommandType = CommandType.StoredProcedure;
            sqlCommand.CommandTimeout = 60;
            sqlCommand.Parameters.Add("@Fk_RacunZaglavlje", SqlDbType.BigInt).Value = ptr;
            sqlCommand.Parameters.Add("@Fk_St_652", SqlDbType.Int).Value = (int)type;
            sqlCommand.Parameters.Add("@Podatak", SqlDbType.NVarChar, 100).Value = buffer;
            // The return value parameter is declared so the procedure call matches its signature,
            // but it is never read after execution.
            sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            try
            {
                sqlCommand.ExecuteNonQuery();
                Logger.Log.InfoFormat("Logger - sp_posInsertRacunZaglavljePodatak: Fk_RacunZaglavlje {0},Fk_St_652 {1},Podatak {2}", ptr, (int)type, buffer);
                return null;
            }
            catch (SqlException ex)
            {
                Logger.Log.Warn("Error while logging - sp_posInsertRacunZaglavljePodatak", ex);
                return new Errors(ex.Message);
            }
            finally
            {
                // Disposing closes the private connection on both the success path and the
                // `SqlException` path.
                sqlConnection.Dispose();
            }
        }

        /// <summary>
        /// Loads a stored receipt by its id: the header fields into `documentReceiptHeader` and one
        /// `DocumentReceiptItem` per line appended to `documentReceiptItems`. Returns null on
        /// success, an `Errors(152)` when the procedure returns non-zero, and an `Errors` with the
        /// exception message otherwise.
        /// </summary>
        public Errors ReceiptHeaderAndItems(long idReceipt, DocumentReceiptHeader documentReceiptHeader, IList<DocumentReceiptItem> documentReceiptItems)
        {
            Errors errors = new Errors(0);
            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                SqlCommand sqlCommand = new SqlCommand("sp_PosStavkeRacuna", connection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
                sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;

                sqlCommand.Parameters.Add("@FkZaglavljeRacuna", SqlDbType.BigInt).Value = idReceipt;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet ds = new DataSet();
                sqlDataAdapter.Fill(ds);
                int returnValue = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (returnValue == 0)
                {
                    // Header values are taken from the first row of the first result set with
                    // strict casts. An empty set or a type mismatch, such as `BrojKase` not being
                    // a smallint, throws and is reported through the catch.
                    documentReceiptHeader.Pk_Id = (long)ds.Tables[0].Rows[0]["Pk_Id"];
                    documentReceiptHeader.BrojRacuna = (long)ds.Tables[0].Rows[0]["BrojRacuna"];
                    documentReceiptHeader.Fk_PrijavaRada = (long)ds.Tables[0].Rows[0]["Fk_PrijavaRada"];
                    documentReceiptHeader.Pk_Guid = (Guid)ds.Tables[0].Rows[0]["Pk_Guid"];
                    documentReceiptHeader.Fk_Orgjed = (int)ds.Tables[0].Rows[0]["Fk_Orgjed"];
                    documentReceiptHeader.BrojKase = (short)ds.Tables[0].Rows[0]["BrojKase"];
                    // The two fiscal identifier fields become empty strings when they are database
                    // null.
                    documentReceiptHeader.IKOF = ds.Tables[0].Rows[0]["IKOF"].ToString();
                    documentReceiptHeader.JIKR = ds.Tables[0].Rows[0]["JIKR"].ToString();
                    foreach (DataRow dataRow2 in ds.Tables[1].Rows)
                    {
                        // Any null among these item columns makes the cast throw. Items added
                        // before that stay in the caller's list.
                        documentReceiptItems.Add(new DocumentReceiptItem((int)dataRow2["Pk_Id"], (int)dataRow2["fk_artikal"], (decimal)dataRow2["kolicina"]
                            , (decimal)dataRow2["prodajnacena"], (int)dataRow2["fk_poreskastopa"], (int)dataRow2["sifraPS"], (decimal)dataRow2["prPorez"]
                            , (decimal)dataRow2["prPorStopa"], (decimal)dataRow2["cenaBezPopusta"], (int)dataRow2["fk_artikalEan"]));
                    }
                    Stop();
                    return null;
                }
                // A non-zero procedure result is replaced by the fixed code 152, so the
                // procedure's own value is not passed on.
                errors = new Errors(152);
            }
            catch (Exception exception)
            {
                errors.Message = exception.Message;
            }
            Stop();
            return errors;
        }
    }
}
