/*
 * Handles the receipt side of the main POS form: writing a finished draft to an XML log, checking
 * the fiscal device at start-up, validating a record before it joins the receipt, checking weighed
 * items on a checkout scale, setting up start-up buttons and the licence check, building a promo
 * code with a check digit, and registering items and payments on the fiscal device. AddReceiptItem
 * and AddReceiptPayment retry failed device calls through Loop, which prompts the operator and
 * polls the device until it reports no error or the operator gives up. The scale checks set
 * shutdownAfterPayment when the operator declines a retry after a scale timeout, and OnDraft reads
 * that flag after payment to offer ending the session and then close the form. OnFiscal loads the
 * tariffs field that OnRecord later reads, so it has to succeed first.
 */
#region Using directives

using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Data.OleDb;
using System.ComponentModel;
using System.IO.Ports;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.Specialized;

using Albeno.Pos.UI.Graphics;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Devices;
using Hubie = Albeno.Fiscal.Hubie;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using Albeno.Pos.ProfitApp;

using Albeno.Pos.LoyaltyWeb;
using Albeno.Ixnenor.Cs300.Core;

using Albeno.Pos.ApiComponent;
using Albeno.Pos.Configuration;
using Point = System.Drawing.Point;

#endregion

namespace Albeno.Pos.UI.Forms
{
    partial class Master
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="draft"></param>
        /// <param name="buffer"></param>
        private void Logs(Draft draft, string buffer)
        {
            // The whole write sits in a try with an empty catch, so a failure to create the
            // folder, open the file or read any draft member ends the log quietly and the caller
            // never sees an exception.
            try
            {
                // The log folder sits under the application base directory and is created on first
                // use.
                string path = AppDomain.CurrentDomain.BaseDirectory + @"\Logs";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The file name has one-second resolution. The XmlTextWriter path constructor
                // creates or replaces the file, so two calls in the same second write to one name
                // and the later one replaces the earlier.
                XmlTextWriter writer = new XmlTextWriter(path + @"\" +
                    DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".xml", Encoding.UTF8);
                // Passing true writes standalone="yes" in the XML declaration.
                writer.WriteStartDocument(true);

                writer.WriteStartElement("receipt");
                // The id joins the POS number with the point's receipt counter minus one. For
                // example, POS 3 with counter 125 gives "3-124". The cast to long comes before
                // invariant formatting.
                writer.WriteAttributeString("id", host.PosNumber.ToString(CultureInfo.InvariantCulture) +
                    "-" + ((long)(host.User.Point.Receipt - 1)).ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("user", host.User.Name);
                writer.WriteAttributeString("session", host.User.Session.Id.ToString());
                // When the "fp.serial" setup key is unset, the literal fallback is written
                // instead.
                writer.WriteAttributeString("printer", Setup.Get("fp.serial", "xxxxx"));
                // The free buffer text becomes escaped text content of the receipt element, ahead
                // of any child elements. A null buffer writes nothing.
                if (buffer != null)
                {
                    writer.WriteString(buffer);
                }

                // An empty item list produces no items element at all, not an empty one. Payments
                // follow the same rule below.
                if (draft.Items.Count > 0)
                {
                    writer.WriteStartElement("items");
                    foreach (DraftItem item in draft.Items)
                    {
                        writer.WriteStartElement("item");
                        // Pointers and enum-like values are cast to long or int and formatted with
                        // the invariant culture, so the log reads the same on any regional
                        // setting.
                        writer.WriteAttributeString("ptr", ((long)item.Ptr).ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("plu", ((long)item.Fiscal.Ptr).ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("name", item.Fiscal.Name);
                        writer.WriteAttributeString("tax", ((int)item.Fiscal.Tariff).ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("taxptr", item.Tariff.ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("eanptr", item.Ean.ToString(CultureInfo.InvariantCulture));
                        // Counts, prices and discounts all use the shared NeutralFull format.
                        writer.WriteAttributeString("count", item.Count.ToString(Albeno.Pos.Formats.Digits.NeutralFull));
                        writer.WriteAttributeString("price", item.Price.ToString(Albeno.Pos.Formats.Digits.NeutralFull));
                        writer.WriteAttributeString("off", item.Off.ToString(Albeno.Pos.Formats.Digits.NeutralFull));
                        writer.WriteAttributeString("priceoff", item.Fiscal.Price.ToString(Albeno.Pos.Formats.Digits.NeutralFull));
                        // Item timestamps use the same dash-separated pattern as the file name.
                        writer.WriteAttributeString("created", item.Date.ToString("yyyy-MM-dd-HH-mm-ss"));
                        // The stored time and user pointer are written only for items with a
                        // positive User value. Items with 0 or a negative value carry neither
                        // attribute.
                        if (item.User > 0)
                        {
                            writer.WriteAttributeString("stored", item.DateUser.ToString("yyyy-MM-dd-HH-mm-ss"));
                            writer.WriteAttributeString("userptr", ((long)item.User).ToString(CultureInfo.InvariantCulture));
                        }

                        // Flags are written as a plain decimal number, not decoded into names.
                        writer.WriteAttributeString("flags", ((long)item.Flags).ToString(CultureInfo.InvariantCulture));

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                // Payments go inside a paids wrapper, and only when at least one payment exists.
                if (draft.Payments.Count > 0)
                {
                    writer.WriteStartElement("paids");
                    foreach (Payment payment in draft.Payments)
                    {
                        writer.WriteStartElement("paid");
                        writer.WriteAttributeString("id", ((int)payment.Id).ToString(CultureInfo.InvariantCulture));
                        // The lower-cased string form of payment.Fiscal is written.
                        writer.WriteAttributeString("printer", payment.Fiscal.ToString().ToLower());
                        // Name and partner pointer are optional attributes. They are skipped for a
                        // null name or a partner value of zero or less.
                        if (payment.Name != null)
                        {
                            writer.WriteAttributeString("name", payment.Name);
                        }
                        if (payment.Partner > 0)
                        {
                            writer.WriteAttributeString("partnerptr", payment.Partner.ToString(CultureInfo.InvariantCulture));
                        }
                        writer.WriteAttributeString("total", payment.Total.ToString(Albeno.Pos.Formats.Digits.NeutralFull));
                        // Tags are written only when the collection is non-null and has entries,
                        // so a null Tags never reaches the foreach.
                        if (payment.Tags != null && payment.Tags.Count > 0)
                        {
                            writer.WriteStartElement("tags");
                            foreach (Payment.Tag tag in payment.Tags)
                            {
                                writer.WriteStartElement("tag");
                                // The tag pointer is read through tag.Ptr.Ptr, and the optional
                                // tag buffer becomes the tag's text content.
                                writer.WriteAttributeString("tagptr", tag.Ptr.Ptr.ToString(CultureInfo.InvariantCulture));
                                if (tag.Ptr.Name != null)
                                {
                                    writer.WriteAttributeString("name", tag.Ptr.Name);
                                }
                                if (tag.Buffer != null)
                                {
                                    writer.WriteString(tag.Buffer);
                                }
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                // Each end call closes the most recently opened element, so the nesting here must
                // mirror the start calls above.
                writer.WriteEndElement();
                writer.WriteEndDocument();
                // Flush pushes the buffered XML to the file before Close releases it.
                writer.Flush();
                writer.Close();
            }
            catch { }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="ptr"></param>
        /// <returns></returns>
        private bool Loop(int ptr)
        {
            // Without the device's detect flag no retry is offered: false is returned at once, so
            // the do-while in AddReceiptItem and AddReceiptPayment stops after the first failed
            // attempt.
            if (!fiscal.FlagDetect)
            {
                return false;
            }

            // Repeats until both the device status and Detect report no error, or until the
            // operator confirms giving up.
            while (true)
            {
                // Two prompts decide the outcome. Declining the first (the current error text) and
                // then accepting the second aborts. Accepting the first polls the device again.
                // Declining both shows the first prompt again on the next pass.
                if (!Permit.Show(this, Strings.List[ptr], Strings.List[84]) &&
                    Permit.Show(this, Strings.List[820], Strings.List[821]))
                {
                    // On abort, a receipt recovery record is written with the current receipt
                    // number, empty texts, amount 0, code 27, the host connection string and -1.
                    // Returning false then stops the caller's retry loop.
                    Host.ReceiptRecover((long)host.User.Point.Receipt,
                        string.Empty, string.Empty, string.Empty,
                        (decimal)0, (short)27, host.ConnectionString,
                        -1);
                    return false;
                }

                // Repaints the form before polling so the closed prompts leave no stale image.
                Refresh();

                // Returns true only when Status and then Detect both give null. An error from
                // either feeds the next pass.
                Errors errors = fiscal.Status();
                if (errors == null)
                {
                    errors = Detect();
                    if (errors == null)
                    {
                        return true;
                    }
                }

                // The next prompt shows the text for the new error, since Errors.Ptr indexes
                // Strings.List.
                ptr = errors.Ptr;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="draft"></param>
        private void OnDraft(Draft draft)
        {
            // A null draft skips all receipt processing but still reaches the shutdown check
            // below.
            if (draft != null)
            {
                // The API commander runs before the virtual receipt generator. The generator comes
                // from a factory fed the loyalty card validator, VReceiptConfiguration, the fiscal
                // device and serverEsir.
                OnDraftApiRequestCommander onDraftApiRequestCommander = new OnDraftApiRequestCommander(host, fiscal);
                onDraftApiRequestCommander.Executor(draft, this);

                VReceiptGeneratorFactory vReceiptGeneratorFactory = new VReceiptGeneratorFactory();
                IVReceiptGenerator vReceiptGenerator = vReceiptGeneratorFactory.Generator(loyaltyCardValidator, VReceiptConfiguration, fiscal, serverEsir);

                vReceiptGenerator.Generate(draft, host);

                // Clears only the lowest bit of the user flags and keeps the rest. For example, 5
                // becomes 4 and 4 stays 4.
                host.User.Flags &= ~1;

                // Check if Profit App Slip needs to be generated
                if (draft.Payments != null && draft.Payments.Total > 0)
                {
                    // Coupons generation logic
                    int totalCoupons = draft.TotalCoupons;
                    // The coupon screen and printout happen only when the draft earned at least
                    // one coupon.
                    if (totalCoupons > 0)
                    {
                        // Builds a single page of lines. Each line is the name left-aligned in 24
                        // characters and the quantity right-aligned in 6, giving 30 characters.
                        // For example, a name of "Milk" with quantity 2 becomes "Milk", 20 spaces,
                        // then five spaces and "2".
                        IList<StringCollection> messages = new List<StringCollection>();
                        messages.Add(new StringCollection());
                        foreach (CouponsDisplayItem item in draft.CouponsDisplayItems)
                        {
                            messages[0].Add(string.Format("{0,-24}{1,6}", item.Name, item.Quantity));
                        }
                        // A blank line separates the per-item lines from the closing total line,
                        // which uses the same 24/6 layout.
                        messages[0].Add(string.Empty);
                        messages[0].Add(string.Format("{0,-24}{1,6}", "Ukupno kupona", totalCoupons));

                        // The coupon dialog is shown before the coupon page is printed.
                        Coupon.Show(this, totalCoupons, draft.CouponsDisplayItems);
                        PrintReports(messages);
                    }

                    // The fiscal writer runs for every paid draft with a positive payment total,
                    // whether or not coupons were earned.
                    fiscalWriterManager.Execute();

                    // The slip lines come from the draft and go through the same PrintReports path
                    // as the coupon page.
                    ProfitAppSlipManager psm = new ProfitAppSlipManager(draft);
                    IList<StringCollection> messagesSlip = psm.GenerateSlip();

                    PrintReports(messagesSlip);
                }

            }

            // shutdownAfterPayment is set only by the scale checks, after a timeout retry is
            // declined. The form closes whether or not the operator agrees to end the session
            // first.
            if (shutdownAfterPayment)
            {
                if (Permit.Show(this, Strings.List[408], Strings.List[407], textInputStart.Location))
                {
                    EndSession();
                }
                Close();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        private void OnDraftReset()
        {
            // The first message is shown before the reboot attempt. The second appears only if
            // Agents.Windows.Reboot returns false.
            Message.Show((IWin32Window)this,
                Strings.List[2], Strings.List[211],
                Strings.List[212]);

            if (!Agents.Windows.Reboot())
            {
                Message.Show((IWin32Window)this,
                    Strings.List[2], Strings.List[213],
                    null);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool OnFiscal()
        {
            // errors ends as null only when every step succeeds, and that alone decides the return
            // value.
            Errors errors;
            // The wait dialog opened here is closed after the try/catch, so it closes on both the
            // normal path and the exception path.
            Wait wait = Wait.Show(Strings.List[21]);
            // The loop and wait event handlers are attached only when the device reports that it
            // raises those events.
            if (fiscal.RaiseLoop)
            {
                fiscal.LoopEvent += new
                    CancelEventHandler(Fiscal_LoopEvent);
            }
            if (fiscal.RaiseWait)
            {
                fiscal.WaitChanged += new
                    CancelEventHandler(Fiscal_WaitChanged);
            }
            try
            {
                errors = fiscal.Status();
                // A null status or error 30 both count as fit to continue. Any other status error
                // skips every later step and is reported as it is.
                if (errors == null ||
                    errors.Ptr == 30)
                {
                    // The result of this first SkipStart call is ignored. Only the second call, at
                    // the end, decides success.
                    SkipStart();

                    // Loads the device tariffs into the tariffs field, which OnRecord later reads
                    // through tariffs.Used.
                    errors = fiscal.Tariffs(tariffs);
                    if (errors == null)
                    {
                        // Unless setup "fp.fiscoff" is 1, a device that is not fiscalized gives
                        // error 26 without running Detect. For example, fiscoff 0 with a
                        // fiscalized device runs Detect, and fiscoff 1 always runs Detect.
                        errors = Setup.Get("fp.fiscoff", 0) != 1
                            && !fiscal.Fiscalized ?
                            new Errors(26) : Detect();
                        if (errors == null)
                        {
                            // A false result from the final SkipStart becomes error 24.
                            errors = SkipStart() ? null : new Errors(24);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception is logged as fatal under a fixed label and reported as error 25,
                // so start-up fails with a message instead of throwing.
                Logger.Log.Fatal(
                    "Albeno.Pos.UI.Forms.Master.OnStartFiscal()",
                    exception);

                errors = new Errors(25);
            }
            wait.Close();

            if (errors != null)
            {
                // Shows one message whose detail is the text of whichever error stopped the
                // sequence.
                Message.Show((IWin32Window)this,
                    Strings.List[0], Strings.List[18],
                    errors.Message);
            }

            return errors == null;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="record"></param>
        /// <param name="receiptItem"></param>
        /// <param name="weight"></param>
        /// <returns></returns>
        private bool CheckoutScaleWeight(ReceiptRecord record, ReceiptItem receiptItem, decimal weight)
        {
            // Only records with both bits 2 and 4 set (mask 6) are weighed. Flags 7 or 6 are
            // weighed, flags 2 or 4 are not. Any other record returns true and leaves the item
            // unchanged.
            if ((record.Flags & 6L) == 6L)
            {
                // The unit sent to the scale carries the price as a float. Its text is the screen
                // name with Environment.NewLine removed and trailing whitespace trimmed, so
                // "Apples\r\nkg " becomes "Appleskg" on Windows.
                Albeno.Ixnenor.Cs300.Core.Unit checkoutScaleUnit = new Albeno.Ixnenor.Cs300.Core.Unit();
                checkoutScaleUnit.Price = (float)record.Price;
                checkoutScaleUnit.Text = receiptItem.Fiscal.NameItemScreenDisplay.Replace(Environment.NewLine, string.Empty).TrimEnd();
                try
                {
                    // The unit data is sent before the measurement is requested.
                    checkoutScale.SetUnitData(checkoutScaleUnit);
                    ScaleData checkoutScaleData = checkoutScale.GetScaleData();
                    // A successful reading clears any shutdown request left by an earlier timeout.
                    shutdownAfterPayment = false;

                    // Here the scale weight always replaces the accepted count, with no tolerance
                    // check. The entered weight is kept in CountNotAccepted, and IsCheckoutCount
                    // marks the item as weighed.
                    receiptItem.CountNotAccepted = weight;
                    receiptItem.CountAccepted = (decimal)checkoutScaleData.Weight;
                    receiptItem.IsCheckoutCount = true;
                    return true;
                }
                catch (ZeroMeasurement ex)
                {
                    // Accepting the prompt retries by calling this method again with the same
                    // arguments. Declining returns false, so the caller does not add the item. The
                    // same pattern repeats for each scale exception below.
                    if (Permit.Show(this, Strings.List[401] + Strings.List[402], Strings.List[406]))
                    {
                        return CheckoutScaleWeight(record, receiptItem, weight);
                    }
                    return false;
                }
                catch (MeasurementMissing ex)
                {
                    if (Permit.Show(this, Strings.List[401] + Strings.List[402], Strings.List[406]))
                    {
                        return CheckoutScaleWeight(record, receiptItem, weight);
                    }
                    return false;
                }
                catch (MeasurementNotFinished ex)
                {
                    if (Permit.Show(this, Strings.List[401] + Strings.List[403], Strings.List[406]))
                    {
                        return CheckoutScaleWeight(record, receiptItem, weight);
                    }
                    return false;
                }
                catch (MeasurementError ex)
                {
                    if (Permit.Show(this, Strings.List[401] + Strings.List[404], Strings.List[406]))
                    {
                        return CheckoutScaleWeight(record, receiptItem, weight);
                    }
                    return false;
                }
                catch (InvalidUnitException ex)
                {
                    // Only this case uses a different second prompt string (index 74) from the
                    // other measurement errors.
                    if (Permit.Show(this, Strings.List[401] + Strings.List[404], Strings.List[74]))
                    {
                        return CheckoutScaleWeight(record, receiptItem, weight);
                    }
                    return false;
                }
                catch (Albeno.Ixnenor.Cs300.Core.TimeoutException ex)
                {
                    // On a timeout, when the point allows selling without the scale, one prompt's
                    // answer is returned as it is. A true answer lets the item through with its
                    // counts untouched.
                    if (host.User.Point.CheckoutScaleCheckAllowWithout)
                    {
                        bool result = Permit.Show(this, Strings.List[401] + Strings.List[409], Strings.List[411]);
                        return result;
                    }
                    else
                    {
                        if (Permit.Show(this, Strings.List[401] + Strings.List[409], Strings.List[406]))
                        {
                            return CheckoutScaleWeight(record, receiptItem, weight);
                        }
                        else
                        {
                            // When the point requires the scale and the operator declines the
                            // retry, OnDraft later offers to end the session and closes the form.
                            shutdownAfterPayment = true;
                            return false;
                        }
                    }
                }
                catch (ScaleException ex)
                {
                    if (Permit.Show(this, Strings.List[401] + Strings.List[405], Strings.List[406]))
                    {
                        return CheckoutScaleWeight(record, receiptItem, weight);
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    // Any other exception is rejected without a prompt or a log.
                    return false;
                }

            }
            // Records outside the mask-6 check always pass.
            return true;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="record"></param>
        /// <param name="receiptItem"></param>
        /// <param name="weight"></param>
        /// <returns></returns>
        private bool CheckCheckoutScale(ReceiptRecord record, ReceiptItem receiptItem, decimal weight)
        {
            // Unit
            Albeno.Ixnenor.Cs300.Core.Unit checkoutScaleUnit = new Albeno.Ixnenor.Cs300.Core.Unit();
            // The unit is built exactly as in CheckoutScaleWeight. This method does not test the
            // flags itself, since ShouldCheckOnCheckoutScale makes that choice.
            checkoutScaleUnit.Price = (float)record.Price;
            checkoutScaleUnit.Text = receiptItem.Fiscal.NameItemScreenDisplay.Replace(Environment.NewLine, string.Empty).TrimEnd();

            try
            {
                checkoutScale.SetUnitData(checkoutScaleUnit);
                ScaleData checkoutScaleData = checkoutScale.GetScaleData();
                // A good reading clears shutdownAfterPayment, as in CheckoutScaleWeight.
                shutdownAfterPayment = false;

                // The entered weight is accepted by default and changes only when the reading
                // falls outside tolerance.
                receiptItem.CountAccepted = weight;
                // Tolerance is a percentage of the entered weight. With tolerance 5 and entered
                // 1.000, a reading of 1.030 (3%) keeps 1.000, while 1.100 (10%) opens the
                // difference dialog.
                if (!IsWithinTolerance(weight, (decimal)checkoutScaleData.Weight, record.CheckoutScaleTolerance))
                {
                    // The dialog shows the entered weight, the measured weight and their signed
                    // difference (entered minus measured, e.g. -0.100), plus the "Prihvati?" text
                    // and the host.
                    if (PermitCheckoutScaleDifference.Show(this,
                        weight,
                        (decimal)checkoutScaleData.Weight,
                        CalculateWeightDifference(receiptItem.CountAccepted, (decimal)checkoutScaleData.Weight), "Prihvati?", host))
                    {
                        // Accepting swaps in the scale weight and keeps the entered value in
                        // CountNotAccepted.
                        receiptItem.CountNotAccepted = weight;
                        receiptItem.CountAccepted = (decimal)checkoutScaleData.Weight;
                        receiptItem.IsCheckoutCount = true;
                    }
                    else
                    {
                        // Declining keeps the entered weight as accepted and records the rejected
                        // scale reading in CountNotAccepted. Both choices return true.
                        receiptItem.CountNotAccepted = (decimal)checkoutScaleData.Weight;
                    }
                    return true;
                }

                return true;
            }
            catch (ZeroMeasurement ex)
            {
                // The exception handling below matches CheckoutScaleWeight case by case, but each
                // retry calls this method, so the tolerance check runs again on a new reading.
                if (Permit.Show(this, Strings.List[401] + Strings.List[402], Strings.List[406]))
                {
                    return CheckCheckoutScale(record, receiptItem, weight);
                }
                return false;
            }
            catch (MeasurementMissing ex)
            {
                if (Permit.Show(this, Strings.List[401] + Strings.List[402], Strings.List[406]))
                {
                    return CheckCheckoutScale(record, receiptItem, weight);
                }
                return false;
            }

            catch (MeasurementNotFinished ex)
            {
                if (Permit.Show(this, Strings.List[401] + Strings.List[403], Strings.List[406]))
                {
                    return CheckCheckoutScale(record, receiptItem, weight);
                }
                return false;
            }
            catch (MeasurementError ex)
            {
                if (Permit.Show(this, Strings.List[401] + Strings.List[404], Strings.List[406]))
                {
                    return CheckCheckoutScale(record, receiptItem, weight);
                }
                return false;
            }
            catch (InvalidUnitException ex)
            {
                if (Permit.Show(this, Strings.List[401] + Strings.List[404], Strings.List[74]))
                {
                    return CheckCheckoutScale(record, receiptItem, weight);
                }
                return false;
            }
            catch (Albeno.Ixnenor.Cs300.Core.TimeoutException ex)
            {
                // CheckoutScaleCheckAllowWithout
                if (host.User.Point.CheckoutScaleCheckAllowWithout)
                {
                    bool result = Permit.Show(this, Strings.List[401] + Strings.List[409], Strings.List[411]);
                    return result;
                }
                else
                {
                    if (Permit.Show(this, Strings.List[401] + Strings.List[409], Strings.List[406]))
                    {
                        return CheckCheckoutScale(record, receiptItem, weight);
                    }
                    else
                    {
                        shutdownAfterPayment = true;
                        return false;
                    }
                }
            }
            catch (ScaleException ex)
            {
                if (Permit.Show(this, Strings.List[401] + Strings.List[405], Strings.List[406]))
                {
                    return CheckCheckoutScale(record, receiptItem, weight);
                }
                return false;
            }
            catch (Exception ex)
            {
                // Unexpected exceptions reject the item with no message.
                return false;
            }
        }
        /// <summary>
        /// Signed difference in weight units: 1.000 entered and 1.100 measured give -0.100. Only
        /// the dialog uses it, not the tolerance test.
        /// </summary>
        private decimal CalculateWeightDifference(decimal originalWeight, decimal measuredWeight)
        {
            return originalWeight - measuredWeight;
        }
        /// <summary>
        /// Percentage change of the measured weight against the original: 2.0 to 2.5 gives 25, and
        /// 2.0 to 1.5 gives -25.
        /// </summary>
        private decimal CalculateDifference(decimal originalWeight, decimal measuredWeight)
        {
            // A zero original weight gives 100 whatever was measured, including 0, which also
            // avoids division by zero.
            if (originalWeight == 0)
                return 100m;

            return (100m * measuredWeight / originalWeight - 100m);
        }
        /// <summary>
        /// The comparison is inclusive: a 5% difference passes a tolerance of 5. With a zero
        /// original weight the difference is 100, so it passes only when the tolerance is at least
        /// 100.
        /// </summary>
        private bool IsWithinTolerance(decimal originalWeight, decimal measuredWeight, decimal tolerance)
        {
            return Math.Abs(CalculateDifference(originalWeight, measuredWeight)) <= tolerance;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private bool ShouldCheckOnCheckoutScale(ReceiptRecord record)
        {
            // Three conditions must all hold: the point-level switch, the mask-6 flag bits on the
            // record, and the record's own CheckoutScaleCheck.
            if (!host.User.Point.CheckoutScaleCheck)
                return false;

            return ((record.Flags & 6L) == 6L && record.CheckoutScaleCheck);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="record"></param>
        /// <param name="receiptItem"></param>
        /// <param name="count"></param>
        /// <param name="canAccumulate"></param>
        private void OnRecord(ReceiptRecord record, ReceiptItem receiptItem,
            decimal count, bool canAccumulate)
        {
            // ptr holds the message index for the failure text. It starts at 80 and each failed
            // check overwrites it. Every successful add returns early, so reaching the final
            // message means a check failed or an exception was swallowed, and the current ptr is
            // shown.
            int ptr = 80;
            try
            {
                // The price must be positive and pass the device check with code 10. Otherwise the
                // message uses index 76.
                if (record.Price > 0 && Fiscals.CountFiscalsCheck(fiscal,
                    record.Price, 10))
                {
                    // The tariff is a 1-based index into tariffs.Used, so tariff 3 reads Used[2].
                    // Tariff 0 or an unused tariff gives index 77.
                    if (record.Fiscal.Tariff > 0 && (tariffs.Used[record.Fiscal.Tariff - 1]))
                    {
                        // When the point's Tariffs flag is set, the device tariff check is
                        // skipped. Otherwise the OnRecordTariffs code is stored in ptr, and only
                        // 80 continues. Any other code is what the final message shows.
                        if (host.User.Point.Tariffs || (ptr = OnRecordTariffs(receiptItem)) == 80)
                        {
                            // A count of 0 means the item's own count times promptMaster.Count,
                            // rounded to three decimals with midpoints away from zero. For
                            // example, 1.2345 × 1 gives 1.235. A non-zero count replaces the item
                            // count directly.
                            receiptItem.Count = count == 0 ? decimal.Round(receiptItem.Count * promptMaster.Count, 3, MidpointRounding.AwayFromZero) : count;
                            // The count must be positive and its Fiscals.Count text shorter than
                            // six characters, or index 81 is shown.
                            if (receiptItem.Count > 0 && Fiscals.Count(receiptItem.Count).Length < 6)
                            {
                                // The line total (price × count) must pass the device check with
                                // code 11, or index 121 is shown.
                                if (Fiscals.CountFiscalsCheck(fiscal,
                                     record.Price * receiptItem.Count, 11))
                                {
                                    // From here on, a pointer out of range or an exception reports
                                    // index 78.
                                    ptr = 78;
                                    // Negative fiscal pointers are flipped to positive in place on
                                    // both the record and the item, so the caller's objects are
                                    // changed even if the add later fails.
                                    if (record.Fiscal.Ptr < 0)
                                    {
                                        record.Fiscal.Ptr = -record.Fiscal.Ptr;
                                    }
                                    if (receiptItem.Fiscal.Ptr < 0)
                                    {
                                        receiptItem.Fiscal.Ptr = -receiptItem.Fiscal.Ptr;
                                    }
                                    // The pointer must lie strictly between 0 and the device
                                    // capacity. With capacity 1000, the range is 1 to 999.
                                    if (record.Fiscal.Ptr > 0 &&
                                        record.Fiscal.Ptr < fiscal.Capacity)
                                    {
                                        Errors errors;

                                        #region Default

                                        // Without Kpos2 the default path always returns here,
                                        // after either a rejected quantity or an add attempt.
                                        if (host.Kpos2 == null)
                                        {
                                            // A rejected quantity resets the digit entry and
                                            // returns with no error message.
                                            if (!quantityControler.Controler(record.DaLiKomadni, receiptItem.Fiscal.Name, receiptItem.Count))
                                            {
                                                digitsMaster.OnReset();
                                                Refresh();
                                                return;
                                            }

                                            // Accumulation needs the caller's consent, the sector
                                            // setting and a whole-number count. A count of 3
                                            // accumulates, while 2.5 is added as a separate line.
                                            if (canAccumulate && host.User.Point.Sector.AccumulateItems &&
                                                (receiptItem.Count - (int)receiptItem.Count) == 0)
                                            {
                                                errors = receiptsMaster.AddAccumulated(record,
                                                    receiptItem, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                            }
                                            else
                                            {
                                                errors = receiptsMaster.Add(record,
                                                    receiptItem, host.User.Point.StaticItems.GetInteger
                                                           (StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                            }
                                            // In SCO mode an add error is not shown here, and the
                                            // method still returns without the generic message.
                                            if (!Albeno.Pos.SCO.Configuration.JE_SCO)
                                            {
                                                if (errors != null)
                                                {
                                                    // The alert is half the primary screen width and 200
                                                    // pixels high.
                                                    MessageAlert.Show(
                                                        this,
                                                        errors.Message,
                                                        Colors.Black,
                                                        Colors.GrayLight,
                                                        Colors.GrayLight,
                                                        Colors.Red,
                                                        Fonts.Bold14,
                                                        new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.5f), 200),
                                                        System.Drawing.ContentAlignment.MiddleCenter,
                                                        true);
                                                }
                                            }
                                            Refresh();

                                            return;
                                        }

                                        #endregion

                                        #region Kpos2

                                        // For Kpos2, a DiscountBlockType of 0 becomes -1 and any
                                        // other value becomes -2. This changes the record before
                                        // any add.
                                        record.DiscountBlockType = (record.DiscountBlockType ==
                                           0 ? -1 : -2);

                                        if (receiptsMaster.Receipt.Kpos2 != null &&
                                            receiptsMaster.Receipt.Kpos2.Stick != null &&
                                            receiptsMaster.Receipt.Kpos2.Stick.Model2)
                                        {
                                            // Finds a matching receipt record by pointer,
                                            // price-change flag and fiscal price, to check for a
                                            // Kpos2-locked count.
                                            ReceiptRecord existing =
                                                receiptsMaster.GetRecord(record.Ptr,
                                                    record.CanChangePrice, record.Fiscal.Price);
                                            if (existing != null &&
                                                existing.CountKpos2Locked)
                                            {
                                                // For a locked record, the new count plus the Kpos2
                                                // count so far must not exceed the record count.
                                                // With existing 5 and Kpos2 3, adding 2 passes and
                                                // adding 3 gives index 368.
                                                if ((receiptItem.Count +
                                                    existing.CountKpos2) <= existing.Count)
                                                {
                                                    receiptsMaster.AddKpos2Locked(record,
                                                        receiptItem);
                                                    Refresh();
                                                    return;
                                                }

                                                ptr = 368;
                                            }
                                            else if (!receiptsMaster.Receipt.Kpos2.Stick.Partner)
                                            {
                                                errors = receiptsMaster.Add(record,
                                                    receiptItem, host.User.Point.StaticItems.GetInteger
                                                           (StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                                if (!Albeno.Pos.SCO.Configuration.JE_SCO)
                                                {
                                                    if (errors != null)
                                                    {
                                                        MessageAlert.Show(
                                                            this,
                                                            errors.Message,
                                                            Colors.Black,
                                                            Colors.GrayLight,
                                                            Colors.GrayLight,
                                                            Colors.Red,
                                                            Fonts.Bold14,
                                                            new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.5f), 200),
                                                            System.Drawing.ContentAlignment.MiddleCenter,
                                                            true);
                                                    }
                                                }

                                                Refresh();
                                                return;
                                            }
                                            else
                                            {
                                                ptr = 372;
                                            }
                                        }
                                        else
                                        {
                                            // With no Model2 stick the record is added as on the
                                            // default path.
                                            errors = receiptsMaster.Add(record,
                                                receiptItem, host.User.Point.StaticItems.GetInteger
                                                       (StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
                                            if (!Albeno.Pos.SCO.Configuration.JE_SCO)
                                            {
                                                if (errors != null)
                                                {
                                                    MessageAlert.Show(
                                                        this,
                                                        errors.Message,
                                                        Colors.Black,
                                                        Colors.GrayLight,
                                                        Colors.GrayLight,
                                                        Colors.Red,
                                                        Fonts.Bold14,
                                                        new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.5f), 200),
                                                        System.Drawing.ContentAlignment.MiddleCenter,
                                                        true);
                                                }
                                            }
                                            Refresh();
                                            return;
                                        }

                                        #endregion
                                    }
                                }
                                else
                                {
                                    ptr = 121;
                                }
                            }
                            else
                            {
                                ptr = 81;
                            }
                        }
                    }
                    else
                    {
                        ptr = 77;
                    }
                }
                else
                {
                    ptr = 76;
                }
            }
            catch { }

            // One shared error message, whose detail text is chosen by ptr.
            Message.Show((IWin32Window)this,
                Strings.List[0], Strings.List[74],
                Strings.List[ptr]);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="receiptItem"></param>
        /// <returns></returns>
        private int OnRecordTariffs(ReceiptItem receiptItem)
        {
            // The trade item is read from the device by the item's fiscal pointer.
            // Non-programmable fields are then applied from the item whether or not the read
            // failed.
            TradeItem tradeItem = new TradeItem();

            Errors errors = fiscal.GetTradeItem(tradeItem,
                receiptItem.Fiscal.Ptr);
            tradeItem = fiscal.SetTradeItemNonProgrammableItems(tradeItem, receiptItem.Fiscal);

            // On a good read, a tariff that differs from the item's gives 22.
            if (errors == null)
            {
                if (tradeItem.Tariff != receiptItem.Fiscal.Tariff)
                {
                    return 22;
                }
            }
            else
                if (errors.Ptr != 23)
                {
                    return errors.Ptr;
                }

            // 80 is the success code, matching the value OnRecord tests for.
            return 80;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool OnStart()
        {
            // The cash panel takes its paid header from the fiscal device.
            cashMaster.PaidHeader = fiscal.PaidHeader;

            // Non-touch setups hide the master holder, start holder and start digit panels.
            if (!Touch)
            {
                holderMaster.Visible = holderStart.Visible = digitsStart.Visible
                    = false;
            }

            // The WPos/SPos button shows for WPos as configured. For SPos it is shown with Ptr set
            // to 396. With neither host it is hidden.
            if (host.Wpos != null)
            {
                buttonsController.GetButton(AdditionalButtonType.WPosSPos).Visible =
                    true;
            }
            else if (host.Spos != null)
            {
                buttonsController.GetButton(AdditionalButtonType.WPosSPos).Ptr = 396;
                buttonsController.GetButton(AdditionalButtonType.WPosSPos).Visible = true;
            }
            else
            {
                buttonsController.GetButton(AdditionalButtonType.WPosSPos).Visible =
                    false;
            }

            // The local button stays enabled only while setup "pos.temporaryLocal" is 0, which is
            // also the default when the key is unset.
            buttonLocal.Enabled = Setup.Get("pos.temporaryLocal", 0) == 0;
            // The duplicate button is shown and enabled only for devices that support duplicates.
            // It is not hidden here otherwise.
            if (fiscal.FlagDuplicate)
            {
                buttonsController.GetButton(AdditionalButtonType.Duplicate).Visible =
                    buttonsController.GetButton(AdditionalButtonType.Duplicate).Enabled =
                    true;
            }
            if (host.Kpos2 != null)
            {
                OnStartKpos();
            }

            if (host.Server != null)
            {
                host.Server.Adapters(AdapterCollection.Get());
            }

            // Stores this form in the buffer field.
            buffer = this;

            // Provjera licence za POS
            Albeno.Licensing.Provider.Licenser licenser = new Albeno.Licensing.Provider.Licenser();
            // The licence check runs after the UI setup above, so a failed check returns false
            // with the buttons already configured.
            int result = licenser.Check(posConfiguration.LicenseServer, Albeno.Licensing.Provider.Licenser.Product.POS);
            // Only a positive result passes. Zero or a negative code is shown after a colon in the
            // message, for example ":-2".
            if (result > 0)
            {
                return true;
            }
            else
            {
                Message.Show(
                        this,
                        Strings.List[2],
                        Strings.List[206],
                        Strings.List[207] + ":" + result.ToString(CultureInfo.InvariantCulture));
                return false;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void OnStartKpos()
        {
            // The Kpos card button is shown and enabled, and discount and cash are hidden.
            buttonsController.GetButton(AdditionalButtonType.KposCard).Visible =
                buttonsController.GetButton(AdditionalButtonType.KposCard).Enabled =
                true;

            buttonDiscount.Enabled = false;
            buttonDiscount.Visible = false;
            buttonCash.Visible = false;

            buttonsController.GetButton(AdditionalButtonType.Document).Visible =
                buttonsController.GetButton(AdditionalButtonType.Document).Enabled
                = false;
            // Document, Invoice and Partner are hidden, disabled and moved to x = -1000, off the
            // visible form.
            buttonsController.GetButton(AdditionalButtonType.Document).Location =
                new Point(-1000, 120);
            buttonsController.GetButton(AdditionalButtonType.Invoice).Visible =
                buttonsController.GetButton(AdditionalButtonType.Invoice).Enabled =
                false;
            buttonsController.GetButton(AdditionalButtonType.Invoice).Location =
                new Point(-1000, 120);
            buttonsController.GetButton(AdditionalButtonType.Partner).Visible =
                buttonsController.GetButton(AdditionalButtonType.Partner).Enabled =
                false;
            buttonsController.GetButton(AdditionalButtonType.Partner).Location =
                new Point(-1000, 120);

            
            // Import and status are made visible. Their Enabled state is not set here.
            buttonsController.GetButton(AdditionalButtonType.KposImport).Visible =
                true;
            buttonsController.GetButton(AdditionalButtonType.KposStatus).Visible =
                true;
            
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="draft"></param>
        /// <returns></returns>
        private string PromoL1(Draft draft)
        {
            // Any exception here, for example from the promo settings, gives an empty string, as
            // does a draft that does not qualify.
            try
            {
                // The draft qualifies only when its item total reaches the sector's Start
                // threshold.
                if (draft.Items.Total >= host.User.Point.Sector.PromoL1.Start)
                {
                    // Gratis drafts qualify only when the promo allows gratis.
                    if (!draft.Gratis || host.User.Point.Sector.PromoL1.Gratis)
                    {
                        // The count is the number of whole Step amounts in the total, truncated by
                        // the int cast. For example, a total of 250 with a step of 100 gives 2.
                        int count = (int)(draft.Items.Total /
                            host.User.Point.Sector.PromoL1.Step);

                        // The receipt number is padded to at least six digits, and only the last
                        // six of a longer number are kept, so 1234567 gives "234567".
                        string buffer = host.User.Point.Receipt.ToString("000000");
                        if (buffer.Length > 6)
                        {
                            buffer = buffer.Substring(buffer.Length - 6, 6);
                        }

                        // Three-digit count, sector and POS number, then the six-digit receipt.
                        // Count 2, sector 5, POS 12 and receipt 345 give "002005012000345". A
                        // value over 999 widens its part.
                        buffer = count.ToString("000") +
                            host.User.Point.Sector.Id.ToString("000") +
                            host.PosNumber.ToString("000") + buffer;

                        // A single check digit from PromoLuhner is appended, giving 16 digits in
                        // the usual case.
                        buffer += PromoLuhner(buffer).ToString();

                        string promoL1 = Strings.List[317] + buffer;

                        return promoL1;
                    }
                }
            }
            catch { }

            return string.Empty;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        private int PromoLuhner(string buffer)
        {
            // Tries each candidate digit 0 to 9 and returns the first one for which the whole
            // string passes the Luhn test.
            for (int ptr = 0; ptr < 10; ptr++)
            {
                string aux = buffer + ptr.ToString();

                char[] aux_chars = aux.ToCharArray();
                int sum = 0, digitValue = 0;
                bool doubled = false;

                // The string is walked from the right. The candidate itself is not doubled, and
                // every second digit after it is. A doubled digit's two digits are summed, so 7
                // becomes 14 and adds 1 + 4 = 5.
                for (int index = aux_chars.Length; index > 0; index--)
                {
                    // Subtracting 0x30 turns a character '0'–'9' into its value 0–9.
                    digitValue = (aux_chars[index - 1] - 0x30) * (doubled ? 2 : 1);
                    sum += (digitValue / 10) + (digitValue % 10);

                    doubled = !doubled;
                }

                // For "12", candidate 5 gives 5 + (2×2) + 1 = 10, so 5 is returned.
                if (sum % 10 == 0)
                {
                    return ptr;
                }
            }

            // 0 is returned only when no candidate makes the sum a multiple of 10.
            return 0;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="payment"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        private bool AddReceiptPayment(Payment payment, decimal amount)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Adding payment {0}, amount {1} to the fiscal receipt.", payment, amount);
            }
            Errors errors;
            do
            {
                // Registration is retried while Loop returns true, meaning the operator kept
                // retrying and the device then reported no error.
                errors = fiscal.RegisterPayment(payment, amount);
                if (errors == null)
                {
                    return true;
                }
                else
                {
                    // Error 333 fails at once without prompting the operator.
                    if (errors.Ptr == 333)
                        return false;
                }
            }

            while (Loop(errors.Ptr));

            return false;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="record"></param>
        /// <param name="count"></param>
        /// <param name="price"></param>
        /// <param name="off"></param>
        /// <returns></returns>
        private bool AddReceiptItem(TradeItem record, decimal count,
            decimal price, decimal off)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Adding fiscal receipt item (Ptr = {0}, Name = {1}, Count = {2}).", record.Ptr, record.Name, count);
            }

            Errors errors;

            // Set when the snapshot of the current pass succeeds, and cleared at the start of each
            // pass.
            bool startState = false;
            // Each pass makes fresh state snapshots, so a comparison never uses a snapshot from an
            // earlier attempt.
            do
            {
                FiscalTransactionState startedState = new FiscalTransactionState();
                FiscalTransactionState receiptState = new FiscalTransactionState();
                Errors castErrors;

                // When the device reports its state on records, the record count and amount are
                // captured before registering.
                if (fiscal.StatusOnRecord)
                {
                    startState = false;
                    castErrors = fiscal.GetFiscalTransactionState(startedState);

                    if (castErrors == null)
                    {
                        startState = true;
                    }
                }

                // The quantity overload is used when the point prints default quantities, the
                // count differs from 1, or the item always shows its quantity. Count 1 with
                // neither flag uses the overload without a count.
                if (host.User.Point.PrintDefaultQuantity || count != 1 || record.DisplayQuantityAlways)
                {
                    errors = fiscal.RegisterReceiptItem(record, count, price, off);
                }
                else
                {
                    errors = fiscal.RegisterReceiptItem(record, price, off);
                }

                if (errors == null)
                {
                    return true;
                }
                else
                {
                    // If the state changed between the snapshots (record count or amount) despite
                    // the error, the item is treated as registered and true is returned, which
                    // keeps a retry from registering it twice.
                    if (fiscal.StatusOnRecord)
                    {
                        if (startState)
                        {
                            castErrors = fiscal.GetFiscalTransactionState(receiptState);

                            if (castErrors == null)
                            {
                                if (startedState.Records != receiptState.Records || startedState.Amount != receiptState.Amount)
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    // Error 333 returns false without offering a retry. Other errors go to Loop,
                    // which decides whether to try again.
                    if (errors.Ptr == 333)
                        return false;

                }

            }

            while (Loop(errors.Ptr));

            return false;
        }

    }
}
