/*
 * Restores vouchers used by payments to Active through the on-line voucher service.
 * VoucherStatusRevert walks a payment collection and, for each payment, first reverts any attached
 * LoyaltyVoucher through LoyaltyVoucherParserFactory. It then looks for a tag 827 buffer and hands
 * it to Change, which reverts it through VoucherSevenParserFactory only when its shape matches the
 * payment's configured transaction id. A false from any step makes the overall result false.
 */
using System;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;

namespace Albeno.Pos.UI.Forms
{
    internal class OnLineVoucherStatusChanger
    {
        /// <summary>
        /// Only two shapes qualify: 27 characters starting "71" paid with
        /// ExternalVoucherPosTransactionId, or 19 characters starting "72" paid with
        /// InternalVoucherPosTransactionId. The length test runs first, so Substring never sees a
        /// short string. Anything else returns true, since there is nothing to revert.
        /// </summary>
        internal static bool Change(string silent, int paymentId, Host host)
        {
            bool changeOnLine = false;
            if (silent.Length == 27 && 
                silent.Substring(0, 2) == "71" &&
                paymentId == host.User.Point.ExternalVoucherPosTransactionId)
            {
                changeOnLine = true;
            }
            if (silent.Length == 19 && 
                silent.Substring(0, 2) == "72" &&
                paymentId == host.User.Point.InternalVoucherPosTransactionId)
            {
                changeOnLine = true;
            }

            if (changeOnLine)
            {
                IVoucherSevenParser parser = VoucherSevenParserFactory.Create(silent);
                return parser.ChangeStatusOnLine(silent, LoyaltyCardHelperUtil.VoucherStatusType.Active, host, true);
            }
            return true;
        }
        internal static bool VoucherStatusRevert(PaymentCollection payments, Host host)
        {
            bool rezult = true;
            if (payments == null)
            {
                return rezult;
            }
            // Every payment is processed even after a failure, so one voucher that cannot be
            // reverted does not stop the others.
            foreach (Payment checkPayment in payments)
            {
                if(!VoucherStatusRevert(checkPayment, host))
                {
                    rezult = false;
                }
            }
            return rezult;
        }
        internal static bool VoucherStatusRevert(Payment checkPayment, Host host)
        {
            bool result = true;
            if (checkPayment == null)
            {
                return result;
            }
            if (checkPayment != null && checkPayment.LoyaltyVoucher != null)
            {
                // Later checks override earlier ones: a GarraNor sector, or one of the point's
                // on-line transaction ids, wins over the Super type chosen for id 301.
                LoyaltyVoucherType loyaltyVoucherType = LoyaltyVoucherType.Default;
                if (checkPayment.Id == 301)
                {
                    loyaltyVoucherType = LoyaltyVoucherType.Super;
                }
                if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
                {
                    loyaltyVoucherType = LoyaltyVoucherType.OnLineVoucher;
                }
                if (checkPayment.Id == host.User.Point.ExternalOnLineVoucherPosTransactionId || 
                    checkPayment.Id == host.User.Point.GiftVaucerOnLinePosTransakcija)
                {
                    loyaltyVoucherType = LoyaltyVoucherType.OnLineVoucher;
                }
                ILoyaltyVoucherParser parser = LoyaltyVoucherParserFactory.Create(checkPayment.LoyaltyVoucher.Number, loyaltyVoucherType);
                if (!parser.ChangeStatusOnLine(checkPayment.LoyaltyVoucher.Number, LoyaltyCardHelperUtil.VoucherStatusType.Active, host, true))
                {
                    result = false;
                }
            }
            try
            {
                if (checkPayment != null)
                {
                    string silent = string.Empty;
                    // If several tags carry id 827, the last one's buffer is used.
                    foreach (Payment.Tag item in checkPayment.Tags)
                    {
                        int tagId = item.Ptr.Ptr;
                        if (tagId == 827)
                        {
                            silent = item.Buffer;
                        }
                    }
                    if (silent.Length > 0 && !Change(silent, checkPayment.Id, host))
                    {
                        result = false;
                    }
                }
            }
            catch 
            {
            }
            return result;
        }
    }
}
