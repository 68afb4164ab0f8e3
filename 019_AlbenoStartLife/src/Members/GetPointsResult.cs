/*
 * Read-only view of a points reply for callers. LifeStartGetPointsConverter fills the full
 * constructor from parsed data. The message-only constructor is the error form, with zeros, false,
 * an empty request id and UNHANDLED_EXCEPTION. The managers and point classes use it for transport
 * failures, Repeat replies, unmapped codes and conversion errors.
 */
using Albeno.StartLife.Enums;

namespace Albeno.StartLife.Members
{
    public class GetPointsResult
    {
        private string requestid;
        private int yearsInsurance;
        private bool active;
        private decimal amountMax;
        private string message;
        private LifeStartResponseCodes responseCodes;
        private decimal lifeAmount;
        private decimal warninglifeAmount;
        private decimal warningroundAmount;
        private decimal warningaddAmount;

        public GetPointsResult(string requestid, int yearsInsurance, bool active, decimal amountMax, string message, int code, decimal lifeAmount, decimal warninglifeAmount, decimal warningroundAmount, decimal warningaddAmount)
        {
            this.requestid = requestid;
            this.yearsInsurance = yearsInsurance;
            this.active = active;
            this.amountMax = amountMax;
            this.message = message;
            // The int is cast to the enum directly, so a code with no named member is kept as its
            // number rather than replaced.
            try { this.responseCodes = (LifeStartResponseCodes)code; }
            catch { this.responseCodes = LifeStartResponseCodes.UNHANDLED_EXCEPTION; }

            this.lifeAmount = lifeAmount;
            this.warninglifeAmount = warninglifeAmount;
            this.warningroundAmount = warningroundAmount;
            this.warningaddAmount = warningaddAmount;
        }

        /// <summary>
        /// Used wherever no parsed data exists; the given text is the only meaningful field.
        /// </summary>
        public GetPointsResult(string message)
        {
            this.requestid = string.Empty;
            this.yearsInsurance = 0;
            this.active = false;
            this.amountMax = 0;
            this.message = message;
            this.responseCodes = LifeStartResponseCodes.UNHANDLED_EXCEPTION;
            this.lifeAmount = 0;
            this.warninglifeAmount = 0;
            this.warningroundAmount = 0;
            this.warningaddAmount = 0;
        }

        public string Requestid
        {
            get { return requestid; }
        }
        public int YearsInsurance
        {
            get { return yearsInsurance; }
        }
        public bool Active
        {
            get { return active; }
        }

        public decimal AmountMax
        {
            get { return amountMax; }
        }
        public string Message
        {
            get { return message; }
        }
        public LifeStartResponseCodes ResponseCodes
        {
            get { return responseCodes; }
        }
        /// <summary>
        /// LifeAmount comes from data.lifeamount; the three Warning amounts come from the reply's
        /// warning block, and each is zero when that block is missing.
        /// </summary>
        public decimal LifeAmount
        {
            get { return lifeAmount; }
        }
        public decimal WarningLifeAmount
        {
            get { return warninglifeAmount; }
        }
        public decimal WarningroundAmount
        {
            get { return warningroundAmount; }
        }
        public decimal WarningaddAmount
        {
            get { return warningaddAmount; }
        }
    }
}
