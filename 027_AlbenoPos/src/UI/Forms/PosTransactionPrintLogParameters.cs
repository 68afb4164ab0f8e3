/*
 * Immutable holder of a transaction identifier, date, card type, amount and sector id, set once
 * through the constructors and read through properties.
 */
using System;

namespace Albeno.Pos.UI.Forms
{
    internal class PosTransactionPrintLogParameters
    {
        private readonly String   tid;
        private readonly DateTime date;
        private readonly String   cardType;
        private readonly decimal  amount;
        private readonly Int32    sectorId;

        /// <summary>
        /// Variant without card data: cardType becomes an empty string and amount becomes zero.
        /// </summary>
        internal PosTransactionPrintLogParameters(string tid, DateTime date, Int32 sectorId)
            : this(tid, date, string.Empty, 0, sectorId)
        {
        }

        internal PosTransactionPrintLogParameters(string tid, DateTime date, string cardType, decimal amount, Int32 sectorId)
        {
            this.tid      = tid;
            this.date     = date;
            this.cardType = cardType;
            this.amount   = amount;
            this.sectorId = sectorId;
        }

        internal string TID
        {
            get { return tid; }
        }

        internal DateTime Date
        {
            get { return date; }
        }

        internal string CardType
        {
            get { return cardType; }
        }

        internal decimal Amount
        {
            get { return amount; }
        }

        internal Int32 SectorId
        {
            get { return sectorId; }
        }
    }
}
