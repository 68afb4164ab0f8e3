/*
 * Declares enums and small contracts for API-driven receipt steps. These cover running a request
 * keyed by a receipt Guid, logging its results, producing non-fiscal slip text, generating request
 * ids and checking a card status.
 */
using System;
using System.Collections.Specialized;
using System.Data.SqlClient;

using Albeno.Pos.Devices;

namespace Albeno.Pos.ApiComponent
{
    internal enum ApiProtocolLogType
    {
        /// <summary>
        /// Numbering starts at 1, so default(ApiProtocolLogType), which is 0, matches no named
        /// member.
        /// </summary>
        StartLifeApi = 1,
        CarderRefundOnError = 2
    }

    internal enum BacksOnInsertApiType
    {
        ProfitApp,
        StartLife,
        StartLifeSlip,
        StartLifeRefunds,
        StartLifeRefundsRequestId,
        BillNoRefunds
    }

    internal enum SeniorCardModel
    {
        Null,
        OffLine,
        OnLineOnly,
        OnLineAllowOffLine
    }

    internal interface IBacksOnInsertApiErrors
    {
        Errors Execute();
    }

    internal interface ICustomNonFiscalSlipTextInsert
    {
        /// <summary>
        /// The report is passed by ref, so an implementation can add lines or replace the whole
        /// collection, and the caller sees either change.
        /// </summary>
        void PrepareNonFiscalReport(ref StringCollection report);
    }

    internal interface IDraftApiRequestCommand
    {
        DraftPropertyItemCollection ExecuteRequest(Guid receiptGuid);
        void LogResults();
        void PrintNonFiscalReceipt(IFiscal fiscal);
    }

    internal interface IDraftApiRequestLogResults
    {
        void LogResults();
    }

    /// <summary>
    /// Unlike IDraftApiRequestCommand, this returns the slip lines instead of printing them and
    /// logs through a SqlCommand that the caller supplies.
    /// </summary>
    internal interface IDraftReceiptModifierApiRequestExecutor
    {
        ReceiptModifierApiRequestError ExecuteRequest(Guid receiptGuid);
        Errors LogResults(SqlCommand command);
        StringCollection PrintNonFiscalReceipt();
    }

    public interface IRequestId
    {
        String Generate();
    }

    internal interface ISeniorCard
    {
        Errors GetStatus(String card);
        SeniorCardModel Model { get; }
    }

    public interface IStringCollectionFormatPrint
    {
        StringCollection Print();
    }
}
