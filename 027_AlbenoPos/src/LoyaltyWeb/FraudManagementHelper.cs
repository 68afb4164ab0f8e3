using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace FraudManagementHelperUtil
{
    /// <summary>
    /// Client of the fraud management service (open, close, read, rescan and finish of a self-scanned
    /// basket, with the service's user and password) and of the self-scan shopping service (close and
    /// finish of the shopping, the closed basket's items, by location). JSON over HTTP under the
    /// loyalty service path (static item 6150), read from the till's database by InitializePaths.
    /// A failed call comes back as a response with its error set, never as an exception.
    /// </summary>
    public static class FraudManagementHelper
    {
        public enum LoyaltyID { Loyalty = 1 }

        public enum DeviceTypeID { SelfScan = 1 }

        private static string BasePath;
        private static int Timeout = 30000;

        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat };

        /// <summary>
        /// Reads the service path from the till's database. Must run before any call.
        /// </summary>
        public static void InitializePaths(bool TestMode, string sqlconnection, int sifraPreduzeca, int jezikId)
        {
            string sql = "SELECT top 1 isnull(sssk.Parametar1,'') AS KonfiguracijaSS FROM s_StaticneStavkeKonfiguracija AS sssk INNER JOIN s_StaticneStavke AS sss ON sss.Pk_Id = sssk.FK_StaticneStavke WHERE sss.S_Neaktivan = 0 AND sssk.Neaktivnost = 0 AND sssk.FK_StaticneStavke = @FK_StaticneStavke ORDER BY sssk.Pk_Id";
            using (SqlConnection con = new SqlConnection(sqlconnection))
            using (SqlCommand command = new SqlCommand(sql, con))
            {
                command.Parameters.AddWithValue("@FK_StaticneStavke", 6150);
                con.Open();
                BasePath = command.ExecuteScalar() as string;
            }
            if (!string.IsNullOrEmpty(BasePath) && !BasePath.EndsWith("/"))
                BasePath += "/";
        }

        public static OpenBasketResponse OpenBasket(string apiuser, string apipassword, OpenBasketRequest request, LoyaltyID loyaltyId)
        {
            return Send<OpenBasketResponse>("selfScan/openBasket", request, apiuser, apipassword, loyaltyId);
        }

        public static SetCloseBasketResponse CloseBasket(string apiuser, string apipassword, SetCloseBasketRequest request, LoyaltyID loyaltyId)
        {
            return Send<SetCloseBasketResponse>("selfScan/closeBasket", request, apiuser, apipassword, loyaltyId);
        }

        public static GetBasketResponse GetBasket(string apiuser, string apipassword, GetBasketRequest request, LoyaltyID loyaltyId)
        {
            return Send<GetBasketResponse>("selfScan/getBasket", request, apiuser, apipassword, loyaltyId);
        }

        public static RescanBasketResponse RescanBasket(string apiuser, string apipassword, RescanBasketRequest request, LoyaltyID loyaltyId)
        {
            return Send<RescanBasketResponse>("selfScan/rescanBasket", request, apiuser, apipassword, loyaltyId);
        }

        public static FinishResponse Finish(string apiuser, string apipassword, FinishRequest request, LoyaltyID loyaltyId)
        {
            return Send<FinishResponse>("selfScan/finish", request, apiuser, apipassword, loyaltyId);
        }

        public static CloseShoppingResponse SmartShopCloseShopping(CloseShoppingRequest request, int locationCode)
        {
            return Send<CloseShoppingResponse>("smartShop/closeShopping?locationCode=" + locationCode, request, null, null, null);
        }

        public static FinishShoppingResponse SmartShopFinishShopping(FinishShoppingRequest request, int locationCode)
        {
            return Send<FinishShoppingResponse>("smartShop/finishShopping?locationCode=" + locationCode, request, null, null, null);
        }

        public static ClosedCumulativeShoppingCartResponse SmartShopGetClosedCumulativeShoppingCart(long basketId, int locationCode)
        {
            return Send<ClosedCumulativeShoppingCartResponse>("smartShop/closedCumulativeShoppingCart?locationCode=" + locationCode, new { basketId = basketId }, null, null, null);
        }

        /// <summary>
        /// The self-scan basket a QR code from the customer's phone names (its id, the loyalty card
        /// and the card's expiry as YYMM), as the shopping service reads it for the location.
        /// </summary>
        public static QRBasketData ProcessQRData(string qrData, int locationCode)
        {
            return Send<QRBasketData>("smartShop/processQRData?locationCode=" + locationCode, new { qrData = qrData }, null, null, null);
        }

        private static T Send<T>(string path, object body, string apiuser, string apipassword, LoyaltyID? loyaltyId) where T : BaseClass, new()
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromMilliseconds(Timeout);
                    httpClient.BaseAddress = new Uri(BasePath);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    if (apiuser != null)
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(apiuser + ":" + apipassword)));
                    if (loyaltyId.HasValue)
                        httpClient.DefaultRequestHeaders.Add("loyaltyId", ((int)loyaltyId.Value).ToString());
                    HttpResponseMessage response = httpClient.PostAsync(path, new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json")).Result;
                    T operation = JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result, JsonSettings) ?? new T();
                    if (!response.IsSuccessStatusCode && operation.error == null)
                        operation.error = new Error() { code = ((int)response.StatusCode).ToString(), message = response.ReasonPhrase };
                    return operation;
                }
            }
            catch (Exception exception)
            {
                string message = exception is AggregateException ? ((AggregateException)exception).Flatten().InnerException.Message : exception.Message;
                return new T() { error = new Error() { code = "0", message = message } };
            }
        }

        public class Error
        {
            public string code { get; set; }
            public string message { get; set; }
        }

        /// <summary>
        /// A call is OK when the service answered with no error.
        /// </summary>
        public class BaseClass
        {
            public Error error { get; set; }

            [JsonIgnore]
            public bool IsOK { get { return error == null; } }

            [JsonIgnore]
            public string errorMessage { get { return error == null ? null : error.message; } }
        }

        public class BaseResponse : BaseClass
        {
            [JsonIgnore]
            public bool isError { get { return !IsOK; } }
        }

        public class SelfScanData
        {
            public string selfScanCode { get; set; }
            public string cardCode { get; set; }
            public string locationCode { get; set; }
            public int partnerId { get; set; }
        }

        public class SelfScanBasicDataInput : SelfScanData
        {
            public DeviceTypeID deviceTypeId { get; set; }
            public Guid uuid { get; set; }
        }

        public class SelfScanDataInput : SelfScanData
        {
            public string uuid { get; set; }
        }

        public class SelfScanActionInput
        {
            public string selfScanActionCode { get; set; }
            public int ordinal { get; set; }
            public int actionId { get; set; }
            public string productCode { get; set; }
            public string productName { get; set; }
            public int selfScanItemTypeId { get; set; }
            public string barcode { get; set; }
            public decimal amount { get; set; }
            public decimal discount { get; set; }
            public decimal unitAmount { get; set; }
            public string unitCode { get; set; }
            public decimal rescanableUnitAmount { get; set; }
        }

        public class SelfScanRescanInput
        {
            public string selfScanRescanCode { get; set; }
            public int ordinal { get; set; }
            public string productCode { get; set; }
            public string productName { get; set; }
            public int selfScanItemTypeId { get; set; }
            public string barcode { get; set; }
            public decimal amount { get; set; }
            public decimal discount { get; set; }
            public decimal unitAmount { get; set; }
            public string unitCode { get; set; }
        }

        public class OpenBasketRequest
        {
            public SelfScanBasicDataInput selfScanData { get; set; }
        }

        public class OpenBasketResponse : BaseClass { }

        public class SetCloseBasketRequest
        {
            public SelfScanBasicDataInput selfScanData { get; set; }
            public List<SelfScanActionInput> actions { get; set; }
        }

        public class SetCloseBasketResponse : BaseClass
        {
            public int rescanProductCount { get; set; }
            public decimal rescanPercentage { get; set; }
        }

        public class GetBasketRequest
        {
            public string selfscanCode { get; set; }
            public int partnerId { get; set; }
            public string locationCode { get; set; }
        }

        public class GetBasketResponse : BaseClass { }

        public class RescanBasketRequest
        {
            public SelfScanDataInput selfScanData { get; set; }
            public List<SelfScanRescanInput> rescanItems { get; set; }
            public int overrideProductCount { get; set; }
            public int overrideRescanActionId { get; set; }
        }

        public class Product
        {
            public string code { get; set; }
            public string name { get; set; }
        }

        public class RescanDifference
        {
            public Product Product { get; set; }
            public decimal Amount { get; set; }
            public decimal unitAmount { get; set; }
        }

        public class RescanBasketResponse : BaseClass
        {
            public List<RescanDifference> rescanDifference { get; set; }
        }

        public class FinishRequest
        {
            public SelfScanData selfScanData { get; set; }
        }

        public class FinishResponse : BaseClass { }

        /// <summary>
        /// One line of the self-scanned basket. Prices are in hundredths.
        /// </summary>
        public class MBSItem
        {
            public long codeQuantity { get; set; }
            public string codeType { get; set; }
            public decimal discountAmount { get; set; }
            public string eanCode { get; set; }
            public int elementsNumber { get; set; }
            public string internalCode { get; set; }
            public string name { get; set; }
            public decimal packing { get; set; }
            public int positionNumber { get; set; }
            public decimal priceBruto { get; set; }
            public decimal priceNeto { get; set; }
            public decimal quantity { get; set; }
            public string scanCode { get; set; }
            public DateTime scanTimestamp { get; set; }
        }

        public class MBSCoupon
        {
            public string couponCode { get; set; }
            public string promotionName { get; set; }
        }

        public class CloseShoppingRequest
        {
            public long basketId { get; set; }
            public string cardcode { get; set; }
        }

        public class CloseShoppingResponse : BaseResponse
        {
            public IList<MBSItem> shoppedItems { get; set; }
            public IList<MBSCoupon> coupons { get; set; }
        }

        public class FinishShoppingRequest
        {
            public long basketId { get; set; }
            public string cardcode { get; set; }
        }

        public class FinishShoppingResponse : BaseResponse { }

        public class QRBasketData : BaseResponse
        {
            public long basketId { get; set; }
            public string cardCRD { get; set; }
            public string cardEXP { get; set; }
            public bool noAdditionalItems { get; set; }
            public bool protectionFlag { get; set; }

            [JsonIgnore]
            public bool isOK { get { return IsOK; } }
        }

        public class ClosedCumulativeShoppingCartResponse : BaseResponse
        {
            public class CumulativeItem
            {
                public string barcode { get; set; }
                public decimal quantity { get; set; }
                public int FlagVaga { get; set; }
            }

            public List<CumulativeItem> items { get; set; }
        }
    }
}
