using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using Albeno.Devices;
using Albeno.Devices.Printers.RawPrinterUtility;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Ixnenor.Cs300.Core;
using Albeno.Fiscal.Hubie;
using Albeno.Licensing.Provider;
using Albeno.Pos.Hosts;
using Albeno.Pos.Kpos2;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;
using Albeno.Pos.StartLife;
using Albeno.Pos.UtilityBillPayment;
using Formats=Albeno.Pos.Formats;
using Albeno.Displays.Ocd.Client;
using Albeno.Commons.Binary;

namespace Albeno.Pos.UI.Forms
{
  using System.ComponentModel.Design;
  using TradeItem = Albeno.Pos.Devices.TradeItem;
  using static Albeno.Pos.Search;

  internal partial class Master : Albeno.Pos.UI.Forms.Base, IManualBillDiscountPerformer, IDiscountReporter, Albeno.Pos.Discounts.IDiscountPointItemsExtension, Albeno.Pos.Discounts.IGetCountDiscountPerformer, Albeno.Pos.Discounts.IGetBufferDiscountPerformer
  {
    private Albeno.Pos.UI.Forms.Base buffer;
    public Albeno.Pos.UI.Forms.Base Buffer { get { return buffer; } set { buffer = value; } }

    Albeno.Pos.Devices.IFiscal fiscal;
#if DUPLICATE // Fiscal is built from Master.GiftCardAndSelfScanButtons.cs
    public Albeno.Pos.Devices.IFiscal Fiscal {get { return fiscal; }}
#endif

    private readonly Albeno.Pos.Hosts.Host host;
    private Albeno.Pos.Devices.IPosTerminal posTerminal;
    private readonly Albeno.Pos.Discounts.ReceiptModifiersManager receiptModifiersManager;
    private ILoyaltyCardValidator loyaltyCardValidator;
    private Albeno.Pos.LoyaltyWeb.ILoyaltySuperCardRedeemOffer ILoyaltySuperCardRedeemOffer;

    private ISecondaryDisplay secondaryDisplay;

    private Albeno.Pos.Discounts.GetCountDiscountParameters getCountDiscountParameters;

    private bool unusedBarcodesChecked;
    private ICardsServerResult cardsServerResult;

    private Albeno.Pos.UI.Controls.Shortcuts shortcutsMaster;

    private Albeno.Pos.UI.Controls.Receipts receiptsMaster;

    private SetBacksReturnedGoods backsReturnedGoods = new SetBacksReturnedGoods();



    private PartnersProxy partnerProxy = new PartnersProxy();
    
    #region IGetCountDiscountPerformer Members

    public Decimal AskForCount(Albeno.Pos.Discounts.IGetBufferDiscountPerformerParameter buffer, decimal totalReceipt)
    {
      
      // Count is reset before the result is checked, so a cancelled dialog or an amount of 0 or
      // less returns 0.
      if (getCountDiscountParameters.IsMade == false)
      {
        decimal p = 0M;
         using (StartLifePayment sl = new StartLifePayment(buffer, totalReceipt))
          {
              sl.ShowDialog(this);
              p = sl.TotalAmount;
            getCountDiscountParameters.Count = 0M;
            if (sl.DialogResult != DialogResult.OK)
            {
              if (Logger.Log.IsInfoEnabled)
              {
                Logger.Log.InfoFormat("StartLifeAmount >> Cancel ... ODUSTALI STE OD DOPLATE START LIFE", new object[0]);
              }
              return this.getCountDiscountParameters.Count;
            }
            if (p <= 0)
            {
              if (Logger.Log.IsInfoEnabled)
              {
                Logger.Log.InfoFormat("StartLifeAmount >> NISTE UNELI IZNOS, ODUSTALI STE OD DOPLATE START LIFE", new object[0]);
              }
              return this.getCountDiscountParameters.Count;
            }

          }
        this.getCountDiscountParameters.Count = p;
      }
      return this.getCountDiscountParameters.Count;
    }


   

    #endregion IGetCountDiscountPerformer Members

    public void CloseBillKpos2(Albeno.Pos.Kpos2.Box box, PaymentCollection payments, System.Collections.Specialized.StringCollection tags)
    {
	    Errors errors;
      string exception = null;

	    // The reordered list is the one written to the draft and sent to the printer, so cash is
	    // always the last payment in both.
	    PaymentSorter.ReorderCashAtLastPosition(payments);

	    var formattedPoint = this.GetFormattedPoint();

      int fault;
      // Each step runs only if the one before returned no error. Any error falls through to the
      // single message at the end of the method. The Line1 and Line2 header results are not
      // checked.
      if ((errors = fiscal.Header(fiscal.LinePtr, formattedPoint)) == null)
      {
        if ((errors = fiscal.Header(fiscal.LineUser, string.Empty)) == null)
        {
          fiscal.Header(fiscal.Line1, ((box.Off == 0) ? string.Empty : (Strings.List[284] + box.Off.ToString("N2", Formats.Digits.LocalFull))));
          if (box.Off1 > 0)
          {
            fiscal.Header(fiscal.Line2, Strings.List[285] + box.Off1.ToString("N2", Formats.Digits.LocalFull));
          }
          else if (box.Off2 > 0)
          {
            fiscal.Header(fiscal.Line2, Strings.List[286] + box.Off2.ToString("N2", Formats.Digits.LocalFull));
          }
          else
          {
            fiscal.Header(fiscal.Line2, string.Empty);
          }
          foreach (TradeItem ti in box.Records)
          {
            fault = 0;
            // A returned error stops the item loop and skips the receipt. A positive fault is
            // passed back negated to the item's tariff instead.
            if ((errors = fiscal.CheckTradeItem(ti, false, ref fault)) != null)
            {
              break;
            }
            else if (fault > 0)
            {
              box.Items.Tariff(ti.Ptr, -fault);
            }
          }
          if (errors == null)
          {
            errors = fiscal.SetOperatorName(host.User.Name);
            if (errors == null)
            {
              Albeno.Pos.ReceiptsStatistics receiptsStatistics = new Albeno.Pos.ReceiptsStatistics();
              if ((errors = fiscal.OpenFiscalReceipt(receiptsStatistics, fiscal.User, host.PosNumber)) == null)
              {
                // The number the receipt opened here will get, one past the count read when it was
                // opened.
                box.Fiscal = receiptsStatistics.Receipt + 1;

                long draft = 0;
                try
                {
                  // Items go to the printer before any database work. A failed item throws to the
                  // outer catch while no transaction is open yet.
                  foreach (Box.Item bi in box.Items)
                  {
                    if (!this.AddReceiptItem(bi.Fiscal, bi.Count, bi.Price, bi.Off))
                    {
                      throw new Exception("FP-Item() Failed.");
                    }
                  }

                  SqlConnection sc = null;
                  SqlConnection tc = null;
                  SqlTransaction st = null;
                  SqlTransaction pt = null;
                  try
                  {
                    // The two databases use separate, independent transactions. Both are committed
                    // only after the printer has closed the receipt, and any exception before that
                    // rolls both back.
                    sc = new SqlConnection(host.ConnectionString);
                    sc.Open();
                    st = sc.BeginTransaction();
                    SqlCommand scommand = new SqlCommand("", sc, st);
                    scommand.CommandType = CommandType.StoredProcedure;
                    scommand.CommandTimeout = 60;
                    tc = new SqlConnection(host.Kpos2.Point);
                    tc.Open();
                    pt = tc.BeginTransaction();
                    SqlCommand tcommand = new SqlCommand("", tc, pt);
                    tcommand.CommandType = CommandType.StoredProcedure;
                    tcommand.CommandTimeout = 60;

                    DateTime date = DateTime.Now;
                    // box.Items[0] requires a non-empty box. An empty box throws here, and the
                    // catch rolls back both transactions.
                    this.host.Draft2(scommand, this.host.User.Point.Receipt, box.Fiscal, box.Items[0].Date, date, box.Items.Total, ref draft);

                    // Reflect (final bill)
                    if (box.TargetMSDE > 0)
                    {
                      this.host.ReflectKpos2(scommand, draft, box.TargetMSDE);
                    }

                    int index;
                    for (index = 0; index < box.Items.Count; ++index)
                    {
                      Box.Item i = box.Items[index];
                      // Draft lines are numbered from 1.
                      host.Draft2(scommand, draft, index + 1, i);
                      if ((tags != null) && (i.Tag != null))
                      {
                        tags.Add(i.Tag);
                      }
                    }

                    for (index = 0; index < payments.Count; ++index)
                    {
                      Payment p = payments[index];
                      host.Draft2(scommand, draft, date, p);
                    }

                    // A negative difference means more was paid than owed. The surplus is stored
                    // as a negative amount.
                    decimal diff = box.Items.Total - payments.Total;
                    if (diff < 0)
                    {
                      host.Draft2(scommand, draft, date, diff);
                    }

                    // Reflect runs when either reflect pointer is still 0. Target is written only
                    // when both are set.
                    if ((box.Reflects.Ptr1 == 0) || (box.Reflects.Ptr2 == 0))
                    {
                      host.Kpos2.Reflect(tcommand, box.Reflects, host.User.Point.Sector.Unit.Ptr, host.User.Ptr);
                    }
                    else if (box.Target != null)
                    {
                      host.Kpos2.Target
                      (
                          tcommand,
                          host.User.Point.Sector.Unit.Ptr,
                          box.Target.Ptr,
                          host.User.Point.Sector.Ptr
                      );
                    }
                    if (box.Bonus)
                    {
                      host.Kpos2.Bonus
                      (
                          tcommand,
                          host.User.Point.Sector.Unit.Ptr,
                          host.User.Point.Sector.Ptr,
                          host.PosNumber,
                          draft,
                          box.Off2,
                          box.Bonus0,
                          box.Bonus1,
                          receiptsMaster.Receipt.Kpos2.Card.Ptr
                      );
                    }

                    foreach (Payment bc in payments)
                    {
                      AddReceiptPayment(bc, bc.Total);
                    }

                    Albeno.Pos.FiscalTransactionState fiscalState = new Albeno.Pos.FiscalTransactionState();
                    DraftFault(fiscal.FaultLimit, ref fiscalState);

                    if (ReceiptClose(receiptsStatistics, receiptsMaster.Draft()) != ReceiptCloseResultType.isOk)
                    {
                      throw new Exception("FP-Close() Failed.");
                    }
                    else
                    {
                      st.Commit();
                      pt.Commit();
                      sc.Close();
                      tc.Close();
                      // The local receipt counter advances only after both commits have succeeded.
                      host.User.Point.Receipt++;
                      ResetControls();

                      this.Refresh();

                      if (host.Reprint && (fiscal.FlagPaidReprintDisplay > 0))
                      {
                        // Four 10-character fields fill the 40-character display: paid amount,
                        // then change as tender minus amount.
                        fiscal.Display(
                            string.Format(
                                "{0,-10}{1,10}{2,-10}{3,10}",
                                Strings.List[fiscal.FlagPaidReprintDisplay],
                                fiscalState.Amount.ToString("N2", Formats.Digits.LocalFull),
                                Strings.List[fiscal.FlagPaidReprintDisplay + 1],
                                (fiscalState.Tender - fiscalState.Amount).ToString("N2", Formats.Digits.LocalFull)
                            )
                        );
                        secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                      }
                      if (tags != null)
                      {
                        // tags must hold at least 19 entries. The second insert at 19 lands above
                        // the column header, so the separator line comes before it.
                        tags[2] = formattedPoint;
                        tags[3] = host.User.Name;
                        tags.Insert(19, string.Format("{0,-10}{1,10}{2,10}", Strings.List[288], Strings.List[289], Strings.List[290]));
                        tags.Insert(19, Strings.List[185]);
                        tags.Add(Strings.List[185]);

                        
                        fiscal.Header(fiscal.LinePtr, "");
                        fiscal.Header(fiscal.LineUser, "");

                        if (fiscal.PrintNonFiscalReceipt(receiptsStatistics, tags) != null)
                        {
                          SkipDocument();
                        }
                      }
                      return;
                    }
                  }
                  catch (Exception exo)
                  {
                    exception = exo.Message;
                    Logger.Log.Error("Albeno.Pos.UI.Forms.Master.Box()\n", exo);
                    if (sc != null)
                    {
                      if (st != null)
                      {
                        st.Rollback();
                      }
                      sc.Close();
                    }
                    if (tc != null)
                    {
                      if (pt != null)
                      {
                        pt.Rollback();
                      }
                      tc.Close();
                    }
                  }
                }
                catch (Exception e)
                {
                  // If a rollback in the inner catch throws, the message already recorded is kept.
                  if (exception == null)
                  {
                    exception = e.Message;
                  }
                  Logger.Log.Error("Albeno.Pos.UI.Forms.Master.Box()\n", e);
                }
                // Skip() decides whether the till stays open. When it does not, the form closes
                // after the message.
                bool skip = this.Skip();
                int n = (skip == true) ? 272 : 273;
                string message = Strings.List[164];
                if (exception != null) // Display error that occured in case
                {
                  message = exception;
                }
                Message.Show(this, Strings.List[0], Strings.List[271] + "\n" + Strings.List[n], message);
                if (skip == false)
                {
                  this.Close();
                }
                return;
              }
            }
          }
        }
      }
      // Reached only when a header, item check, operator or open-receipt step returned an error,
      // so errors is not null here.
      Message.Show(this, Strings.List[0], Strings.List[271] + "\n" + Strings.List[272], errors.Message);
    }

    

    private bool Card()
    {
      // Without an earlier card server result there is nothing to repeat, and no card dialog is
      // shown.
      if (cardsServerResult == null)
      {
        return false;
      }
      Card(Guid.Empty, string.Empty, true);
	    return true;

    }

    private void Card
    (
      Guid cardId,
      string alter,
        bool manual
    )
    {
      CardsResultFacade cardsResultFacade = new CardsResultFacade(cardsServerResult);
      ICardsResultFacade cardsResult = cardsResultFacade.Create(this, host, cardId, alter, manual);

      CardsServerActivation cardsServerActivation = cardsResult.CardActivate();
      if (cardsServerActivation != CardsServerActivation.Ok)
      {
        return;
      }
      cardsServerResult = cardsResult.CardsResult();
      
      cardsServerResult.TransactionReport = cardsResultFacade.TansactionReport;

      string carderGet = cardsServerResult.CarderGet;
      Guid carderPtr = cardsServerResult.Guid;

      Refresh();
      if (carderGet != null)
      {
        if (Logger.Log.IsWarnEnabled)
        {
          Logger.Log.WarnFormat("Error has been detected while attempting to get card. Error: {0}", carderGet);
        }

        // Clearing the result makes the parameterless Card() return false until a card is read
        // again.
        cardsServerResult = null;
        Message.Show(this, Strings.List[0], Strings.List[175], carderGet + "\nKARTICA NIJE PRIJAVLJENA");
        return;
      }

      
      MessageAlertDisplay.MessageAlertDisplayCarderInfo(this, cardsServerResult.CardsServer, host.User.Point.Sector.Unit.Name);
    

      Albeno.Pos.CardsServer.Card card = host.Carder.Card;
      if (Logger.Log.IsDebugEnabled)
      {
        Logger.Log.DebugFormat("Card server has returned card {0}.", card.Ptr);
      }
      if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.Internal && !receiptModifiersManager.IsActive)
      {
        if (loyaltyCardValidator != null)
        {
          foreach (LoyaltyDiscount ld in cardsServerResult.LoyaltyDiscounts.DiscountList)
          {
            loyaltyCardValidator.LoyaltyDiscounts.LoyaltyPtr = host.Carder.Card.Ptr.ToString();

            loyaltyCardValidator.LoyaltyDiscounts.DiscountList.Add(new LoyaltyDiscount() { DiscountType = ld.DiscountType, PtrDiscount = ld.PtrDiscount });
          }
        }
        RegisterLoyaltyCardId(card.Ptr.ToString(CultureInfo.InvariantCulture), 427);
      }

      if (card.SectorLock)
      {
        Logger.Log.Warn("Cards are disabled for the sector.");
        Message.Show(this, Strings.List[2], Strings.List[175], Strings.List[292]);
        return;
      }

      if (BannedItemsLoyaltyCheck(card.Ptr) > 0)
      {
       return;
      }

      if (receiptsMaster.Receipt.Total == 0)
        {
        return;
        }
     
      Albeno.Pos.Discounts.BarcodeBillDiscountSelectfactory.Create(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons,
        (host.User.Point.StaticItems.GetInteger(StaticItemType.EnableDiscountCouponActivation) == 2)).Select(this);

      receiptModifiersManager.ModifyReceipt(BillClosingType.Normal, receiptsMaster.Receipt);

      Logger.Log.Debug("Creating draft.");
      Draft draft = receiptsMaster.Draft();

      Errors errors = this.ModifyDraft(draft, BillClosingType.Normal);
      if (errors != null)
      {
        Message.Show(this, Strings.List[0], Strings.List[894], errors.Message);
        unusedBarcodesChecked = false;
        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
        return;
      }

      // From here on, every refusal must call ReverseReceipt, because ModifyReceipt has already
      // changed the receipt. The returns above ModifyReceipt happen before any modification.
      if (!CheckUnusedBarcodes(draft))
      {
        unusedBarcodesChecked = false;
        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
        
        return;
      }
      
      var internalCardDiscountManager = new  InternalCardDiscountManager();
      internalCardDiscountManager.Apply(draft, CardOff(card), card.DiscountType == 1, card.Ptr);

      decimal bigTotal = receiptsMaster.Receipt.BigTotal;
      host.Carder.Set1 = bigTotal;
      host.Carder.Set2 = internalCardDiscountManager.TotalBefore;
      host.Carder.Set3 = draft.Items.Total;
      host.Carder.Set4 = 0;
      host.Carder.Set5 = 0;
      // Pooler chooses which total counts toward the card's turnover. Any other value leaves
      // Turnover as it was.
      switch (card.Pooler)
      {
        case Albeno.Pos.CardsServer.Poolers.Bigs:
          host.Carder.Turnover = bigTotal;
          break;
        case Albeno.Pos.CardsServer.Poolers.Paids:
          host.Carder.Turnover = draft.Items.Total;
          break;
        case Albeno.Pos.CardsServer.Poolers.Receipts:
          host.Carder.Turnover = internalCardDiscountManager.TotalBefore;
          break;
      }
      if (Logger.Log.IsDebugEnabled)
      {
        Logger.Log.DebugFormat("host.Carder.Set1 = {0}", host.Carder.Set1);
        Logger.Log.DebugFormat("host.Carder.Set2 = {0}", host.Carder.Set2);
        Logger.Log.DebugFormat("host.Carder.Set3 = {0}", host.Carder.Set3);
        Logger.Log.DebugFormat("host.Carder.Set4 = {0}", host.Carder.Set4);
        Logger.Log.DebugFormat("host.Carder.Set5 = {0}", host.Carder.Set5);
        Logger.Log.DebugFormat("host.Carder.Turnover has been set to {0} because card.Pooler was {1}.", host.Carder.Turnover, card.Pooler);
      }
      // The periodic limit is checked against the discounted draft total, not the BigTotal.
      if ((card.Turnover + draft.Items.Total) > card.TurnoverLimit)
      {
        if (Logger.Log.IsWarnEnabled)
        {
          Logger.Log.WarnFormat("Transaction exceeds periodic limit.");
        }
        Message.Show(this, Strings.List[2], Strings.List[175], Strings.List[176]);

        unusedBarcodesChecked = false;
        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);

        return;
      }
      // When the card may not be topped up by another payment, a bill above the balance is refused
      // outright instead of being split.
      if (!card.AllowedAdditionalPayments && (draft.Items.Total > card.AvailableAmount))
      {
        if (Logger.Log.IsWarnEnabled)
        {
          Logger.Log.WarnFormat("Amount on card is less than bill, and the user doesn't have right to add cash payment.");
        }
        Message.Show(this, Strings.List[2], Strings.List[175], Strings.List[177]);

        unusedBarcodesChecked = false;
        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);

        return;
      }
     
      decimal availableAmount;
      // The card covers at most the bill, the card balance and the per-transaction limit, and
      // never more than what is left of the daily limit. It is floored at 0 when the daily limit
      // is already exceeded. Example: bill 500, balance 400, transaction limit 300 gives 300.
      // Daily limit 1000 with 850 already spent cuts it to 150, so fromBill is 350.
      availableAmount = Albeno.Pos.UI.Forms.Card.Covered(card, draft.Items.Total);

      decimal fromBill = draft.Items.Total - availableAmount;

      if (Logger.Log.IsDebugEnabled)
      {
        Logger.Log.DebugFormat("Displaying card information with total {0}, amount to pay {1}, paid {2}", receiptsMaster.Receipt.Total, draft.Items.Total, fromBill);
      }

      CardPaymentParameters cardValues =
          Albeno.Pos.UI.Forms.Card.Show(this, card, internalCardDiscountManager.TotalBefore, draft.Items.Total,
          backsReturnedGoods.ReturnedGoods != null && backsReturnedGoods.ReturnedGoods.Amount > 0);

      if (!cardValues.Proceed)
      {
        unusedBarcodesChecked = false;
        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
        
        return;
      }

      // A positive Leftover is the part the card does not cover, and it is paid through the
      // payment form. The printer deposit query must succeed first.
      if (cardValues.Leftover > 0) // Go to PAYMENT FORM
      {
        if (Logger.Log.IsDebugEnabled)
        {
          Logger.Log.DebugFormat("Available card amount is not enough to pay the whole bill. The difference is {0}.", cardValues.Leftover);
        }
        Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();
        Errors depositErrors = fiscal.Deposit(deposit, 0);
        if (depositErrors == null)
        {
          if (Logger.Log.IsDebugEnabled)
          {
            Logger.Log.DebugFormat("Deposit check succeeded. Available amount is {0}. Displaying payment form.", deposit.Status);
          }
          fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Formats.Digits.Local), cardValues.Leftover.ToString("N2", Formats.Digits.LocalFull)));
          secondaryDisplay.Display(Strings.List[822].ToUpper() + ": " + (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Formats.Digits.Local),
              string.Empty, string.Empty, string.Empty, string.Empty, cardValues.Leftover.ToString("N2", Formats.Digits.LocalFull), string.Empty);

          Paids payments = new Paids
          (
            host,
            posTerminal,
            fiscal,
            cardValues.Leftover,
            deposit,
            fiscal.PaidBorder,
            fiscal.PaidHeader,
            receiptModifiersManager.IsActive,
            Albeno.Pos.SCO.GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(draft, host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)),
            backsReturnedGoods,
            new PaymentImplemeterFactory().Create(host.User.Point.Sector.PaymentTaxFree, draft, partnerProxy)
          );
          // While the payment dialog is open, buffer points to it and the QR reader is enabled.
          // Both are restored afterwards, whatever the dialog returns.
          this.buffer = payments;
          SetReaderQR(true);
          payments.Start(null);
          payments.ShowDialog(this);
          this.buffer = this;
          SetReaderQR(false);

          backsReturnedGoods = payments.ReturnedGoods; // Povrat artikala
          draft.BacksReturnedGoods = backsReturnedGoods;

          // A null result means the extra payment was cancelled, so the card payment is abandoned
          // as well.
          if ((draft.Payments = payments.Result) == null)
          {
            Logger.Log.Warn("Bill cannot be closed using card without additional payments. Aborting closing bill using card operation.");

            fiscal.Display(new string(' ', 40));
            secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

            unusedBarcodesChecked = false;
            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);

            return;
          }
          EftPaymentPrintSlip.Print(draft.Payments, fiscal, 2);
        }
        else
        {
          if (Logger.Log.IsErrorEnabled)
          {
            Logger.Log.ErrorFormat("Deposit check has failed. Error message is {0}.", depositErrors.Message);
          }

          unusedBarcodesChecked = false;
          receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);

          Message.Show(this, Strings.List[0], Strings.List[32], depositErrors.Message);
          return;
        }

      }

      Refresh();

      Wait wait = Wait.Show(Strings.List[178]);

      StringCollection custReport = cardsServerResult.TransactionReport.TransactionReport(card, carderPtr,
          cardValues, internalCardDiscountManager);

      if (custReport != null)
      {

        draft.Documents.Add(custReport);
      }

      // With no extra payment the collection is still null here, and the card payment needs a list
      // to go into.
      if (draft.Payments == null)
      {
        draft.Payments = new PaymentCollection();
      }

      if (cardValues.Limit + cardValues.Payments > 0)
      {
        if (Logger.Log.IsDebugEnabled)
        {
          Logger.Log.DebugFormat("Adding card payment amount {0} to the bill.", cardValues.Limit + cardValues.Payments);
        }
        // The card payment goes first, ahead of any extra payment. Its first tag carries cardId,
        // which is Guid.Empty when Card() starts a manual entry. Its second tag carries the card
        // server's id. Both are in upper case.
        Payment payment = new Payment(host.User.Point.Sector.UserCards.Id, cardValues.Limit + cardValues.Payments, host.User.Point.Sector.UserCards.Fiscal);
        payment.Partner = card.Ptr;

        Payment.Tag tag1 = new Payment.Tag(host.User.Point.Sector.UserCards.Tags[0]);
        Payment.Tag tag2 = new Payment.Tag(host.User.Point.Sector.UserCards.Tags[1]);
        tag1.Buffer = cardId.ToString().ToUpper();
        tag2.Buffer = carderPtr.ToString().ToUpper();
        payment.Tags = new Payment.TagCollection(null);
        payment.Tags.Add(tag1);
        payment.Tags.Add(tag2);

        draft.Payments.AddFirst(payment);

        StringCollection cashierRport = cardsServerResult.TransactionReport.CashierTransactionReport(
              custReport, card, cardValues);
        if (cashierRport != null)
        {
          draft.Documents.Add(cashierRport);
        }
      }

      // The card amount is reserved before the printer is touched. A failed reservation undoes the
      // receipt changes and closes nothing.
      carderGet = host.Carder.Reserve(carderPtr, cardValues.Limit + cardValues.Payments, cardValues.Payments, host.User.Point.Receipt);
      if (carderGet != null)
      {
        wait.Close();
        Message.Show(this, Strings.List[0], Strings.List[174], carderGet);
        unusedBarcodesChecked = false;
        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
        return;
      }

      AskForLoyaltyVoucherIssue(draft);

      Errors errt = null;

      Logger.Log.Debug("Closing bill.");

      draft.PartnerInfoOnDocument = new PartnerInfoOnCards().Create(fiscal, card, draft.Payments);

      draft.GiftFree = this.FreeGift();

      bool resetClick = false;

      bool fiscalRetryEnabled; int maxAttemps;
      // Automatic fiscal retry exists only for a TmSrb printer. The configured attempt count is
      // clamped to 0..100, and retry needs at least 2, since the first call counts as an attempt.
      if (fiscalRetryEnabled = (fiscal as Albeno.Pos.Devices.TmSrb) != null) { maxAttemps = Math.Max(0, Math.Min(100, this.host.User.Point.StaticItems.GetInteger(StaticItemType.FiscalMaxAttempts))); } else { maxAttemps = 0; };
      bool retryFiscal = fiscalRetryEnabled && maxAttemps > 1;
      int attemps = 0;
      bool closeAgain;
      int result;
      do
      {
        // Attempt 0 uses the reservation made above. A retry runs only after RefundOnError
        // succeeded, so the card amount must be reserved again before each new CloseBill.
        if (attemps > 0)
        {
            carderGet = host.Carder.Reserve(carderPtr, cardValues.Limit + cardValues.Payments, cardValues.Payments, host.User.Point.Receipt);
            if (carderGet != null)
            {
                Message.Show(this, Strings.List[0], Strings.List[174], carderGet);
                unusedBarcodesChecked = false;
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                return;
            }
        }
        closeAgain = false;
        errt = null;
        resetClick = false;
        result = CloseBill(draft, true, true, ref resetClick, ref errt);
        // The wait window is open only around the first attempt.
        if (attemps == 0)
        {
          wait.Close();
        }
        if (result == 0)
        {
          OnDraft(draft);
          if (loyaltyCardValidator!= null)
          {
              loyaltyCardValidator.SetTransaction(draft, ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, draft.Items.Total, receiptsMaster.Receipt.BigTotal);
          }

            Logger.Log.Debug("Closing bill using card has been completed successfully.");
            ResetControls();
        }
        else // Error in CloseBill
        {
            bool refundCardState = host.Carder.RefundOnError(host, draft.GuidHeaderReceipt);
            if (!refundCardState)
            {
                Logger.Log.ErrorFormat("Card refund failed. Guid={0}, HeaderGuid={1}, Amount={2}, Attempt={3}. Manual reversal required.", carderPtr, draft.GuidHeaderReceipt, cardValues.Limit + cardValues.Payments, attemps + 1);
            }
            // A retry is offered only when the card refund succeeded. Otherwise the card must be
            // logged in again, and that message is shown.
            bool refreshAndReapply = retryFiscal && refundCardState;
            // A negative result is an error code with its sign flipped, so its absolute value
            // picks the message text.
            Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[result < 0 ? -result : result]
                + (errt != null ? ("\n" + errt.Message) : String.Empty)
                + (refundCardState ? string.Empty : Environment.NewLine + "PONOVITE PRIJAVU INTERNE KARTICE !!!")
                );
            if (!refundCardState) { shortcutsMaster.DisplayTag(DisplayTagType.Cards, "PONOVITE PRIJAVU INTERNE KARTICE !!!"); }
            if (result<0) Logs(draft, "ptr-06");
            // For result 349, answering yes abandons the bill. Answering no retries while attempts
            // stay below the maximum. With maxAttemps 3, CloseBill runs at most three times:
            // failures 1 and 2 retry, failure 3 shows the limit tag and resets.
            if (result == 349) 
            {
              if (Permit.Show(this, Strings.List[340] + (refreshAndReapply == true ? "\n\nIzborom NE sistem će ponoviti pokušaj fiskalizacije automatski" : string.Empty), Strings.List[341]))
              {
                  ResetControls();
              } 
              else if (refreshAndReapply)
              {
                  attemps = attemps + 1;
                  if (attemps < maxAttemps)
                  {
                      closeAgain = true;
                  }
                  else {
                      shortcutsMaster.DisplayTag(DisplayTagType.FiscalizationOnLineInfo, string.Format("Maksimalan broj pokušaja ponovljene fiskalizacije ({0}) dostignut. Stavke će biti uklonjene.", maxAttemps));
                      Logs(draft, "ptr-349-max-attempts");
                      ResetControls();
                      }

              }
            }
            // When no retry follows, a negative result without a reset click ends the whole
            // application.
            if (!closeAgain)
            {
              if (resetClick)
              {
                  OnDraftReset();
              }
              else if (result < 0)
              {
                  System.Windows.Forms.Application.Exit();
              }
            }
        }// Endif Error in CloseBill
      } while (closeAgain);
      // Reached on success and on failure alike. The receipt modifiers applied by ModifyReceipt
      // are always reversed, and the barcode check is forced again for the next bill.
      unusedBarcodesChecked = false;
      receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
      this.Refresh();
    }

    /// <summary>
    /// Returns the card's tiered discount as a percentage of the receipt's BigTotal, not as an
    /// amount. It is 0 when the card is null or has no tiers.
    /// </summary>
    private decimal CardOff(Albeno.Pos.CardsServer.Card card)
    {
      decimal cardOff = 0;
      if ((card != null)
        && (card.PoolOffs != null)
        && (card.PoolOffs.Length > 0)
      )
      {
        decimal totalReceipt = receiptsMaster.Receipt.BigTotal;
        decimal totalOffers = totalReceipt;
        decimal total = card.Turnover + totalReceipt;
        // Tiers are walked in array order. Each tier takes only the part of Turnover + receipt
        // that lies above its Pool and has not been taken by an earlier tier, so tiers must be
        // listed from the highest Pool down. Example: Turnover 900, receipt 200, tiers {Pool 1000,
        // Off 10} then {Pool 0, Off 5}. The first tier takes 100 and adds 10, leaving total 1000.
        // The second takes the remaining 100 and adds 5. That gives cardOff 15, which becomes 15 /
        // 200 * 100 = 7.5.
        for (int i = 0; i < card.PoolOffs.Length; ++i)
        {
          // The total > Turnover test stops the walk once the whole receipt has been spent on
          // tiers. It also keeps a zero or negative receipt from earning anything.
          if ((total > card.PoolOffs[i].Pool) && (total > card.Turnover))
          {
            decimal offers = Math.Min(total - card.PoolOffs[i].Pool, totalOffers);
            cardOff = cardOff + (offers * (card.PoolOffs[i].Off / 100));
            total = total - offers;
            totalOffers = totalOffers - offers;
          }
        }
        if (totalReceipt > 0)
        {
          // Rounded to 6 decimals so the percentage keeps enough precision when it is applied back
          // to the draft.
          cardOff = decimal.Round(decimal.Divide(cardOff, totalReceipt) * 100, 6);
        }
      }
      return cardOff;
    }
  }
}
