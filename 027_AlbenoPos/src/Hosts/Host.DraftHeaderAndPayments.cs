/*
 * Writes a closed receipt and its related rows to the database through stored procedures, using
 * one SqlCommand that callers pass from method to method. The header insert (the Draft overload
 * taking only a created time) stores the new key in draft.Ptr and draft.GuidHeaderReceipt. Every
 * later insert keys its rows by draft.Ptr, so the header has to be written first. Payments are
 * written one per call by the overload taking a payment index, which then adds analytic rows, tag
 * data, used vouchers, EFT data and a loyalty voucher depending on the payment. Most inserts read
 * the procedure's return value and throw a plain Exception on a failing value. Two public checks
 * open the shared connection themselves and ask whether a voucher or barcode number is already on
 * record.
 */
namespace Albeno.Pos.Hosts
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;

    using Albeno.Pos.Configuration;
    using Albeno.Pos.Discounts;
    using Albeno.Pos.SCO;
	using Albeno.Pos.UI.Forms;
	
    internal partial class Host
	{
        #region Draft

        /// <summary>
        /// Inserts draft item discount from discounts on item
        /// </summary>
        /// <param name="command">- SqlCommand for procedure sp_posInsertDnevniRacunStavkaAkcija</param>
        /// <param name="draftItems">- list of items (draft.Items)</param>
        /// <param name="redemptionValues">- item</param>
        /// <param name="draftId">- IdReceiptHeader</param>
        /// <param name="itemIndex">- draft item index</param>
        private void DraftItemDiscount(SqlCommand command, IList<DraftItem> draftItems, DraftItem redemptionValues, long draftId, int itemIndex)
        {
            // Parameters are cleared because the command is shared with the other inserts. The
            // parameter set is then declared once, and only the values change per item below.
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunStavkaAkcija";

            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt);
            command.Parameters.Add("@RedniBrojStavke", SqlDbType.SmallInt);
            command.Parameters.Add("@fk_Artikal", SqlDbType.Int);
            command.Parameters.Add("@Kolicina", SqlDbType.Decimal);
            command.Parameters.Add("@CenaBezPopusta", SqlDbType.Decimal);
            command.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal);
            command.Parameters.Add("@ProdajnaCena", SqlDbType.Decimal);
            command.Parameters.Add("@Fk_PoreskaStopaDatum", SqlDbType.Int);
            command.Parameters.Add("@VremeUnosa", SqlDbType.DateTime);
            command.Parameters.Add("@PorekloPopusta", SqlDbType.Int);
            command.Parameters.Add("@fk_Akcija", SqlDbType.Int);
            command.Parameters.Add("@DodatniPodatak", SqlDbType.NVarChar, 50);
            // RETURN_VALUE is declared as a return-value parameter so the procedure's integer
            // result can be read after each ExecuteNonQuery.
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

            int discountId;
            long result;
            int origin_acModel;
            // One validator instance, bound to draftId, is created per call and asked about every
            // item in draftItems.
            DraftItemDiscount draftItemDiscount = new DraftItemDiscount(draftId);
            bool inputIsValid = false;
            foreach (DraftItem draftItem in draftItems)
            {

                discountId = draftItem.DiscountId;
                // Discount origin: when the item has an Off amount above zero but no recorded
                // OriginOff, 5 is used; otherwise OriginOff is used as is. For example, Off 10
                // with OriginOff 0 gives 5, Off 10 with OriginOff 3 gives 3, and Off 0 with
                // OriginOff 0 gives 0.
                origin_acModel = draftItem.Off > 0 && draftItem.OriginOff == 0 ? 5 : draftItem.OriginOff;

                // Items the validator rejects are skipped without a database call. The entry time
                // passed here matches the one written below: DateUser when User is above zero,
                // otherwise Date. A null AdditionalData is passed as an empty string here but
                // written as DBNull below.
                inputIsValid = draftItemDiscount.AllowInput(new DraftItemDiscounts()
                {
                    ItemID = draftItem.Ptr,
                    Count = draftItem.Count,
                    OriginalPrice = draftItem.OriginalPrice,
                    DiscountPercent = draftItem.DiscountPercent,
                    Price = draftItem.Fiscal.Price,
                    Tariff = draftItem.Tariff,
                    DateTimeInput = draftItem.User > 0 ? draftItem.DateUser : draftItem.Date,
                    ACModel = origin_acModel,
                    DiscountID = discountId,
                    AdditionalData = draftItem.AdditionalData != null ? draftItem.AdditionalData : string.Empty
                });

                // Because && binds tighter than ||, an item with origin 59 or 60 is written only
                // when its OriginalPrice differs from Fiscal.Price; items with any other origin
                // are written once valid. For example, origin 60 with prices 100 and 100 is
                // skipped, while origin 60 with 100 and 90 is written.
                if(inputIsValid)
                    if (origin_acModel != 60 && origin_acModel != 59 || draftItem.OriginalPrice != draftItem.Fiscal.Price)
                    {
                        command.Parameters["@fk_DnevniRacunZaglavlje"].Value = draftId;
                        // Every row written in one call gets the same one-based sequence number,
                        // itemIndex + 1; for example, itemIndex 0 gives 1.
                        command.Parameters["@RedniBrojStavke"].Value = (short)(itemIndex + 1);
                        command.Parameters["@fk_Artikal"].Value = draftItem.Ptr;
                        command.Parameters["@Kolicina"].Value = draftItem.Count;
                        command.Parameters["@CenaBezPopusta"].Value = draftItem.OriginalPrice;
                        command.Parameters["@ProcenatPopusta"].Value = draftItem.DiscountPercent;
                        command.Parameters["@ProdajnaCena"].Value = draftItem.Fiscal.Price;
                        command.Parameters["@Fk_PoreskaStopaDatum"].Value = draftItem.Tariff;
                        command.Parameters["@VremeUnosa"].Value = draftItem.User > 0 ? draftItem.DateUser : draftItem.Date;
                        command.Parameters["@PorekloPopusta"].Value = origin_acModel;
                        // A discountId of 0 is stored as NULL rather than as a key.
                        command.Parameters["@fk_Akcija"].Value = discountId == 0 ? Convert.DBNull : discountId;
                        command.Parameters["@DodatniPodatak"].Value = draftItem.AdditionalData != null ? draftItem.AdditionalData : Convert.DBNull;

                        command.ExecuteNonQuery();

                        if (Logger.Log.IsInfoEnabled)
                        {
                            Logger.Log.InfoFormat("Inserting DnevniRacunStavkaAkcija fk_Artikal = {0}, Kolicina = {1} for draft fk_DnevniRacunZaglavlje = {2}, CenaOrg = {3}, Cena = {4}, AcModel = {5}, IdAkcija = {6}.",
                                redemptionValues.Ptr, redemptionValues.Count, draftId, draftItem.OriginalPrice, draftItem.Fiscal.Price, origin_acModel, discountId);
                        }
                        // A result of zero or less is only logged. Unlike the other inserts, this
                        // method does not throw, so the remaining items are still processed.
                        result = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                        if (result <= 0 && Logger.Log.IsInfoEnabled)
                        {
                            Logger.Log.InfoFormat("Error on Inserting DnevniRacunStavkaAkcija");
                        }
                    }
            }
        }

        /// <summary>
        /// Inserts the receipt header and keeps the key it returns. Parameters are added without
        /// clearing first, so the command must arrive with none. Every other insert here reads
        /// draft.Ptr, which is set only by this method.
        /// </summary>
        private void Draft(SqlCommand command, Draft draft, DateTime created)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting Dnevni racun zaglavlje, BrojRacuna = {0}.", this.User.Point.Receipt);
            }

            command.CommandText = "sp_posInsertDnevniRacunZaglavlje";

            command.Parameters.Add("@Fk_PrijavaRada", SqlDbType.BigInt).Value = this.User.Session.Ptr;
            command.Parameters.Add("@BrojRacuna", SqlDbType.BigInt).Value = this.User.Point.Receipt;
            command.Parameters.Add("@BrojRacunaFiskalnog", SqlDbType.BigInt).Value = Albeno.Pos.Devices.OnLineFiscalizationReceiptCounter.GetFiscalReceiptSugested(draft.Fiscal);
            // Opening time is the earlier of DateTimeReceiptCreated and the first item's Date, so
            // draft.Items must hold at least one item. For example, a receipt created at 10:05
            // whose first item is dated 10:02 opens at 10:02.
            command.Parameters.Add("@DatumOtvaranjaRacuna", SqlDbType.DateTime).Value = draft.DateTimeReceiptCreated < draft.Items[0].Date ? draft.DateTimeReceiptCreated : draft.Items[0].Date;
            command.Parameters.Add("@DatumZatvaranjaRacuna", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("@IznosRacuna", SqlDbType.Decimal).Value = draft.Items.Total;
            // The procedure fills this output parameter with the header's GUID.
            command.Parameters.Add("@Pk_GUID_Header", SqlDbType.UniqueIdentifier).Direction = ParameterDirection.Output;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

            command.ExecuteNonQuery();

            Guid guidHeader = Guid.Empty;
            // If the output is not a Guid, for example DBNull, the cast throws and Guid.Empty is
            // kept instead of failing the insert.
            try
            {
                guidHeader = (Guid)command.Parameters["@Pk_GUID_Header"].Value;
            }
            catch
            {
                guidHeader = Guid.Empty;
            }

            long result = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

            // Only a positive return value is taken as the new header key. Anything else throws
            // before draft.Ptr or GuidHeaderReceipt is changed.
            if (result > 0)
            {
                draft.Ptr = result;
                draft.GuidHeaderReceipt = guidHeader;
                return;
            }

            throw new Exception();
        }

        #region BestBefore
        #endregion

        /// <summary>
        /// Writes one additional-data row per coupon-linked points entry. All rows share the same
        /// header key and loyalty card number.
        /// </summary>
        private void InsertDraftTotalPointsByCouponDiscount(SqlCommand command, Draft draft)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting Dnevni racun dodatni podatak, for draft = {0}.", draft.Ptr);
            }

            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunDodatniPodatak";

            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = draft.Ptr;
            // A null card number is sent as NULL; the column is sized for 25 characters.
            if (draft.ExternalLoyaltyIdentifier != null)
                command.Parameters.Add("@BrojKartice_EksterniLoyalty", SqlDbType.NVarChar, 25).Value = draft.ExternalLoyaltyIdentifier;
            else
                command.Parameters.Add("@BrojKartice_EksterniLoyalty", SqlDbType.NVarChar, 25).Value = DBNull.Value;
            // The points and discount values set here are placeholders; the loop overwrites both
            // before each execution.
            command.Parameters.Add("@BrojObracunatihBodova_KuponUzRacun", SqlDbType.Int).Value = draft.TotalPoints;
            command.Parameters.Add("@Fk_Akcija", SqlDbType.BigInt).Value = System.Convert.DBNull;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
           
            int totalpoints;
            long fk_akcija; long result;
            foreach (TotalPointsByCouponDiscount totalpbcd in draft.TotalPointsByCouponDiscount)
            {
                totalpoints = 0;
                fk_akcija = 0;
                // A failure reading TotalPoints or CouponDiscount.IdDiscount, such as a null
                // CouponDiscount, is treated as 0 for that value.
                try
                {
                    totalpoints = totalpbcd.TotalPoints;
                }
                catch { totalpoints = 0; }
                try
                {
                    fk_akcija = totalpbcd.CouponDiscount.IdDiscount;
                }
                catch { fk_akcija = 0; }
                // Entries whose points and discount key sum to zero are skipped. For example, 0
                // points with no coupon discount writes nothing, while 0 points with discount key
                // 12 writes a row.
                if ((fk_akcija + totalpoints) != 0)
                {
                    command.Parameters["@BrojObracunatihBodova_KuponUzRacun"].Value = totalpoints;
                    command.Parameters["@Fk_Akcija"].Value = fk_akcija;

                    command.ExecuteNonQuery();

                    result = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

                    // Only a zero return throws here; a negative value is accepted.
                    if (result == 0)
                    {
                        throw new Exception();
                    }
                }
            }
        }

        /// <summary>
        /// Chooses between two forms of the additional-data row. Coupon-linked points produce
        /// per-coupon rows; otherwise a single row holds the card number and total points.
        /// </summary>
        private void InsertDraftAdditionalData(SqlCommand command, Draft draft)
        {
            bool totalPointsByCouponDiscount = false;
            // Reading Count on a null list throws, and the catch turns that into "no entries".
            try
            {
                totalPointsByCouponDiscount = draft.TotalPointsByCouponDiscount.Count > 0;
            }
            catch
            {
                totalPointsByCouponDiscount = false;
            }
            if (totalPointsByCouponDiscount)
            {
                // The return skips the single-row insert below, so a draft with coupon-linked
                // points never gets the combined row.
                InsertDraftTotalPointsByCouponDiscount(command, draft);
                return;
            }

            // With no external card and zero points there is nothing to store, so no procedure is
            // called.
            if (draft.ExternalLoyaltyIdentifier == null && draft.TotalPoints == 0)
            {
                return;
            }

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting Dnevni racun dodatni podatak, for draft = {0}.", draft.Ptr);
            }

            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunDodatniPodatak";

            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = draft.Ptr;
            if (draft.ExternalLoyaltyIdentifier != null)
                command.Parameters.Add("@BrojKartice_EksterniLoyalty", SqlDbType.NVarChar, 25).Value = draft.ExternalLoyaltyIdentifier;
            else
                command.Parameters.Add("@BrojKartice_EksterniLoyalty", SqlDbType.NVarChar, 25).Value = DBNull.Value;
            command.Parameters.Add("@BrojObracunatihBodova_KuponUzRacun", SqlDbType.Int).Value = draft.TotalPoints;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

            command.ExecuteNonQuery();

            long result = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

            // Any non-positive result throws.
            if (result > 0)
            {
                return;
            }

            throw new Exception();
        }

        /// <summary>
        /// Records each point item's barcode and quantity. It does so only when the draft has an
        /// external loyalty card or non-zero points, the same guard used for the single
        /// additional-data row.
        /// </summary>
        private void InsertDraftPointItems(SqlCommand command, Draft draft)
        {
            if (draft.ExternalLoyaltyIdentifier == null && draft.TotalPoints == 0)
            {
                return;
            }

            foreach (PointItem PointItem in draft.PointItems)
            {
                // Each item runs in its own try block. An exception from one item, including a
                // failed ExecuteNonQuery, is caught and the loop continues with the next. The
                // return value is not read.
                try
                {
                    if (Logger.Log.IsInfoEnabled)
                    {
                        Logger.Log.InfoFormat("Inserting Dnevni racun kupon uz racun barkod, for draft = {0}, identifier = {1}, quantity = {2}.",
                            draft.Ptr, PointItem.Identifier, PointItem.Quantity);
                    }

                    command.Parameters.Clear();
                    command.CommandText = "sp_posInsertDnevniRacunKuponUzRacun_Barkod";

                    long discountId = 0;
                    // A missing coupon discount gives 0, which is sent as NULL.
                    try
                    {
                        discountId = PointItem.CouponDiscount.IdDiscount;
                    }
                    catch
                    {
                        discountId = 0;
                    }
                    command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = draft.Ptr;
                    command.Parameters.Add("@Barkod", SqlDbType.NVarChar, 25).Value = PointItem.Identifier;
                    command.Parameters.Add("@Kolicina", SqlDbType.Int).Value = PointItem.Quantity;
                    command.Parameters.Add("@Fk_Akcija", SqlDbType.BigInt).Value = discountId == 0 ? Convert.DBNull : discountId;
                    command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

                    command.ExecuteNonQuery();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Inserts one financial transaction row for a payment and returns the procedure's result
        /// without checking it, so callers decide what a non-positive value means. The
        /// payment-index overload uses the result as the key for its analytic rows.
        /// </summary>
        private long InsertDnevniRacunFinTransakcija(SqlCommand command, Payment payment, DateTime created, long ptr)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting DnevniRacunFinTransakcija sifra {0}, IznosPlacanja {1} for draft {2}", payment.Id, payment.Total, ptr);
            }

            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunFinTransakcija";

            command.Parameters.Add("@sifra_FinansijskaTransakcija", SqlDbType.Int).Value = payment.Id;
            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = ptr;
            command.Parameters.Add("@IznosPlacanja", SqlDbType.Decimal).Value = payment.Total;
            command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

            command.ExecuteNonQuery();

            return long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
        }

        private void Draft(SqlCommand command, Draft draft, DateTime created, int paidIndex)
        {
            // paidIndex must be a valid index into draft.Payments; a bad index throws before
            // anything is written.
            Payment paid = draft.Payments[paidIndex];

            // The main transaction is inserted first, but its result is checked only after the
            // cash-back and EFT steps below. Those steps therefore run even when this method later
            // throws.
            long IdDnrFintrans = InsertDnevniRacunFinTransakcija(command, paid, created, draft.Ptr);
            // cash on cash back finance transaction
            try
            {
                // A failure inserting the cash-back transaction is caught and ignored, so it does
                // not stop the payment from being stored.
                if (paid.PaymentCashOnCashBack != null)
                {
                    InsertDnevniRacunFinTransakcija(command, paid.PaymentCashOnCashBack, created, draft.Ptr);
                }
            }
            catch
            { }
            #region New data from EFT
            // EFT data
            try
            {
                if (paid != null && paid.EftTransactionDataReceived != null)
                {
                    // EFT data is stored under the header key, not the transaction key. A returned
                    // Errors object or an exception is only logged.
                    Errors errors = SetEftTransactionDataReceived(paid.EftTransactionDataReceived, command, draft.Ptr);
                    if (errors != null && Logger.Log.IsErrorEnabled)
                    {
                        Logger.Log.ErrorFormat("Error while executing procedure ... {0}, for idreceiptheader {1}", errors.Message, draft.Ptr);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Logger.Log.IsErrorEnabled)
                {
                    Logger.Log.ErrorFormat("Error while executing procedure ... {0}, for idreceiptheader {1}", ex.Message, draft.Ptr);
                }
            }
            #endregion
            // A positive transaction key selects the analytic rows. Payment id 101 passes the
            // fixed value 931 as fkst, and id 8 or the configured advanced-payment id passes 609;
            // both also pass the payment's Partner. Any other payment writes analytics only when
            // it carries tags.
            if (IdDnrFintrans > 0)
            {
                if(paid.Id == 101)
                {
                    this.Draft(command, IdDnrFintrans, paid.Tags, 931, paid.Partner);
                }
                else if (paid.Id == 8 || paid.Id == Albeno.Pos.SCO.Converter.Convert2Int(staticItems[StaticItemType.AdvancedPaymentId].Value))
                {
                    this.Draft(command, IdDnrFintrans, paid.Tags, 609, paid.Partner);
                }
                else if (paid.Tags != null && paid.Tags.Count > 0)
                {
                    this.Draft(command, IdDnrFintrans, paid);
                }

                // A loyalty voucher attached to the payment is recorded against the header, after
                // the analytic rows.
                if (paid.LoyaltyVoucher != null)
                {
                    InsertLoyaltyVoucher(command, draft, paid.LoyaltyVoucher);
                }

                return;
            }

            // Reached only when the transaction insert returned zero or less.
            throw new Exception();
        }

        /// <summary>
        /// Records a reward voucher number against the receipt header; a non-positive result
        /// throws.
        /// </summary>
        private void InsertLoyaltyVoucher(SqlCommand command, Draft draft, LoyaltyVoucher voucher)
        {
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertRacunNagradniKupon";

            command.Parameters.Add("@fk_RacunZaglavlje", SqlDbType.BigInt).Value = draft.Ptr;
            command.Parameters.Add("@BrojSaKupona", SqlDbType.VarChar, 30).Value = voucher.Number;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

            command.ExecuteNonQuery();

            long result = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

            if (result > 0)
            {
                return;
            }

            throw new Exception();
        }

        /// <summary>
        /// Writes one issued-voucher row per entry in draft.IssuedVouchers. It throws on the first
        /// non-positive result, after earlier rows have already been executed on the command.
        /// </summary>
        private void InsertIssuedLoyaltyVouchers(SqlCommand command, Draft draft)
        {
            foreach (LoyaltyVoucher voucher in draft.IssuedVouchers)
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Inserting RacunNagradniKuponIzdat {0} for draft {1}, voucher number {2}.",
                        voucher.Number, draft.Ptr, voucher.Number);
                }

                command.Parameters.Clear();
                command.CommandText = "sp_posInsertRacunNagradniKuponIzdat";

                command.Parameters.Add("@fk_RacunZaglavlje", SqlDbType.BigInt).Value = draft.Ptr;
                command.Parameters.Add("@BrojSaKupona", SqlDbType.VarChar, 30).Value = voucher.Number;
                command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();

                long result = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

                if (result <= 0)
                {
                    throw new Exception();
                }
            }
        }

        /// <summary>
        /// Checks whether a voucher number already exists. It opens the shared connection itself
        /// when needed, builds its own command, and reads the boolean PostojiBrojSaKupona from the
        /// first row of the first result set.
        /// </summary>
        public bool CheckLoyaltyVoucher(LoyaltyVoucher voucher)
        {
            if (connection == null)
                connection = new SqlConnection(connectionString);
            if (connection.State != ConnectionState.Open)
                connection.Open();

            SqlCommand command = connection.CreateCommand();
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = "sp_PosGetPostojiLoyaltiNagradniKupon";

            command.Parameters.Add("@brojSaKupona", SqlDbType.VarChar, 30).Value = voucher.Number;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            try
            {
                adapter.Fill(dataSet);

                bool result = (bool)dataSet.Tables[0].Rows[0]["PostojiBrojSaKupona"];

                // Stop is called on both the success path and the SqlException path before
                // leaving.
                Stop();
                return result;
            }
            catch (SqlException)
            {
            }

            Stop();
            throw new Exception();
        }

        /// <summary>
        /// Writes the single UsedBarcode first, if set, then every entry of UsedBarcodes. No
        /// duplicate check is made, so a number present in both is sent twice.
        /// </summary>
        private void InsertBillBarcodes(SqlCommand command, Draft draft)
        {
            if (draft.UsedBarcode != null)
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Inserting RacunBarkodPopustIskoriscen {0} for draft {1}.",
                        draft.UsedBarcode.Number, draft.Ptr);
                }

                InsertBillBarcode(command, draft.Ptr, draft.UsedBarcode.Number);
            }

            foreach (string barcode in draft.UsedBarcodes)
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Inserting RacunBarkodPopustIskoriscen {0} for draft {1}.", barcode, draft.Ptr);
                }

                InsertBillBarcode(command, draft.Ptr, barcode);
            }
        }

        /// <summary>
        /// Shared single-barcode insert used for both sources above. The number is sized for 30
        /// characters, and a non-positive result throws.
        /// </summary>
        private void InsertBillBarcode(SqlCommand command, long ptr, string barcode)
        {
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertRacunBarkodPopustIskoriscen";

            command.Parameters.Add("@fk_RacunZaglavlje", SqlDbType.BigInt).Value = ptr;
            command.Parameters.Add("@BrojSaKupona", SqlDbType.VarChar, 30).Value = barcode;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

            command.ExecuteNonQuery();

            long result = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

            if (result > 0)
            {
                return;
            }

            throw new Exception();
        }

        /// <summary>
        /// Same pattern as CheckLoyaltyVoucher, but against the used-barcode records.
        /// </summary>
        public bool CheckBillBarcode(BillDiscountBarcode barcode)
        {
            if (connection == null)
                connection = new SqlConnection(connectionString);
            if (connection.State != ConnectionState.Open)
                connection.Open();

            SqlCommand command = connection.CreateCommand();
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = "sp_PosGetPostojiBarkodPopustIskoriscen";

            command.Parameters.Add("@brojSaKupona", SqlDbType.VarChar, 30).Value = barcode.Number;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            try
            {
                adapter.Fill(dataSet);

                bool result = (bool)dataSet.Tables[0].Rows[0]["PostojiBrojSaKupona"];

                Stop();
                return result;
            }
            catch (SqlException)
            {
            }

            Stop();
            throw new Exception();
        }

        /// <summary>
        /// Stores the change given back as a transaction of the point's cash payment type,
        /// Sector.Cashs.Id, for the amount back.
        /// </summary>
        private void Draft(SqlCommand command, Draft draft, DateTime created, decimal back)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Inserting DnevniRacunFinTransakcija sifra {0}, IznosPlacanja {1} for draft {2}",
                    this.User.Point.Sector.Cashs.Id, back, draft.Ptr);
            }

            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunFinTransakcija";

            command.Parameters.Add("@sifra_FinansijskaTransakcija", SqlDbType.Int).Value = this.User.Point.Sector.Cashs.Id;
            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = draft.Ptr;
            command.Parameters.Add("@IznosPlacanja", SqlDbType.Decimal).Value = back;
            command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

            command.ExecuteNonQuery();

            long result = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

            if (result > 0)
            {
                return;
            }

            throw new Exception();
        }
        

        /// <summary>
        /// Writes the analytic row for a tagged payment, then one data row per tag keyed by the new
        /// analytic id. It then writes a used-voucher row for each voucher the collector gathered
        /// from the tags.
        /// </summary>
        private void Draft(SqlCommand command, long paid, Payment payment)
        {
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDneRacFinTransAnalitika";

            command.Parameters.Add("@fk_DnRacFinTransakcija", SqlDbType.BigInt).Value = paid;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            long result = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

            if (result > 0)
            {
                command.Parameters.Clear();
                command.CommandText = "sp_posInsertDneRacFinTransAnaPodatak";

                command.Parameters.Add("@Fk_DneRacFinTransAnalitika", SqlDbType.BigInt).Value = result;
                command.Parameters.Add("@Fk_St_146", SqlDbType.Int);
                command.Parameters.Add("@Podatak", SqlDbType.NVarChar, 60);
                command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

                // The factory is told whether this payment's id equals the point's
                // GiftVaucerOnLinePosTransakcija. The returned collector then receives every tag's
                // buffer and tag key.
                IVoucherUsed voucherUsed = new VoucherUsedFactory().Create(this.User.Point.GiftVaucerOnLinePosTransakcija == payment.Id);
                foreach (Payment.Tag tag in payment.Tags)
                {
                    // A null buffer becomes an empty string, both for the collector and for the
                    // @Podatak value.
                    voucherUsed.AddVoucherUsed(tag.Buffer == null ? string.Empty : tag.Buffer, tag.Ptr.Ptr);

                    // Parameters were added once above; only their values change per tag.
                    command.Parameters["@Fk_St_146"].Value = tag.Ptr.Ptr;
                    command.Parameters["@Podatak"].Value = tag.Buffer == null ? string.Empty : tag.Buffer;

                    command.ExecuteNonQuery();

                    // A zero return throws on the first failing tag.
                    if (long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString()) == 0)
                    {
                        throw new Exception();
                    }
                }

                if (voucherUsed != null)
                {
                    if (voucherUsed.GetVouchers.Count > 0)
                    {
                        foreach (string voucher in voucherUsed.GetVouchers)
                        {
                            command.Parameters.Clear();
                            command.CommandText = "sp_InsertVaucerIskoriscen";
                            // Each voucher row carries the unit, user, sector, till number and
                            // current receipt number of the logged-in user's point, not the header
                            // key.
                            command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = this.User.Point.Sector.Unit.Ptr;
                            command.Parameters.Add("@kor_id", SqlDbType.Int).Value = this.User.Ptr;
                            command.Parameters.Add("@Fk_OrgJed", SqlDbType.Int).Value = this.User.Point.Sector.Ptr;
                            command.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = this.PosNumber;
                            command.Parameters.Add("@BarKodVaucera", SqlDbType.VarChar, 30).Value = voucher;
                            command.Parameters.Add("@BrojRacuna", SqlDbType.BigInt).Value = this.User.Point.Receipt;
                            command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                            command.ExecuteNonQuery();

                            // This procedure's return value is read as an int; zero throws.
                            if (int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString()) == 0)
                            {
                                throw new Exception();
                            }
                        }
                    }
                }

                return;
            }

            // Reached when the analytic insert returned zero or less.
            throw new Exception();
        }

        /// <summary>
        /// Writes an analytic row with explicit fk_st_143 and fk_Analitika values. The payment
        /// overload uses it for the fixed-code payments, and tag data rows follow only when tags
        /// are present.
        /// </summary>
        private void Draft(SqlCommand command, long paid, Payment.TagCollection tags, int fkst, int fkstptr)
        {
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDneRacFinTransAnalitika";

            command.Parameters.Add("@fk_DnRacFinTransakcija", SqlDbType.BigInt).Value = paid;
            command.Parameters.Add("@fk_st_143", SqlDbType.Int).Value = fkst;
            command.Parameters.Add("@fk_Analitika", SqlDbType.Int).Value = fkstptr;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            long result = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

            if (result > 0)
            {
                if (tags != null && tags.Count > 0)
                {
                    command.Parameters.Clear();
                    command.CommandText = "sp_posInsertDneRacFinTransAnaPodatak";

                    command.Parameters.Add("@Fk_DneRacFinTransAnalitika", SqlDbType.BigInt).Value = result;
                    command.Parameters.Add("@Fk_St_146", SqlDbType.Int);
                    command.Parameters.Add("@Podatak", SqlDbType.NVarChar, 60);
                    command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

                    foreach (Payment.Tag tag in tags)
                    {
                        command.Parameters["@Fk_St_146"].Value = tag.Ptr.Ptr;
                        // Unlike the tagged-payment overload, tag.Buffer is passed as is, with no
                        // empty-string substitution.
                        command.Parameters["@Podatak"].Value = tag.Buffer;

                        command.ExecuteNonQuery();

                        if (long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString()) == 0)
                        {
                            throw new Exception();
                        }
                    }
                }

                return;
            }

            throw new Exception();
        }

        #endregion
    }
}
