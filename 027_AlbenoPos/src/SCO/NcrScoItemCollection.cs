/*
 * Keeps the lines of one self-checkout transaction together with that transaction's state: id,
 * merged payment totals, card paids, a forced-void flag, super card, bar code coupon and buyer id.
 * Lines are found by their line number, and every lookup stops at the first match. Payments are
 * merged by Name and Voucher. Clear resets the lines and every piece of state, so a new
 * transaction starts with Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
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
    class NcrScoItemCollection : CollectionBase
    {
        private string transactionId = string.Empty;

        private List<PaymentTypeSCO> payments = new List<PaymentTypeSCO>();

        private Albeno.Pos.UI.Forms.Paids paidsCards;
        private bool voidOnDemand;
        private string superCard = string.Empty;
        private string barcodeCoupon = string.Empty;
        private string _buyerId = string.Empty;

        /// <summary>
        /// Null items are skipped silently, so they never reach the list.
        /// </summary>
        internal void Add(NcrScoItem item)
        {
            if (item != null)
                this.List.Add(item);
        }
        internal void Clear()
        {
            // Any exception from clearing the list is swallowed, and the state below is reset
            // either way.
            try
            {
                this.List.Clear();
            }
            catch { }
            // payments is replaced with a new list rather than emptied. A list a caller took
            // earlier from Payments keeps its old entries.
            transactionId = string.Empty; payments = new List<PaymentTypeSCO>(); paidsCards = null; voidOnDemand = false; superCard = string.Empty; barcodeCoupon = string.Empty; _buyerId = string.Empty;
        }
        /// <summary>
        /// Only the first line with this number changes. An unknown number changes nothing and
        /// reports no error.
        /// </summary>
        internal void ModifyQuantity(int redniBroj, decimal kolicina)
        {
            foreach (NcrScoItem item in this)
                if (item.REDNIBROJ == redniBroj)
                {
                    item.KOLICINA = kolicina;
                    break;
                }
        }
        /// <summary>
        /// The same for the line with this number and this bar code.
        /// </summary>
        internal void ModifyQuantity(int redniBroj, decimal kolicina, string barkod)
        {
            foreach (NcrScoItem item in this)
                if (item.REDNIBROJ == redniBroj && item.BARKOD == barkod)
                {
                    item.KOLICINA = kolicina;
                    break;
                }
        }
        /// <summary>
        /// The line is only flagged, not removed. It still shows in the indexer and Count but is
        /// skipped by GetCollectionItemCount.
        /// </summary>
        internal void Void(int redniBroj)
        {
            foreach (NcrScoItem item in this)
                if (item.REDNIBROJ == redniBroj)
                {
                    item.VOIDED = true;
                    break;
                }
        }
        /// <summary>
        /// Returns 0 for an unknown line number, the same as a line whose quantity is zero. Voided
        /// lines still report their quantity.
        /// </summary>
        internal decimal GetCount(int redniBroj)
        {
            decimal count = 0;
            foreach (NcrScoItem item in this)
                if (item.REDNIBROJ == redniBroj)
                {
                    count = item.KOLICINA;
                    break;
                }
            return count;
        }
        /// <summary>
        /// Counts lines, not quantities. Three lines with quantities 2, 5 and 1, one of them
        /// voided, give 2.
        /// </summary>
        internal int GetCollectionItemCount()
        {
            int count = 0;
            foreach (NcrScoItem item in this)
                if (!item.VOIDED)
                    count++;
            return count;
        }

        #region Setters/Getters

        internal void SetTransactionId(string id)
        {
            transactionId = id;
        }
        
        /// <summary>
        /// set the card paids of the transaction
        /// </summary>
        /// <param name="paids"></param>
        internal void SetPaidsCardToTransaction(Paids paids)
        {
            paidsCards = paids;
        }
        internal void SetBuyerId(string buyerId)
        {
            this._buyerId = buyerId;
        }
        internal void SetForcedVoid()
        {
            voidOnDemand = true;
        }
        internal void SetSuperCard(string card)
        {
            superCard = card;
        }
        internal void SetBarcodeCoupon(string barcodecoupon)
        {
            barcodeCoupon = barcodecoupon;
        }

        internal void AddPayments(PaymentTypeSCO paymentTypeSCO)
        {
            // An existing entry with the same Name and Voucher absorbs the amount, and the passed
            // object is dropped. Cash 500 then Cash 300 give one Cash entry of 800. With no match,
            // the passed object itself is stored.
            PaymentTypeSCO ps = payments.FirstOrDefault(x => x.Name == paymentTypeSCO.Name && x.Voucher == paymentTypeSCO.Voucher);
            if (ps != null)
            {
                ps.Amount += paymentTypeSCO.Amount;
            }
            else
            {
                payments.Add(paymentTypeSCO);
            }
        }

        internal void RemovePayments(PaymentTypeSCO paymentTypeSCO)
        {
            // A matching entry is reduced and kept even at zero or below, which is why
            // RemoveEmptyPayments filters by amount.
            PaymentTypeSCO ps = payments.FirstOrDefault(x => x.Name == paymentTypeSCO.Name && x.Voucher == paymentTypeSCO.Voucher);
            if (ps != null)
            {
                ps.Amount -= paymentTypeSCO.Amount;
            }
            else
            {
                payments.Remove(paymentTypeSCO);
            }
        }

        internal List<PaymentTypeSCO> RemoveEmptyPayments()
        {
            // Builds a new list of entries with Amount above zero and leaves the stored list as it
            // is. Cash 800 and Card 0 give only Cash 800.
            List<PaymentTypeSCO> paymentTypes = new List<PaymentTypeSCO>();
            if (payments != null)
            {
                foreach (PaymentTypeSCO paymentTypeSCO in payments)
                {
                    if (paymentTypeSCO.Amount > 0)
                    {
                        paymentTypes.Add(paymentTypeSCO);
                    }
                }
            }
            return paymentTypes;
        }

        internal int TotalTenderPayed()
        {
            int amount = 0;
            try
            {
                // Zero and negative entries are included here. Enumerable.Sum over ints throws on
                // overflow, and that case, like any other failure, returns 0.
                amount = payments.Sum(item => item.Amount);
            }
            catch { amount = 0; }
            return amount;
        }

        #endregion
        
        internal NcrScoItem this[int index]
        {
            get
            {
                // An index out of range returns null instead of throwing.
                if (index > -1 && index < List.Count)
                {
                    return (NcrScoItem)List[index];
                }
                return null;
            }
        }
        /// <summary>
        /// Returns the stored list itself, so changes made by a caller change the transaction's
        /// payments.
        /// </summary>
        internal List<PaymentTypeSCO> Payments
        {
            get
            {
                return payments;
            }
        }
        internal string BuyerId
        {
            get
            {
                return _buyerId;
            }
        }
        internal string TRANSACTIONID
        {
            get { return transactionId; }
        }
        internal Paids PAIDS_CARD
        {
            get { return paidsCards; }
        }
        internal bool ForcedVoid
        {
            get { return voidOnDemand; }
        }
        internal string SUPER_CARD
        {
            get { return superCard; }
        }
        internal string BARCODE_COUPON
        {
            get { return barcodeCoupon; }
        }
    }
}
