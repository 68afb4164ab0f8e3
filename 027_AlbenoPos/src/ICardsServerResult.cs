/*
 * Exposes a cards-server outcome: the Card, a carder string, two Guids, loyalty discounts, and an
 * ICardsTransactionReport that builds per-transaction and cashier report lines.
 */
using System;
using System.Collections.Specialized;

using Albeno.Pos.CardsServer;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    internal interface ICardsServerResult
    {
        Card CardsServer { get; }
        string CarderGet { get; }
        Guid Guid { get; }
        Guid CardGuid { get; }
        /// <summary>
        /// The report builder is settable, so it can be replaced after the result has been created.
        /// </summary>
        ICardsTransactionReport TransactionReport { get; set; }
        LoyaltyDiscounts LoyaltyDiscounts { get; }
    }

    internal interface ICardsTransactionReport
    {
        StringCollection TransactionReport(Card card, Guid guid, CardPaymentParameters payments, InternalCardDiscountManager internalCardDiscountManager);
        StringCollection CashierTransactionReport(StringCollection report, Card card, CardPaymentParameters payments);
    }
}
