/*
 * Holds one terminal transaction log row as mutable properties. Ok stays false until a retriever
 * sets it, and until then the other properties keep their defaults of 0, null or
 * DateTime.MinValue.
 */
using System;

namespace Albeno.Pos.Devices
{
    class PosTransactionParameters
    {
        internal bool Ok { get; set; }
        internal int TransactionId { get; set; }
        internal string TransactionName { get; set; }
        internal string CardType { get; set; }
        internal string CardNumber { get; set; }
        internal string TransactionNumber { get; set; }
        internal string AuthorizationCode { get; set; }
        /// <summary>
        /// Holds the logged Amount and Amount2 added together.
        /// </summary>
        internal decimal Amount { get; set; }
        internal DateTime DatumVreme { get; set; }
        internal short StateError { get; set; }
        internal string TransactionIdentifier { get; set; }
        internal short Installments { get; set; }
        internal short Sequence { get; set; }
    }
}
