using System;
using Newtonsoft.Json;
using RestSharp;
using VR_API.CLASS_OBJECT;
using VR_API.ENUM;
using VR_API.JSON;

namespace VR_API.ONLINE
{
    /// <summary>
    /// Posts the receipt JSON to the e-receipt web service: the primary URL first, the secondary
    /// one when the primary gives no answer.
    /// </summary>
    public class RequestPost
    {
        private readonly IVReceiptConfiguration vReceiptConfiguration;

        public RequestPost(IVReceiptConfiguration vReceiptConfiguration)
        {
            this.vReceiptConfiguration = vReceiptConfiguration;
        }

        /// <summary>
        /// Returns the service's reply, or a null reply with the reasons in MessageInfo when no
        /// address answered with success.
        /// </summary>
        public JVReceiptResponseRootError CallRestClient(string stringPayload)
        {
            string messageInfo = string.Empty;

            foreach (string url in new[] { vReceiptConfiguration.PrimaryURL, vReceiptConfiguration.SecondaryURL })
            {
                if (string.IsNullOrEmpty(url))
                    continue;

                RestClient client = new RestClient(url);
                RestRequest request = new RestRequest(Method.POST);
                request.Timeout = vReceiptConfiguration.TimeOutMillisec;
                if (!string.IsNullOrEmpty(vReceiptConfiguration.Token))
                    request.AddHeader("Authorization", "Bearer " + vReceiptConfiguration.Token);
                request.AddParameter("application/json", stringPayload, ParameterType.RequestBody);

                IRestResponse response = client.Execute(request);
                if (response.IsSuccessful)
                {
                    return new JVReceiptResponseRootError
                    {
                        JVReceiptResponse = JsonConvert.DeserializeObject<JVReceiptResponseRoot>(response.Content),
                        MessageInfo = string.Empty
                    };
                }

                messageInfo += url + ": " + (response.ErrorMessage ?? (int)response.StatusCode + " " + response.StatusDescription) + " ";
            }

            return new JVReceiptResponseRootError { JVReceiptResponse = null, MessageInfo = messageInfo.Trim() };
        }

        /// <summary>
        /// Ok_Web is true when the service holds the receipt (accepted, accepted but not yet
        /// synchronized, or already there); the flag is the one of the first transaction.
        /// </summary>
        public VReceiptError RequestCheckOK(JVReceiptResponseRoot jvReceiptResponseRoot)
        {
            if (jvReceiptResponseRoot == null)
            {
                return new VReceiptError
                {
                    Message = "VReceipt service gave no response",
                    Ok_Web = false,
                    VReceiptResponseTransaction = VReceiptResponseTransactionFlag.NoResponse
                };
            }

            if (jvReceiptResponseRoot.transactions == null || jvReceiptResponseRoot.transactions.Count == 0)
            {
                return new VReceiptError
                {
                    Message = jvReceiptResponseRoot.status,
                    Ok_Web = false,
                    VReceiptResponseTransaction = VReceiptResponseTransactionFlag.UndefinedError
                };
            }

            VReceiptResponseTransactionFlag flag = (VReceiptResponseTransactionFlag)jvReceiptResponseRoot.transactions[0].transaction_flag;
            bool ok = flag == VReceiptResponseTransactionFlag.Accepted
                || flag == VReceiptResponseTransactionFlag.AcceptedNotConfirmed
                || flag == VReceiptResponseTransactionFlag.AlreadyExist;

            return new VReceiptError
            {
                Message = ok ? string.Empty : jvReceiptResponseRoot.status,
                Ok_Web = ok,
                VReceiptResponseTransaction = flag
            };
        }
    }
}
