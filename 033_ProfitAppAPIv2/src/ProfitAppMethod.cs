/*
 * Path segments and header values shared by ProfitAppHttpClient and HttpClientBuilder. Transaction
 * paths join ME_POST_BASE with one of the final segments, while the two auth paths sit directly
 * under PrimaryUrl.
 */
namespace ProfitAppAPIv2
{
    internal class ProfitAppMethod
    {
        internal static readonly string ME_AUTH = "auth/token";
        internal static readonly string ME_AUTH_REFRESH = "auth/token/refresh";
        internal static readonly string ME_POST_BASE = "restricted/api/2.0/transactions";
        internal static readonly string ME_CASHBACKS = "cashback";
        internal static readonly string ME_PAYMENTS = "payment";
        internal static readonly string MEDIA_TYPE_PARAMETER = "application/json";
        internal static readonly string BEARER_PARAMETER = "Bearer";
        internal static readonly string ME_CANCEL = "revert-cashback";
    

        public ProfitAppMethod()
        {
        }
    }
}
