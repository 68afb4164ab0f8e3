/*
 * Declares the outcome of a cards-server activation, a category of card payment, and a facade over
 * activation, the cards-server result and report building.
 */
using System;
using System.Windows.Forms;
using System.Collections.Specialized;

using System.Data.SqlClient;

using Albeno.SeniorCardAPI;
using Albeno.Pos.CardsServer;
using Albeno.Pos.Discounts;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    internal enum CardsServerActivation
    {
        Cancel,
        ActivateOnly,
        Ok
    }

    internal enum CardPaymentType
    {
        Limit,
        PersonalPayments,
        Other
    }

    internal interface ICardsResultFacade
    {
        CardsServerActivation CardActivate();
        ICardsServerResult CardsResult();
        StringCollection TransactionReport(Card card, Guid guid, CardPaymentParameters payments, InternalCardDiscountManager internalCardDiscountManager);
        /// <summary>
        /// The two report methods here have the same signatures as those on
        /// ICardsTransactionReport. This one returns a StringCollection, so callers should use the
        /// returned collection rather than assume the input was changed.
        /// </summary>
        StringCollection CashierTransactionReport(StringCollection report, Card card, CardPaymentParameters payments);
    }
}
