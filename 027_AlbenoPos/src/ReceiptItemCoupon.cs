/*
 * Builds a coupon line for a receipt that is not a sold item.
 */
using Albeno.Pos.Devices;
using System;

namespace Albeno.Pos
{
    class ReceiptItemCoupon : IReceiptItemStatus
    {
        public ReceiptItem AddNonItemCoupon(string buffer, string info)
        {
            ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
            ReceiptItem item = ReceiptObjectsFactory.Instance.CreateItem();

            record.Barcode = buffer;
            item.ItemStatusType = ReceiptItemStatusType.Coupon;

            // info is appended directly with no separator. For example, buffer "123" and info " x"
            // give "KUPON: 123 x".
            string coupons = String.Format("{0}: {1}{2}", "KUPON", buffer, info);
 
            TradeItem fiscal = new TradeItem(coupons, buffer);
            record.Fiscal = fiscal;
            // Count 1 with every price and discount set to 0, so the coupon line adds nothing to
            // the total.
            record.Count = 1;
            record.Off = 0;
            record.OriginOff = 0;
            record.OffKpos = 0;
            record.Price = 0;
            record.Fiscal.Price = 0;
            // AcModel is set to -1 on both the record and the item.
            record.AcModel = -1;
            item.AcModel = -1;

            item.Record = record;
            item.Fiscal = item.Record.Fiscal.Copy();
            item.Count = 1;

            return item;
        }
    }
}
