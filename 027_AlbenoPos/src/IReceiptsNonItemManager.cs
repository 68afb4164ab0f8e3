/*
 * Adds or voids non-item receipt entries given as a buffer string, marked as item or coupon by
 * ReceiptItemStatusType.
 */
using System;
using System.Data.SqlClient;

using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    internal interface IReceiptsNonItemManager
    {
        void AddNonItem(String buffer, ReceiptItemStatusType statusType, String info);
        void VoidNonItems(String buffer, ReceiptItemStatusType statusType);
    }
}
