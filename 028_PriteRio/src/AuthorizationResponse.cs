/*
 * Defines the result of a terminal exchange: the IAuthorizationResponse contract and its
 * AuthorizationResponse implementation. Each terminal field is kept as text, and EodTotal values
 * hold the currency totals. AuthorizationCommand fills an AuthorizationResponse from each
 * ECRReply. TerminalManager either returns it or attaches it to a failure exception. Approved is
 * worked out from ReplyCode rather than stored.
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
        /// Kept as the reply's text; no numeric conversion is applied, unlike the hundredths
        /// conversion done on the request side.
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

        /// <summary>
        /// Holds one entry per total in the reply, or null if copying those totals failed.
        /// </summary>
        List<EodTotal> EodTotals { get; set; }


        bool Approved { get; }     

        int InstallmentNo { get; set; }

        decimal InstallmentAmount { get; set; }

    }


    /// <summary>
    /// One currency's end-of-day total, with both parts kept as text; as a struct, it is copied
    /// whenever it is assigned or added to a list.
    /// </summary>
    public struct EodTotal
    {

        public string CurrencyCode { get; set; }
        
        public string Total { get; set; }        
    }

    public class AuthorizationResponse : IAuthorizationResponse
    {
        public string ComandNumber { get; set; }
        public string ComandType { get; set; }
        public string MessageType { get; set; }
        public string TillNo { get; set; }
        public string Amount { get; set; }
        public string EncashmentCount { get; set; }
        public string ReplyCode { get; set; }
        public string AuthCode { get; set; }
        public string PosTransactionType { get; set; }
        public string SpecialInput { get; set; }
        public string TermId { get; set; }
        public string Batch { get; set; }
        public string TransactionCode { get; set; }
        public string Pan { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string MerchantNo { get; set; }
        public string PosEntyMode { get; set; }
        public string PosConditionCode { get; set; }
        public string CardHolderVerificationCharacter { get; set; }
        public string RRN { get; set; }
        public string TVR { get; set; }
        public string ApplicationID { get; set; }
        public string TC { get; set; }
        public string ApplicationLabel { get; set; }
        public string VisualHostResponse { get; set; }
        public string NetworkId { get; set; }
        public string EodTotalCount { get; set; }
        public List<EodTotal> EodTotals { get; set; }

        /// <summary>
        /// True only when ReplyCode equals "000" exactly (ordinal string equality), so a padded or
        /// null code gives false. This is the same test that makes AuthorizationCommand report
        /// Success.
        /// </summary>
        public bool Approved
        {
            get
            {
                return this.ReplyCode == "000";
            }
        }

        public int InstallmentNo { get; set; }

        public decimal InstallmentAmount { get; set; }

        public AuthorizationResponse()
        {
        }

    }

}
