/*
 * Closes a sale on the fiscal printer for three kinds of basket (institution, Wpos and Spos) and
 * adds helpers that record a document on the server without a fiscal receipt, print through a
 * Windows service, cover an unpaid remainder in cash, grant a gift and read a card. The three
 * fiscal paths run the same steps in the same order: open the drawer, end any pending document,
 * write three header lines, check each trade item, set the operator name, open the fiscal receipt,
 * add the items, persist the draft through the host, add the payments, settle a fault if that flag
 * is set, close the receipt and print non-fiscal reports. Each path returns an int code: 0 on
 * success, 85 when a step up to and including opening the receipt fails, and 86/-86 (from Skip()),
 * 349 or -348 for later failures. Gratis shows Strings.List at the absolute value of that code.
 * All methods share the fiscal, host and receiptsMaster fields of the form.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Xml.Serialization;
using Microsoft.Win32;
using Albeno.Licensing.Provider;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;
using Timer = System.Windows.Forms.Timer;
using Digits = Albeno.Pos.Formats.Digits;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>
	/// Master window.
	/// </summary>
	internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
	{
		#region Close Bill 

		/// <summary>
		/// Closing bill.
		/// </summary>
		/// <param name="draft">Draft.</param>
		/// <param name="drawer">Define cash drawer should be opened.</param>
		/// <param name="basket">Basket.</param>
		/// <param name="documentTypeCode">Document type.</param>
		/// <param name="reset">Set when the bill has to be reset.</param>
		/// <param name="partnerDocumentFiscals">Partner document fiscals.</param>
		/// <returns>Result.</returns>
		private int CloseBillInstitution(Draft draft, bool drawer, Albeno.Pos.Basket basket, string documentTypeCode, ref bool reset, IPartnerDocumentFiscals partnerDocumentFiscals)
		{
			// When the device flag says institution bills are not closed on the fiscal printer, no
			// receipt is printed at all. The basket is only sent to the server as a document, tied
			// to the draft's header guid, and that method's code (0 or 149) is returned unchanged.
			if (this.fiscal.NotCloseBillInstitutionOnFiscal)
			{
				return CloseBillInstitutionNoFiscal(basket, documentTypeCode, draft.GuidHeaderReceipt);
			}
			else
			{
				Errors errors = null;
				// pptr is the formatted point text. It is written as the first header line
				// (LinePtr) before anything else goes to the receipt.
				string pptr = GetFormattedPoint();

				// Drawer.
				Logger.Log.Debug("Opening drawer.");
				// The drawer opens before any receipt data are sent, and only when the caller
				// asked for it. The debug line above is logged either way.
				if (drawer)
				{
					fiscal.Drawer();
				}

				// Document terminator.
				SkipDocument();

				// Header.
				Logger.Log.Debug("Seting bill number header.");
				// The three header lines are written in a fixed order: point, user (empty text),
				// then promo. Each nested if goes on only while the previous call returned null
				// errors, so any failing header falls through to the final return 85 with nothing
				// added to the receipt.
				if ((errors = this.fiscal.Header(this.fiscal.LinePtr, pptr)) == null)
				{
					Logger.Log.Debug("Setting user header.");
					if ((errors = this.fiscal.Header(this.fiscal.LineUser, string.Empty)) == null)
					{
						Logger.Log.Debug("Setting additional promo header.");
						// The promo line is written as an empty string when the sector has no
						// PromoL1 configured; otherwise PromoL1(draft) builds the text from the
						// draft.
						if ((errors = this.fiscal.Header(
									this.fiscal.Line1,
									this.host.User.Point.Sector.PromoL1 == null ? string.Empty : this.PromoL1(draft))) == null)
						{
							Logger.Log.Debug("Checking trade items.");

							// Check trade items
							DraftItemSorterFactory.Reorder(draft.Items, this.fiscal); 
							// Items are reordered for this fiscal device before checking. The same
							// reordered collection is walked again later when the items are added,
							// so check order and print order match.
							foreach (DraftItem di in draft.Items)
							{
								Albeno.Pos.Devices.TradeItem tradeItem = di.Fiscal;
								int tariff = 0;
								if (Logger.Log.IsDebugEnabled)
								{
									Logger.Log.DebugFormat("Checking trade item {0}.", tradeItem);
								}

								// CheckTradeItem can report a tariff through the ref argument. A
								// positive value is stored negated against the item's Ptr; for
								// example, a tariff of 3 becomes Tariff(ptr, -3). The first
								// failing item breaks the loop with errors still set, so the
								// method ends with 85.
								if ((errors = this.fiscal.CheckTradeItem(tradeItem, false, ref tariff)) != null)
								{
									Logger.Log.Warn("TradeItem check has failed.");
									break;
								}
								else
								{
									if (tariff > 0)
									{
										draft.Items.Tariff(tradeItem.Ptr, -tariff);
									}
								}
							}

							if (errors == null)
							{
								errors = this.fiscal.SetOperatorName(this.host.User.Name);
								if (errors == null)
								{
                                    Logger.Log.Debug("TradeItems check has been finished successfully. Opening fiscal receipt.");

                                    // Fiscal receipt initialize.
                                    Albeno.Pos.ReceiptsStatistics statistics = new Albeno.Pos.ReceiptsStatistics();
                                    // Partner fiscal parameters are attached to the statistics
                                    // only when the partner supplies them. They must be set before
                                    // OpenFiscalReceipt reads the statistics.
                                    if (partnerDocumentFiscals.ReceiptFiscalParameters != null)
                                        statistics.ReceiptFiscalParameter = partnerDocumentFiscals.ReceiptFiscalParameters;

                                    // OpenFiscalReceipt fills statistics. The draft takes the next
                                    // receipt number from it; for example, Receipt 41 gives
                                    // draft.Fiscal 42.
                                    if ((errors = fiscal.OpenFiscalReceipt(statistics, fiscal.User, this.host.PosNumber)) == null)
									{
                                        draft.Fiscal = statistics.Receipt + 1;

                                        // Add items
                                        Logger.Log.Debug("Adding receipt items.");

                                        foreach (DraftItem di in draft.Items)
                                        {
                                            // When noVoidItemsOnReceipt is set, items whose
                                            // DateUser is later than DateTime.MinValue are left
                                            // off the receipt. When the flag is clear, every item
                                            // is added.
                                            if(!noVoidItemsOnReceipt || !(di.DateUser>DateTime.MinValue))
                                            {
                                                if (Logger.Log.IsDebugEnabled)
                                                {
                                                    Logger.Log.DebugFormat("Adding receipt item {0}, quanitity {1}", di.Fiscal, di.Count);
                                                }
                                                
                                                if (!AddReceiptItem(di.Fiscal, di.Count, di.Price, di.Off))
                                                {
                                                    // If an item is refused, the server invoice
                                                    // (DropServer > 0) is dropped first. Skip() then
                                                    // decides the code: 86 when it returns true, -86
                                                    // when it does not.
                                                    if (this.host.Server != null && basket.DropServer > 0)
                                                    {
                                                        Logger.Log.Warn("Dropping invoice on server.");
                                                        this.host.Server.Drop(basket.DropServer, (int)this.host.User.Point.Sector.Unit.Ptr);
                                                    }

                                                    Logger.Log.Warn("Trying to repair fiscal receipt.");
                                                    return Skip() ? 86 : -86;
                                                }
                                            }
                                        }
                                        
                                        // Fiscal.

                                        Logger.Log.Debug("Persisting bill (draft).");
                                        
                                        // The buyer id is taken from the partner parameters after
                                        // ValuateParameters and stored on the draft before
                                        // persisting, so it is saved with the bill. Persisting
                                        // comes after all items are on the receipt but before any
                                        // payment is registered.
                                        DocumentDataManager documentDataManager = new DocumentDataManager(partnerDocumentFiscals.ReceiptFiscalParameters);
                                        documentDataManager.ValuateParameters();
                                        draft.RacunZaglavljePodatak = documentDataManager.BuyerId;

                                        // Persisting Draft (Bill)
                                        if ((errors = host.Draft(draft, basket, documentTypeCode, partnerDocumentFiscals.AdvancedFiscalManager.Buffer)) != null)
                                        {
                                            // Persisting failed: the receipt is open with items
                                            // but no payments. The server invoice is dropped and
                                            // Skip() chooses 86 or -86.
                                            if (Logger.Log.IsWarnEnabled)
                                            {
                                                Logger.Log.WarnFormat("Persisting bill has failed. Error code was {0}. Calling Skip() procedure.", errors.Ptr);
                                            }

                                            // errors.Reset is passed back through the ref
                                            // argument. Gratis, for example, calls OnDraftReset
                                            // when it comes back true.
                                            if (errors.Reset)
                                            {
                                                reset = true;
                                            }

                                            if (this.host.Server != null && basket.DropServer > 0)
                                            {
                                                Logger.Log.Warn("Dropping invoice on server.");
                                                this.host.Server.Drop(basket.DropServer, (int)this.host.User.Point.Sector.Unit.Ptr);
                                            }

                                            return Skip() ? 86 : -86;
                                        }

                                        // Add payments
                                        bool first = true;
                                        // With null Payments nothing is registered and first stays
                                        // true. That later lets a failed close drop the draft.
                                        if (draft.Payments != null)
                                        {
                                            Logger.Log.Debug("Adding payments.");

                                            // Payments are grouped by fiscal type, with
                                            // backsReturnedGoods passed in, before any of them
                                            // reach the device.
                                            PaymentSorter.PaymentCollectionGroupedFiscalType(draft.Payments, backsReturnedGoods);

                                            foreach (Payment payment in draft.Payments)
                                            {
                                                if (Logger.Log.IsDebugEnabled)
                                                {
                                                    Logger.Log.DebugFormat("Adding payment {0}.", payment);
                                                }

                                                // first turns false as soon as one AddReceiptPayment
                                                // call returns true. It is read only when closing
                                                // fails, to decide whether the draft is dropped.
                                                if (this.AddReceiptPayment(payment, payment.Total))
                                                {
                                                    first = false;
                                                }
                                            }
                                        }

                                        // Fault
                                        Logger.Log.Debug("Solving optional fiscal receipt fault.");
                                        // state keeps its default values unless FlagPaidFault is
                                        // set. In that case ReceiptFault fills the amount and
                                        // tender that the reprint display shows.
                                        Albeno.Pos.FiscalTransactionState state = new FiscalTransactionState();

                                        if (this.fiscal.FlagPaidFault)
                                        {
                                            this.ReceiptFault(this.fiscal.FaultLimit, ref state);
                                        }

                                        Logger.Log.Debug("Closing fiscal receipt.");

                                        // Request parameters for this receipt's guid are loaded
                                        // into statistics. ReceiptClose needs them, so this must
                                        // come before the close.
                                        partnerDocumentFiscals.AdvancedFiscalManager.GetRequestParameters(draft.GuidHeaderReceipt, ref statistics);

                                        // Close outcomes: isNotOkFiscalize returns 349 and keeps
                                        // the draft. With FlagSkipOff the draft is dropped and the
                                        // code is -348 when statistics.Tag is 348, otherwise 349.
                                        // In any other case the draft is dropped only if no
                                        // payment was registered, and Skip() picks 86 or -86.
                                        Albeno.Pos.Devices.ReceiptCloseResultType result = ReceiptClose(statistics, draft);
                                        if (result != Albeno.Pos.Devices.ReceiptCloseResultType.isOk)
                                        {
											Logger.Log.Warn("Closing fiscal receipt has failed.");
                                            // The server invoice is dropped on every failed close,
                                            // before the outcome is examined.
                                            if (this.host.Server != null && basket.DropServer > 0)
                                            {
                                                Logger.Log.Warn("Dropping invoice on server.");
                                                this.host.Server.Drop(basket.DropServer, (int)this.host.User.Point.Sector.Unit.Ptr);
                                            }
                                            if (result == Albeno.Pos.Devices.ReceiptCloseResultType.isNotOkFiscalize)
											{
												return 349;
											}                                           
											else if (this.fiscal.FlagSkipOff)
                                            {
                                                Logger.Log.Debug("Dropping bill (draft).");
                                                if(statistics.Tag == 348)
                                                {
                                                    this.host.DraftDrop(draft.Ptr);
                                                    return -348;
                                                }
                                                else
                                                {
                                                    this.host.DraftDrop(draft.Ptr);
                                                    return 349;
                                                }

                                            }

                                            if (first)
                                            {
                                                Logger.Log.Debug("Dropping bill (draft).");
                                                this.host.DraftDrop(draft.Ptr);
                                            }

                                            Logger.Log.Debug("Calling skip procedure.");
                                            return Skip() ? 86 : -86;
                                        }

                                        // DocumentReferenceNone is the default. The factory
                                        // replaces it only when a server invoice exists, and its
                                        // PrintViaService later decides whether printing through
                                        // the Windows service is tried.
                                        IDocumentReferenceHelper documentReference = new DocumentReferenceNone(this.host, first, this.fiscal);

                                        if (this.host.Server != null && basket.DropServer > 0)
                                        {
                                            DocumentReferenceFactory factory = new DocumentReferenceFactory();
                                            documentReference = factory.Create(statistics, this.host, first, this.fiscal, basket.DropServer, false, basket);
                                        }

                                        // Printing
                                        Logger.Log.Debug("Fiscal receipt has been closed successfully. Displaying bill summary.");

                                        // The device line is four 10-character fields: labels are
                                        // left-aligned, amounts right-aligned. With Amount 12.50
                                        // and Tender 20.00, the fields show 12.50 and 7.50. The
                                        // labels come from Strings.List at FlagPaidReprintDisplay
                                        // and the index after it.
                                        if (this.host.Reprint)
                                        {
											if (this.fiscal.FlagPaidReprintDisplay > 0)
											{
												this.fiscal.Display(string.Format(
												"{0,-10}{1,10}{2,-10}{3,10}",
													 Strings.List[this.fiscal.FlagPaidReprintDisplay],
													 state.Amount.ToString("N2", Digits.LocalFull),
													 Strings.List[this.fiscal.FlagPaidReprintDisplay + 1],
													 (state.Tender - state.Amount).ToString("N2", Digits.LocalFull)));
												// The secondary display is cleared with seven empty
												// strings once the paid summary is shown on the
												// device.
												this.secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
											}
                                        }

                                        // Documents[0] must exist. When it holds lines, strings
                                        // 115 and 185 and a blank line are put before them and a
                                        // blank line after; an empty first document is left as it
                                        // is.
                                        if (draft.Documents[0].Count > 0)
                                        {
                                            draft.Documents[0].Insert(0, Strings.List[115]);
                                            draft.Documents[0].Insert(1, Strings.List[185]);
                                            draft.Documents[0].Insert(2, string.Empty);
                                            draft.Documents[0].Add(string.Empty);
                                        }

                                        Logger.Log.Debug("Printing non-fiscal receipts.");
                                        // Every collected document is printed here, after the
                                        // fiscal receipt has closed successfully.
                                        this.PrintReports(draft.Documents);

                                        // The cumulative discount report prints only when that
                                        // static item is enabled, using the unit's short currency
                                        // name.
                                        if (this.host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
                                        {
                                            this.PrintReportsCummulativeDiscount(draft, this.host.User.Point.Sector.Unit.CurrencyDisplayShortName);
                                        }


                                        if (documentReference.PrintViaService)
                                        {

                                            // When the configured port cannot be converted, it
                                            // falls back to 5165.
                                            int port = 0;
                                            try
                                            {
                                                port = System.Convert.ToInt32(this.posConfiguration.Winservice.Port);
                                            }
                                            catch(Exception ex)
                                            {
                                                port = 5165;
                                            }
                                            string ip = string.Empty;
                                            // If reading the host ip throws, the ip stays empty
                                            // and message 580 is shown. The empty ip then sends
                                            // the code to the failure log below instead of
                                            // printing.
                                            try
                                            {
                                                ip = this.posConfiguration.Winservice.Iphost;
                                            }
                                            catch (Exception ex)
                                            {
                                                ip = string.Empty;
                                                Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], this.textInputStart.Location);
                                                Logger.Log.Debug(String.Format("Windows Service configuration is not valid /check Host ip parameter/"));
                                            }
                                            // Service printing needs all three: a non-empty ip, a
                                            // server connection and a server invoice id above
                                            // zero.
                                            if (ip.Length > 0 && this.host.Server != null && basket.DropServer > 0)
                                            {


                                                ThreeStateResultType dopisatidef;
                                                // A setting of "2" asks the user through Permit with
                                                // message 577, and a refusal skips printing. Any
                                                // other value prints without asking.
                                                if (this.host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
                                                {
                                                    if (Permit.Show(this, Strings.List[577], ""))
                                                        dopisatidef = ThreeStateResultType.Ok;
                                                    else
                                                        dopisatidef = ThreeStateResultType.Cancel;
                                                }
                                                else
                                                    dopisatidef = ThreeStateResultType.Ok;

                                                bool bDa = (dopisatidef == ThreeStateResultType.Ok);
                                                bool prosao = false;
                                                if (bDa)
                                                {
                                                    // The print task is sent with the invoice id, user
                                                    // Ptr and port. On success a notificator shows
                                                    // message 578 for 2750 ms; on failure message 583 is
                                                    // shown. Neither outcome changes the return code.
                                                    prosao = PrinterServer.TaskV3Header(this.posConfiguration.Winservice.Iphost,
                                                    basket.DropServer,
                                                    this.host.User.Ptr,
                                                    port);
                                                    if (prosao)
                                                    {
                                                        ntfy = new Notificator();
                                                        ntfy.TextZaglavlje = Strings.List[2];
                                                        ntfy.TextPoruka = Strings.List[578];
                                                        ntfy.KolikoMiliSekundiPrikazDialoga = 2750;
                                                        ntfy.Show();
                                                        ntfy.BringToFront();
                                                        Logger.Log.Debug(String.Format("Successfully printed document via Windows Service"));



                                                    }
                                                    else
                                                    {
                                                        Logger.Log.Debug(String.Format("Printing document via Windows Service failed!"));
                                                        Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[583], this.textInputStart.Location);

                                                    }
                                                }
                                            }
                                            else
                                            {
                                                Logger.Log.Debug(String.Format("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}", ip, basket.DropServer));
                                            }

                                        }

                                        // The partner slip is printed last. The method returns 0
                                        // whether or not printing through the service succeeded.
                                        partnerDocumentFiscals.PrintSlip(draft);

										return 0;
									}
								}
							}
						}
					}
				}
				
				// Reached only when a header, a trade-item check, the operator name or opening the
				// fiscal receipt failed.
				return 85;
			}

		}
		/// <summary>
		/// Closing bill.
		/// </summary>
		/// <param name="draft">Draft.</param>
		/// <param name="ptr">Partner document.</param>
		/// <param name="documentTypeCode">Document type (EFT predracun, trebovanje, ...).</param>
        /// <param name="documentLink">Link wpos document to the receipt.</param>
		/// <returns>Result.</returns>
        private int CloseBillDocumentNonFiscal(Draft draft, int ptr, string documentTypeCode, IWposDocument2ReceiptLink documentLink)
        {
			// The bill is closed only on the server, through Basket with the partner document ptr,
			// type code and link. The draft argument is not read; a server error gives 85,
			// otherwise 0.
			Logger.Log.Debug("Enterning method [CloseBillDocumentNonFiscal].");
			
            // Document.
            Logger.Log.Debug(string.Format("On host.DraftBasket...ptr={0}, documentTypeCode={1}", ptr, documentTypeCode));

            Errors errors;
			if ((errors = this.host.Server.Basket(ptr, documentTypeCode, documentLink)) != null)
			{
				if (Logger.Log.IsWarnEnabled)
				{
					Logger.Log.WarnFormat("Persisting bill has failed. Error code was {0}. [CloseBillDocumentNonFiscal].", errors.Ptr);
				}

				return 85;
			}
			else
			{
				return 0;
			}
        }

        /// <summary>
        /// Same as the overload above, but the stored procedure name is passed on to the server
        /// together with the link.
        /// </summary>
        private int CloseBillDocumentNonFiscal(Draft draft, int ptr, string documentTypeCode, string storedProcedure, IWposDocument2ReceiptLink documentLink)
        {
			Logger.Log.Debug("Enterning method [CloseBillDocumentNonFiscal].");
			
            // Document.
            Logger.Log.Debug(string.Format("On host.DraftBasket...ptr={0}, documentTypeCode={1}, storedProcedure={2}, documentLink={3}", ptr, documentTypeCode, storedProcedure, documentLink));

            Errors errors;
			if ((errors = this.host.Server.Basket(ptr, documentTypeCode, storedProcedure, documentLink)) != null)
			{
				if (Logger.Log.IsWarnEnabled)
				{
					Logger.Log.WarnFormat("Persisting bill has failed. Error code was {0}. [CloseBillDocumentNonFiscal].", errors.Ptr);
				}

				return 85;
			}
			else
			{
				return 0;
			}
        }

		/// <summary>
		/// A null basket returns 0 straight away, so nothing is recorded or printed in that case.
		/// </summary>
		private int CloseBillInstitutionNoFiscal(Albeno.Pos.Basket basket, string documentTypeCode, Guid guidReceipt)
		{
			if (basket == null)
			{
				return 0;
			}

			Errors errors = null;
			
				Logger.Log.Debug("Creating Document (draft) - no receipt, no fiscal.");
                // The document is created from the unit, sector, language, year, user Ptr and the
                // receipt guid, with an empty last argument. Failure returns 149 and skips service
                // printing.
                if ((errors = this.host.Server.Basket(basket, documentTypeCode, (int)this.host.User.Point.Sector.Unit.Ptr, (int)this.host.User.Point.Sector.Ptr, this.host.User.Point.Sector.Unit.Lang, this.host.User.Point.Sector.Unit.Year, this.host.User.Ptr, guidReceipt, string.Empty)) != null)
				{
					if (Logger.Log.IsWarnEnabled)
					{
						Logger.Log.WarnFormat("Creating Document (draft) has failed. {0}", errors.Message);
					}
					return 149;
				}

                PrintViaWinService(basket);

				return 0;
		}

        /// <summary>
        /// Prints the server document through the Windows service only while online fiscalization
        /// is off and the static setting is "1" or "2". The port fallback, ip check, setting "2"
        /// confirmation and success or failure messages work the same as in CloseBillInstitution.
        /// </summary>
        private void PrintViaWinService(Albeno.Pos.Basket basket)
        {
			if (this.fiscal.OnLineFiscalization == false)
			{
				if (this.host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "1" || this.host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
				{
					int port = 0;
					try
					{
						port = System.Convert.ToInt32(this.posConfiguration.Winservice.Port);
					}
					catch(Exception ex)
					{
						port = 5165;
					}
					string ip = string.Empty;
					try
					{
        				ip = this.posConfiguration.Winservice.Iphost;
					}
					catch (Exception ex)
					{
						ip = string.Empty;
						Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], this.textInputStart.Location);
						Logger.Log.Debug(String.Format("Windows Service configuration is not valid /check Host ip parameter/"));
					}
					// The basket must carry a server invoice id above zero; otherwise only the
					// parameters are logged and nothing is sent.
					if (ip.Length > 0 && this.host.Server != null && basket.DropServer > 0)
					{
										

						ThreeStateResultType dopisatidef;
						if (this.host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
						{
							if (Permit.Show(this, Strings.List[577], ""))
								dopisatidef = ThreeStateResultType.Ok;
							else
								dopisatidef = ThreeStateResultType.Cancel;
						}
						else
							dopisatidef = ThreeStateResultType.Ok;

						bool bDa = (dopisatidef == ThreeStateResultType.Ok);
						bool prosao = false;
						if (bDa)
						{
							prosao = PrinterServer.TaskV3Header(this.posConfiguration.Winservice.Iphost,
							basket.DropServer,
							this.host.User.Ptr,
							port);
							if (prosao)
							{
								ntfy = new Notificator();
								ntfy.TextZaglavlje = Strings.List[2];
								ntfy.TextPoruka = Strings.List[578];
								ntfy.KolikoMiliSekundiPrikazDialoga = 2750;
								ntfy.Show();
								ntfy.BringToFront();
								Logger.Log.Debug(String.Format("Successfully printed document via Windows Service"));



							}
							else
							{
								Logger.Log.Debug(String.Format("Printing document via Windows Service failed!"));
								Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[583], this.textInputStart.Location);

							}
						}

					}
					else
					{
						Logger.Log.Debug(String.Format("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}", ip, basket.DropServer));
					}

				}
			}
        }
		
		/// <summary>
		/// Closing bill.
		/// </summary>
		/// <param name="draft">Draft.</param>
		/// <returns>Result.</returns>
		private int CloseBillWpos(Draft draft, BasketWpos basket, ref bool reset)
		{
			// Cash payments are moved to the end before anything else. Unlike the institution
			// path, the drawer always opens, every item is added without filtering, no server
			// invoice is dropped and no partner slip or service printing follows.
			PaymentSorter.ReorderCashAtLastPosition(draft.Payments);
			
			Errors errors = null;
			string pptr = GetFormattedPoint();

			// Drawer.
			fiscal.Drawer();

			// Document terminator.
			SkipDocument();

			// Header.
			if ((errors = fiscal.Header(fiscal.LinePtr, pptr)) == null)
			{
				if ((errors = fiscal.Header(fiscal.LineUser, string.Empty)) == null)
				{
					if ((errors = fiscal.Header(
								fiscal.Line1,
								host.User.Point.Sector.PromoL1 == null ? string.Empty : PromoL1(draft))) == null)
					{
						// Check trade items
						DraftItemSorterFactory.Reorder(draft.Items, this.fiscal);

						foreach (DraftItem di in draft.Items)
						{
							Albeno.Pos.Devices.TradeItem tradeItem = di.Fiscal;
							int tariff = 0;
							if ((errors = fiscal.CheckTradeItem(tradeItem, false, ref tariff)) != null)
							{
								break;
							}
							else
							{
								if (tariff > 0)
								{
									draft.Items.Tariff(tradeItem.Ptr, -tariff);
								}
							}
						}

						if (errors == null)
						{
							errors = fiscal.SetOperatorName(host.User.Name);
							if (errors == null)
							{
								// Fiscal receipt initialize.
								Albeno.Pos.ReceiptsStatistics statistics = new Albeno.Pos.ReceiptsStatistics();
								// Fiscal parameters are attached only when the cash account flag
								// selects online fiscalization; otherwise the receipt opens
								// without them.
								if (this.flagCashAccount.FlagCashAccount == Albeno.Pos.LoyaltyWeb.FlagCashAccountType.OnLineFiscalization)
								{
									statistics.ReceiptFiscalParameter = this.flagCashAccount.FiscalParameter;
								}

								if ((errors = fiscal.OpenFiscalReceipt(statistics, fiscal.User, host.PosNumber)) == null)
								{
									draft.Fiscal = statistics.Receipt + 1;

									// Add items
									foreach (DraftItem di in draft.Items)
									{
										// A refused item goes straight to Skip(). No server
										// document is dropped here.
										if (!this.AddReceiptItem(di.Fiscal, di.Count, di.Price, di.Off))
										{
											return Skip() ? 86 : -86;
										}
									}

									// Fiscal.
									if ((errors = host.Draft(draft, basket)) != null)
									{
										if (errors.Reset)
										{
											reset = true;
										}

										return Skip() ? 86 : -86;
									}

									// Add payments
									bool first = true;
									if (draft.Payments != null)
									{
										// Wpos payments are grouped by fiscal type after cash was
										// moved last. AddReceiptPayment then registers them in the
										// resulting order.
										PaymentSorter.PaymentCollectionGroupedFiscalType(draft.Payments, backsReturnedGoods);
										
										foreach (Payment payment in draft.Payments)
										{
											if (this.AddReceiptPayment(payment, payment.Total))
											{
												first = false;
											}
										}
									}

									// Fault
									Albeno.Pos.FiscalTransactionState state = new FiscalTransactionState();
									if (this.fiscal.FlagPaidFault)
									{
										this.ReceiptFault(fiscal.FaultLimit, ref state);
									}

									Albeno.Pos.Devices.ReceiptCloseResultType result = ReceiptClose(statistics, draft);
									if (result != Albeno.Pos.Devices.ReceiptCloseResultType.isOk)
									{
										// Same close handling as the institution path, including
										// the Tag 348 check and dropping the draft when no payment
										// was registered, but without dropping a server invoice.
										if (result == Albeno.Pos.Devices.ReceiptCloseResultType.isNotOkFiscalize)
										{
											return 349;
										}
										else if (this.fiscal.FlagSkipOff)
										{
											if(statistics.Tag == 348)
											{
												this.host.DraftDrop(draft.Ptr);
												return -348;
											}
											else
											{
												this.host.DraftDrop(draft.Ptr);
												return 349;
											}
										}

										if (first)
										{
											this.host.DraftDrop(draft.Ptr);
										}

										return Skip() ? 86 : -86;
									}

									// Printing

									if (this.host.Reprint && this.fiscal.FlagPaidReprintDisplay > 0)
									{
										// Shown only when both Reprint and a positive
										// FlagPaidReprintDisplay are set. The four 10-character
										// field layout is the same as in the institution path.
										this.fiscal.Display(string.Format(
											"{0,-10}{1,10}{2,-10}{3,10}",
											Strings.List[this.fiscal.FlagPaidReprintDisplay],
											state.Amount.ToString("N2", Digits.LocalFull),
											Strings.List[this.fiscal.FlagPaidReprintDisplay + 1],
											(state.Tender - state.Amount).ToString("N2", Digits.LocalFull)));
										this.secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
									}

									// The first report gets the same two header strings, a blank
									// line before its content and a blank line after, and only
									// when it is not empty.
									if (draft.Documents[0].Count > 0)
									{
										draft.Documents[0].Insert(0, Strings.List[115]);
										draft.Documents[0].Insert(1, Strings.List[185]);
										draft.Documents[0].Insert(2, string.Empty);
										draft.Documents[0].Add(string.Empty);
									}

									this.PrintReports(draft.Documents);

									if (this.host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
									{
										this.PrintReportsCummulativeDiscount(draft, this.host.User.Point.Sector.Unit.CurrencyDisplayShortName);
									}

									return 0;
								}
							}
						}
					}
				}
			}

			return 85;
		}
        
		/// <summary>
		/// Follows the Wpos path step for step, except that no fiscal parameters are attached when
		/// opening and payments are not grouped by fiscal type.
		/// </summary>
		private int CloseBillSpos(Draft draft, BasketSpos basket, ref bool reset)
		{
			PaymentSorter.ReorderCashAtLastPosition(draft.Payments);
			
			Errors errors = null;
			string pptr = GetFormattedPoint();

			// Drawer.
			fiscal.Drawer();

			// Document terminator.
			SkipDocument();

			// Header.
			if ((errors = fiscal.Header(fiscal.LinePtr, pptr)) == null)
			{
				if ((errors = fiscal.Header(fiscal.LineUser, string.Empty)) == null)
				{
					if ((errors = fiscal.Header(
								fiscal.Line1,
								host.User.Point.Sector.PromoL1 == null ? string.Empty : PromoL1(draft))) == null)
					{
						// Check trade items
						DraftItemSorterFactory.Reorder(draft.Items, this.fiscal);

						foreach (DraftItem di in draft.Items)
						{
							Albeno.Pos.Devices.TradeItem tradeItem = di.Fiscal;
							int tariff = 0;
							if ((errors = fiscal.CheckTradeItem(tradeItem, false, ref tariff)) != null)
							{
								break;
							}
							else
							{
								if (tariff > 0)
								{
									draft.Items.Tariff(tradeItem.Ptr, -tariff);
								}
							}
						}

						if (errors == null)
						{
							errors = fiscal.SetOperatorName(host.User.Name);
							if (errors == null)
							{
								// Fiscal receipt initialize.
								Albeno.Pos.ReceiptsStatistics statistics = new Albeno.Pos.ReceiptsStatistics();
								if ((errors = fiscal.OpenFiscalReceipt(statistics, fiscal.User, host.PosNumber)) == null)
								{
									draft.Fiscal = statistics.Receipt + 1;

									// Add items
									foreach (DraftItem di in draft.Items)
									{
										if (!this.AddReceiptItem(di.Fiscal, di.Count, di.Price, di.Off))
										{
											return Skip() ? 86 : -86;
										}
									}

									// Fiscal.
									if ((errors = host.Draft(draft, basket)) != null)
									{
										if (errors.Reset)
										{
											reset = true;
										}

										return Skip() ? 86 : -86;
									}

									// Add payments
									bool first = true;
									if (draft.Payments != null)
									{
										// Payments are registered in the order left by
										// ReorderCashAtLastPosition, so any cash payment comes
										// last.
										foreach (Payment payment in draft.Payments)
										{
											if (this.AddReceiptPayment(payment, payment.Total))
											{
												first = false;
											}
										}
									}

									// Fault
									Albeno.Pos.FiscalTransactionState state = new FiscalTransactionState();
									if (this.fiscal.FlagPaidFault)
									{
										this.ReceiptFault(fiscal.FaultLimit, ref state);
									}

									Albeno.Pos.Devices.ReceiptCloseResultType result = ReceiptClose(statistics, draft);
									// A failed close is handled the same way as in the Wpos path:
									// 349, -348, or dropping the draft when no payment was
									// registered, then Skip().
									if (result != Albeno.Pos.Devices.ReceiptCloseResultType.isOk)
									{
										if (result == Albeno.Pos.Devices.ReceiptCloseResultType.isNotOkFiscalize)
										{
											return 349;
										}
										else if (this.fiscal.FlagSkipOff)
										{
											if(statistics.Tag == 348)
											{
												this.host.DraftDrop(draft.Ptr);
												return -348;
											}
											else
											{
												this.host.DraftDrop(draft.Ptr);
												return 349;
											}
										}

										if (first)
										{
											this.host.DraftDrop(draft.Ptr);
										}

										return Skip() ? 86 : -86;
									}

									// Printing

									if (this.host.Reprint && this.fiscal.FlagPaidReprintDisplay > 0)
									{
										this.fiscal.Display(string.Format(
											"{0,-10}{1,10}{2,-10}{3,10}",
											Strings.List[this.fiscal.FlagPaidReprintDisplay],
											state.Amount.ToString("N2", Digits.LocalFull),
											Strings.List[this.fiscal.FlagPaidReprintDisplay + 1],
											(state.Tender - state.Amount).ToString("N2", Digits.LocalFull)));
										this.secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
									}

									if (draft.Documents[0].Count > 0)
									{
										draft.Documents[0].Insert(0, Strings.List[115]);
										draft.Documents[0].Insert(1, Strings.List[185]);
										draft.Documents[0].Insert(2, string.Empty);
										draft.Documents[0].Add(string.Empty);
									}

									this.PrintReports(draft.Documents);

									if (this.host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
									{
										this.PrintReportsCummulativeDiscount(draft, this.host.User.Point.Sector.Unit.CurrencyDisplayShortName);
									}

									return 0;
								}
							}
						}
					}
				}
			}

			return 85;
		}

        #endregion

		#region Reklamaciju

		/// <summary>
		/// Covers a shortfall on the open receipt with cash. The device state is read first, and
		/// the remainder s = Amount - Tender. For example, Amount 100, Tender 95 and limit 10 give
		/// s = 5, which is registered as a cash payment with the sector's cash id, raising Tender
		/// to 100. With limit 3 the same receipt returns error 322.
		/// </summary>
		private Errors DraftFault(decimal limit, ref Albeno.Pos.FiscalTransactionState state)
		{
			Errors errors;
			if ((errors = fiscal.GetFiscalTransactionState(state)) != null)
			{
				return errors;
			}

			decimal s = state.Amount - state.Tender;
			if (s > 0)
			{
				if (s > limit)
				{
					return new Errors(322);
				}
				else if ((errors = fiscal.RegisterPayment(new Payment(host.User.Point.Sector.Cashs.Id, s, global::Albeno.Pos.Devices.PaymentType.Cash), s)) != null)
				{
					return errors;
				}

				state.Tender += s;
			}
			else if(!fiscal.FlagCancel && state.Amount == 0)
			{
				if ((errors = fiscal.RegisterCashPaymentTotal()) != null)
				{
					return errors;
				}
			}

			return null;
		}
		
		#endregion

		#region Dobrodosnica

		/// <summary>
		/// Runs the gift check only when host.Gratis is on, a server is connected, the terminal is
		/// not SCO and the setting equals Gift. Bit 1 of the user flags must be clear, and the call
		/// sets it, so the check is skipped while that bit stays set. A granted gift shows the
		/// Gratis form with optional relief and returns true; the bill itself is not changed.
		/// </summary>
		private bool FreeGift()
		{
			if (this.host.Gratis && this.host.Server != null && !Albeno.Pos.SCO.Configuration.JE_SCO)
			{
				// ispitivanja o dodeli poklona		
                if (host.User.Point.StaticItems.GetInteger(StaticItemType.GratisReceiptAsRegularWithGift) == (int)GratisReceiptType.Gift
					&&
					(this.host.User.Flags & 1) != 1)
				{
					Wait w = Wait.Show(Strings.List[200]);
					decimal total = this.receiptsMaster.Receipt.Total;
					// The server is asked with the unit Ptr and the current receipt total. The
					// wait dialog closes after the answer comes back.
					bool f = this.host.Server.Gratis((int)this.host.User.Point.Sector.Unit.Ptr,total);
					this.host.User.Flags |= 1;
					w.Close();
					
					if (f)
					{
						int gratisRelief = 0;
						if(this.host.User.Point.Sector.GratisHost != null)
						{
							gratisRelief = new GratisService(this.host, false).GratisShow();
						}
						Albeno.Pos.UI.Forms.Gratis.Show(this, total, gratisRelief, false);

						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike FreeGift, this runs when the setting is not Gift and does not check host.Gratis.
		/// A granted gift is turned into a separate bill: a new draft is paid in full by the
		/// sector's Gratis payment type, a report is added, and the draft is closed through
		/// CloseBill.
		/// </summary>
		private bool Gratis()
		{
			if (this.host.Server != null && !Albeno.Pos.SCO.Configuration.JE_SCO)
			{
				// ispitivanja o dodeli poklona		
                if (host.User.Point.StaticItems.GetInteger(StaticItemType.GratisReceiptAsRegularWithGift) != (int)GratisReceiptType.Gift
					&&
					(this.host.User.Flags & 1) != 1)
				{
					Wait w = Wait.Show(Strings.List[200]);
					decimal total = this.receiptsMaster.Receipt.Total;
					bool f = this.host.Server.Gratis((int)this.host.User.Point.Sector.Unit.Ptr, total);
					this.host.User.Flags |= 1;
					w.Close();

					if (f)
					{
						int gratisRelief = 0;
						if (this.host.User.Point.Sector.GratisHost != null)
						{
							gratisRelief = new GratisService(this.host, true).GratisShow();
						}
						Albeno.Pos.UI.Forms.Gratis.Show(this, total, gratisRelief, true);

						// printing
						Draft draft = this.receiptsMaster.Draft();
						// The draft gets one payment with the sector's Gratis id and fiscal type
						// for the whole total, replacing any payments it had.
						draft.Gratis = true;
						draft.Payments = new PaymentCollection();
						draft.Payments.Add(new Payment(host.User.Point.Sector.Gratis.Id, total, host.User.Point.Sector.Gratis.Fiscal));

						StringCollection report = new StringCollection();
						report.Add(Strings.List[199].ToUpper());
						report.Add(Strings.List[193]);
						report.Add(Strings.List[185]);
						report.Add(string.Empty);
						// Label and total are padded to 15 characters each, so the line is 30
						// characters wide; for a total of 1234.5 the right field shows 1,234.50 in
						// the local number format.
						report.Add(string.Format("{0,-15}{1,15}", Strings.List[188], total.ToString("N2", Digits.LocalFull)));
						report.Add(string.Empty);
						draft.Documents.Add(report);

						// fiscal receipt as non-fiscal?
						Errors errors = null;
						bool reset = false;

                        // The modifier is picked from the fiscal device and the gift setting, and
                        // it adjusts the draft before the bill is closed.
                        IGratisReceiptModifier receiptModifier = GratisReceiptModifierFactory.Create(this.fiscal, host.User.Point.StaticItems.GetInteger(StaticItemType.GratisReceiptAsRegularWithGift));

						receiptModifier.OnDraftModified(draft);

						int r = this.CloseBill(draft, true, false, ref reset, ref errors);
						// Code 0 records the draft and resets the controls. Any other code shows
						// Strings.List at its absolute value; for example, -86 shows message 86.
						if (r == 0)
						{
							this.OnDraft(draft);
							this.ResetControls();
						}
						else
						{
							Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[r < 0 ? -r : r]);

							if (r < 0)
							{
								// Negative codes also log the draft under the tag "ptr-07".
								this.Logs(draft, "ptr-07");
							}

							// For 349 the user is asked through Permit with messages 340 and 341.
							// The controls are reset only when the user confirms.
							if (r == 349)
							{
								if (Permit.Show(this, Strings.List[340], Strings.List[341]))
								{
									this.ResetControls();
								}
							}

							// A reset reported by the close takes precedence: the draft is reset.
							// Without it, a negative code closes the form.
							if (reset)
							{
								this.OnDraftReset();
							}
							else
							{
								if (r < 0)
								{
									this.Close();
								}
							}
						}
					
						// True is returned once a gift was granted, whatever the close result was,
						// so callers know the gift path ran.
						return true;
					}
				}
			}
			return false;
		}

		#region KPOS card

		/// <summary>
		/// Card dialog show.
		/// </summary>
		private int KposCard()
		{
			// Reads a card track through a dialog. Cancel returns 0. OK looks the card up by unit
			// Ptr and track and stores it on the receipt, returning 1. Any exception from the
			// lookup closes the wait dialog, shows message 163 with the exception text and returns
			// -1.
			KposCard input = new KposCard();
			if (DialogResult.OK == input.ShowDialog(this))
			{
				this.Refresh();

				Wait w = Wait.Show(Strings.List[244]);
				try
				{
                    Albeno.Pos.Kpos2.Card card = this.host.Kpos2.Card(this.host.User.Point.Sector.Unit.Ptr, input.Track);
					// The Kpos2 context is created only when missing, so an existing context keeps
					// its other data and only its Card is replaced.
					if (this.receiptsMaster.Receipt.Kpos2 == null)
					{
                        this.receiptsMaster.Receipt.Kpos2 = new Albeno.Pos.Kpos2.Context();
					}
                    this.receiptsMaster.Receipt.Kpos2.Card = card;
					w.Close();

					return 1;
				}
				catch (Exception e)
				{
					w.Close();
					Message.Show(this, Strings.List[0], Strings.List[163], e.Message);

					return -1;
				}
			}
			return 0;
		}
		#endregion

		#endregion
	}
}
