using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Controls;
using Point = System.Drawing.Point;

namespace Albeno.Pos.UI.Forms
{
  internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
  {
    public void buttonForcedDiscountItems_Clicked(object sender, EventArgs e)
    {
      if (this.DesignMode)
        return;
      this.logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ULAZ]", (byte) 60, ILogOnPosType.MLP_FORCED_DISCOUNT_START);
      // The buttons controller is parked at 8000,8000 while the dialogs are open. Every exit below
      // passes the saved position to RemoveControl, which puts it back.
      Point formPosition = this.buttonsController.FormPosition;
      this.buttonsController.FormPosition = new Point(8000, 8000);
      DiscountForcedConfiguration discountForcedConfiguration;
      try
      {
        discountForcedConfiguration = this.discountForcedParametersCollection != null && this.discountForcedParametersCollection.Count > 0 ? this.discountForcedParametersCollection[0] : (DiscountForcedConfiguration) null;
      }
      catch
      {
        discountForcedConfiguration = null;
      }
      // A form-sized panel covers the screen. It is brought to the front again after each dialog
      // closes and removed by RemoveControl on every exit.
      Panel coverPanel = new Panel();
      this.Controls.Add(coverPanel);
      coverPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      coverPanel.Location = new Point(0, 0);
      coverPanel.Name = "xPane";
      coverPanel.Size = this.Size;
      coverPanel.TabIndex = 0;
      coverPanel.TabStop = false;
      coverPanel.BringToFront();
      // The list is shown only with two or more configurations; with one, the first is used
      // without asking. A null from the list ends the flow as cancelled.
      if (this.discountForcedParametersCollection != null && this.discountForcedParametersCollection.Count > 1)
      {
        using (ForcedDiscountList forcedDiscountList = new ForcedDiscountList(this.discountForcedParametersCollection, Strings.List[689], Strings.List[690]))
        {
          forcedDiscountList.ShowDialog(this);
          coverPanel.BringToFront();
          discountForcedConfiguration = forcedDiscountList.DiscountForcedConfiguration;
        }
      }
      if (discountForcedConfiguration == null)
      {
        this.RemoveControl(coverPanel, formPosition);
        this.logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ODUSTAO]", (byte) 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
      }
      else
      {
        // Authorisation is asked only when DaLiAutorizacija is set; otherwise 1 lets the flow go
        // on. Zero or less from RightsUser ends it.
        int rightsResult = !discountForcedConfiguration.DaLiAutorizacija ? 1 : this.RightsUser(26, discountForcedConfiguration.RazlogNaziv);
        if (rightsResult <= 0)
        {
          this.RemoveControl(coverPanel, formPosition);
          this.logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - IZLAZ]", (byte) 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
        }
        else
        {
          Decimal itemCount = 0M;
          Decimal discountedCount = 0M;
          Decimal discountPercentage = 0M;
          int itemIndex = -1;
          using (ForcedDiscount forcedDiscount = new ForcedDiscount(this.receiptsMaster.Receipt.Items, Strings.List[622] + " (" + discountForcedConfiguration.RazlogNaziv + ")", discountForcedConfiguration.VaziZaArtikleNaAkciji, this.host.User.Point.Sector.Unit.UseDiscountBlockType, this.receiptsMaster.Current, discountForcedConfiguration.RazlogNaziv, (int) this.host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt)))
          {
            forcedDiscount.ShowDialog(this);
            coverPanel.BringToFront();
            // A negative CurrentId means cancelled; otherwise it indexes Receipt.Items.
            itemIndex = forcedDiscount.CurrentId;
          }
          if (itemIndex < 0)
          {
            this.logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ODUSTAO]", (byte) 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
            this.RemoveControl(coverPanel, formPosition);
          }
          else
          {
            ReceiptRecord record = this.receiptsMaster.Receipt.Items[itemIndex].Record;
            ReceiptItem receiptItem = this.receiptsMaster.Receipt.Items[itemIndex];
            Decimal originalPrice = receiptItem.Fiscal.OriginalPrice;
            Decimal itemPrice = receiptItem.Fiscal.Price;
            Decimal percent = receiptItem.Fiscal.DiscountPercent;
            // The discount base is the original price, unless the configuration applies to the
            // promotional price, in which case it is the current price.
            Decimal discountBase = originalPrice;
            if (discountForcedConfiguration.VaziZaAkcijskuCenu)
              discountBase = itemPrice;
            try
            {
              // Defaults to the first configured percentage. An empty list gives 0, which cancels
              // below.
              discountPercentage = discountForcedConfiguration.ProcentiPopusta[0].ProcenatPopusta;
            }
            catch
            {
              discountPercentage = 0M;
            }
            // The percentage prompt appears only with two or more choices.
            if (discountForcedConfiguration.ProcentiPopusta != null && discountForcedConfiguration.ProcentiPopusta.Count > 1)
            {
              using (ForcedDiscountPercentage percentageDialog = new ForcedDiscountPercentage(discountForcedConfiguration.ProcentiPopusta, Strings.List[620] + " (" + discountForcedConfiguration.RazlogNaziv + ")", receiptItem.Fiscal.NameItemScreenDisplay))
              {
                percentageDialog.ShowDialog(this);
                coverPanel.BringToFront();
                discountPercentage = percentageDialog.DiscountPercentage;
              }
            }
            if (discountPercentage <= 0M)
            {
              this.logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ODUSTAO]", (byte) 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
              this.RemoveControl(coverPanel, formPosition);
            }
            else
            {
              bool fractionalCount;
              int recordResult;
              // Repeats only when RecordForced returned 1, more than one percentage is configured,
              // the item does not always show its quantity, and the line is not a single piece.
              // The chosen percentage is kept; the count is read again and the quantity prompt is
              // shown again.
              do
              {
                itemCount = discountedCount = receiptItem.Count;
                // True for a fractional count such as 1.250. Fractional lines and lines of exactly
                // 1 skip the quantity prompt, so the whole line is discounted.
                fractionalCount = itemCount != (Decimal) (int) itemCount;
                if (itemCount == 0M)
                {
                  System.Windows.Forms.MessageBox.Show(Strings.List[81]);
                  this.RemoveControl(coverPanel, formPosition);
                  this.logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ODUSTAO]", (byte) 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
                  return;
                }
                if (!fractionalCount && itemCount != 1M)
                {
                  using (ForcedDiscountQuantity quantityDialog = new ForcedDiscountQuantity(itemCount, receiptItem.Fiscal.NameItemScreenDisplay + " (" + discountForcedConfiguration.RazlogNaziv + ")"))
                  {
                    quantityDialog.ShowDialog(this);
                    coverPanel.BringToFront();
                    discountedCount = quantityDialog.Kolicina;
                  }
                  if (discountedCount <= 0M)
                  {
                    this.RemoveControl(coverPanel, formPosition);
                    this.logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ODUSTAO]", (byte) 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
                    return;
                  }
                }
                // Set only around the RecordForced call and cleared after both branches.
                Albeno.Pos.SCO.Configuration.DisableReceiptRecoveryManualy = true;
                // Partial quantity: count is what stays undiscounted. For example, a line of 5
                // with 2 chosen passes discountedCount = 2 and count = 3. This overload gets no record or
                // item, so nothing is restored afterwards.
                if (itemCount != discountedCount)
                {
                  recordResult = this.RecordForced(3, record.Ean, null, discountedCount, discountBase, discountPercentage, itemIndex, itemCount - discountedCount, percent, originalPrice, itemPrice, discountForcedConfiguration.Pk_Id, discountForcedConfiguration);
                  // Only result 0 is logged as applied.
                  if (recordResult == 0)
                    this.logOnPos.ActionLog("[INFO] [FORSIRANI POPUST]", (byte) 61, ILogOnPosType.MLP_FORCED_DISCOUNT);
                }
                else
                {
                  // Snapshot taken before the whole-line overload of RecordForced, which receives
                  // record and receiptItem and can change them. A non-zero result restores the
                  // prices, discount percent, AcModel and count from this snapshot.
                  Decimal oldOriginalPrice = receiptItem.Fiscal.OriginalPrice;
                  Decimal price = receiptItem.Fiscal.Price;
                  Decimal discountPercent = receiptItem.Fiscal.DiscountPercent;
                  int acModel = receiptItem.AcModel;
                  Decimal oldCount = receiptItem.Count;
                  recordResult = this.RecordForced(3, record.Ean, null, discountedCount, discountBase, discountPercentage, itemIndex, itemCount - discountedCount, percent, originalPrice, itemPrice, discountForcedConfiguration.Pk_Id, record, receiptItem, discountForcedConfiguration);
                  if (recordResult != 0)
                  {
                    // Order matters here. Record and its Fiscal and Discount parts are reset
                    // first, and only then is receiptItem.Fiscal replaced by a copy of the
                    // restored Record.Fiscal. That way item and record match again before the
                    // count and screen are restored.
                    receiptItem.Record.OriginalPrice = oldOriginalPrice;
                    receiptItem.Record.Fiscal.OriginalPrice = oldOriginalPrice;
                    receiptItem.Record.Price = price;
                    receiptItem.Record.Fiscal.Price = price;
                    receiptItem.Record.Discount.Price = price;
                    receiptItem.Record.DiscountPercent = discountPercent;
                    receiptItem.Record.Discount.Percent = discountPercent;
                    receiptItem.Record.Fiscal.DiscountPercent = discountPercent;
                    receiptItem.AcModel = acModel;
                    receiptItem.Record.Discount.AcModel = acModel;
                    receiptItem.Fiscal = receiptItem.Record.Fiscal.Copy();
                    receiptItem.Count = oldCount;
                    this.receiptsMaster.Refresh();
                  }
                  if (recordResult == 0)
                    this.logOnPos.ActionLog("[INFO] [FORSIRANI POPUST]", (byte) 61, ILogOnPosType.MLP_FORCED_DISCOUNT);
                }
                Albeno.Pos.SCO.Configuration.DisableReceiptRecoveryManualy = false;
              }
              while (recordResult == 1 && discountForcedConfiguration.ProcentiPopusta.Count > 1 && (!receiptItem.Record.Fiscal.DisplayQuantityAlways && itemCount != 1M));
              this.RemoveControl(coverPanel, formPosition);
              this.logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - IZLAZ]", (byte) 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
            }
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds the preview draft, then removes and disposes the cover panel. Exceptions are
    /// swallowed, and the finally block returns the buttons controller to its saved position in
    /// every case.
    /// </summary>
    private void RemoveControl(Control control, System.Drawing.Point point)
    {
      try
      {
        this.ReceiptDraftBuilder(BillClosingType.NormalPreview);
        if (this.Controls.Contains(control))
          this.Controls.Remove(control);
        if (control.IsDisposed)
          return;
        control.Dispose();
      }
      catch
      {
      }
      finally
      {
        this.buttonsController.FormPosition = point;
      }
    }

    /// <summary>
    /// Checks all returnable packaging on the receipt against the items that carry it. Returns an
    /// empty string when every packaging line is covered, otherwise a message naming the first
    /// packaging that exceeds its allowance.
    /// </summary>
    private string CoverSCO()
    {
      string message = string.Empty;
      SortedList sortedList = new SortedList();
      // First pass: the allowance per packaging Ptr is item count times Cover.Count, summed over
      // items. For example, 3 items with Cover.Count 2 plus 1 item with Cover.Count 1 allow 7.
      foreach (ReceiptRecord record in this.receiptsMaster.Receipt.Records)
      {
        if (record.Cover != null)
        {
          if (sortedList.Contains(record.Cover.Ptr))
            ((Receipt.Cover) sortedList[record.Cover.Ptr]).Count += record.Count * record.Cover.Count;
          else
            sortedList.Add(record.Cover.Ptr, new Receipt.Cover(record.Cover.Ptr, record.Count * record.Cover.Count));
        }
      }
      foreach (ReceiptRecord record in this.receiptsMaster.Receipt.Records)
      {
        // Only records with flag 1 set, flag 16 clear and a positive count are checked as
        // packaging.
        if ((record.Flags & (long) ReceiptRecordFlag.HasPackage) == (long) ReceiptRecordFlag.HasPackage && (record.Flags & (long) ReceiptRecordFlag.IsItemWeighted) == 0L && record.Count > 0M)
        {
          if (Logger.Log.IsDebugEnabled)
            Logger.Log.DebugFormat("Checking packaging for record {0}", record.Ptr);
          if (sortedList.Contains(record.Ptr))
          {
            // The cover object stays in the list, so the subtraction persists and several
            // packaging records with the same Ptr draw on one allowance. With 7 allowed, lines of
            // 4 and 4 fail on the second.
            Receipt.Cover cover = (Receipt.Cover) sortedList[record.Ptr];
            cover.Count -= record.Count;
            if (cover.Count < 0M)
            {
              Logger.Log.Warn("Packaging check failed.");
              message = Strings.List[232] + "-" + record.Fiscal.Name;
              break;
            }
          }
          else
          {
            // Packaging that no item points to fails at once.
            Logger.Log.Warn("Packaging check failed.");
            message = Strings.List[232] + "-" + record.Fiscal.Name;
            break;
          }
        }
      }
      sortedList.Clear();
      return message;
    }

    /// <summary>
    /// Checks one packaging record before xCount more is added. Non-packaging records and a zero or
    /// negative xCount return an empty string without checking.
    /// </summary>
    private string OnCoverCheckSCO(ReceiptRecord xReceiptRecord, decimal xCount)
    {
      string message = string.Empty;
      Decimal packagingCount = 0M;
      Decimal allowedCount = 0M;
      if ((xReceiptRecord.Flags & (long) ReceiptRecordFlag.HasPackage) == (long) ReceiptRecordFlag.HasPackage && (xReceiptRecord.Flags & (long) ReceiptRecordFlag.IsItemWeighted) == 0L && xCount > 0M)
      {
        foreach (ReceiptRecord record in this.receiptsMaster.Receipt.Records)
        {
          if (Logger.Log.IsDebugEnabled)
            Logger.Log.DebugFormat("Checking packaging for record {0}", xReceiptRecord.Ptr);
          if (record.Cover != null && record.Cover.Ptr == xReceiptRecord.Ptr)
            allowedCount += record.Count * record.Cover.Count;
          if (record.Ptr == xReceiptRecord.Ptr)
            packagingCount += record.Count;
        }
        // Packaging already on the receipt plus the new count must not exceed the packaging units
        // (count times Cover.Count) of records whose Cover points to this Ptr. For example, 3
        // covering items of 1 unit each, 2 packaging present and 2 added gives 4 > 3, which fails.
        if (packagingCount + xCount > allowedCount)
          message = Strings.List[232] + "-" + xReceiptRecord.Fiscal.Name;
      }
      return message;
    }

    /// <summary>
    /// Adds a scanned record after price, tariff and fiscal limit checks. Returns 0 when added;
    /// otherwise returns the code of the first failed check. An exception is shown in a message box
    /// and the code reached so far is returned.
    /// </summary>
    private int OnRecord_SCO(ReceiptRecord record, ReceiptItem receiptItem, decimal count, bool canAccumulate)
    {
      int result = 80;
      try
      {
        if (record.Price > 0M && Fiscals.CountFiscalsCheck(this.fiscal, record.Price, 10))
        {
          // Tariff is a 1-based index into tariffs.Used, so tariff 0 is rejected.
          if ((int) record.Fiscal.Tariff > 0 && this.tariffs.Used[(int) record.Fiscal.Tariff - 1])
          {
            // When the point's Tariffs flag is set, OnRecordTariffs is skipped. Otherwise it must
            // return 80 to go on, and any other result it gives is returned unchanged.
            if (this.host.User.Point.Tariffs || (result = this.OnRecordTariffs(receiptItem)) == 80)
            {
              // A count of 0 means multiplying the item's count by the prompt count, rounded to 3
              // decimals away from zero: 1.5 × 3 = 4.5 and 0.3335 × 1 = 0.334. Any other count
              // replaces it.
              receiptItem.Count = count == 0M ? Decimal.Round(receiptItem.Count * this.promptMaster.Count, 3, MidpointRounding.AwayFromZero) : count;
              if (receiptItem.Count <= 0M)
                return 81;
              if (Fiscals.Count(receiptItem.Count).Length >= 6 && this.posConfiguration.Split == SplitType.Split)
                return 81;
              // The line total, price times count, must pass the fiscal check as well as the unit
              // price above.
              if (Fiscals.CountFiscalsCheck(this.fiscal, record.Price * receiptItem.Count, 11))
              {
                result = 78;
                // A negative Ptr on record and item is made positive before the range check, which
                // requires 0 < Ptr < fiscal.Capacity.
                if ((int) record.Fiscal.Ptr < 0)
                  record.Fiscal.Ptr = -record.Fiscal.Ptr;
                if ((int) receiptItem.Fiscal.Ptr < 0)
                  receiptItem.Fiscal.Ptr = -receiptItem.Fiscal.Ptr;
                if ((int) record.Fiscal.Ptr > 0 && (int) record.Fiscal.Ptr < this.fiscal.Capacity)
                {
                  if (this.host.Kpos2 == null)
                  {
                    Errors errors;
                    // Accumulation into an existing line happens only for whole counts, and only
                    // when both the caller and the sector allow it.
                    if (canAccumulate && this.host.User.Point.Sector.AccumulateItems && receiptItem.Count - (Decimal) (int) receiptItem.Count == 0M)
                      errors = this.receiptsMaster.AddAccumulated(record, receiptItem, this.host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), this.giftCardExceptionalItemsOnReceipt);
                    else
                      errors = this.receiptsMaster.Add(record, receiptItem, this.host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), this.giftCardExceptionalItemsOnReceipt);
                    if (errors != null)
                      return 704;
                    this.Refresh();
                    return 0;
                  }
                  // A zero block type becomes -1; any other value becomes -2.
                  record.DiscountBlockType = record.DiscountBlockType == 0 ? -1 : -2;
                  if (this.receiptsMaster.Receipt.Kpos2 == null || this.receiptsMaster.Receipt.Kpos2.Stick == null || !this.receiptsMaster.Receipt.Kpos2.Stick.Model2)
                  {
                    Errors errors = this.receiptsMaster.Add(record, receiptItem, this.host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), this.giftCardExceptionalItemsOnReceipt);
                    if (errors != null)
                      return 704;
                    this.Refresh();
                    return 0;
                  }
                  ReceiptRecord existingRecord = this.receiptsMaster.GetRecord(record.Ptr, record.CanChangePrice, record.Fiscal.Price);
                  if (existingRecord != null && existingRecord.CountKpos2Locked)
                  {
                    // The added count plus CountKpos2 must stay within the line count. With Count
                    // 5 and CountKpos2 3, adding 2 is accepted but adding 3 is not.
                    if (receiptItem.Count + existingRecord.CountKpos2 <= existingRecord.Count)
                    {
                      this.receiptsMaster.AddKpos2Locked(record, receiptItem);
                      this.Refresh();
                      return 0;
                    }
                    result = 368;
                  }
                  else
                  {
                    if (!this.receiptsMaster.Receipt.Kpos2.Stick.Partner)
                    {
                      Errors errors = this.receiptsMaster.Add(record, receiptItem, this.host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), this.giftCardExceptionalItemsOnReceipt);
                      if (errors != null)
                        return 704;
                      this.Refresh();
                      return 0;
                    }
                    result = 372;
                  }
                }
              }
              else
                result = 121;
            }
          }
          else
            result = 77;
        }
        else
          result = 76;
      }
      catch (Exception ex)
      {
        System.Windows.Forms.MessageBox.Show(ex.Message);
      }
      return result;
    }

#if DUPLICATE // CheckUnusedBarcodesSCO is built from Master.ScoUnusedBarcodesCheck.cs
    /// <summary>
    /// No unused barcodes always passes. Otherwise the choice is made once and kept in
    /// unusedBarcodesChecked and unusedBarcodeChoice; later calls reuse it, and each call with a
    /// declined choice deactivates the redeem offer again.
    /// </summary>
    private bool CheckUnusedBarcodesSCO(Draft draft)
    {
      if (draft.UnusedBarcodes.Count == 0)
        return true;
      if (this.unusedBarcodesChecked)
      {
        if (!this.unusedBarcodeChoice)
          this.ILoyaltySuperCardRedeemOffer.Deactivate(true);
        return this.unusedBarcodeChoice;
      }
      IUnusedBarcodesPolicy unusedBarcodesPolicy = new AutoApproveUnusedBarcodesPolicy();
      this.unusedBarcodesChecked = true;
      this.unusedBarcodeChoice = unusedBarcodesPolicy.UnusedBarcodeChoice(new List<UnusedBarcode>());
      return this.unusedBarcodeChoice;
    }
#endif

    /// <summary>
    /// Logs the cashier on and prepares the station. Returns an empty string on success, otherwise
    /// the message shown or an "error ..." text. Several failure paths show the touch keypad again
    /// so the cashier can retry.
    /// </summary>
    private string passwordStartSCO(string password)
    {
      Errors xerror = this.host.Logon(password, 0);
      if (xerror != null)
      {
        // Reported to the server only for Logon error 571, and only when a server is present.
        if (xerror.Ptr == 571 && this.host.Server != null)
          new RequestOnDemandFactory().Create(this.host, this.agentIp).RequestSingle(RequestOnDemandType.MLP_REQUEST_BAD_LOGIN);
        return xerror.Message;
      }
      if (this.posTerminal != null && this.host.User.Point.Sector.EftPayment != null)
      {
        if (this.host.User.EftCashier == null)
        {
          Message.Show(this, Strings.List[0], Strings.List[484], null, this.textInputStart.Location);
          if (Base.Touch)
            this.holderStart.Visible = this.digitsStart.Visible = true;
          return Strings.List[484];
        }
        if (this.host.User.Point.Sector.EftPayment.Tags.Find(827) == null || this.host.User.Point.Sector.EftPayment.Tags.Find(3486) == null)
        {
          Message.Show(this, Strings.List[0], Strings.List[487], null, this.textInputStart.Location);
          if (Base.Touch)
            this.holderStart.Visible = this.digitsStart.Visible = true;
          return Strings.List[487];
        }
        // Overrides the terminal's repeat count only when the static item is non-zero.
        if (this.host.User.Point.StaticItems.GetInteger(StaticItemType.EftLoginRepeat) != 0)
          this.posTerminal.LoginRepeat = Convert.ToInt32(this.host.User.Point.StaticItems.GetInteger(StaticItemType.EftLoginRepeat));
        try
        {
          this.posTerminal.Login(this.host.User.EftCashier.CashierId, this.host.User.EftCashier.Password);
        }
        catch (PosTerminalException)
        {
          // A failed terminal login does not stop the logon. The terminal is disconnected and set
          // to null, so the rest of the session runs without it.
          Message.Show(this, Strings.List[0], Strings.List[469], Strings.List[485], this.textInputStart.Location);
          this.posTerminal.Disconnect();
          this.posTerminal = null;
        }
      }
      // The validator is created before the redeem offer, which takes it as an argument.
      this.loyaltyCardValidator = new LoyaltyCardValidatorFactory(this, this.host, this.posConfiguration.Printer, this.fiscal.OnLineFiscalization, this.shortcutsMaster).Create(this.host.User.Point.Sector.LoyaltyCard);
      this.cardsServerResult = null;
      this.receiptModifiersManager.Deactivate();
      this.loyaltyCardValidator.DeactivateLoyaltyCardResponse();
      this.ILoyaltySuperCardRedeemOffer = LoyaltyRedeemOfferFactory.Create(this.host.User.Point.Sector.LoyaltyCard, this, this.host, this.loyaltyCardValidator);
      // The next receipt number is fetched only while the local number is 1, and taken only when
      // the server returns more than 1.
      if (this.host.Server != null && this.host.User.Point.Receipt == 1L)
      {
        long nextReceipt = 0L;
        xerror = this.host.Server.ReceiptNext((int) this.host.User.Point.Sector.Unit.Ptr, (int) this.host.User.Point.Sector.Ptr, this.host.PosNumber, ref nextReceipt);
        if (xerror != null)
        {
          Message.Show(this, Strings.List[0], Strings.List[374], xerror.Message, this.textInputStart.Location);
          if (Base.Touch)
            this.holderStart.Visible = this.digitsStart.Visible = true;
          return Strings.List[374];
        }
        if (nextReceipt > 1L)
          this.host.User.Point.Receipt = nextReceipt;
      }
      if (this.fiscal.PaidPartner && this.host.User.Point.Sector.Partner != null)
        this.host.User.Point.Sector.Partner.Fiscal = PaymentType.Partner;
      if (!this.CheckCheckoutScaleSetup())
        return "error CheckCheckoutScaleSetup";
      this.fiscal.UseDiscount = this.host.User.Point.UseDiscountOnPrinter;
      this.fiscal.FiscalItemDiscountDisplay = (FiscalItemDiscountDisplay) this.host.User.Point.StaticItems.GetInteger(StaticItemType.EnableModelDiscountDisplayOnItemFiscalCG);
      this.fiscal.Display(Strings.List[116]);
      this.secondaryDisplay.Display(Strings.List[116], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
      this.receiptsMaster.User = this.host.User;
      this.groupsMaster.List = this.host.User.Groups;
      this.buttonDrawer.Enabled = this.host.User.Rights.Contains(14) || this.host.User.Point.StaticItems.GetInteger(StaticItemType.EnableOpenDrawerAuthorization) == 2;
      this.buttonsController.GetButton(AdditionalButtonType.Deposit).Enabled = this.host.User.Rights.Contains(13);
      this.buttonSearchTradeItems.Enabled = !this.host.User.Point.DisableTradeItemsSearch;
      this.buttonsController.GetButton(AdditionalButtonType.LoyaltyPromoCoupon).Visible = this.host.User.Point.UseLoyalty;
      this.buttonsController.GetButton(AdditionalButtonType.Coupons).Visible = this.host.Wpos == null || this.host.Wpos.AllowCoupons ? this.host.User.Point.UseBarcodeCoupons : false;
      this.buttonsController.GetButton(AdditionalButtonType.ExternalLoyalty).Visible = !string.IsNullOrEmpty(this.host.User.Point.StaticItems.GetString(StaticItemType.ExternalLoyaltyText));
      this.ClerkAnalytics = ClerkAnalyticsFactory.Create(this.host);
      this.specials = new PromptOnSpecialFactory().Create(new PromptOnSpecialList(this.host.User.Point.StaticItems.GetString(StaticItemType.SpecialCharactersOnPrompt)), this.digitsMaster);
      this.promptMaster.MaximalLength = this.specials.MaximalLength;
      this.AllowLetterLowerCase = this.specials.AllowLetterLowerCase;
      this.VReceiptConfiguration = VReceiptConfigurationFactory.Create(this.host, this.posConfiguration, this);
      this.packaging = new PackagingNone();
      this.logOnPos = new LogOnPosNone();
      this.fiscalWriterManager = new FiscalWriterManagerFactory().Create(FiscalWriterType.PrintBarCodeExitOnSco, this.fiscal, this.host, this.posConfiguration);
      this.oldSessionCheck = new OldSessionCheck(this.host);
      Errors errors = this.oldSessionCheck.Validate();
      if (errors != null)
      {
        MessageAlert.Show(this, errors.Message);
        // When the error does not reset, the session is ended through the end-session handler if
        // that button is enabled. Either way the logon fails.
        if (!errors.Reset)
        {
          if (Base.Touch)
            this.holderStart.Visible = this.digitsStart.Visible = true;
          if (this.buttonsController.GetButton(AdditionalButtonType.EndSession).Enabled)
            this.buttonSessoff_Clicked(null, null);
        }
        return "error OldSessionCheck";
      }
      if (!InitializeDepozitInFactory.Allow(this.host, this.fiscal, this))
      {
        if (Base.Touch)
          this.holderStart.Visible = this.digitsStart.Visible = true;
        return "error InitOnLineDeposit";
      }
      bool backVisible = false;
      bool backSplitVisible = false;
      // Back buttons appear only when the fiscal device allows backs. Sector Back 1 or 2 shows
      // Back alone; 3 adds BackSplit for users with right 17; any other value hides both.
      if (this.fiscal.FlagBacks)
      {
        switch (this.host.User.Point.Sector.Back)
        {
          case 1:
          case 2:
            backVisible = true;
            backSplitVisible = false;
            break;
          case 3:
            backVisible = true;
            backSplitVisible = this.host.User.Rights.Contains(17);
            break;
        }
      }
      Push backButton = this.buttonsController.GetButton(AdditionalButtonType.Back);
      backButton.Visible = backVisible;
      // Tag keeps the visibility decided here alongside Visible.
      backButton.Tag = backVisible;
      Push backSplitButton = this.buttonsController.GetButton(AdditionalButtonType.BackSplit);
      backSplitButton.Visible = backSplitVisible;
      backSplitButton.Tag = backSplitVisible;
      // Partner and Invoice are set only without Kpos2; with Kpos2 they keep their previous state.
      if (this.host.Kpos2 == null)
        this.partner = this.buttonsController.GetButton(AdditionalButtonType.Partner).Visible = this.buttonsController.GetButton(AdditionalButtonType.Invoice).Visible = this.host.User.Point.Sector.Partner != null && this.host.Server != null && this.host.User.Rights.Contains(20);
      this.buttonsController.GetButton(AdditionalButtonType.Document).Visible = this.host.User.Point.Sector.UseGenericDocumentsImport;
      this.buttonsController.GetButton(AdditionalButtonType.CashAccount).Visible = this.printViaServiceConfiguration.VisibleCashAccountButton(this.flagCashAccount);
      // Only a warning; the logon continues without a service host.
      if ((this.host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "1" || this.host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2") && (this.posConfiguration.Winservice == null || this.posConfiguration.Winservice.Iphost == ""))
        Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[582], this.textInputStart.Location);
      // Assignment inside the condition: the Card button shows only when Carder and UserCards are
      // set, and only then is the caller context filled.
      if (this.buttonsController.GetButton(AdditionalButtonType.Card).Visible = this.host.Carder != null && this.host.User.Point.Sector.UserCards != null)
      {
        this.buttonsController.GetButton(AdditionalButtonType.Card).Enabled = true;
        this.host.Carder.Caller.Lang = this.host.User.Point.Sector.Unit.Lang;
        this.host.Carder.Caller.Point = this.host.PosNumber;
        this.host.Carder.Caller.Sector = (int) this.host.User.Point.Sector.Ptr;
        this.host.Carder.Caller.Unit = (int) this.host.User.Point.Sector.Unit.Ptr;
        this.host.Carder.Caller.Year = this.host.User.Point.Sector.Unit.Year;
      }
      this.Ptr = 1;
      this.rightDelete = this.host.User.Rights.Contains(4);
      this.rightHolds = this.host.User.Rights.Contains(6);
      this.pageStart.SendToBack();
      this.ResetGlobalReceiptModifiers();
      this.ResetReceiptModifiers();
      this.loyaltyButtonChoiceModifier = new LoyaltyButtonChoiceModifier(this.host);
      this.buttonLoyalty.Visible = this.loyaltyButtonChoiceModifier.ButtonVisible;
      this.buttonLoyalty.Enabled = this.loyaltyButtonChoiceModifier.ButtonVisible;
      this.cardInfoStartLife = Albeno.Pos.StartLife.StartLifeManageFactory.Create(this.host, this.shortcutsMaster);
      if (Base.Touch)
        this.holderStart.Visible = this.digitsStart.Visible = true;
      return string.Empty;
    }

    public void MESSAGE_SHOW(string xmessage){
        Message.Show(this, "HEADER SCO", xmessage, string.Empty);
    }
  }
}
