/*
 * Checks weighed items against a checkout scale, adds items to the open receipt, and drives the
 * fiscal device for items, payments and receipt closing. An entry from `Record` first starts a
 * bill through `InitializeBill` if the receipt has no items. It then resolves the item through the
 * host and optionally checks the weight on the checkout scale. It then hands the item to
 * `OnRecord`, which applies price, tariff, count and capacity checks before adding it to
 * `receiptsMaster`. The fiscal helpers (`AddReceiptPayment`, `AddReceiptItem`, `ReceiptClose`,
 * `ReceiptFault`) repeat a device call while `Loop` returns true, and stop at once on error 333
 * and a few other codes. Start-up button layout, the licence check and the printed promo code with
 * its Luhn check digit are also set up here.
 */
using System;
using System.Windows.Forms;

using Albeno.Commons.Threading;
using Albeno.Pos.Configuration;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.IonicBalance;
using Albeno.Pos.Marketing;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms.Additional;
using Albeno.Pos.UI.Graphics;

using Albeno.Ixnenor.Cs300.Core;
using Albeno.Pos.Marketing;
using Albeno.Pos.UI.Forms.Messaging;
using Albeno.Pos.UI.Forms.Additional.Dialogs;
using Albeno.Pos.Log;
using Albeno.Pos.SmartScale;
using Albeno.Pos.Administration.Modules;
using Albeno.Pos.Administration.Modules.FiscalTraining;
using Hr.Caldavan.OnLineFiscalize.Client;
using Hr.Caldavan.OnLineFiscalize.Client.Common;
using log4net;

using System.Collections.Generic;
using System.Globalization;
using System.Drawing;

using System.Diagnostics;


using Albeno.HubieApi;
using Albeno.Pos.Administration.Modules.OnLineFiscalize;
using Albeno.Pos.Fis.OnLineFiscalize;

namespace Albeno.Pos.UI.Forms
{
    using Permit = PermitReduced;
    using Messaging;
    using Albeno.Pos.UI.Forms.Messaging;
    using Albeno.Pos.UI.Forms.Dialogs;
    using Albeno.Pos.Log;
    using Albeno.Pos.SmartScale;
    using Albeno.Pos.Administration.Modules;
    using Albeno.Pos.Administration.Modules.Reports;
    using Albeno.Pos.Administration.Modules.FiscalTraining;
    using System.Drawing;

    internal partial class Master : Base,
                                    IManualBillDiscountPerformer,
                                    Albeno.Pos.Discounts.IDiscountReporter,
                                    Albeno.Pos.Discounts.IDiscountPointItemsExtension,
                                    Albeno.Pos.Discounts.IGetCountDiscountPerformer,
                                    Albeno.Pos.Discounts.IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Weighing-scale mode: sends the item's price and display name to the checkout scale, then
        /// takes the scale's reading as the accepted quantity. The entered weight is kept as
        /// CountNotAccepted. Each recoverable scale error asks the operator and retries by calling
        /// itself, so it keeps looping until a reading succeeds or the operator declines. Returns
        /// false when the item must not be recorded.
        /// </summary>
        private bool CheckoutScaleWeight(ReceiptRecord record, ReceiptItem receiptItem, decimal weight)
        {
            // Only records with both bits of mask 0x6 set are weighed. Every other record passes
            // unchanged.
            if ((record.Flags & 0x6) != 0x6)
            {
                return true;
            }

            // The scale gets a single-line name: line breaks are removed and trailing spaces
            // trimmed, so a two-line display name becomes one string.
            Unit unit = new Unit();
            unit.Price = (float) record.Price;
            unit.Text = receiptItem.Fiscal.NameItemScreenDisplay.Replace(Environment.NewLine, string.Empty).TrimEnd();
            try
            {
                checkoutScale.SetUnitData(unit);
                ScaleData scaleData = checkoutScale.GetScaleData();
                // A successful reading clears the flag that the timeout branch may have set on an
                // earlier attempt.
                shutdownAfterPayment = false;
                // Here the measured weight always replaces the entered one, with no tolerance
                // check, unlike CheckCheckoutScale.
                receiptItem.CountNotAccepted = weight;
                receiptItem.CountAccepted = (decimal)scaleData.Weight;
                receiptItem.IsCheckoutCount = true;
                return true;
            }
            catch (ZeroMeasurement)
            {
                // On a declined prompt the item is not recorded. On a confirmed one the whole
                // measurement, including SetUnitData, is repeated.
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[402]), Strings.List[406]))
                {
                    return false;
                }
                return CheckoutScaleWeight(record, receiptItem, weight);
            }
            catch (MeasurementMissing)
            {
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[402]), Strings.List[406]))
                {
                    return false;
                }
                return CheckoutScaleWeight(record, receiptItem, weight);
            }
            catch (MeasurementNotFinished)
            {
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[403]), Strings.List[406]))
                {
                    return false;
                }
                return CheckoutScaleWeight(record, receiptItem, weight);
            }
            catch (MeasurementError)
            {
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[404]), Strings.List[406]))
                {
                    return false;
                }
                return CheckoutScaleWeight(record, receiptItem, weight);
            }
            catch (InvalidUnitException)
            {
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[404]), Strings.List[74]))
                {
                    return false;
                }
                return CheckoutScaleWeight(record, receiptItem, weight);
            }
            catch (Albeno.Ixnenor.Cs300.Core.TimeoutException)
            {
                // When the point allows selling without the scale, the single prompt's answer is
                // the result: true lets the item through with no scale data written to
                // receiptItem, false drops it. There is no retry in that case.
                if (host.User.Point.CheckoutScaleCheckAllowWithout)
                {
                    bool ret = Permit.Show(this, (Strings.List[401] + Strings.List[409]), Strings.List[411]);
                    return ret;
                }
                if (Permit.Show(this, (Strings.List[401] + Strings.List[409]), Strings.List[406]))
                {
                    return CheckoutScaleWeight(record, receiptItem, weight);
                }
                // Declining the retry on a timeout, when selling without the scale is not allowed,
                // leaves shutdownAfterPayment set. The next successful reading resets it.
                this.shutdownAfterPayment = true;
                return false;
            }
            catch (ScaleException)
            {
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[405]), Strings.List[406]))
                {
                    return false;
                }
                return CheckoutScaleWeight(record, receiptItem, weight);
            }
            catch (Exception)
            {
                // Any exception not matched by the more specific handlers above rejects the item
                // silently, with no prompt.
                return false;
            }
        }

        /// <summary>
        /// Tolerance mode: the entered weight stays accepted when the scale reading is within
        /// record.CheckoutScaleTolerance percent. Otherwise the operator chooses which weight to
        /// keep. Error handling and retries mirror CheckoutScaleWeight, but recurse into this
        /// method.
        /// </summary>
        private bool CheckCheckoutScale(ReceiptRecord record, ReceiptItem receiptItem, decimal weight)
        {
            Unit unit = new Unit();
            unit.Price = (float) record.Price;
            unit.Text = receiptItem.Fiscal.NameItemScreenDisplay.Replace(Environment.NewLine, string.Empty).TrimEnd();
            try
            {
                checkoutScale.SetUnitData(unit);
                ScaleData scaleData = checkoutScale.GetScaleData();
                shutdownAfterPayment = false;
                // Set before the tolerance test so that CalculateWeightDifference below receives
                // the entered weight as its first argument.
                receiptItem.CountAccepted = weight;
                // Example: entered 2.000, measured 2.100 gives a deviation of 5 percent, which
                // passes with a tolerance of 5 and fails with a tolerance of 4.
                if (!IsWithinTolerance(weight, (decimal)scaleData.Weight, record.CheckoutScaleTolerance))
                {
                    // The dialog shows entered weight, measured weight and their signed
                    // difference. For 2.000 entered and 2.100 measured the difference is -0.100.
                    if (PermitCheckoutScaleDifference.Show(this, weight, (decimal)scaleData.Weight, CalculateWeightDifference(receiptItem.CountAccepted, (decimal)scaleData.Weight), "Prihvati?", host))
                    {
                        receiptItem.CountNotAccepted = weight;
                        receiptItem.CountAccepted = (decimal)scaleData.Weight;
                        receiptItem.IsCheckoutCount = true;
                        return true;
                    }
                    else
                    {
                        // Declining keeps the entered weight as accepted and records the measured
                        // one as CountNotAccepted, the reverse of the accepting branch. Both
                        // branches still return true, so the item is recorded either way.
                        receiptItem.CountNotAccepted = (decimal)scaleData.Weight;
                        return true;
                    }
                }
                // Within tolerance only CountAccepted is set. IsCheckoutCount and CountNotAccepted
                // are left as created.
                return true;
            }
            catch (ZeroMeasurement)
            {
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[402]), Strings.List[406]))
                {
                    return false;
                }
                return CheckCheckoutScale(record, receiptItem, weight);
            }
            catch (MeasurementMissing)
            {
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[402]), Strings.List[406]))
                {
                    return false;
                }
                return CheckCheckoutScale(record, receiptItem, weight);
            }
            catch (MeasurementNotFinished)
            {
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[403]), Strings.List[406]))
                {
                    return false;
                }
                return CheckCheckoutScale(record, receiptItem, weight);
            }
            catch (MeasurementError)
            {
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[404]), Strings.List[406]))
                {
                    return false;
                }
                return CheckCheckoutScale(record, receiptItem, weight);
            }
            catch (InvalidUnitException)
            {
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[404]), Strings.List[74]))
                {
                    return false;
                }
                return CheckCheckoutScale(record, receiptItem, weight);
            }
            catch (Albeno.Ixnenor.Cs300.Core.TimeoutException)
            {
                if (host.User.Point.CheckoutScaleCheckAllowWithout)
                {
                    bool ret = Permit.Show(this, (Strings.List[401] + Strings.List[409]), Strings.List[411]);
                    return ret;
                }
                if (Permit.Show(this, (Strings.List[401] + Strings.List[409]), Strings.List[406]))
                {
                    return CheckCheckoutScale(record, receiptItem, weight);
                }
                this.shutdownAfterPayment = true;
                return false;
            }
            catch (ScaleException)
            {
                if (!Permit.Show(this, (Strings.List[401] + Strings.List[405]), Strings.List[406]))
                {
                    return false;
                }
                return CheckCheckoutScale(record, receiptItem, weight);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Signed difference in weight units, positive when the entered weight exceeds the measured
        /// one.
        /// </summary>
        private decimal CalculateWeightDifference(decimal originalWeight, decimal measuredWeight)
        {
            return originalWeight - measuredWeight;
        }

        /// <summary>
        /// Percentage deviation of the measured weight from the original one. It is positive when
        /// the scale reads more and negative when it reads less.
        /// </summary>
        private decimal CalculateDifference(decimal originalWeight, decimal measuredWeight)
        {
            // A zero original weight is reported as a 100 percent deviation instead of dividing by
            // zero. Any measurement then passes only when the tolerance is at least 100.
            if (originalWeight == Decimal.Zero)
                return Decimal.One * 100;
            // Example: original 4, measured 3 gives 100 * 3 / 4 - 100 = -25.
            return Decimal.One * 100 * measuredWeight / originalWeight - Decimal.One * 100;
            
        }

        /// <summary>
        /// Compares the absolute deviation, so a tolerance of 5 accepts readings from 95 to 105
        /// percent of the original weight, inclusive at both ends.
        /// </summary>
        private bool IsWithinTolerance(decimal originalWeight, decimal measuredWeight, decimal tolerance) //tolerance in percentages
        {
            return Math.Abs(CalculateDifference(originalWeight,measuredWeight))<= tolerance;
        }

        /// <summary>
        /// Tolerance checking needs all three: the point-level switch, both bits of mask 0x6 on the
        /// record, and the record's own CheckoutScaleCheck flag.
        /// </summary>
        private bool ShouldCheckOnCheckoutScale(ReceiptRecord record)
        {
            if (!host.User.Point.CheckoutScaleCheck)
            {
                return false;
            }
            return (((record.Flags & 0x6) == 0x6) && record.CheckoutScaleCheck);
        }

        /// <summary>
        /// Validates a resolved item and adds it to the receipt. A count of zero means the quantity
        /// is derived from the item's own count and the prompt count. Each failed check stores a
        /// string index in message. Every successful add returns early, so reaching the end always
        /// shows an error naming the last stored index. canAccumulate allows merging into an
        /// existing line.
        /// </summary>
        private void OnRecord(ReceiptRecord record, ReceiptItem receiptItem, decimal count, bool canAccumulate)
        {
            // 80 is also the value OnRecordTariffs returns when the tariff is acceptable, which is
            // why the tariff branch compares against it.
            int message = 80;
            try
            {
                if ((record.Price > 0M) && Albeno.Pos.Devices.Fiscals.CountFiscalsCheck(fiscal, record.Price, 10))
                {
                    if ((record.Fiscal.Tariff > 0) && tariffs.Used[record.Fiscal.Tariff - 1])
                    {
                        // When the point's Tariffs flag is set, the device tariff lookup is
                        // skipped by short-circuiting. Otherwise its result is stored in message
                        // and recording continues only if it equals 80.
                        if (host.User.Point.Tariffs || ((message = this.OnRecordTariffs(receiptItem)) == 80))
                        {
                            // Example: an item count of 0.5 with a prompt count of 3 gives 1.5.
                            // Rounding keeps three decimals and rounds midpoints away from zero,
                            // so 1.2345 becomes 1.235.
                            receiptItem.Count = count == 0 ? decimal.Round(receiptItem.Count * promptMaster.Count, 3, System.MidpointRounding.AwayFromZero) : count;
                            // A zero or negative count, or one whose formatted form from
                            // Fiscals.Count has six or more characters, stops with index 81.
                            if (receiptItem.Count > 0 && Albeno.Pos.Devices.Fiscals.Count(receiptItem.Count).Length < 6)
                            {
                                // The price alone was checked above. This checks the line total,
                                // price times count.
                                if (Albeno.Pos.Devices.Fiscals.CountFiscalsCheck(fiscal, (record.Price * receiptItem.Count), 11))
                                {
                                    message = 78;
                                    // Negative item pointers are turned positive before the range
                                    // check, on both record and item.
                                    if (record.Fiscal.Ptr < 0)
                                    {
                                        record.Fiscal.Ptr = -record.Fiscal.Ptr;
                                    }
                                    if (receiptItem.Fiscal.Ptr < 0)
                                    {
                                        receiptItem.Fiscal.Ptr = -receiptItem.Fiscal.Ptr;
                                    }
                                    // The pointer must lie strictly between zero and the device
                                    // capacity. Otherwise message stays 78.
                                    if ((record.Fiscal.Ptr > 0) && (record.Fiscal.Ptr < fiscal.Capacity))
                                    {
                                        // Without a Kpos2 host, the quantity controller gets the
                                        // final say. A rejection clears the digit entry and
                                        // returns without any message, because the return skips
                                        // the final Message.Show.
                                        if (host.Kpos2 == null)
                                        {
                                            if (!quantityControler.Controler(record.DaLiKomadni, receiptItem.Fiscal.Name, receiptItem.Count))
                                            {
                                                digitsMaster.OnReset();
                                                Refresh();
                                                return;
                                            }
                                            else
                                            {
                                                Errors err;
                                                // Accumulation is used only for whole counts.
                                                // Example: 2.000 may merge into an existing line,
                                                // but 1.250 is always added as a new line.
                                                if (canAccumulate && host.User.Point.Sector.AccumulateItems && receiptItem.Count - (int)receiptItem.Count == 0)
                                                {
                                                    err = receiptsMaster.AddAccumulated(record, receiptItem, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                                }
                                                else
                                                {
                                                    err = receiptsMaster.Add(record, receiptItem, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                                }
                                                // Add errors are shown only outside the SCO
                                                // configuration. Either way the method returns here,
                                                // so the generic error at the end is not shown.
                                                if (!Albeno.Pos.SCO.Configuration.JE_SCO && err != null) MessageAlert.Show(this, err.Message, Colors.Black, Colors.GrayLight, Colors.GrayLight, Colors.Red, Fonts.Bold14, new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.5), 200), ContentAlignment.MiddleCenter, true);
                                                Refresh();
                                                return;
                                            }
                                        }
                                        // From here on a Kpos2 host exists. Block type 0 becomes
                                        // -1 and any other value becomes -2.
                                        record.DiscountBlockType = record.DiscountBlockType == 0 ? -1 : -2;
                                        // Without a Model2 stick on the receipt, the item is added
                                        // normally.
                                        if ((receiptsMaster.Receipt.Kpos2 == null) || (receiptsMaster.Receipt.Kpos2.Stick == null) || !receiptsMaster.Receipt.Kpos2.Stick.Model2)
                                        {
                                            Errors err = receiptsMaster.Add(record, receiptItem, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                            if (!Albeno.Pos.SCO.Configuration.JE_SCO && err != null) MessageAlert.Show(this, err.Message, Colors.Black, Colors.GrayLight, Colors.GrayLight, Colors.Red, Fonts.Bold14, new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.5), 200), ContentAlignment.MiddleCenter, true);
                                            Refresh();
                                            return;
                                        }
                                        // Looks up the existing receipt record with the same
                                        // pointer, price-change flag and fiscal price, to check
                                        // its Kpos2-locked quantity.
                                        ReceiptRecord record1 = receiptsMaster.GetRecord(record.Ptr, record.CanChangePrice, record.Fiscal.Price);
                                        if ((record1 != null) && record1.CountKpos2Locked)
                                        {
                                            // Example: a locked record with Count 5 and CountKpos2
                                            // 3 accepts a further 2 but rejects 3 with index 368.
                                            if ((receiptItem.Count + record1.CountKpos2) <= record1.Count)
                                            {
                                                receiptsMaster.AddKpos2Locked(record, receiptItem);
                                                Refresh();
                                                return;
                                            }
                                            message = 368;
                                        }
                                        else
                                        {
                                            // An unlocked record is added normally unless the
                                            // stick is a partner stick, which gives index 372.
                                            if (!receiptsMaster.Receipt.Kpos2.Stick.Partner)
                                            {
                                                Errors err = receiptsMaster.Add(record, receiptItem, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                                if (!Albeno.Pos.SCO.Configuration.JE_SCO && err != null) MessageAlert.Show(this, err.Message, Colors.Black, Colors.GrayLight, Colors.GrayLight, Colors.Red, Fonts.Bold14, new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.5), 200), ContentAlignment.MiddleCenter, true);
                                                Refresh();
                                                return;
                                            }
                                            message = 372;
                                        }
                                    }
                                }
                                else
                                {
                                    message = 121;
                                }
                            }
                            else
                            {
                                message = 81;
                            }
                        }
                    }
                    else
                    {
                        message = 77;
                    }
                }
                else
                {
                    message = 76;
                }
            }
            catch
            {
            }
            // Also reached after a swallowed exception. The message then shows whatever index was
            // current when it was thrown, such as 80 early on or 78 after the line-total check.
            Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[message]);
        }

        /// <summary>
        /// Checks the item's tariff against the device's programmed trade item. It returns 80 when
        /// recording may continue, 22 on a tariff mismatch, or the device error's own index.
        /// </summary>
        private int OnRecordTariffs(ReceiptItem receiptItem)
        {
            Albeno.Pos.Devices.TradeItem tradeItem = new Albeno.Pos.Devices.TradeItem();
            // The trade item is read before SetTradeItemNonProgrammableItems merges the receipt
            // item's fiscal data into it. The tariff comparison then uses the merged object.
            Errors err = fiscal.GetTradeItem(tradeItem, receiptItem.Fiscal.Ptr);
            tradeItem = fiscal.SetTradeItemNonProgrammableItems(tradeItem, receiptItem.Fiscal);
            if (err == null)
            {
                if (tradeItem.Tariff != receiptItem.Fiscal.Tariff)
                {
                    return 22;
                }
            }
            else if (err.Ptr != 23)
            {
                // Device error 23 is treated like a successful read, so it falls through to 80
                // without a tariff comparison.
                return err.Ptr;
            }
            return 80;
        }

        /// <summary>
        /// Prepares the form when the point starts: copies the paid header, sets button visibility
        /// for the connected host kind, then runs the licence check. Returns false, after showing
        /// the licence state, when the check does not return a positive value.
        /// </summary>
        private bool OnStart()
        {
            cashMaster.PaidHeader = fiscal.PaidHeader;
            if (!Base.Touch)
            {
                holderMaster.Visible = holderStart.Visible = digitsStart.Visible = false;
            }
            // Wpos takes precedence. A Spos host keeps the same button but sets its Ptr to 396.
            // With neither, the button is hidden.
            if (host.Wpos != null)
            {
                buttonsController.GetButton(AdditionalButtonType.WPosSPos).Visible = true;
            }
            else if (host.Spos != null)
            {
                buttonsController.GetButton(AdditionalButtonType.WPosSPos).Ptr = 396;
                buttonsController.GetButton(AdditionalButtonType.WPosSPos).Visible = true;
            }
            else
            {
                buttonsController.GetButton(AdditionalButtonType.WPosSPos).Visible = false;
            }

            // The local button is enabled only while the pos.temporaryLocal setting reads 0, with
            // 0 passed as the default.
            buttonLocal.Enabled = Setup.Get("pos.temporaryLocal", 0) == 0;

            if (fiscal.FlagDuplicate)
            {
                buttonsController.GetButton(AdditionalButtonType.Duplicate).Visible = buttonsController.GetButton(AdditionalButtonType.Duplicate).Enabled = true;
            }

            if (host.Kpos2 != null)
            {
                OnStartKpos();
            }

            if (host.Server != null)
            {
                host.Server.Adapters(AdapterCollection.Get());
            }
            // buffer is assigned before the licence check, so it is set even when OnStart returns
            // false.
            buffer = this;

            Albeno.Licensing.Provider.Licenser licenser = new Albeno.Licensing.Provider.Licenser();
            int licenserState = licenser.Check(posConfiguration.LicenseServer, Albeno.Licensing.Provider.Licenser.Product.Pos);

            // Only a positive licence state counts as valid. Zero or a negative value is shown
            // appended after a colon.
            if (licenserState > 0)
            {
                return true;
            }

            Message.Show(this, Strings.List[2], Strings.List[206], Strings.List[207] + ":" + licenserState.ToString(CultureInfo.InvariantCulture));
            return false;
        }

        /// <summary>
        /// Kpos layout: hides discount and cash, and shows the Kpos card, import and status
        /// buttons.
        /// </summary>
        private void OnStartKpos()
        {
            buttonsController.GetButton(AdditionalButtonType.KposCard).Visible = buttonsController.GetButton(AdditionalButtonType.KposCard).Enabled= true;
            buttonDiscount.Enabled = false;
            buttonDiscount.Visible = false;
            buttonCash.Visible = false;

            buttonsController.GetButton(AdditionalButtonType.Document).Visible=buttonsController.GetButton(AdditionalButtonType.Document).Enabled = false;
            // Besides being hidden and disabled, the Document, Invoice and Partner buttons are
            // moved to x = -1000, off the visible form.
            buttonsController.GetButton(AdditionalButtonType.Document).Location = new Point(-1000, 120);
            buttonsController.GetButton(AdditionalButtonType.Invoice).Visible=buttonsController.GetButton(AdditionalButtonType.Invoice).Enabled = false;
            buttonsController.GetButton(AdditionalButtonType.Invoice).Location = new Point(-1000, 120);
            buttonsController.GetButton(AdditionalButtonType.Partner).Visible=buttonsController.GetButton(AdditionalButtonType.Partner).Enabled = false;
            buttonsController.GetButton(AdditionalButtonType.Partner).Location = new Point(-1000, 120);
            buttonsController.GetButton(AdditionalButtonType.KposImport).Visible = true;
            buttonsController.GetButton(AdditionalButtonType.KposStatus).Visible = true;
        }

        /// <summary>
        /// Builds the promo code line printed for a draft. It returns an empty string when the
        /// total is below the start amount, when the draft is gratis and the promotion excludes
        /// gratis drafts, or when any exception occurs.
        /// </summary>
        private string PromoL1(Draft draft)
        {
            try
            {
                if (draft.Items.Total >= (decimal)(host.User.Point.Sector.PromoL1.Start))
                {
                    if (!draft.Gratis || host.User.Point.Sector.PromoL1.Gratis)
                    {
                        // The cast truncates. Example: total 250 with step 100 gives 2.
                        int step = (int)(draft.Items.Total / host.User.Point.Sector.PromoL1.Step);
                        string buffer = host.User.Point.Receipt.ToString("000000");
                        // Receipt numbers longer than six digits keep only their last six.
                        // Example: 1234567 becomes 234567.
                        if (buffer.Length > 6)
                        {
                            buffer = buffer.Substring(buffer.Length - 6, 6);
                        }
                        // Step, sector id and POS number each take three digits, then the six
                        // receipt digits follow. Example: step 2, sector 12, POS 3 and receipt
                        // 234567 give 002012003234567. A step of 1000 or more yields four digits,
                        // so the length can vary.
                        buffer = step.ToString("000") + host.User.Point.Sector.Id.ToString("000") + host.PosNumber.ToString("000") + buffer;
                        // Appends one check digit computed over the whole string above.
                        buffer += (PromoLuhner(buffer)).ToString();
                        return Strings.List[317] + buffer;
                    }
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the Luhn check digit by trying each candidate 0 to 9 and returning the first that
        /// makes the full string's Luhn sum a multiple of ten. Example: for 7992739871 it returns
        /// 3.
        /// </summary>
        private int PromoLuhner(string buffer)
        {
            for (int i = 0; i < 10; i++)
            {
                string buf = buffer + i.ToString();
                char[] arr = buf.ToCharArray();
                int sum = 0;
                int res = 0;
                bool odd = false;
                // Walks from the rightmost character, the candidate itself, which is not doubled.
                // Every second digit to its left is doubled.
                for (int j = arr.Length; j > 0; j--)
                {
                    // Subtracting 48 turns the digit character into its value.
                    res = ((int)arr[j - 1] - 48) * (odd ? 2 : 1);
                    // Adds the digits of a doubled value. Example: 7 doubled is 14, which adds 1 +
                    // 4 = 5.
                    sum += res / 10 + res % 10;
                    odd = !odd;
                }
                if (sum % 10 == 0)
                {
                    return i;
                }
            }
            // Fallback when none of the ten candidates gives a multiple of ten.
            return 0;
        }

        /// <summary>
        /// Registers a payment on the fiscal device. Success returns true at once. Error 333 stops
        /// immediately with false. Any other error repeats the call while Loop returns true for its
        /// code.
        /// </summary>
        private bool AddReceiptPayment(Payment payment, decimal amount)
        {
            if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Adding payment {0}, amount {1} to the fiscal receipt.", payment, amount);

            Errors err;

            do
            {
                err = fiscal.RegisterPayment(payment, amount);

                if (err == null)
                {
                    return true;
                }
                if (err.Ptr == 333)
                {
                    return false;
                }
            } while (Loop(err.Ptr));
            return false;
        }

        /// <summary>
        /// Registers one item on the fiscal device with the same retry rules as AddReceiptPayment.
        /// When the device can report transaction state, a failed call is double-checked, because
        /// the device may have taken the item despite returning an error.
        /// </summary>
        private bool AddReceiptItem(Albeno.Pos.Devices.TradeItem record, decimal count, decimal price, decimal off)
        {
            if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Adding fiscal receipt item (Ptr = {0}, Name = {1}, Count = {2}).", record.Ptr, record.Name, count);

            Errors err;

            bool manageStatus = false;

            do
            {
                manageStatus = false;
                Albeno.Pos.Devices.FiscalTransactionState state1 = new Albeno.Pos.Devices.FiscalTransactionState();
                Albeno.Pos.Devices.FiscalTransactionState state2 = new Albeno.Pos.Devices.FiscalTransactionState();

                // The first snapshot is taken before every attempt. manageStatus records whether
                // that snapshot succeeded, because a comparison is only meaningful against a valid
                // baseline.
                if (fiscal.StatusOnRecord)
                {
                    Errors statusErr = fiscal.GetFiscalTransactionState(state1);
                    if (statusErr == null)
                    {
                        manageStatus = true;
                    }
                }

                // The quantity is sent only when the point always prints it, when the count is not
                // exactly one, or when the item always shows its quantity. Otherwise the overload
                // without a count is used.
                if (host.User.Point.PrintDefaultQuantity || count != Decimal.One || record.DisplayQuantityAlways)
                {
                    err = fiscal.RegisterReceiptItem(record, count, price, off);
                }
                else
                {
                    err = fiscal.RegisterReceiptItem(record, price, off);
                }
                if (err == null)
                {
                    return true;
                }


                // A second snapshot after the error is compared with the first.
                if (fiscal.StatusOnRecord)
                {
                    if (manageStatus)
                    {
                        Errors statusErr = fiscal.GetFiscalTransactionState(state2);
                        if (statusErr == null)
                        {
                            // A changed record count or amount means the item was registered
                            // despite the error, so true is returned and the loop does not
                            // register it again.
                            if (state1.Records != state2.Records || state1.Amount != state2.Amount)
                            {
                                return true;
                            }
                        }
                    }
                }

                if (err.Ptr == 333)
                {
                    return false;
                }

            }
            while (base.Loop(err.Ptr));
            return false;
        }

        /// <summary>
        /// Closes the fiscal receipt and reports the outcome as a result type. Each attempt also
        /// stores the draft's property items and logs the receipt end, so these side effects repeat
        /// on every retry.
        /// </summary>
        private Albeno.Pos.Devices.ReceiptCloseResultType ReceiptClose(Albeno.Pos.Devices.ReceiptsStatistics statistics, Draft draft)
        {
            Logger.Log.Debug("Closing fiscal receipt.");

            Errors err = null;
            // Fiscalization arguments are set once, before the loop, and reused by every close
            // attempt.
            statistics.SetFiscalizationArgs(new Albeno.Pos.Devices.ReceiptsStatisticsFiscalizationArgs(draft, receiptsMaster.LoyaltyCustomerIdentifier, partnerProxy));

            do
            {
                err = fiscal.CloseFiscalReceipt(statistics);
                draftPropertyItems.AddItems(statistics, draft);
                logOnPos.ActionLogReceiptItemCollection(receiptsMaster.Receipt.Items, 1000, ILogOnPosType.MLP_RECEIPT_END, err);
                // An online fiscalization error wins over the device result: isNotOkFiscalize is
                // returned even when CloseFiscalReceipt returned null.
                OnLineFiscalsErrorCheck oLFec = new OnLineFiscalsErrorCheck(statistics);
                if (oLFec.HasError) return Albeno.Pos.Devices.ReceiptCloseResultType.isNotOkFiscalize;
                if (err == null)
                {
                    return Albeno.Pos.Devices.ReceiptCloseResultType.isOk;
                }
                // These three codes end the close at once and are stored in statistics.Tag. A drop
                // after Loop gives up leaves Tag unchanged.
                if ((err.Ptr == 333) || (err.Ptr == 348) || (err.Ptr == 349))
                {
                    statistics.Tag = err.Ptr;
                    return Albeno.Pos.Devices.ReceiptCloseResultType.isNotOkDrop;
                }
            }
            while (Loop(err.Ptr));
            return Albeno.Pos.Devices.ReceiptCloseResultType.isNotOkDrop;
        }

        /// <summary>
        /// Repeats DraftFault until it succeeds, until it reports 322 or 333, or until Loop
        /// declines to retry. state is passed by reference through every attempt, so each retry
        /// sees any changes the previous attempt made.
        /// </summary>
        private bool ReceiptFault(decimal limit, ref Albeno.Pos.Devices.FiscalTransactionState state)
        {
            Errors err = null;
            do
            {
                err = DraftFault(limit, ref state);

                if (err == null)
                {
                    return true;
                }
                if (err.Ptr == 322)
                {
                    return false;
                }
                if (err.Ptr == 333)
                {
                    return false;
                }
            }
            while (Loop(err.Ptr));
            return false;
        }

        /// <summary>
        /// Rebuilds the receipt's draft from a clone, so modifiers never work on the live receipt.
        /// It does nothing unless DraftModifierManager.ModifyDraft is set.
        /// </summary>
        private void ReceiptDraftBuilder(Albeno.Pos.Discounts.BillClosingType billClosingType )
        {
            if (!DraftModifierManager.ModifyDraft)
            {
                return;
            }
            CloneReceiptDraftBuilder cloneReceiptDraftBuilder = new CloneReceiptDraftBuilder(receiptsMaster.Receipt);

            // Modifiers receive the clone's GetReceipt. The draft is built from the clone only
            // afterwards, so it reflects their changes.
            receiptModifiersManager.ModifyReceipt(billClosingType, cloneReceiptDraftBuilder.GetReceipt);
            Draft draft = cloneReceiptDraftBuilder.Draft();
            ModifyDraft(draft, billClosingType);
            // The card discount argument is 0 when no carder is present. Otherwise it is computed
            // from the carder's card.
            receiptsMaster.SetDraft(draft, loyaltyCardValidator, host, (host.Carder == null) ? 0 : CardOff(host.Carder.Card));

        }
        #region Private Functions (1) 

        ///<summary>
        ///Redak u kojem je barkod iz kojeg je detektiran rok upotrebe artikla.
        ///</summary>
        private void RecordAlmostExpiredDiscount(string buffer)
        {
            try
            {
               
                // Recorded as type 4, the type Record keeps as BarcodeOriginal. A normal preview
                // draft is then rebuilt so the discount shows at once.
                this.Record(4, 0, buffer);
                this.ReceiptDraftBuilder(BillClosingType.NormalPreview);
            }
            catch (ArgumentException)
            {
                Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[431]);
            }
        }

        /// <summary>
        /// Records an item whose record and item are adjusted by basketToItems, using an explicit
        /// count and no checkout scale check. The first item of an empty receipt triggers
        /// InitializeBill, and a failed initialisation records nothing.
        /// </summary>
        private void Record(int type, int ptr, string buffer, decimal count, IBasketToItems basketToItems)
        {
            if (receiptsMaster.Receipt.Items.Count > 0 || InitializeBill())
            {
                ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
                ReceiptItem receiptItem = ReceiptObjectsFactory.Instance.CreateItem();

                var err = host.Record(record, receiptItem, type, ptr, buffer, 0);
                // The basket adjustment runs before the error check, so it is applied even to a
                // failed lookup. The item is then discarded.
                basketToItems.Modify(record, receiptItem);
                
                if (err == null)
                {
                    decimal
                        countInt = (decimal)(int)count,
                        countFrac = (count - countInt) ;

                    // With complete splitting, a count of at least 10 whose formatted fraction is
                    // longer than four characters is split into two lines. Example: 12.345 gives
                    // 12 and 0.345. The lines are cross-linked through Pair values n + 1 and n,
                    // where n is the current item count.
                    if (posConfiguration.Split == SplitType.Complete && count >= 10 && Albeno.Pos.Devices.Fiscals.Count(countFrac).Length > 4)
                    {
                        if (receiptsMaster.Capacity > 1)
                        {
                            // The copy is taken before the Pair values are assigned, so the two
                            // items can carry different pairs.
                            ReceiptItem receiptItem2 = receiptItem.Copy();
                            receiptItem.Pair = receiptsMaster.Receipt.Items.Count + 1;
                            receiptItem2.Pair = receiptsMaster.Receipt.Items.Count;
                            OnRecord(record, receiptItem, countInt, false);
                            OnRecord(record, receiptItem2, count - countInt, false);
                        }
                        else
                        {
                            // A split needs room for two lines. Otherwise the capacity limit
                            // handler runs and nothing is recorded.
                            receiptsMaster_LimitCount(null, null);
                            return;
                        }
                    }
                    else
                    {
                        OnRecord(record, receiptItem, count, true);
                    }

                    receiptModifiersManager.Modify();

                    Refresh();
                }
            }
        }

        /// <summary>
        /// Records an item entered by code, barcode or shortcut, applying the checkout scale rules
        /// and the quantity from CountAccepted. The first item of an empty receipt starts a bill,
        /// and a failed start records nothing.
        /// </summary>
        private void Record(int type, int ptr, string buffer)
        {
            if (receiptsMaster.Receipt.Items.Count > 0 || InitializeBill())
            {
                ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
                ReceiptItem receiptItem = ReceiptObjectsFactory.Instance.CreateItem();

                // A Kpos2 card pointer is passed when the receipt has a Kpos2 card, otherwise 0.
                Errors err = host.Record(record, receiptItem, type, ptr, buffer,
                    (((receiptsMaster.Receipt.Kpos2 != null) && (receiptsMaster.Receipt.Kpos2.Card != null)) ? receiptsMaster.Receipt.Kpos2.Card.Ptr : 0));


                // Prices above 9999.99 are rejected with string 76 before the scale is used.
                if (ShouldCheckOnCheckoutScale(record))
                {
                    if (record.Price > 9999.99M)
                    {
                        Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[76]);
                        return;
                    }
                    // In tolerance mode, a declined or failed check clears the digit entry and
                    // records nothing.
                    if (!CheckCheckoutScale(record, receiptItem, this.promptMaster.Count))
                    {
                        digitsMaster.OnReset();
                        return;
                    }
                }

                // Weighing-scale mode can run as well as the tolerance check. CheckoutScaleWeight
                // itself passes any record without both bits of mask 0x6.
                if (posConfiguration.CheckoutScale != null && posConfiguration.CheckoutScale.CheckoutScaleWeighingScale)
                {
                    if (!CheckoutScaleWeight(record, receiptItem, this.promptMaster.Count))
                    {
                        digitsMaster.OnReset();
                        return;
                    }
                }
                
                if (err == null)
                {
                    // When the point enables the prompt, a type 2 entry of at most five characters
                    // must be confirmed by the operator before it is added.
                    if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableDialogOnPluCodeViaPrompt) && type == 2 && buffer.Length <= 5 && !Permit.Show(this, String.Format("KOD ARTIKLA: {0}{1}PRONAĐENI ARTIKAL: {2}", buffer, Environment.NewLine, receiptItem.Fiscal.NameItemScreenDisplay), "DODATI ARTIKAL U LISTU?"))
                    {
                        digitsMaster.OnReset();
                        return;
                    }

                    //Dodato zbog pogrešnog prebrojavanja 4000000515553 125.5 kom. Zbog toga se ne mogu najaviti artikli
                    if (type == 4) receiptItem.BarcodeOriginal = buffer;

                    // Zero stays zero, so an item that the scale did not set reaches OnRecord with
                    // count 0. OnRecord then derives the quantity from the item's own count and
                    // the prompt count.
                    decimal count = receiptItem.CountAccepted == Decimal.Zero ? Decimal.Zero : receiptItem.CountAccepted;
                    logOnPos.ItemInput((short)type, this.promptMaster.Count, buffer == null ? ptr.ToString() : buffer, "", logShortCutInput);
                    logShortCutInput = null; //ispuni se kod značke, ali se na kraju mora obrisati, inače se mješaju tipke i šifre proizvoda 
                    decimal
                        countInt = (decimal)(int)count,
                        countFrac = (count - countInt);

                    // Same splitting rule and Pair linking as the overload that takes a basket.
                    if (posConfiguration.Split == SplitType.Complete && count >= 10 && Albeno.Pos.Devices.Fiscals.Count(countFrac).Length > 4)
                    {
                        if (receiptsMaster.Capacity > 1)
                        {

                            ReceiptItem receiptItem2 = receiptItem.Copy();
                            receiptItem.Pair = receiptsMaster.Receipt.Items.Count + 1;
                            receiptItem2.Pair = receiptsMaster.Receipt.Items.Count;
                            OnRecord(record, receiptItem, countInt, false);
                            OnRecord(record, receiptItem2, count - countInt, false);
                        }
                        else
                        {
                            receiptsMaster_LimitCount(null, null);
                            return;
                        }
                    }
                    else
                    {
                        OnRecord(record, receiptItem, count, true);
                    }

                    receiptModifiersManager.Modify();

                    Refresh();
                }
                else
                {
                    // A failed lookup is logged with a count of one. The alert text size depends
                    // on whether the entry was type 4.
                    logOnPos.ItemInput((short)type, Decimal.One, (buffer == null ? ptr.ToString() : buffer), err.Message, logShortCutInput);
                    logShortCutInput = null; //ispuni se kod značke, ali se na kraju mora obrisati, inače se mješaju tipke i šifre proizvoda 
                    MessageAlert.Show(this, (Strings.List[0] + Environment.NewLine + Environment.NewLine + Strings.List[74] + Environment.NewLine + Environment.NewLine + err.Message), Colors.Black, Colors.Green, Colors.Orange, Colors.Green, new Font("Tahoma", (((type == 4) ? 14.25f : 27.75f)), FontStyle.Bold, GraphicsUnit.Point, ((byte)238)), new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.8), 400), ContentAlignment.MiddleCenter, 45);
                    digitsMaster.OnReset();
                }
            }
        }

        #endregion Private Functions 

        #region Customer Ionic Balance

        /// <summary>
        /// Starts a new bill before its first item. The online fiscalization configuration is
        /// checked, receipt modifiers are reset when configured, loyalty is reactivated and the
        /// receipt start is recorded through ReceiptRecover. Returns false, and records nothing,
        /// when the configuration is invalid or the modifiers fail to initialise.
        /// </summary>
        private bool InitializeBill()
        {
            IdleManagerContext.Current.Start();
            
            logOnPos.ActionLog(string.Empty, 1, ILogOnPosType.MLP_RECEIPT_START);
            shortcutsMaster.DisplayTag(DisplayTagType.FiscalizationOnLineInfo, string.Empty); //Postavlja upozorenje da nije statusno stanje, ali se moze nastaviti, bez fiskalizacije
            //OnlineFiscalization
            Errors onLineFiscalizeErr = onLineFiscalizeConfiguration.ConfigurationOK();
            // An invalid online fiscalization configuration stops the bill before any modifier or
            // loyalty work.
            if (onLineFiscalizeErr != null)
            {
                MessageAlert.Show(this, (Strings.List[892] + onLineFiscalizeErr.Message));
                return false;
            }

            try
            {
                // Failures while resetting the change display are ignored and do not stop the
                // bill.
                DisplayChange(0M, 0M);
            }
            catch
            { }

            try
            {
                // Modifiers are reset only when the RefreshOnDiscounts static item is 0.
                if (host.User.Point.StaticItems.GetInteger(StaticItemType.RefreshOnDiscounts) == 0)
                {
                    ResetReceiptModifiers();
                }

                // A loyalty identifier still present on the receipts master is reapplied to the
                // new bill.
                if (receiptsMaster.LoyaltyCustomerIdentifier != null)
                {
                    ActivateLoyalty(receiptsMaster.LoyaltyCustomerIdentifier);
                }
            }
            catch (DiscountInitalizationException exc)
            {
                Logger.Log.Error("Could not initialize receipt modifiers.", exc);
                Message.Show(this, Strings.List[0], Strings.List[355], exc.Message);

                return false;
            }
            // onFirstEnd is cleared only after a successful initialisation.
            onFirstEnd = false;
            // Each on-screen promo message modifier is activated for the new bill.
            foreach (IReceiptModifier iRmod in receiptModifiersManager.GetModifiers)
            {
                if (iRmod is PromoMessageOnScreenReceiptModifier)
                {
                    ((PromoMessageOnScreenReceiptModifier)iRmod).ActivateManualy(true);
                }
            }

            // Records the bill start for the current receipt number, using the loyalty identifier
            // or an empty string when none is set.
            Albeno.Pos.Hosts.Host.ReceiptRecover(host.User.Point.Receipt, receiptsMaster.LoyaltyCustomerIdentifier ?? string.Empty, string.Empty, string.Empty, 0, (int)RapServiceAction.BeginReceipt, host.ConnectionString,-1);

            groupsMaster.DisplayServiceStateReset(Albeno.Pos.Devices.FlagStateType.True);
            IdleManagerContext.Current.Stop();
            // True lets Record go on to add the first item.
            return true;
        }

        #endregion


    }
}
