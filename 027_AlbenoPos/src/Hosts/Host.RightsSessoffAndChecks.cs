/*
 * Runs stored procedures on the point-of-sale database to authorize a cashier right, search
 * records, check and close a work session, build a per-payment recap, fill imported records with
 * article data, and validate loyalty cards and vouchers. Each method creates the shared connection
 * from connectionString when it is null and opens it when it is not open, then builds a
 * stored-procedure command with a 60-second timeout. Procedure status comes back through a
 * RETURN_VALUE parameter, read only after Fill or ExecuteNonQuery has run. The Errors-returning
 * methods give null on success and call Stop on each of their paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Collections;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Kpos2;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Object=System.Object;

namespace Albeno.Pos.Hosts
{
    internal partial class Host
    {
        #region Public methods and properties

        /// <summary>
        /// Asks the database whether the cashier with this password holds the given right on this
        /// POS number. A positive return code counts as success: it is copied into result and null
        /// is returned. A zero or negative code returns an Errors built with 35 and no message, and
        /// result keeps its previous value. An exception returns that same Errors carrying the
        /// exception's message.
        /// </summary>
        public Errors Rights (int right, string password, ref int result)
        {
            Errors errors = new Errors(35);
            try
            {
                if (connection == null) connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open) connection.Open();
                SqlCommand cmd = new SqlCommand("sp_posAutorizacijaPravaRadnik", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 60;
                cmd.Parameters.Add("@password", SqlDbType.NVarChar, 50).Value = password;
                cmd.Parameters.Add("@sifraPrava", SqlDbType.Int).Value = right;
                cmd.Parameters.Add("@brojKase", SqlDbType.Int).Value = PosNumber;
                cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataSet dataset = new DataSet();
                adapter.Fill(dataset);
                // The return value is parsed from its text, so a DBNull value yields an empty
                // string, Parse throws FormatException, and the catch reports it as an error.
                int rights = Int32.Parse(cmd.Parameters["RETURN_VALUE"].Value.ToString());
                if (rights > 0)
                {
                    result = rights;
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
        /// Runs the global search for the current unit, language, business year and sector,
        /// appending each result row to search.Results. The list is not cleared first, so calling
        /// twice with the same Search object accumulates results. A non-zero return code is handed
        /// back as Errors.Ptr with no message, and an exception's text goes into Message.
        /// </summary>
        public Errors Search (Search search, bool records)
        {
            Errors exception = new Errors(0);
            try
            {
                if (connection == null) connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open) connection.Open();
                SqlCommand cmd = new SqlCommand("sp_posGlobal", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 60;
                // records selects procedure type 1. Otherwise type 2 is sent.
                cmd.Parameters.Add("@tip", SqlDbType.Int).Value = records ? 1 : 2;
                cmd.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
                cmd.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
                cmd.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = User.Point.Sector.Unit.Year;
                // A null search text is sent as SQL NULL, because a parameter whose Value is null
                // is not sent to the procedure at all.
                if (search.What != null) cmd.Parameters.Add("@param1", SqlDbType.NVarChar, 100).Value = search.What;
                else cmd.Parameters.Add("@param1", SqlDbType.NVarChar, 100).Value = DBNull.Value;
                cmd.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = User.Point.Sector.Ptr;
                cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataSet dataset = new DataSet();
                adapter.Fill(dataset);
                exception.Ptr = Int32.Parse(cmd.Parameters["RETURN_VALUE"].Value.ToString());
                if (exception.Ptr == 0)
                {
                    // Columns 0 and 1 are cast straight to int and throw if they are NULL or
                    // another type. Column 3 is the only column allowed to be NULL and maps to a
                    // null string.
                    foreach (DataRow row in dataset.Tables[0].Rows)
                        search.Results.Add(new Search.Result((int)row[0], (int)row[1], row[2].ToString(), row.IsNull(3) ? null : row[3].ToString()));
                    Stop();
                    return null;
                }
            }
            catch (Exception exceptionOut)
            {
                exception.Message = exceptionOut.Message;
            }
            Stop();
            return exception;
        }

        /// <summary>
        /// Closes the work session identified by ptr. A return code of 0 gives null. Any other code
        /// is returned in Errors.Ptr, and an exception's message is returned in Errors.Message.
        /// </summary>
        public Errors Sessoff (long ptr)
        {
            Errors exception = new Errors(0);
            try
            {
                if (connection == null) connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open) connection.Open();
                SqlCommand cmd = new SqlCommand("sp_posZatvoriSesiju", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 60;
                cmd.Parameters.Add("@fk_PrijavaRada", SqlDbType.BigInt).Value = ptr;
                cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataSet dataset = new DataSet();
                adapter.Fill(dataset);
                exception.Ptr = Int32.Parse(cmd.Parameters["RETURN_VALUE"].Value.ToString());
                if (exception.Ptr == 0)
                {
                    Stop();
                    return null;
                }
            }
            catch (Exception exceptionOut)
            {
                exception.Message = exceptionOut.Message;
            }
            Stop();
            return exception;
        }

        /// <summary>
        /// Builds the recap lines for one payment type of session ptr, one string per row taken
        /// from the first column of the first result table. Any exception, including fiscal not
        /// being a FiscalBase, is swallowed and yields an empty collection. Callers therefore
        /// cannot tell a failure apart from a recap with no lines.
        /// </summary>
        public StringCollection TransactionRecapOnSessOff(long ptr, int idTransaction, IFiscal fiscal)
        {
            StringCollection result = new StringCollection();
            try
            {
                // A payment type of zero or less returns the empty collection at once, without
                // opening the connection or calling Stop.
                if (idTransaction <= 0)
                    return result;
                
                // The printer's paper width is passed to the procedure so that the lines it
                // returns fit the printout.
                int width = ((FiscalBase) fiscal).PaperWidth;
                if (connection == null) connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open) connection.Open();
                SqlCommand cmd = new SqlCommand("sp_posZakljucakPrometaTransakcije", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 60;
                cmd.Parameters.Add("@Fk_PrijavaRada", SqlDbType.BigInt).Value = ptr;
                cmd.Parameters.Add("@Sifra_VrstaPlacanja", SqlDbType.Int).Value = idTransaction;
                cmd.Parameters.Add("@width", SqlDbType.BigInt).Value = width;
                cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                if (dataSet.Tables.Count > 0)
                {
                    foreach (DataRow row in dataSet.Tables[0].Rows)
                    {
                        result.Add(row[0].ToString());
                    }
                }

            }
            catch
            {
                result = new StringCollection();
            }
            Stop();
            return result;
        }

        /// <summary>
        /// Reads the deposit for the current session, User.Session.Ptr, from the first column of
        /// the first row and returns null. The deposit argument is only written on success. The
        /// cast to decimal throws if that column is NULL or not a decimal, and the catch turns this
        /// into an Errors.
        /// </summary>
        public Errors SessoffCheck (ref decimal deposit)
        {
            try
            {
                if (connection == null) connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open) connection.Open();
                SqlCommand cmd = new SqlCommand("sp_posZatvoriSesijuProvera", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 60;
                cmd.Parameters.Add("@fk_PrijavaRada", SqlDbType.BigInt).Value = User.Session.Ptr;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataSet dataset = new DataSet();
                adapter.Fill(dataset);
                if (dataset.Tables.Count > 0)
                    if (dataset.Tables[0].Rows.Count > 0)
                    {
                        DataRow row = dataset.Tables[0].Rows[0];
                        deposit = (decimal)row[0];
                        Stop();
                        return null;
                    }
                // An empty result, with no table or no rows, is turned into the text at
                // Strings.List[398], which the catch below wraps in an Errors.
                throw new Exception(Strings.List[398]);
            }
            catch (Exception exception)
            {
                Stop();
                return new Errors(exception.Message);
            }
        }

        /// <summary>
        /// Looks up the article for every import in stick and fills in its record's fiscal item,
        /// flags, tariff and discount-blocking type. Nothing is caught here, so a database error or
        /// a missing column stops the loop. Imports processed before the failure keep the changes
        /// already made, and Stop is not called.
        /// </summary>
        public void Stick (Stick stick)
        {
            if (connection == null) connection = new SqlConnection(connectionString);
            if (connection.State != ConnectionState.Open) connection.Open();
            SqlCommand cmd = new SqlCommand("sp_posGetArtikal", connection);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 60;
            cmd.Parameters.Add("@tip", SqlDbType.Int).Value = 1;
            cmd.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
            cmd.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = User.Point.Sector.Unit.Year;
            cmd.Parameters.Add("@param1", SqlDbType.NVarChar, 100).Value = Convert.DBNull;
            // @param2 is left without a value here because the loop sets it to each record's Ptr.
            // The command and adapter are reused for every import.
            cmd.Parameters.Add("@param2", SqlDbType.Int);
            cmd.Parameters.Add("@fk_kartica", SqlDbType.Int).Value = Convert.DBNull;
            cmd.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = User.Point.Sector.Ptr;
            cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
            SqlDataAdapter adapter = new SqlDataAdapter(cmd);
            DataSet dataset = new DataSet();
            foreach (Import import in stick.Imports)
            {
                cmd.Parameters["@param2"].Value = import.Record.Ptr;
                // Clearing the tables before each Fill makes Tables[0] hold only this import's
                // article, because Fill would otherwise merge rows into the existing table.
                if (dataset.Tables.Count > 0) dataset.Tables.Clear();
                adapter.Fill(dataset);
                // Any non-zero return code aborts the whole batch with the text at
                // Strings.List[252]. Rows[0] below also throws if the procedure returned no row.
                if (Int32.Parse(cmd.Parameters["RETURN_VALUE"].Value.ToString()) != 0) throw new Exception(Strings.List[252]);
                DataRow row = dataset.Tables[0].Rows[0];
                // A deposit article gets flag bit 1. Bit 16 is added only when
                // DaliAmbalazaMozeSamostalno is 1, and it is never set for articles without a
                // deposit.
                if ((bool)row["daLiKaucija"])
                {
                    import.Record.Flags |= 1L;
                    if((short)row["DaliAmbalazaMozeSamostalno"] == 1)
                        import.Record.Flags |= 16L;
                }
                // The display format chosen in the point's static items decides how
                // TradeItemNameFormat builds the item name from this row.
                String ItemNameFormat = Albeno.Pos.Devices.TradeItem.TradeItemNameFormat(row,
                    User.Point.StaticItems.GetInteger(StaticItemType.DisplayItemNameOnFiscalPrinterFormat));
                
                // ItemTagFiscal is optional in the result: a missing column throws on access and
                // falls back to an empty string. MpcFixedPriceDiscount is handled the same way
                // with Columns.Contains, and falls back to 0.
                String itemTagFiscalValue = String.Empty;
                try
                {
                    itemTagFiscalValue = row["ItemTagFiscal"].ToString();
                }
                catch
                {
                    itemTagFiscalValue = String.Empty;

                }

                import.Record.Fiscal = new Albeno.Pos.Devices.TradeItem(Math.Abs((int)row["plu"]),
                                                    row["nazivArt"].ToString(),
                                                    0M,
                                                    import.Record.Price,
                                                    (byte)(int)row["Tarifa_Fiskalna"],
                                                    ItemNameFormat, 
                                                    Converter.Convert2Decimal((row.Table.Columns.Contains("MpcFixedPriceDiscount")) ? row["MpcFixedPriceDiscount"] : 0),
                                                    itemTagFiscalValue, row["Stara_Sifra"].ToString(), String.Empty, String.Empty);

                import.Record.Fiscal.DiscountPercent = import.Record.Off;
                import.Record.Fiscal.DisplayQuantityAlways = Convert.ToInt32(row["ZaVagu"]) == 1;
                import.Record.Fiscal.Price = decimal.Round(import.Record.Price * (1M - import.Record.Off / 100), 2);
                import.Record.Tariff = (int) row["fk_PoreskaStopaDatum"];
                // A record already set to BlockOFF stays blocked. Otherwise TipBlokadePopusta
                // decides: 0 gives EnableOFF and any other number gives BlockOFF.
                if (import.Record.DiscountBlockType != DiscountBlockType.BlockOFF)
                    import.Record.DiscountBlockType = int.Parse(row["TipBlokadePopusta"].ToString()) == 0 ? DiscountBlockType.EnableOFF : DiscountBlockType.BlockOFF;

                import.Record.NoDiscountBaseFlag = 0;
            }
        }

        /// <summary>
        /// Validates a card number for the given parameter and returns an empty string when the
        /// procedure completes. A SqlException, which is how the procedure reports a rejection,
        /// returns its message instead. The RETURN_VALUE parameter is never read, and exceptions
        /// other than SqlException propagate.
        /// </summary>
        public string CheckLoyaltyCardNumberSCO(string cardNumber, int parametar)
        {
            if (connection == null) connection = new SqlConnection(connectionString);
            if (connection.State != ConnectionState.Open) connection.Open();
            SqlCommand cmd = new SqlCommand("sp_posProveriBrojKarticeLoyaltySCO", connection);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 60;
            cmd.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@brojKartice", SqlDbType.VarChar, 20).Value = cardNumber;
            cmd.Parameters.Add("@parametar", SqlDbType.SmallInt).Value = parametar;
            cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
            try
            {
                // ExecuteNonQuery is enough here because only the success or failure of the call
                // is used.
                cmd.ExecuteNonQuery();
                return string.Empty;
            }
            catch (SqlException e)
            {
                return e.Message;
            }

        }

        /// <summary>
        /// Returns true when the card-number procedure completes and never returns false. A
        /// rejection raised as a SqlException is rethrown as LoyaltyCardValidationException with
        /// the database message, so callers must catch that exception to learn that a card is
        /// invalid.
        /// </summary>
        public bool CheckLoyaltyCardNumber (string cardNumber)
        {
            if (connection == null) connection = new SqlConnection(connectionString);
            if (connection.State != ConnectionState.Open) connection.Open();
            SqlCommand cmd = new SqlCommand("sp_posProveriBrojKarticeLoyalty", connection);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 60;
            cmd.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@brojKartice", SqlDbType.VarChar, 20).Value = cardNumber;
            cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
            try
            {
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (SqlException e)
            {
                throw new LoyaltyCardValidationException(e.Message);
            }
        }

        /// <summary>
        /// Asks whether a loyalty card is blocked. Any non-zero return code means blocked, so 1 and
        /// -1 both give true and only 0 gives false. SqlException is rethrown as
        /// LoyaltyCardValidationException.
        /// </summary>
        public bool CheckBlockedLoyaltyCardNumber(string cardNumber)
        {
            if (connection == null) connection = new SqlConnection(connectionString);
            if (connection.State != ConnectionState.Open) connection.Open();
            SqlCommand cmd = new SqlCommand("sp_PosGetLoyaltyKarticaBlokirana", connection);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 60;
            cmd.Parameters.Add("@brojKartice", SqlDbType.VarChar, 20).Value = cardNumber;
            cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
            try
            {
                cmd.ExecuteNonQuery();
                // The unboxing cast needs the return value to be an int. A null value would throw
                // here and would not be caught by the SqlException handler.
                return Convert.ToBoolean((int)cmd.Parameters["RETURN_VALUE"].Value);
            }
            catch (SqlException e)
            {
                throw new LoyaltyCardValidationException(e.Message);
            }
        }

        /// <summary>
        /// Checks a voucher barcode and maps the procedure's return code straight onto
        /// VoucherLocalCheckStatus. Database errors surface as LoyaltyCardValidationException, the
        /// same type the card checks use.
        /// </summary>
        public VoucherLocalCheckStatus CheckVoidVoucher(string voucherNumber)
        {
            if (connection == null) connection = new SqlConnection(connectionString);
            if (connection.State != ConnectionState.Open) connection.Open();
            SqlCommand cmd = new SqlCommand("sp_PosGetVaucerBlokiran", connection);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 60;
            cmd.Parameters.Add("@BarKodVaucera", SqlDbType.VarChar, 30).Value = voucherNumber;
            cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
            try
            {
                cmd.ExecuteNonQuery();
                int result = (int)cmd.Parameters["RETURN_VALUE"].Value;
                // The cast does not validate the number, so a code with no matching enum member
                // still comes back as that raw value.
                return (VoucherLocalCheckStatus)result;
            }
            catch (SqlException e)
            {
                throw new LoyaltyCardValidationException(e.Message);
            }
        }

        #endregion

    }
}
