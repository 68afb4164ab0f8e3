/*
 * Collects voucher strings from payment tags. When all is true the factory returns
 * VoucherGiftUsed, which keeps any non-empty tag 827 value. Otherwise it returns VoucherUsed,
 * which keeps only 19-character "72" values or 27-character "71" and "73" values. Both ignore
 * other tag ids.
 */
using System.Collections.Specialized;

namespace Albeno.Pos.UI.Forms
{
    internal class VoucherUsedFactory
    {
        internal IVoucherUsed Create(bool all)
        {
            if(all)
            {
                return new VoucherGiftUsed();
            }
            else
            {
                return new VoucherUsed();
            }
        }
    }

    internal class VoucherUsed : IVoucherUsed
    {
        private readonly StringCollection vouchers;
        internal VoucherUsed()
        {
            vouchers = new StringCollection();
        }
        public void AddVoucherUsed(string  voucher, int tagId)
        {
            if (tagId != 827)
            {
                return;
            }
            // Duplicates are added again, since StringCollection does not check for them.
            if (((voucher.Length == 19) && (voucher.Substring(0, 2) == "72")) ||
                ((voucher.Length == 27) && ((voucher.Substring(0, 2) == "71") || (voucher.Substring(0, 2) == "73"))))
                vouchers.Add(voucher);
        }
        /// <summary>
        /// Returns the live collection, so later adds are visible to the caller and changes made by
        /// the caller affect this object.
        /// </summary>
        public StringCollection GetVouchers
        {
            get
            {
                return vouchers;
            }
        }
    }
    internal class VoucherGiftUsed : IVoucherUsed
    {
        private readonly StringCollection vouchers;
        internal VoucherGiftUsed()
        {
            vouchers = new StringCollection();
        }
        public void AddVoucherUsed(string voucher, int tagId)
        {
            if (tagId != 827)
            {
                return;
            }
            if (voucher.Length > 0)
               vouchers.Add(voucher);
        }
        public StringCollection GetVouchers
        {
            get
            {
                return vouchers;
            }
        }
    }
}
