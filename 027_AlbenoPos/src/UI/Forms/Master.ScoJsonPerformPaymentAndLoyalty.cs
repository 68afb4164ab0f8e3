/*
 * Builds the JSON replies for self-checkout requests about payment, customer loyalty cards and
 * coupons or vouchers. Each handler deserializes the request, runs the matching card, loyalty or
 * coupon routine, and assembles a POSStatus with a Transaction snapshot. The reply is returned as
 * its character count, a newline, then the serialized JSON. The handlers share state on the form:
 * running totals (amountAddItems, amountPayedSoFar, AmountVoucher), the PaymentTypeAmount list,
 * the tender and text entry arrays, and the reusable _TextEntryCoupon/_TextEntryLoyalty entries.
 * Most of these values are also copied into transactionCollectionSCO so that later calls see the
 * same state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Albeno.Pos.Discounts;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json;
using Albeno.Commons.Threading;
using Albeno.Pos.Configuration;
using Albeno.Pos.Fiscal.Hubie;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using System.Web;
using System.Net.Http;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {

        #region Methods
        /// <summary>
        /// Replies to a failed transaction finish with a fixed error payload: status "SignedOn",
        /// result IFC_ERROR_OTHER, numberOfReceipts -1, and the same Strings.List[87] text in the
        /// message and in both error detail texts. The request must be valid JSON because it is
        /// deserialized first, and any exception from that reaches the caller. The finished data is
        /// kept in transactionFinishedDataEnd and also handed to transactionCollectionSCO. The
        /// RequestID comes from that collection, not from the request.
        /// </summary>
        string JSON_transactionFinishedError(string jsonString)
        {
            AuthenticationData loginData = JsonConvert.DeserializeObject<AuthenticationData>(jsonString);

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

            MessageJSON Message = new MessageJSON();
            Message.untranslatableText = Strings.List[87];
            Message.translatableTextParams = emptystringJSON;
            Message.translatableTextKey = string.Empty;

            customerInfo attendantInfo = new customerInfo();
            attendantInfo.translatableTextParams = emptystringJSON;
            attendantInfo.untranslatableText = Strings.List[87];

            customerInfo custometInfo = new customerInfo();
            custometInfo.translatableTextParams = emptystringJSON;
            custometInfo.untranslatableText = Strings.List[87];

            ErrorDetails ErrorDetails = new ErrorDetails();
            ErrorDetails.attendantInfo = attendantInfo;
            ErrorDetails.custometInfo = custometInfo;
            ErrorDetails.urgent = true;

            customerInfo Attendant = new customerInfo();
            Attendant.translatableTextParams = emptystringJSON;
            Attendant.untranslatableText = Strings.List[87];


            ResponceAuthenticationData responceData = new ResponceAuthenticationData();
            responceData.customerCardAllowed = true;
            responceData.finishedTransaction = null;
            responceData.openTransaction = null;
            responceData.status = "OperatorSignedOn";
            responceData.tenderDescriptors = null;

    


            // Stored in a field as well as in transactionCollectionSCO, so other code can read the
            // error payload after this reply is sent.
            transactionFinishedDataEnd = new transactionFinishedData();
            transactionFinishedDataEnd.POSStatus = POSStatus;
            transactionFinishedDataEnd.Message = Message;
            transactionFinishedDataEnd.numberOfReceipts = -1;
            transactionFinishedDataEnd.ErrorDetails = ErrorDetails;
            transactionFinishedDataEnd.Result = "IFC_ERROR_OTHER";


            transactionFinished transactionFinished = new transactionFinished();
            transactionFinished.Data = transactionFinishedDataEnd;
            transactionFinished.RequestID = transactionCollectionSCO.GetRequestID.ToString();
            transactionFinished.Response = "OK";
            transactionFinished.Request = "transactionFinished";

            transactionCollectionSCO.settransactionFinishedDataEnd(transactionFinishedDataEnd);

            string out_ResponseStatus = JsonConvert.SerializeObject(transactionFinished);
            // The frame prefix is the string length in characters, not in encoded bytes.
            return out_ResponseStatus.Length.ToString() + "\n" + out_ResponseStatus;
        }

        /// <summary>
        /// Charges the amount still due to a card. Due = item total in minor units minus what has
        /// been paid so far. A negative due is reported as IFC_ERROR_OTHER with no card call.
        /// Otherwise the Card entry in PaymentTypeAmount is set to that amount and PaymentCardSCO
        /// runs. An empty error, or one starting with "*", adds the card amount to
        /// amountPayedSoFar. Any other error removes the Card entry. Either way the result is
        /// written to returnValueAddTender and transactionCollectionSCO.
        /// </summary>
        string JSON_performPayment(string jsonString)
        {
            performPayment passData = JsonConvert.DeserializeObject<performPayment>(jsonString);
            IS_MANUAL_PERFORM_PAYMENT = false;

            // Defaults to non-manual entry when Data is missing, because reading it then throws
            // and the catch keeps false.
            bool exception1 = false;
            try
            {
                exception1 = passData.Data.isManualEntry;
            }
            catch
            {
                exception1 = false;
            }

            IS_MANUAL_PERFORM_PAYMENT = exception1;


            decimal amountTotal1 = 0;
            int change = 0;
            // amountAddItems is scaled by 100 to minor units, so 123.45 becomes 12345 and is
            // directly comparable with amountPayedSoFar.
            amountTotal1 = amountAddItems * 100;

            amountTender = amountPayedSoFar;


            // Both operands are truncated to int before subtracting. With a total of 12345 and
            // 2000 paid, change is 10345. That is the amount the card is asked for below.
            change = (int)amountTotal1 - (int)amountTender;
            transactionCollectionSCO.setamountTender(amountTender);

            Transaction openTransaction = new Transaction();
            openTransaction.cancelled = false;
            // Negative values are clamped to 0 for the client.
            openTransaction.change = change > 0 ? change : 0;
            openTransaction.itemEntries = itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON;
            openTransaction.textEntries = emptyTextEntryJSON;
            openTransaction.remainingAmount = change > 0 ? change : 0;
            openTransaction.tenderEntries = emptyTenderEntryJSON;
            openTransaction.totalWithTax = (int)amountTotal1 - AmountVoucher;
            try
            {
                // If the host, user or point chain cannot be read, the id falls back to "0"
                // instead of failing the reply.
                openTransaction.transactionId = posConfiguration.PosNumber.ToString() + "-" + host.User.Point.Receipt.ToString();
            }
            catch
            {
                openTransaction.transactionId = "0";
            }

            POSStatus POSStatus = new POSStatus();
            POSStatus.addCouponAllowed = false;
            POSStatus.addEtopupAllowed = true;
            POSStatus.addItemAllowed = true;
            POSStatus.addVoucherAllowed = true;
            POSStatus.customerCardAllowed = true;
            // The transaction is reported as finished here, while openTransaction is left null.
            POSStatus.finishedTransaction = openTransaction;
            POSStatus.openTransaction = null;
            POSStatus.preparePaymentAllowed = true;
            POSStatus.status = transactionCollectionSCO.PosStatusStatus;
            POSStatus.tenderDescriptors = null;
            POSStatus.unpreparePaymentAllowed = true;
            POSStatus.voidTransactionAllowed = true;


            Albeno.Pos.SCO.ResponceaddItemData responceData = new Albeno.Pos.SCO.ResponceaddItemData();
            responceData.POSStatus = POSStatus;

            // A due of exactly 0 still counts as OK and sends a card payment of 0.
            responceData.Result = change >= 0 ? "IFC_OK" : "IFC_ERROR_OTHER";

            ResponceAddItem jsonResponsdata = new ResponceAddItem();
            // responceData is attached by reference, so the Result changes made further down still
            // appear in the serialized reply.
            jsonResponsdata.Data = responceData;
            jsonResponsdata.Request = "performPayment";

            if (responceData.Result == "IFC_OK")
            {
                Boolean ifExist = false;
                // Keeps at most one Card entry: a Card entry left from an earlier attempt is
                // overwritten, otherwise a new one is added.
                foreach (var type in PaymentTypeAmount)
                {
                    if (type.Name == PaymentsSCO.Card)
                    {
                        type.Amount = Math.Abs((int)change);
                        ifExist = true;
                        break;
                    }
                }
                if (!ifExist)
                {
                    PaymentTypeAmount.Add(new PaymentTypeSCO(PaymentsSCO.Card, Math.Abs((int)change),String.Empty));
                }

                string error_CARD = String.Empty;
                try
                {
                    // An exception from the card call, or a missing result, counts as a failed
                    // payment, so the outcome never comes from an earlier attempt.
                    paidsSCO = PaymentCardSCO(PaymentTypeAmount,IS_MANUAL_PERFORM_PAYMENT);
                    error_CARD = paidsSCO.ERROR_SCO;
                }
                catch
                {
                    error_CARD = "Placanje karticom nije uspelo.";
                }

                // Errors prefixed with "*" are treated as successful card payments, the same
                // convention used by the loyalty and coupon handlers.
                if ((error_CARD.Length == 0) || (error_CARD.StartsWith("*")))
                {
                    // Only the first Card entry is added, which matches the single Card entry kept
                    // above.
                    foreach (var type in PaymentTypeAmount)
                    {
                        if (type.Name == PaymentsSCO.Card)
                        {
                            amountPayedSoFar+=type.Amount;
                            break;
                        }
                    }
                    transactionCollectionSCO.setamountPayedSoFar(amountPayedSoFar);

                    returnValueAddTender = "IFC_OK";
                }
                else
                {

                    // The Card entry is known to exist at this point, so the loop stops on its
                    // index before RemoveAt.
                    int indexElement = -1;
                    foreach (var item in PaymentTypeAmount)
                    {
                        indexElement++;
                        if (item.Name == PaymentsSCO.Card)
                            break;
                    }
                    try
                    {
                        PaymentTypeAmount.RemoveAt(indexElement);
                    }
                    catch { }

                    returnValueAddTender = "IFC_ERROR_OTHER";
                    responceData.Result = "IFC_ERROR_OTHER";
                }
                // The collection gets the list after the add or remove, so it matches the outcome
                // of the card call.
                transactionCollectionSCO.setPaymentTypeSCO(PaymentTypeAmount);



                // Grows the tender entry array by one blank TenderEntry. This happens on every
                // attempt that reached the card call, whether or not the card succeeded.
                int lengthTenderEntryJSON = emptyTenderEntryJSON.Length + 1;
                TenderEntry[] TenderEntryJSON1 = new TenderEntry[lengthTenderEntryJSON];
                int z = -1;
                int U = 0;
                foreach (TenderEntry tender in emptyTenderEntryJSON)
                {
                    z++;
                    TenderEntryJSON1[z] = tender;
                    U++;
                }
                TenderEntry TenderEntryJSON = new TenderEntry();
                z++;
                TenderEntryJSON1[z] = TenderEntryJSON;

                emptyTenderEntryJSON = TenderEntryJSON1;

            }
            else
            {
                returnValueAddTender = "IFC_ERROR_OTHER";
                responceData.Result = "IFC_ERROR_OTHER";
            }

            // The collection is updated on every path, including the negative-due branch.
            transactionCollectionSCO.setreturnValueAddTender(returnValueAddTender);

            string out_ResponseStatus = JsonConvert.SerializeObject(jsonResponsdata);
            return out_ResponseStatus.Length.ToString() + "\n" + out_ResponseStatus;

        }

        /// <summary>
        /// Builds the error reply for performPayment. It recomputes what is still owed but runs no
        /// card call and leaves PaymentTypeAmount and amountPayedSoFar unchanged. The result is
        /// always IFC_ERROR_OTHER, and the transaction is reported as still open.
        /// </summary>
        string JSON_performPaymentError(string jsonString)
        {
            ResponceAddItem resData = JsonConvert.DeserializeObject<ResponceAddItem>(jsonString);
            decimal amountTotal1 = amountAddItems * 100;

            amountTender = amountPayedSoFar;



            // The sign is the reverse of JSON_performPayment: paid minus total, so an underpayment
            // is negative.
            int change = (int)amountTender - (int)amountTotal1;
            transactionCollectionSCO.setamountTender(amountTender);

            // A positive difference of at most 100 becomes 100. Any other value is rounded by its
            // remainder: 149 becomes 100 and 250 becomes 300. For an underpayment of 345, -345
            // gives remainder -45 and hundreds -3, so the result is -300 and remainingAmount is
            // reported as 300.
            if (change <= 100 && change > 0)
            {
                change = 100;
            }
            else
            {

                int remainder = change % 100;
                int hundreds = change / 100;

                if (remainder >= 50)
                {
                    hundreds = hundreds + 1;
                }
                change = hundreds * 100;
            }

            Transaction openTransaction = new Transaction();
            openTransaction.cancelled = false;
            openTransaction.change = change > 0 ? change : 0;
            openTransaction.itemEntries = itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON;
            openTransaction.textEntries = emptyTextEntryJSON;
            // Only an underpayment yields a remaining amount. An overpayment is reported as
            // change.
            openTransaction.remainingAmount = change < 0 ? Math.Abs(change) : 0;
            openTransaction.tenderEntries = emptyTenderEntryJSON;
            openTransaction.totalWithTax = (int)amountTotal1 - AmountVoucher;

            try
            {
                openTransaction.transactionId = posConfiguration.PosNumber.ToString() + "-" + host.User.Point.Receipt.ToString();  

            }
            catch
            {
                openTransaction.transactionId = "0";
            }

            POSStatus POSStatus = new POSStatus();
            POSStatus.addCouponAllowed = false;
            POSStatus.addEtopupAllowed = true;
            POSStatus.addItemAllowed = true;
            POSStatus.addVoucherAllowed = true;
            POSStatus.customerCardAllowed = true;
            POSStatus.finishedTransaction = null;
            // Unlike the success path, the snapshot goes in openTransaction and
            // finishedTransaction stays null.
            POSStatus.openTransaction = openTransaction;
            POSStatus.preparePaymentAllowed = true;
            POSStatus.status = transactionCollectionSCO.PosStatusStatus;
            POSStatus.tenderDescriptors = null;
            POSStatus.unpreparePaymentAllowed = true;
            POSStatus.voidTransactionAllowed = true;

            Albeno.Pos.SCO.ResponceaddItemData responceData = new Albeno.Pos.SCO.ResponceaddItemData();
            responceData.POSStatus = POSStatus;
            responceData.Result = "IFC_ERROR_OTHER";

            // Written to the field and to the collection so a later add-tender check sees the
            // failure.
            returnValueAddTender = "IFC_ERROR_OTHER";

            transactionCollectionSCO.setreturnValueAddTender(returnValueAddTender);

            ResponceAddItem jsonResponsdata = new ResponceAddItem();
            jsonResponsdata.Data = responceData;
            jsonResponsdata.Request = "performPayment";

            string out_ResponseStatus = JsonConvert.SerializeObject(jsonResponsdata);
            return out_ResponseStatus.Length.ToString() + "\n" + out_ResponseStatus;

        }
        #region Loyalty


        /// <summary>
        /// Registers a loyalty card. The card id is read from magnetic-stripe data, falling back to
        /// the scan code. It then calls loyaltySCO and ModifierSCO, refreshes the item list through
        /// GetItemsSCO, and stores the refreshed items, texts, amount and return value in
        /// transactionCollectionSCO. The reply carries the refreshed transaction with a loyalty
        /// text entry appended, after the coupon entry if there is coupon text.
        /// </summary>
        string JSON_processCustomerCard(string jsonString)
        {
            processCustomerCard passData = JsonConvert.DeserializeObject<processCustomerCard>(jsonString);
            string forZA = String.Empty;

            // The finally block settles the id: whenever msrData or its accountNr is null, the
            // scan code wins, whatever happened in the try.
            try
            {
                forZA = passData.Data.CardInfo.msrData.accountNr;
            }
            catch
            {
                 forZA = passData.Data.CardInfo.scanCode;
            }
            finally
            {
                if (passData.Data.CardInfo.msrData == null || passData.Data.CardInfo.msrData.accountNr == null)
                {
                    forZA = passData.Data.CardInfo.scanCode;
                }
            }


            string error_loyalty = String.Empty;
            error_loyalty = loyaltySCO(new LoyaltyRegisterPromptBasic(forZA));
            ModifierSCO();
            // The raw loyalty error is kept in error_loyalty_ZA_CALLBACK for later use, separately
            // from the mapped result stored in error_loyalty_result.
            error_loyalty_ZA_CALLBACK = error_loyalty;
            AsyncMethodCallerViseArtikala AsyncUpdateItemsViseArtikala = GetItemsSCO;
            // BeginInvoke is immediately followed by EndInvoke, which waits for the delegate. The
            // item refresh therefore completes before this method continues, and its out values
            // overwrite the fields.
            IAsyncResult errorAsyncItems = AsyncUpdateItemsViseArtikala.BeginInvoke(0, transactionCollectionSCO.BarCodeItemDetailsItemOnly, out itemEntryAddItems, out amountAddItems, out textEntryAddItems, null, null);
            returnValueAddItems = AsyncUpdateItemsViseArtikala.EndInvoke(out itemEntryAddItems, out amountAddItems, out textEntryAddItems, errorAsyncItems);
            transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
            transactionCollectionSCO.settextEntryAddItems(textEntryAddItems);
            transactionCollectionSCO.setamountAddItems(amountAddItems);
            transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);

            Albeno.Pos.SCO.ResponceaddItemData responceData = new Albeno.Pos.SCO.ResponceaddItemData();
            // A failed card registration still returns IFC_OK_NOT_EXECUTED rather than an error
            // code. Only an empty or "*"-prefixed error counts as IFC_OK.
            responceData.Result = (error_loyalty.Length == 0) || (error_loyalty.StartsWith("*")) ? "IFC_OK" : "IFC_OK_NOT_EXECUTED";

            error_loyalty_result = responceData.Result;
            ItemEntry[] itemEntriesJSON = new ItemEntry[0];
            TextEntry[] textEntriesJSON = new TextEntry[0];
            decimal amountTotal1 = 0;

            if (itemEntryAddItems != null)
            {
                amountTotal1 = amountAddItems * 100;
                itemEntriesJSON = itemEntryAddItems;
            }

            if (textEntryAddItems != null)
            {
                textEntriesJSON = textEntryAddItems;
            }

            // seqNr starts as the item count plus text count. Below it is reused as an array
            // index, and each appended entry's seqNr is recomputed from the counts.
            int seqNr = 0;
            seqNr = seqNr + itemEntriesJSON.Length;
            seqNr = seqNr + textEntriesJSON.Length;



            // Keeps any coupon message on screen by re-appending the shared _TextEntryCoupon
            // object before the loyalty entry.
            if ((messageCoupon != null)
                    && (messageCoupon.untranslatableText != null)
                    && (messageCoupon.untranslatableText.Length > 0))
            {
                seqNr++;
                TextEntry[] textEntriesJSON2 = new TextEntry[textEntriesJSON.Length + 1];
                seqNr = -1;
                foreach (TextEntry texts in textEntriesJSON)
                {
                    seqNr++;
                    textEntriesJSON2[seqNr] = texts;
                }
                seqNr++;
                try
                {
                    // The coupon entry's seqNr is items plus existing texts plus one. With 3 items
                    // and 2 texts it becomes 6.
                    _TextEntryCoupon.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (textEntriesJSON == null ? 0 : textEntriesJSON.Length) + 1;
                }
                catch { }
                textEntriesJSON2[seqNr] = _TextEntryCoupon;

                textEntriesJSON = textEntriesJSON2;
            }

            seqNr++;
            // messageLoyalty is a shared field. Its text is what JSON_addSimpleCoupon later checks
            // to decide whether to re-append the loyalty entry.
            messageLoyalty.translatableTextParams = emptystringJSON;
            // The displayed text is a success or a failure phrase followed by the card id.
            messageLoyalty.untranslatableText = (error_loyalty.Length == 0) || (error_loyalty.StartsWith("*")) ? "Prijavljena kartica: " + forZA : "Neuspela prijava kartice : " + forZA;
            messageLoyalty.translatableTextKey = string.Empty;

            _TextEntryLoyalty.message = messageLoyalty;
            _TextEntryLoyalty.position = "2";
            _TextEntryLoyalty.seqNr = seqNr;

            TextEntry[] textEntriesJSON1 = new TextEntry[textEntriesJSON.Length + 1];
            seqNr = -1;
            foreach (TextEntry texts in textEntriesJSON)
            {
                seqNr++;
                textEntriesJSON1[seqNr] = texts;
            }
            seqNr++;
            try
            {
                // Counted after the optional coupon append. With 3 items, 2 texts and a coupon
                // entry, the loyalty seqNr is 3 + 3 + 1 = 7.
                _TextEntryLoyalty.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (textEntriesJSON == null ? 0 : textEntriesJSON.Length) + 1;
            }
            catch { }
            textEntriesJSON1[seqNr] = _TextEntryLoyalty;


            // Kept in a field. The id is "0", change and remaining are 0, and the total is the
            // refreshed item total without subtracting AmountVoucher.
            openTransactionLoyalty = new Transaction();
            openTransactionLoyalty.cancelled = false;
            openTransactionLoyalty.change = 0;
            openTransactionLoyalty.itemEntries = itemEntriesJSON;
            openTransactionLoyalty.textEntries = textEntriesJSON1;
            openTransactionLoyalty.tenderEntries = emptyTenderEntryJSON;
            openTransactionLoyalty.remainingAmount = 0;
            openTransactionLoyalty.totalWithTax = (int)amountTotal1;
            openTransactionLoyalty.transactionId = "0";

            POSStatus POSStatus = new POSStatus();
            POSStatus.addCouponAllowed = false;
            POSStatus.addEtopupAllowed = true;
            POSStatus.addItemAllowed = true;
            POSStatus.addVoucherAllowed = true;
            POSStatus.customerCardAllowed = true;
            POSStatus.finishedTransaction = null;
            POSStatus.openTransaction = openTransactionLoyalty;
            POSStatus.preparePaymentAllowed = true;
            POSStatus.status = transactionCollectionSCO.PosStatusStatus;
            POSStatus.tenderDescriptors = null;
            POSStatus.unpreparePaymentAllowed = true;
            POSStatus.voidTransactionAllowed = true;

            responceData.POSStatus = POSStatus;

            ResponceAddItem jsonResponsdata = new ResponceAddItem();
            jsonResponsdata.Data = responceData;
            jsonResponsdata.Request = "processCustomerCard";

            string out_ResponseStatus = JsonConvert.SerializeObject(jsonResponsdata);
            return out_ResponseStatus.Length.ToString() + "\n" + out_ResponseStatus;

        }

        /// <summary>
        /// Builds the error reply for a loyalty card. No loyalty call or item refresh is made: the
        /// current item fields are stored in the collection unchanged, and the result is
        /// IFC_ERROR_OTHER. The loyalty text is cleared, so a later JSON_addSimpleCoupon call no
        /// longer re-appends the loyalty entry.
        /// </summary>
        string JSON_processCustomerCardError(string jsonString)
        {
            processCustomerCard passData = JsonConvert.DeserializeObject<processCustomerCard>(jsonString);
            string forZA = String.Empty;

            try
            {
                forZA = passData.Data.CardInfo.msrData.accountNr;
            }
            catch
            {
                forZA = passData.Data.CardInfo.scanCode;
            }
            finally
            {
                if (passData.Data.CardInfo.msrData == null || passData.Data.CardInfo.msrData.accountNr == null)
                {
                    forZA = passData.Data.CardInfo.scanCode;
                }
            }

            string error_loyalty = String.Empty;
            // The collection is refreshed from the form's existing item fields so both stay the
            // same after the error.
            transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
            transactionCollectionSCO.settextEntryAddItems(textEntryAddItems);
            transactionCollectionSCO.setamountAddItems(amountAddItems);
            transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);

            Albeno.Pos.SCO.ResponceaddItemData responceData = new Albeno.Pos.SCO.ResponceaddItemData();
            responceData.Result = "IFC_ERROR_OTHER";

            error_loyalty_result = responceData.Result;
            ItemEntry[] itemEntriesJSON = new ItemEntry[0];
            TextEntry[] textEntriesJSON = new TextEntry[0];
            decimal amountTotal1 = 0;

            if (itemEntryAddItems != null)
            {
                amountTotal1 = amountAddItems * 100;
                itemEntriesJSON = itemEntryAddItems;
            }

            if (textEntryAddItems != null)
            {
                textEntriesJSON = textEntryAddItems;
            }

            int seqNr = 0;
            seqNr = seqNr + itemEntriesJSON.Length;
            seqNr = seqNr + textEntriesJSON.Length;



            if ((messageCoupon != null)
                    && (messageCoupon.untranslatableText != null)
                    && (messageCoupon.untranslatableText.Length > 0))
            {
                seqNr++;
                TextEntry[] textEntriesJSON2 = new TextEntry[textEntriesJSON.Length + 1];
                seqNr = -1;
                foreach (TextEntry texts in textEntriesJSON)
                {
                    seqNr++;
                    textEntriesJSON2[seqNr] = texts;
                }
                seqNr++;
                try
                {
                    _TextEntryCoupon.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (textEntriesJSON == null ? 0 : textEntriesJSON.Length) + 1;
                }
                catch { }
                textEntriesJSON2[seqNr] = _TextEntryCoupon;

                textEntriesJSON = textEntriesJSON2;
            }

            seqNr++;
            messageLoyalty.translatableTextParams = emptystringJSON;
            // An empty text here is what makes the length check in JSON_addSimpleCoupon skip the
            // loyalty entry.
            messageLoyalty.untranslatableText = string.Empty;
            messageLoyalty.translatableTextKey = string.Empty;

            _TextEntryLoyalty.message = messageLoyalty;
            _TextEntryLoyalty.position = "2";
            _TextEntryLoyalty.seqNr = seqNr;

            TextEntry[] textEntriesJSON1 = new TextEntry[textEntriesJSON.Length + 1];
            seqNr = -1;
            foreach (TextEntry texts in textEntriesJSON)
            {
                seqNr++;
                textEntriesJSON1[seqNr] = texts;
            }
            seqNr++;
            try
            {
                _TextEntryLoyalty.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (textEntriesJSON == null ? 0 : textEntriesJSON.Length) + 1;
            }
            catch { }
            textEntriesJSON1[seqNr] = _TextEntryLoyalty;


            openTransactionLoyalty = new Transaction();
            openTransactionLoyalty.cancelled = false;
            openTransactionLoyalty.change = 0;
            openTransactionLoyalty.itemEntries = itemEntriesJSON;
            openTransactionLoyalty.textEntries = textEntriesJSON1;
            openTransactionLoyalty.tenderEntries = emptyTenderEntryJSON;
            openTransactionLoyalty.remainingAmount = 0;
            openTransactionLoyalty.totalWithTax = (int)amountTotal1;
            openTransactionLoyalty.transactionId = "0";

            POSStatus POSStatus = new POSStatus();
            POSStatus.addCouponAllowed = false;
            POSStatus.addEtopupAllowed = true;
            POSStatus.addItemAllowed = true;
            POSStatus.addVoucherAllowed = true;
            POSStatus.customerCardAllowed = true;
            POSStatus.finishedTransaction = null;
            POSStatus.openTransaction = openTransactionLoyalty;
            POSStatus.preparePaymentAllowed = true;
            POSStatus.status = transactionCollectionSCO.PosStatusStatus;
            POSStatus.tenderDescriptors = null;
            POSStatus.unpreparePaymentAllowed = true;
            POSStatus.voidTransactionAllowed = true;

            responceData.POSStatus = POSStatus;

            ResponceAddItem jsonResponsdata = new ResponceAddItem();
            jsonResponsdata.Data = responceData;
            jsonResponsdata.Request = "processCustomerCard";

            string out_ResponseStatus = JsonConvert.SerializeObject(jsonResponsdata);
            return out_ResponseStatus.Length.ToString() + "\n" + out_ResponseStatus;

        }
        #endregion

        #region Vouchers
        /// <summary>
        /// Handles a scanned coupon or voucher. Three id patterns are sent to KUPONI. An id
        /// starting with "6" and 28 characters long is processed as a cheque voucher. Any other id
        /// keeps the structure error text. The error text is reduced to ASCII. On success, items
        /// are refreshed and a coupon text entry is appended, after the loyalty entry when the
        /// loyalty message has text. The result is IFC_OK for an empty or "*"-prefixed error,
        /// otherwise IFC_ERROR_OTHER.
        /// </summary>
        string JSON_addSimpleCoupon(string jsonString)
        {
            addSimpleCoupon passData = JsonConvert.DeserializeObject<addSimpleCoupon>(jsonString);
            // The stored voucher id is cleared first and set again only when a voucher is
            // accepted, so it never keeps a previous scan's id.
            transactionCollectionSCO.setbarcodevoucherCallBackCheck(String.Empty);
            string voucherID = passData.Data.couponId;
            int amount = 0;
            string error_coupon = "Skenirani kupon nije odgovarajuce strukture.";
            // The id is matched only by prefix and length. A coupon accepted by KUPONI adds no
            // payment here and leaves amount at 0.
            if ((voucherID.StartsWith("9") && voucherID.Length == 28) ||
                (voucherID.StartsWith("32") && voucherID.Length == 28) ||
                (voucherID.Length == 13 && voucherID.StartsWith("29")))
            {
                error_coupon = KUPONI(voucherID);
            }
            else
            {
                if (voucherID.StartsWith("6") && voucherID.Length == 28)
                {
                    decimal amountTotal2 = amountAddItems * 100;
                    decimal amountST = amountPayedSoFar;

                    // Remaining due, rounded the same way as in JSON_performPaymentError but with
                    // total minus paid. A due of 12345 rounds to 12300, and 12350 rounds to 12400.
                    // A voucher can therefore pass the check below when it is up to 50 above the
                    // exact remainder, or up to 99 when the remainder is small.
                    int change = (int)amountTotal2 - (int)amountST;
                    if (change <= 100 && change > 0)
                    {
                        change = 100;
                    }
                    else
                    {

                        int remainder = change % 100;
                        int hundreds = change / 100;
                        if (remainder >= 50)
                        {
                            hundreds = hundreds + 1;
                        }
                        change = hundreds * 100;
                    }

                    try
                    {
                        // The four characters at offsets 9 to 12 are read as whole units and
                        // scaled to minor units: "0500" gives 50000. A non-numeric slice gives 0.
                        amount = Int32.Parse(voucherID.Substring(9, 4)) * 100;
                    }
                    catch
                    {
                        amount = 0;
                    }

                    Boolean exist = false;

                    // A voucher already recorded as a Cheque entry with the same id is rejected as
                    // a duplicate, even when amount is 0.
                    foreach (var vouchertype in PaymentTypeAmount)
                    {
                        if (vouchertype.Name == PaymentsSCO.Cheque && vouchertype.Voucher == voucherID)
                        {
                            exist = true;
                            break;
                        }
                    }


                    List<PaymentTypeSCO> paymenttypesco = new List<PaymentTypeSCO>();
                    paymenttypesco.Add(new PaymentTypeSCO(PaymentsSCO.Cheque, amount, voucherID));
                    if (!exist)
                    {
                        if (amount > change)
                        {
                            error_coupon = "Iznos vaucera premasuje preostali iznos za placanje";

                        }
                        else
                        {
                            // VAUCER receives a one-element list holding just this voucher, not
                            // the whole PaymentTypeAmount list.
                            error_coupon = VAUCER(paymenttypesco, voucherID);
                        }

                    }
                    else
                    {
                        error_coupon = "Kupon vaucer vec skeniran! (" + voucherID + ")";
                    }

                    // On acceptance the voucher adds to the payments list, to the running voucher
                    // total and to the amount paid so far. That lowers the remaining due for the
                    // next scan and for JSON_performPayment.
                    if (error_coupon.Length == 0 || error_coupon.StartsWith("*"))
                    {
                        transactionCollectionSCO.setbarcodevoucherCallBackCheck(voucherID);



                        PaymentTypeAmount.Add(new PaymentTypeSCO(PaymentsSCO.Cheque, amount, voucherID));


                        AmountVoucher = AmountVoucher + amount;


                        amountPayedSoFar = amountPayedSoFar + amount;
                        transactionCollectionSCO.setamountPayedSoFar(amountPayedSoFar);
                    }
                }
            }
            // FormKD splits accented letters into a base letter plus combining marks, and the
            // filter drops everything at or above 128. "č" becomes "c", and a letter with no
            // decomposition is removed entirely.
            string result = String.Join("", error_coupon.Normalize(NormalizationForm.FormKD).Where(x => x < 128).ToArray());
            error_coupon = result.ToString();







            AsyncMethodCallerViseArtikala AsyncUpdateItemsViseArtikala = GetItemsSCO;
            // Items are refreshed only when the scan succeeded. On failure the reply reuses the
            // current item fields.
            if (error_coupon.Length == 0 || error_coupon.StartsWith("*"))
            {

                IAsyncResult errorAsyncItems = AsyncUpdateItemsViseArtikala.BeginInvoke(0, transactionCollectionSCO.BarCodeItemDetailsItemOnly, out itemEntryAddItems, out amountAddItems, out textEntryAddItems, null, null);
                returnValueAddItems = AsyncUpdateItemsViseArtikala.EndInvoke(out itemEntryAddItems, out amountAddItems, out textEntryAddItems, errorAsyncItems);
                transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
                transactionCollectionSCO.settextEntryAddItems(textEntryAddItems);
                transactionCollectionSCO.setamountAddItems(amountAddItems);
                transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);
            }




            ItemEntry[] itemEntriesJSON = new ItemEntry[0];
            TextEntry[] textEntriesJSON = new TextEntry[0];
            decimal amountTotal1 = 0;

            if (itemEntryAddItems != null)
            {
                amountTotal1 = amountAddItems * 100;
                itemEntriesJSON = itemEntryAddItems;
            }

            if (textEntryAddItems != null)
            {
                textEntriesJSON = textEntryAddItems;
            }

            int seqNr = 0;
            seqNr = seqNr + itemEntriesJSON.Length;
            seqNr = seqNr + textEntriesJSON.Length;


            // Re-appends the shared loyalty entry, if it has text, so it stays in the list ahead
            // of the coupon entry.
            if ((messageLoyalty != null)
                    && (messageLoyalty.untranslatableText != null)
                    && (messageLoyalty.untranslatableText.Length > 0))
            {
                seqNr++;
                TextEntry[] textEntriesJSON2 = new TextEntry[textEntriesJSON.Length + 1];
                seqNr = -1;
                foreach (TextEntry texts in textEntriesJSON)
                {
                    seqNr++;
                    textEntriesJSON2[seqNr] = texts;
                }
                seqNr++;
                try
                {
                    // This count uses textEntryAddItems, the refreshed texts, while the coupon
                    // entry below counts textEntriesJSON, which already includes any loyalty
                    // entry.
                    _TextEntryLoyalty.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length)
                                                + (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1;
                }
                catch { }

                textEntriesJSON2[seqNr] = _TextEntryLoyalty;

                textEntriesJSON = textEntriesJSON2;
            }

            seqNr++;
            messageCoupon.translatableTextParams = emptystringJSON;
            // With a positive amount, the message shows the total of all Cheque entries in whole
            // units via integer division: 5000 + 2500 gives "-75 din". An error that starts with
            // "*" is not empty, so it takes the second branch, which shows any accepted total
            // followed by the error and the id.
            if (amount > 0)
            {
                int amountCheck = 0;
                foreach (var vouchertype in PaymentTypeAmount)
                {
                    if (vouchertype.Name == PaymentsSCO.Cheque)
                    {
                        amountCheck += vouchertype.Amount;
                    }
                }

                messageCoupon.untranslatableText = error_coupon.Length == 0 ? "VAUCER :   -" + (amountCheck / 100).ToString() + " din" : (amountCheck > 0 ? "VAUCER :   -" + (amountCheck / 100).ToString() + " din ... " : " ") + error_coupon + " (" + voucherID + ")";
            }
            else
            {
                // This branch covers coupons and vouchers with amount 0. It shows the registered
                // coupon number, or the error followed by the id.
                messageCoupon.untranslatableText = error_coupon.Length == 0 ? "Prijavljen broj kupona : " + voucherID : error_coupon + " (" + voucherID + ")";
            }

            messageCoupon.translatableTextKey = string.Empty;

            _TextEntryCoupon.message = messageCoupon;
            _TextEntryCoupon.position = "2";
            _TextEntryCoupon.seqNr = seqNr;

            TextEntry[] textEntriesJSON1 = new TextEntry[textEntriesJSON.Length + 1];
            seqNr = -1;
            foreach (TextEntry texts in textEntriesJSON)
            {
                seqNr++;
                textEntriesJSON1[seqNr] = texts;
            }
            seqNr++;
            try
            {
                // Items plus the texts already in the list plus one. With 3 items, 2 texts and a
                // loyalty entry, the coupon seqNr is 7.
                _TextEntryCoupon.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length)
                                            + (textEntriesJSON == null ? 0 : textEntriesJSON.Length) + 1;
            }
            catch { }
            textEntriesJSON1[seqNr] = _TextEntryCoupon;


            Transaction openTransaction = new Transaction();
            openTransaction.cancelled = false;
            openTransaction.change = 0;
            openTransaction.itemEntries = itemEntriesJSON;
            openTransaction.textEntries = textEntriesJSON1;
            openTransaction.tenderEntries = emptyTenderEntryJSON;

            // Uses the exact, unrounded difference, so an overpayment from vouchers can make it
            // negative.
            openTransaction.remainingAmount = (int)amountTotal1 - (int)amountPayedSoFar;
            // Vouchers reduce the reported total as well as counting as paid. totalWithTax is
            // 12345 minus 5000 = 7345 after one 5000 voucher.
            openTransaction.totalWithTax = (int)amountTotal1 - AmountVoucher;
            openTransaction.transactionId = "0";

            POSStatus POSStatus = new POSStatus();
            // Only this reply allows another coupon. The other handlers in this file set
            // addCouponAllowed to false.
            POSStatus.addCouponAllowed = true;
            POSStatus.addEtopupAllowed = true;
            POSStatus.addItemAllowed = true;
            POSStatus.addVoucherAllowed = true;
            POSStatus.customerCardAllowed = true;
            POSStatus.finishedTransaction = null;
            POSStatus.openTransaction = openTransaction;
            POSStatus.preparePaymentAllowed = true;
            POSStatus.status = transactionCollectionSCO.PosStatusStatus;
            POSStatus.tenderDescriptors = null;
            POSStatus.unpreparePaymentAllowed = true;
            POSStatus.voidTransactionAllowed = true;




            MessageJSON Message = new MessageJSON();
            // The client message carries the ASCII-reduced error, which is empty on plain success.
            Message.untranslatableText = error_coupon;
            Message.translatableTextParams = emptystringJSON;
            Message.translatableTextKey = string.Empty;

            ResponceaaddSimpleCouponData responceData = new ResponceaaddSimpleCouponData();
            responceData.POSStatus = POSStatus;
            responceData.Result = (error_coupon.Length == 0) || (error_coupon.StartsWith("*")) ? "IFC_OK" : "IFC_ERROR_OTHER";
            responceData.Message = Message;

            ResponceaddSimpleCoupon jsonResponsdata = new ResponceaddSimpleCoupon();
            jsonResponsdata.Data = responceData;
            jsonResponsdata.Request = "addSimpleCoupon";
            string out_ResponseStatus = JsonConvert.SerializeObject(jsonResponsdata);
            return out_ResponseStatus.Length.ToString() + "\n" + out_ResponseStatus;
        }
        #endregion

        #endregion

    }
}
