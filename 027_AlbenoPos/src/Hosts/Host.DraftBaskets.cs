/*
 * Writes a finished receipt into the database through stored procedures inside one SQL transaction
 * and, where a basket is given, passes it on to Server, Wpos or Spos, committing only when that
 * call returns null. The public Draft and DraftBasket overloads follow the same order of steps.
 * They reuse the connection field and begin a transaction. With one SqlCommand they insert the
 * header, each item, each payment and any negative items-minus-payments difference, then commit
 * and increment User.Point.Receipt, or roll back and return an Errors object. Each insert helper
 * clears the parameters, names its procedure and throws when RETURN_VALUE is not above zero, so
 * any failed row rolls back the whole receipt. DraftOnRedeemption writes loyalty redemption rows
 * on its own connection and transaction.
 */
namespace Albeno.Pos.Hosts
{
	using System;
	using System.Data.SqlClient;
	using System.Drawing;

	using Albeno.Pos;
	using Albeno.Pos.Configuration;
	using Albeno.Pos.LoyaltyWeb;
	using Albeno.Pos.Devices.ThermalPrinter;
	using Albeno.Pos.ProfitApp;

	using Configuration;
	using UI.Forms;
	using Basket = Albeno.Pos.Basket;

	internal partial class Host
	{
		#region Public methods
		/// <summary>
		/// Inserts one training-mode financial transaction row for the draft, tagged with the
		/// sector cash id, the amount back and the time. A RETURN_VALUE of zero or less throws, so
		/// the caller's transaction can roll back.
		/// </summary>
		private void DraftTraining(SqlCommand command, Draft draft, DateTime created, decimal back) {
			if(Logger.Log.IsInfoEnabled) {
				Logger.Log.InfoFormat("Inserting DnevniRacunFinTransakcija obuka sifra {0}, IznosPlacanja {1} for draft {2}",
                    User.Point.Sector.Cashs.Id,back, draft.Ptr);
			}
			// The command is shared with other inserts in the same transaction, so the previous
			// call's parameters must be dropped first.
			command.Parameters.Clear();
			command.CommandText	= "sp_posInsertDnevniRacunFinTransakcijaObuka";
			command.Parameters.Add("@sifra_FinansijskaTransakcija", System.Data.SqlDbType.Int).Value		= User.Point.Sector.Cashs.Id;
			command.Parameters.Add("@fk_DnevniRacunZaglavlje",    	System.Data.SqlDbType.BigInt).Value		= draft.Ptr;
			command.Parameters.Add("@IznosPlacanja",	    		System.Data.SqlDbType.Decimal).Value	= back;
			command.Parameters.Add("@DatumVreme", 		    		System.Data.SqlDbType.DateTime).Value	= created;

			command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.BigInt).Direction		= System.Data.ParameterDirection.ReturnValue;
			command.ExecuteNonQuery();
			// RETURN_VALUE is read through its string form, so a DBNull value makes long.Parse
			// throw as well.
			long retvalue	= long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
			if(retvalue>0L)return;
			throw new Exception();

		}




		/// <summary>
		/// Returns null on success and Errors(83) on any failure, after committing or rolling back
		/// its own transaction. It works on its own connection and does not touch the shared
		/// connection field.
		/// </summary>
		public Errors DraftOnRedeemption(Draft draft, bool hasItems)
		{
			// Starts true and is set to false only in the catch, so the finally commits while it
			// is still true and rolls back otherwise.
			bool	hasError	= true;
			
			decimal discountValue = 0;

			using (SqlConnection connection = new SqlConnection(this.connectionString))
			{
				if (connection.State != System.Data.ConnectionState.Open)
				{
					connection.Open();
				}

				using (SqlTransaction transaction = connection.BeginTransaction())
				{
					try
					{
						SqlCommand command = new SqlCommand("", connection, transaction);
						command.CommandType	= System.Data.CommandType.StoredProcedure;
						command.CommandTimeout = 60;

						// Writes the cash-back and the bonus redemption totals as two calls;
						// either one is skipped inside the helper when its amount is zero.
						this.InsertDraftLoyaltyRedemptionTotal(
							command, draft.Ptr, draft.Loyalty.CustomerIdentifier,
							draft.DraftLoyaltyPayment.AmountPaymentRedeemed, RedemptionType.RedemptionCashBack);
						this.InsertDraftLoyaltyRedemptionTotal(
							command, draft.Ptr, draft.Loyalty.CustomerIdentifier,
							draft.DraftLoyaltyPayment.AmountBonusPaymentRedeemed, RedemptionType.RedemptionBonus);
						
						if (hasItems)
						{
							foreach (DraftItem draftItem in draft.Items)
							{
								foreach (IDiscountValues dv in draftItem.RedemptionValuesCollection)
								{
									try
									{
										// Discount per item line is the price drop times the
										// quantity, rounded to 2 places, e.g. PriceBefore 10.00,
										// Price 8.50, Count 3 gives 4.50. The line's stored
										// rounding difference for that redemption type is then
										// added, e.g. 0.01 gives 4.51.
										discountValue = Math.Round((dv.PriceBefore - dv.Price) * draftItem.Count, 2);

										if (dv.RedemptionType == RedemptionType.RedemptionCashBack)
											discountValue += draftItem.DiscountRedemptionRoundDifference;
										if (dv.RedemptionType == RedemptionType.RedemptionBonus)
											discountValue += draftItem.DiscountBonusRedemptionRoundDifference;
									}
									catch
									{
										// Any failure while computing one value makes it 0, which
										// the check below skips, so one bad line does not abort
										// the transaction.
										discountValue = 0;
									}

									// Only a positive value gets a per-item row; zero or negative
									// differences are not written.
									if (discountValue > 0)
									{
										this.InsertDraftLoyaltyRedemptionTotalTradeItem(command, draft, draftItem.Ptr, discountValue, dv.RedemptionType);
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						// Any insert failure, including a non-positive RETURN_VALUE from a helper,
						// ends up here and triggers the rollback.
						hasError = false;
						Logger.Log.Error("sp_posInsertRacunPlacanjeBodovima(Artikal)", ex);
					}
					finally
					{
						if (hasError)
						{
							transaction.Commit();
						}
						else
						{
							transaction.Rollback();
						}
					}
				}
			}

			if (!hasError)
				return new Errors(83);

			return null;
		}
		
		/// <summary>
		/// Inserts one loyalty redemption total for the receipt header and card identifier, with
		/// the redemption type sent as a SmallInt. An amount of exactly 0 returns without a
		/// database call; any other amount, negative included, is written.
		/// </summary>
		private void InsertDraftLoyaltyRedemptionTotal(SqlCommand command, long draftPtr, string draftLoyaltyCustomerIdentifier, decimal draftDraftLoyaltyPaymentAmountPaymentRedeemed, RedemptionType type)
		{
			if (draftDraftLoyaltyPaymentAmountPaymentRedeemed == 0)
				return;

			command.CommandText = "sp_posInsertRacunPlacanjeBodovima";

			Logger.Log.Info(string.Format("Inserting sp_posInsertRacunPlacanjeBodovima: fk_RacunZaglavlje={0},BrojKartice={1},PlacenoBodovima={2},tip={3}"
				, draftPtr, draftLoyaltyCustomerIdentifier, draftDraftLoyaltyPaymentAmountPaymentRedeemed, type));

			command.Parameters.Clear();
			// The card identifier is sent as VarChar(20).
			command.Parameters.Add("@fk_RacunZaglavlje", System.Data.SqlDbType.BigInt).Value = draftPtr;
			command.Parameters.Add("@BrojKartice", System.Data.SqlDbType.VarChar, 20).Value = draftLoyaltyCustomerIdentifier;
			command.Parameters.Add("@PlacenoBodovima", System.Data.SqlDbType.Decimal).Value = draftDraftLoyaltyPaymentAmountPaymentRedeemed;
			command.Parameters.Add("@Tip", System.Data.SqlDbType.SmallInt).Value = (int)type;
			command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.BigInt).Direction		= System.Data.ParameterDirection.ReturnValue;

			command.ExecuteNonQuery();
			long retvalue	= long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
			if (retvalue > 0L)
				return;
			// A non-positive RETURN_VALUE throws, which DraftOnRedeemption catches and turns into
			// a rollback.
			throw new Exception();
		}

		/// <summary>
		/// Inserts one per-item redemption row. Unlike the total insert it has no zero check,
		/// because its only caller here passes positive values only.
		/// </summary>
		private void InsertDraftLoyaltyRedemptionTotalTradeItem(SqlCommand command, Draft draft, int ptr, decimal redeemValue, RedemptionType type)
		{
			command.CommandText = "sp_posInsertRacunPlacanjeBodovimaArtikal";

			Logger.Log.Info(string.Format("Inserting sp_posInsertRacunPlacanjeBodovimaArtikal: fk_RacunZaglavlje={0},fk_Artikal={1},PlacenoBodovima={2},tip={3}"
				, draft.Ptr, ptr, redeemValue, type));

			command.Parameters.Clear();
			command.Parameters.Add("@fk_RacunZaglavlje", System.Data.SqlDbType.BigInt).Value = draft.Ptr;
			command.Parameters.Add("@fk_Artikal", System.Data.SqlDbType.Int).Value = ptr;
			command.Parameters.Add("@PlacenoBodovima", System.Data.SqlDbType.Decimal).Value = redeemValue;
			command.Parameters.Add("@Tip", System.Data.SqlDbType.SmallInt).Value = (int)type;
			command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.BigInt).Direction		= System.Data.ParameterDirection.ReturnValue;

			command.ExecuteNonQuery();
			long retvalue	= long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
			if (retvalue > 0L)
				return;
			throw new Exception();
		}
		
        /// <summary>
        /// Persists the draft and hands the basket, identified by ptr, to Server with the document
        /// type and link. Returns null only after a commit. A null Server gives Errors(153) before
        /// any database work, and other failures give Errors(83) or the error Server returned.
        /// </summary>
        public Errors DraftBasket(Draft draft, int ptr, string documentTypeCode, IWposDocument2ReceiptLink documentLink)
		{
			if(Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Persisting draft number {0} with basket {1}.", User.Point.Receipt, ptr);
			}

			if(Server==null)
			{
				return new Errors(153);
			}
			
			// The default result for every failure path; it is replaced only by what Server.Basket
			// returns.
			Errors			ret						= new Errors(83);
			bool			needToResetPrinter		= false;
			try
			{
				// The connection is a field kept open across calls, so it is created and opened
				// only when absent or not open.
				if (this.connection == null)
				{
					this.connection = new SqlConnection(this.connectionString);
				}
				if(this.connection.State != System.Data.ConnectionState.Open)
				{
					this.connection.Open();
				}
				SqlTransaction transaction	= this.connection.BeginTransaction();
				SqlCommand command			= new SqlCommand("", this.connection, transaction);
				command.CommandType			= System.Data.CommandType.StoredProcedure;
				command.CommandTimeout		= 60;
				// Set once the transaction exists; it stays true in the result only when neither
				// commit nor rollback finished.
				needToResetPrinter			= true;
			
				try
				{
					DateTime created			= DateTime.Now;
					// The same timestamp is stored on the draft and passed to the header and
					// payment inserts, so every row of the receipt carries one time.
					draft.DateTimeReceiptFinalize = created;
					// The header goes first; the later inserts refer to draft.Ptr and
					// draft.GuidHeaderReceipt.
					this.Draft( command, draft, created);
                    this.InsertDraftAdditionalData(command, draft);
					this.InsertIssuedLoyaltyVouchers(command, draft);
                    this.InsertBillBarcodes(command, draft);
					for(int i=0; i<draft.Items.Count;i++)
					{
						// Items are inserted by index so each row gets its 1-based position on the
						// receipt; a new helper is built per item from the draft's payments.
						this.Draft(command, draft, i, new DraftItemInsertHelper(new DraftItemInsertProfitApp(null, draft.Payments)));
					}

					if (draft.Payments != null && draft.Payments.Count > 0)
					{
						for (int i = 0; i< draft.Payments.Count; i++)
						{
							this.Draft(command, draft, created, i);
						}

						// A negative value means more was paid than the items cost. For example,
						// items 95.00 paid with 100.00 give -5.00, which is written as one more
						// payment row; zero or a positive difference writes nothing.
						decimal diffrence = draft.Items.Total - draft.Payments.Total;

						if (diffrence < 0)
							this.Draft(command, draft, created, diffrence);
					}

                    this.InsertRacunZaglavljePodatak(command, draft);

                    // The link gets the receipt GUID before Server.Basket is called. In this
                    // overload documentLink is not null-checked, and a null link throws and rolls
                    // back.
                    documentLink.ReceiptGuidSetter(draft.GuidHeaderReceipt);

                    // The local transaction stays open until Server.Basket returns null, so the
                    // database keeps no receipt for a basket Server refused.
                    if ((ret = Server.Basket(ptr, documentTypeCode, documentLink)) == null)
					{
						transaction.Commit();
						// The receipt counter advances only after a successful commit, so the next
						// draft's number is taken only once this one is stored.
						User.Point.Receipt++;

						needToResetPrinter	= false;
						Stop();
						return null;
					}
				}
				catch(Exception e)
				{
					Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", e);
				}
				// Reached after a non-null result from Server.Basket or any exception above. A
				// successful rollback clears the reset flag; a failed rollback is swallowed and
				// leaves it true.
				try
				{
					transaction.Rollback();
					needToResetPrinter	= false;
				}
				catch
				{
				}
			}
			catch(Exception e)
			{
				Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", e);
			}
			// Stop is called on the failure path as well as before the early success return.
			ret.Reset	= needToResetPrinter;
			Stop();
			return ret;
		}

        /// <summary>
        /// Same flow as the other DraftBasket, but the named stored procedure is passed on to
        /// Server.Basket. Loyalty totals and per-item loyalty rows are added when loyalty is
        /// active, and item round differences are written. The link is optional here, and no
        /// InsertRacunZaglavljePodatak call is made.
        /// </summary>
        public Errors DraftBasket(Draft draft, int ptr, string documentTypeCode, string storedprocedure, IWposDocument2ReceiptLink documentLink)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Persisting draft number {0} with basket {1}.", User.Point.Receipt, ptr);
            }

            if (Server == null)
            {
                return new Errors(153);
            }

            Errors ret = new Errors(83);
            bool needToResetPrinter = false;
            try
            {
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    connection.Open();
                }
                SqlTransaction transaction = connection.BeginTransaction();
                SqlCommand command = new SqlCommand("", this.connection, transaction);
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                needToResetPrinter = true;

                try
                {
                    var created = DateTime.Now;
                    draft.DateTimeReceiptFinalize = created;
                    this.Draft(command, draft, created);
                    this.InsertDraftAdditionalData(command, draft);
                    this.InsertIssuedLoyaltyVouchers(command, draft);
                    this.InsertBillBarcodes(command, draft);
                    for (int i = 0; i < draft.Items.Count; i++)
                    {
                        this.Draft(command, draft, i, new DraftItemInsertHelper(new DraftItemInsertProfitApp(null, draft.Payments)));
                    }

                    if (draft.Payments != null && draft.Payments.Count > 0)
                    {
                        for (int i = 0; i < draft.Payments.Count; i++)
                        {
                            this.Draft(command, draft, created, i);
                        }

                        decimal diffrence = draft.Items.Total - draft.Payments.Total;

                        if (diffrence < 0)
                            this.Draft(command, draft, created, diffrence);
                    }

                    // The loyalty total and one row per loyalty trade item are written only when
                    // the draft's loyalty is active. They belong to the same transaction, so a
                    // failure here also discards the receipt.
                    if (draft.Loyalty.IsActive)
                    {
                        this.InsertDraftLoyaltyTotal(command, draft, User.Point.Sector.LoyaltyCard);

                        foreach (TradeItemLoyaltyInfo item in draft.Loyalty.TradeItems)
                        {
                            this.InsertDraftLoyaltyTradeItem(command, draft, item);
                        }
                    }

                    // Written after all items and payments, so it runs against rows already
                    // inserted for this header.
                    this.DraftItemRoundDifference(command, draft);

                    // A null link is allowed in this overload; the GUID is set only when one is
                    // given.
                    if (documentLink != null)
                    {
                        documentLink.ReceiptGuidSetter(draft.GuidHeaderReceipt);
                    }

                    if ((ret = Server.Basket(ptr, documentTypeCode, storedprocedure,documentLink)) == null)
                    {
                        transaction.Commit();
                        User.Point.Receipt++;

                        needToResetPrinter = false;
                        Stop();
                        return null;
                    }
                }
                catch (Exception e)
                {
                    Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", e);
                }
                try
                {
                    transaction.Rollback();
                    needToResetPrinter = false;
                }
                catch
                {
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", e);
            }
            ret.Reset = needToResetPrinter;
            Stop();
            return ret;
        }

		/// <summary>
		/// Persists the draft and, when a basket is given, sends it to Server with unit, sector,
		/// language, year, user and receipt GUID. A null basket commits the local rows without any
		/// Server call. Unlike the DraftBasket overloads, no Server null check or additional-data
		/// insert is made.
		/// </summary>
		public Errors Draft(Draft draft , Basket basket, string documentTypeCode, string parameterDocHelper)		
		{
			if(Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Persisting draft number {0} with basket.", User.Point.Receipt);
			}

			Errors ret						= new Errors(83);
			bool needToResetPrinter		= false;
			try
			{
				if (this.connection == null)
				{
					this.connection = new SqlConnection(this.connectionString);
				}
				if(this.connection.State != System.Data.ConnectionState.Open)
				{
					this.connection.Open();
				}
				SqlTransaction transaction	= this.connection.BeginTransaction();
				SqlCommand command			= new SqlCommand("", this.connection, transaction);
				command.CommandType			= System.Data.CommandType.StoredProcedure;
				command.CommandTimeout		= 60;
				needToResetPrinter			= true;
			
				try
				{
					DateTime created			= DateTime.Now;
					draft.DateTimeReceiptFinalize = created;
					this.Draft( command, draft, created);

                    this.InsertIssuedLoyaltyVouchers(command, draft);
                    this.InsertBillBarcodes(command, draft);
					for(int i=0; i<draft.Items.Count;i++)
					{
						this.Draft(command, draft, i, new DraftItemInsertHelper(new DraftItemInsertProfitApp(null, draft.Payments)));
					}

					if (draft.Payments != null && draft.Payments.Count > 0)
					{
						for (int i = 0; i< draft.Payments.Count; i++)
						{
							this.Draft(command, draft, created, i);
						}

						decimal diffrence = draft.Items.Total - draft.Payments.Total;

						if (diffrence < 0)
							this.Draft(command, draft, created, diffrence);
					}

					this.InsertRacunZaglavljePodatak(command, draft);

                    // The basket == null test short-circuits, so Server is not called and ret
                    // keeps Errors(83) while the method still returns null after committing.
                    if (basket == null || (ret = Server.Basket(basket, documentTypeCode, (int)User.Point.Sector.Unit.Ptr, (int)User.Point.Sector.Ptr, User.Point.Sector.Unit.Lang, User.Point.Sector.Unit.Year, User.Ptr, draft.GuidHeaderReceipt, parameterDocHelper)) == null)
					{
						Logger.Log.Debug("Commiting local transaction.");
						transaction.Commit();
						User.Point.Receipt++;

						needToResetPrinter	= false;
						Stop();
						return null;
					}
				}
				catch(Exception e)
				{
					Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", e);
				}
				try
				{
					Logger.Log.Warn("Rolling back transaction.");
					transaction.Rollback();
					needToResetPrinter	= false;
				}
				catch
				{
				}
			}
			catch(Exception e)
			{
				Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", e);
			}
			ret.Reset	= needToResetPrinter;
			Stop();
			return ret;
		}

		/// <summary>
		/// Persists the draft, then passes the basket to Wpos after attaching a receipt link to it.
		/// A null basket commits the local rows without calling Wpos.
		/// </summary>
		public Errors Draft(Draft draft , BasketWpos basket)
		{
			Errors ret						= new Errors(83);
			bool needToResetPrinter		= false;
			try
			{
				if (this.connection == null)
				{
					this.connection = new SqlConnection(this.connectionString);
				}
				if(this.connection.State != System.Data.ConnectionState.Open)
				{
					this.connection.Open();
				}
				SqlTransaction transaction	= this.connection.BeginTransaction();
				SqlCommand command			= new SqlCommand("", this.connection, transaction);
				command.CommandType			= System.Data.CommandType.StoredProcedure;
				command.CommandTimeout		= 60;
				needToResetPrinter			= true;
			
				try
				{
					DateTime created			= DateTime.Now;
					draft.DateTimeReceiptFinalize = created;
					this.Draft( command, draft, created);
                    this.InsertIssuedLoyaltyVouchers(command, draft);
                    this.InsertBillBarcodes(command, draft);
					for(int i=0; i<draft.Items.Count;i++)
					{
						this.Draft(command, draft, i, new DraftItemInsertHelper(new DraftItemInsertProfitApp(null, draft.Payments)));
					}

					if (draft.Payments != null && draft.Payments.Count > 0)
					{
						for (int i = 0; i < draft.Payments.Count; i++)
						{
							this.Draft(command, draft, created, i);
						}

						decimal diffrence = draft.Items.Total - draft.Payments.Total;

						if (diffrence < 0)
							this.Draft(command, draft, created, diffrence);
					}

					if (basket != null)
					{
						// The link is built from the sector id, POS number, current receipt number
						// and user. The receipt number is not incremented until after commit, so
						// the link carries the number this receipt is being stored under.
						basket.Document2ReceiptLink = new WposDocument2ReceiptLink(User.Point.Sector.Id.ToString(), PosNumber.ToString(), User.Point.Receipt.ToString(), User.Ptr, User.Point.StaticItems.GetString(StaticItemType.EnableWPosDocument2ReceiptLink), new GenerateReceiptIdMne(GetCompany.PUBusinessUnitCode, User.Point.PUTcrCode));
					}
					if(basket == null || (ret =this.Wpos.Basket(basket)) == null)
					{
						transaction.Commit();
						User.Point.Receipt++;

						needToResetPrinter	= false;
						Stop();
						return null;
					}
				}
				catch(Exception e)
				{
					Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", e);
				}
				try
				{
					transaction.Rollback();
					needToResetPrinter	= false;
				}
				catch
				{
				}
			}
			catch(Exception e)
			{
				Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", e);
			}
			ret.Reset	= needToResetPrinter;
			Stop();
			return ret;
		}
		/// <summary>
		/// Same flow as the Wpos overload, but the basket goes to Spos and no receipt link is
		/// attached.
		/// </summary>
		public Errors Draft(Draft draft , BasketSpos basket)
		{
			Errors ret						= new Errors(83);
			bool needToResetPrinter		= false;
			try
			{
				if (this.connection == null)
				{
					this.connection = new SqlConnection(this.connectionString);
				}
				if(this.connection.State != System.Data.ConnectionState.Open)
				{
					this.connection.Open();
				}
				SqlTransaction transaction	= this.connection.BeginTransaction();
				SqlCommand command			= new SqlCommand("", this.connection, transaction);
				command.CommandType			= System.Data.CommandType.StoredProcedure;
				command.CommandTimeout		= 60;
				needToResetPrinter			= true;
			
				try
				{
					DateTime created			= DateTime.Now;
					draft.DateTimeReceiptFinalize = created;
					this.Draft( command, draft, created);
                    this.InsertIssuedLoyaltyVouchers(command, draft);
                    this.InsertBillBarcodes(command, draft);
					for(int i=0; i<draft.Items.Count;i++)
					{
						this.Draft(command, draft, i, new DraftItemInsertHelper(new DraftItemInsertProfitApp(null, draft.Payments)));
					}

					if (draft.Payments != null && draft.Payments.Count > 0)
					{
						for (int i = 0; i < draft.Payments.Count; i++)
						{
							this.Draft(command, draft, created, i);
						}

						decimal diffrence = draft.Items.Total - draft.Payments.Total;

						if (diffrence < 0)
							this.Draft(command, draft, created, diffrence);
					}

					if(basket == null || (ret =this.Spos.Basket(basket)) == null)					
					{
						transaction.Commit();
						User.Point.Receipt++;

						needToResetPrinter	= false;
						Stop();
						return null;
					}
				}
				catch(Exception e)
				{
					Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", e);
				}
				try
				{
					transaction.Rollback();
					needToResetPrinter	= false;
				}
				catch
				{
				}
			}
			catch(Exception e)
			{
				Logger.Log.Error("Albeno.Pos.Hosts.Host.Draft()", e);
			}
			ret.Reset	= needToResetPrinter;
			Stop();
			return ret;
		}
		/// <summary>
		/// Inserts the receipt line at index item and, when the line persists its discount, its
		/// discount row too. Before inserting, it may overwrite draftItem.Off with a percentage
		/// recomputed from the prices, so the draft object is changed by this call.
		/// </summary>
		private void Draft(SqlCommand	command, Draft draft, int item, IDraftItemInsertHelper insertHelper)
		{
			DraftItem draftItem				= draft.Items[item];
			if(Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Inserting DnevniRacunStavka fk_Artikal = {0}, Kolicina = {1} for draft fk_DnevniRacunZaglavlje = {2}.", draftItem.Ptr, draftItem.Count, draft.Ptr);
			}
			command.Parameters.Clear();
			command.CommandText				= "sp_posInsertDnevniRacunStavka";
			decimal calcpop = 0;
			try 
			{
                // The discount percentage comes from the prices: 100 - 100 * fiscal price / base
                // price, rounded to 2 places. The base is the forced nominal price when a forced
                // discount applies, else OriginalPrice. E.g. base 200.00 and fiscal 150.00 give
                // 25.00.
                calcpop = decimal.Round(100 - 100 * draftItem.Fiscal.Price / (draftItem.ForcedDiscountApplied ? draftItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust : draftItem.OriginalPrice), 2);
			} 
			catch 
			{
                // A zero base price throws DivideByZeroException, and any failure here leaves
                // calcpop at 0, which disables the overwrite below.
                calcpop = 0;
			}
			// Off is replaced only when the computed value is positive and differs by more than
			// 0.03. For example, Off 24.90 against 25.00 is replaced, while 24.98 is kept.
			if (calcpop > 0 && calcpop != draftItem.Off && Math.Abs(calcpop - draftItem.Off) > 0.03M)
			{
				draftItem.Off = calcpop;
			}
			command.Parameters.Add("@fk_DnevniRacunZaglavlje",	System.Data.SqlDbType.BigInt).Value	= draft.Ptr;
			command.Parameters.Add("@fk_Artikal",				System.Data.SqlDbType.Int).Value	= draftItem.Ptr;
			// draftItem.User is sent as the storno cashier; when it is above zero, DateUser also
			// replaces Date as the entry time below.
			command.Parameters.Add("@Fk_KasirStorno",			System.Data.SqlDbType.BigInt).Value	= draftItem.User;
			command.Parameters.Add("@Fk_EanArtikla",			System.Data.SqlDbType.BigInt).Value	= draftItem.Ean;
			command.Parameters.Add("@PLU",						System.Data.SqlDbType.Int).Value	= draftItem.Fiscal.Ptr;
			command.Parameters.Add("@Kolicina",					System.Data.SqlDbType.Decimal).Value= draftItem.Count;
            command.Parameters.Add("@CenaBezPopusta", System.Data.SqlDbType.Decimal).Value = draftItem.ForcedDiscountApplied ? draftItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust : draftItem.OriginalPrice;
            command.Parameters.Add("@ProcenatPopusta", System.Data.SqlDbType.Decimal).Value = draftItem.ForcedDiscountApplied ? draftItem.ForcedReceiptParameters.ProcenatForsiranogPopusta : draftItem.Off;
			command.Parameters.Add("@ProdajnaCena",				System.Data.SqlDbType.Decimal).Value= draftItem.Fiscal.Price;
			command.Parameters.Add("@Fk_PoreskaStopaDatum",		System.Data.SqlDbType.Int).Value	= draftItem.Tariff;
			// Bit 0 of Flags alone decides this flag; other bits are ignored.
			command.Parameters.Add("@DaLiKaucija",				System.Data.SqlDbType.Bit).Value	= ((draftItem.Flags&1L)==1L);
			command.Parameters.Add("@VremeUnosa",				System.Data.SqlDbType.DateTime).Value= draftItem.User > 0 ? draftItem.DateUser : draftItem.Date;
			// Row numbers are 1-based; the same item+1 value is used for the discount row so the
			// two rows match.
			command.Parameters.Add("@RedniBrojStavke",			System.Data.SqlDbType.Int).Value	= (short) (item+1);
            // Forced discounts send AcModel. Otherwise a positive Off with OriginOff 0 is sent as
            // origin 5, and in every other case OriginOff is sent as is.
            command.Parameters.Add("@PorekloPopusta", System.Data.SqlDbType.Int).Value = draftItem.ForcedDiscountApplied ? draftItem.ForcedReceiptParameters.AcModel : (draftItem.Off > 0 && draftItem.OriginOff == 0) ? 5 : draftItem.OriginOff;
			command.Parameters.Add("@DaLiKontrolnaTezina",		System.Data.SqlDbType.Bit).Value	= draftItem.IsCheckoutCount;
			command.Parameters.Add("@KolicinaNeprihvacena",		System.Data.SqlDbType.Decimal).Value= draftItem.CountNotAccepted;
			// No clerk, or a clerk Ptr of zero or less, is stored as NULL.
			command.Parameters.Add("@Fk_KasirProdavac", System.Data.SqlDbType.Int).Value = draftItem.Clerk!=null && draftItem.Clerk.Ptr>0 ? (object)draftItem.Clerk.Ptr : Convert.DBNull;
            // The extra line data is given the same command and adds its parameters before
            // RETURN_VALUE is declared.
            RacunStavkaDodatnoDraftItem racunStavkaDodatno = new RacunStavkaDodatnoDraftItem(command, draftItem, insertHelper.ProfitAppItem);
            racunStavkaDodatno.SetParameters(draft.GuidHeaderReceipt);
			command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.BigInt).Direction		= System.Data.ParameterDirection.ReturnValue;
			command.ExecuteNonQuery();
			// The return value must be read before DraftItemDiscount runs, because that call
			// clears the shared command's parameters.
			long retvalue	= long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
			if(retvalue>0L)
			{
				if (draftItem.PersistDiscount)
				{
					this.DraftItemDiscount(command, draftItem, draft.Ptr, item);
				}
				return;
			}
			throw new Exception();

		}

		/// <summary>
		/// Inserts the discount row for one receipt line. When the line carries a non-empty
		/// discount log, the overload that takes the log writes it instead and this insert is
		/// skipped.
		/// </summary>
		private void DraftItemDiscount(SqlCommand command, DraftItem draftItem, long draftId, int itemIndex)
		{
			if (draftItem.DraftItemDiscountLog != null && draftItem.DraftItemDiscountLog.Count > 0)
			{
				this.DraftItemDiscount(command, draftItem.DraftItemDiscountLog, draftItem, draftId, itemIndex);
				return;
			}

			command.Parameters.Clear();
			command.CommandText				= "sp_posInsertDnevniRacunStavkaAkcija";
			command.Parameters.Add("@fk_DnevniRacunZaglavlje",	System.Data.SqlDbType.BigInt).Value	= draftId;
			command.Parameters.Add("@RedniBrojStavke",			System.Data.SqlDbType.SmallInt).Value= (short)(itemIndex+1);
			command.Parameters.Add("@fk_Artikal",				System.Data.SqlDbType.Int).Value	= draftItem.Ptr;
			command.Parameters.Add("@Kolicina",					System.Data.SqlDbType.Decimal).Value= draftItem.Count;
            // For a forced discount the price-list price is the base. When the forced nominal
            // price equals the price-list price, the forced percentage and forced price are sent;
            // otherwise the promotion percentage and the fiscal price are sent.
            if (draftItem.ForcedDiscountApplied)
            {
                command.Parameters.Add("@CenaBezPopusta", System.Data.SqlDbType.Decimal).Value = draftItem.ForcedReceiptParameters.CenaCenovnik;
                command.Parameters.Add("@ProcenatPopusta", System.Data.SqlDbType.Decimal).Value = draftItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust == draftItem.ForcedReceiptParameters.CenaCenovnik ? draftItem.ForcedReceiptParameters.ProcenatForsiranogPopusta : draftItem.ForcedReceiptParameters.ProcenatAkcijskogPopusta;
                command.Parameters.Add("@ProdajnaCena", System.Data.SqlDbType.Decimal).Value = draftItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust == draftItem.ForcedReceiptParameters.CenaCenovnik ? draftItem.ForcedReceiptParameters.CenaForsirana : draftItem.Fiscal.Price;
            }
            else
            {
                command.Parameters.Add("@CenaBezPopusta", System.Data.SqlDbType.Decimal).Value = draftItem.OriginalPrice;
                command.Parameters.Add("@ProcenatPopusta", System.Data.SqlDbType.Decimal).Value = draftItem.DiscountPercent;
                command.Parameters.Add("@ProdajnaCena", System.Data.SqlDbType.Decimal).Value = draftItem.Fiscal.Price;
            }
			command.Parameters.Add("@Fk_PoreskaStopaDatum",		System.Data.SqlDbType.Int).Value	= draftItem.Tariff;
			command.Parameters.Add("@VremeUnosa",				System.Data.SqlDbType.DateTime).Value= draftItem.User > 0 ? draftItem.DateUser : draftItem.Date;
            // Inside this branch the inner condition has already held, so AcModel is what gets
            // sent. The else branch uses the same origin-5 rule as the line insert.
            if (draftItem.ForcedDiscountApplied && draftItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust == draftItem.ForcedReceiptParameters.CenaCenovnik)
            {
                command.Parameters.Add("@PorekloPopusta", System.Data.SqlDbType.Int).Value = draftItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust == draftItem.ForcedReceiptParameters.CenaCenovnik ? draftItem.ForcedReceiptParameters.AcModel : draftItem.OriginOff;
            }
            else
            {
                command.Parameters.Add("@PorekloPopusta", System.Data.SqlDbType.Int).Value = (draftItem.Off > 0 && draftItem.OriginOff == 0) ? 5 : draftItem.OriginOff;
            }
			// A DiscountId of 0 is stored as NULL rather than as promotion 0.
			if(draftItem.DiscountId==0)
			{
				command.Parameters.Add("@fk_Akcija",	System.Data.SqlDbType.Int).Value= System.DBNull.Value;
			}
			else
			{
				command.Parameters.Add("@fk_Akcija",	System.Data.SqlDbType.Int).Value= draftItem.DiscountId;
			}
			// AdditionalData is sent as NVarChar(50), and a null value is stored as NULL.
			if(draftItem.AdditionalData!=null)
			{
				command.Parameters.Add("@DodatniPodatak", System.Data.SqlDbType.NVarChar, 50).Value= draftItem.AdditionalData;
			}
			else
			{
				command.Parameters.Add("@DodatniPodatak", System.Data.SqlDbType.NVarChar, 50).Value= System.DBNull.Value;
			}
            // The forced-discount columns are added only for forced lines. DodatniSlog is true
            // when the forced nominal price differs from the price-list price.
            if (draftItem.ForcedDiscountApplied)
            {
                command.Parameters.Add("@CenaForsiranaNominalna", System.Data.SqlDbType.Decimal).Value = draftItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust;
                command.Parameters.Add("@CenaForsirana", System.Data.SqlDbType.Decimal).Value = draftItem.ForcedReceiptParameters.CenaForsirana;
                command.Parameters.Add("@ProcenatPopustaForsiran", System.Data.SqlDbType.Decimal).Value = draftItem.ForcedReceiptParameters.ProcenatForsiranogPopusta;
                command.Parameters.Add("@PorekloPopustaForsiran", System.Data.SqlDbType.Int).Value = draftItem.ForcedReceiptParameters.AcModel;
                command.Parameters.Add("@fk_AkcijaForsiran", System.Data.SqlDbType.Int).Value = draftItem.ForcedReceiptParameters.IdAkcije;
                command.Parameters.Add("@DodatniSlog", System.Data.SqlDbType.Bit).Value = (draftItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust != draftItem.ForcedReceiptParameters.CenaCenovnik);
            }

			command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.BigInt).Direction		= System.Data.ParameterDirection.ReturnValue;
			command.ExecuteNonQuery();
			long retvalue	= long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
			if(retvalue>0L)return;
			// A non-positive RETURN_VALUE throws; the exception passes through the line insert to
			// the public method, which rolls back the whole receipt.
			throw new Exception();

		}
		#endregion
	}
}
