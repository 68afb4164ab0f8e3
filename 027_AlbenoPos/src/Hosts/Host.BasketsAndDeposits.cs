/*
 * Loads and saves basket and deposit data for the point-of-sale host, either by forwarding to a
 * Server object or by calling SQL Server stored procedures over the shared connection field. Most
 * public methods are thin wrappers that pass the logged-in user's unit, sector, language and year
 * from User.Point.Sector to Server, and most of them return error 153 when no Server is set. The
 * basket-filling methods first let Server, Wpos or Spos fill a basket, then query each item by id
 * and attach a fiscal TradeItem, tax data and deposit flags from the returned row. The deposit
 * methods read or record deposit transactions for a cashier. Throughout, a null Errors means
 * success, and once a method is using the connection it calls Stop before each return.
 */
namespace Albeno.Pos.Hosts
{
    using Albeno.Pos.Devices;
    using Albeno.Pos.ProfitApp;
    using Albeno.Pos.SCO;
    using static Albeno.Pos.Search;
    using Albeno.Pos.UI.Forms;
    using Basket = Albeno.Pos.Basket;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    internal partial class Host
    {
        /// <summary>
        /// Reads the header data for a receipt and its void receipt into the two helper objects.
        /// When Server is set the whole call goes to it; otherwise the local stored procedure is
        /// used, so this path works without a Server, unlike the wrappers below.
        /// </summary>
        public Errors GetRacunZaglavljeProfitAppOnBacks(Guid receipt, Albeno.Pos.ProfitApp.BacksLocalHelperProfitAppBase backsHelper, Guid voidReceiptGuid, Albeno.Pos.ProfitApp.BacksLocalHelperProfitAppBase backsVoidHelper)
        {
            if (Server != null)
                return Server.GetRacunZaglavljeProfitAppOnBacks(receipt, backsHelper, voidReceiptGuid, backsVoidHelper);
            else
                return GetRacunZaglavljeProfitAppOnBacksLocals(receipt, backsHelper, voidReceiptGuid, backsVoidHelper);
        }

        private Errors GetRacunZaglavljeProfitAppOnBacksLocals(Guid receipt, Albeno.Pos.ProfitApp.BacksLocalHelperProfitAppBase backsHelper, Guid voidReceiptGuid, Albeno.Pos.ProfitApp.BacksLocalHelperProfitAppBase backsVoidHelper)
        {
            // Ptr starts at 0 and is overwritten by the procedure's return value, so a nonzero
            // return code reaches the caller unchanged inside the returned Errors.
            Errors errors = new Errors(0);

            try
            {
                // The connection field is created lazily and reopened when it is not Open, so it
                // is shared and reused by every SQL method in this class.
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                SqlCommand comm = new SqlCommand("sp_GetRacunZaglavljeProfitAppOnBacks", connection);
                comm.CommandType = CommandType.StoredProcedure;
                comm.CommandTimeout = 60;

                comm.Parameters.Add("@GUID", SqlDbType.UniqueIdentifier).Value = receipt;
                comm.Parameters.Add("@GUID_BACKS", SqlDbType.UniqueIdentifier).Value = voidReceiptGuid;
                // The procedure's integer return code is read through this parameter after Fill; 0
                // means the lookup succeeded.
                comm.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter adapter = new SqlDataAdapter(comm);
                DataSet set = new DataSet();

                // Fill can bring back two result sets: Tables[0] for the receipt and, optionally,
                // Tables[1] for the void receipt.
                adapter.Fill(set);

                errors.Ptr = int.Parse(comm.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // Only the first row of each result set is used; extra rows are ignored.
                    if (set.Tables[0].Rows.Count > 0)
                    {
                        DataRow row = set.Tables[0].Rows[0];

                        // The helper is filled in place, so the caller must pass a non-null object
                        // and read the values from it after a null return.
                        backsHelper.Pk_Id = row["Pk_Id"].Convert2Long();
                        backsHelper.TransactionId_ProfitApp = row["TransactionId"].Convert2Long();
                        backsHelper.CashBackBase_ProfitApp = row["CashBackBase"].Convert2Decimal();
                        backsHelper.CashBack_ProfitApp = row["CashBack"].Convert2Decimal();
                        backsHelper.TransactionFlag_ProfitApp = (ProfitAppRequestType)row["TransactionFlag"].Convert2Int();
                        backsHelper.TransactionFee = row["TransactionFee"].Convert2Decimal();
                        backsHelper.ID_Code_ProfitApp = row["ID_Code"].ToString();
                        backsHelper.RequestId = row["RequestId"].ToString();
                        backsHelper.ProfitAppAmount = row["ProfitAppAmount"].Convert2Decimal();
                        backsHelper.TransactionIdReference_ProfitApp = row["TransactionIdReference"].Convert2Long();

                        // The second helper is touched only when a second result set with at least
                        // one row comes back, so with no void data it keeps whatever values it
                        // already had.
                        if (set.Tables.Count > 1 && set.Tables[1].Rows.Count > 0)
                        {
                            row = set.Tables[1].Rows[0];
                            backsVoidHelper.Pk_Id = row["Pk_Id"].Convert2Long();
                            backsVoidHelper.TransactionId_ProfitApp = row["TransactionId"].Convert2Long();
                            backsVoidHelper.CashBackBase_ProfitApp = row["CashBackBase"].Convert2Decimal();
                            backsVoidHelper.CashBack_ProfitApp = row["CashBack"].Convert2Decimal();
                            backsVoidHelper.TransactionFlag_ProfitApp = (ProfitAppRequestType)row["TransactionFlag"].Convert2Int();
                            backsVoidHelper.TransactionFee = row["TransactionFee"].Convert2Decimal();
                            backsVoidHelper.ID_Code_ProfitApp = row["ID_Code"].ToString();
                            backsVoidHelper.RequestId = row["RequestId"].ToString();
                            backsVoidHelper.ProfitAppAmount = row["ProfitAppAmount"].Convert2Decimal();
                            backsVoidHelper.TransactionIdReference_ProfitApp = row["TransactionIdReference"].Convert2Long();
                        }

                        // Success returns null rather than the Errors object, as the wrappers
                        // expect.
                        Stop();
                        return null;
                    }
                    // A zero return code with no header row becomes error 126, so the caller can
                    // tell "found nothing" apart from a procedure failure.
                    errors.Ptr = 126;
                }
            }
            catch (Exception err)
            {
                // On an exception only the Message is set; Ptr keeps the last value assigned (0 if
                // the failure came before the return code was read).
                errors.Message = err.Message;
            }
            Stop();
            return errors;
        }

        /// <summary>
        /// Forwards an export of the basket with the user's unit, sector, language, year and user
        /// id; there is no local fallback, so a missing Server gives error 153.
        /// </summary>
        public Errors BasketExport(Basket basket, string comment, string documentTypeCode)
        {
            if (Server != null)
                return Server.BasketExport(basket, (int)User.Point.Sector.Unit.Ptr, (int)User.Point.Sector.Ptr, User.Point.Sector.Unit.Lang, User.Point.Sector.Unit.Year, User.Ptr, comment, documentTypeCode);
            else
                return new Errors(153);
        }

        /// <summary>
        /// Same forwarding shape as BasketExport, with a CartContext instead of a document type
        /// code.
        /// </summary>
        public Errors Basket(Basket basket, string comment, CartContext cartContext)
        {
            if (Server != null)
                return Server.Basket(basket, (int)User.Point.Sector.Unit.Ptr, (int)User.Point.Sector.Ptr, User.Point.Sector.Unit.Lang, 
                    User.Point.Sector.Unit.Year, User.Ptr, comment, cartContext);
            else
                return new Errors(153);
        }

        /// <summary>
        /// Lets the caller name the header and detail stored procedures that Server should use for
        /// this basket and partner.
        /// </summary>
        public Errors Basket (Basket basket, string comment, int Partner, string storedprocedureHeader, string storedprocedureDetails)
        {
            if (Server != null)
                return Server.Basket(basket, (int)User.Point.Sector.Unit.Ptr, (int)User.Point.Sector.Ptr, User.Point.Sector.Unit.Lang, User.Point.Sector.Unit.Year, User.Ptr, comment, Partner, storedprocedureHeader, storedprocedureDetails);
            else
                return new Errors(153);
        }

        /// <summary>
        /// Passes only the unit id with the partner, not the sector, language or year.
        /// </summary>
        public Errors PartnerDays(BasketWpos basket, int partner)
        {
            if (Server != null)
                return Server.PartnerDays(basket, (int)User.Point.Sector.Unit.Ptr, partner);
            else
                return new Errors(153);
        }

        /// <summary>
        /// Loads a stored document into results; unlike the basket-saving overloads, no year or
        /// user id is sent.
        /// </summary>
        public Errors Basket(ResultCollection results, string comment, long documentNo)
        {
            if (Server != null)
                return Server.Basket(results, (int)User.Point.Sector.Unit.Ptr, (int)User.Point.Sector.Ptr, User.Point.Sector.Unit.Lang, comment, documentNo);
            else
                return new Errors(153);
        }

        /// <summary>
        /// Fills a basket from Server by id and then prices each item locally. If Server is
        /// missing, error 153 is returned; if Server returns any Errors, that is passed back as is.
        /// Only a null result from Server leads to the SQL item lookup.
        /// </summary>
        public Errors Basket(Basket basket, int ptr)
        {
            Errors errors = Server == null ? new Errors(153) : Server.Basket(basket, (int)User.Point.Sector.Unit.Ptr, ptr);
            if (errors != null)
                return errors;

            // An empty basket after loading is error 158, and Stop is not called because the
            // connection has not been used yet.
            if (basket.Items.Count == 0)
                return new Errors(158);

            errors = new Errors(0);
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

                // One command object is built once and reused for every item, with only @param2
                // and possibly @VrstaAkcionogCenovnika changed per call, so a basket of n items
                // makes n round trips.
                SqlCommand comm = new SqlCommand("sp_posGetArtikal2", connection);
                comm.CommandType = CommandType.StoredProcedure;
                comm.CommandTimeout = 60;
                comm.Parameters.Add("@tip", SqlDbType.Int).Value = 1;
                comm.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
                comm.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
                comm.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = User.Point.Sector.Unit.Year;
                // @param1 is sent as NULL while @param2 carries the item id, so items are looked
                // up by id rather than by text.
                comm.Parameters.Add("@param1", SqlDbType.NVarChar, 100).Value = DBNull.Value;
                comm.Parameters.Add("@param2", SqlDbType.Int);
                comm.Parameters.Add("@fk_kartica", SqlDbType.Int).Value = DBNull.Value;
                comm.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = User.Point.Sector.Ptr;
                comm.Parameters.Add("@VrstaAkcionogCenovnika", SqlDbType.Int).Value = 0;
                comm.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;


                SqlDataAdapter adapter = new SqlDataAdapter(comm);
                DataSet set = new DataSet();
                // Each item is enriched in place: deposit flags, draft flags, a fiscal TradeItem,
                // tariff and tax percentage all come from the first row of its lookup.
                foreach (Basket.Item item in basket.Items)
                {
                    comm.Parameters["@param2"].Value = item.Ptr;
                    if (!item.IsOnLinePrice)
                    {
                        // Items without an online price are looked up with the sector's Pricer as
                        // @VrstaAkcionogCenovnika; the parameter starts at 0.
                        comm.Parameters["@VrstaAkcionogCenovnika"].Value = User.Point.Sector.Pricer;
                    }
                    if (set.Tables.Count > 0)
                    {
                        // Clearing before each Fill is needed because Fill into an existing table
                        // adds rows, so without it Rows[0] would still be the first item's row for
                        // every later item.
                        set.Tables.Clear();
                    }
                    adapter.Fill(set);

                    errors.Ptr = int.Parse(comm.Parameters["RETURN_VALUE"].Value.ToString());
                    // Any nonzero return code for any item stops the loop and becomes error 158,
                    // discarding the procedure's own code; items already handled keep their new
                    // data.
                    if (errors.Ptr != 0)
                    {
                        Stop();
                        return new Errors(158);
                    }
                    // An empty result table makes Rows[0] throw, which ends in the catch with the
                    // exception message.
                    DataRow row = set.Tables[0].Rows[0];
                    // These direct unboxing casts require exact column types (bit, smallint, int,
                    // decimal); a DBNull or a different type throws and fails the whole call.
                    if ((bool)row["daLiKaucija"])
                    {
                        // Bit 1 marks a deposit item and bit 16 is added only for deposit items
                        // whose packaging may be sold alone; OR keeps bits already set, so with
                        // Flags 0 and both conditions true the result is 17.
                        item.Flags |= 1L;
                        if ((short)row["DaliAmbalazaMozeSamostalno"] == 1)
                        {
                            item.Flags |= 16L;
                        }
                    }

                    // The fiscal printer name format comes from the point's static items setting
                    // and is applied to this row.
                    string formatedName = TradeItem.TradeItemNameFormat(row, User.Point.StaticItems.GetInteger(StaticItemType.DisplayItemNameOnFiscalPrinterFormat));
                    string tagFiscal = string.Empty;
                    try
                    {
                        // Indexing a column that is not in the row throws, so a result set without
                        // ItemTagFiscal falls back to an empty tag instead of failing the item.
                        tagFiscal = row["ItemTagFiscal"].ToString();
                    }
                    catch
                    {
                        tagFiscal = string.Empty;
                    }

                    IDraftItemFlags flags = new DraftItemFlagsFactory().Create(row);
                    item.DraftItemFlags = flags;
                    if (!item.IsOnLinePrice)
                    {


                        // Without an online price, the fiscal item takes both prices and the
                        // discount percent from the database row. Math.Abs turns a negative plu
                        // such as -42 into 42; a plu of int.MinValue makes Math.Abs throw and
                        // fails the call.
                        item.Fiscal = new TradeItem((int)Math.Abs((int)row["plu"]), row["nazivArt"].ToString(),
                            (decimal)row["cena"], (decimal)row["CenaCenovnik"],
                            (byte)(int)row["Tarifa_Fiskalna"], formatedName,
                            (row.Table.Columns.Contains("MpcFixedPriceDiscount") ? row["MpcFixedPriceDiscount"].Convert2Decimal() : 0),
                            tagFiscal, row["Stara_Sifra"].ToString(), row["JME"].ToString(),
                            row["Barkod"].ToString()
                            );

                        item.Fiscal.DiscountPercent = (decimal)row["ProcPopustaPoAkciji"];
                    }
                    else
                    {
                        // With an online price, the basket item's own PriceOff and Price and its
                        // Off percent are kept, and only names, tax rate, codes, unit and barcode
                        // come from the row.
                        item.Fiscal = new TradeItem((int)Math.Abs((int)row["plu"]), row["nazivArt"].ToString(),
                            item.PriceOff, item.Price,
                            (byte)(int)row["Tarifa_Fiskalna"], formatedName,
                            (row.Table.Columns.Contains("MpcFixedPriceDiscount") ? row["MpcFixedPriceDiscount"].Convert2Decimal() : 0),
                            tagFiscal, row["Stara_Sifra"].ToString(), row["JME"].ToString(),
                            row["Barkod"].ToString()
                            );

                        item.Fiscal.DiscountPercent = item.Off;
                    }
                    // ZaVagu equal to 1 makes the fiscal item show its quantity even when it would
                    // otherwise be omitted.
                    item.Fiscal.DisplayQuantityAlways = Convert.ToInt32(row["ZaVagu"]) == 1;
                    // Both the tax rate reference and its percentage are stored on the item; the
                    // fiscal tax code above is a separate byte value.
                    item.Tariff = (int)row["fk_PoreskaStopaDatum"];
                    item.TaxPercentage = (decimal)row["Poreska_Stopa"];
                }
                Stop();
                return null;
            }
            catch (Exception err)
            {
                // The returned Errors carries the exception message with the last Ptr read, which
                // is 0 unless a nonzero code was hit before the exception.
                errors.Message = err.Message;
            }
            Stop();
            return errors;
        }

        /// <summary>
        /// Lists documents available for refund in the user's unit and sector; results is filled by
        /// Server.
        /// </summary>
        public Errors GetAvailableDocumentsRefund(ResultCollection results)
        {
            if (Server != null)
                return Server.GetAvailableDocumentsRefund(results, (int)User.Point.Sector.Unit.Ptr, (int)User.Point.Sector.Ptr, User.Point.Sector.Unit.Lang);
            else
                return new Errors(153);
        }

        /// <summary>
        /// Same call shape as the document list, for sectors available for refund.
        /// </summary>
        public Errors GetAvailableSectorRefund(ResultCollection results)
        {
            if (Server != null)
                return Server.GetAvailableSectorRefund(results, (int)User.Point.Sector.Unit.Ptr, (int)User.Point.Sector.Ptr, User.Point.Sector.Unit.Lang);
            else
                return new Errors(153);
        }

        /// <summary>
        /// includeAll is passed through to Server unchanged together with the partner id.
        /// </summary>
        public Errors Basket(ResultCollection results, int partner, bool includeAll)
        {
            if (Server != null)
                return Server.Basket(results, (int)User.Point.Sector.Unit.Ptr, (int)User.Point.Sector.Ptr, User.Point.Sector.Unit.Lang, partner, includeAll);
            else
                return new Errors(153);
        }

        public Errors Basket(ResultCollection results, long documentNo)
        {
            if (Server != null)
                return Server.Basket(results, (int)User.Point.Sector.Unit.Ptr, (int)User.Point.Sector.Ptr, User.Point.Sector.Unit.Lang, documentNo);
            else
                return new Errors(153);
        }

        /// <summary>
        /// Adds a document type to the lookup by document number.
        /// </summary>
        public Errors Basket(ResultCollection results, long documentNo, string documentType)
        {
            if (Server != null)
                return Server.Basket(results, (int)User.Point.Sector.Unit.Ptr, (int)User.Point.Sector.Ptr, User.Point.Sector.Unit.Lang, documentNo, documentType);
            else
                return new Errors(153);
        }

        /// <summary>
        /// Searches employees by text; searchType is passed through to Server, which decides how
        /// the text is matched.
        /// </summary>
        public Errors Employee(ResultCollection results, string parameterSearch, short searchType)
        {
            if (Server != null)
            {
                return Server.Employee(results, (int)User.Point.Sector.Unit.Ptr, User.Point.Sector.Unit.Lang,
                    parameterSearch, searchType);
            }
            else
            {
                return new Errors(153);
            }
        }

         /// <summary>
         /// Saves a basket for an employee through the named header and detail procedures, passing
         /// documentLink so Server can tie the document to a receipt.
         /// </summary>
         public Errors Employee(Basket basket, int idemployee, string storedprocedureHeader, string storedprocedureDetails,
            string comment,  IWposDocument2ReceiptLink documentLink)
         {
             if (Server != null)
             {
                 return Server.Employee(basket, (int)User.Point.Sector.Unit.Ptr, (int)User.Point.Sector.Ptr, User.Point.Sector.Unit.Lang, User.Point.Sector.Unit.Year, User.Ptr, idemployee,
                     storedprocedureHeader, storedprocedureDetails, comment, documentLink);
             }
             else
             {
                 return new Errors(153);
             }
                
         }



         /// <summary>
         /// Fills a BasketWpos from Wpos and then prices each item locally. A missing Wpos gives
         /// 0x99, which is 153, the same code the Server wrappers use. Unlike Basket(Basket, int)
         /// this path uses sp_posGetArtikal without a price list type, always keeps the item's own
         /// prices, and also totals the basket.
         /// </summary>
         public Errors BasketWpos (BasketWpos basket)
        {
            // Wpos receives its own Sector, while the SQL lookup below uses the user's sector for
            // @fk_OrgJed.
            Errors errors = (Wpos == null) ? new Errors(0x99) : Wpos.Basket(basket, (int)User.Point.Sector.Unit.Ptr,Wpos.Sector);
            if (errors != null)
            {
                return errors;
            }
            if (basket.Items.Count == 0)
            {
                // An empty basket, a nonzero lookup code and an exception all end in 0xe5 (229),
                // so the caller cannot tell them apart by code.
                return new Errors(0xe5);
            }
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
                SqlCommand selectCommand = new SqlCommand("sp_posGetArtikal", connection) {
                    CommandType = CommandType.StoredProcedure,
                    CommandTimeout = 60
                };
                selectCommand.Parameters.Add("@tip", SqlDbType.Int).Value = 1;
                selectCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
                selectCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
                selectCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = User.Point.Sector.Unit.Year;
                selectCommand.Parameters.Add("@param1", SqlDbType.NVarChar, 100).Value = DBNull.Value;
                selectCommand.Parameters.Add("@param2", SqlDbType.Int);
                selectCommand.Parameters.Add("@fk_kartica", SqlDbType.Int).Value = DBNull.Value;
                selectCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = User.Point.Sector.Ptr;
                selectCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
                DataSet dataSet = new DataSet();
                // Total restarts at 0.00 (scale 2), so the sum keeps at least two decimal places,
                // for example 0.00 + 1.5 = 1.50.
                basket.Total = new decimal(0, 0, 0, false, 2);
                foreach (BasketWpos.Item item in basket.Items)
                {
                    selectCommand.Parameters["@param2"].Value = item.Ptr;
                    if (dataSet.Tables.Count > 0)
                    {
                        // Cleared before each Fill so Tables[0].Rows[0] belongs to the current
                        // item and not to an earlier one.
                        dataSet.Tables.Clear();
                    }
                    adapter.Fill(dataSet);
                    int returnValue = int.Parse(selectCommand.Parameters["RETURN_VALUE"].Value.ToString());
                    if (returnValue != 0)
                    {
                        Stop();
                        return new Errors(0xe5);
                    }
                    DataRow row = dataSet.Tables[0].Rows[0];
                    if ((bool) row["daLiKaucija"])
                    {
                        item.Flags |= (long)1;
                        if (((short) row["DaliAmbalazaMozeSamostalno"]) == 1)
                        {
                            item.Flags |= (long)0x10;
                        }
                    }
                    // PriceOff is rounded to two places before the item's Total is added;
                    // decimal.Round uses banker's rounding, so 2.345 becomes 2.34 and 2.355
                    // becomes 2.36.
                    item.PriceOff = decimal.Round(item.PriceOff, 2);
                    basket.Total += item.Total;
                    string nameFiscalPrinter = Albeno.Pos.Devices.TradeItem.TradeItemNameFormat(row, User.Point.StaticItems.GetInteger(StaticItemType.DisplayItemNameOnFiscalPrinterFormat));
                    string tagFiscal = string.Empty;
                    try
                    {
                        tagFiscal = row["ItemTagFiscal"].ToString();
                    }
                    catch
                    {
                        tagFiscal = string.Empty;
                    }
                    // Unit of measure and barcode are read defensively like the tag, falling back
                    // to empty strings when the column is missing.
                    string uOM = null;
                    try
                    {
                        uOM = row["JME"].ToString();
                    }
                    catch
                    {
                        uOM = string.Empty;
                    }
                    string barcode = null;
                    try
                    {
                        barcode = row["BarKod"].ToString();
                    }
                    catch
                    {
                        barcode = string.Empty;
                    }
                    // The fiscal item always uses the basket item's prices; the row contributes
                    // the plu, names, tax code, optional fixed discount, tag, old code, unit and
                    // barcode.
                    item.Fiscal = new Albeno.Pos.Devices.TradeItem(Math.Abs((int) row["plu"]), row["nazivArt"].ToString(), item.PriceOff, item.Price, (byte)(int) row["Tarifa_Fiskalna"], nameFiscalPrinter, (row.Table.Columns.Contains("MpcFixedPriceDiscount") ? row["MpcFixedPriceDiscount"].Convert2Decimal() : 0), tagFiscal, row["Stara_Sifra"].ToString(), uOM, barcode);
                    item.Fiscal.DiscountPercent = item.Off;
                    item.Fiscal.DisplayQuantityAlways = Convert.ToInt32(row["ZaVagu"]) == 1;
                    item.Tariff = (int) row["fk_PoreskaStopaDatum"];
                    // CenaWpos overrides the fixed price discount only when the column exists and
                    // holds a decimal; otherwise the value passed to the constructor stays.
                    try
                    {
                        item.Fiscal.FixedPriceDiscount = (decimal)row["CenaWpos"];
                    }
                    catch
                    {
                    }
                }
                Stop();
                return null;
            }
            catch (Exception exception)
            {
                // errors is always null here, since any non-null result from Wpos was returned
                // before the try.
                if (errors != null)
                {
                    errors.Message = exception.Message;
                }
            }
            Stop();
            return new Errors(0xe5);
        }

        /// <summary>
        /// Same flow as BasketWpos but driven by Spos, and the fiscal items get empty unit of
        /// measure and barcode instead of values from the row.
        /// </summary>
        public Errors BasketSpos(BasketSpos basket)
        {
            // 0x99 is 153, returned when no Spos is set; a non-null Errors from Spos is passed
            // straight back.
            Errors errors = (Spos == null) ? new Errors(0x99) : Spos.Basket(basket, (int)User.Point.Sector.Unit.Ptr, Spos.Sector);
            if (errors != null)
            {
                return errors;
            }
            if (basket.Items.Count == 0)
            {
                return new Errors(0xe5);
            }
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
                SqlCommand selectCommand = new SqlCommand("sp_posGetArtikal", connection)
                {
                    CommandType = CommandType.StoredProcedure,
                    CommandTimeout = 60
                };
                selectCommand.Parameters.Add("@tip", SqlDbType.Int).Value = 1;
                selectCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
                selectCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
                selectCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = User.Point.Sector.Unit.Year;
                selectCommand.Parameters.Add("@param1", SqlDbType.NVarChar, 100).Value = DBNull.Value;
                selectCommand.Parameters.Add("@param2", SqlDbType.Int);
                selectCommand.Parameters.Add("@fk_kartica", SqlDbType.Int).Value = DBNull.Value;
                selectCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = User.Point.Sector.Ptr;
                selectCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
                DataSet dataSet = new DataSet();
                basket.Total = new decimal(0, 0, 0, false, 2);
                foreach (BasketSpos.Item item in basket.Items)
                {
                    selectCommand.Parameters["@param2"].Value = item.Ptr;
                    if (dataSet.Tables.Count > 0)
                    {
                        // Cleared so that Rows[0] below is the row for this item only.
                        dataSet.Tables.Clear();
                    }
                    adapter.Fill(dataSet);
                    int returnValue = int.Parse(selectCommand.Parameters["RETURN_VALUE"].Value.ToString());
                    if (returnValue != 0)
                    {
                        Stop();
                        return new Errors(0xe5);
                    }
                    DataRow row = dataSet.Tables[0].Rows[0];
                    if ((bool)row["daLiKaucija"])
                    {
                        item.Flags |= (long)1;
                        if (((short)row["DaliAmbalazaMozeSamostalno"]) == 1)
                        {
                            item.Flags |= (long)0x10;
                        }
                    }
                    // Rounded to two decimals with banker's rounding before the item's Total is
                    // added to the basket total.
                    item.PriceOff = decimal.Round(item.PriceOff, 2);
                    basket.Total += item.Total;
                    string nameFiscalPrinter = Albeno.Pos.Devices.TradeItem.TradeItemNameFormat(row, User.Point.StaticItems.GetInteger(StaticItemType.DisplayItemNameOnFiscalPrinterFormat));
                    string tagFiscal = string.Empty;
                    try
                    {
                        tagFiscal = row["ItemTagFiscal"].ToString();
                    }
                    catch
                    {
                        tagFiscal = string.Empty;
                    }
                    // The last two arguments are empty strings, so unit and barcode are never
                    // taken from the row on this path.
                    item.Fiscal = new Albeno.Pos.Devices.TradeItem(Math.Abs((int)row["plu"]), row["nazivArt"].ToString(), item.PriceOff, item.Price,
                        (byte)(int)row["Tarifa_Fiskalna"]
                        , nameFiscalPrinter,
                        (row.Table.Columns.Contains("MpcFixedPriceDiscount") ? row["MpcFixedPriceDiscount"].Convert2Decimal() : 0),
                        tagFiscal, row["Stara_Sifra"].ToString(),
                        string.Empty, string.Empty);

                    item.Fiscal.DiscountPercent = item.Off;
                    item.Fiscal.DisplayQuantityAlways = Convert.ToInt32(row["ZaVagu"]) == 1;
                    item.Tariff = (int)row["fk_PoreskaStopaDatum"];
                }
                Stop();
                return null;
            }
            catch (Exception exception)
            {
                if (errors != null)
                {
                    errors.Message = exception.Message;
                }
            }
            Stop();
            return new Errors(0xe5);
        }

        /// <summary>
        /// Reads, for the point's current date and the given cashier, the difference, in and out
        /// amounts from the first row of the first result set. On success all three out values come
        /// from the database; on any failure they are set to 0 and error 0x53 (83) is returned
        /// after the error is logged.
        /// </summary>
        public Errors GetDepositInOut(out decimal amountDifference, out decimal amountIn, out decimal amountOut, int user)
        {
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

                SqlCommand comm = new SqlCommand("sp_posGetDnevniRacunFinTransakcija_Kolekcija", connection);
                comm.CommandType = CommandType.StoredProcedure;
                comm.CommandTimeout = 60;
                comm.Parameters.Add("@datum", SqlDbType.DateTime).Value = User.Point.Date;
                comm.Parameters.Add("@fk_Kasir", SqlDbType.Int).Value = user;

                SqlDataAdapter adapter = new SqlDataAdapter(comm);
                DataSet set = new DataSet();

                adapter.Fill(set);
                // A result with no rows, a missing column or a non-decimal value throws here and
                // takes the failure path, so partial values are never returned.
                amountDifference = (decimal)set.Tables[0].Rows[0]["Razlika"];
                amountIn = (decimal)set.Tables[0].Rows[0]["Ulaz"];
                amountOut = (decimal)set.Tables[0].Rows[0]["Izlaz"];

                Stop();
                return null;
            }
            catch (Exception err)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.GetDepositInOut()", err);
            }

            Stop();
            amountDifference = 0;
            amountIn = 0;
            amountOut = 0;
            return new Errors(0x53);
        }

        /// <summary>
        /// Runs the insert procedure named by the configuration with the parameters it supplies,
        /// then hands the raw result set to the configuration to build its slip. Success is a
        /// return code of exactly 0, unlike SetDeposit, which needs a code above 0.
        /// </summary>
        public Errors SetDepositOnSpecials(IDepositOnSpecialsInsert configuration)
        {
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

                SqlCommand comm = new SqlCommand(configuration.InsertProcedure, connection);
                comm.CommandType = CommandType.StoredProcedure;
                comm.CommandTimeout = 60;

                IList<SqlParameter> collection = configuration.GetParameters();
                // A SqlParameter can belong to only one command's collection, so the parameters
                // returned here must not already be attached to another command; otherwise Add
                // throws and the call fails with 0x53.
                foreach (SqlParameter param in collection)
                {
                    comm.Parameters.Add(param);
                }
                comm.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter adapter = new SqlDataAdapter(comm);
                DataSet set = new DataSet();

                adapter.Fill(set);
                // The slip is prepared before the return code is checked, so it also runs when the
                // procedure reports a nonzero code.
                configuration.PrepareSlip(set);

                // Any nonzero code, and any exception, both fall through to error 0x53, so the
                // caller gets no detail beyond the log.
                long handle = long.Parse(comm.Parameters["RETURN_VALUE"].Value.ToString());
                if (handle == 0)
                {
                    Stop();
                    return null;
                }
            }
            catch (Exception err)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.SetDepositOnSpecials()", err);
            }

            Stop();
            return new Errors(0x53);
        }

        /// <summary>
        /// Records a deposit transaction with no tag data by passing null for both tags.
        /// </summary>
        public Errors SetDeposit(int deposit, decimal amount, int user)
        {
            return SetDeposit(deposit, amount, user, null, null);
        }

        /// <summary>
        /// Records a deposit transaction with one tag; the second tag stays null.
        /// </summary>
        public Errors SetDeposit(int deposit, decimal amount, int user, Payment.Tag tag)
        {
            return SetDeposit(deposit, amount, user, tag, null);
        }

        /// <summary>
        /// Inserts one transaction row for the current session and cashier, with up to two optional
        /// tags. The transaction time is taken from the local clock at the moment of the call. A
        /// return code above 0 is success and gives null; 0, a negative code or an exception gives
        /// 0x53 (83).
        /// </summary>
        public Errors SetDeposit(int deposit, decimal amount, int user, Payment.Tag tag, Payment.Tag tag2)
        {
            try
            {
                // The call is logged before the connection is touched, so every attempt appears in
                // the info log even when it later fails.
                OnLogger.OnInfoLog(string.Format("SetDeposit method invoke. sifra_FinansijskaTransakcija: {0}, fk_PrijavaRada: {1}, iznos: {2}, fk_Kasir: {3}", deposit, User.Session.Ptr, amount, user));

                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                SqlCommand comm = new SqlCommand("sp_posInsertDnevniRacunFinTransakcija_Kolekcija", connection);
                comm.CommandType = CommandType.StoredProcedure;
                comm.CommandTimeout = 60;
                comm.Parameters.Add("@sifra_FinansijskaTransakcija", SqlDbType.Int).Value = deposit;
                comm.Parameters.Add("@fk_PrijavaRada", SqlDbType.BigInt).Value = User.Session.Ptr;
                comm.Parameters.Add("@Iznos", SqlDbType.Decimal).Value = amount;
                comm.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = System.DateTime.Now;
                comm.Parameters.Add("@fk_Kasir", SqlDbType.Int).Value = user;
                // Tag parameters are added only when a tag is given, so the procedure sees them as
                // absent rather than NULL. A null or empty Buffer is sent as an empty string.
                if (tag != null)
                {
                    comm.Parameters.Add("@Fk_St_146", SqlDbType.Int).Value = tag.Ptr.Ptr;
                    comm.Parameters.Add("@Podatak", SqlDbType.NVarChar, 60).Value = string.IsNullOrEmpty(tag.Buffer) ? string.Empty : tag.Buffer;
                }
                if (tag2 != null)
                {
                    comm.Parameters.Add("@Fk_St_146_2", SqlDbType.Int).Value = tag2.Ptr.Ptr;
                    comm.Parameters.Add("@Podatak_2", SqlDbType.NVarChar, 60).Value = string.IsNullOrEmpty(tag2.Buffer) ? string.Empty : tag2.Buffer;
                }
                comm.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter adapter = new SqlDataAdapter(comm);
                DataSet set = new DataSet();

                adapter.Fill(set);
                long handle = long.Parse(comm.Parameters["RETURN_VALUE"].Value.ToString());
                // The return code is parsed as a long and must be strictly positive; 0 counts as
                // failure here.
                if (handle > 0)
                {
                    Stop();
                    return null;
                }
            }
            catch (Exception err)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.SetDeposit()", err);
            }

            Stop();
            return new Errors(0x53);
        }
    }
}
