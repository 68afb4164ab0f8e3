/*
 * Names the data types and the kinds of property that can be attached to a draft. It also declares
 * contracts for setting a single DraftPropertyItem and for adding a draft's property items to
 * ReceiptsStatistics.
 */
using System;
using System.Data.SqlClient;

using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    internal enum DraftDataPropertyType
    {
        Decimal,
        String,
        Bool,
        DateTime,
        Long
    }

    internal enum DraftPropertyType
    {
        ReferenceDocumentFiscal,
        ReferenceDocumentDateFiscal,
        ReceiptNumber,
        StartLifeAmountRefund,
        StartLifeDiscountItem,
        PayloadOnFiscal,
        ReceiptNumberFiscal,
        Journal
    }

    internal interface IDraftPropertyItemsReceiptsStatisticsBuild
    {
        void AddItems(ReceiptsStatistics statistics, Draft draft);
    }

    internal interface IDraftPropertyItemsSet
    {
        void ItemSet(DraftPropertyItem item);
    }
}
