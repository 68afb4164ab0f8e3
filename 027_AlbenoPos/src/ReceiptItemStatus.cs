/*
 * Enums for packaging level and for item-versus-coupon status, and a contract that adds a non-item
 * coupon ReceiptItem from a buffer and info text.
 */
using System;
using System.Data.SqlClient;

namespace Albeno.Pos
{
    internal enum ReceiptItemPackagingStatusType
    {
        None,
        PrimaryPackaging,
        SecondaryPackaging
    }

    internal enum ReceiptItemStatusType
    {
        Item,
        Coupon
    }

    internal interface IReceiptItemStatus
    {
        ReceiptItem AddNonItemCoupon(String buffer, String info);
    }
}
