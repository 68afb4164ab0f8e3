/*
 * Builds the newline-framed JSON replies a self-checkout client receives for preparePayment
 * failures, unpreparePayment (success and failure), addTender (success and failure) and
 * transactionFinished, and resets the related state. Everything runs on Master fields, and each
 * change is copied into transactionCollectionSCO through its setters so the collection matches the
 * form. The addTender builders add each tender to amountPayedSoFar, extend the tender entry list
 * and update the cash entry in PaymentTypeAmount. JSON_transactionFinished then checks that cash
 * entry against the item total. The two reset methods clear item-detail or item and amount state
 * for one named request and ignore every other name.
 */
using System; 
using System.Windows.Forms;
using System.Drawing;
using System.Net.Sockets;
using Albeno.Pos;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Fiscal.Common;
using Albeno.Commons.Binary;
using Albeno.Pos.Configuration;
using Albeno.StartLife;
using Albeno.Displays.Ocd;
using Albeno.Devices.Printers.RawPrinterUtility;
using Albeno.Commons.Threading;
using Albeno.Pos.SCO;
using Newtonsoft.Json;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, Albeno.Pos.Discounts.IDiscountReporter, Albeno.Pos.Discounts.IDiscountPointItemsExtension, Albeno.Pos.Discounts.IGetCountDiscountPerformer, Albeno.Pos.Discounts.IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Creates JSON message with preparePayment error (for not using ActiveX SCO)
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        private string JSON_preparePaymentError(string jsonString)
        {//preparePayment (HEADER + 28 - Args + TAIL)   
            // Parses the request as a voidTransaction before any state changes. A malformed string
            // makes Json.NET throw here, so nothing below runs.
            JsonConvert.DeserializeObject<Albeno.Pos.SCO.voidTransaction>(jsonString);

            // Undoes the payment so far: tenders, the stored tender verdict and the paid amount
            // are cleared, and a later addTender starts again from zero. PaymentTypeAmount can be
            // null here, hence the guard; the addTender builders loop over it without one.
            if (PaymentTypeAmount != null)
            {
                PaymentTypeAmount.Clear();
            }
            returnValueAddTender = string.Empty;
            amountPayedSoFar = 0;
            transactionCollectionSCO.setPaymentTypeSCO(null);
            // This pushes the zeroed paid amount into the collection's item amount. The item
            // amount is set again from amountAddItems after the loyalty and coupon block, and that
            // later value is the one the collection keeps.
            transactionCollectionSCO.setamountAddItems(amountPayedSoFar);
            transactionCollectionSCO.setreturnValueAddTender(string.Empty);

            //----->//start Add Loyalty cards and coupon with Manager
            int countLenghtItems = 0;
            // The total built here is discarded. Each append block below resets countLenghtItems
            // to -1 and reuses it as the copy index, so this starting value never affects the
            // result.
            if (itemEntryAddItems != null)
            {
                countLenghtItems = countLenghtItems + itemEntryAddItems.Length;
            }
            if (textEntryAddItems != null)
            {
                countLenghtItems = countLenghtItems + textEntryAddItems.Length;
            }
            // Appends the loyalty text entry only when the loyalty message has text and
            // Array.IndexOf does not already find the entry in textEntryAddItems. Because of that
            // check, repeated preparePayment errors do not add it a second time.
            if (messageLoyalty != null && messageLoyalty.untranslatableText != null && messageLoyalty.untranslatableText.Length > 0 && (textEntryAddItems == null || Array.IndexOf(textEntryAddItems, this._TextEntryLoyalty) < 0))
            {
                countLenghtItems = countLenghtItems + 1;
                // The new array is one slot longer than the current one. A null array counts as
                // empty, so the result then has exactly one slot.
                TextEntry[] textEntryAddItemNew = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];
                // Worked trace: with two existing text entries the loop copies them to slots 0 and
                // 1 and leaves the index at 1. The increment after the loop moves it to 2, the
                // last slot. With a null array the index goes from -1 to 0.
                countLenghtItems = -1;
                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAddItemField in textEntryAddItems)
                    {
                        countLenghtItems = countLenghtItems + 1;
                        textEntryAddItemNew[countLenghtItems] = textEntryAddItemField;
                    }
                }
                countLenghtItems = countLenghtItems + 1;
                // If _TextEntryLoyalty is null, the seqNr assignment throws and the empty catch
                // swallows it. The null is then stored in the last slot.
                try
                {
                    // The sequence number comes from the array lengths before the swap below. For
                    // example, 3 item entries and 2 text entries give seqNr 6.
                    this._TextEntryLoyalty.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1; //propertie sequence number last item in seq (itemEntryAddItems + textEntryAddItems) + 1
                }
                catch { }
                textEntryAddItemNew[countLenghtItems] = this._TextEntryLoyalty;
                textEntryAddItems = textEntryAddItemNew;
            }
            // Same append for the coupon entry. It runs after the loyalty block, so it sees the
            // extended array: with 3 items and 2 text entries, loyalty gets seqNr 6 and coupon
            // gets seqNr 7.
            if (messageCoupon != null && messageCoupon.untranslatableText != null && messageCoupon.untranslatableText.Length > 0 && (textEntryAddItems == null || Array.IndexOf(textEntryAddItems, this._TextEntryCoupon) < 0))
            {
                countLenghtItems = countLenghtItems + 1;
                TextEntry[] textEntryAddItemNew = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];
                countLenghtItems = -1;
                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAddItemField in textEntryAddItems)
                    {
                        countLenghtItems = countLenghtItems + 1;
                        textEntryAddItemNew[countLenghtItems] = textEntryAddItemField;
                    }
                }
                countLenghtItems = countLenghtItems + 1;
                try
                {
                    this._TextEntryCoupon.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1; //propertie sequence number last item in seq (itemEntryAddItems + textEntryAddItems) + 1
                }
                catch { }
                textEntryAddItemNew[countLenghtItems] = this._TextEntryCoupon;
                textEntryAddItems = textEntryAddItemNew;
            }
            //<------//end Add Loyalty cards and coupon with Manager

            transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
            // Publishes the possibly extended text entries, together with the item state, so the
            // collection matches the fields used in the reply.
            transactionCollectionSCO.settextEntryAddItems(textEntryAddItems);
            transactionCollectionSCO.setamountAddItems(amountAddItems);
            transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);

            //Transaction object
            //RESPONCE- POS to FIC (addItem)
            Transaction dataTransactionResponseObject = new Transaction();
            dataTransactionResponseObject.cancelled = false;
            dataTransactionResponseObject.change = 0;
            // When an array is null, the empty-array fields are sent instead, so the JSON carries
            // an array rather than a null.
            dataTransactionResponseObject.itemEntries = (itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON);
            dataTransactionResponseObject.textEntries = (textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON);
            dataTransactionResponseObject.tenderEntries = emptyTenderEntryJSON;
            // amountAddItems is turned into hundredths, and the int cast below truncates toward
            // zero. For example, 12.34 becomes 1234 and 12.345 becomes 1234.
            decimal totalTransaction = amountAddItems * 100;
            // No tender is counted in this reply, so the remaining amount equals the full total.
            dataTransactionResponseObject.remainingAmount = (int)totalTransaction; //posle tendera ide total - uplacena suma novac
            dataTransactionResponseObject.totalWithTax = (int)totalTransaction;
            try
            {
                // The id is the POS number, a dash and the receipt of the current point, e.g.
                // PosNumber 5 and receipt 17 give "5-17". Any exception in this chain, such as a
                // null host, user or point, gives "0".
                dataTransactionResponseObject.transactionId = posConfiguration.PosNumber.ToString() + "-" + this.host.User.Point.Receipt;
            }
            catch
            {
                dataTransactionResponseObject.transactionId = "0";
            }
            //POS status object  
            POSStatus dataResponseObject = new POSStatus();
            dataResponseObject.addCouponAllowed = false;
            dataResponseObject.addEtopupAllowed = true;
            dataResponseObject.addItemAllowed = true;
            dataResponseObject.addVoucherAllowed = true;
            dataResponseObject.customerCardAllowed = true;
            dataResponseObject.finishedTransaction = null;
            dataResponseObject.openTransaction = dataTransactionResponseObject;
            // Payment can be prepared again only when at least one item entry exists. A null or
            // empty item array gives false.
            dataResponseObject.preparePaymentAllowed = ((this.itemEntryAddItems == null || this.itemEntryAddItems.Length <= 0) ? false : true);
            dataResponseObject.status = transactionCollectionSCO.PosStatusStatus; //Processing za add item preparePayment sve sto se ledi sa tim od strane FIC-a, a Canceled za unprepare, Initializing za cancelTransaction
            dataResponseObject.tenderDescriptors = null;
            dataResponseObject.unpreparePaymentAllowed = true;
            dataResponseObject.voidTransactionAllowed = true;
            //Data object
            ResponceaddItemData dataResponceObject = new ResponceaddItemData();
            dataResponceObject.POSStatus = dataResponseObject;
            // This builder always reports failure, whatever the item state.
            dataResponceObject.Result = "IFC_ERROR_OTHER"; //  IFC_ERROR_OTHER   , IFC_OK
            //ResponceAddItem Object
            ResponceAddItem responceAddItemObject = new ResponceAddItem();
            responceAddItemObject.Data = dataResponceObject;
            responceAddItemObject.Request = "preparePayment";
            string retStringPreparePayment = JsonConvert.SerializeObject(responceAddItemObject);
            // The frame is the JSON length in decimal, a newline, then the JSON, e.g. a
            // 120-character body is sent as "120\n{...}". string.Length counts UTF-16 characters,
            // not encoded bytes.
            string returnValue = retStringPreparePayment.Length + "\n" + retStringPreparePayment;
            return returnValue;

        }

        /// <summary>
        /// Creates JSON message with unpreparePayment ok and error messages (for not using ActiveX SCO)
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        private string JSON_unpreparePayment(string jsonString)
        {//preparePayment (HEADER + 28 - Args + TAIL)   
            // Parses the request as a voidTransaction, so a malformed string throws before the
            // voucher and item state change.
            JsonConvert.DeserializeObject<Albeno.Pos.SCO.voidTransaction>(jsonString);

            // Zeroing AmountVoucher matters for the next addTender, which takes it off the cash
            // amount and the total. After this, later tenders count in full.
            AmountVoucher = 0;
            isPreparePaymentSCO = false;
            //Izracunavanje itema bez bar koda
            AsyncMethodCallerViseArtikala mymethodViseArtikal = new AsyncMethodCallerViseArtikala(this.GetItemsSCO);
            // BeginInvoke runs GetItemsSCO on a pool thread, but EndInvoke blocks straight away,
            // so the call is effectively synchronous. The out arguments of BeginInvoke are not
            // filled. The outs of EndInvoke carry the recomputed items, amount and text entries,
            // and its return value becomes returnValueAddItems.
            IAsyncResult arv = mymethodViseArtikal.BeginInvoke(0, transactionCollectionSCO.BarCodeItemDetailsItemOnly, out itemEntryAddItems, out amountAddItems, out textEntryAddItems, null, null);
            returnValueAddItems = mymethodViseArtikal.EndInvoke(out itemEntryAddItems, out amountAddItems, out textEntryAddItems, arv);

            //----->//start Add Loyalty cards and coupon with Manager
            int countLenghtItems = 0;
            if (itemEntryAddItems != null)
            {
                countLenghtItems = countLenghtItems + itemEntryAddItems.Length;
            }
            if (textEntryAddItems != null)
            {
                countLenghtItems = countLenghtItems + textEntryAddItems.Length;
            }
            // Unlike the preparePayment error path, there is no presence check before appending.
            // The text array here was just rebuilt by GetItemsSCO.
            if (messageLoyalty != null && messageLoyalty.untranslatableText != null && messageLoyalty.untranslatableText.Length > 0)
            {
                countLenghtItems = countLenghtItems + 1;
                TextEntry[] textEntryAddItemNew = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];
                countLenghtItems = -1;
                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAddItemField in textEntryAddItems)
                    {
                        countLenghtItems = countLenghtItems + 1;
                        textEntryAddItemNew[countLenghtItems] = textEntryAddItemField;
                    }
                }
                countLenghtItems = countLenghtItems + 1;
                try
                {
                    this._TextEntryLoyalty.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1; //propertie sequence number last item in seq (itemEntryAddItems + textEntryAddItems) + 1
                }
                catch { }
                textEntryAddItemNew[countLenghtItems] = this._TextEntryLoyalty;
                textEntryAddItems = textEntryAddItemNew;
            }
            // The coupon entry is appended after the loyalty entry. Its seqNr counts the loyalty
            // slot just added, the same way as in the preparePayment error path.
            if (messageCoupon != null && messageCoupon.untranslatableText != null && messageCoupon.untranslatableText.Length > 0)
            {
                countLenghtItems = countLenghtItems + 1;
                TextEntry[] textEntryAddItemNew = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];
                countLenghtItems = -1;
                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAddItemField in textEntryAddItems)
                    {
                        countLenghtItems = countLenghtItems + 1;
                        textEntryAddItemNew[countLenghtItems] = textEntryAddItemField;
                    }
                }
                countLenghtItems = countLenghtItems + 1;
                try
                {
                    this._TextEntryCoupon.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1; //propertie sequence number last item in seq (itemEntryAddItems + textEntryAddItems) + 1
                }
                catch { }
                textEntryAddItemNew[countLenghtItems] = this._TextEntryCoupon;
                textEntryAddItems = textEntryAddItemNew;
            }
            //<------//end Add Loyalty cards and coupon with Manager

            transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
            transactionCollectionSCO.settextEntryAddItems(textEntryAddItems);
            transactionCollectionSCO.setamountAddItems(amountAddItems);
            transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);

            //Transaction object
            //RESPONCE- POS to FIC (addItem)
            Transaction dataTransactionResponseObject = new Transaction();
            dataTransactionResponseObject.cancelled = false;
            dataTransactionResponseObject.change = 0;
            dataTransactionResponseObject.itemEntries = (itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON);
            dataTransactionResponseObject.textEntries = (textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON);
            dataTransactionResponseObject.tenderEntries = emptyTenderEntryJSON;
            // The total is taken from the freshly recomputed amountAddItems and sent, in
            // hundredths, as both total and remaining amount.
            decimal totalTransaction = amountAddItems * 100;
            dataTransactionResponseObject.remainingAmount = (int)totalTransaction; //posle tendera ide total - uplacena suma novac
            dataTransactionResponseObject.totalWithTax = (int)totalTransaction;
            try
            {
                dataTransactionResponseObject.transactionId = posConfiguration.PosNumber.ToString() + "-" + this.host.User.Point.Receipt;
            }
            catch
            {
                dataTransactionResponseObject.transactionId = "0";
            }
            //POS status object  
            POSStatus dataResponseObject = new POSStatus();
            dataResponseObject.addCouponAllowed = false;
            dataResponseObject.addEtopupAllowed = true;
            dataResponseObject.addItemAllowed = true;
            dataResponseObject.addVoucherAllowed = true;
            dataResponseObject.customerCardAllowed = true;
            dataResponseObject.finishedTransaction = null;
            dataResponseObject.openTransaction = dataTransactionResponseObject;
            dataResponseObject.preparePaymentAllowed = ((this.itemEntryAddItems == null || this.itemEntryAddItems.Length <= 0) ? false : true);
            dataResponseObject.status = transactionCollectionSCO.PosStatusStatus; //Processing za add item preparePayment sve sto se ledi sa tim od strane FIC-a, a Canceled za unprepare, Initializing za cancelTransaction
            dataResponseObject.tenderDescriptors = null;
            dataResponseObject.unpreparePaymentAllowed = true;
            dataResponseObject.voidTransactionAllowed = true;
            //Data object
            ResponceaddItemData dataResponceObject = new ResponceaddItemData();
            dataResponceObject.POSStatus = dataResponseObject;
            // IFC_OK only when GetItemsSCO returned an empty string. Any text it returned turns
            // the reply into IFC_ERROR_OTHER.
            dataResponceObject.Result = (returnValueAddItems.Length == 0 ? "IFC_OK" : "IFC_ERROR_OTHER"); //  IFC_ERROR_OTHER   , IFC_OK
            //ResponceAddItem Object
            ResponceAddItem responceAddItemObject = new ResponceAddItem();
            responceAddItemObject.Data = dataResponceObject;
            responceAddItemObject.Request = "unpreparePayment";
            string retStringunPreparePayment = JsonConvert.SerializeObject(responceAddItemObject);
            string returnValue = retStringunPreparePayment.Length + "\n" + retStringunPreparePayment;
            return returnValue;


        }

        /// <summary>
        /// Creates JSON message with unpreparePayment error (for not using ActiveX SCO)
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        private string JSON_unpreparePaymentError(string jsonString)
        {//unpreparePayment  
            // Parses the request as a voidTransaction. Nothing is recomputed afterwards: the item
            // arrays, amount and GetItemsSCO result are taken as the fields hold them.
            JsonConvert.DeserializeObject<Albeno.Pos.SCO.voidTransaction>(jsonString);

            //----->//start Add Loyalty cards and coupon with Manager
            int countLenghtItems = 0;
            if (itemEntryAddItems != null)
            {
                countLenghtItems = countLenghtItems + itemEntryAddItems.Length;
            }
            if (textEntryAddItems != null)
            {
                countLenghtItems = countLenghtItems + textEntryAddItems.Length;
            }
            // Works on textEntryAddItems as it stands, with no GetItemsSCO call and no presence
            // check before appending the loyalty entry.
            if (messageLoyalty != null && messageLoyalty.untranslatableText != null && messageLoyalty.untranslatableText.Length > 0)
            {
                countLenghtItems = countLenghtItems + 1;
                TextEntry[] textEntryAddItemNew = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];
                countLenghtItems = -1;
                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAddItemField in textEntryAddItems)
                    {
                        countLenghtItems = countLenghtItems + 1;
                        textEntryAddItemNew[countLenghtItems] = textEntryAddItemField;
                    }
                }
                countLenghtItems = countLenghtItems + 1;
                try
                {
                    this._TextEntryLoyalty.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1; //propertie sequence number last item in seq (itemEntryAddItems + textEntryAddItems) + 1
                }
                catch { }
                textEntryAddItemNew[countLenghtItems] = this._TextEntryLoyalty;
                textEntryAddItems = textEntryAddItemNew;
            }
            // Coupon append, run after the loyalty one, so its seqNr includes the loyalty slot.
            if (messageCoupon != null && messageCoupon.untranslatableText != null && messageCoupon.untranslatableText.Length > 0)
            {
                countLenghtItems = countLenghtItems + 1;
                TextEntry[] textEntryAddItemNew = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];
                countLenghtItems = -1;
                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAddItemField in textEntryAddItems)
                    {
                        countLenghtItems = countLenghtItems + 1;
                        textEntryAddItemNew[countLenghtItems] = textEntryAddItemField;
                    }
                }
                countLenghtItems = countLenghtItems + 1;
                try
                {
                    this._TextEntryCoupon.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1; //propertie sequence number last item in seq (itemEntryAddItems + textEntryAddItems) + 1
                }
                catch { }
                textEntryAddItemNew[countLenghtItems] = this._TextEntryCoupon;
                textEntryAddItems = textEntryAddItemNew;
            }
            //<------//end Add Loyalty cards and coupon with Manager

            transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
            transactionCollectionSCO.settextEntryAddItems(textEntryAddItems);
            transactionCollectionSCO.setamountAddItems(amountAddItems);
            transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);

            //Transaction object
            //RESPONCE- POS to FIC (addItem)
            Transaction dataTransactionResponseObject = new Transaction();
            dataTransactionResponseObject.cancelled = false;
            dataTransactionResponseObject.change = 0;
            dataTransactionResponseObject.itemEntries = (itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON);
            dataTransactionResponseObject.textEntries = (textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON);
            dataTransactionResponseObject.tenderEntries = emptyTenderEntryJSON;
            decimal totalTransaction = amountAddItems * 100;
            dataTransactionResponseObject.remainingAmount = (int)totalTransaction; //posle tendera ide total - uplacena suma novac
            dataTransactionResponseObject.totalWithTax = (int)totalTransaction;
            try
            {
                dataTransactionResponseObject.transactionId = posConfiguration.PosNumber.ToString() + "-" + this.host.User.Point.Receipt;
            }
            catch
            {
                dataTransactionResponseObject.transactionId = "0";
            }
            //POS status object  
            POSStatus dataResponseObject = new POSStatus();
            dataResponseObject.addCouponAllowed = false;
            dataResponseObject.addEtopupAllowed = true;
            dataResponseObject.addItemAllowed = true;
            dataResponseObject.addVoucherAllowed = true;
            dataResponseObject.customerCardAllowed = true;
            dataResponseObject.finishedTransaction = null;
            dataResponseObject.openTransaction = dataTransactionResponseObject;
            dataResponseObject.preparePaymentAllowed = ((this.itemEntryAddItems == null || this.itemEntryAddItems.Length <= 0) ? false : true);
            dataResponseObject.status = transactionCollectionSCO.PosStatusStatus; //Processing za add item preparePayment sve sto se ledi sa tim od strane FIC-a, a Canceled za unprepare, Initializing za cancelTransaction
            dataResponseObject.tenderDescriptors = null;
            dataResponseObject.unpreparePaymentAllowed = true;
            dataResponseObject.voidTransactionAllowed = true;
            //Data object
            ResponceaddItemData dataResponceObject = new ResponceaddItemData();
            dataResponceObject.POSStatus = dataResponseObject;
            // Always a failure result, whatever the item and amount state.
            dataResponceObject.Result = "IFC_ERROR_OTHER"; //  IFC_ERROR_OTHER   , IFC_OK
            //ResponceAddItem Object
            ResponceAddItem responceAddItemObject = new ResponceAddItem();
            responceAddItemObject.Data = dataResponceObject;
            responceAddItemObject.Request = "unpreparePayment";
            string retStringunpreparePayment = JsonConvert.SerializeObject(responceAddItemObject);
            string returnValue = retStringunpreparePayment.Length + "\n" + retStringunpreparePayment;
            return returnValue;

        }

        /// <summary>
        /// Creates JSON message with addTender ok  (for not using ActiveX SCO)
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        private string JSON_addTender(string jsonString)
        {//addTender
            // Deserializes the tender. A missing Data or TenderInfo makes the amount read below
            // throw a NullReferenceException.
            addTender jsonObject = JsonConvert.DeserializeObject<addTender>(jsonString);

            // Running sum across calls in hundredths, the same scale as totalTransaction: tenders
            // of 1000 then 500 give 1500. Only the preparePayment error path and a successful
            // transactionFinished reset it in this file.
            amountPayedSoFar = amountPayedSoFar + (decimal)jsonObject.Data.TenderInfo.amount;
            decimal totalTransaction = amountAddItems * 100;
            amountTender = amountPayedSoFar;
            transactionCollectionSCO.setamountTender(amountTender);
            transactionCollectionSCO.setamountPayedSoFar(amountPayedSoFar);
            // Signed difference between paid and owed, in hundredths. A total of 1234 and a paid
            // amount of 1500 give 266; a paid amount of 1000 gives -234.
            int totalResidual = (int)amountTender - (int)totalTransaction;

            bool isExistPaymentSCO = false;
            // PaymentTypeAmount must not be null here. Only the first cash entry is updated, and
            // it is set to the cumulative amount minus AmountVoucher, not increased: with 1500
            // paid and a voucher of 200 it becomes 1300.
            foreach (PaymentTypeSCO list in PaymentTypeAmount)
            {
                if ((int)list.Name == (int)PaymentsSCO.Cash)
                {
                    list.Amount = (int)amountTender - this.AmountVoucher;
                    isExistPaymentSCO = true;
                    break;
                }
            }
            if (!isExistPaymentSCO)
            {
                PaymentTypeAmount.Add(new PaymentTypeSCO(PaymentsSCO.Cash, (int)amountTender - this.AmountVoucher, string.Empty));
            }

            transactionCollectionSCO.setPaymentTypeSCO(PaymentTypeAmount);

            //tende entry array object

            int totalLenghtTenderEntryJSON = emptyTenderEntryJSON.Length + 1;
            // Despite its name, emptyTenderEntryJSON holds the tender list built up so far, and it
            // must not be null. The loop copies it into an array one slot longer.
            TenderEntry[] tenderEntryJSON = new TenderEntry[totalLenghtTenderEntryJSON];
            int i = -1;
            int j = 0;

            foreach (TenderEntry field in emptyTenderEntryJSON)
            {
                i = i + 1;
                tenderEntryJSON[i] = field; //setup emty value tender from last case
                j = j + 1;
            }
            // The new entry's number is the previous count plus one. With two earlier tenders,
            // entryId is "3" and seqNr is 3.
            int incValue = j + 1;
            TenderEntry tenderEntryJSONvalue = new TenderEntry();
            tenderEntryJSONvalue.amount = jsonObject.Data.TenderInfo.amount;
            tenderEntryJSONvalue.cashOutUponVoid = jsonObject.Data.TenderInfo.amount;
            tenderEntryJSONvalue.entryId = incValue.ToString();
            tenderEntryJSONvalue.isVoidable = true;
            tenderEntryJSONvalue.seqNr = incValue;
            // Every entry this method appends gets the same fixed description, and the payment
            // list records the money under PaymentsSCO.Cash.
            tenderEntryJSONvalue.tenderDescription = "Gotovina";
            i = i + 1;
            tenderEntryJSON[i] = tenderEntryJSONvalue;

            // Stored back so the next call extends it. The other builders in this file also send
            // this list as tenderEntries, and none of them reset it.
            emptyTenderEntryJSON = tenderEntryJSON;


            //Transaction object
            int absValue = totalResidual == 0 ? 1 : totalResidual / Math.Abs(totalResidual);
            totalResidual = Math.Abs(totalResidual);
            // Magnitudes above 50 and up to 100 become exactly 100, e.g. 75 becomes 100.
            if (totalResidual <= 100 && totalResidual > 50)
            {
                totalResidual = 100;
            }
            // Rounds the magnitude to whole hundreds, half up: 1234 gives 1200, 250 gives 300 and
            // 30 gives 0.
            int TotalModul = totalResidual % 100;
            int TotalCustum = totalResidual / 100;
            if (TotalModul >= 50)
            {
                TotalCustum = TotalCustum + 1;
            }
            totalResidual = TotalCustum * 100;
            // The sign is applied again, so -1234 becomes -1200, -250 becomes -300 and -30 becomes
            // 0.
            totalResidual *= absValue;
            //RESPONCE- POS to FIC (addTender)
            Transaction dataTransactionResponseObject = new Transaction();
            dataTransactionResponseObject.cancelled = false;
            // Change is sent only for an overpayment after rounding; an underpayment gives 0.
            dataTransactionResponseObject.change = totalResidual > 0 ? totalResidual : 0; // posle tendera ide total - uplacena suma novac
            dataTransactionResponseObject.itemEntries = (itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON);
            dataTransactionResponseObject.textEntries = (textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON);
            dataTransactionResponseObject.tenderEntries = emptyTenderEntryJSON;
            // When money is still owed, the rounded shortfall is sent as a positive remaining
            // amount, e.g. -300 becomes 300.
            dataTransactionResponseObject.remainingAmount = totalResidual < 0 ? Math.Abs(totalResidual) : 0;
            // The sent total has the voucher taken off. totalResidual above was worked out before
            // that subtraction.
            dataTransactionResponseObject.totalWithTax = (int)totalTransaction - this.AmountVoucher;
            try
            {
                dataTransactionResponseObject.transactionId = posConfiguration.PosNumber.ToString() + "-" + this.host.User.Point.Receipt;
            }
            catch
            {
                dataTransactionResponseObject.transactionId = "0";
            }
            //POS status object  
            POSStatus dataResponseObject = new POSStatus();
            dataResponseObject.addCouponAllowed = false;
            dataResponseObject.addEtopupAllowed = true;
            dataResponseObject.addItemAllowed = true;
            dataResponseObject.addVoucherAllowed = true;
            dataResponseObject.customerCardAllowed = true;

            // The transaction is reported finished when the rounded residual is zero or positive.
            // This includes shortfalls that round to 0: paying 1200 against 1234 leaves -34, which
            // rounds to 0.
            if (totalResidual >= 0)
            {
                dataResponseObject.finishedTransaction = dataTransactionResponseObject;
                dataResponseObject.openTransaction = null;
            }
            else
            {
                dataResponseObject.finishedTransaction = null;
                dataResponseObject.openTransaction = dataTransactionResponseObject;
            }
            //preparePaymentAllowed ovde treba da se stavlja true mora jer ce posle safe payment opet moci da se stavlja  
            dataResponseObject.preparePaymentAllowed = true;
            dataResponseObject.status = transactionCollectionSCO.PosStatusStatus; //Processing za add item preparePayment sve sto se ledi sa tim od strane FIC-a, a Canceled za unprepare, Initializing za cancelTransaction
            dataResponseObject.tenderDescriptors = null;
            dataResponseObject.unpreparePaymentAllowed = true;
            dataResponseObject.voidTransactionAllowed = true;
            //Data object
            ResponceaddItemData dataResponceObject = new ResponceaddItemData();
            dataResponceObject.POSStatus = dataResponseObject;
            // The stored verdict compares the unrounded paid amount with the total after the
            // voucher, while the JSON Result below is always IFC_OK. For example, paying 1200
            // against 1234 with no voucher finishes the transaction but stores IFC_ERROR_OTHER,
            // and ResetJSONreferencesAddItems then leaves the state in place.
            returnValueAddTender = (decimal)dataTransactionResponseObject.totalWithTax <= amountTender ? "IFC_OK" : "IFC_ERROR_OTHER";
            transactionCollectionSCO.setreturnValueAddTender(returnValueAddTender);          
            dataResponceObject.Result = "IFC_OK"; //  IFC_ERROR_OTHER   , IFC_OK
            //ResponceAddItem Object
            ResponceAddItem responceAddItemObject = new ResponceAddItem();
            responceAddItemObject.Data = dataResponceObject;
            responceAddItemObject.Request = "addTender";
            string retStringunPreparePayment = JsonConvert.SerializeObject(responceAddItemObject);
            string returnValue = retStringunPreparePayment.Length + "\n" + retStringunPreparePayment;
            return returnValue;

        }

        /// <summary>
        /// Creates JSON message with addTender error (for not using ActiveX SCO)
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        private string JSON_addTenderError(string jsonString) //2 case
        {//addTender          
            addTender jsonObject = JsonConvert.DeserializeObject<addTender>(jsonString);

            // The failed tender is still added to the running paid amount and to the tender list
            // below, the same as on the success path.
            amountPayedSoFar = amountPayedSoFar + (decimal)jsonObject.Data.TenderInfo.amount;
            decimal totalTransaction = amountAddItems * 100;
            amountTender = amountPayedSoFar;
            transactionCollectionSCO.setamountTender(amountTender);
            transactionCollectionSCO.setamountPayedSoFar(amountPayedSoFar);
            int totalResidual = (int)amountTender - (int)totalTransaction;

            bool isExistPaymentSCO = false;
            // Here the cash entry gets the full cumulative amount; AmountVoucher is not taken off.
            foreach (PaymentTypeSCO list in PaymentTypeAmount)
            {
                if ((int)list.Name == (int)PaymentsSCO.Cash)
                {
                    list.Amount = (int)amountTender;
                    isExistPaymentSCO = true;
                    break;
                }
            }
            if (!isExistPaymentSCO)
            {
                PaymentTypeAmount.Add(new PaymentTypeSCO(PaymentsSCO.Cash, (int)amountTender, string.Empty));
            }

            transactionCollectionSCO.setPaymentTypeSCO(PaymentTypeAmount);

            //tende entry array object

            int totalLenghtTenderEntryJSON = emptyTenderEntryJSON.Length + 1;
            TenderEntry[] tenderEntryJSON = new TenderEntry[totalLenghtTenderEntryJSON];
            int i = -1;
            int j = 0;

            foreach (TenderEntry field in emptyTenderEntryJSON)
            {
                i = i + 1;
                tenderEntryJSON[i] = field; //setup emty value tender from last case
                j = j + 1;
            }
            int incValue = j + 1;
            TenderEntry tenderEntryJSONvalue = new TenderEntry();
            tenderEntryJSONvalue.amount = jsonObject.Data.TenderInfo.amount;
            tenderEntryJSONvalue.cashOutUponVoid = jsonObject.Data.TenderInfo.amount;
            tenderEntryJSONvalue.entryId = incValue.ToString();
            tenderEntryJSONvalue.isVoidable = true;
            tenderEntryJSONvalue.seqNr = incValue;
            tenderEntryJSONvalue.tenderDescription = "Gotovina";
            i = i + 1;
            tenderEntryJSON[i] = tenderEntryJSONvalue;

            emptyTenderEntryJSON = tenderEntryJSON;


            //Transaction object
            if (totalResidual <= 100 && totalResidual > 0)
            {
                // Any positive residual up to 100 becomes 100, so 30 gives change of 100. The
                // success path would round 30 to 0.
                totalResidual = 100;
            }
            else
            {
                // Rounds the signed value with C# integer % and /, which truncate toward zero. So
                // 175 gives 200, -1234 gives -1200 and -260 gives -200: for negatives the
                // remainder is negative and never triggers the increment.
                int TotalModul = totalResidual % 100;
                int TotalCustum = totalResidual / 100;
                if (TotalModul >= 50)
                {
                    TotalCustum = TotalCustum + 1;
                }
                totalResidual = TotalCustum * 100;
            }
            //RESPONCE- POS to FIC (addTender)
            Transaction dataTransactionResponseObject = new Transaction();
            dataTransactionResponseObject.cancelled = false;
            dataTransactionResponseObject.change = totalResidual > 0 ? totalResidual : 0; // posle tendera ide total - uplacena suma novac
            dataTransactionResponseObject.itemEntries = (itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON);
            dataTransactionResponseObject.textEntries = (textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON);
            dataTransactionResponseObject.tenderEntries = emptyTenderEntryJSON;
            dataTransactionResponseObject.remainingAmount = totalResidual < 0 ? Math.Abs(totalResidual) : 0;
            // The total sent here is the full total in hundredths, with no voucher subtracted.
            dataTransactionResponseObject.totalWithTax = (int)totalTransaction; // trenutni ostali troskovi POS
            try
            {
                dataTransactionResponseObject.transactionId = posConfiguration.PosNumber.ToString() + "-" + this.host.User.Point.Receipt;
            }
            catch
            {
                dataTransactionResponseObject.transactionId = "0";
            }
            //POS status object  
            POSStatus dataResponseObject = new POSStatus();
            dataResponseObject.addCouponAllowed = false;
            dataResponseObject.addEtopupAllowed = true;
            dataResponseObject.addItemAllowed = true;
            dataResponseObject.addVoucherAllowed = true;
            dataResponseObject.customerCardAllowed = true;

            // Zero or positive after rounding reports the transaction finished, as on the success
            // path.
            if (totalResidual >= 0)
            {
                dataResponseObject.finishedTransaction = dataTransactionResponseObject;
                dataResponseObject.openTransaction = null;
            }
            else
            {
                dataResponseObject.finishedTransaction = null;
                dataResponseObject.openTransaction = dataTransactionResponseObject;
            }
            //preparePaymentAllowed ovde treba da se stavlja true mora jer ce posle safe payment opet moci da se stavlja  
            dataResponseObject.preparePaymentAllowed = true;
            dataResponseObject.status = transactionCollectionSCO.PosStatusStatus; //Processing za add item preparePayment sve sto se ledi sa tim od strane FIC-a, a Canceled za unprepare, Initializing za cancelTransaction
            dataResponseObject.tenderDescriptors = null;
            dataResponseObject.unpreparePaymentAllowed = true;
            dataResponseObject.voidTransactionAllowed = true;
            //Data object
            ResponceaddItemData dataResponceObject = new ResponceaddItemData();
            dataResponceObject.POSStatus = dataResponseObject;
            // The stored verdict and the reply both carry IFC_ERROR_OTHER. Because of the stored
            // verdict, ResetJSONreferencesAddItems will not clear the basket after this tender.
            returnValueAddTender = "IFC_ERROR_OTHER";
            transactionCollectionSCO.setreturnValueAddTender(returnValueAddTender);
            dataResponceObject.Result = "IFC_ERROR_OTHER"; //  IFC_ERROR_OTHER   , IFC_OK
            //ResponceAddItem Object
            ResponceAddItem responceAddItemObject = new ResponceAddItem();
            responceAddItemObject.Data = dataResponceObject;
            responceAddItemObject.Request = "addTender";
            string retStringunPreparePayment = JsonConvert.SerializeObject(responceAddItemObject);
            string returnValue = retStringunPreparePayment.Length + "\n" + retStringunPreparePayment;
            return returnValue; // Create return  json object               

        }

        /// <summary>
        /// Resetovanje vrednosti JSON 
        /// </summary>
        /// <param name="xclassName">ime api funkcije</param>
        private void ResetJSONreferences(string xclassName)
        {
            // Only "getItemDetails" resets anything; any other name leaves all state as it is.
            // Clearing this.returnValue here also satisfies one of the two conditions
            // ResetJSONreferencesAddItems checks.
            switch (xclassName)
            {
                case "getItemDetails":
                    {
                        // Fresh empty objects replace the previous item details and response data,
                        // and the same instances are handed to the collection so both refer to one
                        // object.
                        ItemDetails = new ItemDetails();
                        getItemsDetailsResponceData = new getItemsDetailsResponceData();
                        returnValue = string.Empty;
                        transactionCollectionSCO.setItemDetails(ItemDetails);
                        transactionCollectionSCO.setReturnValueGetItemDetails(string.Empty);
                        transactionCollectionSCO.setItemsDetailsResponceData(getItemsDetailsResponceData);
                        break;
                    }
            }
        }

        /// <summary>
        /// Resetovanje vrednosti JSON 
        /// </summary>
        /// <param name="xclassName">ime api funkcije</param>
        private void ResetJSONreferencesAddItems(string xclassName)
        {
            switch (xclassName)
            {
                case "transactionFinished":
                    {
                        // Resets only when the returnValue field is empty and the stored tender
                        // verdict is IFC_OK. Otherwise the basket and amounts stay for the next
                        // request. textEntryAddItems, amountPayedSoFar, PaymentTypeAmount and the
                        // tender entry list are not touched here.
                        if (this.returnValue == string.Empty && this.returnValueAddTender == "IFC_OK")
                        {

                            itemEntryAddItems = null;
                            amountAddItems = 0;
                            amountTender = 0;
                            returnValueAddItems = string.Empty;
                            // The verdict stays at IFC_OK after the reset, so a later call under
                            // the same conditions clears the state again.
                            returnValueAddTender = "IFC_OK";
                            transactionFinishedDataEnd = null;
                            transactionCollectionSCO.settransactionFinishedDataEnd(transactionFinishedDataEnd);
                            transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
                            transactionCollectionSCO.setamountAddItems(amountAddItems);
                            transactionCollectionSCO.setamountTender(amountTender);
                            transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);
                            transactionCollectionSCO.setreturnValueAddTender(returnValueAddTender);
                        }
                        break;
                    }
                default: break;
            }
        } 

        /// <summary>
        /// Creates JSON message with transactionFinished ok or error message (for not using ActiveX SCO)
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        private string JSON_transactionFinished(string jsonString)
        {//transactionFinished
            // Parses the request as AuthenticationData; a malformed string throws before the error
            // flags are reset.
            AuthenticationData jsonObject = JsonConvert.DeserializeObject<AuthenticationData>(jsonString);
            // Both flags are cleared on every call, so the result of an earlier
            // transactionFinished does not carry over. They are set again further down.
            IS_ERROR_TRANSACTION_FINISHED_CALLBACK = false;
            ERROR_FINISHED_TRANSACTION_VAUCHERS = string.Empty;

            //default POSStatus
            POSStatus POSStatus = new POSStatus();
            POSStatus.addCouponAllowed = false;
            POSStatus.addEtopupAllowed = true;
            POSStatus.addItemAllowed = false;
            POSStatus.addVoucherAllowed = true;
            POSStatus.customerCardAllowed = true;
            POSStatus.finishedTransaction = null;
            POSStatus.openTransaction = null;
            POSStatus.preparePaymentAllowed = true;
            POSStatus.status = "SignedOn";
            POSStatus.tenderDescriptors = null;
            POSStatus.unpreparePaymentAllowed = true;
            POSStatus.voidTransactionAllowed = true;
            //Message object 
            Albeno.Pos.SCO.MessageJSON Message = new Albeno.Pos.SCO.MessageJSON();
            Message.untranslatableText = "Neuspesan kraj izrade racuna";
            Message.translatableTextParams = emptystringJSON;
            Message.translatableTextKey = string.Empty;
            //ErrorDetails object
            customerInfo attendantInfo = new customerInfo();
            attendantInfo.translatableTextParams = emptystringJSON;
            attendantInfo.untranslatableText = "Neuspesan kraj izrade racuna";
            //customerInfo object
            customerInfo custometInfo = new customerInfo();
            custometInfo.translatableTextParams = emptystringJSON;
            custometInfo.untranslatableText = "Neuspesan kraj izrade racuna";
            //ErrorDetails object end - sa istim vrednostima u pokusaju
            ErrorDetails ErrorDetails = new ErrorDetails();
            ErrorDetails.attendantInfo = attendantInfo;
            ErrorDetails.custometInfo = custometInfo;
            ErrorDetails.urgent = true;
            //getStatus object
            customerInfo getStatus = new customerInfo();
            getStatus.translatableTextParams = emptystringJSON;
            getStatus.untranslatableText = "Neuspesan kraj izrade racuna";
            // ResponceAuthenticationData object
            ResponceAuthenticationData responceAuthenticationDataGetStatus = new ResponceAuthenticationData();
            responceAuthenticationDataGetStatus.customerCardAllowed = true;
            responceAuthenticationDataGetStatus.finishedTransaction = null;
            responceAuthenticationDataGetStatus.openTransaction = null;
            responceAuthenticationDataGetStatus.status = "OperatorSignedOn";
            responceAuthenticationDataGetStatus.tenderDescriptors = null;
            //transactionFinished Data JSON
            transactionFinishedDataEnd = new transactionFinishedData();
            transactionFinishedDataEnd.POSStatus = POSStatus;
            transactionFinishedDataEnd.Message = Message;
            // numberOfReceipts is always sent as -1 by this builder.
            transactionFinishedDataEnd.numberOfReceipts = -1;
            transactionFinishedDataEnd.ErrorDetails = ErrorDetails;
            //slanje amount u CODE help u FinishedTransaction
            decimal TransactionTotalAmount = transactionCollectionSCO.AmountAddItems;
            decimal PaymentAmountPaymentTypeAmount = 0;
            foreach (PaymentTypeSCO list in PaymentTypeAmount)
            {
                PaymentAmountPaymentTypeAmount = PaymentAmountPaymentTypeAmount + ((decimal)list.Amount / 100);
            }
            //isvacanje novca deplasiranog u payment cash 0 ali paument amount > 0
            bool TransactionCash_IS_RESIDUAL = false;
            try
            {
                if (TransactionTotalAmount > 0)
                {
                    // An unpaid remainder under 0.50 still counts as paid. With a total of 12.34,
                    // paying 12.00 leaves 0.34 and passes; paying 11.80 leaves 0.54 and fails.
                    // This check applies only to a positive total; a zero total passes the >=
                    // comparison anyway.
                    TransactionCash_IS_RESIDUAL = (TransactionTotalAmount - PaymentAmountPaymentTypeAmount) < 0.50m;
                }
            }
            catch
            {
                TransactionCash_IS_RESIDUAL = false;
            }

            //Prepari TransactionFinish result
            transactionFinishedDataEnd.Result = ((PaymentAmountPaymentTypeAmount >= TransactionTotalAmount || TransactionCash_IS_RESIDUAL ||  IS_VOID_TRANSACTION) ? "IFC_OK" : "IFC_ERROR_OTHER"); //Insert IFC_ERROR_OTHER   , IFC_OK      
            //transactionFinished object sa podacima POSstatus, ErrorDetails, print data i response sa Request, RequestID, Data, Message
            transactionFinished transactionFinishedObject = new transactionFinished();
            transactionFinishedObject.Data = transactionFinishedDataEnd;
            // The reply echoes the request id kept in the collection, converted to text.
            transactionFinishedObject.RequestID = transactionCollectionSCO.GetRequestID.ToString();
            transactionFinishedObject.Response = "OK";
            transactionFinishedObject.Request = "transactionFinished";
            //Error Code Return vauchers check
            if (transactionFinishedDataEnd.Result == "IFC_OK")
            {
                string ERROR_CODE_FINISHED_TRANSACTION = string.Empty;
                try
                {
                    // An exception here is reported as the default failure text.
                    ERROR_CODE_FINISHED_TRANSACTION = PaymentCombineSCONew(this.PaymentTypeAmount, this.paidsSCO);
                }
                catch
                {
                    ERROR_CODE_FINISHED_TRANSACTION = "Neuspesan kraj izrade racuna";
                }
                // An empty result or one starting with "*" counts as success. The string is kept
                // in ERROR_FINISHED_TRANSACTION_VAUCHERS, and the paid amount and payment list are
                // cleared so the next transaction starts from zero.
                if (ERROR_CODE_FINISHED_TRANSACTION.Length == 0 || ERROR_CODE_FINISHED_TRANSACTION.StartsWith("*"))
                {
                    ERROR_FINISHED_TRANSACTION_VAUCHERS = ERROR_CODE_FINISHED_TRANSACTION;
                    amountPayedSoFar = 0;
                    if (PaymentTypeAmount != null)
                    {
                        PaymentTypeAmount.Clear();
                    }
                    transactionCollectionSCO.setPaymentTypeSCO(null);
                    transactionCollectionSCO.setamountPayedSoFar(amountPayedSoFar);
                }
                else
                {
                    // Message is the same instance held by transactionFinishedDataEnd, so
                    // replacing its text changes the message in the serialized reply.
                    transactionFinishedDataEnd.Result = "IFC_ERROR_OTHER";
                    Message.untranslatableText = ERROR_CODE_FINISHED_TRANSACTION;
                }
            }
            //mark the error for the transaction finished callback
            if (transactionFinishedDataEnd.Result.ToLower() == "IFC_ERROR_OTHER".ToLower())
            {
                IS_ERROR_TRANSACTION_FINISHED_CALLBACK = true;
            }
            // Stored only after Result has its final value, so the collection sees the same
            // verdict the reply carries.
            transactionCollectionSCO.settransactionFinishedDataEnd(transactionFinishedDataEnd);

            //Return value transation finished
            string retStringTransactionFinished = JsonConvert.SerializeObject(transactionFinishedObject);
            // This local returnValue shadows the field of the same name; the field checked by
            // ResetJSONreferencesAddItems is not changed here.
            string returnValue = retStringTransactionFinished.Length + "\n" + retStringTransactionFinished;
            return returnValue;

        }
    }
}
