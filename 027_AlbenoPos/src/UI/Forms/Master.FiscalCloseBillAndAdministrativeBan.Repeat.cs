/*
 * Closes a sale on the fiscal printer and runs two related front-desk flows: an embassy non-fiscal
 * mode toggle and an administrative ban document for an employee. CloseBill drives the printer in
 * a fixed order. It sets header lines, checks every trade item, sets the operator, opens the
 * receipt and adds items. It then saves the bill to the database, records any self-scan
 * transaction, adds payments, closes the receipt and prints follow-up documents. It returns 0 on
 * success and other integer codes on failure. EmbassiesNonFiscal_Clicked and EmbassyNonFiscalReset
 * share the embassiesNonFiscalModel and partnerProxy fields, which CloseBill reads when it builds
 * the receipt parameters. buttonAdministrativeBan_Clicked saves the ban document, replaces the
 * draft's payments with a single ban payment and closes the bill through CloseBillDocument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using Albeno.Ixnenor.Cs300.Core;
using Albeno.Ixnenor.Cs300.Core.Configuration;
using Albeno.Ixnenor.Cs300.Core.Output;
using Albeno.Commons.Binary;
using Albeno.Devices.Printers.RawPrinterUtility;
using Albeno.Displays.Ocd.Client;
using Albeno.Fiscal.Common;
using Albeno.Fiscal.Common.DataTransferObjects.Kupci;
using Albeno.Fiscal.Common.DataTransferObjects.Robe;
using Albeno.Fiscal.Common.DataTransferObjects.SdcDailyClosing;
using Albeno.Fiscal.Common.DataTransferObjects.StariSaFiljalom;
using Albeno.Fiscal.Hubie.Client;
using Albeno.Fiscal.Hubie.Common.DataTransferObjects.FiscalBill;
using Albeno.Fiscal.Hubie.Common.DataTransferObjects.RestIn;
using Albeno.Fiscal.Hubie.Common.DataTransferObjects.RestOut;
using Albeno.Licensing.Provider;
using Albeno.Pos.Attributes;
using Albeno.Pos.Categories;
using Albeno.Pos.Configuration;
using Albeno.Pos.Connections.Lookups;
using Albeno.Pos.Connections.Statuses;
using Albeno.Pos.DailyBalance;
using Albeno.Pos.Devices.Displays;
using Albeno.Pos.Devices.RequestCodes;
using Albeno.Pos.Devices.Tickers;
using Albeno.Pos.Discounts;
using Albeno.Pos.Discounts.ST;
using Albeno.Pos.Handhelds;
using Albeno.Pos.Hosts;
using Albeno.Pos.Hosts.Counters;
using Albeno.Pos.Hosts.Maestro;
using Albeno.Pos.Hosts.Modifications;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.LoyaltyWeb.Filters;
using Albeno.Pos.LoyaltyWeb.LoyaltyCard;
using Albeno.Pos.LoyaltyWeb.Output.Json;
using Albeno.Pos.Printers;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.Retails.Statuses;
using Albeno.Pos.Retails.Statuses.Requests;
using Albeno.Pos.Safe.AdditionalCoin;
using Albeno.Pos.Safe.AdditionalCoin.Implementation;
using Albeno.Pos.Safe.AdditionalCoin.Printouts;
using Albeno.Pos.SCO;
using Albeno.Pos.Scopes.COS;
using Albeno.Pos.Scopes.COS.Lookups;
using Albeno.Pos.Scopes.COS.Statuses;
using Albeno.Pos.Signals.Messages;
using Albeno.Pos.Signals.Messages.NonFiscalizationMessage;
using Albeno.Pos.Signals.Messages.PrintFiscalizationTemplate;
using Albeno.Pos.Signals.Signal;
using Albeno.Pos.ST;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.UI.Layout;
using Albeno.Pos.UI.Masters;
using Albeno.Pos.VoucherCoupon;
using Albeno.Pos.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TelmeTec;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.Printers;
using Microsoft.Deployment.WindowsInstaller;
using System.Data;
using System.Drawing;
using ESIR_API;
using Albeno.Pos.Discounts.Coupons.JePos;
using Albeno.Devices.Printers.RawPrinterUtility.Model.XFiscal;
using System.Web.Services.Protocols;
using System.Web.Services;
using System.Xml.Serialization;
using log4net;
using PriteRio;
using Albeno.Pos.Discounts.Coupons.VeriFone;
using VR_API;
using Albeno.Pos.Discounts.GiftCard;

namespace Albeno.Pos.UI.Forms
{
	internal partial class Master: Base, IManualBillDiscountPerformer, Albeno.Pos.Discounts.IDiscountReporter, Albeno.Pos.Discounts.IDiscountPointItemsExtension, Albeno.Pos.Discounts.IGetCountDiscountPerformer, Albeno.Pos.Discounts.IGetBufferDiscountPerformer
	{
		/// <summary>
		/// Creates the change alert label inside receiptsMaster on the first call and repositions
		/// it on every call. The label is the receipts width minus 10 wide and 35 high. With a
		/// positive change it sits 5 pixels from the left edge and 3 pixels above the bottom. For
		/// example, a receipts area 400 high puts it at y = 400 - 35 - 3 = 362. Otherwise it is
		/// parked at (8000, 8000).
		/// </summary>
		private void InitializeComponentAlert(
	decimal change, 
	int timeInterval)
		{
			// The label is built only once; later calls reuse the same control and only change its
			// position and text.
			if ((labDisplayChange == null))
			{
				this.labDisplayChange = new LabelAlertFrame(string.Empty, Albeno.Pos.UI.Graphics.Colors.Red, Albeno.Pos.UI.Graphics.Colors.Orange, new System.Drawing.Size((this.receiptsMaster.Width - 10), 35), timeInterval);
				this.labDisplayChange.MessageFont = Albeno.Pos.UI.Graphics.Fonts.Bold14;
				this.labDisplayChange.Name = "labDisplayChange";
				this.labDisplayChange.Size = new System.Drawing.Size((this.receiptsMaster.Width - 10), 35);
				this.labDisplayChange.TabIndex = 12;
				this.receiptsMaster.Controls.Add(this.labDisplayChange);
			}
			// Moving the label far off-screen hides it without touching Visible, so the control
			// stays in receiptsMaster.Controls for the next call.
			this.labDisplayChange.Location = ((change > 0) ? new System.Drawing.Point(5, ((this.receiptsMaster.Height - this.labDisplayChange.Height) - 3)) : new System.Drawing.Point(8000, 8000));
			// A zero or negative change gives an empty message. A positive change is appended to
			// the caption after ": " with two decimals in the local digit format.
			this.labDisplayChange.MessageSet = ((change > 0) ? (Albeno.Pos.UI.Masters.Strings.List[378] + (": " + change.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull))) : string.Empty);
			// Forces receiptsMaster to repaint so the moved label and its new text appear at once.
			this.receiptsMaster.Invalidate();
		}
		
		/// <summary>
		/// Shows each message as its own modal dialog, in list order, so the cashier has to dismiss
		/// one before the next appears.
		/// </summary>
		private void DisplayMessages(System.Collections.Generic.IList<DraftMessage> messages)
		{
			// When the JE_SCO configuration flag is set, no message is shown at all.
			if (Albeno.Pos.SCO.Configuration.JE_SCO) return;

			foreach (Albeno.Pos.UI.Controls.DraftMessage message in messages)
				Albeno.Pos.UI.Forms.Message.Show(this, message.Header, message.Message, message.Footer);
		}
		
		/// <summary>
		/// Returns 0 when the receipt is fiscalized and stored. It returns 85 when a header, trade
		/// item check, operator name or receipt opening fails, or when a status correction fails
		/// before the app restart. It returns 86 or -86 when the receipt had to be skipped,
		/// depending on whether Skip succeeded, and 349 or -348 on some close failures. onError is
		/// written only on the final 85 path. reset is set only when the database reports Reset.
		/// </summary>
		private int CloseBill(Albeno.Pos.Draft draft, bool drawer, bool carder, ref bool reset, ref Albeno.Fiscal.Common.Errors onError)
		{
			if (Albeno.Pos.Logger.Log.IsInfoEnabled)
				Albeno.Pos.Logger.Log.InfoFormat("Closing bill on the fiscal printer (drawer = {0}, carder = {1}).", drawer, carder);

            // With online fiscalization, the stored receipt state (default 1) must be Closed.
            // Otherwise the cashier is asked whether to correct it. A yes calls Skip; if Skip
            // fails, the app restarts and 85 is returned. A no, or a successful Skip, continues
            // with the bill.
            if (fiscal.OnLineFiscalization)
            {
                var stateCurrentValue = (Albeno.Pos.Devices.ThermalPrinter.ReceiptStateType)Albeno.Pos.Setup.Get("pos.receipt.state", 1);
                Logger.Log.ErrorFormat("Close receipt on CloseBill() method, pos.receipt.state flag ({0}).", stateCurrentValue);
                if (stateCurrentValue != Devices.ThermalPrinter.ReceiptStateType.Closed)
                {
                    var response = Albeno.Pos.UI.Forms.Permit.Show(this, "STATUS PRETHODNOG RAČUNA NIJE U STATUSU: ZATVOREN" + Environment.NewLine + "(ukoliko je prethodna transakcija završena uspešno izaberite opciju DA)", "Da li želite da ispravite status računa?");
                    if (response)
                    {
                        Logger.Log.ErrorFormat("Atempting to fix current receipt state...calling Skip() method...ReceiptStateType:{0}", stateCurrentValue);
                        var result = Skip();
                        if (!result)
                        {
                            Logger.Log.ErrorFormat("Correction atempt declined...Skip() method failed");
                            Albeno.Pos.UI.Forms.MessageAlert.Show(this, "KOREKCIJA STATUSA NEUSPEŠNA, NAKON ZATVARANJA PORUKE KASA ĆE SE RESTARTOVATI" + Environment.NewLine + "MOLIMO SAČEKAJTE DA SE POJAVI PROZOR ZA PRIJAVU...");
                            ApplicationManager.RestartApp(this);
                            return 85;
                        }
                    }
                }
            }

			// The point's receipt number is captured before anything is printed; it is used only
			// when the self-scan transaction is recorded.
			long num = this.host.User.Point.Receipt;
			Albeno.Fiscal.Common.Errors errors;

			// Change is shown from the items total against the payments total. The payment reorder
			// happens before any payment is sent to the printer.
			this.DisplayChange(draft.Items.Total, draft.Payments.Total);
			Albeno.Pos.PaymentSorter.ReorderCashAtLastPosition(draft.Payments);

			// The drawer opens before any header line is sent, so it opens even when a later step
			// fails.
			if (drawer)
			{
				Logger.Log.Debug("Opening drawer.");
				this.fiscal.Drawer();
			}
			this.SkipDocument();
			this.ClerkAnalytics.Show(draft);
            #region Je-SCO Fiscal Header
            // The three Header calls run in sequence and each must return null for the next to
            // run: point line, user line (empty text), then Line1. The first non-null error drops
            // through to the final return of 85 with that error.
            if (((errors = this.fiscal.Header(this.fiscal.LinePtr, this.GetFormattedPoint())) == null) && ((errors = this.fiscal.Header(this.fiscal.LineUser, string.Empty)) == null))
			{
				// Line1 text comes from the sector's PromoL1 when one is configured, else from
				// draft.Line1, else stays empty.
				string str = string.Empty;
				if (this.host.User.Point.Sector.PromoL1 != null)
				{
					str = this.PromoL1(draft);
				}
				else if (draft.Line1 != null)
				{
					str = draft.Line1;
				}
				if ((errors = this.fiscal.Header(this.fiscal.Line1, str)) == null)
                #endregion
                {
                    #region Je-SCO Fiscal
                    Logger.Log.Debug("Headers have been successfully set. Preparing trade items.");
					// Items are reordered for this printer before checking, so the check loop and
					// the later add loop walk the same order.
					Albeno.Pos.DraftItemSorterFactory.Reorder(draft.Items, this.fiscal);

					// The first item the printer rejects stops the loop with errors non-null. The
					// remaining items are not checked, and the method ends with 85.
					foreach (Albeno.Pos.Configuration.DraftItem item in draft.Items)
					{
						Albeno.Pos.Devices.TradeItem fiscal = item.Fiscal;
						if (Albeno.Pos.Logger.Log.IsDebugEnabled)
							Albeno.Pos.Logger.Log.DebugFormat("Preparing trade item {0}.", fiscal);

						int num2 = 0;
						if ((errors = this.fiscal.CheckTradeItem(fiscal, false, ref num2)) != null)
						{
							if (Albeno.Pos.Logger.Log.IsErrorEnabled)
								Albeno.Pos.Logger.Log.ErrorFormat("Error {0} ({1}) has been detected while attempting to check trade item {2} with fiscal printer.", errors.Ptr, errors.Message, fiscal);

							break;
						}

						// A positive tariff from the printer is stored on the draft item as its
						// negative. For example, a returned 3 calls Tariff(ptr, -3) for that
						// item's Ptr.
						if (num2 > 0)
						{
							if (Albeno.Pos.Logger.Log.IsWarnEnabled)
								Albeno.Pos.Logger.Log.WarnFormat("Fiscal printer has returned (different) tariff. Changing tariff to the negative returned value.");

							draft.Items.Tariff(fiscal.Ptr, -num2);
						}
					}
					if (errors == null)
					{
						// The operator name is set only after every trade item has passed the
						// check.
						errors = this.fiscal.SetOperatorName(this.host.User.Name);
						if (errors == null)
						{
							Logger.Log.Debug("Trade items check has been completed successfully. Proceeding with the fiscal receipt.");
							bool externalFlag = false;
							try
							{
								// externalFlag becomes true only when void items are kept off the
								// receipt, the receipt total is zero or below, and it has at least
								// one item. Any exception while reading the receipt leaves it
								// false.
								if (noVoidItemsOnReceipt && receiptsMaster.Receipt.Total <= 0 && receiptsMaster.Receipt.Items.Count > 0) externalFlag = true;
							}
							catch { externalFlag = false; }
							var receiptsStatistics = new Albeno.Pos.Devices.ReceiptsStatistics(externalFlag);
							// The embassy model and partnerProxy used here are the values left by
							// EmbassiesNonFiscal_Clicked, or the reset values from
							// EmbassyNonFiscalReset.
							var embassiesModel = EmbassiesNonFiscalFactory.GetEmbassiesNonFiscalModelConfiguration(embassiesNonFiscalModel, partnerProxy);
							receiptsStatistics.ReceiptFiscalParameter = new Albeno.Pos.Devices.ReceiptFiscalParameterGenerator().SetParameter(carder, draft.PartnerInfoOnDocument, this, fiscal, embassiesModel, partnerProxy, flagCashAccount, host.User.Point.StaticItems.GetBoolean(Albeno.Pos.Hosts.StaticItemType.EnableBuyerIdOnCompanyCards));
							// A buyer ID from the NCR SCO collection replaces the generated fiscal
							// parameter and is recorded in the draft's header data. It is then
							// cleared so it cannot reach the next bill.
							if (ncrScoItemCollection != null && !string.IsNullOrEmpty(ncrScoItemCollection.BuyerId))
							{
								receiptsStatistics.ReceiptFiscalParameter = new Albeno.Pos.Devices.ReceiptFiscalParameter(new Albeno.Pos.Devices.ReceiptFiscalParameterClean(ncrScoItemCollection.BuyerId));
								draft.RacunZaglavljePodatak = new Albeno.Pos.RacunZaglavljePodatak(0, InsertRacunZaglavljePodatakType.BuyerIdOnReceiptFlag, ncrScoItemCollection.BuyerId);
								ncrScoItemCollection.SetBuyerId(string.Empty);
							}
							var partnerInfoOnDocument = new Albeno.Pos.Devices.PartnerInfoOnDocumentFactory().Create(this.partnerProxy);
							receiptsStatistics.PartnerInfoOnDocument = partnerInfoOnDocument.Get();
							// A successful open fills receiptsStatistics. The draft's fiscal
							// number is the reported receipt plus one, so a reported 41 gives
							// draft.Fiscal 42.
							if ((errors = this.fiscal.OpenFiscalReceipt(receiptsStatistics, this.fiscal.User, this.host.PosNumber)) == null)
                            {
                                #region Je-SCO
                                Logger.Log.Debug("Fiscal receipt opening has been completed successfully. Proceeding with adding items.");
                                draft.Fiscal = receiptsStatistics.Receipt + 1;
                                foreach (Albeno.Pos.Configuration.DraftItem item2 in draft.Items)
                                {
                                    // When void items are kept off the receipt, items with a
                                    // DateUser later than DateTime.MinValue are not sent to the
                                    // printer, although they were checked above.
                                    if (noVoidItemsOnReceipt && item2.DateUser > DateTime.MinValue) continue;
                                    // One failed item ends the method before the database save:
                                    // Skip is tried, and the result is 86 if it succeeded, -86 if
                                    // not.
                                    if (!this.AddReceiptItem(item2.Fiscal, item2.Count, item2.Price, item2.Off))
                                    {
                                        Logger.Log.Error("Adding receipt item failure has been detected. Trying to skip fiscal receipt and returning corresponding error.");
                                        return (this.Skip() ? 86 : -86);
                                    }
                                }
                                #endregion
                                #region Je-SCO
                                Logger.Log.Debug("Creating bill in a database.");
                                // Under online fiscalization, header data built from the opened
                                // receipt's statistics replaces any buyer-ID header data set
                                // earlier.
                                if (flagCashAccount.FlagCashAccount == FlagCashAccountType.OnLineFiscalization)
                                {
                                    draft.RacunZaglavljePodatak = new RacunZaglavljePodatakBuilder().Create(receiptsStatistics, InsertRacunZaglavljePodatakType.BuyerIdOnReceiptFlag);
                                }

                                // The bill is saved only after all items are on the printer
                                // receipt. The third flag is true only when training mode is OFF.
                                // On a save error, reset copies errors.Reset, the receipt is
                                // skipped and 86 or -86 is returned.
                                if ((errors = this.host.Draft(draft, carder, trainingMode == Albeno.Pos.Configuration.TrainingModeFiscalType.OFF, null)) != null)
                                {
                                    Logger.Log.Error("Error has been detected while creating bill in a database. Trying to skip fiscal receipt and returning corresponding error.");
                                    if (errors.Reset)
                                    {
                                        reset = true;
                                    }
                                    if (!this.Skip())
                                    {
                                        return -86;
                                    }
                                    return 86;
                                }
                                #endregion
                                #region Je-SCO
                                Logger.Log.Debug("Bill has been created successfully in a database. Proceeding with adding payments to the fiscal receipt.");
                                // Only in SelfScan mode is the self-scan record written.
                                // Afterwards the drop handler runs, ssHeader is cleared and a
                                // fresh collection is created, whether or not a header existed.
                                if (receiptsMaster.IsSelfScan == Albeno.Pos.SCO.ReceiptHandlerType.SelfScan)
                                {
                                    if (ssHeader != null)
                                    {
                                        string selfscanParameter = "";
                                        foreach (var r in receiptsMaster.Receipt.Items)
                                        {
                                            // Unless this is a rescan, items whose DateUser year
                                            // is after 2000 are removed from the self-scan
                                            // collection before the parameter is built.
                                            if (r.DateUser.Year > 2000 && !ssHeader.Rescan) selfScanItemCollection.RemoveItemByValue(r.Record.Barcode, r.Pair, r.Pair == -1, host.Scales.Regular, host.Scales.RegularSpecial);
                                        }

                                        string storedProcedure = "sp_InsertSelfScanTransactionOut";
                                        // A partial rescan keeps the default procedure and builds
                                        // a key parameter from the receipt. A full rescan uses the
                                        // full-scan procedure and parameter.
                                        if (!ssHeader.IsFullRescan)
                                        {
                                            selfscanParameter = selfScanItemCollection.GetKeyParameter_ON_TEST(true, receiptsMaster.Receipt.Records, ssHeader.Rescan, host.Scales.Regular, host.Scales.RegularSpecial, host, posConfiguration.QuantityWeightBarcodes, receiptsMaster.Receipt.Items);
                                        }
                                        else
                                        {
                                            // The collection is rebuilt from the receipt only
                                            // while the self-scan button's Ptr is 687. Setting it
                                            // to 680 afterwards stops later full rescans from
                                            // rebuilding until Ptr is set back.
                                            if (buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr == 687)
                                            {
                                                selfScanItemCollection = new Albeno.Pos.SCO.SelfScanItemsCollection();
                                                int sRBarcode = 0;
                                                bool pairedFlag = false;
                                                foreach (ReceiptItem r in receiptsMaster.Receipt.Items)
                                                {
                                                    // Only items with User zero or below are added. An
                                                    // accumulated item adds one entry per unit, so a
                                                    // Count of 3 adds three sequential numbers. A
                                                    // non-accumulated item with Pair above -1 sets
                                                    // pairedFlag, so the next non-accumulated item is
                                                    // skipped and the flag is cleared.
                                                    if (r.User <= 0)
                                                    {
                                                        if (r.Accumulate)
                                                        {
                                                            for (int i = 1; i <= r.Count; i++)
                                                            {
                                                                sRBarcode++;
                                                                // Each entry uses the original barcode when one
                                                                // exists, else the record's barcode.
                                                                selfScanItemCollection.AddItem(sRBarcode, r.BarcodeOriginal != null ? r.BarcodeOriginal : r.Record.Barcode, -1); // svaki paket za 1x
                                                            }
                                                            pairedFlag = false;
                                                        }
                                                        else
                                                        {
                                                            if (pairedFlag)
                                                            {
                                                                pairedFlag = false;
                                                            }
                                                            else
                                                            {
                                                                sRBarcode++;
                                                                selfScanItemCollection.AddItem(sRBarcode, r.BarcodeOriginal != null ? r.BarcodeOriginal : r.Record.Barcode, -1);
                                                                if (!pairedFlag && r.Pair > -1) pairedFlag = true;
                                                            }
                                                        }
                                                    }
                                                }
                                                buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 680;
                                            }
                                            selfscanParameter = selfScanItemCollection.GetKeyParameter_FULLSCAN();
                                            storedProcedure = "sp_InsertSelfScanTransactionOutFullScan";
                                        }
                                        // The transaction is recorded against the receipt number
                                        // captured at the start of the method.
                                        Albeno.Pos.SCO.SelfScan.InsertSelfScanTransactionOut(this, this.host.PosNumber, num, ssHeader, selfscanParameter, ssHeader.Rescan, storedProcedure);
                                    }
                                    this.SelfScanDropped(false);
                                    ssHeader = null;
                                    selfScanItemCollection = new Albeno.Pos.SCO.SelfScanItemsCollection();
                                }
                                #endregion

								#region Je-SCO

								// notIssuedPayments stays true unless at least one payment reaches
								// the printer. It later decides whether the draft is dropped on
								// failure and whether follow-up printing runs.
								bool notIssuedPayments = true;
								if (draft.Payments != null)
								{
                                    // The card non-fiscal text is attached before payments are
                                    // grouped by fiscal type. It is set back to null after the
                                    // first loop pass, so only the first payment sent carries it.
                                    this.fiscal.AdditionalInfoNonFiscalTextList = OnSetTransactionCardOnline(draft);
                                    Albeno.Pos.PaymentSorter.PaymentCollectionGroupedFiscalType(draft.Payments, backsReturnedGoods);
                                    foreach (Albeno.Pos.Payment payment in draft.Payments)
									{
										// A failed payment is only logged; the loop goes on with
										// the remaining payments.
										if (this.AddReceiptPayment(payment, payment.Total))
										{
											notIssuedPayments = false;
										}
										else if (Albeno.Pos.Logger.Log.IsErrorEnabled)
											Albeno.Pos.Logger.Log.ErrorFormat("Adding payment {0} to the fiscal receipt has failed.", payment);
                                        this.fiscal.AdditionalInfoNonFiscalTextList = null;
									}
                                }
                                #endregion

                                #region Je-SCO
                                // transactionState is filled by ReceiptFault only when
                                // FlagPaidFault is set and the receipt is not a void. Otherwise it
                                // keeps its initial values, which the reprint display reads.
                                var transactionState = new Albeno.Pos.Devices.FiscalTransactionState();
								if (this.fiscal.FlagPaidFault && !receiptsStatistics.VoidReceipt)
                                    ReceiptFault(this.fiscal.FaultLimit, ref transactionState);

                                // isOkFiscalized leads to the follow-up work and 0.
                                // isNotOkFiscalize returns 349 without skipping or dropping the
                                // draft. Any other result takes the error path below.
                                switch (this.ReceiptClose(receiptsStatistics, draft))
                                {
                                    case Albeno.Pos.Devices.ReceiptCloseResultType.isOkFiscalized:
                                        {
                                            // A cash-back deposit error is shown to the cashier
                                            // but does not change the successful result.
                                            var logic = new Albeno.Pos.Hosts.FiscalDepositCashBack();
                                            var error = logic.DoDeposit(fiscal, draft.Payments, host);
                                            if (error != null) { MessageAlert.Show(this, error.Message); }

                                            #region ONLINE FISCAL resetuj parametre gresaka
                                            // Stored receipt recovery parameters are reset after a
                                            // successful close, using the host's connection
                                            // string.
                                            Albeno.Pos.Hosts.Host.ReceiptRecover(0, string.Empty, string.Empty, string.Empty, 0, 27, this.host.ConnectionString, -1);
                                            #endregion

                                            Logger.Log.Debug("Fiscal receipt has been closed successfully.");
                                            #endregion
                                            #region Je-SCO
                                            // The reprint display line is four 10-character
                                            // columns: a label, the amount, a second label and
                                            // tender minus amount. For example, amount 950 and
                                            // tender 1000 show 950.00 and 50.00. The secondary
                                            // display shows the payments total and its difference
                                            // from the amount.
                                            if (this.host.Reprint && (this.fiscal.FlagPaidReprintDisplay > 0))
                                            {
                                                this.fiscal.Display(string.Format("{0,-10}{1,10}{2,-10}{3,10}", new object[] { Strings.List[this.fiscal.FlagPaidReprintDisplay], transactionState.Amount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Strings.List[this.fiscal.FlagPaidReprintDisplay + 1], (transactionState.Tender - transactionState.Amount).ToString("N2", Albeno.Pos.Formats.Digits.LocalFull) }));
                                                this.secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, draft.PaymentsInfo + draft.Payments.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), transactionState.Amount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), (draft.Payments.Total - transactionState.Amount).ToString("N2", Albeno.Pos.Formats.Digits.LocalFull));
                                            }

                                            // Two caption lines and a blank line are put in front
                                            // of the first document, and a blank line after it,
                                            // only when that document already has lines.
                                            if (draft.Documents[0].Count > 0)
                                            {
                                                draft.Documents[0].Insert(0, Strings.List[115]);
                                                draft.Documents[0].Insert(1, Strings.List[185]);
                                                draft.Documents[0].Insert(2, string.Empty);
                                                draft.Documents[0].Add(string.Empty);
                                            }

                                            // Report documents print after the fiscal receipt is
                                            // closed. The cumulative discount report follows only
                                            // when the point enables it.
                                            this.PrintReports(draft.Documents);
                                            if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
                                            {
                                                this.PrintReportsCummulativeDiscount(draft, host.User.Point.Sector.Unit.CurrencyDisplayShortName);
                                            }

                                            #region ZA-SCO
                                            // Cash account copies run only when a payment was
                                            // issued and the account mode is PrintToPrinter. An
                                            // invalid service configuration shows a message when
                                            // the service is one of the outputs, but fiscal
                                            // printer output can still go ahead.
                                            if (!notIssuedPayments && flagCashAccount.FlagCashAccount == FlagCashAccountType.PrintToPrinter)
                                            {
                                                var passIfBothIsTrue = printViaServiceConfiguration.Ok();
                                                if (!passIfBothIsTrue)
                                                {
                                                    if (flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.PrintServiceOnly ||
                                                        flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.Both)
                                                    {
                                                        Albeno.Pos.UI.Forms.Message.Show(this,
                                                            Albeno.Pos.UI.Masters.Strings.List[0],
                                                            Albeno.Pos.UI.Masters.Strings.List[2],
                                                            Albeno.Pos.UI.Masters.Strings.List[580], textInputStart.Location);
                                                        Albeno.Pos.Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
                                                    }
                                                }

                                                // Output goes ahead when the service configuration
                                                // is valid and a host server exists, or when the
                                                // output type includes the fiscal printer.
                                                if ((passIfBothIsTrue && host.Server != null) || (flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.FiscalPrinter ||
                                                    flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.Both))
                                                {
                                                    // The cashier confirms first and then picks a
                                                    // partner. A cancelled dialog is only logged. Any
                                                    // exception while reading the result falls back to
                                                    // partner 0 with empty name and data.
                                                    var choosePartnerToService = printViaServiceConfiguration.ResultOK(this, 581);
                                                    if (choosePartnerToService)
                                                    {
                                                        var partnerId = 0;
                                                        string partnerName;
                                                        string partnerData;
                                                        Albeno.Pos.UI.Forms.Partners partners = null;
                                                        Albeno.Pos.Logger.Log.Debug("Asking user to choose partner...preparing cash account printing...");
                                                        partners = new Albeno.Pos.UI.Forms.Partners(host, this, false);
                                                        partners.ShowDialog(this);
                                                        if (partners.ResultStatus == Albeno.Pos.Constants.ResultStatus.Undone)
                                                        {
                                                            Albeno.Pos.Logger.Log.Warn("User did not choose partner...preparing cash account printing...");
                                                        }
                                                        try
                                                        {
                                                            partnerId = partners.Result.Ptr;
                                                            partnerName = partners.Result.Name;
                                                            partnerData = partners.Result.Tag;
                                                        }
                                                        catch
                                                        {
                                                            partnerId = 0;
                                                            partnerName = string.Empty;
                                                            partnerData = string.Empty;
                                                        }
                                                        if (flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.FiscalPrinter ||
                                                            flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.Both)
                                                        {
                                                            // For FiscalPrinter or Both, a non-fiscal copy with
                                                            // the partner's details is printed on the fiscal
                                                            // device.
                                                            var partnersCashAcountOutput = new PartnersCashAccount(host, partnerId, partnerName, partnerData);
                                                            IVReceiptGenerator vReceiptGeneratorNonFiscal = new VReceiptGeneratorNonFiscal(fiscal, partnersCashAcountOutput);
                                                            vReceiptGeneratorNonFiscal.Generate(draft, host);
                                                        }
                                                        if (flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.PrintServiceOnly ||
                                                            flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.Both)
                                                        {
                                                            // For the service, the link is draft ID,
                                                            // organisational unit, partner ID and POS number.
                                                            // Success shows a notification for 2750 ms; failure
                                                            // shows a message.
                                                            var receiptLinkParameters = new long[] { draft.Ptr, host.GetFkOrgUnit(posConfiguration.Server.CompanyCode, posConfiguration.PosNumber), partnerId, host.PosNumber };
                                                            var printViaService = new PrintViaService();
                                                            if (printViaService.TaskPrinter(receiptLinkParameters, printViaServiceConfiguration))
                                                            {
                                                                this.ntfy = new Notificator();
                                                                this.ntfy.TextZaglavlje = Albeno.Pos.UI.Masters.Strings.List[2];
                                                                this.ntfy.TextPoruka = Albeno.Pos.UI.Masters.Strings.List[578];
                                                                this.ntfy.KolikoMiliSekundiPrikazDialoga = 2750;
                                                                this.ntfy.Show();
                                                                this.ntfy.BringToFront();
                                                                Albeno.Pos.Logger.Log.Debug("Successfully printed document via Windows Service");
                                                            }
                                                            else
                                                            {
                                                                Albeno.Pos.Logger.Log.Debug("Printing document via Windows Service failed!");
                                                                Albeno.Pos.UI.Forms.Message.Show(this,
                                                                    Albeno.Pos.UI.Masters.Strings.List[0],
                                                                    Albeno.Pos.UI.Masters.Strings.List[2],
                                                                    Albeno.Pos.UI.Masters.Strings.List[583], textInputStart.Location);
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The receipt ID in this log line is always written
                                                    // as -1.
                                                    Albeno.Pos.Logger.Log.DebugFormat("Printing via Windows Service failed! parameters>> ip:{0}, receipt id>>{1}", printViaServiceConfiguration.IpHost, -1); ;
                                                }
                                            }
                                            #endregion

                                            // The embassy finish step runs only when at least one
                                            // payment reached the printer.
                                            if (!notIssuedPayments)
                                            {
                                                var factory = new Albeno.Pos.Devices.EmbassyModelOnFinishFactory();
                                                var modelOnFinish = factory.Create(embassiesModel, fiscal, host, draft, partnerProxy);
                                                modelOnFinish.ExecuteFinish(this);
                                            }
                                            // In SelfScan or Mscan mode, the scan mode's integer
                                            // value is stored as header data for the saved draft.
                                            if ((receiptsMaster.IsSelfScan == Albeno.Pos.SCO.ReceiptHandlerType.SelfScan) || (receiptsMaster.IsSelfScan == Albeno.Pos.SCO.ReceiptHandlerType.Mscan)) //je-sco: unesi parametar za mod kase
                                                this.host.InsertRacunZaglavljePodatak(draft.Ptr, InsertRacunZaglavljePodatakType.ScanMode, ((int)receiptsMaster.IsSelfScan).ToString());
                                            return 0;
                                        }
                                    case Albeno.Pos.Devices.ReceiptCloseResultType.isNotOkFiscalize:
                                        {
                                            return 349; // erorr message fiscalization transaction
                                        }
                                    default:
                                        {
                                            // With FlagSkipOff, the draft is dropped from the
                                            // database without skipping the receipt. The result is
                                            // -348 when the statistics Tag is 348, else 349.
                                            // Otherwise the draft is dropped only when no payment
                                            // was issued, then Skip decides 86 or -86.
                                            Logger.Log.Error("Closing fiscal receipt error has been detected on fiscal printer. Handling error.");
                                            if (fiscal.FlagSkipOff)
                                            {
                                                if (receiptsStatistics.Tag == 348)
                                                {
                                                    host.DraftDrop(draft.Ptr);
                                                    return -348;
                                                }
                                                else
                                                {
                                                    host.DraftDrop(draft.Ptr);
                                                    return 349;
                                                }
                                            }
                                            if (notIssuedPayments)
                                            {
                                                host.DraftDrop(draft.Ptr);
                                            }
                                            if (!this.Skip())
                                            {
                                                return -86;
                                            }
                                            return 86;
                                        }
                                }
                                #endregion
                            }
						}
					}
				}
			}
			#endregion
			// Reached only when a header, item check, operator name or open step failed, so errors
			// holds that step's non-null error.
			if (Albeno.Pos.Logger.Log.IsErrorEnabled)
				Albeno.Pos.Logger.Log.ErrorFormat("Returning generic fiscal printer error 85 ({0}).", Albeno.Pos.UI.Masters.Strings.List[85]);

			onError = errors;
			return 85;
		}

		/// <summary>
		/// Creates the embassy label in panelLeft on the first call, a third of the panel width
		/// minus 10 wide and 35 high, and brings it to the front. Each call refreshes the text and
		/// places the label top-right or parks it. For example, a panel 900 wide gives width 290 at
		/// x = 900 - 290 - 5 = 605.
		/// </summary>
		private void InitializeComponentEmbassy(
			bool visible,
			EmbassiesNonFiscalModelConfiguration embassiesNonFiscalModel)
		{
			if ((labDisplayInfo == null))
			{
				this.labDisplayInfo = new Albeno.Pos.UI.Controls.LabelAlertFrame(Albeno.Pos.SCO.EmbassiesNonFiscalUtil.GetDiplomatsReceiptText(embassiesNonFiscalModel), Albeno.Pos.UI.Graphics.Colors.Red, Albeno.Pos.UI.Graphics.Colors.Orange, Albeno.Pos.UI.Graphics.Colors.Orange, Albeno.Pos.UI.Graphics.Colors.Orange, new System.Drawing.Size(((panelLeft.Width / 3) - 10), 35), 5);
				this.labDisplayInfo.Visible = true;
				this.labDisplayInfo.Name = "labDisplayInfo";
				this.labDisplayInfo.Size = new System.Drawing.Size(((panelLeft.Width / 3) - 10), 35);
				this.labDisplayInfo.TabIndex = 12;
				this.panelLeft.Controls.Add(this.labDisplayInfo);
				this.labDisplayInfo.BringToFront();
			}
			labDisplayInfo.SetTextStatusMessage(Albeno.Pos.SCO.EmbassiesNonFiscalUtil.GetDiplomatsReceiptText(embassiesNonFiscalModel));
			// The label is shown 5 pixels from the panel's right edge and 3 from the top, or moved
			// to (8000, 8000) when not visible.
			labDisplayInfo.Location = (visible ? new System.Drawing.Point(((panelLeft.Width - labDisplayInfo.Width) - 5), 3) : new System.Drawing.Point(8000, 8000));
		}

		/// <summary>
		/// Returns the embassy state to None: it releases the button, parks the label and resets
		/// the partner proxy that CloseBill reads.
		/// </summary>
		private void EmbassyNonFiscalReset()
		{
			embassiesNonFiscalModel = EmbassiesNonFiscalModelConfiguration.None;
            try
            {
                // Any exception from looking up the embassy button is ignored, so the label and
                // proxy are still reset.
                buttonsController.GetButton(AdditionalButtonType.EmbassiesNonFiscal).Pushed = (embassiesNonFiscalModel != EmbassiesNonFiscalModelConfiguration.None);
            } catch { }
			InitializeComponentEmbassy(false, EmbassiesNonFiscalModelConfiguration.None);

			partnerProxy.DoReset();
		}
		
		/// <summary>
		/// Works as a toggle. With a mode active, the cashier is told it was turned off and the
		/// state is reset. Otherwise the setup runs with the current receipt total. On success it
		/// stores the proxy and mode, shows the label and pushes the button. It starts the payment
		/// click when the setup asks for it. Any exception is swallowed.
		/// </summary>
		public void EmbassiesNonFiscal_Clicked(object sender, System.EventArgs e)
		{
			if (this.DesignMode)
				return;

			try
			{
				if ((embassiesNonFiscalModel != EmbassiesNonFiscalModelConfiguration.None))
				{
					// The alert text depends on whether the active mode is Refaction or another
					// mode.
					Albeno.Pos.UI.Forms.MessageAlert.Show(
						this,
						((embassiesNonFiscalModel == EmbassiesNonFiscalModelConfiguration.Refaction) ? Albeno.Pos.UI.Masters.Strings.List[908] : Albeno.Pos.UI.Masters.Strings.List[733]) + " odjavljena");
					this.partnerProxy.DoReset();
					this.EmbassyNonFiscalReset();
					return;
				}
				var setup = new Albeno.Pos.Hosts.EmbassySetupFactory().Create(fiscal, host, this.receiptsMaster.Receipt.Total);
				var result = setup.Execute(this);
				// A cancelled or failed setup leaves the embassy state and partner proxy as they
				// were.
				if (!result)
					return;

				this.partnerProxy = setup.PartnersProxyGet;
				this.embassiesNonFiscalModel = setup.EmbassiesNonFiscalModel;
				this.InitializeComponentEmbassy(true, this.embassiesNonFiscalModel);
                this.buttonsController.GetButton(AdditionalButtonType.EmbassiesNonFiscal).Pushed = (this.embassiesNonFiscalModel != EmbassiesNonFiscalModelConfiguration.None);
                if (setup.PaidsEvent)
                {
                    this.buttonPaids_Clicked(this, null);
                }
			}
			catch { }
		}

		/// <summary>
		/// Makes an administrative ban document for a chosen employee from the current receipt,
		/// then closes the bill with a single ban payment. Receipt modifiers applied on the way are
		/// reversed on the early exits shown and at the end.
		/// </summary>
		public void buttonAdministrativeBan_Clicked(object sender, System.EventArgs e)
		{
			if (this.DesignMode) return;
			// Does nothing when receiptsMaster.Current is -1.
			if (this.receiptsMaster.Current == -1) return;
			// When the sector requires cover and Cover() fails, the modifiers are reversed and
			// nothing else happens.
			if (host.User.Point.Sector.Cover && !Cover())
			{
				receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
				return;
			}

            UI.Forms.Employees employees = new UI.Forms.Employees(this.host);
			employees.ShowDialog(this);
			if (employees.ResultStatus == Albeno.Pos.Constants.ResultStatus.Undone) return;
			if (Albeno.Pos.Logger.Log.IsDebugEnabled)
			{
				Albeno.Pos.Logger.Log.Debug($"Administrative ban (cease & desist order) (Person) {employees.Result.Name}, PersonnelID: {employees.Result.Tag} has been choosen.");
			}
			// An employee with Ptr zero or below is rejected with a message before any receipt
			// modifiers are applied.
			if (employees.Result.Ptr <= 0)
			{
                UI.Forms.Message.Show(this, Albeno.Pos.UI.Masters.Strings.List[2], Albeno.Pos.UI.Masters.Strings.List[69], string.Empty);
                return;
			}
			Albeno.Pos.Basket basket = null;

			// InvoicePerson modifiers are applied before the draft is taken, so the draft and its
			// basket carry them.
			receiptModifiersManager.ModifyReceipt(BillClosingType.InvoicePerson, receiptsMaster.Receipt);

			Draft draft = receiptsMaster.Draft();
			Albeno.Fiscal.Common.Errors errors = ModifyDraft(draft, BillClosingType.InvoicePerson);

            if (errors != null)
			{
				Albeno.Pos.UI.Forms.Message.Show(this, Albeno.Pos.UI.Masters.Strings.List[0], Albeno.Pos.UI.Masters.Strings.List[894], errors.Message);
				receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
				return;
			}
			else
			{
				// The basket is taken from the modified draft and tagged with the loyalty card of
				// the current customer identifier.
				basket = receiptsMaster.Draft2Basket(draft);
				basket.LoyaltyCardOnBasket = new LoyaltyCardInfoFactory().Create(this.host.User.Point.Sector.LoyaltyCard, receiptsMaster.LoyaltyCustomerIdentifier);
				// An empty basket skips the whole document flow and goes straight to the final
				// reversal.
				if (basket.Items.Count > 0)
				{
					// The personnel number line is added to the prompt only when the employee has
					// a non-empty Tag.
					string sTag = (!string.IsNullOrEmpty(employees.Result.Tag) ? $"\n\nKadrovski broj: [{employees.Result.Tag}]" : string.Empty);
					UI.Forms.Permit permit = new UI.Forms.Permit($"Kreirati dokument administrativne zabrane?{sTag}", $"[{employees.Result.Id.ToString(CultureInfo.InvariantCulture)}] {employees.Result.Name}\n\nIznos= {basket.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)}", true);
					permit.CustomButtonText(130, 38);
					permit.StartPosition = FormStartPosition.CenterScreen;
					permit.ShowDialog(this);
					ThreeStateResultType result = permit.Result;
					int paymentTag = host.User.Point.Sector.PaymentMethodsAddministrativeBan.PaymentMethod.Id;
					// Unless the cashier confirms with Ok, loyalty applied by the modifiers is
					// undone and the loyalty button is restored. The receipt is reversed before
					// returning.
					if (result != ThreeStateResultType.Ok)
					{
						if (receiptModifiersManager.IsActive)
						{
							DeactivateLoyalty();
							ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
							this.buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
						}
						receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
						return;
					}
					int documentReceiptStore = host.User.Point.Sector.Id;
					// The receipt link carries the sector ID, POS number, point receipt number,
					// user Ptr and the "{1}-{2}" pattern. It also carries an ID generator built
					// from the company's business unit code and the point's TCR code.
					IWposDocument2ReceiptLink wposDocument2ReceiptLink = new WposDocument2ReceiptLink(documentReceiptStore.ToString(), host.PosNumber.ToString(), host.User.Point.Receipt.ToString(), host.User.Ptr, "{1}-{2}", new Albeno.Pos.Devices.ThermalPrinter.GenerateReceiptIdMne(this.host.GetCompany.PUBusinessUnitCode, this.host.User.Point.PUTcrCode));
					DateTime now = DateTime.Now;
					// The document date is today's date at midnight, with the time of day dropped.
					basket.Date = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
					// Header and items are saved through the ban and person item procedures before
					// any fiscal step. A save error shows a message and returns.
					errors = host.Employee(basket, employees.Result.Ptr, "sp_posAdministrativnaZabranaZaglavlje", "sp_posProfakturaFizLiceStavka", string.Empty, wposDocument2ReceiptLink);
					if (errors != null)
					{
						Albeno.Pos.UI.Forms.Message.Show(this, Albeno.Pos.UI.Masters.Strings.List[0], Albeno.Pos.UI.Masters.Strings.List[87], errors.Message);
						return;
					}
					Albeno.Pos.Devices.PaymentType nonFiscal = this.host.User.Point.Sector.PaymentMethodsAddministrativeBan.PaymentMethod.Fiscal;
					// Existing payments are replaced by one payment of the full basket total with
					// the ban payment method. For example, a basket of 1,250.00 becomes a single
					// 1,250.00 payment.
					draft.Payments = new PaymentCollection();
					Albeno.Pos.Payment item = new Payment(paymentTag, basket.Total, nonFiscal);
					draft.Payments.Add(item);
					bool reset = false;
					Logger.Log.Debug("Modifying bill (draft).");
					// Coupon discounts are turned off only for this ModifyDraft call and turned
					// back on right after it, before its errors are checked.
					receiptModifiersManager.EnableDisabled(DiscountType.Coupon, host.User.Point.InvoiceClosingBill.BillClosingTypeOnInvoice, active: false);
					errors = ModifyDraft(draft, host.User.Point.InvoiceClosingBill.BillClosingTypeOnInvoice);
					receiptModifiersManager.EnableDisabled(DiscountType.Coupon, host.User.Point.InvoiceClosingBill.BillClosingTypeOnInvoice, active: true);

                    if (errors != null)
					{
						Albeno.Pos.UI.Forms.Message.Show(this, Albeno.Pos.UI.Masters.Strings.List[0], Albeno.Pos.UI.Masters.Strings.List[894], errors.Message);
						return;
					}
					else if (!CheckUnusedBarcodes(draft))
					{
						unusedBarcodesChecked = false;
						return;
					}
					else
					{
                        AskForLoyaltyVoucherIssue(draft);
						Logger.Log.Debug("Processing bill (draft).");
						Albeno.Pos.Hosts.IDocumentReferenceHelper documentReference = new Albeno.Pos.Hosts.DocumentReferenceNone(this.host, false, this.fiscal);
						// Closes with the drawer closed, the basket's DropServer value and the ban
						// end procedure. Only a result of 0 runs the draft and transaction
						// handlers.
						int num2 = this.CloseBillDocument(draft, false, (int)basket.DropServer, null, ref reset, "sp_PosAdministrativnaZabranaKraj", null, ref documentReference, true);
						if (num2 == 0)
						{
							Logger.Log.Debug("Bill (draft) has been processed successfully. Processing non-fiscal parts. Resetting controls.");
							this.OnDraft(draft);
							this.OnSetTransaction(draft);
						}
                        // Controls are reset whatever CloseBillDocument returned.
                        this.ResetControls();
                    }
                }
            }
            // Reached after an empty basket or after the close attempt, so the receipt modifiers
            // are always reversed on these paths.
            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
        }
    }
}
