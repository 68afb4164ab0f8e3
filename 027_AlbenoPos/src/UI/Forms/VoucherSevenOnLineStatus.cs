/*
 * Carries the outcome of an on-line voucher lookup and, for accepted vouchers, the service info.
 */
using LoyaltyCardHelperUtil;

namespace Albeno.Pos.UI.Forms
{
    internal class VoucherSevenOnLineStatus
    {
        internal VoucherSevenOnLineStatus (VoucherSevenOnLineStatusType type, string error)
        {
            StatusType = type;
            Error = error;
        }
        internal VoucherSevenOnLineStatus(VoucherSevenOnLineStatusType type, string error, VoucherStatusInfo status)
            :this (type, error)
        {
            this.status = status;
        }
        /// <summary>
        /// Copies the serial number, the amount and the ValidThru month and year into a
        /// VoucherSeven, and adds the caller's id. Without info, as after the two-argument
        /// constructor, it returns a voucher with an empty Number and zero fields.
        /// </summary>
        internal VoucherSeven GetVoucherSeven(int id)
        {
            if (status == null)
            {
                return new VoucherSeven(string.Empty);
            }
            return new VoucherSeven(status.SerialNumber)
            {
                Amount = status.Amount,
                Month = status.ValidThru.Month,
                Year = status.ValidThru.Year,
                Id = id
            };
        }
        internal VoucherSevenOnLineStatusType StatusType { get; set; }
        internal string Error { get; set; }
        private VoucherStatusInfo status;
    }
}
