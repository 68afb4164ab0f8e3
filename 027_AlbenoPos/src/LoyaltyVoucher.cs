/*
 * Holds one loyalty voucher as a value object. The number is fixed at construction and every other
 * field is set through its property. Two vouchers are equal only when all eight fields match, and
 * since Equals and GetHashCode read the same fields, equal vouchers always hash alike.
 */
using System;

namespace Albeno.Pos
{
    class LoyaltyVoucher
    {
        /// <summary>
        /// This is the only field fixed by the constructor. It may be null, which both Equals and
        /// GetHashCode handle.
        /// </summary>
        readonly string number;
        /// <summary>
        /// Defaults to Short, the first enum member, until it is set, so LoyaltyVoucherValidator
        /// then applies the short rules.
        /// </summary>
        VoucherType type;
        string serialNumber;
        decimal amount;
        DateTime validFrom;
        DateTime validTo;
        decimal minimalAmount;
        int controlDigit;

        public LoyaltyVoucher(string number)
        {
            this.number = number;
        }

        public string Number
        {
            get { return number; }
        }

        public VoucherType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        public decimal Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public decimal MinimalAmount
        {
            get { return minimalAmount; }
            set { minimalAmount = value; }
        }

        public DateTime ValidFrom
        {
            get { return validFrom; }
            set { validFrom = value; }
        }

        public DateTime ValidTo
        {
            get { return validTo; }
            set { validTo = value; }
        }

        public int ControlDigit
        {
            get { return controlDigit; }
            set { controlDigit = value; }
        }

        #region Equals

        /// <summary>
        /// Strings and the enum are compared through object.Equals, so two null numbers or serial
        /// numbers count as equal. Decimals compare by value, so 5.0 and 5.00 match.
        /// </summary>
        public bool Equals(LoyaltyVoucher other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.number, number) &&
                   Equals(other.type, type) &&
                   Equals(other.serialNumber, serialNumber) &&
                   other.amount == amount &&
                   other.validFrom.Equals(validFrom) &&
                   other.validTo.Equals(validTo) &&
                   other.minimalAmount == minimalAmount &&
                   other.controlDigit == controlDigit;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Because of the exact-type check, an instance of a derived class never equals a
            // LoyaltyVoucher, even with identical fields.
            if (obj.GetType() != typeof(LoyaltyVoucher)) return false;
            return Equals((LoyaltyVoucher)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 steps wrap on overflow instead of throwing. Each
            // step folds in the next field as result * 397 XOR its hash, so field order matters.
            // Every field except the number is mutable, so changing a voucher held as a dictionary
            // key or set member changes its hash and hides it from lookups.
            unchecked
            {
                int result = (number != null ? number.GetHashCode() : 0);
                result = (result * 397) ^ type.GetHashCode();
                result = (result * 397) ^ (serialNumber != null ? serialNumber.GetHashCode() : 0);
                result = (result * 397) ^ amount.GetHashCode();
                result = (result * 397) ^ validFrom.GetHashCode();
                result = (result * 397) ^ validTo.GetHashCode();
                result = (result * 397) ^ minimalAmount.GetHashCode();
                result = (result * 397) ^ controlDigit;
                return result;
            }
        }

        #endregion

        internal enum VoucherType { Short, Long }
    }
}
