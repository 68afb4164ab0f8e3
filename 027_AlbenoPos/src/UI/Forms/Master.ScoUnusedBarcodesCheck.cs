using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.Kpos2;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Controls;
using Point=System.Drawing.Point;
using System.Drawing;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    ///    Glavna forma za SCO rezim primene.
    /// </summary>
    ///
    partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
#if DUPLICATE // buttonForcedDiscountItems_Clicked is built from Master.ForcedDiscountAndScoHelpers.cs
        /// <summary>
        /// Forsirani popust
        /// </summary>
        public void buttonForcedDiscountItems_Clicked(object sender, System.EventArgs e)
        {
            if (base.DesignMode)
            {
                return;
            }

            logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ULAZ]", 60, ILogOnPosType.MLP_FORCED_DISCOUNT_START);

            // SCO sakrij buttone dole zbog forme
            Point buttonFormPositon = buttonsController.FormPosition;  
            // The bottom buttons are moved off-screen while the overlay and dialogs are open.
            // Every exit path must go through RemoveControl so the saved position comes back.
            buttonsController.FormPosition = new Point(8000, 8000);  

            // Konfiguracija forsiranog popusta
            DiscountForcedConfiguration discountForcedParameters = null;
            try
            {
                discountForcedParameters = discountForcedParametersCollection != null && discountForcedParametersCollection.Count > 0 ? discountForcedParametersCollection[0] : null;
            }
            catch
            {
                discountForcedParameters = null;
            }

            // A full-size panel covers the main form behind the dialogs. It is brought to the
            // front again after each dialog closes.
            Panel xPane = new Panel();
            this.Controls.Add(xPane);
            xPane.Anchor = AnchorStyles.Top | AnchorStyles.Bottom |
            AnchorStyles.Left | AnchorStyles.Right;
            xPane.Location = new Point(0, 0);
            xPane.Name = "xPane";
            xPane.Size = this.Size;
            xPane.TabIndex = 0;
            xPane.TabStop = false;
            xPane.BringToFront();

            // When only one discount reason is configured it is used without asking. With several,
            // the cashier chooses, and closing the list without a choice cancels.
            if (discountForcedParametersCollection != null && discountForcedParametersCollection.Count > 1)
            {
                using (ForcedDiscountList forcedDiscountList = new ForcedDiscountList(discountForcedParametersCollection, Strings.List[689] as string, Strings.List[690] as string))
                {
                    forcedDiscountList.ShowDialog(this);
                    xPane.BringToFront();
                    discountForcedParameters = forcedDiscountList.DiscountForcedConfiguration;
                }
            }

            if (discountForcedParameters == null)
            {
                RemoveControl(xPane, buttonFormPositon);
                logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ODUSTAO]", 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
                return;
            }

            // Konfigurisano je da radi autorizacija i autorizacija je je uspela
            int result = discountForcedParameters.DaLiAutorizacija ? RightsUser(26, discountForcedParameters.RazlogNaziv) : 1;
            // Without authorisation result is fixed at 1. With it, RightsUser decides, and 0 or
            // less falls through to the cleanup below with no discount.
            if (result > 0)
        {
            ReceiptRecord xReceiptRecord1;
            ReceiptItem xReceiptItem;
            decimal CurrentQuantity = 0;
            decimal CurrentDiscountPercent = 0;
            decimal OriginalPrice;
            decimal Price;
            decimal Count;
            decimal AnalyticsQuantity;
            decimal DiscountPercent;
            int result1;
            int curType = -1;

            using (ForcedDiscount forcedDiscount = new ForcedDiscount(receiptsMaster.Receipt.Items, Strings.List[622] as string + " (" + discountForcedParameters.RazlogNaziv + ")", discountForcedParameters.VaziZaArtikleNaAkciji, host.User.Point.Sector.Unit.UseDiscountBlockType, receiptsMaster.Current, discountForcedParameters.RazlogNaziv, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt)))
            {
                forcedDiscount.ShowDialog(this);
                xPane.BringToFront();
                curType = forcedDiscount.CurrentId;
            }

            // A negative CurrentId means no receipt line was picked. The index is used directly
            // into Receipt.Items.
            if (curType < 0)
            {
                logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ODUSTAO]", 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
                RemoveControl(xPane, buttonFormPositon);
                return;
            }

            xReceiptRecord1 = receiptsMaster.Receipt.Items[curType].Record;
            xReceiptItem = receiptsMaster.Receipt.Items[curType];
            OriginalPrice = xReceiptItem.Fiscal.OriginalPrice;
            Price = xReceiptItem.Fiscal.Price;
            DiscountPercent = xReceiptItem.Fiscal.DiscountPercent;
            // By default the discount is based on the original price. When VaziZaAkcijskuCenu is
            // set, the current, possibly promotional, price is used instead.
            AnalyticsQuantity = OriginalPrice;

            if (discountForcedParameters.VaziZaAkcijskuCenu)
            {
                AnalyticsQuantity = Price;
            }

            try
            {
                // The first configured percentage is the default. A missing list falls back to 0,
                // and 0 or less later cancels the discount.
                CurrentDiscountPercent = discountForcedParameters.ProcentiPopusta[0].ProcenatPopusta;
            }
            catch
            {
                CurrentDiscountPercent = 0;
            }
            if (discountForcedParameters.ProcentiPopusta != null && discountForcedParameters.ProcentiPopusta.Count > 1)
            {
                using (ForcedDiscountPercentage forcedDiscountPercentage = new ForcedDiscountPercentage(discountForcedParameters.ProcentiPopusta, Strings.List[620] as string + " (" + discountForcedParameters.RazlogNaziv + ")", xReceiptItem.Fiscal.NameItemScreenDisplay))
                {
                    forcedDiscountPercentage.ShowDialog(this);
                    xPane.BringToFront();
                    CurrentDiscountPercent = forcedDiscountPercentage.DiscountPercentage;
                }
            }
            if (CurrentDiscountPercent <= 0)
            {
                logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ODUSTAO]", 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
                RemoveControl(xPane, buttonFormPositon);
                return;
            }

            bool floatOnReceipt;
            do
            {
                // Count is re-read on every pass, because RecordForced can change the item's count
                // when it splits off the discounted part.
                Count = CurrentQuantity = xReceiptItem.Count;
                // Fractional counts, for example weighed goods, never ask for a quantity, so the
                // whole amount gets the discount.
                floatOnReceipt = Count != (int)Count;
                if (Count == 0)
                {
                    MessageBox.Show(Strings.List[81] as string);
                    RemoveControl(xPane, buttonFormPositon);
                    logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ODUSTAO]", 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
                    return;
                }
                // A whole count of 1 needs no choice. For larger whole counts the cashier picks
                // how many units get the discount, and 0 or less cancels.
                if (!floatOnReceipt && Count != 1)
                {
                    using (ForcedDiscountQuantity forcedDiscountQuantity = new ForcedDiscountQuantity(Count, xReceiptItem.Fiscal.NameItemScreenDisplay + " (" + discountForcedParameters.RazlogNaziv + ")"))
                    {
                        forcedDiscountQuantity.ShowDialog(this);
                        xPane.BringToFront();
                        CurrentQuantity = forcedDiscountQuantity.Kolicina;
                    }
                    if (CurrentQuantity <= 0)
                    {
                        RemoveControl(xPane, buttonFormPositon);
                        logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - ODUSTAO]", 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
                        return;
                    }
                }

                result1 = 0;
                // Receipt recovery stays off while the receipt is being changed. It is switched
                // back on after each pass, whatever the result.
                Albeno.Pos.SCO.Configuration.DisableReceiptRecoveryManualy = true;
                // A partial quantity is handed to RecordForced together with the remainder, Count
                // - CurrentQuantity. Discounting the whole line takes the other overload, which
                // gets the record and item themselves.
                if (Count != CurrentQuantity)
                {
                    result1 = RecordForced(3, xReceiptRecord1.Ean, null, CurrentQuantity, AnalyticsQuantity, CurrentDiscountPercent, curType, Count - CurrentQuantity, DiscountPercent, OriginalPrice, Price, discountForcedParameters.Pk_Id, discountForcedParameters);
                    if (result1 == 0)
                    {
                        logOnPos.ActionLog("[INFO] [FORSIRANI POPUST]", 61, ILogOnPosType.MLP_FORCED_DISCOUNT);
                    }
                }
                else
                {
                    // pravimo kopiju artikla
                    decimal xOriginalPrice = xReceiptItem.Fiscal.OriginalPrice;
                    decimal xPrice = xReceiptItem.Fiscal.Price;
                    decimal xDiscountPercent = xReceiptItem.Fiscal.DiscountPercent;
                    int xAcModel = xReceiptItem.AcModel;
                    decimal newCount = xReceiptItem.Count;

                    result1 = RecordForced(3, xReceiptRecord1.Ean, null, CurrentQuantity, AnalyticsQuantity, CurrentDiscountPercent, curType, Count - CurrentQuantity, DiscountPercent, OriginalPrice, Price, discountForcedParameters.Pk_Id, xReceiptRecord1, xReceiptItem, discountForcedParameters);
                    if (result1 != 0)
                    {
                        // vraćamo originalne vrednosti na stavci
                        xReceiptItem.Record.OriginalPrice = xOriginalPrice;
                        xReceiptItem.Record.Fiscal.OriginalPrice = xOriginalPrice;
                        xReceiptItem.Record.Price = xPrice;
                        xReceiptItem.Record.Fiscal.Price = xPrice;
                        xReceiptItem.Record.Discount.Price = xPrice;
                        xReceiptItem.Record.DiscountPercent = xDiscountPercent;
                        xReceiptItem.Record.Discount.Percent = xDiscountPercent;
                        xReceiptItem.Record.Fiscal.DiscountPercent = xDiscountPercent;
                        xReceiptItem.AcModel = xAcModel;
                        xReceiptItem.Record.Discount.AcModel = xAcModel;
                        // Fiscal is copied again from the restored record so the item and its
                        // record agree before the refresh.
                        xReceiptItem.Fiscal = xReceiptItem.Record.Fiscal.Copy();
                        xReceiptItem.Count = newCount;

                        receiptsMaster.Refresh();
                    }

                    if (result1 == 0)
                    {
                        logOnPos.ActionLog("[INFO] [FORSIRANI POPUST]", 61, ILogOnPosType.MLP_FORCED_DISCOUNT);
                    }
                }

                Albeno.Pos.SCO.Configuration.DisableReceiptRecoveryManualy = false;
            }
            while (result1 == 1 && discountForcedParameters.ProcentiPopusta.Count > 1 && xReceiptItem.Record.Fiscal.DisplayQuantityAlways == false && Count != 1);

                RemoveControl(xPane, buttonFormPositon);
                logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - IZLAZ]", 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
                return;
            }

            RemoveControl(xPane, buttonFormPositon);
            logOnPos.ActionLog("[INFO] [FORSIRANI POPUST - IZLAZ]", 62, ILogOnPosType.MLP_FORCED_DISCOUNT_STOP);
        }
#endif

#if DUPLICATE // RemoveControl is built from Master.ForcedDiscountAndScoHelpers.cs
        /// <summary>
        /// Socvaranja vracanje bufera i ostalih dizajnerskih expressions
        /// </summary>
        private void RemoveControl(Control control, Point point)
        {
            // Any failure is swallowed, but finally always puts the button position back, so the
            // buttons are never left off-screen.
            try
            {
                // The receipt preview is rebuilt before the overlay goes, so the form shows the
                // discounted lines.
                ReceiptDraftBuilder(BillClosingType.NormalPreview);

                if (this.Controls.Contains(control))
                {
                    this.Controls.Remove(control);
                }
                if (!control.IsDisposed)
                {
                    control.Dispose();
                }
            }
            catch
            {

            }
            finally
            {
                buttonsController.FormPosition = point;
            }

        }
#endif
#if DUPLICATE // CoverSCO is built from Master.ForcedDiscountAndScoHelpers.cs
        /// <summary>
        /// Checks the whole receipt at once. Returns an empty string when packaging covers every
        /// packaged record, otherwise the "not enough packaging" text with the first failing item's
        /// name.
        /// </summary>
        private string CoverSCO()
        {
      string coverMessage = string.Empty;
      SortedList covers = new SortedList();

			// First pass: builds one pooled total per packaging Ptr. Each total is record count
			// times the cover count per unit, so two records of 3 bottles, each carrying 1
			// packaging unit, pool to 6.
			foreach (ReceiptRecord xReceiptRecord in receiptsMaster.Receipt.Records)
			{
				if (xReceiptRecord.Cover != null)
				{
					if (covers.Contains(xReceiptRecord.Cover.Ptr))
					{
						((Receipt.Cover)covers[xReceiptRecord.Cover.Ptr]).Count += xReceiptRecord.Count * xReceiptRecord.Cover.Count;
					}
					else
					{
						covers.Add(xReceiptRecord.Cover.Ptr, new Receipt.Cover(xReceiptRecord.Cover.Ptr, xReceiptRecord.Count * xReceiptRecord.Cover.Count));
					}
				}
			}

			foreach (ReceiptRecord xReceiptRecord in receiptsMaster.Receipt.Records)
			{
				// Only records with flag bit 1 set and bit 16 clear, and with a positive count,
				// need packaging. A record whose Ptr has no entry in covers fails at once.
				// Otherwise its count is taken off the pooled packaging total for that Ptr.
				if (((xReceiptRecord.Flags & 1L) == 1L) && ((xReceiptRecord.Flags & 16L) == 0L) && xReceiptRecord.Count > 0)
				{
					if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Checking packaging for record {0}", xReceiptRecord.Ptr);
					if (covers.Contains(xReceiptRecord.Ptr))
					{
						Receipt.Cover cover = (Receipt.Cover)covers[xReceiptRecord.Ptr];
						cover.Count -= xReceiptRecord.Count;
						// The pool is shared across all records with the same Ptr, so the check is
						// cumulative. The first record that drives it below zero ends the scan,
						// and its name goes in the message.
						if (cover.Count < 0)
						{
							Logger.Log.Warn("Packaging check failed.");
							coverMessage = Strings.List[232] + "-" + xReceiptRecord.Fiscal.Name; // Nedovoljna količina ambalaže u računu
							break;
						}
					}
					else
					{
						Logger.Log.Warn("Packaging check failed.");
						coverMessage = Strings.List[232] + "-" + xReceiptRecord.Fiscal.Name; // Nedovoljna količina ambalaže u računu
						break;
					}
				}
			}
			covers.Clear();

            return coverMessage;
        }
#endif

#if DUPLICATE // OnCoverCheckSCO is built from Master.ForcedDiscountAndScoHelpers.cs
        /// <summary>
        /// Checks one record before xCount more units are added. Returns empty, or the "not enough
        /// packaging" text, using the same flag test as CoverSCO.
        /// </summary>
        private string OnCoverCheckSCO(ReceiptRecord xReceiptRecord, decimal xCount)
        {
            string coverMessage = string.Empty;

            decimal chechCount = 0;
            decimal chechCountPack = 0;

            // Records outside the packaging flags, and zero or negative additions, skip the check
            // and always yield an empty string.
            if (((xReceiptRecord.Flags & 1L) == 1L) && ((xReceiptRecord.Flags & 16L) == 0L) && xCount > 0)
            {
                foreach (ReceiptRecord xReceiptRecord1 in receiptsMaster.Receipt.Records)
                {
                    if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Checking packaging for record {0}", xReceiptRecord.Ptr);
                    // Adds up the packaging units (quantity times cover count) of records whose cover
                    // points at this record, and separately the quantity of this record already on the receipt.
                    if (xReceiptRecord1.Cover != null && xReceiptRecord1.Cover.Ptr == xReceiptRecord.Ptr)
                        chechCountPack = chechCountPack + xReceiptRecord1.Count * xReceiptRecord1.Cover.Count;

                    if (xReceiptRecord1.Ptr == xReceiptRecord.Ptr)
                        chechCount = chechCount + xReceiptRecord1.Count;
                }

                // The planned addition counts as if it were already on the receipt. With 2 already
                // sold, 3 being added and 4 packaging units, 5 > 4 fails.
                chechCount = chechCount + xCount;
                if(chechCount > chechCountPack)
                    coverMessage = Strings.List[232] + "-" + xReceiptRecord.Fiscal.Name; // Nedovoljna količina ambalaže u računu
            }
            return coverMessage;
        }
#endif
#if DUPLICATE // OnRecord_SCO is built from Master.ForcedDiscountAndScoHelpers.cs
        private int OnRecord_SCO(ReceiptRecord record, ReceiptItem receiptItem, decimal count, bool canAccumulate)
        {
            // Result codes: 0 means added, 704 means receiptsMaster rejected it, and
            // 76/77/78/81/121/368/372 are the failure reasons set below. An exception is shown to
            // the user, and the last code set is returned.
            int result = 80;
            try
            {
                if (record.Price > 0 && Fiscals.CountFiscalsCheck(fiscal, record.Price, 10))
                {
                    // A tariff index is 1-based, so tariffs.Used is read at Tariff - 1. A tariff
                    // of 0 goes straight to 77.
                    if (record.Fiscal.Tariff > 0 && tariffs.Used[record.Fiscal.Tariff - 1])
                    {
                        // Ako je imaoc poslovnog prostora u sistemu PDV: 76, 77, 80
                        if (host.User.Point.Tariffs || (result = OnRecordTariffs(receiptItem)) == 80)
                        {
                            // A count of zero means "use the prompt multiplier". The item count
                            // times promptMaster.Count is rounded to 3 decimals away from zero, so
                            // 1 × 2.5 gives 2.5.
                            receiptItem.Count = (count == 0 ? Math.Round(receiptItem.Count * promptMaster.Count, 3, MidpointRounding.AwayFromZero) : count);
                            Errors errors;

                            // The formatted quantity must be shorter than 6 characters to fit the
                            // fiscal printer. Too long a value can still pass if splitting is
                            // allowed, since only NoSplittingOnFiscalOutOfRange returns 81 here.
                            bool quantityIsOk = receiptItem.Count > 0 && Fiscals.Count(receiptItem.Count).Length < 6;

                            if (quantityIsOk == false && posConfiguration.Split == SplitType.Split)
                            {
                                return 81;
                            }
                            else if (Fiscals.CountFiscalsCheck(fiscal, record.Price * receiptItem.Count, 11))
                            {
                                result = 78;
                                // A negative fiscal Ptr is flipped positive on both the record and
                                // the item before the range check against fiscal.Capacity.
                                if (record.Fiscal.Ptr < 0)
                                {
                                    record.Fiscal.Ptr = -record.Fiscal.Ptr;
                                }

                                if (receiptItem.Fiscal.Ptr < 0)
                                {
                                    receiptItem.Fiscal.Ptr = -receiptItem.Fiscal.Ptr;
                                }

                                if (record.Fiscal.Ptr > 0 && record.Fiscal.Ptr < fiscal.Capacity)
                                {
                                    if (host.Kpos2 == null)
                                    {
                                        // Merging into an existing line happens only for whole
                                        // quantities, when both the caller and the sector allow
                                        // it. Fractional, for example weighed, quantities always
                                        // get their own line.
                                        if (canAccumulate && host.User.Point.Sector.AccumulateItems && receiptItem.Count - (int)receiptItem.Count == 0)
                                        {
                                            errors = receiptsMaster.AddAccumulated(record, receiptItem, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                        }
                                        else
                                        {
                                            errors = receiptsMaster.Add(record, receiptItem, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                        }
                                        if (errors != null)
                                        {
                                            return 704;
                                        }
                                        else
                                        {
                                            Refresh();
                                        }
                                        return 0;
                                    }
                                    else
                                    {
                                        // Under Kpos2 the block type is remapped: 0 becomes -1 and
                                        // any other value becomes -2.
                                        record.DiscountBlockType = (record.DiscountBlockType == 0 ? -1 : -2);
                                        if (receiptsMaster.Receipt.Kpos2 == null || receiptsMaster.Receipt.Kpos2.Stick == null || receiptsMaster.Receipt.Kpos2.Stick.Model2 == false)
                                        {
                                            errors = receiptsMaster.Add(record, receiptItem, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                            if (errors != null)
                                            {
                                                return 704;
                                            }
                                            else
                                            {
                                                Refresh();
                                            }
                                            return 0;
                                        }
                                        else
                                        {
                                            ReceiptRecord xReceiptRecord = receiptsMaster.GetRecord(record.Ptr, record.CanChangePrice, record.Fiscal.Price);
                                            if (xReceiptRecord != null && xReceiptRecord.CountKpos2Locked == true)
                                            {
                                                // A line locked by Kpos2 can only take units up to
                                                // its own locked count. More than that returns 368
                                                // and nothing is added.
                                                if (receiptItem.Count + xReceiptRecord.CountKpos2 <= xReceiptRecord.Count)
                                                {
                                                    receiptsMaster.AddKpos2Locked(record, receiptItem);
                                                    this.Refresh();
                                                    return 0;
                                                }
                                                else
                                                {
                                                    result = 368;
                                                }
                                            }
                                            else if (receiptsMaster.Receipt.Kpos2.Stick.Partner == false)
                                            {
                                                errors = receiptsMaster.Add(record, receiptItem, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                                if (errors != null)
                                                {
                                                    return 704;
                                                }
                                                else
                                                {
                                                    Refresh();
                                                }
                                                return 0;
                                            }
                                            else
                                            {
                                                result = 372;
                                            }
                                        }
                                    }
                                }
                            }
                            else // Prevelika količina proizvoda (max 10 razmaka)
                            {
                                result = 121;
                            }
                        }
                    }
                    else // Greška u tarifnoj grupi artikla
                    {
                        result = 77;
                    }
                }
                else // Nepoznata greška
                {
                    result = 76;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }

            return result;
        }
#endif


        private bool CheckUnusedBarcodesSCO(Draft draft)
        {
            if (draft.UnusedBarcodes.Count == 0)
            {
                return true;
            }

            // Only the first call with unused barcodes records a choice, and that choice is always
            // true. Later calls return the stored choice, and a stored false also turns off the
            // redeem offer.
            if (this.unusedBarcodesChecked)
            {
                if (this.unusedBarcodeChoice == false)
                {
                    ILoyaltySuperCardRedeemOffer.Deactivate(true);
                }
                return this.unusedBarcodeChoice;
            }
            else
            {
                this.unusedBarcodesChecked = true;
                this.unusedBarcodeChoice = true;
                return this.unusedBarcodeChoice;
            }
        }

#if DUPLICATE // passwordStartSCO is built from Master.ForcedDiscountAndScoHelpers.cs
        private string passwordStartSCO(string password)
        {
            Errors errors = host.Logon(password, 0);
            if (errors != null)
            {
                // Error 571 with a server present sends an on-demand EFT login request. The login
                // still fails with the error's message.
                if (errors.Ptr == 571 && host.Server != null) // EftLoginonPos
                {
                    IRequestOnDemand requestOnDemand = new RequestOnDemandFactory().Create(host, agentIp);
                    requestOnDemand.RequestSingle(RequestOnDemandType.EftLoginonPos);
                }
                return errors.Message;
            }

            // Card payment needs a mapped EFT cashier and both terminal tags. Each gap stops login
            // with a message. A terminal login exception only drops the terminal, and login goes
            // on without it.
            if (posTerminal != null && host.User.Point.Sector.EftPayment != null)
            {
                if (host.User.EftCashier == null)
                {
                    Message.Show(this, Strings.List[0] as string, Strings.List[484] as string, null, textInputStart.Location);
                    if (Touch)
                    {
                        holderStart.Visible = digitsStart.Visible = true;
                    }
                    return Strings.List[484] as string;
                }
                else if (host.User.Point.Sector.EftPayment.Tags.Find(827) == null || host.User.Point.Sector.EftPayment.Tags.Find(3486) == null)
                {
                    Message.Show(this, Strings.List[0] as string, Strings.List[487] as string, null, textInputStart.Location);
                    if (Touch)
                    {
                        holderStart.Visible = digitsStart.Visible = true;
                    }
                    return Strings.List[487] as string;
                }

                // A value of 0 keeps the terminal's own retry setting.
                if(host.User.Point.StaticItems.GetInteger(StaticItemType.EftLoginRepeat) != 0)
                    posTerminal.LoginRepeat = Convert.ToInt32(host.User.Point.StaticItems.GetInteger(StaticItemType.EftLoginRepeat));

                try
                {
                    posTerminal.Login(host.User.EftCashier.CashierId, host.User.EftCashier.Password);
                }
                catch (PosTerminalException)
                {
                    Message.Show(this, Strings.List[0] as string, Strings.List[469] as string, Strings.List[485] as string, textInputStart.Location);
                    posTerminal.Disconnect();
                    posTerminal = null;
                }
            }

            // The loyalty validator is created before the redeem offer, which takes it as an
            // argument.
            loyaltyCardValidator = new LoyaltyCardValidatorFactory(this, host, posConfiguration.Printer, fiscal.OnLineFiscalization, shortcutsMaster).Create(host.User.Point.Sector.LoyaltyCard);
            cardsServerResult = null;

            receiptModifiersManager.Deactivate();
            loyaltyCardValidator.DeactivateLoyaltyCardResponse();
            ILoyaltySuperCardRedeemOffer = LoyaltyRedeemOfferFactory.Create(host.User.Point.Sector.LoyaltyCard, this, host, loyaltyCardValidator);

            // Receipt numbering is asked from the server only while the local number is still 1.
            if (host.Server != null && host.User.Point.Receipt == 1)
            {
                long number = 0;
                errors = host.Server.ReceiptNext((int)host.User.Point.Sector.Unit.Ptr, (int)host.User.Point.Sector.Ptr, host.PosNumber, ref number);
                if (errors != null)
                {
                    Message.Show(this, Strings.List[0] as string, Strings.List[374] as string, errors.Message, textInputStart.Location);
                    if (Touch)
                    {
                        holderStart.Visible = digitsStart.Visible = true;
                    }
                    return Strings.List[374] as string;
                }

                // The server returns 1 when it has no numbering yet. Only a value above 1 replaces
                // the local number.
                if (number > 1) // Kada je 1 idalje nema gresku
                {
                    host.User.Point.Receipt = number;
                }
            }

            if (fiscal.PaidPartner && host.User.Point.Sector.Partner != null)
            {
                host.User.Point.Sector.Partner.Fiscal = PaymentType.Partner;
            }
            
            if (!CheckCheckoutScaleSetup())
            {
                return "error CheckCheckoutScaleSetup";
            }

            fiscal.UseDiscount = host.User.Point.UseDiscountOnPrinter;
            fiscal.FiscalItemDiscountDisplay = (FiscalItemDiscountDisplay)host.User.Point.StaticItems.GetInteger(StaticItemType.EnableModelDiscountDisplayOnItemFiscalCG);

            fiscal.Display(Strings.List[116] as string);
            secondaryDisplay.Display(Strings.List[116] as string, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

            receiptsMaster.User = host.User;
            groupsMaster.List = host.User.Groups;

            buttonDrawer.Enabled = host.User.Rights.Contains(14) || host.User.Point.StaticItems.GetInteger(StaticItemType.EnableOpenDrawerAuthorization) == 2;
            buttonsController.GetButton(AdditionalButtonType.Deposit).Enabled = host.User.Rights.Contains(13);
            buttonSearchTradeItems.Enabled = host.User.Point.DisableTradeItemsSearch == false;
            buttonsController.GetButton(AdditionalButtonType.LoyaltyPromoCoupon).Visible = host.User.Point.UseLoyalty;
            buttonsController.GetButton(AdditionalButtonType.Coupons).Visible = (host.Wpos == null || host.Wpos.AllowCoupons) && host.User.Point.UseBarcodeCoupons;
            buttonsController.GetButton(AdditionalButtonType.ExternalLoyalty).Visible = string.IsNullOrEmpty(host.User.Point.StaticItems.GetString(StaticItemType.ExternalLoyaltyText)) == false;
            ClerkAnalytics = ClerkAnalyticsFactory.Create(host);

            specials = new PromptOnSpecialFactory().Create(new Controls.PromptOnSpecialList(host.User.Point.StaticItems.GetString(StaticItemType.SpecialCharactersOnPrompt)), digitsMaster);
            promptMaster.MaximalLength = specials.MaximalLength;
            AllowLetterLowerCase = specials.AllowLetterLowerCase;

            VReceiptConfiguration = VReceiptConfigurationFactory.Create(host, this.posConfiguration, this);

            // Packaging and the action log are set to their no-op implementations on this till, so
            // logOnPos calls do nothing here.
            packaging = new PackagingNone();

            logOnPos = new LogOnPosNone();

            fiscalWriterManager = new FiscalWriterManagerFactory().Create(FiscalWriterType.PrintBarCodeExitOnSco, fiscal, host, this.posConfiguration);

            oldSessionCheck = new OldSessionCheck(host);
            // An old open session blocks login. When the check does not reset it, the session is
            // ended through the end-session button if that button is enabled.
            Errors oldSessionCheckError = oldSessionCheck.Validate();
            if (oldSessionCheckError != null)
            {
                MessageAlert.Show(this, oldSessionCheckError.Message);
                if (oldSessionCheckError.Reset == false)
                {
                    if (Touch)
                        holderStart.Visible = digitsStart.Visible = true;

                    if (buttonsController.GetButton(AdditionalButtonType.EndSession).Enabled == true)
                        buttonSessoff_Clicked(null, null);
                }
                return "error OldSessionCheck";
            }

            if (InitializeDepozitInFactory.Allow(host, fiscal, this) == false)
            {
                if (Touch)
                    holderStart.Visible = digitsStart.Visible = true;

                return "error InitOnLineDeposit";
            }

            // Return buttons depend on the fiscal printer supporting returns. Sector modes 1 to 3
            // show Back, and only mode 3 adds BackSplit, which also needs right 17. Tag mirrors
            // Visible.
            if (fiscal.FlagBacks)
            {
                switch (host.User.Point.Sector.Back)
                {
                    case 1:
                        buttonsController.GetButton(AdditionalButtonType.Back).Tag = buttonsController.GetButton(AdditionalButtonType.Back).Visible = true;
                        buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag = buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;
                        break;
                    case 2:
                        buttonsController.GetButton(AdditionalButtonType.Back).Tag = buttonsController.GetButton(AdditionalButtonType.Back).Visible = true;
                        buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag = buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;
                        break;
                    case 3:
                        buttonsController.GetButton(AdditionalButtonType.Back).Tag = buttonsController.GetButton(AdditionalButtonType.Back).Visible = true;
                        buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag = buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = host.User.Rights.Contains(17);
                        break;
                    default:
                        buttonsController.GetButton(AdditionalButtonType.Back).Tag = buttonsController.GetButton(AdditionalButtonType.Back).Visible = false;
                        buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag = buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;
                        break;
                }
            }
            else
            {
                buttonsController.GetButton(AdditionalButtonType.Back).Tag = buttonsController.GetButton(AdditionalButtonType.Back).Visible = false;
                buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag = buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;
            }

            // Defaultni je vidljivost buttona na false, proveravamo da nije kpos2 instanca
            if (host.Kpos2 == null)
            {
                buttonsController.GetButton(AdditionalButtonType.Partner).Visible =
                    buttonsController.GetButton(AdditionalButtonType.Invoice).Visible =
                    (partner = (host.User.Point.Sector.Partner != null && host.Server != null && host.User.Rights.Contains(20)));
            }

            // Otvaranje dugmeta za import generičkih dokumenata
            buttonsController.GetButton(AdditionalButtonType.Document).Visible = host.User.Point.Sector.UseGenericDocumentsImport;

            // Otvaranje dugmeta za gotovinski račun
            buttonsController.GetButton(AdditionalButtonType.CashAccount).Visible = this.printViaServiceConfiguration.VisibleCashAccountButton(this.flagCashAccount);

            if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "1" || host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
            {
                if (this.posConfiguration.Winservice == null || this.posConfiguration.Winservice.Iphost == string.Empty)
                {
                    Message.Show(this, Strings.List[0] as string, Strings.List[2] as string, Strings.List[582] as string, textInputStart.Location);
                }
            }

            // Kartica
            if (buttonsController.GetButton(AdditionalButtonType.Card).Visible = (host.Carder != null && host.User.Point.Sector.UserCards != null))
            {
                buttonsController.GetButton(AdditionalButtonType.Card).Enabled = true;
                host.Carder.Caller.Lang = host.User.Point.Sector.Unit.Lang;
                host.Carder.Caller.Point = host.PosNumber;
                host.Carder.Caller.Sector = (int)host.User.Point.Sector.Ptr;
                host.Carder.Caller.Unit = (int)host.User.Point.Sector.Unit.Ptr;
                host.Carder.Caller.Year = host.User.Point.Sector.Unit.Year;
            }

            // Each login starts again at receipt position 1, with the delete and hold rights taken
            // from the new user.
            Ptr = 1;
            rightDelete = host.User.Rights.Contains(4);
            rightHolds = host.User.Rights.Contains(6);
            pageStart.SendToBack();


            ResetGlobalReceiptModifiers();
            ResetReceiptModifiers();

            loyaltyButtonChoiceModifier = new LoyaltyButtonChoiceModifier(host);
            buttonLoyalty.Visible = loyaltyButtonChoiceModifier.ButtonVisible;
            buttonLoyalty.Enabled = loyaltyButtonChoiceModifier.ButtonVisible;

            cardInfoStartLife = StartLifeManageFactory.Create(host, shortcutsMaster);

            if (Touch)
            {
                holderStart.Visible = digitsStart.Visible = true;
            }

            // An empty string means login succeeded. Any other return is the reason shown to the
            // user.
            return string.Empty;
        }
#endif

#if DUPLICATE // MESSAGE_SHOW is built from Master.ForcedDiscountAndScoHelpers.cs
        public void MESSAGE_SHOW(string xmessage) { Message.Show(this, "HEADER SCO", xmessage, string.Empty); }
#endif
    }
}
