/*
 * Holds the reply to any terminal request as one flat set of properties. ITerminalManager returns
 * it from sales, voids and day closing, so the day-end and installment members sit beside the card
 * fields.
 */
using System.Collections.Generic;

namespace PriteRio
{
    public interface IAuthorizationResponse
    {
        string ComandNumber { get; set; }
        string ComandType { get; set; }
        string MessageType { get; set; }
        string TillNo { get; set; }
        /// <summary>
        /// Kept as text, unlike InstallmentAmount, so numeric use needs parsing by the caller.
        /// </summary>
        string Amount { get; set; }
        string EncashmentCount { get; set; }
        string ReplyCode { get; set; }
        string AuthCode { get; set; }      
        string PosTransactionType { get; set; }
        string SpecialInput { get; set; }
        string TermId { get; set; }
        string Batch { get; set; }
        string TransactionCode { get; set; }
        string Pan { get; set; }
        string Date { get; set; }
        string Time { get; set; }
        string MerchantNo { get; set; }
        string PosEntyMode { get; set; }
        string PosConditionCode { get; set; }
        string CardHolderVerificationCharacter { get; set; }
        string RRN { get; set; }
        string TVR { get; set; }
        string ApplicationID { get; set; }
        string TC { get; set; }
        string ApplicationLabel { get; set; }
        string VisualHostResponse { get; set; }
        string NetworkId { get; set; }
        
        string EodTotalCount { get; set; }
        List<EodTotal> EodTotals { get; set; }
        /// <summary>
        /// The only member without a setter, so the contract lets callers read approval but never
        /// set it.
        /// </summary>
        bool Approved { get; }
        int InstallmentNo { get; set; }
        decimal InstallmentAmount { get; set; }
    }
}
