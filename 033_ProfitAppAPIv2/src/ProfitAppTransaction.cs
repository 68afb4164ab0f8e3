/*
 * Concrete transaction result. The constructor sets an empty response, status Null and empty
 * strings, so a new instance has no null members. ProfitAppHttpClient replaces the response with
 * the parsed body when a reply arrives and with null on any exception, so callers should test it
 * for null.
 */
namespace ProfitAppAPIv2
{
    public class ProfitAppTransaction: IProfitAppTransaction
    {

       

        public ProfitAppTransaction()
        {
            this.ProfitAppTransactionResponse = new ProfitAppTransactionResponse();
            ProfitAppStatus = ProfitAppStatusType.Null;
            Error = string.Empty;
            PayLoad = string.Empty;
            ErrorService = string.Empty;
        }

        public ProfitAppTransactionResponse ProfitAppTransactionResponse
        {
            get; set;
        }
        public ProfitAppStatusType ProfitAppStatus
        {
            get;
            set;
        }

        public string Error
        {
            get;set;
        }

        public string PayLoad
        {
            get; set;
        }

        public string ErrorService
        {
            get; set;
        }
    }
}
