/*
 * Turns caller parameters into JSON bodies and hands them to ProfitAppHttpClient, which posts them
 * and maps the reply to a result object. Each transaction method builds an anonymous object whose
 * property names become the snake_case JSON keys. It serializes that object with null members
 * dropped and returns whatever the client returns. Authorization always sends the configured
 * username and password; whether a token is passed decides between the login and refresh
 * endpoints.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ProfitAppAPIv2
{
   public class ProfitAppApi : IProfitAppApi
    {
        IProfitAppConfiguration configuration;
        /// <summary>
        /// Created once in the constructor. It fixes its endpoint URLs from PrimaryUrl at that
        /// moment, so later changes to PrimaryUrl do not move them.
        /// </summary>
        ProfitAppHttpClient client;

        public ProfitAppApi(IProfitAppConfiguration configuration) {
            this.configuration = configuration;
            this.client = new ProfitAppHttpClient(this.configuration);
        
        }
    public  IProfitAppTransaction ExecuteCashBack(ProfitAppPaymentParameter profitAppPayment,ITokenWeb tokenWeb,List<ProfitAppCashBackGroups> cashBackGroups) {
      
        // Key order here is the order in the JSON body. cashback_groups is the list as given, each
        // item serialized with group_name and amount.
        var paymentBuild = new
            {
                request_id = profitAppPayment.RequestId,
                code = profitAppPayment.Code,
                base_amount = profitAppPayment.BaseAmount,
                currency = profitAppPayment.Currency,
                cashback_groups = cashBackGroups,
                receipt_number = profitAppPayment.ReceiptNumber,
                receipt_amount = profitAppPayment.ReceiptAmount,
                cashier_code = profitAppPayment.CashierCode,
                terminal_id = profitAppPayment.TerminalId,
                terminal_name = profitAppPayment.TerminalName
            };
        // NullValueHandling.Ignore drops every null member, so an unset TerminalName or a null
        // group list is left out of the body instead of being sent as null.
        string strPayLoad = JsonConvert.SerializeObject(paymentBuild, Formatting.None,
                                        new JsonSerializerSettings
                                        {
                                            NullValueHandling = NullValueHandling.Ignore
                                        });

            return client.HttpClientCashBack(strPayLoad, tokenWeb);

            
        }

    public IProfitAppTransaction ExecutePayment(ProfitAppPaymentParameter profitAppPayment, ITokenWeb tokenWeb, ProfitAppPaymentGroupsParameter paymentGroups) {
            
        // payment_groups nests a ProfitAppPaymentGroupsParameter, which puts an object holding
        // base_amount and a cashback_groups array inside the payment body.
        var paymentBuild = new
        {
            request_id = profitAppPayment.RequestId,
            code = profitAppPayment.Code,
            receipt_number = profitAppPayment.ReceiptNumber,
            receipt_amount = profitAppPayment.ReceiptAmount,
            base_amount = profitAppPayment.BaseAmount,
            currency = profitAppPayment.Currency,
            cashier_code = profitAppPayment.CashierCode,
            payment_groups = paymentGroups,
            terminal_id = profitAppPayment.TerminalId,
            terminal_name = profitAppPayment.TerminalName
        };


        string strPayLoad = JsonConvert.SerializeObject(paymentBuild, Formatting.None,
                                        new JsonSerializerSettings
                                        {
                                            NullValueHandling = NullValueHandling.Ignore
                                        });
            return client.HttpClientPayment(strPayLoad, tokenWeb);

            
        }

    public IProfitAppAuthorization Authorize() {
            // Passing null routes the call to the login endpoint and puts a fixed literal in the
            // Authorization header instead of a token.
            return AuthorizeRefresh(null); 
            
        }

    public IProfitAppAuthorization AuthorizeRefresh(ITokenWeb tokenWeb)
        {
            var authorize = new {
                username = configuration.UserName,
                password = configuration.PassWord
            };
            // Serialized with default settings, so a null username or password is written as null
            // rather than omitted.
            string strPayLoad = JsonConvert.SerializeObject(authorize);
            return client.HttpClientAuthorization(strPayLoad,tokenWeb);


        }
      
     public IProfitAppTransaction Cancel(ProfitAppCancelParameter profitAppPayment, ITokenWeb tokenWeb, List<ProfitAppCashBackGroups> cashBackGroups)
        {

            // transaction_id is a long, so it is always written, as 0 when it was never set. The
            // string fields are omitted when null.
            var paymentBuild = new
            {
                request_id = profitAppPayment.RequestId,
                transaction_id = profitAppPayment.Transaction_id,
                payment_amount = profitAppPayment.Payment_Amount,
                currency = profitAppPayment.Currency,
                cashback_base = profitAppPayment.CashbackBase,
                cashback_groups = cashBackGroups,
        };
            string strPayLoad = JsonConvert.SerializeObject(paymentBuild, Formatting.None,
                                            new JsonSerializerSettings
                                            {
                                                NullValueHandling = NullValueHandling.Ignore
                                            });

            return client.HttpClientCancel(strPayLoad, tokenWeb);


        }
    }
}
