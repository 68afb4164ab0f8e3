/*
 * Static builders for NcrXmlMessage objects sent to the self-checkout screen, plus a few helpers
 * for the same flow. Each builder follows one order: WithID, then BeginMessageB2 with the message
 * name, then the fields, then EndMessage before the message is returned. The helpers read a
 * loyalty account balance, remove a bar code coupon from both a modifier manager and a list, frame
 * a string as length-prefixed bytes, and map one payment enum onto its MITAVEL counterpart. The
 * TenderException builders for abort, cancel and dialog share one private generator that writes
 * only the optional fields it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MITAVEL;
using System.Collections;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Discounts;
using VR_API;
using System.Net.Sockets;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using ESIR_API;
using Albeno.Pos.Devices.ThermalPrinter;
using System.Xml.Linq;
using ProfitAppAPIv2;

namespace Albeno.Pos.SCO
{ 
    class NCR_SCO
    {
        /// <summary>
        /// generate NCRxml Message
        /// </summary>
        /// <param name="loyaltyCardNumber">loyaltyCardNumber</param>
        /// <param name="error">error</param>
        /// <param name="disableTenderType">disableTenderType</param>
        /// <returns>NcrXmlMessage</returns>
        public static NcrXmlMessage LoyaltyCardB2(string loyaltyCardNumber, string error, bool disableTenderType)
        {
            // error must not be null, because its Length is read. An empty string means success.
            OnLogger.OnDebugLog(string.Format("generating NcrXmlMessage LoyaltyCardB2. loyaltyCardNumber = {0}, error = {1}, disableTenderType = {2}", loyaltyCardNumber, error, disableTenderType));
            NcrXmlMessage msgLoyalty = new NcrXmlMessage();
            msgLoyalty.WithID();
            msgLoyalty.BeginMessageB2("LoyaltyCard");
            msgLoyalty.StringField("AccountNumber", loyaltyCardNumber);
            // Status is derived only from the error text. Empty gives "1"; any text gives "0".
            msgLoyalty.StringField("Status", (error.Length == 0 ? "1" : "0"));
            msgLoyalty.StringField("CardType", "loyalty");
            // Message.1 and Destination.1 are written only on failure, and the error text is
            // addressed to the customer.
            if (error.Length != 0)
            {
                msgLoyalty.StringField("Message.1", error);
                msgLoyalty.StringField("Destination.1", "customer");
            }
            // When asked, the IDEAPoints tender is named for disabling. Otherwise the field is
            // left out entirely.
            if (disableTenderType)
            {
                msgLoyalty.StringField("DisableTenderType", "IDEAPoints");
            }
            // The message is closed before it is returned, so callers receive a finished message.
            msgLoyalty.EndMessage();
            return msgLoyalty;
        }

        //from valid part for check of account is has a value for redemptions
        /// <summary>
        /// redemption point check
        /// </summary>
        /// <param name="loyaltyCardValidator">ILoyaltyCardValidator</param>
        /// <returns>decimal</returns>
        public static decimal RedemptionPoints(ILoyaltyCardValidator loyaltyCardValidator)
        {
            // Each link of the chain is checked in turn, from validator to response to summary to
            // balance. Any missing link returns 0, so a caller cannot tell a missing card from an
            // empty account.
            OnLogger.OnDebugLog("RedemptionPoints check on ILoyaltyCardValidator");
            if (loyaltyCardValidator == null)
            {
                return 0;
            }
            if (loyaltyCardValidator.LoyaltyCardInfoResponse == null)
            {
                return 0;
            }
            if (loyaltyCardValidator.LoyaltyCardInfoResponse.AccountSummary == null)
            {
                return 0;
            }
            if (loyaltyCardValidator.LoyaltyCardInfoResponse.AccountSummary.balance == null)
            {
                return 0;
            }
            decimal redeem = 0;
            // A failure while reading the amount is logged and treated as a zero balance instead
            // of being rethrown.
            try
            {
                redeem = loyaltyCardValidator.LoyaltyCardInfoResponse.AccountSummary.balance.amount;
            }
            catch (Exception ex)
            {
                OnLogger.OnDebugLog("RedemptionPoints check exception.", ex);
                redeem = 0;
            }
            // The logged value is the one returned, 0 included.
            OnLogger.OnDebugLog(string.Format("RedemptionPoints check done. redeem = {0}", redeem));
            return redeem;
        }

        /// <summary>
        /// generate data needed for fiscal printer mode
        /// </summary>
        /// <returns>NcrXmlMessage</returns>
        public static NcrXmlMessage DataNeededFiscalB2()
        {
            // Builds a fixed Type 4 prompt with six buttons. Nothing in it depends on input, so
            // every call yields the same fields.
            NcrXmlMessage msgDataNeededOptions = new NcrXmlMessage();
            msgDataNeededOptions.WithID();
            msgDataNeededOptions.BeginMessageB2("DataNeeded");
            msgDataNeededOptions.IntegerField("Type", "4");
            msgDataNeededOptions.IntegerField("Id", "1");
            msgDataNeededOptions.StringField("TopCaption.1", "Fiskalni printer");
            msgDataNeededOptions.StringField("TopCaption.TableName.1", "POSMessages");
            msgDataNeededOptions.StringField("DetailedInstruction.1", "Odaberite opciju fiskalnog printera");
            msgDataNeededOptions.StringField("DetailedInstruction.TableName.1", "POSMessages");
            msgDataNeededOptions.IntegerField("Mode", "1");

            // ButtonData.n pairs with ButtonText.n and ButtonText.TableName.n by the same index n.
            // Adding or removing a button means changing all three under one number.
            msgDataNeededOptions.StringField("ButtonData.1", "X"); //"X izvestaj"
            msgDataNeededOptions.StringField("ButtonData.2", "Z"); //"Z izvestaj"
            msgDataNeededOptions.StringField("ButtonData.3", "KV+"); //"Letnje racunanje vremena"
            msgDataNeededOptions.StringField("ButtonData.4", "KV-"); //"Zimsko racunanje vremena"
            msgDataNeededOptions.StringField("ButtonData.5", "PI"); //"Periodicni izvestaj"
            msgDataNeededOptions.StringField("ButtonData.6", "PZ"); //"Predaja pazara/odjava kasira"

            msgDataNeededOptions.StringField("ButtonText.1", "X izvestaj");
            msgDataNeededOptions.StringField("ButtonText.TableName.1", "POSMessages");
            msgDataNeededOptions.StringField("ButtonText.2", "Z izvestaj");
            msgDataNeededOptions.StringField("ButtonText.TableName.2", "POSMessages");
            msgDataNeededOptions.StringField("ButtonText.3", "Letnje racunanje vremena");
            msgDataNeededOptions.StringField("ButtonText.TableName.3", "POSMessages");
            msgDataNeededOptions.StringField("ButtonText.4", "Zimsko racunanje vremena");
            msgDataNeededOptions.StringField("ButtonText.TableName.4", "POSMessages");
            msgDataNeededOptions.StringField("ButtonText.5", "Periodicni izvestaj");
            msgDataNeededOptions.StringField("ButtonText.TableName.5", "POSMessages");
            msgDataNeededOptions.StringField("ButtonText.6", "Predaja pazara/odjava kasira");
            msgDataNeededOptions.StringField("ButtonText.TableName.6", "POSMessages");

            // Card reader and scanner input are switched off by these two flags, so only the
            // buttons are offered for this prompt.
            msgDataNeededOptions.IntegerField("EnableMSR", "0");
            msgDataNeededOptions.IntegerField("EnableScanner", "0");
            msgDataNeededOptions.EndMessage();
            return msgDataNeededOptions;
        }

        /// <summary>
        /// generate DataNeeded with OK - Exit button and output a message to screen on SCO mode
        /// </summary>
        /// <param name="message">string</param>
        /// <param name="caption">string</param>
        /// <returns>NcrXmlMessage</returns>
        public static NcrXmlMessage DataNeededOkB2(string message, string caption)
        {
            // Same Type 4 frame as the fiscal prompt but with no button fields. caption and
            // message are passed through unchanged and looked up in the POSMessages table.
            NcrXmlMessage msgDataNeeded = new NcrXmlMessage();
            msgDataNeeded.WithID();
            msgDataNeeded.BeginMessageB2("DataNeeded");
            msgDataNeeded.IntegerField("Type", "4");
            msgDataNeeded.IntegerField("Id", "1");
            msgDataNeeded.StringField("TopCaption.1", caption);
            msgDataNeeded.StringField("TopCaption.TableName.1", "POSMessages");
            msgDataNeeded.StringField("DetailedInstruction.1", message);
            msgDataNeeded.StringField("DetailedInstruction.TableName.1", "POSMessages");
            msgDataNeeded.IntegerField("Mode", "1");
            msgDataNeeded.IntegerField("EnableMSR", "0");
            msgDataNeeded.IntegerField("EnableScanner", "0");
            msgDataNeeded.EndMessage();
            return msgDataNeeded;
        }

        /// <summary>
        /// generate DataNeedFiscalOnPeriodB2
        /// </summary>
        /// <param name="id">string</param>
        /// <param name="caption">string</param>
        /// <returns>NcrXmlMessage</returns>
        public static NcrXmlMessage DataNeededFiscalOnPeriodB2(string id, string caption)
        {
            // Type 3 prompt with a keypad. Unlike the other DataNeeded builders, its Id comes from
            // the caller, and the one caption fills both the top and bottom captions.
            NcrXmlMessage msgDataNeeded = new NcrXmlMessage();
            msgDataNeeded.WithID();
            msgDataNeeded.BeginMessageB2("DataNeeded");
            msgDataNeeded.IntegerField("Type", "3");
            msgDataNeeded.IntegerField("Id", id);
            msgDataNeeded.StringField("TopCaption.1", caption);
            msgDataNeeded.StringField("TopCaption.TableName.1", "POSMessages");
            msgDataNeeded.StringField("BottomCaption.1", caption);
            msgDataNeeded.StringField("BottomCaption.TableName.1", "POSMessages");
            msgDataNeeded.IntegerField("Keypad", "1");
            // The mask has twelve positions and MinInputLength is 12. If the expected input length
            // changes, both must be changed together.
            msgDataNeeded.StringField("InputMask", "999999999999");
            msgDataNeeded.IntegerField("MinInputLength", "12");
            msgDataNeeded.IntegerField("Mode", "1");
            msgDataNeeded.IntegerField("EnableMSR", "0");
            msgDataNeeded.IntegerField("EnableScanner", "0");
            msgDataNeeded.EndMessage();
            return msgDataNeeded;
        }

        #region b2 for super card

        /// <summary>
        /// generate an exception on the payment with a string message linked to a transaction 
        /// </summary>
        /// <param name="message">string</param>
        /// <returns>NcrXmlMessage</returns>
        public static NcrXmlMessage TransactionExceptionSuperCardPaymentExceptionB2(string message)
        {
            // The message goes to both destinations, unlike the loyalty error, which is sent to
            // the customer only.
            OnLogger.OnDebugLog(string.Format("generating NcrXmlMessage TransactionExceptionSuperCardPaymentExceptionB2. message = {0}", message));
            NcrXmlMessage msgDataNeeded = new NcrXmlMessage();
            msgDataNeeded.WithID();
            msgDataNeeded.BeginMessageB2("TransactionException");
            msgDataNeeded.StringField("Message.1", message);
            msgDataNeeded.StringField("Destination.1", "both");
            msgDataNeeded.IntegerField("ExceptionType", "0");
            msgDataNeeded.IntegerField("ExceptionId", "1");
            msgDataNeeded.EndMessage();
            return msgDataNeeded;
        }

        #endregion

        #region idea point receipt

        /// <summary>
        /// generate idea point manual tender receipt
        /// </summary>
        /// <returns>NcrXmlMessage</returns>
        public static NcrXmlMessage TenderExceptionManualTenderB2()
        {
            // Built directly with fixed values (ExceptionType 3, ExceptionId 1, tender
            // IDEAManualTender) rather than through TenderExceptionGenerateB2, so the tender type
            // cannot be chosen by the caller.
            NcrXmlMessage msgDataNeeded = new NcrXmlMessage();
            msgDataNeeded.WithID();
            msgDataNeeded.BeginMessageB2("TenderException");
            msgDataNeeded.StringField("TenderType", "IDEAManualTender");
            msgDataNeeded.IntegerField("ExceptionType", "3");
            msgDataNeeded.IntegerField("ExceptionId", "1");
            msgDataNeeded.EndMessage();
            return msgDataNeeded;
        }

        /// <summary>
        /// generate idea point abort tender receipt
        /// </summary>
        /// <param name="tenderType">string</param>
        /// <param name="message">string</param>
        /// <returns>NcrXmlMessage</returns>
        public static NcrXmlMessage TenderExceptionIdeaPointsAbortB2(string tenderType, string message)
        {
            OnLogger.OnDebugLog(string.Format("generating NcrXmlMessage TenderExceptionIdeaPointsAbortB2. tenderType = {0}, message = {1}", tenderType, message));
            // ExceptionType 0 and ExceptionId 0. An empty or null message leaves Message.1 out,
            // and Data.1 is always left out.
            return TenderExceptionGenerateB2(tenderType, "0", "0", message, string.Empty);
        }

        /// <summary>
        /// generate idea point cancel tender receipt
        /// </summary>
        /// <param name="tenderType">string</param>
        /// <returns>NcrXmlMessage</returns>
        public static NcrXmlMessage TenderExceptionIdeaPointsCancelB2(string tenderType)
        {
            OnLogger.OnDebugLog(string.Format("generating NcrXmlMessage TenderExceptionIdeaPointsCancelB2. tenderType = {0}", tenderType));
            // ExceptionType 0 and ExceptionId 13, with neither Message.1 nor Data.1.
            return TenderExceptionGenerateB2(tenderType, "0", "13", string.Empty, string.Empty);
        }

        /// <summary>
        /// generate idea point dialog tender receipt
        /// </summary>
        /// <param name="tenderType">string</param>
        /// <param name="redemptionAmount">string</param>
        /// <returns>NcrXmlMessage</returns>
        public static NcrXmlMessage TenderExceptionIdeaPointsDialogB2(string tenderType, string redemptionAmount)
        {
            OnLogger.OnDebugLog(string.Format("generating NcrXmlMessage TenderExceptionIdeaPointsDialogB2. tenderType = {0}, redemptionAmount = {1}", tenderType, redemptionAmount));
            // ExceptionType 1 and ExceptionId 2. The amount text goes into Data.1 and is omitted
            // if null or empty.
            return TenderExceptionGenerateB2(tenderType, "1", "2", string.Empty, redemptionAmount);
        }

        /// <summary>
        /// generation of idea point receipt
        /// </summary>
        /// <param name="tenderType">string</param>
        /// <param name="exceptionType">string</param>
        /// <param name="exceptionId">string</param>
        /// <param name="message1">string</param>
        /// <param name="data1">string</param>
        /// <returns>NcrXmlMessage</returns>
        private static NcrXmlMessage TenderExceptionGenerateB2(string tenderType, string exceptionType, string exceptionId, string message1, string data1)
        {
            // TenderType is always written, even when empty. Each other field is written only when
            // its argument is neither null nor empty, so passing string.Empty is how a caller
            // skips a field.
            NcrXmlMessage dataNeeded = new NcrXmlMessage();
            dataNeeded.WithID();
            dataNeeded.BeginMessageB2("TenderException");
            dataNeeded.StringField("TenderType", tenderType);
            if (!string.IsNullOrEmpty(exceptionType))
            {
                dataNeeded.IntegerField("ExceptionType", exceptionType);
            }
            if (!string.IsNullOrEmpty(exceptionId))
            {
                dataNeeded.IntegerField("ExceptionId", exceptionId);
            }
            if (!string.IsNullOrEmpty(message1))
            {
                dataNeeded.StringField("Message.1", message1);
            }
            if (!string.IsNullOrEmpty(data1))
            {
                dataNeeded.StringField("Data.1", data1);
            }
            dataNeeded.EndMessage();
            return dataNeeded;
        }

        /// <summary>
        /// remove barcode coupon
        /// </summary>
        /// <param name="manager">ReceiptModifiersManager</param>
        /// <param name="coupons">IList of string</param>
        /// <param name="couponremove">string</param>
        public static void RemoveBarCodeCoupon(ReceiptModifiersManager manager, IList<string> coupons, string couponremove)
        {
            // Both start at -1. position is bumped before the comparison, so the first element is
            // position 0 and index stays -1 when nothing matches.
            int index = -1;
            int position = -1;

            // Only the first exact, case-sensitive match is found. With coupons A, B, A and
            // couponremove A, index is 0 and the list becomes B, A.
            foreach (string s in coupons)
            {
                position++;
                if (couponremove == s)
                {
                    index = position;
                    break;
                }
            }
            // Deactivation does not depend on the list search. Any non-empty code is deactivated
            // in the manager even if it was never in the list, and couponremove must not be null.
            if (couponremove.Length > 0)
            {
                manager.Deactivate(couponremove);
            }
            // Only one entry is removed, so duplicates of the same code stay in the list.
            if (index != -1)
                coupons.RemoveAt(index);
        }

        /// <summary>
        /// prepare byte type array for format of bypos string for print to card printer
        /// </summary>
        /// <param name="message">string</param>
        /// <param name="header">string</param>
        /// <returns>byte[]</returns>
        public static byte[] PrepareBytes(string message, string header)
        {
            // Empty messages are framed and returned but not logged.
            if (message.Length > 0)
            {
                Logger.Log.InfoFormat("#<<BYPOS >> sent ({0}) = {1}", header, message);
            }
            // The length prefix counts UTF-8 bytes, not characters, so a two-byte character such
            // as č adds 2 to it.
            byte[] bytesMessage = Encoding.UTF8.GetBytes(message);
            // BitConverter writes the int in machine byte order. On a little-endian machine the
            // reverse gives a big-endian four-byte prefix, so a 5-byte message is preceded by 00
            // 00 00 05.
            byte[] bytesMessageLength = BitConverter.GetBytes(bytesMessage.Length);
            Array.Reverse(bytesMessageLength);
            // The reversed length comes first and the message bytes follow, joined by
            // NcrMessages.Combine.
            byte[] bytesWithLength = NcrMessages.Combine(bytesMessageLength, bytesMessage);
            return bytesWithLength;
        }


        /// <summary>
        /// convert payment enum type PaymentsSCO to MITAVEL.PaymentsSCO
        /// </summary>
        /// <param name="paymentsSco">PaymentsSCO</param>
        /// <returns>MITAVEL.PaymentsSCO</returns>
        public static MITAVEL.PaymentsSCO PaymentTypeScoConverter(PaymentsSCO paymentsSco)
        {
            // Only Card and Cheque map by name. Every other value of the local enum becomes
            // MITAVEL Cash.
            if (paymentsSco == PaymentsSCO.Card)
            {
                return MITAVEL.PaymentsSCO.Card;
            }
            else if (paymentsSco == PaymentsSCO.Cheque)
            {
                return MITAVEL.PaymentsSCO.Cheque;
            }
            else
            {
                return MITAVEL.PaymentsSCO.Cash;
            }
        }

        #endregion
    }
}
