using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace IxdaTia
{
    /// <summary>
    /// Setup, retry queue and the payment, reversal, offer redemption and virtual receipt calls of
    /// the loyalty platform client.
    /// </summary>
    public partial class TelmeTec
    {
        /// <summary>
        /// transactionItemTypeId values past 0 - PRODUCT | 1 - PAYMENT | 2 - OFFER.
        /// </summary>
        public enum TRANSACTION_ITEM_TYPE_ID
        {
            VOUCHER = 3,
            VOUCHER_TRANSACTION = 4,
            REDEMPTION = 5,
        }

        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat };

        /// <summary>
        /// Sets the service address, the operation paths, the database that keeps the retry queue
        /// and the interface version (static item 8890). timeout is in seconds and applies until
        /// SetTimeout gives another. Must run before any call. The test and the live service take the
        /// same paths.
        /// </summary>
        public static void InitializePaths(bool TestMode, string sqlconnection, int sifraPreduzeca, int jezikId, string putanjaServisa, int timeout)
        {
            SqlConnectionString = sqlconnection;
            BasePath = putanjaServisa;
            TelmeTec.Timeout = timeout * 1000;
            verzijaServisa = GetVersionSK(sqlconnection);

            AccountInfoPath = "accountInfo";
            CheckCardPath = "checkCard/";
            SetTransactionPath = "transaction";
            ReverseTransactionPath = "transaction/{0}/reverse";
            PaymentPath = "payment";
            CancelPaymentPath = "payment/{0}/cancel";
            RedeemOfferPath = "redeemOffer";
            CancelRedeemOfferPath = "redeemOffer/{0}/cancel";
            ConfirmRedeemOfferPath = "redeemOffer/{0}/confirm";
            ReverseRedeemOfferPath = "redeemOffer/{0}/reverse";
            CouponRedemptionPath = "couponRedemption";
            CancelCouponRedemptionPath = "couponRedemption/{0}/cancel";
            ConfirmCouponRedemptionPath = "couponRedemption/{0}/confirm";
            ReverseCouponRedemptionPath = "couponRedemption/{0}/reverse";
            OfferRedemptionPath = "offerRedemption";
            SetVirtualReceiptBillPath = "archiveDocument";
        }

        /// <summary>
        /// Pays with the card's balance: the items say how much goes from which payment account.
        /// </summary>
        public static ResponsePayment PAYMENT(string apiuser, string apipassword, string card, bool isWeb, int transTypeId, string terminalCode, string locationCode, string paymentRequestCode, decimal amount, decimal discountAmount, List<PAYMENT_ITEM_INPUT> paymentItems, QRData qr = null)
        {
            RequestPayment request = new RequestPayment
            {
                paymentRequest = new PAYMENT_TRANSACTION_INPUT
                {
                    transactionData = new PAYMENT_BASIC_DATA_INPUT
                    {
                        cardCode = card,
                        transactionTypeId = transTypeId,
                        transactionDate = DateTime.Now,
                        terminalCode = terminalCode,
                        locationCode = locationCode
                    },
                    paymentRequestCode = paymentRequestCode,
                    amount = amount,
                    discountAmount = discountAmount,
                    paymentTransactionItems = paymentItems == null ? null : paymentItems.ToArray()
                }
            };
            if (qr != null)
            {
                request.paymentRequest.transactionData.identificationSourceCode = qr.prefix;
                request.paymentRequest.transactionData.otp = new OTP_INPUT() { otpTypeId = qr.OTPType.ToString(), otp = qr.OTP };
            }
            return Send<ResponsePayment>(HttpMethod.Post, PaymentPath, request, apiuser, apipassword, isWeb ? card : null, qr, null);
        }

        /// <summary>
        /// Cancels a payment by its request code.
        /// </summary>
        public static ResponseCancelPayment Cancel_Payment(string apiuser, string apipassword, string paymentRequestCode)
        {
            return Send<ResponseCancelPayment>(HttpMethod.Put, String.Format(CancelPaymentPath, paymentRequestCode), new { }, apiuser, apipassword, null, null, null);
        }

        /// <summary>
        /// Reverses the points of a transaction by its code. A server error or a timeout is queued
        /// with kind 4, so the reversal is made later (the till tells the cashier so).
        /// </summary>
        public static ResponseReverseTransaction Reverse_Transaction(string apiuser, string apipassword, string transCode, QRData qr = null, string token = null)
        {
            ResponseReverseTransaction response = Send<ResponseReverseTransaction>(HttpMethod.Put, String.Format(ReverseTransactionPath, transCode), new { }, apiuser, apipassword, null, qr, token);
            if (response.httpStatusCode == HttpStatusCode.InternalServerError || response.httpStatusCode == HttpStatusCode.RequestTimeout)
            {
                InsertPayloadForRetry(transCode, 4, "{}", 0, false);
            }
            return response;
        }

        /// <summary>
        /// Offer redemption; expiryDate and transCode are not part of this request.
        /// </summary>
        private static ResponseOfferRedemption OFFER_REDEMPTION(string apiuser, string apipassword, string card, string redeemRequestCode, bool isWeb, DateTime expiryDate, long memberId, string terminalCode, string locationCode, OFFER_REDEMPTION_ITEM_INPUT[] kuponi, string transCode, string billCode, QRData qr)
        {
            RequestOfferRedemption request = new RequestOfferRedemption
            {
                offerRedemptionRequest = new OFFER_REDEMPTION_INPUT
                {
                    transactionData = new OFFER_REDEMPTION_BASIC_DATA_INPUT
                    {
                        cardCode = card,
                        memberId = memberId,
                        terminalCode = terminalCode,
                        locationCode = locationCode
                    },
                    redeemRequestCode = redeemRequestCode,
                    redemptionItems = kuponi,
                    billCode = billCode
                }
            };
            if (qr != null)
            {
                request.offerRedemptionRequest.transactionData.identificationSourceCode = qr.prefix;
                request.offerRedemptionRequest.transactionData.otp = new OTP_INPUT() { otpTypeId = qr.OTPType.ToString(), otp = qr.OTP };
            }
            return Send<ResponseOfferRedemption>(HttpMethod.Post, OfferRedemptionPath, request, apiuser, apipassword, isWeb ? card : null, qr, null);
        }

        /// <summary>
        /// Sends receipts (PDF in base64 with their metadata) to the card holder's archive.
        /// </summary>
        public static ResponseSetVirtualReceiptBill SET_VIRTUAL_RECEIPT_BILL(string apiuser, string apipassword, List<ARCHIVE_DOCUMENT_REQUEST> documents, bool includeErrorDetails)
        {
            string path = SetVirtualReceiptBillPath + (includeErrorDetails ? "?includeErrorDetails=true" : "");
            string requestString = JsonConvert.SerializeObject(documents, JsonSettings);
            string responseString = "";
            HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
            try
            {
                responseString = Exchange(HttpMethod.Post, path, requestString, apiuser, apipassword, null, null, null, ref httpStatusCode);
                ResponseSetVirtualReceiptBill operation = JsonConvert.DeserializeObject<ResponseSetVirtualReceiptBill>(responseString, JsonSettings);
                operation.httpStatusCode = httpStatusCode;
                return operation;
            }
            catch (Exception exception)
            {
                return new ResponseSetVirtualReceiptBill() { errorMessage = FailureMessage(exception), httpStatusCode = FailureStatus(exception, httpStatusCode) };
            }
            finally
            {
                DebuggerHelper.Renew(path, requestString, responseString, httpStatusCode);
            }
        }

        /// <summary>
        /// One call as the other operations make it; failures come back as statusId 0 with the
        /// HTTP status they map to, never as exceptions.
        /// </summary>
        private static T Send<T>(HttpMethod method, string path, object body, string apiuser, string apipassword, string webCard, QRData qr, string token) where T : BaseClass, new()
        {
            string requestString = JsonConvert.SerializeObject(body, JsonSettings);
            string responseString = "";
            HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
            try
            {
                responseString = Exchange(method, path, requestString, apiuser, apipassword, webCard, qr, token, ref httpStatusCode);
                T operation = JsonConvert.DeserializeObject<T>(responseString, JsonSettings);
                operation.httpStatusCode = httpStatusCode;
                if ((int)httpStatusCode < 200 || (int)httpStatusCode > 299)
                {
                    operation.AdjustStatusIfNotOK();
                }
                return operation;
            }
            catch (Exception exception)
            {
                T operation = new T();
                operation.status = new STATUS() { statusId = 0, name = FailureMessage(exception), description = exception.Message };
                operation.httpStatusCode = FailureStatus(exception, httpStatusCode);
                return operation;
            }
            finally
            {
                DebuggerHelper.Renew(path, requestString, responseString, httpStatusCode);
            }
        }

        private static string Exchange(HttpMethod method, string path, string requestString, string apiuser, string apipassword, string webCard, QRData qr, string token, ref HttpStatusCode httpStatusCode)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.Timeout = TimeSpan.FromMilliseconds(Timeout);
                httpClient.BaseAddress = new Uri(BasePath);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(apiuser + ":" + apipassword)));
                if (webCard != null)
                {
                    httpClient.DefaultRequestHeaders.Add("Username", webCard);
                    httpClient.DefaultRequestHeaders.Add("Password", Convert.ToBase64String(Encoding.UTF8.GetBytes("test")));
                }
                if (token != null)
                {
                    httpClient.DefaultRequestHeaders.Add("Token", token);
                }
                if (qr != null && !string.IsNullOrWhiteSpace(qr.UUID))
                {
                    httpClient.DefaultRequestHeaders.Add("uuid", qr.UUID);
                }
                HttpRequestMessage request = new HttpRequestMessage(method, path) { Content = new StringContent(requestString, Encoding.UTF8, "application/json") };
                HttpResponseMessage response = httpClient.SendAsync(request).Result;
                string responseString = response.Content.ReadAsStringAsync().Result;
                httpStatusCode = response.StatusCode;
                return responseString;
            }
        }

        private static string FailureMessage(Exception exception)
        {
            return exception is AggregateException ? ((AggregateException)exception).Flatten().InnerException.Message : exception.Message;
        }

        /// <summary>
        /// The same mapping as the other calls: 503 when the request could not be sent or a 404
        /// answer is an HTML page, 408 when the timeout ran out, else the status that was read.
        /// </summary>
        private static HttpStatusCode FailureStatus(Exception exception, HttpStatusCode httpStatusCode)
        {
            string message = FailureMessage(exception);
            if (message == "An error occurred while sending the request.") return HttpStatusCode.ServiceUnavailable;
            if (message == "A task was canceled.") return HttpStatusCode.RequestTimeout;
            if (httpStatusCode == HttpStatusCode.NotFound && message.StartsWith("Unexpected character encountered while parsing value: <")) return HttpStatusCode.ServiceUnavailable;
            return httpStatusCode;
        }

        /// <summary>
        /// Queues a call for a later resend in the till's database (sp_InsertLayaltyTransactionForRetry,
        /// the queue InstantPaymentHelper writes too). False when the row could not be written.
        /// </summary>
        private static bool InsertPayloadForRetry(string stringPayload, byte tipOperacije, string stringPayload2 = null, int RetryCount = 0, bool Finished = false)
        {
            return ExecuteProcedure("sp_InsertLayaltyTransactionForRetry", command =>
            {
                command.Parameters.Add("@Payload", SqlDbType.NVarChar, -1).Value = stringPayload;
                command.Parameters.Add("@TipOperacije", SqlDbType.TinyInt).Value = tipOperacije;
                command.Parameters.Add("@Payload2", SqlDbType.NVarChar, -1).Value = (object)stringPayload2 ?? DBNull.Value;
                command.Parameters.Add("@RetryCount", SqlDbType.Int).Value = RetryCount;
                command.Parameters.Add("@Finished", SqlDbType.Bit).Value = Finished;
            });
        }

        /// <summary>
        /// Records which transaction code a receipt was sent under.
        /// </summary>
        private static bool InsertLog(long Fk_RacunZaglavlje, string transCode)
        {
            return ExecuteProcedure("sp_InsertLoyaltyTransactionLog", command =>
            {
                command.Parameters.Add("@Fk_RacunZaglavlje", SqlDbType.BigInt).Value = Fk_RacunZaglavlje;
                command.Parameters.Add("@TransactionCode", SqlDbType.NVarChar).Value = (object)transCode ?? DBNull.Value;
            });
        }

        private static bool ExecuteProcedure(string procedure, Action<SqlCommand> parameters)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(SqlConnectionString))
                using (SqlCommand command = new SqlCommand(procedure, connection))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    parameters(command);
                    connection.Open();
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
