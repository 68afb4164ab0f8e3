/*
 * Defines the codes for logged receipt-processing steps and the interface that writes them. Each
 * logging call pairs a free-form Int16 type with an ILogOnPosType code. The overloads differ in
 * the payload that goes with the code: a name, a raw input string with or without a count, one or
 * several StringCollection documents, or a ReceiptItemCollection with its Errors. The codes fall
 * into three prefix groups, MLP_, UBP_ and MSKEN_, and several of them come as START and STOP
 * pairs around one operation.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Collections.Specialized;

using Albeno.Pos.Configuration;

namespace Albeno.Pos
{
    /// <summary>
    /// Values are implicit and follow declaration order, from MLP_RECEIPT_RECOVER at 0 to
    /// MSKEN_FRAUDMANAGEMENT_FULLBASKET_CHECK at 65. Adding a member anywhere except at the end
    /// renumbers every later code, which changes any integer that has been stored or logged.
    /// </summary>
    internal enum ILogOnPosType
    {
        MLP_RECEIPT_RECOVER,
        MLP_RECEIPT_START,
        MLP_LOYALTY_INPUT,
        MLP_LOYALTY_INPUT_CHECK_ITEM,
        MLP_ITEM_INPUT,
        MLP_ITEM_AUTO_COVER_INPUT,
        MLP_ITEM_AUTO_COVER_DELETE,
        MLP_SHORTCUT_INPUT,
        MLP_ITEM_VOID,
        MLP_ITEM_VOID_ALL,
        MLP_QUANTITY_INPUT,
        MLP_COUPON_FORM_IN,
        MLP_COUPON_INPUT,
        MLP_COUPON_FORM_OUT,
        MLP_COUPON_DELETED,
        MLP_GRATIS_INPUT,
        MLP_GRATIS_DELETE,
        MLP_GENERATE_VRECEIPT_PDF_START,
        MLP_GENERATE_VRECEIPT_PDF_STOP,
        MLP_SEND_VRECEIPT_PDF_START,
        MLP_SEND_VRECEIPT_PDF_STOP,
        MLP_BESTBEFORESCALES_START,
        MLP_BESTBEFORESCALES_STOP,
        MLP_FORCED_DISCOUNT_START,
        MLP_FORCED_DISCOUNT,
        MLP_FORCED_DISCOUNT_STOP,
        MLP_PAYMENT_IN,
        MLP_PAYMENT_EXIT,
        MLP_CASH_CANCEL_ON_C,
        MLP_CASH_IN,
        MLP_CASH_IN_VOIDED,
        MLP_PAYMENT_LIST_ADD,
        MLP_PAYMENT_LIST_DELETE,
        MLP_EFT_START,
        MLP_EFT_STOP,
        MLP_LOYALTY_SERVICE_PAYMENT_START,
        MLP_LOYALTY_SERVICE_PAYMENT_STOP,
        MLP_CASH_AMOUNT_IN,
        MLP_RECEIPT_END,
        MLP_RECEIPT_NONFISCAL_INFO,
        MLP_SUPERCARD_NONFISCAL_INFO,
        UBP_NONFISCAL_INFO,
        UBP_ULAZ,
        UBP_ECHO_START,
        UBP_KOD_INPUT,
        UBP_IZNOS_ZA_UPLATU,
        UBP_IZNOS_ZA_UPLATU_IZNOS,
        UBP_IZNOS_ZA_UPLATU_PROCENAT,
        UBP_PROVERA_UPLATNICA_START,
        UBP_PROVERA_UPLATNICA_STOP,
        UBP_AUTORIZACIJA_UPLATNICA_START,
        UBP_AUTORIZACIJA_UPLATNICA_STOP,
        UBP_SLEDECA_UPLATNICA,
        UBP_DUGME_NAPLATA,
        UBP_TRANSAKCIJA_KRAJ,
        UBP_IZLAZ,
        MSKEN_CLOSESHOPPING,
        MSKEN_CLOSESHOPPING_GETITEMS,
        MSKEN_FRAUDMANAGEMENT,
        MSKEN_FRAUDMANAGEMENT_OPENBASKET,
        MSKEN_FRAUDMANAGEMENT_CLOSEBASKET,
        MSKEN_FRAUDMANAGEMENT_GETBASKET,
        MSKEN_FRAUDMANAGEMENT_RESCANBASKET,
        MSKEN_FRAUDMANAGEMENT_FINISH,
        MSKEN_FINISHSHOPPING,
        MSKEN_FRAUDMANAGEMENT_FULLBASKET_CHECK
    }

    internal interface ILogOnPos
    {
        void LoyaltyScan(Int32 itemsCount, String input);
        /// <summary>
        /// Unlike the other ItemInput overload, this one takes an error string and a shortcut-input
        /// object instead of a name and an ILogOnPosType code.
        /// </summary>
        void ItemInput(Int16 type, Decimal count, String input, String error, LogOnPosShortCutInput logShortCutInput);
        void ActionLog(String name, Int16 type, ILogOnPosType logOnPosType);
        /// <summary>
        /// Overload for several documents at once; the next overload takes a single
        /// StringCollection.
        /// </summary>
        void ActionLogStringCollection(IList<StringCollection> documents, Int16 type, ILogOnPosType logOnPosType);
        void ActionLogStringCollection(StringCollection documents, Int16 type, ILogOnPosType logOnPosType);
        void ActionLogReceiptItemCollection(ReceiptItemCollection collection, Int16 type, ILogOnPosType logOnPosType, Errors error);
        void ItemInput(String name, Int16 type, Decimal count, String input, ILogOnPosType logOnPosType);
        void ActionLogInput(String name, Int16 type, ILogOnPosType logOnPosType, String input);
        void ActionLogInput(String name, Int16 type, ILogOnPosType logOnPosType, String input, Decimal count);
    }
}
